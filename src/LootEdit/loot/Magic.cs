/*
 * Spell codes and the formulas for spell cost and power. Costs come from a spell LootDef's
 * values[2], either passed in directly or found in catalog category 5 by type and flags. The
 * charm, weight and scaling methods return multipliers built from ring flags, the held weapon,
 * weight and player stats. Every method is static and keeps no state; each reads catalog and
 * player data at call time.
 */
namespace LootEdit.loot
{
    public class Magic
    {
        /// <summary>
        /// Type codes 0 to 5. GetCharmAdjustedCost relies on this order when it tests the ranges
        /// 0–3 (elemental and blood) and 4–5 (holy), so inserting a type in the middle changes
        /// which discounts apply.
        /// </summary>
        public const int TYPE_ELEMENTAL_SPELL = 0,
            TYPE_ELEMENTAL_INCANTATION = 1,
            TYPE_BLOOD_SPELL = 2,
            TYPE_BLOOD_INCANTATION = 3,
            TYPE_HOLY_SPELL = 4,
            TYPE_HOLY_INCANTATION = 5,
            TYPE_MAX = 6;

        public const int FLAGS_BOLT = 0,
            FLAGS_GREAT_BOLT = 1,
            FLAGS_MISSILE = 2,
            FLAGS_GREAT_MISSILE = 3,
            FLAGS_HEAL = 4,
            FLAGS_GREAT_HEAL = 5,
            FLAGS_REGENERATE = 6,
            FLAGS_FIREBALL = 7,
            FLAGS_GREAT_FIREBALL = 8,
            FLAGS_STORM = 9,
            FLAGS_GREAT_STORM = 10,
            FLAGS_BUFF_WEAPON = 11,
            FLAGS_GREAT_BUFF_WEAPON = 12,
            FLAGS_BUFF_SHIELD = 13,
            FLAGS_GREAT_BUFF_SHIELD = 14,
            FLAGS_PROTECTION = 15,
            FLAGS_GREAT_PROTECTION = 16,
            FLAGS_CURE = 17,
            FLAGS_GREAT_CURE = 18,
            FLAGS_BALL = 19,
            FLAGS_GREAT_BALL = 20,
            FLAGS_LIGHT = 21,
            FLAGS_ORBITERS = 22,
            FLAGS_SATELLITE = 23,
            FLAGS_GHOST_WING = 24,
            FLAGS_TURRET = 25,
            FLAGS_POISON_BUFF = 26,
            FLAGS_VISION_BUFF = 27,
            FLAGS_RAPID = 28,
            FLAGS_GREAT_RAPID = 29,
            FLAGS_DRAGONFIRE = 30,
            FLAGS_FLASHFIRE = 31,
            FLAGS_HOLY_ORBITERS = 32,
            FLAGS_BANDAGE = 33,
            FLAGS_WILL_BUFF = 34,
            FLAGS_PHYS_PROTECT = 35,
            FLAGS_MAG_PROTECT = 36,
            FLAGS_CLEANSE = 37,
            FLAGS_FIRESTAR = 38,
            FLAGS_POISON_GAS = 39,
            FLAGS_WITCH_SWARM = 40,
            FLAGS_WITCH_LASER = 41,
            FLAGS_REVIVE = 42,
            FLAGS_STARS = 43,
            FLAGS_STARFALL = 44,
            FLAGS_HOVER_BLADE = 45,
            FLAGS_MAX = 46;

        public const int SCALE_WISDOM = 0,
            SCALE_MAGIC = 1,
            SCALE_BALANCED = 2,
            SCALE_SPIRIT = 3;

        public static float GetBaseCost(LootDef spell) {
            if (spell == null)
                return 5;
            
            // A cost that is not above zero falls back to 5, the same as a null spell. This
            // includes NaN, because !(x > 0) is true for NaN. For example, values[2] = 0 gives 5
            // and values[2] = 12 gives 12.
            if (!(spell.values[2] > 0))
                return 5;

            return spell.values[2];
        }

        /// <summary>
        /// Builds a cost multiplier that starts at 1, and nothing changes it unless the equipment
        /// is active. The ring discounts and the weapon surcharge stack: the poison buff flag plus
        /// a FLAGS_LIGHT weapon on an elemental spell gives 0.9 × 1.25 = 1.125.
        /// </summary>
        public static float GetCharmAdjustedCost(ProjectTower.character.Character c, int type) {
            float ratio = 1;
            if (c.equipment.active) {
                
                // elemental and blood casters have -10% cost while poison buff charm is equipped
                if (c.stats.GetRingFlag(FLAGS_POISON_BUFF) && type >= TYPE_ELEMENTAL_SPELL && type <= TYPE_BLOOD_INCANTATION) {
                    ratio *= 0.9f;
                }

                // holy casters have reduced cost from vision buff
                if (c.stats.GetRingFlag(FLAGS_VISION_BUFF) && type >= TYPE_HOLY_SPELL && type <= TYPE_HOLY_INCANTATION) {
                    ratio *= 0.9f;
                }

                LootDef weapon = null;

                // The weapon comes from loadout slot 0 when that slot's catalog index is inside
                // category 0, below 128, and its category is not 4. Otherwise it comes from slot 1
                // when that slot holds an inventory item with a catalog index above 128; 128 is
                // subtracted to reach the category 0 entry, so 131 gives entry 3.
                if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
                    && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length
                    && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < 128
                    && c.equipment.loadout[c.equipment.loadoutIdx, 0].category != 4) {
                    weapon = LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
                } else if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128
                    && c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1) {
                    weapon = LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128];
                }

                // With a FLAGS_LIGHT weapon, only the spell types (elemental and blood) pay the
                // 25% surcharge; the incantation types and holy types do not.
                if (weapon != null && weapon.flags == FLAGS_LIGHT) {
                    if (type == TYPE_ELEMENTAL_SPELL || type == TYPE_BLOOD_SPELL) {
                        ratio *= 1.25f;
                    }
                }
            }

            return ratio;
        }

        /// <summary>
        /// Multiplies the value by a stat factor. Under SCALE_WISDOM with a capped stat of 20, a
        /// value of 10 becomes 10 × (1 + 20 × 0.02) = 14, or 15.4 if the sanctuary bonus applies.
        /// Any scale outside the four codes returns the value unchanged.
        /// </summary>
        public static float GetScaledValue(float value, ProjectTower.player.Player p, int scale) {
            switch (scale) {
                case SCALE_WISDOM:
                    value *= 1 + p.stats.GetCappedStat40(5) * 0.02f;
                    // The sanctuary bonus is read from the main player, not from p, so whether it
                    // applies depends on the main player whichever player is passed in.
                    if (ProjectTower.player.PlayerMgr.GetMainPlayer().sanctuaryBonus[1])
                        value *= 1.1f;
                    break;
                case SCALE_MAGIC:
                    value *= 1 + p.stats.GetCappedStat40(4) * 0.02f;
                    if (ProjectTower.player.PlayerMgr.GetMainPlayer().sanctuaryBonus[4])
                        value *= 1.1f;
                    break;
                case SCALE_BALANCED:
                    // Balanced scaling takes 0.01 per point from each of stats 4 and 5, instead of
                    // 0.02 from one stat, and has no sanctuary bonus.
                    value *= 1 + p.stats.GetCappedStat40(4, 1f) * 0.01f + p.stats.GetCappedStat40(5, 1f) * 0.01f;
                    break;
                case SCALE_SPIRIT:
                    value *= 1 + p.stats.GetCappedMinStat40(4, 5) * 0.02f;
                    break;
            }

            return value;
        }

        public static bool GetPlayerAlreadyHas(ProjectTower.player.Player p, LootDef lDef, int l) {
            for (int li = 0; li < p.playerInv.inventory.Length; li++) {
                if (p.playerInv.inventory[li] != null
                    && p.playerInv.inventory[li].category == 5
                    && p.playerInv.inventory[li].catalogIdx == l) {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Searches catalog category 5 in order and takes the first entry whose type and flags both
        /// match. It returns that entry's values[2] as stored, without the above-zero check that
        /// GetBaseCost applies, and returns 5 when nothing matches.
        /// </summary>
        public static float GetCost(ProjectTower.player.Player p, int type, int flags) {
            for (int l = 0; l < LootCatalog.category[5].loot.Length; l++) {
                LootDef lDef = LootCatalog.category[5].loot[l];
                if (lDef.type == type
                    && lDef.flags == flags) {
                    return lDef.values[2];
                }
            }

            return 5;
        }

        /// <summary>
        /// Returns 1 for any type outside 0 to 5. At a weight fraction of 0.4, elemental and blood
        /// give 0.4 × 0.65 + 0.35 = 0.61, while holy gives 0.6 × 0.5 + 0.5 = 0.8, so the two groups
        /// move in opposite directions as weight changes.
        /// </summary>
        public static float GetWeightAdjustedRatio(ProjectTower.character.Character c, int type) {
            float ratio = 1;

            switch (type) {
                case TYPE_ELEMENTAL_SPELL:
                case TYPE_ELEMENTAL_INCANTATION:
                case TYPE_BLOOD_SPELL:
                case TYPE_BLOOD_INCANTATION:
                    ratio *= c.stats.GetWeightPerc(null) * .65f + 0.35f; // 35 to 100% effectiveness
                    break;
                case TYPE_HOLY_SPELL:
                case TYPE_HOLY_INCANTATION:
                    ratio *= (1f - c.stats.GetWeightPerc(null)) * .5f + 0.5f; // 50 to 100% effectiveness
                    break;
            }

            return ratio;
        }
    }
}
