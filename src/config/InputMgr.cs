/*
 * Owns the two input profiles and routes config reading, config writing and the mouse/keyboard
 * query to them. Init must run before any other member, because each one indexes inputProfile.
 * ConfigMgr.Read calls Init before it parses any line.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using ProjectTower.player;
using ProjectTower.gamestate;

namespace ProjectTower.config
{
    public class InputMgr
    {
        public static InputProfile[] inputProfile;

        public static void Init()
        {
            inputProfile = new InputProfile[2];

            inputProfile[0] = new InputProfile(0);
            inputProfile[1] = new InputProfile(1);
        }


        /// <summary>
        /// Each config line is offered to both profiles, profile 0 first.
        /// </summary>
        internal static void ReadConfigLine(string name, string value)
        {
            for (int i = 0; i < inputProfile.Length; i++)
            {
                inputProfile[i].ReadConfig(name, value);
            }
        }

        /// <summary>
        /// Both profiles append their lines to the same list, profile 0 first.
        /// </summary>
        internal static void WriteConfig(List<string> config)
        {
            for (int i = 0; i < inputProfile.Length; i++)
            {
                inputProfile[i].WriteConfig(config);
            }
        }

        /// <summary>
        /// Gives profile 1 only when co-op is on (coopPlayerIdx above -1) and the player's ID
        /// equals coopPlayerIdx. With coopPlayerIdx 1, a player with ID 1 gets 1 and a player with
        /// ID 0 gets 0. A null player always gets 0.
        /// </summary>
        internal static int GetProfIdx(Player p)
        {
            int profIdx = 0;
            if (p != null && GameStateManager.coopPlayerIdx > -1)
            {
                //Player is not player 1, so they use input profile 2
                if (GameStateManager.coopPlayerIdx == p.ID)
                    profIdx = 1;
            }

            return profIdx;
        }

        internal static bool IsMouseKeyboardActive(Player p)
        {
            int profIdx = GetProfIdx(p);
            return inputProfile[profIdx].IsMouseKeyActive();
        }

    }
}
