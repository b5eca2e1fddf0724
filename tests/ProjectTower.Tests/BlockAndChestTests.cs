using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.map.pickups;
using ProjectTower.menu.levels;
using ProjectTower.particles;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class BlockAndChestTests
    {
        static void Frames(int n, params Keys[] keys)
        {
            for (int i = 0; i < n; i++)
            {
                TestGame.Frame(keys);
                ParticleManager.UpdateParticles();   // the strikes land as GameUpdate runs them
            }
        }

        /// <summary>
        /// In Enhanced, a new knight holding his shield up takes a marauder's strike on it: the
        /// block costs stamina, which stays a number and refills while he keeps blocking.
        /// </summary>
        [Fact]
        public void BlockedStrikeCostsStaminaThatRefills()
        {
            Player p = TestGame.NewHeroPlaying().GetPlayer();
            ((CreateCharacter)p.menuMgr.menuLevel[3]).startingClass = ClassCatalog.CLASS_KNIGHT;
            NewGameManager.NewGame(p);
            Character hero = CharMgr.character[p.charIdx];
            Character m = null;
            try
            {
                Assert.True(GameModeMgr.IsGameEnhanced());
                Frames(60);   // the new hero rises from prayer first
                hero.loc = new Vector2(1950f, 14848f);
                hero.face = Character.FACE_RIGHT;
                m = CharMgr.character[CharMgr.AddCharacter("marauder", new Vector2(2250f, 14848f), Character.FACE_LEFT, -1, 1)];
                for (int i = 0; i < 600 && !hero.anim.animName.EndsWith("blockabs"); i++)
                    Frames(1, Keys.LeftControl);
                Assert.EndsWith("blockabs", hero.anim.animName);
                Assert.True(hero.stamina < hero.stats.GetMaxSP());
                m.exists = false;   // no further strike while the stamina refills
                for (int i = 0; i < 600 && !(hero.stamina >= hero.stats.GetMaxSP()); i++)
                    Frames(1, Keys.LeftControl);
                Assert.False(float.IsNaN(hero.stats.GetMaxSP()));
                Assert.Equal(hero.stats.GetMaxSP(), hero.stamina);
            }
            finally
            {
                if (m != null) m.exists = false;
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// The opened shore chest stays where it stands when the hero walks into it and strikes
        /// it, and what it held drops once, on the open.
        /// </summary>
        [Fact]
        public void OpenedChestStaysAndGivesItsContentsOnce()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                TestGame.StandAtShoreChest(hero);
                TestGame.Frame(Keys.C);
                Character chest = CharMgr.character[hero.grabbing];
                float x = chest.loc.X;
                Frames(120);
                Assert.Single(Array.FindAll(MapMgr.pickupMgr.pickup, pu => pu.exists));
                foreach (Pickup pu in MapMgr.pickupMgr.pickup) pu.exists = false;

                Frames(90, Keys.A);   // walks left into it and on
                hero.loc.X = x + 90f;
                hero.face = Character.FACE_LEFT;
                for (int k = 0; k < 3; k++)
                {
                    hero.anim.SetAnimation("attack");
                    Frames(40);
                }
                Assert.True(chest.exists);
                Assert.Equal("opened", chest.anim.animName);
                Assert.Equal(x, chest.loc.X);
                Assert.DoesNotContain(MapMgr.pickupMgr.pickup, pu => pu.exists);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
