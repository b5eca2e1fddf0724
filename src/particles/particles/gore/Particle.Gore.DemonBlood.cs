/*
 * Animates a spray droplet that falls under gravity keyed to its frame, starts spinning once frame
 * crosses 0.3, and now and then leaves a blood mark on the map. Unlike the sprays that call
 * TrimFrame, this Update goes straight to motion. Draw picks one of two sets of color arguments by
 * aux. The particle is removed at once when blood is switched off.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.particles.particles.gore
{
    public class DemonSpray : BaseParticle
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
            // Because the starting frame is 0.3 to 0.5, spin is set only for droplets that start
            // above 0.3.
            p.frame     = Rand.GetRandomFloat(0.3f, 0.5f);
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

            var origFrame = p.frame;

            // An extra 1500 per second brakes the droplet while it rises faster than -50 with
            // frame under 0.5. Below frame 0.2, another 1000 is added to the constant 500.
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

            if (origFrame > 0.3f &&
                p.frame <= 0.3f)
            {
                p.rDir = Rand.GetRandomFloat(-1f, 1f);
            }

            // This is checked after the exists test, so a particle removed by base.Update leaves
            // no mark. The 1% chance is per update.
            if (Rand.CoinToss(0.01f))
            {
                MapBlood.Add(p.loc, 3);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The value is frame * 5, capped at 0.6. Any frame from 0.12 up gives 0.6, and frame
            // 0.1 gives 0.5.
            float frame2 = p.frame * 5f;

            if (frame2 > 0.6f)
                frame2 = 0.6f;

            // An aux of 0 draws with 0.1, 0, 0.1, and any other value draws with 0.8, 1, 0.8.
            if (p.aux == 0)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    p.flags,
                    new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f),
                    p.rotation,
                    0.1f, 0f, 0.1f,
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
                    0.8f, 1f, 0.8f,
                    frame2
                );
            }

            base.Draw(p, brite);
        }
    };
}
