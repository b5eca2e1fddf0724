/*
 * Draws the game's HUD and menu pieces from a few textures that Init loads once: nine-slice framed
 * panels, stretched three-piece bars, status bars with a highlighted pending-change segment, item
 * icons with count and creed badges, arrows, red X marks, runes and status icons. Every draw goes
 * through SpriteTools.sprite, so a sprite batch must already be begun. The status-bar methods end
 * that batch, draw their glow additively, and then begin an alpha batch again. Sheet coordinates
 * come from indexes placed on fixed grids, such as 64-pixel icon cells and 128-pixel item cells.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.texturesheet;
using ProjectTower.character;
using ProjectTower.player;
using MapEdit;
using LootEdit;
using LootEdit.loot;

namespace ProjectTower.hud
{
    public class InterfaceRender
    {
        /// <summary>
        /// The two gamepad textures, in the order Init loads them: index 0 is the Xbox 360 pad and
        /// index 1 is the PS4 pad.
        /// </summary>
        public static Texture2D[] controlsTex = null;
        /// <summary>
        /// The shared interface sheet. It holds the frame bands, icons, bar pieces, arrows,
        /// currency icons and status icons that most methods here draw from.
        /// </summary>
        public static Texture2D interfaceTex = null;
        public static Texture2D fastTravelTex = null;
        /// <summary>
        /// The item sheet that DrawItem(int) addresses in 128-pixel cells, in blocks 2048 pixels
        /// wide.
        /// </summary>
        public static Texture2D itemsTex = null;

        /// <summary>
        /// Letter indexes in rows of 14 entries. DrawRune reads entry wIdx * 14 + i, so i must stay
        /// within 0..13. Each value is one of the _A.._P constants (0..15), and DrawRune turns it
        /// into a cell on a four-column glyph grid.
        /// </summary>
        public static int[] UPGRADE_WORD = {
            _D,_E,_A,_D,_C,_H,_E,_F,_P,_O,_L,_K,_A,_N,
            _F,_E,_E,_D,_H,_I,_D,_E,_L,_O,_O,_M,_H,_I,
            _B,_A,_D,_H,_E,_A,_D,_M,_A,_N,_P,_I,_L,_L,
            _J,_A,_M,_M,_E,_D,_L,_O,_O,_P,_D,_A,_M,_N,
        };

        /// <summary>
        /// Stays false until Init has loaded every texture and built every glyph string.
        /// </summary>
        public static bool loaded = false;

        /// <summary>
        /// Cell indexes for DrawIcon, which lays out 13 cells per row. For example, ICON_CREED (51)
        /// lands in row 3, column 12. The value of ICON_ONE_HANDED (64) is also used as a pixel
        /// coordinate by DrawBar and DrawUpgradeSlot.
        /// </summary>
        public const int ICON_HELM = 0;
        public const int ICON_ARMOR = 1;
        public const int ICON_GLOVES = 2;
        public const int ICON_BOOTS = 3;
        public const int ICON_SWORD = 4;
        public const int ICON_SHIELD = 5;
        public const int ICON_MAGIC = 6;
        public const int ICON_CONSUMABLE = 7;
        public const int ICON_PLAYER = 8;
        public const int ICON_KEY = 9;
        public const int ICON_BLACKSMITH = 10;
        public const int ICON_SETTINGS = 11;
        public const int ICON_EQUIP = 12;
        public const int ICON_ATTACK = 13;
        public const int ICON_DEFEND = 14;
        public const int ICON_DURABILITY = 15;
        public const int ICON_RING = 16;
        public const int ICON_ARROW = 17;
        public const int ICON_STATS_MAIN = 18;
        public const int ICON_STATS_DEF = 19;
        public const int ICON_BESTIARY = 21;
        public const int ICON_STATS_CREED = 24;
        public const int ICON_CIRCLE = 25;
        public const int ICON_CREED = 51;
        public const int ICON_ONE_HANDED = 64;
        public const int ICON_TWO_HANDED = 77;

        /// <summary>
        /// Frame style of small buttons and the text style drawn on them.
        /// </summary>
        public const int IMAGESHEET_RESIZE = 1;

        /// <summary>
        /// DrawX draws one diagonal stroke for HALF_X. Any value of FULL_X or higher adds the
        /// crossing stroke.
        /// </summary>
        public const int HALF_X = 0;
        public const int FULL_X = 1;

        /// <summary>
        /// DrawArrow starts from a right-pointing image. UP and DOWN rotate it a quarter turn, and
        /// LEFT and UP are mirrored horizontally.
        /// </summary>
        public const int ARROW_LEFT = 0;
        public const int ARROW_RIGHT = 1;
        public const int ARROW_UP = 2;
        public const int ARROW_DOWN = 3;

        /// <summary>
        /// Glyph strings that Init builds. Every one except CHAR_TIMES pads its glyphs with a space
        /// on each side. They stay null until Init runs.
        /// </summary>
        public static StringBuilder CHAR_LB;
        public static StringBuilder CHAR_RB;
        public static StringBuilder CHAR_LT;
        public static StringBuilder CHAR_RT;
        public static StringBuilder CHAR_B;
        public static StringBuilder CHAR_A;
        public static StringBuilder CHAR_X;
        public static StringBuilder CHAR_Y;
        public static StringBuilder CHAR_SELECT;
        public static StringBuilder CHAR_XY;

        public static StringBuilder CHAR_TIMES;

        public static StringBuilder CHAR_DPAD_RIGHT;
        public static StringBuilder CHAR_DPAD_LEFT_RIGHT;
        public static StringBuilder CHAR_DPAD_UP;
        public static StringBuilder CHAR_DPAD_DOWN;

        public static StringBuilder CHAR_PLUS;
        public static StringBuilder CHAR_MINUS;
        public static StringBuilder CHAR_GREATER_THAN;
        public static StringBuilder CHAR_LESS_THAN;

        /// <summary>
        /// Glyph indexes 0..15 used to fill UPGRADE_WORD. DrawRune turns each one into a column
        /// (value % 4) and a row (value / 4) of glyph cells.
        /// </summary>
        private const int _A = 0;
        private const int _B = 1;
        private const int _C = 2;
        private const int _D = 3;
        private const int _E = 4;
        private const int _F = 5;
        private const int _G = 6;
        private const int _H = 7;
        private const int _I = 8;
        private const int _J = 9;
        private const int _K = 10;
        private const int _L = 11;
        private const int _M = 12;
        private const int _N = 13;
        private const int _O = 14;
        private const int _P = 15;

        /// <summary>
        /// Stat slot numbers run from 0 to 18 without gaps.
        /// </summary>
        public const int STAT_SPEEDUP = 0;
        public const int STAT_POISON_FORE = 1;
        public const int STAT_POISON_BG = 2;
        public const int STAT_ITEM_FIND = 3;
        public const int STAT_HEALING = 4;
        public const int STAT_DAMAGE = 5;
        public const int STAT_DEFENSE = 6;
        public const int STAT_GOLD_UP = 7;
        public const int STAT_SALT_UP = 8;
        public const int STAT_MAGIC_DEF = 9;
        public const int STAT_PRIEST = 10;
        public const int STAT_MAGE = 11;
        public const int STAT_DRUNK_FORE = 12;
        public const int STAT_DRUNK_BG = 13;
        public const int STAT_1H = 14;
        public const int STAT_2H = 15;
        public const int STAT_MAG_FORE = 16;
        public const int STAT_MAG_BG = 17;
        public const int STAT_ENERGY = 18;

        /// <summary>
        /// Must run before any draw method, because the texture fields and glyph strings start out
        /// null. Calling it again replaces every field.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            controlsTex = new Texture2D[] {
                Content.Load<Texture2D>("gfx/xbox360gamepad"),
                Content.Load<Texture2D>("gfx/ps4gamepad")
            };
            interfaceTex = Content.Load<Texture2D>("gfx/interface");
            fastTravelTex = Content.Load<Texture2D>("gfx/fasttravel");
            itemsTex = Content.Load<Texture2D>("gfx/items");
            CHAR_LB = new StringBuilder(" ȼ ");
            CHAR_RB = new StringBuilder(" Ƚ ");
            CHAR_LT = new StringBuilder(" Ⱥ ");
            CHAR_RT = new StringBuilder(" Ȼ ");
            CHAR_B = new StringBuilder(" Ɂ ");
            CHAR_A = new StringBuilder(" ɀ ");
            CHAR_X = new StringBuilder(" Ⱦ ");
            CHAR_Y = new StringBuilder(" ȿ ");
            CHAR_SELECT = new StringBuilder(" ɂ ");
            CHAR_XY = new StringBuilder(" Ⱦȿ ");

            CHAR_TIMES = new StringBuilder("x");
            CHAR_DPAD_RIGHT = new StringBuilder(" ȷ ");
            CHAR_DPAD_LEFT_RIGHT = new StringBuilder(" ȶ ");
            CHAR_DPAD_UP = new StringBuilder(" ȸ ");
            CHAR_DPAD_DOWN = new StringBuilder(" ȹ ");
            CHAR_PLUS = new StringBuilder(" + ");
            CHAR_MINUS = new StringBuilder(" - ");
            CHAR_GREATER_THAN = new StringBuilder(" > ");
            CHAR_LESS_THAN = new StringBuilder(" < ");

            // Set last, so a load that throws leaves the flag false.
            loaded = true;
        }

        public static void DrawIcon(int icon, Vector2 loc, float scale, float alpha )
        {
            // Column is icon % 13, offset 192 pixels; row is icon / 13. For example, ICON_RING
            // (16) gives column 3, row 1, which is the source (384, 64). The origin (32, 32)
            // centres the icon on loc.
            Rectangle sRect = new Rectangle((icon % 13) * 64 + 192, (icon / 13) * 64, 64, 64);
            scale *= 1f;

            SpriteTools.sprite.Draw(interfaceTex, loc, sRect, new Color(1f, 1f, 1f, alpha), 0, new Vector2(32, 32), scale, SpriteEffects.None, 1);
        }

        public static void DrawCreed(int creed, Vector2 loc, float scale, float alpha)
        {
            // Creed cells sit in row 0 starting at x = 1280. For example, creed 2 reads from x =
            // 1408. The image is centred on loc.
            Rectangle sRect = new Rectangle(1280 + creed * 64, 0, 64, 64);
            scale *= 1f;

            SpriteTools.sprite.Draw(interfaceTex, loc, sRect, new Color(1f, 1f, 1f, alpha), 0, new Vector2(32, 32), scale, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Uses frame style 0 at full brightness.
        /// </summary>
        public static void DrawRect(Rectangle rect, float alpha)
        {
            DrawRect(rect, alpha, 0, 1f);
        }

        public static void DrawRect(Rectangle rect, float alpha, int idx)
        {
            DrawRect(rect, alpha, idx, 1f);
        }

        /// <summary>
        /// Draws a nine-slice frame. idx picks a 128-pixel-tall band of interfaceTex, split into
        /// 32-pixel cells: 32x32 corners, edges 64 pixels long, and a 64x64 centre. The border is
        /// 16 pixels scaled by the HD factor, and brite scales only the RGB of the warm tint.
        /// </summary>
        public static void DrawRect(Rectangle rect, float alpha, int idx, float brite)
        {
            Color tint = new Color(1f * brite, 0.9f * brite, 0.8f * brite,alpha);

            float hdFactor = ScrollManager.GetHdFactor();

            int iy = idx * 128;
            int g_width = (int)(16 * hdFactor);
            int w = 32;

            // Pulls the frame inward by 40% of the border, so the border only partly spills
            // outside rect. At HD factor 1: g_width is 16 and inset is 6, so a 100x50 rect becomes
            // 88x38 at (+6, +6), and its outer edge lies 10 pixels outside the original. The inset
            // is capped at rect's height and width.
            int inset = (int)(g_width * 0.4f);
            if (inset > rect.Height)
                inset = rect.Height;
            if (inset > rect.Width)
                inset = rect.Width;
            rect.X += inset;
            rect.Y += inset;
            rect.Width -= inset * 2;
            rect.Height -= inset * 2;

            switch (idx)
            {
            // Style 4 reads its band 8 bands further down the sheet (y = 512 + 1024 = 1536) and
            // draws no parchment.
            case 4:
                iy += 128 * 8;
                break;
            // Style 0 draws darkened parchment enlarged by 8 HD-scaled pixels on each side. The
            // source size is clamped to the texture minus 16, so that adding 16 still fits inside
            // the texture.
            case 0:
                Rectangle pRect = new Rectangle(0, 0, rect.Width, rect.Height);
                if (pRect.Width > LayerTintCatalog.parchmentTex.Width - 16)
                    pRect.Width = LayerTintCatalog.parchmentTex.Width - 16;
                if (pRect.Height > LayerTintCatalog.parchmentTex.Height - 16)
                    pRect.Height = LayerTintCatalog.parchmentTex.Height - 16;
                SpriteTools.sprite.Draw(LayerTintCatalog.parchmentTex, new Rectangle(rect.X - (int)(8 * hdFactor), rect.Y - (int)(8 * hdFactor), rect.Width + (int)(16 * hdFactor), rect.Height + (int)(16 * hdFactor)), new Rectangle(0, 0, pRect.Width + 16, pRect.Height + 16), new Color(0.25f, 0.2f, 0.15f, alpha));
                break;
            // Style 1 draws only the frame, with no backdrop.
            case 1:
                break;
            // Any other style draws untinted parchment inside the inset rect, with the source
            // clamped to the texture size.
            default:
                pRect = new Rectangle(0, 0, rect.Width, rect.Height);
                if (pRect.Width > LayerTintCatalog.parchmentTex.Width) pRect.Width = LayerTintCatalog.parchmentTex.Width;
                if (pRect.Height > LayerTintCatalog.parchmentTex.Height) pRect.Height = LayerTintCatalog.parchmentTex.Height;
                SpriteTools.sprite.Draw(LayerTintCatalog.parchmentTex, rect, new Rectangle(0,0, pRect.Width, pRect.Height), new Color(1f, 1f, 1f, alpha));
                break;
            }

            // Draws the corners as border-sized squares outside the inset rect, the edges
            // stretched along its sides, and the centre filling it. This gives three rows of three
            // pieces.
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - g_width, rect.Y - g_width, g_width,g_width), new Rectangle(00, iy, w, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X		 , rect.Y - g_width, rect.Width, g_width), new Rectangle(w + 00, iy, w * 2, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Y - g_width, g_width,g_width), new Rectangle(w * 3, iy, w, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);

            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - g_width, rect.Y, g_width, rect.Height), new Rectangle(00, w + iy, w, w * 2), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X, rect.Y		 , rect.Width, rect.Height), new Rectangle(w + 00, w + iy, w * 2, w * 2), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Y	, g_width,rect.Height), new Rectangle(w * 3, w + iy, w, w * 2), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);

            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - g_width, rect.Bottom, g_width,g_width), new Rectangle(00, w * 3 + iy, w, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X, rect.Bottom, rect.Width, g_width), new Rectangle(w + 00, w * 3 + iy, w*2, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Bottom, g_width,g_width), new Rectangle(w * 3, w * 3 + iy, w, w), tint, 0f, Vector2.Zero, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Uses frame style 0.
        /// </summary>
        public static void DrawRect(Vector2 loc, Vector2 size, float alpha)
        {
            DrawRect(loc, size, alpha, 0);
        }

        /// <summary>
        /// A Vector2 version with no parchment, no tint brightness and no HD factor. It sizes each
        /// piece by scale instead of by destination rect. Corners draw at half size (16 pixels).
        /// Edges scale by size / 32 * 0.5, so a 64-pixel source spans the size exactly: for size.X
        /// = 100, 64 * 3.125 * 0.5 = 100.
        /// </summary>
        public static void DrawRect(Vector2 loc, Vector2 size, float alpha, int idx)
        {
            int iy = idx * 128;
            float g_width = 16;
            int w = 32;
            float g_size = 32;

            // The inset is 6.4 pixels, capped at each dimension, as in the Rectangle version.
            float inset = g_width * 0.4f;
            if (inset > size.X)
                inset = size.X;
            if (inset > size.Y)
                inset = size.Y;
            loc.X += inset;
            loc.Y += inset;
            size.X -= inset * 2;
            size.Y -= inset * 2;

            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(-g_width, -g_width), new Rectangle(00, iy, w, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f,1f) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(			 0, -g_width), new Rectangle(w, iy, w*2, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(size.X / g_size,1f) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(		size.X, -g_width), new Rectangle(w * 3, iy, w, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f,1f) * 0.5f, SpriteEffects.None, 1);

            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(-g_width, 0), new Rectangle(00, w + iy, w, w * 2), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f, size.Y / g_size) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc						, new Rectangle(w, w + iy, w * 2, w * 2), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(size.X / g_size,size.Y / g_size) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(size.X, 0),			new Rectangle(w * 3, w + iy, w, w * 2), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f, size.Y / g_size) * 0.5f, SpriteEffects.None, 1);

            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(-g_width, size.Y),		new Rectangle(00, w * 3 + iy, w, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f,1f) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(0, size.Y),				new Rectangle(w, w * 3 + iy, w*2, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(size.X / g_size,1f) * 0.5f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(size.X, size.Y),		new Rectangle(w * 3, w * 3 + iy, w, w), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(0, 0), new Vector2(1f,1f) * 0.5f, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Draws a horizontal bar from a 32x32 source at (128, 64): a 4-pixel cap at each end and a
        /// 24-pixel middle stretched between them. The bar is tinted by color.
        /// </summary>
        internal static void DrawBar(Rectangle rectangle, Color color)
        {
            // Draws nothing when the width is under 2.
            if (rectangle.Right < rectangle.Left + 2)
                return;

            // Widens the bar 2 pixels to the left while its right edge stays put.
            int w = 4;
            rectangle.X -= 2;
            rectangle.Width += 2;

            int ix = 128;
            int iy = ICON_ONE_HANDED;

            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rectangle.X, rectangle.Y, w, rectangle.Height), new Rectangle(ix + 0, iy, w, 32), color);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rectangle.X + w, rectangle.Y, rectangle.Width - (w * 2), rectangle.Height),		new Rectangle(ix + w, iy, 24, 32), color);
            SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rectangle.Right - w, rectangle.Y, w, rectangle.Height),							new Rectangle(ix + 28, iy, w, 32), color);
        }

        /// <summary>
        /// The same three-piece bar, sized by scale. The caps stretch only vertically (size.Y /
        /// 32). The middle scales by (size.X - 8) / 24: a 50-wide bar becomes 52, and its middle
        /// spans 44 pixels.
        /// </summary>
        internal static void DrawBar(Vector2 loc, Vector2 size, Color color)
        {
            if (size.X < 2)
                return;

            float w = 4;
            loc.X -= 2;
            size.X += 2;

            int ix = 128;
            int iy = ICON_ONE_HANDED;

            SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(ix + 0, iy, 4, 32), color, 0f, new Vector2(0, 0), new Vector2(1f, size.Y / 32), SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(w, 0), new Rectangle(ix + 4, iy, 24, 32), color, 0f, new Vector2(0, 0), new Vector2(((size.X -(w * 2)) / 24), size.Y / 32), SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(interfaceTex, loc + new Vector2(size.X - w, 0), new Rectangle(ix + 28, iy, 4, 32), color, 0f, new Vector2(0, 0), new Vector2(1f, size.Y / 32), SpriteEffects.None, 1);
        }

        /// <summary>
        /// Mirrors across the screen's vertical centre line and keeps the width. With a 1920-wide
        /// screen, a rect at x 100 and width 200 moves to x 1620.
        /// </summary>
        public static Rectangle GetFlipAdjustedRect(Rectangle sRect, bool flip)
        {
            if (!flip) return sRect;
            return new Rectangle((int)ScrollManager.screenSize.X - sRect.Right, sRect.Top, sRect.Width, sRect.Height);
        }

        /// <summary>
        /// Mirrors a point as screenWidth - x. A sprite centred on the point mirrors exactly, but
        /// one anchored at its left edge shifts by its own width.
        /// </summary>
        public static Vector2 GetFlipAdjustedVec(Vector2 sVec, bool flip)
        {
            if (!flip) return sVec;
            return new Vector2(ScrollManager.screenSize.X- (sVec.X), sVec.Y);
        }

        /// <summary>
        /// Layers the bar as follows: the frame, a yellow gain segment when goalPoint exceeds
        /// point, the fill up to point, a yellow loss segment over the fill, and then an additive
        /// glow and end arrows. Every piece passes through the flip helpers, so a flipped bar fills
        /// from right to left.
        /// </summary>
        internal static void DrawStatusBar(int x, int y, int width, int height, float point, float goalPoint, float r, float g, float b, float a, float alpha, bool showIncreasing, float reduct, bool flip)
        {

            // When reduct is -1 or above, draws the full frame at half alpha and then a full-alpha
            // frame shortened by reduct pixels, so the last reduct pixels show only the dim frame.
            // A lower reduct draws a single frame at 0.9 alpha.
            if (reduct > -1)
            {
                DrawRect(GetFlipAdjustedRect(new Rectangle(x, y, width, height),flip), 0.5f * alpha );
                DrawRect(GetFlipAdjustedRect(new Rectangle(x, y, width - (int)reduct, height), flip), alpha );
            }
            else
            {
                DrawRect(GetFlipAdjustedRect(new Rectangle(x, y, width, height), flip), 0.9f * alpha);
            }
            if (goalPoint > point)
            {
                // The gain segment starts 4 pixels before the fill's end so the two overlap, and
                // it is clamped to x. Example: x 10, point 50, goal 80 gives pointX 56 and width
                // 30, so the segment spans 56..86. With point 2, pointX 8 is clamped to 10, and
                // the width becomes 78 - 2 = 76, which still ends at 86.
                int pointWidth = (int)goalPoint;
                int pointX = x + (int)point - 4;

                if (pointX < x)
                {
                    pointWidth += pointX - x;
                    pointX = x;
                }

                DrawBar(GetFlipAdjustedRect(new Rectangle(pointX, y, pointWidth - (int)point, height), flip) , new Color(0.8f, 0.8f, 0.3f, 1f * alpha));
            }

            
            // Drawn after the gain segment so the fill covers their overlap.
            DrawBar(
                GetFlipAdjustedRect(
                    new Rectangle(x, y, (int)point, height), flip), new Color(r, g, b, a * alpha));

            if (showIncreasing)
            {
                // The loss segment runs from goalPoint up to point on top of the fill. It is shown
                // only when showIncreasing is true.
                if (goalPoint < point)
                {
                    int pointWidth = (int)goalPoint;
                    DrawBar(GetFlipAdjustedRect(new Rectangle(x + pointWidth, y, (int)point - pointWidth, height), flip), new Color(0.8f, 0.8f, 0.3f,(1f * alpha)));
                }
            }

            // Ends the caller's batch to draw additively, then begins an alpha batch. Batch
            // settings the caller used before this call are not restored.
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            float hdFactor = ScrollManager.GetHdFactor();
            // The glow is sprite frame 0, centred on the middle of the fill. It is stretched in x
            // by point / 70 and drawn at a quarter of the bar's alpha.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(GetFlipAdjustedVec(new Vector2(((x * 2) + point) / 2f, (y * 2 + height) / 2f), flip), 0, new Vector2(point / 70, 0.3f), 0, r, g, b, a * 0.25f * alpha);
            // Arrows mark both ends of the full width at half alpha, scaled to height / 16. The
            // right arrow sits 1 pixel higher.
            DrawArrow(GetFlipAdjustedVec(new Vector2((float)x, (float)y + height / 2f), flip), ARROW_LEFT, alpha * 0.5f, height / 16f);
            DrawArrow(GetFlipAdjustedVec(new Vector2((float)x + (float)width, (float)y + height / 2f - 1), flip), ARROW_RIGHT, alpha * 0.5f, height / 16f);
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Cell (15, 2) of the 64-pixel grid, centred on loc.
        /// </summary>
        internal static void DrawSaltIcon(Vector2 loc, float size, float alpha )
        {
            SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(15 * 64, 2 * 64, 64, 64), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(32, 32), size, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Cell (14, 2) of the 64-pixel grid, centred on loc.
        /// </summary>
        internal static void DrawGoldIcon(Vector2 loc, float size, float alpha )
        {
            SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(14 * 64, 2 * 64, 64, 64), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(32, 32), size, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Layers the same way as the Rectangle version. It uses frame style 1 grown by 4 pixels on
        /// each side, and has no reduct, no flip and no end arrows.
        /// </summary>
        internal static void DrawStatusBar(Vector2 loc, Vector2 size, float point, float goalPoint, float r, float g, float b, float a, float alpha, bool showIncreasing)
        {
            DrawRect(loc + new Vector2(-4, -4), size + new Vector2(8, 8), 0.9f * alpha, 1);
            if (goalPoint > point)
            {
                float pointWidth = goalPoint;
                float pointX = loc.X + point - 4;

                if (pointX < loc.X)
                {
                    pointWidth += pointX - loc.X;
                    pointX = loc.X;
                }

                DrawBar(new Vector2(pointX, loc.Y), new Vector2(pointWidth - point, size.Y), new Color(0.8f, 0.8f, 0.3f, 1f * alpha));
            }

            
            DrawBar(
                loc, new Vector2(point,size.Y), new Color(r, g, b, a * alpha));

            if (showIncreasing)
            {
                if (goalPoint < point)
                {
                    float pointWidth = goalPoint;
                    DrawBar(new Vector2(loc.X + pointWidth, loc.Y), new Vector2(point - pointWidth, size.Y), new Color(0.8f, 0.8f, 0.3f,(1f * alpha)));
                }
            }

            SpriteTools.End();
            SpriteTools.BeginAdditive();
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(new Vector2(((loc.X * 2) + point) / 2f, (loc.Y * 2 + size.Y) / 2f), 0, new Vector2(point / 70, 0.3f), 0, r, g, b, a * 0.25f * alpha);
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Matches the Vector2 status bar, except the frame gets a 5-pixel margin at a quarter of
        /// alpha.
        /// </summary>
        internal static void DrawTinyBar(Vector2 loc, Vector2 size,  float point, float goalPoint, float r, float g, float b, float a, float alpha, bool showIncreasing)
        {
            DrawRect(loc + new Vector2(-5,-5), size + new Vector2(10, 10), 0.25f * alpha, 1);
            if (goalPoint > point)
            {
                float pointWidth = goalPoint;
                float pointX = (loc.X + point) - 4;

                if (pointX < loc.X)
                {
                    pointWidth += pointX - loc.X;
                    pointX = loc.X;
                }

                DrawBar(
                    new Vector2(pointX, loc.Y), new Vector2(pointWidth - point,size.Y), new Color(0.8f, 0.8f, 0.3f, alpha * 1f));
            }
            
            DrawBar(loc, new Vector2(point, size.Y), new Color(r, g, b, a * alpha));

            if (showIncreasing)
            {
                if (goalPoint < point)
                {
                    float pointWidth = goalPoint;
                    DrawBar(new Vector2(loc.X + pointWidth, loc.Y), new Vector2(point - pointWidth, size.Y), new Color(0.8f, 0.8f, 0.3f, (1f * alpha)));
                }
            }

            SpriteTools.End();
            SpriteTools.BeginAdditive();
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(new Vector2(((loc.X * 2) + point) / 2f, (loc.Y * 2 + size.Y) / 2f), 0, new Vector2(point / 70,0.3f), 0, r, g, b, a * 0.25f * alpha);
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        internal static void DrawItem( Vector2 loc, int img, float brite, float alpha, float scale )
        {
            // Images come in blocks of 512, each block 2048 pixels wide with 16 columns and 32
            // rows of 128-pixel cells. For example, img 530 is block 1, local 18, which is column
            // 2, row 1, giving the source (2304, 128). The origin 64 centres the image.
            SpriteTools.sprite.Draw(itemsTex, loc, new Rectangle((img % 512 % 16) * 128 + (img/512)*2048,(img % 512/16) * 128, 128, 128), new Color(brite,brite,brite, alpha), 0f, new Vector2(64, 64), scale, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Uses no player, draws no X mark, and sets count to 1.
        /// </summary>
        internal static void DrawItem( Vector2 loc, InvLoot loot, float alpha, float scale )
        {
            DrawItem( loc, loot, alpha, scale, null, null, false, 1 );
        }

        /// <summary>
        /// Passes the player and character, so the image can dim and gain an X mark.
        /// </summary>
        internal static void DrawItem( Vector2 loc, InvLoot loot, float alpha, float scale, Player p, Character c )
        {
            DrawItem( loc, loot, alpha, scale, p, c, true, 1 );
        }

        /// <summary>
        /// Does nothing for null loot. Otherwise it looks up the definition through the loot's
        /// category and catalogIdx.
        /// </summary>
        internal static void DrawItem( Vector2 loc, InvLoot loot, float alpha, float scale, Player p, Character c, bool drawX, int count )
        {
            if ( loot == null )
                return;
            float AdjacentScaleFactor = 1f;
            LootDef lootDef = LootCatalog.category[loot.category].loot[loot.catalogIdx];
            float brite = 1f;
            // Starts at 2, so without a player there is no dimming and no mark. A result of 0 from
            // Equippable dims to 0.25 and draws a full X. A result of 1 draws a half X. Category 5
            // loot also dims when c cannot cast.
            int equipable = 2;

            if ( p != null )
            {
                equipable = p.stats.Equippable(lootDef, -1);
                if (equipable == 0)
                    brite = 0.25f;
                else if ( loot.category == 5 && c != null && !c.stats.GetCanCast() )
                    brite = 0.25f;
            }

            // A scale of -1 means 0.45 at full brightness. This undoes the equip dimming but not
            // the creed dimming that follows.
            if ( scale == -1 )
            {
                brite = 1f;
                scale = 0.45f;
            }

            // A creed consumable whose count is zero or less dims to a quarter of its current
            // brightness.
            if ( count <= 0 && loot.sanctuaryConsumableCreed > 0 )
                brite *= 0.25f;

            DrawItem( loc, lootDef.img, brite, alpha, scale );
            if ( drawX )
            {
                if ( equipable == 1 )
                    DrawX( loc, alpha, HALF_X, scale );
                else if ( equipable == 0 )
                    DrawX( loc, alpha, FULL_X, scale );
            }

            // Puts the count on a dark translucent blob at the lower right. It appears when count
            // is above 1, or for any creed consumable even at count 0 or 1. Offsets scale with the
            // item.
            if ( count > 1 || loot.sanctuaryConsumableCreed > 0 )
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(34, 22) * scale * AdjacentScaleFactor, 0, scale * new Vector2(1.2f,0.8f), 0, 0, 0, 0, 0.65f * alpha);
                Text.DrawScore(count, loc + new Vector2(38, 22) * scale * AdjacentScaleFactor, new Color(1f, 1f, 1f, alpha), scale, 2);
            }
            // The creed icon sits at the lower left, at 0.75 of the item's scale.
            if ( loot.sanctuaryConsumableCreed > 0 )
                DrawCreed(loot.sanctuaryConsumableCreed, loc + new Vector2(-34, 22) * scale * AdjacentScaleFactor, 0.75f * scale, alpha);
        }

        /// <summary>
        /// Draws at scale 1.
        /// </summary>
        internal static void DrawArrow(Vector2 dV, int arrow, float alpha)
        {
            DrawArrow(dV, arrow, alpha, 1f);
        }

        internal static void DrawArrow(Vector2 dV, int arrow, float alpha, float scale)
        {
            float AdjacentScaleFactor = 1f;
            

            // The single arrow cell at (576, 128) is drawn at 0.7 * scale, about 45 pixels at
            // scale 1. DOWN rotates the right-facing image clockwise, and UP mirrors it first, so
            // it ends up pointing up.
            SpriteTools.sprite.Draw(interfaceTex, dV, new Rectangle(9 * 64, 128, 64, 64), new Color(1f, 1f, 1f, alpha), arrow == ARROW_UP || arrow == ARROW_DOWN ? ((float)Math.PI / 2f) : 0f, new Vector2(32, 32), 0.7f * scale * AdjacentScaleFactor, (arrow == ARROW_RIGHT || arrow == ARROW_DOWN ? SpriteEffects.None : SpriteEffects.FlipHorizontally), 1);
        }

        /// <summary>
        /// One step box of a quantity picker, centred on loc: a left arrow to lower the count, a
        /// right arrow to raise it. It lights up under the player's mouse.
        /// </summary>
        internal static void DrawQuantityBox(Player p, bool raise, Vector2 loc, float scale, float alpha)
        {
            // A square of 28 * scale centred on loc, using frame style 1. Hovering raises its
            // alpha from 0.4 to 0.8. The arrow is drawn at half scale.
            Rectangle rect = new Rectangle((int)(loc.X - 14 * scale), (int)(loc.Y - 14 * scale), (int)(28 * scale), (int)(28 * scale));
            DrawRect(rect, (MouseMgr.IsMouseInRect(p, rect) ? 0.8f : 0.4f) * alpha, 1);
            DrawArrow(loc, raise ? ARROW_RIGHT : ARROW_LEFT, alpha, 0.5f * scale);
        }

        internal static void DrawX( Vector2 loc, float alpha, int x, float scale )
        {
            // Stretches the 1x1 nullTex into a red half-alpha stroke 160 * scale long and 3 pixels
            // thick, rotated 45°. The second stroke uses -45° to complete the X.
            SpriteTools.sprite.Draw(Game1.nullTex, loc,new Rectangle(0,0,1,1), new Color(1f, 0f,0f, alpha * 0.5f), (float)Math.PI / 4, new Vector2(0.5f), new Vector2(160f * scale, 3), SpriteEffects.None, 1);
            if ( x >= FULL_X )
                SpriteTools.sprite.Draw(Game1.nullTex, loc,new Rectangle(0,0,1,1), new Color(1f, 0f,0f, alpha * 0.5f), (float)-Math.PI / 4, new Vector2(0.5f), new Vector2(160f * scale, 3), SpriteEffects.None, 1);
        }

        internal static void DrawUpgradeSlot( Vector2 loc, float scale, float alpha )
        {
            // The source is (640, 64), 64x64, taken from ICON_ONE_HANDED's value, and centred on
            // loc.
            SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(10 * 64, ICON_ONE_HANDED, ICON_ONE_HANDED, ICON_ONE_HANDED), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(32), Vector2.One * scale, SpriteEffects.None, 1);
        }

        internal static void DrawRune(Vector2 loc, byte p, int i, float scale, float alpha)
        {
            int wIdx = 0;
            Color tint = new Color(1f, 1f, 1f, 1f);
            // p picks the tint and the UPGRADE_WORD row: 1 is red on row 0, 2 is blue on row 1, 3
            // is grey on row 2, 6 is orange on row 2, and 0 is near-black on row 0. Any other
            // value keeps an opaque white tint that ignores alpha, on row 0.
            switch ( p )
            {
            case 1:
                tint = new Color(1f, 0f, 0f, alpha);
                break;
            case 2:
                tint = new Color(0f, 0.2f, 1f, alpha);
                wIdx = 1;
                break;
            case 3:
                wIdx = 2;
                tint = new Color(0.7f, 0.7f, 0.6f, alpha);
                break;
            case 6:
                wIdx = 2;
                tint = new Color(1f, 0.7f, 0.3f, alpha);
                break;
            case 0:
                tint = new Color(0.1f, 0.1f, 0.1f, alpha);
                break;
            }

            int idx = UPGRADE_WORD[wIdx * 14 + i];
            // The glyph grid starts at (512, 320) with 4 columns of 128 pixels. For example, idx
            // 13 is column 1, row 3, giving (640, 704).
            Rectangle r = new Rectangle(128 * 4 + (idx % 4) * 128, 320+  (idx / 4) * 128, 128, 128);
            // The tinted glyph is drawn at 1.25 scale behind a white glyph at 75% alpha, so the
            // tint shows as a rim.
            SpriteTools.sprite.Draw(Text.texture, loc, r, tint, 0, new Vector2(64), scale * 1.25f, SpriteEffects.None, 1);
            SpriteTools.sprite.Draw(Text.texture, loc, r, new Color(1f,1f,1f,0.75f * alpha), 0, new Vector2(64), scale, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Uses a plain tint and no backing sprite (spriteImg -1).
        /// </summary>
        internal static int DrawStatusIcon(Vector2 loc, int statIdx, int idx, float r, float g, float b, float scale, bool flip)
        {
            return DrawStatusIcon(loc, statIdx, idx, r, g, b, scale, -1, 0, 0, 0, 0, flip);
        }

        /// <summary>
        /// Uses a white tint with a backing sprite.
        /// </summary>
        internal static int DrawStatusIcon(Vector2 loc, int statIdx, int idx, float scale, int spriteImg, float spriteR, float spriteG, float spriteB, float spriteScale, bool flip)
        {
            return DrawStatusIcon(loc, statIdx, idx, 1f,1f,1f, scale, spriteImg, spriteR, spriteG, spriteB, spriteScale, flip);
        }

        /// <summary>
        /// Slots are spaced 30 * scale apart. The method returns statIdx + 1 so callers can chain
        /// slots. The optional sprite is drawn first, behind the icon, offset by (12, 24) * scale.
        /// </summary>
        private static int DrawStatusIcon(Vector2 loc, int statIdx, int idx, float r, float g, float b, float scale, int spriteImg, float spriteR, float spriteG, float spriteB, float spriteScale, bool flip)
        {
            if (spriteImg > -1)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(GetFlipAdjustedVec(loc + new Vector2(statIdx * 30, 0) * scale, flip) + new Vector2(12, 24) * scale,
                    spriteImg, new Vector2(1f, 1f) * spriteScale * 0.25f, 0f, spriteR, spriteG, spriteB, 1f);

            }
            // The status grid has 7 columns from (960, 512). For example, idx 9 is column 2, row
            // 1, giving (1088, 576). The origin (32, 0) centres the icon horizontally and aligns
            // its top. Flip mirrors only the slot position.
            SpriteTools.sprite.Draw(interfaceTex, GetFlipAdjustedVec(loc + new Vector2(statIdx * 30, 0) * scale, flip), new Rectangle(15 * 64 + (idx % 7) * 64, 512 + (idx / 7) * 64, 64, 64), new Color(r, g, b, 0.75f), 0f, new Vector2(32, 0), scale * 0.5f, SpriteEffects.None, 1);
            return statIdx + 1;
        }

        public static int DrawStatueIcon(Vector2 loc, int statIdx, int idx, float scale, bool flip)
        {
            // Draws the item image in the slot, offset by (24, 24) * scale, at 0.325 scale and
            // full brightness.
            DrawItem(GetFlipAdjustedVec(loc + new Vector2(statIdx * 30, 0) * scale + new Vector2(24, 24) * scale, flip), idx, 1f, 1f, 0.325f * scale);
            return statIdx + 1;
        }

        public static int DrawStatueStatusIcon(Vector2 loc, int statIdx, int idx, float r, float g, float b, float scale, bool flip)
        {
            // Anchored at its top-left at 0.35 scale. When flipped, the icon moves a further 6 *
            // scale to the left, because the mirror acts on its left edge.
            SpriteTools.sprite.Draw(interfaceTex, 
                GetFlipAdjustedVec(loc + new Vector2(statIdx * 30, 0) * scale + new Vector2(-4, -4) * scale, flip) + (!flip ? Vector2.Zero : new Vector2(-6f,0) * scale),
                new Rectangle(15 * 64 + (idx % 7) * 64, 512 + (idx / 7) * 64, 64, 64), new Color(r, g, b, 0.75f), 0f, new Vector2(0, 0), scale * 0.35f, SpriteEffects.None, 1);
            return statIdx + 1;
        }

        internal static int GetMerchantImgIdx(int merchant)
        {
            // Maps a merchant number to an item-sheet image index. Any unlisted number gets the
            // same image as merchant 2.
            switch ( merchant )
            {
                case 2:
                    return 212;
                case 1:
                    return 213;
                case 3:
                    return 215;
                case 4:
                    return 214;
                case 6:
                    return 432;
                case 5:
                    return 433;
                case 7:
                    return 434;
                case 8:
                    return 441;
                default:
                    return 212;
            }
        }
    }
}
