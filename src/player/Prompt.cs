/*
 * Shows a fading on-screen hint for one player. The constructor picks a set of localized lines
 * from the prompt number. Each tick, Update eases alpha toward shown or hidden depending on
 * active. Draw then renders either the CHAR_B glyph at a world location or the line at msgIdx
 * inside a translucent box placed by GetTextRect. Callers set active, loc and msgIdx directly.
 */
using System.Text;

using MapEdit;
using DialogEdit;
using ProjectTower;
using ProjectTower.gamestate;
using ProjectTower.hud;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.player
{
    public class Prompt
    {

        /// <summary>
        /// Target state for the fade: Update moves alpha toward 1 while this is true and toward 0
        /// otherwise, so hiding is gradual rather than instant.
        /// </summary>
        public bool active;

        /// <summary>
        /// Current opacity, kept within 0 to 1 by Update and applied to both the text colour and
        /// the box behind it.
        /// </summary>
        public float alpha;

        /// <summary>
        /// Fixed at construction; it chooses the line set in the constructor and the drawing branch
        /// in Draw.
        /// </summary>
        private int prompt;

        private StringBuilder[] msg;

        /// <summary>
        /// World position, turned into a screen position by ScrollManager.GetScreenLoc for the
        /// branches that draw CHAR_B.
        /// </summary>
        public Vector2 loc;

        /// <summary>
        /// Index into msg of the line to draw; Draw does no bounds check, so it must stay inside
        /// the array the constructor built.
        /// </summary>
        public int msgIdx;

        /// <summary>
        /// The sanctuary, buy and open groups reuse the same small integers, so the constructor
        /// (switching on sanctuary names) and Draw (switching on buy names) match purely by value.
        /// </summary>
        public const int MSG_SANCTUARY_CLAIM    = 0;
        public const int MSG_SANCTUARY_EQUIP    = 1;
        public const int MSG_SANCTUARY_SELECT   = 2;
        public const int MSG_SANCTUARY_WRONG_ROW = 3;
        public const int MSG_SANCTUARY_DESECRATE= 4;
        public const int MSG_SANCTUARY_SHRINE   = 5;

        public const int MSG_BUY_PRIEST         = 0;
        public const int MSG_BUY_MERCHANT       = 1;
        public const int MSG_BUY_BLACKSMITH     = 2;
        public const int MSG_BUY_MAGE           = 3;
        public const int MSG_BUY_LEVEL          = 4;
        public const int MSG_TALK               = 5;

        public const int MSG_OPEN_CHEST         = 0;
        public const int MSG_OPEN_SWITCH        = 1;
        public const int MSG_OPEN_BOTTLE        = 2;
        public const int MSG_OPEN_OBELISK       = 3;

        public Prompt(int prompt)
        {
            this.prompt = prompt;

            // Each line is a short prefix, a space and localized text; a prompt number with no
            // case here leaves msg null.
            switch (prompt)
            {
                case Prompt.MSG_SANCTUARY_CLAIM:
                    msg = new StringBuilder[] {
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(286)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(287)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(288)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(289)),
                        };
                    break;

                case Prompt.MSG_SANCTUARY_EQUIP:
                    msg = new StringBuilder[]{
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(296)),
                        };
                    break;

                case Prompt.MSG_SANCTUARY_SELECT:
                    msg = new StringBuilder[]{
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(290)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(290)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(291)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(292)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(293)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(294)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(295))
                        };
                    break;

                case Prompt.MSG_SANCTUARY_WRONG_ROW:
                    msg = new StringBuilder[]
                        {
                        new StringBuilder("Ƚ " + LocStrings.GetLocStr(297)),
                        new StringBuilder("Ƀ " + LocStrings.GetLocStr(298)),
                        new StringBuilder("ȶ " + LocStrings.GetLocStr(299)),
                        new StringBuilder("ȸ " + LocStrings.GetLocStr(300)),
                        new StringBuilder("Ƚ " + LocStrings.GetLocStr(301)),
                        new StringBuilder("Ƚ " + LocStrings.GetLocStr(295)),
                        };
                    break;

                case Prompt.MSG_SANCTUARY_DESECRATE: 
                    msg = new StringBuilder[]{
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(302)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(303)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(304)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(305)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(306)),
                        new StringBuilder("Ɂ " + LocStrings.GetLocStr(307))
                        };
                    break;
            }

        }

        public void Update()
        {
            if (active)
            {
                // Fade-in adds ten times frameTime per call and clamps at 1; with a frameTime of
                // 0.016 that is 0.16 per call, reaching full opacity on the seventh call.
                if (alpha < 1)
                {
                    alpha += Game1.frameTime * 10;
                    if (alpha > 1) alpha = 1;
                }
            }
            else
            {
                // Fade-out mirrors this and clamps at 0, so alpha never leaves the 0 to 1 range.
                if (alpha > 0)
                {
                    alpha -= Game1.frameTime * 10;
                    if (alpha < 0) alpha = 0;
                }
            }
        }

        public void Draw(Player p)
        {
            float factor = ScrollManager.GetHdFactor();

            switch (prompt)
            {
                // Values 0, 1 and 4 draw only the CHAR_B glyph at loc, ignoring msg and msgIdx.
                case MSG_BUY_PRIEST:
                case MSG_BUY_MERCHANT:
                case MSG_BUY_LEVEL:
                    Text.DrawText(InterfaceRender.CHAR_B, ScrollManager.GetScreenLoc(this.loc, 0), new Color(1, 1, 1, alpha), 0.65f * factor, 1, p, 2);
                    break;

                case Prompt.MSG_BUY_MAGE:
                    // Value 3 draws the glyph only when msgIdx equals MSG_TALK (5); any other
                    // msgIdx shows the boxed line instead.
                    if (this.msgIdx == MSG_TALK)
                    {
                        Text.DrawText(InterfaceRender.CHAR_B, ScrollManager.GetScreenLoc(this.loc, 0), new Color(1, 1, 1, alpha), 0.65f * factor, 1, p, 2);
                    }
                    else
                    {
                        Rectangle rect = GetTextRect(p, this.msg[msgIdx]);
                        // The box is drawn before the text so the text lands on top; its opacity
                        // is 70 percent of alpha, keeping it fainter than the text throughout the
                        // fade.
                        InterfaceRender.DrawRect(rect, alpha * 0.7f, 4);
                        Text.DrawText(this.msg[msgIdx], new Vector2(rect.Center.X, rect.Center.Y), new Color(1, 1, 1, alpha), 0.55f * factor, 1, p, 2);
                    }
                    break;

                default:
                    {
                        Rectangle rect = GetTextRect(p, this.msg[msgIdx]);
                        InterfaceRender.DrawRect(rect, alpha * 0.7f, 4);
                        Text.DrawText(this.msg[msgIdx], new Vector2(rect.Center.X, rect.Center.Y), new Color(1, 1, 1, alpha), 0.55f * factor, 1, p, 2);
                    }
                    break;
            }
        }

        public static Rectangle GetTextRect(Player p, StringBuilder s)
        {
            float factor = ScrollManager.GetHdFactor();

            // Width is the string's measured space at scale 0.55, times the HD factor, plus 50
            // scaled pixels of padding; height is a fixed 70 scaled pixels.
            Rectangle rect = new Rectangle(0, 0, (int)(Text.GetStringSpace(s, 0.55f, p, 0) * factor + 50 * factor), (int)(70 * factor));

            // Centred horizontally and set 180 scaled pixels above the bottom: with a 1280 by 720
            // screen, factor 1 and a 300-wide string, the box is 350 by 70 at X 465, Y 540.
            rect.X = (int)ScrollManager.screenSize.X/2 - rect.Width / 2;
            rect.Y = (int)(ScrollManager.screenSize.Y - 180*factor);

            // In co-op the box moves a quarter of the screen width, left for the main player and
            // right for the other; in the example above that gives X 145 or 785.
            if (GameStateManager.coopPlayerIdx > -1)
            {
                rect.X += (int)ScrollManager.screenSize.X / 4 * (p.ID == GameStateManager.mainPlayerIdx ? -1 : 1);
            }

            return rect;
        }

    }
}
