/*
 * Wraps one named audio asset from a wave bank and loads it through the content pipeline as it is
 * read. The base class stores the name and path and has empty load, play and instance methods.
 * BankWaveSong loads a Song that is played through MediaPlayer. BankWaveSoundEffect loads a
 * SoundEffect that can be played directly or turned into an instance. Content names come from
 * LoadPath, prefixed with sfx/.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using Microsoft.Xna.Framework.Graphics;
using LootEdit;
using ProjectTower.gamestate;
using System.IO;
using System.Xml.Serialization;
using ProjectTower.config;
using Microsoft.Xna.Framework.Audio;
using DialogEdit.glyphrender;
using DialogEdit.dialog;
using Microsoft.Xna.Framework.Media;
using Steamworks;
using AudioEdit.sfx;

namespace AudioEdit.sfx
{
    public class BankWave
    {
        public string name;
        public string path;
        public BankWave()
        {
            this.name = "";
            this.path = "";
        }
        
        public void Read(BinaryReader reader, ContentManager Content)
        {
            name = reader.ReadString();
            path = reader.ReadString();
            // Loads at read time, so the ContentManager must be ready before the sound data is
            // read.
            LoadContent(Content, path);
        }

        /// <summary>
        /// Converts backslashes to forward slashes and drops the last four characters, such as a
        /// ".wav" extension; "ui\click.wav" becomes "ui/click".
        /// </summary>
        public static string LoadPath(string path)
        {
            string tPath = path.Replace('\\', '/');
            tPath = tPath.Substring(0, tPath.Length - 4);
            return tPath;
        }

        public virtual void LoadContent(ContentManager Content, string tPath)
        {

        }

        internal virtual void Play(float volume, float pitch, float pan)
        {
        }

        internal virtual SoundEffectInstance GetInstance()
        {
            return null;
        }
    }

    public class BankWaveSong : BankWave
    {
        public Song song;

        public override void LoadContent(ContentManager Content, string path)
        {
            song = Content.Load<Song>("sfx/" + BankWave.LoadPath(path));
            base.LoadContent(Content, path);            
        }

        public BankWaveSong() : base() { }
        /// <summary>
        /// MediaPlayer plays one song at a time; volume, pitch and pan are not used here.
        /// </summary>
        internal override void Play(float volume, float pitch, float pan) { MediaPlayer.Play(song); }
    }

    public class BankWaveSoundEffect : BankWave
    {
        public SoundEffect effect;

        public BankWaveSoundEffect() : base() { }

        public override void LoadContent(ContentManager Content, string path)
        {
            effect = Content.Load<SoundEffect>("sfx/" + BankWave.LoadPath(path));
            base.LoadContent(Content, path);
        }
        internal override void Play(float volume, float pitch, float pan) 
        {
            // Failures are written to the game console and not rethrown, so a bad asset only
            // silences this sound.
            try { effect.Play(volume, pitch, pan); }
            catch (Exception e)
            {
                GameConsole.WriteLine("*** Can't get sound effect instance: " + name + " ***");
                GameConsole.WriteLine(e.ToString());
            }
        }

        internal override SoundEffectInstance GetInstance()
        {
            // Returns null after logging when the instance can't be created.
            try { return effect.CreateInstance(); }
            catch(Exception e)
            {
                GameConsole.WriteLine("*** Can't get sound effect instance: " + name + " ***");
                GameConsole.WriteLine(e.ToString());
            }
            return null;
        }
    }
}
