/*
 * Static helpers turn a particle hit into game effects, keyed on the particle's type and flags and
 * on the character that owns it. That character is looked up as CharMgr.character[p.owner].
 * GetBladeFac sets a base blade factor from a table. For weapon-driven types it then passes that
 * factor through CheckBladeFac and GetBladeFactorValue, so the owner's loadout can raise, halve,
 * zero or max it. DoPlayerHitEffects takes a blade factor to set slow time, then applies charm,
 * ring, buff and weapon-leech gains; DoWeaponLeech caps the results. GameModeMgr.IsGameEnhanced
 * switches many constants between two value sets.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.map;
using LootEdit;
using LootEdit.loot;
using MonsterEdit.monsters;
using xCharEdit.Character;
using ProjectTower.character.def;

namespace ProjectTower.hit
{
    /// <summary>
    /// Functions related to particle hit events
    /// </summary>
    public class HitFunctions
    {
        /// <summary>
        /// Put a character into alert mode after it gets hit
        /// </summary>
        /// <param name="c">The character to alert</param>
        /// <param name="p">The hit-causing particle</param>
        public static void HitAI(Character c, Particle p)
        {
            // Only characters not already at alertMode 2 and with a negative sanctuaryIdx are
            // changed, so further hits on an alerted character don't restart its alert and job
            // timers. Inside the block targetIdx takes p.owner, which is -1 for a particle with no
            // owner.
            if (c.charAI.alertMode != 2 && c.sanctuaryIdx < 0)
            {
                c.charAI.alertMode = 2; // alerted to threat
                c.charAI.alertFrame = 10; // timer for alert state
                c.charAI.job = 3;
                c.charAI.jobFrame = 10;
                c.charAI.attackType = 0;
                c.charAI.attackFrame = -1;
                if (c.sanctuaryIdx > -1)
                {
                    if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
                        c.charAI.targetIdx = p.owner;
                }
                else
                    c.charAI.targetIdx = p.owner;
            }
        }

        /// <summary>
        /// Determine amount of damage based on blade factor
        /// </summary>
        /// <param name="p">The hit-causing particle</param>
        /// <returns>The computed blade factor</returns>
        public static float GetBladeFac(Particle p)
        {
            // Starts at zero, so any type and flag pair that no case matches deals no blade
            // damage.
            float fBladeFac = 0.0f;

            // The base factor depends on the particle alone; the owner's weapon can only adjust it
            // after this switch.
            switch (p.type)
            {
                case 5: // 0.5-1.0 dmg
                    // Type 5 flags fall into three tiers of 1.0, 0.75 and 0.5; a type 5 flag
                    // missing from all three lists keeps 0.
                    switch (p.flags)
                    {
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 36:
                        case 39:
                        case 40:
                        case 41:
                        case 42:
                        case 43:
                        case 44:
                        case 45:
                        case 56:
                        case 57:
                        case 67:
                        case 68:
                        case 69:
                        case 75:
                        case 76:
                        case 123:
                        case 124:
                        case 125:
                        case 131:
                        case 132:
                        case 133:
                        case 135:
                        case 142:
                        case 164:
                        case 187:
                        case 205:
                        case 206:
                        case 207:
                        case 214:
                        case 219:
                        case 220:
                        case 221:
                        case 228:
                        case 230:
                        case 245:
                        case 246:
                            fBladeFac = 1.0f;
                            break;
                        case 27:
                        case 28:
                        case 48:
                        case 49:
                        case 71:
                        case 127:
                        case 137:
                        case 209:
                        case 223:
                            fBladeFac = 0.75f;
                            break;
                        case 25:
                        case 26:
                        case 29:
                        case 30:
                        case 46:
                        case 47:
                        case 50:
                        case 51:
                        case 63:
                        case 64:
                        case 70:
                        case 72:
                        case 86:
                        case 113:
                        case 126:
                        case 128:
                        case 136:
                        case 138:
                        case 141:
                        case 180:
                        case 208:
                        case 210:
                        case 213:
                        case 222:
                        case 224:
                        case 227:
                            fBladeFac = 0.5f;
                            break;
                    }
                    break;
                case 11:
                    // Enhanced mode raises type 11 from 0.8 to full 1.0.
                    fBladeFac = 0.8f;
                    if (GameModeMgr.IsGameEnhanced())
                        fBladeFac = 1.0f;
                    break;
                case 117:
                    // For type 117 enhanced mode lowers the factor instead, from 0.9 to 0.75.
                    fBladeFac = 0.9f;
                    if (GameModeMgr.IsGameEnhanced())
                        fBladeFac = 0.75f;
                    break;
                case 49:
                case 61:
                case 92:
                case 118:
                case 161: // always does full dmg
                    fBladeFac = 1.0f;
                    // Type 61 belongs to the full-damage group except for flags 94 and 95, which
                    // drop to zero after the shared assignment.
                    if(p.type == 61)
                    {
                        if (p.flags == 95 || p.flags == 94)
                        {
                            fBladeFac = 0.0f; // these do NO damage.
                        }
                    }
                    break;
                case 52:
                case 99:
                case 126: // only does half dmg
                    fBladeFac = 0.5f;
                    break;
                default:
                    fBladeFac = 0.0f;
                    break;
            }

            // gather equipped weapon; sometimes affects blade factor
            if (p.owner > -1 && CharMgr.character[p.owner].equipment.active)
            {
                // Only types 5, 11, 117 and 126 are adjusted, and only while the owner's equipment
                // is active. For example, type 5 with flag 27 starts at 0.75, and a mainhand
                // weapon with special 4 turns that into 0.875 through GetBladeFactorValue.
                if(p.type == 5 ||
                        p.type == 11 ||
                        p.type == 117 ||
                        p.type == 126)
                    fBladeFac = CheckBladeFac(CharMgr.character[p.owner], p, fBladeFac);
            }

            return fBladeFac;
        }

        /// <summary>
        /// Determine particle face/object for deflect/parry behavior
        /// </summary>
        /// <param name="p">The hit-causing particle</param>
        /// <param name="pFace">The current particle face</param>
        /// <param name="c">The instance char</param>
        /// <returns>The new particle face value</returns>
        public static int GetParticleFace(Particle p, int pFace, Character c)
        {
            // Particles other than type 5, and type 5 flags not listed, return the incoming pFace
            // unchanged.
            if (p.type == 5)
            {
                switch (p.flags)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 4:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 36:
                    case 37:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 63:
                    case 64:
                    case 65:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 79:
                    case 86:
                    case 110:
                    case 113:
                    case 123:
                    case 124:
                    case 125:
                    case 126:
                    case 127:
                    case 128:
                    case 129:
                    case 130:
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 135:
                    case 136:
                    case 137:
                    case 138:
                    case 139:
                    case 140:
                    case 141:
                    case 142:
                    case 146:
                    case 147:
                    case 153:
                    case 155:
                    case 164:
                    case 173:
                    case 187:
                    case 189:
                    case 190:
                    case 205:
                    case 206:
                    case 207:
                    case 208:
                    case 209:
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                    case 214:
                    case 218:
                    case 219:
                    case 220:
                    case 221:
                    case 222:
                    case 223:
                    case 224:
                    case 225:
                    case 226:
                    case 227:
                    case 228:
                    case 230:
                    case 235:
                    case 237:
                    case 245:
                    case 246:
                    case 247:
                        // Facing follows the vertical sign of the trajectory: positive traj.Y
                        // gives 0, and zero or negative gives 1.
                        if (p.traj.Y > 0)
                            pFace = 0;
                        else
                            pFace = 1;
                        // For flag 73 the result is inverted when the owner's monster catalog
                        // entry has type 5. A traj.Y of 10 first gives 0, then becomes 1.
                        if (p.flags == 73 && p.owner > -1)
                        {
                            Character summoner = CharMgr.character[p.owner];
                            if (MonsterCatalog.catalog[summoner.monsterIdx].type == 5)
                                pFace = 1 - pFace;
                        }
                        break;
                    // For these flags facing depends on horizontal position, not trajectory. It is
                    // 0 when the hit character stands left of the owner and 1 otherwise, including
                    // equal X. With no owner pFace is kept.
                    case 90:
                    case 91:
                    case 180:
                    case 184:
                        if (p.owner > -1)
                        {
                            if (c.loc.X < CharMgr.character[p.owner].loc.X)
                                pFace = 0;
                            else
                                pFace = 1;
                        }
                        break;
                }
            }

            return pFace;
        }

        /// <summary>
        /// Determine blade factor prior to melee attack
        /// </summary>
        /// <param name="attacker">The attacking character (gunblade swordslash) </param>
        /// <param name="p">The prospective gunblade swordslash particle</param>
        /// <param name="bladeFac">The current blade factor</param>
        /// <returns>The returned blade factor</returns>
        public static float CheckBladeFac(Character attacker, Particle p, float bladeFac)
        {
            // mDef comes from loadout slot 0 when its catalogIdx lies inside category 0's loot
            // array. Either definition stays null when its slot doesn't qualify, and the type
            // switch then leaves bladeFac as given.
            LootDef mDef = null;
            LootDef oDef = null;

            // get weapon data from equipped loadout
            if (attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx > -1 && attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length)
                mDef = LootCatalog.category[0].loot[attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx];
            // The offhand slot counts only when its catalogIdx exceeds 128 and it has an inventory
            // index. The 128 offset is subtracted to index category 0, so catalogIdx 130 reads
            // loot entry 2.
            if (attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].catalogIdx > 128 && attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].invIdx > -1)
                oDef = LootCatalog.category[0].loot[attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].catalogIdx - 128];

            // Each type reads a specific hand and weapon type: type 5 accepts any mainhand, type
            // 11 a mainhand of type 8, and type 117 an offhand of type 9. Types not listed return
            // bladeFac untouched.
            switch (p.type)
            {
                case 5:
                    if (mDef != null)
                        bladeFac = GetBladeFactorValue(mDef, bladeFac);
                    break;
                case 11:
                    if(mDef != null && mDef.type == 8)
                        bladeFac = GetBladeFactorValue(mDef, bladeFac);
                    break;
                // Type 126 prefers an offhand of type 14 and falls back to a mainhand of type 18
                // only when that fails.
                case 126:
                    if (oDef != null && oDef.type == 14)
                        bladeFac = GetBladeFactorValue(oDef, bladeFac);
                    else if (mDef != null && mDef.type == 18)
                        bladeFac = GetBladeFactorValue(mDef, bladeFac);
                    break;
                case 117:
                    if(oDef != null && oDef.type == 9)
                        bladeFac = GetBladeFactorValue(oDef, bladeFac);
                    break;
            }
            return bladeFac;
        }

        /// <summary>
        /// Get the updated value for a blade factor
        /// </summary>
        /// <param name="lDef">The equipping weapon loot</param>
        /// <param name="bladeFac">The starting value of the blade factor</param>
        /// <returns>The updated blade factor</returns>
        static float GetBladeFactorValue(LootDef lDef, float bladeFac)
        {
            // A null lDef makes the switch value null, which matches no case, so bladeFac comes
            // back unchanged, as it does for any unlisted special.
            switch (lDef?.special) // enumerate weapon specials relevant to GetBladeFac
            {
                case 4:
                    // Moves the factor halfway toward 1: 0.5 becomes 0.75, 0.75 becomes 0.875, and
                    // 1.0 stays 1.0.
                    bladeFac += (1 - bladeFac) * 0.5f;
                    break;
                case 3:
                case 10:
                    // Halves the factor, so 0.75 becomes 0.375.
                    bladeFac *= 0.5f;
                    break;
                case 9:
                case 11:
                    // Specials 9 and 11 cancel blade damage outright, while 12 below forces the
                    // full 1.0 whatever the starting value.
                    bladeFac = 0.0f;
                    break;
                case 12:
                    bladeFac = 1.0f;
                    break;
            }
            return bladeFac;
        }

        /// <summary>
        /// Gets the box damage multiplier (for multiboxing maps) by particle
        /// </summary>
        /// <param name="p">The hit-causing particle</param>
        /// <returns>Returns a value 0-10</returns>
        public static int GetBigHit(Particle p)
        {
            // The owner-based checks run first and return 8 regardless of particle type or flags,
            // so they override the type table below.
            if (p.owner > -1)
            {
                // Needs the owner's traj.Y to be at least 2000 while it plays one of these
                // animations; no equipment test applies here.
                if (CharMgr.character[p.owner].traj.Y >= 2000)
                {
                    switch (CharMgr.character[p.owner].anim.animName)
                    {
                        case "fstrong":
                        case "dfstrong":
                        case "fastrong":
                        case "fmstrong":
                        case "fhstrong":
                        case "festrong":
                        case "fxstrong":
                        case "fpstrong":
                        case "dfastrong":
                        case "dfmstrong":
                        case "dhfstrong":
                        case "defstrong":
                        case "dxfstrong":
                        case "fdpstrong":
                            return 8;
                    }
                }
                // The landing variants count only while the owner's equipment is active, and they
                // don't need the trajectory test.
                if (CharMgr.character[p.owner].equipment.active)
                {
                    switch (CharMgr.character[p.owner].anim.animName)
                    {
                        case "fstrongland":
                        case "dfstrongland":
                        case "fastrongland":
                        case "fmstrongland":
                        case "fhstrongland":
                        case "festrongland":
                        case "fxstrongland":
                        case "fpstrongland":
                        case "dfastrongland":
                        case "dfmstrongland":
                        case "dhfstrongland":
                        case "defstrongland":
                        case "dxfstrongland":
                        case "fdpstrongland":
                            return 8;
                    }
                }
            }
            // Falls back to the particle itself, using flags for type 5. Any pair not listed
            // returns 0, including type 5 flags that break out of the inner switch.
            switch (p.type)
            {
                case 5: // sword hit
                    switch (p.flags)
                    {
                        case 15:
                        case 185:
                            return 2;
                        case 4:
                        case 18:
                        case 64:
                            return 3;
                        case 219:
                        case 220:
                        case 221:
                        case 222:
                        case 223:
                        case 224:
                        case 225:
                        case 226:
                        case 227:
                        case 228:
                            return 9;
                        case 27:
                        case 28:
                        case 29:
                        case 30:
                        case 31:
                        case 32:
                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 71:
                        case 72:
                        case 73:
                        case 91:
                        case 127:
                        case 128:
                        case 129:
                        case 164:
                        case 180:
                            return 4;
                        case 173:
                        case 184:
                            return 5;
                        case 237:
                            return 4;
                        case 133:
                        case 134:
                        case 135:
                        case 136:
                        case 140:
                        case 141:
                        case 190:
                        case 247:
                            return 6;
                        case 137:
                        case 138:
                        case 139:
                            return 7;
                        case 205:
                        case 206:
                        case 207:
                        case 208:
                        case 209:
                        case 210:
                        case 211:
                        case 212:
                            return 8;
                        case 213:
                            return 5;
                    }
                    break;
                case 42:
                case 44:
                case 76:
                case 83:
                case 173:
                    return 1;
                case 142:
                case 144:
                    return 5;
                case 176:
                    // 10 is the largest value any path returns, the top of the 0-10 range.
                    return 10;
                case 161:
                    return 7;
            }
            return 0;
        }

        /// <summary>
        /// Do effects on a hit from a player particle
        /// </summary>
        /// <param name="p">The hit particle</param>
        /// <param name="c">The character who was hit</param>
        /// <param name="bladeFac">The blade factor prior to damaging</param>
        public static void DoPlayerHitEffects(Particle p, Character c, float bladeFac)
        {
            // Indexes the character array by p.owner without a check, so callers must pass a
            // particle with a valid owner.
            Character attacker = CharMgr.character[p.owner];
            if (p.type == 5)
            {
                // Slow is skipped only when the attacker is in an execute grab (grabbingExe > -1)
                // and plays one of these execute animations.
                bool doSlow = true;
                if (attacker.grabbingExe > -1)
                {
                    switch (attacker.anim.animName)
                    {
                        case "iexecute":
                        case "rexecute":
                        case "bexecute":
                        case "bgexecute":
                            doSlow = false;
                            break;
                    }
                }
                if (doSlow)
                {
                    // Lower blade factors give longer slow: bladeFac 0.5 gives 0.05, 0.75 gives
                    // 0.025 and 1.0 gives 0. Attacker and victim get the same value.
                    float slowTime = ((1 - bladeFac) / 10);
                    attacker.update.slowTime = slowTime;
                    c.update.slowTime = slowTime;
                }
            }
            
            // Charm and ring effects apply to sword particles and to any particle that
            // CheckGunbladeFlintshot accepts.
            if(p.type == 5 || attacker.CheckGunbladeFlintshot(p))
            {
                if (attacker.stats.GetCharmFlag(11))
                {
                    if (GameModeMgr.IsGameEnhanced())
                    {
                        // Enhanced mode heals 2% of sanctuary max HP, scaled by the on-hit ratio
                        // for these flags. Classic mode heals a flat 0.5. In both cases HP is then
                        // capped at max HP.
                        float sancMaxHP = 0.02f * attacker.stats.GetSanctuaryMaxHP();
                        attacker.hp += sancMaxHP * CharTrigs.GetOnHitRatio(p.flags);
                    }
                    else
                        attacker.hp += 0.5f;
                    if (attacker.hp > attacker.stats.GetMaxHP()) attacker.hp = attacker.stats.GetMaxHP();
                }
                // Charm 12 lowers spCapDmg by 0.5, scaled by the on-hit ratio in enhanced mode,
                // and never lets it go below zero.
                if (attacker.stats.GetCharmFlag(12))
                {
                    if (GameModeMgr.IsGameEnhanced())
                        attacker.spCapDmg -= 0.5f * CharTrigs.GetOnHitRatio(p.flags);
                    else
                        attacker.spCapDmg -= 0.5f;
                    if (attacker.spCapDmg < 0) attacker.spCapDmg = 0;
                }
                if (attacker.stats.GetRingFlag(36))
                {
                    // Ring 36 heals 1% of sanctuary max HP; CharMgr.character[p.owner] here is the
                    // same character as attacker.
                    attacker.hp += 0.01f * CharMgr.character[p.owner].stats.GetSanctuaryMaxHP();
                    if (attacker.hp > attacker.stats.GetMaxHP()) attacker.hp = attacker.stats.GetMaxHP();
                }
            }
            
            // weapon leeches
            if (attacker.equipment.active)
            {
                // lootRef is filled through the out parameter, and DoWeaponLeech runs only when
                // the getter returns true.
                LootDef lootRef = null;
                // Sword, type 11 and flintshot hits draw on the mainhand weapon, while types 117
                // and 126 draw on the offhand.
                if(p.type == 5 || p.type == 11 || attacker.CheckGunbladeFlintshot(p))
                {
                    if(attacker.GetMainhandWeapon(out lootRef))
                        DoWeaponLeech(p, lootRef);
                }
                else if(p.type == 117 || p.type == 126)
                {
                    if(attacker.GetOffhandWeapon(out lootRef))
                        DoWeaponLeech(p, lootRef);
                }
            }

            // clarity buff effect
            if (attacker.buffs.GetClarityBuff())
            {
                // Clarity lowers spCapDmg by 5 in classic mode. Enhanced mode uses 8 for other
                // particles and 5 for types 5, 11, 117 and 126. Flags 28 to 30 give 2.5; that
                // check comes last, so it wins over both.
                float mp = 5.0f;
                if (GameModeMgr.IsGameEnhanced())
                {
                    mp = 8.0f;
                    if (p.type == 5 ||
                        p.type == 11 ||
                        p.type == 117 || p.type == 126)
                        mp = 5.0f;
                    if (p.flags == 28 || p.flags == 29 || p.flags == 30)
                        mp = 2.5f;
                }
                attacker.spCapDmg -= mp;
                if (attacker.spCapDmg < 0) attacker.spCapDmg = 0;
            }

            // don't let these abilities run next computation
            if (p.type == 5 || p.type == 11 ||
                p.type == 117 || p.type == 126)
                return;

            // cover all other hits through the equipped weapon
            LootDef lootD = null;
            // Particles of other types leech through the loadout directly. Slot 0 is used when it
            // is in range; otherwise slot 1 is used with the same minus-128 offset as
            // CheckBladeFac. This path does not test equipment.active.
            if (attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx > -1 && attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length)
            {
                lootD = LootCatalog.category[0].loot[attacker.equipment.loadout[attacker.equipment.loadoutIdx, 0].catalogIdx];
            }
            else if (attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].catalogIdx > 128 && attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].invIdx > -1)
            {
                lootD = LootCatalog.category[0].loot[attacker.equipment.loadout[attacker.equipment.loadoutIdx, 1].catalogIdx - 128];
            }
            if (lootD != null)
            {
                DoWeaponLeech(p, lootD);
            }
        }

        /// <summary>
        /// Applies one weapon's leech, chosen by lDef.flags, to the particle's owner. It then
        /// clamps spCapDmg at zero and HP at max HP whether or not a case matched. Unmatched flags
        /// change nothing.
        /// </summary>
        private static void DoWeaponLeech(Particle p, LootDef lDef)
        {
            switch (lDef.flags)
            {
                case 7: // hp leech
                if (GameModeMgr.IsGameEnhanced())
                {
                    // Flag 7 in enhanced mode heals 2% of sanctuary max HP times the on-hit ratio
                    // for the particle's flags; classic mode heals 0.5.
                    float sancMaxHP = 0.02f * CharMgr.character[p.owner].stats.GetSanctuaryMaxHP();
                    CharMgr.character[p.owner].hp += sancMaxHP * CharTrigs.GetOnHitRatio(p.flags);
                }
                else
                    CharMgr.character[p.owner].hp += 0.5f;
                break;
                case 17: // hp leech
                    // Flag 17 uses 2% of sanctuary max HP in both modes, cut to a fifth for
                    // particle flags 28 to 30. A sanctuary max of 500 gives 10, or 2 for those
                    // flags.
                    float dmg = 0.02f * CharMgr.character[p.owner].stats.GetSanctuaryMaxHP();
                    if (p.flags == 28 || p.flags == 29 || p.flags == 30)
                        dmg /= 5.0f;
                    CharMgr.character[p.owner].hp += dmg;
                    break;
                case 8: // leech mp
                    // Flag 8 works like flag 7 but lowers spCapDmg and scales by GetOnHitRatioMP.
                    if (GameModeMgr.IsGameEnhanced())
                        CharMgr.character[p.owner].spCapDmg -= 0.5f * CharTrigs.GetOnHitRatioMP(p.flags);
                    else
                        CharMgr.character[p.owner].spCapDmg -= 0.5f;
                    break;
                case 18: // leech mp
                    // Flag 18 lowers spCapDmg by 0.5, or by 0.1 for particle flags 28 to 30.
                    float mpdmg = 0.5f;
                    if (p.flags == 28 || p.flags == 29 || p.flags == 30)
                        mpdmg /= 5.0f;
                    CharMgr.character[p.owner].spCapDmg -= mpdmg;
                    break;
            }
            if (CharMgr.character[p.owner].spCapDmg < 0) CharMgr.character[p.owner].spCapDmg = 0;
            if (CharMgr.character[p.owner].hp > CharMgr.character[p.owner].stats.GetMaxHP()) CharMgr.character[p.owner].hp = CharMgr.character[p.owner].stats.GetMaxHP();
        }

        /// <summary>
        /// Check if a character is down to 75% health or less to activate special effects
        /// </summary>
        /// <param name="c">The character to check for</param>
        /// <param name="pHP">The previous HP</param>
        public static void CheckSalt75(Character c, float pHP)
        {
            // Fires only on the hit that crosses the line: previous HP above 75% of max and
            // current HP at or below it. With max 400 the line is 300; going from pHP 320 to hp
            // 290 triggers it, and a later hit from 290 does not.
            if (c.boss && pHP > c.stats.GetMaxHP() * (3.0f / 4.0f) && c.hp <= c.stats.GetMaxHP() * (3.0f / 4.0f) && PlayerMgr.IsSaltCharacter(c))
            {
                c.rects.MakeRealSaltBomb();
                PlayerMgr.RecoverSalt(c);
            }
            // Characters whose boss parent uses the torturetree texture check the parent's gHP
            // instead. There is no crossing test here, so whether it repeats depends on
            // IsSaltCharacter(parent).
            if (c.bossParentIdx > -1 && CharMgr.character[c.bossParentIdx].monsterIdx > -1 && MonsterCatalog.catalog[CharMgr.character[c.bossParentIdx].monsterIdx].texture == "torturetree")
            {
                Character parent = CharMgr.character[c.bossParentIdx];
                if (parent.update.gHP <= parent.stats.GetMaxHP() * (3.0f / 4.0f) && PlayerMgr.IsSaltCharacter(parent))
                {
                    parent.rects.MakeRealSaltBomb();
                    PlayerMgr.RecoverSalt(parent);
                }
            }
            // A character with attackType 39 plays "die" once it is strictly below 75% of max HP,
            // for example below 300 of 400.
            if (c.charAI.attackType == 39 && c.hp < c.stats.GetMaxHP() * (3.0f / 4.0f))
            {
                c.anim.SetAnimation("die");
            }
        }
    }
}
