using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuadaNia.AI;
using QuadaNia.IGE;

namespace QuadaNia.Example
{
    /// <summary>
    /// Calls each part of the library once: an A* route, a perceptron trained from a file and
    /// saved as XML, and a generated lane.
    /// </summary>
    class Program
    {
        static Node2D node(string name, float x, float y)
        {
            return new Node2D { Name = name, Coordinate = new Coord2D { X = x, Y = y }, Connections = new List<Node2D>() };
        }

        static void Main()
        {
            // A* over a small graph: the short way a-b-d beats a-c-d.
            Node2D a = node("a", 0, 0), b = node("b", 3, 0), c = node("c", 0, 6), d = node("d", 3, 4);
            a.Connections.AddRange(new[] { b, c });
            b.Connections.Add(d);
            c.Connections.Add(d);
            RouteResult2D route = new AStar().CreateRouteResult(a, d);
            Console.WriteLine("Route: " + string.Join(" -> ", route.RouteNodes.Select(n => n.Name)) + ", cost " + route.RouteCost);

            // Perceptron: train on AND from a text file, save as XML, load into a second one.
            string root = Path.Combine(Path.GetTempPath(), "quadania-example") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            File.WriteAllText(root + "and.txt", "0 0 0\n0 1 0\n1 0 0\n1 1 1");
            var streamer = new PerceptronStreamer(root);
            var perceptron = new Perceptron();
            perceptron.Initialize();
            streamer.Read.TrainingSet("and.txt", 2, perceptron);
            perceptron.Train(0.1f);
            streamer.Write.ToXML("and.xml", perceptron);
            var loaded = new Perceptron();
            loaded.Initialize();
            streamer.Read.FromXML("and.xml", loaded);
            foreach (float[] input in new[] { new[] { 0f, 0f }, new[] { 0f, 1f }, new[] { 1f, 0f }, new[] { 1f, 1f } })
                Console.WriteLine("AND " + input[0] + " " + input[1] + " = " + perceptron.Process(input) + ", loaded: " + loaded.Process(input));

            // Lane: heights 1..3 on an 8x8 grid, -9 around each node.
            var lane = new LaneGenerator(8, 8, 1, 5, 3);
            lane.Generate(float.MaxValue);
            Console.WriteLine("Lane of " + lane.ElementCount + " nodes, cost " + lane.TotalCost + ":");
            foreach (int[] row in lane.Matrix)
                Console.WriteLine(string.Join(" ", row.Select(v => v.ToString().PadLeft(2))));
        }
    }
}
