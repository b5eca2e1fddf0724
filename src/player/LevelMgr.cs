/*
 * Builds a table of the salt cost for each level and sums that cost between two levels.
 */
namespace ProjectTower.player
{
    public class LevelMgr
    {
        public static long[] saltToLevel;
        public const int MAX_LEVEL = 550;

        public const int START_SALT_TO_LEVEL = 500;

        public static void Init()
        {
            saltToLevel = new long[MAX_LEVEL];

            saltToLevel[1] = START_SALT_TO_LEVEL; // saltToLevel[0] is unused.

            for (int i = 2; i < saltToLevel.Length;i++)
            {
                // Each step adds 5i+21 to the unrounded previous cost, and rounding down to a
                // multiple of 20 happens afterwards. For example, [2] = 531 → 520 and [3] = 567 →
                // 560.
                saltToLevel[i] = saltToLevel[i - 1] + (i * 5 + 21);
            }

            for (int i = 1; i < saltToLevel.Length; i++)
            {
                saltToLevel[i] = ((int)(saltToLevel[i] / 20)) * 20;
            }
        }

        /// <summary>
        /// Sums the costs for levels level through nextLevel−1. For example, going from 1 to 3
        /// gives 500 + 520 = 1020.
        /// </summary>
        internal static int GetLevelSaltDifference(int level, int nextLevel)
        {
            if (nextLevel <= level)
                return 0;

            long salt = 0;
            for (int i = level; i < nextLevel; i++)
            {
                salt += saltToLevel[i];
            }

            return (int)salt;
        }
    }
}
