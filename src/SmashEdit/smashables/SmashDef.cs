/*
 * Describes a smashable object: a name, an image index, a size and up to 32 spawn entries, each
 * placing and launching something when the object breaks. SmashDef.Read and Write handle the
 * binary record, and each calls SmashSpawn.Read or Write for the first totalSpawns slots only. The
 * spawn array always has TOTAL_SPAWNS slots, and totalSpawns says how many of them are in use.
 * CopyFrom copies every field and all 32 slots into an existing instance, and Draw renders the
 * object's image cell with a squash from a hit value.
 */
using Microsoft.Xna.Framework;
using SheetEdit.TextureSheet;
using System.IO;

namespace SmashEdit.smashables
{
    public class SmashDef
    {
        public string name;
        public int image;
        public Vector2 size;
        /// <summary>
        /// Read and Write need totalSpawns to be no greater than this; a larger count makes the
        /// spawn indexing throw.
        /// </summary>
        public const int TOTAL_SPAWNS = 32;
        public SmashSpawn[] spawn;
        public int totalSpawns;

        public SmashDef()
        {
            spawn = new SmashSpawn[TOTAL_SPAWNS];

            for (int i = 0; i < spawn.Length; i++)
            {
                // SmashSpawn is a struct, so the array elements already exist, and only their
                // count needs a default; 1 matches the lower bound Read enforces.
                spawn[i].count = 1;
            }
        }

        public void CopyFrom(SmashDef other)
        {
            name = other.name;
            image = other.image;
            size = other.size;
            totalSpawns = other.totalSpawns;

            // All slots are copied, not just the first totalSpawns. Calling CopyFrom on the array
            // element changes that element in place, because it is not a copy held in a local.
            for (int i = 0; i < spawn.Length; i++)
            {
                spawn[i].CopyFrom(other.spawn[i]);
            }
        }

        /// <summary>
        /// Value type holding one spawn's position and trajectory, each with a range, plus a type
        /// code, an idx, a count and a rotation.
        /// </summary>
        public struct SmashSpawn
        {
            public Vector2 loc;
            public Vector2 locRange;
            public Vector2 traj;
            public Vector2 trajRange;

            public const int TYPE_SMASHBIT = 0;
            public const int TYPE_SMOKE = 1;
            public const int TYPE_CANDLE = 2;
            public const int TYPE_FIREPLACE = 3;
            public const int TYPE_DUST = 4;
            public const int TYPE_WOOD_SND = 5;
            public const int TYPE_POTTERY_SND = 6;
            public const int TYPE_STONE_SND = 7;
            public const int TYPE_METAL_SND = 8;

            public const int PARTICLE_IDX_NORMAL = 0;
            public const int PARTICLE_IDX_10HP = 1;
            public const int PARTICLE_IDX_20HP = 2;
            public const int PARTICLE_IDX_90HP = 3;

            public int type;
            public int idx;
            public int count;

            public float rotation;

            /// <summary>
            /// Writes 8 floats, then 3 ints, then 1 float, which is 48 bytes per spawn; Read must
            /// use the same order.
            /// </summary>
            public void Write(BinaryWriter writer)
            {
                writer.Write(loc.X);
                writer.Write(loc.Y);
                writer.Write(locRange.X);
                writer.Write(locRange.Y);
                writer.Write(traj.X);
                writer.Write(traj.Y);
                writer.Write(trajRange.X);
                writer.Write(trajRange.Y);
                writer.Write(type);
                writer.Write(idx);
                writer.Write(count);
                writer.Write(rotation);
            }

            public void Read(BinaryReader reader)
            {
                loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                locRange = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                traj = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                trajRange = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                type = reader.ReadInt32();
                idx = reader.ReadInt32();
                count = reader.ReadInt32();

                // A stored count of 0 or -3 is read back as 1.
                if (count < 1)
                {
                    count = 1;
                }

                rotation = reader.ReadSingle();
            }

            internal void CopyFrom(SmashSpawn smashSpawn)
            {
                loc = smashSpawn.loc;
                locRange = smashSpawn.locRange;
                traj = smashSpawn.traj;
                trajRange = smashSpawn.trajRange;
                type = smashSpawn.type;
                idx = smashSpawn.idx;
                count = smashSpawn.count;
                rotation = smashSpawn.rotation;
            }
        }

        public void Draw(Vector2 loc, float scale, XTexture xtex, float hitFrame, float brite)
        {
            // The cell is image modulo 64, so an image of 70 draws cell 6. With hitFrame 0.4 the
            // scale vector is (1.2, 0.8) times scale. The same brite value fills three arguments.
            xtex.Draw(loc,
                               image % 64,
                               new Vector2(1.0f + hitFrame * 0.5f, 1.0f - hitFrame * 0.5f) * scale,
                               0,
                               brite,
                               brite,
                               brite,
                               1);
        }

        /// <summary>
        /// The record is a length-prefixed name string, an Int32 image, two floats for size, an
        /// Int32 totalSpawns, and then that many 48-byte spawns.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(image);
            writer.Write(size.X);
            writer.Write(size.Y);

            writer.Write(totalSpawns);

            for (int i = 0; i < totalSpawns; i++)
            {
                spawn[i].Write(writer);
            }
        }

        /// <summary>
        /// Mirrors Write. Slots from totalSpawns onward keep whatever values they held before.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            image = reader.ReadInt32();
            size = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            totalSpawns = reader.ReadInt32();

            for (int i = 0; i < totalSpawns; i++)
            {
                spawn[i].Read(reader);
            }
        }
    }
}
