/*
 * Describes a script command definition: its text and which kind of parameter it takes (none, a
 * string or an integer), as given by the nested ParamType enum.
 */
using System;

namespace CharlieWin.chars.script
{
    public class ScriptCommandDef
    {
        public string text;
        public ParamType paramType;

        public ScriptCommandDef(string text, ParamType paramType)
        {
            this.text = text;
            this.paramType = paramType;
        }

        public enum ParamType
        {
            None,
            String,
            Int
        }
    }
}
