/*
 * Runs a timed prayer effect for one caster, covering the charge visuals, the spell at a set
 * moment, and the cleanup. Init starts the countdown at 2, and each Update lowers it by the frame
 * time while the aura follows the caster and throws out sparks. When the countdown crosses a
 * trigger point, the prayer fires once, and only if the caster is still chanting, or at once for
 * the coop variant. CastPrayer then applies the effect chosen by the flags value: heals, buffs, a
 * revive, or spawned particles. The heals go to the caster and to a coop partner standing close
 * enough. Draw layers rings and glows whose fade and size come from the same countdown.
 */
namespace ProjectTower.particles.particles.magic
{
    using MapEdit;
    using Microsoft.Xna.Framework;
    using ProjectTower.audio;
    using ProjectTower.character;
    using ProjectTower.gamestate;
    using ProjectTower.map;
    using ProjectTower.player;
    using ProjectTower.texturesheet;
    internal class HealAura : BaseParticle
    {
        /// <summary>
        /// Values for the aux field. Update and Draw only ever test aux == 1 (the coop variant),
        /// which casts with no stamina cost or chant check and is never drawn. Init always resets
        /// aux to AUX_NORMAL.
        /// </summary>
        public const int AUX_NORMAL = 0;
        public const int AUX_COOP = 1;

        /// <summary>
        /// Sets frame to 2, the full countdown that Update and Draw both read as time remaining.
        /// The trigger at 1 or 1.65 and the removal at 0 are measured on this scale.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 2f;
            p.aux = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        /// <summary>
        /// Advances one particle. Follows the caster, spawns sparks, fires the prayer once when the
        /// countdown crosses the trigger, and removes the particle when the countdown runs out.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // The aura tracks the caster until the countdown drops to 0.7, then stays where it is
            // for the rest of its life. The offset is (face - 0.5) * 100, so a face of 1 gives +50
            // and a face of 0 gives -50 on the X axis.
            if (p.frame > 0.7f)
            {
                p.loc = CharMgr.character[p.owner].loc + new Vector2((CharMgr.character[p.owner].face - 0.5f) * 100f, 0f);
            }
            var prevFrame = p.frame;
            p.frame -= frameTime;
            if (p.frame > 1f)
            {
                // Sparks spawn each time frame * 30 passes an integer, about thirty times per
                // countdown unit. For example, going from 1.50 (45) to 1.48 (44.4, which truncates
                // to 44) spawns one pair, while a very short step that stays inside the same
                // integer spawns none.
                if ((int)(p.frame * 30f) != (int)(prevFrame * 30f))
                {
                    var randomVec = Rand.GetRandomVec2(-80f, 80f, -100f, 0f);
                    ParticleManager.AddBackAdditiveParticle(32, p.loc + randomVec, Rand.GetRandomVec2(0f, 0f, -100f, 0f), 1f, 1.57079637f, 0, 0);
                    randomVec = Rand.GetRandomVec2(-80f, 80f, -20f, 0f);
                    ParticleManager.AddAdditiveParticle(17, p.loc + randomVec, Rand.GetRandomVec2(-10f, 10f, -300f, 0f), Rand.GetRandomFloat(0.1f, 1f), 0f, -1, -1);
                }
            }
            // Flags 9 and 10 fire earlier, at 1.65, while every other flag fires at 1.0.
            var triggerFrame = 1f;
            switch (p.flags)
            {
                case 9:
                case 10:
                    triggerFrame = 1.65f;
                    break;
            }
            // In the coop variant these four flags are removed at once, before any trigger or
            // spawn logic can run for them.
            if (p.aux == 1)
            {
                switch (p.flags)
                {
                    case 9:
                    case 10:
                    case 21:
                    case 32:
                        p.exists = false;
                        return;
                }
            }
            // Comparing prevFrame with frame makes the cast happen exactly once, on the single
            // update that crosses the trigger. A check on frame alone would fire again on every
            // later update.
            if (p.frame < triggerFrame && prevFrame >= triggerFrame)
            {
                if (p.aux == 1)
                {
                    var player = CharMgr.character[p.owner].GetPlayer();
                    if (player != null)
                    {
                        CastPrayer(p, player);
                    }
                }
                else
                {
                    // For the normal variant, the prayer only fires if the caster is still in a
                    // chant or bell animation at the trigger moment, so changing animation earlier
                    // cancels it.
                    switch (CharMgr.character[p.owner].anim.animName)
                    {
                        case "chant":
                        case "fchant":
                        {
                            var casterPlayer = CharMgr.character[p.owner].GetPlayer();
                            // The base cost comes from the caster's player and the flags. This
                            // unadjusted cost is what gets burned from stamina.
                            var cost = LootEdit.loot.Magic.GetCost(casterPlayer, 5, p.flags);
                            if (CharMgr.character[p.owner].stats.GetCanCast())
                            {
                                CharMgr.character[p.owner].update.BurnStamina(cost, 0f);
                                // After the burn, the cost is scaled by the charm and weight
                                // ratios, and half of the result is added to spCapDmg. The stamina
                                // burn and the cap damage therefore use different amounts.
                                cost *= LootEdit.loot.Magic.GetCharmAdjustedCost(CharMgr.character[casterPlayer.charIdx], 5);
                                cost *= LootEdit.loot.Magic.GetWeightAdjustedRatio(CharMgr.character[casterPlayer.charIdx], 5);
                                CharMgr.character[p.owner].spCapDmg += cost / 2f;
                                CastPrayer(p, casterPlayer);
                            }
                            break;
                        }
                        case "bell":
                        {
                            // Bell with flags 91 removes the coop player. This only happens when
                            // the caster is that coop player: its character is despawned, the
                            // player is deactivated, and coopPlayerIdx is cleared to -1 before the
                            // coop targets are reset.
                            if (p.flags == 91)
                            {
                                var casterPlayer = CharMgr.character[p.owner].GetPlayer();
                                if (casterPlayer.ID == GameStateManager.coopPlayerIdx)
                                {
                                    CharMgr.GetPlayerCharacter(casterPlayer).exists = false;
                                    casterPlayer.Deactivate();
                                    GameStateManager.coopPlayerIdx = -1;
                                    Game1.SetCoopTargs();
                                }
                            }
                            break;
                        }
                    }
                }
            }
            if (p.frame <= 0f)
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Applies the spell picked by p.flags for the given player. It first works out which
        /// character, if any, also gets the heal effects.
        /// </summary>
        private void CastPrayer(Particle p, Player player)
        {
            var partnerIdx = -1;
            // With coop active, the partner is whichever of the main and coop players is not the
            // caster. That partner counts only when within 300 units of the aura, checked on
            // squared distances against 90000, and partnerIdx stays -1 otherwise.
            if (GameStateManager.coopPlayerIdx > -1)
            {
                var partnerCharacter = CharMgr.GetPlayerCharacter((GameStateManager.coopPlayerIdx == player.ID) ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer());
                const float partnerRange = 300f;
                if ((partnerCharacter.loc - p.loc).LengthSquared() < partnerRange * partnerRange)
                {
                    partnerIdx = partnerCharacter.ID;
                }
            }
            switch (p.flags)
            {
                case 42:
                    // The revive ignores the 300-unit range. It checks only that coop is active
                    // and that the partner's dyingFrame is above 1.
                    if (player != null && GameStateManager.coopPlayerIdx > -1)
                    {
                        var partnerPlayer = (player.ID == GameStateManager.coopPlayerIdx) ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();
                        var partnerCharacter = CharMgr.GetPlayerCharacter(partnerPlayer);
                        if (partnerCharacter.dyingFrame > 1f)
                        {
                            // The revived partner is placed on the ground under the caster. The
                            // caster's camera scroll, zoom and arena index are copied over so both
                            // views match before monsters are recreated.
                            var loc = CharMgr.character[p.owner].loc;
                            partnerCharacter.update.death.Respawn(partnerPlayer);
                            partnerCharacter.loc = loc;
                            partnerCharacter.loc.Y = CharCols.GetGround(loc);
                            partnerCharacter.anim.SetAnimation("rescuedgetup");
                            partnerPlayer.camMgr.scroll = player.camMgr.scroll;
                            partnerPlayer.camMgr.zoom = player.camMgr.zoom;
                            partnerPlayer.camMgr.latestArenaIdx = player.camMgr.latestArenaIdx;
                            MapMgr.CreateMonsters(false, true);
                        }
                    }
                    break;
                case 4:
                    if (player != null)
                    {
                        // Tiers 4, 5 and 6 follow the same pattern. A buff of type 15 with a heal
                        // amount is set, and a wound value lowers hpCapDmg. In enhanced mode the
                        // heal becomes a share of sanctuary max HP plus a constant; for example,
                        // 400 max HP here gives 400 * 0.25 + 50 = 150.
                        var casterHeal = 100f;
                        var casterWound = 10f;
                        if (config.GameModeMgr.IsGameEnhanced())
                        {
                            casterHeal = CharMgr.character[p.owner].stats.GetSanctuaryMaxHP() * 0.25f + 50f;
                            casterWound = 5f;
                        }
                        DoHeal(CharMgr.character[p.owner], player, 15, casterHeal, casterWound);
                        // In normal mode the partner gets half the caster's base heal, 50 here. In
                        // enhanced mode the partner's heal comes from the partner's own sanctuary
                        // max HP, while the partner wound stays 5 in both modes.
                        if (partnerIdx > -1)
                        {
                            var partnerHeal = 50f;
                            const float partnerWound = 5f;
                            if (config.GameModeMgr.IsGameEnhanced())
                            {
                                partnerHeal = CharMgr.character[partnerIdx].stats.GetSanctuaryMaxHP() * 0.25f + 50f;
                            }
                            DoHeal(CharMgr.character[partnerIdx], player, 15, partnerHeal, partnerWound);
                        }
                    }
                    break;
                case 33:
                    if (player != null)
                    {
                        // Type -1 makes DoHeal skip the buff, so this flag only removes up to 50
                        // (scaled) of hpCapDmg from the caster and from a partner in range.
                        DoHeal(CharMgr.character[p.owner], player, -1, 0f, 50f);
                        if (partnerIdx > -1)
                        {
                            DoHeal(CharMgr.character[partnerIdx], player, -1, 0f, 50f);
                        }
                    }
                    break;
                case 5:
                    if (player != null)
                    {
                        var casterHeal = 200f;
                        var casterWound = 20f;
                        if (config.GameModeMgr.IsGameEnhanced())
                        {
                            casterHeal = CharMgr.character[p.owner].stats.GetSanctuaryMaxHP() * 0.3f + 75f;
                            casterWound = 10f;
                        }
                        DoHeal(CharMgr.character[p.owner], player, 15, casterHeal, casterWound);
                        if (partnerIdx > -1)
                        {
                            var partnerHeal = 100f;
                            const float partnerWound = 10f;
                            if (config.GameModeMgr.IsGameEnhanced())
                            {
                                partnerHeal = CharMgr.character[partnerIdx].stats.GetSanctuaryMaxHP() * 0.3f + 75f;
                            }
                            DoHeal(CharMgr.character[partnerIdx], player, 15, partnerHeal, partnerWound);
                        }
                    }
                    break;
                case 6:
                    if (player != null)
                    {
                        var casterHeal = 300f;
                        var casterWound = 50f;
                        if (config.GameModeMgr.IsGameEnhanced())
                        {
                            casterHeal = CharMgr.character[p.owner].stats.GetSanctuaryMaxHP() * 0.4f + 100f;
                            casterWound = 15f;
                        }
                        DoHeal(CharMgr.character[p.owner], player, 15, casterHeal, casterWound);
                        if (partnerIdx > -1)
                        {
                            var partnerHeal = 150f;
                            // Unlike tiers 4 and 5, tier 6 also lowers the partner's wound value
                            // in enhanced mode, from 50 to 15.
                            var partnerWound = 50f;
                            if (config.GameModeMgr.IsGameEnhanced())
                            {
                                partnerHeal = CharMgr.character[partnerIdx].stats.GetSanctuaryMaxHP() * 0.4f + 100f;
                                partnerWound = 15f;
                            }
                            DoHeal(CharMgr.character[partnerIdx], player, 15, partnerHeal, partnerWound);
                        }
                    }
                    break;
                case 34:
                    if (player != null)
                    {
                        // The will buff is checked before SetBuff overwrites it. This way the
                        // enhanced-mode poise bonus of a third of max poise is only granted when
                        // the buff was not already active, and recasting does not stack poise.
                        var hadWillBuff = false;
                        if (CharMgr.character[p.owner].buffs.GetWillBuff() > 0f)
                        {
                            hadWillBuff = true;
                        }
                        // The duration is 60 plus a wisdom-scaled value of 1.
                        CharMgr.character[p.owner].buffs.SetBuff(21, 60f + LootEdit.loot.Magic.GetScaledValue(1f, player, LootEdit.loot.Magic.SCALE_WISDOM));
                        if (config.GameModeMgr.IsGameEnhanced() && !hadWillBuff)
                        {
                            CharMgr.character[p.owner].poise += CharMgr.character[p.owner].stats.GetMaxPoise() / 3f;
                        }
                    }
                    break;
                case 36:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.SetBuff(24, 60f);
                    }
                    break;
                case 37:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.Cleanse(false);
                    }
                    break;
                case 35:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.SetBuff(23, 60f);
                    }
                    break;
                case 11:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.SetBuff(12, LootEdit.loot.Magic.GetScaledValue(CharBuffs.MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_WISDOM));
                    }
                    break;
                case 12:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.SetBuff(12, LootEdit.loot.Magic.GetScaledValue(CharBuffs.GREAT_MAGIC_BUFF_AMT, player, LootEdit.loot.Magic.SCALE_WISDOM));
                    }
                    break;
                case 21:
                    if (player != null)
                    {
                        CharMgr.character[p.owner].buffs.SetBuff(14, 120f);
                    }
                    break;
                case 32:
                    if (player != null)
                    {
                        // Spawns a type-104 particle 32 units above the aura. It passes the same
                        // flags and owner, so it can later be matched by those fields.
                        ParticleManager.AddAdditiveParticle(104, p.loc + new Vector2(0f, -32f), default(Vector2), 0f, 0f, p.flags, p.owner);
                    }
                    break;
                case 45:
                    if (player != null)
                    {
                        // The caster's earlier farm of this kind ends before the new one starts.
                        for (int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
                        {
                            Particle farm = ParticleManager.particleList[5].particle[i];
                            if (farm.exists && farm.type == 104 && farm.flags == p.flags && farm.owner == p.owner)
                                farm.exists = false;
                        }
                        ParticleManager.AddAdditiveParticle(104, p.loc + new Vector2(0f, -60f), default(Vector2), 0f, 0f, p.flags, p.owner);
                    }
                    break;
                case 7:
                case 8:
                case 10:
                case 38:
                case 39:
                case 40:
                case 41:
                case 43:
                case 44:
                    // These flags do nothing at the cast moment.
                    break;
                case 9:
                    if (player == null)
                    {
                        break;
                    }
                    Sound.Play3DSound("holycone", p.loc);
                    QuakeManager.SetQuake(0.5f, p.loc);
                    // This effect is anchored at the ground under the caster rather than at the
                    // aura position. It spawns one stationary type-81 particle and two type-82
                    // particles moving apart at 1500 units left and right.
                    var caster = CharMgr.character[p.owner];
                    var groundLoc = new Vector2(caster.loc.X, CharCols.GetGround(caster.loc));
                    ParticleManager.AddAdditiveParticle(81, groundLoc + new Vector2(0f, -10f), default(Vector2), 0f, 0f, p.flags, caster.ID);
                    ParticleManager.AddAdditiveParticle(82, groundLoc + new Vector2(0f, -10f), new Vector2(-1500f, 0f), 0f, 0f, p.flags, caster.ID);
                    ParticleManager.AddAdditiveParticle(82, groundLoc + new Vector2(0f, -10f), new Vector2(1500f, 0f), 0f, 0f, p.flags, caster.ID);
                    break;
            }
        }

        /// <summary>
        /// Heals one character. A type above -1 sets that buff to the wisdom-scaled hp value, and
        /// the wisdom-scaled wound value is then subtracted from hpCapDmg.
        /// </summary>
        private void DoHeal(Character c, Player player, int type, float hp, float wound)
        {
            if (type > -1)
            {
                c.buffs.SetBuff(type, LootEdit.loot.Magic.GetScaledValue(hp, player, LootEdit.loot.Magic.SCALE_WISDOM));
            }
            c.hpCapDmg -= LootEdit.loot.Magic.GetScaledValue(wound, player, LootEdit.loot.Magic.SCALE_WISDOM);
            // Clamps at zero so a large heal cannot push cap damage negative. For example, 30 of
            // cap damage minus a scaled 50 gives -20, which is stored as 0.
            if (c.hpCapDmg < 0f)
            {
                c.hpCapDmg = 0f;
            }
        }

        /// <summary>
        /// Draws four logo layers and one sprite, all timed from the countdown. Alpha uses p.frame
        /// * 2 multiplied by a fade-in factor, so the layers brighten as they come in and dim as
        /// the countdown nears 0.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            // The coop variant has no visuals.
            if (p.aux == 1)
            {
                return;
            }
            const float baseRed = 1f;
            const float baseGreen = 0.8f;
            const float baseBlue = 0.5f;
            // Fade-in rises by 4 per countdown unit starting from frame 2 and is capped at 1, so
            // this layer is fully in by frame 1.75. The next two layers start at 1.9 and 1.8 and
            // are fully in at 1.65 and 1.55, which staggers their appearance.
            var fadeIn = (2f - p.frame) * 4f;
            if (fadeIn > 1f)
            {
                fadeIn = 1f;
            }
            // Tints above 1 overbrighten the layer. Here the colour is base * 5 + 0.2, giving 5.2,
            // 4.2 and 2.7.
            Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -30f)), 18, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0], p.frame, baseRed * 5f + 0.2f, baseGreen * 5f + 0.2f, baseBlue * 5f + 0.2f, p.frame * 2f * fadeIn);
            fadeIn = (1.9f - p.frame) * 4f;
            if (fadeIn > 1f)
            {
                fadeIn = 1f;
            }
            Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -30f)), 10, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.2f, -p.frame, baseRed * 2f + 0.2f, baseGreen * 2f + 0.2f, baseBlue * 2f + 0.2f, p.frame * 2f * fadeIn);
            fadeIn = (1.8f - p.frame) * 4f;
            if (fadeIn > 1f)
            {
                fadeIn = 1f;
            }
            // This layer grows slowly, its scale adding 0.01 per countdown unit elapsed on top of
            // 0.3, and turns at half the countdown.
            Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -30f)), 11, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (0.3f + (2f - p.frame) * 0.01f), p.frame * 0.5f, baseRed * 2f + 0.2f, baseGreen * 2f + 0.2f, baseBlue * 2f + 0.2f, p.frame * 2f * fadeIn);
            // This layer fades in at a quarter of the earlier rate and only reaches full strength
            // at frame 1.
            fadeIn = (2f - p.frame) * 1f;
            if (fadeIn > 1f)
            {
                fadeIn = 1f;
            }
            Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -30f)), 14, new Vector2(1f, 1f + (2f - p.frame) * 0.05f) * ScrollManager.cannedDepth[0] * 0.3f, 3.14159274f, baseRed, baseGreen, baseBlue, p.frame * 2f * fadeIn);
            // For an owner in state 0, the glow is drawn flattened to a fifth of its height at the
            // aura position itself. Otherwise it is drawn round and 30 units higher. In both cases
            // its scale grows from 2 to 4 as the countdown runs down.
            if (CharMgr.character[p.owner].state == 0)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 0.2f) * ScrollManager.cannedDepth[0] * (4f - p.frame), 0f, 1f, 0.8f, 0.5f, p.frame * 2f);
                return;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -30f)), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (4f - p.frame), 0f, 1f, 0.8f, 0.5f, p.frame * 2f);
        }
    }
}
