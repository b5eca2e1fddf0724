/*
 * Two volume choices and a back item that feed ConfigMgr while the player changes them. The
 * constructor builds 11 labels per volume item, from 0% to 100% in steps of 10, so an item's selX
 * index 0 to 10 is the stored level. Init loads ConfigMgr.sfx and bgm into selX, and each
 * SelectedUpdate copies them back. Leaving through BACK or Cancel writes the config and moves to
 * level 17 during play or level 19 otherwise.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.hud;
using ProjectTower.player;
using ProjectTower.menu.levels;
using ProjectTower.gamestate;
using ProjectTower.hud.notes;
using ProjectTower.map;
using ProjectTower.config;
using ProjectTower.audio;
using ProjectTower.storage;

namespace ProjectTower.menu.levels
{
    public class AudioOptions : MenuLevel
    {
        /// <summary>
        /// Init and SelectedUpdate read item[SFX_VOL] and item[BGM_VOL], so these ids must equal
        /// the array positions.
        /// </summary>
        public const int SFX_VOL = 0, BGM_VOL = 1, BACK = 2;

        public AudioOptions()
        {
            title = DialogEdit.LocStrings.GetLocString(225);
            showTitle = true;
            String[] effects = new String[11];
            for (int i = 0; i < 11; i++)
            {
                // For i = 7 the label is the localized effects string followed by " 70%".
                effects[i] = DialogEdit.LocStrings.GetLocStr(226) + " " + (i*10).ToString() + "%";
            }
            String[] music = new String[11];
            for (int i = 0; i < 11; i++)
            {
                music[i] = DialogEdit.LocStrings.GetLocStr(227) + " " + (i * 10).ToString() + "%";
            }
            item = new MenuItem[] {new MenuItem(SFX_VOL, effects), new MenuItem(BGM_VOL, music), new MenuItem(BACK, DialogEdit.LocStrings.GetLocStr(223)) };
        }

        public override void SelectedUpdate(Player p)
        {
            // The sfx value is only stored; only a change in bgm triggers Music.UpdateMusicVolume,
            // so unchanged frames make no call.
            ConfigMgr.sfx = item[SFX_VOL].selX;
            int old = ConfigMgr.bgm;
            ConfigMgr.bgm = item[BGM_VOL].selX;
            if (ConfigMgr.bgm != old)
            {
                Music.UpdateMusicVolume();
            }
            base.SelectedUpdate(p);
        }

        /// <summary>
        /// Has to run before the level is shown; otherwise the first SelectedUpdate copies whatever
        /// selX holds into ConfigMgr.
        /// </summary>
        internal void Init()
        {
            item[SFX_VOL].selX = ConfigMgr.sfx;
            item[BGM_VOL].selX = ConfigMgr.bgm;
        }

        public override void Select(Player p, int o)
        {
            if (selected == BACK)
            {
                // The volumes are already in ConfigMgr from SelectedUpdate; Write only saves them.
                ConfigMgr.Write();
                if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
                {
                    p.menuMgr.DoLevelTrans(17);
                }
                else
                {
                    p.menuMgr.DoLevelTrans(19);
                }
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            ConfigMgr.Write();
            if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
            {
                p.menuMgr.DoLevelTrans(17);
            }
            else
            {
                p.menuMgr.DoLevelTrans(19);
            }
            base.Cancel(p, o);
        }
    }
}
