using System;
using System.IO;

namespace ProjectTower
{
    public static class Program
    {
        /// <summary>
        /// The game reads its data by paths relative to its own folder.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            try
            {
                using (Game1 game = new Game1())
                    game.Run();
            }
            finally
            {
                // Steam's refresh thread keeps the process alive until it is cancelled.
                ProjectTower.steam.SteamServiceMgr.Close();
                ProjectTower.player.PlayerMgr.EndLogging();
            }
        }
    }
}
