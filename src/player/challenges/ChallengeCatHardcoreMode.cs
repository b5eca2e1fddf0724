/*
 * Builds a one-entry challenge category from a localized label at index HARDCORE; HARDCORE_STR is
 * a separate string constant kept alongside it.
 */
namespace ProjectTower.player.challenges {
    class ChallengeCatHardcoreMode : ChallengeCategory {

        public const int HARDCORE = 0;
        public const string HARDCORE_STR = "_#_DED4EVAR_#_";
        public ChallengeCatHardcoreMode(Player p) {
            itemStr = new System.Text.StringBuilder[] {
                new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(425)),
            };
            base.Init(p);
        }
    }
}
