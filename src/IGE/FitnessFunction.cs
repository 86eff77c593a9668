/*
 * Fitness function choices: Inverted or Minimize.
 */
namespace QuadaNia.IGE
{
    public enum FitnessFunction { Inverted, Minimize }
}
