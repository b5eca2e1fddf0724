/*
 * Plays one character's keyframe animations and drives the face animation that goes with them.
 * Update advances frame by frameTime times a rate that starts at 30 and is changed by stamina,
 * carried weight, equipment, charge input and attack flags. When frame passes the current
 * keyframe's duration, Update runs that keyframe's script, refreshes trigs, moves to the next key,
 * and at the end of the animation either loops it or chains to a follow-up animation. SetAnimation
 * turns generic names into the variant for the character's weapon, weight or monster definition,
 * resets the per-animation state, and looks up the animation index by name. GetAnimationProg,
 * GetTimeTilAttack and GetGore read the shared anim, key and frame to derive timing and gore
 * values.
 */
using CharlieWin.chars.script;
using Common.gamestate;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.character.def;
using ProjectTower.character.physics;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.sanctuary;
using System;
using xCharEdit.Character;

namespace ProjectTower.character
{
	/// <summary>
	/// Holds the playback position (anim, key, frame) and per-animation flags for the Character
	/// passed to the constructor. Every method reads that character's monster and char definitions
	/// through c.
	/// </summary>
	public class CharAnim
	{
		/// <summary>
		/// Owning character. It is set once in the constructor and dereferenced by every method, so
		/// it must not be null.
		/// </summary>
		private Character c;
		/// <summary>
		/// Index into the CharDef animation array of the monster's defIdx. SetAnimation keeps it
		/// matched with animName.
		/// </summary>
		public int anim;
		public string animName;
		/// <summary>
		/// Time elapsed in the current keyframe, in keyframe duration units. At the base rate of
		/// 30, one second of frameTime adds 30 units.
		/// </summary>
		public float frame;
		/// <summary>
		/// Index of the current keyframe. nextKey is key + 1 (wrapping to 0) when the keyframe
		/// lerps, and -1 when it does not.
		/// </summary>
		public int key;
		public int nextKey;
		/// <summary>
		/// frameRef of the keyframe that most recently completed in Update.
		/// </summary>
		public int lastFrameIdx;
		/// <summary>
		/// Values that mouth can hold. UpdateEyesAndMouth picks them from the active mouthMode.
		/// </summary>
		public const int MOUTH_FLAT = 0;
		public const int MOUTH_SAY = 1;
		public const int MOUTH_SMILE = 2;
		public const int MOUTH_OVAL = 3;
		public const int MOUTH_YELL = 4;
		/// <summary>
		/// Timed mouth patterns selected by mouthMode. Modes 0 to 3 copy straight into mouth, and
		/// the others play sequences as mouthFrame counts down.
		/// </summary>
		public const int MOUTHMODE_FLAT = 0;
		public const int MOUTHMODE_SAY = 1;
		public const int MOUTHMODE_SMILE = 2;
		public const int MOUTHMODE_OVAL = 3;
		public const int MOUTHMODE_YELL = 4;
		public const int MOUTHMODE_TALK1 = 5;
		public const int MOUTHMODE_TALK2 = 6;
		public const int MOUTHMODE_TALK3 = 7;
		public const int MOUTHMODE_TALK4 = 8;
		public const int MOUTHMODE_TALK5 = 9;
		public const int MOUTHMODE_ATTACK = 10;
		/// <summary>
		/// Values written to mouthShape by the talk and attack mouth patterns.
		/// </summary>
		public const int MOUTHSHAPE_NORMAL = 0;
		public const int MOUTHSHAPE_SMALL = 1;
		public const int MOUTHSHAPE_TALL = 2;
		public const int MOUTHSHAPE_WIDE = 3;
		public const int MOUTHSHAPE_MEDIUM = 4;
		public int mouth;
		public int mouthMode;
		/// <summary>
		/// Countdown in seconds. While it is positive, the mouthMode pattern plays, and once it
		/// reaches zero the mouth returns to flat.
		/// </summary>
		public float mouthFrame;
		public float mouthAngle;
		public int mouthShape;
		/// <summary>
		/// blinkFrame and eyeFrame are countdown timers in seconds, and eyePos is the current gaze
		/// position, where 0 is the rest position.
		/// </summary>
		public float blinkFrame;
		public float eyeFrame;
		public int eyePos;
		/// <summary>
		/// On keyframes that lerp, slowAttack halves the rate and fastAttack doubles it.
		/// SetAnimation clears both flags.
		/// </summary>
		public bool slowAttack;
		public bool fastAttack;
		/// <summary>
		/// While set, Update pushes frame past the keyframe duration, so each keyframe finishes in
		/// a single tick.
		/// </summary>
		public bool fastDrawAttack;
		/// <summary>
		/// While set, Update tries on each tick to chain an air attack from script.lastKey.
		/// </summary>
		public bool airCombo;
		public bool canComboTurn;
		/// <summary>
		/// SetAnimation resets friction, canComboTurn and canRoll each time it is called.
		/// </summary>
		public bool friction;
		public bool canRoll;
		/// <summary>
		/// Optional rope that Update advances at the character's location on every tick.
		/// </summary>
		public CharRope rope;

		public CharAnim(Character c)
		{
			this.c = c;
		}

		/// <summary>
		/// Exact match on animName after SetAnimation has remapped it. A new melee variant that is
		/// missing from this list gets none of the melee speed bonuses or weapon speed adjustments
		/// in Update.
		/// </summary>
		public bool IsAttackingMeleeAnim()
		{
			switch (animName)
			{
				case "attack":
				case "strong":
				case "fatk":
				case "fstrong":
				case "dattack":
				case "dstrong":
				case "dfstrong":
				case "dfatk":
				case "dfattack":
				case "dlattack":
				case "rattack":
				case "rstrong":
				case "rfatk":
				case "frstrong":
				case "rdattack":
				case "drstrong":
				case "drfstrong":
				case "gattack":
				case "gstrong":
				case "gfatk":
				case "gdattack":
				case "whip":
				case "fwhip":
				case "wstrong":
				case "fwstrong":
				case "dwhip":
				case "dwstrong":
				case "dfwhip":
				case "dfwstrong":
				case "mattack":
				case "mstrong":
				case "mfatk":
				case "fmstrong":
				case "dmattack":
				case "dmstrong":
				case "dfmatk":
				case "dfmstrong":
				case "aattack":
				case "astrong":
				case "afatk":
				case "fastrong":
				case "daattack":
				case "dastrong":
				case "dfaatk":
				case "dfastrong":
				case "hattack":
				case "hstrong":
				case "hfatk":
				case "fhstrong":
				case "hdattack":
				case "dhstrong":
				case "fhdatk":
				case "dhfstrong":
				case "eattack":
				case "estrong":
				case "efatk":
				case "festrong":
				case "edattack":
				case "destrong":
				case "fedatk":
				case "defstrong":
				case "xattack":
				case "xstrong":
				case "xfatk":
				case "fxstrong":
				case "xdattack":
				case "dxstrong":
				case "fxdatk":
				case "dxfstrong":
				case "pattack":
				case "pstrong":
				case "fpatk":
				case "fpstrong":
				case "pdattack":
				case "dpstrong":
				case "fdpatk":
				case "fdpstrong":
				case "hpdstrong":
				case "scstrong":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Ranged attack names. Update only applies a ranged speed adjustment when the equipped
		/// weapon type also matches.
		/// </summary>
		public bool IsAttackingRangedAnim()
		{
			switch (animName)
			{
				case "fbatk":
				case "battack":
				case "crossbow":
				case "dflstrong":
				case "fcrossbow":
				case "fdfstrong":
				case "flintlock":
				case "fflintlock":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Spell attack names. They get speed adjustments from type 10 or type 16 weapons and from
		/// flags 20 in GetWeaponSpeedAdjust.
		/// </summary>
		public bool IsAttackingSpellAnim()
		{
			switch (animName)
			{
				case "fwand":
				case "sattack":
				case "sfatk":
				case "wand":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Advances the animation by one tick. When sequenceChar is true, no keyframe scripts or
		/// trigs updates run, and idle or running animations play at a fixed rate of 20.
		/// </summary>
		public void Update(float frameTime, bool sequenceChar)
		{
			// A character that is grabbing another one keeps its animation frozen.
			if (c.grabbing > -1)
			{
				return;
			}
			// Each index is checked before it is used. A bad monster or def index logs and skips
			// the tick, and a bad anim index also resets anim to 0 so the next tick can play.
			if (c.monsterIdx < 0 || c.monsterIdx >= MonsterCatalog.catalog.Length)
			{
				GameLog.WriteLog("MonIdx out of bounds.");
				return;
			}
			MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
			if (md.defIdx < 0 || md.defIdx >= CharDefMgr.charDefList.Length)
			{
				GameLog.WriteLog("MonDef.defIdx out of bounds.");
				return;
			}
			CharDef cd = CharDefMgr.charDefList[md.defIdx];
			if (anim < 0 || anim >= cd.animation.Length)
			{
				GameLog.WriteLog("AnimIdx out of bounds.");
				anim = 0;
				return;
			}
			Animation a = cd.animation[anim];
			if (a == null)
			{
				GameLog.WriteLog("Anim was null.");
				anim = 0;
				return;
			}
			// A bad key is reset to 0 and the tick carries on with that keyframe.
			if (key < 0 || key >= a.keyFrame.Length)
			{
				GameLog.WriteLog("KeyframeIdx out of bounds.");
				key = 0;
			}
			KeyFrame cKf = a.keyFrame[key];
			KeyFrame nKf = a.keyFrame[key];
			float lastFrame = frame;
			// Whole frame number before this tick's advance, halved for keyframes longer than 8.
			// The mid-keyframe branch compares against it, so cape and charm refresh every other
			// frame on long keyframes.
			int lastFrameMod = (int)frame;
			if (cKf.duration > 8)
			{
				lastFrameMod /= 2;
			}
			// Base playback rate in frame units per second. Each modifier below either adds to it,
			// scales it or replaces it.
			float animSpeedMod = 30f;
			// Only type 0 monsters animate eyes and mouth.
			if (md.type == 0)
			{
				UpdateEyesAndMouth(frameTime);
			}
			if (rope != null)
			{
				rope.Update(c.loc, frameTime);
			}
			if (c.draw.charDrawCosmetics.weaponRope != null)
			{
				c.draw.charDrawCosmetics.UpdateRope(frameTime);
			}
			bool run = false;
			// Speed and aim adjustments that apply only to player-controlled characters.
			if (c.playerIdx > -1)
			{
				if (c.aiming)
				{
					c.trigs.GetSteeredSTraj(c);
					switch (c.anim.animName)
					{
						case "throw":
						case "dthrow":
							{
								// Wraps the throw torso angle into [-π, π] and then halves it. For
								// example, 3π/2 becomes -π/2 and then -π/4.
								float tga = c.trigs.torsoGoalAngle;
								while (tga > (float)Math.PI)
								{
									tga -= (float)Math.PI * 2f;
								}
								while (tga < 0f - (float)Math.PI)
								{
									tga += (float)Math.PI * 2f;
								}
								tga /= 2f;
								c.trigs.torsoGoalAngle = tga;
								break;
							}
					}
				}
				else
				{
					c.trigs.torsoGoalAngle = 0f;
				}
				// In enhanced mode, shieldsmash runs at 30 × 1.35 = 40.5, and charm flag 2 raises
				// that to 44.55.
				if (GameModeMgr.IsGameEnhanced() && animName == "shieldsmash")
				{
					animSpeedMod *= 1.35f;
					if (c.stats.GetCharmFlag(2))
					{
						animSpeedMod += 4.05f;
					}
				}
				// The out variable weapon is only read when the ranged check passes, because of
				// short-circuit evaluation.
				if (c.stats.GetCharmFlag(2) && (IsAttackingMeleeAnim() || (IsAttackingRangedAnim() && c.GetMainhandWeapon(out var weapon) && weapon.type == 18)))
				{
					animSpeedMod += 3f;
				}
				LootEdit.LootDef weaponDef = null;
				// Loadout slot 0 counts only when its catalogIdx is inside the category 0 loot
				// table, below 128 and not category 4. It then adjusts the rate only for the
				// attack family that matches the weapon type.
				if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 0].category != 4)
				{
					weaponDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
					if (IsAttackingMeleeAnim() || (IsAttackingRangedAnim() && (weaponDef.type == 8 || weaponDef.type == 18)) || (IsAttackingSpellAnim() && weaponDef.type == 10))
					{
						animSpeedMod += GetWeaponSpeedAdjust(weaponDef);
					}
				}
				// Slot 1 catalog indices above 128 point into category 0 loot at catalogIdx - 128.
				if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1)
				{
					weaponDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128];
					if ((IsAttackingSpellAnim() && weaponDef.type == 16) || (IsAttackingRangedAnim() && (weaponDef.type == 14 || weaponDef.type == 9)))
					{
						animSpeedMod += GetWeaponSpeedAdjust(weaponDef);
					}
				}
				// Samples the collision code 10 units above the character. Code 15 caps landing
				// and running at a rate of 10.
				bool occupied = CharCols.GetCol(c.loc + new Microsoft.Xna.Framework.Vector2(0f, -10f)) == 15;
				if (occupied && c.anim.animName == "land")
				{
					animSpeedMod = 10f;
				}
				// The run rate replaces earlier modifiers and falls with weight. At weight 0.5 it
				// is 40 - 10 = 30, overweight gives 20, and negative stamina then scales 20 to 12.
				if (md.GetRun(c))
				{
					float wperc = c.stats.GetWeightPerc(null);
					if (wperc > 1f)
					{
						wperc = 1f;
					}
					animSpeedMod = 40f - (wperc * 20f);
					if (c.stamina < 0f)
					{
						animSpeedMod *= 0.6f;
					}
					if (occupied && animSpeedMod > 10f)
					{
						animSpeedMod = 10f;
					}
					run = true;
				}
				else if (animName == "ladderup" || animName == "ladderdown" || animName == "slided")
				{
					// Ladder and slide rate is 50 - 20 × weight, so weight 0.5 gives 40. Above
					// full weight it drops to a flat 15.
					float wperc2 = c.stats.GetWeightPerc(null);
					if (wperc2 <= 1f)
					{
						animSpeedMod = 50f - (wperc2 * 20f);
					}
					else
					{
						animSpeedMod = 15f;
					}
				}
				else if (animName == "blockadv" || animName == "blockret" || animName == "dblockadv" || animName == "dblockret" || animName == "nblockadv" || animName == "nblockret" || animName == "hblockadv" || animName == "hblockret" || animName == "rblockadv" || animName == "rblockret" || animName == "ledge" || animName == "ledgeup" || animName == "mledge" || animName == "lledge" || animName == "mledgeup")
				{
					// Block steps and ledge moves run at 40 - 10 × weight, or 10 when overweight.
					float wperc3 = c.stats.GetWeightPerc(null);
					if (wperc3 <= 1f)
					{
						animSpeedMod = 40f - (wperc3 * 10f);
					}
					else
					{
						animSpeedMod = 10f;
					}
				}
				// With ring flag 18 and equipment active, non-ethereal rolls play at a fixed rate
				// of 40.
				if (c.equipment.active && c.stats.GetRingFlag(18))
				{
					string text = animName;
					if ((text == "roll" || text == "froll" || text == "mroll" || text == "lroll") && !c.ethereal)
					{
						animSpeedMod = 40f;
					}
				}
				// While the charge button is held (X for mode 1, Y for mode 2), the rate becomes
				// duration × 2, so the keyframe lasts half a second. For duration 10, the rate is
				// 20. chargeVal reports frame / duration as the charge fraction.
				if (c.script.chargeMode != 0)
				{
					if (c.script.chargeMode == 1 && c.keys.keyHoldX || c.script.chargeMode == 2 && c.keys.keyHoldY)
					{
						animSpeedMod = cKf.duration * 2;
						c.script.chargeVal = frame / (float)cKf.duration;
					}
					// The weapon special scaling applies whenever chargeMode is non-zero, whether
					// or not the button is still held.
					if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 0].category != 4 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
					{
						weaponDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
						switch (weaponDef.special)
						{
							case 5:
								animSpeedMod *= 0.6f;
								break;
							case 6:
								animSpeedMod *= 1.5f;
								break;
							case 7:
								animSpeedMod *= 1.1f;
								break;
						}
					}
				}
			}
			// Sequence characters that are idle or running override every earlier rate with 20.
			if (sequenceChar && md.GetIdleOrRunning(c))
			{
				animSpeedMod = 20f;
			}
			if (c.playerIdx > -1)
			{
				switch (animName)
				{
					case "land":
						// A landing with negative stamina plays at a quarter of the rate.
						if (c.stamina < 0f)
						{
							animSpeedMod /= 4f;
						}
						break;
					case "roll":
					case "froll":
					case "mroll":
					case "lroll":
						// A roll with negative stamina slows by a quarter, but only on lerped
						// keyframes and only when not ethereal.
						if (c.stamina < 0f && !c.ethereal && cKf.lerp)
						{
							animSpeedMod *= 0.75f;
						}
						break;
				}
			}
			// If both flags are set, the × 2 and × 0.5 cancel and the rate is unchanged.
			if ((fastAttack || slowAttack) && cKf.lerp)
			{
				if (fastAttack)
				{
					animSpeedMod *= 2f;
				}
				if (slowAttack)
				{
					animSpeedMod *= 0.5f;
				}
			}
			// For ai 31 with attackType 40, aFrame = 30 - attackFrame. Below 3, the rate gains up
			// to 60; for example, aFrame 1 adds 40.
			if (MonsterCatalog.catalog[c.monsterIdx].ai == 31 && c.charAI.attackType == 40)
			{
				float aFrame = 30f - c.charAI.attackFrame;
				if (aFrame < 3f)
				{
					animSpeedMod += (3f - aFrame) * 20f;
				}
			}
			// At frameTime 1/60 and the base rate of 30, frame gains 0.5 per tick.
			frame += frameTime * animSpeedMod;
			// The value from before this tick is passed on to UpdateTrigs. The wrap at 20π keeps
			// trigDelta bounded.
			float oTrigDelta = c.trigs.trigDelta;
			c.trigs.trigDelta += frameTime;
			if (c.trigs.trigDelta > (float)Math.PI * 20f)
			{
				c.trigs.trigDelta -= (float)Math.PI * 20f;
			}
			// While a charge is held, cape and charm redraw on every tick instead of only on frame
			// changes.
			if (c.script.chargeMode != 0 && ((c.script.chargeMode == 1 && c.keys.keyHoldX) || (c.script.chargeMode == 2 && c.keys.keyHoldY)))
			{
				c.draw.updateCape = true;
				c.draw.updateCharm = true;
			}
			// A downed character held by an executor stays pinned at the start of its keyframe.
			if (c.grabbedByExe > -1 && c.anim.animName == "downed")
			{
				frame = 0f;
			}
			if (fastDrawAttack)
			{
				// Setting frame to duration + 0.1 makes the completion test below pass on this
				// same tick.
				frame = cKf.duration + 0.1f;
			}
			// While aiming with gotos[12] set, spell animations check the loadout item after
			// lastAttackIdx. Category 5 flags 28 to 30 (the unsigned subtraction test) skip the
			// keyframe, up to 11 times per animation, because SetAnimation resets magicAutoCount.
			if (c.aiming && c.script.gotos[12] > -1)
			{
				switch (c.anim.animName)
				{
					case "wand":
					case "fwand":
					case "sattack":
					case "sfatk":
						{
							int stackIdx = c.equipment.loadout[c.equipment.loadoutIdx, c.update.lastAttackIdx + 1].catalogIdx;
							if (stackIdx > -1)
							{
								int flags = LootEdit.loot.LootCatalog.category[5].loot[stackIdx].flags;
								if ((uint)(flags - 28) <= 2u && c.script.magicAutoCount < 11)
								{
									frame = cKf.duration + 0.1f;
									c.script.magicAutoCount++;
								}
							}
							break;
						}
				}
			}
			// Keyframe complete.
			if (frame > (float)cKf.duration)
			{
				c.draw.updateCape = true;
				c.draw.updateCharm = true;
				if (c.grabbedBy > -1 && c.grabbedBy < CharMgr.character.Length)
				{
					CharMgr.character[c.grabbedBy].draw.updateCape = true;
					CharMgr.character[c.grabbedBy].draw.updateCharm = true;
				}
				if (md.ai == 18 && GameStateManager.globalRopeBunch != null)
				{
					GameStateManager.globalRopeBunch.canTrig = true;
				}
				lastFrameIdx = cKf.frameRef;
				// The overshoot is carried into the next keyframe rather than dropped. With
				// duration 6 and frame 6.4, the next keyframe starts at 0.4.
				frame -= cKf.duration;
				if (c.hoverSlide)
				{
					c.hoverSlide = false;
				}
				if (c.script.chargeMode != 0)
				{
					c.script.chargeMode = 0;
				}
				// A script can change monsterIdx. If it does, md and a are stale for the new
				// character and the tick stops here.
				int oidx = c.monsterIdx;
				// The script of the keyframe that just finished runs here. Keyframe 0's script is
				// left to SetAnimation's doStartingScript, except while running, so looping run
				// animations still execute it on later passes.
				if (!sequenceChar && (key != 0 || run))
				{
					c.script.DoScript(nKf, c);
				}
				if (c.monsterIdx != oidx)
				{
					return;
				}
				if (!sequenceChar)
				{
					// Snaps trigs to the new keyframe's frame without interpolation.
					c.trigs.UpdateTrigs(c.loc, MonsterCatalog.catalog[c.monsterIdx].scale, c.face, nKf.frameRef, c, c.ID, oTrigDelta);
				}
				if (PlayerMgr.IsSaltCharacter(c))
				{
					c.rects.MakeElemental(9);
				}
				key++;
				// A dying character stays on its last keyframe with frame equal to duration, so
				// the next advance crosses it again and this branch repeats on each tick.
				if (key >= a.keyFrame.Length && c.dyingFrame > 0f)
				{
					key--;
					cKf = a.keyFrame[key];
					frame = cKf.duration;
				}
			}
			else
			{
				// Mid-keyframe, cape and charm redraw only when the whole (halved) frame number
				// changes.
				int mod = (int)frame;
				if (cKf.duration > 8)
				{
					mod /= 2;
				}
				if (mod != lastFrameMod)
				{
					c.draw.updateCape = true;
					c.draw.updateCharm = true;
					if (md.ai == 18 && GameStateManager.globalRopeBunch != null)
					{
						GameStateManager.globalRopeBunch.canTrig = true;
					}
				}
				// On each whole frame change, trigs interpolate toward the next keyframe's frame,
				// or the same one when not lerping. The fraction is lastFrame / duration; frame
				// 2.3 in a keyframe of 6 passes about 0.38.
				if ((int)lastFrame != (int)frame)
				{
					int nextTor = -1;
					if (nKf.lerp)
					{
						nextTor = c.anim.key + 1;
						if (nextTor >= a.keyFrame.Length)
						{
							nextTor = 0;
						}
						nextTor = CharDefMgr.charDefList[md.defIdx].animation[c.anim.anim].keyFrame[nextTor].frameRef;
					}
					else
					{
						nextTor = CharDefMgr.charDefList[md.defIdx].animation[c.anim.anim].keyFrame[c.anim.key].frameRef;
					}
					if (!sequenceChar)
					{
						c.trigs.UpdateTrigs(c.loc, MonsterCatalog.catalog[c.monsterIdx].scale, c.face, nKf.frameRef, c, c.ID, true, nextTor, lastFrame / (float)nKf.duration, oTrigDelta);
					}
					// Ash effects follow GetGore. Bosses hold them off while dyingFrame is below
					// 1.6.
					if (GetGore() > 0f && (!c.boss || !(c.dyingFrame < 1.6f)))
					{
						c.rects.MakeAshes();
					}
				}
			}
			// Fetched again because anim may have changed in this tick, for example through
			// DoScript or GetGore's SetAnimation("die").
			a = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx].animation[anim];
			// End-of-animation chaining: start and end pieces move to their loop or to idle, and
			// jmid moves to jfall. Animations not listed here, including ladderup, loop from key
			// 0.
			if (key >= a.keyFrame.Length)
			{
				key = 0;
				if (md.GetRunStart(c))
				{
					// overRide with no starting script makes the run loop begin without re-running
					// its first keyframe script.
					SetAnimation("run", overRide: true, doStartingScript: false);
				}
				else
				{
					if (c.anim.animName == "walkstart")
					{
						SetAnimation("walk", overRide: true, doStartingScript: false);
					}
					else if (c.anim.animName == "walkend")
					{
						SetAnimation("idle");
					}
					else if (c.anim.animName == "walkrun")
					{
						SetAnimation("run");
					}
					else if (c.anim.animName == "runwalk")
					{
						SetAnimation("walk");
					}
					else if (md.GetRunEnd(c))
					{
						SetAnimation("idle");
					}
					else if (animName == "backupstart")
					{
						SetAnimation("backup");
					}
					else if (animName == "backupend")
					{
						SetAnimation("idle");
					}
					else if (animName == "jmid")
					{
						SetAnimation("jfall");
					}
					else if (!(animName == "ladderup"))
					{
						if (animName == "slidedstart")
						{
							SetAnimation("slided");
						}
						else if (animName == "wake")
						{
							SetAnimation("idle");
						}
					}
				}
			}
			// Checked again because a chained SetAnimation may have selected a shorter animation.
			int maxKeys = a.keyFrame.Length;
			if (key < 0 || key >= maxKeys)
			{
				key = 0;
			}
			// nextKey tells later code which keyframe to blend toward. It wraps to 0 on the final
			// keyframe.
			if (a.keyFrame[key].lerp)
			{
				nextKey = key + 1;
				if (nextKey >= a.keyFrame.Length)
				{
					nextKey = 0;
				}
			}
			else
			{
				nextKey = -1;
			}
			// The air combo needs upward speed not below -100 and positive stamina. lastKey 1 to 3
			// gives fatk, 4 to 6 and 8 give fstrong, and 14 gives an offhand ranged attack.
			if (airCombo && c.traj.Y > -100f && c.stamina > 0f)
			{
				bool test1 = false;
				switch (c.script.lastKey)
				{
					case 1:
					case 2:
					case 3:
						c.anim.SetAnimation("fatk");
						test1 = true;
						break;
					case 4:
					case 5:
					case 6:
					case 8:
						c.anim.SetAnimation("fstrong");
						test1 = true;
						break;
					case 14:
						// Slot 1 indices are offset by 128 again. fastDrawAttack is set after
						// SetAnimation because SetAnimation clears it.
						if (c.equipment.Crossbow() && c.equipment.CanOffhandAttack() && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length)
						{
							switch (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type)
							{
								case 14:
									c.update.lastAttackIdx = 1;
									c.anim.SetAnimation("fflintlock");
									c.anim.fastDrawAttack = true;
									break;
								case 16:
									c.update.lastAttackIdx = 1;
									c.anim.SetAnimation("fwand");
									c.anim.fastDrawAttack = true;
									break;
								default:
									c.update.lastAttackIdx = 1;
									c.anim.SetAnimation("fcrossbow");
									c.anim.fastDrawAttack = true;
									break;
							}
						}
						break;
				}
				// When no combo was chosen, airCombo stays set and the attempt repeats on the next
				// tick.
				if (!test1)
				{
					return;
				}
				airCombo = false;
				// Pairs the attacker with any character in jlift inside a 60 × 40 box centred 100
				// units ahead. With c at (0,0) facing right and a target at (90,10), pdif is
				// (-10,10) and the midpoint is (45,5). The target is then placed at (85,5) and c
				// at (5,5), and both juggle for 0.5.
				for (int i = 0; i < CharMgr.maxChars; i++)
				{
					if (CharMgr.character[i].exists && CharMgr.character[i].anim.animName == "jlift")
					{
						float cxShift = ((c.face != 1) ? (-1f) : 1f);
						Microsoft.Xna.Framework.Vector2 pdif = CharMgr.character[i].loc - (c.loc + new Microsoft.Xna.Framework.Vector2(cxShift * 100f, 0f));
						float xDif = 60f;
						float yDif = 40f;
						if (pdif.X > 0f - xDif && pdif.X < xDif && pdif.Y > 0f - yDif && pdif.Y < yDif)
						{
							Microsoft.Xna.Framework.Vector2 midLoc = (CharMgr.character[i].loc + c.loc) / 2f;
							CharMgr.character[i].update.airJuggleVec = midLoc + new Microsoft.Xna.Framework.Vector2(cxShift * 40f, 0f);
							c.update.airJuggleVec = midLoc + new Microsoft.Xna.Framework.Vector2(cxShift * -40f, 0f);
							const float frames = 0.5f;
							CharMgr.character[i].update.airJuggleFrame = (c.update.airJuggleFrame = frames);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gaze alternates between rest (eyePos 0) for 1 to 5 seconds and a random position for 0.5
		/// to 1 second. blinkFrame simply restarts after it expires, and the mouth pattern plays as
		/// mouthFrame counts down.
		/// </summary>
		public void UpdateEyesAndMouth(float frameTime)
		{
			eyeFrame -= frameTime;
			if (eyeFrame <= 0f)
			{
				if (eyePos == 0)
				{
					eyePos = Rand.GetRandomInt(1, 3);
					eyeFrame = Rand.GetRandomFloat(0.5f, 1f);
				}
				else
				{
					eyePos = 0;
					eyeFrame = Rand.GetRandomFloat(1f, 5f);
				}
			}
			blinkFrame -= frameTime;
			if (blinkFrame <= 0f)
			{
				blinkFrame = Rand.GetRandomFloat(1f, 5f);
			}
			if (mouthFrame > 0f)
			{
				mouthFrame -= frameTime;
				// mouth is cleared when the countdown crosses zero, but the switch below still
				// runs on this tick and may set it again. The else branch clears it on the next
				// tick.
				if (mouthFrame < 0f)
				{
					mouth = 0;
				}
				switch (mouthMode)
				{
					case 0:
					case 1:
					case 2:
					case 3:
						if (mouthFrame > 0.1f)
						{
							mouth = mouthMode;
						}
						else
						{
							mouth = 0;
						}
						break;
					// Yell shows mouth 4 only while 0.1 < mouthFrame < 0.4 and shows oval
					// otherwise.
					case 4:
						if (mouthFrame > 0.1f && mouthFrame < 0.4f)
						{
							mouth = mouthMode;
						}
						else
						{
							mouth = 3;
						}
						break;
					// Talk modes step the shape through normal, small, normal and wide at the 0.3,
					// 0.2 and 0.1 thresholds while mouth switches between say and oval.
					case 5:
					case 6:
						if (mouthFrame > 0.2f)
						{
							mouth = 1;
						}
						else
						{
							mouth = 3;
						}
						if (mouthFrame > 0.3f)
						{
							mouthShape = 0;
						}
						else if (mouthFrame > 0.2f)
						{
							mouthShape = 1;
						}
						else if (mouthFrame > 0.1f)
						{
							mouthShape = 0;
						}
						else
						{
							mouthShape = 3;
						}
						break;
					case 7:
						mouth = 4;
						if (mouthFrame > 0.3f)
						{
							mouthShape = 4;
						}
						else if (mouthFrame > 0.2f)
						{
							mouthShape = 1;
						}
						else if (mouthFrame > 0.1f)
						{
							mouthShape = 4;
						}
						else
						{
							mouthShape = 3;
						}
						break;
					case 8:
						if (mouthFrame > 0.2f)
						{
							mouth = 3;
						}
						else
						{
							mouth = 1;
						}
						if (mouthFrame > 0.3f)
						{
							mouthShape = 0;
						}
						else if (mouthFrame > 0.2f)
						{
							mouthShape = 1;
						}
						else if (mouthFrame > 0.1f)
						{
							mouthShape = 0;
						}
						else
						{
							mouthShape = 3;
						}
						break;
					case 9:
						mouth = 1;
						if (mouthFrame > 0.3f)
						{
							mouthShape = 0;
						}
						else if (mouthFrame > 0.2f)
						{
							mouthShape = 1;
						}
						else if (mouthFrame > 0.1f)
						{
							mouthShape = 0;
						}
						else
						{
							mouthShape = 3;
						}
						break;
					// Attack keeps mouth 4 and shows the small shape before 0.3 and after 0.06,
					// with normal in between.
					case 10:
						mouth = 4;
						if (mouthFrame > 0.3f)
						{
							mouthShape = 1;
						}
						else if (mouthFrame > 0.06f)
						{
							mouthShape = 0;
						}
						else
						{
							mouthShape = 1;
						}
						break;
				}
			}
			else
			{
				mouth = 0;
				mouthShape = 0;
			}
		}

		/// <summary>
		/// Jumps to keyframe i without running its script and without a bounds check; Update resets
		/// an invalid key to 0. Gotos and released-key flags are cleared so stale jumps do not
		/// fire.
		/// </summary>
		public void Gotoframe(int i)
		{
			c.ethereal = false;
			c.keys.keyRelX = false;
			c.keys.keyRelY = false;
			c.script.ClearGotos();
			key = i;
			frame = 0f;
		}

		/// <summary>
		/// These overloads default to overRide false, doStartingScript true and autoTurn false.
		/// </summary>
		public void SetAnimation(string newAnim)
		{
			SetAnimation(newAnim, overRide: false, doStartingScript: true, autoTurn: false);
		}

		public void SetAnimation(string newAnim, bool autoTurn)
		{
			SetAnimation(newAnim, overRide: false, doStartingScript: true, autoTurn);
		}

		public void SetAnimation(string newAnim, bool overRide, bool doStartingScript)
		{
			SetAnimation(newAnim, overRide, doStartingScript, autoTurn: false);
		}

		/// <summary>
		/// The torso, charge, flame, combo and key state below is reset before the name lookup.
		/// That reset happens even when the request is then dropped as a repeat or matches no
		/// animation.
		/// </summary>
		public void SetAnimation(string newAnim, bool overRide, bool doStartingScript, bool autoTurn)
		{
			// A hit reaction cannot interrupt die.
			if (animName == "die" && newAnim == "hit")
			{
				return;
			}
			if (c.sanctuaryIdx > -1)
			{
				bool found = false;
				for (int i = 0; i < MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar.Length; i++)
				{
					if (MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx == c.ID)
					{
						found = true;
					}
				}
			}
			// An airborne roll that ends in idle becomes fly.
			if (c.state == Character.STATE_AIR)
			{
				switch (animName)
				{
					case "roll":
					case "froll":
					case "mroll":
					case "lroll":
						if (newAnim == "idle")
						{
							newAnim = "fly";
						}
						break;
				}
			}
			c.trigs.torsoAngle = 0f;
			c.trigs.torsoGoalAngle = 0f;
			c.script.magicAutoCount = 0;
			if (c.script.chargeMode != 0)
			{
				c.script.chargeMode = 0;
				c.script.chargeVal = 0f;
			}
			MonsterDef def = MonsterCatalog.catalog[c.monsterIdx];
			// Monster types 5 and 6 keep their last flame indices across animation changes.
			if (def.type != 5 && def.type != 6)
			{
				c.trigs.lastFlame = -1;
				c.trigs.lastFlameAux = -1;
			}
			friction = true;
			airCombo = false;
			canComboTurn = true;
			canRoll = false;
			c.keys.pendingKey = 0;
			c.script.rollGotoFrame = false;
			c.update.canStomp = false;
			c.script.ClearGotos();
			c.draw.specialCosmeticMode = 0;
			c.draw.consumableIdx = -1;
			if (!c.update.canKeyItem)
			{
				c.update.canKeyItem = true;
			}
			c.draw.updateCape = true;
			c.draw.updateCharm = true;
			// Humanoid remapping, in order: weight class 4 switches runs to the "o" variants
			// before the weapon map sees them, then weapon or unarmed names are applied, then roll
			// is chosen by weight class. Class 1 keeps "roll", and class 4 gets idle.
			if (def.type == 0 && c.equipment.active)
			{
				if ((newAnim == "runstart" || newAnim == "runend" || newAnim == "run") && c.stats.GetWeightClass((InvLoot)null) == 4)
				{
					switch (newAnim)
					{
						case "runstart":
							newAnim = "orunstart";
							break;
						case "runend":
							newAnim = "orunend";
							break;
						case "run":
							newAnim = "orun";
							break;
					}
				}
				if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
				{
					LootEdit.LootDef weaponDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
					// A sanctuary character with job 4 and attackType 44 uses "u" variants instead
					// of the weapon map. When the sanctuary is not desecrated, merchants 1, 4 and
					// 5 sit.
					if (c.sanctuaryIdx > -1 && c.charAI.job == 4 && c.charAI.attackType == 44)
					{
						switch (newAnim)
						{
							case "idle":
								{
									newAnim = "uidle";
									Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
									if (sanc.desecrationFrame <= 0f)
									{
										for (int i2 = 0; i2 < 4; i2++)
										{
											if (sanc.sanctuaryChar[i2].charIdx != c.ID)
											{
												continue;
											}
											switch (sanc.merchant[i2])
											{
												case 1:
												case 4:
												case 5:
													newAnim = "sit";
													break;
											}
										}
									}
									break;
								}
							case "run":
								newAnim = "urun";
								break;
							case "runstart":
								newAnim = "urunstart";
								break;
							case "runend":
								newAnim = "urunend";
								break;
						}
					}
					else
					{
						CharAnimWeaponMap.SetAnim(weaponDef, ref newAnim, c);
					}
				}
				else
				{
					// An empty slot 0 maps attacks to punch variants.
					switch (newAnim)
					{
						case "attack":
							newAnim = "punch";
							break;
						case "strong":
							newAnim = "strongpunch";
							break;
						case "fatk":
						case "fstrong":
							newAnim = "fpunch";
							break;
						case "execute":
							newAnim = "bexecute";
							break;
					}
				}
				if (newAnim == "roll")
				{
					switch (c.stats.GetWeightClass((InvLoot)null))
					{
						case 0:
							newAnim = "lroll";
							break;
						case 2:
							newAnim = "mroll";
							break;
						case 3:
							newAnim = "froll";
							break;
						case 4:
							newAnim = "idle";
							break;
					}
				}
			}
			else if (def.type != 0)
			{
				// Non-humanoid monsters swap generic names for the names in their MonsterDef.
				// Other names pass through unchanged.
				switch (newAnim)
				{
					case "attack":
						newAnim = def.attackAnim;
						break;
					case "strong":
						newAnim = def.strongAnim;
						break;
					case "special":
						newAnim = def.specialAnim;
						break;
					case "idle":
						newAnim = def.idleAnim;
						break;
					case "runstart":
						newAnim = def.runStartAnim;
						break;
					case "run":
						newAnim = def.runAnim;
						break;
					case "runend":
						newAnim = def.runEndAnim;
						break;
					case "block":
						newAnim = def.blockAnim;
						break;
					case "blockin":
						newAnim = def.blockInAnim;
						break;
					case "blockout":
						newAnim = def.blockOutAnim;
						break;
					case "blockadv":
						newAnim = def.blockAdvAnim;
						break;
					case "blockret":
						newAnim = def.blockRetAnim;
						break;
					case "blockabs":
						newAnim = def.blockAbsAnim;
						break;
				}
			}
			// Asking again for the current name without overRide does not restart it, so repeated
			// calls leave a looping animation running.
			if (!(newAnim != animName || overRide))
			{
				return;
			}
			// Linear search by name. If nothing matches, anim, animName, key and frame stay as
			// they were.
			CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			for (int an = 0; an < cDef.animation.Length; an++)
			{
				if (cDef.animation[an] == null || cDef.animation[an].name != newAnim)
				{
					continue;
				}
				c.update.hitSwipeCount = 0;
				c.update.hitSwipeFrame = 0f;
				fastAttack = false;
				fastDrawAttack = false;
				slowAttack = false;
				c.floating = false;
				c.aiming = false;
				c.ethereal = false;
				c.keys.keyRelX = false;
				c.keys.keyRelY = false;
				anim = an;
				animName = newAnim;
				key = 0;
				frame = 0f;
				if (doStartingScript)
				{
					// Runs keyframe 0's script at once. Update does not run it again when key 0
					// finishes unless the character is running.
					c.script.DoScript(cDef.animation[an].keyFrame[key], c);
				}
				// If both directions are held, left is checked last and wins.
				if (autoTurn)
				{
					if (c.keys.keyRightWalk || c.keys.keyRightRun)
					{
						c.face = 1;
					}
					if (c.keys.keyLeftWalk || c.keys.keyLeftRun)
					{
						c.face = 0;
					}
				}
			}
		}

		/// <summary>
		/// Returns elapsed / total duration, stopping at the first keyframe with zero duration.
		/// With durations 4, 6 and 10 at key 1 and frame 3, it returns (4 + 3) / 20 = 0.35, and it
		/// returns 0 when the total is 0.
		/// </summary>
		public float GetAnimationProg()
		{
			CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			if (anim >= cDef.animation.Length)
			{
				return 0f;
			}
			Animation ta = cDef.animation[anim];
			int keyLen = ta.keyFrame.Length;
			float animTime = 0f;
			float elapsedFrames = 0f;
			for (int i = 0; i < keyLen; i++)
			{
				KeyFrame tk = ta.keyFrame[i];
				if (tk.duration == 0)
				{
					break;
				}
				if (i <= key)
				{
					if (i < key)
					{
						elapsedFrames += (float)tk.duration;
					}
					if (i == key)
					{
						elapsedFrames += frame;
					}
				}
				animTime += (float)tk.duration;
			}
			if (animTime > 0f)
			{
				return elapsedFrames / animTime;
			}
			return 0f;
		}

		public float GetTimeTilAttack()
		{
			return GetTimeTilAttack(anim, key, frame);
		}

		/// <summary>
		/// Scans forward from tKey and adds up the frames remaining to the end of each keyframe. It
		/// returns -1 if a keyframe script with command 1 or 2 is found first. Otherwise it returns
		/// the total at the first keyframe whose frame holds a listed part, measured to the end of
		/// that keyframe. With tKey duration 5, tFrame 2, then a matching keyframe of 4, the result
		/// is 3 + 4 = 7.
		/// </summary>
		public float GetTimeTilAttack(int tAnim, int tKey, float tFrame)
		{
			float timeTilAttack = -1f;

			CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			if (anim >= cDef.animation.Length)
			{
				anim = 0;
				return timeTilAttack;
			}
			Animation ta = cDef.animation[tAnim];
			int keyLen = ta.keyFrame.Length;
			float currentTimingAccrued = 0f;
			for (int i = tKey; i < keyLen; i++)
			{
				KeyFrame tk = ta.keyFrame[i];
				if (tk.duration == 0)
				{
					break;
				}
				if (i == tKey)
				{
					currentTimingAccrued = tk.duration - tFrame;
				}
				else
				{
					currentTimingAccrued += tk.duration;
				}
				for (int j = 0; j < tk.scriptCommand.Length; j++)
				{
					ScriptCommand sc = tk.GetScriptCommand(j);
					if (sc != null)
					{
						int command = sc.command;
						// The unsigned subtraction test matches command 1 or 2 only.
						if ((uint)(command - 1) <= 1u)
						{
							timeTilAttack = -1f;
							return timeTilAttack;
						}
					}
				}
				Frame ft = cDef.frame[tk.frameRef];
				for (int j = 0; j < ft.part.Length; j++)
				{
					// Parts with idx of 1000 or more are matched by their offset from 1000 against
					// the list below.
					if (ft.part[j].idx >= 1000)
					{
						switch (ft.part[j].idx - 1000)
						{
							case 0:
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 19:
							case 20:
							case 21:
							case 22:
							case 23:
							case 24:
							case 25:
							case 26:
							case 27:
							case 28:
							case 29:
							case 30:
							case 31:
							case 32:
							case 33:
							case 34:
							case 40:
							case 41:
							case 42:
							case 43:
							case 44:
							case 45:
							case 46:
							case 47:
							case 48:
							case 49:
							case 50:
							case 51:
							case 52:
							case 53:
							case 54:
							case 55:
							case 67:
							case 68:
							case 69:
							case 70:
							case 71:
							case 72:
							case 73:
							case 74:
							case 75:
							case 76:
							case 90:
							case 91:
							case 123:
							case 124:
							case 125:
							case 126:
							case 127:
							case 128:
							case 129:
							case 130:
							case 131:
							case 132:
							case 133:
							case 134:
							case 135:
							case 136:
							case 137:
							case 138:
							case 139:
							case 140:
							case 141:
							case 142:
							case 146:
							case 147:
							case 153:
							case 155:
							case 180:
							case 184:
							case 247:
								timeTilAttack = currentTimingAccrued;
								return timeTilAttack;
						}
					}
				}
			}
			return timeTilAttack;
		}

		/// <summary>
		/// Returns the index of an exact name or -1. No remapping is applied, so the caller must
		/// pass the final variant name.
		/// </summary>
		public int CheckAnim(string newAnim)
		{
			CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[c.monsterIdx].defIdx];
			for (int i = 0; i < cDef.animation.Length; i++)
			{
				if (cDef.animation[i] != null && cDef.animation[i].name == newAnim)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns -1 for no gore, otherwise a positive amount. The default case has a side effect:
		/// a dying grounded or hovering character (not type 7) is switched to die, and Update calls
		/// this on each whole frame.
		/// </summary>
		public float GetGore()
		{
			MonsterDef mDef = MonsterCatalog.catalog[c.monsterIdx];
			if (mDef.defIdx < 0 || mDef.defIdx >= CharDefMgr.charDefList.Length)
			{
				return -1f;
			}
			CharDef cDef = CharDefMgr.charDefList[mDef.defIdx];
			int startKey = 0;
			switch (animName)
			{
				case "captainstabbed":
				case "bexe":
					return -1f;
				case "devouredend":
				case "eatenend":
				case "slimed":
					// These endings count as gore only when hp is not above zero.
					if (!(c.hp > 0f))
					{
						goto case "gibbed";
					}
					return -1f;
				// Gore starts at keyframe 45 of slime, and progress is measured over the keyframes
				// from there.
				case "slime":
					startKey = 45;
					if (key >= startKey)
					{
						goto case "gibbed";
					}
					return -1f;
				default:
					if (c.dyingFrame > 0f && mDef.type != 7 && (c.state == Character.STATE_GROUND || c.state == Character.STATE_HOVER))
					{
						c.anim.SetAnimation("die");
					}
					return -1f;
				case "gibbed":
				case "gibcap":
				case "die":
				case "die2":
				case "hitlanddie":
				case "stomped":
					{
						int layer = CharCols.GetLayer(c.loc);
						// Layers 6 and 7 suppress gore.
						if ((uint)(layer - 6) <= 1u)
						{
							return -1f;
						}
						if (anim >= cDef.animation.Length)
						{
							return -1f;
						}
						Animation a = cDef.animation[anim];
						if (a == null)
						{
							return -1f;
						}
						float animTime = 0f;
						float elapsedFrames = 0f;
						try
						{
							for (int i = startKey; i < a.keyFrame.Length; i++)
							{
								animTime += (float)a.keyFrame[i].duration;
								if (key > i)
								{
									elapsedFrames += (float)a.keyFrame[i].duration;
								}
								else if (key == i)
								{
									elapsedFrames += frame;
								}
							}
							// Progress is scaled to 0–10, shifted for flags 8 or gibcap, and
							// raised to at least (dyingFrame - 2.5) × 4. Values above 8 gain 4 per
							// extra unit, and 0.5 is subtracted. Progress 0.5 gives 4.5, and
							// progress 0.9 gives 9 + 4 - 0.5 = 12.5.
							float gore = elapsedFrames / animTime;
							gore *= 10f;
							if (mDef.flags == 8)
							{
								gore = (gore - 6f) * 2f;
							}
							if (animName == "gibcap")
							{
								gore = (gore - 2f) * 2f;
							}
							float dgore = (c.dyingFrame - 2.5f) * 4f;
							if (dgore > gore)
							{
								gore = dgore;
							}
							if (gore > 0.5f)
							{
								if (gore > 8f)
								{
									gore += (gore - 8f) * 4f;
								}
								return gore - 0.5f;
							}
							return -1f;
						}
						catch
						{
							return -1f;
						}
					}
			}
		}

		/// <summary>
		/// npcStyle 0 to 10 each select a fixed idle. Any other value leaves the animation
		/// unchanged.
		/// </summary>
		internal void SetNPCIdle()
		{
			switch (c.npcStyle)
			{
				case 0:
					SetAnimation("sit");
					break;
				case 1:
					SetAnimation("nobles");
					break;
				case 2:
					SetAnimation("jest");
					break;
				case 3:
					SetAnimation("sadledge");
					break;
				case 4:
					SetAnimation("oldman");
					break;
				case 5:
					SetAnimation("hunchledge");
					break;
				case 6:
					SetAnimation("captain");
					break;
				case 7:
					SetAnimation("boatman");
					break;
				case 8:
					SetAnimation("princess");
					break;
				case 9:
					SetAnimation("princessmaid");
					break;
				case 10:
					SetAnimation("hidle");
					break;
			}
		}

		/// <summary>
		/// Returns an amount added to the base rate of 30. Special 13 on a melee attack gives 34.5,
		/// which is 15% faster. A null lDef matches no case and yields 0.
		/// </summary>
		public float GetWeaponSpeedAdjust(LootEdit.LootDef lDef)
		{
			float value = 0f;
			if (IsAttackingMeleeAnim() || IsAttackingRangedAnim())
			{
				switch (lDef?.special)
				{
					case 6:
						value += 3f;
						break;
					case 13:
						value += 4.5f;
						break;
					case 5:
						value -= 3f;
						break;
					case 14:
						value -= 4.5f;
						break;
				}
			}
			if (IsAttackingSpellAnim() && lDef?.flags == 20)
			{
				value += 3.3000002f;
			}
            return value;
        }
	}
}
