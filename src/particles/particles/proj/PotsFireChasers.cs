/*
 * Simulates a fire projectile with two behaviors selected by aux: Init sets aux to 1, and the else
 * branch covers any other value. No gravity is applied; motion comes only from traj changes made
 * here. In the aux 1 behavior it rises, hovers, and then drifts horizontally toward the owner's AI
 * target. While frame runs from 3 to 1 it drops particle 24 downward and bursts on a hit. In the
 * other behavior it hovers, dashes at the target once frame passes 3, and bursts on a hit or map
 * collision.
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
    class PotsFireChasers : BaseParticle
    {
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


            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            if (p.aux == 1)
            {
                // Flame trail on each 1/30 step of frame, stopping once frame drops to 1.
                if (((int)(p.frame * 30) != (int)(prevFrame * 30)) && p.frame > 1)
                {
                    ParticleManager.AddAdditiveParticle(42, p.loc, new Vector2(), 1, 0, 0, -1);
                }
                if (p.frame < 1)
                {
                    // Below frame 1 it accelerates upward at 300 per second squared, and
                    // horizontal speed bleeds toward zero at 100 per second.
                    p.traj.Y -= frameTime * 300;
                    if (p.traj.X > 0) p.traj.X -= frameTime * 100;
                    if (p.traj.X < 0) p.traj.X += frameTime * 100;
                }

                if (p.frame > 4)
                {
                    // Regenerated every update above frame 4, giving a jittery climb of 390 to 400
                    // with up to ±200 sideways.
                    p.traj = Rand.GetRandomVec2(-200, 200, -400, -390);
                }
                if (p.frame < 4 && p.frame > 3)
                {
                    // Vertical motion stops between frames 4 and 3, while horizontal speed from
                    // the climb phase carries on.
                    p.traj.Y = 0;
                }
                // True on every update with frame in (2.5, 3) after the first step below 3, so the
                // horizontal speed is re-rolled at 200 to 300 each of those steps.
                if (prevFrame < 3 && p.frame > 2.5f)
                {
                    ProjectTower.character.Character cOwner = ProjectTower.character.CharMgr.character[p.owner];
                    if (cOwner.charAI != null && cOwner.charAI.targetIdx > -1)
                    {
                        // Only the sign of the X offset matters: a target 50 units to the right
                        // gives X = +1, which is then scaled by 200 to 300.
                        if ((ProjectTower.character.CharMgr.character[cOwner.charAI.targetIdx].loc - p.loc).X > 0)
                        {
                            p.traj.X = 1;
                        }
                        else
                        {
                            p.traj.X = -1;
                        }
                        p.traj.X *= Rand.GetRandomFloat(200, 300);
                    }
                }

                // Fires when frame*3 changes integer with frame in (1, 3). A steady fall gives
                // drops near 3, 2.67, 2.33, 2, 1.67 and 1.33, six in all.
                if ((p.frame < 3) && (p.frame > 1) && ((int)(p.frame * 3) != (int)(prevFrame * 3)))
                {
                    ProjectTower.audio.Sound.Play3DSound("zexplode", p.loc, 0);
                    ParticleManager.AddAdditiveParticle(24, p.loc, new Vector2(0, 1000), 0, 0, 0, p.owner);
                }
                // Hits are ignored until frame falls below 4.5, so the spawn phase cannot be cut
                // short.
                if ((p.frame < 4.5f) && ProjectTower.hit.HitManager.CheckHit(p))
                {
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleManager.AddBackAdditiveParticle(28, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 120, Rand.GetRandomFloat(0.1f, 1), 0, -1, -1);
                    }
                    ProjectTower.audio.Sound.Play3DSound("zelem", p.loc, 0);
                    p.exists = false;
                }
            }
            else
            {


                // Refraction trail on 1/30 steps, with a sparkle on 1/60 steps split evenly
                // between back and front layers.
                if ((int)(p.frame * 30) != (int)(prevFrame * 30))
                {
                    ParticleManager.AddBackRefractParticle(63, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 120, Rand.GetRandomFloat(0.1f, 0.4f), 0, 0, -1);
                }

                if ((int)(p.frame * 60) != (int)(prevFrame * 60))
                {
                    if (Rand.CoinToss(0.5f))
                    {
                        ParticleManager.AddBackAdditiveParticle(1, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 120, Rand.GetRandomFloat(0.1f, 0.5f), 0, 0, -1);
                    }
                    else
                    {
                        ParticleManager.AddAdditiveParticle(1, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 220, Rand.GetRandomFloat(0.1f, 0.5f), 0, 0, -1);
                    }
                }

                // Holds completely still between frames 4 and 3.
                if (p.frame < 4 && p.frame > 3)
                {
                    p.traj = new Vector2(0, 0);
                }
                // One-shot: runs only on the step where frame crosses from 3 or above to below 3.
                if (p.frame < 3 && prevFrame >= 3)
                {
                    ProjectTower.character.Character cOwner = ProjectTower.character.CharMgr.character[p.owner];
                    if (cOwner.charAI != null && cOwner.charAI.targetIdx > -1)
                    {
                        // Aims 30 units above the target: a diff of (300, -400) normalizes to
                        // (0.6, -0.8), which becomes (300, -400) at speed 500 before the ±100 Y
                        // jitter.
                        Vector2 diff = ProjectTower.character.CharMgr.character[cOwner.charAI.targetIdx].loc + new Vector2(0, -30) - p.loc;
                        diff.Normalize();
                        p.traj = diff * 500;
                        p.traj.Y +=  Rand.GetRandomFloat(-100, 100);
                    }
                }

                // Map collision ends it at any frame, but hits only count after frame 4.5.
                if (ProjectTower.character.CharCols.TestCol(p.loc) || ((p.frame < 4.5f) && ProjectTower.hit.HitManager.CheckHit(p)))
                {
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleManager.AddBackAdditiveParticle(1, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 120, Rand.GetRandomFloat(0.1f, 1), 0, 0, -1);
                    }
                    p.exists = false;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float sc = 1;

            // Only aux 1 shrinks with frame below 1, e.g. frame 0.4 draws at 0.4 scale.
            if ((p.aux == 1) && (p.frame < 1))
            {
                sc = p.frame;
            }

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f * sc, p.rotation, 1, 1, 1, p.frame * 10);

            // A flash overlay above frame 4.8 scales with (frame - 4.8) × 15, giving 3 at frame 5,
            // 1.5 at 4.9 and 0 at 4.8.
            if (p.frame > 4.8f)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * ((p.frame - 4.8f) * 15) * sc, p.rotation, 1, 1, 1, p.frame * 10);
            }

            base.Draw(p, brite);
        }
    }
}
