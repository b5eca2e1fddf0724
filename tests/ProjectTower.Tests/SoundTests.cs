using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using AudioEdit.sfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using ProjectTower.gamestate;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class SoundTests
    {
        /// <summary>
        /// The names the code plays by literal, gathered from the source: sfx cues (PlaySnd,
        /// Play3DSound and the rate-limited ambient sounds Sound.Init sets up) and music tracks.
        /// </summary>
        static List<string> Named(string pattern)
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "ProjectTower.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            List<string> names = new List<string>();
            foreach (string f in Directory.GetFiles(Path.Combine(dir, "src"), "*.cs", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(f), pattern))
                    if (!names.Contains(m.Groups[1].Value)) names.Add(m.Groups[1].Value);
            return names;
        }

        [Fact]
        public void ShippedBanksHoldEveryCueTheCodeNames()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SoundManager sndMgr = new SoundManager();
            sndMgr.Read(new ContentManager(new GameServiceContainer(), "Content"));
            MgrSoundBank sfx = sndMgr.GetSoundBank("sfx");
            Assert.NotNull(sndMgr.GetSoundBank("vox"));
            MgrSoundBank music = sndMgr.GetSoundBank("music");

            List<string> cues = Named("\\b(?:PlaySnd|Play3DSound)\\(\\s*\"([^\"]+)\"");
            cues.AddRange(Named("spres\\[[^\\]]+\\]\\.Init\\(\"([^\"]+)\""));
            Assert.NotEmpty(cues);
            foreach (string cue in cues)
            {
                int idx = sfx.GetCueIdx(cue);
                Assert.True(idx > -1, "sfx cue " + cue);
                // The cue reaches a loaded wave through its sound.
                SoundEffectInstance instance = sfx.GetCue(idx);
                Assert.NotNull(instance);
                instance.Dispose();
            }

            List<string> tracks = Named("new Track\\(\"([^\"]+)\"");
            Assert.Equal(audio.Music.TOTAL_TRACKS, tracks.Count);
            foreach (string track in tracks)
                Assert.True(music.GetCueIdx(track) > -1, "music cue " + track);
        }

        /// <summary>
        /// In the game (state 1), once a minute of ambient time has passed, Music.Update picks an
        /// ambient track and starts it through MediaPlayer from the shipped music bank.
        /// </summary>
        [Fact]
        public void AmbientMusicStartsInGame()
        {
            TestGame.Start();
            int state = GameStateManager.gameState;
            float ambient = audio.Music.ambientFrame;
            try
            {
                GameStateManager.gameState = 1;
                audio.Music.ambientFrame = 61;
                audio.Music.Update(0.016f, 0.016f);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
            finally
            {
                MediaPlayer.Stop();
                GameStateManager.gameState = state;
                audio.Music.ambientFrame = ambient;
            }
        }
    }
}
