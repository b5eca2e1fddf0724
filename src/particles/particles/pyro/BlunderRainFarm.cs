/*
 * Runs an invisible emitter that rains particle 108 downward. Init starts frame at 2, so nothing
 * is emitted until frame falls below 1. After that, each 1/10 step of frame spawns one streak 400
 * units above the emitter, scattered ±300 horizontally and angled within half a radian of straight
 * down. Draw only defers to the base.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.pyro
{
    class BlunderRainFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = 0;
            p.owner = owner;
            p.frame = 2.0f;

            p.rDir = Rand.GetRandomFloat(0.80f, 0.95f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            if ((p.frame < 1.0f) && ((int)(p.frame * 10) != (int)(prevFrame * 10)))
            {
                // Angle is π/2 ± 0.5: at exactly π/2 the velocity (cos, sin) × 4000 is (0, 4000),
                // straight down.
                float rot = Rand.GetRandomFloat(-0.5f, 0.5f) + (float)Math.PI / 2;
                float yD = -400;

                // The same angle is passed as rotation so the streak's sprite lines up with its
                // velocity.
                ParticleManager.AddAdditiveParticle(108, p.loc + Rand.GetRandomVec2(-300, 300, yD, yD), new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot)) * 4000, 0, rot, -1, p.owner);
            }
        }

		public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
