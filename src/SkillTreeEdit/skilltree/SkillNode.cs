using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace SkillTreeEdit.skilltree
{
    /// <summary>
    /// One node of the skill tree as stored in skilltree.zsx: location, type, value, cost,
    /// max rank, image, two parent indices (-1 for none), then a language count and that many
    /// title, description and base description strings. ID is the node's position in the file.
    /// Types 0-16 and 25-28 raise an item class (itemClass[type]) to value, types 17-22 add value
    /// to stat type-17 per rank.
    /// </summary>
    public class SkillNode
    {
        public int ID;
        public Vector2 loc;
        public int type;
        public int value;
        public int cost;
        public int max;
        public int img;
        public int[] parent;
        public string[] title;
        public string[] desc;
        public string[] baseDesc;

        /// <summary>
        /// Word-wrapped desc and baseDesc, built by the skill-tree menu on first draw.
        /// </summary>
        public StringBuilder[] descStr;
        public StringBuilder[] baseDescStr;

        public SkillNode(BinaryReader reader, int ID)
        {
            this.ID = ID;
            loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            type = reader.ReadInt32();
            value = reader.ReadInt32();
            cost = reader.ReadInt32();
            max = reader.ReadInt32();
            img = reader.ReadInt32();
            parent = new int[] { reader.ReadInt32(), reader.ReadInt32() };
            int languages = reader.ReadInt32();
            title = new string[languages];
            desc = new string[languages];
            baseDesc = new string[languages];
            for (int i = 0; i < languages; i++)
            {
                title[i] = reader.ReadString();
                desc[i] = reader.ReadString();
                baseDesc[i] = reader.ReadString();
            }
        }
    }
}
