/*
 * A yes/no box shown over the key mapping level that asks before resetting a whole input profile.
 * Init records the profile index and wraps the localized warning into info lines. SelectedDraw
 * draws the box, lines and two buttons, and handles mouse hover and click the same way as the
 * key-conflict confirmation. YES calls Reset on the stored profile. YES, NO and Cancel all
 * transition back to key mapping and re-init it with that profile index.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using MapEdit;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.gamestate;

namespace ProjectTower.menu.levels.options
{
    public class ResetKeysYouSure : MenuLevel
    {
        const int YES = 0;
        const int NO = 1;
        /// <summary>
        /// Set by Init. It picks the profile to reset and the profile key mapping reopens on.
        /// </summary>
        int profileIdx;
        public ResetKeysYouSure()
        {
            item = new MenuItem[2]
            {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };

            hijackDraw = true;
            horizontalButtons = true;
            heavyConfirm = true;
            showParent = MenuMgr.LEVEL_KEY_MAPPING;
        }

        public void Init(int profileIdx, Player p)
        {
            this.profileIdx = profileIdx;
            // Must run before drawing, because SelectedDraw iterates over infos.
            infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(1093), 30, 3);
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            int w = (int)(320 * scale);
            int h = (int)(148 * scale);

            // With no anchor size given, the box centers on the screen.
            if (dRect.Width == 0 && dRect.Height == 0)
            {
                dRect = new Rectangle((int)ScrollManager.screenSize.X / 2, (int)ScrollManager.screenSize.Y / 2, 0, 0);
            }

            // A 320x148 scaled box centered on dRect. At scale 2 it is 640x296, with its top-left
            // 320 px left of and 148 px above the center.
            Rectangle rect = new Rectangle(dRect.Center.X - w / 2,
                                           dRect.Center.Y - h / 2,
                                           w,
                                           h);
            InterfaceRender.DrawRect(
                rect, alpha, 4);

            // Warning lines begin 30 px below the box top, 24 px apart, scaled.
            for (int i = 0; i < infos.Length; i++)
            {
                Text.DrawText(infos[i],
                       new Vector2(rect.Center.X, rect.Y + (i * 24 + 30) * scale),
                       new Color(1, 0.8f, 0.8f, alpha),
                       0.55f * scale,
                       TextAlign.Center,
                       270 * scale);
            }

            for (int i = 0; i < item.Length; i++)
            {
                // Two buttons at one third and two thirds of the box width, 110 px below its top,
                // scaled.
                Vector2 pos = new Vector2(rect.X + rect.Width * ((1 + i) / (float)(item.Length + 1)),
                                          rect.Y + 110 * scale);
                Text.DrawText(item[i].str[0],
                       pos,
                       new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)),
                       0.55f * scale,
                       TextAlign.Center);

                // Click area of 80x38 px around each label position.
                Rectangle btnRect = new Rectangle((int)pos.X - (int)(40 * scale), (int)pos.Y - (int)(18 * scale), (int)(80 * scale), (int)(38 * scale));

                // Hover selects the button. A click sets the player's queued accept flag instead
                // of acting directly.
                if (MouseMgr.IsMouseInRect(p, btnRect))
                {
                    selected = i;

                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }

                // Only buttons with a nonzero sel value get the highlight box, which fades with
                // sel.
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(btnRect, alpha * item[i].sel * 0.85f, 1);
                }
            }

            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case YES:
                    // Reset applies to the stored profile only. The other profile is untouched.
                    InputMgr.inputProfile[profileIdx].Reset();
                    p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_KEY_MAPPING);
                    ((KeyMapping)p.menuMgr.menuLevel[MenuMgr.LEVEL_KEY_MAPPING]).
                        Init(profileIdx);
                    break;
                case NO:
                    p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_KEY_MAPPING);
                    ((KeyMapping)p.menuMgr.menuLevel[MenuMgr.LEVEL_KEY_MAPPING]).
                        Init(profileIdx);
                    break;
            }

            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // Cancel leaves the profile as it was, like NO.
            p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_KEY_MAPPING);
            ((KeyMapping)p.menuMgr.menuLevel[MenuMgr.LEVEL_KEY_MAPPING]).
                Init(profileIdx);

            base.Cancel(p, o);
        }
    }
}
