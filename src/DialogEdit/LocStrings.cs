using System.Text;
using DialogEdit.dialog;
using ProjectTower;

namespace DialogEdit
{
    /// <summary>
    /// Localised text by id, from the table DialogMgr.Read loads. A language slot left empty falls
    /// back to the English text in slot 0.
    /// </summary>
    public static class LocStrings
    {
        public static string GetLocStr(int id)
        {
            string s = DialogMgr.locStrings[id].locStr[Game1.language];
            if (s == "")
                s = DialogMgr.locStrings[id].locStr[0];
            return s;
        }

        public static StringBuilder GetLocString(int id)
        {
            return new StringBuilder(GetLocStr(id));
        }
    }
}
