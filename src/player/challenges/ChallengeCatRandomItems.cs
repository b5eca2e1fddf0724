/*
 * Defines a challenge category with one localized entry, set before base Init runs with the
 * player.
 */
using System.Text;
using DialogEdit;

namespace ProjectTower.player.challenges
{
	class ChallengeCatRandomItems : ChallengeCategory
	{
		public ChallengeCatRandomItems(Player p)
		{
			itemStr = new StringBuilder[1];
			itemStr[0] = new StringBuilder(LocStrings.GetLocStr(1135));
			base.Init(p);
		}
	}
}
