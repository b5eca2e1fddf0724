using C = LootEdit.loot.Consumables;

namespace ProjectTower.character.update
{
    /// <summary>
    /// The consumable names CharUpdateItems uses, each pointing at the flag of this version's
    /// consumable (LootEdit.loot.Consumables) that plays the same use animation.
    /// </summary>
    public enum ConsumablesFlags
    {
        // drunk ("potion")
        Estus = C.FLAGS_POTION, NumberFlask = C.FLAGS_POTION_STAMINA, FlameTainted = C.FLAGS_FIRE_WATER, Phial = C.FLAGS_ORANGE_PHIAL,
        /// <summary>
        /// If two of these constants held the same value, their names would be one enum value, and
        /// a switch listing both as cases would not compile.
        /// </summary>
        EmptyPhial = C.FLAGS_POTION_CURE, Hater = C.FLAGS_POTION_THAW, Flail = C.FLAGS_BLOOD_VIAL, Harvester = C.FLAGS_MANA_MEAD,
        Cracked = C.FLAGS_HEALTH_SHARD, DefaultFlask = C.FLAGS_BLESSED_WATER, HolyWater = C.FLAGS_BOTTLED_SKY, Thorn = C.FLAGS_RED_WINE,
        Chasm = C.FLAGS_BLUE_WINE, Luck = C.FLAGS_GOLD_WINE, Flameless = C.FLAGS_ANTIDOTE,
        // bells
        BellOfMemory = C.FLAGS_RETURN_BELL, CarvingBellOfMimicry = C.FLAGS_COOP_BELL, CarvingBellOfCall = C.FLAGS_BLUE_SHARD,
        FuckItRelic = C.FLAGS_EXPUNGED_HEART,
        // eaten
        Red = C.FLAGS_HEALING_HERBS, RedDried = C.FLAGS_MANA_HERBS, Green = C.FLAGS_POTATO,
        // horns
        BlastHorn = C.FLAGS_HORN_GUIDE, BlastHornWhirl = C.FLAGS_HORN_WILL, FalseWord = C.FLAGS_SANC_HORN_WILL,
        // crystals
        Crystallizer = C.FLAGS_MANA_CRYSTAL, CrystallizerWill = C.FLAGS_MAGIC_CRYSTAL, RemoveCurse = C.FLAGS_CRYSTAL_SPHERE,
        // rubbed
        PaleShroud = C.FLAGS_MANA_CLOTH, CrackedEffigy = C.FLAGS_CLEANSING_CLOTH,
        // thrown
        Mugweed = C.FLAG_DAGGER, MugweedAddled = C.FLAG_POISON_DAGGER, Pot = C.FLAG_FLAME_DAGGER, Bomb = C.FLAGS_WOOD_DAGGER,
        /// <summary>
        /// FLAG_ and FLAGS_ constants are both Consumables fields and are taken as they are.
        /// </summary>
        ShatterPot = C.FLAGS_FIREPOT, ShatterPotAlt = C.FLAGS_GRENADA, LightningPot = C.FLAG_WATERPOT, Blizzardgourd = C.FLAGS_BLOOD_POT,
        AutonomousPot = C.FLAGS_EGG_WRATH, AutonomousPotAlt = C.FLAGS_ROCK,
        // messages
        BlastBarrel = C.FLAGS_MSG_BOTTLE, BlastPowder = C.FLAGS_MSG_BOTTLE_GREEN,
        // salt
        Salt1 = C.FLAGS_SALT_POUCH, Salt2 = C.FLAGS_SALT_BUNDLE, Salt3 = C.FLAGS_SALT_BAG, Salt4 = C.FLAGS_SALT_SACK, Salt5 = C.FLAGS_SALT_SATCHEL,
        /// <summary>
        /// Salt1 to Salt10 pair with the salt constants in the order written. The numbers in the
        /// names select nothing by themselves.
        /// </summary>
        Salt6 = C.FLAGS_SALT_PACK, Salt7 = C.FLAGS_SALT_CASE, Salt8 = C.FLAGS_SALT_BOX, Salt9 = C.FLAGS_SALT_CRATE, Salt10 = C.FLAGS_SALT_CHEST,
        // weapon buffs
        Buff1 = C.FLAGS_BUFF_FIRE, Buff2 = C.FLAGS_BUFF_LIT, Buff3 = C.FLAGS_BUFF_POISON, Buff4 = C.FLAGS_BUFF_FROST, Buff5 = C.FLAGS_BUFF_HOLY,
        Buff6 = C.FLAGS_BUFF_DARK, Buff7 = C.FLAGS_BUFF_SANC_FIRE, Buff8 = C.FLAGS_BUFF_SANC_LIT, Buff9 = C.FLAGS_BUFF_SANC_POISON,
        Buff10 = C.FLAGS_BUFF_SANC_FROST, Buff11 = C.FLAGS_BUFF_SANC_HOLY, Buff12 = C.FLAGS_BUFF_SANC_DARK
    }
}
