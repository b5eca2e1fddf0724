using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;
using System;
using System.Linq;
using System.Text;

using SheetEdit.TextureSheet;
using MonsterEdit.monsters;
using ProjectTower.hud;
using ProjectTower.audio;
using ProjectTower.map;
using ProjectTower.debug;
using ProjectTower.gamestate;
using ProjectTower.particles;
using ProjectTower.physics;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.character.physics;
using ProjectTower.character.def;
using ProjectTower.texturesheet;
using ProjectTower.director;

namespace ProjectTower.character.draw
{
	/// <summary>
	/// Per-character renderer; the Character reaches it through its draw field, which is how held
	/// characters and boss children are drawn from inside another character's draw pass.
	/// </summary>
	public class CharDraw
	{
		/// <summary>
		/// Set once in the constructor; every pose, equipment and animation value read here comes
		/// from this character.
		/// </summary>
		Character c;		// reference to character
		/// <summary>
		/// Built lazily the first time an equipped character is drawn; for each body-part sprite it
		/// gives the cell to use in each of the six clothing layers, and SetTex binds a layer's
		/// texture before that layer is drawn.
		/// </summary>
		public xCharEdit.Character.CharClothesMap charClothesMap;
		/// <summary>
		/// Cape simulations, created lazily during the part scan: one entry normally, replaced by
		/// two fresh entries when the armor asks for a double cape.
		/// </summary>
		public CharCloth[] charCloth;
		/// <summary>
		/// Created the first time a head light's flame is drawn and then reused; Set receives the
		/// flame's world position each frame.
		/// </summary>
		public CharTorch charTorch;
		/// <summary>
		/// When active it is drawn after all parts, and with bloodGore set to 0 any part whose gib
		/// piece exists is hidden from the body pass.
		/// </summary>
		public CharGib charGib;
		public CharDrawEffects charDraweffects;
		public CharDrawCosmetics charDrawCosmetics;
		public CharDrawHP charDrawHP;

		/// <summary>
		/// Values for the bones field.
		/// </summary>
		public const int GOOBONES = 0;
		public const int BLACKBONES = 1;

		public int bones;

		/// <summary>
		/// Passed to PrepareForDraw for each cape and set back to false right after, so a true
		/// value applies to a single draw.
		/// </summary>
		public bool updateCape;
		public bool updateCharm;

		/// <summary>
		/// Texture-sheet index for characters without active equipment; DrawLoading waits on it,
		/// the body pass starts from it, and rope-flag lookups read its cells. Equipped characters
		/// use the skin texture instead.
		/// </summary>
		public int texIdx;
		/// <summary>
		/// -1 means no consumable; any other value replaces the main-hand sprite with that
		/// consumable cell, keeps back-weapon drawing on, and can replace the shield sprite during
		/// a buff.
		/// </summary>
		public int consumableIdx;

		/// <summary>
		/// Filled when a swoosh part is drawn: the part index minus 256 (32 to 35), the largest
		/// layer size divided by the game scale, the world position and the rotation and flip used.
		/// </summary>
		public int swooshDraw;
		public Vector2 swooshSize;
		public bool swooshFlip;
		public Vector2 swooshLoc;
		public float swooshRotation;

		/// <summary>
		/// World position that eases toward the lantern part each frame, so the lantern glow trails
		/// the body instead of snapping to it.
		/// </summary>
		Vector2 lanternLoc;

		/// <summary>
		/// Body tilt in radians worked out by UpdateLerpedSkeleton and added to root parts; the
		/// part loop adds it again to hovering root parts.
		/// </summary>
		float angle;

		/// <summary>
		/// Index of the last part with idx &gt; -1 seen by UpdateLerpedSkeleton; Draw keeps full
		/// shading when it is below 5, and it holds the value from the most recent lerp pass.
		/// </summary>
		public int partCount;

		/// <summary>
		/// Starts at 1.3 when a noose trigger finds it at or below zero; DrawTriggers uses
		/// nooseFrame - 1 as the noose's unfold amount.
		/// </summary>
		public float nooseFrame;

		/// <summary>
		/// Blood amount on the main-hand weapon; values above 1 are clamped before reaching the
		/// shader and it is zeroed for fists and a few weapon types.
		/// </summary>
		public float weaponGore;
		/// <summary>
		/// Average screen position of the body parts handled in the last Draw call.
		/// </summary>
		public Vector2 drawCenter;

		/// <summary>
		/// Element effect strength and kind passed to the weapon effect together with weaponGore.
		/// </summary>
		public float weaponElem;
		public int weaponElemType;

		/// <summary>
		/// Compared against loot types, armor flags and part indices alike, so changing it changes
		/// all three checks.
		/// </summary>
		public const int HEAD_IDX = 15;

		/// <summary>
		/// The modes are ordered and tested with &lt; and &gt;=: from 1 up the helm is hidden, from
		/// 2 up hair uses its base texture, from 3 up the beard does too, and 4 includes all three.
		/// </summary>
		public const int SPECIAL_COSMETIC_MODE_NONE = 0;
		public const int SPECIAL_COSMETIC_MODE_HIDE_HELM = 1;
		public const int SPECIAL_COSMETIC_MODE_HELM_HAIR = 2;
		public const int SPECIAL_COSMETIC_MODE_HELM_BEARD = 3;
		public const int SPECIAL_COSMETIC_MODE_NAMELESS = 4;

		public int specialCosmeticMode;

		/// <summary>
		/// Only the effect, cosmetic and HP helpers are made here; cloth, torch, clothes map and
		/// gib stay null until first needed.
		/// </summary>
		public CharDraw(Character c)
		{
			this.c = c;

			consumableIdx = -1;

			charDraweffects = new CharDrawEffects(c);
			charDrawCosmetics = new CharDrawCosmetics(c);
			charDrawHP = new CharDrawHP(c);
		}

		/// <summary>
		/// Draw the character
		/// </summary>
		public void Draw(Vector2 loc, float scale, bool dyingBossMode)
		{
			// Uses the animation's current gore value.
			this.Draw(loc, scale, c.anim.GetGore(), dyingBossMode);
		}

		/// <summary>
		/// Draws the character's salt tints
		/// </summary>
		public void DrawSaltTint(Vector2 loc, float scale)
		{
			CharEffects.StartSaltTint(1f, 1f, 1f, 1f, 0.01f);

			xCharEdit.Character.CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			int frameIdx = 0;

			// An animation index past the definition's list means nothing is drawn.
			if (c.anim.anim >= cDef.animation.Length) { return; }

			xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
			if (animation == null) { return; }

			// An out-of-range key is written back as 0 on the character's animation state, so the
			// fix also holds for later frames.
			if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
			{
				c.anim.key = 0;
			}

			xCharEdit.Character.KeyFrame keyframe = animation.keyFrame[c.anim.key];
			if (keyframe == null) { return; }

			// A lerping keyframe also passes the next keyframe's frame, wrapping to the first;
			// with four keyframes and key 3 the next is key 0. A non-lerping keyframe passes -1,
			// which turns interpolation off.
			if (keyframe.lerp)
			{
				frameIdx = keyframe.frameRef;
				if (frameIdx < 0) { frameIdx = 0; }

				int next = c.anim.key + 1;
				if (next >= cDef.animation[c.anim.anim].keyFrame.Length) { next = 0; }

				this.Draw(cDef, loc, 1 - c.face, scale, frameIdx, cDef.animation[c.anim.anim].keyFrame[next].frameRef, false, -1f, false, true, false);
			}
			else
			{
				frameIdx = keyframe.frameRef;
				if (frameIdx < 0) { frameIdx = 0; }

				this.Draw(cDef, loc, 1 - c.face, scale, frameIdx, -1, false, -1f, false, true, false);
			}

			SpriteTools.End();
			SpriteTools.BeginAlpha();
		}

		/// <summary>
		/// Draw the character
		/// </summary>
		public void Draw(Vector2 loc, float scale, float gore, bool dyingBossMode)
		{
			MonsterDef monster = MonsterCatalog.catalog[c.monsterIdx];

			// For monsters with ai 32 the dying-boss rendering path is turned off.
			if (dyingBossMode && monster.ai == 32)
			{
				dyingBossMode = false;
			}

			// spawnin of 1 or more means the character is still fully faded in, so nothing is
			// drawn; monsters with flags 8 ignore spawnin.
			if (c.spawnin >= 1f && monster.flags != 8)
			{
				PlayerMgr.IsSaltCharacter(c);

				return; //cant draw w/ 0 alpha
			}

			// Sets CharMgr.areEnemies once a team-1 character of type 1 or 8 is found inside the
			// view shrunk by a tenth of the screen width on each side; with a 1920-wide screen the
			// margin is 192. Nothing here sets it back to false.
			if (!CharMgr.areEnemies)
			{
				float padding = MapEdit.ScrollManager.screenSize.X / 10f;
				if (c.loc.X > MapEdit.ScrollManager.tL.X + padding && c.loc.X < MapEdit.ScrollManager.bR.X - padding &&
					c.loc.Y > MapEdit.ScrollManager.tL.Y + padding && c.loc.Y < MapEdit.ScrollManager.bR.Y - padding && c.team == 1)
				{
					int t = MonsterCatalog.catalog[c.monsterIdx].type;
					if (t == 1 || t == 8) { CharMgr.areEnemies = true; }
				}
			}

			// Ground shadow for living characters; ai 34 has none and ai 9 gets one only after it
			// is aggroed.
			if (c.state == 0 && monster.ai != 34)
			{ // dont draw if alive and invincible
				if (monster.ai != 9 || c.aggrod) // when "dormant" dont draw until aggrod
				{
					// Shadow alpha starts at 0.5, fades linearly as dyingFrame goes from 1 to 5
					// (dyingFrame 3 gives 0.5 * 2 / 4 = 0.25), and is scaled by 1 - spawnin while
					// spawning.
					float a = 0.5f;
					if (c.dyingFrame > 1f)
					{
						a *= (5f - c.dyingFrame) / 4f;
					}
					if (c.spawnin > 0f && monster.flags != 8)
					{
						a *= 1f - c.spawnin;
					}

					// A flat ellipse, one unit wide and 0.4 tall, scaled by the nearest scroll
					// depth.
					if (monster.hover == false)
					{
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
						0, new Vector2(1f, 0.4f) * MapEdit.ScrollManager.cannedDepth[0],
						0f, 0f, 0f, 0f, a);
					}

					// This monster gets an extra shadow five times as large at twice the alpha.
					if (monster.name == "torturetree")
					{
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
						0, new Vector2(1f, 0.4f) * MapEdit.ScrollManager.cannedDepth[0] * 5f,
						0f, 0f, 0f, 0f, a * 2f);
					}
				}
			}

			//draw blue glow behind
			if (monster.flags == 7)
			{
				// The rune is drawn in an additive batch, and the alpha batch is reopened before
				// the body so later parts blend normally.
				SpriteTools.End();
				SpriteTools.BeginAdditive();

				c.draw.charDraweffects.DrawPriestRune(c, loc, scale);

				SpriteTools.End();
				SpriteTools.BeginAlpha();
			}

			// The dying frame is passed only when a boss is drawn in dying mode; -1 otherwise.
			charDraweffects.RestartEffectNoEnd(c.boss && dyingBossMode ? c.dyingFrame : -1f, gore, monster);

			xCharEdit.Character.CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			int frameIdx = 0;

			// The same checks as DrawSaltTint, except that here the hit flash flag and
			// dyingBossMode are passed on.
			if (c.anim.anim >= cDef.animation.Length) { return; }

			xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
			if (animation == null) { return; }

			if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
			{
				c.anim.key = 0;
			}

			xCharEdit.Character.KeyFrame keyframe = animation.keyFrame[c.anim.key];
			if (keyframe == null) { return; }

			if (keyframe.lerp)
			{
				frameIdx = keyframe.frameRef;
				if (frameIdx < 0) { frameIdx = 0; }

				int next = c.anim.key + 1;
				if (next >= cDef.animation[c.anim.anim].keyFrame.Length) { next = 0; }

				this.Draw(cDef, loc, 1 - c.face, scale, frameIdx, cDef.animation[c.anim.anim].keyFrame[next].frameRef, false,
					gore, c.update.hitP > 0f, false, dyingBossMode);
			}
			else
			{
				frameIdx = keyframe.frameRef;
				if (frameIdx < 0) { frameIdx = 0; }

				this.Draw(cDef, loc, 1 - c.face, scale, frameIdx, -1, false, gore, c.update.hitP > 0f, false, dyingBossMode);
			}

			// Gore or dying rendering ran inside a gore effect that has to be closed; otherwise a
			// hit flash batch is replaced by a plain alpha batch.
			if (gore > -1f || dyingBossMode)
			{
				CharEffects.EndGore();
			}
			else if (c.update.hitP > 0f)
			{
				//dont hit twice in one frame
				SpriteTools.End();
				SpriteTools.BeginAlpha();

				c.update.hitP = 0f;
			}
		}

		/// <summary>
		/// Writes each part's interpolated draw transform between frame and cDef.frame[next] at
		/// cFrame ticks into the keyframe, applies rope rotations and body tilts to root parts,
		/// then lets the frame propagate the result to children. Draw reads the drawLoc,
		/// drawRotation and drawScale values it leaves behind.
		/// </summary>
		public void UpdateLerpedSkeleton(xCharEdit.Character.Animation animation, xCharEdit.Character.KeyFrame keyframe, float cFrame,
			xCharEdit.Character.Frame frame, xCharEdit.Character.CharDef cDef, int next, int face)
		{
			angle = 0f;
			// Fraction of the keyframe that has passed, capped at 1.
			float lerper = cFrame / (float)keyframe.duration;
			if (lerper > 1f) { lerper = 1f; }

			MonsterDef monster = MonsterCatalog.catalog[c.monsterIdx];

			if (monster.type != 5 && c.anim.animName != "slided" && c.anim.animName != "slidedstart")
			{
				// Snaps the fraction to whole ticks and, for keyframes longer than 8, to half as
				// many steps. Duration 10 and cFrame 7.4: 0.74 becomes 7/10 = 0.7, then (int)(0.7
				// * 5) / 5 = 0.6.
				lerper = (int)(lerper * (float)keyframe.duration) / (float)keyframe.duration;
				if (keyframe.duration > 8) { lerper = (int)(lerper * (keyframe.duration / 2f)) / (keyframe.duration / 2f); }

				//fix jankiness
				if (c.script.chargeMode != 0)
				{
					// While the charge key for the current charge mode is held, the fraction is
					// recomputed from cFrame and snapped to twelfths instead, so the cap to 1
					// above no longer applies.
					if ((c.script.chargeMode == 1 && c.keys.keyHoldX) || (c.script.chargeMode == 2 && c.keys.keyHoldY))
					{
						lerper = cFrame / (float)keyframe.duration;
						lerper = (int)(lerper * 12f) / 12f;
					}
				}
			}

			//special rope calculation for rope cape
			if (c.anim.rope != null)
			{
				// Parts whose cell flags are 28 to 35 take their rotation from the rope: flags 28
				// and 29 both read segment 0, flags 30 reads segment 1, and so on; the segment
				// angle is shifted by a quarter turn.
				for (int i = 0; i < frame.part.Length; i++)
				{
					// Indices of 1000 and up are trigger parts with no texture cell, so they are
					// skipped here.
					if (frame.part[i].idx > -1 && frame.part[i].idx < 1000)
					{
						int flags = texturesheet.Textures.tex[c.draw.texIdx].GetCell(frame.part[i].idx).flags;
						if (flags >= 28 && flags <= 35)
						{
							int ropeIdx = texturesheet.Textures.tex[c.draw.texIdx].GetCell(frame.part[i].idx).flags - 28;
							frame.part[i].drawRotation = c.anim.rope.GetSegRotation(ropeIdx > 0 ? ropeIdx - 1 : ropeIdx) - 1.5707964f;
						}
					}
				}
			}

			for (int i = 0; i < frame.part.Length; i++)
			{
				if (frame.part[i].idx > -1)
				{
					partCount = i;

					xCharEdit.Character.Frame nextFrame = cDef.frame[next];
					// Only parts that CanLerp between the two frames get new draw values; the
					// others keep whatever was written before.
					if (xCharEdit.Character.Frame.CanLerp(frame, nextFrame, i))
					{
						Vector2 floc = frame.part[i].location;
						Vector2 floc2 = nextFrame.part[i].location;

						float frot = frame.part[i].rotation;
						float frot2 = nextFrame.part[i].rotation;
						// Facing 0 mirrors the pose: rotations are negated and x positions
						// flipped, since subtracting twice x from x gives -x.
						if (face == 0)
						{
							frot = -frot;
							frot2 = -frot2;

							floc.X -= frame.part[i].location.X * 2f;
							floc2.X -= nextFrame.part[i].location.X * 2f;
						}

						frame.part[i].drawLoc = xCharEdit.Character.Frame.LerpLoc(floc, floc2, lerper);
						// With a rope present the rotation set by the rope pass above is kept.
						if (c.anim.rope == null)
						{
							frame.part[i].drawRotation = xCharEdit.Character.Frame.LerpRotation(frot, frot2, lerper);
						}

						frame.part[i].drawScale = xCharEdit.Character.Frame.LerpScale(frame.part[i].scaling, nextFrame.part[i].scaling, lerper);

						if (frame.part[i].parent > -1)
						{
							Vector2 eparent = frame.part[i].parentLocOffset;
							Vector2 nparent = nextFrame.part[i].parentLocOffset;

							float erot = frame.part[i].parentRotationOffset;
							float nrot = nextFrame.part[i].parentRotationOffset;
							if (face == 0)
							{
								erot = -erot;
								nrot = -nrot;

								eparent.X -= frame.part[i].parentLocOffset.X * 2f;
								nparent.X -= nextFrame.part[i].parentLocOffset.X * 2f;
							}

							frame.part[i].drawParentLocOffset = eparent + (nparent - eparent) * lerper;

							// Takes the shorter way round: erot 3.0 and nrot -3.0 give a
							// difference of -6.0, wrapped to about 0.28, so halfway lands near
							// 3.14 and not at 0.
							float scanAmount = nrot - erot;
							while (scanAmount > MathHelper.Pi) { scanAmount -= MathHelper.TwoPi; }
							while (scanAmount < -MathHelper.Pi) { scanAmount += MathHelper.TwoPi; }

							frame.part[i].drawParentRotationOffset = erot + scanAmount * lerper;
						}
					}
				}
			}

			//angle it
			int turnPartParent = -1;
			float turnOppAngle = 0f;

			// Tilts and torso turns apply only to player characters that are not grabbing
			// anything, and to hovering non-player characters.
			if (c.playerIdx > -1)
			{
				if (c.grabbing <= -1)
				{
					// Past world Y 49900 root parts rotate toward a half turn: scan = ((y - 49900)
					// / 2100 - 0.3) * 8 is positive above y 50530 and reaches 1, a full half turn,
					// at y 50792.5.
					if (c.loc.Y > 49900f) //fix jankyness
					{
						float scan = ((c.loc.Y - 49900f) / 2100f);
						scan -= 0.3f;
						scan *= 8f;

						if (scan > 1f) { scan = 1f; }
						if (scan > 0f)
						{
							for (int i = 0; i < frame.part.Length; i++)
							{
								if (frame.part[i].parent == -1)
								{
									frame.part[i].drawRotation -= (scan) * MathHelper.Pi;
								}
							}
						}
					}

					// Running lean is (face - 0.5) * 2 * (1 - weight) / 6 with weight capped at 1;
					// facing 1 at weight 0.4 gives 0.1 rad and facing 0 gives -0.1, while a full
					// load gives no lean.
					if (MonsterCatalog.catalog[c.monsterIdx].GetRun(c))
					{
						float amount = c.stats.GetWeightPerc(null);
						if (amount > 1f) { amount = 1f; }

						angle += ((float)c.face - 0.5f) * 2f * (-amount + 1f) / 6f;
						if (angle != 0f)
						{
							for (int i = 0; i < frame.part.Length; i++)
							{
								if (frame.part[i].parent == -1)
								{
									frame.part[i].drawRotation += angle;
								}
							}
						}
					}
				}

				//aim torso
				if (c.trigs.torsoAngle != 0f)
				{
					turnPartParent = 0;
					turnOppAngle = -c.trigs.torsoAngle;
				}
				else if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
				&& c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length
				&& LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX
				&& !c.anim.IsAttackingMeleeAnim())
				{
					switch (c.anim.animName)
					{
						case "torch": break;
						case "hitland": break;
						case "jhit": break;
						case "jmid": break;
						case "jfall": break;
						default:
							for (int i = 0; i < frame.part.Length; i++)
							{
								if (frame.part[i].idx >= 384 && frame.part[i].idx < 512)
								{
									turnPartParent = 2;
									turnOppAngle = ((float)c.face - 0.5f) * -1f;
									break;
								}
							}
							break;
					}
				}
			}
			else if (MonsterCatalog.catalog[c.monsterIdx].hover || c.anim.animName == "hover" || c.anim.animName == "hoverflame")
			{
				// Hover tilt comes from hoverAngle scaled by 0.001, by 0.0005 for ai 26, and by
				// 0.0003 when only the animation name makes the character hover; a rope suppresses
				// it.
				if (c.anim.rope == null)
				{
					if (MonsterCatalog.catalog[c.monsterIdx].hover)
					{
						if (MonsterCatalog.catalog[c.monsterIdx].ai == 26)
						{
							angle = c.hoverAngle * 0.0005f;
						}
						else
						{
							angle = c.hoverAngle * 0.001f;
						}
					}
					else
					{
						angle = c.hoverAngle * 0.0003f;
					}

					if (angle != 0f)
					{
						for (int i = 0; i < frame.part.Length; i++)
						{
							if (frame.part[i].parent == -1)
							{
								frame.part[i].drawRotation += angle;
							}
						}
					}
				}
			}

			// turnPartParent stays -1 when no torso or head-light turn applies.
			frame.UpdateAllDrawChildren(c, turnPartParent, turnOppAngle);
		}

		/// <summary>
		/// Draw the character using lerping
		/// </summary>
		public void Draw(xCharEdit.Character.CharDef cDef, Vector2 loc, int face, float scale, int frameIdx, int nextIdx, bool actorDraw, float gore, bool tint, bool saltTint,
			bool dyingBossMode)
		{
			int ropeIdx = 0;

			// Debug stress mode writes random indices, negative and out of range included, into
			// every equipment slot on each draw, so all the range checks below get exercised.
			if (c.equipment.active && DebugMgr.stressCharMode)
			{
				c.equipment.helm.catalogIdx = Rand.GetRandomInt(-100, 1000);
				c.equipment.armor.catalogIdx = Rand.GetRandomInt(-100, 1000);
				c.equipment.boots.catalogIdx = Rand.GetRandomInt(-100, 1000);
				c.equipment.gloves.catalogIdx = Rand.GetRandomInt(-100, 1000);

				for (int i = 0; i < c.equipment.consumable.Length; i++)
				{
					c.equipment.consumable[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
				}
				for (int i = 0; i < c.equipment.ring.Length; i++)
				{
					c.equipment.ring[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
				}
				for (int i = 0; i < c.equipment.incantation.Length; i++)
				{
					c.equipment.incantation[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
				}

				for (int i = 0; i < 2; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						c.equipment.loadout[i, j].catalogIdx = Rand.GetRandomInt(-100, 1000);
					}
				}

				c.equipment.hair = Rand.GetRandomInt(-100, 1000);
				c.equipment.hairColor = Rand.GetRandomInt(-100, 1000);
				c.equipment.eyeColor = Rand.GetRandomInt(-100, 1000);
				c.equipment.beard = Rand.GetRandomInt(-100, 1000);
				c.equipment.beardColor = Rand.GetRandomInt(-100, 1000);
			}

			if (DebugMgr.showCol && MonsterCatalog.catalog[c.monsterIdx].giant)
			{
				c.rects.Draw();
			}

			MonsterDef monster = MonsterCatalog.catalog[c.monsterIdx];

			Vector2 topLeft = loc;
			Vector2 bottomRight = loc;

			Vector2 scanLoc = new Vector2();
			int scanLocCounter = 0;

			// In dying mode the shader value grows with dyingFrame; otherwise a boss early in its
			// death (dyingFrame between 0 and 1.6) outside layer 7 switches the global dying mode
			// on and clears gore.
			if (dyingBossMode) { CharEffects.dyingBossVal = c.dyingFrame * 0.001f + 0.01f; }
			else if (c.boss && c.dyingFrame > 0f && c.dyingFrame < 1.6f && CharCols.GetLayer(c.loc) != 7)
			{
				CharEffects.dyingBossMode = true;
				gore = 0f;
			}

			// Part alpha. Later checks win: spawnin 0.25 gives 0.75, a warp-out frame of 0.5 gives
			// 0.1 + 0.45 = 0.55, a warp-in frame of 0.5 gives 1 - 0.45 = 0.55, and a dormant ai 9
			// character is fixed at 0.3.
			float amount = 1f;

			if (c.spawnin > 0f && monster.flags != 8) //spawnin
			{
				amount = 1f - c.spawnin;
			}
			if (c.update.warpOutFrame > 0f) //warpout
			{
				amount = 0.1f + c.update.warpOutFrame * 0.9f;
			}
			if (c.update.warpInFrame > 0f) //warpin
			{
				amount = 1f - c.update.warpInFrame * 0.9f;
			}

			// Keeps the caller's salt tint flag so the shading rule below can force 0.5 for every
			// part.
			bool defaultSaltTint = saltTint; // salt tint no matter what
			if (monster.flags == 7)
			{
				//draw blue glow
				charDraweffects.DrawPriestRune(c, loc, scale);
			}

			if (monster.ai == 9 && !c.aggrod)
			{
				amount = 0.3f;
			}

			//despawn mode check
			if (GameStateManager.gameState == 1)
			{
				// Outside the screen by more than the monster's box the draw is skipped and an NPC
				// flagged for removal stops existing; the top edge allows no margin.
				if (loc.X < -monster.boxWidth || loc.Y < 0 || loc.X > MapEdit.ScrollManager.screenSize.X + monster.boxWidth || loc.Y > MapEdit.ScrollManager.screenSize.Y + monster.boxHeight)
				{
					if (c.flagForNPCRemoval)
					{
						c.exists = false;
					}
					return;
				}
			}

			// Equipment, skin and clothing rendering only run for monsters whose def is "skin";
			// the clothes map is made even when that test fails.
			bool drawEquip = c.equipment.active;
			if (drawEquip)
			{
				if (monster.def != "skin") { drawEquip = false; }
				if (charClothesMap == null) { charClothesMap = new xCharEdit.Character.CharClothesMap(this); }
			}

			if (DebugMgr.showCoords)
			{
				// Debug output writes the character's world location above it and, on the player's
				// L3 toggle, logs it to the console as a Vector2 expression.
				ProjectTower.hud.Text.DrawText(new StringBuilder(c.loc.ToString()), loc + new Vector2(0f, -200f),
				Microsoft.Xna.Framework.Color.White, 0.5f, 1);

				if (c.playerIdx > -1 && c.GetPlayer().keyL3Toggle)
				{
					GameConsole.WriteLine("new Vector2(" + c.loc.X + "f, " + c.loc.Y + "f),");
				}
			}

			Rectangle partRect = new Rectangle();
			Vector2 partOrigin = new Vector2();
			if (cDef == null) { return; }
			xCharEdit.Character.Frame frame = cDef.frame[frameIdx];

			bool hover = MonsterCatalog.catalog[c.monsterIdx].hover || c.anim.animName == "hover" || c.anim.animName == "hoverflame";

			// While textures are loading only the spinner is drawn.
			if (DrawLoading(loc, scale)) { return; }

			// UpdateSkeleton may return frameIdx in place of -1, which sends the part loop down
			// the interpolated path.
			nextIdx = UpdateSkeleton(nextIdx, actorDraw, cDef, frame, face, hover, frameIdx);
			// handIdx is the frame's hand part; the draw flags and cape and robe counters below
			// are set during the equipment scan and used by the part loop.
			int handIdx = -1;
			bool drawHandEquip = false;
			bool drawSword = false;
			bool drawGrabbedBy = false;
			bool drawClothes = false;
			bool drawLegEquip = false;
			bool drawFrontCape = false;
			bool drawBackCape = false;
			bool drawBackWeap = false;
			int cloakIdx = 0;
			int robeBackIdx = 0;
			int robeFrontIdx = 0;
			int tailOwnerIdx = -1;
			int armIdx = -1;
			int textureIdx = this.texIdx;

			bool swordFixLeft = false;
			bool swordFixRight = false;
			bool swordFixLegRight = false;
			bool swordBuff = false;

			bool wCloakBack = false;
			bool wCloakBack45 = false;
			bool doubleCape = false;

			if (drawEquip)
			{
				// This NPC index gets an extra glow 60 units above its location.
				if (c.npcIdx > -1 && c.npcIdx == 18)
				{
					//draw priest light
					MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0f, -60f), 0), 0.2f, 0.2f, 0.2f, 2f * MapEdit.ScrollManager.cannedDepth[0], 0);
				}

				// player copying skin, hair properties
				if (c.playerIdx > -1)
				{
					// Player characters copy hair, beard, skin and eye settings from their player
					// record on every draw, so changes to the record show up right away.
					Player pScan = PlayerMgr.player[c.playerIdx];

					c.equipment.hair = pScan.hair;
					c.equipment.hairColor = pScan.hairColor;

					c.equipment.beard = pScan.beard;
					c.equipment.beardColor = pScan.beardColor;

					c.equipment.skinIdx = pScan.skinIdx;
					c.equipment.skinClass = pScan.skinClass;

					c.equipment.eyeColor = pScan.eyeColor;
				}

				// Invalid skin or skin class indices fall back to 0 so the texture lookup stays in
				// range.
				if (c.equipment.skinIdx < 0 || c.equipment.skinIdx >= SkinCatalog.skin.Length)
				{
					c.equipment.skinIdx = 0;
				}
				if (c.equipment.skinClass < 0 || c.equipment.skinClass >= SkinCatalog.skin[c.equipment.skinIdx].skinTextureIdx.Length)
				{
					c.equipment.skinClass = 0;
				}

				textureIdx =
				SkinCatalog.skin[c.equipment.skinIdx].skinTextureIdx[c.equipment.skinClass];

				if (c.equipment.armor.catalogIdx > -1 && c.equipment.armor.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
				{
					// Armor flags pick the clothing mode: 1 and 16 are robes drawn from nodes, 5
					// to 8 a leg cape, 9 and 10 add the 45-degree back cloak, 12 and 13 add that
					// and a double cape, and 14 and 15 are a double cape alone.
					switch (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags)
					{
						case 1: 
						case 16: drawClothes = true; break;
						case 5: 
						case 6:
						case 7:
						case 8: drawLegEquip = true; break;
						case 9:
						case 10: drawLegEquip = true; wCloakBack45 = true; break;
						case 12: 
						case 13: drawLegEquip = true; wCloakBack45 = true; doubleCape = true; break;
						case 14:
						case 15: drawLegEquip = true; doubleCape = true; break;
						default: break;
					}
				}
				if (c.equipment.boots.catalogIdx > -1 && c.equipment.boots.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
				{
					switch (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].flags)
					{
						case 1:
						case 16: drawClothes = true; break;
						default: break;
					}
				}
				// A frame that already has off-hand parts (384-511) or main-hand parts (256-383)
				// draws them itself, so equipment is only drawn separately for the hand or back
				// when those ranges are missing.
				bool partExist1 = true; //left arm
				bool partExist2 = true; //right arm
				for (int i = 0; i < frame.GetPartArray().Length; i++)
				{
					xCharEdit.Character.Part part = frame.GetPart(i);
					if (part.idx >= 384 && part.idx < 512)
					{
						partExist1 = false;
					}
					if (part.idx >= 256 && part.idx < 384)
					{
						partExist2 = false;
					}
					if (!partExist1 && !partExist2) { break; } //no need to keep scanning
				}

				// Holding a consumable keeps back-weapon drawing on.
				if (consumableIdx > -1)
				{
					partExist2 = true;
				}

				if (partExist1) { drawHandEquip = true; drawSword = true; }
				if (partExist2) { drawBackWeap = true; }

				if (c.equipment.active)
				{
					// Two-handed loadouts, main-hand type 10, any off-hand at 128 or above,
					// off-hand category 1 type 4, and an off-hand torch all draw equipment in the
					// hand.
					if (c.equipment.twoHanded[c.equipment.loadoutIdx]) { drawHandEquip = true; }
					if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length && LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type == 10)
					{
						drawHandEquip = true;
					}
					if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128) { drawHandEquip = true; } // start of hand wep
					if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length && LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
					{
						drawHandEquip = true;
					}
					if (c.update.offhandTorchCatalogIdx > -1) { drawHandEquip = true; }

					if (drawHandEquip) { drawSword = true; }
				}

				// The buff animation shows the held item in hand, not on the back; the rescue and
				// surf endings hide both.
				if (c.anim.animName == "buff") { swordBuff = true; drawHandEquip = true; drawBackWeap = false; }
				if (c.anim.animName == "endrescued" || c.anim.animName == "endsurf") { drawHandEquip = false; drawBackWeap = false; }

				bool torsoAim = false;
				if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128)
				{ // start of 2h wep
					// Off-hand items of 128 and up aim the torso except in the crossbow, flintlock
					// and wand animations listed.
					switch (c.anim.animName)
					{
						case "xcrossbow": break;
						case "fcrossbow": break;
						case "flintlock": break;
						case "xflintlock": break;
						case "fflintlock": break;
						case "xwand": break;
						case "fwand": break;
						case "crossbow": break;
						case "wand": break;
						default:
							torsoAim = true;
							break;
					}
				}

				for (int i = 0; i < frame.GetPartArray().Length; i++)
				{
					xCharEdit.Character.Part part = frame.GetPart(i);
					// tailOwnerIdx becomes the parent of an off-hand part when aiming, and handIdx
					// the last part with idx 12 to 15.
					if (torsoAim && part.idx >= 384 && part.idx < 512 && part.parent > -1) { tailOwnerIdx = part.parent; }
					if (part.idx > 11 && part.idx < 16) { handIdx = i; }
				}
				// A head light with no off-hand part in the frame anchors to the first part with
				// idx 28 or 22.
				if (torsoAim && tailOwnerIdx == -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length && LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX)
				{
					//head torch aim
					for (int i = 0; i < frame.GetPartArray().Length; i++)
					{
						xCharEdit.Character.Part part = frame.GetPart(i);
						if (part.idx == 28 || part.idx == 22)
						{
							tailOwnerIdx = i;
							break;
						}
					}
				}

				// Without a hand part nothing can be drawn in the hand.
				if (handIdx == -1) { drawHandEquip = false; }

				Vector2 cape1 = new Vector2();
				Vector2 cape2 = new Vector2();
				Vector2 cape3 = new Vector2();
				Vector2 cape4 = new Vector2();
				bool flipBody = false;
				// Scans the frame once to place cape cloth, robe nodes and leg anchors, using the
				// same mirroring and lerp as the part loop but without tick snapping.
				if (drawClothes || drawLegEquip)
				{
					c.update.foreCape = false;
					for (int i = 0; i < frame.GetPartArray().Length; i++)
					{
						xCharEdit.Character.Part part = frame.GetPart(i);
						switch (part.idx)
						{
							case 37:
							case 38:
							{
								if (part.flip == 1) { flipBody = true; }
								break;
							}
							case 12:
							case 13:
							case 14:
							case 15:
							case 16:
							case 17:
							case 39:
							case 40:
							case 41:
							case 42:
							case 43:
							case 44:
							case 45:
							case 46:
							case 47:
							{
								// armIdx ends up as the last part with idx 39 to 42, 46 or 47;
								// robes and the 45-degree back cape are drawn when the loop
								// reaches it.
								if (part.idx > 17 && (part.idx < 43 || part.idx > 45))
								{
									armIdx = i;
								}

								Vector2 eloc = part.location * scale + loc;
								float erot = part.rotation;
								bool eflip = false;
								// A part is mirrored when its own flip bit differs from the
								// facing.
								if ((face == 1 && part.flip == 0) || (face == 0 && part.flip == 1))
								{
									eflip = true;
								}
								if (face == 0)
								{
									erot = -erot;
									eloc.X -= part.location.X * scale * 2f;
								}

								if (nextIdx > -1)
								{
									xCharEdit.Character.Frame nextFrame = cDef.frame[nextIdx];
									if (xCharEdit.Character.Frame.CanLerp(frame, nextFrame, i))
									{
										if (part.parent > -1)
										{
											erot = part.drawRotation;
											eloc = part.drawLoc * scale + loc;
										}
										else
										{
											xCharEdit.Character.Part nextPart = nextFrame.GetPart(i);
											xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
											if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
											{
												c.anim.key = 0;
											}

											xCharEdit.Character.KeyFrame keyframe = animation.keyFrame[c.anim.key];

											float lerper = c.anim.frame / (float)keyframe.duration;

											Vector2 eeloc = part.location;
											Vector2 enloc = nextPart.location;

											float ferot = part.rotation;
											float fnrot = nextPart.rotation;
											if (face == 0)
											{
												ferot = -ferot;
												fnrot = -fnrot;
												eeloc.X -= part.location.X * 2f;
												enloc.X -= nextPart.location.X * 2f;
											}

											eloc = xCharEdit.Character.Frame.LerpLoc(eeloc, enloc, lerper) * scale + loc;
											erot = xCharEdit.Character.Frame.LerpRotation(ferot, fnrot, lerper);
										}
									}
								}

								// Upside-down mirrors the position around loc.Y and turns rotation
								// r into pi - r.
								if (c.buffs.GetUpsideDown())
								{
									eflip = !eflip;

									eloc.Y = loc.Y - (eloc.Y - loc.Y);
									erot = MathHelper.Pi - erot;
								}

								switch (part.idx)
								{
									case 12:
									case 13:
									case 14:
									case 15:
									case 16:
									case 17:
									{
										if (drawLegEquip)
										{
											// The cloth array starts with one cape and is rebuilt
											// with two fresh ones when a double cape is first
											// needed.
											if (charCloth == null)
											{
												charCloth = new CharCloth[1];
												charCloth[0] = new CharCloth(c, 0);
												charCloth[0].Init(c.loc);
											}
											if (doubleCape && charCloth.Length < 2)
											{
												charCloth = new CharCloth[2];
												for (int i2 = 0; i2 < charCloth.Length; i2++)
												{
													charCloth[i2] = new CharCloth(c, i2);
													charCloth[i2].Init(c.loc);
												}
											}
											int arrayEnd = 1;
											if (doubleCape) { arrayEnd = 2; }
											for (int i2 = 0; i2 < arrayEnd; i2++)
											{
												// Each cape gets the part's world position
												// (character location plus the screen offset divided
												// by scale); only the first cape's nodes are set
												// here.
												charCloth[i2].Set(c.loc, c.loc + (eloc - loc) / scale, erot, eflip, part.idx, c.equipment);
												charCloth[i2].DrawUpdate();
												charCloth[i2].PrepareForDraw(c.loc, updateCape);
											}
											charCloth[0].SetNodes(amount, gore);

											updateCape = false;
											// Parts 12 to 15 put the cape in front and 16 and 17
											// behind.
											if (part.idx < 16) { drawFrontCape = true; } else { drawBackCape = true; }
											// Parts 14 and 15 mark the back cloak: the 45-degree
											// cloak draws both sides, while other cloaks switch to
											// the fore cape outside the running, ladder and ledge
											// animations and also draw behind while foreCapeTime
											// is not negative.
											if (part.idx == 14 || part.idx == HEAD_IDX)
											{
												wCloakBack = true;
												if (wCloakBack45)
												{
													drawBackCape = true;
													drawFrontCape = true;
												}
												else
												{
													switch (c.anim.animName)
													{
														case "ladder": break;
														case "lledge": break;
														case "runend": break;
														case "mledge": break;
														case "ladderup": break;
														case "runstart": break;
														case "mledgeup": break;
														case "ladderdown": break;
														case "ladderupon": break;
														case "ladderupoff": break;
														case "run": break;
														case "drunstart": break;
														case "hrunstart": break;
														case "drunend": break;
														case "hrunend": break;
														case "ledgeup": break;
														case "drun": break;
														case "hrun": break;
														case "ledge": break;
														default:
															c.update.foreCape = true;
															if (c.update.foreCapeTime >= 0f) { drawBackCape = true; }
															break;
													}
												}
											}

											// With two capes, a left cape part (12 or 13) makes
											// the second cape draw at the arm part, and any other
											// cape part makes it draw at the right cape part.
											if (doubleCape)
											{
												if (part.idx == 12 || part.idx == 13) { swordFixLeft = true; }
												else { swordFixRight = true; }
											}

											// cape4 is the cape part in world space and cape3 on
											// screen; the leg slope math below reads them.
											cape4 = c.loc + (eloc - loc) / scale;
											cape3 = eloc;
										}
										break;
									}
									case 39:
									case 40:
									case 46:
									{
										if (drawClothes)
										{
											// Robe node slots: the cloak uses 0 and up, the front
											// 2 and up, the back 4 and up; each node's shade is
											// 0.5 + part index / 20.
											CharRobeVertexBufferDraw.SetNode(4 + robeBackIdx, eloc, 0.5f + i / 20f, amount, gore, tint);
											robeBackIdx++;
										}
										break;
									}
									case 41:
									case 42:
									case 47:
									{
										if (drawClothes)
										{
											CharRobeVertexBufferDraw.SetNode(2 + robeFrontIdx, eloc, 0.5f + i / 20f, amount, gore, tint);
											robeFrontIdx++;
										}
										break;
									}
									case 43:
									case 44:
									case 45:
									{
										if (drawClothes)
										{
											CharRobeVertexBufferDraw.SetNode(cloakIdx, eloc, 0.5f + i / 20f, amount, gore, tint);
											cloakIdx++;
										}
										if (drawLegEquip)
										{
											// Sorts the leg anchors so cape1 is the leftmost and
											// cape2 the rightmost; swordFixLegRight is set when
											// the rightmost one arrives on the side the character
											// faces.
											if (cape1.X == 0f && cape1.Y == 0f) { cape1 = eloc; }
											else if (eloc.X > cape1.X)
											{
												cape2 = eloc;
												if (c.face == 1) { swordFixLegRight = true; }
											}
											else
											{
												cape2 = cape1;
												cape1 = eloc;
												if (c.face == 0) { swordFixLegRight = true; }
											}
										}
										break;
									}
									default: break;
								}
								break;
							}
							default: break;
						}
					}

					if (drawLegEquip)
					{
						if (charCloth != null)
						{
							// For cape type 2 the slope runs from the cape anchor to the facing
							// leg, 20 units out: cape2 (120, 200) and cape3 (100, 150) give (120 +
							// 20 - 100) / (200 - 150) = 0.8. A leg not below the anchor sets
							// legFace to -1, meaning no leg shaping.
							charCloth[0].legFace = -1;
							if (charCloth[0].capeType == 2)
							{
								charCloth[0].legFace = face;
								if (face == 1)
								{
									if (cape2.Y > cape3.Y) { charCloth[0].legSlope = (cape2.X + 20f - cape3.X) / (cape2.Y - cape3.Y); }
									else { charCloth[0].legFace = -1; }
								}
								else
								{
									if (cape1.Y > cape3.Y) { charCloth[0].legSlope = (cape1.X - 20f - cape3.X) / (cape1.Y - cape3.Y); }
									else { charCloth[0].legFace = -1; }
								}

								//lock
								if (MonsterCatalog.catalog[c.monsterIdx].GetIdle(c) || MonsterCatalog.catalog[c.monsterIdx].GetIdleFlying(c))
								{
									charCloth[0].legFace = -1;
								}
								else
								{
									switch (c.anim.animName)
									{
										case "deadhanged":
										case "deadhanged2":
										case "deadhanged3":
										case "deadhanged4":
										case "mledgeup":
										case "ledgeup":
										case "mledge":
										case "lledge":
										case "ledge":
											charCloth[0].legFace = -1;
											break;
										default: break;
									}
								}
							}
							else
							{
								// Other cape types follow the leg only while a back cloak is in
								// fore-cape time, measuring from the spine connector with a
								// 12-unit offset toward the flipped facing.
								for (int c1 = 0; c1 < charCloth.Length; c1++)
								{
									if (wCloakBack && c.update.foreCapeTime > 0f)
									{
										int dface = face;
										if (flipBody) { dface = 1 - dface; }

										charCloth[c1].legFace = dface;
										if (cape4.Y > charCloth[c1].spineConnector.Y)
										{
											charCloth[c1].legSlope = (cape4.X + 12f * (dface == 1 ? 1f : -1f) - charCloth[c1].spineConnector.X) / (cape4.Y - charCloth[c1].spineConnector.Y);
										}
										else { charCloth[c1].legFace = -1; }
									}
									else { charCloth[c1].legFace = -1; }
								}
							}
						}
					}
				}
			}

			// general lerp
			for (int i = drawHandEquip || drawBackWeap || drawFrontCape ? -1 : 0; i < frame.GetPartArray().Length; i++)
			{
				int idx = i;
				if (idx == -1)
				{
					idx = handIdx;
				}
				xCharEdit.Character.Part part = frame.GetPart(idx);
				if (part.idx > -1)
				{
					float prot = part.rotation;
					// NaN positions are replaced with 0 in the part itself so they stay fixed.
					if (float.IsNaN(part.location.X)) { part.location.X = 0f; }
					if (float.IsNaN(part.location.Y)) { part.location.Y = 0f; }

					Vector2 ploc = part.location * scale + loc;
					Vector2 pscalingFinal = part.scaling * scale;

					bool pflip = false;
					if ((face == 1 && part.flip == 0) || (face == 0 && part.flip == 1))
					{
						pflip = true;
					}
					if (face == 0)
					{
						prot = -prot;
						ploc.X -= part.location.X * scale * 2f;
					}
					// Hovering uses the transforms prepared by UpdateLerpedSkeleton.
					if (hover)
					{
						ploc = part.drawLoc * scale + loc;
						prot = part.drawRotation;

						pscalingFinal = part.drawScale * scale;
					}

					if (nextIdx > -1)
					{
						xCharEdit.Character.Frame nextFrame = cDef.frame[nextIdx];
						if (xCharEdit.Character.Frame.CanLerp(frame, nextFrame, idx))
						{
							// Child parts use the prepared transforms; root parts are interpolated
							// here with the same tick snapping as UpdateLerpedSkeleton.
							if (part.parent > -1)
							{
								ploc = part.drawLoc * scale + loc;
								prot = part.drawRotation;

								pscalingFinal = part.drawScale * scale;
							}
							else
							{
								xCharEdit.Character.Part nextPart = nextFrame.GetPart(idx);
								xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
								if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
								{
									c.anim.key = 0;
								}

								xCharEdit.Character.KeyFrame keyframe = animation.keyFrame[c.anim.key];

								float lerper = c.anim.frame / (float)keyframe.duration;

								if (monster.type != 5 && c.anim.animName != "slided" && c.anim.animName != "slidedstart")
								{
									lerper = (int)(lerper * (float)keyframe.duration) / (float)keyframe.duration;
									if (keyframe.duration > 8) { lerper = (int)(lerper * (keyframe.duration / 2f)) / (keyframe.duration / 2f); }
								}

								Vector2 eloc = part.location;
								Vector2 nloc = nextPart.location;

								float erot = part.rotation;
								float nrot = nextPart.rotation;
								if (face == 0)
								{
									erot = -erot;
									nrot = -nrot;
									eloc.X -= part.location.X * 2f;
									nloc.X -= nextPart.location.X * 2f;
								}

								ploc = xCharEdit.Character.Frame.LerpLoc(eloc, nloc, lerper) * scale + loc;
								prot = xCharEdit.Character.Frame.LerpRotation(erot, nrot, lerper);

								pscalingFinal = xCharEdit.Character.Frame.LerpScale(part.scaling, nextPart.scaling, lerper) * scale;

								// Hovering roots add the body tilt, but a rope's rotation takes
								// over.
								if (hover)
								{
									prot += this.angle;
									if (c.anim.rope != null) { prot = part.drawRotation; }
								}
							}
						}
					}

					// Depth shading: 0.5 + index / 20 capped at 1, so index 4 gives 0.7 and index
					// 10 and up give 1. It applies only to fadeLayer monsters whose partCount is
					// at least 5, salt tint forces 0.5, and burning darkens it, half as much for
					// giants.
					float pamount = 0.5f + idx / 20f;
					if (pamount > 1f) { pamount = 1f; }
					if (partCount < 5 || !monster.fadeLayer) { pamount = 1f; }
					if (defaultSaltTint) { pamount = 0.5f; }

					float burnt = c.buffs.GetBurnt();
					if (burnt > 0f)
					{
						if (monster.giant) { pamount *= 1f - burnt * 0.5f; }
						else { pamount *= 1f - burnt; }
					}

					Color partColor = new Color(pamount, pamount, pamount, amount);

					// Type 4 monsters are always drawn fully white and opaque, ignoring alpha and
					// shading.
					if (monster.type == 4)
					{
						partColor = new Color(1f, 1f, 1f, 1f);
					}

					// Every part sprite is drawn at half the skeleton's scale.
					pscalingFinal *= 0.5f;

					if (c.buffs.GetUpsideDown())
					{
						pflip = !pflip;

						ploc.Y = loc.Y - (ploc.Y - loc.Y);
						prot = MathHelper.Pi - prot;
					}

					//special offset
					if (drawEquip && c.anim.mouthFrame > 0f)
					{
						switch (part.idx)
						{ // parts that should move w/ the mouth animation
							case 0:
							case 1:
							case 2:
							case 3:
							{
								prot += c.anim.mouthAngle;
								break;
							}
							default: break;
						}
					}

					//actor render
					if (part.idx >= 2000)
					{
						drawGrabbedBy = this.DrawActor(drawGrabbedBy, face, part, ploc, nextIdx, cDef, dyingBossMode);
					}
					else if (part.idx < 256) // normal draw
					{
						// The light item held in the off hand is drawn on the aiming part, except
						// during a buff.
						if (idx == tailOwnerIdx && !swordBuff && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length)
						{
							SheetEdit.TextureSheet.XTexture lightTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].texIdx];
							if (lightTex.IsLoaded())
							{
								Texture2D tex = lightTex.texture;

								int sprite = 0;
								float addAngle = prot;
								float flipped = face == 1 ? 1f : -1f;
								int lightType = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type;
								// Lights other than the head and type 16 lights use sprite 3 on
								// part 25.
								if (lightType != HEAD_IDX && lightType != 16 && part.idx == 25) { sprite = 3; }

								partRect = lightTex.GetSpriteRect(sprite);
								partOrigin = lightTex.GetSpriteOrigin(sprite);

								// Sprite origins are stored in sheet coordinates, so they are made
								// relative to the source rectangle and mirrored when the sprite is
								// flipped.
								partOrigin.X -= partRect.X;
								partOrigin.Y -= partRect.Y;

								bool torchTrig = false;
								// Each light type turns its sprite by its own fraction of pi on
								// each part, with the sign following the facing; head lights also
								// get a flame.
								switch (lightType)
								{
									case HEAD_IDX:
									torchTrig = true;
									switch (part.idx)
									{
										case 24: addAngle += MathHelper.Pi * flipped * -0.5f; partOrigin.X += 10f; break;
										case 28: addAngle += MathHelper.Pi * flipped * -0.15f; break;
										case 25: addAngle -= MathHelper.Pi * flipped * -0.5f; break;
										default: addAngle += MathHelper.Pi * flipped * -0.5f; break;
									}
									break;
									case 16:
									switch (part.idx)
									{
										case 24: addAngle += MathHelper.Pi * flipped * -0.65f; partOrigin.X += 10f; break;
										case 25: addAngle -= MathHelper.Pi * flipped * -0.5f; break;
										default: addAngle += MathHelper.Pi * flipped * -0.5f; break;
									}
									break;
									default:
									switch (part.idx)
									{ // bows
										case 25: addAngle += MathHelper.Pi * flipped * 0.5f; partOrigin.Y += 10f; break; //arm
										case 23: addAngle += 1.8f * flipped; partOrigin.X += 10f; partOrigin.Y += 8f; break;
										case 24: addAngle += -1.3f * flipped; partOrigin.X += 10f; partOrigin.Y += -4f; break;
										default: addAngle += -1.6f * flipped; break;
									}
									break;
								}

								if (!pflip) { partOrigin.X = partRect.Width - partOrigin.X; }

								try
								{
									if (c.buffs.GetUpsideDown())
									{
										addAngle = MathHelper.Pi + addAngle;
									}

									SpriteTools.sprite.Draw(tex, ploc, partRect, partColor, addAngle, partOrigin,
									pscalingFinal, pflip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);

									// The flame goes in an additive batch: the offset (10, -83),
									// scaled by the sprite scale, is rotated by the light's angle
									// to find the tip, where a glow, smoke, sparks and the torch
									// light are placed before the effect batch is restarted.
									if (torchTrig && c.anim.animName != "torch")
									{
										SpriteTools.End();
										SpriteTools.BeginAdditive();

										Vector2 vec2 = ploc;
										Vector2 vec = new Vector2(10f, -83f);
										if (part.idx == 24) { vec.X += 10f; }

										if (!pflip) { vec.X = -vec.X; }
										vec *= pscalingFinal;

										vec2 += (new Vector2((float)Math.Cos(-addAngle), (float)Math.Sin(-addAngle) * -1f) * -vec.X)
										+ (new Vector2((float)Math.Cos(-addAngle - MathHelper.PiOver2), (float)Math.Sin(-addAngle - MathHelper.PiOver2) * -1f) * vec.Y);

										texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(vec2, 0, new Vector2(1f, 1f) * scale * 0.4f, 0f, 1f, 1f, 1f, Rand.GetRandomFloat(0.2f, 0.3f));

										Vector2 loc9 = MapEdit.ScrollManager.GetRealLoc(vec2, 1f);
										float sub = 1f;
										float add = 1f;
										if (c.buffs.GetUpsideDown())
										{
											sub = -1f;
											add = -1f;
										}
										// Upside-down flips the vertical velocity range of the
										// particles so they rise toward the character's feet.
										ParticleManager.AddBackSubtractiveParticle(0, loc9, Rand.GetRandomVec2(-10f, 100f, -300f * add, -200f * add),
										Rand.GetRandomFloat(0.1f, 0.2f), Rand.GetRandomFloat(-1f, 1f), 0, 0);
										ParticleManager.AddBackAdditiveParticle(1, loc9, Rand.GetRandomVec2(-10f, 100f, -300f * sub, -200f * sub) * 0.5f,
										Rand.GetRandomFloat(0.1f, 0.2f), Rand.GetRandomFloat(-1f, 1f), 0, 0);

										if (charTorch == null) { charTorch = new CharTorch(c); }
										charTorch.Set(loc9);
										charTorch.Draw();

										charDraweffects.RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1f, gore, monster);
										c.buffs.SetBuff(19, 0.3f);
									}
								}
								catch (Exception e1)
								{
									// A failure while drawing the light is logged and the loop
									// goes on to the next part.
									GameConsole.WriteLine(e1.StackTrace);
								}
							}
						}

						bool drawRender = false;
						// Armor special 42 sets buff 19 every time a body part is drawn, the same
						// way a lit head torch does.
						if (c.equipment.armor.catalogIdx > -1 && c.equipment.armor.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
						&& LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].special == 42)
						{
							c.buffs.SetBuff(19, 0.3f);
						}

						if (texturesheet.Textures.tex[textureIdx].IsLoaded())
						{
							Texture2D tex = texturesheet.Textures.tex[textureIdx].texture;

							partRect = texturesheet.Textures.tex[textureIdx].GetSpriteRect(part.idx);
							partOrigin = texturesheet.Textures.tex[textureIdx].GetSpriteOrigin(part.idx);
							partOrigin.X -= partRect.X;
							partOrigin.Y -= partRect.Y;
							if (!pflip) { partOrigin.X = partRect.Width - partOrigin.X; }

							// In the hand-first pass only the back items and front cape are drawn;
							// drawRender keeps the body sprite for this part from drawing twice.
							if (i == -1)
							{
								drawRender = true;
								if (c.equipment.active)
								{
									charDrawCosmetics.DrawBackShield(drawHandEquip, prot, pflip, ploc, partColor, pscalingFinal, part.idx);

									if (drawBackWeap)
									{
										charDrawCosmetics.DrawBackWeap(prot, pflip, part.idx, ploc, pscalingFinal, weaponGore, weaponElem,
										dyingBossMode, gore, monster, loc, partColor, weaponElemType, scale);
									}

									if (drawFrontCape)
									{
										charDrawCosmetics.DrawCape(amount, gore, tint, wCloakBack && wCloakBack45, false, false);
										drawFrontCape = false;
									}
								}
							}

							// Creature 8 is hidden unless the main or co-op character has a vision
							// buff, whose strength then becomes the alpha.
							if (monster.creature == 8)
							{
								int playerCount = GameStateManager.coopPlayerIdx > -1 ? 2 : 1;
								bool scanFull = false;
								for (int k = 0; k < playerCount; k++)
								{
									Character scan = (k == 0 ? GameStateManager.GetMainCharacter() : CharMgr.GetPlayerCharacter(ProjectTower.player.PlayerMgr.GetCoopPlayer()));
									if (scan != null)
									{
										float visionEffect = scan.buffs.GetVision();
										if (visionEffect > 0f)
										{
											scanFull = true;
											partColor = new Color(1f, 1f, 1f, visionEffect);
										}
									}
								}
								if (!scanFull)
								{
									drawRender = true;
								}
							}

							//draw the cutout!
							if (part.idx < texturesheet.Textures.tex[textureIdx].GetCellCount() && !dyingBossMode)
							{
								if (!saltTint)
								{
									charDraweffects.DrawBubbleGlows(ploc, scale, idx);
								}
								bool goCutout = false;

								// Cell flags turn on per-part behaviour: 28 creates the rope, 12
								// uses the trigger angle, 36 is a lantern, 41 and 42 draw rope
								// bunches, 27 aims at the AI target and 23 cuts a hole.
								switch (texturesheet.Textures.tex[textureIdx].GetCell(part.idx).flags)
								{
									case 28: if (c.anim.rope == null) { c.anim.rope = new CharRope(c.loc, 0); } break;
									case 12: prot = c.trigs.trigDelta; break;
									case 36: //lantern special effect
									Vector2 pos = ploc + new Vector2((float)Math.Cos(prot + MathHelper.PiOver2), (float)Math.Sin(prot + MathHelper.PiOver2)) * 40f * scale;
									Vector2 realPos = MapEdit.ScrollManager.GetRealLoc(pos, 0f);
									// The lantern position jumps when more than 1000 units away (a
									// squared length of 1,000,000) and otherwise closes ten times
									// frameTime of the gap per frame, about 16% at a frameTime of
									// 0.016.
									if ((realPos - this.lanternLoc).LengthSquared() > 1000000f)
									{
										this.lanternLoc = realPos;
									}

									this.lanternLoc += (realPos - this.lanternLoc) * Game1.frameTime * 10f;

									Vector2 mappedLoc = MapEdit.ScrollManager.GetScreenLoc(lanternLoc, 0);
									// A living character's lantern inside the middle 60% of the
									// screen sets the green lantern frame.
									if (c.hp > 0f && mappedLoc.X > MapEdit.ScrollManager.screenSize.X * 0.2f && mappedLoc.Y > MapEdit.ScrollManager.screenSize.Y * 0.2f
									&& mappedLoc.X < MapEdit.ScrollManager.screenSize.X * 0.8f && mappedLoc.Y < MapEdit.ScrollManager.screenSize.Y * 0.8f)
									{
										MapMgr.glowMgr.greenLanternFrame = 0.1f;
									}

									float mult = 1f;
									// Glows fade with death: dyingFrame 1.5 gives mult 0.5, and
									// from 2 on no glow is added.
									if (c.dyingFrame > 1f) { mult += 1f - c.dyingFrame; }

									if (mult > 0f)
									{
										MapMgr.glowMgr.Add(1, pos, 0.45f, 0.45f, 0.45f, scale * Rand.GetRandomFloat(0.9f, 1.1f) * mult, 0);
										MapMgr.glowMgr.Add(1, pos, 0.35f, 0.5f, 0.35f, scale * Rand.GetRandomFloat(2.75f, 3.25f) * mult, 0);

										MapMgr.glowMgr.Add(0, mappedLoc, 1.1f, 1f, 0.9f, scale * 9f * mult, 0);
										MapMgr.glowMgr.Add(0, mappedLoc, 0.6f, 0.5f, 0.4f, scale * 4f * mult, 0);
									}
									break;
									// Each 41 or 42 part uses two rope slots from the shared rope
									// bunch, and charRope is drawn only while the slot is below
									// 16; after the loop any use turns canTrig off.
									case 41:
									if (GameStateManager.globalRopeBunch == null) { GameStateManager.globalRopeBunch = new ProjectTower.physics.RopeBunch(); }
									Vector2 vect = GameStateManager.globalRopeBunch.UpdateRope(ropeIdx, MapEdit.ScrollManager.GetRealLoc(ploc, 0f), Game1.frameTime);
									texturesheet.Textures.tex[textureIdx].Draw(ploc + new Vector2((float)Math.Cos(vect.X + MathHelper.PiOver2), (float)Math.Sin(vect.X + MathHelper.PiOver2)) * scale * 110f,
									14, scale * 0.5f * new Vector2(1f, 1f), vect.Y, 1f, 1f, 1f, amount);

									texturesheet.Textures.tex[textureIdx].Draw(ploc, 8, scale * 0.5f * new Vector2(1f, 1f), vect.X, 1f, 1f, 1f, amount);
									ropeIdx++;

									vect = GameStateManager.globalRopeBunch.UpdateRope(ropeIdx, MapEdit.ScrollManager.GetRealLoc(ploc, 0f), Game1.frameTime);
									texturesheet.Textures.tex[textureIdx].DrawFlipped(ploc + new Vector2((float)Math.Cos(prot + MathHelper.PiOver2), (float)Math.Sin(prot + MathHelper.PiOver2)) * pscalingFinal.Y * 150f
									+ new Vector2((float)Math.Cos(vect.X + MathHelper.PiOver2), (float)Math.Sin(vect.X + MathHelper.PiOver2)) * scale * 90f,
									15, scale * 0.5f * new Vector2(1f, 1f), vect.Y, 1f, 1f, 1f, amount);

									texturesheet.Textures.tex[textureIdx].DrawFlipped(ploc + new Vector2((float)Math.Cos(prot + MathHelper.PiOver2), (float)Math.Sin(prot + MathHelper.PiOver2)) * pscalingFinal.Y * 150f,
									9, scale * 0.5f * new Vector2(1f, 1f), vect.X, 1f, 1f, 1f, amount);

									if (ropeIdx < 16) { GameStateManager.globalRopeBunch.charRope[ropeIdx].Draw(); }
									ropeIdx++;
									break;
									case 42:
									if (GameStateManager.globalRopeBunch == null) { GameStateManager.globalRopeBunch = new ProjectTower.physics.RopeBunch(); }
									Vector2 vect2 = GameStateManager.globalRopeBunch.UpdateRope(ropeIdx, MapEdit.ScrollManager.GetRealLoc(ploc, 0f), Game1.frameTime);
									texturesheet.Textures.tex[textureIdx].Draw(ploc + new Vector2((float)Math.Cos(vect2.X + MathHelper.PiOver2), (float)Math.Sin(vect2.X + MathHelper.PiOver2)) * scale * 90f, 15, scale * 0.5f * new Vector2(1f, 1f), vect2.X, 1f, 1f, 1f, amount);
									texturesheet.Textures.tex[textureIdx].Draw(ploc, 9, scale * 0.5f * new Vector2(1f, 1f), vect2.X, 1f, 1f, 1f, amount);
									ropeIdx++;

									vect2 = GameStateManager.globalRopeBunch.UpdateRope(ropeIdx, MapEdit.ScrollManager.GetRealLoc(ploc, 0f), Game1.frameTime);
									texturesheet.Textures.tex[textureIdx].DrawFlipped(ploc + new Vector2((float)Math.Cos(prot), (float)Math.Sin(prot)) * pscalingFinal.Y * 50f
									+ new Vector2((float)Math.Cos(vect2.X + MathHelper.PiOver2), (float)Math.Sin(vect2.X + MathHelper.PiOver2)) * scale * 110f, 14, scale * 0.5f * new Vector2(1f, 1f), vect2.X, 1f, 1f, 1f, amount);

									texturesheet.Textures.tex[textureIdx].DrawFlipped(ploc + new Vector2((float)Math.Cos(prot), (float)Math.Sin(prot)) * pscalingFinal.Y * 50f, 8, scale * 0.5f * new Vector2(1f, 1f), vect2.X, 1f, 1f, 1f, amount);

									if (ropeIdx < 16) { GameStateManager.globalRopeBunch.charRope[ropeIdx].Draw(); }
									ropeIdx++;
									break;
									case 27:
									if (c.charAI.targetIdx > -1)
									{
										// Points the part at the current AI target, adding pi when
										// the sprite is flipped.
										prot = Trig.GetAngle(CharMgr.character[c.charAI.targetIdx].loc, c.loc);
										if (pflip) { prot += MathHelper.Pi; }
									}
									break;
									case 23:
									// The cutout draws in a subtractive batch with alpha A/1000,
									// so at most 0.255 since A is a byte; goCutout then restarts
									// the effect batch.
									if (!drawRender)
									{
										SpriteTools.End();
										SpriteTools.BeginSubtractive();
										texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ploc, 0, new Vector2(1f, 2f) * scale * 0.9f, prot, 1f, 1f, 1f, partColor.A / 1000f);
										goCutout = true;
									}
									break;
								}

								if (goCutout) { charDraweffects.RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1f, gore, monster); }
							}

							if (ConfigMgr.bloodGore == 0 && charGib != null && charGib.active && charGib.part[idx].exists)
							{
								drawRender = true;
							}

							if (texturesheet.Textures.tex[textureIdx].IsLoaded() && !drawRender)
							{
								// In dying mode each drawn part widens the bounding box used for
								// the boss center, and the glowing-death effect gets the part's
								// source rectangle in texture coordinates, such as x 64 on a
								// 512-wide sheet giving 0.125.
								if (dyingBossMode)
								{
									if (ploc.Y < topLeft.Y) { topLeft.Y = ploc.Y; }
									if (ploc.X < topLeft.X) { topLeft.X = ploc.X; }
									if (ploc.Y > bottomRight.Y) { bottomRight.Y = ploc.Y; }
									if (ploc.X > bottomRight.X) { bottomRight.X = ploc.X; }

									CharEffects.StartGlowingDeath(idx % 4, new Vector2((float)partRect.X / (float)tex.Width, (float)partRect.Y / (float)tex.Height),
									new Vector2((float)partRect.Right / (float)tex.Width, (float)partRect.Bottom / (float)tex.Height), c.dyingFrame, tex);
								}

								SpriteTools.sprite.Draw(tex, ploc, partRect, partColor, prot, partOrigin,
								pscalingFinal, pflip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
							}

							// Cells with nonzero flags also get glow effects.
							if (!dyingBossMode && part.idx < texturesheet.Textures.tex[textureIdx].GetCellCount()
							&& texturesheet.Textures.tex[textureIdx].GetCell(part.idx).flags > 0)
							{
								charDraweffects.DrawGlowEffects(amount, ploc, scale, prot, part.idx, gore, monster, pflip, dyingBossMode);
							}

							// Every part that reaches this point counts toward drawCenter,
							// including ones drawRender kept hidden.
							scanLoc += ploc;
							scanLocCounter++;

							//cosmetics
							if (drawEquip)
							{
								// Eyes and mouth are drawn over the matching body part before the
								// clothing layers.
								charDrawCosmetics.DrawEyesAndMouth(part.idx, ploc, pflip, partColor, prot, pscalingFinal);

								//clothes
								for (int r = 0; r < 6; r++)
								{
									int scanIdx = r;

									//switch places for hair / head priority
									if (scanIdx == 5 || scanIdx == 4)
									{
										if (c.equipment.helm.catalogIdx > -1 && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
										&& LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 2)
										{
											if (c.playerIdx <= -1 || ConfigMgr.hideHelmet != 1)
											{
												switch (scanIdx)
												{									
													case 5: scanIdx = 4; break;
													case 4: scanIdx = 5; break;
													default: break;
												}
											}
										}
									}

									SheetEdit.TextureSheet.XTexture clothesTex = null;

									switch (scanIdx)
									{
										// Boots with flags 3 use their second texture on skin
										// class 1; without boots the smallclothes boots are used.
										case 0:
										if (c.equipment.boots.catalogIdx > -1 && c.equipment.boots.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
										{
											clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].texIdx];
											if (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].flags == 3 && c.equipment.skinClass == 1)
											{
												clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].texIdx2];
											}
										}
										else
										{
											clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[LootEdit.loot.LootCatalog.smallclothesBootsIdx].texIdx];
										}

										charClothesMap.SetTex(0, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										case 1:
										// Armor with these flags uses its second texture on skin
										// class 1; without armor only skin class 1 gets the
										// smallclothes armor.
										if (c.equipment.armor.catalogIdx > -1 && c.equipment.armor.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
										{
											clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx];
											if ((LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 3
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 6
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 8
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 10
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 16
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 13
											|| LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == HEAD_IDX) && c.equipment.skinClass == 1)
											{
												clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx2];
											}
										}
										else if (c.equipment.skinClass == 1)
										{
											// basic sprite has a generic Idx
											clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[LootEdit.loot.LootCatalog.smallclothesArmorIdx].texIdx];
										}

										charClothesMap.SetTex(1, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										case 2:
										if (c.equipment.gloves.catalogIdx > -1 && c.equipment.gloves.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
										{
											clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].texIdx];
											if (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].flags == 3 && c.equipment.skinClass == 1)
											{
												clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].texIdx2];
											}
										}

										charClothesMap.SetTex(2, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										case 3:
										// Beard 0 or below means none; with the helmet hidden the
										// full beard stays, mode 3 and up uses the base beard, and
										// with no mode a helm with flags 2 hides the beard while
										// flags 4 uses the base one.
										if (c.equipment.beard > -1 && c.equipment.beard != 0 && c.equipment.beard < ProjectTower.player.BeardCatalog.beardType.Length
										&& ProjectTower.player.BeardCatalog.beardType[c.equipment.beard].textureIdx != -1)
										{
											clothesTex = texturesheet.Textures.tex[BeardCatalog.beardType[c.equipment.beard].textureIdx];

											if (c.playerIdx <= -1 || ConfigMgr.hideHelmet != 1) //hide your beard, no hair
											{
												if (specialCosmeticMode >= SPECIAL_COSMETIC_MODE_HELM_BEARD) { clothesTex = texturesheet.Textures.tex[BeardCatalog.beardType[c.equipment.beard].baseTextureIdx]; }
												else if (c.equipment.helm.catalogIdx > -1 && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length && specialCosmeticMode == SPECIAL_COSMETIC_MODE_NONE)
												{
													if (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 2)
													{
														clothesTex = null;
													}
													if (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 4)
													{
														clothesTex = texturesheet.Textures.tex[BeardCatalog.beardType[c.equipment.beard].baseTextureIdx];
													}
												}
											}
										}

										charClothesMap.SetTex(3, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										case 4:
										// Hair 0 or below means none; mode 2 and up uses base
										// hair, and with no mode a helm with flags 11 prefers hat
										// hair, flags 2 keeps full hair and any other helm uses
										// base hair when one exists.
										if (c.equipment.hair > -1 && c.equipment.hair != 0 && c.equipment.hair < ProjectTower.player.HairCatalog.hairType.Length
										&& ProjectTower.player.HairCatalog.hairType[c.equipment.hair].textureIdx != -1)
										{
											clothesTex = texturesheet.Textures.tex[HairCatalog.hairType[c.equipment.hair].textureIdx];

											if (ConfigMgr.hideHelmet != 1 || c.playerIdx <= -1)
											{
												if (specialCosmeticMode >= SPECIAL_COSMETIC_MODE_HELM_HAIR)
												{
													if (ProjectTower.player.HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1)
													{
														clothesTex = texturesheet.Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
													}
												}
												else if (c.equipment.helm.catalogIdx > -1 && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length && specialCosmeticMode == SPECIAL_COSMETIC_MODE_NONE)
												{
													switch (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags)
													{
														case 2: break;
														case 11:
															if (ProjectTower.player.HairCatalog.hairType[c.equipment.hair].hatHairTextureIdx != -1)
															{
																clothesTex = texturesheet.Textures.tex[HairCatalog.hairType[c.equipment.hair].hatHairTextureIdx];
															}
															else if (ProjectTower.player.HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1)
															{
																clothesTex = texturesheet.Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
															}
															break;
														default:
															if (ProjectTower.player.HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1)
															{
																clothesTex = texturesheet.Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
															}
															break;
													}
												}
											}
										}

										charClothesMap.SetTex(4, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										case 5:
										// Any special cosmetic mode or a hidden player helmet
										// leaves the helm layer empty.
										if (specialCosmeticMode < SPECIAL_COSMETIC_MODE_HIDE_HELM)
										{
											if (ConfigMgr.hideHelmet != 1 || c.playerIdx <= -1) //hide your helmet
											{
												if (c.equipment.helm.catalogIdx > -1 && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length)
												{
													clothesTex = texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].texIdx];
												}
											}
										}

										charClothesMap.SetTex(5, texturesheet.Textures.tex[textureIdx], clothesTex);
										break;
										default: break;
									}

									// A clothing cell is drawn only when its flags equal the body
									// part's idx, which ties it to that part.
									if (clothesTex != null)
									{
										if (clothesTex.IsLoaded())
										{
											int clothesIdx = -1;
											if (part.idx < charClothesMap.baseTexClothesIdx.Length)
											{
												clothesIdx = charClothesMap.baseTexClothesIdx[part.idx].texIdx[r];
											}
											if (clothesIdx > -1 && clothesIdx < clothesTex.cell.Length)
											{
												XSprite cellMarker = clothesTex.GetCell(clothesIdx);
												// A null cell leaves the layer loop, so the later
												// layers are skipped for this part.
												if (cellMarker == null) { break; }
												int partDrawIdx = part.idx;

												Vector2 totalScale = pscalingFinal;

												if (cellMarker.flags == partDrawIdx)
												{
													partRect = clothesTex.GetSpriteRect(clothesIdx);
													partOrigin = clothesTex.GetSpriteOrigin(clothesIdx);
													partOrigin.X -= partRect.X;
													partOrigin.Y -= partRect.Y;

													if (!pflip) { partOrigin.X = partRect.Width - partOrigin.X; }
													Color clothesColor = partColor;

													if (scanIdx == 3)
													{ // beard
														// While the mouth is open the beard is stretched
														// except for mouth shapes 1 and 3: beard 4 by 5%
														// with its origin raised one pixel, every other
														// beard by 10%.
														if (c.anim.mouth > 0) // dont compress on the mouth on these shapes
														{
															switch (c.anim.mouthShape)
															{
																case 1: break;
																case 3: break;
																default:
																if (c.equipment.beard == 4)
																{
																	partOrigin.Y -= 1f;
																	totalScale.Y *= 1.05f;
																}
																else { totalScale.Y *= 1.1f; }
																break;
															}
														}
														if (c.equipment.beardColor > -1 && c.equipment.beardColor < ProjectTower.player.HairCatalog.hairColor.Length)
														{
															clothesColor = HairCatalog.hairColor[c.equipment.beardColor].color;
															// Hair colors carry their own alpha, which is scaled
															// by the part alpha while it lies between 0 and 1.
															if (amount < 1f && amount >= 0f) { clothesColor.A = (byte)(clothesColor.A * amount); }    //alpha
														}
													}
													if (scanIdx == 4 && c.equipment.hairColor > -1 && c.equipment.hairColor < ProjectTower.player.HairCatalog.hairColor.Length)
													{
														clothesColor = HairCatalog.hairColor[c.equipment.hairColor].color;
														if (amount < 1f && amount >= 0f) { clothesColor.A = (byte)(clothesColor.A * amount); }    //alpha
													}

													SpriteTools.sprite.Draw(clothesTex.texture, ploc, partRect, clothesColor, prot, partOrigin,
													totalScale, pflip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
												}
											}
										}
									}

									if (c.playerIdx > -1)
									{
										charDrawCosmetics.DrawConsumable(part.idx, consumableIdx, pflip, ploc, pscalingFinal, prot, pamount, amount);
									}

									// draw robe
									if (drawClothes && r == 0 && idx == armIdx && clothesTex != null && clothesTex.IsLoaded())
									{
										int clothesCellCount2 = clothesTex.GetCellCount();
										for (int i3 = 0; i3 < clothesCellCount2; i3++)
										{
											XSprite cellMarker = clothesTex.GetCell(i3);
											if (cellMarker == null) { break; }
											if (cellMarker.flags == 50)
											{
												CharRobeVertexBufferDraw.DrawRobe(c, clothesTex, cellMarker, gore, tint);
											}
										}
									}

									if (drawLegEquip)
									{
										if (wCloakBack45)
										{
											if (drawBackCape && r == 0 && idx == armIdx)
											{
												charDrawCosmetics.DrawCape(amount, gore, tint, true, true, false);
												drawBackCape = false;
											}
										}
										// The second cape is drawn at the arm part, and the first
										// cape's nodes are set back right after so its own draw
										// stays correct.
										if (swordFixLeft && r == 0 && idx == armIdx && charCloth.Length > 1)
										{
											charCloth[1].SetNodes(amount, gore);
											charDrawCosmetics.DrawCape(amount, gore, tint, true, false, true);
											charCloth[0].SetNodes(amount, gore);
											swordFixLeft = false;
										}
										// A right-side second cape draws at parts 14 and 15; parts
										// 16 and 17 only reset the nodes, and in the hand-first
										// pass it draws only when swordFixLegRight is set.
										if (swordFixRight && charCloth.Length > 1)
										{
											if (i != -1)
											{
												if (part.idx == 14 || part.idx == HEAD_IDX)
												{
													charCloth[1].SetNodes(amount, gore);
													charDrawCosmetics.DrawCape(amount, gore, tint, true, false, true);
													charCloth[0].SetNodes(amount, gore);
													swordFixRight = false;
												}
												else if (part.idx == 16 || part.idx == 17)
												{
													charCloth[1].SetNodes(amount, gore);
													charCloth[0].SetNodes(amount, gore);
													swordFixRight = false;
												}
											}
											else if (swordFixLegRight)
											{
												charCloth[1].SetNodes(amount, gore);
												charDrawCosmetics.DrawCape(amount, gore, tint, true, false, true);
												charCloth[0].SetNodes(amount, gore);
												swordFixRight = false;
											}
										}
									}
								}
							}
							// Part lights are added for every drawn body part.
							charDraweffects.DrawLight(part, ploc, scale, monster);

							//draw cape
							if (part.idx >= 14 && part.idx < 16 && !drawRender && c.equipment.active)
							{
								if (drawBackCape && !wCloakBack45)
								{
									charDrawCosmetics.DrawCape(amount, gore, tint, true, true, false);
									drawBackCape = false;
								}
							}

							if (part.idx >= 16 && part.idx < 18 && c.equipment.active)
							{
								if (drawBackCape && !wCloakBack45)
								{
									charDrawCosmetics.DrawCape(amount, gore, tint, true, false, false);
									drawBackCape = false;
								}
								charDrawCosmetics.DrawFrontShield(drawSword, prot, part.idx, pflip, ploc, partColor, pscalingFinal);
							}
						}
					}
					else if (part.idx < 384) // draw sword. front
					{
						if (c.equipment.active)
						{
							// Main-hand parts need either a main weapon or a consumable.
							if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 || consumableIdx > -1)
							{
								switch (part.idx - 256)
								{
									// Up to three swoosh layers, each with five values starting at
									// 10 + 5k: red, green, blue, alpha and size. Layer 1 reads
									// values 15 to 19, a layer with zero alpha is skipped, and the
									// largest size is kept for swooshSize.
									case 32: case 33: case 34: case 35: // draw swoosh
									{
										if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
										&& c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
										{
											LootEdit.LootDef swoosh = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
											float furthest = -1f;

											for (int i2 = 0; i2 < 3; i2++)
											{
												if (swoosh.values[13 + i2 * 5] > 0f)
												{
													XTexture swooshTex = ProjectTower.texturesheet.Textures.tex[ParticleManager.swooshesTexIdx];
													int spriteIdx = part.idx - 256 - 32;

													partRect = swooshTex.GetSpriteRect(spriteIdx);
													partOrigin = swooshTex.GetSpriteOrigin(spriteIdx);

													partOrigin.X -= partRect.X;
													partOrigin.Y -= partRect.Y;

													if (!pflip) { partOrigin.X = partRect.Width - partOrigin.X; }

													Vector2 swooshScale = pscalingFinal * swoosh.values[14 + i2 * 5] * 2f;
													partColor = new Color(swoosh.values[10 + i2 * 5], swoosh.values[11 + i2 * 5], swoosh.values[12 + i2 * 5], swoosh.values[13 + i2 * 5]);

													SpriteTools.sprite.Draw(swooshTex.texture, ploc, partRect, partColor, prot, partOrigin,
													swooshScale, pflip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);

													if (swoosh.values[14 + i2 * 5] > furthest) { furthest = swoosh.values[14 + i2 * 5]; }
												}
											}

											// Stored so other code can place hit effects along the
											// swoosh.
											swooshDraw = part.idx - 256;
											swooshSize = furthest * pscalingFinal * 2f / scale;
											swooshLoc = MapEdit.ScrollManager.GetRealLoc(ploc, 1f);
											swooshRotation = prot;
											swooshFlip = pflip;
										}
										break;
									}
									default:
									XTexture texture = c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length ? texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].texIdx] : null;
									int sprite = part.idx - 256;

									// A consumable replaces the weapon sprite, except during a
									// buff, in the listed animations that show the weapon's own
									// sprite, and for deadprop.
									if (consumableIdx > -1 && !swordBuff)
									{
										texture = texturesheet.Textures.tex[LootEdit.loot.Consumables.consumableTexIdx];
										sprite = consumableIdx;

										switch (c.anim.animName)
										{
											case "bottle":
											case "bottleread":
											case "ledgebrand":
											case "bottlereadend":
											case "jesterbrand":
											case "noblesbrand":
											case "takehead":
												sprite = part.idx - 256;
												break;
											default: break;
										}

										if (monster.name == "deadprop")
										{
											sprite = part.idx - 256;
										}
									}
									if (texture != null)
									{
										if (texture.IsLoaded())
										{
											partRect = texture.GetSpriteRect(sprite);
											partOrigin = texture.GetSpriteOrigin(sprite);
											partOrigin.X -= partRect.X;
											partOrigin.Y -= partRect.Y;
											if (!pflip) { partOrigin.X = partRect.Width - partOrigin.X; }

											int ty = c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length ? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type : -1;

											// Fists (no weapon) and types 8-11, 16 and 21 never
											// show weapon blood.
											if (ty == -1 // fists
											|| (ty >= 8 && ty <= 11) || (ty == 16) || (ty == 21))
											{
												weaponGore = 0f;
											}

											// The weapon effect shader is used only for this
											// sprite, then the effect batch is restarted.
											if (weaponGore > 0f || weaponElem > 0f)
											{
												Vector2 vec = texture.GetSpriteOrigin(sprite);
												CharEffects.StartWeaponGore(weaponGore > 1f ? 1f : weaponGore, weaponElem, weaponElemType, vec, ty, sprite, texture.texture);
											}

											SpriteTools.sprite.Draw(texture.texture, ploc, partRect, partColor, prot, partOrigin,
											pscalingFinal, pflip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);

											if (weaponGore > 0f || weaponElem > 0f)
											{
												charDraweffects.RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1f, gore, monster);
											}

											// Player weapon charms are drawn only when no
											// consumable is held.
											if (consumableIdx <= -1 && c.playerIdx > -1)
											{
												int special = c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
												? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special : 0;

												int flags = c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
												? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].flags : 0;

												charDrawCosmetics.CheckWeaponCharm(ty, sprite, special, flags, scale, prot, ploc, pflip, amount, part.scaling, false);
											}
										}
									}
									break;
								}
							}
						}
					}
					else if (part.idx < 512) // drawShield
					{
						DrawShield(swordBuff, partColor, pflip, tailOwnerIdx, part, prot, ploc, pscalingFinal);
					}
					else if (part.idx >= 1000) // triggers
					{
						DrawTriggers(part, ploc, scale, dyingBossMode, gore, monster, pscalingFinal);
					}
				}
			}

			// Sum divided by count; with no counted part both are zero.
			drawCenter = scanLoc / scanLocCounter;

			if (charGib != null && charGib.active)
			{
				charGib.Draw();
			}

			// If no actor part drew the grabber this frame the grab is broken: the grabber gets a
			// hit animation, state 1, zero trajectory and lets go, and this character goes back to
			// idle.
			if (c.grabbedBy > -1 && !drawGrabbedBy)
			{
				CharMgr.character[c.grabbedBy].anim.SetAnimation("fhit");
				CharMgr.character[c.grabbedBy].state = 1;
				CharMgr.character[c.grabbedBy].traj = new Vector2();
				CharMgr.character[c.grabbedBy].grabbing = -1;

				c.grabbedBy = -1;

				c.anim.SetAnimation("idle");
			}

			if (dyingBossMode)
			{
				// The dying-boss center is picked at random within the middle tenth of the parts'
				// bounding box and given as a fraction of screen size.
				CharEffects.dyingBossCenter = Rand.GetRandomVec2(topLeft.X + (bottomRight.X - topLeft.X) * 0.45f, topLeft.X + (bottomRight.X - topLeft.X) * 0.55f,
					topLeft.Y + (bottomRight.Y - topLeft.Y) * 0.45f, topLeft.Y + (bottomRight.Y - topLeft.Y) * 0.55f)
					/ MapEdit.ScrollManager.screenSize;
			}

			if (ropeIdx > 0 && GameStateManager.globalRopeBunch != null)
			{
				GameStateManager.globalRopeBunch.canTrig = false;
			}
		}

		/// <summary>
		/// After a drop of at least 1440 units while held by a fiend, dog or eye scorpion, a player
		/// near the ground is killed on landing: crunch sound, death landing animation, a snap to
		/// the monster's ground, and the grab released.
		/// </summary>
		private void TestGrabFallDamage(Character player, Character monster)
		{
			if (monster.anim.animName == "rescued") { return; }

			string[] kills = new string[]{
				"fiend",
				"dog",
				"eyescorpion"
			};
			bool valid = kills.Contains(MonsterCatalog.catalog[monster.monsterIdx].name);

			if (valid)
			{
				float ground1 = CharCols.GetGround(player.loc);
				float ground2 = CharCols.GetGround(monster.loc);
				if (Math.Abs(player.loc.Y - ground1) < 600f && Math.Abs(player.update.grabLastGroundedLoc.Y - player.update.lastGroundedLoc.Y) >= 1440f)
				{
					Sound.Play3DSound("crunch", player.loc, 0);
					player.anim.SetAnimation("hitlanddie");
					player.update.lastGroundedLoc = new Vector2(monster.loc.X, CharCols.GetGround(monster.loc));
					player.loc = new Vector2(monster.loc.X, CharCols.GetGround(monster.loc));
					player.traj.X++;
					player.traj.Y++;

					player.grabbing = -1;
					monster.grabbedBy = -1;
				}
			}
		}

		/// <summary>
		/// For a part of 2000 or more on a grabbed character, moves the grabber onto the part's
		/// screen position and draws it with frame idx - 2000, interpolating toward idx - 1999 with
		/// this character's keyframe timing; it returns true once such a part was handled.
		/// </summary>
		private bool DrawActor(bool drawGrabbedBy, int face, xCharEdit.Character.Part part, Vector2 location, int nextIdx, xCharEdit.Character.CharDef cDef, bool dyingBossMode)
		{
			if (c.grabbedBy > -1)
			{
				drawGrabbedBy = true;

				// Both branches invert the facing when the part is flipped, so touching is face
				// XOR part.flip.
				int touching = face;
				if (touching == 1)
				{
					if (part.flip == 1) { touching = 1 - touching; }
				}
				else if (part.flip == 1) { touching = 1 - touching; }

				Character scanGrabbedBy = CharMgr.character[c.grabbedBy];

				// The grab counts only when the grabber still points back at this character;
				// otherwise the link is cleared here.
				if (scanGrabbedBy.grabbing == c.ID)
				{
					MonsterDef monsterScanGrabbedBy = MonsterEdit.monsters.MonsterCatalog.catalog[scanGrabbedBy.monsterIdx];
					xCharEdit.Character.CharDef cDefScanGrabbedBy = CharDefMgr.charDefList[monsterScanGrabbedBy.defIdx];

					scanGrabbedBy.face = 1 - touching;
					bool locOverwrite = false;
					// A player grabber is moved out of walls first, and the wall position then
					// wins over the part position.
					if (scanGrabbedBy.playerIdx > -1)
					{
						Vector2 screenLoc = MapEdit.ScrollManager.GetRealLoc(location, 1f);
						Vector2 wallLoc = CharCols.GetWallAdjustedLoc(scanGrabbedBy, scanGrabbedBy.loc, screenLoc);
						if ((int)wallLoc.X != (int)screenLoc.X)
						{
							scanGrabbedBy.loc = wallLoc;
							scanGrabbedBy.update.lastGroundedLoc = new Vector2(scanGrabbedBy.loc.X, CharCols.GetGround(scanGrabbedBy.loc));
							locOverwrite = true;
						}
					}

					if (!locOverwrite)
					{
						scanGrabbedBy.loc = MapEdit.ScrollManager.GetRealLoc(location, 1f);
						// When the two grounds are more than 200 units apart the grabber keeps
						// this character's Y; otherwise the fall-damage check runs and the
						// grabber's grounded position is updated.
						if (Math.Abs(CharCols.GetGround(c.loc) - CharCols.GetGround(scanGrabbedBy.loc)) > 200f)
						{
							scanGrabbedBy.loc.Y = c.loc.Y;
						}
						else
						{
							TestGrabFallDamage(scanGrabbedBy, c);
							scanGrabbedBy.update.lastGroundedLoc = new Vector2(scanGrabbedBy.loc.X, CharCols.GetGround(scanGrabbedBy.loc));
						}
					}

					// A shadow is drawn only while the grabber is within 10 units of its last
					// ground height.
					if (scanGrabbedBy.loc.Y > scanGrabbedBy.update.lastGroundedLoc.Y - 10f)
					{
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(location,
						0, new Vector2(1f, 0.4f) * MapEdit.ScrollManager.cannedDepth[0],
						0f, 0f, 0f, 0f, 0.5f);
					}

					if (nextIdx > -1)
					{
						xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
						if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
						{
							c.anim.key = 0;
						}

						// The grabber's skeleton is interpolated with this character's key and
						// frame timing but with the grabber's own frames.
						scanGrabbedBy.draw.UpdateLerpedSkeleton(animation, animation.keyFrame[c.anim.key], c.anim.frame, cDefScanGrabbedBy.frame[part.idx - 2000], cDefScanGrabbedBy, part.idx - 1999, touching);
					}
					// actorDraw true tells the grabber's Draw to skip its own skeleton update so
					// the pose set above is kept.
					scanGrabbedBy.draw.Draw(CharDefMgr.charDefList[monsterScanGrabbedBy.defIdx], location, touching, MapEdit.ScrollManager.cannedDepth[0], part.idx - 2000, nextIdx > -1 ? part.idx - 1999 : -1, true, -1f, false, false, dyingBossMode);

					//check to see if rescued
					if (c.anim.animName == "rescued")
					{
						MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(scanGrabbedBy.loc + new Vector2(0f, -40f), 0), 0.15f, 0.15f, 0.15f, MapEdit.ScrollManager.cannedDepth[0] * 3f, 1);
					}
				}
				else
				{
					c.grabbedBy = -1;
				}
			}

			return drawGrabbedBy;
		}
		/// <summary>
		/// Draws the off-hand item on parts 384-511 with sprite idx - 384, for sword-and-shield
		/// loadouts that are not two-handed and have no aiming part, or during a buff.
		/// </summary>
		private void DrawShield(bool buff, Color color, bool flip, int shieldHandIdx, xCharEdit.Character.Part part, float rotation, Vector2 location, Vector2 scaling)
		{
			if (c.equipment.active && c.equipment.HasSwordShieldLoadout())
			{
				if ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1
				&& ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length)
				|| (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length))
				&& shieldHandIdx == -1 && !c.equipment.twoHanded[c.equipment.loadoutIdx]) || buff)
				{
					// Texture chosen from the off-hand slot: a negative index or category 4 gives
					// none, indices below 128 come from category 1, and higher ones from category
					// 0 at index - 128.
					XTexture weapTexture = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0 ? null
					: c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 4 ? null
					: c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 ? c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length ? texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].texIdx] : null
					: c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length ? texturesheet.Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].texIdx] : null;

					// Category 1 items of type 4 are not drawn here.
					if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length
					&& c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
					{
						weapTexture = null;
					}

					int sprite = part.idx - 384;

					// During a buff a held consumable replaces the shield sprite.
					if (consumableIdx > -1)
					{
						if (buff)
						{
							weapTexture = texturesheet.Textures.tex[LootEdit.loot.Consumables.consumableTexIdx];
							sprite = consumableIdx;
						}
					}

					if (weapTexture != null)
					{
						if (weapTexture.IsLoaded())
						{
							Rectangle partRect = weapTexture.GetSpriteRect(sprite);
							Vector2 partOrigin = weapTexture.GetSpriteOrigin(sprite);
							partOrigin.X -= partRect.X;
							partOrigin.Y -= partRect.Y;

							if (!flip) { partOrigin.X = partRect.Width - partOrigin.X; }

							SpriteTools.sprite.Draw(weapTexture.texture, location, partRect, color, rotation, partOrigin,
							scaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
						}
					}
				}
			}
		}

		private void DrawTriggers(xCharEdit.Character.Part part, Vector2 location, float scale, bool dyingBossMode, float gore, MonsterDef mDef, Vector2 scaling)
		{
			// Trigger codes are the part index minus 1000.
			switch (part.idx - 1000) // triggers
			{
				case 98: case 99: case 100: case 101: case 102: case 103: // draw chars w/ alpha
				// Codes 98-103 draw boss child 0-5: the first existing character whose parent is
				// this one and whose child index matches, placed 220 units lower scaled by depth.
				int partner = part.idx - 1000 - 98;
				int partnerIdx = -1;
				for (int i = 0; i < CharMgr.maxChars; i++)
				{
					if (CharMgr.character[i].exists && CharMgr.character[i].bossParentIdx == c.ID && CharMgr.character[i].bossChildIdx == partner)
					{
						partnerIdx = i;
						break;
					}
				}

				if (partnerIdx > -1)
				{
					CharMgr.character[partnerIdx].draw.Draw(location + new Vector2(0f, 220f) * MapEdit.ScrollManager.cannedDepth[0], scale, CharMgr.character[partnerIdx].anim.GetGore(), dyingBossMode);
				}
				break;
				case 154:
				// A faint purple glow five times the part's x scale.
				texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 0, new Vector2(1f, 1f) * scaling.X * 5f,
				0f, 0.5f, 0f, 0.5f, 0.1f);
				break;
				case 171: case 172:
				// The noose unfolds by nooseFrame - 1, or fully for code 172. At 0.3, sin(0.3 * pi
				// / 2) is about 0.45, so the 20 alternating segments sit about 12.7 units apart
				// times scale, lean 0.7 rad to either side of vertical and fade from full alpha
				// down to 1/20.
				if (nooseFrame <= 0f) { nooseFrame = 1.3f; }

				float amount = nooseFrame - 1f;
				if (part.idx - 1000 == 172) { amount = 1f; }
				float sine = (float)Math.Sin(amount * MathHelper.PiOver2);
				float sine2 = sine;

				for (int i = 0; i < 20; i++)
				{
					float lscale = i % 2 == 0 ? 1f : sine2;
					float rot = MathHelper.PiOver2; //90degrees

					rot += (1f - amount) * (i % 2 == 0 ? -1f : 1f);

					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(location + new Vector2(0f, i * sine * 28f * -scale),
					133, new Vector2(1f, 1f) * scale * 0.5f,
					rot, lscale, lscale, lscale, (20f - i) / 20f);
				}
				break;
				case 175: // candlelight
				// The candle draws in an additive batch and the effect batch is restarted
				// afterwards.
				SpriteTools.End();
				SpriteTools.BeginAdditive();

				CharDrawEffects.DrawCandle(location, scale * 0.5f);
				charDraweffects.RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1f, gore, mDef);
				break;
				default: break;
			}
		}

		/// <summary>
		/// Picks how the pose is prepared: a normal lerp toward the next frame, a hover pass from
		/// the frame to itself at time 0, or a forced pass for players below world Y 49900 or
		/// aiming; it returns the next index the part loop should use.
		/// </summary>
		private int UpdateSkeleton(int nextIdx, bool actorDraw, xCharEdit.Character.CharDef cDef, xCharEdit.Character.Frame frame, int face, bool hover, int frameIdx)
		{
			if (nextIdx > -1 && !actorDraw) // lerped!
			{
				xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
				if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
				{
					c.anim.key = 0;
				}

				this.UpdateLerpedSkeleton(animation, animation.keyFrame[c.anim.key], c.anim.frame, frame, cDef, nextIdx, face);
			}
			else if (hover) // hover mode
			{
				xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
				if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
				{
					c.anim.key = 0;
				}

				this.UpdateLerpedSkeleton(animation, animation.keyFrame[c.anim.key], 0f, frame, cDef, frameIdx, face);
			}
			else if (c.playerIdx > -1)
			{
				//checks to see if the players are going "off skeleton" e.g; not lerping correctly
				bool forceLerpUpdate = false;
				if (c.loc.Y >= 49900f)
				{
					forceLerpUpdate = true;
				}

				//aim torso
				if (c.trigs.torsoAngle != 0f)
				{
					forceLerpUpdate = true;
				}
				else if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
				&& c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length
				&& LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX)
				{
					for (int i = 0; i < frame.part.Length; i++)
					{
						if (frame.part[i].idx >= 384 && frame.part[i].idx < 512)
						{
							forceLerpUpdate = true;
							break;
						}
					}
				}

				//force update for off anim frame stuff
				if (forceLerpUpdate)
				{
					// Returning frameIdx makes the part loop take the lerp path, so it reads the
					// transforms just prepared.
					nextIdx = frameIdx; //trick the draw
					xCharEdit.Character.Animation animation = cDef.animation[c.anim.anim];
					if (c.anim.key < 0 || c.anim.key >= animation.keyFrame.Length)
					{
						c.anim.key = 0;
					}

					this.UpdateLerpedSkeleton(animation, animation.keyFrame[c.anim.key], 0f, frame, cDef, frameIdx, face);
				}
			}

			return nextIdx;
		}

		/// <summary>
		/// Draws a four-piece spinner, sprites 41-44 turning with the map's delta, until the needed
		/// textures are in. Equipped characters wait on their equipment content, the rest on
		/// texIdx, and a spawning character gets no spinner but still reports loading.
		/// </summary>
		private bool DrawLoading(Vector2 loc, float gameScale)
		{
			if (c.equipment.active)
			{
				if (!c.equipment.IsContentLoaded()) // equipment is still loading
				{
					for (int i = 0; i < 4; i++)
					{
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(0f, -60f) * gameScale,
						41 + i, new Vector2(1f, 1f) * gameScale * 0.7f,
						(i - 1.5f) * ProjectTower.map.MapMgr.map.delta / 10f, 1f, 1f, 1f, 0.25f);
					}
					return true;
				}
			}
			else // generic texture loading
			{
				if (texIdx > -1)
				{
					if (!texturesheet.Textures.tex[texIdx].IsLoaded())
					{
						if (c.spawnin <= 0f)
						{
							for (int i = 0; i < 4; i++)
							{
								texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(0f, -60f) * gameScale,
								41 + i, new Vector2(1f, 1f) * gameScale * 0.7f, 

								(i - 1.5f) * ProjectTower.map.MapMgr.map.delta / 10f, 1f, 1f, 1f, 0.25f);
							}
						}
						return true;
					}
				}
			}
			return false;
		}
	}
}
