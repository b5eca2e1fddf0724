using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.map.entities;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class BoatTests
    {
        /// <summary>
        /// One playing frame with the map's update after the characters', as GameUpdate runs them:
        /// the skiffs move there.
        /// </summary>
        static void Frame(params Keys[] keys)
        {
            TestGame.Frame(keys);
            MapMgr.Update();
        }

        /// <summary>
        /// Walks the hero with the key until he stands on a skiff near the boatman, asks the
        /// boatman, takes the first option and waits until the crossing sets him down at landing, on
        /// the ground.
        /// </summary>
        static void Sail(Character hero, Keys walk, Func<Character, bool> byBoatman, int skiffType, Vector2 landing)
        {
            Player p = hero.GetPlayer();
            Vector2 from = hero.loc;
            for (int i = 0; i < 240 && (hero.platform == -1 || !byBoatman(hero)); i++)
                Frame(walk);
            Assert.Equal(skiffType, MapMgr.entityMgr.platform[hero.platform].type);
            Frame();
            Frame(Keys.C);
            Assert.True(p.dialog.active);
            for (int i = 0; i < 2000 && Vector2.Distance(hero.loc, from) < 5000f; i++)
                Frame(i % 10 == 0 && p.dialog.active ? new[] { Keys.Space } : new Keys[0]);
            Assert.Equal(landing, hero.loc);
            Assert.Equal(-1, hero.platform);
            Frame();
            Assert.Equal(Character.STATE_GROUND, hero.state);
        }

        /// <summary>
        /// A hero who drops into the west pool lands on the boatman's skiff, asks to sail east and
        /// is set down on the ground of the east shore at the crossing's fixed spot; there he walks
        /// onto the other boatman's skiff, which sails him west, to the ground of the pocket by the
        /// ladder under the shore.
        /// </summary>
        [Fact]
        public void HeroSailsEastAndBackWest()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(300f, 14848f);
                hero.GetPlayer().camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();   // the boatman waits in reserve until the camera nears
                for (int i = 0; i < 60; i++)
                    Frame();   // the new hero rises from prayer first
                Sail(hero, Keys.A, h => h.loc.X < 190f, Platform.TYPE_SKIFF_LEFT, new Vector2(99384f, 14848f));

                for (int i = 0; i < 120 && hero.loc.X < 99700f; i++)
                    Frame(Keys.D);   // onto the east skiff, past the boatman: he turns back to him
                Sail(hero, Keys.A, h => h.face == Character.FACE_LEFT && h.loc.X < 99720f, Platform.TYPE_SKIFF_RIGHT, new Vector2(1933f, 28896f));
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A hero on the floor by the ladder, not on the skiff, asks the boatman to sail east: the
        /// dialog just closes and no skiff sails.
        /// </summary>
        [Fact]
        public void AskingFromTheDockSailsNothing()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                Player p = hero.GetPlayer();
                hero.loc = new Vector2(150f, 14848f);
                p.camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();
                for (int i = 0; i < 60; i++)
                    Frame();
                Frame(Keys.A);   // turns to the boatman
                Frame();
                Frame(Keys.C);
                Assert.True(p.dialog.active);
                for (int i = 0; i < 200 && p.dialog.active; i++)
                    Frame(i % 10 == 0 ? new[] { Keys.Space } : new Keys[0]);
                Assert.False(p.dialog.active);
                Assert.Equal(-1, hero.platform);
                Assert.False(MapMgr.entityMgr.platform[0].active);
                Assert.Equal(14848f, hero.loc.Y);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
