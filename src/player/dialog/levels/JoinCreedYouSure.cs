using System.Text;
using Microsoft.Xna.Framework;
using DialogEdit;
using MapEdit;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.sanctuary;

namespace ProjectTower.player.dialog.levels
{
    /// <summary>
    /// Yes/No before taking the oath of the creed of the sanctuary the player stands in. Taking it
    /// leaves every creed the player served (level -1, its work undone) and starts the new one at
    /// level 1. No and cancel return to the idol's menu.
    /// </summary>
    public class JoinCreedYouSure : DialogMenuLevel
    {
        const int YES = 0;
        const int NO = 1;

        int creed;

        public JoinCreedYouSure()
        {
            item = new DialogMenuItem[] {
                new DialogMenuItem(YES, LocStrings.GetLocStr(208)),
                new DialogMenuItem(NO, LocStrings.GetLocStr(209)) };
            hijackDraw = true;
            horizontalButtons = true;
            showParent = DialogMenuMgr.LEVEL_ICON_MAIN;
            title = new StringBuilder();
        }

        public void Init(Player p)
        {
            // Reset so that outside any sanctuary creed stays 0 and Select changes nothing.
            creed = 0;
            Character c = CharMgr.GetPlayerCharacter(p);
            int sanc = c == null ? -1 : MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
            if (sanc > -1)
                creed = MapMgr.sanctuaryMgr.sanctuaries[sanc].creed;
            // Creed names start at index 34, so creed 2 reads strs[36].
            title = new StringBuilder(LocStrings.GetLocStr(311) + ": " + PlayerStats.strs[34 + creed] + "?");
            // The cursor starts on No.
            selected = NO;
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            Rectangle rect = new Rectangle((int)ScrollManager.screenSize.X / 2 - 240, (int)ScrollManager.screenSize.Y / 2 - 100, 480, 200);
            rect = CoopAdjustRect(rect, p, 0);
            InterfaceRender.DrawRect(rect, alpha);
            Text.DrawText(title, new Vector2(rect.Center.X, rect.Y + 50f), new Color(1f, 1f, 1f, alpha), 0.55f, Text.CENTER);
            for (int i = 0; i < item.Length; i++)
            {
                // Buttons sit at even fractions of the width: with two items, at 1/3 and 2/3, so
                // 160 and 320 pixels into a 480-wide box.
                Vector2 v = new Vector2(rect.X + rect.Width * ((1 + i) / (float)(item.Length + 1)), rect.Bottom - 50f);
                Text.DrawText(item[i].str[0], v, new Color(1f, 1f, 1f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f, Text.CENTER);
                Rectangle hit = new Rectangle((int)v.X - 40, (int)v.Y - 18, 80, 38);
                if (MouseMgr.IsMouseInRect(p, hit))
                {
                    // Hovering moves the selection, and a click queues an accept as if the key
                    // were pressed.
                    selected = i;
                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }
                if (item[i].sel > 0f)
                    InterfaceRender.DrawRect(hit, alpha * item[i].sel * 0.85f, 1);
            }
        }

        public override void Select(Player p)
        {
            // With creed 0, Yes only returns to the idol's menu.
            if (selected == YES && creed > 0)
            {
                for (int i = 0; i < p.creedLevel.Length; i++)
                {
                    // Only creeds above level 0 are left. Those at 0 or already -1 keep their
                    // value, and the joined creed is skipped here.
                    if (p.creedLevel[i] > 0 && i != creed)
                    {
                        p.creedLevel[i] = -1;
                        WorkMenu.PurgeWork(p, i);
                    }
                }
                // Set to 1 even if the player already held this creed at a higher level.
                p.creedLevel[creed] = 1;
                Sanctuary.SetCreedAchievement(creed, p);
                ((IconMain)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ICON_MAIN]).Init(p);
            }
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
            base.Select(p);
        }

        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
            base.Cancel(p);
        }
    }
}
