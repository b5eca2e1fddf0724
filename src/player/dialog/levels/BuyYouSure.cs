/*
 * Confirms a single store trade: storeMode 0 buys invLoot for gold, and storeMode 1 sells from
 * inventory slot sellInvIdx for gold. InitBuy or InitSell must run before drawing, because they
 * set the loot, the cost and the message line and reset count to 1. For loot categories 4 and 7,
 * keyYToggle and keyXInfo change count and two confirmations are needed. The first Yes starts a
 * cross-fade, driven by countBuyConfirmFrame, into a summary showing the item and its count, and
 * the second Yes performs the trade. A finished trade, or No or Cancel outside that summary,
 * returns to menu level 5, which Select treats as a Storefront.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.character;
using ProjectTower.hud;

namespace ProjectTower.player.dialog.levels
{
    public class BuyYouSure : DialogMenuLevel
    {
        const int YES = 0;
        const int NO = 1;
        const int WORD_WRAP = 40;

        LootEdit.LootDef lootDef;
        InvLoot invLoot;
        int cost;
        int count;
        System.Text.StringBuilder[] lines;
        /// <summary>
        /// 0 when buying and 1 when selling; Select and SelectedUpdate branch on it.
        /// </summary>
        int storeMode;
        int sellInvIdx;

        /// <summary>
        /// True during the second, summary step of a quantity trade.
        /// </summary>
        bool countBuyConfirm;
        /// <summary>
        /// Moves from 0 to 1 while countBuyConfirm is set and back to 0 once it clears. While it
        /// lies strictly between those ends, Select, Cancel and quantity input are ignored.
        /// </summary>
        float countBuyConfirmFrame;

        public BuyYouSure()
        {
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208),null),
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209),null)
            };

            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(258);
            showParent = 5;
        }

        /// <summary>
        /// True only for loot categories 4 and 7, the ones whose count can change and that need the
        /// extra confirm step.
        /// </summary>
        bool GetShowCount()
        {
            switch(lootDef.category)
            {
                case 4:
                case 7:
                    return true;
            }
            return false;
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            bool showBuySell = GetShowCount();
            bool confirmDisplay = false;
            int boxw = (int)(480 * scale);
            int boxh = (int)(270 * scale);
            Rectangle r = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - boxw / 2, (int)(MapEdit.ScrollManager.screenSize.Y / 2) - boxh / 2, boxw, boxh);
            r = CoopAdjustRect(r, p);

            InterfaceRender.DrawRect(r, alpha);

            for (int i = 0; i < 4; i++)
            {
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(i % 2 == 0 ? r.X : r.Right, i / 2 == 0 ? r.Y : r.Bottom), new Rectangle(128, 128, 448, 384), new Color(1f, 1f, 1f, alpha * 0.45f),
                    0f, new Vector2(64 + (i % 2 != 0 ? 320 : 0), 64 + (i / 2 > 0 ? 256 : 0)), 0.65f * scale, (i % 2 != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (i / 2 > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None), 1f);
            }

            for (int i = 0; i < lines.Length; i++)
            {
                Text.DrawText(lines[i], new Vector2(r.Center.X, r.Y + 40 * scale + i * 30 * scale), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1);
            }

            // Cross-fade for the summary step. Alpha falls from 1 to 0 as the frame runs from 0 to
            // 0.5 and rises back to 1 from 0.5 to 1, so 0.25 and 0.75 both give 0.5. Past 0.5 the
            // quantity row is swapped for the summary, which means the swap happens while the
            // content is invisible. The new alpha replaces the incoming one only for what is drawn
            // after this point.
            if (countBuyConfirmFrame > 0f)
            {
                if(countBuyConfirmFrame < 0.5f)
                {
                    alpha = 1f - countBuyConfirmFrame * 2f;
                }
                else
                {
                    alpha = 1f - (1f - countBuyConfirmFrame) * 2f;
                }

                if (countBuyConfirmFrame > 0.5f)
                {
                    showBuySell = false;
                    confirmDisplay = true;
                }
            }

            float quantScale = 0.55f;
            // The strip is the title width plus 80 scaled units, and the summary view adds 60 more
            // to fit the × sign and the count.
            Rectangle black = new Rectangle(0, 0, (int)(Text.GetStringSpace(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].titleStr, 0.8f * scale * 0.55f, p) + 80 * scale), (int)(52 * scale));

            if (confirmDisplay)
            {
                black.Width += (int)(60 * scale);
            }
            Vector2 pos = new Vector2(r.Center.X, r.Y + 92 * scale);
            black.Y = (int)(pos.Y - 26 * scale);
            black.X = (int)(pos.X) - black.Width / 2;

            Rectangle highlight = new Rectangle(black.X, black.Y, black.Width, black.Height);
            // The translucent backing is at least 200 scaled units wide; it is 88 tall with the
            // quantity row and 56 without it.
            if (highlight.Width < 200 * scale)
            {
                highlight.Width = (int)(200 * scale);
            }

            InterfaceRender.DrawRect(new Rectangle((int)(pos.X) - highlight.Width / 2, (int)(pos.Y - 28 * scale), highlight.Width, showBuySell ? (int)(88 * scale) : (int)(56 * scale)), alpha * 0.25f, 2);

            pos.X -= black.Width / 2f - 30f * scale;
            InterfaceRender.DrawItem(pos, invLoot, alpha, 0.45f * scale, p, CharMgr.GetPlayerCharacter(p));
            Text.DrawText(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].titleStr, pos + new Vector2(20 * scale, 0), new Color(1f, 1f, 1f, alpha), 0.55f * scale, 0);

            if (confirmDisplay)
            {
                float titleSpace = Text.GetStringSpace(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].titleStr, 0.8f * scale * 0.55f, p) + 48f * scale;
                Text.DrawText(InterfaceRender.CHAR_TIMES, pos + new Vector2(titleSpace, 0), new Color(1f, 1f, 1f, alpha), quantScale * scale, 1);
                int xoff = count > 99 ? 6 : 0;
                Text.DrawScore(count, pos + new Vector2(titleSpace + (xoff + 34) * scale, 0), new Color(1f, 1f, 1f, alpha), quantScale * scale, 2);
            }

            if (showBuySell)
            {
                Vector2 quantPos = new Vector2(r.Center.X, r.Center.Y) + new Vector2(-40, -8);
                InterfaceRender.DrawQuantityBox(p, false, quantPos + new Vector2(2, 0) * scale, scale, alpha);
                Text.DrawText(InterfaceRender.CHAR_TIMES, quantPos + new Vector2(26, 0) * scale, new Color(1f, 1f, 1f, alpha), quantScale * scale, 1);
                int xoff = count > 99 ? 6 : 0;
                Text.DrawScore(count, quantPos + new Vector2(60 + xoff, 0) * scale, new Color(1f, 1f, 1f, alpha), quantScale * scale, 2);
                InterfaceRender.DrawQuantityBox(p, true, quantPos + new Vector2(80 + xoff, 0f) * scale, scale, alpha);
            }

            // Shows the total price cost × count, so a cost of 25 with a count of 4 shows 100;
            // without the quantity row the box moves up 12 scaled units.
            Vector2 goldPos = new Vector2(r.Center.X, r.Center.Y) + new Vector2(0, 20) * scale;
            if (!showBuySell)
            {
                goldPos.Y -= 12 * scale;
            }

            InterfaceRender.DrawRect(new Rectangle((int)(goldPos.X - 100 * scale), (int)goldPos.Y, (int)(200 * scale), (int)(40 * scale)), alpha * 0.5f);
            Text.DrawScore(cost * count, goldPos + new Vector2(80, 18) * scale, new Color(1f, 1f, 1f, alpha), 0.6f * scale, 2);
            InterfaceRender.DrawGoldIcon(goldPos + new Vector2(-80, 18) * scale, 0.6f * scale, alpha);

            for (int i = 0; i < item.Length; i++)
            {
                Vector2 textPos = new Vector2(r.X + r.Width * ((1f + i) / (float)(item.Length + 1)), r.Y + 222 * scale);
                Text.DrawText(item[i].str[0], textPos, new Color(1f, 1f, 1f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                Rectangle high = new Rectangle((int)(textPos.X - 40 * scale), (int)(textPos.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
                // Hovering over a button selects it and a click sets keyQueueAccept, so mouse
                // input is taken during drawing.
                if (MouseMgr.IsMouseInRect(p, high))
                {
                    selected = i;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }

                if (item[i].sel > 0f)
                {
                    InterfaceRender.DrawRect(high, alpha * item[i].sel * 0.85f, 1);
                }
            }
        }

        public override void SelectedUpdate(Player p)
        {
            // While the frame is still moving toward 1 or 0, only the base update runs. On the
            // update where the frame passes its end it is clamped and the method falls through to
            // the quantity handling below.
            if (countBuyConfirm)
            {
                if (countBuyConfirmFrame < 1f)
                {
                    // Advances by 2 × Game1.frameTime per update, so a full sweep covers 0.5 units
                    // of accumulated frameTime.
                    countBuyConfirmFrame += Game1.frameTime * 2;
                    if(countBuyConfirmFrame > 1f)
                    {
                        countBuyConfirmFrame = 1f;
                    }
                    else
                    {
                        base.SelectedUpdate(p);
                        return;
                    }
                }
            }
            else
            {
                if (countBuyConfirmFrame > 0f)
                {
                    countBuyConfirmFrame -= Game1.frameTime * 2;
                    if (countBuyConfirmFrame < 0f)
                    {
                        countBuyConfirmFrame = 0f;
                    }
                    else
                    {
                        base.SelectedUpdate(p);
                        return;
                    }

                }
            }

            bool showBuySell = false;
            switch (lootDef.category)
            {
                case 4:
                case 7:
                    showBuySell = true;
                    break;
            }

            if (!countBuyConfirm)
            {
                if (showBuySell)
                {
                    // Decreasing stops at 1; a press at 1 plays the cancel sound instead.
                    if (p.keyYToggle)
                    {
                        if ((count ) > 1)
                        {
                            p.draw.ClickQuantity(0);

                            audio.Sound.PlaySelect();
                            count--;
                        }
                        else
                        {
                            audio.Sound.PlayCancel();
                        }
                    }
                    if (p.keyXInfo)
                    {
                        switch (storeMode)
                        {
                            // Buying one more needs inventory room for count + 1 and enough gold
                            // for the larger total. For example, with cost 30, gold 100 and count
                            // 3 the step needs 120, so it is refused.
                            case 0:
                                if (p.playerInv.HasRoom(invLoot, count + 1) && p.gold >= cost * (count + 1))
                                {
                                    p.draw.ClickQuantity(1);
                                    audio.Sound.PlaySelect();
                                    count++;
                                }
                                else
                                {
                                    audio.Sound.PlayCancel();
                                }
                                break;
                            case 1:
                                // Selling raises count only while it is below the stack size in
                                // the sold slot, so count never passes that stack.
                                if (p.playerInv.inventory[sellInvIdx].count > count)
                                {
                                    p.draw.ClickQuantity(1);
                                    audio.Sound.PlaySelect();
                                    count++;
                                }
                                else
                                {
                                    audio.Sound.PlayCancel();
                                }
                                break;
                        }
                    }
                }
            }
            base.SelectedUpdate(p);
        }

        public override void Select(Player p)
        {
            // Selections made during a fade are dropped.
            if (countBuyConfirm)
            {
                if (countBuyConfirmFrame < 1f)
                {
                    return;
                }
            }
            else
            {
                if (countBuyConfirmFrame > 0f)
                {
                    return;
                }
            }
            switch (selected)
            {
                case YES:
                    switch (storeMode)
                    {
                        case 0:

                            bool showBuySell = GetShowCount();

                            // Items without a quantity are bought at once; quantity items are
                            // bought on the second Yes, and the first Yes only starts the fade
                            // into the summary.
                            if (!showBuySell || countBuyConfirm)
                            {
                                // Add returns a slot index or a negative value. Gold is taken and
                                // a pickup notice added only when idx > -1, while the store list
                                // refresh and the return to level 5 happen either way.
                                int idx = p.playerInv.Add(invLoot, false, count);
                                if (idx > -1)
                                {
                                    p.gold -= cost * count;

                                    // The pickup list is created on demand, and pickupFrame is set
                                    // to 3 only when it is created.
                                    if (p.pickup == null)
                                    {
                                        p.pickup = new System.Collections.Generic.List<Player.PlayerPickup>();
                                        p.pickupFrame = 3f;
                                    }
                                    p.AddPickup(idx, invLoot.category, invLoot.catalogIdx, count);
                                }

                                ((Storefront)p.dialog.menuMgr.menuLevel[5]).SetBuyLootFromCategory(p);
                                p.dialog.menuMgr.DoLevelTrans(5);
                            }
                            else if (showBuySell && !countBuyConfirm)
                            {
                                countBuyConfirm = true;
                                countBuyConfirmFrame = 0f;
                            }
                            break;
                        case 1:

                            bool showBuySell2 = GetShowCount();

                            if (!showBuySell2 || countBuyConfirm)
                            {
                                // Selling pays cost × count, also showing the amount through
                                // drawGoldAdd, and takes count from the stack. A stack at 0 or
                                // below is removed by nulling its slot, so selling 3 from a stack
                                // of 5 leaves 2.
                                p.drawGoldAdd = cost * count;
                                p.drawGoldAddFrame = 3f;
                                p.gold += cost * count;
                                p.playerInv.inventory[sellInvIdx].count -= count;

                                if (p.playerInv.inventory[sellInvIdx].count <= 0)
                                {
                                    p.playerInv.inventory[sellInvIdx] = null;
                                }

                                ((Storefront)p.dialog.menuMgr.menuLevel[5]).SetSellLootFromCategory(p);
                                p.dialog.menuMgr.DoLevelTrans(5);
                            }
                            else if (showBuySell2 && !countBuyConfirm)
                            {
                                countBuyConfirm = true;
                                countBuyConfirmFrame = 0f;
                            }
                            break;
                    }
                    break;
                case NO:

                    // No in the summary step clears countBuyConfirm, which fades back to the
                    // quantity choice; otherwise it leaves for level 5.
                    if (countBuyConfirm)
                    {
                        countBuyConfirm = false;
                    }
                    else
                    {
                        p.dialog.menuMgr.DoLevelTrans(5);
                    }
                    break;
            }
            base.Select(p);
        }
        public override void Cancel(Player p)
        {
            // Like Select, Cancel is ignored mid-fade; like No, it steps back from the summary
            // before it leaves for level 5.
            if (countBuyConfirm)
            {
                if (countBuyConfirmFrame < 1f)
                {
                    return;
                }
            }
            else
            {
                if (countBuyConfirmFrame > 0f)
                {
                    return;
                }
            }

            if (countBuyConfirm)
            {
                countBuyConfirm = false;
            }
            else
            {
                p.dialog.menuMgr.DoLevelTrans(5);
            }

            base.Cancel(p);
        }

        /// <summary>
        /// Prepares a purchase. It stores a new LootDef and a new InvLoot built from the arguments,
        /// sets count to 1, and clears any confirm state left from an earlier use.
        /// </summary>
        internal void InitBuy(Player p, LootEdit.LootDef lootDef, InvLoot invLoot, int cost, int storeMode)
        {
            this.lootDef = new LootEdit.LootDef(lootDef);
            this.invLoot = new InvLoot(invLoot);
            this.storeMode = storeMode;

            count = 1;
            this.cost = cost;
            lines = new System.Text.StringBuilder[]
            {
                DialogEdit.LocStrings.GetLocString(259),
            };
            countBuyConfirm = false;
            countBuyConfirmFrame = 0f;
        }

        /// <summary>
        /// Same as InitBuy but for a sale; it also records the inventory slot that the quantity
        /// check reads and that Select reduces.
        /// </summary>
        internal void InitSell(Player p, LootEdit.LootDef lootDef, InvLoot invLoot, int sellInvIdx, int cost, int storeMode)
        {
            this.lootDef = new LootEdit.LootDef(lootDef);
            this.invLoot = new InvLoot(invLoot);
            this.storeMode = storeMode;
            this.sellInvIdx = sellInvIdx;
            count = 1;

            this.cost = cost;

            lines = new System.Text.StringBuilder[]
            {
                DialogEdit.LocStrings.GetLocString(260),
            };
            countBuyConfirm = false;
            countBuyConfirmFrame = 0f;
        }
    }
}
