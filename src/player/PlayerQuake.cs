/*
 * Tracks one player's screen-shake amount, which decays by frame time in Update and is raised by
 * SetQuake for events inside that player's camera bounds.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.player {
    public class PlayerQuake {
        Player p;
        public float quake = 0;
        public PlayerQuake(Player player) {
            p = player;
        }
        public void Update() {
            if (quake > 0) {
                quake -= Game1.frameTime;
            }
        }
        public void SetQuake(float v, Vector2 loc) {
            if (loc.X < p.camMgr.tL.X ||
                loc.Y < p.camMgr.tL.Y ||
                loc.X > p.camMgr.bR.X ||
                loc.Y > p.camMgr.bR.Y) return;
            // The falloff is squared distance from scroll divided by 4,000,000: an event 1000
            // units away keeps 75% of v, and one 2000 or more units away adds nothing.
            float center = ((loc - p.camMgr.scroll).LengthSquared() / 4000000f);
            if (center < 1) {
                v *= (1 - center);
                if (v > quake) {
                    quake = v;
                }
            }
        }
    }
}
