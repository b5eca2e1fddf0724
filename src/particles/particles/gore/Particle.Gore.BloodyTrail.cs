/*
 * Moves and draws a spray droplet like RefractSpray, but it starts with a frame of 0.2 to 0.4 and
 * its sprite scale uses 0.7 where RefractSpray uses 1.5. Update removes it when blood is off.
 * Otherwise it adds gravity of 500 per second, plus 1500 while it rises faster than -50 with frame
 * under 0.5, plus 1000 below frame 0.2. It then rotates by rDir.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;

namespace ProjectTower.particles.particles.gore
{
    public class RefractArcSpray : BaseParticle
    {
        public override void Init
        (
            Particle p,
            Vector2 loc,
            Vector2 traj,
            float size,
            float rotation,
            int flags,
            int owner
        )
        {
            p.loc       = loc;
            p.traj      = traj;
            p.size      = size;
            p.rotation  = Trig.GetAngle(Vector2.Zero, traj);
            p.flags     = Rand.GetRandomInt(145, 151);
            p.owner     = owner;
            p.frame     = Rand.GetRandomFloat(0.2f, 0.4f);
            p.rDir      = 0.0f;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            if (ConfigMgr.bloodGore == ConfigMgr.BLOOD_OFF)
            {
                p.frame     = 0f;
                p.exists    = false;
                return;
            }

            TrimFrame(p);

            var origFrame = p.frame;

            if (p.frame < 0.5f &&
                p.traj.Y < -50f)
            {
                p.traj.Y += frameTime * 1500.0f;
            }

            p.traj.Y += frameTime * 500.0f;

            if (p.frame < 0.2f)
            {
                p.traj.Y += frameTime * 1000f;
            }

            p.rotation += p.rDir * frameTime;

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            // rDir stays 0 unless frame started above 0.3, so droplets spawned between 0.2 and 0.3
            // never spin.
            if (origFrame > 0.3f &&
                p.frame <= 0.3f)
            {
                p.rDir = Rand.GetRandomFloat(-1f, 1f);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float frame2 = p.frame * 3f;
            // The value is capped at 1. A start frame of 0.4 gives 0.6, and a start frame of 0.2
            // gives 1.2, which is capped to full size.
            float growth = (0.6f - p.frame) * 3f;

            if (growth > 1f)
                growth = 1f;

            Textures.tex[ParticleManager.spritesTexIdx].Draw
            (
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f) * 0.7f * growth,
                p.rotation,
                1f,
                0f,
                0f,
                frame2
            );

            base.Draw(p, brite);
        }
    };
}
