/*
 * Draws per-part special effects for a character: pulsing glows, spinning sprite rings, light
 * sources, rune and candle sprites, and buff bubbles, all from the shared particle sprite sheet
 * and the map glow manager. DrawGlowEffects picks one effect from the flag value of the texture
 * cell being drawn. Most effects end the current sprite batch and begin an additive or subtractive
 * one. After such a switch, RestartEffect must run so that later parts are drawn in the right
 * blend state. The other methods draw on their own and do not change the batch mode.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using xCharEdit;
using MonsterEdit.monsters;

namespace ProjectTower.character.draw
{
    public class CharDrawEffects
    {
        /// <summary>
        /// Character whose draw, hp, stats, buffs and update state the instance methods read; set
        /// once by the constructor.
        /// </summary>
        Character c;

        public CharDrawEffects(Character c) { this.c = c; }

        /// <summary>
        /// gore of -1 means no gore; any larger value is subtracted from alpha to fade the glow and
        /// is passed on to RestartEffect. mDef is dereferenced in the flag 43 branch, so callers
        /// must pass a definition for parts that use that flag.
        /// </summary>
        public void DrawGlowEffects(float alpha, Vector2 location, float scale, float rotation, int partIdx, float gore, MonsterDef mDef,
            bool flip, bool dyingBossMode)
        {
            bool restart = false;

            #region effects
            // The cell flag alone selects the effect. The flag values tested below are all
            // distinct, so at most one branch runs per call, even though the hitbox region starts
            // a second if/else chain.
            int drawFlags = Textures.tex[c.draw.texIdx].GetCell(partIdx).flags;

            if (drawFlags == 43)
            {
                // Shown only below the phase threshold, given as a percent of max HP; with max HP
                // 1000 and phaseThresh 50 it starts once hp drops under 500. Above it, the batch
                // is left unchanged and no restart happens.
                if (c.hp < c.stats.GetMaxHP() * (mDef.phaseThresh / 100f))
                {
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    // Moves 60*scale along the direction 90 degrees counter to rotation; with
                    // rotation 0 and scale 1 that gives location + (0, -60).
                    Vector2 pt = location + new Vector2((float)Math.Cos(rotation - (float)(Math.PI / 2f)), (float)Math.Sin(rotation - (float)(Math.PI / 2f))) * 60 * scale;
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 0, new Vector2(1, 1) * scale * 0.2f, 0, 1, 0.5f, 0.5f, 1f);
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 0, new Vector2(1, 1) * scale * 1f, 0, 1, 0.35f, 0.35f, 1f);

                    // Faded brightness for the ring: alpha 1 with gore 0.3 gives 0.7.
                    float rgb = alpha;
                    if (gore > -1)
                        rgb -= gore;

                    // i % 9 cycles cells 41 to 49 and then returns to 41 on the tenth pass. Even
                    // passes spin by -delta and odd passes by +delta, so neighbouring copies
                    // counter-rotate around the part's own rotation.
                    for (int i = 0; i < 10; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 41 + i % 9, new Vector2(1, 1) * scale, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.1f, 0.01f, 0.01f, rgb);

                    restart = true;
                }
            }

            else if (drawFlags == 44)
            {
                // Drawn only for characters attached to a boss parent; the offset is 15*scale and
                // there are five ring copies (cells 41 to 45) instead of ten.
                if (c.bossParentIdx > -1)
                {
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    float rgb = alpha;
                    if (gore > -1)
                        rgb -= gore;

                    Vector2 pt = location + new Vector2((float)Math.Cos(rotation - (float)(Math.PI / 2f)), (float)Math.Sin(rotation - (float)(Math.PI / 2f))) * 15 * scale;
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 0, new Vector2(1, 1) * scale * 0.1f, 0, 1, 0.5f, 0.5f, 1f * rgb);
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 0, new Vector2(1, 1) * scale * 0.5f, 0, 1, 0.35f, 0.35f, 1f * rgb);

                    for (int i = 0; i < 5; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 41 + i % 9, new Vector2(1, 1) * scale, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.1f, 0.01f, 0.01f, rgb);

                    restart = true;
                }
            }

            #region hitboxes 
            // The hitbox flag first draws the spinning ring in a subtractive pass to darken the
            // area, then switches to additive for a small core and a wide faint halo, so the batch
            // mode changes twice before the restart.
            if (drawFlags == 18)
            {
                SpriteTools.End();
                SpriteTools.BeginSubtractive();

                float rgb = alpha;
                if (gore > -1)
                    rgb -= gore;

                //hitbox subtraction  
                for (int i = 0; i < 10; i++)
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 41 + i % 9, new Vector2(1, 1) * scale, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1) + rotation, 0.5f, 1f, 1f, rgb);

                SpriteTools.End();
                SpriteTools.BeginAdditive();

                float rdm = Rand.GetRandomFloat(0, 1);


                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.1f, 0, 1, 0.1f, 0.1f, 1f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale, 0, 0.1f, 0, 0, 1);

                restart = true;
            }

            else if (drawFlags == 39)
            {
                SpriteTools.End();
                SpriteTools.BeginSubtractive();

                float rgb = alpha;
                if (gore > -1)
                    rgb -= gore;

                // With rgb at or below zero nothing is drawn, but restart is still set, because
                // the batch was already ended and switched to subtractive above.
                if (rgb > 0)
                {

                    for (int i = 0; i < 10; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 41 + i % 9, new Vector2(1, 1) * scale * 0.5f, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 1f, 0.3f, 1f, rgb * 0.3f);

                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    for (int i = 0; i < 4; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 41 + i % 9, new Vector2(1, 1) * scale * 0.65f, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 0.75f, 1f, 0.75f, rgb * 0.3f);


                    // Eight stretched cells (1 by 0.1) whose spin speeds differ by 0.3*i per copy,
                    // so the streaks drift apart over time.
                    for (int i = 0; i < 8; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 0.1f) * scale * 0.65f, map.MapMgr.map.delta * (i * 0.3f + (i % 2 == 0 ? -1 : 1)), 0.75f, 1f, 0.75f, rgb * 0.25f);

                    float rdm = Rand.GetRandomFloat(0, 1);

                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.1f, 0, 0.4f, 1f, 0.4f, rgb );
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale, 0, 0f, 0.3f, 0, rgb );

                    //glow under the concentric circles
                    map.MapMgr.glowMgr.Add(1, location, 0, 0.45f, 0, rgb * MapEdit.ScrollManager.cannedDepth[0] * 1.5f);
                    map.MapMgr.glowMgr.Add(1, location, 0, 0.25f, 0, rgb * MapEdit.ScrollManager.cannedDepth[0] * 3f);
                    map.MapMgr.glowMgr.Add(0, location, 1f, 1f, 1f, rgb * MapEdit.ScrollManager.cannedDepth[0] * 5f);

                }


                restart = true;
            }

            else if (drawFlags == 40)
            {
                SpriteTools.End();
                SpriteTools.BeginSubtractive();

                float rgb = alpha;
                if (gore > -1)
                    rgb -= gore;

                if (rgb > 0)
                {
                    //pea-like orb
                    Vector2 pt = location + new Vector2((float)Math.Cos(rotation + (float)(Math.PI / 2f)), (float)Math.Sin(rotation + (float)(Math.PI / 2f))) * -16 * scale;

                    // About one call in five emits a subtractive back particle that follows the
                    // character's trajectory and carries its ID. The point is first passed through
                    // ScrollManager.GetRealLoc.
                    if (Rand.CoinToss(0.2f))
                        particles.ParticleManager.AddBackSubtractiveParticle(14, MapEdit.ScrollManager.GetRealLoc(pt, 1f), c.traj, Rand.GetRandomFloat(0.4f, 0.5f), 0f, -1, c.ID);

                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 0, new Vector2(1, 1) * scale * 0.2f, 1, 1, 1, 1, 1);

                    for (int i = 0; i < 4; i++)
                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(pt, 41 + i % 9, new Vector2(1, 1) * scale * 0.35f, map.MapMgr.map.delta * (i % 2 == 0 ? -1 : 1), 1f, 1f, 1f, rgb * 0.3f);
                }

                restart = true;
            }
            #endregion

            else if (drawFlags == 16)
            {
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                //vec (x,y) -> (ax - by, bx + ay)      
                Vector2 rotVec = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
                Vector2 startPt = location + new Vector2(rotVec.X, rotVec.Y) * new Vector2(6, 6) * scale * (flip ? -1 : 1)
                    + new Vector2(-rotVec.Y, rotVec.X) * new Vector2(-10, -10) * scale;
                // Each of the three layers uses cos at a phase 2 apart, mapped to 0..1 by *0.5 +
                // 0.5, so they pulse out of step. The random term jitters the phase every frame.
                float r = map.MapMgr.map.delta * 4 + Rand.GetRandomFloat(0, 1);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.25f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.1f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r + 2) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale,
                    0, 0.1f, 0f, 0f, (float)Math.Cos(r + 4) * 0.5f + 0.5f);

                restart = true;
            }

            else if (drawFlags == 25 || drawFlags == 26)
            {
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                //vec (x,y) -> (ax - by, bx + ay)
                Vector2 startPt0 = drawFlags == 25 ? new Vector2(19, -26) / 2
                    : new Vector2(19, -46) / 2;
                Vector2 rotVec = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
                Vector2 startPt = location + new Vector2(rotVec.X, rotVec.Y) * new Vector2(startPt0.X, startPt0.X) * scale * (flip ? -1 : 1)
                    + new Vector2(-rotVec.Y, rotVec.X) * new Vector2(startPt0.Y, startPt0.Y) * scale;
                float r = map.MapMgr.map.delta * 4 + Rand.GetRandomFloat(0, 1);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.25f,
                    0, 0.1f, 0.1f, 1, (float)Math.Cos(r) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.1f,
                    0, 0.1f, 0.1f, 1, (float)Math.Cos(r + 2) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale,
                    0, 0, 0, 0.1f, (float)Math.Cos(r + 4) * 0.5f + 0.5f);
                restart = true;
            }

            else if (drawFlags == 10 || drawFlags == 11)
            {
                // Same percent-of-max-HP gate as flag 43, but the threshold comes from the catalog
                // entry at c.monsterIdx rather than from mDef.
                if (c.hp < MonsterCatalog.catalog[c.monsterIdx].phaseThresh / 100f * c.stats.GetMaxHP())
                {
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    int cnt = Textures.tex[c.draw.texIdx].GetCell(partIdx).flags == 10 ? 1 : 2;//spinner has 2 attached orbs
                    for (int part = 0; part < cnt; part++)
                    {
                        Vector2 startPt0 = Textures.tex[c.draw.texIdx].GetCell(partIdx).flags == 10 ? new Vector2(24, -37) / 2
                    : new Vector2(24, -37) / 2;
                        // The second orb is shifted along the axis: X goes from 12 to -5.5 before
                        // rotation.
                        if (part == 1)
                            startPt0.X -= 17.5f;
                        Vector2 rotVec = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
                        Vector2 startPt = location + new Vector2(rotVec.X, rotVec.Y) * new Vector2(startPt0.X, startPt0.X) * scale * (flip ? -1 : 1)
                            + new Vector2(-rotVec.Y, rotVec.X) * new Vector2(startPt0.Y, startPt0.Y) * scale;
                        float r = (map.MapMgr.map.delta) + Rand.GetRandomFloat(0, 1);
                        // Cells wrap through 56 to 60 as (i + part) % 5 + 56: part 0 uses 56 to 58
                        // and part 1 uses 57 to 59. Sizes grow 0.05, 0.06, 0.07, spins run at
                        // -0.5, 0.5 and 1.5 times delta, and alpha adds a fresh random 0..1 for
                        // flicker.
                        for (int i = 0; i < 3; i++)
                            Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, (i + part) % 5 + 56, new Vector2(1, 1) * scale * (i * 0.01f + 0.05f), map.MapMgr.map.delta * (i - 0.5f), 1, 1, 1, alpha*0.2f + Rand.GetRandomFloat(0,1));

                        Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.5f, map.MapMgr.map.delta * -2, 0, 0, 1, alpha*0.3f);
                    }
                    restart = true;
                }
            }

            else if (drawFlags == 22)
            {
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                // Cells 5 to 8; (i % 2 - 0.5) * 4 gives spin rates of +2 and -2 times delta,
                // alternating by cell.
                for (int i = 5; i < 9; i++)
                {
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, i, new Vector2(1, 1) * scale * 0.5f, (i % 2 - 0.5f) * map.MapMgr.map.delta * 4, 1, 0, 1, 1);
                }
                restart = true;
            }

            else if (drawFlags == 21)
            {
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                // The pulse here is cos*0.1 + 0.9, so alpha stays between 0.8 and 1. The two later
                // layers are stretched ten times wider than tall.
                float r = map.MapMgr.map.delta * 4 + Rand.GetRandomFloat(0, 1);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1, 1) * scale * 0.25f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r) * 0.1f + 0.9f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(10, 1) * scale * 0.1f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r + 2) * 0.1f + 0.9f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(10, 1) * scale,
                    0, 0.1f, 0f, 0f, (float)Math.Cos(r + 4) * 0.1f + 0.9f);

                restart = true;
            }

            else if (drawFlags == 19)
            {
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                //vec (x,y) -> (ax - by, bx + ay)
                Vector2 rotVec = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
                // Offset (45, 5) in the part's local frame; with rotation 0, no flip and scale 1
                // it lands at location + (45, 5).
                Vector2 startPt = location + new Vector2(rotVec.X, rotVec.Y) * new Vector2(45, 45) * scale * (flip ? -1 : 1)
                    + new Vector2(-rotVec.Y, rotVec.X) * new Vector2(5, 5) * scale;
                float r = map.MapMgr.map.delta * 4 + Rand.GetRandomFloat(0, 1);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.25f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale * 0.1f,
                    0, 1, 0.1f, 0.1f, (float)Math.Cos(r + 2) * 0.5f + 0.5f);
                Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(startPt, 0, new Vector2(1, 1) * scale,
                    0, 0.1f, 0f, 0f, (float)Math.Cos(r + 4) * 0.5f + 0.5f);

                restart = true;
            }
            #endregion

            // The & on two bools acts as a plain AND here. The dying frame is passed only for a
            // boss drawn in dying mode; otherwise -1 disables that case.
            if (restart)
                RestartEffect(c.boss & dyingBossMode ? c.dyingFrame : -1, gore, mDef);
        }

        /// <summary>
        /// Puts the batch back after an effect, choosing one case in priority order: boss dying
        /// tint, then gore, then hit tint while hitP is positive. When one of these applies, its
        /// director call is the last step and End/BeginAlpha is skipped; only when none applies
        /// does the batch return to plain alpha blending.
        /// </summary>
        public void RestartEffect(float bossDyingFrame, float gore, MonsterDef mDef)
        {
            if (bossDyingFrame > -1) //start animation for boss tinting for dying
            {
                director.CharEffects.StartTint(bossDyingFrame);
                return;
            }
            else if (gore > -1) //start animation for the goring
            {
                director.CharEffects.StartGore(gore, mDef.creature, null);
                return;
            }
            else if (c.update.hitP > 0)
            {
                director.CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
                return;
            }

            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Same priority choice as RestartEffect, but when no case applies it leaves the current
        /// batch running instead of restarting it in alpha mode.
        /// </summary>
        public void RestartEffectNoEnd(float bossDyingFrame, float gore, MonsterDef mDef)
        {
            if (bossDyingFrame > -1) //start animation for boss tinting for dying
            {
                director.CharEffects.StartTint(bossDyingFrame);
                return;
            }
            else if (gore > -1) //start animation for the goring
            {
                director.CharEffects.StartGore(gore, mDef.creature, null);
                return;
            }
            else if (c.update.hitP > 0)
            {
                director.CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
                return;
            }
        }

        public void DrawLight(xCharEdit.Character.Part part, Vector2 location, float scale, MonsterDef mDef)
        {
            if (c.playerIdx > -1) //player's weapons/armor
            {
                if (part.idx == 37 || part.idx == 38) //lantern or torch
                {
                    // The brighter of the lantern and torch buff values decides the main glow,
                    // while each source also adds its own layer below.
                    float lanternAlpha = c.buffs.GetLight();
                    float maxLightness = lanternAlpha;
                    float torchAlpha = c.buffs.GetTorch();
                    if (torchAlpha > maxLightness)
                        maxLightness = torchAlpha;

                    player.Player p = c.GetPlayer();

                    float gColor = 0;
                    float lightRadius = 1.0f;
                    // Without a player object, the tint stays 0 and the radius stays 1, so only
                    // the plain glow is drawn.
                    if (p != null)
                    {
                        //get the layer yellow tint and light radius settings for the layer transition
                        float gColor1 = 0f;
                        float lRadius1 = 1f;
                        float gColor2 = 0.0f;
                        float lRadius2 = 1.0f;
                        //We're on layer 8
                        if (p.camMgr.curLayer == 8)
                        {
                            gColor1 = 0.75f;
                            lRadius1 = 1.75f;
                        }
                        //The character comes from layer 8
                        if (p.camMgr.prevLayer == 8)
                        {
                            gColor2 = 0.75f;
                            lRadius2 = 1.75f;
                        }

                        //Do the layer transition interpolation
                        gColor = gColor2 + (gColor1 - gColor2) * p.camMgr.layerTransitionFrame;
                        lightRadius = lRadius2 + (lRadius1 - lRadius2) * p.camMgr.layerTransitionFrame;
                    }
                    if (maxLightness > 0)
                    {
                        // The green lantern alpha in the glow manager scales this light down, and
                        // a value of 1 removes it entirely.
                        maxLightness *= 1 - map.MapMgr.glowMgr.greenLanternAlpha;

                        // Last argument grows with brightness: scale 1, lightness 1 and radius 1
                        // give 1 * (7 + 8) * 1 = 15.
                        map.MapMgr.glowMgr.Add(0, location, maxLightness * 1.1f, maxLightness * 0.9f, maxLightness * 0.8f, scale * (7 + maxLightness * 8) * lightRadius); //glow of lantern
                        if (gColor > 0)
                            map.MapMgr.glowMgr.Add(0, location, maxLightness * gColor, maxLightness * gColor, maxLightness * gColor, scale * (0.5f + maxLightness * 1.5f) * lightRadius);
                    }
                    if (torchAlpha > 0)
                        map.MapMgr.glowMgr.Add(1, location, torchAlpha * 0.3f, torchAlpha * .15f, torchAlpha * .01f, scale * Rand.GetRandomFloat(9.5f, 10f) * lightRadius);
                    if (lanternAlpha > 0)//halo around lantern source
                    {
                        // location is a struct copy, so this shift only moves the halo drawn
                        // below. The offset is flipped while the upside-down buff is active.
                        if (c.buffs.GetUpsideDown())
                            location.Y += MapEdit.ScrollManager.cannedDepth[0] * 90;
                        else
                            location.Y -= MapEdit.ScrollManager.cannedDepth[0] * 90;

                        // Successive multipliers give three halo layers at 4, 2 and 0.2 times the
                        // buff value: a lantern value of 0.5 yields 2, 1 and 0.1, drawn at sizes
                        // 0.1, 0.2 and 5.
                        lanternAlpha *= 4;
                        map.MapMgr.glowMgr.Add(1, location, lanternAlpha * 0.2f, lanternAlpha * 0.19f, lanternAlpha * 0.18f, scale * 0.1f);       //still considered "additive" because it lifts the light above it
                        lanternAlpha *= 0.5f;
                        map.MapMgr.glowMgr.Add(1, location, lanternAlpha * 0.2f, lanternAlpha * 0.19f, lanternAlpha * 0.18f, scale * 0.2f);
                        lanternAlpha *= 0.1f;
                        map.MapMgr.glowMgr.Add(1, location, lanternAlpha * 0.2f, lanternAlpha * 0.19f, lanternAlpha * 0.18f, scale * 5f);
                    }
                }
            }

            // This check runs for every character, players included, so mDef must not be null. The
            // glow is placed from c.loc converted to screen space, not from the part location.
            if (mDef.type == 3 && mDef.flags == 3 && part.idx == 0) //Grue
            {
                //glow around head
                map.MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -173f), 0), 0.3f, 0.2f, 0.3f, 0.2f);
                map.MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -173f), 0), 0.3f, 0.2f, 0.2f, 2f);
            }
        }

        /// <summary>
        /// The Character parameter shadows the field, so the rune reads the passed character's
        /// dying frame.
        /// </summary>
        public void DrawPriestRune(Character c, Vector2 loc, float scale)
        {
            float a = 1;
            // Fades over the dying frames: dyingFrame 3 gives (5 - 3) / 4 = 0.5, and frame 5 gives
            // 0.
            if (c.dyingFrame > 1)
                a *= (5 - c.dyingFrame) / 4f;

            //priest rune
            Vector2 priestRuneOffset = new Vector2(0, -80) * scale;
            Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(loc + priestRuneOffset, 0, scale * new Vector2(1, 1) * 2, map.MapMgr.map.delta, 1, 1, 0.9f, a*0.5f);

            // Two passes, at scales 1 and 1.1 and rotations offset by i radians. Cells 10 and 11
            // spin in opposite directions and cell 18 is the larger layer.
            for (int i = 0; i < 2; i++)
            {
                Vector2 v = new Vector2(1 + i / 10f, 1 + i / 10f);
                Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(loc + priestRuneOffset, 10, scale * v * 0.175f, map.MapMgr.map.delta + i, 1, 1, 0.9f, a);
                Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(loc + priestRuneOffset, 11, scale * v * 0.175f, -map.MapMgr.map.delta + i, 1, 1, 0.9f, a);
                Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(loc + priestRuneOffset, 18, scale * v * 0.600f, map.MapMgr.map.delta + i, 1, 1, 0.9f, a);

                
            }
            map.MapMgr.glowMgr.Add(0, loc + priestRuneOffset, 1, 1, 0.9f, 2);
            map.MapMgr.glowMgr.Add(1, loc + priestRuneOffset, 0.2f, 0.1f, 0.09f, 3);
            
        }

        /// <summary>
        /// Static, so it needs no character. Each call picks a new random size (0.7 to 1.1 per
        /// axis), tilt and glow heights, which makes the flame flicker from frame to frame.
        /// </summary>
        public static void DrawCandle(Vector2 location, float scale)
        {
            Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 137, Rand.GetRandomVec2(0.7f, 1.1f, 0.7f, 1.1f) * scale * 0.5f, Rand.GetRandomFloat(0, 0.1f), 1, 1, 1, 1);
            map.MapMgr.glowMgr.Add(1, location + new Vector2(0, scale * Rand.GetRandomFloat(-5, -15)), 0.1f, 0.08f, 0.05f, 1f);
            map.MapMgr.glowMgr.Add(0, location + new Vector2(0, scale * Rand.GetRandomFloat(-5, -15)), 1.0f, 0.8f, 0.5f, 2f);
        }

        /// <summary>
        /// Each active buff draws seven copies of cell 21, 2π/7 apart, spinning in a direction set
        /// by the parity of i.
        /// </summary>
        internal void DrawBubbleGlows(Vector2 location, float scale, int i)
        {           
            // The invincible value is used as it is, while the two defence buffs below are read as
            // percents and capped.
            float a = c.buffs.GetInvincible();
            if (a > 0)
            {
                for (int j = 0; j < 7; j++)
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale, (j * (float)(Math.PI * 2.0f) / 7f) + (i % 2 == 0 ? -1 : 1) * map.MapMgr.map.delta, 1, 1, 1, a * 0.1f);
            }

            // The buff is read as a percent: 150 becomes 1.5 and is capped to 1, so the bubble's
            // alpha never exceeds 0.1.
            a = c.buffs.GetPhysDefBuff(24) * 0.01f;
            if (a > 0)
            {
                if (a > 1)
                    a = 1;
                for (int j = 0; j < 7; j++)
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale, (j * (float)(Math.PI * 2.0f) / 7f) + (i % 2 == 0 ? -1 : 1) * map.MapMgr.map.delta, 0.75f, 0.75f, 1, a * 0.1f);
            }

            a = c.buffs.GetPhysDefBuff(23) * 0.01f;
            if (a > 0)
            {
                if (a > 1)
                    a = 1;
                for (int j = 0; j < 7; j++)
                    Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(location, 21, new Vector2(1, 1) * scale, (j * (float)(Math.PI * 2.0f) / 7f) + (i % 2 == 0 ? -1 : 1) * map.MapMgr.map.delta, 1, 0.76f, 0.75f, a*0.1f);
            }
        }
    }
}
