/*
 * Defines a challenge category with two localized entries, indices 0 and 1, set before base Init
 * runs with the player.
 */
using System.Text;
using DialogEdit;

namespace ProjectTower.player.challenges
{
	class ChallengeCatRandomMonsters : ChallengeCategory
	{
		public ChallengeCatRandomMonsters(Player p)
		{
			itemStr = new StringBuilder[2];
			itemStr[0] = new StringBuilder(LocStrings.GetLocStr(1136));
			itemStr[1] = new StringBuilder(LocStrings.GetLocStr(1137));
			base.Init(p);
		}
	}
}
