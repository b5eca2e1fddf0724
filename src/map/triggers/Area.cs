/*
 * Builds an axis-aligned trigger rectangle from a map segment. The centre is the segment's
 * location. The half-extent is half the sprite's source size, multiplied by the segment's scaling
 * when testing. The type comes from the sprite's flags.
 */
namespace ProjectTower.map.triggers
{
    public class Area
    {
        public Microsoft.Xna.Framework.Vector2 loc;
        public Microsoft.Xna.Framework.Vector2 scale;
        public Microsoft.Xna.Framework.Vector2 srcScale;

        public int type;

        public Area(MapEdit.map.Seg seg)
        {
            loc = seg.loc;
            scale = seg.scaling;
            SheetEdit.TextureSheet.XSprite s = texturesheet.Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx);
            srcScale = new Microsoft.Xna.Framework.Vector2((float)s.srcRect.Width, (float)s.srcRect.Height);
            srcScale /= 2f;
            type = s.flags;
        }

        public bool GetIntersect(Microsoft.Xna.Framework.Vector2 v)
        {
            // This is a strict inside test, so points on the edge do not count. Example: loc (100,
            // 50), source 40×20 gives srcScale (20, 10), and with scale (2, 1) X must be between
            // 60 and 140.
            return v.X > loc.X - srcScale.X * scale.X && v.X < loc.X + srcScale.X * scale.X && v.Y > loc.Y - srcScale.Y * scale.Y && v.Y < loc.Y + srcScale.Y * scale.Y;
        }
    }
}
