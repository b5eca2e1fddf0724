/*
 * Loads one character definition per character type from .zsx data files and exposes them through
 * static arrays indexed by the DEF_ constants. Read loads a classic and an enhanced definition for
 * each name, and reuses the classic definition in any slot whose enhanced file fails to load.
 * After loading, charDefList and enhancedList refer to the same enhanced array and classicList
 * holds the classic one, so code reading charDefList gets enhanced data. Init must run before any
 * list is read, since all three stay null until Read assigns them.
 */
using ProjectTower.character;
using xCharEdit;
using xCharEdit.Character;
namespace ProjectTower.character.def {
	public class CharDefMgr {

        // containers
        public static CharDef[] charDefList;
        /// <summary>
        /// Holds the classic-folder definitions once Read finishes; it is the array charDefList
        /// pointed at while loading.
        /// </summary>
        public static CharDef[] classicList;
        /// <summary>
        /// Every slot is filled after Read: a slot whose enhanced file failed holds the same
        /// CharDef object as the matching classicList slot.
        /// </summary>
        public static CharDef[] enhancedList;
        
        // definitions
        public const int DEF_MALE = 0;
        /// <summary>
        /// Each DEF_ value is an index into the lists and must equal the position of its name in
        /// Read's names array; for example DEF_DROWNED = 1 picks "drowned", and DEF_MALE = 0 picks
        /// "skin".
        /// </summary>
        public const int DEF_DROWNED = 1;
        public const int DEF_SOLDIER = 2;
        public const int DEF_BULL = 3;
        public const int DEF_DREAD = 4;
        public const int DEF_CHEST = 5;
        public const int DEF_DOG = 6;
        public const int DEF_SWITCH = 7;
        public const int DEF_KNIGHT = 8;
        public const int DEF_WRAITH = 9;
        public const int DEF_BLOB = 10;
        public const int DEF_CUT_QUEEN = 11;
        public const int DEF_OGRE = 12;
        public const int DEF_SORCEROR = 13;
        public const int DEF_BAT = 14;
        public const int DEF_GOLEM = 15;
        public const int DEF_XBOW_TRAP = 16;
        public const int DEF_TRIPWIRE = 17;
        public const int DEF_ROPE_TRAP = 18;
        public const int DEF_RAKE_TRAP = 19;
        public const int DEF_LEVIATHAN = 20;
        public const int DEF_DRAGON = 21;
        public const int DEF_FIEND = 22;
        public const int DEF_CRUSHER = 23;
        public const int DEF_HAWK = 24;
        public const int DEF_GAOLER = 25;
        public const int DEF_PHANTASM = 26;
        public const int DEF_IMP = 27;
        public const int DEF_ALCHEMIST = 28;
        public const int DEF_TORTURE_TREE = 29;
        public const int DEF_TORTURED = 30;
        public const int DEF_FLAME_JET = 31;
        public const int DEF_POISON_ROCK = 32;
        public const int DEF_CRAB = 33;
        public const int DEF_PIRATE = 34;
        public const int DEF_OBELISK = 35;
        public const int DEF_ZOMBIE = 36;
        public const int DEF_ZOMBOW = 37;
        public const int DEF_BROKEN = 38;
        public const int DEF_SACK = 39;
        public const int DEF_SKULL = 40;
        public const int DEF_WITCH = 41;
        public const int DEF_GASBAG = 42;
        public const int DEF_GASFACE = 43;
        public const int DEF_LAKE_WITCH = 44;
        public const int DEF_SPIDER = 45;
        public const int DEF_MARAUDER = 46;
        public const int DEF_HIPPOGRIFF = 47;
        public const int DEF_GHOST = 48;
        public const int DEF_PIRANHA = 49;
        public const int DEF_UNICORN = 50;
        public const int DEF_LITTLECORN = 51;
        public const int DEF_POISONSPIN = 52;
        public const int DEF_LICH = 53;
        public const int DEF_CLAY = 54;
        public const int DEF_JESTER = 55;
        public const int DEF_STONE_TRIP = 56;
        public const int DEF_LIT_TRAP = 57;
        public const int DEF_MUMMY = 58;
        public const int DEF_TROLL = 59;
        public const int DEF_BLUETROLL = 60;
        public const int DEF_BETUS = 61;
        public const int DEF_INQUISITOR = 62;
        public const int DEF_SPLIT = 63;
        public const int DEF_GUARDIAN = 64;
        public const int DEF_GOLD_ARCHER = 65;
        public const int DEF_GUARD_MAGE = 66;
        public const int DEF_HANGMAN = 67;
        public const int DEF_CAT = 68;
        public const int DEF_SCARECROW = 69;
        public const int DEF_EYEBALL = 70;
        public const int DEF_HORSEMAN = 71;
        public const int DEF_HORSEKNIGHT = 72;
        public const int DEF_EYE_SCORPION = 73;
        public const int DEF_SQUIDFACE = 74;
        public const int DEF_MONSTER = 75;
        public const int DEF_MONSTER_WITCH = 76;
        public const int DEF_ANGLER = 77;
        public const int DEF_BOULDER_TRAP = 78;
        public const int DEF_ARMS = 79;
        public const int DEF_CROW = 80;
        public const int DEF_SALTBAT = 81;
        public const int DEF_RUIN_AXE = 82;
        public const int DEF_RUIN_GHOST = 83;
        public const int DEF_RUIN_KNIGHT = 84;
        public const int DEF_TAP_UNICORN = 85;
        public const int DEF_GREEN_SPIDER = 86;
        public const int DEF_CULT = 87;
        public const int DEF_STONE_SOUL = 88;
        public const int DEF_CRYPT_KEEPER = 89;
        public const int DEF_SQUIDDRAGON = 90;
        public const int DEF_DOLL = 91;
        public const int DEF_NAMELESS = 92;
        public const int DEF_NIGHTMARE = 93;
        public const int DEF_HORSEHEAD = 94;
        public const int DEF_HEADHORSE = 95;
        public const int DEF_CLOAK = 96;
        public const int DEF_BUTTERFLY = 97;
        public const int DEF_DEADLORD = 98;
        public const int DEF_DEADJUDGE = 99;
        public const int DEF_KNIGHT_WHITE = 100;
        public const int DEF_BIRDY = 101;
        public const int DEF_SQUIDMIMIC = 102;
        /// <summary>
        /// Equals the 103 entries in names, but Read sizes its arrays from names.Length instead, so
        /// this count and that array have to be kept in step by hand.
        /// </summary>
        public const int TOTAL_DEFS = 103;

        /// <summary>
        /// Calling this again rebuilds all three lists with new CharDef objects, so references
        /// taken from the old arrays stay on the old ones.
        /// </summary>
        public static void Init() {
            Read();
        }

        public static void Read() {
			// The order of these names sets each definition's index, and each name becomes the
			// file stem under both the classic and enhanced data folders.
			string[] names = {
				"skin", "drowned", "soldier", "bull", "dread", "chest", "dog", "switch", "knight",
				"wraith", "blob", "cutqueen", "ogre", "sorceror", "bat", "golem", "xbowtrap", 
				"tripwire", "ropetrap", "raketrap", "leviathan", "dragon", "fiend", "crusher",
				"hawk", "gaoler", "phantasm", "imp", "alchemist", "torturetree", "tortured", 
				"flamejet", "poisonrock", "crab", "pirate", "obelisk", "zombie", "zombow", "broken",
				"sack", "skull", "witch", "gasbag", "gasface", "lakewitch", "spider", "marauder",
				"hippogriff", "ghost", "piranha", "unicorn", "littlecorn", "poisonspin", "lich",
				"clay", "jester", "stonetrip", "littrap", "mummy", "troll", "bluetroll", "betus",
				"inquisitor", "split", "guardian", "gold_archer", "guardmage", "hangman", "cat",
				"scarecrow", "eyeball", "horseman", "horseknight", "eyescorpion", "squidface",
				"monster", "monsterwitch", "angler", "bouldertrap", "arms", "crow", "saltbat",
				"ruinaxe", "ruinghost", "ruinknight", "tapunicorn", "greenspider", "cult", "stonesoul",
				"cryptkeeper", "squiddragon", "doll", "nameless", "nightmare", "horsehead", "headhorse",
				"cloak", "butterfly", "deadlord", "deadjudge", "knight_white", "birdy", "squidmimic"
			};
			// charDefList briefly holds the classic definitions here; the two assignments at the
			// end of Read hand this array to classicList.
			charDefList = new CharDef[names.Length];
			enhancedList = new CharDef[names.Length];
			for (int i = 0; i < names.Length; ++i) {
				// The classic load sits outside the try, so a failure here leaves Read by
				// exception and the final reassignment of the lists never happens.
				charDefList[i] = new CharDef("character/data/classic/" + names[i] + ".zsx");
				try {
					enhancedList[i] = new CharDef("character/data/enhanced/" + names[i] + ".zsx");
				} catch {
					// Falling back to the classic definition keeps the enhanced list free of null
					// slots; e.g. if enhanced/bat.zsx cannot be loaded, enhancedList[14] is
					// charDefList[14].
					enhancedList[i] = charDefList[i];
				}
            }
			// classicList must take the classic array before the next line overwrites charDefList,
			// or that array would no longer be reachable.
			classicList = charDefList;
			// From here charDefList and enhancedList are the same array object, so a write through
			// either name is seen through the other.
			charDefList = enhancedList;
        }
	};
};
