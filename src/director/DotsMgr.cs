using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.map;
using ProjectTower.player;

namespace ProjectTower.director
{
    /// <summary>
    /// Drifting dots of snow and dust over one player's view. Each dot has a depth: the far half
    /// is drawn behind the middle layers (DrawBack), the near half in front (DrawFore), and nearer
    /// dots are larger and move further with the camera. snowAlpha fades them in outdoors and out
    /// indoors.
    /// </summary>
    public class DotsMgr
    {
        public const int TOTAL_DOTS = 96;

        public float snowAlpha;

        private Player player;
        private Vector2[] loc;
        private float[] depth;
        private float frame;

        public DotsMgr(Player player)
        {
            this.player = player;
            loc = new Vector2[TOTAL_DOTS];
            depth = new float[TOTAL_DOTS];
            for (int i = 0; i < TOTAL_DOTS; i++)
            {
                loc[i] = Rand.GetRandomVec2(0f, 1f, 0f, 1f);
                depth[i] = Rand.GetRandomFloat(0.2f, 1f);
            }
        }

        public void Update(float frameTime, int curLayer)
        {
            frame += frameTime;
            float goal = LayerTintCatalog.layerTintData[curLayer].indoors ? 0f : 1f;
            snowAlpha = MathHelper.Clamp(snowAlpha + (goal > snowAlpha ? frameTime : -frameTime), 0f, 1f);
            for (int i = 0; i < TOTAL_DOTS; i++)
            {
                // Positions are fractions of the screen, falling and swaying slowly.
                loc[i] += new Vector2((float)System.Math.Sin(frame + i) * 0.01f, 0.03f + depth[i] * 0.05f) * frameTime;
                loc[i].X -= (float)System.Math.Floor(loc[i].X);
                loc[i].Y -= (float)System.Math.Floor(loc[i].Y);
            }
        }

        public void DrawBack()
        {
            Draw(0f, 0.6f);
        }

        public void DrawFore()
        {
            Draw(0.6f, 1.01f);
        }

        /// <summary>
        /// The starry sky of the Source area: the far dots, still and bright.
        /// </summary>
        public void DrawStar()
        {
            Vector2 size = ScrollManager.screenSize;
            for (int i = 0; i < TOTAL_DOTS; i++)
            {
                if (depth[i] < 0.6f)
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)(((i * 0.618f) % 1f) * size.X), (int)(((i * 0.382f) % 1f) * size.Y), 2, 2), Color.White);
            }
        }

        private void Draw(float minDepth, float maxDepth)
        {
            if (snowAlpha <= 0)
                return;
            Vector2 size = ScrollManager.screenSize;
            for (int i = 0; i < TOTAL_DOTS; i++)
            {
                if (depth[i] < minDepth || depth[i] >= maxDepth)
                    continue;
                Vector2 v = loc[i] * size - ScrollManager.scroll * depth[i];
                v.X -= (float)System.Math.Floor(v.X / size.X) * size.X;
                v.Y -= (float)System.Math.Floor(v.Y / size.Y) * size.Y;
                int s = (int)(1 + depth[i] * 3f * ScrollManager.GetHdFactor());
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)v.X, (int)v.Y, s, s), new Color(1f, 1f, 1f, snowAlpha * depth[i] * 0.6f));
            }
        }
    }
}
