namespace LootEdit.loot
{
    /// <summary>
    /// Weapon type codes (LootDef.type in category 0), in the order of the weapon class strings
    /// in InvPicker (dagger 0 to wand 16). Scythe, spear and the two throwing types belong to
    /// another version's list: spear has its own pairing with 13 in Upgrades, so these four take
    /// the unused codes.
    /// </summary>
    public class WeaponInv
    {
        public const int TYPE_DAGGER = 0,
            TYPE_SWORD = 1,
            TYPE_AXE = 3,
            TYPE_HALBERD = 5,
            TYPE_TORCH = 15,
            TYPE_SCYTHE = 17,
            TYPE_SPEAR = 18,
            TYPE_THROW_1 = 19,
            TYPE_THROW_2 = 20;
    }
}
