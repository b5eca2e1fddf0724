using System;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.gamestate;
using ProjectTower.player;
using ProjectTower.player.debug;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class PlaythroughTests
    {
        /// <summary>
        /// In the loaded game, playthrough mode on and play back from the debug page, then the
        /// frames as Character.Update hands them on: the first step (a move far from the hero)
        /// fades, warps the hero onto its spot and moves on; the second (talk to NPC 13) waits, as
        /// no NPC is there.
        /// </summary>
        [Fact]
        public void PlaybackWarpsTheHeroThroughTheFirstStep()
        {
            TestGame.Start();
            Player p = PlayerMgr.GetMainPlayer();
            p.gamepadIdx = 0;
            Character c = CharMgr.character[0];
            c.loc = new Vector2(100, 100);
            c.platform = -1;

            DebugPlaythrough page = new DebugPlaythrough();
            page.selItem = 0;
            page.Fire(c, p);
            page.selItem = 1;
            page.Fire(c, p);
            Assert.True(DebugMgr.playthroughActive);
            Assert.True(DebugMgr.playthrough.playing);

            Game1.frameTime = 0.25f;
            for (int i = 0; i < 40; i++)
                DebugMgr.playthrough.UpdatePlay(p, c);

            Assert.Equal(1, DebugMgr.playthrough.curStep);
            Assert.Equal(DebugMgr.playthrough.sequence[0].location, c.loc);
            Assert.True(DebugMgr.playthrough.playing);

            // Playback drives the hero's input: the other tests run with it off.
            DebugMgr.playthroughActive = false;
        }
    }
}
