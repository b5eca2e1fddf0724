using System.Collections.Generic;
using System.Text;
using ProjectTower.player;

namespace ProjectTower.hud
{
    /// <summary>
    /// Breaks text into lines of at most width characters at spaces; line breaks in the text
    /// ("\n" or "\r\n") always start a new line, and an empty paragraph stays as an empty line.
    /// </summary>
    public class WordWrap
    {
        public static StringBuilder[] Wrap(Player p, string str, int width)
        {
            return Wrap(p, str, width, 0);
        }

        /// <summary>
        /// With a player, the text's gender choices are resolved first. The style only matters to
        /// a glyph set; there is one.
        /// </summary>
        public static StringBuilder[] Wrap(Player p, string str, int width, int style)
        {
            if (p != null)
                str = ProcessGender(str, p);

            List<StringBuilder> lines = new List<StringBuilder>();
            foreach (string para in str.Replace("\r\n", "\n").Split('\n'))
            {
                StringBuilder line = new StringBuilder();
                foreach (string word in para.Split(' '))
                {
                    // A word longer than the width gets a line of its own.
                    if (line.Length > 0 && line.Length + 1 + word.Length > width)
                    {
                        lines.Add(line);
                        line = new StringBuilder();
                    }
                    if (line.Length > 0)
                        line.Append(' ');
                    line.Append(word);
                }
                lines.Add(line);
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Each "{male|female}" choice in the text becomes its first part for a player of skin
        /// class 0 and its second part otherwise.
        /// </summary>
        public static string ProcessGender(string str, Player p)
        {
            int start;
            while ((start = str.IndexOf('{')) > -1)
            {
                int bar = str.IndexOf('|', start);
                int end = str.IndexOf('}', start);
                if (bar < 0 || end < bar)
                    break;
                string pick = p.skinClass == 0 ? str.Substring(start + 1, bar - start - 1) : str.Substring(bar + 1, end - bar - 1);
                str = str.Substring(0, start) + pick + str.Substring(end + 1);
            }
            return str;
        }
    }
}
