/*
 * Simulates a spinning thrown projectile whose behavior depends on its flags value, and Draw also
 * passes flags as the sprite index. Init starts it at a quarter-turn rotation and sets the spin
 * sign from the horizontal launch direction. For pots, Init also clamps horizontal speed. Update
 * adds gravity and removes the particle on map collision. It bounces back once on its first hit
 * and then spins. After base.Update, trail particles appear only when frame crosses a 1/60 step.
 * Draw tints pots and lays a second sprite over them.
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
    class AxeLob : BaseParticle
    {
        /// <summary>
        /// Variant selectors compared against flags; the same value doubles as the sprite index in
        /// Draw.
        /// </summary>
        public const int TYPE_AXE = 69;
        public const int TYPE_ARMS = 143;
        public const int TYPE_POT = 96;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = flags;
            p.owner = owner;
            // Life counter starts at 5, and the Update thresholds frame > 4.9 and frame > 4 are
            // measured from this start.
            p.frame = 5.0f;

            p.rotation = (float)Math.PI / 2;
            p.aux = 1;

            // Leftward throws spin at -2; all others, including a straight vertical throw with X
            // == 0, spin at +2.
            if (traj.X < 0)
            {
                p.rDir = -2;
            }
            else
            {
                p.rDir = +2;
            }

            // Arms spin at half rate, so rDir becomes ±1.
            if (p.flags == TYPE_ARMS)
            {
                p.rDir *= 0.5f;
            }

            if (p.flags == TYPE_POT)
            {
                // Only pots are clamped, and only on X: a traj.X of -850 becomes -600, while Y
                // keeps its launch value.
                float maxXTraj = 600;
                if (p.traj.X < -maxXTraj)
                {
                    p.traj.X = -maxXTraj;
                }
                if (p.traj.X > maxXTraj)
                {
                    p.traj.X = maxXTraj;
                }
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;
            
            // Gravity is added before base.Update, so at frameTime 0.016 the downward speed grows
            // by 40 in this step.
            p.traj.Y += frameTime * 2500;

			// Collision is tested at the location held before this step's base.Update.
			if (ProjectTower.character.CharCols.TestCol(p.loc))
            {
                p.exists = false;
            }

            // aux works as a one-shot bounce flag: after the first hit it becomes 0, so later
            // steps skip CheckHit entirely.
            if ((p.aux == 1) && ProjectTower.hit.HitManager.CheckHit(p))
            {
				p.aux = 0;
				// Reverses and cuts horizontal speed, so 500 becomes -50; the Y kick of -400 to
				// -600 works against the positive gravity term.
				p.traj.X *= -0.1f;
				p.traj.Y = Rand.GetRandomFloat(-400, -600);
            }

            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            // Stops a particle removed by collision or base.Update from spawning trails at its
            // last location.
            if (!p.exists)
            {
                return;
            }

            // Fires only when frame*60 truncates to a new integer, e.g. prevFrame 4.995 (299) to
            // frame 4.98 (298), so emission follows frame change rather than update rate.
            if ((int)(p.frame * 60) != (int)(prevFrame * 60))
            {
                if (p.flags == TYPE_POT)
                {
                    if (p.frame > 4)
                    {
                        // Smoke size scales with frame - 4, e.g. frame 4.5 gives 0.05 to 0.35, and
                        // the smoke stops once frame reaches 4.
                        ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 100, Rand.GetRandomFloat(0.1f, 0.7f) * (p.frame - 4),  0, 0, -1);
                    }
                }
                else if (p.flags == TYPE_ARMS)
                {
                    if ((int)(prevFrame * 60) != (int)(p.frame * 60))
                    {
                        // Even split between a subtractive and a normal particle.
                        if (Rand.CoinToss(0.5f))
                        {
                            ParticleManager.AddSubtractiveParticle(4, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 100, Rand.GetRandomFloat(0.1f, 1.5f) * 0.95f, 0, 0, -1);
                        }
                        else
                        {
                            ParticleManager.AddNormalParticle(13, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 100, Rand.GetRandomFloat(0.1f, 1.5f) * 0.95f, 0, 0, -1);
                        }
                    }
                }
            }

            // Applies to every variant during the first 0.1 of frame; size is (0.5 to 1) × (5 -
            // frame) × 10, so frame 4.95 yields 0.25 to 0.5.
            if (p.frame > 4.9f && ((int)(p.frame * 60) != (int)(prevFrame * 60)))
            {
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1) * (5 - p.frame) * 10, 0, 0, -1);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float r = 1, g = 1, b = 1;
            // A pot is drawn with a magenta tint and a second overlay of sprite 0.
            if (p.flags == TYPE_POT)
            {
                g = 0.5f;
            }
            Vector2 screenPos = MapEdit.ScrollManager.GetScreenLoc(p.loc);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenPos, p.flags, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, p.rotation, r, g, b, p.frame * 2);

            if (p.flags == TYPE_POT)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenPos, 0, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(1, 1), 0, 1, 0, 1, 0.5f);
            }

            base.Draw(p, brite);
        }
    }
}
