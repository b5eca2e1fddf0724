/*
 * Turns a character's current animation name, held keys and monster definition into the next
 * animation, facing, horizontal trajectory and ladder or torch changes, once per update.
 * UpdateAnims branches on the animation that is playing now; the ground, block, landing and
 * blockout branches hand off to CheckAttack, which reads the action keys in a fixed order and may
 * start attacks, rolls, jumps, torch swaps or interactions. All state lives on the shared
 * Character, so each SetAnimation call, face change and loadoutIdx swap is seen by the checks that
 * follow it in the same frame. SetFailAnimation and HasTorch are helpers for CheckAttack.
 */
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using ProjectTower.audio;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using LootEdit.loot;

namespace ProjectTower.character.update {
    /// <summary>
    /// Per-character helper that owns no state of its own beyond the Character it drives; every
    /// read and write goes through that reference.
    /// </summary>
    public class CharUpdateAnims {

        /// <summary>
        /// The character this helper reads keys from and writes animation, facing, location and
        /// trajectory to; set once in the constructor and never replaced.
        /// </summary>
        Character c;

        public CharUpdateAnims(Character c) {
            this.c = c;
        }

        /// <summary>
        /// checkingInv blocks most key-driven changes while the inventory is open; speed scales the
        /// horizontal target trajectory; frameTime is the elapsed time used for smoothing and
        /// ladder snapping; wType is the weapon type passed on to CheckAttack and the airborne
        /// strong attack. Only one branch of the big if/else chain runs per call, chosen by the
        /// animation that is playing on entry.
        /// </summary>
        internal void UpdateAnims(MonsterDef mDef, bool checkingInv, float speed, float frameTime, int wType) {
            // Stays false unless the chosen branch sets it (or the monster's ai value is 18); when
            // it ends false, staminaHold is raised to at least 0.1 at the end of the method.
            bool checkSpell = false;

            // Ground branch: covers idle and running poses as the monster definition judges them,
            // and everything that follows up to CheckAttack runs only here.
            if (mDef.GetIdleOrRunning(c)) {
                // A non-player character that belongs to a sanctuary or an NPC slot and is already
                // idling has its idle animation set again.
                if (c.playerIdx == -1) {
                    if (c.sanctuaryIdx > -1 || c.npcIdx > -1) {
                        if (c.anim.animName == "idle") {
                            c.anim.SetAnimation("idle");
                        }
                    }
                }
                checkSpell = true;

                #region mDef.GetIdle(this) (walk, runstart, blocking)

                // Any horizontal walk or run key counts as movement, unless the inventory is open,
                // in which case the stop branch below runs instead.
                if ((c.keys.keyLeftRun || c.keys.keyRightRun || c.keys.keyLeftWalk || c.keys.keyRightWalk) && !checkingInv) {
                    // Facing is left alone while any retreating block animation plays, so the
                    // character keeps its guard side while stepping back.
                    if (c.anim.animName != "blockret" && c.anim.animName != "dblockret" && c.anim.animName != "nblockret" && c.anim.animName != "hblockret" && c.anim.animName != "rblockret" && c.anim.animName != mDef.blockRetAnim) {
                        // Pressing a move key during a backup ends the backup instead of turning;
                        // otherwise left keys face 0 and right keys face 1, and if both sides are
                        // held the right-hand check runs last and wins.
                        if (c.anim.animName == "backup") {
                            c.anim.SetAnimation("backupend");
                        }
                        else {
                            if (c.keys.keyLeftRun || c.keys.keyLeftWalk) {
                                c.face = 0;
                            }

                            if (c.keys.keyRightRun || c.keys.keyRightWalk) {
                                c.face = 1;
                            }
                        }
                    }
                    // From a standing pose, walk keys start a walk and run keys start a run; walk
                    // wins when both kinds are held.
                    if (mDef.GetIdle(c)) {
                        if (c.keys.keyLeftWalk || c.keys.keyRightWalk) {
                            c.anim.SetAnimation("walkstart");
                        }
                        else {
                            c.anim.SetAnimation("runstart");
                        }
                    }
                    else {
                        // Already moving: a walk can switch up into walkrun when a run key
                        // appears, and a run drops to runwalk only when walk keys are held with no
                        // run key at all.
                        if (c.anim.animName == "walk") {
                            //if all of a sudden we hit the run keys
                            if (c.keys.keyLeftRun || c.keys.keyRightRun) {
                                c.anim.SetAnimation("walkrun");
                            }

                        }
                        else if (mDef.GetRun(c)) {
                            if (c.keys.keyLeftWalk || c.keys.keyRightWalk) {
                                if ((!c.keys.keyLeftRun) && (!c.keys.keyRightRun)) {
                                    //if all of a sudden we hit walk keys, and no run keys
                                    c.anim.SetAnimation("runwalk");
                                }
                            }
                        }
                    }
                }
                else {
                    // No movement keys (or inventory open): every start, looping run and
                    // landing-run variant eases into its matching end animation, and block advance
                    // or retreat falls back to the definition's plain block pose.
                    switch (c.anim.animName) {
                        case "walk":
                        case "walkstart":
                            c.anim.SetAnimation("walkend");
                            break;
                        case "nrunstart":
                        case "frunstart":
                        case "brunstart":
                        case "hrunstart":
                        case "drunstart":
                        case "srunstart":
                        case "grunstart":
                        case "urunstart":
                        case "rrunstart":
                        case "orunstart":
                        case "runstart":
                        case "drrunstart":
                            c.anim.SetAnimation("runend");
                            break;
                        case "nrun":
                        case "frun":
                        case "brun":
                        case "hrun":
                        case "drun":
                        case "grun":
                        case "urun":
                        case "rrun":
                        case "orun":
                        case "landrun":
                        case "run":
                        case "drrun":
                            c.anim.SetAnimation("runend");
                            break;
                        case "nblockadv":
                        case "nblockret":
                        case "hblockadv":
                        case "hblockret":
                        case "dblockadv":
                        case "dblockret":
                        case "rblockadv":
                        case "rblockret":
                        case "blockadv":
                        case "blockret":
                            c.anim.SetAnimation(mDef.blockAnim);
                            break;
                        case "backup":
                            // While backing up, the left backup key faces right and the right
                            // backup key faces left, so the character keeps looking away from the
                            // direction it moves; with neither key held the backup ends.
                            if (c.keys.keyLeftBackup) {
                                c.face = 1;
                            }
                            else if (c.keys.keyRightBackup) {
                                c.face = 0;
                            }
                            else {
                                c.anim.SetAnimation("backupend");
                            }
                            break;
                    }

                    // Catches the definition's own advance and retreat block names, which may not
                    // be in the fixed list above, and returns them to its block pose as well.
                    if ((c.anim.animName == mDef.blockAdvAnim) || (c.anim.animName == mDef.blockRetAnim)) {
                        c.anim.SetAnimation(mDef.blockAnim);
                    }

                    // A backup can only start from idle. If both backup keys are held, the right
                    // key is checked second, so the character ends facing 0.
                    if (mDef.GetIdle(c)) {
                        if (c.keys.keyLeftBackup) {
                            c.anim.SetAnimation("backupstart");
                            c.face = 1;
                        }
                        if (c.keys.keyRightBackup) {
                            c.anim.SetAnimation("backupstart");
                            c.face = 0;
                        }
                    }
                }
                #endregion

                // Signed fraction of full speed for this frame: 0 unless one of the cases below
                // applies, then clamped to 0..1, then given a sign from facing and from retreat
                // animations.
                float trajVal = 0;

                #region get our trajVal

                // The walk and walkrun/runwalk values are set first and can still be replaced by
                // the block, run-start, run-end, run or backup cases that follow.
                if (c.anim.animName == "walk") {
                    trajVal = 0.24f;
                }
                if (c.anim.animName == "walkrun" ||
                    c.anim.animName == "runwalk") {
                    trajVal = 0.7f;
                }

                // Every block advance or retreat moves at 0.35 of speed; releasing block, running
                // out of stamina or opening the inventory leaves the block through the
                // definition's block-out animation.
                if (c.anim.animName == "blockadv" ||
                    c.anim.animName == "blockret" ||
                    c.anim.animName == "dblockadv" ||
                    c.anim.animName == "dblockret" ||
                    c.anim.animName == "nblockadv" ||
                    c.anim.animName == "nblockret" ||
                    c.anim.animName == "hblockadv" ||
                    c.anim.animName == "hblockret" ||
                    c.anim.animName == "rblockadv" ||
                    c.anim.animName == "rblockret" ||
                    c.anim.animName == mDef.blockAdvAnim || 
                    c.anim.animName == mDef.blockRetAnim) {
                    trajVal = 0.35f;
                    if ((!c.keys.keyBlock || c.stamina <= 0) || checkingInv) {
                        c.anim.SetAnimation(mDef.blockOutAnim);
                    }
                }
                else if (mDef.GetRunStart(c)) {
                    // Run start ramps up with the animation frame: key 0 gives 0.2, key 4 gives
                    // 0.7, and key 7 or more reaches the clamp at 1.
                    trajVal = (c.anim.key / 8.0f) + 0.2f;
                }
                else if (mDef.GetRunEnd(c)) {
                    // Run end ramps down: key 0 gives 1.0, key 3 gives 0.7, key 10 gives 0, and
                    // anything past 10 goes negative and is clamped back to 0.
                    trajVal = 1.0f - (((float)c.anim.key) / 10.0f);
                }
                else if (mDef.GetRun(c)) {
                    trajVal = 1f;
                }
                else if (c.anim.animName == "backup" || c.anim.animName == "backupstart" || c.anim.animName == "backupend") {
                    trajVal = 1f;

                    // A definition flagged slowBack halves the speed of every backup stage.
                    if (mDef.slowBack) {
                        trajVal = 0.5f;
                    }
                }

                if (trajVal > 1f) {
                    trajVal = 1f;
                }
                if (trajVal < 0f) {
                    trajVal = 0f;
                }
                // Facing 0 points left, so the value is negated; retreat animations and the
                // looping backup are negated again, moving the character against its facing. For
                // example a blockret at 0.35 while facing 0 becomes -0.35 and then +0.35.
                if (c.face == 0) {
                    trajVal *= -1f;
                }
                if (c.anim.animName == "blockret" || c.anim.animName == "dblockret" || c.anim.animName == "nblockret" || c.anim.animName == "hblockret" || c.anim.animName == "rblockret" || c.anim.animName == mDef.blockRetAnim || c.anim.animName == "backup") {
                    trajVal *= -1f;
                }
                #endregion

                // moveX is the target horizontal velocity, e.g. 0.7 of a run start times a speed
                // of 400 gives 280.
                float moveX = trajVal * speed;

                // Hovering definitions skip this step, leaving trajectory to whatever else drives
                // them.
                if (!mDef.hover) {
                    // Exponential approach toward the target: at frameTime 1/60 the factor is
                    // about 0.83, so traj.X closes 83% of the gap this frame; at 0.02 seconds or
                    // longer the factor is capped at 1 and traj.X snaps straight to moveX.
                    float moveLerp = frameTime * 50f;
                    if (moveLerp > 1f) {
                        moveLerp = 1f;
                    }

                    c.traj.X += (moveX - c.traj.X) * moveLerp;
                }

                // Block entry is checked only when no block pose of any prefix is playing, the
                // inventory is closed and stamina is above 0.
                if (c.anim.animName != mDef.blockAdvAnim && c.anim.animName != mDef.blockAnim && c.anim.animName != mDef.blockRetAnim &&
                    c.anim.animName != "blockadv" && c.anim.animName != "block" && c.anim.animName != "blockret" &&
                    c.anim.animName != "dblockadv" && c.anim.animName != "dblock" && c.anim.animName != "dblockret" &&
                    c.anim.animName != "nblockadv" && c.anim.animName != "nblock" && c.anim.animName != "nblockret" &&
                    c.anim.animName != "hblockadv" && c.anim.animName != "hblock" && c.anim.animName != "hblockret" &&
                    c.anim.animName != "rblockadv" && c.anim.animName != "rblock" && c.anim.animName != "rblockret" &&
                    !checkingInv && c.stamina > 0f) {
                    bool canBlock = true;

                    // Without active equipment blocking is always allowed; with equipment the
                    // equipped items decide.
                    if (c.equipment.active) {
                        canBlock = c.equipment.CanBlock();
                    }

                    // pendingKey 4 is a buffered block request; it is cleared here so it starts
                    // one block-in and is not replayed on later frames.
                    if ((c.keys.keyBlock || c.keys.pendingKey == 4) && canBlock) {
                        c.keys.pendingKey = 0;

                        c.anim.SetAnimation(mDef.blockInAnim);
                    }
                }

                // Ladder grabs and attack input are ignored while the inventory is open.
                if (!checkingInv) {
                    if (c.keys.keyUp && c.equipment.active) {
                        // Probes the collision value 4 units above the feet; only the two values
                        // 10 and 11 lead into the ladder mount below, and each sets a different
                        // facing.
                        int grabCol = CharCols.GetCol(c.loc + new Vector2(0, -4));
                        if (grabCol == 11 || grabCol == 10) {
                            switch (grabCol) {
                                case 10:
                                    c.face = 1;
                                    break;
                                case 11:
                                    c.face = 0;
                                    break;
                            }
                            // Target x is the centre of the 64-wide cell plus a 5-unit nudge
                            // against facing. Example: loc.X 150 sits in cell 2, centre 160;
                            // facing 1 gives 160 + 0.5 * -10 = 155.
                            float destX = (int)(c.loc.X / 64) * 64 + 32 + (c.face - 0.5f) * -10;
                            // Horizontal trajectory is zeroed so the movement smoothing above does
                            // not fight the snap.
                            c.traj.X = 0;
                            // Slides toward destX at 500 units per second and clamps to it, so the
                            // exact equality check below can succeed once the target is reached or
                            // overshot.
                            if (c.loc.X < destX) {
                                c.loc.X += frameTime * 500;
                                if (c.loc.X > destX) {
                                    c.loc.X = destX;
                                }
                            }
                            else if (c.loc.X > destX) {
                                c.loc.X -= frameTime * 500;
                                if (c.loc.X < destX) {
                                    c.loc.X = destX;
                                }
                            }

                            // Once centred, the character is shifted 40 units toward its facing
                            // side (face 1 adds 40, face 0 subtracts 40) and the mount animation
                            // starts.
                            if (c.loc.X == destX) {
                                c.loc.X += (c.face - 0.5f) * 80f;
                                c.anim.SetAnimation("ladderon");
                            }
                        }
                    }
                    else if (c.keys.keyDown && c.equipment.active) {
                        // Down-grab probes 32 units to each side just below the feet: value 10 on
                        // the left turns to face 0, otherwise value 11 on the right turns to face
                        // 1.
                        int grabColA = CharCols.GetCol(c.loc + new Vector2(-32, 4f));
                        int grabColB = CharCols.GetCol(c.loc + new Vector2(32, 4f));
                        if (grabColA == 10 || grabColB == 11) {
                            if (grabColA == 10) {
                                c.face = 0;
                            }
                            else {
                                c.face = 1;
                            }

                            // Same cell-centre target as the upward grab, but the 5-unit nudge
                            // goes toward facing: loc.X 150 facing 0 gives 160 - 5 = 155.
                            float destX = (int)(c.loc.X / 64) * 64 + 32 + (c.face - 0.5f) * 10;
                            if (c.loc.X < destX) {
                                c.loc.X += frameTime * 500;
                                if (c.loc.X > destX) {
                                    c.loc.X = destX;
                                }
                            }
                            else if (c.loc.X > destX) {
                                c.loc.X -= frameTime * 500;
                                if (c.loc.X < destX) {
                                    c.loc.X = destX;
                                }
                            }

                            // When centred, state becomes 1, the climb-on-from-above animation
                            // starts, the character moves 25 units toward its facing side and then
                            // turns around to face the ladder.
                            if (c.loc.X == destX) {
                                c.state = 1;
                                c.anim.SetAnimation("ladderupon");
                                c.loc.X += (c.face - 0.5f) * 50;
                                c.face = 1 - c.face;
                            }
                        }
                    }

                    // Ground actions (attack, roll, jump and the rest) are read after movement and
                    // ladder handling, so any animation CheckAttack sets is set after them in the
                    // same frame.
                    CheckAttack(wType);
                }
            }

            #region ashore
            else if (c.anim.animName == "ashore") {
                // The ashore animation restarts while the game is in words mode 1 once its frame
                // counter passes 10.
                if (GameStateManager.wordsMode == 1) {
                    if (GameStateManager.wordsFrame > 10) {
                        c.anim.SetAnimation("ashore", true, true);
                    }
                }
            }
            #endregion
            #region sit
            else if (c.anim.animName == "sit") {
                // Sitting only ends by a run key, straight into a run start.
                if (c.keys.keyLeftRun || c.keys.keyRightRun) {
                    c.anim.SetAnimation("runstart");
                }
            }
            #endregion
            #region blockout
            else if (c.anim.animName == "blockout"  || c.anim.animName == "hblockout" ||
                c.anim.animName == "dblockout" || c.anim.animName == "nblockout" || c.anim.animName == mDef.blockOutAnim) {
                // A block that is ending can be cancelled into any action CheckAttack accepts.
                CheckAttack(wType);
            }
            #endregion
            #region hover
            else if (c.anim.animName == "hover") {
                // Hovering turns with either walk or run keys, right first and left last, so left
                // wins when both are held; the attack key starts the flame attack.
                if (c.keys.keyRightWalk || c.keys.keyRightRun) {
                    c.face = 1;
                }
                if (c.keys.keyLeftWalk || c.keys.keyLeftRun) {
                    c.face = 0;
                }
                if (c.keys.keyAttack) {
                    c.anim.SetAnimation("hoverflame");
                }
            }
            #endregion
            #region lroll, roll, froll, mroll
            else if (c.anim.animName == "lroll" || c.anim.animName == "roll" || c.anim.animName == "froll" || c.anim.animName == "mroll") {
                // While rolling with state 1, horizontal trajectory is held within -500..500.
                if (c.state == 1) {
                    if (c.traj.X > 500f) {
                        c.traj.X = 500f;
                    }
                    if (c.traj.X < -500f) {
                        c.traj.X = -500f;
                    }
                }
            }
            #endregion
            #region wall
            else if (c.anim.animName == "wall") {
                // Touching a wall restores the double jump; jumping off plays a sound, leaves a
                // back particle at the character (shifted 120 down when upside-down), turns to the
                // opposite facing and starts the wall jump.
                c.update.canDoubleJump = true;
                if (c.keys.keyJump && !checkingInv) {
                    Sound.Play3DSound("dart", c.loc);

                    ParticleManager.AddBackAdditiveParticle(124,
                        c.loc + (c.buffs.GetUpsideDown() ? new Vector2(0, 120) : new Vector2(0, 0)), new Vector2(),
                        0f, 0f, 2, c.ID);
                    c.face = 1 - c.face;
                    c.anim.SetAnimation("walljump");
                }
            }
            #endregion
            #region block / dblock / nblock / hblock / rblock
            else if (c.anim.animName == "block" ||
                     c.anim.animName == "dblock" ||
                     c.anim.animName == "nblock" ||
                     c.anim.animName == "hblock" ||
                     c.anim.animName == "rblock" ||
                    c.anim.animName == mDef.blockAnim) {
                // Holding a block keeps checkSpell true. Releasing block, losing stamina or
                // opening the inventory starts the block-out, but the direction checks below still
                // run after it in the same frame.
                checkSpell = true;
                if ((!c.keys.keyBlock || c.stamina <= 0) || checkingInv) {
                    c.anim.SetAnimation(mDef.blockOutAnim);
                }
                // Moving toward the facing side advances the block and moving away retreats it;
                // with face 1 right advances, with face 0 left advances.
                if (c.face == 1) {
                    if (c.keys.keyRightRun || c.keys.keyRightWalk) {
                        c.anim.SetAnimation(mDef.blockAdvAnim);
                    }
                    if (c.keys.keyLeftRun || c.keys.keyLeftWalk) {
                        c.anim.SetAnimation(mDef.blockRetAnim);
                    }
                }
                else if (c.face == 0) {
                    if (c.keys.keyRightRun || c.keys.keyRightWalk) {
                        c.anim.SetAnimation(mDef.blockRetAnim);
                    }
                    if (c.keys.keyLeftRun || c.keys.keyLeftWalk) {
                        c.anim.SetAnimation(mDef.blockAdvAnim);
                    }
                }

                // Attacks from a held block go through CheckAttack, which turns a plain attack
                // press into a parry for the listed block poses.
                CheckAttack(wType);
            }
            #endregion
            #region blockin / blockabs / dblockin / dblockabs, etc...
            else if (c.anim.animName == "blockin" ||
                        c.anim.animName == "blockabs" ||
                        c.anim.animName == "rblockin" ||
                        c.anim.animName == "rblockabs" ||
                        c.anim.animName == "dblockin" ||
                        c.anim.animName == "dblockabs" ||
                        c.anim.animName == "nblockin" ||
                        c.anim.animName == "nblockabs" ||
                        c.anim.animName == "hblockin" ||
                        c.anim.animName == "hblockabs" ||
                    c.anim.animName == mDef.blockAbsAnim ||
                    c.anim.animName == mDef.blockInAnim) {
                // Block-in and absorb animations can also be cancelled into any action CheckAttack
                // accepts.
                CheckAttack(wType);
            }
            #endregion
            #region torch
            else if (c.anim.animName == "torch") {
                // The short-circuit order matters: CheckDropTorch is only called once the
                // hold-torch key is released and the character has a player, and only a successful
                // drop starts rearm.
                if (!c.keys.keyHoldTorch && c.GetPlayer() != null && c.update.CheckDropTorch(c.GetPlayer())) {
                    c.anim.SetAnimation("rearm");
                }
            }
            #endregion
            #region jump / fly / hjump / hfly / djump / dfly
            else if (c.anim.animName == "jump" || c.anim.animName == "fly" ||
                c.anim.animName == "hjump" || c.anim.animName == "hfly" ||
                c.anim.animName == "djump" || c.anim.animName == "dfly" ||
                c.anim.animName == "blockfly" || c.anim.animName == "blockjump") {
                checkSpell = true;
                // Air controls apply only while state is 1.
                if (c.state == 1) {
                    // Run keys turn the character in the air, except for definitions whose ai
                    // value is 34.
                    if (mDef.ai != 34) {
                        if (c.keys.keyLeftRun) {
                            c.face = 0;
                        }
                        if (c.keys.keyRightRun) {
                            c.face = 1;
                        }
                    }

                    // An air block lasts while block is held. Starting one needs active equipment,
                    // an offhand catalogIdx in 0..127 (values from 128 up hold the offset items
                    // used below) and CanBlock.
                    if ((c.anim.animName == "blockjump" || c.anim.animName == "blockfly")) {
                        if (!c.keys.keyBlock) {
                            c.anim.SetAnimation("flyblockout");
                        }
                    }
                    else if (c.keys.keyBlock && c.equipment.active && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 &&
                        c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.CanBlock()) {
                        c.anim.SetAnimation("flyblockin");
                    }
                    // Swapping weapons in the air flips loadoutIdx between 0 and 1, clears
                    // weaponGore, restarts the fly animation and sets the player's switchFrame to
                    // 1.
                    if (c.keys.keyToggleWeapon && !checkingInv) {
                        c.draw.weaponGore = 0;
                        c.equipment.loadoutIdx = 1 - c.equipment.loadoutIdx;
                        c.anim.SetAnimation("fly", true, true);
                        Player player = c.GetPlayer();
                        if (player != null) {
                            player.switchFrame = 1;
                        }
                    }
                    // Air dart needs a player with runes[1] set and at least one canAirGlide
                    // charge; each dart costs 30 stamina and one charge.
                    if (c.keys.keyRoll && !checkingInv) {
                        Player player = c.GetPlayer();
                        if (player != null) {
                            if (player.runes[1]) {
                                if (c.update.canAirGlide > 0) {
                                    Sound.Play3DSound("dart", c.loc);

                                    // Positions and directions flip for upside-down characters:
                                    // the origin drops 110 units and the vertical part of the
                                    // (100, -30) direction is negated; facing 0 mirrors its x.
                                    Vector2 dartLoc = c.loc + new Vector2(0, c.buffs.GetUpsideDown() ? 110 : 0);
                                    Vector2 dartDir = new Vector2(100f, -30f) * new Vector2(c.face == 1 ? 1f : -1f, c.buffs.GetUpsideDown() ? -1f : 1f);
                                    // Eight particles are scattered along the dart direction with
                                    // random offsets and speeds; the remaining glide count is
                                    // passed to each particle.
                                    for (int i = 0; i < 8; i++) {
                                        ParticleManager.AddAdditiveParticle(125,
                                            dartLoc + Rand.GetRandomVec2(-40f, 40f, -80f, -20f) + dartDir * Rand.GetRandomFloat(0f, 1f),
                                            dartDir * Rand.GetRandomFloat(0f, 10f),
                                            Rand.GetRandomFloat(0.5f, 2f), 0f, c.update.canAirGlide, c.ID);
                                    }

                                    c.update.BurnStamina(30f, 0f);

                                    c.anim.SetAnimation("dart");
                                    // The back particle's mode depends on whether this dart uses
                                    // the last charge (canAirGlide of 1 or less gives 11,
                                    // otherwise 1), chosen before the decrement below.
                                    ParticleManager.AddBackAdditiveParticle(124, dartLoc, new Vector2(),
                                        0f, 0f, c.update.canAirGlide <= 1 ? 11 : 1, c.ID);

                                    c.update.canAirGlide--;
                                }
                            }
                        }
                    }
                    // Air attack uses loadout slot 0; a spell cost above 0 also needs GetCanCast,
                    // and CanAttack must pass.
                    if (c.keys.keyAttack && !checkingInv) {
                        float spellCost = 0;
                        bool allowAttack = true;
                        if (c.equipment.active) {
                            c.update.lastAttackIdx = 0;
                            spellCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                            allowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);

                        }
                        if ((spellCost <= 0 || c.stats.GetCanCast()) && allowAttack) {
                            c.anim.SetAnimation("fatk");
                            c.update.TryStaminaSlowed();
                            if (c.anim.animName == "fbatk") {
                                c.keys.keyStrong = false;
                            }
                        }
                    }
                    // Offhand actions in the air run only when the equipment reports Crossbow.
                    // pendingKey 3 is a buffered offhand press and is cleared whether or not an
                    // attack follows.
                    if (c.equipment.Crossbow()) {
                        if (c.keys.keyOff || c.keys.pendingKey == 3) {
                            c.keys.pendingKey = 0;
                            if (c.equipment.CanOffhandAttack()) {
                                // Offhand catalogIdx values are category-0 catalog indexes plus
                                // 128, so 128 is subtracted and bounds-checked before the item
                                // type picks the air animation: 14 flintlock, 16 wand with a
                                // randomised mouth, anything else crossbow.
                                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length) {
                                    switch (LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type) {
                                        case 14:
                                            c.update.lastAttackIdx = 1;
                                            c.anim.SetAnimation("fflintlock");
                                            break;
                                        case 16:
                                            c.update.lastAttackIdx = 1;
                                            c.anim.SetAnimation("fwand");
                                            c.anim.mouthFrame = 0.5f;
                                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                                            c.anim.mouthAngle = 0f;
                                            break;
                                        default:
                                            c.update.lastAttackIdx = 1;
                                            c.anim.SetAnimation("fcrossbow");
                                            break;
                                    }
                                }
                            }
                            else {
                                // When no offhand attack is possible, an offset offhand item of
                                // type 15 asks CheckDropTorch; a monster with no such item gets
                                // its ranged attack instead.
                                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128) {
                                    if (LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15) {
                                        Player player = c.GetPlayer();
                                        if (player != null) {
                                            c.update.CheckDropTorch(player);
                                        }
                                    }
                                }
                                else if (c.monsterIdx > -1) {
                                    c.anim.SetAnimation("rangeatk");
                                }
                            }
                        }
                    }
                    // Only player characters start item use.
                    if (c.keys.keyItem && c.playerIdx > -1) {
                        c.update.items.StartUseItem();
                    }
                    // A strong attack in the air first checks slot 0; weapon types 8 and 10 then
                    // also check slot 1 and may start the same fstrong, leaving lastAttackIdx at
                    // 1.
                    if (c.keys.keyStrong) {
                        float spellCost = 0;
                        bool allowAttack = true;
                        if (c.equipment.active) {
                            c.update.lastAttackIdx = 0;
                            spellCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                            allowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);
                        }
                        if ((spellCost <= 0 || c.stats.GetCanCast()) && allowAttack) {
                            c.anim.SetAnimation("fstrong");
                            c.update.TryStaminaSlowed();
                        }

                        switch (wType) {
                            case 8:
                            case 10:
                                float offCost = 0;
                                bool offAllowAttack = true;
                                if (c.equipment.active) {
                                    c.update.lastAttackIdx = 1;
                                    offCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                                    offAllowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);
                                }
                                if ((offCost <= 0 || c.stats.GetCanCast()) && offAllowAttack) {
                                    c.anim.SetAnimation("fstrong");
                                    c.update.TryStaminaSlowed();
                                }
                                break;
                            // Weapon type 18 tries slot 1 first: if CanAttack passes, fstrong
                            // starts and lastAttackIdx goes back to 0, otherwise it falls back to
                            // fatk.
                            case 18:
                                c.update.lastAttackIdx = 1;
                                if (c.equipment.CanAttack(c.update.lastAttackIdx)) {
                                    c.anim.SetAnimation("fstrong");
                                    c.update.lastAttackIdx = 0;
                                }
                                else {
                                    c.anim.SetAnimation("fatk");
                                }
                                break;
                        }
                    }
                }
            }
            #endregion
            #region inactive
            else if (c.anim.animName == "inactive") {
                // An inactive boss wakes only when the main character is inside an arena trigger
                // and this character's ID is among that arena's boss indexes.
                if (c.boss) {
                    Character player = GameStateManager.GetMainCharacter();
                    if (player != null) {
                        int cannedIdx = MapMgr.map.triggerMgr.GetCannedArenaIdx(player);
                        if (cannedIdx > -1) {
                            int bossCount = MapMgr.map.triggerMgr.GetArenaBossCount(cannedIdx);
                            for (int i = 0; i < bossCount; i++) {
                                if (MapMgr.map.triggerMgr.GetArenaBossIdx(cannedIdx, i) == c.ID) {
                                    c.anim.SetAnimation("activate");
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region hit / jhit / bblockabs
            else if (c.anim.animName == "hit" || c.anim.animName == "bblockabs") {
                checkSpell = true;
            }
            else if (c.anim.animName == "jhit") {
                // Vertical trajectory in this code decreases going up, so once traj.Y rises above
                // -100 the air hit moves on to its mid-air pose.
                if (c.traj.Y > -100) {
                    c.anim.SetAnimation("jmid");
                }
                checkSpell = true;
            }
            #endregion
            #region jmid / jfall / hitland / jstagger
            else if (c.anim.animName == "jmid" || c.anim.animName == "jfall" || c.anim.animName == "hitland" || c.anim.animName == "jstagger") {
                checkSpell = true;
            }
            #endregion
            #region die
            else if (c.anim.animName == "die") {
            }
            #endregion
            #region ladder
            else if (c.anim.animName == "ladder") {
                // While on a ladder, trajectory is zeroed and state held at 1 every frame, so
                // gravity and earlier momentum do not carry over.
                c.traj = new Vector2();
                c.state = 1;
                checkSpell = true;
                if (!checkingInv) {
                    if (c.keys.keyJump) {
                        // Jumping off pushes the character 50 units away from its facing side
                        // (face 1 moves left, face 0 moves right) and blocks re-grabbing for 0.5
                        // seconds through noladderFrame.
                        c.loc.X += (c.face - 0.5f) * -100;
                        c.anim.SetAnimation("fly");
                        c.update.noladderFrame = 0.5f;
                    }
                    else {
                        if (c.keys.keyUp) {
                            c.anim.SetAnimation("ladderup");
                            // Probes 100 units above and 8 units back from facing; if that spot is
                            // no longer ladder collision the climb becomes the top-off animation
                            // and the character is lifted 96 units.
                            int groundCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, -100f));
                            if (groundCol != 10 && groundCol != 11) {
                                c.anim.SetAnimation("ladderupoff");
                                c.loc.Y -= 96;
                            }
                        }
                        // Roll and down both probe just below the feet; with ladder collision
                        // there roll starts a slide and down a climb-down, each moving 64 units
                        // down. Without it, down leaves the ladder and state returns to 0.
                        if (c.keys.keyRoll) {
                            int groundCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 4f));
                            if (groundCol == 10 || groundCol == 11) {
                                c.anim.SetAnimation("slidedstart");
                                c.loc.Y += 64;
                            }
                        }
                        if (c.keys.keyDown) {
                            int groundCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 4f));
                            if (groundCol == 10 || groundCol == 11) {
                                c.anim.SetAnimation("ladderdown");
                                c.loc.Y += 64;
                            }
                            else {
                                c.anim.SetAnimation("ladderoff");
                                c.state = 0;
                            }
                        }
                    }
                }
            }
            #endregion
            #region land
            else if (c.anim.animName == "land") {
                checkSpell = true;
                // A landing can be cancelled into actions unless the inventory is open.
                if (!checkingInv) {
                    CheckAttack(wType);
                }
            }
            #endregion
            #region ladderup ladderdown ladderupoff ladderon slidedstart slided
            else if (c.anim.animName == "ladderup" || c.anim.animName == "ladderdown" ||
                c.anim.animName == "ladderupoff" || c.anim.animName == "ladderon" || c.anim.animName == "ladderupon" || 
                c.anim.animName == "slidedstart" || c.anim.animName == "slided") {
                // Ladder moves and slides also pin trajectory to zero and state to 1 on every
                // frame.
                c.traj = new Vector2();
                c.state = 1;

                if (c.anim.animName == "ladderup" || c.anim.animName == "ladderdown" || c.anim.animName == "slidedstart" || c.anim.animName == "slided") {
                    // Jumping mid-climb or mid-slide moves off the ladder by 50 units and corrects
                    // height for progress through the step: key 2 gives 0.5, so loc.Y drops 32;
                    // ladderdown uses 1 minus that fraction because it moves the other way.
                    // Re-grab is blocked for 0.25 seconds.
                    if (c.keys.keyJump) {
                        c.update.noladderFrame = 0.25f;
                        c.loc.X += (c.face - 0.5f) * -100;
                        float yOffset = c.anim.key / 4.0f;
                        if (c.anim.animName == "ladderdown") {
                            yOffset = 1f - yOffset;
                        }
                        c.loc.Y -= 64f * yOffset;
                        c.anim.SetAnimation("fly");
                        c.state = 1;
                    }

                    // Holding roll during a slide restarts the slide start, unless jump is also
                    // held.
                    if (c.keys.keyRoll && !c.keys.keyJump) {
                        if (c.anim.animName == "slidedstart" || c.anim.animName == "slided") {
                            c.anim.SetAnimation("slidedstart");
                        }
                    }
                }
            }
            #endregion
            // Definitions with ai value 18 always count for checkSpell, whatever branch ran.
            if (mDef.ai == 18) {
                checkSpell = true;
            }

            // Only raises staminaHold; a value already at 0.1 or above is left alone.
            if (!checkSpell && c.staminaHold < 0.1f) {
                c.staminaHold = 0.1f;
            }
        }

        /// <summary>
        /// Reads action keys in a fixed order: torch handling, attack or parry, strong, special,
        /// item, offhand, monster ranged attack, two-hand toggle, weapon swap, prompt-driven use,
        /// use, sanctuary claim, roll, jump. Several steps can call SetAnimation in one frame, and
        /// the steps after one still see its changes.
        /// </summary>
        public void CheckAttack(int wType) {
            // An offhand holding an offset category-0 item of type 15 while HasTorch finds no
            // matching inventory entry forces keyDpadDown, so the torch branch below runs this
            // frame.
            if (c.equipment.active && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128 &&
                c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length &&
                LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15 &&
                !HasTorch()) {
                c.keys.keyDpadDown = true;
            }

            // Torch handling needs active equipment and a player; first a drop is tried, and a
            // successful drop plays land.
            if (c.keys.keyDpadDown && c.equipment.active) {
                Player player = c.GetPlayer();
                if (player != null) {
                    if (c.update.CheckDropTorch(player)) {
                        c.anim.SetAnimation("land");
                    }
                    else {
                        if (HasTorch()) {
                            // Scans slot 0 of both loadout sets for primary items of type 8 or 10;
                            // primaryTorch refers to loadout set 0 and offhandTorch to set 1.
                            bool primaryTorch = false, offhandTorch = false;
                            for (int i = 0; i < 2; i++) {
                                if (c.equipment.loadout[i, 0].catalogIdx > -1 && c.equipment.loadout[i, 0].catalogIdx < LootCatalog.category[0].loot.Length) {
                                    int type = LootCatalog.category[0].loot[c.equipment.loadout[i, 0].catalogIdx].type;
                                    if (type == 8 || type == 10) {
                                        if (i == 0) {
                                            primaryTorch = true;
                                        }
                                        if (i == 1) {
                                            offhandTorch = true;
                                        }
                                    }
                                }
                            }

                            // When both sets hold such an item nothing happens. If only set 1
                            // does, set 0 becomes active; if only set 0 does, set 1 becomes
                            // active; if neither, the current set stays. A changed set also sets
                            // switchFrame to 1.
                            if (!primaryTorch || !offhandTorch) {
                                int origLoadoutIdx = c.equipment.loadoutIdx;
                                if (offhandTorch && !primaryTorch) {
                                    c.equipment.loadoutIdx = 0;
                                }
                                if (primaryTorch && !offhandTorch) {
                                    c.equipment.loadoutIdx = 1;
                                }
                                if (origLoadoutIdx != c.equipment.loadoutIdx) {
                                    player.switchFrame = 1f;
                                }

                                // The first inventory entry named torch is placed in the active
                                // offhand slot. The slot's previous invIdx is kept in
                                // offhandTorchCatalogIdx, or -1 when the slot was empty.
                                for (int i = 0; i < player.playerInv.inventory.Length; i++) {
                                    if (player.playerInv.inventory[i] != null && player.playerInv.inventory[i].name == "torch") {
                                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1) {
                                            c.update.offhandTorchCatalogIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx;
                                        }
                                        else {
                                            c.update.offhandTorchCatalogIdx = -1;
                                        }
                                        c.equipment.loadout[c.equipment.loadoutIdx, 1].SetFromInventory(i, c);
                                        // Adding 128 marks the offhand catalogIdx as a category-0
                                        // item; other checks in this class subtract 128 to look up
                                        // its type.
                                        c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx += 128;
                                        // The loadout is no longer two-handed, and the torch
                                        // renderer is reset so it sets itself up again for the new
                                        // item.
                                        c.equipment.twoHanded[c.equipment.loadoutIdx] = false;
                                        c.anim.SetAnimation("torch");
                                        if (c.draw.charTorch != null) {
                                            c.draw.charTorch.inited = false;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (c.keys.keyAttack) {
                // Attack pressed during any listed block, advance, retreat or block-in pose
                // becomes a parry. The definition's own block names are not in this list.
                if (c.anim.animName == "block" || c.anim.animName == "blockadv" || c.anim.animName == "blockret" || c.anim.animName == "blockin" ||
                        c.anim.animName == "hblock" || c.anim.animName == "hblockadv" || c.anim.animName == "hblockret" || c.anim.animName == "hblockin" ||
                        c.anim.animName == "dblock" || c.anim.animName == "dblockadv" || c.anim.animName == "dblockret" || c.anim.animName == "dblockin" ||
                        c.anim.animName == "nblock" || c.anim.animName == "nblockadv" || c.anim.animName == "nblockret" || c.anim.animName == "nblockin" ||
                        c.anim.animName == "rblock" || c.anim.animName == "rblockadv" || c.anim.animName == "rblockret" || c.anim.animName == "rblockin") {
                    c.Parry();
                }
                else {
                    // Otherwise a slot 0 attack needs a zero spell cost or GetCanCast, and
                    // CanAttack; a CanAttack refusal plays the fail animation chosen by
                    // SetFailAnimation.
                    float spellCost = 0;
                    bool allowAttack = true;
                    if (c.equipment.active) {
                        c.update.lastAttackIdx = 0;
                        spellCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                        allowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);
                    }
                    if ((spellCost <= 0 || c.stats.GetCanCast()) && allowAttack) {
                        c.anim.SetAnimation("attack", true);
                        c.update.TryStaminaSlowed();
                    }

                    if (!allowAttack) {
                        SetFailAnimation();
                    }
                }
            }
            // Strong attack follows the same slot 0 checks. With active equipment, weapon types 8
            // and 10 then test slot 1, which is also refused when the slot 0 catalogIdx is -1.
            if (c.keys.keyStrong) {
                float spellCost = 0;
                bool allowAttack = true;
                if (c.equipment.active) {
                    c.update.lastAttackIdx = 0;
                    spellCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                    allowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);
                }
                if ((spellCost <= 0 || c.stats.GetCanCast()) && allowAttack) {
                    c.anim.SetAnimation("strong", true);
                    c.update.TryStaminaSlowed();
                }

                if (!allowAttack) {
                    SetFailAnimation();
                }

                if (c.equipment.active) {
                    switch (wType) {
                        case 8:
                        case 10:
                            bool offAllowAttack = true;
                            c.update.lastAttackIdx = 1;
                            float offCost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
                            offAllowAttack = c.equipment.CanAttack(c.update.lastAttackIdx);
                            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx == -1) {
                                offAllowAttack = false;
                            }
                            if ((offCost <= 0 || c.stats.GetCanCast()) && offAllowAttack) {

                                c.anim.SetAnimation("strong", true);
                                c.update.TryStaminaSlowed();
                            }

                            if (!offAllowAttack) {
                                SetFailAnimation();
                            }
                            break;
                        // Weapon type 18 tries slot 1: if allowed, strong starts and lastAttackIdx
                        // resets to 0, otherwise it plays a normal attack.
                        case 18:
                            c.update.lastAttackIdx = 1;
                            if (c.equipment.CanAttack(c.update.lastAttackIdx)) {
                                c.anim.SetAnimation("strong", true);
                                c.update.lastAttackIdx = 0;
                            }
                            else {
                                c.anim.SetAnimation("attack", true);
                            }
                            break;
                    }
                }
            }
            // Players need stamina above 0 for a special; non-players always get it, and a
            // negative stamina is raised to 0 first. Run keys set facing just before the special
            // starts.
            if (c.keys.keySpecial) {
                if (c.stamina > 0 || c.playerIdx < 0) {
                    if (c.playerIdx < 0 && c.stamina < 0) {
                        c.stamina = 0;
                    }
                    if (c.keys.keyLeftRun) {
                        c.face = 0;
                    }
                    if (c.keys.keyRightRun) {
                        c.face = 1;
                    }
                    c.anim.SetAnimation("special", true);
                }
            }
            if (c.keys.keyItem && c.playerIdx > -1) {
                c.update.items.StartUseItem();
            }
            // Offhand attacks only happen when the equipment reports Crossbow; pendingKey 3 is
            // consumed either way. Each item type picks its air or ground animation by state.
            if (c.equipment.Crossbow()) {
                if (c.keys.keyOff || c.keys.pendingKey == 3) {
                    c.keys.pendingKey = 0;
                    if (c.equipment.CanOffhandAttack()) {
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length) {
                            // Types after removing the 128 offset: 14 plays flintlock, 16 plays
                            // wand with a random mouth mode from 5 to 10, and any other type plays
                            // crossbow; state 1 selects the f-prefixed air version.
                            int type = LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type;
                            switch (type) {
                                case 14:
                                    c.update.lastAttackIdx = 1;
                                    if (c.state == 1) {
                                        c.anim.SetAnimation("fflintlock");
                                    }
                                    else {
                                        c.anim.SetAnimation("flintlock");
                                    }
                                    break;
                                case 16:
                                    c.update.lastAttackIdx = 1;
                                    if (c.state == 1) {
                                        c.anim.SetAnimation("fwand");
                                    }
                                    else {
                                        c.anim.SetAnimation("wand");
                                    }
                                    c.anim.mouthFrame = 0.5f;
                                    c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                                    c.anim.mouthAngle = 0f;
                                    break;
                                default:
                                    c.update.lastAttackIdx = 1;
                                    if (c.state == 1) {
                                        c.anim.SetAnimation("fcrossbow");
                                    }
                                    else {
                                        c.anim.SetAnimation("crossbow");
                                    }
                                    break;
                            }
                        }
                    }
                    else {
                        // Without an offhand attack, an offset item of type 15 tries
                        // CheckDropTorch and plays land when that succeeds.
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > 128) {
                            if (LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == 15) {
                                Player player = c.GetPlayer();
                                if (player != null && c.update.CheckDropTorch(player)) {
                                    c.anim.SetAnimation("land");
                                }
                            }
                        }
                    }
                }
            }
            // Non-player characters fire a ranged attack on the offhand key.
            if (c.keys.keyOff && c.playerIdx == -1) {
                c.anim.SetAnimation("rangeatk");
            }
            // With active equipment and a weapon type other than 8 or 10, special also flips the
            // two-handed flag of the active loadout and plays land, after the special animation
            // above has already been set.
            if (c.equipment.active && c.keys.keySpecial && wType != 8 && wType != 10) {
                c.stats.PlayMove();
                c.equipment.twoHanded[c.equipment.loadoutIdx] = !c.equipment.twoHanded[c.equipment.loadoutIdx];
                c.anim.SetAnimation("land");
            }
            // Weapon swap needs a player and is skipped while item is held; CheckDropTorch runs
            // before loadoutIdx flips between 0 and 1.
            if (c.keys.keyToggleWeapon && !c.keys.keyItem) {
                Player player = c.GetPlayer();
                if (player != null) {
                    c.update.CheckDropTorch(player);
                    c.equipment.loadoutIdx = 1 - c.equipment.loadoutIdx;
                    c.anim.SetAnimation("land");
                    c.draw.weaponGore = 0f;
                    player.switchFrame = 1f;
                }
            }
            if (c.playerIdx > -1) {
                Player player = c.GetPlayer();
                if (player != null) {
                    // When a player's prompt points at a character (promptPoint.X 3 with its index
                    // in Y) that is solid, not grabbed and has npcIdx 13, keyUse is forced on so
                    // the interaction below runs without a key press.
                    if (player.prompts.promptPoint.X == 3 && player.prompts.promptPoint.Y > -1 && !player.dialog.active) {
                        Character solidChar = CharMgr.character[player.prompts.promptPoint.Y];
                        if (!solidChar.ethereal && solidChar.grabbedBy <= -1 && solidChar.npcIdx == 13) {
                            c.keys.keyUse = true;
                        }
                    }
                }
            }
            if (c.keys.keyUse) {
                CharCols.CheckInteraction(c);
            }
            if (c.keys.keyItem) {
                c.update.CheckSanctuaryClaim();
            }
            // Roll can come from the key or from pendingKey 1, which is cleared here. Weight class
            // 4 with active equipment, or stamina at 0 or below, prevents it.
            if (c.keys.keyRoll || c.keys.pendingKey == 1) {
                c.keys.pendingKey = 0;
                bool allowRoll = true;
                if (c.equipment.active) {
                    if (c.stats.GetWeightClass() == 4) {
                        allowRoll = false;
                    }
                }
                if (allowRoll && c.stamina > 0) {
                    // Characters without a roll animation dodge instead; held direction keys then
                    // set facing, left checked last.
                    if (c.anim.CheckAnim("roll") > -1) {
                        c.anim.SetAnimation("roll");
                    }
                    else {
                        c.anim.SetAnimation("dodge");
                    }
                    if (c.keys.keyRightWalk || c.keys.keyRightRun) {
                        c.face = 1;
                    }
                    if (c.keys.keyLeftWalk || c.keys.keyLeftRun) {
                        c.face = 0;
                    }
                }
            }
            // Jump, direct or buffered as pendingKey 2, only runs when neither roll nor item is
            // held in this frame.
            if (!c.keys.keyRoll && !c.keys.keyItem) {
                if (c.keys.keyJump || c.keys.pendingKey == 2) {
                    c.keys.pendingKey = 0;
                    c.update.DoJump();
                }
            }
        }

        /// <summary>
        /// Chooses a fail animation from the type of the active loadout's slot 0 item; an empty
        /// slot plays nothing, and type 10 plays nothing either.
        /// </summary>
        private void SetFailAnimation() {
            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1) {
                // Types 8 play bfail; 0, 1, 3, 4 and 20 play flub; 11 and 21 play wfail; any other
                // type plays fail.
                switch (LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type) {
                    default:
                        c.anim.SetAnimation("fail");
                        break;
                    case 10:
                        break;
                    case 8:
                        c.anim.SetAnimation("bfail");
                        break;
                    case 0:
                    case 1:
                    case 3:
                    case 4:
                    case 20:
                        c.anim.SetAnimation("flub");
                        break;
                    case 11:
                    case 21:
                        c.anim.SetAnimation("wfail");
                        break;
                }
            }
        }

        /// <summary>
        /// Checks a player's inventory for an entry in category 4 whose catalog flags equal 68;
        /// non-player characters always return false.
        /// </summary>
        internal bool HasTorch() {
            Player player = c.GetPlayer();
            if (player != null) {
                for (int i = 0; i < player.playerInv.inventory.Length; i++) {
                    if (player.playerInv.inventory[i] != null && player.playerInv.inventory[i].category == 4 && LootCatalog.category[4].loot[player.playerInv.inventory[i].catalogIdx].flags == 68) {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
