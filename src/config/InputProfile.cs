/*
 * Maps one player's 24 logical game inputs to up to three raw binding codes each, and turns each
 * frame's keyboard, gamepad and mouse state into pressed, previous-pressed and analog strength
 * values per input. The constructor stores the player index and calls Reset to build the default
 * mapping array, which must exist before Update runs. Update is polled once per frame and also
 * records whether keyboard/mouse or gamepad input came last, and GetKeyName and IsMouseKeyActive
 * read that flag. WriteConfig and ReadConfig turn the bindings into "name=code|code|code" lines
 * and back. CheckConflict supports rebinding by finding which gameplay input already uses a code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectTower.gamestate;

using Salt = ProjectTower.player;

namespace ProjectTower.config
{
    /// <summary>
    /// One instance exists per player index, held in ID; only index 0 takes keyboard and mouse
    /// input, while any index can read a gamepad.
    /// </summary>
    public class InputProfile
    {
        /// <summary>
        /// Indices into inputMapping; TOTAL_KEYS sizes the array and bounds every loop over it.
        /// Indices below KEY_ACCEPT (0 to 19) are the gameplay inputs that CheckConflict scans,
        /// while 20 to 23 are menu inputs left out of that check.
        /// </summary>
        public const int KEY_LEFT = 0, KEY_RIGHT = 1, KEY_UP = 2, KEY_DOWN = 3, KEY_ATTACK = 4, KEY_STRONG = 5, KEY_JUMP = 6, KEY_USE = 7,
            KEY_DODGE = 8, KEY_OFFHAND = 9, KEY_SWITCH_LOADOUT = 10, KEY_INVENTORY = 11, KEY_USE_ITEM = 12, KEY_ITEM_LEFT = 13, KEY_ITEM_RIGHT = 14, KEY_TORCH = 15,
            KEY_LOOK_LEFT = 16, KEY_LOOK_RIGHT = 17, KEY_LOOK_UP = 18, KEY_LOOK_DOWN = 19, KEY_ACCEPT = 20, KEY_CANCEL = 21, KEY_Y_OPTION = 22, KEY_X_OPTION = 23, TOTAL_KEYS = 24;

        /// <summary>
        /// Each entry holds three binding slots in keys[] with matching display names in keyName[].
        /// Reset puts the keyboard or mouse binding in slot 0 and the gamepad binding in slot 1,
        /// and fills slot 2 only for a few menu inputs, leaving KEY_NONE in the rest.
        /// </summary>
        public InputMapping[] inputMapping;

        /// <summary>
        /// Set true by the constructor; GetKeyName prefers the slot 2 binding only while this is
        /// true.
        /// </summary>
        public bool mouseEnable;
        public bool showMouse;
        /// <summary>
        /// Set true by Update whenever a bound keyboard key is held; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool keysEnable;
        /// <summary>
        /// Tracks the last input family: keyboard and mouse presses set it true and a gamepad press
        /// sets it false. It starts false, so GetKeyName and IsMouseKeyActive report gamepad mode
        /// until the first keyboard or mouse input.
        /// </summary>
        public bool keyMouseEnable;
        public Vector2 mouseVec;
        /// <summary>
        /// Mouse button snapshot taken at the start of each Update and read again later in that
        /// same call to fill mouse-bound inputs.
        /// </summary>
        public ButtonState msLeftButton;
        public ButtonState msRightButton;
        public ButtonState msMiddleButton;
        public ButtonState msXButton1;
        public ButtonState msXButton2;
        /// <summary>
        /// Hold the keyboard and gamepad states from the most recent Update, written at its end.
        /// </summary>
        private KeyboardState pks;
        private GamePadState pgs;

        /// <summary>
        /// Player index given to the constructor; it is passed into every InputMapping and gates
        /// keyboard and mouse handling to index 0.
        /// </summary>
        int ID;

        /// <summary>
        /// Keyboard bindings are stored as the integer value of the Keys enum, which Update later
        /// compares against (int)key for each held key.
        /// </summary>
        private static int GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys key)
        {
            return ((int)key);
        }

        /// <summary>
        /// Builds a new array, so any bindings loaded through ReadConfig and the current pressed
        /// state are discarded. Bindings ReadConfig never touches keep these defaults.
        /// </summary>
        public void Reset()
        {
            int i = ID;
            inputMapping = new InputMapping[TOTAL_KEYS];

            inputMapping[KEY_LEFT] = new InputMapping(i, "left", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.A), InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT, InputMapping.KEY_NONE);
            inputMapping[KEY_RIGHT] = new InputMapping(i, "right", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.D), InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT, InputMapping.KEY_NONE);
            inputMapping[KEY_UP] = new InputMapping(i, "up", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.W), InputMapping.KEY_GAMEPAD_L_ANALOG_UP, InputMapping.KEY_NONE);
            inputMapping[KEY_DOWN] = new InputMapping(i, "down", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.S), InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN, InputMapping.KEY_NONE);
            // Attack and strong attack take a mouse code in slot 0 instead of a keyboard key, so
            // Update fills them from the mouse step, not the keyboard step.
            inputMapping[KEY_ATTACK] = new InputMapping(i, "attack", InputMapping.KEY_LEFT_MOUSE, InputMapping.KEY_GAMEPAD_BUTTON_X, InputMapping.KEY_NONE);
            inputMapping[KEY_STRONG] = new InputMapping(i, "strong", InputMapping.KEY_RIGHT_MOUSE, InputMapping.KEY_GAMEPAD_BUTTON_Y, InputMapping.KEY_NONE);
            inputMapping[KEY_USE] = new InputMapping(i, "use", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.C), InputMapping.KEY_GAMEPAD_BUTTON_B, InputMapping.KEY_NONE);
            // Space is bound to both jump and accept; this does not count as a conflict because
            // CheckConflict scans only indices below KEY_ACCEPT.
            inputMapping[KEY_JUMP] = new InputMapping(i, "jump", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Space), InputMapping.KEY_GAMEPAD_BUTTON_A, InputMapping.KEY_NONE);
            inputMapping[KEY_DODGE] = new InputMapping(i, "dodge", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.LeftShift), InputMapping.KEY_GAMEPAD_BUTTON_R2, InputMapping.KEY_NONE);
            inputMapping[KEY_OFFHAND] = new InputMapping(i, "offhand", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.LeftControl), InputMapping.KEY_GAMEPAD_BUTTON_L2, InputMapping.KEY_NONE);
            inputMapping[KEY_SWITCH_LOADOUT] = new InputMapping(i, "switch_loadout", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Tab), InputMapping.KEY_GAMEPAD_BUTTON_L1, InputMapping.KEY_NONE);
            // Escape is shared with KEY_CANCEL in the same way, and Tab is shared between
            // switch_loadout and y_option.
            inputMapping[KEY_INVENTORY] = new InputMapping(i, "inventory", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Escape), InputMapping.KEY_GAMEPAD_BUTTON_START, InputMapping.KEY_NONE);
            inputMapping[KEY_USE_ITEM] = new InputMapping(i, "use_item", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.F), InputMapping.KEY_GAMEPAD_BUTTON_R1, InputMapping.KEY_NONE);
            inputMapping[KEY_ITEM_LEFT] = new InputMapping(i, "item_left", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Q), InputMapping.KEY_GAMEPAD_DPAD_LEFT, InputMapping.KEY_NONE);
            inputMapping[KEY_ITEM_RIGHT] = new InputMapping(i, "item_right", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.E), InputMapping.KEY_GAMEPAD_DPAD_RIGHT, InputMapping.KEY_NONE);
            inputMapping[KEY_TORCH] = new InputMapping(i, "torch", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.R), InputMapping.KEY_GAMEPAD_DPAD_DOWN, InputMapping.KEY_NONE);
            inputMapping[KEY_LOOK_LEFT] = new InputMapping(i, "look_left", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Left), InputMapping.KEY_GAMEPAD_R_ANALOG_LEFT, InputMapping.KEY_NONE);
            inputMapping[KEY_LOOK_RIGHT] = new InputMapping(i, "look_right", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Right), InputMapping.KEY_GAMEPAD_R_ANALOG_RIGHT, InputMapping.KEY_NONE);
            inputMapping[KEY_LOOK_UP] = new InputMapping(i, "look_up", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Up), InputMapping.KEY_GAMEPAD_R_ANALOG_UP, InputMapping.KEY_NONE);
            inputMapping[KEY_LOOK_DOWN] = new InputMapping(i, "look_down", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Down), InputMapping.KEY_GAMEPAD_R_ANALOG_DOWN, InputMapping.KEY_NONE);
            // One of the few entries with a slot 2 binding. GetKeyName can show that slot, but
            // Update's slot loop covers only slots 0 and 1.
            inputMapping[KEY_ACCEPT] = new InputMapping(i, "accept", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Space), InputMapping.KEY_GAMEPAD_BUTTON_A, InputMapping.KEY_LEFT_MOUSE);
            inputMapping[KEY_CANCEL] = new InputMapping(i, "cancel", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Escape), InputMapping.KEY_GAMEPAD_BUTTON_B, InputMapping.KEY_NONE);
            inputMapping[KEY_Y_OPTION] = new InputMapping(i, "y_option", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Tab), InputMapping.KEY_GAMEPAD_BUTTON_Y, InputMapping.KEY_RIGHT_MOUSE);
            // Backspace fills both slot 0 and slot 2 of this input.
            inputMapping[KEY_X_OPTION] = new InputMapping(i, "x_option", GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Back), InputMapping.KEY_GAMEPAD_BUTTON_X, GetKeyFromScancode(Microsoft.Xna.Framework.Input.Keys.Back)); // Backspace
        }

        public InputProfile(int idx)
        {
            // ID must be set before Reset, because Reset copies it into each InputMapping it
            // creates.
            ID = idx;

            Reset();

            // Set after Reset; Reset does not touch this field.
            mouseEnable = true;
        }

        /// <summary>
        /// Call once per frame. gamepadIdx selects the gamepad to read, and a negative value means
        /// this player has none. Results go into each mapping's pressed, prevPressed and
        /// pressedVal. pressedVal ends in the range 0 to 1 for keyboard and gamepad sources and is
        /// left at 0 by the mouse step.
        /// </summary>
        public void Update(int gamepadIdx)
        {
            // The keyboard is read through GlobalInputMgr and not directly, while the mouse below
            // is read directly from Mouse.GetState.
            KeyboardState curKeys = ProjectTower.gamestate.GlobalInputMgr.GetKeyboardState();

            // A negative index yields a default GamePadState with every button released and sticks
            // and triggers at zero, so nothing below can fire from it. GamePadDeadZone.None
            // returns raw stick values, so the 0.3 thresholds below act as the only dead zone.
            GamePadState curGamepad = gamepadIdx >= 0 ? GamePad.GetState((PlayerIndex)gamepadIdx, GamePadDeadZone.None) : new GamePadState();
            MouseState curMouse = Mouse.GetState();
            msLeftButton = curMouse.LeftButton;
            msRightButton = curMouse.RightButton;
            msMiddleButton = curMouse.MiddleButton;
            msXButton1 = curMouse.XButton1;
            msXButton2 = curMouse.XButton2;

            // Reset key states

            for (int i = 0; i < TOTAL_KEYS; i++)
            {
                // The previous value has to be copied before pressed is cleared, so callers can
                // detect the frame a press starts or ends by comparing pressed with prevPressed.
                inputMapping[i].prevPressed = inputMapping[i].pressed;
                inputMapping[i].pressed = false;
                inputMapping[i].pressedVal = 0; // 0 to 1 explaining how far the input is pressed. EG: trigger press, or controller direction
            }

            // The outer loop covers binding slots 0 and 1, and each source runs once per slot. A
            // keyboard code placed in slot 1, or a gamepad code in slot 0, therefore still works.
            for (int j = 0; j < 2; j++)
            {
                // Keyboard input is read only for player index 0.
                if (ID == 0) // Only player 1 can use keys
                {
                    Keys[] pressedKeys = curKeys.GetPressedKeys();
                    // Every held key is compared against slot j of every mapping, so one key can
                    // press several inputs. For example, Space presses both jump and accept under
                    // the defaults.
                    foreach (Keys key in pressedKeys)
                    {
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == (int)key)
                            {
                                inputMapping[i].pressed = true;
                                inputMapping[i].pressedVal = 1;

                                keysEnable = true; // used to auto select keys 
                                keyMouseEnable = true; // used to auto select keys vs not
                            }
                        }
                    }
                }

                if (gamepadIdx >= 0)
                {
                    // The whole gamepad step is skipped when GameStateManager reports this gamepad
                    // as taken by a coop player for this ID.
                    if (!GameStateManager.IsGamepadUsedByCoopPlayer(ID, gamepadIdx))
                    {
                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            bool pressed = false;
                            // -1 marks a digital source with no analog magnitude. Only the stick
                            // and trigger cases below overwrite it.
                            float pressedVal = -1;

                            int binding = inputMapping[i].keys[j];
                            switch (binding)
                            {
                                case InputMapping.KEY_GAMEPAD_BUTTON_A:
                                    if (curGamepad.Buttons.A == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_B:
                                    if (curGamepad.Buttons.B == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_X:
                                    if (curGamepad.Buttons.X == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_Y:
                                    if (curGamepad.Buttons.Y == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_L3:
                                    if (curGamepad.Buttons.LeftStick == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_R3:
                                    if (curGamepad.Buttons.RightStick == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_SELECT:
                                    if (curGamepad.Buttons.Back == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_START:
                                    if (curGamepad.Buttons.Start == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_L1:
                                    if (curGamepad.Buttons.LeftShoulder == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_R1:
                                    if (curGamepad.Buttons.RightShoulder == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                // Stick cases flip the sign so the bound direction reads as
                                // positive. For example, a left stick X of -0.5 passes the -0.3
                                // test for L_ANALOG_LEFT with pressedVal 0.5. The same reading
                                // gives L_ANALOG_RIGHT a pressedVal of -0.5, which the clamp in
                                // the else branch turns into 0.
                                case InputMapping.KEY_GAMEPAD_L_ANALOG_LEFT:
                                    if (curGamepad.ThumbSticks.Left.X < -0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = -curGamepad.ThumbSticks.Left.X;
                                    break;
                                case InputMapping.KEY_GAMEPAD_L_ANALOG_RIGHT:
                                    if (curGamepad.ThumbSticks.Left.X > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.ThumbSticks.Left.X;
                                    break;
                                case InputMapping.KEY_GAMEPAD_L_ANALOG_DOWN:
                                    if (curGamepad.ThumbSticks.Left.Y < -0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = -curGamepad.ThumbSticks.Left.Y;
                                    break;
                                case InputMapping.KEY_GAMEPAD_L_ANALOG_UP:
                                    if (curGamepad.ThumbSticks.Left.Y > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.ThumbSticks.Left.Y;
                                    break;
                                case InputMapping.KEY_GAMEPAD_R_ANALOG_LEFT:
                                    if (curGamepad.ThumbSticks.Right.X < -0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = -curGamepad.ThumbSticks.Right.X;
                                    break;
                                case InputMapping.KEY_GAMEPAD_R_ANALOG_RIGHT:
                                    if (curGamepad.ThumbSticks.Right.X > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.ThumbSticks.Right.X;
                                    break;
                                case InputMapping.KEY_GAMEPAD_R_ANALOG_DOWN:
                                    if (curGamepad.ThumbSticks.Right.Y < -0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = -curGamepad.ThumbSticks.Right.Y;
                                    break;
                                case InputMapping.KEY_GAMEPAD_R_ANALOG_UP:
                                    if (curGamepad.ThumbSticks.Right.Y > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.ThumbSticks.Right.Y;
                                    break;
                                // Triggers report 0 to 1, so they need no sign flip. A trigger
                                // must go past 0.3 to count as pressed.
                                case InputMapping.KEY_GAMEPAD_BUTTON_L2:
                                    if (curGamepad.Triggers.Left > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.Triggers.Left;
                                    break;
                                case InputMapping.KEY_GAMEPAD_BUTTON_R2:
                                    if (curGamepad.Triggers.Right > 0.3f)
                                    {
                                        pressed = true;
                                    }
                                    pressedVal = curGamepad.Triggers.Right;
                                    break;
                                case InputMapping.KEY_GAMEPAD_DPAD_LEFT:
                                    if (curGamepad.DPad.Left == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_DPAD_RIGHT:
                                    if (curGamepad.DPad.Right == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_DPAD_UP:
                                    if (curGamepad.DPad.Up == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                                case InputMapping.KEY_GAMEPAD_DPAD_DOWN:
                                    if (curGamepad.DPad.Down == ButtonState.Pressed)
                                    {
                                        pressed = true;
                                    }
                                    break;
                            }

                            if (pressed)
                            {
                                inputMapping[i].pressed = true;
                                // A digital button has no magnitude, so a press is stored as full
                                // strength 1.
                                if (pressedVal < 0)
                                {
                                    inputMapping[i].pressedVal = 1;
                                }
                                else
                                {
                                    // Max keeps the larger value when a keyboard press or the
                                    // other slot's pass has already set this input. A keyboard
                                    // value of 1 therefore is not lowered by a partly tilted
                                    // stick.
                                    inputMapping[i].pressedVal = Math.Max(inputMapping[i].pressedVal, pressedVal);
                                }

                                // A gamepad press switches GetKeyName and IsMouseKeyActive to
                                // gamepad mode. The mouse step runs after this in each slot pass,
                                // so a held mouse button sets the flag back to true in the same
                                // frame.
                                keyMouseEnable = false; // Gamepad Input = keyMouseEnable is false
                            }
                            else // Pass along analog detected input
                            {
                                // An analog input below its threshold still passes its strength
                                // through. A stick at 0.2 leaves pressed false but pressedVal 0.2,
                                // which gives gradual movement below the press threshold.
                                inputMapping[i].pressedVal = Math.Max(inputMapping[i].pressedVal, pressedVal);
                                // Negative values, from the -1 digital sentinel or a stick pushed
                                // the other way, are clamped so pressedVal never drops below 0.
                                if (inputMapping[i].pressedVal < 0) inputMapping[i].pressedVal = 0;
                            }
                        }
                    }
                }
            
                // Mouse only for main player
                if (ProjectTower.gamestate.GameStateManager.activeFocus && ID == 0)
                {
                    // Mouse buttons count only when GameStateManager.activeFocus is set and this
                    // is player index 0. Any held button switches to keyboard/mouse mode even if
                    // no input is bound to it.
                    if (msLeftButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true; // Mouse Input = keyMouseEnable is true

                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == InputMapping.KEY_LEFT_MOUSE)
                            {
                                // The mouse step sets only pressed and leaves pressedVal at
                                // whatever the earlier steps produced.
                                inputMapping[i].pressed = true;
                            }
                        }
                    }

                    if (msRightButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true; // Mouse Input = keyMouseEnable is true

                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == InputMapping.KEY_RIGHT_MOUSE)
                            {
                                inputMapping[i].pressed = true;
                            }
                        }
                    }

                    if (msMiddleButton == ButtonState.Pressed)
                    {
                        keyMouseEnable = true; // Mouse Input = keyMouseEnable is true

                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == InputMapping.KEY_MIDDLE_MOUSE)
                            {
                                inputMapping[i].pressed = true;
                            }
                        }
                    }

                    if (msXButton1 == ButtonState.Pressed)
                    {
                        keyMouseEnable = true; // Mouse Input = keyMouseEnable is true

                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == InputMapping.KEY_MOUSE_X1)
                            {
                                inputMapping[i].pressed = true;
                            }
                        }
                    }

                    if (msXButton2 == ButtonState.Pressed)
                    {
                        keyMouseEnable = true; // Mouse Input = keyMouseEnable is true

                        for (int i = 0; i < TOTAL_KEYS; i++)
                        {
                            if (inputMapping[i].keys[j] == InputMapping.KEY_MOUSE_X2)
                            {
                                inputMapping[i].pressed = true;
                            }
                        }
                    }
                }
            }
            // These are stored after all slot passes so they hold the state that this frame's
            // Update used.
            pks = curKeys;
            pgs = curGamepad;
        }

        /// <summary>
        /// Appends one line per input in index order, holding all three slots as integers. With the
        /// defaults, the jump line begins "jump=32|" because Keys.Space has the value 32.
        /// </summary>
        internal void WriteConfig(List<string> config)
        {
            for (int i = 0; i < TOTAL_KEYS; i++)
            {
                // Layout: InputName=Key1|Key2|Key3

                config.Add(inputMapping[i].configName + "=" + inputMapping[i].keys[0].ToString() + "|" + inputMapping[i].keys[1].ToString() + "|" + inputMapping[i].keys[2].ToString());
            }
        }

        /// <summary>
        /// Applies one parsed config line. name is matched against each configName, and those names
        /// are all distinct, so at most one mapping changes. A name with no match changes nothing.
        /// </summary>
        internal void ReadConfig(String name, String val)
        {
            for (int i = 0; i < TOTAL_KEYS; i++)
            {
                if (inputMapping[i].configName == name)
                {
                    // A value with no '|' is ignored, so that input keeps its current binding,
                    // usually the Reset default.
                    if (val.Contains('|'))
                    {
                        try
                        {
                            String[] keys = val.Split('|');

                            // Two codes fill slots 0 and 1 and set slot 2 to KEY_NONE. Each
                            // display name is taken from InputMapping.IntKeyToName for its code.
                            if (keys.Length == 2) // only 2 inputs, remove the 2nd third input, make the invalid
                            {
                                int key1 = Convert.ToInt32(keys[0]);
                                int key2 = Convert.ToInt32(keys[1]);
                                inputMapping[i].SetKey(key1, InputMapping.IntKeyToName(key1), key2, InputMapping.IntKeyToName(key2), InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE));
                            }
                            else if (keys.Length == 3)
                            {
                                int key1 = Convert.ToInt32(keys[0]);
                                int key2 = Convert.ToInt32(keys[1]);
                                int key3 = Convert.ToInt32(keys[2]);
                                inputMapping[i].SetKey(key1, InputMapping.IntKeyToName(key1), key2, InputMapping.IntKeyToName(key2), key3, InputMapping.IntKeyToName(key3));
                            }
                            else
                            {
                                // Any other part count, such as four codes, unbinds all three
                                // slots.
                                inputMapping[i].SetKey(InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE), InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE), InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Convert.ToInt32 throws on an empty or non-numeric part or an
                            // out-of-range number. SetKey runs only after every part has
                            // converted, so a failure never leaves a half-updated mapping; the
                            // whole input is set to KEY_NONE instead.
                            System.Diagnostics.Debug.WriteLine("Exception found reading InputProfile for input #" + name + " // " + ex.ToString());
                            System.Diagnostics.Debug.WriteLine("Setting input to invalid...");

                            inputMapping[i].SetKey(InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE), InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE), InputMapping.KEY_NONE, InputMapping.IntKeyToName(InputMapping.KEY_NONE));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for player index 0 after its latest input came from keyboard or mouse.
        /// </summary>
        internal bool IsMouseKeyActive()
        {
            if (keyMouseEnable && ID == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks which binding's display name to show for an input, based on the current mode.
        /// Codes above -6 are treated as keyboard or mouse, and codes of -6 or below as gamepad.
        /// When no slot fits the current mode, the name for slot 0 is returned.
        /// </summary>
        internal StringBuilder GetKeyName(int inputIdx)
        {
            if (keyMouseEnable && ID == 0)
            {
                // Slot 2 is considered only while mouseEnable is set and a main player exists. It
                // is also skipped while that player's menu is at level 8 and the Upgrades entry at
                // level 8 is on page 3.
                if (mouseEnable && Salt.PlayerMgr.GetMainPlayer() != null
                    && !(Salt.PlayerMgr.GetMainPlayer().dialog.menuMgr.curLev == 8 && ((Salt.dialog.levels.Upgrades)Salt.PlayerMgr.GetMainPlayer().dialog.menuMgr.menuLevel[8]).page == 3 ))
                {
                    // In that case a slot 2 code from -5 to -1 takes priority. For accept under
                    // the defaults, this would show slot 2's name instead of slot 0's Space.
                    if (inputMapping[inputIdx].keys[2] > -6 && inputMapping[inputIdx].keys[2] < 0)
                    {
                        return inputMapping[inputIdx].keyName[2];
                    }
                }
                // Keyboard/mouse mode otherwise uses slot 0 if its code is above -6, then slot 1.
                // Keyboard codes come from the Keys enum and are never negative, so they always
                // pass this test.
                if (inputMapping[inputIdx].keys[0] > -6)
                {
                    return inputMapping[inputIdx].keyName[0];
                }
                else if (inputMapping[inputIdx].keys[1] > -6)
                {
                    return inputMapping[inputIdx].keyName[1];
                }
            }
            else
            {
                // Gamepad mode picks the first of slots 0 and 1 whose code is -6 or below. Under
                // the defaults that is slot 1.
                if (inputMapping[inputIdx].keys[0] <= -6)
                {
                    return inputMapping[inputIdx].keyName[0];
                }
                else if (inputMapping[inputIdx].keys[1] <= -6)
                {
                    return inputMapping[inputIdx].keyName[1];
                }
            }
            return inputMapping[inputIdx].keyName[0];
        }

        /// <summary>
        /// Used while rebinding: keyEnter is the new code, and keyIdx and mapIdx are the input and
        /// slot being changed. Returns the first gameplay input whose slot 0 or 1 already holds
        /// keyEnter, or -1 if none does. Slot 2 is not checked.
        /// </summary>
        internal int CheckConflict(int keyEnter, int keyIdx, int mapIdx)
        {
            // Only gameplay inputs 0 to 19 are scanned, so menu inputs may share codes with
            // gameplay inputs. This allows the Space binding on both jump and accept.
            for (int j = 0; j < KEY_ACCEPT; j++) // All player inputs 0-19
            {
                for (int k = 0; k < 2; k++) // External + Internal
                {
                    // The slot being rebound is skipped, so entering the code it already holds is
                    // not reported as a conflict.
                    if (j != keyIdx || k != mapIdx)
                    {
                        if (inputMapping[j].keys[k] == keyEnter)
                        {
                            // Returns the lowest conflicting input index. For example, entering
                            // Space for slot 0 of KEY_USE (7) with the defaults returns KEY_JUMP
                            // (6).
                            return j;
                        }
                    }
                }
            }
            return -1;
        }
    }
}
