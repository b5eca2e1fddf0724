/*
 * Defines a challenge category with a single localized entry, set before the base Init with the
 * player.
 */
using System.Text;
using DialogEdit;

namespace ProjectTower.player.challenges
{
	class ChallengeCatShield : ChallengeCategory
	{
		/// <summary>
		/// Equals the index of the single entry.
		/// </summary>
		public const int NO_BLOCKING = 0;

		public ChallengeCatShield(Player p)
		{
			itemStr = new StringBuilder[1];
			itemStr[0] = new StringBuilder(LocStrings.GetLocStr(430));
			base.Init(p);
		}
	}
}
