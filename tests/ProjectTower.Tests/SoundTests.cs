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

        /// <summary>Keeps the volume of each play.</summary>
        class RecordingWave : BankWave
        {
            public List<float> volumes = new List<float>();
            internal override void Play(float volume, float pitch, float pan) { volumes.Add(volume); }
        }

        /// <summary>
        /// A sound of two waves, read from a record in the bank's layout, plays each wave at the
        /// sound's volume scaled once by the sfx setting: 0.8 at sfx 5 gives 0.4 for both.
        /// </summary>
        [Fact]
        public void EveryWaveOfASoundPlaysAtTheSameVolume()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write("pair"); w.Write(2);
            w.Write("a"); w.Write("waves");
            w.Write("b"); w.Write("waves");
            w.Write(0.8f); w.Write(0.0f); w.Write(0);
            ms.Position = 0;
            BankSound sound = new BankSound();
            sound.Read(new BinaryReader(ms));

            RecordingWave a = new RecordingWave { name = "a" }, b = new RecordingWave { name = "b" };
            SoundManager sndMgr = new SoundManager();
            sndMgr.waveBank = new[] { new MgrWaveBank { title = "waves", bankWave = new BankWave[] { a, b } } };

            int sfx = config.ConfigMgr.sfx;
            try
            {
                config.ConfigMgr.sfx = 5;
                sound.Play(sndMgr);
                Assert.Equal(0.4f, Assert.Single(a.volumes), 5);
                Assert.Equal(0.4f, Assert.Single(b.volumes), 5);
            }
            finally
            {
                config.ConfigMgr.sfx = sfx;
            }
        }
    }
}
