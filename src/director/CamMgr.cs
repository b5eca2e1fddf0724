/*
 * Moves one player's camera each frame. Update picks the character to follow, or the co-op partner
 * when its own character is dying. It builds a target point gScroll and a target zoom from many
 * sources: facing, look input, velocity, layer, arena bosses, sanctuaries, menus, animations, the
 * partner's camera and shakes. Scroll and zoom then ease toward those targets, are clamped to the
 * map, and are written into the static ScrollManager along with the screen corners. Along the way
 * it also drives the indoor and layer cross-fade, candle and scarecrow fades, and boss toasts on
 * entering an arena. In co-op, each CamMgr reads the other player's camMgr fields, so it sees
 * whatever that instance holds at the moment this one updates.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.map;
using MapEdit;
using ProjectTower.debug;
using ProjectTower.character;
using ProjectTower.player;
using DialogEdit.dialog;
using ProjectTower.gamestate;
using MonsterEdit.monsters;

namespace ProjectTower.director
{
	public class CamMgr
	{
		/// <summary>
		/// Smoothed look input. It eases toward the character's keys.lookVec and is scaled by 150
		/// into the gScroll offset.
		/// </summary>
		public Vector2 lookVec;
		/// <summary>
		/// Eased camera position actually used for drawing; it is copied into ScrollManager.scroll.
		/// </summary>
		public Vector2 scroll;
		/// <summary>
		/// Eased zoom. The co-op spread lowers the target toward a floor of -15, and ZoomBump adds
		/// to it directly.
		/// </summary>
		public float zoom;
		private Player player;
		/// <summary>
		/// Indoor amount, blended between the indoorf values of prevLayer and curLayer by
		/// layerTransitionFrame.
		/// </summary>
		public float indoors;
		public bool ocean;
		/// <summary>
		/// When curLayer equals prevLayer no layer blend is running; while they differ,
		/// layerTransitionFrame climbs from 0 to 1.
		/// </summary>
		public int curLayer;
		public int prevLayer;
		public float layerTransitionFrame;
		/// <summary>
		/// Horizontal lead ahead of the character, moved at 200 units per second toward a
		/// facing-dependent target.
		/// </summary>
		public float xOut;
		/// <summary>
		/// Only decreased here, at 1 per second toward 0 while outside an arena.
		/// </summary>
		public float bossDarkAlpha;
		/// <summary>
		/// Arena index from the previous Update; a change from -1 to an arena triggers the boss
		/// toast at the end of Update.
		/// </summary>
		public int latestArenaIdx;
		public DotsMgr dotsMgr;
		/// <summary>
		/// World-space corners of the screen, taken from ScrollManager after the final scroll is
		/// set.
		/// </summary>
		public Vector2 tL;
		public Vector2 bR;
		public PlayerQuake quake;
		/// <summary>
		/// Snapshot of scroll and zoom, taken while BossToast.frame is at most 1.
		/// </summary>
		public Vector2 originVec;
		public float origZoom;
		/// <summary>
		/// Fades between 0 and 1 at 1 per second; it is raised only while a shrine is being
		/// claimed.
		/// </summary>
		public float candleAlpha;
		/// <summary>
		/// Rises at 0.25 per second while the scarecrow check holds, and falls at 1 per second
		/// otherwise.
		/// </summary>
		public float scarecrowfreak;
		/// <summary>
		/// Counts down by 0.5 per second while above zero.
		/// </summary>
		public float boatInFrame;
		/// <summary>
		/// Fraction along the escape path segment from namelessEndNode to namelessEndNode + 1.
		/// </summary>
		public float namelessCamFrame;
		public int namelessEndNode;
		/// <summary>
		/// Target point for this frame, rebuilt at the start of every Update and then overridden by
		/// later cases in order.
		/// </summary>
		public Vector2 gScroll;
		/// <summary>
		/// The dots and quake helpers are built for the same player this camera follows.
		/// </summary>
		public CamMgr(Player player)
		{
			this.player = player;
			this.dotsMgr = new DotsMgr(player);
			this.quake = new PlayerQuake(player);
		}
		/// <summary>
		/// The order of the blocks is significant: each later framing case overwrites gScroll or
		/// targetZoom set by earlier ones. Only the final easing moves the real camera.
		/// </summary>
		public void Update()
		{
			// The quake is updated before the early returns, so shakes still decay while there is
			// no character to follow.
			this.quake.Update();
			if (this.player.charIdx < 0)
			{
				return;
			}
			Player p = this.player;
			Character playerCharacter = CharMgr.character[this.player.charIdx];
			// When this is not the co-op player and its own character is dying, the camera follows
			// the co-op character instead. If that one is dying too, it returns, leaving scroll
			// and zoom frozen.
			if (GameStateManager.coopPlayerIdx > -1 && playerCharacter.dyingFrame > 1f && GameStateManager.coopPlayerIdx != p.ID)
			{
				playerCharacter = CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer());
				if (playerCharacter.dyingFrame > 1f)
				{
					return;
				}
			}
			// Kept so the arena-entry check at the end can compare with the new index.
			int prevArenaIdx = this.latestArenaIdx;
			int arenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(playerCharacter);
			this.latestArenaIdx = arenaIdx;
			if (arenaIdx > -1)
			{
				MapMgr.map.triggerMgr.CheckArenaFlashingEnd(arenaIdx);
			}
			int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
			Vector2 keyLook = playerCharacter.keys.lookVec;
			// Lead target is 200 units in the facing direction, then halved in co-op, quartered in
			// video mode 3, zeroed for the end-game character and halved during an air juggle. For
			// example, facing left in co-op while juggled gives -200 / 2 / 2 = -50.
			float xOutMax = ((playerCharacter.face == 1) ? 1f : -1f) * 200f;
			if (GameStateManager.coopPlayerIdx > -1)
			{
				xOutMax /= 2f;
			}
			if (DebugMgr.vidMode == 3)
			{
				xOutMax /= 4f;
			}
			if (p.IsEndGameCharacter(playerCharacter))
			{
				xOutMax = 0f;
			}
			if (playerCharacter.update.airJuggleFrame > 0f)
			{
				xOutMax /= 2f;
			}
			// xOut moves at 200 units per second and is clamped at the target so it cannot
			// overshoot. With frameTime 0.02 it steps 4 units per frame, so a full turn from -200
			// to 200 takes 2 seconds.
			if (this.xOut < xOutMax)
			{
				this.xOut += Game1.frameTime * 200f;
				if (this.xOut > xOutMax)
				{
					this.xOut = xOutMax;
				}
			}
			if (this.xOut > xOutMax)
			{
				this.xOut -= Game1.frameTime * 200f;
				if (this.xOut < xOutMax)
				{
					this.xOut = xOutMax;
				}
			}
			// Base target is the character's position plus the lead, offset -100 in Y; an
			// upside-down buff moves that offset to +100.
			this.gScroll = playerCharacter.loc + new Vector2(this.xOut, -100f);
			if (playerCharacter.buffs.GetUpsideDown())
			{
				this.gScroll.Y = this.gScroll.Y + 200f;
			}
			// The layer is sampled 10 units above the feet; while grabbing, the grabbed
			// character's layer is used instead.
			int layer = CharCols.GetLayer(playerCharacter.loc + new Vector2(0f, -10f));
			if (playerCharacter.grabbing > -1)
			{
				layer = CharCols.GetLayer(CharMgr.character[playerCharacter.grabbing].loc + new Vector2(0f, -10f));
			}
			// Set only for the main player in co-op with dialog menu level 19 open. It turns off
			// the shared-camera framing below.
			bool coopMenuOpen = false;
			if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.mainPlayerIdx == p.ID && p.dialog.active && p.dialog.menuMgr.active && p.dialog.menuMgr.curLev == 19)
			{
				coopMenuOpen = true;
			}
			// In shared-screen co-op, while the main player's dark menu is up, its layer and zoom
			// come from the living co-op character.
			if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen && !GameStateManager.splitScreenCoopMode && p.ID == GameStateManager.mainPlayerIdx)
			{
				Player coopPlayer = PlayerMgr.GetCoopPlayer();
				if (p.IsDarkMenuActive())
				{
					Character coopCharacter = CharMgr.GetPlayerCharacter(coopPlayer);
					if (coopCharacter.dyingFrame <= 1f)
					{
						layer = CharCols.GetLayer(coopCharacter.loc + new Vector2(0f, -10f));
						this.zoom = coopPlayer.camMgr.zoom;
					}
				}
			}
			if (this.boatInFrame > 0f)
			{
				this.boatInFrame -= Game1.frameTime * 0.5f;
			}
			Vector2 escapeLoc = default(Vector2);
			// During the nameless ending, the camera walks along EndGameMgr.escapeVec. Speed in
			// units per second divided by segment length gives the fraction per second. For
			// example, on a 1000-unit segment at node 1 (speed 500), each segment takes 2 seconds.
			if (p.namelessEndFrame > 0f && this.namelessEndNode < EndGameMgr.escapeVec.Length - 1)
			{
				Vector2 segment = EndGameMgr.escapeVec[this.namelessEndNode] - EndGameMgr.escapeVec[this.namelessEndNode + 1];
				float segmentLength = segment.Length();
				float inverseSegmentLength = 1f / segmentLength;
				float camSpeed = 2500f;
				if (this.namelessEndNode != 0)
				{
					if (this.namelessEndNode == 1)
					{
						camSpeed = 500f;
					}
				}
				else
				{
					camSpeed = 100f;
				}
				this.namelessCamFrame += Game1.frameTime * camSpeed * inverseSegmentLength;
				// On passing the end of a segment, the leftover fraction carries into the next
				// one. At the final segment, the node is pinned to Length - 2 with a frame of 1,
				// so the camera rests on the last point.
				if (this.namelessCamFrame >= 1f)
				{
					this.namelessCamFrame -= 1f;
					this.namelessEndNode++;
					if (this.namelessEndNode > EndGameMgr.escapeVec.Length - 2)
					{
						this.namelessEndNode = EndGameMgr.escapeVec.Length - 2;
						this.namelessCamFrame = 1f;
					}
				}
				escapeLoc = EndGameMgr.escapeVec[this.namelessEndNode] + (EndGameMgr.escapeVec[this.namelessEndNode + 1] - EndGameMgr.escapeVec[this.namelessEndNode]) * this.namelessCamFrame;
				layer = CharCols.GetLayer(escapeLoc);
				// Uses curLayer before the layer update below; the blend block can still overwrite
				// it this frame.
				this.indoors = LayerTintCatalog.layerTintData[this.curLayer].indoorf;
			}
			// A new layer starts a fresh 0-to-1 blend only when none is running. If the new layer
			// is the one being blended away from, the roles swap and the frame is inverted so the
			// mix is unchanged. At 0.3 from A to B, returning to A gives frame 0.7 from B to A,
			// which is the same 0.7A + 0.3B. A third layer is ignored until the blend finishes.
			if (layer != this.curLayer)
			{
				if (this.curLayer == this.prevLayer)
				{
					this.curLayer = layer;
					this.layerTransitionFrame = 0f;
				}
				else if (layer == this.prevLayer)
				{
					this.prevLayer = this.curLayer;
					this.curLayer = layer;
					this.layerTransitionFrame = 1f - this.layerTransitionFrame;
				}
			}
			if (this.curLayer == 6 || this.curLayer == 7)
			{
				this.ocean = true;
			}
			else
			{
				this.ocean = false;
			}
			// Between layers with the same indoors flag the blend takes 1 second, or 4 seconds if
			// either layer is 12. Crossing the indoors flag takes 0.1 second. At 1, prevLayer
			// catches up and the blend ends.
			if (this.curLayer != this.prevLayer)
			{
				float blendStep = Game1.frameTime;
				if (LayerTintCatalog.layerTintData[this.curLayer].indoors == LayerTintCatalog.layerTintData[this.prevLayer].indoors)
				{
					if (this.curLayer == 12 || this.prevLayer == 12)
					{
						blendStep = Game1.frameTime * 0.25f;
					}
					else
					{
						blendStep = Game1.frameTime;
					}
				}
				else
				{
					blendStep = Game1.frameTime * 10f;
				}
				this.layerTransitionFrame += blendStep;
				if (this.layerTransitionFrame >= 1f)
				{
					this.layerTransitionFrame = 0f;
					this.prevLayer = this.curLayer;
					this.indoors = LayerTintCatalog.layerTintData[this.curLayer].indoorf;
				}
				else
				{
					this.indoors = LayerTintCatalog.layerTintData[this.prevLayer].indoorf + (LayerTintCatalog.layerTintData[this.curLayer].indoorf - LayerTintCatalog.layerTintData[this.prevLayer].indoorf) * this.layerTransitionFrame;
				}
			}
			// Past Y 52000, the camera tracks the character and slides by up to 200 units over the
			// next 200. For example, Y 52100 gives fraction 0.5 and an offset of +100. This
			// replaces the lead, look and velocity offsets.
			if (playerCharacter.loc.Y > 52000f)
			{
				float sinkFraction = playerCharacter.loc.Y - 52000f;
				sinkFraction /= 200f;
				if (sinkFraction > 0f)
				{
					if (sinkFraction > 1f)
					{
						sinkFraction = 1f;
					}
					this.gScroll = playerCharacter.loc + new Vector2(0f, sinkFraction * 200f);
				}
			}
			else
			{
				// A NaN here would spread into every later frame through the easing, so it is
				// reset to zero first.
				if (float.IsNaN(this.lookVec.X))
				{
					this.lookVec.X = 0f;
				}
				if (float.IsNaN(this.lookVec.Y))
				{
					this.lookVec.Y = 0f;
				}
				this.lookVec += (keyLook - this.lookVec) * Game1.frameTime * 50f;
				this.gScroll += this.lookVec * 150f;
				// In state 1 the whole velocity leads the camera by 0.2 of traj; in other states
				// only the X part does.
				if (playerCharacter.state == 1)
				{
					this.gScroll += playerCharacter.traj * 0.2f;
				}
				else
				{
					this.gScroll.X = this.gScroll.X + playerCharacter.traj.X * 0.2f;
				}
			}
			// Each condition adds to -11; for example, grabbing plus an air juggle gives -11 + 1 +
			// 2 = -8.
			float targetZoom = -11f;
			if (playerCharacter.grabbing > -1)
			{
				targetZoom += 1f;
			}
			if (playerCharacter.script.chargeVal > 0f)
			{
				targetZoom += playerCharacter.script.chargeVal;
			}
			if (playerCharacter.update.airJuggleFrame > 0f)
			{
				targetZoom += 2f;
			}
			if (curLayer == 6)
			{
				targetZoom += 3f;
			}
			if (playerCharacter.grabbing > -1)
			{
				// For grabbed monster types 1, 8 and 9, the camera recentres on the character,
				// zooms one more step and zeroes the character's horizontal traj. That last step
				// changes game state, not just the camera.
				int type = MonsterCatalog.catalog[CharMgr.character[playerCharacter.grabbing].monsterIdx].type;
				if (type == 1 || type == 8 || type == 9)
				{
					this.gScroll = playerCharacter.loc + new Vector2(0f, -100f);
					targetZoom += 1f;
					playerCharacter.traj.X = 0f;
				}
			}
			if (p.endGameFrame > 0f)
			{
				targetZoom -= p.endGameFrame;
			}
			int vidMode = ProjectTower.debug.DebugMgr.vidMode;
			if (vidMode != 1 && vidMode != 2)
			{
				if (vidMode == 3)
				{
					targetZoom += 5f;
				}
			}
			else
			{
				targetZoom += 2f;
			}
			if (arenaIdx < 0)
			{
				this.bossDarkAlpha -= Game1.frameTime;
				if (this.bossDarkAlpha < 0f)
				{
					this.bossDarkAlpha = 0f;
				}
			}
			bool raiseCandles = false;
			// The framing box starts at the player's span from -80 to +50 in Y. When the player is
			// dying in co-op, it starts around the partner instead.
			if (arenaIdx > -1)
			{
				Vector2 boxMin = playerCharacter.loc + new Vector2(0f, -80f);
				Vector2 boxMax = playerCharacter.loc + new Vector2(0f, 50f);
				if (playerCharacter.dyingFrame > 0f && GameStateManager.coopPlayerIdx > -1)
				{
					Character partnerCharacter = (p.ID == GameStateManager.mainPlayerIdx) ? CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer()) : CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
					if (partnerCharacter != null)
					{
						boxMin = partnerCharacter.loc + new Vector2(0f, -80f);
						boxMax = partnerCharacter.loc + new Vector2(0f, 50f);
					}
				}
				// Each boss with a dyingFrame of at most 3 and the boss flag widens the box in X
				// to its position, upward to its height plus 100 above it, and down to 200 below
				// it.
				if (MapMgr.map.triggerMgr.GetAnyArenaBossIdx(arenaIdx))
				{
					Vector2 bossMean = default(Vector2);
					int arenaBossCount = MapMgr.map.triggerMgr.GetArenaBossCount(arenaIdx);
					int framedBossCount = 0;
					bool averageFraming = true;
					for (int i = 0; i < arenaBossCount; i++)
					{
						int arenaBossIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, i);
						if (arenaBossIdx > -1)
						{
							Character character = CharMgr.character[arenaBossIdx];
							Vector2 loc = character.loc;
							if (character.dyingFrame <= 3f && character.boss)
							{
								if (loc.X < boxMin.X)
								{
									boxMin.X = loc.X;
								}
								if (loc.X > boxMax.X)
								{
									boxMax.X = loc.X;
								}
								if (loc.Y - character.rects.height - 100f < boxMin.Y)
								{
									boxMin.Y = loc.Y - character.rects.height - 100f;
								}
								if (loc.Y + 200f > boxMax.Y)
								{
									boxMax.Y = loc.Y + 200f;
								}
								if (MonsterCatalog.catalog[character.monsterIdx].giant)
								{
									// Giant ai 18 gets its own framing: centred on its X, halfway
									// between the current target and 500 above it, offset 200
									// further toward the side the camera is already on, with a
									// fixed far zoom of -12. Clearing averageFraming stops the averaged framing
									// below from replacing this.
									if (MonsterCatalog.catalog[character.monsterIdx].ai == 18)
									{
										averageFraming = false;
										loc = character.loc + new Vector2(0f, -500f);
										if (this.gScroll.Y > character.loc.Y - 500f)
										{
											loc.Y = loc.Y + 200f;
										}
										else
										{
											loc.Y = loc.Y - 200f;
										}
										this.gScroll.X = character.loc.X;
										this.gScroll.Y = (loc.Y + this.gScroll.Y) / 2f;
										targetZoom = -12f;
										if (PlayerMgr.GetMainPlayer().IsRandomized())
										{
											float mainPlayerOffsetX = CharMgr.character[PlayerMgr.GetMainPlayer().charIdx].loc.X - character.loc.X;
											if (Math.Abs(mainPlayerOffsetX) > 850f)
											{
												this.gScroll.X = this.gScroll.X + Math.Sign(mainPlayerOffsetX) * Math.Min(Math.Abs(mainPlayerOffsetX) * (0.2f + (Math.Abs(mainPlayerOffsetX) - 850f) / 700f), 800f);
											}
										}
									}
									else
									{
										// Other giants count toward the mean from a point raised
										// by their own height.
										loc.Y -= character.rects.height;
									}
								}
								framedBossCount++;
								bossMean += loc;
							}
						}
					}
					if (framedBossCount > 0)
					{
						// bossMean is the mean boss position, taking the adjusted loc for giants.
						bossMean /= (float)framedBossCount;
						if (averageFraming)
						{
							// In co-op the box also takes in the living partner and is centred.
							// Zoom is reset to -12 plus 0.01 per unit of excess below 400, where
							// excess is the larger half-extent beyond 300. Half-extents of 500 by
							// 200 give excess 200 and zoom -10. Earlier zoom additions are
							// discarded here.
							if (GameStateManager.coopPlayerIdx > -1)
							{
								Character partnerCharacter = (p.ID == GameStateManager.mainPlayerIdx) ? CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer()) : CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
								if (partnerCharacter != null && partnerCharacter.dyingFrame <= 0f)
								{
									if (partnerCharacter.loc.X < boxMin.X)
									{
										boxMin.X = partnerCharacter.loc.X;
									}
									if (partnerCharacter.loc.X > boxMax.X)
									{
										boxMax.X = partnerCharacter.loc.X;
									}
									if (partnerCharacter.loc.Y - 80f < boxMin.Y)
									{
										boxMin.Y = partnerCharacter.loc.Y - 80f;
									}
									if (partnerCharacter.loc.Y + 50f > boxMax.Y)
									{
										boxMax.Y = partnerCharacter.loc.Y + 50f;
									}
								}
								this.gScroll = (boxMin + boxMax) / 2f;
								Vector2 halfExtent = (boxMax - boxMin) / 2f;
								if (halfExtent.X < 0f)
								{
									halfExtent.X = -halfExtent.X;
								}
								if (halfExtent.Y < 0f)
								{
									halfExtent.Y = -halfExtent.Y;
								}
								float excess = halfExtent.X - 300f;
								float excessY = halfExtent.Y - 300f;
								if (excessY < 0f)
								{
									excessY = 0f;
								}
								if (excess < 0f)
								{
									excess = 0f;
								}
								if (excessY > excess)
								{
									excess = excessY;
								}
								targetZoom = -12f;
								if (excess < 400f)
								{
									targetZoom += (400f - excess) * 0.01f;
								}
							}
							else
							{
								// Solo, the zoom bonus is measured from the boss mean to the
								// current target and added to the existing zoom. An offset of 350
								// gives excess 50 and +3.5. The target then weights the player
								// twice against the boss mean.
								Vector2 bossOffset = bossMean - this.gScroll;
								if (bossOffset.X < 0f)
								{
									bossOffset.X = -bossOffset.X;
								}
								if (bossOffset.Y < 0f)
								{
									bossOffset.Y = -bossOffset.Y;
								}
								float excess = bossOffset.X - 300f;
								float excessY = bossOffset.Y - 300f;
								if (excessY < 0f)
								{
									excessY = 0f;
								}
								if (excess < 0f)
								{
									excess = 0f;
								}
								if (excessY > excess)
								{
									excess = excessY;
								}
								if (excess < 400f)
								{
									targetZoom += (400f - excess) * 0.01f;
								}
								this.gScroll = (bossMean + playerCharacter.loc + playerCharacter.loc) / 3f;
							}
						}
					}
				}
				// The target is kept inside the arena's scale shrunk by 500 in X and 100 in Y
				// around its location.
				Vector2 arenaLoc = MapMgr.map.triggerMgr.GetArenaLoc(arenaIdx);
				Vector2 arenaScale = MapMgr.map.triggerMgr.GetArenaScale(arenaIdx);
				arenaScale.X -= 500f;
				arenaScale.Y -= 100f;
				if (this.gScroll.X < arenaLoc.X - arenaScale.X)
				{
					this.gScroll.X = arenaLoc.X - arenaScale.X;
				}
				if (this.gScroll.X > arenaLoc.X + arenaScale.X)
				{
					this.gScroll.X = arenaLoc.X + arenaScale.X;
				}
				if (this.gScroll.Y < arenaLoc.Y - arenaScale.Y)
				{
					this.gScroll.Y = arenaLoc.Y - arenaScale.Y;
				}
				if (this.gScroll.Y > arenaLoc.Y + arenaScale.Y)
				{
					this.gScroll.Y = arenaLoc.Y + arenaScale.Y;
				}
			}
			else if (sanctuaryIn > -1)
			{
				// Inside a sanctuary the zoom is at least -8 and the target stays within 400 units
				// of it in X. A shrine centres exactly, and raises the candles while it is being
				// claimed.
				bool shrine = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].shrine;
				if (targetZoom < -8f)
				{
					targetZoom = -8f;
				}
				Vector2 sanctuaryLoc = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].loc;
				Vector2 maxOffset = new Vector2(400f, 0f);
				if (this.gScroll.X < sanctuaryLoc.X - maxOffset.X)
				{
					this.gScroll.X = sanctuaryLoc.X - maxOffset.X;
				}
				if (this.gScroll.X > sanctuaryLoc.X + maxOffset.X)
				{
					this.gScroll.X = sanctuaryLoc.X + maxOffset.X;
				}
				if (shrine)
				{
					this.gScroll.X = sanctuaryLoc.X;
					if (MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].claimFrame > 0f)
					{
						raiseCandles = true;
					}
				}
			}
			if (raiseCandles)
			{
				if (this.candleAlpha < 1f)
				{
					this.candleAlpha += Game1.frameTime;
					if (this.candleAlpha > 1f)
					{
						this.candleAlpha = 1f;
					}
				}
			}
			else if (this.candleAlpha > 0f)
			{
				this.candleAlpha -= Game1.frameTime;
				if (this.candleAlpha < 0f)
				{
					this.candleAlpha = 0f;
				}
			}
			// easeRate is the scroll easing rate per second; modes below set it from 1 (slow drift)
			// to 10 (near snap).
			float easeRate = 3f;
			bool scarecrowActive = false;
			if (p != null)
			{
				// In shared-screen co-op, an execution between the two players centres the camera
				// between them with a close zoom.
				if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen && !GameStateManager.splitScreenCoopMode)
				{
					Character partnerCharacter = CharMgr.GetPlayerCharacter(PlayerMgr.player[GameStateManager.coopPlayerIdx == p.ID ? GameStateManager.mainPlayerIdx : GameStateManager.coopPlayerIdx]);
					if (playerCharacter.grabbingExe == partnerCharacter.ID || partnerCharacter.grabbingExe == playerCharacter.ID)
					{
						this.gScroll.X = (playerCharacter.loc.X + partnerCharacter.loc.X) / 2f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						targetZoom = -6f;
						easeRate = 2f;
					}
				}
				else
				{
					// This branch also runs solo, in split screen, and while coopMenuOpen is set.
					if (p.playerInv.active)
					{
						this.gScroll.X = playerCharacter.loc.X + 60f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						targetZoom = -4f;
						easeRate = 10f;
					}
					else if (p.dialog.active)
					{
						// face 1 gives +30 and face 0 gives -30, which nudges the view toward the
						// facing side during dialog.
						this.gScroll.X = playerCharacter.loc.X + ((float)playerCharacter.face - 0.5f) * 60f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						targetZoom = -5f;
						easeRate = 10f;
						if (p.dialog.menuMgr.active)
						{
							if (p.dialog.menuMgr.curLev == 12)
							{
								this.gScroll.Y = this.gScroll.Y + 80f;
							}
							if (p.dialog.menuMgr.curLev == 14)
							{
								scarecrowActive = this.ScareCrowCheck(p);
							}
						}
						else if (p.dialog.dialogCatIdx > -1)
						{
							scarecrowActive = this.ScareCrowCheck(p);
						}
						// These checks run in order, so the upgrade framing overrides the rune
						// framing, which overrides the level-up framing.
						if (p.levelupFrame > 0f)
						{
							this.gScroll = playerCharacter.loc + new Vector2(0f, -40f);
						}
						if (p.runeGetFrame > 0f)
						{
							this.gScroll = playerCharacter.loc + new Vector2(((playerCharacter.face == 1) ? 1f : -1f) * 40f, -40f);
						}
						if (p.draw.upgradeFrame > 0f && p.dialog.npcIdx > -1)
						{
							this.gScroll = (playerCharacter.loc + CharMgr.character[p.dialog.npcIdx].loc) / 2f + new Vector2(0f, -140f);
						}
					}
					else
					{
						string animName = playerCharacter.anim.animName;
						switch (animName)
						{
						case "icon":
						case "desec":
							this.gScroll.X = playerCharacter.loc.X + ((float)playerCharacter.face - 0.5f) * 120f;
							this.gScroll.Y = playerCharacter.loc.Y - 100f;
							targetZoom = -5f;
							easeRate = 1f;
							break;
						case "stomp":
						case "shieldstomp":
						case "iexecute":
						case "bexecute":
						case "bgexecute":
							if (playerCharacter.grabbingExe > -1)
							{
								this.gScroll.X = playerCharacter.loc.X + ((float)playerCharacter.face - 0.5f) * 40f;
								this.gScroll.Y = playerCharacter.loc.Y - 100f;
								targetZoom = -6f;
								easeRate = 2f;
							}
							break;
						}
					}
					// A rune pickup reframes the camera even outside dialog, and forces zoom -8.
					if (p.runeGetFrame > 0f)
					{
						this.gScroll = playerCharacter.loc + new Vector2(0f, -40f);
						targetZoom = -8f;
					}
				}
			}
			// The scarecrow case lifts the view 60 units and jitters the zoom target by up to 1
			// each frame.
			if (scarecrowActive)
			{
				this.gScroll.Y = this.gScroll.Y - 60f;
				targetZoom += Rand.GetRandomFloat(-1f, 1f);
				if (this.scarecrowfreak < 1f)
				{
					this.scarecrowfreak += Game1.frameTime * 0.25f;
					if (this.scarecrowfreak >= 1f)
					{
						this.scarecrowfreak = 1f;
					}
				}
			}
			else if (this.scarecrowfreak > 0f)
			{
				this.scarecrowfreak -= Game1.frameTime;
				if (this.scarecrowfreak <= 0f)
				{
					this.scarecrowfreak = 0f;
				}
			}
			if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen)
			{
				if (GameStateManager.splitScreenCoopMode)
				{
					targetZoom -= 3f;
				}
				else
				{
					// In shared-screen co-op, the target is averaged with the partner's gScroll,
					// or copied from it while this character is dying and the partner is not.
					Player partnerPlayer = (GameStateManager.mainPlayerIdx == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer();
					if (CharMgr.GetPlayerCharacter(partnerPlayer).dyingFrame <= 1f)
					{
						if (playerCharacter.dyingFrame > 1f)
						{
							this.gScroll = partnerPlayer.camMgr.gScroll;
						}
						else
						{
							this.gScroll = (this.gScroll + partnerPlayer.camMgr.gScroll) / 2f;
						}
					}
					// A 400-unit screen offset is divided by cannedDepth[0], the same conversion
					// the map-edge correction below uses.
					float darkMenuOffset = 400f / ScrollManager.cannedDepth[0];
					if (partnerPlayer.IsDarkMenuActive() && CharMgr.GetPlayerCharacter(this.player).dyingFrame < 1f)
					{
						this.gScroll = playerCharacter.loc + new Vector2(darkMenuOffset, -60f);
					}
					else if (p.IsDarkMenuActive() && CharMgr.GetPlayerCharacter(partnerPlayer).dyingFrame < 1f)
					{
						this.gScroll = CharMgr.GetPlayerCharacter(partnerPlayer).loc + new Vector2(-darkMenuOffset, -60f);
					}
					else if (GameStateManager.mainPlayerIdx != p.ID || CharMgr.GetPlayerCharacter(partnerPlayer).dyingFrame <= 1f)
					{
						// Spread is the larger of the X gap and the Y gap times 16/9 between the
						// two cameras. Beyond 300, each unit lowers the zoom by 0.01, down to -15.
						// For example, a 500 by 200 gap gives Y 355.6, spread 500 and -2 zoom.
						Vector2 scrollGap = PlayerMgr.GetMainPlayer().camMgr.scroll - PlayerMgr.GetCoopPlayer().camMgr.scroll;
						if (scrollGap.X < 0f)
						{
							scrollGap.X = -scrollGap.X;
						}
						if (scrollGap.Y < 0f)
						{
							scrollGap.Y = -scrollGap.Y;
						}
						scrollGap.Y *= 1.7777778f;
						if (scrollGap.Y > scrollGap.X)
						{
							scrollGap.X = scrollGap.Y;
						}
						if (scrollGap.X > 300f)
						{
							targetZoom -= (scrollGap.X - 300f) * 0.01f;
							if (targetZoom < -15f)
							{
								targetZoom = -15f;
							}
						}
					}
					// While the main player has menu 19 open, both cameras frame the main
					// character.
					if (p.ID == GameStateManager.coopPlayerIdx)
					{
						if (partnerPlayer.dialog.active && partnerPlayer.dialog.menuMgr.curLev == 19)
						{
							this.gScroll = CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer()).loc + new Vector2(0f, -60f);
						}
					}
					else if (p.dialog.active && p.dialog.menuMgr.curLev == 19)
					{
						this.gScroll = playerCharacter.loc + new Vector2(0f, -60f);
					}
				}
			}
			// In the early keys of takehead, the target equals the current scroll, so the camera
			// holds still; after key 5 it centres on the drawn body.
			if (playerCharacter.anim.animName == "takehead")
			{
				targetZoom = -8f;
				if (playerCharacter.anim.key > 5)
				{
					targetZoom = -6f;
					this.gScroll = ScrollManager.GetRealLoc(playerCharacter.draw.drawCenter, 0f) + new Vector2(0f, -50f);
				}
				else
				{
					this.gScroll = this.scroll;
				}
			}
			// The shake grows along the escape path: 10 on node 0, 40 on node 1, then 400. Zoom
			// drops to -10 after the first node.
			if (p.namelessEndFrame > 0f)
			{
				float shakeAmount = 400f;
				if (this.namelessEndNode != 0)
				{
					if (this.namelessEndNode != 1)
					{
						shakeAmount = 400f;
					}
					else
					{
						shakeAmount = 40f;
					}
				}
				else
				{
					shakeAmount = 10f;
				}
				if (this.namelessEndNode > 0)
				{
					targetZoom = -10f;
				}
				this.gScroll = escapeLoc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * shakeAmount;
			}
			if (this.quake.quake > 0f)
			{
				this.gScroll += this.quake.quake * Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 550f;
			}
			if (GameStateManager.flashingEndFrame > 0f && GameStateManager.flashingEndFrame < 2.9f)
			{
				// Scaling by frameTime keeps the jitter's size tied to the frame length.
				this.gScroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 1000000f * Game1.frameTime;
			}
			// The clamp makes long frames snap to the target instead of overshooting. Rate 10 at
			// frameTime 0.05 gives 0.5; at 0.2 it would give 2, so it snaps.
			float easeStep = Game1.frameTime * easeRate;
			if (easeStep > 1f)
			{
				easeStep = 1f;
			}
			this.scroll += (this.gScroll - this.scroll) * easeStep;
			// Zoom always eases at rate 1, independent of easeRate.
			this.zoom += (targetZoom - this.zoom) * Game1.frameTime;
			// The ashore animation skips the easing and places the camera directly.
			if (playerCharacter.anim.animName == "ashore")
			{
				this.scroll = playerCharacter.loc + new Vector2(((playerCharacter.face == 1) ? 1f : -1f) * 200f, -100f);
				this.zoom = targetZoom;
			}
			// Pushed into ScrollManager early so GetScreenLoc measures the map edges with this
			// frame's camera.
			ScrollManager.scroll = this.scroll;
			ScrollManager.zoom = this.zoom;
			// The map spans xUnits by yUnits tiles of 64 units. If an edge shows inside the
			// screen, scroll shifts by the overlap divided by depth.
			Vector2 mapStartScreenLoc = ScrollManager.GetScreenLoc(new Vector2(0f, 0f), 0);
			Vector2 mapEndScreenLoc = ScrollManager.GetScreenLoc(new Vector2((float)(MapMgr.GetMap().xUnits * 64), (float)(MapMgr.GetMap().yUnits * 64)), 0);
			if (mapStartScreenLoc.X > 0f)
			{
				this.scroll.X = this.scroll.X + mapStartScreenLoc.X / ScrollManager.cannedDepth[0];
			}
			if (mapEndScreenLoc.X < ScrollManager.screenSize.X)
			{
				this.scroll.X = this.scroll.X - (ScrollManager.screenSize.X - mapEndScreenLoc.X) / ScrollManager.cannedDepth[0];
			}
			// In randomized mode the top edge is not enforced, except in an arena whose first boss
			// is not ai 18.
			if (mapStartScreenLoc.Y > 0f && !PlayerMgr.GetMainPlayer().IsRandomized())
			{
				this.scroll.Y = this.scroll.Y + mapStartScreenLoc.Y / ScrollManager.cannedDepth[0];
			}
			else if (mapStartScreenLoc.Y > 0f && PlayerMgr.GetMainPlayer().IsRandomized() && arenaIdx > -1)
			{
				int firstBossIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, 0);
				if (firstBossIdx > -1 && MonsterCatalog.catalog[CharMgr.character[firstBossIdx].monsterIdx].ai != 18)
				{
					this.scroll.Y = this.scroll.Y + mapStartScreenLoc.Y / ScrollManager.cannedDepth[0];
				}
			}
			if (mapEndScreenLoc.Y < ScrollManager.screenSize.Y)
			{
				this.scroll.Y = this.scroll.Y - (ScrollManager.screenSize.Y - mapEndScreenLoc.Y) / ScrollManager.cannedDepth[0];
			}
			if (float.IsNaN(this.scroll.X))
			{
				this.scroll.X = 0f;
			}
			if (float.IsNaN(this.scroll.Y))
			{
				this.scroll.Y = 0f;
			}
			// In game states 0 and 2 the camera ignores everything above and sways on a fixed
			// ellipse driven by LogoRender.frame.
			if (GameStateManager.gameState == 0 || GameStateManager.gameState == 2)
			{
				this.scroll = new Vector2(-691f, 14857.99f) + new Vector2((float)Math.Cos(LogoRender.frame * 0.1f), (float)Math.Sin(LogoRender.frame * 0.1f)) * new Vector2(700f, 10f) + new Vector2(0f, -100f);
				this.zoom = -10f;
			}
			ScrollManager.candleAlpha = this.candleAlpha;
			ScrollManager.scroll = this.scroll;
			ScrollManager.zoom = this.zoom;
			// In co-op the co-op player's toast moves the main player's camera. The toast's
			// ScrollManager values are then copied back, so both cameras follow it.
			if (BossToast.active)
			{
				if (BossToast.active && BossToast.frame <= 1f)
				{
					this.originVec = this.scroll;
					this.origZoom = this.zoom;
				}
				if (GameStateManager.coopPlayerIdx == p.ID)
				{
					BossToast.UpdateScroll(PlayerMgr.GetMainPlayer().camMgr);
				}
				else
				{
					BossToast.UpdateScroll(this);
				}
				if (GameStateManager.coopPlayerIdx > -1)
				{
					this.scroll = ScrollManager.scroll;
					this.zoom = ScrollManager.zoom;
				}
			}
			// The screen corners need the canned values refreshed for the final scroll and zoom.
			ScrollManager.UpdateCannedValues();
			ScrollManager.tL = ScrollManager.GetRealLoc(Vector2.Zero, 1f);
			ScrollManager.bR = ScrollManager.GetRealLoc(ScrollManager.screenSize, 1f);
			this.tL = ScrollManager.tL;
			this.bR = ScrollManager.bR;
			// On entering an arena, a toast for its first boss is shown only if the partner is not
			// already in one. A living partner outside any arena is moved to this character.
			if (prevArenaIdx == -1 && this.latestArenaIdx > -1)
			{
				int partnerArenaIdx = -1;
				if (GameStateManager.coopPlayerIdx > -1)
				{
					Player partnerPlayer = (PlayerMgr.GetMainPlayer().ID == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer();
					if (partnerPlayer != null)
					{
						Character partnerCharacter = CharMgr.GetPlayerCharacter(partnerPlayer);
						partnerArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(partnerCharacter);
					}
				}
				if (partnerArenaIdx < 0)
				{
					if (GameStateManager.coopPlayerIdx == p.ID)
					{
						BossToast.Set(MapMgr.map.triggerMgr.GetArenaBossIdx(this.latestArenaIdx, 0), GameStateManager.GetMainPlayer().camMgr);
					}
					else
					{
						BossToast.Set(MapMgr.map.triggerMgr.GetArenaBossIdx(this.latestArenaIdx, 0), this);
					}
					if (GameStateManager.coopPlayerIdx > -1)
					{
						Character partnerCharacter = CharMgr.GetPlayerCharacter((PlayerMgr.GetMainPlayer().ID == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer());
						if (partnerCharacter.hp > 0f && MapMgr.map.triggerMgr.GetActiveArenaIdx(partnerCharacter) < 0)
						{
							PlayerMgr.MoveCoopCharToMainChar(partnerCharacter, playerCharacter);
						}
					}
				}
			}
			// Only the main player's camera updates the shared dots, using its own curLayer.
			if (this.player.ID == GameStateManager.mainPlayerIdx)
			{
				this.dotsMgr.Update(Game1.frameTime, this.curLayer);
			}
		}
		/// <summary>
		/// True when the dialog is named "scarecrow" and the current node is not a "..." line in
		/// the current language. That includes having no node, or null or empty text.
		/// </summary>
		private bool ScareCrowCheck(Player p)
		{
			if (DialogMgr.dialogList[p.dialog.dialogCatIdx].name == "scarecrow" && (p.dialog.dialogCatNodeIdx <= -1 || DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text == null || DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text.Length == 0 || !(DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text[0] == "...")))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// In shared-screen co-op, the full bump applies only when both character indices belong to
		/// players; otherwise only 1% applies, so p = 2 adds 0.02.
		/// </summary>
		internal void ZoomBump(float p, int meIdx, int otherIdx)
		{
			if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
			{
				if (meIdx > -1 && otherIdx > -1 && CharMgr.character[meIdx].playerIdx > -1 && CharMgr.character[otherIdx].playerIdx > -1)
				{
					this.zoom += p;
					return;
				}
				this.zoom += p * 0.01f;
				return;
			}
			else
			{
				this.zoom += p;
			}
		}
		/// <summary>
		/// Without character indices, shared-screen co-op always takes the 1% bump.
		/// </summary>
		internal void ZoomBump(float p)
		{
			if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
			{
				this.zoom += p * 0.01f;
				return;
			}
			this.zoom += p;
		}
	}
}
