/*
 * Translates per-boss win and loss counts between a flat integer array and the game's boss arenas
 * and player kill records. The constants lay the array out in pairs: a boss's win count sits at an
 * even index and its loss count at the next index, giving 46 slots. SetBossFlagsFromPlayer fills
 * the array from one player's beast records. ProcessBossFlags adds a received array into the arena
 * counters, keyed by each arena's segment flag string, and ResetBossFlags zeroes those counters.
 * NewGameManager calls SetBossFlagsFromPlayer while holding a lock on the shared flags buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.map.triggers;
using ProjectTower.player;
using ProjectTower.gamestate;
using ProjectTower.steam;

namespace ProjectTower.gameservices
{
    public class GlobalFlagsMgr
    {
        // Flags for boss fights from other players
        public const int FLAGS_SODDEN_KNIGHT_WIN = 0;
        /// <summary>
        /// Each LOSS constant is its WIN constant plus one, and both methods below read the loss
        /// slot as idx + 1, so every boss pair must keep that layout.
        /// </summary>
        public const int FLAGS_SODDEN_KNIGHT_LOSS = 1;
        public const int FLAGS_QUEEN_OF_SMILES_WIN = 2;
        public const int FLAGS_QUEEN_OF_SMILES_LOSS = 3;
        public const int FLAGS_KRAEKAN_CYCLOPS_WIN = 4;
        public const int FLAGS_KRAEKAN_CYCLOPS_LOSS = 5;
        public const int FLAGS_MAD_ALCHEMIST_WIN = 6;
        public const int FLAGS_MAD_ALCHEMIST_LOSS = 7;
        public const int FLAGS_FALSE_JESTER_WIN = 8;
        public const int FLAGS_FALSE_JESTER_LOSS = 9;
        public const int FLAGS_KRAEKAN_WYRM_WIN = 10;
        public const int FLAGS_KRAEKAN_WYRM_LOSS = 11;
        public const int FLAGS_TREE_OF_MEN_WIN = 12;
        public const int FLAGS_TREE_OF_MEN_LOSS = 13;
        public const int FLAGS_DISEMBOWELED_HUSK_WIN = 14;
        public const int FLAGS_DISEMBOWELED_HUSK_LOSS = 15;
        public const int FLAGS_THAT_STENCH_MOST_FOUL_WIN = 16;
        public const int FLAGS_THAT_STENCH_MOST_FOUL_LOSS = 17;
        public const int FLAGS_UNTOUCHED_INQUISITOR_WIN = 18;
        public const int FLAGS_UNTOUCHED_INQUISITOR_LOSS = 19;
        public const int FLAGS_THIRD_LAMB_WIN = 20;
        public const int FLAGS_THIRD_LAMB_LOSS = 21;
        public const int FLAGS_DRIED_KING_WIN = 22;
        public const int FLAGS_DRIED_KING_LOSS = 23;
        public const int FLAGS_BLOODLESS_PRINCE_WIN = 24;
        public const int FLAGS_BLOODLESS_PRINCE_LOSS = 25;
        public const int FLAGS_THE_COVETED_WIN = 26;
        public const int FLAGS_THE_COVETED_LOSS = 27;
        public const int FLAGS_SLIMJAW_THE_CRUEL_WIN = 28;
        public const int FLAGS_SLIMJAW_THE_CRUEL_LOSS = 29;
        public const int FLAGS_WITCH_OF_THE_LAKE_WIN = 30;
        public const int FLAGS_WITCH_OF_THE_LAKE_LOSS = 31;
        public const int FLAGS_ARCHITECT_WIN = 32;
        public const int FLAGS_ARCHITECT_LOSS = 33;
        public const int FLAGS_KRAEKAN_DRAGON_WIN = 34;
        public const int FLAGS_KRAEKAN_DRAGON_LOSS = 35;
        public const int FLAGS_THE_NAMELESS_GOD_WIN = 36;
        public const int FLAGS_THE_NAMELESS_GOD_LOSS = 37;
        public const int FLAGS_FORGOTTEN_GODS_WIN = 38;
        public const int FLAGS_FORGOTTEN_GODS_LOSS = 39;
        public const int FLAGS_MURDIELLA_MAL_WIN = 40;
        public const int FLAGS_MURDIELLA_MAL_LOSS = 41;
        public const int FLAGS_UNSPEAKABLE_DEEP_WIN = 42;
        public const int FLAGS_UNSPEAKABLE_DEEP_LOSS = 43;
        public const int FLAGS_RONIN_CRAN_WIN = 44;
        public const int FLAGS_RONIN_CRAN_LOSS = 45;
        /// <summary>
        /// Covers indices 0 to 45. SetBossFlagsFromPlayer clears exactly this many entries, so any
        /// buffer passed to it must be at least this long.
        /// </summary>
        public const int TOTAL_BOSS_FLAGS = 46;

        #region Apply / update global flags result
        /// <summary>
        /// Adds received win and loss counts into each arena whose segStrFlag maps to a boss slot.
        /// It uses += rather than assignment, so calling it twice with the same array doubles the
        /// totals; only ResetBossFlags brings them back to zero. The array must reach idx + 1 for
        /// each matched slot, and the highest matched index here is 45.
        /// </summary>
        public static void ProcessBossFlags(int[] flags)
        {
            // Null arena entries and arenas without a segStrFlag are skipped, so the arena array
            // may be sparse.
            for (int i = 0; i < MapMgr.map.triggerMgr.arena.Length; i++)
            {
                Arena a = MapMgr.map.triggerMgr.arena[i];

                if (a != null && a.segStrFlag != null)
                {
                    // -1 marks a flag string with no matching case. These strings carry a "boss "
                    // prefix, unlike the bare keys matched in SetBossFlagsFromPlayer.
                    int idx = -1;

                    switch (a.segStrFlag)
                    {
                        case "boss cloak":
                            idx = FLAGS_SLIMJAW_THE_CRUEL_WIN;
                            break;
                        case "boss dragon":
                            idx = FLAGS_KRAEKAN_WYRM_WIN;
                            break;
                        case "boss broken":
                            idx = FLAGS_RONIN_CRAN_WIN;
                            break;
                        case "boss alchemist":
                            idx = FLAGS_MAD_ALCHEMIST_WIN;
                            break;
                        case "boss dread":
                            idx = FLAGS_SODDEN_KNIGHT_WIN;
                            break;
                        case "boss bull":
                            idx = FLAGS_KRAEKAN_CYCLOPS_WIN;
                            break;
                        case "boss gasbag":
                            idx = FLAGS_THAT_STENCH_MOST_FOUL_WIN;
                            break;
                        case "boss lakewitch":
                            idx = FLAGS_WITCH_OF_THE_LAKE_WIN;
                            break;
                        case "boss squiddragon":
                            idx = FLAGS_KRAEKAN_DRAGON_WIN;
                            break;
                        case "boss nameless":
                            idx = FLAGS_THE_NAMELESS_GOD_WIN;
                            break;
                        case "boss deadking":
                            idx = FLAGS_FORGOTTEN_GODS_WIN;
                            break;
                        case "boss torturetree":
                            idx = FLAGS_TREE_OF_MEN_WIN;
                            break;
                        case "boss clay":
                            idx = FLAGS_BLOODLESS_PRINCE_WIN;
                            break;
                        case "boss ruinaxe":
                            idx = FLAGS_THE_COVETED_WIN;
                            break;
                        case "boss inquisitor":
                            idx = FLAGS_UNTOUCHED_INQUISITOR_WIN;
                            break;
                        case "boss cutqueen":
                            idx = FLAGS_QUEEN_OF_SMILES_WIN;
                            break;
                        case "boss pirate":
                            idx = FLAGS_DISEMBOWELED_HUSK_WIN;
                            break;
                        case "boss griffin":
                            idx = FLAGS_THIRD_LAMB_WIN;
                            break;
                        case "boss fauxjester":
                            idx = FLAGS_FALSE_JESTER_WIN;
                            break;
                        case "boss mummy":
                            idx = FLAGS_DRIED_KING_WIN;
                            break;
                        case "boss monster":
                            idx = FLAGS_ARCHITECT_WIN;
                            break;
                        case "boss murderfly":
                            idx = FLAGS_MURDIELLA_MAL_WIN;
                            break;
                    }

                    if (idx > -1)
                    {
                        // Example: an arena matching "boss dread" reads flags[0] as wins and
                        // flags[1] as losses. With flags[0]=3, flags[1]=7 and prior counters of 1
                        // and 2, the arena ends at 4 wins and 9 losses.
                        a.wins += flags[idx];
                        a.losses += flags[idx + 1];
                        // The per-arena result line prints only in verbose mode, while the no-slot
                        // line below prints unconditionally.
                        if(SteamServiceMgr.verbose)
                            GameConsole.WriteLine("Received: " + a.segStrFlag + ": " + flags[idx] + "/" + flags[idx + 1]);
                    }
                    else
                    {
                        GameConsole.WriteLine("Received: " + a.segStrFlag + ": No slot");
                    }
                }
            }
        }
        #endregion

        #region After character kills a boss, update flags buffer
        /// <summary>
        /// Rebuilds flagsBuffer from scratch for one player. The first 46 entries are zeroed, then
        /// each beast record in the player's dictionary is folded into its boss pair. Several keys
        /// share one pair (hippogriff and griffin; ruinghost, ruinknight and ruinaxe; monster and
        /// monsterwitch), and the rules below merge their contributions. Keys with no case are
        /// ignored.
        /// </summary>
        public static void SetBossFlagsFromPlayer(Player p, int[] flagsBuffer)
        {
            // Zeroing first matters because the win check tests flagsBuffer[idx] < 1 and losses
            // build on the existing value, so stale values from an earlier fill would carry over.
            for (int i = 0; i < TOTAL_BOSS_FLAGS; i++)
            {
                flagsBuffer[i] = 0;
            }

            foreach (KeyValuePair<string, PlayerBeast> kvp in p.playerBeasts.playerBeast)
            {
                int idx = -1;
                switch (kvp.Key)
                {
                    case "dread":
                        idx = FLAGS_SODDEN_KNIGHT_WIN;
                        break;
                    case "cutqueen":
                        idx = FLAGS_QUEEN_OF_SMILES_WIN;
                        break;
                    case "bull":
                        idx = FLAGS_KRAEKAN_CYCLOPS_WIN;
                        break;
                    case "alchemist":
                        idx = FLAGS_MAD_ALCHEMIST_WIN;
                        break;
                    case "fauxjester":
                        idx = FLAGS_FALSE_JESTER_WIN;
                        break;
                    case "dragon":
                        idx = FLAGS_KRAEKAN_WYRM_WIN;
                        break;
                    case "torturetree":
                        idx = FLAGS_TREE_OF_MEN_WIN;
                        break;
                    case "pirate":
                        idx = FLAGS_DISEMBOWELED_HUSK_WIN;
                        break;
                    case "inquisitor":
                        idx = FLAGS_UNTOUCHED_INQUISITOR_WIN;
                        break;
                    case "hippogriff":
                    case "griffin":
                        idx = FLAGS_THIRD_LAMB_WIN;
                        break;
                    case "ruinghost":
                    case "ruinknight":
                    case "ruinaxe":
                        idx = FLAGS_THE_COVETED_WIN;
                        break;
                    case "lakewitch":
                        idx = FLAGS_WITCH_OF_THE_LAKE_WIN;
                        break;
                    case "monster":
                    case "monsterwitch":
                        idx = FLAGS_ARCHITECT_WIN;
                        break;
                    case "squiddragon":
                        idx = FLAGS_KRAEKAN_DRAGON_WIN;
                        break;
                    case "nameless":
                        idx = FLAGS_THE_NAMELESS_GOD_WIN;
                        break;
                    case "leviathon":
                        idx = FLAGS_UNSPEAKABLE_DEEP_WIN;
                        break;
                    case "cloak":
                        idx = FLAGS_SLIMJAW_THE_CRUEL_WIN;
                        break;
                    case "gasbag":
                        idx = FLAGS_THAT_STENCH_MOST_FOUL_WIN;
                        break;
                    case "clay":
                        idx = FLAGS_BLOODLESS_PRINCE_WIN;
                        break;
                    case "mummy":
                        idx = FLAGS_DRIED_KING_WIN;
                        break;
                    case "butterfly":
                        idx = FLAGS_MURDIELLA_MAL_WIN;
                        break;
                }

                if (idx > -1)
                {
                    //WINS
                    if (kvp.Value.kills > 0 && flagsBuffer[idx] < 1)
                    {
                        // Reached only when this record has a kill and the slot is still 0. The
                        // win slot therefore stays at 1 at most, even when several aliased keys
                        // have kills.
                        flagsBuffer[idx]++;
                    }

                    //LOSSES
                    if (kvp.Value.killedBy > 0)
                    {
                        // Losses from aliased keys are summed and clamped to 250. Example:
                        // ruinghost with killedBy 180 gives 180, then ruinknight with killedBy 100
                        // gives 280, which is clamped to 250.
                        int totalLosses = flagsBuffer[idx + 1];
                        totalLosses += kvp.Value.killedBy;
                        if (totalLosses > 250)
                            totalLosses = 250;

                        flagsBuffer[idx + 1] = totalLosses;
                    }

                    // Printed after each matched key, so aliased keys log the running total of
                    // their shared pair.
                    if (SteamServiceMgr.verbose)
                        GameConsole.WriteLine(kvp.Key + ": " + flagsBuffer[idx] + "/" + flagsBuffer[idx + 1]);
                }
            }
        }
        #endregion

        /// <summary>
        /// Zeroes wins and losses on every non-null arena. Unlike ProcessBossFlags, it does not
        /// require a segStrFlag, so arenas with no boss string are cleared too.
        /// </summary>
        internal static void ResetBossFlags()
        {
            for (int i = 0; i < MapMgr.map.triggerMgr.arena.Length; i++)
            {
                Arena a = MapMgr.map.triggerMgr.arena[i];

                if (a != null)
                {
                    a.wins = 0;
                    a.losses = 0;
                }
            }
        }
    }
}
