/*
 * Sum is the only calculation: Perceptron's net is the weighted input sum plus bias.
 */
namespace QuadaNia.AI
{
    public enum CalculationFunction { Sum }
}
