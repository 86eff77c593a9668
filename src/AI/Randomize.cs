using System;

namespace QuadaNia.AI
{
    /// <summary>
    /// Random numbers from one shared generator.
    /// </summary>
    public static class Randomize
    {
        static readonly Random random = new Random();

        /// <summary>
        /// A whole number from min up to max, max left out.
        /// </summary>
        public static int Between(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Between(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
