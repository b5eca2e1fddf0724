/*
 * Loads user-made sheet packages from published-file directories on a background thread, and lets
 * callers look up replacement sheets by name. SetData stores the id-to-directory map and starts
 * ThreadedRead. ThreadedRead builds a new package list, reading the first .sltpkg file in each
 * directory along with its PNG preview, then sets state to complete, or to error if any exception
 * occurs. CheckReplace answers only once state is complete.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.sheetUGC;
using ProjectTower.config;

namespace ProjectTower.steam.ugc
{
    public class UGCManager
    {
        /// <summary>
        /// Set by the reader thread; the values used are 0, 1, 2 and 4.
        /// </summary>
        public static int state;
        public const int STATE_UNINITIALIZED = 0;
        public const int STATE_READING = 1;
        public const int STATE_COMPLETE = 2;
        public const int STATE_ERROR = 4;
        public static List<SheetUGCPackage> packages;
        static Dictionary<ulong, string> readData;

        public static void Initialize()
        {
            packages = new List<SheetUGCPackage>();
        }

        public static void SetData(Dictionary<ulong, string> data)
        {
            readData = data;
            Thread thread = new Thread(new ThreadStart(ThreadedRead));
            thread.Start();
        }

        private static void ThreadedRead()
        {
            try
            {
                // The field is replaced at the start of each read, so a reference to the earlier
                // list keeps pointing at that old list.
                packages = new List<SheetUGCPackage>();
                ConfigMgr.GetUGCList();
                foreach (KeyValuePair<ulong, string> entry in readData)
                {
                    SheetUGCPackage p = new SheetUGCPackage();
                    p.publishedFileId = entry.Key;
                    p.directory = entry.Value;
                    // Only the first file returned with a .sltpkg extension, in any letter case,
                    // is used; a directory without one adds no package.
                    string[] files = Directory.GetFiles(p.directory);

                    for (int i = 0; i < files.Length; i++)
                    {
                        if (Path.GetExtension(files[i]).ToLower() == ".sltpkg")
                        {
                            p.fileName = Path.GetFileNameWithoutExtension(files[i]);
                            break;
                        }
                    }

                    if (p.fileName != null)
                    {
                        p.Read(Path.Combine(p.directory, p.fileName + ".sltpkg"));
                        // The preview file name is previewPath's base name with .PNG appended,
                        // looked up in the package directory.
                        p.previewTexture = Texture2D.FromStream(Game1.graphics.GraphicsDevice, new FileStream(Path.Combine(p.directory, Path.GetFileNameWithoutExtension(p.previewPath) + ".PNG"), FileMode.Open));
                        packages.Add(p);
                    }
                }
                // Any exception, even one from a single package, stops the whole read and sets
                // STATE_ERROR, and packages already added stay in the list.
                state = STATE_COMPLETE;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                state = STATE_ERROR;
            }
        }

        /// <summary>
        /// Returns (package index, sheet index) for the first enabled package that holds a sheet
        /// with exactly this name. Returns (-1, -1) when there is no match or the read has not
        /// completed.
        /// </summary>
        internal static Point CheckReplace(string name)
        {
            if (state != UGCManager.STATE_COMPLETE)
                return new Point(-1, -1);

            for (int i = 0; i < packages.Count; i++)
            {
                if (packages[i].enabled)
                {
                    for (int j = 0; j < packages[i].sheets.Count; j++)
                    {
                        if (packages[i].sheets[j].name == name)
                            return new Point(i, j);
                    }
                }
            }
            return new Point(-1, -1);
        }
    }
}
