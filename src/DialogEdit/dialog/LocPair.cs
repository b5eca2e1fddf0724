/*
 * Pairs a source string with 13 localized strings that all start empty; the ID form uses a
 * placeholder source, such as "NEW_5" for ID 5.
 */
namespace DialogEdit.dialog
{
    public class LocPair
    {
        public string orig;
        public string[] locStr;

        public LocPair(int ID)
        {
            this.orig = "NEW_" + ID.ToString();
            this.locStr = new string[13];            
            for (int i = 0; i < locStr.Length; ++i)
                locStr[i] = "";
        }

        public LocPair(string p)
        {
            this.orig = p;
            this.locStr = new string[13];
            for (int i = 0; i < locStr.Length; ++i)
                locStr[i] = "";
        }
    }
}
