/*
 * Draws a twelve-node cloth mesh. SetNode stores node positions and shades. DrawCloth converts
 * them to centred world space and draws front and back textured triangle lists while the sprite
 * batch is ended, then restarts the batch for gore, hit tint or plain alpha. Init must run first;
 * it also seeds screenSize, so SetVertex works before any SetProjection call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.character.draw {
	/// <summary>
	/// Cloth made of three rows of four nodes (0-3, 4-7 and 8-11), drawn with a front texture and
	/// then a back texture, using static shared state.
	/// </summary>
	public class CharClothVertexBufferDraw {
		/// <summary>
		/// Screen-pixel node positions that DrawCloth converts into vertex entries on every pass.
		/// </summary>
		private static Vector2[] locs;
		private static VertexPositionColorTexture[] vertex;
		private static short[] frontIndices, backIndices;

		private const int TOTAL_VERTICES = 12;
		private const int TOTAL_INDICES = 36;

		private static BasicEffect effect;
		private static GraphicsDevice dev;
		private static VertexBuffer vb;

		public static Vector2 screenSize;

		public static void Init(GraphicsDevice gd) {
			locs = new Vector2[TOTAL_VERTICES];
			vertex = new VertexPositionColorTexture[TOTAL_VERTICES];
			// Each list covers the same six quads with reversed winding, twelve triangles each, so
			// under back-face culling a quad shows in at most one of the two draws.
			backIndices = new short[] {
				11, 10, 7,
				7, 10, 6,
				10, 9, 6,
				6, 9, 5,
				9, 8, 5,
				5, 8, 4,
				7, 6, 3,
				3, 6, 2,
				6, 5, 2,
				2, 5, 1,
				5, 4, 1,
				1, 4, 0
			};
			frontIndices = new short[] {
				3, 6, 7,
				3, 2, 6,
				2, 5, 6,
				2, 1, 5,
				1, 4, 5,
				1, 0, 4,
				7, 10, 11,
				7, 6, 10,
				6, 9, 10,
				6, 5, 9,
				5, 8, 9,
				5, 4, 8
			};
			dev = gd;

			effect = new BasicEffect(dev);
			effect.VertexColorEnabled = true;
			effect.TextureEnabled = true;
			effect.View = Matrix.CreateLookAt(new Vector3( 0.0f, 0.0f, 10.0f ), Vector3.Zero, Vector3.Up);
			effect.World = Matrix.Identity;
			effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1f, 300f);
			screenSize = ScrollManager.screenSize;
			vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), TOTAL_VERTICES, BufferUsage.None);
		}

		public static void SetProjection(Vector2 size) {
			screenSize = size;
			effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1f, 300f);
		}

		public static void SetVertex(int idx, Vector2 loc, Vector2 uv) {
			// Recentres screen pixels with Y flipped, keeping the colour from SetNode; with
			// screenSize 800x600, pixel (800, 0) becomes world (400, 300).
			vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X/2, -loc.Y + screenSize.Y/2, 0), vertex[idx].Color, uv);
		}

		/// <summary>
		/// Brightness caps at 1, alpha drops by four times gore and floors at 0, and tint zeroes
		/// it; gore 0.2 on alpha 1 leaves 0.2.
		/// </summary>
		public static void SetNode(int idx, Vector2 loc, float b, float alpha, float gore, bool tint) {
			if (b > 1f) b = 1f;
			if (gore > 0) alpha -= gore*4;
			if (alpha < 0) alpha = 0;
			if (tint) alpha = 0;
			locs[idx] = loc;
			vertex[idx].Color = new Color(b, b, b, alpha);
		}

		/// <summary>
		/// Bits are drawn before the cloth when fore is false and after it when true; both the
		/// front and back sprites are always drawn.
		/// </summary>
		public static void DrawCloth(Character c, SheetEdit.TextureSheet.XTexture xTex, SheetEdit.TextureSheet.XSprite frontXs, SheetEdit.TextureSheet.XSprite backXs, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint, bool fore) {
			if (!fore)
				DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);

			// Ends the sprite batch so its queued sprites are flushed before the device is used
			// directly.
			SpriteTools.End();

			for (int n = 0; n < TOTAL_VERTICES; n++) {
				// U is 0, 0.5 and 1 for the rows 0-3, 4-7 and 8-11 across the sprite rectangle; V
				// steps by thirds along each row of four nodes.
				SetVertex(n, locs[n], new Vector2(n/4/2f * frontXs.srcRect.Width + frontXs.srcRect.X, n%4/3f * frontXs.srcRect.Height + frontXs.srcRect.Y) / new Vector2(xTex.texture.Width,xTex.texture.Height));
			}

			effect.Texture = xTex.texture;
			foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
				pass.Apply();
				// Passing TOTAL_VERTICES as the primitive count works because each index list
				// holds exactly twelve triangles.
				dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
					vertex, 0, TOTAL_VERTICES,
					frontIndices, 0, TOTAL_VERTICES, VertexPositionColorTexture.VertexDeclaration);
			}
			for (int n = 0; n < TOTAL_VERTICES; n++) {
				SetVertex(n, locs[n], new Vector2(n/4/2f * backXs.srcRect.Width + backXs.srcRect.X, n%4/3f * backXs.srcRect.Height + backXs.srcRect.Y) / new Vector2(xTex.texture.Width,xTex.texture.Height));
			}

			// The effect still holds the texture set for the front pass, so it is not assigned
			// again.
			foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
				pass.Apply();
				dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
					vertex, 0, TOTAL_VERTICES,
					backIndices, 0, TOTAL_VERTICES, VertexPositionColorTexture.VertexDeclaration);
			}


			SpriteTools.BeginAlpha();

			if (fore)
				DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);

			MonsterEdit.monsters.MonsterDef monDef = MonsterEdit.monsters.MonsterCatalog.catalog[ c.monsterIdx ];

			// Gore of 0 or above starts the gore effect; lower values pick hit tint or a plain
			// batch restart.
			if (gore > -1) {
				CharEffects.StartGore(gore, monDef.creature);
			}
			else {
				if (tint) {
					CharEffects.StartHitTint(c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP);
				}
				else {
					SpriteTools.End();
					SpriteTools.BeginAlpha();
				}
			}
		}

		/// <summary>
		/// Draws only when all three bit indices are non-negative; the bits go at nodes 6, 7 and 8,
		/// turned by the angles of node pairs 4 and 5, 5 and 6, and 6 and 7, less a quarter turn.
		/// They are mirrored when face is not 0, and their alpha fades as in SetNode.
		/// </summary>
		private static void DrawBits(Character c, SheetEdit.TextureSheet.XTexture xTex, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint) {
			if (bit1Idx > -1 && bit2Idx > -1 && bit3Idx > -1) {
				float alpha = 1;
				if (gore > 0) alpha -= gore * 4;
				if (alpha < 0) alpha = 0;
				if (tint) alpha = 0;
				if (c.face == 0) {
					xTex.Draw( locs[6], bit1Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[5], locs[4] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.Draw( locs[7], bit2Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[6], locs[5] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.Draw( locs[8], bit3Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[7], locs[6] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
				}
				else {
					xTex.DrawFlipped( locs[6], bit1Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[5], locs[4] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.DrawFlipped( locs[7], bit2Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[6], locs[5] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.DrawFlipped( locs[8], bit3Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[7], locs[6] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
				}
			}
		}
	}
}
