/*
 * Draws a character's robe as a textured, vertex-coloured mesh of six points, a left and right
 * point at each of the feet, knees and hips, drawn outside the sprite batch. Init must run first,
 * since all state is static and shared. SetProjection then sets the screen size, and SetNode
 * places each point in screen coordinates with its brightness and alpha. DrawRobe swaps any
 * left/right pair that has crossed and picks texture coordinates from the sprite's source
 * rectangle, mirrored by facing. It then converts positions into the centred orthographic space,
 * draws four triangles, restarts the sprite batch and starts the gore or hit-tint effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using SheetEdit;
using MonsterEdit;
using MonsterEdit.monsters;

namespace ProjectTower.character
{
    public class CharRobeVertexBufferDraw
    {
        /// <summary>
        /// Six points: a left and a right vertex at each of three tiers.
        /// </summary>
        private const int TOTAL_VERTICES = 6;
        /// <summary>
        /// Each tier constant is the index of that tier's left vertex; its right vertex is the next
        /// index.
        /// </summary>
        public const int HIP_TIER = 4;
        public const int KNEE_TIER = 2;
        public const int FOOT_TIER = 0;

        /// <summary>
        /// Even indices are left and odd ones right; the crossing swaps in DrawRobe and the texture
        /// table rely on this pairing.
        /// </summary>
        public const int HIP_RIGHT = 5;
        public const int HIP_LEFT = 4;
        public const int KNEE_RIGHT = 3;
        public const int KNEE_LEFT = 2;
        public const int FOOT_RIGHT = 1;
        public const int FOOT_LEFT = 0;

        /// <summary>
        /// Serves as both SetNode's input and the array that is drawn; DrawRobe overwrites the
        /// positions in place with centred coordinates, so every node is set again before the next
        /// DrawRobe.
        /// </summary>
        static VertexPositionColorTexture[] vertex;

        static BasicEffect effect;
        static GraphicsDevice dev;
        static VertexBuffer vb;
        /// <summary>
        /// Set only by SetProjection; SetVertex uses it to move the origin to the screen centre.
        /// </summary>
        static Vector2 screenSize;
        static short[] indices;

        public static void Init(GraphicsDevice gd)
        {
            vertex = new VertexPositionColorTexture[TOTAL_VERTICES];

            // Four triangles of three indices each.
            indices = new short[(5 - 1) * 3];

            // Two quads, foot-to-knee and knee-to-hip, each split into two triangles along a
            // diagonal.
            indices[0] = 1; indices[1] = 2; indices[2] = 0;
            //vertex[1] -> vertex[2] -> vertex[0]
            indices[3] = 1; indices[4] = 3; indices[5] = 2;
            //vertex[1] -> vertex[3] -> vertex[2]
            indices[6] = 3; indices[7] = 4; indices[8] = 2;
            //vertex[3] -> vertex[4] -> vertex[2]
            indices[9] = 3; indices[10] = 5; indices[11] = 4;
            //vertex[3] -> vertex[5] -> vertex[4]

            dev = gd;

            effect = new BasicEffect(dev);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = true;

            // The camera sits 10 units in front of the z = 0 plane, so the 1 to 300 depth range
            // below contains every vertex.
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            effect.World = Matrix.Identity;
            // The view volume is the screen size centred on the origin, giving one world unit per
            // pixel.
            effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1, 300);

            vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), TOTAL_VERTICES, BufferUsage.None);
        }

        /// <summary>
        /// Call this before SetVertex runs, because SetVertex centres positions with the size
        /// stored here.
        /// </summary>
        public static void SetProjection(Vector2 size)
        {
            screenSize = size;
            effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1, 300);
        }

        public static void SetVertex(int idx, Vector2 loc, Vector2 uv)
        {
            // Flips y upward and centres the origin while keeping the colour from SetNode; on a
            // 1280x720 screen, loc (0, 0) becomes (-640, 360, 0).
            vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X / 2, -loc.Y + screenSize.Y / 2, 0), vertex[idx].Color, uv);
        }

        /// <summary>
        /// Stores one point's raw screen position and colour; the position is converted only later,
        /// inside DrawRobe.
        /// </summary>
        public static void SetNode(int idx, Vector2 loc, float b, float alpha, float gore, bool tint)
        {
            if (b > 1)
                b = 1;
            // Gore fades the robe quickly: alpha 1 with gore 0.1 gives 0.6, and gore 0.25 or more
            // brings it to 0 after the clamp.
            if (gore > 0)
                alpha -= gore * 4;
            if (alpha < 0)
                alpha = 0;
            // During a hit tint the robe vertices are fully transparent.
            if (tint)
                alpha = 0;

            vertex[idx].Position = new Vector3(loc.X, loc.Y, 0);
            vertex[idx].Color = new Color(b, b, b, alpha);
        }

        public static void DrawRobe(Character c, TextureSheet.XTexture xTex, TextureSheet.XSprite xs, float gore, bool tint)
        {
            // The sprite batch is ended before drawing user primitives with the effect.
            SpriteTools.End();

            Vector2 kneeMid = (
                new Vector2(vertex[KNEE_RIGHT].Position.X,
                    vertex[KNEE_RIGHT].Position.Y) +

              new Vector2(vertex[KNEE_LEFT].Position.X,
                    vertex[KNEE_LEFT].Position.Y)
                   ) / 2;
            Vector2 hipMid = (

             new Vector2(vertex[HIP_RIGHT].Position.X,
                    vertex[HIP_RIGHT].Position.Y) +

             new Vector2(vertex[HIP_LEFT].Position.X,
                    vertex[HIP_LEFT].Position.Y)
                        ) / 2;
            float angleFootLeft = Trig.GetAngle(
                new Vector2(vertex[0].Position.X,//foot
                   vertex[0].Position.Y),
                kneeMid);
            float angleFootRight = Trig.GetAngle(
                new Vector2(vertex[1].Position.X,
                   vertex[1].Position.Y),
                kneeMid);

            float angleKneeLeft = Trig.GetAngle(
                new Vector2(vertex[2].Position.X,//knee
                   vertex[2].Position.Y),
                hipMid);
            float angleKneeRight = Trig.GetAngle(
                new Vector2(vertex[3].Position.X,
                   vertex[3].Position.Y),
                hipMid);

            // hipMid * 2 - kneeMid mirrors the knee midpoint through the hip midpoint, giving a
            // point beyond the hips along the thigh line to measure the hip angles from.
            float angleHipLeft = Trig.GetAngle(
                new Vector2(vertex[HIP_LEFT].Position.X,//hip
                   vertex[HIP_LEFT].Position.Y),
                hipMid * 2 - kneeMid);
            float angleHipRight = Trig.GetAngle(
                new Vector2(vertex[HIP_RIGHT].Position.X,
                   vertex[HIP_RIGHT].Position.Y),
                hipMid * 2 - kneeMid);

            // Wraps the difference into about -π to π, so 3.5 becomes about -2.78 and does not
            // cause a swap.
            float dr = angleFootLeft - angleFootRight;
            if (dr > (float)Math.PI) dr = dr - 2 * (float)Math.PI;
            if (dr < -(float)Math.PI) dr = dr + 2 * (float)Math.PI;
            // A positive difference means this pair is on the wrong sides, so only their positions
            // are swapped; their colours stay with the index.
            if (dr > 0)
            {
                Vector2 temp = new Vector2(vertex[0].Position.X, vertex[0].Position.Y);

                vertex[0].Position = new Vector3(vertex[1].Position.X, vertex[1].Position.Y, 0);

                vertex[1].Position = new Vector3(temp.X, temp.Y, 0);
            }

            dr = angleKneeLeft - angleKneeRight;
            if (dr > (float)Math.PI) dr = dr - 2 * (float)Math.PI;
            if (dr < -(float)Math.PI) dr = dr + 2 * (float)Math.PI;
            if (dr > 0)
            {
                Vector2 temp = new Vector2(vertex[2].Position.X, vertex[2].Position.Y);

                vertex[2].Position = new Vector3(vertex[3].Position.X, vertex[3].Position.Y, 0);

                vertex[3].Position = new Vector3(temp.X, temp.Y, 0);
            }

            dr = angleHipLeft - angleHipRight;
            if (dr > (float)Math.PI) dr = dr - 2 * (float)Math.PI;
            if (dr < -(float)Math.PI) dr = dr + 2 * (float)Math.PI;
            if (dr > 0)
            {
                Vector2 temp = new Vector2(vertex[HIP_LEFT].Position.X, vertex[HIP_LEFT].Position.Y);

                vertex[HIP_LEFT].Position = new Vector3(vertex[HIP_RIGHT].Position.X, vertex[HIP_RIGHT].Position.Y, 0);

                vertex[HIP_RIGHT].Position = new Vector3(temp.X, temp.Y, 0);
            }

            for (int i = 0; i < TOTAL_VERTICES; ++i)
            {
                Vector2 uv = new Vector2();

                int j = i;

                // Facing is inverted while upside down, and only a value of 1 mirrors the texture.
                int td = c.face;
                if (c.buffs.GetUpsideDown())
                    td = 1 - td;

                if (td == 1)
                {
                    // Swaps each left/right partner, so 0↔1, 2↔3 and 4↔5, which flips the texture
                    // horizontally.
                    j = 1 - i % 2 + i / 2 * 2;
                }

                // Even slots take the source rectangle's right edge and odd slots its left edge;
                // the feet use the bottom, the knees the vertical centre and the hips the top.
                switch (j)
                {
                    case 0:
                        uv = new Vector2(
                            xs.srcRect.Right,
                            xs.srcRect.Bottom);
                        break;
                    case 1:
                        uv = new Vector2(
                            xs.srcRect.Left,
                            xs.srcRect.Bottom);
                        break;
                    case 2:
                        uv = new Vector2(
                            xs.srcRect.Right,
                            xs.srcRect.Center.Y);
                        break;
                    case 3:
                        uv = new Vector2(
                            xs.srcRect.Left,
                            xs.srcRect.Center.Y);
                        break;
                    case 4:
                        uv = new Vector2(
                            xs.srcRect.Right,
                            xs.srcRect.Top);
                        break;
                    case 5:
                        uv = new Vector2(
                            xs.srcRect.Left,
                            xs.srcRect.Top);
                        break;
                    default:
                        break;
                }

                // Pixel coordinates are divided by the texture size, so a left edge at 64 on a
                // 256-wide texture gives u = 0.25. The position is also converted to centred space
                // here.
                SetVertex(i, new Vector2(vertex[i].Position.X, vertex[i].Position.Y),
                    new Vector2(uv.X / xTex.texture.Width,
                        uv.Y / xTex.texture.Height));
            }

            effect.Texture = xTex.texture;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four triangles are drawn straight from the vertex array through the index list.
                dev.DrawUserIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    vertex,
                    0,
                    TOTAL_VERTICES,
                    indices,
                    0,
                    4);
            }

            // The sprite batch is reopened for the character drawing that follows.
            SpriteTools.BeginAlpha();

            {
                MonsterDef md = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
                // Any gore above -1, including 0, starts the gore effect; -1 or less means none.
                if (gore > -1)
                {
                    ProjectTower.director.CharEffects.StartGore(gore, md.creature);
                }
                else if (tint)
                {
                    ProjectTower.director.CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
                }
                else
                {
                    // With neither gore nor tint, the sprite batch is just restarted in its plain
                    // alpha mode.
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
            }
        }

    }
}
