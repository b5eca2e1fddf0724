/*
 * Fills the debug loot drop list from loot catalog category 0.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootWeapons : DebugLootDrop
	{
		public DebugLootWeapons()
		{
			this.CreateList(0);
		}
	}
}
