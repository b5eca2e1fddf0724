/*
 * Declares the trigger identifiers 0 through 247 as integer constants, alongside a table of
 * display labels indexed by those same values, so that names[id] yields the label for any
 * identifier. Nothing is computed at run time: each constant equals the position of its label in
 * names, and TOTAL_TRIGGERS, 248, is both one past the last identifier and the table's length. The
 * two lists carry no link besides matching order, so they must be edited together; a value moved
 * in one without the other silently pairs a trigger with the wrong label.
 */
using System;

namespace xCharEdit {
	/// <summary>
	/// Holds only constants and one static array, so it carries no per-instance state. The
	/// identifiers are dense, with no gaps or repeats from 0 to 247, so a loop from 0 to
	/// TOTAL_TRIGGERS - 1 visits each trigger exactly once and can read its label straight from
	/// names.
	/// </summary>
	public class Triggers {
		/// <summary>
		/// Rows pack four constants each; only the assigned value matters to names, not the
		/// constant's place in a row, so rows can be rearranged freely but a value cannot change
		/// unless its label moves too. Example: TRIGGER_SLASH_HEAVY is 2, so names[2] reads "slash
		/// heavy".
		/// </summary>
		public const int TRIGGER_SLASH_LIGHT           =   0;  public const int TRIGGER_SLASH_MED               =   1;  public const int TRIGGER_SLASH_HEAVY             =   2;  public const int TRIGGER_SLASH_UPPER             =   3;
		/// <summary>
		/// Values 7 to 10 form the grab group. TRIGGER_GRABB_JHIT at 8 is labelled "grab jhit", so
		/// a label need not spell its constant's name, and matching label text against constant
		/// names can miss entries.
		/// </summary>
		public const int TRIGGER_SLASH_SLAM            =   4;  public const int TRIGGER_SLASH_BLAST             =   5;  public const int TRIGGER_SPRAY                   =   6;  public const int TRIGGER_GRABBED_ORIG           =   7;
		public const int TRIGGER_GRABB_JHIT            =   8;  public const int TRIGGER_GRABB_JMID              =   9;  public const int TRIGGER_GRABB_JFALL             =  10;  public const int TRIGGER_SMOKE                  =  11;
		public const int TRIGGER_SMOKE_RING            =  12;  public const int TRIGGER_ARROW                   =  13;  public const int TRIGGER_STEP                    =  14;  public const int TRIGGER_MEGASMASH               =  15;
		/// <summary>
		/// From 19 to 34 each weapon takes two adjacent values, slash first and slashback right
		/// after, in the order sword, dagger, halberd, axe, greatsword, greataxe, greathammer,
		/// mace. With the weapon index k counted from 0, slash is 19 + 2k and slashback 20 + 2k;
		/// axe is k = 3, giving 25 and 26. Their labels use "S" and "SB" before the weapon.
		/// </summary>
		public const int TRIGGER_SPELL                 =  16;  public const int TRIGGER_SWORD_STAB              =  17;  public const int TRIGGER_MEGASTAB                =  18;  public const int TRIGGER_SLASH_SWORD             =  19;
		public const int TRIGGER_SLASHBACK_SWORD       =  20;  public const int TRIGGER_SLASH_DAGGER            =  21;  public const int TRIGGER_SLASHBACK_DAGGER        =  22;  public const int TRIGGER_SLASH_HALBERD           =  23;
		public const int TRIGGER_SLASHBACK_HALBERD     =  24;  public const int TRIGGER_SLASH_AXE               =  25;  public const int TRIGGER_SLASHBACK_AXE           =  26;  public const int TRIGGER_SLASH_GREATSWORD        =  27;
		public const int TRIGGER_SLASHBACK_GREATSWORD  =  28;  public const int TRIGGER_SLASH_GREATAXE          =  29;  public const int TRIGGER_SLASHBACK_GREATAXE      =  30;  public const int TRIGGER_SLASH_GREATHAMMER       =  31;
		/// <summary>
		/// The paired block ends with mace at 33 and 34, and 35 returns to single triggers, so
		/// spear and whip have no slash or slashback pair here. 19 + 2k is only valid for k from 0
		/// to 7.
		/// </summary>
		public const int TRIGGER_SLASHBACK_GREATHAMMER =  32;  public const int TRIGGER_SLASH_MACE              =  33;  public const int TRIGGER_SLASHBACK_MACE          =  34;  public const int TRIGGER_SPELL_BUILD             =  35;
		public const int TRIGGER_SPEAR_STAB            =  36;  public const int TRIGGER_KICK                    =  37;  public const int TRIGGER_MINISTEP                =  38;  public const int TRIGGER_WHIP                   =  39;
		/// <summary>
		/// From 40 to 55 the same eight weapons repeat as strong and strongback pairs, strong at 40
		/// + 2k and strongback at 41 + 2k, labelled "St" and "StB". Greathammer is k = 6, giving 52
		/// and 53; spear and whip follow at 56 and 57 as single strong entries without a back
		/// partner.
		/// </summary>
		public const int TRIGGER_STRONG_SWORD          =  40;  public const int TRIGGER_STRONGBACK_SWORD        =  41;  public const int TRIGGER_STRONG_DAGGER          =  42;  public const int TRIGGER_STRONGBACK_DAGGER      =  43;
		public const int TRIGGER_STRONG_HALBERD        =  44;  public const int TRIGGER_STRONGBACK_HALBERD      =  45;  public const int TRIGGER_STRONG_AXE             =  46;  public const int TRIGGER_STRONGBACK_AXE         =  47;
		public const int TRIGGER_STRONG_GREATSWORD     =  48;  public const int TRIGGER_STRONGBACK_GREATSWORD   =  49;  public const int TRIGGER_STRONG_GREATAXE        =  50;  public const int TRIGGER_STRONGBACK_GREATAXE    =  51;
		public const int TRIGGER_STRONG_GREATHAMMER    =  52;  public const int TRIGGER_STRONGBACK_GREATHAMMER  =  53;  public const int TRIGGER_STRONG_MACE            =  54;  public const int TRIGGER_STRONGBACK_MACE        =  55;
		/// <summary>
		/// From 58 up to 66 the values are single triggers with no weapon pattern, so no offset
		/// arithmetic applies to them.
		/// </summary>
		public const int TRIGGER_STRONG_SPEAR          =  56;  public const int TRIGGER_STRONG_WHIP             =  57;  public const int TRIGGER_CRASH                  =  58;  public const int TRIGGER_BIG_CRASH               =  59;
		public const int TRIGGER_SALT                  =  60;  public const int TRIGGER_BACKSLIDE_CRASH         =  61;  public const int TRIGGER_BACK_BACKSLIDE_CRASH   =  62;  public const int TRIGGER_BITE                   =  63;
		/// <summary>
		/// The slashbit family at 67 to 76 covers ten weapons in one consecutive run: the eight
		/// above, then spear and whip. Each is 67 plus the weapon index, so spear, index 8, is 75;
		/// labels use "Slsb" before the weapon. Later ten-weapon families use this same order.
		/// </summary>
		public const int TRIGGER_MEGABITE              =  64;  public const int TRIGGER_BARGE                   =  65;  public const int TRIGGER_BOTTLE                  =  66;  public const int TRIGGER_SLASHBIT_SWORD          =  67;
		public const int TRIGGER_SLASHBIT_DAGGER       =  68;  public const int TRIGGER_SLASHBIT_HALBERD       =  69;  public const int TRIGGER_SLASHBIT_AXE          =  70;
		public const int TRIGGER_SLASHBIT_GREATSWORD   =  71;  public const int TRIGGER_SLASHBIT_GREATAXE      =  72;  public const int TRIGGER_SLASHBIT_GREATHAMMER    =  73;  public const int TRIGGER_SLASHBIT_MACE         =  74;
		/// <summary>
		/// After the slashbit run ends at 76, single triggers resume from 77, beginning with the
		/// nova source and blast pair.
		/// </summary>
		public const int TRIGGER_SLASHBIT_SPEAR        =  75;  public const int TRIGGER_SLASHBIT_WHIP   =  76;  public const int TRIGGER_NOVA_SOURCE              =  77;  public const int TRIGGER_NOVA_BLAST               =  78;
		public const int TRIGGER_SLIME_STRIKE          =  79;  public const int TRIGGER_SWORD_RING          =  80;  public const int TRIGGER_POISON_BARF            =  81;  public const int TRIGGER_AXE_LOB           =  82;
		public const int TRIGGER_ITEM_THROW            =  83;  public const int TRIGGER_SORCERY_SOURCE      =  84;  public const int TRIGGER_SORCERY_ZAP            =  85;  public const int TRIGGER_BAT_BITE           =  86;
		public const int TRIGGER_SHORT_SMASH           =  87;  public const int TRIGGER_DRAGON_FLAME        =  88;  public const int TRIGGER_DRAGON_TAIL            =  89;  public const int TRIGGER_CRUSHER_RISE       =  90;
		public const int TRIGGER_CRUSHER_FALL          =  91;  public const int TRIGGER_CRYSTAL_CRUSH       =  92;  public const int TRIGGER_SCYTHE_RING           =  93;  public const int TRIGGER_STATIONARY_SCYTHE =  94;
		/// <summary>
		/// The six torture victim entries occupy 98 to 103 in numeric order, so victim n is
		/// TRIGGER_TORTURE_VIC_1 + (n - 1); n = 4 gives 101, labelled "TortureVic 4".
		/// </summary>
		public const int TRIGGER_POTS_FIRE             =  95;  public const int TRIGGER_POTS_POISON         =  96;  public const int TRIGGER_POTS_AUX               =  97;  public const int TRIGGER_TORTURE_VIC_1     =  98;
		public const int TRIGGER_TORTURE_VIC_2         =  99;  public const int TRIGGER_TORTURE_VIC_3       = 100;  public const int TRIGGER_TORTURE_VIC_4         = 101;  public const int TRIGGER_TORTURE_VIC_5      = 102;
		public const int TRIGGER_TORTURE_VIC_6         = 103;  public const int TRIGGER_TORTURE_HOOK        = 104;  public const int TRIGGER_FLAMEJET_CHARGE       = 105;  public const int TRIGGER_FLAMEJET_FLAME      = 106;
		public const int TRIGGER_TORTUREBLAST_BUILD    = 107;  public const int TRIGGER_TORTUREBLAST_BLAST  = 108;  public const int TRIGGER_POISON_DART         = 109;  public const int TRIGGER_BLUNDER_SHOOT      = 110;
		public const int TRIGGER_BLUNDER_RAIN          = 111;  public const int TRIGGER_PICKUP_GLOW         = 112;  public const int TRIGGER_FIRE_BITE             = 113;  public const int TRIGGER_LIT_BUILD           = 114;
		/// <summary>
		/// TRIGGER_LIT_ATTACK at 115 is labelled "Lit Zap", another case where the display label
		/// differs from the constant's name.
		/// </summary>
		public const int TRIGGER_LIT_ATTACK            = 115;  public const int TRIGGER_LIT_GLOBE           = 116;  public const int TRIGGER_GAS_FACE              = 117;  public const int TRIGGER_POISON_FIRE        = 118;
		public const int TRIGGER_POISON_DAGGER         = 119;  public const int TRIGGER_WITCH_BUILD         = 120;  public const int TRIGGER_WITCH_BLAST           = 121;  public const int TRIGGER_WITCH_ZAP           = 122;
		/// <summary>
		/// Two ten-weapon families follow back to back: strongbit at 123 to 132, labelled "Strb",
		/// and upper at 133 to 142, labelled "Uppr", both in the slashbit order. Example:
		/// TRIGGER_UPPER_SWORD + 3 = 136, which is TRIGGER_UPPER_AXE.
		/// </summary>
		public const int TRIGGER_STRONGBIT_SWORD       = 123;  public const int TRIGGER_STRONGBIT_DAGGER      = 124;  public const int TRIGGER_STRONGBIT_HALBERD     = 125;  public const int TRIGGER_STRONGBIT_AXE         = 126;
		public const int TRIGGER_STRONGBIT_GREATSWORD  = 127;  public const int TRIGGER_STRONGBIT_GREATAXE    = 128;  public const int TRIGGER_STRONGBIT_GREATHAMMER  = 129;  public const int TRIGGER_STRONGBIT_MACE       = 130;
		public const int TRIGGER_STRONGBIT_SPEAR       = 131;  public const int TRIGGER_STRONGBIT_WHIP         = 132;  public const int TRIGGER_UPPER_SWORD           = 133;  public const int TRIGGER_UPPER_DAGGER          = 134;
		public const int TRIGGER_UPPER_HALBERD         = 135;  public const int TRIGGER_UPPER_AXE             = 136;  public const int TRIGGER_UPPER_GREATSWORD       = 137;  public const int TRIGGER_UPPER_GREATAXE        = 138;
		public const int TRIGGER_UPPER_GREATHAMMER     = 139;  public const int TRIGGER_UPPER_MACE            = 140;  public const int TRIGGER_UPPER_SPEAR           = 141;  public const int TRIGGER_UPPER_WHIP           = 142;
		/// <summary>
		/// TRIGGER_SLASH_POISON and TRIGGER_SLASHBACK_POISON at 146 and 147 share the "S" and "SB"
		/// label prefixes of the 19 to 34 pairs but lie outside that block, so 19 + 2k never
		/// reaches them.
		/// </summary>
		public const int TRIGGER_LAVA_BARF             = 143;  public const int TRIGGER_FIRE_ARROW            = 144;  public const int TRIGGER_POISON_ARROW          = 145;  public const int TRIGGER_SLASH_POISON          = 146;
		public const int TRIGGER_SLASHBACK_POISON      = 147;  public const int TRIGGER_BOLT                  = 148;  public const int TRIGGER_FIRE_BOLT            = 149;  public const int TRIGGER_POISON_BOLT           = 150;
		public const int TRIGGER_GRIFFBLAST_BUILD      = 151;  public const int TRIGGER_GRIFFBLAST_BLAST     = 152;  public const int TRIGGER_MEGAPOISONSTAB        = 153;  public const int TRIGGER_DARK_GLOW             = 154;
		public const int TRIGGER_DARK_SLASH            = 155;  public const int TRIGGER_FLAME_BUILD          = 156;  public const int TRIGGER_FIREBALL              = 157;  public const int TRIGGER_FIRESTORM            = 158;
		public const int TRIGGER_FIRE_BLADES           = 159;  public const int TRIGGER_FIRE_BLADETRAPS      = 160;  public const int TRIGGER_STOMP                 = 161;  public const int TRIGGER_EGG                 = 162;
		/// <summary>
		/// RAG_LOCK_START and RAG_LOCK_END at 165 and 166 lack the TRIGGER_ prefix, yet they sit in
		/// the same dense sequence, have labels at those indexes and are counted in TOTAL_TRIGGERS.
		/// </summary>
		public const int TRIGGER_FLINTLOCK             = 163;  public const int TRIGGER_INQ_HOOK             = 164;  public const int RAG_LOCK_START                = 165;  public const int RAG_LOCK_END                = 166;
		public const int TRIGGER_GOLD_ARROW            = 167;  public const int TRIGGER_HOLY_SOURCE          = 168;  public const int TRIGGER_HOLY_ZAP               = 169;  public const int TRIGGER_DESECRATION_GLOW     = 170;
		/// <summary>
		/// TRIGGER_NOOSE at 171 is labelled "Noose Start", while 172 keeps its own name, "Noose
		/// Straight".
		/// </summary>
		public const int TRIGGER_NOOSE                 = 171;  public const int TRIGGER_NOOSE_STRAIGHT       = 172;  public const int TRIGGER_HORSE_TRAMPLE         = 173;  public const int TRIGGER_HORSE_FALL           = 174;
		public const int TRIGGER_CANDLE                = 175;  public const int TRIGGER_PRIEST_TRAPS         = 176;  public const int TRIGGER_BOULDER               = 177;  public const int TRIGGER_ARM_LOB                = 178;
		public const int TRIGGER_RUIN_AXE_THROW        = 179;  public const int TRIGGER_RUIN_AXE_SWIPE       = 180;  public const int TRIGGER_GHOST_BUILD           = 181;  public const int TRIGGER_GHOST_ZAP              = 182;
		public const int TRIGGER_FAST_MEGASMASH        = 183;  public const int TRIGGER_CLAY_FIST            = 184;  public const int TRIGGER_GAS_BLAST             = 185;  public const int TRIGGER_DEVOUR_GRAB            = 186;
		public const int TRIGGER_SPEAR_SPIN            = 187;  public const int TRIGGER_STONE_BLAST          = 188;  public const int TRIGGER_PUNCH                 = 189;  public const int TRIGGER_UPPERCUT             = 190;
		public const int TRIGGER_BLUEDRAGON_FIRE       = 191;  public const int TRIGGER_BLUEZAP_BUILD        = 192;  public const int TRIGGER_BLUEZAP_ZAP           = 193;  public const int TRIGGER_BLUEZAP_NOVA          = 194;
		public const int TRIGGER_NIGHTMARE_SCREAM      = 195;  public const int TRIGGER_NAMEBLADE            = 196;  public const int TRIGGER_NAMEVOID              = 197;  public const int TRIGGER_NAMEVOIDZAP          = 198;
		public const int TRIGGER_BITEGRAB              = 199;  public const int TRIGGER_SLIME_GRAB           = 200;  public const int TRIGGER_STAKEBITS             = 201;  public const int TRIGGER_STAKEFALL             = 202;
		/// <summary>
		/// The slam family runs from 205 to 214 in the ten-weapon order, so 205 + 9 = 214 is
		/// TRIGGER_SLAM_WHIP. Labels use the full word "Slam".
		/// </summary>
		public const int TRIGGER_CLOAK_BLADES          = 203;  public const int TRIGGER_WORD_SPELL           = 204;  public const int TRIGGER_SLAM_SWORD            = 205;  public const int TRIGGER_SLAM_DAGGER            = 206;
		public const int TRIGGER_SLAM_HALBERD          = 207;  public const int TRIGGER_SLAM_AXE             = 208;  public const int TRIGGER_SLAM_GREATSWORD       = 209;  public const int TRIGGER_SLAM_GREATAXE        = 210;
		public const int TRIGGER_SLAM_GREATHAMMER      = 211;  public const int TRIGGER_SLAM_MACE            = 212;  public const int TRIGGER_SLAM_SPEAR           = 213;  public const int TRIGGER_SLAM_WHIP             = 214;
		public const int TRIGGER_BRANDED_BURN          = 215;  public const int TRIGGER_BRANDED_FLASH         = 216;  public const int TRIGGER_POTS_LIT             = 217;  public const int TRIGGER_STRONG_PUNCH           = 218;
		/// <summary>
		/// The blast family at 219 to 228 repeats the ten-weapon order, labelled "Blast". It is
		/// separated from the slam block by the single triggers 215 to 218, so the families are not
		/// contiguous with each other, and an offset must start from each family's own sword value.
		/// </summary>
		public const int TRIGGER_BLAST_SWORD           = 219;  public const int TRIGGER_BLAST_DAGGER          = 220;  public const int TRIGGER_BLAST_HALBERD       = 221;  public const int TRIGGER_BLAST_AXE           = 222;
		public const int TRIGGER_BLAST_GREATSWORD      = 223;  public const int TRIGGER_BLAST_GREATAXE      = 224;  public const int TRIGGER_BLAST_GREATHAMMER    = 225;  public const int TRIGGER_BLAST_MACE         = 226;
		public const int TRIGGER_BLAST_SPEAR           = 227;  public const int TRIGGER_BLAST_WHIP          = 228;  public const int TRIGGER_MEGASMASH_TALL        = 229;  public const int TRIGGER_DAGGER_SPIN          = 230;
		public const int TRIGGER_BLOOD_POT             = 231;  public const int TRIGGER_WITCH_LASERS       = 232;  public const int TRIGGER_WITCH_AURA          = 233;  public const int TRIGGER_GLOW_DAGGER_ARRAY     = 234;
		public const int TRIGGER_SHIELD_SMASH          = 235;  public const int TRIGGER_TORTURE_SMASH      = 236;  public const int TRIGGER_MAGIC_STAR_SLASH  = 237;  public const int TRIGGER_MAGIC_STAR_ARROWS     = 238;
		public const int TRIGGER_MAGIC_STARFALL        = 239;  public const int TRIGGER_BLOODSPLOSION      = 240;  public const int TRIGGER_SMITHHAMMER       = 241;  public const int TRIGGER_CHEMISTHAND         = 242;
		public const int TRIGGER_DOUBLE_MEGASMASH      = 243;  public const int TRIGGER_STUMP_BLOOD        = 244;  public const int TRIGGER_CRITICAL_WHIP    = 245;  public const int TRIGGER_WHIP_STRONG           = 246;
		/// <summary>
		/// TRIGGER_FIST_KICKFLIP at 247 is the last identifier, and TOTAL_TRIGGERS is 248, one past
		/// it, matching the number of labels. A new trigger appended at the end takes 248, raises
		/// TOTAL_TRIGGERS to 249 and needs its label after "Fist Kickflip". Inserting one mid-list
		/// instead renumbers every later constant, and each of their labels has to shift with it.
		/// </summary>
		public const int TRIGGER_FIST_KICKFLIP         = 247;  public const int TOTAL_TRIGGERS            = 248;



		/// <summary>
		/// Indexed by trigger value: 62 rows of four labels give 248 entries, indexes 0 to 247,
		/// each row tagged with the index of its first entry. A value below 0 or at or above
		/// TOTAL_TRIGGERS throws IndexOutOfRangeException on lookup. The trailing comma after the
		/// last label is legal in a C# array initializer and adds no element. Labels are short
		/// display text, with the abbreviated family prefixes noted at the constants.
		/// </summary>
		public static string[] names = new string[] {
			/* 000 */ "slash light", /* 001 */ "slash med", /* 002 */ "slash heavy", /* 003 */ "slash upper",
			/* 004 */ "slash slam", /* 005 */ "slash blast", /* 006 */ "spray", /* 007 */ "grabbed orig",
			/* 008 */ "grab jhit", /* 009 */ "grab jmid", /* 010 */ "grab jfall", /* 011 */ "smoke",
			/* 012 */ "smokering", /* 013 */ "arrow", /* 014 */ "step", /* 015 */ "megasmash",
			/* 016 */ "spell", /* 017 */ "sword stab", /* 018 */ "megastab", /* 019 */ "S Sword",
			/* 020 */ "SB Sword", /* 021 */ "S Dagger", /* 022 */ "SB Dagger", /* 023 */ "S Halberd",
			/* 024 */ "SB Halberd", /* 025 */ "S Axe", /* 026 */ "SB Axe", /* 027 */ "S Greatsword",
			/* 028 */ "SB Greatsword", /* 029 */ "S Greataxe", /* 030 */ "SB Greataxe", /* 031 */ "S Greathammer",
			/* 032 */ "SB Greathammer", /* 033 */ "S Mace", /* 034 */ "SB Mace", /* 035 */ "Spell Build",
			/* 036 */ "Spear Stab", /* 037 */ "Kick", /* 038 */ "mini step", /* 039 */ "Whip",
			/* 040 */ "St Sword", /* 041 */ "StB Sword", /* 042 */ "St Dagger", /* 043 */ "StB Dagger",
			/* 044 */ "St Halberd", /* 045 */ "StB Halberd", /* 046 */ "St Axe", /* 047 */ "StB Axe",
			/* 048 */ "St Greatsword", /* 049 */ "StB Greatsword", /* 050 */ "St Greataxe", /* 051 */ "StB Greataxe",
			/* 052 */ "St Greathammer", /* 053 */ "StB Greathammer", /* 054 */ "St Mace", /* 055 */ "StB Mace",
			/* 056 */ "St Spear", /* 057 */ "St Whip", /* 058 */ "Crash", /* 059 */ "Big Crash",
			/* 060 */ "Salt", /* 061 */ "BS Crash", /* 062 */ "BBS Crash", /* 063 */ "Bite",
			/* 064 */ "Megabite", /* 065 */ "Barge", /* 066 */ "Bottle", /* 067 */ "Slsb Sword",
			/* 068 */ "Slsb Dagger", /* 069 */ "Slsb Halberd", /* 070 */ "Slsb Axe", /* 071 */ "Slsb Greatsword",
			/* 072 */ "Slsb Greataxe", /* 073 */ "Slsb Greathammer", /* 074 */ "Slsb Mace", /* 075 */ "Slsb Spear",
			/* 076 */ "Slsb Whip", /* 077 */ "Nova Source", /* 078 */ "Nova Blast", /* 079 */ "Slime Strike",
			/* 080 */ "Sword Ring", /* 081 */ "Poison Barf", /* 082 */ "Axe lob", /* 083 */ "Item Throw",
			/* 084 */ "Sorcery Source", /* 085 */ "Sorcery Zap", /* 086 */ "Bat Bite", /* 087 */ "Short megasmash",
			/* 088 */ "Dragon Flame", /* 089 */ "Dragon Tail", /* 090 */ "Crusher rise", /* 091 */ "Crusher fall",
			/* 092 */ "Crystal Crush", /* 093 */ "Scythe ring", /* 094 */ "Stationary Scythe", /* 095 */ "Pots Fire",
			/* 096 */ "Pots Poison", /* 097 */ "Pots Aux", /* 098 */ "TortureVic 1", /* 099 */ "TortureVic 2",
			/* 100 */ "TortureVic 3", /* 101 */ "TortureVic 4", /* 102 */ "TortureVic 5", /* 103 */ "TortureVic 6",
			/* 104 */ "Torture hook", /* 105 */ "Flamejet Charge", /* 106 */ "Flamejet Flame", /* 107 */ "Tortureblast Build",
			/* 108 */ "Tortureblast Blast", /* 109 */ "Poison Dart", /* 110 */ "Blundershoot", /* 111 */ "Blunderrain",
			/* 112 */ "Pickup Glow", /* 113 */ "Fire Bite", /* 114 */ "Lit Build", /* 115 */ "Lit Zap",
			/* 116 */ "Lit Globe", /* 117 */ "Gas Face", /* 118 */ "Poisonfire", /* 119 */ "Poison Dagger",
			/* 120 */ "Witchbuild", /* 121 */ "Witchblast", /* 122 */ "Witchzap", /* 123 */ "Strb Sword",
			/* 124 */ "Strb Dagger", /* 125 */ "Strb Halberd", /* 126 */ "Strb Axe", /* 127 */ "Strb Greatsword",
			/* 128 */ "Strb Greataxe", /* 129 */ "Strb Greathammer", /* 130 */ "Strb Mace", /* 131 */ "Strb Spear",
			/* 132 */ "Strb Whip", /* 133 */ "Uppr Sword", /* 134 */ "Uppr Dagger", /* 135 */ "Uppr Halberd",
			/* 136 */ "Uppr Axe", /* 137 */ "Uppr Greatsword", /* 138 */ "Uppr Greataxe", /* 139 */ "Uppr Greathammer",
			/* 140 */ "Uppr Mace", /* 141 */ "Uppr Spear", /* 142 */ "Uppr Whip", /* 143 */ "Lava barf",
			/* 144 */ "Fire Arrow", /* 145 */ "Poison Arrow", /* 146 */ "S Poison", /* 147 */ "SB Poison",
			/* 148 */ "Bolt", /* 149 */ "Fire bolt", /* 150 */ "Poison Bolt", /* 151 */ "Griffblast build",
			/* 152 */ "Griffblast blast", /* 153 */ "Megapoisonstab", /* 154 */ "Dark Glow", /* 155 */ "Dark Slash",
			/* 156 */ "Flame Build", /* 157 */ "Fireball", /* 158 */ "Firestorm", /* 159 */ "Fireblades",
			/* 160 */ "Firebladetraps", /* 161 */ "Stomp", /* 162 */ "Egg", /* 163 */ "Flintlock",
			/* 164 */ "InqHook", /* 165 */ "Rag Lock Start", /* 166 */ "Rag Lock End", /* 167 */ "Gold Arrow",
			/* 168 */ "Holy Source", /* 169 */ "Holy Zap", /* 170 */ "Desecration Glow", /* 171 */ "Noose Start",
			/* 172 */ "Noose Straight", /* 173 */ "Horse Trample", /* 174 */ "Horse Fall", /* 175 */ "Candle",
			/* 176 */ "Priest Traps", /* 177 */ "Boulder", /* 178 */ "Arm Lob", /* 179 */ "Ruin Axe Throw",
			/* 180 */ "Ruin Axe Swipe", /* 181 */ "Ghost Build", /* 182 */ "Ghost Zap", /* 183 */ "Fast megasmash",
			/* 184 */ "Clay Fist", /* 185 */ "Gas Blast", /* 186 */ "Devour Grab", /* 187 */ "Spear spin",
			/* 188 */ "Stone Blast", /* 189 */ "Punch", /* 190 */ "Uppercut", /* 191 */ "Bluedragon fire",
			/* 192 */ "Bluezap build", /* 193 */ "Bluezap zap", /* 194 */ "Bluezap nova", /* 195 */ "Nightmare scream",
			/* 196 */ "Nameblade", /* 197 */ "Namevoid", /* 198 */ "Namevoidzap", /* 199 */ "Bitegrab",
			/* 200 */ "Slime Grab", /* 201 */ "Stake bits", /* 202 */ "Stake fall", /* 203 */ "Cloak Blades",
			/* 204 */ "Word Spell", /* 205 */ "Slam Sword", /* 206 */ "Slam Dagger", /* 207 */ "Slam Halberd",
			/* 208 */ "Slam Axe", /* 209 */ "Slam Greatsword", /* 210 */ "Slam Greataxe", /* 211 */ "Slam Greathammer",
			/* 212 */ "Slam Mace", /* 213 */ "Slam Spear", /* 214 */ "Slam Whip", /* 215 */ "Branded Burn",
			/* 216 */ "Branded Flash", /* 217 */ "Pots Lit", /* 218 */ "Strong punch", /* 219 */ "Blast Sword",
			/* 220 */ "Blast Dagger", /* 221 */ "Blast Halberd", /* 222 */ "Blast Axe", /* 223 */ "Blast Greatsword",
			/* 224 */ "Blast Greataxe", /* 225 */ "Blast Greathammer", /* 226 */ "Blast Mace", /* 227 */ "Blast Spear",
			/* 228 */ "Blast Whip", /* 229 */ "Megasmash tall", /* 230 */ "Dagger spin", /* 231 */ "Blood Pot",
			/* 232 */ "Witch Lasers", /* 233 */ "Witch Aura", /* 234 */ "Glow Dagger Array", /* 235 */ "Shield Smash",
			/* 236 */ "Torture Smash", /* 237 */ "Star slash", /* 238 */ "Star arrows", /* 239 */ "Starfall",
			/* 240 */ "Bloodsplosion", /* 241 */ "Smith Hammer", /* 242 */ "Chemist Hands", /* 243 */ "Doublemegasmash",
			/* 244 */ "Stump Blood", /* 245 */ "Crit Whip", /* 246 */ "Whip Strong", /* 247 */ "Fist Kickflip",
		};
	}
}
