/*
 * Draws the extra glow, light and rune layers that sit on top of a character's body parts.
 * DrawGlowEffects switches on the flag value of the texture cell for the part being drawn. It ends
 * the open sprite batch, reopens it in additive or subtractive mode and draws layered sprites from
 * the particle sprite sheet. RestartEffect then reopens the batch in the mode the character was
 * using: boss-dying tint, gore, hit tint or plain alpha. DrawLight and DrawBubbleGlows read buff
 * values from the wrapped character and add sprites or glow-manager entries, while DrawPriestRune
 * and the static DrawCandle draw standalone emblems. Animation comes only from MapMgr.map.delta
 * and random jitter, so the only state kept between calls is the character reference from the
 * constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.texturesheet;
using ProjectTower.particles;
using ProjectTower.gamestate;
using ProjectTower.director;
using MapEdit;
using MonsterEdit.monsters;
using xCharEdit;

namespace ProjectTower.character
{
    /// <summary>
    /// Per-character helper; every instance method except DrawPriestRune and DrawCandle reads the
    /// character given to the constructor.
    /// </summary>
    public class CharDrawEffects
    {
        /// <summary>
        /// Character whose hp, stats, buffs, update hit tint and draw texture drive every effect
        /// below.
        /// </summary>
        Character c;
        public CharDrawEffects(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Effect cases call SpriteTools.End first, so a batch must already be open. gore of -1
        /// means no gore fade, and mDef supplies the phase threshold for case 43 and the creature
        /// passed to the gore restart.
        /// </summary>
        public void DrawGlowEffects(float alpha, Vector2 location, float scale, float rotation, int partIdx,
            float gore, MonsterDef mDef, bool flip, bool dyingBossMode)
        {
            // Set to true only by cases that changed the batch's blend mode, so the batch is
            // reopened in the character's mode afterwards.
            bool v = false;
            // The cell flag of this body part chooses the effect, and unlisted flags fall through
            // with no drawing.
            switch (Textures.tex[c.draw.texIdx].GetCell(partIdx).flags)
            {
                case 43: //Vilja Flash
                    // Shows only after the phase threshold is crossed; for example, with max HP
                    // 1000 and phaseThresh 50, hp must be below 500.
                    if (c.hp < c.stats.GetMaxHP() * (mDef.phaseThresh / 100f))
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        // Offset is 60*scale along rotation minus PiOver2, so at rotation 0 it
                        // lands at (0, -60*scale), straight above the part.
                        Vector2 loc01x = location + new Vector2((float)Math.Cos(rotation - MathHelper.PiOver2), (float)Math.Sin(rotation - MathHelper.PiOver2)) * 60 * scale;
                        // Two concentric copies of cell 0, at 0.2 and 1 times scale, are drawn at
                        // full opacity and ignore fadeVal.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 0, new Vector2(1, 1) * scale * 0.2f, 0, 1, 0.5f, 0.5f, 1);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 0, new Vector2(1, 1) * scale * 1f, 0, 1, 0.35f, 0.35f, 1);

                        // The gore value is subtracted from alpha when set; for example, alpha 1
                        // with gore 0.3 gives 0.7.
                        float fadeVal = alpha;
                        if (gore > -1)
                            fadeVal -= gore;

                        // Ten draws cycle through cells 41 to 49, with i = 9 wrapping back to 41.
                        // Even and odd indices spin in opposite directions with map delta.
                        for (int i = 0; i < 10; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 41 + (i % 9),
                                new Vector2(1, 1) * scale,
                                MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.1f, 0.01f, 0.01f, fadeVal);
                        }

                        v = true;
                    }
                    break;
                case 44: //Girro Flash
                    // Only drawn for characters that have a boss parent index.
                    if (c.bossParentIdx > -1)
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        float fadeVal = alpha;
                        if (gore > -1)
                            fadeVal -= gore;

                        // Same upward offset as case 43 but only 15*scale, and here the core
                        // sprites are faded by fadeVal too.
                        Vector2 loc01x = location + new Vector2((float)Math.Cos(rotation - MathHelper.PiOver2), (float)Math.Sin(rotation - MathHelper.PiOver2)) * 15 * scale;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 0, new Vector2(1, 1) * scale * .1f, 0, 1, 0.5f, 0.5f, 1 * fadeVal);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 0, new Vector2(1, 1) * scale * .5f, 0, 1, 0.35f, 0.35f, 1 * fadeVal);

                        for (int i = 0; i < 5; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 41 + (i % 9),
                                new Vector2(1, 1) * scale,
                                MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.1f, 0.01f, 0.01f, fadeVal);
                        }

                        v = true;
                    }
                    break;
                // Draws a subtractive ring pass first, then switches to additive for the bright
                // core, so the ring darkens what is underneath before the glow is laid on.
                case 18: //Laser Cannon
                    {
                        SpriteTools.End();
                        SpriteTools.BeginSubtractive();

                        float fadeVal = alpha;
                        if (gore > -1)
                            fadeVal -= gore;

                        for (int i = 0; i < 10; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 41 + (i % 9),
                                new Vector2(1, 1) * scale,
                                MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.5f, 1f, 1, fadeVal);
                        }

                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        float d = MapMgr.map.delta;
                        float offset = Rand.GetRandomFloat(0, 1);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.1f, 0, 1f, 0.1f, 0.1f, 1);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale, 0, 0.1f, 0.0f, 0.0f, 1);

                        v = true;
                    }
                    break;
                // The batch is already switched to subtractive before the fade test. v is still
                // set, so RestartEffect reopens the normal batch even when nothing was drawn.
                case 39: //Rocket Launcher
                    {
                        SpriteTools.End();
                        SpriteTools.BeginSubtractive();

                        float fadeVal = alpha;
                        if (gore > -1)
                            fadeVal -= gore;

                        if (fadeVal > 0)
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 41 + (i % 9),
                                    new Vector2(1, 1) * scale * 0.5f,
                                    MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 1, 0.3f, 1, fadeVal * 0.3f);
                            }

                            // Reached only when fadeVal is positive; otherwise the batch stays
                            // subtractive until RestartEffect.
                            SpriteTools.End();
                            SpriteTools.BeginAdditive();

                            for (int i = 0; i < 4; i++)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 41 + (i % 9),
                                    new Vector2(1, 1) * scale * 0.65f,
                                    MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 0.75f, 1, 0.75f, fadeVal * 0.3f);
                            }

                            // Eight thin cell-0 streaks (1 by 0.1) rotate at rate delta*(0.3i ±
                            // 1), so each turns at its own speed: i=0 gives -1, i=1 gives 1.3, i=2
                            // gives -0.4 and i=3 gives 1.9.
                            for (int i = 0; i < 8; i++)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0,
                                    new Vector2(1, 0.1f) * scale * 0.65f,
                                    MapMgr.map.delta * (i*0.3f + (i % 2 == 0 ? -1 : 1)), 0.75f, 1, 0.75f, fadeVal * 0.25f);
                            }

                            float d = MapMgr.map.delta;
                            float offset = Rand.GetRandomFloat(0, 1);
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.1f, 0, 0.4f, 1f, 0.4f, fadeVal);
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale, 0, 0f, 0.3f, 0f, fadeVal);

                            // The three glow-manager entries are scaled by cannedDepth[0] as well
                            // as fadeVal, so their size follows the first depth entry.
                            MapMgr.glowMgr.Add(1, location, 0, 0.45f, 0, fadeVal * ScrollManager.cannedDepth[0] * 1.5f, 0);
                            MapMgr.glowMgr.Add(1, location, 0, 0.25f, 0, fadeVal * ScrollManager.cannedDepth[0] * 3f, 0);
                            MapMgr.glowMgr.Add(0, location, 1f, 1f, 1f, fadeVal * ScrollManager.cannedDepth[0] * 5f, 0);
                        }

                        v = true;
                    }
                    break;
                case 40: //Plasma Beam
                    {
                        SpriteTools.End();
                        SpriteTools.BeginSubtractive();

                        float fadeVal = alpha;
                        if (gore > -1)
                            fadeVal -= gore;

                        if (fadeVal > 0)
                        {
                            // cos and sin of rotation+PiOver2 times -16 equal those of
                            // rotation-PiOver2 times 16, giving the same upward direction as cases
                            // 43 and 44 at a distance of 16*scale.
                            Vector2 loc01x = location + new Vector2((float)Math.Cos(rotation + MathHelper.PiOver2), (float)Math.Sin(rotation + MathHelper.PiOver2)) * -16 * scale;

                            // A random back-subtractive particle is emitted from the offset point,
                            // converted by GetRealLoc, moving along the character's traj.
                            if (Rand.CoinToss(0.2f))
                                ParticleManager.AddBackSubtractiveParticle(14, ScrollManager.GetRealLoc(loc01x, 1f), c.traj, Rand.GetRandomFloat(0.4f, 0.5f),
                                    0, -1, c.ID);

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 0, new Vector2(1, 1) * scale * 0.2f, 1, 1, 1, 1, 1);
                            for (int i = 0; i < 4; i++)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(loc01x, 41 + (i % 9),
                                    new Vector2(1, 1) * scale * 0.35f,
                                    MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 1, 1, 1, fadeVal * 0.3f);
                            }
                        }

                        v = true;
                    }
                    break;

                case 16: //Flak Cannon
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        // Unit vector along the part's rotation; (-Y, X) below is its
                        // perpendicular.
                        Vector2 trajNormal = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));

                        // The muzzle point is 6*scale along the axis, mirrored when flipped, plus
                        // -10*scale on the perpendicular. At rotation 0 without flip this is
                        // location + (6, -10)*scale.
                        Vector2 fPos = location + new Vector2(trajNormal.X, trajNormal.Y) * new Vector2(6, 6) * scale * (flip ? -1 : 1)
                            + new Vector2(-trajNormal.Y, trajNormal.X) * new Vector2(-10, -10) * scale;
                        // Adding a random value to delta*4 makes the flicker jitter each frame.
                        float d = MapMgr.map.delta * 4f + Rand.GetRandomFloat(0, 1f);
                        // Each of the three layers uses cos(d + 0, 2 or 4) mapped into 0..1, so
                        // the layers pulse out of step.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.25f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.1f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d + 2) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale, 0, 0.1f, 0f, 0f, (float)Math.Cos(d + 4) * .5f + .5f);
                       
                        v = true;
                    }
                    break;
                // Flags 25 and 26 share this body and differ only in the muzzle offset chosen
                // below.
                case 25:
                case 26: //Sonic Boom Gun
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        // Flag 25 uses (19, -26) and flag 26 uses (19, -46). After halving, the
                        // offsets are (9.5, -13) and (9.5, -23).
                        Vector2 offset2 = (Textures.tex[c.draw.texIdx].GetCell(partIdx).flags == 25) ? new Vector2(19, -26) : new Vector2(19, -46);
                        offset2 = offset2 * 0.5f;
                        Vector2 trajNormal = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));

                        Vector2 fPos = location + new Vector2(trajNormal.X, trajNormal.Y) * new Vector2(offset2.X, offset2.X) * scale * (flip ? -1 : 1)
                            + new Vector2(-trajNormal.Y, trajNormal.X) * new Vector2(offset2.Y, offset2.Y) * scale;
                        float d = MapMgr.map.delta * 4f + Rand.GetRandomFloat(0, 1f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.25f, 0, 0.1f, 0.1f, 1, (float)Math.Cos(d) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.1f, 0, 0.1f, 0.1f, 1f, (float)Math.Cos(d + 2) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale, 0, 0f, 0f, 0.1f, (float)Math.Cos(d + 4) * .5f + .5f);

                        v = true;
                    }
                    break;

                case 10:
                case 11: //Gravity Cannon
                    // Same hp phase test as case 43, but the threshold is read from the monster
                    // catalog entry for c.monsterIdx instead of mDef.
                    if (c.hp < MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].phaseThresh / 100f * c.stats.GetMaxHP())
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        // Flag 10 draws one emitter and flag 11 draws two.
                        int times = Textures.tex[c.draw.texIdx].GetCell(partIdx).flags == 10 ? 1 : 2;
                        for (int i = 0; i < times; i++)
                        {
                            // Both branches give (24, -37), halved to (12, -18.5). The second
                            // emitter then moves 17.5 back on the axis to X = -5.5.
                            Vector2 offset2 = (Textures.tex[c.draw.texIdx].GetCell(partIdx).flags == 10) ? new Vector2(24, -37) : new Vector2(24, -37);
                            offset2 = offset2 * 0.5f;
                            if(i==1)
                                offset2.X -= 35 * 0.5f;
                            Vector2 trajNormal = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));

                            Vector2 fPos = location + new Vector2(trajNormal.X, trajNormal.Y) * new Vector2(offset2.X, offset2.X) * scale * (flip ? -1 : 1)
                                + new Vector2(-trajNormal.Y, trajNormal.X) * new Vector2(offset2.Y, offset2.Y) * scale;
                            float d = MapMgr.map.delta;
                            float offset = Rand.GetRandomFloat(0, 1);
                            // Three cells from 56 to 60, chosen by (j+i)%5, are drawn at sizes
                            // 0.05, 0.06 and 0.07 times scale. Their opacity gets a random amount
                            // from 0 to 1 added each frame.
                            for (int j = 0; j < 3; j++)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 56 + ((j + i) % 5),
                                    new Vector2(1, 1) * scale * (j*0.01f + 0.05f),
                                    MapMgr.map.delta * (j - 0.5f), 1, 1, 1, alpha * 0.2f + Rand.GetRandomFloat(0, 1));
                            }
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.5f, MapMgr.map.delta * -2f, 0, 0, 1, alpha * .3f);
                        }

                        v = true;
                    }
                    break;
                // No phase or fade test here: cells 5 to 8 are always drawn at full opacity. Odd j
                // turns at +2*delta and even j at -2*delta.
                case 22: //Wasserkraft Blaster
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    for (int j = 5; j < 9; j++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, j,
                            new Vector2(1, 1) * scale * 0.5f,
                            ((j % 2) - 0.5f) * MapMgr.map.delta * 4f, 1, 0, 1, 1);
                    }
                    v = true;
                    break;
                // Cells are stretched 10 to 1 horizontally into a beam. Opacity is cos*0.1+0.9, so
                // it only dips between 0.8 and 1.
                case 21: //Biolaser Cannon
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        float d = MapMgr.map.delta * 4f + Rand.GetRandomFloat(0, 1f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.25f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d) * .1f + .9f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(10, 1) * scale * 0.1f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d + 2) * .1f + .9f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(10, 1) * scale, 0, 0.1f, 0f, 0f, (float)Math.Cos(d + 4) * .1f + .9f);

                        v = true;
                    }
                    break;
                // Same three-layer red flicker as case 16, but placed 45*scale along the axis and
                // 5*scale on the perpendicular.
                case 19:
                    {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        Vector2 offset2 = new Vector2(45, 45);
                        Vector2 trajNormal = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));

                        Vector2 fPos = location + new Vector2(trajNormal.X, trajNormal.Y) * new Vector2(offset2.X, offset2.X) * scale * (flip ? -1 : 1)
                            + new Vector2(-trajNormal.Y, trajNormal.X) * new Vector2(5f, 5f) * scale;
                        float d = MapMgr.map.delta * 4f + Rand.GetRandomFloat(0, 1f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.25f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale * 0.1f, 0, 1, 0.1f, 0.1f, (float)Math.Cos(d + 2) * .5f + .5f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0, new Vector2(1, 1) * scale, 0, 0.1f, 0f, 0f, (float)Math.Cos(d + 4) * .5f + .5f);

                        v = true;
                    }
                    break;
                // These flags are listed with no effect; v stays false, so the current batch is
                // left untouched.
                case 12: //Brick Cannon
                    break;
                case 13: //Thunderbolt Cannon
                    break;
                case 14: //Needle Gun
                    break;
                case 15: //Sonic Charger
                    break;
                case 17: //Auto Flower
                    break;
                case 20: //Auto Mom
                    break;
                case 23: //Tesla Collobar
                    break;
                case 24: //Speed Loader
                    break;
                case 41: //Poison Canister
                    break;
                case 42: //Poison Shell
                    break;
            }

            // The boss dying frame is passed only when the character is a boss and dyingBossMode
            // is on; otherwise -1 lets gore or hit tint decide.
            if (v)
                RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1, gore, mDef);
        }

        /// <summary>
        /// Priority order is dying-boss tint, then gore, then an active hit tint, then plain alpha.
        /// Only the alpha fallback calls SpriteTools.End itself.
        /// </summary>
        public void RestartEffect(float bossDyingFrame, float gore, MonsterDef mDef)
        {
            if (bossDyingFrame > -1)
            {
                CharEffects.StartTint(bossDyingFrame);
            }
            else if (gore > -1)
            {
                CharEffects.StartGore(gore, mDef.creature);
            }
            else if (c.update.hitP > 0)
            {
                CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
            }
            else
            {
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
        }

        /// <summary>
        /// Same priority chain but with no fallback branch, so with no dying frame, gore or hit
        /// pulse it leaves the batch as it is.
        /// </summary>
        public void RestartEffectNoEnd(float bossDyingFrame, float gore, MonsterDef mDef)
        {
            if (bossDyingFrame > -1)
            {
                CharEffects.StartTint(bossDyingFrame);
            }
            else if (gore > -1)
            {
                CharEffects.StartGore(gore, mDef.creature);
            }
            else if (c.update.hitP > 0)
            {
                CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
            }
        }

        /// <summary>
        /// Torch lighting applies only to player characters. The separate glow at the end depends
        /// only on mDef and the part index.
        /// </summary>
        public void DrawLight(xCharEdit.Character.Part part, Vector2 location, float scale, MonsterDef mDef)
        {
            if (c.playerIdx > -1)
            {
                // Light strength is the larger of the light and torch buffs, but the light buff
                // value p1 is kept for the overhead glows below.
                if (part.idx == 37 || part.idx == 38) //small torch or green lantern
                {
                    float p1 = c.buffs.GetLight();
                    float l = p1;

                    float t = c.buffs.GetTorch();


                    if (t > l)
                        l = t;

                    Player p = c.GetPlayer();

                    // Without a Player object, the extra-light strength ls is 0 and the size
                    // multiplier ss is 1.
                    float ls = 0, ss = 1;
                    if (p != null)
                    {
                        float ls2 = 0, ls5 = 0, ss2 = 1, ls3 = 0, ls6 = 0, ss3 = 1;
                        int layer = p.camMgr.curLayer;
                        // Camera layer 8 raises the extra light to 0.75 and the size multiplier to
                        // 1.75.
                        if (layer == 8)
                        {
                            ls2 = 0.75f;
                            ls5 = 0.1f;
                            ss2 = 1.75f;
                        }
                        int prevLayer = p.camMgr.prevLayer;
                        if (prevLayer == 8)
                        {
                            ls3 = 0.75f;
                            ls6 = 0.1f;
                            ss3 = 1.75f;
                        }

                        // Blends from the previous layer's values to the current layer's by
                        // layerTransitionFrame. For example, moving into layer 8 at frame 0.5
                        // gives ls 0.375 and ss 1.375.
                        ls = ls3 + (ls2 - ls3) * p.camMgr.layerTransitionFrame;
                        ss = ss3 + (ss2 - ss3) * p.camMgr.layerTransitionFrame;
                    }

                    if (l > 0)
                    {
                        // The green lantern alpha dims the lamp; for example, greenLanternAlpha
                        // 0.25 leaves 75% of l.
                        l *= 1f - MapMgr.glowMgr.greenLanternAlpha;

                        // Warm glow radius is scale*(7 + 8l)*ss; with l = 1, scale 1 and ss 1 that
                        // is 15.
                        MapMgr.glowMgr.Add(0, location, l * 1.1f, l * 0.9f, l * 0.8f, scale * (7 + l * 8) * ss, 0);
                        if (ls > 0)
                        {
                            MapMgr.glowMgr.Add(0, location, l * ls, l * ls, l * ls, scale * (0.5f + l * 1.5f) * ss, 0);
                        }
                    }

                    if (t > 0)
                    {
                        // A torch adds an orange glow whose size jitters between 9.5 and 10 times
                        // scale each frame.
                        MapMgr.glowMgr.Add(1, location, t * 0.3f, t * 0.15f, t * 0.01f, scale * Rand.GetRandomFloat(9.5f, 10) * ss, 0);
                    }

                    if (p1 > 0)
                    {
                        // location is a Vector2 value parameter, so moving it up by
                        // 90*cannedDepth[0] affects only the glows below.
                        location.Y -= ScrollManager.cannedDepth[0] * 90;
                        // Three stacked glows scale p1 by 4, then 2, then 0.2 of its value at
                        // sizes 0.1, 0.2 and 5; for example, p1 = 1 gives 4, 2 and 0.2.
                        p1 *= 4;
                        MapMgr.glowMgr.Add(1, location, p1 * 0.2f, p1 * 0.19f, p1 * 0.18f, scale * 0.1f, 0);
                        p1 *= 0.5f;
                        MapMgr.glowMgr.Add(1, location, p1 * 0.2f, p1 * 0.19f, p1 * 0.18f, scale * 0.2f, 0);
                        p1 *= 0.1f;
                        MapMgr.glowMgr.Add(1, location, p1 * 0.2f, p1 * 0.19f, p1 * 0.18f, scale * 5f, 0);
                    }
                }
            }

            // For monster definitions with type 3 and flags 3, part 0 gets two glows 173 units
            // above the character's world position, converted with GetScreenLoc.
            if (mDef.type == 3 && mDef.flags == 3 && part.idx == 0)
            {
                MapMgr.glowMgr.Add(1,
                    ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -173), 0),
                    0.3f, 0.2f, 0.3f, 0.2f, 0);
                MapMgr.glowMgr.Add(1,
                    ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -173), 0),
                    0.3f, 0.2f, 0.2f, 2f, 0);
            }
        }

        /// <summary>
        /// Uses the Character passed in, not the field, for its dying frame.
        /// </summary>
        public void DrawPriestRune(Character c, Vector2 loc, float scale)
        {
            float alpha = 1;
            // Once dyingFrame passes 1, alpha is scaled by (5 - dyingFrame) / 4.
            if (c.dyingFrame > 1)
                alpha *= (5 - c.dyingFrame) / 4;

            // The rune floats 80*scale above loc.
            Vector2 trans = new Vector2(0, -80) * scale;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + trans, 0, scale * new Vector2(1, 1) * 2,
                MapMgr.map.delta, 1, 1, 0.9f, alpha * 0.5f);
            // Two passes, with the second 10% larger and turned one extra radian. Logo cells 10
            // and 11 spin in opposite directions.
            for (int i = 0; i < 2; i++)
            {
                Vector2 scaleMod = new Vector2(1 + i / 10f, 1 + i / 10f);
                Textures.tex[LogoDraw.logoTexIdx].Draw(loc + trans, 10, scale * scaleMod * 0.175f,
                    MapMgr.map.delta + i, 1, 1, 0.9f, alpha);
                Textures.tex[LogoDraw.logoTexIdx].Draw(loc + trans, 11, scale * scaleMod * 0.175f,
                    -MapMgr.map.delta + i, 1, 1, 0.9f, alpha);
                Textures.tex[LogoDraw.logoTexIdx].Draw(loc + trans, 18, scale * scaleMod * 0.6f,
                    MapMgr.map.delta + i, 1, 1, 0.9f, alpha);
            }
            MapMgr.glowMgr.Add(0, loc + trans, 1, 1, 0.9f, 2, 0);
            MapMgr.glowMgr.Add(1, loc + trans, 0.2f, 0.1f, 0.09f, 3, 0);
        }

        /// <summary>
        /// Static, so it needs no character. Size jitters between 0.7 and 1.1 on each axis, and the
        /// two glows sit 5 to 15*scale above the flame at random heights.
        /// </summary>
        public static void DrawCandle(Vector2 location, float scale)
        {
            Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 137,
                Rand.GetRandomVec2(0.7f, 1.1f, 0.7f, 1.1f) * scale * 0.5f,
                Rand.GetRandomFloat(0, 0.1f), 1, 1, 1, 1);
            MapMgr.glowMgr.Add(1, 
                location + new Vector2(0, scale * Rand.GetRandomFloat(-5, -15)),
                0.1f, 0.08f, 0.05f, 1, 0);
            MapMgr.glowMgr.Add(0,
                location + new Vector2(0, scale * Rand.GetRandomFloat(-5, -15)),
                1f, 0.8f, 0.5f, 2, 0);
        }

        /// <summary>
        /// The parity of i picks the spin direction, so alternating calls rotate their rings in
        /// opposite directions.
        /// </summary>
        internal void DrawBubbleGlows(Vector2 location, float scale, int i)
        {
            // The invincible buff draws seven copies of cell 21 spaced TwoPi/7 apart at opacity
            // 0.1*param. This value is not clamped.
            float param = c.buffs.GetInvincible();
            if (param > 0)
            {
                for (int p = 0; p < 7; p++)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale,
                        p * MathHelper.TwoPi / 7 + (i % 2 == 0 ? -1 : 1) * MapMgr.map.delta,
                        1, 1, 1, 0.1f * param);
                }
            }

            // Physical defence buff 24 is read as a percentage and clamped to 1; for example, 50
            // gives 0.5 and 150 gives 1. It tints the ring blue.
            param = c.buffs.GetPhysDefBuff(24) * 0.01f;
            if (param > 0)
            {
                if (param > 1)
                    param = 1;
                for (int p = 0; p < 7; p++)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale,
                        p * MathHelper.TwoPi / 7 + (i % 2 == 0 ? -1 : 1) * MapMgr.map.delta,
                        0.75f, 0.75f, 1, 0.1f * param);
                }
            }

            // Physical defence buff 23 uses the same clamp with a reddish tint.
            param = c.buffs.GetPhysDefBuff(23) * 0.01f;
            if (param > 0)
            {
                if (param > 1)
                    param = 1;
                for (int p = 0; p < 7; p++)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale,
                        p * MathHelper.TwoPi / 7 + (i % 2 == 0 ? -1 : 1) * MapMgr.map.delta,
                        1, 0.76f, 0.75f, 0.1f * param);
                }
            }
        }
    }
}
