/*
 * Moves one character each frame in one of three modes. Hovering eases the trajectory toward an AI
 * hover target, with limits and sine bobbing that depend on the AI. Airborne movement applies
 * gravity, air control and leap-goal stops. Grounded movement steers run keys on slope tiles,
 * positions executions, applies friction and detects falling off edges. Every update method takes
 * pLoc, the location before this frame's move, and uses it to detect crossings and to undo moves.
 * The methods read and write the character's traj, loc, state, keys and animation directly; state
 * 1 marks falling, as CheckFalloff sets it.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.map;
using ProjectTower.map.entities;
using MonsterEdit.monsters;

namespace ProjectTower.character.update
{
    public class CharUpdateState
    {
        /// <summary>
        /// This is the character every method reads and mutates; the constructor sets it once.
        /// </summary>
        Character c;

        public CharUpdateState(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Builds a desired velocity charTarg, eases traj toward it at rate speedLimit, moves loc
        /// by traj, keeps non-boss monsters out of the held arena, and then turns hoverAngle toward
        /// a target taken from traj.X. The tuning values are set first by the catalog ai, and the
        /// attack type can then override them.
        /// </summary>
        public void UpdateHoverCharacter(Vector2 pLoc, float frameTime)
        {
            Vector2 charTarg = Vector2.Zero;

            Vector2 hTarg = c.charAI.hoverTarg;

            //Move to hover target.  If close, go a bit slower.
            float speedLimit = 5F;
            // maxHoverSpeed caps c.hoverSpeed, and increaseHoverSpeed is how much hoverSpeed grows
            // per second while hovering toward the target.
            float maxHoverSpeed = 500f;
            float increaseHoverSpeed = 200f;
            float angleTarget;

            int ai = MonsterCatalog.catalog[c.monsterIdx].ai;
            switch (ai)
            {
                case 12:
                case 30:
                case 31:
                    speedLimit = 10f;
                    break;
                case 28:
                    //SPELL CASTER
                    hTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1f) * 120f;
                    hTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * .6f) * 300f;
                    maxHoverSpeed = 120f;
                    speedLimit = 5f;
                    break;
                case 26:
                    speedLimit = 15f;
                    break;
                case 40:
                    // Tuning comes from the catalog runSpeed. With runSpeed 500, speedLimit
                    // becomes 100 and hoverSpeed climbs at 500 per second, so it reaches full
                    // speed in about a second.
                    maxHoverSpeed = MonsterCatalog.catalog[c.monsterIdx].runSpeed;
                    speedLimit = maxHoverSpeed / 5f;
                    increaseHoverSpeed = maxHoverSpeed;
                    break;
                case 27:
                    break;
                case 29:
                    break;
            }

            switch (c.charAI.attackType)
            {
                // Case 22 has no break, so it falls through and gets the same fast settings as 23.
                case 22:
                    //levitate
                case 23:
                    speedLimit = 20f;
                    maxHoverSpeed = 2400f;
                    increaseHoverSpeed = 1200f;
                    break;
                case 40:
                    //top of trajectory segment
                    float swoopPct = 30f - c.charAI.attackFrame;

                    if (swoopPct > 10)
                    {
                        swoopPct = 10;
                    }

                    speedLimit = swoopPct * 4f + 2f;
                    maxHoverSpeed = swoopPct * 100f + 100f;

                    if (swoopPct < 5)
                    {
                        // Below 5, traj.Y is pushed toward negative Y, against the positive-Y
                        // gravity used in UpdateAirborneCharacter. At swoopPct 3 that is (5 − 3) ×
                        // 200 = 400 per second.
                        c.traj.Y -= (5f - swoopPct) * 200f * frameTime;
                    }

                    break;
            }

            switch (c.anim.animName)
            {
                case "swoop":
                    // The target equals the current traj, so the easing below leaves the swoop
                    // trajectory unchanged.
                    charTarg = c.traj;
                    break;

                case "sleep":
                    charTarg = Vector2.Zero;
                    break;

                case "pickup":
                    charTarg = Vector2.Zero;
                    break;

                case "hoverflame":
                    // Face 0 targets −750 and face 1 targets +750 horizontally.
                    charTarg = new Vector2((c.face - 0.5f) * 1500, 0);
                    break;

                case "hover":
                case "idle":
                    //Charge the character to maximum hover speed over time when they're hovering, 
                    //unless they're super close, in which case, slow down appropriately.

                    if ((hTarg - c.loc).LengthSquared() > 100)
                    {
                        Vector2 travVec = hTarg - c.loc;
                        float travLength = travVec.Length();
                        Vector2 travUnit = travVec;
                        travUnit.Normalize();

                        if (c.hoverSpeed < maxHoverSpeed)
                        {
                            // hoverSpeed persists on the character between frames, so it builds up
                            // over several frames instead of jumping to the maximum.
                            c.hoverSpeed += frameTime * increaseHoverSpeed;
                        }

                        if (c.hoverSpeed > maxHoverSpeed)
                            c.hoverSpeed = maxHoverSpeed;

                        //If you're close to your target, don't go your max increasing hover speed, 
                        //go a little slower so they don't fly past their target.
                        if (travLength < 100f)
                            if (c.hoverSpeed > travLength * 5F)
                                c.hoverSpeed = travLength * 5F;

                        charTarg = travUnit * c.hoverSpeed;
                    }

                    // The bobbing is added after the approach vector and even inside the 10-unit
                    // dead zone, so these AIs never settle exactly still. Higher multipliers on
                    // delta give faster wobble.
                    if (ai == 31)
                    {
                        charTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 20f) * 200f;
                        charTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 8f) * 50f;
                    }
                    else if (ai == 12 || ai == 30)
                    {
                        charTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 10f) * 400f;
                        charTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 8f) * 200f;
                    }
                    else if (ai == 28)
                    {
                        charTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 2f) * 40f;
                        charTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1.5f) * 20f;
                    }
                    else if (ai == 20)
                    {
                        charTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 2f) * 20f;
                        charTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1.6f) * 10f;
                    }
                    else if (ai == 27)
                    {
                        charTarg.X += (float)Math.Cos((MapMgr.map.delta + c.ID) * 2f) * 200f;
                        charTarg.Y += (float)Math.Cos((MapMgr.map.delta + c.ID) * 1.6f) * 10f;
                    }

                    break;

                case "gibbed":
                case "die":
                    // Dying or gibbed hoverers ease toward a downward (positive Y) speed of 100.
                    charTarg.Y = 100;
                    break;
            }

            // While hoverSlide is set, both the easing and the angle turning are skipped, so traj
            // keeps whatever value other code gave it.
            if (!c.hoverSlide)
            {
                Vector2 prevTraj = c.traj;
                // Each frame closes the fraction frameTime × speedLimit of the gap. At frameTime
                // 1/60 with speedLimit 5, that is about 8%. If the product exceeds 1 the step
                // overshoots, which the checks below handle.
                c.traj = c.traj + (charTarg - c.traj) * frameTime * speedLimit;

                // Each axis snaps to charTarg if this step crossed it. Example: traj.X going from
                // 0 toward 100 with factor 1.5 would reach 150 and is snapped back to 100.
                if ((prevTraj.X < charTarg.X && c.traj.X > charTarg.X) ||
                    (prevTraj.X > charTarg.X && c.traj.X < charTarg.X))
                    c.traj.X = charTarg.X;

                if ((prevTraj.Y < charTarg.Y && c.traj.Y > charTarg.Y) ||
                    (prevTraj.Y > charTarg.Y && c.traj.Y < charTarg.Y))
                    c.traj.Y = charTarg.Y;
            }

            c.loc += c.traj * frameTime;

            // Tilt follows horizontal speed, so angleTarget is in traj.X units. The switch below
            // zeroes it for most animations.
            angleTarget = c.traj.X;

            switch (c.anim.animName)
            {
                case "die":
                    // A dying ai-13 character that touches ground is snapped onto it, and state 0
                    // is set so grounded movement takes over.
                    if (ai == 13 && CharCols.TestCol(c.loc, true, 0f))
                    {
                        c.loc.Y = CharCols.GetGround(c.loc);
                        c.state = 0;
                    }
                    break;

                case "hover":
                    //Level out when a drop attack is lined up over its target.
                    if (c.charAI.attackType == 24 && c.loc.X > c.charAI.hoverTarg.X - 50 &&
                        c.loc.X < c.charAI.hoverTarg.X + 50)
                    {
                        angleTarget = 0;
                    }
                    break;

                case "idle":
                    break;

                default:
                    angleTarget = 0;
                    break;
            }

            // The arena checks run only while the main player's camera holds an arena. Non-boss
            // monsters other than catalog 76 cannot hover into an active arena from outside, as
            // walking monsters cannot step into the held one: prevArenaIdx is the arena at the
            // new position and nextArenaIdx the one at the previous position.
            if (ProjectTower.player.PlayerMgr.GetMainPlayer().camMgr.latestArenaIdx > -1)
            {
                if (c.monsterIdx != 76 && c.playerIdx == -1 && !(c.boss))
                {
                    int prevArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(c);

                    // GetActiveArenaIdx reads the character's loc, so loc is set to pLoc for the
                    // second query and then restored.
                    Vector2 tempLoc = c.loc;
                    c.loc = pLoc;
                    int nextArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(c);
                    c.loc = tempLoc;

                    if (prevArenaIdx > -1 && nextArenaIdx == -1)
                    {
                        // Only the position is reverted; traj is left as it was.
                        c.loc = pLoc;
                    }
                }
            }

            if (!c.hoverSlide)
            {
                // hoverAngle moves 2000 units per second toward angleTarget without passing it.
                // From 0 toward 300 at frameTime 0.05, it reaches 100 this frame.
                if (c.hoverAngle > angleTarget)
                {
                    c.hoverAngle -= frameTime * 2000f;

                    if (c.hoverAngle < angleTarget)
                        c.hoverAngle = angleTarget;
                }

                if (c.hoverAngle < angleTarget)
                {
                    c.hoverAngle += frameTime * 2000f;

                    if (c.hoverAngle > angleTarget)
                        c.hoverAngle = angleTarget;
                }
            }
        }

        /// <summary>
        /// Applies the countdown timers, ceiling-float clamps, movement along traj, gravity,
        /// leap-goal stops and player air control. speed is the horizontal air speed to steer
        /// toward.
        /// </summary>
        public void UpdateAirborneCharacter(Vector2 pLoc, float frameTime, float speed)
        {
            // Both timers count down only while positive, so they can end slightly below zero.
            if (c.update.dropFrame > 0)
                c.update.dropFrame -= frameTime;

            if (c.update.noladderFrame > 0)
            {
                c.update.noladderFrame -= frameTime;
            }

            // An airborne character is on no platform; this keeps CheckFalloff's platform branch
            // from running for a stale index.
            c.platform = -1;

            //walking on celing (bats)
            if (c.floating)
            {
                // For floating characters, speed along gravity is capped at 10: −10 when upside
                // down, +10 otherwise. Horizontal speed is capped at ±10 in both cases.
                if (c.buffs.GetUpsideDown())
                {
                    if (c.traj.Y < -10)
                        c.traj.Y = -10;
                }
                else
                {
                    if (c.traj.Y > 10)
                        c.traj.Y = 10;
                }

                if (c.traj.X > 10)
                    c.traj.X = 10;
                if (c.traj.X < -10)
                    c.traj.X = -10;
            }

            //Don't move them along their calculated trajectory if they're climbing up a ladder.
            if (c.anim.animName != "ladderupon")
            {
                // The move uses traj from before this frame's gravity, so the gravity added below
                // first affects the next frame's movement.
                c.update.movement.Move(pLoc, c.traj * frameTime);
            }

            //inverted gravity
            if (c.buffs.GetUpsideDown())
            {
                c.traj.Y -= frameTime * 2500f;
            }
            //normal gravity
            else
            {
                // Gravity is 2500 per second squared. Starting from rest, traj.Y reaches 250 after
                // 0.1 s.
                c.traj.Y += frameTime * 2500f;
            }

            //When making a lateral leap, you might hit your goal and pass through it, 
            //so we check to see if we just passed through the goal, and if so, move us to just 
            //in front of it, and stop lateral movement.
            if (c.update.leapGoal.X != 0 || c.update.leapGoal.Y != 0)
            {
                // A crossing is detected by comparing pLoc and loc on either side of the goal. The
                // character is then placed on the goal and horizontal speed is zeroed.
                if (pLoc.X <= c.update.leapGoal.X && c.loc.X > c.update.leapGoal.X)
                {
                    c.loc.X = c.update.leapGoal.X;
                    c.traj.X = 0;
                }

                if (pLoc.X >= c.update.leapGoal.X && c.loc.X < c.update.leapGoal.X)
                {
                    c.loc.X = c.update.leapGoal.X;
                    c.traj.X = 0;
                }
            }

            switch (c.anim.animName)
            {
                //If the character is in one of these specific animations, we don't allow left+right control
                case "jhit":
                case "jmid":
                case "leap":
                case "dart":
                case "jfall":
                case "jlift":
                case "jspin":
                case "ledge":
                case "ledgeup":
                case "spinatk":
                case "lledge":
                case "gibbed":
                case "gibcap":
                case "walljump":
                case "jstagger":
                case "blockflyabs":
                    // These animations keep whatever traj.X they had; no steering or drag is
                    // applied.
                    break;

                default:
                    float airSpeed = speed;

                    if (!MonsterCatalog.catalog[c.monsterIdx].GetIdleFlying(c))
                    {
                        // Characters that are not in an idle-flying state get half air speed.
                        airSpeed *= 0.5f;
                    }

                    if (c.keys.keyLeftRun)
                    {
                        // The character accelerates 1500 per second toward ±airSpeed without
                        // exceeding it. A character already moving faster in that direction, such
                        // as from knockback, is not slowed here.
                        if (c.traj.X > -airSpeed)
                        {
                            c.traj.X -= frameTime * 1500f;

                            if (c.traj.X < -airSpeed)
                            {
                                c.traj.X = -airSpeed;
                            }
                        }
                    }
                    else if (c.keys.keyRightRun)
                    {
                        if (c.traj.X < airSpeed)
                        {
                            c.traj.X += frameTime * 1500f;

                            if (c.traj.X > airSpeed)
                            {
                                c.traj.X = airSpeed;
                            }
                        }
                    }
                    else if (c.equipment.active)
                    {
                        // With no run key held, air drag toward zero applies only when
                        // equipment.active is set; otherwise horizontal speed is kept.
                        if (c.traj.X > 0)
                        {
                            c.traj.X -= frameTime * 1500f;

                            if (c.traj.X < 0)
                            {
                                c.traj.X = 0;
                            }
                        }

                        if (c.traj.X < 0)
                        {
                            c.traj.X += frameTime * 1500f;

                            if (c.traj.X > 0)
                            {
                                c.traj.X = 0;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Rewrites run keys on slide and ledge tiles for Down, then positions executions, makes a
        /// horizontal-only move, applies friction and runs CheckFalloff. Last, it rewrites run keys
        /// on slide and ledge tiles for Up.
        /// </summary>
        public void UpdateGroundedCharacter(Vector2 pLoc, float frameTime)
        {
            //GROUNDED-1: MOVEMENT

            bool charSuspended = false;

            if (c.keys.keyDown)
            {
                int groundCol = CharCols.GetCol(c.loc);

                switch (groundCol)
                {
                    //For slide tiles, we need to account for the fact that we may be in mid-air.
                    //In this case, we want to move in a way that would reflect walking off the ledge.

                    case 8:
                        //Ledge character walks down to the right
                        //See if we're at a half-way point between tiles
                        if (c.loc.Y % 32 == 0 && c.loc.Y - (int)c.loc.Y == 0)
                        {
                            if (!c.keys.keyLeftRun &&
                                !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }
                        else
                        {
                            if (!c.keys.keyRightRun &&
                                !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                            }
                        }
                        break;

                    case 9:
                        //Ledge character walks down to the left
                        if (c.loc.Y % 32 == 0 && c.loc.Y - (int)c.loc.Y == 0)
                        {
                            if (!c.keys.keyRightRun &&
                                !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                            }
                        }
                        else
                        {
                            if (!c.keys.keyLeftRun &&
                                !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }
                        break;

                    case 1:
                    case 5:
                        // On flat tiles 1 or 5, a tile 9 found 64 to the right and 4 below, or a
                        // tile 8 found 64 to the left, starts a run toward it. charSuspended is
                        // set so the character can be nudged onto the slope after moving.
                        if (CharCols.GetCol(c.loc + new Vector2(64, 4)) == 9)
                        {
                            if (!c.keys.keyLeftRun &&
                                !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                                charSuspended = true;
                            }
                        }

                        if (CharCols.GetCol(c.loc + new Vector2(-64, 4)) == 8)
                        {
                            if (!c.keys.keyRightRun &&
                                !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                                charSuspended = true;
                            }
                        }
                        break;

                    case 6:
                        break;

                    case 7:
                        break;

                    default:
                        break;
                }

                // A run key set above overrides the walk key for the same direction.
                if (c.keys.keyRightRun)
                {
                    c.keys.keyRightWalk = false;
                }

                if (c.keys.keyLeftRun)
                {
                    c.keys.keyLeftWalk = false;
                }
            }

            if (c.grabbingExe > -1)
            {
                // grabbingExe indexes CharMgr.character, and c2 is the character being executed.
                // xTarg is where this character should stand, by default 70 units from c2 on the
                // side it already occupies.
                Character c2 = CharMgr.character[c.grabbingExe];

                float xTarg = c2.loc.X + 70 * ((c.loc.X < c2.loc.X) ? -1 : 1);

                switch (c.anim.animName)
                {
                    case "stomp":
                    case "shieldstomp":
                        // For stomps, the side is chosen from c2's facing rather than the current
                        // position: face 0 gives −110 and face 1 gives +110. This character is
                        // then turned to face 1 − c2.face.
                        if (c2.face == 0)
                            xTarg = c2.loc.X + (110) * (-1);
                        else
                        {
                            xTarg = c2.loc.X + (110) * (1);
                        }

                        c.face = 1 - c2.face;
                        break;

                    case "iexecute":
                    case "rexecute":
                    case "bexecute":
                        xTarg = c2.loc.X + (70) * ((c.loc.X < c2.loc.X) ? -1 : 1);

                        // A weapon in loadout slot 0 whose catalog type is 0 closes the gap to 45
                        // units.
                        if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1)
                        {
                            if (LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type == 0)
                            {
                                xTarg = c2.loc.X + (45) * ((c.loc.X < c2.loc.X) ? -1 : 1);
                            }
                        }
                        break;

                    case "bgexecute":
                        xTarg = c2.loc.X + (80) * ((c.loc.X < c2.loc.X) ? -1 : 1);
                        break;
                }

                // This acts as a stiff pull toward xTarg: being 10 units away gives a traj.X of
                // 400. At frameTime 1/60 that covers about two-thirds of the gap in one frame.
                c.traj.X = (xTarg - c.loc.X) * 40;
            }

            // Clearing floating stops the ceiling-float clamps in UpdateAirborneCharacter from
            // applying to a character that has landed.
            c.floating = false;


            // Only horizontal movement happens here; vertical placement comes from the slope
            // snapping and fall checks in CheckFalloff.
            c.update.movement.Move(pLoc, new Vector2(c.traj.X * frameTime, 0f));

            if (c.grabbing == -1)
            {
                // The safe location is recorded only when the character is not grabbing.
                c.update.lastSafeLoc = c.loc;
            }

            if (c.anim.friction)
            {
                // Friction runs after the move, so this frame still travels at the full traj.X.
                ApplyFriction();
            }

            if (charSuspended)
            {
                switch (CharCols.GetCol(c.loc))
                {
                    case 8:
                        // After a suspended step onto slope tile 8 or 9, the character is pushed 2
                        // units down and 2 units across along the slope.
                        c.loc.X -= 2;
                        c.loc.Y += 2;
                        break;

                    case 9:
                        c.loc.X += 2;
                        c.loc.Y += 2;
                        break;

                    default:
                        break;
                }
            }

            //GROUNDED-2: FALLOFF
            //We want to focus this much lower than the bottom
            //of the character, because we don't want the character
            //to fall off an edge until their foot passes the edge.
            CheckFalloff(pLoc);

            //GROUNDED-3: JUMP
            if (c.keys.keyUp)
            {
                int groundCol = CharCols.GetCol(c.loc);

                switch (groundCol)
                {
                    case 8:

                        // This is nonzero when Y is not on a 32-unit row, such as 330 (330 − 320 =
                        // 10); only then does Up on tile 8 start a run to the right.
                        if (c.loc.Y - (((int)(c.loc.Y / 32f)) * 32f) != 0)
                        {
                            //Ledge character jumps down to the right
                            if (!c.keys.keyLeftRun)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }
                        break;

                    case 9:
                        //Ledge character jumps down to the left
                        if (!c.keys.keyRightRun)
                        {
                            c.keys.keyLeftRun = true;
                        }
                        break;

                    case 1:
                    case 5:
                        // From flat ground, the tile 8 units above the feet, or 64 units to either
                        // side, decides which way Up steers.
                        int upCol = CharCols.GetCol(c.loc + new Vector2(0, -8));

                        switch (upCol)
                        {
                            //Upper ledge character jumps to the left
                            case 6:
                                if (!c.keys.keyRightRun &&
                                    !c.keys.keyRightWalk)
                                {
                                    c.keys.keyLeftRun = true;
                                }
                                break;
                            case 7:
                                if (!c.keys.keyLeftRun &&
                                    !c.keys.keyLeftWalk)
                                {
                                    c.keys.keyRightRun = true;
                                }
                                break;
                        }

                        if (CharCols.GetCol(c.loc + new Vector2(64, -8)) == 6)
                        {
                            if (!c.keys.keyLeftRun &&
                                !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }

                        if (CharCols.GetCol(c.loc + new Vector2(-64, -8)) == 7)
                        {
                            if (!c.keys.keyRightRun &&
                                !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                            }
                        }

                        break;

                    case 6:
                        break;

                    case 7:
                        break;

                    default:
                        break;
                }

                if (c.keys.keyRightRun)
                {
                    c.keys.keyRightWalk = false;
                }

                if (c.keys.keyLeftRun)
                {
                    c.keys.keyLeftWalk = false;
                }
            }
        }

        /// <summary>
        /// Keeps a grounded character on platforms and slopes, starts a fall when both probes under
        /// the feet are empty, pushes the character back from one-sided edges, and drops it through
        /// blink tiles whose phase is 0. Probes sit 30 below the feet, or 30 above when upside
        /// down.
        /// </summary>
        public void CheckFalloff(Vector2 pLoc)
        {
            int col = CharCols.GetGroundCol(c);
            MonsterDef monsterDef = MonsterCatalog.catalog[c.monsterIdx];
            float checkDepth = 30;

            if (c.buffs.GetUpsideDown())
                checkDepth = -checkDepth;

            //If the character is on a platform, test to see if they've gone off it. 
            if (c.platform > -1)
            {
                // This call may set c.platform to −1. If it does and neither probe at ±20 finds
                // ground, the character starts falling.
                MapMgr.entityMgr.platform[c.platform].UpdateCharacter(c, pLoc, MapMgr.GetMap(), false);

                if (c.platform == -1 && !CharCols.TestCol(c.loc + new Vector2(-20, checkDepth), true, 0f) && !CharCols.TestCol(c.loc + new Vector2(20, checkDepth), true, 0f))
                {
                    // State 1 with a small upward traj.Y and a dropFrame of 0.25 starts the fall.
                    c.state = 1;
                    c.traj.Y = -10;
                    c.anim.SetAnimation("fly");
                    c.update.dropFrame = .25f;

                    // Any nonzero horizontal speed is raised to at least 200 in its own direction,
                    // so the character clears the edge; zero stays zero.
                    if (c.traj.X < 0 && c.traj.X > -200)
                        c.traj.X = -200;
                    if (c.traj.X > 0 && c.traj.X < 200)
                        c.traj.X = 200;
                }

                return;
            }

            //If the character is on a slope, snap their feet to the slope.
            switch (col)
            {
                case 2:
                case 3:
                case 6:
                case 7:
                    // On slope and ledge tiles, Y is snapped to the surface and the method
                    // returns, skipping every edge check below.
                    c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
                    return;

                case 8:
                    c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
                    return;

                case 9:
                    c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
                    return;
            }


            //If the character is not standing on anything, then check to see if we've stepped off the edge. If so, freak out for a bit
            if (c.platform == -1)
            {
                //GROUNDED: CHECK FOR PLATFORM
                int testPlatform = MapMgr.entityMgr.CheckPlatform(c, c.loc + new Vector2(0, -1), c.loc);

                if (testPlatform > -1)
                {
                    c.platform = testPlatform;
                    return;
                }
            }

            if (!CharCols.TestCol(c.loc + new Vector2(-20, checkDepth), true, 0f) && !CharCols.TestCol(c.loc + new Vector2(20, checkDepth), true, 0f))
            {
                // Only running characters (except ai 2), rolls, hits, staggers and idle characters
                // fall. Any other character is put back at pLoc, which stops it at the edge.
                if ((monsterDef.GetRun(c) && monsterDef.ai != 2) || c.anim.animName == "hit" || c.anim.animName == "lroll" ||
                    c.anim.animName == "roll" || c.anim.animName == "froll" || c.anim.animName == "mroll" || c.anim.animName == "stagger" || monsterDef.GetIdle(c))
                {
                    c.state = 1;
                    c.traj.Y = -10;

                    if ((c.anim.animName == "lroll" ||
                        c.anim.animName == "roll" ||
                        c.anim.animName == "froll" ||
                        c.anim.animName == "mroll"))
                    {
                        // Rolling characters keep their roll speed, capped at ±500, and keep their
                        // roll animation.
                        if (c.traj.X > 500)
                            c.traj.X = 500;
                        if (c.traj.X < -500)
                            c.traj.X = -500;
                    }
                    else if (c.anim.animName == "hit")
                        c.anim.SetAnimation("fhit");
                    else
                        c.anim.SetAnimation("fly");

                    if (c.traj.X < 0 && c.traj.X > -200)
                        c.traj.X = -200;
                    if (c.traj.X > 0 && c.traj.X < 200)
                        c.traj.X = 200;
                }
                else
                    c.loc = pLoc;
            }

            //Then, if we're in the air, perform an action to put us back down on the ground (convulsion!)
            if (c.state == 0)
            {
                // The character is still grounded, but one of the wider ±30 probes is over a gap.
                // It gets pushed back toward solid ground unless it is running (non-ai-2) or
                // rolling or staggering.
                if (!CharCols.TestCol(c.loc + new Vector2(-30, checkDepth), true, 0f) || !CharCols.TestCol(c.loc + new Vector2(30, checkDepth), true, 0f))
                {
                    if (!monsterDef.GetRun(c) || monsterDef.ai == 2)
                    {
                        if (c.anim.animName != "stagger" && 
                            c.anim.animName != "lroll" && 
                            c.anim.animName != "roll" &&
                            c.anim.animName != "mroll" && 
                            c.anim.animName != "froll")
                        {
                            if (monsterDef.ai == 2)
                            {
                                c.charAI.attackType = 0;
                                c.charAI.attackFrame = -.5f;
                            }

                            if (!CharCols.TestCol(c.loc + new Vector2(-30, checkDepth), true, 0f))
                            {
                                if (c.traj.X < 100)
                                    c.traj.X = 100;

                                if (CharCols.TestCol(c.loc + new Vector2(30, checkDepth), true, 0f))
                                {
                                    // The character is pulled to the 64-unit column edge plus 20.
                                    // At X 100, (130 / 64) truncates to 2, so tempFloat is 148 and
                                    // loc.X becomes 148.
                                    float tempFloat = (int)((c.loc.X + (30)) / 64f) * 64f + 20;

                                    if (c.loc.X < tempFloat)
                                        c.loc.X = tempFloat;
                                }
                            }


                            if (!CharCols.TestCol(c.loc + new Vector2(30, checkDepth), true, 0f))
                            {
                                if (c.traj.X > -100)
                                    c.traj.X = -100;

                                if (CharCols.TestCol(c.loc + new Vector2(-30, checkDepth), true, 0f))
                                {
                                    // The mirror case on the other side: at X 120, (90 / 64)
                                    // truncates to 1, plus 1 gives 2, so tempFloat is 108 and
                                    // loc.X drops to 108.
                                    float tempFloat = ((int)((c.loc.X - (30)) / 64f) + 1) * 64f - 20;

                                    if (c.loc.X > tempFloat)
                                        c.loc.X = tempFloat;
                                }
                            }
                        }
                    }
                }
            }


            //GROUNDED: SPRING PLATFORM CHECK
            //If not currently falling, check floor tile type for spring platform.

            if (c.state == 0)
            {
                // The tile 4 units below the feet is read. Tiles 90 and 91 follow
                // mainBlinkPhase[0] and [1], and tiles 92 to 97 follow quickBlinkPhase[0] to [5].
                // A phase of 0 drops the character with zero vertical speed.
                switch (CharCols.GetCol(c.loc + new Vector2(0, 4)))
                {
                    case 90:
                        if (BlinkPlatMgr.mainBlinkPhase[0] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 91:
                        if (BlinkPlatMgr.mainBlinkPhase[1] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 92:
                        if (BlinkPlatMgr.quickBlinkPhase[0] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 93:
                        if (BlinkPlatMgr.quickBlinkPhase[1] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 94:
                        if (BlinkPlatMgr.quickBlinkPhase[2] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 95:
                        if (BlinkPlatMgr.quickBlinkPhase[3] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 96:
                        if (BlinkPlatMgr.quickBlinkPhase[4] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;

                    case 97:
                        if (BlinkPlatMgr.quickBlinkPhase[5] == 0)
                        {
                            c.traj.Y = 0;
                            c.state = 1;
                            c.anim.SetAnimation("fly");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Slows traj.X toward zero by 1500 per second without crossing it. It reads
        /// Game1.frameTime instead of taking a parameter. At frameTime 1/60, a traj.X of 20 would
        /// fall by 25, so it is set to 0.
        /// </summary>
        public void ApplyFriction()
        {
            if (c.traj.X > 0)
            {
                c.traj.X -= Game1.frameTime * 1500f;

                if (c.traj.X < 0)
                {
                    c.traj.X = 0;
                }
            }

            if (c.traj.X < 0)
            {
                c.traj.X += Game1.frameTime * 1500f;

                if (c.traj.X > 0)
                {
                    c.traj.X = 0;
                }
            }
        }
    }
}
