using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using MapEdit.map;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.map.entities
{
    /// <summary>
    /// A block of rotten wood that holds one collision cell (code 100 + ID). Standing on it
    /// (standingFrame kept above 0 by the character) starts it crumbling; after CRUMBLE_TIME it
    /// breaks (phase 2, no longer solid) and after RESPAWN_TIME it is back (phase 0).
    /// </summary>
    public class RotWood
    {
        public const float CRUMBLE_TIME = 1f;
        public const float RESPAWN_TIME = 5f;

        private int ID;
        private Seg seg;
        private float frame;

        public int layerIdx;
        public int phase;
        public float standingFrame;

        public RotWood(int ID)
        {
            this.ID = ID;
        }

        public void Init(Seg seg, Map map, int layerIdx)
        {
            this.seg = seg;
            this.layerIdx = layerIdx;
            this.phase = 0;
            this.frame = 0;
            this.standingFrame = 0;
            // Cells are 64 wide and 32 high, so a block at (130, 70) holds cell (2, 2).
            int x = (int)(seg.loc.X / 64f);
            int y = (int)(seg.loc.Y / 32f);
            // A block outside the map holds no cell but still updates and draws.
            if (x >= 0 && x < map.xUnits && y >= 0 && y < map.yUnits)
            {
                // ID 3 writes code 103, which ties the cell to this block.
                map.col[x, y].col = 100 + ID;
            }
        }

        public void Update()
        {
            if (standingFrame > 0)
            {
                // Counts down in Game1.frameTime units. It only stays above 0 while something
                // keeps raising it.
                standingFrame -= Game1.frameTime;
            }
            switch (phase)
            {
                case 0:
                    // Only phase 0 looks at standingFrame, so standing on a crumbling or broken
                    // block changes nothing.
                    if (standingFrame > 0)
                    {
                        phase = 1;
                        // frame holds the time left in the current phase.
                        frame = CRUMBLE_TIME;
                    }
                    break;
                case 1:
                    frame -= Game1.frameTime;
                    if (frame <= 0)
                    {
                        phase = 2;
                        frame = RESPAWN_TIME;
                    }
                    break;
                default:
                    frame -= Game1.frameTime;
                    if (frame <= 0)
                    {
                        // If standingFrame is still above 0 here, the next Update starts crumbling
                        // again at once.
                        phase = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// A crumbling block shakes; a broken one is not drawn.
        /// </summary>
        public void Draw(float alpha)
        {
            if (phase >= 2)
                return;
            XTexture tex = Textures.tex[seg.textureIdx];
            if (!tex.IsLoaded())
                return;
            XSprite cell = tex.GetCell(seg.idx);
            Vector2 loc = seg.loc;
            if (phase == 1)
            {
                // An offset of up to 2 units on each axis, new on every draw.
                loc += Rand.GetRandomVec2(-2f, 2f, -2f, 2f);
            }
            SpriteTools.sprite.Draw(tex.texture, ScrollManager.GetScreenLoc(loc, seg.depth), cell.srcRect, new Color(1f, 1f, 1f, alpha), seg.rotation,
                cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y), seg.scaling * ScrollManager.cannedDepth[seg.depth], SpriteEffects.None, 0f);
        }
    }
}
