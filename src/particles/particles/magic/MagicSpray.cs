/*
 * Defines seven particle behaviours for magic effects, each overriding Init, Update and Draw on
 * BaseParticle and keeping all of its state in the shared Particle fields (loc, traj, size,
 * rotation, frame, rDir, flags, aux, owner). Most Update methods save frame, call base.Update,
 * then compare the old and new frame to fire one-off events when frame crosses a threshold or
 * changes a bucket (int of frame times a rate). Those events spawn further particles through
 * ParticleManager, play sounds, shake the screen or call HitManager.CheckHit. Draw methods turn
 * frame into alpha and scale, and draw sprites from the shared sprite texture at screen positions
 * from ScrollManager.
 */
using System;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.audio;
using ProjectTower.hit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.magic
{
    class MagicSpray : BaseParticle
    {
        /// <summary>
        /// Copies the arguments into the particle, then gives it a random frame and spin rate. Flag
        /// value 31 swaps in a different fast, short-lived setup.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.3f, 0.7f);
            p.rDir = Rand.GetRandomFloat(-9, 9);
            if (p.flags == 31)
            {
                p.aux = Rand.GetRandomInt(5, 9);
                p.size = Rand.GetRandomFloat(1000, 1500);
                p.frame = Rand.GetRandomFloat(0.1f, 0.25f);
                p.rotation = rotation;
                // Angular rate that carries rotation from the rotation argument to the size
                // argument over frame time units; e.g. rotation 0, size 1, frame 0.2 gives rDir 5.
                p.rDir = ((size - rotation) / p.frame);
                // Speed is the random 1000 to 1500 stored in p.size, pointed along the starting
                // rotation.
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * p.size;
                // Starts the particle one hundredth of its velocity ahead of the spawn point.
                p.loc += p.traj * 0.01f;
            }

            // base.Init gets the caller's arguments, not the values changed above.
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float queueFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;

            if (p.flags == 31)
            {
                // For flag 31 the heading turns by rDir per unit of frameTime and the velocity is
                // rebuilt from it, so the particle curves at constant speed.
                p.rotation += p.rDir * frameTime;
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * p.size;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            if (p.flags == 31)
            {
                // Sprite index comes from aux (5 to 8). Width grows as frame falls (frame 0.25
                // gives 1.5, frame 0.1 gives 1.8), and the sprite faces along traj with alpha
                // equal to frame.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                    ScrollManager.cannedDepth[0] * new Vector2(1.0f + (0.5f - p.frame) * 2, 0.45f),
                    Trig.GetAngle(p.traj, Vector2.Zero), 1.0f, 1.0f, 1.0f, p.frame * 1);
            }
            base.Draw(p, brite);
        }
    }


    class FlameBladeTrap : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            // frame starts between 3 and 4. Draw shows nothing above 3, and the blast fires when
            // frame passes 1.
            p.frame = Rand.GetRandomFloat(3, 4);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float queueFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;

            
            // True only on the single update where frame moves from above 1 to at or below 1, so
            // the blast happens once.
            if (queueFrame > 1 && p.frame <= 1)
            {
                QuakeManager.SetQuake(0.2f, p.loc);
                Vector2 dir = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                
                Sound.Play3DSound("flametrap", p.loc, 0);
                // Eleven pairs of additive and subtractive particles along the blade line, at n
                // times 80 to 90 units from the centre for n from -5 to 5.
                for (int n = -5; n < 6; n++)
                {
                    ParticleManager.AddBackAdditiveParticle(1, p.loc + dir * n * Rand.GetRandomFloat(80, 90),
                        Rand.GetRandomVec2(-10, 10, -200, 0), Rand.GetRandomFloat(0.5f, 1.0f), 0, 0, p.owner);
                    ParticleManager.AddBackSubtractiveParticle(0, p.loc + dir * n * Rand.GetRandomFloat(80, 90),
                        Rand.GetRandomVec2(-10, 10, -100, 0), Rand.GetRandomFloat(0.5f, 1.0f), 0, -1, p.owner);
                }

                // Every living character not on the owner's team is tested against 20 points along
                // the line (n from -10 to 9). Each point inside that character gets its own
                // CheckHit call, so one character can get several calls.
                for (int m = 0; m < CharMgr.character.Length; m++)
                {
                    if (CharMgr.character[m].exists && !HitTeam.GetSameTeam(CharMgr.character[m], CharMgr.character[p.owner]))
                    {
                        for (int n = -10; n < 10; n++)
                        {
                            Vector2 pos = p.loc + dir * n * Rand.GetRandomFloat(80, 90);
                            if (HitPoint.CheckPoint(pos, CharMgr.character[m], 0f))
                            {
                                // CheckHit uses the particle's own location, so loc is moved to
                                // the test point and then put back, which keeps the trap drawn and
                                // tested from its real centre.
                                Vector2 oldLoc = p.loc;
                                p.loc = pos;
                                HitManager.CheckHit(p);
                                p.loc = oldLoc;
                            }
                        }
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            
            // col is the alpha of the faint blade line: it rises from 0 to 1 as frame goes from 3
            // to 2, holds 1 down to frame 1, then equals frame. For example, frame 2.5 gives 0.5.
            float col = 0;
            if (p.frame > 3)
                return;
 
            if (p.frame > 2)
                col = 3 - p.frame;
            else if (p.frame > 1)
                col = 1;
            else
                col = p.frame;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0),
                0, new Vector2(20, 0.25f) * ScrollManager.cannedDepth[0], p.rotation, 1, 0.3f, 0.2f, col);

            // A brief, thicker flash between frame 0.9 and 1.05 that peaks at the trigger. Frame
            // 1.02 gives (1.05 - 1.02) * 20 = 0.6, and frame 0.95 gives (0.95 - 0.9) * 10 = 0.5.
            if (p.frame > 0.9f)
            if (p.frame < 1.05f)
            {
                col = p.frame;
                if (p.frame > 1)
                    col = (1.05f - p.frame) * 20;
                else
                    col = (p.frame - 0.9f) * 10;
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0),
                    0, new Vector2(20, 1.0f) * ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, col);
            }
            // After the trigger, a full-white thin line fades out with alpha equal to frame.
            if (p.frame < 1.0f)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0),
                    0, new Vector2(20, 0.25f) * ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame);
            }
        }
    }


    class SorceryRuneBolt : BaseParticle
    {
        /// <summary>
        /// Rotation is taken from the direction of traj, so the rotation argument does not set the
        /// heading. frame 0.5 is the bolt's lifetime.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(traj, Vector2.Zero);
            p.flags = flags;
            p.owner = owner;
            p.frame = 0.5f;
            p.rDir = Rand.GetRandomFloat(-9, 9);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        /// <summary>
        /// Runs six sub-steps per call and does not call base.Update, so each call moves the bolt 6
        /// * 500 * frameTime and takes 6 * frameTime off frame. Hitting a target or a wall sets
        /// frame to -1, which ends the bolt in the same sub-step.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            for (int n = 0; n < 6; n++)
            {
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 500;
                p.loc += p.traj * frameTime;
                if (HitManager.CheckHit(p))
                    p.frame = -1;
                if (CharCols.TestCol(p.loc, false, 0f))
                    p.frame = -1;

                float queueFrame = p.frame;
                p.frame -= frameTime;

                // At the end of its life, whether by timeout or impact, the bolt spawns one burst
                // particle (type 71) at its current position.
                if (p.frame <= 0)
                {
                    ParticleManager.AddAdditiveParticle(71, p.loc,
                         Rand.GetRandomVec2(-10, 10, -10, 10) * 4 + p.traj * 0.5f, Rand.GetRandomFloat(0.0f, 1.0f), (float)Math.PI * 0.5f);
                }
                else if ((int)(p.frame * 60) != (int)(queueFrame * 60))
                {

                    ParticleManager.AddSubtractiveParticle(0,p.loc, Rand.GetRandomVec2(-10, 10, -100, 10),
                        Rand.GetRandomFloat(0.0f, 0.5f), 0);

                    for (int m = 0; m < 3; m++)
                    {
                        ParticleManager.AddParticle(m == 0 ? 2 : 5,
                            71, p.loc + Rand.GetRandomVec2(-100 * p.frame, 100 * p.frame, 0, 0),
                             Rand.GetRandomVec2(-80, 80, -10, 10), Rand.GetRandomFloat(0.1f, 0.5f), (float)Math.PI * 0.5f);
                        if (m == 0)
                            ParticleManager.AddBackRefractParticle(63, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10),
                                Rand.GetRandomFloat(0.2f, 0.6f), 0);

                    }
                }

                // Stops the remaining sub-steps once the bolt is gone, so it cannot move or hit
                // again.
                if (p.frame <= 0)
                {
                    p.exists = false;
                    break;
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                new Vector2(0.5f, 1.0f) * ScrollManager.cannedDepth[0] * 0.25f);

            // alpha is 0 at spawn (frame 0.5) and at death, and reaches 6.25 at frame 0.25 after
            // the * 25. For example, frame 0.4 and frame 0.1 both give 2.5. It scales the size of
            // the two glow sprites, not their opacity.
            float alpha = 0.5f - p.frame;
            if (p.frame < 0.25f)
                alpha = p.frame;
            alpha = alpha * 25;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                new Vector2(0.5f, 1.0f) * ScrollManager.cannedDepth[0] * alpha,
                0, 0.1f, 0.7f, 0.1f, 1);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                new Vector2(0.5f, 1.0f) * ScrollManager.cannedDepth[0] * alpha * 0.5f,
                0, 0.7f, 0.7f, 0.7f, 1);

        }
    }

    class SorceryRune : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-5, 5);
            // flags is replaced by a random sprite index from 41 to 50, while base.Init still gets
            // the caller's flags argument.
            p.flags = Rand.GetRandomInt(41, 50);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float queueFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;

            // Fires once when frame passes 0.25, spawning a type 74 particle moving upward and
            // playing a pop sound.
            if (queueFrame > 0.25f && p.frame <= 0.25f)
            {
                ParticleManager.AddBackAdditiveParticle(74, p.loc, new Vector2(0, -400), (float)Math.PI * 0.5f, 0, -1, p.owner);
                Sound.Play3DSound("sorcpop", p.loc, 0);
            }

            // Spawns a rising additive puff and a refract puff each time frame * 30 changes whole
            // value.
            if ((int)(queueFrame * 30) != (int)(p.frame * 30))
            {
                ParticleManager.AddBackAdditiveParticle(71, p.loc + Rand.GetRandomVec2(-30, 30, 0, 0),
                    Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(0.1f, 0.3f), (float)Math.PI * 0.5f);

                ParticleManager.AddBackRefractParticle(63, p.loc + Rand.GetRandomVec2(-30, 30, 0, 0),
                    Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 0.3f), (float)Math.PI * 0.5f);
            }

            
        }
        public override void Draw(Particle p, float brite)
        {
            // Triangle fade that peaks at frame 0.5: frame 1 or 0 gives 0, and frame 0.5 gives 1
            // after the * 2. A second, taller and fainter sprite is drawn 60 units higher.
            float alpha = p.frame;
            if (p.frame > 0.5f)
                alpha = 1.0f - p.frame;
            alpha = alpha * 2;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                new Vector2(4, 1.0f) * ScrollManager.cannedDepth[0] * 0.5f,
                0, 0.5f, 1f, 0.7f, alpha);

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + Vector2.UnitY * -60, 0), 0, 
                new Vector2(4, 4) * ScrollManager.cannedDepth[0] * 0.5f, 0, 0.5f, 1f, 0.7f, alpha * 0.4f);
            base.Draw(p, brite);
        }
    }


    class Sorcerory : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            // Lives from frame 2. The first half (down to 1) is a fade-in, and the second half
            // spawns effects at a warp point.
            p.frame = 2;
            p.rDir = Rand.GetRandomFloat(-5, 5);
            p.flags = Rand.GetRandomInt(41, 50);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float queueFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;

            // In the second half of its life, fires each time frame * 6 changes whole value, about
            // six times per unit of frame.
            if(p.frame <= 1 && (int)(p.frame *6) != (int)(queueFrame * 6))
            {
                // By default the effect goes to the owner's warp vector from GetWarpVec.
                Vector2 warp = CharMgr.character[p.owner].update.GetWarpVec(false);
                // Only on the call that crosses frame 1, if the owner's AI has a target with hp
                // above 0, the first effect goes to the target's location instead.
                if (queueFrame >= 1 && CharMgr.character[p.owner].charAI.targetIdx > -1)
                {
                    Character target = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx];
                    if (target.hp > 0)
                        warp = target.loc;
                }

                // No effect is spawned when either coordinate is -1.
                if(warp.X != -1 && warp.Y != -1)
                    ParticleManager.AddAdditiveParticle(73, warp, Vector2.Zero, 0, 0, -1, p.owner);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // alpha rises from 0 at frame 2 to 2 at frame 1 (after the * 2), then falls back to 0
            // at frame 0.
            float alpha = p.frame;
            if (p.frame > 1)
                alpha = 2.0f - p.frame;
            alpha = alpha * 2;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                new Vector2(4, 1.0f) * ScrollManager.cannedDepth[0], 0, 0.5f, 1f, 0.7f, alpha);
            base.Draw(p, brite);
        }
    }
    class SorcerorTrail : BaseParticle
    {

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;

            // flags is replaced by a random sprite index from 41 to 50. aux is reset to 0 and is
            // expected to be set by the spawner after Init to pick the variant.
            p.frame = Rand.GetRandomFloat(0.3f, 0.7f);
            p.rDir = Rand.GetRandomFloat(-5, 5);
            p.flags = Rand.GetRandomInt(41, 50);

            p.aux = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        /// <summary>
        /// aux value for the blue zap variant, handled together with case 8 in Draw.
        /// </summary>
        public const int AUX_BLUE_ZAP = 99;

        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);

            // Only aux 0, 3, 5, 8, 9 and AUX_BLUE_ZAP keep their rotation. Any other variant is
            // drawn unrotated.
            switch (p.aux)
            {
                case 9:
                case 0:
                case 3:
                case 5:
                case 8:
                case AUX_BLUE_ZAP:
                    break;
                default:
                    p.rotation = 0;
                    break;
            }

            if (p.aux == AUX_BLUE_ZAP)
            {
                p.traj.Y -= frameTime * 100;
            }
            else
            {
                // Both branches give the same upward drift of 100 per unit of frameTime. Particles
                // smaller than 0.4 get an extra 200, so small sparks rise faster.
                p.traj.Y -= frameTime * 100;

                if (p.size < 0.4f)
                    p.traj.Y -= frameTime * 200;
            }

            


            // aux 3 loses frame twice as fast, because base.Update also runs below.
            if(p.aux == 3)
                p.frame -= frameTime;

            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // warp distorts the sprite while the owner warps in or out. A positive warpOutFrame
            // overrides warpInFrame, and the result is scaled by 0.9. Particles with owner -1 get
            // no distortion. For example, warpInFrame 0.5 gives warp 0.45, so width is 1 - 0.45 =
            // 0.55 and height is 1 + 0.45 * 5 = 3.25.
            float warp = 0f;
            if (p.owner > -1)
            {
                if (ProjectTower.character.CharMgr.character[p.owner].update.warpInFrame > 0f)
                {
                    warp = ProjectTower.character.CharMgr.character[p.owner].update.warpInFrame;
                }
                if (ProjectTower.character.CharMgr.character[p.owner].update.warpOutFrame > 0f)
                {
                    warp = 1f - ProjectTower.character.CharMgr.character[p.owner].update.warpOutFrame;
                }
                warp = warp * 0.9f;
            }

            float stretch = 1;
            switch (p.aux)
            {
                case 9:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                    ScrollManager.cannedDepth[0] * new Vector2(2 - warp, (stretch + warp * 5)*0.5f) * p.size,
                    p.rotation, 1, 0.2f, 0.2f, p.frame * 3);
                    break;
                case 4:
                case 1:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 1, 0.2f, 0.2f, p.frame);
                    break;
                case 6:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 1, 1, 1, p.frame * 2);
                    break;
                case 2:
                    // Sprite 56 to 59 chosen from flags modulo 4. With flags from 41 to 50 this
                    // cycles through those four.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0),
                        (p.flags % 4) + 56,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 1, 1, 1, p.frame * 1.5f);
                    break;
                case AUX_BLUE_ZAP:
                    // Sprite 65 to 67 from flags modulo 3. Height is 0.7 - frame, so the zap grows
                    // as frame falls. Case 8 draws the same way.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 65 + p.flags % 3,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, 0.7f-p.frame) * p.size,
                        p.rotation, 1, 1, 1, p.frame * 3);
                    break;
                case 8:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 65 + p.flags % 3,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, 0.7f-p.frame) * p.size,
                        p.rotation, 1, 1, 1, p.frame * 3);
                    break;
                case 3:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0),
                        (p.flags % 4) + 56,
                        ScrollManager.cannedDepth[0] * new Vector2(2 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 1, 1, 1, p.frame * 1.5f);
                    break;
                case 5:
                    // Two passes: a normal sprite and a flattened copy twice as wide and a tenth
                    // as tall, both warm tinted. The default case uses the same pair in green.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 1, 0.9f, 0.75f, p.frame * 2);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size * new Vector2(2, 0.1f),
                        p.rotation, 1, 0.9f, 0.75f, p.frame * 2);
                    break;
                case 7:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                        p.rotation, 0.1f, 1, 0.1f, p.frame * 2);
                    break;
                default:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                    ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size,
                    p.rotation, 0.5f, 1, 0.7f, p.frame * 0.5f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                        ScrollManager.cannedDepth[0] * new Vector2(1 - warp, stretch + warp * 5) * p.size * new Vector2(2, 0.1f),
                        p.rotation, 0.5f, 1, 0.7f, p.frame * 2);
                    break;
            }
            
            base.Draw(p, brite);
        }
    }
}
