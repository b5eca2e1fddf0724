/*
 * Lets the player choose an eye colour for the character being built in menu level 3, from a grid
 * of 10 cells laid out five per row. Each cell shows a small colour swatch and a preview of the
 * current body with its eye texture tinted in that colour. In SelectedDraw, hovering sets
 * selected, a click on a cell queues an accept, and a click off every cell queues a cancel. While
 * no transition runs, SelectedUpdate copies selected into CreateCharacter.startingEyes. Select
 * calls ConfirmChange and Cancel calls CancelChange, and both then return to level 3.
 */
using System.Linq;
using ProjectTower.hud;
using Microsoft.Xna.Framework;

using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;

namespace ProjectTower.menu.levels
{
    public class SelectEyeColor : MenuLevel
    {
        public SelectEyeColor()
        {
            showParent = 3;
            hijackDraw = true;

            // There is one item per eyeColor entry from 0 to 9, so that catalog needs at least 10
            // entries.
            item = new MenuItem[10];

            for (int i = 0; i < 10; i++)
            {
                item[i] = new MenuItem(i, ProjectTower.player.EyeCatalog.eyeColor[i].name.ToString());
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
                // The grid uses the same layout as the other grid pickers: column i % 5, row i /
                // 5, with bs-sized cells starting 340*hd left of the panel. With 10 items this
                // gives exactly two full rows.
                Rectangle r = new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd), (int)(64 * hd));

                // Hovering sets selected directly. mouseLocked stops the click check after the
                // loop from treating this click as a cancel.
                if (MouseMgr.IsMouseInRect(p, r))
                {
                    mouseLocked = true;
                    selected = i;

                    if (MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                // The outline's opacity runs from 0.5*alpha at a sel of 0 up to the full alpha at
                // a sel of 1. A positive sel adds a fill and the colour's name.
                InterfaceRender.DrawRect(r, alpha * (0.5f + item[i].sel * 0.5f), 1);
                if (item[i].sel > 0)
                    InterfaceRender.DrawRect(new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs), (int)(rect.Y + 30 * hd + (i / 5) * bs), (int)(64 * hd),
                        (int)(64 * hd)), alpha * item[i].sel, 0);

                if (item[i].sel > 0)
                {
                    Text.DrawText(item[i].str[0], new Vector2(rect.X - 340 * hd, rect.Y), new Color(1f, 1f, 1f, item[i].sel * alpha), 0.6f * hd);
                }

                // The swatch is drawn only while alpha is above 0.9, so it stays hidden for most
                // of a fade. It is a 12*hd square placed 48*hd into the cell, taken from source
                // rectangle (128,64,32,32) of interfaceTex.
                if (alpha > 0.9f)
                {
                    // Colour components are divided by 256 to turn them into a 0..1 tint, so a
                    // component of 128 gives 0.5.
                    SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Rectangle((int)(rect.X - 340 * hd + (i % 5) * bs + 48 * hd), (int)(rect.Y + 30 * hd + (i / 5) * bs + 48 * hd), (int)(12 * hd), (int)(12 * hd)), new Rectangle(128, 64, 32, 32),
                   new Color(ProjectTower.player.EyeCatalog.eyeColor[i].color.R / 256.0f, ProjectTower.player.EyeCatalog.eyeColor[i].color.G / 256.0f, ProjectTower.player.EyeCatalog.eyeColor[i].color.B / 256.0f, ProjectTower.player.EyeCatalog.eyeColor[i].color.A / 256.0f));
                }

                // This cast is outside the try block, so a level 3 that is not a CreateCharacter
                // throws here.
                CreateCharacter ccp = (CreateCharacter)p.menuMgr.menuLevel[3];
                // Any lookup or texture failure below is swallowed, leaving that cell without a
                // preview.
                try
                {

                    int texIdx = ProjectTower.player.SkinCatalog.skin[ccp.startingSkin].skinTextureIdx[ccp.startingSkinClass];
                    XTexture t = Textures.tex[texIdx];
                    if (t.IsLoaded())
                    {
                        // This preview uses a scale of 1*hd and sits 54*hd below the cell top. The
                        // beard and hair pickers use a scale of 0.9*hd.
                        float skinScale = 1f * hd;

                        Vector2 dOrigin = new Vector2(rect.X - 340 * hd + (i % 5) * 64 * hd +
                            32 * hd, rect.Y + 30 * hd + (i / 5) * 64 * hd +
                            54 * hd);

                        // The body is drawn at a quarter of the menu alpha, as a backdrop.
                        t.Draw(dOrigin, 1, ((new Vector2(1, 1) * skinScale)), 0,
                            1, 1, 1, 0.25f * alpha);

                        // The eye texture comes from the same skin and skin class as the body.
                        // Every cell draws it, including cell 0.
                        t = Textures.tex[ProjectTower.player.SkinCatalog.skin[ccp.startingSkin].eyeTextureIdx[ccp.startingSkinClass]];
                        if (t.IsLoaded())
                        {
                            // The eye's opacity is taken from the colour's own A component rather
                            // than from alpha, so the eyes do not fade with the menu.
                            t.Draw(dOrigin, 3, ((new Vector2(1, 1) * skinScale)), 0,
                            ProjectTower.player.EyeCatalog.eyeColor[i].color.R/256f, ProjectTower.player.EyeCatalog.eyeColor[i].color.G/256f,
                            ProjectTower.player.EyeCatalog.eyeColor[i].color.B/256f, ProjectTower.player.EyeCatalog.eyeColor[i].color.A/256f);
                        }
                    }
                }
                catch
                {
                }
            }

            // A click on none of the cells queues a cancel.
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
            // Writes to CreateCharacter happen only when transMode is 0. CreateCharacter's
            // SelectedUpdate then also runs, so the parent screen keeps updating.
            if (p.menuMgr.transMode == 0)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                cc.startingEyes = selected;
                cc.SelectedUpdate(p);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// ConfirmChange is called on the creation screen before transitioning back to it.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// CancelChange is called on the creation screen before transitioning back to it, mirroring
        /// Select.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();

            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
