/*
 * Draws a cape as a textured mesh of 18 nodes in three rows of six, with arrays, an effect and a
 * device kept in static fields shared by every call, so Init must run first. Nodes arrive through
 * SetNode. DrawCloth turns them into world-space vertices and draws a front and a back sprite as
 * indexed triangle lists while the sprite batch is suspended. It then places optional bits and
 * sets the batch up for gore, hit tint or plain alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.character.draw {
	public class CharCapeVertexBufferDraw {
		/// <summary>
		/// Node positions in screen pixels; DrawCloth rebuilds each vertex position from these on
		/// every pass.
		/// </summary>
		private static Vector2[] locs;
		private static VertexPositionColorTexture[] vertex;
		private static short[] frontIndices, backIndices;

		private const int TOTAL_VERTICES = 18;
		private const int TOTAL_INDICES = 60;

		private static BasicEffect effect;
		private static GraphicsDevice dev;
		private static VertexBuffer vb;

		/// <summary>
		/// Read by SetVertex to recentre coordinates; this class assigns it only in SetProjection.
		/// </summary>
		public static Vector2 screenSize;

		public static void Init(GraphicsDevice gd) {
			locs = new Vector2[TOTAL_VERTICES];
			vertex = new VertexPositionColorTexture[TOTAL_VERTICES];
			// Both lists cover the same ten quads between neighbouring rows with reversed winding,
			// 20 triangles each, so with back-face culling each quad is shown by at most one of
			// the two draws.
			backIndices = new short[] {
				17, 16, 11,
				11, 16, 10,
				16, 15, 10,
				10, 15, 9,
				15, 14, 9,
				9, 14, 8,
				14, 13, 8,
				8, 13, 7,
				13, 12, 7,
				7, 12, 6,
				11, 10, 5,
				5, 10, 4,
				10, 9, 4,
				4, 9, 3,
				9, 8, 3,
				3, 8, 2,
				8, 7, 2,
				2, 7, 1,
				7, 6, 1,
				1, 6, 0
			};
			frontIndices = new short[] {
				5, 10, 11,
				5, 4, 10,
				4, 9, 10,
				4, 3, 9,
				3, 8, 9,
				3, 2, 8,
				2, 7, 8,
				2, 1, 7,
				1, 6, 7,
				1, 0, 6,
				11, 16, 17,
				11, 10, 16,
				10, 15, 16,
				10, 9, 15,
				9, 14, 15,
				9, 8, 14,
				8, 13, 14,
				8, 7, 13,
				7, 12, 13,
				7, 6, 12
			};
			dev = gd;

			effect = new BasicEffect(dev);
			effect.VertexColorEnabled = true;
			effect.TextureEnabled = true;
			effect.View = Matrix.CreateLookAt(new Vector3( 0.0f, 0.0f, 10.0f ), Vector3.Zero, Vector3.Up);
			effect.World = Matrix.Identity;
			effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1f, 300f);
			vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), TOTAL_VERTICES, BufferUsage.None);
		}

		public static void SetProjection(Vector2 size) {
			screenSize = size;
			effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1f, 300f);
		}

		public static void SetVertex(int idx, Vector2 loc, Vector2 uv) {
			// Maps screen pixels (origin top-left, Y down) to centred world units with Y up,
			// keeping the colour SetNode stored; with screenSize 1280x720, pixel (0, 0) becomes
			// (-640, 360).
			vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X/2, -loc.Y + screenSize.Y/2, 0), vertex[idx].Color, uv);
		}

		/// <summary>
		/// Brightness is capped at 1, alpha fades by four times gore and stops at 0, and a hit tint
		/// hides the node; alpha 1 with gore 0.1 gives 0.6, and with gore 0.3 it clamps to 0.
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
		/// With fore false the bits are drawn before the cloth, underneath it; with fore true they
		/// go on top afterwards. foreOnly skips only the front sprite, and the back sprite is
		/// always drawn.
		/// </summary>
		public static void DrawCloth(Character c, SheetEdit.TextureSheet.XTexture xTex, SheetEdit.TextureSheet.XSprite frontXs, SheetEdit.TextureSheet.XSprite backXs, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint, bool fore, bool foreOnly) {
			if (!fore)
				DrawBits(c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint);

			SpriteTools.End();

			if (!foreOnly) {
				for (int n = 0; n < TOTAL_VERTICES; n++) {
					// U is 0, 0.5 or 1 by row and V steps in fifths along a row; node 13 (row 2,
					// position 1) samples the right edge of the sprite rectangle at a fifth of its
					// height.
					SetVertex(n, locs[n], new Vector2(n/6/2f * frontXs.srcRect.Width + frontXs.srcRect.X, n%6/5f * frontXs.srcRect.Height + frontXs.srcRect.Y) / new Vector2(xTex.texture.Width,xTex.texture.Height));
				}

				effect.Texture = xTex.texture;
				foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
					pass.Apply();
					dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
						vertex, 0, TOTAL_VERTICES,
						frontIndices, 0, 10*2, VertexPositionColorTexture.VertexDeclaration);
				}
			}
			for (int n = 0; n < TOTAL_VERTICES; n++) {
				SetVertex(n, locs[n], new Vector2(n/6/2f * backXs.srcRect.Width + backXs.srcRect.X, n%6/5f * backXs.srcRect.Height + backXs.srcRect.Y) / new Vector2(xTex.texture.Width,xTex.texture.Height));
			}

			effect.Texture = xTex.texture;
			foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
				pass.Apply();
				dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
					vertex, 0, TOTAL_VERTICES,
					backIndices, 0, 10*2, VertexPositionColorTexture.VertexDeclaration);
			}

			SpriteTools.BeginAlpha();

			// Debug overlay: a stretched 1x1 texel draws white lines along each row, stopping at
			// its sixth node, and down to the next row for the first two rows.
			if (ProjectTower.debug.DebugMgr.showCol) {
				for (int lay = 0; lay < TOTAL_VERTICES/6; lay++) {
					for (int idx = 0; idx < 6; idx++) {
						if ( (idx+1)%6 != 0 ) {
							SpriteTools.sprite.Draw( Game1.nullTex, locs[idx + lay*6], new Rectangle( 0, 0, 1, 1 ), Color.White, Trig.GetAngle( locs[lay*6 + idx + 1],locs[lay*6 + idx] ), new Vector2( 0, 0.5f ), new Vector2( (locs[lay*6 + idx + 1] - locs[lay*6 + idx]).Length(), 1 ), SpriteEffects.None, 1f );
						}
						if (lay < 2) {
							SpriteTools.sprite.Draw( Game1.nullTex, locs[idx + lay*6], new Rectangle( 0, 0, 1, 1 ), Color.White, Trig.GetAngle( locs[(lay+1)*6 + idx],locs[lay*6 + idx] ), new Vector2( 0, 0.5f ), new Vector2( (locs[(lay+1)*6 + idx] - locs[lay*6 + idx]).Length(), 1 ), SpriteEffects.None, 1f );
						}
					}
				}
			}

			if (fore)
				DrawBits( c, xTex, bit1Idx, bit2Idx, bit3Idx, gore, tint );

			MonsterEdit.monsters.MonsterDef monDef = MonsterEdit.monsters.MonsterCatalog.catalog[ c.monsterIdx ];

			// Gore of 0 or more starts the gore effect; anything lower restarts the batch with hit
			// tint or plain alpha.
			if (gore > -1) {
				CharEffects.StartGore( gore, monDef.creature );
			}
			else {
				if (tint) {
					CharEffects.StartHitTint( c.update.hitR, c.update.hitG, c.update.hitB, c.update.hitP );
				}
				else {
					SpriteTools.End();
					SpriteTools.BeginAlpha();
				}
			}
		}

		/// <summary>
		/// Draws only when all three bit indices are non-negative; the bits sit on middle-row nodes
		/// 6, 8 and 10, each turned by the angle toward the next node less a quarter turn, mirrored
		/// when face is not 0.
		/// </summary>
		private static void DrawBits(Character c, SheetEdit.TextureSheet.XTexture xTex, int bit1Idx, int bit2Idx, int bit3Idx, float gore, bool tint) {
			if (bit1Idx > -1 && bit2Idx > -1 && bit3Idx > -1) {
				float alpha = 1;
				if (gore > 0) alpha -= gore * 4;
				if (alpha < 0) alpha = 0;
				if (tint) alpha = 0;
				if (c.face == 0) {
					xTex.Draw( locs[6], bit1Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[7], locs[6] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.Draw( locs[8], bit2Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[9], locs[8] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.Draw( locs[10], bit3Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[11], locs[10] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
				}
				else {
					xTex.DrawFlipped( locs[6], bit1Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[7], locs[6] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.DrawFlipped( locs[8], bit2Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[9], locs[8] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
					xTex.DrawFlipped( locs[10], bit3Idx, new Vector2(1, 1)*ScrollManager.cannedDepth[0]*0.5f, Trig.GetAngle( locs[11], locs[10] ) - MathHelper.PiOver2, 1, 1, 1, alpha );
				}
			}
		}
	}
}
