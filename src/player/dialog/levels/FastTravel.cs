using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.sanctuary;

namespace ProjectTower.player.dialog.levels
{
    /// <summary>
    /// Travel to a claimed sanctuary the player has been to (dialog level 3). Choosing one
    /// starts the player's fast-travel countdown toward its idol and closes the dialog;
    /// Player.Update moves the player when it runs out.
    /// </summary>
    public class FastTravel : DialogMenuLevel
    {
        int[] dest;

        public FastTravel()
        {
            item = new DialogMenuItem[0];
            dest = new int[0];
        }

        /// <summary>
        /// fromIdol is true when the list opens at a sanctuary's idol rather than from a guide.
        /// </summary>
        public void Init(Player p, bool fromIdol)
        {
            List<int> list = new List<int>();
            Sanctuary[] s = MapMgr.sanctuaryMgr.sanctuaries;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i].placed && s[i].creed != 0 && p.sanctuaryVisitCount[i] > 0 && p.creedStanding[s[i].creed] >= 0)
                    list.Add(i);
            }
            dest = list.ToArray();
            item = new DialogMenuItem[dest.Length + 1];
            for (int i = 0; i < dest.Length; i++)
                item[i] = new DialogMenuItem(i, PlayerStats.strs[34 + s[dest[i]].creed] + " " + (dest[i] + 1) + "  (" + InvPicker.strs[InvPicker.STRING_VISITS] + " " + p.sanctuaryVisitCount[dest[i]] + ")");
            item[dest.Length] = new DialogMenuItem(dest.Length, InvPicker.strs[InvPicker.STRING_CLOSE].ToString());
            selected = 0;
            title = new StringBuilder(InvPicker.strs[InvPicker.STRING_TRAVEL].ToString());
        }

        public override void Select(Player p)
        {
            if (selected < 0 || selected >= dest.Length)
            {
                Cancel(p);
                return;
            }
            Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[dest[selected]];
            p.fastTravelFrame = 5f;
            p.fastTravelDest = s.loc;
            p.isFastTravel = true;
            p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_FAST_TRAVEL);
        }

        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
        }
    }
}
