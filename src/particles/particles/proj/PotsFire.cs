/*
 * Simulates a lobbed fire pot whose state is held in aux: Init sets AUX_LIT, and AUX_FIRE is the
 * other state. Update adds gravity and spin and leaves a trail early in flight. On map collision
 * it plays a sound and spawns particle 96 with a random upward drift at the pre-step location,
 * then copies aux onto it. When lit, it also adds three particle-42 bursts before removing itself.
 * Draw picks the sprite from aux.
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
    class PotsFire : BaseParticle
    {
        /// <summary>
        /// Values stored in aux; Draw maps AUX_FIRE to one sprite and any other value to another.
        /// </summary>
        public const int AUX_FIRE = 0;
        public const int AUX_LIT = 1;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 5.0f;

            p.rotation = (float)Math.PI / 2;
            p.aux = AUX_LIT;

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
            // Saved before base.Update so the spawned fire starts where the pot was at the start
            // of the step.
            Vector2 oldLoc = p.loc;
            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            if ((p.frame > 4.9f) && ((int)(p.frame * 60) != (int)(prevFrame * 60)))
            {
				ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1) * (5 - p.frame) * 10, 0,
				   0, -1);
            }

            if (ProjectTower.character.CharCols.TestCol(p.loc))
            {
                ProjectTower.audio.Sound.Play3DSound("firepot", p.loc, 0);
                // Upward speed is a random 100 to 300; the returned index is -1 when nothing was
                // added.
                int index = ParticleManager.AddAdditiveParticle(96, oldLoc, new Vector2(0, Rand.GetRandomFloat(-300, -100)), 0, 0, -1, p.owner);
                if (index > -1)
                {
                    // Hands the pot's state to the spawned particle so it inherits the lit or
                    // unlit value.
                    ParticleManager.particleList[5].particle[index].aux = p.aux;
                }

                if (p.aux == AUX_LIT)
                {
                    // Only a lit pot adds these three bursts, each at size 5 with a random
                    // full-circle rotation and no owner.
                    for (int i = 0; i < 3; i++)
                    {
                        ParticleManager.AddAdditiveParticle(42, p.loc, new Vector2(), 5, Rand.GetRandomFloat(0, (float)Math.PI * 2), -1, -1);
                    }
                }

                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), (p.aux == AUX_FIRE) ? 99 : 158, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1, 1, 1, p.frame * 2);

            base.Draw(p, brite);
        }
    }
}
