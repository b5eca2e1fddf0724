/*
 * An options level with three two-way toggles (gamepad icon style, accept/cancel button layout,
 * mouse control) plus entries for key remapping and Back. Each toggle's selX mirrors a ConfigMgr
 * field. Init copies the config into the items, and SelectedUpdate copies the items back whenever
 * it runs, so a change takes effect at once. The config is written to storage only on leaving
 * through Back or Cancel. REMAP_KEYS sets up the key mapping level for this player's profile
 * before switching to it.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.gamestate;

namespace ProjectTower.menu.levels.options
{
    public class KeyControls : MenuLevel
    {
        /// <summary>
        /// These constants are both item ids and item indices, which Init and SelectedUpdate rely
        /// on when indexing item.
        /// </summary>
        public const int GAMEPAD_ICONS = 0;
        public const int ACCEPT_CANCEL = 1;
        public const int MOUSE_CONTROL = 2;
        public const int REMAP_KEYS = 3;
        public const int BACK = 4;

        public KeyControls()
        {
            // An item with two strings shows one label per selX value. For example, GAMEPAD_ICONS
            // shows the Xbox360 label at selX 0 and the PS4 label at selX 1.
            item = new MenuItem[5]
            {
                new MenuItem(GAMEPAD_ICONS, new string[2]
                {
                    DialogEdit.LocStrings.GetLocStr(913) + ": Xbox360",
                    DialogEdit.LocStrings.GetLocStr(913) + ": PS4"
                }),
                new MenuItem(ACCEPT_CANCEL, new string[2]
                {
                    "ɀ " + DialogEdit.LocStrings.GetLocStr(222) + " / Ɂ " + DialogEdit.LocStrings.GetLocStr(99), 
                    "ɀ " + DialogEdit.LocStrings.GetLocStr(222) + " / Ɂ " + DialogEdit.LocStrings.GetLocStr(99)
                }),
                new MenuItem(MOUSE_CONTROL, new string[2]
                {
                    DialogEdit.LocStrings.GetLocStr(1076),
                    DialogEdit.LocStrings.GetLocStr(1077)
                }),
                new MenuItem(REMAP_KEYS, DialogEdit.LocStrings.GetLocStr(1096)),
                new MenuItem(BACK, DialogEdit.LocStrings.GetLocStr(223))
            };

            title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(458));
            showTitle = true;
        }

        /// <summary>
        /// Call this before showing the level. Otherwise SelectedUpdate copies whatever selX values
        /// the items already hold into ConfigMgr.
        /// </summary>
        public void Init()
        {
            item[GAMEPAD_ICONS].selX = ConfigMgr.gamepadIcons;

            item[MOUSE_CONTROL].selX = ConfigMgr.mouseControl;

            item[ACCEPT_CANCEL].selX = ConfigMgr.buttonConfig;
        }

        /// <summary>
        /// Copies unconditionally rather than on change, so ConfigMgr matches the visible toggles
        /// whenever this runs.
        /// </summary>
        public override void SelectedUpdate(Player p)
        {
            ConfigMgr.gamepadIcons = item[GAMEPAD_ICONS].selX;
            ConfigMgr.mouseControl = item[MOUSE_CONTROL].selX;
            ConfigMgr.buttonConfig = item[ACCEPT_CANCEL].selX;
        }

        public override void Draw(Player p, float scale, Rectangle dRect)
        {
            // The main player uses profile 0 and any other player uses profile 1. Select applies
            // the same rule for REMAP_KEYS.
            int idx = p.ID == GameStateManager.mainPlayerIdx ? 0 : 1;
            bool tmpMouseEnable = InputMgr.inputProfile[idx].keyMouseEnable;
            bool tmpKeysEnable = InputMgr.inputProfile[idx].keysEnable;
            // Keyboard-mouse and key input are switched off on this profile only while base.Draw
            // runs. The saved values are restored right after, so the rest of the frame keeps the
            // player's settings.
            InputMgr.inputProfile[idx].keyMouseEnable = false;
            InputMgr.inputProfile[idx].keysEnable = false;
            base.Draw(p, scale, dRect);
            InputMgr.inputProfile[idx].keyMouseEnable = tmpMouseEnable;
            InputMgr.inputProfile[idx].keysEnable = tmpKeysEnable;
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                // KeyMapping is initialized before the transition so it opens on this player's
                // profile.
                case REMAP_KEYS:
                    ((KeyMapping)p.menuMgr.menuLevel[MenuMgr.LEVEL_KEY_MAPPING]).
                        Init(p.ID == GameStateManager.mainPlayerIdx ? 
                                 0 : 1);
                    
                    p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_KEY_MAPPING);
                    break;
                case BACK:
                    // Leaving by Back or Cancel saves the config, then returns to the game options.
                    ConfigMgr.Write();
                    p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_GAME_OPTIONS);
                    break;
            }

            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // Cancel matches BACK: it saves the config and returns to the game options.
            ConfigMgr.Write();
            p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_GAME_OPTIONS);

            base.Cancel(p, o);
        }
    }
}
