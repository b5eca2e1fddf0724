/*
 * Describes a bank sound as one or more waves, each named by a wave bank title and a wave name,
 * with a shared volume, pitch and category. Read loads these names, and SetIdx turns them into
 * positions in the sound manager's wave banks. Playback layers every resolved wave at once.
 * Resolution stops at the first name not found and leaves idxSet false, so each later Play or
 * GetInstance tries again until all waves are present.
 */
using LootEdit;
using ProjectTower;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;
using System.Collections.Generic;

using System.IO;

namespace AudioEdit.sfx
{
    public class BankSound
    {
        public string name;

        public List<string> wavBank;
        public List<string> wav;

        /// <summary>
        /// Parallel to wavBank and wav: the position of each wave's bank in sndMgr.waveBank, and of
        /// the wave inside that bank.
        /// </summary>
        public int[] wavBankIdx;
        public int[] wavIdx;

        //bank play value 
        public float volume;
        public float pitch;

        public int category;
        private bool idxSet;

        public BankSound()
        {
            this.name = "";
            this.wav = new List<string>();
            this.wavBank = new List<string>();
            this.volume = 1.0f;
            // A pitch of 0 means no shift for XNA's SoundEffect.Play, whose pitch argument runs
            // from -1 to 1.
            this.pitch = 0.0f;
        }

        public void SetIdx(SoundManager sndMgr)
        {
            this.wavBankIdx = new int[wavBank.Count];
            this.wavIdx = new int[wav.Count];
            // Set before the loop and cleared on any lookup miss, so only a full pass leaves it
            // true.
            idxSet = true;

            for (int i = 0; i < wavBankIdx.Length; ++i)
            {
                this.wavBankIdx[i] = -1;
                this.wavIdx[i] = -1;

                

                int j;
                for (j = 0; j < sndMgr.waveBank.Length; ++j)
                {
                    if (sndMgr.waveBank[j].title == wavBank[i])
                    {
                        wavBankIdx[i] = j;
                        break;
                    }
                }
                if (wavBankIdx[i] == -1)//assets not loaded yet
                {
                    idxSet = false;
                    return;
                }
                MgrWaveBank tWBank = sndMgr.waveBank[wavBankIdx[i]];

                for (int k = 0; k < tWBank.bankWave.Length; ++k)
                {
                    if (tWBank.bankWave[k].name == wav[i])
                    {
                        wavIdx[i] = k;
                        break;
                    }
                }

                if (wavIdx[i] == -1)//assets not loaded yet
                {
                    idxSet = false;
                    return;
                }
            }
        }


        public void Play(SoundManager sndMgr)
        {
            this.Play(sndMgr, 1.0f, 0.0f);
        }

        public void Play(SoundManager sndMgr, float playVolume, float playPan)
        {
            if (!idxSet)
                SetIdx(sndMgr);
            if (wavIdx != null && wavBankIdx != null)
            {
                // Scales the caller's volume by the sfx setting over ten, then by this sound's own
                // volume; playVolume 1, sfx 10 and volume 0.5 give 0.5.
                playVolume *= (ProjectTower.config.ConfigMgr.sfx /10.0f);
                // Plays every resolved wave, so a sound with several waves is heard as layered
                // waves.
                for (int i = 0; i < wavIdx.Length; ++i)
                {
                        if (wavBankIdx[i] > -1 && wavIdx[i] > -1)
                    {
                        sndMgr.waveBank[wavBankIdx[i]].bankWave[wavIdx[i]].Play(volume*playVolume,pitch,playPan);
                    }
                }
            }
        }

        public Microsoft.Xna.Framework.Audio.SoundEffectInstance GetInstance(SoundManager sndMgr)
        {
            if (!idxSet)
                SetIdx(sndMgr);
            if (wavIdx != null && wavBankIdx != null)
            {
                for (int i = 0; i < wavIdx.Length; ++i)
                {
                    // Returns an instance for the first resolvable wave only; later waves are
                    // skipped.
                    if (wavBankIdx[i] > -1 && wavIdx[i] > -1)
                    {
                        Microsoft.Xna.Framework.Audio.SoundEffectInstance instance = sndMgr.waveBank[wavBankIdx[i]].bankWave[wavIdx[i]].GetInstance();
                        
                        if (instance == null) return null;

                        // Only the sound's own volume is applied to the instance here.
                        instance.Volume = volume;
                            
                      
                        return instance;
                    }
                }
            }
            return null;
        }

        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            // Record layout: name, an Int32 count, count pairs of wave name then wave bank title,
            // then volume, pitch and an Int32 category.
            int length = reader.ReadInt32();
            wav = new List<string>();
            wavBank = new List<string>();
            for (int i = 0; i < length; ++i)
            {
                wav.Add(reader.ReadString());
                wavBank.Add(reader.ReadString());
            }
            volume = reader.ReadSingle();
            pitch = reader.ReadSingle();    
            category = reader.ReadInt32();
        }
    }
}
