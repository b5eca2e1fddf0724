/*
 * Holds the catalog of character skins, each with male and female body and eye texture indices,
 * plus the localized names of the two skin classes. Init builds the class names and a fixed array
 * of 14 skins, then hands that array to SkinInitializer.InitializeData to fill.
 */
using System.Text;

using ProjectTower;
using DialogEdit;
using ProjectTower.texturesheet;

using Microsoft.Xna.Framework;

namespace ProjectTower.player
{
    public class SkinCatalog
    {

        public struct Skin
        {
            public int[] skinIdx;

            public StringBuilder skinName;

            public int[] skinTextureIdx;
            public int[] eyeTextureIdx;

            public bool eyebrows;

            public Vector2 mapVec;

            /// <summary>
            /// Because Skin is a struct, this must be called on the array element itself rather
            /// than on a copy for the data to stay. Texture names become indices here, slot 0 for
            /// male and 1 for female to match the class constants; skinIdx is sized per class but
            /// left at zeros.
            /// </summary>
            public void Init(int idx, string name, string maleTex, string femaleTex, string maleEyeTex, string femaleEyeTex, Vector2 mapVec, bool eyebrows)
            {
                skinIdx = new int[SkinCatalog.SKIN_TOTAL_CLASSES];

                skinName = new StringBuilder(name);
                this.eyebrows = eyebrows;
                this.mapVec = mapVec;

                skinTextureIdx = new int[2];
                eyeTextureIdx = new int[2];

                skinTextureIdx[0] = Textures.GetTextureIdx(maleTex);
                skinTextureIdx[1] = Textures.GetTextureIdx(femaleTex);
                eyeTextureIdx[0] = Textures.GetTextureIdx(maleEyeTex);
                eyeTextureIdx[1] = Textures.GetTextureIdx(femaleEyeTex);
            }
        }

        public const int SKIN_CLASS_MALE = 0;
        public const int SKIN_CLASS_FEMALE = 1;
        public const int SKIN_TOTAL_CLASSES = 2;

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public static Skin[] skin;

        public static StringBuilder[] skinClasses;

        public static void Init()
        {
            skinClasses = new StringBuilder[] { new StringBuilder(LocStrings.GetLocStr(407)),
                                                new StringBuilder(LocStrings.GetLocStr(408))};
            skin = new Skin[14];

            SkinInitializer.InitializeData(skin);
        }

    }
}
