/*
 * Plain settings: iteration, depth and spot limits, plus horizontal, vertical and diagonal cost
 * coefficients.
 */
namespace QuadaNia.IGE
{
    public struct MatrixProperties
    {
        public int MaxIteration;
        public int SearchDepth;
        public int MaxSpots;

        public float HorizontalCostCoef;
        public float VerticalCostCoef;
        public float DiagonalCostCoef;
    }
}
