/*
 * Fills the debug loot drop list from loot catalog category 4.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootConsumables : DebugLootDrop
	{
		public DebugLootConsumables()
		{
			this.CreateList(4);
		}
	}
}
