/*
 * Each MenuItem is one menu entry with an id, one or more display strings and a locked variant.
 * selX picks which string is shown, and sel holds the 0 to 1 highlight fade that MenuLevel drives.
 * A single label is stored as is, while each option in a list is wrapped in marker characters on
 * both sides.
 */
using System.Text;

namespace ProjectTower.menu.levels
{
    public class MenuItem
    {
        const char LOCK_CHAR = '\u0081';

        public int idx;
        public int selX;
        public float sel;
        public bool locked;
        public bool inactive;
        public bool lockedClickable;
        public bool keyMapper;
        public StringBuilder[] str;
        public StringBuilder lockStr;

        public MenuItem(int idx, string str)
        {
            this.idx = idx;
            this.str = new StringBuilder[] { new StringBuilder(str) };
            this.lockStr = new StringBuilder(LOCK_CHAR + str);
        }

        public MenuItem(int idx, string[] str)
        {
            this.idx = idx;
            this.str = new StringBuilder[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                this.str[i] = new StringBuilder("\u0086 " + str[i] + " \u0085");
            }
            // The locked text uses the first option without the markers, and an empty array throws
            // here.
            this.lockStr = new StringBuilder(LOCK_CHAR + str[0]);
        }
    }
}
