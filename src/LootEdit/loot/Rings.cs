/*
 * Integer codes and tuning numbers for three kinds: TYPE_RING, TYPE_CHARM and TYPE_RUNE. Each kind
 * has its own flag list starting at 0, so the same number means different things depending on the
 * TYPE_ code. Each list ends with a *_FLAGS_MAX that is one past its last code.
 */
namespace LootEdit.loot
{
    public class Rings
    {
        public const int TYPE_RING = 0,
            TYPE_CHARM = 1,
            TYPE_RUNE = 2;

        /// <summary>
        /// Ring codes run 0 to 47 with no gaps (RING_FLAGS_MAX = 48). Charm codes run 0 to 19
        /// (maximum 20), and rune codes run 0 to 5 (maximum 6).
        /// </summary>
        public const int RING_PHYS_DEFENSE = 0,
            RING_LIT_DEFENSE = 1,
            RING_FIRE_DEFENSE = 2,
            RING_POISON_DEFENSE = 3,
            RING_BLADED_DEFENSE = 4,
            RING_HOLY_DEFENSE = 5,
            RING_DARK_DEFENSE = 6,
            RING_ITEM_FIND = 7,
            RING_SALT_FIND = 8,
            RING_GOLD_FIND = 9,
            RING_HP_REGEN = 10,
            RING_MP_REGEN = 11,
            RING_STAMINA_REGEN = 12,
            RING_POISE = 13,
            RING_STR = 14,
            RING_DEX = 15,
            RING_WILLPOWER = 16,
            RING_ENDURANCE = 17,
            RING_ROLLING = 18,
            RING_DAMAGE = 19,
            RING_HP_TO_MP = 20,
            RING_MAGIC = 21,
            RING_WISDOM = 22,
            RING_HEALS = 23,
            RING_LIGHT = 24,
            RING_FIRE_DMG = 25,
            RING_CHEAP_MAGIC = 26,
            RING_CHEAP_PRAYERS = 27,
            RING_REDUCE_WOUNDING = 28,
            RING_REDUCE_FATIGUE = 29,
            RING_SALT_SEEK = 30,
            RING_MELEE = 31,
            RING_BLOODY = 32,
            RING_MAG_BOOST = 33,
            RING_MAG_BALANCE = 34,
            RING_MP_MOAT = 35,
            RING_LEECH = 36,
            RING_REFLECT = 37,
            RING_ARMOR_MELEE = 38,
            RING_SHIELD_CORRUPTION_FED = 39,
            RING_SHIELD_THORNS = 40,
            RING_ARMOR_THORNS = 41,
            RING_ARMOR_TORCH = 42,
            RING_ARMOR_ = 43,
            RING_THROW = 44,
            RING_ITEM_FIND_LESSER = 45,
            RING_SHIELD_EASY_PARRY = 46,
            RING_FLAGS_UMBRAL_SIGHT = 47,
            RING_FLAGS_MAX = 48;

        public const int CHARM_ATK = 0,
            CHARM_POISE = 1,
            CHARM_SPEED = 2,
            CHARM_REACH = 3,
            CHARM_FIRE = 4,
            CHARM_LIT = 5,
            CHARM_POISON = 6,
            CHARM_BLADED = 7,
            CHARM_HOLY = 8,
            CHARM_DARK = 9,
            CHARM_CURSED = 10,
            CHARM_HP_LEECH = 11,
            CHARM_MP_LEECH = 12,
            CHARM_DYING_OVERKILL = 13,
            CHARM_HEAVY_POISON = 14,
            CHARM_SALT_OVERLOAD = 15,
            CHARM_LANTERN = 16,
            CHARM_EASE = 17,
            CHARM_BLUNT = 18,
            CHARM_SHADOW = 19,
            CHARM_FLAGS_MAX = 20;

        public const int RUNE_UPSIDE_DOWN = 0,
            RUNE_DASH = 1,
            RUNE_WALL_JUMP = 2,
            RUNE_DOUBLE_JUMP = 3,
            RUNE_RED_BLOCK = 4,
            RUNE_BLUE_ETHER = 5,
            RUNE_FLAGS_MAX = 6;

        /// <summary>
        /// Fixed tuning numbers, each named after the ring or charm effect it belongs to.
        /// </summary>
        public const float HEALS_BONUS_VAL = 1.25f;
        public const float RING_POISE_BOOST = 20;
        public const float THROW_RING_VAL = 1.5f;
        public const float MENDING_HP_REGEN_PERCENT_VAL = 1f;
        /// <summary>
        /// 1f / 2f is float division and evaluates to 0.5; written as 1 / 2, integer division would
        /// give 0.
        /// </summary>
        public const float HEARTSPENT_HP_RATIO = 1f / 2f;
        public const float HEARTSPENT_MP_RATIO = 1f / 2f;
        /// <summary>
        /// These are integers, unlike the floats above, so arithmetic with them stays integral
        /// unless it is mixed with a float.
        /// </summary>
        public const int RING_STAT_VAL = 3;
        public const int KISMET_ITEM_FIND_VAL = 15;
        public const int ITEM_FIND_LESSER_VAL = 5;
    }
}
