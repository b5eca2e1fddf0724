using Microsoft.Xna.Framework;
using MapEdit.map;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.map.entities
{
    /// <summary>
    /// Blinking platforms: each kind is solid while its phase is not 0. The two main kinds
    /// (purple, red) take turns every CYCLE / 2 seconds; the quick kinds come in pairs (B and R of
    /// purple, pink and red) that take turns every QUICK_CYCLE / 2 seconds, each pair a third of a
    /// cycle after the one before. The rune blocks depend on blueEtherRune and redBlockRune.
    /// </summary>
    public static class BlinkPlatMgr
    {
        public const float CYCLE = 4f;
        public const float QUICK_CYCLE = 1.5f;

        public static int[] mainBlinkPhase;
        public static int[] quickBlinkPhase;
        public static bool blueEtherRune;
        public static bool redBlockRune;

        private static float frame;

        public static void Init()
        {
            mainBlinkPhase = new int[2];
            quickBlinkPhase = new int[6];
            frame = 0;
            Update();
        }

        /// <summary>
        /// Cell flags 53 to 60 are the eight blink kinds (collision codes 90 to 97), 78 the blue
        /// rune block (99) and 79 the red one (1101). The cells under the segment's width, on the
        /// row of its loc, take the code.
        /// </summary>
        public static void InitSeg(Seg seg, int flags, Map map)
        {
            int code;
            if (flags >= 53 && flags <= 60)
                code = 90 + flags - 53;
            else if (flags == 78)
                code = 99;
            else if (flags == 79)
                code = 1101;
            else
                return;

            XSprite cell = Textures.tex[seg.textureIdx].GetCell(seg.idx);
            float halfWidth = cell.srcRect.Width * System.Math.Abs(seg.scaling.X) / 2f;
            int y = (int)(seg.loc.Y / 32f);
            for (int x = (int)((seg.loc.X - halfWidth) / 64f); x <= (int)((seg.loc.X + halfWidth - 1) / 64f); x++)
            {
                if (x >= 0 && x < map.xUnits && y >= 0 && y < map.yUnits)
                {
                    map.col[x, y].col = code;
                }
            }
        }

        public static void Update()
        {
            frame += Game1.frameTime;
            if (frame > CYCLE * QUICK_CYCLE * 100f)
            {
                frame -= CYCLE * QUICK_CYCLE * 100f;
            }
            mainBlinkPhase[0] = (frame % CYCLE) < CYCLE / 2f ? 1 : 0;
            mainBlinkPhase[1] = 1 - mainBlinkPhase[0];
            for (int i = 0; i < 3; i++)
            {
                quickBlinkPhase[i * 2] = ((frame + i * QUICK_CYCLE / 3f) % QUICK_CYCLE) < QUICK_CYCLE / 2f ? 1 : 0;
                quickBlinkPhase[i * 2 + 1] = 1 - quickBlinkPhase[i * 2];
            }
        }
    }
}
