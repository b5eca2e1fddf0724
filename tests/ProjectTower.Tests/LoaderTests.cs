using ProjectTower;
using ProjectTower.gamestate;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class LoaderTests
    {
        static void Step(int steps)
        {
            for (int i = 0; i < steps; i++)
                Loader.Update();
        }

        /// <summary>
        /// The studio logo and rating screens pass on their timers; the save warning holds until
        /// the game has loaded, then hands over to the menu intro.
        /// </summary>
        [Fact]
        public void LoadingScreensHoldUntilLoadedThenHandOver()
        {
            GameStateManager.gameState = GameStateManager.GAME_STATE_LOADING;
            Loader.loaded = false;
            // Whole five-second steps finish each screen's fade without polling for a skip.
            Game1.frameTime = 5f;

            Step(10);
            Assert.Equal(GameStateManager.GAME_STATE_LOADING, GameStateManager.gameState);

            Loader.loaded = true;
            Step(2);
            Assert.Equal(GameStateManager.GAME_STATE_MENU_INTRO, GameStateManager.gameState);
        }
    }
}
