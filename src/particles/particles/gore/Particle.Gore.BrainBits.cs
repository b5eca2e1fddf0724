/*
 * Animates a chunk of gore that falls, now and then spots the map with blood, and slows sharply
 * once frame drops below 1. Init keeps the caller's flags in face. Draw uses face to choose
 * between two sets of color arguments and two fade rates. Half the time the chunk is made larger
 * and slower, with aux set to 1. Frame starts between 1.1 and 1.15.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.particles.particles.gore
{
    public class BrainBit : BaseParticle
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
            p.face      = flags;

            p.flags     = Rand.GetRandomInt(145, 151);
            p.aux       = 0;

            // On a 50% toss the sprite is rolled again from the same range, the size grows 1.5
            // times and the speed drops to 0.8.
            if (Rand.CoinToss(0.5f))
            {
                p.flags     = Rand.GetRandomInt(145, 151);
                p.aux       = 1;
                p.size      *= 1.5f;
                p.traj      *= 0.8f;
            }

            p.owner     = owner;
            p.frame     = Rand.GetRandomFloat(1.1f, 1.15f);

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
            p.traj.Y += frameTime * 400f;

            // This is a 1% chance per update, not per second, to stamp blood at the current
            // location.
            if (Rand.CoinToss(0.01f))
            {
                MapBlood.Add(p.loc, 3);
            }

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            // Below frame 1, another frameTime is taken off here, on top of whatever base.Update
            // does.
            if (p.frame < 1f)
            {
                p.frame -= frameTime;
            }

            // The trajectory is cut to a fifth only on the update where frame crosses 1.
            if (origFrame > 1f &&
                p.frame <= 1f)
            {
                p.traj *= 0.2f;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float a = 0.5f;
            float b = 1f;
            float c = 1f;

            if (p.face == 1)
            {
                a = 0.85f;
                b = 0.0f;
                c = 0.0f;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw
            (
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                new Vector2(0.85f, 0.85f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f),
                p.rotation,
                a,
                b,
                c,
                (p.face == 1) ? p.frame * 1.5f : p.frame * 0.95f
            );

            base.Draw(p, brite);
        }
    };
}
