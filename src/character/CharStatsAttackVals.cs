/*
 * Computes the damage or poise damage that one attack particle deals for the character it is bound
 * to. GetAttackVal is the entry point. For player characters (playerIdx > -1) it picks fixed
 * scaled values by particle type, or hands off to GetMagicAtkVal or GetPhysicalAttackVal, which in
 * turn routes to the shield, fist or weapon calculation. For enemies it looks up a base value by
 * particle type and flags and scales it by the monster definition's attack stat. Weapon paths
 * layer buff, charm and global multipliers, in an order that depends on
 * GameModeMgr.IsGameEnhanced(). GetAttackPoiseDamage is the parallel table for poise. The class
 * keeps no state besides its Character.
 */
using System;
using ProjectTower.particles;
using MonsterEdit.monsters;
using ProjectTower.player;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.debug;

namespace ProjectTower.character
{
    /// <summary>
    /// Reads the bound character's equipment, stats, buffs and script state at call time and caches
    /// nothing, so every result reflects the current loadout and buffs.
    /// </summary>
    public class CharStatsAttackVals
    {

        /// <summary>
        /// The character whose attacks are evaluated. Player-only paths also reach its Player
        /// through c.GetPlayer() and expect that to be non-null.
        /// </summary>
        Character c;

        /// <summary>
        /// Only stores the reference; no lookups happen until a value is requested.
        /// </summary>
        public CharStatsAttackVals(Character c)
        {
            this.c = c;
        }


        /// <summary>
        /// Returns the damage one particle deals on a single damage-type channel, `type`. A hit is
        /// priced by asking once per type, and most branches return a value for only one or two
        /// types and 0 for the rest, which is how a particle's damage is split across types. Player
        /// characters with active equipment go through the tables below; when a player case breaks
        /// out without returning, or the equipment is inactive, the player result is 1 for type 0
        /// and 0 otherwise. Enemies use the second branch, which multiplies a per-particle base by
        /// the monster's attack scale.
        /// </summary>
        public float GetAttackVal(Particle particle, int type)
        {
            // For the players...
            if (c.playerIdx > -1)
            {
                // With inactive equipment every player particle skips the tables and reaches the
                // closing fallback, dealing 1 on type 0 only.
                if (c.equipment.active)
                {
                    Player p = c.GetPlayer();
                    // The factor stays 1 except when type is 2 and ring flag 25 is set, where it
                    // becomes 1.1. The switch cases and helper calls below multiply by it, but the
                    // closing 1/0 fallback does not. Example: case 53 with type 2 and ring 25
                    // gives 25 × 1.1 = 27.5.
                    float elementalRingFac = 1f;
                    if (type == 2 && c.stats.GetRingFlag(25))
                    {
                        elementalRingFac *= 1.1f;
                    }

                    // These checks run before the switch and send types 24, 25 and 78 to
                    // GetMagicAtkVal when the slot-1 item's catalogIdx is at least 128. The switch
                    // sends the same three types to the same call, so the result does not change.
                    if (particle.type == 24 || particle.type == 25 || particle.type == 78)
                    {
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128)
                        {
                            return GetMagicAtkVal(particle, type, elementalRingFac, p);
                        }
                    }

                    // This does the same for types 117 and 126, which the switch also sends to
                    // GetPhysicalAttackVal when this condition does not hold.
                    if (particle.type == 117 || particle.type == 126)
                    {
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128)
                        {
                            return GetPhysicalAttackVal(particle, type, elementalRingFac, p);
                        }
                    }


                    // For specific situations or attacks...
                    switch (particle.type)
                    {
                        case 51:
                            // Case 51 does not check type, so the same scaled value is returned on
                            // every damage channel the caller asks about.
                            return LootEdit.loot.Magic.GetScaledValue(2f, p, 1) * elementalRingFac;

                        case 53:
                            // Ring flag 44 raises the fixed base by half. Example: 25 becomes
                            // 37.5, or 41.25 when ring 25 also applies to type 2. Every type other
                            // than 2 gets 0.
                            if (type == 2) { return ((c.stats.GetRingFlag(44)) ? 25f * elementalRingFac * 1.5f : 25f * elementalRingFac); } return 0f;

                        case 60:
                            // This mirrors case 53 but pays out on type 0 instead of type 2.
                            if (type == 0) { return ((c.stats.GetRingFlag(44)) ? 25f * elementalRingFac * 1.5f : 25f * elementalRingFac); } return 0f;

                        case 174:
                        case 175:
                            // Types 174 and 175 share a 6-point base on type 9, which becomes 9
                            // with ring flag 44.
                            if (type == 9) { return ((c.stats.GetRingFlag(44)) ? 6f * elementalRingFac * 1.5f : 6f * elementalRingFac); } return 0f;

                        case 62:
                        case 68:
                            // Types 62 and 68 use the same 6-point base as above, paid on type 8.
                            if (type == 8) { return ((c.stats.GetRingFlag(44)) ? 6f * elementalRingFac * 1.5f : 6f * elementalRingFac); } return 0f;

                        case 69:
                            // Scaled from a base of 60 and dealt only on type 3.
                            if (type == 3) { return LootEdit.loot.Magic.GetScaledValue(60f, p, 1) * elementalRingFac; } return 0f;

                        case 83:
                            // Type 83 depends on the hit variant in particle.flags. Flags 9 scales
                            // 60 when enhanced and 50 otherwise; flags 10 scales 100. Every other
                            // flags value, and every type other than 8, returns 0.
                            if (particle.flags == 9) // Heavy hits
                            {
                                if (type == 8) { return LootEdit.loot.Magic.GetScaledValue((GameModeMgr.IsGameEnhanced()) ? 60f : 50f, p, 0) * elementalRingFac; }
                            }
                            else if (particle.flags == 10) // Light hits
                            {
                                if (type == 8) { return LootEdit.loot.Magic.GetScaledValue(100f, p, 0) * elementalRingFac; }
                            }
                            return 0f;

                        case 105:
                            // Only flags 22, 32 and 43 return here. Any other flags value breaks
                            // out of both switches and lands on the fallback, so it deals 1 on
                            // type 0.
                            switch (particle.flags)
                            {
                                case 22:
                                    if (type == 2) { return LootEdit.loot.Magic.GetScaledValue(15f, p, 1) * elementalRingFac; }
                                    return 0f;
                                case 32:
                                    if (type == 8) { return LootEdit.loot.Magic.GetScaledValue(15f, p, 0) * elementalRingFac; }
                                    return 0f;
                                case 43:
                                    if (type == 8) { return LootEdit.loot.Magic.GetScaledValue(10f, p, 0) * elementalRingFac; }
                                    return 0f;
                                default:
                                    break;
                            }
                            break;

                        case 104:
                            // For type 104 only flags 45 is priced. Other flags fall through to
                            // the fallback, giving 1 on type 0.
                            if (particle.flags == 45)
                            {
                                if (type == 8) { return LootEdit.loot.Magic.GetScaledValue(40f, p, 0) * elementalRingFac; }
                                return 0f;
                            }
                            break;

                        case 70:
                            // Type 70 always goes to the magic table, which selects by
                            // particle.aux.
                            return GetMagicAtkVal(particle, type, elementalRingFac, p);

                        case 24:
                        case 25:
                        case 78:
                            return GetMagicAtkVal(particle, type, elementalRingFac, p);

                        case 61:
                            // Case 61 starts from 0. In enhanced mode it seeds type 0 with a base
                            // of 4, or 5 with flags 94, or 8 with flags 61. Some flags then add a
                            // base of 4 on one element, and the total is scaled by the stat at the
                            // end. Outside enhanced mode, type 0 stays 0 and returns 0. Example:
                            // enhanced, type 0, flags 61, stat 10: 8 × (1 + 10 × 0.08) = 14.4.
                            float amount = 0f;
                            float baseDamage = 4f;
                            // The stat scaling per point is 0.08 in enhanced mode and 0.05
                            // otherwise.
                            float multiplier = (GameModeMgr.IsGameEnhanced()) ? 0.08f : 0.05f;
                            if (type == 0 && GameModeMgr.IsGameEnhanced())
                            {
                                if (particle.flags == 94) amount = baseDamage * 1.25f;
                                else if (particle.flags == 61) amount = baseDamage * 2f;
                                else amount = baseDamage;
                            }

                            switch (particle.flags)
                            {
                                case 63:
                                    if (type == 2) { amount += baseDamage; }
                                    break;
                                case 62:
                                    if (type != 5) { break; }
                                    amount += baseDamage;
                                    break;
                                // For flags 69 with type 5 outside enhanced mode, the added term
                                // already carries the stat factor, and the line after the switch
                                // applies it again. Example: stat 10 gives 8 × 1.5 = 12, then 12 ×
                                // 1.5 = 18. In enhanced mode the value is a flat 16 before the
                                // single scaling.
                                case 69:
                                    if (type == 5)
                                    {
                                        if (GameModeMgr.IsGameEnhanced()) { amount = baseDamage * 4f; }
                                        else { amount += baseDamage * 2f * (1f + p.stats.GetCappedStat40(2) * multiplier); }
                                    }
                                    break;
                                default: break;
                            }
                            // The scaling multiplies whatever has built up, so a channel that
                            // added nothing still returns 0.
                            amount *= 1f + p.stats.GetCappedStat40(2) * multiplier;
                            return (amount) * elementalRingFac;

                        case 106:
                            // Type 106 scales 35 when enhanced and 30 otherwise, and only on type
                            // 2.
                            if (type == 2) { return LootEdit.loot.Magic.GetScaledValue(((GameModeMgr.IsGameEnhanced()) ? 35f : 30f), p, 1) * elementalRingFac; } return 0f;

                        case 5:
                        case 11:
                        case 117:
                        case 126:
                            // These physical particle types share GetPhysicalAttackVal, which
                            // routes on particle.flags to the shield, fist or weapon formula.
                            return GetPhysicalAttackVal(particle, type, elementalRingFac, p);
                        default: break;
                    }
                }
                // This is the fallback for unlisted particle types, cases that break out, and
                // inactive equipment: a nominal 1 on type 0 and nothing on the other types.
                if (type != 0) { return 0f; }
                return 1f;
            }
            // For the enemies
            else
            {
                // Get the enemy's monster definition
                MonsterDef myMonsterDef = MonsterCatalog.catalog[c.monsterIdx];
                // The default of 5 is kept for every type when the particle type is not listed. It
                // is also kept when a listed type's sub-switch has no entry, for example type 24
                // with unlisted flags or type 105 with flags other than 43. Such a particle
                // therefore deals 5 × attack/100 on every channel the caller queries.
                float attackVal = 5.0f;

                switch (particle.type)
                {
                    case 133:
                        attackVal = (type == 0) ? 25f : 0f;
                        break;
                    case 119:
                        attackVal = (type == 2) ? 30f : 0f;
                        break;
                    case 237:
                        attackVal = (type == 8) ? 40f : 0f;
                        break;
                    case 106:
                        attackVal = (type == 2) ? 30f : 0f;
                        break;
                    case 139:
                        attackVal = (type == 8) ? 30f : 0f;
                        break;
                    case 165:
                        attackVal = (type == 8) ? 8f : 0f;
                        break;
                    case 105:
                        // Only flags 43 changes the value. Other flags keep the default 5 for
                        // every type.
                        if (particle.flags == 43) { attackVal = (type == 8) ? 15f : 0f; }
                        break;
                    case 24:
                        // Type 24 picks its element from particle.flags. Flags 9 is split across
                        // two types, 5 on type 2 and 20 on type 0. Unlisted flags keep 5 on every
                        // type.
                        switch (particle.flags)
                        {
                            case 9:
                                if (type == 2) { attackVal = 5.0f; }
                                else if (type == 0) { attackVal = 20.0f; }
                                else { attackVal = 0f; }
                                break;
                            case 8:
                                attackVal = (type == 2) ? 30f : 0f;
                                break;
                            case 0:
                                attackVal = (type == 3) ? 20f : 0f;
                                break;
                            case 19:
                                attackVal = (type == 3) ? 30f : 0f;
                                break;
                            case 41:
                                attackVal = (type == 9) ? 20f : 0f;
                                break;
                        }
                        break;
                    case 142:
                    case 161:
                        attackVal = (type == 0) ? 30f : 0f;
                        break;
                    case 69:
                        attackVal = (type == 3) ? 30f : 0f;
                        break;
                    case 150:
                        attackVal = (type == 3) ? 30f : 0f;
                        break;
                    case 159:
                        attackVal = (type == 9) ? 20f : 0f;
                        break;
                    case 70:
                        // Type 70 selects by particle.aux instead of flags. Aux 3 pays 20 on both
                        // types 3 and 8. Unlisted aux values keep the default 5 for every type.
                        switch (particle.aux)
                        {
                            case 0:
                            case 5:
                            case 7:
                                attackVal = (type == 8) ? 20f : 0f;
                                break;
                            case 3:
                                attackVal = (type == 3 || type == 8) ? 20f : 0f;
                                break;
                            case 1:
                            case 4:
                            case 9:
                                attackVal = (type == 9) ? 20f : 0f;
                                break;
                            case 2:
                                attackVal = (type == 3) ? 20f : 0f;
                                break;
                            case 6:
                                attackVal = (type == 9) ? 20f : 0f;
                                break;
                        }
                        break;
                    case 74:
                        attackVal = (type == 8) ? 20f : 0f;
                        break;
                    case 78:
                        // Type 78 chooses its element by particle.face: face 1 deals type 3, any
                        // other face deals type 2.
                        if (particle.face == 1) { attackVal = (type == 3) ? 20f : 0f; }
                        else { attackVal = (type == 2) ? 20f : 0f; }
                        break;
                    case 115:
                        if (type == 5) { attackVal = 10.0f; }
                        else if (type == 0) { attackVal = 10.0f; }
                        else { attackVal = 0f; }
                        break;
                    case 100:
                        attackVal = (type == 2) ? 20f : 0f;
                        break;
                    case 42:
                    case 44:
                        attackVal = (type == 3) ? 30f : 0f;
                        break;
                    // Many physical attacks...
                    case 5:
                        // Type 5 is priced in two passes. The first switch sets a physical value
                        // from particle.flags (unlisted flags keep 5). The guard after it zeroes
                        // that value for every non-zero type. The second switch then overrides it
                        // for flags that carry elemental parts. Example for flags 86: the first
                        // pass gives 25, but the second pass sets type 0 to 5 and type 5 to 15;
                        // other types stay 0.
                        switch (particle.flags)
                        {
                            case 0: case 1: case 2: attackVal = 10.0f; break;
                            case 4: case 18: attackVal = 40.0f; break;
                            case 19: case 20: case 67: attackVal = 20.0f; break;
                            case 17: attackVal = 25.0f; break;
                            case 21: case 22: case 68: attackVal = 8.0f; break;
                            case 25: case 26: case 70: attackVal = 25.0f; break;
                            case 63: case 86: attackVal = 25.0f; break;
                            case 64: attackVal = 30.0f; break;
                            case 65: attackVal = 10.0f; break;
                            case 33: case 34: case 74: case 90: attackVal = 25.0f; break;
                            case 23: case 24: case 69: attackVal = 20.0f; break;
                            case 27: case 28: case 71: attackVal = 30.0f; break;
                            case 29: case 30: case 72: attackVal = 32.0f; break;
                            case 31: case 32: case 73: attackVal = 34.0f; break;
                            case 91: attackVal = 34.0f; break;
                            case 180: case 184: attackVal = 32f; break;
                            case 39: case 76: attackVal = 5.0f; break;
                            case 187: case 230: attackVal = 2.0f; break;
                            case 36: case 75: attackVal = 5.0f; break;
                            case 40: case 41: case 123: case 133: case 205: case 219: attackVal = 30.0f; break;
                            case 42: case 43: case 124: case 134: case 206: case 220: attackVal = 15f; break;
                            case 46: case 47: case 126: case 136: case 208: case 222: attackVal = 28f; break;
                            case 54: case 55: case 130: case 140: case 212: case 226: attackVal = 30f; break;
                            case 44: case 45: case 125: case 135: case 207: case 221: attackVal = 35f; break;
                            case 48: case 49: case 127: case 137: case 209: case 223: attackVal = 40f; break;
                            case 50: case 51: case 128: case 138: case 210: case 224: attackVal = 45f; break;
                            case 173: attackVal = 40f; break;
                            case 52: case 53: case 129: case 139: case 211: case 225: attackVal = 50f; break;
                            case 57: case 132: case 142: case 214: case 228: attackVal = 10.0f; break;
                            case 56: case 131: case 141: case 213: case 227: attackVal = 10.0f; break;
                            case 164: attackVal = 60f; break;
                            default: break;
                        }
                        // This must stay between the two passes. It keeps the first table
                        // physical-only, while the second pass can still give elemental values.
                        if (type != 0) { attackVal = 0f; }
                        switch (particle.flags)
                        {
                            case 237:
                                attackVal = (type == 8) ? 40f : 0f;
                                break;
                            case 155:
                                // Only the listed types are reassigned. Any other type keeps the
                                // zero set by the guard above.
                                if (type == 9) { attackVal = 25.0f; }
                                else if (type == 0) { attackVal = 5.0f; }
                                break;
                            case 153:
                                if (type == 5) { attackVal = 10.0f; }
                                else if (type == 0) { attackVal = 20.0f; }
                                break;
                            case 146: case 147:
                                if (type == 5) { attackVal = 25.0f; }
                                else if (type == 0) { attackVal = 20.0f; }
                                break;
                            case 113:
                                if (type == 2) { attackVal = 15.0f; }
                                else if (type == 0) { attackVal = 5.0f; }
                                break;
                            case 86:
                                if (type == 5) { attackVal = 15.0f; }
                                else if (type == 0) { attackVal = 5.0f; }
                                break;
                            case 79:
                                if (type == 5) { attackVal = 15.0f; }
                                else if (type == 0) { attackVal = 5.0f; }
                                break;
                            case 110:
                                if (type == 2) { attackVal = 20.0f; }
                                else if (type == 0) { attackVal = 20.0f; }
                                break;

                            default: break;

                        }
                        break;
                    case 176:
                        attackVal = (type == 0) ? 35f : 0f;
                        break;
                    case 76:
                    case 173:
                        attackVal = (type == 0) ? 34f : 0f;
                        break;
                    case 83:
                        attackVal = (type == 8) ? 100f : 0f;
                        break;
                    case 92:
                        attackVal = (type == 9) ? 15f : 0f;
                        break;
                    case 96:
                        if (particle.aux == 0) { attackVal = (type == 2) ? 15f : 0f; }
                        else { attackVal = (type == 3) ? 15f : 0f; }
                        break;
                    case 11:
                    case 117:
                        // Types 11 and 117 share a base of 15. particle.flags chooses the single
                        // type that receives it: 12 gives type 2, 14 gives type 5, 6 gives type 8,
                        // and anything else gives type 0.
                        attackVal = 15.0f;
                        switch (particle.flags)
                        {
                            case 12:
                                if (type != 2) { attackVal = 0f; }
                                break;
                            case 14:
                                if (type != 5) { attackVal = 0f; }
                                break;
                            case 6:
                                if (type != 8) { attackVal = 0f; }
                                break;
                            default:
                                if (type != 0) { attackVal = 0f; }
                                break;
                        }
                        break;
                    case 126:
                        // This matches the branch above, except that flags 6 has no elemental
                        // meaning here and falls to the type-0 default.
                        attackVal = 15.0f;
                        switch (particle.flags)
                        {
                            case 12:
                                if (type != 2) { attackVal = 0f; }
                                break;
                            case 14:
                                if (type != 5) { attackVal = 0f; }
                                break;
                            default:
                                if (type != 0) { attackVal = 0f; }
                                break;
                        }
                        break;
                    case 108:
                        if (type == 0) { attackVal = 25.0f; }
                        else if (type == 2) { attackVal = 25.0f; }
                        else { attackVal = 0f; }
                        break;
                    case 61:
                        // Flags 62 moves the 15 to type 5 and flags 63 moves it to type 2; all
                        // other flags deal it as type 0.
                        attackVal = 15.0f;
                        switch (particle.flags)
                        {
                            case 62:
                                if (type != 5) { attackVal = 0f; }
                                break;
                            case 63:
                                if (type != 2) { attackVal = 0f; }
                                break;
                            default:
                                if (type != 0) { attackVal = 0f; }
                                break;
                        }
                        break;
                    case 144:
                        attackVal = (type == 5 || type == 0) ? 40f : 0f;
                        break;
                    case 154:
                        attackVal = (type == 9) ? 20f : 0f;
                        break;
                    case 52:
                        // Flags 96 deals 10 on type 9. Every other flags value deals 25 on type 0.
                        if (particle.flags == 96)
                        {
                            attackVal = 10.0f;
                            if (type != 9) { attackVal = 0f; }
                        }
                        else
                        {
                            attackVal = 25.0f;
                            if (type != 0) { attackVal = 0f; }
                        }
                        break;
                    case 99:
                        if (type == 0) { attackVal = 10.0f; }
                        else if (type == 2) { attackVal = 15.0f; }
                        else { attackVal = 0f; }
                        break;
                    case 103:
                        attackVal = (type == 2) ? 25f : 0f;
                        break;
                    case 53:
                        attackVal = 25.0f;
                        if (type != 2) { attackVal = 0f; }
                        break;
                    case 116:
                        attackVal = 25.0f;
                        if (type != 2) { attackVal = 0f; }
                        break;
                    case 174:
                    case 175:
                        attackVal = 6.0f;
                        if (type != 9) { attackVal = 0f; }
                        break;
                    case 62:
                    case 68:
                        attackVal = 6.0f;
                        if (type != 8) { attackVal = 0f; }
                        break;
                    case 60:
                        attackVal = 25.0f;
                        if (type != 0) { attackVal = 0f; }
                        break;
                    case 49:
                        attackVal = 15.0f;
                        if (type != 0) { attackVal = 0f; }
                        break;
                    default: break;
                }



                // Monster attack is a percentage. Example: attack 120 gives a scale of 1.2, so a
                // 25 base returns 30.
                float player_atkVal = (myMonsterDef.attack / 100f);

                // The adjustments are computed only for a positive base; a zero base returns 0
                // either way.
                if (attackVal > 0f)
                {
                    Player pOne = PlayerMgr.GetMainPlayer();

                    // Randomizer Check
                    if (pOne != null && pOne.IsScaledRandomizer()) { player_atkVal = player.randomizer.RandomizerMgr.GetTierAdjustDamage(c); }
                    // New Game+ Check
                    if (GameStateManager.playthroughCount > 0)
                    {
                        // With playthroughCount n greater than 0, the scale gains 3 + n, plus 0.5
                        // × (n − 1) when n > 1. Example: n = 1 adds 4, and n = 3 adds 3 + 3 + 1 =
                        // 7. This is added after any randomizer replacement.
                        player_atkVal += 3f;
                        player_atkVal += 1f * GameStateManager.playthroughCount;
                        if (GameStateManager.playthroughCount > 1) { player_atkVal += 0.5f * (GameStateManager.playthroughCount - 1f); }
                    }

                    // Characters for which PlayerMgr.IsSaltCharacter holds get an extra
                    // multiplier: 1.05 for bosses and 1.25 otherwise. Example: scale 1.2 and base
                    // 25 for a non-boss gives 37.5.
                    if (PlayerMgr.IsSaltCharacter(c))
                    {
                        if (c.boss) { return player_atkVal * attackVal * 1.05f; }
                        return player_atkVal * attackVal * 1.25f;
                    }
                }

                return player_atkVal * attackVal;
            }
        }

        /// ########################################################
        /// PHYSICAL ATTACK VALS
        /// ########################################################
        float GetPhysicalAttackVal(Particle particle, int type, float elementalRingFac, player.Player p)
        {
            // Routes a physical hit by particle.flags. Flags 37 is a flat 1 on type 0, flags 235
            // uses the shield formula, the four listed flags use the fist formula, and every other
            // flags value uses the equipped-weapon formula. Only the weapon path receives
            // elementalRingFac as an argument; the others are multiplied by it here.
            switch (particle.flags)
            {
                case 37:
                    return ((type == 0) ? (1f * elementalRingFac) : 0f);
                case 235:
                    return GetShieldAttackVal(p, type) * elementalRingFac;
                case 189:
                case 190:
                case 218:
                case 247:
                    return GetFistAttackVal(particle, type, p) * elementalRingFac;
                default:
                    return GetDefaultAttackVal(p, particle, type, elementalRingFac);
            }
        }


        /// <summary>
        /// Used only from GetDefaultAttackVal in enhanced mode. Flags 11 returns the value raised
        /// by 10%. For flags 12, 13, 14, 16 and 17 the value is halved, and half of the weapon's
        /// base damage is added when dType is that flag's element. Example, flags 12 with aVal 20
        /// and base 30: type 2 gives 10 + 15 = 25, while type 0 gives 10.
        /// </summary>
        float ConvertRangedDamage(player.InvLoot weap, int dType, float aVal, Particle particle)
        {
            switch (particle.flags)
            {
                case 11:
                    return aVal * 1.1f;
                case 12:
                    aVal /= 2f;
                    if (dType == 2) { aVal += (GetBaseDamage(weap) / 2f); }
                    break;
                case 13:
                    aVal /= 2f;
                    if (dType == 3) { aVal += (GetBaseDamage(weap) / 2f); }
                    break;
                case 14:
                    aVal /= 2f;
                    if (dType == 5) { aVal += (GetBaseDamage(weap) / 2f); }
                    break;
                case 17:
                    aVal /= 2f;
                    if (dType == 9) { aVal += (GetBaseDamage(weap) / 2f); }
                    break;
                case 16:
                    aVal /= 2f;
                    if (dType == 8) { aVal += (GetBaseDamage(weap) / 2f); }
                    break;
                default: break;
            }
            return aVal;
        }

        /// <summary>
        /// The order sets whether charm damage is multiplied. Outside enhanced mode the global
        /// multipliers run first, so the charm bonus is added unscaled; in enhanced mode the charm
        /// bonus is added first and then scaled. Example with aVal 20, charm 4 and a ×1.1 global
        /// factor: 22 + 4 = 26 outside enhanced mode, and 24 × 1.1 = 26.4 in enhanced mode.
        /// </summary>
        public float GetCharmAdjustedPhysicalAttackVal(float aVal, int type, Player p, player.InvLoot weap)
        {
            if (!GameModeMgr.IsGameEnhanced())
            {
                aVal = GetGlobalModifiedDamage(aVal, p, weap);
                aVal += GetCharmOnlyDamage(weap, type);
            }
            else
            {
                aVal += GetCharmOnlyDamage(weap, type);
                aVal = GetGlobalModifiedDamage(aVal, p, weap);
            }
            return aVal;
        }


        /// <summary>
        /// Returns 0 when there is no player, no weapon, or a negative category or catalog index.
        /// Otherwise it takes scaled value 0 and adds one extra scaled value picked by the catalog
        /// flags: 1 → 6, 2 → 7, 3 → 9, 5 → 12, 6 → 13. These are the same index pairs
        /// GetBuffScaledAttackVal uses for damage types 2, 3, 5, 8 and 9.
        /// </summary>
        public float GetBaseDamage(player.InvLoot weap)
        {
            Player p = c.GetPlayer();
            if (p == null || weap == null || weap.category < 0 || weap.catalogIdx < 0)
            {
                return 0f;
            }
            // twoHanded is stored per loadout, so the current loadoutIdx selects the flag passed
            // to scaling.
            bool twoHanded = c.equipment.twoHanded[c.equipment.loadoutIdx];
            float baseVal = weap.GetScaledValue(0, p, p.stats, twoHanded, null);
            switch (LootEdit.loot.LootCatalog.category[weap.category].loot[weap.catalogIdx].flags)
            {
                case 1: baseVal += weap.GetScaledValue(6, p, p.stats, twoHanded, null); break;
                case 2: baseVal += weap.GetScaledValue(7, p, p.stats, twoHanded, null); break;
                case 5: baseVal += weap.GetScaledValue(12, p, p.stats, twoHanded, null); break;
                case 6: baseVal += weap.GetScaledValue(13, p, p.stats, twoHanded, null); break;
                case 3: baseVal += weap.GetScaledValue(9, p, p.stats, twoHanded, null); break;
                default: break;
            }
            return baseVal;
        }

        /// ########################################################
        /// MAGIC ATTACK VALS
        /// ########################################################
        private float GetMagicAtkVal(Particle particle, int type, float elementalRingFac, player.Player p)
        {
            // The value stays 0 unless the particle type, flags or aux, and the requested type all
            // match an entry. The multipliers below then leave a zero unchanged, so any
            // non-matching channel returns 0.
            float guardDamageCalc = 0f;

            if (particle.type == 78)
            {
                if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue((GameModeMgr.IsGameEnhanced()) ? 9f : 7f, p, 1); }
            }
            else if (particle.type == 70)
            {
                if (particle.aux == 1)
                {
                    if (type == 9)
                    {
                        float value = 10f;
                        // GetMagicAtkVal is private and is called only from the player branch of
                        // GetAttackVal, so on that path the base here is 20.
                        if (c.playerIdx > -1) value = 20f;
                        guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(value, p, 1);
                    }
                }
                else if (particle.aux == 9)
                {
                    if (type == 9) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(2f, p, 1); }
                }
            }
            else if (particle.type == 25)
            {
                switch (particle.flags)
                {
                    case 0:
                        if (type == 9) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue((GameModeMgr.IsGameEnhanced()) ? 7f : 10f, p, 1); }
                        break;
                    case 1:
                        if (type == 9) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(50f, p, 1); }
                        break;
                    default:
                        if (type == 9) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(10f, p, 1); }
                        break;
                }
            }
            else if (particle.type == 165)
            {
                if (type == 8) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(15f, p, 1); }
            }
            else if (particle.type == 24)
            {

                switch (particle.flags)
                {
                    case 19:
                        if (type == 3) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(15f, p, 1); }
                        break;
                    case 20:
                        if (type == 3) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(40f, p, 1); }
                        break;
                    case 0:
                        if (type == 3)
                        {
                            float value = 20f;
                            // With aux 5 the flags-0 case uses 40 in enhanced mode and 35
                            // otherwise, instead of 20. This combination also skips the weapon
                            // scaling below.
                            if (particle.aux == 5) { value = ((GameModeMgr.IsGameEnhanced()) ? 40f : 35f); }
                            guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(value, p, 1);
                        }
                        break;
                    case 1:
                        if (type == 3) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(20f, p, 1); }
                        break;
                    case 7:
                        if (type == 2)
                        {
                            float multiVal = 10f;
                            // The 30-point base needs both enhanced mode and a player character;
                            // it is reached only on the player path.
                            if (GameModeMgr.IsGameEnhanced() && c.playerIdx > -1) { multiVal = 30f; }
                            guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(multiVal, p, 1);
                        }
                        break;
                    case 31:
                        if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(10f, p, 1); }
                        break;
                    case 28:
                        if (type == 3) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(5f, p, 1); }
                        break;
                    case 29:
                        if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(7f, p, 1); }
                        break;
                    case 30:
                        if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(15f, p, 1); }
                        break;
                    case 8:
                        if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(18f, p, 1); }
                        break;
                    default: if (type == 2) { guardDamageCalc = LootEdit.loot.Magic.GetScaledValue(10f, p, 1); } break;
                }
            }

            // Bonus multiplier from the equipped weapon...
            float myDexternal = 0f;
            // Weapon scaling is skipped for grounded particles, for the flags-0/aux-5 combination,
            // and for flags 40. The slot-0 item's scaled value 0 is read first; a slot-1 item of
            // category 0 with catalogIdx above 128 replaces it. The result v becomes a factor 0.5
            // + v/40. Example: v = 20 gives ×1, v = 40 gives ×1.5, and no item gives ×0.5.
            if (!particle.grounded && (particle.flags != 0 || particle.aux != 5) && particle.flags != 40)
            {
                if (c.equipment.loadout[c.equipment.loadoutIdx,0].invIdx > -1)
                {
                    myDexternal = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx].GetScaledValue(0, p, p.stats, false, null);
                }
                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 0 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128)
                {
                    myDexternal = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx].GetScaledValue(0, p, p.stats, false, null);
                }
                myDexternal = 0.5f + (myDexternal / 40f);
                guardDamageCalc *= myDexternal;
            }

            // If character has magic boost...
            if (c.buffs.GetMagicBoost())
            {
                // An active magic boost raises magic damage by 25%, applied after the weapon
                // factor.
                guardDamageCalc *= 1.25f;
            }

            if (type == 2 || type == 3)
            {
                // Types 2 and 3 gain 50% when ring flag 33 is set and ring flag 34 is not. The > 0
                // test only skips multiplying a zero.
                if (guardDamageCalc > 0 && c.stats.GetRingFlag(33) && !c.stats.GetRingFlag(34))
                {
                    guardDamageCalc *= 1.5f;
                }
            }

            // Trace for type 24, flags 8, type 2: scaled 18 → S, weapon v = 20 → S × 1, boost →
            // 1.25S, ring 33 → 1.875S, ring 25 → about 2.06S.
            return guardDamageCalc * elementalRingFac;
        }




        /// ########################################################
        /// POISE ATTACK VALS
        /// ########################################################
        public float GetAttackPoiseDamage(Particle particle)
        {
            // Get the enemy's monster definition
            MonsterDef myMonsterDef = MonsterCatalog.catalog[c.monsterIdx];
            // Particle types and sub-flags with no entry keep this base of 5.
            float attackVal = 5.0f;

            switch (particle.type)
            {
                case 104:
                    if (particle.flags == 45) { attackVal = (GameModeMgr.IsGameEnhanced()) ? 18f : 60f; }
                    break;
                case 42:
                case 44:
                    attackVal = 80f; break;
                case 25:
                    switch (particle.flags)
                    {
                        case 0: attackVal = (GameModeMgr.IsGameEnhanced()) ? 8f : 60f; break;
                        case 1: attackVal = (GameModeMgr.IsGameEnhanced()) ? 45f : 60f; break;
                        default: attackVal = 60f; break;
                    }
                    break;
                case 144: attackVal = 80f; break;
                case 154: attackVal = 50f; break;
                case 142: attackVal = 80f; break;
                case 5:
                    switch (particle.flags)
                    {
                        case 37: attackVal = 100f; break;
                        case 235: attackVal = 200f; break;
                        case 0: case 1: case 2: attackVal = 10f; break;
                        case 189: attackVal = 15f; break;
                        case 218: attackVal = 25f; break;
                        case 190: attackVal = 25f; break;
                        case 155: attackVal = 10f; break;
                        case 4: case 18: attackVal = 50f; break;
                        case 19: case 20: case 67: case 146: case 147:
                            attackVal = 20f;
                            // This test reads the main player's isEnhanced field, not
                            // GameModeMgr.IsGameEnhanced(), so it can differ from the other
                            // enhanced checks in this file.
                            if (PlayerMgr.GetMainPlayer() != null && PlayerMgr.GetMainPlayer().isEnhanced) { attackVal = 18f; }
                            break;
                        case 17: attackVal = 25f; break;
                        case 63: case 86: attackVal = 15f; break;
                        case 64: attackVal = 30f; break;
                        case 65: attackVal = 40f; break;
                        case 21: case 22: case 68: attackVal = 8f; break;
                        case 25: case 26: case 70:
                            attackVal = 14f;
                            if (PlayerMgr.GetMainPlayer() != null && PlayerMgr.GetMainPlayer().isEnhanced) { attackVal = 22f; }
                            break;
                        case 33: case 34: case 74: case 90: attackVal = 24f; break;
                        case 23: case 24: case 69: attackVal = 18f; break;
                        case 27: case 28: case 71: attackVal = 28f; break;
                        case 29: case 30: case 72: attackVal = 32f; break;
                        case 180: case 184: attackVal = 32f; break;
                        case 31: case 32: case 73: attackVal = 34f; break;
                        case 91: attackVal = 70f; break;
                        case 110: attackVal = 50f; break;
                        case 39: case 76: attackVal = 10f; break;
                        case 245: attackVal = 30f; break;
                        case 246: attackVal = 20f; break;
                        case 113: attackVal = 5f; break;
                        case 79: attackVal = 15f; break;
                        case 36: case 75: case 187: case 230: attackVal = 5f; break;
                        case 40: case 41: case 123: attackVal = 30f; break;
                        case 133: case 205: case 219: attackVal = 30f; break;
                        case 42: case 43: case 124: attackVal = 5f; break;
                        case 134: case 206: case 220: attackVal = 30f; break;
                        case 247: attackVal = 40f; break;
                        case 46: case 47: case 126: case 222: attackVal = 40f; break;
                        case 136: case 208: attackVal = 40f; break;
                        case 54: case 55: case 130: attackVal = 30f; break;
                        case 140: case 212: case 226: attackVal = 60f; break;
                        case 44: case 45: case 125: attackVal = 24f; break;
                        case 135: case 207: case 221: attackVal = 50f; break;
                        case 48: case 49: case 127: attackVal = 30f; break;
                        case 137: case 209: case 223: attackVal = 80f; break;
                        case 50: case 51: case 128: attackVal = 35f; break;
                        case 138: case 210: case 224: attackVal = 60f; break;
                        case 173: attackVal = 60f; break;
                        case 52: case 53: case 129: attackVal = 40f; break;
                        case 153: attackVal = 100f; break;
                        case 139: case 211: case 225: attackVal = 110f; break;
                        case 57: case 132: attackVal = 8f; break;
                        case 142: case 214: case 228: attackVal = 20f; break;
                        case 56: case 131: attackVal = 8f; break;
                        case 141: case 213: case 227: attackVal = 20f; break;
                        case 96: attackVal = 10f; break;
                        case 164: attackVal = 50f; break;
                        case 237: attackVal = 60f; break;
                        default: break;
                    }
                    break;
                case 176: attackVal = 60f; break;
                case 108: attackVal = 50f; break;
                case 126: attackVal = 30f; break;
                case 11:
                case 117: attackVal = 8f; break;
                case 92: attackVal = 8f; break;
                case 78: attackVal = 10f; break;
                case 115: attackVal = 10f; break;
                case 106:
                    // The lower value of 50 needs enhanced mode and a player character; enemies
                    // and non-enhanced players use 100.
                    attackVal = (GameModeMgr.IsGameEnhanced() && c.playerIdx > -1) ? 50f : 100f; break;
                case 161: attackVal = 100f; break;
                case 119: attackVal = 100f; break;
                case 100: attackVal = 10f; break;
                case 76:
                case 173: attackVal = 100f; break;
                case 83:
                    attackVal = (GameModeMgr.IsGameEnhanced()) ? 75f : 100f; break;
                case 70:
                case 74:
                case 150:
                case 159:
                    attackVal = 20.0f;
                    // Of the four types sharing this case, only type 70 from an enhanced player
                    // drops to 8.
                    if (GameModeMgr.IsGameEnhanced() && particle.type == 70 && c.playerIdx > -1) { attackVal = 8.0f; }
                    break;
                case 61:
                    attackVal = (GameModeMgr.IsGameEnhanced() && particle.flags == 94) ? 8f : 3f; break;
                case 52: attackVal = 15f; break;
                case 99: attackVal = 15f; break;
                case 103: attackVal = 15f; break;
                case 53:
                case 62:
                case 174: attackVal = 5f; break;
                case 116: attackVal = 25f; break;
                case 60: attackVal = 15f; break;
                case 68:
                case 175: attackVal = 5f; break;
                case 49: attackVal = 20f; break;
                case 69: attackVal = 25f; break;
                case 165: attackVal = 5f; break;
                case 105:
                    switch (particle.flags)
                    {
                        case 22: attackVal = 15f; break;
                        case 32: attackVal = 25f; break;
                        case 43: attackVal = 25f; break;
                        default: break;
                    }
                    break;
                case 24:
                    switch (particle.flags)
                    {
                        case 19: attackVal = 25f; break;
                        case 20: attackVal = 50f; break;
                        case 0:
                            attackVal = 15f;
                            if (GameModeMgr.IsGameEnhanced() && particle.aux == 5) { attackVal = 50f; }
                            break;
                        case 28:
                        case 29: attackVal = 2f; break;
                        default: attackVal = 15f; break;
                    }
                    break;
                default: break;
            }

            // GetAllBuff doubles poise for both players and enemies, because it runs before the
            // player/enemy split.
            if (c.buffs.GetAllBuff())
            {
                attackVal *= 2f;
            }



            // Player attack poise damage increases
            if (c.playerIdx > -1)
            {

                if (particle.type == 5 || particle.type == 11 || particle.type == 117 || particle.type == 126)
                {
                    // In enhanced mode the golden buff adds 25% poise to player physical and
                    // ranged particles.
                    if (GameModeMgr.IsGameEnhanced() && c.buffs.GetGoldenBuff()) { attackVal *= 1.25f; }
                }

                if (particle.type == 5)
                {
                    // mult is applied only at the return for type 5. That puts the two-handed 25%
                    // on top of the charm, weapon and charge additions below.
                    float mult = 1f; if (c.equipment.twoHanded[c.equipment.loadoutIdx]) { mult = 1.25f; }
                    // Charm flag 1 adds a flat 10 in enhanced mode, and otherwise adds 10% plus 5.
                    // Example from 20: 30 in enhanced mode, 27 otherwise.
                    if (c.stats.GetCharmFlag(1))
                    {
                        if (GameModeMgr.IsGameEnhanced()) { attackVal += 10f; } else { attackVal *= 1.1f; attackVal += 5f; }
                    }
                    // The bounds check on the slot-0 catalogIdx comes before the catalog read. A
                    // weapon whose catalog flags are 9 gets the same bonus as charm 1, and the two
                    // stack.
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
                    {
                        if (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].flags == 9)
                        {
                            if (GameModeMgr.IsGameEnhanced()) { attackVal += 10f; } else { attackVal *= 1.1f; attackVal += 5f; }
                        }
                    }
                    // If character is partway into a charge hit...
                    if (c.script.chargeVal > 0f)
                    {
                        // Charge multiplies and then adds. Example: chargeVal 1 turns 20 into 25
                        // and then 35; two-handed, that returns 43.75.
                        attackVal *= (1f + (c.script.chargeVal * 0.25f));
                        attackVal += (c.script.chargeVal * 10f);
                    }
                    return attackVal * mult;
                }
                // Player particles other than type 5 return after the buff adjustments, with no
                // weapon or charge bonuses.
                return attackVal;
            }



            // Enemy poise is poiseAttack/100 × base. For characters where IsSaltCharacter holds it
            // is multiplied by 1.1 for bosses and 2 otherwise. Example: poiseAttack 50 and base 20
            // give 10, or 20 for a non-boss.
            if (PlayerMgr.IsSaltCharacter(c))
            {
                // Boss
                if (c.boss) { return myMonsterDef.poiseAttack / 100f * attackVal * 1.1f; }
                return myMonsterDef.poiseAttack / 100f * attackVal * 2f;
            }
            return myMonsterDef.poiseAttack / 100f * attackVal;
        }

        /// ########################################################
        /// DEFAULT END ATTACK VALS
        /// ########################################################
        public float GetDefaultAttackVal(player.Player p, Particle particle, int type, float elementalRingFac)
        {
            // For the ranged particle types below, a slot-1 item with catalogIdx above 128 and a
            // valid inventory index replaces the slot-0 weapon.
            player.InvLoot weap = (c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx > -1) ? p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx] : null;

            switch (particle.type)
            {
                case 11:
                case 117:
                case 126:
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1)
                    {
                        weap = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx];
                    }
                    break;
            }
            // If player has no weapon...
            if (weap == null)
            {
                return 0f;
            }
            try
            {
                float aVal = 0f;
                float twoHandedMult = (c.equipment.twoHanded[c.equipment.loadoutIdx]) ? 1f : 1f;
                // When equipment.CanAttack rejects the last attack index, the final result is cut
                // to a tenth. Example: 30 becomes 3.
                if (!c.equipment.CanAttack(c.update.lastAttackIdx)) { twoHandedMult = 0.1f; }

                // This requires a non-null weapon, which the null return above guarantees. It
                // yields the weapon's scaled value for this type plus any matching magic-buff
                // bonus.
                aVal = GetBuffScaledAttackVal(c, weap, type);

                switch (particle.type)
                {
                    case 11:
                    case 117:
                    case 126:
                        // The flat ranged bonus is 3 for type 11 (5 with flags 11) and 2 for types
                        // 117 and 126.
                        float addVal = 3f;

                        switch (particle.type)
                        {
                            case 11:
                                addVal = 3f; if (particle.flags == 11) { addVal = 5f; } break;
                            case 117:
                                addVal = 2f; break;
                            case 126:
                                addVal = 2f; break;
                            default: break;
                        }

                        // In enhanced mode the element split comes from ConvertRangedDamage, and
                        // addVal is set to 0 so the switch below adds nothing.
                        if (p != null && GameModeMgr.IsGameEnhanced()) { aVal = ConvertRangedDamage(weap, type, aVal, particle); addVal = 0f; }
                        // Outside enhanced mode, particle.flags picks the one element that
                        // receives the flat bonus. Example: type 11, flags 12, type 2 gives aVal +
                        // 3; type 0 gets no bonus.
                        switch (particle.flags)
                        {
                            case 12: if (type == 2) { aVal += addVal; } break;
                            case 14: if (type == 5) { aVal += addVal; } break;
                            case 13: if (type == 3) { aVal += addVal; } break;
                            case 16: if (type == 8) { aVal += addVal; } break;
                            case 17: if (type == 9) { aVal += addVal; } break;
                            default: break;
                        }

                        // Outside enhanced mode, type 126 gets a 50% multiplier after the bonus.
                        if (!GameModeMgr.IsGameEnhanced() && particle.type == 126) { aVal *= 1.5f; }
                        break;

                    default:
                        // Melee particle flags scale the buff-scaled value. Some flags are
                        // quartered and others raised by 50%. Flags 42, 43, 124 and 134 scale with
                        // the stat, for example stat 10 gives 1.5 + 0.5 = ×2.
                        switch (particle.flags)
                        {
                            case 133:
                            case 136:
                            case 140:
                                aVal *= 0.25f;
                                break;
                            case 40: case 41: case 44: case 45: case 46: case 47: case 48: case 49:
                            case 50: case 51: case 52: case 53: case 54: case 55: case 56: case 57:
                            case 123: case 125: case 126: case 127: case 128: case 129: case 130:
                            case 131: case 132: case 135: case 137: case 138: case 139: case 142:
                                aVal *= 1.5f;
                                break;
                            case 245:
                            case 246:
                                aVal *= 1.5f;
                                break;
                            case 187:
                            case 230:
                                aVal *= 0.25f;
                                break;
                            case 42:
                            case 43:
                            case 124:
                            case 134:
                                aVal *= 1.5f + (p.stats.GetCappedStat40(2) * 0.05f);
                                break;
                            case 21:
                                if (GameModeMgr.IsGameEnhanced()) { aVal *= 1.2f; }
                                break;
                            default: break;
                        }
                        break;
                }

                // Charm and global modifiers come after the per-particle scaling, so they work on
                // the adjusted value.
                aVal = GetCharmAdjustedPhysicalAttackVal(aVal, type, p, weap);

                if (GameModeMgr.IsGameEnhanced())
                {
                    // In enhanced mode, a category-0 weapon whose catalog type is 18 gains 37.5%
                    // on type-126 particles.
                    if (weap.category == 0 && LootEdit.loot.LootCatalog.category[0].loot[weap.catalogIdx].type == 18)
                    {
                        if (particle.type == 126)
                        {
                            aVal *= 1.375f;
                        }
                    }
                }


                // Charge above 0.1 scales damage by 1 + 0.25 × charge. Example: 1.0 charge turns
                // 20 into 25.
                if (c.script.chargeVal > 0.1f)
                {
                    aVal *= (1f + (c.script.chargeVal * 0.25f));
                }

                // The final order is value × attack-permission factor × elemental ring factor.
                return aVal * twoHandedMult * elementalRingFac;
            }
            catch { }
            return 0f;

        }


        /// <summary>
        /// The base is nonzero only for type 0. Other types can still gain charm damage, because a
        /// null weapon makes charm bonuses use the fist base. Outside enhanced mode, rings 31 and
        /// 38 each multiply by 1.5 before a 0.8 cut. In enhanced mode ring 31 is used inside
        /// GetFistBaseVal instead, and only ring 38 is applied here. Example, non-enhanced, stat
        /// 20, both rings, no charms: 16 → 36 → 28.8, and ×1.25 with flags 218 gives 36.
        /// </summary>
        float GetFistAttackVal(Particle particle, int type, player.Player p)
        {
            float aVal = GetFistBaseVal(p, type);

            if (!GameModeMgr.IsGameEnhanced())
            {
                aVal = GetCharmAdjustedPhysicalAttackVal(aVal, type, p, null);

                if (c.stats.GetRingFlag(31)) { aVal *= 1.5f; }
                if (c.stats.GetRingFlag(38)) { aVal *= 1.5f; }

                aVal *= 0.8f;

                if (particle.flags == 218)
                {
                    aVal *= 1.25f;
                }
            }
            else
            {
                float bonus = 1f;
                if (c.stats.GetRingFlag(38))
                {
                    bonus = 1.5f;
                }

                aVal = GetCharmAdjustedPhysicalAttackVal(aVal, type, p, null);
                // In enhanced mode the ring-38 bonus is applied after charm and global modifiers,
                // so it scales those as well.
                aVal *= bonus;

                switch (particle.flags)
                {
                    case 218:
                        aVal *= 2f;
                        break;

                    case 190:
                        aVal *= 1.5f;
                        break;

                    case 247:
                        aVal *= 1.25f;
                        break;

                    default: break;
                }
            }


            // The DebugMgr.onePunch switch overrides only the type-0 result.
            if (DebugMgr.onePunch && type == 0)
            {
                aVal = 999999f;
            }
            return aVal;
        }


        /// <summary>
        /// Returns 0 for every type except 0. In enhanced mode the result is multiplier × (1 + stat
        /// × offset); ring 31 doubles the multiplier and lowers the per-point offset. Example with
        /// stat 10: 3 × 3.47 = 10.41, or 6 × 2.47 = 14.82 with the ring. Outside enhanced mode,
        /// stat 10 gives 8.
        /// </summary>
        public float GetFistBaseVal(player.Player p, int type)
        {
            float aVal = 0f;
            if (type == 0)
            {
                if (GameModeMgr.IsGameEnhanced())
                {
                    float multiplier = 3f;
                    float offset = 0.247f;
                    if (c.stats.GetRingFlag(31))
                    {
                        multiplier = 6f; offset = 0.147f;
                    }
                    aVal = multiplier * (1f + p.stats.GetCappedStat40(0) * offset);
                }
                else { aVal = p.stats.GetCappedStat40(0) * 0.8f; }
            }
            return aVal;
        }


        /// <summary>
        /// Returns 0 except for type 0. In enhanced mode the base is 21 × (1 + 2 × stat/50),
        /// multiplied by 1.1 per upgrade level of a category-1 item in slot 1 and then by global
        /// modifiers. Example: stat 25 gives 42, and upgrade 2 gives 50.82. Outside enhanced mode
        /// it is stat × 0.5 with no global modifiers.
        /// </summary>
        float GetShieldAttackVal(player.Player p, int type)
        {
            if (type == 0)
            {
                if (GameModeMgr.IsGameEnhanced())
                {
                    float aVal = 21f;
                    aVal *= (1f + (2f * p.stats.GetCappedStat40(0) / 50f));

                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 1)
                    {
                        player.InvLoot weap = (c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1) ? p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx] : null;

                        if (weap != null)
                        {
                            aVal *= (float)Math.Pow(1.1, weap.upgrade);
                        }
                    }

                    // With a null weapon, GetGlobalModifiedDamage uses the 1.42 golden-buff factor
                    // in enhanced mode, unless a magic buff from 8 to 13 is active.
                    return GetGlobalModifiedDamage(aVal, p, null);
                }
                return p.stats.GetCappedStat40(0) * 0.5f;
            }
            return 0f;
        }

        /// <summary>
        /// Returns 0 unless the character's active magic buff equals buffIdx. The base is
        /// weap.GetValue(0, p), or GetBaseDamage in enhanced mode. It is multiplied by the buff's
        /// value and by revertMult when the weapon's catalog flags equal matchFlag or are 14.
        /// Example outside enhanced mode: base 20, buff value 0.5, matching flags: 20 × 0.5 × 2.25
        /// = 22.5; without a match, 10.
        /// </summary>
        float GetMagicBuffBonus(Character ch, player.Player p, player.InvLoot weap, int buffIdx, int weapFlags, int matchFlag, float revertMult)
        {
            if (ch.buffs.GetMagicBuff() != buffIdx)
            {
                return 0f;
            }
            float origVal = weap.GetValue(0, p);
            if (GameModeMgr.IsGameEnhanced()) { origVal = GetBaseDamage(weap); }
            float mult = (weapFlags == matchFlag || weapFlags == 14) ? revertMult : 1f;
            return origVal * ch.buffs.GetMagicBuffVal(buffIdx) * mult;
        }

        /// <summary>
        /// Maps damage type to a scaled-value index: 0 → 0, 2 → 6, 3 → 7, 5 → 9, 8 → 12, 9 → 13.
        /// Every type except 0 also adds the magic-buff bonus, and other types return 0. The
        /// parameter c shadows the field. weap must be non-null because its catalog flags are read.
        /// </summary>
        public float GetBuffScaledAttackVal(Character c, player.InvLoot weap, int damtype)
        {
            player.Player p = c.GetPlayer();
            float aVal = 0f;
            // revertMult is the bonus factor for a weapon whose flags match the buff's element:
            // 1.2 in enhanced mode and 2.25 otherwise.
            float revertMult = (GameModeMgr.IsGameEnhanced()) ? 1.2f : 2.25f;
            int weapFlags = LootEdit.loot.LootCatalog.category[weap.category].loot[weap.catalogIdx].flags;

            switch (damtype)
            {
                case 0:
                    aVal = weap.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    break;

                case 2:
                    aVal = weap.GetScaledValue(6, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    aVal += GetMagicBuffBonus(c, p, weap, 8, weapFlags, 1, revertMult);
                    break;

                case 3:
                    aVal = weap.GetScaledValue(7, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    aVal += GetMagicBuffBonus(c, p, weap, 9, weapFlags, 2, revertMult);
                    break;

                case 5:
                    aVal = weap.GetScaledValue(9, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    aVal += GetMagicBuffBonus(c, p, weap, 11, weapFlags, 3, revertMult);
                    break;

                case 8:
                    aVal = weap.GetScaledValue(12, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    aVal += GetMagicBuffBonus(c, p, weap, 12, weapFlags, 5, revertMult);
                    break;

                case 9:
                    aVal = weap.GetScaledValue(13, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
                    aVal += GetMagicBuffBonus(c, p, weap, 13, weapFlags, 6, revertMult);
                    // Damage Multiplier for Magic Boost
                    if (c.buffs.GetMagicBoost()) { aVal *= 1.25f; }
                    break;
                default: break;
            }
            return aVal;
        }

        /// <summary>
        /// Returns only the magic-buff part of GetBuffScaledAttackVal for one type, with no weapon
        /// base. It gives 0 for a null weapon, for type 0, or when no matching buff is active.
        /// </summary>
        public float GetBuffAttackValueOnly(player.InvLoot weap, int damtype)
        {
            if (weap == null)
            {
                return 0f;
            }
            player.Player p = c.GetPlayer();
            float aVal = 0f;
            float revertMult = (GameModeMgr.IsGameEnhanced()) ? 1.2f : 2.25f;
            int weapFlags = LootEdit.loot.LootCatalog.category[weap.category].loot[weap.catalogIdx].flags;

            switch (damtype)
            {
                case 2:
                    aVal += GetMagicBuffBonus(c, p, weap, 8, weapFlags, 1, revertMult);
                    break;

                case 3:
                    aVal += GetMagicBuffBonus(c, p, weap, 9, weapFlags, 2, revertMult);
                    break;

                case 5:
                    aVal += GetMagicBuffBonus(c, p, weap, 11, weapFlags, 3, revertMult);
                    break;

                case 8:
                    aVal += GetMagicBuffBonus(c, p, weap, 12, weapFlags, 5, revertMult);
                    break;

                case 9:
                    aVal += GetMagicBuffBonus(c, p, weap, 13, weapFlags, 6, revertMult);
                    // Damage Multiplier for Magic Boost
                    if (c.buffs.GetMagicBoost()) { aVal *= 1.25f; }
                    break;
                default: break;
            }
            return aVal;
        }



        /// <summary>
        /// A chain of independent multipliers, applied only when each condition holds: sanctuary
        /// bonus 3, ring 19, charm 0 (×1.1 each), charm 15 with positive salt (×1.25), and charm 13
        /// at low HP (×1.5). Example with the first three: 20 × 1.331 = 26.62. The golden buff
        /// comes last.
        /// </summary>
        public float GetGlobalModifiedDamage(float aVal, player.Player p, player.InvLoot weap)
        {
            if (PlayerMgr.GetMainPlayer().sanctuaryBonus[3])
            {
                aVal *= 1.1f;
            }

            if (c.stats.GetRingFlag(19))
            {
                aVal *= 1.1f;
            }

            if (c.stats.GetCharmFlag(0))
            {
                aVal *= 1.1f;
            }

            if (c.stats.GetCharmFlag(15) && p.salt > 0)
            {
                aVal *= 1.25f;
            }

            // The low-HP test includes the boundary. Example: with max HP 200, 50 HP qualifies and
            // 51 does not.
            if (c.stats.GetCharmFlag(13) && (c.hp <= c.stats.GetMaxHP() * 0.25f))
            {
                aVal *= 1.5f;
            }


            if (c.buffs.GetGoldenBuff())
            {
                // The golden buff is ×1.5 outside enhanced mode. In enhanced mode it is ×1.35 for
                // a weapon whose catalog flags are 1 to 6, and ×1.42 for no weapon or flags
                // outside that range. An active magic buff from 8 to 13 sets it to ×1, overriding
                // both.
                float finVal = 1.5f;
                if (GameModeMgr.IsGameEnhanced()) {
                    finVal = 1.35f;

                    float mArmTest = 1.42f;
                    if (weap == null)
                    {
                        finVal = mArmTest;
                    }
                    else
                    {
                        LootEdit.LootDef loot = LootEdit.loot.LootCatalog.category[weap.category].loot[weap.catalogIdx];
                        if (loot.flags < 1 || loot.flags > 6) { finVal = mArmTest; }
                    }
                    int magicBuff = c.buffs.GetMagicBuff();
                    if (magicBuff >= 8 && magicBuff <= 13) { finVal = 1f; }
                }
                aVal *= finVal;
            }
            return aVal;
        }


        /// <summary>
        /// With no weapon the bonus is the type-0 fist base × revertMult, ignoring factor and
        /// match. Otherwise the base is scaled value 0, or GetBaseDamage in enhanced mode. It is
        /// multiplied by useMult × factor when catFlag matches or is 14, and by revertMult × factor
        /// otherwise. Example outside enhanced mode with base 40: matching gives 10, non-matching
        /// gives 4, and factor 2 with a match gives 20.
        /// </summary>
        float GetCharmBonus(player.InvLoot weap, player.Player p, int catFlag, int matchFlag, float useMult, float revertMult, float factor)
        {
            if (weap == null)
            {
                return GetFistBaseVal(p, 0) * revertMult;
            }
            float tempVal = weap.GetScaledValue(0, p, p.stats, c.equipment.twoHanded[c.equipment.loadoutIdx], null);
            if (GameModeMgr.IsGameEnhanced()) { tempVal = GetBaseDamage(weap); }
            return tempVal * ((catFlag == matchFlag || catFlag == 14) ? (useMult * factor) : (revertMult * factor));
        }

        /// <summary>
        /// Each charm flag pays only on its own damage type and names the weapon flag that counts
        /// as a match. Charms 6 and 14 both pay on type 5 and stack, with charm 14 doubled. Type 0
        /// never gets charm damage here.
        /// </summary>
        public float GetCharmOnlyDamage(player.InvLoot weap, int type)
        {
            float aVal = 0f;
            Player p = c.GetPlayer();

            // Scaling Damage Below...
            float revertMult = 0.1f;
            // useMult is 0.125 in enhanced mode and 0.25 otherwise, against a fixed revertMult of
            // 0.1. A matching weapon therefore gets 1.25 or 2.5 times the non-matching bonus.
            float useMult = revertMult * ((GameModeMgr.IsGameEnhanced()) ? 1.25f : 2.5f);
            // catFlag stays -1 with no weapon or a negative catalog index, so it can never match.
            int catFlag = -1;
            if (weap != null && weap.catalogIdx > -1)
            {
                catFlag = LootEdit.loot.LootCatalog.category[0].loot[weap.catalogIdx].flags;
            }


            if (c.stats.GetCharmFlag(4) && type == 2)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 1, useMult, revertMult, 1f);
            }
            if (c.stats.GetCharmFlag(5) && type == 3)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 2, useMult, revertMult, 1f);
            }
            if (c.stats.GetCharmFlag(6) && type == 5)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 3, useMult, revertMult, 1f);
            }
            if (c.stats.GetCharmFlag(14) && type == 5)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 3, useMult, revertMult, 2f);
            }
            if (c.stats.GetCharmFlag(8) && type == 8)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 5, useMult, revertMult, 1f);
            }
            if (c.stats.GetCharmFlag(9) && type == 9)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 6, useMult, revertMult, 1f);
            }
            return aVal;
        }


        /// <summary>
        /// Uses the same table as GetCharmOnlyDamage, but the charm is chosen by the flag argument
        /// alone, regardless of damage type or of whether that charm flag is set on the character.
        /// Flags outside the listed six return 0.
        /// </summary>
        public float GetCharmDamageFromFlag(int flag, player.InvLoot weap)
        {
            float aVal = 0f;
            Player p = c.GetPlayer();

            // Scaling Damage Below...
            float revertMult = 0.1f;
            float useMult = revertMult * ((GameModeMgr.IsGameEnhanced()) ? 1.25f : 2.5f);
            int catFlag = -1;
            if (weap != null && weap.catalogIdx > -1)
            {
                catFlag = LootEdit.loot.LootCatalog.category[0].loot[weap.catalogIdx].flags;
            }


            if (flag == 4)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 1, useMult, revertMult, 1f);
            }
            if (flag == 5)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 2, useMult, revertMult, 1f);
            }
            if (flag == 6)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 3, useMult, revertMult, 1f);
            }
            if (flag == 14)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 3, useMult, revertMult, 2f);
            }
            if (flag == 8)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 5, useMult, revertMult, 1f);
            }
            if (flag == 9)
            {
                aVal += GetCharmBonus(weap, p, catFlag, 6, useMult, revertMult, 1f);
            }
            return aVal;
        }

        /// <summary>
        /// Reads loadout slot 2. It returns the catalog flags of the charm there when the catalog
        /// index is in range and the category is 3, and -1 otherwise, including when the catalog
        /// entry is null.
        /// </summary>
        public int GetEquippedCharmId()
        {
            int idx = c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx;
            int cat = c.equipment.loadout[c.equipment.loadoutIdx, 2].category;
            if (idx > -1 && idx < LootEdit.loot.LootCatalog.category[3].loot.Length && cat == 3)
            {
                LootEdit.LootDef charmActive = LootEdit.loot.LootCatalog.category[3].loot[c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx];

                if (charmActive != null)
                {
                    return charmActive.flags;
                }
            }

            return -1;
        }

    }
}
