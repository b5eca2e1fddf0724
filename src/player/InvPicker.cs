/*
 * Shows a player's inventory as a filtered, sortable four-column grid, moves a selection through
 * it and either equips the chosen item or opens an options dialog for it. It then draws the grid,
 * a button bar and a stats or description panel. Activate builds the list of inventory indices
 * through CreateList and SortItemList. Update runs each frame, reads one input and eases the fade
 * and scroll values, and Draw renders from that same state. The static drawing helpers also take
 * shop-style LootDef and InvLoot arrays, and then read the dialog menu's Storefront and Upgrades
 * levels. Init must fill the static label table strs before anything draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.config;
using ProjectTower.audio;
using ProjectTower.gamestate;

using DialogEdit;

using LootEdit;
using LootEdit.loot;

using MonsterEdit.monsters;

using MapEdit;

namespace ProjectTower.player
{
	/// <summary>
	/// Picker state belongs to one player. items holds inventory indices, not InvLoot objects, and
	/// selItem indexes into items, so every item lookup goes through
	/// p.playerInv.inventory[items[selItem]].
	/// </summary>
	public class InvPicker {
		/// <summary>
		/// Fade level of the whole picker. It eases toward 1 while active and toward 0 after
		/// closing, at 10 units per second of Game1.frameTime, so a full fade takes about 0.1 s.
		/// Draw also slides the panel right by alpha * 20 pixels.
		/// </summary>
		public float alpha;
		
		/// <summary>
		/// True while the picker takes input. Update and DrawList clear it when the picker closes.
		/// Draw shows the button bar only while this is set and alpha has reached 1, and the item
		/// panel only while this is set.
		/// </summary>
		public bool active;
		Player p;
		/// <summary>
		/// Position in items, not an inventory index. Movement clamps it to 0..items.Count-1, and
		/// it stays 0 on an empty list.
		/// </summary>
		public int selItem;
		
		/// <summary>
		/// One of the CATEGORY_ values. It chooses the filter in CreateList, the empty-list
		/// message, which button labels are drawn, and whether accept equips directly or opens the
		/// options dialog.
		/// </summary>
		public int category;
		
		/// <summary>
		/// Picker filters; CreateList maps each one to loot catalog categories and types.
		/// BLACKSMITH, USABLE_CONSUMABLES, KEYS, RUNES, LOADOUT_ITEMS, ALL_ARMOR, ALL_RINGS and
		/// MAGIC act as stand-alone pickers: cancel does not close them, and accept opens dialog
		/// level 26 instead of equipping.
		/// </summary>
		public const int CATEGORY_HELM				= 0;
		public const int CATEGORY_ARMOR				= 1;
		public const int CATEGORY_GLOVES			= 2;
		public const int CATEGORY_BOOTS				= 3;
		public const int CATEGORY_WEAPON			= 4;
		public const int CATEGORY_SHIELD			= 5;
		public const int CATEGORY_CONSUMABLE		= 6;
		public const int CATEGORY_BLACKSMITH		= 7;
		public const int CATEGORY_KEYS				= 8;
		public const int CATEGORY_SPELLS			= 9;
		public const int CATEGORY_ARROWS			= 10;
		public const int CATEGORY_RINGS				= 11;
		public const int CATEGORY_USABLE			= 12;
		public const int CATEGORY_ALL				= 13;
		public const int CATEGORY_OFFERINGS			= 14;
		public const int CATEGORY_INCANTATIONS		= 15;
		public const int CATEGORY_CHARMS			= 16;
		public const int CATEGORY_TRANSMUTATION		= 17;
		public const int CATEGORY_RUNES				= 18;
		public const int CATEGORY_BOLTS				= 19;
		public const int CATEGORY_BULLETS			= 20;
		public const int CATEGORY_USABLE_CONSUMABLES= 21;
		public const int CATEGORY_SHIELD_OR_BULLETS	= 22;
		public const int CATEGORY_LOADOUT_ITEMS		= 23;
		public const int CATEGORY_ALL_ARMOR			= 24;
		public const int CATEGORY_MAGIC				= 25;
		public const int CATEGORY_MENU				= 26;
		public const int CATEGORY_ALL_RINGS			= 27;
		
		/// <summary>
		/// Inventory indices of the entries that pass the category filter, in the order chosen by
		/// SortItemList. Each CreateList replaces this with a new list.
		/// </summary>
		List<int> items;
		/// <summary>
		/// Highlight level per list position, sized to items.Count in CreateList. Update raises the
		/// selected entry toward 1 and lowers all others toward 0; DrawList reads it by list
		/// position.
		/// </summary>
		float[] itemAlpha;
		/// <summary>
		/// Vertical scroll of the grid in unscaled pixels. CreateList resets it to 0, and Update
		/// eases it so the selected row stays in view.
		/// </summary>
		float scroll;
		
		/// <summary>
		/// Inventory index handed over by InitPickMode when the selection passes to the player
		/// inventory's pick mode.
		/// </summary>
		public int pickModeInvIdx;
		
		/// <summary>
		/// Pages of the item panel. Info presses only cycle between PAGE_STATS and PAGE_INFO, as
		/// set by STAT_PAGES. PAGE_UPGRADES is never assigned in this class; it is only handled
		/// when passed to DrawItemInfo.
		/// </summary>
		public const int PAGE_LIST		= 0;
		public const int PAGE_STATS		= 1;
		public const int PAGE_INFO		= 2;
		public const int PAGE_UPGRADES	= 3;
		public const int TOTAL_PAGES	= 3;
		public const int STAT_PAGES		= 2;
		public int page;
		
		/// <summary>
		/// Label table indexed by the STRING_ constants below. Init fills it in the same order, so
		/// an entry added or removed here must be matched there, or every later label shifts by
		/// one.
		/// </summary>
		public static StringBuilder[] strs;
		public const int STRING_SHIELD_REDUC	= 0;
		public const int STRING_SHIELD_DEFLECT	= 1;
		public const int STRING_SHIELD_PHYS		= 2;
		public const int STRING_SHIELD_FIRE		= 3;
		public const int STRING_SHIELD_LIT		= 4;
		public const int STRING_SHIELD_POISON	= 5;
		public const int STRING_SHIELD_BLADED	= 6;
		public const int STRING_SHIELD_HOLY		= 7;
		public const int STRING_SHIELD_DARK		= 8;
		public const int STRING_ARMOR_PHYS		= 9;
		public const int STRING_ARMOR_FIRE		= 10;
		public const int STRING_ARMOR_LIT		= 11;
		public const int STRING_ARMOR_BLADED	= 12;
		public const int STRING_ARMOR_POISON	= 13;
		public const int STRING_ARMOR_HOLY		= 14;
		public const int STRING_ARMOR_DARK		= 15;
		public const int STRING_ARMOR_POISE		= 16;
		public const int STRING_WEAP_ATTACK		= 17;
		public const int STRING_WEAP_SCL_STR		= 18;
		public const int STRING_WEAP_SCL_DEX		= 19;
		public const int STRING_WEAP_SCL_MAG		= 20;
		public const int STRING_WEAP_SCL_WIS		= 21;
		public const int STRING_WEAP_FIRE		= 22;
		public const int STRING_WEAP_LIT		= 23;
		public const int STRING_WEAP_POISON		= 24;
		public const int STRING_WEAP_FROST		= 25;
		public const int STRING_WEAP_HOLY		= 26;
		public const int STRING_WEAP_DARK		= 27;
		public const int STRING_WEIGHT			= 28;
		public const int STRING_DURABILITY		= 29;
		/// <summary>
		/// The grade letters S to E and the dash are contiguous and ordered. DrawItemInfo computes
		/// a grade by subtracting from STRING_SCL_N and clamping into STRING_SCL_S..STRING_SCL_E.
		/// </summary>
		public const int STRING_SCL_S		= 30;
		public const int STRING_SCL_A		= 31;
		public const int STRING_SCL_B		= 32;
		public const int STRING_SCL_C		= 33;
		public const int STRING_SCL_D		= 34;
		public const int STRING_SCL_E		= 35;
		public const int STRING_SCL_N		= 36;
		public const int STRING_REQ_STR		= 37;
		public const int STRING_REQ_DEX		= 38;
		public const int STRING_REQ_MAG		= 39;
		public const int STRING_REQ_WIS		= 40;
		public const int STRING_S_REQ_STR	= 41;
		public const int STRING_S_REQ_DEX	= 42;
		public const int STRING_S_REQ_MAG	= 43;
		public const int STRING_S_REQ_WIS	= 44;
		public const int STRING_WEAP_SPARK	= 45;
		public const int STRING_WEAP_NATURAL= 46;
		public const int STRING_WEAP_MAGIC	= 47;
		public const int STRING_TENDENCY_PHYSICAL = 48;
		public const int STRING_TENDENCY_NATURAL = 49;
		public const int STRING_TENDENCY_SPARK = 50;
		public const int STRING_TENDENCY_MAGIC = 51;
		public const int STRING_SALT		= 52;
		public const int STRING_TENDENCY		= 53;
		public const int STRING_SLASH		= 54;
		public const int STRING_ELEMENTAL_NONE = 55;
		public const int STRING_ELEMENTAL_FIRE = 56;
		public const int STRING_ELEMENTAL_LIGHTNING = 57;
		public const int STRING_ELEMENTAL_FROST = 58;
		public const int STRING_ELEMENTAL_POISON = 59;
		public const int STRING_ELEMENTAL_HOLY = 60;
		public const int STRING_ELEMENTAL_DARK = 61;
		public const int STRING_ELEMENTAL		= 62;
		public const int STRING_O_PAREN		= 63;
		public const int STRING_C_PAREN		= 64;
		public const int STRING_POWER		= 65;
		public const int STRING_POWER_NAT_BUFF = 66;
		public const int STRING_POWER_NAT_RAIN = 67;
		public const int STRING_POWER_NAT_NOVA	 = 68;
		public const int STRING_POWER_SPARK_BUFF = 69;
		public const int STRING_POWER_SPARK_WAVE = 70;
		public const int STRING_POWER_SPARK_BOLT = 71;
		public const int STRING_POWER_MAGIC_BUFF = 72;
		public const int STRING_POWER_MAGIC_HEAL = 73;
		public const int STRING_POWER_MAGIC_PILLAR = 74;
		public const int STRING_POWER_MAGIC_COIL = 75;
		public const int STRING_REQ_FORT = 76;
		public const int STRING_NO_MATERIAL = 77;
		public const int STRING_NO_KEYS = 78;
		public const int STRING_SELECT = 79;
		public const int STRING_UNEQUIP = 80;
		public const int STRING_INFO = 81;
		public const int STRING_CLOSE = 82;
		public const int STRING_DESCRIPTION = 83;
		public const int STRING_EQUIP = 84;
		public const int STRING_NO_WEAPONS = 85;
		public const int STRING_NO_SHIELDS = 86;
		public const int STRING_NO_HELMS = 87;
		public const int STRING_NO_ARMOR = 88;
		public const int STRING_NO_GLOVES = 89;
		public const int STRING_NO_BOOTS = 90;
		public const int STRING_NO_ARROWS = 91;
		public const int STRING_NO_RINGS = 92;
		public const int STRING_NO_CONSUMABLES = 93;
		public const int STRING_NO_SPELLS = 94;
		public const int STRING_BUY = 95;
		public const int STRING_MAGIC_COST = 96;
		public const int STRING_NO_OFFERINGS = 97;
		public const int STRING_CONFIRM = 98;
		public const int STRING_CANCEL = 99;
		public const int STRING_TRANSMUTE = 100;
		public const int STRING_TRAVEL = 101;
		public const int STRING_VISITS = 102;
		public const int STRING_NO_TRANSMUTE = 103;
		public const int STRING_UPGRADE = 104;
		/// <summary>
		/// These labels follow LootDef.type for category 0 items. DrawItemInfo reads a weapon's
		/// label as type + STRING_REQ_WEAP_TYPE_DAGGER, so type 0 reads the dagger entry and type
		/// 16 the wand entry.
		/// </summary>
		public const int STRING_REQ_WEAP_TYPE_DAGGER = 105;
		public const int STRING_REQ_WEAP_TYPE_SWORD = 106;
		public const int STRING_REQ_WEAP_TYPE_HAMMER = 107;
		public const int STRING_REQ_WEAP_TYPE_AXE = 108;
		public const int STRING_REQ_WEAP_TYPE_SPEAR = 109;
		public const int STRING_REQ_WEAP_TYPE_HALBERD = 110;
		public const int STRING_REQ_WEAP_TYPE_GREATSWORD = 111;
		public const int STRING_REQ_WEAP_TYPE_GREATHAMMER = 112;
		public const int STRING_REQ_WEAP_TYPE_BOW = 113;
		public const int STRING_REQ_WEAP_TYPE_CROSSBOW = 114;
		public const int STRING_REQ_WEAP_TYPE_STAFF = 115;
		public const int STRING_REQ_WEAP_TYPE_WHIP = 116;
		public const int STRING_REQ_WEAP_TYPE_GREATAXE = 117;
		public const int STRING_REQ_WEAP_TYPE_POLEAXE = 118;
		public const int STRING_REQ_WEAP_TYPE_FLINTLOCK = 119;
		public const int STRING_REQ_WEAP_TYPE_TORCH = 120;
		public const int STRING_REQ_WEAP_TYPE_WAND = 121;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_1 = 122;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_2 = 123;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_3 = 124;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_4 = 125;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_5 = 126;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_6 = 127;
		/// <summary>
		/// Besides being a label index, the value 128 serves as an offset on loadout catalog
		/// indices. A category 0 item put in loadout column 1 is stored as catalogIdx + 128, and
		/// DrawItemInfo subtracts it again to tell weapon entries from shield entries.
		/// </summary>
		public const int STRING_REQ_WEAP_TYPE_UNUSED_7 = 128;
		public const int STRING_REQ_WEAP_TYPE_UNUSED_8 = 129;
		public const int STRING_CLASS = 130;
		public const int STRING_MAGIC_CLASS = 131;
		public const int STRING_PRAYER_CLASS = 132;
		/// <summary>
		/// Shield class labels follow LootDef.type for category 1 items and are read as type +
		/// STRING_SHIELD_BUCKLER; type 5 is redirected to STRING_SHIELD_ROUND.
		/// </summary>
		public const int STRING_SHIELD_BUCKLER = 133;
		public const int STRING_SHIELD_HEATER = 134;
		public const int STRING_SHIELD_KITE = 135;
		public const int STRING_SHIELD_TOWER = 136;
		public const int STRING_ARMOR = 137;
		public const int STRING_NO_CHARMS = 138;
		public const int STRING_NO_BOLTS = 139;
		public const int STRING_NO_STOCK = 140;
		public const int STRING_TURN_IN = 141;
		public const int STRING_NO_RUNES = 142;
		public const int STRING_L3_PERCENT = 143;
		public const int STRING_LIGHT_ARMOR = 144;
		public const int STRING_R1_INFO = 145;
		public const int STRING_R1_STATS = 146;
		public const int STRING_DELETE = 147;
		public const int STRING_SELL = 148;
		public const int STRING_INVENTORY = 149;
		public const int STRING_BESTIARY = 150;
		public const int STRING_MENU = 151;
		public const int STRING_NO_BULLETS = 152;
		public const int STRING_1H = 153;
		public const int STRING_2H = 154;
		public const int STRING_TOGGLE_1H_2H = 155;
		public const int STRING_PEARL_UPGRADE = 156;
		public const int STRING_REMOVE = 157;
		public const int STRING_OWNED = 158;
		public const int STRING_NO_INCANTATIONS = 159;
		public const int STRING_A_INVENTORY = 160;
		public const int STRING_SORT_ITEMS = 161;
		public const int STRING_WEAP_SLASH = 162;
		public const int STRING_WEAP_STRIKE = 163;
		public const int STRING_SHIELD_ROUND = 164;
		
		/// <summary>
		/// Wrap width passed to WordWrap.Wrap when a description is first split into lines and
		/// cached in LootDef.descStr.
		/// </summary>
		public const int WORD_WRAP = 26;
		
		/// <summary>
		/// Maximum width of each description line drawn by DrawLootDesc.
		/// </summary>
		const float colW = 220f;
		/// <summary>
		/// Used as the x offset of the value column in stat rows, as the height of the unfaded band
		/// in DrawLootDesc, and as the name width in the upgrade panel.
		/// </summary>
		const float infoW = 200f;
		
		/// <summary>
		/// Returns null when the picker is closed or selItem is outside items, which covers an
		/// empty list, so callers need not check the count first.
		/// </summary>
		public InvLoot GetSelectedLoot(){
			if(!active)
				return null;
			if(selItem > -1 && selItem < items.Count)
				return p.playerInv.inventory[items[selItem]];
			
			return null;
		}

		/// <summary>
		/// Must run before any Draw call, because all text in this class is looked up through strs.
		/// Most localized entries use a loc string id equal to their own index. The last few use
		/// other ids. Some entries are literals, or one glyph character followed by the localized
		/// text.
		/// </summary>
		public static void Init(){
			
			strs = new StringBuilder[]{
				LocStrings.GetLocString(0),
				LocStrings.GetLocString(1),
				LocStrings.GetLocString(2),
				LocStrings.GetLocString(3),
				LocStrings.GetLocString(4),
				LocStrings.GetLocString(5),
				LocStrings.GetLocString(6),
				LocStrings.GetLocString(7),
				LocStrings.GetLocString(8),
				
				LocStrings.GetLocString(9),
				LocStrings.GetLocString(10),
				LocStrings.GetLocString(11),
				LocStrings.GetLocString(12),
				LocStrings.GetLocString(13),
				LocStrings.GetLocString(14),
				LocStrings.GetLocString(15),
				LocStrings.GetLocString(16),
				LocStrings.GetLocString(17),
				
				LocStrings.GetLocString(18),
				LocStrings.GetLocString(19),
				LocStrings.GetLocString(20),
				LocStrings.GetLocString(21),
				LocStrings.GetLocString(22),
				LocStrings.GetLocString(23),
				LocStrings.GetLocString(24),
				LocStrings.GetLocString(25),
				LocStrings.GetLocString(26),
				LocStrings.GetLocString(27),
				
				LocStrings.GetLocString(STRING_WEIGHT),
				LocStrings.GetLocString(STRING_DURABILITY),
				
				new StringBuilder("S"),
				new StringBuilder("A"),
				new StringBuilder("B"),
				new StringBuilder("C"),
				new StringBuilder("D"),
				new StringBuilder("E"),
				new StringBuilder("-"),
				LocStrings.GetLocString(STRING_REQ_STR),
				
				LocStrings.GetLocString(STRING_REQ_DEX),
				LocStrings.GetLocString(STRING_REQ_MAG),
				LocStrings.GetLocString(STRING_REQ_WIS),
				
				LocStrings.GetLocString(STRING_S_REQ_STR),
				LocStrings.GetLocString(STRING_S_REQ_DEX),
				LocStrings.GetLocString(STRING_S_REQ_MAG),
				LocStrings.GetLocString(STRING_S_REQ_WIS),
				
				LocStrings.GetLocString(STRING_WEAP_SPARK),
				LocStrings.GetLocString(STRING_WEAP_NATURAL),
				LocStrings.GetLocString(STRING_WEAP_MAGIC),
				
				LocStrings.GetLocString(STRING_TENDENCY_PHYSICAL),
				LocStrings.GetLocString(STRING_TENDENCY_NATURAL),
				LocStrings.GetLocString(STRING_TENDENCY_SPARK),
				LocStrings.GetLocString(STRING_TENDENCY_MAGIC),
				LocStrings.GetLocString(STRING_SALT),
				LocStrings.GetLocString(STRING_TENDENCY),
				
				new StringBuilder("/"),
				
				LocStrings.GetLocString(STRING_ELEMENTAL_NONE),
				LocStrings.GetLocString(STRING_ELEMENTAL_FIRE),
				LocStrings.GetLocString(STRING_ELEMENTAL_LIGHTNING),
				LocStrings.GetLocString(STRING_ELEMENTAL_FROST),
				LocStrings.GetLocString(STRING_ELEMENTAL_POISON),
				LocStrings.GetLocString(STRING_ELEMENTAL_HOLY),
				LocStrings.GetLocString(STRING_ELEMENTAL_DARK),
				LocStrings.GetLocString(STRING_ELEMENTAL),
				new StringBuilder("("),
				new StringBuilder(")"),
				
				LocStrings.GetLocString(STRING_POWER),
				
				new StringBuilder("Soul"),
				new StringBuilder("Rain"),
				new StringBuilder("Nova"),
				
				new StringBuilder("Soul"),
				new StringBuilder("Wave"),
				new StringBuilder("Bolt"),
				
				new StringBuilder("Soul"),
				new StringBuilder("Heal"),
				new StringBuilder("Pillar"),
				new StringBuilder("Coil"),
				
				LocStrings.GetLocString(STRING_REQ_FORT),
				LocStrings.GetLocString(STRING_NO_MATERIAL),
				LocStrings.GetLocString(STRING_NO_KEYS),
				
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_SELECT)),
				new StringBuilder("ȿ " + LocStrings.GetLocStr(STRING_UNEQUIP)),
				new StringBuilder("Ⱦ " + LocStrings.GetLocStr(STRING_INFO)),
				new StringBuilder("Ɂ " + LocStrings.GetLocStr(STRING_CLOSE)),
				new StringBuilder("Ⱦ " + LocStrings.GetLocStr(STRING_DESCRIPTION)),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_EQUIP)),
				
				LocStrings.GetLocString(STRING_NO_WEAPONS),
				LocStrings.GetLocString(STRING_NO_SHIELDS),
				LocStrings.GetLocString(STRING_NO_HELMS),
				LocStrings.GetLocString(STRING_NO_ARMOR),
				LocStrings.GetLocString(STRING_NO_GLOVES),
				LocStrings.GetLocString(STRING_NO_BOOTS),
				LocStrings.GetLocString(STRING_NO_ARROWS),
				LocStrings.GetLocString(STRING_NO_RINGS),
				LocStrings.GetLocString(STRING_NO_CONSUMABLES),
				LocStrings.GetLocString(STRING_NO_SPELLS),
				
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_BUY)),
				LocStrings.GetLocString(STRING_MAGIC_COST),
				LocStrings.GetLocString(STRING_NO_OFFERINGS),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_CONFIRM)),
				new StringBuilder("Ɂ " + LocStrings.GetLocStr(STRING_CANCEL)),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_TRANSMUTE)),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_TRAVEL)),
				LocStrings.GetLocString(STRING_VISITS),
				LocStrings.GetLocString(STRING_NO_TRANSMUTE),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_UPGRADE)),
				
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_DAGGER),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_SWORD),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_HAMMER),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_AXE),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_SPEAR),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_HALBERD),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_GREATSWORD),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_GREATHAMMER),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_BOW),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_CROSSBOW),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_STAFF),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_WHIP),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_GREATAXE),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_POLEAXE),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_FLINTLOCK),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_TORCH),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_WAND),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_1),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_2),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_3),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_4),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_5),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_6),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_7),
				LocStrings.GetLocString(STRING_REQ_WEAP_TYPE_UNUSED_8),
				
				LocStrings.GetLocString(STRING_CLASS),
				LocStrings.GetLocString(STRING_MAGIC_CLASS),
				LocStrings.GetLocString(STRING_PRAYER_CLASS),
				LocStrings.GetLocString(STRING_SHIELD_BUCKLER),
				LocStrings.GetLocString(STRING_SHIELD_HEATER),
				LocStrings.GetLocString(STRING_SHIELD_KITE),
				LocStrings.GetLocString(STRING_SHIELD_TOWER),
				LocStrings.GetLocString(STRING_ARMOR),
				
				LocStrings.GetLocString(STRING_NO_CHARMS),
				LocStrings.GetLocString(STRING_NO_BOLTS),
				LocStrings.GetLocString(STRING_NO_STOCK),
				new StringBuilder("ɀ " + LocStrings.GetLocStr(STRING_TURN_IN)),
				LocStrings.GetLocString(STRING_NO_RUNES),
				new StringBuilder($"Ʉ " + LocStrings.GetLocStr(STRING_L3_PERCENT)),
				
				LocStrings.GetLocString(STRING_LIGHT_ARMOR),
				
				new StringBuilder($"Ƚ " + LocStrings.GetLocStr(STRING_R1_INFO)),
				new StringBuilder($"Ƚ " + LocStrings.GetLocStr(STRING_R1_STATS)),
				new StringBuilder($"ȿ " + LocStrings.GetLocStr(STRING_DELETE)),
				new StringBuilder($"ɀ " + LocStrings.GetLocStr(STRING_SELL)),
				
				LocStrings.GetLocString(STRING_INVENTORY),
				LocStrings.GetLocString(STRING_BESTIARY),
				LocStrings.GetLocString(STRING_MENU),
				
				LocStrings.GetLocString(STRING_NO_BULLETS),
				
				new StringBuilder($"1h"),
				new StringBuilder($"2h"),
				new StringBuilder($"ȿ " + LocStrings.GetLocStr(STRING_TOGGLE_1H_2H)),
				
				new StringBuilder($"ɀ " + LocStrings.GetLocStr(STRING_PEARL_UPGRADE)),
				
				new StringBuilder($"ȿ " + LocStrings.GetLocStr(STRING_REMOVE)),
				
				LocStrings.GetLocString(316),
				
				LocStrings.GetLocString(333),
				
				new StringBuilder($"ɀ " + LocStrings.GetLocString(STRING_INVENTORY)?.ToString()),
				
				new StringBuilder($"Ʌ " + LocStrings.GetLocString(1120)?.ToString()),
				
				LocStrings.GetLocString(1122),
				LocStrings.GetLocString(1121),
				
				new StringBuilder($"Round Shield")
			};

		}
		
		/// <summary>
		/// Starts with an empty list and no itemAlpha array. The array only exists after the first
		/// Activate, which Update relies on once active is true.
		/// </summary>
		public InvPicker(Player p){
			this.p = p;
			items = new List<int>();
		}
		
		/// <summary>
		/// Returns the live list, not a copy. CreateList and sorting replace the field with a new
		/// list, so a reference held by a caller goes stale after the next Activate or sort.
		/// </summary>
		public List<int> GetItemList(){
			return items;
		}
		
		/// <summary>
		/// Rebuilds items from every non-null inventory slot that passes the current category
		/// filter, then resets itemAlpha and scroll and sorts. When selLoot is given, selItem moves
		/// to the position of the last kept entry whose category and catalogIdx equal selLoot's.
		/// </summary>
		private void CreateList(ProjectTower.player.InvLoot selLoot){
			page = PAGE_STATS;
			items = new List<int>();
			for(int i=0;i<p.playerInv.inventory.Length;i++){
				if(p.playerInv.inventory[i] != null){
					ProjectTower.player.InvLoot invLoot = p.playerInv.inventory[i];
					
					// This is the count before the filter runs. A larger count afterwards means
					// this slot was added and may be the one to reselect.
					int i0 = items.Count;
					switch(category){
						
						// Takes every occupied slot without looking at the catalog.
						case CATEGORY_ALL:
							items.Add(i);
							break;
						
						// Category 2 items are split by catalog type: 0 helm, 1 armor, 2 gloves
						// and 3 boots, matching the four filters here.
						case CATEGORY_HELM:
							if(invLoot.category == 2 && LootCatalog.category[2].loot[invLoot.catalogIdx].type == 0){
								items.Add(i);
							}
							break;
						
						case CATEGORY_ARMOR:
							if(invLoot.category == 2 && LootCatalog.category[2].loot[invLoot.catalogIdx].type == 1){
								items.Add(i);
							}
							break;
						
						case CATEGORY_GLOVES:
							if(invLoot.category == 2 && LootCatalog.category[2].loot[invLoot.catalogIdx].type == 2){
								items.Add(i);
							}
							break;
						
						case CATEGORY_BOOTS:
							if(invLoot.category == 2 && LootCatalog.category[2].loot[invLoot.catalogIdx].type == 3){
								items.Add(i);
							}
							break;
						
						// Takes category 0 items except types 9, 14, 15 and 16. Types 9, 14 and 16
						// appear in the shield filters instead, and type 15 appears in none of
						// these weapon or shield filters.
						case CATEGORY_WEAPON:
							if(invLoot.category == 0 && LootCatalog.category[0].loot[invLoot.catalogIdx].type != 9
								&& LootCatalog.category[0].loot[invLoot.catalogIdx].type != 16
								&& LootCatalog.category[0].loot[invLoot.catalogIdx].type != 15
								&& LootCatalog.category[0].loot[invLoot.catalogIdx].type != 14 
								)
							{
								items.Add(i);
							}
							break;
						
						// The shield filter accepts category 1 items other than type 4, plus
						// category 0 items of types 9, 14 and 16.
						case CATEGORY_SHIELD:
							if(invLoot.category == 1){
								if(LootCatalog.category[1].loot[invLoot.catalogIdx].type != 4){
									items.Add(i);
								}
							} else if(invLoot.category == 0){
								if(
									LootCatalog.category[0].loot[invLoot.catalogIdx].type == 9 ||
									LootCatalog.category[0].loot[invLoot.catalogIdx].type == 14 ||
									LootCatalog.category[0].loot[invLoot.catalogIdx].type == 16
								)
									items.Add(i);
							}
							break;
						
						// Same as CATEGORY_SHIELD plus category 4 items of type 3. The continue
						// inside the inner switch jumps to the next inventory slot, so an
						// unmatched category 0 type never reaches items.Add or the reselect check.
						case CATEGORY_SHIELD_OR_BULLETS:
							if(invLoot.category == 1){
								if(LootCatalog.category[1].loot[invLoot.catalogIdx].type != 4){
									items.Add(i);
								}
							} else if(invLoot.category == 0){
								
								switch(LootCatalog.category[0].loot[invLoot.catalogIdx].type){
									case 9:
										break;
									case 14:
										break;
									case 16:
										break;
									default:
										continue;
								}
								items.Add(i);
							} else if(invLoot.category == 4 && LootCatalog.category[4].loot[invLoot.catalogIdx].type == 3){
								items.Add(i);
							}
							break;
						
						// Takes category 5 items of types 1, 3 and 5. CATEGORY_SPELLS takes types
						// 0, 2 and 4 of the same category, so the two split it without overlap.
						case CATEGORY_INCANTATIONS:
							if(invLoot.category == 5){
								
								switch(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type){
									case 1:
										break;
									case 3:
										break;
									case 5:
										break;
									default:
										continue;
								}
								items.Add(i);
							}
							break;
						
						// These three filters share one rule: category 4 items other than types 1,
						// 2 and 3, which the arrow, bolt and bullet filters take, and other than
						// items whose flags equal 68, the value of STRING_POWER_NAT_NOVA.
						// CATEGORY_USABLE gets more entries from the second pass below.
						case CATEGORY_USABLE:
						case CATEGORY_USABLE_CONSUMABLES:
						case CATEGORY_CONSUMABLE:
							if(invLoot.category == 4){
								
								switch(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type){
									case 1:
									case 2:
									case 3:
										continue;
									default:
										if(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].flags == STRING_POWER_NAT_NOVA)
											continue;
										break;
								}
								
								items.Add(i);
							}
							break;
						
						// Category 3 is split by type: 2 runes, 0 rings and 1 charms.
						// CATEGORY_ALL_RINGS takes both 0 and 1.
						case CATEGORY_RUNES:
							if(invLoot.category == 3 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 2){
								items.Add(i);
							}
							break;
						
						case CATEGORY_RINGS:
							if(invLoot.category == 3 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 0){
								items.Add(i);
							}
							break;
						
						case CATEGORY_ALL_RINGS:
							if(invLoot.category == 3){
								switch(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type){
									case 0:
										break;
									case 1:
										break;
									default:
										continue;
								}
								items.Add(i);
							}
							break;
						
						case CATEGORY_CHARMS:
							if(invLoot.category == 3 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 1){
								items.Add(i);
							}
							break;
						
						// Keys and blacksmith items are the whole of categories 6 and 7, with no
						// type check.
						case CATEGORY_KEYS:
							if(invLoot.category == 6){
								items.Add(i);
							}
							break;
						
						case CATEGORY_BLACKSMITH:
							if(invLoot.category == 7){
								items.Add(i);
							}
							break;

						// Ammunition is category 4 split by type: 1 arrows, 2 bolts and 3 bullets.
						case CATEGORY_ARROWS:
							if(invLoot.category == 4 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 1){
								items.Add(i);
							}
							break;
						
						case CATEGORY_BOLTS:
							if(invLoot.category == 4 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 2){
								items.Add(i);
							}
							break;
						
						case CATEGORY_BULLETS:
							if(invLoot.category == 4 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 3){
								items.Add(i);
							}
							break;
						
						case CATEGORY_SPELLS:
							if(invLoot.category == 5){
								
								switch(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type){
									
									case 0:
										break;
									case 2:
										break;
									case 4:
										break;
									default:
										continue;
									
								}
								items.Add(i);
								
							}
							break;
						// Takes all category 2 items regardless of type.
						case CATEGORY_ALL_ARMOR:
							if(invLoot.category == 2){
								items.Add(i);
							}
							break;
						
						// Takes everything a loadout slot can hold here: category 0 and 1 items,
						// except category 0 type 15 and category 1 type 4.
						case CATEGORY_LOADOUT_ITEMS:
							
							if(invLoot.category == 0 || invLoot.category == 1){
								if(!(invLoot.category == 0 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 15) &&
									!(invLoot.category == 1 && LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 4)
								){
									items.Add(i);
								}
							}
							
							break;
						
						// Takes the whole of category 5, covering both the types CATEGORY_SPELLS
						// takes and those CATEGORY_INCANTATIONS takes.
						case CATEGORY_MAGIC:
							if(invLoot.category == 5){
								items.Add(i);
							}
							break;
					}
					
					// Only a slot that was just added can be reselected. With several copies of
					// the same catalog entry, the last one wins.
					if(items.Count > i0){
						if(selLoot != null){
							if(selLoot.category == invLoot.category && selLoot.catalogIdx == invLoot.catalogIdx){
								selItem = items.Count - 1;
							}
						}
					}
					
				}
			}
			
			
			// This second pass runs only for CATEGORY_USABLE. It appends category 5 items of types
			// 1, 3 and 5 after all first-pass entries, before sorting reorders the whole list.
			for(int j=0;j<p.playerInv.inventory.Length;j++){
				if(p.playerInv.inventory[j] != null){
					InvLoot invLoot = p.playerInv.inventory[j];
					
					if(category == CATEGORY_USABLE && invLoot.category == 5){
						
						switch(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type){
							case 1:
								break;
							case 3:
								break;
							case 5:
								break;
							default:
								continue;
						}
						
						items.Add(j);
						
					}
				}
			}
			
			// itemAlpha must be reallocated with the list, since Update and DrawList index it by
			// list position.
			itemAlpha = new float[items.Count];
			scroll = 0f;
			
			// A selection kept from an earlier, longer list falls back to the first entry.
			if(selItem >= items.Count)
				selItem = 0;
			
			items = SortItemList(items, p);
			
		}
		
		/// <summary>
		/// Resolves an inventory index to its InvLoot; an invIdx of -1 or lower means there is no
		/// item to reselect.
		/// </summary>
		public void Activate(int category, int invIdx){
			
			InvLoot selLoot = null;
			if(invIdx > -1)
				selLoot = p.playerInv.inventory[invIdx];
			
			Activate(category, selLoot);
		}
		
		/// <summary>
		/// Without a selLoot the selection starts at 0. With one, CreateList moves the selection to
		/// the matching entry. If none matches, the old selItem stays, or drops to 0 when it is out
		/// of range.
		/// </summary>
		public void Activate(int category, InvLoot selLoot){
			if(selLoot == null)
				selItem = 0;
			
			this.category = category;
			CreateList(selLoot);
			
			active = true;
			
			page = PAGE_LIST;
			
			// The picker always opens on PAGE_INFO; this replaces the PAGE_STATS that CreateList
			// set.
			page = PAGE_INFO;
		}
		
		/// <summary>
		/// Runs once per frame. It eases alpha, then, while no dialog is open and the player
		/// character exists, handles one input in the order up, down, left, right, cancel, info,
		/// accept, sort. Last it eases the highlight and scroll values. When inactive it only fades
		/// alpha out.
		/// </summary>
		public void Update(){
			if(active){
				// In menu mode the menu manager is updated every frame, in addition to the picker
				// input below.
				if(category == CATEGORY_MENU){
					p.menuMgr.Update();
				}
				
				if(alpha < 1f){
					alpha += Game1.frameTime * 10f;
					
					if(alpha > 1f)
						alpha = 1f;
				}
				
				Character c = ProjectTower.character.CharMgr.GetPlayerCharacter(p);
				
				// No input, highlight or scroll update happens while the dialog menu or a HUD
				// dialog is open, so the grid holds still.
				if(!p.dialog.menuMgr.active && !ProjectTower.hud.HUD.IsDialogActive(p)){
					if(c != null){
						// The right stick scrolls the description at 100 pixels per second at full
						// deflection. The floor of 0 is applied here; the ceiling is applied by
						// DrawLootDesc, which knows the text height.
						p.playerInv.descScroll -= p.keyRAnalog.Y * Game1.frameTime * 100f;
						if(p.playerInv.descScroll < 0f)
							p.playerInv.descScroll = 0f;
						
						// Up and down move by 4, one row of the four-column grid. Example: with 10
						// items and selItem 8, down gives 12, which is clamped to 9.
						if(p.keyUp){
							Sound.PlaySelect();
							selItem -= 4;
							
							if(selItem < 0)
								selItem = 0;
							
						} else if(p.keyDown){
							Sound.PlaySelect();
							selItem += 4;
							
							if(selItem >= items.Count){
								
								selItem = items.Count - 1;
								
								if(selItem < 0)
									selItem = 0;
								
							}
							
						} else if(p.keyLeft){
							// Left and right step one entry and stop at the ends instead of
							// wrapping.
							Sound.PlaySelect();
							selItem --;
							
							if(selItem < 0)
								selItem = 0;
						} else if(p.keyRight){
							Sound.PlaySelect();
							selItem ++;
							
							if(selItem >= items.Count){
								
								selItem = items.Count - 1;
							
								if(selItem < 0)
									selItem = 0;

							}
						} else if(p.keyBCancel){
							// Cancel is ignored by the stand-alone picker categories. Menu mode
							// closes only at menu levels 17 and 24, and then also resets the
							// inventory's selCategory to 0. Every other category just closes.
							Sound.PlayCancel();
							
							switch(category){
								case CATEGORY_KEYS:
								case CATEGORY_BLACKSMITH:
								case CATEGORY_USABLE_CONSUMABLES:
								case CATEGORY_RUNES:
								case CATEGORY_LOADOUT_ITEMS:
								case CATEGORY_ALL_ARMOR:
								case CATEGORY_ALL_RINGS:
								case CATEGORY_MAGIC:
									break;
								case CATEGORY_MENU:
									if(p.menuMgr.curLev == 17 || p.menuMgr.curLev == 24){
										active = false;
										p.playerInv.selCategory = 0;
									}
									break;
								default:
									active = false;
									break;
							}
							
						} else if(p.keyXInfo){
							
							// From the list page, info goes to stats. After that it only toggles
							// between stats and info, and only when the inventory slot being
							// filled is below 10 or above 25, which excludes the consumable, ring
							// and incantation slots.
							if(page == PAGE_LIST){
								
								Sound.PlayAccept();
								
								page = PAGE_STATS;
								
							} else {
								
								if(page > PAGE_LIST){
									Sound.PlaySelect();
									int itemType = p.playerInv.selItem;
									if(itemType < 10 || itemType > 25){
										// Cycles between the two stat pages: page 1 gives (1 % 2)
										// + 1 = 2, and page 2 gives (2 % 2) + 1 = 1.
										page = ((page - 1 + 1) % STAT_PAGES) + 1;
									}
								}
								
							}
							
						} else if(p.keyAccept){
							
							Character pc = CharMgr.GetPlayerCharacter(p);
							
							// Accept needs a non-empty list and the character's monster reporting
							// idle; otherwise only the cancel sound plays.
							if(items.Count > 0 && MonsterCatalog.catalog[pc.monsterIdx].GetIdle(pc)){
								
								// Any exception raised while applying the choice is caught and
								// discarded, which also skips SetTwoHandeds for that press.
								try{
								
									Sound.PlayAccept();
									
									if(category != CATEGORY_MENU){
										
											// The stand-alone pickers never equip directly. They
											// open dialog level 26 and set up its InvPickerOptions
											// with three flags chosen per category and item.
											if(
												category == CATEGORY_BLACKSMITH ||
												category == CATEGORY_USABLE_CONSUMABLES ||
												category == CATEGORY_KEYS ||
												category == CATEGORY_RUNES ||
												category == CATEGORY_LOADOUT_ITEMS ||
												category == CATEGORY_ALL_ARMOR ||
												category == CATEGORY_ALL_RINGS ||
												category == CATEGORY_MAGIC
											){
												
												InvLoot selInvLoot = p.playerInv.inventory[items[selItem]];
												
												LootDef lootDef = LootCatalog.category[selInvLoot.category].loot[selInvLoot.catalogIdx];
												
												p.dialog.Activate(26, -1);
												
												// For usable consumables, the flags depend on
												// lootDef.flags. Where the third flag is computed,
												// it is true only when the item is not equipped and
												// its sanctuaryConsumableCreed is 0 or less.
												switch(category){
													
													case CATEGORY_USABLE_CONSUMABLES:
														switch(lootDef.flags){
															
															// Flag values in this group get a true first flag, a
															// false second flag, and a third flag from the
															// equipped and creed check.
															case 59:
															case 60:
															case 61:
															case 62:
															case 63:
															case 64:
															case 69:
															case 78:
															case 89:
															case 94:
															case 95:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(true, false, selInvLoot.sanctuaryConsumableCreed <= 0 && !selInvLoot.equipped);
																break;
															
															// Flag values 1 to 9 get true, false, false
															// regardless of the item's state.
															case 1:
															case 2:
															case 3:
															case 4:
															case 5:
															case 6:
															case 7:
															case 8:
															case 9:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(true, false, false);
																break;
															
															// Other items get the second flag only while the
															// stack count is above 0.
															default:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(true, selInvLoot.count > 0, selInvLoot.sanctuaryConsumableCreed <= 0 && !selInvLoot.equipped);
																break;
														}
														break;
													
													// For armor, the first flag is set only when
													// challenge category 2 has no active challenge
													// (activeChallenge is -1), and the third only for an
													// unequipped item.
													case CATEGORY_ALL_ARMOR:
														((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
															p.challenge.category[2].activeChallenge == -1,
															false,
															!selInvLoot.equipped
														);
														break;
													
													// Type 0 items always get the first flag. Type 1
													// items get it only when GetAvailableLoadoutSlot
													// finds a slot, which it reports with an X above -1.
													case CATEGORY_ALL_RINGS:
														
														switch(lootDef.type){
															case 0:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	true,
																	false,
																	!selInvLoot.equipped
																);
																break;
															case 1:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	pc.equipment.GetAvailableLoadoutSlot(lootDef).X > -1,
																	false,
																	!selInvLoot.equipped
																);
																break;
														}
														
														break;
													
													// Category 0 types 9, 14 and 16, and all category 1
													// items, need a free loadout slot for the first
													// flag. Other category 0 items always get it, and
													// anything else gets false.
													case CATEGORY_LOADOUT_ITEMS:
														
														switch(lootDef.category){
															case 0:
																switch(lootDef.type){
																	case 9:
																	case 14:
																	case 16:
																		((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																			pc.equipment.GetAvailableLoadoutSlot(lootDef).X > -1,
																			false,
																			!selInvLoot.equipped
																		);
																		break;
																
																	default:
																		((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																			true,
																			false,
																			!selInvLoot.equipped
																		);
																		break;
																}
																break;
															case 1:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	pc.equipment.GetAvailableLoadoutSlot(lootDef).X > -1,
																	false,
																	!selInvLoot.equipped
																);
																break;
															default:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	false,
																	false,
																	!selInvLoot.equipped
																);
																break;
														}
														break;
														
													// Magic types 1, 3 and 5 get true, true, false.
													// Other magic types need a free loadout slot for the
													// first flag.
													case CATEGORY_MAGIC:
														switch(lootDef.type){
															case 1:
															case 3:
															case 5:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	true,
																	true,
																	false
																);
																break;
															default:
																((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(
																	pc.equipment.GetAvailableLoadoutSlot(lootDef).X > -1,
																	false,
																	false
																);
																break;
														}
														break;

													// Blacksmith items of type 7, and items whose flags
													// fall outside 10–14 and 23–27, get only the third
													// flag. Flags inside those ranges get all three
													// flags false.
													case CATEGORY_BLACKSMITH:
														
														if(lootDef.type == 7){
															((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(false, false, true);
														} else {
															switch(lootDef.flags){
																case 10:
																case 11:
																case 12:
																case 13:
																case 14:
																case 23:
																case 24:
																case 25:
																case 26:
																case 27:
																	
																	((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(false, false, false);
																	break;
																default:
																	((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(false, false, true);
																	break;
															}
														}
														break;
													
													// The remaining stand-alone categories, keys and
													// runes, get all flags false.
													default:
														((ProjectTower.player.dialog.levels.InvPickerOptions)p.dialog.menuMgr.menuLevel[26]).Init(false, false, false);
														break;
												}

											} else {
												
												// This is the direct equip path. GetUsed is true
												// only in CATEGORY_CONSUMABLE when the target
												// consumable slot already holds this item; then
												// nothing changes and the picker stays open.
												if(!GetUsed(selItem, p, category, items)){
													if(selItem < items.Count){
														// The target slot comes from p.playerInv.selItem: 0
														// to 3 are helm, armor, gloves and boots; 4 to 6 and
														// 7 to 9 are the three columns of loadouts 0 and 1;
														// 10 to 15 are consumables; 16 to 19 rings; 20 to 25
														// incantations.
														switch(p.playerInv.selItem){
															
															//consumables
															case 10:
															case 11:
															case 12:
															case 13:
															case 14:
															case 15:
																
																// Any consumable slot that already holds this
																// inventory index is emptied first, so the item ends
																// up only in the chosen slot. Rings and incantations
																// use the same step.
																for(int i=0;i<pc.equipment.consumable.Length;i++){
																	if(pc.equipment.consumable[i].catalogIdx > -1 && pc.equipment.consumable[i].invIdx == items[selItem]){
																		pc.equipment.consumable[i].Remove(pc);
																	}
																}
																
																// The slot number is selItem - 10, so target slot 12
																// fills consumable[2].
																pc.equipment.consumable[p.playerInv.selItem - 10].SetFromInventory(items[selItem], pc);
																break;
															
															//helm
															case 0:
																pc.equipment.helm.SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																
																break;
															
															//armor
															case 1:
																pc.equipment.armor.SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																
																break;
															
															//gloves
															case 2:
																pc.equipment.gloves.SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																
																break;
															
															//boots
															case 3:
																pc.equipment.boots.SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																
																break;
																
															case 20:
															case 21:
															case 22:
															case 23:
															case 24:
															case 25:
																for(int i=0;i<pc.equipment.incantation.Length;i++){
																	if(pc.equipment.incantation[i].catalogIdx > -1 && pc.equipment.incantation[i].invIdx == items[selItem]){
																		pc.equipment.incantation[i].Remove(pc);
																	}
																}
																
																pc.equipment.incantation[p.playerInv.selItem - 20].SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																break;
															
															//loadout 0
															case 4:
															case 5:
															case 6:
																
																// ProcessLoadoutChange must run before
																// SetFromInventory. It compares the incoming item
																// with the columns as they were, and clears the
																// columns that no longer fit.
																ProcessLoadoutChange(pc, 0);
																
																// The loadout column is selItem - 4 here and selItem
																// - 7 for loadout 1. Column 0 holds the item whose
																// type decides what columns 1 and 2 may keep.
																pc.equipment.loadout[0, p.playerInv.selItem - 4].SetFromInventory(items[selItem], pc);
																
																// A category 0 item placed in column 1 is stored
																// with catalogIdx raised by 128, so later reads can
																// tell it from a shield in that column. Example:
																// weapon catalogIdx 12 is stored as 140.
																if(p.playerInv.selItem == 5 && p.playerInv.inventory[items[selItem]].category == 0){
																	
																	pc.equipment.loadout[0, p.playerInv.selItem - 4].catalogIdx += STRING_REQ_WEAP_TYPE_UNUSED_7;
																	
																}
																
																pc.anim.SetAnimation("land");
																
																break;
															
															//loadout 1
															case 7:
															case 8:
															case 9:
																
																ProcessLoadoutChange(pc, 1);
																
																pc.equipment.loadout[1, p.playerInv.selItem - 7].SetFromInventory(items[selItem], pc);
																
																if(p.playerInv.selItem == 8 && p.playerInv.inventory[items[selItem]].category == 0){
																	
																	pc.equipment.loadout[1, p.playerInv.selItem - 7].catalogIdx += STRING_REQ_WEAP_TYPE_UNUSED_7;
																}
																
																pc.anim.SetAnimation("land");
																
																break;
															
															//ring
															case 16:
															case 17:
															case 18:
															case 19:
																for(int i=0;i<pc.equipment.ring.Length;i++){
																	if(pc.equipment.ring[i].catalogIdx > -1 && pc.equipment.ring[i].invIdx == items[selItem]){
																		pc.equipment.ring[i].Remove(pc);
																	}
																}
																
																pc.equipment.ring[p.playerInv.selItem - 16].SetFromInventory(items[selItem], pc);
																pc.anim.SetAnimation("land");
																break;
															
														}
														
													}
													
													// The picker closes after the direct equip path even
													// when the slot number matched no case in the
													// switch.
													active = false;
													
												}
													
											}
										
									}
									
									// Runs after every accept that did not throw, including those
									// that only opened the options dialog.
									pc.equipment.SetTwoHandeds();
									
								}catch{}
							
							} else {
									
								Sound.PlayCancel();
									
							}
							
						} else if(p.keyR3Toggle){
							// R3 cycles the sort mode from 0 to 3 and back to 0. The first
							// player's setting is used when p is the main character's player, the
							// second setting otherwise, and the list is resorted at once.
							if(ProjectTower.gamestate.GameStateManager.GetMainCharacter().GetPlayer() == p){
								ConfigMgr.itemSortP1++;
								if(ConfigMgr.itemSortP1 > 3)
									ConfigMgr.itemSortP1 = 0;
							} else {
								ConfigMgr.itemSortP2++;
								if(ConfigMgr.itemSortP2 > 3)
									ConfigMgr.itemSortP2 = 0;
							}
							items = SortItemList(items, p);
						}
						
						// With a fade rate of 10 per second, a highlight appears or vanishes in
						// about 0.1 s.
						for(int i=0;i<itemAlpha.Length;i++){
							if(i == selItem){
								if(itemAlpha[i] < 1f){
									itemAlpha[i] += Game1.frameTime * 10f;
									
									if(itemAlpha[i] > 1f)
										itemAlpha[i] = 1f;
								}
							} else {
								if(itemAlpha[i] > 0f){
									itemAlpha[i] -= Game1.frameTime * 10f;
									
									if(itemAlpha[i] < 0f)
										itemAlpha[i] = 0f;
								}
							}
						}
						
						// Keeps the selected row in view inside a 280-pixel window of 56-pixel
						// rows. Example: selItem 25 with more rows below gives row = 6 * 56 = 336,
						// minScroll 280 and target 336 - 280 + 56 = 112, so from 0 the scroll
						// rises toward 112.
						float row = (selItem / 4) * 56f;
						
						// minScroll is one row above the selection, or the first row itself. The
						// target leaves one extra row visible below the selection unless it is the
						// last row.
						float minScroll = (selItem / 4 > 0) ? row - 56f : row;
						float maxScroll = 280f;
						
						float target = (selItem / 4 < ((items.Count - 1) / 4)) ? row - maxScroll + 56f : row - maxScroll;
						
						// Each frame closes frameTime * 10 of the remaining gap, an exponential
						// ease; the clamp stops overshoot on a long frame.
						if(scroll > minScroll){
							scroll -= (scroll - minScroll) * Game1.frameTime * 10f;
							
							if(scroll < minScroll)
								scroll = minScroll;
						}
						if(scroll < target){
							scroll += (target - scroll) * Game1.frameTime * 10f;
							
							if(scroll > target){
								scroll = target;
							}
						}
						
					}
				}
				
			} else {
				// While closed, alpha keeps fading so Draw can finish the exit animation.
				if(alpha > 0f){
					alpha -= Game1.frameTime * 10f;
					
					if(alpha < 0f)
						alpha = 0f;
				}
			}
		}

		/// <summary>
		/// Maps the selection to an inventory index. The List indexer throws when items is empty or
		/// selItem is out of range, so callers need a valid selection.
		/// </summary>
		public int GetSelectedInvIdx(){
			return items[selItem];
		}
		
		/// <summary>
		/// Hands the chosen item to the player inventory's pick mode. For stand-alone categories it
		/// closes the picker, stores the index in pickModeInvIdx, resets selCategory, and sets
		/// pickMode and the target slot from the item's type. Other categories only switch to
		/// PAGE_INFO. items[selItem] is read before the switch, so every category needs a valid
		/// selection.
		/// </summary>
		public void InitPickMode(Character c){
			page = PAGE_INFO;
            
            var selInvLoot = p.playerInv.inventory[items[selItem]];
            var lootDef = LootCatalog.category[selInvLoot.category].loot[selInvLoot.catalogIdx];
			switch(category){
				default:
					break;
				
				case CATEGORY_LOADOUT_ITEMS:
					active = false;
					
					// Loadout items target whatever slot GetAvailableLoadoutSlot reports, turned
					// into a slot number by LoadoutItemFromPoint, with pickMode 14.
					pickModeInvIdx = items[selItem];
					
					p.playerInv.selCategory = 0;
					p.playerInv.pickMode = 14;
					p.playerInv.selItem = p.playerInv.LoadoutItemFromPoint(c.equipment.GetAvailableLoadoutSlot(lootDef));
					
					break;
				
				case CATEGORY_USABLE_CONSUMABLES:
					active = false;
					
					pickModeInvIdx = items[selItem];
					
					p.playerInv.selCategory = 0;
					
					// Consumable type 0 targets slot 10 with pickMode 11, and type 1 slot 5 with
					// pickMode 8. Other types set no pick mode, but the picker is still closed.
					switch(lootDef.type){
						
						case 0:
							p.playerInv.pickMode = 11;
							p.playerInv.selItem = 10;
							break;
							
						case 1:
							p.playerInv.pickMode = 8;
							p.playerInv.selItem = 5;
							break;
						
					}
					break;
					
				
				case CATEGORY_MAGIC:
					active = false;
					
					pickModeInvIdx = items[selItem];
					
					p.playerInv.selCategory = 0;
					
					// Magic types 1, 3 and 5 go to slot 20 with pickMode 10. Types 0, 2 and 4 go
					// through the loadout slot search, as loadout items do.
					switch(lootDef.type){
						
						case 1:
						case 3:
						case 5:
							p.playerInv.pickMode = 10;
							p.playerInv.selItem = 20;
							break;
						
						case 0:
						case 2:
						case 4:
							active = false;
							
							pickModeInvIdx = items[selItem];
							
							p.playerInv.selCategory = 0;
							p.playerInv.pickMode = 14;
							p.playerInv.selItem = p.playerInv.LoadoutItemFromPoint(c.equipment.GetAvailableLoadoutSlot(lootDef));
							
							break;
						
					}
					break;
				
				case CATEGORY_ALL_RINGS:
					active = false;
					
					pickModeInvIdx = items[selItem];
					
					p.playerInv.selCategory = 0;
					
					// Type 0 items go to slot 16 with pickMode 12; type 1 items go through the
					// loadout slot search.
					switch(lootDef.type){
						case 0:
							p.playerInv.pickMode = 12;
							p.playerInv.selItem = 16;
							break;
						
						case 1:
							p.playerInv.pickMode = 14;
							p.playerInv.selItem = p.playerInv.LoadoutItemFromPoint(c.equipment.GetAvailableLoadoutSlot(lootDef));
							break;
						
					}
					
					break;
				
				case CATEGORY_ALL_ARMOR:
					active = false;
					
					pickModeInvIdx = items[selItem];
					
					p.playerInv.selCategory = 0;
					
					// The armor type picks both mode and slot: gloves pair slot 2 with pickMode 4,
					// and boots pair slot 3 with pickMode 3.
					switch(lootDef.type){
						case 0:
							p.playerInv.pickMode = 1;
							p.playerInv.selItem = 0;
							break;
						
						case 1:
							p.playerInv.pickMode = 2;
							p.playerInv.selItem = 1;
							break;
						
						case 2:
							p.playerInv.pickMode = 4;
							p.playerInv.selItem = 2;
							break;
						
						case 3:
							p.playerInv.pickMode = 3;
							p.playerInv.selItem = 3;
							break;
						
					}
					
					break;
				
			}
		}
		
		/// <summary>
		/// Clears loadout columns that conflict with the item about to go from items[selItem] into
		/// the given loadout. Filling column 0 may clear columns 1 and 2, and filling column 1 may
		/// clear column 2. Only catalogIdx is set to -1; the rest of each slot is left as it was.
		/// </summary>
		public void ProcessLoadoutChange(Character c, int loadout){
			// && binds tighter than ||, so this reads (loadout 0 and slot 4) or (loadout 1 and
			// slot 7), which means column 0 of either loadout.
			if(loadout == 0 && p.playerInv.selItem == 4 || loadout == 1 && p.playerInv.selItem == 7){
				bool isValidOffhand = false;
                var currentPlayerInvLoot = p.playerInv.inventory[items[selItem]];
                // The item's catalog index is looked up in category 0, the category the column 0
                // items in this class come from.
                var lootDef = LootCatalog.category[0].loot[currentPlayerInvLoot.catalogIdx];
				switch(lootDef.type){
					
					// Type 8: both columns clear if either holds an item outside category 4, or if
					// column 1 holds a category 4 item whose type is not 1.
					case 8:
						if((c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category != 4) ||
							(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 4) ||
							(c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category == 4 &&
							LootCatalog.category[4].loot[c.equipment.loadout[loadout, 1].catalogIdx].type != 1)
						)
						{
							isValidOffhand = true;
						}
						break;
					// Type 10: both columns clear if either holds an item outside category 5.
					case 10:
						if((c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category != 5) ||
							(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 5))
						{
							isValidOffhand = true;
						}
						break;
					// Other types clear only when all three pairs hold. Each pair is column 1
					// outside one category or column 2 outside another: 0 or 4, 1 or 3, 0 or 5.
					// Empty columns satisfy no pair. Example: a category 1 item in column 1 with
					// column 2 empty fails the second pair, so both columns stay.
					default:
						if(((c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category != 0) ||
							(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 4))
						  &&
							((c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category != 1) ||
							(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 3))
						  &&
							((c.equipment.loadout[loadout, 1].catalogIdx > -1 && c.equipment.loadout[loadout, 1].category != 0) ||
							(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 5))
						){
							isValidOffhand = true;
						}
						break;
							
					
				}
				
				if(isValidOffhand){
					c.equipment.loadout[loadout, 1].catalogIdx = -1;
					c.equipment.loadout[loadout, 2].catalogIdx = -1;
				}
				
			}
			
			// Filling column 1: a category 1 item clears column 2 unless it holds a category 3
			// item. A category 0 item of type 16 clears it unless it holds category 5. Other
			// category 0 items clear any item outside category 4, and types 9 and 14 also clear
			// category 4 items whose type is not 2 or 3 respectively.
			if(loadout == 0 && p.playerInv.selItem == 5 || loadout == 1 && p.playerInv.selItem == 8){
				bool clearAmmo = false;
				if(p.playerInv.inventory[items[selItem]].category == 1){
					if(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 3)
						clearAmmo = true;
				} else if(p.playerInv.inventory[items[selItem]].category == 0){
                    var currentPlayerInvLoot = p.playerInv.inventory[items[selItem]];
                    var catalogDef = LootCatalog.category[0].loot[currentPlayerInvLoot.catalogIdx];
					if(catalogDef.type == 16){
						if(c.equipment.loadout[loadout, 2].catalogIdx > -1 && c.equipment.loadout[loadout, 2].category != 5)
							clearAmmo = true;
					} else if(c.equipment.loadout[loadout, 2].catalogIdx > -1){
						if(c.equipment.loadout[loadout, 2].category != 4){
							
								clearAmmo = true;
						} else if(c.equipment.loadout[loadout, 2].catalogIdx < LootCatalog.category[4].loot.Length){
                            var catalogLoot = LootCatalog.category[4].loot[c.equipment.loadout[loadout, 2].catalogIdx];
							int ammoType = catalogLoot.type;
							switch(catalogDef.type){
								case 9:
									if(ammoType != 2)
										clearAmmo = true;
									break;
								
								case 14:
									if(ammoType != 3)
										clearAmmo = true;
									break;
							}
						}
					}
				}
				
				if(clearAmmo){
					c.equipment.loadout[loadout, 2].catalogIdx = -1;
				}
			}
		}
		
		/// <summary>
		/// Only CATEGORY_CONSUMABLE can report true: it checks whether consumable slot
		/// p.playerInv.selItem - 10 already holds items[i]. That slot index is valid only while
		/// selItem is 10 to 15.
		/// </summary>
		static bool GetUsed(int i, Player p, int category, List<int> items){
			Character pc = ProjectTower.character.CharMgr.GetPlayerCharacter(p);
			if(pc != null){
				if(category == CATEGORY_CONSUMABLE){
					if(pc.equipment.consumable[p.playerInv.selItem - 10].invIdx == items[i]){
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Draws the picker inside dRect: either the menu or the item grid, then the button bar
		/// under it, then the item panel when a page other than the list is shown. Positions are
		/// unscaled offsets multiplied by scale; delta is fixed at 1.
		/// </summary>
		public void Draw(float scale, Rectangle dRect){
			
			Character pc = ProjectTower.character.CharMgr.GetPlayerCharacter(p);
			
				if(pc != null){
					float delta = 1f;
					float cAlpha = 1f;
					// Stand-alone pickers and menu mode reserve 36 pixels at the top for a
					// heading. cAlpha serves only as the flag for that.
					bool isPicker = category == CATEGORY_BLACKSMITH || category == CATEGORY_USABLE_CONSUMABLES || category == CATEGORY_KEYS || category == CATEGORY_RUNES || category == CATEGORY_LOADOUT_ITEMS || category == CATEGORY_ALL_ARMOR || category == CATEGORY_ALL_RINGS || category == CATEGORY_MAGIC ||
                        category == CATEGORY_MENU;
					if(isPicker)
						cAlpha = 0f;
					
					dRect.X += (int)(alpha * 20f * delta);
					
					// Menu level 34 grows the area 50 pixels up and 50 pixels down.
					if(category == CATEGORY_MENU){
						if(p.menuMgr.curLev == 34){
							dRect.Y -= (int)(50f * scale * delta);
							dRect.Height += (int)(100f * scale * delta);
						}
					}
					
					// headerRect keeps the full area from before the heading offset; it is used
					// for the background and the heading.
					Rectangle headerRect = dRect;
					if(cAlpha == 0f){
						dRect.Y += (int)(36f * scale * delta);
						dRect.Height -= (int)(36f * scale * delta);
					}
					
					if(category == CATEGORY_MENU){
						
						InterfaceRender.DrawRect(headerRect, alpha * 0.7f, 4);
						p.menuMgr.Draw(scale, headerRect);
						
					} else {
						DrawList(dRect, headerRect, alpha, items, scroll, p, itemAlpha, category, null, null, null, scale);
						
						if(isPicker){
							p.playerInv.DrawCategoryHeading(headerRect, alpha, scale);
						}
						
					}
					
					// The button bar is a 50-pixel strip drawn 5 pixels below the list area.
					InterfaceRender.DrawRect(new Rectangle(dRect.X, (int)(dRect.Bottom + 5f * scale * delta), dRect.Width, (int)(50f * scale * delta)), alpha * 0.7f, 4);
					
					if(alpha >= 1f && active){
						
						// Labels default to Equip and Sort. Menu mode uses Select instead, and
						// menu level 25 drops the confirm label, so Close moves to the left
						// position.
						int strConfirm = STRING_EQUIP;
						int strSort = STRING_SORT_ITEMS;
						if(category == CATEGORY_MENU){
							strConfirm = STRING_SELECT;
							if(p.menuMgr.curLev == 25){
								strConfirm = -1;
								
							}
						}
						
						if(strConfirm > -1){
							Text.DrawText(strs[strConfirm], new Vector2(dRect.X + 20f * scale * delta, dRect.Bottom + 30f * scale * delta), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 0, p, 1);

						}
						
						// The info label and the sort button share this gate. The listed
						// categories show Description only on the list page and nothing after it.
						// Consumables, incantations, charms and menu mode never show either.
						int strInfo = page == PAGE_STATS ? STRING_DESCRIPTION : STRING_INFO;
						
						switch(category){
							case CATEGORY_BLACKSMITH:
							case CATEGORY_KEYS:
							case CATEGORY_SPELLS:
							case CATEGORY_ARROWS:
							case CATEGORY_RINGS:
							case CATEGORY_USABLE:
							case CATEGORY_RUNES:
							case CATEGORY_USABLE_CONSUMABLES:
							case CATEGORY_MAGIC:
							case CATEGORY_ALL_RINGS:
								
								strInfo = STRING_DESCRIPTION;
								if(page > PAGE_LIST)
									strInfo = -1;
								
								break;
							
							case CATEGORY_CONSUMABLE:
							case CATEGORY_INCANTATIONS:
							case CATEGORY_CHARMS:
							case CATEGORY_MENU:
								strInfo = -1;
								
								break;
						}
						
						if(strInfo > -1){
							
							
							Text.DrawText(strs[strInfo], new Vector2(dRect.X + 190f * scale * delta, dRect.Bottom + 30f * scale * delta), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 0, 160f * scale, p, 1);
							
							Rectangle sortRect = new Rectangle((int)(dRect.X + 260f * scale * delta), (int)(dRect.Bottom + -37f * scale * delta), (int)(100f * scale * delta), (int)(32f * scale * delta));
							InterfaceRender.DrawRect(sortRect, 0.4f * alpha, 1);
							
							// With mouse and keyboard input the sort box is clickable. A click
							// queues an R3 press, which Update handles as a sort mode change.
							if(InputMgr.IsMouseKeyboardActive(p)){
								
								Text.DrawText(strs[strSort], new Vector2(dRect.X + 310f * scale * delta, dRect.Bottom + -20f * scale * delta), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 1, p, 1);
								
								if(MouseMgr.IsMouseInRect(p, sortRect)){
									InterfaceRender.DrawRect(new Rectangle(sortRect.X + (int)(2f * delta), sortRect.Y + (int)(2f * delta), sortRect.Width - (int)(4f * delta), sortRect.Height - (int)(4f * delta)), 0.6f * alpha, 1);
									
									if(MouseMgr.isClick){
										p.keyQueueR3 = true;
									}
								}
							} else {
								// Otherwise only the label is drawn, with no hover or click
								// handling.
								Text.DrawText(strs[strSort], new Vector2(dRect.X + 300f * scale * delta, dRect.Bottom + -20f * scale * delta), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 1);
							}
							
						}
						
						Text.DrawText(strs[STRING_CLOSE], new Vector2(dRect.X + (((strConfirm==-1) ? 20f : 360f) * scale * delta), dRect.Bottom + 30f * scale * delta), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 0, p, 1);
						
					}
					
					// In heading mode the panel moves 8 pixels down and shrinks by 16 so it fits
					// under the heading.
					if(page > PAGE_LIST && items.Count > 0 && active){
						if(cAlpha == 0f){
							dRect.Y += (int)(8f * scale * delta);
							dRect.Height -= (int)(16f * scale * delta);
						}
						DrawItemInfo(dRect, selItem, scroll, alpha, p, items, page, pc, scale);
					}
					
				}
			
		}
		
		/// <summary>
		/// Inventory-list form: the list area also serves as the background box.
		/// </summary>
		public static void DrawList(Rectangle dRect, float alpha, List<int> items, float scroll, Player p, float[] itemAlpha, int category, float scale){
			DrawList(dRect, dRect, alpha, items, scroll, p, itemAlpha, category, null, null, null, scale);
		}

		/// <summary>
		/// Shop form: draws lootDefList with the parallel invLootList. Category -1 matches none of
		/// the category-specific empty messages.
		/// </summary>
		public static void DrawList(Rectangle dRect, float alpha, Player p, LootDef[] lootDefList, InvLoot[] invLootList, float scroll, float[] itemAlpha, InvLoot compareLoot, float scale){
			DrawList(dRect, dRect, alpha, null, scroll, p, itemAlpha, -1, lootDefList, invLootList, compareLoot, scale);
		}
		
		/// <summary>
		/// Draws the background and a four-column grid of 56-pixel cells, and turns mouse hover
		/// into a selection for the picker or the Storefront, Upgrades and IconOffer dialog levels.
		/// lootDefList switches the item source from the inventory to the given arrays. itemAlpha
		/// needs at least as many entries as the list.
		/// </summary>
		public static void DrawList(Rectangle dRect, Rectangle backgroundBoxRect, float alpha, List<int> items, float scroll, Player p, float[] itemAlpha, int category, LootDef[] lootDefList, InvLoot[] invLootList, InvLoot compareLoot, float scale){
			float delta = 1f;
			
			bool showLootDef = lootDefList != null;
			bool showInvLoot = compareLoot != null;
			
			InterfaceRender.DrawRect(backgroundBoxRect, alpha * 0.7f, 4);

			// itemCount comes from the shop array when one is given, and otherwise from items.
			int itemCount = (showLootDef) ? lootDefList.Length : items.Count;
			
			// Inventory lists draw only while the picker is active; shop and compare lists always
			// draw.
			if(!showLootDef && !showInvLoot && !p.playerInv.invPicker.active)
				return;
			
			// The empty message defaults to no materials, or to no stock for shop lists, and the
			// category picks a more specific text when one exists.
			if(itemCount == 0){
				int str = STRING_NO_MATERIAL;	//no materials msg
				
				if(showLootDef){
					str = STRING_NO_STOCK;	//no stock msg
				}
				
				switch(category){
					case CATEGORY_TRANSMUTATION:
						str = STRING_NO_TRANSMUTE;
						break;
					
					case CATEGORY_OFFERINGS:
						str = STRING_NO_OFFERINGS;
						break;
					
					case CATEGORY_ARROWS:
						str = STRING_NO_ARROWS;
						break;
					
					case CATEGORY_BOLTS:
						str = STRING_NO_BOLTS;
						break;
					
					case CATEGORY_BULLETS:
						str = STRING_NO_BULLETS;
						break;
					
					case CATEGORY_WEAPON:
					case CATEGORY_LOADOUT_ITEMS:
						str = STRING_NO_WEAPONS;	//no weapons msg
						break;
					
					case CATEGORY_SHIELD:
						str = STRING_NO_SHIELDS;	//no shields msg
						break;
					
					case CATEGORY_HELM:
						str = STRING_NO_HELMS;	//no helms msg
						break;
						
					case CATEGORY_ARMOR:
					case CATEGORY_ALL_ARMOR:
						str = STRING_NO_ARMOR;	//no armor msg
						break;
						
					case CATEGORY_BOOTS:
						str = STRING_NO_BOOTS;	//no boots msg
						break;
						
					case CATEGORY_GLOVES:
						str = STRING_NO_GLOVES;	//no gloves msg
						break;
						
					case CATEGORY_RINGS:
					case CATEGORY_ALL_RINGS:
						str = STRING_NO_RINGS;	//no rings msg
						break;
						
					case CATEGORY_SPELLS:
					case CATEGORY_MAGIC:
						str = STRING_NO_SPELLS;	//no spells msg
						break;
					
					case CATEGORY_INCANTATIONS:
						str = STRING_NO_INCANTATIONS;
						break;
						
					case CATEGORY_CONSUMABLE:
					case CATEGORY_USABLE:
					case CATEGORY_USABLE_CONSUMABLES:
						str = STRING_NO_CONSUMABLES;	//no consumables msg
						break;
					
					case CATEGORY_BLACKSMITH:
						str = STRING_NO_MATERIAL;	//no materials msg
						break;
						
					case CATEGORY_RUNES:
						str = STRING_NO_RUNES;
						break;
					
					case CATEGORY_KEYS:
						str = STRING_NO_KEYS;	//no key items msg
						break;
					
					case CATEGORY_CHARMS:
						str = STRING_NO_CHARMS;	//no charms msg
						break;
				}
				
				Text.DrawText(strs[str], new Vector2((float)dRect.Center.X, (float)dRect.Center.Y), new Color(1f, 1f, 1f, alpha), 0.6f * scale, 1);
			}
			
			for(int i=0;i<itemCount;i++){
				
				InvLoot invLoot = (showLootDef) ? invLootList[i] : p.playerInv.inventory[items[i]];
				
				// A null inventory entry means the list no longer matches the inventory.
				// Stand-alone pickers then close and reset selCategory when no dialog menu is
				// open, and drawing stops at that entry.
				if(!showLootDef && invLoot == null){
					if(!p.dialog.menuMgr.active){
						if(p.playerInv.invPicker.category == CATEGORY_KEYS || p.playerInv.invPicker.category == CATEGORY_BLACKSMITH || p.playerInv.invPicker.category == CATEGORY_USABLE_CONSUMABLES || p.playerInv.invPicker.category == CATEGORY_RUNES || p.playerInv.invPicker.category == CATEGORY_LOADOUT_ITEMS || p.playerInv.invPicker.category == CATEGORY_ALL_ARMOR || p.playerInv.invPicker.category == CATEGORY_ALL_RINGS || p.playerInv.invPicker.category == CATEGORY_MAGIC){
							p.playerInv.selCategory = 0;
							p.playerInv.invPicker.active = false;
						}
					}
					return;
				}
				
				LootDef lootDef = (showLootDef) ? lootDefList[i] : LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
				
				// The cell sits at column i % 4 and row i / 4, 56 pixels apart after a 32-pixel
				// margin, minus scroll. Example: i = 5 sits in column 1, row 1, at (88, 88 -
				// scroll) before scaling.
				Vector2 itemLoc = new Vector2(dRect.X + 32f * scale * delta + (i % 4) * 56f * scale * delta, dRect.Y + 32f * scale * delta + (i / 4) * 56f * scale * delta - scroll * scale);
				
				if(showLootDef || showInvLoot){
					// Shop and compare lists leave 40 pixels at the top for a header, except
					// the offerings list, which has none.
					if(category != CATEGORY_OFFERINGS){
						itemLoc.Y += 40f * scale * delta;
					}
				}
				
				// yAlpha fades cells that leave the window: it drops 0.1 per pixel above the top
				// edge or below 320 pixels, so at scale 1 a cell 10 pixels out is fully faded.
				float yAlpha = 1;
				
				if(itemLoc.Y < dRect.Y + 32f * scale * delta){
					yAlpha -= ((dRect.Y + 32f * scale * delta) - itemLoc.Y) * 0.1f * scale;
				}
				
				if(itemLoc.Y > dRect.Y + 320f * scale * delta){
					yAlpha -= (itemLoc.Y - (dRect.Y + 320f * scale * delta)) * 0.1f * scale;
				}
				
				Rectangle itemRect = new Rectangle((int)(itemLoc.X - 16f * scale * delta), (int)(itemLoc.Y - 16f * scale * delta), (int)(56f * scale * delta), (int)(56f * scale * delta));
				
				// With the dialog menu open, hover sets the selection of the Storefront (level 5,
				// also resetting buyCount to 1), Upgrades (level 8, only on its page 0) or
				// IconOffer (level 0), and a click queues accept. With no dialog, hover selects in
				// the picker, a click queues accept, and a right click queues the X option.
				if(MouseMgr.IsMouseInRect(p, itemRect)){
					if(p.dialog.menuMgr.active || ProjectTower.hud.HUD.IsDialogActive(p)){
						if(p.dialog.menuMgr.active){
							bool applySelect = false;
							switch(p.dialog.menuMgr.curLev){
									case 5:
										((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev]).selItem = i;
										((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev]).buyCount = 1;
										
										applySelect = true;
										break;
									
									case 8:
										if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).page == 0){
											((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).selItem = i;
											
											applySelect = true;
										}
										break;
									
									case 0:
										((ProjectTower.player.dialog.levels.IconOffer)p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev]).selItem = i;
										applySelect = true;
										
										break;
							}
							
							if(applySelect){
								if(MouseMgr.isClick){
									p.keyQueueAccept = true;
								}
							}
						}
					} else {
						p.playerInv.invPicker.selItem = i;
						if(MouseMgr.isClick){
							p.keyQueueAccept = true;
						}
						if(MouseMgr.isRightClick){
							p.keyQueueXOption = true;
						}
					}
				}
				
				// Cells fully faded by yAlpha are not drawn, but the hover check above still runs
				// for them.
				if(yAlpha > 0f){
					InterfaceRender.DrawRect(itemRect, 0.2f * alpha * yAlpha, 1);
					
					if(itemAlpha[i] > 0f){

						// The selected cell's position is copied to p.playerInv.selVector.
						if(p.playerInv.invPicker.selItem == i){
							p.playerInv.selVector = itemLoc;
						}
						
						InterfaceRender.DrawRect(new Rectangle((int)(itemLoc.X - 16f * scale * delta), (int)(itemLoc.Y - 16f * scale * delta), (int)(56f * scale * delta), (int)(56f * scale * delta)), alpha * yAlpha * itemAlpha[i], 1);
						InterfaceRender.DrawRect(new Rectangle((int)(itemLoc.X - 16f * scale * delta), (int)(itemLoc.Y - 16f * scale * delta), (int)(56f * scale * delta), (int)(56f * scale * delta)), alpha * yAlpha * itemAlpha[i] * 0.5f, 0);
					}
					
					
					InterfaceRender.DrawItem(itemLoc + new Vector2(12f, 12f) * scale * delta, invLoot, alpha * yAlpha, 0.5f * scale, p, null, true, invLoot.count);
					
					// Equipped entries get a two-layer marker from the interface texture; the
					// source column alternates with i % 2.
					if(invLoot.equipped){
						for(int j=0;j<2;j++){
							SpriteTools.sprite.Draw(
								InterfaceRender.interfaceTex,
								itemLoc + new Vector2(-6f, 13f) * scale * delta,
								new Rectangle(1408 + (i % 2) * 64, 64 + j * 64, 64, 64),
								new Color(1f, 1f, 1f, alpha * yAlpha * 0.75f),
								0,
								new Vector2(32, 50),
								0.6f * scale,
								SpriteEffects.None,
								1f
							);
						}
					}
				}
			}

		}
		
		/// <summary>
		/// Inventory form: the item comes from p.playerInv.inventory[items[selItem]], with no
		/// upgrade panel or price box.
		/// </summary>
		public static void DrawItemInfo(Rectangle dRect, int selItem, float scroll, float alpha, Player p, List<int> items, int page, Character c, float scale){
			DrawItemInfo(dRect, selItem, scroll, alpha, p, items, page, c, null, null, null, 0, -1, 0, scale);
		}

		/// <summary>
		/// Upgrade form: upgradeLoot turns on the upgrade panel, and the item comes from the
		/// arrays.
		/// </summary>
		public static void DrawItemInfo(Rectangle dRect, int selItem, float scroll, float alpha, LootDef[] lootDefList, InvLoot[] invLootList, int page, Player p, Character c, InvLoot upgradeLoot, float upgradeScroll, int selMaterial, int upgradeType, float scale){
			DrawItemInfo(dRect, selItem, scroll, alpha, p, null, page, c, lootDefList, invLootList, upgradeLoot, upgradeScroll, selMaterial, upgradeType, scale);
		}

		/// <summary>
		/// Shop form: the item comes from the arrays, and the price box is shown.
		/// </summary>
		public static void DrawItemInfo(Rectangle dRect, int selItem, float scroll, float alpha, LootDef[] lootDefList, InvLoot[] invLootList, int page, Player p, Character c, float scale){
			DrawItemInfo(dRect, selItem, scroll, alpha, p, null, page, c, lootDefList, invLootList, null, 0, -1, 0, scale);
		}
		
		/// <summary>
		/// Draws the item panel: the name, then the upgrade panel when upgradeLoot is set, then the
		/// price box for shop lists. The body depends on the loot category: stat rows for
		/// categories 0, 1, 2 and 5, description text otherwise. Rows are coloured by slv, the
		/// difference from the equipped item: green better, red worse.
		/// </summary>
		public static void DrawItemInfo(Rectangle dRect, int selItem, float scroll, float alpha, Player p, List<int> items, int page, Character c, LootDef[] lootDefList, InvLoot[] invLootList, InvLoot upgradeLoot, float upgradeScroll, int selMaterial, int upgradeType, float scale){
			
			// A shop list that also has an upgradeLoot is treated as upgrade mode, not shop mode.
			bool isLootDef = (lootDefList != null) && (upgradeLoot == null);
			bool isUpgrade = (upgradeLoot != null);
			
			Vector2 rLoc = new Vector2(dRect.X + 96f * scale, dRect.Y + 32f * scale + selItem * 56f * scale - scroll * scale);
			
			Rectangle highlightRect = new Rectangle((int)(rLoc.X - 16f * scale), (int)(rLoc.Y - 16f * scale), (int)(500f * scale), (int)(370f * scale));

			InvLoot invLoot = (isLootDef || isUpgrade) ? invLootList[selItem] : p.playerInv.inventory[items[selItem]];
			LootDef lootDef = (isLootDef || isUpgrade) ? lootDefList[selItem] : LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
			
			switch(lootDef.category){
				case 1:
					if(page == PAGE_UPGRADES)
						highlightRect.Height = (int)(350f * scale);
					break;
				case 0:
					highlightRect.Height = (int)(280f * scale);
					if(page == PAGE_UPGRADES){
						highlightRect.Height = (int)(280f * scale);
					}
					break;
				case 2:
					highlightRect.Height = (int)(290f * scale);
					if(page == PAGE_UPGRADES){
						highlightRect.Height = (int)(310f * scale);
					}
					break;
				// Wraps the description and caches it on the LootDef the first time it is needed;
				// DrawLootDesc reuses the same cache.
				case 4:
				case 7:
					highlightRect.Height = (int)(285f * scale);
					if(lootDef != null){
						if(lootDef.descStr == null)
							lootDef.descStr = WordWrap.Wrap(p, lootDef.desc[Game1.language], WORD_WRAP, 2);
						
						if(lootDef.descStr.Length > 6){
							highlightRect.Height = (int)(285f * scale + ((lootDef.descStr.Length - 6) * 34f * scale));
						}
					}
					break;
				default:
					highlightRect.Height = (int)(250f * scale);
					break;
			}
			
			if(isUpgrade){
				highlightRect.Height += (int)(45f * scale);
			}
			
			// The panel is anchored 254 pixels right of dRect and is 266 pixels wide and 370 tall.
			rLoc = new Vector2(dRect.X + 254f * scale, dRect.Y + 16f * scale);
			highlightRect = new Rectangle((int)(rLoc.X), (int)(rLoc.Y - 16 * scale), (int)(266 * scale), (int)(370 * scale));
			
			// Shop lists lose 30 pixels of height to make room for the price box.
			if(isLootDef)
				dRect.Height -= 30;
			
			// Pulls the panel up by however far it extends past dRect.Bottom + 30. Example: a
			// bottom of 520 against a limit of 500 moves both rLoc and the box up 20.
			if(highlightRect.Bottom > dRect.Bottom + 30){
				rLoc.Y -= (highlightRect.Bottom - (dRect.Bottom + 30));
				highlightRect.Y -= (highlightRect.Bottom - (dRect.Bottom + 30));
			}
			
			// The box is inset 10 pixels at top and bottom before it is drawn.
			highlightRect.Y += 10;
			highlightRect.Height -= 20;
			
			InterfaceRender.DrawRect(highlightRect, alpha * 0.1f);
			
			float txtSz = 0.45f;
			float info_line = 24f;
			float colStart = 40f;
			
			// The name is drawn at the top of the panel, wrapped to 240 pixels.
			Text.DrawText(invLoot.GetName(), rLoc + new Vector2(4, 12) * scale, new Color(1f, 1f, 1f, alpha), 0.55f * scale, 0, 240f * scale);
			
			// Upgrade panel, drawn inside a try that drops any failure. upgradeType 0 reads the
			// required material, catalyst, count and salt cost from the selected transOutLoot
			// entry. Other types use reqUpgradeLoot, with the count and cost taken from the item's
			// current upgrade level.
			if(isUpgrade){
				try{
					
					float upgItemXOffset = -236f;
					// Type 0 starts the material box 16 pixels higher and makes it 37 pixels
					// taller to fit the catalyst row.
					float upgItemYOffset = 274f + ((upgradeType == 0) ? -16 : 0);
					
					// Left panel background, 258 pixels wide, starting 48 pixels below the top of
					// dRect.
					InterfaceRender.DrawRect(new Rectangle((int)(dRect.X - 8f * scale), (int)(dRect.Y + 48 * scale), (int)(258 * scale), (int)(dRect.Height - 48 * scale)), 0.95f);
					
					Vector2 tLoc = new Vector2(dRect.X - 8f * scale + 129 * scale, dRect.Y + 164 * scale);
					
					SpriteTools.sprite.Draw(
						InterfaceRender.interfaceTex,
						tLoc,
						new Rectangle(1024, 0, 320, 320),
						new Color(1f, 1f, 1f, alpha * 0.35f),
						0,
						new Vector2(160, 160),
						new Vector2(0.8f, 0.75f) * scale,
						SpriteEffects.None,
						1f
					);
					
					SpriteTools.sprite.Draw(
						InterfaceRender.interfaceTex,
						tLoc,
						new Rectangle(768, 64, 128, 128),
						new Color(1f, 1f, 1f, alpha * 0.125f),
						0,
						new Vector2(64, 64),
						1f * scale,
						SpriteEffects.None,
						1f
					);
					
					InterfaceRender.DrawRect(
						new Rectangle((int)(rLoc.X + upgItemXOffset * scale - 32f * scale), (int)(rLoc.Y + -10 * scale + upgItemYOffset * scale), (int)(272f * scale), (int)(80f * scale + ((upgradeType == 0) ? 37 : 0) * scale)),
						alpha,
						4
					);
					
					// The material selection comes from dialog menu level 8, the Upgrades level.
					int curSelection = 8;
					int selMat = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[curSelection]).selMaterial;
					
					InvLoot inLt = (upgradeType == 0) ? ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).transOutLoot[selMat].requiredLoot : ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).reqUpgradeLoot[selMat];
					LootDef inLf = LootCatalog.category[inLt.category].loot[inLt.catalogIdx];
					
					InvLoot ouLt = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).invLoot[selItem];
					LootDef ouLf = LootCatalog.category[ouLt.category].loot[ouLt.catalogIdx];
					
					LootDef exLf = null;
					InvLoot exLt = null;
					int exTotal = 0;
					
					if(upgradeType == 0){
						exLt = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).transOutLoot[selMat].catalystLoot;
						exLf = LootCatalog.category[exLt.category].loot[exLt.catalogIdx];
						
						exTotal = p.playerInv.GetMaterialDefCount(exLt.category, exLt.catalogIdx);
					}
					
					int inTotal = p.playerInv.GetMaterialDefCount(inLt.category, inLt.catalogIdx);
					
					int inReq = (upgradeType == 0) ? ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).transOutLoot[selMat].reqCount : ouLf.GetUpgradeMaterialCount(ouLt.upgrade);
					
					// inActive is true when the player owns enough of the required material;
					// exActive is true when at least one catalyst is owned.
					bool inActive = inTotal >= inReq;
					bool exActive = exTotal > 0;
					
					// The upgrade target is drawn small beside its name and large in the centre of
					// the left panel.
					InterfaceRender.DrawItem(rLoc + new Vector2(24, 49) * scale, upgradeLoot, alpha, 0.45f * scale, p, c, false, 1);
					Text.DrawText(upgradeLoot.GetName(), rLoc + new Vector2(44f, 49f) * scale, new Color(1f, 1f, 1f, alpha), 0.55f * scale, 0, infoW * scale);
					
					if(upgradeType == 0){
						InterfaceRender.DrawItem(tLoc, upgradeLoot, alpha, 1f * scale, p, c, false, 1);
						
						// With more than one transmutation choice, up and down arrows bob using
						// the fractional part of map.delta. Their alpha rises from 0 to 1 over the
						// first half of each cycle and falls back over the second. Example:
						// fraction 0.25 gives alpha 0.5, and 0.5 gives 1.
						if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).transOutLoot.Length > 1){
							float dv = ProjectTower.map.MapMgr.map.delta;
							dv = dv - (int)dv;
							
							float dvAlpha = 1;
							
							if(dv < 0.5f){
								dvAlpha = (dv) * 2;
							} else {
								dvAlpha = (1 - dv) * 2;
							}
							
							InterfaceRender.DrawArrow(tLoc + new Vector2(0f, -64f - dv * 10f) * scale, 2, dvAlpha, 1.5f * scale);
							InterfaceRender.DrawArrow(tLoc + new Vector2(0f, 64f + dv * 10f) * scale, 3, dvAlpha, 1.5f * scale);
						}
					} else {
						InterfaceRender.DrawItem(tLoc, upgradeLoot, alpha, 1f * scale, p, c, false, 1);
					}
					
					// Rows are the required material, then the catalyst when present, then the
					// salt cost. Materials show owned / required, and the catalyst always needs 1.
					// A shortfall draws in red, because green and blue drop to 0.
					int iter = 2;
					if(exLf != null)
						iter = 3;
					
					Vector2 lp = rLoc;
					
					rLoc.Y += 37f * scale + 8f * scale;
					
					for(int i=0;i<iter;i++){
						float subAlpha = inActive ? 1f : 0f;
						
						if(i < iter - 1){
							if(i == 1)
								subAlpha = exActive ? 1f : 0f;
							
							Text.DrawText((i == 1) ? exLf.titleStr : inLf.titleStr, lp + new Vector2(upgItemXOffset, 9f + upgItemYOffset) * scale, new Color(1f, 1f, 1f, alpha * ((inActive) ? 1f : 0.25f)), 0.45f * scale, 0, 175f * scale);
							InterfaceRender.DrawItem(lp + new Vector2(upgItemXOffset - 14, 11 + upgItemYOffset) * scale, (i == 1) ? exLf.img : inLf.img, 1, alpha, 0.325f * scale);
							Text.DrawFraction((i == 1) ? p.playerInv.GetMaterialDefCount(exLt.category, exLt.catalogIdx) : p.playerInv.GetMaterialDefCount(inLt.category, inLt.catalogIdx), (i == 1) ? 1 : inReq, lp + new Vector2(210 + upgItemXOffset, 9 + upgItemYOffset) * scale, new Color(1f, subAlpha, subAlpha, alpha), 0.45f * scale);
							
							lp.Y += 37f * scale;
						} else {
							int saltReq = (upgradeType == 0) ? ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).transOutLoot[selMat].saltCost : ouLf.GetUpgradeSaltCost(ouLt.upgrade);
							// The salt cost turns red when p.salt is below it.
							subAlpha = p.salt >= saltReq ? 1f : 0f;
							
							InterfaceRender.DrawSaltIcon(lp + new Vector2(upgItemXOffset - 14, 11 + upgItemYOffset) * scale, 0.375f * scale, alpha);
							Text.DrawScore(saltReq, lp + new Vector2(upgItemXOffset, 11 + upgItemYOffset) * scale, new Color(1f, subAlpha, subAlpha, alpha), 0.45f * scale, 0);
							
							lp.Y += 8 * scale;
						}
					}
					
				} catch{}

			}
			
			// Price box for shop lists, skipped when upgradeType is 9. When buying, it draws red
			// if value * quantity exceeds p.gold. In storeMode 1 it shows a tenth and is never
			// red. The figure is at least 1. Example: value 250 and quantity 2 in storeMode 1
			// gives 50.
			if(isLootDef && upgradeType != 9){
				
				int itemQty = ((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[5]).buyCount;
				
				float factor = 1;
				
				int price = ((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[5]).storeMode;
				
				float goldAlpha = lootDef.value * itemQty > p.gold ? 0f : 1f;
				
				if(price == 1){
					//selling, lower the def price to get the spread of the menu
					factor *= 0.1f;
					goldAlpha = 1f;
				}
				
				Vector2 subLoc = rLoc + new Vector2(117f, 408f) * scale;
				
				InterfaceRender.DrawRect(new Rectangle((int)(subLoc.X), (int)(subLoc.Y), (int)(150f * scale), (int)(40f * scale)), 0.95f * alpha);
				InterfaceRender.DrawGoldIcon(subLoc + new Vector2(20, 20) * scale, 0.6f * scale, alpha);
				Text.DrawScore(Math.Max(1, (int)(lootDef.value * itemQty * factor)), subLoc + new Vector2(130, 20) * scale, new Color(1f, goldAlpha, goldAlpha, alpha), 0.6f * scale, 2);
				
			}
			
			// Baseline for comparisons. It stays null when nothing comparable is equipped, and
			// each row then compares against 0.
			InvLoot equippedInvLoot = null;
			LootDef equippedLootDef = null;
			float slv = 0f;
			
			switch(lootDef.category){
				case 4:
					if(lootDef != null){
						DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
					}
					break; 
				// Weapons compare against loadout column 0 of the active loadout. On PAGE_UPGRADES
				// the Upgrades level's item becomes the baseline, and its compareLoot, when set,
				// becomes the item shown.
				case 0:
					
					if(c != null){
						if(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length){
							equippedInvLoot = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx];
							
							if(page == PAGE_UPGRADES){
								equippedInvLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).invLoot[selItem];
								equippedLootDef = LootCatalog.category[equippedInvLoot.category].loot[equippedInvLoot.catalogIdx];

								if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot != null){
									invLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot;
									lootDef = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
								}
							} else {
								equippedLootDef = LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
							}
						} else {
							if(page == PAGE_UPGRADES && ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot != null){
								invLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot;
								lootDef = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
							}
						}
					}
					
					switch(page){
						case PAGE_INFO:
							if(lootDef == null)
								break;
							
							DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
							
							break;
						
						case PAGE_STATS:
						case PAGE_UPGRADES:
							int statOffset = 0;
							
							// Each pass is one candidate row. A row takes a line only when
							// showStat stays true, so statOffset packs the shown rows with no
							// gaps.
							for(int i=0;i<13;i++){
								int str = 17;
								int strClassType = -1;
								float cv = 0;
								float scv = 0f;
								
								int slft = -1;
								
								bool showStat = true;
								
								switch(i){
									case 0:
										str = STRING_CLASS;
										// The weapon type picks the class label as type +
										// STRING_REQ_WEAP_TYPE_DAGGER; a result of
										// STRING_REQ_WEAP_TYPE_UNUSED_5 (type 21) shows the whip
										// label. The class row turns red when Equippable returns
										// 0.
										strClassType = lootDef.type + STRING_REQ_WEAP_TYPE_DAGGER;
										if(strClassType == STRING_REQ_WEAP_TYPE_UNUSED_5)
											strClassType = STRING_REQ_WEAP_TYPE_WHIP;
										
										cv = lootDef.values[5];
										slv = 0f;
										
										if(p != null){
											if(p.stats.Equippable(lootDef, 0) == 0)
												slv = -1f;
										}
										 
										break;
									
									case 1:
										// Second class row, for magic or prayer, taken from
										// values[6]. Flags 4 and 5 choose prayer, and the row is
										// hidden when the value is 0 or less.
										str = STRING_CLASS;
										strClassType = STRING_MAGIC_CLASS;
										switch(lootDef.flags){
											
											case 4:
											case 5:
												strClassType = STRING_PRAYER_CLASS;
												break;
										}
										cv = lootDef.values[6];
										slv = 0f;
										
										if(p != null){
											if(p.stats.Equippable(lootDef, 1) == 0)
												slv = -1f;
										}
										
										if(cv <= 0f)
											showStat = false;
										
										break;
									
									case 2:
										showStat = false;
										
										// The single attack row shows only for types 16 and 10,
										// which skip the slash and strike split below. cv is the
										// base attack times upgradeFac to the power of upgrade;
										// upgradeFac 1.1 at upgrade 2 multiplies by 1.21. scv is
										// the character's base damage, and slv compares it with
										// the equipped item's scaled value.
										if(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 16 ||
										   LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 10)
										{
											showStat = true;
										}
										
										str = STRING_WEAP_ATTACK;
										cv = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].values[0];
										scv = c.stats.attackVals.GetBaseDamage(invLoot);
										
										if(invLoot.upgrade > 0){
											cv *= (float)Math.Pow(
												(double)LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].upgradeFac,
												(double)invLoot.upgrade
											);
										}
										
										slv = scv - (equippedLootDef != null ? equippedInvLoot.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) : 0f);
										
										if(cv <= 0f)
											showStat = false;
										
										break;
									
									case 3:
										str = STRING_WEAP_SLASH;
										
										// Slash gets the blade factor's share of the value and
										// strike gets the rest. Example: a value of 100 with blade
										// factor 0.7 gives slash 70 and strike 30, for both raw
										// and scaled values.
										float v3f = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].GetWeaponBladeFactor();
										cv = invLoot.GetValue(0, p) * v3f;
										
										scv = invLoot.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) * v3f;
										if(equippedLootDef != null)
											slv = scv - ((equippedInvLoot?.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) * equippedLootDef.GetWeaponBladeFactor()) ?? 0f);
										
										if(cv <= 0f){
											showStat = false;
										} else {
											if(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 16 ||
											   LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 10)
											{
												showStat = false;
											}
										}
										
										break;
									
									case 4:
										str = STRING_WEAP_STRIKE;
										
										float v4f = 1 - LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].GetWeaponBladeFactor();
										cv = invLoot.GetValue(0, p) * v4f;
										
										scv = invLoot.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) * v4f;
										if(equippedLootDef != null)
											slv = scv - ((equippedInvLoot?.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) * (1f - equippedLootDef.GetWeaponBladeFactor())) ?? 0f);
										
										if(cv <= 0f){
											showStat = false;
										} else {
											if(LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 16 ||
											   LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].type == 10)
											{
												showStat = false;
											}
										}
										
										break;
									
									case 5:
										// The elemental row is chosen by lootDef.flags: 1 fire, 2
										// lightning, 3 poison, 4 frost, 5 holy, 6 dark, each
										// reading its own value index. The row is hidden when its
										// value is 0 or less.
										switch(lootDef.flags){
											
											case 1:
												str = STRING_WEAP_FIRE;
												cv = invLoot.GetValue(6, p);
												scv = invLoot.GetScaledValue(6, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
												
												if(equippedLootDef != null)
													slv = scv - (equippedInvLoot?.GetScaledValue(6, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) ?? 0f);
												
												break;
											
											case 2:
												str = STRING_WEAP_LIT;
												cv = invLoot.GetValue(7, p);
												scv = invLoot.GetScaledValue(7, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
												
												if(equippedLootDef != null)
													slv = scv - (equippedInvLoot?.GetScaledValue(7, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) ?? 0f);
												
												break;
											
											case 3:
												str = STRING_WEAP_POISON;
												cv = invLoot.GetValue(9, p);
												scv = invLoot.GetScaledValue(9, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
												
												if(equippedLootDef != null)
													slv = scv - (equippedInvLoot?.GetScaledValue(9, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) ?? 0f);
												
												break;
											
											case 4:
												str = STRING_WEAP_FROST;
												cv = invLoot.GetValue(10, p);
												break;
											
											case 5:
												str = STRING_WEAP_HOLY;
												cv = invLoot.GetValue(12, p);
												scv = invLoot.GetScaledValue(12, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
												if(equippedLootDef != null)
													slv = scv - (equippedInvLoot?.GetScaledValue(12, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) ?? 0f);
												break;
											
											case 6:
												str = STRING_WEAP_DARK;
												cv = invLoot.GetValue(13, p);
												scv = invLoot.GetScaledValue(13, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
												if(equippedLootDef != null)
													slv = scv - (equippedInvLoot?.GetScaledValue(13, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null) ?? 0f);
												break;
											
										}
										
										if(cv <= 0f)
											showStat = false;
										
										break;
									
									case 6:
										// Scaling rows read values[1] for strength, [2] for
										// dexterity, [4] for magic and [3] for wisdom, and are
										// hidden when 0 or less.
										str = STRING_WEAP_SCL_STR;
										cv = lootDef.values[1];
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[1] : 0);

										if(cv <= 0f)
											showStat = false;
										break;
									
									case 7:
										str = STRING_WEAP_SCL_DEX;
										cv = lootDef.values[2];
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[2] : 0);

										if(cv <= 0f)
											showStat = false;
										break;
									
									case 8:
										str = STRING_WEAP_SCL_MAG;
										cv = lootDef.values[4];
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[4] : 0);

										if(cv <= 0f)
											showStat = false;
										break;
									
									case 9:
										str = STRING_WEAP_SCL_WIS;
										cv = lootDef.values[3];
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[3] : 0);

										if(cv <= 0f)
											showStat = false;
										break;
									
									case 10:
										// Elemental scaling comes from values[9]; flags 1, 2, 3
										// and 6 label it magic, and flags 4 and 5 label it wisdom.
										switch(lootDef.flags){
											case 1:
											case 2:
											case 3:
											case 6:
												str = STRING_WEAP_SCL_MAG;
												cv = lootDef.values[9];
												slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[9] : 0);
												break;
											
											case 4:
											case 5:
												str = STRING_WEAP_SCL_WIS;
												cv = lootDef.values[9];
												slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[9] : 0);
												break;
										}

										if(cv <= 0f)
											showStat = false;
										break;
									
									case 12:
										// The weight difference is reversed to equipped minus new,
										// so a lighter item shows green.
										str = STRING_WEIGHT;
										cv = lootDef.weight;
										slv = ((equippedLootDef != null) ? equippedLootDef.weight : 0) - cv;
										break;
									
									case 13:
										str = STRING_DURABILITY;
										slft = (int)lootDef.durability;
										cv = lootDef.durability;
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.durability : 0);
										break;
									
									default:
										showStat = false;
										break;
								}
								
								Vector2 v2 = rLoc + new Vector2(16, colStart + statOffset * info_line) * scale;

								if(showStat){
									Color colr = new Color(1f, 1f, 1f, alpha);
									
									// Weapon rows ignore differences within 0.01, so rounding
									// noise stays white. Shield, armor and magic rows colour any
									// nonzero difference.
									if(slv > 0.01f)
										colr = new Color(0.2f, 1, 0.2f, alpha);
									if(slv < -0.01f)
										colr = new Color(1, 0.2f, 0.2f, alpha);
									
									// Class rows print the label, the required level and the class
									// name on one line. Other rows print a dimmer label, with the
									// value right-aligned at infoW.
									if(strClassType > -1){
										Text.DrawText(strs[str], v2, colr, txtSz * scale, 0);
										v2.X += (Text.GetStringSpace(strs[str], txtSz * 0.8f, p, 0) * scale + 8f * scale);
										Text.DrawScore((int)cv, v2, colr, txtSz * scale, 0);
										v2.X += 18 * scale;
										Text.DrawText(strs[strClassType], v2, colr, txtSz * scale, 0, 180f * scale);
									} else {
										
										Text.DrawText(strs[str], v2, new Color(1f, 1f, 1f, alpha * 0.8f), txtSz * scale, 0, 140f * scale);
										
									}
									
									if(slft > -1){
										Text.DrawFraction((int)cv, slft, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale);
									}
									else if(str == STRING_WEAP_SCL_DEX || str == STRING_WEAP_SCL_STR || str == STRING_WEAP_SCL_WIS || str == STRING_WEAP_SCL_MAG){
										
										// Scaling shows a letter until percentAlpha reaches 1, and
										// then the number cv * 1.25. The letter index is
										// STRING_SCL_N - (int)(cv * 2), clamped to S..E. Example:
										// cv 0.5 gives E, 1.5 gives C, and 3 or more gives S.
										if(p.stats.percentAlpha < 1f){
											int param = STRING_SCL_N - (int)(cv * 2f);
											
											if(param < STRING_SCL_S)
												param = STRING_SCL_S;
											if(param > STRING_SCL_E)
												param = STRING_SCL_E;
											
											Text.DrawText(strs[param], v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										} else if(p.stats.percentAlpha >= 1f){

											Text.DrawScore(cv * 1.25f, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										}
										
									} else {
										// Damage rows print the scaled value at infoW. When it
										// differs from the raw value, the raw value is printed to
										// its left with an arrow between the two.
										if(str == STRING_WEAP_ATTACK || str == STRING_WEAP_SLASH || str == STRING_WEAP_STRIKE ||
											str == STRING_WEAP_SPARK || str == STRING_WEAP_NATURAL || str == STRING_WEAP_MAGIC ||
											str == STRING_WEAP_FIRE || str == STRING_WEAP_LIT || str == STRING_WEAP_POISON || str == STRING_WEAP_FROST || str == STRING_WEAP_HOLY || str == STRING_WEAP_DARK)
										{
											Text.DrawScore(scv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
											
											if(cv != scv){
												Text.DrawScore(cv, v2 + new Vector2(130, 0) * scale, colr, txtSz * scale, 2);
												InterfaceRender.DrawArrow(v2 + new Vector2(150f, 0) * scale, 1, alpha, 1f * scale);
											}
											
										} else if(str != STRING_SCL_N && str != STRING_CLASS) {
											
											if(str >= STRING_REQ_STR && str <= STRING_REQ_WIS && cv <= 0f)
												Text.DrawText(strs[STRING_SCL_N], v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
											else
												Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										}
									}
									statOffset++;
								}
							}
							
							
							
							break;
						
					}
					break;
				case 1:
					// Shields compare against loadout column 1. Off the upgrade page, a stored
					// index below 128 reads the shield catalog, and one of 128 or more reads the
					// weapon catalog after the offset is removed. An index out of range leaves no
					// baseline LootDef.
					if(c != null){
						if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1){
							equippedInvLoot = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx];
							
							if(page == PAGE_UPGRADES){
								equippedInvLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).invLoot[selItem];
								equippedLootDef = LootCatalog.category[equippedInvLoot.category].loot[equippedInvLoot.catalogIdx];
								
								if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot != null){
									invLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot;
									lootDef = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
								}
							} else {
								if(c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 0 ||
									c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 1)
								{
									
									try{
										if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < STRING_REQ_WEAP_TYPE_UNUSED_7){
											if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootCatalog.category[1].loot.Length)
												equippedLootDef = LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx];
										} else {
											if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - STRING_REQ_WEAP_TYPE_UNUSED_7 < LootCatalog.category[0].loot.Length)
												equippedLootDef = LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - STRING_REQ_WEAP_TYPE_UNUSED_7];
										}
									} catch{}
								}
							}
						} else if(page == PAGE_UPGRADES){
							if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot != null){
								invLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot;
								lootDef = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
							}
						}
					}
					
					switch(page){
						case PAGE_INFO:
							if(lootDef == null)
								break;
							
							DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
							
							break;
						
						case PAGE_STATS:
						case PAGE_UPGRADES:
							int statOffset = 0;
							
							for(int i=0;i<14;i++){
								int str = 0;
								int strClassType = -1;
								float cv = 0f;
								int slft = -1;
								
								bool showStat = true;
								
								switch(i){
									case 0:
										str = STRING_CLASS;
										// The shield class label is type + STRING_SHIELD_BUCKLER,
										// with type 5 mapped to the round shield label. It turns
										// red when itemClass[5] is below the required level in
										// values[9].
										strClassType = lootDef.type + STRING_SHIELD_BUCKLER;
										if(lootDef.type == 5)
											strClassType = STRING_SHIELD_ROUND;
										cv = lootDef.values[9];
										 
										slv = 0f;
										if(p != null && p.stats.itemClass[5] < cv){
											slv = -1f;
										}
										
										break;
									
									case 1:
										str = STRING_CLASS;
										strClassType = STRING_MAGIC_CLASS;
										
										cv = lootDef.values[10];
										
										slv = 0f;
										if(cv <= 0f)
											showStat = false;
										
										break;
									
									case 2:
										str = STRING_SHIELD_REDUC;
										
										// In enhanced game mode, the reduction row shows the
										// catalog's values[0] and compares it only with an
										// equipped category 1 item. Otherwise both sides go
										// through GetValue(0, p).
										if(GameModeMgr.IsGameEnhanced()){
											cv = lootDef.values[0];
											
											slv = cv - ((equippedInvLoot != null && equippedInvLoot.category == 1) ? LootCatalog.category[1].loot[equippedInvLoot.catalogIdx].values[0] : 0f);
										} else {
											cv = invLoot.GetValue(0, p);
											
											slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(0, p) : 0f);
										}
										
										break;
									
									case 3:
										str = STRING_SHIELD_PHYS;
										cv = invLoot.GetValue(2, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(2, p) : 0f);
										break;
									
									case 4:
										str = STRING_SHIELD_BLADED;
										cv = invLoot.GetValue(5, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(5, p) : 0f);
										break;
									
									case 5:
										str = STRING_SHIELD_FIRE;
										cv = invLoot.GetValue(3, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(3, p) : 0f);
										break;
									
									case 6:
										str = STRING_SHIELD_LIT;
										cv = invLoot.GetValue(4, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(4, p) : 0f);
										break;
									
									case 7:
										str = STRING_SHIELD_POISON;
										cv = invLoot.GetValue(6, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(6, p) : 0f);
										break;
									
									case 8:
										str = STRING_SHIELD_HOLY;
										cv = invLoot.GetValue(7, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(7, p) : 0f);
										break;
									
									case 9:
										str = STRING_SHIELD_DARK;
										cv = invLoot.GetValue(8, p);
										
										slv = cv - ((equippedInvLoot != null) ? equippedInvLoot.GetValue(8, p) : 0f);
										break;
									
									case 10:
										str = STRING_WEIGHT;
										cv = lootDef.weight;
										slv = ((equippedLootDef != null) ? equippedLootDef.weight : 0) - cv;
										break;
									
									case 14:
										if(page == PAGE_UPGRADES){
											showStat = false;
										} else {
											str = STRING_DURABILITY;
											slft = (int)lootDef.durability;
											cv = lootDef.durability;
											slv = cv - ((equippedLootDef != null) ? equippedLootDef.durability : 0);
										}
										break;
									
									default:
										showStat = false;
										break;
								}
							
								Vector2 v2 = rLoc + new Vector2(16, colStart + statOffset * info_line) * scale;
								
								if(showStat){
									Color colr = new Color(1f, 1f, 1f, alpha);
									
									if(slv > 0f)
										colr = new Color(0.2f, 1, 0.2f, alpha);
									if(slv < 0f)
										colr = new Color(1, 0.2f, 0.2f, alpha);
								
									
									if(strClassType > -1){
										Text.DrawText(strs[str], v2, colr, txtSz * scale, 0);
										v2.X += (Text.GetStringSpace(strs[str], txtSz * 0.8f, p, 0) * scale + 8f * scale);
										Text.DrawScore((int)cv, v2, colr, txtSz * scale, 0);
										v2.X += 18 * scale;
										Text.DrawText(strs[strClassType], v2, colr, txtSz * scale, 0, 180f * scale);
									} else {
										
										Text.DrawText(strs[str], v2, new Color(1f, 1f, 1f, alpha * 0.8f), txtSz * scale, 0, 140f * scale);
										
									}
									
									if(slft > -1){
										Text.DrawFraction((int)cv, slft, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale);
									}
									else if(i >= 2)
									{
										// Rows from index 10 onward show a dash instead of a value
										// of 0 or less.
										if(i >= 10){
											if(cv <= 0){
												Text.DrawText(strs[STRING_SCL_N], v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
											} else {
												Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);	
											}
										} else {
											Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										}
									}
									statOffset++;
								}
							}
							
							break;
						
					}
					break;
				// Armor compares against the equipped piece of the same type, provided its indices
				// are in range.
				case 2:
					switch(lootDef.type){
						case 0:
							if(c.equipment.helm.catalogIdx > -1 && c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length && c.equipment.helm.invIdx > -1){
								equippedInvLoot = p.playerInv.inventory[c.equipment.helm.invIdx];
								equippedLootDef = LootCatalog.category[2].loot[c.equipment.helm.catalogIdx];
							}
							break;
						
						case 1:
							if(c.equipment.armor.catalogIdx > -1 && c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length && c.equipment.armor.invIdx > -1){
								equippedInvLoot = p.playerInv.inventory[c.equipment.armor.invIdx];
								equippedLootDef = LootCatalog.category[2].loot[c.equipment.armor.catalogIdx];
							}
							break;
						
						case 2:
							if(c.equipment.gloves.catalogIdx > -1 && c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length && c.equipment.gloves.invIdx > -1){
								equippedInvLoot = p.playerInv.inventory[c.equipment.gloves.invIdx];
								equippedLootDef = LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx];
							}
							break;
						
						case 3:
							if(c.equipment.boots.catalogIdx > -1 && c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length && c.equipment.boots.invIdx > -1){
								equippedInvLoot = p.playerInv.inventory[c.equipment.boots.invIdx];
								equippedLootDef = LootCatalog.category[2].loot[c.equipment.boots.catalogIdx];
							}
							break;
					}
					
					// On the upgrade page, the Upgrades level's item replaces that baseline, as it
					// does for weapons and shields.
					if(c != null && page == PAGE_UPGRADES){
						equippedInvLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).invLoot[selItem];
						equippedLootDef = LootCatalog.category[equippedInvLoot.category].loot[equippedInvLoot.catalogIdx];
						
						if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot != null){
							invLoot = ((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).compareLoot;
							lootDef = LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
						}
					}
					
					switch(page){
						case PAGE_INFO:
							if(lootDef == null)
								break;
							
							DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
							
							break;
						
						case PAGE_STATS:
						case PAGE_UPGRADES:
							int statOffset = 0;
							
							for(int i=0;i<13;i++){
								int str = 9;
								int strClassType = -1;
								float cv = 0;
								int slft = -1;
								
								bool showStat = true;
								
								switch(i){
									case 0:
										str = STRING_CLASS;
										// A values[7] of 0 or less marks light armor, checked
										// against itemClass[28]; otherwise the armor is checked
										// against itemClass[16]. Either check turns the row red
										// when that class is below the required level in
										// values[8].
										strClassType = STRING_ARMOR;
										if(lootDef.values[7] <= 0f)
											strClassType = STRING_LIGHT_ARMOR;
										
										cv = lootDef.values[8];
										 
										slv = 0f;
										if(p != null){
											if(lootDef.values[7] <= 0f){
												if(p.stats.itemClass[28] < cv)
													slv = -1f;
											} else {
												if(p.stats.itemClass[16] < cv)
													slv = -1f;
											}
										}
										
										break;
									
									case 1:
										str = STRING_CLASS;
										strClassType = STRING_MAGIC_CLASS;
										
										cv = lootDef.values[9];
										
										slv = 0f;
										if(cv <= 0f)
											showStat = false;
										
										break;
									
									case 2:
										// Defence rows take GetValue indices 0 physical, 3 bladed,
										// 1 fire, 2 lightning, 4 poison, 5 holy and 6 dark, in
										// that display order.
										str = STRING_ARMOR_PHYS;
										cv = invLoot.GetValue(0, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(0, p) : 0f);
										break;
									
									case 3:
										str = STRING_ARMOR_BLADED;
										cv = invLoot.GetValue(3, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(3, p) : 0f);
										break;
									
									case 4:
										str = STRING_ARMOR_FIRE;
										cv = invLoot.GetValue(1, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(1, p) : 0f);
										break;
									
									case 5:
										str = STRING_ARMOR_LIT;
										cv = invLoot.GetValue(2, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(2, p) : 0f);
										break;
									
									case 6:
										str = STRING_ARMOR_POISON;
										cv = invLoot.GetValue(4, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(4, p) : 0f);
										break;
									
									case 7:
										str = STRING_ARMOR_HOLY;
										cv = invLoot.GetValue(5, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(5, p) : 0f);
										break;
									
									case 8:
										str = STRING_ARMOR_DARK;
										cv = invLoot.GetValue(6, p);
										
										slv = cv - ((equippedLootDef != null) ? equippedInvLoot.GetValue(6, p) : 0f);
										break;
									
									case 9:
										str = STRING_ARMOR_POISE;
										// Poise is half of values[7], on both sides of the
										// comparison.
										cv = lootDef.values[7] * 0.5f;
										
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.values[7] * 0.5f : 0f);
										break;
									
									case 12:
										str = STRING_WEIGHT;
										cv = lootDef.weight;
										slv = ((equippedLootDef != null) ? equippedLootDef.weight : 0) - cv;
										break;
									case 13:
										str = STRING_DURABILITY;
										slft = (int)lootDef.durability;
										cv = lootDef.durability;
										slv = cv - ((equippedLootDef != null) ? equippedLootDef.durability : 0);
										break;
									default:
										showStat = false;
										break;
								}
								
								Vector2 v2 = rLoc + new Vector2(16, colStart + statOffset * info_line) * scale;
								
								if(showStat){
									Color colr = new Color(1f, 1f, 1f, alpha);
									
									if(slv > 0f)
										colr = new Color(0.2f, 1, 0.2f, alpha);
									if(slv < 0f)
										colr = new Color(1, 0.2f, 0.2f, alpha);
								
									
									if(strClassType > -1){
										Text.DrawText(strs[str], v2, colr, txtSz * scale, 0);
										v2.X += (Text.GetStringSpace(strs[str], txtSz * 0.8f, p, 0) * scale + 8f * scale);
										Text.DrawScore((int)cv, v2, colr, txtSz * scale, 0);
										v2.X += 18 * scale;
										Text.DrawText(strs[strClassType], v2, colr, txtSz * scale, 0, 180f * scale);
									} else {
										
										Text.DrawText(strs[str], v2, new Color(1f, 1f, 1f, alpha * 0.8f), txtSz * scale, 0, 140f * scale);
										
									}
									
									if(slft > -1){
										Text.DrawFraction((int)cv, slft, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale);
									}
									else if(str == STRING_REQ_FORT || str == STRING_S_REQ_DEX || str == STRING_S_REQ_MAG || str == STRING_S_REQ_WIS){
										if(cv <= 0f){
											Text.DrawText(strs[STRING_SCL_N], v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										} else {
											Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
										}
									}
									else if(i >= 2)
									{
										Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
									}
									statOffset++;
								}
							}
							
							break;
						
					}
					break;
				case 7:
					if(lootDef != null){
						DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
					}
					break;
				case 6:
					if(lootDef != null){
						DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
					}
					break;
				case 3:
					if(lootDef != null){
						DrawLootDesc(p, lootDef, rLoc, info_line, colStart, txtSz, alpha, scale);
					}
					break;
				// Magic shows up to three rows, then its description two lines lower. The first
				// class row uses values[0] and shows prayer for types 4 and 5. A second class row
				// uses values[1] when it is above 0. The cost row is values[2] / 2 and turns red
				// when the player's MP is below it; values[2] of 30 shows 15.
				case 5:
					if(lootDef != null){
						
						int statOffset = 0;
						
						for(int i=0;i<3;i++){
							int str = STRING_MAGIC_COST;
							
							float cv = 0f;
							
							slv = 0f;
							
							int strClassType = -1;
							bool showStat = true;
							
							switch(i){
								case 0:
									str = STRING_CLASS;
									strClassType = STRING_MAGIC_CLASS;
									
									if(lootDef.type == 5 || lootDef.type == 4)
										strClassType = STRING_PRAYER_CLASS;
									
									cv = lootDef.values[0];
									
									slv = 0f;
									if(p != null && p.stats.Equippable(lootDef, -1) == 0)
										slv = -1f;
									
									break;
								
								case 1:
									str = STRING_CLASS;
									strClassType = STRING_MAGIC_CLASS;
									
									cv = lootDef.values[1];
									
									slv = 0f;
									if(cv <= 0f)
										showStat = false;
									
									break;
								
								case 2:
									str = STRING_MAGIC_COST;
									cv = lootDef.values[2] / 2f;
									slv = (p.stats.GetMP() < cv) ? -1 : 0;
									
									break;
									
							}
							
							Vector2 v2 = rLoc + new Vector2(16, colStart + statOffset * info_line) * scale;
							
							if(showStat){
								Color colr = new Color(1f, 1f, 1f, alpha);
								
								if(slv > 0f)
									colr = new Color(0.2f, 1, 0.2f, alpha);
								if(slv < 0f)
									colr = new Color(1, 0.2f, 0.2f, alpha);
								
								if(strClassType > -1){
									Text.DrawText(strs[str], v2, colr, txtSz * scale, 0);
									v2.X += (Text.GetStringSpace(strs[str], txtSz * 0.8f, p, 0) * scale + 8f * scale);
									Text.DrawScore((int)cv, v2, colr, txtSz * scale, 0);
									v2.X += 18 * scale;
									Text.DrawText(strs[strClassType], v2, colr, txtSz * scale, 0);
								} else {
									
									Text.DrawText(strs[str], v2, new Color(1f, 1f, 1f, alpha * 0.8f), txtSz * scale, 0, 160f * scale);
									
								}
								
								if(i >= 2){
									Text.DrawScore(cv, v2 + new Vector2(infoW, 0) * scale, colr, txtSz * scale, 2);
								}
								statOffset++;
							}
							
							
						}
						
						DrawLootDesc(p, lootDef, rLoc + new Vector2(0, info_line * 2) * scale, info_line, colStart, txtSz, alpha, scale);
						
					}
					break;
				
			}
					
					
		}
		
		/// <summary>
		/// Draws the wrapped description inside a scroll window. Text taller than 250 pixels
		/// scrolls: descScroll is clamped to the overflow H, and a bar shows the thumb. Example: 15
		/// lines of 24 pixels make 360, so H is 110 and the thumb is about 201 pixels, placed at
		/// (290 - 201) * descScroll / 110. Shorter text resets descScroll to 0.
		/// </summary>
		static void DrawLootDesc(Player p, LootDef slootDef, Vector2 startingVec, float line, float descStart, float textSize, float alpha, float scale){
			if(slootDef.descStr == null)
				slootDef.descStr = WordWrap.Wrap(p, slootDef.desc[Game1.language], WORD_WRAP, 2);
			
			float descAlphaScale = 1;
			
			float allowedHeight = (250f) * descAlphaScale;
			
			float alpha2 = -1;
			float defScrollFactor = 1;
			
			if(line * slootDef.descStr.Length > allowedHeight){
				
				float H = line * slootDef.descStr.Length - allowedHeight;
				
				if(p.playerInv.descScroll > H){
					p.playerInv.descScroll = H;
				}
				
				alpha2 = p.playerInv.descScroll / H;
				
				defScrollFactor = (allowedHeight) / (line * slootDef.descStr.Length);
			} else {
				p.playerInv.descScroll = 0f;
			}
			
			for(int i=0;i<slootDef.descStr.Length;i++){
				Vector2 v2 = startingVec + new Vector2(16, descStart + 8f + line * i) * scale * descAlphaScale;
				
				v2.Y -= p.playerInv.descScroll * scale;
				
				float newAlpha = 1;
				
				// Lines fade out over 20 pixels above the top of the text area, and over 100
				// pixels below a point infoW pixels under that top.
				if(v2.Y < startingVec.Y + descStart * scale){
					float v = startingVec.Y + descStart * scale - v2.Y;
					newAlpha *= (20f * scale * descAlphaScale - v) / (20f * scale * descAlphaScale);
				}
				if(v2.Y > startingVec.Y + descStart * scale + infoW * scale * descAlphaScale){
					float v = v2.Y - (startingVec.Y + descStart * scale + infoW * scale * descAlphaScale);
					newAlpha *= (100f * scale * descAlphaScale - v) / (100f * scale * descAlphaScale);
				}
				
				Text.DrawText(slootDef.descStr[i], v2, new Color(1f, 1f, 1f, alpha * newAlpha), textSize * scale, 0, colW * scale * descAlphaScale, p, 2);
			}
			
			// alpha2 stays -1 when no scrolling is needed, so no bar is drawn.
			if(alpha2 > -1){
				InterfaceRender.DrawRect(new Rectangle((int)(startingVec.X + 252 * scale * descAlphaScale), (int)(startingVec.Y + 36f * scale * descAlphaScale), (int)(4 * scale * descAlphaScale), (int)(290 * scale * descAlphaScale)), 0.5f, 1);
				
				InterfaceRender.DrawRect(new Rectangle((int)(startingVec.X + 248 * scale * descAlphaScale), (int)(startingVec.Y + 36f * scale * descAlphaScale + ((290f - (290f * defScrollFactor)) * alpha2 * scale * descAlphaScale)), (int)(12 * scale * descAlphaScale), (int)((290 * defScrollFactor) * scale * descAlphaScale)), 1f, 1);
			}
		}
		
		/// <summary>
		/// Draws the category icons between the CHAR_LB and CHAR_RB labels and lets the mouse pick
		/// a category. Up to four icons are visible. With more than three categories the row
		/// shrinks to 75% and scrolls by catScroll. A click sets the Storefront or Upgrades
		/// selection directly and reloads its loot. The local selCategory change only affects the
		/// highlight drawn in this call.
		/// </summary>
		internal static void DrawCategories(Player p, Rectangle dRect, float alpha, int[] categories, int selCategory, float catScroll, float scale){
			float width = 48f;
			float centerBuffer = 72f;
			
			// Row width is width times (the visible icon count, at most 4, plus 2). Example with 6
			// categories: 48 * 6 = 288, shrunk to 216 with width 36. The row then starts 120 - 108
			// = 12 pixels right of the box, after the 14-pixel shift left.
			float catLen = width * (((categories.Length < 4f) ? categories.Length : 4f) + 2f);
			
			if(categories.Length > 3){
				catLen = catLen * 0.75f;
				width = width * 0.75f;
				dRect.X -= 14;
				centerBuffer += 10;
			} else {
				catScroll = 0;
			}
				
			float catHalf = catLen / 2f;
			
			dRect.X += (int)((120f - catHalf) * scale);
			
			Text.DrawText(InterfaceRender.CHAR_LB, new Vector2(dRect.X, dRect.Y) + new Vector2(32, 24) * scale, new Color(1f, 1f, 1f, alpha * 0.8f), 0.75f * scale, 1);
			Text.DrawText(InterfaceRender.CHAR_RB, new Vector2(dRect.X, dRect.Y) + new Vector2(centerBuffer + ((categories.Length < 4f) ? categories.Length : 4f) * width, 24f) * scale, new Color(1f, 1f, 1f, alpha * 0.8f), 0.75f * scale, 1);
			
			for(int i=0;i<categories.Length;i++){
				// Icon 8 is the default for categories not listed below.
				int icon = 8;
				
				switch(categories[i]){
					case CATEGORY_HELM:
						icon = 4;
						break;
					case CATEGORY_ARMOR:
						icon = 5;
						break;
					case CATEGORY_GLOVES:
						icon = 1;
						break;
					case CATEGORY_WEAPON:
						icon = 7;
						break;
					case CATEGORY_CONSUMABLE:
						icon = 9;
						break;
					case CATEGORY_BOOTS:
						icon = 16;
						break;
					case CATEGORY_SHIELD:
						icon = 6;
						break;
					case CATEGORY_BLACKSMITH:
						icon = 10;
						break;
				}
				
				float extra = (selCategory == i) ? 1f : 0f;
				
				Vector2 dLoc = new Vector2(dRect.X, dRect.Y) + new Vector2((i - catScroll) * width + 80f, 24) * scale;
				
				float catAlpha = alpha;
				
				// catAlpha drops by 1 for each slot an icon sits left of the window or beyond the
				// fourth visible slot.
				if(i - catScroll < 0f)
					catAlpha += (i - catScroll);
				
				if(i - catScroll > 3f)
					catAlpha -= ((i - catScroll) - 3f);
				
				Rectangle catRect = new Rectangle((int)(dLoc.X - 20f * scale), (int)(dLoc.Y - 20f * scale), (int)(40 * scale), (int)(40 * scale));
				
				if(MouseMgr.IsMouseInRect(p, catRect)){
					
					bool allowCategoryUpdate = true;
					
					// On the Upgrades level, the mouse can change category only on its page 0.
					if(p.dialog.menuMgr.active){
						int menuSelection = p.dialog.menuMgr.curLev;
						switch(menuSelection){
							case 8:
								if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).page != 0){
									allowCategoryUpdate = false;
								}
								
								break;
						}
					}
					
					if(allowCategoryUpdate){
						
						InterfaceRender.DrawRect(catRect, catAlpha * 0.5f, 2);
						
						if(MouseMgr.isClick){
							if(p.dialog.menuMgr.active){

								int menuSelection = p.dialog.menuMgr.curLev;
								
								switch(menuSelection){
									case 5:
										((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[5]).selCategory = i;
										((ProjectTower.player.dialog.levels.Storefront)p.dialog.menuMgr.menuLevel[5]).SetLootFromCategory(p);
										break;
									
									case 8:
										if(((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).page == 0){
											((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).selCategory = i;
											((ProjectTower.player.dialog.levels.Upgrades)p.dialog.menuMgr.menuLevel[8]).SetLootFromCategory(p);
										}

										break;
								}
							}
							
							selCategory = i;
						}
					}

				}
				
				// The selected icon gets a full box and a larger, fully opaque icon; the others
				// draw at half alpha.
				if(selCategory == i){
					InterfaceRender.DrawRect(catRect, catAlpha, 2);
				}
				
				InterfaceRender.DrawIcon(icon, dLoc, (0.6f + extra * 0.1f) * scale, catAlpha * (0.5f + extra * 0.5f));
				
			}
		}
		
		internal int GetItemCount(){
			return items.Count;
		}

		/// <summary>
		/// Returns a new list of the same inventory indices ordered by the player's sort mode. Mode
		/// 0 orders by inventory index, mode 1 puts equipped items first, mode 2 puts the highest
		/// upgrade first, and mode 3 orders by category, sub-type and a key value. Modes 1 and 2
		/// break ties by category, then SortOffhandSubtype. LINQ ordering is stable, so remaining
		/// ties keep their incoming order. A mode outside 0..3 returns an empty list.
		/// </summary>
		internal static List<int> SortItemList(List<int> items, Player p){
			List<int> newItems = new List<int>();
			
			switch ((ProjectTower.gamestate.GameStateManager.GetMainCharacter().GetPlayer() == p) ? ConfigMgr.itemSortP1 : ConfigMgr.itemSortP2)
			{
				
				case 0:
					{
						newItems = items.OrderBy(x => x).ToList();
					}
					break;
				
				case 1:
					{
						newItems = items.OrderByDescending(x => p.playerInv.inventory[x].equipped ? 1 : 0).ThenBy(x => p.playerInv.inventory[x].category).ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x].category].loot[p.playerInv.inventory[x].catalogIdx].type)).ToList();
					}
					break;
					
				case 2:
					{
						newItems = items.OrderByDescending(x => p.playerInv.inventory[x].upgrade).ThenBy(x => p.playerInv.inventory[x].category).ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x].category].loot[p.playerInv.inventory[x].catalogIdx].type)).ToList();
					}
					break;
				
				case 3:
					{
						// Key value per category: values[5] for category 0, [8] for category 2,
						// [9] for category 1 and [0] for category 5. Other categories fall back to
						// the inventory index itself.
						newItems = items.OrderBy(x => p.playerInv.inventory[x].category).ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x].category].loot[p.playerInv.inventory[x].catalogIdx].type)).ThenBy(x => LootCatalog.category[p.playerInv.inventory[x].category].loot[p.playerInv.inventory[x].catalogIdx].type).ThenBy(x => 
							{
								var searchFlag = -1;
								int sortCat = p.playerInv.inventory[x].category;
								if(sortCat == 0)
									searchFlag = 5;
								else if(sortCat == 2)
									searchFlag = 8;
								else if(sortCat == 1)
									searchFlag = 9;
								else if(sortCat == 5)
									searchFlag = 0;
								else
									return x;
								
								return LootCatalog.category[p.playerInv.inventory[x].category].loot[p.playerInv.inventory[x].catalogIdx].values[searchFlag];
							}
						).ThenByDescending(x => p.playerInv.inventory[x].upgrade).ToList();
					}
					break;
				
			}
			
			return newItems;
		}
		
		/// <summary>
		/// Uses the same orderings as SortItemList and also reports where each sorted entry sat in
		/// the input. Example in mode 0: items [7, 3, 5] give [3, 5, 7] and idxList [1, 2, 0].
		/// </summary>
		internal static List<int> SortItemListWithIdx(List<int> items, Player p, out List<int> idxList){
			List<int> newItems = new List<int>();
			List<int> unsortedIndexList = new List<int>();

			switch ((ProjectTower.gamestate.GameStateManager.GetMainCharacter().GetPlayer() == p) ? ConfigMgr.itemSortP1 : ConfigMgr.itemSortP2)
			{
				
				case 0:
					{
						var pairItems = items.Select((item, index) => new { item, index })
							.OrderBy(x => x.item)
							.ToList();

						newItems = pairItems.Select(x => x.item).ToList();

						unsortedIndexList = pairItems.Select(x => x.index).ToList();
					}
					break;

				case 1:
					{
						var pairItems = items.Select((item, index) => new { item, index })
							.OrderByDescending(x => p.playerInv.inventory[x.item].equipped ? 1 : 0)
							.ThenBy(x => p.playerInv.inventory[x.item].category)
							.ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x.item].category].loot[p.playerInv.inventory[x.item].catalogIdx].type))
							.ToList();

						newItems = pairItems.Select(x => x.item).ToList();

						unsortedIndexList = pairItems.Select(x => x.index).ToList();
					}
					break;
					
				case 2:
					{
						var pairItems = items.Select((item, index) => new { item, index })
							.OrderByDescending(x => p.playerInv.inventory[x.item].upgrade)
							.ThenBy(x => p.playerInv.inventory[x.item].category)
							.ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x.item].category].loot[p.playerInv.inventory[x.item].catalogIdx].type))
							.ToList();

						newItems = pairItems.Select(x => x.item).ToList();

						unsortedIndexList = pairItems.Select(x => x.index).ToList();
					}
					break;
				
				case 3:
					{
						var pairItems = items.Select((item, index) => new { item, index })
							.OrderBy(x => p.playerInv.inventory[x.item].category).ThenBy(x => SortOffhandSubtype(LootCatalog.category[p.playerInv.inventory[x.item].category].loot[p.playerInv.inventory[x.item].catalogIdx].type))
							.ThenBy(x => LootCatalog.category[p.playerInv.inventory[x.item].category].loot[p.playerInv.inventory[x.item].catalogIdx].type)
							.ThenBy(x =>
							{
								var searchFlag = -1;
								int sortCat = p.playerInv.inventory[x.item].category;
								if (sortCat == 0)
									searchFlag = 5;
								else if (sortCat == 2)
									searchFlag = 8;
								else if (sortCat == 1)
									searchFlag = 9;
								else if (sortCat == 5)
									searchFlag = 0;
								else
									return x.item;

								return LootCatalog.category[p.playerInv.inventory[x.item].category].loot[p.playerInv.inventory[x.item].catalogIdx].values[searchFlag];
							})
							.ThenByDescending(x => p.playerInv.inventory[x.item].upgrade)
							.ToList();

						newItems = pairItems.Select(x => x.item).ToList();

						unsortedIndexList = pairItems.Select(x => x.index).ToList();
					}
					break;
				
			}
			
			idxList = unsortedIndexList;
			return newItems;
		}

		/// <summary>
		/// Sort rank by catalog type: types 0 to 3 rank 2, types 9, 14 and 16 rank 3, and all
		/// others rank 1, so in ascending order types 9, 14 and 16 come last within a category. The
		/// rank is applied to the type of every category, not only category 0.
		/// </summary>
		static int SortOffhandSubtype(int type){
			int offhandSort = 1;
			switch(type){
				case 0:
				case 1:
				case 2:
				case 3:
					offhandSort = 2;
					break;
				case 14:
				case 16:
				case 9:
					offhandSort = 3;
					break;
			}
			return offhandSort;
		}
	}
}
