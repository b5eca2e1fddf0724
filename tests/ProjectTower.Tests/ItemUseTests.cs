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
    /// Using, throwing and casting from the keys, through the hero's definition, its triggers and
    /// the shipped catalog.
    /// </summary>
    [Collection("Game")]
    public class ItemUseTests
    {
        static Character NewHero(int startingClass)
        {
            TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            ((CreateCharacter)p.menuMgr.menuLevel[3]).startingClass = startingClass;
            NewGameManager.NewGame(p);
            Character c = CharMgr.character[p.charIdx];
            Frames(60);   // the new hero rises from prayer first
            c.stamina = c.stats.GetMaxSP();
            return c;
        }

        /// <summary>
        /// Playing frames with the particles moving too, as GameUpdate runs them.
        /// </summary>
        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                TestGame.Frame();
                ParticleManager.UpdateParticles();
            }
        }

        static int Count(int type, int flags)
        {
            int n = 0;
            foreach (ParticleManager.ParticleList list in ParticleManager.particleList)
                foreach (Particle p in list.particle)
                    if (p.exists && p.type == type && (flags < 0 || p.flags == flags))
                        n++;
            return n;
        }

        static int Stack(Player p, string name)
        {
            foreach (InvLoot l in p.playerInv.inventory)
                if (l != null && l.name == name)
                    return l.count;
            return 0;
        }

        /// <summary>
        /// The hunter's offhand key plays the crossbow animation, whose arrow part shoots a bolt
        /// and spends one from the loadout.
        /// </summary>
        [Fact]
        public void TheHuntersCrossbowShootsABolt()
        {
            Character c = NewHero(ClassCatalog.CLASS_HUNTER);
            Player p = c.GetPlayer();
            try
            {
                int bolts = Stack(p, "bolt");
                TestGame.Frame(Keys.LeftControl);
                Frames(40);
                Assert.Equal(bolts - 1, Stack(p, "bolt"));
                Assert.Equal(1, Count(117, -1));
            }
            finally { TestGame.EndPlay(); }
        }

        /// <summary>
        /// F on the thief's throwing daggers plays the throw: its item throw part launches a
        /// poison dagger and spends one.
        /// </summary>
        [Fact]
        public void AThrowingDaggerFlies()
        {
            Character c = NewHero(ClassCatalog.CLASS_THIEF);
            Player p = c.GetPlayer();
            try
            {
                c.equipment.selConsumable = 1;
                int daggers = Stack(p, "throw_p_dagger");
                TestGame.Frame(Keys.F);
                Frames(40);
                Assert.Equal(daggers - 1, Stack(p, "throw_p_dagger"));
                Assert.Equal(1, Count(61, LootEdit.loot.Consumables.FLAG_POISON_DAGGER));
            }
            finally { TestGame.EndPlay(); }
        }

        /// <summary>
        /// A Salt Pouch used from the belt is spent and gives its salt.
        /// </summary>
        [Fact]
        public void ASaltPouchGivesSalt()
        {
            Character c = NewHero(ClassCatalog.CLASS_KNIGHT);
            Player p = c.GetPlayer();
            try
            {
                c.equipment.consumable[0].SetAndAddToInventory(4, "salt1", c, false);
                c.equipment.selConsumable = 0;
                int salt = p.salt;
                TestGame.Frame(Keys.F);
                Frames(150);
                Assert.Equal(0, Stack(p, "salt1"));
                Assert.Equal(salt + 100, p.salt);
            }
            finally { TestGame.EndPlay(); }
        }

        /// <summary>
        /// The cleric can cast its starting heal: F on the incantation row chants, and the heal
        /// aura spends its cost (seen before the cap refills).
        /// </summary>
        [Fact]
        public void TheClericCastsItsHeal()
        {
            Character c = NewHero(ClassCatalog.CLASS_CLERIC);
            try
            {
                c.equipment.selectedUseRow = 1;
                c.equipment.selIncantation = 0;
                float spCap = c.spCapDmg;
                TestGame.Frame(Keys.F);
                Assert.Equal("chant", c.anim.animName);
                bool spent = false;
                for (int i = 0; i < 120; i++)
                {
                    Frames(1);
                    spent |= c.spCapDmg > spCap;
                }
                Assert.True(spent);
            }
            finally { TestGame.EndPlay(); }
        }
    }
}
