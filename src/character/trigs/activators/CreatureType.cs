namespace ProjectTower.character.trigs.activators
{
    /// <summary>
    /// MonsterDef.creature values that CharTrigGore bleeds by. Creatures 0 to 5 bleed and 6 to 8
    /// don't (HitGore); 2 is the demon (CharRects) and 4 bleeds the 88-90 gloop set (HitGore).
    /// </summary>
    public enum CreatureType { HUMAN = 0, ALIEN = 1, UNDEAD = 3, SLIME = 4, MACHINE = 5 }
}
