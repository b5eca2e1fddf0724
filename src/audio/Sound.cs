/*
 * Plays sound effects and voice cues from sound banks loaded in Init, which also hands the music
 * bank to Music. One-shot sounds go through PlaySnd and positioned ones through a shared pool of
 * 64 panned instances. Cues that have a category go through a 2×16 table whose volumes Update
 * blends by how far indoors the main player's camera is. Rate-limited ambient sounds (spres) each
 * count down their own wait and skip play requests until it runs out. Update ticks those timers,
 * repans playing positioned sounds, runs Music.Update and reweights category volumes; before Init
 * it does nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ProjectTower.audio
{
	public class Sound
	{
		/// <summary>
		/// A named sound with a cooldown. Init sets only name and maxWait, so wait starts at 0 and
		/// the first Play goes through. Each Play that passes the wait check resets wait to maxWait
		/// even if nothing is heard, such as with an unknown name or a 3D request out of range.
		/// </summary>
		private struct Spre
		{
			string name;
			float wait;
			float maxWait;
			public void Init(string _name, float _wait)
			{
				name = _name;
				maxWait = _wait;
			}
			public void Update()
			{
				// Counts down by Game1.frameTime. The wait can go slightly negative, which Play
				// treats the same as 0.
				if (wait > 0) wait -= Game1.frameTime;
			}
			public void Play()
			{
				if (wait > 0) return;
				int i = sound.GetCueIdx(name);
				if (i > -1)
				{
					// PlayCategory returns false when the cue has no category or all 16 instances
					// are busy, and then the cue plays directly.
					if (!PlayCategory(i)) sound.PlayCue(i);
				}
				wait = maxWait;
			}
			public void Play(Vector2 loc, int range)
			{
				if (name == "drips")
				{
					// Writes the remaining wait of the drips entry to the game console on each
					// positioned request.
					gamestate.GameConsole.WriteLine(wait.ToString());
				}
				if (wait > 0) return;
				Play3DSound(name, loc, range);
				wait = maxWait;
			}
		}

		public const int SPRE_WAVES = 0;
		public const int SPRE_SMALL_WAVES = 1;
		public const int SPRE_SMALL_WAVES_2 = 2;
		public const int SPRE_TORCH = 3;
		public const int SPRE_CHIMES = 4;
		public const int SPRE_STORM = 5;
		public const int SPRE_RAIN = 6;
		public const int SPRE_RAIN_IN = 7;
		public const int SPRE_CREAK = 8;
		public const int SPRE_CAVE = 9;
		public const int SPRE_CAVE_DRIPS = 10;
		public const int SPRE_RAIN_DRIPS = 11;
		public const int SPRE_BUGS = 12;
		public const int SPRE_LIGHT_RAIN = 13;
		public const int SPRE_DUNGEON = 14;
		public const int SPRE_RED_CHAINS = 15;
		public const int SPRE_FLAMEJET_START = 16;
		public const int SPRE_FLAMEJET_BIT = 17;
		public const int SPRE_TRICKLE = 18;
		public const int SPRE_STREAM = 19;

		public const int TOTAL_SPRES = 20;

		/// <summary>
		/// Indexed by the SPRE_ constants; TOTAL_SPRES sizes the array.
		/// </summary>
		private static Spre[] spres;


		public const int RANGE_CLOSE = 0;
		public const int RANGE_FAR = 1;
		public const int RANGE_CLOSE_ANY_LAYER = 2;
		/// <summary>
		/// Compared against a squared distance, so the radius is about 2236 world units (2236² ≈
		/// 5,000,000).
		/// </summary>
		public const float MAX_DIST = 5000000;
		/// <summary>
		/// A pooled positioned sound. Set disposes any previous instance in the slot before taking
		/// the new one, so the pool owns its instances.
		/// </summary>
		private struct Cue3D
		{
			public SoundEffectInstance cue;
			public Vector2 loc;
			internal void Update()
			{
				// Only X matters: pos copies loc, then its X is replaced by the listener position,
				// which in co-op is the average of both cameras' scroll X.
				Vector2 pos = loc;
				if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx > -1)
				{
					pos.X = (ProjectTower.player.PlayerMgr.GetMainPlayer().camMgr.scroll.X + ProjectTower.player.PlayerMgr.GetCoopPlayer().camMgr.scroll.X) / 2f;
				}
				else
				{
					pos.X = MapEdit.ScrollManager.scroll.X;
				}

				// Pan is the horizontal offset divided by 1280, clamped to -1..1. For example,
				// loc.X 1920 with the listener at 1280 gives 0.5, and 3000 clamps to 1. The range
				// test after clamping also keeps a NaN pan from being assigned.
				float pan = (loc.X - pos.X) / 1280f;
				if (pan > 1.0f) pan = 1.0f;
				if (pan < -1.0f) pan = -1.0f;
				if (pan >= -1.0f && pan <= 1.0f) cue.Pan = pan;
			}
			internal void Set(SoundEffectInstance cue, Vector2 loc)
			{
				if (this.cue != null) this.cue.Dispose();
				this.cue = cue;
				this.loc = loc;
			}
		}
		private static AudioEdit.sfx.SoundManager sndMgr;
		private static AudioEdit.sfx.MgrSoundBank sound;
		private static AudioEdit.sfx.MgrSoundBank voxSound;
		private static Cue3D[] cueBank;
		private const int TOTAL_CATEGORY_INSTANCES = 16;
		private struct CategorySoundInstance
		{
			public SoundEffectInstance instance;
			public float gVol;
		}
		private static CategorySoundInstance[,] categorySoundInstances;

		//audio categories
		private const int CAT_OUTDOORS = 0;
		private const int CAT_INDOORS = 1;
		private const int TOTAL_CATS = 2;

		private static AudioCategory[] cats;

		public static void Init(ContentManager Content)
		{
			sndMgr = new AudioEdit.sfx.SoundManager();

			sndMgr.Read(Content);

			sound = sndMgr.GetSoundBank("sfx");
			voxSound = sndMgr.GetSoundBank("vox");
			Music.musicSnd = sndMgr.GetSoundBank("music");

			spres = new Spre[TOTAL_SPRES];

			//larger numbers give a longer wait between playing the sound effect
			spres[SPRE_WAVES].Init("waves", 3f);
			spres[SPRE_SMALL_WAVES].Init("smallwaves", 3f);
			// A second entry for the same smallwaves cue, with its own timer and a slightly longer
			// wait, so the two fire on offset schedules.
			spres[SPRE_SMALL_WAVES_2].Init("smallwaves", 3.2f);
			spres[SPRE_TORCH].Init("torch", 3f);
			spres[SPRE_CHIMES].Init("chimes", 3f);
			spres[SPRE_STORM].Init("storm", 3f);
			spres[SPRE_RAIN].Init("rain", 3.05f);
			spres[SPRE_RAIN_IN].Init("rainin", 3.1f);
			spres[SPRE_CREAK].Init("creak", 3.15f);
			spres[SPRE_CAVE].Init("cave", 3.15f);
			spres[Sound.SPRE_CAVE_DRIPS].Init("drips", 3.15f);
			spres[Sound.SPRE_LIGHT_RAIN].Init("lightrain", 3.15f);
			spres[Sound.SPRE_RAIN_DRIPS].Init("raindrips", 3.15f);
			spres[Sound.SPRE_BUGS].Init("bugs", 3.15f);
			spres[Sound.SPRE_DUNGEON].Init("dungeon", 3.15f);
			spres[Sound.SPRE_RED_CHAINS].Init("dchains", 3.15f);

			// Flame jets use a short 0.35 wait so they can repeat quickly.
			spres[SPRE_FLAMEJET_START].Init("flamejetstart", 0.35f);
			spres[SPRE_FLAMEJET_BIT].Init("flamejetbit", 0.35f);

			spres[SPRE_TRICKLE].Init("trickle", 2.5f);
			spres[SPRE_STREAM].Init("stream", 2.5f);

			// These 64 slots are shared by Play3DSound and Play3DVox; when all are playing, new
			// positioned sounds are dropped.
			cueBank = new Cue3D[64];
			// The first index is the category reported by the bank (0 outdoors, 1 indoors per the
			// CAT_ constants) and the second is the instance slot.
			categorySoundInstances = new CategorySoundInstance[TOTAL_CATS, TOTAL_CATEGORY_INSTANCES];
		}
		public static void Play3DSound(string name, Vector2 loc, int range = RANGE_CLOSE)
		{
			// Only RANGE_CLOSE is filtered here: the sound must be on the main player's camera
			// layer, sampled 16 units above loc, and within 200 units of the view. RANGE_FAR and
			// RANGE_CLOSE_ANY_LAYER pass every check.
			if (range == RANGE_CLOSE)
			{
				int layer = ProjectTower.character.CharCols.GetLayer(loc + new Vector2(0, -16));
				if (gamestate.GameStateManager.mainPlayerIdx > -1 && layer != ProjectTower.player.PlayerMgr.player[gamestate.GameStateManager.mainPlayerIdx].camMgr.curLayer)
				{
					return;
				}
			}
			if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx > -1)
			{
				if (range == RANGE_CLOSE)
				{
					player.Player mainPlayer = ProjectTower.player.PlayerMgr.GetMainPlayer();
					player.Player coopPlayer = ProjectTower.player.PlayerMgr.GetCoopPlayer();
					if (mainPlayer == null || coopPlayer == null) return;
					// In co-op a sound is dropped only when it lies outside both players' views
					// grown by 200. For example, a view from X 0 to 1280 accepts X from -200 to
					// 1480.
					if (
						(loc.X < mainPlayer.camMgr.tL.X - 200 || loc.Y < mainPlayer.camMgr.tL.Y - 200 || loc.X > mainPlayer.camMgr.bR.X + 200 || loc.Y > mainPlayer.camMgr.bR.Y + 200) &&
						(loc.X < coopPlayer.camMgr.tL.X - 200 || loc.Y < coopPlayer.camMgr.tL.Y - 200 || loc.X > coopPlayer.camMgr.bR.X + 200 || loc.Y > coopPlayer.camMgr.bR.Y + 200)
						)
					{
						return;
					}
				}
			}
			else if (range == RANGE_CLOSE)
			{
				if (loc.X < MapEdit.ScrollManager.tL.X - 200 || loc.Y < MapEdit.ScrollManager.tL.Y - 200 || loc.X > MapEdit.ScrollManager.bR.X + 200 || loc.Y > MapEdit.ScrollManager.bR.Y + 200)
				{
					return;
				}
			}
			// Takes the first slot that is empty or no longer playing. An unknown cue name ends
			// the search without playing anything, and a null instance from GetCue leaves the slot
			// empty. Volume, pitch and pan are set before Play so the sound starts already panned.
			for (int i = 0; i < cueBank.Length; i++)
			{
				if (cueBank[i].cue == null)
				{
					int idx = sound.GetCueIdx(name);
					if (idx <= -1) break;
					cueBank[i].Set(sound.GetCue(idx), loc);
					if (cueBank[i].cue == null) return;
					cueBank[i].cue.Volume = sound.GetVol(idx);
					cueBank[i].cue.Pitch = sound.GetPitch(idx);
					cueBank[i].Update();
					cueBank[i].cue.Play();
					return;
				}
				else if (cueBank[i].cue.State != SoundState.Playing)
				{
					int idx = sound.GetCueIdx(name);
					if (idx <= -1) break;
					cueBank[i].Set(sound.GetCue(idx), loc);
					if (cueBank[i].cue == null) return;
					cueBank[i].cue.Volume = sound.GetVol(idx);
					cueBank[i].cue.Pitch = sound.GetPitch(idx);
					cueBank[i].Update();
					cueBank[i].cue.Play();
					return;
				}
			}
		}
		public static void PlaySnd(string name)
		{
			int idx = sound.GetCueIdx(name);
			if (idx > -1)
			{
				if (!PlayCategory(idx)) sound.PlayCue(idx);
			}
		}
		/// <summary>
		/// Returns true when it took the cue, including when GetCue yields null and nothing plays.
		/// False means the cue has no category or no slot is free, which lets callers fall back. A
		/// new instance starts at volume 0 with its bank volume kept in gVol, and Update applies
		/// the indoor/outdoor weight on its next call.
		/// </summary>
		private static bool PlayCategory(int idx)
		{
			int cat = sound.GetCategory(idx);
			if (cat > -1)
			{
				for (int c = 0; c < TOTAL_CATEGORY_INSTANCES; c++)
				{
					bool play = false;
					if (categorySoundInstances[cat, c].instance == null)
					{
						play = true;
					}
					else
					{
						if (categorySoundInstances[cat, c].instance.State != SoundState.Playing)
						{
							play = true;
						}
					}

					if (play)
					{
						if (categorySoundInstances[cat, c].instance != null) categorySoundInstances[cat, c].instance.Dispose();
						categorySoundInstances[cat, c].instance = sound.GetCue(idx);
						if (categorySoundInstances[cat, c].instance == null) return true;
						categorySoundInstances[cat, c].gVol = sound.GetVol(idx);
						categorySoundInstances[cat, c].instance.Volume = 0;
						categorySoundInstances[cat, c].instance.Play();
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Null or empty names are ignored; others go straight to the vox bank without position or
		/// category.
		/// </summary>
		public static void PlayVox(string name)
		{
			if (name == null || name == "") return;
			voxSound.PlayCue(name);
		}

		public static void Update()
		{
			// Returns before Init, while spres is still null, which also skips Music.Update.
			if (spres == null) return;
			for (int i = 0; i < TOTAL_SPRES; i++)
			{
				spres[i].Update();
			}
			for (int i = 0; i < cueBank.Length; i++)
			{
				// Only playing positioned sounds are repanned, so they follow the camera as it
				// scrolls.
				if (cueBank[i].cue != null && cueBank[i].cue.State == SoundState.Playing) cueBank[i].Update();
			}

			Music.Update(Game1.frameTime, Game1.realTime);

			player.Player mainPlayer = gamestate.GameStateManager.GetMainPlayer();
			if (mainPlayer != null)
			{
				// Category 0 is weighted by 1 - indoors and category 1 by indoors. For example,
				// indoors 0.25 with gVol 0.8 gives 0.6 outdoors and 0.2 indoors. Only playing
				// instances change, and nothing is reweighted without a main player.
				for (int layer = 0; layer < 2; layer++)
				{
					float vol = layer == 1 ? mainPlayer.camMgr.indoors : 1.0f - mainPlayer.camMgr.indoors;
					for (int i = 0; i < TOTAL_CATEGORY_INSTANCES; i++)
					{
						if (categorySoundInstances[layer, i].instance != null && categorySoundInstances[layer, i].instance.State == SoundState.Playing)
						{
							categorySoundInstances[layer, i].instance.Volume = categorySoundInstances[layer, i].gVol * vol;
						}
					}
				}
			}
		}

		internal static void PlaySpre(int p)
		{
			spres[p].Play();
		}

		/// <summary>
		/// For RANGE_CLOSE, a request farther than MAX_DIST from the scroll position returns before
		/// the cooldown, so its wait is not reset. Nearer requests still face Play3DSound's own
		/// checks.
		/// </summary>
		internal static void PlaySpre(int p, Vector2 loc, int range = RANGE_CLOSE)
		{
			if (range == RANGE_CLOSE)
			{
				if ((loc - MapEdit.ScrollManager.scroll).LengthSquared() > MAX_DIST) return;
			}
			spres[p].Play(loc, range);
		}

		internal static void PlaySelect()
		{
			PlaySnd("select");
		}

		internal static void PlayConfirm()
		{
			PlaySnd("confirm");
		}

		internal static void PlayAccept()
		{
			PlaySnd("accept");
		}

		internal static void PlayCancel()
		{
			PlaySnd("cancel");
		}

		internal static List<string> GetVoxList()
		{
			List<string> list = new List<string>();
			return list;
		}

		/// <summary>
		/// Works like Play3DSound but draws from the vox bank. It has no layer check, and outside
		/// co-op RANGE_CLOSE uses the MAX_DIST radius around the scroll position instead of the
		/// view rectangle. Voices share the 64-slot pool with effects.
		/// </summary>
		internal static void Play3DVox(string name, Vector2 loc, int range)
		{
			if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx > -1)
			{
				if (range == RANGE_CLOSE)
				{
					player.Player mainPlayer = ProjectTower.player.PlayerMgr.GetMainPlayer();
					player.Player coopPlayer = ProjectTower.player.PlayerMgr.GetCoopPlayer();
					if (mainPlayer == null || coopPlayer == null) return;
					if (
						(loc.X < mainPlayer.camMgr.tL.X - 200 || loc.Y < mainPlayer.camMgr.tL.Y - 200 || loc.X > mainPlayer.camMgr.bR.X + 200 || loc.Y > mainPlayer.camMgr.bR.Y + 200) &&
						(loc.X < coopPlayer.camMgr.tL.X - 200 || loc.Y < coopPlayer.camMgr.tL.Y - 200 || loc.X > coopPlayer.camMgr.bR.X + 200 || loc.Y > coopPlayer.camMgr.bR.Y + 200)
						)
					{
						return;
					}
				}
			}
			else if (range == RANGE_CLOSE)
			{
				if ((loc - MapEdit.ScrollManager.scroll).LengthSquared() > MAX_DIST) return;
			}
			for (int i = 0; i < cueBank.Length; i++)
			{
				if (cueBank[i].cue == null)
				{
					int idx = voxSound.GetCueIdx(name);
					if (idx <= -1) break;
					cueBank[i].Set(voxSound.GetCue(idx), loc);
					if (cueBank[i].cue == null) return;
					cueBank[i].cue.Volume = voxSound.GetVol(idx);
					cueBank[i].cue.Pitch = voxSound.GetPitch(idx);
					cueBank[i].Update();
					cueBank[i].cue.Play();
					return;
				}
				else if (cueBank[i].cue.State != SoundState.Playing)
				{
					int idx = voxSound.GetCueIdx(name);
					if (idx <= -1) break;
					cueBank[i].Set(voxSound.GetCue(idx), loc);
					if (cueBank[i].cue == null) return;
					cueBank[i].cue.Volume = voxSound.GetVol(idx);
					cueBank[i].cue.Pitch = voxSound.GetPitch(idx);
					cueBank[i].Update();
					cueBank[i].cue.Play();
					return;
				}
			}
		}
	}
}
