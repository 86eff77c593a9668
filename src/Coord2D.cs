using System;

namespace QuadaNia
{
	namespace AI
	{
		/// <summary>
		/// A point of the A* graph plane. A value type, so Node2D.X and Y write into its own copy.
		/// </summary>
		public struct Coord2D
		{
			public float X;
			public float Y;

			/// <summary>
			/// Straight-line distance, so (0,0) to (3,4) is 5.
			/// </summary>
			public static float Distance(Coord2D a, Coord2D b)
			{
				float dx = b.X - a.X;
				float dy = b.Y - a.Y;
				return (float)Math.Sqrt(dx * dx + dy * dy);
			}
		}
	}
}
