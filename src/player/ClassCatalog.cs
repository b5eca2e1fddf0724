/*
 * Defines the starting character classes as PortableClass records. Each record holds equipment
 * item names, two weapon loadouts, consumable, incantation and ring slots, and up to two starting
 * skills. Init fills a static array indexed by the CLASS_ constants, writing the entries out of
 * index order. Empty strings mark unused slots, and startingLevel comes from how many starting
 * skills are set.
 */
using System.Text;

namespace ProjectTower.player {
	public class ClassCatalog {
		public struct PortableClass {
			public StringBuilder name;
			public string helm;
			public string armor;
			public string gloves;
			public string boots;
			public string[,] loadout;
			public string[] consumable;
			public string[] incantation;
			public string[] ring;
			public int[] startingSkill;
			public int startingLevel;
			
			/// <summary>
			/// Takes every slot as a flat parameter and packs the values into fixed-size arrays.
			/// The sixth consumable and incantation slots and the third and fourth ring slots are
			/// always set to an empty string.
			/// </summary>
			public PortableClass(string name, string helm, string armor, string gloves, string boots, string loadout1_1, string loadout1_2, string loadout1_3, string loadout2_1, string loadout2_2, string loadout2_3, string consumable1, string consumable2, string consumable3, string consumable4, string consumable5, string incantation1, string incantation2, string incantation3, string incantation4, string incantation5, string ring1, string ring2, int startingSkill1, int startingSkill2) {
				this.name = new StringBuilder(name);
				this.helm = helm;
				this.armor = armor;
				this.gloves = gloves;
				this.boots = boots;
				
				// Row 0 and row 1 each hold one three-slot loadout.
				loadout = new string[2,3];
				loadout[0,0] = loadout1_1;
				loadout[0,1] = loadout1_2;
				loadout[0,2] = loadout1_3;
				loadout[1,0] = loadout2_1;
				loadout[1,1] = loadout2_2;
				loadout[1,2] = loadout2_3;
				
				consumable = new string[6] {consumable1, consumable2, consumable3, consumable4, consumable5, ""};
				incantation = new string[6] {incantation1, incantation2, incantation3, incantation4, incantation5, ""};
				ring = new string[4] {ring1, ring2, "", ""};
				startingSkill = new int[2] {startingSkill1, startingSkill2};
				
				// The level starts at 1 and rises by one for each starting skill above -1, so -1
				// means no skill. For example, skills 4 and -1 give level 2, and -1 and -1 give
				// level 1.
				startingLevel = 1;
				
				if (startingSkill1 > -1) {
					startingLevel++;
				}
				
				if (startingSkill2 > -1) {
					startingLevel++;
				}
			}
		};
		
		public static PortableClass[] startingClass;
		
		public static void Init() {
			startingClass = new PortableClass[TOTAL_STARTING_CLASSES];
			
			// The literal indices used here must match the CLASS_ constants, e.g. 2 is
			// CLASS_PALADIN, so renumbering one means renumbering the other.
			startingClass[2] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(348), "paladin_helm", "paladin_armor", "paladin_gloves", "paladin_boots", "mace", "shield_paladin", "", "mace", "", "", "waterpot/5", "", "", "", "", "", "", "", "", "", "ring_hp", "", 3, 50);
			startingClass[5] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(349), "", "cleric_armor", "", "cleric_boots", "dagger", "shield_cleric", "", "mace_flanged", "","", "buff_holy/3", "", "", "", "", "heal", "", "", "", "", "ring_mp_moat", "", 6, 36);
			startingClass[3] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(350), "thief_helm", "thief_armor", "thief_gloves", "thief_boots", "dagger", "shield_wood", "", "dagger", "shield_1h", "", "grenado/8", "throw_p_dagger/20", "", "", "", "", "", "", "", "", "", "", 4, -1);
			startingClass[1] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(351), "", "mage_armor", "mage_gloves", "mage_boots", "shortsword", "wand_wood", "fire", "shortsword", "", "", "", "", "", "", "", "", "", "", "", "", "ring_mag_balance", "", 42, 262);
			startingClass[0] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(352), "", "stag_armor", "stag_gloves", "stag_boots", "sword", "shield_banner", "", "sword", "", "", "", "", "", "", "", "", "", "", "", "", "", "", 0, 50);
			// Pauper, and chef below, pass -1 for both skills, so they start at level 1.
			startingClass[6] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(353), "", "tunic_armor", "rags_gloves", "tunic_boots", "axe", "shield_wood", "", "spear_pitchfork", "", "", "firepot/3", "", "", "", "", "", "", "", "", "", "", "", -1, -1);
			startingClass[4] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(354), "chef_helm", "chef_armor", "", "chef_boots", "mace_pot", "", "", "mace_pot", "shield_1h", "", "throw_potato/14", "", "", "", "", "", "", "", "", "", "", "", -1, -1);
			// Hunter is the only class here that fills the third slot of its first loadout.
			startingClass[7] = new ClassCatalog.PortableClass(DialogEdit.LocStrings.GetLocStr(355), "hunter_helm", "hunter_armor", "hunter_gloves", "hunter_boots", "whip", "crossbow", "bolt/30", "shortsword", "", "", "", "", "", "", "", "", "", "", "", "", "", "", 8, 13);
		}
		
		public const int CLASS_KNIGHT  = 0;
		public const int CLASS_MAGE    = 1;
		public const int CLASS_PALADIN = 2;
		public const int CLASS_THIEF   = 3;
		public const int CLASS_CHEF    = 4;
		public const int CLASS_CLERIC  = 5;
		public const int CLASS_PAUPER  = 6;
		public const int CLASS_HUNTER  = 7;
		
		/// <summary>
		/// This sizes startingClass, and Init assigns each index from 0 to 7 exactly once.
		/// </summary>
		public const int TOTAL_STARTING_CLASSES = 8;
	}
}
