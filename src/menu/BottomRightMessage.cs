/*
 * Keeps a static table of button-prompt strings keyed by message id, and draws one of them near a
 * bottom screen corner at a given alpha. Init must run before DrawButton, because DrawButton
 * indexes strings directly and throws on an unknown id or an uninitialized table.
 */
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MapEdit;

using ProjectTower.hud;
using DialogEdit;

namespace ProjectTower.menu
{
    public class BottomRightMessage
    {
        public static Dictionary<int, StringBuilder> strings;

        public const int MSG_ACCEPT = 0; // ok
        public const int MSG_CANCEL = 1; // cancel
		public const int MSG_A_ONLY = 2; 

		public static void Init()
        {
            strings = new Dictionary<int, StringBuilder>();

            strings.Add(MSG_ACCEPT, new StringBuilder("\u0240 " + LocStrings.GetLocStr(222))); // OK
            strings.Add(MSG_CANCEL, new StringBuilder("\u0241 " + LocStrings.GetLocStr(99))); // CANCEL
            // Holds only the accept message's leading character padded with spaces, with no
            // localized word.
            strings.Add(MSG_A_ONLY, new StringBuilder(" \u0240 ")); // ok
        }

        public static void DrawButton(
            int msg, int position, float a)
        {
            DrawButton(msg, position, a, false);
        }
        
        public static void DrawButton(
            int msg, int position, float a, bool lcText)
        {
			float X_OFF = 150f;
			float Y_OFF = 120f;

            // Each position step moves 5 pixels right and 30 up; position 1 lands at screenSize
            // minus (145, 150).
            Vector2 vPos = ScrollManager.screenSize - new Vector2(X_OFF, Y_OFF) + new Vector2(position * 5, position * -30);

			float bigScale = 0.5f;

			if (position == 2 || position == 3 || position == 4)
			{
				// Positions 2 to 4 are rebased to the left edge; position 3 gives (155, screen
				// height minus 150).
				vPos = new Vector2(0, ScrollManager.screenSize.Y) + new Vector2(X_OFF, -Y_OFF) + new Vector2((position - 2) * 5, (position - 2) * -30);
			}

			if (position == 10)
			{
				// Position 10 ignores vPos and is centered at x 640, at the same height as
				// position 0.
				Text.DrawText(strings[msg], new Vector2(640, ScrollManager.screenSize.Y - Y_OFF), new Color(1f, 1f, 1f, a), bigScale, TextAlign.Center);
				return;
			}

			if (position == 0 || position == 1)
			{
				Text.DrawText(strings[msg], vPos - new Vector2(20, 0), new Color(1f, 1f, 1f, a), bigScale, TextAlign.Right);
			}
			else
			{
				// Every position other than 0, 1 and 10 is left-aligned; positions above 4 keep
				// the bottom-right vPos.
				Text.DrawText(strings[msg], vPos + new Vector2(28, 0), new Color(1f, 1f, 1f, a), bigScale, TextAlign.Left);
			}
        }
    }
}
