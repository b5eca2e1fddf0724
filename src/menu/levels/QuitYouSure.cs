using ProjectTower.gamestate;
using ProjectTower.player;
using System.Linq;
using System.Text;

namespace ProjectTower.menu.levels
{
    #region Quit You Sure Menu

    /// <summary>
    /// The quit confirmation shows its title and yes/no items, and every path returns to level 1.
    /// Yes also sets GameStateManager.quitFrame to 1 in the same step.
    /// </summary>
    public class QuitYouSure : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public QuitYouSure()
        {

            title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(236));
            showTitle = true;
            item = new MenuItem[] {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };

        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case 0:
                    p.menuMgr.DoLevelTrans(1);
                    GameStateManager.quitFrame = 1;
                    break;
                case 1:
                    p.menuMgr.DoLevelTrans(1);
                    break;
            }

            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(1);
            base.Cancel(p, o);
        }
    }
    #endregion
}
