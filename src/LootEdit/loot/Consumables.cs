/*
 * Defines the integer codes for consumables: seven type codes (0 to 6) and ninety-six flag codes
 * (0 to 95, with no gaps). Its only runtime state is the index of the consumables texture, which
 * Init looks up by name.
 */
namespace LootEdit.loot
{
   public class Consumables
    {
        /// <summary>
        /// Index of the "consumables" texture in the shared texture sheet. It holds the default 0
        /// until Init runs, so read it only after Init.
        /// </summary>
        public static int consumableTexIdx;

        /// <summary>
        /// Type codes run from 0 to 6. TYPE_MAX is one past the last code, so it works as a count,
        /// for example as a loop bound in for (t = 0; t &lt; TYPE_MAX; t++).
        /// </summary>
        public const int TYPE_QUICK_USE = 0,
            TYPE_ARROW = 1,
            TYPE_BOLT = 2,
            TYPE_FLINT_SHOT = 3,
            TYPE_SMG_BULLET = 4,
            TYPE_REVOLVER_BULLET = 5,
            TYPE_SHOTGUN_SHELL = 6,
            TYPE_MAX = 7;

        /// <summary>
        /// Flag codes run from 0 to 95 with no gaps, and FLAGS_MAX (96) is the count. A few entries
        /// are spelled FLAG_ instead of FLAGS_, but they belong to the same sequence, so a new
        /// entry takes 96 and FLAGS_MAX moves to 97.
        /// </summary>
        public const int FLAGS_POTION = 0,
            FLAGS_ICON_IRON = 1,
            FLAGS_ICON_CLERIC = 2,
            FLAGS_ICON_THREE = 3,
            FLAGS_ICON_WOODS = 4,
            FLAGS_ICON_DARK = 5,
            FLAGS_ICON_SPLENDOR = 6,
            FLAGS_ICON_FOOL = 7,
            FLAGS_ICON_FIRE = 8,
            FLAGS_ICON_BONES = 9,
            FLAGS_ARROW = 10,
            FLAGS_BIG_ARROW = 11,
            FLAGS_FIRE_ARROW = 12,
            FLAGS_LIT_ARROW = 13,
            FLAGS_POISON_ARROW = 14,
            FLAGS_FROST_ARROW = 15,
            FLAGS_HOLY_ARROW = 16,
            FLAGS_DARK_ARROW = 17,
            FLAGS_BOLT = 18,
            FLAGS_BIG_BOLT = 19,
            FLAGS_FIRE_BOLT = 20,
            FLAGS_LIT_BOLT = 21,
            FLAGS_POISON_BOLT = 22,
            FLAGS_FROST_BOLT = 23,
            FLAGS_HOLY_BOLT = 24,
            FLAGS_DARK_BOLT = 25,
            FLAGS_POTION_STAMINA = 26,
            FLAGS_POTION_CURE = 27,
            FLAGS_POTION_THAW = 28,
            FLAGS_SALT_POUCH = 29,
            FLAGS_SALT_BUNDLE = 30,
            FLAGS_SALT_BAG = 31,
            FLAGS_SALT_SACK = 32,
            FLAGS_SALT_SATCHEL = 33,
            FLAGS_SALT_PACK = 34,
            FLAGS_SALT_CASE = 35,
            FLAGS_SALT_BOX = 36,
            FLAGS_SALT_CRATE = 37,
            FLAGS_SALT_CHEST = 38,
            FLAGS_HEALTH_ROLL = 39,
            FLAGS_BLESSED_WATER = 40,
            FLAGS_MANA_CLOTH = 41,
            FLAGS_REPAIR_KIT = 42,
            FLAGS_MANA_CRYSTAL = 43,
            FLAGS_HEALING_HERBS = 44,
            FLAGS_MANA_HERBS = 45,
            FLAGS_BLOOD_VIAL = 46,
            FLAGS_BLACK_SALT = 47,
            FLAGS_MANA_MEAD = 48,
            FLAGS_FIRE_WATER = 49,
            FLAGS_BOTTLED_SKY = 50,
            FLAGS_MSG_BOTTLE = 51,
            FLAGS_MSG_BOTTLE_GREEN = 52,
            FLAGS_BUFF_FIRE = 53,
            FLAGS_BUFF_LIT = 54,
            FLAGS_BUFF_POISON = 55,
            FLAGS_BUFF_FROST = 56,
            FLAGS_BUFF_HOLY = 57,
            FLAGS_BUFF_DARK = 58,
            FLAGS_FIREPOT = 59,
            FLAGS_GRENADA = 60,
            FLAG_DAGGER = 61,
            FLAG_POISON_DAGGER = 62,
            FLAG_FLAME_DAGGER = 63,
            FLAG_WATERPOT = 64,
            FLAGS_HEALTH_SHARD = 65,
            FLAGS_RETURN_BELL = 66,
            FLAGS_VISION = 67,
            FLAGS_TORCH_CONSUMABLE = 68,
            FLAGS_WOOD_DAGGER = 69,
            FLAGS_BLUE_SHARD = 70,
            FLAGS_ORANGE_PHIAL = 71,
            FLAGS_RED_WINE = 72,
            FLAGS_BLUE_WINE = 73,
            FLAGS_HORN_GUIDE = 74,
            FLAGS_HORN_WILL = 75,
            FLAGS_EXPUNGED_HEART = 76,
            FLAGS_MAGIC_CRYSTAL = 77,
            FLAGS_MAGIC_URN = 78,
            FLAGS_GOLD_WINE = 79,
            FLAGS_BUFF_SANC_FIRE = 80,
            FLAGS_BUFF_SANC_LIT = 81,
            FLAGS_BUFF_SANC_POISON = 82,
            FLAGS_BUFF_SANC_FROST = 83,
            FLAGS_BUFF_SANC_HOLY = 84,
            FLAGS_BUFF_SANC_DARK = 85,
            FLAGS_SANC_HORN_WILL = 86,
            FLAGS_EGG_WRATH = 87,
            FLAGS_BUFF_FOCUS = 88,
            FLAGS_BLOOD_POT = 89,
            FLAGS_CLEANSING_CLOTH = 90,
            FLAGS_COOP_BELL = 91,
            FLAGS_ANTIDOTE = 92,
            FLAGS_CRYSTAL_SPHERE = 93,
            FLAGS_POTATO = 94,
            FLAGS_ROCK = 95,
            FLAGS_MAX = 96;

        /// <summary>
        /// Resolves the texture index once, by name. It needs ProjectTower.texturesheet.Textures to
        /// already hold a texture named "consumables", and the field gets whatever GetTextureIdx
        /// returns for that name.
        /// </summary>
        public static void Init() {
            consumableTexIdx = ProjectTower.texturesheet.Textures.GetTextureIdx("consumables");
        }
    }
}
