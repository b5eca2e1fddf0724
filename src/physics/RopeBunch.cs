/*
 * Keeps 16 small character ropes and turns each into two rotation angles. A caller drives one rope
 * by index with a target location each frame and reads back the angles.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character.physics;

namespace ProjectTower.physics
{
    public class RopeBunch
    {
        public CharRope[] charRope;
        public float[,] charRotation;
        public bool canTrig;
        /// <summary>
        /// An instance field, not a constant, read only when the constructor sizes both arrays.
        /// </summary>
        public int MAX_ROPES = 16;

        public RopeBunch()
        {
            charRope = new CharRope[this.MAX_ROPES];
            // Row idx stores rope idx's last two angles, which are returned again when canTrig is
            // false.
            charRotation = new float[this.MAX_ROPES, 2];
            for (int i = 0; i < charRope.Length; i++)
            {
                charRope[i] = new CharRope(new Vector2(), 2);
            }
        }

        /// <summary>
        /// Indices at or above the rope count return (0,0) without touching any rope.
        /// </summary>
        public Vector2 UpdateRope(int idx, Vector2 loc, float frameTime)
        {
            if (idx < charRope.Length)
            {
                // The target is the midpoint of segment 0 and loc, so the rope's head moves
                // halfway toward loc each call.
                charRope[idx].Update((charRope[idx].GetSegLocation(0) + loc) / 2f, frameTime);
                if (canTrig)
                {
                    // Subtracting π/2 (a quarter turn) offsets each angle; X comes from segments 1
                    // and 0, Y from segments 2 and 1.
                    charRotation[idx, 0] = Trig.GetAngle(charRope[idx].GetSegLocation(1), charRope[idx].GetSegLocation(0)) - 1.5707964f;
                    charRotation[idx, 1] = Trig.GetAngle(charRope[idx].GetSegLocation(2), charRope[idx].GetSegLocation(1)) - 1.5707964f;
                }
                return new Vector2(charRotation[idx, 0], charRotation[idx, 1]);
            }
            return new Vector2(0f, 0f);
        }
    }
}
