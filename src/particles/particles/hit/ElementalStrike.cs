/*
 * Short-lived hit flash whose look is chosen by the flags value. Init randomizes lifetime,
 * rotation, sprite number (aux) and size for flags 3, 1, 2 and 6. Update drifts the particle along
 * traj and ends it once frame runs out, and Draw layers sprites from the shared sprite sheet
 * according to the same flags. frame is both the remaining lifetime in seconds and the input to
 * every fade and scale in Draw, so a flag's starting value in Init and its formulas in Draw have
 * to be changed together. Flags with no case get no randomized fields and draw nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using ProjectTower.hud;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class ElementalStrike : BaseParticle
    {
        #region init

        /// <summary>
        /// loc, rotation, flags and traj are copied first so the per-flag cases below can overwrite
        /// rotation. size is only set inside the cases, so a flag with no case keeps whatever size
        /// the particle already held.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            // Each handled flag restarts frame at 0.2 s, or 0.3 s for flag 6, and picks a random
            // full-circle rotation. aux keeps a random sprite number that Draw reads back.
            switch (flags)
            {
                case 3:
                    p.frame = 0.2f;
                    p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
                    p.aux = Rand.GetRandomInt(41, 50);
                    p.size = Rand.GetRandomFloat(0.125f, 0.35f);
                    // rDir is not used for spin in Update. Draw passes it straight into the second
                    // sprite draw of case 3.
                    p.rDir = Rand.GetRandomFloat(0.35f, 0.9f);
                    break;
                case 1:
                    p.frame = 0.2f;
                    p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
                    p.aux = Rand.GetRandomInt(5, 9);
                    p.size = Rand.GetRandomFloat(0.08f, 0.20f);
                    break;
                case 2:
                    p.frame = 0.2f;
                    p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
                    p.aux = Rand.GetRandomInt(65, 67);
                    p.size = Rand.GetRandomFloat(0.125f, 0.35f);
                    break;
                case 6:
                    p.frame = 0.3f;
                    p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
                    // Flag 6 shares flag 2's aux range, but Draw uses aux here to pick a 64×64
                    // cell from Text.texture instead of a sprite number.
                    p.aux = Rand.GetRandomInt(65, 67);
                    p.size = Rand.GetRandomFloat(0.125f, 0.35f);
                    break;
            }
            p.owner = owner;
            // base.Init receives the caller's original size and rotation arguments, not the
            // randomized values stored above.
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);

            // frame counts down in seconds and loc moves linearly by traj with no drag. The
            // particle is removed on the first update that takes frame to zero or below.
            p.frame -= frameTime;

            p.loc += p.traj * frameTime;

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            // brite2 is the fraction of a 0.2 s life already spent: 0 at frame 0.2, 0.5 at frame
            // 0.1 and 1 at frame 0. Over that span scaleFactor2 grows from 1 to 3 and scaleFactor
            // shrinks from 1 to 0, so case 3 stretches sideways while flattening.
            float brite2 = (0.2f - p.frame) / 0.2f;
            float scaleFactor2 = 1 + brite2 * 2;
            float scaleFactor = 1 - brite2;
            switch (p.flags)
            {
                default:
                    break;
                // Two stacked sprites are drawn. The first uses (aux - 41 + 1) % 9 + 41, the next
                // sprite in a 41–49 cycle: aux 41 gives 42, aux 49 wraps to 41 and aux 50 gives
                // 42. The second uses aux itself at double width. Both end with p.frame * 10,
                // which reaches 0 as the life runs out.
                case 3:
                    //distorting ball extras!
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        (p.aux - 41 + 1) % 9 + 41,
                        new Vector2(scaleFactor2, 0.5f + scaleFactor * 0.5f) * ScrollManager.cannedDepth[0] * p.size,
                        p.rotation,
                        0,
                        0,
                        0,
                        p.frame * 10f
                        );
                    //blue as FUCK extras!
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc, 0),
                        (p.aux),
                        new Vector2(scaleFactor2 * 2, scaleFactor) * ScrollManager.cannedDepth[0] * p.size,
                        p.rotation,
                        p.rDir,
                        0.9f,
                        0.2f,
                        p.frame * 10f
                        );
                    break;
                case 1:
                    // Draws two concentric copies of sprite 0, the feather at four times the size
                    // of the hard center. Their trailing arguments are multiples of frame and so
                    // shrink toward zero over the life.
                    if (p.aux < 100)
                    {
                        //center feather
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            (0),
                            new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 4,
                            0,
                            1,
                            p.frame * 4,
                            p.frame * 2,
                            p.frame * 3
                            );
                        //hard center
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            (0),
                            new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 1,
                            0,
                            1,
                            p.frame * 4,
                            p.frame * 2,
                            p.frame * 3
                            );
                    }
                    else if (p.frame > 0.2f)
                    {
                        break;
                    }
                    else
                    {
                        //shaft
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            (p.aux % 100),
                            new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.75f,
                            p.rotation,
                            1,
                            p.frame * 5,
                            p.frame * 5,
                            p.frame * 15
                            );
                        //ball
                        float extraFrame = 0;
                        if (p.frame > 0.15f)
                        {
                            extraFrame = p.frame - 0.15f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc + new Vector2(0, (0.2f - p.frame) * -100), 0),
                            (0),
                            new Vector2(1, 1 + (0.2f - p.frame) * 6) * ScrollManager.cannedDepth[0] * p.size * 1.5f,
                            0,
                            1,
                            extraFrame * 20,
                            extraFrame * 20,
                            p.frame * 5
                            );
                    }
                    break;
                // Flag 2 offsets each star by a fresh random amount of up to 20 units on each axis
                // on every draw, so the star shakes from frame to frame. The emphasis star is a 3
                // × 0.1 streak of the same sprite.
                case 2:
                    //star
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(20, 20), 0),
                        (0),
                        new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 4,
                        0,
                        p.frame * 2,
                        p.frame * 2,
                        1,
                        p.frame * 3
                        );
                    //emphasis star
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(20, 20), 0),
                        (0),
                        new Vector2(3, 0.1f) * ScrollManager.cannedDepth[0] * p.size * 4,
                        0,
                        p.frame * 2,
                        p.frame * 2,
                        1,
                        p.frame * 3
                        );

                    //random x shape
                    if (Rand.CoinToss(0.5f))
                    {
                        // The X shape re-rolls its mirroring, its sprite from the 65–67 range and
                        // its height on every draw. It therefore flickers rather than keeping the
                        // aux chosen in Init.
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            Rand.GetRandomInt(65, 67),
                            new Vector2(1, Rand.GetRandomFloat(0, 1)) * ScrollManager.cannedDepth[0] * p.size,
                            p.rotation,
                            p.frame * 10f,
                            p.frame * 10f,
                            1,
                            p.frame * 5
                            );
                    }
                    else
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            Rand.GetRandomInt(65, 67),
                            new Vector2(1, Rand.GetRandomFloat(0, 1)) * ScrollManager.cannedDepth[0] * p.size,
                            p.rotation,
                            p.frame * 10f,
                            p.frame * 10f,
                            1,
                            p.frame * 5
                            );
                    }
                    break;
                case 6:
                    // Flag 6 draws only while Text.texture is non-null. Because Init starts frame
                    // at 0.3, the frame limit holds for the whole life.
                    if (Text.texture != null && p.frame <= 0.3f)
                    {
                        //special "center appear" animation for these guys, like tattoos, or word projection/replication (i.e. same effect in multiple places)
                        float extraFrame = p.frame * 5;
                        // extraScale is positive only during the first 0.05 s: frame 0.3 gives 0.5
                        // and frame 0.25 gives 0. This confines the spark flashes below to that
                        // opening moment.
                        float extraScale = (p.frame - 0.25f) * 10;//above font snapping animation

                        // aux picks a 64×64 cell in a grid 8 cells wide whose origin is pixel
                        // (512, 832). aux 65 gives column 1, row 8, which is x 576, y 1344; aux 67
                        // gives x 704, y 1344.
                        Rectangle text = new Rectangle(
                            512 + p.aux % 8 * 64,
                            832 + p.aux / 8 * 64,
                            64,
                            64
                            );
                        // The spark draws ignore p.size. The glyph drawn after them is centered at
                        // (32, 32), the middle of its cell, at 0.4 of the depth scale. Its alpha,
                        // extraFrame (frame × 5, so 1.5 at the start), is clamped by Color to 1
                        // until frame drops below 0.2, and only then fades.
                        if (extraScale > 0)
                        {
                            //spark flash
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc(p.loc, 0),
                                (0),
                                new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 1,
                                0,
                                1,
                                p.frame * 2,
                                1,
                                extraScale
                                );
                            //spark extra flahs
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc(p.loc, 0),
                                (0),
                                new Vector2(0.1f, 2) * ScrollManager.cannedDepth[0] * 1,
                                0,
                                1,
                                p.frame * 2,
                                1,
                                extraScale
                                );
                        }
                        //bolded "dura"
                        SpriteTools.sprite.Draw(
                            Text.texture,
                            ScrollManager.GetScreenLoc(p.loc, 0),
                            text,
                            new Color(1, p.frame * 2 + extraScale * 2, 1, extraFrame),
                            0,
                            new Vector2(32, 32),
                            ScrollManager.cannedDepth[0] * new Vector2(1, 1) * 0.4f,
                            SpriteEffects.None,
                            1);
                    }
                    break;
            }
        }

        #endregion
    }
}
