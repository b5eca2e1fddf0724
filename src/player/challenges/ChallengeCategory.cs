/*
 * Base for challenge categories: subclasses fill itemStr, then Init stores the player and sets
 * activeChallenge to -1.
 */
using System.Text;

namespace ProjectTower.player.challenges {
    public class ChallengeCategory {
        Player p;
        public StringBuilder[] itemStr;
        public int activeChallenge;
        public virtual void Init(Player p) {
            this.p = p;
            activeChallenge = -1;
        }
    }
}
