/*
 * Computes one character's combat numbers: maximum HP, SP, MP and poise, defense for each damage
 * type, damage after defense and shield block, poise taken while blocking, drop rolls, equipment
 * weight class and the matching step and move sounds. Each method branches on c.playerIdx: a
 * player's values come from the armor, rings, charms and weapons in its equipment, looked up in
 * LootCatalog and the player's inventory, plus level and buffs, while an NPC's values come from
 * its MonsterCatalog entry at c.monsterIdx. The overloads that take a Player and an InvLoot give
 * the same figures as if that item replaced its matching slot, without changing the equipment.
 * Enhanced game mode, playthroughCount and a coop player change several formulas. GetMaxHP and
 * GetMaxSP also write back to the character's hpCapDmg and spCapDmg.
 */
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.debug;
using ProjectTower.gamestate;
using ProjectTower.player;
using ProjectTower.player.randomizer;
using LootEdit;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;

namespace ProjectTower.character
{
    // Provides accessors to stats for a character, which depend on whether the character is player or NPC
    public class CharStats
    {
        /// <summary>
        /// The character whose stats are read. It is shared with attackVals, and its playerIdx
        /// chooses the player or NPC path in nearly every method.
        /// </summary>
        private Character c;

        /// <summary>
        /// Midpoint of the defense curve defense / (defense + 200): 200 defense removes half the
        /// damage. The same constant scales drop chances, the enhanced shield-block curve and the
        /// flat golden-buff defense bonus.
        /// </summary>
        public const float DEFENSE_FACTOR = 200.0f;
        /// <summary>
        /// Midpoint of the poise curves in GetShieldAdjustedPoise: 40 poise closes half of the
        /// remaining gap. In enhanced mode it is also the divisor for poison buildup defense.
        /// </summary>
        public const float ARMOR_POISE_BLOCK_FACTOR = 40.0f;

        /// <summary>
        /// Weight classes returned by GetWeightClass. Each covers one quarter of the maximum equip
        /// weight, and WEIGHT_OVERBURDENED means the maximum is exceeded.
        /// </summary>
        public const int WEIGHT_LIGHT = 0,
            WEIGHT_MID = 1,
            WEIGHT_MID_HEAVY = 2,
            WEIGHT_HEAVY = 3,
            WEIGHT_OVERBURDENED = 4;

        /// <summary>
        /// Indices for the stat argument of the GetDefense overloads, and for GetRingDefense. Stat
        /// 7 is also used, and it falls outside these names.
        /// </summary>
        public const int DEF_BLUNT = 0,
            DEF_FIRE = 1,
            DEF_LIT = 2,
            DEF_BLADED = 3,
            DEF_POISON = 4;

        public const float ARMOR_POISE_ADJUST = 0.5f;
        public const int DEF_HOLY = 5, DEF_DARK = 6;
        /// <summary>
        /// Damage-type codes accepted by GetAdjustedDamage and GetBlockAdjustedDamage.
        /// GetAdjustedDamage maps each one to a DEF_ index. A code not listed here gets zero
        /// defense.
        /// </summary>
        public const int ATK_PHYS = 0,
            ATK_FIRE = 2,
            ATK_LIT = 3,
            ATK_POISON = 5,
            ATK_BLADED = 6,
            ATK_HOLY = 8,
            ATK_DARK = 9;

        /// <summary>
        /// Attack-value accessor built for the same character in the constructor.
        /// </summary>
        public CharStatsAttackVals attackVals;

        /// <summary>
        /// Keeps the character and creates attackVals for it, so both objects read the same
        /// character state.
        /// </summary>
        public CharStats(Character c)
        {
            this.c = c;

            this.attackVals = new CharStatsAttackVals(this.c);
        }

        /// <summary>
        /// Full player HP from PlayerStats, ignoring hpCapDmg. A character with no player, such as
        /// an NPC, gets a flat 100.
        /// </summary>
        public float GetSanctuaryMaxHP()
        {
            Player player = this.c.GetPlayer();
            if (player != null)
            {
                return player.stats.GetHP();
            }

            return 100.0f;
        }

        /// <summary>
        /// Effective maximum HP. For a player it is the stat HP minus the HP cap damage, with that
        /// damage limited to half the stat HP. For an NPC it is the catalog HP, reshaped by
        /// randomizer tier, enhanced mode, coop and playthrough count, in that order.
        /// </summary>
        public float GetMaxHP()
        {
            if (this.c.playerIdx > -1)
            {
                float maxHp = this.c.GetPlayer().stats.GetHP();
                // Clamps the stored cap damage in place, so a player never loses more than half of
                // its maximum HP this way. Example: stat HP 400 with hpCapDmg 300 gives hpCapDmg
                // 200 and a result of 200.
                if (this.c.hpCapDmg > maxHp / 2.0f)
                {
                    this.c.hpCapDmg = maxHp / 2.0f;
                }

                return maxHp - this.c.hpCapDmg;
            }
            else
            {
                // monsterIdx must be a valid index into MonsterCatalog.catalog, because it is used
                // here without a range check.
                MonsterDef catalogEntry = MonsterCatalog.catalog[this.c.monsterIdx];
                float hp = catalogEntry.hp;
                Player player = PlayerMgr.GetMainPlayer();
                // A scaled randomizer run on the main player takes priority over the enhanced-mode
                // base table, so only one of these two sources replaces the catalog HP.
                if (player != null && player.IsScaledRandomizer())
                {
                    hp = RandomizerMgr.GetTierAdjustHp(this.c);
                }
                else if (GameModeMgr.IsGameEnhanced())
                {
                    hp = CharStats.GetPlaythroughAdjustedBaseHp(this.c);
                }

                // The coop factor is applied before the playthrough bonuses. The percentage terms
                // below therefore grow with it, and the flat terms do not.
                if (GameStateManager.coopPlayerIdx > -1)
                {
                    hp = hp * 1.5f;
                }

                // playthrough monstuff: increase starting vals past level 0
                if (GameStateManager.playthroughCount > 0 && !GameModeMgr.IsGameEnhanced())
                {
                    // 50% of base hp, 10% of base hp per playthrough, 50 flat per playthrough and 80 flat
                    hp = hp + (hp * 0.5f) + ((hp * 0.1f) * GameStateManager.playthroughCount) + ((50 * GameStateManager.playthroughCount) * 1) + 80.0f;
                    // flat hp bonus for each boss
                    if (this.c.boss)
                    {
                        // Outside enhanced mode, with base 100 and playthroughCount 2, the line
                        // above gives 100 + 50 + 20 + 100 + 80 = 350. A boss then adds 2000 + 2 *
                        // 500, for 3350.
                        hp = hp + 2000 + (GameStateManager.playthroughCount * 500.0f);
                    }
                }
                else if (GameStateManager.playthroughCount > 0 && GameModeMgr.IsGameEnhanced())
                {
                    // In enhanced mode, bosses skip the 50% and flat bonuses that other monsters
                    // get. Their base HP usually comes from GetPlaythroughAdjustedBaseHp instead.
                    if (this.c.boss)
                    {
                        if(GameStateManager.playthroughCount > 1)
                        {
                            // Applies only from the second playthrough on. Example: base 3000 at
                            // playthroughCount 3 gives 3000 + 3000 * 0.07 * 2 + 2 * 400 = 4220.
                            hp = hp + (hp * 0.07f * (GameStateManager.playthroughCount-1)) + ((GameStateManager.playthroughCount-1) * 400);    
                        }
                    
                    }
                    else
                    {
                        // 50% of base hp, 10% of base hp per playthrough, 50 flat per playthrough and 50 flat
                        hp = hp + (hp * 0.5f) + ((hp * 0.1f) * GameStateManager.playthroughCount) + ((50 * GameStateManager.playthroughCount) * 1) + 50; 
                        // 50 per loop past 1
                        if(GameStateManager.playthroughCount > 1)
                        {
                            // Example for a non-boss at playthroughCount 2 with base 100: the line
                            // above gives 100 + 50 + 20 + 100 + 50 = 320, and this step raises it
                            // to 370.
                            hp = hp + 50;
                        }
                    }
                }

                // This name check runs after every adjustment and overrides them all. When a main
                // player exists, the monster's HP equals that player's level; otherwise the
                // computed HP stands.
                if (catalogEntry.name == "saltbat")
                {
                    Player mainPlayer = PlayerMgr.GetMainPlayer();
                    if (mainPlayer != null)
                    {
                        return mainPlayer.stats.level;
                    }
                }

                return hp;
            }
        }

        /// <summary>
        /// Turns raw damage of one attack type into damage taken, using defense / (defense +
        /// DEFENSE_FACTOR) as the fraction removed. Example: 100 damage against 200 defense gives
        /// 100 - 50 = 50. Negative defense raises damage: -100 defense makes the fraction -1, so
        /// 100 becomes 200.
        /// </summary>
        public float GetAdjustedDamage(float damage, int damageType)
        {
            float defense = 0.0f;
            // Defense comes from the single-argument GetDefense. That overload never doubles for
            // Protect, so the doubling for Protect is done here instead.
            switch (damageType)
            {
                case CharStats.ATK_PHYS:
                    defense = this.GetDefense(CharStats.DEF_BLUNT);
                    break;
                case CharStats.ATK_FIRE:
                    defense = this.GetDefense(CharStats.DEF_FIRE);
                    break;
                case CharStats.ATK_LIT:
                    defense = this.GetDefense(CharStats.DEF_LIT);
                    break;
                case CharStats.ATK_BLADED:
                    defense = this.GetDefense(CharStats.DEF_BLADED);
                    break;
                case CharStats.ATK_POISON:
                    defense = this.GetDefense(CharStats.DEF_POISON);
                    break;
                case CharStats.ATK_HOLY:
                    defense = this.GetDefense(CharStats.DEF_HOLY);
                    break;
                case CharStats.ATK_DARK:
                    defense = this.GetDefense(CharStats.DEF_DARK);
                    break;
            }
            // Protect counts only while equipment is active. Since an NPC's active flag is
            // whatever its equipment holds, this check covers NPCs too.
            if (this.c.equipment.active && this.c.buffs.GetProtect())
            {
                defense *= 2.0f;
            }

            // Bloodied removes positive defense; holy damage ignores bloodied
            if (this.c.buffs.GetBloodied() && damageType != CharStats.ATK_HOLY)
            {
                // Bloodied sets positive defense to zero but leaves negative defense in place, so
                // a weakness still applies.
                if (defense > 0)
                {
                    defense = 0.0f;
                }

                // Outside enhanced mode the raw damage also rises by 25% before defense is
                // applied. Example: 100 becomes 125.
                if (!GameModeMgr.IsGameEnhanced())
                {
                    // Bloodied characters take more damage outside enhanced mode
                    damage = damage * 1.25f;
                }
            }

            float dmgAdjust = 0.0f;
            // With defense 0 the fraction is 0 and the damage is returned unchanged.
            dmgAdjust = defense / (defense + CharStats.DEFENSE_FACTOR);

            return damage - (damage * dmgAdjust);
        }

        /// <summary>
        /// Player defense with equippability judged by the PlayerStats passed in rather than the
        /// character's own player. Unlike the single-argument overload, it halves stat 7 before
        /// adding rings, applies the will buff, and doubles for Protect itself. An NPC gets 0 here,
        /// because only the player branch adds anything.
        /// </summary>
        public float GetDefense(int stat, PlayerStats stats)
        {
            float def = 0.0f;
            if (this.c.playerIdx > -1)
            {
                if (this.c.equipment.active)
                {
                    Player player = this.c.GetPlayer();

                    // A slot counts only if its catalog index lies inside the armor category (2),
                    // it points at an inventory entry, and Equippable returns 2. The value then
                    // comes from the inventory item, so per-item properties such as upgrades go
                    // through InvLoot.GetValue.
                    if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.helm.invIdx > -1 && stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx], -1) == 2)
                    {
                        def += player.playerInv.inventory[this.c.equipment.helm.invIdx].GetValue(stat, player);
                    }

                    if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.armor.invIdx > -1 && stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx], -1) == 2)
                    {
                        def += player.playerInv.inventory[this.c.equipment.armor.invIdx].GetValue(stat, player);
                    }

                    if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.gloves.invIdx > -1  && stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx], -1) == 2)
                    {
                        def += player.playerInv.inventory[this.c.equipment.gloves.invIdx].GetValue(stat, player);
                    }

                    if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.boots.invIdx > -1 && stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx], -1) == 2)
                    {
                        def += player.playerInv.inventory[this.c.equipment.boots.invIdx].GetValue(stat, player);
                    }

                    // The level bonus is added before the stat 7 halving below, and it is 0 for
                    // stat 7.
                    def += this.GetPlayerLevelDefenseBonus(player, stat);

                    // Halving happens before ring defense is added, so ring bonuses for stat 7
                    // keep their full value.
                    if (stat == 7)
                    {
                        // Only allow armor to reduce poise damage by 50%
                        def *= 0.5f;
                    }

                    // Apply ring def before willbuff is applied here
                    def += this.GetRingDefense(stat);

                    // The will buff multiplies only in enhanced mode and only stat 7, after rings
                    // are included. Example: armor 30 halved to 15, plus a 10 ring, gives 25, then
                    // 37.5.
                    if (this.c.buffs.GetWillBuff() > 0 && GameModeMgr.IsGameEnhanced() && stat == 7)
                    {
                        // Willbuff increases poise generation (aka decreases poise reduction from damage)
                        def *= 1.5f;
                    }
                }

                // Buff defense is added even when equipment is inactive. Blunt, bladed and poison
                // share buff slot 23, and the elemental types share slot 24.
                switch (stat)
                {
                    case CharStats.DEF_BLUNT:
                    case CharStats.DEF_BLADED:
                    case CharStats.DEF_POISON:
                        // Golden buff adds a full DEFENSE_FACTOR to these three types, which by
                        // itself halves damage of those kinds.
                        def += this.c.buffs.GetPhysDefBuff(23);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            if (GameModeMgr.IsGameEnhanced() && stat != CharStats.DEF_POISON && this.c.playerIdx > -1)
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                            else
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                        }
                        break;
                    case CharStats.DEF_FIRE:
                    case CharStats.DEF_LIT:
                    case CharStats.DEF_HOLY:
                    case CharStats.DEF_DARK:
                        // Elemental types get a smaller flat 100 from the golden buff. That alone
                        // removes one third of the damage, since 100 / 300 = 1/3.
                        def += this.c.buffs.GetPhysDefBuff(24);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            def += 100f;
                        }
                        break;
                }
                // Protect doubles the whole total, buffs included, for every stat except 7.
                if (this.c.buffs.GetProtect() && stat != 7)
                {
                    def *= 2;
                }
            }
            return def;
        }

        /// <summary>
        /// True when the charm in slot 2 of the current loadout is a category 3 item whose flags
        /// equal the argument. Any exception during the lookup is swallowed and gives false.
        /// </summary>
        public bool GetCharmFlag(int flag)
        {
            // The loadout is a two-dimensional array indexed by the active loadout and a slot
            // number; slot 2 holds the charm.
            int charmCatIdx = this.c.equipment.loadout[this.c.equipment.loadoutIdx, 2].catalogIdx;
            int category = this.c.equipment.loadout[this.c.equipment.loadoutIdx, 2].category;
            // Both the stored category and the catalog range are checked before indexing, so an
            // empty slot (-1) or a non-charm returns false.
            if (charmCatIdx > -1 && charmCatIdx < LootCatalog.category[3].loot.Length && category == 3)
            {
                try
                {
                    if (LootCatalog.category[3].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 2].catalogIdx].flags == flag)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        // When a charm is being replaced, the replacement's flag is used.
        public bool GetCharmFlag(int flag, Player p, InvLoot replaceLoot)
        {
            // Inventory selections 4–6 and 7–9 belong to different loadouts. If the selected slot
            // belongs to the loadout that is not active, the replacement cannot change the active
            // charm, so the current charm decides. Example: selItem 5 while loadoutIdx is 1
            // returns the current charm's result.
            int selItem = p.playerInv.selItem;
            if (selItem >= 4 && selItem <= 6)
            {
                if (this.c.equipment.loadoutIdx == 1)
                {
                    return this.GetCharmFlag(flag);
                }
            }
            else if (selItem >= 7 && selItem <= 9)
            {
                if (this.c.equipment.loadoutIdx == 0)
                {
                    return this.GetCharmFlag(flag);
                }
            }

            // replaceLoot's category and catalogIdx must index a valid catalog entry, because this
            // lookup runs before any type test.
            LootDef replaceLootDef = LootCatalog.category[replaceLoot.category].loot[replaceLoot.catalogIdx];
            // Only a category 3, type 1 replacement is treated as a charm; its own flag alone
            // decides the result.
            if (replaceLoot.category == 3 && replaceLootDef.type == 1
                && replaceLootDef.category == 3 && replaceLootDef.type == 1)
            {
                return replaceLootDef.flags == flag;
            }

            // A replacement that is not a charm leaves the equipped charm in place, so the current
            // result stands.
            return GetCharmFlag(flag);
        }

        /// <summary>
        /// True when any of the four ring slots has the flag. For a player with a positive flag,
        /// the special value of an equippable helm, armor, gloves, boots or left-hand category 1
        /// item can also match.
        /// </summary>
        public bool GetRingFlag(int flag)
        {
            // Inactive equipment reports no flag at all, for players and NPCs alike.
            if (!this.c.equipment.active)
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                if (this.c.equipment.ring[i].catalogIdx > -1 && this.c.equipment.ring[i].catalogIdx < LootCatalog.category[3].loot.Length && LootCatalog.category[3].loot[this.c.equipment.ring[i].catalogIdx].flags == flag)
                {
                    return true;
                }
            }

            // Flag 0 is checked against rings only, because armor and weapon specials are tested
            // only for positive flags.
            if (flag > 0 && this.c.playerIdx > -1)
            {
                Player player = this.c.GetPlayer();
                if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx], -1) == 2 && LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx].special == flag)
                {
                    return true;
                }

                if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx], -1) == 2 && LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx].special == flag)
                {
                    return true;
                }

                if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx], -1) == 2 && LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx].special == flag)
                {
                    return true;
                }

                if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx], -1) == 2 && LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx].special == flag)
                {
                    return true;
                }

                // Left-hand indices of 128 and above encode a category 0 item (GetEquipWeight
                // subtracts 128), so only indices below 128 that are stored as category 1 are read
                // from the category 1 catalog here.
                if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1 && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 128 && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].category == 1 && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < LootCatalog.category[1].loot.Length && player.stats.Equippable(LootCatalog.category[1].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx], -1) == 2 && LootCatalog.category[1].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx].special == flag)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Predicts GetRingFlag with replaceLoot equipped. A ring replacement (category 3, type 0)
        /// is checked against its own flag and the other rings. Any other item falls back to the
        /// current answer.
        /// </summary>
        public bool GetRingFlag(int flag, Player p, InvLoot replaceLoot)
        {
            // The replacement must index a valid catalog entry, because it is looked up before any
            // type test.
            LootDef replaceLootDef = LootCatalog.category[replaceLoot.category].loot[replaceLoot.catalogIdx];
            if (replaceLoot.category == 3 && replaceLootDef.type == 0)
            {
                if (replaceLootDef.category == 3 && replaceLootDef.type == 0 && replaceLootDef.flags == flag)
                {
                    return true;
                }

                for (int i = 0; i < 4; i++)
                {
                    // Ring slot i matches inventory selection i + 16. That slot is skipped because
                    // the replacement takes it. Rings with the same catalog index as the
                    // replacement are skipped too, so a duplicate cannot count twice. In this
                    // branch armor and weapon specials are not consulted.
                    if (i != p.playerInv.selItem - 16 && this.c.equipment.ring[i].catalogIdx != replaceLoot.catalogIdx && this.c.equipment.ring[i].catalogIdx > -1 && this.c.equipment.ring[i].catalogIdx < LootCatalog.category[3].loot.Length && LootCatalog.category[3].loot[this.c.equipment.ring[i].catalogIdx].flags == flag)
                    {
                        return true;
                    }
                }
            }
            else if (this.GetRingFlag(flag)) // replacing non-ring
            {
                // When the replacement is not a ring, every ring stays equipped, so the full
                // current check, armor specials included, gives the result.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sums ring defense for one stat over all four slots. Empty or out-of-range slots add
        /// nothing. The equipment's active flag is not checked here; the callers check it.
        /// </summary>
        private float GetRingDefense(int stat)
        {
            float def = 0.0f;
            for (int i = 0; i < 4; i++)
            {
                if (this.c.equipment.ring[i].catalogIdx > -1 && this.c.equipment.ring[i].catalogIdx < LootCatalog.category[3].loot.Length)
                {
                    LootDef lDef = LootCatalog.category[3].loot[this.c.equipment.ring[i].catalogIdx];
                    // Each matching ring adds 50 for the normal defense types and 10 for stat 7,
                    // as set in GetRingDefense(int, LootDef).
                    def += this.GetRingDefense(stat, lDef);

                    // Cap ring poise bonus
                    if (stat == 7 && def > 10)
                    {
                        // The running total for stat 7 is clamped to 10 after each ring, so two
                        // stat 7 rings still give 10 rather than 20.
                        def = 10;
                    }
                }
            }
            return def;
        }

        /// <summary>
        /// Rolls one drop for a player. The player's drop rate goes through the same curve as
        /// defense and then scales the percentage chance. Example: drop rate 200 and chance 40
        /// gives a 0.5 * 0.4 = 0.2 probability. DebugMgr.autoDrops forces success, but only when a
        /// player exists; otherwise the result is false.
        /// </summary>
        public bool GetDropSuccess(float chance)
        {
            Player player = this.c.GetPlayer();
            if (player != null)
            {

                float dropStat = player.stats.GetDropRate();
                // Rand.CoinToss runs before the debug flag is read, so a roll happens either way.
                return Rand.CoinToss((dropStat / (dropStat + CharStats.DEFENSE_FACTOR)) * (chance / 100.0f)) || DebugMgr.autoDrops;
            }
            return false;
        }

        /// <summary>
        /// Defense a single ring gives for one stat, found by matching its flags value.
        /// </summary>
        private float GetRingDefense(int stat, LootDef lDef)
        {
            float def = 0.0f;
            // The flag-to-stat table is blunt 0, lit 1, fire 2, poison 3, bladed 4, holy 5, dark
            // 6. Each match gives 50, and flag 13 gives 10 to stat 7. Any other pairing adds 0.
            switch (stat)
            {
                case CharStats.DEF_BLUNT:
                    if (lDef.flags == 0)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_LIT:
                    if (lDef.flags == 1)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_FIRE:
                    if (lDef.flags == 2)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_POISON:
                    if (lDef.flags == 3)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_BLADED:
                    if (lDef.flags == 4)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_HOLY:
                    if (lDef.flags == 5)
                    {
                        def += 50;
                    }
                    break;
                case CharStats.DEF_DARK:
                    if (lDef.flags == 6)
                    {
                        def += 50;
                    }
                    break;
                // Stat 7 uses a smaller per-ring amount, and the caller caps its total at 10.
                case 7:
                    if (lDef.flags == 13)
                    {
                        def += 10;
                    }
                    break;
            }
            return def;
        }

        /// <summary>
        /// Defense used by GetAdjustedDamage, GetBlockAdjustedDamage and GetPoisonBuildupDefense. A
        /// player sums equippable armor, ring defense, the level bonus and buff defense. Protect
        /// doubling and stat 7 halving are not applied here. An NPC returns the catalog value for
        /// the seven named stats and 0 for any other stat.
        /// </summary>
        public float GetDefense(int stat)
        {
            float def = 0.0f;
            // Player
            if (this.c.playerIdx > -1)
            {
                // Calculate armor from equipment loadout
                if (this.c.equipment.active)
                {
                    Player player = this.c.GetPlayer();
                    if (player != null)
                    {
                        // Armor counts only when its inventory index is valid and Equippable
                        // returns 2, so gear the player cannot equip adds nothing.
                        if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.helm.invIdx > -1 && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx], -1) == 2)
                        {
                            def += player.playerInv.inventory[this.c.equipment.helm.invIdx].GetValue(stat, player);
                        }

                        if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.armor.invIdx > -1 && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx], -1) == 2)
                        {
                            def += player.playerInv.inventory[this.c.equipment.armor.invIdx].GetValue(stat, player);
                        }

                        if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.gloves.invIdx > -1 && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx], -1) == 2)
                        {
                            def += player.playerInv.inventory[this.c.equipment.gloves.invIdx].GetValue(stat, player);
                        }
                        
                        if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.boots.invIdx > -1 && player.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx], -1) == 2)
                        {
                            def += player.playerInv.inventory[this.c.equipment.boots.invIdx].GetValue(stat, player);
                        }

                        // Ring defense and the level bonus are skipped when the player lookup
                        // returns null, leaving only buff defense.
                        def += this.GetRingDefense(stat);
                        def += this.GetPlayerLevelDefenseBonus(player, stat);
                    }

                }

                // Calculate defense from buffs
                switch (stat)
                {
                    // Buff defense applies even with inactive equipment. It uses buff slot 23 for
                    // blunt, bladed and poison, and slot 24 for the elemental types.
                    case CharStats.DEF_BLUNT:
                    case CharStats.DEF_BLADED:
                    case CharStats.DEF_POISON:
                        def += this.c.buffs.GetPhysDefBuff(23);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            if (GameModeMgr.IsGameEnhanced() && stat != CharStats.DEF_POISON)
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                            else
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                        }
                        break;
                    case CharStats.DEF_FIRE:
                    case CharStats.DEF_LIT:
                    case CharStats.DEF_HOLY:
                    case CharStats.DEF_DARK:
                        def += this.c.buffs.GetPhysDefBuff(24);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            def += 100.0f;
                        }
                        break;
                }
            }
            else // NPC
            {
                // The NPC branch returns directly. For stat 7 or an unknown stat it falls through
                // to the final return and gives 0.
                MonsterDef catalogEntry = MonsterCatalog.catalog[this.c.monsterIdx];
                switch (stat)
                {
                    case CharStats.DEF_BLUNT:
                        return catalogEntry.defense;
                    case CharStats.DEF_FIRE:
                        return catalogEntry.fireDef;
                    case CharStats.DEF_LIT:
                        return catalogEntry.litDef;
                    case CharStats.DEF_POISON:
                        return catalogEntry.poisonDef;
                    case CharStats.DEF_BLADED:
                        return catalogEntry.bladedDef;
                    case CharStats.DEF_HOLY:
                        return catalogEntry.holyDef;
                    case CharStats.DEF_DARK:
                        return catalogEntry.darkDef;
                }
            }
            // Also reached for a player with no equipment and no buffs, which gives 0.
            return def;
        }

        // In this case, we use weapons and charms of the intended replace slots as stat values
        public float GetDefense(int stat, Player p, InvLoot replaceLoot)
        {
            // Preview of defense with replaceLoot equipped. The replacement must index a valid
            // catalog entry.
            LootDef replaceLootDef = LootCatalog.category[replaceLoot.category].loot[replaceLoot.catalogIdx];

            float def = 0.0f;
            // Player
            if (this.c.playerIdx > -1)
            {
                // Calculate armor from equipment loadout
                if (this.c.equipment.active)
                {
                    // Armor type 0 takes the helm slot, and types 1, 2 and 3 take armor, gloves
                    // and boots in the branches below. A replacement that fails Equippable adds
                    // nothing, and the current piece in that slot is not counted instead.
                    if (replaceLoot.category == 2 && replaceLootDef.type == 0)
                    {
                        if (p.stats.Equippable(replaceLootDef, -1) == 2)
                        {
                            def += replaceLoot.GetValue(stat, p);
                        }
                    }
                    else if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.helm.invIdx > -1 && p.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx], -1) == 2)
                    {
                        def += p.playerInv.inventory[this.c.equipment.helm.invIdx].GetValue(stat, p);
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 1)
                    {
                        if (p.stats.Equippable(replaceLootDef, -1) == 2)
                        {
                            def += replaceLoot.GetValue(stat, p);
                        }
                    }
                    else if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.armor.invIdx > -1 && p.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx], -1) == 2)
                    {
                        def += p.playerInv.inventory[this.c.equipment.armor.invIdx].GetValue(stat, p);
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 2)
                    {
                        if (p.stats.Equippable(replaceLootDef, -1) == 2)
                        {
                            def += replaceLoot.GetValue(stat, p);
                        }
                    }
                    else if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.gloves.invIdx > -1 && p.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx], -1) == 2)
                    {
                        def += p.playerInv.inventory[this.c.equipment.gloves.invIdx].GetValue(stat, p);
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 3)
                    {
                        if (p.stats.Equippable(replaceLootDef, -1) == 2)
                        {
                            def += replaceLoot.GetValue(stat, p);
                        }
                    }
                    else if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length && this.c.equipment.boots.invIdx > -1 && p.stats.Equippable(LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx], -1) == 2)
                    {
                        def += p.playerInv.inventory[this.c.equipment.boots.invIdx].GetValue(stat, p);
                    }

                    // Halving comes before rings, matching the PlayerStats overload, so ring
                    // bonuses for stat 7 keep their full value.
                    if (stat == 7)
                    {
                        def *= 0.5f;
                    }

                    // For a ring replacement the ring totals are rebuilt here without the clamp to
                    // 10 that GetRingDefense(int) applies to stat 7.
                    if (replaceLoot.category == 3 && replaceLootDef.type == 0)
                    {
                        def += this.GetRingDefense(stat, replaceLootDef);
                        for (int i = 0; i < 4; i++)
                        {
                            // Ring slot i matches selection i + 16. That slot and any ring with
                            // the replacement's catalog index are left out, so the replacement is
                            // not counted twice.
                            if (i != p.playerInv.selItem - 16 && this.c.equipment.ring[i].catalogIdx != replaceLoot.catalogIdx && this.c.equipment.ring[i].catalogIdx > -1 && this.c.equipment.ring[i].catalogIdx < LootCatalog.category[3].loot.Length)
                            {
                                def += this.GetRingDefense(stat, LootCatalog.category[3].loot[this.c.equipment.ring[i].catalogIdx]);
                            }
                        }
                    }
                    else
                    {
                        def += this.GetRingDefense(stat);
                    }

                    // The will buff multiplies the stat 7 total after rings, in enhanced mode
                    // only.
                    if (this.c.buffs.GetWillBuff() > 0 && GameModeMgr.IsGameEnhanced() && stat == 7)
                    {
                        def *= 1.5f;
                    }
                }

                // Calculate defense from buffs
                def += this.GetPlayerLevelDefenseBonus(p, stat);
                // The level bonus above is added here even when equipment is inactive, and before
                // buffs. The other GetDefense overloads add it only inside the active-equipment
                // block.
                switch (stat)
                {
                    case CharStats.DEF_BLUNT:
                    case CharStats.DEF_BLADED:
                    case CharStats.DEF_POISON:
                        def += this.c.buffs.GetPhysDefBuff(23);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            if (GameModeMgr.IsGameEnhanced() && stat != CharStats.DEF_POISON)
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                            else
                            {
                                def += (CharStats.DEFENSE_FACTOR);
                            }
                        }
                        break;
                    case CharStats.DEF_FIRE:
                    case CharStats.DEF_LIT:
                    case CharStats.DEF_HOLY:
                    case CharStats.DEF_DARK:
                        def += this.c.buffs.GetPhysDefBuff(24);
                        if (this.c.buffs.GetGoldenBuff())
                        {
                            def += 100.0f;
                        }
                        break;
                }

                // Protect doubling is part of this preview, so it is comparable with the
                // PlayerStats overload but not with the single-argument one.
                if (this.c.buffs.GetProtect() && stat != 7)
                {
                    def *= 2;
                }
            }
            else // NPC
            {
                MonsterDef catalogEntry = MonsterCatalog.catalog[this.c.monsterIdx];
                switch (stat)
                {
                    case CharStats.DEF_BLUNT:
                        return catalogEntry.defense;
                    case CharStats.DEF_FIRE:
                        return catalogEntry.fireDef;
                    case CharStats.DEF_LIT:
                        return catalogEntry.litDef;
                    case CharStats.DEF_POISON:
                        return catalogEntry.poisonDef;
                    case CharStats.DEF_BLADED:
                        return catalogEntry.bladedDef;
                    case CharStats.DEF_HOLY:
                        return catalogEntry.holyDef;
                    case CharStats.DEF_DARK:
                        return catalogEntry.darkDef;
                }
            }
            return def;
        }

        /// <summary>
        /// Damage left after a block. The result is dmg * (1 - block), with block as a fraction in
        /// [0, 1] for a shield. Two-handed, empty left hand, left item type 4, or a loadout without
        /// sword and shield gives 0.5. A player with inactive equipment keeps block 1.0 and so
        /// takes 0.
        /// </summary>
        public float GetBlockAdjustedDamage(float dmg, int stat)
        {
            float block = 1.0f;
            if (this.c.playerIdx > -1)
            {
                Player player = this.c.GetPlayer();
                if (this.c.equipment.active)
                {
                    // Without a sword-and-shield loadout, the else branch further down always
                    // blocks half.
                    if (this.c.equipment.HasSwordShieldLoadout())
                    {
                        // Left-hand indices of 128 or more encode a category 0 item, so only
                        // indices below 128 are read as category 1 shields.
                        if (this.c.equipment.twoHanded[this.c.equipment.loadoutIdx] || this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 0)
                        {
                            block = 0.5f;
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1 && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 128)
                        {

                            InvLoot leftLoot = player.playerInv.inventory[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].invIdx];
                            // A left-hand category 1 item of type 4 gets the fixed 50% rather than
                            // a computed block.
                            if (LootCatalog.category[1].loot[leftLoot.catalogIdx].type == 4)
                            {
                                block = 0.5f;
                            }
                            else
                            {
                                // blockVal always takes the blunt defense, whatever the attack
                                // type. The attack type chooses only which item value, 2 to 8, is
                                // added to block.
                                float blockVal = 0.0f;
                                switch (stat)
                                {
                                    case CharStats.ATK_PHYS:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(2, player);
                                        break;
                                    case CharStats.ATK_FIRE:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(3, player);
                                        break;
                                    case CharStats.ATK_LIT:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(4, player);
                                        break;
                                    case CharStats.ATK_BLADED:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(5, player);
                                        break;
                                    case CharStats.ATK_POISON:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(6, player);
                                        break;
                                    case CharStats.ATK_HOLY:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(7, player);
                                        break;
                                    case CharStats.ATK_DARK:
                                        blockVal = GetDefense(CharStats.DEF_BLUNT);
                                        block += leftLoot.GetValue(8, player);
                                        break;
                                }
                                // Converts to a fraction. block starts at 1.0, so an item value of
                                // 60 gives (1 + 60) / 100 = 0.61.
                                block /= 100.0f;
                                if (GameModeMgr.IsGameEnhanced())
                                {
                                    // bidirectional transform to adjust damage reduction so more is less past 100%
                                    float neg = block > 0 ? 1 : -1;
                                    // neg holds the sign, so the transform below works on the
                                    // magnitude and then restores the sign of the adjusted value.
                                    block *= neg;
                                    // Maps the fraction onto the defense scale: 0.61 gives 0.61 *
                                    // 200 / 0.39 ≈ 312.8. Adding blunt defense and applying the
                                    // defense curve then lowers the gain from each extra point as
                                    // block rises. With 50 defense, 362.8 / 562.8 ≈ 0.645.
                                    float adjustedBlock = (block * CharStats.DEFENSE_FACTOR) / (1 - block) * neg;
                                    block = (adjustedBlock + blockVal) / (adjustedBlock + blockVal + CharStats.DEFENSE_FACTOR);
                                }
                                // The clamp keeps the final multiplier between 0 and 1, so a block
                                // never heals or adds damage.
                                if (block > 1) { block = 1f; }
                                if (block < 0) { block = 0f; }
                            }
                        }
                    }
                    else
                    {
                        // Every loadout without sword and shield blocks a fixed half.
                        block = 0.5f;
                    }
                }
            }
            else
            {
                // NPC
                MonsterDef mDef = MonsterCatalog.catalog[this.c.monsterIdx];
                // An NPC is compared against DEF_BLUNT (0), which has the same value as ATK_PHYS.
                // Physical hits use the catalog's blockDmgReduce, and every other type uses
                // blockMagReduce, both as percentages.
                if (stat == CharStats.DEF_BLUNT)
                {
                    block = (float)mDef.blockDmgReduce / 100.0f;
                }
                else
                {
                    block = (float)mDef.blockMagReduce / 100.0f;
                }
            }
            // Example: 80 damage at block 0.645 leaves about 28.4.
            return dmg * (1.0f - block);
        }

        /// <summary>
        /// Fraction of poise damage taken while blocking. The shield's block fraction is pushed
        /// toward 1 by the character's max poise. An NPC uses the catalog's blockReduce percentage
        /// directly.
        /// </summary>
        public float GetShieldAdjustedPoise()
        {
            float block = 1.0f;
            // Player
            if (this.c.playerIdx > -1)
            {
                if (this.c.equipment.active)
                {
                    // As in GetBlockAdjustedDamage, a loadout without sword and shield, a
                    // two-handed weapon or an empty left hand gives 0.5.
                    if (this.c.equipment.HasSwordShieldLoadout())
                    {
                        if (this.c.equipment.twoHanded[this.c.equipment.loadoutIdx] || this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 0)
                        {
                            block = 0.5f;
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1 && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 128)
                        {
                            Player player = this.c.GetPlayer();
                            InvLoot leftLoot = player.playerInv.inventory[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].invIdx];
                            // Enhanced mode reads the catalog's base value 0 directly. Normal mode
                            // uses the inventory item's GetValue, which can differ per item.
                            if (GameModeMgr.IsGameEnhanced())
                            {
                                // Shield damage and poise reduction merged 
                                block = LootCatalog.category[1].loot[leftLoot.catalogIdx].values[0] / 100.0f;
                            }
                            else
                            {
                                block = leftLoot.GetValue(0, player) / 100.0f;
                            }

                            // This bonus is read from the main player, not this character's
                            // player. It closes 10% of the remaining gap: 0.6 becomes 0.64.
                            if (PlayerMgr.GetMainPlayer().sanctuaryBonus[8])
                            {
                                block += ((1.0f - block) * 0.1f);
                            }
                            if (block > 1) { block = 1f; }
                            if (block < 0) { block = 0f; }
                        }
                    }
                    else
                    {
                        block = 0.5f;
                    }
                }

                // Adjust poise reduction so more $poise is less reduction (+bonus)
                if (GameModeMgr.IsGameEnhanced())
                {
                    // Enhanced curve. block 0.5 maps to 0.5 * 40 / 0.5 = 40, and with 40 poise (40
                    // + 40) / (40 + 40 + 40) ≈ 0.667, so about 0.333 of the poise damage is taken.
                    float poise = this.c.stats.GetMaxPoise();
                    float adjustedBlock = (block * CharStats.ARMOR_POISE_BLOCK_FACTOR) / (1 - block);
                    block = (adjustedBlock + poise) / (adjustedBlock + poise + CharStats.ARMOR_POISE_BLOCK_FACTOR);
                }
                else
                {
                    // Normal curve. 40 poise gives poiseMod 0.5, so block 0.5 rises to 0.75 and
                    // 0.25 of the poise damage is taken. Zero poise leaves block unchanged.
                    float poise = this.c.stats.GetMaxPoise();
                    float poiseMod = poise / (poise + CharStats.ARMOR_POISE_BLOCK_FACTOR);
                    block = block + ((1.0f - block) * poiseMod);
                }
                
            }
            else // NPC
            {
                // NPCs ignore poise here and use only the catalog percentage.
                block = (float)MonsterCatalog.catalog[this.c.monsterIdx].blockReduce / 100.0f;
            }
            return 1.0f - block;
        }

        /// <summary>
        /// Player max poise is the sum of value 7 of each worn armor piece, plus 20 when
        /// GetRingFlag(13) holds, then halved. In enhanced mode the will buff multiplies it by 1.5.
        /// Armor here is not filtered by Equippable. Example: pieces totalling 60 with the ring
        /// give (60 + 20) * 0.5 = 40, and 60 with the will buff.
        /// </summary>
        public float GetMaxPoise()
        {
            float maxPoise = 0.0f;
            // Player
            if (this.c.playerIdx > -1)
            {
                if (this.c.equipment.active)
                {
                    if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        maxPoise += LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx].values[7];
                    }
                    if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        maxPoise += LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx].values[7];
                    }
                    if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        maxPoise += LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx].values[7];
                    }
                    if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        maxPoise += LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx].values[7];
                    }
                    // GetRingFlag also matches armor and left-hand specials, so the +20 can come
                    // from gear other than a ring.
                    if(this.GetRingFlag(13))
                    {
                        maxPoise += 20;
                    }
                }
                // Halving and the will buff apply even with inactive equipment, where the sum is
                // 0.
                maxPoise *= 0.5f;
                if(this.c.buffs.GetWillBuff() > 0 && GameModeMgr.IsGameEnhanced())
                {
                    maxPoise *= 1.5f;
                }
            }
            else // NPC
            {
                MonsterDef mDef = MonsterCatalog.catalog[this.c.monsterIdx];
                // A coop session raises NPC poise by half, in line with the coop HP factor.
                if(GameStateManager.coopPlayerIdx > -1)
                {
                    return mDef.poise * 1.5f;
                }
                else
                {
                    return mDef.poise;    
                }
                
            
            }
            
            return maxPoise;
        }

        /// <summary>
        /// Full player SP from PlayerStats, ignoring spCapDmg. A character with no player gets 100.
        /// </summary>
        public float GetSanctuaryMaxSP()
        {
            Player player = this.c.GetPlayer();
            if (player != null)
            {
                return player.stats.GetSP();
            }
            return 100.0f;
        }

        /// <summary>
        /// Minimum SP needed to cast, as a fraction of full SP. With 100 SP: 50 by default, 33.3
        /// with ring flag 11, 25 with flag 20, and 0 when both are present. Flag 11 wins when only
        /// one check is reached first.
        /// </summary>
        public float GetCastMin()
        {
            float maxSP = this.GetSanctuaryMaxSP();
            if (this.c.stats.GetRingFlag(11) && this.c.stats.GetRingFlag(20)) { return 0; }

            float costReduce = 2;
            if (this.c.stats.GetRingFlag(11)) { costReduce = 3; }
            else if (this.c.stats.GetRingFlag(20)) { costReduce = 4; }
           
            return maxSP / costReduce;
        }

        /// <summary>
        /// Casting is allowed only when full SP minus the SP cap damage is strictly above the
        /// minimum. Example: 100 SP with 40 cap damage leaves 60, which is above 50.
        /// </summary>
        public bool GetCanCast()
        {
            return this.c.stats.GetSanctuaryMaxSP() - this.c.spCapDmg > this.GetCastMin();
        }

        /// <summary>
        /// Player max SP subtracts spCapDmg divided by a reduction factor. Ring flag 35 raises the
        /// factor to 2, and flag 20 multiplies it by 1.5, so both give 3. Example: 100 SP with 30
        /// cap damage and both flags gives 100 - 10 = 90. An NPC uses catalog stamina.
        /// </summary>
        public float GetMaxSP()
        {
            if (this.c.playerIdx > -1)
            {
                // God mode clears the stored cap damage in place, so the change persists after the
                // debug flag is turned off.
                if (DebugMgr.godMode)
                {
                    this.c.spCapDmg = 0.0f;
                }

                float maxSP = this.c.GetPlayer().stats.GetSP();
                float reduce = 1.0f;
                if(this.c.stats.GetRingFlag(35))
                {
                    reduce += 1.0f;
                }
                
                if(this.c.stats.GetRingFlag(20))
                {
                    reduce *= 1.5f;
                }

                // Division binds tighter than subtraction, so only the cap damage is reduced, not
                // the whole SP value.
                return maxSP - this.c.spCapDmg / reduce;
            }
            MonsterDef catalogEntry = MonsterCatalog.catalog[this.c.monsterIdx];
            return catalogEntry.stamina;
        }

        /// <summary>
        /// Player max MP comes from PlayerStats. An NPC returns its catalog stamina, the same value
        /// GetMaxSP gives it.
        /// </summary>
        public float GetMaxMP()
        {
            if (this.c.playerIdx > -1)
            {
                return this.c.GetPlayer().stats.GetMP();
            }
            MonsterDef catalogEntry = MonsterCatalog.catalog[this.c.monsterIdx];
            return catalogEntry.stamina;
        }

        /// <summary>
        /// Weight of the active equipment: the four armor pieces, the left hand (only with a
        /// sword-and-shield loadout) and the right-hand weapon in loadout slot 0. Non-players
        /// return 0. Any exception is swallowed and also gives 0.
        /// </summary>
        internal float GetEquipWeight()
        {
            try
            {
                float equipWeight = 0;
                if (this.c.playerIdx > -1)
                {
                    if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx].weight;
                    }

                    if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx].weight;
                    }

                    if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx].weight;
                    }

                    if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx].weight;
                    }

                    if (this.c.equipment.HasSwordShieldLoadout())
                    {
                        // The left-hand index is read as category 1 when it is below 128 and the
                        // stored category is not 4. An index of 128 or more names a category 0
                        // item at index - 128. Example: 130 reads category 0 entry 2.
                        if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 128
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < LootCatalog.category[1].loot.Length
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].category != 4)
                        {
                            equipWeight += LootCatalog.category[1].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx].weight;
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx >= 128
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length)
                        {
                            equipWeight += LootCatalog.category[0].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx - 128].weight;
                        }
                    }
                    // The right-hand slot is counted whatever the loadout type, and only
                    // range-checked against the category 0 catalog.
                    if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx > -1
                        && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length)
                    {
                        equipWeight += LootCatalog.category[0].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx].weight;
                    }
                }

                return equipWeight;
            }
            catch
            {

            }
            // Reached only after an exception, so a failed lookup reports no weight rather than a
            // partial sum.
            return 0;
        }

        /// <summary>
        /// Preview of equip weight with replaceLoot worn. Armor matches a slot by type (0 helm to 3
        /// boots). A weapon or shield replaces a hand slot only when the selected inventory slot
        /// belongs to the active loadout. As in the other overload, any exception gives 0.
        /// </summary>
        internal float GetEquipWeight(Player p, InvLoot replaceLoot)
        {
            try
            {
                LootDef replaceLootDef = LootCatalog.category[replaceLoot.category].loot[replaceLoot.catalogIdx];
                float equipWeight = 0;
                if (this.c.playerIdx > -1)
                {
                    if (replaceLoot.category == 2 && replaceLootDef.type == 0)
                    {
                        equipWeight += replaceLootDef.weight;
                    }
                    else if (this.c.equipment.helm.catalogIdx > -1 && this.c.equipment.helm.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.helm.catalogIdx].weight;
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 1)
                    {
                        equipWeight += replaceLootDef.weight;
                    }
                    else if (this.c.equipment.armor.catalogIdx > -1 && this.c.equipment.armor.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.armor.catalogIdx].weight;
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 2)
                    {
                        equipWeight += replaceLootDef.weight;
                    }
                    else if (this.c.equipment.gloves.catalogIdx > -1 && this.c.equipment.gloves.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.gloves.catalogIdx].weight;
                    }

                    if (replaceLoot.category == 2 && replaceLootDef.type == 3)
                    {
                        equipWeight += replaceLootDef.weight;
                    }
                    else if (this.c.equipment.boots.catalogIdx > -1 && this.c.equipment.boots.catalogIdx < LootCatalog.category[2].loot.Length)
                    {
                        equipWeight += LootCatalog.category[2].loot[this.c.equipment.boots.catalogIdx].weight;
                    }

                    // Selections 7–9 belong to loadout 1 and all others to loadout 0. A weapon
                    // replacement is counted only when this matches loadoutIdx.
                    int invSlotIdx = p.playerInv.selItem >= 7 && p.playerInv.selItem <= 9 ? 1 : 0;

                    // Records whether the left hand was counted in the sword-and-shield block, so
                    // the later left-hand pass does not add it again.
                    bool weaponCounted = false;
                    if (this.c.equipment.HasSwordShieldLoadout())
                    {
                        // A category 1 replacement goes into the left hand. So does a category 0
                        // item of type 9, 16 or 14, in the next branch.
                        if (replaceLoot.category == 1 && this.c.equipment.loadoutIdx == invSlotIdx)
                        {
                            equipWeight += replaceLootDef.weight;
                            weaponCounted = true;
                        }
                        else if (replaceLoot.category == 0
                            && (replaceLootDef.type == 9 || replaceLootDef.type == 16 || replaceLootDef.type == 14)
                            && this.c.equipment.loadoutIdx == invSlotIdx)
                        {
                            equipWeight += replaceLootDef.weight;
                            weaponCounted = true;
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < 128
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < LootCatalog.category[1].loot.Length)
                        {
                            equipWeight += LootCatalog.category[1].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx].weight;
                            weaponCounted = true;
                        }
                    }
                    // Category 0 items of any other type replace the right-hand weapon. Otherwise
                    // the current right-hand weapon is counted.
                    if (replaceLoot.category == 0 && replaceLootDef.type != 9
                        && replaceLootDef.type != 16 && replaceLootDef.type != 14
                        && this.c.equipment.loadoutIdx == invSlotIdx)
                    {
                        equipWeight += replaceLootDef.weight;
                    }
                    else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx > -1
                        && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length)
                    {
                        equipWeight += LootCatalog.category[0].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 0].catalogIdx].weight;
                    }

                    // A category 4 replacement skips the second left-hand pass entirely, so no
                    // left-hand weight is added here for it.
                    if (replaceLoot.category != 4)
                    {
                        if (replaceLoot.category == 0
                            && (replaceLootDef.type == 9 || replaceLootDef.type == 16 || replaceLootDef.type == 14)
                            && this.c.equipment.loadoutIdx == invSlotIdx && !weaponCounted)
                        {
                            equipWeight += replaceLootDef.weight;
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx >= 128 && !weaponCounted)
                        {
                            // A left-hand index of 128 or more is read from category 0 at index -
                            // 128, and only if the sword-and-shield block did not already count a
                            // left item.
                            if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length)
                            {
                                equipWeight += LootCatalog.category[0].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx - 128].weight;
                            }
                        }
                        else if (this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx > -1 && !weaponCounted
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].category == 1
                            && this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx < LootCatalog.category[1].loot.Length)
                        {
                            equipWeight += LootCatalog.category[1].loot[this.c.equipment.loadout[this.c.equipment.loadoutIdx, 1].catalogIdx].weight;
                        }
                    }
                }

                return equipWeight;
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// The limit comes from the player's stats, which receive the replacement item and may
        /// account for it. Non-players get a fixed 30.
        /// </summary>
        public float GetMaxEquipWeight(InvLoot replaceLoot)
        {
            if (this.c.playerIdx > -1)
            {
                return this.c.GetPlayer().stats.GetMaxEquipWeight(replaceLoot);
            }

            // Non-players weigh 0 in GetEquipWeight, so with this limit they always land in
            // WEIGHT_LIGHT.
            return 30;
        }

        /// <summary>
        /// Classifies current weight against the limit by quarters. With a limit of 40: up to 10 is
        /// light, 20 mid, 30 mid-heavy and 40 heavy. Above that a player is overburdened and an NPC
        /// stays heavy. replaceLoot reaches only the limit; the weight itself is the current
        /// equipment's.
        /// </summary>
        internal int GetWeightClass(InvLoot replaceLoot = null)
        {
            // Each comparison uses <=, so a weight exactly on a boundary falls into the lighter
            // class: 10 of 40 is light.
            float wPerc = this.GetEquipWeight();
            float maxWeight = this.GetMaxEquipWeight(replaceLoot);

            if (wPerc <= maxWeight * 0.25f) { return CharStats.WEIGHT_LIGHT; }
            else if (wPerc <= maxWeight * 0.5f) { return CharStats.WEIGHT_MID; }
            else if (wPerc <= maxWeight * 0.75f) { return CharStats.WEIGHT_MID_HEAVY; }
            else if (wPerc <= maxWeight) { return CharStats.WEIGHT_HEAVY; }
            else if (this.c.playerIdx < 0) { return CharStats.WEIGHT_HEAVY; }
            return CharStats.WEIGHT_OVERBURDENED;
        }

        /// <summary>
        /// Same quarter thresholds as the other overload, with both weight and limit taken from the
        /// replacement preview. There is no NPC exception here, so anything over the limit is
        /// overburdened.
        /// </summary>
        internal int GetWeightClass(Player p, InvLoot replaceLoot)
        {
            float wPerc = this.GetEquipWeight(p, replaceLoot);
            float maxWeight = this.GetMaxEquipWeight(replaceLoot);

            if (wPerc <= maxWeight * 0.25f) { return CharStats.WEIGHT_LIGHT; }
            else if (wPerc <= maxWeight * 0.5f) { return CharStats.WEIGHT_MID; }
            else if (wPerc <= maxWeight * 0.75f) { return CharStats.WEIGHT_MID_HEAVY; }
            else if (wPerc <= maxWeight) { return CharStats.WEIGHT_HEAVY; }
            return CharStats.WEIGHT_OVERBURDENED;
        }

        /// <summary>
        /// Current weight as a fraction of the limit. Example: 20 of 40 gives 0.5. The replacement
        /// affects only the limit.
        /// </summary>
        internal float GetWeightPerc(InvLoot replaceLoot)
        {
            return this.GetEquipWeight() / this.GetMaxEquipWeight(replaceLoot);
        }

        /// <summary>
        /// Plays a footstep at the character's location. A catalog entry of type 0 picks the sound
        /// from the weight class. Any other type plays its own step sound, or nothing when that
        /// name is empty.
        /// </summary>
        internal void PlayStep()
        {
            // This lookup uses monsterIdx even for players, so that index must be valid for every
            // character that steps.
            MonsterDef mDef = MonsterCatalog.catalog[this.c.monsterIdx];
            if (mDef.type == 0)
            {
                switch(this.GetWeightClass(null))
                {
                    case CharStats.WEIGHT_LIGHT:
                        Sound.Play3DSound("footstep", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_MID:
                        Sound.Play3DSound("mfootstep", this.c.loc, 0);
                        break;
                    // Mid-heavy, heavy and overburdened share the same heavy footstep.
                    case CharStats.WEIGHT_MID_HEAVY:
                        Sound.Play3DSound("hfootstep", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_HEAVY:
                        Sound.Play3DSound("hfootstep", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_OVERBURDENED:
                        Sound.Play3DSound("hfootstep", this.c.loc, 0);
                        break;
                }
            }
            else
            {
                if (mDef.stepSnd != "") { Sound.Play3DSound(mDef.stepSnd, this.c.loc, 0); }
            }
        }

        /// <summary>
        /// Movement sound picked like PlayStep. Only catalog type 0 plays anything; other types
        /// stay silent.
        /// </summary>
        internal void PlayMove()
        {
            MonsterDef mDef = MonsterCatalog.catalog[this.c.monsterIdx];
            if (mDef.type == 0)
            {
                switch (this.GetWeightClass(null))
                {
                    case CharStats.WEIGHT_LIGHT:
                        Sound.Play3DSound("move", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_MID:
                        Sound.Play3DSound("mmove", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_MID_HEAVY:
                        Sound.Play3DSound("hmove", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_HEAVY:
                        Sound.Play3DSound("hmove", this.c.loc, 0);
                        break;
                    case CharStats.WEIGHT_OVERBURDENED:
                        Sound.Play3DSound("hmove", this.c.loc, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Resistance to poison buildup, starting at 3 and rising with poison defense. Example: 100
        /// defense gives 3 + 100/40 = 5.5 in enhanced mode and 3 + 100/20 = 8 otherwise. Bloodied
        /// halves positive defense first.
        /// </summary>
        internal float GetPoisonBuildupDefense()
        {
            float defense = this.GetDefense(CharStats.DEF_POISON);
            // Only positive defense is halved, so negative poison defense keeps its full effect.
            if (defense > 0 && this.c.buffs.GetBloodied())
            {
                defense /= 2;
            }

            if (GameModeMgr.IsGameEnhanced())
            {
                return 3.0f + (defense / CharStats.ARMOR_POISE_BLOCK_FACTOR);
            }
            return 3.0f + (defense / 20.0f);
        }

        /// <summary>
        /// Defense bonus from player level, 1.125 per level, for every stat except 7, which gets 0.
        /// Example: level 40 gives 45. In enhanced mode, level 60 gives (10 * 0.5 + 50) * 1.125 =
        /// 61.875 instead of 67.5.
        /// </summary>
        internal float GetPlayerLevelDefenseBonus(Player p, int stat)
        {
            if (stat != 7)
            {
                // In enhanced mode, levels past 50 give half the bonus
                float levelMultiplier = 1.125f;
                float enhDeterrent = 0.5f;

                // Levels up to 50 always count fully; only the part above 50 is halved.
                if (GameModeMgr.IsGameEnhanced() && p.stats.level > 50.0f)
                {
                    return (((p.stats.level - 50) * enhDeterrent) + 50) * levelMultiplier;
                }
                
                return (p.stats.level) * levelMultiplier;
            }
            return 0;
        }

        /// <summary>
        /// Base HP for enhanced mode after the first playthrough. Listed monster names get a fixed
        /// base; all others, and every first playthrough, keep the catalog HP. GetMaxHP then adds
        /// its playthrough bonuses on top of this value.
        /// </summary>
        public static float GetPlaythroughAdjustedBaseHp(Character c)
        {
            MonsterDef catalogEntry = MonsterCatalog.catalog[c.monsterIdx];

            float hp = catalogEntry.hp;
            // The name must match exactly; a name not listed here keeps its catalog value.
            if (GameModeMgr.IsGameEnhanced() && GameStateManager.playthroughCount > 0)
            {
                switch (catalogEntry.name)
                {
                    // Dread Queen
                    case "dread":
                        hp = 3000.0f;
                        break;
                    case "cutqueen":
                        hp = 3500.0f;
                        break;
                    case "alchemist":
                        hp = 3250.0f;
                        break;
                    case "fauxjester":
                        hp = 3750.0f;
                        break;
                    case "bull":
                        hp = 3750.0f;
                        break;
                    case "dragon":
                        hp = 4000.0f;
                        break;
                    case "torturetree":
                        hp = 4500.0f;
                        break;
                    case "pirate":
                        hp = 5000.0f;
                        break;
                    case "gasbag":
                        hp = 5750.0f;
                        break;
                    case "gasface":
                        hp = 325.0f;
                        break;
                    case "inquisitor":
                        hp = 4500.0f;
                        break;
                    case "hippogriff":
                        hp = 6250.0f;
                        break;
                    case "mummy":
                        hp = 7250.0f;
                        break;
                    case "clay":
                        hp = 8000.0f;
                        break;
                    case "cloak":
                        hp = 6250.0f;
                        break;
                    case "lakewitch":
                        hp = 5750.0f;
                        break;
                    case "squiddragon":
                        hp = 6500.0f;
                        break;
                    // Last Laugh
                    case "monsterwitch":
                        hp = 3500.0f;
                        break;
                    case "monster":
                        hp = 4750.0f;
                        break;
                    case "ruinghost":
                    case "ruinknight":
                    case "ruinaxe":
                        hp = 7250.0f;
                        break;
                    case "nameless":
                        hp = 5750.0f;
                        break;
                    case "butterfly":
                        hp = 6500.0f;
                        break;
                    case "broken":
                        hp = 6000.0f;
                        break;
                    //  Dead sequence
                    case "deadjudge":
                        hp = 3500.0f;
                        break;
                    case "deadking":
                        hp = 3500.0f;
                        break;
                    case "deadknight":
                        hp = 3500.0f;
                        break;
                }
            }
            // The returned base is not yet scaled by coop or playthrough; GetMaxHP applies those
            // afterwards.
            return hp;
        }
    }
}
