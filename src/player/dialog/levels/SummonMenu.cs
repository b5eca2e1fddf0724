
/*
 * Dialog menu level with no items or overrides of its own.
 */
namespace ProjectTower.player.dialog.levels
{
	public class SummonMenu : DialogMenuLevel
	{
		public SummonMenu()
		{
		
		}
	}
}
