/*
 * Holds one script command as a numeric command code together with an integer parameter and a
 * string parameter, all set by the constructor.
 */
namespace CharlieWin.chars.script
{
    public class ScriptCommand
    {
        public int command;
        public int iParam;
        public string sParam;

        public ScriptCommand(int command, int iParam, string sParam)
        {
            this.command = command;
            this.iParam = iParam;
            this.sParam = sParam;
        }
    }

    
}
