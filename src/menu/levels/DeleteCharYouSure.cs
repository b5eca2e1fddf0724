/*
 * Shows the first confirmation before a character is deleted. The panel holds a title, wrapped
 * warning lines and Yes and No buttons; hovering the mouse selects a button and clicking queues an
 * accept. Yes moves to level 27. No and Cancel return to level 15. Nothing is deleted in this
 * class.
 */
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using ProjectTower.hud.notes;

namespace ProjectTower.menu.levels
{
    public class DeleteCharYouSure : MenuLevel
    {
        public const int YES = 0, NO = 1;

        public DeleteCharYouSure(Player p)
        {
            title = DialogEdit.LocStrings.GetLocString(158);
            showTitle = true;
            item = new MenuItem[]
            {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };
            // The warning is wrapped once, in the constructor, for the player passed in at that
            // point.
            infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(235), 32, 3);
            horizontalButtons = true;
            heavyConfirm = true;
            showParent = 15;
            hijackDraw = true;
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            float hdFactor = MapEdit.ScrollManager.GetHdFactor();
            // Because scale is multiplied by hdFactor here, every size below uses scale alone, and
            // base.SelectedDraw gets the combined value; at scale 1 and hdFactor 2 the panel is
            // 700 by 348.
            scale *= hdFactor;
            int width = (int)(350 * scale);
            int height = (int)(174 * scale);
            Rectangle outer = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);
            InterfaceRender.DrawRect(outer, alpha, 4);
            Text.DrawText(title, new Vector2(outer.Center.X, outer.Y + 30f * scale), new Color(1, 1, 1, alpha), 0.55f * scale, 1);
            for (int i = 0; i < infos.Length; i++)
            {
                // Warning lines are 24 units apart, starting 70 units below the top, and tinted
                // pink.
                Text.DrawText(infos[i], new Vector2(outer.Center.X, outer.Y + i * 24f * scale + 70f * scale), new Color(1, .8f, .8f, alpha), 0.55f * scale, 1);
            }
            for (int i = 0; i < item.Length; i++)
            {
                // Buttons sit at one third and two thirds of the panel width, 136 units below the
                // top.
                Vector2 loc = new Vector2(outer.X + outer.Width * ((1f + (float)i) / ((float)item.Length + 1f)), outer.Y + 136f*scale);
                Text.DrawText(item[i].str[0], loc, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);
                // A fixed 80 by 38 hit box, centred horizontally on the label and starting 18
                // units above it.
                Rectangle mRect = new Rectangle(
                    (int)(loc.X - 40f * scale), (int)(loc.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
                // Hovering makes this button the selection; a click only sets p.keyQueueAccept.
                if (MouseMgr.IsMouseInRect(p, mRect))
                {
                    selected = i;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(mRect, alpha * item[i].sel * 0.85f, 1);
                }
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case YES:
                    // Yes only moves on to level 27.
                    p.menuMgr.DoLevelTrans(27);
                    break;
                case NO:
                    p.menuMgr.DoLevelTrans(15);
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(15);
            base.Cancel(p, o);
        }
    }
}
