/*
 * Runs a gas blast emitter. frame starts at 3, a single HitManager check fires when frame first
 * drops to 2.9, and while frame stays above 2.5 the emitter sprays type-145 particles in random
 * directions into a back-subtractive and a subtractive layer. Draw adds nothing beyond the base
 * draw.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class GasBlastFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 3f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            if (frame > 2.9f && p.frame <= 2.9f)
                HitManager.CheckHit(p);
            // There is at most one burst per tick, on ticks that cross a 1/60 step of frame. Going
            // from 3 to 2.5 spans steps 180 to 150, so there are at most 30 bursts of 12
            // particles, fewer when one tick crosses several steps.
            if (p.frame <= 2.5f || (int)(frame * 60f) == (int)(p.frame * 60f))
                return;
            for (var index = 0; index < 6; ++index)
            {
                var dir = Rand.GetRandomVec2(-1f, 1f, -1f, 1f);
                dir.Normalize();
                ParticleManager.AddBackSubtractiveParticle(145, p.loc, dir * Rand.GetRandomFloat(2500f, 3000f), 1f, 0.0f, -1,
                    p.owner);
                dir = Rand.GetRandomVec2(-1f, 1f, -1f, 1f);
                dir.Normalize();
                ParticleManager.AddSubtractiveParticle(145, p.loc, dir * Rand.GetRandomFloat(2500f, 3000f), 1f, 0.0f, -1, p.owner);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
