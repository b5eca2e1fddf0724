/*
 * Runs one frame of game logic and is meant to be called once per frame with the game and its
 * timing. Shared services, input and (once loading has finished) sound update first. Next the
 * frame's elapsed seconds become Game1.frameTime, which each active slowdown multiplies in turn,
 * while Game1.realTime keeps the unscaled value. The current GameStateManager.gameState then
 * chooses the loader, menu, gameplay or credits update. Storage jobs and the modal dialog run
 * last, whatever the state.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

using ProjectTower;
using ProjectTower.gameservices;
using ProjectTower.texturesheet;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.debug;
using MapEdit;

namespace ProjectTower.game {
    public class GameUpdate {
        /// <summary>
        /// Timestamps in DateTime ticks (100 ns each); UpdateGame sets auxTicks, and the
        /// differences between these fields are reported to PerfMgr in seconds.
        /// </summary>
        public static long auxTicks = DateTime.UtcNow.Ticks;
        public static long nextTicks = DateTime.UtcNow.Ticks;
        public static long nextTicks2 = DateTime.UtcNow.Ticks;
        public static void Update(Game1 game1, GameTime gameTime) {


            ProjectTower.steam.SteamServiceMgr.Update((float) gameTime.ElapsedGameTime.TotalSeconds);
            GameStateManager.activeFocus = game1.IsActive;

            MouseMgr.Update();
            GlobalInputMgr.Update();

            if (Loader.loaded)
                ProjectTower.audio.Sound.Update();

            Game1.fastForwardMode = false;
            Game1.frameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Kept before any scaling, so storage jobs always advance by the real elapsed time.
            Game1.realTime = Game1.frameTime;
            // The slowdowns below multiply together, e.g. 1/60 s ≈ 0.0167 becomes 0.00167 while
            // flashing, and 0.00042 if gameplay slowTime is also active.
            if (GameStateManager.flashingEndFrame > 0f) {
                Game1.frameTime *= 0.1f;
            }


            if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING && Game1.slowTime > 0f) {
                // The countdown uses the already-scaled frameTime, so an active flash also makes
                // this slowdown last longer in real time.
                Game1.slowTime -= Game1.frameTime;
                Game1.frameTime *= 0.25f;
            }

            if (GameStateManager.savingFrame > 0f) {
                GameStateManager.savingFrame -= Game1.frameTime;
            }

            if (ProjectTower.storage.StorageJobMgr.busy) {
                GameStateManager.storageFrame += Game1.frameTime;
                // Wraps the counter into [0, 2π) so it can be used as an angle.
                if (GameStateManager.storageFrame > (float)(Math.PI * 2.0)) {
                    GameStateManager.storageFrame -= (float)(Math.PI * 2.0);
                }
            }
            ProjectTower.debug.DebugMgr.Update();
            if (DebugMgr.slowmo) {
                // Any of four gamepads holding the left stick click slows time; the break keeps
                // the factor from being applied more than once.
                for (int a = 0; a < 4; a++) {
                    if (GamePad.GetState((PlayerIndex)a).Buttons.LeftStick == ButtonState.Pressed) {

                        Game1.frameTime *= 0.1f;
                        break;
                    }
                }
            }


            // Unlike Game1.slowTime, this slowdown applies in every game state.
            if (GameStateManager.slowTime > 0f) {
                GameStateManager.slowTime -= Game1.frameTime;
                Game1.frameTime *= 0.1f;
            }

            if (DebugMgr.vidMode == 2) {
                Game1.frameTime *= 0.5f;
            }
            switch (GameStateManager.gameState) {
                case GameStateManager.GAME_STATE_LOADING:
                    Loader.Update();
                    break;
                case GameStateManager.GAME_STATE_MENU_INTRO:
                    UpdateMenu(game1);
                    ProjectTower.gamestate.LogoRender.Update(
                        ProjectTower.player.PlayerMgr.GetMainPlayer()
                    );
                    break;
                case GameStateManager.GAME_STATE_PLAYING:
                    UpdateGame();
                    // A pending quit is also counted down during play, because the countdown lives
                    // in UpdateMenu.
                    if (GameStateManager.quitFrame > 0f) {
                        UpdateMenu(game1);
                    }
                    break;
                case GameStateManager.GAME_STATE_MENU:
                    UpdateMenu(game1);
                    break;
                case GameStateManager.GAME_STATE_CREDITS:
                    Credits.Update();
                    break;
            }
            ProjectTower.storage.StorageJobMgr.Update(Game1.realTime);


            ProjectTower.hud.HUD.UpdateModalDialog();
        }
        /// <summary>
        /// Counts quitFrame down by scaled frameTime. When it runs out while storage work is busy,
        /// running or queued, it waits one more unit and checks again; otherwise it sets needsQuit
        /// and skips the rest of the menu update.
        /// </summary>
        private static void UpdateMenu(Game1 game1) {
            if (GameStateManager.quitFrame > 0f) {
                GameStateManager.quitFrame -= Game1.frameTime;
                if (GameStateManager.quitFrame <= 0f) {
                    if (ProjectTower.storage.StorageJobMgr.busy ||
                        ProjectTower.storage.StorageJobMgr.jobWorking ||
                        ProjectTower.storage.StorageJobMgr.GetJobCount() > 0
                    ) {
                        GameStateManager.quitFrame = 1f;
                    } else {
                        Game1.needsQuit = true;
                        return;
                    }
                }
            }
            // Gravity and zoom are forced each menu frame, before UpdateCannedValues sees the new
            // zoom.
            GameStateManager.simulationGravity = new Vector2(0f, 10f);
            ScrollManager.zoom = -10f;

            ScrollManager.UpdateCannedValues();
            if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU) {
                ProjectTower.audio.Sound.PlaySpre(0);
            }
            ProjectTower.director.Water.Update();
            if (ProjectTower.map.MapMgr.map != null)
                ProjectTower.map.MapMgr.map.mapUpdate.UpdateDelta();
            ProjectTower.player.PlayerMgr.Update();
            for (int i = 0; i < ProjectTower.player.PlayerMgr.player.Length; ++i) {
                if (ProjectTower.player.PlayerMgr.player[i].active) {
                    ProjectTower.player.PlayerMgr.player[i].menuMgr.Update();
                }
            }
        }



        /// <summary>
        /// Measures its own duration in ticks. While BossToast.GetNoUpdate is true, game state,
        /// characters, map and salt statues are frozen, but particles, water, blood and players
        /// keep updating.
        /// </summary>
        private static void UpdateGame() {


            long upTicks = DateTime.UtcNow.Ticks;

                if (BossToast.active) {
                    BossToast.Update();
                }
                if (!BossToast.GetNoUpdate()) {

                    GameStateManager.Update();
                    GameServicesMgr.Update();

                    auxTicks = DateTime.UtcNow.Ticks;

                    ProjectTower.character.CharMgr.Update(Game1.frameTime);
                    ProjectTower.map.MapMgr.Update();
                    ProjectTower.map.pickups.SaltStatueMgr.Update();
                }
            ProjectTower.particles.ParticleManager.UpdateParticles();
            ProjectTower.director.Water.Update();
            ProjectTower.director.MapBlood.Update(null);
            ProjectTower.player.PlayerMgr.Update();
            if (DebugMgr.perfMode) {
                // Ticks are divided by 10,000,000 to give seconds. Game1.updateTicks is set only
                // after this call, so it still holds the previous frame's value.
                PerfMgr.Update(
                    Game1.updateTicks / (float)10000000,
                    GameDraw.drawTicks / (float)10000000,
                    (nextTicks - auxTicks) / (float)10000000,
                    (nextTicks2 - nextTicks) / (float)10000000
                );
            }
            Game1.updateTicks = DateTime.UtcNow.Ticks - upTicks;
        }
    }
}
