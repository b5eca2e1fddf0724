/*
 * Debug category whose two items call SteamServiceMgr to discover UGC or to query boss stats for
 * the given character.
 */
using System.Text;
using ProjectTower.character;
using ProjectTower.steam;

namespace ProjectTower.player.debug
{
	internal class DebugUGC : DebugCategory
	{
		public DebugUGC() : base()
		{
			this.item = new StringBuilder[]
			{
				new StringBuilder("Discover UGC"),
				new StringBuilder("Query Arena Stats")
			};
		}

		public override void Fire(Character c, Player p)
		{
			int num = this.selItem;
			switch (num)
			{
			case 0:
				SteamServiceMgr.DiscoverUGC();
				return;
			case 1:
				SteamServiceMgr.QueryBossStat(c);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Named indices matching item order; Fire switches on the literal values.
		/// </summary>
		private const int DISCOVER_UGC = 0;

		private const int QUERY_ARENA_STATS = 1;
	}
}
