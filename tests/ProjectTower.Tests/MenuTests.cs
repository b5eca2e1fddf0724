using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using ProjectTower;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.menu;
using ProjectTower.menu.levels;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Starts the game the way the program does and lets it load, then leaves the loading
        /// screens for the title (game state 2), as the loader does when they end.
        /// </summary>
        static Player StartAtTitle()
        {
            TestGame.Start();
            GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
            return PlayerMgr.GetMainPlayer();
        }

        /// <summary>
        /// One menu frame as GameUpdate runs it, with these keys held on a focused window.
        /// </summary>
        static void Frame(params Keys[] keys)
        {
            GameStateManager.activeFocus = true;
            GlobalInputMgr.ks = new KeyboardState(keys);
            Game1.frameTime = Game1.realTime = 1f / 60f;
            PlayerMgr.Update();
            foreach (Player p in PlayerMgr.player)
                if (p.active)
                    p.menuMgr.Update();
            if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
                LogoRender.Update(PlayerMgr.GetMainPlayer());
            HUD.UpdateModalDialog();
        }

        /// <summary>
        /// Presses a key for one frame and lets go.
        /// </summary>
        static void Press(Keys key)
        {
            Frame(key);
            Frame();
        }

        /// <summary>
        /// Runs frames until the player's menu rests on the level, with no fade running.
        /// </summary>
        static void SettleOn(Player p, int level)
        {
            for (int i = 0; i < 1200 && (p.menuMgr.curLev != level || p.menuMgr.transMode != MenuMgr.TRANS_NONE); i++)
                Frame();
            Assert.Equal(level, p.menuMgr.curLev);
            Assert.Equal(MenuMgr.TRANS_NONE, p.menuMgr.transMode);
        }

        /// <summary>
        /// Title, press start, New Game on the main menu, accept the name: the character creation
        /// screen opens and the game leaves the title state for the menu state.
        /// </summary>
        [Fact]
        public void TitleThroughNewGameReachesCharacterCreation()
        {
            Player p = StartAtTitle();
            SettleOn(p, MenuMgr.LEVEL_PRESSSTART);

            Press(Keys.Enter);
            p = PlayerMgr.GetMainPlayer();
            SettleOn(p, MenuMgr.LEVEL_MAIN);
            Assert.Equal(Main.NEW_GAME, p.menuMgr.menuLevel[MenuMgr.LEVEL_MAIN].selected);

            Press(Keys.Enter);
            SettleOn(p, MenuMgr.LEVEL_NAME_CHARACTER);
            Assert.Equal(GameStateManager.GAME_STATE_MENU_INTRO, GameStateManager.gameState);

            // Down moves from the name field to Accept.
            Press(Keys.Down);
            Assert.Equal(NameCharacter.ACCEPT, p.menuMgr.menuLevel[MenuMgr.LEVEL_NAME_CHARACTER].selected);
            Press(Keys.Enter);
            SettleOn(p, MenuMgr.LEVEL_CREATE_CHARACTER);
            Assert.Equal(GameStateManager.GAME_STATE_MENU, GameStateManager.gameState);
        }

        /// <summary>
        /// Quit on the main menu, Yes on "Quit the game?": the game's own update counts the quit
        /// down and asks the program to exit.
        /// </summary>
        [Fact]
        public void QuitOnMainMenuAsksTheProgramToExit()
        {
            Player p = StartAtTitle();
            SettleOn(p, MenuMgr.LEVEL_PRESSSTART);
            Press(Keys.Enter);
            p = PlayerMgr.GetMainPlayer();
            SettleOn(p, MenuMgr.LEVEL_MAIN);
            for (int i = 0; i < Main.EXIT; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            SettleOn(p, MenuMgr.LEVEL_QUIT_YOU_SURE);
            Press(Keys.Enter);
            try
            {
                var step = new Microsoft.Xna.Framework.GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                // Storage jobs run on their own threads, so the frames are given real time.
                for (int i = 0; i < 600 && !Game1.needsQuit; i++)
                {
                    ProjectTower.game.GameUpdate.Update(Game1.game, step);
                    System.Threading.Thread.Sleep(16);
                }
                Assert.True(Game1.needsQuit);
            }
            finally
            {
                Game1.needsQuit = false;
                GameStateManager.quitFrame = 0f;
            }
        }

        /// <summary>
        /// In game, the pause menu opens the audio settings, and cancel there leads back to the
        /// pause menu rather than to the front end's options.
        /// </summary>
        [Fact]
        public void PauseOpensSettingsAndCancelReturnsToPause()
        {
            Player p = StartAtTitle();
            try
            {
                // The inventory's menu tab puts the player's menu on the pause level this way.
                GameStateManager.gameState = GameStateManager.GAME_STATE_PLAYING;
                p.menuMgr.curLev = MenuMgr.LEVEL_PAUSE;
                p.menuMgr.transMode = MenuMgr.TRANS_NONE;
                Press(Keys.Down);
                Assert.Equal(Pause.AUDIO_SETTINGS, p.menuMgr.menuLevel[MenuMgr.LEVEL_PAUSE].selected);
                Press(Keys.Enter);
                SettleOn(p, MenuMgr.LEVEL_AUDIO);
                Press(Keys.Escape);
                SettleOn(p, MenuMgr.LEVEL_PAUSE);
            }
            finally
            {
                GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
            }
        }

        /// <summary>
        /// A modal dialog holds the menu: the press that opened it does not close it, menu input
        /// is ignored while it shows, and accept closes it.
        /// </summary>
        [Fact]
        public void ModalDialogHoldsMenuUntilAccepted()
        {
            Player p = StartAtTitle();
            SettleOn(p, p.menuMgr.curLev);
            int level = p.menuMgr.curLev;

            HUD.AddModalDialog(p.ID, "title", "text");
            Press(Keys.Enter);
            Assert.True(HUD.IsDialogActive(p));
            Assert.Equal(level, p.menuMgr.curLev);
            Assert.Equal(MenuMgr.TRANS_NONE, p.menuMgr.transMode);

            for (int i = 0; i < 30; i++)
                Frame();
            Press(Keys.Enter);
            Assert.False(HUD.IsDialogActive(p));
            Assert.Equal(level, p.menuMgr.curLev);
        }

        /// <summary>
        /// Lines break at spaces within the width, a long word keeps a line of its own, and line
        /// breaks in the text are kept, an empty paragraph as an empty line.
        /// </summary>
        [Fact]
        public void WordWrapBreaksAtSpacesAndKeepsParagraphs()
        {
            var lines = WordWrap.Wrap(null, "one two three\r\n\r\nabcdefghijkl x", 8, 0);
            Assert.Equal(new[] { "one two", "three", "", "abcdefghijkl", "x" }, Array.ConvertAll(lines, l => l.ToString()));
        }
    }
}
