/*
 * Runs one page of a skill-tree menu: SelectedUpdate reads input each frame, Draw lays out the
 * panels and does mouse hit-testing, and Prepare renders the tree into an off-screen texture that
 * Draw hands to DrawLevelUp. Init must run before the page opens; it seeds compareStats, resets
 * zoom, picks a starting node and asks for a refresh of nodeCanUnlock, which the next
 * SelectedUpdate performs. selItem, descScroll and coopInfoAlpha are shared by the update and draw
 * passes. Mouse clicks caught in Draw only set the player's key-queue flags. Purchases with black
 * pearls (accept) and the gray-pearl action (Y) both open a confirm page, menu level 7, and do not
 * change stats here.
 */
using ProjectTower.player.dialog.levels;
using ProjectTower.config;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.hud;
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;

namespace ProjectTower.player.dialog.levels
{
    public class MenuSkillTree : DialogMenuLevel
    {
        /// <summary>
        /// Index into SkillTree.nodes of the highlighted node. Init sets it, directional input in
        /// SelectedUpdate moves it, and mouse hover in Draw moves it.
        /// </summary>
        public int selItem;
        /// <summary>
        /// Handed to DrawLevelUp as it is; nothing in this class changes it.
        /// </summary>
        public float rotation;
        List<Point> unlockTree;

        /// <summary>
        /// Toggled by keyCatRight, but only in co-op. It picks which of two strings heads the side
        /// panel and which way coopInfoAlpha fades.
        /// </summary>
        bool coopInfoMode;
        /// <summary>
        /// Eases toward 1 or 0 at 10 units per second, so a full fade takes 0.1 s. Outside co-op,
        /// Draw pins it to the menu alpha. In non-split co-op the side panel is drawn at alpha × (1
        /// − coopInfoAlpha).
        /// </summary>
        float coopInfoAlpha;

        /// <summary>
        /// Created by Prepare at 590×520, the unscaled size of the main panel, and filled again on
        /// each Prepare call.
        /// </summary>
        RenderTarget2D rTarg;
        /// <summary>
        /// Set by Init and readable from outside; the next SelectedUpdate runs UpdateCanUnlocks
        /// once and then clears it.
        /// </summary>
        public bool needsUnlockRefresh;
        /// <summary>
        /// One flag per tree node, filled by UpdateCanUnlocks. It gates the accept action and is
        /// passed to the tree drawing in Prepare.
        /// </summary>
        bool[] nodeCanUnlock;

        public const int BLACK_PEARL_IMG = 294;
        public const int GRAY_PEARL_IMG = 819;

        /// <summary>
        /// Upward offset of the description text, in unscaled pixels. SelectedUpdate clamps it to
        /// 0..(line count × 28 − 250).
        /// </summary>
        float descScroll;

        /// <summary>
        /// Target that the live zoom eases toward: 0.30 when zoomMode is 0 and 0.15 when it is 1.
        /// </summary>
        float goalZoom;
        int zoomMode;

        public MenuSkillTree()
        {
            hijackDraw = true;
            hijackUpdate = true;

            // Sized to the node count at construction, so every later index into it assumes the
            // tree keeps that length.
            nodeCanUnlock = new bool[SkillTreeEdit.skilltree.SkillTree.nodes.Length];
        }

        /// <summary>
        /// Resets both the live zoom and goalZoom to 0.30 with zoomMode 0, so the page opens
        /// without a zoom animation. Copying stats into compareStats first makes the preview start
        /// equal to the real stats.
        /// </summary>
        public void Init(Player p)
        {
            p.compareStats.InitFrom(p.stats);
            p.skillTreeDraw.zoom = 0.30f;
            goalZoom = 0.30f;
            zoomMode = 0;
            p.skillTreeDraw.MakeTrail(selItem, p.stats);
            selItem = 16;
            // Makes the first SelectedUpdate compute nodeCanUnlock before any accept can be
            // checked against it.
            needsUnlockRefresh = true;
        }

        /// <summary>
        /// Builds the main panel rectangle, shrinks it about its centre by scale, and draws the
        /// level-up view, corners and footer hints. A side panel shows the selected node's title,
        /// costs and scrolling description. The method also draws pearl counters and the info
        /// button, then hit-tests the mouse against the nodes.
        /// </summary>
        public override void Draw(Player p, float scale)
        {
            // In co-op on screens narrower than 1366 pixels, the caller's scale is replaced by
            // 0.70.
            if (GameStateManager.coopPlayerIdx > -1 && MapEdit.ScrollManager.totalScreenSize.X < 1366) scale = 0.70f;

            int blackPearlCount = p.playerInv.GetBlackPearlCount();
            int grayPearlCount = p.playerInv.GetGrayPearlCount();

            // Outside co-op, the alpha passed to DrawLevelUp follows the menu fade.
            if (GameStateManager.coopPlayerIdx == -1) coopInfoAlpha = this.alpha;

            int MENU_UI_WIDTH = 590;
            int MENU_UI_HEIGHT = 520;

            // Centres a 590×520 rectangle on the screen. For example, a 1920×1080 screen gives X =
            // 960 − 295 = 665 and Y = 540 − 260 = 280.
            Rectangle menuRect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2.0f - MENU_UI_WIDTH / 2), (int)MapEdit.ScrollManager.screenSize.Y / 2 - MENU_UI_HEIGHT / 2, MENU_UI_WIDTH, MENU_UI_HEIGHT);
            menuRect = DialogMenuLevel.CoopAdjustRect(menuRect, p, 140);

            // In co-op the panel is pushed right by 130, pulled back by 40% of the width lost to
            // scaling, and nudged 30 toward the main player's side.
            if (GameStateManager.coopPlayerIdx > -1)
                menuRect.X += 130 - (int)(menuRect.Width * (1 - scale) * 0.4f) + (GameStateManager.mainPlayerIdx == p.ID ? 30 : -30);

            // Shrinks about the centre. At scale 0.8, X moves right by 590 × 0.2 × 0.5 = 59 and
            // the width becomes 472; Y moves down by 52 and the height becomes 416.
            menuRect.X += (int)(menuRect.Width * (1 - scale) * 0.5f);
            menuRect.Y += (int)(menuRect.Height * (1 - scale) * 0.5f);
            menuRect.Width = (int)(menuRect.Width * scale);
            menuRect.Height = (int)(menuRect.Height * scale);

            if (GameStateManager.coopPlayerIdx > -1)
            {
                if (GameStateManager.coopPlayerIdx == p.ID)
                {
                    if (MapEdit.ScrollManager.totalScreenSize.X < 1600)
                    {
                        menuRect.X += 30;
                    }
                    else if (MapEdit.ScrollManager.totalScreenSize.X < 1920)
                    {
                        menuRect.X += 30;
                    }
                }

                // On screens narrower than 1366, a co-op panel gets a further 15-pixel shift on
                // top of the per-player offsets above.
                if (MapEdit.ScrollManager.totalScreenSize.X < 1366)
                {
                    menuRect.X += 15;
                }
            }


            // Keeps the scaled main panel, because menuRect is reused below for the side panel.
            Rectangle wRect = menuRect;

            // rTarg holds whatever Prepare last rendered, so Prepare has to run before this for
            // the tree image to be current.
            p.stats.DrawLevelUp(this.alpha, this.selItem, this.rotation, this.rTarg, coopInfoAlpha, menuRect, scale);

            //Corners
            for (int n = 0; n < 4; n++)
            {
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(n % 2 == 0 ? menuRect.X : menuRect.Right, n / 2 == 0 ? menuRect.Y : menuRect.Bottom), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, this.alpha * 0.45f), 0f, new Vector2(64 + (n % 2 != 0 ? 320 : 0), 64 + (n / 2 > 0 ? 256 : 0)), (0.65f * scale), (n % 2 != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (n / 2 > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None), 1f);
            }

            // Footer strip drawn 5 below the panel and 50 tall (both scaled), with three hint
            // strings at x offsets 20, 220 and 420.
            InterfaceRender.DrawRect(new Rectangle(menuRect.X, (int)(menuRect.Bottom + 5 * scale), menuRect.Width, (int)(50 * scale)), this.alpha);
            Text.DrawText(InvPicker.strs[156], new Vector2(menuRect.X + 20 * scale, menuRect.Bottom + 30 * scale), new Color(1, 1, 1, this.alpha), 0.45f * scale, 0, 190 * scale, p, 0);
            Text.DrawText(InvPicker.strs[157], new Vector2(menuRect.X + 220 * scale, menuRect.Bottom + 30 * scale), new Color(1, 1, 1, this.alpha), 0.45f * scale, 0, 190 * scale, p, 0);
            Text.DrawText(InvPicker.strs[82], new Vector2(menuRect.X + 420 * scale, menuRect.Bottom + 30 * scale), new Color(1, 1, 1, this.alpha), 0.45f * scale, 0, p);

            // Side panel of 260×424 unscaled, 100 below the main panel's top. It sits on the
            // right, or in non-split co-op on the left, shifted by its scaled width.
            menuRect = new Rectangle(wRect.Right, (int)(wRect.Y + 100 * scale), 260, 484 - 60);
            if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
                menuRect.X = wRect.Left - (int)(menuRect.Width * scale);

            float alphaMod = this.alpha;

            if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
                alphaMod *= (1 - coopInfoAlpha);

            menuRect.Width = (int)(menuRect.Width * scale);
            // Keeps the unscaled height, because the fade limits below are computed in unscaled
            // coordinates.
            int height = menuRect.Height;
            menuRect.Height = (int)(menuRect.Height * scale);
            // Positions below are worked out unscaled and then scaled about this corner, as center
            // + (pos − center) × scale.
            Vector2 menuTranslationCenter = new Vector2(menuRect.X, menuRect.Y);

            InterfaceRender.DrawRect(menuRect, alphaMod * 0.7f, 4);

            // A node can take a point if it has no ranks and is neither class-unlock slot, or if
            // its rank is below max. When true, the black-pearl cost is shown; otherwise icon 51
            // and string 158 are shown.
            bool unlockable = p.stats.treeUnlocks[selItem] <= 0 && p.stats.classUnlocks[0] != selItem && p.stats.classUnlocks[1] != selItem;

            if (!unlockable && p.stats.treeUnlocks[selItem] < SkillTreeEdit.skilltree.SkillTree.nodes[selItem].max)
                unlockable = true;

            float descW = 220 * scale;

            float fontScale = 0.45f;
            float insetY = !unlockable ? 54 : 90;
            insetY = 90;
            float lineScaledMod = 28f;
            int wrap = 26;

            Vector2 menuTranslationCornerA = new Vector2(menuRect.X, menuRect.Y);

            SkillTreeEdit.skilltree.SkillNode node = SkillTreeEdit.skilltree.SkillTree.nodes[selItem];
            // Wrapped lines are cached on the node. They are rebuilt from the current
            // Game1.language text when the cache is empty or on any frame where keyXInfo is set.
            if(node.descStr == null || p.keyXInfo == true)          
                node.descStr = ProjectTower.hud.WordWrap.Wrap(p, node.desc[Game1.language], wrap);
            if (node.baseDescStr == null || p.keyXInfo == true)      
                node.baseDescStr = ProjectTower.hud.WordWrap.Wrap(p, node.baseDesc[Game1.language], wrap);

            // Lines below insetY + height − 130 start fading out.
            const float descBottomAllowance = 130f;
            Vector2 descScrollMod = menuTranslationCornerA;
            descScrollMod.Y -= descScroll;

            // Base description lines are spaced 28 unscaled pixels apart. Each pixel past the top
            // or bottom limit removes 1/18 of the alpha. For example, at descScroll 9 the first
            // line sits 9 above the limit and draws at half alpha; at 18 or more it is skipped.
            for (int n = 0; n < node.baseDescStr.Length; n++)
            {
                Vector2 pos = descScrollMod + new Vector2(16, insetY + n * lineScaledMod);

                float alphaBoost = 1.0f;     
                //going up
                if (pos.Y < menuTranslationCornerA.Y + insetY)
                {
                    alphaBoost -= ((menuTranslationCornerA.Y + insetY) - pos.Y) / 18f;
                }

                if (pos.Y > menuTranslationCornerA.Y + insetY + (height - descBottomAllowance))
                {
                    alphaBoost -= (pos.Y - ((menuTranslationCornerA.Y + insetY + (height - descBottomAllowance)))) / 18f;
                }

                if (alphaBoost > 0)
                {
                    Text.DrawText(node.baseDescStr[n], menuTranslationCenter + (pos - menuTranslationCenter) * scale, new Color(1, 1, 1, (alphaMod) * alphaBoost), fontScale * scale, 0, (descW));
                }
            }

            for (int n = 0; n < node.descStr.Length; n++)
            {
                // The extended description starts after the base lines plus one blank line and is
                // tinted pale green.
                Vector2 pos = descScrollMod + new Vector2(16, insetY + (n + node.baseDescStr.Length + 1) * lineScaledMod);

                float alphaBoost = 1.0f;

                if (pos.Y < menuTranslationCornerA.Y + insetY)
                {
                    alphaBoost -= ((menuTranslationCornerA.Y + insetY) - pos.Y) / 18f;
                }

                if (pos.Y > menuTranslationCornerA.Y + insetY + (height - descBottomAllowance))
                {
                    alphaBoost -= (pos.Y - ((menuTranslationCornerA.Y + insetY + (height - descBottomAllowance)))) / 18f;
                }

                if (alphaBoost > 0)
                {
                    Text.DrawText(node.descStr[n], menuTranslationCenter + (pos - menuTranslationCenter) * scale, new Color(0.7f, 1f, 0.7f, (alphaMod) * alphaBoost), fontScale * scale, 0, (descW));
                }
            }

            // The menuRect terms cancel against the centre, so the title lands at (8, 20) × scale
            // from the panel corner.
            Text.DrawText(new StringBuilder(node.title[Game1.language]), menuTranslationCenter + (new Vector2(menuRect.X, menuRect.Y) + new Vector2(8, 20) - menuTranslationCenter) * scale, new Color(1, 1, 1, alphaMod * 0.8f), 0.55f * scale, 0, (descW));


            float scrollElev = -1;
            float scrollSize = 1;


            // Text height that does not fit in the 250-pixel view. For 12 lines, 336 − 250 = 86,
            // so scrollElev = descScroll / 86 and the thumb fraction is 250 / 336 ≈ 0.74.
            float scrollHealth = (SkillTreeEdit.skilltree.SkillTree.nodes[selItem].baseDescStr.Length + SkillTreeEdit.skilltree.SkillTree.nodes[selItem].descStr.Length) * lineScaledMod- 250f;
            if (scrollHealth > 0)
            {
                scrollElev = descScroll / scrollHealth;
                scrollSize = (250) / ((SkillTreeEdit.skilltree.SkillTree.nodes[selItem].baseDescStr.Length + SkillTreeEdit.skilltree.SkillTree.nodes[selItem].descStr.Length) * lineScaledMod);

            }
            else
            {
                p.playerInv.descScroll = 0;
            }

            // The scrollbar appears only when text overflows. The thumb is 340 × scrollSize tall
            // and slides through the remaining 340 − thumb pixels by scrollElev.
            if (scrollElev > -1)
            {
                InterfaceRender.DrawRect(new Rectangle((int)(menuRect.X + 252 * scale), (int)(menuRect.Y + 72 * scale), (int)(4 * scale), (int)(340 * scale)), 0.5f, 1);
                InterfaceRender.DrawRect(new Rectangle((int)(menuRect.X + 248 * scale), (int)(menuRect.Y + 72 * scale + (340 - 340 * scrollSize) * scrollElev * scale), (int)(12 * scale), (int)(340 * scrollSize * scale)), 1, 1);
            }
            if (unlockable)
            {
                Vector2 sPos = new Vector2(menuRect.X, menuRect.Y) + new Vector2(24, 54);
                // modA is 0 when the cost exceeds the black pearls held, which tints the cost
                // figure red.
                float modA = (SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost > blackPearlCount ? 0 : 1);

                InterfaceRender.DrawItem(menuTranslationCenter + (sPos - menuTranslationCenter) * scale, BLACK_PEARL_IMG, 1f, alphaMod, 0.35f * scale);
                Text.DrawScore(SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost, menuTranslationCenter + (sPos + new Vector2(20, 0) - menuTranslationCenter) * scale, new Color(1, modA, modA, alphaMod), 0.55f * scale, 0);
            }
            else
            {
                Vector2 sPos = new Vector2(menuRect.X, menuRect.Y) + new Vector2(24, 54);
                InterfaceRender.DrawIcon(51, menuTranslationCenter + (sPos - menuTranslationCenter) * scale, 0.35f * scale, alphaMod);
                Text.DrawText(InvPicker.strs[158], menuTranslationCenter + (sPos - menuTranslationCenter + new Vector2(16, 0)) * scale, new Color(1, 1, 1, alphaMod * 0.8f), fontScale * scale, 0);
            }
            
            // Counter box 180 wide at the main panel's top right, with gray pearls first and black
            // pearls 80 further right.
            Vector2 sP = new Vector2(wRect.Right - 180f * scale + 22 * scale, wRect.Top + 22 * scale);
            InterfaceRender.DrawRect(new Rectangle((int)(sP.X - 22 * scale), (int)(sP.Y - 22 * scale), (int)(180 * scale), (int)(44 * scale)), alpha * 0.95f, 0);
            InterfaceRender.DrawItem(sP, GRAY_PEARL_IMG, 1, alpha, 0.35f * scale);
            Text.DrawScore(grayPearlCount, sP + new Vector2(20, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);

            sP.X += 80 * scale;
            InterfaceRender.DrawItem(sP, BLACK_PEARL_IMG, 1, alpha, 0.35f * scale);
            Text.DrawScore(blackPearlCount, sP + new Vector2(20, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);

            Vector2 topLeft = new Vector2(wRect.Left, wRect.Top);
            // 70×44 info button at the panel's top-left; a click on it queues the X option for the
            // update pass.
            Rectangle infoBtn = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(70 * scale), (int)(44 * scale));
            bool hoverInfo = false;
            if (MouseMgr.IsMouseInRect(p, infoBtn))
            {
                hoverInfo = true;
                if (MouseMgr.isClick)
                {
                    p.keyQueueXOption = true;
                }
                
            }
            else
            {
                // Hover selection runs only when menu level 6 is current and the pointer is inside
                // the panel and off the info button.
                if(MouseMgr.IsMouseInRect(p, wRect) && p.dialog.menuMgr.curLev == 6)
                { 
                    for (int n = 0; n < SkillTreeEdit.skilltree.SkillTree.nodes.Length; n++)
                    {
                        SkillTreeEdit.skilltree.SkillNode nl = SkillTreeEdit.skilltree.SkillTree.nodes[n];
                        // Nodes with img of −1 are never hit-tested; SelectedUpdate's navigation
                        // applies the same filter.
                        if (nl.img > -1)
                        {
                            Vector2 lP = new Vector2(wRect.X, wRect.Y) + p.skillTreeDraw.GetScreenLoc(nl.loc) * scale;
                            int size = (int)(40 * scale);
                            // Each node gets a 40-pixel square centred on its screen position.
                            // Hovering selects the node, a right click queues the Y action and a
                            // left click queues accept. The break means the lowest index wins
                            // where boxes overlap.
                            Rectangle btnCirc = new Rectangle((int)lP.X - size / 2, (int)lP.Y - size / 2, size, size);
                            if (MouseMgr.IsMouseInRect(p, btnCirc))
                            {
                                this.selItem = n;
                                if(MouseMgr.isRightClick)
                                {
                                    p.keyQueueYOption = true;
                                }
                                if(MouseMgr.isClick)
                                {
                                    p.keyQueueAccept = true;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            InterfaceRender.DrawRect(infoBtn, alpha * 0.95f, 0);

            if(hoverInfo)
            {
                InterfaceRender.DrawRect(infoBtn, alpha * 0.95f, 1);
            }

            // When mouse and keyboard are active, the status icon moves 10 left and the X glyph is
            // hidden.
            bool controllerMode = true;
            if ((InputMgr.IsMouseKeyboardActive(p)))
            {
                controllerMode = false;
            }

            InterfaceRender.DrawStatusIcon(topLeft + new Vector2(44 + (controllerMode ? 0 : -10), 6) * scale, 0, 3, scale, -1, 0, 0, 0, scale, false);
            if(controllerMode)
            {
                Text.DrawText(InterfaceRender.CHAR_X, topLeft + new Vector2(4, 22) * scale, new Color(1, 1, 1, alpha), 0.45f * scale, 0);
            }

            if (GameStateManager.coopPlayerIdx > -1)
            {
                // String 145 or 146, chosen by coopInfoMode, labels the side panel in co-op.
                Text.DrawText(InvPicker.strs[coopInfoMode ? 145 : 146], new Vector2(menuRect.Left, menuRect.Top - 14 * scale), new Color(1, 1, 1, alpha), 0.55f * scale, 0);
            }

            base.Draw(p, scale);
        }

        /// <summary>
        /// Per-frame input for this page: refreshes unlock flags, eases the tree's scroll and zoom,
        /// builds the next-rank preview, and clamps the description scroll. It also moves the
        /// selection by direction and dispatches accept, Y and cancel.
        /// </summary>
        public override void SelectedUpdate(Player p)
        {
             if (needsUnlockRefresh)
            {
                UpdateCanUnlocks(p);
                needsUnlockRefresh = false;
            }

            p.skillTreeDraw.Update(Game1.frameTime);

            // The view moves toward the selected node by frameTime of the remaining gap each
            // frame, which gives an exponential glide.
            p.skillTreeDraw.scroll += ((SkillTreeEdit.skilltree.SkillTree.nodes[selItem].loc - p.skillTreeDraw.scroll) * Game1.frameTime);
            p.stats.alpha = this.alpha;

            // compareStats becomes the real ranks with the selected node raised by one, capped at
            // its max. UpdateStats then gives the preview of buying the next rank.
            for (int n = 0; n < p.stats.treeUnlocks.Length; n++)
            {
                p.compareStats.treeUnlocks[n] = p.stats.treeUnlocks[n];
            }

            if (p.stats.treeUnlocks[selItem] < SkillTreeEdit.skilltree.SkillTree.nodes[selItem].max)
                p.compareStats.treeUnlocks[selItem] = p.stats.treeUnlocks[selItem] + 1;
            else
                p.compareStats.treeUnlocks[selItem] = p.stats.treeUnlocks[selItem];

            p.compareStats.UpdateStats();

            if (GameStateManager.coopPlayerIdx > -1)
            {
                if (p.keyCatRight)
                {
                    coopInfoMode = !coopInfoMode;
                }
            }

            //scroll

            descScroll -= p.keyRAnalog.Y * Game1.frameTime * 100;

            if (descScroll < 0)
                descScroll = 0;

            // The clamp uses the same 28-pixel line height and 250-pixel view as Draw, and only
            // runs once Draw has produced the wrapped strings.
            if (SkillTreeEdit.skilltree.SkillTree.nodes[selItem].baseDescStr != null & SkillTreeEdit.skilltree.SkillTree.nodes[selItem].descStr != null)
            {
                float maxScroll = (SkillTreeEdit.skilltree.SkillTree.nodes[selItem].baseDescStr.Length + SkillTreeEdit.skilltree.SkillTree.nodes[selItem].descStr.Length) * 28 - 250;

                if (maxScroll < 0)
                {
                    maxScroll = 0;
                }

                if (descScroll > maxScroll)
                {
                    descScroll = maxScroll;
                }
            }

            if (coopInfoMode)
            {
                if (coopInfoAlpha < 1)
                {
                    coopInfoAlpha += Game1.frameTime * 10;

                    if (coopInfoAlpha > 1)
                    {
                        coopInfoAlpha = 1;
                    }
                }
            }
            else
            {
                if (coopInfoAlpha > 0)
                {
                    coopInfoAlpha -= Game1.frameTime * 10;

                    if (coopInfoAlpha < 0)
                    {
                        coopInfoAlpha = 0;
                    }
                }
            }

            SkillTreeEdit.skilltree.SkillNode node = SkillTreeEdit.skilltree.SkillTree.nodes[selItem];
            int nextBest = -1;
            float bestRank = -1;

            // The d-pad stands in only while the left stick hold is zero. Later checks override
            // earlier ones, so right beats left and down beats up.
            Vector2 analog = p.keyLAnalog;
            if (p.keyHoldLAnalog.X == 0 && p.keyHoldLAnalog.Y == 0)
            {
                if (p.keyLeft)
                    analog.X = -1;
                if (p.keyRight)
                    analog.X = 1;
                if (p.keyUp)
                    analog.Y = 1;
                if (p.keyDown)
                    analog.Y = -1;
            }

            // Each other drawable node is scored by how far its bearing from the current node is
            // from the input angle. Only nodes within 1 radian count, and the lowest score wins.
            if (analog.X != 0 || analog.Y != 0)
            {
                float ang = Trig.GetAngle(new Vector2(), new Vector2(-analog.X, analog.Y));
                for (int n = 0; n < SkillTreeEdit.skilltree.SkillTree.nodes.Length; n++)
                {
                    if (n != selItem)
                    {
                        if (SkillTreeEdit.skilltree.SkillTree.nodes[n].img > -1)
                        {
                            float angT = Trig.GetAngle(SkillTreeEdit.skilltree.SkillTree.nodes[n].loc, node.loc);
                            // dif is wrapped into [−π, π] so that angles either side of the seam
                            // compare correctly.
                            float dif = ang - angT;
                            while (dif > MathHelper.Pi)
                                dif -= MathHelper.Pi * 2;
                            while (dif < -MathHelper.Pi)
                                dif += MathHelper.Pi * 2;
                            if (dif > -1 && dif < 1)
                            {
                                // The score is |dif| × 400 + distance. A node 100 away at 0.1 rad
                                // scores 140 and beats one 50 away at 0.3 rad, which scores 170.
                                float difM = (dif < 0 ? -dif : dif) * 400;
                                float len = (SkillTreeEdit.skilltree.SkillTree.nodes[n].loc - node.loc).Length();
                                float fin = difM + len;

                                if (fin < bestRank || nextBest == -1)
                                {
                                    nextBest = n;
                                    bestRank = fin;
                                }
                            }
                        }
                    }
                }
                // If nothing lies inside the cone, the selection stays where it is.
                if (nextBest > -1)
                {
                    selItem = nextBest;
                    p.skillTreeDraw.MakeTrail(selItem, p.stats);
                }
            }

            if (p.keyXInfo)
            {
                // Each keyXInfo press flips zoomMode between 0 and 1; Draw also rewraps the text
                // on that frame.
                zoomMode += 1;
                zoomMode = zoomMode % 2;
                Sound.PlaySelect();
            }

            switch(zoomMode)
            {
                case(0):
                    goalZoom = 0.30f;
                    break;
                case (1):
                    goalZoom = 0.15f;
                    break;
            }

            // Closes frameTime × 10 of the gap per frame, about 17% at 60 fps.
            p.skillTreeDraw.zoom += (goalZoom - p.skillTreeDraw.zoom) * Game1.frameTime * 10;

            if (p.keyAccept)
            {
                // The cancel sound plays only when pearls or rank fail this first check. If the
                // class-unlock or nodeCanUnlock check below fails, nothing happens.
                if (p.playerInv.GetBlackPearlCount() >= SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost &&
                    p.stats.treeUnlocks[selItem] < SkillTreeEdit.skilltree.SkillTree.nodes[selItem].max)
                {
                    if (p.stats.classUnlocks[0] != selItem && p.stats.classUnlocks[1] != selItem && this.nodeCanUnlock[selItem])
                    {
                        ((AcceptLevel)p.dialog.menuMgr.menuLevel[7]).Init(0, SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost);
                        p.dialog.menuMgr.DoLevelTrans(7);
                        Sound.PlayAccept();
                    }
                }
                else
                {
                    Sound.PlayCancel();
                }
            }

            if (p.keyYToggle)
            {
                // Requires at least one rank in the node and at least the node's cost in gray
                // pearls.
                if (p.stats.treeUnlocks[selItem] > 0)
                {
                    if (p.playerInv.GetGrayPearlCount() >= SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost)
                    {
                        bool valid = true;

                        // Only the listed node types get an item-class check; any other type
                        // passes straight through.
                        switch (SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type)
                        {
                            case (0):
                            case (1):
                            case (2):
                            case (3):
                            case (4):
                            case (5):
                            case (6):
                            case (7):
                            case (8):
                            case (9):
                            case (10):
                            case (11):
                            case (12):
                            case (13):
                            case (14):
                            case (15):
                            case (16):
                            case (25):
                            case (26):
                            case (27):
                            case (28):
                                {
                                    // In enhanced mode, an itemClass/value pair must match one of
                                    // five combinations, and for four of them the language-0 title
                                    // must also contain the matching digit. For example, itemClass
                                    // 3 with value 2 passes only when the title contains '3'.
                                    if (GameModeMgr.IsGameEnhanced())
                                    {
                                        bool enhancedTier4 = p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] == 5 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value == 3;
                                        bool t3_4 = p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] == 4 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value == 2 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].title[0].Contains('4');
                                        bool t3_3 = p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] == 3 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value == 2 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].title[0].Contains('3');
                                        bool t3_2 = p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] == 2 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value == 1 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].title[0].Contains('2');
                                        bool t3_1 = p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] == 1 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value == 1 && SkillTreeEdit.skilltree.SkillTree.nodes[selItem].title[0].Contains('1');

                                        if (!(enhancedTier4 || t3_4 || t3_3 || t3_2 || t3_1))
                                        {
                                            valid = false;
                                        }
                                    }
                                    else
                                    {
                                        // In normal mode the action is refused when the player's
                                        // itemClass for this type is above the node's value; for
                                        // example, class 2 against value 1 fails.
                                        if (p.stats.itemClass[SkillTreeEdit.skilltree.SkillTree.nodes[selItem].type] > SkillTreeEdit.skilltree.SkillTree.nodes[selItem].value)
                                        {
                                            valid = false;
                                        }
                                    }
                                    break;
                                }
                        }

                        if (valid)
                        {
                            ((AcceptLevel)p.dialog.menuMgr.menuLevel[7]).Init(1, SkillTreeEdit.skilltree.SkillTree.nodes[selItem].cost);
                            p.dialog.menuMgr.DoLevelTrans(7);
                            Sound.PlayAccept();
                        }
                        else
                        {
                            Sound.PlayCancel();
                        }
                    }
                }
            }

            if (p.keyBCancel)
            {
                Sound.PlayCancel();
                // Cancel leaves for menu level 4.
                p.dialog.menuMgr.DoLevelTrans(4);
            }

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// Finds out whether any node has a rank at all, then asks the tree for each node's unlock
        /// state with that flag. The result is stored in nodeCanUnlock by index.
        /// </summary>
        internal void UpdateCanUnlocks(Player p)
        {
            bool unlockedSomething = false;

            for (int n = 0; n < p.stats.treeUnlocks.Length; n++)
            {
                if (p.stats.treeUnlocks[n] > 0)
                {
                    unlockedSomething = true;
                    break;
                }
            }

            for (int n = 0; n < SkillTreeEdit.skilltree.SkillTree.nodes.Length; n++)
            {
                this.nodeCanUnlock[n] = SkillTreeEdit.skilltree.SkillTree.GetCanUnlock(SkillTreeEdit.skilltree.SkillTree.nodes[n], p.stats, unlockedSomething);
            }
        }

        /// <summary>
        /// Creates rTarg on first use and renders the skill tree into it. The target is left bound
        /// afterwards, so the caller must switch render targets back before drawing to the screen.
        /// </summary>
        internal void Prepare(GraphicsDevice GraphicsDevice, Player p)
        {
            if (rTarg == null)
                rTarg = new RenderTarget2D(GraphicsDevice, 590, 520);

            GraphicsDevice.SetRenderTarget(rTarg);
            GraphicsDevice.Clear(new Color(0, 0, 0, 1));
            SpriteTools.BeginAlpha();
            // Receives the selection, stats, black pearl count and nodeCanUnlock, the same inputs
            // that gate purchases in SelectedUpdate.
            p.skillTreeDraw.Draw(InterfaceRender.interfaceTex, texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx], selItem, p.stats, p.playerInv.GetBlackPearlCount(), this.nodeCanUnlock);
            SpriteTools.End();
        }
    }
}
