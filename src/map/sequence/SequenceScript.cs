/*
 * Stores a fixed number of sequence script lines and applies them, in order, to a shared Sequence
 * object. The constructor allocates the slots and AddLine fills them by index. Every slot must be
 * filled before ReadScript runs, because it reads each line's command directly. Each line is
 * parsed once, in its constructor, into a command code and an optional integer or string
 * parameter. ReadScript sets the taper flag, a sequence type code or a duration; the settrigo,
 * stop and empty lines change nothing.
 */
using System;

namespace ProjectTower.map.sequence
{
    public class SequenceScript
    {
        SequenceScriptLine[] line;
        int curLine;
        MapEdit.map.sequence.Sequence seq;

        public SequenceScript(int lines, MapEdit.map.sequence.Sequence seq)
        {
            line = new SequenceScriptLine[lines];
            this.seq = seq;
        }

        internal void AddLine(int i, string p)
        {
            line[i] = new SequenceScriptLine(p);
        }

        /// <summary>
        /// Runs from curLine to the end of the array in one call, and curLine is never reset.
        /// </summary>
        internal void ReadScript()
        {
            if (line.Length == 0)return;
            bool read = true;
            while (read)
            {
                switch (line[curLine].command)
                {
                    case SequenceScriptLine.COMMAND_TAPER: seq.taper = true; break;
                    // The type codes written to the sequence (wood door 1, ladder 2, stone door 3)
                    // differ from the command constants.
                    case SequenceScriptLine.COMMAND_IS_LADDER: seq.sequenceType = 2; break;
                    case SequenceScriptLine.COMMAND_IS_WOOD_DOOR: seq.sequenceType = 1; break;
                    case SequenceScriptLine.COMMAND_IS_STONE_DOOR: seq.sequenceType = 3; break;
                    // The parameter is in hundredths: "setduration 150" gives a duration of 1.5.
                    case SequenceScriptLine.COMMAND_SET_DURATION: seq.duration = line[curLine].iParam / 100f; break;
                }
                curLine++;
                if (curLine >= line.Length)break;
            }
        }
    }

    public class SequenceScriptLine
    {
        public const int COMMAND_SET_DURATION = 0;
        public const int COMMAND_SET_TRIGO = 1;
        public const int COMMAND_STOP = 2;
        public const int COMMAND_IS_WOOD_DOOR = 3;
        public const int COMMAND_IS_LADDER = 4;
        public const int COMMAND_IS_STONE_DOOR = 5;
        public const int COMMAND_TAPER = 6;
        public int command;
        public int iParam;
        public string sParam;

        public SequenceScriptLine(string script)
        {
            // -1 matches no case in ReadScript, so an empty line is skipped.
            if (script == "")
            {
                command = -1;
                return;
            }
            string[] split = script.Split(' ');
            // An unrecognised first word leaves command at its default 0, which is
            // COMMAND_SET_DURATION with iParam 0, so ReadScript sets the duration to 0.
            switch (split[0])
            {
                case "taper":
                    SetCommand(COMMAND_TAPER);
                    break;
                case "iswooddoor":
                    SetCommand(COMMAND_IS_WOOD_DOOR);
                    break;
                case "isstonedoor":
                    SetCommand(COMMAND_IS_STONE_DOOR);
                    break;
                case "isladder":
                    SetCommand(COMMAND_IS_LADDER);
                    break;
                case "setduration":
                    SetICommand(COMMAND_SET_DURATION, split);
                    break;
                case "settrigo":
                    SetCommand(COMMAND_SET_TRIGO);
                    break;
                case "stop":
                    SetCommand(COMMAND_STOP);
                    break;
            }
        }

        private void SetCommand(int command)
        {
            this.command = command;
        }

        private void SetICommand(int command, string[] s)
        {
            this.command = command;
            SetIParam(s);
        }

        private void SetSCommand(int command, string[] s)
        {
            this.command = command;
            SetSParam(s);
        }

        /// <summary>
        /// A missing or non-numeric value is swallowed and leaves iParam at 0: "setduration abc"
        /// gives 0.
        /// </summary>
        private void SetIParam(string[] s)
        {
            if (s.Length > 1)
            {
                try
                {
                    iParam = Convert.ToInt32(s[1]);
                }
                catch { }
            }
        }

        private void SetSParam(string[] s)
        {
            if (s.Length > 1)
            {
                try {
                    sParam = s[1];
                } catch { }
            }
        }
    }
}
