/*
 * Loads the release notes file, relative to the working directory, into wrapped lines for display.
 * Read must run before notes is used, and inited turns true only after a full read. Blank lines
 * stay as empty entries so paragraph gaps are kept.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;


namespace ProjectTower.hud.notes
{
	public class ReleaseNotes
	{
		public static StringBuilder[] notes;
		public static bool inited;
		
        public static void Read()
        {
            string path = "hud/notes/release.txt";

            List<StringBuilder> list = new List<StringBuilder>();

			using( StreamReader sr = new StreamReader( path ) ) {
                while (sr.Peek() >= 0) 
                {
                    string str = sr.ReadLine();
                    if ( str == "" ) 
						list.Add( new StringBuilder("") );
                    else {
						foreach( StringBuilder s in WordWrap.Wrap(null, str, 50, 7) )
							list.Add(s);
					}
                }
			}

			notes = list.ToArray();
			inited = true;
        }
    }
}
