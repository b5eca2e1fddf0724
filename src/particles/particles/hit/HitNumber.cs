/*
 * Floating damage number whose size field carries the damage amount. Init merges a new hit into an
 * already-showing number for the same owner, Update drifts it upward with stepwise slowing, and
 * Draw shows the total over a background plate when HUD mode is on. A number with 0.25 s or less
 * left is fading out and no longer takes merges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using MapEdit;
using ProjectTower.hud;
using ProjectTower.debug;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class HitNumber : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            //look for older hitNumbers, and change damage if need-be
            for (int i = 0; i < ParticleManager.particleList[4].particle.Length; ++i)
            {
                // Only the first live type-127 entry in list 4 that has the same owner and more
                // than 0.25 s left is used, because the loop returns or breaks on it.
                if (ParticleManager.particleList[4].particle[i].exists &&
                    ParticleManager.particleList[4].particle[i].type == 127 &&
                    ParticleManager.particleList[4].particle[i].owner == owner &&
                    ParticleManager.particleList[4].particle[i].frame > 0.25f)
                {
                    //if hits equal, stack, but disappear
                    if ((int)ParticleManager.particleList[4].particle[i].size == (int)(size + ParticleManager.particleList[4].particle[i].size))
                    {
                        // This branch is taken when the new amount leaves the shown integer
                        // unchanged. For example, 12.3 plus 0.5 still shows 12, so the amount is
                        // added silently and the new particle is dropped.
                        ParticleManager.particleList[4].particle[i].size += size;
                        p.exists = false;
                        return;
                    }
                    else
                    {
                        // Here the shown integer would change: 12 plus 5 gives 17. The old number
                        // is cut to its 0.25 s fade, and the new particle carries the running
                        // total.
                        ParticleManager.particleList[4].particle[i].frame = 0.25f;
                        size += ParticleManager.particleList[4].particle[i].size;
                        break;
                    }
                }
            }
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.size = size;
            // A total below 1 is shown as 1.
            if (p.size < 1)
            {
                p.size = 1;
            }
            p.frame = 1;
            p.owner = owner;
            // traj is replaced by a random upward velocity of 80–100 units with up to 10 sideways.
            // base.Init still receives the caller's traj.
            p.traj = Rand.GetRandomVec2(-10, 10, -100, -80);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.frame -= frameTime;

            p.loc += p.traj * frameTime;

            // Velocity drops to 60 % each time frame crosses a tenth of a second. That happens
            // about ten times over the one-second life, leaving roughly 0.6^10 ≈ 0.6 % of the
            // starting speed.
            if ((int)(p.frame * 10f) != (int)(oldFrame * 10f))
            {
                p.traj *= 0.6f;
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            if (!DebugMgr.hudMode)
            {
                return;
            }
            // Opacity stays full until 0.25 s remain, which matches the fade length Init gives a
            // superseded number.
            float newFrame = p.frame * 4;
            if (newFrame > 1)
            {
                newFrame = 1;
            }
            Vector2 drawLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            // Screen Y is clamped to at least 130, so numbers near the top stay below that line.
            if (drawLoc.Y < 130)
            {
                drawLoc.Y = 130;
            }
            float hdFactor = ScrollManager.GetHdFactor();
            //bg
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                drawLoc,
                (0),
                new Vector2(1.2f, 1) * 0.5f * hdFactor,
                0,
                0,
                0,
                0,
                newFrame * 0.35f
                );
            //number
            Text.DrawScore(
                (int)p.size,
                drawLoc,
                new Color(1, 1, 1, newFrame * 0.8f),
                0.5f * hdFactor,
                1
                );
        }

        #endregion
    }
}
