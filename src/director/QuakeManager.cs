using Microsoft.Xna.Framework;
using ProjectTower.config;
using ProjectTower.player;

namespace ProjectTower
{
    /// <summary>
    /// Screen shake from the world: each active player's camera takes it (PlayerQuake weighs it
    /// by distance), halved or dropped by the screen-shake setting. quake is the cameras' current
    /// shake; setting it sets every camera's.
    /// </summary>
    public static class QuakeManager
    {
        public static void SetQuake(float v, Vector2 loc)
        {
            if (ConfigMgr.screenshake == ConfigMgr.SCREENSHAKE_DISABLED)
                return;
            if (ConfigMgr.screenshake == ConfigMgr.SCREENSHAKE_PARTIAL)
                v *= 0.5f;
            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                if (PlayerMgr.player[i].active)
                    PlayerMgr.player[i].camMgr.quake.SetQuake(v, loc);
            }
        }

        /// <summary>
        /// An execution's shake: the same shake, for the character c and its victim target.
        /// </summary>
        public static void SetQuake(float v, int c, int target, Vector2 loc)
        {
            SetQuake(v, loc);
        }

        public static float quake
        {
            get
            {
                float q = 0;
                for (int i = 0; i < PlayerMgr.player.Length; i++)
                {
                    if (PlayerMgr.player[i].active && PlayerMgr.player[i].camMgr.quake.quake > q)
                        q = PlayerMgr.player[i].camMgr.quake.quake;
                }
                return q;
            }
            set
            {
                for (int i = 0; i < PlayerMgr.player.Length; i++)
                {
                    if (PlayerMgr.player[i].active)
                        PlayerMgr.player[i].camMgr.quake.quake = value;
                }
            }
        }
    }
}
