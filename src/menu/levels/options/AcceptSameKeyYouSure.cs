/*
 * A yes/no box shown over the key mapping level when a newly entered key clashes with an existing
 * binding. Init stores the pending assignment (key code, mapping slot, map index, profile) and
 * builds the warning lines with the clashing key's name. SelectedDraw reads those lines, lays out
 * the box and two buttons, and turns mouse hover and click into selection and a queued accept.
 * Only YES writes the key. YES, NO and Cancel each return to the key mapping level and re-init it
 * with the stored profile index. Init must run before the box is drawn, because SelectedDraw reads
 * infos.
 */
using System;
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
    public class AcceptSameKeyYouSure : MenuLevel
    {
        /// <summary>
        /// YES and NO are both item ids and item indices, so Select can compare selected against
        /// them directly.
        /// </summary>
        const int YES = 0;
        const int NO = 1;

        /// <summary>
        /// The pending assignment set by Init and applied to the input profile only on YES.
        /// </summary>
        int keyEnter;
        int keyIdx;
        int mapIdx;
        int profileIdx;
        public AcceptSameKeyYouSure()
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

        public void Init(Player p, string conflictKeyName, int keyEnter, int keyIdx, int mapIdx, int profileIdx)
        {
            this.keyEnter = keyEnter;
            this.keyIdx = keyIdx;
            this.mapIdx = mapIdx;
            this.profileIdx = profileIdx;

            // The [key] placeholder in the localized text is replaced by the clashing key's name
            // before the text is wrapped into lines.
            infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(1094).Replace("[key]", conflictKeyName), 30, 3);
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            int w = (int)(320 * scale);
            int h = (int)(148 * scale);

            // A zero-sized dRect means no anchor was given, so the box centers on the screen.
            if (dRect.Width == 0 && dRect.Height == 0)
            {
                dRect = new Rectangle((int)ScrollManager.screenSize.X / 2, (int)ScrollManager.screenSize.Y / 2, 0, 0);
            }

            // The 320x148 box, scaled, is centered on dRect's center. For example, at scale 1 with
            // center (640,360) its top-left is (480,286).
            Rectangle rect = new Rectangle(dRect.Center.X - w / 2,
                                           dRect.Center.Y - h / 2,
                                           w,
                                           h);
            InterfaceRender.DrawRect(
                rect, alpha, 4);

            // Info lines start 30 px below the box top and step down 24 px each, both scaled.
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
                // Buttons sit at equal fractions of the box width. With two items that is 1/3 and
                // 2/3, so about 107 and 213 px from the left edge at scale 1.
                Vector2 pos = new Vector2(rect.X + rect.Width * ((1 + i) / (float)(item.Length + 1)),
                                          rect.Y + 110 * scale);
                Text.DrawText(item[i].str[0],
                       pos,
                       new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)),
                       0.55f * scale,
                       TextAlign.Center);

                // The hit area is an 80x38 box around the label position, reaching 40 px left and
                // 18 px up.
                Rectangle btnRect = new Rectangle((int)pos.X - (int)(40 * scale), (int)pos.Y - (int)(18 * scale), (int)(80 * scale), (int)(38 * scale));

                // Hovering moves the selection to this button. A click only sets the player's
                // queued accept flag and does not act here.
                if (MouseMgr.IsMouseInRect(p, btnRect))
                {
                    selected = i;

                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }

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
                    // Overwrites binding mapIdx of mapping keyIdx in the stored profile with
                    // keyEnter.
                    InputMgr.inputProfile[profileIdx].inputMapping[keyIdx].SetKey(mapIdx, keyEnter);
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
            // Cancel matches NO: it writes nothing and reopens key mapping on the same profile.
            p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_KEY_MAPPING);
            ((KeyMapping)p.menuMgr.menuLevel[MenuMgr.LEVEL_KEY_MAPPING]).
                Init(profileIdx);

            base.Cancel(p, o);
        }
    }
}
