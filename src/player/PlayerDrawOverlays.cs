/*
 * Draws the player's timed overlay effects: an item-upgrade reveal, boat fades, an edge-of-screen
 * pointer toward a tracked salt location, zone name banners, rune and level-up bursts, and an
 * end-of-demo text fade. Each effect reads a countdown value, mostly stored on the player, and
 * maps ranges of it to alpha, size, rotation and position. Blend modes change by calling
 * SpriteTools.End and then a Begin call, and every method that switches mode finishes by reopening
 * an alpha-blended batch for the caller. The upgrade effect is split in two: UpdateUpgradeGlow
 * advances the timer and the wisp particles, and DrawUpgradeGlows renders them from the same
 * timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.player
{

    public class PlayerDrawOverlays
    {
        /// <summary>
        /// Owning player; every timer, loot entry and salt field below is read or written through
        /// it.
        /// </summary>
        Player p;

        InvLoot prevLoot;

        InvLoot nextLoot;

        /// <summary>
        /// Fixed pool of 32 wisps created in the constructor. InitUpgradeGlow respawns all of them
        /// at once, and a wisp is drawn only while its frame is above zero.
        /// </summary>
        public UpgradeWisp[] upgradeWisp;

        /// <summary>
        /// One particle flung out from the upgrade origin. Update changes the struct's own fields,
        /// so it has to be called on the array element itself (upgradeWisp[i].Update); calling it
        /// on a copied local would leave the pool unchanged.
        /// </summary>
        public struct UpgradeWisp
        {
            /// <summary>
            /// Offset from the draw origin in unscaled units; Draw multiplies it by the screen
            /// scale.
            /// </summary>
            public Vector2 loc;
            /// <summary>
            /// Velocity in units per second, damped twice by Update.
            /// </summary>
            public Vector2 traj;
            /// <summary>
            /// Remaining life in seconds; also used as the wisp's alpha.
            /// </summary>
            public float frame;
            public float rotation;
            /// <summary>
            /// Spin speed in radians per second, between -1 and 1.
            /// </summary>
            public float rDir;
            public int idx;

            /// <summary>
            /// Keeps the previous frame so each damping step fires only on the tick where frame
            /// crosses its threshold. For example, 1000 units/s drops to 100 when frame crosses 0.9
            /// and to 50 when it crosses 0.8, giving a fast burst followed by a drift. If one long
            /// tick crosses both thresholds, both multipliers apply (×0.05). Frame is not clamped
            /// and goes negative.
            /// </summary>
            public void Update(float frameTime)
            {
                float compareFrameCount = this.frame;
                this.loc += this.traj * frameTime;
                this.frame -= frameTime;

                this.rotation += this.rDir * frameTime;
                if (compareFrameCount > 0.9f && this.frame <= 0.9f)
                    this.traj *= 0.1f;

                if (compareFrameCount > 0.8f && this.frame <= 0.8f)
                    this.traj *= 0.5f;

            }

            /// <summary>
            /// Alpha is frame capped at 0.7 and then multiplied by 0.6, so it peaks at 0.42 and
            /// fades linearly during the last 0.7 s. The caller skips wisps whose frame is at or
            /// below zero.
            /// </summary>
            public void Draw(Vector2 v, float scale)
            {
                float alpha = this.frame;

                if (alpha > 0.7f)
                    alpha = 0.7f;

                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v + this.loc * scale, this.idx, new Vector2(1, 1) * 1.2f * scale, this.rotation, 1f, 1f, 1f, alpha * 0.6f);
            }
        }

        /// <summary>
        /// The new array is zeroed, so every wisp starts with frame 0 and nothing is drawn until
        /// InitUpgradeGlow runs.
        /// </summary>
        public PlayerDrawOverlays(Player p)
        {
            this.p = p;

            this.upgradeWisp = new UpgradeWisp[32];
        }

        /// <summary>
        /// Resets every wisp to the origin with a random velocity inside a ±1000 box, a random
        /// starting angle over a full turn, a random spin, a random sprite cell, and a life between
        /// 1.02 and 1.1. Because the life starts above 0.9, both damping thresholds in Update are
        /// crossed later.
        /// </summary>
        public void InitUpgradeGlow()
        {
            for(int i = 0; i < this.upgradeWisp.Length; i++)
            {
                this.upgradeWisp[i].loc = Vector2.Zero;
                this.upgradeWisp[i].traj = Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 1000.0f;
                this.upgradeWisp[i].rotation = Rand.GetRandomFloat(0f, 6.2831855f);
                this.upgradeWisp[i].rDir = Rand.GetRandomFloat(-1f, 1f);
                this.upgradeWisp[i].idx = Rand.GetRandomInt(41, 50);
                this.upgradeWisp[i].frame = Rand.GetRandomFloat(1.02f, 1.1f);
            }
        }

        /// <summary>
        /// Counts p.draw.upgradeFrame down with no clamp. Only the tick that crosses 3 from above
        /// respawns the wisps and plays the sound: 3.01 minus 0.02 gives 2.99, which triggers once.
        /// Wisps move only when the timer is at or below 3.
        /// </summary>
        internal void UpdateUpgradeGlow(float frameTime)
        {
            float frameCompare = this.p.draw.upgradeFrame;

            this.p.draw.upgradeFrame -= frameTime;

            if(frameCompare > 3f && this.p.draw.upgradeFrame <= 3f)
                this.InitUpgradeGlow();

            if(this.p.draw.upgradeFrame <= 3f)
            {
                for(int i = 0; i < this.upgradeWisp.Length; i++)
                {
                    this.upgradeWisp[i].Update(frameTime);
                }
            }

            if(frameCompare > 3f && this.p.draw.upgradeFrame <= 3f)
                audio.Sound.PlaySnd("upgrade");
        }

        /// <summary>
        /// Plays a timeline as upgradeFrame falls from about 6 to 0. From 6 to 4 the old item
        /// shows. From 4 to 3 a flash grows over it. At 3 the item swaps, the origin shakes and the
        /// wisps burst out. From 3 to 2 the flash fades over the new item, and below 1 the new item
        /// fades out.
        /// </summary>
        public void DrawUpgradeGlows(float scale)
        {
            // get origin vector
            Vector2 v = MapEdit.ScrollManager.screenSize / 2f + new Vector2(0f, -100f) * scale;

            // get frame time, used frequently
            float ft = p.draw.upgradeFrame;

            // Shakes the origin between 3 and 2.5 by up to (ft − 2.5) × 90 per axis in screen
            // units. For example, ft 2.9 gives up to 36, falling to 0 at 2.5.
            if (ft <= 3f && ft > 2.5f)
                v += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * (ft - 2.5f) * 90f;

            // fade factor
            float f = 1f;

            // fade in
            if (ft > 5.5f)
                f = (6f - ft) * 2f;

            // fade out
            if (ft < 0.5f)
                f = ft * 2f;

            // f, from the fades above, is 1 between 5.5 and 0.5 and ramps at both ends; ft 5.75
            // and ft 0.25 both give 0.5. The batch must end before BeginSubtractive can change the
            // blend mode for the backdrop draws.
            SpriteTools.End();
            SpriteTools.BeginSubtractive();

            // Takes a 320×320 region of the interface texture with its origin at 160,160, so it is
            // centred on v. It is drawn at 1.25× scale and a quarter of f.
            SpriteTools.sprite.Draw
            (
                hud.InterfaceRender.interfaceTex,
                v,
                new Rectangle(1024, 0, 320, 320),
                new Color(1f, 1f, 1f, f * 0.25f),
                0,
                new Vector2(160f, 160f),
                1.25f * scale,
                SpriteEffects.None,
                1f
            );

            texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(1f, 1f) * scale * 3.5f, 0, 1f, 1f, 1f, f * 1f);
            // Stacks cells 41–49 at the origin, each rotating at ft × (i − 44.5) × 0.2. Cell 41
            // turns at −0.7·ft and cell 49 at +0.9·ft, so the layers counter-rotate as the timer
            // falls.
            for (int i = 41; i < 50; i++)
            {
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, i, new Vector2(1f, 1f) * scale * 3f, ft * (i - 44.5f) * 0.2f, 1f, 1f, 1f, f * 0.05f);
            }

            // Sunburst layers need additive blending.
            SpriteTools.End();
            SpriteTools.BeginAdditive();

            // draw sunburst flash
            for (int i = 0; i < 1; i++)
            {
                // Cells 10 and 11 rotate at +ft and −ft; cell 12 is drawn twice at different
                // speeds with half alpha. The loop body runs once.
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 10, new Vector2(1f, 1f) * scale * 0.3f, ft, 1f, 1f, 1f, f);
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 11, new Vector2(1f, 1f) * scale * 0.3f, -ft, 1f, 1f, 1f, f);
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 12, new Vector2(1f, 1f) * scale * 0.3f, -ft * 0.5f, 1f, 1f, 1f, f * 0.5f);
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 12, new Vector2(1f, 1f) * scale * 0.3f, ft * 0.25f, 1f, 1f, 1f, f * 0.5f);
            }

            SpriteTools.End();
            // Back to alpha blending for the item icons. The next draw passes zero colour
            // channels, so cell 0 appears as a dark disc behind the icon.
            SpriteTools.BeginAlpha();

            // draw a flash alpha texture at the end and beginning
            texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(1f, 1f) * scale * 2f, 0f, 0f, 0f, 0f, f * 1f);

            // The icon is drawn 30 scaled units above the origin at 1.25× scale.
            float upgradeScale = 1.25f * scale;
            Vector2 upgradeV = v + new Vector2(0f, -30f * scale);

            // show old upgrade
            if (ft > 4f)
            {
                // The old item fades in as the timer goes from 6 to 5 (ft 5.6 gives 0.4) and then
                // holds at full opacity until 4.
                float alpha = 1f;
                if (ft > 5f)
                    alpha = 6f - ft;

                hud.InterfaceRender.DrawItem(upgradeV, p.draw.prevLoot, alpha, upgradeScale);
            }
            // show transition upgrade
            else if (ft > 3f)
            {
                // alpha rises from 0 at ft 4 to 1 at ft 3, so an additive flash over the fully
                // opaque old item peaks exactly at the swap.
                float alpha = 4f - ft;

                hud.InterfaceRender.DrawItem(upgradeV, p.draw.prevLoot, 1f, upgradeScale);

                // The nested switch to additive must return to alpha before the later DrawItem and
                // text calls.
                SpriteTools.End();
                SpriteTools.BeginAdditive();

                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(1f, 1f) * scale * 3.5f, 0f, 1f, 1f, 1f, alpha);
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
            // show new upgrade
            else if (ft > 2f)
            {
                // alpha falls from 1 at ft 3 to 0 at ft 2, so the flash that hid the swap fades
                // off the new item.
                float alpha = ft - 2f;

                hud.InterfaceRender.DrawItem(upgradeV, p.draw.nextLoot, 1f, upgradeScale);

                SpriteTools.End();
                SpriteTools.BeginAdditive();

                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(1f, 1f) * scale * 3.5f, 0f, 1f, 1f, 1f, alpha);

                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
            else
            {
                // The new item stays opaque until ft 1, then alpha follows ft down to 0.
                float alpha = 1f;

                // fade in
                if (ft < 1f)
                    alpha = ft;

                hud.InterfaceRender.DrawItem(upgradeV, p.draw.nextLoot, alpha, upgradeScale);
            }

            // get names for next and prev loot
            if(this.p.draw.prevLoot.title == null)
                this.p.draw.prevLoot.title = this.p.draw.prevLoot.GetName();
            // A null title is filled from GetName on first use, and later frames reuse the stored
            // string.
            if (this.p.draw.nextLoot.title == null)
                this.p.draw.nextLoot.title = this.p.draw.nextLoot.GetName();

            // show old upgrade text
            Vector2 upgradeTextV = v + new Vector2(0f, 60f * scale);
            // Titles swap at ft 3 with no crossfade. The old title fades in as 6 − ft, capped at
            // 1; the new title's alpha is ft, capped at 1, so it fades out only below 1.
            if (ft > 3f)
            {
                float alpha = 6f - ft;

                if (alpha > 1f)
                    alpha = 1f;

                hud.Text.DrawText(p.draw.prevLoot.title, upgradeTextV, new Color(1f, 1f, 1f, alpha), 0.55f * scale, 1);
            }
            else
            {
                float alpha = ft;

                if (alpha > 1f)
                    alpha = 1f;

                hud.Text.DrawText(p.draw.nextLoot.title, upgradeTextV, new Color(1f, 1f, 1f, alpha), 0.55f * scale, 1);
            }

            SpriteTools.End();
            SpriteTools.BeginAdditive();

            // draw flash alpha texture at the item center
            if(ft < 4f && ft > 2f)
            {
                // Triangle ramp peaking at 1 when ft is 3; ft 3.5 and ft 2.5 both give 0.5. It
                // drives a small flash on the icon and a wider one on the origin.
                float alpha = 0;
                if (ft > 3f)
                    alpha = 4f - ft;
                else
                    alpha = ft - 2f;

                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(upgradeV, 0, new Vector2(1f, 1f) * scale * 2f, 0f, 1f, 1f, 1f, alpha * 0.5f);
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(1f, 1f) * scale * 4f, 0f, 1f, 1f, 1f, alpha * 0.25f);
            }

            if(ft < 3.5f && ft > 2.5f)
            {
                // Narrower window from 3.5 to 2.5. Above 3 alpha is (3.5 − ft) × 2, rising to 1.
                // At or below 3 it is (ft − 2.5) × 4, starting at 2 and reaching 0 at 2.5. For
                // example, ft 2.75 gives 1.
                float alpha = 0f;
                if (ft > 3f)
                    alpha = (3.5f - ft) * 2f;
                else
                    alpha = (ft - 2.5f) * 4f;

                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(upgradeV, 0, new Vector2(1f, 1f) * scale * 4f, 0f, 1f, 1f, 1f, alpha * 0.5f);

                if (ft >= 2.9f && ft <= 3f)
                {
                    // In the last tenth before the swap, alpha climbs from 0 at 2.9 to 2 at 3; ft
                    // 2.95 gives 1. Cell 14 is drawn at 0 and at π radians for a mirrored flare.
                    alpha = (ft - 2.9f) * 20f;

                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 14, new Vector2(1f, 1f) * scale * 0.3f, 3.1415927f, 1f, 1f, 1f, alpha);
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 14, new Vector2(1f, 1f) * scale * 0.3f, 0f, 1f, 1f, 1f, alpha);

                    texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(upgradeV, 0, new Vector2(1f, 1f) * scale * 4f, 0f, 1f, 1f, 1f, alpha);
                }
            }

            // draw little orbs off the component of the new upgrade
            if (ft <= 3f)
            {
                // Wisps were respawned by UpdateUpgradeGlow on the same crossing of 3, so they are
                // drawn only from then on, and each one only while it is alive.
                for(int i = 0; i < this.upgradeWisp.Length; i++)
                {
                    if(this.upgradeWisp[i].frame > 0)
                        upgradeWisp[i].Draw(v, scale);
                }
            }

            // Leaves the caller an alpha-blended batch.
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Draws full-screen white fades in whatever batch is already open; it never switches blend
        /// mode.
        /// </summary>
        public void DrawBoatTransitions(character.Character c)
        {
            // A negative platform index means the character is on no platform, and the check keeps
            // the array index valid.
            if (c.platform > -1)
            {
                int iFrame = map.MapMgr.entityMgr.platform[c.platform].type;
                // Only platform types 4 and 5 fade, and only while active.
                if (iFrame == 4 || iFrame == 5)
                {
                    if (map.MapMgr.entityMgr.platform[c.platform].active)
                    {
                        float boatF = map.MapMgr.entityMgr.platform[c.platform].prog;
                        if (boatF > 3f)
                        {
                            // White alpha grows with prog past 3: prog 8 gives 0.5 and prog 13
                            // gives full white.
                            float boatFade = (boatF - 3f) / 10f;
                            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, boatFade));
                        }
                    }
                }
            }

            // boatInFrame is used directly as the alpha of a second white overlay, independent of
            // the platform fade, so both can stack.
            if (p.camMgr.boatInFrame > 0)
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, p.camMgr.boatInFrame));
        }

        /// <summary>
        /// Places a marker at the screen edge pointing toward p.lastSaltLoc when that point is off
        /// screen, spawns salt bits there, and fades the marker container in or out. lastSaltLoc is
        /// cleared at the end of each pass, so it must be supplied again every frame (directly or
        /// through lastSaltLocReserve) for the marker to stay.
        /// </summary>
        public void DrawSaltOwner(character.Character c)
        {
            bool showSaltBits = false;

            if (p.lastSaltLocReserve.X != 0 && p.lastSaltLocReserve.Y != 0)
                p.lastSaltLoc = p.lastSaltLocReserve;

            // show salt out of frame
            if (p.lastSaltLoc.X > 0 && p.lastSaltLoc.Y > 0)
            {
                // bottom center
                Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.lastSaltLoc + new Vector2(0, -40), 0);

                // actually off-screen
                if (screenLoc.X <= 0 || screenLoc.Y <= 0 || screenLoc.X >= MapEdit.ScrollManager.screenSize.X || screenLoc.Y >= MapEdit.ScrollManager.screenSize.Y)
                {
                    // Projects the target onto an ellipse inset 100 px from the screen edges. For
                    // example, on a 1920×1080 screen with the target far to the right on the
                    // centre row, the direction (−1, 0) is scaled by 860, which places the marker
                    // at (1820, 540).
                    Vector2 mouseDif = MapEdit.ScrollManager.screenSize / 2 - screenLoc;
                    mouseDif.Normalize();

                    mouseDif.X *= (MapEdit.ScrollManager.screenSize.X / 2 - 100);
                    mouseDif.Y *= (MapEdit.ScrollManager.screenSize.Y / 2 - 100);

                    screenLoc = MapEdit.ScrollManager.screenSize / 2 - mouseDif;

                    p.saltBitDrawLoc = screenLoc;

                    showSaltBits = true;
                }

                // reset location
                p.lastSaltLoc.X = p.lastSaltLoc.Y = 0f;
            }

            // is the ring stolen/removed?
            if (!c.stats.GetRingFlag(30))
                showSaltBits = false;

            // The container alpha rises by frameTime, so it reaches about 1 after roughly one
            // second and may overshoot slightly.
            if (showSaltBits)
            {
                // raise up bit container
                if (p.saltBitDrawAlpha < 1f)
                    p.saltBitDrawAlpha += Game1.frameTime;

                // spawn bits
                float compareSaltBitFrame = p.saltBitDrawFrame;
                // saltBitDrawFrame wraps within 0–1. A bit spawns each time its value times 20
                // changes whole number, which is about 20 spawns per second.
                p.saltBitDrawFrame += Game1.frameTime;
                if (p.saltBitDrawFrame > 1f)
                    p.saltBitDrawFrame -= 1f;

                if ((int)(compareSaltBitFrame * 20f) != (int)(p.saltBitDrawFrame * 20f))
                {
                    // Only the first free slot (frame ≤ 0) is used per spawn. If the pool is full,
                    // that spawn is skipped.
                    for (int i = 0; i < p.saltBit.Length; i++)
                    {
                        if (p.saltBit[i].frame <= 0)
                        {
                            p.saltBit[i].Init(p.saltBitDrawLoc);
                            break;
                        }
                    }
                }
            }
            else if (p.saltBitDrawAlpha > 0)
                p.saltBitDrawAlpha -= Game1.frameTime;
            
            // iterate through drawn salt bits
            for (int i = 0; i < p.saltBit.Length; i++)
            {
                // Live bits are drawn even after the marker hides, so they finish their life
                // instead of vanishing.
                if (p.saltBit[i].frame > 0)
                    p.saltBit[i].Draw();
            }

            // bit bg
            if (p.saltBitDrawAlpha > 0)
            {
                // Going by the parameter order used elsewhere, 0.45 fills the colour slots, not
                // the size. This gives a grey full-size disc under a small white core at 0.2 size.
                float scale = 0.45f;
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(p.saltBitDrawLoc, 0, new Vector2(1, 1), 0, scale, scale, scale, p.saltBitDrawAlpha * 0.65f);
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(p.saltBitDrawLoc, 0, new Vector2(1, 1) * 0.2f, 0, 1f, 1f, 1f, p.saltBitDrawAlpha * 0.6f);
            }
        }

        /// <summary>
        /// The factor ramps in over the first half second, since zoneEnterFrame above 2.5 gives (3
        /// − z) × 2 (z 2.75 gives 0.5). It holds at 1 down to 1, then follows z to 0. The banner
        /// sits at screen centre, 200·hd above bR.Y.
        /// </summary>
        public void DrawZoneTransition(Vector2 bR)
        {
            if (p.zoneEnterFrame > 0)
            {
                float factor = 1f;
                if (p.zoneEnterFrame > 2.5f)
                    factor = (3f - p.zoneEnterFrame) * 2f;
                else if (p.zoneEnterFrame > 1f)
                    factor = 1f;
                else
                    factor = p.zoneEnterFrame;

                // pixelate scale
                float hd = MapEdit.ScrollManager.GetHdFactor();

                Vector2 v = new Vector2(MapEdit.ScrollManager.screenSize.X / 2, bR.Y - 200 * hd);
                float scale = 1f;

                // area indexes both engStr and parenAreaStr, so both tables must cover every index
                // this lookup can return.
                int area = map.AreaCatalog.GetAreaIndexFromSpriteFlags(p.zoneEnter);                
                
                // entering the first zone
                if (p.zoneEnterFirstTime)
                {
                    // The first-time banner uses a fixed height of 300·hd, with a dark stretched
                    // backing (cell 0 at 8×1.5) and a dark flipped cell 14 drawn before the
                    // additive layers.
                    v.Y = 300f * hd;
                    texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(v, 0, new Vector2(8f, 1.5f) * hd, 0f, 0, 0, 0, factor * 0.25f);
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].DrawFlipped(v, 14, new Vector2(1f, 1f) * (1f + (3f - p.zoneEnterFrame) * 0.06f) * 0.5f * scale * hd, 0f, 0, 0, 0, factor * 0.1f);

                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    // Emblem scale grows slowly as the timer falls: 1 + (3 − z) × 0.05, which goes
                    // from 1 at z 3 to 1.15 at z 0.
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 13, new Vector2(1f, 1f) * (1f + (3f - p.zoneEnterFrame) * 0.05f) * 0.8f * scale * hd, 0f, 1f, 1f, 1f, factor * 0.45f);
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 14, new Vector2(1f, 1f) * (1f + (3f - p.zoneEnterFrame) * 0.06f) * 0.5f * scale * hd, 3.1415927f, 1f, 1f, 1f, factor * 0.125f);

                    // When language is non-zero, the banner moves up 32·hd, and a darkened plate
                    // plus a secondary area line are drawn under the main name.
                    if(Game1.language != 0)
                    {
                        v.Y -= 32f * hd;
                        // A 128×32 plate region with origin 60,16, stretched 4× wide and 0.7× tall
                        // behind the secondary line.
                        SpriteTools.sprite.Draw
                        (
                            hud.InterfaceRender.interfaceTex,
                            v + new Vector2(0f, 40f) * hd,
                            new Rectangle(640, 160, 128, 32),
                            new Color(0.6f, 0.6f, 0.6f, factor),
                            0,
                            new Vector2(60f, 16f),
                            new Vector2(4f, 0.7f) * scale * hd,
                            SpriteEffects.None,
                            1f
                        );
                        hud.Text.DrawText(map.AreaCatalog.parenAreaStr[area], v + new Vector2(0f, 60f) * hd, new Color(0.9f, 0.9f, 0.9f, factor), 0.75f * scale * hd, 1);
                    }
                    hud.Text.DrawBigText(map.AreaCatalog.engStr[area], v, new Color(1f, 1f, 1f, factor), 1f * scale * hd, 1);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
                else
                {
                    // The repeat-entry banner skips the dark backing, draws the emblem at half
                    // alpha in the alpha batch, and uses slightly smaller text and offsets than
                    // the first-time banner.
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(v, 13, new Vector2(1f, 1f) * (1f + (3f - p.zoneEnterFrame) * 0.05f) * 0.8f * scale * hd, 0f, 1f, 1f, 1f, factor * 0.5f);

                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    if (Game1.language != 0)
                    {
                        v.Y -= 32f * hd;
                        SpriteTools.sprite.Draw
                        (
                            hud.InterfaceRender.interfaceTex,
                            v + new Vector2(0f, 35f) * hd,
                            new Rectangle(640, 160, 128, 32),
                            new Color(0.6f, 0.6f, 0.6f, factor),
                            0,
                            new Vector2(60f, 16f),
                            new Vector2(4f, 0.7f) * scale * hd,
                            SpriteEffects.None,
                            1f
                        );
                        hud.Text.DrawText(map.AreaCatalog.parenAreaStr[area], v + new Vector2(0f, 55f) * hd, new Color(0.9f, 0.9f, 0.9f, factor), 0.7f * scale * hd, 1);
                    }
                    hud.Text.DrawBigText(map.AreaCatalog.engStr[area], v, new Color(1f, 1f, 1f, factor), 0.8f * scale * hd, 1);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
            }
        }

        /// <summary>
        /// shineFrame is runeGetFrame − 2. Positive values play the outward burst; negative values
        /// show the rune icon fading as the timer runs down. The anchor v is a world point 33·hd
        /// toward the facing side and 68·hd up, and vScr is its screen position.
        /// </summary>
        public void DrawRuneGet(character.Character c)
        {
            float hd = MapEdit.ScrollManager.GetHdFactor();

            Vector2 v = c.loc + new Vector2((c.face == 1 ? 1 : -1) * 33f * hd, -68f * hd);
            Vector2 vScr = MapEdit.ScrollManager.GetScreenLoc(v, 0);

            int idx = 0;
            // Maps runeImgIdx 0–3 to a 128-px column starting at x 384. Any other value leaves
            // column 0.
            switch (p.runeImgIdx)
            {
                case 0: idx = 3; break;
                case 1: idx = 1; break;
                case 2: idx = 0; break;
                case 3: idx = 2; break;
            }

            SpriteTools.End();
            SpriteTools.BeginAdditive();

            // shine out
            float shineFrame = p.runeGetFrame - 2f;
            // Three red-tinted glows spiral outward. Their angle is (i·2π/3 + s) × 2 × hd and
            // their radius is s × 200 × hd, and alpha falls from 0.1 as s grows.
            if (shineFrame > 0)
            {
                // get star glow for each of the three items
                for (int i = 0; i < 3; i++)
                {
                    float starR = 1f;
                    float starG = 0.25f;
                    float starB = 0.25f;
                    float starA = (i / 3f * 6.2831855f + shineFrame) * 2f * hd;
                    float starPos = shineFrame * 200f * hd;

                    texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(v + new Vector2((float)Math.Cos(starA), (float)Math.Sin(starA)) * starPos, 0), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], starA, starR, starG, starB, (1f - shineFrame / 5f) * 0.1f);
                }

                // circle light pulse
                float sF = 1 - shineFrame / 3f;
                // sF decays as 1 − s/3. For the first half second it is also multiplied by s/0.5
                // so it starts at 0; for example, s 0.25 gives about 0.46, and s 1.5 gives 0.5.
                if (shineFrame < 0.5f)
                    sF *= shineFrame / 0.5f;

                // Five rings of six thin streaks. Spin speed grows with the ring index and with (3
                // − s), so the streaks whirl fastest at the start. Each ring starts 100·hd plus
                // 20·hd per ring out and expands at (210 + 20·ir)·hd per second.
                for (int ir = 0; ir < 5; ir++)
                {
                    for (int iv = 0; iv < 6; iv++)
                    {
                        float starA = ((iv / 6f * 6.2831855f) + shineFrame) * (2f + (ir + 1) * 0.5f) * (1f + (3f - shineFrame) * 1f) * hd + ir * hd;
                        float starPos = (shineFrame * (210f * hd + ir * 20f * hd)) + 100f * hd + ir * 20f * hd;

                        texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(v + new Vector2((float)Math.Cos(starA), (float)Math.Sin(starA)) * starPos, 0), 0, new Vector2(0.1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], starA, 1, 0.5f, 1, sF * 0.2f);
                    }
                }

                // The centre glow shrinks as the burst runs, with size 3 − s.
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(v, 0), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (3f - shineFrame), 0f, 1f, 1f, 1f, sF * 0.1f);
            }

            // shine flares
            if (shineFrame > 0)
            {
                // Six copies of the rune icon drift out, with a fixed phase offset per index. Even
                // indices reach radius s × 100 and odd ones s × 200. g pulses with time and scales
                // each copy's alpha by (3 − s)/5.
                for (int i = 0; i < 6; i++)
                {
                    Vector2 itemV = MapEdit.ScrollManager.GetScreenLoc(v + new Vector2((float)Math.Cos((i / 6f * 6.2831855f) + shineFrame * -0.5f + (Math.Cos(i * 1.756) * 0.5 + 0.5)), (float)Math.Sin((i / 6f * 6.2831855f) + shineFrame * -0.5f + (Math.Sin(i * 2.756) * 0.5 + 0.5))) * shineFrame * (100 * (i % 2 + 1)), 0);
                
                    float g = (float)Math.Cos(i + shineFrame * 6) * 0.6f + 0.5f;

                    // Row 19 × 128 = 2432 is the same icon row drawn by the item block below.
                    SpriteTools.sprite.Draw
                    (
                        hud.InterfaceRender.itemsTex,
                        itemV,
                        new Rectangle(384 + idx * 128, 19 * 128, 128, 128),
                        new Color(1f, i * 0.1f + g * 0.3f, 0.1f, g * ((3f - shineFrame) / 5f)),
                        0,
                        new Vector2(64f, 64f) * hd,
                        MapEdit.ScrollManager.cannedDepth[0] * 0.25f * 1.2f,
                        SpriteEffects.None,
                        1f
                    );
                }
            }

            // subtle glow
            if (shineFrame < 0.1f)
            {
                // compareShineFrame equals runeGetFrame. Alpha rises from 0 to 1 between 2.1 and
                // 2.0 (2.05 gives 0.5) and holds 1 down to 1.9. From 1.9 to 1.8 the formula turns
                // negative and the alpha > 0 check skips it, so this pulse is visible only from
                // 2.1 to 1.9.
                float compareShineFrame = shineFrame + 2f;
                float alpha = shineFrame;

                if (compareShineFrame > 2f)
                    alpha = (2.1f - compareShineFrame) * 10f;
                else if (compareShineFrame > 1.9f)
                    alpha = 1f;
                else if (compareShineFrame > 1.8f)
                    alpha = (compareShineFrame - 1.9f) * 10f;
                else
                    alpha = 0f;

                if (alpha > 0)
                {
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(vScr, 10, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame)), 3.1415927f, 1f, 1f, 1f, alpha);
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(vScr, 11, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame)), 0f, 1f, 1f, 1f, alpha);
                }

                // Reused for the lasting glow: the same ramp above 2, then half the timer, so 1
                // gives 0.5, fading out by 0.
                if (compareShineFrame > 2f)
                    alpha = (2.1f - compareShineFrame) * 10f;
                else
                    alpha = compareShineFrame / 2;

                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(vScr, 10, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame) * 0.075f), 3.1415927f, 1f, 1f, 1f, alpha);
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(vScr, 18, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (1f + (0.1f - shineFrame) * 0.1f), 0f, 1f, 1f, 1f, alpha);
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(vScr, 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (1f + (0.1f - shineFrame) * 0.1f), 0f, 1f, 1f, 1f, alpha);
            }

            // item
            if (shineFrame < 0f)
            {
                // Icon alpha works out to runeGetFrame/4, which is 0.5 at 2 and 0 at 0. Both
                // identical draws fall in the additive batch, so their light adds.
                SpriteTools.sprite.Draw
                (
                    hud.InterfaceRender.itemsTex,
                    vScr,
                    new Rectangle(384 + idx * 128, 2432, 128, 128),
                    new Color(1f, 1f, 1f, ((shineFrame + 2f) / 2f) * 0.5f),
                    0f,
                    new Vector2(64f, 64f),
                    MapEdit.ScrollManager.cannedDepth[0] * 0.25f * 2f,
                    SpriteEffects.None,
                    1f
                );

                SpriteTools.sprite.Draw
                (
                    hud.InterfaceRender.itemsTex,
                    vScr,
                    new Rectangle(384 + idx * 128, 2432, 128, 128),
                    new Color(1f, 1f, 1f, ((shineFrame + 2f) / 2f) * 0.5f),
                    0f,
                    new Vector2(64f, 64f),
                    MapEdit.ScrollManager.cannedDepth[0] * 0.25f * 2f,
                    SpriteEffects.None,
                    1f
                );
            }

            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Same structure and timing as DrawRuneGet, centred 40 units above the character, with no
        /// hd factor on the offsets. It is driven by levelupFrame, and shineFrame is levelupFrame −
        /// 2.
        /// </summary>
        public void DrawLevelup(character.Character c)
        {
            SpriteTools.End();
            SpriteTools.BeginAdditive();

            // shine out
            float shineFrame = p.levelupFrame - 2f;
            if(shineFrame > 0)
            {
                // get star glow for each of the three items
                for(int i = 0; i < 3; i++)
                {
                    float starR = 1f;
                    float starG = 1f;
                    float starB = 1f;

                    // main color set
                    switch(i)
                    {
                        // Each of the three orbiting glows gets its own warm, green or blue tint.
                        case 0: starR = 1f; starG = 0.9f; starB = 0.8f; break;
                        case 1: starR = 0.8f; starG = 1f; starB = 0.8f; break;
                        case 2: starR = 0.8f; starG = 0.9f; starB = 1f; break;
                    }

                    float starA = (i / 3f * 6.2831855f + shineFrame) * 2f;
                    float starPos = shineFrame * 200f;

                    texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f) + new Vector2((float)Math.Cos(starA), (float)Math.Sin(starA)) * starPos, 0), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], starA, starR, starG, starB, (1f - shineFrame / 5f) * 0.1f);
                }

                // circle light pulse
                float sF = 1 - shineFrame / 3f;
                if (shineFrame < 0.5f)
                    sF *= shineFrame / 0.5f;

                for(int ir = 0; ir < 5; ir++)
                {
                    for(int iv = 0; iv < 6; iv++)
                    {
                        float starA = (iv / 6f * 6.2831855f + shineFrame) * (2f + (ir + 1) * 0.5f) * (1f + (3f - shineFrame) * 1f) + ir;
                        float starPos = shineFrame * (210f + ir * 20f) + 100f + ir * 20f;

                        texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f) + new Vector2((float)Math.Cos(starA), (float)Math.Sin(starA)) * starPos, 0), 0, new Vector2(0.1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], starA, 1f, 1f, 1f, sF * 0.2f);
                    }
                }

                // Unlike the rune version, the centre glow here uses the full sF as alpha.
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f), 0), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (3.0f - shineFrame), 0f, 1f, 1f, 1f, sF);
            }

            // subtle glow
            if(shineFrame < 0.1f)
            {
                // pulse
                float compareShineFrame = shineFrame + 2f;
                float alpha = shineFrame;

                // Same piecewise pulse as in DrawRuneGet: visible from 2.1 to 1.9 of the timer,
                // with negative results dropped by the check below.
                if (compareShineFrame > 2f)
                    alpha = (2.1f - compareShineFrame) * 10f;
                else if (compareShineFrame > 1.9f)
                    alpha = 1f;
                else if (compareShineFrame > 1.8f)
                    alpha = (compareShineFrame - 1.9f) * 10f;
                else
                    alpha = 0f;

                if (alpha > 0)
                {
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc, 0), 14, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame)), 3.1415927f, 1f, 1f, 1f, alpha);
                    texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc, 0), 13, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame)), 0f, 1f, 1f, 1f, alpha);
                }

                // rays out
                if (compareShineFrame > 2f)
                    alpha = (2.1f - compareShineFrame) * 10f;
                else
                    alpha = compareShineFrame / 2;

                // Cell 15 is drawn subtractively between additive layers, so dark rays cut through
                // the glow. The batch is then reopened additive.
                SpriteTools.End();
                SpriteTools.BeginSubtractive();

                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc, 0), 15, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame) * 0.05f), 0f, 1f, 1f, 1f, alpha);

                SpriteTools.End();
                SpriteTools.BeginAdditive();

                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc, 0), 14, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame) * 0.075f), 3.1415927f, 1f, 1f, 1f, alpha);
                texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc, 0), 13, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (0.8f + (0.1f - shineFrame) * 0.1f), 0f, 1f, 1f, 1f, alpha);
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f), 0), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (1f + (0.1f - shineFrame) * 0.1f), 0f, 1f, 1f, 1f, alpha);
            }

            SpriteTools.End();
            SpriteTools.BeginAlpha();

            // While shineFrame is between 0 and −0.1, sF scales the icon up from 0 (−0.05 gives
            // 0.5) so it pops in. After that it stays at size 1. The icon is drawn once in the
            // alpha batch and once additively at a slightly larger size, with alpha shrinking as
            // the timer runs out.
            if(shineFrame < 0f)
            {
                float sF = 1f;
                if (shineFrame > -0.1f)
                    sF = (0f - shineFrame) * 10f;

                hud.InterfaceRender.DrawItem(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f + shineFrame * 5f), 0), 294, 0f, ((shineFrame + 2f) / 2f) * 0.5f, MapEdit.ScrollManager.cannedDepth[0] * 0.45f * sF);

                SpriteTools.End();
                SpriteTools.BeginAdditive();
                hud.InterfaceRender.DrawItem(MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -40f + shineFrame * 5f), 0), 294, 1f, ((shineFrame + 2f) / 2f) * 2f, MapEdit.ScrollManager.cannedDepth[0] * 0.5f * sF);
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
        }

        /// <summary>
        /// Blacks out the screen as quitGameFrame falls: alpha (1 − q) × 5, full by q 0.8. Below
        /// 0.5, f = (0.5 − q)/0.08 runs from 0 to 6 as q drops to 0.02. Text lines appear at f 0,
        /// 1, 1.5 and 2, each fading in over 0.1, and all fade out together from f 5 to 6. For
        /// example, q 0.1 gives f 5, with every line fully shown.
        /// </summary>
        public void DrawDemoEnd()
        {
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, (1f - gamestate.GameStateManager.quitGameFrame) * 5f));

            if (gamestate.GameStateManager.quitGameFrame < 0.5f)
            {
                float f = (0.5f - gamestate.GameStateManager.quitGameFrame) / 0.08f;

                if (f < 6f)
                {
                    float offset = 50f;
                    float scale = 0.8f;

                    // Lines stack downward from 200 px above screen centre, at rows 1, 3, 4 and 5
                    // of a 50 px spacing.
                    Vector2 v = MapEdit.ScrollManager.screenSize / 2f + new Vector2(0f, -200f);
                    float factor = 1f;
                    if (f < 0.1f)
                        factor = f / 0.1f;
                    if (f > 5f)
                        factor = 6 - f;

                    hud.Text.DrawText(new System.Text.StringBuilder("Thanks for playing!"), v + new Vector2(0f, offset), new Color(1f, 1f, 1f, factor), scale, 1);

                    if (f > 1f)
                    {
                        factor = 1f;
                        if (f < 1.1f)
                            factor = (f - 1) / 0.1f;
                        if (f > 5f)
                            factor = 6 - f;

                        hud.Text.DrawText(new System.Text.StringBuilder("Follow Salt and Sanctuary at"), v + new Vector2(0f, offset * 3), new Color(1f, 1f, 1f, factor), scale, 1);

                        if (f > 1.5f)
                        {
                            factor = 1f;
                            if (f < 1.6f)
                                factor = (f - 1.5f) / 0.1f;
                            if (f > 5f)
                                factor = 6 - f;

                            hud.Text.DrawText(new System.Text.StringBuilder("www.studio.example"), v + new Vector2(0f, offset * 4), new Color(1f, 1f, 1f, factor), scale, 1);

                            if (f > 2f)
                            {
                                factor = 1f;
                                if (f < 2.1f)
                                    factor = (f - 2f) / 0.1f;
                                if (f > 5f)
                                    factor = 6 - f;

                                hud.Text.DrawText(new System.Text.StringBuilder("www.game.example"), v + new Vector2(0f, offset * 5), new Color(1f, 1f, 1f, factor), scale, 1);
                            }
                        }
                    }
                }
            }
        }
    }
}
