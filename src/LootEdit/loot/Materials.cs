/*
 * Integer codes for materials: eight type codes (0 to 7, with TYPE_MAX = 8) and a list of flag
 * codes.
 */
namespace LootEdit.loot
{
    public class Materials
    {
        public const int TYPE_RED = 0,
            TYPE_BLUE = 1,
            TYPE_WHITE = 2,
            TYPE_BLACK = 3,
            TYPE_KRAEKEN = 4,
            TYPE_AMBER = 5,
            TYPE_BEAST = 6,
            TYPE_DICE = 7,
            TYPE_MAX = 8;

        /// <summary>
        /// The FIRE_ codes take 0 to 3, and the FLAGS_ list starts at 4, continuing the same
        /// numbering up to 27, with FLAGS_MAX = 28 as one past the last.
        /// </summary>
        public const int FIRE_SPARK = 0,
            FIRE_FLAME = 1,
            FIRE_BLAZE = 2,
            FIRE_NOVA = 3;

        /// <summary>
        /// A new flag takes 28 and raises FLAGS_MAX; it must stay clear of the 0 to 3 used by the
        /// FIRE_ codes.
        /// </summary>
        public const int FLAGS_HAMMER_FIRE = 4,
            FLAGS_HAMMER_LIGHTNING = 5,
            FLAGS_HAMMER_POISON = 6,
            FLAGS_HAMMER_FROST = 7,
            FLAGS_HAMMER_HOLY = 8,
            FLAGS_HAMMER_DARK = 9,
            FLAGS_STATUE_MERCHANT = 10,
            FLAGS_STATUE_CLERIC = 11,
            FLAGS_STATUE_MAGE = 12,
            FLAGS_STATUE_BLACKSMITH = 13,
            FLAGS_BLACK_PEARL = 14,
            FLAGS_STATUE_MERCHANT_2 = 15,
            FLAGS_STATUE_CLERIC_2 = 16,
            FLAGS_STATUE_MAGE_2 = 17,
            FLAGS_STATUE_BLACKSMITH_2 = 18,
            FLAGS_STATUE_MERCHANT_3 = 19,
            FLAGS_STATUE_CLERIC_3 = 20,
            FLAGS_STATUE_MAGE_3 = 21,
            FLAGS_STATUE_BLACKSMITH_3 = 22,
            FLAGS_STATUE_ALCHEMIST = 23,
            FLAGS_STATUE_GUIDE = 24,
            FLAGS_STATUE_LEADER = 25,
            FLAGS_STATUE_SELLSWORD = 26,
            FLAGS_GRAY_PEARL = 27,
            FLAGS_MAX = 28;
    }
}
