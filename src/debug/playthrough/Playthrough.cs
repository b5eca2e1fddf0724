/*
 * Drives the player's character through a scripted run by faking input every frame. While no
 * script runs, it logs landings, NPC talks and arena or sanctuary changes so that new steps can be
 * written. StartPlayback loads the step array, and UpdatePlay, called each frame, works on
 * sequence[curStep]. stepFrame grows by Game1.frameTime and doubles as a phase number, pushed back
 * after each simulated press to space presses out. Raising curStep ends a step and clears
 * stepFrame and timeoutFrame, and Draw reads the same state to fade the screen around a teleport
 * warp and to print the console log.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.map.triggers;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.sanctuary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectTower.debug.playthrough
{
      public class Playthrough
      {
            /// <summary>
            /// Steps of the current run, filled by StartPlayback. UpdatePlay only acts on a step
            /// while curStep is a valid index into this array, and stops playback once curStep runs
            /// past its end.
            /// </summary>
            public PlaythroughStep[] sequence;
            /// <summary>
            /// Source of the step array, created on the first StartPlayback and reused by later
            /// starts.
            /// </summary>
            PlaythroughPlay play;
            /// <summary>
            /// Index of the step being performed. Each handler moves on by incrementing it, and the
            /// arena handler can also move it back to an earlier teleport step. Any change, forward
            /// or back, is detected after the step switch and resets both step timers.
            /// </summary>
            public int curStep;
            /// <summary>
            /// Time spent in the current step, used as a phase counter. Its integer part picks the
            /// branch inside each handler, and handlers assign values such as 1 or 2 to return to a
            /// phase start. An action guarded by stepFrame &gt; 1.5 that then sets stepFrame = 1
            /// therefore repeats at most once per half unit of frame time.
            /// </summary>
            public float stepFrame;
            /// <summary>
            /// True while a script runs. When false, UpdatePlay records state changes instead of
            /// playing, and Draw skips the teleport fade.
            /// </summary>
            public bool playing;

            /// <summary>
            /// Logged lines with the newest first, created lazily by AddConsole and drawn by Draw.
            /// </summary>
            List<StringBuilder> console;

            /// <summary>
            /// Snapshots from the previous recording frame, compared with the current values so
            /// that only changes are logged, such as the air-to-ground transition or a new arena
            /// index. The arena and sanctuary snapshots start at -1, so nothing is logged while the
            /// character begins outside both.
            /// </summary>
            int pState;
            bool pMenuActive;
            string pMenuFlag;
            int pMenuLevel;
            bool pDialogActive;
            int pArenaIdx = -1;
            int pSanctIdx = -1;

            /// <summary>
            /// Starts playback from step 0 with the sequence PlaythroughPlay returns at this
            /// moment. timeoutFrame and playthroughFrame keep whatever values they already hold.
            /// </summary>
            public void StartPlayback(Player p, Character c)
            {
                  if(play == null)
                  {
                        play = new PlaythroughPlay();
                  }

                  sequence = play.GetPlaythrough();
                  // Setting curStep directly does not pass through the change check in UpdatePlay,
                  // so stepFrame is cleared here by hand.
                  curStep = 0;
                  stepFrame = 0;
                  playing = true;
            }

            /// <summary>
            /// Tells whether a consumable belongs to a creed the player has advanced in. The item's
            /// flags must equal one of the seven creed markers, and the player's creedLevel entry
            /// for that creed must be above zero. For example, an item flagged _HASAN returns true
            /// only once creedLevel[HASAN] is at least 1. The shrine-creed step uses this test to
            /// pick its offering in equipped slots, the inventory and the picker.
            /// </summary>
            bool IsLootForCreed(Player p, LootEdit.LootDef lDef)
            {
                  switch(lDef.flags)
                  {
                        case LootEdit.LootDef._ARASH:
                              if(p.creedLevel[(int)Creed2.CreedEnum.ARASH] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._HASAN:
                              if(p.creedLevel[(int)Creed2.CreedEnum.HASAN] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._EXILE:
                              if(p.creedLevel[(int)Creed2.CreedEnum.EXILE] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._SARISA:
                              if(p.creedLevel[(int)Creed2.CreedEnum.SARISA] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._TALES:
                              if(p.creedLevel[(int)Creed2.CreedEnum.TALES] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._REGDAR:
                              if(p.creedLevel[(int)Creed2.CreedEnum.REGDAR] > 0)
                                    return true;
                              break;
                        case LootEdit.LootDef._MEDEA:
                              if(p.creedLevel[(int)Creed2.CreedEnum.MEDEA] > 0)
                                    return true;
                              break;

                  }

                  // Any flag value outside the seven creed cases falls through to false.
                  return false;
            }

            /// <summary>
            /// Period of the marker particle: one is spawned each time playthroughFrame crosses a
            /// multiple of 15.
            /// </summary>
            const int pTimerFrame = 15;
            /// <summary>
            /// Total frame time accumulated while playing. It is only read by the marker period
            /// check and is not reset by StartPlayback.
            /// </summary>
            float playthroughFrame;
            /// <summary>
            /// Time spent in the current step, like stepFrame but never pushed back by the phase
            /// logic. Steps compare it with 30 or 60 to snap the character into place or retry. It
            /// is cleared when the step index changes and by the purchase retry.
            /// </summary>
            float timeoutFrame;
            /// <summary>
            /// Where the character stood when a teleport jump started. The jump arc interpolates
            /// from here to the step's location.
            /// </summary>
            Vector2 jumpPoint;
            /// <summary>
            /// Per-frame entry point. While playing, it stops on end conditions, keeps a marker
            /// particle going and makes the character fight nearby enemies. It then runs the
            /// handler for the current step and afterwards resets the step timers if the step
            /// changed. Actions are key flags set on p and c, apart from the direct position writes
            /// used for snaps, jumps and warps. While not playing, it logs changes of state for
            /// authoring new steps.
            /// </summary>
            public void UpdatePlay(Player p, Character c)
            {
                  if(playing)
                  {
                        // Playback ends once the player's endGameFrame is positive or the
                        // character's Y passes 47900. Only playing is cleared; curStep and the
                        // timers are left as they are.
                        if(p.endGameFrame > 0 || c.loc.Y > 47900)
                        {
                              playing = false;
                              return;
                        }

                        // The previous total is kept so the check below can find the frame on
                        // which a 15-unit boundary is crossed.
                        float pPlayFrame = playthroughFrame;
                        playthroughFrame += Game1.frameTime;
                        timeoutFrame += Game1.frameTime;
                        // Integer division by pTimerFrame only changes value across a boundary.
                        // Going from 29.9 to 30.1 gives 1 then 2, so exactly one particle is
                        // spawned on that frame.
                        if((int)(pPlayFrame / pTimerFrame) != (int)(playthroughFrame / pTimerFrame))
                        {
                              // Spawn a marker particle each time the play timer ticks over.
                              int idx = 104;
                              // The particle appears at a random horizontal offset of up to 50
                              // either side of the character, on the ground found from a point 30
                              // units above the character.
                              Vector2 loc = new Vector2(c.loc.X + Rand.GetRandomFloat(-50, 50), CharCols.GetGround(c.loc + new Vector2(0, -30)));
                              Vector2 traj = new Vector2(0, 0);
                              ParticleManager.AddAdditiveParticle(idx, loc, traj, 0, 0, 23, c.ID);
                        }

                        // p.UpdateGamepad runs before any scripted key flags are set this frame.
                        p.UpdateGamepad();

                        // DebugMgr.godMode is set on every playing frame; nothing in this class
                        // sets it back when playback stops.
                        DebugMgr.godMode = true;

                        // While the character stands on an active platform of type 4 or 5, the
                        // frame ends here. stepFrame is not advanced and neither combat nor step
                        // logic runs, but playthroughFrame and timeoutFrame have already grown. A
                        // long ride can therefore push a step past its timeout.
                        if(c.platform > -1)
                        {
                              if(MapMgr.entityMgr.platform[c.platform].type == 4 ||
                                    MapMgr.entityMgr.platform[c.platform].type == 5)
                              {
                                    if(MapMgr.entityMgr.platform[c.platform].active)
                                    {
                                          return;
                                    }
                              }
                        }

                        // Step index and phase time from before this frame's update. pStep detects
                        // a step change after the switch, and pFrame lets handlers fire an action
                        // only on the frame a time boundary is crossed.
                        int pStep = curStep;
                        float pFrame = stepFrame;
                        stepFrame += Game1.frameTime;

                        // Guards the combat scan and every handler against a curStep outside the
                        // array, including -1.
                        if(curStep > -1 && curStep < sequence.Length)
                        {
                              // Automatic combat runs before the step handler on every frame: a
                              // qualifying enemy near the character makes it run toward that enemy
                              // and attack. When several enemies qualify, the last one in the
                              // character array decides the direction. The step handler may add
                              // movement keys afterwards on the same frame.
                              for(int i = 0; i < CharMgr.maxChars; i++)
                              {
                                    if(CharMgr.character[i].exists)
                                    {
                                          MonsterEdit.monsters.MonsterDef m = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx];
                                          
                                          // A character counts as a target only if it exists, is
                                          // alive, is done spawning and is not on the player's
                                          // team. Its monster type must also be none of neutral,
                                          // sentry, ranged or plant, and its flags must not equal
                                          // FLAG_GROUND.
                                          if(CharMgr.character[i].hp > 0 && m.type != (int)MonsterEdit.monsters.MonsterDef.MonsterTypes.TYPE_NEUTRAL
                                                && m.type != (int)MonsterEdit.monsters.MonsterDef.MonsterTypes.TYPE_SENTRY && m.type != (int)MonsterEdit.monsters.MonsterDef.MonsterTypes.TYPE_RANGED
                                                && m.type != (int)MonsterEdit.monsters.MonsterDef.MonsterTypes.TYPE_PLANT && m.flags != (int)MonsterEdit.monsters.MonsterDef.MonsterTypeFlags.FLAG_GROUND
                                                && !ProjectTower.hit.HitTeam.GetSameTeam(c, CharMgr.character[i])
                                                && CharMgr.character[i].spawnin < 1)
                                          {
                                                Vector2 dist;
                                                dist = CharMgr.character[i].loc - c.loc;
                                                float checkX = 100;
                                                float checkY = 50;
                                                // The box is open on every side, 100 units
                                                // horizontally and 50 vertically from the character,
                                                // so an enemy exactly 100 units away is ignored.
                                                if(dist.X > -checkX && dist.X < checkX && dist.Y > -checkY && dist.Y < checkY)
                                                {
                                                      // An enemy at exactly the same X sets no keys, so no
                                                      // attack is triggered by it.
                                                      if(CharMgr.character[i].loc.X < c.loc.X)
                                                      {
                                                            c.keys.keyLeftRun = true;
                                                            c.keys.keyRightRun = false;
                                                            c.keys.keyAttack = true;
                                                      }

                                                      if(CharMgr.character[i].loc.X > c.loc.X)
                                                      {
                                                            c.keys.keyLeftRun = false;
                                                            c.keys.keyRightRun = true;
                                                            c.keys.keyAttack = true;
                                                      }
                                                }
                                          }
                                    }
                              }

                              // Each handler reads sequence[curStep].idx and .location in its own
                              // way, as noted per case, and ends its step by incrementing curStep.
                              switch(sequence[curStep].command)
                              {
                                    // Buys from a sanctuary shop, with idx as the sanctuary index.
                                    // Phase 0 walks up and presses use, and phase 1 picks entry 2
                                    // on menu level 4. Phase 2 moves to the offered item of the
                                    // matching category on menu level 0 and accepts it. Phases 3
                                    // and 4 back out with cancel presses, and the step ends after
                                    // stepFrame passes 10.
                                    case PlaythroughStep.CMD_ARMORY_PURCHASE:
                                    case PlaythroughStep.CMD_MAGIC_PURCHASE:
                                    case PlaythroughStep.CMD_TOOL_PURCHASE:
                                    case PlaythroughStep.CMD_CONSUMABLE_PURCHASE:
                                          // Phase 0 is held at zero on every frame, so only the
                                          // use press can leave it.
                                          if(stepFrame < 1)
                                          {
                                                stepFrame = 0;
                                                Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sequence[curStep].idx];
                                                // For example, with the sanctuary at X 1000, a
                                                // character at 900 runs right. At 930 it is inside
                                                // the band from 920 to 1080 and presses use.
                                                if(c.loc.X < s.loc.X - 80)
                                                {
                                                      c.keys.keyRightRun = true;
                                                }
                                                else if(c.loc.X > s.loc.X + 80)
                                                {
                                                      c.keys.keyLeftRun = true;
                                                }
                                                else
                                                {
                                                      c.keys.keyUse = true;
                                                      stepFrame = 1;
                                                }
                                          }
                                          else if(stepFrame < 2)
                                          {
                                                // If the menu has not opened, nothing here holds the
                                                // phase, so stepFrame runs on into phase 2 after one
                                                // unit.
                                                if(p.dialog.menuMgr.active)
                                                {
                                                      if(p.dialog.menuMgr.curLev == 4)
                                                      {
                                                            // One menu move is made per half unit: each up or
                                                            // down press returns stepFrame to 1, and entry 2 is
                                                            // accepted once reached. Starting at entry 0, down
                                                            // is pressed at 1.5, pressed again half a unit
                                                            // later, and then accept follows.
                                                            if(stepFrame > 1.5f)
                                                            {
                                                                  if(p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev].selected < 2)
                                                                  {
                                                                        p.keyDown = true;
                                                                        stepFrame = 1;
                                                                  }
                                                                  else if(p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev].selected > 2)
                                                                  {
                                                                        p.keyUp = true;
                                                                        stepFrame = 1;
                                                                  }
                                                                  else
                                                                  {
                                                                        p.keyAccept = true;
                                                                        stepFrame = 2;
                                                                  }
                                                            }
                                                      }
                                                      else
                                                      {
                                                            // A menu level other than 4 holds the phase at 1
                                                            // until level 4 is shown.
                                                            stepFrame = 1;
                                                      }
                                                }
                                          }
                                          else if(stepFrame < 3)
                                          {
                                                // Phase 2 needs menu level 0, read as an IconOffer.
                                                // Any other level holds stepFrame at 2.
                                                int idx = -1;
                                                if(p.dialog.menuMgr.curLev == 0)
                                                {
                                                      IconOffer io = (IconOffer)p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev];
                                                      var loot = io.lootDef;
                                                      // Finds the offered item whose flags match the
                                                      // purchase command; the consumable purchase matches
                                                      // flags equal to 11. The loop does not break, so
                                                      // with several matches the last index is used.
                                                      for(int i = 0; i < loot.Length; i++)
                                                      {
                                                            var l = loot[i];
                                                            if((sequence[curStep].command == PlaythroughStep.CMD_ARMORY_PURCHASE && l.flags == LootEdit.LootDef._KARORA)
                                                                  || (sequence[curStep].command == PlaythroughStep.CMD_MAGIC_PURCHASE && l.flags == LootEdit.LootDef._NISH)
                                                                  || (sequence[curStep].command == PlaythroughStep.CMD_TOOL_PURCHASE && l.flags == LootEdit.LootDef._MUGEE)
                                                                  || (sequence[curStep].command == PlaythroughStep.CMD_CONSUMABLE_PURCHASE && l.flags == 11))
                                                            {
                                                                  idx = i;
                                                            }
                                                      }

                                                      // With a match, the selection moves one slot left or
                                                      // right per half unit toward it, and accept moves on
                                                      // to phase 3. With no match, nothing holds the
                                                      // phase, so stepFrame runs on into the cancel phases
                                                      // without buying.
                                                      if(stepFrame > 2.5f && idx > -1)
                                                      {
                                                            if(io.selItem < idx)
                                                            {
                                                                  p.keyRight = true;
                                                                  stepFrame = 2;
                                                            }
                                                            else if(io.selItem > idx)
                                                            {
                                                                  p.keyLeft = true;
                                                                  stepFrame = 2;
                                                            }
                                                            else
                                                            {
                                                                  p.keyAccept = true;
                                                                  stepFrame = 3;
                                                            }
                                                      }
                                                }
                                                else
                                                {
                                                      stepFrame = 2;
                                                }
                                          }
                                          else if(stepFrame < 4)
                                          {
                                                // Cancel presses back out of the shop menus: one
                                                // comes after 0.75 units in phase 3 and another once
                                                // stepFrame passes 6. After the second, stepFrame
                                                // jumps to 8 and the step then waits until it passes
                                                // 10 before ending.
                                                if(stepFrame > 3.75)
                                                {
                                                      p.keyBCancel = true;
                                                      stepFrame = 4;
                                                }
                                          }
                                          else if(stepFrame < 8)
                                          {
                                                if(stepFrame > 6)
                                                {
                                                      p.keyBCancel = true;
                                                      stepFrame = 8;
                                                }
                                          }
                                          else if(stepFrame > 10)
                                          {
                                                curStep++;
                                          }

                                          // The whole purchase must finish within 30 units of
                                          // timeoutFrame. Otherwise phase 0 restarts and the timer
                                          // is cleared, so the character walks back and presses
                                          // use again, whatever phase it had reached.
                                          if(timeoutFrame > 30)
                                          {
                                                stepFrame = 0;
                                                timeoutFrame = 0;
                                          }
                                          break;
                                    // Makes an offering at a sanctuary, with idx as the sanctuary
                                    // index, also used to index p.sanctuaryCreed. Prayer uses a
                                    // _CLANFIRE or _SWEETMEAD consumable, and creed uses one that
                                    // IsLootForCreed accepts. Phase 1 uses an equipped matching
                                    // item or moves one from the inventory through the picker in
                                    // phase 2. Using an item jumps to phase 3, which ends the step
                                    // once stepFrame passes 9. Phase 10 is the creed shortcut.
                                    case PlaythroughStep.CMD_SHRINE_PRAYER:
                                    case PlaythroughStep.CMD_SHRINE_CREED:
                                          if(stepFrame < 1)
                                          {
                                                stepFrame = 0;
                                                Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sequence[curStep].idx];
                                                // After 60 units in this step, the character is
                                                // placed on the ground 60 units left of the
                                                // sanctuary, facing right. That spot lies inside the
                                                // 80-unit band checked next, so the approach
                                                // finishes on the same frame.
                                                if(timeoutFrame > 60)
                                                {
                                                      c.loc = s.loc;
                                                      c.loc.Y = CharCols.GetGround(c.loc);
                                                      c.loc.X -= 60;
                                                      c.face = Character.FACE_RIGHT;
                                                }

                                                if(c.loc.X < s.loc.X - 80)
                                                {
                                                      c.keys.keyRightRun = true;
                                                }
                                                else if(c.loc.X > s.loc.X + 80)
                                                {
                                                      c.keys.keyLeftRun = true;
                                                }
                                                else
                                                {
                                                      // Prayer goes straight to phase 1 to look for an
                                                      // offering.
                                                      if(sequence[curStep].command == PlaythroughStep.CMD_SHRINE_PRAYER)
                                                      {
                                                            stepFrame = 1;
                                                      }
                                                      else
                                                      {
                                                            // creed is true when the sanctuary's entry in
                                                            // p.sanctuaryCreed lies between 1 and 9 inclusive.
                                                            bool creed = false;
                                                            if(p.sanctuaryCreed[sequence[curStep].idx] > 0 && p.sanctuaryCreed[sequence[curStep].idx] < 10)
                                                            {
                                                                  creed = true;
                                                            }

                                                            if(s.shrine)
                                                            {
                                                                  c.keys.keyUse = true;
                                                                  if(p.sanctuaryCreed[sequence[curStep].idx] == 0)
                                                                  {
                                                                        stepFrame = 6;
                                                                  }
                                                                  else
                                                                  {
                                                                        stepFrame = 7;
                                                                  }
                                                            }

                                                            // This branch decides the phase that is kept,
                                                            // whatever the shrine branch above assigned: 10 with
                                                            // a use press when creed is true, otherwise 1. A
                                                            // shrine sanctuary still gets its use press from the
                                                            // branch above.
                                                            if(creed)
                                                            {
                                                                  stepFrame = 10;
                                                                  c.keys.keyUse = true;
                                                            }
                                                            else
                                                            {
                                                                  stepFrame = 1;
                                                            }
                                                      }
                                                }
                                          }
                                          else if(stepFrame < 2)
                                          {
                                                // Searches the equipped consumable slots that hold
                                                // an item, where both catalogIdx and invIdx are set,
                                                // for the required offering. There is no break, so
                                                // the last matching slot wins.
                                                int itemIdx = -1;
                                                for(int i = 0; i < c.equipment.consumable.Length; i++)
                                                {
                                                      if(c.equipment.consumable[i].catalogIdx > -1 && c.equipment.consumable[i].invIdx > -1)
                                                      {
                                                            LootEdit.LootDef lDef = LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.Consumable].loot[c.equipment.consumable[i].catalogIdx];
                                                            if(sequence[curStep].command == PlaythroughStep.CMD_SHRINE_PRAYER)
                                                            {
                                                                  if(lDef.flags == LootEdit.LootDef._CLANFIRE || lDef.flags == LootEdit.LootDef._SWEETMEAD)
                                                                  {
                                                                        itemIdx = i;
                                                                  }
                                                            }
                                                            else if(IsLootForCreed(p, lDef))
                                                            {
                                                                  itemIdx = i;
                                                            }
                                                      }
                                                }

                                                // An equipped match is used directly, with one
                                                // action every half unit. An open inventory screen
                                                // is closed first. Otherwise the selection moves
                                                // along the consumable row toward the slot, and the
                                                // item key is pressed on it, which jumps to phase 3.
                                                if(itemIdx > -1)
                                                {
                                                      if(stepFrame > 1.5f)
                                                      {
                                                            stepFrame = 1;
                                                            if(p.playerInv.active)
                                                            {
                                                                  p.keyBCancel = true;
                                                            }
                                                            else
                                                            {
                                                                  // Only row 0 is navigated slot by slot. On any other
                                                                  // row, d-pad right is pressed, and the check repeats
                                                                  // half a unit later.
                                                                  if(c.equipment.selectedUseRow == 0)
                                                                  {
                                                                        if(c.equipment.selConsumable > itemIdx)
                                                                        {
                                                                              c.keys.keyDpadLeft = true;
                                                                        }

                                                                        if(c.equipment.selConsumable < itemIdx)
                                                                        {
                                                                              c.keys.keyDpadRight = true;
                                                                        }

                                                                        if(itemIdx == c.equipment.selConsumable)
                                                                        {
                                                                              c.keys.keyItem = true;
                                                                              stepFrame = 3;
                                                                        }
                                                                  }
                                                                  else
                                                                  {
                                                                        c.keys.keyDpadRight = true;
                                                                  }
                                                            }
                                                      }
                                                }
                                                else
                                                {
                                                      // With no equipped match, the inventory is searched
                                                      // for a qualifying consumable, and again the last
                                                      // match wins. If nothing is found in either place,
                                                      // nothing holds the phase, so stepFrame moves into
                                                      // phase 2.
                                                      int invIdx = -1;
                                                      for(int i = 0; i < p.playerInv.inventory.Length; i++)
                                                      {
                                                            if(p.playerInv.inventory[i] != null && p.playerInv.inventory[i].catalogIdx > -1
                                                                  && p.playerInv.inventory[i].category == LootEdit.loot.LootCatalog.Consumable)
                                                            {
                                                                  LootEdit.LootDef lDef = LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.Consumable].loot[p.playerInv.inventory[i].catalogIdx];
                                                                  if(sequence[curStep].command == PlaythroughStep.CMD_SHRINE_PRAYER)
                                                                  {
                                                                        if(lDef.flags == LootEdit.LootDef._CLANFIRE || lDef.flags == LootEdit.LootDef._SWEETMEAD)
                                                                        {
                                                                              invIdx = i;
                                                                        }
                                                                  }
                                                                  else if(IsLootForCreed(p, lDef))
                                                                  {
                                                                        invIdx = i;
                                                                  }
                                                            }
                                                      }

                                                      // One inventory action is taken every half unit. The
                                                      // inventory is opened if it is closed or still
                                                      // fading in with alpha below 1. Otherwise the
                                                      // selection moves toward slot 10, and accepting
                                                      // there enters phase 2.
                                                      if(invIdx > -1 && stepFrame > 1.5f)
                                                      {
                                                            stepFrame = 1;
                                                            if(p.playerInv.active == false || p.playerInv.alpha < 1)
                                                            {
                                                                  c.keys.keyInv = true;
                                                            }
                                                            else
                                                            {
                                                                  // Selections 11 to 15 step left toward 10.
                                                                  // Selections 16 to 19, below 10, or 26 and above
                                                                  // press down, and 20 to 25 press up.
                                                                  if(p.playerInv.selItem >= 10 && p.playerInv.selItem <= 15)
                                                                  {
                                                                        if(p.playerInv.selItem < 10)
                                                                        {
                                                                              p.keyRight = true;
                                                                        }
                                                                        else if(p.playerInv.selItem > 10)
                                                                        {
                                                                              p.keyLeft = true;
                                                                        }
                                                                        else
                                                                        {
                                                                              p.keyAccept = true;
                                                                              stepFrame = 2;
                                                                        }
                                                                  }
                                                                  else if(p.playerInv.selItem >= 16 && p.playerInv.selItem <= 19
                                                                        || p.playerInv.selItem < 10 || p.playerInv.selItem >= 26)
                                                                  {
                                                                        p.keyDown = true;
                                                                  }
                                                                  else
                                                                  {
                                                                        p.keyUp = true;
                                                                  }
                                                            }
                                                      }
                                                }
                                          }
                                          else if(stepFrame < 3)
                                          {
                                                // This phase acts only once the picker is active and
                                                // fully faded in. The picker lists inventory
                                                // indices, and the last entry holding a qualifying
                                                // consumable is chosen. Every half unit the picker
                                                // selection moves one step toward it, and accept
                                                // returns the phase to 1, where the equipped-slot
                                                // search runs again.
                                                if(p.playerInv.invPicker.active && p.playerInv.invPicker.alpha >= 1)
                                                {
                                                      List<int> inventoryIdx = p.playerInv.invPicker.GetItemList();

                                                      int idx = -1;
                                                      for(int i = 0; i < inventoryIdx.Count; i++)
                                                      {
                                                            InvLoot inv = p.playerInv.inventory[inventoryIdx[i]];
                                                            LootEdit.LootDef lDef = LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.Consumable].loot[inv.catalogIdx];
                                                            if(sequence[curStep].command == PlaythroughStep.CMD_SHRINE_PRAYER)
                                                            {
                                                                  if(lDef.flags == LootEdit.LootDef._CLANFIRE || lDef.flags == LootEdit.LootDef._SWEETMEAD)
                                                                  {
                                                                        idx = i;
                                                                  }
                                                            }
                                                            else if(IsLootForCreed(p, lDef))
                                                            {
                                                                  idx = i;
                                                            }
                                                      }

                                                      if(idx > -1 && stepFrame > 2.5f)
                                                      {
                                                            stepFrame = 2;
                                                            if(p.playerInv.invPicker.selItem < idx)
                                                            {
                                                                  p.keyRight = true;
                                                            }
                                                            else if(p.playerInv.invPicker.selItem > idx)
                                                            {
                                                                  p.keyLeft = true;
                                                            }
                                                            else
                                                            {
                                                                  p.keyAccept = true;
                                                                  stepFrame = 1;
                                                            }
                                                      }
                                                }

                                                // If the picker is fully hidden and inactive, a
                                                // cancel press sends the step back to phase 0, which
                                                // walks up to the sanctuary again.
                                                if(p.playerInv.invPicker.alpha <= 0 && p.playerInv.invPicker.active == false)
                                                {
                                                      p.keyBCancel = true;
                                                      stepFrame = 0;
                                                }
                                          }
                                          else if(stepFrame < 10)
                                          {
                                                // Phase 3 and later wait, and the step ends once
                                                // stepFrame passes 9. That is six units after the
                                                // item key set phase 3.
                                                if(stepFrame > 9)
                                                {
                                                      curStep++;
                                                }
                                          }
                                          else
                                          {
                                                // Creed shortcut: after stepFrame passes 11, one
                                                // cancel press is made. Setting stepFrame to 7 then
                                                // leaves two more units of waiting before the step
                                                // ends at 9.
                                                if(stepFrame > 11)
                                                {
                                                      p.keyBCancel = true;
                                                      stepFrame = 7;
                                                }
                                          }
                                          break;
                                    // Uses something in the world at location, with idx as the
                                    // facing to set. This matches the facing the recorder prints
                                    // for pickup lines. Phase 0 walks to within 10 units of
                                    // location on X and teleports there after 30 units of
                                    // timeoutFrame.
                                    case PlaythroughStep.CMD_USE_ITEM:
                                          if(stepFrame < 1)
                                          {
                                                if(timeoutFrame > 30)
                                                {
                                                      c.loc = sequence[curStep].location;
                                                }

                                                stepFrame = 0;
                                                if(c.loc.X < sequence[curStep].location.X - 10)
                                                {
                                                      c.keys.keyRightRun = true;
                                                }
                                                else if(c.loc.X > sequence[curStep].location.X + 10)
                                                {
                                                      c.keys.keyLeftRun = true;
                                                }
                                                else
                                                {
                                                      // The use press waits until the monster definition
                                                      // reports the character idle. Position and facing
                                                      // are then set exactly and velocity is zeroed, so
                                                      // the use happens from the recorded spot.
                                                      if(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].GetIdle(c))
                                                      {
                                                            c.loc = sequence[curStep].location;
                                                            c.traj = new Vector2();
                                                            c.face = sequence[curStep].idx;
                                                            c.keys.keyUse = true;
                                                            stepFrame = 1;
                                                      }
                                                }
                                          }
                                          else
                                          {
                                                // While the character is grabbing, the phase is held
                                                // at 1. The step ends half a unit after grabbing
                                                // stops, or once stepFrame passes 1.5 if it never
                                                // grabs.
                                                if(c.grabbing > -1)
                                                {
                                                      stepFrame = 1;
                                                }
                                                if(stepFrame > 1.5)
                                                {
                                                      curStep++;
                                                }
                                          }
                                          break;
                                    // Moves to location, with idx unread. Short distances are
                                    // walked and finished with a scripted jump arc, while long
                                    // ones are covered by a warp hidden behind a screen fade.
                                    // Phase 0 does nothing for its first half unit.
                                    case PlaythroughStep.CMD_TELEPORT:
                                          if(stepFrame < 1)
                                          {
                                                if(stepFrame > 0.5f)
                                                {
                                                      Vector2 dist;
                                                      dist = c.loc - sequence[curStep].location;
                                                      float len = dist.Length();
                                                      // The distance is compared with 2500. A target
                                                      // closer than that is reached on foot or by a jump,
                                                      // and stepFrame is held at 0.5 so the check repeats
                                                      // next frame. A target farther away goes to the warp
                                                      // phase.
                                                      if(len < 50 * 50)
                                                      {
                                                            stepFrame = 0.5f;
                                                            // The character runs toward the target while more
                                                            // than 12 units away on X. If CharCols.TestEnd
                                                            // succeeds while running, the jump phase starts from
                                                            // the current position. Being within 12 on X but
                                                            // more than 12 off on Y also starts a jump, and
                                                            // being within 12 on both axes ends the step.
                                                            if(sequence[curStep].location.X < c.loc.X - 12)
                                                            {
                                                                  c.keys.keyLeftRun = true;
                                                                  if(CharCols.TestEnd(c))
                                                                  {
                                                                        stepFrame = 1;
                                                                        jumpPoint = c.loc;
                                                                  }
                                                            }
                                                            else if(sequence[curStep].location.X > c.loc.X + 12)
                                                            {
                                                                  c.keys.keyRightRun = true;
                                                                  if(CharCols.TestEnd(c))
                                                                  {
                                                                        stepFrame = 1;
                                                                        jumpPoint = c.loc;

                                                                  }
                                                            }
                                                            else if(sequence[curStep].location.Y > c.loc.Y + 12 || sequence[curStep].location.Y < c.loc.Y - 12)
                                                            {
                                                                  stepFrame = 1;
                                                                  jumpPoint = c.loc;
                                                            }
                                                            else
                                                            {
                                                                  curStep++;
                                                            }
                                                      }
                                                      else
                                                      {
                                                            // Farther targets skip walking and go to phase 2,
                                                            // the warp.
                                                            stepFrame = 2;
                                                      }
                                                }
                                          }
                                          else if(stepFrame < 2)
                                          {
                                                // pFrame is the phase time from before this frame,
                                                // so the takeoff block runs only on the frame
                                                // stepFrame crosses 1.25. It sets the jump
                                                // animation, calls SetBuff with BUFF_GHOST and 0,
                                                // switches to the air state and faces the target.
                                                if(pFrame <= 1.25f && stepFrame > 1.25f)
                                                {
                                                      c.anim.SetAnimation("jump");
                                                      c.buffs.SetBuff((int)ProjectTower.character.buff.Buff.BuffFlag.BUFF_GHOST, 0);
                                                      c.state = Character.STATE_AIR;
                                                      if(sequence[curStep].location.X > c.loc.X)
                                                      {
                                                            c.face = Character.FACE_RIGHT;
                                                      }
                                                      else
                                                      {
                                                            c.face = Character.FACE_LEFT;
                                                      }
                                                }

                                                // Between 1.25 and 1.75, t runs from 0 to 1 and the
                                                // character is placed on the straight line from
                                                // jumpPoint to the target, lifted by sin(t·pi)·150.
                                                // At stepFrame 1.5, t is 0.5, so the character is
                                                // halfway across and 150 units above the line, the
                                                // top of the arc. At both ends the lift is 0.
                                                if(stepFrame > 1.25f && stepFrame < 1.75f)
                                                {
                                                      float t = (stepFrame - 1.25f) / 0.5f;
                                                      c.anim.SetAnimation("jump");
                                                      c.loc = jumpPoint + (sequence[curStep].location - jumpPoint) * t;
                                                      c.loc.Y -= (float)Math.Sin(t * Math.PI) * 150;
                                                }
                                                // On the frame stepFrame crosses 1.75, the character
                                                // lands exactly on the target in the ground state.
                                                // The step ends once stepFrame passes 1.9.
                                                if(pFrame <= 1.75f && stepFrame > 1.75f)
                                                {
                                                      c.anim.SetAnimation("land");
                                                      c.state = Character.STATE_GROUND;
                                                      c.loc = sequence[curStep].location;
                                                }

                                                if(stepFrame > 1.9f)
                                                {
                                                      curStep++;
                                                }
                                          }
                                          else
                                          {
                                                // Warp phase, entered at stepFrame 2. Draw darkens
                                                // the screen from 2.5 to 3 and clears it from 3 to
                                                // 3.5. On the frame stepFrame crosses 3, at full
                                                // black, the character and the camera scroll are
                                                // moved to the target.
                                                if(stepFrame >= 3 && pFrame < 3)
                                                {
                                                      // Warp them to position.
                                                      c.loc = sequence[curStep].location;
                                                      c.buffs.SetBuff((int)ProjectTower.character.buff.Buff.BuffFlag.BUFF_GHOST, 0);
                                                      p.camMgr.scroll = c.loc;
                                                }


                                                // The step ends after 4, half a unit after the fade
                                                // has cleared.
                                                if(stepFrame > 4)
                                                {
                                                      curStep++;
                                                }
                                          }
                                          break;
                                    // Advances through dialog text once stepFrame passes 1. If a
                                    // dialog is open, the step ends as soon as its menu is
                                    // showing, and meanwhile accept is pressed each time stepFrame
                                    // passes 2, which returns it to 1. That gives one press per
                                    // unit. If no dialog is open, the step ends at once.
                                    case PlaythroughStep.CMD_EXIT_DIALOG:
                                          if(stepFrame > 1)
                                          {
                                                if(p.dialog.active)
                                                {
                                                      if(p.dialog.menuMgr.active)
                                                      {
                                                            curStep++;
                                                      }

                                                      if(stepFrame > 2)
                                                      {
                                                            p.keyAccept = true;
                                                            stepFrame = 1;
                                                      }
                                                }
                                                else
                                                {
                                                      curStep++;
                                                }
                                          }
                                          break;
                                    // Chooses menu entry idx once stepFrame passes 1. One up or
                                    // down press is made per half unit toward it, since each press
                                    // resets stepFrame to 0.5. Accept then ends the step on the
                                    // same frame. Nothing happens while curLev is outside
                                    // menuLevel or the menu is inactive.
                                    case PlaythroughStep.CMD_SELECT_DIALOG:
                                          if(stepFrame > 1)
                                          {
                                                if(p.dialog.menuMgr.curLev > -1 && p.dialog.menuMgr.curLev < p.dialog.menuMgr.menuLevel.Length)
                                                {
                                                      if(p.dialog.menuMgr.active)
                                                      {
                                                            var menu = p.dialog.menuMgr.menuLevel[p.dialog.menuMgr.curLev];
                                                            if(menu.selected < sequence[curStep].idx)
                                                            {
                                                                  p.keyDown = true;
                                                                  stepFrame = 0.5f;
                                                            }
                                                            else if(menu.selected > sequence[curStep].idx)
                                                            {
                                                                  p.keyUp = true;
                                                                  stepFrame = 0.5f;
                                                            }
                                                            else
                                                            {
                                                                  p.keyAccept = true;
                                                                  curStep++;
                                                            }
                                                      }
                                                }
                                          }
                                          break;
                                    // Talks to the character whose npcIdx equals idx. Phase 0
                                    // walks to within 70 units of it and presses use. Once a
                                    // dialog is open, phase 1 acts like the exit-dialog step
                                    // without its initial wait, ending when a menu shows or the
                                    // dialog closes.
                                    case PlaythroughStep.CMD_SELECT_NPC:
                                          if(stepFrame < 1)
                                          {
                                                stepFrame = 0;
                                                for(int i = 0; i < CharMgr.maxChars; i++)
                                                {
                                                      if(CharMgr.character[i].exists && CharMgr.character[i].npcIdx == sequence[curStep].idx)
                                                      {
                                                            // After 30 units, the character is placed 70 units
                                                            // from the NPC on the side it is already on, facing
                                                            // it. That distance sits on the edge of the band
                                                            // checked next, so use is pressed on the same frame.
                                                            if(timeoutFrame > 30)
                                                            {
                                                                  if(c.loc.X > CharMgr.character[i].loc.X)
                                                                  {
                                                                        c.loc = CharMgr.character[i].loc + new Vector2(70, 0);
                                                                        c.face = Character.FACE_LEFT;
                                                                  }
                                                                  else
                                                                  {
                                                                        c.loc = CharMgr.character[i].loc + new Vector2(-70, 0);
                                                                        c.face = Character.FACE_RIGHT;
                                                                  }
                                                            }

                                                            if(c.loc.X < CharMgr.character[i].loc.X - 70)
                                                            {
                                                                  c.keys.keyRightRun = true;
                                                            }
                                                            else if(c.loc.X > CharMgr.character[i].loc.X + 70)
                                                            {
                                                                  c.keys.keyLeftRun = true;
                                                            }
                                                            else
                                                            {
                                                                  c.keys.keyUse = true;
                                                            }

                                                            if(p.dialog.active)
                                                            {
                                                                  stepFrame = 1;
                                                            }
                                                      }
                                                }
                                          }
                                          else
                                          {
                                                if(p.dialog.active)
                                                {
                                                      if(p.dialog.menuMgr.active)
                                                      {
                                                            curStep++;
                                                      }

                                                      if(stepFrame > 2)
                                                      {
                                                            p.keyAccept = true;
                                                            stepFrame = 1;
                                                      }
                                                }
                                                else
                                                {
                                                      curStep++;
                                                }
                                          }
                                          break;
                                    // Arena fight, with the arena found through GetArenaIdx and
                                    // treated as absent when the index is -1. START runs right to
                                    // enter and STOP runs left. Phase 0 runs in until well inside,
                                    // phases 1 to 4 loop while the arena is active, and phase 5
                                    // waits until stepFrame passes 11.
                                    case PlaythroughStep.CMD_ARENA_AFFIN_HORDE_START:
                                    case PlaythroughStep.CMD_ARENA_AFFIN_HORDE_STOP:
                                          int arenaIdx = MapMgr.map.triggerMgr.GetArenaIdx(c);
                                          // An "ashore" animation sets the waiting phase 5 before
                                          // any other check this frame.
                                          if(c.anim.animName == "ashore")
                                          {
                                                stepFrame = 5;
                                          }

                                          if(stepFrame < 1)
                                          {
                                                if(sequence[curStep].command == PlaythroughStep.CMD_ARENA_AFFIN_HORDE_START)
                                                {
                                                      c.keys.keyRightRun = true;
                                                }
                                                else
                                                {
                                                      c.keys.keyLeftRun = true;
                                                }
                                                stepFrame = 0;

                                                if(arenaIdx > -1)
                                                {
                                                      Arena a = MapMgr.map.triggerMgr.arena[arenaIdx];
                                                      // Phase 1 begins once the character is more than 200
                                                      // units inside both horizontal edges, the edges
                                                      // being the arena location plus and minus its scale
                                                      // on X. With location X 2000 and scale X 600, the
                                                      // edges are at 1400 and 2600, so X must lie between
                                                      // 1600 and 2400.
                                                      if(c.loc.X > a.GetLoc().X - a.GetScale().X + 200 && c.loc.X < a.GetLoc().X + a.GetScale().X - 200)
                                                      {
                                                            stepFrame = 1;
                                                      }
                                                }

                                                // When this step has lasted over 30 units, curStep
                                                // moves back to the nearest teleport step among the
                                                // previous nine, index 0 excluded, so the approach
                                                // is replayed. The index change resets both timers
                                                // after the switch. If no such step exists, curStep
                                                // is unchanged.
                                                if(timeoutFrame > 30)
                                                {
                                                      // Fall back to an earlier teleport step.
                                                      for(int i = 1; i < 10; i++)
                                                      {
                                                            int prevC = curStep - i;
                                                            if(prevC > 0)
                                                            {
                                                                  if(sequence[prevC].command == PlaythroughStep.CMD_TELEPORT)
                                                                  {
                                                                        curStep = prevC;
                                                                        break;
                                                                  }
                                                            }
                                                      }
                                                }
                                          }

                                          // Phase 0 falls through into this block on the same
                                          // frame. Inside an arena, the character is steered to
                                          // within 100 units of the arena's location on X.
                                          if(stepFrame < 5)
                                          {
                                                if(arenaIdx > -1)
                                                {
                                                      var arena = MapMgr.map.triggerMgr.arena[arenaIdx];
                                                      if(c.loc.X > arena.GetLoc().X + 100)
                                                      {
                                                            c.keys.keyLeftRun = true;
                                                      }
                                                      if(c.loc.X < arena.GetLoc().X - 100)
                                                      {
                                                            c.keys.keyRightRun = true;
                                                      }

                                                      // Phases 1 to 4 loop: past 4, 3 is subtracted,
                                                      // bringing stepFrame back just above 1, and a marker
                                                      // particle is spawned. The loop only ends when the
                                                      // arena turns inactive, which jumps to phase 5.
                                                      if(stepFrame > 4)
                                                      {
                                                            stepFrame -= 3;
                                                            var idx = 104;
                                                            var loc = new Vector2(c.loc.X + Rand.GetRandomFloat(-50, 50),
                                                                  ProjectTower.character.CharCols.GetGround(c.loc + new Vector2(0, -30)));
                                                            var traj = new Vector2(0, 0);
                                                            ParticleManager.AddAdditiveParticle(idx, loc, traj, 0, 0, 25, c.ID);
                                                      }

                                                      // Whenever the integer part of stepFrame changes,
                                                      // including the drop from 4 to 1, the character's
                                                      // hit-swipe counters are cleared, roughly once per
                                                      // unit.
                                                      if((int)pFrame != (int)stepFrame)
                                                      {
                                                            c.update.hitSwipeCount = 0;
                                                            c.update.hitSwipeFrame = 0;
                                                      }

                                                      if(arena.active == false)
                                                      {
                                                            stepFrame = 5;
                                                      }

                                                }
                                                else
                                                {
                                                      // Outside any arena, passing 4 drops the phase to 2
                                                      // and the wait repeats.
                                                      if(stepFrame > 4)
                                                      {
                                                            stepFrame = 2;
                                                      }
                                                }
                                          }
                                          else
                                          {
                                                // After the fight, the step ends once stepFrame
                                                // passes 11.
                                                if(stepFrame > 11)
                                                {
                                                      curStep++;
                                                }
                                          }

                                          break;
                              }
                        }

                        // While one of the "jhit", "jmid" or "jfall" animations plays, horizontal
                        // velocity is zeroed each frame, whatever step is running.
                        if(c.anim.animName == "jhit" || c.anim.animName == "jmid" || c.anim.animName == "jfall")
                        {
                              c.traj.X = 0;
                        }

                        // Any change of curStep this frame, forward or back, restarts both step
                        // timers, so the next handler starts in phase 0.
                        if(curStep != pStep)
                        {
                              stepFrame = 0;
                              timeoutFrame = 0;
                        }

                        // Playback ends when the last step advances curStep past the end of the
                        // array.
                        if(curStep >= sequence.Length)
                        {
                              playing = false;
                        }
                  }
                  else
                  {
                        // Recording mode. On the frame the character goes from air to ground, a
                        // line for a new step is logged: a use-item step with the current facing
                        // when up is held, otherwise a warp step. Coordinates are truncated to
                        // integers.
                        if(c.state == Character.STATE_GROUND && pState == Character.STATE_AIR)
                        {
                              if(c.keys.keyUp)
                              {
                                    AddConsole("Pickup at (" + (int)c.loc.X + "f, " + (int)c.loc.Y + "f).");
                                    // The full PlaythroughStep constructor text goes only to
                                    // standard output, while the on-screen log gets the short
                                    // form.
                                    Console.WriteLine("new PlaythroughStep(PlaythroughStep.CMD_USE_ITEM, new Vector2(" +
                                          (int)c.loc.X + "f, " + (int)c.loc.Y + "f), " + (c.face == Character.FACE_RIGHT ? "Character.FACE_RIGHT" : "Character.FACE_LEFT") + ", null),");
                              }
                              else
                              {
                                    AddConsole("Landed at (" + (int)c.loc.X + "f, " + (int)c.loc.Y + "f).");
                                    Console.WriteLine("new PlaythroughStep(PlaythroughStep.CMD_WARP, new Vector2(" +
                                          (int)c.loc.X + "f, " + (int)c.loc.Y + "f), -1, null),");
                              }
                        }

                        // On the frame a dialog opens, the log records the spoken-to character's
                        // own npcIdx, the value the select-NPC step matches. p.dialog.npcIdx
                        // itself indexes CharMgr.character.
                        if(pDialogActive == false && p.dialog.active && p.dialog.npcIdx > -1)
                        {
                              Character npcChar = CharMgr.character[p.dialog.npcIdx];
                              AddConsole("Talking to NPC Idx " + npcChar.npcIdx + ".");
                        }

                        // Arena and sanctuary changes are logged on any change of index, so
                        // leaving one logs -1.
                        int arenaIdx = MapMgr.map.triggerMgr.GetArenaIdx(c);

                        if(arenaIdx != pArenaIdx)
                        {
                              AddConsole("Entered arena " + arenaIdx + ".");
                        }

                        int sanctIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);

                        if(sanctIdx != pSanctIdx)
                        {
                              AddConsole("Entered sanctuary " + sanctIdx + ".");
                        }

                        // These snapshots are only updated while recording. After playback ends,
                        // the first comparison uses values from before it started.
                        pState = c.state;
                        pMenuActive = p.dialog.active;
                        pDialogActive = p.dialog.active;
                        pArenaIdx = arenaIdx;
                        pSanctIdx = sanctIdx;
                  }
            }

            /// <summary>
            /// Adds a line to the top of the on-screen log, creating the list on first use, and
            /// echoes the line to standard output.
            /// </summary>
            private void AddConsole(string str)
            {
                  if(console == null)
                  {
                        console = new List<StringBuilder>();
                  }

                  // Inserting at index 0 keeps the newest line first, and Draw colours that line
                  // green.
                  console.Insert(0, new StringBuilder(str));

                  Console.WriteLine(str);
            }

            /// <summary>
            /// Draws the teleport fade while playing and, in any mode, the log.
            /// </summary>
            public void Draw()
            {
                  if(playing)
                  {
                        float alpha = 0;
                        if(curStep > -1 && curStep < sequence.Length)
                        {
                              if(sequence[curStep].command == PlaythroughStep.CMD_TELEPORT)
                              {
                                    // The fade rises from 0 to 1 over stepFrame 2.5 to 3 and falls
                                    // back over 3 to 3.5; at 2.75 the alpha is 0.5. UpdatePlay
                                    // warps the character on the frame stepFrame reaches 3, when
                                    // the screen is fully black.
                                    if(stepFrame > 2.5f && stepFrame <= 3)
                                    {
                                          alpha = (stepFrame - 2.5f) * 2;
                                    }

                                    if(stepFrame >= 3 && stepFrame < 3.5f)
                                    {
                                          alpha = (3.5f - stepFrame) * 2;
                                    }
                              }
                        }

                        if(alpha > 0)
                        {
                              // The null texture is stretched over the whole screen and tinted
                              // black at that alpha.
                              SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
                                    new Color(0, 0, 0, alpha));
                        }
                  }


                  // The log is drawn at 50,240 with 30 pixels between lines at 0.6 scale, after an
                  // arrow to its left. At most the 20 newest entries are shown, the top one green
                  // and the rest white.
                  Vector2 pos = new Vector2(50, 240);
                  float scale = 0.6f;
                  InterfaceRender.DrawArrow(pos + new Vector2(-20, 0), 1, 1f);
                  for(int i = 0; i < 20; i++)
                  {
                        if(console != null)
                        {
                              if(i < console.Count)
                              {
                                    Color col = i == 0 ? new Color(0.5f, 1, 0.5f, 1) : new Color(1f, 1f, 1f, 1f);
                                    Text.DrawText(console[i], pos + new Vector2(0, i * 30), col, scale);
                              }
                        }
                  }

            }
      }
}
