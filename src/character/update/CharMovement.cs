/*
 * Moves one character by a per-frame displacement while keeping it inside the tile collision grid.
 * Move takes the previous position and a displacement and handles X first. It splits X into
 * sub-steps no longer than a quarter square, and each step can snap to ledges or be reverted by
 * walls, arenas, sanctuary boundaries and co-op limits. While the character is jumping it then
 * steps Y, which can grab ledges, mantle, climb ladders, hit ceilings or land. Land applies fall
 * damage and picks the landing animation. JumpOnLadder snaps onto a ladder column. All three
 * methods work on the single shared character and change its loc, traj, state and animation in
 * place.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.audio;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.player.dialog;
using MapEdit;
using MonsterEdit.monsters;

namespace ProjectTower.character.update
{
	public class CharMovement
	{
		/// <summary>
		/// The character this instance moves. Every method reads and writes its loc, traj, state,
		/// anim and update fields directly.
		/// </summary>
		Character c;

		public CharMovement(Character c)
		{
			this.c = c;
		}

		/// <summary>
		/// pLoc is the position before this frame's movement and the value every revert falls back
		/// to; move is this frame's displacement. The order is fixed: wall push-out, horizontal
		/// sub-steps, co-op limits, vertical sub-steps (jump state only), zone tracking, then wall
		/// cling.
		/// </summary>
		public void Move(Vector2 pLoc, Vector2 move)
		{
			// In fast-forward mode the trajectory is cleared, but the displacement already passed
			// in is still applied below.
			if (Game1.fastForwardMode)
			{
				c.traj = new Vector2(0);
			}
			// Layer at the old position, 10 units above the feet. The sanctuary and co-op checks
			// compare it with the layer at the new position to detect boundary crossings.
			int pCol = CharCols.GetLayer(pLoc + new Vector2(0, -10));
			float wDist = 20;
			float hDist = 80;
			// Sub-step cap. Any move longer than a quarter square is split so that a single step
			// cannot pass through a thin collision cell.
			float maxStep = CharCols.squareSize * 0.25f;
			// Arena the relevant player is in: the main player's, replaced by the co-op player's
			// when this character belongs to the co-op player. It stays -1 when neither has one,
			// and that turns the arena clamp off.
			int pArenaIdx = -1;
			Player p = GameStateManager.GetMainPlayer();
			if (p != null)
			{
				pArenaIdx = p.camMgr.latestArenaIdx;
			}
			if (GameStateManager.coopPlayerIdx > -1)
			{
				Player cp = PlayerMgr.GetCoopPlayer();
				if (cp != null && cp.charIdx == c.ID)
				{
					pArenaIdx = cp.camMgr.latestArenaIdx;
				}
			}
			bool isDart = false;
			bool upside = c.buffs.GetUpsideDown();
			bool isWall = false;
			Vector2 rightMakeWall = pLoc;
			// Head-height probe offsets, 110 and 126 units above the feet. They are used for
			// wall-cling height tests and ledge grabs.
			float groundYOffset1 = -110;
			float groundYOffset2 = groundYOffset1 - 16;
			float yWall1 = 10;
			// Every vertical probe offset is multiplied by this value, so with the upside-down
			// buff all head/foot probes are mirrored.
			float yWallDir = 1;
			if (upside)
			{
				yWallDir = -1;
			}
			// Push-out when already overlapping a wall on the right: rightward velocity is
			// cancelled, otherwise the character is pushed left at 300. The next block is the
			// mirror for the left side.
			if (CharCols.TestCol(c.loc + new Vector2(wDist, -10 * yWallDir),false))
			{
				if (c.traj.X > 0)
				{
					c.traj.X = 0;
				}
				else
				{
					c.traj.X = -300;
				}
			}
			if (CharCols.TestCol(c.loc + new Vector2(-wDist, -10 * yWallDir), false))
			{
				if (c.traj.X < 0)
				{
					c.traj.X = 0;
				}
				else
				{
					c.traj.X = 300;
				}
			}
			if (move.X != 0)
			{
				// Example: with |move.X| equal to 2.6 × maxStep, steps = 1 + 2 = 3 and each step
				// moves one third. A move of exactly maxStep is not split because the test is
				// strict.
				int wMoveSteps = 1;
				float wMoveAbs = move.X;
				if (wMoveAbs < 0)
				{
					wMoveAbs = -wMoveAbs;
				}
				if (wMoveAbs > maxStep)
				{
					wMoveSteps = 1 + (int)(wMoveAbs / maxStep);
				}
				move.X /= (float)wMoveSteps;
				for (int i = 0; i < wMoveSteps; i++)
				{
					// Ground collision code is sampled before the step, so the ledge handling
					// below reacts to the tile the character was standing on.
					int col = CharCols.GetGroundCol(c);
					c.loc.X += move.X;
					// Arena clamp. Leaving the player's arena for open ground is refused. A
					// non-boss non-player outside any arena is not allowed to step into it. In
					// both cases only X is reverted.
					if (pArenaIdx > -1)
					{
						int cActiveArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(c);
						if (cActiveArenaIdx != pArenaIdx)
						{
							// The character is moved back to pLoc for a moment only to ask which
							// arena the old position was in, then restored. Swapping back is
							// required because GetActiveArenaIdx reads c.loc.
							Vector2 temp = c.loc;
							c.loc = pLoc;
							int cActiveArenaIdx2 = MapMgr.map.triggerMgr.GetActiveArenaIdx(c);
							c.loc = temp;
							if (cActiveArenaIdx == -1 && cActiveArenaIdx2 != -1)
							{
								c.loc.X = pLoc.X;
							}
						}
						else if (c.playerIdx == -1 && !c.boss)
						{
							Vector2 temp = c.loc;
							c.loc = pLoc;
							int cActiveArenaIdx2 = MapMgr.map.triggerMgr.GetActiveArenaIdx(c);
							c.loc = temp;
							if (cActiveArenaIdx > -1 && cActiveArenaIdx2 == -1)
							{
								c.loc.X = pLoc.X;
							}
						}
					}
					// When the player is in no arena, a boss standing inside one is reset to pLoc
					// on both axes, so it does not move while in that state.
					if (pArenaIdx < 0 && MapMgr.map.triggerMgr.GetActiveArenaIdx(c) > -1 && c.boss)
					{
						c.loc = pLoc;
					}
					// For a character tied to a sanctuary, stepping off a boundary layer onto
					// another layer reverts X and forces a jump job with the standard frame count.
					// A jump-dive attack in progress is exempt.
					if (c.sanctuaryIdx > -1)
					{
						bool boundaryCol = false;
						bool boundaryCol2 = false;
						boundaryCol = pCol == CharCols.layerBoundary;
						boundaryCol2 = CharCols.GetLayer(c.loc + new Vector2(0, -10)) == CharCols.layerBoundary;
						if (!(c.charAI.job == CharAI.jJump && c.charAI.attackType == CharAI.atJumpDive))
						{
							if (boundaryCol && !boundaryCol2)
							{
								c.loc.X = pLoc.X;
								c.charAI.job = CharAI.jJump;
								c.charAI.jobFrame = CharAI.stdAIJobFrames;
							}
						}
					}
					// Ledge snapping for state 0 only. It keeps the feet on sloped ledge tiles
					// while walking.
					if (c.state == 0)
					{
						// When the feet are just inside a wall and the cell just above is a ledge,
						// the ground is re-queried from half a square higher, lifting the
						// character onto the ledge surface.
						int gByWallCol = CharCols.GetCol(c.loc + new Vector2(0, 4));
						if (gByWallCol == CharCols.bWall)
						{
							int gByWallWCol = CharCols.GetCol(c.loc + new Vector2(0, -4));
							if (gByWallWCol == CharCols.bLedgeL || gByWallWCol == CharCols.bLedgeR)
							{
								c.loc.Y = CharCols.GetGround(new Vector2(c.loc.X, c.loc.Y - CharCols.squareSize * 0.5f));
							}
						}
						switch (col)
						{
							case CharCols.bLedgeL:
							case CharCols.bLedgeR:
							case CharCols.bGLedgeL:
							case CharCols.bGLedgeR:
								c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
								break;
							case CharCols.bGLedgeL2:
							case CharCols.bGLedgeR2:
								if (c.keys.keyDown)
								{
									// locAmt is the fractional position inside the current square.
									// Example: loc.X at 3.8 squares gives 0.8. Moving left on
									// bGLedgeL2 with down held, 0.8 > 0.75 nudges Y down 2 before
									// GetLedgeY, so the ledge height is taken from a lower point.
									float locAmt = c.loc.X / CharCols.squareSize;
									locAmt = locAmt - (int)locAmt;
									if (move.X < 0 && col == CharCols.bGLedgeL2)
									{
										if (locAmt > 0.75f)
										{
											c.loc.Y += 2;
										}
									}
									else if (move.X > 0 && col == CharCols.bGLedgeR2)
									{
										if (locAmt < 0.25f)
										{
											c.loc.Y += 2;
										}
									}
								}
								c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
								break;
						}
						if (col == CharCols.bLedgeL || col == CharCols.bLedgeR || (col >= CharCols.bGLedgeL && col <= CharCols.bGLedgeR2))
						{
							// Only when the step crosses into another square column: if the cell
							// just under the feet is a wall or a down-ledge, Y is raised to that
							// cell's top, plus half a square when upside down.
							if ((int)(c.loc.X / CharCols.squareSize) != (int)(pLoc.X / CharCols.squareSize))
							{
								int movCol = CharCols.GetCol(c.loc + new Vector2(0, -1));
								int movCol2 = CharCols.GetCol(c.loc + new Vector2(0, 1));
								if (movCol2 == CharCols.bWall || movCol2 == CharCols.bLedgeD)
								{
									c.loc.Y = CharCols.GetMinY(c.loc);
									if (upside)
									{
										c.loc.Y += CharCols.squareSize * 0.5f;
									}
								}
							}
						}
						// Stepping off onto empty space or a down/secondary ledge: the code looks
						// at the cell just above the feet and, when it is a ledge facing the
						// direction of travel, moves Y up to its top.
						if (col == CharCols.bEmpty || col == CharCols.bLedgeD || col == CharCols.bGLedgeL2 || col == CharCols.bGLedgeR2)
						{
							if ((int)(c.loc.X / CharCols.squareSize) != (int)(pLoc.X / CharCols.squareSize))
							{
								int movCol = CharCols.GetCol(c.loc + new Vector2(0, -1));
								int movCol2 = CharCols.GetCol(c.loc + new Vector2(0, 1));
								// Ground ledges are followed unless down is held over an empty
								// cell, which lets the character drop off them on purpose.
								bool walkCol = !c.keys.keyDown || movCol2 == CharCols.bEmpty;
								if (c.loc.X > pLoc.X)
								{
									if (movCol == CharCols.bLedgeL)
									{
										c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0, -1));
									}
									else if (movCol == CharCols.bGLedgeL)
									{
										if (walkCol)
										{
											c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0, -1));
										}
									}
								}
								else
								{
									if (movCol == CharCols.bLedgeR)
									{
										c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0, -1));
									}
									else if (movCol == CharCols.bGLedgeR)
									{
										if (walkCol)
										{
											c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0, -1));
										}
									}
								}
							}
						}
					}
					// ledgeCol is set when walking up a ledge in its rising direction. The wall
					// test below then skips its lowest probe so the slope itself is not treated as
					// a wall.
					bool ledgeCol = false;
					if (c.state == 0)
					{
						switch (col)
						{
							case CharCols.bLedgeL:
							case CharCols.bGLedgeL:
								if (move.X > 0)
								{
									ledgeCol = true;
								}
								break;
							case CharCols.bLedgeR:
							case CharCols.bGLedgeR:
								if (move.X < 0)
								{
									ledgeCol = true;
								}
								break;
						}
					}
					// ledgeColUD ends up false, so every wall probe below passes false as its
					// second argument.
					bool ledgeColUD = c.state == Character.jump;
					ledgeColUD = false;

					if (move.X > 0)
					{
						// Wall test at three heights (10, 42 and 74 units, mirrored by yWallDir)
						// on the leading side. Any hit blocks the whole sub-stepped move.
						if ((!ledgeCol && CharCols.TestCol(c.loc + new Vector2(wDist, -yWall1 * yWallDir), ledgeColUD)) ||
							CharCols.TestCol(c.loc + new Vector2(wDist, -42 * yWallDir), ledgeColUD) ||
							CharCols.TestCol(c.loc + new Vector2(wDist, -74 * yWallDir), ledgeColUD))
						{
							bool col2 = false;
							if (c.state == Character.jump)
							{
								// While jumping into a left-side ledge tile, col2 keeps the
								// horizontal velocity so the character keeps pressing into the
								// ledge.
								int moveCol = CharCols.GetCol(c.loc + new Vector2(wDist, -yWall1 * yWallDir));
								switch (moveCol)
								{
									case CharCols.bLedgeL:
									case CharCols.bGLedgeL:
									case CharCols.bGLedgeL2:
										col2 = true;
										break;
								}
							}
							// The revert goes to pLoc.X, not to the previous sub-step, so all the
							// X progress made this frame is discarded.
							c.loc.X = pLoc.X;
							if (!col2)
							{
								c.traj.X = 0;
							}
							if (c.playerIdx > -1)
							{
								Player pl = c.GetPlayer();
								if (pl != null)
								{
									// Wall cling for a player with runes[2] who is facing the wall
									// in a flying or dart animation. All five probes, from feet to
									// above head height, must be solid at the blocked position, so
									// a low obstacle does not count as a wall.
									if (pl.runes[2] && c.face == 1)
									{
										String anim = c.anim.animName;
										switch (anim)
										{
											case "fly":
											case "dfly":
											case "hfly":
											case "dart":
												rightMakeWall = pLoc + new Vector2(move.X, 0);
												if (CharCols.TestCol(rightMakeWall + new Vector2(wDist, -yWall1 * yWallDir), ledgeColUD) &&
													CharCols.TestCol(rightMakeWall + new Vector2(wDist, groundYOffset1 * yWallDir), false) &&
													CharCols.TestCol(rightMakeWall + new Vector2(wDist, groundYOffset2 * yWallDir), false) &&
													CharCols.TestCol(rightMakeWall + new Vector2(wDist, -42 * yWallDir), ledgeColUD) &&
													CharCols.TestCol(rightMakeWall + new Vector2(wDist, -74 * yWallDir), ledgeColUD))
												{
													isWall = true;
												}
												break;
										}
									}
								}
							}
							// Leaves the sub-step loop; the remaining steps are not applied after
							// a wall hit.
							break;
						}
					}
					if (move.X < 0)
					{
						if ((!ledgeCol && CharCols.TestCol(c.loc + new Vector2(-wDist, -yWall1 * yWallDir), ledgeColUD)) ||
							CharCols.TestCol(c.loc + new Vector2(-wDist, -42 * yWallDir), ledgeColUD) ||
							CharCols.TestCol(c.loc + new Vector2(-wDist, -74 * yWallDir), ledgeColUD))
						{
							// Mirror of the right-wall case: right-side ledge tiles keep the
							// velocity while jumping.
							bool col2 = false;
							if (c.state == Character.jump)
							{
								int moveCol = CharCols.GetCol(c.loc + new Vector2(-wDist, -yWall1 * yWallDir));
								switch (moveCol)
								{
									case CharCols.bLedgeR:
									case CharCols.bGLedgeR:
									case CharCols.bGLedgeR2:
										col2 = true;
										break;
								}
							}
							c.loc.X = pLoc.X;
							if (!col2)
							{
								c.traj.X = 0;
							}
							if (c.playerIdx > -1)
							{
								Player pl = c.GetPlayer();
								if (pl != null)
								{
									if (pl.runes[2] && c.face == 0)
									{
										String anim = c.anim.animName;
										switch (anim)
										{
											case "fly":
											case "dfly":
											case "hfly":
											case "dart":
												rightMakeWall = pLoc + new Vector2(move.X, 0);
												if (CharCols.TestCol(rightMakeWall + new Vector2(-wDist, -yWall1 * yWallDir), ledgeColUD) &&
													CharCols.TestCol(rightMakeWall + new Vector2(-wDist, groundYOffset1 * yWallDir), false) &&
													CharCols.TestCol(rightMakeWall + new Vector2(-wDist, groundYOffset2 * yWallDir), false) &&
													CharCols.TestCol(rightMakeWall + new Vector2(-wDist, -42 * yWallDir), ledgeColUD) &&
													CharCols.TestCol(rightMakeWall + new Vector2(-wDist, -74 * yWallDir), ledgeColUD))
												{
													isWall = true;
												}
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
			// Co-op limits only apply to player characters while a co-op player exists. pCol2 is
			// the layer at the new position.
			if (c.playerIdx > -1 && GameStateManager.coopPlayerIdx > -1)
			{
				Player cp = PlayerMgr.GetCoopPlayer();
				int pCol2 = CharCols.GetLayer(c.loc + new Vector2(0, -10));
				bool mainFloorBoundaryCol = false;
				// The main player stepping onto the main-floor layer from another layer is held
				// back. Unless the partner already has a dialog open, a dying partner is respawned
				// beside the main player with the camera copied over, and the bell-travel confirm
				// dialog opens for the partner.
				if (pCol2 == CharCols.layerMainFloor && pCol != CharCols.layerMainFloor && c.playerIdx == GameStateManager.mainPlayerIdx)
				{
					mainFloorBoundaryCol = true;
				}
				if (mainFloorBoundaryCol)
				{
					c.loc = pLoc;
					if (!cp.dialog.active)
					{
						Character ccp = CharMgr.GetPlayerCharacter(cp);
						if (ccp.dyingFrame > 0)
						{
							Vector2 prevCCPLoc = c.loc;
							ccp.update.death.Respawn(cp);
							ccp.loc = prevCCPLoc;
							ccp.loc.Y = CharCols.GetGround(prevCCPLoc);
							ccp.anim.SetAnimation("rescuedgetup");
							cp.camMgr.scroll = p.camMgr.scroll;
							cp.camMgr.zoom = p.camMgr.zoom;
							cp.camMgr.latestArenaIdx = p.camMgr.latestArenaIdx;
							MapMgr.CreateMonsters(false, true);
						}
						cp.dialog.Activate(MenuMgr.qBellTravelYouSure, -1);
						cp.playerInv.active = false;
						int cost = 0;
						// Cost comes from the bell-trigger entry in loot category 4. If several
						// entries match, the last one wins, and the cost stays 0 when none match.
						foreach (LootEdit.LootDef lootDef in LootEdit.loot.LootCatalog.category[4].loot)
						{
							if (lootDef.flags == Trigger.triggerBell)
							{
								cost = (int)lootDef.values[0];
							}
						}
						((player.dialog.levels.BellTravelYouSure)cp.dialog.menuMgr.menuLevel[MenuMgr.qBellTravelYouSure]).Init(cp, cost, 2);
					}
				}
				if (!p.IsDarkMenuActive() && !cp.IsDarkMenuActive())
				{
					// The two players may not be split between indoor and outdoor layers. In PvP
					// the mover is simply blocked.
					if (LayerTintCatalog.layerTintData[pCol].indoors != LayerTintCatalog.layerTintData[pCol2].indoors)
					{
						if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.pvpMode)
						{
							c.loc = pLoc;
						}
						else if (c.playerIdx == GameStateManager.mainPlayerIdx)
						{
							Character cchar = CharMgr.GetPlayerCharacter(cp);
							// When the main player crosses, a living partner in any grab holds the
							// main player back. A partner who is not dying is otherwise teleported
							// along.
							if (cchar.hp > 0 && (cchar.grabbedBy > -1 || cchar.grabbing > -1 || cchar.grabbingExe > -1 || cchar.grabbedByExe > -1))
							{
								c.loc = pLoc;
							}
							else if (cchar.dyingFrame <= 0)
							{
								PlayerMgr.MoveCoopCharToMainChar(cchar, c);
							}
						}
						else
						{
							// When the partner crosses alone, it is blocked only if the main
							// player is alive and on the other indoor/outdoor side.
							Character mchar = CharMgr.GetPlayerCharacter(p);
							if (mchar.hp > 0)
							{
								int colp = CharCols.GetLayer(mchar.loc + new Vector2(0, -10));
								if (LayerTintCatalog.layerTintData[pCol2].indoors != LayerTintCatalog.layerTintData[colp].indoors)
								{
									c.loc = pLoc;
								}
							}
						}
					}
					// Keeps each player at least 1% of the screen width away from the screen
					// edges. Example: on a 1280-wide screen, moving right is reverted once the
					// screen X passes 1267.2.
					float camBound = 0.01f;
					if (c.loc.X > pLoc.X)
					{
						if (ScrollManager.GetScreenLoc(c.loc).X > ScrollManager.screenSize.X * (1 - camBound))
						{
							c.loc.X = pLoc.X;
						}
					}
					if (c.loc.X < pLoc.X)
					{
						if (ScrollManager.GetScreenLoc(c.loc).X < ScrollManager.screenSize.X * camBound)
						{
							c.loc.X = pLoc.X;
						}
					}
				}
				bool mainFloor = false;
				// Entering the boundary layer from elsewhere revives the other player if their
				// dyingFrame is above 1.
				bool prevCoopMainFloor = pCol == CharCols.layerBoundary;
				mainFloor = pCol2 == CharCols.layerBoundary;
				if (mainFloor && !prevCoopMainFloor)
				{
					int saveLoc = -1;
					if (p.ID == c.playerIdx)
					{
						Character cchar = CharMgr.GetPlayerCharacter(cp);
						if (cchar.dyingFrame > 1)
						{
							saveLoc = cchar.ID;
						}
					}
					else
					{
						Character cchar = CharMgr.GetPlayerCharacter(p);
						if (cchar.dyingFrame > 1)
						{
							saveLoc = cchar.ID;
						}
					}
					if (saveLoc > -1)
					{
						Character chara = CharMgr.character[saveLoc];
						// Revival only happens inside a sanctuary. The revived player is placed at
						// the sanctuary's ground and takes the other player's camera scroll and
						// zoom.
						int sanctuaryIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
						if (sanctuaryIdx > -1)
						{
							player.Player play = chara.GetPlayer();
							if (play != null)
							{
								Player retGhost2 = play.ID == GameStateManager.coopPlayerIdx ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();
								Vector2 gLoc = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIdx].loc;
								chara.update.death.Respawn(play);
								chara.loc = gLoc;
								chara.loc.Y = CharCols.GetGround(CharMgr.character[saveLoc].loc);
								chara.anim.SetAnimation("rescuedgetup");
								play.camMgr.scroll = retGhost2.camMgr.scroll;
								play.camMgr.zoom = retGhost2.camMgr.zoom;
								MapMgr.CreateMonsters(false, true);
							}
						}
					}
				}
			}
			// Vertical movement runs only in the jump state. It uses the same sub-step split as X,
			// and the falling flag is captured once before the loop.
			if (c.state == Character.jump)
			{
				if (move.Y != 0)
				{
					int yMoveSteps = 1;
					float yMoveAbs = move.Y;
					if (yMoveAbs < 0)
					{
						yMoveAbs = -yMoveAbs;
					}
					if (yMoveAbs > maxStep)
					{
						yMoveSteps = 1 + (int)(yMoveAbs / maxStep);
					}
					move.Y /= (float)yMoveSteps;
					bool wasFalling = c.traj.Y > 0;
					if (upside)
					{
						for (int i = 0; i < yMoveSteps; i++)
						{
							c.loc.Y += move.Y;
							// Ledge grabs are only tried when the character's monster type is
							// monPlayer.
							isDart = MonsterCatalog.catalog[c.monsterIdx].type == Character.monPlayer;
							if (isDart)
							{
								if (move.X <= 0)
								{
									if (c.face == 0)
									{
										if (c.keys.keyLeftRun || c.keys.keyLeftWalk)
										{
											// Upside-down ledge grab, with head probes mirrored:
											// solid just past the head on the leading side, free
											// one step further, and free above the character's own
											// head.
											if (CharCols.TestCol(c.loc + new Vector2(-wDist - yWall1, -groundYOffset1),false) &&
												!CharCols.TestCol(c.loc + new Vector2(-wDist - yWall1, -groundYOffset2),false) &&
												!CharCols.TestCol(c.loc + new Vector2(0,-groundYOffset1),false))
											{
												// X snaps to the centre of the square holding the
												// ledge. Example: if loc.X − 30 falls at 5.4
												// squares, loc.X becomes 5.5 squares.
												c.loc.X = ((int)((c.loc.X + -wDist - yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
												c.loc.Y -= groundYOffset1;
												c.loc.Y = CharCols.GetMinY(c.loc);
												c.loc.Y += CharCols.squareSize * 0.5f;
												if (c.traj.Y > 0)
												{
													c.anim.SetAnimation("ledgeup");
												}
												else
												{
													c.anim.SetAnimation("ledge");
												}
												QuakeManager.SetQuake(0.2f, c.loc);
												c.traj.X = 0;
												c.state = Character.move;
												break;
											}
										}
									}
								}
								if (move.X >= 0)
								{
									if (c.face == 1)
									{
										if (c.keys.keyRightRun || c.keys.keyRightWalk)
										{
											if (CharCols.TestCol(c.loc + new Vector2(wDist + yWall1, -groundYOffset1), false) &&
												!CharCols.TestCol(c.loc + new Vector2(wDist + yWall1, -groundYOffset2), false) &&
												!CharCols.TestCol(c.loc + new Vector2(0, -groundYOffset1), false))
											{
												c.loc.X = ((int)((c.loc.X + wDist + yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
												c.loc.Y -= groundYOffset1;
												c.loc.Y = CharCols.GetMinY(c.loc);
												c.loc.Y += CharCols.squareSize * 0.5f;
												if (c.traj.Y < 0)
												{
													c.anim.SetAnimation("ledgeup");
												}
												else
												{
													c.anim.SetAnimation("ledge");
												}
												QuakeManager.SetQuake(0.2f, c.loc);
												c.traj.X = 0;
												c.state = Character.move;
												break;
											}
										}
									}
								}
								if (!upside && c.keys.keyDown)
								{
									int chPlatform = MapMgr.entityMgr.CheckPlatform(c, pLoc + new Vector2(0, -groundYOffset1), c.loc + new Vector2(0,-groundYOffset1));
									if (chPlatform > -1)
									{
										c.platform = chPlatform;
										if (c.traj.Y > 0)
										{
											c.anim.SetAnimation("mledgeup");
										}
										else
										{
											c.anim.SetAnimation("mledge");
										}
										QuakeManager.SetQuake(0.2f, c.loc);
										c.traj.X = 0;
										c.state = Character.move;
									}
									else if (CharCols.TestCol(c.loc + new Vector2(0, -groundYOffset1), true) &&
										!CharCols.TestCol(c.loc + new Vector2(0, -groundYOffset1),false) &&
										!CharCols.TestCol(c.loc + new Vector2(0, -groundYOffset2), true))
									{
										c.loc.Y -= groundYOffset1;
										c.loc.Y = CharCols.GetMinY(c.loc);
										c.loc.Y += CharCols.squareSize * 0.5f;
										if (c.traj.Y > 0)
										{
											c.anim.SetAnimation("mledgeup");
										}
										else
										{
											c.anim.SetAnimation("mledge");
										}
										QuakeManager.SetQuake(0.2f, c.loc);
										c.traj.X = 0;
										c.state = Character.move;
										break;
									}
								}
							}
							// In the upside-down branch negative Y is toward the inverted floor,
							// so this is the landing test.
							if (move.Y < 0)
							{
								if (CharCols.TestCol(c.loc,wasFalling, c.update.dropFrame))
								{
									Land(true);
									int curLanding = CharCols.GetGroundCol(c);
									switch (curLanding)
									{
										case CharCols.bLedgeL:
										case CharCols.bLedgeR:
										case CharCols.bGLedgeL:
										case CharCols.bGLedgeR:
											c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);
											break;
									}
									break;
								}
								// A ground ledge or ledge 24 units past the feet still counts as a
								// landing. The character is moved onto it and its height is set
								// from the ledge.
								int chCol = CharCols.GetCol(c.loc + new Vector2(0, -24));
								if (chCol == CharCols.bGLedgeL || chCol == CharCols.bGLedgeR)
								{
									c.loc.Y -= 24;
									Land(true);
									c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);
								}
								else if (chCol == CharCols.bLedgeL || chCol == CharCols.bLedgeR)
								{
									c.loc.Y -= 24;
									Land(true);
									c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);

								}
								// TestLedge catches a ledge crossed between pLoc and the new
								// position; Land(false) keeps the Y that TestLedge produced.
								if (CharCols.TestLedge(pLoc, c.loc, c))
								{
									Land(false);
									break;
								}
							}
							if (move.Y > 0)
							{
								// Head hit while upside down: the probes sit hDist on the other
								// side, and Y goes back to its value at the start of the frame.
								if (CharCols.TestCol(c.loc + new Vector2(-wDist, hDist), wasFalling, 0) ||
									CharCols.TestCol(c.loc + new Vector2(wDist, hDist), wasFalling, 0))
								{
									c.loc.Y = pLoc.Y;
									break;
								}
							}
							if (c.buffs.GetUpsideDown())
							{
								// CheckObeliskLimit can remove the upside-down buff. The loop then
								// stops so the remaining steps are not run with mirrored rules.
								c.update.CheckObeliskLimit(c.loc);
								if (!c.buffs.GetUpsideDown())
								{
									break;
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < yMoveSteps; i++)
						{
							c.loc.Y += move.Y;
							isDart = MonsterCatalog.catalog[c.monsterIdx].type == Character.monPlayer;
							// A fall already deadly disables all ledge grabs for this step.
							if (isDart && c.FallingDeath())
							{
								isDart = false;
							}
							if (isDart)
							{
								if (move.X <= 0)
								{
									if (c.face == 0)
									{
										if (c.keys.keyLeftRun || c.keys.keyLeftWalk)
										{
											// Left ledge grab: solid at head height just ahead,
											// open above it and open above the character's head. X
											// snaps to that square's centre and Y to its top.
											if (CharCols.TestCol(c.loc + new Vector2(-wDist - yWall1, groundYOffset1), false) &&
												!CharCols.TestCol(c.loc + new Vector2(-wDist - yWall1, groundYOffset2),false) &&
												!CharCols.TestCol(c.loc + new Vector2(0,groundYOffset1),false))
											{
												c.loc.X = ((int)((c.loc.X + -wDist - yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
												c.loc.Y += groundYOffset1;
												c.loc.Y = CharCols.GetMinY(c.loc);
												if (c.traj.Y < 0)
												{
													c.anim.SetAnimation("ledgeup");
												}
												else
												{
													c.anim.SetAnimation("ledge");
												}
												QuakeManager.SetQuake(0.2f, c.loc);
												c.traj.X = 0;
												c.state = Character.move;
												break;
											}
											// logic for shimmys
											bool afterLedge = false;
											// Shimmy search at three heights: 40 units above the
											// feet, then half a square and a full square higher.
											// It is skipped during dropFrame so a drop-through is
											// not caught again at once.
											for (int i2 = 0; i2 < 3; i2++)
											{
												float offset = i2 * CharCols.squareSize * 0.5f;
												if (c.update.dropFrame <= 0)
												{
													int testCol = CharCols.GetCol(c.loc + new Vector2(-wDist - yWall1, -40 - offset));
													// Crate-floor codes from bCrateFloor to
													// bCrateFloor+999 index rotWood entries. One whose
													// phase is below 2 counts as a down-ledge.
													if (testCol >= CharCols.bCrateFloor && testCol < CharCols.bCrateFloor + 1000)
													{
														if (MapMgr.entityMgr.rotWood[testCol - CharCols.bCrateFloor].phase < 2)
														{
															testCol = CharCols.bLedgeD;
														}
													}
													// Grabbable: down-ledges, ground ledges and blink
													// platforms, each blink platform only while its
													// blink phase entry is nonzero.
													if (testCol == CharCols.bLedgeD ||
														testCol == CharCols.bGLedgeL ||
														testCol == CharCols.bGLedgeR ||
														(testCol == CharCols.bBlinkPlatform1 && ProjectTower.map.entities.BlinkPlatMgr.mainBlinkPhase[0] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 1 && ProjectTower.map.entities.BlinkPlatMgr.mainBlinkPhase[1] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 2 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[0] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 3 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[1] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 4 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[2] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 5 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[3] != 0) ||
														(testCol == CharCols.bBlinkPlatform1 + 6 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[4] != 0) ||
														testCol == CharCols.bBlinkPlatform1 + 7 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[5] != 0)
													{
														bool blockedItem = false;
														// Checks three cells, half a square apart, one
														// square back toward the character. A solid cell or
														// ground ledge there means the climb is blocked.
														for (int i3 = -1; i3 < 2; i3++)
														{
															if (CharCols.TestCol(c.loc + new Vector2(-wDist - yWall1 + CharCols.squareSize, -40 - offset + i3 * CharCols.squareSize * 0.5f),true))
															{
																blockedItem = true;
															}
															else
															{
																int afterLCol = CharCols.GetCol(c.loc + new Vector2(-wDist - yWall1 + CharCols.squareSize, -40 - offset + i3 * CharCols.squareSize * 0.5f));
																if (afterLCol == CharCols.bGLedgeL ||
																	afterLCol == CharCols.bGLedgeR)
																{
																	blockedItem = true;
																}
															}
															if (blockedItem)
															{
																break;
															}
														}
														if (!blockedItem)
														{
															c.loc.X = ((int)((c.loc.X + -wDist - yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
															c.loc.Y = c.loc.Y - 40 - offset;
															c.loc.Y = CharCols.GetMinY(c.loc);
															if (c.traj.Y < 0)
															{
																c.anim.SetAnimation("ledgeup");
															}
															else
															{
																c.anim.SetAnimation("lledge");
															}
															QuakeManager.SetQuake(0.2f, c.loc);
															c.traj.X = 0;
															c.state = Character.move;
															afterLedge = true;
														}
													}
												}
												if (afterLedge)
												{
													break;
												}
											}
											if (afterLedge)
											{
												break;
											}
										}
									}
								}
								if (move.X >= 0)
								{
									if (c.face == 1)
									{
										if (c.keys.keyRightRun || c.keys.keyRightWalk)
										{
											// Right-hand mirror of the left ledge grab. The X
											// offset is +30 instead of −30.
											if (CharCols.TestCol(c.loc + new Vector2(wDist + yWall1, groundYOffset1), false) &&
												!CharCols.TestCol(c.loc + new Vector2(wDist + yWall1, groundYOffset2),false) &&
												!CharCols.TestCol(c.loc + new Vector2(0,groundYOffset1),false))
											{
												c.loc.X = ((int)((c.loc.X + wDist + yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
												c.loc.Y += groundYOffset1;
												c.loc.Y = CharCols.GetMinY(c.loc);
												if (c.traj.Y < 0)
												{
													c.anim.SetAnimation("ledgeup");
												}
												else
												{
													c.anim.SetAnimation("ledge");
												}
												QuakeManager.SetQuake(0.2f, c.loc);
												c.traj.X = 0;
												c.state = Character.move;
												break;
											}
											// logic for shimmys
											bool afterLedge = false;
											for (int i2 = 0; i2 < 3; i2++)
											{
												float offset = i2 * CharCols.squareSize * 0.5f;
												if (c.update.dropFrame <= 0)
												{
													int testCol = CharCols.GetCol(c.loc + new Vector2(wDist + yWall1, -40 - offset));
													if (testCol >= CharCols.bCrateFloor && testCol < CharCols.bCrateFloor + 1000)
													{
														if (MapMgr.entityMgr.rotWood[testCol - CharCols.bCrateFloor].phase < 2)
														{
															testCol = CharCols.bLedgeD;
														}
													}
													if (testCol == CharCols.bLedgeD ||
															testCol == CharCols.bGLedgeL ||
															testCol == CharCols.bGLedgeR ||
															(testCol == CharCols.bBlinkPlatform1 && ProjectTower.map.entities.BlinkPlatMgr.mainBlinkPhase[0] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 1 && ProjectTower.map.entities.BlinkPlatMgr.mainBlinkPhase[1] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 2 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[0] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 3 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[1] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 4 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[2] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 5 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[3] != 0) ||
															(testCol == CharCols.bBlinkPlatform1 + 6 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[4] != 0) ||
															testCol == CharCols.bBlinkPlatform1 + 7 && ProjectTower.map.entities.BlinkPlatMgr.quickBlinkPhase[5] != 0)
													{
														bool blockedItem = false;
														for (int i3 = -1; i3 < 2; i3++)
														{
															// The blocking column is one square back toward the
															// character, which on this side means subtracting a
															// square.
															if (CharCols.TestCol(c.loc + new Vector2(wDist + yWall1 - CharCols.squareSize, -40 - offset + i3 * CharCols.squareSize * 0.5f),true))
															{
																blockedItem = true;
															}
															else
															{
																int afterLCol = CharCols.GetCol(c.loc + new Vector2(wDist + yWall1 - CharCols.squareSize, -40 - offset + i3 * CharCols.squareSize * 0.5f));
																if (afterLCol == CharCols.bGLedgeL ||
																	afterLCol == CharCols.bGLedgeR)
																{
																	blockedItem = true;
																}
															}
															if (blockedItem)
															{
																break;
															}
														}
														if (!blockedItem)
														{
															c.loc.X = ((int)((c.loc.X + wDist + yWall1) / CharCols.squareSize) + 0.5f) * CharCols.squareSize;
															c.loc.Y = c.loc.Y - 40 - offset;
															c.loc.Y = CharCols.GetMinY(c.loc);
															if (c.traj.Y < 0)
															{
																c.anim.SetAnimation("ledgeup");
															}
															else
															{
																c.anim.SetAnimation("lledge");
															}
															QuakeManager.SetQuake(0.2f, c.loc);
															c.traj.X = 0;
															c.state = Character.move;
															afterLedge = true;
														}
													}
												}
												if (afterLedge)
												{
													break;
												}
											}
											if (afterLedge)
											{
												break;
											}
										}
									}
								}
								// Up held: mantle onto a moving platform crossed at head height,
								// or onto a floor that the probe finds with the second argument
								// true but not with it false. The space above it must also be
								// free.
								if (!upside && c.keys.keyUp)
								{
									// CheckPlatform compares the head point at the old and new
									// positions. A hit attaches the character to that platform
									// index without moving Y.
									int chPlatform = MapMgr.entityMgr.CheckPlatform(c, pLoc + new Vector2(0, groundYOffset1), c.loc + new Vector2(0,groundYOffset1));
									if (chPlatform > -1)
									{
										c.platform = chPlatform;
										if (c.traj.Y < 0)
										{
											c.anim.SetAnimation("mledgeup");
										}
										else
										{
											c.anim.SetAnimation("mledge");
										}
										QuakeManager.SetQuake(0.2f, c.loc);
										c.traj.X = 0;
										c.state = Character.move;
									}
									else if (CharCols.TestCol(c.loc + new Vector2(0, groundYOffset1), true) &&
										!CharCols.TestCol(c.loc + new Vector2(0, groundYOffset1),false) &&
										!CharCols.TestCol(c.loc + new Vector2(0, groundYOffset2), true))
									{
										int aboveHGround = CharCols.GetCol(c.loc + new Vector2(0, groundYOffset1));
										// A left or right ledge above the head ends the vertical
										// loop without mantling.
										if (aboveHGround == CharCols.bLedgeL || aboveHGround == CharCols.bLedgeR)
										{
											break;
										}
										c.loc.Y += groundYOffset1;
										c.loc.Y = CharCols.GetMinY(c.loc);
										if (c.traj.Y < 0)
										{
											c.anim.SetAnimation("mledgeup");
										}
										else
										{
											c.anim.SetAnimation("mledge");
										}
										QuakeManager.SetQuake(0.2f, c.loc);
										c.traj.X = 0;
										c.state = Character.move;
										break;
									}
								}
								// Ladder grab while rising with up held, unless noladderFrame is
								// still counting. On success horizontal input is discarded and the
								// loop ends.
								if (c.keys.keyUp && c.update.noladderFrame <= 0)
								{
									int lCol = CharCols.GetCol(c.loc);
									if (lCol == CharCols.bLadderL || lCol == CharCols.bLadderR)
									{
										if (JumpOnLadder(lCol))
										{
											move.X = 0;
											break;
										}
									}
								}
							}
							if (move.Y > 0)
							{
								if (CharCols.TestCol(c.loc,wasFalling, c.update.dropFrame))
								{
									Land(true);
									int curLanding = CharCols.GetGroundCol(c);
									switch (curLanding)
									{
										case CharCols.bLedgeL:
										case CharCols.bLedgeR:
										case CharCols.bGLedgeL:
										case CharCols.bGLedgeR:
											c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);
											break;
									}
									break;
								}
								int chCol = CharCols.GetCol(c.loc + new Vector2(0, -24));
								if (chCol == CharCols.bGLedgeL || chCol == CharCols.bGLedgeR)
								{
									// Ground ledges 24 units below are not caught during
									// dropFrame, which lets the character drop through them.
									if (c.update.dropFrame <= 0)
									{
										c.loc.Y -= 24;
										Land(true);
										c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);
									}
								}
								else if (chCol == CharCols.bLedgeL || chCol == CharCols.bLedgeR)
								{
									c.loc.Y -= 24;
									Land(true);
									c.loc.Y = CharCols.GetLedgeY(c.loc, c.loc);
								}
								if (CharCols.TestLedge(pLoc, c.loc, c))
								{
									Land(false);
									break;
								}
							}
							if (move.Y < 0)
							{
								// Ceiling hit at hDist above the feet on either side: Y goes back
								// to its start-of-frame value and the vertical loop ends.
								if (CharCols.TestCol(c.loc + new Vector2(-wDist, -hDist), wasFalling, 0) ||
									CharCols.TestCol(c.loc + new Vector2(wDist, -hDist), wasFalling, 0))
								{
									c.loc.Y = pLoc.Y;
									break;
								}
							}
						}
					}
				}
			}
			if (c.playerIdx > -1)
			{
				Player play = c.GetPlayer();
				// Zone tracking is done for the main player only. The co-op player never updates
				// the zone.
				if (play != null && play.ID != GameStateManager.coopPlayerIdx)
				{
					int areaIdx = MapMgr.map.triggerMgr.GetAreaIdx(c);
					if (areaIdx > -1)
					{
						if (areaIdx != play.zoneEnter)
						{
							// First entry into an area adds a "zone_ent_" flag for it. Example:
							// entering area 7 for the first time adds "zone_ent_7" and sets
							// zoneEnterFirstTime; later entries find the flag and clear it.
							if (play.flags.Contains("zone_ent_" + areaIdx))
							{
								play.zoneEnterFirstTime = false;
							}
							else
							{
								play.zoneEnterFirstTime = true;
								play.flags.Add("zone_ent_" + areaIdx);
							}
							play.zoneEnter = areaIdx;
							// Zone-entry state and sanctuary bonuses are refreshed for both
							// players, and the new-area and bottle-message flags are set.
							play.zoneEnterFrame = 3;
							play.SetSanctuaryBonuses(play.zoneEnter);
							if (GameStateManager.coopPlayerIdx > -1)
							{
								Player coopPlay = PlayerMgr.GetCoopPlayer();
								coopPlay.SetSanctuaryBonuses(play.zoneEnter);
							}
							ProjectTower.steam.SteamServiceMgr.newArea = true;
							gameservices.messages.BottleMessageMgr.SetSeen();
						}
					}
				}
			}
			// The wall cling chosen during the X pass is applied last, after every other position
			// change.
			if (isWall)
			{
				int col = CharCols.GetCol(c.loc + new Vector2(0, -10));
				switch (col)
				{
					case 16:
					case 17:
					case 18:
					case 19:
						break;
					default:
						String anim = c.anim.animName;
						switch (anim)
						{
							case "fly":
							case "dfly":
							case "hfly":
							case "dart":
								if (c.face == 1)
								{
									// Snaps next to the wall found at rightMakeWall: facing right,
									// wDist short of that square's right edge; facing left, wDist
									// past its left edge.
									c.loc.X = (int)(rightMakeWall.X / CharCols.squareSize) * CharCols.squareSize + (CharCols.squareSize - wDist);
								}
								else
								{
									c.loc.X = (int)(rightMakeWall.X / CharCols.squareSize) * CharCols.squareSize + wDist;
								}
								c.anim.SetAnimation("wall");
								if (c.buffs.GetUpsideDown())
								{
									// While clinging, lastGroundedLoc follows the highest point
									// reached (the lowest Y, or the largest Y when upside down).
									// In the upside-down case the method returns right after.
									if (c.loc.Y > c.update.lastGroundedLoc.Y)
									{
										c.update.lastGroundedLoc = c.loc;
										return;
									}
								}
								else
								{
									if (c.loc.Y < c.update.lastGroundedLoc.Y)
									{
										c.update.lastGroundedLoc = c.loc;
									}
								}
								break;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Returns true and snaps onto the ladder when the cell two half-square rows above is also
		/// ladder and a non-ladder cell exists within 100 rows below. The map is addressed in
		/// whole-square columns and half-square rows.
		/// </summary>
		public bool JumpOnLadder(int gCol)
		{
			int col = (int)(c.loc.X / CharCols.squareSize);
			int row = (int)(c.loc.Y / (CharCols.squareSize * 0.5f));
			// row > 1 keeps row − 2 inside the grid.
			if (row > 1)
			{
				if (MapMgr.map.col[col, row - 2].col == CharCols.bLadderL || MapMgr.map.col[col, row - 2].col == CharCols.bLadderR)
				{
					int cont = -1;
					// cont is the distance in half-rows to the first non-ladder cell below. It
					// stays -1 if the ladder runs 100 rows or off the bottom of the map, and the
					// grab then fails.
					for (int i = 0; i < 100; i++)
					{
						if (row + i < MapMgr.map.yUnits)
						{
							int lCol = CharCols.GetColOfGridCell(col, row + i);
							if (lCol != CharCols.bLadderL && lCol != CharCols.bLadderR)
							{
								cont = i;
								break;
							}
						}
					}
					if (cont != -1)
					{
						c.anim.SetAnimation("ladder");
						if (gCol == CharCols.bLadderL)
						{
							// Left ladders put X on the column's left edge facing 0; right ladders
							// put it on the right edge facing 1.
							c.loc.X = col * CharCols.squareSize;
							c.face = 0;
						}
						else
						{
							c.loc.X = (col + 1) * CharCols.squareSize;
							c.face = 1;
						}
						c.traj.X = 0;
						// Y aligns to row parity. Example: row 10 with the ladder ending 3 rows
						// down gives Y at 11 half-rows; an even cont keeps row 10.
						c.loc.Y = (row + (cont % 2)) * CharCols.squareSize * 0.5f;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Ends a jump. setLoc snaps Y to the ground first, and callers pass false when they have
		/// already placed Y. The collision code probed 10 units below the feet decides the kill and
		/// drop-through cases.
		/// </summary>
		public void Land(bool setLoc)
		{
			if (setLoc)
			{
				c.loc.Y = CharCols.GetMinY(c.loc);
			}
			int col = CharCols.GetCol(c.loc + new Vector2(0, 10));
			if (c.buffs.GetUpsideDown())
			{
				// Upside down, feet buried in a wall are moved half a square outward.
				if (CharCols.GetCol(c.loc) == CharCols.bWall)
				{
					c.loc.Y += CharCols.squareSize * 0.5f;
				}
			}

			c.stats.PlayStep();
			c.update.leapGoal = new Vector2();
			for (int i = 0; i < 5; i++)
			{
				ParticleManager.AddNormalParticle(ParticleManager.pCrystalGlowDiv, c.loc + Rand.GetRandomVec2(-50, 50, -10, 0), Rand.GetRandomVec2(-50, 50, -50, 0), Rand.GetRandomFloat(0.5f, 1), 0, 0, 0);
			}
			int hardLand = 0;

			if (c.playerIdx > -1)
			{
				// A deadly fall or a kill tile ends a player character's life, except on ledges
				// and crate floors.
				if (c.FallingDeath() || col == CharCols.bKill)
				{
					if (c.playerIdx > -1)
					{
						c.GetPlayer().hitVibration = 1;
					}
					// On ledge-type floors the player instead loses 49% of max HP, staggers, and
					// falls through with velocity 800 and a half-second dropFrame. lastGroundedLoc
					// is lowered 900 units.
					if (col == CharCols.bLedgeD || col == CharCols.bGLedgeL || col == CharCols.bGLedgeR ||
						(col >= CharCols.bCrateFloor && col < CharCols.bCrateFloor + 1000))
					{
						c.update.ReduceHealth(c.stats.GetMaxHP() * 0.49f);
						Sound.Play3DSound("crunch", c.loc, 0);
						c.update.lastGroundedLoc.Y += 900;
						c.anim.SetAnimation("jstagger");
						c.state = Character.jump;
						c.traj = new Vector2(0, 800);
						c.update.dropFrame = 0.5f;
						return;
					}
					Sound.Play3DSound("crunch", c.loc, 0);
					c.lastHitBy = -1;
					c.hp = 0;
					c.anim.SetAnimation("hitlanddie");
					c.state = Character.move;
					return;
				}
				else if (c.FallingMajorPain())
				{
					if (c.playerIdx > -1)
					{
						c.GetPlayer().hitVibration = 0.5f;
					}
					// Heavy fall: 49% of max HP, so two such landings kill from full health. A
					// survivor gets hardLand 2.
					c.update.ReduceHealth(c.stats.GetMaxHP() * 0.49f);
					if (c.hp <= 0)
					{
						if (c.playerIdx > -1)
						{
							c.GetPlayer().hitVibration = 1;
						}
						Sound.Play3DSound("crunch", c.loc, 0);
						c.lastHitBy = -1;
						c.anim.SetAnimation("hitlanddie");
						c.state = Character.move;
						return;
					}
					hardLand = 2;
				}
				else if (c.FallingPain())
				{
					if (c.playerIdx > -1)
					{
						c.GetPlayer().hitVibration = 0.25f;
					}
					// Moderate fall: 25% of max HP; a survivor gets hardLand 1.
					c.update.ReduceHealth(c.stats.GetMaxHP() * 0.25f);
					if (c.hp <= 0)
					{
						if (c.playerIdx > -1)
						{
							c.GetPlayer().hitVibration = 1;
						}
						Sound.Play3DSound("crunch", c.loc, 0);
						c.lastHitBy = -1;
						c.anim.SetAnimation("hitlanddie");
						c.state = Character.move;
						return;
					}
					hardLand = 1;
				}
			}
			else
			{
				if (c.FallingMonsterDeath() || col == CharCols.bKill)
				{
					Sound.Play3DSound("crunch", c.loc, 0);
					c.hp = 0;
					if (c.anim.CheckAnim("hitlanddie") > -1)
					{
						c.anim.SetAnimation("hitlanddie");
					}
					else
					{
						c.anim.SetAnimation("die");
					}
					// After a monster's fall death, a character it held is released only when the
					// monster's catalog name is in this list.
					string[] releaseMonsterTypes = { "fiend", "dog", "eyescorpion" };
					if (c.grabbedBy > -1 && releaseMonsterTypes.Contains(MonsterCatalog.catalog[c.monsterIdx].name))
					{
						Character gchar = CharMgr.character[c.grabbedBy];
						gchar.grabbing = -1;
						gchar.traj.X = 1;
						gchar.traj.Y += 1;
						// The released character goes back to its last grounded spot. If that is
						// more than 200 units below the monster, it is placed at the monster's
						// height with the "eatenend" animation, and it ends in the jump state when
						// left above ground.
						gchar.loc = gchar.update.lastGroundedLoc;
						if (c.loc.Y + 200 < gchar.loc.Y)
						{
							gchar.loc.Y = c.loc.Y;
							gchar.anim.SetAnimation("eatenend");
							gchar.traj.Y += 100;
						}
						gchar.update.lastGroundedLoc = gchar.update.grabLastGroundedLoc;
						gchar.ethereal = true;
						gchar.state = Character.move;
						if (gchar.loc.Y > gchar.update.lastGroundedLoc.Y)
						{
							gchar.state = Character.jump;
						}
						c.grabbedBy = -1;
					}
					c.state = Character.move;
					return;
				}
			}
			// hitSwipeCount is read before any landing animation is set and written back after the
			// strong-attack landings, so those keep the count they had in the air.
			int hitCount = c.update.hitSwipeCount;

			// Landing animations are chosen only when the character is not held; a held character
			// just returns to the move state.
			if (c.grabbedBy <= -1)
			{
				switch (c.anim.animName)
				{
					case "gibbed":
					case "gibcap":
						break;
					case "jhit":
					case "jmid":
					case "jfall":
					case "jlift":
					case "jspin":
					case "jstagger":
						c.anim.SetAnimation("hitland");
						for (int i = 0; i < 5; i++)
						{
							ParticleManager.AddNormalParticle(ParticleManager.pCrystalGlowDiv, c.loc + Rand.GetRandomVec2(c.traj.X * 0.01f, c.traj.X * 0.1f, -10, 0), Rand.GetRandomVec2(-50, 50, -50, 0), Rand.GetRandomFloat(0.5f, 1), 0, 0, 0);
						}
						// Hit-reaction landings halve the horizontal speed.
						c.traj.X *= 0.5f;
						break;
					case "spinatk":
						// The spin attack bounces on landing: it gains 400 in the facing direction
						// and ends only above 1500. Example: 1200 facing right becomes 1600 and
						// lands; 900 becomes 1300 and bounces at −600, leaving the character in
						// the jump state.
						c.traj.X += (c.face == 1 ? 1 : -1) * 400;
						if (c.traj.X > 1500 || c.traj.X < -1500)
						{
							c.anim.SetAnimation("spinatkland");
							c.update.hitSwipeCount = hitCount;
							QuakeManager.SetQuake(0.5f, c.loc);
							break;
						}
						Sound.Play3DSound("crashbig", c.loc, 0);
						for (int i = 0; i < 5; i++)
						{
							ParticleManager.AddNormalParticle(ParticleManager.pPixelBit, c.loc, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, -1);
						}
						ParticleManager.AddNormalParticle(ParticleManager.pSpinDust5, c.loc, new Vector2((c.face - 0.5f) * 1600, 0), 0.25f, 0, -1, -1);
						c.anim.SetAnimation("spinatk");
						c.traj.Y = -600;
						c.state = Character.jump;
						return;
					case "fstrong":
						c.anim.SetAnimation("fstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "gfspin":
						c.anim.SetAnimation("gfspinland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fpstrong":
						c.anim.SetAnimation("fpstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fdpstrong":
						c.anim.SetAnimation("fdpstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "dfstrong":
						c.anim.SetAnimation("dfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "gdfstrong":
						c.anim.SetAnimation("gdfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "dfastrong":
						c.anim.SetAnimation("dfastrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "dfmstrong":
						c.anim.SetAnimation("dfmstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "dhfstrong":
						c.anim.SetAnimation("dhfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "frstrong":
						c.anim.SetAnimation("frstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "drfstrong":
						c.anim.SetAnimation("drfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fhstrong":
						c.anim.SetAnimation("fhstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "rfstrong":
						c.anim.SetAnimation("rfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "festrong":
						c.anim.SetAnimation("festrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fxstrong":
						c.anim.SetAnimation("fxstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "defstrong":
						c.anim.SetAnimation("defstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "dxfstrong":
						c.anim.SetAnimation("dxfstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fmstrong":
						c.anim.SetAnimation("fmstrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "fastrong":
						c.anim.SetAnimation("fastrongland");
						c.update.hitSwipeCount = hitCount;
						QuakeManager.SetQuake(0.5f, c.loc);
						break;
					case "blockfly":
					case "flyblockin":
						// A blocking flier uses its own soft-landing animation. Hard and heavy
						// landings play the crunch sound with stronger screen shake.
						switch (hardLand)
						{
							case 0:
								c.anim.SetAnimation("blockland");
								break;
							case 1:
								Sound.Play3DSound("crunch", c.loc, 0);
								c.anim.SetAnimation("hardland");
								QuakeManager.SetQuake(0.2f, c.loc);
								break;
							case 2:
								Sound.Play3DSound("crunch", c.loc, 0);
								c.anim.SetAnimation("heavyland");
								QuakeManager.SetQuake(0.4f, c.loc);
								break;
						}
						break;
					default:
						switch (hardLand)
						{
							case 0:
								c.anim.SetAnimation("land");
								break;
							case 1:
								Sound.Play3DSound("crunch", c.loc, 0);
								c.anim.SetAnimation("hardland");
								QuakeManager.SetQuake(0.2f, c.loc);
								break;
							case 2:
								Sound.Play3DSound("crunch", c.loc, 0);
								c.anim.SetAnimation("heavyland");
								QuakeManager.SetQuake(0.4f, c.loc);
								break;
						}
						break;
				}
			}
			// Every landing path that reaches here leaves the character in the move state. The
			// early returns above set their own state.
			c.state = Character.move;

			// Step effects spawn only on soft landings, not after hard or heavy falls.
			if (hardLand == 0)
			{
				c.trigs.effects.MakeStep(c, c.loc);
			}
		}
	}
}
