/*
 * Holds one named sound bank: its sounds and the cues that choose among them, read in that order
 * from the sound data stream. Callers address cues either by index or by name. Name lookups scan
 * linearly and act on the first cue with that name. Each call hands the cue the sound manager and
 * this bank, which the cue uses to resolve and play its sounds.
 */
using LootEdit;
using ProjectTower;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;
using System.IO;

namespace AudioEdit.sfx
{
    public class MgrSoundBank
    {
        public string title;
        public BankSound[] bankSound;
        public BankCue[] bankCue;


        /// <summary>
        /// Back-reference passed to every cue call so that sounds can reach the wave banks.
        /// </summary>
        public SoundManager sndMgr;
        public MgrSoundBank(SoundManager sndMgr)
        {
            this.sndMgr = sndMgr;
            this.title = "";
        }

        public void Read(BinaryReader reader)
        {
            title = reader.ReadString();
            int length = reader.ReadInt32();
            bankSound = new BankSound[length];
            for (int i = 0; i < length; ++i)
            {
                BankSound sound = new BankSound();
                sound.Read(reader);
                bankSound[i] = sound;
            }

            length = reader.ReadInt32();
            bankCue = new BankCue[length];
            for (int i = 0; i < length; ++i)
            {
                BankCue cue = new BankCue();
                cue.Read(reader);
                bankCue[i] = cue;
            }
        }

        /// <summary>
        /// cue must be a valid index into bankCue; GetCueIdx supplies one, or -1 when the name is
        /// absent.
        /// </summary>
        internal void PlayCue(int cue)
        {
            bankCue[cue].Play(sndMgr,this);
        }

        internal int GetCueIdx(string cue)
        {
            for (int i = 0; i < bankCue.Length; ++i)
            {
                if (bankCue[i].name == cue)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Does nothing when no cue has this name.
        /// </summary>
        internal void PlayCue(string cue)
        {
            for (int i = 0; i < bankCue.Length; ++i)
            {
                if (bankCue[i].name == cue)
                {
                    bankCue[i].Play(sndMgr, this);
                    return;
                }
            }

        }

        internal Microsoft.Xna.Framework.Audio.SoundEffectInstance GetCue(string cue)
        {
            for (int i = 0; i < bankCue.Length; ++i)
            {
                if (bankCue[i].name == cue)
                {
                    return bankCue[i].GetInstance(sndMgr, this);
                }
            }
            // null when no cue has this name, or when the cue's chosen sound did not resolve to a
            // bank entry.
            return null;
        }

        internal Microsoft.Xna.Framework.Audio.SoundEffectInstance GetCue(int idx)
        {
            return bankCue[idx].GetInstance(sndMgr, this);
        }

        /// <summary>
        /// Reports on the sound picked by the cue's last Play or GetInstance call, without picking
        /// again.
        /// </summary>
        internal float GetVol(int idx)
        {
            return bankCue[idx].GetVol(sndMgr, this);
        }

        internal float GetPitch(int idx)
        {
            return bankCue[idx].GetPitch(sndMgr, this);
        }
         
        internal float GetVol(string cue)
        {
            for (int i = 0; i < bankCue.Length; ++i)
            {
                if (bankCue[i].name == cue)
                {
                    return bankCue[i].GetVol(sndMgr, this);
                }
            }
            // Returns 0 for an unknown name, the same value a cue returns for an unresolved sound.
            return 0.0f;
        }

        internal void PlayCue(string cue, float volume, float pan)
        {
            for (int i = 0; i < bankCue.Length; ++i)
            {
                if (bankCue[i].name == cue)
                {
                    bankCue[i].Play(sndMgr, this, volume, pan);
                    return;
                }
            }

        }

        /// <summary>
        /// Delegates to the cue, which returns its first sound's category, or -1 when that sound
        /// did not resolve.
        /// </summary>
        internal int GetCategory(int idx)
        {
            return bankCue[idx].GetCategory(sndMgr, this, idx);
        }
    }
}
