using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using MapEdit;
using Microsoft.Xna.Framework;

namespace ProjectTower.Tests
{
    /// <summary>
    /// One Game per test process: the first call opens it as the program does, and every call runs
    /// the program's load again, so each test starts from the state the game has once loaded.
    /// </summary>
    static class TestGame
    {
        public static void Start()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (Game1.game == null)
            {
                new Game1();
                Game1.game.RunOneFrame();
            }
            Loader.loaded = false;
            Game1.game.LoadGame();
        }

        /// <summary>
        /// One playing frame as GameUpdate runs the characters and players, with these keys held.
        /// </summary>
        public static void Frame(params Keys[] keys)
        {
            GameStateManager.activeFocus = true;
            GlobalInputMgr.ks = new KeyboardState(keys);
            Game1.frameTime = Game1.realTime = 1f / 60f;
            ProjectTower.character.CharMgr.Update(Game1.frameTime);
            ProjectTower.player.PlayerMgr.Update();
        }

        static Vector2 savedScroll;
        static float savedZoom;
        static int savedCoop;

        /// <summary>
        /// Starts the game with a new hero playing, as "Press start" and "New game" leave it (keys
        /// go to the main player); EndPlay puts back the shared state this and the frames change.
        /// </summary>
        public static ProjectTower.character.Character NewHeroPlaying()
        {
            Start();
            savedScroll = ScrollManager.scroll;
            savedZoom = ScrollManager.zoom;
            savedCoop = GameStateManager.coopPlayerIdx;
            ProjectTower.player.Player p = ProjectTower.player.PlayerMgr.GetMainPlayer();
            NewGameManager.NewGame(p);
            GameStateManager.gameState = GameStateManager.GAME_STATE_PLAYING;
            GameStateManager.coopPlayerIdx = -1;
            return ProjectTower.character.CharMgr.character[p.charIdx];
        }

        /// <summary>
        /// Puts the hero just right of the shore chest, facing it, with no pickup lying about, and
        /// runs the frames in which a new hero rises from prayer.
        /// </summary>
        public static void StandAtShoreChest(ProjectTower.character.Character hero)
        {
            hero.loc = new Vector2(1290f, 14848f);
            hero.face = ProjectTower.character.Character.FACE_LEFT;
            hero.GetPlayer().camMgr.scroll = hero.loc;
            ProjectTower.map.MapMgr.reserveEntities.Update();   // the chest waits in reserve until the camera nears
            foreach (ProjectTower.map.pickups.Pickup pu in ProjectTower.map.MapMgr.pickupMgr.pickup) pu.exists = false;
            for (int i = 0; i < 60; i++)
                Frame();
        }

        public static void EndPlay()
        {
            GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
            GameStateManager.coopPlayerIdx = savedCoop;
            ScrollManager.scroll = savedScroll;
            ScrollManager.zoom = savedZoom;
            ScrollManager.UpdateCannedValues();
            ProjectTower.particles.ParticleManager.Reset();
        }
    }
}
