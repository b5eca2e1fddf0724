using System;
using LootEdit.loot;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.map;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class DebugMenuTests
    {
        /// <summary>
        /// One frame of the debug menu with one key as CharKeys.UpdateDebug sets it from the
        /// gamepad combination (left trigger + left stick press + right stick / A).
        /// </summary>
        static void Press(Player p, Action<bool> key)
        {
            key(true);
            p.debug.Update();
            key(false);
        }

        /// <summary>
        /// With debug=1, a debug direction opens the menu; right steps to the monster page, click
        /// spawns its first monster beside the hero and closes the menu; reopened, three more
        /// steps right reach the weapons page, whose click drops its first item above the hero.
        /// </summary>
        [Fact]
        public void DebugMenuSpawnsAMonsterAndDropsAnItem()
        {
            TestGame.Start();
            int debug = ConfigMgr.debug;
            ConfigMgr.debug = 1;
            try
            {
                Player p = PlayerMgr.GetMainPlayer();
                Character c = CharMgr.GetPlayerCharacter(p);
                Assert.NotNull(c);
                CharKeys k = c.keys;

                Press(p, v => k.keyDebugRight = v);
                Assert.True(p.debug.active);
                Press(p, v => k.keyDebugRight = v);
                Assert.Equal(1, p.debug.selCategory);
                bool[] before = Array.ConvertAll(CharMgr.character, ch => ch.exists);
                Press(p, v => k.keyDebugClick = v);
                Assert.False(p.debug.active);
                int spawned = Array.FindIndex(CharMgr.character, ch => ch.exists && !before[ch.ID]);
                Assert.True(spawned > -1);
                Assert.Equal(MonsterCatalog.GetIdxFromString("squidmimic"), CharMgr.character[spawned].monsterIdx);
                Assert.True(CharMgr.character[spawned].monsterIdx > -1);

                Press(p, v => k.keyDebugRight = v);
                for (int i = 0; i < 3; i++)
                    Press(p, v => k.keyDebugRight = v);
                Assert.Equal(4, p.debug.selCategory);
                foreach (var pu in MapMgr.pickupMgr.pickup) pu.exists = false;
                Press(p, v => k.keyDebugClick = v);
                var drop = MapMgr.pickupMgr.pickup[0];
                Assert.True(drop.exists);
                Assert.Equal(LootCatalog.category[0].loot[0].name, LootCatalog.category[0].loot[drop.loot[0].catalogIdx].name);
                Assert.Equal(c.loc.Y - 100, drop.loc.Y);

                CharMgr.character[spawned].exists = false;
                drop.exists = false;
            }
            finally
            {
                ConfigMgr.debug = debug;
            }
        }

        /// <summary>
        /// The player options page's "stress char" row fills the hero's equipment with random
        /// indices, out-of-range ones too, on every draw; the hero keeps being drawn.
        /// </summary>
        [Fact]
        public void StressCharModeKeepsDrawingTheHero()
        {
            TestGame.NewHeroPlaying();
            int debug = ConfigMgr.debug;
            ConfigMgr.debug = 1;
            try
            {
                Player p = PlayerMgr.GetMainPlayer();
                CharKeys k = CharMgr.GetPlayerCharacter(p).keys;
                Press(p, v => k.keyDebugRight = v);
                Press(p, v => k.keyDebugLeft = v);
                Assert.Equal(0, p.debug.selCategory);
                for (int i = 0; i < ProjectTower.player.debug.PlayerStuff.STRESS_CHAR_MODE; i++)
                    Press(p, v => k.keyDebugDown = v);
                Press(p, v => k.keyDebugClick = v);
                Assert.True(ProjectTower.debug.DebugMgr.stressCharMode);
                for (int i = 0; i < 10; i++)
                    TestGame.Frame();
                SpriteTools.BeginAlpha();
                try
                {
                    for (int i = 0; i < 30; i++)
                        CharMgr.Draw();
                }
                finally
                {
                    SpriteTools.End();
                }
            }
            finally
            {
                ProjectTower.debug.DebugMgr.stressCharMode = false;
                ConfigMgr.debug = debug;
                TestGame.EndPlay();
            }
        }
    }
}
