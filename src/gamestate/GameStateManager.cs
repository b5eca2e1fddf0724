/*
 * Drives the game's global timed overlays: the death ("Obliterated") screen, the vanquish and
 * expunge banners, and the two intro text sequences. It also rebuilds gravity each frame, posts
 * tutorial bottle messages and runs the quit-to-menu countdown. Everything is static state shared
 * with other systems through public fields. Update runs once per frame and advances float frame
 * counters, firing respawns, boss kills and menu resets as they cross thresholds. Draw reads the
 * same counters to choose and animate what is drawn. Init must run before RandomWisps or
 * DrawScreen, because it allocates the wisp offsets both of them index.
 */
namespace ProjectTower.gamestate {
	public class GameStateManager {
		public const int GAME_STATE_MENU = 0;
		public const int GAME_STATE_PLAYING = 1;
		public const int GAME_STATE_MENU_INTRO = 2;
		public const int GAME_STATE_LOADING = 3;
		public const int GAME_STATE_CREDITS = 4;
		/// <summary>
		/// Compared against the GAME_STATE_ constants; Update switches it to GAME_STATE_MENU_INTRO
		/// when the quit countdown reaches zero.
		/// </summary>
		public static int gameState;
		public static bool splitScreenCoopMode;
		/// <summary>
		/// Zero means no death screen. It is set to 1 when death is detected, then grows by half of
		/// frameTime each Update, and Draw shows the death overlay while it is at least 1.
		/// </summary>
		public static float uberDeadFrame;
		public static float obliteratedWordsFrame;
		public const int STR_YOU_DIED = 0;
		public const int STR_CLEARED = 1;
		public const int STR_FIRST_DEATH = 2;
		public const int TOTAL_STR = 3;
		/// <summary>
		/// Three entries built by Init, sized to match TOTAL_STR.
		/// </summary>
		public static global::System.Text.StringBuilder[] megaStr;
		public static int mainPlayerIdx;
		public static int coopPlayerIdx;
		public static bool pvpMode;
		private static int msgIdx;
		public static bool activeFocus;
		/// <summary>
		/// Thirty-two random offsets filled by RandomWisps; DrawScreen multiplies them by the
		/// screen's frame, so the sprites drift outward as the frame grows.
		/// </summary>
		private static global::Microsoft.Xna.Framework.Vector2[] wisp;
		public const int VANQUISHED_MODE_VANQUISHED = 0;
		public const int VANQUISHED_MODE_EXPUNGED = 1;
		/// <summary>
		/// Holds VANQUISHED_MODE_VANQUISHED or VANQUISHED_MODE_EXPUNGED; DrawScreen uses it to pick
		/// the banner band and rune tints for screen 1.
		/// </summary>
		public static int vanquishedMode;
		/// <summary>
		/// Armed at 2 by Vanquish or Expunge, advanced at half of frameTime, and reset to 0 once
		/// past 5, so the banner lasts 6 frameTime units.
		/// </summary>
		public static float vanquishedFrame;
		public static float flashingEndFrame;
		public static bool upsideDown;
		public static float slowTime;
		public static bool demoMode;
		public static float newGameFrame;
		/// <summary>
		/// Countdown in realTime; every time it runs out, UpdateTutorialMessages re-posts the
		/// bottle messages and refills it to 30.
		/// </summary>
		private static float tutorialFrameTime;
		/// <summary>
		/// When positive it counts down in Update, and reaching zero sends the game back to the
		/// menu intro; demo mode slows the countdown to 0.08 of the normal rate.
		/// </summary>
		public static float quitGameFrame;
		public static float endGameMusicFrame;
		public const float END_GAME_MUSIC_MAX = 100f;
		public static float quitFrame;
		/// <summary>
		/// Intro text timer counting down from 24 (WORDS_INTRO_1) or 22 (WORDS_INTRO_2); input,
		/// sound, quake and drawing all key off its value.
		/// </summary>
		public static float wordsFrame;
		public static int wordsMode;
		public const int WORDS_INTRO_1 = 0;
		public const int WORDS_INTRO_2 = 1;
		/// <summary>
		/// Cached wrapped paragraphs, built lazily by DrawWordsScreen; each inner array holds one
		/// paragraph's wrapped rows.
		/// </summary>
		private static global::System.Text.StringBuilder[][] wordsIntro1;
		private static global::System.Text.StringBuilder[][] wordsIntro2;
		private static global::System.Text.StringBuilder[] wordsExitStr;
		/// <summary>
		/// Death-screen lines; a slot may stay null on purpose as a blank spacer, which
		/// DrawObliteratedWords skips.
		/// </summary>
		private static global::System.Text.StringBuilder[] obliteratedStr;
		/// <summary>
		/// Reset to (0, 10) at the start of every gravity pass in Update, then reduced when the
		/// main character sits below a fixed depth.
		/// </summary>
		public static global::Microsoft.Xna.Framework.Vector2 simulationGravity;
		public const int MAX_PLAYTHROUGHS = 7;
		public static int playthroughCount;
		/// <summary>
		/// Skip-prompt state: 0 waits for a first accept press, 1 to 2 fades the prompt in, exactly
		/// 2 waits for a second press, and 3 or more fades the prompt out while fast-forwarding.
		/// </summary>
		private static float wordsExitFrame;
		public static global::ProjectTower.physics.RopeBunch globalRopeBunch;
		public static float savingFrame;
		public static float storageFrame;
		/// <summary>
		/// Returns null when mainPlayerIdx falls outside the player array or the player's charIdx
		/// falls outside the character array; otherwise it resolves the player's character.
		/// </summary>
		public static global::ProjectTower.character.Character GetMainCharacter() {
			if (mainPlayerIdx <= -1 || mainPlayerIdx >= global::ProjectTower.player.PlayerMgr.player.Length) {
				return null;
			} else if (global::ProjectTower.player.PlayerMgr.player[mainPlayerIdx].charIdx <= -1 || global::ProjectTower.player.PlayerMgr.player[mainPlayerIdx].charIdx >= global::ProjectTower.character.CharMgr.character.Length) {
				return null;
			} else {
				return global::ProjectTower.character.CharMgr.character[global::ProjectTower.player.PlayerMgr.player[mainPlayerIdx].charIdx];
			}
		}

		/// <summary>
		/// Returns null only when the player array itself is null; otherwise it indexes the array
		/// with mainPlayerIdx without a range check.
		/// </summary>
		public static global::ProjectTower.player.Player GetMainPlayer() {
			if (global::ProjectTower.player.PlayerMgr.player == null) {
				return null;
			} else {
				return global::ProjectTower.player.PlayerMgr.player[mainPlayerIdx];
			}
		}

		/// <summary>
		/// Allocates megaStr and the 32-slot wisp array. Both must exist before RandomWisps or
		/// DrawScreen run.
		/// </summary>
		public static void Init() {
			megaStr = new global::System.Text.StringBuilder[3];
			megaStr[0] = new global::System.Text.StringBuilder("Obliterated!");
			megaStr[1] = new global::System.Text.StringBuilder("Vanquished!");
			megaStr[2] = new global::System.Text.StringBuilder("!");
			wisp = new global::Microsoft.Xna.Framework.Vector2[32];
		}

		/// <summary>
		/// Gives every wisp a fresh offset from Rand.GetRandomVec2(0, 180, 0, 60); it is called
		/// each time a death or vanquish screen starts, so each showing scatters differently.
		/// </summary>
		public static void RandomWisps() {
			for (int i = 0; i < wisp.Length; i++) {
				wisp[i] = global::ProjectTower.Rand.GetRandomVec2((float)0, (float)180, (float)0, (float)60);
			}
		}

		/// <summary>
		/// Starts an intro sequence and clears the skip prompt. Mode 0 starts at 24 and keeps any
		/// cached wordsIntro1; mode 1 starts at 22 and nulls wordsIntro2, so its paragraphs are
		/// wrapped again.
		/// </summary>
		public static void SetWordsMode(int mode) {
			wordsExitFrame = 0f;
			wordsMode = mode;
			if (wordsMode == 0) {
				wordsFrame = 24f;
			} else if (wordsMode == 1) {
				wordsFrame = 22f;
				wordsIntro2 = null;
			}

			// Index 0 is drawn to the left of index 1 by DrawWords; both are rebuilt on every
			// call.
			wordsExitStr = new global::System.Text.StringBuilder[] {
				new global::System.Text.StringBuilder("[a]"),
				global::DialogEdit.LocStrings.GetLocString(239)
			};
		}

		/// <summary>
		/// Sets savingFrame to 3.
		/// </summary>
		public static void Saving() {
			savingFrame = 3f;
		}

		/// <summary>
		/// True only when ID is 0, the game is in GAME_STATE_PLAYING, co-op is active and the co-op
		/// player's gamepadIdx equals gamepadIdx.
		/// </summary>
		public static bool IsGamepadUsedByCoopPlayer(int ID, int gamepadIdx) {
			if (ID == 0 && gameState == GAME_STATE_PLAYING && coopPlayerIdx > -1 && global::ProjectTower.player.PlayerMgr.GetCoopPlayer(
			).gamepadIdx == gamepadIdx) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Per-frame step. The order matters: the intro skip may multiply Game1.frameTime by 10
		/// before wordsFrame and every later counter in this call subtract it.
		/// </summary>
		public static void Update() {
			// Counts down at half of frameTime, so a value of 1 lasts 2 frameTime units.
			if (newGameFrame > 0f) {
				newGameFrame -= global::ProjectTower.Game1.frameTime * 0.5f;
			}

			UpdateTutorialMessages();
			if (flashingEndFrame > 0f) {
				flashingEndFrame -= global::ProjectTower.Game1.realTime;
			}

			if (wordsFrame > 0f) {
				global::ProjectTower.player.Player playerAlias = GetMainPlayer();
				// Skip input is accepted only inside a window: below 22 for mode 0 (2 units after
				// its start at 24), below 16 for mode 1 (6 units after 22), and never in the last
				// unit.
				if (wordsFrame < ((wordsMode == 1) ? 16f : 22f) && wordsFrame > 1f) {
					// First accept press starts the prompt fade-in by moving the state off 0.
					if (wordsExitFrame == 0f) {
						if (playerAlias.keyAccept) {
							wordsExitFrame = 1f;
						}
					} else if (wordsExitFrame < 2f) {
						wordsExitFrame += global::ProjectTower.Game1.frameTime * 4f;
						if (wordsExitFrame >= 2f) {
							wordsExitFrame = 2f;
						}
					} else if (wordsExitFrame == 2f) {
						if (playerAlias.keyAccept) {
							wordsExitFrame = 3f;
						}
					} else {
						wordsExitFrame += global::ProjectTower.Game1.frameTime * 4f;
						if (wordsFrame > 4f) {
							global::ProjectTower.Game1.fastForwardMode = true;
							global::ProjectTower.Game1.frameTime *= 10f;
						}
					}
				}

				// The sound plays whenever wordsFrame crosses a multiple of 4. For example, going
				// from 24 to 23.9 gives (int)6 against (int)5.975 = 5, so it sounds on the very
				// first frame.
				float oldFrame = wordsFrame;
				wordsFrame -= global::ProjectTower.Game1.frameTime;
				if ((int)(oldFrame / 4f) != (int)(wordsFrame / 4f)) {
					global::ProjectTower.audio.Sound.PlaySnd("omiloop");
				}

				if (wordsMode == 1) {
					// Mode 1 shakes the screen for its first 7 units (22 down to 15).
					if (wordsFrame > 15f) {
						QuakeManager.SetQuake(1f, global::MapEdit.ScrollManager.
						scroll);
					}

					// Runs once, on the frame wordsFrame crosses 13. It finishes off any arena
					// bosses already dying, then respawns the main character.
					if (oldFrame > 13f && wordsFrame <= 13f) {
						global::ProjectTower.character.Character characterAlias = GetMainCharacter();
						int arenaIdx = global::ProjectTower.map.MapMgr.map.triggerMgr.GetArenaIdx(characterAlias);
						// GetArenaIdx returns -1 when the character is in no arena; boss slots
						// holding -1 are skipped too.
						if (arenaIdx > -1) {
							for (int i = 0; i < global::ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaIdx].bossCount; i++
							) {
								int charIdx = global::ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaIdx].bossCharIdx[i];
								if (charIdx > -1 && global::ProjectTower.character.CharMgr.character[charIdx].dyingFrame > 0f
								) {
									global::ProjectTower.character.CharMgr.character[charIdx].update.death.KillMe();
								}
							}
						}

						// Respawn is skipped when the character is missing, already dying, or
						// playing the "ashore" animation.
						if (characterAlias != null && playerAlias != null && !(characterAlias.anim.animName == "ashore"
						) && characterAlias.dyingFrame <= 0f) {
							characterAlias.update.death.Respawn(playerAlias);
						}
					}
				}
			}

			simulationGravity = new global::Microsoft.Xna.Framework.Vector2(0f, 10f);
			upsideDown = false;
			// The flag is recomputed from scratch each frame; any one of the first maxChars
			// characters with the upside-down buff sets it.
			for (int i = 0; i < global::ProjectTower.character.CharMgr.maxChars; i++) {
				if (global::ProjectTower.character.CharMgr.character[i].buffs.GetUpsideDown()) {
					upsideDown = true;
					break;
				}
			}

			// In co-op, the death screen starts only when both players' characters have dyingFrame
			// above 1. The uberDeadFrame < 1 guard stops it from restarting while a death screen
			// is already running.
			if (coopPlayerIdx > -1) {
				global::ProjectTower.player.Player p1 = global::ProjectTower.player.PlayerMgr.GetMainPlayer();
				global::ProjectTower.player.Player p2 = global::ProjectTower.player.PlayerMgr.GetCoopPlayer();
				if (p1 != null && p2 != null && p1.charIdx > -1 && p2.charIdx > -1 && global::ProjectTower.character.CharMgr.character[
				p1.charIdx].dyingFrame > 1f && global::ProjectTower.character.CharMgr.character[p2.charIdx].dyingFrame >
				 1f && uberDeadFrame < 1f) {
					CoopObliteratedMessage();
					uberDeadFrame = 1f;
					global::ProjectTower.audio.Sound.PlaySnd("obliterated");
					RandomWisps();
				}
			} else {
				// Single-player path. GetMainCharacter's result is used here without a null check,
				// so this branch needs a valid main player and character.
				global::ProjectTower.character.Character characterAlias2 = GetMainCharacter();
				if (characterAlias2.dyingFrame > 1f && uberDeadFrame < 1f) {
					if (characterAlias2.playerIdx > -1) {
						global::ProjectTower.player.Player playerAlias2 = global::ProjectTower.player.PlayerMgr.player[
						characterAlias2.playerIdx];
						int monsterIdx = -1;
						// Credits a monster only when the last attacker has both origVec
						// components positive, a catalog ai other than 30, and hp above 0.
						// Otherwise monsterIdx stays -1 and the generic line is used.
						if (characterAlias2.lastHitBy > -1) {
							global::ProjectTower.character.Character letHitBy = global::ProjectTower.character.CharMgr.character[
							characterAlias2.lastHitBy];
							if (letHitBy.origVec.X > 0f && letHitBy.origVec.Y > 0f && global::MonsterEdit.monsters.MonsterCatalog.catalog[
							letHitBy.monsterIdx].ai != 30 && letHitBy.hp > 0f) {
								monsterIdx = letHitBy.monsterIdx;
							}
						}

						SetObliteratedMessage(playerAlias2, monsterIdx);
					}

					uberDeadFrame = 1f;
					global::ProjectTower.audio.Sound.PlaySnd("obliterated");
					RandomWisps();
				}

				// Below Y 49900, gravity is reduced linearly over 2100 units. At Y 50950, d is 0.5
				// and gravity becomes 0; at Y 52000 or deeper, d clamps to 1 and gravity becomes
				// -10.
				if (characterAlias2.loc.Y > 49900f) {
					float d = (characterAlias2.loc.Y - 49900f) / 2100f;
					if (d > 1f) {
						d = 1f;
					}

					simulationGravity.Y -= d * 20f;
				}
			}

			if (vanquishedFrame >= 1f) {
				vanquishedFrame += global::ProjectTower.Game1.frameTime * 0.5f;
				if (vanquishedFrame > 5f) {
					vanquishedFrame = 0f;
				}
			}

			// The death screen advances at half of frameTime. Only the co-op path resets it here:
			// past 5, both players drop torches, respawn, get cameras, refresh the sanctuary and
			// revive, and the counter returns to 0.
			if (uberDeadFrame >= 1f) {
				uberDeadFrame += global::ProjectTower.Game1.frameTime * 0.5f;
				if (coopPlayerIdx > -1 && uberDeadFrame > 5f) {
					if (uberDeadFrame > 4.5f) {
						global::ProjectTower.player.Player playerAlias3 = global::ProjectTower.player.PlayerMgr.GetMainPlayer(
						);
						global::ProjectTower.player.Player playerAlias4 = global::ProjectTower.player.PlayerMgr.GetCoopPlayer(
						);
						if (playerAlias3 != null && playerAlias4 != null && playerAlias3.charIdx > -1 && playerAlias4.charIdx >
						 -1) {
							global::ProjectTower.character.Character characterAlias3 = global::ProjectTower.character.CharMgr.character[
							playerAlias3.charIdx];
							global::ProjectTower.character.Character characterAlias4 = global::ProjectTower.character.CharMgr.character[
							playerAlias4.charIdx];
							characterAlias3.update.CheckDropTorch(playerAlias3);
							characterAlias4.update.CheckDropTorch(playerAlias4);
							characterAlias3.update.death.Respawn(playerAlias3);
							characterAlias4.update.death.Respawn(playerAlias4);
							// Cameras are set from loc after Respawn has run, so they take
							// whatever location Respawn leaves.
							playerAlias3.camMgr.scroll = characterAlias3.loc;
							playerAlias4.camMgr.scroll = characterAlias4.loc;
							global::ProjectTower.map.MapMgr.SanctuaryRefresh();
							characterAlias3.update.death.DraggingRevive(playerAlias3);
							characterAlias4.update.death.DraggingRevive(playerAlias4);
						}
					}

					uberDeadFrame = 0f;
				}
			}

			// Demo mode drains at 0.08 of frameTime. Starting from 1, the countdown lasts 12.5
			// units instead of 1.
			if (quitGameFrame > 0f) {
				if (demoMode) {
					quitGameFrame -= global::ProjectTower.Game1.frameTime * 0.08f;
				} else {
					quitGameFrame -= global::ProjectTower.Game1.frameTime;
				}

				// On expiry it reinitialises the save list for the main player, enters the menu
				// intro, clears death, vanquish and upside-down state, and resets the logo
				// animation.
				if (quitGameFrame <= 0f) {
					global::ProjectTower.player.Player playerAlias5 = global::ProjectTower.player.PlayerMgr.GetMainPlayer(
					);
					global::ProjectTower.Game1.charSaveList.Init(playerAlias5);
					gameState = GAME_STATE_MENU_INTRO;
					uberDeadFrame = 0f;
					upsideDown = false;
					vanquishedFrame = 0f;
					global::ProjectTower.gamestate.LogoRender.drawFrame = 0f;
					global::ProjectTower.gamestate.LogoRender.frame = 0f;
					global::ProjectTower.gamestate.LogoRender.logoAlpha = 1f;
					// Leaving co-op calls SetCoopTargs after coopPlayerIdx becomes -1, so the
					// targets are rebuilt for a single player.
					if (coopPlayerIdx > -1) {
						coopPlayerIdx = -1;
						global::ProjectTower.Game1.SetCoopTargs();
					}

					// Every existing player's menu returns to level 0 with all menu levels fully
					// transparent and a fresh transition started.
					for (int i = 0; i < global::ProjectTower.player.PlayerMgr.player.Length; i++) {
						global::ProjectTower.player.Player player = global::ProjectTower.player.PlayerMgr.player[i];
						if (player != null) {
							player.menuMgr.curLev = 0;
							player.menuMgr.transMode = 2;
							player.menuMgr.transFrame = 0f;
							for (int j = 0; j < player.menuMgr.menuLevel.Length; j++) {
								player.menuMgr.menuLevel[j].alpha = 0f;
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Two localized lines. With only two entries, DrawObliteratedWords never treats the last
		/// one as the delayed final line.
		/// </summary>
		public static void CoopObliteratedMessage() {
			obliteratedStr = new global::System.Text.StringBuilder[2];
			obliteratedStr[0] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
			1029));
			obliteratedStr[1] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
			1030));
		}

		/// <summary>
		/// Builds the single-player death lines: an optional line for tied-up souls, a line for the
		/// souls carried (naming the killer when known), a follow-up line, and a gold-loss line.
		/// </summary>
		public static void SetObliteratedMessage(global::ProjectTower.player.Player p, int monsterIdx) {
			int soulsCarried = p.salt;
			int soulsTiedUp = p.saltTiedUp;
			// Ten percent of gold, truncated; 57 gold gives 5.7 and then 5.
			int goldLost = (int)((float)p.gold * 0.1f);
			// When challenge category 0 has activeChallenge 0, only one localized line is shown
			// and nothing else is computed.
			if (p.challenge.category[0].activeChallenge == 0) {
				obliteratedStr = new global::System.Text.StringBuilder[1];
				obliteratedStr[0] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
				1031));
				return;
			}

			int idx = 0;
			// With tied-up souls the array has 5 slots: 0 tied-up, 1 souls, 2 follow-up, 3 null, 4
			// gold. Without them it has 4 slots: 0 souls, 1 follow-up, 2 null, 3 gold.
			if (soulsTiedUp > 0) {
				obliteratedStr = new global::System.Text.StringBuilder[5];
				obliteratedStr[idx] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
				1032).Replace("[n]", soulsTiedUp.ToString()));
				idx++;
			} else {
				obliteratedStr = new global::System.Text.StringBuilder[4];
			}

			if (monsterIdx > -1) {
				string txt = global::DialogEdit.LocStrings.GetLocStr(1033);
				txt = txt.Replace("[n]", soulsCarried.ToString());
				// The monster title is picked by Game1.language from the catalog entry of
				// monsterIdx.
				txt = txt.Replace("[m]", global::MonsterEdit.monsters.MonsterCatalog.catalog[monsterIdx].title[global::ProjectTower.Game1.
				language]);
				obliteratedStr[idx] = new global::System.Text.StringBuilder(txt);
				idx++;
				obliteratedStr[idx] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
				1034));
			} else {
				obliteratedStr[idx] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
				1035).Replace("[n]", soulsCarried.ToString()));
				idx++;
				obliteratedStr[idx] = new global::System.Text.StringBuilder(global::DialogEdit.LocStrings.GetLocStr(
				1034));
			}

			// Skipping a slot leaves it null, which gives a blank row before the gold line, always
			// placed in the last slot.
			idx += 2;
			string txt2 = global::DialogEdit.LocStrings.GetLocStr(1036).Replace("[n]", goldLost.ToString());
			// ProcessGender adjusts the gold line for player p before it is stored.
			txt2 = global::ProjectTower.hud.WordWrap.ProcessGender(txt2, p);
			obliteratedStr[idx] = new global::System.Text.StringBuilder(txt2);
		}

		/// <summary>
		/// Every 30 realTime units, re-posts fixed-position bottle messages for the area the main
		/// player last entered; only area indices 0 and 17 have any.
		/// </summary>
		private static void UpdateTutorialMessages() {
			tutorialFrameTime -= global::ProjectTower.Game1.realTime;
			if (tutorialFrameTime <= 0f) {
				tutorialFrameTime = 30f;
				int zoneIdx = global::ProjectTower.map.AreaCatalog.GetAreaIndexFromSpriteFlags(global::ProjectTower.player.PlayerMgr.GetMainPlayer(
				).zoneEnter);
				switch (zoneIdx) {
					case 0:
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(3667.849f, 14560f), global::DialogEdit.LocStrings.GetLocStr(456), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(3991.141f, 14528f), global::DialogEdit.LocStrings.GetLocStr(448), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(4855.169f, 14176f), global::DialogEdit.LocStrings.GetLocStr(449), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(6691.496f, 13664f), global::DialogEdit.LocStrings.GetLocStr(450), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(7068.16f, 13536f), global::DialogEdit.LocStrings.GetLocStr(452), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(7254.334f, 13536f), global::DialogEdit.LocStrings.GetLocStr(451), "", 0, 29f);
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(7659.123f, 13472f), global::DialogEdit.LocStrings.GetLocStr(453), "", 0, 29f);
						break;
					case 17:
						global::ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage("!@#D3MO!@#", new global::Microsoft.Xna.Framework.Vector2(20876.23f, 11488f), global::DialogEdit.LocStrings.GetLocStr(457), "", 0, 29f);
						break;
				}
			}
		}

		/// <summary>
		/// Draws world events first, then the death overlay, then the vanquish overlay, then the
		/// intro words, so later layers sit on top.
		/// </summary>
		public static void Draw() {
			global::ProjectTower.gameservices.WorldEventsMgr.Draw();
			if (uberDeadFrame >= 1f) {
				int screen = 0;
				global::ProjectTower.character.Character characterAlias = GetMainCharacter();
				if (characterAlias != null) {
					int layer = global::ProjectTower.character.CharCols.GetLayer(characterAlias.loc + new global::Microsoft.Xna.Framework.Vector2(
					0f, -10f));
					// The unsigned cast turns negative differences into large values, so this is
					// true only for layer 6 or 7, which switches the death overlay to screen 2
					// (the plain white fill).
					if ((uint)(layer - 6) <= 1u) {
						screen = 2;
					}
				}

				DrawScreen(screen, uberDeadFrame);
			}

			if (vanquishedFrame >= 1f) {
				DrawScreen(1, vanquishedFrame);
			}

			if (wordsFrame > 0f) {
				DrawWordsScreen();
			}
		}

		/// <summary>
		/// Fades each death line in, in turn, from its own start time, then fades them all out
		/// after frame 8. Null slots are skipped.
		/// </summary>
		public static void DrawObliteratedWords(float frame) {
			if (obliteratedStr != null) {
				for (int lineIdx = 0; lineIdx < obliteratedStr.Length; lineIdx++) {
					float f = frame;
					f -= (float)lineIdx * 0.5f + 2.5f;
					// In the 4- and 5-line layouts, the gold line waits until frame 4.5, so it
					// appears after the black fade that DrawScreen begins at frame 4.
					if (lineIdx == obliteratedStr.Length - 1 && lineIdx > 2) {
						f = frame - 4.5f;
					}

					f *= 2f;
					float firstFreq = f;
					if (f > 1f) {
						f = 1f;
					}

					// After frame 8, alpha drops by one per unit, so every line is gone by frame
					// 9.
					if (frame > 8f) {
						f -= frame - 8f;
					}

					// firstFreq keeps the value from before the clamp, so a line that started long
					// ago also dims slowly, by a quarter per unit past 5.
					if (firstFreq > 5f) {
						f -= (firstFreq - 5f) * 0.25f;
					}

					float hdFactor = global::MapEdit.ScrollManager.GetHdFactor();
					if (f > 0f && obliteratedStr[lineIdx] != null) {
						global::Microsoft.Xna.Framework.Vector2 posAlias = global::MapEdit.ScrollManager.totalScreenSize / 2f + new global::Microsoft.Xna.Framework.Vector2(
						0f, 180f + (float)lineIdx * 40f) * hdFactor;
						global::ProjectTower.texturesheet.Textures.tex[global::ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(posAlias, 0, new global::Microsoft.Xna.Framework.Vector2(5f, 0.7f) * hdFactor, 0f, 0f, 0f, 0f, f * 0.5f);
						float alpha = 1f;
						// In the 5-line layout, the tied-up-souls line has its green and blue set
						// to 0, so it draws red.
						if (lineIdx == 0 && obliteratedStr.Length == 5) {
							alpha = 0f;
						}

						global::ProjectTower.hud.Text.DrawText(obliteratedStr[lineIdx], posAlias, new global::Microsoft.Xna.Framework.Color(1f, alpha, alpha, f), 0.55f * hdFactor, 1);
					}
				}
			}
		}

		/// <summary>
		/// Wraps the localized paragraphs once, at 50 * hdFactor, and caches them. wordsIntro1 is
		/// not cleared here, so it keeps the wrap width of its first build.
		/// </summary>
		private static void DrawWordsScreen() {
			global::ProjectTower.player.Player playerAlias = GetMainPlayer();
			float hdFactor = global::MapEdit.ScrollManager.GetHdFactor();
			if (wordsMode == 0) {
				if (wordsIntro1 == null) {
					int wrapAmount = (int)(50f * hdFactor);
					wordsIntro1 = new global::System.Text.StringBuilder[4][];
					wordsIntro1[0] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					431), wrapAmount, 6);
					wordsIntro1[1] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					432), wrapAmount, 6);
					wordsIntro1[2] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					433), wrapAmount, 6);
					wordsIntro1[3] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					434), wrapAmount, 6);
				}

				DrawWords(0, wordsIntro1, 4, 24f);
			} else if (wordsMode == 1) {
				if (wordsIntro2 == null) {
					int wrapAmount2 = (int)(50f * hdFactor);
					wordsIntro2 = new global::System.Text.StringBuilder[3][];
					wordsIntro2[0] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					435), wrapAmount2, 6);
					wordsIntro2[1] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					436), wrapAmount2, 6);
					wordsIntro2[2] = global::ProjectTower.hud.WordWrap.Wrap(playerAlias, global::DialogEdit.LocStrings.GetLocStr(
					437), wrapAmount2, 6);
				}

				// Mode 1 draws nothing for its first 2 units (22 down to 20), leaving only the
				// quake visible.
				if (wordsFrame <= 20f) {
					DrawWords(1, wordsIntro2, 3, 20f);
				}
			}
		}

		/// <summary>
		/// Draws the backdrop for the chosen type, then the paragraphs staggered by 4 units each,
		/// then the skip prompt. totalTime is the wordsFrame value at which the text timeline
		/// starts.
		/// </summary>
		private static void DrawWords(int type, global::System.Text.StringBuilder[][] wordsIntro1, int lines, float totalTime
		) {
			float col = 1f;
			float hdFactor = global::MapEdit.ScrollManager.GetHdFactor();
			if (type == 0) {
				// Mode 0 backdrop: the grey level starts at 1 when wordsFrame is 24 and drops to
				// black by 23, while alpha stays 1 until the last 4 units, where wordsFrame / 4
				// fades the backdrop out.
				float overlay = wordsFrame - (totalTime - 1f);
				if (overlay < 0f) {
					overlay = 0f;
				}

				float f = wordsFrame / 4f;
				if (f > 1f) {
					f = 1f;
				}

				global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.Game1.nullTex, new global::Microsoft.Xna.Framework.Rectangle(0, 0, (int)global::MapEdit.ScrollManager.totalScreenSize.X, (int)global::MapEdit.ScrollManager.totalScreenSize.Y), new global::Microsoft.Xna.Framework.Color(overlay, overlay, overlay, f
				));
			}

			if (type == 1) {
				float f2 = wordsFrame / 4f;
				if (f2 > 1f) {
					f2 = 1f;
					// The white backdrop fades in over the first 4 units after totalTime; for
					// example, wordsFrame 18 with totalTime 20 gives alpha 0.5. It also fades out
					// over the last 4 units. Text is drawn black on it because col is 0.
					float f3 = (totalTime - wordsFrame) / 4f;
					if (f3 < 0f) {
						f3 = 0f;
					}

					f2 *= f3;
				}

				col = 0f;
				global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.Game1.nullTex, new global::Microsoft.Xna.Framework.Rectangle(0, 0, (int)global::MapEdit.ScrollManager.totalScreenSize.X, (int)global::MapEdit.ScrollManager.totalScreenSize.Y), new global::Microsoft.Xna.Framework.Color(1f, 1f, 1f, f2
				));
			}

			// frame counts up from 0 at totalTime; text waits until it passes 1.
			float frame = totalTime - wordsFrame;
			if (frame > 1f) {
				// Total rows plus a half-row for each paragraph gap, used to centre the block
				// vertically at 32 units per row.
				float totalLines = (float)lines + 0.5f;
				for (int line = 0; line < lines; line++) {
					totalLines += (float)wordsIntro1[line].Length;
				}

				float textLine = 0f;
				for (int line2 = 0; line2 < lines; line2++) {
					// Paragraph n starts at frame 1 + 4n and reaches full alpha about 2.86 units
					// later (0.35 per unit).
					float thisFrame = (frame - 1f - (float)line2 * 4f) * 0.35f;
					if (thisFrame > 0f) {
						// Only mode 0's last paragraph stays up, fading with wordsFrame / 5 in its
						// final 5 units. Every other paragraph fades out as its raw value goes
						// from 2 to 3 and is then hidden.
						if (line2 == lines - 1 && wordsMode == 0) {
							if (wordsFrame < 5f) {
								thisFrame = wordsFrame / 5f;
							}
						} else if (thisFrame > 2f) {
							thisFrame = 3f - thisFrame;
						}

						if (thisFrame > 1f) {
							thisFrame = 1f;
						}

						float scaleAmount = 1f * hdFactor;
						for (int word = 0; word < wordsIntro1[line2].Length; word++) {
							if (thisFrame > 0f) {
								global::ProjectTower.hud.Text.DrawText(wordsIntro1[line2][word], new global::Microsoft.Xna.Framework.Vector2(global::MapEdit.ScrollManager.screenSize.X * 0.2f + (float)line2 * 50f * scaleAmount, global::MapEdit.ScrollManager.screenSize.Y / 2f - totalLines * 32f * scaleAmount / 2f + textLine * 38f * scaleAmount), new global::Microsoft.Xna.Framework.Color(col, col, col, thisFrame), 0.6f * scaleAmount, 0);
							}

							// Rows advance even for paragraphs that have faded out, so later
							// paragraphs keep their slots instead of moving up.
							textLine += 1f;
						}

						// Adds a two-row gap between paragraphs.
						textLine += 2f;
					}
				}
			}

			// The prompt shows for states between 1 and 4: it rises from 0 to 1 over 1 to 2, holds
			// at 2, and drops from 1 to 0 between 3 and 4. Values of 4 - w above 1 are clamped by
			// Color.
			if (!(wordsExitFrame <= 1f) && wordsExitFrame < 4f) {
				float faceAlpha = 0f;
				if (wordsExitFrame < 2f) {
					faceAlpha = wordsExitFrame - 1f;
				} else if (wordsExitFrame == 2f) {
					faceAlpha = 1f;
				} else if (wordsExitFrame < 4f) {
					faceAlpha = 4f - wordsExitFrame;
				}

				if (faceAlpha > 0f) {
					global::ProjectTower.hud.Text.DrawText(wordsExitStr[1], global::MapEdit.ScrollManager.screenSize - new global::Microsoft.Xna.Framework.Vector2(
					80f, 80f) * hdFactor, new global::Microsoft.Xna.Framework.Color(col, col, col, faceAlpha), 0.6f * hdFactor, 2, (global::ProjectTower.player.Player)null, 1);
					// Index 0 sits to the left of index 1, by index 1's measured width at scale
					// 0.48 plus a 12-unit gap.
					global::ProjectTower.hud.Text.DrawText(wordsExitStr[0], global::MapEdit.ScrollManager.screenSize - new global::Microsoft.Xna.Framework.Vector2(
					80f + global::ProjectTower.hud.Text.GetStringSpace(wordsExitStr[1], 0.48000002f, (global::ProjectTower.player.Player)null, 1) + 12f, 80f
					) * hdFactor, new global::Microsoft.Xna.Framework.Color(1f, 1f, 1f, faceAlpha), 0.6f * hdFactor, 2, (global::ProjectTower.player.Player)null, 1
					);
				}
			}
		}

		/// <summary>
		/// Draws an overlay for frame 1 and up. Screen 0 is the death screen, screen 1 the vanquish
		/// banner and screen 2 a plain white fill. Screens 0 and 1 always leave the sprite batch
		/// begun with BeginAlpha.
		/// </summary>
		private static void DrawScreen(int screen, float frame) {
			if (!(frame < 1f)) {
				// vOffset and vSize pick the horizontal band of interfaceTex drawn as the banner:
				// 576/192 by default, 768/256 for screen 1, and 1792/256 when expunged.
				int vOffset = 576;
				int vSize = 192;
				if (screen == 1) {
					vOffset = 768;
					vSize = 256;
					if (vanquishedMode == 1) {
						vOffset = 1792;
					}
				}

				float hdFactor = global::MapEdit.ScrollManager.GetHdFactor();
				global::Microsoft.Xna.Framework.Vector2 posAlias = global::MapEdit.ScrollManager.totalScreenSize / 2f + new global::Microsoft.Xna.Framework.Vector2(
				0f, -50f) * hdFactor;
				float overlay = 1f;
				// The overlay fades in as frame goes from 1 to 2. Vanquish starts at 2, so its
				// overlay begins fully on.
				if (frame < 2f) {
					overlay = frame - 1f;
				}

				// A translucent dark red tint, after which the batch is restarted in subtractive
				// mode for the effects drawn next.
				if (screen == 0) {
					global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.Game1.nullTex, new global::Microsoft.Xna.Framework.Rectangle(0, 0, (int)global::MapEdit.ScrollManager.totalScreenSize.X, (int)global::MapEdit.ScrollManager.totalScreenSize.Y), new global::Microsoft.Xna.Framework.Color(0.2f, 0f, 0f, 0.5f * overlay));
					global::ProjectTower.SpriteTools.End();
					global::ProjectTower.SpriteTools.BeginSubtractive();
				}

				// Screen 2 draws only the white fill in the current batch and does not restart the
				// batch.
				if (screen == 2) {
					global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.Game1.nullTex, new global::Microsoft.Xna.Framework.Rectangle(0, 0, (int)global::MapEdit.ScrollManager.totalScreenSize.X, (int)global::MapEdit.ScrollManager.totalScreenSize.Y), new global::Microsoft.Xna.Framework.Color(1f, 1f, 1f, overlay));
				} else {
					float backingAlpha = overlay;
					if (frame > 2f) {
						// Past 1, the overlay keeps growing at 0.3 per unit; at frame 4 it is 1 +
						// 1 * 0.3 = 1.3.
						overlay = frame - 2f;
						if (overlay > 1f) {
							overlay = 1f + (overlay - 1f) * 0.3f;
						}

						float vertOffset = 100f;
						float horzOffset = 500f;
						float runeOffset = 64f;
						float overlayTime = overlay;
						if (frame >= 3f) {
							overlayTime += (frame - 3f) * 0.1f;
						}

						// At frame 4, overlayTime is 1.4, so expand is 1.28, vertOffset is 104 and
						// horzOffset is 520; the rune frame widens slowly over time.
						float expand = 1f + overlayTime * 0.2f;
						vertOffset *= 0.9f + overlayTime * 0.1f;
						horzOffset *= 0.9f + overlayTime * 0.1f;
						float a = 0.3f * overlay;
						float runeA = 0.78f;
						float runeR = 0.8f;
						float runeG = 0.8f;
						float textR = 1f;
						float textG = 1f;
						float textB = 1f;
						float glowAlpha = 0.1f;
						float logoA = ((screen != 0) ? 0f : 1f);
						float logoR = ((screen != 0) ? 0.8f : 0.18f);
						float logoG = 1f;
						backingAlpha = overlay;
						// The vanquish banner switches to alpha blending and uses brighter runes;
						// expunge tints them slightly differently.
						if (screen == 1) {
							global::ProjectTower.SpriteTools.End();
							global::ProjectTower.SpriteTools.BeginAlpha();
							runeA = 0.98f;
							runeR = 1f;
							runeG = 1f;
							if (vanquishedMode == 1) {
								runeA = 1f;
								runeR = 0.9f;
								runeG = 0.9f;
							}

							// Over frame 4.5 to 5, the factor (5 - frame) * 2 falls from 1 to 0;
							// at 4.75 it halves everything, so the banner is gone just as Update
							// resets vanquishedFrame.
							if (frame > 4.5f) {
								overlay *= (5f - frame) * 2f;
								logoR *= (5f - frame) * 2f;
								a *= (5f - frame) * 2f;
								logoG *= (5f - frame) * 2f;
							}

							textR = 0.9f;
							glowAlpha = 0.3f;
						}

						global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias, new global::Microsoft.Xna.Framework.Rectangle(576, 256, 384, 256), new global::Microsoft.Xna.Framework.Color(logoA, logoA, logoA, a * logoR), 0f, new global::Microsoft.Xna.Framework.Vector2(192f, 128f), new global::Microsoft.Xna.Framework.Vector2(3.4f, 1.4f) * hdFactor, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
						// Each wisp is drawn four times, mirrored into all four quadrants, and
						// cycles through 9 sprite frames starting at 41. Even-indexed wisps spin
						// one way and odd-indexed ones the other.
						for (int i = 0; i < wisp.Length; i++) {
							float scale = 1.5f;
							if (screen == 1) {
								// On screen 1, the first half of the wisps draw black and the
								// second half pale.
								if (i < wisp.Length / 2) {
									textR = 0f;
									textG = 0f;
									textB = 0f;
								} else {
									textR = 0.8f;
									textG = 0.8f;
									textB = 0.85f;
									if (vanquishedMode == 1) {
										textR = 0.85f;
										textG = 0.8f;
										textB = 0.8f;
									}
								}
							}

							global::ProjectTower.texturesheet.Textures.tex[global::ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(posAlias + wisp[i] * frame, i % 9 + 41, new global::Microsoft.Xna.Framework.Vector2(1f, 1f) * scale * hdFactor, (i % 2 == 0) ? frame : (0f - frame), textR, textG, textB, overlay * glowAlpha
							);
							global::ProjectTower.texturesheet.Textures.tex[global::ProjectTower.particles.ParticleManager.spritesTexIdx].DrawFlipped(posAlias + wisp[i] * frame * new global::Microsoft.Xna.Framework.Vector2(-1f, 1f), i % 9 + 41, new global::Microsoft.Xna.Framework.Vector2(1f, 1f) * scale * hdFactor, ((i % 2 == 0) ? frame : (0f - frame)) * -1f, textR, textG, textB, overlay * glowAlpha
							);
							global::ProjectTower.texturesheet.Textures.tex[global::ProjectTower.particles.ParticleManager.spritesTexIdx].DrawFlipped(posAlias + wisp[i] * frame * new global::Microsoft.Xna.Framework.Vector2(1f, -1f), i % 9 + 41, new global::Microsoft.Xna.Framework.Vector2(1f, 1f) * scale * hdFactor, 3.14159274f + ((i % 2 == 0) ? frame : (0f - frame)) * -1f, textR, textG, textB, overlay * glowAlpha
							);
							global::ProjectTower.texturesheet.Textures.tex[global::ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(posAlias + wisp[i] * frame * new global::Microsoft.Xna.Framework.Vector2(-1f, -1f), i % 9 + 41, new global::Microsoft.Xna.Framework.Vector2(1f, 1f) * scale * hdFactor, 3.14159274f + ((i % 2 == 0) ? frame : (0f - frame)), textR, textG, textB, overlay * glowAlpha
							);
						}

						// The rune border of the vanquish banner is drawn with additive blending.
						if (screen == 1) {
							global::ProjectTower.SpriteTools.End();
							global::ProjectTower.SpriteTools.BeginAdditive();
							if (vanquishedMode == 0) {
								runeA *= 0.8f;
							} else {
								runeR *= 0.48f;
								runeG *= 0.48f;
							}
						}

						// Three passes draw four mirrored corner pieces, top and bottom bars and a
						// faint banner copy. Each pass moves them outward by 20 by 10 and
						// multiplies alpha by 0.1, so passes 2 and 3 are faint echoes.
						for (int border = 0; border < 3; border++) {
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							0f - horzOffset, 0f - vertOffset), new global::Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), 0f, new global::Microsoft.Xna.Framework.Vector2(
							runeOffset, runeOffset), new global::Microsoft.Xna.Framework.Vector2(1f, 0.85f) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							horzOffset, 0f - vertOffset), new global::Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), 0f, new global::Microsoft.Xna.Framework.Vector2(
							448f - runeOffset, runeOffset), new global::Microsoft.Xna.Framework.Vector2(1f, 0.85f) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							horzOffset, vertOffset), new global::Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), (float)global::System.Math.PI, new global::Microsoft.Xna.Framework.Vector2(
							runeOffset, runeOffset), new global::Microsoft.Xna.Framework.Vector2(1f, 0.85f) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							0f - horzOffset, vertOffset), new global::Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), (float)global::System.Math.PI, new global::Microsoft.Xna.Framework.Vector2(
							448f - runeOffset, runeOffset), new global::Microsoft.Xna.Framework.Vector2(1f, 0.85f) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							0f, 0f - vertOffset), new global::Microsoft.Xna.Framework.Rectangle(576, 192, 384, 64), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), 0f, new global::Microsoft.Xna.Framework.Vector2(
							192f, 32f), new global::Microsoft.Xna.Framework.Vector2(1f, expand) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias + new global::Microsoft.Xna.Framework.Vector2(
							0f, vertOffset), new global::Microsoft.Xna.Framework.Rectangle(576, 192, 384, 64), new global::Microsoft.Xna.Framework.Color(runeA, runeR, runeG, a), (float)global::System.Math.PI, new global::Microsoft.Xna.Framework.Vector2(
							192f, 32f), new global::Microsoft.Xna.Framework.Vector2(1f, expand) * expand, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias, new global::Microsoft.Xna.Framework.Rectangle(0, vOffset, 960, vSize), new global::Microsoft.Xna.Framework.Color(1f, 1f, 1f, a * 0.5f), 0f, new global::Microsoft.Xna.Framework.Vector2(458f, 100f), (1f + 0.1f * backingAlpha) * 0.8f * ((float)border * 0.05f + 1.02f), global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
							horzOffset += 20f;
							vertOffset += 10f;
							a *= 0.1f;
						}
					}

					// Restores alpha blending, so the black fade, text and main banner draw
					// normally on both screens 0 and 1.
					global::ProjectTower.SpriteTools.End();
					global::ProjectTower.SpriteTools.BeginAlpha();
					if (screen == 0) {
						// The death screen fades to black between frame 4 and 4.5, clamped by
						// Color, and then draws the death lines on top.
						if (frame > 4f) {
							global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.Game1.nullTex, new global::Microsoft.Xna.Framework.Rectangle(0, 0, (int)global::MapEdit.ScrollManager.totalScreenSize.X, (int)global::MapEdit.ScrollManager.totalScreenSize.Y), new global::Microsoft.Xna.Framework.Color(0f, 0f, 0f, (frame - 4f) * 2f));
						}

						DrawObliteratedWords(frame);
					}

					// The banner alpha grows at 0.35 per unit after frame 2 and fades out after
					// frame 4; screen 1 doubles it.
					if (frame > 2f) {
						float logoAlpha = ((screen != 1) ? 1f : 2f);
						global::ProjectTower.SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, posAlias, new global::Microsoft.Xna.Framework.Rectangle(0, vOffset, 960, vSize), new global::Microsoft.Xna.Framework.Color(1f, 1f, 1f, logoAlpha * ((frame - 2f) * 0.35f) * ((frame > 4f) ? (5f - frame) : 1f)), 0f, new global::Microsoft.Xna.Framework.Vector2(458f, 100f), (1f + 0.1f * backingAlpha) * 0.8f * hdFactor, global::Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
					}
				}
			}
		}

		/// <summary>
		/// Starts the vanquish banner at frame 2, so it skips the fade-in. In demo mode it also
		/// arms the quit countdown, which then returns to the menu after 12.5 frameTime units.
		/// </summary>
		internal static void Vanquish() {
			vanquishedMode = 0;
			vanquishedFrame = 2f;
			global::ProjectTower.audio.Sound.PlaySnd("vanquished");
			RandomWisps();
			if (demoMode) {
				quitGameFrame = 1f;
			}
		}

		/// <summary>
		/// Same as Vanquish but in expunge mode, and it never arms the quit countdown.
		/// </summary>
		internal static void Expunge() {
			vanquishedMode = 1;
			vanquishedFrame = 2f;
			global::ProjectTower.audio.Sound.PlaySnd("vanquished");
			RandomWisps();
		}

		/// <summary>
		/// Arms a 3-unit countdown that Update drains with realTime.
		/// </summary>
		internal static void FlashingEnd() {
			flashingEndFrame = 3f;
		}
	}
}
