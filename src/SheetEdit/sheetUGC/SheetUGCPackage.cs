using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SheetEdit.TextureSheet;
#if !STEAM_BUILD
#else
using Steamworks;
#endif

namespace SheetEdit.sheetUGC
{
    public class SheetUGCPackage
    {
        public string previewPath;
        public Microsoft.Xna.Framework.Graphics.Texture2D previewTexture;

        public string directory;
        public string fileName;
        public System.Text.StringBuilder nameStr = new System.Text.StringBuilder();
        public float alpha = 1;
        //ugc workshop
        public string name;
        public string description;
        public string tags;
        public string meta;

        public ulong publishedFileId; // This will be filled in once SteamUGC.CreateItem is called
        public bool userNeedsToAcceptWorkshopLegalAgreement;

        public bool enabled = false;

        public List<XTexture> sheets;

        public SheetUGCPackage()
        {
            Init("", "", "", "", "", "", "");
        }
        public SheetUGCPackage(string directory, string filename, string name, string description, string tags, string meta, string previewPath)
        {
            Init(directory, filename, name, description, tags, meta, previewPath);
        }

        /// <summary>
        /// Initialization of sheetUGC package
        /// </summary>
        /// <param name="directory">package folder</param>
        /// <param name="filename">.sltpkg file name</param>
        /// <param name="name">workshop name</param>
        /// <param name="description">workshop description</param>
        /// <param name="tags">workshop tags</param>
        /// <param name="meta">meta data of package</param>
        /// <param name="previewPath">workshop preview image</param>
        public void Init(string directory, string filename, string name, string description, string tags, string meta, string previewPath)
        {
            this.directory = directory;
            this.fileName = filename;
            this.name = name;
            this.description = description;
            this.tags = tags;
            this.meta = meta;
            this.previewPath = previewPath;
            sheets = new List<XTexture>();
        }
        public string GetFullPath()
        {
            return Path.Combine(directory, fileName + ".sltpkg");
        }
        public void RefreshTextures(GraphicsDevice dev)
        {
            for (int i = 0; i < sheets.Count; i++)
            {
                if (sheets[i].texture == null)
                {
                    FileStream fs = new FileStream(Path.Combine(directory, sheets[i].name + ".PNG"), FileMode.Open);
                    sheets[i].texture = Texture2D.FromStream(dev, fs);
                    fs.Close();
                }
            }
        }

        public void Read(string path)
        {
            this.directory = Path.GetDirectoryName(path);
            this.fileName = Path.GetFileNameWithoutExtension(path);
            BinaryReader br = new BinaryReader(File.Open(GetFullPath(), FileMode.Open, FileAccess.Read));
            userNeedsToAcceptWorkshopLegalAgreement = br.ReadBoolean();
            publishedFileId = br.ReadUInt64();
            name = br.ReadString();
            description = br.ReadString();
            tags = br.ReadString();
            meta = br.ReadString();
            previewPath = br.ReadString();
            previewPath = previewPath.Substring(previewPath.LastIndexOf('\\') + 1);
            int numsheets = br.ReadInt32();
            sheets = new List<XTexture>();
            for (int i = 0; i < numsheets; i++)
            {
                XTexture x = new XTexture();
                x.name = br.ReadString();
                bool valid = true;
                if (!File.Exists(Path.Combine(directory, x.name + ".zsx"))) { valid = false; }
                if (!File.Exists(Path.Combine(directory, x.name + ".PNG"))) { valid = false; }
                if (valid)
                {
                    x.Read(Path.Combine(directory, x.name + ".zsx"));
                    sheets.Add(x);
                }
            }
            br.Close();
        }

        internal bool IsValid()
        {
            if (directory == null || directory == "" || fileName == null || fileName == "")
            {
                return false;
            }
            if (!Directory.Exists(directory)) { return false; }
            if (!File.Exists(GetFullPath())) { return false; }

            return true;
        }

        internal void UpdateAffectedTextures()
        {
            for (int i = 0; i < sheets.Count; i++)
            {
                int p = ProjectTower.texturesheet.Textures.GetTextureIdx(sheets[i].name);
                if (p > -1)
                {
                    ProjectTower.texturesheet.Textures.tex[p].needsUnload = true;
                    ProjectTower.gamestate.GameConsole.WriteLine("Unloading: " + sheets[i].name);
                }
            }
        }
    }
}
