/*
 * Runs the end-of-game credits screen. Init prepares the main player for a new playthrough, saves
 * the character and switches the game state; Update and Draw then run while that state holds.
 * Update advances a shared frame timer, and Draw turns it into a scroll offset and lays out the
 * parsed credit lines. When the last line reaches mid-screen, Draw records maxScroll, which makes
 * Update start outFrame. Draw fades on outFrame, and once it passes 6 Update sends the game back
 * to the intro menu. The parsed line list is built once and reused on later runs.
 */
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.map;
using ProjectTower.player;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.hud;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.gamestate
{
    public class Credits
    {
        /// <summary>
        /// Time since Init, built up from Game1.frameTime in Update; Draw uses it for the opening
        /// fade and for the scroll position.
        /// </summary>
        public static float frame;
        /// <summary>
        /// Built by InitData only while null, so later credit runs reuse it. Spacer rows stay
        /// default structs with a null name, which Draw skips but still counts for spacing.
        /// </summary>
        private static Credits.CreditLine[] creditLine;
        /// <summary>
        /// -1 means the end has not been reached. Draw sets it to the current scroll offset once
        /// the last line passes mid-screen, which freezes the scroll and starts outFrame in Update.
        /// </summary>
        private static float maxScroll = -1f;
        /// <summary>
        /// Time since the end was reached. From 3 to 6 the text and overlay fade, and past 6 Update
        /// leaves the credits.
        /// </summary>
        private static float outFrame = 0f;

        /// <summary>
        /// Converts the literal list into one CreditLine per string, so each array index is one
        /// screen row. A leading '-' makes a sub-heading and a leading '+' a heading, with the
        /// marker removed; any other text is a normal line.
        /// </summary>
        public static void InitData()
        {
            // Each empty string is one blank row of height 48 times the HD factor in Draw, so runs
            // of them set the gaps between sections.
            string[] lines = new string[]
            {
                "Salt and Sanctuary",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "by",
                "",
                "Bramblewick Games",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "+Bramblewick Games is",
                "",
                "-Lead Dishwasher",
                "Tomas Varn",
                "",
                "-Art Unicorn",
                "Irene Hollow Varn",
                "",
                "",
                "",
                "+Lantern Static Crew is:",
                "",
                "-Patron Saint of Warm",
                "Pell Arden",
                "",
                "-Court Magician",
                "Whisker Ambrose Quill-Quill",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "+User Experience and QA Testing Provided by Northgate Labs",
                "",
                "-UX Test Coordinator",
                "Owen Castell",
                "Rhea Tull",
                "",
                "-UX Lab Technicians",
                "Dorian Vell",
                "",
                "-QA Lead",
                "Owen Castell",
                "",
                "-QA - Compliance",
                "Victor P. Harrow III",
                "Ellis Brandt",
                "",
                "-QA Testers",
                "Dorian Vell",
                "Noor Calloway",
                "Reed Ashby",
                "Colin Marsh",
                "",
                "",
                "+Publishing Partner for Sony Japan",
                "",
                "Hoshibashi Interactive",
                "",
                "",
                "+Special Thanks",
                "",
                "-Script Advisor",
                "Konrad Albrecht",
                "",
                "-Item Descriptions and Lore",
                "Milo Granger",
                "Felix Dornbach",
                "",
                "-Maintenance Updates by Copper Kettle Software",
                "+Copper Kettle Software is:",
                "Aaron Whitlock",
                "",
                "",
                "-German Localization",
                "Jonas Weiler",
                "",
                "-Italian Localization",
                "Lucia Ferrante",
                "",
                "-Spanish Localization",
                "Andrés Olmedo Ruiz",
                "",
                "-Portuguese Localization",
                "Cais Translations",
                "",
                "-Japanese Localization",
                "Kenji Mori",
                "",
                "-French Localization",
                "Verbe Atelier",
                "",
                "-Turkish Localization",
                "Emre Yıldız",
                "",
                "",
                "-Special Special Thanks",
                "Quill Ravensong",
                "GreyHarbor",
                "Nathan Abbott",
                "Derek Bellamy",
                "Marisol",
                "Patrick Cole",
                "Henry Cutler",
                "Ian Drake",
                "Lewis Dunmore",
                "RestlessQuill",
                "Grant Ellery",
                "Vantelia",
                "Brookie",
                "Diego Fontaine",
                "Indie Megabooth",
                "Zorb",
                "Curtis Hollow",
                "Wesley Marchand",
                "CorvusPrime",
                "Toby Lindqvist",
                "Gavin Mercer",
                "Make-A-Wish Foundation",
                "Rowan Neale",
                "Tavrin",
                "Dale Norcross",
                "Simon Oakley",
                "Priya Raman",
                "Clara Whitfield Pryor",
                "Neil Pryor",
                "Adrian Quinn",
                "Kevin Tran",
                "Joel Radley",
                "Helena Sorrell",
                "Caleb Sorrell",
                "Lars Tennant",
                "Doris Varn",
                "Ray Underhill",
                "Faye Vickers",
                "Hal Winslow",
                "Leo Yardley",
                "Paul Zamora",
                "Glen Ashworth",
                "TJ Barlow",
                "LoreLantern",
                "Eric Calder",
                "Tessa Marlowe Calder",
                "Roy Ferris",
                "Marko Halvor",
                "God",
                "",
                "-And a very special thanks",
                "",
                "to you!",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "Thanks for playing!",
                "",
                "A new adventure awaits..."
            };
            Credits.creditLine = new Credits.CreditLine[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                // An empty string leaves a default struct whose name is null, so Draw leaves a gap
                // without drawing text.
                if (lines[i] == "")
                {
                    Credits.creditLine[i] = default(Credits.CreditLine);
                }
                else
                {
                    if (lines[i].StartsWith("-"))
                    {
                        // Substring(1) drops the marker character, so the marker itself is never
                        // drawn.
                        Credits.creditLine[i] = new Credits.CreditLine(lines[i].Substring(1), Credits.CreditLine.TYPE_SUB_HEADING);
                    }
                    else
                    {
                        if (lines[i].StartsWith("+"))
                        {
                            Credits.creditLine[i] = new Credits.CreditLine(lines[i].Substring(1), Credits.CreditLine.TYPE_HEADING);
                        }
                        else
                        {
                            Credits.creditLine[i] = new Credits.CreditLine(lines[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances frame on every call. outFrame only advances once Draw has recorded maxScroll,
        /// or when quick-credits debug mode is on, which skips waiting for the scroll to finish.
        /// </summary>
        public static void Update()
        {
            Credits.frame += Game1.frameTime;
            if (Credits.maxScroll > -1f || DebugMgr.quickCreditsMode)
            {
                Credits.outFrame += Game1.frameTime;
                if (Credits.outFrame > 6f)
                {
                    // Moves the player to the respawn location Init just set, so Init must have
                    // run before this point is reached.
                    CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer()).loc = PlayerMgr.GetMainPlayer().respawnLoc;
                    GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
                    GameStateManager.uberDeadFrame = 0f;
                    GameStateManager.upsideDown = false;
                    GameStateManager.vanquishedFrame = 0f;
                    // Rebuilds the save list from the main player, whose character save Init has
                    // already written.
                    Game1.charSaveList.Init(PlayerMgr.GetMainPlayer());
                    PlayerMgr.GetMainPlayer().menuMgr.curLev = 0;
                    PlayerMgr.GetMainPlayer().menuMgr.transMode = 4;
                    PlayerMgr.GetMainPlayer().menuMgr.transFrame = 0f;
                }
            }
        }

        /// <summary>
        /// Order matters here. Flags are filtered before the challenge flags and "chose_creed" are
        /// added, so those additions survive. The character save is written last, so it holds every
        /// change made above.
        /// </summary>
        public static void Init()
        {
            Credits.frame = 0f;
            // Parses the credit text only on the first call; later runs keep the existing array.
            if (Credits.creditLine == null)
            {
                Credits.InitData();
            }
            GameStateManager.gameState = GameStateManager.GAME_STATE_CREDITS;
            // Both timers are reset so a repeat run scrolls from the top instead of ending at once
            // with an old maxScroll.
            Credits.maxScroll = -1f;
            Credits.outFrame = 0f;
            // The respawn point takes a fixed x, then has its y snapped to the ground by
            // CharCols.GetGround. The sanctuary respawn is copied from the snapped point.
            PlayerMgr.GetMainPlayer().respawnLoc = new Vector2(900f, 14800f);
            PlayerMgr.GetMainPlayer().respawnLoc.Y = CharCols.GetGround(PlayerMgr.GetMainPlayer().respawnLoc);
            PlayerMgr.GetMainPlayer().sanctuaryRespawnLoc = PlayerMgr.GetMainPlayer().respawnLoc;
            Character playerCharacter = CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
            // The playthrough count stops rising at MAX_PLAYTHROUGHS.
            if (PlayerMgr.GetMainPlayer().playthroughNumber < GameStateManager.MAX_PLAYTHROUGHS)
            {
                PlayerMgr.GetMainPlayer().playthroughNumber++;
            }
            // Only flags starting with the "#wi#_" prefix survive. They are collected first
            // because the list is cleared before they are added back.
            List<string> keptFlags = new List<string>();
            using (List<string>.Enumerator enumerator = PlayerMgr.GetMainPlayer().flags.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string flag = enumerator.Current;
                    if (flag.StartsWith("#wi#_"))
                    {
                        keptFlags.Add(flag);
                    }
                }
            }
            PlayerMgr.GetMainPlayer().flags.Clear();
            foreach (string flag in keptFlags)
            {
                PlayerMgr.GetMainPlayer().flags.Add(flag);
            }
            // Runs after the clear, so the flags it sets are not removed.
            PlayerMgr.GetMainPlayer().challenge.SetChallengeFlags();
            // Empty slots are skipped. Every other item is looked up in the loot catalog by its
            // category and catalog index, and items whose definition has category 3 and type 2 are
            // removed.
            for (int i = 0; i < PlayerMgr.GetMainPlayer().playerInv.inventory.Length; i++)
            {
                if (PlayerMgr.GetMainPlayer().playerInv.inventory[i] != null)
                {
                    InvLoot invLoot = PlayerMgr.GetMainPlayer().playerInv.inventory[i];
                    LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx];
                    if (lootDef.category == 3 && lootDef.type == 2)
                    {
                        PlayerMgr.GetMainPlayer().playerInv.inventory[i] = null;
                    }
                }
            }
            PlayerMgr.GetMainPlayer().flags.Add("chose_creed");
            PlayerMgr.GetMainPlayer().playerInv.RemoveKeys();
            PlayerMgr.GetMainPlayer().ResetSanctuaries();
            // The sanctuary manager is rebuilt from the map and then applied to the player, after
            // the player's own sanctuaries were reset.
            MapMgr.sanctuaryMgr.InitFromMap();
            MapMgr.sanctuaryMgr.InitToPlayer(PlayerMgr.GetMainPlayer());
            PlayerMgr.GetMainPlayer().WriteCharSave(playerCharacter);
        }

        /// <summary>
        /// Clears to black and draws in additive blend. The scroll offset is (frame - 3) * 100,
        /// clamped to 0 at the low end and to maxScroll once that is set. Row i is drawn at i *
        /// rowHeight minus the scaled offset, plus half the screen height, so row 0 starts at
        /// screen center.
        /// </summary>
        public static void Draw(GraphicsDevice GraphicsDevice)
        {
            float hdFactor = ScrollManager.GetHdFactor();
            GraphicsDevice.Clear(new Color(0f, 0f, 0f, 1f));
            SpriteTools.BeginAdditive();
            // For example, frame 5 gives an offset of 200. Before frame 3 the offset stays 0, so
            // the title holds at the center for the first three units.
            float scrollOffset = (Credits.frame - 3f) * 100f;
            if (scrollOffset < 0f)
            {
                scrollOffset = 0f;
            }
            if (Credits.maxScroll > -1f && scrollOffset > Credits.maxScroll)
            {
                scrollOffset = Credits.maxScroll;
            }
            float rowHeight = 48f * hdFactor;
            for (int i = 0; i < Credits.creditLine.Length; i++)
            {
                if (Credits.creditLine[i].name != null)
                {
                    float lineOffset = scrollOffset;
                    if (i > Credits.creditLine.Length - 3 && Credits.maxScroll > -1f && lineOffset > Credits.maxScroll)
                    {
                        lineOffset = Credits.maxScroll;
                    }
                    // With hd 1, a screen height of 720, i = 10 and offset 200, y is 480 - 200 +
                    // 360 = 640.
                    Vector2 lineLoc = new Vector2(ScrollManager.screenSize.X / 2f, i * rowHeight - lineOffset * hdFactor + ScrollManager.screenSize.Y / 2f);
                    // Rows are drawn only between margins of 100 * hd at the top and bottom. Alpha
                    // ramps from 0 to 1 across the next 100 * hd on each side; with hd 1, y = 150
                    // gives an alpha of 0.5.
                    if (lineLoc.Y > 100f * hdFactor && lineLoc.Y < ScrollManager.screenSize.Y - 100f * hdFactor)
                    {
                        float alpha = 1f;
                        if (lineLoc.Y < 200f * hdFactor)
                        {
                            alpha = (lineLoc.Y - 100f * hdFactor) / (100f * hdFactor);
                        }
                        if (lineLoc.Y > ScrollManager.screenSize.Y - 200f * hdFactor)
                        {
                            alpha = (ScrollManager.screenSize.Y - 100f * hdFactor - lineLoc.Y) / (100f * hdFactor);
                        }
                        // Between outFrame 3 and 6, alpha is scaled down from full to zero; for
                        // example, outFrame 4.5 halves it. It is clamped so it never goes below 0.
                        if (Credits.outFrame > 3f)
                        {
                            alpha *= (6f - Credits.outFrame) / 3f;
                            if (alpha < 0f)
                            {
                                alpha = 0f;
                            }
                        }
                        Color color = new Color(1f, 1f, 1f, alpha);
                        // Headings are drawn grey, sub-headings pale yellow, and normal lines keep
                        // the white set above.
                        if (Credits.creditLine[i].type != Credits.CreditLine.TYPE_HEADING)
                        {
                            if (Credits.creditLine[i].type == Credits.CreditLine.TYPE_SUB_HEADING)
                            {
                                color = new Color(1f, 1f, 0.7f, alpha);
                            }
                        }
                        else
                        {
                            color = new Color(0.7f, 0.7f, 0.7f, alpha);
                        }
                        Text.DrawText(Credits.creditLine[i].name, lineLoc, color, 0.55f * hdFactor, 1);
                    }
                    // The end is checked on the last row even when that row is outside the drawn
                    // margins. Its y dropping above mid-screen records the current offset as
                    // maxScroll.
                    if (i == Credits.creditLine.Length - 1 && lineLoc.Y < ScrollManager.screenSize.Y / 2f)
                    {
                        Credits.maxScroll = scrollOffset;
                    }
                }
            }
            // Fade-in overlay whose alpha falls from 1 to 0 over the first unit of frame.
            if (Credits.frame < 1f)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, 1f - Credits.frame));
            }
            // Closing overlay whose alpha rises from 0 at outFrame 3 to 1 at outFrame 6.
            if (Credits.outFrame > 3f)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, (Credits.outFrame - 3f) / 3f));
            }
            SpriteTools.End();
        }

        /// <summary>
        /// One screen row. name is null for spacer rows, and type holds one of the three constants
        /// below.
        /// </summary>
        private struct CreditLine
        {
            public const int TYPE_NORMAL = 0;

            public const int TYPE_HEADING = 1;

            public const int TYPE_SUB_HEADING = 2;

            /// <summary>
            /// Kept as a StringBuilder because that is the form passed to Text.DrawText.
            /// </summary>
            public StringBuilder name;

            public int type;

            public CreditLine(string name)
            {
                this.name = new StringBuilder(name);
                this.type = Credits.CreditLine.TYPE_NORMAL;
            }

            public CreditLine(string name, int type)
            {
                this.name = new StringBuilder(name);
                this.type = type;
            }
        }
    }
}
