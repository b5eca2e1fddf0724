/*
 * Describes one step of a playthrough script: a command code plus optional location, index and
 * string arguments.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.debug.playthrough
{
   public class PlaythroughStep
    {
        /// <summary>
        /// Command codes run from 0 to 14. The constants after the summary are second names for
        /// these same values.
        /// </summary>
        public const int CMD_WARP = 0;
        public const int CMD_TALK_TO_NPC = 1;
        public const int CMD_USE_ITEM = 2;
        public const int CMD_SELECT_NPC_ITEM = 3;
        public const int CMD_RIGHT_TO_BOSS = 4;
        public const int CMD_LEFT_TO_BOSS = 5;
        public const int CMD_TALK_CONTINUE = 6;
        public const int CMD_CLAIM_SANCTUARY = 7;
        public const int CMD_TAINT_SANCTUARY = 8;
        public const int CMD_DIE_TO_GUARDIANS = 9;
        public const int CMD_KILL_GUARDIANS = 10;
        public const int CMD_ADD_GUIDE = 11;
        public const int CMD_ADD_BLACKSMITH = 12;
        public const int CMD_ADD_MAGE = 13;
        public const int CMD_ADD_CLERIC = 14;

        /// <summary>
        /// The names the player (Playthrough) reads, from another version of the code, given the
        /// commands above that mean the same. No step in this list prays at a shrine.
        /// </summary>
        public const int CMD_TELEPORT = CMD_WARP;
        /// <summary>
        /// Each alias has the same value as an existing code. A switch over command therefore
        /// cannot carry case labels for both names of one value, because the compiler rejects
        /// duplicate cases.
        /// </summary>
        public const int CMD_SELECT_NPC = CMD_TALK_TO_NPC;
        public const int CMD_SELECT_DIALOG = CMD_SELECT_NPC_ITEM;
        public const int CMD_EXIT_DIALOG = CMD_TALK_CONTINUE;
        public const int CMD_ARENA_AFFIN_HORDE_START = CMD_RIGHT_TO_BOSS;
        public const int CMD_ARENA_AFFIN_HORDE_STOP = CMD_LEFT_TO_BOSS;
        public const int CMD_SHRINE_CREED = CMD_CLAIM_SANCTUARY;
        public const int CMD_ARMORY_PURCHASE = CMD_ADD_BLACKSMITH;
        public const int CMD_MAGIC_PURCHASE = CMD_ADD_MAGE;
        public const int CMD_TOOL_PURCHASE = CMD_ADD_GUIDE;
        public const int CMD_CONSUMABLE_PURCHASE = CMD_ADD_CLERIC;
        /// <summary>
        /// The only new value in this block, one past CMD_ADD_CLERIC.
        /// </summary>
        public const int CMD_SHRINE_PRAYER = 15;

        public int command;
        public Vector2 location;
        public int idx;
        public string str;

        /// <summary>
        /// A step built from a command alone has location (0,0), idx -1 and str null.
        /// </summary>
        public PlaythroughStep (int command, Vector2 location = default(Vector2), int idx = -1, string str = null)
        {
            this.command = command;
            this.location = location;
            this.idx = idx;
            this.str = str;
        }

    }
}
