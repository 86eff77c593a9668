/*
 * Node2D is a graph vertex with a position and outgoing Connections, plus internal Parent, GCost
 * and HCost that AStar's in-place search writes; RouteResult2D holds one finished route.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuadaNia
{
	namespace AI
	{
		public class Node2D
		{
			public string Name;
			public Coord2D Coordinate;
			public List<Node2D> Connections;

			internal Node2D Parent;
			internal float GCost;
			internal float HCost;
			
			public float X { get { return Coordinate.X; } set { Coordinate.X = value; } }
			public float Y { get { return Coordinate.Y; } set { Coordinate.Y = value; } }

			/// <summary>
			/// Reads the GCost left by the last in-place search.
			/// </summary>
			public float RouteCost { get { return GCost; } }

			/// <summary>
			/// Orders AStar's open set; ties go to the lower HCost.
			/// </summary>
			internal float Cost { get { return GCost + HCost; } }
		}

		/// <summary>
		/// Filled by CreateRouteResult. The three lists are parallel and ordered start first.
		/// </summary>
		public class RouteResult2D
		{
			public List<Node2D> RouteNodes;
			public List<Coord2D> RouteCoords;
			public List<float> NodeCosts;
			
			public float TotalCost;
			public float RouteCost;
			public int PointCount;

			public Node2D this[int i] { get { return RouteNodes[i]; } }
			public int Count { get { return RouteNodes.Count; } }
		}
	}
}
