/*
 * Fills the debug loot drop list from loot catalog category 7.
 */
using LootEdit.loot;
using ProjectTower.character;
using ProjectTower.map;

namespace ProjectTower.player.debug
{
	public class DebugLootMaterials : DebugLootDrop
	{
		public DebugLootMaterials()
		{
			this.CreateList(7);
		}
	}
}
