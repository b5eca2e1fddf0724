/*
 * Simulates a lobbed pot that spins, falls and bursts on map collision. Init sets a quarter-turn
 * start rotation, takes the spin sign from launch direction and replaces flags with a random
 * value. Update applies gravity and spin and leaves a trail early in flight. On collision it plays
 * a sound, spawns particle 98 at the position held before this step's base.Update, and removes
 * itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.proj
{
    class PotsAux : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            // The caller's flags argument is discarded here, though the original value still goes
            // to base.Init.
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 5.0f;

            p.rotation = (float)Math.PI / 2;
            p.aux = 1;

            if (traj.X < 0)
            {
                p.rDir = -2;
            }
            else
            {
                p.rDir = +2;
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            p.traj.Y += frameTime * 2500;
            // Captured before base.Update so the impact effect appears at the position from the
            // start of the step.
            Vector2 oldLoc = p.loc;
            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            // Trail only during the first 0.1 of frame from its start at 5, gated on 1/60
            // crossings.
            if ((p.frame > 4.9f) && ((int)(p.frame * 60) != (int)(prevFrame * 60)))
            {
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1) * (5 - p.frame) * 10, 0, 0, -1);
            }

            if (ProjectTower.character.CharCols.TestCol(p.loc))
            {
                ProjectTower.audio.Sound.Play3DSound("firepot", p.loc, 0);
                // Passes p.owner so the impact effect keeps the thrower as its owner.
                ParticleManager.AddSubtractiveParticle(98, oldLoc, new Vector2(0,0), 0, 0, -1, p.owner);
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 100, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1, 1, 1, p.frame * 2);

            base.Draw(p, brite);
        }
    }
}
