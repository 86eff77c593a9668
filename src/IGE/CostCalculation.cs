/*
 * Cost calculation modes: Normal, Quadratic, or Cubic.
 */
namespace QuadaNia.IGE
{
    public enum CostCalculation { Normal, Quadratic, Cubic }
}
