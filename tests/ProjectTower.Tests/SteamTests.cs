using System;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;
using ProjectTower.gameservices.messages;
using ProjectTower.player;
using ProjectTower.settings;
using ProjectTower.steam;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class SteamTests
    {
        /// <summary>
        /// Starts the game the way the program does and lets it load (the load starts the
        /// service); the main player is the one who writes.
        /// </summary>
        static Player Started()
        {
            TestGame.Start();
            Assert.True(SteamServiceMgr.steamInitialized);
            return PlayerMgr.GetMainPlayer();
        }

        /// <summary>
        /// Hands results back through Update, as the frame loop does, until the board step is done.
        /// </summary>
        static void Pump()
        {
            for (int i = 0; i < 10 && SteamServiceMgr.leaderState.state != 0; i++)
                SteamServiceMgr.Update(0);
            Assert.Equal(0, SteamServiceMgr.leaderState.state);
        }

        [Fact]
        public void AwardedAchievementIsHeld()
        {
            Started();
            string name = Achievements.achievementName[Achievements.ACHIEVEMENT_SANCTUARY];
            Achievements.ResetAchievements();
            Assert.False(SteamServiceMgr.GetHasAchievement(name));
            Achievements.AwardAchievement(Achievements.ACHIEVEMENT_SANCTUARY, null);
            Assert.True(SteamServiceMgr.GetHasAchievement(name));
        }

        /// <summary>
        /// A message written to the area's board comes back from it into a fresh bottle pool,
        /// as in the next run of the game.
        /// </summary>
        [Fact]
        public void BottleMessageIsReadBackFromTheBoard()
        {
            Player p = Started();
            // Holds the refresh thread between its steps, so only this test's board steps run.
            SteamServiceMgr.stalled = true;
            try
            {
                // Outside any area the boards are MSG_UNKNOWN_0 and _1.
                p.zoneEnter = -2;
                string text = "try jumping " + DateTime.UtcNow.Ticks % 10000;
                Vector2 loc = new Vector2(DateTime.UtcNow.Ticks % 100000, 640);

                SteamServiceMgr.AddMessageToWrite(p, loc, text, "", true);
                Pump();

                BottleMessageMgr.Init();
                for (int i = 0; i < 2; i++)
                {
                    SteamServiceMgr.GetLeaderboard("MSG_UNKNOWN_" + i, 7);
                    Pump();
                }
                Assert.Contains(BottleMessageMgr.bottleMessage, b => b.active && b.message == text && b.loc == loc);
            }
            finally
            {
                SteamServiceMgr.stalled = false;
            }
        }

        /// <summary>
        /// Yes in the accept menu plays the hero's "bottle" animation; its trigger places the
        /// written message as a bottle on the ground in front of the hero.
        /// </summary>
        [Fact]
        public void BottleAnimationPlacesTheMessage()
        {
            Player p = Started();
            int coop = GameStateManager.coopPlayerIdx;
            NewGameManager.NewGame(p);
            GameStateManager.gameState = GameStateManager.GAME_STATE_PLAYING;
            GameStateManager.coopPlayerIdx = -1;
            ProjectTower.character.Character c = ProjectTower.character.CharMgr.character[p.charIdx];
            try
            {
                BottleMessageMgr.Init();
                c.loc = new Vector2(900f, 14848f);
                c.face = 1;
                c.anim.SetAnimation("bottle");
                for (int i = 0; i < 120 && c.anim.animName == "bottle"; i++)
                    TestGame.Frame();
                Assert.Contains(BottleMessageMgr.bottleMessage, b => b.active && b.loc.X > c.loc.X && b.loc.X < c.loc.X + 100f);
            }
            finally
            {
                GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
                GameStateManager.coopPlayerIdx = coop;
            }
        }
    }
}
