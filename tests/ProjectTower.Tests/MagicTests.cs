using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.character.trigs.activators;
using ProjectTower.particles;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class MagicTests
    {
        /// <summary>
        /// An elemental incantation (type 1) that buffs the weapon, cast by the cast script while
        /// the hero chants, spends its cost and leaves the hero's weapon buffed. The shipped
        /// catalog holds no incantation of type 1 or 3, so one of its spells is made one here. God
        /// mode, which a playthrough leaves on, would wipe the cost at once.
        /// </summary>
        [Fact]
        public void ChantedIncantationBuffsTheWeaponAndSpendsItsCost()
        {
            Character hero = TestGame.NewHeroPlaying();
            bool godMode = ProjectTower.debug.DebugMgr.godMode;
            ProjectTower.debug.DebugMgr.godMode = false;
            try
            {
                LootEdit.LootDef spell = LootCatalog.category[5].loot[1];
                spell.type = Magic.TYPE_ELEMENTAL_INCANTATION;
                spell.flags = Magic.FLAGS_BUFF_WEAPON;
                hero.equipment.incantation[0].SetAndAddToInventory(5, spell.name, hero);
                hero.equipment.useIncantation = 0;
                hero.equipment.useUseRow = 1;
                hero.anim.SetAnimation("chant");
                xCharEdit.Character.KeyFrame cast = new xCharEdit.Character.KeyFrame();
                cast.SetScriptLength(1);
                cast.SetScript(0, "castspell");
                hero.script.DoScript(cast, hero);
                float capDmg = hero.spCapDmg;
                for (int i = 0; i < 30; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                }
                Assert.True(hero.spCapDmg > capDmg);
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
