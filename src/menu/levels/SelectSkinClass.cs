/*
 * Lets the player choose one of two skin classes for the character built in menu level 3, from a
 * two-row list rather than a grid. SelectedDraw draws the panel and rows, and moving the pointer
 * onto a different row changes selected and sets CreateCharacter.needsEquipmentUpdate. A click on
 * a row queues an accept, and a click elsewhere queues a cancel. While no transition runs,
 * SelectedUpdate copies selected into startingSkinClass. Select calls ConfirmChange and Cancel
 * calls CancelChange, and both then return to level 3.
 */
using System.Linq;
using ProjectTower.hud;
using Microsoft.Xna.Framework;

namespace ProjectTower.menu.levels
{
    public class SelectSkinClass : MenuLevel
    {
        public SelectSkinClass()
        {
            showParent = 3;
            hijackDraw = true;

            // There are two items, taken from skinClasses[0] and skinClasses[1].
            item = new MenuItem[2];

            for (int i = 0; i < 2; i++)
            {
                item[i] = new MenuItem(i, ProjectTower.player.SkinCatalog.skinClasses[i].ToString());
            }
        }

        public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
        {
            float hd = MapEdit.ScrollManager.GetHdFactor();

            float interval = 36 * hd;
            bool mouseLocked = false;

            int width = (int)(200 * hd);
            int height2 = 2 * (int)interval;

            // The panel is 2*36*hd tall, centred and then shifted 188*hd left (164*hd + 24*hd) and
            // 134*hd up. The name field in SelectName uses the same offsets.
            Rectangle rect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2 - width / 2 -
                164 * hd - 24 * hd), (int)(MapEdit.ScrollManager.screenSize.Y / 2.0f -
                134 * hd), (int)(width + hd * 2), height2);

            InterfaceRender.DrawRect(rect, alpha * 0.95f);

            int iconOffs = 0;

            for (int i = 0; i < 2; i++)
            {
                // Row i starts interval*i below the panel top. For example, with hd = 1 row 1
                // begins at rect.Y + 36.
                Rectangle rectRow = new Rectangle(rect.X, rect.Y + iconOffs + i * (int)interval, (int)(200 * hd), (int)(36 * hd));

                if (MouseMgr.IsMouseInRect(p, rectRow))
                {
                    mouseLocked = true;

                    // The flag is raised only when the hovered row differs from the current
                    // selection, so resting the pointer on one row does not set it every frame.
                    if (selected != i)
                    {
                        selected = i;
                        ((CreateCharacter)p.menuMgr.menuLevel[3]).needsEquipmentUpdate = true;
                    }

                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }
                // The row outline's opacity rises from 0.5*alpha to the full alpha as item[i].sel
                // goes from 0 to 1. Labels are always drawn here, unlike in the grid pickers.
                InterfaceRender.DrawRect(rectRow, alpha * (0.5f + item[i].sel * 0.5f), 1);

                Text.DrawText(item[i].str[0], new Vector2(rect.X + 4 * hd, rect.Y + iconOffs + 17 *
                    hd + i * interval), new Color(1f, 1f, 1f, alpha *
                    (item[i].sel * 0.5f + 0.5f)), 0.55f * hd);
            }

            // A click on neither row queues a cancel.
            if (MouseMgr.IsClick(p))
            {
                if (!mouseLocked)
                {
                    p.keyQueueCancel = true;
                }
            }

            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            // The class is written only when transMode is 0. CreateCharacter's SelectedUpdate then
            // also runs.
            if (p.menuMgr.transMode == 0)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                cc.startingSkinClass = selected;
                cc.SelectedUpdate(p);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// The change is confirmed on CreateCharacter before the transition back to level 3.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// The change is cancelled on CreateCharacter before the transition back to level 3.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();

            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
