/*
 * Serializes console writes through a lock object that is created on the first write. WriteLine
 * waits up to one second for the lock and drops the message if it cannot get it.
 */
using System;
using System.Timers;
using Microsoft.Xna.Framework;
using System.Threading;

namespace ProjectTower.gamestate
{
    public class GameConsole
    {
        private static object consoleSemaphore;
        private static bool inited;

        public static void Init()
        {
            GameConsole.consoleSemaphore = new object();
            GameConsole.inited = true;
        }

        public static void WriteLine(string s)
        {
            if (!GameConsole.inited)
            {
                GameConsole.Init();
            }
            if (Monitor.TryEnter(GameConsole.consoleSemaphore, 1000))
            {
                try
                {
                    Console.WriteLine(s);
                }
                finally
                {
                    Monitor.Exit(GameConsole.consoleSemaphore);
                }
            }
        }
    }
}
