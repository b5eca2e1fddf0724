/*
 * Debug menu category that lists one loot catalog category by name and, when fired, drops the
 * selected entry near the character. Subclasses pick the category by calling CreateList in their
 * constructor, which must run before Fire reads item.
 */
using System.Text;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.map;

namespace ProjectTower.player.debug
{
	public class DebugLootDrop : DebugCategory
	{
		public virtual void CreateList(int category)
		{
			// One label per catalog entry, in catalog order, so item index i names loot[i] of that
			// category.
			this.item = new StringBuilder[LootCatalog.category[category].loot.Length];
			int num = 0;
			foreach (LootEdit.LootDef lootDef in LootCatalog.category[category].loot)
			{
				this.item[num] = new StringBuilder(lootDef.name);
				num++;
			}
		}

		public override void Fire(Character c, Player p)
		{
			if (this.selItem < this.item.Length)
			{
				try
				{
					// Drops the named loot at the character's location shifted by -100 on Y; any
					// exception from the drop is discarded, and base.Fire still runs either way.
					MapMgr.pickupMgr.Drop(new string[]
					{
						this.item[this.selItem].ToString()
					}, c.loc + new Vector2(0f, -100f), null);
				}
				catch
				{
				}
			}
			base.Fire(c, p);
		}
	}
}
