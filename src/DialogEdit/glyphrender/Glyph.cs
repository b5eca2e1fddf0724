/*
 * Loads per-character glyph data, a character code and a width for each glyph, from a binary file
 * and answers width queries per character. GlyphData builds glyphMap, an array indexed by
 * character code that holds the glyph's list position or -1, so each lookup is direct.
 */
using System;
using System.IO;

namespace DialogEdit.glyphrender
{
    public class Glyph
    {
        public int ID;

        public int idx;
        public float width;     

        public Glyph(int idx, float width)
        {
            this.idx = idx;
            this.width = width; 
            
        }

        public Glyph(BinaryReader reader, int ID)
        {
            this.idx = reader.ReadInt32();
            this.width = reader.ReadSingle();
            this.ID = ID;
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(idx);
            writer.Write(width);
        }
    }



    public class GlyphData
    {
        public Glyph[] glyphList;
        public int[] glyphMap;
        public GlyphData(String path)
        {
            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            int maxIdx = 0;

            int length = reader.ReadInt32();
            glyphList = new Glyph[length];                        
            for (int i = 0; i < length; ++i)
            {
                glyphList[i] = new Glyph(reader, i);
                if(glyphList[i].idx > maxIdx)
                {
                    maxIdx = glyphList[i].idx;
                }
            }

            // Sized to the largest code plus one; with codes 65 and 97 the map has 98 slots. When
            // a code repeats, the later glyph is kept.
            glyphMap = new int[maxIdx+1];
            for (int i = 0; i < glyphMap.Length; ++i)
            {
                glyphMap[i] = -1;
            }
            for (int i = 0; i < glyphList.Length; ++i)
            {
                glyphMap[glyphList[i].idx] = i;
            }

            reader.Close();
        }
        
        internal Glyph GetGlyph(char p)
        {
            int idx = (int)p;
            // Characters above the largest code, or with no glyph, give null, and GetGlyphLength
            // then returns a width of 0.
            if(idx >= glyphMap.Length)
                return null;
            if (glyphMap[idx] == -1)
                return null;

            return glyphList[glyphMap[idx]];
        }


        internal float GetGlyphLength(char p)
        {
            Glyph glyph = GetGlyph(p);
            if (glyph != null)
                return glyph.width;
            else
                return 0.0f;
        }
    }
}
