/*
 * Lets the player choose a hairstyle for the character built in menu level 3, from a 25-cell grid
 * of five rows by five columns. Each cell previews the current body at low opacity with that style
 * drawn over it. In SelectedDraw, hovering sets selected, a click in a cell queues an accept, and
 * a click outside every cell queues a cancel. While no transition runs, SelectedUpdate copies
 * selected into CreateCharacter.startingHair. Select calls ConfirmChange and Cancel calls
 * CancelChange, and both then transition back to level 3.
 */
using System.Linq;

using ProjectTower.gamestate;
using Microsoft.Xna.Framework;

using ProjectTower.hud;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.menu.levels
{
    public class SelectHair : MenuLevel
    {
        public SelectHair()
        {
            showParent = 3;
            hijackDraw = true;

            // There is one item per hairType entry from 0 to 24, so the hair catalog must hold at
            // least 25 entries.
            item = new MenuItem[25];

            for (int i = 0; i < 25; i++)
            {
                item[i] = new MenuItem(i, ProjectTower.player.HairCatalog.hairType[i].name.ToString());
            }

            gridButtons = true;
        }

        public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
        {
            float hd = MapEdit.ScrollManager.GetHdFactor();

            bool mouseLocked = false;

            int width = (int)(200 * hd);
            int height = (int)(396 * hd);

            Rectangle rect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2,
                (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);

            int bs = (int)(64 * hd);

            for (int i = 0; i < item.Length; i++)
            {
                // Cell i is at column i % 5 and row i / 5. For example, i = 24 is column 4, row 4,
                // so with hd = 1 its top-left is at rect.X - 84 and rect.Y + 286.
                Rectangle r = new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd), (int)(64 * hd));

                // Hovering changes selected immediately. mouseLocked marks that the pointer is on
                // a cell, for the cancel check after the loop.
                if (MouseMgr.IsMouseInRect(p, r))
                {
                    mouseLocked = true;
                    selected = i;

                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                // The outline's opacity scales from 0.5*alpha to the full alpha as item[i].sel
                // rises from 0 to 1. A positive sel adds a fill and the style name.
                InterfaceRender.DrawRect(r, alpha * (0.5f + item[i].sel * 0.5f), 1);
                if (item[i].sel > 0)
                    InterfaceRender.DrawRect(new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd),
                        (int)(64 * hd)), alpha * item[i].sel, 0);

                if (item[i].sel > 0)
                {
                    Text.DrawText(item[i].str[0], new Vector2(rect.X - 340 * hd, rect.Y), new Color(1f, 1f, 1f, item[i].sel * alpha), 0.6f * hd);

                }

                // The cast is outside the try block, so a wrong type at level 3 throws rather than
                // being caught.
                CreateCharacter ccp = (CreateCharacter)p.menuMgr.menuLevel[3];
                // Failures in the skin or hair lookups are swallowed, and that cell then has no
                // preview.
                try
                {

                    int texIdx = ProjectTower.player.SkinCatalog.skin[ccp.startingSkin].skinTextureIdx[ccp.startingSkinClass];
                    XTexture t = Textures.tex[texIdx];

                    if (t.IsLoaded())
                    {
                        float skinScale = 0.9f * hd;
                        // The anchor is the cell's horizontal centre, 54*hd down from the cell
                        // top.
                        Vector2 dOrigin = new Vector2(rect.X - 340 * hd + (i % 5) * 64 * hd +
                            32 * hd, rect.Y + 30 * hd +
                            (i / 5) * 64 * hd + 54 * hd);
                        // The body is drawn at a quarter of the menu alpha, behind the hair.
                        t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                            1, 1, 1, 0.25f * alpha);

                        // Entry 0 draws no hair texture, so its cell shows only the faint body.
                        if (i > 0)
                        {
                            texIdx = ProjectTower.player.HairCatalog.hairType[i].textureIdx;
                            t = Textures.tex[texIdx];

                            if (t.IsLoaded())
                            {
                                t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                                1, 1, 1, alpha);
                            }
                        }

                    }
                }
                catch
                {
                }
            }

            // A click that hit no cell cancels the level.
            if (MouseMgr.IsClick(p))
            {
                if (!mouseLocked)
                {
                    p.keyQueueCancel = true;
                }
            }

            // Unlike the beard and colour pickers, this picker also runs the base SelectedDraw
            // after its own drawing.
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            // The selection is pushed to CreateCharacter only when transMode is 0. The parent's
            // SelectedUpdate then runs, so the creation screen keeps updating.
            if (p.menuMgr.transMode == 0)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                cc.startingHair = selected;
                cc.SelectedUpdate(p);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// The change is confirmed on CreateCharacter before returning to level 3.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// The change is cancelled on CreateCharacter before returning to level 3.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();

            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
