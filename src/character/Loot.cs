namespace ProjectTower.character
{
    /// <summary>
    /// Weapon names that CharCols' execution picks its finishing move by. Category.Weapons is loot
    /// category 0. This version's catalog gives weapon types by number only, so the names are
    /// numbered in order; each only changes the move when the victim has the matching
    /// impaled or crushedin animation.
    /// </summary>
    public static class Loot
    {
        public enum Category { Weapons = 0 }

        public enum Weapon { Spear, Sith, Pike, Hatchet, Sword, Crozius, Halberd, Poleaxe, Halfspear, BladeSpear, Hammer, Club, Mace, Maul, Sledgehammer }
    }
}
