/*
 * Options menu level that routes each choice to a settings level. For video, audio, game and
 * language it calls Init on the level stored at menuLevel 20, 28, 32 or 30 before transitioning
 * there. Back and cancel go to level 17 when GameStateManager.gameState is 1, and to level 1
 * otherwise.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.audio;

namespace ProjectTower.menu.levels
{
	public class Options : MenuLevel
	{
		public const int VIDEO = 0;
		public const int AUDIO = 1;
		public const int GAME = 2;
		public const int LANGUAGE = 3;

		public const int BACK = 4;

		public Options()
		{
			title = DialogEdit.LocStrings.GetLocString(229);
			showTitle = true;
			item = new MenuItem[]{ new MenuItem(VIDEO, DialogEdit.LocStrings.GetLocStr(230)),
									new MenuItem(AUDIO, DialogEdit.LocStrings.GetLocStr(225)),
								new MenuItem(GAME, DialogEdit.LocStrings.GetLocStr(243)),
								new MenuItem(GAME, DialogEdit.LocStrings.GetLocStr(325)),
									new MenuItem(BACK, DialogEdit.LocStrings.GetLocStr(223))};
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			// selected holds the chosen position in the item array, which the switch compares
			// against the constants.
			switch (selected)
			{
				case VIDEO:
					((VideoOptions)p.menuMgr.menuLevel[20]).Init();
					p.menuMgr.DoLevelTrans(20);
					break;
				case LANGUAGE:
					((LanguageOptions)p.menuMgr.menuLevel[30]).Init();
					p.menuMgr.DoLevelTrans(30);
					break;
				case AUDIO:
					((AudioOptions)p.menuMgr.menuLevel[28]).Init();
					p.menuMgr.DoLevelTrans(28);
					break;
				case GAME:
					((GameOptions)p.menuMgr.menuLevel[32]).Init();
					p.menuMgr.DoLevelTrans(32);
					break;
				case BACK:
					// Uses the same destination rule as Cancel, so the back item and the cancel
					// input end in the same place.
					if (GameStateManager.gameState == 1)
					{
						p.menuMgr.DoLevelTrans(17);
					}
					else
					{
						p.menuMgr.DoLevelTrans(1);
					}
					break;
				default:
					break;
			}

			base.Select(p, o);
		}

		public override void Cancel(ProjectTower.player.Player p, int o)
		{
			if (GameStateManager.gameState == 1)
			{
				p.menuMgr.DoLevelTrans(17);
			}
			else
			{
				p.menuMgr.DoLevelTrans(1);
			}
			base.Cancel(p, o);
		}
	}
}
