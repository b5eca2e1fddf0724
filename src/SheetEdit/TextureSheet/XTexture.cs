using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit.map;

namespace SheetEdit.TextureSheet
{
    /// <summary>
    /// A texture sheet: one texture cut into cells. The cells come from the sheet's .zsx file:
    /// an int count, then per cell its name, source rectangle (x, y, width, height as ints),
    /// origin in texture pixels (two floats), flags and char_ref (ints).
    /// </summary>
    public class XTexture
    {
        public string name;
        public Texture2D texture;
        public XSprite[] cell = new XSprite[0];
        public int type;
        public bool needsUnload;

        public void Read(string path)
        {
            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            cell = new XSprite[reader.ReadInt32()];
            for (int i = 0; i < cell.Length; i++)
            {
                CellDef c = new CellDef();
                c.name = reader.ReadString();
                c.srcRect = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                c.origin = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                c.flags = reader.ReadInt32();
                c.char_ref = reader.ReadInt32();
                cell[i] = c;
            }
            reader.Close();
        }

        public bool IsLoaded()
        {
            return texture != null;
        }

        public int GetCellCount()
        {
            return cell.Length;
        }

        public XSprite GetCell(int idx)
        {
            return cell[idx];
        }

        public CellDef GetOriginalCell(int idx)
        {
            return cell[idx] as CellDef;
        }

        public Rectangle GetSpriteRect(int idx)
        {
            return cell[idx].srcRect;
        }

        /// <summary>
        /// The origin in texture pixels, as the sheet stores it.
        /// </summary>
        public Vector2 GetSpriteOrigin(int idx)
        {
            return cell[idx].origin;
        }

        public void Draw(Vector2 loc, int idx, Vector2 scale, float rotation = 0f, float r = 1f, float g = 1f, float b = 1f, float a = 1f)
        {
            XSprite s = cell[idx];
            ProjectTower.SpriteTools.sprite.Draw(texture, loc, s.srcRect, new Color(r, g, b, a), rotation,
                s.origin - new Vector2(s.srcRect.X, s.srcRect.Y), scale, SpriteEffects.None, 1f);
        }

        public void DrawFlipped(Vector2 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a)
        {
            XSprite s = cell[idx];
            ProjectTower.SpriteTools.sprite.Draw(texture, loc, s.srcRect, new Color(r, g, b, a), rotation,
                new Vector2(s.srcRect.Right - s.origin.X, s.origin.Y - s.srcRect.Y), scale, SpriteEffects.FlipHorizontally, 1f);
        }
    }
}
