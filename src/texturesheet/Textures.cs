using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;

namespace ProjectTower.texturesheet
{
    /// <summary>
    /// Every texture sheet the game draws from: one per gfx/*.zsx file, found by name with
    /// GetTextureIdx. A sheet's art is gfx/NAME (content) or gfx/NAME.png; a sheet with no art gets
    /// a blank texture that covers its cells.
    /// </summary>
    public static class Textures
    {
        public const string SHEET_DIR = "gfx";

        public static XTexture[] tex = new XTexture[0];
        public static ContentManager StreamingContent;
        /// <summary>
        /// Init holds this lock while it fills tex, and loading is true for that time.
        /// </summary>
        public static object textureSemaphore = new object();
        public static bool loading;

        public static void Init(ContentManager content, GraphicsDevice device)
        {
            StreamingContent = new PlaceholderContentManager(content.ServiceProvider, content.RootDirectory);
            lock (textureSemaphore)
            {
                loading = true;
                string[] files = Directory.Exists(SHEET_DIR) ? Directory.GetFiles(SHEET_DIR, "*.zsx") : new string[0];
                // Ordinal sort gives each sheet the same index regardless of the order the file
                // system lists files in.
                Array.Sort(files, StringComparer.Ordinal);
                tex = new XTexture[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    tex[i] = new XTexture();
                    tex[i].name = Path.GetFileNameWithoutExtension(files[i]);
                    tex[i].Read(files[i]);
                    tex[i].texture = LoadArt(tex[i], device);
                }
                loading = false;
            }
        }

        static Texture2D LoadArt(XTexture x, GraphicsDevice device)
        {
            // Compiled content under the content root comes first, then a png beside the sheet,
            // then a blank texture.
            if (File.Exists(Path.Combine(StreamingContent.RootDirectory, SHEET_DIR, x.name + ".xnb")))
                return StreamingContent.Load<Texture2D>(SHEET_DIR + "/" + x.name);
            string png = Path.Combine(SHEET_DIR, x.name + ".png");
            if (File.Exists(png))
            {
                using (FileStream fs = File.OpenRead(png))
                    return Texture2D.FromStream(device, fs);
            }
            // The blank texture is sized to cover every cell's source rectangle. With no cells it
            // stays 1×1; cells reaching right 64 and bottom 32 give 64×32.
            int w = 1, h = 1;
            for (int i = 0; i < x.cell.Length; i++)
            {
                w = Math.Max(w, x.cell[i].srcRect.Right);
                h = Math.Max(h, x.cell[i].srcRect.Bottom);
            }
            return PlaceholderContentManager.BlankTexture(device, w, h);
        }

        /// <summary>
        /// Returns -1 when no sheet has the name. The comparison is case-sensitive.
        /// </summary>
        public static int GetTextureIdx(string name)
        {
            for (int i = 0; i < tex.Length; i++)
            {
                if (tex[i].name == name)
                    return i;
            }
            return -1;
        }
    }
}
