using System;
using System.IO;
using ProjectTower.gamestate;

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
    }
}
