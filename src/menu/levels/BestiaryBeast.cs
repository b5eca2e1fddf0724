/*
 * Shows one bestiary entry: an animated preview of the monster, the player's kill and killed-by
 * counts, its drop list and a scrolling word-wrapped description. Init loads all of this for a
 * catalog index. It runs again whenever left or right steps to the previous or next catalog entry
 * that is flagged for the bestiary and already met by the player. SelectedDraw lays everything out
 * relative to the menu rectangle and derives the scroll bar from descScroll, which SelectedUpdate
 * moves with the right stick and clamps.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using ProjectTower.hud;
using LootEdit;
using LootEdit.loot;
using ProjectTower.gamestate;
using ProjectTower.character;
using ProjectTower.player;
using MapEdit;
using MonsterEdit.monsters;
using ProjectTower.map;

namespace ProjectTower.menu.levels
{
	public class BestiaryBeast : MenuLevel
	{
		private int monsterDefIdx;
		private ProjectTower.character.Character character;
		private float descScroll;
		private int kills;
		private int killedBy;
		/// <summary>
		/// One slot per drop of the monster, fixed at six; a null name marks an empty drop slot,
		/// which is not drawn.
		/// </summary>
		private BestiaryDrop[] drops;
		private StringBuilder[] desc;

		public BestiaryBeast()
		{
			this.title = DialogEdit.LocStrings.GetLocString(150);
			this.item = new MenuItem[]
				{
					new MenuItem(0, "")
				};

			this.showTitle = true;
			this.hijackDraw = true;
			this.showTabs = true;
			this.bestiary = true;
			this.drops = new BestiaryDrop[6];
		}

		public void Init(player.Player p, int monsterDefIdx)
		{
			this.monsterDefIdx = monsterDefIdx;
			
			MonsterDef monsterObj = MonsterCatalog.catalog[this.monsterDefIdx];
			this.descScroll = 0;

			// The counts come from the player's record, keyed by the monster's internal name.
			if (p.playerBeasts.playerBeast.ContainsKey(monsterObj.name))
			{
				this.kills = p.playerBeasts.playerBeast[monsterObj.name].kills;
				this.killedBy = p.playerBeasts.playerBeast[monsterObj.name].killedBy;
			}

			this.title = new StringBuilder(monsterObj.title[Game1.language]);

			// The preview character is created once and then reinitialized for each monster shown.
			if (this.character == null)
			{
				this.character = new ProjectTower.character.Character(0);
			}

			this.character.Init(MonsterCatalog.catalog[monsterDefIdx].name, new Vector2(), 1, -1, 1);
			this.character.anim.SetAnimation("idle");

			// A drop the player has obtained shows the loot's title and image; an unseen one shows
			// "???" with image -1, which the draw renders as image 0 at half alpha.
			for (int i = 0; i < monsterObj.monsterDrop.Length; i++)
			{
				if (monsterObj.monsterDrop[i].dropLoot != "")
				{
                    if (p.playerBeasts.HasBeastDrop(monsterObj, i))
					{
						InvLoot id = new InvLoot();
						id.InitFromName(monsterObj.monsterDrop[i].dropLoot);

						LootDef item = LootCatalog.category[id.category].loot[id.catalogIdx];

						this.drops[i] = new BestiaryDrop(item.title[Game1.language], item.img);
					}
					else
					{
						this.drops[i] = new BestiaryDrop("???", -1);
					}
				}
				else
				{
					// Assigning through the array element works because BestiaryDrop is a struct
					// stored in place in the array.
					this.drops[i].name = null;
				}
			}

			this.desc = WordWrap.Wrap(p, monsterObj.desc[Game1.language], 50, 5);
		}

		public override void SelectedDraw(player.Player p, float alpha, float scale, Rectangle dRect)
		{
			float xFac = 1;
			float menuX = ScrollManager.screenSize.X / 2 + 200 * xFac;
			float menuY = dRect.Y + 100 * xFac;
			float cSpace = 20 * xFac;

			DrawTitle(menuX, p, scale, dRect, 275 * scale * xFac, cSpace);

			menuX = GetMenuX(p);
			menuX += -34 * xFac + p.playerInv.invPicker.alpha * 10 * xFac;
			menuX = dRect.X + 30 * xFac;
			MonsterDef monsterObj = MonsterCatalog.catalog[monsterDefIdx];

			menuX += 8 * xFac;
			menuY += 12 * xFac;

			Vector2 origin = new Vector2(dRect.X, dRect.Y);
			// Every position is scaled about the top-left corner of dRect as origin + (point -
			// origin) * scale, so the whole layout shrinks toward that corner.
			InterfaceRender.DrawRect(
				new Rectangle(
				(int)(origin.X + (menuX - origin.X) * scale),
				(int)(origin.Y + (menuY - 36 * xFac - origin.Y) * scale),
				(int)(160 * scale * xFac),
				(int)(160 * scale * xFac)), alpha, 0);
			float bestiaryCharScale = 1.0f * xFac;
			float maxDrawSize = 140 * xFac;

			// Tall monsters are scaled down to fit the 160-wide frame: a box height of 280 gives
			// 140 / 280 = 0.5.
			if (monsterObj.boxHeight > maxDrawSize)
			{
				bestiaryCharScale = maxDrawSize / monsterObj.boxHeight;
			}

			// The glow counts are saved and restored around the preview draw, so any glows it adds
			// are dropped again.
			int oldGlow = MapMgr.glowMgr.list[0].totalGlows;
			int oldGlow2 = MapMgr.glowMgr.list[1].totalGlows;
			this.character.draw.Draw(
				origin
				+ (new Vector2(menuX + 75 * xFac, menuY + 110 * xFac) - origin) * scale,
				bestiaryCharScale * scale, false
				);

			MapMgr.glowMgr.list[0].totalGlows = oldGlow;
			MapMgr.glowMgr.list[1].totalGlows = oldGlow2;

			Vector2 iconPos = new Vector2(menuX, menuY) + new Vector2(440, -70) * xFac;
			iconPos.X -= 50 * xFac;
			InterfaceRender.DrawIcon(4, origin + (iconPos - origin) * scale, 0.4f * scale, alpha);

			Text.DrawScore(kills, origin + (iconPos + new Vector2(-13, 0) * xFac - origin) * scale, new Color(1, 1, 1, alpha), 0.45f * scale * xFac, 2, 24 * scale * xFac);

			iconPos.X -= 50 * xFac;
			InterfaceRender.DrawIcon(21, origin + (iconPos - origin) * scale, 0.4f * scale, alpha);
			Text.DrawScore(killedBy, origin + (iconPos + new Vector2(-15, 0) * xFac - origin) * scale, new Color(1, 1, 1, alpha), 0.45f * scale, 2);

			for (int i = 0; i < monsterObj.monsterDrop.Length; i++)
			{
				if (drops[i].name != null)
				{
					// Drop rows are 28 apart, and the first row starts 28 above menuY.
					Vector2 itemPos = new Vector2(menuX + 184 * xFac, menuY + (i * 28 - 28) * xFac);

					InterfaceRender.DrawItem(origin + (itemPos - origin) * scale,
						drops[i].img > -1 ? drops[i].img : 0,
						1, (drops[i].img > -1 ? 1 : 0.5f) * alpha, 0.32f * scale);

					itemPos.X += 20 * xFac;
					Text.DrawText(drops[i].name,
						origin + (itemPos - origin) * scale,
						new Color(1, 1, 1, (drops[i].img > -1 ? 1 : 0.5f) * alpha),
						0.45f * scale, 0, 240 * scale * xFac);
				}
			}

			float boxHeight = 152 * xFac;
			float boxY = -1;
			float barSize = 1;
			float totalTextHeight;
			float lineSpace;

			lineSpace = 24 * xFac;

			for (int i = 0; i < this.desc.Length; i++)
			{
				float drawAlpha = alpha;
				float yOffset = i * lineSpace - descScroll;

				// Lines fade over 10 units at each edge of the text window: yOffset -5 gives half
				// alpha, and -10 or less gives zero or negative alpha and is skipped. At the
				// bottom, 95 halves alpha and 100 or more hides the line.
				if (yOffset < 0)
				{
					drawAlpha *= (yOffset + 10 * xFac) / 10 * xFac;//height of fade
				}

				if (yOffset > 90 * xFac)
				{
					drawAlpha *= (100 * xFac - yOffset) / 10 * xFac; //height of fade
				}

				yOffset += menuY + 152 * xFac;

				if (drawAlpha > 0)
				{
					Text.DrawText(this.desc[i],
						origin + (new Vector2(menuX - 4 * xFac, yOffset) - origin) * scale,
						new Color(1, 1, 1, drawAlpha),
						0.45f * scale, 0, 440 * scale * xFac);
				}
			}

			// With four lines the text is 4 * 24 + 76 = 172, more than the 152 box, so the scroll
			// range is 20. The thumb then sits at descScroll / 20 along the 130 track, and its
			// length is 152 / 172 of that track.
			totalTextHeight = this.desc.Length * lineSpace + 76 * xFac;

			if (totalTextHeight > boxHeight)
			{
				float diffHeight = totalTextHeight - boxHeight;
				if (this.descScroll > diffHeight)
				{
					this.descScroll = diffHeight;
				}

				boxY = this.descScroll / diffHeight;
				barSize = boxHeight / totalTextHeight;
			}

			// boxY stays -1 when the text fits in the box, so no scroll bar is drawn.
			if (boxY > -1)
			{
				int xOff = (int)(454 * xFac);
				int yOff = (int)(136 * xFac);
				float subHeight = 130 * xFac;
				//background bar
				InterfaceRender.DrawRect(
					new Rectangle(
						(int)(origin.X + (menuX + xOff + 4 * xFac - origin.X) * scale),
						(int)(origin.Y + (menuY + yOff - origin.Y) * scale),
						(int)(4 * scale), (int)(subHeight * scale)), 0.5f, 1);
				//top bar
				InterfaceRender.DrawRect(
					new Rectangle(
						(int)(origin.X + (menuX + xOff - origin.X) * scale),
						(int)(origin.Y + (menuY + yOff + (int)((subHeight - subHeight * barSize) * boxY) - origin.Y) * scale),
						(int)(12 * scale * xFac), (int)(subHeight * barSize * scale)), 1f, 1);
			}

			base.SelectedDraw(p, alpha, scale, dRect);
		}

		public override void SelectedUpdate(player.Player p)
		{
			float lineSpace = 24;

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

			if (p.keyCatRight)
			{
				// Steps through the catalog with wraparound until it finds a bestiary entry the
				// player has met. The loop is bounded by the catalog length, so if there is no
				// other match it comes back to the current entry and reinitializes it.
				int newMonsterIdx = (monsterDefIdx);

				for (int i = 0; i < MonsterCatalog.catalog.Length; i++)
				{
					newMonsterIdx = (newMonsterIdx + 1) % MonsterCatalog.catalog.Length;

					if (MonsterCatalog.catalog[newMonsterIdx].bestiary && p.playerBeasts.HasBeast(MonsterCatalog.catalog[newMonsterIdx]))
					{
						audio.Sound.PlaySelect();
						this.Init(p, newMonsterIdx);
						break;
					}
				}
			}

			if (p.keyCatLeft)
			{
				int newMonsterIdx = (monsterDefIdx);

				for (int i = 0; i < MonsterCatalog.catalog.Length; i++)
				{
					// Adding Length - 1 steps back by one while keeping the index non-negative
					// before the modulo.
					newMonsterIdx = (newMonsterIdx + (MonsterCatalog.catalog.Length - 1)) % MonsterCatalog.catalog.Length;

                    if (MonsterCatalog.catalog[newMonsterIdx].bestiary && p.playerBeasts.HasBeast(MonsterCatalog.catalog[newMonsterIdx]))
                    {
						audio.Sound.PlaySelect();
						this.Init(p, newMonsterIdx);
						break;
					}
				}
			}

			this.character.anim.Update(Game1.frameTime, false);

			// The right stick scrolls at up to 100 units per second, with its Y sign inverted.
			descScroll += p.keyRAnalog.Y * Game1.frameTime * -100;
			if (descScroll < 0)
			{
				descScroll = 0;
			}

			// The limit lines * 24 - 76 equals the scroll range SelectedDraw derives, for example
			// 20 for four lines; three or fewer lines give a negative value, clamped to 0, so they
			// cannot scroll.
			float boxHeight = this.desc.Length * lineSpace - 76;

			if (boxHeight < 0)
			{
				boxHeight = 0;
			}

			if (descScroll > boxHeight)
			{
				this.descScroll = boxHeight;
			}

			base.SelectedUpdate(p);
		}

		public override void Select(player.Player p, int o)
		{
			
			base.Select(p, o);
		}

		public override void Cancel(player.Player p, int o)
		{
			// Leaving the detail view returns to menu level 24.
			p.menuMgr.DoLevelTrans(24);
			base.Cancel(p, o);
		}

		private struct BestiaryDrop
		{
			public StringBuilder name;
			public int img;

			public BestiaryDrop(string name, int img)
			{
				this.name = new StringBuilder(name);
				this.img = img;
			}
		}
	}
}
