/*
 * Turns map script text into ScriptLine objects and applies them to a map. Parse drops empty
 * entries, builds the line array, and resets the flags list, the line cursor and the wait timer.
 * It sets reading only when at least one line exists. Each Update either spends frame time on a
 * pending wait or runs every remaining line in one call. Camp lines set the map's camp flag and
 * background lines set its background index. Update indexes the current line without a bounds
 * check, so callers need reading to be true before calling it.
 */
using ProjectTower;
using ProjectTower.map;
using System;
using System.Collections.Generic;

namespace ProjectTower.map.script
{
    public class MapScript
    {
        ScriptLine[] scriptLine;
        int line;
        float wait;
        public bool reading;
        public List<string> flags;

        public MapScript()
        {
            flags = new List<string>();
        }

        /// <summary>
        /// Two passes over the input, so the array is sized exactly to the non-empty entries:
        /// ["camp", "", "background 3"] gives two lines.
        /// </summary>
        public void Parse(string[] script)
        {
            int lines = 0;
            for (int i = 0; i < script.Length; i++)
            {
                if (script[i] != "")
                    lines++;
            }
            scriptLine = new ScriptLine[lines];
            int cnt = 0;
            for (int i = 0; i < script.Length; i++)
            {
                if (script[i] != "")
                {
                    scriptLine[cnt] = new ScriptLine(script[i]);
                    cnt++;
                }
            }
            flags.Clear();
            line = 0;
            if (scriptLine.Length != 0)
                reading = true;
            else
                reading = false;
            wait = 0;
        }
        /// <summary>
        /// While wait is positive, each call subtracts one frame's time and returns without running
        /// lines.
        /// </summary>
        public void Update(MapEdit.map.Map map)
        {
            bool end = false;
            if (wait > 0)
            {
                wait -= Game1.frameTime;
                return;
            }
            while (!end)
            {
                // Tag lines and unrecognised commands match no case and only advance the cursor.
                switch (scriptLine[line].command)
                {
                    case ScriptLine.COMMAND_CAMP: map.camp = true; break;
                    case ScriptLine.COMMAND_BACKGROUND: map.background = scriptLine[line].param[0].GetiVal(); break;
                }

                line++;
                if (line >= scriptLine.Length)
                {
                    end = true;
                    reading = false;
                }
            }
        }
    }

    public class ScriptLine
    {
        public const int TAG = 0;
        public const int COMMAND_CAMP = 1;
        public const int COMMAND_BACKGROUND = 2;
        public int command;
        public Param[] param;

        /// <summary>
        /// The first character decides the form, and Parse filters out empty strings, which would
        /// throw here. A '#' makes a tag whose string parameter is the rest of the text. Otherwise
        /// the text is split on spaces and its first word picks the command. An unknown word leaves
        /// command at 0 (TAG) with param null.
        /// </summary>
        public ScriptLine(string ins)
        {
            if (ins.Substring(0, 1) == "#")
            {
                command = TAG;
                param = new Param[1] { new sParam(ins.Substring(1)) };
                return;
            }
            string[] split = ins.Split(' ');
            switch (split[0])
            {
                case "camp": command = COMMAND_CAMP; break;
                case "background":
                    command = COMMAND_BACKGROUND;
                    // Needs a second word that converts to an integer, or the constructor throws.
                    param = new Param[1] { new iParam(split[1]) };
                    break;
            }
        }

        public class iParam : Param
        {
            public int val;

            public override int GetiVal()
            {
                return val;
            }

            public iParam(string val)
            {
                this.val = Convert.ToInt32(val);
            }
        }

        /// <summary>
        /// The base type returns 0 and "", so either getter can be called on any parameter, and
        /// each subclass overrides only its own type.
        /// </summary>
        public class Param
        {
            public virtual int GetiVal()
            {
                return 0;
            }

            public virtual string GetSVal()
            {
                return "";
            }
        }

        public class sParam : Param
        {
            public string val;

            public override string GetSVal()
            {
                return val;
            }

            public sParam(string val)
            {
                this.val = val;
            }
        }
    }
}
