
/*
 * Loads a list of SmashDef records from a file through the shared FileMgr reader: an Int32 count,
 * then that many records, each read by SmashDef.Read.
 */
namespace SmashEdit.smashables
{
    public class SmashCatalog
    {
        public SmashDef[] smash;

        public SmashCatalog()
        {
        }

        public void Write(string path)
        {
        }

        public void Read(string path)
        {
            FileMgr.Open(path);

            int total = FileMgr.reader.ReadInt32();

            // The array is replaced, so records from an earlier Read are dropped.
            smash = new SmashDef[total];

            for (int i = 0; i < total; i++)
            {
                smash[i] = new SmashDef();
                smash[i].Read(FileMgr.reader);
            }

            FileMgr.Close();
        }
    }
}
