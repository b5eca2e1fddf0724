/*
 * Turns one character's input into per-frame flags that the rest of the character code reads. Each
 * Update wipes every flag with Clear, refreshes the player's input profile, and derives analog
 * vectors, held flags and one-frame press flags from its mappings. Debug helpers then add to that
 * input. One lets a co-op character mimic and trail the main player. The other turns a
 * left-trigger plus stick-click chord into debug taps with auto-repeat. The previous gamepad state
 * is kept between calls so stick and button edges can be detected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;

namespace ProjectTower.character
{
    public class CharKeys
    {
        /// <summary>
        /// Owning character, used to find the player's input profile and, for co-op follow, its
        /// position and animation.
        /// </summary>
        private Character c;

        public bool keyLeftRun;
        public bool keyRightRun;
        public bool keyLeftWalk;
        public bool keyRightWalk;
        public bool keyUp;
        public bool keyDown;
        public bool keyHoldX;
        public bool keyRelX;
        public bool keyRelY;
        public Vector2 keyMove;
        public Vector2 recentKeyMove;
        public bool keyLeftBackup;
        public bool keyRightBackup;

        public bool keyTapLeft;
        public bool keyTapRight;
        public bool keyTapUp;
        public bool keyTapDown;

        public bool keyUse;
        public bool keyKick;
        public bool keyAttack;
        public bool keyJump;
        public bool keyJumpHold;
        public bool keyOff;
        public bool keyDebugUp;
        public bool keyDebugDown;
        public bool keyDebugLeft;
        public bool keyDebugRight;
        /// <summary>
        /// Seconds the right stick has been held up while the debug chord is active; drives
        /// auto-repeat of keyDebugUp.
        /// </summary>
        private float debugUpWindow;
        /// <summary>
        /// Same as debugUpWindow for the stick held down, driving keyDebugDown.
        /// </summary>
        private float debugDownWindow;
        public bool keyDebugClick;

        public const int PENDING_KEY_NONE = 0;
        public const int PENDING_KEY_ROLL = 1;
        public const int PENDING_KEY_JUMP = 2;
        public const int PENDING_KEY_OFF = 3;
        public const int PENDING_KEY_BLOCK = 4;

        private float walkLeftFrame = 0;
        private float walkRightFrame = 0;

        public int pendingKey = PENDING_KEY_NONE;
        public bool keyStrong;
        public bool keyBlock;
        public bool keyToggleWeapon;
        public bool keySpecial;
        public bool keyDpadUp;
        public bool keyDpadDown;
        public bool keyDpadLeft;
        public bool keyDpadRight;
        public bool keyHoldTorch;
        public bool keyInv;
        public bool keyStart;

        /// <summary>
        /// Gamepad state from the previous Update, compared against the current one so debug flags
        /// fire only on the frame a threshold is crossed.
        /// </summary>
        GamePadState pgs;
        KeyboardState pks;

        /// <summary>
        /// Decremented by the frame time each Update while positive; KeyCounter reports it above
        /// 0.6.
        /// </summary>
        private float counterFrame;
        const float COUNTER_MAX = 1.0f;
        const float COUNTER_WINDOW = 0.4f;

        public bool keyTest;
        public bool keyRoll;
        public bool keyItem;
        public Vector2 lookVec;
        public bool keyHoldB;
        public bool keyHoldY;

        public CharKeys(Character c)
        {
            this.c = c;           
        }

        /// <summary>
        /// Resets every per-frame flag and both vectors to false or zero. pendingKey, recentKeyMove
        /// and the debug repeat windows are left untouched, so they survive across frames.
        /// </summary>
        public void Clear()
        {
            keyTapLeft = false;
            keyTapRight = false;
            keyTapUp = false;
            keyTapDown = false;

            keyLeftRun = false;
            keyRightRun = false;
            keyLeftWalk = false;
            keyRightWalk = false;
            keyItem = false;
            keyUse = false;
            keyHoldY = false;
            keyHoldB = false;
            keyOff = false;
            keyUp = false;
            keyDown = false;
            keyToggleWeapon = false;
            keyJumpHold = false;
            keyMove.X = keyMove.Y = 0;
            keyAttack = false;
            keyJump = false;
            keyBlock = false;
            keyStrong = false;
            lookVec.X = lookVec.Y = 0;
            keyInv = false;
            keyTest = false;
            keyHoldX = false;
            keyRoll = false;
            keySpecial = false;
            keyKick = false;
            keyLeftBackup = false;
            keyRightBackup = false;
            keyDebugLeft = false;
            keyDebugRight = false;
            keyDebugUp = false;
            keyDebugDown = false;
            keyDebugClick = false;

            keyDpadUp = false;
            keyDpadDown = false;
            keyDpadLeft = false;
            keyDpadRight = false;
            keyHoldTorch = false;
            keyStart = false;

        }
        /// <summary>
        /// Fills the flags for this frame from the player's input profile: held actions give the
        /// movement, look and hold flags, presses (down now, up last frame) the one-shot actions.
        /// The offhand action blocks while held and fires the offhand when pressed.
        /// </summary>
        public void Update(int gamepadIdx)
        {
            // Clear runs first so a flag set last frame, for example by co-op follow, cannot leak
            // into this one.
            Clear();
            config.InputProfile prof = config.InputMgr.inputProfile[config.InputMgr.GetProfIdx(c.GetPlayer())];
            // The profile is refreshed before its mappings are read, so pressed and prevPressed
            // describe this frame and the last.
            prof.Update(gamepadIdx);
            config.InputMapping[] m = prof.inputMapping;

            // Opposite directions cancel. With right at 1 and left at 0.4, X is 0.6; down minus up
            // makes positive Y point down.
            keyMove = new Vector2(m[config.InputProfile.KEY_RIGHT].pressedVal - m[config.InputProfile.KEY_LEFT].pressedVal,
                m[config.InputProfile.KEY_DOWN].pressedVal - m[config.InputProfile.KEY_UP].pressedVal);
            lookVec = new Vector2(m[config.InputProfile.KEY_LOOK_RIGHT].pressedVal - m[config.InputProfile.KEY_LOOK_LEFT].pressedVal,
                m[config.InputProfile.KEY_LOOK_DOWN].pressedVal - m[config.InputProfile.KEY_LOOK_UP].pressedVal);
            // A stick pushed less than half way walks; keys always run.
            keyRightRun = m[config.InputProfile.KEY_RIGHT].pressed && m[config.InputProfile.KEY_RIGHT].pressedVal > 0.5f;
            keyRightWalk = m[config.InputProfile.KEY_RIGHT].pressed && !keyRightRun;
            keyLeftRun = m[config.InputProfile.KEY_LEFT].pressed && m[config.InputProfile.KEY_LEFT].pressedVal > 0.5f;
            keyLeftWalk = m[config.InputProfile.KEY_LEFT].pressed && !keyLeftRun;
            keyUp = m[config.InputProfile.KEY_UP].pressed;
            keyDown = m[config.InputProfile.KEY_DOWN].pressed;
            keyTapLeft = Press(m, config.InputProfile.KEY_LEFT);
            keyTapRight = Press(m, config.InputProfile.KEY_RIGHT);
            keyTapUp = Press(m, config.InputProfile.KEY_UP);
            keyTapDown = Press(m, config.InputProfile.KEY_DOWN);

            // Attack, strong, dodge and jump each give a press flag for the one-shot action and a
            // hold flag for as long as the button stays down.
            keyAttack = Press(m, config.InputProfile.KEY_ATTACK);
            keyHoldX = m[config.InputProfile.KEY_ATTACK].pressed;
            keyStrong = Press(m, config.InputProfile.KEY_STRONG);
            keyHoldY = m[config.InputProfile.KEY_STRONG].pressed;
            keyJump = Press(m, config.InputProfile.KEY_JUMP);
            keyJumpHold = m[config.InputProfile.KEY_JUMP].pressed;
            keyUse = Press(m, config.InputProfile.KEY_USE);
            keyRoll = Press(m, config.InputProfile.KEY_DODGE);
            keyHoldB = m[config.InputProfile.KEY_DODGE].pressed;
            keyOff = Press(m, config.InputProfile.KEY_OFFHAND);
            keyBlock = m[config.InputProfile.KEY_OFFHAND].pressed;
            keyToggleWeapon = Press(m, config.InputProfile.KEY_SWITCH_LOADOUT);
            keyInv = Press(m, config.InputProfile.KEY_INVENTORY);
            keyItem = Press(m, config.InputProfile.KEY_USE_ITEM);
            keyDpadLeft = Press(m, config.InputProfile.KEY_ITEM_LEFT);
            keyDpadRight = Press(m, config.InputProfile.KEY_ITEM_RIGHT);
            // The torch mapping feeds two flags: held for the hold-torch flag, and its press edge
            // doubles as the d-pad-down tap.
            keyHoldTorch = m[config.InputProfile.KEY_TORCH].pressed;
            keyDpadDown = Press(m, config.InputProfile.KEY_TORCH);

            // Co-op follow runs after the real input is read, so it mostly ORs extra flags on top
            // of it, apart from clearing keyJump on ladders.
            UpdateDebugCoopFollow();
            // With no gamepad (negative index) an empty GamePadState is used, whose sticks and
            // triggers read zero, so no debug flag can fire.
            GamePadState gs = gamepadIdx >= 0 ? GamePad.GetState((PlayerIndex)gamepadIdx) : new GamePadState();
            UpdateDebug(gs);
            // pgs is stored only after UpdateDebug has compared against it; moving this line
            // earlier would break every debug edge check.
            pgs = gs;
            if (counterFrame > 0) { counterFrame -= Game1.frameTime; }
        }

        /// <summary>
        /// True only on the first frame a mapping is down. A button held for three frames gives
        /// true, false, false.
        /// </summary>
        private static bool Press(config.InputMapping[] m, int idx)
        {
            return m[idx].pressed && !m[idx].prevPressed;
        }

        public bool KeyCounter()
        {
            return counterFrame > 0.6f;
        }
        /// <summary>
        /// When debug co-op follow is on, the co-op player's living character steers itself toward
        /// the main player's character. It copies that character's attack, strong and roll presses
        /// and snaps to it when they drift too far apart.
        /// </summary>
        private void UpdateDebugCoopFollow()
        {
            if (c.playerIdx == GameStateManager.coopPlayerIdx && debug.DebugMgr.coopFollow && c.dyingFrame <= 0)
            {
                Character c2 = CharMgr.GetPlayerCharacter(GameStateManager.GetMainPlayer());
                // A 50-unit dead zone on each side keeps the follower from jittering left and
                // right when roughly level.
                if (c2.loc.X > c.loc.X + 50)
                {
                    keyRightRun = true;
                }
                if (c2.loc.X < c.loc.X - 50)
                {
                    keyLeftRun = true;
                }
                // The main character being more than 100 units higher (smaller Y) makes the
                // follower jump and press up.
                if (c2.loc.Y < c.loc.Y - 100)
                {
                    keyJump = true;
                    keyUp = true;
                }
                if (c2.keys.keyAttack)
                {
                    keyAttack = true;
                }
                if (c2.keys.keyStrong)
                {
                    keyStrong = true;
                }
                if (c2.keys.keyRoll)
                {
                    keyRoll = true;
                }
                
                
                // While the follower holds the plain ladder animation, it climbs down if the main
                // character is level or lower and climbs up otherwise.
                if (c.anim.animName == "ladder")
                {
                    
                    if (c2.loc.Y >= c.loc.Y)
                    {
                    
                        keyDown = true;
                    }
                    if (c2.loc.Y < c.loc.Y)
                    {

                        keyUp = true;
                    }
                    
                }
                // If the main character is on any ladder state, a follower already on a ladder
                // climbs toward it with jumping suppressed. A follower off the ladder is
                // teleported onto the main character's position, animation and facing.
                if (c2.anim.animName == "ladder" || 
                    c2.anim.animName == "ladderup" || 
                    c2.anim.animName == "ladderdown" ||
                    c2.anim.animName == "ladderupoff")
                {
                    if (c.anim.animName == "ladder" || 
                        c.anim.animName == "ladderup" || 
                        c.anim.animName == "ladderdown" || 
                        c.anim.animName == "ladderupoff" ||
                        c.anim.animName == "ladderupon")
                    {
                        keyJump = false;
                        if (c2.loc.Y < c.loc.Y)
                        {
                            keyUp = true;
                        }
                        if (c2.loc.Y > c.loc.Y)
                        {
                            keyDown = true;
                        }
                    }
                    else
                    {
                        c.loc = c2.loc;
                        c.anim.SetAnimation(c2.anim.animName);
                        c.face = c2.face;
                    }
                }
                // Beyond 400 units, compared squared to avoid a square root, the follower is
                // placed on the main character and its trajectory zeroed.
                if ((c2.loc - c.loc).LengthSquared() > 400 * 400)
                {
                    c.loc = c2.loc;
                    c.traj = new Vector2();
                }
                if (debug.DebugMgr.noClip)
                {
                    // In no-clip the follower closes a fraction of the gap each frame; at a frame
                    // time of 1/60 that is one sixth of the remaining distance.
                    c.loc += (c2.loc - c.loc) * Game1.frameTime * 10;
                }

            }
        }
        /// <summary>
        /// Produces debug taps only while the left trigger is past 0.3 and the left stick is
        /// clicked. Stick directions and the right-stick click fire on the frame they cross their
        /// threshold, judged against pgs.
        /// </summary>
        private void UpdateDebug(GamePadState gs)
        {

            if (gs.Triggers.Left > 0.3f)
            {
                
                if (gs.Buttons.LeftStick == ButtonState.Pressed)
                {
                    if (gs.ThumbSticks.Right.Y > 0.3f)
                    {
                        if (pgs.ThumbSticks.Right.Y <= 0.3f)
                        {
                            keyDebugUp = true;
                            
                        }
                        
                    }
                    if (gs.ThumbSticks.Right.Y < -0.3f)
                    {
                        if (pgs.ThumbSticks.Right.Y >= -0.3f)
                        {
                            keyDebugDown = true;
                            
                        }
                        
                    }
                    // Holding the stick up accumulates real time. Past 0.5 s keyDebugUp fires, and
                    // 0.05 s is taken back, so it keeps repeating about every 0.05 s while held.
                    // Releasing resets the window.
                    if (gs.ThumbSticks.Right.Y > 0.3f)
                    {
                        debugUpWindow += Game1.realTime;
                        if (debugUpWindow > 0.5f)
                        {
                            keyDebugUp = true;
                            debugUpWindow -= 0.05f;
                        }
                    }
                    else
                    {
                        debugUpWindow = 0;
                    }
                    // Same auto-repeat for down; left and right below have only the single edge
                    // tap.
                    if (gs.ThumbSticks.Right.Y < -0.3f)
                    {
                        debugDownWindow += Game1.realTime;
                        if (debugDownWindow > 0.5f)
                        {
                            keyDebugDown = true;
                            debugDownWindow -= 0.05f;
                        }
                    }
                    else
                    {
                        debugDownWindow = 0;
                    }
                    if (gs.ThumbSticks.Right.X > 0.3f)
                    {
                        if (pgs.ThumbSticks.Right.X <= 0.3f)
                        {
                            keyDebugRight = true;
                        }
                        
                    }
                    if (gs.ThumbSticks.Right.X < -0.3f)
                    {
                        if (pgs.ThumbSticks.Right.X >= -0.3f)
                        {
                            keyDebugLeft = true;
                        }
                        
                    }
                    if (gs.Buttons.RightStick == ButtonState.Pressed)
                    {
                        if (pgs.Buttons.RightStick == ButtonState.Released)
                        {
                            keyDebugClick = true;
                        }
                    }
                }
            }
        }
    }
}
