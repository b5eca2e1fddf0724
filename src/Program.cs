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
            using (Game1 game = new Game1())
                game.Run();
        }
    }
}
