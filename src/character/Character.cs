/*
 * Holds the state of one actor, player-controlled or AI-driven, and runs its per-frame update,
 * drawing, jumping, aggro spreading and fall checks. The constructor builds helper components that
 * each get a back-reference to this instance, and leaves exists false, so Init must run before the
 * character takes part in Update or Draw. Init reads the MonsterCatalog entry at monsterIdx to
 * reset state, team, animation, HP and NPC equipment. Update scales time, then drives animation,
 * input or AI, the CharUpdate step, cloth, torch and buffs. Other characters, players and
 * platforms are reached by int index through the static managers, and -1 marks "none" throughout.
 */
using System;
using ProjectTower.character.draw;
using ProjectTower.character.update;
using ProjectTower.debug;
using ProjectTower.hud;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.texturesheet;
using LootEdit;
using LootEdit.loot;
using MonsterEdit.monsters;
using ProjectTower.npcs;
using MapEdit;
using ProjectTower.map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.character
{
    /// <summary>
    /// A character slot whose ID is its index in CharMgr.character, as the self-skip in Aggro's
    /// scan shows. Slots are reused: Init overwrites every per-life field, so a new field must also
    /// be reset there or it carries over from the previous occupant.
    /// </summary>
    public class Character
    {
        public const int FACE_LEFT = 0;
        public const int FACE_RIGHT = 1;
        /// <summary>
        /// False until Init succeeds. Update clears it for a boss child whose parent is gone, and
        /// Aggro and Draw skip or drop characters whose flag is false.
        /// </summary>
        public bool exists;
        public bool flagForNPCRemoval;
        public int ID;
        /// <summary>
        /// World position. It is compared with update.lastGroundedLoc by the falling checks and
        /// passed to ScrollManager for screen placement.
        /// </summary>
        public Vector2 loc;
        /// <summary>
        /// Velocity. Negative Y is upward in normal gravity, since SetJump and RunJump store
        /// negative Y for a jump and flip the sign when upside down.
        /// </summary>
        public Vector2 traj;

        public float hoverSpeed;
        public bool hoverSlide;
        public const int STATE_GROUND = 0;
        public const int STATE_AIR = 1;
        public const int STATE_HOVER = 2;

        public int arrowHitCount;
        public int boltHitCount;

        /// <summary>
        /// One of STATE_GROUND, STATE_AIR or STATE_HOVER. Both jump methods set STATE_AIR, and the
        /// falling checks return false while it is STATE_GROUND.
        /// </summary>
        public int state;
        public int face;
        public float dyingFrame;
        public bool aggrod;
        public bool spawnedChild;
        public bool aiming;
        public CharAnim anim;
        public CharScript script;
        public CharTrigs trigs;
        public CharDraw draw;
        public CharKeys keys;
        public CharUpdate update;
        public CharAI charAI;
        public CharRects rects;
        public CharBuffs buffs;
        public CharVox vox;
        public string[] drops;
        public bool ethereal;
        public float etherealFrame;
        public bool floating;
        /// <summary>
        /// Index into MonsterCatalog.catalog. Update, Init and Aggro all read the definition
        /// through it, so it must be valid before the first Update.
        /// </summary>
        public int monsterIdx;
        public float hp;
        public float mp;
        public int team;
        public int sanctuaryIdx;
        public int npcIdx;
        public bool npcFightMode;
        public int npcStyle;
        public int mapIdx;
        /// <summary>
        /// Index of the parent boss character, or -1. A child is never drawn on its own and stops
        /// existing as soon as the parent is dying or gone.
        /// </summary>
        public int bossParentIdx;
        public int bossChildIdx;
        public int bossChildCount;

        public bool removeIfReserve;

        public float poise;
        public float stamina;
        public float staminaHold;

        public const int TEAM_GOOD_GUYS = 0;
        public const int TEAM_BAD_GUYS = 1;
        public const int TEAM_PILGRIM = 2;
        /// <summary>
        /// Index into MapMgr.entityMgr.platform, or -1 when the character is not riding a platform.
        /// Draw moves the character with it, and active pull-down platforms block jumps.
        /// </summary>
        public int platform;

        /// <summary>
        /// Index into PlayerMgr.player, or -1 for an AI character. Update picks input over AI on
        /// this value, and most fall checks only apply when it is set.
        /// </summary>
        public int playerIdx;
        public CharEquipment equipment;
        public CharStats stats;
        /// <summary>
        /// Index of the character being held, or -1. While it is set, Draw draws nothing for this
        /// character.
        /// </summary>
        public int grabbing;
        public int grabbedBy;
        public int grabbingExe;
        public int grabbedByExe;
        public int lastHitBy;
        public string flag;
        public bool boss;
        public float spawnin;
        public int grace;
        public float parryFrame;

        /// <summary>
        /// Returns null for AI characters instead of indexing the player array with -1.
        /// </summary>
        public Player GetPlayer()
        {
            if (playerIdx < 0) return null;
            return PlayerMgr.player[playerIdx];
        }

        /// <summary>
        /// Every helper except CharScript receives this instance, so the helpers can read and write
        /// the fields above. playerIdx starts at -1, so an un-initialised slot counts as AI.
        /// </summary>
        public Character(int ID)
        {
            this.ID = ID;
            exists = false;

            anim = new CharAnim(this);
            script = new CharScript();
            trigs = new CharTrigs(this);
            draw = new CharDraw(this);
            keys = new CharKeys(this);
            update = new CharUpdate(this);
            charAI = new CharAI(this);
            rects = new CharRects(this);
            stats = new CharStats(this);
            equipment = new CharEquipment(this);
            buffs = new CharBuffs(this);
            vox = new CharVox(this);

            playerIdx = -1;
        }

        /// <summary>
        /// Order matters. Input or AI runs before update.Update, so the movement step sees this
        /// frame's keys or decisions. Cloth is refreshed after movement, so its ground line uses
        /// the new loc.
        /// </summary>
        public void Update(float frameTime)
        {
            // While update.slowTime is positive, every component below gets a quarter of the frame
            // time. For example, 0.016 becomes 0.004.
            if (update.slowTime>0) frameTime *= 0.25f;

            anim.Update(frameTime, false);
            vox.Update();
            // Only giant monsters rebuild their rects every frame.
            if (MonsterCatalog.catalog[monsterIdx].giant) rects.Update();
            if (playerIdx > -1)
            {
                Player p = GetPlayer();
                if (p != null)
                {
                    keys.Update(p.gamepadIdx);

                    if (DebugMgr.playthroughActive)
                    {
                        // Any debug direction key stops the recorded playthrough, so manual input
                        // takes over from playback.
                        if (keys.keyDebugLeft ||keys.keyDebugRight||keys.keyDebugUp||keys.keyDebugDown)
                        {
                            DebugMgr.playthrough.playing = false;
                        }
                        if (DebugMgr.playthrough != null)
                        {
                            DebugMgr.playthrough.UpdatePlay(p,this);
                        }
                    }
                }
            }
            else
            {
                charAI.Update();
            }
            if (npcIdx > -1)
            {
                // Boatmen snap onto a nearby platform of type 4 or 5. LengthSquared under
                // 5,000,000 means within about 2,236 units. X is set 100 left of the platform's
                // segLoc, and if several platforms match, the last one in the list wins.
                if (npcIdx == NPCMgr.NPC_BOATMAN || npcIdx == NPCMgr.NPC_RIGHT_BOATMAN)
                {
                    for (int i = 0; i < MapMgr.entityMgr.platformCount; i++)
                    {
                        if (MapMgr.entityMgr.platform[i].type == 4 || MapMgr.entityMgr.platform[i].type == 5)
                        {
                            if ((MapMgr.entityMgr.platform[i].segLoc-loc).LengthSquared()<5000000)
                            {
                                loc.X = MapMgr.entityMgr.platform[i].segLoc.X - 100;
                                platform = i;
                            }
                        }
                    }
                }
            }
            update.Update(frameTime);

            // Cloth collides with a ground line only while the character stands upright on the
            // ground outside the ledge animations. A groundY of 0 is written in every other case.
            if (draw.charCloth!=null)
            {
                if (state == STATE_GROUND)
                {
                    if (!buffs.GetUpsideDown())
                    {
                        if (anim.animName=="ledge" || anim.animName=="ledgeup" ||
                            anim.animName=="mledge" || anim.animName=="mledgeup" ||
                            anim.animName=="lledge")
                        {
                            for (int i = 0; i < draw.charCloth.Length; i++) draw.charCloth[i].groundY = 0;
                        }
                        else
                        {
                            for (int i = 0; i < draw.charCloth.Length; i++) draw.charCloth[i].groundY = loc.Y;
                        }
                    }else
                    {
                        for (int i = 0; i < draw.charCloth.Length; i++) draw.charCloth[i].groundY = 0;
                    }
                }else
                {
                    for (int i = 0; i < draw.charCloth.Length; i++) draw.charCloth[i].groundY = 0;
                }
                for (int i = 0; i < draw.charCloth.Length; i++) draw.charCloth[i].Update();
            }

            if (draw.charTorch != null && draw.charTorch.active)
            {
                draw.charTorch.Update();
                // The torch burns only while it exists and is active.
                update.BurnTorch();
            }

            buffs.Update();

            // A boss child is removed when its parent starts dying (dyingFrame > 0) or no longer
            // exists.
            if (bossParentIdx>-1)
            {
                if (CharMgr.character[bossParentIdx].dyingFrame > 0 || !CharMgr.character[bossParentIdx].exists) exists = false;
            }
        }

        public const float GRAVITY = 2500;
        public float hoverAngle;
        public Vector2 origVec;

        /// <summary>
        /// Both values are reset in Init. AddMP lowers spCapDmg toward zero.
        /// </summary>
        public float hpCapDmg;
        public float spCapDmg;

        /// <summary>
        /// The early returns come first. A grabbing character is drawn by nothing here. If the held
        /// character has vanished, grabbing is cleared and the idle animation is set, but drawing
        /// still waits until the next frame.
        /// </summary>
        public void Draw(bool dyingBossMode)
        {
            if (grabbing>-1)
            {
                if (!CharMgr.character[grabbing].exists)
                {
                    grabbing = -1; anim.SetAnimation("idle");
                }
                return;
            }
            if (bossParentIdx>-1) return;
            bool saltChar = PlayerMgr.IsSaltCharacter(this);
            // The platform positions the character as part of Draw, so the carried position is
            // applied before the sprite is placed.
            if (platform>-1) MapMgr.entityMgr.platform[platform].UpdateCharacter(this, loc, MapMgr.map, true);

            // Wisps are drawn both before and after the main sprite, but the tint only before it,
            // and only while spawnin is below 1.
            if (spawnin < 1)
            {
                if (saltChar)
                {
                    rects.DrawSaltWisps();
                    draw.DrawSaltTint(ScrollManager.GetScreenLoc(loc + new Vector2(0, -2), 0), ScrollManager.cannedDepth[0] * 1.0f);
                }
            }
            draw.Draw(ScrollManager.GetScreenLoc(loc, 0), ScrollManager.cannedDepth[0] * 1.0f, dyingBossMode);
            if (spawnin < 1)
            {
                if (saltChar)
                {
                    rects.DrawSaltWisps();
                }
            }

            if (aiming)
            {
                // Stick input in lookVec wins over movement input when its squared length passes
                // 0.5. If neither passes, no reticle is drawn.
                Vector2 aimSpot = keys.keyMove;
                Vector2 gamSpot = keys.lookVec;
                if (gamSpot.LengthSquared() > 0.5f)
                {
                    aimSpot = gamSpot;
                }
                if (aimSpot.LengthSquared() > 0.5f)
                {
                    // The aim origin sits 70 units above loc, or 70 below it when upside down.
                    Vector2 aimPoint = loc + new Vector2(0, (buffs.GetUpsideDown()?-1:1) * -70);
                    aimSpot.Normalize();
                    // The angle is clamped to at most 1.1 radians from horizontal in whichever
                    // quadrant it falls, so the reticle never points near straight up or down. For
                    // example, 1.5 is below π/2 and becomes 1.1, and 4.5 is below 3π/2 but above
                    // π+1.1, so it becomes about 4.24.
                    float aimad = Trig.GetAngle(aimSpot, Vector2.Zero);
                    if (aimad < MathHelper.Pi / 2)
                    {
                        if (aimad > 1.1f) aimad = 1.1f;
                    }
                    else if (aimad < MathHelper.Pi)
                    {
                        if (aimad < MathHelper.Pi - 1.1f) aimad = MathHelper.Pi - 1.1f;
                    }
                    else if (aimad < 3 * MathHelper.Pi / 2)
                    {
                        if (aimad > MathHelper.Pi + 1.1f) aimad = MathHelper.Pi + 1.1f;
                    }
                    else if (aimad < 2 * MathHelper.Pi - 1.1f)
                    {
                        aimad = 2 * MathHelper.Pi - 1.1f;
                    }

                    aimSpot = new Vector2((float)(Math.Cos(aimad)), (float)(Math.Sin(aimad)));

                    // Five markers are drawn at 80, 120, 160, 200 and 240 units along the aim. The
                    // first four use alpha 0.25 at half depth, and the last uses 0.6 at full
                    // depth.
                    for (int i = 0; i < 5; i++)
                    {
                        SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(aimPoint + aimSpot * (80 + i * 40), 0),
                            new Rectangle(576, 128, 64, 64),
                            new Color(1, 1, 1, .25f + ((i == 4) ? 0.35f : 0)), Trig.GetAngle(aimSpot, Vector2.Zero), new Vector2(32, 32),
                            ScrollManager.cannedDepth[0] * ((i < 4) ? .5f : 1),
                            SpriteEffects.None, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Standing on an active pull-down platform turns a jump into a land animation and leaves
        /// traj and state unchanged.
        /// </summary>
        internal void SetJump(int p)
        {
            if (platform > -1)
            {
                int pType = MapMgr.entityMgr.platform[platform].type;
                if ((pType==(int)MapDefs.PlatformType.PullDown||
                    pType==(int)MapDefs.PlatformType.PullDownTimed)
                    &&MapMgr.entityMgr.platform[platform].active)
                {
                    anim.SetAnimation("land");
                    return;
                }
            }
            // The jump force p is applied upward, and downward when the character is upside down.
            state = STATE_AIR;
            traj.Y = -p;
            if (buffs.GetUpsideDown()) traj.Y = -traj.Y;
        }

        /// <summary>
        /// An unknown monster name returns without touching any field, so a reused slot keeps its
        /// previous state and exists value.
        /// </summary>
        internal void Init(string monster, Vector2 loc, int face, int playerIdx, int team)
        {
            int monsterIdx = MonsterCatalog.GetIdxFromString(monster);
            if (monsterIdx == -1) return;
            Init(monster, monsterIdx, loc, face, playerIdx, team);
        }

        /// <summary>
        /// Resets per-life state for a new occupant of this slot. playerIdx is stored here, but
        /// equipment.active is cleared, so a player character needs SetPlayerIdx afterwards to turn
        /// equipment back on.
        /// </summary>
        internal void Init(string monster, int monsterIdx, Vector2 loc, int face, int playerIdx, int team)
        {
            this.monsterIdx = monsterIdx;

            arrowHitCount = 0;
            boltHitCount = 0;

            bossParentIdx = -1;
            bossChildIdx = -1;
            bossChildCount = 0;
            spawnedChild = false;
            hpCapDmg = 0;
            spCapDmg = 0;
            removeIfReserve = false;
            parryFrame = 0;

            grace = 0;
            this.loc = loc;
            update.lastGroundedLoc = loc;
            this.face = face;
            update.hpAlpha = 0;
            this.playerIdx = playerIdx;
            flagForNPCRemoval = false;

            exists = true;

            traj = Vector2.Zero;
            this.team = team;

            platform = -1;
            aggrod = false;
            sanctuaryIdx = -1;
            equipment.active = false;
            lastHitBy = -1;
            grabbing = -1;
            grabbedBy = -1;
            grabbingExe = -1;
            grabbedByExe = -1;
            mapIdx = -1;
            boss = false;

            buffs.Reset();

            spawnin = 0;

			origVec = Vector2.Zero;
			hoverAngle = 0;

            // The character starts airborne: idle is set first with both flags, then fly replaces
            // it.
            state = STATE_AIR;
            anim.SetAnimation("idle",true,true);
            anim.SetAnimation("fly");

            dyingFrame = 0;
            
            charAI.Init();

            if (drops != null) drops = null;
            if (flag != null) flag = null;
            MonsterDef def = MonsterCatalog.catalog[monsterIdx];
            npcIdx = -1;
            npcFightMode = false;
            npcStyle = -1;
            // Docile monsters are forced onto the good team and get their NPC index from the
            // definition, whatever team the caller passed.
            if (def.flags == (int)MonsterDef.MonsterFlags.Docile)
            {
                this.team = TEAM_GOOD_GUYS;
                npcIdx = NPCMgr.GetNPCIdx(def);
            }

            draw.specialCosmeticMode = 0;

            draw.texIdx = Textures.GetTextureIdx(def.texture);

            if (draw.charGib!=null) draw.charGib.active = false;
            update.leapGoal = Vector2.Zero;
            // HP is taken from stats after monsterIdx is set. For AI enemies it is computed before
            // equipment.SetForNPC runs further down.
            hp = stats.GetMaxHP();
            poise = def.poise;
            update.showHP = 0;
            update.hpAlpha = 0;
            update.gHP = hp;
            update.hitR = 0;
            update.hitG = 0;
            update.hitB = 0;
            update.hitP = 0;
            update.downedCount = 0;
            update.canStomp = false;
            // These checks run in sequence, so a later match replaces an earlier animation. A
            // definition whose AI is Scarab, Snake or Skittish ends up in sleep whatever its type
            // set.
            if (def.type==(int)MonsterDef.MonsterTypes.Chest)
            {
                anim.SetAnimation("chest");
            }
            if (def.type == (int)MonsterDef.MonsterTypes.ETreasurechest)
            {
                anim.SetAnimation("chest");
            }
            if (def.type == (int)MonsterDef.MonsterTypes.Trap)
            {
                anim.SetAnimation("trap");
            }
            if (def.type==(int)MonsterDef.MonsterTypes.PTrap||
                def.type==(int)MonsterDef.MonsterTypes.HTrap)
            {
                anim.SetAnimation("trap");
            }
            if (def.type==(int)MonsterDef.MonsterTypes.Vendor)
            {
                anim.SetAnimation("open");
            }
            // Sleeping monsters stay asleep until Aggro plays wake for them.
            if (def.ai == (int)MonsterDef.MonsterAI.Scarab||
                def.ai == (int)MonsterDef.MonsterAI.Snake||
                def.ai == (int)MonsterDef.MonsterAI.Skittish)
            {
                anim.SetAnimation("sleep");
            }

            if (def.type==(int)MonsterDef.MonsterTypes.Enemy&&playerIdx<0)
            {
                equipment.SetForNPC(def);
            }

            if (anim.rope!=null)
            {
                anim.rope = null;
            }

            // GetHeight runs last, after the animation and equipment for this monster are set.
            rects.GetHeight();
        }

        /// <summary>
        /// Same pull-down platform guard as SetJump, but nothing else happens: no animation and no
        /// state change.
        /// </summary>
        internal void RunJump()
        {
            if (platform > -1)
            {
                int pType = MapMgr.entityMgr.platform[platform].type;
                if ((pType == (int)MapDefs.PlatformType.PullDown ||
                    pType == (int)MapDefs.PlatformType.PullDownTimed)
                    && MapMgr.entityMgr.platform[platform].active)
                    return;
            }

            float runSpeed = update.GetRunSpeed();
            // Run speed is raised to at least 380, and the jump starts at 850 upward.
            if (runSpeed<380) runSpeed = 380;
            traj.Y = -850;
            // A player whose point 10 units above loc has collision value 15 gets a weaker jump.
            // Speed becomes 110, which always applies because speed is already at least 380, and
            // lift becomes 700.
            if (playerIdx > -1 && 
                CharCols.GetCol(loc + new Vector2(0, -10))==15)
            {
                if (runSpeed > 110)
                {
                    runSpeed = 110;
                }
                traj.Y = -700;
            }
            // Horizontal speed is only set while a run key is held. Otherwise traj.X keeps its
            // current value.
            if (keys.keyRightRun||keys.keyLeftRun)
            {
                traj.X = (keys.keyRightRun ? 1 : -1) * runSpeed;
            }
            state = STATE_AIR;
            if (buffs.GetUpsideDown()) traj.Y = -traj.Y;

            // An AI with a target replaces the whole trajectory with a lob toward it. This also
            // discards the upside-down flip applied just above.
            if (playerIdx < 0 && charAI.targetIdx > -1)
            {
                Vector2 vec=Trig.GetLobVec(loc, CharMgr.character[charAI.targetIdx].loc, 10, 100, 2500, -850);
                traj = vec;
            }
            // Leaving a platform clears the link and sets update.dropFrame to 0.25.
            if (platform > -1)
            {
                platform = -1;
                update.dropFrame = 0.25f;
            }
        }

        /// <summary>
        /// Runs once per life, gated by aggrod. A direct hit passes false, and neighbours called
        /// from the spread loop get true.
        /// </summary>
        internal void Aggro(bool aggrodByFriend)
        {
            if (!aggrod)
            {
                int monsterType = MonsterCatalog.catalog[monsterIdx].ai;
                // A Skittish monster ignores alerts from friends. When hit directly it wakes,
                // starts hunting and returns at once, so it never alerts its neighbours.
                if (monsterType==(int)MonsterDef.MonsterAI.Skittish)
                {
                    if (aggrodByFriend) return;
                    else
                    {
                        anim.SetAnimation("wake");
                        state = STATE_AIR;
                        traj = Vector2.Zero;
                        charAI.alertMode = 2;
                        charAI.alertFrame = 10;
                        charAI.findFrame = -1;
                        charAI.FindNewTarg(MonsterCatalog.catalog[monsterIdx]);
                        charAI.attackFrame = -1;
                        charAI.job = CharAI.JOB_HUNT;
                        charAI.jobFrame = -1;
                        aggrod = true;
                        return;
                    }
                }
                else if (monsterType==(int)MonsterDef.MonsterAI.Scarab||
                    monsterType==(int)MonsterDef.MonsterAI.Snake)
                {
                    anim.SetAnimation("wake");
                    charAI.alertMode = 2;
                    charAI.alertFrame = 10;
                    charAI.findFrame = -1;
                    charAI.FindNewTarg(MonsterCatalog.catalog[monsterIdx]);
                    charAI.attackFrame = -1;
                    charAI.job = CharAI.JOB_HUNT;
                    charAI.jobFrame = -1;
                }
                // While the main player is interacting with an NPC, aggrod stays false and the
                // loop below skips every neighbour, so nothing spreads.
                if(!PlayerMgr.GetMainPlayer().IsInteractingWithNPC())aggrod = true;
                charAI.timeSinceAttack = 0;
                int layer = CharCols.GetLayer(loc);
                // Alerts AI teammates that are not chests, vendors or traps. They must be within
                // 400 units horizontally and 200 vertically, on the same collision layer, and
                // visible along a line between points 60 units above each. Each alerted teammate
                // repeats the scan, but its own aggrod flag stops it from alerting twice.
                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (i == ID) continue;
                    if (!CharMgr.character[i].exists) continue;
                    // monsterType is reused here to hold the catalog type, not the AI value it
                    // held above.
                    monsterType = MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type;
                    if (monsterType==(int)MonsterDef.MonsterTypes.Chest||
                        monsterType==(int)MonsterDef.MonsterTypes.Vendor||
                        monsterType==(int)MonsterDef.MonsterTypes.Trap||
                        monsterType==(int)MonsterDef.MonsterTypes.PTrap||
                        monsterType==(int)MonsterDef.MonsterTypes.HTrap) continue;

                    if (CharMgr.character[i].team != this.team) continue;
                    if (CharMgr.character[i].playerIdx > -1) continue;
                    Vector2 dist = (CharMgr.character[i].loc - loc);
                    if (dist.X >= 400 || dist.X <= -400) continue;
                    if (dist.Y >= 200 || dist.Y <= -200) continue;
                    if (CharCols.GetLayer(CharMgr.character[i].loc) != layer) continue;

                    if (!charAI.CheckLineOfSight(loc + new Vector2(0, -60), CharMgr.character[i].loc + new Vector2(0, -60))) continue;
                    if(PlayerMgr.GetMainPlayer().IsInteractingWithNPC())continue;
                    CharMgr.character[i].Aggro(true);
                }
            }
        }

        /// <summary>
        /// Links both ways, so PlayerMgr.player[p].charIdx points back at this slot, and enables
        /// equipment. p must be a valid player index.
        /// </summary>
        internal void SetPlayerIdx(int p)
        {
            playerIdx = p;
            PlayerMgr.player[p].charIdx = ID;
            equipment.active = true;
        }

        internal void UseItem()
        {
            Player p = GetPlayer();
            if (p != null) p.FireUseItem(this);
        }

        /// <summary>
        /// Capped at stats.GetMaxHP(). Negative amounts are not floored here.
        /// </summary>
        internal void AddHP(float p)
        {
            hp += p;
            if (hp > stats.GetMaxHP()) hp = stats.GetMaxHP();
        }
        /// <summary>
        /// Restores by reducing spCapDmg, floored at 0. The mp field is not changed.
        /// </summary>
        internal void AddMP(float p)
        {
            spCapDmg -= p;
            if (spCapDmg < 0) spCapDmg = 0;
        }

        /// <summary>
        /// Capped at stats.GetMaxSP().
        /// </summary>
        internal void AddSP(float p)
        {
            stamina += p;
            if (stamina > stats.GetMaxSP()) stamina = stats.GetMaxSP();
        }

        /// <summary>
        /// Only player characters collect salt. For AI characters the call does nothing.
        /// </summary>
        internal void AddSalt(int salt)
        {
            Player p = GetPlayer();
            if (p != null) p.AddSalt(salt,1);
        }

        public const float CHAR_FALLING_PAIN = 600;
        public const float CHAR_FALLING_MAJOR_PAIN = 900;
        public const float CHAR_FALLING_NEAR_DEATH = 1200;
        public const float CHAR_FALLING_DEATH = 1500;

        /// <summary>
        /// Thresholds are measured from update.lastGroundedLoc and apply to airborne player
        /// characters only. They grow from 300 (FallingTooFar), to 720 (FallingPain), to 1080
        /// (FallingMajorPain), to 1440 here, which also requires not being on an active platform.
        /// For example, with last ground Y = 1000, death comes at Y ≥ 2440, or at Y ≤ -440 when
        /// upside down.
        /// </summary>
        internal bool FallingDeath()
        {
            if (playerIdx < 0 || state == STATE_GROUND) return false;
            bool platformActive = platform > -1 ? MapMgr.entityMgr.platform[platform].active : false;
            if (buffs.GetUpsideDown())
            {
                return (!platformActive) && loc.Y <= (update.lastGroundedLoc.Y - 16 * 90);
            }
            return (!platformActive) && loc.Y >= (update.lastGroundedLoc.Y + 16 * 90);
        }

        /// <summary>
        /// The AI variant applies to any character. It ignores the upside-down state and platforms,
        /// and skips the leap animation. It uses the same 1440-unit drop, measured downward only.
        /// </summary>
        internal bool FallingMonsterDeath()
        {
            if (state == STATE_GROUND) return false;
            if (anim.animName == "leap") return false;
            return (loc.Y >= (update.lastGroundedLoc.Y + 16 * 90));
        }

        internal bool FallingTooFar()
        {
            if (playerIdx < 0 || state == STATE_GROUND) return false;
            if (buffs.GetUpsideDown())
            {
                return loc.Y < (update.lastGroundedLoc.Y - 300);
            }
            return loc.Y > (update.lastGroundedLoc.Y + 300);
        }

        internal bool FallingPain()
        {
            if (playerIdx < 0 || state == STATE_GROUND) return false;
            if (buffs.GetUpsideDown())
            {
                return loc.Y < (update.lastGroundedLoc.Y - 8 * 90);
            }
            return loc.Y > (update.lastGroundedLoc.Y + 8 * 90);
        }

        internal bool FallingMajorPain()
        {
            if (playerIdx < 0 || state == STATE_GROUND) return false;
            if (buffs.GetUpsideDown())
            {
                return loc.Y < (update.lastGroundedLoc.Y - 12 * 90);
            }
            return loc.Y > (update.lastGroundedLoc.Y + 12 * 90);
        }

        /// <summary>
        /// The parry window starts at 0.2 and is changed by a category-1 item in offhand slot 1. A
        /// shield sets it to 0.3. A blockade plays shieldsmash with a window of 0. The
        /// ExcaliburShield flag is checked after the type, so it gives 0.3 even over a blockade.
        /// </summary>
        internal void Parry()
        {
            anim.SetAnimation("parry");
            parryFrame = 0.2f;
            if (equipment.loadout[equipment.loadoutIdx, 1].catalogIdx > -1 &&
                equipment.loadout[equipment.loadoutIdx, 1].category == 1)
            {
                // Any exception from the catalog lookup is swallowed. Values assigned before the
                // throw are kept.
                try
                {
                    LootDef ld = LootCatalog.category[1].loot[equipment.loadout[equipment.loadoutIdx, 1].catalogIdx];
                    switch (ld.type)
                    {
                        case (int)LootDef.LootTypes.Shield:
                            parryFrame = 0.3f;
                            break;
                        case (int)LootDef.LootTypes.Blockade:
                            anim.SetAnimation("shieldsmash");
                            parryFrame = 0;
                            break;
                    }
                    if (ld.flags == (int)LootDef.ItemFlags.ExcaliburShield)
                    {
                        parryFrame = 0.3f;
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Decides by animation name alone. Any animation not in this list, including new attack
        /// names, counts as not attacking.
        /// </summary>
        internal bool IsAttacking()
        {
            switch (anim.animName)
            {
                case "attack":
                case "strong":
                case "dattack":
                case "dstrong":
                case "mattack":
                case "mstrong":
                case "eattack":
                case "estrong":
                case "xattack":
                case "xstrong":
                case "gattack":
                case "gstrong":
                case "battack":
                case "sattack":
                case "pattack":
                case "pstrong":
                case "hattack":
                case "hstrong":
                case "rattack":
                case "rstrong":
                case "aattack":
                case "astrong":
                case "dmattack":
                case "dmstrong":
                case "edattack":
                case "xdattack":
                case "gdattack":
                case "pdattack":
                case "hdattack":
                case "destrong":
                case "dxstrong":
                case "dgstrong":
                case "dpstrong":
                case "dhstrong":
                case "drattack":
                case "drstrong":
                case "daattack":
                case "dastrong":
                case "fbatk":
                case "sfatk":
                    return true;
            }
            return false;
        }

        public bool GetMainhandWeapon(out LootDef lootDef)
        {
            lootDef = null;
            // Accepts slot 0 only with an index that fits the category-0 table and is below 128,
            // and only when the slot's category is not 4.
            if (equipment.loadout[equipment.loadoutIdx, 0].catalogIdx > -1 && equipment.loadout[equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length && equipment.loadout[equipment.loadoutIdx, 0].catalogIdx < 128 && equipment.loadout[equipment.loadoutIdx, 0].category != 4)
            {
                lootDef = LootCatalog.category[0].loot[equipment.loadout[equipment.loadoutIdx, 0].catalogIdx];
                return true;
            }
            return false;
        }

        public bool GetOffhandWeapon(out LootDef lootDef)
        {
            lootDef = null;
            // In slot 1, values above 128 encode a category-0 weapon offset by 128, and the slot
            // must also have an inventory index. For example, 131 returns category 0 loot[3].
            if (equipment.loadout[equipment.loadoutIdx, 1].catalogIdx > 128 && equipment.loadout[equipment.loadoutIdx, 1].invIdx > -1)
            {
                lootDef = LootCatalog.category[0].loot[equipment.loadout[equipment.loadoutIdx, 1].catalogIdx - 128];
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for a Pistolshot particle from a Blunderbuss in the main hand while no weapon
        /// is encoded in the offhand slot.
        /// </summary>
        public bool CheckGunbladeFlintshot(Particle p)
        {
            if (GetMainhandWeapon(out var mainhand)) 
                if(mainhand.type == (int)LootDef.LootTypes.Blunderbuss)
                    if (p.type == (int)Particle.ParticleTypes.Pistolshot)
                        if (!GetOffhandWeapon(out var offhand))
                        {
                            return true;
                        }
            return false;
        }
    }
}
