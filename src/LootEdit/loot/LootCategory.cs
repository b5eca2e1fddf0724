/*
 * Holds one category's loot definitions, read from a binary stream as an Int32 count followed by
 * that many LootDef records in order.
 */
using System.IO;

namespace LootEdit.loot
{
    public class LootCategory
    {
        public LootDef[] loot;
        
        internal void Read(BinaryReader reader) {
            int count = reader.ReadInt32();
            loot = new LootDef[count];

            for (int i = 0; i < count; i++) {
                loot[i] = new LootDef();
                loot[i].Read(reader);
            }
        }
    }
}
