/*
 * Holds a named cue that picks one of several sound names and plays it from the owning sound bank.
 * Read loads the name and its list of sound names. The first call to any query or play method
 * resolves each name to a position in the bank's sound array, with -1 for names not found. Play
 * and GetInstance choose an entry at random and store it in selSnd, so GetVol and GetPitch report
 * on the entry chosen by the latest pick.
 */
using LootEdit;
using ProjectTower;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;
using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;

namespace AudioEdit.sfx
{
    public class BankCue
    {
        public string name;
        public List<string> bankSnd;
        /// <summary>
        /// Parallel to bankSnd: the position of each sound in the bank's bankSound array, or -1
        /// when the name is not there; SetIdx fills it.
        /// </summary>
        public int[] bankSndIdx;
        bool idxSet;

        /// <summary>
        /// Index into bankSnd of the last picked entry; GetVol and GetPitch read it without picking
        /// again.
        /// </summary>
        public int selSnd;
        public BankCue()
        {
            bankSnd = new List<string>();
        }

        public void Read(BinaryReader reader)
        {

            name = reader.ReadString();
            bankSnd = new List<string>();
            
            // Record layout: the name string, an Int32 count, then that many sound name strings.
            int length = reader.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                bankSnd.Add(reader.ReadString());
            }
        }

        internal void SetIdx(SoundManager sndMgr, MgrSoundBank sndBank)
        {
            bankSndIdx = new int[bankSnd.Count];


            for (int i = 0; i < bankSnd.Count; ++i)
            {                
                bankSndIdx[i] = -1;
                // Scans the whole bank without breaking, so when names repeat the last match wins.
                for (int j = 0; j < sndBank.bankSound.Length; ++j)
                {
                    if (sndBank.bankSound[j].name == bankSnd[i])
                    {
                        bankSndIdx[i] = j;
                    }
                }
            }
            idxSet = true;
        }

        internal void Play(SoundManager sndMgr, MgrSoundBank sndBank)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);

            // With one entry the pick is fixed at 0 and no random number is drawn; with more, an
            // index is drawn through Rand.GetRandomInt.
            selSnd = (bankSnd.Count> 1) ? ProjectTower.Rand.GetRandomInt(0, bankSnd.Count):0;
            if (bankSndIdx[selSnd] > -1)
            {
                
                sndBank.bankSound[bankSndIdx[selSnd]].Play(sndMgr);
            }
        }

        internal float GetVol(SoundManager sndMgr, MgrSoundBank sndBank)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);
            
            if (bankSndIdx[selSnd] > -1)
            {
                // Scales the sound's volume by the sfx setting over ten; a volume of 0.8 with sfx
                // 5 gives 0.4.
                return sndBank.bankSound[bankSndIdx[selSnd]].volume*(ProjectTower.config.ConfigMgr.sfx/10.0f);
            }
            return 0.0f;
        }

        internal float GetPitch(SoundManager sndMgr, MgrSoundBank sndBank)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);

            if (bankSndIdx[selSnd] > -1)
            {
                return sndBank.bankSound[bankSndIdx[selSnd]].pitch;
            }
            return 0.0f;
        }

        internal Microsoft.Xna.Framework.Audio.SoundEffectInstance GetInstance(SoundManager sndMgr, MgrSoundBank sndBank)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);

            selSnd = ProjectTower.Rand.GetRandomInt(0, bankSnd.Count);
            if (bankSndIdx[selSnd] > -1)
            {
                return sndBank.bankSound[bankSndIdx[selSnd]].GetInstance(sndMgr);
            }
            return null;
        }

        internal void Play(SoundManager sndMgr, MgrSoundBank sndBank, float volume, float pan)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);

            selSnd = ProjectTower.Rand.GetRandomInt(0,bankSnd.Count);

            if (bankSndIdx[selSnd] > -1)
            {                
                sndBank.bankSound[bankSndIdx[selSnd]].Play(sndMgr,volume,pan);
            }
        }

        internal int GetCategory(SoundManager sndMgr, MgrSoundBank sndBank, int idx)
        {
            if (!idxSet)
                SetIdx(sndMgr, sndBank);

            // Reports the category of the first sound in the cue, whatever was picked last; the
            // idx argument is not read.
            if (bankSndIdx[0] > -1)
            {
                return sndBank.bankSound[bankSndIdx[0]].category;
            }
            return -1;
        }
    }
}
