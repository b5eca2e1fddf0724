/*
 * Lists the game options as cycling menu items bound to ConfigMgr fields: controls, vibration,
 * screen shake, blood, helmet, HUD size and HUD visibility. Init copies the stored values into
 * each item's selX, and SelectedUpdate copies them back every frame so a change applies at once.
 * Leaving through the back item or cancel writes the config and returns to menu level 17 or 19,
 * depending on game state.
 */
using Microsoft.Xna.Framework;
using DialogEdit;

namespace ProjectTower.menu.levels
{
	public class GameOptions : MenuLevel
	{
		public GameOptions()
		{
			this.title = LocStrings.GetLocString(243);
			this.showTitle = true;
			this.item = new MenuItem[]
			{
				new MenuItem(0, LocStrings.GetLocStr(458)),
				new MenuItem(1, new string[]
				{
					LocStrings.GetLocStr(1055),
					LocStrings.GetLocStr(1054)
				}),
				new MenuItem(2, new string[]
				{
					LocStrings.GetLocStr(1118) + " 100%",
					LocStrings.GetLocStr(1118) + " 50%",
					LocStrings.GetLocStr(1118) + " 0%"
				}),
				new MenuItem(3, new string[]
				{
					LocStrings.GetLocStr(1115),
					LocStrings.GetLocStr(1116)
				}),
				new MenuItem(4, new string[]
				{
					LocStrings.GetLocStr(1133) + LocStrings.GetLocStr(209),
					LocStrings.GetLocStr(1133) + LocStrings.GetLocStr(208)
				}),
				new MenuItem(5, new string[]
				{
					LocStrings.GetLocStr(1067) + " 100%",
					LocStrings.GetLocStr(1067) + " 110%",
					LocStrings.GetLocStr(1067) + " 120%",
					LocStrings.GetLocStr(1067) + " 130%",
					LocStrings.GetLocStr(1067) + " 140%",
					LocStrings.GetLocStr(1067) + " 150%"
				}),
				new MenuItem(6, new string[]
				{
					LocStrings.GetLocStr(1068) + " " + LocStrings.GetLocStr(1069),
					LocStrings.GetLocStr(1068) + " " + LocStrings.GetLocStr(1070),
					LocStrings.GetLocStr(1068) + " " + LocStrings.GetLocStr(1071),
					LocStrings.GetLocStr(1068) + " " + LocStrings.GetLocStr(1072)
				}),
				new MenuItem(7, LocStrings.GetLocStr(223))
			};
		}

		public void Init()
		{
			// selX picks an entry from the item's string list, so a stored value must be within
			// that item's count, for example 0 to 5 for the six HUD size steps.
			this.item[1].selX = config.ConfigMgr.vibration;
			this.item[2].selX = config.ConfigMgr.screenshake;
			this.item[3].selX = config.ConfigMgr.bloodGore;
			this.item[4].selX = config.ConfigMgr.hideHelmet;
			this.item[5].selX = config.ConfigMgr.hudSize;
			this.item[6].selX = config.ConfigMgr.hudVis;
		}

		public override void SelectedUpdate(player.Player p)
		{
			// Writing back every frame keeps ConfigMgr in step with the menu while it is open; the
			// values are only saved with Write when the menu is left.
			config.ConfigMgr.vibration = this.item[1].selX;
			config.ConfigMgr.screenshake = this.item[2].selX;
			config.ConfigMgr.bloodGore = this.item[3].selX;
			config.ConfigMgr.hideHelmet = this.item[4].selX;
			config.ConfigMgr.hudSize = this.item[5].selX;
			config.ConfigMgr.hudVis = this.item[6].selX;
			base.SelectedUpdate(p);
		}

		public override void Select(player.Player p, int o)
		{
			switch (this.selected)
			{
			// Item 0 resets the key controls level with Init and then opens it as menu level 37.
			case 0:
				((menu.levels.options.KeyControls)p.menuMgr.menuLevel[37]).Init();
				p.menuMgr.DoLevelTrans(37);
				break;
			case 7:
				config.ConfigMgr.Write();

				// Game state 1 returns to menu level 17 and any other state to 19; Cancel follows
				// the same route.
				if (gamestate.GameStateManager.gameState == 1)
				{
					p.menuMgr.DoLevelTrans(17);
				}
				else
				{
					p.menuMgr.DoLevelTrans(19);
				}

				break;
			}
			base.Select(p, o);
		}

		public override void Cancel(player.Player p, int o)
		{
			config.ConfigMgr.Write();

			if (gamestate.GameStateManager.gameState == 1)
			{
				p.menuMgr.DoLevelTrans(17);
			}
			else
			{
				p.menuMgr.DoLevelTrans(19);
			}

			base.Cancel(p, o);
		}

		/// <summary>
		/// Item indices, matching the IDs given in the constructor and the fields synced in Init
		/// and SelectedUpdate.
		/// </summary>
		public const int CONTROLS = 0;
		public const int VIBRATION = 1;
		public const int SCREENSHAKE = 2;
		public const int BLOOD = 3;
		public const int HELMET = 4;
		public const int HUD_SIZE = 5;
		public const int HUD_VIS = 6;
		public const int BACK = 7;
	}
}
