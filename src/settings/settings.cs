/*
 * Holds player options and a beat-game flag, serialised to a binary stream in a fixed order. Read
 * must consume the fields in the same order Write emits them: bloodType as Int32, then
 * friendlyFire, then beatGame.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Steamworks;

namespace ProjectTower.settings
{
    public class Settings
    {
        public const int BLOODTYPE_RED = 0;
        public const int BLOODTYPE_GREEN = 1;

        public bool friendlyFire;
        public int bloodType;
        public bool beatGame;

        internal void Write(BinaryWriter writer)
        {
            writer.Write(this.bloodType);
            writer.Write(this.friendlyFire);
            writer.Write(this.beatGame);
        }

        internal void Read(BinaryReader reader)
        {
            this.bloodType = reader.ReadInt32();
            this.friendlyFire = reader.ReadBoolean();
            this.beatGame = reader.ReadBoolean();
        }

        /// <summary>
        /// Restores the defaults for the two options only; beatGame keeps its current value.
        /// </summary>
        internal void Reset()
        {
            this.friendlyFire = true;
            this.bloodType = BLOODTYPE_RED;
        }
    }
}
