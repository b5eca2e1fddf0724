using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class PlayerInvTests
    {
        /// <summary>
        /// One playing frame as GameUpdate runs the characters and players, with these keys held.
        /// </summary>
        static void Frame(params Keys[] keys)
        {
            GameStateManager.activeFocus = true;
            GlobalInputMgr.ks = new KeyboardState(keys);
            Game1.frameTime = Game1.realTime = 1f / 60f;
            ProjectTower.character.CharMgr.Update(Game1.frameTime);
            PlayerMgr.Update();
        }

        /// <summary>
        /// In a new game Escape opens the inventory (the same press, which is also cancel, does
        /// not close it again), and the next Escape closes it.
        /// </summary>
        [Fact]
        public void EscapeOpensTheInventoryAndTheNextEscapeClosesIt()
        {
            TestGame.Start();
            Vector2 scroll = ScrollManager.scroll;
            float zoom = ScrollManager.zoom;
            Player p = PlayerMgr.GetMainPlayer();
            NewGameManager.NewGame(p);
            GameStateManager.gameState = GameStateManager.GAME_STATE_PLAYING;
            try
            {
                Frame(Keys.Escape);
                Frame();
                Assert.True(p.playerInv.active);
                Frame(Keys.Escape);
                Frame();
                Assert.False(p.playerInv.active);
            }
            finally
            {
                GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
                ScrollManager.scroll = scroll;
                ScrollManager.zoom = zoom;
                ScrollManager.UpdateCannedValues();
            }
        }
    }
}
