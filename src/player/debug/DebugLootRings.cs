/*
 * Fills the debug loot drop list from loot catalog category 3.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootRings : DebugLootDrop
	{
		public DebugLootRings()
		{
			this.CreateList(3);
		}
	}
}
