/*
 * Exercises the A* search in all three working modes on small hand-built graphs. Each test loops
 * over the modes list and rebuilds its graph with the node, link and line helpers before every
 * search, so no assertion depends on state an earlier search may have left on the nodes. Expected
 * routes and costs are Euclidean distances worked out by hand from the coordinates. The last test
 * repeats searches on one graph, passing no mode, and checks that costs from one run do not leak
 * into the next.
 */
using System.Collections.Generic;
using System.Linq;
using QuadaNia.AI;
using Xunit;

namespace QuadaNia.Tests
{
    public class AStarTests
    {
        static readonly AlgorithmWork[] modes = { AlgorithmWork.WorkOnInstance, AlgorithmWork.WorkOnSoftCopy, AlgorithmWork.WorkOnFullCopy };

        static Node2D node(string name, float x, float y)
        {
            return new Node2D { Name = name, Coordinate = new Coord2D { X = x, Y = y }, Connections = new List<Node2D>() };
        }

        /// <summary>
        /// Links go both ways, so a search can walk back along any edge, as the reversed route in
        /// the last test needs.
        /// </summary>
        static void link(Node2D a, Node2D b)
        {
            a.Connections.Add(b);
            b.Connections.Add(a);
        }

        /// <summary>
        /// a(0,0) - b(3,0) - c(3,4), with a dead end d(-2,0) off a.
        /// </summary>
        static Node2D[] line()
        {
            // d is not returned; it only gives a an extra neighbour that leads away from c.
            Node2D a = node("a", 0, 0), b = node("b", 3, 0), c = node("c", 3, 4), d = node("d", -2, 0);
            link(a, b);
            link(b, c);
            link(a, d);
            return new[] { a, b, c };
        }

        [Fact]
        public void EveryModeRoutesAsNodesCoordsAndResult()
        {
            var star = new AStar();
            foreach (AlgorithmWork mode in modes)
            {
                Node2D[] g = line();
                Assert.Equal(new[] { "a", "b", "c" }, star.SearchNodes(g[0], g[2], mode).Select(n => n.Name));

                g = line();
                Assert.Equal(new[] { 0f, 0f, 3f, 0f, 3f, 4f }, star.SearchCoords(g[0], g[2], mode).SelectMany(c => new[] { c.X, c.Y }));

                g = line();
                RouteResult2D result = star.CreateRouteResult(g[0], g[2], mode);
                Assert.Equal(g, result.RouteNodes);
                Assert.Equal(g.Select(n => n.Coordinate), result.RouteCoords);
                // NodeCosts are running totals along the route: a to b is 3 and b to c adds 4,
                // giving 0, 3, 7, and RouteCost is the last of them.
                Assert.Equal(new[] { 0f, 3f, 7f }, result.NodeCosts);
                Assert.Equal(7f, result.RouteCost);
                Assert.Equal(3f, result.TotalCost);
                Assert.Equal(3, result.Count);
                Assert.Equal(3, result.PointCount);
                // Even in the copy modes the result hands back the caller's own Node2D objects,
                // not copies.
                Assert.Same(g[1], result[1]);

                // A target that nothing links to gives an empty route, not an exception.
                g = line();
                Node2D lone = node("e", 9, 9);
                Assert.Empty(star.SearchNodes(g[0], lone, mode));
                Assert.Empty(star.SearchCoords(g[0], lone, mode));
                Assert.Equal(0, star.CreateRouteResult(g[0], lone, mode).Count);
            }
        }

        [Fact]
        public void EveryModeRelinksANodeThatACheaperPathReaches()
        {
            var star = new AStar();
            foreach (AlgorithmWork mode in modes)
            {
                // p1 is expanded first and reaches x, but s-r-p2-x is the shorter way to x.
                Node2D s = node("s", 0, 0), p1 = node("p1", 5, 3), r = node("r", 0, -2), p2 = node("p2", 3, 0), x = node("x", 6, 0), t = node("t", 10, 0);
                // Via p1, x is reached at sqrt(34)+sqrt(10), about 8.99; via r and p2 it is
                // 2+sqrt(13)+3, about 8.61. p1's estimate, 5.83+5.83 = 11.66, beats r's 2+10.2 =
                // 12.2, so x must be relinked when p2 finds the cheaper way; x to t then adds 4.
                link(s, p1);
                link(p1, x);
                link(s, r);
                link(r, p2);
                link(p2, x);
                link(x, t);

                RouteResult2D result = star.CreateRouteResult(s, t, mode);
                Assert.Equal(new[] { "s", "r", "p2", "x", "t" }, result.RouteNodes.Select(n => n.Name));
                // Compared to four decimal places, since the square roots are summed in float.
                Assert.Equal(9f + (float)System.Math.Sqrt(13), result.RouteCost, 4);
            }
        }

        [Fact]
        public void EveryModeReachesTheFarCornerOfAGrid()
        {
            var star = new AStar();
            foreach (AlgorithmWork mode in modes)
            {
                var grid = new Node2D[12, 12];
                for (int i = 0; i < 12; i++)
                    for (int j = 0; j < 12; j++)
                    {
                        grid[i, j] = node(i + "," + j, i, j);
                        if (i > 0) link(grid[i, j], grid[i - 1, j]);
                        if (j > 0) link(grid[i, j], grid[i, j - 1]);
                    }

                // Any shortest way through the four-way linked grid takes 11 steps along each
                // axis, 22 moves, so the route holds 23 nodes counting the start.
                List<Node2D> route = star.SearchNodes(grid[0, 0], grid[11, 11], mode, 200);
                Assert.Same(grid[11, 11], route.Last());
                Assert.Equal(23, route.Count);
            }
        }

        [Fact]
        public void AnInPlaceSearchIgnoresCostsLeftByAnEarlierOne()
        {
            var star = new AStar();
            Node2D[] g = line();
            RouteResult2D first = star.CreateRouteResult(g[0], g[2]);

            // The route from c back to a must start its costs fresh: c to b is 4 and b to a is 3,
            // so 0, 4, 7.
            RouteResult2D back = star.CreateRouteResult(g[2], g[0]);
            Assert.Equal(new[] { 0f, 4f, 7f }, back.NodeCosts);
            Assert.Equal(7f, back.RouteCost);

            // A bare search between the two runs must not change what the next result reports.
            star.SearchNodes(g[0], g[2]);
            RouteResult2D again = star.CreateRouteResult(g[0], g[2]);
            Assert.Equal(first.NodeCosts, again.NodeCosts);
            Assert.Equal(first.RouteCost, again.RouteCost);
        }
    }
}
