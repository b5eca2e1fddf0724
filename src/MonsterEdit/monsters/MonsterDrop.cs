namespace MonsterEdit.monsters
{
    /// <summary>
    /// One of a monster's six drop slots; an empty dropLoot marks an unused slot. dropRate is the
    /// chance handed to CharStats.GetDropSuccess.
    /// </summary>
    public class MonsterDrop
    {
        public string dropLoot;
        public int dropCount;
        public float dropRate;
    }
}
