using System.IO;
using System.Text;

namespace LootEdit
{
    /// <summary>
    /// One catalog entry: the item's names, category, type and flags, its stat values and how it
    /// is upgraded or transmuted. Entries are read by LootCategory.Read.
    /// </summary>
    public class LootDef
    {
        public string name;
        public string[] title;
        public string[] desc;
        public StringBuilder titleStr;
        public StringBuilder[] descStr;

        public int category;
        public int type;
        public int flags;
        public int special;
        public int img;
        public int texIdx;
        public int texIdx2;

        /// <summary>
        /// The material type (Materials.TYPE_*) the item is upgraded with.
        /// </summary>
        public int upgrade;

        public float durability;
        public float weight;
        public float value;
        public float upgradeFac;

        public float[] values;

        public UpgradePath[] upgradePath;

        /// <summary>
        /// One transmutation step: reqCount of reqLoot plus one outLoot as catalyst, for cost
        /// salt. reqLoot is null when the entry cannot be made by transmutation.
        /// </summary>
        public struct UpgradePath
        {
            public string reqLoot;
            public int reqCount;
            public string outLoot;
            public int cost;
        }

        /// <summary>
        /// Names from another version's creed and shop lists; only the debug playthrough reads
        /// them, against item flags.
        /// </summary>
        public const int _ARASH = 1, _HASAN = 2, _EXILE = 3, _SARISA = 4, _TALES = 5, _REGDAR = 6, _MEDEA = 7;
        public const int _CLANFIRE = 49, _SWEETMEAD = 48;
        public const int _KARORA = 1, _NISH = 2, _MUGEE = 3;

        /// <summary>
        /// Another version's names, on this version's codes: weapon types as in WeaponInv, shield
        /// types, and item flags.
        /// </summary>
        public enum WeaponType { ShortBow = 8, Fist = 10, Honing_Oil = 15, Swarm = 18 }

        public enum DemonFlags { FIRE_DRAKE_SET = 7 }

        public enum LootTypes { Shield = 0, Blockade = 1, Blunderbuss = 14 }

        public enum ItemFlags { ExcaliburShield = 1 }

        public LootDef()
        {
        }

        /// <summary>
        /// A shallow copy: the arrays and titleStr stay shared with the catalog entry until the
        /// copy is given its own; descStr starts empty.
        /// </summary>
        public LootDef(LootDef other)
        {
            name = other.name;
            title = other.title;
            titleStr = other.titleStr;
            desc = other.desc;
            category = other.category;
            type = other.type;
            flags = other.flags;
            special = other.special;
            img = other.img;
            texIdx = other.texIdx;
            texIdx2 = other.texIdx2;
            upgrade = other.upgrade;
            durability = other.durability;
            weight = other.weight;
            value = other.value;
            upgradeFac = other.upgradeFac;
            values = other.values;
            upgradePath = other.upgradePath;
        }

        /// <summary>
        /// Field order: name, titles, descriptions (each an Int32 count and strings), category,
        /// type, flags, special, img, upgrade (Int32), durability, weight, value, upgradeFac
        /// (Single), values (count and Singles), the two texture names (empty for none), then the
        /// upgrade paths (count, then reqLoot, reqCount, outLoot, cost; an empty reqLoot reads as
        /// null). titleStr is built for Game1.language. The texture sheet must be loaded first.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            title = ReadStrings(reader);
            titleStr = new StringBuilder(title[ProjectTower.Game1.language]);
            desc = ReadStrings(reader);
            category = reader.ReadInt32();
            type = reader.ReadInt32();
            flags = reader.ReadInt32();
            special = reader.ReadInt32();
            img = reader.ReadInt32();
            upgrade = reader.ReadInt32();
            durability = reader.ReadSingle();
            weight = reader.ReadSingle();
            value = reader.ReadSingle();
            upgradeFac = reader.ReadSingle();
            values = new float[reader.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
                values[i] = reader.ReadSingle();
            texIdx = GetTexIdx(reader.ReadString());
            texIdx2 = GetTexIdx(reader.ReadString());
            upgradePath = new UpgradePath[reader.ReadInt32()];
            for (int i = 0; i < upgradePath.Length; i++)
            {
                string req = reader.ReadString();
                upgradePath[i].reqLoot = req.Length > 0 ? req : null;
                upgradePath[i].reqCount = reader.ReadInt32();
                upgradePath[i].outLoot = reader.ReadString();
                upgradePath[i].cost = reader.ReadInt32();
            }
        }

        static string[] ReadStrings(BinaryReader reader)
        {
            string[] s = new string[reader.ReadInt32()];
            for (int i = 0; i < s.Length; i++)
                s[i] = reader.ReadString();
            return s;
        }

        static int GetTexIdx(string tex)
        {
            if (tex.Length == 0)
                return -1;
            return ProjectTower.texturesheet.Textures.GetTextureIdx(tex);
        }

        /// <summary>
        /// The share of a weapon's attack that is slash (values[8]); the rest is strike.
        /// </summary>
        public float GetWeaponBladeFactor()
        {
            return values[8];
        }

        public int GetUpgradeMaterial()
        {
            return upgrade;
        }

        /// <summary>
        /// The material tier (Materials.FIRE_SPARK to FIRE_NOVA) that upgrades the item from
        /// level upgradeLevel: two levels per tier, the last tier from level 6 on.
        /// </summary>
        public int GetUpgradeMaterialLevel(int upgradeLevel)
        {
            int level = upgradeLevel / 2;
            return level > loot.Materials.FIRE_NOVA ? loot.Materials.FIRE_NOVA : level;
        }

        /// <summary>
        /// One material for the first level of each tier, two for the second.
        /// </summary>
        public int GetUpgradeMaterialCount(int upgradeLevel)
        {
            return upgradeLevel % 2 + 1;
        }

        public int GetUpgradeSaltCost(int upgradeLevel)
        {
            return (upgradeLevel + 1) * 100;
        }
    }
}
