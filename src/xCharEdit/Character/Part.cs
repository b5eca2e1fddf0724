using Microsoft.Xna.Framework;

namespace xCharEdit.Character
{
    /// <summary>
    /// One placed piece of a frame. idx picks what is drawn: a cell of the character's sheet below
    /// 256, the weapon from 256, the offhand from 384, a trigger (Triggers id + 1000) from 1000
    /// and another character from 2000; -1 is an empty slot. location, rotation and scaling are
    /// the pose in the frame; a part with a parent also keeps its offset from that parent, and the
    /// draw* fields hold the blended pose the draw code works out each frame.
    /// </summary>
    public class Part
    {
        public int idx;
        public Vector2 location;
        public float rotation;
        public Vector2 scaling;
        public int flip;
        public int parent;

        public Vector2 parentLocOffset;
        public float parentRotationOffset;

        public Vector2 drawLoc;
        public float drawRotation;
        public Vector2 drawScale;
        public Vector2 drawParentLocOffset;
        public float drawParentRotationOffset;

        public Part()
        {
            idx = -1;
            parent = -1;
            scaling = new Vector2(1f, 1f);
            drawScale = scaling;
        }
    }
}
