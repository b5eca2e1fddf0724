/*
 * Holds one player's saved progress and the per-frame logic built on it: counters, creed,
 * sanctuary and NPC tables, story flags, salt and gold, and the input flags that menus read each
 * frame. Update is the per-frame entry point. It advances the timed sequences (respawn, zone
 * entry, fast travel, rune, level-up, end-game descent) and then calls UpdateGamepad, which clears
 * and rebuilds the key* flags. After that it ticks salt payouts, the belt selector, pickups and
 * the inventory toggle, and updates the sub-objects. Write and Read handle the same fields in one
 * fixed order, and the randomizer data goes through its own pair of methods. Reset allocates the
 * tables that Write, Read and CopyFrom fill element by element, so it has to run first.
 */
namespace ProjectTower.player
{
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;
	using Common.gamestate;
	using ProjectTower.audio;
	using ProjectTower.character;
	using ProjectTower.config;
	using ProjectTower.debug;
	using ProjectTower.director;
	using ProjectTower.game;
	using ProjectTower.gamestate;
	using ProjectTower.hud;
	using ProjectTower.map;
	using ProjectTower.map.pickups;
	using ProjectTower.menu;
	using ProjectTower.particles;
	using ProjectTower.player.challenges;
	using ProjectTower.player.debug;
	using ProjectTower.player.randomizer;
	using ProjectTower.sanctuary;
	using ProjectTower.settings;
	using ProjectTower.storage;
	using ProjectTower.texturesheet;
	using SkillTreeEdit.skilltree;
	using System;
	using System.IO;
	using System.Text;
	using MapEdit;
	using MonsterEdit.monsters;
	using LootEdit.loot;

	public class Player
	{
		public int ID;
		/// <summary>
		/// Header strings that Write puts before the name; Read uses them to tell a headed save
		/// from one that starts directly with the name.
		/// </summary>
		public const string SAVE_VERS2 = "slv|v2";
		public const string SAVE_ENHANCED = "enh|v2";
		/// <summary>
		/// Chooses which of the two headers Write emits. Read sets it from the header it finds, and
		/// a save with no header reads as false.
		/// </summary>
		public bool isEnhanced = true;
		public int seed = -1;
		public int randVersion = 1;
		public bool randomizeEnemiesAdjusted = false;
		/// <summary>
		/// Randomizer data kept per player; it is saved and loaded only through WriteRandomizerExt
		/// and ReadRandomizerExt, not through Write and Read.
		/// </summary>
		public RandomizerMgr.SegModel[] playerRandSegs = new RandomizerMgr.SegModel[0];
		public Dictionary<string, int> monsterTiers = new Dictionary<string, int>();
		public const int VERSION = 29;
		public PlayerStats stats;
		public PlayerDraw draw;
		public PlayerMap map;
		public PlayerStats compareStats;
		public int charIdx;
		public PlayerInv playerInv;
		public PlayerPrompts prompts;
		public PlayerDebug debug;
		public PlayerDialog dialog;
		public SaltStatue statue;
		public CamMgr camMgr;
		public MenuMgr menuMgr;
		public PlayerBeasts playerBeasts;
		public PlayerChallenges challenge;
		public int dataIdx;
		public float createSaltStatueFrame;
		public bool needsSaltStatue;
		public int gold;
		public int drawGold;
		/// <summary>
		/// Marks the player inactive and stops rumble. SetVibration is only called when a pad index
		/// has been assigned (index above -1).
		/// </summary>
		public void Deactivate()
		{
			this.active = false;
			this.hitVibration = 0f;
			if (this.gamepadIdx > -1)
			{
				GamePad.SetVibration((PlayerIndex)this.gamepadIdx, 0f, 0f);
			}
		}

		public float switchFrame;
		public float hitVibration;
		public int salt;
		public int drawSalt;
		private float saltAddFrame;
		private float goldAddFrame;
		public long elapsedTimeTicks;
		public StringBuilder elapsedTimeStr;
		public int playthroughNumber;
		public int lastSanctuaryIdx;
		public int currentCreedIdx;
		public long sessionStartTicks;
		public int pSanctIn;
		public int expungedCount;
		public int treeSegIdx = -1;
		public int skinIdx;
		public int skinClass;
		public int hair;
		public int hairColor;
		public int beard;
		public int beardColor;
		public int eyeColor;
		public int deaths;
		public int kills;
		public bool hardcore;
		public int sanctuaryRestCount;
		public int corruption;
		public int challengeType;
		public string name;
		public StringBuilder nameStr;
		public Vector2 saltOwnerVec;
		public Vector2 lastSaltLocReserve;
		public int saltTiedUp;
		public Vector2 saltStatueVec;
		public int saltStatueAnim;
		public int saltStatueKey;
		public int saltStatueFace;
		public bool[] runes;
		public const int TOTAL_RUNES = 8;
		public SkillTreeDraw skillTreeDraw;
		public float levelupFrame;
		public int levelupCount;
		public float runeGetFrame;
		public int runeImgIdx;
		public bool[] sanctuaryBonus;
		public float respawnFrame;
		public float fastTravelFrame;
		public Vector2 fastTravelDest;
		public float endGameFrame;
		public float namelessEndFrame;
		public string latestBossStr;
		public bool isFastTravel;

		/// <summary>
		/// Builds every sub-object before calling Reset, because Reset touches statue and
		/// playerBeasts and allocates the creed, sanctuary and flag tables the rest of the class
		/// indexes into. saltBit gets 64 default-valued structs here, and Reset does not touch
		/// them.
		/// </summary>
		public Player(int ID)
		{
			this.ID = ID;
			this.saltBit = new SaltBit[64];
			this.skillTreeDraw = new SkillTreeDraw(new Vector2(590f, 520f));
			this.draw = new PlayerDraw(this);
			this.map = new PlayerMap(this);
			this.playerInv = new PlayerInv(this);
			this.prompts = new PlayerPrompts(this);
			this.debug = new PlayerDebug(this);
			this.dialog = new PlayerDialog(this);
			this.stats = new PlayerStats(this);
			this.compareStats = new PlayerStats(this);
			this.statue = new SaltStatue();
			this.camMgr = new CamMgr(this);
			this.menuMgr = new MenuMgr(this);
			this.sanctuaryBonus = new bool[9];
			this.playerBeasts = new PlayerBeasts(this);
			this.challenge = new PlayerChallenges(this);
			this.Reset();
		}

		/// <summary>
		/// Restores missing items from story flags. Each set lists an item name first, followed by
		/// the flags that grant it. When the player holds any of those flags, the item is queued
		/// once, and it is added to the inventory only if HasInvItem says it is absent. For
		/// example, holding "mummy" yields "rune_blue_ether". Items are added with the second
		/// argument false, unlike AddInvItem, and no pickup notice is shown.
		/// </summary>
		public void RepairCoopChar()
		{
			List<string[]> new_item_sets = new List<string[]>();
			List<string> new_item_list = new List<string>();
			new_item_sets.Add(new string[2] { "key_fortress", "dread" });
			new_item_sets.Add(new string[2] { "key_sanc", "key_sanc_5650" });
			new_item_sets.Add(new string[2] { "key_green", "bull" });
			new_item_sets.Add(new string[2] { "key_bronze", "trap_cave_key_bronze" });
			new_item_sets.Add(new string[2] { "key_dungeon", "castle_dragon_key" });
			new_item_sets.Add(new string[2] { "key_forest", "forest_alchemist_key" });
			new_item_sets.Add(new string[2] { "key_ship", "pirate" });
			new_item_sets.Add(new string[3] { "rune_upside_down", "jester_rune", "dragon" });
			new_item_sets.Add(new string[5] { "rune_wall_jump", "castlebridgedropf", "torturetree", "pirate", "4_desp_talk_3" });
			new_item_sets.Add(new string[2] { "key_cave", "bluecave_key_cave_37705" });
			new_item_sets.Add(new string[4] { "rune_dash", "ruinaxe", "lakewitch", "3_choppy_talk_4" });
			new_item_sets.Add(new string[2] { "rune_blue_ether", "mummy" });
			foreach (string flag in this.flags)
			{
				for (int set_idx = 0; set_idx < new_item_sets.Count; set_idx++)
				{
					for (int flagIdx = 1; flagIdx < new_item_sets[set_idx].Length; flagIdx++)
					{
						if (this.flags.Contains(new_item_sets[set_idx][flagIdx]) && !new_item_list.Contains(new_item_sets[set_idx][0]))
							new_item_list.Add(new_item_sets[set_idx][0]);
					}
				}
			}
			// new_item_list never holds the same item twice, so at most one copy per item is added
			// even when several of its flags are set.
			foreach (string item in new_item_list)
			{
				if (!this.playerInv.HasInvItem(item))
				{
					InvLoot invItem = new InvLoot();
					invItem.InitFromName(item);
					playerInv.Add(invItem, false, 1);
				}
			}
		}

		/// <summary>
		/// Records where and in what pose the statue should appear. Both the instance flag and the
		/// static SaltStatueMgr flag are raised. The position and pose fields are the ones Write
		/// saves when statue.exists is set.
		/// </summary>
		public void CreateSaltStatue(Character c, Vector2 loc, int anim, int key, int face)
		{
			needsSaltStatue = true;
			SaltStatueMgr.needsSaltStatue = true;
			this.saltStatueVec = loc;
			this.saltStatueAnim = anim;
			this.saltStatueKey = key;
			this.saltStatueFace = face;
			statue.SetSaltFromDeath(c);
		}

		public void Activate(int gamepadIdx)
		{
			this.active = true;
			this.gamepadIdx = gamepadIdx;
		}

		/// <summary>
		/// Formats total play time as H:MM:SS with no day rollover. For example, 3725 s gives hours
		/// 1, minutes 2 and seconds 5, shown as "1:02:05". Hours grow past 24 without wrapping.
		/// </summary>
		public void GetElapsedTimeStr()
		{
			int seconds = (int)(elapsedTimeTicks / TimeSpan.TicksPerSecond);
			int minutes = seconds / 60;
			seconds %= 60;
			int hours = minutes / 60;
			minutes %= 60;
			elapsedTimeStr = new StringBuilder(hours.ToString() + ":" + (minutes < 10 ? "0" : "") + minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString());
		}

		public bool CheckingInv()
		{
			// fastTravelFrame above 2 is the stretch of fast travel before Update performs the
			// teleport, so input is treated as busy until then.
			return this.playerInv.active || this.dialog.active || HUD.IsDialogActive(this) || this.fastTravelFrame > 2f;
		}

		/// <summary>
		/// The field order here must match Read exactly, since neither side writes lengths for the
		/// fixed-size tables. Changing a table's size in Reset changes the file layout.
		/// </summary>
		public void Write(BinaryWriter writer, CharEquipment charEquipment)
		{
			if (isEnhanced)
				writer.Write(SAVE_ENHANCED);
			else
				writer.Write(SAVE_VERS2);
			writer.Write(name);
			writer.Write(hardcore);
			writer.Write(kills);
			writer.Write(deaths);
			writer.Write(sanctuaryRestCount);
			writer.Write(corruption);
			writer.Write(challengeType);
			// Adds the time since the last save or load to the running total and restarts the
			// session clock. This way, successive saves never count the same interval twice.
			long curTicks = DateTime.UtcNow.Ticks;
			elapsedTimeTicks += (curTicks - sessionStartTicks);
			sessionStartTicks = curTicks;
			GetElapsedTimeStr();
			writer.Write(elapsedTimeTicks);
			writer.Write(playthroughNumber);
			writer.Write(lastSanctuaryIdx);
			// currentCreedIdx is recomputed, not taken as stored: it becomes the highest creed
			// index with a level above zero, or -1 when there is none.
			currentCreedIdx = -1;
			for (int creedIdx = 0; creedIdx < 10; creedIdx++)
			{
				if (creedLevel[creedIdx] > 0)
					currentCreedIdx = creedIdx;
			}
			writer.Write(currentCreedIdx);
			writer.Write(respawnLoc.X);
			writer.Write(respawnLoc.Y);
			writer.Write(sanctuaryRespawnLoc.X);
			writer.Write(sanctuaryRespawnLoc.Y);
			stats.Write(writer);
			for (int i = 0; i < creedStanding.Length; i++)
			{
				writer.Write(creedStanding[i]);
			}
			for (int i = 0; i < 10; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					writer.Write(creedUnlocks[i, j]);
				}
			}
			for (int i = 0; i < creedLevel.Length; i++)
			{
				writer.Write(creedLevel[i]);
			}
			for (int i = 0; i < npcStanding.Length; i++)
			{
				writer.Write(npcStanding[i]);
			}
			writer.Write(expungedCount);
			writer.Write(salt);
			writer.Write(gold);
			writer.Write(skinIdx);
			writer.Write(skinClass);
			writer.Write(hair);
			writer.Write(hairColor);
			writer.Write(beard);
			writer.Write(beardColor);
			writer.Write(eyeColor);
			charEquipment.Write(writer);
			playerInv.Write(writer);
			playerBeasts.Write(writer);
			// Challenge state is pushed into flags first, so it is saved as ordinary flag strings.
			// Read restores it with challenge.ReadFlags after the flags are loaded.
			challenge.SetChallengeFlags();
			writer.Write(flags.Count);
			for (int i = 0; i < flags.Count; i++)
			{
				writer.Write(flags[i]);
			}
			// Per sanctuary, the fields go in this order: creed, visit count, then four pilgrim
			// slots. Read expects the same interleaving.
			for (int i = 0; i < sanctuaryCreed.Length; i++)
			{
				writer.Write(sanctuaryCreed[i]);
				writer.Write(sanctuaryVisitCount[i]);
				for (int j = 0; j < 4; j++)
				{
					writer.Write(sanctuaryPilgrim[i, j]);
				}
			}
			// An optional block, preceded by a presence bool. It is written only when saltOwnerVec
			// is not the zero vector, so a zero vector means no owner.
			if (this.saltOwnerVec.X != 0f || this.saltOwnerVec.Y != 0f)
			{
				writer.Write(true);
				writer.Write(this.saltTiedUp);
				writer.Write(this.saltOwnerVec.X);
				writer.Write(this.saltOwnerVec.Y);
			}
			else
			{
				writer.Write(false);
			}
			// A second optional block, present only when the statue exists. It carries the pose
			// captured by CreateSaltStatue and the statue's salt.
			if (this.statue.exists)
			{
				writer.Write(true);
				writer.Write(this.saltStatueVec.X);
				writer.Write(this.saltStatueVec.Y);
				writer.Write(this.saltStatueAnim);
				writer.Write(this.saltStatueKey);
				writer.Write(this.saltStatueFace);
				writer.Write(this.statue.salt);
			}
			else
			{
				writer.Write(false);
			}
		}

		/// <summary>
		/// Any exception is caught and only logged, so a truncated or malformed save leaves the
		/// fields read up to the failure point, and the rest keep their earlier values.
		/// </summary>
		public void Read(BinaryReader reader, CharEquipment charEquipment)
		{
			try
			{
				GameLog.WriteLog("Read Save...");
				string str = string.Empty;
				sessionStartTicks = DateTime.UtcNow.Ticks;
				this.name = reader.ReadString();
				// Older saves begin directly with the name. When the first string is one of the
				// headers, it is kept in str for playerInv.Read and the name is read next.
				// Otherwise str stays empty.
				if (this.name == SAVE_VERS2 || this.name == SAVE_ENHANCED)
				{
					str = this.name;
					this.isEnhanced = name == SAVE_ENHANCED;
					this.name = reader.ReadString();
				}
				else
				{
					this.isEnhanced = false;
				}
				this.hardcore = reader.ReadBoolean();
				this.kills = reader.ReadInt32();
				this.deaths = reader.ReadInt32();
				this.sanctuaryRestCount = reader.ReadInt32();
				this.corruption = reader.ReadInt32();
				this.challengeType = reader.ReadInt32();
				elapsedTimeTicks = reader.ReadInt64();
				this.playthroughNumber = reader.ReadInt32();
				this.lastSanctuaryIdx = reader.ReadInt32();
				this.currentCreedIdx = reader.ReadInt32();
				GetElapsedTimeStr();
				respawnLoc.X = reader.ReadSingle();
				respawnLoc.Y = reader.ReadSingle();
				sanctuaryRespawnLoc.X = reader.ReadSingle();
				sanctuaryRespawnLoc.Y = reader.ReadSingle();
				stats.Read(reader);
				for (int i = 0; i < creedStanding.Length; i++)
				{
					creedStanding[i] = reader.ReadInt32();
				}
				for (int i = 0; i < 10; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						creedUnlocks[i, j] = reader.ReadInt32();
					}
				}
				for (int i = 0; i < creedLevel.Length; i++)
				{
					creedLevel[i] = reader.ReadInt32();
				}
				for (int i = 0; i < npcStanding.Length; i++)
				{
					npcStanding[i] = reader.ReadInt32();
				}
				this.expungedCount = reader.ReadInt32();
				this.salt = reader.ReadInt32();
				this.gold = reader.ReadInt32();
				this.skinIdx = reader.ReadInt32();
				this.skinClass = reader.ReadInt32();
				this.hair = reader.ReadInt32();
				this.hairColor = reader.ReadInt32();
				this.beard = reader.ReadInt32();
				this.beardColor = reader.ReadInt32();
				this.eyeColor = reader.ReadInt32();
				charEquipment.Read(reader);
				// Appearance is stored twice in the file, and the Player copies read earlier
				// overwrite whatever charEquipment.Read set.
				charEquipment.skinIdx = this.skinIdx;
				charEquipment.skinClass = this.skinClass;
				charEquipment.hair = this.hair;
				charEquipment.hairColor = this.hairColor;
				charEquipment.beard = this.beard;
				charEquipment.beardColor = this.beardColor;
				charEquipment.eyeColor = this.eyeColor;
				playerInv.Read(reader, str);
				playerBeasts.Read(reader);
				// Clears end-game and respawn timers so a loaded character does not resume a
				// sequence from the previous session.
				this.namelessEndFrame = 0f;
				this.endGameFrame = 0f;
				this.respawnFrame = 0f;
				// The list is cleared before loading, so the placeholder entry added by Reset
				// survives only if the file contains it.
				flags.Clear();
				int numFlags = reader.ReadInt32();
				for (int i = 0; i < numFlags; i++)
				{
					flags.Add(reader.ReadString());
				}
				for (int i = 0; i < sanctuaryCreed.Length; i++)
				{
					sanctuaryCreed[i] = reader.ReadInt32();
					sanctuaryVisitCount[i] = reader.ReadInt32();
					for (int j = 0; j < 4; j++)
					{
						sanctuaryPilgrim[i, j] = reader.ReadInt32();
					}
				}
				// When the presence bool is false, saltTiedUp and saltOwnerVec are not assigned
				// and keep their previous values.
				if (reader.ReadBoolean())
				{
					this.saltTiedUp = reader.ReadInt32();
					this.saltOwnerVec = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				}
				// A statue block raises needsSaltStatue so the statue can be rebuilt.
				// statue.exists itself is only changed on the false branch.
				if (reader.ReadBoolean())
				{
					this.saltStatueVec = new Vector2(reader.ReadSingle(), reader.ReadSingle());
					this.saltStatueAnim = reader.ReadInt32();
					this.saltStatueKey = reader.ReadInt32();
					this.saltStatueFace = reader.ReadInt32();
					this.statue.salt = reader.ReadInt32();
					this.needsSaltStatue = true;
				}
				else
				{
					this.statue.exists = false;
				}
				challenge.ReadFlags();
			}
			catch
			{
				GameLog.WriteLog("Save Unreadable.");
			}
		}

		/// <summary>
		/// Reads the block written by WriteRandomizerExt, in the same order: seed, version, active
		/// challenges of categories 5 and 6, segments, then monster tiers. Failures are caught and
		/// logged, which leaves fields that were already read updated.
		/// </summary>
		public void ReadRandomizerExt(BinaryReader reader)
		{
			GameLog.WriteLog("Read rand data...");
			try
			{
				this.seed = reader.ReadInt32();
				this.randVersion = reader.ReadInt32();
				this.challenge.category[5].activeChallenge = reader.ReadInt32();
				this.challenge.category[6].activeChallenge = reader.ReadInt32();
				int segCount = reader.ReadInt32();
				this.playerRandSegs = new RandomizerMgr.SegModel[segCount];
				for (int i = 0; i < this.playerRandSegs.Length; i++)
				{
					this.playerRandSegs[i] = new RandomizerMgr.SegModel();
					this.playerRandSegs[i].strFlag = reader.ReadString();
					this.playerRandSegs[i].texture = reader.ReadString();
					this.playerRandSegs[i].loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				}
				int monsterTierCount = reader.ReadInt32();
				this.monsterTiers = new Dictionary<string, int>();
				// Dictionary.Add throws on a repeated key, and the catch above then ends the read
				// with the tiers read so far.
				for (int i = 0; i < monsterTierCount; i++)
					this.monsterTiers.Add(reader.ReadString(), reader.ReadInt32());
			}
			catch
			{
				GameLog.WriteLog("Rand data unreadable");
			}
		}

		public void WriteRandomizerExt(BinaryWriter writer)
		{
			GameLog.WriteLog("Save rand data...");
			try
			{
				writer.Write(this.seed);
				writer.Write(this.randVersion);
				writer.Write(this.challenge.category[5].activeChallenge);
				writer.Write(this.challenge.category[6].activeChallenge);
				writer.Write(this.playerRandSegs.Length);
				for (int i = 0; i < this.playerRandSegs.Length; i++)
				{
					writer.Write(this.playerRandSegs[i].strFlag);
					writer.Write(this.playerRandSegs[i].texture);
					writer.Write(this.playerRandSegs[i].loc.X);
					writer.Write(this.playerRandSegs[i].loc.Y);
				}
				writer.Write(monsterTiers.Count);
				// ElementAt walks the dictionary from the start for each index. Keys and values
				// are written in enumeration order, and Read adds them back in that order.
				for (int i = 0; i < monsterTiers.Count; i++)
				{
					writer.Write(monsterTiers.ElementAt(i).Key);
					writer.Write(monsterTiers.ElementAt(i).Value);
				}
			}
			catch
			{
				GameLog.WriteLog("Saving rand data failed!");
			}
		}

		/// <summary>
		/// Category 5 or 6 with an active challenge (above -1) counts as randomized.
		/// IsScaledRandomizer narrows this to category 6 at value 1, which AddSalt uses to swap in
		/// tier-adjusted salt.
		/// </summary>
		public bool IsRandomized()
		{
			return challenge.category[5].activeChallenge > -1 || IsMonsterRandomized();
		}
		public bool IsMonsterRandomized()
		{
			return challenge.category[6].activeChallenge > -1;
		}
		public bool IsScaledRandomizer()
		{
			return challenge.category[6].activeChallenge == 1;
		}
		/// <summary>
		/// namelessEndFrame starting at 1 is what makes Update call UpdateNamelessEndGameCharacter,
		/// which then keeps advancing it.
		/// </summary>
		public void InitNamelessEndGame()
		{
			EndGameMgr.InitEscapeVec();
			this.namelessEndFrame = 1f;
			this.camMgr.namelessEndNode = 0;
			this.camMgr.namelessCamFrame = 0f;
		}

		/// <summary>
		/// Rebuilds every one-frame key flag. Everything is cleared first, and then flags are
		/// raised from gamepad edges, held-button repeats, queued presses, mouse wheel and
		/// keyboard. Edges compare against pgs and pks, which are stored only at the very end.
		/// </summary>
		public void UpdateGamepad()
		{
			this.keyLeft = false;
			this.keyRight = false;
			this.keyUp = false;
			this.keyDown = false;
			this.keyAccept = false;
			this.keyEscape = false;
			this.keyBCancel = false;
			this.keyXInfo = false;
			this.keyYToggle = false;
			this.keyR3Toggle = false;
			this.keyL3Toggle = false;
			this.keyCatLeft = false;
			this.keyCatRight = false;
			this.keyStatsRight = false;
			this.keyStatsLeft = false;
			GamePadState gs = GamePad.GetState((PlayerIndex)this.gamepadIdx);
			KeyboardState ks = GlobalInputMgr.GetKeyboardState();
			// Without window focus the method returns after clearing, so no input is seen. pgs and
			// pks are not updated either, and the next focused frame compares against the last
			// focused state.
			if (!GameStateManager.activeFocus)
			{
				return;
			}
			if (this.ID == GameStateManager.mainPlayerIdx && (gs.ThumbSticks.Left.X != 0f || gs.ThumbSticks.Left.Y != 0f || gs.Buttons.A == ButtonState.Pressed || gs.Buttons.B == ButtonState.Pressed || gs.Buttons.X == ButtonState.Pressed || gs.Buttons.Y == ButtonState.Pressed || gs.Buttons.Start == ButtonState.Pressed))
			{
				MouseMgr.activeFrame = 0f;
			}
			// Gamepad handling is skipped for a pad that GameStateManager reports as taken by a
			// co-op player. The first argument is 1 for any player other than the main one.
			if (!GameStateManager.IsGamepadUsedByCoopPlayer((this.ID != GameStateManager.mainPlayerIdx) ? 1 : 0, this.gamepadIdx))
			{
				// Hold timers accumulate frame time while the input is down and reset to 0 when it
				// is released. A queued X or Y option also counts as held.
				if (gs.Buttons.X == ButtonState.Pressed || ks.IsKeyDown(Keys.Back) || this.keyQueueXOption)
				{
					this.keyXHoldFrame += Game1.frameTime;
				}
				else
				{
					this.keyXHoldFrame = 0f;
				}
				if (gs.Buttons.Y == ButtonState.Pressed || ks.IsKeyDown(Keys.Tab) || this.keyQueueYOption)
				{
					this.keyYHoldFrame += Game1.frameTime;
				}
				else
				{
					this.keyYHoldFrame = 0f;
				}
				if (gs.ThumbSticks.Left.Y > 0.3f || gs.DPad.Up == ButtonState.Pressed)
				{
					this.keyUpHoldFrame += Game1.frameTime;
				}
				else
				{
					this.keyUpHoldFrame = 0f;
				}
				if (gs.ThumbSticks.Left.Y < -0.3f || gs.DPad.Down == ButtonState.Pressed)
				{
					this.keyDownHoldFrame += Game1.frameTime;
				}
				else
				{
					this.keyDownHoldFrame = 0f;
				}
				float infoHoldTime = 0.5f;
				float upDownHoldTime = 0.4f;
				// Auto-repeat: after 0.5 s of holding, X and Y fire and drop back to 0.49, so they
				// fire again on almost every following frame. Up and Down drop to 0.4 and repeat
				// about every 0.1 s. For example, holding Up at 60 fps first fires at about 0.517
				// s and then every sixth frame.
				if (this.keyXHoldFrame > infoHoldTime)
				{
					this.keyXInfo = true;
					this.keyXHoldFrame = 0.49f;
				}
				if (this.keyYHoldFrame > infoHoldTime)
				{
					this.keyYToggle = true;
					this.keyYHoldFrame = 0.49f;
				}
				if (this.keyUpHoldFrame > infoHoldTime)
				{
					this.keyUp = true;
					this.keyUpHoldFrame = upDownHoldTime;
				}
				if (this.keyDownHoldFrame > infoHoldTime)
				{
					this.keyDown = true;
					this.keyDownHoldFrame = upDownHoldTime;
				}
				// keyScroll and keyHoldLAnalog follow the left stick continuously. keyLAnalog is
				// set only on the frame the stick leaves the 0.3 dead-zone radius (0.09 squared
				// length), and keyRAnalog is set on every frame the right stick is outside it.
				this.keyScroll = gs.ThumbSticks.Left.Y;
				this.keyHoldLAnalog = gs.ThumbSticks.Left;
				this.keyLAnalog.X = (this.keyLAnalog.Y = 0f);
				if (gs.ThumbSticks.Left.LengthSquared() > 0.09f && this.pgs.ThumbSticks.Left.LengthSquared() <= 0.09f)
				{
					this.keyLAnalog = gs.ThumbSticks.Left;
				}
				this.keyRAnalog.X = (this.keyRAnalog.Y = 0f);
				if (gs.ThumbSticks.Right.LengthSquared() > 0.09f)
				{
					this.keyRAnalog = gs.ThumbSticks.Right;
				}
				// buttonConfig 0 maps A to accept and B to cancel, and 1 swaps them. Any other
				// value leaves both unmapped from the pad.
				switch (ConfigMgr.buttonConfig)
				{
					case 0:
						if (gs.Buttons.A == ButtonState.Pressed && this.pgs.Buttons.A == ButtonState.Released)
						{
							this.keyAccept = true;
						}
						if (gs.Buttons.B == ButtonState.Pressed && this.pgs.Buttons.B == ButtonState.Released)
						{
							this.keyBCancel = true;
						}
						break;
					case 1:
						if (gs.Buttons.B == ButtonState.Pressed && this.pgs.Buttons.B == ButtonState.Released)
						{
							this.keyAccept = true;
						}
						if (gs.Buttons.A == ButtonState.Pressed && this.pgs.Buttons.A == ButtonState.Released)
						{
							this.keyBCancel = true;
						}
						break;
					default:
						break;
				}
				if (gs.Buttons.X == ButtonState.Pressed && this.pgs.Buttons.X == ButtonState.Released)
				{
					this.keyXInfo = true;
				}
				if (gs.Buttons.Y == ButtonState.Pressed && this.pgs.Buttons.Y == ButtonState.Released)
				{
					this.keyYToggle = true;
				}
				if (gs.Buttons.RightStick == ButtonState.Pressed && this.pgs.Buttons.RightStick == ButtonState.Released)
				{
					this.keyR3Toggle = true;
				}
				if (gs.Buttons.LeftStick == ButtonState.Pressed && this.pgs.Buttons.LeftStick == ButtonState.Released)
				{
					this.keyL3Toggle = true;
				}
				if (gs.DPad.Up == ButtonState.Pressed && this.pgs.DPad.Up == ButtonState.Released)
				{
					this.keyUp = true;
				}
				if (gs.DPad.Down == ButtonState.Pressed && this.pgs.DPad.Down == ButtonState.Released)
				{
					this.keyDown = true;
				}
				if (gs.DPad.Left == ButtonState.Pressed && this.pgs.DPad.Left == ButtonState.Released)
				{
					this.keyLeft = true;
				}
				if (gs.DPad.Right == ButtonState.Pressed && this.pgs.DPad.Right == ButtonState.Released)
				{
					this.keyRight = true;
				}
				// Stick directions count as presses only on the frame they cross the 0.3
				// threshold, so the stick acts like a D-pad here.
				if (gs.ThumbSticks.Left.X < -0.3f && this.pgs.ThumbSticks.Left.X >= -0.3f)
				{
					this.keyLeft = true;
				}
				if (gs.ThumbSticks.Left.X > 0.3f && this.pgs.ThumbSticks.Left.X <= 0.3f)
				{
					this.keyRight = true;
				}
				if (gs.ThumbSticks.Left.Y < -0.3f && this.pgs.ThumbSticks.Left.Y >= -0.3f)
				{
					this.keyDown = true;
				}
				if (gs.ThumbSticks.Left.Y > 0.3f && this.pgs.ThumbSticks.Left.Y <= 0.3f)
				{
					this.keyUp = true;
				}
				if (gs.Buttons.LeftShoulder == ButtonState.Pressed && this.pgs.Buttons.LeftShoulder == ButtonState.Released)
				{
					this.keyCatLeft = true;
				}
				if (gs.Buttons.RightShoulder == ButtonState.Pressed && this.pgs.Buttons.RightShoulder == ButtonState.Released)
				{
					this.keyCatRight = true;
				}
				if (gs.Triggers.Left > 0.3f && this.pgs.Triggers.Left <= 0.3f)
				{
					this.keyStatsLeft = true;
				}
				if (gs.Triggers.Right > 0.3f && this.pgs.Triggers.Right <= 0.3f)
				{
					this.keyStatsRight = true;
				}
			}
			// Queued presses, set outside this method, are turned into one-frame flags and
			// cleared. They are applied even when the gamepad block above was skipped.
			if (this.keyQueueAccept)
			{
				this.keyAccept = true;
				this.keyQueueAccept = false;
			}
			if (keyQueueL3)
			{
				keyL3Toggle = true;
				keyQueueL3 = false;
			}
			if (keyQueueR3)
			{
				keyR3Toggle = true;
				keyQueueR3 = false;
			}
			if (this.keyQueueCancel)
			{
				this.keyBCancel = true;
				this.keyQueueCancel = false;
			}
			// A queued X option fires immediately only on its first frame, and only while the hold
			// timer is still under 0.025 s; the first frame adds one frame time of about 0.0167 s
			// at 60 fps, so it fires. Otherwise the queue is dropped once the timer reaches 1/30
			// s, which keeps a leftover queue from firing a second time.
			if (this.keyQueueXOption)
			{
				if (!this.keyQueueXOptionPrev && this.keyXHoldFrame < 0.025f)
				{
					this.keyXInfo = true;
					this.keyQueueXOption = false;
				}
				else if ((double)this.keyXHoldFrame >= 0.03333333333333333)
				{
					this.keyQueueXOption = false;
				}
				this.keyQueueXOptionPrev = true;
			}
			else
			{
				this.keyQueueXOptionPrev = false;
			}
			if (this.keyQueueYOption)
			{
				if (!this.keyQueueYOptionPrev && this.keyYHoldFrame < 0.025f)
				{
					this.keyYToggle = true;
					this.keyQueueYOption = false;
				}
				else if ((double)this.keyYHoldFrame >= 0.03333333333333333)
				{
					this.keyQueueYOption = false;
				}
				this.keyQueueYOptionPrev = true;
			}
			else
			{
				this.keyQueueYOptionPrev = false;
			}
			if (this.keyQueueLeft)
			{
				this.keyLeft = true;
				this.keyQueueLeft = false;
			}
			if (this.keyQueueRight)
			{
				this.keyRight = true;
				this.keyQueueRight = false;
			}
			// The mouse wheel drives the same scroll values as the right stick, with opposite
			// signs: wheel up gives -1 and wheel down gives +1.
			if (MouseMgr.isActive)
			{
				if (MouseMgr.isScrollUp > 0f)
				{
					this.keyRAnalog.Y = -1f;
					this.keyScroll = -1f;
				}
				if (MouseMgr.isScrollDown > 0f)
				{
					this.keyRAnalog.Y = 1f;
					this.keyScroll = 1f;
				}
			}
			if (this.ID == GameStateManager.mainPlayerIdx)
			{
				if (ks.IsKeyDown(Keys.Left) && this.pks.IsKeyUp(Keys.Left))
				{
					this.keyLeft = true;
				}
				if (ks.IsKeyDown(Keys.Right) && this.pks.IsKeyUp(Keys.Right))
				{
					this.keyRight = true;
				}
				if (ks.IsKeyDown(Keys.Up) && this.pks.IsKeyUp(Keys.Up))
				{
					this.keyUp = true;
				}
				if (ks.IsKeyDown(Keys.Down) && this.pks.IsKeyUp(Keys.Down))
				{
					this.keyDown = true;
				}
				// When the game state is 0 or 2, menu level 16 is current and its first entry is
				// selected, the Space, Tab, Backspace and C mappings are skipped. Enter and Escape
				// below still apply.
				bool letHandleAccept = false;
				if ((GameStateManager.gameState == 0 || GameStateManager.gameState == 2) && this.menuMgr.curLev == 16 && this.menuMgr.menuLevel[16].selected == 0)
				{
					letHandleAccept = true;
				}
				if (!letHandleAccept)
				{
					if (ks.IsKeyDown(Keys.Space) && this.pks.IsKeyUp(Keys.Space))
					{
						this.keyAccept = true;
					}
					// Tab raises the info flag except while the dialog menu is at level 1, 6, 9 or
					// 16. Tab also always raises the toggle and category-right flags further down.
					if ((!this.dialog.active || !this.dialog.menuMgr.active || (this.dialog.menuMgr.curLev != 6 && this.dialog.menuMgr.curLev != 9)) &&
						(!this.dialog.active || !this.dialog.menuMgr.active || (this.dialog.menuMgr.curLev != 1 && this.dialog.menuMgr.curLev != 16)) &&
						ks.IsKeyDown(Keys.Tab) && this.pks.IsKeyUp(Keys.Tab))
					{
						this.keyXInfo = true;
					}
					if (ks.IsKeyDown(Keys.Tab) && this.pks.IsKeyUp(Keys.Tab))
					{
						this.keyYToggle = true;
					}
					if (ks.IsKeyDown(Keys.Back) && this.pks.IsKeyUp(Keys.Back))
					{
						this.keyXInfo = true;
					}
					// At dialog menu levels 1 and 16 with mouse and keyboard in use, info and
					// toggle are swapped. Tab (toggle only, since info was suppressed above) then
					// yields info, and Backspace yields toggle.
					if (this.dialog.active && this.dialog.menuMgr.active && (this.dialog.menuMgr.curLev == 1 || this.dialog.menuMgr.curLev == 16) && InputMgr.IsMouseKeyboardActive(this))
					{
						bool keyYToggleTemp = this.keyXInfo;
						bool keyXInfoTemp = this.keyYToggle;
						this.keyYToggle = keyYToggleTemp;
						this.keyXInfo = keyXInfoTemp;
					}

					if (ks.IsKeyDown(Keys.C) && this.pks.IsKeyUp(Keys.C))
					{
						this.keyBCancel = true;
					}
					if (ks.IsKeyDown(Keys.Tab) && this.pks.IsKeyUp(Keys.Tab))
					{
						this.keyCatRight = true;
					}
				}
				if (ks.IsKeyDown(Keys.Enter) && this.pks.IsKeyUp(Keys.Enter))
				{
					this.keyAccept = true;
				}
				// Escape counts as cancel too, and its own flag lets Update open the inventory
				// from it.
				if (ks.IsKeyDown(Keys.Escape) && this.pks.IsKeyUp(Keys.Escape))
				{
					this.keyBCancel = true;
					this.keyEscape = true;
				}
			}
			// The current states become the previous states for next frame's edge checks. This
			// runs only when the focus check passed.
			this.pgs = gs;
			this.pks = ks;
		}

		/// <summary>
		/// Runs once per frame. The game state 1 sections, the ones that fetch the player's
		/// Character, run only in that state; vibration, draw, camera, input, salt bits and the
		/// sub-object updates run in every state.
		/// </summary>
		public void Update()
		{
			// Every aggro is reset on each frame the dialog shows one of the NPC menu levels
			// listed in IsInteractingWithNPC.
			if (this.IsInteractingWithNPC())
				CharMgr.ResetAllAggro();
			this.UpdateVibration();
			this.draw.Update();
			if (GameStateManager.gameState == 1)
			{
				Character character = CharMgr.GetPlayerCharacter(this);
				if (this.namelessEndFrame > 0f)
				{
					this.UpdateNamelessEndGameCharacter(character);
				}
				if (character.loc.Y > END_GAME_START)
				{
					this.UpdateEndGameCharacter(character);
				}
				// Frame-based sequences fire one-shot events by checking that a threshold was
				// crossed this frame (old value above it, new value at or below). Each event
				// therefore happens exactly once, whatever the frame rate.
				if (this.respawnFrame > 0f)
				{
					float oldFrame = this.respawnFrame;
					this.respawnFrame -= Game1.frameTime;
					// At 2.9 into the respawn countdown, a grabbing character is removed and the
					// player is released into the rescued get-up animation.
					if (oldFrame > 2.9f && this.respawnFrame <= 2.9f && character.grabbedBy > -1)
					{
						if (CharMgr.character[character.grabbedBy].exists)
						{
							CharMgr.character[character.grabbedBy].exists = false;
						}
						character.grabbedBy = -1;
						character.anim.SetAnimation("rescuedgetup");
					}
				}
				if (this.zoneEnterFrame > 0f)
				{
					float oldFrame = this.zoneEnterFrame;
					// A first entry into a zone counts down at half speed and plays the zone sound
					// when the timer crosses 2.8.
					if (this.zoneEnterFirstTime)
					{
						this.zoneEnterFrame -= Game1.frameTime * 0.5f;
						if (oldFrame > 2.8f && this.zoneEnterFrame <= 2.8f)
						{
							Sound.PlaySnd("zone");
						}
					}
					else
					{
						this.zoneEnterFrame -= Game1.frameTime;
					}
				}
				if (this.fastTravelFrame > 0f)
				{
					float oldSt = this.fastTravelFrame;
					this.fastTravelFrame -= Game1.frameTime;
					// The teleport happens when the fast-travel timer crosses 2. If this is the
					// co-op player, the destination goes into the main player's respawnLoc. In
					// both cases it is snapped to ground height before Respawn.
					if (oldSt > 2f && this.fastTravelFrame <= 2f)
					{
						this.sanctuaryRespawnLoc = character.loc;
						GameStateManager.uberDeadFrame = 0f;
						character.update.CheckDropTorch(this);
						if (GameStateManager.coopPlayerIdx == this.ID)
						{
							Player p = PlayerMgr.GetMainPlayer();
							p.respawnLoc = this.fastTravelDest;
							p.respawnLoc.Y = CharCols.GetGround(p.respawnLoc);
						}
						else
						{
							this.respawnLoc = this.fastTravelDest;
							this.respawnLoc.Y = CharCols.GetGround(this.respawnLoc);
						}
						character.update.death.Respawn(this);
						ScrollManager.scroll = character.loc;
						MapMgr.SanctuaryRefresh();
						character.anim.SetAnimation("prayout");
						// With a co-op partner, the partner is respawned too, and its
						// fastTravelFrame is zeroed so it does not run its own teleport
						// afterwards.
						if (GameStateManager.coopPlayerIdx > -1)
						{

							Player coopP = ((GameStateManager.coopPlayerIdx == this.ID) ? PlayerMgr.player[GameStateManager.mainPlayerIdx] : PlayerMgr.player[GameStateManager.coopPlayerIdx]);
							Character coopCharacter = CharMgr.GetPlayerCharacter(coopP);
							coopCharacter.anim.SetAnimation("prayout");
							coopCharacter.update.death.Respawn(coopP);
							coopP.fastTravelFrame = 0f;
						}
						ScrollManager.scroll = character.loc;
					}
				}
				if (this.runeGetFrame > 0f)
				{
					float oldSt = this.runeGetFrame;
					// Counts down at 1.5x speed; the impact effects fire at 2.1. When the timer
					// runs out while the character is still in "pray", it switches to "prayout".
					this.runeGetFrame -= Game1.frameTime * 1.5f;
					float nextCheck = 2.1f;
					if (oldSt > nextCheck && this.runeGetFrame <= nextCheck)
					{
						Sound.PlaySnd("levelhit");
						this.camMgr.quake.quake = 0.25f;
						this.camMgr.ZoomBump(2f);
					}
					if (this.runeGetFrame <= 0f && character.anim.animName == "pray")
					{
						character.anim.SetAnimation("prayout");
					}
				}
				if (this.levelupFrame > 0f)
				{
					float oldSt = this.levelupFrame;
					this.levelupFrame -= Game1.frameTime * 1.5f;
					if (oldSt > 2.1f && this.levelupFrame <= 2.1f)
					{
						Sound.PlaySnd("levelhit");
						QuakeManager.SetQuake(0.25f, character.loc);
						ScrollManager.zoom += 2f;
					}
					// Levels are bought when the timer crosses 2. Each of levelupCount steps costs
					// the salt gap to the next level and is skipped when salt falls short. For
					// example, with count 2, salt 500 and costs 300 then 400, only one level is
					// gained and 200 salt remains. Each level gained adds a "black_pearl" item.
					if (oldSt > 2f && this.levelupFrame <= 2f)
					{
						for (int i = 0; i < this.levelupCount; i++)
						{
							int saltDiff = LevelMgr.GetLevelSaltDifference(this.stats.level, this.stats.level + 1);
							if (saltDiff <= this.salt)
							{
								this.salt -= saltDiff;
								this.stats.level++;
								AddInvItem("black_pearl");
							}
						}
					}
					// Particles are spawned once per 1/60 s step of the timer, and only while it
					// is above 2. They are three points on a shrinking spiral of radius
					// circleFrame*200: at a timer of 2.5, circleFrame is 0.5 and the radius is
					// 100.
					if ((int)(oldSt * 60f) != (int)(this.levelupFrame * 60f))
					{
						float circleFrame = this.levelupFrame - 2f;
						if (circleFrame > 0f)
						{
							for (int i = 0; i < 3; i++)
							{
								float rad = (float)i / 3f * 6.28318548f + circleFrame;
								rad *= 2f;
								float dist = circleFrame * 200f;
								Vector2 loc = character.loc + new Vector2(0f, -40f) + new Vector2((float)Math.Cos((double)rad), (float)Math.Sin((double)rad)) * dist;
								ParticleManager.AddAdditiveParticle(14, loc, default(Vector2), Rand.GetRandomFloat(0.5f, 1f), 0f, -1, -1);
								ParticleManager.AddBackAdditiveParticle(14, loc, default(Vector2), Rand.GetRandomFloat(0.5f, 1f), 0f, -1, -1);
							}
						}
					}
				}
				if (this.switchFrame > 0f)
				{
					this.switchFrame -= Game1.frameTime * 10f;
					if (this.switchFrame < 0f)
					{
						this.switchFrame = 0f;
					}
				}
				// consumableScroll eases back to 0 from either side at 20 units per second and
				// stops exactly at 0 without overshooting.
				if (this.consumableScroll > 0f)
				{
					this.consumableScroll -= Game1.frameTime * 20f;
					if (this.consumableScroll <= 0f)
					{
						this.consumableScroll = 0f;
					}
				}
				if (this.consumableScroll < 0f)
				{
					this.consumableScroll += Game1.frameTime * 20f;
					if (this.consumableScroll >= 0f)
					{
						this.consumableScroll = 0f;
					}
				}
			}
			this.camMgr.Update();
			GameUpdate.nextTicks = DateTime.UtcNow.Ticks;
			bool checkInput = true;
			// Live input is not read while a debug playthrough is replaying, so the key flags keep
			// whatever that playback sets.
			if (DebugMgr.playthroughActive && DebugMgr.playthrough != null && DebugMgr.playthrough.playing)
			{
				checkInput = false;
			}
			if (checkInput)
			{
				this.UpdateGamepad();
			}
			GameUpdate.nextTicks2 = DateTime.UtcNow.Ticks;
			// Salt bits are updated in every game state, not only in state 1.
			for (int i = 0; i < this.saltBit.Length; i++)
			{
				this.saltBit[i].Update();
			}
			if (this.drawSaltAddFrame > 0f)
			{
				this.drawSaltAddFrame -= Game1.frameTime;
			}
			if (this.drawGoldAddFrame > 0f)
			{
				this.drawGoldAddFrame -= Game1.frameTime;
			}
			if (GameStateManager.gameState == 1)
			{
				Character character = CharMgr.GetPlayerCharacter(this);
				// Item left/right step the belt around its 12 slots (consumables 0-5, incantations
				// 6-11) to the next filled one, as StartUseItem walks it; the inventory must be shut.
				if ((character.keys.keyDpadLeft || character.keys.keyDpadRight) && !this.playerInv.active)
				{
					int sel = character.equipment.selectedUseRow == 0 ? character.equipment.selConsumable : character.equipment.selIncantation + 6;
					// Up to 11 steps visit every other slot once. Adding 11 modulo 12 is one step
					// back, so moving left from slot 0 reaches slot 11. If no other slot holds an
					// item, the selection is left as it was.
					for (int i = 0; i < 11; i++)
					{
						sel = (sel + (character.keys.keyDpadRight ? 1 : 11)) % 12;
						if ((sel < 6 ? character.equipment.consumable[sel] : character.equipment.incantation[sel - 6]).catalogIdx > -1)
						{
							character.equipment.selectedUseRow = sel < 6 ? 0 : 1;
							if (sel < 6) character.equipment.selConsumable = sel; else character.equipment.selIncantation = sel - 6;
							break;
						}
					}
				}
				// Switching weapons hides both aux pickers at once by zeroing their timers. Their
				// alpha then fades out at 10 per second in the loop below.
				if (character.keys.keyToggleWeapon)
				{
					for (int i = 0; i < this.auxPickerFrame.Length; i++)
					{
						this.auxPickerFrame[i] = 0f;
					}
				}
				for (int i = 0; i < 2; i++)
				{
					if (this.auxPickerFrame[i] > 0f)
					{
						this.auxPickerAlpha[i] += Game1.frameTime * 10f;
						if (this.auxPickerAlpha[i] > 1f)
						{
							this.auxPickerAlpha[i] = 1f;
						}
						this.auxPickerFrame[i] -= Game1.frameTime * 2f;
					}
					else
					{
						this.auxPickerAlpha[i] -= Game1.frameTime * 10f;
						if (this.auxPickerAlpha[i] < 0f)
						{
							this.auxPickerAlpha[i] = 0f;
						}
					}
				}
				if (this.usablePickerFrame > 0f)
				{
					this.usablePickerAlpha += Game1.frameTime * 10f;
					if (this.usablePickerAlpha > 1f)
					{
						this.usablePickerAlpha = 1f;
					}
					this.usablePickerFrame -= Game1.frameTime * 2f;
				}
				else
				{
					this.usablePickerAlpha -= Game1.frameTime * 10f;
					if (this.usablePickerAlpha < 0f)
					{
						this.usablePickerAlpha = 0f;
					}
				}
				// Only pending payouts are ticked. SaltAdd.Update is called on the array element
				// itself, so its changes to the struct are kept.
				for (int i = 0; i < this.saltAdd.Length; i++)
				{
					if (this.saltAdd[i].frame > 0f)
					{
						this.saltAdd[i].Update(this);
					}
				}
				if (character.equipment.selectedUseRow == 0)
				{
					if (this.useRowFrame > 0f)
					{
						this.useRowFrame -= Game1.frameTime * 10f;
						if (this.useRowFrame < 0f)
						{
							this.useRowFrame = 0f;
						}
					}
				}
				else if (this.useRowFrame < 1f)
				{
					this.useRowFrame += Game1.frameTime * 10f;
					if (this.useRowFrame > 1f)
					{
						this.useRowFrame = 1f;
					}
				}
				// The shown salt catches up in 0.025 s steps, each covering a quarter of the
				// remaining gap and at least 1. For example, going from 0 to 1000 adds 250, then
				// 187, then 140, and so on. A decrease mirrors this with a step of at most -1,
				// since the int cast truncates toward zero.
				if (this.salt > this.drawSalt)
				{
					this.saltAddFrame += Game1.frameTime;
					if (this.saltAddFrame > 0.025f)
					{
						this.saltAddFrame -= 0.025f;
						int addSalt = (int)((float)(this.salt - this.drawSalt) * 0.25f);
						if (addSalt < 1)
						{
							addSalt = 1;
						}
						this.drawSalt += addSalt;
					}
				}
				else if (this.salt < this.drawSalt)
				{
					this.saltAddFrame += Game1.frameTime;
					if (this.saltAddFrame > 0.025f)
					{
						this.saltAddFrame -= 0.025f;
						int addSalt = (int)((float)(this.salt - this.drawSalt) * 0.25f);
						if (addSalt > -1)
						{
							addSalt = -1;
						}
						this.drawSalt += addSalt;
					}
				}
				if (this.gold > this.drawGold)
				{
					this.goldAddFrame += Game1.frameTime;
					if (this.goldAddFrame > 0.025f)
					{
						this.goldAddFrame -= 0.025f;
						int addGold = (int)((float)(this.gold - this.drawGold) * 0.25f);
						if (addGold < 1)
						{
							addGold = 1;
						}
						this.drawGold += addGold;
					}
				}
				else if (this.gold < this.drawGold)
				{
					this.goldAddFrame += Game1.frameTime;
					if (this.goldAddFrame > 0.025f)
					{
						this.goldAddFrame -= 0.025f;
						int addGold = (int)((float)(this.gold - this.drawGold) * 0.25f);
						if (addGold > -1)
						{
							addGold = -1;
						}
						this.drawGold += addGold;
					}
				}
				MapMgr.map.triggerMgr.Update(this);
				// Pickup notices only count down while no level-up, rune, respawn, vanquished or
				// words sequence is running. Each entry's slide-in value drops at 5 per second,
				// and the PlayerPickup constructor floors it at 0.
				if (this.pickup != null)
				{
					if (this.levelupFrame <= 0f && this.runeGetFrame <= 0f && this.respawnFrame <= 0f && GameStateManager.vanquishedFrame <= 0f && GameStateManager.wordsFrame <= 0f)
					{
						this.pickupFrame -= Game1.frameTime;
						for (int i = 0; i < 7; i++)
						{
							if (i < this.pickup.Count && this.pickup[i].inFrame > 0f)
							{
								this.pickup[i] = new PlayerPickup(this.pickup[i].invIdx, this.pickup[i].category, this.pickup[i].catalogIdx, this.pickup[i].count, this.pickup[i].inFrame - Game1.frameTime * 5f);
							}
						}
						// When the display time runs out, up to 7 entries are removed from the
						// front. Any remainder gets a fresh 3 s, and an empty list is set back to
						// null, which AddInvItem checks before adding.
						if (this.pickupFrame <= 0f)
						{
							for (int i = 0; i < 7; i++)
							{
								if (this.pickup.Count > 0)
								{
									this.pickup.RemoveAt(0);
								}
							}
							if (this.pickup.Count == 0)
							{
								this.pickup = null;
							}
							else
							{
								this.pickupFrame = 3f;
							}
						}
					}
				}
				if (!this.dialog.active)
				{
					// Once dying passes 1, the inventory is forced shut and hp is set to 0.
					if (character.dyingFrame > 1f)
					{
						if (this.playerInv.active)
						{
							this.playerInv.active = false;
						}
						character.hp = 0f;
					}
					// With the inventory open, cancel clears the request to toggle. With it
					// closed, Escape makes one.
					if (this.playerInv.active)
					{
						if (this.keyBCancel)
						{
							character.keys.keyInv = false;
						}
					}
					else if (this.keyEscape)
					{
						character.keys.keyInv = true;
					}
					if (character.keys.keyInv && character.dyingFrame <= 0f && this.respawnFrame <= 0f)
					{
						// The inventory cannot be opened or closed during the end-game fall or the
						// nameless ending. IsEndGameCharacter may also start the end-game music
						// here as a side effect.
						if(!IsEndGameCharacter(character) && namelessEndFrame <= 0f)
						{
							if (this.playerInv.active)
							{
								// Closing is refused while category 9 is selected with menu level
								// 36 current.
								if (this.playerInv.selCategory != 9 || this.menuMgr.curLev != 36)
								{
									this.playerInv.active = false;
									PlayerMgr.CloseCoopPlayers(this);
									Sound.PlayCancel();
								}
							}
							else
							{
								// Opening resets the inventory to its first category with the
								// picker hidden and every category alpha at 0. keyAccept is
								// cleared so the same press does not also act inside the menu.
								this.playerInv.active = true;
								character.update.CheckDropTorch(this);
								this.keyAccept = false;
								Sound.PlayAccept();
								this.playerInv.selCategory = 0;
								this.playerInv.invPicker.alpha = 0f;
								this.playerInv.invPicker.active = false;
								this.playerInv.pickMode = 0;
								for (int i = 0; i < this.playerInv.catAlpha.Length; i++)
								{
									this.playerInv.catAlpha[i] = 0f;
								}
							}
						}
					}
				}
			}
			this.debug.Update();
			this.prompts.Update();
			this.playerInv.Update();
			this.dialog.Update();
		}

		/// <summary>
		/// Rumble strength is the camera quake times 0.1, clamped to [0, 1]. A decaying
		/// hitVibration overrides it when larger, and config vibration 0 forces it to 0. Both
		/// motors get the same value.
		/// </summary>
		private void UpdateVibration()
		{
			float leftRight = this.camMgr.quake.quake * 0.1f;
			if (leftRight > 1f)
			{
				leftRight = 1f;
			}
			if (leftRight < 0f)
			{
				leftRight = 0f;
			}
			if (this.hitVibration > 0f)
			{
				this.hitVibration -= Game1.frameTime;
				float vibFrame = this.hitVibration;
				if (vibFrame > leftRight)
				{
					leftRight = vibFrame;
				}
			}
			if (ConfigMgr.vibration == 0)
			{
				leftRight = 0f;
			}
			GamePad.SetVibration((PlayerIndex)this.gamepadIdx, leftRight, leftRight);
		}

		/// <summary>
		/// Keeps the inventory closed and waits for the end-game music timer to reach 60. The
		/// character that grabbedBy points to is then released, both return to idle animations, and
		/// credits start.
		/// </summary>
		private void UpdateNamelessEndGameCharacter(Character c)
		{
			this.namelessEndFrame += Game1.frameTime;
			if (this.playerInv.active)
			{
				this.playerInv.active = false;
			}
			if (GameStateManager.endGameMusicFrame >= 60f)
			{
				Achievements.AwardAchievement(36, this);
				Credits.Init();
				this.namelessEndFrame = 0f;
				CharMgr.character[c.grabbedBy].grabbing = -1;
				CharMgr.character[c.grabbedBy].anim.SetAnimation("hidle");
				c.grabbedBy = -1;
				c.anim.SetAnimation("idle");
			}
		}

		/// <summary>
		/// Has a side effect: once the character passes Y 47500 with no end-game music running, the
		/// good ending is started. The method returns true only past 47900.
		/// </summary>
		public bool IsEndGameCharacter(Character c)
		{
			if (c.loc.Y > 47500f && GameStateManager.endGameMusicFrame <= 0f)
			{
				this.InitEndGame(true);
			}
			if ((double)c.loc.Y > 47900.0)
			{
				return true;
			}
			return false;
		}

		public void InitEndGame(bool good)
		{
			GameStateManager.endGameMusicFrame = 1f;
			EndGameMgr.SetText(this, good);
		}

		/// <summary>
		/// Caps fall speed as the character descends. The limit is 2000*(1 - (Y - 47900)/1800),
		/// with a floor of 100. At Y 48800 the cap is 1000, and from about Y 49610 it stays at 100.
		/// Horizontal movement is zeroed and Y is held at or below 52250.
		/// </summary>
		private void UpdateEndGameCharacter(Character c)
		{
			if (this.playerInv.active)
			{
				this.playerInv.active = false;
			}
			float adjustFactor = 2000f;
			float timeDiff = c.loc.Y - 47900f;
			adjustFactor *= 1f - timeDiff / 1800f;
			if (adjustFactor < 100f)
			{
				adjustFactor = 100f;
			}
			if (c.traj.Y > adjustFactor)
			{
				c.traj.Y = adjustFactor;
			}
			c.traj.X = 0f;
			if (c.loc.Y > 52250f)
			{
				c.loc.Y = 52250f;
			}
			// Below 52100, endGameFrame times the surf phase. The splash fires once on crossing
			// 1.35, the surf animation starts from 1.25, and surf particles follow every 0.1 s
			// after the splash.
			if (c.loc.Y > 52100f)
			{
				float oldFrame = this.endGameFrame;
				this.endGameFrame += Game1.frameTime;
				float threshold = 1.35f;
				if (oldFrame <= threshold && this.endGameFrame > threshold)
				{
					Sound.Play3DSound("splish", c.loc, 0);
					for (int i = 0; i < 20; i++)
					{
						ParticleManager.AddBackAdditiveParticle(169, c.loc + new Vector2(0f, 0f), Rand.GetRandomVec2(-100f, 100f, 200f, 800f), Rand.GetRandomFloat(0.5f, 0.6f), 3.14159274f, -1, c.ID);
						ParticleManager.AddAdditiveParticle(169, c.loc + new Vector2(0f, 0f), Rand.GetRandomVec2(-100f, 100f, 200f, 800f), Rand.GetRandomFloat(0.5f, 0.6f), 3.14159274f, -1, c.ID);
					}
				}
				if (this.endGameFrame > threshold - 0.1f)
				{
					c.anim.SetAnimation("endsurf");
				}
				if (this.endGameFrame > threshold && (int)(oldFrame * 10f) != (int)(this.endGameFrame * 10f))
				{
					ParticleManager.AddNormalParticle(168, c.loc + new Vector2(0f, 0f), default(Vector2), Rand.GetRandomFloat(1f, 2f), 3.14159274f, -1, c.ID);
					ParticleManager.AddBackNormalParticle(168, c.loc + new Vector2(0f, 0f), default(Vector2), Rand.GetRandomFloat(1f, 1.5f), 0f, -1, c.ID);
				}
				if (GameStateManager.endGameMusicFrame >= 60f)
				{
					Achievements.AwardAchievement(20, this);
					Credits.Init();
				}
			}
			else if (c.loc.Y > 49900f)
			{
				if (c.anim.animName != "endrescued")
				{
					c.update.CheckDropTorch(this);
				}
				c.face = 1;
				c.anim.SetAnimation("endrescued");
				this.endGameFrame = 0f;
			}
		}

		/// <summary>
		/// Merges with an existing notice for the same category and catalog entry: the counts are
		/// added, the new inventory index is taken and the slide-in progress is kept. pickup must
		/// be non-null here.
		/// </summary>
		public void AddPickup(int idx, int category, int catalogIdx, int count)
		{
			if (this.pickup.Count > 0)
			{
				for (int i = 0; i < this.pickup.Count; i++)
				{
					if (this.pickup[i].category == category && this.pickup[i].catalogIdx == catalogIdx)
					{
						count += this.pickup[i].count;
						this.pickup[i] = new PlayerPickup(idx, category, catalogIdx, count, this.pickup[i].inFrame);
						return;
					}
				}
			}
			this.pickup.Add(new PlayerPickup(idx, category, catalogIdx, count, 1f));
		}

		public void Draw()
		{
			this.draw.Draw();
		}

		/// <summary>
		/// Raises c.update.gSP up to c.stamina when it is lower and never lowers it.
		/// </summary>
		internal void BurnStamina(Character c)
		{
			if (c.stamina > c.update.gSP)
			{
				c.update.gSP = c.stamina;
			}
		}

		/// <summary>
		/// The inventory index returned by playerInv.Add goes into the pickup notice. A new notice
		/// list starts with the full 3 s display time.
		/// </summary>
		internal void AddInvItem(string item)
		{
			InvLoot invItem = new InvLoot();
			invItem.InitFromName(item);
			int idx = this.playerInv.Add(invItem, true, 1);
			if (this.pickup == null)
			{
				this.pickup = new List<PlayerPickup>();
				this.pickupFrame = 3f;
			}
			this.AddPickup(idx, invItem.category, invItem.catalogIdx, 1);
		}

		internal void FireUseItem(Character c)
		{
			this.playerInv.FireUseItem(c);
		}

		/// <summary>
		/// Salt for a kill. The base factor is 2 for salt characters, but the ring flag replaces
		/// the factor with 1.1. The weapon check and the main player's sanctuary bonus 7 then
		/// multiply it. Monsters with no salt give nothing, even under the scaled randomizer.
		/// </summary>
		internal void AddSalt(MonsterDef mDef, Character c)
		{
			float saltFactor = 1f;
			Character playerChar = CharMgr.GetPlayerCharacter(this);
			if (PlayerMgr.IsSaltCharacter(c))
			{
				saltFactor = 2f;
			}
			if (playerChar != null)
			{
				if (playerChar.stats.GetRingFlag(8))
				{
					saltFactor = 1.1f;
				}
				if (playerChar.equipment.loadout[playerChar.equipment.loadoutIdx, 0].catalogIdx > -1 && playerChar.equipment.loadout[playerChar.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length && LootCatalog.category[0].loot[playerChar.equipment.loadout[playerChar.equipment.loadoutIdx, 0].catalogIdx].flags == 12)
				{
					saltFactor *= 1.25f;
				}
			}
			if (PlayerMgr.GetMainPlayer().sanctuaryBonus[7])
			{
				saltFactor *= 1.1f;
			}
			float checkAddSalt = mDef.salt;
			if (checkAddSalt <= 0f)
			{
				return;
			}
			if (PlayerMgr.GetMainPlayer() != null && PlayerMgr.GetMainPlayer().IsScaledRandomizer())
				checkAddSalt = RandomizerMgr.GetTierAdjustSalt(c);
			// After the first playthrough, a flat 400 + 100 per playthrough is added (bosses get
			// another 50000 + 10000 per playthrough), and the factor grows 20% per playthrough.
			// For example, base 100 with count 1 and factor 1 gives 600 * 1.2 = 720.
			if (GameStateManager.playthroughCount > 0)
			{
				checkAddSalt += 400f + 100f * GameStateManager.playthroughCount;
				if (c.boss)
				{
					checkAddSalt += 50000f + 10000f * GameStateManager.playthroughCount;
				}
				saltFactor += saltFactor * 0.2f * GameStateManager.playthroughCount;
			}
			this.AddSalt((int)(checkAddSalt * saltFactor), 1f);
		}

		/// <summary>
		/// Queues salt to arrive after the delay, using the first idle slot of 8. When all slots
		/// are busy, the amount is added to slot 0 and paid out when that slot fires.
		/// </summary>
		internal void AddSalt(int salt, float delay)
		{
			for (int i = 0; i < this.saltAdd.Length; i++)
			{
				if (this.saltAdd[i].frame <= 0f)
				{
					this.saltAdd[i] = new SaltAdd(delay, salt);
					return;
				}
			}
			this.saltAdd[0].count += salt;
		}

		/// <summary>
		/// Flags are recorded once, and repeats are ignored. Three specific flags also grant
		/// achievements on first set, and map reactions run only for a player other than the co-op
		/// one.
		/// </summary>
		internal void SetFlag(string p)
		{
			if (!this.flags.Contains(p))
			{
				switch (p)
				{
					case "masterless_6_talk_2":
						Achievements.AwardAchievement(23, this);
						break;
					case "4_desp_talk_3":
						Achievements.AwardAchievement(22, this);
						break;
					case "3_choppy_talk_4":
						Achievements.AwardAchievement(24, this);
						break;
				}
				this.flags.Add(p);
				if (ID != GameStateManager.coopPlayerIdx)
					MapMgr.ProcessFlagSet(this);
			}
		}

		/// <summary>
		/// Returns the player to a fresh state. It allocates the creed table (10 creeds, 4 unlocks
		/// each), 40 sanctuaries, 32 NPC standings and the flag list, whose sizes set the save
		/// layout. The flag list starts with one placeholder entry. saltBit, pickup and the key
		/// flags are not reset here.
		/// </summary>
		internal void Reset()
		{
			this.kills = 0;
			this.deaths = 0;
			this.hardcore = false;
			this.sanctuaryRestCount = 0;
			this.corruption = 0;
			this.challengeType = 0;
			this.statue.exists = false;
			this.saltStatueVec = default(Vector2);
			this.saltOwnerVec = default(Vector2);
			this.saltTiedUp = 0;
			this.lastSanctuaryIdx = -1;
			this.elapsedTimeTicks = 0L;
			this.sessionStartTicks = DateTime.UtcNow.Ticks;
			this.playthroughNumber = 0;
			this.salt = 0;
			this.gold = 0;
			this.levelupFrame = 0f;
			this.levelupCount = 0;
			this.fastTravelFrame = 0f;
			this.dialog = new PlayerDialog(this);
			this.playerBeasts.Reset();
			this.auxPickerAlpha = new float[2];
			this.auxPickerFrame = new float[2];
			this.needsSaltStatue = false;
			this.createSaltStatueFrame = -1f;
			this.saltAdd = new SaltAdd[8];
			this.runes = new bool[8];
			this.creedStanding = new int[10];
			this.creedLevel = new int[10];
			this.creedUnlocks = new int[10, 4];
			this.sanctuaryCreed = new int[40];
			this.sanctuaryVisitCount = new int[40];
			this.sanctuaryPilgrim = new int[40, 4];
			for (int i = 0; i < this.sanctuaryCreed.Length; i++)
			{
				this.sanctuaryCreed[i] = 0;
				for (int j = 0; j < 4; j++)
				{
					this.sanctuaryPilgrim[i, j] = 0;
				}
				this.sanctuaryVisitCount[i] = 0;
			}
			this.npcStanding = new int[32];
			this.flags = new List<string>();
			this.flags.Add("___empty___");
			this.endGameFrame = 0f;
			this.respawnFrame = 0f;
		}

		/// <summary>
		/// Copies values into the arrays this player already has, so both players must have gone
		/// through Reset. playerRandSegs and monsterTiers are assigned by reference, so both
		/// players share the same array and dictionary afterwards.
		/// </summary>
		internal void CopyFrom(Player player, bool copyID)
		{
			if (copyID)
			{
				this.ID = player.ID;
			}
			this.name = player.name;
			this.nameStr = new StringBuilder(this.name);
			this.hardcore = player.hardcore;
			this.kills = player.kills;
			this.deaths = player.deaths;
			this.sanctuaryRestCount = player.sanctuaryRestCount;
			this.corruption = player.corruption;
			this.challengeType = player.challengeType;
			this.isEnhanced = player.isEnhanced;
			this.respawnLoc = player.respawnLoc;
			this.sanctuaryRespawnLoc = player.sanctuaryRespawnLoc;
			elapsedTimeTicks = player.elapsedTimeTicks;
			sessionStartTicks = player.sessionStartTicks;
			this.playthroughNumber = player.playthroughNumber;
			this.lastSanctuaryIdx = player.lastSanctuaryIdx;
			this.currentCreedIdx = player.currentCreedIdx;
			this.stats.CopyFrom(player.stats);
			for (int i = 0; i < this.creedStanding.Length; i++)
			{
				this.creedStanding[i] = player.creedStanding[i];
			}
			for (int i = 0; i < this.creedLevel.Length; i++)
			{
				this.creedLevel[i] = player.creedLevel[i];
			}
			for (int i = 0; i < 10; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					this.creedUnlocks[i, j] = player.creedUnlocks[i, j];
				}
			}
			for (int i = 0; i < this.npcStanding.Length; i++)
			{
				this.npcStanding[i] = player.npcStanding[i];
			}
			this.expungedCount = player.expungedCount;
			for (int i = 0; i < this.sanctuaryCreed.Length; i++)
			{
				this.sanctuaryCreed[i] = player.sanctuaryCreed[i];
				this.sanctuaryVisitCount[i] = player.sanctuaryVisitCount[i];
				for (int j = 0; j < 4; j++)
				{
					this.sanctuaryPilgrim[i, j] = player.sanctuaryPilgrim[i, j];
				}
			}
			this.salt = player.salt;
			this.gold = player.gold;
			this.skinIdx = player.skinIdx;
			this.skinClass = player.skinClass;
			this.hair = player.hair;
			this.hairColor = player.hairColor;
			this.beard = player.beard;
			this.beardColor = player.beardColor;
			this.eyeColor = player.eyeColor;
			this.playerInv.CopyFrom(player.playerInv);
			this.playerBeasts.CopyFrom(player.playerBeasts);
			this.flags.Clear();
			for (int i = 0; i < player.flags.Count; i++)
			{
				this.flags.Add(player.flags[i]);
			}
			this.saltTiedUp = player.saltTiedUp;
			this.saltOwnerVec = player.saltOwnerVec;
			this.saltStatueVec = player.saltStatueVec;
			this.saltStatueAnim = player.saltStatueAnim;
			this.saltStatueKey = player.saltStatueKey;
			this.saltStatueFace = player.saltStatueFace;
			this.statue.salt = player.statue.salt;
			this.needsSaltStatue = player.needsSaltStatue;
			this.statue.exists = player.statue.exists;
			// The static statue flag follows the copied player, so the copy affects SaltStatueMgr
			// globally.
			SaltStatueMgr.needsSaltStatue = this.needsSaltStatue;
			challenge.CopyFrom(player.challenge);
			this.seed = player.seed;
			this.randVersion = player.randVersion;
			this.playerRandSegs = player.playerRandSegs;
			this.monsterTiers = player.monsterTiers;
		}

		/// <summary>
		/// Saving is queued as a storage job of type 0 under this player's ID and data index, and
		/// the job timeout is reset to its maximum first.
		/// </summary>
		internal void WriteCharSave(Character c)
		{
			StorageJobMgr.timeOut = StorageJobMgr.TIME_OUT_MAX;
			StorageJobMgr.AddJob(0, this.ID, this.dataIdx, this, c.equipment);
		}

		internal void ResetSanctuaryBonuses()
		{
			for (int i = 0; i < this.sanctuaryBonus.Length; i++)
			{
				this.sanctuaryBonus[i] = false;
			}
		}

		/// <summary>
		/// Maps the area of the entered zone to a sanctuary index: areas 0 to 16 map to themselves,
		/// 17 to 0, 18 to 17, 19 to 22, 20 to 26 and 22 to 31, and others to none. All bonuses are
		/// cleared first. They are set only when that sanctuary's creed is above 0 and the player
		/// has a level in it.
		/// </summary>
		internal void SetSanctuaryBonuses(int zoneEnter)
		{
			int index = -1;
			int area = AreaCatalog.GetAreaIndexFromSpriteFlags(zoneEnter);
			switch (area)
			{
				case 0:
					index = 0;
					break;
				case 1:
					index = 1;
					break;
				case 2:
					index = 2;
					break;
				case 3:
					index = 3;
					break;
				case 4:
					index = 4;
					break;
				case 5:
					index = 5;
					break;
				case 6:
					index = 6;
					break;
				case 7:
					index = 7;
					break;
				case 8:
					index = 8;
					break;
				case 9:
					index = 9;
					break;
				case 10:
					index = 10;
					break;
				case 11:
					index = 11;
					break;
				case 12:
					index = 12;
					break;
				case 13:
					index = 13;
					break;
				case 14:
					index = 14;
					break;
				case 15:
					index = 15;
					break;
				case 16:
					index = 16;
					break;
				case 17:
					index = 0;
					break;
				case 18:
					index = 17;
					break;
				case 19:
					index = 22;
					break;
				case 20:
					index = 26;
					break;
				case 22:
					index = 31;
					break;
				default:
					break;
			}
			for (int i = 0; i < this.sanctuaryBonus.Length; i++)
			{
				this.sanctuaryBonus[i] = false;
			}
			if (index > -1)
			{
				Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[index];
				if (sanc.creed > 0 && this.creedLevel[sanc.creed] > 0)
				{
					// Each positive merchant value turns on the bonus at that index, so values
					// must stay below the 9 entries of sanctuaryBonus.
					for (int i = 0; i < sanc.merchant.Length; i++)
					{
						if (sanc.merchant[i] > 0)
						{
							this.sanctuaryBonus[sanc.merchant[i]] = true;
						}
					}
				}
			}
		}

		internal bool IsDarkMenuActive()
		{
			// The screen counts as dark while the inventory is open, or while a dialog is open
			// unless its menu is active at level 12.
			return (this.dialog.active && (!this.dialog.menuMgr.active || this.dialog.menuMgr.curLev != 12)) || this.playerInv.active;
		}

		/// <summary>
		/// Clears the creed and pilgrims of all 40 sanctuaries; visit counts are kept.
		/// </summary>
		internal void ResetSanctuaries()
		{
			for (int i = 0; i < 40; i++)
			{
				this.sanctuaryCreed[i] = 0;
				for (int j = 0; j < 4; j++)
				{
					this.sanctuaryPilgrim[i, j] = 0;
				}
			}
		}

		/// <summary>
		/// True only while a dialog with a valid NPC that has a monster index is open, the monster
		/// is not "shipcaptain", and the dialog menu is at level 5, 14, 15, 18, 24 or 25.
		/// </summary>
		public bool IsInteractingWithNPC()
		{
			return this.dialog.active && this.dialog.npcIdx > -1
				&& CharMgr.character[this.dialog.npcIdx].monsterIdx > -1 &&
				MonsterCatalog.catalog[CharMgr.character[this.dialog.npcIdx].monsterIdx].name != "shipcaptain" &&
				(this.dialog.menuMgr.curLev == 14 ||
				this.dialog.menuMgr.curLev == 5 ||
				this.dialog.menuMgr.curLev == 25 ||
				this.dialog.menuMgr.curLev == 15 ||
				this.dialog.menuMgr.curLev == 18 ||
				this.dialog.menuMgr.curLev == 24);
		}

		/// <summary>
		/// A drifting particle; frame runs from 1 down to 0, and Draw derives fade and scale from
		/// it.
		/// </summary>
		public struct SaltBit
		{
			public Vector2 loc;

			public Vector2 traj;

			public float frame;

			public float scale;

			public int idx;

			public float brite;

			/// <summary>
			/// The starting velocity points from the position toward the screen centre, scaled by
			/// 0.6375 to 0.85 and then jittered by up to 50 per axis. On a coin toss, the sprite
			/// index is taken from the range 41 to 50 as passed to GetRandomInt, and the scale is
			/// enlarged by 1.5 to 2.
			/// </summary>
			public void Init(Vector2 loc)
			{
				this.frame = 1f;
				this.loc = loc;
				this.traj = loc - ScrollManager.screenSize / 2f;
				this.traj *= -Rand.GetRandomFloat(0.75f, 1f) * 0.85f;
				this.scale = Rand.GetRandomFloat(0f, 1f) * 0.1f;
				loc += this.traj * Rand.GetRandomFloat(0f, 0.5f);
				this.traj += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f;
				this.idx = 0;
				this.brite = Rand.GetRandomFloat(0f, 1f);
				if (Rand.CoinToss(0.5f))
				{
					this.idx = Rand.GetRandomInt(41, 50);
					this.scale *= Rand.GetRandomFloat(1.5f, 2f);
				}
			}

			/// <summary>
			/// Moves at a quarter of frame time, so a bit lives about 4 s. Velocity is multiplied
			/// by 0.8 each time frame crosses a tenth boundary.
			/// </summary>
			public void Update()
			{
				float oldFrame = this.frame;
				float frameMod = Game1.frameTime * 0.25f;
				this.loc += this.traj * frameMod;
				this.frame -= frameMod;
				if ((int)(oldFrame * 10f) != (int)(this.frame * 10f))
				{
					this.traj *= 0.8f;
				}
			}

			/// <summary>
			/// Fades in over the first 0.1 of life and shrinks from 1.5x to normal size by frame
			/// 0.7. For example, at frame 0.95 the fade factor is 0.475 and the size is about
			/// 1.417x. The drawn alpha is frame*sinFrame*0.5.
			/// </summary>
			public void Draw()
			{
				float sinFrame = this.frame;
				if (this.frame > 0.9f)
				{
					sinFrame *= (1f - this.frame) / 0.1f;
				}
				float finalScale = 1f;
				if (this.frame > 0.7f)
				{
					finalScale += (this.frame - 0.7f) / 0.3f * 0.5f;
				}
				Textures.tex[ParticleManager.spritesTexIdx].Draw(this.loc, this.idx, new Vector2(1f, 1f) * this.scale * finalScale, 0f, this.brite, this.brite, this.brite, this.frame * sinFrame * 0.5f);
			}
		}

		/// <summary>
		/// Y thresholds used by the end-game descent: Update starts UpdateEndGameCharacter past
		/// 47900, the rescued pose begins past 49900, and 52250 is the lowest position allowed.
		/// </summary>
		public const float END_GAME_START = 47900f;

		public const float END_GAME_START_2000 = 49900f;

		public const float END_GAME_END_2000 = 52000f;

		public const float END_GAME_END_1750 = 52250f;

		public const float END_GAME_END = 54000f;

		public Vector2 saltBitDrawLoc;

		public float saltBitDrawAlpha;

		public float saltBitDrawFrame;

		public SaltBit[] saltBit;

		/// <summary>
		/// Null while no notice is shown; AddInvItem creates it and Update sets it back to null
		/// when emptied.
		/// </summary>
		public List<PlayerPickup> pickup;

		public float pickupFrame;

		public const float PICKUP_MAX_FRAME = 3f;

		public float[] auxPickerFrame;

		public float usablePickerFrame;

		public float[] auxPickerAlpha;

		public float usablePickerAlpha;

		public float useRowFrame;

		public float consumableScroll;

		/// <summary>
		/// One pickup notice. inFrame is the slide-in progress and the constructor floors it at 0.
		/// </summary>
		public struct PlayerPickup
		{
			public PlayerPickup(int invIdx, int category, int catalogIdx, int count, float inFrame)
			{
				this.invIdx = invIdx;
				this.category = category;
				this.catalogIdx = catalogIdx;
				this.count = count;
				this.inFrame = ((inFrame > 0f) ? inFrame : 0f);
			}

			public int invIdx;

			public int category;

			public int catalogIdx;

			public int count;

			public float inFrame;
		}

		public const int PICKUPS_PER_SHOW = 7;

		public int[] creedStanding;

		public int[] creedLevel;

		public int[] npcStanding;

		public int[,] creedUnlocks;

		public int[] sanctuaryCreed;

		public int[,] sanctuaryPilgrim;

		public int[] sanctuaryVisitCount;

		public Vector2 respawnLoc;

		public Vector2 sanctuaryRespawnLoc;

		/// <summary>
		/// Presses requested by other code; UpdateGamepad turns each into a one-frame flag.
		/// </summary>
		public bool keyQueueAccept;

		public bool keyQueueCancel;

		public bool keyQueueRight;

		public bool keyQueueLeft;

		public bool keyQueueXOption;

		public bool keyQueueYOption;

		public bool keyQueueL3;

		public bool keyQueueR3;

		public bool keyQueueXOptionPrev;

		public bool keyQueueYOptionPrev;

		/// <summary>
		/// One-frame input flags, cleared at the start of each UpdateGamepad call and raised only
		/// on the frame an input happens.
		/// </summary>
		public bool keyLeft;

		public bool keyRight;

		public bool keyUp;

		public bool keyDown;

		public bool keyAccept;

		public bool keyBCancel;

		public bool keyEscape;

		public bool keyXInfo;

		public bool keyYToggle;

		public bool keyR3Toggle;

		public bool keyL3Toggle;

		public bool keyCatRight;

		public bool keyCatLeft;

		public bool keyStatsRight;

		public bool keyStatsLeft;

		public Vector2 keyHoldLAnalog;

		public Vector2 keyLAnalog;

		public Vector2 keyRAnalog;

		public float keyScroll;

		/// <summary>
		/// Seconds each input has been held, used by the repeat logic in UpdateGamepad.
		/// </summary>
		public float keyXHoldFrame;

		public float keyYHoldFrame;

		public float keyUpHoldFrame;

		public float keyDownHoldFrame;

		public int gamepadIdx;

		private GamePadState pgs;

		private KeyboardState pks;

		/// <summary>
		/// Story and progress flags as plain strings; SetFlag keeps them unique, and challenge
		/// state is also stored here on save.
		/// </summary>
		public List<string> flags;

		public bool active;

		public Vector2 lastSaltLoc;

		public int drawSaltAdd;

		public float drawSaltAddFrame;

		public int drawGoldAdd;

		public float drawGoldAddFrame;

		public float drawGoldOffset;

		public float zoneEnterFrame;

		public int zoneEnter;

		public bool zoneEnterFirstTime;

		private Player.SaltAdd[] saltAdd;

		/// <summary>
		/// A delayed salt payout; frame is the remaining delay and count is the amount.
		/// </summary>
		public struct SaltAdd
		{
			public SaltAdd(float delay, int count)
			{
				this.frame = delay;
				this.count = count;
			}

			/// <summary>
			/// Called only while frame is above 0, so a payout happens once. The "+N" popup adds up
			/// amounts that land within 3 s of each other and starts over once it has expired.
			/// </summary>
			public void Update(Player p)
			{
				this.frame -= Game1.frameTime;
				if (this.frame <= 0f)
				{
					Sound.PlaySnd("salt");
					p.salt += this.count;
					if (p.drawSaltAddFrame <= 0f)
					{
						p.drawSaltAdd = this.count;
					}
					else
					{
						p.drawSaltAdd += this.count;
					}
					p.drawSaltAddFrame = 3f;
				}
			}

			public float frame;

			public int count;
		}
	}
}
