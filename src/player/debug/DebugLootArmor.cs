/*
 * Fills the debug loot drop list from loot catalog category 2.
 */
using ProjectTower.character;

namespace ProjectTower.player.debug
{
	public class DebugLootArmor : DebugLootDrop
	{
		public DebugLootArmor()
		{
			this.CreateList(2);
		}
	}
}
