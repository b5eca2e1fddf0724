/*
 * Lets the player choose a beard for the character being built on the creation screen, which is
 * held in menu level 3, from a grid of 11 cells. Each frame, SelectedDraw lays the cells out five
 * per row and sets selected to whichever cell the mouse is over. A click inside a cell queues an
 * accept, and a click outside every cell queues a cancel. While no transition is running,
 * SelectedUpdate copies selected into CreateCharacter.startingBeard. Select calls
 * CreateCharacter's ConfirmChange and Cancel calls its CancelChange, and both then transition back
 * to level 3.
 */
using System.Linq;

using ProjectTower.gamestate;
using Microsoft.Xna.Framework;

using ProjectTower.hud;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.menu.levels
{
    public class SelectBeard : MenuLevel
    {
        public SelectBeard()
        {
            showParent = 3;
            hijackDraw = true;

            // There is one item per beardType entry from 0 to 10, so the beard catalog must hold
            // at least 11 entries or the indexing in this loop fails during construction.
            item = new MenuItem[11];

            for (int i = 0; i < 11; i++)
            {
                item[i] = new MenuItem(i, ProjectTower.player.BeardCatalog.beardType[i].name.ToString());
            }

            gridButtons = true;
        }

        public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
        {
            float hd = MapEdit.ScrollManager.GetHdFactor();

            int width = (int)(200 * hd);
            int height = (int)(396 * hd);

            bool mouseLocked = false;

            // The panel is centred on the screen. Every cell position below is measured from its
            // top-left corner rather than from the screen.
            Rectangle rect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2,
                (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);

            int bs = (int)(64 * hd);

            for (int i = 0; i < item.Length; i++)
            {
                // Cell i sits at column i % 5 and row i / 5, each bs pixels square, starting
                // 340*hd left of the panel and 30*hd below it. For example, with hd = 1, i = 7 is
                // column 2, row 1, so x = rect.X - 212 and y = rect.Y + 94.
                Rectangle r = new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd), (int)(64 * hd));

                // Hovering alone changes selected, so the preview follows the pointer. mouseLocked
                // records that some cell is under the pointer, and the outside-click check after
                // the loop relies on it.
                if (MouseMgr.IsMouseInRect(p, r))
                {
                    mouseLocked = true;
                    selected = i;

                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                // The outline's opacity grows with item[i].sel: a sel of 0 gives 0.5*alpha and a
                // sel of 1 gives the full alpha. A positive sel also adds a filled overlay and the
                // item's name.
                InterfaceRender.DrawRect(r, alpha * (0.5f + item[i].sel * 0.5f), 1);
                if (item[i].sel > 0)
                    InterfaceRender.DrawRect(new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd),
                        (int)(64 * hd)), alpha * item[i].sel, 0);

                if (item[i].sel > 0)
                {
                    // The name is drawn at the panel's top edge, at the x of the grid's first
                    // column, so every item with a positive sel writes at the same spot.
                    Text.DrawText(item[i].str[0], new Vector2(rect.X - 340 * hd, rect.Y), new Color(1f, 1f, 1f, item[i].sel * alpha), 0.6f * hd);

                }

                // The cast to CreateCharacter sits outside the try block, so if level 3 is not a
                // CreateCharacter the cast throws instead of being swallowed.
                CreateCharacter ccp = (CreateCharacter)p.menuMgr.menuLevel[3];
                // Any exception from the catalog or texture lookups below is caught and ignored,
                // so that cell is drawn without a preview.
                try
                {

                    // The body texture comes from the skin and skin class currently chosen in
                    // CreateCharacter.
                    int texIdx = ProjectTower.player.SkinCatalog.skin[ccp.startingSkin].skinTextureIdx[ccp.startingSkinClass];
                    XTexture t = Textures.tex[texIdx];

                    if (t.IsLoaded())
                    {
                        float skinScale = 0.9f * hd;
                        // The preview anchor is the centre of the cell horizontally (+32*hd) and
                        // 48*hd below the cell's top.
                        Vector2 dOrigin = new Vector2(rect.X - 340 * hd + (i % 5) * 64 * hd +
                            32 * hd, rect.Y + 30 * hd + (i / 5) * 64 * hd +
                            48 * hd);
                        // The body is drawn at a quarter of the menu alpha, as a faint backdrop
                        // behind the beard.
                        t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                            1, 1, 1, 0.25f * alpha);

                        // Entry 0 gets no beard overlay, so its cell shows only the faint body.
                        if (i > 0)
                        {
                            texIdx = ProjectTower.player.BeardCatalog.beardType[i].textureIdx;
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

            // A click that landed on no cell in this frame cancels the level.
            if (MouseMgr.IsClick(p))
            {
                if (!mouseLocked)
                {
                    p.keyQueueCancel = true;
                }
            }
        }

        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            // The chosen beard is written to CreateCharacter only when transMode is 0.
            // CreateCharacter's own SelectedUpdate is then also run, so the parent screen keeps
            // updating while this level is open.
            if (p.menuMgr.transMode == 0)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                cc.startingBeard = selected;
                cc.SelectedUpdate(p);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// ConfirmChange is called before DoLevelTrans(3), which returns to the creation screen.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// Mirrors Select, but calls CancelChange instead of ConfirmChange before returning to
        /// level 3.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();
            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
