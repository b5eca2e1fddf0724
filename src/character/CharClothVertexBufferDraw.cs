/*
 * Renders a 12-node cloth strip as textured triangles through a BasicEffect instead of sprites.
 * Init builds the static index lists and effect and takes the screen size from ScrollManager. Each
 * frame, callers set each node with SetNode, then DrawCloth converts the nodes to centred vertices
 * and draws a front pass and a back pass from the two sprites' source rects. It draws the three
 * bits before or after the cloth and leaves the sprite batch in a gore, tint or plain alpha state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MapEdit;
using MonsterEdit.monsters;
using ProjectTower;
using ProjectTower.director;
using SheetEdit.TextureSheet;

namespace ProjectTower.character {
    /// <summary>
    /// Draws a cloth strip as a 3x4 grid of 12 nodes: indices 0-3, 4-7 and 8-11 are the three columns.
    /// Callers fill every node with SetNode before DrawCloth reads them.
    /// </summary>
    public class CharClothVertexBufferDraw {
        const int TOTAL_VERTICES = 12;
        const int TOTAL_INDICES = 36;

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
            
            // Twelve triangles, two per quad, over the three rows of quads between each pair of
            // neighbouring columns; the back list repeats the front triangles in reversed winding
            // order, e.g. 11,10,7 against 7,10,11.
            backIndices = new short[36] { 
                11,10,7, 
                7,10,6, 
                10,9,6, 
                6,9,5, 
                9,8,5, 
                5,8,4,
                7,6,3,
                3,6,2,
                6,5,2,
                2,5,1,
                5,4,1,
                1,4,0
            };

            frontIndices = new short[36] { 
                3,6,7, 
                3,2,6, 
                2,5,6, 
                2,1,5, 
                1,4,5, 
                1,0,4,
                7,10,11,
                7,6,10,
                6,9,10,
                6,5,9,
                5,8,9,
                5,4,8
            };
            

            dev = gd;

            effect = new BasicEffect(dev);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = true;
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 10), new Vector3(0), Vector3.Up);
            effect.World = Matrix.Identity;
            effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1, 300);
            // Seeding screenSize here lets SetVertex centre vertices before any SetProjection
            // call.
            screenSize = new Vector2(ScrollManager.screenSize.X, ScrollManager.screenSize.Y);

            vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), TOTAL_VERTICES, BufferUsage.None);
            
        }

        /// <summary>
        /// Updates both the centring offset used by SetVertex and the projection, so the two stay
        /// matched.
        /// </summary>
        static public void SetProjection(Vector2 size) {
            screenSize = size;
            effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1, 300);
        }

        /// <summary>
        /// Screen position to centred, Y-up space: on a 1280x720 screen, (1280,720) maps to
        /// (640,-360). The colour set by SetNode is kept.
        /// </summary>
        static public void SetVertex(int idx, Vector2 loc, Vector2 uv) {

            vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X / 2, -loc.Y + screenSize.Y / 2, 0), vertex[idx].Color, uv);

          

        }

        /// <summary>
        /// b is capped at 1 but not floored; alpha loses four times gore, is floored at 0 and
        /// becomes 0 when tint is set: alpha 0.8 with gore 0.05 gives 0.6.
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

        static public void DrawCloth(Character c, XTexture xTex, XSprite frontXs, XSprite backXs, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint, bool fore) {

            if (!fore) {
                DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);
            }

            // This End and the BeginAlpha after the back pass bracket the raw triangle draws.
            SpriteTools.End();
            for (int a = 0; a < TOTAL_VERTICES; a++) {
                // U is 0 for nodes 0-3, half the source width for nodes 4-7 and the full width for
                // nodes 8-11. V steps by a third of the height, so the last node of each column
                // reaches the full source rect height. Both are
                // divided by the texture size to give 0-1 coordinates.
                SetVertex(a, locs[a], new Vector2((float)(a / 4) / 2 * frontXs.srcRect.Width + frontXs.srcRect.X, (float)((a % 4) / 3.0f) * frontXs.srcRect.Height + frontXs.srcRect.Y) / new Vector2(xTex.texture.Width, xTex.texture.Height));
            }
            effect.Texture = xTex.texture;

            for (var pass = 0; pass < effect.CurrentTechnique.Passes.Count; pass++) {
                effect.CurrentTechnique.Passes[pass].Apply();
                // The primitive count passed is TOTAL_VERTICES, 12, which equals the 36 indices
                // divided by three.
                dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertex, 0, TOTAL_VERTICES, frontIndices, 0, TOTAL_VERTICES);
            }

            // The back pass reuses the node positions and colours but takes UVs from the back
            // sprite; the texture set before the front pass is still on the effect.
            for (int a = 0; a < TOTAL_VERTICES; a++) {
                SetVertex(a, locs[a], new Vector2((float)(a / 4) / 2 * backXs.srcRect.Width + backXs.srcRect.X, (float)((a % 4) / 3.0f) * backXs.srcRect.Height + backXs.srcRect.Y) / new Vector2(xTex.texture.Width, xTex.texture.Height));
            }

            foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                pass.Apply();
                dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertex, 0, TOTAL_VERTICES, backIndices, 0, TOTAL_VERTICES);
            }




            SpriteTools.BeginAlpha();

            //DRAW BITS (under feet)
            if (fore) {
                // With fore the bits are drawn over the cloth; otherwise they were already drawn
                // beneath it.
                DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);
            }

            MonsterDef cDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
            // Only gore of -1 or below skips the gore effect, so 0 still starts it; tint is
            // checked only in that case.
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
        /// Draws the bits only when every index is 0 or more, with the SetNode alpha rule starting
        /// from 1. The bits sit on nodes 6, 7 and 8, rotated by the angle between nodes 5 and 4, 6
        /// and 5, and 7 and 6 respectively, minus 90 degrees, and scaled by half the first canned
        /// depth; a face other than 0 draws them flipped.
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
                    xTex.Draw(locs[6], bit1Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[5], locs[4]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.Draw(locs[7], bit2Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[6], locs[5]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.Draw(locs[8], bit3Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[7], locs[6]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                }
                else {
                    xTex.DrawFlipped(locs[6], bit1Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[5], locs[4]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.DrawFlipped(locs[7], bit2Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[6], locs[5]) - Trig.ANGLE_90, 1, 1, 1, alpha);
                    xTex.DrawFlipped(locs[8], bit3Idx, new Vector2(1) * ScrollManager.cannedDepth[0] * .5f, Trig.GetAngle(locs[7], locs[6]) - Trig.ANGLE_90, 1, 1, 1, alpha);

                }
            }
        }
    }
}
