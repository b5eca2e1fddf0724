/*
 * The main menu screen offers five entries, and Select acts on the selected entry, mostly by
 * asking the player's menu manager to move to another numbered menu level. Starting a new game
 * first claims a free character save slot. If one is found, the character name is pre-filled from
 * the Steam name, with any leading bracketed prefix removed, and a modal dialog is shown instead
 * when no slot is free. Loading first rebuilds the character list level and then moves to it.
 * Cancel always returns to level 0.
 */
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.menu.levels.createCharacter;
using ProjectTower.player;
using ProjectTower.steam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectTower.menu.levels
{
    #region Main Menu

    public class Main : MenuLevel
    {
        /// <summary>
        /// These idx values equal each item's position in the array built below, so the literal
        /// cases 0 to 4 in Select, which switch on the selected position, match them.
        /// </summary>
        public const int NEW_GAME = 0;
        public const int LOAD_GAME = 1;
        public const int OPTIONS = 2;
        public const int NOTES = 3;
        public const int EXIT = 4;

        public Main()
        {

            item = new MenuItem[] {
                new MenuItem(NEW_GAME, DialogEdit.LocStrings.GetLocStr(238)),
                new MenuItem(LOAD_GAME, DialogEdit.LocStrings.GetLocStr(239)),
                new MenuItem(OPTIONS, DialogEdit.LocStrings.GetLocStr(229)),
                new MenuItem(NOTES, DialogEdit.LocStrings.GetLocStr(228)),
                new MenuItem(EXIT, DialogEdit.LocStrings.GetLocStr(240))
            };
        }

        public override void Select(Player p, int o)
        {
            bool visibleExitMainMenu = true;
            switch (selected)
            {
                case 0:

                    if (visibleExitMainMenu)
                    {

                        GameStateManager.demoMode = false;
                        // A free slot is any index above -1, and -1 sends control to the "no slot"
                        // dialog below.
                        p.dataIdx = Game1.charSaveList.GetFreeSlot();
                        if (p.dataIdx > -1)
                        {

                            //pre-create char name from steam name if available
                            if (SteamServiceMgr.name != null)
                            {

                                // Level 3 must be a CreateCharacter, because the cast throws for
                                // any other type.
                                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                                cc.name = SteamServiceMgr.name;

                                // Only the text after the last ']' is kept, so "[ABC] Name" gives
                                // LastIndexOf 4, Remove(0, 5) leaves " Name" with its leading
                                // space, and "[a]b]c" leaves "c".
                                if (cc.name.StartsWith("[") && cc.name.Contains(']'))
                                {
                                    try
                                    {
                                        int i = cc.name.LastIndexOf(']');
                                        cc.name = cc.name.Remove(0, i + 1);
                                    }
                                    catch
                                    {
                                    }

                                }

                                // The level's nameStr and NameCharacter.NameBuffer each get their
                                // own StringBuilder built from the trimmed name, so an edit to one
                                // buffer does not change the other.
                                cc.nameStr = new StringBuilder(cc.name);

                                NameCharacter.NameBuffer = new StringBuilder(cc.name);

                            }
                            // Selection is reset after the transition is requested, so the target
                            // level opens on its first item.
                            p.menuMgr.DoLevelTrans(16);
                            p.menuMgr.menuLevel[16].selected = 0;
                        }
                        else
                        {
                            // The dialog is raised for this player's ID only, and no level
                            // transition happens.
                            HUD.AddModalDialog(p.ID, DialogEdit.LocStrings.GetLocStr(444), DialogEdit.LocStrings.GetLocStr(445));
                        }
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }

                    break;
                case 1:

                    if (visibleExitMainMenu)
                    {

                        GameStateManager.demoMode = false;
                        ((CharListLevel)p.menuMgr.menuLevel[15]).Init();
                        p.menuMgr.DoLevelTrans(15);
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }

                    break;
                case 2:

                    if (visibleExitMainMenu)
                    {

                        p.menuMgr.DoLevelTrans(19);
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }

                    break;
                case 3:

                    if (visibleExitMainMenu)
                    {

                        p.menuMgr.DoLevelTrans(23);
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }

                    break;
                case 4:

                    if (visibleExitMainMenu)
                    {

                        p.menuMgr.DoLevelTrans(2);
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }

                    break;
            }

            // MenuLevel.Select has an empty body, so this call only matters for a base class that
            // overrides it.
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // Backing out of this menu always goes to level 0, whatever entry is selected.
            p.menuMgr.DoLevelTrans(0);
            base.Cancel(p, o);
        }
    }
    #endregion
}
