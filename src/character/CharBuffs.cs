/*
 * Tracks timed buffs and debuffs for one Character in a fixed array of CharBuff slots, indexed by
 * the public constants, and applies their effects. SetBuff starts or stacks a slot. Update runs
 * every frame: it fades visual values and, every 0.125 seconds, drains each active slot and
 * applies its damage, healing, particles or mana recovery. The getters expose this state to other
 * systems. A separate magBalance value drifts back to zero and, when AddMagBalance pushes it past
 * plus or minus 10, sets a fire or lightning debuff; DrawPlayer renders the poison, drunk and
 * balance rows on the HUD from the same state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;

#region CHARBUFFS
namespace ProjectTower.character
{
    #region BUFF CHAR
    /// <summary>
    /// Owns the private slot array, so other code changes it only through these methods. A new slot
    /// needs a constant, a period in the constructor if it stacks, a case in SetBuff and, if it
    /// acts per tick, a case in Update.
    /// </summary>
    public class CharBuffs
    {
        // CHAR BUFFS

        private CharBuff[] charbuffs;

        /// <summary>
        /// Slot indices into charbuffs; each must stay below TOTAL_BUFFS. The first five deal
        /// damage or build up, while most later ones are timed buffs whose total counts down in
        /// seconds.
        /// </summary>
        public const int CHAR_DEBUFF_SPARK = 0;
        public const int CHAR_DEBUFF_FIRE = 1;
        public const int CHAR_DEBUFF_LIGHTNING = 2;
        public const int CHAR_DEBUFF_NATURAL = 3;
        public const int CHAR_DEBUFF_POISON = 4;
        public const int CHAR_BUFF_FASTER_HEAL = 5;
        public const int CHAR_BUFF_HEAL = 6;
        public const int CHAR_BUFF_PROTECT = 7;
        public const int CHAR_BUFF_FLAME = 8;
        public const int CHAR_BUFF_LIT = 9;
        public const int CHAR_BUFF_FROST = 10;
        public const int CHAR_BUFF_POISON = 11;
        public const int CHAR_BUFF_HOLY = 12;
        public const int CHAR_BUFF_DARK = 13;
        /// <summary>
        /// Inclusive bounds of the six elemental weapon buffs (FLAME to DARK) scanned by
        /// GetMagicBuff; a constant placed inside 8 to 13 would join that scan.
        /// </summary>
        public const int BUFF_MIN = 8;
        public const int BUFF_MAX = 13;
        public const int CHAR_BUFF_LIGHT = 14;
        public const int CHAR_BUFF_FAST_HEAL = 15;
        public const int CHAR_BUFF_UPSIDE_DOWN = 16;
        public const int CHAR_BUFF_ALL = 17;
        public const int CHAR_BUFF_VISION = 18;
        public const int CHAR_BUFF_TORCH = 19;
        public const int CHAR_BUFF_INVINCIBLE = 20;
        public const int CHAR_BUFF_WILL = 21;
        public const int CHAR_DEBUFF_DRUNK = 22;
        public const int CHAR_BUFF_PHYS_DEF = 23;
        public const int CHAR_BUFF_MAG_DEF = 24;
        public const int CHAR_BUFF_MAG_ATK = 25;
        public const int CHAR_DEBUFF_BLOODIED = 26;
        public const int CHAR_BUFF_FOCUS = 27;
        public const int CHAR_BUFF_HEAL_MANA = 28;
        public const int CHAR_BUFF_SLOW_MANA = 29;
        /// <summary>
        /// Length of the array; every loop here runs to charbuffs.Length, so a slot past 29 needs
        /// this raised.
        /// </summary>
        public const int TOTAL_BUFFS = 30;

        /// <summary>
        /// Buildup at which drunk counts as active and starts feeding poison each tick; also the
        /// scale of the drunk HUD bar.
        /// </summary>
        private const float DRUNK_MAX = 3f;
        /// <summary>
        /// Upper clamp for magBalance; the lower clamp in AddMagBalance is the literal -10, so the
        /// two must be changed together.
        /// </summary>
        private const float MAG_BALANCE_MAX = 10f;

        /// <summary>
        /// Scale factor for item-granted buffs: 1.0 normally, 0.35 in enhanced game mode. With no
        /// main player (index -1 or lower) the game mode is not consulted and the standard value is
        /// returned.
        /// </summary>
        public static float ITEM_BUFF_AMT
        {
            get
            {
                if (GameStateManager.mainPlayerIdx <= -1)
                    return 1.0f;

                if (GameModeMgr.IsGameEnhanced())
                    return 0.35f;
                return 1.0f;
            }
        }

        /// <summary>
        /// Same pattern for ordinary magic buffs: 0.6 standard, 0.225 enhanced.
        /// </summary>
        public static float MAGIC_BUFF_AMT
        {
            get
            {
                if (GameStateManager.mainPlayerIdx <= -1)
                    return 0.6f;

                if (GameModeMgr.IsGameEnhanced())
                    return 0.225f;
                return 0.6f;
            }
        }

        /// <summary>
        /// Same pattern for stronger magic buffs: 1.0 standard, 0.3 enhanced.
        /// </summary>
        public static float GREAT_MAGIC_BUFF_AMT
        {
            get
            {
                if (GameStateManager.mainPlayerIdx <= -1)
                    return 1.0f;

                if (GameModeMgr.IsGameEnhanced())
                    return 0.3f;
                return 1.0f;
            }
        }

        /// <summary>
        /// Owning character; buff effects write straight into its hp, stamina, cap damage and draw
        /// state.
        /// </summary>
        private Character c;
        /// <summary>
        /// Seconds accumulated toward the next 0.125-second tick in Update.
        /// </summary>
        private float frame = 0;

        /// <summary>
        /// Smoothed 0 to 1 intensities following the LIGHT, TORCH and VISION slots, moving one unit
        /// per second so effects fade rather than snap.
        /// </summary>
        private float light = 0;
        private float torch = 0;
        private float vision = 0;

        /// <summary>
        /// Set when a fire debuff starts on a character that was not already burning; nothing in
        /// this class clears it.
        /// </summary>
        public bool needsFlare = false;
        /// <summary>
        /// Signed balance between -10 and 10 built by AddMagBalance; positive values lead toward a
        /// fire debuff, negative toward lightning, and Update pulls it back to zero at 0.5 per
        /// second.
        /// </summary>
        public float magBalance = 0;

        /// <summary>
        /// Creates all 30 slots and sets each listed slot's buffPeriod, the divisor AddVal uses to
        /// turn a stacked total into a rate. Unlisted slots (LIGHT, VISION, TORCH, PHYS_DEF,
        /// MAG_DEF, MAG_ATK) keep a default struct with period 0; SetBuff assigns their totals
        /// directly, so they never reach AddVal.
        /// </summary>
        public CharBuffs(Character c)
        {
            this.c = c;
            this.charbuffs = new CharBuff[TOTAL_BUFFS];
            this.charbuffs[CHAR_DEBUFF_SPARK] = new CharBuff(1f);
            this.charbuffs[CHAR_DEBUFF_FIRE] = new CharBuff(1f);
            // A short period spends a lightning total fast: 10 added from zero gives dps 40, 5 per
            // tick, gone in 0.25 seconds.
            this.charbuffs[CHAR_DEBUFF_LIGHTNING] = new CharBuff(0.25f);
            this.charbuffs[CHAR_DEBUFF_NATURAL] = new CharBuff(3f);
            // Poison spreads over 20 seconds: 20 added from zero gives dps 1, so 0.125 per tick.
            this.charbuffs[CHAR_DEBUFF_POISON] = new CharBuff(20f);
            this.charbuffs[CHAR_BUFF_FASTER_HEAL] = new CharBuff(1f);
            this.charbuffs[CHAR_BUFF_HEAL] = new CharBuff(10f);
            this.charbuffs[CHAR_BUFF_PROTECT] = new CharBuff(10f);
            this.charbuffs[CHAR_BUFF_FLAME] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_LIT] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_FROST] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_POISON] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_HOLY] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_DARK] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_FAST_HEAL] = new CharBuff(5f);
            this.charbuffs[CHAR_BUFF_UPSIDE_DOWN] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_ALL] = new CharBuff(10f);
            this.charbuffs[CHAR_BUFF_INVINCIBLE] = new CharBuff(1f);
            this.charbuffs[CHAR_BUFF_WILL] = new CharBuff(1f);
            this.charbuffs[CHAR_DEBUFF_DRUNK] = new CharBuff(20f);
            this.charbuffs[CHAR_DEBUFF_BLOODIED] = new CharBuff(20f);
            this.charbuffs[CHAR_BUFF_FOCUS] = new CharBuff(30f);
            this.charbuffs[CHAR_BUFF_HEAL_MANA] = new CharBuff(5f);
            this.charbuffs[CHAR_BUFF_SLOW_MANA] = new CharBuff(30f);
        }

        /// <summary>
        /// Call once per frame after Game1.frameTime is set. Order: balance decay, weapon glow,
        /// light fades, the fixed-rate tick, then the boss threshold check against hp captured
        /// before the tick.
        /// </summary>
        public void Update()
        {
            // Moves toward zero from either side without overshooting; from 10 it takes 20 seconds
            // to reach 0.
            if (this.magBalance < 0)
            {
                this.magBalance += Game1.frameTime * 0.5f;
                if (this.magBalance > 0)
                    this.magBalance = 0;
            }
            if (this.magBalance > 0)
            {
                this.magBalance -= Game1.frameTime * 0.5f;
                if (this.magBalance < 0)
                    this.magBalance = 0;
            }

            // weaponElemType is the lowest active index from 8 to 13, or 0 when none is active.
            this.c.draw.weaponElemType = this.GetMagicBuff();
            if (this.c.draw.weaponElemType > 0)
            {
                float val = this.GetMagicBuffFrame(this.c.draw.weaponElemType);
                // In a magic buff's last second the glow equals the seconds left, so it fades out
                // with the buff; otherwise it ramps up at 4 per second to 1.
                if (val < 1)
                {
                    this.c.draw.weaponElem = val;
                }
                else if (this.c.draw.weaponElem < 1)
                {
                    this.c.draw.weaponElem += Game1.frameTime * 4;
                    if (this.c.draw.weaponElem > 1)
                        this.c.draw.weaponElem = 1;
                }
            }
            else if (this.c.draw.weaponElem > 0)
            {
                // No magic buff: the glow fades out at 1 per second.
                this.c.draw.weaponElem -= Game1.frameTime;
                if (this.c.draw.weaponElem < 0)
                    this.c.draw.weaponElem = 0;
            }
            // Read once so every particle burst below flips its vertical spawn offset for
            // upside-down characters.
            bool upsideDown = this.charbuffs[CHAR_BUFF_UPSIDE_DOWN].totalVal > 0;
            // Captured before tick damage so the boss check at the end sees a crossing caused in
            // this frame.
            float prevhp = this.c.hp;
            if (this.charbuffs[CHAR_BUFF_LIGHT].totalVal > 0)
            {
                if (this.light < 1)
                {
                    this.light += Game1.frameTime;
                    if (this.light > 1)
                        this.light = 1;
                }
            }
            else
            if (this.light > 0)
            {
                this.light -= Game1.frameTime;
                if (this.light < 0)
                    this.light = 0;
            }
            if (this.charbuffs[CHAR_BUFF_TORCH].totalVal > 0)
            {
                if (this.torch < 1)
                {
                    this.torch += Game1.frameTime;
                    if (this.torch > 1)
                        this.torch = 1;
                }
            }
            else
            if (this.torch > 0)
            {
                this.torch -= Game1.frameTime;
                if (this.torch < 0)
                    this.torch = 0;
            }
            if (this.charbuffs[CHAR_BUFF_VISION].totalVal > 0)
            {
                if (this.vision < 1)
                {
                    this.vision += Game1.frameTime;
                    if (this.vision > 1)
                        this.vision = 1;
                }
            }
            else
            if (this.vision > 0)
            {
                this.vision -= Game1.frameTime;
                if (this.vision < 0)
                    this.vision = 0;
            }
            // Effects run at a fixed 8 ticks per second. The remainder carries over, but at most
            // one tick runs per call, so any backlog in frame is worked off one tick per later
            // call.
            float frameLimit = 0.125f;
            this.frame += Game1.frameTime;
            if (this.frame > frameLimit)
            {
                this.frame -= frameLimit;
                for (int i = 0; i < this.charbuffs.Length; i++)
                {
                    // Inactive slots are skipped, so their effect cases never run.
                    if (this.charbuffs[i].totalVal > 0)
                    {
                        // Per-tick amount from the slot's rate, never more than is left: fire at
                        // dps 20 drains 2.5 per tick, and with only 1 remaining it drains 1.
                        float charVal = this.charbuffs[i].dps * frameLimit;
                        if (charVal > this.charbuffs[i].totalVal)
                            charVal = this.charbuffs[i].totalVal;
                        // Timed buffs drain exactly one tick length, so their totalVal is the
                        // remaining duration in seconds; damage, heal, drunk and mana slots drain
                        // at their rate instead.
                        switch (i)
                        {
                            case (CHAR_BUFF_PROTECT):
                            case (CHAR_BUFF_FLAME):
                            case (CHAR_BUFF_LIT):
                            case (CHAR_BUFF_FROST):
                            case (CHAR_BUFF_POISON):
                            case (CHAR_BUFF_HOLY):
                            case (CHAR_BUFF_DARK):
                            case (CHAR_BUFF_LIGHT):
                            case (CHAR_BUFF_ALL):
                            case (CHAR_BUFF_VISION):
                            case (CHAR_BUFF_TORCH):
                            case (CHAR_BUFF_INVINCIBLE):
                            case (CHAR_BUFF_WILL):
                            case (CHAR_BUFF_PHYS_DEF):
                            case (CHAR_BUFF_MAG_DEF):
                            case (CHAR_BUFF_MAG_ATK):
                            case (CHAR_DEBUFF_BLOODIED):
                            case (CHAR_BUFF_FOCUS):
                                charVal = frameLimit;
                                break;
                        }
                        this.charbuffs[i].totalVal -= charVal;
                        // Clearing dps and buildup at expiry lets the next application start
                        // fresh. This runs before the effect switch, so on a slot's final tick its
                        // buildup already reads 0 there.
                        if (this.charbuffs[i].totalVal <= 0)
                        {
                            this.charbuffs[i].dps = 0;
                            this.charbuffs[i].buildup = 0;
                        }
                        // Effects still apply this tick's charVal even when the slot has just
                        // expired.
                        switch (i)
                        {
                            case (CHAR_DEBUFF_SPARK):
                            case (CHAR_DEBUFF_FIRE):
                            case (CHAR_DEBUFF_LIGHTNING):
                            case (CHAR_DEBUFF_NATURAL):
                                // The number is shown only while hp is above zero, but the damage
                                // is applied either way.
                                if (this.c.hp > 0)
                                    MakeHitNumber(i, charVal);
                                this.c.update.ReduceHealth(charVal); ;
                                if (i == CHAR_DEBUFF_FIRE)
                                {
                                    // Fire also adds 10 percent of its damage to hpCapDmg.
                                    this.c.hpCapDmg += charVal * 0.1f;
                                }
                                if (i == CHAR_DEBUFF_LIGHTNING)
                                {
                                    // Lightning adds 5 percent to spCapDmg and drains stamina by
                                    // 20 percent of the damage.
                                    this.c.spCapDmg += charVal * 0.05f;
                                    this.c.stamina -= charVal * 0.2f;
                                    // For players spCapDmg is capped so remaining SP stays at
                                    // least the cast minimum: max SP 100 and cast minimum 20 cap
                                    // it at 80.
                                    if (this.c.playerIdx > -1)
                                    {
                                        float maxSP = this.c.GetPlayer().stats.GetSP();
                                        if (maxSP - this.c.spCapDmg < this.c.stats.GetCastMin())
                                            this.c.spCapDmg = maxSP - this.c.stats.GetCastMin();
                                    }
                                }
                                // dmgVal restarts once the previous health display has run out,
                                // otherwise it adds up into one running total; showHP is then
                                // reset to 1.
                                if (this.c.update.showHP <= 0)
                                    this.c.update.dmgVal = 0;
                                this.c.update.dmgVal += charVal;
                                this.c.update.showHP = 1f;
                                this.c.rects.MakeElemental(i);
                                break;
                            case (CHAR_DEBUFF_BLOODIED):
                                this.c.rects.MakeElemental(i);
                                break;
                            case (CHAR_DEBUFF_DRUNK):
                                // Once buildup reaches DRUNK_MAX, each tick stacks this tick's
                                // drunk drain onto poison with buildup 0.1, so sustained drinking
                                // can push poison past its defense.
                                if (this.charbuffs[i].buildup >= DRUNK_MAX)
                                {
                                    this.SetBuff(CharBuffs.CHAR_DEBUFF_POISON, charVal, 0.1f);
                                }
                                break;
                            case (CHAR_DEBUFF_POISON):
                                // Poison hurts only after its buildup exceeds the character's
                                // poison buildup defense; below that its total still drains
                                // without damage.
                                if (this.charbuffs[i].buildup > this.c.stats.GetPoisonBuildupDefense())
                                {
                                    if (this.c.hp > 0)
                                        MakeHitNumber(i, charVal);
                                    this.c.update.ReduceHealth(charVal);
                                    if (this.c.update.showHP <= 0)
                                        this.c.update.dmgVal = 0;
                                    this.c.update.dmgVal += charVal;
                                    this.c.update.showHP = 1f;
                                    this.c.rects.MakeElemental(i);
                                }
                                break;
                            case (CHAR_BUFF_ALL):
                            case (CHAR_BUFF_MAG_ATK):
                            case (CHAR_BUFF_FOCUS):
                                this.c.rects.MakeElemental(i);
                                break;
                            case (CHAR_BUFF_FASTER_HEAL):
                            case (CHAR_BUFF_HEAL):
                            case (CHAR_BUFF_FAST_HEAL):
                                for (int s = 0; s < 3; s++)
                                {
                                    ProjectTower.particles.ParticleManager.AddAdditiveParticle(37, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 0, this.c.ID);
                                }
                                // With equipment active and ring flag 23 (the CHAR_BUFF_PHYS_DEF
                                // value) set, healing is 25 percent stronger; the result is capped
                                // at max HP.
                                if (this.c.equipment.active && this.c.stats.GetRingFlag(CharBuffs.CHAR_BUFF_PHYS_DEF))
                                    charVal *= 1.25f;
                                this.c.hp += charVal;
                                if (this.c.hp > this.c.stats.GetMaxHP())
                                    this.c.hp = this.c.stats.GetMaxHP();
                                break;
                            case (CHAR_BUFF_WILL):
                                for (int s = 0; s < 3; s++)
                                {
                                    // A return of -1 means no particle, so aux is only set on a
                                    // valid index.
                                    int dmg = ProjectTower.particles.ParticleManager.AddAdditiveParticle(31, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 0, this.c.ID);
                                    if (dmg > -1)
                                    {
                                        ProjectTower.particles.ParticleManager.particleList[5].particle[dmg].aux = 4;
                                    }
                                }
                                break;
                            case (CHAR_BUFF_LIGHT):
                                for (int s = 0; s < 3; s++)
                                {
                                    ProjectTower.particles.ParticleManager.AddAdditiveParticle(31, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 0, this.c.ID);
                                }
                                break;
                            case (CHAR_BUFF_VISION):
                                for (int s = 0; s < 3; s++)
                                {
                                    int dmg = ProjectTower.particles.ParticleManager.AddAdditiveParticle(31, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 0, this.c.ID);
                                    if (dmg > -1)
                                    {
                                        ProjectTower.particles.ParticleManager.particleList[5].particle[dmg].aux = 4;
                                    }
                                }
                                break;
                            // Protect emits half-size particles in both the front and back lists,
                            // rising up to 100 and drifting with a quarter of the character's
                            // horizontal speed.
                            case (CHAR_BUFF_PROTECT):
                                for (int s = 0; s < 3; s++)
                                {
                                    int part = ProjectTower.particles.ParticleManager.AddAdditiveParticle(41, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 5, this.c.ID);
                                    if (part > -1)
                                    {
                                        ProjectTower.particles.ParticleManager.particleList[5].particle[part].size *= 0.5f;
                                        ProjectTower.particles.ParticleManager.particleList[5].particle[part].traj = Rand.GetRandomVec2(0, 0, 0, -100);
                                        ProjectTower.particles.ParticleManager.particleList[5].particle[part].traj.X += this.c.traj.X * 0.25f;
                                    }
                                    part = ProjectTower.particles.ParticleManager.AddBackAdditiveParticle(41, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 5, this.c.ID);
                                    if (part > -1)
                                    {
                                        ProjectTower.particles.ParticleManager.particleList[2].particle[part].size *= 0.5f;
                                        ProjectTower.particles.ParticleManager.particleList[2].particle[part].traj = Rand.GetRandomVec2(0, 0, 0, -100);
                                        ProjectTower.particles.ParticleManager.particleList[2].particle[part].traj.X += this.c.traj.X * 0.25f;
                                    }
                                }
                                break;
                            case (CHAR_BUFF_HEAL_MANA):
                            case (CHAR_BUFF_SLOW_MANA):
                                for (int s = 0; s < 3; s++)
                                {
                                    ProjectTower.particles.ParticleManager.AddAdditiveParticle(182, this.c.loc + Rand.GetRandomVec2(-40, 40, -100 * (upsideDown ? -1 : 1), 0), this.c.traj, Rand.GetRandomFloat(0.5f, 1f),
                                        Rand.GetRandomFloat(-30, 30), 0, this.c.ID);
                                }
                                // Mana buffs recover capped SP by lowering spCapDmg, never below
                                // zero.
                                this.c.spCapDmg -= charVal;
                                if (this.c.spCapDmg < 0)
                                    this.c.spCapDmg = 0;
                                break;
                        }
                    }
                }
            }
            // Fires when a boss's hp goes from above to at or below 75 percent of max HP within
            // this frame and PlayerMgr.IsSaltCharacter accepts it; since prevhp is from this
            // frame, it triggers once per downward crossing.
            if (this.c.hp < prevhp && this.c.boss && prevhp > this.c.stats.GetMaxHP() * 0.75f && this.c.hp <= this.c.stats.GetMaxHP() * 0.75f
                && ProjectTower.player.PlayerMgr.IsSaltCharacter(this.c))
            {
                this.c.rects.MakeRealSaltBomb();
                ProjectTower.player.PlayerMgr.RecoverSalt(this.c);
            }
        }

        /// <summary>
        /// Spawns particle 127 carrying dmg at the character's top. type stays 0 for spark and
        /// natural, and is 2, 3 or 5 for fire, lightning and poison.
        /// </summary>
        private void MakeHitNumber(int i, float dmg)
        {
            int type = 0;
            switch (i)
            {
                case (CharBuffs.CHAR_DEBUFF_FIRE):
                    type = 2;
                    break;
                case (CharBuffs.CHAR_DEBUFF_LIGHTNING):
                    type = 3;
                    break;
                case (CharBuffs.CHAR_DEBUFF_POISON):
                    type = 5;
                    break;
            }
            // Uses the character's catalog entry by monsterIdx: giants take the live rect height,
            // others the catalog box height, as the particle's offset.
            MonsterEdit.monsters.MonsterDef m = MonsterEdit.monsters.MonsterCatalog.catalog[this.c.monsterIdx];
            float hgt = 0;
            if (m.giant)
            {
                hgt = this.c.rects.height;
            }
            else
            {
                hgt = m.boxHeight;
            }
            ProjectTower.particles.ParticleManager.AddNormalParticle(127, this.c.loc + new Vector2(0, -hgt), new Vector2(), dmg, 0,
                type, this.c.ID);
        }

        /// <summary>
        /// CHAR_BUFF_ALL is split by equipment.active: this reports it only when equipment is
        /// inactive, GetGoldenBuff only when it is active.
        /// </summary>
        public bool GetAllBuff()
        {
            if (this.c.equipment.active)
                return false;
            return this.charbuffs[CharBuffs.CHAR_BUFF_ALL].totalVal > 0;
        }

        public bool GetGoldenBuff()
        {
            if (!this.c.equipment.active)
                return false;
            return this.charbuffs[CharBuffs.CHAR_BUFF_ALL].totalVal > 0;
        }

        public bool GetProtect()
        {
            return this.charbuffs[CharBuffs.CHAR_BUFF_PROTECT].totalVal > 0;
        }

        /// <summary>
        /// Returns seconds left, not a flag; SetBuff always sets it to 1, so it counts down from 1.
        /// </summary>
        public float GetInvincible()
        {
            return this.charbuffs[CharBuffs.CHAR_BUFF_INVINCIBLE].totalVal;
        }

        public float GetWillBuff()
        {
            return this.charbuffs[CharBuffs.CHAR_BUFF_WILL].totalVal;
        }

        /// <summary>
        /// Smoothed 0 to 1 value from Update, not the slot total.
        /// </summary>
        public float GetLight()
        {
            return this.light;
        }

        public float GetTorch()
        {
            return this.torch;
        }

        public float GetVision()
        {
            return this.vision;
        }

        /// <summary>
        /// True once buildup reaches 3, even while the drunk total is still draining; false again
        /// when the slot expires or is cleared.
        /// </summary>
        public bool GetDrunk()
        {
            return this.charbuffs[CHAR_DEBUFF_DRUNK].buildup >= DRUNK_MAX;
        }

        public bool GetUpsideDown()
        {
            return this.charbuffs[CHAR_BUFF_UPSIDE_DOWN].totalVal > 0;
        }

        public bool GetMagicBoost()
        {
            return this.charbuffs[CHAR_BUFF_MAG_ATK].totalVal > 0;
        }

        public bool GetBloodied()
        {
            return this.charbuffs[CHAR_DEBUFF_BLOODIED].totalVal > 0;
        }

        /// <summary>
        /// Returns the lowest active slot in 8..13, or 0. Several elemental buffs can be active
        /// together; the lower index wins, so FLAME masks DARK.
        /// </summary>
        public int GetMagicBuff()
        {
            for (int i = BUFF_MIN; i <= BUFF_MAX; i++)
            {
                if (this.charbuffs[i].totalVal > 0)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Ticks of fire left, times 0.1, capped at 0.5: total 10 at dps 20 drains 2.5 per tick, 4
        /// ticks, 0.4; total 30 gives 12 ticks and is capped to 0.5. Uses the same tick length as
        /// Update.
        /// </summary>
        public float GetBurnt()
        {
            if (this.charbuffs[CHAR_DEBUFF_FIRE].totalVal > 0)
            {
                float frameLimit = 0.125f;
                float charVal = this.charbuffs[CHAR_DEBUFF_FIRE].dps * frameLimit;
                float burn = this.charbuffs[CHAR_DEBUFF_FIRE].totalVal / charVal * 0.1f;
                if (burn > 0.5f)
                    burn = 0.5f;
                return burn;
            }
            return 0;
        }

        /// <summary>
        /// Raw totalVal of any slot; for elemental buffs that is seconds left, used for the glow
        /// fade.
        /// </summary>
        public float GetMagicBuffFrame(int i)
        {
            return this.charbuffs[i].totalVal;
        }

        #region SetBuff
        /// <summary>
        /// Uses a buildup of 1 per application.
        /// </summary>
        internal void SetBuff(int stat, float val)
        {
            this.SetBuff(stat, val, 1);
        }

        /// <summary>
        /// Scales only the remaining total; dps and buildup stay, so a rate-drained slot lasts
        /// longer at the same rate and a timed buff gets more seconds. The default doubles it.
        /// </summary>
        internal void EnhanceBuff(int stat, float val = 2)
        {
            this.charbuffs[stat].totalVal *= val;
        }

        /// <summary>
        /// Timed buffs overwrite their duration, while damage, heal, drunk and mana slots stack
        /// through AddVal; buildAdd is used only on the stacking path.
        /// </summary>
        internal void SetBuff(int stat, float val, float buildAdd)
        {
            ProjectTower.player.Player p;
            // For player characters heal buffs are dropped entirely when
            // p.challenge.category[4].activeChallenge is 0; non-players always receive them.
            if (stat == CHAR_BUFF_FASTER_HEAL || stat == CHAR_BUFF_HEAL
                || stat == CHAR_BUFF_FAST_HEAL)
            {
                if (this.c.playerIdx > -1)
                {
                    p = this.c.GetPlayer();
                    if (p.challenge.category[4].activeChallenge == 0)
                        return;
                }
            }
            switch (stat)
            {
                case (CHAR_BUFF_FLAME):
                case (CHAR_BUFF_LIT):
                case (CHAR_BUFF_FROST):
                case (CHAR_BUFF_POISON):
                case (CHAR_BUFF_HOLY):
                case (CHAR_BUFF_DARK):
                    // Elemental weapon buffs always last 30 seconds; val is their strength, kept
                    // as the highest seen, so a weaker reapplication refreshes time without
                    // lowering dps (read back by GetMagicBuffVal).
                    this.charbuffs[stat].totalVal = 30;
                    if (val > this.charbuffs[stat].dps)
                        this.charbuffs[stat].dps = val;
                    break;
                // These take val as the new duration, replacing any time left rather than adding
                // to it.
                case (CharBuffs.CHAR_BUFF_ALL):
                    this.charbuffs[stat].totalVal = val;
                    break;
                case (CHAR_BUFF_WILL):
                case (CHAR_BUFF_FOCUS):
                    this.charbuffs[stat].totalVal = val;
                    break;
                case (CharBuffs.CHAR_BUFF_PROTECT):
                    // Protect ignores val and always lasts 10 seconds.
                    this.charbuffs[stat].totalVal = 10;
                    break;
                case (CharBuffs.CHAR_BUFF_PHYS_DEF):
                    this.charbuffs[stat].totalVal = val;
                    break;
                case (CharBuffs.CHAR_BUFF_MAG_DEF):
                case (CharBuffs.CHAR_BUFF_MAG_ATK):
                    this.charbuffs[stat].totalVal = val;
                    break;
                case (CHAR_BUFF_LIGHT):
                case (CHAR_BUFF_UPSIDE_DOWN):
                case (CHAR_BUFF_VISION):
                case (CHAR_BUFF_TORCH):
                case (CHAR_DEBUFF_BLOODIED):
                    this.charbuffs[stat].totalVal = val;
                    break;
                case (CharBuffs.CHAR_BUFF_INVINCIBLE):
                    // Invincibility ignores val and always lasts one second.
                    this.charbuffs[stat].totalVal = 1f;
                    break;
                default:
                    // Stacking path. Fire plays its sound, sets needsFlare and shows the elemental
                    // effect only when starting from zero; lightning plays its sound on every
                    // application.
                    if (stat == CHAR_DEBUFF_FIRE)
                    {
                        if (this.charbuffs[stat].totalVal <= 0)
                        {
                            ProjectTower.audio.Sound.Play3DSound("flametrap", this.c.loc, 0);
                            this.needsFlare = true;
                            this.c.rects.MakeElemental(CHAR_DEBUFF_FIRE);
                        }
                    }
                    else
                    if (stat == CHAR_DEBUFF_LIGHTNING)
                        ProjectTower.audio.Sound.Play3DSound("zelem", this.c.loc, 0);
                    this.charbuffs[stat].AddVal(val, buildAdd);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Clears every slot and the balance; needsFlare and the smoothed light values are left to
        /// Update.
        /// </summary>
        internal void Reset()
        {
            for (int i = 0; i < this.charbuffs.Length; i++)
            {
                this.charbuffs[i].totalVal = 0;
                this.charbuffs[i].buildup = 0;
                this.charbuffs[i].dps = 0;
            }
            this.magBalance = 0;
        }

        /// <summary>
        /// Indices at or above the array length are ignored.
        /// </summary>
        internal void ResetSingleBuff(int buffIdx)
        {
            if (buffIdx < this.charbuffs.Length)
            {
                this.charbuffs[buffIdx].totalVal = 0;
                this.charbuffs[buffIdx].buildup = 0;
                this.charbuffs[buffIdx].dps = 0;
            }
        }

        /// <summary>
        /// Clears one slot outright; unlike Cleanse it does not filter by kind, so it can also end
        /// a buff.
        /// </summary>
        internal void CleanseDebuff(int debuffType)
        {
            int i = debuffType;
            this.charbuffs[i].totalVal = 0;
            this.charbuffs[i].buildup = 0;
            this.charbuffs[i].dps = 0;
        }

        /// <summary>
        /// Removes harmful states only: the five damage debuffs, drunk and bloodied are always
        /// cleared, upside down only when sanctuaryCleanse is true, and all other slots are kept.
        /// magBalance is reset as well.
        /// </summary>
        internal void Cleanse(bool sanctuaryCleanse)
        {
            this.magBalance = 0;
            for (int i = 0; i < this.charbuffs.Length; i++)
            {
                switch (i)
                {
                    case (CHAR_DEBUFF_SPARK):
                    case (CHAR_DEBUFF_FIRE):
                    case (CHAR_DEBUFF_LIGHTNING):
                    case (CHAR_DEBUFF_NATURAL):
                    case (CHAR_DEBUFF_POISON):
                        break;
                    case (CHAR_BUFF_UPSIDE_DOWN):
                        break;
                    case (CHAR_DEBUFF_DRUNK):
                        break;
                    case (CharBuffs.CHAR_DEBUFF_BLOODIED):
                        break;
                    // Any slot not listed above is skipped and keeps its state.
                    default:
                        continue;
                }
                // Upside down reaches here too but is cleared only for a sanctuary cleanse.
                if (i == CHAR_BUFF_UPSIDE_DOWN & sanctuaryCleanse || i != CHAR_BUFF_UPSIDE_DOWN)
                {
                    this.charbuffs[i].totalVal = 0;
                    this.charbuffs[i].buildup = 0;
                    this.charbuffs[i].dps = 0;
                }
            }
        }

        /// <summary>
        /// For elemental buffs this is the strongest val given to SetBuff; for stacking slots it is
        /// the current drain rate.
        /// </summary>
        internal float GetMagicBuffVal(int stat)
        {
            return this.charbuffs[stat].dps;
        }

        /// <summary>
        /// Non-players always get 0. For a player with slot type active, the amount comes from
        /// Magic.GetScaledValue(100, player, 0), not from any stored val.
        /// </summary>
        internal float GetPhysDefBuff(int type)
        {
            Player player;
            if (this.c.playerIdx > -1)
            {
                player = this.c.GetPlayer();
                if (this.charbuffs[type].totalVal > 0)
                {
                    return LootEdit.loot.Magic.GetScaledValue(100f, player, 0);
                }
            }
            return 0.0f;
        }

        /// <summary>
        /// Ring flag 34 drops non-potent additions and halves potent ones; ring flag 33 then
        /// doubles what remains, so with both a potent addition counts at full value.
        /// </summary>
        internal void AddMagBalance(float val, bool potent)
        {

            if (this.c.stats.GetRingFlag(34))
            {
                if (potent)
                    val *= 0.5f;
                else
                    return;
            }
            if (this.c.stats.GetRingFlag(33))
                val *= 2;
            this.magBalance += val;
            // Overflow clamps to the edge and stacks a debuff worth a quarter of max HP: at 9
            // adding 2 gives 11, clamped to 10, and with 400 max HP a fire debuff of 100. Exactly
            // 10 does not trigger, but any further positive add while pinned there triggers again.
            if (this.magBalance > MAG_BALANCE_MAX)
            {
                this.magBalance = 10;
                this.SetBuff(CHAR_DEBUFF_FIRE, this.c.stats.GetMaxHP() * 0.25f);
            }
            // The negative side mirrors this with a lightning debuff.
            if (this.magBalance < -10)
            {
                this.magBalance = -10;
                this.SetBuff(CHAR_DEBUFF_LIGHTNING, this.c.stats.GetMaxHP() * 0.25f);
            }
        }

        /// <summary>
        /// Draws up to three rows: poison (i 0), drunk (i 1) and the balance gauge (i 2). cnt
        /// counts only rows actually drawn, so visible rows stack 50 scaled units apart with no
        /// gaps.
        /// </summary>
        internal void DrawPlayer(Player player, float scale)
        {
            int verT = 0;
            Vector2 pos = new Vector2(-24, -16);
            float cnt = 0;

            float hgt = 60 * scale;
            bool coopPlayers = false;
            // Co-op on a screen narrower than 1920 uses a fixed top of 164, later moved down 80,
            // and shifts each player by a quarter screen unless in split-screen mode; wider co-op
            // screens shift by an eighth. The main player goes left, the other right.
            if (GameStateManager.coopPlayerIdx > -1 && MapEdit.ScrollManager.screenSize.X < 1920)
            {
                hgt = 164;
                coopPlayers = true;
            }
            for (int i = 0; i < 3; i++)
            {
                // Rows 0 and 2 read the poison slot, row 1 drunk; row 2 ignores it and draws the
                // balance gauge.
                int debuff = CHAR_DEBUFF_POISON;
                if (i == 1)
                    debuff = CHAR_DEBUFF_DRUNK;
                Vector2 barPos = new Vector2(MapEdit.ScrollManager.screenSize.X / 2 - 100 * scale, hgt + (cnt * 50 * scale));
                if (GameStateManager.coopPlayerIdx > -1)
                {
                    if (coopPlayers)
                    {
                        barPos.Y += 80;
                        if (!GameStateManager.splitScreenCoopMode)
                            barPos.X += MapEdit.ScrollManager.screenSize.X / 4 * (player.ID == GameStateManager.mainPlayerIdx ? -1 : 1);
                    }
                    else
                        barPos.X += MapEdit.ScrollManager.screenSize.X / 8 * (player.ID == GameStateManager.mainPlayerIdx ? -1 : 1);
                }
                if (i == 2)
                {
                    // The gauge shows only when the balance is beyond plus or minus 1.
                    if (this.magBalance < -1 || this.magBalance > 1)
                    {
                        // pulse runs -1 to 1 and the fill grows from the centre of a 200-wide
                        // track: at -5, pulse -0.5 gives a bar starting 50 in and 50 wide, filling
                        // up to centre. Beyond 7 either way the fill alternates with red as the
                        // balance itself changes, not with time.
                        float pulse = this.magBalance / 10;
                        if (this.magBalance < 0)
                        {
                            ProjectTower.hud.InterfaceRender.DrawBar(barPos + new Vector2((100 + pulse * 100) * scale, 0), new Vector2(pulse * (-100), 10) * scale,
                                this.magBalance < -7 && (int)((this.magBalance + 10) * 30) % 2 == 0 ? new Color(1f, 0f, 0f, 1f) : new Color(0.5f, 0.9f, 1f, 1f));
                        }
                        if (this.magBalance > 0)
                        {
                            ProjectTower.hud.InterfaceRender.DrawBar(barPos + new Vector2((100) * scale, 0), new Vector2(pulse * 100, 10) * scale,
                                this.magBalance > 7 && (int)((this.magBalance + 10) * 30) % 2 == 0 ? new Color(1f, 0f, 0f, 1f) : new Color(1f, 0.9f, 0.5f, 1f));
                        }
                        ProjectTower.hud.InterfaceRender.DrawStatusBar(barPos, new Vector2(200, 10) * scale, 0, 0, 0, 0, 0, 1f, 1f, false);
                        float rValue = 0;
                        float gValue = 0;
                        float bValue = 0;
                        float rBlink = 0;
                        float gBlink = 0;
                        float bBlink = 0;
                        // dimIdx is the absolute balance scaled to 0..1 and picks the blink rate:
                        // 4 per unit of map delta, 7 above 0.5, and above 0.7 a phase driven by
                        // the balance value.
                        float dimIdx = (this.magBalance < 0 ? -this.magBalance : this.magBalance) / 10;
                        int blinkIdx = (int)(ProjectTower.map.MapMgr.map.delta * 4) % 2;
                        if (dimIdx > 0.5f)
                        {
                            blinkIdx = (int)(ProjectTower.map.MapMgr.map.delta * 7) % 2;
                        }
                        if (dimIdx > 0.7f)
                        {
                            blinkIdx = (int)((this.magBalance + 10) * 30) % 2;
                        }
                        if (this.magBalance > 0)
                        { // fire
                            rBlink = 1;
                            gBlink = 0.9f;
                            bBlink = 0.5f;
                            rValue = 0.5f;
                            gValue = 0;
                            bValue = 0;
                        }
                        else
                        { // ice
                            rBlink = 0.5f;
                            gBlink = 0.9f;
                            bBlink = 1;
                            rValue = 0;
                            gValue = 0;
                            bValue = 0.5f;
                        }
                        // On the off phase both colour sets are halved; above 0.7 the base red is
                        // forced to 1 so the icon flashes red.
                        if (blinkIdx == 0)
                        {
                            rValue /= 2;
                            gValue /= 2;
                            bValue /= 2;
                            if (dimIdx > 0.7)
                            {
                                rValue = 1;
                            }
                            rBlink /= 2;
                            gBlink /= 2;
                            bBlink /= 2;
                        }

                        // Buff indices double as status icon indices: the ALL icon takes the base
                        // colour and the UPSIDE_DOWN icon the blink colour, over a black backing
                        // sprite.
                        int allIcon = CHAR_BUFF_ALL;
                        int upsideDown = CHAR_BUFF_UPSIDE_DOWN;
                        SpriteTools.sprite.Draw(ProjectTower.hud.InterfaceRender.interfaceTex, barPos + new Vector2(100, 6) * scale, new Rectangle(256 * 3 + 192, 64, 64, 64), new Color(0f, 0f, 0f, 1f),
                            0, new Vector2(32, 32), scale * 0.5f, SpriteEffects.None, 1);
                        ProjectTower.hud.InterfaceRender.DrawStatusIcon(barPos + new Vector2(100, -20) * scale, verT, allIcon, rValue, gValue, bValue, 1.5f * scale, false);
                        ProjectTower.hud.InterfaceRender.DrawStatusIcon(barPos + new Vector2(100, -20) * scale, verT, upsideDown, rBlink, gBlink, bBlink, 1.5f * scale, false);
                        cnt++;
                    }
                }
                else if (this.charbuffs[debuff].totalVal > 0)
                {
                    float rBlink = 1;
                    float gBlink = 1;
                    float bBlink = 1;
                    float rBlink2 = 0;
                    float gBlink2 = 0;
                    float bBlink2 = 0;

                    // Buildup as a fraction of its threshold: poison defense for row 0, DRUNK_MAX
                    // for row 1. over records that the threshold was passed before the fraction is
                    // capped at 1.
                    float buildup = this.charbuffs[debuff].buildup / c.stats.GetPoisonBuildupDefense();
                    if (i == 1)
                        buildup = this.charbuffs[debuff].buildup / DRUNK_MAX;
                    bool over = buildup > 1;
                    if (buildup > 1)
                        buildup = 1;
                    // The second icon's tint shifts from green to red as buildup rises: at 0.25,
                    // green 1.5 and red 0.5.
                    gBlink2 = (1f - buildup) * 2;
                    rBlink2 = buildup * 2;
                    float limit = 200 * scale;
                    // Remaining share of the bar: total / dps / period is 1 right after a first
                    // application from zero and falls as the total drains. Poison 20 at dps 1 over
                    // period 20 fills 200 scaled units, and half after 10 seconds.
                    float dmg = this.charbuffs[debuff].totalVal / this.charbuffs[debuff].dps / this.charbuffs[debuff].buffPeriod;
                    dmg *= limit;
                    // Before the threshold the remaining bar is scaled by buildup and a buildup
                    // bar is drawn first; past it the bar turns red instead of green.
                    if (!over)
                    {
                        dmg *= buildup;
                        ProjectTower.hud.InterfaceRender.DrawStatusBar(barPos, new Vector2(200, 10) * scale, buildup * limit, buildup * limit, 0, 0.5f, 0, 1f, 1f, false);
                    }
                    ProjectTower.hud.InterfaceRender.DrawStatusBar(barPos, new Vector2(200, 10) * scale, dmg, dmg, over ? 1 : 0, over ? 0 : 1, 0, 1f, 1f, false);
                    // Blinking escalates: full and half red alternating once over with the second
                    // icon blanked, fast red flashes above 0.75, slower pink flashes above 0.5.
                    if (over)
                    {
                        if ((int)(ProjectTower.map.MapMgr.map.delta * 5) % 2 == 0)
                        {
                            rBlink = 1;
                            gBlink = 0;
                            bBlink = 0;
                            rBlink2 = 0;
                            gBlink2 = 0;
                            bBlink2 = 0;
                        }
                        else
                        {
                            rBlink = 0.5f;
                            gBlink = 0;
                            bBlink = 0;
                            rBlink2 = 0;
                            gBlink2 = 0;
                            bBlink2 = 0;
                        }
                    }
                    else if (buildup > 0.75f)
                    {
                        if ((int)(ProjectTower.map.MapMgr.map.delta * 10) % 2 == 0)
                        {
                            rBlink = 1;
                            gBlink = 0;
                            bBlink = 0;
                        }
                    }
                    else if (buildup > 0.5f)
                    {
                        if ((int)(ProjectTower.map.MapMgr.map.delta * 5) % 2 == 0)
                        {
                            rBlink = 1;
                            gBlink = 0.5f;
                            bBlink = 0.5f;
                        }
                    }

                    // Icon indices per row; the drunk row reuses CHAR_BUFF_HOLY's value as its
                    // buildup icon.
                    int normalIcon = 2;
                    int buildIcon = 1;
                    if (i == 1)
                    {
                        normalIcon = 13;
                        buildIcon = CHAR_BUFF_HOLY;
                    }
                    ProjectTower.hud.InterfaceRender.DrawStatusIcon(barPos + pos * scale, verT, normalIcon, rBlink, gBlink, bBlink, 1.5f * scale, false);
                    ProjectTower.hud.InterfaceRender.DrawStatusIcon(barPos + pos * scale, verT, buildIcon, rBlink2, gBlink2, bBlink2, 1.5f * scale, false);
                    cnt++;
                }
            }
        }

        /// <summary>
        /// Focus counts only while equipment is active.
        /// </summary>
        internal bool GetClarityBuff()
        {
            if (!this.c.equipment.active)
                return false;
            return this.charbuffs[CharBuffs.CHAR_BUFF_FOCUS].totalVal > 0;
        }

        /// <summary>
        /// Per-slot state. buffPeriod is fixed at construction, totalVal is remaining amount or
        /// seconds, dps the drain rate, and buildup a counter that grows only through AddVal and
        /// resets when the slot ends or is cleared. Every write goes through the array element, so
        /// the struct is changed in place.
        /// </summary>
        private struct CharBuff
        {
            public float buffPeriod;
            public float totalVal;
            public float dps;
            public float buildup;

            public CharBuff(float period)
            {
                this.buffPeriod = period;
                this.totalVal = 0;
                this.dps = 0;
                this.buildup = 0;
            }

            /// <summary>
            /// Stacks val and recomputes dps as total / period, raising it only: fire (period 1)
            /// with 40 from zero gets dps 40, and 20 more at once gives 60 and dps 60; poison
            /// (period 20) with 10 left at dps 1 plus 10 gives 20 and dps stays 1.
            /// </summary>
            public void AddVal(float val, float buildAdd)
            {
                this.totalVal += val; ;
                float dps = (this.totalVal / this.buffPeriod);
                if (dps > this.dps)
                    this.dps = dps;
                this.buildup += buildAdd;
            }
        }
    }
    #endregion
}
#endregion
