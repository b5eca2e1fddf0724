/*
 * Represents one bindable action with three input-code slots, their display names and a config
 * key. Non-negative codes are XNA Keys values, and negative codes are mouse buttons and gamepad
 * inputs from the constants below. IntKeyToName turns any code into the text kept in keyName. Both
 * SetKey overloads keep keys and keyName aligned index by index.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.config
{
  public class InputMapping
{
    #region definitions
    /// <summary>
    /// Built by SetConfigName: player 1 with "jump" gives key_p1_jump, the same form as ConfigMgr's
    /// key constants.
    /// </summary>
    public string configName;
    public int[] keys;
    public bool pressed;
    public bool prevPressed;
    public float pressedVal;
    /// <summary>
    /// Zero is also Keys.None, so an empty slot displays as [None].
    /// </summary>
    public const int KEY_NONE = 0;

    /// <summary>
    /// Negative values keep mouse and gamepad codes apart from keyboard codes, which IntKeyToName
    /// treats as Keys whenever the code is zero or above.
    /// </summary>
    public const int KEY_LEFT_MOUSE = -2,
                     KEY_RIGHT_MOUSE = -1,
                     KEY_MIDDLE_MOUSE = -3,
                     KEY_MOUSE_X1 = -4,
                     KEY_MOUSE_X2 = -5,
                     KEY_GAMEPAD_L_ANALOG_LEFT = -6,
                     KEY_GAMEPAD_L_ANALOG_RIGHT = -7,
                     KEY_GAMEPAD_L_ANALOG_UP = -8,
                     KEY_GAMEPAD_L_ANALOG_DOWN = -9,
                     KEY_GAMEPAD_DPAD_LEFT = -10,
                     KEY_GAMEPAD_DPAD_RIGHT = -11,
                     KEY_GAMEPAD_DPAD_UP = -12,
                     KEY_GAMEPAD_DPAD_DOWN = -13,
                     KEY_GAMEPAD_BUTTON_A = -14,
                     KEY_GAMEPAD_BUTTON_B = -15,
                     KEY_GAMEPAD_BUTTON_X = -16,
                     KEY_GAMEPAD_BUTTON_Y = -17,
                     KEY_GAMEPAD_BUTTON_R1 = -18,
                     KEY_GAMEPAD_BUTTON_R2 = -19,
                     KEY_GAMEPAD_BUTTON_L1 = -20,
                     KEY_GAMEPAD_BUTTON_L2 = -21,
                     KEY_GAMEPAD_BUTTON_START = -22,
                     KEY_GAMEPAD_BUTTON_SELECT = -23,
                     KEY_GAMEPAD_R_ANALOG_LEFT = -24,
                     KEY_GAMEPAD_R_ANALOG_RIGHT = -25,
                     KEY_GAMEPAD_R_ANALOG_UP = -26,
                     KEY_GAMEPAD_R_ANALOG_DOWN = -27,
                     KEY_GAMEPAD_BUTTON_L3 = -28,
                     KEY_GAMEPAD_BUTTON_R3 = -29;

   
    /// <summary>
    /// Display text for each slot, at the same index as the code in keys.
    /// </summary>
    public StringBuilder[] keyName;

   

    #endregion

    void SetConfigName(int idx, string idName)
    {
        configName = "key_p" + idx.ToString() + "_" + idName;
    
    }

    /// <summary>
    /// idx is the player number that goes into the config name, not an array index. The three
    /// button codes become slots 0 to 2.
    /// </summary>
    public InputMapping(int idx, string idName, int button1, int button2, int button3) {

            SetConfigName(idx, idName);

        SetKey(button1, IntKeyToName(button1), button2, IntKeyToName(button2), button3, IntKeyToName(button3));

    }

    /// <summary>
    /// Keyboard codes come back in brackets. A code with no named Keys member still converts,
    /// because an enum cast doesn't throw, and shows as its digits, so 999 gives [999]. Mouse codes
    /// give bracketed names, gamepad codes give a single character each, and any other negative
    /// code gives the fallback text.
    /// </summary>
    public static string IntKeyToName(int keys)
    {
        string keyName;

        if (keys >= 0)
        {
            try {
                Microsoft.Xna.Framework.Input.Keys key = (Microsoft.Xna.Framework.Input.Keys)keys;
                keyName = "["+((Microsoft.Xna.Framework.Input.Keys)keys).ToString()+"]";
            }
            catch (Exception )
            {
                keyName = "Err";
            }
        }
        else
        {
            switch (keys)
            {
                case KEY_LEFT_MOUSE: return "[Left Mouse]"; break;
                case KEY_RIGHT_MOUSE: return "[Right Mouse]"; break;
                case KEY_MIDDLE_MOUSE: return "[Middle Mouse]"; break;
                case KEY_MOUSE_X1: return "[Mouse 4]"; break;
                case KEY_MOUSE_X2: return "[Mouse 5]"; break;
                case KEY_GAMEPAD_BUTTON_A: return "ɀ"; break;
                case KEY_GAMEPAD_BUTTON_B: return "Ɂ"; break;
                case KEY_GAMEPAD_BUTTON_X: return "Ⱦ"; break;
                case KEY_GAMEPAD_BUTTON_Y: return "ȿ"; break;
                case KEY_GAMEPAD_L_ANALOG_LEFT: return "˧"; break;
                case KEY_GAMEPAD_L_ANALOG_RIGHT: return "˨"; break;
                case KEY_GAMEPAD_L_ANALOG_UP: return "˥"; break;
                case KEY_GAMEPAD_L_ANALOG_DOWN: return "˦"; break;
                case KEY_GAMEPAD_R_ANALOG_LEFT: return "ɉ"; break;
                case KEY_GAMEPAD_R_ANALOG_RIGHT: return "Ɋ"; break;
                case KEY_GAMEPAD_R_ANALOG_UP: return "ɇ"; break;
                case KEY_GAMEPAD_R_ANALOG_DOWN: return "Ɉ"; break;
                case KEY_GAMEPAD_BUTTON_START: return "Ƀ"; break;
                case KEY_GAMEPAD_BUTTON_SELECT: return "ɂ"; break;
                case KEY_GAMEPAD_BUTTON_R3: return "Ʌ"; break;
                case KEY_GAMEPAD_BUTTON_L3: return "Ʉ"; break;
                case KEY_GAMEPAD_BUTTON_L2: return "Ⱥ"; break;
                case KEY_GAMEPAD_BUTTON_R2: return "Ȼ"; break;
                case KEY_GAMEPAD_BUTTON_L1: return "ȼ"; break;
                case KEY_GAMEPAD_BUTTON_R1: return "Ƚ"; break;
                case KEY_GAMEPAD_DPAD_LEFT: return "Ɇ"; break;
                case KEY_GAMEPAD_DPAD_RIGHT: return "ȷ"; break;
                case KEY_GAMEPAD_DPAD_UP: return "ȸ"; break;
                case KEY_GAMEPAD_DPAD_DOWN: return "ȹ"; break;
                default: return "I am error"; break;
            }
        }

        return keyName;
    }

    /// <summary>
    /// Replaces both arrays with new three-slot arrays. The caller supplies the names, so they may
    /// differ from IntKeyToName's text.
    /// </summary>
    public void SetKey(int key1, string keyName1, int key2, string keyName2, int key3, string keyName3) {
        keys = new int[] { key1, key2, key3 };
        keyName = new StringBuilder[] { new StringBuilder(keyName1), new StringBuilder(keyName2), new StringBuilder(keyName3) };
    

}

  /// <summary>
  /// idx must be 0 to 2, and the arrays must already exist. The name is recomputed from the code,
  /// so the two cannot drift apart.
  /// </summary>
  public void SetKey(int idx, int key) {

      keys[idx] = key;
      keyName[idx] = new StringBuilder(IntKeyToName(key));

  }

}
}
