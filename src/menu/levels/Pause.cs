/*
 * Pause menu level whose settings entries reuse the video, audio and game option levels at
 * menuLevel 20, 28 and 32, calling Init on each before transitioning to it. The two exit entries
 * only transition, to levels 18 and 42. No Cancel override is declared, so cancelling uses the
 * inherited MenuLevel behaviour.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.audio;

namespace ProjectTower.menu.levels
{
	public class Pause : MenuLevel
	{
		public const int VIDEO_SETTINGS = 0;
		public const int AUDIO_SETTINGS = 1;
		public const int GAME_SETTINGS = 2;
		public const int EXIT_MAIN_MENU = 3;
		public const int EXIT_TO_DESKTOP = 4;
		
		public Pause()
		{
			title = DialogEdit.LocStrings.GetLocString(151);
			item = new MenuItem[]{ new MenuItem(VIDEO_SETTINGS, DialogEdit.LocStrings.GetLocStr(230)),
									new MenuItem(AUDIO_SETTINGS, DialogEdit.LocStrings.GetLocStr(225)),
									new MenuItem(GAME_SETTINGS, DialogEdit.LocStrings.GetLocStr(243)),
									new MenuItem(EXIT_MAIN_MENU, DialogEdit.LocStrings.GetLocStr(1124)),
									new MenuItem(EXIT_TO_DESKTOP, DialogEdit.LocStrings.GetLocStr(240)),
									};
			showTitle = true;
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			// The constants equal the items' positions in the item array, which is what selected
			// indexes.
			switch (selected)
			{
				case VIDEO_SETTINGS:
					((VideoOptions)p.menuMgr.menuLevel[20]).Init();
					p.menuMgr.DoLevelTrans(20);
					break;
				case AUDIO_SETTINGS:
					((AudioOptions)p.menuMgr.menuLevel[28]).Init();
					p.menuMgr.DoLevelTrans(28);
					break;
				case GAME_SETTINGS:
					((GameOptions)p.menuMgr.menuLevel[32]).Init();
					p.menuMgr.DoLevelTrans(32);
					break;
				case EXIT_MAIN_MENU:
					// Neither exit entry ends the game itself here; each only moves to another
					// menu level.
					p.menuMgr.DoLevelTrans(18);
					break;
				case EXIT_TO_DESKTOP:
					p.menuMgr.DoLevelTrans(42);
					break;
			}
			base.Select(p, o);
		}
	}
}
