/*
 * Base for one column of the debug menu: item holds labels, selItem is the chosen index, and selY
 * is a float that eases toward it for smooth drawing; subclasses override Fire to act on selItem.
 */
using System.Text;
namespace ProjectTower.player.debug {
    public class DebugCategory {
        public StringBuilder[] item;
        public StringBuilder title;
        public int selItem;
        public float selY;

        public void Update() {
            if (selY < selItem) {
                // Each call closes realTime*10 of the gap, e.g. 16% at 0.016 s, and the clamp
                // stops overshoot.
                selY += (selItem - selY)*Game1.realTime*10f;
                if (selY > selItem) { selY = selItem; }
            }
            if (selY > selItem) {
                selY -= (selY - selItem)*Game1.realTime*10f;
                if (selY < selItem) { selY = selItem; }
            }
        }

        public virtual void Fire(character.Character c, Player p) {
        }
    }
}
