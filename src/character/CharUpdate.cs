/*
 * Runs one frame of logic for a single Character and turns its key flags, timers and map tiles
 * into changes of state, velocity, animation, stats and world data. Update is the entry point. It
 * handles timers, spawn-in, sanctuaries, grabs, regeneration and tile effects, then hands movement
 * to the hover, grounded or airborne routine picked by c.state. It then maps input to animations
 * through CheckAttack and similar helpers, and finally runs the dying timeline that leads to
 * TryDrop, KillMe or Respawn. Fields such as gHP/gSP/gMP, lastGroundedLoc, canAirGlide and
 * offhandTorchCatalogIdx carry state from one frame or call to the next. Several steps read
 * Game1.frameTime directly instead of the frameTime argument, so both must describe the same
 * frame.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.audio;
using ProjectTower.debug;
using ProjectTower.gameservices;
using ProjectTower.gameservices.charSequence;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.map.entities;
using ProjectTower.map.triggers;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.settings;
using ProjectTower.sanctuary;
using ProjectTower.steam;
using MonsterEdit.monsters;
using LootEdit;

namespace ProjectTower.character
{
	public class CharUpdate
	{
		/// <summary>
		/// The Character handed to the constructor; every method here reads and writes its fields,
		/// and the CharMovement below is built on the same instance.
		/// </summary>
		Character c;
		/// <summary>
		/// Built once in the constructor; the grounded and airborne updates route position changes
		/// through its Move, passing the pre-move location.
		/// </summary>
		public CharMovement movement;

		/// <summary>
		/// Set to 0.25 by DoJump when dropping through the floor and by CheckFalloff when a
		/// platform releases the character; it is only counted down in UpdateAirborneCharacter.
		/// </summary>
		public float dropFrame = 0;
		public float chargeVal = 0;

		/// <summary>
		/// Set to 0.5 or 0.25 when jumping off a ladder and counted down only while airborne.
		/// </summary>
		public float noladderFrame = 0;
		public int bottleReadIdx = 0;

		/// <summary>
		/// While airJuggleFrame is positive and the character is airborne, Update points traj at
		/// this location every frame.
		/// </summary>
		public Vector2 airJuggleVec = Vector2.Zero;
		public float airJuggleFrame = 0;

		/// <summary>
		/// Counted down with Game1.realTime rather than the frame time, so it runs on unscaled
		/// time.
		/// </summary>
		public float slowTime = 0;

		//for bars
		public float gHP = 0;
		/// <summary>
		/// gHP, gMP and gSP are the displayed bar values that UpdateBars eases toward hp, mp and
		/// stamina; BurnStamina first raises gSP to the current stamina so the bar starts the drop
		/// from the right place.
		/// </summary>
		public float gMP = 0;
		public float gSP = 0;
		/// <summary>
		/// Seconds left for which the floating health bar shows; Damage sets it to 1, UpdateBars
		/// counts it down and forces it to 0 for player characters.
		/// </summary>
		public float showHP = 0;
		/// <summary>
		/// Bar opacity from 0 to 1: rises at 10 per second while showHP is positive and falls at 1
		/// per second afterwards.
		/// </summary>
		public float hpAlpha = 0;
		/// <summary>
		/// Running total of damage shown with the bar; Damage restarts it when the bar had expired,
		/// and UpdateBars clears it once the bar has fully faded.
		/// </summary>
		public float dmgVal = 0;

		/// <summary>
		/// hitR, hitG, hitB and hitP are set to 2, 2, 2 and 3 by Damage when the character is not
		/// in a grab; Update lowers hitP by 30 per second, so it drops from 3 to 0 in 0.1 s.
		/// </summary>
		public float hitR = 0;
		public float hitG = 0;
		public float hitB = 0;
		public float hitP = 0;

		public const int WARP_SORCEROR = 0;
		public const int WARP_CLOAK = 1;
		/// <summary>
		/// Number of air darts restored to canAirGlide whenever a player character is grounded or
		/// on a ladder or slide animation.
		/// </summary>
		public const int MAX_AIR_GLIDES = 2;

		/// <summary>
		/// Updated for players each grounded frame (except during hitlanddie) and on ladder
		/// animations; slope tiles update only its Y. FindRandomSaltTaker measures distance from
		/// it.
		/// </summary>
		public Vector2 lastGroundedLoc;
		/// <summary>
		/// Like lastGroundedLoc, but not updated while the tile under the feet is 90–99, 1101, 1102
		/// or in 100–1099; the dying timeline sends salt here when no killer qualifies.
		/// </summary>
		public Vector2 lastSafeGroundedLoc;
		/// <summary>
		/// Written by UpdateGroundedCharacter after each move while the character is not grabbing
		/// anyone.
		/// </summary>
		public Vector2 lastSafeLoc;

		/// <summary>
		/// Fixed room for eight entries; hitSwipeCount says how many are in use.
		/// </summary>
		public int[] hitSwipeIdx;
		public int hitSwipeCount = 0;
		/// <summary>
		/// Advanced by the frame time on every Update that gets past the early timers; nothing in
		/// this class resets it.
		/// </summary>
		public float hitSwipeFrame = 0;

		public bool canKeyItem = false;

		/// <summary>
		/// foreCapeTime accumulates while foreCape is set and equipment is active, and drops back
		/// to 0 as soon as foreCape is cleared.
		/// </summary>
		public bool foreCape = false;
		public float foreCapeTime = 0;

		/// <summary>
		/// -1 until assigned. In Update, type 1 runs warpInFrame down ten times as fast and
		/// warpOutFrame eight times as fast; any other type runs both at normal speed and starts a
		/// warp-in of 1 the moment warp-out finishes.
		/// </summary>
		public int warpType = -1;
		public float warpInFrame = 0;
		public float warpOutFrame = 0;

		/// <summary>
		/// Sanctuary index the player stood in at the start of this Update, before movement, or -1
		/// for non-players; it is compared with a fresh GetSanctuaryIn after movement and read
		/// again by DraggingRevive.
		/// </summary>
		private int pSanct;

		/// <summary>
		/// Holds the loadout invIdx of the off-hand item displaced when CheckAttack equips a torch,
		/// so CheckDropTorch can put it back; -1 when the off-hand was empty.
		/// </summary>
		public int offhandTorchCatalogIdx = -1;

		/// <summary>
		/// 0 when a check concerns the primary hand, 1 for the second hand or off-hand; it is
		/// assigned just before each GetSpellCost or CanAttack call, so the value from the last
		/// check made stays set.
		/// </summary>
		public int lastAttackIdx = 0;

		/// <summary>
		/// Zero means unused. Otherwise the airborne update stops the character at leapGoal.X,
		/// zeroing X speed, on the frame its move crosses that X from either side.
		/// </summary>
		public Vector2 leapGoal = Vector2.Zero;

		/// <summary>
		/// Decremented by each air dart in Update and refilled to MAX_AIR_GLIDES on the ground or
		/// on ladders.
		/// </summary>
		public int canAirGlide = MAX_AIR_GLIDES;
		/// <summary>
		/// Set true on the ground, on ladders and slides, and while on a wall; this class never
		/// sets it false.
		/// </summary>
		public bool canDoubleJump = false;

		public int downedCount = 0;
		public bool canStomp = false;

		public Vector2 lastSnd = Vector2.Zero;
		/// <summary>
		/// Only counted down here, once per Update.
		/// </summary>
		public float lastSndFrame = 0;

		/// <summary>
		/// Keeps the character and builds its CharMovement on the same instance; hitSwipeIdx gets
		/// room for eight entries.
		/// </summary>
		public CharUpdate(Character c)
		{
			this.c = c;
			movement = new CharMovement(c);

			hitSwipeIdx = new int[8];
		}

		/// <summary>
		/// Only the count is cleared; old indices stay in hitSwipeIdx.
		/// </summary>
		public void ResetSwipes()
		{
			hitSwipeCount = 0;
		}
		/// <summary>
		/// Eases the displayed bar values toward the live stats and fades the floating health bar.
		/// Health moves 200 units per second and stamina and mana 90, each clamped so it never
		/// passes the target.
		/// </summary>
		private void UpdateBars()
		{
			// Debug monster-info mode keeps the bar showing, but the player check that follows
			// still wins, so players never get the floating bar.
			if (DebugMgr.monsterInfoMode)
			{
				showHP = 1;
			}
			if (c.playerIdx > -1)
			{
				showHP = 0;
			}
			// While showHP lasts the bar fades in over about 0.1 s; afterwards it fades out over 1
			// s, and dmgVal is cleared when opacity reaches 0 so a later hit starts a fresh total.
			if (showHP > 0)
			{
				showHP -= Game1.frameTime;
				if (hpAlpha < 1)
				{
					hpAlpha += Game1.frameTime * 10;
					if (hpAlpha > 1)
					{
						hpAlpha = 1;
					}
				}
			}
			else if (hpAlpha > 0)
			{
				hpAlpha -= Game1.frameTime;
				if (hpAlpha < 0)
				{
					hpAlpha = 0;
					dmgVal = 0;
				}
			}
			else
			{
				dmgVal = 0;
			}
			float spd = 90;
			float hpSpd = 200;

			// Example: gHP 100 and hp 60 at frameTime 0.1 moves the bar to 80 this frame and to 60
			// the next, where the clamp holds it.
			if (gHP > c.hp)
			{
				gHP -= Game1.frameTime * hpSpd;
				if (gHP < c.hp)
				{
					gHP = c.hp;
				}
			}
			else if (gHP < c.hp)
			{
				gHP += Game1.frameTime * hpSpd;
				if (gHP > c.hp)
				{
					gHP = c.hp;
				}
			}
			if (gSP > c.stamina)
			{
				gSP -= Game1.frameTime * spd;
				if (gSP < c.stamina)
				{
					gSP = c.stamina;
				}
			}
			else if (gSP < c.stamina)
			{
				gSP += Game1.frameTime * spd;
				if (gSP > c.stamina)
				{
					gSP = c.stamina;
				}
			}
			if (gMP > c.mp)
			{
				gMP -= Game1.frameTime * spd;
				if (gMP < c.mp)
				{
					gMP = c.mp;
				}
			}
			else if (gMP < c.mp)
			{
				gMP += Game1.frameTime * spd;
				if (gMP > c.mp)
				{
					gMP = c.mp;
				}
			}
		}
		/// <summary>
		/// Advances this character by one frame. Idle, unaggrod non-players and characters still
		/// waiting to spawn return early, as do grabbers with a live grab and sanctuary characters
		/// pushed back during desecration. Otherwise it runs bookkeeping, bars and death,
		/// regeneration, tile effects, state-specific movement, map clamping, player checkpoints
		/// and sanctuary rules. It then turns input into animation changes, pushes characters
		/// apart, and steps the dying timeline.
		/// </summary>
		public void Update(float frameTime)
		{
			if (slowTime > 0)
			{
				// realTime is used here, so this timer ignores whatever scaling frameTime has.
				slowTime -= Game1.realTime;
			}

			// monsterIdx indexes the catalog directly, so it must be a valid catalog index for
			// every character that reaches Update.
			MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

			// A type-3 monster left in "fired" is put back to "deactivate" unless the game is in
			// its upside-down state.
			if (mDef.type == 3 && c.anim.animName == "fired" && !GameStateManager.upsideDown)
			{
				c.anim.SetAnimation("deactivate");
			}
			// airJuggleFrame counts down while the character is airborne; any other state cancels
			// it at once.
			if (airJuggleFrame > 0)
			{
				airJuggleFrame -= Game1.frameTime;

				if (c.state == 1)
				{
					// Velocity is rebuilt each frame as 100 times the offset to the target. A 30
					// px offset gives 3000 px/s, which covers exactly that gap over a 0.01 s
					// frame.
					c.traj = (airJuggleVec - c.loc) * 100;
				}
				else
				{
					airJuggleFrame = 0;
				}
			}

			if (warpInFrame > 0)
			{
				switch (warpType)
				{
					case 1: warpInFrame -= frameTime * 10; break;
					default: warpInFrame -= frameTime; break;
				}
			}

			if (warpOutFrame > 0)
			{
				switch (warpType)
				{
					case 1:
						{
							warpOutFrame -= frameTime * 8;
						} break;
					default:
						{
							warpOutFrame -= frameTime;

							// For warp types other than 1, the end of warp-out starts a full
							// warp-in the same frame.
							if (warpOutFrame <= 0)
							{
								warpInFrame = 1;
							}
						} break;
				}
			}

			if (c.etherealFrame > 0)
			{
				c.etherealFrame -= frameTime;
			}

			// Runs before any early return below, so it advances even for idle characters.
			hitSwipeFrame += frameTime;

			// Non-players that are not aggrod do almost nothing: no movement, collisions,
			// regeneration or death processing on these frames, only a choice of resting
			// animation.
			if (c.playerIdx == -1 && c.aggrod == false)
			{
				// Flag-8 monsters still spawning are held in the first frame of "deadin".
				if (c.spawnin > 0 && mDef.flags == 8)
				{
					c.anim.SetAnimation("deadin", true, false);
					return;
				}

				// Only acts when the current animation is not an idle one. Type 8 keeps its
				// animation, AI 12, 31 and 9 go to sleep, and the rest switch to idle unless they
				// are in "inactive" or "activate".
				if (mDef.GetIdle(c) == false)
				{
					if (mDef.type == 8)
					{
						return;
					}
					if (mDef.ai == 12 || mDef.ai == 31 || mDef.ai == 9)
					{
						c.anim.SetAnimation("sleep");
						return;
					}

					if (c.anim.animName != "inactive")
					{
						if (c.anim.animName == "activate")
						{
							return;
						}
						c.anim.SetAnimation("idle");
						return;
					}
				}

				return;
			}

			// Gib pieces keep updating only while the gib effect reports active.
			if(c.draw.charGib != null)
			{
				if(c.draw.charGib.active)
				{
					c.draw.charGib.Update();
				}
			}
			// nooseFrame runs from 1 to 2 at 1.5 per second, about 0.67 s, then resets to 0;
			// values below 1 are left alone.
			if(c.draw.nooseFrame >= 1)
			{
				c.draw.nooseFrame += frameTime * 1.5f;
				if (c.draw.nooseFrame >= 2)
				{
					c.draw.nooseFrame = 0;
				}
			}

			//spawn in
			if (c.spawnin > 0)
			{
				// Flag-8 monsters show the first "deadin" frame during the whole spawn-in.
				if (mDef.flags == 8)
				{
					c.anim.SetAnimation("deadin", true, false);
				}

				// Above 1 the character waits off-stage and the rest of the update is skipped. The
				// timer only runs down while the character is at least 200 px inside the left and
				// right screen edges and 100 px inside the top and bottom for a camera.
				if (c.spawnin > 1)
				{
					// In co-op both cameras are tested, so a character inside both views counts
					// down twice per frame.
					int pCount = 1;

					if (GameStateManager.coopPlayerIdx > -1)
					{
						pCount = 2;
					}

					for (int idx = 0; idx < pCount; idx++)
					{
						Vector2 scroll = MapEdit.ScrollManager.scroll;
						float zoom = MapEdit.ScrollManager.zoom;

						if (GameStateManager.coopPlayerIdx > -1)
						{
							ProjectTower.player.Player pTmp = null;

							if (idx == 0)
							{
								pTmp = PlayerMgr.GetMainPlayer();
							}
							else
							{
								pTmp = PlayerMgr.GetCoopPlayer();
							}

							// GetScreenLoc reads the shared ScrollManager, so each player's scroll
							// and zoom are swapped in here and the originals are put back after
							// the test.
							MapEdit.ScrollManager.scroll = pTmp.camMgr.scroll;
							MapEdit.ScrollManager.zoom = pTmp.camMgr.zoom;
						}

						Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(c.loc, 0);

						if (screenLoc.X > 200 && screenLoc.Y > 100 && screenLoc.X < MapEdit.ScrollManager.screenSize.X - 200 && screenLoc.Y < MapEdit.ScrollManager.screenSize.Y - 100)
						{
							//spawnin
							c.spawnin -= frameTime;

							// On reaching 1, it counts live team-1 characters that have finished
							// spawning and lie at least 100 px inside the screen. With fewer than
							// four the "deadin" animation starts; otherwise the wait is re-rolled
							// to 1.5–3 s.
							if (c.spawnin <= 1)
							{
								//check other spawnins
								int spawninCount = 0;

								for (int idxC = 0; idxC < CharMgr.maxChars; idxC++)
								{
									if (CharMgr.character[idxC].exists && CharMgr.character[idxC].team == 1 && CharMgr.character[idxC].spawnin < 1 && CharMgr.character[idxC].hp > 0)
									{
										Vector2 screenLocChar = MapEdit.ScrollManager.GetScreenLoc(CharMgr.character[idxC].loc, 0);

										if (screenLocChar.X > 100 && screenLocChar.X < MapEdit.ScrollManager.screenSize.X - 100 && screenLocChar.Y > 100 && screenLocChar.Y < MapEdit.ScrollManager.screenSize.Y - 100)
										{
											spawninCount++;
										}
									}
								}

								if (spawninCount < 4)
								{
									c.anim.SetAnimation("deadin", true, true);
								}
								else
								{
									c.spawnin = Rand.GetRandomFloat(1.5f, 3);
								}
							}
						}

						MapEdit.ScrollManager.scroll = scroll;
						MapEdit.ScrollManager.zoom = zoom;
					}

					// Once spawnin is at 1 or below, the else branch lets the timer run out to 0
					// while the character updates normally.
					return;
				}
				else
				{
					//spawnin
					c.spawnin -= frameTime;
				}
			}

			if (lastSndFrame > 0)
			{
				lastSndFrame -= frameTime;
			}


			// Fades the hit flash set by Damage at 30 per second.
			if (hitP > 0)
			{
				hitP -= frameTime * 30;
			}

			if (c.parryFrame > 0)
			{
				c.parryFrame -= frameTime;
			}

			// MakeSwooshDraws clears swooshDraw itself, so each request is drawn once.
			if (c.draw.swooshDraw > 0)
			{
				MakeSwooshDraws();
			}

			// While this character's sanctuary is being desecrated, it is kept within 64 px past
			// the sanctuary's left and right tile edges. Y cannot go above top × 32.
			if (c.sanctuaryIdx > -1)
			{
				Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
				if (s.desecrationFrame > 0)
				{
					// Crossing the side limit removes the character if it still holds a slot in
					// the sanctuary's character list; that slot is freed first.
					if (c.loc.X < (s.left * 64) - 64 || c.loc.X > (s.right * 64) + 64)
					{
						bool trueExit = false;
						for (int idxC = 0; idxC < s.sanctuaryChar.Length; idxC++)
						{
							if (s.sanctuaryChar[idxC].charIdx == c.ID)
							{
								s.sanctuaryChar[idxC].charIdx = -1;
								trueExit = true;
							}
						}
						if (trueExit)
						{
							c.exists = false;
							return;
						}
						if (c.loc.X < (s.left * 64) - 64)
						{
							c.loc.X = (s.left * 64) - 64;
						}
						if (c.loc.X > (s.right * 64) + 64)
						{
							c.loc.X = (s.right * 64) + 64;
						}
						if (c.loc.Y < s.top * 32)
						{
							c.loc.Y = s.top * 32;
						}
						return;
					}
				}
			}
			
			// A grab holds only while the grabbed character still names this one as grabbedBy. If
			// it does not, both links are cleared; while it holds, the grabber skips the rest of
			// its update.
			if (c.grabbing > -1)
			{
				if (CharMgr.character[c.grabbing].grabbedBy != c.ID)
				{
					CharMgr.character[c.grabbing].grabbedBy = -1;
					c.grabbing = -1;
				}
				else
				{
					return;
				}
			}
			if (c.grabbedBy > -1)
			{
				// A held flag-5 monster in "banim" switches to "bexe" when a player is within 100
				// px vertically and within a horizontal range whose two bounds are rolled between
				// 200 and 400 on every check.
				if (mDef.flags == 5)
				{
					if (c.anim.animName == "banim")
					{
						for (int idxC = 0; idxC < CharMgr.maxChars; idxC++)
						{
							if (CharMgr.character[idxC].exists && CharMgr.character[idxC].team == 0 && CharMgr.character[idxC].playerIdx > -1)
							{
								Vector2 dist = CharMgr.character[idxC].loc - c.loc;

								if (dist.Y > -100 && dist.Y < 100 && dist.X > -Rand.GetRandomFloat(200, 400) && dist.X < Rand.GetRandomFloat(200, 400))
								{
									c.anim.SetAnimation("bexe");
								}
							}
						}
					}
				}
			}
			// Same back-link check for execution grabs, but without the early return.
			if (c.grabbingExe > -1)
			{
				if (CharMgr.character[c.grabbingExe].grabbedByExe != c.ID)
				{
					CharMgr.character[c.grabbingExe].grabbedByExe = -1;
					c.grabbingExe = -1;
				}
			}
			switch (mDef.type)
			{
				case 4:
					{
					} break;
				case 5:
					{
					} break;
				default:
					{
						// Types 4 and 5 skip this. Others test the tile 16 px above the feet only
						// on frames where map delta crosses a tenth; e.g. 3.27 to 3.31 gives 32
						// against 33. Tile code 15 there applies buff 4 with arguments 10 and 0.1.
						if ((int)(MapMgr.map.delta * 10f) != (int)(MapMgr.map.pDelta * 10f))
						{
							int colGoo = CharCols.GetCol(c.loc + new Vector2(0, -16));

							if (colGoo == 15)
							{
								//goo
								c.buffs.SetBuff(4, 10, 0.1f);
							}
						}
					} break;
			}

			if (c.equipment.active)
			{
				if (c.draw.weaponGore > 0)
				{
					c.draw.weaponGore -= frameTime;
				}
			}


			// Reset every frame; only player characters fill it in below.
			pSanct = -1;

			if (c.playerIdx > -1)
			{
				// Taken before this frame's movement so the checks after movement can tell
				// entering from leaving.
				pSanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
				if (DebugMgr.godMode)
				{
					c.hp = c.stats.GetMaxHP();
					c.mp = c.stats.GetMaxMP();
				}
				// No-clip keeps the player airborne with zero velocity and marks every frame as
				// grounded. With the right stick pressed it moves the character at up to 2000
				// px/s, flipping Y because stick-up is positive.
				if (DebugMgr.noClip)
				{
					lastGroundedLoc = c.loc;
					c.state = 1;
					c.traj = Vector2.Zero;

					GamePadState State = GamePad.GetState((PlayerIndex)c.GetPlayer().gamepadIdx);

					GamePadButtons Buttons = State.Buttons;

					if (Buttons.RightStick == ButtonState.Pressed)
					{
						c.loc += State.ThumbSticks.Right * frameTime * new Vector2(1, -1) * 2000;
					}
				}

				ProjectTower.gameservices.charSequence.CharSequenceMgr.UpdatePlayerCharacterSequence(c);

				if (c.equipment.active)
				{
					// Ring flag 10 heals 0.25 HP per second up to max HP, only while HP is above
					// zero.
					if (c.stats.GetRingFlag(10))
					{
						if (c.hp > 0)
						{
							c.hp += frameTime * 0.25f;
							if (c.hp > c.stats.GetMaxHP())
							{
								c.hp = c.stats.GetMaxHP();
							}
						}
					}
					// Ring flag 39 drains 2 HP per second while the player's corruption is at
					// least 100 and the character is not dying, but never below 1 HP.
					if (c.stats.GetRingFlag(39))
					{
						if (c.playerIdx > -1)
						{
							if (PlayerMgr.player[c.playerIdx].corruption >= 100)
							{
								if (c.dyingFrame <= 0)
								{
									if (c.hp > 1)
									{
										c.hp -= frameTime * 2;
										if (c.hp < 1)
										{
											c.hp = 1;
										}
									}
								}
							}
						}
					}
					// Ring flag 24 reapplies buff 14 every frame.
					if (c.stats.GetRingFlag(24))
					{
						c.buffs.SetBuff(14, 1);
					}
				}
				
				// Standing on tile codes 100–1099 marks entry code − 100 of rotWood as stood on
				// for 0.925 s. The creak plays only when that entry's timer had already run out.
				if (c.state == 0)
				{
					int col2 = CharCols.GetCol(c.loc + new Vector2(0, 4));

					if (col2 >= 100 && col2 < 1100)
					{
						if (MapMgr.entityMgr.rotWood[col2 - 100].standingFrame <= 0)
						{
							Sound.Play3DSound("woodcreak", c.loc);
						}
						MapMgr.entityMgr.rotWood[col2 - 100].standingFrame = 0.925f;
					}
				}
			}

			if (c.boss)
			{
				if (c.bossChildCount > 0)
				{
					float val = 0;
					bool childrenExist = false;

					// Sums positive HP over existing characters whose bossParentIdx is this boss;
					// a child at 0 HP or below still counts as present.
					for (int idxC = 0; idxC < CharMgr.maxChars; idxC++)
					{
						if (CharMgr.character[idxC].exists)
						{
							if (CharMgr.character[idxC].bossParentIdx == c.ID)
							{
								if (CharMgr.character[idxC].hp > 0)
								{
									val += CharMgr.character[idxC].hp;
								}

								childrenExist = true;
							}
						}
					}

					// With children present, boss HP is pinned to half its max plus their HP,
					// capped at max. Example: max 1000 with children at 200 and 150 gives 850.
					if (childrenExist)
					{
						c.hp = c.stats.GetMaxHP() / 2 + val;

						if (c.hp > c.stats.GetMaxHP())
						{
							c.hp = c.stats.GetMaxHP();
						}
					}
					else
					{
						// With no children left, HP is kept below half: with max 1000, anything at
						// 500 or more becomes 499.
						if (c.hp >= c.stats.GetMaxHP() / 2)
						{
							c.hp = (c.stats.GetMaxHP() / 2) - 1;
						}
					}
				}
			}

			// UpdateDeath starts dying only once, when HP is at or below 0 and the character is
			// not already dying; the dyingFrame timeline itself advances near the end of Update.
			UpdateBars();
			UpdateDeath();

			// Weapon type of the primary-hand item of the current loadout for humanoid (type 0)
			// characters with equipment, or -1. The catalog index is range-checked before use.
			int loot = -1;
			if (mDef.type == 0)
			{
				if (c.equipment.active)
				{
					if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
					{
						LootDef l = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
						loot = l.type;
					}
				}
			}

			// A type-4 character that is not firing watches its tile. A player or grounded
			// character that is not walking, within 4 px vertically and 16 px horizontally,
			// triggers "fire" here. When this character has a flag, every living character with
			// the same flag becomes aggrod and fires too.
			if (mDef.type == 4 && c.anim.animName != "fire")
			{
				for (int idx = 0; idx < CharMgr.maxChars; idx++)
				{
					if (CharMgr.character[idx].exists)
					{
						MonsterDef mDefTmp = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx];
						switch(mDefTmp.type)
						{
							case 2://"item":
							case 3://"flag":
							case 4://"merchant":
							case 5://"wyrm":
							case 6://"monument":
								{
								} continue;
							}
						// The continue inside the switch above skips types 2–6 and moves on to the
						// next character, not just out of the switch.
						if (CharMgr.character[idx].playerIdx > -1 || CharMgr.character[idx].state == 0)
						{
							switch (CharMgr.character[idx].anim.animName)
							{
								case "walk":
									{
									} break;
								default:
									{
										if (idx != c.ID)
										{
											if (CharMgr.character[idx].loc.Y < c.loc.Y + 4 && CharMgr.character[idx].loc.Y > c.loc.Y - 4 && CharMgr.character[idx].loc.X < c.loc.X + 16 && CharMgr.character[idx].loc.X > c.loc.X - 16)
											{
												if (c.flag != null)
												{
													c.anim.SetAnimation("fire", true, true);

													for (int idxC = 0; idxC < CharMgr.maxChars; idxC++)
													{
														if (CharMgr.character[idxC].exists && CharMgr.character[idxC].hp > 0)
														{
															if (CharMgr.character[idxC].flag != null && CharMgr.character[idxC].flag == c.flag)
															{
																CharMgr.character[idxC].aggrod = true;
																CharMgr.character[idxC].anim.SetAnimation("fire", true, true);
															}
														}
													}
												}
											}
										}
									} break;
							}
						}
					}
				}
			}

			// Primary weapon type 8 forces the loadout two-handed and type 10 forces it
			// one-handed, every frame.
			switch(loot)
			{
				case 8://spear
					{
						c.equipment.twoHanded[c.equipment.loadoutIdx] = true;
					} break;
				case 10://bow
					{
						c.equipment.twoHanded[c.equipment.loadoutIdx] = false;
					} break;
			}


			// Poise regenerates 1 per second and is clamped even when already above max, for
			// example after max poise drops.
			float maxPoise = c.stats.GetMaxPoise();
			if (c.poise < maxPoise)
			{
				c.poise += frameTime;
				if(c.poise > maxPoise)
				{
					c.poise = maxPoise;
				}
			}
			if (c.poise > maxPoise)
			{
				c.poise = maxPoise;
			}

			// Position before any movement this frame; the movement routines, ledge checks, arena
			// checks and sanctuary rules restore or compare against it.
			Vector2 beforeUpdateLoc = c.loc;

			float speed = GetRunSpeed();

			if (c.playerIdx > -1)
			{
				// For players, tile code 15 at 10 px above the feet caps both run speed and
				// horizontal velocity at 180.
				if (CharCols.GetCol(c.loc + new Vector2(0, -10)) == 15)
				{
					float waterSpeed = 180;

					if (speed > waterSpeed)
					{
						speed = waterSpeed;
					}
					if (c.traj.X > speed)
					{
						c.traj.X = speed;
					}
					if (c.traj.X < -speed)
					{
						c.traj.X = -speed;
					}
				}
			}

			// This regeneration runs even while staminaHold blocks the normal regeneration below.
			if (c.buffs.GetWillBuff() > 0)
			{
				if (c.stamina < c.stats.GetMaxSP())
				{
					c.stamina += frameTime * 15;

					if (c.stamina > c.stats.GetMaxSP())
					{
						c.stamina = c.stats.GetMaxSP();
					}
				}
			}
			// Normal regeneration waits while staminaHold is positive, counting it down at 1.5 per
			// second. BurnStamina sets the hold, and the end of Update raises it to at least 0.1
			// whenever the current animation does not allow recovery.
			if (c.staminaHold > 0)
			{
				c.staminaHold -= frameTime * 1.5f;
			}
			else
			{
				if (c.stamina < c.stats.GetMaxSP())
				{
					// For players with weight fraction w up to 1 the rate factor is 1.5 − w/2,
					// i.e. 1.5 empty and 1.0 at full load; above 1 it is 0.75. Non-players use 1.
					float staminaPerc = 1;

					if (c.playerIdx > -1)
					{
						float percWeight = c.stats.GetWeightPerc(null);

						if (percWeight > 1)
						{
							staminaPerc = 0.75f;
						}
						else
						{
							staminaPerc = 1.5f - percWeight / 2;
						}
					}
					// The factor is multiplied by 1.5, then ring 12 adds 0.5, the will buff adds
					// 1.5, and bosses double it.
					staminaPerc *= 1.5f;

					if (c.equipment.active)
					{
						if (c.stats.GetRingFlag(12))
						{
							staminaPerc += 0.5f;
						}
					}
					if (c.buffs.GetWillBuff() > 0)
					{
						staminaPerc += 1.5f;
					}

					if (c.boss)
					{
						staminaPerc *= 2;
					}

					// Base regeneration is 80 SP per second, or 15 while the block key is held.
					// Example: a player at w 0.6 with no extras gets (1.5 − 0.3) × 1.5 = 1.8,
					// which is 144 SP per second.
					if (c.keys.keyBlock)
					{
						c.stamina += frameTime * 15 * staminaPerc;
					}
					else
					{
						c.stamina += frameTime * 80 * staminaPerc;
					}

					if (c.stamina > c.stats.GetMaxSP())
					{
						c.stamina = c.stats.GetMaxSP();
					}
				}
			}
			// Catches stamina above max even when regeneration did not run, for example after max
			// SP drops.
			if (c.stamina > c.stats.GetMaxSP())
			{
				c.stamina = c.stats.GetMaxSP();
			}

			if (c.equipment.active)
			{
				if (foreCape)
				{
					foreCapeTime += frameTime;
				}
				else
				{
					foreCapeTime = 0;
				}
			}


			// Hovering monsters, and any character in the "hover" animation, are forced into state
			// 2 so the hover movement runs.
			if (mDef.hover)
			{
				c.state = 2;
			}
			else
			{
				if (c.anim.animName == "hover")
				{
					c.state = 2;
				}
			}

			if (c.buffs.GetUpsideDown())
			{
				// The tile is sampled 10 px below the pre-move position. Code 14 there drops the
				// character 110 px, the same offset used elsewhere for upside-down positions, sets
				// buff 16 to 0, and puts a non-airborne character into flight.
				int colUpsideDown = CharCols.GetCol(beforeUpdateLoc + new Vector2(0, 10));

				if (colUpsideDown == 14) 
				{
					c.loc.Y += 110;
					c.buffs.SetBuff(16, 0);
					Sound.Play3DSound("vertigo1", c.loc);
					ParticleManager.AddBackAdditiveParticle(124, c.loc, Vector2.Zero, 0, 0, 0, c.ID);

					for (int idx = 0; idx < 20; idx++)
					{
						ParticleManager.AddAdditiveParticle(113, c.loc + Rand.GetRandomVec2(-40, 40, -120, 0), Rand.GetRandomVec2(-10, 10, -200, 0), Rand.GetRandomFloat(0f, 0.5f), 0, -1, -1);
					}

					if (c.state != 1)
					{
						c.state = 1;
						c.anim.SetAnimation("fly");
						c.traj.Y = 0;
					}
				}
			}

			// Tile codes 16–19 at 10 px above the feet drive the character along a fixed
			// direction.
			int col = CharCols.GetCol(c.loc + new Vector2(0, -10));

			switch (col)
			{
				case 16://up
				case 17://down
				case 18://right
				case 19://left
					{
						//slope
						if (c.state == 0)
						{
							// A grounded character is lifted into the air with an upward speed of
							// 300 first.
							c.state = 1;
							c.traj.Y = -300;
							c.anim.SetAnimation("fly");
						}

						// Only Y is recorded, so ground-return logic keeps this height while X is
						// left alone.
						lastGroundedLoc.Y = c.loc.Y;

						Vector2 trajGoal = Vector2.Zero;

						switch (col)
						{
							case 16://up
								{
									trajGoal = new Vector2(0, -1);
								} break;
							case 17://down
								{
									trajGoal = new Vector2(0, 1);
								} break;
							case 19://left
								{
									trajGoal = new Vector2(-1, 0);
								} break;
							case 18://right
								{
									trajGoal = new Vector2(1, 0);
								} break;
						}

						// traj eases toward 1800 px/s along the direction at rate 10 per second.
						// The extra 2500 px/s² upward cancels the airborne gravity of the same
						// size when the character is not upside down.
						trajGoal *= 1800;
						c.traj += (trajGoal - c.traj) * frameTime * 10;

						c.traj.Y -= 2500 * frameTime;

						c.anim.SetAnimation("tunnel");

						if (c.playerIdx > -1)
						{
							Player p = c.GetPlayer();

							if (p != null)
							{
								p.camMgr.quake.quake = 0.25f;
							}
						}
					} break;
			}

			// State 2 hovers, 0 runs grounded movement, 1 runs airborne movement; any other state
			// gets no movement this frame.
			switch (c.state)
			{
				case 2: UpdateHoverCharacter(beforeUpdateLoc, frameTime); break;
				case 0: UpdateGroundedCharacter(beforeUpdateLoc, frameTime); break;
				case 1: UpdateAirborneCharacter(beforeUpdateLoc, frameTime, speed); break;
			}

			c.script.UpdateGotos(c, c.keys);

			// X is kept between 64 and xUnits × 64 − 64, one tile in from each map edge.
			if (c.loc.X < 64)
			{
				c.loc.X = 64;
			}
			if (c.loc.X > MapMgr.Map().xUnits * 64 - 64)
			{
				c.loc.X = MapMgr.Map().xUnits * 64 - 64;
			}

			// When true, most input handling below is ignored while the inventory is open.
			bool checkingInventory = false;

			if (c.playerIdx > -1)
			{
				Player p = c.GetPlayer();
				checkingInventory = p.CheckingInv();

				if (c.state == 0)
				{
					// Being grounded refills air darts and re-arms the double jump.
					canAirGlide = MAX_AIR_GLIDES;
					canDoubleJump = true;

					if (c.anim.animName != "hitlanddie")
					{
						lastGroundedLoc = c.loc;

						// Probes 4 px below the feet; tiles listed in the first case and codes
						// 100–1099 never become lastSafeGroundedLoc.
						int safeCol = CharCols.GetCol(c.loc + new Vector2(0, 4));

						switch(safeCol)
						{
							case 90: case 91: case 92: case 93: case 94: case 95: case 96: case 97: case 98: case 99: case 1101: case 1102:
								{

								} break;
							default:
								{
									if (safeCol < 100 || safeCol >= 1100)
									{
										lastSafeGroundedLoc = c.loc;
									}

								} break;
						}
					}
				}
				else
				{
					// Ladder and slide animations count as grounded for lastGroundedLoc, air darts
					// and double jump.
					switch (c.anim.animName)
					{
						case "ladder":
						case "ladderup":
						case "ladderdown":
						case "slided":
							{
								lastGroundedLoc = c.loc;
								canAirGlide = MAX_AIR_GLIDES;
								canDoubleJump = true;
							} break;
					}
				}

				// If the player started the frame in a sanctuary whose desecrationFrame is above 6
				// and has moved out of it, X is put back to its pre-move value.
				if (pSanct > -1)
				{
					//player entering into desecrated sanctuary
					if (MapMgr.sanctuaryMgr.sanctuaries[pSanct].desecrationFrame > 6)
					{
						int sOut = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

						if (sOut == -1)
						{
							//get out
							c.loc.X = beforeUpdateLoc.X;
						}
					}
					//player not yet desecrated, but invoking desecration
					if (MapMgr.sanctuaryMgr.sanctuaries[pSanct].desecrationFrame <= 0)
					{
						// Only the main player, not the co-op player, can start desecration, and
						// only when standing in a non-shrine sanctuary that is not already
						// desecrating.
						if (p.ID != GameStateManager.coopPlayerIdx)
						{
							int sIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
							if (sIn > -1)
							{
								Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sIn];
								if (s.shrine == false)
								{
									// Negative standing with the sanctuary's creed starts
									// desecration at frame 1, wave 1 of 3, and sets standing to
									// -1.
									if (p.creedStanding[s.creed] < 0)
									{
										s.desecrationFrame = 1;
										s.desecrationWave = 1;
										s.desecrationWavesTotal = 3;
										p.creedStanding[s.creed] = -1;
									}
									else
									{
										// Otherwise corruption of 100 or more starts the same
										// desecration when the player's level in that creed is 0
										// or less, except for creed 0.
										if (p.corruption >= 100)
										{
											if (p.creedLevel[s.creed] <= 0)
											{
												switch (s.creed)
												{
													case 0: break;
													default:
														{
															s.desecrationFrame = 1;
															s.desecrationWave = 1;
															s.desecrationWavesTotal = 3;
															p.creedStanding[s.creed] = -1;
														} break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// On the frame the main player steps from outside into a sanctuary, the
					// pre-move position, dropped to the ground, becomes sanctuaryRespawnLoc.
					int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

					if (sanctuaryIn > -1 && pSanct == -1)
					{
						if (p.ID != GameStateManager.coopPlayerIdx)
						{
							p.sanctuaryRespawnLoc = beforeUpdateLoc;
							p.sanctuaryRespawnLoc.Y = CharCols.GetGround(p.sanctuaryRespawnLoc);
						}
					}
				}
			}

			// Set true only by branches that allow regeneration; if it is still false at the end,
			// staminaHold is raised to 0.1 so regeneration pauses.
			bool canRecoverStamina = false;

			// Standing or running: direction keys, block, ladder entry and attacks are handled
			// here.
			if (mDef.GetIdleOrRunning(c))
			{
				if (c.playerIdx == -1)
				{
					if (c.sanctuaryIdx > -1 || c.npcIdx > -1)
					{
						switch (c.anim.animName)
						{
							case "idle":
								{
									c.anim.SetAnimation("idle");
								} break;
						}
					}
				}

				//idle or running
				canRecoverStamina = true;

				// When both left and right keys are held, right wins for facing because it is
				// checked second.
				if ((c.keys.keyLeftRun || c.keys.keyRightRun || c.keys.keyLeftWalk || c.keys.keyRightWalk) && checkingInventory == false)
				{
					//walk or run
					if (c.anim.animName == "blockret" || c.anim.animName == "dblockret" || c.anim.animName == "nblockret" || c.anim.animName == "hblockret" || c.anim.animName == "rblockret" || c.anim.animName == mDef.blockRetAnim)
					{
					}
					else
					{
						// Block-retreat animations keep their facing, "backup" turns into
						// "backupend", and anything else turns to face the pressed direction.
						switch (c.anim.animName)
						{
							case "backup":
								{
									c.anim.SetAnimation("backupend");
								} break;
							default:
								{
									if (c.keys.keyLeftRun || c.keys.keyLeftWalk)
									{
										c.face = 0;
									}
									if (c.keys.keyRightRun || c.keys.keyRightWalk)
									{
										c.face = 1;
									}
								} break;
						}
					}

					// From idle, walk keys start "walkstart" and run keys "runstart". While
					// moving, a run key during "walk" gives "walkrun", and only walk keys during a
					// run give "runwalk".
					if (mDef.GetIdle(c))
					{
						if (c.keys.keyLeftWalk || c.keys.keyRightWalk)
						{
							c.anim.SetAnimation("walkstart");
						}
						else
						{
							c.anim.SetAnimation("runstart");
						}
					}
					else
					{
						switch (c.anim.animName)
						{
							case "walk":
								{
									if (c.keys.keyLeftRun || c.keys.keyRightRun)
									{
										c.anim.SetAnimation("walkrun");
									}
								} break;
							default:
								{
									if (mDef.GetRun(c))
									{
										if ((c.keys.keyLeftWalk || c.keys.keyRightWalk) && !(c.keys.keyLeftRun || c.keys.keyRightRun))
										{
											c.anim.SetAnimation("runwalk");
										}
									}
								} break;
						}
					}
				}
				else
				{
					//stopped moving
					switch (c.anim.animName)
					{
						// With no direction keys, walking and running animations switch to their
						// end variant and block steps return to the monster's block animation.
						case "walk":
							{
								c.anim.SetAnimation("walkend");
							} break;
						case "walkstart":
							{
								c.anim.SetAnimation("walkend");
							} break;
						case "runstart":
						case "nrunstart":
						case "frunstart":
						case "brunstart":
						case "hrunstart":
						case "drunstart":
						case "drrunstart":
						case "srunstart":
						case "grunstart":
						case "urunstart":
						case "rrunstart":
						case "orunstart":
							{
								c.anim.SetAnimation("runend");
							} break;
						case "landrun":
						case "run":
						case "nrun":
						case "frun":
						case "brun":
						case "hrun":
						case "drun":
						case "drrun":
						case "grun":
						case "urun":
						case "rrun":
						case "orun":
							{
								c.anim.SetAnimation("runend");
							} break;

						case "blockadv":
						case "blockret":
						case "dblockadv":
						case "dblockret":
						case "nblockadv":
						case "nblockret":
						case "hblockadv":
						case "hblockret":
						case "rblockadv":
						case "rblockret":
							{
								c.anim.SetAnimation(mDef.blockAnim);
							} break;

						case "backup":
							{
								// While backing up, the backup keys keep the character facing away
								// from them; releasing both ends the backup.
								if (c.keys.keyLeftBackup)
								{
									c.face = 1;
								}
								else if (c.keys.keyRightBackup)
								{
									c.face = 0;
								}
								else
								{
									c.anim.SetAnimation("backupend");
								}
							} break;
					}

					if (c.anim.animName == mDef.blockAdvAnim || c.anim.animName == mDef.blockRetAnim)
					{
						c.anim.SetAnimation(mDef.blockAnim);
					}
					// From idle, a backup key starts "backupstart" facing away from that
					// direction.
					if (mDef.GetIdle(c))
					{
						if (c.keys.keyLeftBackup)
						{
							c.anim.SetAnimation("backupstart");
							c.face = 1;
						}
						if (c.keys.keyRightBackup)
						{
							c.anim.SetAnimation("backupstart");
							c.face = 0;
						}
					}
				}

				// Fraction of run speed to move at this frame. The named steps use fixed values,
				// and the clamp, facing sign and retreat sign below apply to all of them.
				float walkPerc = 0;

				if (c.anim.animName == "walk")
				{
					walkPerc = 0.24f;
				}
				if (c.anim.animName == "walkrun" || c.anim.animName == "runwalk")
				{
					walkPerc = 0.7f;
				}
				if (c.anim.animName == "blockadv")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "blockret")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "dblockadv")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "dblockret")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "nblockadv")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "nblockret")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "hblockadv")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "hblockret")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "rblockadv")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == "rblockret")
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (c.anim.animName == mDef.blockAdvAnim || c.anim.animName == mDef.blockRetAnim)
				{
					walkPerc = 0.35f;

					if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
					{
						c.anim.SetAnimation(mDef.blockOutAnim);
					}
				}
				else if (mDef.GetRunStart(c))
				{
					// Ramps with the animation key: 0.2 at key 0 and clamped to 1 from key 6.4 on.
					walkPerc = c.anim.key / 8 + 0.2f;
				}
				else if (mDef.GetRunEnd(c))
				{
					// Falls from 1 at key 0 to 0 at key 10.
					walkPerc = 1 - (c.anim.key / 10);
				}
				else if (mDef.GetRun(c))
				{
					walkPerc = 1;
				}
				else if (c.anim.animName == "backup" || c.anim.animName == "backupstart" || c.anim.animName == "backupend")
				{
					walkPerc = 1;
					if (mDef.slowBack)
					{
						walkPerc = 0.5f;
					}
				}

				if (walkPerc > 1)
				{
					walkPerc = 1;
				}
				if (walkPerc < 0)
				{
					walkPerc = 0;
				}
				// Facing left makes the speed negative; retreat animations then flip it again, so
				// retreats move opposite to facing.
				if (c.face == 0)
				{
					walkPerc *= -1;
				}
				
				if (c.anim.animName == "blockret" || c.anim.animName == "dblockret" || c.anim.animName == "nblockret" || c.anim.animName == "hblockret" || c.anim.animName == "rblockret" || c.anim.animName == mDef.blockRetAnim || c.anim.animName == "backup")
				{
					walkPerc *= -1;
				}

				// Example: a full run at speed 400 facing left targets −400 px/s.
				float advancedSpeed = walkPerc * speed;

				if (!mDef.hover)
				{
					// Hovering monsters keep their X velocity; others close frameTime × 50 of the
					// gap each frame, e.g. 80% at 0.016 s.
					c.traj.X += (advancedSpeed - c.traj.X) * frameTime * 50;
				}

				// Blocking can start only when not already in a block animation, the inventory is
				// closed and stamina is positive.
				if (c.anim.animName != mDef.blockAdvAnim && c.anim.animName != mDef.blockAnim && c.anim.animName != mDef.blockRetAnim
					&& c.anim.animName != "blockadv" && c.anim.animName != "block" && c.anim.animName != "blockret" 
					&& c.anim.animName != "dblockadv" && c.anim.animName != "dblock" && c.anim.animName != "dblockret"
					&& c.anim.animName != "nblockadv" && c.anim.animName != "nblock" && c.anim.animName != "nblockret"
					&& c.anim.animName != "hblockadv" && c.anim.animName != "hblock" && c.anim.animName != "hblockret"
					&& c.anim.animName != "rblockadv" && c.anim.animName != "rblock" && c.anim.animName != "rblockret" && !checkingInventory && c.stamina > 0)
				{
					bool abilityToBlock = true;

					if (c.equipment.active == true)
					{
						abilityToBlock = c.equipment.CanBlock();
					}

					// pendingKey 4 is a buffered block press; it is cleared only if the block
					// actually starts.
					if (c.keys.keyBlock || c.keys.pendingKey == 4)
					{
						if (abilityToBlock)
						{
							c.keys.pendingKey = 0;
							c.anim.SetAnimation(mDef.blockInAnim);
						}
					}
				}

				if (checkingInventory == false)
				{
					// Pressing up with a tile code 10 or 11 just above the feet lines the player
					// up for a ladder: code 10 faces right, 11 faces left.
					if (c.keys.keyUp)
					{
						if (c.equipment.active)
						{
							int col2 = CharCols.GetCol(c.loc + new Vector2(0, -4));
							if (col2 == 11 || col2 == 10)
							{
								switch (col2)
								{
									case 10: { c.face = 1; } break;
									case 11: { c.face = 0; } break;
								}

								// Target X is the tile centre shifted 5 px against the facing.
								// Example: X 150 lies in tile 2, centre 160, and facing right
								// gives 155.
								float goalX = (int)(c.loc.X / 64) * 64 + 32 + (c.face - 0.5f) * -10;

								c.traj.X = 0;
								if (c.loc.X < goalX)
								{
									c.loc.X += frameTime * 500;
									if (c.loc.X > goalX)
									{
										c.loc.X = goalX;
									}
								}
								else if (c.loc.X > goalX)
								{
									c.loc.X -= frameTime * 500;
									if (c.loc.X < goalX)
									{
										c.loc.X = goalX;
									}
								}

								// The mount starts only when X lands exactly on the target, after
								// sliding at 500 px/s; the character then jumps 40 px toward its
								// facing.
								if (c.loc.X == goalX)
								{
									c.loc.X += (c.face - 0.5f) * 80;
									c.anim.SetAnimation("ladderon");
								}
							}
						}
					}
					else if (c.keys.keyDown)
					{
						if (c.equipment.active)
						{
							// Pressing down probes 32 px to each side just below the feet: code 10
							// on the left faces left, otherwise code 11 on the right faces right.
							int cola = CharCols.GetCol(c.loc + new Vector2(-32, 4));
							int colb = CharCols.GetCol(c.loc + new Vector2(32, 4));

							if (cola == 10 || colb == 11)
							{
								if (cola == 10)
								{
									c.face = 0;
								}
								else
								{
									c.face = 1;
								}

								// Here the 5 px offset goes with the facing, the opposite of the
								// up case.
								float goalX = (int)(c.loc.X / 64) * 64 + 32 + (c.face - 0.5f) * 10;

								if (c.loc.X < goalX)
								{
									c.loc.X += frameTime * 500;
									if (c.loc.X > goalX)
									{
										c.loc.X = goalX;
									}
								}
								else if (c.loc.X > goalX)
								{
									c.loc.X -= frameTime * 500;
									if (c.loc.X < goalX)
									{
										c.loc.X = goalX;
									}
								}

								// Once aligned, the character goes airborne into "ladderupon",
								// moves 25 px toward its facing and turns around.
								if (c.loc.X == goalX)
								{
									c.state = 1;
									c.anim.SetAnimation("ladderupon");
									c.loc.X += (c.face - 0.5f) * 50;
									c.face = 1 - c.face;
								}
							}
						}
					}
					// Runs only with the inventory closed, after all movement input above.
					CheckAttack(loot);
				}
			}
			else if (c.anim.animName == "ashore")
			{
				// "ashore" restarts while words mode 1 is on and its frame is past 10.
				if (GameStateManager.wordsMode == 1 && GameStateManager.wordsFrame > 10)
				{
					c.anim.SetAnimation("ashore", true, true);
				}
			}
			else if (c.anim.animName == "sit")
			{
				if (c.keys.keyLeftRun || c.keys.keyRightRun)
				{
					c.anim.SetAnimation("runstart");
				}
			}
			else if (c.anim.animName == "blockout" || c.anim.animName == "hblockout" || c.anim.animName == "dblockout" || c.anim.animName == "nblockout" || c.anim.animName == mDef.blockOutAnim)
			{
				// Block-exit animations still accept attack and other action input.
				CheckAttack(loot);
			}
			else if (c.anim.animName == "hover")
			{
				if (c.keys.keyRightWalk || c.keys.keyRightRun)
				{
					c.face = 1;
				}
				if (c.keys.keyLeftWalk || c.keys.keyLeftRun)
				{
					c.face = 0;
				}
				// Hover facing follows direction keys, and attack starts the flame.
				if (c.keys.keyAttack)
				{
					c.anim.SetAnimation("hoverflame");
				}
			}
			else if (c.anim.animName == "lroll" || c.anim.animName == "roll" || c.anim.animName == "froll" || c.anim.animName == "mroll")
			{
				// A roll in the air keeps at most 500 px/s of horizontal speed.
				if (c.state == 1)
				{
					if (c.traj.X > 500)
					{
						c.traj.X = 500;
					}
					if (c.traj.X < -500)
					{
						c.traj.X = -500;
					}
				}
			}
			else if (c.anim.animName == "wall")
			{
				canDoubleJump = true;

				if (c.keys.keyJump && checkingInventory == false)
				{
					Sound.Play3DSound("dart", c.loc);
					ParticleManager.AddBackAdditiveParticle(124, c.loc + (c.buffs.GetUpsideDown() ? new Vector2(0, 120) : new Vector2(0, 0)), Vector2.Zero, 0, 0, 2, c.ID);

					// The wall jump reverses facing before "walljump" starts.
					c.face = 1 - c.face;
					c.anim.SetAnimation("walljump");
				}
			}
			else if (c.anim.animName == "block" || c.anim.animName == "dblock" || c.anim.animName == "nblock" || c.anim.animName == "hblock" || c.anim.animName == "rblock" || c.anim.animName == mDef.blockAnim)
			{
				// Holding a block allows regeneration but ends on release, when stamina runs out,
				// or when the inventory opens.
				canRecoverStamina = true;

				if (c.keys.keyBlock == false || c.stamina <= 0 || checkingInventory)
				{
					c.anim.SetAnimation(mDef.blockOutAnim);
				}

				// Direction keys pick advance or retreat relative to facing; the later check wins
				// when both are held.
				if (c.face == 1)
				{
					if (c.keys.keyRightRun || c.keys.keyRightWalk)
					{
						c.anim.SetAnimation(mDef.blockAdvAnim);
					}
					if (c.keys.keyLeftRun || c.keys.keyLeftWalk)
					{
						c.anim.SetAnimation(mDef.blockRetAnim);
					}
				}
				else if (c.face == 0)
				{
					if (c.keys.keyRightRun || c.keys.keyRightWalk)
					{
						c.anim.SetAnimation(mDef.blockRetAnim);
					}
					if (c.keys.keyLeftRun || c.keys.keyLeftWalk)
					{
						c.anim.SetAnimation(mDef.blockAdvAnim);
					}
				}

				CheckAttack(loot);
			}
			else if (c.anim.animName == "blockin" || c.anim.animName == "blockabs" || c.anim.animName == "rblockin" || c.anim.animName == "rblockabs" || c.anim.animName == "dblockin" || c.anim.animName == "dblockabs" || c.anim.animName == "nblockin" || c.anim.animName == "nblockabs" || c.anim.animName == "hblockin" || c.anim.animName == "hblockabs" || c.anim.animName == mDef.blockAbsAnim || c.anim.animName == mDef.blockInAnim)
			{
				CheckAttack(loot);
			}
			else if (c.anim.animName == "torch")
			{
				if (!c.keys.keyHoldTorch)
				{
					Player p = c.GetPlayer();

					if (p != null && c.update.CheckDropTorch(p))
					{
						c.anim.SetAnimation("rearm");
					}
				}
			}
			else
			{
				switch (c.anim.animName)
				{
					case "jump":
					case "fly":
					case "hjump":
					case "hfly":
					case "djump":
					case "dfly":
					case "blockfly":
					case "blockjump":
						{
							// Jump and fall animations: regeneration is allowed, and while
							// airborne the action keys are read. When several fire on one frame,
							// the later SetAnimation calls replace the earlier ones.
							canRecoverStamina = true;

							if (c.state == 1)
							{
								// AI 34 keeps its facing in the air.
								if (mDef.ai != 34)
								{
									if (c.keys.keyLeftRun)
									{
										c.face = 0;
									}
									if (c.keys.keyRightRun)
									{
										c.face = 1;
									}
								}
								
								if (c.anim.animName == "blockjump" || c.anim.animName == "blockfly")
								{
									if (c.keys.keyBlock == false)
									{
										c.anim.SetAnimation("flyblockout");
									}
								}
								else
								{
									if (c.keys.keyBlock)
									{
										if (c.equipment.active)
										{
											// In-air block needs an off-hand item with catalogIdx
											// 0–127; off-hand weapons are stored elsewhere in this
											// class as catalog index plus 128, so they are
											// excluded.
											if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.CanBlock())
											{
												c.anim.SetAnimation("flyblockin");
											}
										}
									}
								}

								if (c.keys.keyToggleWeapon)
								{
									if (checkingInventory == false)
									{
										c.draw.weaponGore = 0;
										// Swaps between the two loadouts, clears weapon gore and
										// restarts the flying animation.
										c.equipment.loadoutIdx = 1 - c.equipment.loadoutIdx;
										c.anim.SetAnimation("fly", true, true);

										Player p = c.GetPlayer();

										if (p != null)
										{
											p.switchFrame = 1;
										}
									}
								}

								if (c.keys.keyRoll)
								{
									if (checkingInventory == false)
									{
										Player p = c.GetPlayer();

										if (p != null)
										{
											// An air dart needs rune 1 and a remaining glide. It
											// burns 30 stamina with no regeneration hold and uses
											// one glide.
											if (p.runes[1])
											{
												if (canAirGlide > 0)
												{
													Sound.Play3DSound("dart", c.loc);
													Vector2 pLoc = c.loc + new Vector2(0, c.buffs.GetUpsideDown() ? 110 : 0);

													// The boost direction (100, −30) is mirrored when
													// facing left and flipped vertically when upside
													// down.
													Vector2 boostVec = new Vector2(100, -30) * new Vector2(c.face == 1 ? 1 : -1, (c.buffs.GetUpsideDown() ? -1 : 1));

													for (int idxP = 0; idxP < 8; idxP++)
													{
														ParticleManager.AddAdditiveParticle(125, pLoc + Rand.GetRandomVec2(-40, 40, -80, -20) + boostVec * Rand.GetRandomFloat(0f, 1f), boostVec * Rand.GetRandomFloat(0f, 10f), Rand.GetRandomFloat(0.5f, 2f), 0, canAirGlide, c.ID);
													}

													BurnStamina(30, 0);

													c.anim.SetAnimation("dart");
													// The trail variant is 1 while more than one glide
													// remains and 11 for the last one, read before the
													// decrement.
													ParticleManager.AddBackAdditiveParticle(124, pLoc, Vector2.Zero, 0, 0, canAirGlide > 1 ? 1 : 11, c.ID);
													canAirGlide--;
												}
											}
										}
									}
								}
								if (c.keys.keyAttack)
								{
									if (checkingInventory == false)
									{
										float spellCost = 0;
										bool abilityToAttack = true;

										if (c.equipment.active)
										{
											lastAttackIdx = 0;
											spellCost = c.equipment.GetSpellCost(c, lastAttackIdx);
											abilityToAttack = c.equipment.CanAttack(lastAttackIdx);
										}

										if (spellCost <= 0 || c.stats.GetCanCast())
										{
											if (abilityToAttack)
											{
												c.anim.SetAnimation("fatk");
												TryStaminaSlowed();

												// If the resulting animation is "fbatk", the strong
												// key is cleared so the strong-attack check below
												// does not replace it.
												if (c.anim.animName == "fbatk")
												{
													c.keys.keyStrong = false;
												}
											}
										}
									}
								}

								if (c.equipment.Crossbow())
								{
									// pendingKey 3 is a buffered off-hand press and is consumed
									// either way. The off-hand item's loot type picks the shot: 14
									// flintlock, 16 wand with a mouth animation, anything else
									// crossbow.
									if (c.keys.keyOff || c.keys.pendingKey == 3)
									{
										c.keys.pendingKey = 0;
										if (c.equipment.CanOffhandAttack())
										{
											if ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length)
											{
												switch (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type)
												{
													case 14: //flintlock
														{
															c.update.lastAttackIdx = 1;
															c.anim.SetAnimation("fflintlock");
														} break;
													case 16: //wand
														{
															c.update.lastAttackIdx = 1;
															c.anim.SetAnimation("fwand");

															c.anim.mouthFrame = 0.5f;
															c.anim.mouthMode = Rand.GetRandomInt(5, 10);
															c.anim.mouthAngle = 0;
														} break;
													default:
													case 15: //crossbow
														{
															c.update.lastAttackIdx = 1;
															c.anim.SetAnimation("fcrossbow");
														} break;
												}
											}
										}
										else
										{
											// With no off-hand attack available, an off-hand above
											// 128 may be a torch to drop; otherwise a monster uses
											// its ranged attack.
											if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128)
											{
												switch (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type)
												{
													case 15: //torch
														{
															Player p = c.GetPlayer();

															if (p != null)
															{
																c.update.CheckDropTorch(p);
															}
														}
														break;
												}
											}
											else
											{
												if (c.monsterIdx > -1)
												{
													c.anim.SetAnimation("rangeatk");
												}
											}
										}
									}
								}
								
								// The item key uses the selected item for players only.
								if (c.keys.keyItem && c.playerIdx > -1)
								{
									StartUseItem();
								}


								if (c.keys.keyStrong)
								{
									float spellCost = 0;
									bool abilityToAttack = true;
									if (c.equipment.active)
									{
										lastAttackIdx = 0;
										spellCost = c.equipment.GetSpellCost(c, lastAttackIdx);
										abilityToAttack = c.equipment.CanAttack(lastAttackIdx);
									}

									if (spellCost <= 0 || c.stats.GetCanCast())
									{
										if (abilityToAttack)
										{
											c.anim.SetAnimation("fstrong");
											TryStaminaSlowed();
										}
									}

									// Primary weapon type 18 picks "fstrong" if the second attack
									// is allowed, resetting lastAttackIdx to 0, otherwise "fatk".
									// Types 8 and 10 re-run the strong check for attack index 1.
									switch (loot)
									{
										case 9://axe
											{
											} break;
										case 18://halberd
											{
												bool abilityToAttack2 = true;

												lastAttackIdx = 1;
												abilityToAttack2 = c.equipment.CanAttack(lastAttackIdx);
												if (abilityToAttack2)
												{
													c.anim.SetAnimation("fstrong");
													lastAttackIdx = 0;
												}
												else
												{
													c.anim.SetAnimation("fatk");
												}
											} break;
										case 8://spear
										case 10://bow
											{
												float spellCost2 = 0;
												bool abilityToAttack2 = true;
												if (c.equipment.active)
												{
													lastAttackIdx = 1;
													spellCost2 = c.equipment.GetSpellCost(c, lastAttackIdx);
													abilityToAttack2 = c.equipment.CanAttack(lastAttackIdx);
												}

												if (spellCost2 <= 0 || c.stats.GetCanCast())
												{
													if (abilityToAttack2)
													{
														c.anim.SetAnimation("fstrong");
														TryStaminaSlowed();
													}
												}
											} break;
									}
								}
							}
						} break;

					case "inactive":
						{
							// An inactive boss wakes up when it is listed among the bosses of the
							// canned arena that the main character is in.
							if(c.boss)
							{
								Character pChar = ProjectTower.gamestate.GameStateManager.GetMainCharacter();

								if (pChar != null)
								{
									int arenaIdx = MapMgr.map.triggerMgr.GetCannedArenaIdx(pChar);

									if (arenaIdx > -1)
									{
										int cnt = MapMgr.map.triggerMgr.GetArenaBossCount(arenaIdx);

										for (int idx = 0; idx < cnt; idx++)
										{
											int charIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, idx);

											if (charIdx == c.ID)
											{
												c.anim.SetAnimation("activate");
											}
										}
									}
								}
							}
						} break;

					case "hit":
					case "bblockabs":
						{
							canRecoverStamina = true;
						} break;

					case "jhit":
						{
							// A juggled character moves on to "jmid" once it is falling or rising
							// slower than 100 px/s.
							if (c.traj.Y > -100)
							{
								c.anim.SetAnimation("jmid");
							}

							canRecoverStamina = true;
						} break;
					case "jmid":
					case "jfall":
					case "hitland":
					case "jstagger":
						{
							canRecoverStamina = true;
						} break;

					case "die":
						{
						} break;

					case "ladder":
						{
							// Holds the character still and treated as airborne while on the
							// ladder.
							c.traj = Vector2.Zero;
							c.state = 1;
							canRecoverStamina = true;

							if (checkingInventory == false)
							{
								if (c.keys.keyJump)
								{
									// Jumping off moves 50 px away from the ladder side and blocks
									// ladders for 0.5 s.
									c.loc.X += (c.face - 0.5f) * -100;
									c.anim.SetAnimation("fly");
									noladderFrame = 0.5f;
									break;
								}

								// Climbing up probes 100 px above; if that is not ladder tile 10
								// or 11, the climb ends with "ladderupoff" and a 96 px lift.
								if (c.keys.keyUp)
								{
									c.anim.SetAnimation("ladderup");

									int col2 = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, -100));
									switch (col2)
									{
										case 10:
										case 11: { } break;
										default:
											{
												c.anim.SetAnimation("ladderupoff");
												c.loc.Y -= 32 * 3;
											} break;
									}
								}
								// Roll over a ladder tile below starts a 64 px slide down; down
								// continues the climb, or steps off onto the ground when no ladder
								// tile is below.
								if (c.keys.keyRoll)
								{
									int col2 = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 4));
									switch (col2)
									{
										case 10:
										case 11: 
										{
											c.anim.SetAnimation("slidedstart");
											c.loc.Y += 64;
										} 
										break;
									}
								}
								if (c.keys.keyDown)
								{
									int col2 = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 4));
									switch (col2)
									{
										case 10:
										case 11:
											{
												c.anim.SetAnimation("ladderdown");
												c.loc.Y += 64;
											} break;
										default:
											{
												c.anim.SetAnimation("ladderoff");
												c.state = 0;
											} break;
									}
								}
							}
						} break;
						// A landing accepts actions as soon as the inventory is closed.
						case "land":
						{
							canRecoverStamina = true;

							if (checkingInventory == false)
							{
								CheckAttack(loot);
							}
						} break;
					case "ladderup":
					case "ladderdown":
					case "ladderupoff":
					case "ladderupon":
					case "ladderon":
					case "slidedstart":
					case "slided":
						{
							// Ladder transitions also hold the character still and airborne.
							c.traj = Vector2.Zero;
							c.state = 1;

							if (c.anim.animName == "ladderup" || c.anim.animName == "ladderdown" || c.anim.animName == "slidedstart" || c.anim.animName == "slided")
							{
								if (c.keys.keyJump)
								{
									noladderFrame = 0.25f;
									c.loc.X += (c.face - 0.5f) * -100;

									// Jumping off mid-step lifts the character by the part of the
									// 64 px step already climbed. Example: "ladderup" at key 2
									// gives 0.5, i.e. 32 px; "ladderdown" inverts the fraction.
									float percent = c.anim.key / 4;

									if (c.anim.animName == "ladderdown")
									{
										percent = 1 - percent;
									}

									c.loc.Y = c.loc.Y - (32 * 2) * percent;

									c.anim.SetAnimation("fly");
									c.state = 1;
								}
								// Roll during a climb switches to the slide unless already
								// sliding.
								if (c.keys.keyRoll)
								{
									if (c.anim.animName != "slidedstart" && c.anim.animName != "slided")
									{
										c.anim.SetAnimation("slidedstart");
									}
								}
							}
						} break;
				}
			}


			// Giants are left out of the pushing between characters.
			if (mDef.giant == false)
			{
				CheckCharCols();
			}

			if (canRecoverStamina == false)
			{
				if (c.staminaHold < 0.1f)
				{
					c.staminaHold = 0.1f;
				}
			}

			// dyingFrame starts at 1 in UpdateDeath and grows by frameTime. oDFrame keeps the
			// value before the increment, so each threshold event fires only on the frame it is
			// crossed. 1.5 is reached 0.5 s after death and 5 after 4 s.
			if (c.dyingFrame > 0)
			{
				float oDFrame = c.dyingFrame;

				c.dyingFrame += frameTime;

				if(c.dyingFrame > 2)
				{
					c.ethereal = true;
				}

				// At 1.6 a boss shakes the screen and makes a real salt bomb.
				if (c.dyingFrame > 1.6f && oDFrame <= 1.6f)
				{
					if (c.boss)
					{
						QuakeManager.SetQuake(1, c.loc);
						c.rects.MakeRealSaltBomb();
					}
				}

				if (c.dyingFrame > 1.5f && oDFrame <= 1.5f)
				{
					// An AI 33 or 34 death also zeroes the HP of every other existing AI 32, 33 or
					// 34 character.
					switch (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].ai)
					{
						case 33://blottor
						case 34://ghost
							{
								for (int idx = 0; idx < CharMgr.maxChars; idx++)
								{
									if (idx != c.ID)
									{
										if (CharMgr.character[idx].exists)
										{
											switch (MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx].ai)
											{
												case 32: //oxidizer
												case 33: //blottor
												case 34: //ghost
													{
														if (CharMgr.character[idx].hp > 0)
														{
															CharMgr.character[idx].hp = 0;
														}
													} continue;
											}
											continue;
										}
									}
								}
							} break;
					}

					// A boss dying on layers 6 or 7 starts words mode 1, unless a words frame is
					// already running.
					if (c.boss)
					{
						if (ProjectTower.gamestate.GameStateManager.wordsFrame <= 0)
						{
							int charLoc = CharCols.GetLayer(c.loc);
							switch (charLoc)
							{
								case 6:
								case 7:
									{
										ProjectTower.gamestate.GameStateManager.SetWordsMode(1);
										ProjectTower.gamestate.GameStateManager.vanquishedFrame = 0;
									}
									break;
							}
						}
					}

					// Gibbed characters drop nothing.
					switch (c.anim.animName)
					{
						case "gibbed":
						case "gibcap":
							{
							}
							break;
						default:
							{
								TryDrop(c.lastHitBy);
							}
							break;
					}
				}

				Player p = c.GetPlayer();
				
				if (p != null)
				{
					// Players hand off to the dying sequence at the 2 s mark.
					if (c.dyingFrame > 2 && oDFrame <= 2)
					{
						ProjectTower.gameservices.charSequence.CharSequenceMgr.SetDying(c);
					}

					// createSaltStatueFrame is rolled between 1.1 and 1.75 at death, and this
					// fires once dyingFrame reaches it. Layers 6 and 7 start words mode without
					// any loss.
					if (p.createSaltStatueFrame > 0 && c.dyingFrame >= p.createSaltStatueFrame)
					{
						int charLoc = CharCols.GetLayer(c.loc + new Vector2(0, -10));

						switch (charLoc)
						{
							case 6:
							case 7:
								{
									p.createSaltStatueFrame = -1;
									ProjectTower.gamestate.GameStateManager.SetWordsMode(1);
								}
								break;
							default:
								{
									p.deaths++;

									// 10% of gold is lost, rounded down by the cast; 55 gold loses
									// 5.
									p.gold -= (int)(p.gold * 0.1f);

									// Salt goes to the killer only if it has positive origVec
									// coordinates, an AI other than 30 and HP above 0; in every
									// other case it goes to lastSafeGroundedLoc.
									if (c.lastHitBy == -1)
									{
										SetSaltTaker(p, lastSafeGroundedLoc);
									}
									else
									{
										Character lhbChar = CharMgr.character[c.lastHitBy];

										if (lhbChar.origVec.X > 0 && lhbChar.origVec.Y > 0 && MonsterEdit.monsters.MonsterCatalog.catalog[lhbChar.monsterIdx].ai != 30)
										{
											if (CharMgr.character[c.lastHitBy].hp > 0)
											{
												SetSaltTaker(p, c.lastHitBy);
											}
											else
											{
												SetSaltTaker(p, lastSafeGroundedLoc);
											}
										}
										else
										{
											SetSaltTaker(p, lastSafeGroundedLoc);
										}
									}

									// With no active challenge in category 0, a death off layers 6
									// and 7 sets a player flag.
									if (p.challenge.category[0].activeChallenge == 0)
									{
										switch (charLoc)
										{
											case 6:
											case 7:
												{
												}
												break;
											default:
												{
													p.SetFlag("_#_DED4EVAR_#_");
												}
												break;
										}
									}
								}
								break;
						}
					}
				}

				// Four seconds after death the character is resolved.
				if (c.dyingFrame > 5)
				{
					MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

					if (p != null)
					{
						if (GameStateManager.coopPlayerIdx <= -1)
						{
							// In single-player the main character waits until uberDeadFrame
							// reaches 5, which is then reset, before respawning; other player
							// characters respawn at once. In co-op this block respawns no one.
							if (GameStateManager.GetMainCharacter().ID == c.ID)
							{
								if (GameStateManager.uberDeadFrame >= 5)
								{
									GameStateManager.uberDeadFrame = 0;

									c.update.CheckDropTorch(p);
									Respawn(p);
									MapEdit.ScrollManager.scroll = c.loc;
									MapMgr.SanctuaryRefresh();
								}
							}
							else
							{
								Respawn(p);
							}
						}
					}
					else
					{
						// Non-players on layers 6 and 7 are removed only once they are off screen;
						// elsewhere they are removed at once.
						int charLoc = CharCols.GetLayer(c.loc);
						switch (charLoc)
						{
							case 6:
							case 7:
								{
									Vector2 vOut = MapEdit.ScrollManager.GetScreenLoc(c.loc, 0); //out of bounds check

									if (vOut.X < 0 || vOut.Y < 0 || vOut.X > MapEdit.ScrollManager.screenSize.X || vOut.Y > MapEdit.ScrollManager.screenSize.Y)
									{
										KillMe();
									}
								}
								break;
							default:
								{
									KillMe();
								}
								break;
						}
					}

					// Respawn leaves the character in "prayout" unless it returned to shore, so a
					// normal respawn hands off to DraggingRevive on the same frame.
					if (c.anim.animName == "prayout")
					{
						if (p != null)
						{
							DraggingRevive(p);
						}
					}
				}
			}
		}
		/// <summary>
		/// Spawns a sanctuary character that holds the respawned player in "rescued" and places the
		/// pair. respawnFrame is set to 7.
		/// </summary>
		public void DraggingRevive(Player p)
		{
			p.respawnFrame = 7;

			int sCreed = -1;
			int pSanctIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

			if (pSanctIdx > -1)
			{
				sCreed = MapMgr.sanctuaryMgr.sanctuaries[pSanctIdx].creed;
			}

			// Outside any sanctuary the creed is the highest-indexed one in which the player has a
			// positive level, or 3 when there is none.
			if (sCreed == -1)
			{
				sCreed = 3;
				for (int idxCC = 0; idxCC < p.creedLevel.Length; idxCC++)
				{
					if (p.creedLevel[idxCC] > 0)
					{
						sCreed = idxCC;
					}
				}
			}

			string monster = Sanctuary.GetSanctuaryCharMonsterIdx(1, sCreed);

			// If the player started this frame in a sanctuary of creed above 0 where their
			// standing is negative, and is no longer in one, the rescuer is "priest_dark".
			if (pSanct > -1 && pSanctIdx < 0 && MapMgr.sanctuaryMgr.sanctuaries[pSanct].creed > 0 && p.creedStanding[MapMgr.sanctuaryMgr.sanctuaries[pSanct].creed] < 0)
			{
				monster = "priest_dark";
			}

			int idx = CharMgr.AddCharacter(monster, c.loc, c.face, -1, 0);

			if (idx > -1)
			{
				Character cT = CharMgr.character[idx];
				
				// Both sides of the grab link are set, so the rescuer's grab check in Update holds
				// and it skips its own movement.
				c.grabbedBy = cT.ID;
				cT.grabbing = c.ID;

				c.anim.SetAnimation("rescued");

				c.traj.X = cT.traj.X = 0;

				// Outside a sanctuary the player faces the nearest sanctuary, measured by squared
				// distance.
				if (pSanctIdx == -1)
				{
					float dist = 0;
					int closeSanctIdx = -1;
					for (int idxS = 0; idxS < MapMgr.sanctuaryMgr.sanctuaries.Length; idxS++)
					{
						if (MapMgr.sanctuaryMgr.sanctuaries[idxS] != null)
						{
							float tmpDist = (MapMgr.sanctuaryMgr.sanctuaries[idxS].loc - c.loc).LengthSquared();

							if (closeSanctIdx == -1 || tmpDist < dist)
							{
								closeSanctIdx = idxS;
								dist = tmpDist;
							}
						}
					}
					if (closeSanctIdx > -1)
					{
						if (MapMgr.sanctuaryMgr.sanctuaries[closeSanctIdx].loc.X > c.loc.X)
						{
							c.face = 1;
						}
						else
						{
							c.face = 0;
						}
					}
				}
				else
				{
					// Inside one, the player is placed 160 px to either side of the sanctuary. A
					// coin toss picks the side; in co-op the main player always takes the right.
					float xMov = 160;

					bool sPlayerThing = Rand.CoinToss(0.5f);
									
					if (GameStateManager.coopPlayerIdx > -1)
					{
						sPlayerThing = p.ID == GameStateManager.mainPlayerIdx;
					}

					if (sPlayerThing)
					{
						c.face = 1;
						c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[pSanctIdx].loc.X + xMov;
					}
					else
					{
						c.face = 0; 
						c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[pSanctIdx].loc.X - xMov;
					}
				}
			}
		}

		/// <summary>
		/// Picks the nearest living character of another team with AI type 1 or 8 and positive
		/// origVec coordinates, by horizontal plus vertical distance from lastGroundedLoc. Its salt
		/// goes to that character; with none, the statue timer is cancelled.
		/// </summary>
		private void FindRandomSaltTaker(Player p)
		{
			int closeIdx = -1;
			float dist = 0;

			for (int idx = 0; idx < CharMgr.maxChars; idx++)
			{
				Character sChar = CharMgr.character[idx];

				if (sChar.exists)
				{
					if (sChar.origVec.X > 0 && sChar.origVec.Y > 0 && sChar.hp > 0 && idx != c.ID && ProjectTower.particles.particles.hit.HitManager.GetSameTeam(sChar, c) == false)
					{
						MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx];

						switch (mDef.type)
						{
							case 1://npc:
							case 8://npc chest:
								{
									Vector2 d = sChar.loc - c.update.lastGroundedLoc;
									if (d.X < 0)
									{
										d.X = -d.X;
									}
									if (d.Y < 0)
									{
										d.Y = -d.Y;
									}
									float sDist = (d.X + d.Y);

									if (closeIdx == -1 || sDist < dist)
									{
										closeIdx = idx;
										dist = sDist;
									}
								} break;
						}
					}
				}
			}

			if (closeIdx > -1)
			{
				SetSaltTaker(p, closeIdx);
			}
			else
			{
				p.createSaltStatueFrame = -1;
			}
		}

		/// <summary>
		/// Moves all carried salt into saltTiedUp, replacing its old value, and records the taker's
		/// origVec as owner; the statue is removed and the timer cancelled.
		/// </summary>
		private void SetSaltTaker(Player p, int idx)
		{
			p.saltOwnerVec = CharMgr.character[idx].origVec;
			p.saltTiedUp = p.salt;
			p.salt = 0;
			p.createSaltStatueFrame = -1;
			p.statue.exists = false;
		}
		/// <summary>
		/// Same hand-off, but the salt is tied to a map position instead of a character.
		/// </summary>
		private void SetSaltTaker(Player p, Vector2 v)
		{
			p.saltOwnerVec = v;
			p.saltTiedUp = p.salt;
			p.salt = 0;
			p.createSaltStatueFrame = -1;
			p.statue.exists = false;
		}

		/// <summary>
		/// Players attacking with no stamina get slow attacks; this class never clears the flag.
		/// </summary>
		private void TryStaminaSlowed()
		{
			if (c.playerIdx > -1)
			{
				if (c.stamina <= 0)
				{
					c.anim.slowAttack = true;
				}
			}
		}

		/// <summary>
		/// Non-players scatter salt particles worth up to the monster's salt value.
		/// </summary>
		private void DropGold()
		{
			if (c.playerIdx < 0)
			{
				// Multiplier: ring 9 on the killer sets 1.1, the killer's golden buff doubles it,
				// and a player killer with the main player's sanctuary bonus 2 adds another ×1.1.
				float gold = 1;
				Character lhbChar;

				if (c.lastHitBy > -1)
				{
					lhbChar = CharMgr.character[c.lastHitBy];

					if (lhbChar.stats.GetRingFlag(9))
					{
						gold = 1.1f;
					}

					if (lhbChar.buffs.GetGoldenBuff())
					{
						gold *= 2;
					}

					if (lhbChar.playerIdx > -1)
					{
						if (PlayerMgr.GetMainPlayer().sanctuaryBonus[2])
						{
							gold *= 1.1f;
						}
					}
				}

				MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];


				// Non-bosses roll a random amount between 0 and the scaled value; bosses always
				// give the full amount.
				float val = mDef.salt * gold;

				if(c.boss == false)
				{
					val = Rand.GetRandomFloat(0, val);
				}

				int go = (int)val;
				// The total is split into r particles, each worth go/r + 1; bosses use 10.
				// Example: boss salt 40 gives 10 particles of 5. When r is 0 the loop never runs,
				// so the division is never reached.
				int r = Rand.GetRandomInt(0, 4);

				if (c.boss)
				{
					r = 10;
				}

				for (int idx = 0; idx < r; idx++)
				{
					ParticleManager.AddAdditiveParticle(112, c.loc + Rand.GetRandomVec2(-40, 40, -50, -40), Vector2.Zero, c.boss ? Rand.GetRandomFloat(0, 5) : Rand.GetRandomFloat(0, 1), 0, (go / r) + 1, -1);
				}
			}
		}

		/// <summary>
		/// Turns grounded key flags into actions in a fixed order: torch, attack or parry, strong,
		/// special, item, off-hand, stance toggle, weapon toggle, use, sanctuary claim, roll, jump.
		/// Later SetAnimation calls override earlier ones from the same call. wType is the primary
		/// weapon type from Update.
		/// </summary>
		public void CheckAttack(int wType)
		{
			// An equipped torch (off-hand loot type 15) with no torch consumable left in the
			// inventory forces keyDpadDown, so the torch is taken off below.
			if (c.equipment.active)
			{
				if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128)
				{
					if ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length)
					{
						if (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15)
						{
							if (!HasTorch())
							{
								c.keys.keyDpadDown = true;
							}
						}
					}
				}
			}

			// Dpad-down first tries to unequip a torch. Failing that, while a torch consumable is
			// held, it equips the inventory item named "torch" in the off-hand.
			if (c.keys.keyDpadDown)
			{
				if (c.equipment.active == true)
				{
					Player p = c.GetPlayer();

					if (p != null)
					{
						if (CheckDropTorch(p))
						{
							c.anim.SetAnimation("land");
						}
						else if (HasTorch())
						{
							// eqOk marks loadouts whose primary weapon is type 8 or 10. With
							// exactly one such loadout, the torch goes on the other one; with both
							// or neither, the current loadout is kept.
							bool eqOk1 = false;
							bool eqOk2 = false;

							for (int idx = 0; idx < 2; idx++)
							{
								if (c.equipment.loadout[idx, 0].catalogIdx > -1 && c.equipment.loadout[idx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
								{
									LootDef lDef2 = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[idx, 0].catalogIdx];

									switch (lDef2.type)
									{
										case 8: //spear
										case 10: //bow
											{
											} break;
										default:
											continue;
									}

									if (idx == 0)
									{
										eqOk1 = true;
									}

									if (idx == 1)
									{
										eqOk2 = true;
									}
								}
							}

							if (eqOk1 == false || eqOk2 == false)
							{
								int oTmp = c.equipment.loadoutIdx;

								if (eqOk2 == true && eqOk1 == false)
								{
									c.equipment.loadoutIdx = 0;
								}
								if (eqOk1 == true && eqOk2 == false)
								{
									c.equipment.loadoutIdx = 1;
								}

								if (oTmp != c.equipment.loadoutIdx)
								{
									p.switchFrame = 1;
								}

								for (int idx = 0; idx < p.playerInv.inventory.Length; idx++)
								{
									if (p.playerInv.inventory[idx] != null)
									{
										if (p.playerInv.inventory[idx].name == "torch")
										{
											// The displaced off-hand invIdx is kept in
											// offhandTorchCatalogIdx so CheckDropTorch can restore
											// it.
											if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1)
											{
												offhandTorchCatalogIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx;
											}
											else
											{
												offhandTorchCatalogIdx = -1;
											}

											// The torch is stored as catalog index plus 128 and
											// forces one-handed; charTorch is told to
											// reinitialise.
											c.equipment.loadout[c.equipment.loadoutIdx, 1].SetFromInventory(idx, c);
											c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx += 128;
											c.equipment.twoHanded[c.equipment.loadoutIdx] = false;
											c.anim.SetAnimation("torch");

											if (c.draw.charTorch != null)
											{
												c.draw.charTorch.inited = false;
											}
											break;
										}
									}
								}
							}
						}
					}
				}
			}

			// Attack while in any block stance parries instead.
			if (c.keys.keyAttack)
			{
				if (c.anim.animName == "block" || c.anim.animName == "blockadv" || c.anim.animName == "blockret" || c.anim.animName == "blockin" || c.anim.animName == "hblock" || c.anim.animName == "hblockadv" || c.anim.animName == "hblockret" || c.anim.animName == "hblockin" || c.anim.animName == "dblock" || c.anim.animName == "dblockadv" || c.anim.animName == "dblockret" || c.anim.animName == "dblockin" || c.anim.animName == "nblock" || c.anim.animName == "nblockadv" || c.anim.animName == "nblockret" || c.anim.animName == "nblockin" || c.anim.animName == "rblock" || c.anim.animName == "rblockadv" || c.anim.animName == "rblockret" || c.anim.animName == "rblockin")
				{
					//parry
					c.Parry();
				}
				else
				{
					// A spell cost only matters when positive, in which case casting must be
					// allowed.
					float spellCost = 0;
					bool abilityToAttack = true;
					if (c.equipment.active)
					{
						lastAttackIdx = 0;
						spellCost = c.equipment.GetSpellCost(c, 0);
						abilityToAttack = c.equipment.CanAttack(lastAttackIdx);
					}

					if (spellCost <= 0 || c.stats.GetCanCast())
					{
						if (abilityToAttack)
						{
							c.anim.SetAnimation("attack", true);
							TryStaminaSlowed();
						}
					}

					// A refused attack plays a fail animation chosen by weapon type, even when the
					// cost check already stopped it.
					if (abilityToAttack == false)
					{
						SetFailAnimation();
					}
				}
			}
			if (c.keys.keyStrong)
			{
				float spellCost = 0;
				bool abilityToAttack = true;
				if (c.equipment.active)
				{
					lastAttackIdx = 0;
					spellCost = c.equipment.GetSpellCost(c, lastAttackIdx);
					abilityToAttack = c.equipment.CanAttack(lastAttackIdx);
				}

				if (spellCost <= 0 || c.stats.GetCanCast())
				{
					if (abilityToAttack)
					{
						c.anim.SetAnimation("strong", true);
						TryStaminaSlowed();
					}
				}

				if (abilityToAttack == false)
				{
					SetFailAnimation();
				}

				// For primary types 8 and 10 the strong check repeats for attack index 1 and needs
				// a primary weapon; type 18 uses "strong" if index 1 may attack, otherwise a
				// normal attack.
				if (c.equipment.active)
				{
					switch (wType)
					{
						case 8://spear
						case 10://bow
							{
								float spellCost2 = 0;
								bool abilityToAttack2 = true;
								lastAttackIdx = 1;
								spellCost2 = c.equipment.GetSpellCost(c, lastAttackIdx);
								abilityToAttack2 = c.equipment.CanAttack(lastAttackIdx);

								if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx == -1)
								{
									abilityToAttack2 = false;
								}

								if (spellCost2 <= 0 || c.stats.GetCanCast())
								{
									if (abilityToAttack2)
									{
										c.anim.SetAnimation("strong", true);
										TryStaminaSlowed();
									}
								}

								if (abilityToAttack2 == false)
								{
									SetFailAnimation();
								}
							} break;
						case 18://halberd
							{
								bool abilityToAttack2 = true;

								lastAttackIdx = 1;
								abilityToAttack2 = c.equipment.CanAttack(lastAttackIdx);
								if (abilityToAttack2)
								{
									c.anim.SetAnimation("strong", true);
									lastAttackIdx = 0;
								}
								else
								{
									c.anim.SetAnimation("attack", true);
								}
							} break;
						case 9://axe
							{
							} break;
					}
				}
			}

			// Players need positive stamina for a special; non-players always may, with negative
			// stamina raised to 0. Direction keys set facing first.
			if (c.keys.keySpecial)
			{
				if (c.stamina > 0 || c.playerIdx < 0)
				{
					if (c.playerIdx < 0)
					{
						if (c.stamina < 0)
						{
							c.stamina = 0;
						}
					}
					if (c.keys.keyLeftRun)
					{
						c.face = 0;
					}
					if (c.keys.keyRightRun)
					{
						c.face = 1;
					}

					c.anim.SetAnimation("special", true);
				}
			}
			if (c.keys.keyItem)
			{
				if (c.playerIdx > -1)
				{
					StartUseItem();
				}
			}
			// Same off-hand choice as in the air, but picking the ground or air animation from
			// state.
			if (c.equipment.Crossbow())
			{
				if (c.keys.keyOff || c.keys.pendingKey == 3)
				{
					c.keys.pendingKey = 0;
					if (c.equipment.CanOffhandAttack())
					{
						if ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length)
						{
							switch (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type)
							{
								case 16: //wand
									{
										c.update.lastAttackIdx = 1;
										if (c.state == 1)
										{
											c.anim.SetAnimation("fwand");
										}
										else
										{
											c.anim.SetAnimation("wand");
										}

										c.anim.mouthFrame = 0.5f;
										c.anim.mouthMode = Rand.GetRandomInt(5, 10);
										c.anim.mouthAngle = 0;
									} break;
								case 14: //flintlock
									{
										c.update.lastAttackIdx = 1;
										if (c.state == 1)
										{
											c.anim.SetAnimation("fflintlock");
										}
										else
										{
											c.anim.SetAnimation("flintlock");
										}
									} break;
								default:
								case 15://crossbow
									{
										c.update.lastAttackIdx = 1;
										if (c.state == 1)
										{
											c.anim.SetAnimation("fcrossbow");
										}
										else
										{
											c.anim.SetAnimation("crossbow");
										}
									} break;
							}
						}
					}
					else
					{
						if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128)
						{
							switch (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type)
							{
								case 15: //torch
									{
										Player p = c.GetPlayer();

										if (p != null)
										{
											if (c.update.CheckDropTorch(p))
											{
												c.anim.SetAnimation("land");
											}
										}
									}
									break;
							}
						}
					}
				}
			}
			// Non-players fire their ranged attack on the off-hand key.
			if (c.keys.keyOff)
			{
				if (c.playerIdx == -1)
				{
					c.anim.SetAnimation("rangeatk");
				}
			}

			// With equipment, special flips the two-handed stance and ends in "land", replacing
			// the "special" animation above, except for weapon types 8 and 10.
			if (c.equipment.active)
			{
				if (c.keys.keySpecial)
				{
					switch (wType)
					{
						case 8://spear
						case 10://bow
							{
							} break;
						case 9://axe
						default:
							{
								c.stats.PlayMove();
								c.equipment.twoHanded[c.equipment.loadoutIdx] = !c.equipment.twoHanded[c.equipment.loadoutIdx];
								c.anim.SetAnimation("land");
							} break;
					}
				}
			}

			// The weapon toggle takes off any torch before switching loadouts.
			if (c.keys.keyToggleWeapon)
			{
				Player p = c.GetPlayer();

				if (p != null)
				{
					CheckDropTorch(p);

					c.equipment.loadoutIdx = 1 - c.equipment.loadoutIdx;

					c.anim.SetAnimation("land");

					c.draw.weaponGore = 0;
					p.switchFrame = 1;
				}
			}
			// A prompt of kind 3 aimed at a visible, ungrabbed character with npcIdx 13 triggers
			// the use key automatically while no dialog is open.
			if (c.playerIdx > -1)
			{
				Player p = c.GetPlayer();

				if (p != null)
				{
					if (p.prompts.promptPoint.X == 3)
					{
						if (p.prompts.promptPoint.Y > -1)
						{
							if (p.dialog.active == false)
							{
								Character cNpc = CharMgr.character[p.prompts.promptPoint.Y];

								if (cNpc.ethereal == false)
								{
									if (cNpc.grabbedBy <= -1)
									{
										if (cNpc.npcIdx == 13)
										{
											c.keys.keyUse = true;
										}
									}
								}
							}
						}
					}
				}
			}

			if (c.keys.keyUse)
			{
				CharCols.CheckInteraction(c);
			}

			// The item key also tries a sanctuary claim after StartUseItem has run.
			if (c.keys.keyItem)
			{
				CheckSanctuaryClaim();
			}

			// pendingKey 1 is a buffered roll press and is consumed. Weight class 4 with equipment
			// cannot roll, and stamina must be positive.
			if (c.keys.keyRoll || c.keys.pendingKey == 1)
			{
				c.keys.pendingKey = 0;

				bool canRoll = true;

				if (c.equipment.active && c.stats.GetWeightClass((InvLoot)null) == 4)
				{
					canRoll = false;
				}

				if (canRoll && c.stamina > 0)
				{
					// "roll" is used when the animation set has it, otherwise "dodge".
					if (c.anim.CheckAnim("roll") > -1)
					{
						c.anim.SetAnimation("roll");
					}
					else
					{
						c.anim.SetAnimation("dodge");
					}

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
			// pendingKey 2 is a buffered jump press.
			if (c.keys.keyJump || c.keys.pendingKey == 2)
			{
				c.keys.pendingKey = 0;
				DoJump();
			}
		}

		/// <summary>
		/// Starts the "icon" animation beside the sanctuary when the claim prompt returns an index
		/// below 1000 for a non-shrine sanctuary and a creed item is equipped. Codes of 1000 and
		/// above are handled in StartUseItem.
		/// </summary>
		private void CheckSanctuaryClaim()
		{
			Player p = c.GetPlayer();

			if (p != null)
			{
				int sanctIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

				if (sanctIn > -1)
				{
					int sanctClaimOut = p.prompts.GetSanctuaryClaim(sanctIn);

					if (sanctClaimOut > -1 && sanctClaimOut < 1000)
					{
						if (MapMgr.sanctuaryMgr.sanctuaries[sanctClaimOut].shrine)
						{
							return;
						}

						int claimableIdx = p.playerInv.GetEquippedCreed();
						if (claimableIdx > -1)
						{
							// The drawn item comes from values[0] of the currently selected
							// consumable.
							int lootCatOut = (int)LootEdit.loot.LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx].values[0];
							c.equipment.useConsumable = c.equipment.selConsumable;
							c.anim.SetAnimation("icon");

							Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanctClaimOut];
							float xMov = 69;

							// The player stands 69 px on the side opposite their facing, so they
							// face the sanctuary, and stops moving.
							if (c.face == 1)
							{
								c.loc.X = s.loc.X - xMov;
							}
							else
							{
								c.loc.X = s.loc.X + xMov;
							}

							c.traj = Vector2.Zero;
							c.draw.consumableIdx = lootCatOut;
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks a fail animation from the primary weapon type: 10 none, 8 "bfail", 0, 1, 3, 4 and
		/// 20 "flub", 11 "wfail", anything else "fail". Without a primary weapon nothing changes.
		/// </summary>
		private void SetFailAnimation()
		{
			if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1)
			{
				LootDef lDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];

				switch (lDef.type)
				{
					case 10: //bow
						{
							return;
						}
					case 8: //spear
						{
							c.anim.SetAnimation("bfail");
						} break;
					case 0: //punch
					case 1: //sword
					case 3:
					case 4:
					case 20: //dagger
						{
							c.anim.SetAnimation("flub");
						} break;
					case 11:
						{
							c.anim.SetAnimation("wfail");
						} break;
					case 2: //club
					case 5: //hammer
					case 6: //flail
					case 7: //scythe
					case 9: //axe
					default:
						{
							c.anim.SetAnimation("fail");
						} break;
				}
			}
		}

		/// <summary>
		/// Returns true only if the off-hand holds a torch, meaning category-0 loot type 15 stored
		/// as catalog index plus 128; the torch is then taken off.
		/// </summary>
		public bool CheckDropTorch(Player p)
		{
			bool hasTorch = false;

			if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128)
			{
				if ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length)
				{
					if (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15)
					{
						hasTorch = true;
					}
				}
			}

			// With a displaced item on record, it is re-equipped from that inventory index, given
			// the +128 offset again if it is category 0, and the loadout becomes two-handed when
			// it is category 4.
			if (hasTorch)
			{
				if (offhandTorchCatalogIdx > -1)
				{
					c.equipment.loadout[c.equipment.loadoutIdx, 1].SetFromInventory(offhandTorchCatalogIdx, c);

					if (p.playerInv.inventory[offhandTorchCatalogIdx].category == 0)
					{
						c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx += 128;
					}

					offhandTorchCatalogIdx = -1;

					if (c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 4)
					{
						c.equipment.twoHanded[c.equipment.loadoutIdx] = true;
					}

					return true;
				}
				else
				{
					//drop torch
					c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx = -1;
					c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx = -1;
					// With nothing to restore the off-hand is emptied and the loadout becomes
					// two-handed.
					c.equipment.twoHanded[c.equipment.loadoutIdx] = true;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Weight class 4 with equipment cannot jump.
		/// </summary>
		private void DoJump()
		{
			if(c.equipment.active)
			{
				if (c.stats.GetWeightClass((InvLoot)null) == 4)
				{
					return;
				}
			}

			// No jump is possible from an active platform of type 4 or 5.
			if (c.platform > -1)
			{
				switch (MapMgr.entityMgr.platform[c.platform].type)
				{
					case 4:
					case 5:
						{
							if (MapMgr.entityMgr.platform[c.platform].active == true)
							{
								return;
							}
						} break;
				}
			}

			// Down plus jump over passable tiles drops through the floor: airborne with zero
			// velocity and dropFrame set to 0.25.
			if (JumpDrop())
			{
				switch (c.anim.animName)
				{
					case "block":
					case "blockadv":
					case "blockret":
						{
							c.anim.SetAnimation("blockfly");
						} break;
					default:
						{
							c.anim.SetAnimation("fly");
						} break;
				}
				c.state = 1;
				c.traj.Y = 0;
				c.traj.X = 0;
				dropFrame = 0.25f;
			}
			else
			{
				switch (c.anim.animName)
				{
					case "block":
					case "blockadv":
					case "blockret":
						{
							c.anim.SetAnimation("blockjump");
						} break;
					default:
						{
							c.anim.SetAnimation("jump");
						} break;
				}
			}
		}

		//Drop
		public void TryDrop(int lastHitBy)
		{
			// Gold always drops first, even for bosses.
			List<string> drops = null;

			DropGold();
			
			// Stuck arrows and bolts come back as count/2 + 1; 5 arrows give "arrow/3".
			if(c.arrowHitCount > 0 || c.boltHitCount > 0)
			{
				drops = new List<string>();
				if (c.arrowHitCount > 0)
				{
					int mn = (c.arrowHitCount / 2) + 1;
					drops.Add("arrow/"+mn.ToString());
				}
				if (c.boltHitCount > 0)
				{
					int mn = (c.boltHitCount / 2) + 1;
					drops.Add("bolt/" + mn.ToString());
				}
			}
			
			// With a killer, each of the six drop slots with a loot name rolls the killer's
			// GetDropSuccess against its rate. Player killers also log the drop, and counts above
			// 1 are written as "/count".
			if (lastHitBy > -1)
			{
				Character cLHB = lastHitBy > -1 ? CharMgr.character[lastHitBy] : null;
				MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

				for (int idx = 0; idx < 6; idx++)
				{
					if (mDef.monsterDrop[idx].dropLoot != "")
					{
						if (cLHB != null ? cLHB.stats.GetDropSuccess(mDef.monsterDrop[idx].dropRate) : false)
						{
							if (cLHB.playerIdx > -1)
							{
								cLHB.GetPlayer().playerBeasts.AddDrop(mDef, idx);
							}

							if (drops == null)
							{
								drops = new List<string>();
							}

							drops.Add(mDef.monsterDrop[idx].dropLoot + (mDef.monsterDrop[idx].dropCount > 1 ? "/" + mDef.monsterDrop[idx].dropCount.ToString() : ""));
						}
					}
				}
			}

			// The character's own drops are added last; bosses drop none of this loot. Everything
			// spawns 50 px above the character.
			if (drops == null)
			{
				if (c.drops != null)
				{
					if(c.boss)
					{
						return;
					}

					MapMgr.pickupMgr.Drop(c.drops, c.loc + new Vector2(0, -50), c.flag);
				}
			}
			else
			{
				if (c.drops != null)
				{
					foreach (string s in c.drops)
					{
						drops.Add(s);
					}
				}

				if (c.boss)
				{
					return;
				}
				
				MapMgr.pickupMgr.Drop(drops.ToArray(), c.loc + new Vector2(0, -50), c.flag);
			}
		}

		/// <summary>
		/// Steers a hovering character toward charAI.hoverTarg. AI and attack type tune speedFactor
		/// and maxSpeed, the animation picks a goal velocity, and traj eases toward it at
		/// speedFactor per second unless hoverSlide is set. The tilt hoverAngle then eases toward
		/// traj.X at 2000 per second.
		/// </summary>
		private void UpdateHoverCharacter(Vector2 pLoc, float frameTime)
		{
			Vector2 userGoal = c.charAI.hoverTarg;
			Vector2 goalVec = Vector2.Zero;
			float speedFactor = 5;
			float maxSpeed = 500;
			float accelSpeed = 200;

			switch(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].ai)
			{
				case 12://harpy:
				case 30://nova:
				case 31://wasp:
					{
						speedFactor = 10;
					} break;
				case 28://vexer:
					{
						// The vexer's target drifts ±120 px vertically and ±300 px horizontally on
						// cosines of map time plus ID, so individual vexers move out of step.
						userGoal.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1) * 120;
						userGoal.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 0.6f) * 300;

						maxSpeed = 120;
						speedFactor = 5;
					} break;
				case 26://eyeball
					{
						speedFactor = 15;
					} break;
				case 27://claw
				case 29://Doppel
					{
					} break;
			}

			switch(c.charAI.attackType)
			{
				case 22://ringleader:
				case 23://ridiculla:
					{
						speedFactor = 20;
						maxSpeed = 2400;
						accelSpeed = 1200;
					} break;
				// a = 30 − charAI.attackFrame, capped at 10, gives speedFactor 4a + 2 and maxSpeed
				// 100a + 100. Below 5 the character is also pushed upward. Example: attackFrame 28
				// gives a 2, factor 10, max 300 and a lift of 600 px/s².
				case 40://parasoul
					{
						float attackFrame = (30 - c.charAI.attackFrame);

						if (attackFrame > 10)
						{
							attackFrame = 10;
						}

						speedFactor = attackFrame * 4 + 2;
						maxSpeed = attackFrame * 100 + 100;

						if (attackFrame < 5)
						{
							c.traj.Y -= (5 - attackFrame) * 200 * frameTime;
						}

					} break;
			}

			switch (c.anim.animName)
			{
				case "swoop":
					{
						goalVec = c.traj;
					} break;
				case "sleep":
				case "pickup":
					{
						goalVec = Vector2.Zero;
					} break;
				case "hoverflame":
					{
						goalVec = new Vector2((c.face - 0.5f) * 1500, 0);
					} break;
				case "idle":
				case "hover":
					{
						// Beyond 10 px of the target, hoverSpeed accelerates toward maxSpeed.
						// Within 100 px it is capped at five times the distance, so at 40 px it is
						// at most 200.
						Vector2 dist = userGoal - c.loc;

						if (dist.LengthSquared() > 100)
						{
							Vector2 dTarg = userGoal - c.loc;
							float tDT = dTarg.Length();

							Vector2 uTarg = dTarg;
							uTarg.Normalize();
							
							if (c.hoverSpeed < maxSpeed)
							{
								c.hoverSpeed += frameTime * accelSpeed;
							}
							if (c.hoverSpeed > maxSpeed)
							{
								c.hoverSpeed = maxSpeed;
							}

							if (tDT < 100)
							{
								if (c.hoverSpeed > tDT * 5)
								{
									c.hoverSpeed = tDT * 5;
								}
							}

							goalVec = uTarg * c.hoverSpeed;
						}

						// Per-AI wobble is added to the goal velocity, phase-shifted by ID.
						switch (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].ai)
						{
							case 31://wasp
								{
									goalVec.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 20) * 200;
									goalVec.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 8) * 50;
								} break;
							case 12://harpy
							case 30://nova:
								{
									goalVec.Y += (float) Math.Cos((MapMgr.map.delta + c.ID) * 10) * 400;
									goalVec.X += (float) Math.Cos((MapMgr.map.delta + c.ID) * 8) * 200;
								} break;
							case 28://vexer:
								{
									goalVec.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 2) * 40;
									goalVec.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1.5f) * 20;
								} break;
							case 20://eruptor:
								{
									goalVec.Y += (float) Math.Cos((MapMgr.map.delta + c.ID) * 2) * 20;
									goalVec.X += (float) Math.Cos((MapMgr.map.delta + c.ID) * 1.6f) * 10;
								} break;
							case 27://claw (eyelet):
								{
									goalVec.X += (float) Math.Cos((MapMgr.map.delta + c.ID) * 2) * 200;
									goalVec.Y += (float) Math.Cos((MapMgr.map.delta + c.ID) * 1.6f) * 10;
								} break;
							case 29://doppelganger
								{
								} break;
						}
					} break;
				// Dying or gibbed hoverers sink at 100 px/s.
				case "die":
				case "gibbed":
					{
						goalVec.Y = 100;
					} break;
				default:
					{
					} break;
			}

			if (c.hoverSlide == false)
			{
				c.traj += (goalVec - c.traj) * frameTime * speedFactor;
			}
			c.loc += c.traj * frameTime;

			// Tilt follows horizontal speed in "hover"; AI 24 levels out within 50 px of its
			// target X, and most other animations level out.
			float goalAngle = c.traj.X;

			switch (c.anim.animName)
			{
				case "hover": 
					{
						if(c.charAI.attackType == 24)
						{
							if (c.loc.X > c.charAI.hoverTarg.X - 50 && c.loc.X < c.charAI.hoverTarg.X + 50)
							{
								goalAngle = 0;
							}
						}
					} break;
				case "idle":
					{
					} break;
				case "die":
					{
						// A dying AI 13 lands and becomes grounded when it touches a solid tile.
						if(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].ai == 13)
						{
							if (CharCols.TestCol(c.loc, true, 0))
							{
								c.loc.Y = CharCols.GetGround(c.loc);
								c.state = 0;
							}
						}
					} break;
				default:
					{
						goalAngle = 0;
					} break;
			}

			// While the main player's camera is in an arena, a non-boss NPC that was inside an
			// active arena is put back at its pre-move position if this move would take it out.
			Player p = PlayerMgr.GetMainPlayer();

			if (p.camMgr.latestArenaIdx > -1)
			{
				if (c.playerIdx == -1)
				{
					if (c.boss == false)
					{
						int arenaIdx = MapMgr.Map().triggerMgr.GetActiveArenaIdx(c);

						// GetActiveArenaIdx reads c.loc, so the old position is swapped in for the
						// test and the new one restored afterwards.
						Vector2 locOld = c.loc;

						c.loc = pLoc;

						int aIdxCheck = MapMgr.Map().triggerMgr.GetActiveArenaIdx(c);

						c.loc = locOld;

						if (arenaIdx > -1 && aIdxCheck == -1)
						{
							c.loc = pLoc;
						}
					}
				}
			}

			if (c.hoverSlide == false)
			{
				if (c.hoverAngle > goalAngle) { c.hoverAngle -= frameTime * 2000; if (c.hoverAngle < goalAngle) { c.hoverAngle = goalAngle; } }
				if (c.hoverAngle < goalAngle) { c.hoverAngle += frameTime * 2000; if (c.hoverAngle > goalAngle) { c.hoverAngle = goalAngle; } }
			}
		}

		/// <summary>
		/// Advances an airborne character: timers, clamps, one move along traj, gravity, leap clamp
		/// and air steering.
		/// </summary>
		private void UpdateAirborneCharacter(Vector2 pLoc, float frameTime, float speed)
		{
			if (dropFrame > 0)
			{
				dropFrame -= frameTime;
			}
			if (noladderFrame > 0)
			{
				noladderFrame -= frameTime;
			}

			// Airborne characters are never attached to a platform.
			c.platform = -1;

			// Floating caps vertical speed at 10 in the direction of gravity and horizontal speed
			// at ±10.
			if (c.floating)
			{
				if (c.buffs.GetUpsideDown())
				{
					if (c.traj.Y < -10)
					{
						c.traj.Y = -10;
					}
				}
				else
				{
					if (c.traj.Y > 10)
					{
						c.traj.Y = 10;
					}
				}

				if (c.traj.X > 10)
				{
					c.traj.X = 10;
				}
				if (c.traj.X < -10)
				{
					c.traj.X = -10;
				}
			}

			switch (c.anim.animName)
			{
				case "ladderupon": { } break;
				// The move uses last frame's velocity; gravity is added afterwards. "ladderupon"
				// does not move.
				default: { movement.Move(pLoc, c.traj * frameTime); } break;
			}

			// Gravity is 2500 px/s², reversed when upside down.
			if (c.buffs.GetUpsideDown())
			{
				c.traj.Y -= frameTime * 2500;
			}
			else
			{
				c.traj.Y += frameTime * 2500;
			}

			// pLoc is the position before the move, so a crossing in either direction is caught
			// and X is stopped exactly on the goal.
			if (leapGoal.X != 0 || leapGoal.Y != 0)
			{
				if (pLoc.X <= leapGoal.X && c.loc.X > leapGoal.X)
				{
					c.loc.X = leapGoal.X;
					c.traj.X = 0;
				}
				if (pLoc.X >= leapGoal.X && c.loc.X < leapGoal.X)
				{
					c.loc.X = leapGoal.X;
					c.traj.X = 0;
				}
			}

			float airSpeed = speed;

			// These animations give no air control.
			switch (c.anim.animName)
			{
				case "jhit":
				case "jmid":
				case "jfall":
				case "jlift":
				case "jspin":
				case "ledgeup":
				case "ledge":
				case "lledge":
				case "leap":
				case "walljump":
				case "dart":
				case "spinatk":
				case "blockflyabs":
				case "jstagger":
				case "gibbed":
				case "gibcap":
					{
						//no control in the air!
					} break;
				default:
					{
						// Outside the idle-flying animations, the steering limit is half the run
						// speed.
						if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].GetIdleFlying(c) == false)
						{
							airSpeed = speed / 2;
						}

						// Steering accelerates at 1500 px/s² up to the limit, but never slows a
						// faster leftover speed.
						if (c.keys.keyLeftRun)
						{
							if (c.traj.X > -airSpeed)
							{
								c.traj.X -= frameTime * 1500;
								if (c.traj.X < -airSpeed)
								{
									c.traj.X = -airSpeed;
								}
							}
						}
						else if (c.keys.keyRightRun)
						{
							if (c.traj.X < airSpeed)
							{
								c.traj.X += frameTime * 1500;
								if (c.traj.X > airSpeed)
								{
									c.traj.X = airSpeed;
								}
							}
						}
						else if (c.equipment.active)
						{
							// With no direction key, characters with equipment brake at 1500 px/s²
							// to zero; others keep their momentum.
							if (c.traj.X > 0)
							{
								c.traj.X -= frameTime * 1500;
								if (c.traj.X < 0)
								{
									c.traj.X = 0;
								}
							}
							if (c.traj.X < 0)
							{
								c.traj.X += frameTime * 1500;
								if (c.traj.X > 0)
								{
									c.traj.X = 0;
								}
							}
						}
					} break;
			}
		}

		private void UpdateGroundedCharacter(Vector2 pLoc, float frameTime)
		{
			bool dontResetKeyRun = false;

			// Down on tile codes 8 and 9 turns into forced run input, unless the opposite
			// direction is held.
			if (c.keys.keyDown)
			{
				int colRC = CharCols.GetCol(c.loc);

				switch (colRC)
				{
					case 8:
						{
							// Tile 8 forces right when Y sits exactly on a 32 px row boundary and
							// left otherwise; tile 9 is the mirror image.
							if (c.loc.Y % 32 == 0 && c.loc.Y - (int)c.loc.Y == 0)
							{
								if (c.keys.keyLeftRun == false && c.keys.keyLeftWalk == false)
								{
									c.keys.keyRightRun = true;
								}
							}
							else
							{
								if (c.keys.keyRightRun == false && c.keys.keyRightWalk == false)
								{
									c.keys.keyLeftRun = true;
								}
							}
						} break;
					case 9:
						{
							if (c.loc.Y % 32 == 0 && c.loc.Y - (int)c.loc.Y == 0)
							{
								if (c.keys.keyRightRun == false && c.keys.keyRightWalk == false)
								{
									c.keys.keyLeftRun = true;
								}
							}
							else
							{
								if (c.keys.keyLeftRun == false && c.keys.keyLeftWalk == false)
								{
									c.keys.keyRightRun = true;
								}
							}
						} break;
					// On tile codes 1 or 5, code 9 one tile to the right forces a right run and
					// code 8 one tile left forces a left run; these also set dontResetKeyRun for
					// the 2 px nudge below.
					case 1:
					case 5:
						{
							int col2 = CharCols.GetCol(c.loc + new Vector2(64, 4));
							if (col2 == 9)
							{
								if (c.keys.keyLeftRun == false && c.keys.keyLeftWalk == false)
								{
									c.keys.keyRightRun = true;
									dontResetKeyRun = true;
								}
							}
							int col3 = CharCols.GetCol(c.loc + new Vector2(-64, 4));
							if (col3 == 8)
							{
								if (c.keys.keyRightRun == false && c.keys.keyRightWalk == false)
								{
									c.keys.keyLeftRun = true;
									dontResetKeyRun = true;
								}
							}
						} break;
					case 6:
					case 7:
						{
						} break;
				}

				// A forced run clears the matching walk key so run pace applies.
				if (c.keys.keyRightRun)
				{
					c.keys.keyRightWalk = false;
				}
				if (c.keys.keyLeftRun)
				{
					c.keys.keyLeftWalk = false;
				}
			}

			// During an execution grab the attacker is pulled to a set distance from the victim:
			// 70 px by default, on the attacker's current side.
			if (c.grabbingExe > -1)
			{
				Character cExe = CharMgr.character[c.grabbingExe];
				float goalX = cExe.loc.X + 70 * (c.loc.X < cExe.loc.X ? -1 : 1);

				switch (c.anim.animName)
				{
					case "stomp":
					case "shieldstomp":
						{
							// Stomps use 110 px on the side the victim faces and face the victim.
							goalX = cExe.loc.X + (110 * (cExe.face == 0 ? -1 : 1));

							c.face = 1 - cExe.face;
						} break;
					case "iexecute":
					case "bexecute":
						{
							goalX = cExe.loc.X + (70 * (c.loc.X < cExe.loc.X ? -1 : 1));

							if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1)
							{
								LootDef lDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];

								switch (lDef.type)
								{
									case 0: //punch
										{
											// A type-0 primary weapon uses 45 px for "iexecute"
											// and "bexecute".
											goalX = cExe.loc.X + (45 * (c.loc.X < cExe.loc.X ? -1 : 1));
										} break;
								}
							}
						} break;
					case "bgexecute":
						{
							goalX = cExe.loc.X + (80 * (c.loc.X < cExe.loc.X ? -1 : 1));
						} break;
				}

				// Velocity is 40 times the remaining gap; 20 px off gives 800 px/s.
				c.traj.X = (goalX - c.loc.X) * 40;
			}

			// Grounded characters are never floating.
			c.floating = false;

			// Grounded movement is horizontal only; CheckFalloff fixes height afterwards.
			movement.Move(pLoc, new Vector2(c.traj.X * frameTime, 0));

			if (c.grabbing == -1)
			{
				c.update.lastSafeLoc = c.loc;
			}

			if (c.anim.friction)
			{
				ApplyFriction();
			}

			// After a forced run from tiles 1 or 5, tile 9 nudges 2 px right and down and tile 8 2
			// px left and down.
			if (dontResetKeyRun)
			{
				int colSlope = CharCols.GetCol(c.loc);

				switch (colSlope)
				{
					case 9:
						{
							c.loc.X += 2;
							c.loc.Y += 2;
						} break;
					case 8:
						{
							c.loc.X -= 2;
							c.loc.Y += 2;
						} break;
				}
			}

			// Runs after friction so ledges, platforms and blinking tiles see the final position.
			CheckFalloff(pLoc);

			// Up on tile codes 8 and 9, or up on tiles 1 and 5 with code 6 or 7 nearby, forces run
			// input in the direction given below.
			if (c.keys.keyUp)
			{
				int colRC = CharCols.GetCol(c.loc);

				switch (colRC)
				{
					case 8:
						{
							// Offset inside the 32 px row; tile 8 forces right only when it is not
							// zero.
							float slopeY = c.loc.Y - (int)(c.loc.Y / 32) * 32;

							if (slopeY != 0 && c.keys.keyLeftRun == false)
							{
								c.keys.keyRightRun = true;
							}
						} break;
					case 9:
						{
							if (c.keys.keyRightRun == false)
							{
								c.keys.keyLeftRun = true;
							}
						} break;
					case 1:
					case 5:
						{
							// Codes 6 and 7 just above force left and right respectively.
							int colUp = CharCols.GetCol(c.loc + new Vector2(0, -8));
							switch (colUp)
							{
								case 6:
									{
										if (c.keys.keyRightRun == false && c.keys.keyRightWalk == false)
										{
											c.keys.keyLeftRun = true;
										}
									} break;
								case 7:
									{
										if (c.keys.keyLeftRun == false && c.keys.keyLeftWalk == false)
										{
											c.keys.keyRightRun = true;
										}
									} break;
							}

							// Code 6 one tile up-right forces right, code 7 one tile up-left
							// forces left.
							int colRightUp = CharCols.GetCol(c.loc + new Vector2(64, -8));
							if (colRightUp == 6)
							{
								if (c.keys.keyLeftRun == false && c.keys.keyLeftWalk == false)
								{
									c.keys.keyRightRun = true;
								}
							}
							int colLeftUp = CharCols.GetCol(c.loc + new Vector2(-64, -8));
							if (colLeftUp == 7)
							{
								if (c.keys.keyRightRun == false && c.keys.keyRightWalk == false)
								{
									c.keys.keyLeftRun = true;
								}
							}
						} break;
					case 6:
					case 7:
						{
						} break;
				}

				if (c.keys.keyRightRun)
				{
					c.keys.keyRightWalk = false;
				}
				if (c.keys.keyLeftRun)
				{
					c.keys.keyLeftWalk = false;
				}
			}
		}

		/// <summary>
		/// Adds elemental particles along a weapon swoosh path for players, then clears the
		/// request.
		/// </summary>
		private void MakeSwooshDraws()
		{
			int wrIdx = 0;

			int wTypeFlag = -1;

			if (c.playerIdx > -1)
			{
				Player p = c.GetPlayer();

				if (c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx > -1)
				{
					InvLoot invLoot = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx];

					// The element starts from the weapon's inventory elemental value, is replaced
					// by catalog flags 1–6, and finally by magic buffs 8–13, which map to 1–6.
					wTypeFlag = invLoot.elemental;

					switch (LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].flags)
					{
						case 1: { wTypeFlag = 1; } break;// fire
						case 2: { wTypeFlag = 2; } break;//shock
						case 3: { wTypeFlag = 3; } break;//toxic
						case 4: { wTypeFlag = 4; } break;//frost
						case 5: { wTypeFlag = 5; } break;//mage
						case 6: { wTypeFlag = 6; } break;//holy
					}

					int magicBuff = c.buffs.GetMagicBuff();

					switch (magicBuff)
					{
						case 8://ELEM_FIRE:
							{
								wTypeFlag = 1;
							}
							break;
						case 9://ELEM_SHOCK:
							{
								wTypeFlag = 2;
							}
							break;
						case 11://ELEM_TOXIC:
							{
								wTypeFlag = 3;
							}
							break;
						case 10://ELEM_FROST:
							{
								wTypeFlag = 4;
							}
							break;
						case 12://ELEM_MAGIC:
							{
								wTypeFlag = 5;
							}
							break;
						case 13://ELEM_HOLY:
							{
								wTypeFlag = 6;
							}
							break;

					}
				}
			}

			// Swoosh codes 32–35 choose paths 0–3; other codes use path 0. Non-players and element
			// 0 or below add nothing.
			if (wTypeFlag > 0)
			{
				switch (c.draw.swooshDraw)
				{
					case 32: //foamDraw:
						{
							wrIdx = 0;
						} break;
					case 33: //coinDraw:
						{
							wrIdx = 1;
						} break;
					case 34: //arrowDraw:
						{
							wrIdx = 2;
						} break;
					case 35: //boltDraw:
						{
							wrIdx = 3;
						} break;
				}

				Vector2 prepSwoosh = Vector2.Zero;

				int wrI = ProjectTower.particles.ParticleManager.swooshData[wrIdx].Length;

				for (int idx = 0; idx < wrI; idx++)
				{
					// Each path point is scaled by swooshSize along and across swooshRotation,
					// with X mirrored by swooshFlip.
					Vector2 swooshDist = new Vector2((float)Math.Cos(c.draw.swooshRotation), (float)Math.Sin(c.draw.swooshRotation)) * c.draw.swooshSize.X * ProjectTower.particles.ParticleManager.swooshData[wrIdx][idx].X * (c.draw.swooshFlip ? 1 : -1) + new Vector2((float)Math.Cos(c.draw.swooshRotation + (float)Math.PI / 2), (float)Math.Sin(c.draw.swooshRotation + (float)Math.PI / 2)) * c.draw.swooshSize.Y * ProjectTower.particles.ParticleManager.swooshData[wrIdx][idx].Y;

					// Paths 0 and 1 skip point 0, which has no previous point to aim from.
					if (wrIdx == 2 || wrIdx == 3 || idx > 0)
					{
						// offPerc rises toward the middle of the path and falls after it. With 10
						// points, index 2 gives 0.2 and index 7 gives 0.3, so the size argument is
						// 0.045 and 0.055.
						float offPerc = idx < wrI / 2 ? (float)idx / wrI : 1 - (float)idx / wrI;

						if (wTypeFlag > 0)
						{
							int prepSwooshInt;

							switch (wTypeFlag)
							{
								case 6/*ELEM_HOLY*/: { prepSwooshInt = 3; } break;
								case 3/*ELEM_TOXIC*/: { prepSwooshInt = 4; } break;
								default: { prepSwooshInt = 5; } break;
							}

							// Paths 0 and 1 drift at 10% of the step back toward the previous
							// point; paths 2 and 3 stay still.
							Vector2 swooshVel = (wrIdx != 2 && wrIdx != 3) ? (prepSwoosh - swooshDist) * 0.1f : Vector2.Zero;

							ProjectTower.particles.ParticleManager.AddParticle(prepSwooshInt, 40, c.draw.swooshLoc + swooshDist, swooshVel, offPerc * 0.1f + 0.025f, Trig.GetAngle(swooshDist, prepSwoosh), wTypeFlag, c.ID);

							// 40% of points add a second particle of kind 41.
							if (Rand.CoinToss(0.4f))
							{
								int eptI;

								switch (wTypeFlag)
								{
									case 6/*ELEM_HOLY*/: { eptI = 3; } break;
									case 3/*ELEM_TOXIC*/: { eptI = 4; } break;
									default: { eptI = 5; } break;
								}

								ProjectTower.particles.ParticleManager.AddParticle(eptI, 41, c.draw.swooshLoc + swooshDist, swooshVel, offPerc * 0.1f + 0.025f, Trig.GetAngle(swooshDist, prepSwoosh), wTypeFlag, c.ID);
							}
						}
					}

					prepSwoosh = swooshDist;
				}
			}
			// Cleared in every case, so each request produces particles at most once.
			c.draw.swooshDraw = 0;
		}

		/// <summary>
		/// Removes the character after its side effects: a vanquish check for bosses, flag firing,
		/// and freeing its sanctuary slot.
		/// </summary>
		public void KillMe()
		{
			if (c.boss)
			{
				//if any other boss of the same arena is alive, don't vanquish

				bool gotIt = false;

				// Searches for another existing boss, other than AI 32, that is listed in the
				// arena holding this boss's mapIdx; the search stops at the first match.
				for (int idx = 0; idx < CharMgr.character.Length && !gotIt; idx++)
				{
					if (CharMgr.character[idx].exists && CharMgr.character[idx].boss && idx != c.ID)
					{
						switch (MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx].ai)
						{
							case 32: //oxidizer
								{
								} break;
							default:
								{
									gotIt = true;
								} break;
						}

						if (gotIt)
						{
							gotIt = false;

							int arenaIdx = -1;
							for (int idxA = 0; idxA < MapMgr.map.triggerMgr.arena.Length; idxA++)
							{
								Arena a = MapMgr.map.triggerMgr.arena[idxA];
								if (a != null)
								{
									for (int idxD = 0; idxD < a.bossCount; idxD++)
									{
										if (a.bossMapIdx[idxD] == c.mapIdx)
										{
											arenaIdx = idxA;
											break;
										}
									}
								}
								if (arenaIdx > -1)
								{
									break;
								}
							}

							if (arenaIdx > -1)
							{
								int bCnt = MapMgr.map.triggerMgr.GetArenaBossCount(arenaIdx);

								for (int idxb = 0; idxb < bCnt; idxb++)
								{
									int cIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, idxb);

									if (cIdx == idx)
									{
										gotIt = true;
									}
								}
							}
						}
					}
				}

				// With no such boss left, this boss is vanquished, unless vanquishedMode is 0 and
				// vanquishedFrame is still running.
				if (!gotIt)
				{
					if (GameStateManager.vanquishedMode != 0 || GameStateManager.vanquishedFrame <= 0)
					{
						MapMgr.map.triggerMgr.VanquishBoss(c.mapIdx);
						GameStateManager.Vanquish();
					}
				}

				// Only a strictly negative wordsFrame lets a boss on layers 6 or 7 start words
				// mode.
				if (GameStateManager.wordsFrame < 0)
				{
					int charLoc = CharCols.GetLayer(c.loc);
					switch (charLoc)
					{
						case 6:
						case 7:
							{
								ProjectTower.gamestate.GameStateManager.SetWordsMode(1);
								ProjectTower.gamestate.GameStateManager.vanquishedFrame = 0;
							}
							break;
					}
				}
			}

			// Monuments (type 6) fire nothing. Other flagged characters fire their sequence, and
			// non-bosses also set the flag on the main player.
			if (c.flag != null)
			{

				switch (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type)
				{
					case 6://"monument":
						{
						} break;
					default:
						{
							if (c.boss == false)
							{
								PlayerMgr.SetMainPlayerFlag(c.flag);
							}
							MapMgr.map.sequenceMgr.Fire(c.flag);
						} break;
				}
				
			}

			// If the sanctuary is desecrated, the merchant entry of the freed slot is zeroed.
			if (c.sanctuaryIdx > -1)
			{
				Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];

				bool desecrated = s.desecrationFrame > 0;

				for (int idx = 0; idx < s.sanctuaryChar.Length; idx++)
				{
					if(s.sanctuaryChar[idx].charIdx == c.ID)
					{
						if(desecrated && s.merchant[idx] > 0)
						{
							s.merchant[idx] = 0;
						}

						s.sanctuaryChar[idx].charIdx = -1;
					}
				}
			}

			c.exists = false;
		}

		/// <summary>
		/// Restores a player character at its respawn point, saves, and chooses between a normal
		/// return and a return to shore.
		/// </summary>
		public void Respawn(Player p)
		{
			// The layer is read before the character moves, so dying on layers 6 or 7 decides the
			// shore return.
			bool returnShore = false;
			int returnShoreLayer = CharCols.GetLayer(c.loc + new Vector2(0, -10));
			switch (returnShoreLayer)
			{
				case 6: case 7:
					{
						returnShore = true;
					}
					break;
			}

			c.platform = -1;

			// HP, stamina and MP return to max and the cap damage and buffs are cleared.
			c.hpCapDmg = 0;
			c.spCapDmg = 0;
			c.hp = c.stats.GetMaxHP();
			c.stamina = c.stats.GetMaxSP();
			c.mp = c.stats.GetMaxMP();
			c.buffs.Cleanse(true);
			c.stamina = c.stats.GetMaxSP();

			Player pC;

			// The co-op player respawns at the main player's respawn point.
			if (p.ID == GameStateManager.coopPlayerIdx)
			{
				pC = GameStateManager.GetMainPlayer();
				c.loc = pC.respawnLoc;
			}
			else
			{
				c.loc = p.respawnLoc;
			}

			// CheckSafeSanctuary may adjust the location before the sanctuary lookup below reads
			// it.
			MapMgr.CheckSafeSanctuary(c, p);

			c.state = 0;
			c.anim.SetAnimation("prayout");

			c.dyingFrame = 0;

			// Respawning inside a sanctuary applies its creed loadout.
			int isSanctIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

			if (isSanctIn > -1)
			{
				Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[isSanctIn];

				s.SetCreedLoadout(p);
			}

			p.camMgr.scroll = c.loc;

			p.camMgr.curLayer = CharCols.GetLayer(c.loc + new Vector2(0, -16));

			p.latestBossStr = "";

			// Both paths save. Without a shore return and with no active challenge, quitGameFrame
			// is also set to 0.1.
			if (!returnShore && p.challenge.category[0].activeChallenge == 0)
			{
				p.WriteCharSave(c);
				GameStateManager.quitGameFrame = 0.1f;
			}
			else
			{
				p.WriteCharSave(c);
			}

			// Shore returns face right in "ashore", replacing "prayout".
			if (returnShore)
			{
				c.face = 1;
				c.anim.SetAnimation("ashore");
			}
		}

		/// <summary>
		/// Starts dying once, when HP is at or below 0 and dyingFrame is not running.
		/// </summary>
		private void UpdateDeath()
		{
			if (c.hp <= 0 && c.dyingFrame <= 0)
			{
				// Grounded or hovering characters die at once; airborne ones go into a hit pose
				// and dying waits for a later frame in state 0 or 2.
				switch (c.state)
				{
					case 0:
					case 2:
						{
							c.vox.Die();

							// Non-player deaths are tallied as beast kills.
							if (c.playerIdx == -1)
							{
								PlayerMgr.AddBeastKill(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx], c);
							}

							if (PlayerMgr.IsSaltCharacter(c))
							{
								PlayerMgr.RecoverSalt(c);
							}

							// Player deaths reset buffs, roll the salt statue time to 1.1–1.75,
							// end PvP mode and increment stat 0.
							Player p = c.GetPlayer();

							if (p != null)
							{
								c.buffs.Reset();
								p.createSaltStatueFrame = Rand.GetRandomFloat(1.1f, 1.75f);

								GameStateManager.pvpMode = false;

								SteamServiceMgr.IncrementStat(Stats.statName[0], 1);

								// The killer is recorded. In an arena, boss slot 0 also records a
								// boss loss if it has a flag, and is logged as killer when it did
								// not land the blow.
								if (c.lastHitBy > -1)
								{
									p.playerBeasts.AddKilledBy(CharMgr.character[c.lastHitBy]);

									int isArena = MapMgr.map.triggerMgr.GetArenaIdx(c);
									bool bossWasAdded = false;

									if (isArena > -1)
									{
										int bossCharIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(isArena, 0);

										if (bossCharIdx > -1)
										{
											Character cBoss = CharMgr.character[bossCharIdx];
											if (cBoss.flag != null)
											{
												WorldValuesMgr.BossLoss(cBoss);
												bossWasAdded = true;
											}

											if (bossCharIdx != c.lastHitBy)
											{
												p.playerBeasts.AddKilledBy(CharMgr.character[bossCharIdx]);
											}
										}
									}

									// Outside that case a flagged boss killer records the loss.
									if (!bossWasAdded)
									{
										Character cBoss = CharMgr.character[c.lastHitBy];
										if (cBoss.boss)
										{
											if (cBoss.flag != null)
											{
												WorldValuesMgr.BossLoss(cBoss);
											}
										}
									}
								}
								else
								{
									// Without a killer, the last boss name on record is logged, if
									// any.
									if (p.latestBossStr != "")
									{
										p.playerBeasts.AddKilledBy(p.latestBossStr);
									}
								}
							}
							else
							{
								// A flagged boss killed by someone records a win.
								if (c.boss)
								{
									if (c.flag != null)
									{
										if (c.lastHitBy > -1)
										{
											WorldValuesMgr.BossWin(c);
										}
									}
								}
							}

							// Every death makes a salt bomb; salt characters also make the real
							// one.
							c.rects.MakeSaltBomb();

							if (PlayerMgr.IsSaltCharacter(c))
							{
								c.rects.MakeRealSaltBomb();
							}

							// "hitland" becomes "hitlanddie" when the set has it; the listed
							// death-like animations are kept, and all others play "die".
							switch (c.anim.animName)
							{
								case "hitland":
									{
										if (c.anim.CheckAnim("hitlanddie") > -1)
										{
											c.anim.SetAnimation("hitlanddie");
										}
									} break;
								case "stomped":
								case "gibbed":
								case "devouredend":
								case "slimed":
								case "eatenend":
								case "hitlanddie":
									{
									} break;
								default:
									{
										c.anim.SetAnimation("die");
									} break;
							}

							// Starts the timeline that Update advances each frame.
							c.dyingFrame = 1;
						} break;
					default:
						{
							switch (c.anim.animName)
							{
								case "noose":
								case "jhit":
								case "jmid":
								case "jfall":
									{
									} break;
								default:
									{
										c.anim.SetAnimation("jhit");
									} break;
							}
						} break;
				}
			}
		}

		/// <summary>
		/// Non-humanoids use their catalog runSpeed and sanctuary merchants (job 4) run at 300.
		/// </summary>
		public float GetRunSpeed()
		{
			float speed = 400;

			MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

			if (mDef.type != 0) //humanoid
			{
				speed = mDef.runSpeed;
			}
			else
			{
				if (c.sanctuaryIdx > -1)
				{
					if (c.charAI.job == 4) //merchant
					{
						return 300;
					}
				}

				// Others run at 500 − 150 × weight fraction, from 500 empty to 350 at full load,
				// ×0.6 when stamina is negative; above full load speed is 70. Example: fraction
				// 0.4 gives 440, or 264 with negative stamina.
				float wP = c.stats.GetWeightPerc(null);

				if (wP <= 1)
				{
					speed = 500 - (wP * 150);

					if (c.stamina < 0)
					{
						speed *= 0.6f;
					}
				}
				else
				{
					speed = 70;
				}
			}

			return speed;
		}

		/// <summary>
		/// Uses the selected quick item. Consumables and incantations share one ring of 12
		/// positions: 0–5 consumables and 6–11 incantations.
		/// </summary>
		public void StartUseItem()
		{
			bool inAir = c.state == 1;

			c.equipment.usePickerConsumableInvIdx = -1;
			// Starting from the current selection, the loop walks forward, wrapping from 11 to 0,
			// and selects the first filled slot. If none is filled the selection stays as it was.
			int selRot = c.equipment.selectedUseRow == 0 ? c.equipment.selConsumable : c.equipment.selIncantation + 6;

			for (int idx = 0; idx < 12; idx++)
			{
				if (selRot < 6)
				{
					if (c.equipment.consumable[selRot].catalogIdx > -1)
					{
						c.equipment.selectedUseRow = 0;
						c.equipment.selConsumable = selRot;
						break;
					}
				}
				else
				{
					if (c.equipment.incantation[selRot - 6].catalogIdx > -1)
					{
						c.equipment.selectedUseRow = 1;
						c.equipment.selIncantation = selRot - 6;
						break;
					}
				}

				selRot = (selRot + 1) % 12;
			}

			// use fields are set before the player, inventory and count checks, so they change
			// even when nothing is used.
			if (c.equipment.selectedUseRow == 0)
			{
				if (c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx < LootEdit.loot.LootCatalog.category[4].loot.Length)
				{
					if (c.equipment.consumable[c.equipment.selConsumable].invIdx > -1)
					{
						c.equipment.useConsumable = c.equipment.selConsumable;
						c.equipment.useUseRow = c.equipment.selectedUseRow;

						Player p = c.GetPlayer();

						if (p == null)
						{
							return;
						}

						InvLoot invL = p.playerInv.inventory[c.equipment.consumable[c.equipment.selConsumable].invIdx];

						if (invL == null)
						{
							return;
						}

						// An empty stack does nothing.
						if (invL.count <= 0)
						{
							return;
						}

						if (invL.category == 4) //consumable
						{
							LootDef lDef = LootEdit.loot.LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx];

							int sanctIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
							int claimFlag = -1;

							if (sanctIdx > -1)
							{
								int claimOut = MapMgr.sanctuaryMgr.GetSanctuaryClaim(p, sanctIdx);

								// Claim codes of 1000 and up mean sanctuary code − 1000. For a
								// non-shrine sanctuary whose creed the player has not levelled,
								// the equipped creed item's flag is compared against this item.
								if (claimOut >= 1000 && ! MapMgr.sanctuaryMgr.sanctuaries[claimOut - 1000].shrine && p.creedLevel[MapMgr.sanctuaryMgr.sanctuaries[claimOut - 1000].creed] <= 0)
								{
									claimFlag = p.playerInv.GetEquippedCreedusable();
								}
							}

							// A match with flag 58 or 85 starts "desec" 69 px beside the
							// sanctuary, facing it; any other match does nothing.
							if (claimFlag == lDef.flags)
							{
								switch (lDef.flags)
								{
									case 58://desecration statue
									case 85://maintain flag
										{
											int lootCatOut = (int)LootEdit.loot.LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx].values[0];
											c.equipment.useConsumable = c.equipment.selConsumable;
											c.anim.SetAnimation("desec");

											Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanctIdx];
											float xMov = 69;

											if (c.face == 1)
											{
												c.loc.X = s.loc.X - xMov;
											}
											else
											{
												c.loc.X = s.loc.X + xMov;
											}

											c.traj = Vector2.Zero;
											c.draw.consumableIdx = lootCatOut;
										} return;
								}

								return;
							}


							// Without a claim match, the consumable's own flags decide the
							// animation.
							StartUseConsumableItem(lDef, inAir, p, sanctIdx);
						}
					}
				}
			}
			else
			{
				// The incantation must be category 5 in the inventory and in range of the catalog.
				if (c.equipment.selectedUseRow == 1)
				{
					if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx > -1)
					{
						if (c.equipment.incantation[c.equipment.selIncantation].invIdx > -1)
						{
							c.equipment.useIncantation = c.equipment.selIncantation;

							c.equipment.useUseRow = c.equipment.selectedUseRow;

							Player p = c.GetPlayer();

							if (p == null)
							{
								return;
							}

							InvLoot invL = p.playerInv.inventory[c.equipment.incantation[c.equipment.selIncantation].invIdx];

							if (invL == null)
							{
								return;
							}

							if (invL.category == 5) //incantation
							{
								if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx < LootEdit.loot.LootCatalog.category[5].loot.Length)
								{
									LootDef lDef = LootEdit.loot.LootCatalog.category[5].loot[c.equipment.incantation[c.equipment.selIncantation].catalogIdx];

									bool eqOk = true;

									if (c.equipment.active)
									{
										// With equipment, Equippable must return 2.
										eqOk = p.stats.Equippable(lDef) == 2;
									}

									// Flags 11 and 12 also need CanBuff.
									if (lDef.flags == 11 || lDef.flags == 12)
									{
										if (c.equipment.active)
										{
											if (c.equipment.CanBuff() == false)
											{
												eqOk = false;
											}
										}
									}

									// Flag 42 works only in co-op while the partner's character is
									// dying.
									if (lDef.flags == 42)
									{
										if (GameStateManager.coopPlayerIdx > -1)
										{
											Player pC = c.playerIdx == GameStateManager.coopPlayerIdx ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();

											Character ch = CharMgr.GetPlayerCharacter(pC);

											if (ch.dyingFrame <= 0)
											{
												eqOk = false;
											}
										}
										else
										{
											eqOk = false;
										}
									}

									// Casting needs GetCanCast. Item types 1 and 5 play a sound;
									// the chant animation is picked by whether the character is
									// airborne.
									if (c.stats.GetCanCast())
									{
										if (eqOk)
										{
											switch (lDef.type)
											{
												case 1:
													{
														Sound.Play3DSound("magic", c.loc);
													}
													break;
												case 5:
													{
														Sound.Play3DSound("holy", c.loc);
													}
													break;
											}

											if (inAir)
											{
												c.anim.SetAnimation("fchant");
											}
											else
											{
												c.anim.SetAnimation("chant");
											}

											c.anim.mouthFrame = 0.5f;
											c.anim.mouthMode = Rand.GetRandomInt(5, 10);
											c.anim.mouthAngle = 0;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts the animation for a consumable by its flags; values[0] is the catalog index drawn
		/// in the hand. Most kinds work only on the ground, and unknown flags do nothing.
		/// </summary>
		public void StartUseConsumableItem(LootDef lDef, bool air, Player p, int sanctIn)
		{
			int sCatOf = (int)lDef.values[0];

			switch (lDef.flags)
			{
				case 0://Healing Fruit
				case 40://Freshly Reaped Fruit
				case 46://Npc Fire
				case 48://Rejuvenating Shock
				case 49://Poisonous Gas
				case 50://Thracian Brew
				case 65://EnormousMeal
				case 67://Worn Tonic
				case 70://Worn Ichor
				case 71://Shock Mixture
				case 72://Toxic Mixture
				case 73://Frost Mixture
				case 79://Entire Rot
				case 88://Gleaming Charm
				case 92://Erulisse's Root
					{
						if (air == false)
						{
							//animate
							c.anim.SetAnimation("potion");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				// Flag 66 opens dialog 22 with mode 0 and closes the inventory.
				case 66:
					{
						if (!air)
						{
							p.dialog.Activate(22, -1);
							p.playerInv.active = false;
							((BellTravelYouSure)p.dialog.menuMgr.menuLevel[22]).Init(p, sCatOf, 0);
						}
					} break;
				case 93:// atwoodRaft:
					{
						// Flag 93 works only for the main player inside a non-shrine sanctuary of
						// creed above 0 that is not desecrating, when the player's level in that
						// creed is below 1.
						if (p.ID == GameStateManager.mainPlayerIdx)
						{
							if (sanctIn > -1)
							{
								if (MapMgr.sanctuaryMgr.sanctuaries[sanctIn].shrine)
								{
									return;
								}
								if (MapMgr.sanctuaryMgr.sanctuaries[sanctIn].creed > 0)
								{
									if (MapMgr.sanctuaryMgr.sanctuaries[sanctIn].desecrationFrame <= 0)
									{
										if (p.creedLevel[MapMgr.sanctuaryMgr.sanctuaries[sanctIn].creed] < 1)
										{
											c.anim.SetAnimation("crystal");
											c.draw.consumableIdx = sCatOf;
										}
									}
								}
							}
						}
					} break;
				// Flag 91 opens the same dialog with mode 1, but only for the co-op player.
				case 91://bridgeFlute:
					{
						if (!air)
						{
							if (p.ID == GameStateManager.coopPlayerIdx)
							{
								p.dialog.Activate(22, -1);
								p.playerInv.active = false;
								((BellTravelYouSure)p.dialog.menuMgr.menuLevel[22]).Init(p, sCatOf, 1);
							}
						}
					} break;
				case 39://dashFruit:
				case 44://dog food:
				case 45://dog food:
					{
						if (!air)
						{
							c.anim.SetAnimation("eat");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 74://whistle:
				case 75://whistle:
				case 86://whistle:
					{
						if (!air)
						{
							c.anim.SetAnimation("horn");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 43://healingHoney:
				case 47://cleansingHoney:
				case 77://flagHoney:
					{
						if (!air)
						{
							c.anim.SetAnimation("crystal");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				// Flag 87 needs to be outside sanctuaries, outside PvP and in co-op with the
				// partner's character above 0 HP.
				case 87://yellowCrystal:
					{
						if (!air)
						{
							if (sanctIn == -1)
							{
								if (GameStateManager.pvpMode == false)
								{
									if (GameStateManager.coopPlayerIdx > -1)
									{
										Player pC = GameStateManager.mainPlayerIdx != p.ID ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();

										Character cC = CharMgr.GetPlayerCharacter(pC);

										if (cC.hp > 0)
										{
											c.anim.SetAnimation("crystal");
											c.draw.consumableIdx = sCatOf;
										}
									}
								}
							}
						}
					} break;
				case 41://greencloud:
				case 90://Compass:
					{
						if (!air)
						{
							c.anim.SetAnimation("rub");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 59://boomwort:
				case 60://boomwort:
				case 64://boomwort:
				case 89://petartwort:
					{
						if (!air)
						{
							c.anim.SetAnimation("throw");
							c.draw.consumableIdx = sCatOf;
						}
						else
						{
							c.anim.SetAnimation("fthrow");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 61://boomwortIce:
				case 69://boomwortIce:
				case 62://boomwortLight:
				case 63://boomwortDark:
				case 94://bunnyFlute:
				case 95://bunnyFlute:
					{
						if (!air)
						{
							c.anim.SetAnimation("dthrow");
							c.draw.consumableIdx = sCatOf;
						}
						else
						{
							c.anim.SetAnimation("dfthrow");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 51://message:
				case 52://messageStar:
					{
						// Flags 51 and 52 open the message dialog for the main player outside
						// sanctuaries; otherwise the cancel sound plays.
						if (p.ID == GameStateManager.coopPlayerIdx)
						{
							ProjectTower.audio.Sound.PlayCancel();
							return;
						}
						if (sanctIn == -1)
						{
							if (!air)
							{
								p.dialog.Activate(9, -1);
								p.playerInv.active = false;
								((WriteMessage)p.dialog.menuMgr.menuLevel[9]).icon = sCatOf;
								((WriteMessage)p.dialog.menuMgr.menuLevel[9]).Init();
							}
						}
						else
						{
							ProjectTower.audio.Sound.PlayCancel();
						}
					} break;
				case 29://salt:
				case 30://salt:
				case 31://salt:
				case 32://salt:
				case 33://salt:
				case 34://salt:
				case 35://salt:
				case 36://salt:
				case 37://salt:
				case 38://salt:
					{
						if (air == false)
						{
							//animate
							c.anim.SetAnimation("salt");
							c.draw.consumableIdx = sCatOf;
						}
					} break;
				case 53://atwoodJadeOn:
				case 54://atwoodJadeOff:
				case 55://messageSingle:
				case 56://messageMultiple:
				case 57://messageLast:
				case 58://descrationStatue:
				case 80://titleL:
				case 81://titleM:
				case 82://titleR:
				case 83://creedTome:
				case 84://wallCarving:
				case 85://maintainFlag:
					{
						// These flags need CanBuff and the ground.
						if (air == false)
						{
							if (c.equipment.CanBuff())
							{
								c.anim.SetAnimation("buff");
								c.draw.consumableIdx = sCatOf;
							}
						}
					} break;
				default:
					{
					} break;
			}
		}

		/// <summary>
		/// True only when the character is not upside down, down is held, it is not on a type 4 or
		/// 5 platform, and the tiles 8 px left and right just below the feet are all passable
		/// codes.
		/// </summary>
		private bool JumpDrop()
		{
			bool droppable = false;

			if (c.buffs.GetUpsideDown())
			{
				return false;
			}

			droppable = c.keys.keyDown;

			if (droppable)
			{
				if (c.platform > -1)
				{
					switch (MapMgr.entityMgr.platform[c.platform].type)
					{
						case 4:
						case 5:
							{
								return false;
							}
					}
				}

				int colLeft = CharCols.GetCol(c.loc + new Vector2(-8, 4));
				int colRight = CharCols.GetCol(c.loc + new Vector2(8, 4));

				// Passable codes are 0, 5, 6, 7, 90–97 and 100–1099; both sides must pass.
				if (!(colLeft == 6 || colLeft == 7 || colLeft == 5 || colLeft == 0 || (colLeft >= 100 && colLeft < 1100) || (colLeft >= 90 && colLeft <= 97)))
				{
					return false;
				}

				if (!(colRight == 6 || colRight == 7 || colRight == 5 || colRight == 0 || (colRight >= 100 && colRight < 1100) || (colRight >= 90 && colRight <= 97)))
				{
					return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Pushes overlapping characters apart. Ethereal, dying, spawning, fixed-type, hovering,
		/// NPC and merchant characters are skipped, as is job 3 with attack type 7.
		/// </summary>
		private void CheckCharCols()
		{
			if (c.ethereal)
			{
				return;
			}
			if (c.dyingFrame > 0)
			{
				return;
			}
			if (c.spawnin > 0)
			{
				return;
			}
			if (c.charAI.job == 3)
			{
				if (c.charAI.attackType == 7)
				{
					return;
				}
			}

			MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

			if (mDef.type == 2 /*item*/ || (mDef.type == 8 && c.anim.animName == "chest") || (mDef.type == 3 /*flag*/ || mDef.type == 5 /*wyrm*/ || mDef.type == 6 /*monument*/ || mDef.type == 4 /*merchant*/ || mDef.hover || c.state == 2))
			{
				return;
			}
			if (c.npcIdx > -1)
			{
				return;
			}

			if (c.sanctuaryIdx > -1)
			{
				if (c.charAI.job == 4)
				{
					return;
				}
			}

			// Rolling characters pass through giants.
			bool prolling = false;
			switch (c.anim.animName)
			{
				case "lroll":
				case "mroll":
				case "froll":
				case "roll":
					{
						prolling = true;
					} break;
			}

			// Only existing, visible, spawned and living characters are considered.
			for (int idx = 0; idx < CharMgr.maxChars; idx++)
			{
				Character pChar = CharMgr.character[idx];
				if (pChar.exists && idx != c.ID && pChar.ethereal == false && pChar.spawnin <= 0 && pChar.dyingFrame <= 0)
				{
					// Players do not push NPCs, NPCs do not push players, and players do not push
					// each other outside PvP.
					if (pChar.npcIdx > -1 && c.playerIdx > -1)
					{
					}
					else
					{
						// Partners in an execution grab never push each other.
						if (pChar.grabbedByExe == c.ID && c.grabbingExe == pChar.ID)
						{
							continue;
						}

						if (c.grabbedByExe == pChar.ID && pChar.grabbingExe == c.ID)
						{
							continue;
						}

						if (c.npcIdx > -1 && pChar.playerIdx > -1)
						{
							continue;
						}

						if (pChar.playerIdx > -1 && c.playerIdx > -1 && GameStateManager.pvpMode == false)
						{
							continue;
						}

						// NPC partners and sanctuary merchants are skipped as well.
						if (pChar.npcIdx == -1)
						{
							if (pChar.sanctuaryIdx > -1 && pChar.charAI.job == 4)
							{
								continue;
							}

							float r = 2000;
							bool bump = true;
							Vector2 d = pChar.loc - c.loc;

							// Upside-down characters are measured 110 px lower so both positions
							// compare the same way.
							if(pChar.buffs.GetUpsideDown())
							{
								d.Y += 110;
							}
							if(c.buffs.GetUpsideDown())
							{
								d.Y -= 110;
							}

							// Overlap box: within 75 px horizontally and 100 px vertically.
							float w = 150;
							float h = 100;

							MonsterDef mDefEst = MonsterEdit.monsters.MonsterCatalog.catalog[pChar.monsterIdx];

							if (mDefEst.type == 2 || (mDefEst.type == 8 && pChar.anim.animName == "chest") || mDefEst.type == 3 || mDefEst.type == 4 || mDefEst.type == 5 || mDefEst.type == 6 || mDefEst.hover || pChar.state == 2 || pChar.grabbing == c.ID)
							{
								continue;
							}

							// Giants report overlap through their rects. A positive result pushes
							// this character right and a negative one pushes it left: inward speed
							// is dropped, outward speed builds at 800 px/s², and the push strength
							// is 16000 × (1 − overlap).
							if (mDefEst.giant && prolling == false)
							{
								float diff = pChar.rects.CheckCol(c);

								if (diff != 0)
								{
									if (diff > 0)
									{
										diff = 1 - diff;

										if (c.traj.X < 0)
										{
											c.traj.X = 0;
										}

										if (c.traj.X < 100)
										{
											c.traj.X += Game1.frameTime * 800;
										}
									}
									if (diff < 0)
									{
										diff = -1 - diff;

										if (c.traj.X > 0)
										{
											c.traj.X = 0;
										}

										if (c.traj.X > -100)
										{
											c.traj.X -= Game1.frameTime * 800;
										}
									}

									c.traj.X += diff * r * Game1.frameTime * 8;

									// Speed from the giant push is capped at ±500.
									if (c.traj.X > 500)
									{
										c.traj.X = 500;
									}
									if (c.traj.X < -500)
									{
										c.traj.X = -500;
									}
								}
							}
							else
							{
								if (d.X < w / 2 && d.X > -w / 2 && d.Y > -h && d.Y < h)
								{
									//push
									if (bump)
									{
										// A character moving toward a teammate in front of it
										// switches its AI to job 3, attack type 0, for 0.5–2 s.
										if (pChar.team == c.team)
										{
											if (c.face == 0 && d.X < 0 && d.X > -w / 2 || c.face == 1 && d.X > 0 && d.X < w / 2)
											{
												if (c.traj.X > 0 || c.traj.X < 0)
												{
													c.charAI.job = 3;
													c.charAI.attackType = 0;
													c.charAI.attackFrame = Rand.GetRandomFloat(0.5f, 2f);
												}
											}
										}

										// Push strength is 1 − |dx|/75. Example: dx 30 gives 0.6;
										// above 0.5, both characters' speeds toward each other are
										// zeroed, then each gets 1200 px/s pushing them apart.
										float val = d.X;
										if (val < 0) { val = -val; }

										val /= w / 2;
										val = 1f - val;
										if (d.X > 0)
										{
											if (val > 0.5f)
											{
												if (c.traj.X > 0)
												{
													c.traj.X = 0;
												}
												if (pChar.traj.X < 0)
												{
													pChar.traj.X = 0;
												}
											}

											c.traj.X += -val * r * Game1.frameTime;
											pChar.traj.X += val * r * Game1.frameTime;
										}
										else
										{
											if (val > 0.5f)
											{
												if (c.traj.X < 0)
												{
													c.traj.X = 0;
												}
												if (pChar.traj.X > 0)
												{
													pChar.traj.X = 0;
												}
											}

											c.traj.X += val * r * Game1.frameTime;
											pChar.traj.X += -val * r * Game1.frameTime;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the nearest live enemy, by horizontal plus vertical distance, or
		/// -1. Types 0 and 2–6 are ignored.
		/// </summary>
		public int DangerClose()
		{
			int foundIdx = -1;
			float dist = -1;

			for (int idx = 0; idx < CharMgr.maxChars; idx++)
			{
				Character eChar = CharMgr.character[idx];
				if (eChar.exists == true && eChar.team != c.team && eChar.spawnin <= 0)
				{
					MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[eChar.monsterIdx];

					switch (mDef.type)
					{
						case 0://humanoid:
							{
								continue;
							}
						case 1://npc:
							{
							} break;
						case 2://item:
							{
								continue;
							}
						case 3://flag:
							{
								continue;
							}
						case 4://merchant:
							{
								continue;
							}
						case 5://wyrm:
							{
								continue;
							}
						case 6://monument:
							{
								continue;
							}
					}

					Vector2 dP = eChar.loc - c.loc;
					if (dP.X < 0) { dP.X = -dP.X; }
					if (dP.Y < 0) { dP.Y = -dP.Y; }

					// Counts only within 250 px horizontally and within 50 px vertically when
					// grounded or 200 px when airborne; other states never count.
					if (dP.X < 250)
					{
						if (eChar.state == 0 && dP.Y < 50 || eChar.state == 1 && dP.Y < 200)
						{
							if (foundIdx == -1)
							{
								dist = dP.X + dP.Y;
								foundIdx = idx;
							}
							else
							{
								if (dP.X + dP.Y < dist)
								{
									dist = dP.X + dP.Y;
									foundIdx = idx;
								}
							}
						}
					}
				}
			}

			return foundIdx;
		}

		/// <summary>
		/// Slows horizontal speed to zero at 1500 px/s² without reversing it.
		/// </summary>
		private void ApplyFriction()
		{
			if (c.traj.X > 0)
			{
				c.traj.X -= Game1.frameTime * 1500;
				if (c.traj.X < 0)
				{
					c.traj.X = 0;
				}
			}
			if (c.traj.X < 0)
			{
				c.traj.X += Game1.frameTime * 1500;
				if (c.traj.X > 0)
				{
					c.traj.X = 0;
				}
			}
		}

		/// <summary>
		/// After a grounded move, decides between staying on ground, sticking to a ledge or
		/// platform, being stopped at an edge, or falling.
		/// </summary>
		private void CheckFalloff(Vector2 pLoc)
		{
			int colBottom = CharCols.GetGroundCol(c);

			MonsterDef mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

			// Ground is probed 30 px below the feet, or above them when upside down.
			float testPad = 30;

			if (c.buffs.GetUpsideDown())
			{
				testPad = -testPad;
			}

			// A platform rider is updated by its platform. If the platform lets go and there is no
			// ground under either side, the character falls with at least 200 px/s of horizontal
			// speed when already moving.
			if (c.platform > -1)
			{
				MapMgr.entityMgr.platform[c.platform].UpdateCharacter(c, pLoc, MapMgr.Map());
				if (c.platform == -1)
				{
					if (!CharCols.TestCol(c.loc + new Vector2(-20, testPad), true, 0))
					{
						if (!CharCols.TestCol(c.loc + new Vector2(20, testPad), true, 0))
						{
							c.state = 1;
							c.traj.Y = -10;
							c.anim.SetAnimation("fly");
							dropFrame = 0.25f;
							if (c.traj.X < 0 && c.traj.X > -200)
							{
								c.traj.X = -200;
							}
							if (c.traj.X > 0 && c.traj.X < 200)
							{
								c.traj.X = 200;
							}
						}
					}
				}
				return;
			}

			// These tile codes snap Y to the ledge height and end the check.
			switch (colBottom)
			{
				case 2:
				case 3:
				case 6:
				case 7:
				case 8:
				case 9:
					{
						c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
						return;
					}
			}

			// Steps onto a platform found at the feet.
			if (c.platform == -1)
			{
				int foundPlat = MapMgr.entityMgr.CheckPlatform(c, c.loc + new Vector2(0, -1), c.loc);
				if (foundPlat > -1)
				{
					c.platform = foundPlat;
					return;
				}
			}

			// No ground under either side: hits, rolls and staggers fall, with rolls capped at 500
			// px/s and hits switching to "fhit".
			if (!CharCols.TestCol(c.loc + new Vector2(-20, testPad), true, 0))
			{
				if (!CharCols.TestCol(c.loc + new Vector2(20, testPad), true, 0))
				{
					switch (c.anim.animName)
					{
						case "hit":
						case "lroll":
						case "roll":
						case "froll":
						case "mroll":
						case "stagger":
							{
								c.state = 1;
								c.traj.Y = -10;

								switch (c.anim.animName)
								{
									case "lroll":
									case "roll":
									case "mroll":
									case "froll":
										{
											if (c.traj.X > 500)
											{
												c.traj.X = 500;
											}
											if (c.traj.X < -500)
											{
												c.traj.X = -500;
											}
										} break;
									case "hit":
										{
											c.anim.SetAnimation("fhit");
										} break;
									default:
										{
											c.anim.SetAnimation("fly");
										} break;
								}

								if (c.traj.X < 0 && c.traj.X > -200)
								{
									c.traj.X = -200;
								}
								if (c.traj.X > 0 && c.traj.X < 200)
								{
									c.traj.X = 200;
								}
							} break;
						default:
							{
								// Running characters other than AI 2 fall too; everything else is
								// put back at its pre-move position, so it stops at the edge.
								if (mDef.GetRun(c))
								{
									if (mDef.ai != 2)
									{
										c.state = 1;
										c.traj.Y = -10;
										c.anim.SetAnimation("fly");
										if (c.traj.X < 0 && c.traj.X > -200)
										{
											c.traj.X = -200;
										}
										if (c.traj.X > 0 && c.traj.X < 200)
										{
											c.traj.X = 200;
										}
									}
									else
									{
										c.loc = pLoc;
									}
								}
								else
								{
									c.loc = pLoc;
								}
							} break;
					}
				}
			}

			// With ground missing on just one side, non-runners and AI 2 are pushed back inward at
			// least 100 px/s and snapped. Example: X 140 with the left empty and right solid snaps
			// to tile 2 × 64 + 20 = 148. AI 2 also resets its attack.
			if (c.state == 0)
			{
				if (!CharCols.TestCol(c.loc + new Vector2(-30, testPad), true, 0) || !CharCols.TestCol(c.loc + new Vector2(30, testPad), true, 0))
				{
					if (!mDef.GetRun(c) || mDef.ai == 2)
					{
						switch (c.anim.animName)
						{
							case "stagger":
							case "lroll":
							case "roll":
							case "mroll":
							case "froll":
								{
								} break;
							default:
								{
									if (mDef.ai == 2)
									{
										c.charAI.attackType = 0;
										c.charAI.attackFrame = -0.5f;
									}

									if (!CharCols.TestCol(c.loc + new Vector2(-30, testPad), true, 0))
									{
										if (c.traj.X < 100)
										{
											c.traj.X = 100;
										}

										if (CharCols.TestCol(c.loc + new Vector2(30, testPad), true, 0))
										{
											int inc = (int)((c.loc.X + 30) / 64);
											float goal = (inc * 64) + 20;
											if (c.loc.X < goal)
											{
												c.loc.X = goal;
											}
										}
									}
									if (!CharCols.TestCol(c.loc + new Vector2(30, testPad), true, 0))
									{
										if (c.traj.X > -100)
										{
											c.traj.X = -100;
										}

										if (CharCols.TestCol(c.loc + new Vector2(-30, testPad), true, 0))
										{
											int inc = (int)((c.loc.X - 30) / 64);
											float goal = ((inc + 1) * 64) - 20;
											if (c.loc.X > goal)
											{
												c.loc.X = goal;
											}
										}
									}
								}
								break;
						}
					}
				}
			}



			// Blinking tiles 90–97 drop the character when their phase is 0.
			if (c.state == 0)
			{
				colBottom = CharCols.GetCol(c.loc + new Vector2(0, 4));
				switch (colBottom)
				{
					case 90:
					case 91:
					case 92:
					case 93:
					case 94:
					case 95:
					case 96:
					case 97:
						{
							bool fall = false;
							switch (colBottom)
							{
								case 90: { fall = BlinkPlatMgr.mainBlinkPhase[0] == 0; } break;
								case 91: { fall = BlinkPlatMgr.mainBlinkPhase[1] == 0; } break;
								case 92: { fall = BlinkPlatMgr.quickBlinkPhase[0] == 0; } break;
								case 93: { fall = BlinkPlatMgr.quickBlinkPhase[1] == 0; } break;
								case 94: { fall = BlinkPlatMgr.quickBlinkPhase[2] == 0; } break;
								case 95: { fall = BlinkPlatMgr.quickBlinkPhase[3] == 0; } break;
								case 96: { fall = BlinkPlatMgr.quickBlinkPhase[4] == 0; } break;
								case 97: { fall = BlinkPlatMgr.quickBlinkPhase[5] == 0; } break;
							}

							if (fall)
							{
								c.traj.Y = 0;
								c.state = 1;
								c.anim.SetAnimation("fly");
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Takes stamina, allowing it to go as low as −staminaBurn: 10 with a burn of 30 ends at
		/// −20, and −25 ends at −30. At −40 nothing is taken.
		/// </summary>
		internal void BurnStamina(float staminaBurn, float staminaHold)
		{
			if (c.stamina > c.update.gSP)
			{
				c.update.gSP = c.stamina;
			}

			if (c.stamina > c.stats.GetMaxSP())
			{
				c.stamina = c.stats.GetMaxSP();
			}

			if (c.stamina >= -staminaBurn)
			{
				c.stamina -= staminaBurn;

				if (c.stamina < -staminaBurn)
				{
					c.stamina = -staminaBurn;
				}
			}

			// Player burns also add 0.25% of the burn to spCapDmg, or 0.1% with ring 29, while
			// spCapDmg is below half max SP.
			if (c.playerIdx > -1)
			{
				float mTmp = 0.0025f;

				if (c.stats.GetRingFlag(29))
				{
					mTmp = 0.001f;
				}

				float trueBurn = staminaBurn * mTmp;

				if (c.spCapDmg < c.stats.GetMaxSP() / 2)
				{
					c.spCapDmg += trueBurn;
				}
			}

			// The hold is overwritten, not extended; 0 lets regeneration resume next frame.
			c.staminaHold = staminaHold;
		}

		/// <summary>
		/// Positive damage lowers HP, adds to the running total shown with the bar, shows the bar
		/// for 1 s and flashes the character unless it is in a grab. The damage particle is added
		/// even for zero damage.
		/// </summary>
		internal void Damage(Vector2 loc, float p, int attackType)
		{
			if (p > 0)
			{
				ReduceHealth(p);

				if (showHP <= 0)
				{
					dmgVal = 0;
				}
				dmgVal += p;
				showHP = 1;

				if (c.grabbing <= -1 && c.grabbedBy <= -1)
				{
					hitR = 2;
					hitG = 2;
					hitB = 2;
					hitP = 3;
				}
			}

			ParticleManager.AddNormalParticle(127, loc, Vector2.Zero, p, 0, attackType, c.ID);
		}

		/// <summary>
		/// A character held for execution that would drop to 0 stays at 1 HP. Players also add 10%
		/// of the damage to hpCapDmg, or 5% with ring 28.
		/// </summary>
		public void ReduceHealth(float p)
		{
			float oVal = c.hp;
			c.hp -= p;

			if (oVal > 0 && c.hp <= 0)
			{
				if (c.grabbedByExe > -1)
				{
					c.hp = 1;
				}
			}

			if (c.playerIdx > -1)
			{
				float mTmp = 0.1f;

				if (c.stats.GetRingFlag(28))
				{
					mTmp = 0.05f;
				}

				c.hpCapDmg += p * mTmp;
			}
		}

		/// <summary>
		/// Moves to a spot from GetWarpVec, if one is found, and resets attackFrame.
		/// </summary>
		internal void Warp()
		{
			Vector2 v = GetWarpVec(false);

			
			if(v.X != -1 && v.Y != -1)
			{
				c.loc = v;
				c.charAI.attackFrame = -1;
			}
		}

		/// <summary>
		/// Looks for a standable spot near the AI target. It tries up to 10 random columns within 8
		/// tiles, each scanned through 16 rows above and below in a random direction. The spot must
		/// be a solid tile under an empty one on the same layer as this character. Returns (−1, −1)
		/// when nothing is found.
		/// </summary>
		public Vector2 GetWarpVec(bool lineOfSight)
		{
			Vector2 v = new Vector2(-1, -1);
			int layer = CharCols.GetLayer(c.loc + new Vector2(0, -4));

			// attackFrame is reset even when no spot is found.
			if (c.charAI != null)
			{
				c.charAI.attackFrame = -1;
				if (c.charAI.targetIdx > -1)
				{
					Character cEst = CharMgr.character[c.charAI.targetIdx];

					int gX = (int)(cEst.loc.X / 64);
					int gY = (int)(cEst.loc.Y / 32);

					int uY = 16;
					int dY = 16;

					int spread = 8;

					for (int idx = 0; idx < 10; idx++)
					{
						int testX = gX + Rand.GetRandomInt(-spread, spread);

						if (testX < 0 || testX >= MapMgr.Map().xUnits)
						{
							continue;
						}

						if (Rand.CoinToss(0.5f))
						{
							for (int idxY = gY + dY; idxY > gY - uY; idxY--)
							{
								// idxY > 0 keeps idxY − 1 in range. Example: column 5, row 20
								// gives (352, 608) before GetGround drops it onto the floor.
								if (idxY < MapMgr.map.yUnits && idxY > 0 && MapMgr.map.col[testX, idxY].col != 0 && MapMgr.map.col[testX, idxY - 1].col == 0 && MapMgr.map.col[testX, idxY - 1].layer == layer)
								{
									v = new Vector2(testX * 64 + 32, idxY * 32 - 32);
									v.Y = CharCols.GetGround(v);

									// With lineOfSight a spot counts only if it can be seen from
									// 16 px above the character; otherwise the scan continues.
									if (lineOfSight)
									{
										if (c.charAI.CheckLineOfSight(c.loc + new Vector2(0, -16), v + new Vector2(0, -16)))
										{
											return v;
										}
									}
									else
									{
										return v;
									}
								}
							}
						}
						else
						{
							for (int idxY = gY - uY; idxY < gY + dY; idxY++)
							{
								if (idxY < MapMgr.map.yUnits && idxY > 0 && MapMgr.map.col[testX, idxY].col != 0 && MapMgr.map.col[testX, idxY - 1].col == 0 && MapMgr.map.col[testX, idxY - 1].layer == layer)
								{
									v = new Vector2(testX * 64 + 32, idxY * 32 - 32);
									v.Y = CharCols.GetGround(v);

									if (lineOfSight)
									{
										if (c.charAI.CheckLineOfSight(c.loc + new Vector2(0, -16), v + new Vector2(0, -16)))
										{
											return v;
										}
									}
									else
									{
										return v;
									}
								}
							}
						}
					}
				}
			}

			return v;
		}

		/// <summary>
		/// True when the inventory holds any category-4 item whose catalog flags are 68.
		/// </summary>
		internal bool HasTorch()
		{
			Player p = c.GetPlayer();

			if (p != null)
			{
				for (int idx = 0; idx < p.playerInv.inventory.Length; idx++)
				{
					if (p.playerInv.inventory[idx] != null)
					{
						if (p.playerInv.inventory[idx].category == 4)
						{
							LootDef lDef = LootEdit.loot.LootCatalog.category[4].loot[p.playerInv.inventory[idx].catalogIdx];

							if (lDef.flags == 68)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each category-4 flag-68 item loses the frame time from its durability on this call.
		/// </summary>
		internal bool BurnTorch()
		{
			Player p = c.GetPlayer();

			if (p != null)
			{
				for (int idx = 0; idx < p.playerInv.inventory.Length; idx++)
				{
					if (p.playerInv.inventory[idx] != null)
					{
						if (p.playerInv.inventory[idx].category == 4)
						{
							LootDef lDef = LootEdit.loot.LootCatalog.category[4].loot[p.playerInv.inventory[idx].catalogIdx];

							if (lDef.flags == 68)
							{
								p.playerInv.inventory[idx].durability -= Game1.frameTime;

								// When one runs out it is removed. If RemoveConsumable returns
								// false, durability is refilled and true is returned; otherwise
								// false.
								if (p.playerInv.inventory[idx].durability <= 0)
								{
									if (p.playerInv.RemoveConsumable(idx, c, false))
									{
										return false;
									}
									else
									{
										p.playerInv.inventory[idx].durability = lDef.durability;
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}
	}
}
