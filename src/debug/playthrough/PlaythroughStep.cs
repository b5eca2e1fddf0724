using Microsoft.Xna.Framework;

namespace ProjectTower.debug.playthrough
{
   /// <summary>
   /// One scripted action for a playthrough; command picks a CMD_ value and decides which of
   /// location, idx and str it reads.
   /// </summary>
   public class PlaythroughStep
    {
        /// <summary>
        /// Command codes are plain ints, so changing a value changes what existing step lists do.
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

        public int command;
        public Vector2 location;
        public int idx;
        public string str;

        public PlaythroughStep (int command, Vector2 location, int idx, string str)
        {
            this.command = command;
            this.location = location;
            this.idx = idx;
            this.str = str;
        }

    }
}
