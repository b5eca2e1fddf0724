/*
 * Ground-running spawner with a 0.25 s life and a horizontal speed of 1000 in the sign of the
 * given traj.X. Whenever its frame crosses a 1/60 step, it shakes the screen, snaps to the ground
 * and emits a rising type-76 additive particle plus two type-20 debris particles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.hit
{
    public class MegaSmashFarmShort : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            // Only a negative traj.X flips the speed. A traj.X of zero gives face 0 together with
            // the +1000 speed.
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.25f;
            p.traj = new Vector2(1000, 0);
            if (traj.X < 0)
            {
                p.traj.X *= -1;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            // Spawning keys on (int)(frame × 60) differing before and after the base update.
            // Before spawning, the location is snapped to the ground found from 32 units off it.
            if ((int)(oldFrame * 60) != (int)(p.frame * 60))
            {
                QuakeManager.SetQuake(0.6f, p.loc);
                p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0, -32));
                ParticleManager.AddAdditiveParticle(
                    76,
                    p.loc,
                    new Vector2(p.traj.X * 0.1f, -800),
                    0,
                    0,
                    p.flags,
                    p.owner
                );
                for (int j = 0; j < 2; ++j)
                {
                    // Debris vertical speed scales with the remaining frame: up to 2500 at the
                    // start (0.25 × 20 × 500), falling toward 0 at the end.
                    ParticleManager.AddNormalParticle(
                        20,
                        p.loc,
                        Rand.GetRandomVec2(-10, 10, -500f * (p.frame * 20), 0),
                        Rand.GetRandomFloat(0.1f, 3),
                        0,
                        -1,
                        -1
                    );
                }
            }
        }

        #endregion
    }
}
