using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.menu.levels;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class PlayerInvTests
    {
        /// <summary>
        /// In a new game Escape opens the inventory (the same press, which is also cancel, does
        /// not close it again), and the next Escape closes it.
        /// </summary>
        [Fact]
        public void EscapeOpensTheInventoryAndTheNextEscapeClosesIt()
        {
            TestGame.Start();
            Vector2 scroll = ScrollManager.scroll;
            float zoom = ScrollManager.zoom;
            Player p = PlayerMgr.GetMainPlayer();
            NewGameManager.NewGame(p);
            GameStateManager.gameState = GameStateManager.GAME_STATE_PLAYING;
            try
            {
                TestGame.Frame(Keys.Escape);
                TestGame.Frame();
                Assert.True(p.playerInv.active);
                TestGame.Frame(Keys.Escape);
                TestGame.Frame();
                Assert.False(p.playerInv.active);
            }
            finally
            {
                GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
                ScrollManager.scroll = scroll;
                ScrollManager.zoom = zoom;
                ScrollManager.UpdateCannedValues();
            }
        }

        /// <summary>
        /// A new Mage's Fire (her offhand holds a wand) and a new Hunter's bolts (his offhand
        /// holds a crossbow) are in the list their set 1 third slot opens.
        /// </summary>
        [Fact]
        public void TheThirdSlotListsTheMagesFireAndTheHuntersBolts()
        {
            foreach (int startingClass in new[] { ClassCatalog.CLASS_MAGE, ClassCatalog.CLASS_HUNTER })
            {
                TestGame.NewHeroPlaying();
                Player p = PlayerMgr.GetMainPlayer();
                ((CreateCharacter)p.menuMgr.menuLevel[3]).startingClass = startingClass;
                NewGameManager.NewGame(p);
                Character hero = CharMgr.character[p.charIdx];
                try
                {
                    TestGame.Frame(Keys.Escape);
                    TestGame.Frame();
                    p.playerInv.selItem = 6;
                    p.keyQueueAccept = true;
                    TestGame.Frame();
                    Assert.Contains(hero.equipment.loadout[0, 2].invIdx, p.playerInv.invPicker.GetItemList());
                }
                finally { TestGame.EndPlay(); }
            }
        }

        /// <summary>
        /// In enhanced mode the poison share of a poison-split weapon (flag 3) that weighs
        /// vitality and not agility stays the same whatever the hero's agility.
        /// </summary>
        [Fact]
        public void PoisonWeaponWithNoAgilityWeightIgnoresAgility()
        {
            TestGame.Start();
            Player p = PlayerMgr.GetMainPlayer();
            Assert.True(ProjectTower.config.GameModeMgr.IsGameEnhanced());
            InvLoot sword = new InvLoot();
            sword.InitFromName("sword");
            LootEdit.LootDef[] loot = LootEdit.loot.LootCatalog.category[sword.category].loot;
            LootEdit.LootDef plain = loot[sword.catalogIdx];
            LootEdit.LootDef poison = new LootEdit.LootDef(plain);
            poison.flags = 3;
            poison.values = (float[])plain.values.Clone();
            poison.values[2] = 0.5f;    // vitality weight
            poison.values[3] = 0f;      // agility weight
            int agility = p.stats.stat[5];
            loot[sword.catalogIdx] = poison;
            try
            {
                p.stats.stat[5] = 10;
                float low = sword.GetScaledValue(9, p, p.stats, false, null);
                p.stats.stat[5] = 30;
                Assert.Equal(low, sword.GetScaledValue(9, p, p.stats, false, null));
            }
            finally
            {
                loot[sword.catalogIdx] = plain;
                p.stats.stat[5] = agility;
            }
        }
    }
}
