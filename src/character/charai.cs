/*
 * Runs the per-frame decisions of one non-player Character. It turns them into virtual button
 * states in c.keys and never moves the character directly. Update returns early for some catalog
 * types and clears the keys. It handles aggro, then runs UpdateAlertMode and UpdateJob. For the
 * attack job, UpdateJob calls UpdateAttack, which calls PickNewAttack whenever attackFrame drops
 * below zero. The ATTACK_ numbers do two jobs: MonsterDef.ai picks a behaviour family, while
 * attackType holds the move in progress. Shared timers (jobFrame, alertFrame, attackFrame,
 * findFrame, blockFrame) are counted down by Game1.frameTime. FindNewTarg, on a random 0.5 to 1
 * interval, sets targetIdx and raises the alert.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using ProjectTower.character;

namespace ProjectTower.character
{
    /// <summary>
    /// One instance belongs to one character. Its state persists between frames, and Update must be
    /// called once per frame for the timers to advance.
    /// </summary>
    public class CharAI
    {
        /// <summary>
        /// Set only by the constructor and never reassigned here. Every location, animation, key
        /// press and existence flag this class reads or writes goes through it.
        /// </summary>
        Character c;

        /* character job control: */

        // idle and not aware at all this character is around
        public const int JOB_IDLE = 0;

        // pace back and forth 
        public const int JOB_PACE = 1;

        // hunt for player
        public const int JOB_HUNT = 2;

        // attack player
        public const int JOB_ATTACK = 3;

        // stand around in sanctuary
        public const int JOB_SANCTUARY_SPOT = 4;

        /* character alert mode control: */

        // this character is irrelevant at the moment
        public const int ALERT_MODE_INACTIVE = 0;

        // this character might be lurking about suspiciously
        public const int ALERT_MODE_SUSPICIOUS = 1;

        // this character knows the main character is around!
        public const int ALERT_MODE_ACTIVE = 2;

        /// <summary>
        /// job holds a JOB_ value and alertMode an ALERT_MODE_ value. UpdateAlertMode moves between
        /// them when their timers run out, and FindNewTarg raises them when a target qualifies.
        /// </summary>
        public int job,
            alertMode;

        /// <summary>
        /// Counted down every frame in Update. In ALERT_MODE_INACTIVE a negative value lets
        /// UpdateAlertMode pick a fresh idle or pace job; -1 is the usual "expired" marker.
        /// </summary>
        public float jobFrame;

        /// <summary>
        /// Pause timer for JOB_PACE. A value of zero or more means the character is standing still
        /// and counting down; a negative value means it is walking until CharCols.TestEnd reports
        /// an edge.
        /// </summary>
        float auxFrame;

        /// <summary>
        /// Position copied from the spotted character in FindNewTarg. JOB_HUNT looks only at the
        /// sign of its X, so any positive X runs right and any negative X runs left.
        /// </summary>
        Vector2 spottedLoc;

        /// <summary>
        /// How long the current alert level lasts. Suspicious and active modes count it down in
        /// UpdateAlertMode, and FindNewTarg refills it whenever a target is seen again.
        /// </summary>
        public float alertFrame;

        /// <summary>
        /// Index into CharMgr.character, or -1 for no target. UpdateAttack resets it to -1 when the
        /// target dies, is dying or no longer exists, which drops the job to JOB_IDLE.
        /// </summary>
        public int targetIdx;

        /// <summary>
        /// World point that hovering, flying, crow and landing moves steer toward. Some cases
        /// rewrite it every frame from the target's position; others keep the value PickNewAttack
        /// chose.
        /// </summary>
        public Vector2 hoverTarg;
        /// <summary>
        /// Lob vector from TryLeap. ATTACK_LEAP reads only the sign of its X to choose which run
        /// key to hold while c.state is 1.
        /// </summary>
        public Vector2 leapVec;

        /// <summary>
        /// Grows by frame time while aggroed. It is reset to zero whenever an attack, strong or off
        /// key is pressed, and while not aggroed. Bosses use it to press keyOff after more than 4
        /// units without attacking.
        /// </summary>
        public float timeSinceAttack;

        /* character attack control: */

        public const int ATTACK_IDLE = 0;
        /// <summary>
        /// These values are compared both against MonsterDef.ai, where they name a behaviour
        /// family, and against attackType, where they name the current move. One number can
        /// therefore mean different things in PickNewAttack's switch and in UpdateAttack's switch.
        /// </summary>
        public const int ATTACK_DEFEND = 1;
        public const int ATTACK_BIG_DEFEND = 2;
        public const int ATTACK_SLASH = 3;
        public const int ATTACK_BALANCED = 4;
        public const int ATTACK_STRONG = 5;
        public const int ATTACK_SPECIAL = 6;
        public const int ATTACK_RUN_AWAY = 7;
        public const int ATTACK_BACKUP = 8;
        public const int ATTACK_HOVER_LEFT_SLASH = 9;
        public const int ATTACK_HOVER_RIGHT_SLASH = 10;
        public const int ATTACK_HOVER_LEFT_STRONG = 11;
        public const int ATTACK_HOVER_RIGHT_STRONG = 12;
        public const int ATTACK_HOVER_LEFT_SPECIAL = 13;
        public const int ATTACK_HOVER_RIGHT_SPECIAL = 14;
        public const int ATTACK_DODGE_DEFEND = 15;
        public const int ATTACK_SORCEROR_WARP = 16;
        public const int ATTACK_SORCEROR_ATTACK = 17;
        public const int ATTACK_SORCEROR_STRONG = 18;
        public const int ATTACK_HOVER_LEFT_BAT_BITE = 19;
        public const int ATTACK_HOVER_RIGHT_BAT_BITE = 20;
        public const int ATTACK_HOVER_ESCAPE = 21;
        public const int ATTACK_HOVER_LEFT_FLAME = 22;
        public const int ATTACK_HOVER_RIGHT_FLAME = 23;
        public const int ATTACK_HOVER_LAND = 24;
        public const int ATTACK_LEAP = 25;
        public const int ATTACK_HOVER_LEFT_SPEAR = 26;
        public const int ATTACK_HOVER_RIGHT_SPEAR = 27;
        public const int ATTACK_TORTURE_TREE_KICK = 28;
        public const int ATTACK_TORTURE_TREE_IDLE = 29;
        public const int ATTACK_TORTURED_IDLE = 30;
        public const int ATTACK_TORTURED_ATTACK = 31;
        public const int ATTACK_TORTURE_TREE_SPECIAL = 32;
        public const int ATTACK_HOVER_FIXED_ATTACK = 33;
        public const int ATTACK_HOVER_FIXED_STRONG = 34;
        public const int ATTACK_HOVER_FIXED_SPECIAL = 35;
        public const int ATTACK_LICH_FIRE = 36;
        public const int ATTACK_HANGING_ATK = 37;
        public const int ATTACK_HOVER_SHIELD = 38;
        public const int ATTACK_BE_A_HORSE = 39;
        public const int ATTACK_BE_A_CROW = 40;
        public const int ATTACK_PICKUP_AXE = 41;
        public const int ATTACK_SANCT_FIND_ALTAR = 42;
        public const int ATTACK_SANCT_LEAVE = 43;
        public const int ATTACK_SANCT_SPOT = 44;
        public const int ATTACK_SANCT_MERCHANT_TALK = 45;
        public const int ATTACK_HOVER_RETURN_TO_ORIG = 46;
        public const int ATTACK_TORTURE_TREE_PUNCH = 47;

        public const int SOLDIER_ATTACKS = 6;
        public const int KNIGHT_ATTACKS = 7;

        /// <summary>
        /// Current move, dispatched by the big switch in UpdateAttack. PickNewAttack replaces it,
        /// and some cases switch it themselves, such as a bite turning into ATTACK_HOVER_ESCAPE.
        /// </summary>
        public int attackType;

        /// <summary>
        /// attackFrame is the remaining time of the current move; below zero, UpdateAttack asks
        /// PickNewAttack for the next one. Many moves set it to -1 right after firing, to force a
        /// new pick on the next frame. blockFrame is the countdown that toggles blockMode.
        /// </summary>
        public float attackFrame, blockFrame;

        /// <summary>
        /// Flipped by Update whenever blockFrame runs out. Only ATTACK_RUN_AWAY monsters read it,
        /// to decide whether to switch to ATTACK_DEFEND when the target swings at them.
        /// </summary>
        public bool blockMode;

        /// <summary>
        /// aggroCheckFrame throttles AggroCheck's scan over all characters to once every 0.5 to 1
        /// units, or 0.1 when a ceiling-hanging monster misses its window.
        /// </summary>
        float lineOfSightFrame, aggroCheckFrame;

        /// <summary>
        /// Countdown to the next FindNewTarg call, refilled with 0.5 to 1 units each time it fires.
        /// </summary>
        public float findFrame;

        /// <summary>
        /// How many times in a row the ATTACK_HOVER_SHIELD behaviour has chosen the move stored in
        /// prevAttackType. PickNewAttack forces a different move once this reaches 2 or 3.
        /// </summary>
        public int duplicateAttacks;

        /// <summary>
        /// Used two ways depending on mDef.ai. The ATTACK_HOVER_SHIELD family stores the last
        /// chosen attack type here. The ATTACK_HOVER_LEFT_SPECIAL family stores the grounded or
        /// flying values below.
        /// </summary>
        public int prevAttackType;

        /// <summary>
        /// Time since the last takeoff or landing, for the ATTACK_HOVER_LEFT_SPECIAL family only.
        /// It stops growing once past 300, so it cannot grow without bound.
        /// </summary>
        public float timeSinceChange;

        /// <summary>
        /// Marker values stored in prevAttackType for the ATTACK_HOVER_LEFT_SPECIAL family. A value
        /// of 0 or less is treated as grounded by Update.
        /// </summary>
        int grounded = 1;
        int flying = 2;

        /// <summary>
        /// Limits compared with timeSinceChange. While grounded for under 5, PickNewAttack narrows
        /// its draw. A flame pass can land only after 2.5 in the air, and after 45 in the air it
        /// tries to land at once.
        /// </summary>
        float
            groundedMinTime = 5f,
            flyingMinTime = 2.5f,
            flyingMaxTime = 45f;

        #region init

        /// <summary>
        /// Binds the AI to its character for life. Only alertMode is set here; Init sets the rest.
        /// </summary>
        public CharAI(Character character)
        {
            c = character;
            alertMode = ALERT_MODE_INACTIVE;
        }

        /// <summary>
        /// Puts the AI back to an unaware, idle state. The block, find and aggro timers and the
        /// duplicate-attack bookkeeping are left as they were.
        /// </summary>
        public void Init()
        {
            alertMode = ALERT_MODE_INACTIVE;
            job = JOB_IDLE;
            attackType = ATTACK_IDLE;
            attackFrame = -1;
            // Starting hoverTarg at the current location keeps hover moves from steering toward
            // the world origin before PickNewAttack has set a real point.
            hoverTarg = c.loc;
            jobFrame = -1f;
            alertFrame = 0f;
            // -1 means no target; UpdateAttack treats it as a reason to fall back to JOB_IDLE.
            targetIdx = -1;
        }

        #endregion

        #region line of sight logic

        /// <summary>
        /// Returns false at once when the two points are on different collision layers. Otherwise
        /// it samples the straight segment between them about every 30 units and returns false on
        /// the first solid tile. The endpoints themselves are never tested.
        /// </summary>
        public bool CheckLineOfSight(Vector2 owner, Vector2 targ)
        {
            if (CharCols.GetLayer(owner) != CharCols.GetLayer(targ))
                return false;

            Vector2 sight = targ - owner;

            // dist ends up as the larger of the absolute X and Y gaps, the Chebyshev distance,
            // which sets how many samples are taken.
            float dist = targ.X - owner.X;
            if (dist < 0)
                dist = - dist;
            float dist2 = targ.Y - owner.Y;
            if (dist2 < 0)
                dist2 = - dist2;
            if (dist2 > dist)
                dist = dist2;

            // Example: owner (0,0) and target (100,-40) give dist 100 and pts 3, so the points at
            // 1/3 and 2/3 of the way are tested. Any gap under 60 gives pts of 1 or less, so no
            // point is tested and the result is true.
            int pts = (int)(dist / 30f);

            for (int i = 1; i < pts; i++)
            {
                if (CharCols.TestCol(owner + sight * ((float)i / (float)pts), false, 0))
                    return false;
            }

            return true;
        }

        #endregion

        #region ai update logic

        /// <summary>
        /// Per-frame entry point. It exits early for passive catalog types and before aggro; then
        /// it runs block toggling, the NPC team check, alert mode, job, target search and two
        /// ai-specific extras, in that order.
        /// </summary>
        public void Update()
        {
            var mDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

            // Catalog types 2, 3, 5 and 6 get no AI at all. Type 4 is forced to aggrod and also
            // returns without pressing anything. These are the same types AggroCheck and
            // FindNewTarg refuse to treat as targets.
            switch ( mDef.type )
            {
                case 2:
                case 3:
                case 5:
                case 6:
                    return;

                case 4:
                    if ( !c.aggrod )
                        c.aggrod = true;
                    return;
            }

            // Keys are rebuilt from scratch each frame, so any key not pressed again below is
            // released.
            c.keys.Clear();

            // Until aggroed, the attack timer is held at zero and only AggroCheck runs. Update
            // returns if that check did not set aggrod.
            if (!c.aggrod)
            {
                if (timeSinceAttack > 0f)
                    timeSinceAttack = 0f;

                AggroCheck(mDef);

                if (!c.aggrod)
                    return;
            }

            timeSinceAttack += Game1.frameTime;

            blockFrame -= Game1.frameTime;

            // The overshoot is kept by adding to blockFrame instead of assigning. When blockMode
            // turns on, the new period is doubled: on-phases last about 2 to 10 units and
            // off-phases about 1 to 5.
            if (blockFrame <= 0)
            {
                blockFrame += Rand.GetRandomFloat(1, 5);
                blockMode = !blockMode;
                if (blockMode)
                    blockFrame *= 2;
            }

            // NPC-controlled characters drop to idle when they have no target or their target is
            // now on their team, so they stop fighting allies.
            if (c.npcIdx > -1 && job != JOB_IDLE)
            {
                if (targetIdx > -1)
                {
                    if (ProjectTower.hit.HitTeam.GetSameTeam(CharMgr.character[targetIdx], c))
                    {
                        job = JOB_IDLE;
                    }
                }
                else
                {
                    job = JOB_IDLE;
                }
            }

            jobFrame -= Game1.frameTime;

            // Alert mode is updated before the job so that a job change made by an expiring alert
            // takes effect in the same frame.
            UpdateAlertMode();
            UpdateJob(mDef);
            // UpdateJob can remove the character, for example a sanctuary visitor walking off the
            // edge. Nothing else should run for it after that.
            if (c.exists == false)
                return;

            // Target search runs on its own random interval rather than every frame. The interval
            // is refilled before the search.
            findFrame -= Game1.frameTime;
            if (findFrame <= 0)
            {
                findFrame = Rand.GetRandomFloat(0.5f, 1f);
                FindNewTarg(mDef);
            }

            // Monsters whose ai is ATTACK_SORCEROR_STRONG never run, and turn ethereal while HP is
            // at or above phaseThresh percent of max. Example: phaseThresh 50 and max HP 400 give
            // ethereal at 200 HP or more. This block only ever sets ethereal to true.
            if ( mDef.ai == ATTACK_SORCEROR_STRONG )
            {
                c.keys.keyLeftRun = false;
                c.keys.keyRightRun = false;
                if ( c.hp >= (mDef.phaseThresh / 100f) * c.stats.GetMaxHP() )
                    c.ethereal = true;
            }

            // Tracks how long the ATTACK_HOVER_LEFT_SPECIAL family has been flying or grounded.
            // Animation starts are the signal: "takeoff" at frame 1 or below means it just went
            // airborne, and "land" at frame 0 means it just touched down.
            if (mDef.ai == ATTACK_HOVER_LEFT_SPECIAL)
            {
                if (timeSinceChange <= 300f)
                    timeSinceChange += Game1.frameTime;

                if ( prevAttackType <= 0 )
                    prevAttackType = grounded;

                if ( c.anim.animName == "takeoff" && c.anim.frame <= 1f )
                {
                    timeSinceChange = 0f;
                    prevAttackType = flying;
                }
                else if ( c.anim.animName == "land" && c.anim.frame == 0f )
                {
                    timeSinceChange = 0f;
                    prevAttackType = grounded;
                }
            }
        }

        /// <summary>
        /// Acts out the current job. Sanctuary, pace and hunt press keys directly; the attack job
        /// hands off to UpdateAttack; JOB_IDLE presses nothing.
        /// </summary>
        void UpdateJob(MonsterEdit.monsters.MonsterDef mDef)
        {
            switch (job)
            {
                case JOB_SANCTUARY_SPOT:
                    // Only characters tied to a sanctuary act here. Their role depends on whether
                    // their ID appears in that sanctuary's sanctuaryChar slots.
                    if ( c.sanctuaryIdx > -1 )
                    {
                        var sanc = ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];

                        bool isPilgram = false;
                        for ( int i = 0 ; i < sanc.sanctuaryChar.Length ; i++ )
                        {
                            // A character listed in a slot is a pilgrim. It walks back whenever it
                            // drifts more than 50 units from its slot position, and turns hostile
                            // if the sanctuary is being desecrated.
                            if ( sanc.sanctuaryChar[i].charIdx == c.ID )
                            {
                                isPilgram = true;
                                Vector2 pilgrimLoc = sanc.GetPilgrimLoc(i);
                                if ( c.loc.X > pilgrimLoc.X + 50f )
                                {
                                    c.keys.keyLeftRun = true;
                                }
                                else if ( c.loc.X < pilgrimLoc.X - 50f )
                                {
                                    c.keys.keyRightRun = true;
                                }

                                if ( sanc.desecrationFrame > 0f )
                                {
                                    job = JOB_ATTACK;
                                    jobFrame = -1f;
                                }
                            }
                        }

                        // Desecration turns every sanctuary character, listed or not, to attack
                        // with full alert for 5 units. The visitor branch below still runs in this
                        // same frame.
                        if ( sanc.desecrationFrame > 0f )
                        {
                            job = JOB_ATTACK;
                            jobFrame = -1f;
                            alertMode = ALERT_MODE_ACTIVE;
                            alertFrame = 5f;
                        }

                        // Visitors not in a slot run a small state machine on attackType: walk to
                        // the shrine, maybe talk to a merchant, then leave.
                        if ( isPilgram == false )
                        {
                            switch ( attackType )
                            {
                                // Leaves toward whichever side of the sanctuary centre it stands
                                // on. It removes itself once past the edge, with edges in 64-unit
                                // tiles. Example: right = 10 removes it once X exceeds 704.
                                case ATTACK_SANCT_LEAVE:
                                    if ( c.loc.X > sanc.loc.X )
                                    {
                                        c.keys.keyRightRun = true;
                                        if ( c.loc.X > (sanc.right + 1) * 64f )
                                        {
                                            c.exists = false;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        c.keys.keyLeftRun = true;
                                        if ( c.loc.X < sanc.left * 64f )
                                        {
                                            c.exists = false;
                                            return;
                                        }
                                    }
                                break;

                                // Stands 100 units in front of the merchant: to the left when the
                                // merchant's face is 0, to the right otherwise. It holds still
                                // inside a ±16 dead zone and turns to face the merchant. With face
                                // 1 meaning the merchant is to its right, this matches the facing
                                // rule used elsewhere.
                                case ATTACK_SANCT_MERCHANT_TALK:
                                    if ( targetIdx > -1 )
                                    {
                                        float targX = CharMgr.character[targetIdx].loc.X + ( (CharMgr.character[targetIdx].face == 0) ? -1f : 1f ) * 100f;
                                        if ( c.loc.X > targX + 16 )
                                        {
                                            c.keys.keyLeftRun = true;
                                        }
                                        else if ( c.loc.X < targX - 16 )
                                        {
                                            c.keys.keyRightRun = true;
                                        }
                                        else
                                        {
                                            if ( c.loc.X < CharMgr.character[targetIdx].loc.X )
                                                c.face = 1;
                                            else
                                                c.face = 0;
                                            c.anim.SetAnimation("talkidle");
                                        }

                                        // The talk lasts the 3 to 10 units put into attackFrame
                                        // when the merchant was chosen. The countdown runs only
                                        // while "talkidle" plays, and afterwards the visitor
                                        // leaves.
                                        if ( c.anim.animName == "talkidle" )
                                        {
                                            attackFrame -= Game1.frameTime;
                                            if ( attackFrame < 0f )
                                            {
                                                c.anim.SetAnimation("talkidleout");
                                                attackType = ATTACK_SANCT_LEAVE;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        attackType = ATTACK_SANCT_LEAVE;
                                    }
                                break;

                                default:
                                    // Walks until within 100 units of the sanctuary centre, then
                                    // plays "shrine" and is set to leave by default. The merchant
                                    // roll below can replace that.
                                    if ( c.loc.X > (sanc.loc.X + 100) )
                                    {
                                        c.keys.keyLeftRun = true;
                                    }
                                    else if ( c.loc.X < sanc.loc.X - 100 )
                                    {
                                        c.keys.keyRightRun = true;
                                    }
                                    else
                                    {
                                        c.anim.SetAnimation("shrine");
                                        attackType = ATTACK_SANCT_LEAVE;
                                        if (Rand.CoinToss(.95f))
                                        {
                                            // Ideally, we know how many merchants are 
                                            // 1. present and
                                            // 2. NOT talking 
                                            // but we don't, so instead, we try up to 4 times to find a valid conversation partner
                                            for ( int i = 0 ; i < 4 ; i++ )
                                            {
                                                // The draw is used directly as an index into
                                                // sanctuaryChar, so that array must have a slot for
                                                // every value the draw can return.
                                                int pilgrimIndex = Rand.GetRandomInt(0, 4);
                                                if ( sanc.sanctuaryChar[pilgrimIndex].charIdx > -1 )
                                                {
                                                    attackType = ATTACK_SANCT_MERCHANT_TALK;
                                                    attackFrame = Rand.GetRandomFloat( 3f, 10f);
                                                    targetIdx = sanc.sanctuaryChar[pilgrimIndex].charIdx;
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                break;
                            }
                        }
                    }
                break;

                case JOB_PACE:
                    // While paused, counts down. At the moment the pause ends it presses the run
                    // key opposite to the one the walking branch uses for the same face, so the
                    // next walking leg heads the other way.
                    if ( auxFrame >= 0 )
                    {
                        auxFrame -= Game1.frameTime;

                        if ( auxFrame < 0 )
                        {
                            if ( c.face == 1 )
                                c.keys.keyLeftRun = true;
                            if ( c.face == 0 )
                            {
                                c.keys.keyRightRun = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Walks in the direction given by face until CharCols.TestEnd reports an
                        // edge. It then pauses for 1 to 2 units.
                        if ( c.face == 0 )
                            c.keys.keyLeftRun = true;
                        if ( c.face == 1 )
                            c.keys.keyRightRun = true;
                        if ( CharCols.TestEnd(c) )
                            auxFrame = Rand.GetRandomFloat(1f, 2f);
                    }
                break;

                case JOB_HUNT:
                    // Hunting runs right or left by the sign of spottedLoc.X. An X of exactly zero
                    // gives up and paces for 5 to 10 units with a 1-unit pause first.
                    if ( spottedLoc.X > 0 )
                    {
                        c.keys.keyRightRun = true;
                    }
                    else if ( spottedLoc.X < 0 )
                    {
                        c.keys.keyLeftRun = true;
                    }
                    else
                    {
                        job = JOB_PACE;
                        jobFrame = Rand.GetRandomFloat(5f, 10f);
                        auxFrame = 1f;
                    }
                    // Reaching an edge while hunting escalates straight to the attack job, with
                    // full alert for 10 units.
                    if ( CharCols.TestEnd(c) )
                    {
                        alertMode = ALERT_MODE_ACTIVE;
                        alertFrame = 10f;
                        job = JOB_ATTACK;
                        attackType = ATTACK_IDLE;
                        jobFrame = -1f;
                    }
                break;

                case JOB_ATTACK:
                    UpdateAttack(mDef);
                    break;
            }
        }

        /// <summary>
        /// Runs one frame of combat. It checks the target, picks a new move when attackFrame runs
        /// out, and presses keys for the current move. A last pass keeps hovering monsters near
        /// home, lets runners block, and turns the character toward the target whenever it attacks.
        /// </summary>
        void UpdateAttack(MonsterEdit.monsters.MonsterDef mDef)
        {
            if ( targetIdx > -1 )
            {
                // A target that is dead, dying past frame 1 or gone is dropped. With no target
                // left the character goes idle and presses nothing this frame.
                if ( CharMgr.character[targetIdx].hp <= 0
                    || CharMgr.character[targetIdx].dyingFrame > 1
                    || CharMgr.character[targetIdx].exists == false )
                    targetIdx = -1;
            }
            if ( targetIdx < 0 )
            {
                job = JOB_IDLE;
                jobFrame = -1f;
                return;
            }

            var targ = CharMgr.character[targetIdx];

            Vector2 tLoc = new Vector2();

            if ( targ != null )
                tLoc = targ.loc;

            // Monsters with flags 6 aim at targ.update.lastSnd, the point FindNewTarg refreshes
            // for them, instead of the target's real position.
            if ( mDef.flags == 6 )
                tLoc = targ.update.lastSnd;

            float prevFrame;

            int ai = mDef.ai;

            // Extra presses by behaviour family that run before the per-move switch. The later
            // switch can still add keys on top of these.
            switch ( ai )
            {
                case ATTACK_BALANCED:
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                break;

                case ATTACK_HOVER_ESCAPE:
                case ATTACK_HOVER_RIGHT_FLAME:
                case ATTACK_HOVER_FIXED_ATTACK:
                    if (c.script.gotos[1] > -1 && Rand.CoinToss(0.05f))
                        c.keys.keyAttack = true;
                break;
            }

            // prevFrame lets later cases act about once per whole unit of attackFrame. Example:
            // 3.02 falling to 2.98 gives (int) values 3 and 2, so the test fires once.
            prevFrame = attackFrame;
            attackFrame -= Game1.frameTime;
            // A new move chosen here is acted on by the switch below in the same frame.
            if (attackFrame < 0f)
                PickNewAttack(mDef, targ, tLoc);

            // While the ATTACK_HOVER_LEFT_SPECIAL family is in its "hover" animation, it is pushed
            // into a flame pass. The pass starts 2400 units to a random side of the target and 300
            // above its last grounded Y. Passes already running, and landings, are left alone.
            if (mDef.ai == ATTACK_HOVER_LEFT_SPECIAL && c.anim.animName == "hover")
            {
                if (attackType != ATTACK_HOVER_LEFT_FLAME
                    && attackType != ATTACK_HOVER_RIGHT_FLAME
                    && attackType != ATTACK_HOVER_LAND)
                {
                    if (Rand.CoinToss(0.5f))
                    {
                        attackType = ATTACK_HOVER_LEFT_FLAME;
                        hoverTarg = new Vector2(tLoc.X, targ.update.lastGroundedLoc.Y) + new Vector2(-2400f, -300f);
                        if (System.Math.Abs(tLoc.X - c.loc.X) < 800f)
                        {
                            // When already within 800 units horizontally, the start point is
                            // raised further, by 14 per unit of closeness, capped at 1000.
                            // Example: a 750 gap gives (800-750)*14 = 700 extra; a 700 gap gives
                            // 1400, clipped to 1000.
                            float climb = (800f - System.Math.Abs(tLoc.X - c.loc.X)) * 14f;
                            if (climb > 1000f)
                                climb = 1000f;
                            hoverTarg.Y -= climb;
                        }
                    }
                    else
                    {
                        attackType = ATTACK_HOVER_RIGHT_FLAME;
                        hoverTarg = new Vector2(tLoc.X, targ.update.lastGroundedLoc.Y) + new Vector2(2400f, -300f);
                        if (System.Math.Abs(tLoc.X - c.loc.X) < 800f)
                        {
                            float climb = (800f - System.Math.Abs(tLoc.X - c.loc.X)) * 14f;
                            if (climb > 1000f)
                                climb = 1000f;
                            hoverTarg.Y -= climb;
                        }
                    }
                    attackFrame = 10f;
                }
            }

            // Key presses for the move held in attackType. Several cases also set attackFrame to
            // -1 after firing, so the next frame picks a new move.
            switch ( attackType )
            {
                case ATTACK_TORTURE_TREE_KICK:
                    // The tree stays ethereal, renewed for 2 units every frame, while HP is at or
                    // above phaseThresh percent of max HP.
                    if ( c.hp >= c.stats.GetMaxHP() * (mDef.phaseThresh / 100f))
                    {
                        c.ethereal = true;
                        c.etherealFrame = 2f;
                    }
                    c.face = 1;
                    // In its "tree" animation it only uses the strong attack, and only when the
                    // target's Y is not smaller than its own. Otherwise it uses attack or strong
                    // depending on which side the target is.
                    if (c.anim.animName == "tree")
                    {
                        if (targ != null && tLoc.Y >= c.loc.Y)
                            c.keys.keyStrong = true;
                        break;
                    }
                    if (tLoc.X > c.loc.X)
                        c.keys.keyAttack = true;
                    else
                        c.keys.keyStrong = true;
                    break;

                case ATTACK_TORTURE_TREE_SPECIAL:
                    if ( c.hp >= c.stats.GetMaxHP() * (mDef.phaseThresh / 100f))
                    {
                        c.ethereal = true;
                        c.etherealFrame = 2f;
                    }
                    c.keys.keySpecial = true;
                    if (c.anim.animName == "tree")
                    {
                        c.keys.keySpecial = false;
                        if (targ != null)
                        {
                            // In tree form it uses strong when the target's Y is no more than 100
                            // above its own, and attack when it is at least 500 above. Between
                            // those it presses nothing.
                            if ( tLoc.Y >= c.loc.Y - 100f )
                                c.keys.keyStrong = true;
                            else if ( tLoc.Y <= c.loc.Y - 500)
                                c.keys.keyAttack = true;
                        }
                    }
                    break;

                case ATTACK_TORTURE_TREE_PUNCH:
                    // From "idle" it presses special to start the move. After that, keyJump or
                    // keyOff is chosen by which side the target is on. Up or down is chosen only
                    // when the target is at most 800 above, with the 600 to 800 band above giving
                    // up.
                    if ( c.anim.animName == "idle" )
                        c.keys.keySpecial = true;
                    else if ( targ != null )
                    {
                        if ( targ.loc.X > c.loc.X )
                            c.keys.keyJump = true;
                        else
                            c.keys.keyOff = true;

                        if ( targ.loc.Y >= c.loc.Y - 800f )
                        {
                            if ( targ.loc.Y < c.loc.Y - 600f )
                                c.keys.keyUp = true;
                            else
                                c.keys.keyDown = true;
                        }
                    }
                break;

                case ATTACK_TORTURE_TREE_IDLE:
                    if ( c.hp >= c.stats.GetMaxHP() * ( mDef.phaseThresh / 100f ) )
                    {
                        c.ethereal = true;
                        c.etherealFrame = 2f;
                    }
                break;

                case ATTACK_BE_A_CROW:
                    // Flies toward the far-off hoverTarg that PickNewAttack chose, and removes
                    // itself once within 100 units of it.
                    if ( c.loc.X < hoverTarg.X )
                        c.keys.keyRightRun = true;
                    if ( c.loc.X > hoverTarg.X )
                        c.keys.keyLeftRun = true;
                    Vector2 targDist = c.loc - hoverTarg;
                    if ( targDist.LengthSquared() < 100f * 100f )
                    {
                        c.exists = false;
                    }
                break;

                case ATTACK_TORTURED_ATTACK:
                    c.keys.keyAttack = true;
                    break;

                case ATTACK_LICH_FIRE:
                    // Runs toward the target. On a 75% roll it fires strong from "idle" and ends
                    // the move at once. It then aims by angle: between π+0.5 and 2π−0.5 presses
                    // down, between 0.5 and π−0.5 presses up, and within 0.5 rad of either
                    // horizontal direction presses neither.
                    if (tLoc.X > c.loc.X)
                        c.keys.keyRightRun = true;
                    else
                        c.keys.keyLeftRun = true;
                    if (Rand.CoinToss(0.75f))
                    {
                        if (c.anim.animName == "idle")
                        {
                            c.keys.keyStrong = true;
                            attackFrame = -1f;
                        }
                    }
                    float angleWithTarg = Trig.GetAngle(c.loc, tLoc);
                    float angleWithBuffer = .5f;
                    if ((angleWithTarg > ((float)Math.PI + angleWithBuffer)) && (angleWithTarg < ((float)Math.PI * 2 - angleWithBuffer)))
                        c.keys.keyDown = true;
                    else if ((angleWithTarg > (0f + angleWithBuffer)) && (angleWithTarg < ((float)Math.PI - angleWithBuffer)))
                        c.keys.keyUp = true;
                break;

                case ATTACK_SORCEROR_ATTACK:
                    // Acts only while the target is within attack reach horizontally and 300 units
                    // vertically. About once per unit it fires on a 75% roll, then ends the move.
                    // The run key is pressed only to turn round toward the target when facing
                    // away.
                    if ( ( tLoc.X < c.loc.X + MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) )
                        && (tLoc.X > c.loc.X - MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) )
                        && (tLoc.Y < c.loc.Y + 300f )
                        && (tLoc.Y > c.loc.Y - 300f ) )
                    {
                        if ((int)prevFrame != (int)attackFrame)
                        {
                            if (Rand.CoinToss(0.75f))
                            {
                                c.keys.keyAttack = true;
                                attackFrame = -1f;
                            }
                        }
                        if ((c.loc.X < tLoc.X) && (c.face == 0))
                            c.keys.keyRightRun = true;
                        if ((c.loc.X > tLoc.X) && (c.face == 1))
                            c.keys.keyLeftRun = true;
                    }
                    break;

                case ATTACK_SORCEROR_STRONG:
                    // Same pattern as the sorcerer attack, but measured with strong reach and
                    // firing the strong key.
                    if ( ( tLoc.X < c.loc.X + MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach) )
                        && ( tLoc.X > c.loc.X - MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach) )
                        && ( tLoc.Y < c.loc.Y + 300f)
                        && (tLoc.Y > c.loc.Y - 300f))
                    {
                        if ((int)prevFrame != (int)attackFrame)
                        {
                            if (Rand.CoinToss(0.75f))
                            {
                                c.keys.keyStrong = true;
                                attackFrame = -1f;
                            }
                        }
                        if ((c.loc.X < tLoc.X) && (c.face == 0))
                            c.keys.keyRightRun = true;
                        if ((c.loc.X > tLoc.X) && (c.face == 1))
                            c.keys.keyLeftRun = true;
                    }
                    break;

                case ATTACK_SORCEROR_WARP:
                    c.keys.keySpecial = true;
                    break;

                case ATTACK_BE_A_HORSE:
                    // A horse charges only when the target is within 1800 units horizontally and
                    // 500 vertically. It then runs at the target while holding attack.
                    float horseRange = 1800f;
                    if ((c.loc.X > tLoc.X - horseRange)
                        && (c.loc.X < tLoc.X + horseRange)
                        && (c.loc.Y > tLoc.Y - 500f)
                        && (c.loc.Y < tLoc.Y + 500f))
                    {
                        if (c.loc.X > tLoc.X)
                            c.keys.keyLeftRun = true;
                        if (c.loc.X < tLoc.X)
                            c.keys.keyRightRun = true;
                        c.keys.keyAttack = true;
                    }
                    break;

                case ATTACK_HOVER_ESCAPE:
                    // Flies toward the escape point set by BatEscape. Because BatEscape sets
                    // attackFrame to 10, the 40% per-unit chance to turn back into a bite only
                    // opens after the first unit.
                    if (c.loc.X < hoverTarg.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > hoverTarg.X)
                        c.keys.keyLeftRun = true;
                    if (attackFrame > 0f && attackFrame < 9f
                        && (int)prevFrame != (int)attackFrame
                        && Rand.CoinToss(0.4f))
                    {
                        attackType = Rand.CoinToss(0.5f) ? ATTACK_HOVER_LEFT_BAT_BITE : ATTACK_HOVER_RIGHT_BAT_BITE;
                        attackFrame = Rand.GetRandomFloat(2f, 8f);
                    }
                    break;

                case ATTACK_HOVER_LEFT_BAT_BITE:
                    // Hovers a quarter of attack reach to the target's left. The "skull" texture
                    // uses 0.36 instead when the game is not in enhanced mode. Within √1200 ≈ 34.6
                    // units it bites and escapes. Only non-skull bats also steer toward the
                    // target's X.
                    hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, 0);
                    if (mDef.texture == "skull" && 
                        ProjectTower.config.GameModeMgr.IsGameEnhanced() == false)
                        hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .36f, 0);
                    Vector2 leftBiteDist = hoverTarg - c.loc;
                    if (leftBiteDist.LengthSquared() < 1200f)
                    {
                        c.keys.keyAttack = true;
                        BatEscape(c);
                    }
                    if (mDef.texture != "skull")
                    {
                        if (c.loc.X < tLoc.X)
                            c.keys.keyRightRun = true;
                        if (c.loc.X > tLoc.X)
                            c.keys.keyLeftRun = true;
                    }
                    break;

                case ATTACK_HOVER_RIGHT_BAT_BITE:
                    // Mirror of the left bite, hovering to the right. Unlike the left bite, it
                    // steers toward the target's X for every texture.
                    hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, 0);
                    if (mDef.texture == "skull" &&
                        ProjectTower.config.GameModeMgr.IsGameEnhanced() == false)
                        hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .36f, 0);
                    Vector2 rightBiteDist = hoverTarg - c.loc;
                    if (rightBiteDist.LengthSquared() < 1200f)
                    {
                        c.keys.keyAttack = true;
                        BatEscape(c);
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_SHIELD:
                    // hoverTarg here is the point beside the target that PickNewAttack chose for
                    // the tree-kick family. Arriving within about 34.6 units fires an attack and
                    // ends the move.
                    Vector2 shieldDist = hoverTarg - c.loc;
                    if (shieldDist.LengthSquared() < 1200f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                    }
                    if ( c.hp > 0 )
                    {
                        shieldDist = hoverTarg - c.loc;
                        // Within √1,200,000 ≈ 1095 units of its spot, and with a same-team target
                        // (that family targets allies), it gives the target the buff whose id
                        // equals ATTACK_HOVER_RIGHT_BAT_BITE for 1 unit. It also spawns a particle
                        // about 20 times per unit of attackFrame.
                        if ( shieldDist.LengthSquared() < 1200 * 1000
                            && ProjectTower.hit.HitTeam.GetSameTeam(targ, c) )
                        {
                            if ( targ != null )
                                targ.buffs.SetBuff(ATTACK_HOVER_RIGHT_BAT_BITE, 1f);
                        
                            if ((int)(prevFrame * 20) != (int)(attackFrame * 20))
                            {
                                shieldDist = c.loc - targ.loc;
                                shieldDist.Normalize();
                                ProjectTower.particles.ParticleManager.AddAdditiveParticle(134, c.loc, targ.loc + new Vector2(0f, -40f), 1f, 0f, 0, c.ID);
                            }
                        }
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_LEFT_SPEAR:
                    // Hovers a quarter of attack reach left of the target and 100 above it. For an
                    // upside-down target the point is 350 lower and the thrust adds up. Arriving
                    // within about 34.6 units fires and ends the move.
                    hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, -100f);
                    if (targ != null && targ.buffs.GetUpsideDown())
                        hoverTarg.Y += 350f;
                    Vector2 leftSpearDist = hoverTarg - c.loc;
                    if (leftSpearDist.LengthSquared() < 1200f)
                    {
                        c.keys.keyAttack = true;
                        if (targ != null && targ.buffs.GetUpsideDown())
                            c.keys.keyUp = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_RIGHT_SPEAR:
                    // Mirror of the left spear, but with a looser arrival radius of √2000 ≈ 44.7
                    // units.
                    hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, -100f);
                    if ( targ != null && targ.buffs.GetUpsideDown() )
                        hoverTarg.Y += 350f;
                    Vector2 rightSpearDist = hoverTarg - c.loc;
                    if (rightSpearDist.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        if (targ != null && targ.buffs.GetUpsideDown())
                            c.keys.keyUp = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_RETURN_TO_ORIG:
                    // Flies back to origVec. This move is set by the leash check near the end of
                    // this method.
                    hoverTarg = c.origVec;
                    if ( c.loc.X < c.origVec.X )
                        c.keys.keyRightRun = true;
                    if (c.loc.X > c.origVec.X)
                        c.keys.keyLeftRun = true;
                break;

                case ATTACK_HOVER_FIXED_ATTACK:
                    // Moves toward the fixed hoverTarg chosen when the move was picked, not toward
                    // the target. It fires within about 44.7 units and randomises up every frame.
                    Vector2 dV = hoverTarg - c.loc;
                    if (dV.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    if ( Rand.CoinToss(0.5f) )
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                break;
                
                case ATTACK_HOVER_FIXED_STRONG:
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                    dV = hoverTarg - c.loc;
                    if (dV.LengthSquared() < 2000f)
                    {
                        c.keys.keyStrong = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                break;

                case ATTACK_HANGING_ATK:
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                    dV = hoverTarg - c.loc;
                    if (dV.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                break;

                case ATTACK_HOVER_FIXED_SPECIAL:
                    dV = hoverTarg - c.loc;
                    if (dV.LengthSquared() < 2000f)
                    {
                        c.keys.keySpecial = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                break;

                // Aims attack reach plus 50 to the target's left, raised by the current horizontal
                // gap, so it approaches on a falling diagonal. Example: reach 200, target X 1000
                // and own X 400 give a point at X 750 raised by 350.
                case ATTACK_HOVER_LEFT_SLASH:
                    hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) - 50f, 0);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v3 = hoverTarg - c.loc;
                    if (v3.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_RIGHT_SLASH:
                    hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) + 50f, 0);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v4 = hoverTarg - c.loc;
                    if (v4.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_LEFT_FLAME:
                    // After 45 units of flight, the ATTACK_HOVER_LEFT_SPECIAL family fires and
                    // looks for a landing spot from GetWarpVec(false). A -1 in either component
                    // means no spot. If one is found, it switches to ATTACK_HOVER_LAND for up to
                    // 30 units.
                    if (mDef.ai == ATTACK_HOVER_LEFT_SPECIAL && timeSinceChange >= flyingMaxTime)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                        c.keys.keyLeftRun = true;
                        Vector2 leappedLoc = c.update.GetWarpVec(false);
                        if ( leappedLoc.X > -1 && leappedLoc.Y > -1 )
                        {
                            attackType = ATTACK_HOVER_LAND;
                            attackFrame = 30f;
                            hoverTarg = leappedLoc;
                            break;
                        }
                    }
                    // The pass height follows the target. It is 300 above, plus 14 per unit of
                    // closeness inside 800 units, so it climbs as it nears the target
                    // horizontally. This height is not capped.
                    if (System.Math.Abs(tLoc.X - c.loc.X) < 800)
                        hoverTarg.Y = tLoc.Y - 300 - ((800 - System.Math.Abs(tLoc.X - c.loc.X)) * 14);
                    else
                        hoverTarg.Y = tLoc.Y - 300;
                    Vector2 v5 = hoverTarg - c.loc;
                    // Reaching the pass point fires and presses run right. It may then land, but
                    // the ATTACK_HOVER_LEFT_SPECIAL family must have flown at least 2.5 units;
                    // other families can land straight away.
                    if (v5.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                        c.keys.keyRightRun = true;
                        Vector2 leappedLoc = c.update.GetWarpVec(false);
                        if (leappedLoc.X > -1 && leappedLoc.Y > -1 && (mDef.ai != ATTACK_HOVER_LEFT_SPECIAL || (timeSinceChange >= flyingMinTime)))
                        {
                            attackType = ATTACK_HOVER_LAND;
                            attackFrame = 30f;
                            hoverTarg = leappedLoc;
                        }
                    }
                    else
                    {
                        if (c.loc.X < hoverTarg.X)
                            c.keys.keyRightRun = true;
                        if (c.loc.X > hoverTarg.X)
                            c.keys.keyLeftRun = true;
                    }
                    break;

                case ATTACK_HOVER_RIGHT_FLAME:
                    // Mirror of the left flame pass: it runs left at the pass point and right when
                    // forced to land.
                    if (mDef.ai == ATTACK_HOVER_LEFT_SPECIAL && timeSinceChange >= flyingMaxTime)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                        c.keys.keyRightRun = true;
                        Vector2 leappedLoc = c.update.GetWarpVec(false);
                        if (leappedLoc.X > -1 && leappedLoc.Y > -1)
                        {
                            attackType = ATTACK_HOVER_LAND;
                            attackFrame = 30f;
                            hoverTarg = leappedLoc;
                            break;
                        }
                    }
                    if (System.Math.Abs(tLoc.X - c.loc.X) < 800)
                        hoverTarg.Y = tLoc.Y - 300 - ((800 - System.Math.Abs(tLoc.X - c.loc.X)) * 14);
                    else
                        hoverTarg.Y = tLoc.Y - 300;
                    Vector2 v6 = hoverTarg - c.loc;
                    if (v6.LengthSquared() < 2000f)
                    {
                        c.keys.keyAttack = true;
                        attackFrame = -1f;
                        c.keys.keyLeftRun = true;
                        Vector2 leappedLoc = c.update.GetWarpVec(false);
                        if (leappedLoc.X > -1 && leappedLoc.Y > -1 && (mDef.ai != ATTACK_HOVER_LEFT_SPECIAL || (timeSinceChange >= flyingMinTime)))
                        {
                            attackType = ATTACK_HOVER_LAND;
                            attackFrame = 30f;
                            hoverTarg = leappedLoc;
                        }
                    }
                    else
                    {
                        if (c.loc.X < hoverTarg.X)
                            c.keys.keyRightRun = true;
                        if (c.loc.X > hoverTarg.X)
                            c.keys.keyLeftRun = true;
                    }
                    break;

                case ATTACK_HOVER_LAND:
                    // The first test uses a squared distance of 500 (about 22.4 units). range is
                    // then compared against the squared distance as well, so 175 means about 13.2
                    // units, and 50 (randomized main player) about 7.1.
                    Vector2 v7 = hoverTarg - c.loc;
                    if (v7.LengthSquared() < 500f)
                    {
                        float range = 175f;
                        if (ProjectTower.player.PlayerMgr.GetMainPlayer().IsRandomized() == true)
                            range = 50f;
                        // Only the ATTACK_HOVER_LEFT_SPECIAL family, and only inside the main
                        // character's active arena, snaps onto the spot, plays "land" and resets
                        // to state 0 and idle. Everything else just keeps steering toward the
                        // spot.
                        if (mDef.ai == ATTACK_HOVER_LEFT_SPECIAL && IsOutOfArena(c) == false)
                        {
                            v7 = hoverTarg - c.loc;
                            if (v7.LengthSquared() <= range)
                            {
                                c.loc = hoverTarg;
                                c.anim.SetAnimation("land");
                                c.state = 0;
                                attackType = ATTACK_IDLE;
                                attackFrame = -1;
                            }
                            else
                            {
                                if (c.loc.X < hoverTarg.X)
                                    c.keys.keyRightRun = true;
                                if (c.loc.X > hoverTarg.X)
                                    c.keys.keyLeftRun = true;
                            }
                        }
                        else
                        {
                            if (c.loc.X < hoverTarg.X)
                                c.keys.keyRightRun = true;
                            if (c.loc.X > hoverTarg.X)
                                c.keys.keyLeftRun = true;
                        }
                    }
                    else
                    {
                        if (c.loc.X < hoverTarg.X)
                            c.keys.keyRightRun = true;
                        if (c.loc.X > hoverTarg.X)
                            c.keys.keyLeftRun = true;
                    }
                break;

                case ATTACK_PICKUP_AXE:
                    // Hovers at a fixed offset from the target's position, mirrored by the
                    // target's facing. targ here is the character PickNewAttack found with ai
                    // ATTACK_HOVER_FIXED_STRONG.
                    hoverTarg = CharMgr.character[targ.ID].loc + new Vector2(((CharMgr.character[targ.ID].face == 1) ? 1 : -1) * -189.7242f, -91.20643f);
                    Vector2 v71 = hoverTarg - c.loc;
                    // Both characters must be alive and not dying, and the target must still have
                    // the ATTACK_HOVER_FIXED_STRONG ai. Then the target becomes the "ruinknight"
                    // catalog entry with fresh animation, AI, motion, state and poise, and this
                    // character removes itself.
                    if ( (v71.LengthSquared() < 500f) && ( c.hp > 0 ) && ( c.dyingFrame <= 0 ) && ( targ.exists == true ) && ( targ.hp > 0 ) && ( targ.dyingFrame <= 0 ) && ( MonsterEdit.monsters.MonsterCatalog.catalog[targ.monsterIdx].ai == ATTACK_HOVER_FIXED_STRONG ) )
                    {

                        targ.monsterIdx = MonsterEdit.monsters.MonsterCatalog.GetIdxFromString("ruinknight");
                        targ.anim.SetAnimation("pickup");
                        targ.charAI.attackType = ATTACK_IDLE;
                        targ.charAI.attackFrame = 1;
                        targ.hoverAngle = 0f;
                        targ.charAI.hoverTarg = targ.loc;
                        targ.traj = new Vector2();
                        targ.state = 2;
                        targ.poise = MonsterEdit.monsters.MonsterCatalog.catalog[targ.monsterIdx].poise;
                        c.exists = false;
                        return;
                    }
                break;

                case ATTACK_HOVER_LEFT_STRONG:
                    // Strong-attack counterpart of the diagonal slash, using strong reach with no
                    // extra 50. It fires within about 34.6 units.
                    hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), 0);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v30 = hoverTarg - c.loc;
                    if (v30.LengthSquared() < 1200f)
                    {
                        c.keys.keyStrong = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_RIGHT_STRONG:
                    hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), 0);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v31 = hoverTarg - c.loc;
                    if (v31.LengthSquared() < 1200f)
                    {
                        c.keys.keyStrong = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_LEFT_SPECIAL:
                    // Same diagonal approach using strong reach, starting 100 higher, and firing
                    // special instead of strong.
                    hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), -100f);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v32 = hoverTarg - c.loc;
                    if (v32.LengthSquared() < 1200f)
                    {
                        c.keys.keySpecial = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_HOVER_RIGHT_SPECIAL:
                    hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), -100f);
                    hoverTarg.Y += Math.Abs(hoverTarg.X - c.loc.X) * -1;
                    Vector2 v33 = hoverTarg - c.loc;
                    if (v33.LengthSquared() < 1200f)
                    {
                        c.keys.keySpecial = true;
                        attackFrame = -1f;
                    }
                    if (c.loc.X < tLoc.X)
                        c.keys.keyRightRun = true;
                    if (c.loc.X > tLoc.X)
                        c.keys.keyLeftRun = true;
                    break;

                case ATTACK_BACKUP:
                    // Presses the backup key on the side away from the target: right backup when
                    // the target is to the left.
                    if (c.loc.X > tLoc.X)
                        c.keys.keyRightBackup = true;
                    if (c.loc.X < tLoc.X)
                        c.keys.keyLeftBackup = true;
                    break;

                case ATTACK_DODGE_DEFEND:
                    if (c.loc.X > tLoc.X)
                        c.keys.keyRightBackup = true;
                    if (c.loc.X < tLoc.X)
                        c.keys.keyLeftBackup = true;
                    // Keeps backing away and, while the target is attacking, answers with block or
                    // roll on a coin toss each frame.
                    if ((targ != null) && (targ.IsAttacking()))
                    {
                        if (Rand.CoinToss(0.5f))
                            c.keys.keyBlock = true;
                        else
                            c.keys.keyRoll = true;
                    }
                    break;

               case ATTACK_BIG_DEFEND:
                    // Runs away from the target while holding block. During the block animations
                    // it turns to face the target: face 0 when the target is on its left, face 1
                    // on its right, matching the facing used for merchant talk.
                    if (c.loc.X > tLoc.X)
                    {
                        c.keys.keyRightRun = true;
                        string animName = c.anim.animName;
                        if ((animName == "block")
                            || (animName == "blockadv")
                            || (animName == "blockret")
                            || (animName == "blockin")
                            || (animName == "blockout")
                            )
                        {
                            c.face = 0;
                        }
                    }
                    if (c.loc.X < tLoc.X)
                    {
                        c.keys.keyLeftRun = true;
                        string animName = c.anim.animName;
                        if ((animName == "block")
                            || (animName == "blockadv")
                            || (animName == "blockret")
                            || (animName == "blockin")
                            || (animName == "blockout")
                            )
                        {
                            c.face = 1;
                        }
                    }
                    // Once more than 400 units apart horizontally, it stops running and ends the
                    // move.
                    if ((c.loc.X > tLoc.X + 400) || (c.loc.X < tLoc.X - 400))
                    {
                        attackFrame = -1;
                        c.keys.keyLeftRun = false;
                        c.keys.keyRightRun = false;
                    }
                    c.keys.keyBlock = true;
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                break;

               case ATTACK_RUN_AWAY:
                    // Flees like the big defend but without blocking. It turns to face the target
                    // only in the three main block animations.
                    if (c.loc.X > tLoc.X)
                    {
                        c.keys.keyRightRun = true;
                        string animName = c.anim.animName;
                        if ((animName == "block")
                            || (animName == "blockadv")
                            || (animName == "blockret")
                            )
                        {
                            c.face = 0;
                        }
                    }
                    if (c.loc.X < tLoc.X)
                    {
                        c.keys.keyLeftRun = true;
                        string animName = c.anim.animName;
                        if ((animName == "block")
                            || (animName == "blockadv")
                            || (animName == "blockret")
                            )
                        {
                            c.face = 1;
                        }
                    }
                    // An edge or a 400-unit gap ends the flight with a 3-unit slash. The
                    // ATTACK_BIG_DEFEND family instead turns round for a strong attack lasting 1
                    // to 10 units, aimed by angle with the same 0.5 rad bands as the lich fire.
                    if (CharCols.TestEnd(c) || (c.loc.X > tLoc.X + 400) || (c.loc.X < tLoc.X - 400))
                    {
                        c.keys.keyLeftRun = false;
                        c.keys.keyRightRun = false;
                        attackType = ATTACK_SLASH;
                        attackFrame = 3;

                        if (mDef.ai == ATTACK_BIG_DEFEND)
                        {
                            attackType = ATTACK_STRONG;
                            attackFrame = Rand.GetRandomFloat(1f, 10f);

                            float runAngle = Trig.GetAngle(c.loc, tLoc);
                            float runBuffer = .5f;
                            if ((runAngle > ((float)Math.PI + runBuffer)) && (runAngle < ((float)Math.PI * 2 - runBuffer)))
                                c.keys.keyDown = true;
                            else if ((runAngle > (0f + runBuffer)) && (runAngle < ((float)Math.PI - runBuffer)))
                                c.keys.keyUp = true;

                            if (tLoc.X > c.loc.X)
                                c.keys.keyRightRun = true;
                            else
                                c.keys.keyLeftRun = true;
                        }
                    }
                    break;

                case ATTACK_LEAP:
                    // While c.state is 1, it holds the run key matching the sign of leapVec.X.
                    // Special is held throughout.
                    if (c.state == 1)
                    {
                        if (leapVec.X < 0f)
                            c.keys.keyLeftRun = true;
                        if (leapVec.X > 0f)
                            c.keys.keyRightRun = true;
                    }
                    c.keys.keySpecial = true;
                    // attackFrame is pinned at 1 each frame, so as long as a frame is shorter than
                    // one unit the leap never times out into PickNewAttack.
                    attackFrame = 1f;
                    break;

                case ATTACK_IDLE:
                    // Together with the normal countdown above, idle drains attackFrame 11 times
                    // faster. Example: an idle of 11 ends after about 1 unit. Any keys pressed
                    // earlier this frame are also released.
                    attackFrame -= Game1.frameTime * 10f;
                    c.keys.Clear();
                    break;

                case ATTACK_TORTURED_IDLE:
                    break;

                // Shared ground-fighter logic for slash, strong, special, defend, balanced and any
                // move not handled above. It walks into the move's reach, backs off when too
                // close, then presses the move's keys.
                default:
                    bool idleOrRunning = mDef.GetIdleOrRunning(c);

                    // Defending holds block and faces the target during the block animations.
                    // Entering "blockin" restarts the move for 1 to 5 units, so the guard is held.
                    if (attackType == ATTACK_DEFEND)
                    {
                        c.keys.keyBlock = true;
                        if (c.loc.X > tLoc.X)
                        {
                            string animName = c.anim.animName;
                            if ((animName == "block")
                                || (animName == "blockadv")
                                || (animName == "blockret")
                                )
                            {
                                c.face = 0;
                            }
                        }
                        if (c.loc.X < tLoc.X)
                        {
                            string animName = c.anim.animName;
                            if ((animName == "block")
                                || (animName == "blockadv")
                                || (animName == "blockret")
                                )
                            {
                                c.face = 1;
                            }
                        }
                        if (c.anim.animName == "blockin")
                            attackFrame = Rand.GetRandomFloat(1f, 5f);
                        if (Rand.CoinToss(0.5f))
                            c.keys.keyUp = true;
                    }

                    // Horizontal reach for the move, from the catalog reach values. A balanced
                    // move takes the shorter of attack and strong reach. Other moves use 100, and
                    // defend uses 200.
                    float reach = 100f;
                    switch (attackType)
                    {
                        case ATTACK_STRONG:
                            reach = MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach);
                        break;
                        case ATTACK_SLASH:
                            reach = MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach);
                        break;
                        case ATTACK_SPECIAL:
                            reach = MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach);
                        break;
                        case ATTACK_DEFEND:
                            reach = 200f;
                        break;
                        case ATTACK_BALANCED:
                            reach = Math.Min(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach), MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach));
                        break;
                    }

                    // While flying it rises when its Y is greater than the target's, and centres
                    // on the target within ±16 units.
                    if (c.anim.animName == "fly")
                    {
                        if (c.loc.Y > tLoc.Y)
                            c.keys.keyUp = true;
                        if (c.loc.X < tLoc.X - 16f)
                            c.keys.keyRightRun = true;
                        if (c.loc.X > tLoc.X + 16f)
                            c.keys.keyLeftRun = true;
                    }

                    // Out of reach, it walks closer. It stops at an edge unless it can jump or is
                    // a boss, and jumping monsters jump when CharCols.TestFalloff reports a drop.
                    if (c.loc.X < (tLoc.X - reach))
                    {
                        if (mDef.canJump || c.boss || !CharCols.TestEnd(c))
                            c.keys.keyRightRun = true;
                        if (mDef.canJump && CharCols.TestFalloff(c))
                            c.keys.keyJump = true;
                    }
                    else if (c.loc.X > (tLoc.X + reach))
                    {
                        if (mDef.canJump || c.boss || !CharCols.TestEnd(c))
                            c.keys.keyLeftRun = true;
                        if (mDef.canJump && CharCols.TestFalloff(c))
                            c.keys.keyJump = true;
                    }
                    else
                    {
                        // Non-giant monsters with reach over 200, standing about level (±100),
                        // back away when closer than half their reach. This needs them to outrun
                        // the target or the target not to be running after them. Example: reach
                        // 300 and target X 1000 mean backing off at X 851 to 999; at 840 the
                        // attack runs instead.
                        if ((!mDef.giant) && idleOrRunning && (reach > 200) && (c.loc.X < tLoc.X) && (c.loc.X > (tLoc.X - (reach / 2))) && (mDef.runSpeed > targ.update.GetRunSpeed() || ( false == targ.keys.keyLeftRun)) &&
                            ((c.boss) || (!CharCols.TestEnd(c))) &&
                            ((c.loc.Y > (tLoc.Y - 100)) && (c.loc.Y < (tLoc.Y + 100))))
                        {
                            c.keys.keyLeftRun = true;
                        }
                        else if ((!mDef.giant) && idleOrRunning && (reach > 200) && (c.loc.X > tLoc.X) && (c.loc.X < (tLoc.X + (reach / 2))) && (mDef.runSpeed > targ.update.GetRunSpeed() || ( false == targ.keys.keyRightRun)) &&
                            ((c.boss) || (!CharCols.TestEnd(c))) &&
                            ((c.loc.Y > (tLoc.Y - 100)) && (c.loc.Y < (tLoc.Y + 100))))
                        {
                            c.keys.keyRightRun = true;
                        }
                        else
                        {
                            // In reach and not backing off, so the move's own keys are pressed.
                            switch (attackType)
                            {
                                case ATTACK_DEFEND:
                                    c.keys.keyBlock = true;
                                    // "blockin" restarts a shorter 1-to-3-unit defend here.
                                    if (c.anim.animName == "blockin")
                                        attackFrame = Rand.GetRandomFloat(1f, 3f);
                                break;

                                case ATTACK_SLASH:
                                    // When between 100 above and 200 below the target's Y, it
                                    // faces the target, swings and randomises up. It does not
                                    // swing while flying below the target, meaning a greater Y.
                                    if ((c.loc.Y < tLoc.Y + 200f) && (c.loc.Y > tLoc.Y - 100f))
                                    {
                                        if (tLoc.X > c.loc.X)
                                        {
                                            c.keys.keyLeftRun = false;
                                            c.keys.keyRightRun = true;
                                        }
                                        else
                                        {
                                            c.keys.keyRightRun = false;
                                            c.keys.keyLeftRun = true;
                                        }
                                        if ((c.anim.animName != "fly") || !(c.loc.Y > tLoc.Y))
                                            c.keys.keyAttack = true;
                                        if (Rand.CoinToss(0.5f))
                                            c.keys.keyUp = true;
                                        else
                                            c.keys.keyUp = false;
                                    }
                                    else if (c.loc.Y <= tLoc.Y - 100f)
                                    {
                                        // When 100 or more above the target, it presses jump plus
                                        // down, but only over collision values 5 to 7 just under
                                        // its feet. Otherwise, when below the band, it jumps.
                                        int col = CharCols.GetCol(new Vector2(c.loc.X, c.loc.Y + 8f));
                                        if ((col >= 5) && (col <= 7))
                                        {
                                            c.keys.keyJump = true;
                                            c.keys.keyDown = true;
                                        }
                                    }
                                    else
                                    {
                                        c.keys.keyJump = true;
                                    }
                                break;

                                case ATTACK_STRONG:
                                    if (tLoc.X > c.loc.X)
                                    {
                                        c.keys.keyRightRun = true;
                                        c.keys.keyLeftRun = false;
                                    }
                                    else
                                    {
                                        c.keys.keyLeftRun = true;
                                        c.keys.keyRightRun = false;
                                    }
                                    c.keys.keyStrong = true;
                                    // Ground strong attacks aim up or down by angle for the
                                    // big-defend and dodge-defend families; other families
                                    // randomise up.
                                    switch (mDef.ai)
                                    {
                                        case ATTACK_BIG_DEFEND:
                                        case ATTACK_DODGE_DEFEND:
                                            float strongAngle = Trig.GetAngle(c.loc, tLoc);
                                            float strongBuffer = .5f;
                                            if ((strongAngle > ((float)Math.PI + strongBuffer)) && (strongAngle < ((float)Math.PI * 2 - strongBuffer)))
                                                c.keys.keyDown = true;
                                            else if ((strongAngle > (0f + strongBuffer)) && (strongAngle < ((float)Math.PI - strongBuffer)))
                                                c.keys.keyUp = true;
                                            break;
                                        default:
                                            if (Rand.CoinToss(0.5f))
                                                c.keys.keyUp = true;
                                            else
                                                c.keys.keyUp = false;
                                            break;
                                    }
                                break;

                                case ATTACK_SPECIAL:
                                    if (tLoc.X > c.loc.X)
                                    {
                                        c.keys.keyRightRun = true;
                                        c.keys.keyLeftRun = false;
                                    }
                                    else
                                    {
                                        c.keys.keyLeftRun = true;
                                        c.keys.keyRightRun = false;
                                    }
                                    if (Rand.CoinToss(0.5f))
                                        c.keys.keyUp = true;
                                    else
                                        c.keys.keyUp = false;
                                    c.keys.keySpecial = true;
                                break;

                                case ATTACK_IDLE:
                                    attackFrame -= Game1.frameTime * 10f;
                                break;

                                case ATTACK_BALANCED:
                                    // A balanced fighter answers an attacking target with block or
                                    // roll. Otherwise each frame it draws one action, and uses
                                    // attack, strong and special only inside that move's reach.
                                    if (targ.IsAttacking())
                                    {
                                        if (Rand.CoinToss(0.5f))
                                            c.keys.keyBlock = true;
                                        else
                                            c.keys.keyRoll = true;
                                    }
                                    else
                                    {
                                        int actionVal = Rand.GetRandomInt(0, 4);
                                        switch (actionVal)
                                        {
                                            case 0:
                                                if ( (c.loc.X >= (tLoc.X - MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach))) && (c.loc.X <= (tLoc.X + MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach))))
                                                    c.keys.keyAttack = true;
                                            break;
                                            case 1:
                                                if ( (c.loc.X >= (tLoc.X - MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach))) && (c.loc.X <= (tLoc.X + MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach))) )
                                                    c.keys.keyStrong = true;
                                                break;
                                            case 2:
                                                if ( (c.loc.X >= (tLoc.X - MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach))) && (c.loc.X <= (tLoc.X + MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach))) )
                                                    c.keys.keySpecial = true;
                                                break;
                                            case 3:
                                                c.keys.keyRoll = true;
                                                break;
                                        }
                                    }
                                break;
                            }
                        }
                    }
                break;
            }

            // Leash for non-boss hovering monsters that have a home point with positive X and Y.
            // Past √(1000·100·100) ≈ 3162 units from home, the ATTACK_TORTURED_ATTACK family
            // starts dying. Others fly home for 3 to 5 units.
            if (mDef.hover == true
                    && c.boss == false
                    && c.origVec.X > 0
                    && c.origVec.Y > 0
                    )
            {
                Vector2 temp = c.loc - c.origVec;
                if (temp.LengthSquared() > 1000 * 100 * 100)
                {
                    if (mDef.ai == ATTACK_TORTURED_ATTACK)
                    {
                        if (c.dyingFrame < 1f)
                            c.dyingFrame = 1f;
                    }
                    else
                    {
                        attackType = ATTACK_HOVER_RETURN_TO_ORIG;
                        attackFrame = Rand.GetRandomFloat(3f, 5f);
                    }
                }
            }

            // A runner in block mode switches to a 1-unit defend when the target faces it and is
            // playing one of the four listed attack animations.
            if (mDef.ai == ATTACK_RUN_AWAY && blockMode == true && targ != null)
            {
                if ( ( (targ.loc.X < c.loc.X) && (targ.face == 1) ) || ( (targ.loc.X > c.loc.X) && (targ.face == 0) ) )
                {
                    string anim = targ.anim.animName;
                    if ( anim == "battack" 
                        || anim == "fbatk"
                        || anim == "sfatk"
                        || anim == "sattack")
                    {
                        attackType = ATTACK_DEFEND;
                        attackFrame = 1f;
                    }
                }
            }

            // A boss that has gone more than 4 units without attacking has a 10% chance each frame
            // to press keyOff.
            if ( !c.keys.keyAttack && !c.keys.keyStrong && c.boss && this.timeSinceAttack > 4f && Rand.CoinToss(.1f))
            {
                c.keys.keyOff = true;
            }

            // Whenever this frame attacks, the attack timer resets. The run toward the target then
            // overrides any movement or backup keys, so the swing is aimed at the target.
            if (c.keys.keyAttack || c.keys.keyStrong || c.keys.keyOff )
            {
                if ( timeSinceAttack >= 0 )
                    timeSinceAttack = 0f;

                if ( targ != null )
                {
                    if ( targ.loc.X < c.loc.X )
                    {
                        c.keys.keyLeftRun = true;
                        c.keys.keyRightRun = false;
                        c.keys.keyLeftBackup = false;
                        c.keys.keyRightBackup = false;
                        return;
                    }
                    else
                    {
                        c.keys.keyRightRun = true;
                        c.keys.keyLeftRun = false;
                        c.keys.keyLeftBackup = false;
                        c.keys.keyRightBackup = false;
                    }
                }
            }
        }

        #endregion
        #region check alertness logic

        /// <summary>
        /// Moves between alert levels as their timers expire. Bosses never leave ALERT_MODE_ACTIVE
        /// here, and sanctuary characters return to JOB_SANCTUARY_SPOT instead of becoming
        /// suspicious.
        /// </summary>
        void UpdateAlertMode()
        {
            switch (alertMode)
            {
                case ALERT_MODE_INACTIVE:
                    // When unaware and the job has expired, it flips a coin. Heads paces for 5 to
                    // 10 units starting with no pause; tails idles for 3 to 8 units.
                    if (jobFrame < 0)
                    {
                        if (Rand.CoinToss(0.5f))
                        {
                            job = JOB_PACE;
                            jobFrame = Rand.GetRandomFloat(5, 10);
                            auxFrame = 0;
                        }
                        else
                        {
                            job = JOB_IDLE;
                            jobFrame = Rand.GetRandomFloat(3, 8);
                        }
                    }
                    // These overrides run every frame while inactive. NPCs stay idle, and
                    // sanctuary characters stay on sanctuary duty. Listed pilgrims get
                    // ATTACK_SANCT_SPOT so the visitor logic in UpdateJob skips them.
                    if (c.npcIdx > -1)
                    {
                        job = JOB_IDLE;
                        jobFrame = 1f;
                    }
                    if (c.sanctuaryIdx > -1)
                    {
                        job = JOB_SANCTUARY_SPOT;
                        for ( int i = 0 ; i < ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar.Length ; i++ )
                        {
                            if ( ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx == c.ID )
                            {
                                attackType = ATTACK_SANCT_SPOT;
                            }
                        }
                        jobFrame = 1f;
                    }
                break;

                case ALERT_MODE_SUSPICIOUS:
                    // Suspicion wears off after alertFrame runs out, back to unaware idling.
                    alertFrame -= Game1.frameTime;
                    if (alertFrame <= 0)
                    {
                        alertMode = ALERT_MODE_INACTIVE;
                        job = JOB_IDLE;
                        jobFrame = 1f;
                    }
                break;

                case ALERT_MODE_ACTIVE:
                    if (c.boss == false)
                    {
                        alertFrame -= Game1.frameTime;
                        // A non-boss that loses track drops to suspicious pacing. A sanctuary
                        // character returns to its sanctuary duty and returns from the method at
                        // once.
                        if (alertFrame <= 0)
                        {
                            if (c.sanctuaryIdx > -1)
                            {
                                alertMode = ALERT_MODE_INACTIVE;
                                job = JOB_SANCTUARY_SPOT;
                                for ( int i = 0 ; i < ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar.Length ; i++ )
                                {
                                    if ( ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx == c.ID )
                                    {
                                        attackType = ATTACK_SANCT_SPOT;
                                    }
                                }
                                jobFrame = 1f;
                                return;
                            }
                            else
                            {
                                alertMode = ALERT_MODE_SUSPICIOUS;
                                job = JOB_PACE;
                                jobFrame = 1f;
                            }
                        }
                    }
                break;
            }
        }

        /// <summary>
        /// Decides whether an unaware monster notices someone, checked every 0.5 to 1 units.
        /// Candidates are existing characters whose catalog type is outside 2 to 6 and who are not
        /// on its team. Characters in ladder animations are ignored.
        /// </summary>
        void AggroCheck(MonsterEdit.monsters.MonsterDef mDef)
        {
            aggroCheckFrame -= Game1.frameTime;
            if (aggroCheckFrame < 0)
            {
                aggroCheckFrame = Rand.GetRandomFloat(0.5f, 1f);

                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (CharMgr.character[i].exists == true)
                    {
                        int targType = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type;
                        if (((targType < 2) || (targType > 6))
                            && (ProjectTower.hit.HitTeam.GetSameTeam(CharMgr.character[i], c) == false)
                            )
                        {
                            switch (CharMgr.character[i].anim.animName)
                            {
                                case "ladder":
                                case "ladderup":
                                case "ladderdown":
                                break;

                                default:
                                    Vector2 targVect = CharMgr.character[i].loc - c.loc;
                                    // The ATTACK_HOVER_LEFT_SLASH family notices only a character
                                    // within 50 units horizontally and 100 to 1000 units greater
                                    // in Y. While no one fits, it rechecks after 0.1 instead of
                                    // the usual interval.
                                    if (mDef.ai == ATTACK_HOVER_LEFT_SLASH)
                                    {
                                        if ((targVect.X > -50f)
                                            && (targVect.X < 50f)
                                            && (targVect.Y > 100f)
                                            && (targVect.Y < 1000f)
                                        )
                                        {
                                            c.Aggro(false);
                                        }
                                        else
                                        {
                                            aggroCheckFrame = 0.1f;
                                        }
                                    }
                                    else
                                    {
                                        // Everyone else notices within a 500-unit box, with a
                                        // clear sight line between points 60 units above both
                                        // characters' locations.
                                        if ((targVect.X < 500f)
                                            && (targVect.X > -500f)
                                            && (targVect.Y > -500f)
                                            && (targVect.Y < 500f)
                                            && (CheckLineOfSight(c.loc + new Vector2(0f, -60f), CharMgr.character[i].loc + new Vector2(0f, -60f)))
                                        )
                                        {
                                            c.Aggro(false);
                                        }
                                    }
                                break;
                            }
                        }
                    }
                }

                // Sanctuary characters become aggroed on each check unless the main player is
                // talking to an NPC. They are put on sanctuary duty while still unaware, so
                // UpdateAlertMode keeps them there.
                if ( c.sanctuaryIdx > -1 )
                {
                    var sanc = ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
                    if ( ProjectTower.player.PlayerMgr.GetMainPlayer().IsInteractingWithNPC() == false )
                        c.aggrod = true;
                    job = JOB_SANCTUARY_SPOT;
                    for ( int i = 0 ; i < ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar.Length ; i++ )
                    {
                        if ( ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx].sanctuaryChar[i].charIdx == c.ID )
                        {
                            attackType = ATTACK_SANCT_SPOT;
                        }
                    }
                    alertMode = ALERT_MODE_INACTIVE;
                }
            }
        }

        /// <summary>
        /// Chooses targetIdx and raises the alert. It scans every character, keeps the closest one
        /// inside the monster's detection box by X plus Y distance, and runs the alert switch each
        /// time a closer or arena-qualified one is found.
        /// </summary>
        public void FindNewTarg(MonsterEdit.monsters.MonsterDef mDef)
        {
            // The ATTACK_TORTURE_TREE_SPECIAL family keeps its current target while fetching the
            // axe, so the pickup's targetIdx is not overwritten.
            if (mDef.ai == ATTACK_TORTURE_TREE_SPECIAL)
            {
                if (alertMode == ALERT_MODE_ACTIVE)
                {
                    if (attackType == ATTACK_PICKUP_AXE)
                    {
                        return;
                    }
                }
            }

            // Layers are sampled 16 units above the feet; candidates must share this layer unless
            // ignoreLayer is set.
            int charLayer = CharCols.GetLayer(c.loc + new Vector2(0, -16));

            bool ignoreLayer = false;

            if (mDef.ai == ATTACK_TORTURED_ATTACK)
                ignoreLayer = true;

            bool isFirstCheckBoss = false;

            float aboveCheck = 0f;

            bool atkHealer = false;

            Vector2 checkVect = GetMonsterRange(mDef);

            // The ATTACK_TORTURE_TREE_KICK family looks for teammates of a different monster kind
            // instead of enemies. Its shield move then buffs them.
            if (mDef.ai == ATTACK_TORTURE_TREE_KICK)
                atkHealer = true;

            // Giants also see 300 units further toward smaller Y.
            if (mDef.giant)
                aboveCheck = 300f;

            int coopIdx = -1;

            // In co-op, a boss only counts one player as the arena target. That is a random one
            // while both are alive, or the survivor otherwise.
            if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx > -1)
            {
                var mPlayer = ProjectTower.player.PlayerMgr.GetMainPlayer();
                var cPlayer = ProjectTower.player.PlayerMgr.GetCoopPlayer();

                Character fc = CharMgr.GetPlayerCharacter(mPlayer);
                Character sc = CharMgr.GetPlayerCharacter(cPlayer);

                if ((fc.hp > 0) && (sc.hp > 0))
                {
                    if (Rand.CoinToss(0.5f) == true)
                        coopIdx = fc.ID;
                    else
                        coopIdx = sc.ID;
                }
                else if (fc.hp <= 0)
                    coopIdx = sc.ID;
                else if (sc.hp <= 0)
                    coopIdx = fc.ID;
            }

            float closestTarg = -1;
            int closestTargIdx = -1;

            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                if (i != c.ID)
                {
                    Character targ = CharMgr.character[i];

                    bool sancCheck = true;
                    // Sanctuary characters consider only targets standing on layer 2.
                    if (c.sanctuaryIdx > -1)
                    {
                        int testLayer = CharCols.GetLayer(targ.loc + new Vector2(0, -10));
                        if (testLayer != 2)
                            sancCheck = false;
                    }

                    if (targ.exists == false
                        || targ.hp <= 0
                        || (targ.npcIdx > -1 && targ.npcFightMode == false)
                        || sancCheck == false
                        )
                        continue;

                    int targType = MonsterEdit.monsters.MonsterCatalog.catalog[targ.monsterIdx].type;
                    if ((targType < 2) || (targType > 6))
                    {
                        bool testCheck = false;
                        if (atkHealer == true)
                        {
                            testCheck = ProjectTower.hit.HitTeam.GetSameTeam(c, targ);
                            if (c.monsterIdx == targ.monsterIdx)
                                testCheck = false;
                        }
                        else
                        {
                            testCheck = !ProjectTower.hit.HitTeam.GetSameTeam(c, targ);
                        }

                        if (testCheck == true)
                        {
                            Vector2 TestVec = targ.loc - c.loc;

                            // For flags 6, a recent lastSnd point stands in for the target's
                            // position. Without one, the horizontal gap counts triple, which
                            // shrinks the box to a third. Example: with checkVect.X 500, a target
                            // 200 away measures 600 and is not seen.
                            if ( mDef.flags == 6 )
                            {
                                if ( targ.update.lastSndFrame > 0 )
                                    TestVec = targ.update.lastSnd - c.loc;
                                else
                                    TestVec.X *= 3f;
                            }

                            isFirstCheckBoss = false;
                            // A boss accepts any candidate in its arena regardless of distance.
                            // The boss's arena is taken from the main player's character if the
                            // boss is in none. In co-op only the chosen player qualifies this way.
                            if (c.boss)
                            {
                                int charArenaIdx = ProjectTower.map.MapMgr.map.triggerMgr.GetArenaIdx(c);
                                if (charArenaIdx == -1 && ProjectTower.player.PlayerMgr.GetMainPlayer() != null)
                                {
                                    var player = ProjectTower.player.PlayerMgr.GetMainPlayer();
                                    charArenaIdx = ProjectTower.map.MapMgr.map.triggerMgr.GetArenaIdx(CharMgr.character[player.charIdx]);
                                }

                                int targArenaIdx = ProjectTower.map.MapMgr.map.triggerMgr.GetArenaIdx(targ);
                                if (charArenaIdx > -1 && targArenaIdx == charArenaIdx)
                                {
                                    isFirstCheckBoss = true;
                                    if (coopIdx > -1 && targ.ID != coopIdx)
                                        isFirstCheckBoss = false;
                                }
                            }

                            float dist = ((TestVec.X < 0) ? -TestVec.X : TestVec.X) + ((TestVec.Y < 0) ? -TestVec.Y : TestVec.Y);

                            // The box is ±checkVect.X wide, from −checkVect.Y−aboveCheck to
                            // +checkVect.Y in Y, and must beat the best distance so far. An arena
                            // match skips all of that; the layer test still applies unless
                            // ignoreLayer.
                            if ((((TestVec.X > -checkVect.X)
                                    && (TestVec.X < checkVect.X)
                                    && (TestVec.Y > -checkVect.Y - aboveCheck)
                                    && (TestVec.Y < checkVect.Y)
                                    && ( (dist < closestTarg) || (closestTargIdx == -1 ) ) )
                                || (isFirstCheckBoss))
                                && ((CharCols.GetLayer(targ.loc + new Vector2(0, -16)) == charLayer)
                                || (ignoreLayer == true))
                            )
                            {
                                if ( mDef.flags == 6 )
                                {
                                    TestVec = targ.loc - c.loc;
                                    // A flags-6 monster refreshes the target's lastSnd for 5 units
                                    // when the real horizontal gap is within a third of the box.
                                    if ( TestVec.X > (-checkVect.X / 3) && TestVec.X < (checkVect.X / 3) )
                                    {
                                        targ.update.lastSnd = targ.loc;
                                        targ.update.lastSndFrame = 5f;
                                    }
                                }

                                closestTargIdx = i;
                                closestTarg = dist;
                                // This switch runs for each accepted candidate. The first one
                                // turns an unaware monster active. Later, closer ones fall into
                                // the active case and replace targetIdx.
                                switch (alertMode)
                                {
                                    case ALERT_MODE_INACTIVE:
                                        alertMode = ALERT_MODE_ACTIVE;
                                        job = JOB_ATTACK;
                                        attackFrame = -1;
                                        jobFrame = -1f;
                                        attackType = ATTACK_IDLE;
                                        alertFrame = Rand.GetRandomFloat(5, 10);
                                        targetIdx = i;
                                        c.keys.Clear();
                                    break;

                                    case ALERT_MODE_SUSPICIOUS:
                                        job = JOB_HUNT;
                                        jobFrame = Rand.GetRandomFloat(10, 20);
                                        spottedLoc = CharMgr.character[i].loc;
                                        alertFrame = Rand.GetRandomFloat(10, 20);
                                        // Suspicious monsters hunt the spot for 10 to 20 units.
                                        // They go straight to attack if within 300 units
                                        // horizontally or in a boss arena. The ATTACK_BIG_DEFEND
                                        // and ATTACK_HOVER_RIGHT_SLASH families open with a strong
                                        // attack.
                                        if (((TestVec.X > -300) && (TestVec.X < 300)) || (isFirstCheckBoss == true))
                                        {
                                            alertMode = ALERT_MODE_ACTIVE;
                                            alertFrame = 10f;
                                            job = JOB_ATTACK;
                                            attackType = ATTACK_IDLE;
                                            attackFrame = -1f;
                                            jobFrame = -1f;
                                            targetIdx = i;
                                            switch (mDef.ai)
                                            {
                                                case ATTACK_BIG_DEFEND:
                                                case ATTACK_HOVER_RIGHT_SLASH:
                                                    attackType = ATTACK_STRONG;
                                                    attackFrame = Rand.GetRandomFloat(1f, 3f);
                                                    jobFrame = Rand.GetRandomFloat(1f, 3f);
                                                break;
                                            }
                                        }
                                    break;

                                    case ALERT_MODE_ACTIVE:
                                        targetIdx = i;
                                        if (job == JOB_IDLE)
                                            job = JOB_ATTACK;
                                        alertFrame = Rand.GetRandomFloat(5, 10);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Half-width and half-height of the detection box used by FindNewTarg, 500 by 100 unless
        /// the monster's ai widens or narrows it.
        /// </summary>
        Vector2 GetMonsterRange(MonsterEdit.monsters.MonsterDef mDef)
        {
            Vector2 ret = new Vector2(500f, 100f);

            switch ( mDef.ai )
            {
                case ATTACK_BIG_DEFEND:
                case ATTACK_HOVER_RIGHT_SLASH:
                case ATTACK_HOVER_LEFT_STRONG:
                case ATTACK_DODGE_DEFEND:
                case ATTACK_LEAP:
                case ATTACK_HOVER_FIXED_SPECIAL:
                    ret.Y = 500;
                break;

                case ATTACK_HOVER_LEFT_FLAME:
                    ret.Y = 500;
                break;

                case ATTACK_HOVER_LAND:
                    ret.Y = 500;
                break;

                case ATTACK_TORTURE_TREE_KICK:
                    ret.Y = 400;
                    ret.X = 600;
                break;

                case ATTACK_BE_A_CROW:
                    ret.X = 1000;
                    ret.Y = 500;
                break;

                case ATTACK_BACKUP:
                    ret.Y = 200;
                    ret.X = 400;
                break;

                case ATTACK_HOVER_RIGHT_SPEAR:
                    ret.Y = 200;
                    ret.X = 200;
                break;

                case ATTACK_HOVER_LEFT_SPEAR:
                    ret.Y = 200;
                    ret.X = 400;
                break;

                case ATTACK_HOVER_RIGHT_BAT_BITE:
                    ret.X = 400;
                    ret.Y = 300;
                break;

                case ATTACK_HOVER_ESCAPE:
                    ret.Y = 400;
                break;

                case ATTACK_HOVER_RIGHT_STRONG:
                case ATTACK_SORCEROR_WARP:
                case ATTACK_HOVER_LEFT_BAT_BITE:
                case ATTACK_TORTURED_IDLE:
                case ATTACK_TORTURED_ATTACK:
                    ret.Y = 500;
                    ret.X = 1000;
                break;

                case ATTACK_HOVER_LEFT_SPECIAL:
                    ret.Y = 500;
                    ret.X = 1000;
                break;

                case ATTACK_BALANCED:
                    ret.Y = 200;
                break;
            }

            return ret;
        }

        /// <summary>
        /// Chooses the next move when attackFrame runs out, by mDef.ai. Many families look at the
        /// move just finished in attackType to chain a follow-up. Branches that leave attackFrame
        /// negative make the pick run again on the next frame.
        /// </summary>
        void PickNewAttack(MonsterEdit.monsters.MonsterDef mDef, Character targ, Vector2 tLoc )
        {
            switch (mDef.ai)
            {
                case ATTACK_TORTURE_TREE_SPECIAL:
                    if (Rand.CoinToss(0.5f))
                    {
                        // Half the time it hovers near the target for 1 to 5 units. If the target
                        // is itself the axe kind, it only sets attackFrame to -1, which means a
                        // fresh pick next frame.
                        if (MonsterEdit.monsters.MonsterCatalog.catalog[targ.monsterIdx].ai != ATTACK_HOVER_FIXED_STRONG)
                        {
                            attackType = ATTACK_HOVER_FIXED_ATTACK;
                            float offX = Rand.GetRandomFloat(-600f, 600f);
                            hoverTarg = targ.loc + new Vector2(offX, Rand.GetRandomFloat(-200f, -20f));
                            attackFrame = Rand.GetRandomFloat(1f, 5f);
                            Vector2 checkLoc = new Vector2(0f, tLoc.Y - 5f) + hoverTarg;
                            // If the hover point lies outside the main character's active arena,
                            // it is adjusted. With this character also outside, the side is
                            // mirrored. With this character inside, the offset shrinks to a third
                            // so the point moves toward the target.
                            if (IsOutOfArena(checkLoc) && IsOutOfArena(c.loc))
                                hoverTarg = targ.loc + new Vector2(-offX, Rand.GetRandomFloat(-200f, -20f));
                            else if (IsOutOfArena(checkLoc) && !IsOutOfArena(c.loc))
                                hoverTarg = targ.loc + new Vector2(offX / 3f, Rand.GetRandomFloat(-200f, -20f));
                        }
                        else
                        {
                            attackFrame = -1f;
                        }
                        break;
                    }

                    // Otherwise it picks the first existing character with the
                    // ATTACK_HOVER_FIXED_STRONG ai, retargets to it and flies to it for up to 10
                    // units. With none found, it falls back to a wider, higher hover near the
                    // target.
                    attackType = ATTACK_PICKUP_AXE;
                    for (int i = 0; i < CharMgr.maxChars; i++)
                    {
                        if (CharMgr.character[i].exists && MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].ai == ATTACK_HOVER_FIXED_STRONG)
                        {
                            targetIdx = i;
                            hoverTarg = CharMgr.character[i].loc + new Vector2(((CharMgr.character[i].face == 1) ? 1 : -1) * -189.7242f, -91.20643f);
                            attackFrame = 10f;
                            return;
                        }
                    }

                    attackType = ATTACK_HOVER_FIXED_ATTACK;
                    float axeOffX = Rand.GetRandomFloat(-1000f, 1000f);
                    hoverTarg = targ.loc + new Vector2(axeOffX, Rand.GetRandomFloat(-1000f, -200f));
                    attackFrame = Rand.GetRandomFloat(1f, 5f);
                    Vector2 axeCheckLoc = new Vector2(0f, tLoc.Y - 5f) + hoverTarg;
                    if (IsOutOfArena(axeCheckLoc) && IsOutOfArena(c.loc))
                        hoverTarg = targ.loc + new Vector2(-axeOffX, Rand.GetRandomFloat(-1000f, -200f));
                    else if (IsOutOfArena(axeCheckLoc) && !IsOutOfArena(c.loc))
                        hoverTarg = targ.loc + new Vector2(axeOffX / 3f, Rand.GetRandomFloat(-1000f, -200f));
                break;

                case ATTACK_TORTURE_TREE_IDLE:
                    // No attackFrame is set, so it stays negative and this branch runs again every
                    // frame, keeping the move as ATTACK_BE_A_HORSE.
                    attackType = ATTACK_BE_A_HORSE;
                break;

                case ATTACK_HOVER_LEFT_STRONG:

                    // Sorcerer cycle: a warp is always followed by an attack. Otherwise, of the
                    // cases 0 to 4, two pick attack, two pick strong and one picks warp, each
                    // lasting 5 to 10 units.
                    if (attackType == ATTACK_SORCEROR_WARP)
                    {
                        attackType = ATTACK_SORCEROR_ATTACK;
                        attackFrame = Rand.GetRandomFloat(5f, 10f);
                        break;
                    }

                    int testVal = Rand.GetRandomInt(0, 5);
                    switch (testVal)
                    {
                        case 0:
                        case 1:
                            attackType = ATTACK_SORCEROR_ATTACK;
                            attackFrame = Rand.GetRandomFloat(5f, 10f);
                            break;
                        case 2:
                        case 3:
                            attackType = ATTACK_SORCEROR_STRONG;
                            attackFrame = Rand.GetRandomFloat(5f, 10f);
                            break;
                        case 4:
                            attackType = ATTACK_SORCEROR_WARP;
                            attackFrame = Rand.GetRandomFloat(5f, 10f);
                            break;
                    }
                break;

                case ATTACK_LEAP:

                    // Same cycle with lich fire. A warp leads into fire, and fire holds three of
                    // the six cases.
                    if (attackType == ATTACK_SORCEROR_WARP)
                    {
                        attackType = ATTACK_LICH_FIRE;
                        attackFrame = Rand.GetRandomFloat(5, 10);
                        break;
                    }

                    int testVal2 = Rand.GetRandomInt(0, 6);

                    switch (testVal2)
                    {
                        case 0:
                        case 1:
                            attackType = ATTACK_SORCEROR_ATTACK;
                            attackFrame = Rand.GetRandomFloat(5, 10);
                            break;
                        case 2:
                        case 3:
                        case 4:
                            attackType = ATTACK_LICH_FIRE;
                            attackFrame = Rand.GetRandomFloat(5, 10);
                            break;
                        case 5:
                            attackType = ATTACK_SORCEROR_WARP;
                            attackFrame = Rand.GetRandomFloat(5, 10);
                            break;
                    }
                break;

                case ATTACK_TORTURED_ATTACK:
                    // Flies off as a crow for up to 30 units, to a point 5000 to 6000 units to a
                    // random side and 100 to 3000 units higher.
                    attackType = ATTACK_BE_A_CROW;
                    attackFrame = 30f;
                    hoverTarg = c.loc + new Vector2(((Rand.CoinToss(0.5f)) ? 1 : -1) * Rand.GetRandomFloat(5000, 6000), Rand.GetRandomFloat(-3000, -100));
                break;

                case ATTACK_BALANCED:
                case ATTACK_HOVER_RIGHT_SLASH:
                case ATTACK_HOVER_FIXED_SPECIAL:
                    // A backup is always followed by a strong attack. Otherwise one draw over
                    // cases 0 to 6 chooses backup, strong, slash or special. Every move lasts 1 to
                    // 2 units with up randomised.
                    if (attackType == ATTACK_BACKUP)
                        attackType = ATTACK_STRONG;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 7);

                        switch (testVal)
                        {
                            case 0:
                                attackType = ATTACK_BACKUP;
                                break;
                            case 1:
                                attackType = ATTACK_STRONG;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                attackType = ATTACK_SLASH;
                                break;
                            case 5:
                            case 6:
                                attackType = ATTACK_SPECIAL;
                                break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 2);
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                break;

                case ATTACK_SLASH:
                    if (attackType == ATTACK_BACKUP)
                        attackType = ATTACK_STRONG;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 7);

                        switch (testVal)
                        {
                            case 0:
                                attackType = ATTACK_BACKUP;
                                break;
                            case 1:
                            case 2:
                                attackType = ATTACK_STRONG;
                                break;
                            case 3:
                            case 4:
                                attackType = ATTACK_SLASH;
                                break;
                            case 5:
                            case 6:
                                attackType = ATTACK_SPECIAL;
                                break;
                        }
                    }
                    if (Rand.CoinToss(0.5f))
                        c.keys.keyUp = true;
                    else
                        c.keys.keyUp = false;
                    attackFrame = Rand.GetRandomFloat(1, 2);
                break;

                case ATTACK_HOVER_LEFT_SPECIAL:
                    if (attackType == ATTACK_BACKUP)
                        attackType = ATTACK_STRONG;
                    else
                    {
                        int randOffset = 7;

                        // Recently landed, meaning grounded for under 5 units, it narrows the draw
                        // so that fewer of the higher cases, which pick ATTACK_SPECIAL, can come
                        // up. The draw starts at 1, so case 0 is not reached.
                        if (timeSinceChange < groundedMinTime && prevAttackType == grounded)
                            randOffset = 5;

                        testVal = Rand.GetRandomInt(1, randOffset);

                        switch (testVal)
                        {
                            case 0:
                                attackType = ATTACK_BACKUP;
                                break;
                            case 1:
                            case 2:
                                attackType = ATTACK_STRONG;
                                break;
                            case 3:
                            case 4:
                                attackType = ATTACK_SLASH;
                                break;
                            case 5:
                            case 6:
                                attackType = ATTACK_SPECIAL;
                                break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 2);
                break;

                case ATTACK_SORCEROR_STRONG:
                    testVal = Rand.GetRandomInt(0, 3);
                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_TORTURE_TREE_IDLE;
                            break;
                        case 1:
                            attackType = ATTACK_TORTURE_TREE_KICK;
                            break;
                        case 2:
                            attackType = ATTACK_TORTURE_TREE_SPECIAL;
                            break;
                    }
                    // The random pick is replaced whenever there is a target. A target more than
                    // 100 units smaller in Y gets special; otherwise it gets kick. Below half HP,
                    // special becomes punch.
                    if (targ != null)
                    {
                        if (tLoc.Y < c.loc.Y - 100f)
                            attackType = ATTACK_TORTURE_TREE_SPECIAL;
                        else
                            attackType = ATTACK_TORTURE_TREE_KICK;
                    }
                    if (attackType == ATTACK_TORTURE_TREE_SPECIAL && c.hp < c.stats.GetMaxHP() / 2f)
                        attackType = ATTACK_TORTURE_TREE_PUNCH;
                    attackFrame = Rand.GetRandomFloat(1f, 5f);
                break;

                case ATTACK_SORCEROR_ATTACK:
                    testVal = Rand.GetRandomInt(0, 2);
                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_TORTURED_IDLE;
                            break;
                        case 1:
                            attackType = ATTACK_TORTURED_ATTACK;
                            break;
                    }
                    attackFrame = Rand.GetRandomFloat(1f, 5f);
                break;

                case ATTACK_STRONG:
                    // After running away it idles for 0.5 to 40 units. After idling it slashes.
                    // Otherwise it slashes, runs or idles for up to 20 units.
                    if (attackType == ATTACK_RUN_AWAY)
                    {
                        attackType = ATTACK_IDLE;
                        attackFrame = Rand.GetRandomFloat(.5f, 40f);
                    }
                    else if (attackType == ATTACK_IDLE)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(.5f, 2);
                    }
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 3);

                        switch (testVal)
                        {
                            case 0:
                                attackType = ATTACK_SLASH;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                            case 1:
                                attackType = ATTACK_RUN_AWAY;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                            case 2:
                                attackType = ATTACK_IDLE;
                                attackFrame = Rand.GetRandomFloat(.5f, 20);
                                break;
                        }
                    }
                break;

                case ATTACK_HOVER_SHIELD:
                    attackFrame = Rand.GetRandomFloat(.5f, 2);
                    // Repetition limiter. After three warps in a row, or two run-aways or slashes,
                    // it forces a different move and resets the count to 1. Otherwise it draws a
                    // move and counts repeats of the same one.
                    if (attackType == ATTACK_IDLE)
                    {
                        if ((duplicateAttacks >= 3) && (prevAttackType == ATTACK_SORCEROR_WARP))
                        {
                            attackType = ATTACK_SLASH;
                            prevAttackType = ATTACK_SLASH;
                            duplicateAttacks = 1;
                        }
                        else if ((duplicateAttacks >= 2) && (prevAttackType == ATTACK_RUN_AWAY))
                        {
                            if (Rand.CoinToss(1f))
                            {
                                attackType = ATTACK_SLASH;
                                prevAttackType = ATTACK_SLASH;
                                duplicateAttacks = 1;
                            }
                            else
                            {
                                attackType = ATTACK_SORCEROR_WARP;
                                prevAttackType = ATTACK_SORCEROR_WARP;
                                duplicateAttacks = 1;
                            }
                        }
                        else if ((duplicateAttacks >= 2) && (prevAttackType == ATTACK_SLASH))
                        {
                            if (Rand.CoinToss(1f))
                            {
                                attackType = ATTACK_RUN_AWAY;
                                prevAttackType = ATTACK_RUN_AWAY;
                                duplicateAttacks = 1;
                            }
                            else
                            {
                                attackType = ATTACK_SORCEROR_WARP;
                                prevAttackType = ATTACK_SORCEROR_WARP;
                                duplicateAttacks = 1;
                            }
                        }
                        else
                        {
                            int actionVal = Rand.GetRandomInt(0, 3);

                            switch (actionVal)
                            {
                                case 0:
                                    attackType = ATTACK_SORCEROR_WARP;
                                    if (prevAttackType == ATTACK_SORCEROR_WARP)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_SORCEROR_WARP;
                                    }
                                    break;
                                case 1:
                                    attackType = ATTACK_SLASH;
                                    if (prevAttackType == ATTACK_SLASH)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_SLASH;
                                    }
                                    break;
                                case 2:
                                    attackType = ATTACK_RUN_AWAY;
                                    if (prevAttackType == ATTACK_RUN_AWAY)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_RUN_AWAY;
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The same limiter for when the previous move was not idle. Here the draw
                        // may also pick idle, which leaves the repeat count untouched.
                        if ((duplicateAttacks >= 3) && (prevAttackType == ATTACK_SORCEROR_WARP))
                        {
                            if (Rand.CoinToss(1f))
                            {
                                attackType = ATTACK_SLASH;
                                prevAttackType = ATTACK_SLASH;
                                duplicateAttacks = 1;
                            }
                            else
                            {
                                attackType = ATTACK_IDLE;
                            }
                        }
                        else if ((duplicateAttacks >= 2) && (prevAttackType == ATTACK_RUN_AWAY))
                        {
                            if (Rand.CoinToss(.5f))
                            {
                                attackType = ATTACK_SLASH;
                                prevAttackType = ATTACK_SLASH;
                                duplicateAttacks = 1;
                            }
                            else
                            {
                                attackType = ATTACK_SORCEROR_WARP;
                                prevAttackType = ATTACK_SORCEROR_WARP;
                                duplicateAttacks = 1;
                            }
                        }
                        else if ((duplicateAttacks >= 2) && (prevAttackType == ATTACK_SLASH))
                        {
                            if (Rand.CoinToss(1f))
                            {
                                attackType = ATTACK_RUN_AWAY;
                                prevAttackType = ATTACK_RUN_AWAY;
                                duplicateAttacks = 1;
                            }
                            else
                            {
                                attackType = ATTACK_SORCEROR_WARP;
                                prevAttackType = ATTACK_SORCEROR_WARP;
                                duplicateAttacks = 1;
                            }
                        }
                        else
                        {
                            int actionVal = Rand.GetRandomInt(0, 4);

                            switch (actionVal)
                            {
                                case 0:
                                    attackType = ATTACK_SORCEROR_WARP;
                                    if (prevAttackType == ATTACK_SORCEROR_WARP)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_SORCEROR_WARP;
                                    }
                                    break;
                                case 1:
                                    attackType = ATTACK_SLASH;
                                    if (prevAttackType == ATTACK_SLASH)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_SLASH;
                                    }
                                    break;
                                case 2:
                                    attackType = ATTACK_RUN_AWAY;
                                    if (prevAttackType == ATTACK_RUN_AWAY)
                                        duplicateAttacks++;
                                    else
                                    {
                                        duplicateAttacks = 1;
                                        prevAttackType = ATTACK_RUN_AWAY;
                                    }
                                    break;
                                case 3:
                                    attackType = ATTACK_IDLE;
                                    break;
                            }
                        }
                    }
                break;

                case ATTACK_HOVER_RIGHT_SPECIAL:
                    // After running away it uses strong for 0.5 to 40 units. After idling it
                    // slashes. Otherwise it picks one of four moves for 0.5 to 2 units.
                    if (attackType == ATTACK_RUN_AWAY)
                    {
                        attackType = ATTACK_STRONG;
                        attackFrame = Rand.GetRandomFloat(.5f, 40f);
                    }
                    else if (attackType == ATTACK_IDLE)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(.5f, 2);
                    }
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 4);

                        switch (testVal)
                        {
                            case 0:
                                attackType = ATTACK_SLASH;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                            case 1:
                                attackType = ATTACK_STRONG;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                            case 2:
                                attackType = ATTACK_SPECIAL;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                            case 3:
                                attackType = ATTACK_RUN_AWAY;
                                attackFrame = Rand.GetRandomFloat(.5f, 2);
                                break;
                        }
                    }
                break;

                case ATTACK_BE_A_CROW:
                    testVal = Rand.GetRandomInt(0, 2);

                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_HOVER_LEFT_SLASH;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            // The crow picks a diagonal slash from either side. The offsets are
                            // 100 to 400 units sideways and 100 to 400 higher.
                            hoverTarg = tLoc + Rand.GetRandomVec2(-400f, -100f, -400f, -100f);
                            break;
                        case 1:
                            attackType = ATTACK_HOVER_RIGHT_SLASH;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            hoverTarg = tLoc + Rand.GetRandomVec2(100f, 400f, -400f, -100f);
                            break;
                    }
                break;

                case ATTACK_BACKUP:
                    // Picks one of the six hover moves for 2 to 8 units. Each of those rebuilds
                    // hoverTarg from the target every frame.
                    testVal = Rand.GetRandomInt(0, 6);

                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_HOVER_LEFT_SLASH;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 1:
                            attackType = ATTACK_HOVER_RIGHT_SLASH;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 2:
                            attackType = ATTACK_HOVER_LEFT_STRONG;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 3:
                            attackType = ATTACK_HOVER_RIGHT_STRONG;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 4:
                            attackType = ATTACK_HOVER_LEFT_SPECIAL;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 5:
                            attackType = ATTACK_HOVER_RIGHT_SPECIAL;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                    }
                break;

                case ATTACK_TORTURE_TREE_KICK:
                    // Always shields. It takes a spot 100 to 450 units to a random side of the
                    // target and 200 to 250 units higher, for 2 to 3 units.
                    attackType = ATTACK_HOVER_SHIELD;
                    attackFrame = Rand.GetRandomFloat(2f, 3f);
                    hoverTarg = tLoc + new Vector2(Rand.GetRandomFloat(100f, 450f) * (Rand.CoinToss(0.5f) ? 1f : -1f), Rand.GetRandomFloat(-250f, -200f));
                break;

                case ATTACK_HOVER_RIGHT_BAT_BITE:
                    int biteVal = Rand.GetRandomInt(0, 6);
                    // The draw is taken before the null check. A null target leaves the old move
                    // in place with attackFrame negative, so the pick repeats next frame.
                    if (targ == null)
                        break;

                    switch (biteVal)
                    {
                        case 0:
                        case 1:
                            hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, Rand.GetRandomFloat(-250f, -200f));
                            attackType = ATTACK_HOVER_FIXED_ATTACK;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 2:
                        case 3:
                            hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f, Rand.GetRandomFloat(-250f, -200f));
                            attackType = ATTACK_HOVER_FIXED_ATTACK;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 4:
                            hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach) * .25f, 0f);
                            attackType = ATTACK_HOVER_FIXED_STRONG;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 5:
                            hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach) * .25f, 0f);
                            attackType = ATTACK_HOVER_FIXED_STRONG;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                    }
                break;

                case ATTACK_HOVER_RIGHT_SPEAR:
                    if (targ == null)
                        break;

                    int targLayer = CharCols.GetLayer(targ.loc + new Vector2(0f, -10f));
                    // Tries a hanging spot up to 500 units to either side and up to 200 higher.
                    // The spot must be on the target's layer, with four probe points clear around
                    // it. Otherwise the monster idles for 0.25 to 0.5 units and tries again.
                    hoverTarg = tLoc + Rand.GetRandomVec2(-500f, 500f, -200f, 0f);
                    if (CharCols.GetLayer(hoverTarg + new Vector2(0f, -10f)) == targLayer
                        && !CharCols.TestCol(hoverTarg + new Vector2(-16f, 20f), false, 0)
                        && !CharCols.TestCol(hoverTarg + new Vector2(16f, 20f), false, 0)
                        && !CharCols.TestCol(hoverTarg + new Vector2(-16f, -80f), false, 0)
                        && !CharCols.TestCol(hoverTarg + new Vector2(16f, -80f), false, 0))
                    {
                        attackType = ATTACK_HANGING_ATK;
                        attackFrame = Rand.GetRandomFloat(2f, 8f);
                    }
                    else
                    {
                        attackType = ATTACK_IDLE;
                        attackFrame = Rand.GetRandomFloat(0.25f, 0.5f);
                    }
                break;

                case ATTACK_HOVER_FIXED_ATTACK:
                    int fixedVal = Rand.GetRandomInt(0, 6);
                    if (targ == null)
                        break;
                    PickFixedHoverAttack(mDef, tLoc, fixedVal);
                break;

                case ATTACK_HOVER_ESCAPE:
                    int minVal = 0;
                    int maxVal = 6;
                    int gasCount = 0;
                    // With fewer than two "gasface" monsters present, the draw's bounds move to 2
                    // and 4. That drops the cases 0 and 1, which would choose
                    // ATTACK_HOVER_FIXED_ATTACK.
                    for (int i = 0; i < CharMgr.maxChars; i++)
                    {
                        if (CharMgr.character[i].exists && MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].name == "gasface")
                            gasCount++;
                    }
                    if (gasCount < 2)
                    {
                        minVal = 2;
                        maxVal = 4;
                    }
                    int gasVal = Rand.GetRandomInt(minVal, maxVal);
                    if (targ == null)
                        break;
                    PickFixedHoverAttack(mDef, tLoc, gasVal);
                break;

                case ATTACK_HOVER_RIGHT_FLAME:
                    int flankVal = Rand.GetRandomInt(0, 6);
                    if (targ == null)
                        break;

                    // Each pair of cases flanks the target from opposite sides. Each passes the
                    // reverse side as the fallback PickArenaHoverTarg uses when the spot falls
                    // outside the arena.
                    switch (flankVal)
                    {
                        case 0:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_ATTACK,
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach),
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), -50f, 0f);
                            break;
                        case 1:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_ATTACK,
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach),
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), -50f, 0f);
                            break;
                        case 2:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_STRONG,
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach),
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), -250f, -200f);
                            break;
                        case 3:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_STRONG,
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach),
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), -250f, -200f);
                            break;
                        case 4:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_SPECIAL,
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach),
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), -150f, -100f);
                            break;
                        case 5:
                            PickArenaHoverTarg(tLoc, ATTACK_HOVER_FIXED_SPECIAL,
                                MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach),
                                -MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), -150f, -100f);
                            break;
                    }
                break;

                case ATTACK_HOVER_LEFT_SPEAR:
                    int spearVal = Rand.GetRandomInt(0, 6);
                    if (targ == null)
                        break;

                    switch (spearVal)
                    {
                        case 0:
                            hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach), Rand.GetRandomFloat(-50f, 0f));
                            attackType = ATTACK_HOVER_FIXED_ATTACK;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 1:
                            hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach), Rand.GetRandomFloat(-50f, 0f));
                            attackType = ATTACK_HOVER_FIXED_ATTACK;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 2:
                        case 3:
                            // The strong variant hovers over the ground under the target, found
                            // with CharCols.GetGround. It sits a random fraction of strong reach
                            // to either side and 200 to 250 units up.
                            Vector2 groundLoc = tLoc;
                            groundLoc.Y = CharCols.GetGround(groundLoc);
                            hoverTarg = groundLoc + new Vector2(Rand.GetRandomFloat(-1f, 1f) * MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach), Rand.GetRandomFloat(-250f, -200f));
                            attackType = ATTACK_HOVER_FIXED_STRONG;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 4:
                            hoverTarg = tLoc + new Vector2(-MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), 0f);
                            attackType = ATTACK_HOVER_FIXED_SPECIAL;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                        case 5:
                            hoverTarg = tLoc + new Vector2(MonsterEdit.monsters.MonsterDef.GetRange(mDef.specialReach), 0f);
                            attackType = ATTACK_HOVER_FIXED_SPECIAL;
                            attackFrame = Rand.GetRandomFloat(2f, 8f);
                            break;
                    }
                break;

                case ATTACK_SORCEROR_WARP:
                    testVal = Rand.GetRandomInt(0, 6);

                    // Only cases 0 and 1 change the move. Other draws leave attackType and a
                    // negative attackFrame, so the pick repeats next frame.
                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_HOVER_LEFT_SPEAR;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                        break;
                        case 1:
                            attackType = ATTACK_HOVER_RIGHT_SPEAR;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                        break;
                    }
                break;

                case ATTACK_HOVER_RIGHT_STRONG:
                case ATTACK_TORTURED_IDLE:
                case ATTACK_HOVER_LEFT_BAT_BITE:
                    // A bat whose escape flight has timed out removes itself. Otherwise it bites
                    // from a random side or starts a 10-unit escape.
                    if (attackType == ATTACK_HOVER_ESCAPE)
                    {
                        c.exists = false;
                        break;
                    }

                    testVal = Rand.GetRandomInt(0, 3);

                    switch (testVal)
                    {
                        case 0:
                            attackType = ATTACK_HOVER_LEFT_BAT_BITE;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 1:
                            attackType = ATTACK_HOVER_RIGHT_BAT_BITE;
                            attackFrame = Rand.GetRandomFloat(2, 8);
                            break;
                        case 2:
                            attackType = ATTACK_HOVER_ESCAPE;
                            attackFrame = 10f;
                            break;
                    }
                break;

                case ATTACK_SPECIAL:
                    // After running away it idles for 0.5 to 40 units. After a dodge it slashes.
                    // Otherwise it draws among five moves.
                    if (attackType == ATTACK_RUN_AWAY)
                    {
                        attackType = ATTACK_IDLE;
                        attackFrame = Rand.GetRandomFloat(.5f, 40f);
                    }
                    else if (attackType == ATTACK_DODGE_DEFEND)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(.5f, 2);
                    }
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 7);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                                attackType = ATTACK_SLASH;
                                break;
                            case 2:
                                attackType = ATTACK_STRONG;
                                break;
                            case 3:
                                attackType = ATTACK_RUN_AWAY;
                                break;
                            case 4:
                                attackType = ATTACK_DODGE_DEFEND;
                                break;
                            case 5:
                            case 6:
                                attackType = ATTACK_SPECIAL;
                                break;
                        }
                        attackFrame = Rand.GetRandomFloat(.5f, 2);
                    }
                break;

                case ATTACK_HOVER_LEFT_SLASH:
                    // Mostly slash or strong. Case 4 idles for up to 20 units.
                    testVal = Rand.GetRandomInt(0, 5);

                    switch (testVal)
                    {
                        case 0:
                        case 1:
                            attackType = ATTACK_SLASH;
                            attackFrame = Rand.GetRandomFloat(.5f, 2);
                            break;
                        case 2:
                        case 3:
                            attackType = ATTACK_STRONG;
                            attackFrame = Rand.GetRandomFloat(.5f, 2);
                            break;
                        case 4:
                            attackType = ATTACK_IDLE;
                            attackFrame = Rand.GetRandomFloat(.5f, 20);
                            break;
                    }
                break;

                case ATTACK_DEFEND:
                    if (attackType == ATTACK_BIG_DEFEND)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(1, 3);
                    }
                    else
                    {
                        // The raw draw is used as an attack type directly, so it lands among the
                        // first values, from ATTACK_IDLE up to ATTACK_SPECIAL.
                        attackType = Rand.GetRandomInt(0, 6);
                        attackFrame = Rand.GetRandomFloat(1, 3);
                    }
                break;

                case ATTACK_BE_A_HORSE:
                    if (attackType == ATTACK_BIG_DEFEND)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(1, 3);
                    }
                    else
                    {
                        attackType = Rand.GetRandomInt(0, 6);
                        attackFrame = Rand.GetRandomFloat(1, 3);
                        // Same as defend, plus a 10% chance to warp instead.
                        if (Rand.CoinToss(0.1f))
                            attackType = ATTACK_SORCEROR_WARP;
                    }
                break;

                case ATTACK_RUN_AWAY:
                    if (attackType == ATTACK_BIG_DEFEND)
                    {
                        attackType = ATTACK_SLASH;
                        attackFrame = Rand.GetRandomFloat(1, 3);
                    }
                    else
                    {
                        // Like defend, but the draw can also reach ATTACK_RUN_AWAY.
                        attackType = Rand.GetRandomInt(0, 7);
                        attackFrame = Rand.GetRandomFloat(1, 3);
                    }
                break;

                case ATTACK_BIG_DEFEND:
                    // A run-away is always followed by a slash; the attack timer is set to 1 to 3
                    // units either way.
                    if (attackType == ATTACK_RUN_AWAY)
                        attackType = ATTACK_SLASH;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 5);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                                attackType = ATTACK_RUN_AWAY;
                                break;
                            case 2:
                            case 3:
                                attackType = ATTACK_STRONG;
                                break;
                            case 4:
                                attackType = ATTACK_SLASH;
                                break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 3);
                break;

                case ATTACK_HANGING_ATK:
                    if (attackType == ATTACK_RUN_AWAY)
                        attackType = ATTACK_SLASH;
                    else
                    {
                        // Like big defend, with warp added as a possible next move.
                        testVal = Rand.GetRandomInt(0, 7);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                                attackType = ATTACK_RUN_AWAY;
                                break;
                            case 2:
                            case 3:
                                attackType = ATTACK_STRONG;
                                break;
                            case 4:
                                attackType = ATTACK_SLASH;
                                break;
                            case 5:
                            case 6:
                                attackType = ATTACK_SORCEROR_WARP;
                                break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 3);
                break;

                case ATTACK_DODGE_DEFEND:
                    // After a leap it uses strong. Otherwise three of five cases idle and try to
                    // leap; TryLeap turns the idle into a leap when a landing spot and lob are
                    // found.
                    if (attackType == ATTACK_LEAP)
                        attackType = ATTACK_STRONG;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 5);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                            case 2:
                                attackType = ATTACK_IDLE;
                                TryLeap();
                            break;
                            case 3:
                            case 4:
                                attackType = ATTACK_STRONG;
                            break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 3);
                break;

                case ATTACK_HOVER_LAND:
                    // Same leap pattern, with slash and strong sharing the remaining cases.
                    if (attackType == ATTACK_LEAP)
                        attackType = ATTACK_STRONG;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 5);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                            case 2:
                                attackType = ATTACK_IDLE;
                                TryLeap();
                            break;
                            case 3:
                                attackType = ATTACK_SLASH;
                            break;
                            case 4:
                                attackType = ATTACK_STRONG;
                            break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 3);
                break;

                case ATTACK_HOVER_LEFT_FLAME:
                    // After a leap it slashes. Otherwise three of seven cases try a leap, and
                    // slash and strong take two each.
                    if (attackType == ATTACK_LEAP)
                        attackType = ATTACK_SLASH;
                    else
                    {
                        testVal = Rand.GetRandomInt(0, 7);

                        switch (testVal)
                        {
                            case 0:
                            case 1:
                            case 2:
                                attackType = ATTACK_IDLE;
                                TryLeap();
                            break;
                            case 3:
                            case 4:
                                attackType = ATTACK_SLASH;
                            break;
                            case 5:
                            case 6:
                                attackType = ATTACK_STRONG;
                            break;
                        }
                    }
                    attackFrame = Rand.GetRandomFloat(1, 3);
                break;
            }
        }

        /// <summary>
        /// Maps choice 0 to 5 onto left and right positions for fixed attack, strong and special
        /// hovers around tLoc. Attack and strong sit 0 to 50 above tLoc; special sits 200 to 250
        /// above. Any other choice changes nothing.
        /// </summary>
        void PickFixedHoverAttack(MonsterEdit.monsters.MonsterDef mDef, Vector2 tLoc, int choice)
        {
            float attackRange = MonsterEdit.monsters.MonsterDef.GetRange(mDef.attackReach) * .25f;
            float strongRange = MonsterEdit.monsters.MonsterDef.GetRange(mDef.strongReach) * .25f;

            switch (choice)
            {
                case 0:
                    hoverTarg = tLoc + new Vector2(-attackRange, Rand.GetRandomFloat(-50f, 0f));
                    attackType = ATTACK_HOVER_FIXED_ATTACK;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
                case 1:
                    hoverTarg = tLoc + new Vector2(attackRange, Rand.GetRandomFloat(-50f, 0f));
                    attackType = ATTACK_HOVER_FIXED_ATTACK;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
                case 2:
                    hoverTarg = tLoc + new Vector2(-strongRange, Rand.GetRandomFloat(-50f, 0f));
                    attackType = ATTACK_HOVER_FIXED_STRONG;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
                case 3:
                    hoverTarg = tLoc + new Vector2(strongRange, Rand.GetRandomFloat(-50f, 0f));
                    attackType = ATTACK_HOVER_FIXED_STRONG;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
                case 4:
                    hoverTarg = tLoc + new Vector2(-strongRange, Rand.GetRandomFloat(-250f, -200f));
                    attackType = ATTACK_HOVER_FIXED_SPECIAL;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
                case 5:
                    hoverTarg = tLoc + new Vector2(strongRange, Rand.GetRandomFloat(-250f, -200f));
                    attackType = ATTACK_HOVER_FIXED_SPECIAL;
                    attackFrame = Rand.GetRandomFloat(2f, 8f);
                break;
            }
        }

        /// <summary>
        /// Sets a hover move at offsetX from the target. If that point is outside the main
        /// character's active arena, it uses fallbackX when this character is also outside. When
        /// this character is inside, it uses a sixth of offsetX, which pulls the point toward the
        /// target.
        /// </summary>
        void PickArenaHoverTarg(Vector2 tLoc, int type, float offsetX, float fallbackX, float minY, float maxY)
        {
            hoverTarg = tLoc + new Vector2(offsetX, Rand.GetRandomFloat(minY, maxY));
            attackType = type;
            attackFrame = Rand.GetRandomFloat(2f, 8f);
            Vector2 checkLoc = new Vector2(0f, tLoc.Y - 5f) + hoverTarg;
            if (IsOutOfArena(checkLoc) && IsOutOfArena(c.loc))
                hoverTarg = tLoc + new Vector2(fallbackX, Rand.GetRandomFloat(minY, maxY));
            else if (IsOutOfArena(checkLoc) && !IsOutOfArena(c.loc))
                hoverTarg = tLoc + new Vector2(offsetX / 6f, Rand.GetRandomFloat(minY, maxY));
        }

        /// <summary>
        /// Looks for a landing point with GetWarpVec(true), raised by 40. It turns the move into
        /// ATTACK_LEAP only when that point has no -1 component and Trig.GetLobVec returns a vector
        /// with both components nonzero. Otherwise the caller's ATTACK_IDLE stays.
        /// </summary>
        void TryLeap()
        {
            Vector2 leapGoal = c.update.GetWarpVec(true) + new Vector2(0f, -40f);
            if (leapGoal.X > -1f && leapGoal.Y > -1f)
            {
                Vector2 lobVec = Trig.GetLobVec(c.loc, leapGoal, 15f, 50f, 2500f, -2500f, ProjectTower.map.MapMgr.map);
                if (lobVec.X != 0f && lobVec.Y != 0f)
                {
                    leapVec = lobVec;
                    attackType = ATTACK_LEAP;
                    c.update.leapGoal = leapGoal;
                }
            }
        }

        /// <summary>
        /// Sends the bat 2000 units to a random side, from its own position, and up to 1000 higher,
        /// as a 10-unit ATTACK_HOVER_ESCAPE. Callers pass the field c, so the parameter is the same
        /// character.
        /// </summary>
        void BatEscape(Character c)
        {
            hoverTarg.X = c.loc.X + 2000 * (Rand.CoinToss(0.5f) ? 1f : -1f);
            hoverTarg.Y = c.loc.Y + Rand.GetRandomFloat(-1000, 0);
            attackType = ATTACK_HOVER_ESCAPE;
            attackFrame = 10f;
        }

        #endregion

        #region boss-specific area logic

        public static bool IsOutOfArena(Character c)
        {
            return IsOutOfArena(c.loc);
        }

        /// <summary>
        /// True only when the main character is in an active arena and the given point is in a
        /// different one or none. When the main character has no active arena, every point counts
        /// as inside.
        /// </summary>
        public static bool IsOutOfArena(Vector2 vec)
        {
            var mCharVars = ProjectTower.gamestate.GameStateManager.GetMainCharacter();

            int charArenaIdx = ProjectTower.map.MapMgr.map.triggerMgr.GetActiveArenaIdx(mCharVars);
            int checkArenaIdx = ProjectTower.map.MapMgr.map.triggerMgr.GetActiveArenaIdx(vec, true);

            if (charArenaIdx > -1 && checkArenaIdx != charArenaIdx)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
