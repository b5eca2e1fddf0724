/*
 * Debug menu category of performance and diagnostic switches. Most items negate a static DebugMgr
 * flag and replace their own label with an on or off version. The rest act once: starting music,
 * stepping a debug music volume, reloading changed character definitions together with the monster
 * catalog, and rebuilding the fortress map around the current player. Fire switches on selItem and
 * writes labels back through the index constants, so the constructor's array order and those
 * constants must agree. A label changes only when its item fires, so a flag changed elsewhere
 * shows its old label until the item is fired.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using MonsterEdit.monsters;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.character.def;
using ProjectTower.debug;
using ProjectTower.gameservices;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.smash;
using ProjectTower.steam;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectTower.director;
using DialogEdit.dialog;

namespace ProjectTower.player.debug
{
	internal class DebugPerformance : DebugCategory
	{
		public DebugPerformance() : base()
		{
			// Position in this array is the index Fire matches, from SHOW_FPS at 0 to
			// BOTTLES_BEYOND_BOUNDS at 17; inserting an entry means renumbering the constants
			// below.
			this.item = new StringBuilder[]
			{
				new StringBuilder("show FPS: off"),
				new StringBuilder("particle stats: off"),
				new StringBuilder("simple draw: off"),
				new StringBuilder("perf: off"),
				new StringBuilder("disable char updates: off"),
				new StringBuilder("disable map updates: off"),
				new StringBuilder("disable particle updates: off"),
				new StringBuilder("disable char draw: off"),
				new StringBuilder("disable map draw: off"),
				new StringBuilder("start music"),
				new StringBuilder("music vol: 100%"),
				new StringBuilder("list particles: off"),
				new StringBuilder("wonky FPS: off"),
				new StringBuilder("verbose reserve: off"),
				new StringBuilder("reload chars"),
				new StringBuilder("reload map"),
				new StringBuilder("jump seq mode: off"),
				new StringBuilder("bottles beyond bounds: off")
			};
		}

		/// <summary>
		/// Dispatches on selItem; an index outside 0 to 17 reaches default and does nothing. Each
		/// toggle stores a new StringBuilder in item instead of editing the existing one.
		/// </summary>
		public override void Fire(Character c, Player p)
		{
			switch (this.selItem)
			{
			case SHOW_FPS:
				// Pattern shared by the toggle cases: negate the flag, then choose the label from
				// its new value, so after firing the label matches the flag.
				DebugMgr.showFPS = !DebugMgr.showFPS;
				if (DebugMgr.showFPS)
				{
					this.item[SHOW_FPS] = new StringBuilder("show FPS: on");
					return;
				}
				this.item[SHOW_FPS] = new StringBuilder("show FPS: off");
				return;
			case PARTICLE_STATS:
				DebugMgr.particleStats = !DebugMgr.particleStats;
				if (DebugMgr.particleStats)
				{
					this.item[PARTICLE_STATS] = new StringBuilder("particle stats: on");
					return;
				}
				this.item[PARTICLE_STATS] = new StringBuilder("particle stats: off");
				return;
			case SIMPLE_DRAW:
				DebugMgr.simpleDraw = !DebugMgr.simpleDraw;
				if (DebugMgr.simpleDraw)
				{
					this.item[SIMPLE_DRAW] = new StringBuilder("simple draw: on");
					return;
				}
				this.item[SIMPLE_DRAW] = new StringBuilder("simple draw: off");
				return;
			case PERF:
				DebugMgr.perfMode = !DebugMgr.perfMode;
				if (DebugMgr.perfMode)
				{
					this.item[PERF] = new StringBuilder("perf: on");
					return;
				}
				this.item[PERF] = new StringBuilder("perf: off");
				return;
			case DISABLE_CHAR_UPDATES:
				DebugMgr.disableCharUpdates = !DebugMgr.disableCharUpdates;
				if (DebugMgr.disableCharUpdates)
				{
					this.item[DISABLE_CHAR_UPDATES] = new StringBuilder("disable char updates: on");
					return;
				}
				this.item[DISABLE_CHAR_UPDATES] = new StringBuilder("disable char updates: off");
				return;
			case DISABLE_MAP_UPDATES:
				DebugMgr.disableMapUpdates = !DebugMgr.disableMapUpdates;
				if (DebugMgr.disableMapUpdates)
				{
					this.item[DISABLE_MAP_UPDATES] = new StringBuilder("disable map updates: on");
					return;
				}
				this.item[DISABLE_MAP_UPDATES] = new StringBuilder("disable map updates: off");
				return;
			case DISABLE_PARTICLE_UPDATES:
				DebugMgr.disableParticleUpdates = !DebugMgr.disableParticleUpdates;
				if (DebugMgr.disableParticleUpdates)
				{
					this.item[DISABLE_PARTICLE_UPDATES] = new StringBuilder("disable particle updates: on");
					return;
				}
				this.item[DISABLE_PARTICLE_UPDATES] = new StringBuilder("disable particle updates: off");
				return;
			case DISABLE_CHAR_DRAW:
				DebugMgr.disableCharDraw = !DebugMgr.disableCharDraw;
				if (DebugMgr.disableCharDraw)
				{
					this.item[DISABLE_CHAR_DRAW] = new StringBuilder("disable char draw: on");
					return;
				}
				this.item[DISABLE_CHAR_DRAW] = new StringBuilder("disable char draw: off");
				return;
			case DISABLE_MAP_DRAW:
				DebugMgr.disableMapDraw = !DebugMgr.disableMapDraw;
				if (DebugMgr.disableMapDraw)
				{
					this.item[DISABLE_MAP_DRAW] = new StringBuilder("disable map draw: on");
					return;
				}
				this.item[DISABLE_MAP_DRAW] = new StringBuilder("disable map draw: off");
				return;
			case START_MUSIC:
			{
				// One-shot action that sets Music.ambientFrame to 61 and leaves this item's label
				// unchanged.
				Music.ambientFrame = 61f;
				return;
			}
			case MUSIC_VOL:
			{
				// Steps the volume by 10 and wraps past 100 to 0: 90 becomes 100 and is kept,
				// while 100 becomes 110 and is reset to 0, giving the cycle 0, 10, ..., 100, 0.
				Music.debugMasterVol += 10;
				if (Music.debugMasterVol > 100)
				{
					Music.debugMasterVol = 0;
				}
				// The label is rebuilt from the stored value, so it shows the wrapped result, for
				// example music vol: 0%.
				this.item[MUSIC_VOL] = new StringBuilder("music vol: " + Music.debugMasterVol.ToString() + "%");
				return;
			}
			case LIST_PARTICLES:
				DebugMgr.listParticles = !DebugMgr.listParticles;
				if (DebugMgr.listParticles)
				{
					this.item[LIST_PARTICLES] = new StringBuilder("list particles: on");
					return;
				}
				this.item[LIST_PARTICLES] = new StringBuilder("list particles: off");
				return;
			case WONKY_FPS:
				DebugMgr.wonkyFPS = !DebugMgr.wonkyFPS;
				if (DebugMgr.wonkyFPS)
				{
					this.item[WONKY_FPS] = new StringBuilder("wonky FPS: on");
					return;
				}
				this.item[WONKY_FPS] = new StringBuilder("wonky FPS: off");
				return;
			case VERBOSE_RESERVE:
				DebugMgr.verboseReserve = !DebugMgr.verboseReserve;
				if (DebugMgr.verboseReserve)
				{
					this.item[VERBOSE_RESERVE] = new StringBuilder("verbose reserve: on");
					return;
				}
				this.item[VERBOSE_RESERVE] = new StringBuilder("verbose reserve: off");
				return;
			case RELOAD_CHARS:
			{
				// Pairs every compiled character data file with every source file by base name,
				// and reloads only when the source was written later than the data file, compared
				// as UTC ticks.
				string[] sourceFiles = Directory.GetFiles("../../../../../../chars/short/");
				string[] dataFiles = Directory.GetFiles("character/data/");
				foreach (string dataFile in dataFiles)
				{
					foreach (string sourceFile in sourceFiles)
					{
						if (Path.GetFileNameWithoutExtension(dataFile) == Path.GetFileNameWithoutExtension(sourceFile) && File.GetLastWriteTimeUtc(dataFile).Ticks < File.GetLastWriteTimeUtc(sourceFile).Ticks)
						{
							// Every CharDef whose path has the same base name is repointed at the
							// source file before ReadShort(true) rereads it, so from here on its
							// path is the source path.
							foreach (xCharEdit.Character.CharDef charDef in CharDefMgr.charDefList)
							{
								if (Path.GetFileNameWithoutExtension(charDef.path) == Path.GetFileNameWithoutExtension(dataFile))
								{
									charDef.path = sourceFile;
									charDef.ReadShort(true);
								}
							}
						}
					}
				}
				// Rereads the whole monster catalog from disk; File.Open throws if the file cannot
				// be opened.
				BinaryReader binaryReader = new BinaryReader(File.Open("../../../../../../monsters/enhanced/monsters.zox", FileMode.Open, FileAccess.Read));
				MonsterCatalog.Read(binaryReader);
				binaryReader.Close();
				// Relinks each monster entry to its character definition by exact path match and
				// refreshes canJump from whether that definition has a jump animation. With
				// several matches the last index wins; with none, defIdx and canJump are not
				// touched here.
				for (int k = 0; k < MonsterCatalog.catalog.Length; k++)
				{
					for (int l = 0; l < CharDefMgr.charDefList.Length; l++)
					{
						if (CharDefMgr.charDefList[l].path == MonsterCatalog.catalog[k].def)
						{
							MonsterCatalog.catalog[k].defIdx = l;
							MonsterCatalog.catalog[k].canJump = CharDefMgr.charDefList[MonsterCatalog.catalog[k].defIdx].GetHasAnimation("jump");
						}
					}
				}
				return;
			}
			case RELOAD_MAP:
			{
				// Needs a player; with p null the case breaks out of the switch and nothing is
				// reset.
				if (p != null)
				{
					// The current location is captured first, so the rebuilt character can be put
					// back here at the end instead of staying at the respawn point.
					Vector2 loc = c.loc;
					p.sessionStartTicks = DateTime.UtcNow.Ticks;
					p.playerInv.Reset();
					p.endGameFrame = 0f;
					p.namelessEndFrame = 0f;
					// Resets the particle, character and smash managers and empties the reserve
					// entities before the map is reread.
					ParticleManager.Reset();
					CharMgr.Reset();
					SmashMgr.Reset();
					MapMgr.reserveEntities.Clear();
					GameStateManager.pvpMode = false;
					MapMgr.map.Read("../../../../../../../../maps/fortress");
					// Marks all 256 pickup slots as not existing.
					for (int m = 0; m < 256; m++)
					{
						MapMgr.pickupMgr.pickup[m].exists = false;
					}
					MapBlood.Reset();
					// Adds a new hero at a fixed spawn point for this player's ID; the returned
					// index selects it in CharMgr.character.
					int charIdx = CharMgr.AddCharacter("hero", new Vector2(700f, -700f), 1, p.ID, 0);
					Character character = CharMgr.character[charIdx];
					// The save is loaded into the new character's equipment only if the save-list
					// lock is taken within 1000 ms; otherwise that step is skipped and the reload
					// carries on.
					if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
					{
						try
						{
							Game1.charSaveList.charSaveChar[p.dataIdx].Load(p, character.equipment);
						}
						finally
						{
							Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
						}
					}
					character.SetPlayerIdx(p.ID);
					// Refills HP, MP and stamina to their maxima, moves the character to
					// p.respawnLoc and starts the prayout animation.
					character.hp = character.stats.GetMaxHP();
					character.mp = character.stats.GetMaxMP();
					character.stamina = character.stats.GetMaxSP();
					character.loc = p.respawnLoc;
					character.state = 0;
					character.dyingFrame = 0f;
					character.anim.SetAnimation("prayout");
					GameStateManager.gameState = 1;
					GameStateManager.playthroughCount = p.playthroughNumber;
					GameStateManager.pvpMode = false;
					GameStateManager.newGameFrame = 1f;
					// entityScript is cleared before ProcessEntities runs over the newly read map.
					MapMgr.entityScript = null;
					MapMgr.ProcessEntities();
					GameServicesMgr.Start();
					// Restores challenge flags, sequence states, triggers and sanctuaries from the
					// player's data; CheckSafeSanctuary runs while the character still stands at
					// p.respawnLoc.
					p.challenge.ReadFlags();
					MapMgr.SetSequenceToOn(p.flags.ToArray());
					MapMgr.map.triggerMgr.SetFromPlayer(p);
					MapMgr.sanctuaryMgr.InitFromPlayer(p);
					MapMgr.CheckSafeSanctuary(character, p);
					p.latestBossStr = "";
					p.camMgr.scroll = character.loc;
					p.zoneEnter = -1;
					p.respawnFrame = 0f;
					p.namelessEndFrame = 0f;
					p.endGameFrame = 0f;
					// Boss flags are written into the shared flags buffer under its lock, again
					// with a 1000 ms timeout that skips the step if the lock is not taken.
					if (Monitor.TryEnter(SteamServiceMgr.flagsBuffer, 1000))
					{
						try
						{
							GlobalFlagsMgr.SetBossFlagsFromPlayer(p, SteamServiceMgr.flagsBuffer);
						}
						finally
						{
							Monitor.Exit(SteamServiceMgr.flagsBuffer);
						}
					}
					p.playerInv.RefreshEquipped();
					p.RepairCoopChar();
					// Returns the character to the location captured at the start and recentres
					// the camera there.
					character.loc = loc;
					p.camMgr.scroll = character.loc;
					// Dialog data is reread last, from its own file; if that file cannot be opened
					// the exception leaves Fire after the map has already been rebuilt.
					BinaryReader dialogReader = new BinaryReader(File.Open("../../../../../../dialog/enhanced/dialog.zdx", FileMode.Open, FileAccess.Read));
					DialogMgr.Read(dialogReader, false);
					dialogReader.Close();
					return;
				}
				// Reached only when p is null.
				break;
			}
			case JUMP_SEQ_MODE:
				DebugMgr.jumpSeqMode = !DebugMgr.jumpSeqMode;
				if (DebugMgr.jumpSeqMode)
				{
					this.item[JUMP_SEQ_MODE] = new StringBuilder("jump seq mode: on");
					return;
				}
				this.item[JUMP_SEQ_MODE] = new StringBuilder("jump seq mode: off");
				return;
			case BOTTLES_BEYOND_BOUNDS:
				DebugMgr.showBottlesBeyondBounds = !DebugMgr.showBottlesBeyondBounds;
				if (DebugMgr.showBottlesBeyondBounds)
				{
					this.item[BOTTLES_BEYOND_BOUNDS] = new StringBuilder("bottles beyond bounds: on");
					return;
				}
				this.item[BOTTLES_BEYOND_BOUNDS] = new StringBuilder("bottles beyond bounds: off");
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Index constants into item; each must equal the position of its label in the constructor
		/// array.
		/// </summary>
		private const int SHOW_FPS = 0;

		private const int PARTICLE_STATS = 1;

		private const int SIMPLE_DRAW = 2;

		private const int PERF = 3;

		private const int DISABLE_CHAR_UPDATES = 4;

		private const int DISABLE_MAP_UPDATES = 5;

		private const int DISABLE_PARTICLE_UPDATES = 6;

		private const int DISABLE_CHAR_DRAW = 7;

		private const int DISABLE_MAP_DRAW = 8;

		private const int START_MUSIC = 9;

		private const int MUSIC_VOL = 10;

		private const int LIST_PARTICLES = 11;

		private const int WONKY_FPS = 12;

		private const int VERBOSE_RESERVE = 13;

		private const int RELOAD_CHARS = 14;

		private const int RELOAD_MAP = 15;

		private const int JUMP_SEQ_MODE = 16;

		private const int BOTTLES_BEYOND_BOUNDS = 17;
	}
}
