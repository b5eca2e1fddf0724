/*
 * Builds a player's top-level dialog menu. It picks one of four item layouts from the sanctuary
 * the player's character is standing in and the player's creed level for that sanctuary's creed,
 * then routes each choice to a sub-level. The constructor sets a two-entry default. Init resets
 * the two layout flags and may replace the items, so it has to run before the menu opens. Select
 * reads those flags to decide which constant set the selected value belongs to, because the three
 * sets reuse the values 0 to 3 for different actions. Every choice that opens a sub-level first
 * calls that level's Init and then transitions to it through the player's menu manager.
 */
using System.Linq;
using DialogEdit;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;

namespace ProjectTower.player.dialog.levels
{
    public class IconMain : DialogMenuLevel
    {
        /// <summary>
        /// IDs for the standard layout. They are also read whenever both layout flags are false,
        /// which includes the two-entry default holding only LEVEL_UP and DONE.
        /// </summary>
        public const int LEVEL_UP = 0;
        public const int SKILL_TREE = 1;
        public const int STATUE_STUFF = 2;
        public const int DONE = 3;

        /// <summary>
        /// IDs for the four-entry layout used when the creed level is 0. TAKE_OATH is listed first,
        /// so it takes the value 0 that means level-up in the other sets.
        /// </summary>
        public const int LONG_TAKE_OATH = 0;
        public const int LONG_LEVEL_UP = 1;
        public const int LONG_SKILL_TREE = 2;
        public const int LONG_DONE = 3;

        /// <summary>
        /// IDs for the three-entry layout used when the creed level is -1. This layout has neither
        /// an oath entry nor a statue entry.
        /// </summary>
        public const int APOS_LEVEL_UP = 0;
        public const int APOS_SKILL_TREE = 1;
        public const int APOS_DONE = 2;

        /// <summary>
        /// Layout flags written by Init. At most one is set, and Select tests aposMenu before
        /// longMenu.
        /// </summary>
        bool longMenu;
        bool aposMenu;

        public IconMain()
        {
            item = new DialogMenuItem[] { new DialogMenuItem(LEVEL_UP, LocStrings.GetLocStr(308)), new DialogMenuItem(DONE, LocStrings.GetLocStr(309)) };
            title = new System.Text.StringBuilder();
        }

        /// <summary>
        /// Item replacement happens only when a character exists and stands inside a sanctuary.
        /// Otherwise the flags are cleared but the item array is left as it was.
        /// </summary>
        public void Init(Player p)
        {
            longMenu = false;
            aposMenu = false;
            p.dialog.dialogCatIdx = -1;

            Character c = CharMgr.GetPlayerCharacter(p);
            if (c != null)
            {
                // A result of -1 or lower is treated as no sanctuary. Anything else indexes
                // sanctuaries.
                int sanc = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                if (sanc > -1)
                {
                    ProjectTower.sanctuary.Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanc];
                    // creedLevel is indexed by the sanctuary's creed. A value of -1 gives the
                    // three-entry layout, 0 gives the layout with the oath, and any other value
                    // gives the standard layout with the statue entry.
                    if (p.creedLevel[s.creed] == -1)
                    {
                        aposMenu = true;
                        item = new DialogMenuItem[] { new DialogMenuItem(APOS_LEVEL_UP, LocStrings.GetLocStr(308)), new DialogMenuItem(APOS_SKILL_TREE, LocStrings.GetLocStr(310)), new DialogMenuItem(APOS_DONE, LocStrings.GetLocStr(309)) };
                    }
                    else if (p.creedLevel[s.creed] == 0)
                    {
                        longMenu = true;
                        item = new DialogMenuItem[] { new DialogMenuItem(LONG_TAKE_OATH, LocStrings.GetLocStr(311)), new DialogMenuItem(LONG_LEVEL_UP, LocStrings.GetLocStr(308)), new DialogMenuItem(LONG_SKILL_TREE, LocStrings.GetLocStr(310)), new DialogMenuItem(LONG_DONE, LocStrings.GetLocStr(309)) };
                    }
                    else
                    {
                        item = new DialogMenuItem[] { new DialogMenuItem(LEVEL_UP, LocStrings.GetLocStr(308)), new DialogMenuItem(SKILL_TREE, LocStrings.GetLocStr(310)), new DialogMenuItem(STATUE_STUFF, LocStrings.GetLocStr(312)), new DialogMenuItem(DONE, LocStrings.GetLocStr(309)) };
                    }
                }
            }
        }

        /// <summary>
        /// Reads selected against the ID set of the layout Init chose. For example, 0 means
        /// level-up in the standard and three-entry sets but take-oath in the long set. base.Select
        /// runs afterwards in every case.
        /// </summary>
        public override void Select(Player p)
        {
            Character c = CharMgr.GetPlayerCharacter(p);

            if (aposMenu)
            {
                switch (selected)
                {
                    case APOS_LEVEL_UP:
                        DoLevelUp(p);
                        break;
                    case APOS_SKILL_TREE:
                        DoSkillTree(p);
                        break;
                    case APOS_DONE:
                        p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
                        break;
                }
            }
            else if (longMenu)
            {
                switch (selected)
                {
                    case LONG_LEVEL_UP:
                        DoLevelUp(p);
                        break;
                    case LONG_SKILL_TREE:
                        DoSkillTree(p);
                        break;
                    case LONG_DONE:
                        p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
                        break;
                    case LONG_TAKE_OATH:
                        // Derives the sanctuary again from the character's current position
                        // instead of keeping it from Init. The confirmation opens only while the
                        // creed level is still 0 or below.
                        if (c != null)
                        {
                            int sanc = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                            if (sanc > -1)
                            {
                                ProjectTower.sanctuary.Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanc];
                                if (p.creedLevel[s.creed] <= 0)
                                {
                                    ((JoinCreedYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_JOIN_CREED_YOU_SURE]).Init(p);
                                    p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_JOIN_CREED_YOU_SURE);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (selected)
                {
                    case LEVEL_UP:
                        DoLevelUp(p);
                        break;
                    case SKILL_TREE:
                        DoSkillTree(p);
                        break;
                    case DONE:
                        p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
                        break;
                    case STATUE_STUFF:
                        // The player whose ID equals the game state's co-op index gets a modal
                        // dialog instead of the statue sub-level.
                        if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx == p.ID)
                        {
                            ProjectTower.hud.HUD.AddModalDialog(p.ID, LocStrings.GetLocStr(460), LocStrings.GetLocStr(1028));
                        }
                        else
                        {
                            DoStatueStuff(c, p);
                        }
                        break;
                }
            }

            base.Select(p);
        }

        /// <summary>
        /// Opens the icon-offer level in standing mode. It does nothing unless the character is
        /// inside a sanctuary, and the menu then stays where it is.
        /// </summary>
        private void DoStatueStuff(Character c, Player p)
        {
            if (c != null)
            {
                int sanc = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                if (sanc > -1)
                {
                    ProjectTower.sanctuary.Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanc];

                    ((IconOffer)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ICON_OFFER]).Init(IconOffer.TYPE_STANDING, p);
                    p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_OFFER);
                }
            }
        }

        private void DoFastTravel(Player p)
        {
            ((FastTravel)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_FAST_TRAVEL]).Init(p, false);
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_FAST_TRAVEL);
        }

        /// <summary>
        /// At LevelMgr.MAX_LEVEL or above, a modal dialog is shown instead of the confirmation
        /// level.
        /// </summary>
        private void DoLevelUp(Player p)
        {
            if (p.stats.level < LevelMgr.MAX_LEVEL)
            {
                int currSalt = p.salt;
                int neededSalt = LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + 1);

                ((LevelUpYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_UP_YOU_SURE]).Init(p);
                p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_UP_YOU_SURE);
            }
            else
            {
                ProjectTower.hud.HUD.AddModalDialog(p.ID, LocStrings.GetLocStr(446), LocStrings.GetLocStr(447));
            }
        }

        private void DoSkillTree(Player p)
        {
            ((MenuSkillTree)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_SKILL_TREE]).Init(p);
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_SKILL_TREE);
        }

        /// <summary>
        /// Cancelling closes the whole dialog through the done transition rather than stepping back
        /// one level.
        /// </summary>
        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);

            base.Cancel(p);
        }
    }
}
