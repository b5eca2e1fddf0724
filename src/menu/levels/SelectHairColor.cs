/*
 * Lets the player choose a hair colour for the character built in menu level 3, from an 18-cell
 * grid of five columns. Each cell shows a small swatch plus the currently chosen hairstyle tinted
 * in that colour over a faint body. In SelectedDraw, hovering sets selected, clicking a cell
 * queues an accept, and clicking outside every cell queues a cancel. While no transition runs,
 * SelectedUpdate copies selected into CreateCharacter.startingHairColor. Select calls
 * ConfirmChange and Cancel calls CancelChange, and both then transition back to level 3.
 */
using System.Linq;
using ProjectTower.hud;
using Microsoft.Xna.Framework;

using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.menu.levels
{
    public class SelectHairColor : MenuLevel
    {
        public SelectHairColor()
        {
            showParent = 3;
            hijackDraw = true;

            // There is one item per hairColor entry from 0 to 17, so that catalog needs at least
            // 18 entries.
            item = new MenuItem[18];

            for (int i = 0; i < 18; i++)
            {
                item[i] = new MenuItem(i, ProjectTower.player.HairCatalog.hairColor[i].name.ToString());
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
                // Cells use column i % 5 and row i / 5, so the 18 items fill three rows of five
                // and a fourth row of three (i = 15 to 17).
                Rectangle r = new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd), (int)(64 * hd));

                // Hovering sets selected. mouseLocked keeps the click check after the loop from
                // cancelling when the pointer is on a cell.
                if (MouseMgr.IsMouseInRect(p, r))
                {
                    mouseLocked = true;
                    selected = i;

                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                // The outline's opacity is 0.5*alpha at a sel of 0 and the full alpha at a sel of
                // 1. A positive sel also draws a fill and the colour's name.
                InterfaceRender.DrawRect(r, alpha * (0.5f + item[i].sel * 0.5f), 1);
                if (item[i].sel > 0)
                    InterfaceRender.DrawRect(new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd),
                        (int)(64 * hd)), alpha * item[i].sel, 0);

                if (item[i].sel > 0)
                {
                    Text.DrawText(item[i].str[0], new Vector2(rect.X - 340 * hd, rect.Y), new Color(1f, 1f, 1f, item[i].sel * alpha), 0.6f * hd);
                }

                // The swatch appears only while alpha is above 0.9. It is a 12*hd square 48*hd
                // into the cell, taken from source rectangle (128,64,32,32) of interfaceTex.
                if (alpha > 0.9f)
                {
                    // The swatch tint divides each component by 256, so a component of 64 gives
                    // 0.25. This includes the colour's own A component.
                    SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs + 48 * hd), (int)(rect.Y + 30 * hd +
                        (i / 5) * bs + 48 * hd), (int)(12 * hd), (int)(12 * hd)), new Rectangle(128, 64, 32, 32),
                   new Color(ProjectTower.player.HairCatalog.hairColor[i].color.R / 256.0f, ProjectTower.player.HairCatalog.hairColor[i].color.G / 256.0f,
                       ProjectTower.player.HairCatalog.hairColor[i].color.B / 256.0f, ProjectTower.player.HairCatalog.hairColor[i].color.A / 256.0f));


                }

                // The cast is outside the try block, so a level 3 of another type throws here.
                CreateCharacter ccp = (CreateCharacter)p.menuMgr.menuLevel[3];
                // Any lookup or texture failure in the preview is swallowed for that cell.
                try
                {

                    int texIdx = ProjectTower.player.SkinCatalog.skin[ccp.startingSkin].skinTextureIdx[ccp.startingSkinClass];
                    XTexture t = Textures.tex[texIdx];

                    if (t.IsLoaded())
                    {
                        float skinScale = 0.9f * hd;
                        // The anchor is the cell's horizontal centre, 54*hd below the cell top,
                        // drawn at 0.9*hd scale.
                        Vector2 dOrigin = new Vector2(rect.X - 340 * hd + (i % 5) * 64 * hd +
                            32 * hd, rect.Y + 30 * hd +
                            (i / 5) * 64 * hd + 54 * hd);
                        // The body is drawn at a quarter of the menu alpha, as a backdrop.
                        t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                            1, 1, 1, 0.25f * alpha);

                        // Every cell previews the hairstyle already chosen in CreateCharacter
                        // (startingHair), not a style tied to i. Only the tint changes from cell
                        // to cell.
                        texIdx = ProjectTower.player.HairCatalog.hairType[ccp.startingHair].textureIdx;
                        t = Textures.tex[texIdx];

                        if (t.IsLoaded())
                        {
                            // The tint takes R, G and B from colour i divided by 256, but its
                            // opacity comes from the menu alpha. The colour's A component is used
                            // only for the swatch.
                            t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                            ProjectTower.player.HairCatalog.hairColor[i].color.R/256f, ProjectTower.player.HairCatalog.hairColor[i].color.G/256f,
                            ProjectTower.player.HairCatalog.hairColor[i].color.B/256f, alpha);
                        }
                    }
                }
                catch
                {
                }
            }

            // A click that touched no cell in this frame queues a cancel.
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
            // The colour is written to CreateCharacter only when transMode is 0. The parent's
            // SelectedUpdate then runs as well.
            if (p.menuMgr.transMode == 0)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                cc.startingHairColor = selected;
                cc.SelectedUpdate(p);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// ConfirmChange runs before the transition back to the creation screen.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// CancelChange runs before the transition back to the creation screen.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();

            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
