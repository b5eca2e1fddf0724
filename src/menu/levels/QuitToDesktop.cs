/*
 * Asks for confirmation before quitting to the desktop. Choosing yes starts the transition to menu
 * level 1, saves this player's character and, in co-op, the partner's, then sets quitFrame.
 * Choosing no or cancelling returns to menu level 17.
 */
using System.Text;
using ProjectTower.hud;
using ProjectTower.map;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.menu.levels
{
    public class QuitToDesktop : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;
        public static bool needsSaved;

        public QuitToDesktop(player.Player p)
        {
            title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(236));
            showTitle = true;
            item = new MenuItem[]
            {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };
            // The info text joins two localized strings with a blank line between them before
            // wrapping.
            infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(237) + "\r\n\r\n" + DialogEdit.LocStrings.GetLocStr(1123), 30, 3);
        }

        public override void Select(player.Player p, int o)
        {
            switch (selected)
            {
                case YES:
                    p.menuMgr.DoLevelTrans(1);
                    p.playerInv.active = false;
                    // A player without a character has nothing to save, so the save is skipped.
                    character.Character ch = character.CharMgr.GetPlayerCharacter(p);
                    if (ch != null)
                    {
                        p.WriteCharSave(ch);
                    }

                    if (gamestate.GameStateManager.coopPlayerIdx > -1)
                    {
                        // The partner is the main player when this player is the co-op one, and
                        // the co-op player otherwise.
                        player.Player p2 = player.PlayerMgr.player[gamestate.GameStateManager.coopPlayerIdx == p.ID ? gamestate.GameStateManager.mainPlayerIdx : gamestate.GameStateManager.coopPlayerIdx];
                        character.Character ch2 = character.CharMgr.GetPlayerCharacter(p2);
                        p2.WriteCharSave(ch2);
                    }

                    // quitFrame is set last, after both saves have been written.
                    gamestate.GameStateManager.quitFrame = 1;
                    break;
                case NO:
                    p.menuMgr.DoLevelTrans(17);
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(player.Player p, int o)
        {
            p.menuMgr.DoLevelTrans(17);
            base.Cancel(p, o);
        }
    }
}
