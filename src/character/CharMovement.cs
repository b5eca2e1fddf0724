/*
 * Moves one Character by a displacement against the map's collision grid, then applies what the
 * new position triggers. Move handles the X axis first, then coop and layer rules, then the Y
 * axis, then zone entry and wall clinging. Each axis is split into steps of at most 16 units, and
 * collision codes are probed through CharCols at every step. A blocked step copies pLoc back into
 * c.loc, so every step of that axis taken in this call is undone, not just the last one. Y
 * stepping runs only while state is 1 and can call Land or JumpOnLadder. Land picks fall damage
 * and the landing animation, and sets state 0 unless it bounces or staggers the character back
 * into the air.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.map.entities;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.player.dialog.levels;
using ProjectTower.audio;
using ProjectTower.gamestate;
using ProjectTower.steam;
using ProjectTower.gameservices;
using ProjectTower.gameservices.messages;

namespace ProjectTower.character
{
	// Extracted from Character to improve code quality
	public class CharMovement
	{
		/// <summary>
		/// The one character this instance moves; every position, trajectory, state and animation
		/// change in this class is made on it.
		/// </summary>
		private Character c;

		public CharMovement (Character c)
		{		
			this.c = c;
		}

		/// <summary>
		/// pLoc is the position that blocked steps are reset to. move is this call's displacement,
		/// applied to c.loc one slice at a time. Only c and the global managers are changed; the
		/// local copy of move is altered freely.
		/// </summary>
		public void Move (Vector2 pLoc, Vector2 move)
		{
			// Clears the whole trajectory in fast forward mode; the wall pre-checks just below can
			// still set traj.X to plus or minus 300.
			if (Game1.fastForwardMode) {
				c.traj = Vector2.Zero;

			}

			// Layer sampled 10 units above pLoc, before any movement; it is compared later with
			// the layer after the move to catch layer crossings.
			int layer1 = CharCols.GetLayer (pLoc + new Vector2 (0, -10));
			// sideW is the horizontal offset of the side probes and sideH the vertical offset of
			// the head probes. moveStep caps each slice, so a slice can't pass through a 32-unit
			// tall cell.
			float sideW = 20;
			float sideH = 80;
			float moveStep = 16;
			
			// Arena to confine the character to, taken from the main player's camera; the coop
			// player's arena is used instead when c is that player's character. It stays -1 when
			// neither is known, which turns off arena confinement.
			int arenaIdx = -1;
			Player mainPlayer = GameStateManager.GetMainPlayer ();
			if (mainPlayer != null) {
				arenaIdx = mainPlayer.camMgr.latestArenaIdx;
			}
			if (GameStateManager.coopPlayerIdx > -1) {
				Player coopPlayer = PlayerMgr.GetCoopPlayer ();
				if (coopPlayer != null && coopPlayer.charIdx == c.ID) {
					arenaIdx = coopPlayer.camMgr.latestArenaIdx;
				}
			}
			
			// yy (-110) and xx (-126) are probe heights for ledge and mantle checks. xxx adds 10
			// units of reach past sideW. dir flips every vertical probe offset while upside down.
			bool horzLoop = false;
			bool upsideDown = c.buffs.GetUpsideDown ();
			bool climbWall = false;
			Vector2 climbWallMove = pLoc;
			float yy = -95.0f - 15;
			float xx = yy - 16;
			float xxx = 10;
			float dir = 1;
			if (upsideDown) {
				dir = -1;
			}
			//x walking collision
			if (CharCols.TestCol (c.loc + new Vector2 (sideW, -10 * dir))) {
				if (c.traj.X > 0) {
					c.traj.X = 0;
				} else {
					c.traj.X = -300;
				}
			}
			if (CharCols.TestCol (c.loc + new Vector2 (-sideW, -10 * dir))) {
				if (c.traj.X < 0) {
					c.traj.X = 0;
				} else {
					c.traj.X = 300;
				}
			}
			// Slice example: move.X = 40 gives moveX 40 > 16, so steps = 1 + (int)2.5 = 3, and
			// each slice moves 13.33. A move of exactly 16 stays one step.
			if (move.X != 0) {
				int steps = 1;
				float moveX = Math.Abs (move.X);
				if (moveX > moveStep) {
					steps = 1 + (int)(moveX / moveStep);
				}

				move.X = move.X / steps;
				for (int i = 0; i < steps; i++) {
					// Ground code under the character before this slice moves it; the ground
					// switches below react to the tile the slice started on.
					int lastCol = CharCols.GetGroundCol (c);
					c.loc.X += move.X;
					//X-Walls
					if (arenaIdx > -1) {
						int newArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx (c);
						if (newArenaIdx != arenaIdx) {
							Vector2 gLoc = c.loc;
							c.loc = pLoc;
							int oldArenaTest = MapMgr.map.triggerMgr.GetActiveArenaIdx (c);
							c.loc = gLoc;
							if (newArenaIdx == -1 && oldArenaTest != -1)
								c.loc.X = pLoc.X;
						} else {
							// In the same arena, non-player, non-boss characters whose start point
							// lay outside every arena have X undone.
							if (c.playerIdx == -1 && !c.boss) {
								Vector2 gLoc2 = c.loc;
								c.loc = pLoc;
								int oldArenaTest2 = MapMgr.map.triggerMgr.GetActiveArenaIdx (c);
								c.loc = gLoc2;
								if (arenaIdx > -1 && oldArenaTest2 == -1) {
									c.loc.X = pLoc.X;
								}
							}
						}
					}
					// Sanctuary-bound characters, unless their AI already has job 4 with attack
					// type 43, can't walk out of layer 2. Such a step undoes X and sets job 4 at
					// jobFrame 4.
					if (c.sanctuaryIdx > -1) {
						if (c.charAI.job != 4 || c.charAI.attackType != 43) {
							if (layer1 == 2 && CharCols.GetLayer (c.loc + new Vector2 (0, -10)) != 2) {
								c.loc.X = pLoc.X;
								c.charAI.job = 4;
								c.charAI.jobFrame = 4;
							}
						}
					}
					//Ground Collision
					if (c.state == 0) {
						// Code 1 just below the feet and code 2 or 3 just above lifts the
						// character onto the ground found from 32 units higher.
						if (CharCols.GetCol (c.loc + new Vector2 (0, 4)) == 1) {
							int colUnder = CharCols.GetCol (c.loc + new Vector2 (0, -4));
							switch (colUnder) {
							case 2:
							case 3:
								c.loc.Y = CharCols.GetGround (new Vector2 (c.loc.X, c.loc.Y - 32));
								break;
							}	
						}
						// Standing on codes 2, 3, 6, 7, 8 or 9 keeps Y glued to the ledge surface
						// between pLoc and the new X.
						switch (lastCol) {
						case 2:
						case 3:
						case 6:
						case 7:
							c.loc.Y = CharCols.GetLedgeY (pLoc, c.loc);
							break;
						case 8:
						case 9:
							if (c.keys.keyDown) {
								// pick is the fraction across a 64-wide cell; loc.X = 200 gives
								// 3.125, so pick = 0.125. Holding down near the low edge (past
								// 0.75 moving left on 8, under 0.25 moving right on 9) nudges Y
								// down 2 before the ledge snap.
								float pick = c.loc.X / 64;
								pick -= (int)pick;
								if (move.X < 0 && lastCol == 8) {
									if (pick > 0.75f) {
										c.loc.Y += 2;
									}
								} else if (move.X > 0 && lastCol == 9) {
									if (pick < 0.25f) {
										c.loc.Y += 2;
									}
								}
							}
							c.loc.Y = CharCols.GetLedgeY (pLoc, c.loc);
							break;
						}
						// Crossing a 64-unit column boundary from one of these codes onto code 1
						// or 5 below snaps to the minimum Y. Upside down it snaps 32 lower.
						switch (lastCol) {
						case 2:
						case 3:
						case 6:
						case 7:
						case 8:
						case 9:
							if ((int)(c.loc.X / 64) != (int)(pLoc.X / 64)) {
								int col = CharCols.GetCol (c.loc + new Vector2 (0, -1));
								int col2 = CharCols.GetCol (c.loc + new Vector2 (0, 1));
								switch (col2) {
								case 1:
								case 5:
									c.loc.Y = CharCols.GetMinY (c.loc);
									if (upsideDown) {
										c.loc.Y += 32;
									}
									break;
								}
							}
							break;
						}
						// Crossing a column from code 0, 5, 8 or 9: moving right lifts onto code 2
						// always and onto code 6 only when deepPit holds. Moving left does the
						// same for codes 3 and 7.
						switch (lastCol) {
						case 0:
						case 5:
						case 8:
						case 9:
							if ((int)(c.loc.X / 64) != (int)(pLoc.X / 64)) {
								int upper = CharCols.GetCol (c.loc + new Vector2 (0, -1));
								int lower = CharCols.GetCol (c.loc + new Vector2 (0, 1));
								// deepPit is cleared only when down is held and the cell below
								// isn't empty, letting the character drop instead of being lifted
								// onto codes 6 or 7.
								bool deepPit = true;
								if (c.keys.keyDown) {
									if (lower != 0) {
										deepPit = false;
									}
								}
								if (c.loc.X > pLoc.X) {
									switch (upper) {
									case 2:
										c.loc.Y = CharCols.GetMinY (c.loc + new Vector2 (0, -1));
										break;
									case 6:
										if (deepPit) {
											c.loc.Y = CharCols.GetMinY (c.loc + new Vector2 (0, -1));
										}
										break;
									}
								} else {
									switch (upper) {
									case 3:
										c.loc.Y = CharCols.GetMinY (c.loc + new Vector2 (0, -1));
										break;
									case 7:
										if (deepPit) {
											c.loc.Y = CharCols.GetMinY (c.loc + new Vector2 (0, -1));
										}
										break;
									}
								}
							}
							break;
						}
					}
					// While grounded on codes 2 or 6 moving right, or 3 or 7 moving left,
					// matchState drops the foot-level wall probe, so walking into these codes
					// isn't read as a wall.
					bool matchState = false;
					if (c.state == 0) {
						switch (lastCol) {
						case 2:
						case 6:
							if (move.X > 0) {
								matchState = true;
							}
							break;
						case 3:
						case 7:
							if (move.X < 0) {
								matchState = true;
							}
							break;
						}
					}
					bool aerial = c.state == 1;
					
					aerial = false;
					// Three side probes at 10, 42 and 74 units up, mirrored by dir, decide whether
					// the slice hit a wall.
					if (move.X > 0) {
						if ((!matchState && CharCols.TestCol (c.loc + new Vector2 (sideW, -10 * dir), aerial)) ||
							CharCols.TestCol (c.loc + new Vector2 (sideW, -42 * dir), aerial) ||
							CharCols.TestCol (c.loc + new Vector2 (sideW, -74 * dir), aerial)) {
							// In the air, hitting code 2, 6 or 8 at the feet keeps traj.X while X
							// is still undone; any other hit zeroes traj.X.
							bool handleHit = false;
							if (c.state == 1) {
								int col;
								col = CharCols.GetCol (c.loc + new Vector2 (sideW, -10 * dir));
								switch (col) {
								case 2:
								case 6:
								case 8:
									handleHit = true;
									break;
								}
							}
							c.loc.X = pLoc.X;
							if (!handleHit) {
								c.traj.X = 0;
							}
							// A player character with runes[2] set, facing the wall, in fly, dfly,
							// hfly or dart, can cling to it. All five probes from 10 to 126 units
							// up must be solid one slice past pLoc.
							if (c.playerIdx > -1) {
								Player pc = c.GetPlayer ();
								if (pc != null && pc.runes [2] && c.face == 1) {
									string thisAnim = c.anim.animName;
									if (thisAnim == "fly" || thisAnim == "dfly" || thisAnim == "hfly" || thisAnim == "dart") {
										climbWallMove = pLoc + new Vector2 (move.X, 0);
										if (CharCols.TestCol (climbWallMove + new Vector2 (sideW, -10 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (sideW, -42 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (sideW, -74 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (sideW, yy * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (sideW, xx * dir))) {
											climbWall = true;
											break;
										}
									}
								}
							}
							// Any wall hit ends the slice loop, so the remaining slices are
							// dropped.
							break;
						}
					}
					// Left-hand mirror of the right wall check; cling needs face 0 and handleHit
					// applies to codes 3, 7 and 9.
					if (move.X < 0) {
						if ((!matchState && CharCols.TestCol (c.loc + new Vector2 (-sideW, -10 * dir), aerial)) ||
							CharCols.TestCol (c.loc + new Vector2 (-sideW, -42 * dir), aerial) ||
							CharCols.TestCol (c.loc + new Vector2 (-sideW, -74 * dir), aerial)) {
							bool handleHit = false;
							if (c.state == 1) {
								int col;
								col = CharCols.GetCol (c.loc + new Vector2 (-sideW, -10 * dir));
								switch (col) {
								case 3:
								case 7:
								case 9:
									handleHit = true;
									break;
								}
							}
							c.loc.X = pLoc.X;
							if (!handleHit) {
								c.traj.X = 0;
							}
							if (c.playerIdx > -1) {
								Player pc = c.GetPlayer ();
								if (pc != null && pc.runes [2] && c.face == 0) {
									string thisAnim = c.anim.animName;
									if (thisAnim == "fly" || thisAnim == "dfly" || thisAnim == "hfly" || thisAnim == "dart") {
										climbWallMove = pLoc + new Vector2 (move.X, 0);
										if (CharCols.TestCol (climbWallMove + new Vector2 (-sideW, -10 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (-sideW, -42 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (-sideW, -74 * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (-sideW, yy * dir)) &&
											CharCols.TestCol (climbWallMove + new Vector2 (-sideW, xx * dir))) {
											climbWall = true;
											break;
										}
									}
								}
							}
							break;
						}
					}
				}
			}
			// Sanctuary move (and Darchon return)
			if (c.playerIdx > -1 && GameStateManager.coopPlayerIdx > -1) {
				Player cp = PlayerMgr.GetCoopPlayer ();
				int layer2 = CharCols.GetLayer (c.loc + new Vector2 (0, -10));
				// When the main player's character steps into layer 23 from another layer, it is
				// held at pLoc. If the coop player's dialog is closed, that dialog opens on menu
				// 22.
				if (layer2 == 23 && layer1 != 23 && c.playerIdx == GameStateManager.mainPlayerIdx) {
					c.loc = pLoc;
					if (!cp.dialog.active) {
						Character bChar = CharMgr.GetPlayerCharacter (cp);
						// A dying coop partner is respawned on the ground at the main character's
						// spot. It then gets the main camera's scroll, zoom and arena, and
						// monsters are recreated.
						if (bChar.dyingFrame > 0) {
							Vector2 gLoc = c.loc;
							bChar.update.death.Respawn (cp);//will not unset dyingFrame
							bChar.loc = gLoc;
							bChar.loc.Y = CharCols.GetGround (gLoc);
							bChar.anim.SetAnimation ("rescuedgetup");
							
							cp.camMgr.scroll = mainPlayer.camMgr.scroll;
							cp.camMgr.zoom = mainPlayer.camMgr.zoom;
							cp.camMgr.latestArenaIdx = mainPlayer.camMgr.latestArenaIdx;
							MapMgr.CreateMonsters (false, true);
						}
						cp.dialog.Activate (22, -1);
						cp.playerInv.active = false;
						// The menu cost is values[0] of the entry in loot category 4 with flags
						// 91. The last such entry wins, and cost stays 0 if none matches.
						int cost = 0;
						LootEdit.LootDef[] lootRef = LootEdit.loot.LootCatalog.category [4].loot;
						for (int i = 0; i < lootRef.Length; i++) {
							LootEdit.LootDef ld = lootRef [i];
							if (ld.flags == 91) {
								cost = (int)ld.values [0];
							}
						}
						// menuLevel[22] is cast to BellTravelYouSure, so that slot must hold one.
						BellTravelYouSure bYouSure = (BellTravelYouSure)cp.dialog.menuMgr.menuLevel [22];
						bYouSure.Init (cp, cost, 2);
					}
				}
				
				// These rules are skipped while either player has the dark menu open.
				if (!mainPlayer.IsDarkMenuActive () && !cp.IsDarkMenuActive ()) {
					//No mismatched layers
					if (LayerTintCatalog.layerTintData [layer1].indoors != LayerTintCatalog.layerTintData [layer2].indoors) {
						if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.pvpMode) {
							//nothing changes if pvp mode because both can be in different layers
							c.loc = pLoc;
						} else {
							// When the main character crosses, a grabbed or grabbing partner holds
							// the main character at pLoc instead. Otherwise a partner that isn't
							// dying is moved to the main character.
							if (c.playerIdx == GameStateManager.mainPlayerIdx) {
								//if the moving char is main character then sync the non-moving char by copying the main char's last know
								//location that is mismatched (current layer loc)
								Character pChar = CharMgr.GetPlayerCharacter (cp);
								if (pChar.hp > 0 && (pChar.grabbedBy > -1 || pChar.grabbing > -1 || pChar.grabbingExe > -1 || pChar.grabbedByExe > -1)) {
									//grabbed characters are an exception...don't move them (as they'll be teleported by grab!)
									c.loc = pLoc;
								} else if (pChar.dyingFrame <= 0) {
									// Ignore dying darchon
									PlayerMgr.MoveCoopCharToMainChar (pChar, c);
								}
							} else {
								//if the moving char is not the main character then sync it with the main char's
								//last known location...if it's not a mismatched layer (last known location)
								//if it is mismatched then reset but we do not reset the main player char
								Character mChar = CharMgr.GetPlayerCharacter (mainPlayer);
								// When the partner moves, it is undone only if the main character
								// is alive and in a layer with a different indoors flag.
								if (mChar.hp > 0) {
									int otherLayer = CharCols.GetLayer (mChar.loc + new Vector2 (0, -10));		
									if (LayerTintCatalog.layerTintData [layer2].indoors != LayerTintCatalog.layerTintData [otherLayer].indoors) {
										c.loc = pLoc;
									}
								}
							}
						}
					}
				
					//no in any monitors (prevent coop from entering monitors)
					float bWidth = 0.01f;
					// Horizontal moves that would place the character in the outer 1% of the
					// screen are undone; on a 1920-wide screen that is past 1900.8 or below 19.2.
					if (c.loc.X > pLoc.X) {
						Vector2 newScreenLoc = MapEdit.ScrollManager.GetScreenLoc (c.loc, 0);
						if (newScreenLoc.X > MapEdit.ScrollManager.screenSize.X * (1 - bWidth)) {
							c.loc.X = pLoc.X;
						}
					}
					if (c.loc.X < pLoc.X) {
						Vector2 newScreenLoc = MapEdit.ScrollManager.GetScreenLoc (c.loc, 0);
						if (newScreenLoc.X < MapEdit.ScrollManager.screenSize.X * bWidth) {
							c.loc.X = pLoc.X;
						}
					}
				}
				
				// Stepping into layer 2 from another layer can rescue the partner. The partner's
				// character is picked when its dyingFrame exceeds 1, and the rescue happens only
				// if the mover is inside a sanctuary.
				if (layer2 == 2 && layer1 != 2) {
					int charIdx = -1;
					if (mainPlayer.ID == c.playerIdx) {
						Character pChar = CharMgr.GetPlayerCharacter (cp);
						if (pChar.dyingFrame > 1) {
							charIdx = pChar.ID;
						}
					} else {
						Character pChar = CharMgr.GetPlayerCharacter (mainPlayer);
						if (pChar.dyingFrame > 1) {
							charIdx = pChar.ID;
						}
					}
					if (charIdx > -1) {
						Character rescuedChar = CharMgr.character [charIdx];
						int repoSanctuary = MapMgr.sanctuaryMgr.GetSanctuaryIn (c);
						if (repoSanctuary > -1) {
							Player respawnPlayer = rescuedChar.GetPlayer ();
							if (respawnPlayer != null) {
								Player rPlayer;
								// rPlayer is the other player; the respawned player copies its
								// camera scroll and zoom.
								if (respawnPlayer.ID != GameStateManager.coopPlayerIdx) {
									rPlayer = PlayerMgr.GetCoopPlayer ();
								} else {
									rPlayer = PlayerMgr.GetMainPlayer ();
								}
								Vector2 newLoc = MapMgr.sanctuaryMgr.sanctuaries [repoSanctuary].loc;//sanctuary loc

								rescuedChar.update.death.Respawn (respawnPlayer);//will not unset dyingFrame
								rescuedChar.loc = newLoc;
								// The rescued character's loc was just set to the sanctuary, so
								// the ground is measured there.
								rescuedChar.loc.Y = CharCols.GetGround (CharMgr.character [charIdx].loc);
								rescuedChar.anim.SetAnimation ("rescuedgetup");
	
								respawnPlayer.camMgr.scroll = rPlayer.camMgr.scroll;
								respawnPlayer.camMgr.zoom = rPlayer.camMgr.zoom;
								MapMgr.CreateMonsters (false, true);
							}
						}
					}
				}
			}
			
			//Y moving
			if (c.state == 1) {
				// Vertical stepping runs only while airborne (state 1), using the same 16-unit
				// slicing as X.
				if (move.Y != 0) {
					int steps = 1;
					float moveY = move.Y;
					if (moveY < 0) {
						moveY = -moveY;
					}
					if (moveY > moveStep) {
						steps = 1 + (int)(moveY / moveStep);
					}

					move.Y = move.Y / steps;
					// Whether traj.Y was positive when the fall began; it is passed to the
					// collision probes for every slice.
					bool startTrajUp = c.traj.Y > 0;
					// The upside-down branch mirrors the normal one, with vertical offsets flipped
					// and 32 added after each GetMinY.
					if (upsideDown) {
						for (int i = 0; i < steps; i++) {
							c.loc.Y += move.Y;
							// Ledge grabs and mantles are only tried for characters whose monster
							// catalog type is 0.
							horzLoop = MonsterEdit.monsters.MonsterCatalog.catalog [c.monsterIdx].type == 0; 
							if (horzLoop) {
								if (move.X <= 0 && c.face == 0) {
									if (c.keys.keyLeftRun || c.keys.keyLeftWalk) {
										// Grab needs solid wall 110 units into the mirrored
										// direction, clear space at 126, and nothing directly
										// ahead of the body.
										if (CharCols.TestCol (c.loc + new Vector2 (-sideW - xxx, 95 + 15)) &&
											!CharCols.TestCol (c.loc + new Vector2 (-sideW - xxx, -xx)) &&
											!CharCols.TestCol (c.loc + new Vector2 (0, 95 + 15))) {
											// X snaps to the centre of the wall's cell: loc.X =
											// 100 gives (100 - 30) / 64 = 1, so X = 1.5 * 64 = 96.
											c.loc.X = ((int)((c.loc.X + (-sideW - xxx)) / 64) + 0.5f) * 64;
											c.loc.Y += 95 + 15;
											c.loc.Y = CharCols.GetMinY (c.loc);
											c.loc.Y += 32;
											if (c.traj.Y > 0) {
												c.anim.SetAnimation ("ledgeup");
											} else {
												c.anim.SetAnimation ("ledge");
											}
											QuakeManager.SetQuake (0.2f, c.loc);
											c.traj.X = 0;
											c.state = 0;
											break;
										}
									}
								}
								if (move.X >= 0 && c.face == 1) {
									if (c.keys.keyRightRun || c.keys.keyRightWalk) {
										if (CharCols.TestCol (c.loc + new Vector2 (sideW + xxx, 95 + 15)) &&
											!CharCols.TestCol (c.loc + new Vector2 (sideW + xxx, -xx)) &&
											!CharCols.TestCol (c.loc + new Vector2 (0, 95 + 15))) {
											c.loc.X = ((int)((c.loc.X + (sideW + xxx)) / 64) + 0.5f) * 64;
											c.loc.Y += 95 + 15;
											c.loc.Y = CharCols.GetMinY (c.loc);
											c.loc.Y += 32;
											if (c.traj.Y < 0) {
												c.anim.SetAnimation ("ledgeup");
											} else {
												c.anim.SetAnimation ("ledge");
											}
											QuakeManager.SetQuake (0.2f, c.loc);
											c.traj.X = 0;
											c.state = 0;
											break;
										}
									}
								}
								if (!upsideDown && c.keys.keyDown) {
									int platform = MapMgr.entityMgr.CheckPlatform (c, pLoc + new Vector2 (0, -yy), c.loc + new Vector2 (0, -yy));
									if (platform > -1) {
										c.platform = platform;
										if (c.traj.Y > 0) {
											c.anim.SetAnimation ("mledgeup");
										} else {
											c.anim.SetAnimation ("mledge");
										}
										QuakeManager.SetQuake (0.2f, c.loc);
										c.traj.X = 0;
										c.state = 0;
									} else if (CharCols.TestCol (c.loc + new Vector2 (0, -yy), true) &&
										!CharCols.TestCol (c.loc + new Vector2 (0, -yy)) &&
										!CharCols.TestCol (c.loc + new Vector2 (0, -xx), true)) {
										c.loc.Y -= yy;
										c.loc.Y = CharCols.GetMinY (c.loc);
										c.loc.Y += 32;
										if (c.traj.Y > 0) {
											c.anim.SetAnimation ("mledgeup");
										} else {
											c.anim.SetAnimation ("mledge");
										}
										QuakeManager.SetQuake (0.2f, c.loc);
										c.traj.X = 0;
										c.state = 0;
										break;
									}
								}
							}
							// Moving toward the inverted floor: solid at the feet lands, then
							// slope codes 2, 3, 6 or 7 re-snap Y to the ledge. A slope 24 units
							// ahead lands early.
							if (move.Y < 0) {
								if (CharCols.TestCol (c.loc, startTrajUp, c.update.dropFrame)) {
									Land (true);
									int col = CharCols.GetGroundCol (c);
									switch (col) {
									case 2:
									case 3:
									case 6:
									case 7:
										c.loc.Y = CharCols.GetLedgeY (c.loc, c.loc);
										break;
									}
									break;
								} else {
									int col = CharCols.GetCol (c.loc + new Vector2 (0, -24));
									switch (col) {
									case 2:
									case 3:
									case 6:
									case 7:
										c.loc.Y -= 24;
										Land (true);
										c.loc.Y = CharCols.GetLedgeY (c.loc, c.loc);
										break;
									}
								}
								// TestLedge between pLoc and the slice position lands without
								// snapping Y.
								if (CharCols.TestLedge (pLoc, c.loc, c)) {
									Land (false);
									break;
								}
							}
							// Head probes 80 units out on both sides hitting something undo Y and
							// end the loop.
							if (move.Y > 0) {
								if (CharCols.TestCol (c.loc + new Vector2 (-sideW, sideH), startTrajUp) ||
									CharCols.TestCol (c.loc + new Vector2 (sideW, sideH), startTrajUp)) {
									c.loc.Y = pLoc.Y;
									break;
								}
							}
						}
					} else {
						// Normal-gravity branch; a character whose fall is already deadly skips
						// ledge grabs.
						for (int i = 0; i < steps; i++) {
							c.loc.Y += move.Y;
							horzLoop = MonsterEdit.monsters.MonsterCatalog.catalog [c.monsterIdx].type == 0; 
							if (horzLoop && c.FallingDeath ()) {
								horzLoop = false;
							}
							if (horzLoop) {
								if (move.X <= 0 && c.face == 0) {
									if (c.keys.keyLeftRun || c.keys.keyLeftWalk) {
										// Left ledge grab: solid 110 above the left probe, clear
										// at 126, and open space above the head.
										if (CharCols.TestCol (c.loc + new Vector2 (-sideW - xxx, yy)) &&
											!CharCols.TestCol (c.loc + new Vector2 (-sideW - xxx, xx)) &&
											!CharCols.TestCol (c.loc + new Vector2 (0, yy))) {
											c.loc.X = ((int)((c.loc.X + (-sideW - xxx)) / 64) + 0.5f) * 64;
											c.loc.Y += yy;
											c.loc.Y = CharCols.GetMinY (c.loc);
											if (c.traj.Y < 0) {
												c.anim.SetAnimation ("ledgeup");
											} else {
												c.anim.SetAnimation ("ledge");
											}
											QuakeManager.SetQuake (0.2f, c.loc);
											c.traj.X = 0;
											c.state = 0;
											break;
										} else {
											// Fallback grab, not used while dropping through
											// (dropFrame > 0): try heights 40, 72 and 104 above
											// the feet at the left probe.
											bool found = false;
											for (int x = 0; x < 3; x++) {
												float checkYTest = x * 32;
												if (c.update.dropFrame <= 0) {
													int col = CharCols.GetCol (c.loc + new Vector2 (-sideW - xxx, -40 - checkYTest));
													// Codes 100 to 1099 map to rotWood entries; those
													// below phase 2 count as code 5.
													if (col >= 100 && col < 1100 
														&& MapMgr.entityMgr.rotWood [col - 100].phase < 2) {
														//treat as passable
														col = 5;
													}
													// Only codes 5, 6 and 7, or a blink platform code 90
													// to 97 whose phase is nonzero, go on to the
													// clearance test. Every other code continues to the
													// next height.
													switch (col) {
													case 5:
													case 6:
													case 7:
														break;
													default:
														if (
															(col != 90 || BlinkPlatMgr.mainBlinkPhase [0] == 0) &&
															(col != 91 || BlinkPlatMgr.mainBlinkPhase [1] == 0) &&
															(col != 92 || BlinkPlatMgr.quickBlinkPhase [0] == 0) &&
															(col != 93 || BlinkPlatMgr.quickBlinkPhase [1] == 0) &&
															(col != 94 || BlinkPlatMgr.quickBlinkPhase [2] == 0) &&
															(col != 95 || BlinkPlatMgr.quickBlinkPhase [3] == 0) &&
															(col != 96 || BlinkPlatMgr.quickBlinkPhase [4] == 0) &&
															(col != 97 || BlinkPlatMgr.quickBlinkPhase [5] == 0)
														) {
															continue;
														}
														break;
													}
													bool fail = false;
													// The cell 64 units back toward the body must be
													// clear at the chosen height and 32 above and below.
													// Any solid cell or code 6 or 7 fails.
													for (int y = -1; y < +2; y++) {
														if (CharCols.TestCol (c.loc + new Vector2 (-sideW - xxx + 64, -40 - checkYTest + (y * 32)), true)) {
															fail = true;
														} else {
															col = CharCols.GetCol (c.loc + new Vector2 (-sideW - xxx + 64, -40 - checkYTest + (y * 32)));
															switch (col) {
															case 6:
															case 7:
																fail = true;
																break;
															}
														}
														if (fail) {
															break;
														}
													}
													// Success snaps X to the cell centre and raises the
													// character by 40 plus the tested height. It then
													// sets the ledge animation and ends both loops.
													if (!fail) {
														c.loc.X = ((int)((c.loc.X + (-sideW - xxx)) / 64) + 0.5f) * 64;
														c.loc.Y -= 40 + checkYTest;
														c.loc.Y = CharCols.GetMinY (c.loc);
														if (c.traj.Y < 0) {
															c.anim.SetAnimation ("ledgeup");
														} else {
															c.anim.SetAnimation ("lledge");
														}
														QuakeManager.SetQuake (0.2f, c.loc);
														c.traj.X = 0;
														c.state = 0;
														found = true;
													}
												}
												if (found) {
													break;
												}
											}
											if (found) {
												break;
											}
										}
									}
								}
							}
							// Right-hand mirror of the left grab and its fallback, with the
							// clearance cell 64 units back to the left.
							if (horzLoop && move.X >= 0 && c.face == 1) {
								if (c.keys.keyRightRun || c.keys.keyRightWalk) {
									if (CharCols.TestCol (c.loc + new Vector2 (sideW + xxx, yy)) &&
										!CharCols.TestCol (c.loc + new Vector2 (sideW + xxx, xx)) &&
										!CharCols.TestCol (c.loc + new Vector2 (0, yy))) {
										c.loc.X = ((int)((c.loc.X + (sideW + xxx)) / 64) + 0.5f) * 64;
										c.loc.Y += yy;
										c.loc.Y = CharCols.GetMinY (c.loc);
										if (c.traj.Y < 0) {
											c.anim.SetAnimation ("ledgeup");
										} else {
											c.anim.SetAnimation ("ledge");
										}
										QuakeManager.SetQuake (0.2f, c.loc);
										c.traj.X = 0;
										c.state = 0;
										break;
									} else {
										bool found = false;
										for (int x = 0; x < 3; x++) {
											float checkYTest = x * 32;
											if (c.update.dropFrame <= 0) {
												int col = CharCols.GetCol (c.loc + new Vector2 (sideW + xxx, -40 - checkYTest));
												if (col >= 100 && col < 1100 
													&& MapMgr.entityMgr.rotWood [col - 100].phase < 2) {
													//treat as passable
													col = 5;
												}
												switch (col) {
												case 5:
												case 6:		
												case 7:		
													break;
												default:
													if (
														(col != 90 || BlinkPlatMgr.mainBlinkPhase [0] == 0) &&
														(col != 91 || BlinkPlatMgr.mainBlinkPhase [1] == 0) &&
														(col != 92 || BlinkPlatMgr.quickBlinkPhase [0] == 0) &&
														(col != 93 || BlinkPlatMgr.quickBlinkPhase [1] == 0) &&
														(col != 94 || BlinkPlatMgr.quickBlinkPhase [2] == 0) &&
														(col != 95 || BlinkPlatMgr.quickBlinkPhase [3] == 0) &&
														(col != 96 || BlinkPlatMgr.quickBlinkPhase [4] == 0) &&
														(col != 97 || BlinkPlatMgr.quickBlinkPhase [5] == 0)
													) {
														continue;
													}
													break;
												}
												bool fail = false;
												for (int y = -1; y < +2; y++) {
													if (CharCols.TestCol (c.loc + new Vector2 (sideW + xxx - 64, -40 - checkYTest + (y * 32)), true)) {
														fail = true;
													} else {
														col = CharCols.GetCol (c.loc + new Vector2 (sideW + xxx - 64, -40 - checkYTest + (y * 32)));
														switch (col) {
														case 6:
														case 7:
															fail = true;
															break;
														}
													}
													if (fail) {
														break;
													}
												}
												if (!fail) {
													c.loc.X = ((int)((c.loc.X + (sideW + xxx)) / 64) + 0.5f) * 64;
													c.loc.Y -= 40 + checkYTest;
													c.loc.Y = CharCols.GetMinY (c.loc);
													if (c.traj.Y < 0) {
														c.anim.SetAnimation ("ledgeup");
													} else {
														c.anim.SetAnimation ("lledge");
													}
													QuakeManager.SetQuake (0.2f, c.loc);
													c.traj.X = 0;
													c.state = 0;
													found = true;
												}
											}
											if (found) {
												break;
											}
										}
										if (found) {
											break;
										}
									}
								}
							}
							// Holding up can catch an entity platform 110 above. That sets
							// c.platform and grounds the character but keeps slicing.
							if (horzLoop && !upsideDown && c.keys.keyUp) {
								int platform = MapMgr.entityMgr.CheckPlatform (c, pLoc + new Vector2 (0, yy), c.loc + new Vector2 (0, yy));
								if (platform > -1) {
									c.platform = platform;
									if (c.traj.Y < 0) {
										c.anim.SetAnimation ("mledgeup");
									} else {
										c.anim.SetAnimation ("mledge");
									}
									QuakeManager.SetQuake (0.2f, c.loc);
									c.traj.X = 0;
									c.state = 0;
								} else if (CharCols.TestCol (c.loc + new Vector2 (0, yy), true) &&
									!CharCols.TestCol (c.loc + new Vector2 (0, yy)) && 
									!CharCols.TestCol (c.loc + new Vector2 (0, xx), true)) {
									int upperCol = CharCols.GetCol (c.loc + new Vector2 (0, yy));
									// A code 2 or 3 target stops the slice loop without mantling;
									// otherwise the character is lifted 110 and set on the ground
									// there.
									if (upperCol == 2 || upperCol == 3) {
										break;
									}
									c.loc.Y += yy;
									c.loc.Y = CharCols.GetMinY (c.loc);
									if (c.traj.Y < 0) {
										c.anim.SetAnimation ("mledgeup");
									} else {
										c.anim.SetAnimation ("mledge");
									}
									QuakeManager.SetQuake (0.2f, c.loc);
									c.traj.X = 0;
									c.state = 0;
									break;
								}
							}
							// Holding up over ladder codes 10 or 11, once noladderFrame has run
							// out, tries to mount. On success the local move.X is zeroed and the
							// loop ends.
							if (horzLoop && c.keys.keyUp && c.update.noladderFrame <= 0) {
								int col = CharCols.GetCol (c.loc);
								if (col == 11 || col == 10) {
									if (JumpOnLadder (col)) {
										move.X = 0;
										break;
									}
								}
							}
							// Falling: solid at the feet lands and snaps to ledge codes. A slope
							// 24 units below lands early; codes 6 and 7 only do so when not
							// dropping through.
							if (move.Y > 0) {
								if (CharCols.TestCol (c.loc, startTrajUp, c.update.dropFrame)) {
									Land (true);
									int col = CharCols.GetGroundCol (c);
									switch (col) {
									case 2:
									case 3:
									case 6:
									case 7:
										c.loc.Y = CharCols.GetLedgeY (c.loc, c.loc);
										break;
									}
									break;
								} else {
									int col = CharCols.GetCol (c.loc + new Vector2 (0, -24));
									switch (col) {
									case 2:
									case 3:
										c.loc.Y -= 24;
										Land (true);
										c.loc.Y = CharCols.GetLedgeY (c.loc, c.loc);
										break;
									case 6:
									case 7:
										if (c.update.dropFrame <= 0) {
											c.loc.Y -= 24;
											Land (true);
											c.loc.Y = CharCols.GetLedgeY (c.loc, c.loc);
										}
										break;
									}
								}
								if (CharCols.TestLedge (pLoc, c.loc, c)) {
									Land (false);
									break;
								}
							}
							// Rising into a ceiling at head height on either side undoes Y for the
							// rest of the move.
							if (move.Y < 0) {
								//top
								if (CharCols.TestCol (c.loc + new Vector2 (-sideW, -sideH), startTrajUp) ||
									CharCols.TestCol (c.loc + new Vector2 (sideW, -sideH), startTrajUp)) {
									c.loc.Y = pLoc.Y;
									break;
								}
							}
						}
					}
				}
			}
			// Zone entry applies to every player character except the coop player's. On a change
			// of area, the flag "zone_ent_" plus the index marks whether it was seen before.
			if (c.playerIdx > -1) {
				Player p = c.GetPlayer ();
				if (p != null && p.ID != GameStateManager.coopPlayerIdx) {
					int areaIdx = MapMgr.map.triggerMgr.GetAreaIdx (c);
					if (areaIdx > -1 && areaIdx != p.zoneEnter) {
						// Example: entering area 5 for the first time adds "zone_ent_5" and sets
						// zoneEnterFirstTime. Leaving for area 6 and coming back finds the flag,
						// so it is false.
						if (p.flags.Contains ("zone_ent_" + areaIdx)) {
							p.zoneEnterFirstTime = false;
						} else {
							p.zoneEnterFirstTime = true;
							p.flags.Add ("zone_ent_" + areaIdx);
						}
						p.zoneEnter = areaIdx;
						p.zoneEnterFrame = 3;
						//Sanctuaries mark discovery
						p.SetSanctuaryBonuses (p.zoneEnter);
						if (GameStateManager.coopPlayerIdx > -1) {
							PlayerMgr.GetCoopPlayer ().SetSanctuaryBonuses (p.zoneEnter);
						}
						//Steam Telemetry
						SteamServiceMgr.newArea = true;
						//Message Bottle Checks (not here, startup game and reset game)
						BottleMessageMgr.SetSeen ();
					}
				}
			}
			// Wall cling set during X stepping is skipped over codes 16 to 19 at the body. It is
			// also dropped by returning if the animation is no longer a flying one.
			if (climbWall) {
				switch (CharCols.GetCol (c.loc + new Vector2 (0, -10))) {
				case 16:
				case 17:
				case 18:
				case 19:
					break;
				default:
					string thisAnim = c.anim.animName;
					if (thisAnim != "fly" && thisAnim != "dfly" && thisAnim != "hfly" && thisAnim != "dart") {
						return;
					}
					// The character is pressed against the wall side of the cell: climbWallMove.X
					// = 150 gives cell 2, so X = 128 + 44 = 172 facing right or 148 facing left.
					if (c.face == 1) {
						c.loc.X = (int)(climbWallMove.X / 64) * 64 + (64 - sideW);
					} else {
						c.loc.X = (int)(climbWallMove.X / 64) * 64 + sideW;
					}
					c.anim.SetAnimation ("wall");
					
					//wall climb gonna break feather/dart buffs which go off ground contact
					if (c.buffs.GetUpsideDown ()) {
						// lastGroundedLoc moves to the cling point only if that point is higher,
						// smaller Y normally and larger Y upside down.
						if (c.loc.Y > c.update.lastGroundedLoc.Y) {
							c.update.lastGroundedLoc = c.loc;
						}
					} else {
						if (c.loc.Y < c.update.lastGroundedLoc.Y) {
							c.update.lastGroundedLoc = c.loc;
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Mounts a ladder whose code 10 or 11 continues two rows above the character. It returns
		/// true after setting the ladder animation, X, face and Y. It returns false without
		/// changing anything if no ladder continues above, or if no non-ladder cell is found below.
		/// </summary>
		public bool JumpOnLadder (int gCol)
		{
			//get top of ladder
			int xUnit = (int)(c.loc.X / 64);
			// Rows are 32 units tall and columns 64 wide; yUnit must be above 1 so the row two
			// above exists.
			int yUnit = (int)(c.loc.Y / 32);
			if (yUnit > 1) {
				if (MapMgr.map.col [xUnit, yUnit - 2].col == 11 || MapMgr.map.col [xUnit, yUnit - 2].col == 10) {
					int step = -1;
					// Scans down at most 100 rows for the first cell that isn't a ladder; rows
					// past the map bottom are skipped, leaving step at -1.
					for (int i = 0; i < 100; i++) {
						if (yUnit + i < MapMgr.map.yUnits) {
							int ladderCol = CharCols.GetColOfGridCell (xUnit, yUnit + i);
							if (ladderCol != 11 && ladderCol != 10) {
								step = i;
								break;
							}
						}
					}
					if (step != -1) {
						c.anim.SetAnimation ("ladder");
						if (gCol == 11) {
							c.loc.X = xUnit * 64;
							c.face = 0;
						} else {
							c.loc.X = (xUnit + 1) * 64;
							c.face = 1;
						}
						c.traj.X = 0;
						// Y lands on a row an even number of rows above that cell: yUnit 10 with
						// step 3 gives row 11, Y = 352, and step 2 gives row 10, Y = 320.
						c.loc.Y = (yUnit + step % 2) * 64 * 0.5f;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grounds c after a fall: optionally snaps Y to the floor, applies fall damage or death
		/// from the ground code 10 units below, then picks a landing animation. Callers run it
		/// inside Move's Y loop and then break out of it.
		/// </summary>
		public void Land (bool setLoc)
		{
			if (setLoc) {
				c.loc.Y = CharCols.GetMinY (c.loc);
			}
			int gCol = CharCols.GetCol (c.loc + new Vector2 (0, 10));
			// Upside down, standing inside code 1 pushes the character 32 further along.
			if (c.buffs.GetUpsideDown ()) {
				int gCol2 = CharCols.GetCol (c.loc);
				if (gCol2 == 1) {
					c.loc.Y += 32;
				}
			}
			c.stats.PlayStep ();
			c.update.leapGoal = Vector2.Zero;
			for (int i = 0; i < 5; i++) {
				ParticleManager.AddNormalParticle (2, c.loc + Rand.GetRandomVec2 (-50, 50, -10, 0), Rand.GetRandomVec2 (-50, 50, -50, 0), Rand.GetRandomFloat (0.5f, 1));
			}
			int landImpact = 0;
			if (c.playerIdx > -1) {
				// Player characters: a deadly fall or ground code 4 kills, except on codes 5, 6, 7
				// or 100 to 1099. There the fall costs 49% of max HP instead.
				if (c.FallingDeath () || gCol == 4) {
					if (c.playerIdx > -1) {
						c.GetPlayer ().hitVibration = 1;
					}
					bool survive;
					switch (gCol) {
					case 5:
					case 6:
					case 7:
						survive = true;
						break;
					default:
						survive = gCol >= 100 && gCol < 1100;
						break;
					}
					if (survive) {
						// The surviving character is sent back into the air at traj (0, 800) with
						// dropFrame 0.5. That lets it pass through the surface, and
						// lastGroundedLoc moves 900 lower. It returns before state 0 is set.
						c.update.ReduceHealth (c.stats.GetMaxHP () * 0.49f);
						//not to death (just a bit of pain and stun)
						Sound.Play3DSound ("crunch", c.loc);
						c.update.lastGroundedLoc.Y += 900;
						c.anim.SetAnimation ("jstagger");
						c.state = 1;
						c.traj = new Vector2 (0, 800);
						c.update.dropFrame = 0.5f;
						return;
					}
					//Die
					Sound.Play3DSound ("crunch", c.loc);
					// Death clears lastHitBy, zeroes hp and leaves the character grounded in the
					// hitlanddie animation.
					c.lastHitBy = -1;
					c.hp = 0;
					c.anim.SetAnimation ("hitlanddie");
					c.state = 0;
					return;
				} else if (c.FallingMajorPain ()) {
					if (c.playerIdx > -1) {
						c.GetPlayer ().hitVibration = 0.5f;
					}
					c.update.ReduceHealth (c.stats.GetMaxHP () * 0.49f);
					if (c.hp <= 0) {
						if (c.playerIdx > -1) {
							c.GetPlayer ().hitVibration = 1;
						}
						Sound.Play3DSound ("crunch", c.loc);
						c.lastHitBy = -1;
						c.anim.SetAnimation ("hitlanddie");
						c.state = 0;
						return;
					}
					landImpact = 2;
				} else if (c.FallingPain ()) {
					if (c.playerIdx > -1) {
						c.GetPlayer ().hitVibration = 0.25f;
					}
					c.update.ReduceHealth (c.stats.GetMaxHP () * 0.25f);
					if (c.hp <= 0) {
						if (c.playerIdx > -1) {
							c.GetPlayer ().hitVibration = 1;
						}
						Sound.Play3DSound ("crunch", c.loc);
						c.lastHitBy = -1;
						c.anim.SetAnimation ("hitlanddie");
						c.state = 0;
						return;
					}
					landImpact = 1;
				}
			} else {
				// Non-player characters die on a deadly fall or code 4, using die when they have
				// no hitlanddie animation.
				if (c.FallingMonsterDeath () || gCol == 4) {
					Sound.Play3DSound ("crunch", c.loc);
					c.hp = 0;
					if (c.anim.CheckAnim ("hitlanddie") > -1) {
						c.anim.SetAnimation ("hitlanddie");
					} else {
						c.anim.SetAnimation ("die");
					}
					c.state = 0;
					return;
				}
			}
			// Read before any animation change; landing variants of attacks write it back after
			// switching.
			int swipeCount = c.update.hitSwipeCount;
			// Grabbed characters keep their current animation.
			if (c.grabbedBy <= -1) {
				string thisAnim = c.anim.animName;
				switch (thisAnim) {
				case "gibbed":
				case "gibcap":
					break;
				// Airborne hit animations become hitland, halve traj.X and throw dust offset along
				// the slide.
				case "jhit":
				case "jmid":
				case "jfall":
				case "jlift":
				case "jspin":
				case "jstagger":
					c.anim.SetAnimation ("hitland");
					c.traj.X *= 0.5f;
					for (int i = 0; i < 5; i++) {
						ParticleManager.AddNormalParticle (2, c.loc + Rand.GetRandomVec2 (c.traj.X * 0.01f, c.traj.X * 0.1f, -10, 0), Rand.GetRandomVec2 (-50, 50, -50, 0), Rand.GetRandomFloat (0.5f, 1));
					}
					break;
				case "spinatk":
					// Each landing adds 400 toward the facing side. traj.X 1200 reaches 1600 and
					// lands; 800 reaches 1200, which bounces up at -600 and returns while still
					// airborne.
					c.traj.X += (c.face == 1 ? 1 : -1) * 400;
					if (c.traj.X > 1500 || c.traj.X < -1500) {
						//LANDING
						c.anim.SetAnimation ("spinatkland");
						c.update.hitSwipeCount = swipeCount;
						QuakeManager.SetQuake (0.5f, c.loc);
					} else {
						//BOUNCE
						Sound.Play3DSound ("crashbig", c.loc);
						for (int i = 0; i < 5; i++) {
							ParticleManager.AddNormalParticle (20, c.loc, Rand.GetRandomVec2 (-10, 10, -500, 0), Rand.GetRandomFloat (1, 2));
						}
						ParticleManager.AddNormalParticle (30, c.loc, new Vector2 ((c.face - 0.5f) * 1600, 0), 0.25f);	
						c.anim.SetAnimation ("spinatk");
						c.traj.Y = -600;
						c.state = 1;
						return;
					}
					break;
				// Strong air attacks switch to their "land" variant, keep the swipe count and
				// shake the screen.
				case "fstrong":
					c.anim.SetAnimation ("fstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "gfspin":
					c.anim.SetAnimation ("gfspinland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fpstrong":
					c.anim.SetAnimation ("fpstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fdpstrong":
					c.anim.SetAnimation ("fdpstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "dfstrong":
					c.anim.SetAnimation ("dfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "gdfstrong":
					c.anim.SetAnimation ("gdfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "dfastrong":
					c.anim.SetAnimation ("dfastrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "dfmstrong":
					c.anim.SetAnimation ("dfmstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "dhfstrong":
					c.anim.SetAnimation ("dhfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "frstrong":
					c.anim.SetAnimation ("frstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "drfstrong":
					c.anim.SetAnimation ("drfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fhstrong":
					c.anim.SetAnimation ("fhstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "rfstrong":
					c.anim.SetAnimation ("rfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "festrong":
					c.anim.SetAnimation ("festrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fxstrong":
					c.anim.SetAnimation ("fxstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "defstrong":
					c.anim.SetAnimation ("defstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "dxfstrong":
					c.anim.SetAnimation ("dxfstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fmstrong":
					c.anim.SetAnimation ("fmstrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				case "fastrong":
					c.anim.SetAnimation ("fastrongland");
					c.update.hitSwipeCount = swipeCount;
					QuakeManager.SetQuake (0.5f, c.loc);
					break;
				// Blocking animations land as blockland unless the fall marked a hard or heavy
				// impact.
				case "blockfly":
				case "flyblockin":
				//keep the blocking animation for crest/armor dart
					switch (landImpact) {
					case 0:
						c.anim.SetAnimation ("blockland");
						break;
					case 1:
						Sound.Play3DSound ("crunch", c.loc);
						c.anim.SetAnimation ("hardland");
						QuakeManager.SetQuake (0.2f, c.loc);
						break;
					case 2:
						Sound.Play3DSound ("crunch", c.loc);
						c.anim.SetAnimation ("heavyland");
						QuakeManager.SetQuake (0.4f, c.loc);
						break;
					}
					break;
				default:
					switch (landImpact) {
					case 0:
						c.anim.SetAnimation ("land");
						break;
					case 1:
						Sound.Play3DSound ("crunch", c.loc);
						c.anim.SetAnimation ("hardland");
						QuakeManager.SetQuake (0.2f, c.loc);
						break;
					case 2:
						Sound.Play3DSound ("crunch", c.loc);
						c.anim.SetAnimation ("heavyland");
						QuakeManager.SetQuake (0.4f, c.loc);
						break;
					}
					break;
				}
			}
			// Every landing that reaches here ends grounded.
			c.state = 0;
			// The step effect plays only on soft landings.
			if (landImpact == 0) {
				c.trigs.effects.MakeStep (c, c.loc);
			}
		}

	}
}
