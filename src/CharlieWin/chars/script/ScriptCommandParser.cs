/*
 * Converts a text command such as "goto 12" or "sound door" into a ScriptCommand that holds a
 * table index and one parameter. ParseString trims the line, splits off the first word and
 * searches defs in order for a non-null entry whose text matches that word exactly, so case
 * matters. The matching entry's ParamType decides what the rest of the line becomes: an int, a
 * string, or nothing. The defs table is the only state, and it is shared and never changed here.
 */
using System;
using System.Globalization;

namespace CharlieWin.chars.script
{
    /// <summary>
    /// Turns a keyframe script line, "COMMAND [PARAM]", into the numbered command that
    /// CharScript.DoScript runs. A command's number is its index in defs; null slots are numbers
    /// DoScript doesn't run.
    /// </summary>
    public static class ScriptCommandParser
    {
        /// <summary>
        /// One-letter aliases for the parameter types, so each table row fits several definitions
        /// on one line.
        /// </summary>
        private const ScriptCommandDef.ParamType N = ScriptCommandDef.ParamType.None;
        private const ScriptCommandDef.ParamType I = ScriptCommandDef.ParamType.Int;
        private const ScriptCommandDef.ParamType S = ScriptCommandDef.ParamType.String;

        /// <summary>
        /// Order is meaning: a definition's position is the number ParseString returns, so moving,
        /// inserting or removing an entry renumbers every entry after it. A null slot is skipped by
        /// the search, so no text can produce that number.
        /// </summary>
        public static readonly ScriptCommandDef[] defs = new ScriptCommandDef[] {
            /* 0 */ new ScriptCommandDef("none", N), new ScriptCommandDef("setanim", S), new ScriptCommandDef("goto", I), new ScriptCommandDef("jump", I),
            /* 4 */ new ScriptCommandDef("chargejump", I), new ScriptCommandDef("pushback", I), new ScriptCommandDef("gotoall", I), new ScriptCommandDef("gotolower", I),
            /* 8 */ new ScriptCommandDef("gotoupper", I), new ScriptCommandDef("cleargotos", N), new ScriptCommandDef("float", N), new ScriptCommandDef("dead", N),
            /* 12 */ new ScriptCommandDef("ethereal", N), new ScriptCommandDef("solid", N), new ScriptCommandDef("gotocombo", I), new ScriptCommandDef("quake", I),
            /* 16 */ new ScriptCommandDef("runjump", N), new ScriptCommandDef("gotocharge", I), new ScriptCommandDef("nofloat", N), new ScriptCommandDef("ifnotup", I),
            /* 20 */ new ScriptCommandDef("ifnotdown", I), new ScriptCommandDef("rollstamina", N), new ScriptCommandDef("attackstamina", N), new ScriptCommandDef("blockstamina", N),
            /* 24 */ new ScriptCommandDef("showgrabber", S), new ScriptCommandDef("drop", N), new ScriptCommandDef("ladderupstep", N), new ScriptCommandDef("slidecheck", N),
            /* 28 */ new ScriptCommandDef("ledgeland", N), new ScriptCommandDef("ledgerearm", N), new ScriptCommandDef("ladderdownstep", N), new ScriptCommandDef("sound", S),
            /* 32 */ new ScriptCommandDef("playmove", N), new ScriptCommandDef("jumpdown", I), new ScriptCommandDef("useitem", N), new ScriptCommandDef("castspell", N),
            /* 36 */ null, new ScriptCommandDef("firesequence", N), new ScriptCommandDef("jab", N), new ScriptCommandDef("fierce", N),
            /* 40 */ new ScriptCommandDef("hitvox", N), new ScriptCommandDef("dievox", N), new ScriptCommandDef("laugh", N), new ScriptCommandDef("growl", N),
            /* 44 */ new ScriptCommandDef("scream", N), null, new ScriptCommandDef("closebottle", N), new ScriptCommandDef("item", N),
            /* 48 */ new ScriptCommandDef("resetswipes", N), new ScriptCommandDef("gotoitem", I), new ScriptCommandDef("warpin", N), new ScriptCommandDef("warpout", N),
            /* 52 */ new ScriptCommandDef("warpglow", N), new ScriptCommandDef("gotorelease", I), new ScriptCommandDef("leap", N), new ScriptCommandDef("aim", N),
            /* 56 */ new ScriptCommandDef("noaim", N), new ScriptCommandDef("gotostrong", I), new ScriptCommandDef("airpush", I), new ScriptCommandDef("vertigo", N),
            /* 60 */ new ScriptCommandDef("gotoattack", I), new ScriptCommandDef("gotoupper2", I), new ScriptCommandDef("rollgoto", N), new ScriptCommandDef("spellglow", N),
            /* 64 */ new ScriptCommandDef("ifbuffed", I), new ScriptCommandDef("riposte", N), new ScriptCommandDef("coin25", I), new ScriptCommandDef("coin50", I),
            /* 68 */ new ScriptCommandDef("coin75", I), new ScriptCommandDef("gotooff", I), new ScriptCommandDef("chargeatk", N), new ScriptCommandDef("chargestrong", N),
            /* 72 */ new ScriptCommandDef("ifdowned", I), new ScriptCommandDef("stomp", N), new ScriptCommandDef("nostomp", N), new ScriptCommandDef("warpnear", N),
            /* 76 */ new ScriptCommandDef("targetglow", N), null, new ScriptCommandDef("claimsanctuary", N), new ScriptCommandDef("ifcol", I),
            /* 80 */ new ScriptCommandDef("killdialog", N), new ScriptCommandDef("offhand", N), new ScriptCommandDef("ruinghost", N), new ScriptCommandDef("ifnear", I),
            /* 84 */ new ScriptCommandDef("aircombo", N), new ScriptCommandDef("ifdead", I), new ScriptCommandDef("grabdamage", I), new ScriptCommandDef("gotostronglight", I),
            /* 88 */ new ScriptCommandDef("noturn", N), new ScriptCommandDef("turn", N), new ScriptCommandDef("nofriction", N), new ScriptCommandDef("friction", N),
            /* 92 */ new ScriptCommandDef("capestep", N), new ScriptCommandDef("minicapestep", N), new ScriptCommandDef("grabbuff", I), new ScriptCommandDef("throwgrabber", S),
            /* 96 */ new ScriptCommandDef("randomwarp", N), new ScriptCommandDef("warpfade", N), new ScriptCommandDef("spellcharge", N), new ScriptCommandDef("gotolower2", I),
            /* 100 */ new ScriptCommandDef("ifphase", I), new ScriptCommandDef("facetarget", N), new ScriptCommandDef("mashgoto", I), new ScriptCommandDef("zoombump", I),
            /* 104 */ new ScriptCommandDef("resetswipecount", N), new ScriptCommandDef("chargereflect", I), new ScriptCommandDef("canroll", N), new ScriptCommandDef("ifcrazed", I),
            /* 108 */ new ScriptCommandDef("gotostrongupper", I), new ScriptCommandDef("gotostronglower", I), new ScriptCommandDef("dropgrabber", S), new ScriptCommandDef("gotojump", I),
            /* 112 */ new ScriptCommandDef("warp", N), new ScriptCommandDef("grabstab", N), new ScriptCommandDef("grabthrow", N), new ScriptCommandDef("grabcrush", N),
            /* 116 */ new ScriptCommandDef("cosmetic1", N), new ScriptCommandDef("cosmetic2", N), new ScriptCommandDef("cosmetic3", N), new ScriptCommandDef("namelessend", N),
        };

        /// <summary>
        /// Returns null for an empty line or a word that names no command. A missing or
        /// non-numeric int parameter reads as 0.
        /// </summary>
        public static ScriptCommand ParseString(string line)
        {
            // The limit of 2 keeps everything after the first word in one piece, so a string
            // parameter may contain spaces.
            string[] s = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // Only an empty or all-space line gets here.
            if (s.Length == 0) return null;
            // This is a linear search in which the first matching index wins. If a name appeared
            // twice, the later slot could never be returned.
            for (int i = 0; i < defs.Length; i++)
            {
                // The comparison is ordinal and case-sensitive, so "Goto" matches nothing and the
                // method returns null.
                if (defs[i] == null || defs[i].text != s[0]) continue;
                // Trim removes any spaces left around the remainder after the split. When a
                // command has no parameter, param stays null.
                string param = s.Length > 1 ? s[1].Trim() : null;
                int iParam = 0;
                string sParam = null;
                // An int parameter on a None command, or a parameter on any other type, is parsed
                // nowhere and silently dropped.
                if (defs[i].paramType == ScriptCommandDef.ParamType.Int && param != null)
                {
                    // With the invariant culture and NumberStyles.Integer, a sign and surrounding
                    // spaces are allowed: "goto -3" gives -3. "goto 3.5" or a value beyond Int32
                    // fails, and TryParse then leaves iParam at 0, the same as a missing
                    // parameter.
                    int.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out iParam);
                }
                if (defs[i].paramType == ScriptCommandDef.ParamType.String)
                {
                    // The remainder is kept whole, so "sound door open" gives "door open", and a
                    // String command without a parameter gets null.
                    sParam = param;
                }
                // The index i, not the command text, is what the ScriptCommand carries forward.
                return new ScriptCommand(i, iParam, sParam);
            }
            // The word matched no non-null entry.
            return null;
        }
    }
}
