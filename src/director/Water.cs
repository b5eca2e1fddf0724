using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using MapEdit.map;
using ProjectTower.player;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.director
{
    /// <summary>
    /// Water is a zone segment (cell flag 30) of the main layer: the box of its cell scaled
    /// around loc. The first one on screen is drawn as a blue-tinted, wavering copy of the scene
    /// behind it; waterLev is its surface Y in the world, -1 when none is on screen.
    /// </summary>
    public static class Water
    {
        public const int WATER_FLAG = 30;

        public static int waterLev = -1;

        private static Rectangle screenRect;
        private static RenderTarget2D sceneTarg;
        private static float frame;

        public static void Update()
        {
            frame += Game1.frameTime;
            if (frame > 62.82f)
            {
                frame -= 62.82f;
            }
        }

        public static void Update(Layer layer, int layerIdx, Map map, Player p)
        {
            waterLev = -1;
            for (int i = 0; i < layer.seg.Length; i++)
            {
                Seg seg = layer.seg[i];
                XSprite cell = Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx);
                if (cell.flags != WATER_FLAG)
                    continue;
                Vector2 half = new Vector2(cell.srcRect.Width * seg.scaling.X, cell.srcRect.Height * seg.scaling.Y) / 2f;
                Vector2 tl = ScrollManager.GetScreenLoc(seg.loc - half, seg.depth);
                Vector2 br = ScrollManager.GetScreenLoc(seg.loc + half, seg.depth);
                if (br.X < 0 || br.Y < 0 || tl.X > ScrollManager.screenSize.X || tl.Y > ScrollManager.screenSize.Y)
                    continue;
                waterLev = (int)(seg.loc.Y - half.Y);
                screenRect = new Rectangle((int)tl.X, (int)tl.Y, (int)(br.X - tl.X), (int)(br.Y - tl.Y));
                return;
            }
        }

        /// <summary>
        /// Keeps the target holding the scene the water shows.
        /// </summary>
        public static void Prepare(RenderTarget2D target)
        {
            sceneTarg = target;
        }

        public static void Draw()
        {
            if (waterLev < 0 || sceneTarg == null)
                return;
            Rectangle dest = Rectangle.Intersect(screenRect, new Rectangle(0, 0, sceneTarg.Width, sceneTarg.Height));
            if (dest.Width <= 0 || dest.Height <= 0)
                return;
            SpriteTools.BeginAlpha();
            // Each 4-pixel strip samples the scene a little to the side, swaying with time.
            for (int y = dest.Top; y < dest.Bottom; y += 4)
            {
                int shift = (int)(Math.Sin(frame * 3f + y * 0.05f) * 4f);
                Rectangle strip = new Rectangle(dest.X, y, dest.Width, Math.Min(4, dest.Bottom - y));
                Rectangle src = new Rectangle(strip.X + shift, strip.Y, strip.Width, strip.Height);
                SpriteTools.sprite.Draw(sceneTarg, strip, src, new Color(0.6f, 0.8f, 1f));
            }
            SpriteTools.sprite.Draw(Game1.nullTex, dest, new Color(0.1f, 0.3f, 0.5f, 0.3f));
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(dest.X, dest.Y, dest.Width, 2), new Color(0.8f, 0.9f, 1f, 0.6f));
            SpriteTools.End();
        }
    }
}
