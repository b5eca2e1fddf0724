/*
 * Defines nine particle behaviours derived from BaseParticle, each as an Init, Update and Draw
 * override that works on a shared Particle record. That record holds the state: position loc,
 * velocity traj, a countdown frame, rotation, spin rate rDir, flags, owner and grounded. Init
 * seeds the record and forwards its original arguments to base.Init. Seven Update overrides keep
 * the frame from before the step, call base.Update, return if exists was cleared, and then react
 * when frame crosses a threshold. RotWoodBit and Smashbit skip base.Update and do their own
 * gravity, per-axis collision, bouncing and landing. Every Draw maps loc through
 * ScrollManager.GetScreenLoc and scales by ScrollManager.cannedDepth[0].
 */
using MapEdit;
using Microsoft.Xna.Framework;
using ProjectTower;
using ProjectTower.character;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.debris
{
    /// <summary>
    /// A falling, spinning droplet. Its frame runs down faster while it overlaps collision, and its
    /// speed is halved once when frame passes 0.9.
    /// </summary>
    class RefractHolyWater : BaseParticle
    {
        /// <summary>
        /// Init ignores the rotation and flags arguments for its own fields. Rotation starts at 0,
        /// p.flags comes from Rand.GetRandomInt(16, 21) and is later passed as the second draw
        /// argument, frame starts at 1, and rDir is a random spin of -26..26 per second.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0;
            p.flags = Rand.GetRandomInt(16, 21);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-26, 26);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // oldFrame is taken before anything changes frame, so the 0.9 test sees the drop from
            // both the collision penalty and the base update.
            float oldFrame = p.frame;
            p.traj.Y += frameTime * 1600;
            p.rotation += p.rDir * frameTime;
            // While TestCol reports a hit, frame loses an extra 10 per second. At a frameTime of
            // 1/60 that is about 0.167 per step, so a fresh particle at 1 passes 0.9 on its first
            // colliding step.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0f))
                p.frame -= frameTime * 10;
            base.Update(p, frameTime);
            // The base update can clear exists, and returning here leaves a removed particle
            // alone.
            if (!p.exists)
                return;
            // This is true only on the step where frame goes from above 0.9 to at or below it, so
            // the halving happens once per particle.
            if (oldFrame > 0.9f && p.frame <= 0.9f)
            {
                p.traj *= 0.5f;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Vector2 drawLoc = p.loc;
            Vector2 scale = new Vector2(1, 1);
            // The size factor grows as frame falls: at frame 0.5 it is size + 0.1. The last value
            // is frame times a fresh random 0..20 on each draw, so it flickers and reaches 0 with
            // frame.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), p.flags,
                scale * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.2f),
                p.rotation, 0, 1, 0, p.frame * Rand.GetRandomFloat(0, 20));
            base.Draw(p, brite);
        }
    }


    class HolyWater : BaseParticle
    {
        /// <summary>
        /// Rotation starts at the angle of traj from the origin, so the sprite begins lined up with
        /// its launch direction. Spin is random in -16..16.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.flags = Rand.GetRandomInt(16, 21);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-16, 16);
            p.rotation = Trig.GetAngle(new Vector2(), traj);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            p.traj.Y += frameTime * 1600;
            // On top of 1600 gravity, a constant push of 200 per second is added along +X, so
            // drops drift right as they fall.
            p.traj.X += frameTime * 200;
            p.rotation += p.rDir * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0f))
                p.frame -= frameTime * 10;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            if (oldFrame > 0.9f && p.frame <= 0.9f)
            {
                p.traj *= 0.5f;
            }
            // The integer part of frame*10 changes each time frame crosses a tenth; for example,
            // 0.71 to 0.69 gives 7 then 6. At each crossing there is a 10% chance of adding
            // additive particle 37 at the current position and velocity.
            if ((int)(p.frame * 10) != (int)(oldFrame * 10))
            {
                if (Rand.CoinToss(0.1f))
                    ParticleManager.AddAdditiveParticle(37, p.loc, p.traj, 1);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Vector2 drawLoc = p.loc;
            Vector2 scale = new Vector2(1, 1);
            // The last draw value is frame*0.2 capped at 0.1. It stays at 0.1 until frame drops
            // below 0.5, then falls linearly; frame 0.25 gives 0.05.
            float frame = p.frame * 0.2f;
            if(frame > 0.1f)
                frame = 0.1f;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), p.flags,
                scale * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.1f),
                p.rotation, 1, 1, 1, frame);
            // On about one draw in ten, an extra sprite with second argument 0 is drawn on top at
            // a random 0.1–0.2 scale. This is chosen per draw, not per update step.
            if (Rand.CoinToss(0.1f))
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), 0,
                    ScrollManager.cannedDepth[0] * new Vector2(1,1) * Rand.GetRandomFloat(0.1f, 0.2f),
                    p.rotation, 1, 1, 1, 1);
            }
            base.Draw(p, brite);
        }
    }


    class SanctWater : BaseParticle
    {
        /// <summary>
        /// Rotation is fixed at 0 and spin is random in -6..0, so these drops only ever turn one
        /// way, slowly.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0;
            p.flags = Rand.GetRandomInt(16, 21);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-6, 0);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            // Gravity here is 1000 per second squared, lighter than the HolyWater variants.
            p.traj.Y += frameTime * 1000;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // When frame crosses 0.67, traj is replaced outright by a new random vector,
            // discarding all fall speed gathered up to then.
            if (oldFrame > 0.67f && p.frame <= 0.67f)
            {
                p.traj = Rand.GetRandomVec2(-100, 100, -50, 0);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Vector2 drawLoc = p.loc;
            Vector2 scale = new Vector2(1, 1);
            // Above 0.8 the sprite is shifted and widened. At frame 1 drawLoc.X gains 12 and
            // scale.X is 2; at 0.9 they are 6 and 1.5; both return to normal at 0.8.
            if (p.frame > 0.8f)
            {
                drawLoc.X += (p.frame - 0.8f) * 60;
                scale.X += (p.frame - 0.8f) * 5;
            }
            // Below 0.8 the height shrinks by the gap: frame 0.5 gives scale.Y 0.7, and frame 0
            // gives 0.2.
            if (p.frame < 0.8f)
            {
                scale.Y -= 0.8f - p.frame;
            }
            // The last value is frame times a random 0.5–0.7, chosen fresh on each draw.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), p.flags,
                scale * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.1f),
                p.rotation, 1, 1, 1, p.frame * Rand.GetRandomFloat(0.5f, 0.7f));
            // The extra overlay is drawn only while frame is above 0.6, and then on a 10% chance
            // per draw.
            if (p.frame > 0.6f && Rand.CoinToss(0.1f))
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), 0,
                    ScrollManager.cannedDepth[0] * new Vector2(1, 1) * Rand.GetRandomFloat(0.1f, 0.2f),
                    p.rotation, 1, 1, 1, 1);
            }
            base.Draw(p, brite);
        }
    }


    /// <summary>
    /// Moves exactly like SanctWater. It differs only in Draw: there is no overlay, size grows 0.2
    /// per unit of frame lost, the colour-position arguments are 0, 1, 0, and the last value is
    /// frame times a random 0..4.
    /// </summary>
    class RefractSanctWater : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0;
            p.flags = Rand.GetRandomInt(16, 21);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-6, 0);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            p.traj.Y += frameTime * 1000;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            if (oldFrame > 0.67f && p.frame <= 0.67f)
            {
                p.traj = Rand.GetRandomVec2(-100, 100, -50, 0);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Vector2 drawLoc = p.loc;
            Vector2 scale = new Vector2(1, 1);
            if (p.frame > 0.8f)
            {
                drawLoc.X += (p.frame - 0.8f) * 60;
                scale.X += (p.frame - 0.8f) * 5;
            }
            if (p.frame < 0.8f)
            {
                scale.Y -= 0.8f - p.frame;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(drawLoc), p.flags,
                scale * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.2f),
                p.rotation, 0, 1, 0, p.frame * Rand.GetRandomFloat(0, 4));
            base.Draw(p, brite);
        }
    }


    class RotWoodBit : BaseParticle
    {
        /// <summary>
        /// Keeps the passed rotation and flags. frame starts at 4–5 and acts as a lifetime in
        /// seconds, because Update subtracts frameTime from it directly.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.rDir = Rand.GetRandomFloat(-5, 5);
            p.frame = Rand.GetRandomFloat(4, 5);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // There is no base.Update call; this method does all movement, collision and removal
            // itself.
            if (!p.grounded)
            {
                // The position before the step is kept so each axis can be undone on its own after
                // its collision test.
                Vector2 before = p.loc;
                p.traj.Y += 1000 * frameTime;
                p.rotation += p.rDir * frameTime;
                // X moves first. On a hit, X is restored and horizontal speed is reversed and
                // halved, so 200 becomes -100.
                p.loc.X += p.traj.X * frameTime;
                if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
                {
                    p.loc.X = before.X;
                    p.traj.X *= -0.5f;
                }
                // Y moves after X is resolved, so striking a wall does not cancel the vertical
                // move.
                p.loc.Y += p.traj.Y * frameTime;
                if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
                {
                    // The bit lands only if vertical speed, after this step's gravity, is under
                    // 300 and horizontal speed is within ±300. With traj (100, 250) it lands. With
                    // traj.Y 600 it bounces instead: traj.Y becomes -150 and traj.X is halved.
                    if (p.traj.Y < 300 && p.traj.X > -300 && p.traj.X < 300)
                    {
                        p.grounded = true;
                        p.traj.X = p.traj.Y = 0;
                        // Rotation is wrapped into 0..2π so the grounded branch can pick a
                        // quadrant; 7.0, for example, becomes about 0.717.
                        while (p.rotation > MathHelper.TwoPi)
                            p.rotation -= MathHelper.TwoPi;
                        while (p.rotation < 0)
                            p.rotation += MathHelper.TwoPi;
                        ProjectTower.audio.Sound.Play3DSound("woodbit", p.loc);
                    }
                    else
                    {
                        p.loc.Y = before.Y;
                        p.traj.Y *= -0.25f;
                        p.traj.X *= 0.5f;
                        // Each bounce picks a new spin in -15..15, so the bit tumbles differently
                        // after every impact.
                        p.rDir = Rand.GetRandomFloat(-15, 15);
                        ProjectTower.audio.Sound.Play3DSound("woodbit", p.loc);
                    }
                }
            }
            else
            {
                // Once grounded, rotation turns at 40 radians per second toward the nearer of 0 or
                // π and is clamped so it stops exactly. For example, 1.0 is below π/2, so it drops
                // 0.667 per 1/60 step to 0.333, then clamps to 0. A value of 4.0 sits between π
                // and 1.5π, so it falls back to π.
                if (p.rotation != 0 && p.rotation != MathHelper.Pi)
                {
                    float rotSpeed = 40;
                    if (p.rotation < MathHelper.Pi / 2)
                    {
                        p.rotation -= frameTime * rotSpeed;
                        if (p.rotation < 0)
                            p.rotation = 0;
                    }
                    else if (p.rotation < MathHelper.Pi)
                    {
                        p.rotation += frameTime * rotSpeed;
                        if (p.rotation > MathHelper.Pi)
                            p.rotation = MathHelper.Pi;
                    }
                    else if (p.rotation < MathHelper.Pi * 1.5f)
                    {
                        p.rotation -= frameTime * rotSpeed;
                        if (p.rotation < MathHelper.Pi)
                            p.rotation = MathHelper.Pi;
                    }
                    else
                    {
                        // In the last quadrant rotation rises and snaps to 0 instead of stopping
                        // at 2π, so the stop test on 0 and π ends the turning.
                        p.rotation += frameTime * rotSpeed;
                        if (p.rotation > MathHelper.TwoPi)
                            p.rotation = 0;
                    }
                }
            }
            // The lifetime runs down whether the bit is airborne or grounded, and the bit is
            // removed when it reaches 0.
            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // The scale is a fixed 0.55 by 1 and ignores size. The last value, frame*2, stays at 1
            // or more until frame drops below 0.5, then falls to 0. No base.Draw call is made.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(0.55f, 1),
                p.rotation, 1, 1, 1, p.frame * 2);
        }
    }


    class SmashDust : BaseParticle
    {
        /// <summary>
        /// Rotation is random over a full turn, p.flags comes from Rand.GetRandomInt(1, 5), frame
        /// starts at 0.9–1, and spin is slow at ±1.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.9f, 1);
            p.rDir = Rand.GetRandomFloat(-1, 1);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // TrimFrame runs before oldFrame is captured, so any change it makes to frame is not
            // counted as a crossing below.
            TrimFrame(p);
            p.rotation += p.rDir * frameTime;
            float oldFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // Velocity is halved each time the integer part of frame*5 changes, meaning each time
            // frame crosses a multiple of 0.2. Going from 0.81 to 0.79 gives 4 then 3.
            if ((int)(p.frame * 5) != (int)(oldFrame * 5))
            {
                p.traj *= 0.5f;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // The scale is size*(1 - frame*0.5), so the puff grows from half size at frame 1 to
            // full size at frame 0. The last value is frame*0.85.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(1, 1) * p.size * (1 - p.frame * 0.5f),
                p.rotation, 0.39f, 0.31f, 0.21f, p.frame * 0.85f);
            base.Draw(p, brite);
        }
    }



    /// <summary>
    /// Uses the same airborne, bounce, landing and settling rules as RotWoodBit, with TrimFrame run
    /// first and owner used to choose the impact sound.
    /// </summary>
    class Smashbit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(4, 5);
            p.rDir = Rand.GetRandomFloat(-5, 5);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            if (!p.grounded)
            {
                Vector2 before = p.loc;
                p.traj.Y += 1000 * frameTime;
                p.rotation += p.rDir * frameTime;
                p.loc.X += p.traj.X * frameTime;
                if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
                {
                    p.loc.X = before.X;
                    p.traj.X *= -0.5f;
                }
                p.loc.Y += p.traj.Y * frameTime;
                if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
                {
                    if (p.traj.Y < 300 && p.traj.X > -300 && p.traj.X < 300)
                    {
                        p.grounded = true;
                        p.traj.X = p.traj.Y = 0;
                        while (p.rotation > MathHelper.TwoPi)
                            p.rotation -= MathHelper.TwoPi;
                        while (p.rotation < 0)
                            p.rotation += MathHelper.TwoPi;
                        // On landing, owner picks the sound: 0 plays "woodbit", 1 "junkbit", 2
                        // "potbit" and 3 "rockbit". Any other value plays nothing.
                        switch (p.owner)
                        {
                            case 0:
                                ProjectTower.audio.Sound.Play3DSound("woodbit", p.loc);
                                break;
                            case 2:
                                ProjectTower.audio.Sound.Play3DSound("potbit", p.loc);
                                break;
                            case 3:
                                ProjectTower.audio.Sound.Play3DSound("rockbit", p.loc);
                                break;
                            case 1:
                                ProjectTower.audio.Sound.Play3DSound("junkbit", p.loc);
                                break;
                        }
                    }
                    else
                    {
                        p.loc.Y = before.Y;
                        p.traj.Y *= -0.25f;
                        p.traj.X *= 0.5f;
                        p.rDir = Rand.GetRandomFloat(-15, 15);
                        // A bounce uses the same owner-to-sound mapping as a landing.
                        switch (p.owner)
                        {
                            case 0:
                                ProjectTower.audio.Sound.Play3DSound("woodbit", p.loc);
                                break;
                            case 2:
                                ProjectTower.audio.Sound.Play3DSound("potbit", p.loc);
                                break;
                            case 3:
                                ProjectTower.audio.Sound.Play3DSound("rockbit", p.loc);
                                break;
                            case 1:
                                ProjectTower.audio.Sound.Play3DSound("junkbit", p.loc);
                                break;
                        }
                    }
                }
            }
            else
            {
                if (p.rotation != 0 && p.rotation != MathHelper.Pi)
                {
                    float rotSpeed = 40;
                    if (p.rotation < MathHelper.Pi / 2)
                    {
                        p.rotation -= frameTime * rotSpeed;
                        if (p.rotation < 0)
                            p.rotation = 0;
                    }
                    else if (p.rotation < MathHelper.Pi)
                    {
                        p.rotation += frameTime * rotSpeed;
                        if (p.rotation > MathHelper.Pi)
                            p.rotation = MathHelper.Pi;
                    }
                    else if (p.rotation < MathHelper.Pi * 1.5f)
                    {
                        p.rotation -= frameTime * rotSpeed;
                        if (p.rotation < MathHelper.Pi)
                            p.rotation = MathHelper.Pi;
                    }
                    else
                    {
                        p.rotation += frameTime * rotSpeed;
                        if (p.rotation > MathHelper.TwoPi)
                            p.rotation = 0;
                    }
                }
            }
            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // Draws from the texture at SmashMgr.smashBitIdx rather than the shared sprite sheet,
            // at unit scale that ignores size. No base.Draw call is made.
            Textures.tex[ProjectTower.smash.SmashMgr.smashBitIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(1, 1),
                p.rotation, 1, 1, 1, p.frame * 2);
        }
    }


    class Wisp : BaseParticle
    {
        /// <summary>
        /// p.flags comes from Rand.GetRandomInt(41, 50), and frame starts narrowly at 1.55–1.6, so
        /// both thresholds in Update are crossed early in its life.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(1.55f, 1.6f);
            p.rDir = Rand.GetRandomFloat(-2, 2);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // Each threshold cuts traj to a tenth and halves spin. After both, traj (100, 0) has
            // become (1, 0) and rDir is a quarter of its start. These are separate ifs, so one
            // long step that crosses both applies both cuts.
            if (oldFrame > 1.5f && p.frame <= 1.5f)
            {
                p.traj *= 0.1f;
                p.rDir *= 0.5f;
            }
            if (oldFrame > 1.4f && p.frame <= 1.4f)
            {
                p.traj *= 0.1f;
                p.rDir *= 0.5f;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // The last value is frame*0.15, about 0.23 at the start, falling toward 0 with frame.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.1f),
                p.rotation, 1, 1, 1, p.frame * 0.15f);
            base.Draw(p, brite);
        }
    }


    class Ash : BaseParticle
    {
        /// <summary>
        /// frame is normally random in 0.5–1, but 6% of flakes start at 3.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(50, 56);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.5f, 1);
            if(Rand.CoinToss(0.06f))
            {
                p.frame = 3;
            }
            p.rDir = Rand.GetRandomFloat(-9, 9);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            // A random acceleration is added every step. The clamps cap only one side each: X
            // speed is held at 200 or less, and Y speed at -200 or more.
            p.traj += Rand.GetRandomVec2(-900, 1000, -1000, 900) * frameTime;
            if (p.traj.X > 200)
                p.traj.X = 200;
            if (p.traj.Y < -200)
                p.traj.Y = -200;
            // This method lowers frame only while it is below 1; for a frame of 3 it subtracts
            // nothing here.
            if (p.frame < 1)
            {
                p.frame -= frameTime;
            }
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            float fade = 1;
            // frameWexel is the fractional part of frame, and fade is a triangle over it: 0.25
            // gives 0.5, 0.5 gives 1, and 0.75 gives 0.5. A frame of exactly 3 has fraction 0, so
            // it is drawn with zero width.
            float frameWexel = (p.frame - (int)p.frame);
            if (frameWexel < 0.5f)
                fade = frameWexel * 2;
            else
                fade = (1 - frameWexel) * 2;

            // The last value is frame*6 capped at 0.5, so it holds at 0.5 until frame falls below
            // about 0.083. No base.Draw call is made.
            float frame = p.frame * 6;
            if(frame > 0.5f)
                frame = 0.5f;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags,
                new Vector2(fade, 1) * ScrollManager.cannedDepth[0] * p.size,
                p.rotation, 1, 1, 1, frame);
        }
    }
}
