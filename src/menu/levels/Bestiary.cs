/*
 * Builds a paged list of the monster catalog entries flagged for the bestiary, and opens the
 * detail view for the one chosen. Init collects their catalog indices into monstersIdx and counts
 * the pages. PopulatePage rebuilds the item array for the current page, showing a title for beasts
 * the player has and a locked "???" row for the rest. SelectedUpdate turns pages with wraparound,
 * and Select maps the row on the page back to a catalog index for menu level 25.
 */
using ProjectTower.audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using ProjectTower.gamestate;
using ProjectTower.map;

namespace ProjectTower.menu.levels
{
	public class Bestiary : MenuLevel
	{
		private int totalPages;
		private int page;
		private const int MONSTERS_PER_PAGE = 8;

		/// <summary>
		/// Catalog indices of bestiary entries in catalog order; row k of page n shows
		/// monstersIdx[n * 8 + k].
		/// </summary>
		private List<int> monstersIdx;

		public Bestiary()
		{
			this.title = DialogEdit.LocStrings.GetLocString(150);
			this.item = new MenuItem[]
				{
					new MenuItem(0, "")
				};

			this.showTitle = true;
			this.showTabs = true;
			this.bestiary = true;
		}

		public void Init(player.Player p)
		{
			this.monstersIdx = new List<int>();

			for (int i = 0; i < MonsterEdit.monsters.MonsterCatalog.catalog.Length; i++)
			{
				if (MonsterEdit.monsters.MonsterCatalog.catalog[i].bestiary)
				{
					this.monstersIdx.Add(i);
				}
			}

			// Rounds up: 19 entries give 19 / 8 = 2 full pages plus one for the remainder of 3, so
			// 3 pages, while 16 entries give exactly 2.
			this.totalPages = this.monstersIdx.Count / MONSTERS_PER_PAGE;
			if (this.monstersIdx.Count % MONSTERS_PER_PAGE > 0)
			{
				this.totalPages++;
			}

			this.page = 0;
			this.PopulatePage(p);
		}

		private void PopulatePage(player.Player p)
		{
			// Only the last page can be short; with 19 entries page 2 holds 19 % 8 = 3 rows, and a
			// zero remainder means the last page is full.
			int width = page < totalPages - 1 ? MONSTERS_PER_PAGE : monstersIdx.Count % MONSTERS_PER_PAGE;

			if (width == 0)
			{
				width = MONSTERS_PER_PAGE;
			}

			this.item = new MenuItem[width];

			// i runs over positions in the whole list, so i % 8 is the row on this page, the item
			// ID is the position in the list and the shown number is i + 1.
			for (int i = page * MONSTERS_PER_PAGE; i < page * MONSTERS_PER_PAGE + this.item.Length; i++)
			{
				MonsterEdit.monsters.MonsterDef monster = MonsterEdit.monsters.MonsterCatalog.catalog[this.monstersIdx[i]];

                if (p.playerBeasts.HasBeast(monster))
                {
                    this.item[(i % MONSTERS_PER_PAGE)] = new MenuItem(i, (i + 1).ToString() + ". " + monster.title[Game1.language]);
                }
                else
                {
                    this.item[(i % MONSTERS_PER_PAGE)] = new MenuItem(i, " " + (i + 1).ToString() + ". ???");
                    this.item[(i % MONSTERS_PER_PAGE)].locked = true;
                }
			}
		}

		public override void SelectedDraw(player.Player p, float alpha, float scale, Rectangle dRect)
		{
			base.SelectedDraw(p, alpha, scale, dRect);
		}

		public override void SelectedUpdate(player.Player p)
		{
			int oldPage = page;

			// With mouse input enabled, the main player's left and right keys also count as the
			// category keys that turn pages.
			if (config.InputMgr.inputProfile[0].mouseEnable || config.InputMgr.inputProfile[0].keyMouseEnable)
			{
				if (p.ID == gamestate.GameStateManager.mainPlayerIdx)
				{
					if (p.keyLeft)
					{
						p.keyCatLeft = true;
					}
					if (p.keyRight)
					{
						p.keyCatRight = true;
					}
				}
			}

			// Pages wrap: with 3 pages, right from page 2 gives 0, and left from page 0 gives (0 +
			// 2) % 3 = 2.
			if (p.keyCatRight)
			{
				page = (page + 1) % totalPages;
			}

			if (p.keyCatLeft)
			{
				page = (page + (totalPages - 1)) % totalPages;
			}

			if (oldPage != page)
			{
				Sound.PlaySelect();
				PopulatePage(p);
				// The new page may have fewer rows, so the cursor returns to the first row.
				selected = 0;
			}

			base.SelectedUpdate(p);
		}

		public override void Select(player.Player p, int o)
		{
            ((BestiaryBeast)p.menuMgr.menuLevel[25]).Init(p, monstersIdx[selected + page * MONSTERS_PER_PAGE]);
			p.menuMgr.DoLevelTrans(25);
			
			base.Select(p, o);
		}

		public override void Cancel(player.Player p, int o)
		{
			base.Cancel(p, o);
		}
	}
}
