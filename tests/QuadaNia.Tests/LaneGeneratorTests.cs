/*
 * Checks the lane generator on small grids: Generate must place the requested nodes at heights
 * inside the given range, fence each with -9 cells, and price the lane as the sum of distances
 * between every pair of nodes. Further tests show generation ending on a low hardness value or on
 * a full grid, costs following the horizontal or vertical calculation chosen in Properties, cells
 * read and written through a Coord, and Node.Bind measuring the offset to each bound node.
 * Distances take X as the row and Z as the column, leaving the height Y out.
 */
using System;
using System.Linq;
using QuadaNia.AI;
using QuadaNia.IGE;
using Xunit;

namespace QuadaNia.Tests
{
    public class LaneGeneratorTests
    {
        /// <summary>
        /// Flat distance on the grid: Y plays no part, so (0,h,0) to (3,h',4) is 5 whatever the two
        /// heights.
        /// </summary>
        static float distance(Coord a, Coord b)
        {
            return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Z - b.Z) * (a.Z - b.Z));
        }

        [Fact]
        public void GeneratePlacesNodesWithKeepOutAndPricesEveryPair()
        {
            var lane = new LaneGenerator(8, 8, 1, 5, 3);
            lane.Generate(float.MaxValue);

            Assert.True(lane.IsDone);
            Assert.Equal(5, lane.ElementCount);
            // Only the first ElementCount entries of NodeCoords are checked.
            Coord[] nodes = lane.NodeCoords.Take(lane.ElementCount).ToArray();
            float total = 0;
            for (int k = 0; k < nodes.Length; k++)
            {
                int row = (int)nodes[k].X, col = (int)nodes[k].Z;
                // A node's cell holds its height, and every in-grid neighbour of it, diagonals
                // included, must be -9; the Min and Max clamps skip neighbours outside the 8x8
                // grid.
                Assert.Equal(nodes[k].Y, lane.Matrix[row][col]);
                Assert.InRange(lane.Matrix[row][col], 1, 3);
                for (int i = Math.Max(0, row - 1); i <= Math.Min(7, row + 1); i++)
                    for (int j = Math.Max(0, col - 1); j <= Math.Min(7, col + 1); j++)
                        if (i != row || j != col)
                            Assert.Equal(-9, lane.Matrix[i][j]);
                // Each pair is counted once, node k against every earlier node.
                for (int i = 0; i < k; i++)
                    total += distance(nodes[i], nodes[k]);
            }
            Assert.Equal(total, lane.TotalCost, 3);
            // Only node cells are positive, so a count of five means no stray heights.
            Assert.Equal(5, lane.Matrix.Sum(r => r.Count(v => v > 0)));

            lane.Reset();
            Assert.Equal(0, lane.ElementCount);
            Assert.All(lane.Matrix, r => Assert.All(r, v => Assert.Equal(0, v)));

            // Shape(4, 5, 0) resizes to 4 rows by 5 columns, and Size is their product, 20.
            lane.Shape(4, 5, 0);
            Assert.Equal(new[] { 4, 5 }, lane.Dimension);
            Assert.Equal(20, lane.Size);
        }

        [Fact]
        public void GenerationStopsAtHardnessOrAFullGrid()
        {
            // With hardness 0.001 the run stops at two nodes, though ten are asked for.
            var lane = new LaneGenerator(8, 8, 1, 10);
            lane.Generate(0.001f);
            Assert.Equal(2, lane.ElementCount);

            // On a 3x3 grid each node fences off its neighbours, so at most four fit, as at the
            // four corners; once the run ends every cell is a node or a fence, none left at 0.
            lane = new LaneGenerator(3, 3, 1, 9);
            lane.CreationSpeed = Creation.Fast;
            lane.Generate(float.MaxValue);
            Assert.True(lane.IsDone);
            Assert.InRange(lane.ElementCount, 1, 4);
            Assert.DoesNotContain(0, lane.Matrix.SelectMany(r => r));
        }

        [Fact]
        public void CostFollowsTheOrientationsCalculation()
        {
            // One row: the link is horizontal.
            var lane = new LaneGenerator(1, 9, 0, 2);
            lane.Properties.HorizontalCalculation = CostCalculation.Quadratic;
            lane.Properties.HorizontalCostMultiplier = 2f;
            lane.Generate(float.MaxValue);
            // Quadratic with multiplier 2: nodes 4 columns apart would cost 2*4*4 = 32.
            float d = Math.Abs(lane.NodeCoords[0].Z - lane.NodeCoords[1].Z);
            Assert.Equal(2f * d * d, lane.TotalCost);

            // One column: the link is vertical.
            lane = new LaneGenerator(9, 1, 0, 2);
            lane.Properties.Function = FitnessFunction.Inverted;
            lane.Properties.VerticalCalculation = CostCalculation.Cubic;
            lane.Properties.Bias = 3f;
            lane.Generate(float.MaxValue);
            // Inverted with Bias 3 and Cubic divides the bias by the cube: nodes 2 rows apart
            // would cost 3/8 = 0.375.
            d = Math.Abs(lane.NodeCoords[0].X - lane.NodeCoords[1].X);
            Assert.Equal(3f / (d * d * d), lane.TotalCost, 5);
        }

        [Fact]
        public void CellsByCoordinate()
        {
            var lane = new LaneGenerator(3, 4, 0, 1);
            var coord = new Coord { X = 2, Y = 7, Z = 3 };
            // Without a value, SetMatrix writes the coordinate's Y into row X, column Z; the
            // overload with a value writes that value instead, and IsMatrixFilled reads the cell
            // back, 0 where nothing was set.
            lane.SetMatrix(coord);
            Assert.Equal(7, lane.IsMatrixFilled(coord));
            Assert.Equal(7, lane.Matrix[2][3]);

            lane.SetMatrix(coord, 4);
            Assert.Equal(4, lane.IsMatrixFilled(coord));
            Assert.Equal(0, lane.IsMatrixFilled(Coord.Zero));
        }

        [Fact]
        public void BindMeasuresDirectionOrientationAndStrength()
        {
            // a sits at (1,1): the first partner is 3 and 4 away, a cross link of strength 5; the
            // second differs only in Y and counts as horizontal; the third differs only in X and
            // counts as vertical, strength 1.
            var a = new Node(0) { X = 1, Y = 1 };
            a.Bind(new Node(1) { X = 4, Y = 5 });
            a.Bind(new Node(2) { X = 1, Y = -3 });
            a.Bind(new Node(3) { X = 0, Y = 1 });

            Binding cross = a.FirstBinding, horizontal = a.Bindings[1], vertical = a.LastBinding;
            Assert.Equal(new object[] { 3, 4, BindDirection.RightBack, BindOrientation.Cross, 5f },
                new object[] { cross.DeltaX, cross.DeltaY, cross.Direction, cross.Orientation, cross.BindStrength });
            Assert.Equal(new object[] { 0, -4, BindDirection.Left, BindOrientation.Horizontal, 4f },
                new object[] { horizontal.DeltaX, horizontal.DeltaY, horizontal.Direction, horizontal.Orientation, horizontal.BindStrength });
            Assert.Equal(new object[] { -1, 0, BindDirection.Front, BindOrientation.Vertical, 1f },
                new object[] { vertical.DeltaX, vertical.DeltaY, vertical.Direction, vertical.Orientation, vertical.BindStrength });

            // The third binding's cost is left unset and adds nothing: the total is 5+4 = 9, and
            // averaged over three bindings that gives 3.
            cross.BindCost = 5f;
            horizontal.BindCost = 4f;
            a.CalculateCost();
            Assert.Equal(9f, a.TotalCost);
            Assert.Equal(3f, a.AvgCost);

            // Removing the bindings also zeroes TotalCost, and Reset puts the coordinate back to
            // 0,0.
            a.RemoveBindings();
            Assert.Null(a.FirstBinding);
            Assert.Equal(0f, a.TotalCost);

            a.Reset();
            Assert.Equal(new[] { 0, 0 }, a.Coord);
        }
    }
}
