/*
 * Builds the static beard-style table used for character appearance. Each entry holds a localized
 * name and two texture indices looked up from texture names, and the style constants are its
 * indices. Init calls Textures.GetTextureIdx for every named texture, so that lookup must work
 * when Init runs, and Init must run before beardType is read. BeardColor pairs a name with a
 * color, but Init does not fill any BeardColor values.
 */
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.player {
	public class BeardCatalog {
		public struct BeardType {
			public StringBuilder name;
			public int textureIdx;
			public int baseTextureIdx;
			
			/// <summary>
			/// A null texture name stores -1 instead of doing a lookup. BEARD_NONE passes null for
			/// both names, so both of its indices are -1.
			/// </summary>
			public void Init(string name, string hair, string baseHair) {
				this.name = new StringBuilder(name);
				if (hair != null) {
					textureIdx = Textures.GetTextureIdx(hair);
				} else {
					textureIdx = -1;
				}
				
				if (baseHair != null) {
					baseTextureIdx = Textures.GetTextureIdx(baseHair);
				} else {
					baseTextureIdx = -1;
				}
			}
		}
		
		public struct BeardColor {
			public StringBuilder name;
			public Color color;
			
			public void Init(string name, Color color) {
				this.name = new StringBuilder(name);
				this.color = color;
			}
		}
		
		public static BeardType[] beardType;
		
		public const int BEARD_NONE       = 0;
		public const int BEARD_BEARD      = 1;
		public const int BEARD_GOATEE     = 2;
		public const int BEARD_MOUSTACHE  = 3;
		public const int BEARD_EPIC       = 4;
		public const int BEARD_TRUE_GOAT  = 5;
		public const int BEARD_FULL       = 6;
		public const int BEARD_SOUL       = 7;
		public const int BEARD_WHISKERS   = 8;
		public const int BEARD_FANCY_GOAT = 9;
		public const int BEARD_HIPSTER    = 10;
		
		public const int TOTAL_BEARDS = 11;
		
		public static void Init() {
			beardType = new BeardType[TOTAL_BEARDS];
			// Init is called on the array element itself, so it changes the stored struct in
			// place. Calling it on a copied local would leave the table entry empty.
			beardType[BEARD_NONE].Init(DialogEdit.LocStrings.GetLocStr(337), null, null);
			beardType[BEARD_BEARD].Init(DialogEdit.LocStrings.GetLocStr(338), "beard_beard", "beard_beard");
			beardType[BEARD_GOATEE].Init(DialogEdit.LocStrings.GetLocStr(339), "beard_goatee", "beard_goatee");
			beardType[BEARD_MOUSTACHE].Init(DialogEdit.LocStrings.GetLocStr(340), "beard_moustache", "beard_moustache");
			// The second texture name can differ from the first. Here, and for the whiskers and
			// hipster styles, it points at a texture that another style also uses.
			beardType[BEARD_EPIC].Init(DialogEdit.LocStrings.GetLocStr(341), "beard_epic", "beard_epic_trim");
			beardType[BEARD_TRUE_GOAT].Init(DialogEdit.LocStrings.GetLocStr(342), "beard_truegoat", "beard_truegoat");
			beardType[BEARD_FULL].Init(DialogEdit.LocStrings.GetLocStr(343), "beard_epic_trim", "beard_epic_trim");
			beardType[BEARD_SOUL].Init(DialogEdit.LocStrings.GetLocStr(344), "beard_soul", "beard_soul");
			beardType[BEARD_WHISKERS].Init(DialogEdit.LocStrings.GetLocStr(345), "beard_chops", "beard_beard");
			beardType[BEARD_FANCY_GOAT].Init(DialogEdit.LocStrings.GetLocStr(346), "beard_fancy", "beard_fancy_trim");
			beardType[BEARD_HIPSTER].Init(DialogEdit.LocStrings.GetLocStr(347), "beard_hipster", "beard_fancy_trim");
		}
	}
}
