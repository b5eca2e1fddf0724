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
        /// <summary>
        /// False until Init has built the font. DrawText and the measuring methods use the font and
        /// throw a NullReferenceException before that.
        /// </summary>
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
        /// <summary>
        /// Both arrow characters are in GLYPH_CHARS, so they have glyphs of their own.
        /// </summary>
        const char ARROW_LEFT = '\u0086';
        const char ARROW_RIGHT = '\u0085';

        /// <summary>
        /// Also the font's line spacing, passed to the SpriteFont in Init, so a second line starts
        /// 30 glyph units below the first.
        /// </summary>
        const int GLYPH_H = 30;
        /// <summary>
        /// Paired by index with GLYPH_W. The two must keep the same length, or Init indexes past
        /// GLYPH_W or reads the strip with a wrong row length.
        /// </summary>
        const string GLYPH_CHARS = " !\u0022#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\u005C]^_`abcdefghijklmnopqrstuvwxyz{|}~\u0081\u0085\u0086\u0236\u0237\u0238\u0239\u023A\u023B\u023C\u023D\u023E\u023F\u0240\u0241\u0242\u0243\u0244\u0245\u0246\u0247\u0248\u0249\u024A\u02E5\u02E6\u02E7\u02E8";
        /// <summary>
        /// Widths in texels, one per character of GLYPH_CHARS. Their sum is the strip's row length
        /// in bits.
        /// </summary>
        static readonly byte[] GLYPH_W = { 7, 6, 9, 18, 14, 22, 19, 5, 8, 8, 12, 16, 7, 9, 6, 9, 15, 14, 13, 14, 15, 14, 15, 14, 15, 15, 6, 6, 16, 16, 16, 12, 21, 17, 15, 15, 17, 13, 13, 17, 16, 6, 7, 17, 13, 20, 16, 18, 15, 18, 16, 14, 16, 16, 17, 24, 17, 17, 16, 8, 9, 9, 15, 12, 7, 14, 14, 12, 15, 15, 11, 15, 14, 6, 7, 14, 6, 21, 14, 15, 14, 15, 11, 13, 11, 14, 15, 20, 14, 15, 13, 12, 4, 12, 16, 18, 17, 18, 18, 18, 11, 11, 25, 31, 29, 32, 17, 17, 17, 15, 16, 26, 27, 30, 18, 31, 31, 34, 34, 28, 28, 31, 31 };
        /// <summary>
        /// Base64 of the deflated bit strip that Init unpacks. It only reads right with the current
        /// GLYPH_W and GLYPH_H.
        /// </summary>
        const string GLYPH_BITS =
            "7VlNiyRHeo5QiI45tDt0LHARsT+hhGHpgVDl3Pbm39Agg29LizlsFCpXZpGgvIyn8G0XZqv9L3wRViQFU3sQk9ddDFIUCaqbO4o8" +
            "TJaVm+EnsmZmu2fGeL1IsAZlT3dFfWW8n8/zvDGE/HT9dP10/aXXR381lvzs9HBx/SPdn7akj/cnxOBB4J8lkpjGiv/5O+I37kex" +
            "hT+zH9uPmL2mLReanV50c+aFTYkSHW3TNsmmrz+uMmGpVy3tUpscg034cr/SSpJWVLldsEASil8R9vktaUrX2O/dPLR/zFJmCe6u" +
            "45YZEQ5u65nD8s51fs/hr7v7lj4aSRWqNglrkrqQpc5PWxVtwR3dSBBVBpIiuIFQ1pMz3g3rGOMPsM1VDLXHL3txNbIPmJ/QnhUX" +
            "9GTAVVq0qk2dKnrWJ13i0teGJQ7OtqJnIWlVF1xa22a7FoIs+L50oQwWxrh0H5qysTPnDX502i2cWmK3mFdsaQn3cFtqj+VdH+89" +
            "+W5x32F/LhDHAKdJ0qY+abXUItqCz3aSZ6rFxqiK4BjMYCxkcR1jzHNLJpqc6ovuJ+dXyebZJQ10Wzz43ZDjSbrpRJe0YhNYUD3u" +
            "/7q8VCsl6XnIw00v+tSHo5vVleBZwhvvA35SlETa4PWj077VZj7XSX85YSUycT34RF1MMrMXY0Pvle29fPP8rXqfn/EiNKEK+wwm" +
            "daqXSoloCwqmF8zCnDbBJmlLYQZdRmdTPJeE7RwZxVBHp0nz64tJcng6Ij6r8+0vhxyP/unwDU9Gc7FzdJcpqXWMzSPygFzMxwzl" +
            "uS2PVSiQ5cXc68N+lVuVH1vTdaZbLPR8OgutxztmMZZaTkUYj+iuf+OTj0mmQ/D9XZfu5ZuVeYaa7N+8kDK2CYd6H2orFG6q+Iqv" +
            "oi0omIov3ZnS89EcN53TzrTEHnxcx7phrSfnMXzRaTL7OoHh2xHC/5mFVXHTsTYChS+59zEdK3g8c6fEyDFx6XK38zyvrSRzYqRp" +
            "qqUTu67Xc6mnUyHxGZ6ZqZbjRIovxZqIiwtyqOFrkr8gnTSKd0I3m+1azm4FkMN9bnXzQm3768/RISv9iZuF0pUwJYQ/OVxiF+K9" +
            "pI4XK8GL/JbtM9hShyYTHZpkLaNLUtKgNZrWxHWMMesNejp71TP6OxWeZZ8+Qbgfuus5uYroodETKBJu0gw3KlYy9lsTGk/EOZl8" +
            "4rxH+x2wvyZa6Nlt5vmhT9FTayF5JS6QLCCZEGrFevYtEQUnM4uUJrtQ9urLpO7FN+mhrqQO1TZwdE8yC6oJl9p/Vm/XY2OC81ex" +
            "JsNQ5j97RD76ubMecTRwmm22Rb6xIXtpYcshHC2HT6wSRHxAACj/AdcnWg9ryiz9N00YHmLCPiTyUxGePnr4NVFk5HVCJrj/mURP" +
            "UCe4TvyvLG6/EtLwQ2gD4U8+eSa9aVsK9N32U6LCWofMsO42qaas4jd0XxQZdVKsRPHP22VPAhH5MtP2MkJA2EVQOASBsjrs1zIN" +
            "NXpDdUkXbo7hmTTmAI+1Tr2ZgCWT8PvYYpMJOWdIGuKo4TSt601ZA0oTG21JO88CfNoWmWDITwZ4Q9PKYU3KoYHp0tFsYAqk+Tn/" +
            "V/GCqE1mZGpHsX8EeoL4NF8Dq5HLUGwrrWzohONfJM8vTNIa4qfAJpRrqGSaafqfv1rv13C2Is120xEv+Gabv/gU5JZmfGnt0D8P" +
            "pvO2XSVoEX5zo03zjZj2R9T26kYu0upDfSG0vjyU/YUkXo80y27CLVI8v0ST0GyiEccpnCZhV4MMlFUu2oJCgOlE1Vub5hma+gzN" +
            "fS4Ui2tyfWpg6ylySKhFmvesY8+12Fkt/u46kiErcuuJT/LV+TTpqEuWoX6aYGfa8XxcC6k6TYwAEVd8H/arJJPk5ePqMZwN22wW" +
            "UGyG57u63D+0CtzNM3d9wlw41AqxvpC8qNALPV9PtW82+2KtphE0+NPxuHWBP4XD58CQKrxsCe0vOSy1SJQXPZwmoAeXem65i7ag" +
            "crxGOe+gC/KMnjjpjAcW12R8auArQ23EyGuk+XEWMp4I48Z8uQxAdZqXDilUO9SIuoHnuDsZxIfiyycfAzKCJEhSB32Bzt7eoJtn" +
            "x/1v93C2thr7Os1Kf3Cf/9ZBqmTcXo9OnBPW6I28CitWwknds0pKM3PNpuJriB2Wg9QXPmEVaRdnYgve/R5tFBKwkb9Cogzv4TRJ" +
            "utQlHXfMcdiiQhGJmLfBqjp0wYKTMjjN4jqEoYHR04B8g5fg98cwkD3cSn/BLOqWdqh7HynjuLF8VWTgF2VOmM7z8uloUxTFigCd" +
            "iGHlQMQtz3TXvGjg7M5JdEELLG0fuk9eeOGY5fbyfOAcipJAKPZhu4xOypTuV0i6n7l9XpHAl2Vd8a+AS3ugPGONqMMfgxfhBp63" +
            "EyRKs1g8mZQJBAFrgV/RFsgdgA6ZIi3HAHVAbHBwuozrFG2HBo59DN8jzzkaWu7Zr/eFR+c+SnvoXkgklA/RoWX1xhotySXkoEAE" +
            "S7s9/zSgWK0AKWjqdSTif2dWzmf10UsDkQnWngNL59LLrRFgNmbHZ4PGoCiJNXUN6sDPdrEXmm2BpGv/uNxnycY6v2d/+FLYzzOj" +
            "lssj3YU+DPltQjdCoiRFBUX+WGvB8w4Rhy11cKKAT3FjDa8M6hdOH1xc48uxgWMfR98HnkNSNX3yeNMyO+i/FF9AT3gi047uds7I" +
            "yD8UosahkT/+4rNwcAfHl5GIQcMg4m9BkVIfOqMiT0U+BJZq0YKd+ZdIg71g2aAx0K8V8ZHU4WTshVm9QTMPZW3pwRkQYYdaTSwQ" +
            "uYxCMaRA9Dq7JuPzv/mXN0ScQ93l5S1Byg4Od2Yb+4qILyP5gpPYPxgzrOl2UNI//0U2jgjNo0DuyZo+f+hBNSBrELGcSKA/SBfv" +
            "gHIRzEyOvdoED+Ez2l9DR5mWlZGIpyIS8R4U+VSaHqoDbb4SD1BhU8lROR2/QRocJzaKNWKQV2vmQEQ9NegFow+7iFgo66Mj0N3z" +
            "xC4WvBURQ658JOKvOhK8g8NnZ90bIgYC5CVuhTqFLYRSpOVExBfkxEn0K62HNd0MSvpvG8sjEXP0Jr988PdkM56DTMCVE56JkUCR" +
            "YnzK9GVrvGTbL4AtaBm09+V5ihCYefIQynmfiWqN8jr4tNkInaibFRHVttjeIOWBYtZa8G1svDq7GoSsnh8PB7nQI2C8jr0gjY+0" +
            "pKa68yNgxULYJGHPuIOGOxHxtwh8OxAx61KgBNA8PeyazW53iBGPtqQdhHxyBNhvRQ7ytSDiLEgVidgSjBIj1YlDKDMgQCRiNuKB" +
            "lJCYBHxHRgCZZyyOBk2wUmFsglbbBKGj9vYINLheQLx3GBQQtVABaeH/0fG1KkKBm0IUBGivADDoErZx+P7RXg6gp+LAsYLQ0DwC" +
            "dlOtNJJeh1WveoN5pQrcqZu8onEaGkWpEm6hu7sHEQCyDrtETZS0sZCD9wDLaEsawQmc0WBjm7HSnWFASlCXcR1npnPMd2CyR5Gm" +
            "kGb6BJ5fLYBJY1h1DpD5GogZ4rwrRIv6go4NfE3OYr3HERKM1HNsgv0BQ8NErKB2Kl4GTGKQwUdgKYbRBZmr3IFGQufGAxHzW6jI" +
            "zcuil/T7SMT1HqoKY1YR+K3mvahf5p5H2YjhU54j/CK8fK36CeRqB0FTOtWlGE7StgV+RVswDXhV9ekBG8expGUgRTS5i2u0hQcp" +
            "Q0f507wIPH8O+Xcl6cGj5OGWp9+RKQs3XQKNBFrGcI3Zvno1thFHNKs60mM2hmRP8jgR86o3dJ+7BGCsLCRqpkkCtTqFeYCDtL8e" +
            "1Dum0bXnwKcOxB2J2DeRiI1iL/AO6ZhvLJRyiY7EyHd2ge3Cf70ZH0DEvQGTQH0koBH8CuoGWzBgQwEJFzdGGWrwkGEDBINeMT5H" +
            "JTIZJNnr8ezDVzNZEf9eE/a+s5HXi8sP33nL3h/V3/PthAn71rmPe52505P7hwH61UQMpfCjnPR88GrfbUzDJWHZux9585pQ7zh8" +
            "//hJv2cDtazePqPydxzGk/uHAXiHHW/uT8Q/6DHbq8fHJ4fJexymr19j4Z1Y3PdFvu9Mzv7ircQneP6n0Jm3CiOe73TV/Yn4B73u" +
            "ejj+Xz67eCcW9x1mf9aO8fRN3K0Kc/fdqNyn/5j9tZ44/5knqizc8YD7O7gQq0K/UyWT/+8n8QMN/h+u0U//efGDXP8N";

        public static void Init(GraphicsDevice dev)
        {
            texture = new Texture2D(dev, 1024, 1024);
            // Clear texels are white so linear filtering fades glyph edges to clear, not to black.
            Color[] data = new Color[1024 * 1024];
            for (int i = 0; i < data.Length; i++)
                data[i] = new Color(255, 255, 255, 0);
            // The glyph strip is stored deflated: one bit per texel, rows of all glyphs side by side.
            MemoryStream bitStream = new MemoryStream();
            // DeflateStream expects raw deflate data, with no zlib or gzip header.
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(System.Convert.FromBase64String(GLYPH_BITS)), CompressionMode.Decompress))
                inflate.CopyTo(bitStream);
            byte[] bits = bitStream.ToArray();
            // stripW is the strip's width, so glyph row gy of the strip starts at bit gy * stripW.
            int stripW = 0;
            for (int i = 0; i < GLYPH_W.Length; i++)
                stripW += GLYPH_W[i];

            List<Rectangle> bounds = new List<Rectangle>();
            List<Rectangle> cropping = new List<Rectangle>();
            List<Vector3> kerning = new List<Vector3>();
            // sx is the glyph's column in the strip; x and y are its place on the sheet.
            int sx = 0, x = 0, y = 0;
            for (int i = 0; i < GLYPH_CHARS.Length; i++)
            {
                int w = GLYPH_W[i];
                // Glyphs fill rows 512 wide, below which the sheet is left for the rune cells.
                if (x + w > 512)
                {
                    x = 0;
                    // Rows sit GLYPH_H + 2 = 32 texels apart, matching the 2-texel gap between
                    // glyphs, so linear filtering never samples a neighbour.
                    y += GLYPH_H + 2;
                }
                for (int gy = 0; gy < GLYPH_H; gy++)
                    for (int gx = 0; gx < w; gx++)
                    {
                        // Bits run most significant first: bit 10 is in byte 1, with mask 0x80 >>
                        // 2 = 0x20.
                        int bit = gy * stripW + sx + gx;
                        if ((bits[bit >> 3] & (0x80 >> (bit & 7))) != 0)
                            data[(y + gy) * 1024 + x + gx] = Color.White;
                    }
                // Cropping at 0,0 and kerning (0, w, 0) give no bearings, so each glyph advances
                // exactly its width. The spacing passed to the font is 0 too.
                bounds.Add(new Rectangle(x, y, w, GLYPH_H));
                cropping.Add(new Rectangle(0, 0, w, GLYPH_H));
                kerning.Add(new Vector3(0, w, 0));
                x += w + 2;
                sx += w;
            }
            texture.SetData(data);
            // '?' is in GLYPH_CHARS and stands in for any character outside it. Without a default,
            // SpriteFont throws on such characters.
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
            // At scale 1 this is 1 * 0.8 * 2.133 ≈ 1.707 screen units per glyph texel.
            Vector2 drawScale = new Vector2(scale * 0.8f * FONT_SCALE);
            if (maxLen > 0f && size.X * drawScale.X > maxLen)
                drawScale.X = maxLen / size.X;
            // The origin is in unscaled glyph units, and DrawString scales it. Any align other
            // than LEFT and CENTER anchors the right edge. GLYPH_H / 2 centers the first line on
            // loc.
            Vector2 origin = new Vector2(align == LEFT ? 0f : (align == CENTER ? size.X / 2f : size.X), GLYPH_H / 2f);
            SpriteTools.sprite.DrawString(font, str, loc, color, 0f, origin, drawScale, SpriteEffects.None, 1f);

            if (arrowHighlight != 0f)
            {
                string s = str.ToString();
                // Only the first matching arrow is lit.
                int idx = s.IndexOf(arrowHighlight < 0f ? ARROW_LEFT : ARROW_RIGHT);
                if (idx > -1)
                {
                    // Moving the origin left by the width of the text before the arrow draws that
                    // one glyph over its own spot, in white at the text's alpha.
                    origin.X -= font.MeasureString(s.Substring(0, idx)).X;
                    SpriteTools.sprite.DrawString(font, s.Substring(idx, 1), loc, new Color(1f, 1f, 1f, color.A / 255f), 0f, origin, drawScale, SpriteEffects.None, 1f);
                }
            }
        }

        public static float GetStringSpace(StringBuilder str, float scale, Player p)
        {
            // There is no 0.8 here: a string 30 glyph units wide measures 30 * 2.133 = 64 at scale
            // 1 but draws 51.2 wide.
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
            // With "0.#", 3 gives "3", 2.46 gives "2.5" and 0.04 gives "0". The decimal separator
            // follows the current culture.
            scoreStr.Append(score.ToString("0.#"));
            DrawText(scoreStr, loc, color, scale, align, maxLen);
        }

        public static void DrawFraction(int count, int total, Vector2 loc, Color color, float scale)
        {
            scoreStr.Clear();
            // scoreStr is shared by DrawScore and DrawFraction. DrawText uses it before any later
            // call clears it.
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
