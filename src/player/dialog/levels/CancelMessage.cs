/*
 * Same yes/no box as the message confirmation, but with title string 261. Yes starts special
 * transition 0 without touching the character. No or cancel returns to menu level 9, which is also
 * the level shown behind.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.player.dialog.levels
{
    public class CancelMessage : DialogMenuLevel
    {
        const int YES = 0;
        const int NO = 1;

        public CancelMessage() : base()
        {
            item = new DialogMenuItem[2];
			item[0] = new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208));
			item[1] = new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209));

            hijackDraw = true;
            horizontalButtons = true;
			title = DialogEdit.LocStrings.GetLocString(261);

            showParent = 9;
        }
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
			// A 260 by 108 box at scale 1, centred and then moved by CoopAdjustRect for the given
			// player.
			int width = (int)(260*scale);
			int height = (int)(108*scale);
            Rectangle rect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - (width) / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - (height) / 2, width, height);
            rect = CoopAdjustRect(rect, p, 0);

            hud.InterfaceRender.DrawRect(rect, alpha);

            hud.Text.DrawText(title, new Vector2(rect.Center.X, rect.Y + 30 * scale), new Color(1, 1, 1, alpha), 0.55f * scale, 1, 250 * scale);

            for (int i = 0; i < item.Length; ++i)
            {
                // With two items, the buttons sit at one third and two thirds of the width, 72
                // below the top.
                Vector2 pos = new Vector2(rect.X + rect.Width * ((1 + i) / (float)(item.Length + 1)), rect.Y + 72 * scale);
                hud.Text.DrawText(item[i].str[0], pos, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                Rectangle rect2 = new Rectangle((int)(pos.X - (40 * scale)), (int)(pos.Y - (18 * scale)), (int)(80 * scale), (int)(38 * scale));

                if (hud.MouseMgr.IsMouseInRect(p, rect2))
                {
                    // Hovering selects a button; a click only queues an accept for the player.
                    this.selected = i;
                    if (hud.MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                if (item[i].sel > 0)
			        hud.InterfaceRender.DrawRect(rect2, alpha * item[i].sel * 0.85f, 1);
            }
        }

        public override void Select(Player p)
        {
            switch (selected)
			{
				// Unlike the message confirmation, Yes sets no animation or icon before the
				// transition.
				case YES:
					p.dialog.menuMgr.DoSpecialTrans(0);
					break;
				case NO:
					p.dialog.menuMgr.DoLevelTrans(9);
					break;
			}
    		base.Select(p);
        }

        public override void Cancel(Player p)
        {
            // Backing out goes to level 9 rather than leaving the dialog.
            p.dialog.menuMgr.DoLevelTrans(9);
			base.Cancel (p);
        }
    }
}
