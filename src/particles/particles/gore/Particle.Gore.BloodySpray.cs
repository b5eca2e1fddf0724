/*
 * Animates a RefractSpray droplet that starts with a frame between 0.3 and 0.6 and a random sprite
 * from 145 to 151. Update layers three gravity terms on traj.Y, chosen by frame and speed. Once
 * frame falls through 0.3, it gives the droplet a random spin. Draw scales the sprite up from
 * nothing as frame falls, and the particle is removed at once when blood is switched off.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;

namespace ProjectTower.particles.particles.gore
{
    public class RefractSpray : BaseParticle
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
            p.frame     = Rand.GetRandomFloat(0.3f, 0.6f);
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

            // Fast-rising droplets are braked hard. At frame 0.4 with traj.Y at -100, the total
            // pull is 2000 per second. Otherwise it is 500, and 1500 below frame 0.2.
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

            // origFrame was taken after TrimFrame, so this fires only on the update where frame
            // crosses 0.3, and rDir is rolled once.
            if (origFrame > 0.3f &&
                p.frame <= 0.3f)
            {
                p.rDir = Rand.GetRandomFloat(-1f, 1f);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float frame2 = p.frame * 3f;
            // The growth value is (0.6 - frame) * 3, capped at 1. Frame 0.6 gives 0, frame 0.5
            // gives 0.3, and the sprite is full size from frame 0.2667 down.
            float growth = (0.6f - p.frame) * 3f;

            if (growth > 1f)
                growth = 1f;

            Textures.tex[ParticleManager.spritesTexIdx].Draw
            (
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f) * 1.5f * growth,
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
