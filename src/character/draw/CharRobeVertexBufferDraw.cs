/*
 * Draws a robe as six nodes in foot, knee and hip pairs joined into four textured triangles, with
 * all state in static fields and Init required first. SetNode writes raw screen positions straight
 * into the vertex array. DrawRobe puts each pair in a fixed order, maps the sprite rectangle onto
 * the nodes, converts positions in place to centred world space and draws them while the sprite
 * batch is ended.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.director;

namespace ProjectTower.character.draw {
	public class CharRobeVertexBufferDraw {
		private static VertexPositionColorTexture[] vertex;
		private const int TOTAL_VERTICES = 6;
		private static BasicEffect effect;
		private static GraphicsDevice dev;
		private static VertexBuffer vb;

		/// <summary>
		/// Each tier is the lower index of its pair; even indices are named left and odd ones
		/// right.
		/// </summary>
		public const int HIP_TIER = 4;
		public const int KNEE_TIER = 2;
		public const int FOOT_TIER = 0;
		public const int HIP_RIGHT = 5;
		public const int HIP_LEFT = 4;
		public const int KNEE_RIGHT = 3;
		public const int KNEE_LEFT = 2;
		public const int FOOT_RIGHT = 1;
		public const int FOOT_LEFT = 0;

		private static Vector2 screenSize;

		private static short[] indices;

		public static void Init(GraphicsDevice gd) {
			vertex = new VertexPositionColorTexture[6];
			// Four triangles: two for the foot-to-knee quad and two for the knee-to-hip quad.
			indices = new short[] {
				1, 2, 0,
				1, 3, 2,
				3, 4, 2,
				3, 5, 4
			};
			dev = gd;

			effect = new BasicEffect(dev);
			effect.VertexColorEnabled = true;
			effect.TextureEnabled = true;
			effect.View = Matrix.CreateLookAt(new Vector3( 0.0f, 0.0f, 10.0f ), Vector3.Zero, Vector3.Up);
			effect.World = Matrix.Identity;
			effect.Projection = Matrix.CreateOrthographic(ScrollManager.screenSize.X, ScrollManager.screenSize.Y, 1f, 300f);
			vb = new VertexBuffer(dev, typeof(VertexPositionColorTexture), 6, BufferUsage.None);
		}

		public static void SetProjection(Vector2 size) {
			screenSize = size;
			effect.Projection = Matrix.CreateOrthographic(size.X, size.Y, 1f, 300f);
		}
		
		public static void SetVertex(int idx, Vector2 loc, Vector2 uv) {
			vertex[idx] = new VertexPositionColorTexture(new Vector3(loc.X - screenSize.X/2, -loc.Y + screenSize.Y/2, 0), vertex[idx].Color, uv);
		}

		public static void SetNode(int idx, Vector2 loc, float b, float alpha, float gore, bool tint) {
			if (b > 1f) b = 1f;
			if (gore > 0) alpha -= gore * 4;
			if (alpha < 0) alpha = 0;
			if (tint) alpha = 0;
			// Positions stay in screen pixels here; DrawRobe converts them in place, so all six
			// nodes must be set again before the next DrawRobe.
			vertex[idx].Position = new Vector3(loc.X, loc.Y, 0);
			vertex[idx].Color = new Color(b, b, b, alpha);
		}

		public static void DrawRobe(Character c, SheetEdit.TextureSheet.XTexture xTex, SheetEdit.TextureSheet.XSprite xs, float gore, bool tint) {
			SpriteTools.End();

			// hipright is the midpoint of nodes 4 and 5 and kneeleft of nodes 2 and 3; the pair
			// angles below are measured toward these points.
			Vector2 hipright = new Vector2(vertex[4].Position.X + vertex[5].Position.X, vertex[4].Position.Y + vertex[5].Position.Y) / 2;
			Vector2 kneeleft = new Vector2(vertex[2].Position.X + vertex[3].Position.X, vertex[2].Position.Y + vertex[3].Position.Y) / 2;
			float a = Trig.GetAngle( new Vector2(vertex[0].Position.X, vertex[0].Position.Y), kneeleft );
			float b = Trig.GetAngle( new Vector2(vertex[1].Position.X, vertex[1].Position.Y), kneeleft );
			float d = Trig.GetAngle( new Vector2(vertex[2].Position.X, vertex[2].Position.Y), hipright );
			float e = Trig.GetAngle( new Vector2(vertex[3].Position.X, vertex[3].Position.Y), hipright );
			float f = Trig.GetAngle( new Vector2(vertex[5].Position.X, vertex[5].Position.Y), kneeleft );
			float g = Trig.GetAngle( new Vector2(vertex[4].Position.X, vertex[4].Position.Y), kneeleft );
			// The difference is wrapped into the range -pi to pi before its sign is read; with a =
			// 3.0 and b = -3.0, h is 6.0, wrapped to about -0.28, so no swap happens.
			float h = a - b;
			if (h > MathHelper.Pi)
				h -= MathHelper.TwoPi;
			if (h < -MathHelper.Pi)
				h += MathHelper.TwoPi;
			// Swapping when h is positive puts the foot pair in one fixed angular order around the
			// knee midpoint, whatever order the nodes came in.
			if (h > 0) {
				Vector2 tempLoc = new Vector2(vertex[0].Position.X, vertex[0].Position.Y);
				vertex[0].Position = new Vector3(vertex[1].Position.X, vertex[1].Position.Y, 0);
				vertex[1].Position = new Vector3(tempLoc.X, tempLoc.Y, 0);
			}
			float i = d - e;
			if (i > MathHelper.Pi)
				i -= MathHelper.TwoPi;
			if (i < -MathHelper.Pi)
				i += MathHelper.TwoPi;
			// The knee pair is ordered the same way around the hip midpoint.
			if (i > 0) {
				Vector2 tempLoc = new Vector2(vertex[2].Position.X, vertex[2].Position.Y);
				vertex[2].Position = new Vector3(vertex[3].Position.X, vertex[3].Position.Y, 0);
				vertex[3].Position = new Vector3(tempLoc.X, tempLoc.Y, 0);
			}
			float k = f - g;
			if (k > MathHelper.Pi)
				k -= MathHelper.TwoPi;
			if (k < -MathHelper.Pi)
				k += MathHelper.TwoPi;
			// This swap of the hip pair is decided from the hip angles f and g, taken toward the
			// knee midpoint below them, so the pair is compared in reverse order.
			if (k > 0) {
				Vector2 tempLoc = new Vector2(vertex[4].Position.X, vertex[4].Position.Y);
				vertex[4].Position = new Vector3(vertex[5].Position.X, vertex[5].Position.Y, 0);
				vertex[5].Position = new Vector3(tempLoc.X, tempLoc.Y, 0);
			}

			for (int idx = 0; idx < 6; idx++) {
				Vector2 node = new Vector2();
				int actualIdx = idx;
				int faceDraw = c.face;
				// Being upside down reverses which way the texture is mirrored.
				if (c.buffs.GetUpsideDown()) {
					faceDraw = 1 - faceDraw;
				}
				if (faceDraw == 1) {
					// Swaps each even index with its odd partner (0 with 1, 2 with 3, 4 with 5),
					// mirroring the sprite horizontally.
					actualIdx = 1 - (idx % 2) + (idx / 2) * 2;
				}

				// Even nodes take the right edge of the sprite and odd ones the left; the foot
				// pair samples the bottom, the knees the middle and the hips the top.
				switch (actualIdx) {
					
					case 0: node = new Vector2(xs.srcRect.Right,xs.srcRect.Bottom); break;
					case 1: node = new Vector2(xs.srcRect.Left,xs.srcRect.Bottom); break;
					case 2: node = new Vector2(xs.srcRect.Right,xs.srcRect.Center.Y); break;
					case 3: node = new Vector2(xs.srcRect.Left,xs.srcRect.Center.Y); break;
					case 4: node = new Vector2(xs.srcRect.Right,xs.srcRect.Top); break;
					case 5: node = new Vector2(xs.srcRect.Left,xs.srcRect.Top); break;
				}
				// Converts the stored screen position in place into world space.
				SetVertex(idx, new Vector2(vertex[idx].Position.X, vertex[idx].Position.Y), new Vector2(node.X / xTex.texture.Width, node.Y / xTex.texture.Height));
			}
			
			effect.Texture = xTex.texture;
			foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
				pass.Apply();
				// Four primitives, one for each triangle in indices.
				dev.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
					vertex, 0, 6,
					indices, 0, 4, VertexPositionColorTexture.VertexDeclaration);
			}

			SpriteTools.BeginAlpha();

			MonsterEdit.monsters.MonsterDef monDef = MonsterEdit.monsters.MonsterCatalog.catalog[ c.monsterIdx ];

			// Gore of 0 or above starts the gore effect; otherwise hit tint or a plain batch
			// restart follows.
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
	}
}
