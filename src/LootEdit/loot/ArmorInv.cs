namespace LootEdit.loot
{
    public class ArmorInv
    {
        /// <summary>
        /// Category 1 type 4 is kept out of the shield lists, the loadouts and the shops.
        /// </summary>
        public const int TYPE_BELT = 4;

        /// <summary>
        /// Item info mode for the upgrade menu's item grid (Upgrades.UPGRADE_UPGRADE).
        /// </summary>
        public const int TYPE_REFINE = 1;
    }
}
