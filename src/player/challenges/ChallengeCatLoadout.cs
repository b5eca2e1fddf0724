/*
 * Builds a three-entry challenge category whose localized labels are filled in the order
 * MAGIC_ONLY, IRON_POT_ONLY, OAR_ONLY, so each constant is its label's array index.
 */
using System.Text;
namespace ProjectTower.player.challenges {
    class ChallengeCatLoadout : ChallengeCategory {

        public const int MAGIC_ONLY = 0;
        public const int IRON_POT_ONLY = 1;
        public const int OAR_ONLY = 2;

        public ChallengeCatLoadout(Player p) {
            itemStr = new System.Text.StringBuilder[] {
                new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(427)),
                new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(428)),
                new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(429))
            };
            // itemStr must be filled before this call; Init leaves it alone and only resets the
            // player and selection.
            base.Init(p);
        }
    }
}
