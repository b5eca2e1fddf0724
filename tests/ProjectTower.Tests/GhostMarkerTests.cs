using System;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.gameservices.charSequence;
using ProjectTower.particles;
using ProjectTower.smash;
using ProjectTower.steam;
using ProjectTower.texturesheet;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class GhostMarkerTests
    {
        static void Pump()
        {
            for (int i = 0; i < 10 && SteamServiceMgr.leaderState.state != 0; i++)
                SteamServiceMgr.Update(0);
            Assert.Equal(0, SteamServiceMgr.leaderState.state);
        }

        /// <summary>
        /// A recorded hero's ghost, read back from the area's SEQ_ board, stands as a breakable
        /// marker (the shipped catalog's definition for a hero of no creed) where the hero stood;
        /// the ghost waits while the marker stands and plays once a strike breaks it.
        /// </summary>
        [Fact]
        public void GhostWaitsUntilItsMarkerIsBroken()
        {
            Character c = TestGame.NewHeroPlaying();
            SteamServiceMgr.stalled = true;
            Pump();
            string area = "SEQ_" + SteamServiceMgr.GetLeaderboardAreaName();
            try
            {
                for (int i = 0; i < 300; i++)
                    TestGame.Frame();
                Array.Find(CharSequenceMgr.charSequence, s => s.charRecordIdx == c.ID).Serialize();
                if (File.Exists("steamlocal/" + area + ".board"))
                    File.Delete("steamlocal/" + area + ".board");
                // Sent as the hero's death sends it, then read back as the refresh reads the board.
                SteamServiceMgr.GetLeaderboard(area, 1);
                Pump();
                CharSequenceMgr.seenSequences.Clear();
                SteamServiceMgr.GetLeaderboard(area, 3);
                Pump();

                CharSequence ghost = Array.Find(CharSequenceMgr.charSequence, s => s.phase == CharSequence.PHASE_AWAITING_PLAY);
                Assert.True(ghost.smashIdx > -1);
                Smashable marker = SmashMgr.smashable[ghost.smashIdx];
                Assert.Equal(8, marker.defIdx);
                Assert.Equal(ghost.ID, marker.seqIdx);
                // Frames drawn as the game draws the breakables fade the marker in; only then can it
                // be struck. Other tests read the sheets without their art: the start's come back.
                Textures.Init(Game1.game.Content, Game1.game.GraphicsDevice);
                for (int i = 0; i < 70; i++)
                {
                    TestGame.Frame();
                    SpriteTools.BeginAlpha();
                    SmashMgr.Draw();
                    SpriteTools.End();
                }
                Assert.Equal(CharSequence.PHASE_AWAITING_PLAY, ghost.phase);

                c.loc = new Vector2(marker.loc.X - 80f, marker.loc.Y - 4f);
                c.face = Character.FACE_RIGHT;
                c.anim.SetAnimation("attack");
                for (int i = 0; i < 60 && marker.exists; i++)
                {
                    TestGame.Frame();
                    ParticleManager.UpdateParticles();
                }
                Assert.False(marker.exists);
                TestGame.Frame();
                Assert.Equal(CharSequence.PHASE_PLAYING, ghost.phase);
            }
            finally
            {
                Pump();
                SteamServiceMgr.stalled = false;
                TestGame.EndPlay();
            }
        }
    }
}
