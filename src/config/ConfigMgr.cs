/*
 * Holds the game's settings as static fields and moves them to and from a key=value text file,
 * config.ini, in a folder under the user's Personal folder. Init runs MigrateConfig, which on
 * Windows copies .ini files from a relative ./config folder into that folder. Read either parses
 * the file or, when it is missing, picks a default resolution from the monitor. Read rebuilds the
 * input profiles through InputMgr.Init and passes each parsed line on to them as well. WriteData
 * writes the same keys back out, lets InputMgr append its bindings, and overwrites the file, while
 * Write hands the work to StorageJobMgr instead of touching the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
namespace ProjectTower.config
{
  /// <summary>
  /// All members are static. The public int fields are the live settings other code reads, and
  /// their initial values are what stays in place when a key is absent from the file.
  /// </summary>
  public class ConfigMgr
{
    /// <summary>
    /// Config keys. Read compares the text before '=' with these exactly, case included, so each
    /// must match the literal prefix WriteData writes for the same setting.
    /// </summary>
    const string GAMEPAD_ICONS = "gamepadicons";
    const string DISPLAY_WIDTH = "display_width";
    const string DISPLAY_HEIGHT = "display_height";
    const string FULLSCREEN = "fullscreen";
    const string VSYNC = "vsync";
    const string HUDSIZE = "hudsize";
    const string HUDVIS = "hudvis";
    const string SFX = "sfx";
    const string BGM = "bgm";
    const string LANGUAGE = "language";
    const string VIBRATION = "vibration";
    const string MOUSE_CONTROL = "mouse_control";
    const string SORTING = "sorting";
    const string DEBUG = "debug";
    const string UGCLIST = "ugclist";
    const string BUTTON_CONFIG = "buttonconfig";
    const string QUAKE_CONFIG = "screenshake";
    const string DISABLE_INPUT = "disableinput";
    const string LAST_SAVE = "lastsave";
    const string BLOOD = "blood";
    const string HIDEHELMET = "hide_helmet";
    const string FRAMERATECAP = "frameratecap";
    const string SAVES_MIGRATED = "migrated";

    /// <summary>
    /// Per-player input keys follow the key_p{player}_{action} form that InputMapping builds. DODGE
    /// and OFFHAND hold the jump and use strings, so they name the same entries as JUMP and USE.
    /// </summary>
    const string KEY_P1_LEFT = "key_p1_left",
                    KEY_P1_RIGHT = "key_p1_right",
                    KEY_P1_UP = "key_p1_up",
                    KEY_P1_DOWN = "key_p1_down",
                    KEY_P1_ATTACK = "key_p1_attack",
                    KEY_P1_STRONG = "key_p1_strong",
                    KEY_P1_JUMP = "key_p1_jump",
                    KEY_P1_USE = "key_p1_use",
                    KEY_P1_DODGE = "key_p1_jump",
                    KEY_P1_OFFHAND = "key_p1_use",
                    KEY_P1_SWITCH_LOADOUT = "key_p1_switch_loadout",
                    KEY_P1_INVENTORY = "key_p1_inventory",
                    KEY_P1_USE_ITEM = "key_p1_use_item",
                    KEY_P1_ITEM_LEFT = "key_p1_item_left",
                    KEY_P1_ITEM_RIGHT = "key_p1_item_right",
                    KEY_P1_TORCH = "key_p1_torch",
                    KEY_P1_LOOK_LEFT = "key_p1_look_left",
                    KEY_P1_LOOK_RIGHT = "key_p1_look_right",
                    KEY_P1_LOOK_UP = "key_p1_look_up",
                    KEY_P1_LOOK_DOWN = "key_p1_look_down",

                    KEY_P2_LEFT = "key_p2_left",
                    KEY_P2_RIGHT = "key_p2_right",
                    KEY_P2_UP = "key_p2_up",
                    KEY_P2_DOWN = "key_p2_down",
                    KEY_P2_ATTACK = "key_p2_attack",
                    KEY_P2_STRONG = "key_p2_strong",
                    KEY_P2_JUMP = "key_p2_jump",
                    KEY_P2_USE = "key_p2_use",
                    KEY_P2_DODGE = "key_p2_jump",
                    KEY_P2_OFFHAND = "key_p2_use",
                    KEY_P2_SWITCH_LOADOUT = "key_p2_switch_loadout",
                    KEY_P2_INVENTORY = "key_p2_inventory",
                    KEY_P2_USE_ITEM = "key_p2_use_item",
                    KEY_P2_ITEM_LEFT = "key_p2_item_left",
                    KEY_P2_ITEM_RIGHT = "key_p2_item_right",
                    KEY_P2_TORCH = "key_p2_torch",
                    KEY_P2_LOOK_LEFT = "key_p2_look_left",
                    KEY_P2_LOOK_RIGHT = "key_p2_look_right",
                    KEY_P2_LOOK_UP = "key_p2_look_up",
                    KEY_P2_LOOK_DOWN = "key_p2_look_down";

    /// <summary>
    /// Read splits on every '=', but only the first two pieces are used: "a=b=c" gives key "a" and
    /// value "b".
    /// </summary>
    const char EQUALS = '=';

    public const int GAMEPAD_ICONS_XBOX = 0,
                     GAMEPAD_ICONS_PS4 = 1;

    public const int HUD_VIS_ALL = 0,
                     HUD_VIS_NO_TRIM = 1,
                     HUD_VIS_MINIMAL = 2,
                     HUD_VIS_NONE = 3;

    public const int HUD_SIZE_100 = 0,
                     HUD_SIZE_110 = 1,
                     HUD_SIZE_120 = 2,
                     HUD_SIZE_130 = 3,
                     HUD_SIZE_140 = 4,
                     HUD_SIZE_150 = 5;

    public const int MOUSE_CONTROL_OFF = 0,
                     MOUSE_CONTROL_ON = 1;

    public const int BUTTON_CONFIG_STANDARD = 0,
                     BUTTON_CONFIG_JAPANESE = 1;


    static string ugcList;

    public const int DEBUG_OFF = 0,
                     DEBUG_ON = 1;

    public static int migrated;

    public const int DISABLE_INPUT_NONE = 0,
                     DISABLE_INPUT_KEYS = 1,
                     DISABLE_INPUT_KEYS_AND_MOUSE = 2,
                     DISABLE_INPUT_GAMEPAD = 3;
    public const int FULLSCREEN_WINDOWED = 0,
                     FULLSCREEN_FULL = 1,
                     FULLSCREEN_BORDERLESS_WINDOWED = 2;

    public const int SCREENSHAKE_ENABLED = 0,
                     SCREENSHAKE_PARTIAL = 1,
                     SCREENSHAKE_DISABLED = 2;


    /// <summary>
    /// Values are frames per second, not indices. The lowest and highest here bound the cap that
    /// Read accepts.
    /// </summary>
    public const int FRAMERATE_0_DEFAULT = 60,
                     FRAMERATE_1 = 72,
                     FRAMERATE_2 = 85,
                     FRAMERATE_3 = 90,
                     FRAMERATE_4 = 100,
                     FRAMERATE_5 = 120,
                     FRAMERATE_6 = 144,
                     FRAMERATE_7 = 165,
                     FRAMERATE_8 = 170,
                     FRAMERATE_9 = 180,
                     FRAMERATE_10 = 240,
                     FRAMERATE_11 = 360;

    public const int BLOOD_ON = 0,
                     BLOOD_OFF = 1;

    public const int SORTBY_DEFAULT = 0,
                     SORTBY_EQUIPPED = 1,
                     SORTBY_UPGRADED = 2,
                     SORTBY_TYPE_UPGRADED = 3;

    /// <summary>
    /// Read overwrites a field only when its key is present. Apart from the frame cap and language,
    /// values are stored exactly as read, with no range check.
    /// </summary>
    public static int displayWidth = 1280,
                        displayHeight = 720,
                        fullScreen = FULLSCREEN_WINDOWED,
                        vSync = 1,
                        sfx=10,
                        bgm=10,
                        hudSize = HUD_SIZE_100,
                        hudVis = HUD_VIS_ALL,
                        buttonConfig = BUTTON_CONFIG_STANDARD,
                        debug = DEBUG_OFF,
                        mouseControl = MOUSE_CONTROL_OFF,
                        vibration = 1,
                        language = 0,
                        gamepadIcons = GAMEPAD_ICONS_XBOX,
                        screenshake = SCREENSHAKE_ENABLED,
                        disableInput = DISABLE_INPUT_NONE,
                        frameRateCap = FRAMERATE_0_DEFAULT,
                        lastSave = -1, 
                        bloodGore = BLOOD_ON,
                        hideHelmet = 0,
                        itemSortP1 = 0,
                        itemSortP2 = 0;

    /// <summary>
    /// Read sets this to true only when config.ini did not exist and a default resolution was
    /// chosen.
    /// </summary>
    public static bool newConfig = false;

    
    /// <summary>
    /// Computed once when the type is initialised, so the folder stays fixed for the life of the
    /// process.
    /// </summary>
    public readonly static string OSConfigDir = GetConfigDir();

    /// <summary>
    /// Only migrates. It must run before the first Read for copied files to be picked up, because
    /// Read looks only in OSConfigDir.
    /// </summary>
    public static void Init()
    {
        MigrateConfig();

        
    }

    
    private static string GetConfigDir()
        {
            return GetNewDirectory(); ;
        }
    

        /// <summary>
        /// This is a relative path, so it resolves against the process's current working directory.
        /// </summary>
        public static string GetOldDirectory()
        {
            return "./config";
        }


        public static string GetNewDirectory()
        {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Salt and Sanctuary/config");
        }


    /// <summary>
    /// Copies and never moves, so the old folder is left as it was. Each guard returns early: when
    /// not on Windows, when the new folder already exists, when the old folder is missing, or when
    /// the old folder holds no .ini file. Once the new folder exists, migration never runs again,
    /// even if that folder is empty.
    /// </summary>
    public static void MigrateConfig()
    {
        if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
            return;
        
        if(System.IO.Directory.Exists(GetNewDirectory()))
            return;

        if (!System.IO.Directory.Exists(GetOldDirectory()))
            return;

        if(new DirectoryInfo(GetOldDirectory()).GetFiles("*.ini").Length<1)
            return;

        if (System.IO.Directory.Exists(GetNewDirectory()))
            return;

        // The new folder is created just before copying, so CopyTo, called without overwrite,
        // writes into an empty folder.
        System.IO.Directory.CreateDirectory(GetNewDirectory());

        if (System.IO.Directory.Exists(GetOldDirectory()))
        {
            DirectoryInfo dir = new DirectoryInfo(GetOldDirectory());
            foreach (FileInfo file in dir.GetFiles("*.ini"))
                file.CopyTo(Path.Combine(GetNewDirectory(), file.Name));
        }
    }

        
    /// <summary>
    /// Fills the static fields from config.ini line by line. dev is used only when the file is
    /// missing, to list the monitor's resolutions.
    /// </summary>
    public static void Read(Microsoft.Xna.Framework.Graphics.GraphicsDevice dev)
    {

        string[] newInputConfig;

        if (System.IO.File.Exists(Path.Combine(OSConfigDir,"config.ini"))) {
            newInputConfig = System.IO.File.ReadAllLines(Path.Combine(OSConfigDir, "config.ini"));
        }
        else {
            // With no lines to parse, every field keeps its default except the resolution and
            // fullScreen chosen below.
            newInputConfig = new string[0];

            //Choose a diffent default resolution based on the monitor resolution
            System.Collections.Generic.List<Point> resolutions = menu.levels.VideoOptions.GetResolutions(dev);

        // Each later check overrides the earlier ones, so the largest listed mode wins. A monitor
        // offering 1280x720 and 1920x1080 but not 2560x1440 ends at 1920x1080 borderless. If none
        // match, width and height keep their current values and the mode stays windowed.
        fullScreen = FULLSCREEN_WINDOWED;

        if (resolutions.Contains(new Point(1280, 720)))
            {
                displayWidth = 1280;
                displayHeight = 720;
                fullScreen = FULLSCREEN_BORDERLESS_WINDOWED;
            }
        if (resolutions.Contains(new Point(1920, 1080)))
            {
                displayWidth = 1920;
                displayHeight = 1080;
                fullScreen = FULLSCREEN_BORDERLESS_WINDOWED;
            }
        if (resolutions.Contains(new Point(2560, 1440)))
            {
                displayWidth = 2560;
                displayHeight = 1440;
                fullScreen = FULLSCREEN_BORDERLESS_WINDOWED;
            }

        if (resolutions.Contains(new Point(3840, 2160)))
            {
                displayWidth = 3840;
                displayHeight = 2160;
                fullScreen = FULLSCREEN_BORDERLESS_WINDOWED;
            }

            newConfig = true;
        }
        
        // Rebuilds both input profiles before parsing. ReadConfigLine needs them to exist, and
        // bindings from any earlier Read are replaced.
        InputMgr.Init();

        foreach (string line in newInputConfig)
        {
            // Lines without '=' are skipped, so blank lines never reach the parser.
            if (line.Contains(EQUALS))
            {
                // Any error, such as Convert.ToInt32 throwing on a non-numeric value, is swallowed
                // and abandons only that line. The throw comes before ReadConfigLine, so the input
                // profiles never see that line either. For example, "sfx=loud" leaves sfx at its
                // previous value.
                try
                {
                    string[] split = line.Split(EQUALS);

                    // Unmatched keys fall through to default and still reach the input profiles
                    // below.
                    switch (split[0])
                    {
                        case DISPLAY_WIDTH:
                            {
                                displayWidth = Convert.ToInt32(split[1]);
                            }
                            break;
                        case DISPLAY_HEIGHT:
                            {
                                displayHeight = Convert.ToInt32(split[1]);
                            }
                            break;
                        case FULLSCREEN:
                            {
                                fullScreen = Convert.ToInt32(split[1]);
                            }
                            break;
                        case VSYNC:
                            {
                                vSync = Convert.ToInt32(split[1]);
                            }
                            break;
                        case SFX:
                            {
                                sfx = Convert.ToInt32(split[1]);

                            }
                            break;
                        case DEBUG:
                            {
                                debug = Convert.ToInt32(split[1]);

                            }
                            break;
                        case BGM:
                            {
                                bgm = Convert.ToInt32(split[1]);

                            }
                            break;
                        case QUAKE_CONFIG:
                            {
                                screenshake = Convert.ToInt32(split[1]);
                            }
                            break;
                        case DISABLE_INPUT:
                            {
                                disableInput = Convert.ToInt32(split[1]);
                            }
                            break;
                        case FRAMERATECAP:
                            {
                                frameRateCap = Convert.ToInt32(split[1]);

                                // Clamps to 60..360: 30 becomes 60 and 500 becomes 360. A value
                                // between the bounds, such as 75, is kept even though it is not
                                // one of the listed caps.
                                if (frameRateCap < FRAMERATE_0_DEFAULT)
                                    frameRateCap = FRAMERATE_0_DEFAULT;

                                if (frameRateCap > FRAMERATE_11)
                                    frameRateCap = FRAMERATE_11;
                            }
                            break;
                        case LAST_SAVE:
                            {
                                lastSave = Convert.ToInt32(split[1]);
                            }
                            break;

                        case BLOOD:
                            {
                                bloodGore = Convert.ToInt32(split[1]);
                            }
                            break;
                        case HIDEHELMET:
                            {
                                hideHelmet = Convert.ToInt32(split[1]);
                            }
                            break;
                        case LANGUAGE:
                            {
                                language = Convert.ToInt32(split[1]);
                                // Indices outside 0..12 reset to 0. The result is also copied to
                                // Game1.language straight away.
                                if (language < 0 || language >= 13)
                                    language = 0;
                                Game1.language = language;

                                // Index 6 forces BUTTON_CONFIG_JAPANESE, but lines apply in file
                                // order, so a later buttonconfig line overrides it. WriteData
                                // writes language before buttonconfig, so on reload the saved
                                // buttonconfig wins.
                                if(Game1.language == 6)
                                    buttonConfig = BUTTON_CONFIG_JAPANESE;


                            }
                            break;
                        case VIBRATION:
                            {
                                vibration = Convert.ToInt32(split[1]);

                            }
                            break;
                        case HUDSIZE:
                            {
                                hudSize = Convert.ToInt32(split[1]);
                            }
                            break;
                        case HUDVIS:
                            {
                                hudVis = Convert.ToInt32(split[1]);
                            }
                            break;

                        case MOUSE_CONTROL:
                            {
                                mouseControl = Convert.ToInt32(split[1]);
                            }
                            break;

                        case BUTTON_CONFIG:
                            {
                                buttonConfig = Convert.ToInt32(split[1]);
                            }
                            break;
                        case GAMEPAD_ICONS:
                            {
                                gamepadIcons = Convert.ToInt32(split[1]);
                            }
                            break;
                        case UGCLIST:
                            {
                                // Kept as raw text. GetUGCList splits it when asked.
                                ugcList = split[1];
                            }
                            break;
                        case SAVES_MIGRATED:
                            {
                                migrated = Convert.ToInt32(split[1]);
                            }
                            break;
                        default:
                            {
                            }
                            break;
                    }

                    // Every line that parsed without an error, whether its key is known here or
                    // not, is also offered to both input profiles.
                    InputMgr.ReadConfigLine(split[0], split[1]);
                }
                catch { }
            }
        }
        
    }

    /// <summary>
    /// Does no file I/O itself. It raises the storage job timeout to its maximum and queues a job,
    /// while the actual file output lives in WriteData.
    /// </summary>
    public static void Write()
    {
        storage.StorageJobMgr.timeOut = storage.StorageJobMgr.TIME_OUT_MAX;
        storage.StorageJobMgr.AddJob(1,-1);
    }

    /// <summary>
    /// Writes the settings in a fixed order as key=value lines. The literal key text here must stay
    /// in step with the constants Read matches, or a setting will save but never load.
    /// </summary>
    public static void WriteData()
    {
        gamestate.GameStateManager.Saving();
        List<string> toWrite = new List<string>();

        toWrite.Add("display_width=" + displayWidth.ToString());
        toWrite.Add("display_height=" + displayHeight.ToString());

        toWrite.Add("fullscreen=" + fullScreen.ToString());
        toWrite.Add("vsync=" + vSync.ToString());
        toWrite.Add("sfx=" + sfx.ToString());
        toWrite.Add("bgm=" + bgm.ToString());
        toWrite.Add("language=" + language.ToString());
        toWrite.Add("vibration=" + vibration.ToString());

        toWrite.Add("hudsize=" + hudSize.ToString());
        toWrite.Add("hudvis=" + hudVis.ToString());

        toWrite.Add("screenshake=" + screenshake.ToString());
        toWrite.Add("lastsave=" + lastSave.ToString());
        toWrite.Add("blood=" + bloodGore.ToString());
        toWrite.Add("hide_helmet=" + hideHelmet.ToString());

        toWrite.Add("buttonconfig=" + buttonConfig.ToString());

        toWrite.Add("mouse_control=" + mouseControl.ToString());

        toWrite.Add("frameratecap=" + frameRateCap.ToString());

        toWrite.Add("disableinput=" + disableInput.ToString());

        toWrite.Add("gamepadicons=" + gamepadIcons.ToString());

        toWrite.Add("debug=" + debug.ToString());
        toWrite.Add("migrated=" + migrated.ToString());

        // Null means no ugclist was ever read, so the key is left out. Writing "ugclist=" instead
        // would read back as an empty string rather than null.
        if (ugcList != null)
        {
            toWrite.Add("ugclist=" + ugcList);
        }

        // InputMgr appends the binding lines after the general settings, so the whole file goes
        // out in one write.
        InputMgr.WriteConfig(toWrite);

        // The folder is created here too, because MigrateConfig only creates it on Windows and
        // only when old files exist.
        if (!Directory.Exists(OSConfigDir))
            System.IO.Directory.CreateDirectory(OSConfigDir);

        // WriteAllLines replaces the whole file, so any key not in toWrite disappears from it.
        File.WriteAllLines(System.IO.Path.Combine(OSConfigDir, "config.ini"), toWrite.ToArray());
        
    }

    /// <summary>
    /// Returns a new list on every call. When no ugclist line was read, the list is empty.
    /// </summary>
    internal static System.Collections.Generic.List<uint> GetUGCList()
    {

        System.Collections.Generic.List<uint> ugcIds = new System.Collections.Generic.List<uint>();

        if (ugcList == null)
            return ugcIds;

        string[] split = ugcList.Split(new string[]{"|"},System.StringSplitOptions.None);

        for (int i = 0; i < split.Length; i++)
        {
        }

        return ugcIds;
    }
}
}
