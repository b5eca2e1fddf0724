using System.IO;
using ProjectTower.character;
using MonsterEdit.monsters;

namespace DialogEdit.dialog
{
    /// <summary>
    /// Holds the localised string table and the NPC dialog lists of both game modes. A dialog file
    /// holds the string table (count, then per entry the original key and 13 language texts)
    /// followed by the dialog list (count, then each NPCDialog).
    /// </summary>
    public static class DialogMgr
    {
        public static NPCDialog[] dialogList;
        public static NPCDialog[] classicDialog;
        public static NPCDialog[] enhancedDialog;

        public static LocPair[] locStrings;
        public static bool locStringsLoaded = false;

        /// <summary>
        /// Reads a dialog file into the classic or enhanced list and makes it the current one.
        /// </summary>
        public static void Read(BinaryReader reader, bool classic)
        {
            LocPair[] strings = new LocPair[reader.ReadInt32()];
            for (int i = 0; i < strings.Length; i++)
            {
                strings[i] = new LocPair(reader.ReadString());
                for (int j = 0; j < strings[i].locStr.Length; j++)
                    strings[i].locStr[j] = reader.ReadString();
            }
            locStrings = strings;
            locStringsLoaded = true;

            NPCDialog[] list = new NPCDialog[reader.ReadInt32()];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new NPCDialog();
                list[i].Read(reader);
            }
            if (classic)
                classicDialog = list;
            else
                enhancedDialog = list;
            dialogList = list;
        }

        public static string GetEnglishLocStr(int id)
        {
            return locStrings[id].locStr[0];
        }

        /// <summary>
        /// A character's dialog is the one named after its monster; -1 when it has none.
        /// </summary>
        public static int GetNPCDialogIdx(Character c)
        {
            string name = MonsterCatalog.catalog[c.monsterIdx].name;
            for (int i = 0; i < dialogList.Length; i++)
                if (dialogList[i].name == name)
                    return i;
            return -1;
        }
    }
}
