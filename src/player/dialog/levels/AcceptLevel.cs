/*
 * Shows a yes/no confirmation over the skill tree for converting pearls on the node selected in
 * menu level 6, and applies the change if accepted. Init must run first: it caches the two pearl
 * loot definitions, picks the title and builds the "name x cost" labels that SelectedDraw uses.
 * While this level is selected, it eases the tree view toward that node and draws one of two
 * layouts: black pearl to skill, or skill plus gray pearl to black pearl. Select then adjusts the
 * node's unlock count and the pearl inventory, recomputes stats, refills the character and returns
 * to level 6, as Cancel does.
 */
using System.Linq;
using System.Text;
using ProjectTower.character;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MapEdit;
using SkillTreeEdit.skilltree;

namespace ProjectTower.player.dialog.levels
{
    public class AcceptLevel : DialogMenuLevel
    {
        /// <summary>
        /// These values are both the item ids and their array positions, so selected can be
        /// switched on directly.
        /// </summary>
        const int YES = 0;
        const int NO = 1;

        /// <summary>
        /// Pearl kinds, which also index pearlDef and pearlStr, so both arrays have exactly two
        /// slots.
        /// </summary>
        public const int TYPE_BLACK_PEARL = 0;
        public const int TYPE_GRAY_PEARL = 1;

        public int type;
        public int cost;

        LootEdit.LootDef[] pearlDef;
        StringBuilder[] pearlStr;


        public AcceptLevel() : base()
        {
            item = new DialogMenuItem[2];
			item[0] = new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208));
			item[1] = new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209));

            hijackDraw = true;
            horizontalButtons = true;
			// This title stays only if Init is given a type other than the two pearl constants.
			title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(222) + "?");

            // Level 6 is the skill tree menu that every exit from this level returns to.
            showParent = 6;
        }

        /// <summary>
        /// Looks the pearls up by name in loot catalog category 7; if a name appears twice, the
        /// later entry wins. Both labels are built whatever the type, because the gray layout shows
        /// both pearls. For example, cost 3 gives "&lt;black pearl title&gt; x 3".
        /// </summary>
        public void Init(int type, int cost)
        {
            this.type = type;
            this.cost = cost;

            pearlDef = new LootEdit.LootDef[2];
            pearlStr = new StringBuilder[2];

            foreach (LootEdit.LootDef loot in LootEdit.loot.LootCatalog.category[7].loot)
            {
                if (loot.name == "black_pearl")
                    pearlDef[TYPE_BLACK_PEARL] = loot;

                if (loot.name == "gray_pearl")
                    pearlDef[TYPE_GRAY_PEARL] = loot;
            }

			switch(type)
			{
				case TYPE_BLACK_PEARL:
					title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1103));
					break;
				case TYPE_GRAY_PEARL:
					title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1102));
					break;
			}

            // Both definitions must have been found by the loop above, because their titles are
            // read here in the current Game1.language.
            pearlStr[TYPE_BLACK_PEARL] = new StringBuilder(pearlDef[TYPE_BLACK_PEARL].title[Game1.language] + " x " + cost.ToString());
            pearlStr[TYPE_GRAY_PEARL] = new StringBuilder(pearlDef[TYPE_GRAY_PEARL].title[Game1.language] + " x " + cost.ToString());
        }

        /// <summary>
        /// Each frame, scroll moves a frameTime fraction of the remaining distance to the selected
        /// node. With frameTime 0.016 and 500 pixels to go it moves 8, so the view slows as it
        /// arrives.
        /// </summary>
        public override void SelectedUpdate(Player p)
        {
            p.skillTreeDraw.Update(Game1.frameTime);
            int selNode = ((MenuSkillTree)p.dialog.menuMgr.menuLevel[6]).selItem;

            p.skillTreeDraw.scroll += (SkillTree.nodes[selNode].loc - p.skillTreeDraw.scroll) * Game1.frameTime;
            p.stats.alpha = 1;

            base.SelectedUpdate(p);
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            int selNode = ((MenuSkillTree)p.dialog.menuMgr.menuLevel[6]).selItem;

            int width = (int)(380 * scale);
            // The gray layout is 58 taller because it stacks three rows instead of two. At scale 1
            // the box is 380 by 338 or 380 by 280, centred on screen before the co-op adjustment.
            int height = (int)(((type == TYPE_GRAY_PEARL) ? 338 : 280) * scale);

            Rectangle rect;
            rect = new Rectangle((int)ScrollManager.screenSize.X / 2 - (width) / 2, (int)ScrollManager.screenSize.Y / 2 - (height) / 2, width, height);
            rect = CoopAdjustRect(rect, p, 0);

            hud.InterfaceRender.DrawRect(rect, alpha);

            hud.Text.DrawText(title, new Vector2(rect.Center.X, rect.Y + 30 * scale), new Color(1, 1, 1, alpha), 0.55f * scale, 1);

            // pearlDef stays null until Init runs, so before that only the frame, title and
            // buttons are drawn.
            if(pearlDef != null)
            {
                float length;
                Vector2 pos;

                // Each row is centred using its text width at 0.44 plus 64 for the icon. A
                // 200-wide label gives length 264, so at scale 1 the row starts 132 left of centre
                // and its backing strip is 274 wide.
                length = hud.Text.GetStringSpace(pearlStr[type], 0.44f, p, 0) + 64;
                pos = new Vector2((rect.Center.X - (length / 2 * scale)), rect.Y + 100 * scale);

                // Darker inner panel under the rows: 216 tall for three rows, 160 for two.
                hud.InterfaceRender.DrawRect(new Rectangle((int)(rect.Center.X - (180 * scale)), (int)(rect.Y + 60 * scale), (int)(360 * scale), (int)(((type == TYPE_GRAY_PEARL) ? 216 : 160) * scale)), (alpha * 0.45f), 4);

                // Black layout: black pearl cost on top, then the arrow, then the skill below.
                if(type == TYPE_BLACK_PEARL)
                {
                    hud.InterfaceRender.DrawRect(new Rectangle((int)(pos.X - (5 * scale)), (int)(pos.Y - (24 * scale)), (int)((length + 10) * scale), (int)(48 * scale)), 0.25f, 1);
                    hud.InterfaceRender.DrawItem(pos + new Vector2(64, 0) * scale * 0.45f, pearlDef[TYPE_BLACK_PEARL].img, 1, alpha, scale * 0.45f);
                    hud.Text.DrawText(pearlStr[TYPE_BLACK_PEARL], pos + new Vector2(50, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);
                }
                else
                {
                    // Gray layout: skill and gray pearl cost above the arrow, black pearls below
                    // it.
                    length = hud.Text.GetStringSpace(new StringBuilder(SkillTree.nodes[selNode].title[Game1.language]), 0.44f, p, 0) + 64;
                    pos = new Vector2((rect.Center.X - (length / 2 * scale)), rect.Y + 100 * scale);

                    hud.InterfaceRender.DrawRect(new Rectangle((int)(pos.X - (5 * scale)), (int)(pos.Y - (24 * scale)), (int)((length + 10) * scale), (int)(48 * scale)), 0.25f, 1);
                    // Skill icons come from the interface texture through the node's img rect and
                    // are drawn at 0.30 scale and 80 percent alpha; pearls use DrawItem instead.
                    SpriteTools.sprite.Draw(hud.InterfaceRender.interfaceTex, pos + new Vector2(64, 0) * scale * 0.45f, p.skillTreeDraw.GetSkillRect(SkillTree.nodes[selNode].img), new Color(1, 1, 1, alpha * 0.8f), 0, new Vector2(64, 64), 0.30f * scale, SpriteEffects.None, 1f);
                    hud.Text.DrawText(new StringBuilder(SkillTree.nodes[selNode].title[Game1.language]), pos + new Vector2(50, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);

                    length = hud.Text.GetStringSpace(pearlStr[TYPE_GRAY_PEARL], 0.44f, p, 0) + 64;
                    pos = new Vector2((rect.Center.X - (length / 2 * scale)), rect.Y + 145 * scale);

                    hud.InterfaceRender.DrawRect(new Rectangle((int)(pos.X - (5 * scale)), (int)(pos.Y - (24 * scale)), (int)((length + 10) * scale), (int)(48 * scale)), 0.25f, 1);
                    hud.InterfaceRender.DrawItem(pos + new Vector2(64, 0) * scale * 0.45f, pearlDef[TYPE_GRAY_PEARL].img, 1, alpha, scale * 0.45f);
                    hud.Text.DrawText(pearlStr[TYPE_GRAY_PEARL], pos + new Vector2(50, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);
                }

                // The arrow height follows the layout. In the gray layout, 185 falls between the
                // rows at 145 and 230; in the black layout, 138 falls between the rows at 100 and
                // 180.
                hud.InterfaceRender.DrawArrow(new Vector2(rect.Center.X, rect.Top + ((type == TYPE_GRAY_PEARL) ? 185 : 138) * scale), 3, alpha, scale);

                if(type == TYPE_BLACK_PEARL)
                {
                    length = hud.Text.GetStringSpace(new StringBuilder(SkillTree.nodes[selNode].title[Game1.language]), 0.44f, p, 0) + 64;
                    pos = new Vector2((rect.Center.X - (length / 2 * scale)), rect.Y + 180 * scale);

                    hud.InterfaceRender.DrawRect(new Rectangle((int)(pos.X - (5 * scale)), (int)(pos.Y - (24 * scale)), (int)((length + 10) * scale), (int)(48 * scale)), 0.25f, 1);
                    SpriteTools.sprite.Draw(hud.InterfaceRender.interfaceTex, pos + new Vector2(64, 0) * scale * 0.45f, p.skillTreeDraw.GetSkillRect(SkillTree.nodes[selNode].img), new Color(1, 1, 1, alpha * 0.8f), 0, new Vector2(64, 64), 0.30f * scale, SpriteEffects.None, 1f);
                    hud.Text.DrawText(new StringBuilder(SkillTree.nodes[selNode].title[Game1.language]), pos + new Vector2(50, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);
                }
                else
                {
                    length = hud.Text.GetStringSpace(pearlStr[TYPE_BLACK_PEARL], 0.44f, p, 0) + 64;
                    pos = new Vector2((rect.Center.X - (length / 2 * scale)), rect.Y + 230 * scale);

                    hud.InterfaceRender.DrawRect(new Rectangle((int)(pos.X - (5 * scale)), (int)(pos.Y - (24 * scale)), (int)((length + 10) * scale), (int)(48 * scale)), 0.25f, 1);
                    hud.InterfaceRender.DrawItem(pos + new Vector2(64, 0) * scale * 0.45f, pearlDef[TYPE_BLACK_PEARL].img, 1, alpha, scale * 0.45f);
                    hud.Text.DrawText(pearlStr[TYPE_BLACK_PEARL], pos + new Vector2(50, 0) * scale, new Color(1, 1, 1, alpha), 0.55f * scale, 0);
                }
            } 

            // With two items, the buttons sit at one third and two thirds of the box width, about
            // 127 and 253 from the left at scale 1, and 32 above the bottom.
            for (int i = 0; i < item.Length; ++i)
            {
                Vector2 pos = new Vector2(rect.X + rect.Width * ((1 + i) / (float)(item.Length + 1)), rect.Bottom - 32 * scale);
                // Label alpha rises from half to full as the item's sel value goes from 0 to 1.
                hud.Text.DrawText(item[i].str[0], pos, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                Rectangle rect2 = new Rectangle((int)(pos.X - (40 * scale)), (int)(pos.Y - (18 * scale)), (int)(80 * scale), (int)(38 * scale));

                if (hud.MouseMgr.IsMouseInRect(p, rect2))
                {
                    // Hovering moves the selection. A click only queues an accept on the player;
                    // it does not call Select here.
                    this.selected = i;

                    if (hud.MouseMgr.isClick)
					{
                        p.keyQueueAccept = true;
					}
				}

                // The highlight is drawn only while sel is above zero, and its strength scales
                // with sel.
                if (item[i].sel > 0)
			        hud.InterfaceRender.DrawRect(rect2, alpha * item[i].sel * 0.85f, 1);
            }
        }

        /// <summary>
        /// Only YES changes any state. Both answers transition to level 6 and then run the base
        /// Select.
        /// </summary>
        public override void Select(Player p)
        {
            switch (selected)
			{
				case YES:
				{
					// Same node as the one drawn above: the selItem of the skill tree level.
					int selNode = ((MenuSkillTree)p.dialog.menuMgr.menuLevel[6]).selItem;

					switch (type)
					{
						// Increments the node's unlock count and spends black pearls equal to the
						// node's own cost.
						case TYPE_BLACK_PEARL:
							p.stats.treeUnlocks[selNode]++;
							p.playerInv.UseBlackPearl(SkillTree.nodes[selNode].cost);
							break;
						// Spends gray pearls at the node's cost, adds that many black pearls back
						// and decrements the unlock count. A node costing 2 takes 2 gray pearls
						// and returns 2 black pearls.
						case TYPE_GRAY_PEARL:
							p.playerInv.UseGrayPearl(SkillTree.nodes[selNode].cost);

							InvLoot aItem = new InvLoot();
							aItem.InitFromName("black_pearl");
							aItem.count = SkillTree.nodes[selNode].cost;
							p.playerInv.Add(aItem, false, aItem.count);
							p.stats.treeUnlocks[selNode]--;
							break;
					}

					// Stats are recomputed before the max values are read, so the refill uses the
					// totals after the unlock change.
					p.stats.UpdateStats();
					Character aChar = CharMgr.GetPlayerCharacter(p);

					// With no player character, only stats and inventory change.
					if (aChar != null)
					{
                        aChar.hp = aChar.stats.GetMaxHP();
						aChar.mp = aChar.stats.GetMaxMP();
						aChar.stamina = aChar.stats.GetMaxSP();
					}

					((MenuSkillTree)p.dialog.menuMgr.menuLevel[6]).needsUnlockRefresh = true;

					// Returns to the skill tree, which was flagged above to refresh its unlocks.
					p.dialog.menuMgr.DoLevelTrans(6);
					break;
				}
				case NO:
					p.dialog.menuMgr.DoLevelTrans(6);
					break;
			}
			base.Select(p);
        }

        public override void Cancel(Player p)
        {
            // Backing out returns to the skill tree and changes nothing.
            p.dialog.menuMgr.DoLevelTrans(6);
			base.Cancel (p);
        }
    }
}
