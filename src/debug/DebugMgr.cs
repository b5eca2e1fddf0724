using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.debug.playthrough;
using ProjectTower.hud;

namespace ProjectTower.debug
{
    /// <summary>
    /// Developer switches set from the debug menu (player/debug) and read across the game, the
    /// automated playthrough, and the frame-rate readout.
    /// </summary>
    public class DebugMgr
    {
        public static bool showCol;
        public static bool godMode;
        public static bool monsterInfoMode;
        public static bool trailerMode;
        public static bool trailerLogoMode;
        public static bool trailerSnowyMode;
        public static bool verboseReserve;
        public static bool hudMode;
        public static bool noClip;
        public static bool perfMode;
        public static bool showCoords;
        public static bool stressCharMode;
        public static bool stressPropMode;
        public static bool autoDrops;
        public static bool autoUnavailable;
        public static bool coopFollow;
        public static bool disableCharDraw;
        public static bool disableCharUpdates;
        public static bool disableMapUpdates;
        public static bool disableMapDraw;
        public static bool disableParticleUpdates;
        public static bool drawChars = true;
        public static bool jumpSeqMode;
        public static bool layerWorkMode;
        public static bool onePunch;
        public static bool quickCreditsMode;
        public static bool showBottlesBeyondBounds;
        public static bool showFPS;
        public static bool simpleDraw;
        public static bool slowmo;
        public static bool unlimitedAmmo;
        public static bool listParticles;
        public static bool particleStats;
        public static bool saltLogging;
        public static bool wonkyFPS;
        public static int vidMode;

        public static Playthrough playthrough;
        public static bool playthroughActive;

        static int frames;
        static int fps;
        static float fpsFrame;
        static StringBuilder fpsStr = new StringBuilder();

        /// <summary>
        /// Once a second of real time, the frames drawn in it become the readout.
        /// </summary>
        public static void Update()
        {
            fpsFrame += Game1.realTime;
            if (fpsFrame >= 1f)
            {
                fps = frames;
                frames = 0;
                fpsFrame -= 1f;
            }
        }

        /// <summary>
        /// Runs at the top of every frame's draw, before any sprite batch opens: it counts the frame.
        /// </summary>
        public static void Draw()
        {
            frames++;
        }

        public static void DrawFPS()
        {
            fpsStr.Clear();
            fpsStr.Append(fps).Append(" fps");
            Text.DrawText(fpsStr, new Vector2(20, 20), Color.White, 0.5f);
        }
    }
}
