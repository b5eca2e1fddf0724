/*
 * Confirmation menu level: choosing yes saves the selecting player's character, saves the other
 * player's character too when a coop index is set, and then sets GameStateManager.quitGameFrame to
 * 1. Choosing no, or cancelling, transitions to menu level 17.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.audio;

namespace ProjectTower.menu.levels
{
	public class EndGameYouSure : MenuLevel
	{
		public const int YES = 0;
		public const int NO = 1;
		public EndGameYouSure(ProjectTower.player.Player p)
		{
			title = new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(1100));
			showTitle = true;
			item = new MenuItem[]{ new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
									new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209)) };
			infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(237), 30, 3);
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			switch (selected)
			{
				case YES:
					// The inventory is switched off before either save is written.
					p.playerInv.active = false;
					ProjectTower.character.Character c = ProjectTower.character.CharMgr.GetPlayerCharacter(p);
					if (c != null)
					{
						p.WriteCharSave(c);
					}
					if (GameStateManager.coopPlayerIdx > -1)
					{
						// Picks the partner player: if the selecting player is the coop player,
						// the main player's character is saved, otherwise the coop player's; e.g.
						// with main 0, coop 1 and p.ID 1, player[0] is saved.
						ProjectTower.player.Player p2 = ProjectTower.player.PlayerMgr.player[(GameStateManager.coopPlayerIdx == p.ID) ? GameStateManager.mainPlayerIdx : GameStateManager.coopPlayerIdx];
						c = ProjectTower.character.CharMgr.GetPlayerCharacter(p2);
						p2.WriteCharSave(c);
					}
					ProjectTower.gamestate.GameStateManager.quitGameFrame = 1;
					break;
				case NO:
					p.menuMgr.DoLevelTrans(17);
					break;
			}
			// The base Select runs after every branch, including no.
			base.Select(p, o);
		}

		public override void Cancel(ProjectTower.player.Player p, int o)
		{
			p.menuMgr.DoLevelTrans(17);
			base.Cancel(p, o);
		}
	}
}
