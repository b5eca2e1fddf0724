/*
 * Animates a spray droplet whose aux value sets both its color arguments and whether it survives
 * the blood setting. Update trims the frame and applies gravity of 500 per second, plus extra
 * terms keyed to frame and speed. It gives a random spin once frame falls through 0.3 and stamps
 * blood on the map with a 1% chance per update. An aux of 0 draws with 0.5, 0, 0, and every other
 * value draws with 1, 1, 1.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.particles.particles.gore
{
    public class Spray : BaseParticle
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
            p.frame     = Rand.GetRandomFloat(0.3f, 0.5f);
            p.rDir      = 0.0f;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // An aux of 2 keeps the particle alive and drawing even when blood is switched off,
            // and it can still add map blood.
            if (ConfigMgr.bloodGore == ConfigMgr.BLOOD_OFF &&
                p.aux != 2)
            {
                p.frame     = 0f;
                p.exists    = false;
                return;
            }

            TrimFrame(p);

            // origFrame is captured after TrimFrame, so the 0.3 crossing check below compares
            // against the trimmed value.
            var origFrame = p.frame;

            // For example, at frame 0.4 with traj.Y at -80 the pull is 2000 per second, and at
            // frame 0.1 it is 1500.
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

            // This is true for one update at most, so rDir is rolled once. Droplets that start at
            // 0.3 or lower never spin.
            if (origFrame > 0.3f &&
                p.frame <= 0.3f)
            {
                p.rDir = Rand.GetRandomFloat(-1f, 1f);
            }

            if (Rand.CoinToss(0.01f))
            {
                MapBlood.Add(p.loc, 3);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The value is frame * 5, capped at 0.6, so the last Draw argument only drops once
            // frame is below 0.12.
            float frame2 = p.frame * 5f;

            if (frame2 > 0.6f)
                frame2 = 0.6f;

            if (p.aux == 0)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    p.flags,
                    new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f),
                    p.rotation,
                    0.5f, 0f, 0f,
                    frame2
                );
            }
            else if (p.aux == 2)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    p.flags,
                    new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f),
                    p.rotation,
                    1f, 1f, 1f,
                    frame2
                );
            }
            else
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    p.flags,
                    new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f),
                    p.rotation,
                    1f, 1f, 1f,
                    frame2
                );
            }

            base.Draw(p, brite);
        }
    };
}
