/*
 * Shows a small centered confirm panel with two side-by-side buttons. One applies a pending
 * language choice, and the other returns to menu level 19 with nothing changed. The caller stores
 * the choice through Init. Only the accept path copies it into the config, saves it, and
 * re-initialises the catalogs, player helpers and menus so their text is rebuilt. After that, the
 * labels of this panel, five items on level 19 and the title of level 30 are reloaded from the
 * localized strings.
 */
using Microsoft.Xna.Framework;
using ProjectTower.config;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using System.Linq;
using System.Text;

namespace ProjectTower.menu.levels
{
	public class ChangeLanguage : MenuLevel
	{
		/// <summary>
		/// Item indices for the two horizontal buttons; Select compares selected against them.
		/// </summary>
		public new const int ACCEPT = 0;
		public new const int CANCEL = 1;
		/// <summary>
		/// Pending language index, set by Init and applied only when ACCEPT is chosen.
		/// </summary>
		public int language;
		public ChangeLanguage(Player p)
			: base()
		{
			ResetMenuStrings(p);
			hijackDraw = true;
			horizontalButtons = true;
		}
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor();
			// The panel is 480 by 168 units, so at scale 1 and an HD factor of 1.5 it is 720 by
			// 252 pixels, centered on screen.
			int w = (int)(480f * scale * hdFactor);
			int h = (int)(168f * scale * hdFactor);
			Rectangle r = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - w / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - h / 2, w, h);
			InterfaceRender.DrawRect(r, alpha, 4);
			Text.DrawText(title, new Vector2((float)r.Center.X, r.Y + 30f * scale * hdFactor), new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f * scale * hdFactor, 1);
			for (int i = 0; i < infos.Length; i++)
			{
				Text.DrawText(infos[i], new Vector2((float)r.Center.X, r.Y + (float)i * 24f * scale * hdFactor + 70f * scale * hdFactor), new Color(1.0f, 0.8f, 0.8f, alpha), 0.55f * scale * hdFactor, 1, 460.0f * scale * hdFactor);
			}
			int iy;
			for (int xi = 0; xi < item.Length; xi++)
			{
				iy = 0;
				// Buttons sit at fractions (xi + 1) / (n + 1) of the panel width, so two items
				// land at one third and two thirds; iy is always 0, so both share one row 132
				// units below the panel top.
				Vector2 drawPos = new Vector2(r.X + (float)r.Width * ((1f + (float)xi) / ((float)item.Length + 1f)), r.Y + (float)iy * 24f * scale * hdFactor + 104f * scale * 1.0f * hdFactor + 28f * scale * hdFactor);
				// With sel 0 the label draws at half alpha, and with sel 1 at full alpha.
				Text.DrawText(item[xi].str[0], drawPos, new Color(1.0f, 1.0f, 1.0f, (float)(alpha * (0.5 + item[xi].sel * 0.5))), 0.55f * scale * hdFactor, 1);
				Rectangle bRect = new Rectangle((int)(drawPos.X - 70f * scale * hdFactor), (int)(drawPos.Y - 18f * scale * hdFactor), (int)(140f * scale * hdFactor), (int)(38f * scale * hdFactor));
				// Hovering a button's 140 by 38 box selects it, and a click sets the player's
				// queued-accept flag.
				if (MouseMgr.IsMouseInRect(p, bRect))
				{
					selected = xi;
					if (MouseMgr.isClick)
					{
						p.keyQueueAccept = true;
					}
				}
				if (item[xi].sel > 0f)
				{
					InterfaceRender.DrawRect(bRect, alpha * item[xi].sel * 0.85f, 1);
				}
			}
			base.SelectedDraw(p, alpha, scale, dRect);
		}
		public override void Select(Player p, int o)
		{
			switch (selected)
			{
				case ACCEPT:
					SetNewLanguage(p);
					p.menuMgr.DoLevelTrans(19);
					break;
				case CANCEL:
					p.menuMgr.DoLevelTrans(19);
					break;
				default:
					break;
			}
			base.Select(p, o);
		}
		public override void Cancel(Player p, int o)
		{
			p.menuMgr.DoLevelTrans(19);
			base.Cancel(p, o);
		}
		public void Init(int language)
		{
			this.language = language;
		}
		private void SetNewLanguage(Player p)
		{
			// Game1.language is assigned before the loot loop below, which picks each title by
			// Game1.language.
			ConfigMgr.language = language;
			ConfigMgr.Write();
			Game1.language = language;
			PlayerStats.Init();
			InvPicker.Init();
			HairCatalog.Init();
			BeardCatalog.Init();
			ClassCatalog.Init();
			SkinCatalog.Init();
			AreaCatalog.Init();
			EyeCatalog.Init();
			SuppliesCatalog.Init();
			gameservices.messages.RuneMessage.Init();
			p.challenge = new player.challenges.PlayerChallenges(p);
			p.dialog = new PlayerDialog(p);
			p.prompts = new PlayerPrompts(p);
			Text.ResetGlyphsLangSelect(language);
			for (int i = 0; i < LootEdit.loot.LootCatalog.category.Length; i++)
			{
				for (int j = 0; j < LootEdit.loot.LootCatalog.category[i].loot.Length; j++)
				{
					LootEdit.loot.LootCatalog.category[i].loot[j].titleStr = new StringBuilder(LootEdit.loot.LootCatalog.category[i].loot[j].title[Game1.language]);
				}
			}
			// Menus are re-initialised first; ResetMenuStrings then writes the new titles into
			// levels 19 and 30 of the menus as Init left them.
			p.menuMgr.Init(true);
			ResetMenuStrings(p, true);
		}
		private void ResetMenuStrings(Player p, bool language = false)
		{
			title = DialogEdit.LocStrings.GetLocString(224);
			infos = WordWrap.Wrap(p, "", 0, 3);
			// When items already exist they are relabeled in place, keeping the same objects;
			// otherwise the two buttons are created here.
			if (item != null && item.Length > 0)
			{
				ResetItemString(0, DialogEdit.LocStrings.GetLocStr(222));
				ResetItemString(1, DialogEdit.LocStrings.GetLocStr(99));
			}
			else
			{
				item = new MenuItem[]
				{
					new MenuItem(0, DialogEdit.LocStrings.GetLocStr(222)),
					new MenuItem(1, DialogEdit.LocStrings.GetLocStr(99)),
				};
			}
			// Only SetNewLanguage passes true, which relabels the five items of level 19 and the
			// title of level 30.
			if (language)
			{
				p.menuMgr.menuLevel[19].title = DialogEdit.LocStrings.GetLocString(229);
				p.menuMgr.menuLevel[19].ResetItemString(0, DialogEdit.LocStrings.GetLocStr(230));
				p.menuMgr.menuLevel[19].ResetItemString(1, DialogEdit.LocStrings.GetLocStr(225));
				p.menuMgr.menuLevel[19].ResetItemString(2, DialogEdit.LocStrings.GetLocStr(243));
				p.menuMgr.menuLevel[19].ResetItemString(3, DialogEdit.LocStrings.GetLocStr(325));
				p.menuMgr.menuLevel[19].ResetItemString(4, DialogEdit.LocStrings.GetLocStr(223));
				p.menuMgr.menuLevel[30].title = DialogEdit.LocStrings.GetLocString(325);
			}
		}
	}
}
