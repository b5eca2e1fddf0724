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
	/// <summary>
	/// Per-player camera state. Update runs once per frame and writes the result into the shared
	/// ScrollManager, so with two players the last camera updated is the one that holds the
	/// globals.
	/// </summary>
	public class CamMgr
	{
		public Vector2 lookVec;
		public Vector2 scroll;
		public float zoom;
		private Player player;
		public float indoors;
		public bool ocean;
		public int curLayer;
		public int prevLayer;
		public float layerTransitionFrame;
		public float xOut;
		public float bossDarkAlpha;
		public int latestArenaIdx;
		public DotsMgr dotsMgr;
		public Vector2 tL;
		public Vector2 bR;
		public PlayerQuake quake;
		public Vector2 originVec;
		public float origZoom;
		public float candleAlpha;
		public float scarecrowfreak;
		public float boatInFrame;
		public float namelessCamFrame;
		public int namelessEndNode;
		public Vector2 gScroll;
		public CamMgr(Player player)
		{
			this.player = player;
			this.dotsMgr = new DotsMgr(player);
			this.quake = new PlayerQuake(player);
		}
		/// <summary>
		/// Order matters: the target gScroll is built first, then overridden by arena, sanctuary,
		/// menu, co-op and ending rules, then eased into scroll/zoom, clamped to the map, and only
		/// then published.
		/// </summary>
		public void Update()
		{
			this.quake.Update();
			// A player with no character has nothing to follow; the quake still decays above so
			// shake doesn't freeze.
			if (this.player.charIdx < 0)
			{
				return;
			}
			Player p = this.player;
			Character playerCharacter = CharMgr.character[this.player.charIdx];
			// In co-op a dead non-co-op player follows the co-op partner instead; if both are
			// dying the camera holds its last frame.
			if (GameStateManager.coopPlayerIdx > -1 && playerCharacter.dyingFrame > 1f && GameStateManager.coopPlayerIdx != p.ID)
			{
				playerCharacter = CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer());
				if (playerCharacter.dyingFrame > 1f)
				{
					return;
				}
			}
			// The previous arena index is kept so leaving an arena (entering from -1) can be
			// detected at the end of the frame.
			int num = this.latestArenaIdx;
			int num2 = MapMgr.map.triggerMgr.GetActiveArenaIdx(playerCharacter);
			this.latestArenaIdx = num2;
			if (num2 > -1)
			{
				MapMgr.map.triggerMgr.CheckArenaFlashingEnd(num2);
			}
			int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
			Vector2 keyLook = playerCharacter.keys.lookVec;
			// Look-ahead target in world units, signed by facing: 200 ahead, halved in co-op so
			// both players stay framed, a quarter in vidMode 3, zero for end-game characters,
			// halved again during air juggles. Co-op plus juggle gives 50.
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
			// Slides xOut toward xOutMax at 200 units/sec without overshoot; turning round from
			// +200 to -200 takes 2 seconds.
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
			this.gScroll = playerCharacter.loc + new Vector2(this.xOut, -100f);
			if (playerCharacter.buffs.GetUpsideDown())
			{
				this.gScroll.Y = this.gScroll.Y + 200f;
			}
			// Sampled 10 units above the feet so a character standing on a boundary reads the
			// layer it is in, not the floor below. A grabbed target's layer wins.
			int layer = CharCols.GetLayer(playerCharacter.loc + new Vector2(0f, -10f));
			if (playerCharacter.grabbing > -1)
			{
				layer = CharCols.GetLayer(CharMgr.character[playerCharacter.grabbing].loc + new Vector2(0f, -10f));
			}
			bool coopMenuOpen = false;
			// curLev 19 is treated as the co-op menu; while the main player has it open, the
			// shared-camera co-op rules below are skipped.
			if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.mainPlayerIdx == p.ID && p.dialog.active && p.dialog.menuMgr.active && p.dialog.menuMgr.curLev == 19)
			{
				coopMenuOpen = true;
			}
			if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen && !GameStateManager.splitScreenCoopMode && p.ID == GameStateManager.mainPlayerIdx)
			{
				Player coopPlayer = PlayerMgr.GetCoopPlayer();
				if (p.IsDarkMenuActive())
				{
					Character playerCharacter3 = CharMgr.GetPlayerCharacter(coopPlayer);
					if (playerCharacter3.dyingFrame <= 1f)
					{
						layer = CharCols.GetLayer(playerCharacter3.loc + new Vector2(0f, -10f));
						this.zoom = coopPlayer.camMgr.zoom;
					}
				}
			}
			if (this.boatInFrame > 0f)
			{
				this.boatInFrame -= Game1.frameTime * 0.5f;
			}
			Vector2 vector = default(Vector2);
			// Scripted escape: the camera walks the escapeVec polyline. Speed is units/sec divided
			// by segment length, so the first segment moves at 100/sec, the second at 500/sec and
			// the rest at 2500/sec regardless of segment length.
			if (p.namelessEndFrame > 0f && this.namelessEndNode < EndGameMgr.escapeVec.Length - 1)
			{
				Vector2 v = EndGameMgr.escapeVec[this.namelessEndNode] - EndGameMgr.escapeVec[this.namelessEndNode + 1];
				float num3 = v.Length();
				float num4 = 1f / num3;
				float num5 = 2500f;
				int num6 = this.namelessEndNode;
				if (num6 != 0)
				{
					if (num6 == 1)
					{
						num5 = 500f;
					}
				}
				else
				{
					num5 = 100f;
				}
				this.namelessCamFrame += Game1.frameTime * num5 * num4;
				if (this.namelessCamFrame >= 1f)
				{
					this.namelessCamFrame -= 1f;
					this.namelessEndNode++;
					// At the last segment the frame is pinned to 1 so the camera rests on the
					// final point rather than indexing past the array.
					if (this.namelessEndNode > EndGameMgr.escapeVec.Length - 2)
					{
						this.namelessEndNode = EndGameMgr.escapeVec.Length - 2;
						this.namelessCamFrame = 1f;
					}
				}
				vector = EndGameMgr.escapeVec[this.namelessEndNode] + (EndGameMgr.escapeVec[this.namelessEndNode + 1] - EndGameMgr.escapeVec[this.namelessEndNode]) * this.namelessCamFrame;
				layer = CharCols.GetLayer(vector);
				this.indoors = LayerTintCatalog.layerTintData[this.curLayer].indoorf;
			}
			// Layer blending keeps only two layers. A new layer starts a fresh blend only when
			// none is running; going back to prevLayer mid-blend swaps the pair and mirrors the
			// frame, so 0.3 done becomes 0.7 and the tint reverses without a jump. A third layer
			// during a blend is ignored until it finishes.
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
			int num7 = this.curLayer;
			if (num7 == 6 || num7 == 7)
			{
				this.ocean = true;
			}
			else
			{
				this.ocean = false;
			}
			if (this.curLayer != this.prevLayer)
			{
				float num8 = Game1.frameTime;
				// Blend rate: one second between layers with the same indoor flag, four seconds
				// when layer 12 is involved, and a tenth of a second across an indoor/outdoor
				// change.
				if (LayerTintCatalog.layerTintData[this.curLayer].indoors == LayerTintCatalog.layerTintData[this.prevLayer].indoors)
				{
					if (this.curLayer == 12 || this.prevLayer == 12)
					{
						num8 = Game1.frameTime * 0.25f;
					}
					else
					{
						num8 = Game1.frameTime;
					}
				}
				else
				{
					num8 = Game1.frameTime * 10f;
				}
				this.layerTransitionFrame += num8;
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
			// Below Y 52000 the camera stops leading and sinks up to 200 units under the character
			// over the first 200 units of fall; look and velocity lead are skipped.
			if (playerCharacter.loc.Y > 52000f)
			{
				float num9 = playerCharacter.loc.Y - 52000f;
				num9 /= 200f;
				if (num9 > 0f)
				{
					if (num9 > 1f)
					{
						num9 = 1f;
					}
					this.gScroll = playerCharacter.loc + new Vector2(0f, num9 * 200f);
				}
			}
			else
			{
				// A NaN in lookVec would spread into scroll forever, so it is reset before easing.
				if (float.IsNaN(this.lookVec.X))
				{
					this.lookVec.X = 0f;
				}
				if (float.IsNaN(this.lookVec.Y))
				{
					this.lookVec.Y = 0f;
				}
				// frameTime*50 makes this nearly a snap at normal frame rates; the look stick then
				// shifts the target by up to 150 units.
				this.lookVec += (keyLook - this.lookVec) * Game1.frameTime * 50f;
				this.gScroll += this.lookVec * 150f;
				// Velocity lead: on both axes in state 1, otherwise only horizontally so jumps and
				// falls don't bob the view.
				if (playerCharacter.state == 1)
				{
					this.gScroll += playerCharacter.traj * 0.2f;
				}
				else
				{
					this.gScroll.X = this.gScroll.X + playerCharacter.traj.X * 0.2f;
				}
			}
			// Zoom target; more negative is further out. Each modifier below nudges in from -11,
			// and mode-specific blocks later overwrite it outright.
			float num10 = -11f;
			if (playerCharacter.grabbing > -1)
			{
				num10 += 1f;
			}
			if (playerCharacter.script.chargeVal > 0f)
			{
				num10 += playerCharacter.script.chargeVal;
			}
			if (playerCharacter.update.airJuggleFrame > 0f)
			{
				num10 += 2f;
			}
			if (curLayer == 6)
			{
				num10 += 3f;
			}
			if (playerCharacter.grabbing > -1)
			{
				// Monster types 1, 8 and 9 lock the camera on the grabber and stop its horizontal
				// motion while held.
				int type = MonsterCatalog.catalog[CharMgr.character[playerCharacter.grabbing].monsterIdx].type;
				if (type == 1 || type == 8 || type == 9)
				{
					this.gScroll = playerCharacter.loc + new Vector2(0f, -100f);
					num10 += 1f;
					playerCharacter.traj.X = 0f;
				}
			}
			if (p.endGameFrame > 0f)
			{
				num10 -= p.endGameFrame;
			}
			int vidMode = ProjectTower.debug.DebugMgr.vidMode;
			if (vidMode != 1 && vidMode != 2)
			{
				if (vidMode == 3)
				{
					num10 += 5f;
				}
			}
			else
			{
				num10 += 2f;
			}
			// Outside an arena the boss darkening fades over one second and never goes below zero.
			if (num2 < 0)
			{
				this.bossDarkAlpha -= Game1.frameTime;
				if (this.bossDarkAlpha < 0f)
				{
					this.bossDarkAlpha = 0f;
				}
			}
			bool flag = false;
			if (num2 > -1)
			{
				// Arena framing box starts as 80 above to 50 below the character; if it is dying
				// in co-op, the partner's box is used instead.
				Vector2 vector2 = playerCharacter.loc + new Vector2(0f, -80f);
				Vector2 vector3 = playerCharacter.loc + new Vector2(0f, 50f);
				if (playerCharacter.dyingFrame > 0f && GameStateManager.coopPlayerIdx > -1)
				{
					Character playerCharacter4 = (p.ID == GameStateManager.mainPlayerIdx) ? CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer()) : CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
					if (playerCharacter4 != null)
					{
						vector2 = playerCharacter4.loc + new Vector2(0f, -80f);
						vector3 = playerCharacter4.loc + new Vector2(0f, 50f);
					}
				}
				if (MapMgr.map.triggerMgr.GetAnyArenaBossIdx(num2))
				{
					Vector2 vector4 = default(Vector2);
					int arenaBossCount = MapMgr.map.triggerMgr.GetArenaBossCount(num2);
					int num11 = 0;
					bool flag2 = true;
					for (int i = 0; i < arenaBossCount; i++)
					{
						int arenaBossIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(num2, i);
						if (arenaBossIdx > -1)
						{
							Character character = CharMgr.character[arenaBossIdx];
							Vector2 loc = character.loc;
							// Only bosses not yet far into dying widen the box; dyingFrame above 3
							// drops them out.
							if (character.dyingFrame <= 3f && character.boss)
							{
								if (loc.X < vector2.X)
								{
									vector2.X = loc.X;
								}
								if (loc.X > vector3.X)
								{
									vector3.X = loc.X;
								}
								if (loc.Y - character.rects.height - 100f < vector2.Y)
								{
									vector2.Y = loc.Y - character.rects.height - 100f;
								}
								if (loc.Y + 200f > vector3.Y)
								{
									vector3.Y = loc.Y + 200f;
								}
								if (MonsterCatalog.catalog[character.monsterIdx].giant)
								{
									// Giant ai 18 gets its own framing: centred on its X, halfway
									// between the current target and 500 above it, offset 200
									// further toward the side the camera is already on, with a
									// fixed far zoom of -12. flag2 stops the averaged framing
									// below from replacing this.
									if (MonsterCatalog.catalog[character.monsterIdx].ai == 18)
									{
										flag2 = false;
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
										num10 = -12f;
										// In randomized runs, when the main player is over 850
										// units from this boss, the camera leans toward them,
										// capped at 800 in that direction. At a distance of 1200:
										// 1200*(0.2+0.5)=840, capped to 800.
										if (PlayerMgr.GetMainPlayer().IsRandomized())
										{
											float num12 = CharMgr.character[PlayerMgr.GetMainPlayer().charIdx].loc.X - character.loc.X;
											if (Math.Abs((double)num12) > 850.0)
											{
												this.gScroll.X = this.gScroll.X + Math.Sign(num12) * Math.Min(Math.Abs(num12) * (0.2f + (Math.Abs(num12) - 850f) / 700f), 800f);
											}
										}
									}
									else
									{
										loc.Y -= character.rects.height;
									}
								}
								num11++;
								vector4 += loc;
							}
						}
					}
					if (num11 > 0)
					{
						// vector4 is the mean boss position, taking the adjusted loc for giants.
						vector4 /= (float)num11;
						if (flag2)
						{
							// Co-op frames the box holding bosses and live players. The larger
							// half-extent beyond 300 sets zoom: zero excess gives -8, and 400 or
							// more gives -12.
							if (GameStateManager.coopPlayerIdx > -1)
							{
								Character character2 = (p.ID == GameStateManager.mainPlayerIdx) ? CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer()) : CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
								if (character2 != null && character2.dyingFrame <= 0f)
								{
									if (character2.loc.X < vector2.X)
									{
										vector2.X = character2.loc.X;
									}
									if (character2.loc.X > vector3.X)
									{
										vector3.X = character2.loc.X;
									}
									if (character2.loc.Y - 80f < vector2.Y)
									{
										vector2.Y = character2.loc.Y - 80f;
									}
									if (character2.loc.Y + 50f > vector3.Y)
									{
										vector3.Y = character2.loc.Y + 50f;
									}
								}
								this.gScroll = (vector2 + vector3) / 2f;
								Vector2 v2 = (vector3 - vector2) / 2f;
								if (v2.X < 0f)
								{
									v2.X = -v2.X;
								}
								if (v2.Y < 0f)
								{
									v2.Y = -v2.Y;
								}
								// Example: box half-size 500x200 gives excess 200, so zoom -12+2 =
								// -10.
								float num13 = v2.X - 300f;
								float num14 = v2.Y - 300f;
								if (num14 < 0f)
								{
									num14 = 0f;
								}
								if (num13 < 0f)
								{
									num13 = 0f;
								}
								if (num14 > num13)
								{
									num13 = num14;
								}
								num10 = -12f;
								if (num13 < 400f)
								{
									num10 += (400f - num13) * 0.01f;
								}
							}
							else
							{
								// Solo uses the same excess rule on the distance from target to
								// boss mean, then centres on a point weighted two-thirds toward
								// the player.
								Vector2 v3 = vector4 - this.gScroll;
								if (v3.X < 0f)
								{
									v3.X = -v3.X;
								}
								if (v3.Y < 0f)
								{
									v3.Y = -v3.Y;
								}
								float num15 = v3.X - 300f;
								float num16 = v3.Y - 300f;
								if (num16 < 0f)
								{
									num16 = 0f;
								}
								if (num15 < 0f)
								{
									num15 = 0f;
								}
								if (num16 > num15)
								{
									num15 = num16;
								}
								if (num15 < 400f)
								{
									num10 += (400f - num15) * 0.01f;
								}
								Vector2 vector5 = (vector4 + playerCharacter.loc + playerCharacter.loc) / 3f;
								this.gScroll = vector5;
							}
						}
					}
				}
				// Target is clamped inside the arena shrunk by 500 horizontally and 100
				// vertically; the arena scale is presumed larger than that, otherwise the min/max
				// bounds cross.
				Vector2 vector6 = MapMgr.map.triggerMgr.GetArenaLoc(num2);
				Vector2 arenaScale = MapMgr.map.triggerMgr.GetArenaScale(num2);
				arenaScale.X -= 500f;
				arenaScale.Y -= 100f;
				if (this.gScroll.X < vector6.X - arenaScale.X)
				{
					this.gScroll.X = vector6.X - arenaScale.X;
				}
				if (this.gScroll.X > vector6.X + arenaScale.X)
				{
					this.gScroll.X = vector6.X + arenaScale.X;
				}
				if (this.gScroll.Y < vector6.Y - arenaScale.Y)
				{
					this.gScroll.Y = vector6.Y - arenaScale.Y;
				}
				if (this.gScroll.Y > vector6.Y + arenaScale.Y)
				{
					this.gScroll.Y = vector6.Y + arenaScale.Y;
				}
			}
			else if (sanctuaryIn > -1)
			{
				bool shrine = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].shrine;
				// Sanctuaries cap zoom-out at -8 and keep the target within 400 units
				// horizontally; shrines centre fully, and a claim in progress raises candle light.
				if (num10 < -8f)
				{
					num10 = -8f;
				}
				Vector2 vector7 = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].loc;
				Vector2 vector8 = new Vector2(400f, 0f);
				if (this.gScroll.X < vector7.X - vector8.X)
				{
					this.gScroll.X = vector7.X - vector8.X;
				}
				if (this.gScroll.X > vector7.X + vector8.X)
				{
					this.gScroll.X = vector7.X + vector8.X;
				}
				if (shrine)
				{
					this.gScroll.X = vector7.X;
					if (MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].claimFrame > 0f)
					{
						flag = true;
					}
				}
			}
			if (flag)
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
			// num17 is the scroll easing rate per second; modes below set it from 1 (slow drift)
			// to 10 (near snap).
			float num17 = 3f;
			bool flag3 = false;
			if (p != null)
			{
				if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen && !GameStateManager.splitScreenCoopMode)
				{
					Character playerCharacter5 = CharMgr.GetPlayerCharacter(PlayerMgr.player[GameStateManager.coopPlayerIdx == p.ID ? GameStateManager.mainPlayerIdx : GameStateManager.coopPlayerIdx]);
					// Execution of one co-op player by the other centres on both.
					if (playerCharacter.grabbingExe == playerCharacter5.ID || playerCharacter5.grabbingExe == playerCharacter.ID)
					{
						this.gScroll.X = (playerCharacter.loc.X + playerCharacter5.loc.X) / 2f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						num10 = -6f;
						num17 = 2f;
					}
				}
				else
				{
					if (p.playerInv.active)
					{
						this.gScroll.X = playerCharacter.loc.X + 60f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						num10 = -4f;
						num17 = 10f;
					}
					else if (p.dialog.active)
					{
						// face is 0 or 1, so (face-0.5)*60 offsets 30 units toward the facing
						// side.
						this.gScroll.X = playerCharacter.loc.X + ((float)playerCharacter.face - 0.5f) * 60f;
						this.gScroll.Y = playerCharacter.loc.Y - 100f;
						num10 = -5f;
						num17 = 10f;
						if (p.dialog.menuMgr.active)
						{
							if (p.dialog.menuMgr.curLev == 12)
							{
								this.gScroll.Y = this.gScroll.Y + 80f;
							}
							if (p.dialog.menuMgr.curLev == 14)
							{
								flag3 = this.ScareCrowCheck(p);
							}
						}
						else if (p.dialog.dialogCatIdx > -1)
						{
							flag3 = this.ScareCrowCheck(p);
						}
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
							num10 = -5f;
							num17 = 1f;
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
								num10 = -6f;
								num17 = 2f;
							}
							break;
						}
					}
					// This runs after the dialog branch, so a rune pickup outside dialog still
					// reframes and the final zoom is -8.
					if (p.runeGetFrame > 0f)
					{
						this.gScroll = playerCharacter.loc + new Vector2(0f, -40f);
						num10 = -8f;
					}
				}
			}
			// Scarecrow dialog jitters zoom each frame and ramps scarecrowfreak over four seconds,
			// decaying over one.
			if (flag3)
			{
				this.gScroll.Y = this.gScroll.Y - 60f;
				num10 += Rand.GetRandomFloat(-1f, 1f);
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
			// Split screen just pulls out 3. Shared screen averages both targets, or follows the
			// partner if this player is dying.
			if (GameStateManager.coopPlayerIdx > -1 && !coopMenuOpen)
			{
				if (GameStateManager.splitScreenCoopMode)
				{
					num10 -= 3f;
				}
				else
				{
					Player player = (GameStateManager.mainPlayerIdx == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer();
					if (CharMgr.GetPlayerCharacter(player).dyingFrame <= 1f)
					{
						if (playerCharacter.dyingFrame > 1f)
						{
							this.gScroll = player.camMgr.gScroll;
						}
						else
						{
							this.gScroll = (this.gScroll + player.camMgr.gScroll) / 2f;
						}
					}
					// Offset of 400 screen units converted to world units at depth layer 0, so the
					// dark menu half of the screen stays clear.
					float num19 = 400f / ScrollManager.cannedDepth[0];
					if (player.IsDarkMenuActive() && CharMgr.GetPlayerCharacter(this.player).dyingFrame < 1f)
					{
						this.gScroll = playerCharacter.loc + new Vector2(num19, -60f);
					}
					else if (p.IsDarkMenuActive() && CharMgr.GetPlayerCharacter(player).dyingFrame < 1f)
					{
						this.gScroll = CharMgr.GetPlayerCharacter(player).loc + new Vector2(-num19, -60f);
					}
					else if (GameStateManager.mainPlayerIdx != p.ID || CharMgr.GetPlayerCharacter(player).dyingFrame <= 1f)
					{
						Vector2 vector9 = PlayerMgr.GetMainPlayer().camMgr.scroll - PlayerMgr.GetCoopPlayer().camMgr.scroll;
						if (vector9.X < 0f)
						{
							vector9.X = -vector9.X;
						}
						if (vector9.Y < 0f)
						{
							vector9.Y = -vector9.Y;
						}
						// Vertical gap scaled by 16:9 so both axes compare in screen width; beyond
						// 300 each 100 units zooms out 1, floored at -15.
						vector9.Y *= 1.7777778f;
						if (vector9.Y > vector9.X)
						{
							vector9.X = vector9.Y;
						}
						if (vector9.X > 300f)
						{
							num10 -= (vector9.X - 300f) * 0.01f;
							if (num10 < -15f)
							{
								num10 = -15f;
							}
						}
					}
					if (p.ID == GameStateManager.coopPlayerIdx)
					{
						if (player.dialog.active && player.dialog.menuMgr.curLev == 19)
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
			if (playerCharacter.anim.animName == "takehead")
			{
				num10 = -8f;
				if (playerCharacter.anim.key > 5)
				{
					num10 = -6f;
					this.gScroll = ScrollManager.GetRealLoc(playerCharacter.draw.drawCenter, 0f) + new Vector2(0f, -50f);
				}
				else
				{
					this.gScroll = this.scroll;
				}
			}
			if (p.namelessEndFrame > 0f)
			{
				float num20 = 400f;
				int num6 = this.namelessEndNode;
				if (num6 != 0)
				{
					if (num6 != 1)
					{
						num20 = 400f;
					}
					else
					{
						num20 = 40f;
					}
				}
				else
				{
					num20 = 10f;
				}
				if (this.namelessEndNode > 0)
				{
					num10 = -10f;
				}
				this.gScroll = vector + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * num20;
			}
			if (this.quake.quake > 0f)
			{
				// Quake at full strength jolts up to 550 units; it is added to the target, so the
				// easing smooths it.
				this.gScroll += this.quake.quake * Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 550f;
			}
			if (GameStateManager.flashingEndFrame > 0f && GameStateManager.flashingEndFrame < 2.9f)
			{
				// Scaled by frameTime so the flashing-end shake stays even across frame rates.
				this.gScroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 1000000f * Game1.frameTime;
			}
			// Clamped to 1 so a long frame lands on the target instead of overshooting.
			float num21 = Game1.frameTime * num17;
			if (num21 > 1f)
			{
				num21 = 1f;
			}
			this.scroll += (this.gScroll - this.scroll) * num21;
			this.zoom += (num10 - this.zoom) * Game1.frameTime;
			// Landing from the boat snaps instead of easing.
			if (playerCharacter.anim.animName == "ashore")
			{
				this.scroll = playerCharacter.loc + new Vector2(((playerCharacter.face == 1) ? 1f : -1f) * 200f, -100f);
				this.zoom = num10;
			}
			// Published before the map clamp because GetScreenLoc reads ScrollManager.scroll and
			// zoom.
			ScrollManager.scroll = this.scroll;
			ScrollManager.zoom = this.zoom;
			Vector2 screenLoc = ScrollManager.GetScreenLoc(new Vector2(0f, 0f), 0);
			Vector2 screenLoc2 = ScrollManager.GetScreenLoc(new Vector2((float)(MapMgr.GetMap().xUnits * 64), (float)(MapMgr.GetMap().yUnits * 64)), 0);
			// Push scroll back so the map edges (units of 64) never show; screen offsets are
			// converted through depth layer 0. Right and bottom are applied after left and top, so
			// they win on maps smaller than the view.
			if (screenLoc.X > 0f)
			{
				this.scroll.X = this.scroll.X + screenLoc.X / ScrollManager.cannedDepth[0];
			}
			if (screenLoc2.X < ScrollManager.screenSize.X)
			{
				this.scroll.X = this.scroll.X - (ScrollManager.screenSize.X - screenLoc2.X) / ScrollManager.cannedDepth[0];
			}
			// The top clamp is skipped in randomized runs unless the arena's first boss isn't ai
			// 18, letting that fight go above the map.
			if (screenLoc.Y > 0f && !PlayerMgr.GetMainPlayer().IsRandomized())
			{
				this.scroll.Y = this.scroll.Y + screenLoc.Y / ScrollManager.cannedDepth[0];
			}
			else if (screenLoc.Y > 0f && PlayerMgr.GetMainPlayer().IsRandomized() && num2 > -1)
			{
				int arenaBossIdx2 = MapMgr.map.triggerMgr.GetArenaBossIdx(num2, 0);
				if (arenaBossIdx2 > -1 && MonsterCatalog.catalog[CharMgr.character[arenaBossIdx2].monsterIdx].ai != 18)
				{
					this.scroll.Y = this.scroll.Y + screenLoc.Y / ScrollManager.cannedDepth[0];
				}
			}
			if (screenLoc2.Y < ScrollManager.screenSize.Y)
			{
				this.scroll.Y = this.scroll.Y - (ScrollManager.screenSize.Y - screenLoc2.Y) / ScrollManager.cannedDepth[0];
			}
			if (float.IsNaN(this.scroll.X))
			{
				this.scroll.X = 0f;
			}
			if (float.IsNaN(this.scroll.Y))
			{
				this.scroll.Y = 0f;
			}
			// Title states use a fixed slow orbit and replace everything above.
			if (GameStateManager.gameState == 0 || GameStateManager.gameState == 2)
			{
				this.scroll = new Vector2(-691f, 14857.99f) + new Vector2((float)Math.Cos((double)(LogoRender.frame * 0.1f)), (float)Math.Sin((double)(LogoRender.frame * 0.1f))) * new Vector2(700f, 10f) + new Vector2(0f, -100f);
				this.zoom = -10f;
			}
			ScrollManager.candleAlpha = this.candleAlpha;
			ScrollManager.scroll = this.scroll;
			ScrollManager.zoom = this.zoom;
			// During the boss intro the pre-toast framing is stored on its first frame; the co-op
			// player drives the main camera, and co-op copies the result back.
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
			ScrollManager.UpdateCannedValues();
			Vector2 zero = Vector2.Zero;
			ScrollManager.tL = ScrollManager.GetRealLoc(zero, 1f);
			ScrollManager.bR = ScrollManager.GetRealLoc(ScrollManager.screenSize, 1f);
			this.tL = ScrollManager.tL;
			this.bR = ScrollManager.bR;
			// Arena entry this frame: the toast plays only if the partner isn't already in an
			// arena, and a live partner outside is pulled in.
			if (num == -1 && this.latestArenaIdx > -1)
			{
				int num22 = -1;
				if (GameStateManager.coopPlayerIdx > -1)
				{
					Player player2 = (PlayerMgr.GetMainPlayer().ID == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer();
					if (player2 != null)
					{
						Character playerCharacter6 = CharMgr.GetPlayerCharacter(player2);
						num22 = MapMgr.map.triggerMgr.GetActiveArenaIdx(playerCharacter6);
					}
				}
				if (num22 < 0)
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
						Character playerCharacter7 = CharMgr.GetPlayerCharacter((PlayerMgr.GetMainPlayer().ID == p.ID) ? PlayerMgr.GetCoopPlayer() : PlayerMgr.GetMainPlayer());
						if (playerCharacter7.hp > 0f && MapMgr.map.triggerMgr.GetActiveArenaIdx(playerCharacter7) < 0)
						{
							PlayerMgr.MoveCoopCharToMainChar(playerCharacter7, playerCharacter);
						}
					}
				}
			}
			// Only the main player updates dots so they don't advance twice per frame in co-op.
			if (this.player.ID == GameStateManager.mainPlayerIdx)
			{
				this.dotsMgr.Update(Game1.frameTime, this.curLayer);
			}
		}
		private bool ScareCrowCheck(Player p)
		{
			// True for scarecrow dialog unless the current node's text starts with "...".
			if (DialogMgr.dialogList[p.dialog.dialogCatIdx].name == "scarecrow" && (p.dialog.dialogCatNodeIdx <= -1 || DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text == null || DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text.Length == 0 || !(DialogMgr.dialogList[p.dialog.dialogCatIdx].nodeList[p.dialog.dialogCatNodeIdx].text[(int)Game1.language].text[0] == "...")))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Shared-screen co-op applies only 1% of a bump unless both characters are players, so one
		/// player's hit doesn't jolt the shared view.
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
