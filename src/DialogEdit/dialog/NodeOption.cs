/*
 * Holds dialog options and NPC dialogs as they are read from and written to binary streams. A
 * NodeOption carries one text per language slot, plus action and coop action strings. NPCDialog
 * reads its nodes and derives a rune value from the loot they give.
 */
using LootEdit;
using System.IO;
namespace DialogEdit.dialog
{
    public class TextSeries
    {
        public string[] text;


    }
    
    public class NodeOption
    {
        
        public string[] text;
        public string action;
        public string coopAction;

        public NodeOption()
        {
            text = new string[13];
            for (int i = 0; i < text.Length; ++i)
                text[i] = "";
            action = "";
            coopAction = "";
        }

        public NodeOption(NodeOption nodeOption)
        {
            text = new string[nodeOption.text.Length];
            for (int i = 0; i < text.Length; ++i)
                text[i] = nodeOption.text[i];
            
            action = nodeOption.action;
            coopAction = nodeOption.coopAction;
        }


        internal void Write(BinaryWriter writer)
        {
            // Always writes 13 text strings; slots past the array end get text[0] with the
            // language name appended, so a reader always sees the same count.
            for (int i = 0; i < 13; ++i)
            {
                if (i < text.Length)
                    writer.Write(text[i]);
                else
                    writer.Write(text[0] + " - " + LootEdit.TranslationMgr.GetLangStrFromIdx(i));
            }
            
            writer.Write(action);
            writer.Write(coopAction);
        }

        internal void Read(BinaryReader reader)
        {
            // Reads as many strings as the array holds, so text must have the 13 slots that Write
            // emits for the stream to stay aligned.
            for (int i = 0; i < text.Length; ++i)
                text[i] = reader.ReadString();
            action = reader.ReadString();
            coopAction = reader.ReadString();
            
        }
    }

    public class NPCDialog
    {
        public string name;
        public DialogNode[] nodeList;
        public int rune;
        public NPCDialog() { }

        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            // rune stays -1 unless some given loot is in category 3 and its catalog entry has type
            // 2; then rune takes that entry's flags, and the last such loot read wins.
            rune = -1;

            int numNodes = reader.ReadInt32();
            // A single InvLoot is reused to check every loot name.
            ProjectTower.player.InvLoot testLoot = new ProjectTower.player.InvLoot();

            nodeList = new DialogNode[numNodes];
            for (int i = 0; i < numNodes; ++i)
            {
                nodeList[i] = new DialogNode();
                nodeList[i].Read(reader);

                if(nodeList[i].giveScript != null)
                {
                    foreach(string loot in nodeList[i].giveScript)
                    {
                        testLoot.InitFromName(loot);
                        if (testLoot != null && testLoot.category == 3 && LootEdit.loot.LootCatalog.category[testLoot.category].loot[testLoot.catalogIdx].type == 2)
                            rune = LootEdit.loot.LootCatalog.category[testLoot.category].loot[testLoot.catalogIdx].flags;
                    }
                }
            }
        }

        internal int GetNodeIdx(string p)
        {
            for (int i = 0; i < nodeList.Length; ++i)
                if (nodeList[i].name == p)
                    return i;
            return -1;
        }
    }
}
