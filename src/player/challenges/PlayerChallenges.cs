namespace ProjectTower.player.challenges
{
    /// <summary>
    /// The challenge option groups chosen at character creation. Category order is fixed: 0
    /// hardcore, 1 loadout, 2 armor, 3 shield, 4 healing, 5 random items, 6 random monsters.
    /// The choices live in the save as player flags ("_#_CHALLENGE_cat_option_#_"), written by
    /// SetChallengeFlags and read back by ReadFlags.
    /// </summary>
    public class PlayerChallenges
    {
        const string FLAG_PREFIX = "_#_CHALLENGE_";
        const string FLAG_SUFFIX = "_#_";

        Player p;
        public ChallengeCategory[] category;

        public PlayerChallenges(Player p)
        {
            this.p = p;
            category = new ChallengeCategory[] {
                new ChallengeCatHardcoreMode(p),
                new ChallengeCatLoadout(p),
                new ChallengeCatArmor(p),
                new ChallengeCatShield(p),
                new ChallengeCatHealing(p),
                new ChallengeCatRandomItems(p),
                new ChallengeCatRandomMonsters(p)
            };
        }

        public void Reset()
        {
            for (int i = 0; i < category.Length; i++)
                category[i].Init(p);
        }

        public void CopyFrom(PlayerChallenges other)
        {
            for (int i = 0; i < category.Length; i++)
                category[i].activeChallenge = other.category[i].activeChallenge;
        }

        /// <summary>
        /// Only a character without any of the challenge groups 0 to 4 may play co-op; the
        /// randomizer groups 5 and 6 are compared between the two saves by the callers.
        /// </summary>
        public bool CanCoop()
        {
            for (int i = 0; i < 5; i++)
            {
                if (category[i].activeChallenge > -1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the challenge flags in the player's flag list with the current choices.
        /// </summary>
        public void SetChallengeFlags()
        {
            p.flags.RemoveAll(f => f.StartsWith(FLAG_PREFIX));
            for (int i = 0; i < category.Length; i++)
            {
                if (category[i].activeChallenge > -1)
                    p.flags.Add(FLAG_PREFIX + i + "_" + category[i].activeChallenge + FLAG_SUFFIX);
            }
        }

        /// <summary>
        /// Sets every category from the player's flags; a category without a flag is off.
        /// </summary>
        public void ReadFlags()
        {
            Reset();
            foreach (string f in p.flags)
            {
                if (!f.StartsWith(FLAG_PREFIX) || !f.EndsWith(FLAG_SUFFIX))
                    continue;
                string[] a = f.Substring(FLAG_PREFIX.Length, f.Length - FLAG_PREFIX.Length - FLAG_SUFFIX.Length).Split('_');
                int cat, opt;
                if (a.Length == 2 && int.TryParse(a[0], out cat) && int.TryParse(a[1], out opt) && cat >= 0 && cat < category.Length)
                    category[cat].activeChallenge = opt;
            }
        }
    }
}
