using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using MapEdit.glows;
using MapEdit.map;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.map
{
    /// <summary>
    /// Draws map layers segment by segment. Segments of light sheets (sheet type 2) are drawn in
    /// the additive pass of their layer; zone markers and the pieces MapEntityMgr draws itself
    /// are not drawn here.
    /// </summary>
    public class MapDraw
    {
        /// <summary>
        /// Draws the light segments of one layer additively, in a batch of its own.
        /// </summary>
        public void DrawAdditives(Map map, int layer, int curLayer, int prevLayer, float layerProg)
        {
            SpriteTools.BeginAdditive();
            DrawLayer(map, layer, curLayer, prevLayer, layerProg, 1f, null, true);
            SpriteTools.End();
        }

        internal void DrawLayer(Map map, int l, int curLayer, int prevLayer, float layerProg, float alpha, GlowMgr glowMgr, bool additive)
        {
            Color color = GetLayerColor(l, curLayer, prevLayer, layerProg) * alpha;
            Seg[] segs = map.layer[l].seg;
            for (int i = 0; i < segs.Length; i++)
            {
                Seg seg = segs[i];
                XTexture tex = Textures.tex[seg.textureIdx];
                if (!tex.IsLoaded() || !IsDrawn(tex.GetOriginalCell(seg.idx).flags))
                    continue;
                XSprite cell = tex.GetCell(seg.idx);
                Vector2 scale = seg.scaling * ScrollManager.cannedDepth[seg.depth];
                Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                float reach = (cell.srcRect.Width + cell.srcRect.Height) * (System.Math.Abs(scale.X) + System.Math.Abs(scale.Y));
                if (screenLoc.X < -reach || screenLoc.Y < -reach || screenLoc.X > ScrollManager.screenSize.X + reach || screenLoc.Y > ScrollManager.screenSize.Y + reach)
                    continue;
                if (glowMgr != null)
                {
                    map.mapUpdate.AddGlowsToDrawList(tex, seg, glowMgr, map.layer[l]);
                }
                if (additive != (tex.type == 2))
                    continue;
                SpriteTools.sprite.Draw(tex.texture, screenLoc, cell.srcRect, color, seg.rotation,
                    cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y), scale, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Zones (triggers, water, arenas, bosses, sanctuaries, areas) are markers, and platforms
        /// and rot wood are drawn by MapEntityMgr.
        /// </summary>
        private static bool IsDrawn(int flags)
        {
            switch (flags)
            {
                case 9: case 10: case 24: case 28: case 33: case 83: case 84:
                case 11: case 13: case 14: case 15: case 16: case 22: case 29: case 30:
                case 80: case 81: case 82: case 85: case 90: case 93:
                    return false;
            }
            return flags < 36 || flags > 52;
        }

        /// <summary>
        /// The layer's brightness pulled toward its fog colour, blended from prevLayer's preset to
        /// curLayer's. Layer 19 and areas below 0 are drawn untinted.
        /// </summary>
        private static Color GetLayerColor(int l, int curLayer, int prevLayer, float layerProg)
        {
            if (l >= 19 || curLayer < 0 || prevLayer < 0)
                return Color.White;
            Vector3 cur = GetLayerColor(LayerTintCatalog.layerTintData[curLayer].layer[l]);
            Vector3 prev = GetLayerColor(LayerTintCatalog.layerTintData[prevLayer].layer[l]);
            return new Color(Vector3.Lerp(prev, cur, layerProg));
        }

        private static Vector3 GetLayerColor(LayerTintCatalog.LayerTintLayer t)
        {
            return Vector3.Lerp(new Vector3(t.brite), new Vector3(t.r, t.g, t.b), t.fog);
        }
    }
}
