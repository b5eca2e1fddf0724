/*
 * Runs the per-frame logic for one Character. Update counts down its timers and stops early for
 * sleeping, still-spawning, grabbing or out-of-bounds sanctuary characters. It then applies
 * player-only regeneration, sanctuary and debug rules, regenerates poise and stamina, and hands
 * movement to CharUpdateState according to the character's state. Animations, collisions and the
 * dying and respawn sequence run last. Fields such as the chasing bar values gHP, gSP and gMP, the
 * hit flash and the last grounded locations are shared by these steps, and death and respawn read
 * them later. Public and internal helpers cover jumping, stamina burning, damage, warping near an
 * AI target, torches and sanctuary claims, mostly through static managers such as CharMgr, MapMgr
 * and GameStateManager.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterEdit.monsters;
using LootEdit;
using LootEdit.loot;
using MapEdit;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.debug;
using ProjectTower.hit;
using ProjectTower.audio;
using ProjectTower.gamestate;
using ProjectTower.particles;
using ProjectTower.config;
using ProjectTower.gameservices.charSequence;
using ProjectTower.sanctuary;

using Common.gamestate;

namespace ProjectTower.character.update
{
    /// <summary>
    /// Holds one Character's update state and splits the work among five sub-updaters built in the
    /// constructor, all sharing that same Character.
    /// </summary>
    public class CharUpdate
    {
        /// <summary>
        /// The character this updater belongs to; every method reads and writes it directly rather
        /// than taking it as a parameter.
        /// </summary>
        private Character c;
        /// <summary>
        /// Sub-updaters that share the Character; Update drives animUpdate, death and stateUpdate,
        /// and death also handles drops, kills and respawns.
        /// </summary>
        public CharMovement movement;
        public CharUpdateAnims animUpdate;
        public CharUpdateDeath death;
        public CharUpdateItems items;
        public CharUpdateState stateUpdate;
        /// <summary>
        /// Set to a quarter second by DoJump when the character drops through a floor instead of
        /// jumping.
        /// </summary>
        public float dropFrame;
        public float chargeVal;
        public float noladderFrame;
        public int bottleReadIdx;
        public Vector2 airJuggleVec;
        public float airJuggleFrame;
        public float slowTime;
        /// <summary>
        /// Displayed health, stamina and mana that UpdateBars moves toward c.hp, c.stamina and c.mp
        /// each frame so the bars slide rather than jump; BurnStamina raises gSP to the current
        /// stamina before spending it.
        /// </summary>
        public float gHP = 0;
        public float gMP = 0, gSP = 0;
        /// <summary>
        /// Seconds left to show the opponent health bar; Damage sets it to 1 and UpdateBars counts
        /// it down, while player characters have it forced to 0 there.
        /// </summary>
        public float showHP;
        /// <summary>
        /// Bar opacity from 0 to 1: rises in about a tenth of a second while showHP is positive and
        /// fades out over one second after it expires.
        /// </summary>
        public float hpAlpha;
        /// <summary>
        /// Damage summed while the bar is visible; cleared once the bar has fully faded, or
        /// restarted by Damage when a hit lands on an expired bar.
        /// </summary>
        public float dmgVal;
        /// <summary>
        /// Hit flash values set by Damage; Update only decays hitP, at 30 per second, so a flash of
        /// 3 lasts a tenth of a second.
        /// </summary>
        public float hitR;
        public float hitG;
        public float hitB;
        public float hitP;
        /// <summary>
        /// UpdatePlayerChar records these while the player is grounded or on a ladder or slide.
        /// lastSafeGroundedLoc only takes floors outside the collision ranges it excludes, and
        /// UpdateDyingPlayerChar sends salt there when no hitter qualifies.
        /// </summary>
        public Vector2 lastGroundedLoc;
        public Vector2 grabLastGroundedLoc;
        public Vector2 lastSafeGroundedLoc;
        public Vector2 lastSafeLoc; //2.00
        /// <summary>
        /// Buffer of eight entries with hitSwipeCount as the used length; ResetSwipes only zeroes
        /// the count, so older indices stay in the array until overwritten.
        /// </summary>
        public int[] hitSwipeIdx = new int[8];
        public int hitSwipeCount;
        /// <summary>
        /// Both swipe timers only count up in Update, by frameTime, and nothing in this class
        /// resets them.
        /// </summary>
        public float hitSwipeFrame;
        /// <summary>
        /// Light blade swipe
        /// </summary>
        public float gBladeHitSwipeFrame;
        public bool canKeyItem;
        public bool foreCape;
        public float foreCapeTime;
        /// <summary>
        /// Black sorceror
        /// </summary>
        public const int WARP_SORCEROR = 0;
        /// <summary>
        /// Mist cloak
        /// </summary>
        public const int WARP_CLOAK = 1;
        /// <summary>
        /// Selects the warp timer speeds in Update: WARP_CLOAK runs warpInFrame ten times and
        /// warpOutFrame eight times faster than frame time, and any other type runs at frame time.
        /// </summary>
        public int warpType;
        public float warpInFrame;
        public float warpOutFrame;
        public int lastAttackIdx;
        public const int MAX_AIR_GLIDES = 2;
        /// <summary>
        /// Remaining air glides; UpdatePlayerChar refills it to MAX_AIR_GLIDES, along with
        /// canDoubleJump, whenever the player is grounded or in a ladder or slide animation.
        /// </summary>
        public int canAirGlide;
        public bool canDoubleJump = false;
        public int downedCount;
        public bool canStomp;
        public Vector2 lastSnd;
        public float lastSndFrame;

        /// <summary>
        /// Sanctuary index the player stood in at the start of this frame, before movement, or -1;
        /// UpdatePlayerChar compares it with the sanctuary after movement to detect leaving or
        /// entering.
        /// </summary>
        public int pSanct;

        //For the Sliding refresh scheme to stop looping
        public Vector2 leapGoal;

        //Offhand torch data reset when throwing weapons.
        public int offhandTorchCatalogIdx=-1;

        /// <summary>
        /// Each sub-updater is given this same Character, so changes made by one are seen by the
        /// others and by this class.
        /// </summary>
        public CharUpdate(Character c)
        {
            this.c = c;
            movement = new CharMovement(c);
            animUpdate = new CharUpdateAnims(c);
            death = new CharUpdateDeath(c);
            items = new CharUpdateItems(c);
            stateUpdate = new CharUpdateState(c);
        }

        public void ResetSwipes()
        {
            hitSwipeCount = 0;
        }

        #region BARS

        /// <summary>
        /// Health bar for opponents
        /// </summary>
        private void UpdateBars()
        {
            // Debug monster info keeps the bar showing for any character, but the player check
            // right after still zeroes it, so player characters never show it.
            if (DebugMgr.monsterInfoMode == true)
            {
                showHP = 1;
            }

            if (c.playerIdx > -1)
            {
                showHP = 0;
            }

            // showHP counts down at one per second, so a hit keeps the bar up for one second; the
            // fade-in at ten per second reaches full opacity in about 0.1 s.
            if (showHP > 0)
            {
                // The bar timers use Game1.frameTime, not the frameTime passed to Update.
                showHP -= Game1.frameTime;

                if (hpAlpha < 1)
                {
                    hpAlpha += Game1.frameTime * 10;
                    if (hpAlpha > 1)
                    {
                        hpAlpha = 1;
                    }
                }
            }
            else if (hpAlpha > 0)
            {
                // The fade-out takes one second from full opacity. dmgVal clears only when opacity
                // reaches 0, so hits during the fade keep adding to it.
                hpAlpha -= Game1.frameTime;
                if (hpAlpha < 0)
                {
                    hpAlpha = 0;
                    dmgVal = 0;
                }
            }
            else
            {
                dmgVal = 0;
            }

            // Display rates in units per second: health chases at 200, stamina and mana at 90. If
            // hp falls from 100 to 40, gHP reaches 40 after 0.3 s; each branch clamps at the
            // target so it never overshoots.
            float spDrain = 90;
            float hpDrain = 200;

            if (gHP > c.hp)
            {
                gHP -= Game1.frameTime * hpDrain;
                if (gHP < c.hp)
                {
                    gHP = c.hp;
                }
            }
            else if (gHP < c.hp)
            {
                gHP += Game1.frameTime * hpDrain;
                if (gHP > c.hp)
                {
                    gHP = c.hp;
                }
            }

            if (gSP > c.stamina)
            {
                gSP -= Game1.frameTime * spDrain;
                if (gSP < c.stamina)
                {
                    gSP = c.stamina;
                }
            }
            else if (gSP < c.stamina)
            {
                gSP += Game1.frameTime * spDrain;
                if (gSP > c.stamina)
                {
                    gSP = c.stamina;
                }
            }

            if (gMP > c.mp)
            {
                gMP -= Game1.frameTime * spDrain;
                if (gMP < c.mp)
                {
                    gMP = c.mp;
                }
            }
            else if (gMP < c.mp)
            {
                gMP += Game1.frameTime * spDrain;
                if (gMP > c.mp)
                {
                    gMP = c.mp;
                }
            }
        }
        #endregion

        #region CHARACTER UPDATE

        //Xbox - 2
        public void Update(float frameTime)
        {
            if (slowTime > 0)
            {
                slowTime -= Game1.realTime; //Slow time is immortal and affects all, so uses real time.
            }

            // Catalog entry for this character's monster, read throughout the update for type,
            // flags, ai, hover and giant.
            MonsterDef mDef = MonsterCatalog.catalog[c.monsterIdx];

            if (mDef.type == 3 && c.anim.animName == "fired" && GameStateManager.upsideDown == false)
            {
                //Generators shut off from being fired unless you're in upsidedown
                c.anim.SetAnimation("deactivate");
            }

            // While airJuggleFrame runs and the character is airborne, its trajectory is set to
            // 100 times its offset to airJuggleVec, which pulls it to that point; 10 units away
            // gives a speed of 1000. Landing ends the effect at once.
            if (airJuggleFrame > 0)
            {
                airJuggleFrame -= Game1.frameTime;
                if (c.state == Character.STATE_AIR)
                {
                    c.traj = (airJuggleVec - c.loc) * 100;
                }
                else
                {
                    airJuggleFrame = 0;
                }
            }

            #region Warping

            // Starting from 1, a cloak warp-in ends after 0.1 s and a cloak warp-out after 0.125
            // s; other warp types take one second each. Only a non-cloak warp-out chains into a
            // warp-in.
            if (warpInFrame > 0)
            {
                if (warpType == CharUpdate.WARP_CLOAK)
                {
                    warpInFrame -= frameTime * 10;
                }
                else
                {
                    warpInFrame -= frameTime;
                }
            }

            if (warpOutFrame > 0)
            {
                if (warpType == CharUpdate.WARP_CLOAK)
                {
                    warpOutFrame -= frameTime * 8;
                }
                else
                {
                    warpOutFrame -= frameTime;

                    if (warpOutFrame <= 0)
                    {
                        warpInFrame = 1; //For cases where we warp directly, this will prepare the arrival.
                    }
                }
            }
            #endregion

            // etherealFrame only counts down here; the ethereal flag itself is set in the dying
            // block once dyingFrame passes 2.
            if (c.etherealFrame > 0)
            {
                c.etherealFrame -= frameTime;
            }

            // These timers, and all the ones above, keep counting for sleeping creatures because
            // they run before the early return below.
            hitSwipeFrame += frameTime;
            gBladeHitSwipeFrame += frameTime;

            //Sleeping enemies update less.
            if (c.playerIdx == -1 && c.aggrod == false)
            {
                // Sleeping non-players return here, so bars, stamina, movement, animation and
                // death handling do not run for them until they are aggroed.
                UpdateSleepingCreature(mDef);
                return;
            }

            if (c.draw.charGib != null && c.draw.charGib.active)
            {
                c.draw.charGib.Update();
            }

            // Once the noose value has been raised to 1 or more, it advances by 1.5 per second and
            // resets to 0 on reaching 2, about two thirds of a second later.
            if (c.draw.nooseFrame >= 1)
            {
                c.draw.nooseFrame += frameTime * 1.5f;
                if (c.draw.nooseFrame >= 2)
                {
                    c.draw.nooseFrame = 0;
                }
            }

            // UpdateSpawningCreature returns true while spawnin is above 1, so a creature still
            // waiting to spawn skips the rest of the update.
            if (c.spawnin > 0 && UpdateSpawningCreature(mDef, frameTime) == true)
            {
                return;
            }

            // lastSndFrame, hitP and parryFrame only count down here and can end slightly below 0
            // on their last frame.
            if (lastSndFrame > 0)
            {
                lastSndFrame -= frameTime;
            }

            if (hitP > 0)
            {
                hitP -= frameTime * 30;
            }

            if (c.parryFrame > 0)
            {
                c.parryFrame -= frameTime;
            }

            // A pending swoosh request is turned into element particles and then cleared by
            // MakeSwooshDraws.
            if (c.draw.swooshDraw > 0)
            {
                MakeSwooshDraws();
            }

            // A character tied to a sanctuary stops updating for the frame while it is outside a
            // desecrated sanctuary's bounds.
            if (c.sanctuaryIdx > -1 && UpdateHostileSanctuaryNPC() == true)
            {
                return;
            }


            // The grab link must point both ways. If the grabbed character's grabbedBy no longer
            // names this ID, both ends are cleared and the update continues; while the link holds,
            // the grabber skips the rest of the update.
            if (c.grabbing > -1)
            {
                if (CharMgr.character[c.grabbing].grabbedBy != c.ID)
                {
                    CharMgr.character[c.grabbing].grabbedBy = -1;
                    c.grabbing = -1;
                }
                else
                {
                    return;
                }
            }

            //Gator grabbings
            if (c.grabbedBy > -1 && mDef.flags == 5 && c.anim.animName == "banim")
            {
                // For a grabbed character with flags 5 in its 'banim' animation, any existing
                // team-0 player within 100 units vertically and a random 200 to 400 horizontally
                // switches it to 'bexe'. The left and right bounds are rolled separately for each
                // player on each frame, so the window is not symmetric.
                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (CharMgr.character[i].exists && CharMgr.character[i].team == 0 && CharMgr.character[i].playerIdx > -1)
                    {
                        Vector2 vDist = CharMgr.character[i].loc - c.loc;

                        if (vDist.Y > -100 && vDist.Y < 100)
                        {
                            if (vDist.X > -Rand.GetRandomFloat(200, 400) && vDist.X < Rand.GetRandomFloat(200, 400))
                            {
                                c.anim.SetAnimation("bexe");
                            }
                        }
                    }
                }
            }

            #region WRITHE IN THE GRIP OF GRABBING
            // Same two-way check as the plain grab, but a valid execution-grab link does not stop
            // the update.
            if (c.grabbingExe > -1)
            {
                if (CharMgr.character[c.grabbingExe].grabbedByExe != c.ID)
                {
                    CharMgr.character[c.grabbingExe].grabbedByExe = -1;
                    c.grabbingExe = -1;
                }
            }
            #endregion

            int type = mDef.type;
            // Types 4 and 5 are exempt. For the others the check only runs when the map delta
            // crosses a tenth: with pDelta 0.34, a delta of 0.36 gives 3 and 3 and is skipped,
            // while 0.41 gives 4 and 3 and runs. Collision value 15 sixteen units above the feet
            // then sets buff 4.
            if (type != 4 && type != 5 &&
                (int)(MapMgr.map.delta * 10) != (int)(MapMgr.map.pDelta * 10))
            {
                if (CharCols.GetCol(c.loc + new Vector2(0, -16)) == 15)
                {
                    c.buffs.SetBuff(4, 10, .1f);
                }
            }

            // weaponGore only drains while equipment is active.
            if (c.equipment.active == true && c.draw.weaponGore > 0)
            {
                c.draw.weaponGore -= frameTime;
            }


            // pSanct is recomputed each frame and stays -1 for non-players; it is taken before
            // movement so UpdatePlayerChar can compare it with the position after moving.
            pSanct = -1;
            if (c.playerIdx > -1)
            {
                pSanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

                // 2.00
                if (DebugMgr.godMode == true)
                {
                    c.hp = c.stats.GetMaxHP();
                    c.mp = c.stats.GetMaxMP();
                }

                //FOR DEBUGGING
                if (DebugMgr.noClip == true)
                {
                    lastGroundedLoc = c.loc; //Undo anything it did to death's door
                    c.state = Character.STATE_AIR;
                    c.traj = new Vector2();
                    GamePadState gamepad = GamePad.GetState((Microsoft.Xna.Framework.PlayerIndex)c.GetPlayer().gamepadIdx);
                    // The player's gamepad index is cast straight to PlayerIndex. Holding the
                    // right stick button moves the character at up to 2000 units per second, with
                    // the stick's Y axis flipped.
                    if (gamepad.Buttons.RightStick == ButtonState.Pressed)
                    {
                        c.loc += ((gamepad.ThumbSticks.Right*(new Vector2(1,-1)))*frameTime) * 2000f;
                    }
                }

                CharSequenceMgr.UpdatePlayerCharacterSequence(c);

                if (c.equipment.active == true)
                {
                    // Ring 10 restores 1% of the sanctuary maximum HP per second, or 1.25% with
                    // ring 23, but clamps to GetMaxHP; for a sanctuary maximum of 400 that is 4 or
                    // 5 HP per second. It does not run once hp is 0.
                    if (c.stats.GetRingFlag(10) == true && c.hp > 0)
                    {
                        float amt = .01f * c.stats.GetSanctuaryMaxHP();
                        if (c.stats.GetRingFlag(23) == true)
                        {
                            amt *= 1.25f;
                        }

                        c.hp += frameTime * amt;

                        if (c.hp > c.stats.GetMaxHP())
                        {
                            c.hp = c.stats.GetMaxHP();
                        }
                    }

                    // Ring 39 drains 2 HP per second while corruption is at least 100 and the
                    // character is not dying, but never takes hp below 1.
                    if (c.stats.GetRingFlag(39) == true && 
                        c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].corruption >= 100 &&
                        c.dyingFrame <= 0 && c.hp > 1)
                    {
                        c.hp -= frameTime * 2;
                        if (c.hp < 1)
                        {
                            c.hp = 1;
                        }
                    }

                    // Rings 24 and 47 renew their buffs with a value of 1 on every frame, so the
                    // buffs keep being renewed while the ring stays equipped and equipment is
                    // active.
                    if (c.stats.GetRingFlag(24) == true)
                    {
                        c.buffs.SetBuff(14, 1f);
                    }

                    if (c.stats.GetRingFlag(47) == true)
                    {
                        c.buffs.SetBuff(18, 1f); 
                    }
                }

                if (c.state == Character.STATE_GROUND)
                {
                    // Collision values 100 to 1099 name a rot wood entity at index value minus
                    // 100. The creak plays only when standingFrame has run down to 0, and the
                    // timer is then set back to .925 on each frame the player stays on it.
                    int cCol = CharCols.GetCol(c.loc + new Vector2(0, 4));
                    if (cCol >= 100 && cCol < 1100)
                    {
                        if (MapMgr.entityMgr.rotWood[cCol - 100].standingFrame <= 0)
                        {
                            Sound.Play3DSound("woodcreak", c.loc, 0);
                        }
                        MapMgr.entityMgr.rotWood[cCol - 100].standingFrame = .925f;
                    }

                }
            }

            //Boss bonus player strength
            if (c.boss == true && c.bossChildCount > 0)
            {
                // While a boss has children, its health is half its maximum plus the children's
                // living hp, capped at the maximum. With a maximum of 1000 and children at 200 and
                // 150 it becomes 850. Children at 0 hp still count as present but add nothing.
                float sum = 0;
                bool hasChild = false;
                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (CharMgr.character[i].exists)
                    {
                        if (CharMgr.character[i].bossParentIdx == c.ID)
                        {
                            if (CharMgr.character[i].hp > 0)
                            {
                                sum += CharMgr.character[i].hp;
                            }
                            hasChild = true;
                        }
                    }
                }

                if (hasChild == true)
                {
                    c.hp = (c.stats.GetMaxHP() / 2f) + sum;
                    if (c.hp > c.stats.GetMaxHP())
                    {
                        c.hp = c.stats.GetMaxHP();
                    }
                }
                else
                {
                    // Once no child exists, a boss at or above half health is pushed just under
                    // it: 700 of 1000 becomes 499, and a boss already lower keeps its value.
                    if (c.hp >= c.stats.GetMaxHP() / 2f)
                    {
                        c.hp = c.stats.GetMaxHP() / 2f - 1;
                    }
                }
            }

            UpdateBars();

            //LOADOUT
            death.UpdateDeath();

            // weaponType stays -1 unless this is a type-0 character with active equipment and a
            // primary slot index inside the weapon catalog. Types 8 and 10 force the two-handed
            // flag for the current loadout, and the value is also passed to the animation update.
            int weaponType = -1;
            if (mDef.type == 0)
            {
                if (c.equipment.active == true
                    && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
                    && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
                {
                    weaponType = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type;
                }
            }

            if (mDef.type == 4)
            {
                UpdateTripwire();
            }

            switch (weaponType)
            {
                case 8:
                    c.equipment.twoHanded[c.equipment.loadoutIdx] = true;
                    break;
                case 10:
                    c.equipment.twoHanded[c.equipment.loadoutIdx] = false;
                    break;
            }

            // Poise regains one point per second up to the maximum; the second clamp also pulls it
            // down when the maximum itself has dropped.
            float maxPoise = c.stats.GetMaxPoise();
            if (c.poise < maxPoise)
            {
                c.poise += frameTime;
                if (c.poise > maxPoise)
                {
                    c.poise = maxPoise;
                }
            }
            //Flags might currently be cleansed of the boss poise flag
            if (c.poise > maxPoise)
            {
                c.poise = maxPoise;
            }

            // Location before this frame's movement; the state updaters, the obelisk check and
            // UpdatePlayerChar use it to compare or roll back position.
            Vector2 pLoc = c.loc;
            float runSpd = GetRunSpeed();

            // For players with collision value 15 ten units above the feet, run speed and
            // horizontal trajectory are capped at 180 in either direction.
            if (c.playerIdx > -1 && CharCols.GetCol(c.loc + new Vector2(0, -10)) == 15)
            {
                float sandRunSpeed = 180;
                if (runSpd > sandRunSpeed)
                {
                    runSpd = sandRunSpeed;
                }

                if (c.traj.X > runSpd)
                {
                    c.traj.X = runSpd;
                }

                if (c.traj.X < -runSpd)
                {
                    c.traj.X = -runSpd;
                }
            }

            // The will buff adds stamina at 15 per second, or 25 in enhanced mode, even while
            // staminaHold is blocking normal regeneration below.
            if (c.buffs.GetWillBuff() > 0 && c.stamina < c.stats.GetMaxSP())
            {
                float refresh = 15;
                if (GameModeMgr.IsGameEnhanced() == true)
                {
                    refresh = 25;
                }
                c.stamina += frameTime * refresh;
                if (c.stamina > c.stats.GetMaxSP())
                {
                    c.stamina = c.stats.GetMaxSP();
                }
            }

            // staminaHold, set by BurnStamina, drains at 1.5 per second and blocks the
            // regeneration below until it reaches 0; a hold of 1 delays regeneration by about 0.67
            // s.
            if (c.staminaHold > 0)
            {
                c.staminaHold -= frameTime * 1.5f;
            }
            else if (c.stamina < c.stats.GetMaxSP())
            {
                // Regeneration per second starts at 180, or 240 for bosses. Players under full
                // load lose 60 times their load fraction, and overloaded players get a flat 90
                // instead. For a player at half load with ring 12: 180 - 30 + 40 = 190.
                float refresh = 100 * 1.8f;
                if (c.boss == true)
                {
                    refresh = 100 * 2.4f;
                }

                if (c.playerIdx > -1)
                {
                    float weightPerc = c.stats.GetWeightPerc(null);
                    if (weightPerc > 1)
                    {
                        refresh = 90;
                    }
                    else
                    {
                        refresh -= weightPerc * 60;
                    }
                }

                if (c.equipment.active == true)
                {
                    if (c.stats.GetRingFlag(12) == true)
                    {
                        //40 flat bonus to stamina regen
                        refresh += 40;
                    }
                }

                if (c.buffs.GetWillBuff() > 0)
                {
                    if (GameModeMgr.IsGameEnhanced() == true)
                    {
                        refresh += 75;
                    }
                    else
                    {
                        refresh += 100 * 1.2f;
                    }
                }

                // Holding block multiplies the rate by 0.1875, so 190 becomes about 35.6 per
                // second.
                if (c.keys.keyBlock == true)
                {
                    refresh *= 3 * .25f * .25f;
                }

                c.stamina += frameTime * refresh;
                if (c.stamina > c.stats.GetMaxSP())
                {
                    c.stamina = c.stats.GetMaxSP();
                }
            }

            // Final clamp for stamina pushed over the maximum by any earlier step or by a maximum
            // that has dropped.
            if (c.stamina > c.stats.GetMaxSP())
            {
                c.stamina = c.stats.GetMaxSP();
            }

            // foreCapeTime counts how long foreCape has been set and resets to 0 once it clears;
            // both are left untouched while equipment is inactive.
            if (c.equipment.active == true)
            {
                if (foreCape == true)
                {
                    foreCapeTime += frameTime;
                }
                else
                {
                    foreCapeTime = 0;
                }
            }

            #region STATES
            // Hover monsters, and any character in the 'hover' animation, are forced into the
            // hover state before the state dispatch below.
            if (mDef.hover)
            {
                c.state = Character.STATE_HOVER;
            }
            else if (c.anim.animName == "hover")
            {
                c.state = Character.STATE_HOVER;
            }

            // The obelisk check uses the location from before this frame's movement.
            if (c.buffs.GetUpsideDown() == true)
            {
                CheckObeliskLimit(pLoc);
            }

            // Collision values 16 to 19 push the character in a fixed direction. A grounded
            // character is launched at -300 vertical speed; then on each frame the trajectory
            // eases toward an 1800-unit vector at ten times frameTime, and a further 2500 per
            // second is taken off Y. lastGroundedLoc.Y follows the character meanwhile.
            int upsideDown = CharCols.GetCol(c.loc + new Vector2(0, -10));
            if (upsideDown >= 16 && upsideDown <= 19)
            {
                if (c.state == Character.STATE_GROUND)
                {
                    c.state = Character.STATE_AIR;
                    c.traj.Y = -300;
                    c.anim.SetAnimation("fly");
                }

                lastGroundedLoc.Y = c.loc.Y;

                Vector2 fVec = new Vector2();

                switch (upsideDown)
                {
                    case 16:
                        fVec = new Vector2(0, -1);
                        break;
                    case 17:
                        fVec = new Vector2(0, 1);
                        break;
                    case 19:
                        fVec = new Vector2(-1, 0);
                        break;
                    case 18:
                        fVec = new Vector2(1, 0);
                        break;
                }

                fVec *= 1800;

                c.traj += (fVec - c.traj) * frameTime * 10;
                c.traj.Y -= 2500 * frameTime;

                c.anim.SetAnimation("tunnel");

                // Players in such a tile get a camera quake of .25 renewed every frame.
                if (c.playerIdx > -1)
                {
                    Player p = c.GetPlayer();
                    if (p != null)
                    {
                        p.camMgr.quake.quake = .25f;
                    }
                }
            }

            // One state updater runs at most; a character in any other state gets no movement
            // update here.
            switch (c.state)
            {
                case Character.STATE_HOVER:
                    stateUpdate.UpdateHoverCharacter(pLoc, frameTime);
                    break;
                case Character.STATE_GROUND:
                    stateUpdate.UpdateGroundedCharacter(pLoc, frameTime);
                    break;
                case Character.STATE_AIR:
                    stateUpdate.UpdateAirborneCharacter(pLoc, frameTime, runSpd);
                    break;
            }
            #endregion

            c.script.UpdateGotos(c, c.keys);

            // X is kept at least 64 units from either map edge, one tile of width 64; with xUnits
            // of 100 the range is 64 to 6336.
            if (c.loc.X < 64)
            {
                c.loc.X = 64;
            }
            if (c.loc.X > MapMgr.GetMap().xUnits * 64f - 64)
            {
                c.loc.X = MapMgr.GetMap().xUnits * 64f - 64;
            }

            #region Special Types

            // Only players get UpdatePlayerChar, and their inventory check tells the animation
            // update whether they are zipping.
            bool isZipping = false;
            if (c.playerIdx > -1)
            {
                Player p = c.GetPlayer();

                isZipping = p.CheckingInv();
                UpdatePlayerChar(p, pLoc);
            }

            animUpdate.UpdateAnims(mDef, isZipping, runSpd, frameTime, weaponType);

            //Don't collision check with giant frames.  This needs to be
            //appropriate with the Separation time.
            if (mDef.giant == false)
            {
                CharCols.CheckCharCols(c);
            }


            #region DYING

            // dyingFrame counts up once dying has started. One-time events compare the old and new
            // values around a threshold: death effects and drops at 1.5, the boss salt bomb at
            // 1.6. Ethereal is set on every frame past 2, and the end sequence runs from 5.
            if (c.dyingFrame > 0)
            {
                float oldDyingFrame = c.dyingFrame;
                c.dyingFrame += frameTime;

                if (c.dyingFrame > 2)
                {
                    c.ethereal = true;
                }

                if (c.dyingFrame > 1.6f && oldDyingFrame <= 1.6f && c.boss == true)
                {
                    QuakeManager.SetQuake(1, c.loc);
                    c.rects.MakeRealSaltBomb();
                }

                // At 1.5, a dying unit with ai 33 or 34 sets hp to 0 on every other existing
                // character with ai 32, 33 or 34 that still has health.
                if (c.dyingFrame > 1.5f && oldDyingFrame <= 1.5f)
                {
                    //Big exe unit.  Kill minibois
                    type = MonsterCatalog.catalog[c.monsterIdx].ai;
                    switch (type)
                    {
                        case 33:
                        case 34:
                            for (int i = 0; i < CharMgr.maxChars; i++)
                            {
                                if (i != c.ID && CharMgr.character[i].exists)
                                {
                                    int type2 = MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].ai;
                                    switch (type2)
                                    {
                                        case 32:
                                        case 33:
                                        case 34:
                                            if (CharMgr.character[i].hp > 0)
                                            {
                                                CharMgr.character[i].hp = 0;
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                    }

                    //Special deaths..
                    if (MonsterCatalog.catalog[c.monsterIdx].texture == "blob")
                    {
                        // Characters with the 'blob' texture are forced to 0 hp, and if they carry
                        // a player's salt it is recovered.
                        c.hp = 0;

                        if (PlayerMgr.IsSaltCharacter(c))
                        {
                            PlayerMgr.RecoverSalt(c);
                        }
                    }

                    // A boss dying on layer 6 or 7 starts words mode unless words mode is already
                    // running.
                    if (c.boss == true && GameStateManager.wordsFrame <= 0)
                    {
                        int layer = CharCols.GetLayer(c.loc);
                        if (layer == 6 || layer == 7)
                        {
                            GameStateManager.SetWordsMode(1);
                            GameStateManager.vanquishedFrame = 0;
                        }
                    }

                    // Deaths in 'gibbed' or 'gibcap' skip the drop; every other animation tries to
                    // drop for the last hitter.
                    switch (c.anim.animName)
                    {
                        case "gibbed":
                        case "gibcap":
                            break;
                        default:
                            death.TryDropOnDeath(c.lastHitBy);
                            break;
                    }
                }

                Player p2 = c.GetPlayer();
                if (p2 != null)
                {
                    UpdateDyingPlayerChar(p2, oldDyingFrame);
                }

                // This block runs on every frame past 5, not once, so it keeps waiting: the main
                // player until uberDeadFrame reaches 5, and non-players on layer 6 or 7 until they
                // leave the screen.
                if (c.dyingFrame > 5)
                {
                    //Refresh when the player respawns so the saves are also fresh
                    MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

                    if (p2 != null)
                    {
                        // With no coop player set, the main character waits for uberDeadFrame,
                        // then drops a carried torch, respawns, recentres the scroll and refreshes
                        // sanctuaries; any other player character respawns at once. With a coop
                        // player set, nothing respawns here.
                        if (GameStateManager.coopPlayerIdx <= -1)
                        {
                            bool isPrimary = (GameStateManager.GetMainCharacter().ID == c.ID);
                            if (isPrimary)
                            {
                                if (GameStateManager.uberDeadFrame >= 5)
                                {
                                    GameStateManager.uberDeadFrame = 0;
                                    //Respawn Sequence could be scripted differently.

                                    c.update.CheckDropTorch(p2);
                                    death.Respawn(p2);
                                    ScrollManager.scroll = c.loc;
                                    MapMgr.SanctuaryRefresh();
                                }
                            }
                            else
                            {
                                death.Respawn(p2);
                            }
                        }
                    }
                    else
                    {
                        // Non-player bodies on layer 6 or 7 stay until their screen position
                        // leaves the screen rectangle; on other layers they are removed at once.
                        int nonP2Layer = CharCols.GetLayer(c.loc);
                        if (nonP2Layer == 6 || nonP2Layer == 7)
                        {
                            Vector2 loc = ScrollManager.GetScreenLoc(c.loc, 0);

                            if (loc.X < 0 || loc.Y < 0 || loc.X > ScrollManager.screenSize.X || loc.Y > ScrollManager.screenSize.Y)
                            {
                                death.KillMe();
                            }
                        }
                        else
                        {
                            death.KillMe();
                        }
                    }

                    if (c.anim.animName == "prayout")
                    {
                        c.update.death.DraggingRevive(p2);
                    }
                }
            }
            #endregion
            #endregion
        }


        //Xbox - 4
        private void UpdatePlayerChar(Player p, Vector2 pLoc)
        {
            #region Lastness
            // Grounded players refill air glides and the double jump; their position history is
            // not recorded while the 'hitlanddie' animation plays.
            if (c.state == Character.STATE_GROUND)
            {
                canAirGlide = MAX_AIR_GLIDES;
                canDoubleJump = true;

                if (c.anim.animName != "hitlanddie")
                {
                    lastGroundedLoc = c.loc;
                    grabLastGroundedLoc = c.loc;

                    // Only floors whose collision value is outside 90 to 99, 1101 to 1102 and 100
                    // to 1099 become lastSafeGroundedLoc.
                    int layer = CharCols.GetCol(c.loc + new Vector2(0, 4));
                    if (!(layer >= 90 && layer <= 99) &&
                        !(layer >= 1101 && layer < 1103) && !(layer >= 100 && layer < 1100))
                    {
                        lastSafeGroundedLoc = c.loc;
                    }
                }
            }
            else
            {
                // Ladder animations and 'slided' count as grounded for these records and refills.
                switch (c.anim.animName)
                {
                    case "ladder":
                    case "ladderup":
                    case "ladderdown":
                    case "slided":
                        lastGroundedLoc = c.loc;
                        grabLastGroundedLoc = c.loc;
                        canAirGlide = MAX_AIR_GLIDES;
                        canDoubleJump = true;
                        break;
                }
            }
            #endregion

            // Leaving is blocked once desecrationFrame passes 6: if this frame's move took the
            // player out of the sanctuary, X is put back to pLoc.
            if (pSanct > -1)
            {
                if (MapMgr.sanctuaryMgr.sanctuaries[pSanct].desecrationFrame > 6)
                {
                    if ((MapMgr.sanctuaryMgr.GetSanctuaryIn(c)) == -1)
                    {
                        c.loc.X = pLoc.X;
                    }
                }
                else if (MapMgr.sanctuaryMgr.sanctuaries[pSanct].desecrationFrame <= 0)
                {
                    // Desecration starts only while none is running, and only for the non-coop
                    // player in a non-shrine sanctuary. The trigger is either a negative standing
                    // with its creed, or corruption of at least 100 with no level in a creed other
                    // than 0. Both cases start wave 1 of 3 and set the standing to -1.
                    if (p.ID != GameStateManager.coopPlayerIdx)
                    {
                        int desrcIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                        if (desrcIdx > -1)
                        {
                            if (MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].shrine == false)
                            {
                                if (p.creedStanding[MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].creed] < 0)
                                {
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationFrame = 1;
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationWave = 1;
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationWavesTotal = 3; //you gotta kill them ALL!!
                                    p.creedStanding[MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].creed] = -1;
                                }
                                else if (p.corruption >= 100 && p.creedLevel[MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].creed] <= 0 &&
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].creed != 0) //Dead Prayers not creed
                                {
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationFrame = 1;
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationWave = 1;
                                    MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].desecrationWavesTotal = 3; //you gotta kill them ALL!!
                                    p.creedStanding[MapMgr.sanctuaryMgr.sanctuaries[desrcIdx].creed] = -1;
                                }
                            }
                        }
                    }
                }
            }
            else if (MapMgr.sanctuaryMgr.GetSanctuaryIn(c) > -1)
            {

                // Reached when the player was outside any sanctuary before moving and is inside
                // one after. The non-coop player's respawn point becomes the pre-move location,
                // dropped to the ground.
                if (pSanct == -1)
                {
                    if (p.ID != GameStateManager.coopPlayerIdx)
                    {
                        p.sanctuaryRespawnLoc = pLoc;
                        p.sanctuaryRespawnLoc.Y = CharCols.GetGround(p.sanctuaryRespawnLoc);
                    }
                }
            }

        }

        /// <summary>
        /// Hostile sanctuary NPC
        /// </summary>
        /// <returns></returns>
        private bool UpdateHostileSanctuaryNPC()
        {
            // Only during desecration. A character more than 64 units beyond the sanctuary's left
            // or right edge is handled here, and the method returns true so Update stops for the
            // frame; with left at 10 the limit is 576.
            if (MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].desecrationFrame > 0)
            {
                if (c.loc.X < MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].left * 64f - 64 ||
                    c.loc.X > MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].right * 64f + 64)
                {
                    bool undesecrate = false;
                    // If the character fills a sanctuary slot, each matching slot is freed and the
                    // character is removed; otherwise it is pushed back to the horizontal limits
                    // and below the top edge at top times 32.
                    for (int i = 0; i < MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar.Length; i++)
                    {
                        if (MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx == c.ID)
                        {
                            MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx = -1;
                                        undesecrate = true;
                        }
                    }

                    if (undesecrate == true)
                    {
                        c.exists = false;
                    }
                    else
                    {

                        if (c.loc.X < MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].left * 64f - 64)
                        {
                            c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].left * 64f - 64;
                        }
                        if (c.loc.X > MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].right * 64f + 64)
                        {
                            c.loc.X = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].right * 64f + 64;
                        }
                        if (c.loc.Y < MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].top * 32f)
                        {
                            c.loc.Y = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].top * 32f;
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        private bool UpdateSpawningCreature(MonsterDef mDef, float frameTime)
        {
            // flags 8 creatures are set to 'deadin' on every frame this runs, whatever spawnin's
            // value.
            if (mDef.flags == 8)
            {
                c.anim.SetAnimation("deadin", true, false);
            }
            // Above 1, spawnin only counts down while the creature is on a player's screen with a
            // margin of 200 units horizontally and 100 vertically.
            if (c.spawnin > 1)
            {
                //Count trigger is looped so that 2 player games are possible
                int playerLoopCnt = 1;
                if (GameStateManager.coopPlayerIdx > -1)
                {
                    playerLoopCnt++;
                }
                // With a coop player, the shared ScrollManager scroll and zoom are switched to
                // each player's camera in turn and restored after, so GetScreenLoc measures
                // against that player's view. A creature visible to both players counts down twice
                // in one frame.
                for (int i = 0; i < playerLoopCnt; i++)
                {
                    Vector2 oldScroll = ScrollManager.scroll;
                    float oldZoom = ScrollManager.zoom;
                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        Player quickP = i == 0 ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();
                        ScrollManager.scroll = quickP.camMgr.scroll;
                        ScrollManager.zoom = quickP.camMgr.zoom;
                    }

                    Vector2 sLoc = ScrollManager.GetScreenLoc(c.loc, 0);
                    if (sLoc.X > 200 && sLoc.Y > 100 && sLoc.X < ScrollManager.screenSize.X - 200 && sLoc.Y < ScrollManager.screenSize.Y - 100)
                    {
                        c.spawnin -= frameTime;
                        // On crossing 1, the spawn only goes ahead if fewer than 4 live, already
                        // spawned team-1 characters are on screen inside a 100-unit margin;
                        // otherwise spawnin is rerolled to between 1.5 and 3 and the wait starts
                        // again.
                        if (c.spawnin <= 1)
                        {
                            //Deadins don't spawn if there are too many entries on the screen.  This makes playing against multiple
                            //spawners fair.
                            int entryCount = 0;
                            for (int j = 0; j < CharMgr.maxChars; j++)
                            {
                                if (CharMgr.character[j].exists == true && CharMgr.character[j].team == 1 && CharMgr.character[j].spawnin < 1 && CharMgr.character[j].hp>0)
                                {
                                    sLoc = ScrollManager.GetScreenLoc(CharMgr.character[j].loc, 0);
                                    if (sLoc.X > 100 && sLoc.X < ScrollManager.screenSize.X - 100 && sLoc.Y > 100 && sLoc.Y < ScrollManager.screenSize.Y - 100)
                                    {
                                        entryCount++;
                                    }
                                }
                            }

                            if (entryCount < 4)
                            {
                                c.anim.SetAnimation("deadin", true, true);
                            }
                            else
                            {
                                c.spawnin = Rand.GetRandomFloat(1.5f, 3);
                            }
                        }
                    }
                    ScrollManager.scroll = oldScroll;
                    ScrollManager.zoom = oldZoom;
                }
                // Returning true makes Update skip everything else for this frame.
                return true;
            }

            // At or below 1 the creature updates normally while spawnin keeps counting down.
            c.spawnin -= frameTime;
            
            return false;
        }

        private void UpdateSleepingCreature(MonsterDef mDef)
        {
            // Dormant flags-8 creatures that are still spawning hold the 'deadin' animation and do
            // nothing else.
            if (c.spawnin > 0)
            {
                if (mDef.flags == 8)
                {
                    c.anim.SetAnimation("deadin", true, false);
                    return;
                }
            }

            // When GetIdle returns false and the type is not 8, ai 12, 31 and 9 go to 'sleep';
            // others go to 'idle' unless they are in 'inactive' or 'activate', which are left to
            // play.
            if (mDef.GetIdle(c) == false)
            {
                if (mDef.type != 8)
                {
                    if (mDef.ai == 12 || mDef.ai == 31 || mDef.ai == 9)
                    {
                        c.anim.SetAnimation("sleep");
                    }
                    else if (c.anim.animName != "inactive" && c.anim.animName != "activate")
                    {
                        c.anim.SetAnimation("idle");
                    }
                }
            }
        }

        private void UpdateTripwire()
        {
            // Only checked while not already firing. A trigger is any other existing character of
            // monster type below 2 or above 6 that is a player or grounded, is not in 'walk', and
            // is within 4 units vertically and 16 horizontally; the wire also needs a non-null
            // flag.
            if (c.anim.animName != "fire")
            {
                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (CharMgr.character[i].exists == true)
                    {
                        int type = MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type;
                        if (type < 2 || type > 6)
                        {
                            if (CharMgr.character[i].playerIdx > -1 || CharMgr.character[i].state == Character.STATE_GROUND)
                            {
                                if (CharMgr.character[i].anim.animName != "walk")
                                {
                                    if (i != c.ID &&
                                            CharMgr.character[i].loc.Y < c.loc.Y + 4 && CharMgr.character[i].loc.Y > c.loc.Y - 4 &&
                                            CharMgr.character[i].loc.X < c.loc.X + 16 && CharMgr.character[i].loc.X > c.loc.X - 16 && c.flag != null)
                                    {
                                        // Every live character with an equal flag, which can
                                        // include this one, is aggroed and set to fire. The outer
                                        // scan continues, so further triggering characters repeat
                                        // this.
                                        c.anim.SetAnimation("fire", true, true);
                                        for (int j = 0; j < CharMgr.maxChars; j++)
                                        {
                                            if (CharMgr.character[j].exists == true && CharMgr.character[j].hp > 0)
                                            {
                                                if (CharMgr.character[j].flag != null)
                                                {
                                                    if (CharMgr.character[j].flag == c.flag)
                                                    {
                                                        CharMgr.character[j].aggrod = true;
                                                        CharMgr.character[j].anim.SetAnimation("fire", true, true);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UPDATE WHEN DYING
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pDyingFrame"></param>
        private void UpdateDyingPlayerChar(Player p, float pDyingFrame)
        {
            
            // Starts the dying character sequence once, when dyingFrame crosses 2.
            if (c.dyingFrame > 2 && pDyingFrame <= 2)
            {
                CharSequenceMgr.SetDying(c);
            }

            // When dyingFrame reaches the player's createSaltStatueFrame: on layer 6 or 7 the
            // statue is cancelled with -1 and words mode starts; elsewhere the death is recorded.
            if (p.createSaltStatueFrame > 0 && c.dyingFrame >= p.createSaltStatueFrame)
            {
                int layer = CharCols.GetLayer(c.loc + new Vector2(0, -10));
                if (layer == 7 || layer == 6)
                {
                    p.createSaltStatueFrame = -1;
                    GameStateManager.SetWordsMode(1);
                }
                else
                {
                    // Deaths count up, and 10% of gold is lost with truncation: 1234 gold loses
                    // 123 and keeps 1111.
                    p.deaths++;

                    //Lose money when you die
                    p.gold -= (int)(p.gold * .1f);

                    // Salt goes to the last hitter only if that character is alive, has a positive
                    // origVec on both axes, does not use ai 30, and is not monster type 2 through
                    // 8. In every other case, including no last hitter, it goes to
                    // lastSafeGroundedLoc.
                    if (c.lastHitBy == -1)
                    {
                        death.SetSaltTaker(p, lastSafeGroundedLoc);
                    }
                    else
                    {
                        Character lastHitByChar = CharMgr.character[c.lastHitBy];

                        if (lastHitByChar.origVec.X > 0 && lastHitByChar.origVec.Y > 0 && 
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].ai != 30 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 6 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 5 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 8 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 2 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 3 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 7 &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[lastHitByChar.monsterIdx].type != 4)
                        {
                            if (CharMgr.character[c.lastHitBy].hp > 0)
                            {
                                death.SetSaltTaker(p, c.lastHitBy);
                            }
                            else
                            {
                                death.SetSaltTaker(p, lastSafeGroundedLoc);
                            }
                        }
                        else
                        {
                            death.SetSaltTaker(p, lastSafeGroundedLoc);
                        }
                    }

                    // With challenge 0 active in category 0, a death outside layers 6 and 7 sets a
                    // flag on the player.
                    if (p.challenge.category[0].activeChallenge == 0)
                    {
                        int curLayer = CharCols.GetLayer(c.loc + new Vector2(0, -10));
                        if (curLayer != 6 && curLayer != 7)
                        {
                            p.SetFlag("_#_DED4EVAR_#_");
                        }
                    }
                }
            }
        }

        public void CheckObeliskLimit(Vector2 pLoc)
        {
            // Fires when the tile ten units below the pre-move location has collision value 14.
            // The character moves 110 units down, buff 16 is set to 0, a sound and 21 particles
            // play, and a character not yet airborne switches to 'fly' with zero vertical speed.
            if (CharCols.GetCol(pLoc + new Vector2(0, 10)) == 14)
            {
                c.loc.Y += 110;
                c.buffs.SetBuff(16, 0);
                Sound.Play3DSound("vertigo1", c.loc, 0);
                ParticleManager.AddBackAdditiveParticle(124, c.loc, new Vector2(), 0, 0, 0, c.ID);

                // Twenty particles start within 40 units either side and up to 120 above, with a
                // vertical velocity between -200 and 0.
                for (int i = 0; i < 20; i++)
                {
                    ParticleManager.AddAdditiveParticle(113, c.loc + Rand.GetRandomVec2(-40, 40, -120, 0),
                        Rand.GetRandomVec2(-10,10, -200, 0),
                        Rand.GetRandomFloat(0, .5f), 0, -1, -1);
                }

                if (c.state != Character.STATE_AIR)
                {
                    c.state = Character.STATE_AIR;
                    c.anim.SetAnimation("fly");
                    c.traj.Y = 0;
                }
            }
        }

        public void TryStaminaSlowed()
        {
            // Players at zero or negative stamina get slowed attacks; this method only sets the
            // flag and never clears it.
            if (c.playerIdx > -1)
            {
                if (c.stamina <= 0)
                {
                    c.anim.slowAttack = true;
                }
            }
        }

        /// <summary>
        /// Used when important items are equipped.  Fast check.
        /// </summary>
        public void CheckSanctuaryClaim()
        {
            Player p = c.GetPlayer();
            if (p != null)
            {
                // The claim for the sanctuary the player stands in is itself a sanctuary index and
                // may differ from it; only values 0 to 999 on non-shrine sanctuaries, with a creed
                // equipped, go on.
                int sIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                if (sIdx > -1)
                {
                    int sanctClaim = p.prompts.GetSanctuaryClaim(sIdx);
                    if (sanctClaim > -1 && sanctClaim < 1000)
                    {
                        if (MapMgr.sanctuaryMgr.sanctuaries[sanctClaim].shrine == false)
                        {
                            if (p.playerInv.GetEquippedCreed() > -1)
                            {
                                // The first catalog value of the selected category-4 consumable
                                // becomes the drawn consumable, and that consumable is marked for
                                // use.
                                int quickType = (int)LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx].values[0];
                                c.equipment.useConsumable = c.equipment.selConsumable;

                                c.anim.SetAnimation("icon");

                                //one unit from it in the correct direction
                                Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanctClaim];
                                // The player is placed 69 units from the claimed sanctuary's
                                // location, on its left when facing 1 and on its right otherwise,
                                // and stopped.
                                float xOff = 69;
                                if (c.face == 1)
                                {
                                    c.loc.X = s.loc.X - xOff;
                                }
                                else
                                {
                                    c.loc.X = s.loc.X + xOff;
                                }

                                c.traj = new Vector2();

                                c.draw.consumableIdx = quickType;
                            }
                        }
                    }
                }
            }
        }

        public bool CheckDropTorch(Player p)
        {
            bool isTorch = false;
            // Offhand catalog indices of 128 and above refer to weapon-category items at index
            // minus 128; the offhand holds a torch when that weapon's type is 15.
            if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length)
            {
                if (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15)
                {
                    isTorch = true;
                }
            }
            if (isTorch==true)
            {
                //Set back to offhand item or offhandless state.
                    if (offhandTorchCatalogIdx > -1)
                    {
                        // The stored inventory entry goes back into the offhand, and for a
                        // weapon-category item the 128 offset is added again so the slot keeps the
                        // same encoding.
                        c.equipment.loadout[c.equipment.loadoutIdx, 1].SetFromInventory(offhandTorchCatalogIdx, c);

                        //Revert to weapon ownership of the torch
                        if (p.playerInv.inventory[offhandTorchCatalogIdx].category == 0)
                        {
                            c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx += 128;
                        }
                        offhandTorchCatalogIdx = -1;
                        // A restored category-4 item makes the loadout two-handed; with nothing
                        // stored, the offhand is emptied and also marked two-handed.
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 4)
                        {
                            c.equipment.twoHanded[c.equipment.loadoutIdx] = true;
                        }
                    }
                    else
                    {
                        c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx = -1;
                        c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx = -1;
                        c.equipment.twoHanded[c.equipment.loadoutIdx] = true; //No shield?
                    }
                    // Returns true only when a torch was in the offhand, whether or not something
                    // replaced it.
                    return true;
            }
            return false;
        }

        public void DoJump() //Xbox - 2
        {
            // Weight class 4 cannot jump, and neither can a character on an active platform of
            // type 4 or 5.
            if (c.equipment.active == true && c.stats.GetWeightClass((InvLoot)null) == 4)
            {
                return;
            }

            if (c.platform > -1)
            {
                int type = MapMgr.entityMgr.platform[c.platform].type;
                if (type == 4 || type == 5)
                {
                    if (MapMgr.entityMgr.platform[c.platform].active == true)
                    {
                        return;
                    }
                }
            }

            // Holding down over a floor that allows it drops through: the character goes airborne
            // with zero trajectory and dropFrame set to .25. Otherwise only the jump animation
            // starts, with the block variant kept while blocking.
            if (JumpDrop() == true)
            {
                //This will be for block combos, when that whole thing works again.
                switch (c.anim.animName)
                {
                    case "block":
                    case "blockadv":
                    case "blockret":
                        c.anim.SetAnimation("blockfly");
                        break;
                    default:
                        c.anim.SetAnimation("fly");
                        break;
                }

                c.state = Character.STATE_AIR;
                c.traj.Y = 0;
                c.traj.X = 0;
                dropFrame = .25f;
            }
            else
            {
                //This will be for block combos, when that whole thing works again.
                switch (c.anim.animName)
                {
                    case "block":
                    case "blockadv":
                    case "blockret":
                        c.anim.SetAnimation("blockjump");
                        break;
                    default:
                        c.anim.SetAnimation("jump");
                        break;
                }
            }
        }

        private void MakeSwooshDraws()
        {
            // Particles only come from players with a primary weapon in inventory. The element
            // starts as the weapon's elemental value, is replaced by loot flags 1 to 6 when set,
            // and then by magic buffs; without a positive element nothing is drawn.
            int datType = 0; //sword or grab or missile or cutlass
            int element = -1;

            //Only players have blade particles for now.
            if (c.playerIdx > -1)
            {
                Player p = c.GetPlayer();
                if (c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx > -1)
                {
                    InvLoot l = p.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, 0].invIdx];
                    element = l.elemental;

                    //This overrides elemental.
                    switch(LootCatalog.category[l.category].loot[l.catalogIdx].flags)
                    {
                        case 1:
                            element = 1;
                            break;
                        case 2:
                            element = 2;
                            break;
                        case 3:
                            element = 3;
                            break;
                        case 4:
                            element = 4;
                            break;
                        case 5:
                            element = 5;
                            break;
                        case 6:
                            element = 6;
                            break;
                    }

                    // Magic buff 8 gives element 1, 9 gives 2, 11 gives 3, 10 gives 4, 12 gives 5
                    // and 13 gives 6.
                    switch (c.buffs.GetMagicBuff())
                    {
                        case 8:
                            element = 1;
                            break;
                        case 9:
                            element = 2;
                            break;
                        case 11:
                            element = 3;
                            break;
                        case 10:
                            element = 4;
                            break;
                        case 12:
                            element = 5;
                            break;
                        case 13:
                            element = 6;
                            break;
                    }
                }
            }

            if (element > 0)
            {
                #region TYPE
                // swooshDraw values 32 to 35 select swoosh data sets 0 to 3; any other value keeps
                // set 0.
                switch (c.draw.swooshDraw)
                {
                    case 32:
                        datType = 0;
                        break;
                    case 33:
                        datType = 1;
                        break;
                    case 34:
                        datType = 2;
                        break;
                    case 35:
                        datType = 3;
                        break;
                }
                #endregion TYPE


                Vector2 ppoint = new Vector2();

                int swooshLen = ParticleManager.swooshData[datType].Length;
                for (int i = 0; i < swooshLen; i++)
                {
                    // Each swoosh point lies along the rotation axis scaled by swooshSize.X,
                    // mirrored by the flip flag, plus along the perpendicular axis scaled by
                    // swooshSize.Y.
                    Vector2 point = new Vector2((float)Math.Cos(c.draw.swooshRotation), (float)Math.Sin(c.draw.swooshRotation)) * c.draw.swooshSize.X * ParticleManager.swooshData[datType][i].X * ((c.draw.swooshFlip == true) ? 1 : -1) +
                        new Vector2((float)Math.Cos(c.draw.swooshRotation + MathHelper.PiOver2), (float)Math.Sin(c.draw.swooshRotation + MathHelper.PiOver2)) * c.draw.swooshSize.Y * ParticleManager.swooshData[datType][i].Y;

                    // For sets 0 and 1 the first point only seeds ppoint, and later particles move
                    // at a tenth of the step from the previous point; sets 2 and 3 emit at every
                    // point with zero velocity.
                    if (datType == 2 || datType == 3 || i > 0)
                    {
                        float frameVal;
                        // frameVal rises then falls along the stroke: with 10 points, i of 2 gives
                        // .2 and i of 7 gives .3. The particle scale is frameVal times .1 plus
                        // .025, so .045 and .055.
                        if (i < swooshLen / 2)
                        {
                            frameVal = ((float)i / (float)swooshLen);
                        }
                        else
                        {
                            frameVal = (1 - ((float)i / (float)swooshLen));
                        }
                        if (element > 0)
                        {
                            int elementType;
                            // Element 6 uses particle type 3, element 3 type 4, and every other
                            // element type 5.
                            switch (element)
                            {
                                case 6:
                                    elementType = 3;
                                    break;
                                case 3:
                                    elementType = 4;
                                    break;
                                default:
                                    elementType = 5;
                                    break;
                            }

                            int dur = 40;
                            Vector2 at = c.draw.swooshLoc + point;
                            Vector2 traj = (datType == 2 || datType == 3) ? new Vector2() : (ppoint - point) * .1f;
                            ParticleManager.AddParticle(elementType, dur, at, traj, frameVal * .1f + .025f, Trig.GetAngle(point, ppoint), element, c.ID);

                            // CoinToss(.4f) decides whether a second particle with duration 41 is
                            // added at the same spot.
                            if (Rand.CoinToss(.4f))
                            {
                                dur = 41;
                                at = c.draw.swooshLoc + point;
                                traj = (datType == 2 || datType == 3) ? new Vector2() : (ppoint - point) * .1f;
                                ParticleManager.AddParticle(elementType, dur, at, traj, frameVal * .1f + .025f, Trig.GetAngle(point, ppoint), element, c.ID);
                            }
                        }
                    }

                    ppoint = point;
                }
            }

            // swooshDraw is cleared whether or not particles were made, so each request is handled
            // once.
            c.draw.swooshDraw = 0;
        }

        public float GetRunSpeed()
        {
            MonsterDef mDef = MonsterCatalog.catalog[c.monsterIdx];

            // Non-type-0 monsters use their catalog run speed. Type-0 characters get 300 when tied
            // to a sanctuary with AI job 4. Otherwise they get 500 minus 150 times the load
            // fraction, cut to 60% on negative stamina, or 70 when overloaded. A load of .6 gives
            // 410, or 246 with stamina below 0.
            float runSpd = 400f;
            if (mDef.type != 0)
            {
                runSpd = mDef.runSpeed;
            }
            else
            {
                if (c.sanctuaryIdx > -1 && c.charAI.job == 4)
                {
                    return 300f;
                }
                else
                {
                    float weightPerc = c.stats.GetWeightPerc(null);
                    if (weightPerc <= 1)
                    {
                        runSpd = 500f - weightPerc * 150;

                        if (c.stamina < 0)
                        {
                            runSpd *= .6f;
                        }
                    }
                    else //Overloaded
                    {
                        runSpd = 70f;
                    }
                }
            }

            return runSpd;
        }

        private bool JumpDrop()
        {
            bool isJumpDrop = false;
            // No drop while upside down, without the down key, or on a platform of type 4 or 5.
            if (c.buffs.GetUpsideDown() == true)
            {
                return false;
            }
            isJumpDrop = c.keys.keyDown;
            if (isJumpDrop == true)
            {
                if (c.platform > -1)
                {
                    int type = MapMgr.entityMgr.platform[c.platform].type;
                    if (type == 4 || type == 5)
                    {
                        return false;
                    }
                }

                // Both probes, 8 units left and right of the feet and 4 below, must read one of
                // the values that allow dropping: 0, 5, 6, 7, 90 to 97 or 100 to 1099.
                int col = CharCols.GetCol(c.loc + new Vector2(-8, 4));
                int col2 = CharCols.GetCol(c.loc + new Vector2(8, 4));

                if ((col == 6 || col == 7 ||
                    col == 5 || col == 0 || (col >= 100 && col < 1100) || (col >= 90 && col <= 97)) &&
                    (col2 == 6 || col2 == 7 || col2 == 5 || col2 == 0 || (col2 >= 100 && col2 < 1100) || (col2 >= 90 && col2 <= 97)))
                {
                    return true;
                }
            }

            return false;
        }


        public int DangerClose()
        {
            // Returns the index of the closest character on another team by summed horizontal and
            // vertical distance, or -1. Monster types 0 and 2 to 6 and characters still spawning
            // are skipped. Candidates must be within 250 horizontally, and within 50 vertically
            // when grounded or 200 when airborne; characters in any other state never count.
            int aggroEnemy = -1;
            float vDistVal = -1;

            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                Character cTemp = CharMgr.character[i];

                if (cTemp.exists == false || cTemp.team == this.c.team)
                {
                    continue;
                }

                int type = MonsterCatalog.catalog[cTemp.monsterIdx].type;

                if (type == 0 || (type >= 2 && type <= 6))
                {
                    continue;
                }

                if (cTemp.spawnin > 0)
                {
                    continue;
                }

                Vector2 vDist = cTemp.loc - c.loc;

                if (vDist.X < 0) vDist.X = -vDist.X;
                if (vDist.Y < 0) vDist.Y = -vDist.Y;

                if (vDist.X < 250)
                {
                    if ((cTemp.state == Character.STATE_GROUND && vDist.Y < 50) ||
                        (cTemp.state == Character.STATE_AIR && vDist.Y < 200))
                    {
                        if (aggroEnemy == -1)
                        {
                            vDistVal = vDist.X + vDist.Y;
                            aggroEnemy = i;
                        }
                        else
                        {
                            // Ties keep the earlier index, because only a strictly smaller sum
                            // replaces the current pick.
                            if (vDist.X + vDist.Y < vDistVal)
                            {
                                vDistVal = vDist.X + vDist.Y;
                                aggroEnemy = i;
                            }
                        }
                    }

                }
            }

            return aggroEnemy;
        }


        /// <summary>
        /// 2.00 - CharUpdate
        /// </summary>
        /// <param name="staminaBurn"></param>
        /// <param name="staminaHold"></param>
        internal void BurnStamina(float staminaBurn, float staminaHold)
        {
            // Raising gSP to the current stamina first makes the bar start from the true value, so
            // it only animates the drop.
            if (c.stamina > c.update.gSP)
            {
                c.update.gSP = c.stamina;
            }

            if (c.stamina > c.stats.GetMaxSP())
            {
                c.stamina = c.stats.GetMaxSP();
            }

            // Stamina can go negative but this call never leaves it below -staminaBurn. With
            // stamina 10 and a burn of 30 it becomes -20; from -25 it would reach -55 and is
            // clamped to -30. Already below -staminaBurn, the burn is skipped.
            if (c.stamina >= -staminaBurn)
            {
                c.stamina -= staminaBurn;
                if (c.stamina < -staminaBurn)
                {
                    c.stamina = -staminaBurn;
                }
            }

            // Players also lose maximum stamina: cap damage grows by .25% of the burn, or .1% with
            // ring 29, so a burn of 40 adds .1. It is only added while below half the maximum SP,
            // so one burn can carry it slightly past.
            if (c.playerIdx > -1)
            {
                float reduction = .0025f;
                if (c.stats.GetRingFlag(29) == true)
                {
                    reduction = .001f;
                }
                float staminaDmg = staminaBurn * reduction;
                //50% limit to Stamina Cap reduction
                if (c.spCapDmg < c.stats.GetMaxSP() / 2)
                {
                    c.spCapDmg += staminaDmg;
                }
            }

            // The hold replaces any remaining hold rather than adding to it; Update drains it at
            // 1.5 per second before normal regeneration resumes.
            c.staminaHold = staminaHold;
        }

        /// <summary>
        /// 2.00 - CharUpdate
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="p"></param>
        /// <param name="attackType"></param>
        internal void Damage(Vector2 loc, float p, int attackType)
        {
            // Only positive damage reduces health and updates the bar; the damage particle is
            // added even for zero or negative values.
            if (p > 0)
            {
                ReduceHealth(p);

                // dmgVal restarts from this hit if the bar had expired, otherwise it keeps
                // summing, and the bar is shown for another second.
                if (showHP <= 0)
                {
                    dmgVal = 0;
                }
                dmgVal += p;

                showHP = 1;
                // Characters on either side of a grab get no hit flash.
                if (c.grabbing <=-1 && c.grabbedBy <=-1)
                {
                    hitR = 2;
                    hitG = 2;
                    hitB = 2;
                    hitP = 3;
                }
            }

            ParticleManager.AddNormalParticle(127, loc, new Vector2(), p, 0, attackType, c.ID);
        }

        /// <summary>
        /// to help in our cap of hp damage
        /// </summary>
        /// <param name="p"></param>
        public void ReduceHealth(float p)
        {
            float orgHealth = c.hp;
            c.hp -= p;
            // A hit that would take a living character to 0 or below while it is held by an
            // execution grab leaves it at 1 hp instead.
            if (orgHealth > 0 && c.hp<=0 && c.grabbedByExe>-1)
            {
                c.hp = 1;
            }

            // Players build max-HP cap damage at 10% of the hit, or 5% with ring 28, so a 50-point
            // hit adds 5. Other characters pass their health from before the hit to CheckSalt75.
            if (c.playerIdx > -1)
            {
                float maxReduction = .1f;
                if (c.stats.GetRingFlag(28) == true)
                {
                    maxReduction = .05f;
                }
                c.hpCapDmg += p * maxReduction; //to determine how much max damage was dealt
            }
            else
            {
                HitFunctions.CheckSalt75(c, orgHealth);
            }
        }

        internal void Warp()
        {
            // Moves only when GetWarpVec found a spot, meaning neither coordinate is -1, and
            // clears the AI attack frame again.
            Vector2 newLoc = GetWarpVec(false);
            if (newLoc.X != -1 && newLoc.Y != -1)
            {
                c.loc = newLoc;
                c.charAI.attackFrame = -1;
            }
        }

        /// <summary>
        /// 2.00 - CharUpdate
        /// </summary>
        /// <returns></returns>
        public Vector2 GetWarpVec(bool lineOfSight)
        {
            // The result stays at (-1, -1) when no candidate cell is found. The AI's attackFrame
            // is cleared whenever an AI exists, even if no spot comes back.
            Vector2 v = new Vector2(-1, -1);
            int layer = CharCols.GetLayer(c.loc + new Vector2(0, -4));//Layer to appear on

            if (c.charAI != null)
            {
                c.charAI.attackFrame = -1;
                if (c.charAI.targetIdx > -1)
                {
                    Character tempChar = CharMgr.character[c.charAI.targetIdx];

                    // The target is converted to grid cells of 64 by 32, and ten random columns
                    // within 8 cells of it are tried, skipping any outside the map.
                    int xU = (int)tempChar.loc.X / 64;
                    int yU = (int)tempChar.loc.Y / 32;

                    int yUpRoom = 16;
                    int yDownRoom = 16;
                    int xRoom = 8;

                    for (int i = 0; i < 10; i++)
                    {
                        int tryX = xU + Rand.GetRandomInt(-xRoom, xRoom);
                        if (tryX < 0 || tryX >= MapMgr.map.xUnits)
                        {
                            continue;
                        }
                        //Randomly try to search up or down for a matching layer.
                        if (Rand.CoinToss(.5f) == true)
                        {
                            // This pass scans from tryY = yU + 16 down to yU - 15, so the largest
                            // row index is tried first. A cell qualifies when it is solid and the
                            // cell above it is empty; tryY > 0 keeps the cell above in range.
                            for (int tryY = yU + yDownRoom; tryY > yU - yUpRoom; tryY--)
                            {
                                // A spot is valid where tile tryY is solid and the tile above is
                                // empty, so the character can stand at its top. tryY > 0 keeps
                                // tryY - 1 in range; tryX is checked against the grid above.
                                if (tryY < MapMgr.map.yUnits && tryY > 0 && MapMgr.map.col[tryX, tryY].col != 0 && MapMgr.map.col[tryX, tryY - 1].col == 0)
                                {
                                    // The empty cell must be on the character's own layer; a boss
                                    // may also use the layer of the cell above the target.
                                    if (MapMgr.map.col[tryX, tryY - 1].layer == layer || (c.boss == true && MapMgr.map.col[tryX, tryY - 1].layer == MapMgr.map.col[xU, yU - 1].layer))
                                    {
                                        if (MapMgr.map.col[tryX, tryY - 1].layer != layer)
                                        {
                                            GameLog.WriteLog("Wyrm layer failure");
                                        }
                                        // A match at cell (17, 20) gives (1120, 608) before
                                        // GetGround adjusts Y. A match that then fails the
                                        // line-of-sight or arena check is not returned but stays
                                        // in v; if no later match succeeds, it is what the method
                                        // returns, and the boss fallback below is skipped.
                                        v = new Vector2(tryX * 64 + 32, tryY * 32 - 32);
                                        v.Y = CharCols.GetGround(v);

                                        if (lineOfSight == true)
                                        {
                                            if (c.charAI.CheckLineOfSight(c.loc + new Vector2(0, -16), v + new Vector2(0, -16)) == true)
                                            {
                                                return v;
                                            }
                                        }
                                        else if (c.boss == true)
                                        {
                                            if (CharAI.IsOutOfArena(v) == false)
                                            {
                                                return v;
                                            }
                                        }
                                        else
                                        {
                                            return v;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same checks as the pass above, scanning the other way, from yU - 16
                            // up to yU + 15.
                            for(int tryY = yU - yUpRoom; tryY < yU + yDownRoom; tryY++)
                            {
                                if (tryY < MapMgr.map.yUnits && tryY > 0 && MapMgr.map.col[tryX, tryY].col != 0 && MapMgr.map.col[tryX, tryY - 1].col == 0)
                                {
                                    if (MapMgr.map.col[tryX, tryY - 1].layer == layer || (c.boss == true && MapMgr.map.col[tryX, tryY - 1].layer == MapMgr.map.col[xU, yU - 1].layer))
                                    {
                                        if (MapMgr.map.col[tryX, tryY - 1].layer != layer)
                                        {
                                            GameLog.WriteLog("Wyrm layer failure");
                                        }
                                        v = new Vector2(tryX * 64 + 32, tryY * 32 - 32);
                                        v.Y = CharCols.GetGround(v);

                                        if (lineOfSight == true)
                                        {
                                            if (c.charAI.CheckLineOfSight(c.loc + new Vector2(0, -16), v + new Vector2(0, -16)) == true)
                                            {
                                                return v;
                                            }
                                        }
                                        else if (c.boss == true)
                                        {
                                            if (CharAI.IsOutOfArena(v) == false)
                                            {
                                                return v;
                                            }
                                        }
                                        else
                                        {
                                            return v;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (v.X == -1 || v.Y == -1)
            {
                // For a boss with a target, the fallback uses the target's own cell: a target at
                // (1000, 500) gives (992, 448) before the ground snap.
                if (c.boss == true && c.charAI.targetIdx > -1)
                {
                    Vector2 tLoc = CharMgr.character[c.charAI.targetIdx].loc;
                    // This fallback converts the target's world location to its grid tile and
                    // places the boss there.
                    v = new Vector2(((int)tLoc.X / 64) * 64 + 32, ((int)tLoc.Y / 32) * 32 - 32);
                    v.Y = CharCols.GetGround(v);
                    GameLog.WriteLog("Boss default grid failure");
                }
            }
            return v;
        }

        /// <summary>
        /// 2.00 - CharUpdate
        /// 
        /// Uses durability to track a flame burn cycle.
        /// </summary>
        /// <returns></returns>
        internal bool BurnTorch()
        {
            Player p = c.GetPlayer();
            if (p != null)
            {
                // Every inventory entry of category 4 whose catalog flags are 68 loses
                // Game1.frameTime of durability per call; the first one to run out ends the scan.
                for (int i = 0; i < p.playerInv.inventory.Length; i++)
                {
                    if (p.playerInv.inventory[i] != null)
                    {
                        if (p.playerInv.inventory[i].category == 4)
                        {
                            LootEdit.LootDef defTorch = LootEdit.loot.LootCatalog.category[p.playerInv.inventory[i].category].loot[p.playerInv.inventory[i].catalogIdx];
                            if (defTorch.flags == 68)
                            {
                                p.playerInv.inventory[i].durability -= Game1.frameTime;
                                if (p.playerInv.inventory[i].durability <= 0)
                                {
                                    // RemoveConsumable is called on a spent entry. If it returns
                                    // true, the method returns false; otherwise durability resets
                                    // to the catalog value and true reports a burned-down torch.
                                    if (p.playerInv.RemoveConsumable(i, c, false))
                                    {
                                        //Unable to burn torch because it is the last consumable.
                                        return false;
                                    }
                                    else
                                    {
                                        p.playerInv.inventory[i].durability = defTorch.durability;
                                        //Torch has burned down.
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
