/*
 * Holds dialog size constants and keyboard state fields, and GuideVisible always returns false, so
 * callers always see the guide as hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;

namespace ProjectTower.settings
{
    public class GuideStuff
    {
        const float DIALOG_WIDTH = 792;
        const float DIALOG_HEIGHT = 408;

        public static bool keyboardActive;
        public static float keyboardFrame;

        public static bool GuideVisible()
        {
            return false;
        }
    }
}
