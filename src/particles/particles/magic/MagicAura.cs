/*
 * Runs a timed magic aura particle on the Particle it is given. Init stores the spawn values and
 * starts a countdown in frame. Update pins the aura to its owner, sprays small particles and,
 * once, applies the spell effect chosen by flags when the countdown crosses a per-kind threshold.
 * Draw renders tinted layers whose fade and scale follow the same countdown. The owner's current
 * animation decides which effect set runs, and ClearFarm is used by two element effects to drop
 * older matching particles before adding a new one.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;

namespace ProjectTower.particles.particles.magic
{
    /// <summary>
    /// Keeps no fields of its own; every value it reads or writes lives on the Particle argument or
    /// on the static managers.
    /// </summary>
    class MagicAura : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;

            // frame works as a countdown rather than an animation index: Update subtracts
            // frameTime from it, so a start of 2 gives the aura two units of frameTime before
            // removal.
            p.frame = 2;

            // grounded is read once, from the owner's state at spawn, and is not refreshed later;
            // an owner of -1 gives false, so Draw uses the raised sprite rather than the flat one.
            if (p.owner > -1)
            {
                p.grounded = CharMgr.character[p.owner].state == 0;
            }
            else
            {
                p.grounded = false;
            }

            // Gust starts at 4, so the default trigger at 1 comes after 3 units instead of 1.
            // Every layer alpha in Draw stays at or below zero until frame drops under 2.
            if (flags == (int)MagicEffectKind.Gust)
            {
                p.frame = 4;
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        /// <summary>
        /// Order matters: position first, then the countdown, then the burst and trigger tests that
        /// compare the new frame with oldFrame, and removal last.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // While more than one unit of countdown remains, the aura follows its owner; after
            // that it stays where it was. With active equipment it is moved 50 units to one side:
            // face 1 gives (1 - .5) * 100 = +50, and face 0 gives -50.
            if (p.frame > 1)
            {
                p.loc = CharMgr.character[p.owner].loc + (CharMgr.character[p.owner].equipment.active ? new Vector2((CharMgr.character[p.owner].face - .5f) * 100, 0) : new Vector2());
            }

            // Kept so that the tests below fire only on the update where a threshold is crossed,
            // and not on every update after it.
            float oldFrame = p.frame;

            p.frame -= frameTime;

            // A burst spawns each time frame * FRAMERATE_0_DEFAULT passes an integer, which ties
            // the spray rate to that constant rather than to the update count. For example, going
            // from 119.4 to 118.9 truncates to 119 and 118 and spawns one burst, while 119.4 to
            // 119.1 spawns none. A large frameTime that skips several integers still gives a
            // single burst.
            if (p.frame > 1 && (int)(p.frame * ConfigMgr.FRAMERATE_0_DEFAULT) != (int)(oldFrame * ConfigMgr.FRAMERATE_0_DEFAULT))
            {
                // These four kinds spawn type 46 with flags -1; the others spawn type 22 and pass
                // their own flags on. Both drift upward at up to 300, from within 80 units
                // sideways and 20 units above the aura.
                if (p.flags == (int)MagicEffectKind.Gust || p.flags == (int)MagicEffectKind.Cyclone || p.flags == (int) MagicEffectKind.MagicBossParticles || p.flags == (int)MagicEffectKind.GustII)
                {
                    ParticleManager.AddBackAdditiveParticle(46, p.loc + Rand.GetRandomVec2(-80, 80, -20, 0),
                        Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1), MathHelper.Pi / 2, -1, -1);
                }
                else
                {
                    ParticleManager.AddBackAdditiveParticle(22, p.loc + Rand.GetRandomVec2(-80, 80, -20, 0),
                        Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1), MathHelper.Pi / 2, p.flags, -1);
                }

                // A type-23 particle is added on every burst, whatever the kind, in addition to
                // the back-layer one.
                ParticleManager.AddAdditiveParticle(23, p.loc + Rand.GetRandomVec2(-80, 80, -20, 0),
                    Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1), 0, p.flags, -1);
            }

            // Gust sets a quake on every update it lives: .1 during the first 2.5 units of its
            // 4-unit countdown, then .5 once frame falls below 1.5.
            if (p.flags == (int)MagicEffectKind.Gust)
            {
                if (p.frame < 1.5f)
                {
                    QuakeManager.SetQuake(.5f, p.loc);
                }
                else
                {
                    QuakeManager.SetQuake(.1f, p.loc);
                }

                // Gust ends as soon as its owner leaves the special animation. The -1 also meets
                // the crossing test below whenever oldFrame was above 1, so the trigger switch
                // still runs once on that update before the removal check clears the aura.
                if (CharMgr.character[p.owner].anim.animName != "special")
                {
                    p.frame = -1;
                }
            }

            // This is the countdown value at which the effect fires. From a start of 2, the
            // default 1 fires after 1.0 of frameTime, AttackMagic after 0.35, BossAttackMagic
            // after 0.55 and MagicBossParticles after 0.5.
            float wait = 1;

            switch (p.flags)
            {
                case (int) MagicEffectKind.AttackMagic:
                    wait = 1.65f;
                    break;
                case (int)MagicEffectKind.BossAttackMagic:
                    wait = 1.45f;
                    break;
                case (int)MagicEffectKind.MagicBossParticles:
                    wait = 1.5f;
                    break;
            }

            // It fires only when frame crosses wait from above, so each aura runs this block at
            // most once.
            if (p.frame <= wait && oldFrame > wait)
            {
                // The owner's animation at that moment picks the path. special does nothing; chant
                // or fchant spends resources and applies the cast effect; any other animation runs
                // a cost-free set of spawns for a few kinds.
                switch (CharMgr.character[p.owner].anim.animName)
                {
                    case "special":
                        break;
                    case "chant":
                    case "fchant":
                        ProjectTower.player.Player player = CharMgr.character[p.owner].GetPlayer();
                        // The cost is worked out before the can-cast check, so a failed check
                        // spends nothing and applies no effect.
                        float cost = LootEdit.loot.Magic.GetCost(player, LootEdit.loot.Magic.TYPE_ELEMENTAL_INCANTATION, p.flags);
                        
                        if (CharMgr.character[p.owner].stats.GetCanCast() == true)
                        {
                            // Expend Regular Stamina
                            CharMgr.character[p.owner].update.BurnStamina(cost, 0);
                            
                            // Expend Special Stamina
                            cost = cost * LootEdit.loot.Magic.GetCharmAdjustedCost(CharMgr.character[player.charIdx], LootEdit.loot.Magic.TYPE_ELEMENTAL_INCANTATION);
                            cost = cost * LootEdit.loot.Magic.GetWeightAdjustedRatio(CharMgr.character[player.charIdx], LootEdit.loot.Magic.TYPE_ELEMENTAL_INCANTATION);
                            // Regular stamina was burned at the base cost; the special share uses
                            // the cost scaled by both ratios and then halved. A base of 20 with a
                            // charm ratio of 1.5 and a weight ratio of 1 gives 30, which adds 15
                            // to spCapDmg.
                            CharMgr.character[p.owner].spCapDmg += cost / 2;
                            
                            // Most cases check player for null before buffing or spawning; the
                            // Null, BossElementMagic and BossRestoreSP cases run without that
                            // check. Earthquake does nothing beyond the spent cost.
                            switch (p.flags)
                            {
                                case (int)MagicEffectKind.AttackMagic:
                                    if (player != null)
                                    {
                                        // The buffs map as follows: AttackMagic sets the flame
                                        // buff, FireMagic lit, LightMagic frost and DarkMagic
                                        // dark. Each uses MAGIC_BUFF_AMT scaled by the player's
                                        // magic scaling.
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_FLAME, LootEdit.loot.Magic.GetScaledValue(CharBuffs.MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.FireMagic:
                                    if (player != null)
                                    {
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_LIT, LootEdit.loot.Magic.GetScaledValue(CharBuffs.MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.LightMagic:
                                    if (player != null)
                                    {
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_FROST, LootEdit.loot.Magic.GetScaledValue(CharBuffs.MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.Earthquake:
                                    break;
                                case (int)MagicEffectKind.DarkMagic:
                                    if (player != null)
                                    {
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_DARK, LootEdit.loot.Magic.GetScaledValue(CharBuffs.MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.DarkAoE:
                                    if (player != null)
                                    {
                                        // Three type-82 particles leave 60 units above the owner
                                        // at speeds of 300, 600 and 900 (i from 1 to 3, times
                                        // 300). Face 1 sends them in the positive X direction; any
                                        // other face sends them negative.
                                        for (int i = 1; i < 4; i++)
                                        {
                                            ParticleManager.AddNormalParticle(
                                                82,
                                                CharMgr.character[p.owner].loc + new Vector2(0, -60),
                                                new Vector2((CharMgr.character[p.owner].face == 1 ? 1 : -1)*i*300, 0), 0, 0, 0,
                                                p.owner);
                                        }
                                    }

                                    break;
                                case (int)MagicEffectKind.RestoreSP:
                                    if (player != null)
                                    {
                                        // RestoreSP scales ITEM_BUFF_AMT rather than
                                        // MAGIC_BUFF_AMT.
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_HEAL_MANA,
                                            LootEdit.loot.Magic.GetScaledValue(CharBuffs.ITEM_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.AttackMagicII:
                                    if (player != null)
                                    {
                                        // AttackMagicII sets the same flame buff as AttackMagic,
                                        // but from GREAT_MAGIC_BUFF_AMT.
                                        CharMgr.character[p.owner].buffs.SetBuff(CharBuffs.CHAR_BUFF_FLAME, LootEdit.loot.Magic.GetScaledValue(CharBuffs.GREAT_MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_MAGIC));
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Fire:
                                    if (player != null)
                                    {
                                        // Fire and Aero push the balance by +2, while Ice, Oxygen
                                        // and Ether push it by -2; each doubles when
                                        // IsGameEnhanced is true. Earth and Ether also need the
                                        // owner's playerIdx above -1 to get the doubled value.
                                        float value = 2f;
                                        if (ProjectTower.config.GameModeMgr.IsGameEnhanced())
                                        {
                                            value = 4f;
                                        }

                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        // Fire's type-182 particle stays still, 32 units above the
                                        // aura; Ice below uses the same type 60 units above.
                                        ParticleManager.AddAdditiveParticle(
                                            182, 
                                            p.loc + new Vector2(0, -32), 
                                            Vector2.Zero, 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Ice:
                                    if (player != null)
                                    {
                                        float value = -2f;
                                        if (ProjectTower.config.GameModeMgr.IsGameEnhanced())
                                        {
                                            value = -4f;
                                        }

                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        ParticleManager.AddAdditiveParticle(
                                            182, 
                                            p.loc + new Vector2(0, -60), 
                                            Vector2.Zero, 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Earth:
                                    if (player != null)
                                    {
                                        // Earth clears before it changes the balance, while Oxygen
                                        // clears after; in both, the clear runs before the new
                                        // type-104 particle is added, so it never removes the one
                                        // this cast creates.
                                        ClearFarm(p.flags, p.owner);
                                        
                                        float value = 2f;
                                        if (CharMgr.character[p.owner].playerIdx > -1 && ProjectTower.config.GameModeMgr.IsGameEnhanced())
                                        {
                                            value = 4f;
                                        }
                                        
                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        // The type-104 particle keeps the aura's X and sits on the
                                        // ground found from a point 30 units above the aura.
                                        ParticleManager.AddAdditiveParticle(
                                            104,
                                            new Vector2(p.loc.X, CharCols.GetGround(p.loc + new Vector2(0, -30))),
                                            Vector2.Zero,
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Oxygen:
                                    if (player != null)
                                    {
                                        float value = -2f;
                                        if (ProjectTower.config.GameModeMgr.IsGameEnhanced())
                                        {
                                            value = -4f;
                                        }

                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        ClearFarm(p.flags, p.owner);

                                        ParticleManager.AddAdditiveParticle(
                                            104, 
                                            p.loc + new Vector2(0, -32), 
                                            Vector2.Zero, 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Aero:
                                    if (player != null)
                                    {
                                        float value = 2f;
                                        // speed is shared by a pair of type-182 particles sent in
                                        // opposite directions: 1000 normally, 1100 when enhanced.
                                        float speed = 1000f;
                                        if (ProjectTower.config.GameModeMgr.IsGameEnhanced())
                                        {
                                            value = 4f;
                                            speed = 1100f;
                                        }

                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        ParticleManager.AddAdditiveParticle(
                                            182, 
                                            p.loc + new Vector2(0, -32), 
                                            new Vector2(speed, 0), 
                                            0,
                                            0, 
                                            p.flags, 
                                            p.owner);

                                        ParticleManager.AddAdditiveParticle(
                                            182, 
                                            p.loc + new Vector2(0, -32),
                                            new Vector2(-speed, 0), 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Ether:
                                    if (player != null)
                                    {
                                        float value = -2f;
                                        float speed = 1000f;
                                        if (ProjectTower.config.GameModeMgr.IsGameEnhanced() && CharMgr.character[p.owner].playerIdx > -1)
                                        {
                                            value = -4f;
                                            speed = 1100f;
                                        }

                                        CharMgr.character[p.owner].buffs.AddMagBalance(value, false);

                                        ParticleManager.AddAdditiveParticle(
                                            182, 
                                            p.loc + new Vector2(0, -32),
                                            new Vector2(speed, 0), 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);

                                        ParticleManager.AddAdditiveParticle(
                                            182,
                                            p.loc + new Vector2(0, -32),
                                            new Vector2(-speed, 0), 
                                            0, 
                                            0, 
                                            p.flags, 
                                            p.owner);
                                    }
                                    break;
                                case (int)MagicEffectKind.ElementMagic_Null:
                                    // Null has no balance change and no player check, and its
                                    // type-182 particle does not move.
                                    ParticleManager.AddAdditiveParticle(
                                        182,
                                        p.loc + new Vector2(0, -32),
                                        new Vector2(0, 0), 
                                        0, 
                                        0, 
                                        p.flags, 
                                        p.owner);
                                    break;
                                case (int)MagicEffectKind.BossElementMagic:
                                    // Create Icons
                                    for (int i = 0; i < 3; i++)
                                    {
                                        // The i = 0 marker goes on the ground under the AI target
                                        // when targetIdx is above -1; otherwise it sits at the
                                        // caster's own location with no ground snap. The markers
                                        // for i = 1 and 2 land on the ground at a random X within
                                        // 500 of the caster.
                                        Vector2 targetLoc = CharMgr.character[p.owner].loc;

                                        if (i == 0)
                                        {
                                            if (CharMgr.character[p.owner].charAI.targetIdx > -1)
                                            {
                                                targetLoc =
                                                    CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc;
                                                targetLoc.Y = CharCols.GetGround(targetLoc);
                                            }
                                        }
                                        else
                                        {
                                            targetLoc.X += Rand.GetRandomFloat(-500, 500);
                                            targetLoc.Y = CharCols.GetGround(targetLoc);
                                        }

                                        // These type-139 markers carry AttackMagicII as their
                                        // flags rather than this aura's flags, unlike the matching
                                        // loop in the default branch.
                                        int bossAura = ParticleManager.AddAdditiveParticle(
                                            139,
                                            targetLoc,
                                            new Vector2(),
                                            0,
                                            0,
                                            (int)MagicEffectKind.AttackMagicII,
                                            p.owner);

                                        // A negative index means no particle was added. The index
                                        // is read against particleList[5], and adding 0, .5 and
                                        // 1.0 to frame staggers the three markers.
                                        if (bossAura > -1)
                                        {
                                            ParticleManager.particleList[5].particle[bossAura].frame += i*.5f;
                                        }
                                    }
                                    break;
                                case (int)MagicEffectKind.BossRestoreSP:
                                    // Two type-82 particles start 32 units above the caster and
                                    // leave at 600 to each side.
                                    ParticleManager.AddNormalParticle(
                                        82,
                                        CharMgr.character[p.owner].loc + new Vector2(0, -32),
                                        new Vector2(600, 0), 0, 0, 0,
                                        p.owner);
                                    ParticleManager.AddNormalParticle(
                                        82,
                                        CharMgr.character[p.owner].loc + new Vector2(0, -32),
                                        new Vector2(-600, 0), 0, 0, 0,
                                        p.owner);
                                    break;
                            }
                        }
                        break;
                    default:
                        // Without a chant animation, no cost is taken and no GetCanCast check
                        // runs. Only four kinds act here, and several map to different spawns than
                        // in the chant branch.
                        switch (p.flags)
                        {
                            case (int)MagicEffectKind.RestoreSP:
                                // These spawn from p.loc, which stopped following the owner once
                                // frame reached 1, rather than from the caster's current location.
                                ParticleManager.AddNormalParticle(
                                    82,
                                    p.loc + new Vector2(0, -32),
                                    new Vector2(600, 0), 0, 0, 0,
                                    p.owner);

                                ParticleManager.AddNormalParticle(
                                    82,
                                    p.loc + new Vector2(0, -32),
                                    new Vector2(-600, 0), 0, 0, 0,
                                    p.owner);
                                break;
                            case (int)MagicEffectKind.ElementMagic_Ether:
                                // Ether here gives one still type-182 particle, with no balance
                                // change.
                                ParticleManager.AddAdditiveParticle(
                                    182,
                                    p.loc + new Vector2(0, -32),
                                    new Vector2(0, 0), 
                                    0, 
                                    0, 
                                    p.flags, 
                                    p.owner);
                                break;
                            case (int)MagicEffectKind.ElementMagic_Null:
                                // Create Icons
                                for (int i = 0; i < 3; i++)
                                {
                                    Vector2 targetLoc = CharMgr.character[p.owner].loc;

                                    if (i == 0)
                                    {
                                        if (CharMgr.character[p.owner].charAI.targetIdx > -1)
                                        {
                                            targetLoc =
                                                CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc;
                                            targetLoc.Y = CharCols.GetGround(targetLoc);
                                        }
                                    }
                                    else
                                    {
                                        targetLoc.X += Rand.GetRandomFloat(-500, 500);
                                        targetLoc.Y = CharCols.GetGround(targetLoc);
                                    }

                                    // Placement matches the boss marker loop in the chant branch,
                                    // but these markers keep this aura's own flags.
                                    int bossAura = ParticleManager.AddAdditiveParticle(
                                        139,
                                        targetLoc,
                                        new Vector2(),
                                        0,
                                        0,
                                        p.flags,
                                        p.owner);

                                    if (bossAura > -1)
                                    {
                                        ParticleManager.particleList[5].particle[bossAura].frame += i*.5f;
                                    }
                                }
                                break;
                            case (int)MagicEffectKind.BossElementMagic:
                                // BossElementMagic here gives the two side-going type-82 particles
                                // instead of the markers.
                                ParticleManager.AddNormalParticle(
                                    82,
                                    p.loc + new Vector2(0, -32),
                                    new Vector2(600, 0), 0, 0, 0,
                                    p.owner);

                                ParticleManager.AddNormalParticle(
                                    82,
                                    p.loc + new Vector2(0, -32),
                                    new Vector2(-600, 0), 0, 0, 0,
                                    p.owner);
                                break;
                        }
                        break;
                }
            }

            // Removal comes after the trigger, so the update that reaches zero, or the Gust cancel
            // at -1, still runs the crossing test first.
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Walks every slot of particleList[5] and marks live type-104 particles that match both
        /// the given flag and owner as gone. Particles of the same type with another flag or owner
        /// survive, and nothing changes when none match.
        /// </summary>
        public static void ClearFarm(int flag, int owner)
        {
            for (int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
            {
                Particle p = ParticleManager.particleList[5].particle[i];

                if (p.exists && p.type == 104 &&
                    p.flags == flag &&
                    p.owner == owner)
                {
                    p.exists = false;
                }
            }
        }

        /// <summary>
        /// Draws six layers from the logo texture sheet, each 30 units above p.loc, then one sprite
        /// from the particle sheet.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float r = 1.0f;
            float g = 1.0f;
            float b = 1.0f;

            // Kinds not listed keep white (1, 1, 1). DarkMagic and DarkAoE share AttackMagic's
            // tint, and RestoreSP, MagicBossParticles and AttackMagicII share another.
            switch (p.flags)
            {
                case (int)MagicEffectKind.Earthquake:
                    r = 1.0f;
                    b = 1.0f;
                    g = 0.0f;
                    break;
                case (int)MagicEffectKind.Light:
                    r = 1.0f;
                    g = 0.9f;
                    b = 0.8f;
                    break;
                case (int)MagicEffectKind.AttackMagic:
                    g = 0.5f;
                    b = 0.1f;
                    break;
                case (int)MagicEffectKind.FireMagic:
                    r = 0.1f;
                    g = 0.5f;
                    break;
                case (int)MagicEffectKind.LightMagic:
                    r = 0.1f;
                    g = 0.2f;
                    break;
                case (int)MagicEffectKind.DarkMagic:
                case (int)MagicEffectKind.DarkAoE:
                    g = 0.5f;
                    b = 0.1f;
                    break;
                case (int)MagicEffectKind.RestoreSP:
                case (int)MagicEffectKind.MagicBossParticles:
                case (int)MagicEffectKind.AttackMagicII:
                    r = 0.1f;
                    b = 0.1f;
                    break;
            }
            
            // Each layer fades in as frame counts down past its own start value and fades out with
            // frame. Here (2 - frame) * 4 is 0.4 at frame 1.9 and hits the clamp of 1 at 1.75. The
            // final opacity frame * 2 * alpha then falls from 3.5 at 1.75 to 1 at 0.5 and to 0 at
            // 0.
            float alpha = (2 - p.frame)*4;

            if (alpha > 1)
            {
                alpha = 1;
            }

            // The colour arguments .2 + r * 5 brighten the tint: r = 1 gives 5.2 and r = 0.1 gives
            // 0.7. The rotation equals frame, so this layer turns as the countdown runs.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 18,
                new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0],
                p.frame,
                .2f + r*5, .2f + g*5, .2f + b*5,
                p.frame*2*alpha
                );

            alpha = (1.9f - p.frame)*4;
            
            if (alpha > 1)
            {
                alpha = 1;
            }

            // This layer rotates by -frame, against the first, at a fifth of the base depth scale,
            // and starts fading in 0.1 later.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 10,
                new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0]*.2f,
                -p.frame,
                .2f + r*2, .2f + g*2, .2f + b*2,
                p.frame*2*alpha
                );

            alpha = (1.8f - p.frame)*4;
            
            if (alpha > 1)
            {
                alpha = 1;
            }

            // The extra scale factor grows from .3 at frame 2 to .32 at frame 0, and the layer
            // turns at half the first layer's rate.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 11,
                new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (.3f + (2 - p.frame) * .01f),
                p.frame * .5f,
                .2f + r*2, .2f + g*2, .2f + b*2,
                p.frame * 2*alpha
                );

            alpha = (1.7f - p.frame)*3;
            
            if (alpha > 1)
            {
                alpha = 1;
            }

            // This layer uses the plain tint with no rotation and a fade-in factor of 3, so (1.7 -
            // frame) * 3 reaches 1 near frame 1.37.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 14,
                new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * .3f,
                0,
                r, g, b,
                p.frame * 2*alpha
                );

            alpha = (1.6f - p.frame)*2;
            
            if (alpha > 1)
            {
                alpha = 1;
            }
            // (1.6 - frame) * 2 reaches 1 only at frame 1.1, making this the last layer to reach
            // full strength.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 12,
                new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (.3f + (2 - p.frame) * .01f),
                0,
                .2f + r*5, .2f + g*5, .2f + b*5,
                p.frame*2*alpha
                );

            alpha = (2 - p.frame)*2;
            
            if (alpha > 1)
            {
                alpha = 1;
            }

            // This draws the same frame as the previous layer at a fixed rotation of .525. It
            // fades in from frame 2, reaching 1 at 1.5, so the two overlap at an angle.
            ProjectTower.texturesheet.Textures.tex[gamestate.LogoDraw.logoTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0), 12,
                new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (.3f + (2 - p.frame) * .01f),
                .525f,
                .2f + r*5, .2f + g*5, .2f + b*5,
                p.frame*2*alpha
                );

            // The ground version is squashed to a fifth of its height and drawn at p.loc itself.
            // In both versions the scale (4 - frame) grows from 2 at frame 2 to 4 at frame 0, and
            // the opacity frame * 2 is not clamped.
            if (p.grounded)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
                    0,
                    new Vector2(1, .2f)*MapEdit.ScrollManager.cannedDepth[0]*(4 - p.frame),
                    0,
                    r, g, b,
                    p.frame*2
                    );
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -30), 0),
                    0,
                    new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*(4 - p.frame),
                    0,
                    r, g, b,
                    p.frame*2
                    );
            }
        }
    }
    /// <summary>
    /// MagicAura's kinds are the spell flags (Magic.FLAGS_*) that its callers pass: the cast
    /// script's incantation flags, 7 from the spell glow script and 9, 40, 43 and 44 from the boss
    /// casts, as HealAura reads the same numbers. Kinds that no flag of this version names come
    /// after FLAGS_MAX, where no spell reaches them.
    /// </summary>
    enum MagicEffectKind
    {
        /// <summary>
        /// These values come from the Magic flag constants, so changing those constants changes
        /// which aura kind a cast flag selects.
        /// </summary>
        FireMagic = LootEdit.loot.Magic.FLAGS_FIREBALL,
        BossAttackMagic = LootEdit.loot.Magic.FLAGS_STORM,
        AttackMagic = LootEdit.loot.Magic.FLAGS_BUFF_WEAPON,
        AttackMagicII = LootEdit.loot.Magic.FLAGS_GREAT_BUFF_WEAPON,
        Light = LootEdit.loot.Magic.FLAGS_LIGHT,
        MagicBossParticles = LootEdit.loot.Magic.FLAGS_WITCH_SWARM,
        BossRestoreSP = LootEdit.loot.Magic.FLAGS_STARS,
        BossElementMagic = LootEdit.loot.Magic.FLAGS_STARFALL,
        /// <summary>
        /// Gust takes FLAGS_MAX's value and each later member is one more, so ElementMagic_Null is
        /// FLAGS_MAX + 14. The switches use these as int case labels, so two members with equal
        /// values in one switch would not compile.
        /// </summary>
        Gust = LootEdit.loot.Magic.FLAGS_MAX, GustII, Cyclone, Earthquake, LightMagic, DarkMagic, DarkAoE, RestoreSP,
        ElementMagic_Fire, ElementMagic_Ice, ElementMagic_Earth, ElementMagic_Oxygen, ElementMagic_Aero, ElementMagic_Ether, ElementMagic_Null
    }
}
