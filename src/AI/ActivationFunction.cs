/*
 * Sgn is the only activation; Perceptron maps net above the threshold to 1, anything else to 0.
 */
namespace QuadaNia.AI
{
    public enum ActivationFunction { Sgn }
}
