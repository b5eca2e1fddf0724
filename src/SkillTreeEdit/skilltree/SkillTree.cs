/*
 * Loads the classic and enhanced skill trees from their binary files into static arrays, and
 * decides whether a player may unlock a given node. ReadTree reads the classic file first and the
 * enhanced one second. Each Read replaces nodes, so afterwards nodes and enhancedNodes hold the
 * same objects while classicNodes keeps the first tree. Decoration images come only from the
 * classic file. GetCanUnlock walks nodes and the player's unlock arrays, so the trees must be read
 * before it is called.
 */
using System;
using System.Linq;
using System.IO;
using ProjectTower.config;
using ProjectTower.player;

namespace SkillTreeEdit.skilltree
{
    public class SkillTree
    {
        /// <summary>
        /// Decoration images; filled only while the classic file is read, and used by both trees.
        /// </summary>
        public static SkillImg[] imgs;
        /// <summary>
        /// The tree in current use; it points at whichever array Read filled last.
        /// </summary>
        public static SkillNode[] nodes;
        public static SkillNode[] enhancedNodes;
        public static SkillNode[] classicNodes;

        public static void Init()
        {
            ReadTree();
        }

        public static void ReadTree()
        {
            // The classic file must come first, since only that pass reads the image section; the
            // second Read then leaves nodes pointing at the enhanced tree.
            BinaryReader reader = new BinaryReader(File.Open("skilltree/data/classic/skilltree.zsx", FileMode.Open, FileAccess.Read));
            Read(reader);
            reader.Close();
            BinaryReader reader2 = new BinaryReader(File.Open("skilltree/data/enhanced/skilltree.zsx", FileMode.Open, FileAccess.Read));
            Read(reader2, true);
            reader2.Close();
        }

        internal static void Read(BinaryReader reader, bool isEnhanced = false)
        {
            // File layout: an Int32 node count, then that many nodes, then (classic only) an Int32
            // image count and that many images. Each SkillNode and SkillImg reads its own bytes
            // from the reader, so this order must match the file.
            int size = reader.ReadInt32();
            nodes = new SkillNode[size];
            if (isEnhanced)
            {
                enhancedNodes = new SkillNode[size];
            }
            else
            {
                classicNodes = new SkillNode[size];
            }
            for (int i = 0; i < size; i++)
            {
                if (isEnhanced)
                {
                    // The same object goes into both arrays, so a change made through nodes also
                    // shows in the tree-specific array.
                    nodes[i] = enhancedNodes[i] = new SkillNode(reader, i);
                }
                else
                {
                    nodes[i] = classicNodes[i] = new SkillNode(reader, i);
                }
            }

            // Only parse images once (shared between both trees)
            if (isEnhanced) return;

            size = reader.ReadInt32();

            imgs = new SkillImg[size];
            for (int i = 0; i < size; i++)
            {
                imgs[i] = new SkillImg(reader);
            }
        }

        /// <summary>
        /// Returns true in three cases: the node is the free starting node for a player with no
        /// class picks and no unlocks; or it already has ranks and is not a class pick; or it links
        /// to an unlocked or class-picked node in either direction. Only the last case is then
        /// checked against the item-class gate. pStats.treeUnlocks must be at least as long as
        /// nodes.
        /// </summary>
        public static bool GetCanUnlock(SkillNode node, PlayerStats pStats, bool hasUnlocks)
        {

            // Node 16 is the only node available before anything is unlocked; -1 in both
            // classUnlocks slots means no class picks.
            int startNodeIdx = 16;
            bool canUnlock = false;
            if (pStats.classUnlocks[0] == -1 && pStats.classUnlocks[1] == -1 && node.ID == startNodeIdx && !hasUnlocks)
            {
                canUnlock = true;
            }
            else if (pStats.classUnlocks[0] != node.ID && pStats.classUnlocks[1] != node.ID && pStats.treeUnlocks[node.ID] > 0)
            {
                // A node that already has ranks stays unlockable for further ranks, as long as it
                // is not one of the class picks.
                canUnlock = true;
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    // A parent of -1 marks an empty slot. The node opens if either parent is
                    // ranked or is a class pick.
                    if (node.parent[i] > -1)
                    {
                        if (pStats.treeUnlocks[node.parent[i]] > 0 || pStats.classUnlocks[0] == node.parent[i] || pStats.classUnlocks[1] == node.parent[i])
                        {
                            canUnlock = true;
                        }
                    }
                }
                if (!canUnlock)
                {
                    // Reverse check: the node also opens when any unlocked or class-picked node
                    // lists it as a parent, so links work in both directions.
                    for (int i = 0; i < nodes.Length; i++)
                    {
                        if (pStats.treeUnlocks[i] > 0 || pStats.classUnlocks[0] == i || pStats.classUnlocks[1] == i)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (nodes[i].parent[j] == node.ID)
                                {
                                    canUnlock = true;
                                    break;
                                }
                            }
                            if (canUnlock)
                            {
                                break;
                            }
                        }
                    }
                }

                if (canUnlock)
                {
                    // Types 0–16 and 25–28 are gated on the player's item class for that type,
                    // indexed by node.type; other types pass unchanged.
                    switch (node.type)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                            if (GameModeMgr.IsGameEnhanced())
                            {
                                // Enhanced mode needs an exact match between node.value, a digit
                                // in the first title and the item class. For example, value 2 with
                                // '3' in the title opens only at item class 2.
                                bool ha3 = (node.value == 3 && pStats.itemClass[node.type] == 4);
                                bool ha2 = (node.value == 2 && node.title[0].Contains('4') && pStats.itemClass[node.type] == 3);
                                bool na2 = (node.value == 2 && node.title[0].Contains('3') && pStats.itemClass[node.type] == 2);
                                bool a2 = (node.value == 1 && node.title[0].Contains('2') && pStats.itemClass[node.type] == 1);
                                bool a1 = (node.value == 1 && node.title[0].Contains('1') && pStats.itemClass[node.type] == 0);

                                if (!(ha3 || ha2 || na2 || a2 || a1)) { canUnlock = false; }
                            }
                            else if (pStats.itemClass[node.type] < node.value - 1)
                            {
                                // Classic mode needs an item class of at least value - 1, so value
                                // 3 needs item class 2 or more.
                                canUnlock = false;
                            }
                            break;
                    }

                }
            }
            return canUnlock;
        }
    }
}
