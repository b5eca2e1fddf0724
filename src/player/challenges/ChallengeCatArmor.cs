/*
 * Defines a one-entry challenge category whose localized label sits at index NAKED, then runs the
 * shared base setup.
 */
namespace ProjectTower.player.challenges {
    class ChallengeCatArmor : ChallengeCategory {

        public const int NAKED = 0;

        public ChallengeCatArmor(Player p) {
            itemStr = new System.Text.StringBuilder[] {
                new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(424)),
            };
            base.Init(p);
        }
    }
}
