/*
 * An emitter with no image of its own that lives for one unit of frame at a fixed spot. Every
 * update it requests a quake at loc. Each time frame passes a multiple of 0.1 it runs a hit check.
 * Each time frame passes a multiple of 1/60 it launches one NightmareScreamBit in each of the
 * three styles, in random directions and through three different ParticleManager add methods.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.glows
{
    public class NightmareScreamFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 1f;
            p.size = Rand.GetRandomFloat(1f, 3f);
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            var prevFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }
            if ((int) (p.frame*10f) != (int) (prevFrame*10f))
            {
                // The particle itself is passed to HitManager.CheckHit, and the return value is
                // not used.
                HitManager.CheckHit(p);
            }
            if ((int)(p.frame * 60f) != (int)(prevFrame * 60f))
            {
                // Streaks start 2.5% of their velocity out from the centre, which is 62.5 units at
                // speed 2500.
                var startFraction = 0.025f;
                // Random angle over a full turn in radians; each style gets its own direction.
                var angle = Rand.GetRandomFloat(0f, 6.2831855f);
                var streakTraj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2500f;
                // The angle is also passed as rotation, so the streak is drawn along its path.
                ParticleManager.AddBackRefractParticle(155, p.loc + streakTraj * startFraction, streakTraj, 1f, angle, NightmareScreamBit.REFRACT, p.owner);
                angle = Rand.GetRandomFloat(0f, 6.2831855f);
                streakTraj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2500f;
                ParticleManager.AddSubtractiveParticle(155, p.loc + streakTraj * startFraction, streakTraj, 1f, angle, NightmareScreamBit.SUBTRACT, p.owner);
                angle = Rand.GetRandomFloat(0f, 6.2831855f);
                streakTraj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2500f;
                ParticleManager.AddBackAdditiveParticle(155, p.loc + streakTraj * startFraction, streakTraj, 1f, angle, NightmareScreamBit.ADD, p.owner);
            }
            // Requested every update, not only on the 1/60 steps.
            QuakeManager.SetQuake(0.25f, p.loc);
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
