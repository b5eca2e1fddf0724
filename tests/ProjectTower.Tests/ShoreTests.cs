using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.smash;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class ShoreTests
    {
        /// <summary>
        /// The shore's crate, from the shipped smash catalog, comes in as the camera reaches it; a
        /// hero standing beside it swings once and the strike breaks it, its pieces flying.
        /// </summary>
        [Fact]
        public void HeroSwingBreaksTheCrate()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                hero.loc = new Vector2(1320f, 14848f);
                hero.face = Character.FACE_RIGHT;
                PlayerMgr.GetMainPlayer().camMgr.scroll = hero.loc;
                MapMgr.reserveEntities.Update();
                Smashable crate = Array.Find(SmashMgr.smashable, s => s.exists);
                Assert.NotNull(crate);
                for (int i = 0; i < 300 && hero.anim.animName == "prayout"; i++)
                    TestGame.Frame();

                hero.anim.SetAnimation("attack");
                for (int i = 0; i < 60 && crate.exists; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                }
                Assert.False(crate.exists);
                Assert.Contains(ParticleManager.particleList[1].particle, p => p.exists && p.type == 18);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A dead hero respawns and a priest drags him back (CharUpdateDeath.DraggingRevive); the
        /// game runs, drawing each frame, until the respawn countdown is over: the priest has left
        /// and the hero is free.
        /// </summary>
        [Fact]
        public void RescuePriestLeavesAfterTheRespawn()
        {
            Character hero = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            try
            {
                hero.hp = 0f;
                hero.dyingFrame = 5.5f;
                ProjectTower.gamestate.GameStateManager.uberDeadFrame = 5f;
                TestGame.Frame();
                Assert.Equal("rescued", hero.anim.animName);
                Character priest = CharMgr.character[hero.grabbedBy];

                for (int i = 0; i < 3000 && p.respawnFrame > 0f; i++)
                {
                    Game1.game.RunOneFrame();
                }
                Assert.False(priest.exists);
                Assert.Equal(-1, hero.grabbedBy);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
