/*
 * The press-start screen has one item. Accepting it makes this player the only active player and
 * the main player, clears co-op and PvP, loads the save list for that player and moves to level 1.
 * Steam workshop discovery starts once, and level 1 opens on its second entry when saves exist.
 */
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;
using ProjectTower.steam.ugc;
using System.Linq;

namespace ProjectTower.menu.levels
{
    #region Press Start Menu

    public class PressStart : MenuLevel
    {
        public PressStart()
        {

            item = new MenuItem[] { 
                new MenuItem(0, DialogEdit.LocStrings.GetLocStr(317))
            };

            heavyConfirm = true;
        }

        public override void Select(Player p, int o)
        {

            p.menuMgr.DoLevelTrans(1);

            // Every player is deactivated first, so only the one who pressed is reactivated, with
            // its own gamepad index.
            for (int i = 0; i < PlayerMgr.player.Length; ++i)
            {
                PlayerMgr.player[i].Deactivate();
            }
            p.Activate(p.gamepadIdx);

            GameStateManager.mainPlayerIdx = p.ID;
            GameStateManager.coopPlayerIdx = -1;
            GameStateManager.pvpMode = false;

            Game1.charSaveList.Init(PlayerMgr.GetMainPlayer());

            // The state switches to reading before discovery starts, so later presses do not start
            // it again.
            if (UGCManager.state == UGCManager.STATE_UNINITIALIZED)
            {
                UGCManager.state = UGCManager.STATE_READING;

                steam.SteamServiceMgr.DiscoverUGC();
            }

            if (Game1.charSaveList.HasSaves())
            {

                p.menuMgr.menuLevel[1].selected = 1;

            }

            base.Select(p, o);
        }

    }
    #endregion
}
