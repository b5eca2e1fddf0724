using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootEdit;
using ProjectTower.hud;
using SkillTreeEdit.skilltree;

namespace ProjectTower.player
{
    /// <summary>
    /// A player's level and skill-tree state, and what follows from it. stat[] (strength,
    /// endurance, dexterity, will, magic, wisdom) and itemClass[] are rebuilt by UpdateStats from
    /// the owned nodes: treeUnlocks (ranks bought with black pearls) and the two classUnlocks
    /// nodes the starting class gives for free.
    /// </summary>
    public class PlayerStats
    {
        public const int STAT_STR = 0;
        public const int STAT_END = 1;
        public const int STAT_DEX = 2;
        public const int STAT_WIL = 3;
        public const int STAT_MAG = 4;
        public const int STAT_WIS = 5;
        const int TOTAL_STATS = 6;
        const int STAT_BASE = 10;

        /// <summary>
        /// Room for every node of either tree; the save stores the whole array.
        /// </summary>
        const int TOTAL_NODES = 512;

        /// <summary>
        /// Node types that raise an item class index into itemClass; types 17 to 22 raise stat
        /// type - 17 instead.
        /// </summary>
        const int TOTAL_ITEM_CLASSES = 29;
        const int NODE_STAT_FIRST = 17;
        const int CLASS_SHIELD = 5;
        const int CLASS_HEAVY_ARMOR = 16;
        const int CLASS_MAGIC = 26;
        const int CLASS_PRAYER = 27;
        const int CLASS_LIGHT_ARMOR = 28;

        /// <summary>
        /// Item class for each weapon type (dagger, sword, hammer, axe, spear, halberd,
        /// greatsword, greathammer, bow, crossbow, staff, whip, greataxe, poleaxe, flintlock,
        /// torch, wand); -1 needs no class.
        /// </summary>
        static readonly int[] WEAPON_CLASS = { 0, 1, 2, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, -1, 25 };

        Player p;

        public int level;
        public int[] stat;
        public int[] treeUnlocks;
        public int[] classUnlocks;
        public float[] itemClass;

        public float alpha;
        public float percentAlpha;

        /// <summary>
        /// 0 "Stats", 1 "Level", 2-7 stat names, 8 "HP", 9 "Stamina", 10 "Focus", 11 "Weight",
        /// 34-43 creed names (creed 0-9), 46 "LV".
        /// </summary>
        public static StringBuilder[] strs;

        public static void Init()
        {
            strs = new StringBuilder[47];
            string[] s = { "Stats", "Level", "Strength", "Endurance", "Dexterity", "Will", "Magic", "Wisdom", "HP", "Stamina", "Focus", "Weight" };
            for (int i = 0; i < s.Length; i++)
                strs[i] = new StringBuilder(s[i]);
            string[] creed = { "No Creed", "Creed I", "Creed II", "Creed III", "Creed IV", "Creed V", "Creed VI", "Creed VII", "Creed VIII", "Creed IX" };
            for (int i = 0; i < creed.Length; i++)
                strs[34 + i] = new StringBuilder(creed[i]);
            strs[46] = new StringBuilder("LV");
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i] == null)
                    strs[i] = new StringBuilder();
            }
        }

        public PlayerStats(Player p)
        {
            this.p = p;
            stat = new int[TOTAL_STATS];
            treeUnlocks = new int[TOTAL_NODES];
            classUnlocks = new int[2];
            itemClass = new float[TOTAL_ITEM_CLASSES];
            Reset();
        }

        public void Reset()
        {
            level = 1;
            for (int i = 0; i < treeUnlocks.Length; i++)
                treeUnlocks[i] = 0;
            classUnlocks[0] = classUnlocks[1] = -1;
            UpdateStats();
        }

        public void CopyFrom(PlayerStats other)
        {
            level = other.level;
            Array.Copy(other.treeUnlocks, treeUnlocks, treeUnlocks.Length);
            Array.Copy(other.classUnlocks, classUnlocks, classUnlocks.Length);
            Array.Copy(other.stat, stat, stat.Length);
            Array.Copy(other.itemClass, itemClass, itemClass.Length);
        }

        public void InitFrom(PlayerStats other)
        {
            CopyFrom(other);
            UpdateStats();
        }

        public bool HasUnlock(int node)
        {
            return treeUnlocks[node] > 0 || classUnlocks[0] == node || classUnlocks[1] == node;
        }

        /// <summary>
        /// Classic tree: an item class is the highest value among owned nodes of its type.
        /// Enhanced tree: it is the number of owned ranks of that type, which
        /// SkillTree.GetCanUnlock compares tier by tier.
        /// </summary>
        public void UpdateStats()
        {
            for (int i = 0; i < stat.Length; i++)
                stat[i] = STAT_BASE;
            for (int i = 0; i < itemClass.Length; i++)
                itemClass[i] = 0;
            if (SkillTree.nodes == null)
                return;
            bool enhanced = SkillTree.nodes == SkillTree.enhancedNodes;
            for (int n = 0; n < SkillTree.nodes.Length; n++)
            {
                int ranks = treeUnlocks[n] + ((classUnlocks[0] == n || classUnlocks[1] == n) ? 1 : 0);
                if (ranks <= 0)
                    continue;
                SkillNode node = SkillTree.nodes[n];
                if (node.type >= NODE_STAT_FIRST && node.type < NODE_STAT_FIRST + TOTAL_STATS)
                    stat[node.type - NODE_STAT_FIRST] += node.value * ranks;
                else if (node.type >= 0 && node.type < itemClass.Length)
                {
                    if (enhanced)
                        itemClass[node.type] += ranks;
                    else if (node.value > itemClass[node.type])
                        itemClass[node.type] = node.value;
                }
            }
        }

        public float GetHP()
        {
            return 50f + stat[STAT_END] * 10f;
        }

        public float GetSP()
        {
            return 50f + stat[STAT_WIL] * 5f;
        }

        public float GetMP()
        {
            return 10f + stat[STAT_WIS] * 2f;
        }

        public float GetDropRate()
        {
            return 100f;
        }

        public float GetMaxEquipWeight(InvLoot replaceLoot)
        {
            return 30f + GetEquipAdjustedStat(STAT_STR, replaceLoot) + GetEquipAdjustedStat(STAT_END, replaceLoot);
        }

        public float GetEquipAdjustedStat(int s, InvLoot replaceLoot)
        {
            return stat[s];
        }

        /// <summary>
        /// The stat counts fully up to softcap and at a tenth above it: 50 with softcap 40 gives 41.
        /// </summary>
        public float GetCappedStat40(int s, InvLoot replaceLoot, float softcap)
        {
            float v = GetEquipAdjustedStat(s, replaceLoot);
            return v < softcap ? v : softcap + (v - softcap) * 0.1f;
        }

        public float GetCappedStat40(int s, float softcap)
        {
            return GetCappedStat40(s, null, softcap);
        }

        public float GetCappedStat40(int s)
        {
            return GetCappedStat40(s, null, 40f);
        }

        public float GetCappedMinStat40(int s1, int s2)
        {
            return Math.Min(GetCappedStat40(s1), GetCappedStat40(s2));
        }

        /// <summary>
        /// The number of stats a weapon scales with (values 1 to 4), at least 1.
        /// </summary>
        public static int GetSplitStats(LootDef lootDef)
        {
            int split = 0;
            for (int i = 1; i <= 4; i++)
            {
                if (lootDef.values[i] > 0f)
                    split++;
            }
            return split < 1 ? 1 : split;
        }

        public static float GetNewSoftcap(int split)
        {
            return 50f / split;
        }

        /// <summary>
        /// 2 when every class requirement of the item is met, 1 when some are, 0 when none are.
        /// check 0 or 1 tests only the first or second requirement; -1 tests all.
        /// </summary>
        public int Equippable(LootDef lootDef, int check = -1)
        {
            int[] reqClass = { -1, -1 };
            float[] req = { 0f, 0f };
            switch (lootDef.category)
            {
                case 0:
                    if (lootDef.type >= 0 && lootDef.type < WEAPON_CLASS.Length)
                        reqClass[0] = WEAPON_CLASS[lootDef.type];
                    req[0] = lootDef.values[5];
                    reqClass[1] = (lootDef.flags == 4 || lootDef.flags == 5) ? CLASS_PRAYER : CLASS_MAGIC;
                    req[1] = lootDef.values[6];
                    break;
                case 1:
                    reqClass[0] = CLASS_SHIELD;
                    req[0] = lootDef.values[9];
                    reqClass[1] = CLASS_MAGIC;
                    req[1] = lootDef.values[10];
                    break;
                case 2:
                    reqClass[0] = lootDef.values[7] <= 0f ? CLASS_LIGHT_ARMOR : CLASS_HEAVY_ARMOR;
                    req[0] = lootDef.values[8];
                    break;
                case 5:
                    reqClass[0] = (lootDef.type == 4 || lootDef.type == 5) ? CLASS_PRAYER : CLASS_MAGIC;
                    req[0] = lootDef.values[0];
                    reqClass[1] = reqClass[0];
                    req[1] = lootDef.values[1];
                    break;
            }
            int reqs = 0, met = 0;
            for (int i = 0; i < 2; i++)
            {
                if ((check > -1 && check != i) || reqClass[i] < 0 || req[i] <= 0f)
                    continue;
                reqs++;
                if (itemClass[reqClass[i]] >= req[i])
                    met++;
            }
            if (met == reqs)
                return 2;
            return met > 0 ? 1 : 0;
        }

        /// <summary>
        /// Level, the whole treeUnlocks array and the two class nodes; Read rebuilds the rest.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(level);
            writer.Write(treeUnlocks.Length);
            for (int i = 0; i < treeUnlocks.Length; i++)
                writer.Write(treeUnlocks[i]);
            writer.Write(classUnlocks[0]);
            writer.Write(classUnlocks[1]);
        }

        public void Read(BinaryReader reader)
        {
            level = reader.ReadInt32();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int v = reader.ReadInt32();
                if (i < treeUnlocks.Length)
                    treeUnlocks[i] = v;
            }
            classUnlocks[0] = reader.ReadInt32();
            classUnlocks[1] = reader.ReadInt32();
            UpdateStats();
        }

        /// <summary>
        /// The skill-tree screen: the tree rendered into rTarg fills menuRect, and a panel to its
        /// left lists level, pools and stats, with the value the selected node would give (from
        /// compareStats) where it differs.
        /// </summary>
        public void DrawLevelUp(float alpha, int selItem, float rotation, RenderTarget2D rTarg, float coopInfoAlpha, Rectangle menuRect, float scale)
        {
            if (rTarg != null)
                SpriteTools.sprite.Draw(rTarg, menuRect, new Color(1f, 1f, 1f, alpha));
            if (coopInfoAlpha <= 0f)
                return;

            PlayerStats cmp = p.compareStats;
            Rectangle r = new Rectangle(menuRect.X - (int)(250 * scale), menuRect.Y, (int)(240 * scale), menuRect.Height);
            InterfaceRender.DrawRect(r, coopInfoAlpha * 0.7f, 4);
            Text.DrawText(strs[0], new Vector2(r.X + 16 * scale, r.Y + 24 * scale), new Color(1f, 1f, 1f, coopInfoAlpha), 0.55f * scale, Text.LEFT);

            float[] cur = { level, GetHP(), GetSP(), GetMP(), stat[0], stat[1], stat[2], stat[3], stat[4], stat[5] };
            float[] next = { cmp.level, cmp.GetHP(), cmp.GetSP(), cmp.GetMP(), cmp.stat[0], cmp.stat[1], cmp.stat[2], cmp.stat[3], cmp.stat[4], cmp.stat[5] };
            int[] label = { 1, 8, 9, 10, 2, 3, 4, 5, 6, 7 };
            for (int i = 0; i < cur.Length; i++)
            {
                Vector2 v = new Vector2(r.X + 16 * scale, r.Y + (64 + i * 32) * scale);
                Text.DrawText(strs[label[i]], v, new Color(1f, 1f, 1f, coopInfoAlpha * 0.8f), 0.45f * scale, Text.LEFT);
                Text.DrawScore(cur[i], v + new Vector2(160 * scale, 0), new Color(1f, 1f, 1f, coopInfoAlpha), 0.45f * scale, 2);
                if (next[i] != cur[i])
                    Text.DrawScore(next[i], v + new Vector2(210 * scale, 0), new Color(0.7f, 1f, 0.7f, coopInfoAlpha), 0.45f * scale, 2);
            }
        }
    }
}
