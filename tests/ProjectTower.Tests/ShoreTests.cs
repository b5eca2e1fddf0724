using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.smash;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class ShoreTests
    {
        /// <summary>
        /// The shore's crate, from the shipped smash catalog, comes in as the camera reaches it; a
        /// hero standing beside it swings once and the strike breaks it, its pieces flying.
        /// </summary>
        [Fact]
        public void HeroSwingBreaksTheCrate()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(1320f, 14848f);
                hero.face = Character.FACE_RIGHT;
                PlayerMgr.GetMainPlayer().camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();
                Smashable crate = Array.Find(SmashMgr.smashable, s => s.exists);
                Assert.NotNull(crate);
                for (int i = 0; i < 300 && hero.anim.animName == "prayout"; i++)
                    TestGame.Frame();

                hero.anim.SetAnimation("attack");
                for (int i = 0; i < 60 && crate.exists; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                }
                Assert.False(crate.exists);
                Assert.Contains(ParticleManager.particleList[1].particle, p => p.exists && p.type == 18);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A dead hero respawns and a priest drags him back (CharUpdateDeath.DraggingRevive); the
        /// game runs, drawing each frame, until the respawn countdown is over: the priest has left
        /// and the hero is free.
        /// </summary>
        [Fact]
        public void RescuePriestLeavesAfterTheRespawn()
        {
            Character hero = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            try
            {
                hero.hp = 0f;
                hero.dyingFrame = 5.5f;
                ProjectTower.gamestate.GameStateManager.uberDeadFrame = 5f;
                TestGame.Frame();
                Assert.Equal("rescued", hero.anim.animName);
                Character priest = CharMgr.character[hero.grabbedBy];

                for (int i = 0; i < 3000 && p.respawnFrame > 0f; i++)
                    Game1.game.RunOneFrame();
                Assert.False(priest.exists);
                Assert.Equal(-1, hero.grabbedBy);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr d);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out uint n);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr d, IntPtr w, bool propagate, IntPtr mask, ref ClientMessage ev);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr d);
        [DllImport("libX11.so.6")] static extern IntPtr XSetErrorHandler(XErrorHandler handler);
        [DllImport("libX11.so.6")] static extern IntPtr XSetErrorHandler(IntPtr handler);
        delegate int XErrorHandler(IntPtr d, IntPtr ev);

        /// <summary>
        /// A window the game replaces while it starts must not end the test process with an X
        /// error.
        /// </summary>
        static readonly XErrorHandler ignoreErrors = (d, ev) => 0;

        /// <summary>
        /// An X11 ClientMessage event, padded to the size of XEvent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        struct ClientMessage
        {
            public int type; public IntPtr serial; public int sendEvent; public IntPtr display;
            public IntPtr window; public IntPtr messageType; public int format; public IntPtr l0, l1;
        }

        static HashSet<IntPtr> TopWindows(IntPtr d)
        {
            HashSet<IntPtr> set = new HashSet<IntPtr>();
            XQueryTree(d, XDefaultRootWindow(d), out _, out _, out IntPtr children, out uint n);
            for (int i = 0; i < n; i++)
                set.Add(Marshal.ReadIntPtr(children, i * IntPtr.Size));
            return set;
        }

        /// <summary>
        /// The program, started as a user starts it, ends its process once its window closes and
        /// the game loop returns (as after Quit -> Yes): the Steam refresh thread is stopped.
        /// </summary>
        [Fact]
        public void ProgramEndsWhenTheGameLoopReturns()
        {
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            Assert.NotEqual(IntPtr.Zero, d);
            IntPtr xErrors = XSetErrorHandler(ignoreErrors);
            HashSet<IntPtr> before = TopWindows(d);
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", "ProjectTower.dll") { WorkingDirectory = AppContext.BaseDirectory };
            using Process game = Process.Start(psi);
            try
            {
                List<IntPtr> windows = new List<IntPtr>();
                for (int i = 0; i < 600 && windows.Count == 0 && !game.HasExited; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    windows = new List<IntPtr>(TopWindows(d));
                    windows.RemoveAll(before.Contains);
                }
                Assert.NotEmpty(windows);
                System.Threading.Thread.Sleep(3000);
                windows = new List<IntPtr>(TopWindows(d));
                windows.RemoveAll(before.Contains);
                foreach (IntPtr w in windows)
                {
                    ClientMessage ev = new ClientMessage { type = 33, window = w, format = 32, messageType = XInternAtom(d, "WM_PROTOCOLS", false), l0 = XInternAtom(d, "WM_DELETE_WINDOW", false) };
                    XSendEvent(d, w, false, IntPtr.Zero, ref ev);
                }
                XFlush(d);
                Assert.True(game.WaitForExit(60000));
            }
            finally
            {
                XSetErrorHandler(xErrors);
                if (!game.HasExited)
                    game.Kill();
            }
        }
    }
}
