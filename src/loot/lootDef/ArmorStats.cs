/*
 * Stores an armor piece's defense values for each damage element and level, and turns an incoming
 * hit into reduced damage.
 */
namespace ProjectTower.loot.lootDef {
	public class ArmorStats {
		public float[][] defense;
		
		public ArmorStats(float[] physicalDefense, float[] fireDefense, float[] lightningDefense, float[] poisonDefense, float[] frostDefense, float[] magicDefense) {
			defense = new float[6][];
			
			defense[PHYSICAL]  = physicalDefense;
			defense[FIRE]      = fireDefense;
			defense[LIGHTNING] = lightningDefense;
			defense[POISON]    = poisonDefense;
			defense[FROST]     = frostDefense;
			defense[MAGIC]     = magicDefense;
		}
		
		/// <summary>
		/// type picks one of the element constants below, and defLevel indexes that element's
		/// array.
		/// </summary>
		public float GetReducedDamage(float damage, int type, int defLevel) {
			float myDef = defense[type][defLevel];
			
			return GetReducedDamage(damage, myDef);
		}
		
		/// <summary>
		/// Each pass that defense can cover strips a quarter of the damage and spends that from
		/// defense, then cuts the rest of defense to a third; e.g. 100 vs 30 gives 75 damage and
		/// 1.67 defense, then returns 73.33.
		/// </summary>
		public static float GetReducedDamage(float damage, float def) {
			while (damage != 0) {
				if (def < damage / 4) {
					damage -= def;
					break;
				} else {
					def -= damage / 4;
					damage -= damage / 4;
				}
				
				def /= 3f;
			}
			
			return damage;
		}
		
		public const int PHYSICAL  = 0;
		public const int FIRE      = 1;
		public const int LIGHTNING = 2;
		public const int POISON    = 3;
		public const int FROST     = 4;
		public const int MAGIC     = 5;
		
		public const int TOTAL_STATS = 6;
	}
}
