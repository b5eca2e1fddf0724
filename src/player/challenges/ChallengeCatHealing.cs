/*
 * Defines a challenge category with a single localized entry, set before the base Init with the
 * player.
 */
using System.Text;
using DialogEdit;

namespace ProjectTower.player.challenges
{
	class ChallengeCatHealing : ChallengeCategory
	{
		/// <summary>
		/// Equals the index of the single entry.
		/// </summary>
		public const int NO_HEALING = 0;

		public ChallengeCatHealing(Player p)
		{
			itemStr = new StringBuilder[1];
			itemStr[0] = new StringBuilder(LocStrings.GetLocStr(426));
			base.Init(p);
		}
	}
}
