/*
 * Provides the tile-grid collision queries that characters use, plus character-versus-character
 * pushing and the player's interact action. Every position query turns a world point into a cell
 * of MapMgr's map grid, which is 64 wide by 32 high, and reads that cell's col code. TestCol
 * decides whether a point is solid, and GetMinY turns a cell into a surface height. GetGround,
 * GetNearestGround, TestEnd and TestFalloff build on those two. CheckCharCols and CheckInteraction
 * read and write shared Character fields such as traj, anim, grabbing and grabbedByExe, so the
 * order in which callers run them within a frame matters.
 */
namespace ProjectTower.character {
	using LootEdit.loot;

	using MapEdit.map;
	using MonsterEdit.monsters;

	using ProjectTower.gamestate;
	using ProjectTower.map;
	using ProjectTower.map.entities;
	using ProjectTower.player;
	using ProjectTower.player.dialog;
	using ProjectTower.player.dialog.levels;
	using ProjectTower.sanctuary;

	using System;

	using Microsoft.Xna.Framework;


	public class CharCols {
		/// <summary>
		/// Returns the col code of the grid cell holding v, or 0 outside the map. For example,
		/// (200, 70) maps to cell (3, 2).
		/// </summary>
		public static int GetCol(Vector2 v) {
			Map  map  = MapMgr.GetMap();

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);

			float xx = (v.X-tX*64f)/64f;
			float yy = (v.Y-tY*32f)/32f;

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {
				return map.col[tX,tY].col;
			}

			return 0;
		}

		/// <summary>
		/// Same cell lookup as GetCol, but returns the cell's layer value, again 0 outside the map.
		/// </summary>
		public static int GetLayer(Vector2 v) {
			Map  map  = MapMgr.GetMap();

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);

			float xx = (v.X-tX*64f)/64f;
			float yy = (v.Y-tY*32f)/32f;

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {
				return map.col[tX,tY].layer;
			}

			return 0;
		}

		/// <summary>
		/// Pushes character c sideways away from overlapping characters by changing traj.X on one
		/// or both of them. c is skipped entirely if it is ethereal, dying, spawning, running away,
		/// of a skipped monster type, hovering, in state 2, an NPC, or a sanctuary character on job
		/// 4.
		/// </summary>
		public static void CheckCharCols(Character c) {
			if (c.ethereal)     { return; }
			if (c.dyingFrame>0) { return; }
			if (c.spawnin>0)    { return; }

			if (c.charAI.job == CharAI.JOB_ATTACK && c.charAI.attackType == CharAI.ATTACK_RUN_AWAY) { return; }

			MonsterDef mon = MonsterCatalog.catalog[c.monsterIdx];
			if (mon.type == 2) { return; }
			if (mon.type == 8 && c.anim.animName == "chest") { return; }
			if (mon.type == 3 || mon.type == 5 || mon.type == 6 || mon.type == 4 || mon.hover || c.state == 2) { return; }

			if (c.npcIdx > -1) { return; }

			if (c.sanctuaryIdx > -1 && c.charAI.job == 4) { return; }

			bool jumpAttack = false;

			// While c plays one of the roll animations, giants do not use their rectangle push,
			// and the box test below applies instead.
			string jaName = c.anim.animName;
			if (jaName == "lroll" || jaName == "mroll" || jaName == "froll" || jaName == "roll") {
				jumpAttack = true;
			}

			// Each other character must pass a chain of filters before any push: it exists and is
			// solid, no execution grab joins the pair, players and NPCs are kept apart, and
			// players only push each other in pvp mode.
			for (int i=0; i<CharMgr.maxChars; i++) {
				Character c2 = CharMgr.character[i];

				if (c2.exists && i != c.ID && !c2.ethereal && c2.spawnin <= 0 && c2.dyingFrame <= 0) {

					if (c2.npcIdx <= -1 || c.playerIdx <= -1) {
						if (c2.grabbedByExe != c.ID || c.grabbingExe != c2.ID) {
							if (c.grabbedByExe != c2.ID || c2.grabbingExe != c.ID) {

								if (c.npcIdx <= -1 || c2.playerIdx <= -1) {

									if (c2.playerIdx <= -1 || c.playerIdx <= -1 || GameStateManager.pvpMode) {
										if (c2.npcIdx <= -1) {

											if (c2.sanctuaryIdx <= -1 || c2.charAI.job != 4) {


												// Monsters

												float force = 2000.0f;
												bool cCP = true;

												// v is c2's offset from c. Upside-down characters
												// shift it by 110 vertically so their bodies line up
												// with upright ones.
												Vector2 v = c2.loc - c.loc;
												if (c2.buffs.GetUpsideDown()) {
													v.Y += 110;
												}
												if (c.buffs.GetUpsideDown()) {
													v.Y -= 110;
												}

												float wide = 150;
												float high = 100;

												MonsterDef m = MonsterCatalog.catalog[c2.monsterIdx];
												// The other character must also be a pushable kind,
												// and must not be holding c through a grab.
												if (m.type != 2 && !(m.type == 8 && c2.anim.animName == "chest") && m.type != 3 && m.type != 4 && m.type != 5 && m.type != 6 && !m.hover && c2.state != 2 && c2.grabbing != c.ID) {

													// For a giant, its rects decide the overlap: the
													// sign of ds gives the side, and its size gives the
													// depth. For example, ds = 0.3 becomes 0.7. Velocity
													// pointing into the giant is zeroed, a small nudge
													// is added, and the result is clamped to ±500.
													if (m.giant && !jumpAttack) {
														float ds = c2.rects.CheckCol(c);
														if (ds != 0) {
															if (ds > 0) {
																ds = 1-ds;
																if (c.traj.X < 0) { c.traj.X = 0; }
																if (c.traj.X < 100) {
																	c.traj.X += Game1.frameTime*800;
																}
															}
															if (ds < 0) {
																ds = -1-ds;
																if (c.traj.X > 0) { c.traj.X = 0; }
																if (c.traj.X > -100) {
																	c.traj.X -= Game1.frameTime*800;
																}
															}
															c.traj.X += ds*force*Game1.frameTime*8;

															if (c.traj.X >  500) { c.traj.X =  500; }
															if (c.traj.X < -500) { c.traj.X = -500; }
														}

													} 
													else if (v.X > -wide/2 && v.X < wide/2 && v.Y > -high && v.Y < high && cCP) {
														if (c2.team == c.team) {
															// When same-team characters touch while c is moving,
															// c's AI switches to a slash attack with a random
															// attack delay between 0.5 and 2.
															if (c.face == 0 && (v.X < 0 && v.X > -wide/2) || (c.face == 1 && (v.X > 0 && v.X < wide/2))) {
																if (c.traj.X > 0 || c.traj.X < 0) {
																	c.charAI.job = CharAI.JOB_ATTACK;
																	c.charAI.attackType = CharAI.ATTACK_SLASH;
																	c.charAI.attackFrame = Rand.GetRandomFloat(0.5f, 2);
																}
															}
														}

														// ds is 1 when the centres meet and 0 at the box
														// edge. For example, v.X = 30 gives 1 - 30/75 = 0.6.
														// Above 0.5, each character's velocity toward the
														// other is zeroed first. Then the pair are pushed
														// apart symmetrically by ds*2000*frameTime.
														float ds = v.X;
														if (ds < 0) { ds = -ds; }
														ds /= wide/2;
														ds = 1-ds;


														if (v.X > 0) {
															if(ds>0.5) { if (c.traj.X > 0) { c.traj.X = 0; } if (c2.traj.X < 0) { c2.traj.X = 0; } }
															c.traj.X  -= ds*force*Game1.frameTime;
															c2.traj.X += ds*force*Game1.frameTime;
														}
														else {
															if(ds>0.5) { if (c.traj.X < 0) { c.traj.X = 0; } if (c2.traj.X > 0) { c2.traj.X = 0; } }
															c.traj.X  += ds*force*Game1.frameTime;
															c2.traj.X -= ds*force*Game1.frameTime;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		//
		// Ground stuff
		//

		public static int GetColOfGridCell(int tX, int tY) {
			// Direct cell lookup by grid indices; out-of-range indices yield 0.
			Map  map  = MapMgr.GetMap();

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {
				return map.col[tX,tY].col;
			}

			return 0;
		}

		/// <summary>
		/// Probes 40 px ahead in the facing direction. A solid point 30 px up means a wall. A
		/// missing solid point 30 px down means the floor ends, unless c stands on a code 6 or 7
		/// cell that continues diagonally.
		/// </summary>
		public static bool TestEnd(Character c) {
			if (TestCol(c.loc + new Vector2((c.face==1 ? 1 : -1)*40f, -30), false, 0)) {
				return true; // wall ahead
			}
			if (!TestCol(c.loc + new Vector2((c.face==1 ? 1 : -1)*40f,  30), true, 0)) {
				int col = character.CharCols.GetCol(c.loc);

				if (col == 6 || col == 7) {
					int cx = (int)(c.loc.X / 64);
					int cy = (int)(c.loc.Y / 32);

					// The margin of one cell keeps the diagonal neighbour reads inside the array.
					if (cx > 0 && cx < MapMgr.map.xUnits-1 && cy > 0 && cy < MapMgr.map.yUnits-1) {
						if (MapMgr.map.col[cx,cy].col == 7) {
							// A code 7 run goes down-right, and a code 6 run goes up-right. If the
							// neighbours continue the run, the slope carries on and the path has
							// not ended.
							if (MapMgr.map.col[cx-1,cy-1].col == 7 && MapMgr.map.col[cx+1,cy+1].col == 7) {
								return false;
							}
						}
						else if (MapMgr.map.col[cx,cy].col == 6) {
							if (MapMgr.map.col[cx-1,cy+1].col == 6 && MapMgr.map.col[cx+1,cy-1].col == 6) {
								return false;
							}
						}
					}

				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// True when no solid point is found 40 px ahead and 24 px below, so c would step off an
		/// edge.
		/// </summary>
		public static bool TestFalloff(Character c) {
			if (!TestCol(c.loc + new Vector2((c.face==1 ? 1 : -1)*40f, 24), true, 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns whether world point v is solid. tX is clamped into the map, so points past the
		/// side edges test the border column. tY is not clamped, so points above or below the map
		/// are never solid. Many codes block only when falling is true and dropFrame is not
		/// positive.
		/// </summary>
		public static bool TestCol(Vector2 v, bool falling = false, float dropFrame = 0) {
			Map  map  = MapMgr.GetMap();

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);

			float xx = (v.X-tX*64f)/64f;
			float yy = (v.Y-tY*32f)/32f;

			if (tX < 0) { tX = 0; }
			if (tX >=map.xUnits) { tX = map.xUnits-1; }

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {

				// Codes 100 to 1099 select a rotWood entity by code minus 100. That cell blocks
				// only while the entity's phase is below 2.
				if (map.col[tX,tY].col >= 100 && map.col[tX,tY].col < 1100) {
					return MapMgr.entityMgr.rotWood[(map.col[tX,tY].col - 100)].phase < 2 && (falling && dropFrame <= 0);
				}

				// Codes 90 to 97 follow the shared blink phases, and the rune codes follow
				// BlinkPlatMgr's rune flags. Any code not listed is not solid.
				switch (map.col[tX,tY].col) {
				case 90: return BlinkPlatMgr.mainBlinkPhase [0] != 0 && (falling && dropFrame <= 0); //blink main purple
				case 91: return BlinkPlatMgr.mainBlinkPhase [1] != 0 && (falling && dropFrame <= 0); //blink main red
				case 92: return BlinkPlatMgr.quickBlinkPhase[0] != 0 && (falling && dropFrame <= 0); //B purple
				case 93: return BlinkPlatMgr.quickBlinkPhase[1] != 0 && (falling && dropFrame <= 0); //R purple
				case 94: return BlinkPlatMgr.quickBlinkPhase[2] != 0 && (falling && dropFrame <= 0); //B pink
				case 95: return BlinkPlatMgr.quickBlinkPhase[3] != 0 && (falling && dropFrame <= 0); //R pink
				case 96: return BlinkPlatMgr.quickBlinkPhase[4] != 0 && (falling && dropFrame <= 0); //B red
				case 97: return BlinkPlatMgr.quickBlinkPhase[5] != 0 && (falling && dropFrame <= 0); //R red
				case  98: return true; // transparent critter wall

				case 1101: if(BlinkPlatMgr.redBlockRune) { return false; } return true; // red rune block
				case  99: if(BlinkPlatMgr.blueEtherRune) { return true; } return false; // blue rune block
				case 1102: return false;

				case 1: return true; 
				case 4: return true;
				case 5: return true && (falling && dropFrame <= 0);
				case 8: return true && (falling && dropFrame <= 0);
				case 9: return true && (falling && dropFrame <= 0);

				case 0: return false;
				// Sloped codes compare the position inside the cell. For 2 and 6, a point is solid
				// below the line yy = 1-xx; for example, xx = 0.25 and yy = 0.9 gives 0.9 > 0.75,
				// so it is solid. For 3 and 7, the line is yy = xx.
				case 2: if (falling && dropFrame <= 0) { if (yy > 1-xx) { return true; } }  else { return false; }   return false;
				case 3: if (falling && dropFrame <= 0) { if (yy > xx)   { return true; } }  else { return false; }  return false;
				case 6: if (falling && dropFrame <= 0) { if (yy > 1-xx) { return true; } }  else { return false; }  return false;
				case 7: if (falling && dropFrame <= 0) { if (yy > xx)   { return true; } }  else { return false; } return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the code of c's cell only for the listed codes. An empty cell (0) reports the
		/// cell directly below instead, and any other code gives 0.
		/// </summary>
		public static int GetGroundCol(Character c) {
			Map  map = MapMgr.GetMap();

			int  tX  = (int)(c.loc.X/64);
			int  tY  = (int)(c.loc.Y/32); 

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {
				switch(map.col[tX,tY].col) {
				case  2: return map.col[tX,tY].col;
				case  3: return map.col[tX,tY].col;
				case  6: return map.col[tX,tY].col;
				case  7: return map.col[tX,tY].col;
				case  8: return map.col[tX,tY].col;
				case  9: return map.col[tX,tY].col;
				case  0: if (tY < map.yUnits-1) { return map.col[tX,tY+1].col; } break;
				}
			}

			return 0;
		}

		
		/// <summary>
		/// Scans down from v in 32 px steps, one cell at a time, until a solid point or a code 6 or
		/// 7 cell is found, and returns that surface height from GetMinY. NaN input returns 0.
		/// </summary>
		public static float GetGround(Vector2 v) {
			do {
				if (float.IsNaN(v.X)) {
					return 0;
				}
				if (float.IsNaN(v.Y)) {
					return 0;
				}
				if (TestCol(v, true, 0)) {
					return GetMinY(v);
				}
				else {
					int col = GetCol(v);
					if (col == 6 || col == 7) {
						return GetMinY(v);
					}
				}
				v.Y += 32f;
			} while (v.Y <= MapMgr.GetMap().yUnits*64);

			
			// When nothing is found, the loop bound itself is returned as the ground height.
			return MapMgr.GetMap().yUnits*64;
		}

		/// <summary>
		/// Steps loc by traj up to 10 times, looking for ground as GetGround does. Vector2.Zero is
		/// returned both for NaN input and when nothing is found, so callers cannot tell it apart
		/// from a real hit at the origin.
		/// </summary>
		public static Vector2 GetNearestGround(Vector2 loc, Vector2 traj) {
			
			int cnt = 0;
			do {
				if (float.IsNaN(loc.X)) {
					return Vector2.Zero;
				}
				if (float.IsNaN(loc.Y)) {
					return Vector2.Zero;
				}
				if (TestCol(loc, true, 0)) {
					return new Vector2(loc.X,GetMinY(loc));
				}
				else {
					int col = GetCol(loc);
					if (col == 6 || col == 7) {
						return new Vector2(loc.X,GetMinY(loc));
					}
				}
				loc += traj;
				cnt++;
			} while (cnt<10);


			return Vector2.Zero;
		}

		/// <summary>
		/// Returns the world Y of the surface in v's cell: tY*32 plus an offset of 0 to 32 that
		/// depends on the code. For example, v = (80, 40) in a code 2 cell gives xx = 0.25, ret =
		/// 0.75 and 32 + 24 = 56.
		/// </summary>
		public static float GetMinY(Vector2 v) {
			Map  map  = MapMgr.GetMap();

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);

			float xx = (v.X-tX*64f)/64f;
			float yy = (v.Y-tY*32f)/32f;

			if (tX < 0) { tX = 0; }
			if (tX >=map.xUnits) { tX = map.xUnits-1; }

			// On a code 1 cell under a code 2 or 3 cell, the lookup moves up one row and yy grows
			// by 1, so the surface comes from the slope above.
			if (tX >=0 && tY > 0 && tX < map.xUnits  && tY < map.yUnits*2 && map.col[tX,tY].col == 1) {
				if (map.col[tX,tY-1].col == 2 || map.col[tX,tY-1].col == 3) {
					if (yy < 10) { // hack for camera thing
						tY--;
						yy++;
					}
				}
			}

			float ret = yy;

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits*2) {

				// Flat or solid codes pin the height to the cell top. Codes 10 to 14 and unlisted
				// codes keep yy, which leaves the point's own height.
				if (map.col[tX,tY].col >= 100 && map.col[tX,tY].col < 1100) {
					ret = 0;
				}
				else {
					switch (map.col[tX,tY].col) {
					case 90: ret=0;break;
					case 91: ret=0;break;
					case 92: ret=0;break;
					case 93: ret=0;break;
					case 94: ret=0;break;
					case 95: ret=0;break;
					case 96: ret=0;break;
					case 97: ret=0;break;
					case 98: ret=0;break;
					case 99: ret=0;break;
					case 10: break;
					case 11: break;
					case 12: break;
					case 13: break;
					case 14: break;
					case 0: ret=0;break;
					case 1: ret=0;break;
					case 4: ret=0;break;
					case 5: ret=0;break;
					case 15: ret=0;break;
					// Codes 2, 6 and 8 make the surface rise toward the cell's right edge, and
					// codes 3, 7 and 9 make it rise toward the left edge.
					case 2: ret=1-xx;break;
					case 6: ret=1-xx;break;
					case 3: ret=xx;break;
					case 7: ret=xx;break;

					case 8: ret=1-xx;break;
					case 9: ret=xx;break;
					}
				}
			}
			return (tY)*32 + ret*32;
		}

		/// <summary>
		/// Checks whether moving from pLoc to v lands on a ledge. A moving platform takes priority
		/// and is stored on c. Otherwise, entering a code 5 cell from a cell that is not code 5
		/// snaps c.loc.Y to that cell's top (tY*32).
		/// </summary>
		internal static bool TestLedge(Vector2 pLoc, Vector2 v, Character c) {
			Map  map  = MapMgr.GetMap();

			int  cX  = (int)(pLoc.X/64f);
			int  cY  = (int)(pLoc.Y/32f);

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);


			int plat = MapMgr.entityMgr.CheckPlatform(c, pLoc, v);
			if (plat > -1) {
				c.platform = plat;
				return true;
			}

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits) {
				if (cX >=0 && cY >= 0 && cX < map.xUnits && cY < map.yUnits) {
					if (map.col[cX,cY].col != 5) {
						if (map.col[tX,tY].col == 5) {
							c.loc.Y = tY*64f/2.0f;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the surface height at target v for a move from p. It first shifts tY up or down a
		/// row when c's current cell is sloped and the move crosses cells horizontally, so the
		/// slope continues into the next column. v.Y is returned when no code matches.
		/// </summary>
		internal static float GetLedgeY(Vector2 p, Vector2 v) {       
			Map  map  = MapMgr.GetMap();

			int  cX  = (int)(p.X/64f);
			int  cY  = (int)(p.Y/32f);

			int  tX  = (int)(v.X/64f);
			int  tY  = (int)(v.Y/32f);

			float xx = (v.X-tX*64f)/64f;

			int roofCol = 0;

			if (tX < 0) { tX = 0; }
			if (tX >=map.xUnits) { tX = map.xUnits-1; }

			if (tX >=0 && tY >= 0 && tX < map.xUnits && tY < map.yUnits*2 && cX >=0 && cY >= 0 && cX < map.xUnits && cY < map.yUnits*2) {
				roofCol = map.col[tX,tY].col;
				if (tX > cX) {
					switch (map.col[cX,cY].col) {
					case 2: tY = cY - 1; break;
					case 3: tY = cY + 1; break;
					case 6: tY = cY - 1; break;
					case 7: tY = cY + 1; break;
					case 8: tY = cY - 1; break;
					case 9: {
							// The row holding the point just above v is checked. If it is off the
							// map or not open, the surface is taken from the row below.
							int or = (int)((v.Y-1f)/32f);
							if (or < 0 || (map.col[tX,or].col != 0 && map.col[tX,or].col != 6)) {
								tY = cY + 1;
							}
						}break;
					}
				}
				if (tX < cX) {
					switch (map.col[cX,cY].col) {
					case 2: tY = cY + 1;break;
					case 6: tY = cY + 1;break;
					case 8: { 
							int or = (int)((v.Y-1f)/32f);
							if (or >= 0 && (map.col[tX,or].col == 0 || map.col[tX,or].col == 7)) {
								break;
							}
							else {
								tY = cY + 1;
							}
						} break;
					case 3: tY = cY-1;break;
					case 7: tY = cY-1;break;
					case 9: tY = cY-1;break;
					}
				}

				// If the original target cell is code 8 or 9 and the row just above is empty, the
				// shifted row's top edge is returned without a slope offset.
				if (roofCol==8 || roofCol==9) {
					int or = (int)((v.Y-1f)/32f);
					if (or >= 0 && map.col[tX,or].col == 0) {
						return (tY)*64f/2.0f;
					}
				}
				roofCol = map.col[tX,tY].col;
				switch (roofCol) {
				// Slope heights mirror GetMinY. For example, code 2 at xx = 0.25 gives tY*32 + 32
				// - 8.
				case 2: return (tY)*64f/2.0f + 32.0f-xx*64.0f/2;
				case 6: return (tY)*64f/2.0f + 32.0f-xx*64.0f/2;
				case 8: return (tY)*64f/2.0f + 32.0f-xx*64.0f/2;

				case 3: return (tY)*64f/2.0f + xx*64.0f/2;
				case 7: return (tY)*64f/2.0f + xx*64.0f/2;
				case 9: return (tY)*64f/2.0f + xx*64.0f/2;

				case 1: return (tY)*64f/2.0f;
				case 4: return (tY)*64f/2.0f;
				case 5: return (tY)*64f/2.0f;
				}
			}

			return v.Y;
		}

		/// <summary>
		/// Runs the player's interact action for c and returns true once something is triggered.
		/// The checks go in priority order: a prompted character interaction, sanctuary purchase or
		/// shrine, an NPC talk, a door trigger, a pickup, and finally a bottle. Characters with no
		/// player always return false.
		/// </summary>
		internal static bool CheckInteraction(Character c) {
			Player p = c.GetPlayer();

			if (p != null) {

				Point ch = p.prompts.GetCharacterInteraction();
				if (ch.X > -1) {
					Character c2 = CharMgr.character[ch.Y];
					switch (ch.X) {
					// Interaction 1 opens c2. Grips-flagged targets drop their loot straight into
					// the inventory, copy it to the other co-op player, and set the flag. Other
					// targets start a normal grab.
					case  1: {
							c2.anim.SetAnimation("open");
							if (MonsterCatalog.catalog[c2.monsterIdx].flags == (int)MonsterDef.Flags.Grips) {
								c.anim.SetAnimation("land");

								bool shared = false;
								// The flag is always set on the main player, but on the co-op
								// player only when the dropped pickup is shared.
								int dL = MapMgr.pickupMgr.Drop(c2.drops, c2.loc + new Vector2(0,-40), c2.flag);
								if (dL > -1) {
									shared = MapMgr.pickupMgr.pickup[dL].isSharedDrop;
									MapMgr.pickupMgr.pickup[dL].AddToInv(p);
									if (GameStateManager.coopPlayerIdx > -1) {
										if (PlayerMgr.GetMainPlayer().ID == p.ID) {
											MapMgr.pickupMgr.pickup[dL].AddToInv(PlayerMgr.GetCoopPlayer());
										}
										else {
											MapMgr.pickupMgr.pickup[dL].AddToInv(PlayerMgr.GetMainPlayer());
										}
									}
								}
								if (c2.flag != null) {
									PlayerMgr.SetMainPlayerFlag(c2.flag);
									if (shared) {
										PlayerMgr.SetCoopPlayerFlag(c2.flag);
									}
								}
							}
							else {
								c2.grabbedBy = c.ID;
								c.grabbing = c2.ID;
							}
							return true;
						}
					case  0: {
							if (MonsterCatalog.catalog[c2.monsterIdx].flags == (int)MonsterDef.Flags.Battery) {
								c.equipment.useIncantation = -1;
								c.anim.SetAnimation("chant");
								c2.anim.SetAnimation("activate");
								c2.lastHitBy = c.ID;
							}
							else {
								c2.anim.SetAnimation("switch");
								c2.grabbedBy = c.ID;
								c.grabbing = c2.ID;
							}
							return true;
						}
					// An execution picks the attacker's animation from the weapon type. It uses
					// the variant only when the victim's character definition has the matching
					// impaled or crushedin animation, and otherwise keeps plain execute. Without a
					// weapon, bexecute is used.
					case 2: {
							c.anim.SetAnimation("execute");

							if (c.equipment.loadout[c.equipment.loadoutIdx,0].catalogIdx > -1) {
								switch (LootEdit.loot.LootCatalog.category[(int)Loot.Category.Weapons].loot[c.equipment.loadout[c.equipment.loadoutIdx,0].catalogIdx].type) {
								case (int)Loot.Weapon.Spear:
								case (int)Loot.Weapon.Sith:
								case (int)Loot.Weapon.Pike:
								case (int)Loot.Weapon.Hatchet:
								case (int)Loot.Weapon.Sword:
								case (int)Loot.Weapon.Crozius:
								case (int)Loot.Weapon.Halberd:
								case (int)Loot.Weapon.Poleaxe:
								case (int)Loot.Weapon.Halfspear:
								case (int)Loot.Weapon.BladeSpear: {
										if (!def.CharDefMgr.charDefList[MonsterCatalog.catalog[c2.monsterIdx].defIdx].GetHasAnimation("impaled")) { break; }
										c.anim.SetAnimation("iexecute");
									} break;
								case (int)Loot.Weapon.Hammer: {
										if (!def.CharDefMgr.charDefList[MonsterCatalog.catalog[c2.monsterIdx].defIdx].GetHasAnimation("impaled")) { break; }
										c.anim.SetAnimation("rexecute");
									} break;
								case (int)Loot.Weapon.Club:
								case (int)Loot.Weapon.Mace: {
										if (!def.CharDefMgr.charDefList[MonsterCatalog.catalog[c2.monsterIdx].defIdx].GetHasAnimation("crushedin")) { break; }
										c.anim.SetAnimation("bexecute");
									} break;
								case (int)Loot.Weapon.Maul:
								case (int)Loot.Weapon.Sledgehammer: {
										if (!def.CharDefMgr.charDefList[MonsterCatalog.catalog[c2.monsterIdx].defIdx].GetHasAnimation("crushedin")) { break; }
										c.anim.SetAnimation("bgexecute");
									} break;
								}
							}
							else {
								c.anim.SetAnimation("bexecute");
							}
							// The mutual grabbingExe/grabbedByExe link is what CheckCharCols uses
							// to stop pushing this pair apart.
							c.grabbingExe = c2.ID;
							c2.grabbedByExe = c.ID;
							return true;
						}
					case 4: {
							// A stomp only starts on a target not already held for an execution.
							// Otherwise the switch falls through to the later checks.
							if (c2.grabbedByExe < 0) {
								c.anim.SetAnimation("stomp");

								if (c.equipment.active) {
									// A category 1 loadout item of type 3 in slot 1 swaps in the
									// shieldstomp animation.
									if (c.equipment.loadout[c.equipment.loadoutIdx,1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx,1].catalogIdx < 128) {
										if (c.equipment.loadout[c.equipment.loadoutIdx,1].category == 1) {
											if (LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx,1].catalogIdx].type == 3) {
												
												c.anim.SetAnimation("shieldstomp");
											}
										}
									}
								}

								c.grabbingExe = c2.ID;
								c2.grabbedByExe = c.ID;
								return true;
							}
						}break;
					}
				}

				// Sanctuary purchases only work while the sanctuary is not being desecrated.
				int sanc = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
				if (sanc > -1) {
					if (MapMgr.sanctuaryMgr.sanctuaries[sanc].desecrationFrame <= 0) {
						int f = p.prompts.GetSanctuaryBuy(sanc);
						if (f > -1) {
							c.traj.X = 0;

							int ii =-1;
							// Choices below 4 place c 69 px beside that sanctuary character, on
							// the side it faces, and open that character's dialog. Choice 8 opens
							// the icon menu instead.
							if (f < 4) {
								Character sC = CharMgr.character[MapMgr.sanctuaryMgr.sanctuaries[sanc].sanctuaryChar[f].charIdx];
								ii = sC.ID;
								if (c.face == 1) {
									c.loc.X = sC.loc.X - 69;
								}
								else {
									c.loc.X = sC.loc.X + 69;
								}
							}

							if (f == 8) {
IconMain iM = (IconMain)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ICON_MAIN];
								iM.Init(p);
								p.dialog.Activate(4, -1); 
							}
							else {
								NPCDialogCatalog.Activate(p, ii);
							}

							return true;
						}
						else if (MapMgr.sanctuaryMgr.sanctuaries[sanc].shrine) {
							Vector2 shrineLoc = MapMgr.sanctuaryMgr.sanctuaries[sanc].loc;
							float range = 120;
							// The shrine candle needs c within 120 px horizontally and 0 to 128 px
							// below the shrine location, and is refused for the co-op player. It
							// does not return true, so the later checks still run.
							if (c.loc.Y <= shrineLoc.Y + 128 && c.loc.Y > shrineLoc.Y && c.loc.X < shrineLoc.X + range && c.loc.X > shrineLoc.X - range && p.ID != GameStateManager.coopPlayerIdx) {
								c.anim.SetAnimation("candle");

								Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanc];
								float delta = 69;
								if (c.face == 1) {
									c.loc.X = s.loc.X - delta;
								}
								else {
									c.loc.X = s.loc.X + delta;
								}
								c.traj = Vector2.Zero;
							}
						}
					
					}
				}

				if (ch.X == 3) {
					NPCDialogCatalog.Activate(p, ch.Y);
					return true;
				}

				int trigger = p.prompts.GetDoor();
				if (trigger > -1) {
					// Trigger types choose the animation. Type 6 only plays the candle animation
					// and is not fired here.
					int tt = MapMgr.map.triggerMgr.GetTriggerType(trigger);
					switch (tt) {
					case 2: c.anim.SetAnimation("ladderkick"); break;
					case 1: c.anim.SetAnimation("door"); break;
					case 3: c.anim.SetAnimation("door"); break;
					case 6: c.anim.SetAnimation("candle");break;
					}
					if (tt != 6) {
						MapMgr.map.triggerMgr.Fire(trigger, p);
					}
					return true;
				}

				int pick = MapMgr.pickupMgr.GetPickup(p);
				if (pick > -1) {
					MapMgr.pickupMgr.pickup[pick].AddToInv(p);
					// Pickups placed in the world, rather than dropped by a character, are also
					// given to the other co-op player.
					if (!MapMgr.pickupMgr.pickup[pick].droppedByCharacter) {
						if (GameStateManager.coopPlayerIdx > -1) {
							if (PlayerMgr.GetMainPlayer().ID == p.ID) {
								MapMgr.pickupMgr.pickup[pick].AddToInv(PlayerMgr.GetCoopPlayer());
							}
							else {
								MapMgr.pickupMgr.pickup[pick].AddToInv(PlayerMgr.GetMainPlayer());
							}
						}
					}
					c.anim.SetAnimation("land"); 
					return true;
				}

				// Bottles can only be read when c is not holding an execution grab. Reading one
				// opens the message view for the stored bottle index.
				if (c.grabbingExe <= -1) {
					int bottle = p.prompts.GetBottle();
					if (bottle > -1) {
						c.anim.SetAnimation("bottleread");
						c.update.bottleReadIdx = bottle;
						c.draw.consumableIdx = 26;
						((ViewMessage)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_VIEW_MESSAGE]).Init(gameservices.messages.BottleMessageMgr.bottleMessage[c.update.bottleReadIdx]);
						p.dialog.Activate(DialogMenuMgr.LEVEL_VIEW_MESSAGE, -1);
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// This function takes the initial and the target Locs,
		/// tests all the locs in between starting at the initial Loc,
		/// returns the last free Loc before a wall or arena border, otherwise the target Loc.
		/// </summary>
		internal static Vector2 GetWallAdjustedLoc(Character actor, Vector2 intitialLoc, Vector2 targetLoc) {
			// Walks from intitialLoc 1 px at a time against the facing direction, for as many
			// steps as the horizontal distance. It stops at the first code 1 cell or the first
			// point outside the player's latest arena.
			int faceDir = (actor.face == 1 ? 1 : -1);

			int distX = (int)Math.Abs(intitialLoc.X - targetLoc.X);

			Vector2 loc = new Vector2(intitialLoc.X, intitialLoc.Y-4);

			int attNumber = -1;
			// The arena to stay inside comes from the main player's camera, or the co-op player's
			// when the actor is that player's character. -1 disables the arena check.
			Player p = GameStateManager.GetMainPlayer();
			if (p != null) {
				attNumber = p.camMgr.latestArenaIdx;
			}
			if (GameStateManager.coopPlayerIdx > -1) {
				Player p2 = PlayerMgr.GetCoopPlayer();
				if (p2 != null && p2.charIdx == actor.ID) {
					attNumber = p2.camMgr.latestArenaIdx;
				}
			}
			
			for (int i=1; i<=distX; i++) {
				loc.X = loc.X - faceDir;

				int arenaNumber = MapMgr.map.triggerMgr.GetActiveArenaIdx(loc, true);

				if (GetCol(loc) == 1 || (attNumber > -1 && arenaNumber != attNumber)) {
					// On a hit, the step is undone and the height is taken from the target. It is
					// lowered 32 px when the point 16 px below is code 2, and raised 16 px when
					// the point itself is code 1 or 2.
					loc.X = loc.X + faceDir;
					loc.Y = targetLoc.Y - 4;

					if (GetCol(new Vector2(loc.X, loc.Y+16)) == 2) {
						loc.Y += 32;
					}
					else if (GetCol(loc) == 1 || GetCol(loc) == 2) {
						loc.Y += -16;
					}

					return loc;
				}
			}
			return targetLoc;
		}
	}
}
