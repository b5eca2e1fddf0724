/*
 * Charging glow effect. While its frame value stays above 0.5, it keeps emitting particles of type
 * 102 at random points around it, aimed back at it. Each one is passed the glow's ID in flags and
 * gets the glow's aux copied in. Draw fades the glow in from creation and out near the end,
 * choosing one of two looks by aux.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    class BuildGlow : BaseParticle
    {
        public const int AUX_NORMAL = 0;
        public const int AUX_GRIFF_GLOW = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;            
            p.rotation = rotation;
            p.owner = owner;
            // Lifetime start. Draw's fade-in uses 3.15 - frame, so the same constant appears
            // there.
            p.frame = 3.15f;
            // Always starts at AUX_NORMAL. Only outside code that sets aux to 1 switches Draw to
            // the other branch.
            p.aux = 0;
            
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


            if (p.frame > 0.5f)
            {
                // Emits one particle whenever frame crosses a multiple of 1/60 between the value
                // before and after base.Update.
                if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                {
                    float rotation = Rand.GetRandomFloat(0f, MathHelper.TwoPi);
                    float dist = Rand.GetRandomFloat(50, 600);
                    Vector2 locDiff = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * dist;
                    // The spawn point lies 50–600 units away at a random angle. Its traj is
                    // -locDiff, pointing back at the glow with speed equal to that distance. p.ID
                    // is passed as flags, so the new particle can refer back to this glow.
                    int tempIdx = ParticleManager.AddAdditiveParticle(102, p.loc + locDiff, -locDiff, 0f, rotation, p.ID, -1);

                    if (tempIdx > -1)
                    {
                        // The returned index is used on particleList[5], and -1 means nothing was
                        // added, so the write is skipped.
                        ParticleManager.particleList[5].particle[tempIdx].aux = p.aux;
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            
            // Fade in over the first unit of frame: at frame 3.0 alpha is 0.15, and at 2.15 it
            // reaches 1. Below frame 0.25 it fades out, e.g. frame 0.1 gives 0.4.
            float alpha = 3.15f - p.frame;
            if (alpha > 1)
            {
                alpha = 1;
            }
            if (p.frame < 0.25f)
            {
                alpha *= p.frame * 4f;
            }
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
            
            

            if (p.aux == 1)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 1f, p.rotation, 0.2f, 0.2f, 1, alpha);
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 12f, p.rotation, 0.2f, 0.2f, 1, alpha);

            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 12f, p.rotation, 1f, 0.5f, 0.2f, alpha);
            }

            


            base.Draw(p, brite);
        }
    }
}
