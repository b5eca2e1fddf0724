using Microsoft.Xna.Framework;

namespace MapEdit.map
{
    /// <summary>
    /// One placed piece of a map layer: cell idx of the sheet named texture (textureIdx is its
    /// index in Textures.tex), drawn at loc. On layer 19 texture holds the name of the monster
    /// placed there, intFlag its mirror setting and strFlag its script lines.
    /// </summary>
    public class Seg
    {
        public Vector2 loc;
        public float rotation;
        public Vector2 scaling = new Vector2(1f, 1f);
        public string texture;
        public int textureIdx;
        public int idx;
        public int depth;
        public int intFlag;
        public string strFlag;
    }
}
