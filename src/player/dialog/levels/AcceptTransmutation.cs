/*
 * Shows a yes/no confirmation for a transmutation upgrade and carries the upgrade out when Yes is
 * chosen. Init must run first. It stores the required material, the catalyst, the resulting loot,
 * the target inventory slot, the count and the cost, and it decides whether a wrapped warning
 * paragraph is shown. SelectedDraw sizes the box by that paragraph and shows the resulting item
 * and two horizontal buttons. Select spends the materials and salt, replaces the slot, refreshes
 * the character's equipped slots and returns to menu level 8, which it treats as an Upgrades
 * level; No and Cancel only return there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.npcs;

namespace ProjectTower.player.dialog.levels
{
    public class AcceptTransmutation : DialogMenuLevel
    {
        const int YES = 0;
        const int NO = 1;

        /// <summary>
        /// Wrapped warning lines, or null when the item can be wielded; null removes the paragraph
        /// and pulls every later vertical offset in SelectedDraw up.
        /// </summary>
        System.Text.StringBuilder[] lines;

        InvLoot reqLoot;
        InvLoot catalystLoot;
        InvLoot upgradeLoot;
        int invIdx;
        int reqCount;
        int cost;

        public AcceptTransmutation()
        {
            // Item ids YES and NO are 0 and 1, matching their array positions, so Select's switch
            // on selected follows the button order.
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208),null),
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209),null)
            };

            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(252);
            showParent = 8;

        }

        /// <summary>
        /// Each loot argument is stored as a new InvLoot constructed from it rather than as the
        /// caller's reference. compareLoot becomes upgradeLoot, the item that is drawn and that is
        /// written into inventory slot invIdx on Yes.
        /// </summary>
        public void Init(Player p, bool canWeild, InvLoot reqLoot, InvLoot catalystLoot, InvLoot compareLoot, int invIdx, int reqCount, int cost)
        {

            if (canWeild)
            {
                lines = null;
            }
            else
            {
                lines = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(253), 50, 3);
            }

            this.reqLoot = new InvLoot(reqLoot);
            this.catalystLoot = new InvLoot(catalystLoot);
            this.upgradeLoot = new InvLoot(compareLoot);
            this.invIdx = invIdx;
            this.reqCount = reqCount;
            this.cost = cost;
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            int boxw = (int)(480 * scale);
            // Height grows by 30 units per warning line before scaling; at scale 1 with three
            // lines it is 270 + 90 = 360.
            int boxh = (int)(270 * scale + (lines != null ? lines.Length * 30 : 0) * scale);
            Rectangle r = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - boxw / 2, (int)(MapEdit.ScrollManager.screenSize.Y / 2) - boxh / 2, boxw, boxh);
            r = CoopAdjustRect(r, p);

            InterfaceRender.DrawRect(r, alpha);

            // Draws one texture region at all four corners. i % 2 picks left or right and i / 2
            // picks top or bottom, and the matching flips plus an origin shifted by 320 or 256 pin
            // each mirrored copy to its corner. For example, i = 3 uses the bottom-right corner
            // with both flips and origin (384, 320).
            for (int i = 0; i < 4; i++)
            {
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(i % 2 == 0 ? r.X : r.Right, i / 2 == 0 ? r.Y : r.Bottom), new Rectangle(128, 128, 448, 384), new Color(1f, 1f, 1f, alpha * 0.45f),
                    0f, new Vector2(64 + (i % 2 != 0 ? 320 : 0), 64 + (i / 2 > 0 ? 256 : 0)), 0.65f * scale, (i % 2 != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (i / 2 > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None), 1f);
            }

            Text.DrawText(title, new Vector2(r.Center.X, r.Y + 40 * scale), new Color(1f, 1f, 1f, alpha), 0.55f * scale, 1);

            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Text.DrawText(lines[i], new Vector2(r.Center.X, r.Y + 100 * scale + i * 30 * scale), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1,400 * scale);
                }
            }

            // Backing strip for the item row, as wide as the item title at 0.8 × 0.55 text scale
            // plus 80 units, all scaled, and centred on pos.
            Rectangle black = new Rectangle(0, 0, (int)((Text.GetStringSpace(LootEdit.loot.LootCatalog.category[upgradeLoot.category].loot[upgradeLoot.catalogIdx].titleStr, 0.8f * 0.55f, p) + 80) * scale), (int)(52 * scale));

            Vector2 pos = new Vector2(r.Center.X, r.Y + 120 * scale + (lines != null ? lines.Length * 30 + 16: 0) * scale);
            black.Y = (int)(pos.Y - 26 * scale);
            black.X = (int)(pos.X - black.Width / 2);

            InterfaceRender.DrawRect(black, alpha * 0.5f, 2);

            pos.X -= black.Width / 2f - 30 * scale;

            InterfaceRender.DrawItem(pos, upgradeLoot, alpha, 0.45f * scale, p, CharMgr.GetPlayerCharacter(p));
            Text.DrawText(LootEdit.loot.LootCatalog.category[upgradeLoot.category].loot[upgradeLoot.catalogIdx].titleStr, pos + new Vector2(20 * scale, 0), new Color(1f, 1f, 1f, alpha), 0.55f * scale, 0);

            for (int i = 0; i < item.Length; i++)
            {
                // Buttons sit at fraction (i + 1) / (n + 1) of the box width, so two buttons on a
                // 480-wide box land 160 and 320 from its left edge; they move down with the
                // warning paragraph.
                Vector2 textPos = new Vector2(r.X + r.Width * ((1f + i) / (float)(item.Length + 1)), r.Y + 212 * scale + (lines != null ? lines.Length * 30: 0) * scale);
                Text.DrawText(item[i].str[0], textPos, new Color(1f, 1f, 1f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                if (item[i].sel > 0f)
                {
                    Rectangle high = new Rectangle((int)(textPos.X - 40 * scale), (int)(textPos.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
                    InterfaceRender.DrawRect(high, alpha * item[i].sel * 0.85f, 1);
                }
            }
        }

        public override void Select(Player p)
        {
            switch (selected)
            {
                case YES:

                    // Snapshot of the slot taken before it is overwritten, because the glow effect
                    // needs both the old and the new item.
                    InvLoot oldLoot = new InvLoot(p.playerInv.inventory[invIdx]);

                    // Consumes reqCount units of the required material, one call per unit, then a
                    // single catalyst, then the salt cost.
                    for (int i = 0; i < reqCount; i++)
                    {
                        p.playerInv.UseMaterialDef(reqLoot.category, reqLoot.catalogIdx);
                    }

                    p.playerInv.UseMaterialDef(catalystLoot.category, catalystLoot.catalogIdx);
                    p.salt -= cost;

                    p.playerInv.inventory[invIdx] = new InvLoot(upgradeLoot);

                    InvLoot newLoot = new InvLoot(upgradeLoot);
                    p.draw.InitUpgradeGlow(p.dialog.npcIdx, oldLoot, newLoot, 1);
                    NPCMgr.SetSanctuaryNPCAnimation(p.dialog.npcIdx, "chemist");

                    // Re-reads each occupied equipment slot from its inventory index, so an
                    // equipped slot that points at the upgraded entry picks up the new item. A
                    // slot is skipped when either its invIdx or its catalogIdx is negative.
                    Character c = CharMgr.GetPlayerCharacter(p);
                    if (c != null)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (c.equipment.loadout[i, j].invIdx > -1 && c.equipment.loadout[i, j].catalogIdx > -1)
                                {
                                    // When a loadout slot's catalogIdx was 128 or more before the
                                    // refresh, 128 is added to the value SetFromInventory leaves;
                                    // slots below 128 keep that value as is.
                                    if (c.equipment.loadout[i, j].catalogIdx >= 128)
                                    {
                                        c.equipment.loadout[i, j].SetFromInventory(c.equipment.loadout[i, j].invIdx, c);
                                        c.equipment.loadout[i, j].catalogIdx += 128;
                                    }
                                    else
                                    {
                                        c.equipment.loadout[i, j].SetFromInventory(c.equipment.loadout[i, j].invIdx, c);
                                    }
                                }
                            }
                        }

                        if (c.equipment.helm.invIdx > -1 && c.equipment.helm.catalogIdx > -1)
                        {
                            c.equipment.helm.SetFromInventory(c.equipment.helm.invIdx, c);
                        }

                        if (c.equipment.armor.invIdx > -1 && c.equipment.armor.catalogIdx > -1)
                        {
                            c.equipment.armor.SetFromInventory(c.equipment.armor.invIdx, c);
                        }

                        if (c.equipment.boots.invIdx > -1 && c.equipment.boots.catalogIdx > -1)
                        {
                            c.equipment.boots.SetFromInventory(c.equipment.boots.invIdx, c);
                        }

                        if (c.equipment.gloves.invIdx > -1 && c.equipment.gloves.catalogIdx > -1)
                        {
                            c.equipment.gloves.SetFromInventory(c.equipment.gloves.invIdx, c);
                        }
                    }

                    // Returns to level 8 and calls its Init again with its own current returnLevel
                    // and upgradeType, so it is re-initialised against the changed inventory, then
                    // puts it back on page 0.
                    p.dialog.menuMgr.DoLevelTrans(8);
                    ((Upgrades)p.dialog.menuMgr.menuLevel[8]).Init(p, ((Upgrades)p.dialog.menuMgr.menuLevel[8]).returnLevel, ((Upgrades)p.dialog.menuMgr.menuLevel[8]).upgradeType);
                    ((Upgrades)p.dialog.menuMgr.menuLevel[8]).page = 0;

                    break;
                case NO:

                    p.dialog.menuMgr.DoLevelTrans(8);

                    break;
            }
            base.Select(p);
        }

        public override void Cancel(Player p)
        {
            // Cancel acts like No: it returns to level 8 without spending anything.
            p.dialog.menuMgr.DoLevelTrans(8);
            base.Cancel(p);
        }
    }
}
