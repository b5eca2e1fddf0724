/*
 * Renders one frame for whichever game state is current (loading, credits, menu, or playing), then
 * draws the modal dialog, mouse cursor and saving/storage indicators on top. The in-game path
 * builds the picture in stages across shared static render targets: background and entities, then
 * water composited through auxTarg into mainTarg, then mainTarg tinted into sceneTarg, and finally
 * a bloom pass given the goal target, sceneTarg and lightTarg. Split-screen co-op repoints the
 * global ScrollManager at each player's camera, renders each player into a splitScreenTarg entry,
 * and blits the two halves side by side. Because every pass reuses the same static targets and
 * effects, each stage binds and clears its own target, and the order of passes matters wherever a
 * later pass samples an earlier target. A debug simple-draw mode swaps the full pipeline for a
 * shorter one with no tint, lighting or bloom.
 */
using MapEdit;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using ProjectTower.player.dialog.levels;
using ProjectTower.map;
using System;
using ProjectTower.texturesheet;
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.hud;
using ProjectTower.player;
using Microsoft.Xna.Framework;
using ProjectTower.gameservices;

namespace ProjectTower.game
{
    /// <summary>
    /// This class is the handler for all the drawing of the game. It's quite important!
    /// </summary>
    public class GameDraw
    {
        /// <summary>
        /// When set, DrawGame also routes the premultiplied-alpha pass (MapBlood.Prepare) through
        /// detailBloomTintEffect instead of pmaEffect.
        /// </summary>
        public static bool detailRenderMode;

        /// <summary>
        /// DateTime ticks (100 ns each) spent in the last timed draw pass, so 160000 means 16 ms;
        /// the full path sets it only when coopMode is false, while SimpleDrawGame sets it every
        /// time.
        /// </summary>
        public static long drawTicks;

        /// <summary>
        /// Shared intermediates: backTarg holds background layers, mainTarg the water-composited
        /// scene, sceneTarg the tinted result, lightTarg the glow light map, and auxTarg serves as
        /// scratch for the logo, water, refraction and dying bosses.
        /// </summary>
        public static RenderTarget2D lightTarg,mainTarg, backTarg, auxTarg, sceneTarg;
        /// <summary>
        /// Index 0 holds the main player's half and index 1 the co-op player's; entry i is blitted
        /// at X = half screen width * i.
        /// </summary>
        public static RenderTarget2D[] splitScreenTarg;

        /// <summary>
        /// Rebuilt at the start of every Draw from the current viewport size, so a viewport change
        /// is picked up on the next frame.
        /// </summary>
        public static Matrix MatrixTransform;

        /// <summary>
        /// May be null; every use checks it and falls back to a plain alpha batch.
        /// </summary>
        public static Effect mainEffect;
        /// <summary>
        /// Passed to MapBlood.Prepare unless detailRenderMode is set.
        /// </summary>
        public static Effect pmaEffect;

        /// <summary>
        /// Used as the tint effect for map layer draws in both the menu and the game; the full game
        /// path sets its DetailTexture every frame, so it must be loaded before that path runs.
        /// </summary>
        public static Effect detailBloomTintEffect;

        internal static void Draw(GameTime gameTime, GraphicsDevice GraphicsDevice)
        {
            // Orthographic projection with (0,0) at the top-left and (width,height) at the
            // bottom-right, so Y grows downward as in screen space.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, SpriteTools.sprite.GraphicsDevice.Viewport.Width,
                SpriteTools.sprite.GraphicsDevice.Viewport.Height, 0, 0f, 1f);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            MatrixTransform = projection * halfPixelOffset; // Combine matrices.

            // Runs before any state branch, every frame.
            DebugMgr.Draw();

            // States not handled here draw nothing in this switch, but the modal dialog and cursor
            // below are still drawn.
            switch (gamestate.GameStateManager.gameState)
            {
                case (gamestate.GameStateManager.GAME_STATE_LOADING):
                    Loader.Draw();
                    break;
                case (gamestate.GameStateManager.GAME_STATE_CREDITS):
                    Credits.Draw(GraphicsDevice);
                    break;
                case (gamestate.GameStateManager.GAME_STATE_MENU_INTRO):
                    DrawMenu(player.PlayerMgr.GetMainPlayer(), true, GraphicsDevice);
                    break;
                case (gamestate.GameStateManager.GAME_STATE_MENU):
                    DrawMenu(player.PlayerMgr.GetMainPlayer(), false, GraphicsDevice);
                    break;
                case (gamestate.GameStateManager.GAME_STATE_PLAYING):
                    // A negative coopPlayerIdx means single player: one full-screen pass with a
                    // null goal target, which in XNA means the back buffer.
                    if(gamestate.GameStateManager.coopPlayerIdx < 0)
                    {
                        DrawGame(player.PlayerMgr.GetMainPlayer(), null, false, GraphicsDevice);
                    }
                    else
                    {
                        Player p = player.PlayerMgr.GetMainPlayer();
                        Player p2 = player.PlayerMgr.GetCoopPlayer();
                        if (gamestate.GameStateManager.splitScreenCoopMode)
                        {
                            // Each half keeps full height and half width; for a 1920x1080 total
                            // each player gets 960x1080, and the second half is later blitted at X
                            // = 960.
                            MapEdit.ScrollManager.screenSize = new Vector2(MapEdit.ScrollManager.totalScreenSize.X / 2, MapEdit.ScrollManager.totalScreenSize.Y);

                            // ScrollManager is global, so it must be repointed at this player's
                            // camera before this player's DrawGame; UpdateCannedValues and the
                            // tL/bR corners are recomputed from the new scroll and zoom over the
                            // half-size screen.
                            MapEdit.ScrollManager.scroll = p.camMgr.scroll;
                            MapEdit.ScrollManager.zoom = p.camMgr.zoom;
                            MapEdit.ScrollManager.UpdateCannedValues();
                            MapEdit.ScrollManager.tL = MapEdit.ScrollManager.GetRealLoc(new Vector2(0, 0), 1);
                            MapEdit.ScrollManager.bR = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, 1);
                            MapEdit.ScrollManager.GetScreenLoc(CharMgr.character[p2.charIdx].loc);
                            DrawGame(p, splitScreenTarg[0], false, GraphicsDevice);

                            // Unbinds the split target; in XNA a render target cannot be sampled
                            // while it is still bound, and both halves are sampled below.
                            GraphicsDevice.SetRenderTarget(null);

                            // Same repointing for the co-op player, reusing the half-size screen
                            // set above.
                            MapEdit.ScrollManager.scroll = p2.camMgr.scroll;
                            MapEdit.ScrollManager.zoom = p2.camMgr.zoom;
                            MapEdit.ScrollManager.UpdateCannedValues();
                            MapEdit.ScrollManager.tL = MapEdit.ScrollManager.GetRealLoc(new Vector2(0, 0), 1);
                            MapEdit.ScrollManager.bR = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, 1);
                            DrawGame(p2, splitScreenTarg[1], false, GraphicsDevice);
                            GraphicsDevice.SetRenderTarget(null);

                            // Opaque batch because each half fully covers its area; the post-HUD
                            // then goes over the joined image in its own alpha batch.
                            SpriteTools.BeginOpaque();
                            for (int i = 0; i < 2; i++)
                            {
                                SpriteTools.sprite.Draw(splitScreenTarg[i], new Vector2(MapEdit.ScrollManager.screenSize.X * i, 0), Color.White);
                            }
                            SpriteTools.End();

                            SpriteTools.BeginAlpha();
                            hud.HUD.DrawPostHUD();
                            SpriteTools.End();
                        }
                        else
                        {
                            float indoorsDiff = (p2.camMgr.indoors - p.camMgr.indoors);
                            if (indoorsDiff < 0)
                            {
                                indoorsDiff = -indoorsDiff;
                            }
                            // Shared-screen co-op: one view follows the main player's camera and
                            // the whole frame goes to the back buffer; the co-op player's skill
                            // tree and HUD are handled inside DrawGame and DrawFinalOverlay.
                            MapEdit.ScrollManager.scroll = p.camMgr.scroll;
                            MapEdit.ScrollManager.zoom = p.camMgr.zoom;
                            MapEdit.ScrollManager.UpdateCannedValues();
                            MapEdit.ScrollManager.tL = MapEdit.ScrollManager.GetRealLoc(new Vector2(0, 0), 1);
                            MapEdit.ScrollManager.bR = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, 1);

                            DrawGame(player.PlayerMgr.GetMainPlayer(), null, false, GraphicsDevice);

                            SpriteTools.BeginAlpha();
                            hud.HUD.DrawPostHUD();
                            SpriteTools.End();
                        }
                    }   
                    break;
            }

            
            // Drawn for every game state, after that state's own drawing so it sits on top.
            hud.HUD.DrawModalDialog();

            // Cursor and indicators appear only once loading has finished; both indicators use the
            // same spot, 100 px in from the right edge of ScrollManager.screenSize and 100 px
            // down.
            if (gamestate.Loader.loaded)
            {
                MouseMgr.Draw();
                if (gamestate.GameStateManager.savingFrame > 0)
                {
                    hud.HUD.DrawSaving(gamestate.GameStateManager.savingFrame,new Vector2(MapEdit.ScrollManager.screenSize.X - 100, 100));
                }
                if (storage.StorageJobMgr.busy)
                {
                    hud.HUD.DrawStorage(gamestate.GameStateManager.storageFrame, new Vector2(MapEdit.ScrollManager.screenSize.X - 100, 100));
                }
            }
            // Called whether or not loading has finished.
            MouseMgr.EndDraw();
        }

        /// <summary>
        /// Renders the menu backdrop with the same layered scheme as the game but with indoors
        /// fixed at 0, tints it through mainEffect into sceneTarg, optionally overlays the logo,
        /// blooms it, then draws the menu, version info and quit fade on top.
        /// </summary>
        private static void DrawMenu(player.Player p, bool logo, GraphicsDevice GraphicsDevice)
        {
            Effect tempTintEffect = detailBloomTintEffect;
            float indoors = 0;
            // The character-creation preview is prepared when the current menu level is 3 or the
            // current level's showParent is 3, before backTarg is bound for the backdrop.
            if (p.menuMgr.curLev == 3 || p.menuMgr.menuLevel[p.menuMgr.curLev].showParent == 3)
            {
                p.menuMgr.PrepareCreateCharacter(p, GraphicsDevice);
            }
            if (logo)
            {
                // The logo is prepared into auxTarg here and read back after sceneTarg is done.
                LogoRender.Prepare(p, GraphicsDevice, auxTarg);
            }

            // The backdrop layers go into backTarg, which is cleared to black first.
            GraphicsDevice.SetRenderTarget(backTarg);
            GraphicsDevice.Clear(Color.Black);
            
            SpriteTools.BeginPMAlpha();
            MapMgr.DrawBack(tempTintEffect, 1 - indoors, p);
            SpriteTools.End();

            SpriteTools.BeginAlpha();
            float an = (0.2f + LogoRender.logoAlpha);
            an = (0.2f );
            // Covers the whole screen with nullTex tinted at 0.2 grey and 0.7 alpha, then draws
            // the menu inside the backdrop before the particles.
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(an, an, an, 0.7f));
            MapEdit.ScrollManager.GetHdFactor();
            p.menuMgr.Draw(1, new Rectangle());

            // Particles are grouped by blend state: layers 1, 0 and 2 use alpha, subtractive and
            // additive, then layers 4, 3 and 5 repeat that grouping, matching the game path.
            particles.ParticleManager.Draw(1);
            p.camMgr.dotsMgr.DrawBack();
            SpriteTools.End();
            SpriteTools.BeginSubtractive();
            particles.ParticleManager.Draw(0);
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            particles.ParticleManager.Draw(2);
            SpriteTools.End();

            SpriteTools.BeginAlpha();
            particles.ParticleManager.Draw(4);
            SpriteTools.End();
            SpriteTools.BeginSubtractive();
            particles.ParticleManager.Draw(3);
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            particles.ParticleManager.Draw(5);
            SpriteTools.End();

            // Water is updated from map layer 5 and prepared from backTarg before mainTarg is
            // bound.
            director.Water.Update(MapMgr.GetMap().layer[5], 5, MapMgr.map, p);
            director.Water.Prepare(backTarg);

            // mainTarg is cleared to opaque black, then backTarg is copied in opaquely so water
            // and foreground can draw over it.
            GraphicsDevice.SetRenderTarget(mainTarg);
            GraphicsDevice.Clear(new Color(0, 0, 0, 1));

            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(backTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();

            director.Water.Draw();

            SpriteTools.BeginPMAlpha();
            // indoors is 0 here, so only the outdoor foreground draws at weight 1; the indoor
            // branch mirrors DrawGame's blending.
            if (indoors < 1)
            {
                MapMgr.DrawFore(tempTintEffect, 1 - indoors, p);
            }
            if (indoors > 0)
            {
                MapMgr.DrawIndoorFore(tempTintEffect, indoors, p);
            }
            SpriteTools.End();
            SpriteTools.BeginAlpha();
            p.camMgr.dotsMgr.DrawFore();
            SpriteTools.End();

            GraphicsDevice.SetRenderTarget(sceneTarg);
            GraphicsDevice.Clear(new Color(0, 0, 0, 1));
            // With mainEffect present, its SampleTexture is mainTarg, the same texture the batch
            // draws, so the effect samples the scene it is tinting.
            if (mainEffect != null)
            {
                LayerTintCatalog.PrepareMenuEffect(mainEffect);
                mainEffect.Parameters["SampleTexture"].SetValue(mainTarg);
                SpriteTools.BeginAlpha(mainEffect);
                
            }
            else
            {
                SpriteTools.BeginAlpha();
            }
            SpriteTools.sprite.Draw(mainTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();
            // Finalize runs only after the batch has ended, pairing with PrepareMenuEffect.
            if (mainEffect != null)
            {
                LayerTintCatalog.Finalize(1, 1, 1);
            }

            if (logo)
            {
                // The logo prepared into auxTarg at the start is drawn here, after the tinted
                // scene and before bloom.
                LogoRender.Draw(auxTarg);
            }
            
            // Bloom gets a null goal target, as the single-screen game path does, with sceneTarg
            // as input and lightTarg for light.
            BloomComponent.Draw(null, sceneTarg, lightTarg);
            SpriteTools.BeginAlpha();
            // The menu is drawn a second time here, on top of the bloomed image, together with the
            // version info.
            p.menuMgr.Draw(1, new Rectangle());
            
            p.menuMgr.DrawVersionInfo();

            // Quit fade alpha is 1 - quitFrame, so quitFrame 0.25 gives a 75% black overlay.
            if (gamestate.GameStateManager.quitFrame > 0)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0, 0, 0, 1-gamestate.GameStateManager.quitFrame));
            }
            SpriteTools.End();
            

        }

        /// <summary>
        /// Only prepares the logo, into backTarg rather than the auxTarg used by DrawMenu.
        /// </summary>
        private void DrawIntro(player.Player p, GraphicsDevice GraphicsDevice)
        {
            
            LogoRender.Prepare(p, GraphicsDevice, backTarg);
        }

        /// <summary>
        /// Runs either the simple or the full pipeline for player p. In the full pipeline, goalTarg
        /// is handed to the bloom pass (null for the single-screen case). With coopMode, indoors is
        /// forced from the main player's layer and restored at the end, and only the non-coop case
        /// draws the final overlay and records drawTicks.
        /// </summary>
        private static void DrawGame(player.Player p, RenderTarget2D goalTarg, bool coopMode, GraphicsDevice GraphicsDevice)
        {
            // Blood grids are reset every frame before either pipeline runs.
            director.MapBlood.ResetGrids();
            if (debug.DebugMgr.simpleDraw)
            {
                SimpleDrawGame(p, goalTarg, coopMode, GraphicsDevice);
            }
            else
            {
                Effect tempTintEffect = detailBloomTintEffect;
                Effect tempPMAEffect = pmaEffect;

                // DetailTexture is set every full frame, whatever detailRenderMode is.
                detailBloomTintEffect.Parameters["DetailTexture"].SetValue(LayerTintCatalog.parchmentTex);
                // tempTintEffect already equals detailBloomTintEffect, so this mode changes only
                // the effect used for the premultiplied-alpha pass.
                if (detailRenderMode)
                {
                    tempTintEffect = detailBloomTintEffect;
                    tempPMAEffect = detailBloomTintEffect;
                }
                // Timing start; the interval is closed after DrawFinalOverlay, so it includes the
                // HUD and debug overlay.
                long time = DateTime.UtcNow.Ticks;
                // Composite preparation runs before any scene target is bound here.
                PrepareCompositeTargs(p, tempPMAEffect, GraphicsDevice);
                if (p.dialog.menuMgr.active)
                {

                    // Dialog menu levels 6 and 7 both prepare menuLevel[6], which must hold a
                    // MenuSkillTree for the cast to succeed.
                    if (p.dialog.menuMgr.curLev == 6 || p.dialog.menuMgr.curLev == 7)
                    {
                        ((MenuSkillTree)p.dialog.menuMgr.menuLevel[6]).Prepare(GraphicsDevice, p);
                    }
                }
                // In shared-screen co-op the co-op player's skill tree is prepared every frame,
                // whatever that player's menu state.
                if (gamestate.GameStateManager.coopPlayerIdx > -1 && !gamestate.GameStateManager.splitScreenCoopMode)
                {
                    Player v = player.PlayerMgr.GetCoopPlayer();
                    ((MenuSkillTree)v.dialog.menuMgr.menuLevel[6]).Prepare(GraphicsDevice, v);
                }

                // Character sequences are prepared before backTarg is bound for the scene.
                gameservices.charSequence.CharSequenceMgr.Prepare(GraphicsDevice);

                GraphicsDevice.SetRenderTarget(backTarg);
                GraphicsDevice.Clear(Color.Black);

                SpriteTools.BeginAlpha();
                // Saved so the coopMode override below can be undone once the frame is drawn.
                float indoorsTmp = p.camMgr.indoors;
                // coopMode forces indoors to the opposite of the main player's current layer: 0 if
                // that layer is indoors, otherwise 1, so there is no blended value.
                if (coopMode)
                {
                    if (LayerTintCatalog.layerTintData[gamestate.GameStateManager.GetMainPlayer().camMgr.curLayer].indoors)
                    {
                        p.camMgr.indoors = 0;
                    }
                    else
                    {
                        p.camMgr.indoors = 1;
                    }
                }

                // indoors is a 0..1 blend weight; at 0.25 the outdoor back draws at 0.75 and the
                // indoor back at 0.25, while at exactly 0 or 1 only one of them draws.
                if (p.camMgr.indoors < 1)
                {
                    MapMgr.DrawBack(tempTintEffect, 1 - (p.camMgr.indoors), p);
                }
                if (p.camMgr.indoors > 0)
                {
                    MapMgr.DrawIndoorBack(tempTintEffect, p.camMgr.indoors, p);
                }
                SpriteTools.End();

                // Blood is drawn twice with the last argument 1 here and 0 below, around the
                // background additives and sanctuary back.
                director.MapBlood.Draw(p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame, 1);


                MapMgr.DrawBackAdditives(p.camMgr.indoors, p.camMgr.prevLayer, p.camMgr.curLayer, p.camMgr.layerTransitionFrame);

                SpriteTools.BeginAlpha();
                MapMgr.sanctuaryMgr.DrawMapBack(p.camMgr.indoors);

                //Where the dots of clean mode are drawn
                p.camMgr.dotsMgr.DrawBack();

                // Draw the particles between the background and the middle layers
                particles.ParticleManager.indoors = p.camMgr.indoors > .9f;
                SpriteTools.End();

                director.MapBlood.Draw(p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame, 0);

                // Entities and the first three particle layers draw after the blood pass and
                // before refraction.
                DrawForeEntities(p, tempTintEffect, tempPMAEffect);

                // Refraction takes both auxTarg and backTarg, after the background and entity
                // passes above.
                director.RefractDraw.Draw(auxTarg, backTarg);

                map.pickups.SaltStatueMgr.Draw();

                

                // HOW THE HEROES ARE DRAWN
                SpriteTools.BeginAlpha();
                // Heroes, sanctuary characters and alpha particle layer 4 share one alpha batch;
                // subtractive layer 3 and additive layer 5 follow in their own batches.
                smash.SmashMgr.Draw();
                gameservices.messages.BottleMessageMgr.Draw();

                CharMgr.DrawSanctuaryChars();

                MapMgr.sanctuaryMgr.DrawFore(p.camMgr.indoors);
                CharMgr.Draw();

                particles.ParticleManager.Draw(4);
                SpriteTools.End();

                SpriteTools.BeginSubtractive();
                particles.ParticleManager.Draw(3);
                SpriteTools.End();
                SpriteTools.BeginAdditive();
                particles.ParticleManager.Draw(5);
                SpriteTools.End();

                MapMgr.DrawPortals(p);

                // Water is again updated from map layer 5, but prepared from auxTarg here rather
                // than backTarg as in the menu.
                director.Water.Update(MapMgr.GetMap().layer[5], 5, MapMgr.map, p);
                director.Water.Prepare(auxTarg);

                // mainTarg is cleared to opaque black and auxTarg is copied in opaquely before
                // water and foreground go over it.
                GraphicsDevice.SetRenderTarget(mainTarg);
                GraphicsDevice.Clear(new Color(0,0,0,1));

                SpriteTools.BeginOpaque();
                SpriteTools.sprite.Draw(auxTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White);
                SpriteTools.End();

                director.Water.Draw();

                // The foreground uses the same indoor/outdoor weighting as the background.
                SpriteTools.BeginPMAlpha();
                if (p.camMgr.indoors < 1)
                {
                    MapMgr.DrawFore(tempTintEffect, 1 - (p.camMgr.indoors), p);
                }
                if (p.camMgr.indoors > 0)
                {
                    MapMgr.DrawIndoorFore(tempTintEffect, p.camMgr.indoors, p);
                }
                SpriteTools.End();
                SpriteTools.BeginAlpha();


                //Where the dots of clean mode are drawn
                p.camMgr.dotsMgr.DrawFore();

                //Where the dots of detail creation are drawn
                MapMgr.map.mapEditDraw.DrawCol();

                // Layer overlays appear only with the showCol debug flag, while DrawCol above runs
                // every frame.
                if (debug.DebugMgr.showCol)
                {
                    MapMgr.map.mapEditDraw.DrawLayers();
                }
                SpriteTools.End();

                //
                // LIGHTING
                //

                MapMgr.glowMgr.alpha = LayerTintCatalog.layerTintData[p.camMgr.prevLayer].lightMap + (LayerTintCatalog.layerTintData[p.camMgr.curLayer].lightMap - LayerTintCatalog.layerTintData[p.camMgr.prevLayer].lightMap) * p.camMgr.layerTransitionFrame;
                // Glow alpha is lerped between the previous and current layer's lightMap by
                // layerTransitionFrame; e.g. prev 0.2, current 1.0, frame 0.5 gives 0.6. The light
                // map is prepared into lightTarg only when that alpha is positive.
                if (MapMgr.glowMgr.alpha > 0)
                {
                    MapMgr.glowMgr.Prepare(Textures.tex[particles.ParticleManager.spritesTexIdx], lightTarg);
                }
                // sceneTarg receives mainTarg through mainEffect, or through a plain alpha batch
                // when there is no effect.
                GraphicsDevice.SetRenderTarget(sceneTarg);
                GraphicsDevice.Clear(new Color(0, 0, 0, 1));

                if (mainEffect != null)
                {
                    LayerTintCatalog.PrepareMainEffect(mainEffect, p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame, p);
                    mainEffect.Parameters["SampleTexture"].SetValue(mainTarg);
                    SpriteTools.BeginAlpha(mainEffect);
                }
                else
                {
                    SpriteTools.BeginAlpha();
                }

                // May be null, which the condition below checks before reading loc.
                Character playerCharacter = CharMgr.GetPlayerCharacter(p);

                // The thresholds are 52000 and 49900 world units, 2100 apart.
                float boundsXDesignated = (5200 * 10), boundsYDesignated = 4990 * 10;

                // Below Y = 49900 the scene turns about the screen centre: zCameraMag = (Y -
                // 49900) / 2100, capped at 1. For example Y = 50950 gives 0.5 and a rotation of
                // -π/2, and Y of 52000 or more gives -π, upside down.
                if (playerCharacter != null && playerCharacter.loc.Y > boundsYDesignated)
                {
                    float zCameraMag = (playerCharacter.loc.Y - boundsYDesignated) / (boundsXDesignated - boundsYDesignated);
                    if (zCameraMag > 1)
                    {
                        zCameraMag = 1;
                    }

                    SpriteTools.sprite.Draw(mainTarg, ScrollManager.screenSize / 2,
                        new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),
                        Color.White, -(zCameraMag * 3.1415926535f), ScrollManager.screenSize / 2, 1, SpriteEffects.None, 1);
                }
                else if (p.camMgr.ocean)
                {

                    // The ocean sway rotates by cos(map.delta) * 0.05 rad, so it stays within
                    // ±0.05 rad (about ±2.9°) about the screen centre.
                    SpriteTools.sprite.Draw(mainTarg, ScrollManager.screenSize / 2,
                        new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),
                        Color.White, ((float)Math.Cos(MapMgr.map.delta)) * 0.05f, ScrollManager.screenSize / 2, 1, SpriteEffects.None, 1);
                }
                else
                {
                    SpriteTools.sprite.Draw(mainTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White);
                }
                SpriteTools.End();
                //
                // DONE LIGHTING
                //
                if (MapMgr.glowMgr.alpha > 0)
                {
                    // The glow goes over sceneTarg after the tinted scene, only when the lerped
                    // alpha is positive.
                    MapMgr.glowMgr.Draw(lightTarg);
                }

                // Finalize pairs with PrepareMainEffect and runs after the batch has ended.
                if (mainEffect != null)
                {
                    LayerTintCatalog.Finalize(p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame, p);
                }

                //
                // BLANK OUT THE SCREEN FOR PRESENT-EVERYTHING-IN-BLACK-AND-WHITE-MODE (Like during boss battle toast)
                //

                if (gamestate.BossToast.needsTarg && gamestate.BossToast.frame < 4)
                {
                    // While the boss toast needs a target and its frame is below 4, the bloomed
                    // scene and glow are also rendered into toastTarg; clearing needsTarg stops
                    // this until it is set again.
                    BloomComponent.Draw(gamestate.BossToast.toastTarg, sceneTarg, lightTarg);
                    // Have to do lighting for the boss toast
                    if (MapMgr.glowMgr.alpha > 0)
                    {
                        MapMgr.glowMgr.Draw(lightTarg);
                    }
                    gamestate.BossToast.needsTarg = false;
                }

                if (director.CharEffects.dyingBossMode)
                {
                    // Dying bosses are drawn alone into a cleared auxTarg; DrawBlastTarg then
                    // combines sceneTarg and auxTarg with backTarg bound, and bloom reads backTarg
                    // instead of sceneTarg.
                    GraphicsDevice.SetRenderTarget(auxTarg);
                    GraphicsDevice.Clear(new Color(0, 0, 0, 1));
                    SpriteTools.BeginAlpha();
                    CharMgr.DrawDyingBosses();
                    SpriteTools.End();

                    GraphicsDevice.SetRenderTarget(backTarg);

                    director.CharEffects.DrawBlastTarg(director.CharEffects.dyingBossVal, sceneTarg, auxTarg);
                    BloomComponent.Draw(goalTarg, backTarg, lightTarg);
                }
                else
                {
                    BloomComponent.Draw(goalTarg, sceneTarg, lightTarg);
                }

                // Co-op passes restore the saved indoors value and skip the overlay and timing;
                // single passes draw the overlay and then record drawTicks.
                if (coopMode)
                {
                    p.camMgr.indoors = indoorsTmp;
                }
                else
                {
                    DrawFinalOverlay(p);
                    drawTicks = DateTime.UtcNow.Ticks - time;
                }
            }
        }

        /// <summary>
        /// Draws the HUD for p, plus the co-op player's HUD in shared-screen co-op, the layer tint
        /// tool when layerWorkMode is on, and debug output, all in one alpha batch; the boss toast
        /// is drawn afterwards.
        /// </summary>
        private static void DrawFinalOverlay(player.Player p)
        {
            SpriteTools.BeginAlpha();
            hud.HUD.Draw(p);
            if (gamestate.GameStateManager.coopPlayerIdx > -1 && !gamestate.GameStateManager.splitScreenCoopMode)
            {
                    hud.HUD.Draw(player.PlayerMgr.player[gamestate.GameStateManager.coopPlayerIdx]);
            }
            if (DebugMgr.layerWorkMode)
            {
                LayerTintCatalog.DrawWorkingLayerTint();
            }
            DrawDebug();
            SpriteTools.End();


            if (!gamestate.BossToast.needsTarg && gamestate.BossToast.active)
            {
                // This is for when gamestate.BossToast is waiting to be drawn, but hasn't
                // been prepared for this frame.
                // Otherwise, the gamestate.BossToast as a whole get's drawn in with the BloomComponent.
                // No need to do it all twice.
                gamestate.BossToast.Draw();
            }
        }

        /// <summary>
        /// Called from DrawGame before any scene target is bound, with the effect chosen by
        /// detailRenderMode.
        /// </summary>
        private static void PrepareCompositeTargs(player.Player p, Effect tempPMAEffect, GraphicsDevice GraphicsDevice)
        {
            // Draws the blood and the liquid effects on tileset textures.
            director.MapBlood.Prepare(p, tempPMAEffect);

            // Creates all Salt Statue tile parts from NEW buried Salt Statues
            if (map.pickups.SaltStatueMgr.needsSaltStatue)
            {
                map.pickups.SaltStatueMgr.ProcessSaltStatues(GraphicsDevice);
            }
        }

        /// <summary>
        /// Foreground additives come first, then entities for layer 5 at weight 1 - indoors and
        /// layer 15 at weight indoors, then the sanctuary and particle layers 1, 0 and 2, each in
        /// its matching blend batch.
        /// </summary>
        private static void DrawForeEntities(player.Player p, Effect tempTintEffect, Effect tempPMAEffect)
        {
            MapMgr.DrawForeAdditives(p.camMgr.indoors, p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame);

            SpriteTools.BeginAlpha();

            if (p.camMgr.indoors < 1)
            {
                MapMgr.entityMgr.Draw(MapMgr.map, 5, 1 - p.camMgr.indoors);
            }

            if (p.camMgr.indoors > 0)
            {
                MapMgr.entityMgr.Draw(MapMgr.map, 15, p.camMgr.indoors);
            }

            MapMgr.sanctuaryMgr.Draw(p.camMgr.indoors);
            particles.ParticleManager.Draw(1);
            SpriteTools.End();

            SpriteTools.BeginSubtractive();
            particles.ParticleManager.Draw(0);
            SpriteTools.End();

            SpriteTools.BeginAdditive();
            particles.ParticleManager.Draw(2);
            SpriteTools.End();
        }

        /// <summary>
        /// A shorter pipeline with no tint effects, blood, refraction, lighting or bloom: the scene
        /// is built in auxTarg, copied into goalTarg (the back buffer when null, per XNA), water
        /// and foreground go over it, and the HUD and debug output are drawn straight into
        /// goalTarg.
        /// </summary>
        private static void SimpleDrawGame(player.Player p, RenderTarget2D goalTarg, bool coopMode, GraphicsDevice GraphicsDevice)
        {
            long time = DateTime.UtcNow.Ticks;

            GraphicsDevice.SetRenderTarget(auxTarg);
            GraphicsDevice.Clear(Color.Black);
            
            SpriteTools.BeginPMAlpha();
            // The same coopMode indoors override as in DrawGame, applied between an empty
            // begin/end pair.
            if (coopMode)
            {
                if (LayerTintCatalog.layerTintData[gamestate.GameStateManager.GetMainPlayer().camMgr.curLayer].indoors)
                {
                    p.camMgr.indoors = 0;
                }
                else
                {
                    p.camMgr.indoors = 1;
                }
            }
            SpriteTools.End();

            SpriteTools.BeginAlpha();

            MapMgr.sanctuaryMgr.DrawMapBack(p.camMgr.indoors);
            // Map layers 5–6 are drawn for outdoors and 15–16 for indoors, each weighted by its
            // share of indoors.
            if (p.camMgr.indoors < 1)
            {
                MapMgr.map.Draw(5, 6, MapMgr.glowMgr, null, 1 - (p.camMgr.indoors), p);
            }

            if (p.camMgr.indoors > 0)
            {
                MapMgr.map.Draw(15, 16, MapMgr.glowMgr, null, p.camMgr.indoors, p);
            }
            SpriteTools.End();
            SpriteTools.BeginAlpha();

            //Where the dots of clean mode are drawn
            p.camMgr.dotsMgr.DrawBack();

            // Draw the particles between the background and the middle layers
            particles.ParticleManager.indoors = p.camMgr.indoors > .9f;

            if (p.camMgr.indoors < 1)
            {
                MapMgr.entityMgr.Draw(MapMgr.map, 5, 1 - p.camMgr.indoors);
            }

            if (p.camMgr.indoors > 0)
            {
                MapMgr.entityMgr.Draw(MapMgr.map, 15, p.camMgr.indoors);
            }

            particles.ParticleManager.Draw(1);
            smash.SmashMgr.Draw();

            MapMgr.sanctuaryMgr.Draw(p.camMgr.indoors);
            SpriteTools.End();
            
            SpriteTools.BeginSubtractive();
            particles.ParticleManager.Draw(0);
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            particles.ParticleManager.Draw(2);
            SpriteTools.End();
            SpriteTools.BeginAlpha();

            CharMgr.DrawSanctuaryChars();

            MapMgr.sanctuaryMgr.DrawFore(p.camMgr.indoors);
            CharMgr.Draw();
            particles.ParticleManager.Draw(4);

            SpriteTools.End();
            SpriteTools.BeginSubtractive();
            particles.ParticleManager.Draw(3);
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            particles.ParticleManager.Draw(5);
            SpriteTools.End();
            MapMgr.DrawPortals(p);

            director.Water.Update(MapMgr.GetMap().layer[5], 5, MapMgr.map, p);
            director.Water.Prepare(auxTarg);
            
            // The final composite targets goalTarg directly instead of passing through mainTarg
            // and sceneTarg.
            GraphicsDevice.SetRenderTarget(goalTarg);
            GraphicsDevice.Clear(new Color(0,0,0,1));

            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(auxTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();

            director.Water.Draw();
            
            SpriteTools.BeginPMAlpha();
            if (p.camMgr.indoors < 1)
            {
                // A null effect is passed, so the foreground draws untinted in this mode.
                MapMgr.DrawFore(null, 1 - (p.camMgr.indoors), p);
            }
            if (p.camMgr.indoors > 0)
            {
                MapMgr.DrawIndoorFore(null, p.camMgr.indoors, p);
            }
            SpriteTools.End();
            SpriteTools.BeginAlpha();

            //Where the dots of clean mode are drawn
            p.camMgr.dotsMgr.DrawFore();
            // The HUD for p only, with no co-op HUD or boss toast in this path.
            hud.HUD.Draw(p);

            DrawDebug();

            SpriteTools.End();
            // Covers the whole simple pass, HUD and debug included, whatever coopMode is.
            drawTicks = DateTime.UtcNow.Ticks - time;
        }

        /// <summary>
        /// Both callers invoke this inside an already open alpha batch, so it only issues sprite
        /// draws and never begins or ends one.
        /// </summary>
        private static void DrawDebug()
        {
            if (debug.DebugMgr.perfMode)
            {
                debug.PerfMgr.Draw();
            }
            if (debug.DebugMgr.showFPS)
            {
                DebugMgr.DrawFPS();
            }

            // The playthrough is drawn only when it exists and is active, so a null playthrough is
            // skipped.
            if (DebugMgr.playthrough != null && DebugMgr.playthroughActive)
            {
                DebugMgr.playthrough.Draw();
            }

            // Walks every player slot and draws the debug overlay only for active players.
            for (int i = 0; i < player.PlayerMgr.player.Length; i++)
            {
                if (player.PlayerMgr.player[i].active)
                {
                    player.PlayerMgr.player[i].debug.Draw();
                }
            }
        }
    }
}
