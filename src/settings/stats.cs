/*
 * Keeps a dictionary of stats keyed by a friendly name; boss entries also carry separate win and
 * loss stat names. Init creates the dictionary with the two general stats, AddBoss registers
 * bosses from names that start with "boss ", and Finalize sets inited so that later Init and
 * AddBoss calls do nothing. AddStat needs Init to have run first, because stats is null until
 * then. GetBossProg turns a boss entry's win and loss counts into a ratio.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Steamworks;

namespace ProjectTower.settings
{
    public class Stats
    {
        public static Dictionary<string, SteamStat> stats;

        public const int DEATHS = 0;
        public const int BOSS_KILLS = 1;

        public class SteamStat
        {
            public string statName;
            public string win;
            public string loss;
            public int wins;
            public int losses;
            public int value;

            public int type;
            public const int TYPE_NORMAL = 0;
            public const int TYPE_BOSS = 1;
            /// <summary>
            /// Only TYPE_BOSS fills win and loss: the stat name "TREE" gives "TREE_WIN" and
            /// "TREE_LOSS". Normal stats leave both null.
            /// </summary>
            public SteamStat(string p, int type)
            {
                statName = p;
                this.type = type;

                switch (type)
                {
                    case TYPE_BOSS:
                        win = p + "_WIN";
                        loss = p + "_LOSS";
                        break;
                }

                value = 0;

                wins = 0;
                losses = 0;
            }
        }

        public static bool inited;
        public static readonly string[] statName = new string[]
        {
            "DEATHS",
            "BOSS_KILLS",
        };

        /// <summary>
        /// The full string, prefix included, becomes the dictionary key, and the rest of the string
        /// in upper case becomes the stat name. For example, "boss tree" is keyed as "boss tree"
        /// with stat name "TREE". Names without the prefix are ignored.
        /// </summary>
        internal static void AddBoss(string p)
        {
            if (inited)
                return;

            if (p.StartsWith("boss "))
            {
                string bossName = p.Substring("boss ".Length).ToUpper();
                AddStat(p, bossName, SteamStat.TYPE_BOSS);
            }
        }

        internal static void Init()
        {
            if (inited)
                return;

            stats = new Dictionary<string, SteamStat>();

            AddStat("deaths", "DEATHS", SteamStat.TYPE_NORMAL);
            AddStat("boss_kills", "BOSS_KILLS", SteamStat.TYPE_NORMAL);
        }

        /// <summary>
        /// A duplicate friendly name is skipped, so the first registration wins.
        /// </summary>
        internal static void AddStat(string friendlyName, string statName, int type)
        {
            if(stats.ContainsKey(friendlyName))
                return;

            stats.Add(friendlyName, new SteamStat(statName, type));
        }


        /// <summary>
        /// Returns wins divided by wins plus losses: 3 wins and 1 loss gives 0.75. An unknown key
        /// gives 0. An entry with no wins and no losses computes 0/0, which is NaN in float
        /// arithmetic.
        /// </summary>
        internal static float GetBossProg(string p)
        {
            if (stats.ContainsKey(p))
            {
                return (float)stats[p].wins / ((float)stats[p].losses + stats[p].wins);
            }
            return 0;
        }

        internal static void Finalize()
        {
            inited = true;
        }
    }
}
