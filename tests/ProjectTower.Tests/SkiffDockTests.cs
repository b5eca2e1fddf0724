using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.map;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class SkiffDockTests
    {
        /// <summary>
        /// A new hero walks from the foot of the shore's ladder onto the boatman's docked skiff and
        /// on to the chest, off the skiff's end into the pool and jumping onto the dock wherever its
        /// face stops him: he stands on the shore's floor again, not at a height the rocking skiff
        /// gave him.
        /// </summary>
        [Fact]
        public void HeroOffTheDockedSkiffStandsOnTheFloor()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(140f, 14848f);
                hero.GetPlayer().camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();
                bool rode = false;
                float pX = 0f;
                for (int i = 0; i < 400 && hero.loc.X < 1150f; i++)
                {
                    bool stopped = rode && hero.platform == -1 && hero.loc.X == pX;
                    pX = hero.loc.X;
                    // the new hero rises from prayer first
                    TestGame.Frame(i < 60 ? new Keys[0] : stopped ? new[] { Keys.D, Keys.Space } : new[] { Keys.D });
                    MapMgr.Update();   // the skiff rocks there, as GameUpdate runs it
                    rode |= hero.platform > -1;
                }
                Assert.True(rode);
                Assert.True(hero.loc.X >= 1150f);
                Assert.Equal(Character.STATE_GROUND, hero.state);
                Assert.Equal(14848f, hero.loc.Y);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
