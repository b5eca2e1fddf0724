using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.menu.levels;
using ProjectTower.particles;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    /// <summary>
    /// The paladin's starting waterpot, thrown from the keys through the hero's throw animation and
    /// its item throw part.
    /// </summary>
    [Collection("Game")]
    public class WaterpotTests
    {
        static int Count(int type)
        {
            int n = 0;
            foreach (ParticleManager.ParticleList list in ParticleManager.particleList)
                foreach (Particle p in list.particle)
                    if (p.exists && p.type == type)
                        n++;
            return n;
        }

        /// <summary>
        /// F on the paladin's waterpots throws one: it is spent, flies as the Waterpot particle
        /// (64) and breaks into its water drops (65) on the ground.
        /// </summary>
        [Fact]
        public void APaladinsWaterpotFliesAndBreaks()
        {
            TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            ((CreateCharacter)p.menuMgr.menuLevel[3]).startingClass = ClassCatalog.CLASS_PALADIN;
            NewGameManager.NewGame(p);
            Character c = CharMgr.character[p.charIdx];
            try
            {
                for (int i = 0; i < 60; i++)   // the new hero rises from prayer first
                    TestGame.Frame();
                c.stamina = c.stats.GetMaxSP();
                c.equipment.selConsumable = 0;
                InvLoot pots = p.playerInv.inventory[c.equipment.consumable[0].invIdx];
                Assert.Equal("waterpot", pots.name);
                TestGame.Frame(Keys.F);
                bool flew = false, broke = false;
                for (int i = 0; i < 120 && !broke; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                    flew |= Count(64) > 0;
                    broke = flew && Count(64) == 0 && Count(65) > 0;
                }
                Assert.Equal(4, pots.count);
                Assert.True(flew);
                Assert.True(broke);
            }
            finally { TestGame.EndPlay(); }
        }
    }
}
