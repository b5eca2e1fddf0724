/*
 * Provides the player options column of the debug menu: a fixed list of labelled actions and
 * toggles, plus a salt log file. Fire switches on the selected index; most cases flip a flag in
 * DebugMgr and replace that item's label with the new on or off text, while others act at once on
 * the player, the map or the characters near the player's position. Salt logging opens an
 * append-mode text file when switched on; Log then writes one line per call with a monster's salt
 * as a share of the current level's requirement, and EndLog or switching off closes the file.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.character.trigs;
using ProjectTower.character;
namespace ProjectTower.player.debug {
    public class PlayerStuff : DebugCategory {
        /// <summary>
        /// Each constant is both a case in Fire and the index of its label in item, so the
        /// constants and the label array must stay in the same order.
        /// </summary>
        public const int GOD_MODE = 0;
        public const int GIVE_SALT = 1;
        public const int ADD_SMASHABLE = 2;
        public const int EVERYTHING_CHEST = 3;
        public const int SALT_LOGGING = 4;
        public const int SLOW_MO = 5;
        public const int MONSTER_INFO = 6;
        public const int NO_CLIP = 7;
        public const int AUTO_DROP = 8;
        public const int BOULDER_TEST = 9;
        public const int COL = 10;
        public const int SHOW_HUD = 11;
        public const int BODIES_PIT_1 = 12;
        public const int BODIES_PIT_2 = 13;
        public const int BODIES_RESET = 14;
        public const int VID_MODE = 15;
        public const int UNLIMITED_AMMO = 16;
        public const int GOLD = 17;
        public const int LEVEL_UP = 18;
        public const int RESET_ACHIEVEMENTS = 19;
        public const int TEST_DOOR = 20;
        public const int FIX_DEMO_CHAR = 21;
        public const int TEST_DYING_BOSS = 22;
        public const int COOP_FOLLOW = 23;
        public const int LAYER_WORK_MODE = 24;
        public const int TEST_UPGRADE = 25;
        public const int SHOW_COORDS = 26;
        public const int SHOW_CHARS = 27;
        public const int ONE_PUNCH = 28;
        public const int ANALYZE_NPCS = 29;
        public const int CORRUPTIFY = 30;
        public const int TEST_NAMELESS_ESCAPE = 31;
        public const int AUTO_SCARECROW = 32;
        public const int END_WARP = 33;
        public const int QUICK_CREDITS = 34;
        public const int AUTO_UNAVAILABLE = 35;
        public const int STRESS_CHAR_MODE = 36;
        public const int AUTO_EXCEPTION = 37;
        public const int STRESS_PROP_MODE = 38;
        public const int TEST_TRIGS = 39;
        /// <summary>
        /// Non-null only while salt logging is on; Log writes nothing while it is null.
        /// </summary>
        StreamWriter saltLog;

        public PlayerStuff() {
            // Labels in constant order; toggle labels are replaced whole by Fire, and this initial
            // text should match each flag's starting value.
            item = new StringBuilder[] {
                new StringBuilder("godmode: off"),
                new StringBuilder("give salt"),
                new StringBuilder("add smashable"),
                new StringBuilder("everything chest"),
                new StringBuilder("salt logging: off"),
                new StringBuilder("slowmo: off"),
                new StringBuilder("monster info: off"),
                new StringBuilder("noclip: off"),
                new StringBuilder("autodrops: off"),
                new StringBuilder("boulder test"),
                new StringBuilder("col: off"),
                new StringBuilder("hud: on"),
                new StringBuilder("bodiespit1"),
                new StringBuilder("bodiespit2"),
                new StringBuilder("bodiesreset"),
                new StringBuilder("vid mode: off"),
                new StringBuilder("unlimited ammo: off"),
                new StringBuilder("give gold"),
                new StringBuilder("level 540"),
                new StringBuilder("Reset Achievements"),
                new StringBuilder("Test Guide Door"),
                new StringBuilder("Fix Demo Char"),
                new StringBuilder("Test Dying Boss"),
                new StringBuilder("coop follow: off"),
                new StringBuilder("Layer Work Mode: off"),
                new StringBuilder("Test upgrade"),
                new StringBuilder("show coords: off"),
                new StringBuilder("chardraw: on"),
                new StringBuilder("one punch: off"),
                new StringBuilder("analyze npcs"),
                new StringBuilder("corruptify"),
                new StringBuilder("Nameless Escape"),
                new StringBuilder("Autoscarecrow"),
                new StringBuilder("End Warp"),
                new StringBuilder("quick credits: off"),
                new StringBuilder("autounavailable: off"),
                new StringBuilder("stress char: off"),
                new StringBuilder("auto exception"),
                new StringBuilder("stress props: off"),
                new StringBuilder("test trigs")
            };
        }

        public void Log(Player p, MonsterEdit.monsters.MonsterDef mDef) {
            if (saltLog != null) {
                // Salt needed to go from the current level to the next.
                int total = LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + 1);
                // Converts the share to a percentage truncated to one decimal: salt 1234 of total
                // 10000 gives 0.1234, then 123 after the int cast, then 12.3, written as "12.3%".
                float value = mDef.salt/(float) total;
                value = (int) (value*1000f);
                value /= 10f;
                saltLog.WriteLine(p.stats.level + " - " + mDef.name + " - " + value + "%");
            }
        }

        public override void Fire(character.Character c, Player p) {
            // A local copy of the selected index used by the switch.
            int selItem = this.selItem;
            int id;

            switch (selItem) {
                // Builds two loot items by name and starts the upgrade glow from the first to the
                // second.
                case TEST_UPGRADE: {
                        InvLoot nLootCurrent = new InvLoot();
                        nLootCurrent.InitFromName("sword");
                        InvLoot nLootUpgrade = new InvLoot();
                        nLootUpgrade.InitFromName("sword_dread");
                        p.draw.InitUpgradeGlow(-1, nLootCurrent, nLootUpgrade, 1);
                    }
                    break;
                case TEST_NAMELESS_ESCAPE: {
                        p.InitNamelessEndGame();
                    }
                    break;
                case CORRUPTIFY: {
                        p.corruption = 101;
                    }
                    break;
                case END_WARP: {
                        c.loc = new Vector2(66308.8906f, 47168f);   //warp to end
                    }
                    break;
                case AUTO_SCARECROW: {
                        // Scans every segment on map layer 19 for scarecrow textures and enables
                        // the flags they list.
                        foreach (MapEdit.map.Seg seg in ProjectTower.map.MapMgr.map.layer[19].seg) {
                            if (seg.texture == "scarecrow") {
                                // strFlag is split on CRLF only, with empty lines dropped; a text
                                // using bare line feeds stays a single line.
                                string[] lines = seg.strFlag.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string line in lines) {
                                    string[] parts = line.Split(' ');
                                    // Only lines of exactly two space-separated words starting
                                    // with "enabledflag" count, e.g. "enabledflag x" adds x; flags
                                    // already present are not added again.
                                    if (parts.Length == 2 && parts[0] == "enabledflag" && !p.flags.Contains(parts[1])) {
                                        p.flags.Add(parts[1]);
                                    }
                                }
                            }
                        }
                        // Runs once after all flags are added so the map reacts to the whole new
                        // set.
                        ProjectTower.map.MapMgr.ProcessFlagSet(p);
                    }
                    break;
                case AUTO_EXCEPTION: {
                        // Writing index 3 of a two-element array raises IndexOutOfRangeException
                        // when this item is fired.
                        int[] zero = new int[2];
                        zero[3] = 1;
                    }
                    break;
                case TEST_DYING_BOSS: {
                        string bossType = "dread";
                        // Results 1 to 4 pick the listed bosses; any other result keeps "dread".
                        int rand = Rand.GetRandomInt(0, 5);
                        switch (rand) {
                            case 1: {
                                    bossType = "cutqueen";
                                }
                                break;
                            case 2: {
                                    bossType = "bull";
                                }
                                break;
                            case 3: {
                                    bossType = "dragon";
                                }
                                break;
                            case 4: {
                                    bossType = "mummy";
                                }
                                break;
                        }
                        // AddCharacter returns -1 when no character was created, so the death
                        // setup below is skipped.
                        id = character.CharMgr.AddCharacter(bossType, c.loc, 0, -1, 1);
                        if (id > -1) // Testing boss death animation
                        {
                            character.Character ch = character.CharMgr.character[id];
                            // Marks the boss as dead at zero hp and starts its die animation at
                            // frame 1 with aggro set and state reset to 0.
                            ch.boss = true;
                            ch.hp = 0;
                            gamestate.GameStateManager.FlashingEnd();
                            ch.anim.SetAnimation("die");
                            ch.aggrod = true;
                            ch.dyingFrame = 1;
                            ch.state = 0;
                        }
                    }
                    break;
                case FIX_DEMO_CHAR: {
                        // Clears gold and salt only; level and items are untouched.
                        p.gold = 0;
                        p.salt = 0;
                    }
                    break;
                case TEST_DOOR: {
                        // Spawns back particle 170 at the player's position with no velocity.
                        particles.ParticleManager.AddBackNormalParticle(170, c.loc, new Vector2(), 1, 0, -1, -1);
                    }
                    break;
                case TEST_TRIGS: {
                        // Fires trigger IDs 0 to 247 in turn against the player character, using
                        // the first monster catalog entry and fixed default arguments.
                        for (int trigID = 0; trigID < 248; trigID++) {
                            CharTrigMgr.TryTrigs(trigID, new Vector2(), 0, 0, new Vector2(), c, default(xCharEdit.Character.Part), true, MonsterEdit.monsters.MonsterCatalog.catalog[0], new Vector2(1, 1), false, -1);
                        }
                    }
                    break;
                case LEVEL_UP: {
                        // Sets the level directly, matching the "level 540" label, without adding
                        // salt.
                        p.stats.level = 540;
                        break;
                    }
                case RESET_ACHIEVEMENTS: {
                        settings.Achievements.ResetAchievements();
                    }
                    break;
                case BODIES_PIT_1: {
                        gamestate.GameStateManager.Vanquish();
                        break;
                    }
                case BODIES_PIT_2: {
                        // Starts the map sequence named bodiespit2; the reset case below turns off
                        // both bodiespit sequences.
                        ProjectTower.map.MapMgr.FireSequence(new string[] { "bodiespit2" });
                        break;
                    }
                case BODIES_RESET: {
                        ProjectTower.map.MapMgr.SetSequenceToOff(new string[] { "bodiespit2", "bodiespit1" });
                        break;
                    }
                case GIVE_SALT: {
                        // Below level 549 this grants exactly the salt needed for the next level,
                        // e.g. from level 10 it adds the gap between levels 10 and 11; at 549 or
                        // above it adds a flat 100000.
                        if (p.stats.level < 549) {
                            p.AddSalt(LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + 1), 1);
                        } else { p.AddSalt(100000, 1); }
                        break;
                    }
                case GOLD: {
                        for (int i = 0; i < 10; i++) {
                            // Ten particles spawn around the player before the flat 10000 gold is
                            // added.
                            particles.ParticleManager.AddAdditiveParticle(112, c.loc + Rand.GetRandomVec2(100, 500, -100, 0), new Vector2(), 1, 0, 10, c.ID);
                        }
                        p.gold += 10000;
                        break;
                    }
                case SLOW_MO: {
                        ProjectTower.debug.DebugMgr.slowmo = !ProjectTower.debug.DebugMgr.slowmo;
                        // The literal 5 is the SLOW_MO slot; it must change if the constants are
                        // renumbered.
                        if (ProjectTower.debug.DebugMgr.slowmo) { item[5] = new StringBuilder("slowmo: on"); }
                        else { item[5] = new StringBuilder("slowmo: off"); }
                        break;
                    }
                case QUICK_CREDITS: {
                        ProjectTower.debug.DebugMgr.quickCreditsMode = !ProjectTower.debug.DebugMgr.quickCreditsMode;
                        if (ProjectTower.debug.DebugMgr.quickCreditsMode) { item[QUICK_CREDITS] = new StringBuilder("quick credits: on"); }
                        else { item[QUICK_CREDITS] = new StringBuilder("quick credits: off"); }
                        break;
                    }
                case AUTO_UNAVAILABLE: {
                        ProjectTower.debug.DebugMgr.autoUnavailable = !ProjectTower.debug.DebugMgr.autoUnavailable;
                        if (ProjectTower.debug.DebugMgr.autoUnavailable) { item[AUTO_UNAVAILABLE] = new StringBuilder("autounavailable: on"); }
                        else { item[AUTO_UNAVAILABLE] = new StringBuilder("autounavailable: off"); }
                        break;
                    }
                case ONE_PUNCH: {
                        ProjectTower.debug.DebugMgr.onePunch = !ProjectTower.debug.DebugMgr.onePunch;
                        if (ProjectTower.debug.DebugMgr.onePunch) { item[ONE_PUNCH] = new StringBuilder("one punch: man"); }
                        else { item[ONE_PUNCH] = new StringBuilder("one punch: off"); }
                        break;
                    }
                case ANALYZE_NPCS: {
                        ProjectTower.map.MapMgr.ProcessFlagSet(p,true);
                        break;
                    }
                case SHOW_COORDS: {
                        ProjectTower.debug.DebugMgr.showCoords = !ProjectTower.debug.DebugMgr.showCoords;
                        if (ProjectTower.debug.DebugMgr.showCoords) { item[SHOW_COORDS] = new StringBuilder("show coords: on"); }
                        else { item[SHOW_COORDS] = new StringBuilder("show coords: off"); }
                        break;
                    }
                case STRESS_CHAR_MODE: {
                    ProjectTower.debug.DebugMgr.stressCharMode = !ProjectTower.debug.DebugMgr.stressCharMode;
                    if (ProjectTower.debug.DebugMgr.stressCharMode) {item[STRESS_CHAR_MODE] = new StringBuilder("stress char: on");}
                    else { item[STRESS_CHAR_MODE] = new StringBuilder("stress char: off"); }
                    break;
                }
                case STRESS_PROP_MODE: {
                    ProjectTower.debug.DebugMgr.stressPropMode = !ProjectTower.debug.DebugMgr.stressPropMode;
                    if (ProjectTower.debug.DebugMgr.stressPropMode) {item[STRESS_PROP_MODE] = new StringBuilder("stress props: on");}
                    else { item[STRESS_PROP_MODE] = new StringBuilder("stress props: off"); }
                    break;
                }
                case LAYER_WORK_MODE: {
                        ProjectTower.debug.DebugMgr.layerWorkMode = !ProjectTower.debug.DebugMgr.layerWorkMode;
                        if (ProjectTower.debug.DebugMgr.layerWorkMode) {
                            item[LAYER_WORK_MODE] = new StringBuilder("Layer Work Mode: on");
                            // The tint work mode is begun and ended together with the flag so the
                            // two stay in step.
                            ProjectTower.map.LayerTintCatalog.BeginWorkingLayerTint();
                        } else {
                            item[LAYER_WORK_MODE] = new StringBuilder("Layer Work Mode: off");
                            ProjectTower.map.LayerTintCatalog.EndWorkingLayerTint();
                        }
                        break;
                    }
                case GOD_MODE: {
                        ProjectTower.debug.DebugMgr.godMode = !ProjectTower.debug.DebugMgr.godMode;
                        // Literal index 0 is the GOD_MODE slot, as 8, 7, 4 and 6 below are the
                        // AUTO_DROP, NO_CLIP, SALT_LOGGING and MONSTER_INFO slots.
                        if (ProjectTower.debug.DebugMgr.godMode) { item[0] = new StringBuilder("godmode: on"); }
                        else { item[0] = new StringBuilder("godmode: off"); }
                        break;
                    }
                case UNLIMITED_AMMO: {
                        ProjectTower.debug.DebugMgr.unlimitedAmmo = !ProjectTower.debug.DebugMgr.unlimitedAmmo;
                        if (ProjectTower.debug.DebugMgr.unlimitedAmmo) { item[UNLIMITED_AMMO] = new StringBuilder("unlimited ammo: on"); }
                        else { item[UNLIMITED_AMMO] = new StringBuilder("unlimited ammo: off"); }
                        break;
                    }
                case SHOW_HUD: {
                        ProjectTower.debug.DebugMgr.hudMode = !ProjectTower.debug.DebugMgr.hudMode;
                        if (ProjectTower.debug.DebugMgr.hudMode) { item[SHOW_HUD] = new StringBuilder("hud: on"); }
                        else { item[SHOW_HUD] = new StringBuilder("hud: off"); }
                        break;
                    }
                case SHOW_CHARS: {
                        ProjectTower.debug.DebugMgr.drawChars = !ProjectTower.debug.DebugMgr.drawChars;
                        if (ProjectTower.debug.DebugMgr.drawChars) { item[SHOW_CHARS] = new StringBuilder("chardraw: on"); }
                        else { item[SHOW_CHARS] = new StringBuilder("chardraw: off"); }
                        break;
                    }
                case VID_MODE: {
                        // Cycles through four modes, e.g. 3 wraps to (3 + 1) % 4 = 0, shown as
                        // "vid mode: off".
                        ProjectTower.debug.DebugMgr.vidMode = (ProjectTower.debug.DebugMgr.vidMode + 1)%4;
                        switch (ProjectTower.debug.DebugMgr.vidMode) {
                            case 0: {
                                    item[VID_MODE] = new StringBuilder("vid mode: off");
                                    break;
                                }
                            case 1: {
                                    item[VID_MODE] = new StringBuilder("vid mode: zoom");
                                    break;
                                }
                            case 2: {
                                    item[VID_MODE] = new StringBuilder("vid mode: slow");
                                    break;
                                }
                            case 3: {
                                    item[VID_MODE] = new StringBuilder("vid mode: shellzoom");
                                    break;
                                }
                        }
                        break;
                    }
                case AUTO_DROP: {
                        ProjectTower.debug.DebugMgr.autoDrops = !ProjectTower.debug.DebugMgr.autoDrops;
                        if (ProjectTower.debug.DebugMgr.autoDrops) { item[8] = new StringBuilder("autodrops: on"); }
                        else { item[8] = new StringBuilder("autodrops: off"); }
                        break;
                    }
                case NO_CLIP: {
                        ProjectTower.debug.DebugMgr.noClip = !ProjectTower.debug.DebugMgr.noClip;
                        if (ProjectTower.debug.DebugMgr.noClip) { item[7] = new StringBuilder("noclip: on"); }
                        else { item[7] = new StringBuilder("noclip: off"); }
                        break;
                    }
                case SALT_LOGGING: {
                        ProjectTower.debug.DebugMgr.saltLogging = !ProjectTower.debug.DebugMgr.saltLogging;
                        if (ProjectTower.debug.DebugMgr.saltLogging) {
                            item[4] = new StringBuilder("salt logging: on");
                            // Append mode keeps earlier sessions, and the UTC timestamp line marks
                            // where each session starts; the path is relative to the working
                            // directory.
                            saltLog = new StreamWriter(File.Open("../../../../../../docs/saltlog.txt", FileMode.Append, FileAccess.Write));
                            saltLog.WriteLine(DateTime.UtcNow.ToString());
                        } else {
                            item[4] = new StringBuilder("salt logging: off");
                            // Closing and nulling the writer stops Log from writing and releases
                            // the file.
                            if (saltLog != null) {
                                saltLog.Close();
                                saltLog = null;
                            }
                        }
                        break;
                    }
                case MONSTER_INFO: {
                        ProjectTower.debug.DebugMgr.monsterInfoMode = !ProjectTower.debug.DebugMgr.monsterInfoMode;
                        if (ProjectTower.debug.DebugMgr.monsterInfoMode) { item[6] = new StringBuilder("monster info: on"); }
                        else { item[6] = new StringBuilder("monster info: off"); }
                        break;
                    }
                case COL: {
                        ProjectTower.debug.DebugMgr.showCol = !ProjectTower.debug.DebugMgr.showCol;
                        if (ProjectTower.debug.DebugMgr.showCol) { item[COL] = new StringBuilder("col: on"); }
                        else { item[COL] = new StringBuilder("col: off"); }
                        break;
                    }
                case COOP_FOLLOW: {
                    ProjectTower.debug.DebugMgr.coopFollow = !ProjectTower.debug.DebugMgr.coopFollow;
                    if (ProjectTower.debug.DebugMgr.coopFollow) { item[COOP_FOLLOW] = new StringBuilder("coop follow: on"); }
                    else { item[COOP_FOLLOW] = new StringBuilder("coop follow: off"); }
                    break;
                    }
                case ADD_SMASHABLE: {
                        // Adds a smashable at the player's position with a randomly chosen type
                        // argument.
                        smash.SmashMgr.AddSmashable(c.loc, Rand.GetRandomInt(0, 4));
                        break;
                    }
                case EVERYTHING_CHEST: {
                        // The chest faces 1 - c.face, and its drops list is replaced by the six
                        // fixed entries below.
                        id = character.CharMgr.AddCharacter("chest", c.loc, 1 - c.face, -1, 1);
                        character.CharMgr.character[id].drops = new string[] {
                                                                                "dice_rags/3",
                                                                                "dice_wraith/3",
                                                                                "dice_torturer/3",
                                                                                "dice_skeleton_tribe/3",
                                                                                "dice_greenspider/3",
                                                                                "dice_lich/3"
                                                                            };
                        break;
                    }
                case BOULDER_TEST: {
                        // Horizontal velocity points in the player's facing direction: (300, -10)
                        // when face is 1, (-300, -10) otherwise, spawned 140 above the player.
                        particles.ParticleManager.AddNormalParticle(142, c.loc + new Vector2(0, -140), new Vector2(((c.face == 1) ? 1 : -1), 1)*new Vector2(300, -10), 0, 0, c.face, c.ID);
                        break;
                    }
            }
        }

        /// <summary>
        /// Same close as switching salt logging off, but it leaves the DebugMgr flag and the label
        /// unchanged.
        /// </summary>
        internal void EndLog() {
            if (saltLog != null) {
                saltLog.Close();
                saltLog = null;
            }
        }
    }
}
