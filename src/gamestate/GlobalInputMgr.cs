/*
 * Caches the keyboard state once per Update call and serves it through getters, which report no
 * keys held while ConfigMgr.disableInput is 1 or 2; until Update runs, the getters return the
 * previous cached state.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using ProjectTower.config;

namespace ProjectTower.gamestate
{
    public class GlobalInputMgr
    {
        public static KeyboardState ks;

        static public void Init()
        {

        }

        static public void Update()
        {
            ks = Keyboard.GetState();
        }

        static internal KeyboardState GetKeyboardState()
        {
            // An empty KeyboardState reads every key as up, so GetKeyboardEnter returns false and
            // GetKeyPressedCount returns 0.
            if ((ConfigMgr.disableInput == 1) || ((ConfigMgr.disableInput == 2)))
                return new KeyboardState();

            return ks;
        }

        static internal bool GetKeyboardEnter()
        {
            var kbs = GetKeyboardState();
            return (kbs.IsKeyDown(Keys.Enter) || kbs.IsKeyDown(Keys.Space));
        }

        static internal int GetKeyPressedCount()
        {
            int ret = GetKeyboardState().GetPressedKeys().Length;
            return ret;
        }
    }
}
