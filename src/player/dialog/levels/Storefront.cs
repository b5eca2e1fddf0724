/*
 * Shop dialog level that lists items for buying or selling in a four-column grid, grouped by loot
 * category. InitBuy or InitSell sets the mode and categories and builds parallel lootDef and
 * invLoot arrays, plus sellInvIdx when selling, for the selected category. SelectedUpdate then
 * handles navigation, category switching, scrolling and fades each frame, and on accept passes the
 * chosen entry and its price to the confirm level before moving there. Draw renders the panel,
 * list, item details and category strip from that same state. One of the Init methods must run
 * before SelectedUpdate or Draw, since both index the arrays it fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LootEdit.loot;
using MapEdit;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.texturesheet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.player.dialog.levels
{
	public class Storefront : DialogMenuLevel
	{
		public Storefront() : base()
		{
			this.hijackDraw = true;
			this.hijackUpdate = true;
		}

		/// <summary>
		/// Buy mode: loot holds the names the shop offers, and categories is derived from them. The
		/// list is built for categories[0] with a quantity of 1 and page 1, which shows item
		/// details.
		/// </summary>
		public void InitBuy(string[] loot, int returnLevel, Player p)
		{
			this.loot = loot;
			this.categories = LootEdit.loot.LootCatalog.GetCategories(loot);
			this.selCategory = 0;
			this.buyCount = 1;
			this.page = 1;
			this.returnLevel = returnLevel;
			this.SetBuyLootFromCategory(p);
			this.storeMode = STORE_MODE_BUY;
		}

		/// <summary>
		/// Sell mode builds its categories from the player's inventory. buyCount scales the sell
		/// price, so it starts at 1 as in buy mode.
		/// </summary>
		public void InitSell(Player p, int returnLevel)
		{
			this.categories = LootEdit.loot.LootCatalog.GetCategories(p);
			this.selCategory = 0;
			this.buyCount = 1;
			this.returnLevel = returnLevel;
			this.page = 1;
			this.SetSellLootFromCategory(p);
			this.storeMode = STORE_MODE_SELL;
		}

		/// <summary>
		/// Walks the offered names in order and, for each one, scans the selected catalog category
		/// for entries with that name, so the list follows the shop's order and a name offered
		/// twice appears twice. An empty result gives empty arrays, and itemAlpha is resized to
		/// match, which sets every fade to 0.
		/// </summary>
		public void SetBuyLootFromCategory(Player p)
		{
			List<LootEdit.LootDef> lootDefList = new List<LootEdit.LootDef>();
			List<InvLoot> invLootList = new List<InvLoot>();
			for (int i = 0; i < this.loot.Length; i++)
			{
				int category = this.categories[this.selCategory];
				for (int j = 0; j < LootEdit.loot.LootCatalog.category[category].loot.Length; j++)
				{
					if (LootEdit.loot.LootCatalog.category[category].loot[j].name == this.loot[i])
					{
						bool alreadyHas = false;
						LootEdit.LootDef lootDef = new LootEdit.LootDef(LootEdit.loot.LootCatalog.category[category].loot[j]);
						// Category 5 entries are left out when Magic.GetPlayerAlreadyHas reports
						// that the player has them.
						if (lootDef.category == 5)
						{
							alreadyHas = Magic.GetPlayerAlreadyHas(p, lootDef, j);
						}
						if (!alreadyHas)
						{
							// The title is taken in the current game language; durability comes
							// from the catalog entry.
							lootDef.titleStr = new StringBuilder(lootDef.title[(int)Game1.language]);
							InvLoot invLoot = new InvLoot();
							invLoot.InitFromName(lootDef.name);
							lootDef.durability = LootEdit.loot.LootCatalog.category[category].loot[j].durability;
							lootDefList.Add(lootDef);
							invLootList.Add(invLoot);
						}
					}
				}
			}
			this.lootDef = lootDefList.ToArray();
			this.invLoot = invLootList.ToArray();
			this.itemAlpha = new float[this.lootDef.Length];
		}

		/// <summary>
		/// Builds the sell list from the player's inventory for the selected category; null slots
		/// are skipped. Index i in lootDef, invLoot and sellInvIdx refers to the same entry, and
		/// sellInvIdx[i] is the inventory slot that the sale confirmation acts on.
		/// </summary>
		public void SetSellLootFromCategory(Player p)
		{
			List<LootEdit.LootDef> lootDefList = new List<LootEdit.LootDef>();
			List<InvLoot> invLootList = new List<InvLoot>();
			List<int> sellIdxList = new List<int>();
			Character playerCharacter = CharMgr.GetPlayerCharacter(p);
			for (int i = 0; i < p.playerInv.inventory.Length; i++)
			{
				InvLoot invLoot = p.playerInv.inventory[i];
				if (invLoot != null && invLoot.category == this.categories[this.selCategory])
				{
					LootEdit.LootDef lootDef = new LootEdit.LootDef(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx]);
					bool canSell = LootEdit.loot.LootCatalog.CanSell(lootDef);
					// An item stays out of the list if the catalog forbids its sale, it is
					// equipped, its sanctuary consumable creed is above 0, it is category 1 type
					// 4, or its value is 0 or less.
					if (playerCharacter.equipment.IsEquippedLoot(i))
					{
						canSell = false;
					}
					if (invLoot.sanctuaryConsumableCreed > 0)
					{
						canSell = false;
					}
					if (invLoot.category == 1 && lootDef.type == 4)
					{
						canSell = false;
					}
					if (lootDef.value <= 0f)
					{
						canSell = false;
					}
					InvLoot invLootCopy = new InvLoot(invLoot);
					if (canSell)
					{
						lootDefList.Add(lootDef);
						invLootList.Add(invLootCopy);
						sellIdxList.Add(i);
					}
				}
			}
			this.lootDef = lootDefList.ToArray();
			this.invLoot = invLootList.ToArray();
			this.sellInvIdx = sellIdxList.ToArray();
			this.itemAlpha = new float[this.lootDef.Length];
		}

		/// <summary>
		/// Runs each frame while this level is selected. selItem returns to 0 first if the list has
		/// shrunk below it.
		/// </summary>
		public override void SelectedUpdate(Player p)
		{
			if (this.selItem >= this.lootDef.Length)
			{
				this.selItem = 0;
			}
			Character playerCharacter = CharMgr.GetPlayerCharacter(p);
			if (playerCharacter != null)
			{
				if (p.keyCatLeft)
				{
					Sound.PlaySelect();
					// Category moves wrap: adding Length - 1 steps back one without going
					// negative, so with 3 categories index 0 goes to 2. The list is rebuilt in the
					// current mode and selection returns to the first item.
					this.selCategory = (this.selCategory + (this.categories.Length - 1)) % this.categories.Length;
					this.SetLootFromCategory(p);
					this.selItem = 0;
				}
				if (p.keyCatRight)
				{
					Sound.PlaySelect();
					this.selCategory = (this.selCategory + 1) % this.categories.Length;
					this.SetLootFromCategory(p);
					this.selItem = 0;
				}
				// With more than 3 categories the strip scrolls to keep the selection within
				// catScroll to catScroll + 3, moving 20 units per second of frameTime and stopping
				// at the edge. Example: selCategory 5 with catScroll 1 raises catScroll until it
				// clamps at 2.
				if (this.categories.Length > 3)
				{
					if (this.selCategory > this.catScroll + 3f)
					{
						this.catScroll += Game1.frameTime * 20f;
						if (this.catScroll > this.selCategory - 3f)
						{
							this.catScroll = this.selCategory - 3f;
						}
					}
					if (this.selCategory < this.catScroll)
					{
						this.catScroll -= Game1.frameTime * 20f;
						if (this.catScroll < this.selCategory)
						{
							this.catScroll = this.selCategory;
						}
					}
				}
				// The grid is four items wide: up and down move by 4, left and right by 1, all
				// clamped to the list, so moving to 11 in a 10-item list lands on 9. Every move
				// resets buyCount to 1.
				if (p.keyUp)
				{
					Sound.PlaySelect();
					this.buyCount = 1;
					this.selItem -= 4;
					if (this.selItem < 0)
					{
						this.selItem = 0;
					}
				}
				if (p.keyDown)
				{
					Sound.PlaySelect();
					this.buyCount = 1;
					this.selItem += 4;
					if (this.selItem >= this.lootDef.Length)
					{
						this.selItem = this.lootDef.Length - 1;
						// With an empty list Length - 1 is -1, so this brings selItem back to 0.
						if (this.selItem < 0)
						{
							this.selItem = 0;
						}
					}
				}
				if (p.keyLeft)
				{
					Sound.PlaySelect();
					this.buyCount = 1;
					this.selItem--;
					if (this.selItem < 0)
					{
						this.selItem = 0;
					}
				}
				if (p.keyRight)
				{
					Sound.PlaySelect();
					this.buyCount = 1;
					this.selItem++;
					if (this.selItem >= this.lootDef.Length)
					{
						this.selItem = this.lootDef.Length - 1;
						if (this.selItem < 0)
						{
							this.selItem = 0;
						}
					}
				}
				if (p.keyBCancel)
				{
					Sound.PlayCancel();
					p.dialog.menuMgr.DoSpecialTrans(this.returnLevel);
				}
				if (p.keyXInfo)
				{
					// The info key toggles between pages 1 and 2; any other page value is left as
					// it is.
					if (this.page != 1)
					{
						if (this.page == 2)
						{
							this.page = 1;
						}
					}
					else
					{
						this.page = 2;
					}
				}
				// Description scrolling with right stick Y is active on page 2 and, on any page,
				// for categories 3, 4, 5 and 7; the offset is clamped at 0.
				if (this.page == 2 || this.categories[this.selCategory] == 4 || this.categories[this.selCategory] == 3 || this.categories[this.selCategory] == 7 || this.categories[this.selCategory] == 5)
				{
					p.playerInv.descScroll -= p.keyRAnalog.Y * Game1.frameTime * 100f;
					if (p.playerInv.descScroll < 0f)
					{
						p.playerInv.descScroll = 0f;
					}
				}
				if (p.keyAccept)
				{
					switch (this.storeMode)
					{
					case STORE_MODE_BUY:
						// Buying needs gold for value times buyCount and inventory room for that
						// count; otherwise the cancel sound plays and nothing opens. The confirm
						// price truncates value to int before multiplying, so value 12.7 with
						// buyCount 2 is offered at 24.
						if (this.selItem < this.lootDef.Length)
						{
							if (p.gold < this.lootDef[this.selItem].value * this.buyCount)
							{
								Sound.PlayCancel();
							}
							else if (p.playerInv.HasRoom(this.invLoot[this.selItem], this.buyCount))
							{
								((BuyYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_BUY_YOU_SURE]).InitBuy(p, this.lootDef[this.selItem], this.invLoot[this.selItem], (int)this.lootDef[this.selItem].value * this.buyCount, this.storeMode);
								p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_BUY_YOU_SURE);
								Sound.PlayAccept();
							}
							else
							{
								Sound.PlayCancel();
							}
						}
						break;
					case STORE_MODE_SELL:
						// Selling checks all three parallel arrays before indexing them. The price
						// is value times buyCount times SELL_RATE, truncated, with a floor of 1:
						// value 25 gives 2, while value 5 gives 0.5, which truncates to 0 and is
						// raised to 1.
						if (this.selItem < this.lootDef.Length && this.selItem < this.invLoot.Length && this.selItem < this.sellInvIdx.Length)
						{
							((BuyYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_BUY_YOU_SURE]).InitSell(p, this.lootDef[this.selItem], this.invLoot[this.selItem], this.sellInvIdx[this.selItem], Math.Max(1, (int)(this.lootDef[this.selItem].value * this.buyCount * SELL_RATE)), this.storeMode);
							p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_BUY_YOU_SURE);
							Sound.PlayAccept();
						}
						else
						{
							Sound.PlayCancel();
						}
						break;
					}
				}
				// Fades the selected entry toward full opacity and the rest toward 0 at 10 units
				// per second of frameTime, so a full fade takes 0.1 seconds.
				for (int i = 0; i < this.itemAlpha.Length; i++)
				{
					if (i == this.selItem)
					{
						if (this.itemAlpha[i] < 1f)
						{
							this.itemAlpha[i] += Game1.frameTime * 10f;
							if (this.itemAlpha[i] > 1f)
							{
								this.itemAlpha[i] = 1f;
							}
						}
					}
					else if (this.itemAlpha[i] > 0f)
					{
						this.itemAlpha[i] -= Game1.frameTime * 10f;
						if (this.itemAlpha[i] < 0f)
						{
							this.itemAlpha[i] = 0f;
						}
					}
				}
				// Rows are 56 pixels tall, and the row index is integer divided before scaling.
				// Past the first row the top bound keeps one row visible above the selection:
				// selItem 9 is row 2 at y 112, top bound 56. The scroll eases toward the bound by
				// frameTime * 10 of the remaining distance, then clamps so it never overshoots.
				float selRowY = this.selItem / 4 * 56;
				float topBound;
				if (this.selItem / 4 > 0)
				{
					topBound = selRowY - 56f;
				}
				else
				{
					topBound = selRowY;
				}
				if (this.scroll > topBound)
				{
					this.scroll -= (this.scroll - topBound) * Game1.frameTime * 10f;
					if (this.scroll < topBound)
					{
						this.scroll = topBound;
					}
				}
				// The view is 280 pixels, five rows. The bottom bound keeps the selected row's
				// lower edge inside the view: row 6 at y 336 gives 336 - 280 + 56 = 112.
				float viewHeight = 280f;
				float bottomBound;
				if (this.selItem / 4 < (this.lootDef.Length - 1) / 4 + 1)
				{
					bottomBound = selRowY - viewHeight + 56f;
				}
				else
				{
					bottomBound = selRowY - viewHeight;
				}
				if (this.scroll < bottomBound)
				{
					this.scroll += (bottomBound - this.scroll) * Game1.frameTime * 10f;
					if (this.scroll > bottomBound)
					{
						this.scroll = bottomBound;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the list for the selected category with the builder that matches storeMode.
		/// </summary>
		public void SetLootFromCategory(Player p)
		{
			if (this.storeMode == STORE_MODE_BUY)
			{
				this.SetBuyLootFromCategory(p);
				return;
			}
			this.SetSellLootFromCategory(p);
		}

		/// <summary>
		/// Draws only while the level's alpha is above 0 and the player has a character. The panel
		/// is placed from the screen centre, shifted right by alpha * 10 pixels, adjusted for co-op
		/// and then scaled; the footer strip sits 5 scaled pixels below it.
		/// </summary>
		public override void Draw(Player p, float scale)
		{
			if (this.alpha > 0f)
			{
				Character playerCharacter = CharMgr.GetPlayerCharacter(p);
				if (playerCharacter != null)
				{
					Rectangle rect = new Rectangle((int)(ScrollManager.screenSize.X / 2f + this.alpha * 10f), (int)(ScrollManager.screenSize.Y / 2f - 200f * scale), 520, 370);
					rect = DialogMenuLevel.CoopAdjustRect(rect, p, 0);
					rect.Width = (int)(rect.Width * scale);
					rect.Height = (int)(rect.Height * scale);
					InterfaceRender.DrawRect(new Rectangle(rect.X, (int)(rect.Bottom + 5f * scale), rect.Width, (int)(50f * scale)), this.alpha);
					// Page 0 shows a fixed hint string; other pages show the buy or sell label for
					// the current mode.
					if (this.page == 0)
					{
						Text.DrawText(InvPicker.strs[79], new Vector2(rect.X + 20f * scale, rect.Bottom + 30f * scale), new Color(1f, 1f, 1f, this.alpha), 0.45f * scale, 0, p, 1);
					}
					else
					{
						Text.DrawText((this.storeMode == STORE_MODE_BUY) ? InvPicker.strs[95] : InvPicker.strs[148], new Vector2(rect.X + 20f * scale, rect.Bottom + 30f * scale), new Color(1f, 1f, 1f, this.alpha), 0.45f * scale, 0, p, 1);
					}
					Text.DrawText(InvPicker.strs[82], new Vector2(rect.X + 240f * scale, rect.Bottom + 30f * scale), new Color(1f, 1f, 1f, this.alpha), 0.45f * scale, 0, p, 1);
					InvPicker.DrawList(rect, this.alpha, p, this.lootDef, this.invLoot, this.scroll, this.itemAlpha, null, scale);
					// Item details are drawn only on a nonzero page with a valid selection.
					if (this.page > 0 && this.lootDef.Length != 0 && this.selItem > -1 && this.selItem < this.lootDef.Length)
					{
						InvPicker.DrawItemInfo(rect, this.selItem, this.scroll, this.alpha, this.lootDef, this.invLoot, this.page, p, playerCharacter, scale);
					}
					InvPicker.DrawCategories(p, rect, this.alpha, this.categories, this.selCategory, this.catScroll, scale);
				}
			}
		}

		/// <summary>
		/// The sell price is 10% of the item value times buyCount.
		/// </summary>
		public const float SELL_RATE = 0.1f;

		/// <summary>
		/// Catalog category numbers in the current list source; selCategory indexes this array.
		/// </summary>
		public int[] categories;

		public int selCategory;

		/// <summary>
		/// Names offered in buy mode; only the buy list builder reads them.
		/// </summary>
		public string[] loot;

		public LootEdit.LootDef[] lootDef;

		public InvLoot[] invLoot;

		/// <summary>
		/// Inventory slot for each sell list entry; filled only in sell mode.
		/// </summary>
		private int[] sellInvIdx;

		public float[] itemAlpha;

		/// <summary>
		/// Vertical pixel offset of the item grid, eased by SelectedUpdate toward the selected row.
		/// </summary>
		private float scroll;

		public bool active;

		public int selItem;

		/// <summary>
		/// 0 shows a hint and no details; 1 and 2 are the two detail pages toggled by the info key.
		/// </summary>
		public int page;

		public int returnLevel;

		/// <summary>
		/// Multiplies the buy and sell price; every grid move resets it to 1.
		/// </summary>
		public int buyCount;

		public const int STORE_MODE_BUY = 0;

		public const int STORE_MODE_SELL = 1;

		public int storeMode = STORE_MODE_BUY;

		/// <summary>
		/// Fractional position of the first visible category, eased toward selCategory.
		/// </summary>
		private float catScroll;
	}
}
