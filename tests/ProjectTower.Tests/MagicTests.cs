using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.character.trigs.activators;
using ProjectTower.gamestate;
using ProjectTower.menu.levels;
using ProjectTower.particles;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class MagicTests
    {
        /// <summary>
        /// The shipped elemental incantation (type 1) that buffs the weapon, equipped by a new
        /// Mage and cast with the use key: the hero chants, the cast script's aura spends its
        /// cost and leaves the hero's weapon buffed. God mode, which a playthrough leaves on,
        /// would wipe the cost at once.
        /// </summary>
        [Fact]
        public void ChantedIncantationBuffsTheWeaponAndSpendsItsCost()
        {
            TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            ((CreateCharacter)p.menuMgr.menuLevel[3]).startingClass = ClassCatalog.CLASS_MAGE;
            NewGameManager.NewGame(p);
            Character hero = CharMgr.character[p.charIdx];
            bool godMode = ProjectTower.debug.DebugMgr.godMode;
            ProjectTower.debug.DebugMgr.godMode = false;
            try
            {
                for (int i = 0; i < 60; i++)
                    TestGame.Frame();   // the new hero rises from prayer first
                hero.equipment.incantation[0].SetAndAddToInventory(5, "flame_weapon", hero);
                hero.equipment.selectedUseRow = 1;
                hero.equipment.selIncantation = 0;
                float capDmg = hero.spCapDmg;
                TestGame.Frame(Keys.F);
                Assert.Equal("chant", hero.anim.animName);
                bool spent = false;
                for (int i = 0; i < 120; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                    spent |= hero.spCapDmg > capDmg;
                }
                Assert.True(spent);
                Assert.Equal(CharBuffs.CHAR_BUFF_FLAME, hero.buffs.GetMagicBuff());
            }
            finally
            {
                ProjectTower.debug.DebugMgr.godMode = godMode;
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// The egg trigger throws an egg that falls to the ground and hatches a betus there.
        /// </summary>
        [Fact]
        public void ThrownEggHatchesABetus()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                int betus = MonsterCatalog.GetIdxFromString("betus");
                new CharTrigMonsters().TryTrigs(162, hero.loc + new Vector2(200, -200), 0, 1, new Vector2(1, 0), hero,
                    new xCharEdit.Character.Part(), false, MonsterCatalog.catalog[hero.monsterIdx], Vector2.One, false, -1);
                bool hatched = false;
                for (int i = 0; i < 120 && !hatched; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                    foreach (Character c in CharMgr.character)
                        hatched |= c.exists && c.monsterIdx == betus;
                }
                Assert.True(hatched);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
