/*
 * Runs an in-game debug menu laid out as a grid: thirteen DebugCategory columns of labelled items,
 * one column per category constant. Update reads the player's debug keys to move between columns
 * and items, fires the selected item, and eases selX and each column's selY toward the selection
 * so Draw can slide the grid smoothly around the player's position. The menu fades in and out
 * through alpha and works only when ConfigMgr.debug is 1 and the player has a character. Log and
 * EndLog forward salt logging to the player options column.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.hud;
using MapEdit;
using MonsterEdit.monsters;
namespace ProjectTower.player.debug {
    public class PlayerDebug {
        Player p;
        /// <summary>
        /// Indexed by the CATEGORY_ constants; the constructor must fill every slot, because Update
        /// and Draw dereference each entry.
        /// </summary>
        DebugCategory[] category;
        const int CATEGORY_PLAYEROPTIONS = 0;
        const int CATEGORY_SPAWNEMY = 1;
        const int CATEGORY_PERFORMANCE = 2;
        const int CATEGORY_LOOT_ARMOR = 3;
        const int CATEGORY_LOOT_WEAPONS = 4;
        const int CATEGORY_LOOT_SHIELDS = 5;
        const int CATEGORY_LOOT_MAGIC = 6;
        const int CATEGORY_LOOT_CONSUMABLES = 7;
        const int CATEGORY_LOOT_RINGS = 8;
        const int CATEGORY_LOOT_MATERIALS = 9;
        const int CATEGORY_UGC = 10;
        const int CATEGORY_TEXTURE_TEST = 11;
        const int CATEGORY_PLAYTHROUGH = 12;
        const int TOTAL_CATEGORIES = 13;
        /// <summary>
        /// selCategory is the chosen column; selX trails it as a float for the sliding animation.
        /// </summary>
        public int selCategory;
        float selX;
        public float alpha;
        public bool active;

        public PlayerDebug(Player p) {
            this.p = p;
            // TOTAL_CATEGORIES must equal the count of CATEGORY_ constants, or a slot stays null
            // or an index falls outside the array.
            category = new DebugCategory[TOTAL_CATEGORIES];
            category[CATEGORY_PLAYEROPTIONS] = new PlayerStuff();
            category[CATEGORY_SPAWNEMY] = new Spawnemy();
            category[CATEGORY_PERFORMANCE] = new DebugPerformance();
            category[CATEGORY_LOOT_ARMOR] = new DebugLootArmor();
            category[CATEGORY_LOOT_WEAPONS] = new DebugLootWeapons();
            category[CATEGORY_LOOT_SHIELDS] = new DebugLootShields();
            category[CATEGORY_LOOT_MAGIC] = new DebugLootMagic();
            category[CATEGORY_LOOT_CONSUMABLES] = new DebugLootConsumables();
            category[CATEGORY_LOOT_RINGS] = new DebugLootRings();
            category[CATEGORY_LOOT_MATERIALS] = new DebugLootMaterials();
            category[CATEGORY_UGC] = new DebugUGC();
            category[CATEGORY_TEXTURE_TEST] = new DebugTextureTest();
            category[CATEGORY_PLAYTHROUGH] = new DebugPlaythrough();
        }

        /// <summary>
        /// The cast relies on slot CATEGORY_PLAYEROPTIONS holding a PlayerStuff, which the
        /// constructor guarantees.
        /// </summary>
        public void Log(Player p, MonsterDef mDef) {
            ((PlayerStuff) category[CATEGORY_PLAYEROPTIONS]).Log(p, mDef);
        }

        public void EndLog() {
            ((PlayerStuff) category[CATEGORY_PLAYEROPTIONS]).EndLog();
        }

        public void Update() {
            // Any ConfigMgr.debug value other than 1 leaves the menu frozen, including its fade.
            if(ConfigMgr.debug != 1) {return;}
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c != null) {
                if (active) {
                    if (alpha < 1) {
                        // Reaches full opacity in about 0.1 s of real time.
                        alpha += Game1.realTime*10;
                        if (alpha > 1) { alpha = 1; }
                    }
                    if (selX < selCategory) {
                        // Closes realTime*10 of the remaining gap each frame, e.g. selX 0 toward 3
                        // with realTime 0.02 moves to 0.6; the clamp prevents overshoot.
                        selX += (selCategory - selX) * Game1.realTime*10;
                        if (selX > selCategory) { selX = selCategory; }
                    }
                    if (selX > selCategory) {
                        selX -= (selX - selCategory) * Game1.realTime*10;
                        if (selX < selCategory) { selX = selCategory; }
                    }
                    // Runs before the key checks, so the column's selY eases toward the selItem of
                    // the previous frame.
                    category[selCategory].Update();
                    if (c.keys.keyDebugUp) {
                        // Up and down keep selItem within 0 to item.Length - 1 of the current
                        // column.
                        if (category[selCategory].selItem > 0) { category[selCategory].selItem--; }
                    }
                    if (c.keys.keyDebugDown) {
                        if (category[selCategory].selItem < category[selCategory].item.Length - 1) { category[selCategory].selItem++; }
                    }
                    if (c.keys.keyDebugLeft) {
                        if (selCategory > 0) { selCategory--; }
                    }
                    if (c.keys.keyDebugRight) {
                        if (selCategory < category.Length - 1) { selCategory++; }
                    }
                    // Firing closes the menu except in the texture test column.
                    if (c.keys.keyDebugClick) {
                        category[selCategory].Fire(c, p);
                        if (selCategory != CATEGORY_TEXTURE_TEST) {
                            active = false;
                        }
                    }
                    // Run keys also close the menu, except in the texture test column, which stays
                    // open so keyMove can reposition the texture below.
                    if (selCategory != CATEGORY_TEXTURE_TEST) {
                        if (c.keys.keyLeftRun || c.keys.keyRightRun) {active = false;}
                    }
                    if (selCategory == CATEGORY_TEXTURE_TEST) {
                        DebugTextureTest dt = (DebugTextureTest)category[CATEGORY_TEXTURE_TEST];
                        if (dt.curIdx > -1) {
                            // The vertical component of keyMove is flipped, and movement uses
                            // frameTime at 500 units per second; only applies once a texture is
                            // chosen.
                            dt.loc += c.keys.keyMove*new Vector2(1, -1)*Game1.frameTime*500f;
                        }
                    }
                } else {
                    if (alpha > 0) {
                        alpha -= Game1.realTime*10;
                        if (alpha < 0) { alpha = 0; }
                    }
                    // While closed, any of the four debug direction keys reopens the menu with its
                    // previous selection intact.
                    if (c.keys.keyDebugLeft || c.keys.keyDebugRight || c.keys.keyDebugUp || c.keys.keyDebugDown) { active = true; }
                }
            }
        }

        public void Draw() {
            float hdFactor = ScrollManager.GetHdFactor();
            float yDist = 30;
            Character c = CharMgr.GetPlayerCharacter(p);
            if (alpha > 0) {
                if (c != null) {
                    for (int cat = 0; cat < category.Length; cat++) {
                        // c1 is 1 minus the distance from selX, used as column opacity; e.g. selX
                        // 2.3 gives column 2 c1 0.7, column 3 c1 0.3, and other columns are
                        // skipped.
                        float c1 = cat - selX;
                        if (c1 < 0) { c1 = -c1; }
                        c1 = 1 - c1;
                        if (c1 > 0) {
                            for (int i = 0; i < category[cat].item.Length; i++) {
                                // c2 is 1 minus the distance from selY, floored at 0, so only rows
                                // within one step of the selection brighten and grow.
                                float c2 = i - category[cat].selY;
                                if (c2 < 0) { c2 = -c2; }
                                c2 = 1 - c2;
                                if (c2 < 0) { c2 = 0; }
                                // Labels are placed in world space around the player, offset
                                // 100*hdFactor per column and 30 per row from the selection, then
                                // converted by GetScreenLoc; scale ranges from 0.5 to 0.6 times
                                // hdFactor.
                                Text.DrawText(category[cat].item[i], ScrollManager.GetScreenLoc(c.loc + new Vector2((cat - selX) * 100 * hdFactor, i * yDist - category[cat].selY * yDist), 0), new Color(c2, c2, c2, c1*alpha), (0.5f + c2 * 0.1f) * hdFactor, 1);
                            }
                        }
                    }
                }
                // The texture preview is drawn even without a player character, as long as alpha
                // is above zero.
                if (selCategory == CATEGORY_TEXTURE_TEST) {
                    DebugTextureTest dt = (DebugTextureTest)category[CATEGORY_TEXTURE_TEST];
                    if (dt.curIdx > -1 && !dt.busy) {
                        // dt.loc is used directly as a screen position, unlike the labels, and the
                        // texture fades with the menu alpha.
                        SpriteTools.sprite.Draw(dt.texture, dt.loc, new Rectangle(0, 0, dt.texture.Width, dt.texture.Height), new Color(1, 1, 1, alpha), 0, new Vector2(), dt.scale * hdFactor, SpriteEffects.None, 1f);
                    }
                }
            }
        }
    }
}
