/*
 * Simulates a character's cape, scarf or coat as three six-mass rope simulations and passes the
 * resulting node positions to the cape vertex-buffer drawer. Set places the rope anchors from a
 * body location, rotation and flip, and rebuilds the ropes when the armor's catalog flags change
 * the cape type. Update stores the frame time, and DrawUpdate then spends it in sub-steps before
 * clamping masses to the ground, a maximum segment length, a one-shot force and the leg slope.
 * PrepareForDraw and SetNodes then turn rope positions, kept in units multiplied by scalar, back
 * into world, draw and screen locations.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character.draw;
using ProjectTower.debug;
using ProjectTower.physics;
using ProjectTower.player;
using System;
namespace ProjectTower.character.physics
{
	public class CharCloth
	{
		/// <summary>
		/// Three lines of cloth; rope 0 and rope 2 are anchored by Set, and rope 1 is anchored
		/// between them.
		/// </summary>
		private RopeSimulation[] rope;

		public Vector2 spineConnector;

		private float scalar;

		/// <summary>
		/// Equals LINES * SEGS_PER_LINE, so node index line * 6 + seg covers every mass; seg 0 is
		/// each line's anchor.
		/// </summary>
		private const int BODY_COUNT = 18;

		public const int SEGS_PER_LINE = 6;

		public const int LINES = 3;

		/// <summary>
		/// Goal positions copied in by DrawUpdate, so this lags clothGoalVec by one SetNodes call.
		/// </summary>
		public Vector2[] clothVec;

		public Vector2[] clothGoalVec;

		public Vector2[] clothDrawVec;

		/// <summary>
		/// Previous drawLoc, used for the per-frame shift and as the origin for the preview screen
		/// sizes in SetNodes.
		/// </summary>
		private Vector2 lastDrawLoc;

		public bool active;

		/// <summary>
		/// A zero vector means no force; DrawUpdate applies it once and then clears it.
		/// </summary>
		private Vector2 forceVec;

		public const int CAPE_CAPE = 0;

		public const int CAPE_SCARF = 1;

		public const int CAPE_COAT = 2;

		public int capeType;

		private Vector2 characterLoc;

		/// <summary>
		/// Only values above zero enable the ground clamp.
		/// </summary>
		public float groundY;

		public float legSlope;

		/// <summary>
		/// -1 turns leg collision off; 0 keeps masses at or left of the leg line, and any other
		/// value keeps them at or right of it.
		/// </summary>
		public int legFace;

		/// <summary>
		/// Overwritten, not added to, by Update, and reset to zero once DrawUpdate uses it.
		/// </summary>
		public float updateTime;

		public float capeImpetus;

		public float capeImpetusFrame;

		private int idx;

		private Character c;

		public CharCloth(Character c, int idx)
		{
			this.idx = idx;
			this.c = c;
		}

		public void Init(Vector2 loc)
		{
			characterLoc = loc;
			// The arrays are built only once, so a later Init keeps the current rope state unless
			// rope was set to null first.
			if (rope == null)
			{
				rope = new RopeSimulation[3];
				for (int i = 0; i < rope.Length; i++)
				{
					// The fourth argument is 0.02 for a coat or for slot 1 and 0.03 otherwise, so
					// it depends on capeType at build time.
					rope[i] = new RopeSimulation(6, 0.1f, 1000f, (float)((capeType == 2 || idx == 1) ? 0.0199999995529652 : 0.0299999993294477), 0.5f, new Vector2(0f, 10f), 0.9f, 100f, 0.2f, 2f, -1.5f);
				}
				clothVec = new Vector2[BODY_COUNT];
				clothGoalVec = new Vector2[BODY_COUNT];
				clothDrawVec = new Vector2[BODY_COUNT];
			}
			active = true;
		}

		public void Update()
		{
			updateTime = Game1.frameTime;
			if (capeImpetusFrame > 0f)
			{
				capeImpetusFrame -= Game1.frameTime;
			}
		}

		public void DrawUpdate()
		{
			// With no frame time since the last Update, drawing again does not advance the cloth.
			if (updateTime <= 0f)
			{
				return;
			}
			if (capeImpetusFrame > 0f)
			{
				for (int i = 0; i < rope.Length; i++)
				{
					// Only the first half of each line (masses 0 to 2) gets the impetus; for
					// example, traj.X = 200 gives 0.6, so a velocity of 0.2 rises to 0.6 and 0.9
					// stays.
					for (int j = 0; j < rope[i].masses.Length / 2; j++)
					{
						float impetusVel = c.traj.X * 0.003f;
						if (c.traj.X > 0f)
						{
							if (rope[i].masses[j].vel.X < impetusVel)
							{
								rope[i].masses[j].vel.X = impetusVel;
							}
						}
						else if (rope[i].masses[j].vel.X > impetusVel)
						{
							rope[i].masses[j].vel.X = impetusVel;
						}
					}
				}
			}
			scalar = 0.002f;
			float stepTime = updateTime;
			updateTime = 0f;
			// Each sub-step is at most 0.008 s; for example, 0.0167 s gives (int)2.08 + 1 = 3
			// steps of about 0.0056 s each.
			int steps = (int)(stepTime / 0.0080000003f) + 1;
			if (steps != 0)
			{
				stepTime /= (float)steps;
			}
			for (int step = 0; step < steps; step++)
			{
				for (int line = 0; line < rope.Length; line++)
				{
					rope[line].Operate(stepTime);
				}
			}
			// clothVec takes the goals from the previous SetNodes before SetNodes writes new ones.
			for (int m = 0; m < clothVec.Length; m++)
			{
				clothVec[m] = clothGoalVec[m];
			}
			for (int line = 0; line < rope.Length; line++)
			{
				for (int seg = 1; seg < rope[line].masses.Length; seg++)
				{
					// groundY is a world value, so it is scaled to compare with mass positions.
					if (groundY > 0f && rope[line].masses[seg].pos.Y > groundY * scalar)
					{
						rope[line].masses[seg].pos.Y = groundY * scalar;
					}
					// The segment is measured in world units; a 40-unit segment is pulled back
					// along its own direction to 30 (20 for a coat), and velocity is left
					// unchanged.
					Vector2 segment = (rope[line].masses[seg].pos - rope[line].masses[seg - 1].pos) / scalar;
					float maxLen = 30f;
					if (capeType == 2)
					{
						maxLen = 20f;
					}
					if (segment.LengthSquared() > maxLen * maxLen)
					{
						segment.Normalize();
						rope[line].masses[seg].pos = rope[line].masses[seg - 1].pos + segment * maxLen * scalar;
					}
				}
			}
			if (forceVec.X != 0f || forceVec.Y != 0f)
			{
				for (int line = 0; line < rope.Length; line++)
				{
					for (int seg = 1; seg < 3; seg++)
					{
						// Pushes masses 1 and 2 away from the force point, with a strength of 6
						// for mass 1 and 3 for mass 2.
						Vector2 push = rope[line].masses[seg].pos - forceVec * scalar;
						if (push.LengthSquared() > 0f)
						{
							push.Normalize();
							rope[line].masses[seg].vel += push * (float)(6.0 / (float)seg);
						}
					}
				}
				forceVec.X = (forceVec.Y = 0f);
			}
			// Leg collision runs only in slot 0; a cape clamps all three lines, while other types
			// clamp only the middle line.
			if (idx == 0 && legFace > -1)
			{
				if (legSlope > 0.5f)
				{
					legSlope = 0.5f;
				}
				if (legSlope < -0.5f)
				{
					legSlope = -0.5f;
				}
				int firstLine = 1;
				int lastLine = 2;
				if (capeType == 0)
				{
					firstLine = 0;
					lastLine = 3;
				}
				for (int line = firstLine; line < lastLine; line++)
				{
					Vector2 ropeConnectionPos = rope[line].ropeConnectionPos;
					for (int seg = 1; seg < rope[line].masses.Length; seg++)
					{
						// The limit leans with distance below the anchor; for example, 0.08 scaled
						// units (40 world) at slope 0.5 shifts it 0.04 (20 world).
						float slopeOffset = (rope[line].masses[seg].pos - ropeConnectionPos).Y * legSlope;
						if (capeType == 0)
						{
							// For a cape, the line on the facing side gets half the lean.
							if (legFace == 0)
							{
								if (line == 0)
								{
									slopeOffset *= 0.5f;
								}
							}
							else if (line == 2)
							{
								slopeOffset *= 0.5f;
							}
						}
						// Masses 2 and 5 are pushed in 5 world units and masses 3 and 4 are pushed
						// in 10, while mass 1 has no inset.
						float inset = 0f;
						if (seg == 2 || seg == 5)
						{
							inset = (float)(5.0 * scalar);
						}
						if (seg == 3 || seg == 4)
						{
							inset = (float)(10.0 * scalar);
						}
						Vector2 prevPos = rope[line].masses[seg].pos;
						if (legFace == 0)
						{
							if (rope[line].masses[seg].pos.X > ropeConnectionPos.X + slopeOffset - inset)
							{
								rope[line].masses[seg].pos.X = ropeConnectionPos.X + slopeOffset - inset;
							}
						}
						else if (rope[line].masses[seg].pos.X < ropeConnectionPos.X + slopeOffset + inset)
						{
							rope[line].masses[seg].pos.X = ropeConnectionPos.X + slopeOffset + inset;
						}
						// Only X is clamped, so the correction's Y is always zero; the X shift
						// becomes velocity at a factor of 30, capped at ±0.7 so a large snap does
						// not fling the cloth.
						Vector2 correction = (rope[line].masses[seg].pos - prevPos) * 30f;
						if (correction.X > 0.7f)
						{
							correction.X = 0.7f;
						}
						if (correction.X < -0.7f)
						{
							correction.X = -0.7f;
						}
						rope[line].masses[seg].vel += correction;
					}
				}
			}
		}

		public void SetNodes(float alpha, float gore)
		{
			for (int i = 0; i < rope.Length; i++)
			{
				for (int j = 0; j < rope[i].masses.Length; j++)
				{
					// Matches the node layout used by the vertex buffer and PrepareForDraw.
					int node = i * 6 + j;
					clothGoalVec[node] = rope[i].masses[j].pos / scalar;
					// Replaces a NaN lagged position with the goal; anchors (j = 0) are skipped.
					if (j > 0 && float.IsNaN(clothVec[node].X))
					{
						clothVec[node] = clothGoalVec[node];
					}
					Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(clothDrawVec[node], 0);
					// Preview render sizes place the cloth relative to lastDrawLoc instead of the
					// scrolling map.
					if (CharCapeVertexBufferDraw.screenSize.X == 256f && CharCapeVertexBufferDraw.screenSize.Y == 256f)
					{
						screenLoc = new Vector2(128f, 192f) + clothDrawVec[node] - lastDrawLoc;
					}
					else if (CharCapeVertexBufferDraw.screenSize.X == 280f && CharCapeVertexBufferDraw.screenSize.Y == 320f)
					{
						float menuProg = 0f;
						Player player = PlayerMgr.player[0];
						int curLev = player.menuMgr.curLev;
						// The unsigned comparisons match curLev 6 to 8 or 13 to 14.
						if ((uint)(curLev - 6) <= 2u || (uint)(curLev - 13) <= 1u)
						{
							menuProg = Trig.GetCosProg(player.menuMgr.menuLevel[player.menuMgr.curLev].alpha);
						}
						// At menuProg 0, the origin is (150, 280) with scale 2.25; at 1, it is
						// (170, 400) with scale 3.25.
						screenLoc = new Vector2(CharCapeVertexBufferDraw.screenSize.X / 2f + 10f + menuProg * 20f, CharCapeVertexBufferDraw.screenSize.Y - 40f + 120f * menuProg) + (clothDrawVec[node] - lastDrawLoc) * (2.25f + menuProg);
					}
					CharCapeVertexBufferDraw.SetNode(i * 6 + j, screenLoc, 1f, alpha, gore, tint: false);
					// The debug view draws each mass as a dot and each segment as a 2-pixel line
					// at the segment's angle.
					if (DebugMgr.showCol)
					{
						Mass mass = rope[i].masses[j];
						SpriteTools.sprite.Draw(Game1.nullTex, MapEdit.ScrollManager.GetScreenLoc(mass.pos / scalar, 0), new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(0.5f, 0.5f), 2f, SpriteEffects.None, 1f);
						if (j > 0)
						{
							Mass prevMass = rope[i].masses[j - 1];
							SpriteTools.sprite.Draw(Game1.nullTex, MapEdit.ScrollManager.GetScreenLoc((prevMass.pos + mass.pos) / 2f / scalar, 0), new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), Trig.GetAngle(prevMass.pos, mass.pos), new Vector2(0.5f, 0.5f), new Vector2((prevMass.pos - mass.pos).Length() / scalar * MapEdit.ScrollManager.cannedDepth[0], 2f), SpriteEffects.None, 1f);
						}
					}
				}
			}
		}

		internal void Set(Vector2 characterLoc, Vector2 location, float rotation, bool flip, int idx, CharEquipment armor)
		{
			this.characterLoc = characterLoc;
			Vector2 baseLoc = location;
			// Pass 0 sets rope 0 and pass 1 sets rope 2, and the sides are swapped when the
			// character is not flipped.
			for (int i = 0; i < 2; i++)
			{
				int side = i;
				if (!flip)
				{
					side = 1 - side;
				}
				Vector2 offset = default(Vector2);
				// The parameter idx shadows the field; only its values 12 to 17 set an offset, and
				// any other value leaves the offset at zero.
				if (this.idx == 1)
				{
					switch (idx)
					{
					case 12:
						offset = ((side == 0) ? new Vector2(13f, 0f) : new Vector2(-20f, 0f));
						break;
					case 13:
						offset = ((side == 0) ? new Vector2(13f, 0f) : new Vector2(-20f, 0f));
						break;
					case 14:
						offset = ((side == 0) ? new Vector2(5f, 0f) : new Vector2(-15f, 0f - 0f));
						break;
					case 15:
						offset = ((side == 0) ? new Vector2(5f, 0f) : new Vector2(-15f, 0f));
						break;
					case 16:
						offset = ((side == 1) ? new Vector2(-18f, 0f) : new Vector2(18f, 0f));
						break;
					case 17:
						offset = ((side == 1) ? new Vector2(-18f, 0f) : new Vector2(18f, 0f));
						break;
					}
				}
				else if (capeType == 2)
				{
					switch (idx)
					{
					case 12:
						offset = ((side == 0) ? new Vector2(-20f, 0f) : new Vector2(23f, 0f));
						break;
					case 13:
						offset = ((side == 0) ? new Vector2(-20f, 0f) : new Vector2(23f, 0f));
						break;
					case 14:
						offset = ((side == 0) ? new Vector2(0f, 0f) : new Vector2(15f, 0f - 0f));
						break;
					case 15:
						offset = ((side == 0) ? new Vector2(0f, 0f) : new Vector2(15f, 0f));
						break;
					case 16:
						offset = ((side == 1) ? new Vector2(-18f, 0f) : new Vector2(18f, 0f));
						break;
					case 17:
						offset = ((side == 1) ? new Vector2(-18f, 0f) : new Vector2(18f, 0f));
						break;
					}
				}
				else
				{
					switch (idx)
					{
					case 12:
						offset = ((side != 0) ? new Vector2(28f, -73f) : new Vector2(-30f, -67f));
						break;
					case 13:
						offset = ((side != 0) ? new Vector2(8f, -65f) : new Vector2(-40f, -56f));
						break;
					case 14:
						offset = ((side != 0) ? new Vector2(16f, -61f) : new Vector2(3f, -53f));
						break;
					case 15:
						offset = ((side == 1) ? new Vector2(-9f, -50f) : new Vector2(13f, -78f));
						break;
					case 16:
						offset = ((side == 1) ? new Vector2(-32f, -68f) : new Vector2(22f, -71f));
						break;
					case 17:
						offset = ((side == 1) ? new Vector2(-41f, -56f) : new Vector2(12f, -80f));
						break;
					}
				}
				float scale = 0.5f;
				Vector2 dir = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
				// The offset is rotated by rotation and halved, and its X is mirrored unless flip
				// is set; for example, rotation 0, flip true and offset (13, 0) give baseLoc +
				// (6.5, 0).
				Vector2 connection = baseLoc + new Vector2(dir.X, dir.Y) * new Vector2(offset.X, offset.X) * scale * ((!flip) ? (-1) : 1) + new Vector2(0f - dir.Y, dir.X) * new Vector2(offset.Y, offset.Y) * scale;
				try
				{
					rope[i * 2].ropeConnectionPos = connection * scalar;
				}
				catch
				{
					if (rope == null)
					{
						Init(characterLoc);
					}
				}
			}
			int oldCapeType = capeType;
			// Flag values not listed leave capeType unchanged.
			if (armor.armor.catalogIdx > -1)
			{
				switch (LootEdit.loot.LootCatalog.category[2].loot[armor.armor.catalogIdx].flags)
				{
				case 5:
				case 6:
				case 14:
				case 15:
					capeType = 0;
					break;
				case 7:
				case 8:
					capeType = 1;
					break;
				case 9:
				case 10:
				case 12:
				case 13:
					capeType = 2;
					break;
				}
			}
			// The ropes are rebuilt so the new type's constructor argument applies, and masses
			// restart stacked 0.002 apart with no velocity.
			if (capeType != oldCapeType)
			{
				rope = null;
				Init(characterLoc);
				for (int j = 0; j < rope.Length; j++)
				{
					for (int k = 1; k < rope[j].masses.Length; k++)
					{
						rope[j].masses[k].pos = rope[j].masses[k - 1].pos + new Vector2(0.002f, 0.002f);
						rope[j].masses[k].vel = default(Vector2);
					}
				}
			}
			if (capeType == 1)
			{
				rope[1].ropeConnectionPos = (rope[0].ropeConnectionPos + rope[2].ropeConnectionPos) / 2f;
			}
			else if (this.idx == 1)
			{
				rope[1].ropeConnectionPos = (rope[0].ropeConnectionPos + rope[2].ropeConnectionPos) / 2f;
			}
			else
			{
				// The middle anchor sits at the midpoint, shifted 5 world units up for 14 and 15
				// and down otherwise.
				rope[1].ropeConnectionPos = (rope[0].ropeConnectionPos + rope[2].ropeConnectionPos) / 2f + (((idx == 14 || idx == 15) ? new Vector2(0f, -5f) : new Vector2(0f, 5f)) * scalar);
			}
			// The middle anchor is also exposed in world units.
			spineConnector = rope[1].ropeConnectionPos / scalar;
		}

		internal void AddForce(Vector2 location)
		{
			forceVec = location;
		}

		internal void PrepareForDraw(Vector2 drawLoc, bool updateCape)
		{
			Vector2 delta = drawLoc - lastDrawLoc;
			lastDrawLoc = drawLoc;
			if (updateCape)
			{
				for (int i = 0; i < clothDrawVec.Length; i++)
				{
					clothDrawVec[i] = ((i % 6 == 0) ? (rope[i / 6].ropeConnectionPos / scalar) : clothVec[i]);
				}
			}
			else
			{
				for (int j = 0; j < clothDrawVec.Length; j++)
				{
					if (j % 6 == 0)
					{
						clothDrawVec[j] = rope[j / 6].ropeConnectionPos / scalar;
					}
					else
					{
						clothDrawVec[j] += delta;
					}
				}
			}
		}

		internal void CapeStep(Character c)
		{
			// Only for a coat, or for a cape in slot 1.
			if (capeType == 2 || (capeType == 0 && idx == 1))
			{
				for (int i = 0; i < rope.Length; i++)
				{
					for (int j = 0; j < rope[i].masses.Length; j++)
					{
						// For example, face 1 gives push 0.5, so slot 0 loses 0.5 X velocity and
						// slot 1 gains 1.5.
						float push = c.face - 0.5f;
						if (idx == 1)
						{
							push *= -3f;
						}
						rope[i].masses[j].vel.X += push * -1f;
						// Masses 4 and 5 are also lifted by 2.
						if (j > 3)
						{
							rope[i].masses[j].vel.Y -= 2f;
						}
					}
				}
			}
		}

		internal void MiniCapeStep(Character c)
		{
			// Opens a 0.5 s window in which DrawUpdate applies trajectory impetus; face 1 adds 1
			// to every mass's X velocity.
			if (idx == 1)
			{
				capeImpetus = c.face - 0.5f;
				capeImpetusFrame = 0.5f;
				for (int i = 0; i < rope.Length; i++)
				{
					for (int j = 0; j < rope[i].masses.Length; j++)
					{
						float push = c.face - 0.5f;
						push *= -2f;
						rope[i].masses[j].vel.X += push * -1f;
					}
				}
			}
		}
	}
}
