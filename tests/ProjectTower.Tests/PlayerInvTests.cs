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
                TestGame.Frame(Keys.Escape);
                TestGame.Frame();
                Assert.True(p.playerInv.active);
                TestGame.Frame(Keys.Escape);
                TestGame.Frame();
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
