/*
 * Holds one shared table of the game's NPCs, built by Init with one NPC per index constant below;
 * the other methods need Init to have run first, since they read every slot. GetNPCIdx and
 * SetBrandFire both find entries by comparing each NPC's monsterName with a MonsterDef's name.
 * SetSanctuaryNPCAnimation works on a different table, CharMgr.character, and on the sanctuary
 * that character belongs to. It plays an animation there and turns the character relative to its
 * slot position.
 */
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.sanctuary;

namespace ProjectTower.npcs
{
    public class NPCMgr
    {
        /// <summary>
        /// Filled by Init and indexed by the NPC_ constants, so it has TOTAL_NPCS entries.
        /// </summary>
        public static NPC[] npc;

        public const int NPC_MASTERLESS = 0;
        public const int NPC_NOMAD = 1;
        public const int NPC_WISE_WOMAN = 2;
        public const int NPC_JESTER = 3;
        public const int NPC_DESPONDENT = 4;
        public const int NPC_OLDMAN = 5;
        public const int NPC_OLDGREG = 6;
        public const int NPC_MINTY_JEN = 7;
        public const int NPC_ZEN_FERN = 8;
        public const int NPC_CHOPPY = 9;
        public const int NPC_SHELLSHOP = 10;
        public const int NPC_CATMERCH = 11;
        public const int NPC_SCARECROW = 12;
        public const int NPC_SHIPCAPTAIN = 13;
        public const int NPC_BOATMAN = 14;
        public const int NPC_RIGHT_BOATMAN = 15;
        public const int NPC_DOME_FRIEND = 16;
        public const int NPC_SWAMP_FRIEND = 17;
        public const int NPC_TREELADY = 18;
        public const int NPC_DARK_GATEKEEPER = 19;
        public const int NPC_PRINCESS = 20;
        public const int NPC_PRINCESS_MAID = 21;
        /// <summary>
        /// Array size, one more than the highest index; adding an NPC means a new constant, raising
        /// this and a matching line in Init.
        /// </summary>
        public const int TOTAL_NPCS = 22;

        public NPCMgr() { }

        public static void Init()
        {
            // Allocates a new table each call, replacing any NPC objects built earlier.
            npc = new NPC[TOTAL_NPCS];
            npc[NPC_MASTERLESS] = new NPC("masterless");
            npc[NPC_NOMAD] = new NPC("nomad");
            npc[NPC_WISE_WOMAN] = new NPC("wisewoman");
            npc[NPC_JESTER] = new NPC("jester");
            npc[NPC_DESPONDENT] = new NPC("despondent");
            npc[NPC_OLDMAN] = new NPC("oldman");
            npc[NPC_OLDGREG] = new NPC("oldgreg");
            npc[NPC_MINTY_JEN] = new NPC("memories");
            npc[NPC_ZEN_FERN] = new NPC("zenfern");
            npc[NPC_CHOPPY] = new NPC("choppy");
            npc[NPC_SHELLSHOP] = new NPC("shellshop");
            npc[NPC_CATMERCH] = new NPC("catmerch");
            npc[NPC_SCARECROW] = new NPC("scarecrow");
            npc[NPC_SHIPCAPTAIN] = new NPC("shipcaptain");
            npc[NPC_BOATMAN] = new NPC("boatman");
            npc[NPC_RIGHT_BOATMAN] = new NPC("rightboatman");
            npc[NPC_DOME_FRIEND] = new NPC("domefriend");
            npc[NPC_SWAMP_FRIEND] = new NPC("swampfriend");
            npc[NPC_TREELADY] = new NPC("treelady");
            npc[NPC_DARK_GATEKEEPER] = new NPC("dark_gatekeeper");
            npc[NPC_PRINCESS] = new NPC("princess");
            npc[NPC_PRINCESS_MAID] = new NPC("princess_maid");
        }

        /// <summary>
        /// Linear scan that returns the first slot whose monsterName equals the definition's name,
        /// or -1 when none does.
        /// </summary>
        internal static int GetNPCIdx(MonsterDef mDef)
        {
            for (int i = 0; i < TOTAL_NPCS; i++)
            {
                if (npc[i].monsterName == mDef.name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike GetNPCIdx this does not stop at the first match, so every slot sharing that name
        /// gets the value.
        /// </summary>
        internal static void SetBrandFire(MonsterDef mDef, int brandFire)
        {
            for (int i = 0; i < TOTAL_NPCS; i++)
            {
                if (npc[i].monsterName == mDef.name)
                {
                    npc[i].brandFire = brandFire;
                }
            }
        }

        /// <summary>
        /// npcIdx is used as an index into CharMgr.character, not into npc; a negative index, a
        /// character with no sanctuary or a missing slot makes this do nothing.
        /// </summary>
        internal static void SetSanctuaryNPCAnimation(int npcIdx, string anim)
        {
            if (npcIdx > -1)
            {
                Character character = CharMgr.character[npcIdx];
                int sanctuaryIdx = character.sanctuaryIdx;
                if (sanctuaryIdx > -1)
                {
                    Sanctuary sanctuary = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIdx];
                    // Stays -1 unless a sanctuary slot's charIdx matches the character's ID; the
                    // first matching slot wins.
                    int num = -1;
                    for (int i = 0; i < sanctuary.sanctuaryChar.Length; i++)
                    {
                        if (sanctuary.sanctuaryChar[i].charIdx == character.ID)
                        {
                            num = i;
                            break;
                        }
                    }
                    if (num > -1)
                    {
                        Vector2 pilgrimLoc = sanctuary.GetPilgrimLoc(num);
                        character.anim.SetAnimation(anim);
                        // Faces 0 when the character's X is greater than its slot location's X,
                        // otherwise 1; equal X gives 1.
                        if (character.loc.X > pilgrimLoc.X)
                        {
                            character.face = 0;
                            return;
                        }
                        else
                        {
                            character.face = 1;
                        }
                    }
                }
            }
        }
    }
}
