/*
 * Runs a character's death and what follows it. UpdateDeath does the one-time death work once hp
 * reaches zero and the character is grounded or hovering. KillMe removes the character and settles
 * boss vanquish, flag sequences and sanctuary slots. Respawn restores a player's character at its
 * respawn point and writes the save. DraggingRevive spawns a priest that grabs the fallen
 * character, the salt methods hand a dead player's salt to a nearby enemy, and TryDropOnDeath with
 * DropGold produce loot and salt particles. Every method acts on the one Character given to the
 * constructor and reads shared state from CharMgr, MapMgr, PlayerMgr and GameStateManager.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using ProjectTower.player;
using ProjectTower.character;
using ProjectTower.sanctuary;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.particles;
#endregion

namespace ProjectTower.character.update
{
    public class CharUpdateDeath
    {
        /// <summary>
        /// The character every method here acts on, fixed at construction.
        /// </summary>
        Character c;

        public CharUpdateDeath(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Settles everything tied to this character's removal: boss vanquish, flag sequence,
        /// sanctuary slot. It clears exists only at the end.
        /// </summary>
        public void KillMe()
        {
            if (c.boss)
            {

                //------------------------------------------------------------------
                bool doBossVanquish = false;
                // Scans the other live bosses and stops once doBossVanquish stays true, which only
                // happens when another boss shares this boss's arena. If the flag ends true, the
                // VanquishBoss call below is skipped, so killing one of several bosses in the same
                // arena does not vanquish.
                for (int a = 0; a < CharMgr.character.Length && !doBossVanquish; a++)
                {
                    if (CharMgr.character[a].exists)
                    {
                        if (CharMgr.character[a].boss && a != c.ID)
                        {
                            // A boss whose catalog ai value is 32 never blocks the vanquish.
                            if (MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[a].monsterIdx].ai != 32)
                            {
                                doBossVanquish = true;
                            }
                            if (doBossVanquish)
                            {
                                // The flag is reset here and set again only if boss a is listed in
                                // the arena found below, so a live boss outside this boss's arena
                                // does not block the vanquish.
                                doBossVanquish = false;
                                int arenaIdx = -1;

                                // Finds the first arena whose boss map indices include this boss's
                                // mapIdx. The inner break only leaves the boss loop, so the check
                                // at the bottom of the loop ends the arena search as well.
                                for (int i = 0; i < MapMgr.map.triggerMgr.arena.Length; i++)
                                {
                                    ProjectTower.map.triggers.Arena arena = MapMgr.map.triggerMgr.arena[i];
                                    if (arena != null)
                                    {
                                        for (int j = 0; j < arena.bossCount; j++)
                                        {
                                            if (arena.bossMapIdx[j] == c.mapIdx)
                                            {
                                                arenaIdx = i;
                                                break;
                                            }
                                        }
                                    }
                                    if (arenaIdx > -1)
                                        break;
                                }

                                // this boss is in an arena
                                if (arenaIdx > -1)
                                {
                                    //find if a boss has exists
                                    int bossCount = MapMgr.map.triggerMgr.GetArenaBossCount(arenaIdx);
                                    // Compares each of the arena's boss character indices with the
                                    // other boss's index a.
                                    for (int j = 0; j < bossCount; j++)
                                    {
                                        int bossIdx = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, j);
                                        if (bossIdx == a)
                                        {
                                            doBossVanquish = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (!doBossVanquish)
                {
                    // Vanquish only fires while vanquishedMode is nonzero or vanquishedFrame is at
                    // or below zero.
                    if (GameStateManager.vanquishedMode != 0 || GameStateManager.vanquishedFrame <= 0)
                    {
                        MapMgr.map.triggerMgr.VanquishBoss(c.mapIdx);
                        GameStateManager.Vanquish();
                    }
                }
                //------------------------------------------------------------------
                if (GameStateManager.wordsFrame < 0f)
                {
                    // When wordsFrame is below zero and the boss dies on collision layer 6 or 7,
                    // words mode 1 starts and vanquishedFrame is zeroed.
                    switch (CharCols.GetLayer(c.loc))
                    {
                        case 6:
                        case 7:
                            GameStateManager.SetWordsMode(1);
                            GameStateManager.vanquishedFrame = 0;
                            break;
                    }
                }
            }
            // A flagged character fires that flag's sequence on death unless its catalog type is
            // 6. Non-boss flags are also set on the main player, while boss flags only fire the
            // sequence.
            if ((c.flag != null) && (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type != 6))

            {
                if (!c.boss)
                {
                    ProjectTower.player.PlayerMgr.SetMainPlayerFlag(c.flag);
                }

                MapMgr.map.sequenceMgr.Fire(c.flag);
            }

            if (c.sanctuaryIdx > -1)
            {
                // Frees each sanctuary slot that points at this character by setting its charIdx
                // to -1. While desecrationFrame is above zero, a positive merchant value for that
                // slot is also zeroed.
                Sanctuary sanctuary = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
                bool desecrate = sanctuary.desecrationFrame > 0;
                for (int i = 0; i < sanctuary.sanctuaryChar.Length; i++)
                {
                    if (sanctuary.sanctuaryChar[i].charIdx == c.ID)
                    {
                        if (desecrate)
                        {
                            if (sanctuary.merchant[i] > 0)
                                sanctuary.merchant[i] = 0;
                        }
                        sanctuary.sanctuaryChar[i].charIdx = -1;
                    }
                }
            }
            // Clearing exists removes the character from every exists-filtered scan, such as the
            // boss scan above.
            c.exists = false;
        }

        #region respawn
        /// <summary>
        /// Brings a player's character back with full HP, stamina and MP, cleansed buffs and the
        /// prayout animation, then moves the camera there and writes the character save. The coop
        /// player respawns at the main player's respawnLoc. The layer 6 or 7 check is taken 10
        /// units above the old location, before that location is replaced.
        /// </summary>
        public void Respawn(Player p)
        {
            bool onBoat = false;
            int layer = CharCols.GetLayer(c.loc + new Vector2(0, -10));
            switch (layer)
            {
                case 6:
                case 7:
                    {
                        onBoat = true;
                    } break;
            }

            // The location is about to be replaced, so any platform link is dropped.
            c.platform = -1;

            c.hpCapDmg = 0;
            c.spCapDmg = 0;
            c.hp = c.stats.GetMaxHP();
            c.stamina = c.stats.GetMaxSP();
            c.mp = c.stats.GetMaxMP();
            c.buffs.Cleanse(true);
            c.stamina = c.stats.GetMaxSP();

            if (p.ID == GameStateManager.coopPlayerIdx)
            {
                Player p2 = GameStateManager.GetMainPlayer();
                c.loc = p2.respawnLoc;
            }
            else
            {
                c.loc = p.respawnLoc;
            }
            // CheckSafeSanctuary runs after the new location is set, so it sees the respawn point.
            // The sanctuary lookup that follows applies that sanctuary's creed loadout to the
            // player.
            MapMgr.CheckSafeSanctuary(c, p);
            c.state = Character.STATE_GROUND;
            c.anim.SetAnimation("prayout");
            c.dyingFrame = 0;
            int idx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
            if (idx > -1)
            {
                MapMgr.sanctuaryMgr.sanctuaries[idx].SetCreedLoadout(p);
            }

            // The camera jumps straight to the new location, and its layer is sampled 16 units
            // above the character's loc.
            p.camMgr.scroll = c.loc;
            p.camMgr.curLayer = CharCols.GetLayer(c.loc + new Vector2(0, -16));
            // Clearing latestBossStr means a later death with no lastHitBy credits no boss in
            // UpdateDeath.
            p.latestBossStr = "";
            // A normal respawn (not from layer 6 or 7, no active challenge in category 0, no fast
            // travel) saves and sets quitGameFrame to 0.1. The other path only saves and clears
            // isFastTravel, so the fast-travel flag covers one respawn.
            if (!onBoat && p.challenge.category[0].activeChallenge == 0 && p.isFastTravel == false)
            {
                p.WriteCharSave(c);
                GameStateManager.quitGameFrame = 0.1f;
            }
            else
            {
                p.isFastTravel = false;
                p.WriteCharSave(c);
            }
            // Respawning from layer 6 or 7 faces right and plays ashore, replacing the prayout set
            // above.
            if (onBoat)
            {
                c.face = Character.FACE_RIGHT;
                c.anim.SetAnimation("ashore");
            }
        }
        #endregion

        #region update death

        /// <summary>
        /// Called repeatedly, and does nothing until hp is at or below zero while dyingFrame is
        /// still at or below zero. On the ground or hovering, it runs the death once and sets
        /// dyingFrame to 1, which stops later calls from repeating it.
        /// </summary>
        public void UpdateDeath()
        {
            if (c.hp <= 0)
            {
                if (c.dyingFrame <= 0)
                {
                    if(c.state == Character.STATE_GROUND || c.state == Character.STATE_HOVER)
                    {
                        c.vox.Die();
                        // Only characters with playerIdx -1 count as beast kills.
                        if (c.playerIdx == -1)
                        {
                            PlayerMgr.AddBeastKill(MonsterEdit.monsters.MonsterCatalog.catalog[(c.monsterIdx)], c);
                        }
                        if (c.lastHitBy > -1 && c.lastHitBy < CharMgr.character.Length)
                        {
                            CharMgr.character[c.lastHitBy].GetPlayer();
                        }
                        if (PlayerMgr.IsSaltCharacter(c))
                        {
                            PlayerMgr.RecoverSalt(c);
                        }
                        // For a player's death: reset buffs, replace the dialog, set
                        // createSaltStatueFrame to a random 1.1 to 1.75, leave pvp mode and add
                        // one to the Steam deaths stat.
                        Player p = c.GetPlayer();
                        if (p != null)
                        {
                            c.buffs.Reset();
                            p.dialog = new PlayerDialog(p);
                            p.createSaltStatueFrame = Rand.GetRandomFloat(1.1f, 1.75f);
                            GameStateManager.pvpMode = false;
                            ProjectTower.steam.SteamServiceMgr.IncrementStat(settings.Stats.statName[settings.Stats.DEATHS], 1);
                            // Records the killer. Inside an arena, the arena's first boss is also
                            // credited if it was not the killer, and reports BossLoss if it has a
                            // flag. Only when no arena report was made does a flagged boss killer
                            // report BossLoss.
                            if (c.lastHitBy > -1)
                            {
                                p.playerBeasts.AddKilledBy(CharMgr.character[c.lastHitBy]);
                                int arenaIdx = MapMgr.map.triggerMgr.GetArenaIdx(c);
                                bool lostplay = false;
                                if (arenaIdx > -1)
                                {
                                    int bossIdx1 = MapMgr.map.triggerMgr.GetArenaBossIdx(arenaIdx, 0);
                                    if (bossIdx1 > -1)
                                    {
                                        Character boss1 = CharMgr.character[bossIdx1];
                                        if (boss1.flag != null)
                                        {
                                            gameservices.WorldValuesMgr.BossLoss(boss1);
                                            lostplay = true;
                                        }
                                        if (bossIdx1 != c.lastHitBy)
                                            p.playerBeasts.AddKilledBy(CharMgr.character[bossIdx1]);
                                    }
                                }
                                if (!lostplay)
                                {
                                    Character lastHitByChar = CharMgr.character[c.lastHitBy];
                                    if (lastHitByChar.boss && lastHitByChar.flag != null)
                                    {
                                        gameservices.WorldValuesMgr.BossLoss(lastHitByChar);
                                    }
                                }
                            }
                            else if (p.latestBossStr != "")
                            {
                                p.playerBeasts.AddKilledBy(p.latestBossStr);
                            }
                        }
                        else
                        {
                            // A flagged non-player boss that was hit by any character reports
                            // BossWin.
                            if (c.boss && c.flag != null)
                            {
                                if (c.lastHitBy > -1)
                                {
                                    gameservices.WorldValuesMgr.BossWin(c);
                                }
                            }
                        }

                        // Every death makes a salt bomb, and salt characters also get the real
                        // one.
                        c.rects.MakeSaltBomb();
                        if (PlayerMgr.IsSaltCharacter(c))
                        {
                            c.rects.MakeRealSaltBomb();
                        }
                        // Special death animations already playing are kept. hitland turns into
                        // hitlanddie only when that animation exists, and any other animation
                        // becomes die.
                        switch (c.anim.animName)
                        {
                            case "hitland":
                                if (c.anim.CheckAnim("hitlanddie") > -1)
                                {
                                    c.anim.SetAnimation("hitlanddie");
                                }
                                break;
                            case "stomped":
                                break;
                            case "gibbed":
                                break;
                            case "slimed":
                                break;
                            case "devouredend":
                                break;
                            case "eatenend":
                                break;
                            case "hitlanddie":
                                break;
                            default:
                                c.anim.SetAnimation("die");
                                break;
                        }
                        c.dyingFrame = 1;
                        return;
                    }
                    else
                    {
                        // Neither grounded nor hovering: noose and the jump animations keep
                        // running, anything else becomes jhit. dyingFrame is not set, so this
                        // branch repeats on later calls until the character lands or hovers.
                        switch (c.anim.animName)
                        {
                            case "noose":
                                break;
                            case "jhit":
                                break;
                            case "jmid":
                                break;
                            case "jfall":
                                break;
                            default:
                                c.anim.SetAnimation("jhit");
                                break;
                        }
                        return;
                    }
                }
            }
        }
        #endregion

        #region dragging revive
        /// <summary>
        /// Spawns a priest at the fallen character, links the two through grabbedBy and grabbing,
        /// plays rescued and stops horizontal motion. The priest's creed comes from the sanctuary
        /// the character is in.
        /// </summary>
        public void DraggingRevive(Player p)
        {
            p.respawnFrame = 7;
            int creed = -1;
            // look to see if the dying character is in a sanctuary, use those priests if it is.
            int sanctIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
            if (sanctIn > -1)
            {
                creed = MapMgr.sanctuaryMgr.sanctuaries[sanctIn].creed;
            }
            if (creed == -1) //not in a sanctuary
            {
                creed = 3;
                // Outside a sanctuary the last creed index with a positive creedLevel wins,
                // defaulting to 3. For example, levels {0, 2, 0, 0} give creed 1, and all zeros
                // keep 3.
                for (int i = 0; i < p.creedLevel.Length; i++)
                {
                    if (p.creedLevel[i] > 0)
                    {
                        creed = i;
                    }
                }
            }

            string type = Sanctuary.GetSanctuaryCharMonsterIdx(1, creed);
            // Outside a sanctuary, a recorded pSanct whose creed is above 0, where the player's
            // standing with that creed is negative, swaps the priest for priest_dark.
            if (c.update.pSanct > -1 && sanctIn < 0)
            {
                // if you're not in a sanctuary but the priest that raises is not default, and her standing in the locale is negative
                if (MapMgr.sanctuaryMgr.sanctuaries[c.update.pSanct].creed > 0 && p.creedStanding[MapMgr.sanctuaryMgr.sanctuaries[c.update.pSanct].creed] < 0)
                {
                    // use the evil priest
                    type = "priest_dark";
                }
            }
            // AddCharacter returning -1 means no priest was added, and nothing else changes.
            int idx = CharMgr.AddCharacter(type, c.loc, c.face, -1, Character.TEAM_GOOD_GUYS);
            if (idx > -1)
            {
                Character e = CharMgr.character[idx];
                c.grabbedBy = e.ID;
                e.grabbing = c.ID;
                c.anim.SetAnimation("rescued");
                c.traj.X = e.traj.X = 0;

                // Outside a sanctuary the character keeps its location and only turns toward the
                // nearest sanctuary, measured by squared distance.
                if (sanctIn == -1)//go to a default sanctuary
                {
                    float dist = 0;
                    int closestIdx = -1;
                    for (int i = 0; i < MapMgr.sanctuaryMgr.sanctuaries.Length; i++)
                    {
                        if (MapMgr.sanctuaryMgr.sanctuaries[i] != null)
                        {
                            float d = (MapMgr.sanctuaryMgr.sanctuaries[i].loc - c.loc).LengthSquared();
                            if (closestIdx == -1 || d < dist)
                            {
                                closestIdx = i;
                                dist = d;
                            }
                        }
                    }
                    if (closestIdx > -1)
                    {
                        if (MapMgr.sanctuaryMgr.sanctuaries[closestIdx].loc.X > c.loc.X)
                        {
                            c.face = Character.FACE_RIGHT;
                        }
                        else
                        {
                            c.face = 0;
                        }
                    }
                }
                else
                {
                    // Inside a sanctuary the character moves 160 units to one side of it, facing
                    // away from its centre. A coin toss picks the side, but in coop the main
                    // player always goes right and the other player left.
                    float offset = 160;
                    bool f = Rand.CoinToss(0.5f);
                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        f = p.ID == GameStateManager.mainPlayerIdx;
                    }
                    if (f)
                    {
                        c.face = Character.FACE_RIGHT;
                        c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[sanctIn].loc.X + offset;
                    }
                    else
                    {
                        c.face = 0;
                        c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[sanctIn].loc.X - offset;
                    }
                }
            }
        }
        #endregion

        #region salt

        /// <summary>
        /// Picks by distance, not by chance. The candidate must exist, be alive and not be this
        /// character or an ally. It needs positive origVec coordinates on both axes and catalog
        /// type 1, 8 or 9. The nearest such candidate to lastGroundedLoc gets the salt.
        /// </summary>
        public void FindRandomSaltTaker(Player p)
        {
            //------------------------------------------
            int closestCharIdx = -1;
            float charDist = 0;
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                Character c1 = CharMgr.character[i];
                if (c1.exists)
                {
                    if (c1.origVec.X > 0 && c1.origVec.Y > 0)
                    {
                        if (c1.hp > 0)
                        {
                            if (i != this.c.ID)
                            {
                                if (ProjectTower.hit.HitTeam.GetSameTeam(c1, this.c) == false)
                                {
                                    switch (MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type)
                                    {
                                        case 1:
                                        case 8:
                                        case 9:
                                            {
                                                // Manhattan distance: a candidate at offset (30,
                                                // -40) scores 30 + 40 = 70. Only a strictly smaller
                                                // score replaces the current pick, so ties keep the
                                                // lower index.
                                                Vector2 dist = c1.loc - c.update.lastGroundedLoc;
                                                if (dist.X < 0) dist.X = -dist.X;
                                                if (dist.Y < 0) dist.Y = -dist.Y;
                                                float dDist = dist.X + dist.Y;
                                                if (closestCharIdx == -1 || dDist < charDist)
                                                {
                                                    closestCharIdx = i;
                                                    charDist = dDist;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (closestCharIdx > -1)
            {
                SetSaltTaker(p, closestCharIdx);
            }
            else
            {
                // With no candidate, the salt statue timer is cancelled and the salt stays on the
                // player.
                p.createSaltStatueFrame = -1;
            }
        }

        /// <summary>
        /// Moves all carried salt into saltTiedUp, owned by the chosen character's origVec. It
        /// cancels the statue both by its timer and by clearing the statue's exists flag.
        /// </summary>
        public void SetSaltTaker(Player p, int idx)
        {
            p.saltOwnerVec = CharMgr.character[idx].origVec;
            p.saltTiedUp = p.salt;
            p.salt = 0;
            p.createSaltStatueFrame = -1;
            p.statue.exists = false;
        }

        /// <summary>
        /// Same hand-off, with the owner given as a vector instead of a character's origVec.
        /// </summary>
        public void SetSaltTaker(Player p, Vector2 v)
        {
            p.saltOwnerVec = v;
            p.saltTiedUp = p.salt;
            p.salt = 0;
            p.createSaltStatueFrame = -1;
            p.statue.exists = false;
        }

        #endregion

        /// <summary>
        /// Drops salt first, then builds a loot list from three sources: ammo for arrows and bolts
        /// that hit, catalog drops rolled against the killer's drop chance, and the character's own
        /// drops. Bosses get salt but no loot from this call.
        /// </summary>
        public void TryDropOnDeath(int lastHitBy)
        {
            List<string> drops = null;
            DropGold();
            if (c.arrowHitCount > 0 || c.boltHitCount > 0)
            {
                drops = new List<string>();
                if (c.arrowHitCount > 0)
                {
                    // Half the hits rounded down plus one, so 5 arrows give arrow/3 and 1 bolt
                    // gives bolt/1.
                    int roll = (c.arrowHitCount / 2) + 1;
                    drops.Add("arrow/" + roll);
                }
                if (c.boltHitCount > 0)
                {
                    int roll = (c.boltHitCount / 2) + 1;
                    drops.Add("bolt/" + roll);
                }
            }

            if (lastHitBy > -1)
            {
                Character cLastHitBy = lastHitBy > -1 ? CharMgr.character[lastHitBy] : null;
                MonsterEdit.monsters.MonsterDef monster = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

                // Six drop slots, with empty dropLoot skipped. A player killer's successful drops
                // are also recorded in their beast log.
                for (int i = 0; i < 6; i++)
                {
                    if (monster.monsterDrop[i].dropLoot != "")
                    {
                        if (cLastHitBy != null ? cLastHitBy.stats.GetDropSuccess(
                            monster.monsterDrop[i].dropRate) : false)
                        {
                            if (cLastHitBy.playerIdx > -1)
                            {
                                cLastHitBy.GetPlayer().playerBeasts.AddDrop(monster, i);
                            }
                            if (drops == null)
                                drops = new List<string>();

                            // A dropCount above one is appended as /count, so a count of 3 gives
                            // loot/3, while a count of 1 adds nothing.
                            drops.Add(monster.monsterDrop[i].dropLoot + (monster.monsterDrop[i].dropCount > 1 ? "/" + monster.monsterDrop[i].dropCount : ""));
                            
                        }
                    }
                }
            }
            // With no rolled drops, the character's own drops are dropped as they are. Otherwise
            // they are appended to the rolled list. Both spawn 50 units above loc with the
            // character's flag.
            if (drops == null)
            {
                if (c.drops != null && !c.boss)
                {
                    MapMgr.pickupMgr.Drop(c.drops, c.loc + new Vector2(0, -50), c.flag);
                }
            }
            else
            {
                if (c.drops != null)
                {
                    foreach (string drop in c.drops)
                    {
                        drops.Add(drop);
                    }
                }
                if (!c.boss)
                    MapMgr.pickupMgr.Drop(drops.ToArray(), c.loc + new Vector2(0, -50), c.flag);
            }
        }

        /// <summary>
        /// Salt for killing a non-player character, released as particles. The killer sets a
        /// multiplier: a gold-find ring sets 1.1, a fire weapon multiplies by 1.25, the golden buff
        /// by 2, and the main player's Greed bonus by 1.1 for player killers. Ring, fire weapon and
        /// golden buff together give 1.1 × 1.25 × 2 = 2.75.
        /// </summary>
        void DropGold()
        {
            if (c.playerIdx < 0)
            { // not a player

                float goldMod = 1;
                if (c.lastHitBy > -1)
                {
                    Character cLastHitBy = CharMgr.character[c.lastHitBy];
                    if (cLastHitBy.stats.GetRingFlag(LootEdit.loot.Rings.RING_GOLD_FIND))
                    {
                        goldMod = 1.10f;
                    }
                    // Reads slot 0 of the active loadout and keeps its catalog index inside the
                    // weapon catalog before reading the flags.
                    if (cLastHitBy.playerIdx > -1 && cLastHitBy.equipment.active && cLastHitBy.equipment.loadout[
                        cLastHitBy.equipment.loadoutIdx, 0].catalogIdx > -1 &&
                        cLastHitBy.equipment.loadout[cLastHitBy.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[
                        (int)LootEdit.LootCategories.Weapon].loot.Length &&
                        LootEdit.loot.LootCatalog.category[(int)LootEdit.LootCategories.Weapon].loot[
                        cLastHitBy.equipment.loadout[cLastHitBy.equipment.loadoutIdx, 0].catalogIdx].flags == ProjectTower.player.InvLoot.ELEMENTAL_FIRE)
                    {
                        goldMod *= 1.25f;
                    }
                    if (cLastHitBy.buffs.GetGoldenBuff())
                    {
                        goldMod *= 2;
                    }
                    if (cLastHitBy.playerIdx > -1)
                    {
                        if (PlayerMgr.GetMainPlayer().sanctuaryBonus[(int)sanctuary.Bonus.Greed])
                        {
                            goldMod *= 1.1f;
                        }
                    }

                }
                // The scaled randomizer replaces the catalog salt with a tier-adjusted value, and
                // both are truncated to int after the multiplier.
                int salt = (int)(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].salt * goldMod);
                if (PlayerMgr.GetMainPlayer() != null && PlayerMgr.GetMainPlayer().IsScaledRandomizer())
                {
                    salt = (int)(ProjectTower.player.randomizer.RandomizerMgr.GetTierAdjustSalt(c) * goldMod);
                }
                // A negative salt becomes positive and zero stays zero.
                if (salt <= 0)
                {
                    salt *= -1;
                }
                // Non-bosses drop a random amount from 0 up to the computed salt, while bosses
                // drop it in full.
                if (!c.boss)
                    salt = Rand.GetRandomInt(0, salt);

                // Enhanced mode after playthroughs adds 10 + 10n, plus 500 + 100n for bosses, then
                // scales by 1.1n. With n = 2 and a salt of 100 this gives 130, then 143, then 286.
                if (config.GameModeMgr.IsGameEnhanced() && ProjectTower.gamestate.GameStateManager.playthroughCount > 0)
                {
                    salt += 10 + (10 * ProjectTower.gamestate.GameStateManager.playthroughCount);
                    if (c.boss)
                    {
                        salt += 500 + (100 * ProjectTower.gamestate.GameStateManager.playthroughCount);
                    }
                    salt = (int)((((float)salt * 1.1f)) * ProjectTower.gamestate.GameStateManager.playthroughCount);
                }

                // Each cloud carries salt / count + 1, so 10 boss clouds for 1000 salt carry 101
                // each. The division only runs inside the loop, so a zero count spawns nothing.
                int numDropClouds = Rand.GetRandomInt(0, 4);
                if (c.boss)
                {
                    numDropClouds = 10;
                }
                for (int i = 0; i < numDropClouds; i++)
                {
                    ParticleManager.AddAdditiveParticle(112, c.loc + Rand.GetRandomVec2(-40, 40, -50, -40), new Vector2(), c.boss ? Rand.GetRandomFloat(0, 5) : Rand.GetRandomFloat(0, 1), 0,
                        (salt / numDropClouds) + 1);
                }
            }
        }


    }
}
