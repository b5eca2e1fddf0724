using System;
using Microsoft.Xna.Framework;

namespace ProjectTower
{
    /// <summary>
    /// Shared random source for gameplay and effects. Integer ranges exclude the upper bound.
    /// </summary>
    public static class Rand
    {
        static Random random = new Random();

        public static float GetRandomFloat(float min, float max)
        {
            // A max below min gives values between max and min.
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int GetRandomInt(int min, int max)
        {
            // An empty or reversed range returns min, where Random.Next would throw for max < min;
            // (5, 5) gives 5.
            if (max <= min)
                return min;
            return random.Next(min, max);
        }

        public static Vector2 GetRandomVec2(float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(GetRandomFloat(minX, maxX), GetRandomFloat(minY, maxY));
        }

        public static bool CoinToss(float chance)
        {
            // A chance of 0 or below never passes, and 1 or above always does.
            return random.NextDouble() < chance;
        }
    }
}
