/*
 * Holds a sprite's source rectangle, origin, name, integer flags and char_ref value as public
 * fields.
 */
using Microsoft.Xna.Framework;

namespace SheetEdit.TextureSheet
{
    public class XSprite
    {
        public Rectangle srcRect;
        public Vector2 origin;
        public string name;
        public int flags;
        public int char_ref;        // Used for character clothes.

        public XSprite()
        {
        }
    }
}
