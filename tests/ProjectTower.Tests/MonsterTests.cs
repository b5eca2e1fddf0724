using System;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.map.pickups;
using ProjectTower.player;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class MonsterTests
    {
        /// <summary>
        /// A marauder the hero kills on the shore rolls its catalog drop with the hero's drop chance
        /// (the catalog's rate is a percentage): within a few kills one leaves its salt as a pickup.
        /// </summary>
        [Fact]
        public void MarauderKilledByTheHeroDropsItsCatalogLoot()
        {
            Character hero = TestGame.NewHeroPlaying();
            MonsterDef mDef = MonsterCatalog.catalog[MonsterCatalog.GetIdxFromString("marauder")];
            try
            {
                hero.loc = new Vector2(900f, 14848f);
                foreach (Pickup pu in MapMgr.pickupMgr.pickup) pu.exists = false;
                for (int kill = 0; kill < 20 && !Array.Exists(MapMgr.pickupMgr.pickup, pu => pu.exists); kill++)
                {
                    Character m = CharMgr.character[CharMgr.AddCharacter("marauder", new Vector2(2200f, 14848f), 0, -1, 1)];
                    m.hp = 0;
                    m.lastHitBy = hero.ID;
                    m.Aggro(false);
                    for (int i = 0; i < 600 && m.exists; i++)
                        TestGame.Frame();
                    Assert.False(m.exists);
                }
                Pickup drop = Array.Find(MapMgr.pickupMgr.pickup, pu => pu.exists);
                Assert.NotNull(drop);
                Assert.Equal(mDef.monsterDrop[0].dropLoot, LootCatalog.category[drop.loot[0].category].loot[drop.loot[0].catalogIdx].name);
                drop.exists = false;
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A marauder, its catalog ai a slasher, notices the hero standing in sight on the shore
        /// and fights him: within a few seconds one of its strikes has hurt him.
        /// </summary>
        [Fact]
        public void MarauderNoticesTheHeroAndStrikesHim()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(1950f, 14848f);
                Character m = CharMgr.character[CharMgr.AddCharacter("marauder", new Vector2(2250f, 14848f), Character.FACE_LEFT, -1, 1)];
                float hp = hero.hp;
                for (int i = 0; i < 1200 && hero.hp >= hp; i++)
                {
                    TestGame.Frame();
                    ProjectTower.particles.ParticleManager.UpdateParticles();   // the strikes land as GameUpdate runs them
                }
                Assert.True(m.aggrod);
                Assert.True(hero.hp < hp);
                Assert.Equal("marauder", MonsterCatalog.catalog[CharMgr.character[hero.lastHitBy].monsterIdx].name);
                m.exists = false;
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A monster warping to the hero at the map's left edge tries columns on either side of
        /// him; those left of the map are passed over, and it lands on the map or stays put.
        /// </summary>
        [Fact]
        public void MonsterWarpingToTheHeroAtTheMapEdgeStaysOnTheMap()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(96f, 14848f);
                Character m = CharMgr.character[CharMgr.AddCharacter("marauder", new Vector2(900f, 14848f), Character.FACE_LEFT, -1, 1)];
                m.charAI.targetIdx = hero.ID;
                for (int i = 0; i < 20; i++)
                {
                    m.update.Warp();
                    Assert.InRange(m.loc.X, 0f, MapMgr.map.xUnits * 64f);
                }
                m.exists = false;
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
