/*
 * Holds one named wave bank and reads its waves, loading each asset as it goes. A bank titled
 * "music" gets Song-backed waves and any other title gets SoundEffect-backed ones, so the title
 * must be read before the entries.
 */
using LootEdit;
using ProjectTower;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;

using System.IO;

namespace AudioEdit.sfx
{
    public class MgrWaveBank
    {
        public string title;
        public BankWave[] bankWave;


        public MgrWaveBank()
        {
            this.title = "";
        }
        
        internal void Read(BinaryReader reader, Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            title = reader.ReadString();
            int length = reader.ReadInt32();
            bankWave = new BankWave[length];
            for (int i = 0; i < length; ++i)
            {
                if (title == "music")
                {
                    BankWaveSong song = new BankWaveSong();
                    song.Read(reader, Content);
                    bankWave[i] = song;
                }
                else
                {
                    BankWaveSoundEffect waveSnd = new BankWaveSoundEffect();
                    waveSnd.Read(reader, Content);
                    bankWave[i] = waveSnd;
                }
            }

        }
    }
}
