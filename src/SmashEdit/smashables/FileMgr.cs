using System.IO;

namespace SmashEdit.smashables
{
    /// <summary>
    /// The one file the smashable editor reads at a time.
    /// </summary>
    public static class FileMgr
    {
        public static BinaryReader reader;

        public static void Open(string path)
        {
            reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
        }

        public static void Close()
        {
            reader.Close();
            reader = null;
        }
    }
}
