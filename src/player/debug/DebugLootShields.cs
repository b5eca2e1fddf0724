/*
 * Fills the debug loot drop list from loot catalog category 1.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootShields : DebugLootDrop
	{
		public DebugLootShields()
		{
			this.CreateList(1);
		}
	}
}
