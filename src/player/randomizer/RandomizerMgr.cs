/*
 * Shuffles chest contents, regular monsters and bosses across the map from a seed, then reapplies
 * and balances that shuffle when a run loads. InitNewRandomizer fixes the seed and calls
 * RandomizePlayerData, which reads layer 19's segments in two passes. The first pass catalogues
 * items, boss arenas, drops and swappable monsters, and the second writes the result into the
 * static playerMapSegs and monsterTiers. The player receives those two fields, and SetRandomData
 * later copies them back onto the live segments, builds jets and ledges around a relocated tree,
 * and fills duoBosses and trioBosses. The GetTierAdjust methods then read monsterTiers and those
 * lists to scale a monster's health, damage and salt to the tier of the spot it now fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.gamestate;
using LootEdit;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.sanctuary;
using ProjectTower.texturesheet;

namespace ProjectTower.player.randomizer;

public class RandomizerMgr
{
	/// <summary>
	/// One shuffle entry: the names drawn together, and how many more times the entry can be drawn.
	/// Armor found in one chest forms a single multi-name entry, so the pieces stay together.
	/// </summary>
	public struct ItemGroup
	{
		public string[] itemNames;

		public int frequency;

		public ItemGroup(string itemName, int frequency)
		{
			itemNames = new string[1] { itemName };
			this.frequency = frequency;
		}

		public ItemGroup(string[] itemNames, int frequency)
		{
			this.itemNames = itemNames;
			this.frequency = frequency;
		}

		/// <summary>
		/// Rebuilds the array with one more name; since this is a struct, the change only sticks on
		/// the variable it is called on.
		/// </summary>
		public void AddItem(string itemName)
		{
			List<string> list = new List<string>();
			list.AddRange(itemNames);
			list.Add(itemName);
			itemNames = list.ToArray();
		}
	}

	public struct MonsterGroup
	{
		private string name;

		private int frequency;

		public MonsterGroup(string name, int frequency)
		{
			this.name = name;
			this.frequency = frequency;
		}
	}

	/// <summary>
	/// Boss arena keyed by its original boss texture. segIdx is the seg holding that boss,
	/// maxBosses caps how many bosses the extra-boss step may place there, and bossList[0] is the
	/// boss that will fight in it.
	/// </summary>
	public struct Arena
	{
		public int maxBosses;

		public int segIdx;

		public string[] bossList;

		public Arena(int segIdx, int maxBosses, string texture)
		{
			this.segIdx = segIdx;
			this.maxBosses = maxBosses;
			bossList = new string[1] { texture };
		}

		public void UpdateBosses(string[] textures)
		{
			bossList = textures;
		}
	}

	/// <summary>
	/// Per-seg result stored on the player. An empty texture or strFlag tells SetRandomData to
	/// leave that part of the live seg alone, and a boss loc with a zero coordinate is ignored.
	/// </summary>
	public class SegModel
	{
		public string strFlag;

		public Vector2 loc;

		public string texture;
	}

	private const int RAND_VERSION = 2;

	/// <summary>
	/// Five prefixes times four suffixes. An item in this list is rerolled with 30% odds into
	/// another prefix with the same suffix.
	/// </summary>
	private static string[] materials = new string[20]
	{
		"white_spark", "white_flame", "white_blaze", "white_nova", "red_spark", "red_flame", "red_blaze", "red_nova", "blue_spark", "blue_flame",
		"blue_blaze", "blue_nova", "drowning_spark", "drowning_flame", "drowning_blaze", "drowning_nova", "beast_spark", "beast_flame", "beast_blaze", "beast_nova"
	};

	/// <summary>
	/// Filled by RandomizePlayerData with one entry per seg of layer 19, then handed to the player
	/// by reference.
	/// </summary>
	private static SegModel[] playerMapSegs;

	/// <summary>
	/// Maps a replacement texture to the tier of the first monster it replaced; the player shares
	/// it, and GetCurrentMonsterTier reads it.
	/// </summary>
	private static Dictionary<string, int> monsterTiers = new Dictionary<string, int>();

	/// <summary>
	/// Catalog indices; IsBoss and IsBossFloating switch on the raw numbers.
	/// </summary>
	private const int CYCLOPS_SUNKEN = 4;

	private const int SODDEN = 6;

	private const int QUEEN = 19;

	private const int UNSPEAKABLE_DEEP = 32;

	private const int DRAGON = 33;

	private const int ALCHEMIST = 44;

	private const int TREE_MEN = 45;

	private const int DISEMBOWELED_HUSK = 53;

	private const int BROKEN_CRAN = 66;

	private const int STENCH_MOST_FOUL = 71;

	private const int LAKE_WITCH = 78;

	private const int HIPPOGRIFF_LAMB = 87;

	private const int BLOODLESS_PRINCE = 95;

	private const int FALSE_JESTER = 98;

	private const int MUMMY_ZIGGURAT = 102;

	private const int INQUISITOR = 124;

	private const int UNSKINNED = 143;

	private const int ARCHITECT = 144;

	private const int THE_COVETED_AXE = 157;

	private const int THE_COVETING_GHOST = 158;

	private const int THE_COVETED_KNIGHT = 159;

	private const int SQUID_DRAGON = 172;

	private const int NAMELESS_GOD = 174;

	private const int CARSEJAW = 180;

	private const int MURDELLIA_BUTTERFLY = 189;

	private const int DEAD_KNIGHT = 191;

	private const int DEAD_KING = 192;

	private const int DEAD_JUDGE = 193;

	/// <summary>
	/// Bosses that SetRandomData found sharing an arena with one or two others; their health and
	/// salt are cut by 25% or 50%.
	/// </summary>
	private static List<string> duoBosses = new List<string>();

	private static List<string> trioBosses = new List<string>();

	private const float replacementRatio = 0.1f;

	/// <summary>
	/// Challenge values below zero switch item or monster shuffling off. A seed of -1 asks for a
	/// fresh one from the tick count. Because the tick count can be negative, any still-negative
	/// seed is replaced by Random.Next(-1, int.MaxValue) + 1, which ranges from 0 to int.MaxValue.
	/// </summary>
	public static void InitNewRandomizer(Player p)
	{
		int itemChallenge = p.challenge.category[5].activeChallenge;
		int monsterChallenge = p.challenge.category[6].activeChallenge;
		if (p.seed == -1)
		{
			p.seed = Environment.TickCount;
		}
		if (p.seed < 0)
		{
			p.seed = new Random().Next(-1, int.MaxValue) + 1;
		}
		p.randVersion = 2;
		// The results land in static fields, so the player takes them only after the call returns.
		RandomizePlayerData(p.seed, itemChallenge, monsterChallenge);
		p.playerRandSegs = playerMapSegs;
		p.monsterTiers = monsterTiers;
	}

	public static void RandomizePlayerData(int seed, int itemChallenge, int monsterChallenge)
	{
		// Two generators on the same seed keep item and monster draws apart. Changing how many
		// items are drawn does not shift which bosses or monsters are picked.
		Random itemRand = new Random(seed);
		Random monsterRand = new Random(seed);
		Dictionary<string, string> armorPool = new Dictionary<string, string>();
		Dictionary<string, string> weaponPool = new Dictionary<string, string>();
		Dictionary<string, string> shieldPool = new Dictionary<string, string>();
		Dictionary<string, ItemGroup> itemGroups = new Dictionary<string, ItemGroup>();
		List<int> chestItemCounts = new List<int>();
		// Reroll pools hold every weapon, shield and armor name from loot categories 0, 1 and 2,
		// minus the exclusions. Dictionary.Add needs the names to be unique within a category. A
		// name picked by a reroll is removed, so a reroll cannot pick it twice.
		if (itemChallenge > -1)
		{
			for (int i = 0; i < LootCatalog.category.Length; i++)
			{
				for (int j = 0; j < LootCatalog.category[i].loot.Length; j++)
				{
					LootDef lootDef = LootCatalog.category[i].loot[j];
					switch (i)
					{
					case 2:
						if (!lootDef.name.Contains("wolf_") && !lootDef.name.Contains("smallclothes"))
						{
							armorPool.Add(lootDef.name, lootDef.name);
						}
						break;
					case 0:
						if (!lootDef.name.Contains("torch"))
						{
							weaponPool.Add(lootDef.name, lootDef.name);
						}
						break;
					case 1:
						if (!lootDef.name.Contains("shield_1h"))
						{
							shieldPool.Add(lootDef.name, lootDef.name);
						}
						break;
					}
				}
			}
		}
		Dictionary<string, string> monsterSwaps = new Dictionary<string, string>();
		Dictionary<string, string> bossPool = new Dictionary<string, string>();
		Dictionary<string, string> bossDrops = new Dictionary<string, string>();
		// Seg indices of the two ruin ghosts and of the deadjudge, deadking and monsterwitch segs.
		// Those three get no arena of their own and serve as slots for extra bosses, and at most
		// three such segs fit.
		int[] ruinGhostSegs = new int[2] { -1, -1 };
		int[] extraBossSegs = new int[3] { -1, -1, -1 };
		int extraBossCount = 0;
		Dictionary<string, Arena> arenas = new Dictionary<string, Arena>();
		// Layer 19's segments are the source read here and, later, the target that SetRandomData
		// writes.
		MapEdit.map.Seg[] seg = MapMgr.map.layer[19].seg;
		playerMapSegs = new SegModel[seg.Length];
		monsterTiers.Clear();
		for (int k = 0; k < seg.Length; k++)
		{
			playerMapSegs[k] = new SegModel
			{
				texture = string.Empty,
				strFlag = string.Empty,
				loc = new Vector2(0f, 0f)
			};
			// Each chest or drop line becomes an item group, except flag, key and rune lines,
			// which stay fixed. Example: 'chest potion\r\nchest iron_helm\r\nchest iron_boots'
			// bumps or adds 'potion' and adds one armor group keyed 'iron_helm\r\niron_boots',
			// giving this chest an item count of 2.
			if (itemChallenge > -1 && IsChestOrDrop(seg[k].strFlag))
			{
				int itemCount = 0;
				// Lines are split on CRLF with empty entries kept. Each remaining line loses its
				// chest or drop prefix, so the same item matches across chests.
				string[] lines = seg[k].strFlag.Split(new string[1] { "\r\n" }, StringSplitOptions.None);
				ItemGroup armorGroup = new ItemGroup("", 0);
				for (int l = 0; l < lines.Length; l++)
				{
					string itemName = lines[l];
					if (itemName.Contains("flag") || itemName.Contains("key_") || itemName.Contains("rune_"))
					{
						continue;
					}
					itemName = itemName.Replace("chest ", "").Replace("drop ", "");
					if (IsArmorPiece(itemName))
					{
						if (armorGroup.itemNames[0] == "")
						{
							armorGroup = new ItemGroup(itemName, 1);
						}
						else
						{
							armorGroup.AddItem(itemName);
						}
					}
					else
					{
						int increment = 1;
						if (itemGroups.TryGetValue(itemName, out var group))
						{
							itemGroups[itemName] = new ItemGroup(group.itemNames, group.frequency + increment);
							itemCount++;
						}
						else
						{
							itemGroups.Add(itemName, new ItemGroup(itemName, 1));
							itemCount++;
						}
					}
				}
				if (armorGroup.itemNames[0] != "")
				{
					string armorKey = armorGroup.itemNames[0];
					for (int m = 1; m < armorGroup.itemNames.Length; m++)
					{
						armorKey = armorKey + "\r\n" + armorGroup.itemNames[m];
					}
					itemGroups.Add(armorKey, armorGroup);
					itemCount++;
				}
				// Only chests that held shuffleable items contribute a size for the refill draw
				// later.
				if (itemCount > 0)
				{
					chestItemCounts.Add(itemCount);
				}
			}
			if (monsterChallenge <= -1)
			{
				continue;
			}
			string texture = seg[k].texture;
			int monIdx = MonsterCatalog.GetIdxFromString(texture);
			// A boss seg joins bossPool, ruin ghosts excepted. Unless it is one of the four
			// special textures, it also gets an Arena sized by GetArenaSize.
			if (IsBoss(monIdx))
			{
				if (texture != "ruinghost")
				{
					bossPool.Add(texture, texture);
				}
				string[] flagLines = seg[k].strFlag.Split(new string[1] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				if (texture != "ruinghost" && texture != "deadjudge" && texture != "deadking" && texture != "monsterwitch")
				{
					arenas.Add(texture, new Arena(k, GetArenaSize(texture), texture));
				}
				else
				{
					switch (texture)
					{
					case "ruinghost":
					{
						int ghostSlot = 0;
						// The first ruin ghost takes slot 0, and any later one takes slot 1.
						if (ruinGhostSegs[0] != -1)
						{
							ghostSlot = 1;
						}
						ruinGhostSegs[ghostSlot] = k;
						break;
					}
					case "deadjudge":
					case "deadking":
					case "monsterwitch":
						extraBossSegs[extraBossCount] = k;
						extraBossCount++;
						break;
					}
				}
				// Drops are the flag lines other than boss and key lines. The first seg seen for a
				// boss texture decides its drops.
				string drops = string.Empty;
				for (int n = 0; n < flagLines.Length; n++)
				{
					if (!flagLines[n].Contains("boss ") && !flagLines[n].Contains("key"))
					{
						if (drops != string.Empty)
						{
							drops += "\r\n";
						}
						drops += flagLines[n];
					}
				}
				if (!bossDrops.TryGetValue(texture, out var _))
				{
					bossDrops.Add(texture, drops);
				}
			}
			else if (IsMonsterValid(monIdx) && !monsterSwaps.TryGetValue(texture, out var _))
			{
				// Regular monsters start mapped to themselves; the shuffle below permutes the
				// values.
				monsterSwaps.Add(texture, texture);
			}
		}
		// openArenas lists the arena keys that have not yet been given a boss.
		List<string> openArenas = arenas.Keys.ToList();
		if (monsterChallenge > -1)
		{
			// Arena i gets a boss: the first four bosses are fixed, and the rest are drawn at
			// random from bossPool. Each assigned boss leaves bossPool, so whatever remains
			// becomes an extra boss.
			for (int i = 0; i < arenas.Count; i++)
			{
				string boss = string.Empty;
				int dragonSkip = 0;
				switch (i)
				{
				case 0:
					boss = "torturetree";
					break;
				case 1:
					boss = "dragon";
					dragonSkip = 1;
					break;
				case 2:
					boss = "clay";
					break;
				case 3:
					boss = "squiddragon";
					break;
				default:
					boss = bossPool.ElementAt(monsterRand.Next(bossPool.Count)).Value;
					break;
				}
				string arenaKey = string.Empty;
				// The tree's arena comes from a fixed list of keys, and the chosen key must exist
				// in arenas.
				if (boss == "torturetree")
				{
					string[] treeArenas = new string[11]
					{
						"bull", "dragon", "cloak", "hippogriff", "clay", "monster", "ruinaxe", "lakewitch", "squiddragon", "butterfly",
						"deadknight"
					};
					int treeIdx = monsterRand.Next(0, treeArenas.Length);
					arenaKey = treeArenas[treeIdx];
				}
				// This draw happens for every boss, the tree included. For the dragon, the range
				// is one short and an index at or past the inquisitor's slot moves up by one. With
				// 10 open arenas and the inquisitor at 4, Next(0, 9) gives 0 to 8, and 4 to 8
				// become 5 to 9.
				int index = monsterRand.Next(0, openArenas.Count - dragonSkip);
				if (index >= openArenas.IndexOf("inquisitor") && boss == "dragon")
				{
					index++;
				}
				if (arenaKey == string.Empty)
				{
					arenaKey = openArenas[index];
				}
				// Arena is a struct, so the modified copy has to be written back into the
				// dictionary or the change is lost.
				Arena arena = arenas[arenaKey];
				arena.UpdateBosses(new string[1] { boss });
				arenas[arenaKey] = arena;
				openArenas.Remove(arenaKey);
				bossPool.Remove(boss);
			}
			// Even odds between two layouts for the leftover bosses. In this one, each leftover
			// joins a different arena that allows two bosses and holds neither the tree nor the
			// dragon. openArenas must have room for every leftover.
			if ((float)monsterRand.NextDouble() < 0.5f)
			{
				openArenas = arenas.Keys.ToList();
				for (int i = 0; i < arenas.Count; i++)
				{
					Arena candidate = arenas.ElementAt(i).Value;
					if (candidate.maxBosses < 2 || (candidate.bossList != null && (candidate.bossList.Contains("torturetree") || candidate.bossList.Contains("dragon"))))
					{
						openArenas.Remove(arenas.ElementAt(i).Key);
					}
				}
				for (int i = 0; i < bossPool.Count; i++)
				{
					int pick = monsterRand.Next(openArenas.Count);
					Arena extraArena = arenas[openArenas[pick]];
					List<string> bosses = extraArena.bossList.ToList();
					bosses.Add(bossPool.ElementAt(i).Key);
					extraArena.UpdateBosses(bosses.ToArray());
					arenas[openArenas[pick]] = extraArena;
					openArenas.Remove(openArenas[pick]);
				}
			}
			else
			{
				// Here one arena that allows three bosses, and holds none of tree, dragon,
				// ruinaxe, clay or squiddragon, gets two leftovers. Another arena that allows two
				// gets the third, so bossPool needs at least three entries.
				openArenas = arenas.Keys.ToList();
				for (int i = 0; i < arenas.Count; i++)
				{
					Arena candidate = arenas.ElementAt(i).Value;
					if (candidate.maxBosses < 3 || (candidate.bossList != null && (candidate.bossList.Contains("torturetree") || candidate.bossList.Contains("dragon") || candidate.bossList.Contains("ruinaxe") || candidate.bossList.Contains("clay") || candidate.bossList.Contains("squiddragon"))))
					{
						openArenas.Remove(arenas.ElementAt(i).Key);
					}
				}
				int pick = monsterRand.Next(openArenas.Count);
				Arena extraArena = arenas[openArenas[pick]];
				extraArena.UpdateBosses(new string[3]
				{
					extraArena.bossList[0],
					bossPool.ElementAt(0).Key,
					bossPool.ElementAt(1).Key
				});
				arenas[openArenas[pick]] = extraArena;
				string trioKey = openArenas[pick];
				openArenas = arenas.Keys.ToList();
				for (int i = 0; i < arenas.Count; i++)
				{
					Arena candidate = arenas.ElementAt(i).Value;
					// The trio arena is excluded, so the third leftover lands in a different
					// arena.
					if (candidate.maxBosses < 2 || candidate.bossList.Contains("torturetree") || candidate.bossList.Contains("dragon") || arenas.ElementAt(i).Key == trioKey)
					{
						openArenas.Remove(arenas.ElementAt(i).Key);
					}
				}
				pick = monsterRand.Next(openArenas.Count);
				extraArena = arenas[openArenas[pick]];
				extraArena.UpdateBosses(new string[2]
				{
					extraArena.bossList[0],
					bossPool.ElementAt(2).Key
				});
				arenas[openArenas[pick]] = extraArena;
				openArenas = null;
			}
			// Permutation without replacement: each original texture takes a random unused
			// replacement, so every texture is used exactly once.
			List<string> remaining = monsterSwaps.Values.ToList();
			for (int i = 0; i < monsterSwaps.Count; i++)
			{
				int pick = monsterRand.Next(remaining.Count);
				string swapped = remaining[pick];
				remaining.RemoveAt(pick);
				monsterSwaps[monsterSwaps.ElementAt(i).Key] = swapped;
			}
		}
		// Second pass: the counter restarts so the reserved segs are filled again in slot order.
		extraBossCount = 0;
		for (int k = 0; k < seg.Length; k++)
		{
			// Segs reserved for extra bosses are filled while their host arena is processed, so
			// this loop skips them.
			if (extraBossSegs[0] == k || extraBossSegs[1] == k || extraBossSegs[2] == k)
			{
				continue;
			}
			// Segs without a chest end with an empty flag, which SetRandomData treats as leave
			// unchanged.
			if (itemChallenge > -1)
			{
				string newFlag = string.Empty;
				// The new flag keeps the fixed lines, then gets as many random groups as a
				// randomly picked original chest size. That size is then removed from the pool.
				if (IsChestOrDrop(seg[k].strFlag))
				{
					string[] lines = seg[k].strFlag.Split(new string[1] { "\r\n" }, StringSplitOptions.None);
					for (int l = 0; l < lines.Length; l++)
					{
						if (lines[l].Contains("flag ") || lines[l].Contains("key_") || lines[l].Contains("rune_"))
						{
							// Kept lines after the first get a line break first so they stay on
							// their own lines.
							if (newFlag != string.Empty)
							{
								newFlag += "\r\n";
							}
							newFlag += lines[l];
						}
					}
					// A flag with nothing removed is left as it is and consumes no chest size.
					if (newFlag != seg[k].strFlag)
					{
						int countIdx = itemRand.Next(chestItemCounts.Count);
						int itemCount = chestItemCounts[countIdx];
						int added = 0;
						while (added < itemCount)
						{
							// Groups are picked by position with equal odds per distinct entry;
							// frequency only limits how often an entry can come out. Example:
							// 'potion' at frequency 3 drops to 2, then to 1, and the next pick
							// removes it.
							int groupIdx = itemRand.Next(itemGroups.Count);
							string itemName = itemGroups.ElementAt(groupIdx).Key;
							string[] nameParts = itemName.Split('/');
							if (nameParts.Length > 1)
							{
								int.Parse(nameParts[1]);
							}
							int frequency = itemGroups.ElementAt(groupIdx).Value.frequency;
							if (frequency == 1)
							{
								itemGroups.Remove(itemName);
							}
							else
							{
								itemGroups[itemName] = new ItemGroup(itemName, frequency - 1);
							}
							// One roll is made whenever the item qualifies. Materials swap prefix
							// with 30% odds, and weapons, armor and shields are replaced from
							// their pools with 10% odds.
							if (CanRerollItem(itemName))
							{
								double roll = itemRand.NextDouble();
								if (materials.Contains(itemName))
								{
									if (roll < 0.30000001192092896)
									{
										itemName = GetRandomMaterialByTier(itemName, itemRand);
									}
								}
								else if (IsWeapon(itemName))
								{
									if (roll < 0.10000000149011612)
									{
										int weaponIdx = itemRand.Next(weaponPool.Count);
										itemName = weaponPool.ElementAt(weaponIdx).Key;
										weaponPool.Remove(itemName);
									}
								}
								else if (IsArmorPiece(itemName))
								{
									if (roll < 0.10000000149011612)
									{
										// An armor group is replaced piece by piece, so a
										// three-piece set becomes three random pool pieces joined
										// by line breaks.
										string[] pieces = itemName.Split(new string[1] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
										string newSet = string.Empty;
										for (int m = 0; m < pieces.Length; m++)
										{
											int pieceIdx = itemRand.Next(armorPool.Count);
											itemName = armorPool.ElementAt(pieceIdx).Key;
											if (newSet != string.Empty)
											{
												newSet += "\r\n";
											}
											newSet += itemName;
											armorPool.Remove(itemName);
										}
										itemName = newSet;
									}
								}
								else if (IsShield(itemName) && roll < 0.10000000149011612)
								{
									int shieldIdx = itemRand.Next(shieldPool.Count);
									itemName = shieldPool.ElementAt(shieldIdx).Key;
									shieldPool.Remove(itemName);
								}
							}
							// Each item line takes the prefix 'drop ' if the original flag had
							// one, and 'chest ' otherwise.
							string prefix = "chest ";
							if (seg[k].strFlag.Contains("drop "))
							{
								prefix = "drop ";
							}
							newFlag = newFlag + "\r\n" + prefix + itemName;
							added++;
						}
						chestItemCounts.RemoveAt(countIdx);
					}
				}
				playerMapSegs[k].strFlag = newFlag;
			}
			if (monsterChallenge <= -1)
			{
				continue;
			}
			string texture = seg[k].texture;
			int monIdx = MonsterCatalog.GetIdxFromString(texture);
			// Textures that cannot be shuffled get an empty texture, so the live seg keeps its
			// own.
			if (!IsMonsterValid(monIdx))
			{
				playerMapSegs[k].texture = string.Empty;
				continue;
			}
			if (IsBoss(monIdx))
			{
				// The host arena seg takes the arena's first boss and inherits the tier of the
				// boss it replaces. When the floating state differs, it moves to the ground or 300
				// units up.
				if (!(texture == "ruinghost") && arenas.TryGetValue(texture, out var arena))
				{
					string newBoss = arena.bossList[0];
					playerMapSegs[k].texture = newBoss;
					if (!monsterTiers.TryGetValue(newBoss, out var _))
					{
						int monsterTier = GetMonsterTier(texture);
						monsterTiers.Add(newBoss, monsterTier);
					}
					playerMapSegs[k].loc = seg[k].loc;
					bool wasFloating = IsBossFloating(monIdx);
					bool isFloating = IsBossFloating(MonsterCatalog.GetIdxFromString(arena.bossList[0]));
					if (wasFloating && !isFloating)
					{
						playerMapSegs[k].loc = new Vector2(seg[k].loc.X, CharCols.GetGround(seg[k].loc));
					}
					else if (!wasFloating && isFloating)
					{
						playerMapSegs[k].loc = new Vector2(seg[k].loc.X, seg[k].loc.Y - 300f);
					}
					// The seg's key and boss lines stay with it, and the new boss brings the drops
					// recorded for it.
					playerMapSegs[k].strFlag = GetAdjustedBossDrops(arena.bossList[0], seg[k], bossDrops);
					// For the tree, the arena just above the boss is looked up, and the live seg's
					// X is moved to that arena's location.
					if (arena.bossList[0] == "torturetree")
					{
						int activeArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(new Vector2(seg[k].loc.X, seg[k].loc.Y - 50f), isActive: false);
						Vector2 arenaLoc = MapMgr.map.triggerMgr.GetArenaLoc(activeArenaIdx);
						seg[k].loc.X = arenaLoc.X;
					}
					else if (arena.bossList[0] == "ruinaxe" || (arena.bossList.Length > 1 && arena.bossList[1] == "ruinaxe") || (arena.bossList.Length > 2 && arena.bossList[2] == "ruinaxe"))
					{
						// Wherever ruinaxe fights, the two ruin ghosts are placed 300 units left
						// and right of the host and 300 units above it.
						playerMapSegs[ruinGhostSegs[0]].loc = seg[k].loc + new Vector2(-300f, -300f);
						playerMapSegs[ruinGhostSegs[0]].texture = "ruinghost";
						playerMapSegs[ruinGhostSegs[1]].loc = seg[k].loc + new Vector2(300f, -300f);
						playerMapSegs[ruinGhostSegs[1]].texture = "ruinghost";
					}
					// Extra bosses take the reserved segs in order, offset from the host by -600 +
					// i * 300 in X: -300 for i = 1 and 0 for i = 2. They inherit the tier of the
					// host's original boss, and floating is compared against that boss.
					if (arena.bossList.Length > 1)
					{
						for (int i = 1; i < arena.bossList.Length; i++)
						{
							playerMapSegs[extraBossSegs[extraBossCount]].texture = arena.bossList[i];
							playerMapSegs[extraBossSegs[extraBossCount]].loc = playerMapSegs[k].loc + new Vector2(-600 + i * 300, 0f);
							if (!monsterTiers.TryGetValue(arena.bossList[i], out var _))
							{
								int extraTier = GetMonsterTier(texture);
								monsterTiers.Add(arena.bossList[i], extraTier);
							}
							bool baseFloating = IsBossFloating(monIdx);
							bool extraFloating = IsBossFloating(MonsterCatalog.GetIdxFromString(arena.bossList[i]));
							if (baseFloating && !extraFloating)
							{
								playerMapSegs[extraBossSegs[extraBossCount]].loc = new Vector2(playerMapSegs[k].loc.X, CharCols.GetGround(playerMapSegs[k].loc));
							}
							else if (!baseFloating && extraFloating)
							{
								playerMapSegs[extraBossSegs[extraBossCount]].loc = new Vector2(playerMapSegs[k].loc.X, playerMapSegs[k].loc.Y - 300f);
							}
							playerMapSegs[extraBossSegs[extraBossCount]].strFlag = GetAdjustedBossDrops(arena.bossList[i], seg[extraBossSegs[extraBossCount]], bossDrops);
							extraBossCount++;
						}
					}
				}
			}
			else if (monsterSwaps.TryGetValue(texture, out var swapped))
			{
				// Regular monsters take their shuffled replacement and pass on the tier of the
				// spot's original monster. The first spot seen for a replacement decides its tier.
				playerMapSegs[k].texture = swapped;
				if (!monsterTiers.TryGetValue(swapped, out var _))
				{
					int swappedTier = GetMonsterTier(texture);
					monsterTiers.Add(swapped, swappedTier);
				}
			}
		}
	}

	/// <summary>
	/// Reapplies a player's stored shuffle to the live map. It copies strFlag and texture per seg,
	/// corrects flying and perched placement, and rebuilds the terrain around a relocated tree.
	/// Finally it reinitializes every entity script from the updated segs.
	/// </summary>
	public static void SetRandomData(Player p)
	{
		// Rebuild the tier map when it is empty while the monster challenge is 1.
		if (p.monsterTiers.Count == 0 && p.challenge.category[6].activeChallenge == 1)
		{
			FixMissingTiers(p);
		}
		duoBosses = new List<string>();
		trioBosses = new List<string>();
		Dictionary<string, int> bossSegs = new Dictionary<string, int>();
		monsterTiers = p.monsterTiers;
		MapEdit.map.Seg[] seg = MapMgr.map.layer[19].seg;
		if (seg.Length != p.playerRandSegs.Length)
		{
			GameLog.WriteLog("randomizer segments not equal");
		}
		// Seeding from p.seed makes the flyer permutation come out the same on every load of a
		// run.
		Random random = new Random(p.seed);
		Dictionary<string, string> flyerSwaps = new Dictionary<string, string>();
		List<string> flyers = new List<string>
		{
			"bat", "wraith", "bluewraith", "phantasm", "imp", "skull", "witch", "greenspider", "ghost", "gold_archer",
			"hangman", "eyeball", "ghostwitch", "nightmare"
		};
		for (int i = 0; i < flyers.Count; i++)
		{
			flyerSwaps.Add(flyers[i], flyers[i]);
		}
		for (int j = 0; j < flyerSwaps.Count; j++)
		{
			int index = random.Next(flyers.Count);
			string value = flyers[index];
			flyers.RemoveAt(index);
			flyerSwaps[flyerSwaps.ElementAt(j).Key] = value;
		}
		int treeSeg = -1;
		// The loop stops at the shorter of the live and stored arrays, so a size mismatch is
		// logged and the loop does not run past either array.
		for (int k = 0; k < seg.Length && k < p.playerRandSegs.Length; k++)
		{
			if (p.playerRandSegs[k] == null)
			{
				continue;
			}
			if (p.playerRandSegs[k].strFlag != string.Empty)
			{
				if (p.playerRandSegs[k].strFlag.Contains("shield_1h"))
				{
					// Stored flags naming shield_1h are rewritten to shield_ornate, both on the
					// player data and on the live seg.
					p.playerRandSegs[k].strFlag = p.playerRandSegs[k].strFlag.Replace("shield_1h", "shield_ornate");
				}
				seg[k].strFlag = p.playerRandSegs[k].strFlag;
			}
			// An empty stored texture leaves the live monster unchanged.
			if (!(p.playerRandSegs[k].texture != string.Empty))
			{
				continue;
			}
			string originalTexture = seg[k].texture;
			int originalIdx = MonsterCatalog.GetIdxFromString(seg[k].texture);
			seg[k].texture = p.playerRandSegs[k].texture;
			bool wasFlying = IsMonsterFlying(originalTexture);
			bool isFlying = IsMonsterFlying(seg[k].texture);
			bool wasPerched = IsMonsterPerched(originalTexture);
			bool isPerched = IsMonsterPerched(seg[k].texture);
			// A flyer or percher replaced by something that is neither, and every fiend or blob,
			// drops to the ground below. If GetCol reports 4 there, the ground lies in an arena,
			// or it is more than 900 units away, the ground is rejected. Then a boss still moves
			// there, an original flyer takes its flyer-permutation match, and anything else
			// reverts to the original monster.
			if ((wasFlying && !isFlying) || (wasPerched && !isPerched) || seg[k].texture == "fiend" || seg[k].texture == "blob")
			{
				Vector2 ground = new Vector2(seg[k].loc.X, CharCols.GetGround(seg[k].loc));
				if (CharCols.GetCol(ground) == 4 || MapMgr.map.triggerMgr.GetActiveArenaIdx(ground, isActive: false) > -1 || ground.Y - seg[k].loc.Y > 900f)
				{
					if (IsBoss(originalIdx))
					{
						seg[k].loc = ground;
					}
					else if (flyerSwaps.TryGetValue(originalTexture, out var swapped))
					{
						seg[k].texture = swapped;
					}
					else
					{
						seg[k].texture = originalTexture;
					}
				}
				else
				{
					seg[k].loc = ground;
				}
			}
			// Fiends and blobs never keep the deadin flag. Other monsters keep it only if they are
			// on the list, and the seven listed types gain it when it is missing.
			if (seg[k].texture == "fiend" && (seg[k].texture != "fiend" || seg[k].texture != "blob"))
			{
				seg[k].strFlag = seg[k].strFlag.Replace("deadin", "");
			}
			else if (seg[k].texture == "blob" && (seg[k].texture != "fiend" || seg[k].texture != "blob"))
			{
				seg[k].strFlag = seg[k].strFlag.Replace("deadin", "");
			}
			string newTexture = seg[k].texture;
			if (seg[k].strFlag.Contains("deadin"))
			{
				if (!new string[9] { "fiend", "blob", "zombie", "split", "cult", "doll", "zomblack", "bandit", "squidface" }.Contains(newTexture))
				{
					seg[k].strFlag = seg[k].strFlag.Replace("deadin", "");
				}
			}
			else if (new string[7] { "zombie", "split", "cult", "doll", "zomblack", "bandit", "squidface" }.Contains(newTexture))
			{
				seg[k].strFlag = seg[k].strFlag = "deadin\r\n" + seg[k].strFlag;
			}
			// Maps each placed boss texture to its seg for the grouping step below; the first seg
			// wins.
			if (IsBoss(originalIdx) && !bossSegs.ContainsKey(p.playerRandSegs[k].texture) && p.playerRandSegs[k].texture != "ruinghost")
			{
				bossSegs.Add(p.playerRandSegs[k].texture, k);
			}
			// Stored boss positions apply only when both coordinates are nonzero.
			if (IsBoss(originalIdx) && p.playerRandSegs[k].loc.X != 0f && p.playerRandSegs[k].loc.Y != 0f)
			{
				seg[k].loc = p.playerRandSegs[k].loc;
			}
			// A tree placed where none stood gets collision in 64 by 32 cells. Example: a tree at
			// (6400, 3200) sits in cell (100, 100). Columns 90 to 94 and 105 to 109 at rows 92,
			// 84, 76 and 68 then get col 5 and the tree cell's layer.
			if (seg[k].texture == "torturetree" && originalTexture != "torturetree")
			{
				treeSeg = k;
				MapEdit.map.Map.Col[,] col = MapMgr.map.col;
				int colX = (int)(seg[k].loc.X / 64f);
				int colY = (int)(seg[k].loc.Y / 32f);
				for (int l = -10; l < -5; l++)
				{
					for (int m = 1; m < 5; m++)
					{
						col[colX + l, colY + m * -8].col = 5;
						col[colX + l, colY + m * -8].layer = col[colX, colY].layer;
					}
				}
				for (int n = 5; n < 10; n++)
				{
					for (int m = 1; m < 5; m++)
					{
						col[colX + n, colY + m * -8].col = 5;
						col[colX + n, colY + m * -8].layer = col[colX, colY].layer;
					}
				}
			}
		}
		// Flame jets are appended to layer 19, so existing indices, treeSeg included, stay valid.
		// The cell offsets run (-10, -16), (-10, -24) and (-10, -32) with intFlag 1, then (10,
		// -16) and (10, -24) with intFlag 0.
		if (treeSeg > -1)
		{
			List<MapEdit.map.Seg> entitySegs = seg.ToList();
			int offsetX = -10;
			int offsetY = -16;
			for (int i = 0; i < 5; i++)
			{
				int treeX = (int)(seg[treeSeg].loc.X / 64f);
				int treeY = (int)(seg[treeSeg].loc.Y / 32f);
				MapEdit.map.Seg flameJet = new MapEdit.map.Seg
				{
					loc = new Vector2((float)(treeX + offsetX) * 64f, (float)(treeY + offsetY) * 32f),
					texture = "flamejet",
					idx = 47,
					strFlag = "trap flamejetr" + i,
					scaling = new Vector2(1f, 1f),
					intFlag = ((i < 3) ? 1 : 0)
				};
				entitySegs.Add(flameJet);
				offsetY += -8;
				if (i == 2)
				{
					offsetX = 10;
					offsetY = -16;
				}
			}
			// Two more jets sit 800 units left and right of the tree's cell origin, and the left
			// one gets intFlag 1.
			for (int i = 0; i < 2; i++)
			{
				int treeX = (int)(seg[treeSeg].loc.X / 64f);
				int treeY = (int)(seg[treeSeg].loc.Y / 32f);
				MapEdit.map.Seg sideJet = new MapEdit.map.Seg
				{
					loc = new Vector2((float)treeX * 64f + (float)(800 * ((i == 0) ? (-1) : 1)), (float)treeY * 32f),
					texture = "flamejet",
					idx = 47,
					strFlag = "trap flamejetx" + i,
					scaling = new Vector2(1f, 1f),
					intFlag = ((i == 0) ? 1 : 0)
				};
				entitySegs.Add(sideJet);
			}
			// The array is replaced, and seg now refers to the new one for the boss grouping
			// below.
			seg = entitySegs.ToArray();
			MapMgr.map.layer[19].seg = seg;
			Vector2 treeLoc = seg[treeSeg].loc;
			int layer = CharCols.GetLayer(treeLoc + new Vector2(250f, -32f));
			// Platforms go on layer 15 when the layer at 250 right and 32 up from the tree is
			// indoors, and on layer 5 otherwise.
			int platformLayer = (LayerTintCatalog.layerTintData[layer].indoors ? 15 : 5);
			List<MapEdit.map.Seg> platformSegs = MapMgr.map.layer[platformLayer].seg.ToList();
			int ledgeX = -10;
			int ledgeY = -8;
			// Rows 0, 4 and 7 are five rot wood blocks, which the entity manager also registers;
			// the other rows are four dungeon ledge pieces. Rows 0 to 3 use cell X offset -10 and
			// Y offsets -8, -16, -24 and -31. Rows 4 to 7 use X offset 5 and Y offsets -8, -16,
			// -24 and -32.
			for (int i = 0; i < 8; i++)
			{
				int treeX = (int)(treeLoc.X / 64f);
				int treeY = (int)(treeLoc.Y / 32f);
				if (i == 0 || i == 4 || i == 7)
				{
					for (int j = 0; j < 5; j++)
					{
						MapEdit.map.Seg rotWood = new MapEdit.map.Seg
						{
							idx = 8,
							texture = "entities",
							strFlag = "rotwood",
							loc = new Vector2((float)(treeX + ledgeX + j) * 64f + 5f, (float)(treeY + ledgeY) * 32f + 5f),
							textureIdx = Textures.GetTextureIdx("entities")
						};
						platformSegs.Add(rotWood);
						MapMgr.entityMgr.UpdateNewRotWood(rotWood, platformLayer);
					}
				}
				else
				{
					// Ledge rows shift 35 units right on the left side and 25 units left on the
					// right side.
					float ledgeShift = 35f;
					if (i > 3)
					{
						ledgeShift = -25f;
					}
					if (i == 3)
					{
						ledgeY++;
					}
					MapEdit.map.Seg ledgeLeft = new MapEdit.map.Seg
					{
						idx = 22,
						texture = "dungeon",
						strFlag = "ledgeleft",
						scaling = new Vector2(1f, 1f),
						loc = new Vector2((float)(treeX + ledgeX) * 64f + 20f + ledgeShift, (float)(treeY + ledgeY) * 32f + 5f),
						textureIdx = Textures.GetTextureIdx("dungeon")
					};
					MapEdit.map.Seg ledgeCenter = new MapEdit.map.Seg
					{
						idx = 26,
						texture = "dungeon",
						strFlag = "ledgec",
						scaling = new Vector2(1f, 1f),
						loc = new Vector2((float)(treeX + ledgeX) * 64f + 98f + ledgeShift, (float)(treeY + ledgeY) * 32f + 2f),
						textureIdx = Textures.GetTextureIdx("dungeon")
					};
					MapEdit.map.Seg ledgeCenter2 = new MapEdit.map.Seg
					{
						idx = 26,
						texture = "dungeon",
						strFlag = "ledgec",
						scaling = new Vector2(1f, 1f),
						loc = new Vector2((float)(treeX + ledgeX) * 64f + 228f + ledgeShift, (float)(treeY + ledgeY) * 32f + 0f),
						textureIdx = Textures.GetTextureIdx("dungeon")
					};
					MapEdit.map.Seg ledgeRight = new MapEdit.map.Seg
					{
						idx = 23,
						texture = "dungeon",
						strFlag = "ledgeright",
						scaling = new Vector2(1f, 1f),
						loc = new Vector2((float)(treeX + ledgeX) * 64f + 300f + ledgeShift, (float)(treeY + ledgeY) * 32f + 0f),
						textureIdx = Textures.GetTextureIdx("dungeon")
					};
					platformSegs.Add(ledgeLeft);
					platformSegs.Add(ledgeCenter);
					platformSegs.Add(ledgeCenter2);
					platformSegs.Add(ledgeRight);
				}
				ledgeY += -8;
				if (i == 3)
				{
					ledgeX = 5;
					ledgeY = -8;
				}
			}
			MapMgr.map.layer[platformLayer].seg = platformSegs.ToArray();
			p.treeSegIdx = treeSeg;
		}
		// For each boss, counts the bosses within 1000 units on both axes, itself included: 2
		// marks a duo and 3 a trio. The loop stops early once it has two duo and three trio names,
		// or six duo names.
		for (int i = 0; i < bossSegs.Count; i++)
		{
			Vector2 loc = seg[bossSegs.ElementAt(i).Value].loc;
			List<string> nearby = new List<string>();
			for (int j = 0; j < bossSegs.Count; j++)
			{
				Vector2 otherLoc = seg[bossSegs.ElementAt(j).Value].loc;
				if (Math.Abs(loc.X - otherLoc.X) < 1000f && Math.Abs(loc.Y - otherLoc.Y) < 1000f)
				{
					nearby.Add(bossSegs.ElementAt(j).Key);
				}
			}
			if (nearby.Count == 2)
			{
				for (int m = 0; m < nearby.Count; m++)
				{
					if (!duoBosses.Contains(nearby[m]))
					{
						duoBosses.Add(nearby[m]);
					}
				}
			}
			else if (nearby.Count == 3)
			{
				for (int m = 0; m < nearby.Count; m++)
				{
					if (!trioBosses.Contains(nearby[m]))
					{
						trioBosses.Add(nearby[m]);
					}
				}
			}
			if ((duoBosses.Count == 2 && trioBosses.Count == 3) || duoBosses.Count == 6)
			{
				break;
			}
		}
		// Each entity script is initialized from the seg at the same index of the updated layer
		// 19; scripts beyond the seg count are only logged.
		for (int i = 0; i < MapMgr.entityScript.Length; i++)
		{
			if (MapMgr.map.layer[19].seg.Length <= i)
			{
				int extras = MapMgr.entityScript.Length - MapMgr.map.layer[19].seg.Length;
				GameLog.WriteLog("Segments size mismatch: " + extras + "extras found");
			}
			else
			{
				MapMgr.entityScript[i].Init(MapMgr.map.layer[19].seg[i]);
			}
		}
		GameLog.WriteLog("Randomizer Set");
	}

	/// <summary>
	/// True for any flag with 'chest ', or with 'drop ' but no 'boss ', so boss drops are left to
	/// the boss shuffle.
	/// </summary>
	private static bool IsChestOrDrop(string entityFlag)
	{
		if (!entityFlag.Contains("chest "))
		{
			if (entityFlag.Contains("drop "))
			{
				return !entityFlag.Contains("boss ");
			}
			return false;
		}
		return true;
	}

	private static bool IsArmorPiece(string itemName)
	{
		if (!itemName.Contains("_armor") && !itemName.Contains("armor_") && !itemName.Contains("_gloves") && !itemName.Contains("_helm") && !itemName.Contains("_boots"))
		{
			return itemName.Contains("boots_");
		}
		return true;
	}

	/// <summary>
	/// Names containing dagger count as weapons only when they lack throw_.
	/// </summary>
	private static bool IsWeapon(string itemName)
	{
		if (!(itemName == "sword") && !itemName.Contains("shortsword") && !itemName.Contains("sword_") && (!itemName.Contains("dagger") || itemName.Contains("throw_")))
		{
			if (!(itemName == "mace") && !itemName.Contains("mace_") && !itemName.Contains("trident") && !itemName.Contains("whip") && !(itemName == "axe") && !itemName.Contains("axe_") && !(itemName == "spear") && !itemName.Contains("spear_") && !(itemName == "bow") && !itemName.Contains("bow_") && !(itemName == "hammer") && !itemName.Contains("hammer_") && !(itemName == "claymore") && !itemName.Contains("staff") && !itemName.Contains("wand") && !itemName.Contains("scythe") && !itemName.Contains("halberd") && !itemName.Contains("gun"))
			{
				return itemName.Contains("pole");
			}
			return true;
		}
		return true;
	}

	private static bool IsShield(string itemName)
	{
		if (itemName.Contains("shield_") && !itemName.Contains("shield_1h"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the suffix and picks one of the other four prefixes with equal odds, so red_flame
	/// becomes a white, blue, drowning or beast flame. Names without a known suffix come back
	/// unchanged.
	/// </summary>
	private static string GetRandomMaterialByTier(string name, Random rand)
	{
		if (name.Contains("spark"))
		{
			List<string> options = new List<string> { "white_spark", "red_spark", "blue_spark", "beast_spark", "drowning_spark" }.ToList();
			options.Remove(name);
			return options[rand.Next(options.Count)];
		}
		if (name.Contains("flame"))
		{
			List<string> options = new List<string> { "white_flame", "red_flame", "blue_flame", "drowning_flame", "beast_flame" }.ToList();
			options.Remove(name);
			return options[rand.Next(options.Count)];
		}
		if (name.Contains("blaze"))
		{
			List<string> options = new List<string> { "white_blaze", "red_blaze", "blue_blaze", "beast_blaze", "drowning_blaze" }.ToList();
			options.Remove(name);
			return options[rand.Next(options.Count)];
		}
		if (name.Contains("nova"))
		{
			List<string> options = new List<string> { "white_nova", "red_nova", "blue_nova", "beast_nova", "drowning_nova" }.ToList();
			options.Remove(name);
			return options[rand.Next(options.Count)];
		}
		return name;
	}

	/// <summary>
	/// Only materials, armor, weapons and shields can be rerolled; anything else is placed as
	/// drawn.
	/// </summary>
	private static bool CanRerollItem(string itemName)
	{
		if (!materials.Contains(itemName) && !IsArmorPiece(itemName) && !IsWeapon(itemName) && !IsShield(itemName))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The same fourteen names as the flyer list in SetRandomData.
	/// </summary>
	private static bool IsMonsterFlying(string texture)
	{
		return new string[14]
		{
			"bat", "wraith", "bluewraith", "phantasm", "imp", "skull", "witch", "greenspider", "ghost", "gold_archer",
			"hangman", "eyeball", "ghostwitch", "nightmare"
		}.Contains(texture);
	}

	/// <summary>
	/// A perched monster replaced by one that is not perched is also dropped to the ground.
	/// </summary>
	private static bool IsMonsterPerched(string texture)
	{
		return new string[6] { "blob", "spider", "spider_blue", "wretch", "fiend", "split" }.Contains(texture);
	}

	/// <summary>
	/// Shuffleable means catalog type 1 minus the listed names, plus ruinaxe when it is type 6.
	/// </summary>
	private static bool IsMonsterValid(int monIdx)
	{
		string monsterName = MonsterCatalog.GetStringFromIdx(monIdx);
		if (6 == MonsterCatalog.catalog[monIdx].type && monsterName == "ruinaxe")
		{
			return true;
		}
		if (1 != MonsterCatalog.catalog[monIdx].type)
		{
			return false;
		}
		switch (monsterName)
		{
		case "guardian":
		case "tortured":
		case "deadlord":
		case "guardian_cleric":
		case "guardian_gen":
		case "guardmage":
		case "headhorse":
		case "blue_blob":
		case "leviathan":
		case "guardmage_cleric":
		case "unicorn":
		case "saltbat":
		case "gasface":
		case "salad":
		case "betus":
		case "squidmimic":
		case "sailor":
		case "hero":
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Boss catalog indices; these numbers also appear as named constants at the top of the class.
	/// </summary>
	private static bool IsBoss(int monIdx)
	{
		switch (monIdx)
		{
		case 4:
		case 6:
		case 19:
		case 33:
		case 44:
		case 45:
		case 53:
		case 66:
		case 71:
		case 78:
		case 87:
		case 95:
		case 98:
		case 102:
		case 124:
		case 143:
		case 144:
		case 157:
		case 158:
		case 172:
		case 174:
		case 180:
		case 189:
		case 191:
		case 192:
		case 193:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Bosses treated as floating when deciding whether a replacement must move to the ground or
	/// 300 units up.
	/// </summary>
	private static bool IsBossFloating(int monIdx)
	{
		switch (monIdx)
		{
		case 71:
		case 78:
		case 124:
		case 144:
		case 158:
		case 193:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Keeps the seg's own key and boss lines and appends the drops recorded for newBossTexture, so
	/// loot follows the boss. Example: 'boss x\r\nkey_a\r\nsword' with recorded drops 'ring' gives
	/// 'boss x\r\nkey_a\r\nring'.
	/// </summary>
	private static string GetAdjustedBossDrops(string newBossTexture, MapEdit.map.Seg seg, Dictionary<string, string> bossDrops)
	{
		string drops = string.Empty;
		string[] lines = seg.strFlag.Split(new string[1] { "\r\n" }, StringSplitOptions.None);
		string result = string.Empty;
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Contains("key") || lines[i].Contains("boss "))
			{
				if (result != string.Empty)
				{
					result += "\r\n";
				}
				result += lines[i];
			}
		}
		if (bossDrops.TryGetValue(newBossTexture, out drops))
		{
			result = result + "\r\n" + drops;
		}
		return result;
	}

	/// <summary>
	/// Tiers run from 0 to 4, and textures not listed are tier 1.
	/// </summary>
	public static int GetMonsterTier(string monsterTexture)
	{
		int tier = 1;
		switch (monsterTexture)
		{
		case "zombie":
		case "dog":
		case "bat":
		case "dread":
		case "zombow":
			tier = 0;
			break;
		default:
			tier = 1;
			break;
		case "pirate":
		case "cloak":
		case "skull":
		case "witch":
		case "split":
		case "cult":
		case "gasface":
		case "hangman":
		case "hookman":
		case "spider_blue":
		case "gold_archer":
		case "greenspider":
		case "torturetree":
		case "skeleton":
		case "phantasm":
		case "tortured":
		case "torturer":
		case "bandages":
		case "nightmare":
		case "horsehead":
		case "bluewraith":
		case "squidmimic":
		case "inquisitor":
		case "knight":
		case "angler":
		case "gaoler":
		case "gasbag":
		case "spider":
		case "dragon":
		case "imp":
		case "golem":
		case "ogre":
		case "sorceror":
		case "skeleton_archer":
		case "skeleton_tribe":
		case "torturer_bow":
			tier = 2;
			break;
		case "broken":
		case "troll":
		case "betus":
		case "birdy":
		case "mummy":
		case "clay":
		case "lich":
		case "arms":
		case "doll":
		case "piranha":
		case "monster":
		case "horseknight":
		case "squiddragon":
		case "eyescorpion":
		case "cryptkeeper":
		case "horseman":
		case "deadking":
		case "bluetroll":
		case "squidface":
		case "stonesoul":
		case "lakewitch":
		case "ruinghost":
		case "butterfly":
		case "deadjudge":
		case "saltknight":
		case "littlecorn":
		case "knight_axe":
		case "hippogriff":
		case "ruinknight":
		case "deadknight":
		case "monsterwitch":
		case "crab":
			tier = 3;
			break;
		case "nameless":
			tier = 4;
			break;
		}
		return tier;
	}

	/// <summary>
	/// Rebuilds monsterTiers from the stored segs the same way RandomizePlayerData does: each
	/// replacement gets the tier of the first original it replaced. It expects an entry in
	/// playerRandSegs for every live seg.
	/// </summary>
	private static void FixMissingTiers(Player p)
	{
		GameLog.WriteLog("Randomizer Tier Fix initiated");
		MapEdit.map.Seg[] seg = MapMgr.map.layer[19].seg;
		monsterTiers = new Dictionary<string, int>();
		for (int i = 0; i < seg.Length; i++)
		{
			if (p.playerRandSegs[i].texture != string.Empty)
			{
				string originalTexture = seg[i].texture;
				string newTexture = p.playerRandSegs[i].texture;
				if (!monsterTiers.TryGetValue(newTexture, out var _))
				{
					int monsterTier = GetMonsterTier(originalTexture);
					monsterTiers.Add(newTexture, monsterTier);
				}
			}
		}
		p.monsterTiers = monsterTiers;
		GameLog.WriteLog("Randomizer Tier Fix Complete");
	}

	/// <summary>
	/// Monsters in a desecrated sanctuary keep their catalog health. Otherwise the tier of the spot
	/// the monster fills rescales its health, with special cases by name, and duo or trio bosses
	/// then lose 25% or 50%.
	/// </summary>
	public static float GetTierAdjustHp(Character c)
	{
		MonsterDef monsterDef = MonsterCatalog.catalog[c.monsterIdx];
		float hp = monsterDef.hp;
		if (c.sanctuaryIdx > -1 && MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx]?.desecrationFrame > 0f)
		{
			return hp;
		}
		int currentMonsterTier = GetCurrentMonsterTier(monsterDef.name);
		// gasface, tortured and betus return a fixed value per tier and skip all later scaling. A
		// tier without a value falls back to catalog health.
		switch (monsterDef.name)
		{
		case "gasface":
			return currentMonsterTier switch
			{
				0 => 30f, 
				1 => 80f, 
				2 => 125f, 
				3 => 165f, 
				4 => 200f, 
				_ => hp, 
			};
		case "tortured":
			return currentMonsterTier switch
			{
				1 => 75f, 
				2 => 105f, 
				3 => 130f, 
				_ => hp, 
			};
		case "betus":
			return currentMonsterTier switch
			{
				1 => 30f, 
				2 => 45f, 
				3 => 60f, 
				_ => hp, 
			};
		case "dread":
			if (GameStateManager.playthroughCount < 1)
			{
				hp = 600f;
			}
			break;
		case "deadking":
		case "deadknight":
		case "deadjudge":
			hp *= 2f;
			break;
		case "monsterwitch":
			// Scales by 1.35 and rounds to the nearest 50 through integer division: 1000 gives
			// 1375, 1375 / 50 = 27, and 27 * 50 = 1350.
			hp = (float)((int)(hp * 1.35f + 25f) / 50 * 50);
			break;
		case "monster":
			hp = (float)((int)(hp * 1.35f + 25f) / 50 * 50);
			break;
		}
		// Bosses at tiers 0 to 2 keep a fraction of their health plus a floor, and tiers 3 and 4
		// never lower it. A tier 2 boss with 3000 gets 3000 * 0.2 + 1200 = 1800. A tier of -1
		// matches no case and leaves health as it is.
		if (c.boss)
		{
			switch (currentMonsterTier)
			{
			case 0:
				hp = hp * 0.05f + 250f;
				break;
			case 1:
				hp = hp * 0.1f + 700f;
				break;
			case 2:
				hp = hp * 0.2f + 1200f;
				break;
			case 3:
			{
				float boosted = hp * 0.25f + 2250f;
				if (boosted > hp)
				{
					hp = boosted;
				}
				break;
			}
			case 4:
			{
				float boosted = hp * 0.3f + 2750f;
				if (boosted > hp)
				{
					hp = boosted;
				}
				break;
			}
			}
			// Enhanced later playthroughs add 2250 on top of the tier result.
			if (GameStateManager.playthroughCount > 0 && GameModeMgr.IsGameEnhanced())
			{
				hp += 2250f;
			}
		}
		else
		{
			// Non-bosses at tier 3 take the larger of the base and base * 0.4 + 185, so 200
			// becomes 265 while 500 stays 500. Tier 4 has no case here.
			switch (currentMonsterTier)
			{
			case 0:
				hp = hp * 0.05f + 20f;
				break;
			case 1:
				hp = hp * 0.1f + 25f;
				break;
			case 2:
				hp = hp * 0.25f + 80f;
				break;
			case 3:
			{
				float boosted = hp * 0.4f + 185f;
				if (boosted > hp)
				{
					hp = boosted;
				}
				break;
			}
			}
		}
		switch (monsterDef.name)
		{
		case "bat":
		case "blob":
		case "betus":
			hp *= 0.5f;
			break;
		case "dragon":
			if (currentMonsterTier <= 1)
			{
				hp *= 0.85f;
			}
			break;
		case "hangman":
		case "eyeball":
		case "deadjudge":
		case "monsterwitch":
		case "inquisitor":
			hp *= 0.85f;
			break;
		}
		// A duo boss is never also cut as a trio.
		if (duoBosses.Contains(monsterDef.name))
		{
			hp *= 0.75f;
		}
		else if (trioBosses.Contains(monsterDef.name))
		{
			hp *= 0.5f;
		}
		return hp;
	}

	/// <summary>
	/// Damage starts as attack / 100 and follows the same tier pattern as health. An attack of 200
	/// on a tier 2 boss gives 2 * 0.15 + 2.4 = 2.7.
	/// </summary>
	public static float GetTierAdjustDamage(Character c)
	{
		MonsterDef monsterDef = MonsterCatalog.catalog[c.monsterIdx];
		float damage = monsterDef.attack / 100f;
		if (c.sanctuaryIdx > -1 && MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx]?.desecrationFrame > 0f)
		{
			return damage;
		}
		int currentMonsterTier = GetCurrentMonsterTier(monsterDef.name);
		if (monsterDef.name == "dread")
		{
			damage = 1.25f;
		}
		if (c.boss)
		{
			switch (currentMonsterTier)
			{
			case 0:
				damage = damage * 0.05f + 0.9f;
				break;
			case 1:
				damage = damage * 0.1f + 1.4f;
				break;
			case 2:
				damage = damage * 0.15f + 2.4f;
				break;
			case 3:
			{
				float boosted = damage * 0.15f + 3.9f;
				if (boosted > damage)
				{
					damage = boosted;
				}
				break;
			}
			case 4:
			{
				float boosted = damage * 0.15f + 4.5f;
				if (boosted > damage)
				{
					damage = boosted;
				}
				break;
			}
			}
		}
		else
		{
			switch (currentMonsterTier)
			{
			case 0:
				damage = damage * 0.05f + 0.09f;
				break;
			case 1:
				damage = damage * 0.1f + 1.2f;
				break;
			case 2:
				damage = damage * 0.1f + 2.9f;
				break;
			case 3:
			{
				float boosted = damage * 0.15f + 3.6f;
				if (boosted > damage)
				{
					damage = boosted;
				}
				break;
			}
			}
		}
		return damage;
	}

	public static float GetTierAdjustSalt(Character c)
	{
		MonsterDef monsterDef = MonsterCatalog.catalog[c.monsterIdx];
		float salt = monsterDef.salt;
		if (c.sanctuaryIdx > -1 && MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx]?.desecrationFrame > 0f)
		{
			return salt;
		}
		int currentMonsterTier = GetCurrentMonsterTier(monsterDef.name);
		// Negative salt values are made positive before scaling.
		if (salt < 0f)
		{
			salt *= -1f;
		}
		// Bosses keep 15% of base salt, or 10% at tier 4, plus a fixed amount per tier. A base of
		// 2000 at tier 3 gives 300 + 20000 = 20300.
		if (c.boss)
		{
			switch (currentMonsterTier)
			{
			case 0:
				salt = salt * 0.15f + 1000f;
				break;
			case 1:
				salt = salt * 0.15f + 4500f;
				break;
			case 2:
				salt = salt * 0.15f + 12000f;
				break;
			case 3:
				salt = salt * 0.15f + 20000f;
				break;
			case 4:
				salt = salt * 0.1f + 55000f;
				break;
			}
		}
		else
		{
			switch (currentMonsterTier)
			{
			case 0:
				salt = salt * 0.1f + 30f;
				break;
			case 1:
				salt = salt * 0.15f + 75f;
				break;
			case 2:
				salt = salt * 0.2f + 150f;
				break;
			case 3:
			{
				float boosted = salt * 0.4f + 500f;
				if (boosted > salt)
				{
					salt = boosted;
				}
				break;
			}
			}
		}
		switch (monsterDef.name)
		{
		case "bat":
		case "blob":
		case "betus":
			salt *= 0.5f;
			break;
		case "dragon":
			if (currentMonsterTier <= 1)
			{
				salt *= 0.85f;
			}
			break;
		case "deadjudge":
		case "monsterwitch":
		case "inquisitor":
			salt *= 0.85f;
			break;
		}
		if (duoBosses.Contains(monsterDef.name))
		{
			salt *= 0.75f;
		}
		else if (trioBosses.Contains(monsterDef.name))
		{
			salt *= 0.5f;
		}
		return salt;
	}

	/// <summary>
	/// Reads the stored tier for a texture, sending ruinknight to ruinaxe and three names to a
	/// related texture's tier. Unknown names give -1. For the three mapped names, a missing key
	/// gives 0, because TryGetValue writes the default.
	/// </summary>
	public static int GetCurrentMonsterTier(string name)
	{
		if (name == "ruinknight")
		{
			name = "ruinaxe";
		}
		int result = -1;
		if (name == "gasface")
		{
			monsterTiers.TryGetValue("gasbag", out result);
		}
		else if (name == "tortured")
		{
			monsterTiers.TryGetValue("torturetree", out result);
		}
		else if (name == "betus")
		{
			monsterTiers.TryGetValue("bluetroll", out result);
		}
		else if (!monsterTiers.TryGetValue(name, out result))
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// The most bosses an arena can hold after the shuffle; unlisted textures get 1.
	/// </summary>
	public static int GetArenaSize(string bossTexture)
	{
		int size = 1;
		switch (bossTexture)
		{
		case "alchemist":
		case "broken":
		case "dread":
		case "gasbag":
		case "pirate":
		case "torturetree":
			size = 1;
			break;
		case "mummy":
		case "cutqueen":
		case "nameless":
		case "fauxjester":
		case "inquisitor":
			size = 2;
			break;
		case "cloak":
		case "dragon":
		case "squiddragon":
		case "hippogriff":
		case "deadknight":
		case "bull":
		case "clay":
		case "lakewitch":
		case "monster":
		case "ruinaxe":
		case "butterfly":
			size = 3;
			break;
		}
		return size;
	}
}
