/*
 * Fills the debug loot drop list from loot catalog category 5.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootMagic : DebugLootDrop
	{
		public DebugLootMagic()
		{
			this.CreateList(5);
		}
	}
}
