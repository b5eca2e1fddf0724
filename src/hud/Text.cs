using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.player;

namespace ProjectTower.hud
{
    /// <summary>
    /// Draws and measures text with a bitmap font built in code (no font asset ships). The
    /// position is the left edge, centre or right edge (align 0, 1, 2) at the middle of the first
    /// line. Text is drawn at 0.8 of the scale it is measured with, so a width measured with
    /// GetStringSpace(s, scale * 0.8f) is the width DrawText(s, scale) covers.
    /// </summary>
    public class Text
    {
        public const int LEFT = 0;
        public const int CENTER = 1;

        /// <summary>
        /// Sheet holding the glyphs (top left) and, at (512, 320) and beyond, the 128px rune cells
        /// that the rune and spell-word drawing reads; those cells are blank here.
        /// </summary>
        public static Texture2D texture;
        public static bool loaded = false;

        /// <summary>
        /// -1 or +1 while the mouse is over the left or right arrow of a multi-choice label; that
        /// arrow is drawn lit by the next DrawText.
        /// </summary>
        public static float arrowHighlight;

        static SpriteFont font;
        static StringBuilder scoreStr = new StringBuilder();

        // Glyph sheet units per text unit: the code's sizes assume glyph lines 64 units high.
        const float FONT_SCALE = 64f / GLYPH_H;
        const float BIG_SCALE = 2f;
        const char ARROW_LEFT = '\u0086';
        const char ARROW_RIGHT = '\u0085';

        const int GLYPH_H = 30;
        const string GLYPH_CHARS = " !\u0022#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\u005C]^_`abcdefghijklmnopqrstuvwxyz{|}~\u0081\u0085\u0086\u0236\u0237\u0238\u0239\u023A\u023B\u023C\u023D\u023E\u023F\u0240\u0241\u0242\u0243\u0244\u0245\u0246\u0247\u0248\u0249\u024A\u02E5\u02E6\u02E7\u02E8";
        static readonly byte[] GLYPH_W = { 18, 12, 14, 21, 18, 25, 22, 8, 12, 12, 14, 21, 10, 11, 10, 10, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 11, 11, 21, 21, 21, 15, 25, 20, 19, 19, 21, 17, 17, 21, 21, 10, 10, 20, 16, 25, 21, 21, 19, 21, 19, 18, 17, 20, 20, 27, 20, 19, 18, 12, 10, 12, 21, 13, 13, 17, 18, 15, 18, 17, 12, 18, 18, 9, 9, 17, 9, 26, 18, 17, 18, 18, 13, 15, 12, 18, 17, 23, 16, 17, 15, 18, 10, 18, 21, 24, 19, 19, 21, 21, 21, 21, 28, 34, 34, 37, 20, 19, 20, 19, 21, 29, 33, 36, 21, 39, 39, 39, 39, 36, 36, 36, 36 };
        const string GLYPH_BITS =
            "7ZnPbhvHHcdnM4YmB4EToBcXYHf8COpNRre76Qv0GWz0kCt9iVfIgjsEgfISlOcCgfQKfYAUHoYH3uInaDICD7wE9RACqhGy2en3" +
            "N0tSlEw1aYEYLeoFvKSk3fnz+33m+/vOmLH31/vr/fX+6q5n/ztDNZvPxLp323HNkoY+Bf6l8YtmrKAPDKVk2Y+8LsxAvbvBVr0B" +
            "W7Jjlic68cz2BXu8+QvXnrWs0NLij8EIW7SY13DvXe6ZMvhN7VidBC2DCFpZxa3P5ch51nA3FFoZ1bB4q3loKqlY6XJ5kSxtXoTJ" +
            "2ihD8TmlRFGjJWPS0UcqhebmfnDu/pg0oov1nesROE1cCKopwsLIFqOvnaIOE4/veKLQA6mFEwHJwjyCZhrfOZMtflTUYs7Yx9xS" +
            "YOgBu8nMih0PmBHulNWmx02Z6E2XJ4VVVrZoSVjVJIEHiy73wasNeqAuEQkVWHC1F2GESIwpXIhyLWwpQhIc3Ww3dufklFvncsWX" +
            "wdd9TBaDS8weWOFhsPzdHxXAuh9PCrpgSoZ1WCI5LHjVYojUoUXO0DhiIjWFrfYxMEWDjmqPhAVMDyON4UkpTjbGKd+BlSxYYVZj" +
            "JhtmMzF6rI+6MGKCLd5GS5SawhWtDJSD2yy3CfCpWd3wMAs+goWRRbAmBlgKVwv6Tfw13p0TWBimH0o5mbkKYGnDjcJ4jvfBYg+C" +
            "JfW9sIgDCxWLeBDBChGsMEIWm9hhgpx34fBSUwhnMTDBCotwcqwNtB/DmTPuEKfefbD6z2TbOx0w/3FP6OxXX2ykdnDjfml7BRdG" +
            "2pSJGZ71PuuGpiPqf7BZYqQTC1tnKhgCSy02YHkCKwhXqovZ2uN25Qs8BLC8FBPrqlJOR8GXPZYloZvjDizXfbAfBytlgxjPOti9" +
            "HHoCS4T11Q2B5RtVTBaWOtSFUYrCcU5gjW3VPqZY5DVYrlqAdUOMX/kYnlofAEtReJd/onzakpuwAesICKRMO0zmG6wRNJABh7kp" +
            "8RzNYYChct1jQVe5NL9zQ2iA4e7DDqwLvBCkqycYkRJ0k2ODLiopRq4cKv5aVxA8oS03yBOG2CYrZCUvha1t5c4cwBrPZ6uJOXPc" +
            "yZzd2KtZU3hXlmmWZWXu06LZgiVCuxdBiBLAArBSO2QaRPkqjx1yWgqYr+Vhqlkq5pZo5pdOeXwHWBNEXhG9OdbZAbCS0KRf9U4p" +
            "HAQW/tCB9cyVaEkybn5L0kXPUqcC4VMmNMJiDQzYM1miG0wbIWIVmk4iWN9bgOWC8GWOoVR085gVxu6qVEzWtnDiWwyiPGKZ4ERR" +
            "4VMsdnE9CpNWvhGvRlCsMkubVrzSwVw79Y2s6mWYisloOZ/PF4vRMpj7YD35CND3viOwkGMwjCF55Gky7zrETOQI80VvHsOvcqCp" +
            "Wa6SvyHjAMtXjxgpyyNE4e9mA5amgD2KYJ0g0N+x1ReIBbODxAxZB1YPWU9pRVT8HIXu2jBgjLgALAl1soVh+ZH6JFnpaijRQ0qK" +
            "BXhUILAahP76wtWLicmVWOCGCHZgzWz1MoUYFpZVQmOyth/rEQmLC75o6kuSGIA15bNAXxW0chxsWLQRLHCV5fi4AxZVcE5h74OG" +
            "O2BNCaxh7FCcJ2sCy0WwcoIJnSORidmCZSNYdhMnAqsfwbIEC0q2SY1Ya9ammEyq/AasywiWwsp9gSomA6S1thmMgOMNA/WogmbZ" +
            "nqQVRBKsQU+hWBWks0VY4CK0fPqt+LKsiCnc1g7BIbCyXHz9wkqL0Utd7uT5SaUuxFxeYOU5VYjVzLozm6lXF/i6do3Ph7JxT3xc" +
            "msvV6A2fw2/kAIsWUh0uSbWdy6hI2A1Ya0dgobJAvkzs8MxF7VYOioWaVlW8AZg5BaSqCCyfMrzG5HYBImD0QFdy4G3459DX/KlT" +
            "a0wmufyz6cA6VgKQI3VOpskU2s0QJFSNUiZRHnD3x0+XyZKqL8apCKzJrOnAcgDr6q/uDIqTqkC3lmwYwOJLk61yRr4rcUKfbMsd" +
            "R/49VkCVSlq3GcD6kiNM+JpDKhdY6kBaO3CVDkvpUGg8NwLLqBgDLKqnIY2ysQOrpeRIsiwwBdShmEZTAE1D9eEwObrQJZg2ACto" +
            "KoUYDV5j5R5YZQSrJNfJ2K8N1owoxq/PCaxEo6rBZSZUZi2ZD30JS4o6Asacio6tmxzStuidZNkdsNTsFqziQpyXVYI1RTc4wwhW" +
            "mvGvP7PS0OhZybdgySYV6ENMgoXmiTHAqnWWKiIJlixDDDXSgx8Xo9VKoxhoBX82gCdFxwHts/qKvILfgYUuO7AaAos6dAALCi1C" +
            "B1aN9MuAmgGw4KrhsWxsKYT5LVh4IGeBfCyBhQct++SL7MwALPsYjZF/7kfFQv2u+ilC67EkEbAf7NYMUXiOB0sOAco7sFAKBcDi" +
            "W8Va37jymhSrFXRj0hJYqHjZ8su4BLkV+nQDFmyaLdF9WbeSG+ADsDyfXToiSUq+gNyLlsBKy/TTEtCX8JdaMGmetwQWbCA81ToE" +
            "fQ+sCSp9lccOqQ5DsWC/ARYUCzBZBGYPLGqpjeHZgUWRw28iWBypCKz3Yj5vCCwWwQosGZFiJQ7ihweRasgD7HQaLTMpFjkvgFW3" +
            "0GsCK5bCDGuJSmGgUggJmpJYUYWAYuFdAkuVvP2NUbRMK4ClN2DVBBZKOYGV3QMLjj8rU8kKMmijlf7HSzZMVqzqwEJCCYdwEe6B" +
            "1SmWz6BYM0sdJoBMjIgFAitxUClFgdlTLLS0dg+ARQU76GPHFv2q0AQWo1IIsE4lgYXncwQPWxPYL7LTBFWNDFjYPuyRViKQf9Lk" +
            "FshjQZAjWK8QCrd2ZT22wI7jRuWSwGLXWs0b/obyrIV+vAFLzAEWFKssSVs7sJoNWDmBRRkpIlhOrhwghUR3ihVLIYQy7BTrg0+7" +
            "UhjBGqONSsUOFfZhVfS1BJYSc4gmBOnSUik0v/iLnFAtl7eK9Xuzp1gRf89es/6L+cxHsLpzElRg56HtJoL1BFsXEED7NPJY2AG2" +
            "UePn51jiYuaaR0pEsIoNWDdk3iWcqM/xZ0Y3/wRg4c/SJw2qkEeeHSsTswGrzBSpIllCbOAiWJ/ZnWL5Cq4XJsYDicBa7NhZwOso" +
            "hVESCCyHTcy2FL60ex4LeaJdDnUYGkXF/6MtWDm8ISqdIrByjgRXafRY21LYa/ZLIcJ8dJp87viknwOsktJ8RPrtT2DAUyjiSQWT" +
            "PjGlJ7sylmTeedOdqtjjokGqYVKvZgE6KUzSVB1YVDvdc1cWo5sGeoabGK+gWAUmydTMi4mhPE90fwvWYnbjqpMbn/dkctWBdbEB" +
            "Syn5Gm+7Y5CNLFiAlXoBH7TnsWB3eNh6LJj0sDSQXOzdpwhUiSFShznVW3gstC/DY2Twckwey5LHonWKDYalHQWz2AvD4ZvaFE2f" +
            "auXWYy0xaHZyhuli7VPXz5AyOY6Fj4ygSfCqCOAQbtETWPQWWkzZ5bV2EhpTNHGbXDEZOrCwSQ5TdDuCdR2hNaK/gNqibAuXNEp7" +
            "qvrYFTKzUywFbY3GE/UqglX6DizIM3puJR1oTIMesqrgCz3k++b9kuTXRfOOedGxAsDCkq8bgmkBLxNtBhQFioX2fbgh+UAFgMxL" +
            "DbAUQ6XNybxXMO/B9ljRcozRanzpzDtc+gnNgJMh3wdrQNmhQXqABTMCvRaBI2QyHg5gqVJaQaevsYmfBSdhpVi9OW4Yw4Y7yIHS" +
            "CDmjuPM5lXE6zmJyRE9JTccNvW0p/H72BruRuoT3ZW0H1mTegSUbWSc/WCdb4WtsG2G0q0zYO+Y9vT3lQinEersyWGAA6zXylNVN" +
            "7DCDori4C0bQLxph1qTa2G8BLEPqNgI/tC4pPAALaxlf6Dyi2xUCLNqgP4ODggzr0y1YfyQ1BFijFkGRlgwK5cuIkb3d7J8iDShe" +
            "TDgEgcDCRrgDS00jWNjVN2gt/lrA0iJS2E56NUIEO7DsBiyVpRVr+UrX0OTXHVh5B5Yp2JWV51jCuhhjYwV1waY8uwvW3hY6lkIC" +
            "K49gWcVXkDd0CLMRD67Aiw8+oNZM6VwuFwZgScwdzpq2tTE8vW3AYuRur+Ptlyyeiew0/uCV7h2RmpODj2QHzuEOnwa7o7cP7Wi8" +
            "rBPU3fnV201QkA4fN7yrk3cz6D4iyoevZG9y6t4h3HZqb81fPnjy/vzt02D2YczH/lmsu5Mjtjkd3B2Q3jnH+pmvHVhpNyna/3/8" +
            "0MP9/bkeHuPb8y8fAuuDQ2DFqRf/GiwU7t3J+zsF615guP6J7yX+4K/fxu0nt7jZId6etD0EFnfv/L90fp7r310SRXN/bd6TvQNg" +
            "5Yf+j+f/4OLB/KevDt7/n/R/4fVP";

        public static void Init(GraphicsDevice dev)
        {
            texture = new Texture2D(dev, 1024, 1024);
            // Clear texels are white so linear filtering fades glyph edges to clear, not to black.
            Color[] data = new Color[1024 * 1024];
            for (int i = 0; i < data.Length; i++)
                data[i] = new Color(255, 255, 255, 0);
            // The glyph strip is stored deflated: one bit per texel, rows of all glyphs side by side.
            MemoryStream bitStream = new MemoryStream();
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(System.Convert.FromBase64String(GLYPH_BITS)), CompressionMode.Decompress))
                inflate.CopyTo(bitStream);
            byte[] bits = bitStream.ToArray();
            int stripW = 0;
            for (int i = 0; i < GLYPH_W.Length; i++)
                stripW += GLYPH_W[i];

            List<Rectangle> bounds = new List<Rectangle>();
            List<Rectangle> cropping = new List<Rectangle>();
            List<Vector3> kerning = new List<Vector3>();
            int sx = 0, x = 0, y = 0;
            for (int i = 0; i < GLYPH_CHARS.Length; i++)
            {
                int w = GLYPH_W[i];
                // Glyphs fill rows 512 wide, below which the sheet is left for the rune cells.
                if (x + w > 512)
                {
                    x = 0;
                    y += GLYPH_H + 2;
                }
                for (int gy = 0; gy < GLYPH_H; gy++)
                    for (int gx = 0; gx < w; gx++)
                    {
                        int bit = gy * stripW + sx + gx;
                        if ((bits[bit >> 3] & (0x80 >> (bit & 7))) != 0)
                            data[(y + gy) * 1024 + x + gx] = Color.White;
                    }
                bounds.Add(new Rectangle(x, y, w, GLYPH_H));
                cropping.Add(new Rectangle(0, 0, w, GLYPH_H));
                kerning.Add(new Vector3(0, w, 0));
                x += w + 2;
                sx += w;
            }
            texture.SetData(data);
            font = new SpriteFont(texture, bounds, cropping, new List<char>(GLYPH_CHARS), GLYPH_H, 0, kerning, '?');
            loaded = true;
        }

        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale)
        {
            DrawText(str, loc, color, scale, LEFT, 0f, null, 0);
        }

        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale, int align)
        {
            DrawText(str, loc, color, scale, align, 0f, null, 0);
        }

        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale, int align, float maxLen)
        {
            DrawText(str, loc, color, scale, align, maxLen, null, 0);
        }

        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale, int align, Player p)
        {
            DrawText(str, loc, color, scale, align, 0f, p, 0);
        }

        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale, int align, Player p, int style)
        {
            DrawText(str, loc, color, scale, align, 0f, p, style);
        }

        /// <summary>
        /// A maxLen above 0 squeezes a longer line horizontally to that width. The player and
        /// style pick nothing here: there is one glyph set.
        /// </summary>
        public static void DrawText(StringBuilder str, Vector2 loc, Color color, float scale, int align, float maxLen, Player p, int style)
        {
            Vector2 size = font.MeasureString(str);
            Vector2 drawScale = new Vector2(scale * 0.8f * FONT_SCALE);
            if (maxLen > 0f && size.X * drawScale.X > maxLen)
                drawScale.X = maxLen / size.X;
            Vector2 origin = new Vector2(align == LEFT ? 0f : (align == CENTER ? size.X / 2f : size.X), GLYPH_H / 2f);
            SpriteTools.sprite.DrawString(font, str, loc, color, 0f, origin, drawScale, SpriteEffects.None, 1f);

            if (arrowHighlight != 0f)
            {
                string s = str.ToString();
                int idx = s.IndexOf(arrowHighlight < 0f ? ARROW_LEFT : ARROW_RIGHT);
                if (idx > -1)
                {
                    origin.X -= font.MeasureString(s.Substring(0, idx)).X;
                    SpriteTools.sprite.DrawString(font, s.Substring(idx, 1), loc, new Color(1f, 1f, 1f, color.A / 255f), 0f, origin, drawScale, SpriteEffects.None, 1f);
                }
            }
        }

        public static float GetStringSpace(StringBuilder str, float scale, Player p)
        {
            return font.MeasureString(str).X * scale * FONT_SCALE;
        }

        public static float GetStringSpace(StringBuilder str, float scale, Player p, int style)
        {
            return GetStringSpace(str, scale, p);
        }

        public static void DrawBigText(StringBuilder str, Vector2 loc, Color color, float scale)
        {
            DrawBigText(str, loc, color, scale, CENTER);
        }

        public static void DrawBigText(StringBuilder str, Vector2 loc, Color color, float scale, int align)
        {
            DrawText(str, loc, color, scale * BIG_SCALE, align);
        }

        /// <summary>
        /// Whole values are drawn without decimals, others with one.
        /// </summary>
        public static void DrawScore(float score, Vector2 loc, Color color, float scale, int align)
        {
            DrawScore(score, loc, color, scale, align, 0f);
        }

        public static void DrawScore(float score, Vector2 loc, Color color, float scale, int align, float maxLen)
        {
            scoreStr.Clear();
            scoreStr.Append(score.ToString("0.#"));
            DrawText(scoreStr, loc, color, scale, align, maxLen);
        }

        public static void DrawFraction(int count, int total, Vector2 loc, Color color, float scale)
        {
            scoreStr.Clear();
            scoreStr.Append(count).Append('/').Append(total);
            DrawText(scoreStr, loc, color, scale, LEFT);
        }

        /// <summary>
        /// The rune alphabet has no art here, so runes are drawn and measured with the glyphs.
        /// </summary>
        public static float GetRuneSpace(StringBuilder str, float scale)
        {
            return GetStringSpace(str, scale, null);
        }

        public static void DrawRunes(StringBuilder str, Vector2 loc, Color color, float scale, int align)
        {
            DrawText(str, loc, color, scale, align);
        }

        /// <summary>
        /// Every language draws with the one glyph set, so a language change has nothing to
        /// reload.
        /// </summary>
        public static void ResetGlyphsLangSelect(int language)
        {
        }
    }
}
