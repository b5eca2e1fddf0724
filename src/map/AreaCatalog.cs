/*
 * Builds per-area name tables from localized strings and maps zone flag values to area indices.
 * Init must run before the static arrays are read. It allocates the three arrays at TOTAL_AREAS
 * entries and fills index n from string id 1001 + n, so area 0 reads 1001 and area 22 reads 1023.
 * GetAreaIndexFromSpriteFlags does not touch the arrays; it only returns an index into them.
 */
using DialogEdit;
using DialogEdit.dialog;
using System.Text;

namespace ProjectTower.map
{
    public class AreaCatalog
    {
        /// <summary>
        /// All three arrays stay null until Init runs, and each is indexed by the AREA_ constants
        /// below.
        /// </summary>
        public static StringBuilder[] areaStr;
        public static StringBuilder[] engStr;
        /// <summary>
        /// Holds the same text as areaStr wrapped in parentheses, built once so callers need not
        /// concatenate.
        /// </summary>
        public static StringBuilder[] parenAreaStr;

        public const int AREA_ASHEN_SHORE = 0;
        public const int AREA_FORSAKEN_VILLAGE = 1;
        public const int AREA_BANDITS_PASS = 2;
        public const int AREA_CASTLE_OF_STORMS = 3;
        public const int AREA_SUNKEN_KEEP = 4;
        public const int AREA_RED_DUNGEON = 5;
        public const int AREA_LOST_WOODS = 6;
        public const int AREA_CAVES = 7;
        public const int AREA_SWAMP = 8;
        public const int AREA_DOME = 9;
        public const int AREA_SKY_CASTLE = 10;
        public const int AREA_DUNGEON_CAVE = 11;
        public const int AREA_FAR_BEACH = 12;
        public const int AREA_COASTAL_FORT = 13;
        public const int AREA_SIAM_LAKE = 14;
        public const int AREA_DARKWOOD = 15;
        public const int AREA_ZIGGURAT = 16;
        public const int AREA_PARTY_FORT = 17;
        public const int AREA_RUINS = 18;
        public const int AREA_LAB = 19;
        public const int AREA_TOMB = 20;
        public const int AREA_PALACE = 21;
        public const int AREA_DARK_CREED = 22;

        /// <summary>
        /// Sizes the arrays, so it must stay one more than the highest AREA_ constant, 22.
        /// </summary>
        public const int TOTAL_AREAS = 23;

        public static void Init()
        {
            areaStr = new StringBuilder[TOTAL_AREAS]; engStr = new StringBuilder[TOTAL_AREAS];
            parenAreaStr = new StringBuilder[TOTAL_AREAS];

            SetStrings(0, 1001); SetStrings(1, 1002); SetStrings(2, 1003); SetStrings(3, 1004);
            SetStrings(4, 1005); SetStrings(5, 1006); SetStrings(6, 1007); SetStrings(7, 1008);
            SetStrings(8, 1009); SetStrings(9, 1010); SetStrings(10, 1011); SetStrings(11, 1012);
            SetStrings(12, 1013); SetStrings(13, 1014); SetStrings(14, 1015); SetStrings(15, 1016);
            SetStrings(16, 1017); SetStrings(17, 1018); SetStrings(18, 1019); SetStrings(19, 1020);
            SetStrings(20, 1021); SetStrings(21, 1022); SetStrings(22, 1023); }

        /// <summary>
        /// Needs Init to have allocated the arrays first. engStr takes the first entry of the
        /// string's locStr array directly rather than the GetLocStr result.
        /// </summary>
        private static void SetStrings(int areaIdx, int strIdx)
        { areaStr[areaIdx] = new StringBuilder(LocStrings.GetLocStr(strIdx)); parenAreaStr[areaIdx] = new StringBuilder("(" + LocStrings.GetLocStr(strIdx) + ")");
            engStr[areaIdx] = new StringBuilder(DialogMgr.locStrings[strIdx].locStr[0]); }

        /// <summary>
        /// Translates a zone flag value into an AREA_ index. Example: 85 returns 11,
        /// AREA_DUNGEON_CAVE, and 93 returns 10, AREA_SKY_CASTLE.
        /// </summary>
        internal static int GetAreaIndexFromSpriteFlags(int zoneEnter)
        {
            // Any value with no case, such as 53, falls through with areaIdx still 0, so it reads
            // as AREA_ASHEN_SHORE exactly like 36.
            int areaIdx = 0;
            switch (zoneEnter)
            {
                case 36: areaIdx = 0; break;
                case 85: areaIdx = 11; break;
                case 37: areaIdx = 3; break;
                case 38: areaIdx = 4; break;
                case 39: areaIdx = 17; break;
                case 40: areaIdx = 1; break;
                case 41: areaIdx = 7; break;
                case 42: areaIdx = 2; break;
                case 43: areaIdx = 6; break;
                case 44: areaIdx = 5; break;
                case 45: areaIdx = 9; break;
                case 46: areaIdx = 16; break;
                case 47: areaIdx = 18; break;
                case 48: areaIdx = 15; break;
                case 49: areaIdx = 14; break;
                case 50: areaIdx = 12; break;
                case 52: areaIdx = 13; break;
                case 51: areaIdx = 8; break;

                case 80: areaIdx = 19; break;
                case 81: areaIdx = 20; break;
                case 82: areaIdx = 21; break;
                case 90: areaIdx = 22; break;
                case 93: areaIdx = 10; break;
            }
            return areaIdx;
        }
    }
}
