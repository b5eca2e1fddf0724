using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using SheetEdit.TextureSheet;

namespace MapEdit.glows
{
    /// <summary>
    /// Glows queued during a frame's draw, in screen space: list 0 holds the lights of the light
    /// map, list 1 the tinted halos. Prepare renders both into the light target, which Draw then
    /// adds over the scene at alpha (the area's light-map strength).
    /// </summary>
    public class GlowMgr
    {
        public const int MAX_GLOWS = 1024;
        public const int TOTAL_LISTS = 2;

        public GlowList[] list;
        public float alpha;
        public float greenLanternAlpha;
        public float greenLanternFrame;

        public class GlowList
        {
            public Glow[] glow = new Glow[MAX_GLOWS];
            public int totalGlows;
        }

        public struct Glow
        {
            public Vector2 loc;
            public float r, g, b;
            public float size;
            public int img;
        }

        public GlowMgr(ContentManager Content)
        {
            list = new GlowList[TOTAL_LISTS];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new GlowList();
            }
        }

        /// <summary>
        /// blendMode picks the list, img the glow's cell in the sprite sheet. A full list drops
        /// the glow.
        /// </summary>
        public void Add(int blendMode, Vector2 loc, float r, float g, float b, float size, int img = 0)
        {
            GlowList l = list[blendMode];
            if (l.totalGlows >= MAX_GLOWS)
                return;
            l.glow[l.totalGlows].loc = loc;
            l.glow[l.totalGlows].r = r;
            l.glow[l.totalGlows].g = g;
            l.glow[l.totalGlows].b = b;
            l.glow[l.totalGlows].size = size;
            l.glow[l.totalGlows].img = img;
            l.totalGlows++;
        }

        /// <summary>
        /// A green lantern on screen (greenLanternFrame kept above 0) fades greenLanternAlpha in
        /// over half a second; without one it fades out again. The lists start each frame empty.
        /// </summary>
        public void Update()
        {
            if (greenLanternFrame > 0)
            {
                greenLanternFrame -= Game1.frameTime;
                greenLanternAlpha = MathHelper.Min(greenLanternAlpha + Game1.frameTime * 2f, 1f);
            }
            else
            {
                greenLanternAlpha = MathHelper.Max(greenLanternAlpha - Game1.frameTime * 2f, 0f);
            }
            Clear();
        }

        public void Clear()
        {
            for (int i = 0; i < list.Length; i++)
            {
                list[i].totalGlows = 0;
            }
        }

        /// <summary>
        /// Renders the queued glows into lightTarg (left bound) and empties the lists.
        /// </summary>
        public void Prepare(XTexture tex, RenderTarget2D lightTarg)
        {
            lightTarg.GraphicsDevice.SetRenderTarget(lightTarg);
            lightTarg.GraphicsDevice.Clear(Color.Black);
            SpriteTools.BeginAdditive();
            Draw(tex);
            SpriteTools.End();
            Clear();
        }

        /// <summary>
        /// Draws the queued glows into the open batch.
        /// </summary>
        public void Draw(XTexture tex)
        {
            for (int i = 0; i < list.Length; i++)
            {
                for (int j = 0; j < list[i].totalGlows; j++)
                {
                    Glow g = list[i].glow[j];
                    tex.Draw(g.loc, g.img, new Vector2(g.size, g.size), 0f, g.r, g.g, g.b, 1f);
                }
            }
        }

        /// <summary>
        /// Adds the prepared light target over the current target at alpha.
        /// </summary>
        public void Draw(RenderTarget2D lightTarg)
        {
            SpriteTools.BeginAdditive();
            SpriteTools.sprite.Draw(lightTarg, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), Color.White * alpha);
            SpriteTools.End();
        }
    }
}
