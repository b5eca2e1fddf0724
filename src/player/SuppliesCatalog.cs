/*
 * Defines the selectable supply options, each a localized name and a list of loot strings, in a
 * static array indexed by the SUPPLY constants. Init must run before supplies is read, since the
 * field is null until then.
 */
using System;
using System.Text;

using DialogEdit;

namespace ProjectTower.player
{
    public class SuppliesCatalog
    {

        public struct Supplies
        {
            public StringBuilder name;
            public string[] loot;

            public Supplies(string name, string[] loot)
            {
                this.name = new StringBuilder(name);
                this.loot = loot;
            }
        }

        public static Supplies[] supplies;

        public const int SUPPLY_NONE                 = 0;
        public const int SUPPLY_HEALING_SHARDS       = 1;
        public const int SUPPLY_STATUE_SELLSWORD     = 2;
        public const int SUPPLY_AMBER_IDOL           = 3;
        public const int SUPPLY_SALT_RING            = 4;
        public const int SUPPLY_CRYSTAL_SPHERE       = 5;

        public const int TOTAL_SUPPLIES              = 6;

        public static void Init()
        {
            // The length is written as 6 here and must stay equal to TOTAL_SUPPLIES so that every
            // SUPPLY constant indexes a valid entry. Entry 0 has null loot, so code reading loot
            // must allow for null.
            supplies = new Supplies[6]{
                new Supplies(LocStrings.GetLocStr(443), null),
                new Supplies(LocStrings.GetLocStr(438), new String[] { "health_shard/10" } ),
                new Supplies(LocStrings.GetLocStr(439), new string[] { "statue_sellsword" } ),
                new Supplies(LocStrings.GetLocStr(440), new string[] { "amber_flame" } ),
                new Supplies(LocStrings.GetLocStr(441), new string[] { "ring_salt" } ),
                new Supplies(LocStrings.GetLocStr(442), new string[] { "crystal_sphere" } )
                };
        }
    }
}
