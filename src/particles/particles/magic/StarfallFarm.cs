/*
 * Stationary emitter with a starting frame value of 3 and a random tilt between -1 and 1 rad. Once
 * its frame value has dropped below 3, it emits type-23 particles each time the value crosses a
 * multiple of 1/30. During the first half unit it also launches type-105 particles toward random
 * points 400–500 units above it, each with aux set to 10. Draw shows a wide base sprite plus a
 * faint tilted sprite offset by 200 units, fading in and out.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    public class StarfallFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 3f;
            p.size = size;
            p.loc = loc;
            // No motion. traj is cleared, so the emitter stays where it was placed.
            p.traj = new Vector2();
            p.flags = flags;
            p.owner = owner;
            p.rotation = Rand.GetRandomFloat(-1.0f, 1f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            // Emission waits until frame has moved below its starting value of 3, so the first
            // update only arms it.
            if (p.frame < 3f)
            {
                if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                {
                    // Spawned within ±80 horizontally and up to 20 above the emitter. The vertical
                    // speed is between -300 and 0, and the emitter's flags are passed on.
                    ParticleManager.AddAdditiveParticle(23, p.loc + Rand.GetRandomVec2(-80, 80, -20, 0), Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1f), 0, p.flags, -1);
                }

                if (p.frame > 2.5f)
                {
                    if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                    {
                        // The goal point is ±400 horizontally and 400–500 on the negative y side
                        // of the emitter. The new particle's rotation is the angle from emitter to
                        // goal with up to ±0.35 rad of jitter.
                        Vector2 goalLoc = p.loc + Rand.GetRandomVec2(-400, 400, -500, -400);
                        int distIdx = ParticleManager.AddAdditiveParticle(105, goalLoc, new Vector2(), 0, Trig.GetAngle(p.loc, goalLoc) + Rand.GetRandomFloat(-1f, 1f) * 0.35f, p.flags, p.owner);
                        if (distIdx > -1)
                        {
                            // A returned index of -1 means no particle was added, so aux is only
                            // set on a real slot in particleList[5].
                            ParticleManager.particleList[5].particle[distIdx].aux = 10;
                        }
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame < 3f)
            {
                float alpha = 1;
                if (p.frame > 2.8f)
                {
                    // Quick fade in over 0.2 units of frame, e.g. frame 2.9 gives 0.5. Below frame
                    // 1 alpha equals frame, fading the effect out.
                    alpha = (3f - p.frame) * 5;
                }
                if (p.frame < 1)
                {
                    alpha = p.frame;
                }

                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(2f, 0.5f) * ScrollManager.cannedDepth[0], 0, 1, 1, 1, alpha);

                // The second sprite sits 200 units from the emitter, opposite the direction of
                // rotation + π/2. Because rotation stays within ±1 rad, its offset and tilt swing
                // by at most 1 rad from straight down the negative-y axis.
                float angle = p.rotation + MathHelper.PiOver2;
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 200f * -1f), 0, new Vector2(5f, 1f) * ScrollManager.cannedDepth[0], angle, 1, 1, 1, alpha * 0.1f);
            }

            base.Draw(p, brite);
        }
    }
}
