namespace ProjectTower.config
{
    /// <summary>
    /// Per-creed data, indexed by creed (0 is no creed). consumable lists the sanctuary items a
    /// creed hands out as "name/count"; WorkUpgrade offers them and Sanctuary.SetCreedLoadout
    /// refills them. GameModeMgr rebuilds the table when the game mode changes.
    /// </summary>
    public static class Creeds
    {
        public class CreedDef
        {
            public string[] consumable;

            public CreedDef(params string[] consumable)
            {
                this.consumable = consumable;
            }
        }

        public const int TOTAL_CREEDS = 10;

        public static CreedDef[] creedDef;

        public static void Init()
        {
            creedDef = new CreedDef[TOTAL_CREEDS];
            creedDef[0] = new CreedDef();
            for (int i = 1; i < TOTAL_CREEDS; i++)
                creedDef[i] = new CreedDef("health_shard/2", "cleansing_cloth/3");
        }
    }
}
