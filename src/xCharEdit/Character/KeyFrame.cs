/*
 * Holds a key frame's frameRef, duration, lerp flag and parallel arrays of script strings and
 * their parsed ScriptCommand values. SetScriptLength must run first, because it allocates both
 * arrays and discards any earlier ones; SetScript then stores the text and its parse result at the
 * same index.
 */
using CharlieWin.chars.script;

namespace xCharEdit.Character
{
    public class KeyFrame
    {
        public int frameRef;
        public int duration;

        public string[] script;
        public ScriptCommand[] scriptCommand;

        public bool lerp;

        public KeyFrame()
        {
            frameRef = -1;
            duration = 0;
        }

        public ScriptCommand GetScriptCommand(int idx)
        {
            return scriptCommand[idx];
        }

        public void SetScriptLength(byte len)
        {
            script = new string[len];

            scriptCommand = new ScriptCommand[len];
        }

        public void SetScript(int idx, string val)
        {
            script[idx] = val;

            // A null string clears the text but leaves any earlier parsed command at that index.
            if (val != null)
            {
                scriptCommand[idx] = ScriptCommandParser.ParseString(val);
            }
        }
    }
}
