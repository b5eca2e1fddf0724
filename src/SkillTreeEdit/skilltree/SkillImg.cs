using System.IO;
using Microsoft.Xna.Framework;

namespace SkillTreeEdit.skilltree
{
    /// <summary>
    /// A decorative image behind the tree: location, sheet image, scale and rotation.
    /// </summary>
    public class SkillImg
    {
        public Vector2 loc;
        public int img;
        public Vector2 scale;
        public float rotation;

        public SkillImg(BinaryReader reader)
        {
            loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            img = reader.ReadInt32();
            scale = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            rotation = reader.ReadSingle();
        }
    }
}
