using System.Collections.Generic;
using QuadaNia.AI;

namespace Frames
{
	/// <summary>
	/// The search state that the copy modes of AStar keep for a node, so that costs and parents
	/// stay off the shared Node2D objects.
	/// </summary>
	public class Binding2D
	{
		public Node2D Node;
		public Binding2D Parent;
		public List<Binding2D> Neighbours;
		public float GCost;
		public float HCost;

		/// <summary>
		/// A* priority, the path cost so far plus the estimate to the target.
		/// </summary>
		public float Cost { get { return GCost + HCost; } }
	}
}
