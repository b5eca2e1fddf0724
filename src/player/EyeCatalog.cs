/*
 * Loads eye texture indices and a table of named eye colors for character appearance. Init fills
 * both static arrays and must run before either one is read. The colors are indexed by the EYES_
 * constants.
 */
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.player {
	public class EyeCatalog {
		public struct EyeColor {
			public StringBuilder name;
			public Color color;
			
			public void Init(string name, Color color) {
				this.name = new StringBuilder(name);
				this.color = color;
			}
		}
		
		public static EyeColor[] eyeColor;
		
		public static int[] eyeIdx;
		
		public const int EYES_BROWN  = 0;
		public const int EYES_GRAY   = 1;
		public const int EYES_BLUE   = 2;
		public const int EYES_GREEN  = 3;
		public const int EYES_SILVER = 4;
		public const int EYES_BLACK  = 5;
		public const int EYES_RED    = 6;
		public const int EYES_CLEAR  = 7;
		public const int EYES_LIGHT_BLUE = 8;
		public const int EYES_YELLOW = 9;
		
		public const int TOTAL_EYES = 10;
		
		public static void Init() {
			eyeIdx = new int[14];
			
			// These texture names are the same eye names that SkinInitializer passes for its
			// skins, e.g. "eyesf" for the second skin.
			eyeIdx[0] = Textures.GetTextureIdx("eyes");
			eyeIdx[1] = Textures.GetTextureIdx("eyesf");
			eyeIdx[2] = Textures.GetTextureIdx("eyesv");
			eyeIdx[3] = Textures.GetTextureIdx("eyeso");
			eyeIdx[4] = Textures.GetTextureIdx("eyesd");
			eyeIdx[5] = Textures.GetTextureIdx("eyesl");
			
			eyeColor = new EyeColor[TOTAL_EYES];
			// Each channel is a float from 0 to 1, and alpha is 1 for every color except
			// EYES_CLEAR.
			eyeColor[0].Init(DialogEdit.LocStrings.GetLocStr(397), new Color(0.4f, 0.3f, 0.2f, 1f));
			eyeColor[1].Init(DialogEdit.LocStrings.GetLocStr(398), new Color(0.5f, 0.5f, 0.5f, 1f));
			eyeColor[2].Init(DialogEdit.LocStrings.GetLocStr(399), new Color(0.5f, 0.6f, 1f, 1f));
			eyeColor[3].Init(DialogEdit.LocStrings.GetLocStr(400), new Color(0.5f, 1f, 0.6f, 1f));
			eyeColor[4].Init(DialogEdit.LocStrings.GetLocStr(401), new Color(1f, 1f, 1f, 1f));
			eyeColor[5].Init(DialogEdit.LocStrings.GetLocStr(402), new Color(0.1f, 0.1f, 0.1f, 1f));
			eyeColor[6].Init(DialogEdit.LocStrings.GetLocStr(403), new Color(1f, 0.2f, 0.2f, 1f));
			// An alpha of 0.1 makes this color almost fully transparent.
			eyeColor[7].Init(DialogEdit.LocStrings.GetLocStr(404), new Color(1f, 1f, 1f, 0.1f));
			eyeColor[8].Init(DialogEdit.LocStrings.GetLocStr(405), new Color(0.7f, 0.8f, 1f, 1f));
			eyeColor[9].Init(DialogEdit.LocStrings.GetLocStr(406), new Color(1f, 1f, 0.2f, 1f));
		}
	}
}
