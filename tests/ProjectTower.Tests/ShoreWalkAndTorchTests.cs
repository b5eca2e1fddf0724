using LootEdit.loot;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class ShoreWalkAndTorchTests
    {
        /// <summary>
        /// A hero back on the shore (where a new hero respawns) walks to the chest without the
        /// ship captain's talk, which holds any hero who stands by him, stopping the walk.
        /// </summary>
        [Fact]
        public void ShoreWalkToTheChestIsNotHeldByTheCaptain()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                Player p = hero.GetPlayer();
                hero.loc = p.respawnLoc;
                p.camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();   // the shore's characters wait in reserve until the camera nears
                for (int i = 0; i < 60; i++)
                    TestGame.Frame();   // the new hero rises from prayer first
                for (int i = 0; i < 120 && hero.loc.X < 1150f; i++)
                    TestGame.Frame(Keys.D);
                Assert.False(p.dialog.active);
                Assert.True(hero.loc.X >= 1150f);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A raised torch burns: drawn in the hero's hand it lights, which the HUD's torch slot
        /// shows.
        /// </summary>
        [Fact]
        public void RaisedTorchIsLitWhenDrawn()
        {
            Character c = TestGame.NewHeroPlaying();
            try
            {
                for (int i = 0; i < 60; i++)
                    TestGame.Frame();
                InvLoot torches = new InvLoot();
                torches.InitFromName("torches");
                c.GetPlayer().playerInv.Add(torches, true, 3);
                for (int i = 0; i < 40; i++)
                    TestGame.Frame(Keys.R);
                SpriteTools.BeginAlpha();
                try
                {
                    CharMgr.Draw();
                }
                finally
                {
                    SpriteTools.End();
                }
                Assert.True(c.draw.charTorch != null && c.draw.charTorch.active);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
