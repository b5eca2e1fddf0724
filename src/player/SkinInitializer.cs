/*
 * Fills a skin array owned by the caller with fourteen skin entries. Each entry gets its index, a
 * localized name, two skin texture names, two eye texture names, a 2D position and a flag. The
 * entries are set up in place by calling Init on each array element. The caller must size the
 * array to at least SKIN_TOTAL_SKINS.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.player {
	public class SkinInitializer {
		public const int SKIN_KADANIAN  = 0;
		public const int SKIN_DORIAN    = 1;
		public const int SKIN_TRISTINI  = 2;
		public const int SKIN_KARHII    = 3;
		public const int SKIN_BIRIAN    = 4;
		public const int SKIN_ASKARIAN  = 5;
		public const int SKIN_LIVENI    = 6;
		public const int SKIN_KULKAAN   = 7;
		public const int SKIN_COASTROCK = 8;
		public const int SKIN_ISLE      = 9;
		public const int SKIN_CITADEL   = 10;
		public const int SKIN_JONAS     = 11;
		public const int SKIN_GREEN     = 12;
		public const int SKIN_DEMON     = 13;
		
		public const int SKIN_TOTAL_SKINS = 14;
		
		/// <summary>
		/// Writes only indices 0 to 13. If the array is shorter, an IndexOutOfRangeException is
		/// thrown at the first missing slot, and the entries before it stay filled.
		/// </summary>
		public static void InitializeData(SkinCatalog.Skin[] skin) {
			// Each entry passes the same value as its array index as its first argument, so the
			// slot and that argument always agree.
			skin[0].Init(0, DialogEdit.LocStrings.GetLocStr(409), "skin", "skin2", "eyes", "eyes2", new Vector2(55, 200), true);
			skin[1].Init(1, DialogEdit.LocStrings.GetLocStr(410), "skinf", "skin2f", "eyesf", "eyes2f", new Vector2(136, 43), true);
			skin[2].Init(2, DialogEdit.LocStrings.GetLocStr(411), "skinv", "skin2v", "eyesv", "eyes2v", new Vector2(65, 159), true);
			skin[3].Init(3, DialogEdit.LocStrings.GetLocStr(412), "skinl", "skin2l", "eyesl", "eyes2l", new Vector2(111, 239), true);
			skin[4].Init(4, DialogEdit.LocStrings.GetLocStr(413), "skind", "skin2d", "eyesd", "eyes2d", new Vector2(167, 73), true);
			// Skins 3, 5 and 9 pass the same texture set, so among themselves they differ only in
			// name and position.
			skin[5].Init(5, DialogEdit.LocStrings.GetLocStr(414), "skinl", "skin2l", "eyesl", "eyes2l", new Vector2(233, 178), true);
			skin[6].Init(6, DialogEdit.LocStrings.GetLocStr(415), "skind", "skin2d", "eyesd", "eyes2d", new Vector2(235, 128), true);
			skin[7].Init(7, DialogEdit.LocStrings.GetLocStr(416), "skino", "skin2o", "eyeso", "eyes2o", new Vector2(167, 246), true);
			skin[8].Init(8, DialogEdit.LocStrings.GetLocStr(417), "skin", "skin2", "eyes", "eyes2", new Vector2(170, 222), true);
			skin[9].Init(9, DialogEdit.LocStrings.GetLocStr(418), "skinl", "skin2l", "eyesl", "eyes2l", new Vector2(189, 74), true);
			skin[SKIN_CITADEL].Init(SKIN_CITADEL, DialogEdit.LocStrings.GetLocStr(419), "skin", "skin2", "eyes", "eyes2", new Vector2(260, 143), true);
			skin[SKIN_JONAS].Init(SKIN_JONAS, DialogEdit.LocStrings.GetLocStr(420), "skino", "skin2o", "eyeso", "eyes2o", new Vector2(263, 221), true);
			// The last two entries pass false for the final flag, while every entry before them
			// passes true.
			skin[SKIN_GREEN].Init(SKIN_GREEN, DialogEdit.LocStrings.GetLocStr(995), "skins", "skin2s", "eyess", "eyes2s", new Vector2(41, 187), false);
			skin[SKIN_DEMON].Init(SKIN_DEMON, DialogEdit.LocStrings.GetLocStr(996), "sking", "skin2g", "eyesg", "eyes2g", new Vector2(231, 277), false);
		}
	}
}
