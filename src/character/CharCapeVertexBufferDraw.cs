/*
 * Renders a character's cape as a textured mesh of 18 nodes, in three columns of six, drawn as
 * indexed triangles through a BasicEffect rather than as sprites. Init builds the static index
 * lists and the effect once. Each frame, callers place every node with SetNode, then DrawCloth
 * turns the nodes into centred vertices and draws a front and a back textured pass, optional debug
 * lines and three bit sprites. All state is static, so one cape's SetNode calls and draw must
 * finish before the next cape starts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MapEdit;
using MonsterEdit.monsters;
using ProjectTower.debug;
using ProjectTower.director;
using SheetEdit.TextureSheet;

namespace ProjectTower.character {
    public class CharCapeVertexBufferDraw {
        const int TOTAL_VERTICES = 18;
        const int TOTAL_INDICES = 60;

        /// <summary>
        /// Screen-space node positions set by SetNode; nodes 0-5, 6-11 and 12-17 are the three
        /// columns.
        /// </summary>
        private static Vector2[] locs;
        private static VertexPositionColorTexture[] vertex;
        private static short[] frontIndices;
        private static short[] backIndices;

        private static BasicEffect effect;
        private static GraphicsDevice dev;
        private static VertexBuffer vb;
        static public Vector2 screenSize;

        static public void Init(GraphicsDevice gd) {
            locs = new Vector2[TOTAL_VERTICES];
            vertex = new VertexPositionColorTexture[TOTAL_VERTICES];
            
            // Each three indices form one triangle, two per quad, covering the 10 quads between
            // neighbouring columns; the back list holds the front triangles in reversed winding
            // order, e.g. 17,16,11 against 11,16,17.
            backIndices = new short[60] { 
                17,16,11, 
                11,16,10, 
                16,15,10, 
                10,15,9, 
                15,14,9, 
                9,14,8,
                14,13,8,
                8,13,7,
                13,12,7,
                7,12,6,
                11,10,5,
                5,10,4,
                10,9,4,
                4,9,3,
                9,8,3,
                3,8,2,
                8,7,2,
                2,7,1,
                7,6,1,
                1,6,0
            };

            frontIndices = new short[60] { 
                5,10,11, 
                5,4,10, 
                4,9,10, 
                4,3,9, 
                3,8,9, 
                3,2,8,
                2,7,8,
                2,1,7,
                1,6,7,
                1,0,6,
                11,16,17,
                11,10,16,
                10,15,16,
                10,9,15,
                9,14,15,
                9,8,14,
                8,13,14,
                8,7,13,
                7,12,13,
                7,6,12
            };
            

            dev = gd;

            effect = new BasicEffect(dev);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = true;
            // The camera at z=10 looks at the origin, so vertices at z=0 sit inside the 1-300
            // depth range; the orthographic size equals the screen size, so one unit is one pixel.
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 10), new Vector3(0), Vector3.Up);
            effect.World = Matrix.Identity;
            effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1, 300);

            vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), TOTAL_VERTICES, BufferUsage.None); 
        }

        static public void SetProjection(Vector2 size) {
            screenSize = size;
            effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1, 300);
        }

        /// <summary>
        /// Maps a top-left, Y-down screen position into the centred, Y-up projection space: on a
        /// 1280x720 screen, (0,0) becomes (-640,360). The colour written by SetNode is kept. In
        /// this class screenSize is assigned only by SetProjection.
        /// </summary>
        static public void SetVertex(int idx, Vector2 loc, Vector2 uv) {

            vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X / 2, -loc.Y + screenSize.Y / 2, 0), vertex[idx].Color, uv);
            
        }

        /// <summary>
        /// b is capped at 1 but not floored; alpha loses four times gore and is floored at 0, so
        /// alpha 1 with gore 0.1 gives 0.6 and gore 0.25 or more gives 0; tint always makes it 0.
        /// </summary>
        static public void SetNode(int idx, Vector2 loc, float b, float alpha, float gore, bool tint) {
            if (b > 1) b = 1;
            
            if (gore > 0) {
                alpha -= gore * 4;
            }
            if (alpha < 0) {
                alpha = 0;
            }
            if (tint) {
                alpha = 0;
            }
            locs[idx] = loc;
            
            vertex[idx].Color = new Color(b, b, b,alpha);
        }

        static public void DrawCloth(Character c, XTexture xTex, XSprite frontXs, XSprite backXs, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint, bool fore, bool foreOnly) {

            // Without fore the bits are drawn first so the cloth covers them; with fore they are
            // drawn after the cloth.
            if (!fore) {
                DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);
            }

            SpriteTools.End();
            if (!foreOnly) {
                for (int a = 0; a < TOTAL_VERTICES; a++) {
                    // U picks the column (0, half or full source width) and V the row in fifths of
                    // the height: node 8, column 1 row 2, gets srcRect.X + 0.5 × Width and
                    // srcRect.Y + 0.4 × Height, then both are divided by the texture size.
                    SetVertex(a, locs[a], new Vector2((float)(a / 6) / 2 * frontXs.srcRect.Width + frontXs.srcRect.X, (float)((a % 6) / 5.0f) * frontXs.srcRect.Height + frontXs.srcRect.Y) / new Vector2(xTex.texture.Width, xTex.texture.Height));
                }
                effect.Texture = xTex.texture;

                foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                    pass.Apply();
                    dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertex, 0, TOTAL_VERTICES, frontIndices, 0, 20);
                }
            }


            // The back pass runs even when foreOnly skips the front, reusing the node positions
            // and colours with UVs taken from the back sprite.
            for (int a = 0; a < TOTAL_VERTICES; a++) {
                SetVertex(a, locs[a], new Vector2((float)(a / 6) / 2 * backXs.srcRect.Width + backXs.srcRect.X, (float)((a % 6) / 5.0f) * backXs.srcRect.Height + backXs.srcRect.Y) / new Vector2(xTex.texture.Width, xTex.texture.Height));
            }
            effect.Texture = xTex.texture;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                pass.Apply();
                dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertex, 0, TOTAL_VERTICES, backIndices, 0, 20);
            }


            SpriteTools.BeginAlpha();
            // Debug outline made of 1x1 texels stretched into lines: each node gets one line to
            // the following node in its column, except each column's sixth node; nodes in the
            // first two columns also get one to the same row of the next column.
            if (DebugMgr.showCol) {
                for (int idx = 0; idx < 3; idx++) {
                    for (int a = 0; a < 6; a++) {

                        if ((a + 1) % 6 != 0) {
                            SpriteTools.sprite.Draw(Game1.nullTex, locs[a + idx * 6], new Rectangle(0, 0, 1, 1), Color.White, Trig.GetAngle(locs[idx * 6 + a + 1], locs[idx * 6 + a]), new Vector2(0, .5f), new Vector2((locs[idx * 6 + a + 1] - locs[idx * 6 + a]).Length(), 1), SpriteEffects.None, 1);
                        }
                        if (idx < 2) {
                            SpriteTools.sprite.Draw(Game1.nullTex, locs[a + idx * 6], new Rectangle(0, 0, 1, 1), Color.White, Trig.GetAngle(locs[(idx + 1) * 6 + a], locs[idx * 6 + a]), new Vector2(0, .5f), new Vector2((locs[(idx + 1) * 6 + a] - locs[idx * 6 + a]).Length(), 1), SpriteEffects.None, 1);
                        }
                    }
                }
            }

            //DRAW BITS (under feet)
            if (fore) {
                DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);
            }

            // Leaves the batch in the state needed next: gore above -1, including 0, starts the
            // gore effect for the catalog creature; otherwise tint starts the hit tint with the
            // character's hit colour; otherwise a plain alpha batch is restarted.
            MonsterDef cDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
            if (gore > -1) {
                CharEffects.StartGore(gore, cDef.creature);
            } else if (tint) {
                CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
            } else {
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }

        }



        /// <summary>
        /// Draws the bits only when all three indices are 0 or more, using the SetNode alpha rule
        /// from a start of 1. They sit on middle-column nodes 6, 8 and 10, each rotated by the
        /// angle between it and the next node minus 90 degrees, at half the first canned depth; a
        /// face other than 0 draws them flipped.
        /// </summary>
        static private void DrawBits(Character c, XTexture xTex, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint) {
            //draw bits
            if (bit1Idx > -1 && bit2Idx > -1 && bit3Idx > -1) {
                float alpha = 1;
                if (gore > 0) {
                    alpha -= gore * 4;
                }
                if (alpha < 0) {
                    alpha = 0;
                }
                if (tint) {
                    alpha = 0;
                }

                if (c.face == 0) {
                    xTex.Draw(locs[6], bit1Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[7], locs[6]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.Draw(locs[8], bit2Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[9], locs[8]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.Draw(locs[10], bit3Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[11], locs[10]) - Trig.ANGLE_90, 1, 1, 1, alpha);

                } else {
                    xTex.DrawFlipped(locs[6], bit1Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[7], locs[6]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.DrawFlipped(locs[8], bit2Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[9], locs[8]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.DrawFlipped(locs[10], bit3Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[11], locs[10]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                }
            }
        }
    }
}
