/*
 * Root of the audio data: it reads every sound bank and then every wave bank from one binary
 * stream and keeps both arrays. Sound banks get a reference back to this manager. Their sounds
 * find waves in waveBank by title only when first played, so reading the sound banks before the
 * wave banks works. Lookups by bank title are linear.
 */
using Microsoft.Xna.Framework;
using System.IO;
using ProjectTower.config;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using AudioEdit.sfx;


namespace AudioEdit.sfx
{
    public class SoundManager
    {       
        public MgrSoundBank[] soundBank;
        public MgrWaveBank[] waveBank;


        public SoundManager() { }
        public void Read(BinaryReader reader, ContentManager Content)
        {
            int length = reader.ReadInt32();
            soundBank = new MgrSoundBank[length];
            for (int i = 0; i < length; ++i)
            {
                MgrSoundBank sndBank = new MgrSoundBank(this);
                sndBank.Read(reader);
                soundBank[i] = sndBank;

            }

            length = reader.ReadInt32();
            waveBank = new MgrWaveBank[length];
            for (int i = 0; i < length; ++i)
            {
                MgrWaveBank sndBank = new MgrWaveBank();
                sndBank.Read(reader, Content);
                waveBank[i] = sndBank;
            }


        }

        internal void PlaySnd(string bank, string cue)
        {
            for (int i = 0; i < soundBank.Length; ++i)
            {
                if (soundBank[i].title == bank)
                {
                    // Plays every cue with this name in every bank with this title, not just the
                    // first match.
                    for(int k =0;k<soundBank[i].bankCue.Length;++k)
                    {
                        if (soundBank[i].bankCue[k].name == cue)
                        {
                            soundBank[i].bankCue[k].Play(this, soundBank[i]);
                        }
                    }
                }
            }
        }
        public MgrSoundBank GetSoundBank(string name)
        {
            for (int i = 0; i < soundBank.Length; ++i)
            {
                if (soundBank[i].title == name)
                    return soundBank[i];
            }
            // null when no bank has this title.
            return null;
        }

        internal void Read(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
           
            // Opens the fixed data file relative to the working directory and closes it after the
            // whole read.
            BinaryReader reader = new BinaryReader(File.Open("audio/sfx/data/sfx.zxp", FileMode.Open, FileAccess.Read));
            this.Read(reader, Content);
            reader.Close();
        }
    }
}
