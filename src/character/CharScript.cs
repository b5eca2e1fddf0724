/*
 * Runs the scripted commands stored on animation keyframes and turns buffered player or AI input
 * into jumps between animation frames. DoScript walks a keyframe's command list and applies each
 * command to the character. Commands can move or launch the character, swap animations, play
 * sounds, spawn particles, settle grabs, or open "goto" windows by writing a target frame index
 * into the gotos table. UpdateGotos reads the character's keys on each call and records the most
 * recent meaningful press in lastKey. When the gotos slot for that key is open, it jumps the
 * animation there through c.anim.Gotoframe; otherwise the open windows decide whether rolls,
 * blocks, jumps and off-hand shots may cancel the current animation. ClearGotos closes every
 * window again, and script command 9 calls it, so keyframes open and close cancel windows in the
 * order the animation reaches them.
 */
using System;
using Microsoft.Xna.Framework;

using ProjectTower.particles;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.sanctuary;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.hit;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.gameservices.messages;

namespace ProjectTower.character
{
    /// <summary>
    /// Per-character script state shared by DoScript and UpdateGotos. DoScript writes frame indices
    /// into gotos and sets mashThreshGoto, rollGotoFrame and chargeMode; UpdateGotos consumes them
    /// together with the buffered lastKey.
    /// </summary>
    public class CharScript
    {
        /// <summary>
        /// Each GOTOKEY constant is both a value for lastKey and an index into gotos. GOTOKEY_NONE
        /// (0) means no key has been recorded, and TOTAL_GOTOS (15) sizes the array so that every
        /// key from 0 through 14 has its own slot.
        /// </summary>
        public const int GOTOKEY_NONE = 0;
        public const int GOTOKEY_ATTACK = 1;
        public const int GOTOKEY_UPPER = 2;
        public const int GOTOKEY_LOWER = 3;
        public const int GOTOKEY_STRONG = 4;
        public const int GOTOKEY_STRONGUPPER = 5;
        public const int GOTOKEY_STRONGLOWER = 6;
        public const int GOTOKEY_ITEM = 7;
        public const int GOTOKEY_STRONGLIGHT = 8;
        public const int GOTOKEY_SECLOWER = 9;
        public const int GOTOKEY_GRAB = 10;
        public const int GOTOKEY_CHARGE = 11;
        public const int GOTOKEY_RELEASE = 12;
        public const int GOTOKEY_JUMP = 13;
        public const int GOTOKEY_OFF = 14;
        public const int TOTAL_GOTOS = 15;
        /// <summary>
        /// Frame index that the animation jumps to when the matching key is pressed, or -1 when
        /// that window is closed. Every test in this class uses "&gt; -1" or "!= -1", so 0 is a
        /// valid, open target. For GOTOKEY_CHARGE, UpdateGotos checks only whether the slot is open
        /// and jumps to c.anim.key + 1 instead of the stored value.
        /// </summary>
        public int[] gotos;
        /// <summary>
        /// Last key recognised by UpdateGotos. Only ClearGotos resets it to GOTOKEY_NONE, so a
        /// press made before a window opens stays buffered and fires once DoScript later opens the
        /// matching slot.
        /// </summary>
        public int lastKey;
        /// <summary>
        /// Set by script command 62 while grounded. While it is true, UpdateGotos either turns a
        /// jump press into an idle-plus-pending-jump or hands attack checking to
        /// c.update.animUpdate.CheckAttack.
        /// </summary>
        public bool rollGotoFrame;
        /// <summary>
        /// Frame reached when the grabbing character mashes enough attack presses; -1 disables the
        /// check. Script command 102 sets it, and UpdateGotos sets it back to -1 once it has fired.
        /// </summary>
        public int mashThreshGoto;
        /// <summary>
        /// Counts attack or strong presses by the grabbing character while mashThreshGoto is armed.
        /// Only ClearGotos resets it.
        /// </summary>
        public int mashCount;
        public int magicAutoCount;
        public const int CHARGE_NONE = 0;
        public const int CHARGE_ATK = 1;
        public const int CHARGE_STRONG = 2;
        /// <summary>
        /// Set to CHARGE_ATK or CHARGE_STRONG by script commands 70 and 71.
        /// </summary>
        public int chargeMode;
        public float chargeVal;
        /// <summary>
        /// Every slot starts at -1 rather than the default 0, because 0 would count as an open
        /// window pointing at frame 0.
        /// </summary>
        public CharScript()
        {
            this.gotos = new int[TOTAL_GOTOS];
            for (int i = 0; i < this.gotos.Length; i++)
            {
                this.gotos[i] = -1;
            }
            this.mashThreshGoto = -1;
        }
        /// <summary>
        /// Handles goto input for one character. It first ranks the current key presses into
        /// lastKey, with later checks taking priority. If the slot for that key is open, it tries
        /// the jump and returns; otherwise it goes on to mashing, the roll-goto routing, and the
        /// cancel rules that apply while any window is open.
        /// </summary>
        public void UpdateGotos(Character c, CharKeys charKeys)
        {
            // Each following check can overwrite lastKey, so the later blocks win. For example,
            // attack pressed together with jump ends as GOTOKEY_JUMP, and a charge or release
            // window overrides everything else.
            if (charKeys.keyAttack == true)
            {
                this.lastKey = GOTOKEY_ATTACK;
            }
            // An item press counts only when item use is allowed, the used consumable slot is
            // inside the consumable array, no inventory picker index is active, the slot refers to
            // a catalog entry and an inventory index, and the selected slot equals the used slot.
            if (charKeys.keyItem == true && c.update.canKeyItem == true && c.equipment.useConsumable > -1 && c.equipment.useConsumable < c.equipment.consumable.Length &&
                c.equipment.usePickerConsumableInvIdx < 0 && c.equipment.consumable[c.equipment.useConsumable].catalogIdx > -1 &&
                c.equipment.consumable[c.equipment.useConsumable].invIdx > -1 && c.equipment.selConsumable == c.equipment.useConsumable)
            {
                // Player characters also need a non-null inventory stack with a count above zero.
                // Characters without a player index skip the stack check entirely.
                if (c.playerIdx > -1)
                {
                    Player player = PlayerMgr.player[c.playerIdx];
                    if (player.playerInv.inventory[c.equipment.consumable[c.equipment.useConsumable].invIdx] != null &&
                        player.playerInv.inventory[c.equipment.consumable[c.equipment.useConsumable].invIdx].count > 0)
                    {
                        this.lastKey = GOTOKEY_ITEM;
                    }
                }
                else
                {
                    this.lastKey = GOTOKEY_ITEM;
                }
            }
            // Attack with a vertical direction held replaces the plain attack key. Because the up
            // check comes second, holding both directions records GOTOKEY_LOWER.
            if (charKeys.keyAttack == true && charKeys.keyDown == true)
            {
                this.lastKey = GOTOKEY_UPPER;
            }
            if (charKeys.keyAttack == true && charKeys.keyUp == true)
            {
                this.lastKey = GOTOKEY_LOWER;
            }
            // A strong press becomes GOTOKEY_STRONGLIGHT for weight classes 0 and 1. The block
            // starting at 154 falls back to GOTOKEY_STRONG when only the strong window is open.
            if (charKeys.keyStrong == true)
            {
                this.lastKey = GOTOKEY_STRONG;
                int weightClass = c.stats.GetWeightClass();
                if (weightClass >= 0 && weightClass <= 1)
                {
                    this.lastKey = GOTOKEY_STRONGLIGHT;
                }
            }
            if (charKeys.keyOff == true)
            {
                this.lastKey = GOTOKEY_OFF;
            }
            if (charKeys.keyJump == true)
            {
                this.lastKey = GOTOKEY_JUMP;
            }
            // The special key records a plain strong press unless HasSwordShieldLoadout reports
            // true. It does not apply the weight-class substitution used at 88.
            if (charKeys.keySpecial == true && c.equipment.HasSwordShieldLoadout() == false)
            {
                this.lastKey = GOTOKEY_STRONG;
            }
            // With a charge window open, letting go of the X hold selects the charge key. The
            // charge is triggered by releasing the button, not by pressing it.
            if (this.gotos[GOTOKEY_CHARGE] > -1 && charKeys.keyHoldX == false)
            {
                this.lastKey = GOTOKEY_CHARGE;
            }
            // The release window fires only when X hold, B hold and block are all released, so
            // holding any of the three keeps the current animation going.
            if (this.gotos[GOTOKEY_RELEASE] > -1 && charKeys.keyHoldX == false && charKeys.keyHoldB == false && charKeys.keyBlock == false)
            {
                this.lastKey = GOTOKEY_RELEASE;
            }
            // While a charge window is open, c.update.chargeVal grows by the frame time on each
            // call and is capped at 1. For example, with a frame time of 0.016 the cap is reached
            // after about 63 calls. Script commands 4 and 58 later scale their push by this value.
            if (this.gotos[GOTOKEY_CHARGE] > -1)
            {
                c.update.chargeVal += Game1.frameTime;
                if (c.update.chargeVal > 1f)
                {
                    c.update.chargeVal = 1f;
                }
            }
            // True when any slot other than GOTOKEY_STRONGLIGHT is open. A lone strong-light
            // window does not enable the roll, block, jump or off-hand cancels further down.
            bool allcancelable = false;
            for (int i = 0; i < this.gotos.Length; i++)
            {
                if (this.gotos[i] > -1)
                {
                    if (i != GOTOKEY_STRONGLIGHT)
                    {
                        allcancelable = true;
                    }
                }
            }
            // For players holding a release window during one of the four listed animations, an
            // extra frameTime * 50 is added to the animation frame. This happens only when the
            // item in loadout column lastAttackIdx + 1 maps to a category-5 catalog entry whose
            // flags lie between 28 and 30 inclusive.
            if (this.gotos[GOTOKEY_RELEASE] > -1 && c.playerIdx > -1)
            {
                if (c.anim.animName == "wand" || c.anim.animName == "fwand" ||
                    c.anim.animName == "sattack" || c.anim.animName == "sfatk")
                {
                    // Loadout column 0 is read elsewhere as the main weapon, so lastAttackIdx 0
                    // selects column 1 and lastAttackIdx 1 selects column 2. The bounds check
                    // before the catalog lookup guards the category-5 array.
                    int catIdx = c.equipment.loadout[c.equipment.loadoutIdx, c.update.lastAttackIdx + 1].catalogIdx;
                    if (catIdx > -1 && catIdx < LootEdit.loot.LootCatalog.category[5].loot.Length)
                    {
                        int flags = LootEdit.loot.LootCatalog.category[5].loot[catIdx].flags;
                        if (flags >= 28 && flags <= 30)
                        {
                            c.anim.frame += Game1.frameTime * 50f;
                        }
                    }
                }
            }
            if (this.lastKey != GOTOKEY_NONE)
            {
                // A strong-light press is downgraded to plain strong when the animation opened
                // only the strong window. This lets light characters still use animations that
                // never define a strong-light target.
                if (this.lastKey == GOTOKEY_STRONGLIGHT)
                {
                    if (this.gotos[GOTOKEY_STRONG] != -1 && this.gotos[GOTOKEY_STRONGLIGHT] == -1)
                    {
                        this.lastKey = GOTOKEY_STRONG;
                    }
                }
                if (this.gotos[this.lastKey] > -1)
                {
                    // canGoto blocks the jump for certain two-handed loadouts. loadoutErr starts
                    // true and is cleared only by the off-hand denial at 208; it decides whether
                    // the method returns early at 287.
                    bool canGoto = true;
                    bool loadoutErr = true;
                    if (this.lastKey == GOTOKEY_STRONG || this.lastKey == GOTOKEY_STRONGUPPER || this.lastKey == GOTOKEY_STRONGLOWER || this.lastKey == GOTOKEY_STRONGLIGHT)
                    {
                        // Applies only to strong-type keys when the main weapon's catalog type is
                        // 18 and the current loadout is two-handed. If column 1 holds a category-4
                        // item with an inventory index, CanAttack(1) decides; otherwise the jump
                        // is allowed only from the "dlattack" animation.
                        if (c.equipment.active == true)
                        {
                            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length &&
                                LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type == 18 && c.equipment.twoHanded[c.equipment.loadoutIdx] == true)
                            {
                                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 4 &&
                                    c.equipment.loadout[c.equipment.loadoutIdx, 1].invIdx > -1)
                                {
                                    if (c.equipment.CanAttack(1) == false)
                                    {
                                        canGoto = false;
                                    }
                                }
                                else
                                {
                                    if (c.anim.animName != "dlattack")
                                    {
                                        canGoto = false;
                                    }
                                }
                            }
                            // In enhanced game mode, a strong press with down held during "punch"
                            // switches light characters (weight class 0 or 1) to "fistkickflip"
                            // before the frame jump below runs.
                            if (GameModeMgr.IsGameEnhanced() == true)
                            {
                                if (c.anim.animName == "punch" && charKeys.keyDown == true)
                                {
                                    int weightClass = c.stats.GetWeightClass();
                                    if (weightClass == 0 || weightClass == 1)
                                    {
                                        c.anim.SetAnimation("fistkickflip");
                                    }
                                }
                            }
                        }
                    }
                    if (canGoto == true)
                    {
                        // Negative stamina blocks attack, upper, lower, off-hand, strong and
                        // strong-light jumps. Item, charge, release, jump, strong-upper and
                        // strong-lower jumps are still allowed.
                        if (!((this.lastKey == GOTOKEY_ATTACK || this.lastKey == GOTOKEY_UPPER ||
                            this.lastKey == GOTOKEY_LOWER || this.lastKey == GOTOKEY_OFF ||
                            this.lastKey == GOTOKEY_STRONG || this.lastKey == GOTOKEY_STRONGLIGHT) && c.stamina < 0f))
                        {
                            bool bgoto = true;
                            // For players, an off-hand jump needs Crossbow() and
                            // CanOffhandAttack() to both be true. When it is refused, loadoutErr
                            // is cleared, so the method does not return and still reaches the
                            // cancel rules, including the off-hand cancel at 364.
                            if (c.playerIdx > -1 && this.lastKey == GOTOKEY_OFF)
                            {
                                if (c.equipment.Crossbow() == false || c.equipment.CanOffhandAttack() == false)
                                {
                                    bgoto = false;
                                    loadoutErr = false;
                                }
                            }
                            // Attack-type keys also need CanAttack for the lastAttackIdx value
                            // currently stored, which is checked before the switch below updates
                            // it for this press.
                            if (bgoto == true && !((this.lastKey == GOTOKEY_ATTACK || this.lastKey == GOTOKEY_UPPER || this.lastKey == GOTOKEY_LOWER ||
                                this.lastKey == GOTOKEY_STRONG || this.lastKey == GOTOKEY_STRONGLIGHT) && c.equipment.CanAttack(c.update.lastAttackIdx) == false))
                            {
                                // When the animation allows combo turning, held run keys re-face
                                // the character before the jump; right is checked first, so left
                                // wins if both are held. For the main player using mouse control
                                // with an active mouse, the cursor position relative to the draw
                                // centre decides instead.
                                if (c.anim.canComboTurn == true)
                                {
                                    if (charKeys.keyRightRun == true)
                                    {
                                        c.face = Character.FACE_RIGHT;
                                    }
                                    if (charKeys.keyLeftRun == true)
                                    {
                                        c.face = Character.FACE_LEFT;
                                    }
                                    if (c.playerIdx > -1 && GameStateManager.mainPlayerIdx == c.playerIdx && ConfigMgr.mouseControl == 1 && MouseMgr.isActive == true)
                                    {
                                        if (MouseMgr.mLoc.X > c.draw.drawCenter.X)
                                        {
                                            c.face = Character.FACE_RIGHT;
                                        }
                                        else
                                        {
                                            c.face = Character.FACE_LEFT;
                                        }
                                    }
                                }
                                // The charge jump ignores the stored slot value and advances to
                                // the keyframe after the current one, c.anim.key + 1.
                                if (this.lastKey == GOTOKEY_CHARGE)
                                {
                                    c.anim.Gotoframe(c.anim.key + 1);
                                    c.update.hitSwipeCount = 0;
                                }
                                else
                                {
                                    // Light keys select loadout slot index 0 and strong keys index
                                    // 1. Item, release, off-hand, jump and strong-light leave
                                    // lastAttackIdx unchanged.
                                    switch (this.lastKey)
                                    {
                                        case GOTOKEY_ATTACK:
                                        case GOTOKEY_UPPER:
                                        case GOTOKEY_LOWER:
                                            {
                                                c.update.lastAttackIdx = 0;
                                                break;
                                            }
                                        case GOTOKEY_STRONG:
                                        case GOTOKEY_STRONGUPPER:
                                        case GOTOKEY_STRONGLOWER:
                                            {
                                                c.update.lastAttackIdx = 1;
                                                break;
                                            }
                                    }
                                    // When the main weapon's catalog type is 18 and its loadout
                                    // category is not 0, lastAttackIdx is forced back to 0, so
                                    // strong presses with that weapon use the same index as light
                                    // ones.
                                    if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 &&
                                        c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length &&
                                        LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type == 18)
                                    {
                                        if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1)
                                        {
                                            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].category != 0)
                                            {
                                                c.update.lastAttackIdx = 0;
                                            }
                                        }
                                        else
                                        {
                                            c.update.lastAttackIdx = 0;
                                        }
                                    }
                                    // Jumps to the target frame stored for the key and resets the
                                    // swipe counter, the same two steps the charge branch takes.
                                    c.anim.Gotoframe(this.gotos[this.lastKey]);
                                    c.update.hitSwipeCount = 0;
                                }
                            }
                        }
                    }
                    // Whenever the pressed key had an open window, the method ends here, whether
                    // or not the jump happened. Mashing, roll routing and cancels run only when no
                    // window matched or the off-hand press was refused.
                    if (loadoutErr == true)
                    {
                        return;
                    }
                }
            }
            // While armed and held by a grabber, the grabber's attack or strong presses are
            // counted. Here c.grabbedBy indexes the grabbing character, so it is that character's
            // keys that are read, not the grabbed one's.
            if (this.mashThreshGoto > -1 && c.grabbedBy > -1)
            {
                if (CharMgr.character[c.grabbedBy].keys.keyAttack == true || CharMgr.character[c.grabbedBy].keys.keyStrong == true)
                {
                    this.mashCount++;
                }
                // The fifth counted press jumps to mashThreshGoto and disarms it. mashCount is not
                // reset here, so re-arming without ClearGotos fires on the next counted press.
                if (this.mashCount >= 5)
                {
                    c.anim.Gotoframe(this.mashThreshGoto);
                    this.mashThreshGoto = -1;
                }
            }
            // Under the roll goto, a jump press on the ground swaps to "idle" and queues
            // pendingKey 2, the same value the jump cancel at 369 uses. Any other case passes the
            // main weapon type to CheckAttack.
            if (this.rollGotoFrame == true)
            {
                if (charKeys.keyJump == true)
                {
                    if (c.state == Character.STATE_GROUND)
                    {
                        c.anim.SetAnimation("idle");
                        charKeys.pendingKey = 2;
                    }
                }
                else
                {
                    // atkType stays -1 when equipment is inactive or the main weapon index falls
                    // outside the category-0 catalog.
                    int atkType = -1;
                    if (c.equipment.active == true && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
                    {
                        atkType = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type;
                    }
                    switch (this.lastKey)
                    {
                        case GOTOKEY_ATTACK:
                        case GOTOKEY_UPPER:
                        case GOTOKEY_LOWER:
                            {
                                c.update.animUpdate.CheckAttack(atkType);
                                break;
                            }
                        case GOTOKEY_STRONG:
                        case GOTOKEY_STRONGUPPER:
                        case GOTOKEY_STRONGLOWER:
                        case GOTOKEY_STRONGLIGHT:
                            {
                                c.update.animUpdate.CheckAttack(atkType);
                                break;
                            }
                        default:
                            {
                                c.update.animUpdate.CheckAttack(atkType);
                                break;
                            }
                    }
                }
            }
            // Script command 106 sets canRoll, which allows a grounded roll press to cancel into
            // "idle" with pendingKey 1 even when no goto window is open.
            if (c.anim.canRoll == true && charKeys.keyRoll == true && c.state == Character.STATE_GROUND)
            {
                c.anim.SetAnimation("idle");
                charKeys.pendingKey = 1;
            }
            // While any window other than strong-light is open, each allowed press returns the
            // animation to "idle" and queues its action in pendingKey: 1 for roll, 4 for block, 3
            // for off-hand, 2 for jump. Later checks overwrite earlier ones when several keys are
            // pressed together.
            if (allcancelable == true)
            {
                if (charKeys.keyRoll == true && c.state == Character.STATE_GROUND)
                {
                    c.anim.SetAnimation("idle");
                    charKeys.pendingKey = 1;
                }
                if (charKeys.keyBlock == true && c.state == Character.STATE_GROUND && c.equipment.active == true && c.equipment.CanBlock() == true)
                {
                    c.anim.SetAnimation("idle");
                    charKeys.pendingKey = 4;
                }
                if (charKeys.keyOff == true && c.equipment.active == true && c.equipment.Crossbow() == true && c.equipment.CanOffhandAttack() == true)
                {
                    c.anim.SetAnimation("idle");
                    charKeys.pendingKey = 3;
                }
                if (charKeys.keyJump == true && c.state == Character.STATE_GROUND)
                {
                    c.anim.SetAnimation("idle");
                    charKeys.pendingKey = 2;
                }
                // With a release window open, the current movement key is copied into
                // recentKeyMove. Otherwise a grounded player holding run or block speeds the
                // animation by frameTime * 100 per call; for example, with a frame time of 0.016
                // this adds 1.6 to the frame.
                if (this.gotos[GOTOKEY_RELEASE] > -1)
                {
                    c.keys.recentKeyMove = c.keys.keyMove;
                }
                else
                {
                    if (c.playerIdx > -1)
                    {
                        if (charKeys.keyLeftRun == true || charKeys.keyRightRun == true || charKeys.keyBlock == true)
                        {
                            if (c.state == Character.STATE_GROUND && c.playerIdx > -1)
                            {
                                c.anim.frame += Game1.frameTime * 100f;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Closes every goto window, disarms the mash goto and forgets the buffered key.
        /// rollGotoFrame, chargeMode and canRoll are left as they are.
        /// </summary>
        public void ClearGotos()
        {
            this.mashThreshGoto = -1;
            this.mashCount = 0;
            this.lastKey = CharScript.GOTOKEY_NONE;
            for (int i = 0; i < this.gotos.Length; i++)
            {
                this.gotos[i] = -1;
            }
        }
        /// <summary>
        /// Executes the commands stored on keyframe k for character c, in array order. The loop
        /// stops after a command sets breakLoop, which those commands do when they change the
        /// animation or jump frames, so commands of the old keyframe do not run against the new
        /// one. Returns true if at least one command slot was non-null.
        /// </summary>
        public bool DoScript(xCharEdit.Character.KeyFrame k, Character c)
        {
            // hasScript is set before the command runs, so the result is true even when the loop
            // stops early.
            bool breakLoop = false;
            bool hasScript = false;
            for (int i = 0; i < k.scriptCommand.Length; i++)
            {
                // A null slot is skipped. The switch reads the command through a second
                // GetScriptCommand(i) call, and the cases fetch iParam and sParam the same way.
                CharlieWin.chars.script.ScriptCommand command = k.GetScriptCommand(i);
                if (command != null)
                {
                    hasScript = true;
                    switch (k.GetScriptCommand(i).command)
                    {
                        case 0://None
                            {
                                break;
                            }
                        // Command 101 turns the character toward its AI target by comparing X
                        // positions; an exactly equal X faces left. Without a target it does
                        // nothing.
                        case 101:
                            {
                                if (c.charAI.targetIdx <= -1)
                                {
                                    break;
                                }
                                if (CharMgr.character[c.charAI.targetIdx].loc.X > c.loc.X)
                                {
                                    c.face = Character.FACE_RIGHT;
                                }
                                else
                                {
                                    c.face = Character.FACE_LEFT;
                                }
                                break;
                            }
                        // Commands 70 and 71 only store a charge mode on this script; nothing in
                        // UpdateGotos or DoScript reads chargeMode back.
                        case 70:
                            {
                                this.chargeMode = CHARGE_ATK;
                                break;
                            }
                        case 71:
                            {
                                this.chargeMode = CHARGE_STRONG;
                                break;
                            }
                        // Opening the charge window also restarts c.update.chargeVal at 0, so each
                        // charge builds up from zero in UpdateGotos.
                        case 17://Set Charge goto
                            {
                                this.gotos[GOTOKEY_CHARGE] = k.GetScriptCommand(i).iParam;
                                c.update.chargeVal = 0f;
                                break;
                            }
                        // iParam is divided by 10 for the quake strength; for example, iParam 5
                        // requests a 0.5 quake at the character's location.
                        case 15://Quake
                            {
                                QuakeManager.SetQuake(((float)k.GetScriptCommand(i).iParam) / 10f, c.loc);
                                break;
                            }
                        // Command 46 deactivates the bottle message at c.update.bottleReadIdx.
                        case 46:
                            {
                                BottleMessageMgr.bottleMessage[c.update.bottleReadIdx].active = false;
                                break;
                            }
                        // Commands 92 and 93 step every cloth piece attached to the draw
                        // component, one with CapeStep and the other with MiniCapeStep. Characters
                        // without cloth skip it.
                        case 92:
                            {
                                if (c.draw.charCloth != null)
                                {
                                    for (int j = 0; j < c.draw.charCloth.Length; j++)
                                    {
                                        c.draw.charCloth[j].CapeStep(c);
                                    }
                                }
                                break;
                            }
                        case 93:
                            {
                                if (c.draw.charCloth != null)
                                {
                                    for (int j = 0; j < c.draw.charCloth.Length; j++)
                                    {
                                        c.draw.charCloth[j].MiniCapeStep(c);
                                    }
                                }
                                break;
                            }
                        // Command 81 picks the off-hand animation from the column-1 loadout item.
                        // Catalog type 15 does nothing; type 16 selects "xwand", 14 "xflintlock",
                        // and any other type "xcrossbow". A swap sets key to -1 and ends the
                        // command loop.
                        case 81:
                            {
                                bool dontDoCrossDelay = true;
                                int lIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
                                // Column-1 catalog indices of 128 or more are shifted down by 128
                                // to index the category-0 catalog. Smaller indices skip the whole
                                // command. For example, 130 reads category-0 entry 2.
                                if (lIdx >= 128 && lIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length)
                                {
                                    switch (LootEdit.loot.LootCatalog.category[0].loot[lIdx - 128].type)
                                    {
                                        case 15:
                                            {
                                                dontDoCrossDelay = false;
                                                break;
                                            }
                                        case 16:
                                            {
                                                c.anim.SetAnimation("xwand");
                                                c.anim.key = -1;
                                                breakLoop = true;
                                                break;
                                            }
                                        case 14:
                                            {
                                                c.anim.SetAnimation("xflintlock");
                                                c.anim.key = -1;
                                                breakLoop = true;
                                                break;
                                            }
                                        default:
                                            {
                                                c.anim.SetAnimation("xcrossbow");
                                                c.anim.key = -1;
                                                breakLoop = true;
                                                break;
                                            }
                                    }
                                    // After any swap, the attack index moves to 1, the new
                                    // animation restarts at frame 0, and held run keys re-face the
                                    // character, with right winning if both are held.
                                    if (dontDoCrossDelay == true)
                                    {
                                        c.update.lastAttackIdx = 1;
                                        c.anim.frame = 0f;
                                        if (c.keys.keyLeftRun == true)
                                        {
                                            c.face = Character.FACE_LEFT;
                                        }
                                        if (c.keys.keyRightRun == true)
                                        {
                                            c.face = Character.FACE_RIGHT;
                                        }
                                    }
                                }
                                break;
                            }
                        // Commands 55 and 56 toggle aiming; turning it off also resets the torso
                        // goal angle to 0.
                        case 55:
                            {
                                c.aiming = true;
                                break;
                            }
                        case 56:
                            {
                                c.aiming = false;
                                c.trigs.torsoGoalAngle = 0f;
                                break;
                            }
                        case 16://Jump
                            {
                                c.RunJump();
                                break;
                            }
                        case 47:
                            {
                                c.UseItem();
                                break;
                            }
                        // Command 3 sets a jump with iParam, and command 33 with the negated
                        // iParam while also clearing floating and the air juggle frame. Command 3
                        // is ignored when FallingTooFar reports true.
                        case 3:
                            {
                                if (c.FallingTooFar() == true)
                                {
                                    break;
                                }
                                c.SetJump(k.GetScriptCommand(i).iParam);
                                break;
                            }
                        // Commands 90 and 91 switch animation friction off and on.
                        case 90:
                            {
                                c.anim.friction = false;
                                break;
                            }
                        case 91:
                            {
                                c.anim.friction = true;
                                break;
                            }
                        case 33:
                            {
                                c.SetJump(-k.GetScriptCommand(i).iParam);
                                c.floating = false;
                                c.update.airJuggleFrame = 0f;
                                break;
                            }
                        // Commands 97 and 51 set a warp type (1 and 0) and start the warp-out
                        // frame at 1. Commands 112 and 50 call Warp; 112 also resets the AI attack
                        // frame, and 50 starts the warp-in frame.
                        case 97://Warp
                            {
                                c.update.warpType = 1;
                                c.update.warpOutFrame = 1f;
                                break;
                            }
                        case 112://Warp
                            {
                                c.update.Warp();
                                c.charAI.attackFrame = -1f;
                                break;
                            }
                        // Command 96 places the character 100 units to one side of its AI target,
                        // chosen by coin toss, facing the target, and drops it to the ground below
                        // that point. Warp type 1 and the warp-in frame are set even without a
                        // target.
                        case 96://Random warp
                            {
                                if (c.charAI.targetIdx > -1)
                                {
                                    Vector2 oldLoc = c.loc;
                                    c.loc = CharMgr.character[c.charAI.targetIdx].loc;
                                    if (Rand.CoinToss(0.5f) == true)
                                    {
                                        c.loc.X += 100f;
                                        c.face = Character.FACE_LEFT;
                                    }
                                    else
                                    {
                                        c.loc.X -= 100f;
                                        c.face = Character.FACE_RIGHT;
                                    }
                                    c.loc.Y = CharCols.GetGround(c.loc);
                                    // If the ground found is more than 280 units below the target,
                                    // the character is placed on the ground under the target
                                    // instead. If a point 4 units above the result collides, the
                                    // original position is restored.
                                    if (c.loc.Y > CharMgr.character[c.charAI.targetIdx].loc.Y + 280f)
                                    {
                                        c.loc = CharMgr.character[c.charAI.targetIdx].loc;
                                        c.loc.Y = CharCols.GetGround(c.loc);
                                    }
                                    if (CharCols.TestCol(c.loc + new Vector2(0f, -4f), false, 0f) == true)
                                    {
                                        c.loc = oldLoc;
                                    }
                                }
                                c.update.warpType = 1;
                                c.update.warpInFrame = 1f;
                                break;
                            }
                        // Command 78 claims the sanctuary the character stands in, using the
                        // player's creed. The claim, the player's record for that sanctuary, the
                        // character refresh and the save write happen only when a qualifying creed
                        // exists.
                        case 78://Claim sanctuary
                            {
                                int sancIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                                if (sancIdx != -1)
                                {
                                    Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[sancIdx];
                                    Player player = c.GetPlayer();
                                    if (player != null)
                                    {
                                        int creedIdx = -1;
                                        // Only creed slots 1 to 6 and 8 with a level above 0
                                        // qualify, and the last qualifying slot wins. For example,
                                        // levels in slots 2 and 5 select creed 5.
                                        for (int j = 0; j < player.creedLevel.Length; j++)
                                        {
                                            if (player.creedLevel[j] > 0)
                                            {
                                                switch (j)
                                                {
                                                    case 1:
                                                    case 2:
                                                    case 3:
                                                    case 4:
                                                    case 5:
                                                    case 6:
                                                    case 8:
                                                        {
                                                            creedIdx = j;
                                                            break;
                                                        }
                                                }
                                            }
                                        }
                                        if (creedIdx > -1)
                                        {
                                            sanc.Claim(creedIdx, player);
                                            player.sanctuaryCreed[sancIdx] = sanc.creed;
                                            sanc.RefreshChar(player);
                                            player.WriteCharSave(c);
                                        }
                                    }
                                }
                                break;
                            }
                        case 34:
                            {
                                c.UseItem();
                                break;
                            }
                        // Command 9 closes all goto windows through ClearGotos. Later commands on
                        // the same keyframe can reopen some of them.
                        case 9:
                            {
                                this.ClearGotos();
                                break;
                            }
                        case 32:
                            {
                                c.stats.PlayMove();
                                break;
                            }
                        case 51://Warp
                            {
                                c.update.warpType = 0;
                                c.update.warpOutFrame = 1f;
                                break;
                            }
                        case 50://Warp
                            {
                                c.update.Warp();
                                c.update.warpInFrame = 1f;
                                break;
                            }
                        case 52:
                            {
                                ParticleManager.AddBackAdditiveParticle(72, c.loc, Vector2.Zero, 0f, 0f, -1, c.ID);
                                break;
                            }
                        // Command 75 tries to move the character 100 units left or right of its
                        // target and a random 100 to 200 units above it, then puts it in the air
                        // with zero velocity, facing the target.
                        case 75:
                            {
                                if (c.charAI.targetIdx > -1)
                                {
                                    Character cTarg = CharMgr.character[c.charAI.targetIdx];
                                    Vector2 cLoc = cTarg.loc;
                                    cLoc += new Vector2(100f * (Rand.CoinToss(0.5f) == true ? -1f : 1f), Rand.GetRandomFloat(-200f, -100f));
                                    // The move happens only if all four probe points are clear: 30
                                    // units to each side, at the new location and 80 units above
                                    // it. Otherwise the character stays where it was.
                                    if (CharCols.TestCol(cLoc + new Vector2(-30f, 0f), true, 0f) == false &&
                                        CharCols.TestCol(cLoc + new Vector2(30f, 0f), true, 0f) == false &&
                                        CharCols.TestCol(cLoc + new Vector2(-30f, -80f), true, 0f) == false &&
                                        CharCols.TestCol(cLoc + new Vector2(30f, -80f), true, 0f) == false)
                                    {
                                        c.loc = cLoc;
                                        c.state = Character.STATE_AIR;
                                        c.traj = Vector2.Zero;
                                        if (c.loc.X > cTarg.loc.X)
                                        {
                                            c.face = Character.FACE_LEFT;
                                        }
                                        else
                                        {
                                            c.face = Character.FACE_RIGHT;
                                        }
                                    }
                                }
                                break;
                            }
                        // The 3D sound plays from half the monster catalog box height above the
                        // character's feet. For example, a box height of 120 puts the sound 60
                        // units up.
                        case 31://Play Sound
                            {
                                Vector2 sndLoc = c.loc + new Vector2(0f, -MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxHeight * 0.5f);
                                // Monsters with catalog flags 5 are heard only when their location
                                // is within 200 units vertically of the scroll position. Other
                                // characters go through the name-based substitutions below.
                                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].flags == 5)
                                {
                                    Vector2 adjustedLoc = c.loc - MapEdit.ScrollManager.scroll;
                                    if (adjustedLoc.Y > -200 && adjustedLoc.Y < 200f)
                                    {
                                        audio.Sound.Play3DSound(k.GetScriptCommand(i).sParam, sndLoc);
                                    }
                                }
                                else
                                {
                                    switch (k.GetScriptCommand(i).sParam)
                                    {
                                        // Sword, dagger and great sword sounds are replaced by
                                        // "throw" when the main weapon's catalog special is 9.
                                        case "sword":
                                        case "dagger":
                                        case "gsword":
                                            {
                                                bool hasThrow = false;
                                                if (c.equipment.active == true && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 &&
                                                    c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length &&
                                                    LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special == 9)
                                                {
                                                    audio.Sound.Play3DSound("throw", sndLoc);
                                                    hasThrow = true;
                                                }
                                                if (hasThrow == false)
                                                {
                                                    audio.Sound.Play3DSound(k.GetScriptCommand(i).sParam, sndLoc);
                                                }
                                                break;
                                            }
                                        // Whip swing and crack become their chain variants when
                                        // the main weapon's catalog special is 2 or 10, or its
                                        // type is 19 or 21.
                                        case "whipswing":
                                        case "whipcrack":
                                            {
                                                bool hadChain = false;
                                                if (c.equipment.active == true && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
                                                {
                                                    LootEdit.LootDef weaponDef = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
                                                    if (weaponDef.special == 2 ||
                                                    weaponDef.special == 10 ||
                                                    weaponDef.type == 19 ||
                                                    weaponDef.type == 21)
                                                    {
                                                        if (k.GetScriptCommand(i).sParam == "whipswing")
                                                        {
                                                            audio.Sound.Play3DSound("chainwhipswing", sndLoc);
                                                        }
                                                        else
                                                        {
                                                            audio.Sound.Play3DSound("chainwhipcrack", sndLoc);
                                                        }
                                                        hadChain = true;
                                                    }
                                                }
                                                if (hadChain == false)
                                                {
                                                    audio.Sound.Play3DSound(k.GetScriptCommand(i).sParam, sndLoc);
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                audio.Sound.Play3DSound(k.GetScriptCommand(i).sParam, sndLoc);
                                                break;
                                            }
                                    }
                                }
                                // Players also record where the sound came from and set
                                // lastSndFrame to 10.
                                if (c.playerIdx > -1)
                                {
                                    c.update.lastSnd = sndLoc;
                                    c.update.lastSndFrame = 10f;
                                }
                                break;
                            }
                        // Command 10 enables floating unless FallingTooFar reports true; command
                        // 18 clears it unconditionally.
                        case 10://Allow Floating
                            {
                                if (c.FallingTooFar() == true)
                                {
                                    break;
                                }
                                c.floating = true;
                                break;
                            }
                        case 18:
                            {
                                c.floating = false;
                                break;
                            }
                        // Command 76 marks the AI target with particle 133 in list 5, carrying the
                        // target index in the particle flags. The scan prevents a second marker on
                        // a target that already has a live one.
                        case 76:
                            {
                                if (c.charAI.targetIdx <= -1)
                                {
                                    break;
                                }
                                bool addPar = true;
                                for (int j = 0; j < ParticleManager.particleList[5].totalParticles; j++)
                                {
                                    if (ParticleManager.particleList[5].particle[j].exists == true &&
                                        ParticleManager.particleList[5].particle[j].type == 133 &&
                                        ParticleManager.particleList[5].particle[j].flags == c.charAI.targetIdx)
                                    {
                                        addPar = false;
                                        break;
                                    }
                                }
                                if (addPar == false)
                                {
                                    break;
                                }
                                ParticleManager.AddAdditiveParticle(133, CharMgr.character[c.charAI.targetIdx].loc, Vector2.Zero, 0f, 0f, c.charAI.targetIdx, c.ID);
                                break;
                            }
                        // Command 59 hits back only at a player character that last hit this one.
                        // That player gets buff 16 for 30, is lifted 110 units into the air with
                        // zero velocity in the "fly" animation, and a 0.5 quake starts.
                        case 59:
                            {
                                if (c.lastHitBy <= -1 || CharMgr.character[c.lastHitBy].playerIdx <= -1)
                                {
                                    break;
                                }
                                audio.Sound.Play3DSound("vertigo2", c.loc);
                                ParticleManager.AddBackAdditiveParticle(124, c.loc + new Vector2(0f, -50f), Vector2.Zero, 0f, 0f, 0, c.lastHitBy);
                                CharMgr.character[c.lastHitBy].buffs.SetBuff(16, 30f);
                                CharMgr.character[c.lastHitBy].loc.Y -= 110f;
                                CharMgr.character[c.lastHitBy].state = Character.STATE_AIR;
                                CharMgr.character[c.lastHitBy].anim.SetAnimation("fly");
                                CharMgr.character[c.lastHitBy].traj = Vector2.Zero;
                                QuakeManager.SetQuake(0.5f, c.loc);
                                break;
                            }
                        // Command 63 spawns back additive particle 35 at the origin with flags 7,
                        // owned by this character. Command 35 uses the same call with the active
                        // incantation's catalog flags.
                        case 63:
                            {
                                ParticleManager.AddBackAdditiveParticle(35, Vector2.Zero, Vector2.Zero, 0f, 0f, 7, c.ID);
                                break;
                            }
                        // Command 35 needs use row 1, a selected incantation and a catalog index
                        // for it. Spell types 1 and 3 spawn particle 35, type 5 spawns particle
                        // 36, and other types spawn nothing.
                        case 35:
                            {
                                if (c.equipment.useUseRow != 1 || c.equipment.useIncantation <= -1 || c.equipment.incantation[c.equipment.useIncantation].catalogIdx <= -1)
                                {
                                    break;
                                }
                                LootEdit.LootDef castDef = LootEdit.loot.LootCatalog.category[5].loot[c.equipment.incantation[c.equipment.useIncantation].catalogIdx];
                                switch (castDef.type)
                                {
                                    case 1:
                                    case 3:
                                        {
                                            ParticleManager.AddBackAdditiveParticle(35, Vector2.Zero, Vector2.Zero, 0f, 0f, castDef.flags, c.ID);
                                            break;
                                        }
                                    case 5:
                                        {
                                            ParticleManager.AddBackAdditiveParticle(36, Vector2.Zero, Vector2.Zero, 0f, 0f, castDef.flags, c.ID);
                                            break;
                                        }
                                }
                                break;
                            }
                        // Command 11 starts the dying timer only once, since a positive dyingFrame
                        // returns early. Monsters whose catalog texture is "blob" start at 1.2
                        // instead of 1.
                        case 11:
                            {
                                if (c.dyingFrame > 0f)
                                {
                                    break;
                                }
                                c.dyingFrame = 1f;
                                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].texture == "blob")
                                {
                                    c.dyingFrame = 1.2f;
                                }
                                break;
                            }
                        // Command 14 and command 6 open the same six windows (attack, upper, lower
                        // and the three strong keys) to one frame. Command 57 opens only the three
                        // strong windows and command 60 only the three light ones.
                        case 14:
                            {
                                this.gotos[GOTOKEY_STRONG] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGLOWER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGUPPER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_UPPER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_LOWER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_ATTACK] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 57:
                            {
                                this.gotos[GOTOKEY_STRONG] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGLOWER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGUPPER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Commands 109, 108, 87, 61, 99, 7 and 8 open single windows. Some of them
                        // set the same slot, so several commands reach the same key.
                        case 109:
                            {
                                this.gotos[GOTOKEY_STRONGLOWER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 108:
                            {
                                this.gotos[GOTOKEY_STRONGUPPER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 87:
                            {
                                this.gotos[GOTOKEY_STRONGLIGHT] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Command 82 turns the character into the "ruinghost" catalog monster,
                        // restarts in "idle" and stops the loop.
                        case 82:
                            {
                                c.monsterIdx = MonsterEdit.monsters.MonsterCatalog.GetIdxFromString("ruinghost");
                                c.anim.SetAnimation("idle");
                                breakLoop = true;
                                break;
                            }
                        case 60:
                            {
                                this.gotos[GOTOKEY_UPPER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_LOWER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_ATTACK] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 84:
                            {
                                c.anim.airCombo = true;
                                break;
                            }
                        // Commands 88 and 89 turn combo turning off and on. UpdateGotos reads that
                        // flag before a frame jump to decide whether run keys or the mouse may
                        // re-face the character.
                        case 88:
                            {
                                c.anim.canComboTurn = false;
                                break;
                            }
                        // Command 106 enables rolling out of the animation, but only while hp is
                        // above 0.
                        case 106:
                            {
                                if (c.hp <= 0)
                                {
                                    break;
                                }
                                c.anim.canRoll = true;
                                break;
                            }
                        case 89:
                            {
                                c.anim.canComboTurn = true;
                                break;
                            }
                        // Command 102 arms the mash escape used by UpdateGotos with the frame in
                        // iParam.
                        case 102:
                            {
                                this.mashThreshGoto = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Command 83 moves to key iParam only when the AI target is less than 300
                        // units away horizontally; for example, a target 250 units to the left
                        // qualifies. The loop continues afterwards.
                        case 83:
                            {
                                if (c.charAI.targetIdx <= -1)
                                {
                                    break;
                                }
                                Vector2 dist = CharMgr.character[c.charAI.targetIdx].loc - c.loc;
                                float range = 300f;
                                if (dist.X > -range && dist.X < range)
                                {
                                    c.anim.key = k.GetScriptCommand(i).iParam;
                                }
                                break;
                            }
                        case 104:
                            {
                                c.update.hitSwipeCount = 0;
                                c.update.hitSwipeFrame = 0f;
                                break;
                            }
                        // Command 62 works only on the ground. It turns on the roll goto and
                        // immediately picks a follow-up animation from the buffered lastKey; keys
                        // not listed, such as item or none, change nothing else.
                        case 62:
                            {
                                if (c.state != Character.STATE_GROUND)
                                {
                                    break;
                                }
                                this.rollGotoFrame = true;
                                switch (lastKey)
                                {
                                    case GOTOKEY_JUMP:
                                        {
                                            c.anim.SetAnimation("jump", true);
                                            break;
                                        }
                                    // A buffered off-hand press uses the same +128 column-1
                                    // mapping as command 81. Type 15 does nothing; wand, flintlock
                                    // or crossbow animations are started with attack index 1 and
                                    // fastAttack.
                                    case GOTOKEY_OFF:
                                        {
                                            int lIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
                                            if (lIdx >= 128 && lIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length)
                                            {
                                                int lootType = LootEdit.loot.LootCatalog.category[0].loot[lIdx - 128].type;
                                                switch (lootType)
                                                {
                                                    case 15: { break; }
                                                    case 16: { c.update.lastAttackIdx = 1; c.anim.SetAnimation("wand", true); c.anim.fastAttack = true; break; }
                                                    case 14: { c.update.lastAttackIdx = 1; c.anim.SetAnimation("flintlock", true); c.anim.fastAttack = true; break; }
                                                    default: { c.update.lastAttackIdx = 1; c.anim.SetAnimation("crossbow", true); c.anim.fastAttack = true; break; }
                                                }
                                            }
                                            break;
                                        }
                                    case GOTOKEY_ATTACK:
                                    case GOTOKEY_UPPER:
                                    case GOTOKEY_LOWER:
                                    case GOTOKEY_STRONG:
                                    case GOTOKEY_STRONGUPPER:
                                    case GOTOKEY_STRONGLOWER:
                                        {
                                            // A buffered attack key with no main weapon plays
                                            // "strongpunch". An out-of-range index or a null
                                            // catalog entry does nothing.
                                            int catIdx = c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx;
                                            if (catIdx <= -1)
                                            {
                                                c.anim.SetAnimation("strongpunch", true);
                                                c.anim.fastAttack = true;
                                            }
                                            else if (catIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
                                            {
                                                LootEdit.LootDef lType = LootEdit.loot.LootCatalog.category[0].loot[catIdx];
                                                if (lType == null) { break; }
                                                switch (lType.type)
                                                {
                                                    // Weapon types 8 and 10 always play "attack", using
                                                    // attack index 0 for light keys and 1 for strong
                                                    // keys.
                                                    case 8:
                                                    case 10:
                                                        {
                                                            switch (lastKey)
                                                            {
                                                                case GOTOKEY_ATTACK:
                                                                case GOTOKEY_UPPER:
                                                                case GOTOKEY_LOWER:
                                                                    {
                                                                        c.update.lastAttackIdx = 0;
                                                                        break;
                                                                    }
                                                                default:
                                                                    {
                                                                        c.update.lastAttackIdx = 1;
                                                                        break;
                                                                    }
                                                            }
                                                            c.anim.SetAnimation("attack", true);
                                                            c.anim.fastAttack = true;
                                                            break;
                                                        }
                                                    // With weapon type 18, light keys play "attack".
                                                    // Strong keys play "strong" with index 0 when
                                                    // CanAttack(1) allows it, and fall back to "attack"
                                                    // with index 1 otherwise.
                                                    case 18:
                                                        {
                                                            switch (lastKey)
                                                            {
                                                                case GOTOKEY_ATTACK:
                                                                case GOTOKEY_UPPER:
                                                                case GOTOKEY_LOWER:
                                                                    {
                                                                        c.anim.SetAnimation("attack", true);
                                                                        c.anim.fastAttack = true;
                                                                        break;
                                                                    }
                                                                default:
                                                                    {
                                                                        c.update.lastAttackIdx = 1;
                                                                        if (c.equipment.CanAttack(c.update.lastAttackIdx) == true)
                                                                        {
                                                                            c.update.lastAttackIdx = 0;
                                                                            c.anim.SetAnimation("strong", true);
                                                                        }
                                                                        else
                                                                        {
                                                                            c.anim.SetAnimation("attack", true);
                                                                        }
                                                                        c.anim.fastAttack = true;
                                                                        break;
                                                                    }
                                                            }
                                                            break;
                                                        }
                                                    // Any other weapon type plays "strong" without
                                                    // changing lastAttackIdx.
                                                    default:
                                                        {
                                                            c.anim.SetAnimation("strong", true);
                                                            c.anim.fastAttack = true;
                                                            break;
                                                        }
                                                }
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        case 61:
                            {
                                this.gotos[GOTOKEY_UPPER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 99:
                            {
                                this.gotos[GOTOKEY_LOWER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 49://Item goto
                            {
                                this.gotos[GOTOKEY_ITEM] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 53://Release goto
                            {
                                this.gotos[GOTOKEY_RELEASE] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 69:
                            {
                                this.gotos[GOTOKEY_OFF] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 111:
                            {
                                this.gotos[GOTOKEY_JUMP] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 6:
                            {
                                this.gotos[GOTOKEY_UPPER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_LOWER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_ATTACK] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONG] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGUPPER] = k.GetScriptCommand(i).iParam;
                                this.gotos[GOTOKEY_STRONGLOWER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Command 12 makes the character ethereal, except while dying when a
                        // "gibbed" animation exists (CheckAnim returns -1 for a missing name).
                        // Command 13 clears it.
                        case 12:
                            {
                                bool vanish = true;
                                if (c.anim.animName == "die" && c.anim.CheckAnim("gibbed") > -1)
                                {
                                    vanish = false;
                                }
                                if (vanish == true)
                                {
                                    c.ethereal = true;
                                }
                                break;
                            }
                        case 13:
                            {
                                c.ethereal = false;
                                break;
                            }
                        // Command 21 burns 40 stamina, or 35 when ring flag 18 is present. Command
                        // 23 burns 15 during "blockjump" and 5 otherwise, and command 22 always
                        // burns 8.
                        case 21:
                            {
                                float drop = 40f;
                                if (c.stats.GetRingFlag(18) == true)
                                {
                                    drop = 35f;
                                }
                                c.update.BurnStamina(drop, 1f);
                                break;
                            }
                        case 23:
                            {
                                if (c.anim.animName == "blockjump")
                                {
                                    c.update.BurnStamina(15f, 1f);
                                }
                                else
                                {
                                    c.update.BurnStamina(5f, 1f);
                                }
                                break;
                            }
                        case 22:
                            {
                                c.update.BurnStamina(8f, 1f);
                                break;
                            }
                        //SOUND
                        case 38://Jab vox
                            {
                                // Commands 38 to 44 each trigger one voice call on the character's
                                // voice component.
                                c.vox.Jab();
                                break;
                            }
                        case 39://Fierce vox
                            {
                                c.vox.Fierce();
                                break;
                            }
                        case 40://Hit vox
                            {
                                c.vox.Hit();
                                break;
                            }
                        case 41://Die vox
                            {
                                c.vox.Die();
                                break;
                            }
                        case 44://Scream vox
                            {
                                c.vox.Scream();
                                break;
                            }
                        case 42://Laugh vox
                            {
                                c.vox.Laugh();
                                break;
                            }
                        case 43://Growl vox
                            {
                                c.vox.Growl();
                                break;
                            }
                        // Command 25 gives the character's flag to the main player, drops its loot
                        // 50 units above it, and gives the flag to the co-op player too when the
                        // resulting pickup is a shared drop.
                        case 25://Drop
                            {
                                if (c.flag != null)
                                {
                                    PlayerMgr.SetMainPlayerFlag(c.flag);
                                }
                                if (c.drops != null)
                                {
                                    int idx = MapMgr.pickupMgr.Drop(c.drops, c.loc + new Vector2(0f, -50f), c.flag);
                                    if (idx > -1 && MapMgr.pickupMgr.pickup[idx].isSharedDrop == true && c.flag != null)
                                    {
                                        PlayerMgr.SetCoopPlayerFlag(c.flag);
                                    }
                                }
                                break;
                            }
                        // Command 98 plays a charge sound chosen from the spell in loadout column
                        // lastAttackIdx + 1: "darkbuild" for spell type 2, "spellcharge" for any
                        // other type, and nothing when the index is out of range.
                        case 98:
                            {
                                int catIdx = c.equipment.loadout[c.equipment.loadoutIdx, c.update.lastAttackIdx + 1].catalogIdx;
                                if (catIdx > -1 && catIdx < LootEdit.loot.LootCatalog.category[5].loot.Length)
                                {
                                    switch (LootEdit.loot.LootCatalog.category[5].loot[catIdx].type)
                                    {
                                        case 2:
                                            {
                                                audio.Sound.Play3DSound("darkbuild", c.loc);
                                                break;
                                            }
                                        default:
                                            {
                                                audio.Sound.Play3DSound("spellcharge", c.loc);
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                        // Command 37 passes the flag to the main player like command 25, but
                        // starts a map fire sequence with the drops instead of spawning them.
                        case 37://Fire sequence
                            {
                                if (c.flag != null)
                                {
                                    PlayerMgr.SetMainPlayerFlag(c.flag);
                                }
                                if (c.drops != null)
                                {
                                    MapMgr.FireSequence(c.drops);
                                }
                                break;
                            }
                        // Command 113 finishes an execution grab: camera zoom and vibration for
                        // the owning player, a quake, the victim's "impaled" animation and a slash
                        // sound.
                        case 113://Grab Stab
                            {
                                if (c.grabbingExe > -1)
                                {
                                    Player ownerPlayer = c.GetPlayer();
                                    if (ownerPlayer != null)
                                    {
                                        ownerPlayer.camMgr.ZoomBump(0.5f, c.ID, c.grabbingExe);
                                        ownerPlayer.hitVibration = 1f;
                                    }
                                    QuakeManager.SetQuake(0.5f, c.ID, c.grabbingExe, c.loc);
                                    CharMgr.character[c.grabbingExe].anim.SetAnimation("impaled");
                                    audio.Sound.Play3DSound("slash", c.loc);
                                    // The hit is delivered by spawning particle 5, running
                                    // HitManager.CheckHit on it at once, then removing it, so it
                                    // acts as a single-frame hit. The particle spawns 40 units
                                    // above the victim and moves 100 units per step in the facing
                                    // direction.
                                    int parIdx = ParticleManager.AddAdditiveParticle(5, CharMgr.character[c.grabbingExe].loc + new Vector2(0f, -40f), new Vector2((c.face == Character.FACE_RIGHT ? 100f : -100f), 0f), 1f, 0f, 127, c.ID);
                                    if (parIdx > -1)
                                    {
                                        HitManager.CheckHit(ParticleManager.particleList[5].particle[parIdx]);
                                        ParticleManager.particleList[5].particle[parIdx].exists = false;
                                    }
                                    // With equipment active, the weapon gore timer is set to 10.
                                    if (c.equipment.active == true)
                                    {
                                        c.draw.weaponGore = 10f;
                                    }
                                }
                                break;
                            }
                        // Command 115 follows the same steps as 113 but with the "crushedin"
                        // animation, the crush sound and particle flags 129.
                        case 115://Grab Crush
                            {
                                if (c.grabbingExe > -1)
                                {
                                    Player ownerPlayer = c.GetPlayer();
                                    if (ownerPlayer != null)
                                    {
                                        ownerPlayer.camMgr.ZoomBump(0.5f, c.ID, c.grabbingExe);
                                        ownerPlayer.hitVibration = 1f;
                                    }
                                    QuakeManager.SetQuake(0.5f, c.ID, c.grabbingExe, c.loc);
                                    CharMgr.character[c.grabbingExe].anim.SetAnimation("crushedin");
                                    audio.Sound.Play3DSound("crush", c.loc);
                                    int parIdx = ParticleManager.AddAdditiveParticle(5, CharMgr.character[c.grabbingExe].loc + new Vector2(0f, -40f), new Vector2((c.face == Character.FACE_RIGHT ? 100f : -100f), 0f), 1f, 0f, 129, c.ID);
                                    if (parIdx > -1)
                                    {
                                        HitManager.CheckHit(ParticleManager.particleList[5].particle[parIdx]);
                                        ParticleManager.particleList[5].particle[parIdx].exists = false;
                                    }
                                    if (c.equipment.active == true)
                                    {
                                        c.draw.weaponGore = 10f;
                                    }
                                }
                                break;
                            }
                        // Command 114 throws the executed character and ends the grab by clearing
                        // grabbedByExe on the victim and grabbingExe on the thrower.
                        case 114://Grab Throw
                            {
                                if (c.grabbingExe > -1)
                                {
                                    Player ownerPlayer = c.GetPlayer();
                                    if (ownerPlayer != null)
                                    {
                                        ownerPlayer.camMgr.ZoomBump(0.1f, c.ID, c.grabbingExe);
                                        ownerPlayer.hitVibration = 1f;
                                    }
                                    QuakeManager.SetQuake(0.5f, c.ID, c.grabbingExe, c.loc);
                                    bool noRipostImmune = true;
                                    // Each SetAnimation result is checked through animName, so a
                                    // name the victim lacks fails through to the next one:
                                    // "bighit", then "jspin", "jlift", "jmid", and finally "hit".
                                    CharMgr.character[c.grabbingExe].anim.SetAnimation("bighit");
                                    if (CharMgr.character[c.grabbingExe].anim.animName == "bighit")
                                    {
                                        noRipostImmune = false;
                                    }
                                    else
                                    {
                                        CharMgr.character[c.grabbingExe].anim.SetAnimation("jspin");
                                        if (CharMgr.character[c.grabbingExe].anim.animName != "jspin")
                                        {
                                            CharMgr.character[c.grabbingExe].anim.SetAnimation("jlift");
                                            if (CharMgr.character[c.grabbingExe].anim.animName != "jlift")
                                            {
                                                CharMgr.character[c.grabbingExe].anim.SetAnimation("jmid");
                                                if (CharMgr.character[c.grabbingExe].anim.animName != "jmid")
                                                {
                                                    noRipostImmune = false;
                                                    CharMgr.character[c.grabbingExe].anim.SetAnimation("hit");
                                                }
                                            }
                                        }
                                    }
                                    // A launch animation (jspin, jlift or jmid) sends the victim
                                    // airborne at 1000 units horizontally and 100 upward. Bighit
                                    // and hit only set horizontal speed 1200 and keep the victim's
                                    // state.
                                    if (noRipostImmune == true)
                                    {
                                        CharMgr.character[c.grabbingExe].state = Character.STATE_AIR;
                                        CharMgr.character[c.grabbingExe].traj = new Vector2((c.face == Character.FACE_RIGHT ? 1f : -1f) * 1000f, -100f);
                                    }
                                    else
                                    {
                                        CharMgr.character[c.grabbingExe].traj.X = (c.face == Character.FACE_RIGHT ? 1f : -1f) * 1200f;
                                    }
                                    // The thrower moves 800 units in its facing direction, and the
                                    // victim takes 5 damage 50 units above its feet.
                                    c.traj.X = (c.face == Character.FACE_RIGHT ? 1f : -1f) * 800f;
                                    CharMgr.character[c.grabbingExe].grabbedByExe = -1;
                                    CharMgr.character[c.grabbingExe].update.Damage(CharMgr.character[c.grabbingExe].loc + new Vector2(0f, -50f), 5f, 0);
                                    c.grabbingExe = -1;
                                }
                                break;
                            }
                        // Command 65 plays "riposted" on the executed character and adds (face -
                        // 0.5) * -800 to its horizontal speed, which is 400 units one way or the
                        // other when face holds 0 or 1.
                        case 65:
                            {
                                if (c.grabbingExe > -1)
                                {
                                    CharMgr.character[c.grabbingExe].anim.SetAnimation("riposted");
                                    CharMgr.character[c.grabbingExe].traj.X += (((float)CharMgr.character[c.grabbingExe].face) - 0.5f) * -800f;
                                    QuakeManager.SetQuake(0.5f, c.loc);
                                    Player ownerPlayer = c.GetPlayer();
                                    if (ownerPlayer != null)
                                    {
                                        ownerPlayer.camMgr.ZoomBump(2f);
                                        ownerPlayer.hitVibration = 0.1f;
                                    }
                                }
                                break;
                            }
                        // Command 80 closes the main player's dialog when it is open with this
                        // character as the speaking NPC.
                        case 80:
                            {
                                Player player = GameStateManager.GetMainPlayer();
                                if (player != null && player.dialog.active == true && player.dialog.npcIdx == c.ID)
                                {
                                    NPCDialogCatalog.KillDialog(player);
                                }
                                break;
                            }
                        // Command 24 releases the grabber through ShowGrabber, with sParam as the
                        // grabber's animation.
                        case 24:
                            {
                                this.ShowGrabber(c, k.GetScriptCommand(i).sParam);
                                break;
                            }
                        // Command 95 throws off the grabber: grab cleared, animation sParam,
                        // airborne, ethereal, 500 upward and (face - 0.5) * 3000 sideways (1500
                        // units when face is 0 or 1), taken from this character's facing. Command
                        // 110 does the same with zero velocity.
                        case 95:
                            {
                                if (c.grabbedBy > -1)
                                {
                                    CharMgr.character[c.grabbedBy].grabbing = -1;
                                    CharMgr.character[c.grabbedBy].anim.SetAnimation(k.GetScriptCommand(i).sParam);
                                    CharMgr.character[c.grabbedBy].traj.X = (((float)CharMgr.character[c.ID].face) - 0.5f) * 3000f;
                                    CharMgr.character[c.grabbedBy].traj.Y = -500f;
                                    CharMgr.character[c.grabbedBy].state = Character.STATE_AIR;
                                    CharMgr.character[c.grabbedBy].ethereal = true;
                                    if (CharMgr.character[c.grabbedBy].playerIdx > -1)
                                    {
                                        Player player = CharMgr.character[c.grabbedBy].GetPlayer();
                                        if (player != null)
                                        {
                                            player.camMgr.ZoomBump(2f);
                                        }
                                    }
                                }
                                // grabbedBy is cleared even when nothing was grabbing, and the
                                // write goes through CharMgr.character[c.ID].
                                CharMgr.character[c.ID].grabbedBy = -1;
                                break;
                            }
                        // Commands 116, 117 and 118 select cosmetic modes 1, 2 and 3; command 119
                        // selects mode 4.
                        case 116:
                            {
                                c.draw.specialCosmeticMode = 1;
                                break;
                            }
                        case 117:
                            {
                                c.draw.specialCosmeticMode = 2;
                                break;
                            }
                        case 118:
                            {
                                c.draw.specialCosmeticMode = 3;
                                break;
                            }
                        // Command 119 runs only for players. It starts the nameless end game,
                        // plays "bossdie" with a full quake, and spawns 24 particles at random
                        // offsets around the on-screen draw centre.
                        case 119:
                            {
                                if (c.playerIdx <= -1)
                                {
                                    break;
                                }
                                Player player = c.GetPlayer();
                                player.InitNamelessEndGame();
                                c.draw.specialCosmeticMode = 4;
                                audio.Sound.Play3DSound("bossdie", c.loc);
                                QuakeManager.SetQuake(1f, c.loc);
                                Vector2 drawCenter = MapEdit.ScrollManager.GetRealLoc(c.draw.drawCenter);
                                for (int j = 0; j < 24; j++)
                                {
                                    ParticleManager.AddAdditiveParticle(14, drawCenter + Rand.GetRandomVec2(-70f, 70f, -200f, 100f), Vector2.Zero, Rand.GetRandomFloat(0.5f, 2f), 0f, -1, -1);
                                }
                                // Every category-2 catalog entry named after the four nameless
                                // pieces is looked up in the player's inventory by name; a missing
                                // one is created by name and added with count 1.
                                for (int j = 0; j < LootEdit.loot.LootCatalog.category[2].loot.Length; j++)
                                {
                                    LootEdit.LootDef loot = LootEdit.loot.LootCatalog.category[2].loot[j];
                                    int lootIdx = -1;
                                    switch (loot.name)
                                    {
                                        case "nameless_armor":
                                        case "nameless_gloves":
                                        case "nameless_boots":
                                        case "nameless_helm":
                                            {
                                                lootIdx = j;
                                                break;
                                            }
                                    }
                                    if (lootIdx > -1)
                                    {
                                        int invIdx = -1;
                                        for (int jj = 0; jj < player.playerInv.inventory.Length; jj++)
                                        {
                                            InvLoot loot2 = player.playerInv.inventory[jj];
                                            if (loot2 != null && loot2.name == loot.name)
                                            {
                                                invIdx = jj;
                                                break;
                                            }
                                        }
                                        if (invIdx == -1)
                                        {
                                            InvLoot newLoot = new InvLoot();
                                            newLoot.InitFromName(loot.name);
                                            invIdx = player.playerInv.Add(newLoot, false, 1);
                                        }
                                        // A valid inventory index makes the matching armor, gloves
                                        // or boots slot point at that item by catalog and
                                        // inventory index. If the add returned -1, nothing is
                                        // equipped.
                                        if (invIdx > -1)
                                        {
                                            switch (player.playerInv.inventory[invIdx].name)
                                            {
                                                case "nameless_armor":
                                                    {
                                                        c.equipment.armor.catalogIdx = player.playerInv.inventory[invIdx].catalogIdx;
                                                        c.equipment.armor.invIdx = invIdx;
                                                        break;
                                                    }
                                                case "nameless_gloves":
                                                    {
                                                        c.equipment.gloves.catalogIdx = player.playerInv.inventory[invIdx].catalogIdx;
                                                        c.equipment.gloves.invIdx = invIdx;
                                                        break;
                                                    }
                                                case "nameless_boots":
                                                    {
                                                        c.equipment.boots.catalogIdx = player.playerInv.inventory[invIdx].catalogIdx;
                                                        c.equipment.boots.invIdx = invIdx;
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case 110:
                            {
                                if (c.grabbedBy > -1)
                                {
                                    CharMgr.character[c.grabbedBy].grabbing = -1;
                                    CharMgr.character[c.grabbedBy].anim.SetAnimation(k.GetScriptCommand(i).sParam);
                                    CharMgr.character[c.grabbedBy].traj.X = 0f;
                                    CharMgr.character[c.grabbedBy].traj.Y = 0f;
                                    CharMgr.character[c.grabbedBy].state = Character.STATE_AIR;
                                    CharMgr.character[c.grabbedBy].ethereal = true;
                                    if (CharMgr.character[c.grabbedBy].playerIdx > -1)
                                    {
                                        Player player = CharMgr.character[c.grabbedBy].GetPlayer();
                                        if (player != null)
                                        {
                                            player.camMgr.ZoomBump(2f);
                                        }
                                    }
                                }
                                CharMgr.character[c.ID].grabbedBy = -1;
                                break;
                            }
                        // Command 103 asks the owning player's camera for a zoom bump of iParam;
                        // characters without a player skip it.
                        case 103:
                            {
                                Player player = c.GetPlayer();
                                if (player == null)
                                {
                                    break;
                                }
                                player.camMgr.ZoomBump((float)k.GetScriptCommand(i).iParam);
                                break;
                            }
                        //FORCE
                        case 4://Charge Jump
                            {
                                // Command 4 sets horizontal speed to iParam in the facing
                                // direction, then scales it by 1 + chargeVal * 15. For example,
                                // iParam 200 with chargeVal 0.5 gives 200 * 8.5 = 1700.
                                if (c.face == Character.FACE_RIGHT)
                                {
                                    c.traj.X = (float)k.GetScriptCommand(i).iParam;
                                }
                                else
                                {
                                    c.traj.X = ((float)k.GetScriptCommand(i).iParam) * -1f;
                                }
                                if (c.update.chargeVal > 0f)
                                {
                                    c.traj.X *= 1f + (c.update.chargeVal * 15f);
                                }
                                // During any roll animation with negative stamina, the push is
                                // halved. Hovering catalog monsters also start a hover slide.
                                switch (c.anim.animName)
                                {
                                    case "lroll":
                                    case "roll":
                                    case "mroll":
                                    case "froll":
                                        {
                                            if (c.stamina < 0f)
                                            {
                                                c.traj.X *= 0.5f;
                                            }
                                            break;
                                        }
                                }
                                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].hover == true)
                                {
                                    c.hoverSlide = true;
                                }
                                break;
                            }
                        // Command 105 applies the same facing push as command 4, but only when a
                        // main weapon with catalog special 7 is equipped, and without charge
                        // scaling.
                        case 105://Charge Reflect Jump
                            {
                                if (c.equipment.active == false || c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx <= -1 ||
                                    c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx >= LootEdit.loot.LootCatalog.category[0].loot.Length ||
                                    LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special != 7)
                                {
                                    break;
                                }
                                if (c.face == Character.FACE_RIGHT)
                                {
                                    c.traj.X = (float)k.GetScriptCommand(i).iParam;
                                }
                                else
                                {
                                    c.traj.X = ((float)k.GetScriptCommand(i).iParam) * -1f;
                                }
                                break;
                            }
                        // Command 58 is the grounded-only version of the charge push: it is
                        // skipped in the air, uses the same 1 + chargeVal * 15 scaling, and has no
                        // roll or hover handling.
                        case 58:
                            {
                                if (c.state != Character.STATE_GROUND)
                                {
                                    break;
                                }
                                if (c.face == Character.FACE_RIGHT)
                                {
                                    c.traj.X = (float)k.GetScriptCommand(i).iParam;
                                }
                                else
                                {
                                    c.traj.X = ((float)k.GetScriptCommand(i).iParam) * -1f;
                                }
                                if (c.update.chargeVal > 0f)
                                {
                                    c.traj.X *= 1f + (c.update.chargeVal * 15f);
                                }
                                break;
                            }
                        // Command 26 moves the character up 64. Without up held it stays in
                        // "ladder". With up held it probes 100 above, offset by facing: collision
                        // values 10 or 11 keep it climbing, anything else plays "ladderupoff" and
                        // moves up another 96, 160 in total.
                        case 26:
                            {
                                c.loc.Y -= 64f;
                                if (c.keys.keyUp == false)
                                {
                                    c.anim.SetAnimation("ladder");
                                    break;
                                }
                                int cCol = CharCols.GetCol(c.loc + new Vector2(((((float)c.face) - 0.5f) * -16f), -100f));
                                if (cCol == 10 || cCol == 11)
                                {
                                    break;
                                }
                                c.anim.SetAnimation("ladderupoff");
                                c.loc.Y -= 96f;
                                break;
                            }
                        case 54:
                            {
                                c.state = Character.STATE_AIR;
                                c.traj = c.charAI.leapVec;
                                c.charAI.attackFrame = -1f;
                                if (c.charAI.leapVec.Y > 0f)
                                {
                                    c.loc.Y += 1f;
                                }
                                break;
                            }
                        case 48:
                            {
                                c.update.ResetSwipes();
                                break;
                            }
                        // Command 27 probes 4 units below, offset by facing. During "slidedstart"
                        // or "slided", values 10 or 11 either switch to "ladder" (up held) or keep
                        // sliding 64 lower; other values leave via "slidedoff" on the ground.
                        case 27:
                            {
                                switch (c.anim.animName)
                                {
                                    case "slidedstart":
                                    case "slided":
                                        {
                                            int cCol = CharCols.GetCol(c.loc + new Vector2(((((float)c.face) - 0.5f) * -16f), 4f));
                                            if (cCol == 10 || cCol == 11)
                                            {
                                                if (c.keys.keyUp == true)
                                                {
                                                    c.anim.SetAnimation("ladder");
                                                }
                                                else
                                                {
                                                    c.anim.SetAnimation("slided", true, true);
                                                    c.anim.key = -1;
                                                    c.loc.Y += 64f;
                                                }
                                            }
                                            else
                                            {
                                                c.anim.SetAnimation("slidedoff");
                                                c.state = Character.STATE_GROUND;
                                                c.anim.key = -1;
                                            }
                                            break;
                                        }
                                    // In other animations, holding down either steps 64 lower
                                    // where the probe finds 10 or 11, or grounds the character
                                    // with "ladderoff". Without down held it returns to "ladder".
                                    default:
                                        {
                                            if (c.keys.keyDown == true)
                                            {
                                                int cCol = CharCols.GetCol(c.loc + new Vector2(((((float)c.face) - 0.5f) * -16f), 4f));
                                                if (cCol == 10 || cCol == 11)
                                                {
                                                    c.loc.Y += 64f;
                                                }
                                                else
                                                {
                                                    c.anim.SetAnimation("ladderoff");
                                                    c.state = Character.STATE_GROUND;
                                                    c.anim.key = -1;
                                                }
                                            }
                                            else
                                            {
                                                c.anim.SetAnimation("ladder");
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        // Command 30 moves the character down 96. Holding down moves it 64 further
                        // into "ladderdown"; otherwise it stays in "ladder".
                        case 30:
                            {
                                c.loc.Y += 96f;
                                if (c.keys.keyDown == true)
                                {
                                    c.loc.Y += 64f;
                                    c.anim.SetAnimation("ladderdown");
                                    c.anim.key = -1;
                                }
                                else
                                {
                                    c.anim.SetAnimation("ladder");
                                }
                                break;
                            }
                        // Command 28 grounds the character in "land", stops it horizontally and
                        // shifts it by (face - 0.5) * 44, which is 22 units when face is 0 or 1.
                        // Command 29 does the same with "rearm" and (face - 0.5) * -100, which is
                        // 50 units the other way.
                        case 28:
                            {
                                c.state = Character.STATE_GROUND;
                                c.anim.SetAnimation("land");
                                c.loc.X += ((((float)c.face) - 0.5f) * 44f);
                                c.traj.X = 0f;
                                break;
                            }
                        case 29:
                            {
                                c.state = Character.STATE_GROUND;
                                c.anim.SetAnimation("rearm");
                                c.loc.X += ((((float)c.face) - 0.5f) * -100f);
                                c.traj.X = 0f;
                                break;
                            }
                        // Command 5 pushes the character against its facing, with signs opposite
                        // to command 4 and no charge scaling. Hovering monsters also slide.
                        case 5:
                            {
                                if (c.face == Character.FACE_LEFT)
                                {
                                    c.traj.X = (float)k.GetScriptCommand(i).iParam;
                                }
                                else
                                {
                                    c.traj.X = ((float)k.GetScriptCommand(i).iParam) * -1f;
                                }
                                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].hover == true)
                                {
                                    c.hoverSlide = true;
                                }
                                break;
                            }
                        // Commands 19 and 20 move to key iParam only while up or down,
                        // respectively, is held. They do not stop the loop.
                        case 19:
                            {
                                if (c.keys.keyUp == false)
                                {
                                    break;
                                }
                                c.anim.key = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Commands 73 and 74 turn stomping on and off.
                        case 73:
                            {
                                c.update.canStomp = true;
                                break;
                            }
                        case 74:
                            {
                                c.update.canStomp = false;
                                break;
                            }
                        // Command 72 jumps to iParam only once (downedCount below 1) and only
                        // below half max HP. For example, with max HP 1000 it fires at hp 499 but
                        // not at 500.
                        case 72:
                            {
                                if (c.hp >= c.stats.GetMaxHP() * 0.5f || c.update.downedCount >= 1)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                c.update.downedCount++;
                                breakLoop = true;
                                break;
                            }
                        // Command 86 damages the grabber by catalog attack * 0.01 * iParam; for
                        // example, attack 50 and iParam 20 deal 10. Command 94 instead applies
                        // buff 4 with that amount.
                        case 86:
                            {
                                if (c.grabbedBy <= -1)
                                {
                                    break;
                                }
                                CharMgr.character[c.grabbedBy].update.Damage(CharMgr.character[c.grabbedBy].loc + new Vector2(0f, -50f), MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].attack * 0.01f * ((float)k.GetScriptCommand(i).iParam), 0);
                                break;
                            }
                        case 94:
                            {
                                if (c.grabbedBy <= -1)
                                {
                                    break;
                                }
                                CharMgr.character[c.grabbedBy].buffs.SetBuff(4, MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].attack * 0.01f * ((float)k.GetScriptCommand(i).iParam), 1f);
                                break;
                            }
                        // Command 85 jumps to iParam only while hp is above 0.
                        case 85:
                            {
                                if (c.hp <= 0)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        // Commands 66, 67 and 68 jump to iParam on a coin toss of 0.25, 0.5 and
                        // 0.75 respectively, and stop the loop only when the jump is taken.
                        case 66:
                            {
                                if (Rand.CoinToss(0.25f) == false)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        // Command 100 jumps below phaseThresh percent of max HP, and command 107
                        // below crazeThresh percent. For example, phaseThresh 40 with max HP 1000
                        // fires under 400.
                        case 100:
                            {
                                if (c.hp >= MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].phaseThresh * 0.01f * c.stats.GetMaxHP())
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        case 107://Crazed check
                            {
                                if (c.hp >= MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].crazeThresh * 0.01f * c.stats.GetMaxHP())
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        case 67:
                            {
                                if (Rand.CoinToss(0.5f) == false)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        case 68:
                            {
                                if (Rand.CoinToss(0.75f) == false)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        // Command 79 jumps only when the collision value 20 units above the
                        // character is 0.
                        case 79:
                            {
                                if (CharCols.GetCol(c.loc + new Vector2(0f, -20f)) != 0)
                                {
                                    break;
                                }
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                        // Command 64 applies only to the catalog monster named "broken". It moves
                        // to key iParam when GetAllBuff or GetGoldenBuff reports true.
                        case 64:
                            {
                                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].name != "broken")
                                {
                                    break;
                                }
                                if (c.buffs.GetAllBuff() == true)
                                {
                                    c.anim.key = k.GetScriptCommand(i).iParam;
                                    break;
                                }
                                if (c.buffs.GetGoldenBuff() == true)
                                {
                                    c.anim.key = k.GetScriptCommand(i).iParam;
                                }
                                break;
                            }
                        case 20:
                            {
                                if (c.keys.keyDown == false)
                                {
                                    break;
                                }
                                c.anim.key = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 7:
                            {
                                this.gotos[GOTOKEY_LOWER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        case 8:
                            {
                                this.gotos[GOTOKEY_UPPER] = k.GetScriptCommand(i).iParam;
                                break;
                            }
                        // Command 1 switches to the sParam animation with key -1 but lets the
                        // remaining commands run. Command 2 jumps to frame iParam and stops the
                        // loop.
                        case 1:
                            {
                                c.anim.SetAnimation(k.GetScriptCommand(i).sParam);
                                c.anim.key = -1;
                                break;
                            }
                        case 2:
                            {
                                c.anim.Gotoframe(k.GetScriptCommand(i).iParam);
                                breakLoop = true;
                                break;
                            }
                    }
                }
                // Stopping here keeps the commands after a frame jump or animation swap from
                // acting on the new animation.
                if (breakLoop == true)
                {
                    break;
                }
            }
            return hasScript;
        }
        /// <summary>
        /// Frees the character from its grabber. The grabber is sent back to its last grounded spot
        /// in animation sParam, ethereal, and in ground or air state by height. Afterwards this
        /// character's grabbedBy is always -1, even when nothing was grabbing it.
        /// </summary>
        private void ShowGrabber(Character c, string sParam)
        {
            if (c.grabbedBy > -1)
            {
                Character grabber = CharMgr.character[c.grabbedBy];
                // For "blob" catalog monsters, the grabber is also recorded as the last character
                // to hit this one.
                if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].texture == "blob")
                {
                    c.lastHitBy = c.grabbedBy;
                }
                grabber.grabbing = -1;
                grabber.traj.X = 1f;
                grabber.traj.Y++;
                grabber.anim.SetAnimation(sParam);
                grabber.ethereal = true;
                // The grabber is put back at its last grounded location. If that point is more
                // than 200 units below this character, it is raised to this character's height
                // with 100 added to its vertical speed. For example, a victim at Y 300 and a
                // grabber at 600 moves the grabber to 300.
                grabber.loc = grabber.update.lastGroundedLoc;
                if (c.loc.Y + 200 < grabber.loc.Y)
                {
                    grabber.loc.Y = c.loc.Y;
                    grabber.traj.Y += 100f;
                }
                // Player grabbers get lastGroundedLoc restored from the copy kept for grabs.
                if (grabber.playerIdx > -1)
                {
                    grabber.update.lastGroundedLoc = grabber.update.grabLastGroundedLoc;
                }
                // The grabber stays grounded unless its position is now below the restored
                // lastGroundedLoc, in which case it starts in the air.
                grabber.state = Character.STATE_GROUND;
                if (grabber.loc.Y > grabber.update.lastGroundedLoc.Y)
                {
                    grabber.state = Character.STATE_AIR;
                }
            }
            CharMgr.character[c.ID].grabbedBy = -1;
        }
    }
}
