namespace QuadaNia.AI
{
    /// <summary>
    /// A lane point: X is the row, Z the column and Y the height.
    /// </summary>
    public struct Coord
    {
        public float X;
        public float Y;
        public float Z;

        public static Coord Zero
        {
            get { return new Coord(); }
        }
    }
}
