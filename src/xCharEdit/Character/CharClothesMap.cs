/*
 * Maps each cell of a character's base texture to matching cells in up to six clothing textures.
 * Init builds one CharClothesCell per base cell, each with six indices set to -1. SetTex then
 * fills one slot column from a clothing texture's cells. texName remembers which texture each slot
 * was last mapped from, so calling SetTex again with the same name does no work.
 */
using ProjectTower.character.draw;
using System.Linq;
using SheetEdit.TextureSheet;

namespace xCharEdit.Character
{
    public class CharClothesMap
    {
        public const int TEX_BOOTS = 0;
        public const int TEX_ARMOR = 1;
        public const int TEX_GLOVES = 2;
        public const int TEX_BEARD = 3;
        public const int TEX_HAIR = 4;
        public const int TEX_HELM = 5;

        /// <summary>
        /// This is the length of texName and of every texIdx array.
        /// </summary>
        public const int TOTAL_TEX = 6;

        /// <summary>
        /// One entry per cell of the base texture.
        /// Order of the texture slots is:
        /// 0 Boots
        /// 1 Armor
        /// 2 Gloves
        /// 3 Beard
        /// 4 Hair
        /// 5 Helm
        /// </summary>
        public CharClothesCell[] baseTexClothesIdx;

        public bool needsUpdate;

        /// <summary>
        /// baseTexClothesIdx stays null until Init receives a base texture.
        /// </summary>
        public CharClothesMap(CharDraw charDraw)
        {
            texName = new string[TOTAL_TEX];
        }

        public void Init(XTexture baseTex)
        {
            if (baseTex == null)
            {
                return; // Don't init yet
            }

            // The map is rebuilt when it is missing or when the cell count differs, for example a
            // 40-cell base texture replacing a 32-cell one.
            bool init = false;
            if (baseTexClothesIdx == null)
            {
                init = true;
            }
            else
            {
                if (baseTexClothesIdx.Length != baseTex.cell.Length)
                {
                    init = true;
                }
            }

            if (init)
            {
                baseTexClothesIdx = new CharClothesCell[baseTex.cell.Length];

                for (int i = 0; i < baseTexClothesIdx.Length; i++)
                {
                    baseTexClothesIdx[i] = new CharClothesCell();
                }

                // The new cells all hold -1, so the names are cleared as well; otherwise SetTex
                // would see a matching name and skip remapping.
                for (int i = 0; i < texName.Length; i++)
                {
                    texName[i] = null;
                }
            }
        }

        /// <summary>
        /// The name of the texture last mapped into each slot, or null when the slot is empty.
        /// </summary>
        private string[] texName;

        public void SetTex(int idx, XTexture baseTex, XTexture xTex)
        {
            Init(baseTex);

            if (baseTexClothesIdx == null)
            {
                return; // No base texture yet, nothing to map into
            }

            // Removing a texture resets that slot in every base cell to -1.
            if (xTex == null && texName[idx] != null)
            {
                for (int i = 0; i < baseTexClothesIdx.Length; i++)
                    baseTexClothesIdx[i].texIdx[idx] = -1;

                texName[idx] = null;
            }
            else if (xTex != null)
            {
                // Only the name is compared, so a different texture that has the same name is not
                // remapped.
                if (texName[idx] != xTex.name)
                {
                    // It changed.
                    for (int i = 0; i < baseTexClothesIdx.Length; i++)
                        baseTexClothesIdx[i].texIdx[idx] = -1;

                    texName[idx] = xTex.name;

                    for (int i = 0; i < xTex.cell.Length; i++)
                    {
                        // A clothing cell counts only if char_ref is positive and flags is a valid
                        // base cell index. For example, armor cell 7 with flags 3 sets
                        // baseTexClothesIdx[3].texIdx[1] to 7. If two cells share the same flags,
                        // the later one wins.
                        if (xTex.cell[i].char_ref > 0 &&
                            xTex.cell[i].flags > -1 &&
                            xTex.cell[i].flags < baseTexClothesIdx.Length)
                        {
                            baseTexClothesIdx[xTex.cell[i].flags].texIdx[idx] = i;
                        }
                    }
                }
            }
        }

        public class CharClothesCell
        {
            /// <summary>
            /// The cell index for the following textures.
            /// If -1 there is no attribute from that cell.
            /// Order is:
            /// 0 Boots
            /// 1 Armor
            /// 2 Gloves
            /// 3 Beard
            /// 4 Hair
            /// 5 Helm
            /// </summary>
            public int[] texIdx;

            public CharClothesCell()
            {
                texIdx = new int[TOTAL_TEX];

                for (int i = 0; i < texIdx.Length; i++)
                    texIdx[i] = -1;
            }
        }
    }
}
