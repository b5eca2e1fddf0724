using LootEdit.loot;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.menu.levels;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// A new cleric with no supplies, as the creation menu leaves one (class and supplies are
        /// otherwise rolled): a shield to block with, a blessing on belt slot 0 and heal on slot 6.
        /// </summary>
        static Character NewCleric()
        {
            Player p = TestGame.NewHeroPlaying().GetPlayer();
            CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
            cc.startingClass = ClassCatalog.CLASS_CLERIC;
            cc.startingSupplies = SuppliesCatalog.SUPPLY_NONE;
            NewGameManager.NewGame(p);
            Character c = CharMgr.character[p.charIdx];
            for (int i = 0; i < 60; i++)
                TestGame.Frame();   // the new hero rises from prayer first
            return c;
        }

        /// <summary>
        /// A walk (as a half-pushed stick leaves the hero) stops when let go; LCtrl+D while
        /// blocking steps forward, letting D go stands in the block and letting LCtrl go ends it.
        /// </summary>
        [Fact]
        public void WalkStopsAndBlockStepMovesAndEnds()
        {
            Character c = NewCleric();
            try
            {
                c.anim.SetAnimation("walk");
                TestGame.Frame();
                Assert.Equal("walkend", c.anim.animName);
                for (int i = 0; i < 60 && !c.anim.animName.EndsWith("block"); i++)
                    TestGame.Frame(Keys.LeftControl);
                float x = c.loc.X;
                for (int i = 0; i < 10; i++)
                    TestGame.Frame(Keys.LeftControl, Keys.D);
                Assert.EndsWith("blockadv", c.anim.animName);
                Assert.True(c.loc.X > x + 10f);
                TestGame.Frame(Keys.LeftControl);
                Assert.EndsWith("block", c.anim.animName);
                TestGame.Frame();
                Assert.EndsWith("blockout", c.anim.animName);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// With torches in the pack (as a pickup of them leaves it), R held through the raise puts
        /// the torch in the offhand, and R again puts it away and gives the shield back.
        /// </summary>
        [Fact]
        public void TorchKeyRaisesAndPutsAwayTheTorch()
        {
            Character c = NewCleric();
            try
            {
                InvLoot torches = new InvLoot();
                torches.InitFromName("torches");
                c.GetPlayer().playerInv.Add(torches, true, 3);
                int shield = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
                for (int i = 0; i < 40; i++)
                    TestGame.Frame(Keys.R);   // held through the raise
                int torch = System.Array.FindIndex(LootCatalog.category[0].loot, d => d.name == "torch");
                Assert.Equal(torch + 128, c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx);
                Assert.NotEqual("torch", c.anim.animName);
                TestGame.Frame();
                TestGame.Frame(Keys.R);
                Assert.Equal(shield, c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// E steps the belt's selection to the next filled slot round the 12 (consumables, then
        /// incantations): from the blessing to heal, then round to the blessing; Q steps back.
        /// </summary>
        [Fact]
        public void ItemKeysStepTheBelt()
        {
            Character c = NewCleric();
            try
            {
                Assert.Equal(0, c.equipment.selectedUseRow);
                TestGame.Frame(Keys.E);
                Assert.Equal(1, c.equipment.selectedUseRow);
                Assert.Equal(0, c.equipment.selIncantation);
                TestGame.Frame();
                TestGame.Frame(Keys.E);
                Assert.Equal(0, c.equipment.selectedUseRow);
                TestGame.Frame();
                TestGame.Frame(Keys.Q);
                Assert.Equal(1, c.equipment.selectedUseRow);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
