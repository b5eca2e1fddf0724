/*
 * Maps integer achievement IDs to the string names sent to steam.SteamServiceMgr, and wraps
 * checking, awarding and resetting them. Each ACHIEVEMENT_ constant is an index into
 * achievementName, so ACHIEVEMENT_DOMINION = 36 selects "DOMINION". Awarding by ID alone goes
 * through the single-argument overload, which awards for the coop player when one is present and
 * then for the main player. Each award is one Steam call by name, and exceptions raised while
 * awarding are caught and discarded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;

namespace ProjectTower.settings
{
    public class Achievements
    {
        /// <summary>
        /// Order matters: each entry's position is the value of its ACHIEVEMENT_ constant below, so
        /// inserting or reordering a name shifts every later ID.
        /// </summary>
        public static readonly string[] achievementName = new string[]
        {
            "SODDEN_KNIGHT",
            "QUEEN_OF_SMILES",
            "KRAEKAN_CYCLOPS",
            "MAD_ALCHEMIST",
            "FALSE_JESTER",
            "KRAEKAN_WYRM",
            "TREE_OF_MEN",
            "DISEMBOWELED_HUSK",
            "THAT_STENCH_MOST_FOUL",
            "UNTOUCHED_INQUISITOR",
            "THIRD_LAMB",
            "DRIED_KING",
            "BLOODLESS_PRINCE",
            "THE_COVETED",
            "SLIMJAW_THE_CRUEL",
            "WITCH_OF_THE_LAKE",
            "ARCHITECT",
            "KRAEKAN_DRAGON",
            "THE_NAMELESS_GOD",
            
            "SANCTUARY",
            "SALVATION",
            "UNSPEAKABLE_DEEP",
            "DESPONDENT",
            "MASTERLESS",
            "CHOPPY",
            "ONE_BRAND",
            "ALL_BRANDS",
            
            "CREED_THREE",
            "CREED_CLERIC",
            "CREED_IRON",
            "CREED_WOODS",
            "CREED_FIRE_SKY",
            "CREED_FOOL",
            "CREED_DARK",
            
            "DEVOTION_MAX",
            "MAXED_WEAPON",
            "DOMINION"
        };

        /// <summary>
        /// IDs 0 to 18 match the first block of names in achievementName.
        /// </summary>
        public const int ACHIEVEMENT_SODDEN_KNIGHT = 0;
        public const int ACHIEVEMENT_QUEEN_OF_SMILES = 1;
        public const int ACHIEVEMENT_KRAEKAN_CYCLOPS = 2;
        public const int ACHIEVEMENT_MAD_ALCHEMIST = 3;
        public const int ACHIEVEMENT_FALSE_JESTER = 4;
        public const int ACHIEVEMENT_KRAEKAN_WYRM = 5;
        public const int ACHIEVEMENT_TREE_OF_MEN = 6;
        public const int ACHIEVEMENT_DISEMBOWELED_HUSK = 7;
        public const int ACHIEVEMENT_THAT_STENCH_MOST_FOUL = 8;
        public const int ACHIEVEMENT_UNTOUCHED_INQUISITOR = 9;
        public const int ACHIEVEMENT_THIRD_LAMB = 10;
        public const int ACHIEVEMENT_DRIED_KING = 11;
        public const int ACHIEVEMENT_BLOODLESS_PRINCE = 12;
        public const int ACHIEVEMENT_THE_COVETED = 13;
        public const int ACHIEVEMENT_SLIMJAW_THE_CRUEL = 14;
        public const int ACHIEVEMENT_WITCH_OF_THE_LAKE = 15;
        public const int ACHIEVEMENT_ARCHITECT = 16;
        public const int ACHIEVEMENT_KRAEKAN_DRAGON = 17;
        public const int ACHIEVEMENT_THE_NAMELESS_GOD = 18;

        /// <summary>
        /// IDs carry on from 19 without a gap; the blank lines between groups in the array do not
        /// affect the numbering.
        /// </summary>
        public const int ACHIEVEMENT_SANCTUARY = 19;
        public const int ACHIEVEMENT_SALVATION = 20;
        public const int ACHIEVEMENT_UNSPEAKABLE_DEEP = 21;
        public const int ACHIEVEMENT_DESPONDENT = 22;
        public const int ACHIEVEMENT_MASTERLESS = 23;
        public const int ACHIEVEMENT_CHOPPY = 24;
        public const int ACHIEVEMENT_ONE_BRAND = 25;
        public const int ACHIEVEMENT_ALL_BRANDS = 26;
        public const int ACHIEVEMENT_CREED_THREE = 27;
        public const int ACHIEVEMENT_CREED_CLERIC = 28;
        public const int ACHIEVEMENT_CREED_IRON = 29;
        public const int ACHIEVEMENT_CREED_WOODS = 30;
        public const int ACHIEVEMENT_CREED_FIRE_SKY = 31;
        public const int ACHIEVEMENT_CREED_FOOL = 32;
        public const int ACHIEVEMENT_CREED_DARK = 33;
        public const int ACHIEVEMENT_DEVOTION_MAX = 34;
        public const int ACHIEVEMENT_MAXED_WEAPON = 35;
        public const int ACHIEVEMENT_DOMINION = 36;

        /// <summary>
        /// Must equal achievementName.Length. CheckAchievements sizes its loop from this constant
        /// but indexes achievementName, so the two have to agree.
        /// </summary>
        public const int TOTAL_ACHIEVEMENTS = 37;

        /// <summary>
        /// Asks Steam about each name in ID order and writes one "NAME: True" or "NAME: False" line
        /// per achievement to the game console. The results array is local and is not returned.
        /// </summary>
        public static void CheckAchievements()
        {
            bool[] has = new bool[TOTAL_ACHIEVEMENTS];

            for (int i = 0; i < has.Length; i++)
            {
                has[i] = steam.SteamServiceMgr.GetHasAchievement(achievementName[i]);
                gamestate.GameConsole.WriteLine(achievementName[i] + ": " + has[i]);
            }
        }

        /// <summary>
        /// When coopPlayerIdx is above -1, the award is requested twice, first for the coop player
        /// and then for the main player; otherwise it is requested once.
        /// </summary>
        public static void AwardAchievement(int ID)
        {
            if (gamestate.GameStateManager.coopPlayerIdx > -1)
            {
                AwardAchievement(ID, player.PlayerMgr.GetCoopPlayer());
            }
            AwardAchievement(ID, player.PlayerMgr.GetMainPlayer());
        }

        /// <summary>
        /// Looks up the name by ID and asks Steam to award it. An ID outside 0 to 36 throws inside
        /// the try and is ignored, as is any Steam error. The player argument does not change the
        /// call.
        /// </summary>
        public static void AwardAchievement(int ID, player.Player p)
        {
            try
            {
                steam.SteamServiceMgr.AwardAchievement(achievementName[ID]);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes straight through to Steam to clear the achievement state.
        /// </summary>
        internal static void ResetAchievements()
        {
            steam.SteamServiceMgr.ResetAchievements();
        }
    }
}
