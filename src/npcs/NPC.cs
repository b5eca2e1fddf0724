namespace ProjectTower.npcs
{
    /// <summary>
    /// An NPC entry: the monster name its characters are placed as, and the side (face) the
    /// player turns to when branded by it, set from the map's "brandfire" script.
    /// </summary>
    public class NPC
    {
        public string monsterName;
        public int brandFire;

        public NPC(string monsterName)
        {
            this.monsterName = monsterName;
        }
    }
}
