using System.IO;

namespace DialogEdit.dialog
{
    /// <summary>
    /// One node of an NPC dialog: the pages it says per language, then the options, store script
    /// or give script that follow. Empty lists read as null; precheck lists are never null.
    /// </summary>
    public class DialogNode
    {
        public string name;
        public TextSeries[] text;
        public NodeOption[] option;
        public string[] storeScript;
        public string[] giveScript;
        public string[] precheckFlagStr;
        public string[] precheckFlagGoto;
        public string postGoto;
        public string postSetFlagStr;

        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();

            text = new TextSeries[13];
            for (int i = 0; i < text.Length; i++)
            {
                text[i] = new TextSeries();
                text[i].text = ReadStrings(reader);
                // A language with no pages of its own says the English ones.
                if (text[i].text == null)
                    text[i].text = text[0].text;
            }

            int count = reader.ReadInt32();
            if (count > 0)
            {
                option = new NodeOption[count];
                for (int i = 0; i < count; i++)
                {
                    option[i] = new NodeOption();
                    option[i].Read(reader);
                }
            }

            storeScript = ReadStrings(reader);
            giveScript = ReadStrings(reader);

            count = reader.ReadInt32();
            precheckFlagStr = new string[count];
            precheckFlagGoto = new string[count];
            for (int i = 0; i < count; i++)
            {
                precheckFlagStr[i] = reader.ReadString();
                precheckFlagGoto[i] = reader.ReadString();
            }

            postGoto = reader.ReadString();
            postSetFlagStr = reader.ReadString();
        }

        static string[] ReadStrings(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count == 0)
                return null;
            string[] s = new string[count];
            for (int i = 0; i < count; i++)
                s[i] = reader.ReadString();
            return s;
        }
    }
}
