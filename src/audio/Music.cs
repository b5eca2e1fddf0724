/*
 * Chooses and crossfades the background music each frame. Init fills the track table and
 * subscribes to MediaPlayer state changes, and the handler caches the player state that Update's
 * switching logic reads. Update is driven from Sound.Update. On every call it rebuilds a goal
 * track from scratch out of game state: sanctuaries, cathedral layers, boss arenas, a scarecrow
 * effect, a random ambient timer and end-game states, with later checks overriding earlier ones.
 * It stores the goal in goalTrack, then fades the current track out and starts the goal cue
 * through musicSnd, which Sound.Init must assign first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.audio
{
	public class Music
	{
		public const int TRACK_DREAD = 0;
		public const int TRACK_SHRINE = 1;
		public const int TRACK_MOODS = 2;
		public const int TRACK_GIT_CHIME = 3;
		public const int TRACK_SYNTH_MOOD = 4;
		public const int TRACK_DRONE = 5;
		public const int TRACK_TERROR = 6;
		public const int TRACK_SHIMMER = 7;
		public const int TRACK_CREDITS = 8;
		public const int TRACK_FINAL = 9;
		public const int TRACK_CATHEDRAL = 10;
		public const int TOTAL_TRACKS = 11;

		/// <summary>
		/// Indexed by the TRACK_ constants; TOTAL_TRACKS sizes the array and must stay one past the
		/// last index.
		/// </summary>
		public static Track[] library;

		public static AudioEdit.sfx.MgrSoundBank musicSnd;

		//music
		static int currentTrack;
		/// <summary>
		/// currentTrack is the index last started and goalTrack is the wanted one; -1 in either
		/// means silence. Update only switches while the two differ.
		/// </summary>
		static int goalTrack;
		public const string MUSIC = "Music";
		public const string FILTER = "Filter";
		/// <summary>
		/// Fade level from 0 to 1. Update lowers it while switching tracks and raises it back
		/// toward 1 while the track stays. It is multiplied by the per-cue volume musicVol.
		/// </summary>
		static float vol;

		public static bool isInited;
		public static bool isReady;

		/// <summary>
		/// Ambient timer: Update adds frameTime to it and, once it passes 60, rolls an ambient
		/// track and resets it to a value between -240 and -200.
		/// </summary>
		public static float ambientFrame;

		// dev
		public static int debugMasterVol;
		static float musicVol;

		/// <summary>
		/// Refreshed only by the MediaStateChanged handler; Update reads this copy rather than
		/// MediaPlayer.State.
		/// </summary>
		static MediaState mediaState;
		public static void Init()
		{
			MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;
			
			library = new Track[TOTAL_TRACKS];
			library[TRACK_DREAD] = new Track("dread", false, true);
			library[TRACK_SHRINE] = new Track("shrine", false, true);
			library[TRACK_MOODS] = new Track("moods", true, false);
			library[TRACK_GIT_CHIME] = new Track("gitchime", true, false);
			library[TRACK_SYNTH_MOOD] = new Track("synthmood", true, false);
			library[TRACK_DRONE] = new Track("raindrone", false, false);
			library[TRACK_TERROR] = new Track("terror", false, true);
			library[TRACK_SHIMMER] = new Track("shimmer", false, true);
			library[TRACK_CREDITS] = new Track("credits", false, true);
			library[TRACK_FINAL] = new Track("final", false, true);
			library[TRACK_CATHEDRAL] = new Track("cathedral", false, true);

			// Any Music.Update reached from here returns at once, since isInited is set only at
			// the end of Init.
			Sound.Update();

			currentTrack = -1;
			goalTrack = -1;
			vol = 0;
			debugMasterVol = 100;

			isInited = true;
		}

		static void MediaPlayer_MediaStateChanged(object sender, System.EventArgs e)
		{
			mediaState = MediaPlayer.State;
		}
		/// <summary>
		/// Looks a track up by name. An unknown name leaves goalTrack unchanged. "-1" clears it,
		/// and the loop then finds no track with that name.
		/// </summary>
		public static void SetMusic(string s)
		{
			if (s == "-1") SetMusic(-1);
			for (int i = 0; i < library.Length; i++)
				if (library[i].name == s) { SetMusic(i); return; }
		}
		/// <summary>
		/// Only records the wish; Update does the switch. Update also overwrites goalTrack with its
		/// own choice on every call, so an outside call only lasts if it names a mood track that
		/// the retention step keeps.
		/// </summary>
		public static void SetMusic(int i)
		{
			goalTrack = i;
		}
		internal static void UpdateMusicVolume()
		{
			Music.SetMusicVolume(vol);
		}
		/// <summary>
		/// The parameter hides the vol field; callers pass fade level times cue volume. The result
		/// is further scaled by debugMasterVol as a percent and by the bgm setting in tenths. For
		/// example, 0.5 with debugMasterVol 100 and bgm 8 gives 0.5 × 1 × 0.8 = 0.4.
		/// </summary>
		internal static void SetMusicVolume(float vol)
		{
			MediaPlayer.Volume = vol * ((float)debugMasterVol / 100.0f) * ((float)ProjectTower.config.ConfigMgr.bgm/10.0f);
		}
		public static void Update(float frameTime, float realTime)
		{
			if (!isInited) return;

			// goal starts at -1 (silence) on each call, and each later check may overwrite it, so
			// the last matching rule wins.
			int goal = -1;

			character.Character main = gamestate.GameStateManager.GetMainCharacter();
			// chr is the co-op partner's character when one exists, else main. It stands in for
			// main in the sanctuary and arena checks when main is dead in co-op.
			character.Character chr = main;
			if (gamestate.GameStateManager.coopPlayerIdx > -1)
			{
				player.Player coopPlayer = player.PlayerMgr.GetCoopPlayer();
				if (coopPlayer != null) chr = character.CharMgr.GetPlayerCharacter(coopPlayer);
			}
		
			if (main != null)
			{
				// do we need arena music?
				int sIdx = map.MapMgr.sanctuaryMgr.GetSanctuaryIn((main.hp <= 0.0f && gamestate.GameStateManager.coopPlayerIdx > -1 ? chr : main));
				// Shrine music needs a sanctuary that has a creed, is not a shrine and has no
				// desecration running.
				if (sIdx > -1 && map.MapMgr.sanctuaryMgr.sanctuaries[sIdx].creed != sanctuary.Sanctuary.Creed.None && map.MapMgr.sanctuaryMgr.sanctuaries[sIdx].shrine == false && map.MapMgr.sanctuaryMgr.sanctuaries[sIdx].desecrationFrame <= 0){ goal = TRACK_SHRINE; }

				// cathedral music?
				int layer = character.CharCols.GetLayer(main.loc + new Vector2(0,-16));
				// Layers 21 to 23 override the sanctuary music.
				if (layer >= 21 && layer <= 23) goal = TRACK_CATHEDRAL;
					
				// do we need boss music?
				int cannedArenaIdx = map.MapMgr.map.triggerMgr.GetCannedArenaIdx((main.hp <= 0.0f && gamestate.GameStateManager.coopPlayerIdx > -1 ? chr : main));
				// Arena music overrides both rules above, and it is only chosen once
				// BossToast.confirmedOkay is set.
				if (cannedArenaIdx > -1)
				{
					if (map.MapMgr.map.triggerMgr.GetAnyArenaBossIdx(cannedArenaIdx))
					{
						if (gamestate.BossToast.confirmedOkay) // this wait is used for timing the music start, otherwise it might occur before a map transition while the toast fades out
						{
							goal = TRACK_DREAD;

							// look for special boss music
							int bossIdx = map.MapMgr.map.triggerMgr.GetArenaBossIdx(cannedArenaIdx, 0);
							if (bossIdx > -1)
							{
								// The first arena boss's monster definition index picks the track:
								// the listed indices give TRACK_TERROR, 92 gives TRACK_FINAL and
								// any other index gives TRACK_DREAD.
								int monDef = MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[bossIdx].monsterIdx].defIdx;
								switch (monDef)
								{
									case 3:
									case 20:
									case 29:
									case 34:
									case 54:
									case 62:
									case 75:
                                    case 76:
                                    case 97:
										goal = TRACK_TERROR;
										break;
									case 92:
										goal = TRACK_FINAL;
										break;
									default:
										goal = TRACK_DREAD;
										break;
								}
							} 
						}
					}
				}

				// While wordsFrame is running with wordsMode 1, all the music picked above is
				// silenced.
				if (gamestate.GameStateManager.wordsFrame > 0)
				{
					if (gamestate.GameStateManager.wordsMode == 1) goal = -1;
				}
			}

			// scarecrow is sad song
			for (int i = 0; i < player.PlayerMgr.player.Length; i++)
			{
				// Any active player whose scarecrowfreak is above 0.5 forces the drone, overriding
				// everything chosen so far.
				if (player.PlayerMgr.player[i].active == false) continue;
				if (player.PlayerMgr.player[i].camMgr.scarecrowfreak > 0.5f)
				{
					goal = TRACK_DRONE;		
				}
			}

			ambientFrame += frameTime;
			// Keeps a mood track (moods, gitchime, synthmood) playing once chosen, as long as
			// nothing else is wanted; non-mood tracks drop as soon as their condition ends. This
			// reads goalTrack before SetMusic(goal) below replaces it.
			if (goal == -1 && goalTrack > -1 && library[goalTrack].mood) goal = goalTrack;

			// The check runs only when the timer passes 60, and it resets the timer whether or not
			// a track is chosen. For example, a reset to -220 means another 280 of summed
			// frameTime before the next roll.
			if (ambientFrame > 60.0f)
			{
				int layer = 0;
				if (main != null) layer = character.CharCols.GetLayer(main.loc + new Vector2(0,-16));

				// do we need to play ambient music?
				if (goal == -1 && gamestate.GameStateManager.gameState == 1)
				{                  
                    // Layers 6 and 7 get no ambient track.
                    if (!(layer >= 6 && layer <= 7))
					{
						// The switch maps results 0 to 2 to the three mood tracks; any other
						// result leaves goal at -1.
						int track = Rand.GetRandomInt(0, 3);
						switch (track)
						{
							case 0: goal = TRACK_MOODS; break;
							case 1: goal = TRACK_GIT_CHIME; break;
							case 2: goal = TRACK_SYNTH_MOOD; break;
						}
					}
				}

				ambientFrame = Rand.GetRandomFloat(-240, -200);
			}

			// A nonzero vidMode silences all music.
			if (debug.DebugMgr.vidMode != 0) goal = -1;

			// Only gameState 1 keeps the computed goal; state 4 plays the credits and every other
			// state is silent. Both non-1 cases zero endGameMusicFrame, so the shimmer block below
			// can only run in state 1.
			switch (gamestate.GameStateManager.gameState)
			{
				case 1:
					//nothing
					break;
				case 4:
					goal = TRACK_CREDITS;
					gamestate.GameStateManager.endGameMusicFrame = 0;
					break;
				default:
					goal = -1;
					gamestate.GameStateManager.endGameMusicFrame = 0;
					break;
			}

			// While endGameMusicFrame is positive, it counts up in realTime, forces TRACK_SHIMMER
			// and updates the end-game wisps on each call.
			if (gamestate.GameStateManager.endGameMusicFrame > 0)
			{
				goal = TRACK_SHIMMER;
				gamestate.GameStateManager.endGameMusicFrame += realTime;
				player.EndGameMgr.UpdateWisps();
			}

			SetMusic(goal);

			float speed = 1.0f;

			// Switching depends on the cached player state. When stopped, the goal starts at once.
			// When playing, the old track fades first. Paused matches neither case, so the switch
			// waits.
			if (goalTrack != currentTrack)
			{
				switch (mediaState)
				{
					case MediaState.Stopped:
						// The new track starts at the current vol, which may be 0 after an earlier
						// fade; the else branch below raises it once the tracks match.
						currentTrack = goalTrack;
						if (currentTrack > -1) 
						{
							musicSnd.PlayCue(library[currentTrack].name);
							musicVol = musicSnd.GetVol(library[currentTrack].name);
							SetMusicVolume(vol * musicVol);
						}
						break;
					case MediaState.Playing:
						// With speed 1, a full fade from 1 takes 1.0 of summed frameTime. A goal
						// of -1 just stops the player when the fade ends.
						vol -= frameTime * speed;
						// An alwaysStart goal skips the rest of the fade and starts at full level.
						if (vol <= 0 || (goalTrack > -1 && library[goalTrack].alwaysStart == true))
						{
							if (goalTrack > -1 && library[goalTrack].alwaysStart == true) vol = 1.0f;
							MediaPlayer.Stop();
							currentTrack = goalTrack;
							if (currentTrack > -1) 
							{
								musicSnd.PlayCue(library[currentTrack].name);
								musicVol = musicSnd.GetVol(library[currentTrack].name);
								SetMusicVolume(vol * musicVol);
							}
							
						}
						else
						{
							SetMusicVolume(vol * musicVol);
						}
						break;
				}
			}
			else
			{
				// A finished track resets both values to -1. On the next call the mismatch
				// restarts a track that is still wanted, but a finished mood track is not kept,
				// because goalTrack is now -1.
				if (mediaState != MediaState.Playing) 
				{
					currentTrack = goalTrack = -1;
				}
				// Fades back in by frameTime per call, capped at 1.
				if (vol < 1.0f)
				{
					vol += frameTime * speed;
					if (vol > 1.0f) vol = 1.0f;
				}
				SetMusicVolume(vol * musicVol);
			}

		}
	}
}
