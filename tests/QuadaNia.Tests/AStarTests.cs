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
                Assert.Equal(new[] { 0f, 3f, 7f }, result.NodeCosts);
                Assert.Equal(7f, result.RouteCost);
                Assert.Equal(3f, result.TotalCost);
                Assert.Equal(3, result.Count);
                Assert.Same(g[1], result[1]);
            }
        }
    }
}
