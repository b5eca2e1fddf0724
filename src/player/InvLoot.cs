/*
 * An inventory item that points into the loot catalog by category and index, and carries its own
 * durability, count, upgrade level, element, creed value and equipped flag. Items are built empty,
 * from a binary record, by copying another item, or from a catalog name through InitFromName;
 * every path resolves the catalog entry by name with SetIndex. GetValue reads a catalog stat and
 * compounds it by the item's upgrade level. GetScaledValue then scales weapon values by the
 * player's stats, or hands weapons in enhanced mode to GetLockedElementalDamageVal, which splits
 * one damage total between physical and a single element. Write and Read must keep the same field
 * order.
 */
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectTower.gamestate;

namespace ProjectTower.player
{
	//20130708
	//loot class for player's inventory

	public class InvLoot
	{
		/// <summary>
		/// Slot kind codes, from SLOT_EMPTY at 0 through SLOT_AMBER at 6, with the upgrade counts
		/// that follow.
		/// </summary>
		public const int SLOT_EMPTY = 0;
		public const int SLOT_RED = 1;
		public const int SLOT_BLUE = 2;
		public const int SLOT_WHITE = 3;
		public const int SLOT_BLACK = 4;
		public const int SLOT_DROWNING = 5;
		public const int SLOT_AMBER = 6;
		public const int UPGRADE_BASE_MAX = 3;
		public const int UPGRADE_TENDENCY_MAX = 7;
		public const int UPGRADE_POWER_MAX = 11;
		public const int TOTAL_UPGRADE_SLOTS = 15;

		public const int UPGRADE_VAL_ATTACK = 0;		//all weapons
		public const int UPGRADE_VAL_FORCE = 1;		//all weapons
		public const int UPGRADE_VAL_SPEED = 2;
		public const int UPGRADE_VAL_EASE = 3;
		public const int UPGRADE_VAL_SPARK = 4;
		public const int UPGRADE_VAL_FIRE = 5;
		public const int UPGRADE_VAL_LIGHTNING = 6;
		public const int UPGRADE_VAL_NATURAL = 7;
		public const int UPGRADE_VAL_POISON = 8;
		public const int UPGRADE_VAL_FROST = 9;
		public const int UPGRADE_VAL_MAGIC = 10;
		public const int UPGRADE_VAL_HOLY = 11;
		public const int UPGRADE_VAL_DARK = 12;
		public const int TOTAL_UPGRADE_VALS = 13;

		public const int TENDENCY_PHYSICAL = 0;
		public const int TENDENCY_NATURAL = 1;
		public const int TENDENCY_SPARK = 2;
		public const int TENDENCY_MAGIC = 3;

		/// <summary>
		/// Element codes; GetScaledValue compares the elemental field against these to choose which
		/// element value a weapon boosts.
		/// </summary>
		public const int ELEMENTAL_NONE = 0;
		public const int ELEMENTAL_FIRE = 1;
		public const int ELEMENTAL_LIGHTNING = 2;
		public const int ELEMENTAL_POISON = 3;
		public const int ELEMENTAL_FROST = 4;
		public const int ELEMENTAL_HOLY = 5;
		public const int ELEMENTAL_DARK = 6;

		public const int POWER_NONE = 0;
		public const int POWER_BUFF = 1;
		public const int POWER_RAIN_WAVE_HEAL = 2;
		public const int POWER_NOVA_BOLT_PILLAR = 3;


		public const int POWER_NAT_BUFF = 1; //farms instantly fill with full plants for a duration
		public const int POWER_NAT_RAIN = 2; //poison rain on an aoe and drain
		public const int POWER_NAT_NOVA = 3; //jump limb roots to each enemy, hit enemies repeatedly until you cancel, trippleslay

		public const int POWER_SPARK_BUFF = 1; //fixes shields on all player machines & buff armor (rainbow armor lowers current shields!!!)
		public const int POWER_SPARK_WAVE = 2; //afterimage fade throw causes knockback to objects
		public const int POWER_SPARK_BOLT = 3; //replaces lightning with arc tracer? also affects shields (isn't attack, but shield defense) 

		public const int POWER_MAGIC_BUFF = 1; //big def up, big gimmick?
		public const int POWER_MAGIC_HEAL_COIL = 2; //heals anyone in area
		public const int POWER_MAGIC_PILLAR = 3; //two pilars go up, when enough on of an element hits them, a big amount of it dies out, only applies to red blue or amber
		//big black orb sits in the middle encapsulating yourself, make whole area dark. only affects monsters. cant move while in dark area. enemies of same element in area become passive and cant attack
		//holy orb makes area very bright. only effects eithe rred, blue or amber bullets, affects any monsters
		//red blue amber affected by holy makes colossus
		//white effected by any upgrade on the black holy axis changes colors to that


		public const int UPGRADE_TIER_RED_BLUE_SPARK = 0; //red: passive on death heal or check for spark upgrade bool
		public const int UPGRADE_TIER_RED_FLAME = 1; //red: max 100% heal on kill
		public const int UPGRADE_TIER_RED_BLAZE = 2; //red: effects all jump slash explosion uses over time
		public const int UPGRADE_TIER_RED_NOVA = 3; //red: flame link on kill circle around link, double trigger
		public const int UPGRADE_TIER_WHITE_SPARK = 4;
		public const int UPGRADE_TIER_WHITE_FLAME = 5;
		public const int UPGRADE_TIER_WHITE_BLAZE = 6;
		public const int UPGRADE_TIER_WHITE_NOVA = 7;
		public const int UPGRADE_TIER_BLACK_SPARK = 8;
		public const int UPGRADE_TIER_BLACK_FLAME = 9;
		public const int UPGRADE_TIER_BLACK_BLAZE = 10;
		public const int UPGRADE_TIER_BLACK_NOVA = 11;
		public const int UPGRADE_TIER_DROWNING_SPARK = 12;
		public const int UPGRADE_TIER_DROWNING_FLAME = 13;
		public const int UPGRADE_TIER_DROWNING_BLAZE = 14;
		public const int UPGRADE_TIER_DROWNING_NOVA = 15;
		public const int UPGRADE_TIER_BLUE_FLAME = 16;
		public const int UPGRADE_TIER_BLUE_BLAZE = 17;
		public const int UPGRADE_TIER_BLUE_NOVA = 18;
		public const int UPGRADE_TIER_RED_BLUE_BLAZE = 19;
		public const int UPGRADE_TIER_RED_BLUE_FLAME = 20;
		public const int UPGRADE_TIER_RED_BLUE_NOVA = 25;
		public const int UPGRADE_TIER_AMBER_SPARK = 21;
		public const int UPGRADE_TIER_AMBER_FLAME = 22;
		public const int UPGRADE_TIER_AMBER_BLAZE = 23;
		public const int UPGRADE_TIER_AMBER_NOVA = 24;
		public const int UPGRADE_TIER_RED_SPARK = 27;
		public const int UPGRADE_TIER_BLUE_SPARK = 26; //blue: max 100% spark on kill; blue lightning link after one killed

		public const int UPGRADE_ENCHANT = 27;

		//enchantments convert a normal to a random element
		//sparks always check
		//normal elements only when theyre alone
		//check if normal element barrage is going near
		public const int ENCHANT_FIRE = 0; //upgrade tiers get reduced
		public const int ENCHANT_LIGHTNING = 1;
		public const int ENCHANT_POISON = 2;
		public const int ENCHANT_FROST = 3;
		public const int ENCHANT_HOLY = 4; //becomes white
		public const int ENCHANT_DARK = 5; //becomes black

		public const int TOTAL_ENCHANTMENTS = 6;
		/// <summary>
		/// Upgrade caps returned by GetUpgradeMax; each is 7, which matches the highest numeral,
		/// VII, that GetName appends.
		/// </summary>
		public const int TOTAL_UPGRADES_STANDARD_WEAPON = 7;
		public const int TOTAL_UPGRADES_KRAEKEN_WEAPON = 7;
		public const int TOTAL_UPGRADES_CARBON_WEAPON = 7;
		public const int TOTAL_UPGRADES_STANDARD_SHIELD = 7;
		public const int TOTAL_UPGRADES_KRAEKEN_SHIELD = 7;
		public const int TOTAL_UPGRADES_CARBON_SHIELD = 7;
		public const int TOTAL_UPGRADES_STANDARD_ARMOR = 7;
		public const int TOTAL_UPGRADES_KRAEKEN_ARMOR = 7;
		public const int TOTAL_UPGRADES_CARBON_ARMOR = 7;
		
		/// <summary>
		/// Init has an empty body, so the fields keep their defaults and catalogIdx stays 0 until
		/// SetIndex or InitFromName runs.
		/// </summary>
		public InvLoot(){
			Init();
		}
		
		/// <summary>
		/// The title is built once and cached, so a later change to upgrade only shows after title
		/// is set back to null. Upgrade 1 to 7 appends a Roman numeral, so a base title of "Sword"
		/// at upgrade 3 becomes "Sword III"; 0 or any other level gives the bare title. The text
		/// comes from the catalog entry for the current Game1.language.
		/// </summary>
		public System.Text.StringBuilder GetName(){
			if(title != null)
				return title;
			
			if(upgrade == 0){
				title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language]);
				return title;
			}
			
			switch(upgrade){
				case 1:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " I");
				break;
				case 2:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " II");
				break;
				case 3:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " III");
				break;
				case 4:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " IV");
				break;
				case 5:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " V");
				break;
				case 6:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " VI");
				break;
				case 7:			title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language] + " VII");
				break;
				default:		title = new System.Text.StringBuilder(LootEdit.loot.LootCatalog.category[category].loot[catalogIdx].title[Game1.language]);
				break;
			}
			
			return title;
		}
		
		private void Init(){
		}
		
		/// <summary>
		/// Reads one record in the layout that Write produces, leaving the reader at the start of
		/// the next record.
		/// </summary>
		public InvLoot(BinaryReader reader){
			Init();
			Read(reader);
		}
		
		public InvLoot(InvLoot loot){
			Init();
			CopyFrom(loot);
		}
		
		/// <summary>
		/// Nothing changes unless the name resolves. On success the item starts at upgrade 0 with a
		/// count of 1 and the catalog's starting durability.
		/// </summary>
		public void InitFromName(string name){
			SetIndex(name);
			
			if(catalogIdx > -1){
				upgrade = 0;
				LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
				durability = lootDef.durability;
				count = 1;
			}
		}
		
		/// <summary>
		/// Category and catalogIdx are found again from the name rather than copied. The cached
		/// title is not copied either, so GetName rebuilds it from this item's own upgrade level.
		/// </summary>
		public void CopyFrom(InvLoot other){
			SetIndex(other.name);
			durability = other.durability;
			count = other.count;
			sanctuaryConsumableCreed = other.sanctuaryConsumableCreed;
			upgrade = other.upgrade;
			elemental = other.elemental;
            equipped = other.equipped;
		}
		
		/// <summary>
		/// A linear search across every category, where the first entry with a matching name wins.
		/// On a miss, catalogIdx is -1, category keeps its old value and a console message is
		/// written.
		/// </summary>
		public void SetIndex(string name){
			
			this.name = name;
			catalogIdx = -1;
			for(int i=0;i<LootEdit.loot.LootCatalog.category.Length;i++){
				for(int j=0;j<LootEdit.loot.LootCatalog.category[i].loot.Length;j++){
					if(LootEdit.loot.LootCatalog.category[i].loot[j].name == name){
						category = i;
						catalogIdx = j;
						return;
					}
				}
			}
            GameConsole.WriteLine("Can't find loot: " + name);
		}
		
		/// <summary>
		/// Record layout: name, durability as a float, then count, category, upgrade, elemental and
		/// creed as ints. The equipped flag is not stored, so an item loaded through Read's
		/// constructor starts unequipped.
		/// </summary>
		public void Write(BinaryWriter writer){
			writer.Write(name);
			writer.Write(durability);
			writer.Write(count);
			writer.Write(category);
			writer.Write(upgrade);
			writer.Write(elemental);
			writer.Write(sanctuaryConsumableCreed);
		}
		
		/// <summary>
		/// SetIndex sets both category and catalogIdx from the catalog search, and then the stored
		/// category overwrites category while catalogIdx stays as the search found it.
		/// </summary>
		public void Read(BinaryReader reader){
			name = reader.ReadString();
			SetIndex(name);
			durability = reader.ReadSingle();
			count = reader.ReadInt32();
			category = reader.ReadInt32();
			upgrade = reader.ReadInt32();
			elemental = reader.ReadInt32();
			sanctuaryConsumableCreed = reader.ReadInt32();
		}

		/// <summary>
		/// Always indexes category 0 with this item's catalogIdx, whatever the item's own category
		/// is, and returns stat slot 0.
		/// </summary>
		internal float GetAttack()
		{
			return LootEdit.loot.LootCatalog.category[0].loot[catalogIdx].values[0];
		}

		/// <summary>
		/// Returns false for every argument.
		/// </summary>
		internal bool GetPower(int power)
		{
			return false;
		}

		/// <summary>
		/// Returns false for every argument.
		/// </summary>
		internal bool GetElemental(int element)
		{
			return false;
		}
		
		/// <summary>
		/// Returns false for every argument.
		/// </summary>
		internal bool GetTendency(int tendency)
		{
			return false;
		}
		
		/// <summary>
		/// Index into the catalog's categories: GetValue treats 0 as weapons, 1 as shields and 2 as
		/// armor.
		/// </summary>
		public int category;
		public string name;
		/// <summary>
		/// Cached display name; null means GetName builds it on its next call.
		/// </summary>
		public System.Text.StringBuilder title;
		/// <summary>
		/// Position within the category's loot array; -1 after a failed lookup.
		/// </summary>
		public int catalogIdx;
		public int count;
		public float durability;
		public int upgrade;
		public int elemental;
        public bool equipped;
		public int sanctuaryConsumableCreed;

		/// <summary>
		/// The whole body is wrapped in a try, so any exception, such as indexing the catalog with
		/// catalogIdx -1, makes the result 0.
		/// </summary>
		internal float GetValue(int value, Player p)
		{
        try{

			float val = 0;
			float sanctuaryBonus = 1;
			LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
			
			float upgradeFac = 1.0f;
			int upg = upgrade;
		

			// Any category other than 0, 1 or 2 leaves val at 0, so the method returns 0.
			switch(category){
				case 0: //weapons
				
					// A weapon's result always starts from its attack in slot 0, even when an
					// element value is asked for, so a split weapon gives the same halved number
					// for physical and for its element.
					val = lootDef.values[0]; //attack is always place 0
				
					
					// Flags 1 to 6 mark split weapons: attack is halved and only value 0 plus one
					// element value is allowed (1→6, 2→7, 3→9, 4→10, 5→12, 6→13); every other
					// value returns 0. For example, attack 40 with flags 1 gives 20 for value 0,
					// 20 for value 6 and 0 for value 7.
					switch(lootDef.flags){
						case 1:
						val /= 2; 
						switch(value){
						case 0: 
						case 6: break;
						default: return 0;
						}
						break;

						case 2: 
						val /= 2; 
						switch(value){
						case 0: 
						case 7: break;
						default: return 0;
						}
						break;

						case 4: 
						val /= 2; 
						switch(value){
						case 0: 
						case 10: break;
						default: return 0;
						}
						break;

						case 3: 
						val /= 2; 
						switch(value){
						case 0: 
						case 9: break;
						default: return 0;
						}
						break;

						case 5: 
						val /= 2; 
						switch(value){
						case 0: 
						case 12: break;
						default: return 0;
						}
						break;

						case 6: 
						val /= 2; 
						switch(value){
						case 0: 
						case 13: break;
						default: return 0;
						}
						break;

						
						// Flags 0 and any unlisted flag value give a pure physical weapon: only
						// value 0 returns a number.
						default:
						switch(value){
							case 0: 
							break;
							default:
							return 0;
						}
						break;
					}
					upgradeFac = lootDef.upgradeFac;
					break;
					
				// Armor slot 7 is returned raw, without upgrade compounding or the sanctuary
				// bonus.
				case 2: //armor
					val = lootDef.values[value];
					if(value == 7)
						return val;
					upgradeFac = lootDef.upgradeFac;
				
					// The bonus is read from the main player, not from p, and raises slots 0 to 6
					// by 10 percent.
					if(PlayerMgr.GetMainPlayer().sanctuaryBonus[5])
						if(value >= 0 && value <= 6)
							sanctuaryBonus = 1.1f;
					break;
				// Shield values are read straight from the slot asked for; the result is capped at
				// 100 after upgrades.
				case 1:
					val = lootDef.values[value];
					upgradeFac = lootDef.upgradeFac;

					break;
			}
			
			// Upgrades compound. With an upgradeFac of 1.1 and upgrade 3, the result is 1.1 × 1.1
			// × 1.1 = 1.331 times the base.
			for(int i=0;i<upg;i++){
				val *= upgradeFac;
			}
			
			val *= sanctuaryBonus;
			
			if(category == 1 && val > 100)
				val = 100;
			
			return val;
        }catch{}
        return 0;
		}

		/// <summary>
		/// In enhanced mode, weapons go to GetLockedElementalDamageVal. Otherwise the value comes
		/// from GetValue, and for weapons it is then multiplied by a stat-based factor.
		/// </summary>
		internal float GetScaledValue(int value, Player p, PlayerStats stats, bool twoHanded, InvLoot replaceLoot)
		{
			if(ProjectTower.config.GameModeMgr.IsGameEnhanced() && category == 0){
				return GetLockedElementalDamageVal(value, p, stats, twoHanded, replaceLoot);
			}

			float ret = GetValue(value, p);

			LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
			if(category == 0){
				// Outside enhanced mode the softcap stays at 50 and split at 1, so every stat term
				// divides by 50 × 0.8 = 40.
				float softcap = 50;
				int split = 1;
				if(ProjectTower.config.GameModeMgr.IsGameEnhanced())
				{
					split = PlayerStats.GetSplitStats(lootDef);
					softcap = PlayerStats.GetNewSoftcap(split);
				}


				/*
					int flags:
					0: hlf, hp, spd, spark
					1: nat physical
					2: nat mage
					3: spark * magic
					4: mag * fire
					5: mag * holy
					6: magical + 2*physical

				*/

				switch(value)
				{
					case 0: //attack value, itself
					{
						float strength = stats.GetEquipAdjustedStat(0, replaceLoot);
						if(twoHanded)
						{
							if(ProjectTower.config.GameModeMgr.IsGameEnhanced())
								strength *= 1 + 0.5f/split;
							else
								strength *= 1.5f;
						}
						
						// Strength above the softcap counts only 10 percent: with a softcap of 50,
						// strength 70 becomes 50 + 20 × 0.1 = 52.
						strength = (strength < softcap ? strength : softcap) + (strength > softcap ? (strength-softcap) * 0.1f : 0);

						float vitality = stats.GetCappedStat40(2, replaceLoot, softcap);
						float agility =  stats.GetCappedStat40(5, replaceLoot, softcap);
						float spark =  	 stats.GetCappedStat40(4, replaceLoot, softcap);
						
						// Any negative stat makes the whole value 0.
						if(strength < 0 || vitality < 0 || agility < 0 || spark < 0)
							return 0;

						// Only a weapon with elemental 0 has its attack scaled. The factor is 1
						// plus each stat times its catalog weight (slots 1 to 4) over softcap ×
						// 0.8; for example, strength 40 with weight 0.5 against a softcap of 50
						// adds 40 × 0.5 / 40 = 0.5.
						if(elemental == 0)
						{
						ret *= 1  
							+ ((strength) * lootDef.values[1] / (softcap * 0.8f)) 
							+ ((vitality) * lootDef.values[2] / (softcap * 0.8f)) 
							+ ((spark) * lootDef.values[4] / (softcap * 0.8f))
							+ ((agility) * lootDef.values[3] / (softcap * 0.8f));
						}
						break;
					}
					// An element value is boosted either when the catalog flags match that element
					// or when the item's elemental field names it. Each branch uses catalog slot 9
					// as the weight, except flags 3, which weighs stat 2 by slot 2.
					case 6:
						if(lootDef.flags == 1){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_FIRE){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
					case 9:
						if(lootDef.flags == 3){
							ret *= 1 + stats.GetCappedStat40(2, softcap) * lootDef.values[2] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_POISON){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
						
					
					case 7:
						if(lootDef.flags == 2){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_LIGHTNING){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
					case 10:
						if(lootDef.flags == 4){
							ret *= 1 + stats.GetCappedStat40(5, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_FROST){
							ret *= 1 + stats.GetCappedStat40(5, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
					case 12:
						if(lootDef.flags == 5){
							ret *= 1 + stats.GetCappedStat40(5, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_HOLY){
							ret *= 1 + stats.GetCappedStat40(5, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
					
					case 13:
						if(lootDef.flags == 6){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						else if(elemental == ELEMENTAL_DARK){
							ret *= 1 + stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
						}
						break;
						
				
				}
			}			
			return ret;
		}
		
		/// <summary>
		/// The share of a split weapon's damage that goes to its element, read from catalog slot 7;
		/// a value of zero or below falls back to 0.5. Weapons without split flags return 0.
		/// </summary>
		internal float GetElementalFactor(Player p) {
			LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
			if(lootDef.flags >= 1 && lootDef.flags <= 6) {
				float elemRatio = lootDef.values[7];
				if(elemRatio <= 0)
					elemRatio = .5f;
				return elemRatio;
			}
			return 0;
		}

		/// <summary>
		/// Always uses the enhanced split and softcap. A single multiplier is built from every stat
		/// and then divided between physical and element by GetElementalFactor; the elemental field
		/// is not read.
		/// </summary>
		internal float GetLockedElementalDamageVal(int value, Player p, PlayerStats stats, bool twoHanded, InvLoot replaceLoot){
			float ret = GetValue(value, p);
			
			LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
			float softcap = 50;
			int split = 1;
			split = PlayerStats.GetSplitStats(lootDef);
			softcap = PlayerStats.GetNewSoftcap(split);
			
			float strength = stats.GetEquipAdjustedStat(0, replaceLoot);
			if(twoHanded)
				strength *= 1 + 0.5f/split;
			
			// Same softcap rule as in GetScaledValue: strength above the softcap counts 10
			// percent.
			strength = (strength < softcap ? strength : softcap) + (strength > softcap ? (strength-softcap) * 0.1f : 0);

			float vitality = stats.GetCappedStat40(2, replaceLoot, softcap);
			float agility =  stats.GetCappedStat40(5, replaceLoot, softcap);
			float spark =  	 stats.GetCappedStat40(4, replaceLoot, softcap);
			
			if(strength < 0 || vitality < 0 || agility < 0 || spark < 0)
				return 0;
			
			float elem = GetElementalFactor(p);
			bool hasElemRatio =  (lootDef.flags >= 1 && lootDef.flags <= 6);
			
			// The multiplier starts at 2 for split weapons, which undoes the halving in GetValue.
			// Attack 40 with flags 1 becomes 20 in GetValue and then 40 again before the stat
			// terms are added.
			float newRet = (1) * (hasElemRatio ? 2 : 1);
			newRet += ((strength) * lootDef.values[1] / (softcap * 0.8f)) 
				+ ((vitality) * lootDef.values[2] / (softcap * 0.8f)) 
				+ ((spark) * lootDef.values[4] / (softcap * 0.8f))
				+ ((agility) * lootDef.values[3] / (softcap * 0.8f));
			
			// Extra stat terms by flags. Flags 1, 2 and 6 add stat 4 weighted by slot 9, flags 5
			// adds stat 5 weighted by slot 9, and flags 3 adds stat 2 weighted by slot 2 a second
			// time. Flags 4 adds nothing.
			switch(lootDef.flags){
				case 1:
				case 2:
				case 6:
					newRet += stats.GetCappedStat40(4, softcap) * lootDef.values[9] / (softcap * 0.8f);
					break;
				case 5:
					newRet += stats.GetCappedStat40(5, softcap) * lootDef.values[9] / (softcap * 0.8f);
					break;
				case 3:
					newRet += stats.GetCappedStat40(2, softcap) * lootDef.values[2] / (softcap * 0.8f);
					break;
			}
			
			newRet = ret * newRet;
			// Value 0 keeps the physical share and the matching element value gets the element
			// share. With an element share of 0.3, a total of 100 splits into 70 physical and 30
			// element. Only values 0, 6, 7, 9, 12 and 13 are handled, and any other value returns
			// 0.
			switch(value){
				case 0: if(hasElemRatio)
							return newRet * (1 - elem);
						return newRet;
				case 6: if(lootDef.flags == 1)
							return newRet * (elem);
						return 0;
				case 7: if(lootDef.flags == 2)
							return newRet * (elem);
						return 0;
				case 9:if(lootDef.flags == 3)
							return newRet * (elem);
						return 0;
				case 12:if(lootDef.flags == 5)
							return newRet * (elem);
						return 0;
				case 13: if(lootDef.flags == 6)
							return newRet * (elem);
						return 0;
				default: return 0;
			}
		}
		

		/// <summary>
		/// Switches on the catalog entry's own category and upgrade fields, not on this item's
		/// fields. An upgrade type that is not listed keeps the default, and because every constant
		/// is 7, every branch returns 7.
		/// </summary>
		internal int GetUpgradeMax()
		{
			int max = TOTAL_UPGRADES_STANDARD_WEAPON;
			LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[category].loot[catalogIdx];
			switch(lootDef.category)
			{
			case 0:
				switch(lootDef.upgrade)
				{
				case 0:
				case 5:
					max = TOTAL_UPGRADES_STANDARD_WEAPON;
					break;
				case 2:
				case 4:
					max = TOTAL_UPGRADES_KRAEKEN_WEAPON;
					break;
				case 1:
					max = TOTAL_UPGRADES_CARBON_WEAPON;
					break;
				}
				
				break;
			case 2:
				switch(lootDef.upgrade)
				{
				case 0:
				case 5:
					max = TOTAL_UPGRADES_STANDARD_ARMOR;
					break;
				case 2:
				case 4:
					max = TOTAL_UPGRADES_KRAEKEN_ARMOR;
					break;
				case 1:
					max = TOTAL_UPGRADES_CARBON_ARMOR;
					break;
				}
				
				break;
			case 1:
				switch(lootDef.upgrade)
				{
				case 0:
				case 5:
					max = TOTAL_UPGRADES_STANDARD_SHIELD;
					break;
				case 2:
				case 4:
					max = TOTAL_UPGRADES_KRAEKEN_SHIELD;
					break;
				case 1:
					max = TOTAL_UPGRADES_CARBON_SHIELD;
					break;
				}
				
				break;
			}
			return max;
		}

	}
}
