using System.IO;

namespace MonsterEdit.monsters
{
    /// <summary>
    /// The monster catalogs of both game modes. Init reads them; catalog points at the set in use
    /// (GameModeMgr switches it) and is what Read fills.
    /// </summary>
    public class MonsterCatalog
    {
        public static MonsterDef[] catalog;
        public static MonsterDef[] classic;
        public static MonsterDef[] enhanced;

        /// <summary>
        /// Reads monsters/data/classic/monsters.zox, then the enhanced file, and leaves catalog
        /// on the enhanced set.
        /// </summary>
        public static void Init()
        {
            BinaryReader reader = new BinaryReader(File.Open("monsters/data/classic/monsters.zox", FileMode.Open, FileAccess.Read));
            Read(reader);
            reader.Close();
            classic = catalog;
            reader = new BinaryReader(File.Open("monsters/data/enhanced/monsters.zox", FileMode.Open, FileAccess.Read));
            Read(reader);
            reader.Close();
            enhanced = catalog;
        }

        /// <summary>
        /// An Int32 count followed by that many monsters.
        /// </summary>
        public static void Read(BinaryReader reader)
        {
            catalog = new MonsterDef[reader.ReadInt32()];
            for (int i = 0; i < catalog.Length; i++)
            {
                catalog[i] = new MonsterDef();
                catalog[i].Read(reader);
            }
        }

        /// <summary>
        /// The first monster with this name, or -1.
        /// </summary>
        public static int GetIdxFromString(string name)
        {
            for (int i = 0; i < catalog.Length; i++)
            {
                if (catalog[i].name == name)
                    return i;
            }
            return -1;
        }

        public static string GetStringFromIdx(int idx)
        {
            return catalog[idx].name;
        }

        /// <summary>
        /// Another version's names for the monster types that are not creatures.
        /// </summary>
        public static class Attribs
        {
            public enum Type { ITEM = 2, SCENERY = 6, PROJECTILE = 7, DYIING = 9, COINS = 10 }
        }
    }
}
