/*
 * Offers the consumables of the creed whose sanctuary the player's character is in, as a scrolling
 * list with a second page that shows the selected item's wrapped description. Init builds the rows
 * from the creed definition. SelectedUpdate handles input, highlight fades and list scrolling each
 * frame, and Draw renders the list and, on the details page, a panel over it. Hovering in Draw
 * writes selItem and a click can queue an accept, which input handling then acts on. Accepting
 * initializes the accept-work level and moves to it, and GetOutLoot returns the selected row's
 * loot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.sanctuary;
using ProjectTower.map;
using LootEdit.loot;
using ProjectTower.hud;
using ProjectTower.config;
using DialogEdit;

namespace ProjectTower.player.dialog.levels
{
	public class WorkUpgrade : DialogMenuLevel
	{
		/// <summary>
		/// One list row: the loot to offer, its highlight alpha and its localized title.
		/// </summary>
		private struct UpgradeItem
		{
			public InvLoot loot;

			public float alpha;

			public StringBuilder title;

			/// <summary>
			/// Entries are either a bare loot name, which gives count 1, or "name/count", so "x/3"
			/// gives count 3. Any exception while parsing or looking up the title leaves loot and
			/// title null.
			/// </summary>
			public UpgradeItem(string s)
			{
				try
				{
					loot = new InvLoot();
					if (s.Contains('/'))
					{
						string[] parts = s.Split('/');
						loot.InitFromName(parts[0]);
						loot.count = System.Convert.ToInt32(parts[1]);
					}
					else
					{
						loot.InitFromName(s);
						loot.count = 1;
					}
					title = new StringBuilder(LootEdit.loot.LootCatalog.category[loot.category].loot[loot.catalogIdx].title[Game1.language]);
					alpha = 0f;
				}
				catch
				{
					loot = null;
					alpha = 0f;
					title = null;
				}
			}
		}

		private UpgradeItem[] upgradeItem;

		private float scroll;

		public bool active;

		public int selItem;

		private const int PAGE_LIST = 0;

		private const int PAGE_DETAILS = 1;

		/// <summary>
		/// Either PAGE_LIST or PAGE_DETAILS; toggled with 1 - page.
		/// </summary>
		private int page;

		private StringBuilder[] description;

		/// <summary>
		/// Vertical offset into the description, kept between 0 and the description height minus
		/// 220.
		/// </summary>
		private float descScroll;

		public WorkUpgrade()
		{
			hijackDraw = (hijackUpdate = true);
			showParent = DialogMenuMgr.LEVEL_WORK;
		}

		public void Init(Player p)
		{
			page = PAGE_LIST;
			List<UpgradeItem> list = new List<UpgradeItem>();
			global::ProjectTower.character.Character playerCharacter = CharMgr.GetPlayerCharacter(p);
			if (playerCharacter != null)
			{
				int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
				if (sanctuaryIn > -1)
				{
					int creed = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].creed;
					for (int i = 0; i < Creeds.creedDef[creed].consumable.Length; i++)
					{
						string entry = Creeds.creedDef[creed].consumable[i];
						// In enhanced game mode, any entry mentioning cleansing_cloth becomes the
						// bare name, which drops a count suffix so the row offers one.
						if (GameModeMgr.IsGameEnhanced() && entry.Contains("cleansing_cloth"))
						{
							entry = "cleansing_cloth";
						}
						list.Add(new UpgradeItem(entry));
					}
				}
			}
			upgradeItem = list.ToArray();
		}

		public override void SelectedUpdate(Player p)
		{
			// Resets a selection left out of range when a later Init builds a shorter list.
			if (selItem >= upgradeItem.Length)
			{
				selItem = 0;
			}
			if (CharMgr.GetPlayerCharacter(p) != null)
			{
				if (p.dialog.menuMgr.transMode == DialogMenuMgr.TRANS_NONE)
				{
					if (p.keyXInfo && selItem < upgradeItem.Length)
					{
						Sound.PlayAccept();
						// X flips between pages; entering details re-wraps the selected item's
						// description and resets its scroll.
						page = 1 - page;
						if (page == PAGE_DETAILS)
						{
							InvLoot loot = upgradeItem[selItem].loot;
							description = WordWrap.Wrap(p, LootCatalog.category[loot.category].loot[loot.catalogIdx].desc[Game1.language], 36, 3);
							descScroll = 0f;
						}
					}
					if (page == PAGE_LIST)
					{
						if (p.keyUp)
						{
							Sound.PlaySelect();
							selItem--;
							if (selItem < 0)
							{
								selItem = 0;
							}
						}
						if (p.keyDown)
						{
							Sound.PlaySelect();
							selItem++;
							if (selItem >= upgradeItem.Length)
							{
								selItem = upgradeItem.Length - 1;
								if (selItem < 0)
								{
									selItem = 0;
								}
							}
						}
					}
					else
					{
						// The right stick scrolls at up to 100 units per second. With 10 lines the
						// limit is 10 * 32 - 220 = 100; with 6 lines it is negative, so the
						// following clamp to 0 wins and nothing scrolls.
						descScroll -= p.keyRAnalog.Y * Game1.frameTime * 100f;
						float maxDescScroll = description.Length * 32 - 220;
						if (descScroll > maxDescScroll)
						{
							descScroll = maxDescScroll;
						}
						if (descScroll < 0f)
						{
							descScroll = 0f;
						}
					}
					// B leaves the details page first, and only returns to the work level from the
					// list page.
					if (p.keyBCancel)
					{
						Sound.PlayCancel();
						if (page == PAGE_LIST)
						{
							p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_WORK);
						}
						else
						{
							page = PAGE_LIST;
						}
					}
					// Accept works on either page, using whichever row is selected.
					if (p.keyAccept && selItem < upgradeItem.Length)
					{
						Sound.PlayConfirm();
						((AcceptWork)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ACCEPT_WORK]).Init(p);
						p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ACCEPT_WORK);
					}
				}
				// Highlights change at 10 per second, so a row takes a tenth of a second to fully
				// light or dim.
				for (int i = 0; i < upgradeItem.Length; i++)
				{
					if (i == selItem)
					{
						if (upgradeItem[i].alpha < 1f)
						{
							upgradeItem[i].alpha += Game1.frameTime * 10f;
							if (upgradeItem[i].alpha > 1f)
							{
								upgradeItem[i].alpha = 1f;
							}
						}
					}
					else if (upgradeItem[i].alpha > 0f)
					{
						upgradeItem[i].alpha -= Game1.frameTime * 10f;
						if (upgradeItem[i].alpha < 0f)
						{
							upgradeItem[i].alpha = 0f;
						}
					}
				}
				// Rows are 80 units tall. The scroll eases toward keeping one row above the
				// selection visible (topBound) and one row below it within the 260-unit window
				// (bottomBound); e.g. selItem 5 gives 400, top bound 320 and bottom bound
				// 400 - 260 + 80 = 220.
				float selY = selItem * 80;
				float topBound = ((selItem > 0) ? (selY - 80f) : selY);
				if (scroll > topBound)
				{
					// Each frame closes frameTime * 10 of the remaining gap, and the clamp stops
					// overshoot when that fraction exceeds 1.
					scroll -= (scroll - topBound) * Game1.frameTime * 10f;
					if (scroll < topBound)
					{
						scroll = topBound;
					}
				}
				float windowHeight = 260f;
				// The last row has no row below it to keep in view, so its bound drops the extra
				// 80.
				float bottomBound = ((selItem < upgradeItem.Length - 1) ? (selY - windowHeight + 80f) : (selY - windowHeight));
				if (scroll < bottomBound)
				{
					scroll += (bottomBound - scroll) * Game1.frameTime * 10f;
					if (scroll > bottomBound)
					{
						scroll = bottomBound;
					}
				}
			}
		}

		public override void Draw(Player p, float scale)
		{
			if (alpha <= 0f)
			{
				return;
			}
			global::ProjectTower.character.Character playerCharacter = CharMgr.GetPlayerCharacter(p);
			int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
			// Nothing is drawn while the level is faded out or while the character is in no
			// sanctuary.
			if (playerCharacter == null || sanctuaryIn <= -1)
			{
				return;
			}
			// The panel slides right by up to 10 units as it fades in. After CoopAdjustRect with
			// -100, the left edge moves 100 units right and the width shrinks by the same amount.
			Rectangle rectangle = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2f + alpha * 10f * scale), (int)(MapEdit.ScrollManager.screenSize.Y / 2f - 200f * scale), (int)(520f * scale), (int)(370f * scale));
			rectangle = CoopAdjustRect(rectangle, p, -100);
			rectangle.X += (int)(100f * scale);
			rectangle.Width -= (int)(100f * scale);
			InterfaceRender.DrawRect(rectangle, alpha * 0.7f);
			for (int i = 0; i < upgradeItem.Length; i++)
			{
				Vector2 rowPos = new Vector2(rectangle.X + 32f * scale, rectangle.Y + 32f * scale + i * 80f * scale - scroll * scale);
				float rowAlpha = 1f;
				// Rows fade by 0.1 per unit outside the band from 32 to 320 below the panel top,
				// so a row 10 units past either edge is skipped.
				if (rowPos.Y < rectangle.Y + 32f * scale)
				{
					rowAlpha -= (rectangle.Y + 32f * scale - rowPos.Y) * 0.1f;
				}
				if (rowPos.Y > rectangle.Y + 320f * scale)
				{
					rowAlpha -= (rowPos.Y - (rectangle.Y + 320f * scale)) * 0.1f;
				}
				Rectangle r = new Rectangle((int)(rowPos.X - 16f * scale), (int)(rowPos.Y - 16f * scale), (int)(388f * scale), (int)(80f * scale));
				// Hovering a row selects it, and a click queues an accept for the player instead
				// of acting here.
				if (MouseMgr.IsMouseInRect(p, r))
				{
					selItem = i;
					if (MouseMgr.isClick)
					{
						p.keyQueueAccept = true;
					}
				}
				if (!(rowAlpha > 0f))
				{
					continue;
				}
				InterfaceRender.DrawRect(r, 0.2f * alpha * rowAlpha, 1);
				InterfaceRender.DrawRect(new Rectangle((int)(rowPos.X - 16f * scale), (int)(rowPos.Y - 16f * scale), (int)(388f * scale), (int)(40f * scale)), 0.2f * alpha * rowAlpha, 1);
				if (upgradeItem[i].alpha > 0f)
				{
					InterfaceRender.DrawRect(new Rectangle((int)(rowPos.X - 16f * scale), (int)(rowPos.Y - 16f * scale), (int)(388f * scale), (int)(80f * scale)), alpha * rowAlpha * upgradeItem[i].alpha, 1);
					InterfaceRender.DrawRect(new Rectangle((int)(rowPos.X - 16f * scale), (int)(rowPos.Y - 16f * scale), (int)(388f * scale), (int)(80f * scale)), alpha * rowAlpha * upgradeItem[i].alpha * 0.5f, 0);
				}
				InterfaceRender.DrawRect(new Rectangle((int)(rowPos.X - 12f * scale), (int)(rowPos.Y - 12f * scale), (int)(72f * scale), (int)(72f * scale)), alpha * rowAlpha * 0.5f, 2);
				InterfaceRender.DrawItem(rowPos + new Vector2(24f, 24f) * scale, upgradeItem[i].loot, alpha * rowAlpha, 0.7f * scale, p, playerCharacter, drawX: false, upgradeItem[i].loot.count);
				Text.DrawText(upgradeItem[i].title, rowPos + new Vector2(74f, 4f) * scale, new Color(1f, 1f, 1f, alpha * rowAlpha), 0.5f * scale, 0);
			}
			if (page != PAGE_DETAILS)
			{
				return;
			}
			// The details page is drawn over the list at 0.9 alpha, repeating the selected row's
			// icon and title above the description.
			InterfaceRender.DrawRect(rectangle, alpha * 0.9f);
			Vector2 detailPos = new Vector2(rectangle.X, rectangle.Y) + new Vector2(32f, 32f) * scale;
			InterfaceRender.DrawRect(new Rectangle((int)(detailPos.X - 12f * scale), (int)(detailPos.Y - 12f * scale), (int)(72f * scale), (int)(72f * scale)), alpha * 0.5f, 2);
			InterfaceRender.DrawItem(detailPos + new Vector2(24f, 24f) * scale, upgradeItem[selItem].loot, alpha, 0.7f * scale, p, playerCharacter, drawX: false, upgradeItem[selItem].loot.count);
			Text.DrawText(upgradeItem[selItem].title, detailPos + new Vector2(74f, 4f) * scale, new Color(1f, 1f, 1f, alpha), 0.5f * scale, 0);
			if (description == null)
			{
				return;
			}
			for (int i = 0; i < description.Length; i++)
			{
				// lineY is unscaled. Lines fade over the 20 units above the top, and between 210
				// and 230 at the bottom.
				float lineY = i * 32f - descScroll;
				Vector2 pos = new Vector2(rectangle.X, rectangle.Y) + new Vector2(32f, 118f + i * 32f - descScroll * scale) * scale;
				float lineAlpha = 1f;
				if (lineY < 0f)
				{
					lineAlpha = (lineY + 20f) / 20f;
					if (lineAlpha < 0f)
					{
						lineAlpha = 0f;
					}
				}
				if (lineY > 210f)
				{
					lineAlpha = (230f - lineY) / 20f;
					if (lineAlpha < 0f)
					{
						lineAlpha = 0f;
					}
				}
				Text.DrawText(description[i], pos, new Color(1f, 1f, 1f, alpha * lineAlpha), 0.55f * scale, 0, rectangle.Width * 0.8f);
			}
			// A scrollFrac of -1 means the description fits and no scrollbar is drawn. With 11
			// lines the text is 352 tall, the maximum scroll is 132 and the thumb is 220 / 352 =
			// 0.625 of the 250-unit track. At descScroll 66 the thumb sits (250 - 156.25) * 0.5 ≈
			// 46.9 units down.
			float scrollFrac = -1f;
			float thumbFrac = 1f;
			float maxScroll = description.Length * 32f - 220f;
			if (maxScroll > 0f)
			{
				scrollFrac = descScroll / maxScroll;
				thumbFrac = 220f / (description.Length * 32f);
			}
			else
			{
				p.playerInv.descScroll = 0f;
			}
			if (scrollFrac > -1f)
			{
				InterfaceRender.DrawRect(new Rectangle((int)(detailPos.X + 372f * scale), (int)(detailPos.Y + 72f * scale), (int)(4f * scale), (int)(250f * scale)), 0.5f, 1);
				InterfaceRender.DrawRect(new Rectangle((int)(detailPos.X + 368f * scale), (int)(detailPos.Y + 72f * scale + (250f - 250f * thumbFrac) * scrollFrac * scale), (int)(12f * scale), (int)(250f * thumbFrac * scale)), 1f, 1);
			}
		}

		/// <summary>
		/// Returns the loot of the current row; selItem must index into upgradeItem.
		/// </summary>
		internal InvLoot GetOutLoot(Player p)
		{
			return upgradeItem[selItem].loot;
		}
	}
}
