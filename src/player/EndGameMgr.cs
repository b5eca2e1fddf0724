/*
 * Holds static end-game state: the poem lines picked for the player's result, a pool of drifting
 * wisp sprites, and a fixed list of world points. SetText prepares the ending by recording the
 * outcome, allocating the wisp pool and filling the poem. UpdateWisps returns early until SetText
 * has run. InitEscapeVec only fills escapeVec and sets inited, and no code in this file reads that
 * list. Each wisp is a struct that is updated and drawn in place, so its fields must be changed
 * through the array element and not through a copy.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.character;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.particles;

namespace ProjectTower.player
{
    public class EndGameMgr
    {
        /// <summary>
        /// Set only by InitEscapeVec, which also sets inited.
        /// </summary>
        public static Vector2[] escapeVec; // escape map
        public static bool inited;

        /// <summary>
        /// After SetText this always has four entries, and lines missing from the localized text
        /// are empty builders.
        /// </summary>
        public static StringBuilder[] poem;

        /// <summary>
        /// Size of the pool that SetText allocates. Wisps are recycled in place by Init rather than
        /// reallocated.
        /// </summary>
        const int TOTAL_WISPS = 128;
        public static EndGameWisp[] endGameWisp;

        public static bool goodEndGame;

        /// <summary>
        /// A single drifting, spinning sprite with a life counter, frame, that runs down to 0 and
        /// then restarts through Init.
        /// </summary>
        public struct EndGameWisp
        {
            public Vector2 loc;
            public Vector2 traj;
            public float rDir;
            public float rotation;
            public int idx;
            public float frame;
            public float size;

            public void Init()
            {
                // The sprite index comes from Rand.GetRandomInt(92, 96). rDir is a spin rate of up
                // to 10 in either direction, and the starting rotation can be anywhere in a full
                // turn.
                this.idx = Rand.GetRandomInt(92, 96);
                rDir = Rand.GetRandomFloat(-1, 1) * 10f;
                rotation = Rand.GetRandomFloat(0f, 6.2831855f);
                traj = new Vector2();
                // A respawn lands anywhere on screen, at rest and with full life, so a recycled
                // wisp reappears at a new spot.
                loc = Rand.GetRandomVec2(0, ScrollManager.screenSize.X, 0, ScrollManager.screenSize.Y);
                frame = 1f;
                size = Rand.GetRandomFloat(1f, 2f);
            }

            public void Update()
            {
                // Life drains by a quarter per unit of Game1.frameTime, so a wisp starting at
                // frame 1 lasts four units.
                frame -= Game1.frameTime * 0.25f;

                // Position moves by the previous trajectory, and then the trajectory takes a
                // random kick of up to 10 per axis on each call, independent of frame time.
                loc += (traj) * Game1.frameTime;
                this.traj += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f;
                // The downward pull of 100 per unit of frameTime applies only while vertical speed
                // is under 180, which holds the fall near that speed. Random kicks can still push
                // it past 180.
                if (this.traj.Y < 180)
                {
                    this.traj.Y += Game1.frameTime * 100;
                }

                this.rotation += Game1.frameTime * rDir;

                // Expired wisps respawn before the wrap checks run, so the new random location is
                // still kept on screen.
                if (frame <= 0)
                {
                    this.Init();
                }
                // Horizontal edges wrap both ways, but only the bottom edge wraps vertically. A
                // wisp that drifts above the top stays off screen until its life runs out.
                if (loc.X < 0f)
                    loc.X = ScrollManager.screenSize.X;
                if (loc.X > ScrollManager.screenSize.X)
                    loc.X = 0;

                if (loc.Y > ScrollManager.screenSize.Y)
                    loc.Y = 0f;
            }

            public void Draw(float alpha)
            {
                float hdFactor = ScrollManager.GetHdFactor();

                // Opacity follows a triangle over the life. Frame 1 gives 0, frame 0.5 gives 0.5
                // and frame 0.2 gives 0.2, so the wisp fades in over the first half of its life
                // and out over the second.
                float f = this.frame;
                if (this.frame > 0.5f)
                    f = 1f - this.frame;
                // Size scales with the HD factor so the wisps keep their screen proportion, and
                // the caller's alpha multiplies the life fade.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(this.loc, this.idx, new Vector2(1f, 1f) * this.size * hdFactor, this.rotation, 1f, 1f, 1f, f * alpha);
            }
        }

        /// <summary>
        /// Records the outcome, spawns the wisp pool, and picks a localized poem from the player's
        /// creed and the good flag.
        /// </summary>
        public static void SetText(Player p, bool good)
        {
            goodEndGame = good;

            endGameWisp = new EndGameWisp[TOTAL_WISPS];
            for (int x = 0; x < endGameWisp.Length; x++)
            {
                endGameWisp[x].Init();
                // Overriding frame with a value from 1 to 2 staggers the first respawns across
                // four to eight units of frameTime, so the wisps do not all reset together.
                endGameWisp[x].frame = Rand.GetRandomFloat(1f, 2f);
            }

            // Creed becomes the highest index whose creedLevel is positive, and stays 3 if none is
            // positive. Example: levels {0, 2, 0, 0, 1} give creed 4.
            int creed = 3;
            for (int i = 0; i < p.creedLevel.Length; i++)
            {
                if (p.creedLevel[i] > 0)
                {
                    creed = i;
                }

            }

            // Each handled creed maps to a pair of string ids, the even one for a good end and the
            // odd one for a bad end. Creeds 0, 7 or any other value fall through and keep 1040
            // whatever good is.
            int locToGet = 1040; // default
            switch (creed)
            {
                case 3:

                    if (good)
                    {
                        locToGet = 1040;
                    }
                    else
                    {
                        locToGet = 1041;
                    }
                    break;

                case 2:

                    if (good)
                    {
                        locToGet = 1042;
                    }
                    else
                    {
                        locToGet = 1043;
                    }
                    break;
                case 1:

                    if (good)
                    {
                        locToGet = 1044;
                    }
                    else
                    {
                        locToGet = 1045;
                    }
                    break;
                case 4:

                    if (good)
                    {
                        locToGet = 1046;
                    }
                    else
                    {
                        locToGet = 1047;
                    }
                    break;
                case 8:

                    if (good)
                    {
                        locToGet = 1048;
                    }
                    else
                    {
                        locToGet = 1049;
                    }
                    break;
                case 5:

                    if (good)
                    {
                        locToGet = 1050;
                    }
                    else
                    {
                        locToGet = 1051;
                    }
                    break;

                case 6:

                    if (good)
                    {
                        locToGet = 1052;
                    }
                    else
                    {
                        locToGet = 1053;
                    }
                    break;
            }

            // The localized string uses '/' as its line separator.
            string[] poemStr = DialogEdit.LocStrings.GetLocStr(locToGet).Split('/');

            // The poem is fixed at four lines. Parts beyond the fourth are dropped, and missing
            // parts become empty builders so that all four indices can be read.
            poem = new StringBuilder[4];
            for (int i = 0; i < poem.Length; i++)
            {
                if (i < poemStr.Length)
                {
                    poem[i] = new StringBuilder(poemStr[i]);
                }
                else
                {
                    poem[i] = new StringBuilder("");
                }

            }
        }

        /// <summary>
        /// Fills the point list in order and then marks the manager initialized. Calling it again
        /// replaces the array.
        /// </summary>
        public static void InitEscapeVec()
        {
            escapeVec = new Vector2[]{
 new Vector2(67702.84f, 46970f),
 new Vector2(67160.91f, 46970f),
 new Vector2(66494.2f, 47228.29f),
 new Vector2(66061.84f, 47080.34f),
 new Vector2(65419.44f, 47040.35f),
 new Vector2(64859.84f, 46803.53f),
 new Vector2(64208.49f, 46806.86f),
 new Vector2(63462.99f, 46706.4f),
 new Vector2(62820.29f, 46687.78f),
 new Vector2(62011.98f, 46663.2f),
 new Vector2(61283.21f, 46593.79f),
 new Vector2(61338.33f, 46108.43f),
 new Vector2(61027.92f, 45687.45f),
 new Vector2(60792.13f, 45237.79f),
 new Vector2(60370.17f, 45122.77f),
 new Vector2(59352.88f, 44607.04f),
 new Vector2(58715.72f, 44251.88f),
 new Vector2(58155.22f, 44048.2f),
 new Vector2(57395.24f, 43923.71f),
 new Vector2(56790.24f, 43591.91f),
 new Vector2(56305.09f, 42822.95f),
 new Vector2(56129.27f, 42094.04f),
 new Vector2(55841.33f, 41532.68f),
 new Vector2(56354.73f, 41004.25f),
 new Vector2(56062.55f, 40701.89f),
 new Vector2(55620.85f, 40537.8f),
 new Vector2(54886.59f, 40414.47f),
 new Vector2(54377.63f, 40150.7f),
 new Vector2(53426.95f, 39732.98f),
 new Vector2(52631.89f, 39257.22f),
 new Vector2(51645.5f, 38767.87f),
 new Vector2(50558.79f, 38230.36f),
 new Vector2(49460.78f, 37699.3f),
 new Vector2(48744.49f, 37586.04f),
 new Vector2(47612.06f, 37586.04f),
 new Vector2(46919.26f, 37570.81f),
 new Vector2(45511.83f, 37570.81f),
 new Vector2(43565.48f, 37570.81f),
 new Vector2(42083.96f, 38208.65f),
 new Vector2(41008.05f, 38637.38f),
 new Vector2(39883.49f, 38548.23f),
 new Vector2(40037.61f, 37570.9f),
 new Vector2(40871.18f, 36572.78f),
 new Vector2(40680.77f, 35541.51f),
 new Vector2(40003.5f, 34722.05f),
 new Vector2(39057.65f, 34166.14f),
 new Vector2(38524.48f, 33244.89f),
 new Vector2(37537.07f, 33244.89f),
 new Vector2(36578.52f, 33244.89f),
 new Vector2(35726.36f, 32820.55f),
 new Vector2(34672.77f, 32740.9f),
 new Vector2(33541.54f, 33092.7f),
 new Vector2(32506.8f, 32933.81f),
 new Vector2(31739.49f, 33096.94f),
 new Vector2(30692.12f, 33197.2f),
 new Vector2(29535.35f, 33098.51f),
 new Vector2(28628.98f, 32999.93f),
 new Vector2(27718.51f, 32616.44f),
 new Vector2(27473.06f, 32309.7f),
 new Vector2(27641.27f, 31851.82f),
 new Vector2(28212.32f, 31851.82f),
 new Vector2(28533.54f, 31539.62f),
 new Vector2(28872f, 30900.62f),
 new Vector2(29389f, 29829f),
 new Vector2(29622.07f, 29334.71f),
 new Vector2(29529.06f, 28563.87f),
 new Vector2(30287.37f, 26567.84f),
 new Vector2(30524.07f, 25632.74f),
 new Vector2(31142.67f, 24898.14f),
 new Vector2(31226.88f, 24548.86f),
 new Vector2(31226.88f, 23763.3f),
 new Vector2(30913.3f, 23395.39f),
 new Vector2(30123.37f, 23084.88f),
 new Vector2(29760.99f, 23017.21f),
 new Vector2(29203.72f, 23017.21f),
 new Vector2(28278f, 22849.51f),
 new Vector2(26697.01f, 22849.51f),
 new Vector2(25695.98f, 22849.51f),
 new Vector2(24738.04f, 22849.51f),
 new Vector2(24050.87f, 22906.99f),
 new Vector2(23985.53f, 22166.99f),
 new Vector2(23197.89f, 21914.11f),
 new Vector2(22255.63f, 21808.8f),
 new Vector2(21290.38f, 21808.8f),
 new Vector2(20425.06f, 21406.21f),
 new Vector2(19482.94f, 21107.8f),
 new Vector2(18462.02f, 21107.8f),
 new Vector2(18256.85f, 20360.14f),
 new Vector2(18099.56f, 19597.33f),
 new Vector2(17802.93f, 18731.92f),
 new Vector2(17342.25f, 18296.84f),
 new Vector2(16465.42f, 18121.16f),
 new Vector2(15361.36f, 18147.46f),
 new Vector2(14463.32f, 17829.47f),
 new Vector2(13872.09f, 17351.91f),
 new Vector2(13095.99f, 16753.34f),
 new Vector2(11949.82f, 16482.47f),
 new Vector2(11124.53f, 16493.25f),
 new Vector2(10333.64f, 16666.62f),
 new Vector2(9469.77f, 16666.62f),
 new Vector2(9026.93f, 16891.51f),
 new Vector2(8298.556f, 16812.57f),
 new Vector2(7771.83f, 16545.63f),
 new Vector2(7771.83f, 15995.75f),
 new Vector2(8714.826f, 15683f),
 new Vector2(9497.47f, 15403.01f),
 new Vector2(10358.12f, 15403.01f),
 new Vector2(10966.77f, 15450.77f),
 new Vector2(11358.37f, 15450.77f),
 new Vector2(11826.74f, 15232.14f),
 new Vector2(12018.38f, 14699.41f),
 new Vector2(12434.48f, 14187.74f),
 new Vector2(12839.46f, 13610.9f),
 new Vector2(12291.73f, 13594.26f),
 new Vector2(11841.58f, 13351.73f),
 new Vector2(11397.68f, 13142.89f),
 new Vector2(10951.11f, 13142.89f),
 new Vector2(10437.87f, 13142.89f),
 new Vector2(10032.96f, 12921.25f),
 new Vector2(9490.27f, 12921.25f),
 new Vector2(8884.246f, 12921.25f),
 new Vector2(8313.984f, 12921.25f),
 new Vector2(7883.039f, 13202.94f),
 new Vector2(7424.315f, 13472.36f),
 new Vector2(6613.197f, 13472.36f),
 new Vector2(5766.902f, 13888.48f),
 new Vector2(5246.64f, 13888.48f),
 new Vector2(4463.68f, 14132.14f),
 new Vector2(3654.155f, 14346.31f),
 new Vector2(2964.34f, 14450.1f),
 new Vector2(2384.191f, 14583.73f),
 new Vector2(1806.454f, 14670.24f),
 new Vector2(1193.083f, 14736.42f),
 new Vector2(804.3954f, 14802.67f),
   };

            // Set after the array is assigned, so inited being true implies escapeVec is filled.
            inited = true;
        }

        /// <summary>
        /// Advances every wisp once. Does nothing until SetText has allocated the pool.
        /// </summary>
        internal static void UpdateWisps()
        {
            if (endGameWisp == null)
                return;

            for (int i = 0; i < endGameWisp.Length; i++)
            {
                // Updated through the array index because EndGameWisp is a struct. Calling Update
                // on a copy would discard the changes.
                endGameWisp[i].Update();
            }
        }
    }
}
