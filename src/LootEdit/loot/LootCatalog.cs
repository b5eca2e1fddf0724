using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LootEdit.loot
{
    /// <summary>
    /// The item catalog, one LootCategory per category: 0 weapons, 1 shields, 2 armor, 3 rings,
    /// charms and runes, 4 consumables, 5 magic, 6 keys, 7 materials. Init makes the empty
    /// categories and ReadLoot fills them; the texture sheet must be loaded before ReadLoot.
    /// </summary>
    public class LootCatalog
    {
        public const int CATEGORY_WEAPON = 0;
        public const int CATEGORY_RELIC = 1;
        public const int CATEGORY_ARMOR = 2;
        public const int Consumable = 4;
        public const int CATEGORY_MATERIAL = 7;
        const int TOTAL_CATEGORIES = 8;

        public static LootCategory[] category;

        /// <summary>
        /// Armor entries drawn when no armor or boots are worn.
        /// </summary>
        public static int smallclothesArmorIdx, smallclothesBootsIdx;

        public static void Init()
        {
            category = new LootCategory[TOTAL_CATEGORIES];
            for (int i = 0; i < category.Length; i++)
                category[i] = new LootCategory();
        }

        /// <summary>
        /// Reads every category in order from "loot/data" + path + ".zlx", so "/enhanced/loot"
        /// opens loot/data/enhanced/loot.zlx.
        /// </summary>
        public static void ReadLoot(string path)
        {
            BinaryReader reader = new BinaryReader(File.Open("loot/data" + path + ".zlx", FileMode.Open, FileAccess.Read));
            for (int i = 0; i < category.Length; i++)
                category[i].Read(reader);
            reader.Close();

            for (int i = 0; i < category[CATEGORY_ARMOR].loot.Length; i++)
            {
                if (category[CATEGORY_ARMOR].loot[i].name == "smallclothes_armor")
                    smallclothesArmorIdx = i;
                if (category[CATEGORY_ARMOR].loot[i].name == "smallclothes_boots")
                    smallclothesBootsIdx = i;
            }
        }

        /// <summary>
        /// The categories that hold any of the named items, in ascending order.
        /// </summary>
        public static int[] GetCategories(string[] names)
        {
            SortedSet<int> cats = new SortedSet<int>();
            foreach (string name in names)
            {
                for (int i = 0; i < category.Length; i++)
                    foreach (LootDef l in category[i].loot)
                        if (l.name == name)
                            cats.Add(i);
            }
            return cats.ToArray();
        }

        /// <summary>
        /// The categories of the items in the player's inventory, in ascending order.
        /// </summary>
        public static int[] GetCategories(ProjectTower.player.Player p)
        {
            SortedSet<int> cats = new SortedSet<int>();
            foreach (ProjectTower.player.InvLoot inv in p.playerInv.inventory)
                if (inv != null)
                    cats.Add(inv.category);
            return cats.ToArray();
        }

        /// <summary>
        /// Keys are never sold.
        /// </summary>
        public static bool CanSell(LootDef lootDef)
        {
            return lootDef.category != 6;
        }
    }
}
