/*
 * Builds, for one character, a set of axis-aligned squares around each visible sprite part of its
 * current animation frame. It then uses them for a debug overlay, death and elemental particle
 * bursts, a center point and a horizontal hit offset. The parameterless Update picks the current
 * keyframe's frame, and also the next one when the keyframe lerps, then hands them to the
 * five-argument Update. That overload fills rect[0..total) and averages the square centers into
 * giantTarget. Most effect methods rebuild the squares themselves first, while Draw,
 * DrawDyingBossSprites, GetCenter and CheckCol read whatever the last rebuild left. GetHeight
 * separately measures frame 0 to find how far the character reaches above its location.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SheetEdit.TextureSheet;

using xCharEdit.Character;

using ProjectTower.audio;
using ProjectTower.character.def;
using ProjectTower.map;
using ProjectTower.texturesheet;
using ProjectTower.particles;

using MonsterEdit.monsters;

using MapEdit;

namespace ProjectTower.character {
    public class CharRects
    {
        /// <summary>
        /// Character whose monster definition, animation state, location, facing and texture drive
        /// every rebuild; CheckCol's parameter of the same name shadows it.
        /// </summary>
        private Character c;
        /// <summary>
        /// Fixed 32-slot buffer reused by every rebuild; only the first total entries are current,
        /// later slots keep stale values. Update writes rect[total] with no bounds check, so a
        /// frame must yield at most 32 kept parts.
        /// </summary>
        public Rectangle[] rect;
        /// <summary>
        /// Number of valid entries in rect; reset to zero by both Update and GetHeight, so after
        /// GetHeight alone Draw and the effect loops see no rectangles.
        /// </summary>
        public int total;
        /// <summary>
        /// Distance from c.loc up to the highest part top of frame 0, as a positive number; filled
        /// by GetHeight and used by the giant corrosion case in MakeElemental to lift spawn points.
        /// </summary>
        public float height;
        /// <summary>
        /// Offset from c.loc of the point an elemental effect is centered on; this class only reads
        /// it and clamps its X in the giant ice case of MakeElemental.
        /// </summary>
        public Vector2 elementalHitRelative;
        /// <summary>
        /// Mean of the rectangle centers from the last Update, or the zero vector when that Update
        /// kept no parts; GetCenter returns it for giant monsters.
        /// </summary>
        public Vector2 giantTarget;
        /// <summary>
        /// The character is fixed for the life of the instance; the rect buffer is allocated once
        /// here and never resized.
        /// </summary>
        public CharRects(Character c)
        {
            this.c = c;
            this.rect = new Rectangle[32];
        }
        /// <summary>
        /// Measures height from frame 0 of the character definition, not the frame currently
        /// playing. Each part becomes the same square size Update uses, but without rotation,
        /// origin offset or facing, and the lowest top edge relative to c.loc is kept. Example:
        /// part at Y -100, scale 1, source 64x32, part scaling (1,1) gives boxSize (int)(48*1)/2 =
        /// 24 and top -100 - 12 = -112, so height becomes 112.
        /// </summary>
        public void GetHeight()
        {
            // Clearing total discards any squares from the previous Update even though none are
            // rebuilt here.
            this.total = 0;
            MonsterDef mdef = MonsterCatalog.catalog[this.c.monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            float scale = mdef.scale;
            // Starting at zero means parts lying entirely below c.loc never lower the result, so
            // height is never negative.
            float yMin = 0f;
            XTexture xTex = Textures.tex[this.c.draw.texIdx];
            // Always frame 0 of the definition; animation key and frame are ignored.
            Frame f = cDef.frame[0];
            for (int i = 0; i < f.parts; i++)
            {
                Part part = f.GetPart(i);
                // Only part indices from 0 to 255 are looked up as texture cells, matching the
                // filter in Update; negative and larger indices contribute nothing.
                if (part.idx > -1)
                {
                    if (part.idx < 256)
                    {
                        XSprite xSpr = xTex.GetCell(part.idx);

                        // Part offsets are stored unscaled and multiplied by the monster's scale
                        // here; facing is not applied because only the vertical extent matters.
                        Vector2 partLoc = new Vector2(part.location.X * scale, part.location.Y * scale);
                        Vector2 partScale = part.scaling * scale;
                        // Side length is the mean of source width and height times the mean of the
                        // X and Y part scale, truncated to int and then halved with integer
                        // division; e.g. 64x32 at scale (2,1) gives (int)(48*1.5)/2 = 36.
                        int boxSize = (int)((xSpr.srcRect.Width + xSpr.srcRect.Height) / 2f * ((partScale.X + partScale.Y) / 2f)) / 2;
                        // The square is treated as centered on the part location, so its top is
                        // half the side above it.
                        float top = partLoc.Y - (boxSize * 0.5f);
                        if (top < yMin)
                        {
                            yMin = top;
                        }
                    }
                }
            }
            // Negating turns the most negative top into a positive height above the character's
            // location.
            this.height = 0f - yMin;
        }
        /// <summary>
        /// Debug overlay reading the squares as the last Update left them. Each one is a 1x1 texel
        /// of nullTex in opaque red, placed at the screen position of its top-left corner for depth
        /// layer 0 and stretched to its width and height times cannedDepth[0], so it lines up with
        /// the world scroll.
        /// </summary>
        public void Draw()
        {
            for (int i = 0; i < this.total; i++)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(rect[i].X, rect[i].Y), 0), new Rectangle(0, 0, 1, 1), new Color(1f, 0f, 0f, 1f), 0f, default(Vector2), new Vector2(rect[i].Width, rect[i].Height) * ScrollManager.cannedDepth[0], default(SpriteEffects), 1f);
            }
        }
        /// <summary>
        /// Draws the death glow of a boss from the current squares without rebuilding them. It
        /// opens an additive batch, finds the mean center of all squares, then draws two sprites
        /// per square from the particle texture. The Begin and End calls must stay paired around
        /// the loop.
        /// </summary>
        public void DrawDyingBossSprites() 
        {
            SpriteTools.BeginAdditive();
            // Sum of square centers, divided by the count afterward to get the point every streak
            // points away from.
            Vector2 avgDyingCenter = new Vector2();
            for (int i = 0; i < this.total; i++)
            {
                avgDyingCenter += new Vector2(rect[i].Center.X, rect[i].Center.Y);
            }
            avgDyingCenter /= total;
            // Offset so stretching starts from the base size at dyingFrame 1; at dyingFrame 3, f
            // is 2 and the streak's scale factor becomes (0.4, 0.83).
            float f = c.dyingFrame - 1;
            for (int i = 0; i < this.total; i++)
            {
                // The larger side of the square sizes both sprites, so tall and wide parts get
                // equally large glows.
                float size = (rect[i].Width > rect[i].Height ? rect[i].Width : rect[i].Height);
                // Round glow at the square center whose size is 1% of the larger side; its last
                // argument grows with dyingFrame at 0.15 per frame.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(new Vector2(rect[i].Center.X, rect[i].Center.Y), 0), 0,
                    new Vector2(1, 1) * ScrollManager.cannedDepth[0] * size * 0.01f, 0, 1, 1, 1, c.dyingFrame * 0.15f); 
                // Streak drawn with index 164 and rotated by the angle from the mean center to
                // this square plus pi. Its width and length grow with f, and its last argument
                // grows with dyingFrame at 0.5 per frame.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(new Vector2(rect[i].Center.X, rect[i].Center.Y), 0), 
                    164, new Vector2(0.1f + f * 0.15f, 0.03f + f * 0.4f) * ScrollManager.cannedDepth[0] * size * 0.1f, Trig.GetAngle(avgDyingCenter, new Vector2(rect[i].Center.X, rect[i].Center.Y)) + (float)Math.PI, 1, 1, 1, c.dyingFrame * 0.5f);
            }
            SpriteTools.End();
        }
        /// <summary>
        /// Rebuilds the squares for the character's current keyframe, with interpolation when that
        /// keyframe is marked lerp. It resolves frame indices, then delegates to the five-argument
        /// overload. That overload also checks CanLerp per part, so lerping only applies where both
        /// frames allow it.
        /// </summary>
        public void Update()
        {
            MonsterDef mdef = MonsterCatalog.catalog[this.c.monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            float scale = mdef.scale;
            int frameIdx = 0;
            Animation anim = cDef.animation[this.c.anim.anim];
            // An out-of-range key is written back to the character as 0, so this call can change
            // animation state, not just read it.
            if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
            {
                c.anim.key = 0;
            }
            if (anim.keyFrame[c.anim.key].lerp)
            {
                frameIdx = anim.keyFrame[c.anim.key].frameRef;
                // A negative frame reference falls back to frame 0 rather than indexing out of
                // range.
                if (frameIdx < 0)
                {
                    frameIdx = 0;
                }
                // The next keyframe wraps to the first one after the last; with four keyframes,
                // key 3 lerps toward key 0.
                int nextKey = c.anim.key + 1;
                if (nextKey >= anim.keyFrame.Length)
                {
                    nextKey = 0;
                }
                // The next frame reference is passed without clamping; a negative value simply
                // disables lerping, since the overload only lerps when nextIdx is above -1.
                int nextFrameIdx = anim.keyFrame[nextKey].frameRef;
                // Facing is inverted here, so the overload's face 0 mirroring corresponds to
                // c.face being 1.
                this.Update(cDef, 1 - this.c.face, scale, frameIdx, nextFrameIdx);
            }
            else
            {
                frameIdx = anim.keyFrame[c.anim.key].frameRef;
                if (frameIdx < 0)
                {
                    frameIdx = 0;
                }
                // Passing -1 as the next index tells the overload to use the current frame alone.
                this.Update(cDef, 1 - this.c.face, scale, frameIdx, -1);
            }
        }
        /// <summary>
        /// Rebuilds the squares from the current keyframe without interpolation, then draws one
        /// sprite on each square center with alpha-like last argument 0.35.
        /// </summary>
        public void DrawSaltWisps()
        {
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            Animation anim = cDef.animation[c.anim.anim];
            if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
            {
                c.anim.key = 0;
            }
            // Same keyframe clamp as Update, but the frame reference is floored at 0 inline and no
            // lerp target is given.
            this.Update(cDef, 1 - c.face, mdef.scale, Math.Max(0, anim.keyFrame[c.anim.key].frameRef), -1);
            for (int i = 0; i < total; i++)
            {
                // The index argument 41 + total % 9 depends only on how many squares exist, so
                // every wisp in one call shares it; 11 squares give 43. Size is (width + height) /
                // 300 times cannedDepth[0], and rotation follows MapMgr.map.delta so all wisps
                // turn together.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(new Vector2(rect[i].Center.X, rect[i].Center.Y), 0), 
                    (41 + total % 9), new Vector2(1, 1) * ((rect[i].Width + rect[i].Height) / 300f) * ScrollManager.cannedDepth[0], MapMgr.map.delta, 1, 1, 1, 0.35f);
            }
        }
        /// <summary>
        /// Spawns a burst of death particles over every square, styled by the monster definition's
        /// creature value, after rebuilding the squares from the current keyframe. Each spawn point
        /// is the square center plus a random offset of up to 30% of the square's width and height
        /// in each direction. Particle size scales with width plus height, so larger parts yield
        /// larger particles.
        /// </summary>
        public void MakeAshes() 
        {
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            Animation anim = cDef.animation[c.anim.anim];
            if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
            {
                c.anim.key = 0;
            }
            this.Update(cDef, 1 - c.face, mdef.scale, Math.Max(0, anim.keyFrame[c.anim.key].frameRef), -1);
            // Creature values without a case of their own fall to the default branch, which is the
            // same pair of subtractive particles used by the demon's other half.
            switch (mdef.creature)
            {
                case 2: //demon
                    {
                        for (int i = 0; i < total; i++)
                        {
                            int randMe = Rand.GetRandomInt(0, total);
                            randMe = i;
                            // Each square picks one of two looks with even odds: a rising additive
                            // front and back pair, or a slow subtractive front and back pair.
                            if (Rand.CoinToss(0.5f))
                            {
                                // Size is 0.8 to 1.2 times (width + height) / 1000 plus 0.1; a
                                // 40x60 square gives 0.18 to 0.22.
                                ParticleManager.AddBackAdditiveParticle(46, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 80, -200, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.1f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                int p = ParticleManager.AddAdditiveParticle(46, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 80, -200, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.1f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                // The returned index is only used when it is not negative, and it
                                // is applied to particleList[5].
                                if (p > -1)
                                {
                                    ParticleManager.particleList[5].particle[p].aux += 100;
                                }
                            }
                            else
                            {
                                // Subtractive pair with small random drift (plus or minus 10 on
                                // each axis) and sizes from (width + height) / 500.
                                ParticleManager.AddSubtractiveParticle(15, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                    -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                ParticleManager.AddBackSubtractiveParticle(15, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                    -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                        }
                    }
                    break;
                case 4: //goo
                    {
                        // Goo squares spawn particles only while the animation's gore value is
                        // below 2; otherwise this case adds nothing.
                        if (c.anim.GetGore() < 2f)
                        {
                            for (int i = 0; i < total; i++)
                            {
                                int randMe = Rand.GetRandomInt(0, total);
                                randMe = i; 
                                ParticleManager.AddSubtractiveParticle(90, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -100, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 300f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                // The refract companion is much smaller than the subtractive one,
                                // since (width + height) / 1800 against / 300 makes it one sixth
                                // the size.
                                ParticleManager.AddBackRefractParticle(63, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                   Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -100, 10),
                                   Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1800f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                        }
                    }
                    break;
                case 5: //metal
                    {
                        for (int i = 0; i < total; i++)
                        {
                            int randMe = Rand.GetRandomInt(0, total);
                            randMe = i;
                            // Each metal square gets three particles; the third has its velocity
                            // taken from a range of -1 to 1 in X and -1 to 0 in Y, multiplied by
                            // 500, so it moves faster and never downward.
                            ParticleManager.AddAdditiveParticle(91, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -100, 10),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            ParticleManager.AddBackAdditiveParticle(91, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                               Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -100, 10),
                               Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            ParticleManager.AddBackAdditiveParticle(120, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                              Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-1, 1, -1, 0) * 500,
                              Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                        }
                    }
                    break;
                case 6: //skinless
                    {
                        for (int i = 0; i < total; i++)
                        {
                            int randMe = Rand.GetRandomInt(0, total);
                            randMe = i;
                            // Skinless sizes use a 1.2 to 1.8 multiplier, larger than the other
                            // cases; the back particle's vertical velocity may reach 100 while the
                            // front one stays within 10.
                            ParticleManager.AddNormalParticle(7, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 10),
                                Rand.GetRandomFloat(1.2f, 1.8f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            ParticleManager.AddBackNormalParticle(7, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                              Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 100),
                              Rand.GetRandomFloat(1.2f, 1.8f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                        }
                    }
                    break;
                default:
                    {
                        for (int i = 0; i < total; i++)
                        {
                            int randMe = Rand.GetRandomInt(0, total);
                            randMe = i; 
                            ParticleManager.AddSubtractiveParticle(15, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 10),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            ParticleManager.AddBackSubtractiveParticle(15, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 10),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 500f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Spawns one frame's worth of elemental particles over each square for the given element
        /// value, after rebuilding from the current keyframe without lerp. Values with no case
        /// spawn nothing. The ice case also limits particles to a zone around an impact point on
        /// giant monsters, and consumes the character's needsFlare flag.
        /// </summary>
        public void MakeElemental(int elem)
        {
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            Animation anim = cDef.animation[c.anim.anim];
            // Unlike the other methods, the clamped key lives in a local, so c.anim.key itself is
            // left untouched.
            int key = c.anim.key;
            if (key < 0 || key >= anim.keyFrame.Length)
            {
                key = 0;
            }
            this.Update(cDef, 1 - c.face, mdef.scale, Math.Max(0, anim.keyFrame[key].frameRef), -1);
            // Counts ice particles accepted inside the impact zone across all squares; it stops
            // further attempts once it reaches total.
            int goodCount = 0;
            for (int i = 0; i < total; i++)
            {
                int randMe = Rand.GetRandomInt(0, total);
                randMe = i;
                switch (elem)
                {
                    case 9: 
                        {
                            // Both element 9 particles are independent 20% rolls, so a square gets
                            // none, one or two of them.
                            if (Rand.CoinToss(0.2f))
                            {
                                ParticleManager.AddBackAdditiveParticle(14, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-50, 50, -100, -10), 
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 200f + 0.05f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                            if (Rand.CoinToss(0.2f))
                            {
                                ParticleManager.AddAdditiveParticle(14, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + 
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f,
                                    Rand.GetRandomVec2(-50, 50, -100, -10), Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 300f + 0.05f, 
                                    Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                        }
                        break;
                    case 26: //ghost
                        {

                            ParticleManager.AddSubtractiveParticle(146, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + 
                                Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f,
                                Rand.GetRandomVec2(-10, 10, -200, -10), (Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 0.5f,
                                Rand.GetRandomFloat(0, (float)Math.PI * 2));
                        }
                        break;
                    case 25: //lightning
                        {
                            ParticleManager.AddAdditiveParticle(23, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, 
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -200, -10),
                                (Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 3f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                        }
                        break;
                    case 17: //holy light
                        {
                            // Holy light uses one additive particle when the character's equipment
                            // is active; otherwise it spawns a subtractive front particle and an
                            // additive back particle.
                            if (c.equipment.active)
                            {
                                ParticleManager.AddAdditiveParticle(114, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -200, -10),
                                (Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 3f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                            else
                            {
                                ParticleManager.AddSubtractiveParticle(14, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -200, -10),
                                (Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 3f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                ParticleManager.AddBackAdditiveParticle(23, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -300, 0),
                                (Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 3f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }
                        }
                        break;
                    case 27: //fire
                        {
                            ParticleManager.AddAdditiveParticle(41, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, 
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 0),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f, Rand.GetRandomFloat(0, (float)Math.PI * 2), 2);
                        }
                        break;
                    case 4: //corrosion
                        {
                            if (mdef.giant)
                            {
                                // For giants, the spawn point is the midpoint between a point
                                // height above c.loc and the jittered square point. Particles are
                                // pulled toward the character's upper center, and size gets 0.1
                                // added before the final halving.
                                ParticleManager.AddSubtractiveParticle(45, (new Vector2(c.loc.X, c.loc.Y - this.height) +
                               new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                               -rect[randMe].Height, rect[randMe].Height) * 0.3f) * 0.5f, Rand.GetRandomVec2(-10, 10, -200, -10),
                               (0.1f +Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f) * 0.5f, Rand.GetRandomFloat(0, (float)Math.PI * 2));

                            }
                            else
                            {
                                ParticleManager.AddSubtractiveParticle(45, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) +
                               Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -200, -10),
                               Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                            }


                        }
                        break;
                    case 2: //demon
                        {
                            ParticleManager.AddAdditiveParticle(41, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 0), Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f,
                                Rand.GetRandomFloat(0, (float)Math.PI * 2), 2);
                            ParticleManager.AddBackAdditiveParticle(41, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 10, -10, 0), Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.05f,
                                Rand.GetRandomFloat(0, (float)Math.PI * 2), 2);
                        }
                        break;
                    case 1: //ice
                        {
                            if (mdef.giant)
                            {
                                
                                // Clamps the impact offset horizontally to half the box width on
                                // each side of c.loc; the vertical offset is left as is.
                                if (elementalHitRelative.X > mdef.boxWidth / 2f)
                                {
                                    elementalHitRelative.X = mdef.boxWidth / 2f;
                                }
                                if (elementalHitRelative.X < mdef.boxWidth / -2f)
                                {
                                    elementalHitRelative.X = mdef.boxWidth / -2f;
                                }
                                // Up to six attempts per square, each testing a front and a back
                                // candidate point; attempts stop contributing once goodCount
                                // reaches total.
                                for (int goodTimes = 0; goodTimes < 6; goodTimes++)
                                {
                                    if (goodCount < total)
                                    {
                                    Vector2 here = new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + 
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f;
                                    Vector2 diff = here - c.loc - elementalHitRelative;
                                    // Squared radius of the impact zone, (boxWidth/4)^2 +
                                    // (boxHeight/4)^2; a 200x120 box gives 2500 + 900 = 3400, a
                                    // radius of about 58.3.
                                    float megaDistance = mdef.boxWidth / 4f * mdef.boxWidth / 4f + 
                                        mdef.boxHeight / 4f * mdef.boxHeight / 4f;
                                    // Candidates farther than that radius from c.loc +
                                    // elementalHitRelative are dropped without spawning.
                                    if (diff.X * diff.X + diff.Y * diff.Y < megaDistance)
                                    {
                                        int p = ParticleManager.AddAdditiveParticle(46, here, Rand.GetRandomVec2(-10, 80, -200, 10), 
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.1f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                        if (p > -1)
                                        {
                                            // With needsFlare set the accepted particle's aux
                                            // rises by 200 instead of 100.
                                            if (c.buffs.needsFlare)
                                            {
                                                ParticleManager.particleList[5].particle[p].aux += 200;
                                            }
                                            else
                                            {
                                                ParticleManager.particleList[5].particle[p].aux += 100;
                                            }
                                        }
                                        // Only accepted front particles advance the count; back
                                        // candidates are tested but never counted.
                                        goodCount++;
                                    }
                                    here = new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + 
                                    Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width, -rect[randMe].Height, rect[randMe].Height) * 0.3f;
                                    diff = here - c.loc - elementalHitRelative;
                                    if (diff.X * diff.X + diff.Y * diff.Y < megaDistance)
                                    {
                                        int p = ParticleManager.AddBackAdditiveParticle(46, here, Rand.GetRandomVec2(-10, 80, -200, 10),
                                    Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.1f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                        if (p > -1)
                                        {
                                            if (c.buffs.needsFlare)
                                            {
                                                // Back particles index particleList[2] and only get
                                                // an aux boost while needsFlare is set.
                                                ParticleManager.particleList[2].particle[p].aux += 200;
                                            }
                                        }
                                    }
                                    }

                                }
                            }
                            else
                            {
                                // Outside giants every square spawns both particles
                                // unconditionally. The front one is smaller, using / 1200 + 0.01
                                // against the back one's / 1000 + 0.1.
                                int p = ParticleManager.AddAdditiveParticle(46, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 80, -200, 10),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1200f + 0.01f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                if (p > -1)
                                {
                                    if (c.buffs.needsFlare)
                                    {
                                        ParticleManager.particleList[5].particle[p].aux += 200;
                                    }
                                    else
                                    {
                                        ParticleManager.particleList[5].particle[p].aux += 100;
                                    }
                                }
                                p = ParticleManager.AddBackAdditiveParticle(46, new Vector2(rect[randMe].Center.X, rect[randMe].Center.Y) + Rand.GetRandomVec2(-rect[randMe].Width, rect[randMe].Width,
                                -rect[randMe].Height, rect[randMe].Height) * 0.3f, Rand.GetRandomVec2(-10, 80, -200, 10),
                                Rand.GetRandomFloat(0.8f, 1.2f) * (rect[randMe].Width + rect[randMe].Height) / 1000f + 0.1f, Rand.GetRandomFloat(0, (float)Math.PI * 2));
                                if (p > -1)
                                {
                                    if (c.buffs.needsFlare)
                                    {
                                        ParticleManager.particleList[2].particle[p].aux += 200;
                                    }
                                }
                            }
                            // The flag is cleared at the end of the first square's pass. Only that
                            // square's particles get the 200 boost; later squares get 100 on the
                            // front particle and nothing on the back. On a giant, if none of the
                            // first square's candidates land in the zone, no particle gets the
                            // boost.
                            if (c.buffs.needsFlare)
                            {
                                c.buffs.needsFlare = false;
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Plays only sounds, with no particles or square rebuild. A boss plays one sound at half
        /// its box height above c.loc and returns, so the creature sound is skipped for bosses.
        /// </summary>
        public void MakeSaltBomb()
        {
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            if (c.boss)
            {
                Sound.Play3DSound("bosslight", c.loc + new Vector2(0, -mdef.boxHeight * 0.5f), 0);
                return;
            }
            // Creature values other than 4, 5 and 2 all take the default sound.
            switch (mdef.creature)
            {
                case 4: //goo
                    {
                        Sound.Play3DSound("goo", c.loc, 0);
                    }
                    break;
                case 5://metal
                    {
                        Sound.Play3DSound("metalfire", c.loc, 0);
                    }
                    break;
                case 2: //fire
                    {
                        Sound.Play3DSound("flametrap", c.loc, 0);
                        // Creature value 2 plays two sounds at once at the same point.
                        Sound.Play3DSound("flame", c.loc, 0);
                    }
                    break;
                default: //bones
                    {
                        Sound.Play3DSound("skinless", c.loc, 0);
                    }
                    break;
            }
        }
        /// <summary>
        /// Scatters particles outward from the middle of the character's overall bounds, after
        /// rebuilding the squares from the current keyframe. Nothing happens when the collision
        /// layer at c.loc is 7, and in that case the boss sound is skipped too.
        /// </summary>
        public void MakeRealSaltBomb()
        {
           
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            if (CharCols.GetLayer(c.loc) == 7)
            {
                return;
            }
            if (c.boss)
            {
                // Unlike MakeSaltBomb the boss sound does not return, so bosses also get the
                // particle burst.
                Sound.Play3DSound("bossdie", c.loc + new Vector2(0, -mdef.boxHeight * 0.5f), 0);
            }
            CharDef cDef = CharDefMgr.charDefList[mdef.defIdx];
            Animation anim = cDef.animation[c.anim.anim];
            if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
            {
                c.anim.key = 0;
            }
            this.Update(cDef, 1 - c.face, mdef.scale, Math.Max(0, anim.keyFrame[c.anim.key].frameRef), -1);
            // The bounds start at c.loc, so the box always contains the character's location even
            // when every square lies above it.
            int minLeft = (int)c.loc.X;
            int maxRight = (int)c.loc.X;
            int minTop = (int)c.loc.Y;
            int maxBot = (int)c.loc.Y;
            for (int i = 0; i < total; i++)
            {
                if (rect[i].Left < minLeft)
                {
                    minLeft = rect[i].Left;
                }
                if (rect[i].Right > maxRight)
                {
                    maxRight = rect[i].Right;
                }
                if (rect[i].Top < minTop)
                {
                    minTop = rect[i].Top;
                }
                if (rect[i].Bottom > maxBot)
                {
                    maxBot = rect[i].Bottom;
                }
            }
            // Center of the combined bounding box, not the mean of square centers; velocities
            // point away from it.
            Vector2 avg = new Vector2((minLeft + maxRight) / 2f, (minTop + maxBot) / 2f);
            for (int i = 0; i < total; i++)
            {
                // Six particles per square: the first four additive in front, the last two
                // subtractive behind.
                for (int j = 0; j < 6; j++)
                {
                    Vector2 here = new Vector2(rect[i].Center.X, rect[i].Center.Y);
                    // Jitter covers the whole square here, half its width and height each way, not
                    // the 30% used by the other effects.
                    here += Rand.GetRandomVec2(rect[i].Width / -2f, rect[i].Width / 2f, rect[i].Height / -2f, rect[i].Height / 2f);
                    if (j < 4)
                    {
                        // Velocity is the offset from the center times 20 with X boosted by 1.25;
                        // an offset of (10, -4) gives (250, -80). Size is (width + height) / 80,
                        // so a 40x40 square gives 1.0.
                        ParticleManager.AddAdditiveParticle(14, here, (here - avg) * 20 * new Vector2(1.25f, 1f), (rect[i].Width + rect[i].Height) / 80f, 0);
                    }
                    else
                    {
                        // Back particles move with factor 15 instead of 20, so they trail slightly
                        // behind the front ones.
                        ParticleManager.AddBackSubtractiveParticle(14, here, (here - avg) * 15 * new Vector2(1.25f, 1f), (rect[i].Width + rect[i].Height) / 80f, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Fills rect and giantTarget for one frame, or for a blend toward nextIdx when that is not
        /// negative. Each kept part becomes a square centered on its sprite's middle after scale,
        /// facing, rotation and origin are applied. Face 0 mirrors horizontally about c.loc.
        /// Squares are clipped so none extends below the character's feet.
        /// </summary>
        public void Update(CharDef cDef, int face, float scale, int frameIdx, int nextIdx)
        {
            this.total = 0;
            // Both outputs are reset first, so a frame with no kept parts leaves total 0 and
            // giantTarget at the zero vector.
            this.giantTarget.X = this.giantTarget.Y = 0;
            XTexture xTex = Textures.tex[this.c.draw.texIdx];
            Frame f = cDef.frame[frameIdx];
            Vector2 bodyLoc = this.c.loc;
            for (int i = 0; i < f.parts; i++)
            {
                Part part = f.GetPart(i);
                if (part.idx > -1)
                {
                    if (part.idx < 256)
                    {
                        XSprite xSpr = xTex.GetCell(part.idx);
                        // Cells whose flags match the four listed cases are skipped entirely;
                        // every other value goes on to the filter below.
                        switch (xSpr.flags)
                        {
                            case 7: //flare
                                continue;
                            case 12: //supermoon
                                continue;
                            case 15: //rangebox
                                continue;
                            case 24: //magic orb
                                continue;
                            default:
                                {
                                    bool go = true;
                                    // For monsters with ai 18 parts are dropped by default. Only
                                    // cells with flags 43 are kept, and only while hp is below
                                    // half of max. Once dyingFrame is positive every part is kept
                                    // again.
                                    if (MonsterCatalog.catalog[c.monsterIdx].ai == 18) //the slave
                                    {
                                        go = false;
                                        if (xSpr.flags == 43 && c.hp < c.stats.GetMaxHP() / 2f)
                                        {
                                            go = true;
                                        }
                                        if (c.dyingFrame > 0)
                                        {
                                            go = true;
                                        }
                                    }
                                    if (go)
                                    {
                                        float rotation = part.rotation;
                                        Vector2 location = new Vector2(part.location.X * scale, part.location.Y * scale) + bodyLoc;
                                        Vector2 partScale = part.scaling * scale;
                                        // Mirroring negates rotation and reflects the X offset:
                                        // bodyLoc.X + x*scale - 2x*scale leaves bodyLoc.X -
                                        // x*scale.
                                        if (face == 0)
                                        {
                                            rotation = -rotation;
                                            location.X -= part.location.X * scale * 2;
                                        }
                                            bool hflip = false;
                                        // Horizontal flip is set when face and part.flip are
                                        // equal; it later mirrors the origin-to-middle offset.
                                        if((face == 0 && part.flip == 0) || (face == 1 && part.flip == 1))
                                        {
                                            hflip = true;
                                        }
                                        if (nextIdx > -1)
                                        {
                                            Frame f2 = cDef.frame[nextIdx];
                                            // Lerping is decided per part index, so some parts of
                                            // a frame may blend while others stay on the current
                                            // frame.
                                            if (Frame.CanLerp(f, f2, i))
                                            {
                                                Part part2 = f2.GetPart(i);
                                                Animation anim = cDef.animation[this.c.anim.anim];
                                                if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
                                                {
                                                    c.anim.key = 0;
                                                }
                                                KeyFrame kFrame = anim.keyFrame[c.anim.key];
                                                // Blend weight is the elapsed frame count over the
                                                // keyframe's duration; 6 of 12 gives 0.5.
                                                float lerp = c.anim.frame / kFrame.duration;
                                                Vector2 startLoc = part.location;
                                                Vector2 endLoc = part2.location;
                                                float startRotation = part.rotation;
                                                float endRotation = part2.rotation;
                                                if (face == 0)
                                                {
                                                    startRotation = -startRotation;
                                                    endRotation = -endRotation;
                                                    // Mirrored X is built in unscaled space (x - 2x =
                                                    // -x) and scaled afterward, matching the non-lerp
                                                    // path.
                                                    startLoc.X -= part.location.X * 2;
                                                    endLoc.X -= part2.location.X * 2;
                                                }
                                                location = Frame.LerpLoc(startLoc, endLoc, lerp) * scale + bodyLoc;
                                                rotation = Frame.LerpRotation(startRotation, endRotation, lerp);
                                                // Part scaling is blended from the unmirrored
                                                // values, since facing does not affect scale.
                                                partScale = Frame.LerpScale(part.scaling, part2.scaling, lerp) * scale;
                                            }
                                        }
                                        Vector2 halfSize = new Vector2(xSpr.srcRect.Width, xSpr.srcRect.Height) / 2;
                                        Vector2 oVec = xSpr.origin;
                                        oVec.X -= xSpr.srcRect.X;
                                        oVec.Y -= xSpr.srcRect.Y;
                                        // Offset in source pixels from the sprite's origin to its
                                        // middle. Source (0,0,64,32) with origin (16,16) gives
                                        // half size (32,16) minus (16,16), that is (16,0).
                                        Vector2 center = halfSize - oVec;
                                        center *= partScale;
                                        // After part scaling the offset is halved again; the
                                        // example at scale 1 becomes (8,0).
                                        center *= 0.5f;
                                        if (hflip)
                                        {
                                            center.X = -center.X;
                                        } 
                                        // Rotates the offset by the part's rotation: X runs along
                                        // the rotated axis and Y along it plus a quarter turn. At
                                        // rotation 0 the example center sits 8 units right of
                                        // location.
                                        Vector2 between = location + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * center.X + new Vector2((float)Math.Cos(rotation + (float)Math.PI / 2), (float)Math.Sin(rotation + (float)Math.PI / 2)) * center.Y;
                                        // Same side formula as GetHeight; a 64x32 cell at scale 1
                                        // gives (int)(48*1)/2 = 24.
                                        int newSize = (int)((xSpr.srcRect.Width + xSpr.srcRect.Height) / 2f * ((partScale.X + partScale.Y) / 2f)) / 2;
                                        // Square of side newSize centered on the rotated middle
                                        // point; with side 24 its corner sits 12 left and 12 up of
                                        // that point.
                                        this.rect[this.total] = new Rectangle((int)between.X - newSize / 2, (int)between.Y - newSize / 2, newSize, newSize);
                                        // Height is cut so the bottom edge sits at the character's
                                        // Y; a bottom at 520 with c.loc.Y 500 loses 20.
                                        if (this.rect[total].Bottom > (int)c.loc.Y)
                                        {
                                            this.rect[total].Height -= (this.rect[total].Bottom - (int)c.loc.Y);
                                        }
                                        // Centers are summed after clipping, so clipped parts pull
                                        // the average upward.
                                        this.giantTarget += new Vector2(rect[this.total].Center.X, rect[this.total].Center.Y);
                                        this.total++;
                                        
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // The guard keeps the zero vector instead of dividing when no parts were kept.
            if (this.total > 0)
            {
                giantTarget /= this.total;
            }
        }
        /// <summary>
        /// Giants use the mean of their part squares from the last Update. Other monsters use a
        /// point half the definition's box height above c.loc, which does not depend on the
        /// squares.
        /// </summary>
        internal Vector2 GetCenter()
        {
            MonsterDef mdef = MonsterCatalog.catalog[c.monsterIdx];
            if (mdef.giant)
            {
                return giantTarget;
            }
            return this.c.loc + new Vector2(0, mdef.boxHeight * -0.5f);
        }
        /// <summary>
        /// Reports where another character stands across this one's squares. It returns 0 when that
        /// character is not inside any square's horizontal range within a vertical band. Otherwise
        /// it returns its position across the combined horizontal span, from -1 at the left edge to
        /// 1 at the right. The c parameter here is the other character, not the field.
        /// </summary>
        internal float CheckCol(Character c)
        {
            bool doesCollide = false;
            int minLeft = -1;
            int maxRight = -1;
            for (int i = 0; i < this.total; i++)
            {
                // -1 marks the extreme as not yet set, so the first square seeds both values.
                if (minLeft == -1 || rect[i].Left < minLeft)
                {
                    minLeft = rect[i].Left;
                }
                if (maxRight == -1 || rect[i].Right > maxRight)
                {
                    maxRight = rect[i].Right;
                }
                // Both horizontal bounds are strict, and the vertical band extends 10 above the
                // square top and 100 below its bottom.
                if (c.loc.X > rect[i].Left && c.loc.X < rect[i].Right && c.loc.Y > rect[i].Top - 10 && c.loc.Y < rect[i].Bottom + 100)
                {
                    doesCollide = true;
                }
            }
            if (doesCollide && c.loc.X > minLeft && c.loc.X < maxRight)
            {
                // Offset from the span center divided by half the span; with minLeft 100, maxRight
                // 300 and X 250 the result is (250 - 200) / 200 * 2 = 0.5.
                return ((c.loc.X - (maxRight + minLeft) / 2f) / (maxRight - minLeft) * 2);
            }
            return 0f;
        }


    }
}
