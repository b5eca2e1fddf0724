/*
 * A scrolling list of the texture packages held in UGCManager. Each row shows a preview image, the
 * package name and an enabled marker, and activating a row flips that package's enabled flag and
 * calls UpdateAffectedTextures. Init clears initedItems, and the menu items are rebuilt from the
 * package list once UGCManager reaches its complete state. SelectedUpdate fades each package's
 * highlight alpha and eases keyScroll toward the focused row. SelectedDraw recomputes curRect and
 * selScroll every frame and maps the mouse onto lastSelected, selected and a queued accept. So
 * each update works from geometry left by the previous draw. While reading, on error or with no
 * packages, only a status line is drawn.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Steamworks;

using MapEdit;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.gamestate;
using ProjectTower.steam;
using ProjectTower.steam.ugc;

namespace ProjectTower.menu.levels.ugc
{
    public class TexturePackList : MenuLevel
    {
        /// <summary>
        /// Localized status texts built once and drawn in place of the list while reading, on
        /// error, or when there are no packages.
        /// </summary>
        StringBuilder readingStr;
        StringBuilder noContentStr;
        StringBuilder errorStr;
        /// <summary>
        /// Top y in screen pixels of the focused row's area. SelectedDraw writes it and
        /// SelectedUpdate compares it with curRect.
        /// </summary>
        float selScroll;
        /// <summary>
        /// The visible list band from the most recent draw.
        /// </summary>
        Rectangle curRect;
        /// <summary>
        /// The row that Select toggles. It is the row under the mouse, or otherwise a copy of
        /// selected.
        /// </summary>
        int lastSelected;
        /// <summary>
        /// The list scroll offset in unscaled pixels, multiplied by scale and subtracted from every
        /// row's y.
        /// </summary>
        float keyScroll;
        bool initedItems;
        public TexturePackList()
        {
            title = new StringBuilder("Texture Packs");
            // One blank placeholder item until the package list replaces it.
            item = new MenuItem[1]
            {
                new MenuItem(0, "")
            };
            showTitle = true;
            readingStr = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1097));
            noContentStr = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1098));
            errorStr = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1099));
            hijackDraw = true;
        }

        public void Init()
        {
            // Only the rebuild flag is reset. keyScroll, selected and lastSelected keep their
            // earlier values.
            initedItems = false;
        }

        public override void SelectedUpdate(Player p)
        {
            if (UGCManager.state == UGCManager.STATE_COMPLETE)
            {
                if (!initedItems)
                {
                    // One item per package, with the package index as id, so selected indexes
                    // packages directly.
                    item = new MenuItem[UGCManager.packages.Count];

                    for (int i = 0; i < item.Length; i++)
                    {
                        item[i] = new MenuItem(i, UGCManager.packages[i].name);
                    }

                    initedItems = true;
                }

                for (int j = 0; j < UGCManager.packages.Count; j++)
                {
                    // Highlight alpha moves by frameTime*10 per update and is clamped to 0..1. A
                    // full fade covers 0.1 of summed frameTime, for example six frames at
                    // frameTime 1/60.
                    if (j == selected)
                    {
                        if (UGCManager.packages[j].alpha < 1)
                        {
                            UGCManager.packages[j].alpha += Game1.frameTime * 10;
                            if (UGCManager.packages[j].alpha > 1)
                            {
                                UGCManager.packages[j].alpha = 1;
                            }
                        }
                    }
                    else
                    {
                        if (UGCManager.packages[j].alpha > 0)
                        {
                            UGCManager.packages[j].alpha -= Game1.frameTime * 10;
                            if (UGCManager.packages[j].alpha < 0)
                            {
                                UGCManager.packages[j].alpha = 0;
                            }
                        }
                    }
                }

                // Scroll speed grows with how far the row's top lies outside the band. A row 50 px
                // above curRect.Top changes keyScroll by 50*20*frameTime, about 16.7 at frameTime
                // 1/60, so the list moves fast at first and slows as the row nears the edge.
                if (selScroll < curRect.Top)
                {
                    keyScroll -= (curRect.Top - selScroll) * Game1.frameTime * 20;
                }
                if (selScroll > curRect.Bottom)
                {
                    keyScroll += (selScroll - curRect.Bottom) * Game1.frameTime * 20;
                }
            }

            base.SelectedUpdate(p);
        }

        public override void Select(Player p, int o)
        {
            // The range check skips toggling when the list is empty, for example with zero
            // packages and lastSelected still 0.
            if (lastSelected >= 0 && lastSelected < UGCManager.packages.Count)
            {
                UGCManager.packages[lastSelected].enabled = !UGCManager.packages[lastSelected].enabled;
                UGCManager.packages[lastSelected].UpdateAffectedTextures();
            }
            
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // Cancel always goes to menu level 32.
            p.menuMgr.DoLevelTrans(32);
            base.Cancel(p, o);
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            // An all-zero dRect means no anchor, so a 520x500 panel is placed with its top-left
            // 300 px left of and 250 px above the screen center, scaled. Both branches draw the
            // panel.
            if (dRect.X == 0 && dRect.Y == 0 && dRect.Width == 0 && dRect.Height == 0)
            {
                dRect = new Rectangle((int)ScrollManager.screenSize.X / 2 - (int)(300 * scale),
                                      (int)ScrollManager.screenSize.Y / 2 - (int)(250 * scale),
                                       (int)(520 * scale),
                                       (int)(500 * scale));

                InterfaceRender.DrawRect(dRect, alpha, 4);
            }
            else
            {
                InterfaceRender.DrawRect(dRect, alpha, 4);
            }

            // The visible list band starts 30 px below the panel top and ends 60 px above its
            // bottom, or sooner where a row's top (16 px above its text) would pass the 320 px
            // fade limit. Update compares selScroll against this band to decide scrolling.
            curRect = new Rectangle(dRect.X, 
                                    (int)(dRect.Y + 30 * scale), 
                                    dRect.Width, 
                                    Math.Min(dRect.Height - (int)(90 * scale), (int)((320 - 16 - 30) * scale)));

            float txtScale = 0.55f;

            switch (UGCManager.state)
            {
                case UGCManager.STATE_READING:
                    Text.DrawText(readingStr, new Vector2(dRect.Center.X, dRect.Center.Y), new Color(1, 1, 1, alpha), txtScale * scale, TextAlign.Center);
                    break;
                case UGCManager.STATE_ERROR:
                    Text.DrawText(errorStr, new Vector2(dRect.Center.X, dRect.Center.Y), new Color(1, 1, 1, alpha), txtScale * scale, TextAlign.Center);
                    break;
                case UGCManager.STATE_COMPLETE:
                    if (UGCManager.packages.Count > 0)
                    {
                        for (int i = 0; i < UGCManager.packages.Count; i++)
                        {
                            // Rows are 80 px apart, start 32 px into the panel and shift up by
                            // keyScroll. For example, at scale 1 row 2 with keyScroll 100 sits at
                            // dRect.Y+32+160-100 = dRect.Y+92.
                            Vector2 pos = new Vector2(dRect.X + 32 * scale, dRect.Y + 32 * scale + i * 80 * scale - keyScroll * scale);

                            // yscale fades rows outside the band from 32 to 320 px below the panel
                            // top, dropping 0.1 per pixel past either limit. A row 10 px past a
                            // limit reaches 0 and is neither drawn nor hit-tested.
                            float yscale = 1;
                            if (pos.Y < dRect.Y + 32 * scale)
                            {
                                yscale -= ((dRect.Y + 32 * scale) - pos.Y) * 0.1f;
                            }
                            if (pos.Y > dRect.Y + 320 * scale)
                            {
                                yscale -= (pos.Y - (dRect.Y + 320 * scale)) * 0.1f;
                            }

                            // The full 488x80 row area, starting 16 px left of and above the text
                            // position. It serves for hit testing, tinting and selScroll.
                            Rectangle outArea = new Rectangle((int)(pos.X - 16 * scale), (int)(pos.Y - 16 * scale), (int)(488 * scale), (int)(80 * scale));

                            // Hovering sets lastSelected. A click also sets selected and the
                            // player's queued accept flag.
                            if (yscale > 0 && MouseMgr.IsMouseInRect(p, outArea))
                            {
                                lastSelected = i;

                                if (MouseMgr.isClick)
                                {
                                    selected = i;

                                    if (MouseMgr.isClick)
                                    {
                                        p.keyQueueAccept = true;
                                    }
                                }

                                // Hovered rows get this tint on top of the one every visible row
                                // gets below.
                                InterfaceRender.DrawRect(outArea, 0.2f * alpha * yscale, 1);
                            }

                            // selScroll tracks the focused row even when it is faded out, so
                            // SelectedUpdate can scroll it back into the band.
                            if (lastSelected == i)
                            {
                                selScroll = outArea.Y;
                            }
                            
                            if (yscale > 0)
                            {
                                InterfaceRender.DrawRect(outArea, 0.2f * alpha * yscale, 1);

                                // The selection frame and fill fade in with the package alpha that
                                // SelectedUpdate animates.
                                if (UGCManager.packages[i].alpha > 0)
                                {
                                    InterfaceRender.DrawRect(new Rectangle((int)(pos.X - 16 * scale), (int)(pos.Y - 16 * scale), (int)(488 * scale), (int)(80 * scale)), alpha * yscale * UGCManager.packages[i].alpha, 1);
                                    InterfaceRender.DrawRect(new Rectangle((int)(pos.X - 16 * scale), (int)(pos.Y - 16 * scale), (int)(488 * scale), (int)(80 * scale)), alpha * yscale * UGCManager.packages[i].alpha * 0.5f, 0);
                                }

                                // Preview brightness runs from 0.5 for an unhighlighted row to 1
                                // for a fully highlighted one.
                                float bval = UGCManager.packages[i].alpha * 0.5f + 0.5f;
                                float texScale = 1;
                                // The preview fits a 118x80 box, whose width-to-height ratio is
                                // 1.475. A 256x128 image is wider than 128*1.475 = 188.8, so it
                                // scales by 118/256, about 0.46. A 100x100 image scales by 80/100.
                                if (UGCManager.packages[i].previewTexture.Width > UGCManager.packages[i].previewTexture.Height * 1.475f)
                                {
                                    texScale = 118.0f / UGCManager.packages[i].previewTexture.Width;
                                }
                                else
                                {
                                    texScale = 80.0f / UGCManager.packages[i].previewTexture.Height;
                                }

                                Rectangle previewRect = new Rectangle((int)(pos.X - 16 * scale), (int)(pos.Y - 16 * scale), (int)(118 * scale), (int)(80 * scale));
                                // The preview is drawn centered at 43 px right and 24 px below the
                                // text position, with its origin at the texture center.
                                SpriteTools.sprite.Draw(UGCManager.packages[i].previewTexture, pos + new Vector2((42 + 1) * scale, (16 + 8) * scale), new Rectangle(0, 0, UGCManager.packages[i].previewTexture.Width, UGCManager.packages[i].previewTexture.Height), new Color(bval, bval, bval, alpha * yscale), 0, new Vector2(UGCManager.packages[i].previewTexture.Width/2.0f, UGCManager.packages[i].previewTexture.Height/2.0f), texScale * scale, SpriteEffects.None, 1);
                                InterfaceRender.DrawRect(previewRect, alpha * yscale, 1);

                                // The name builder is created once per package and reused on later
                                // frames.
                                if (UGCManager.packages[i].nameStr == null)
                                {
                                    UGCManager.packages[i].nameStr = new StringBuilder(UGCManager.packages[i].name);
                                }

                                Text.DrawText(UGCManager.packages[i].nameStr, pos + new Vector2(132, 0) * scale, new Color(1, 1, 1, alpha * yscale), 0.5f * scale);

                                // The marker box is 32x32 unscaled and placed 116 scaled px into
                                // the row. When the package is enabled, a 32x32 icon from
                                // interfaceTex is drawn at its center at 0.7 size.
                                Rectangle textareaRect = new Rectangle(outArea.X + (int)(116 * scale), outArea.Y + 2, 32, 32);
                                InterfaceRender.DrawRect(textareaRect, alpha, 1);

                                if (UGCManager.packages[i].enabled)
                                {
                                    SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(textareaRect.Center.X, textareaRect.Center.Y), new Rectangle(128, 64, 32, 32), new Color(1, 1, 1, alpha), 0, new Vector2(16, 16), 0.7f, SpriteEffects.None, 1);
                                }
                            }

                            // With no active mouse, or with profile 0's mouse disabled,
                            // lastSelected follows the menu's selected index, so Select toggles
                            // the keyboard or gamepad choice. This runs after each row and
                            // overrides that row's hover result.
                            if (!MouseMgr.isActive)
                            {
                                lastSelected = selected;
                            }
                            else if (!InputMgr.inputProfile[0].mouseEnable)
                            {
                                lastSelected = selected;
                            }
                        }
                    } 
                    else
                    {
                        // Shown when reading completed with zero packages.
                        Text.DrawText(noContentStr, new Vector2(dRect.Center.X, dRect.Center.Y), new Color(1, 1, 1, alpha), txtScale * scale, TextAlign.Center);
                    }
                    break;
            }

            base.SelectedDraw(p, alpha, scale, dRect);
        }
    }
}
