using System;
using Microsoft.Xna.Framework;

namespace xCharEdit.Character
{
    /// <summary>
    /// One pose of a character: its parts, in draw order.
    /// </summary>
    public class Frame
    {
        public Part[] part;
        public int parts;

        public Frame(Part[] part)
        {
            this.part = part;
            parts = part.Length;
        }

        public Part GetPart(int idx)
        {
            return part[idx];
        }

        public Part[] GetPartArray()
        {
            return part;
        }

        /// <summary>
        /// Part i blends toward the next frame only when both frames hold it and it shows the same
        /// piece in both.
        /// </summary>
        public static bool CanLerp(Frame frame, Frame nextFrame, int i)
        {
            if (frame == null || nextFrame == null) return false;
            if (i < 0 || i >= frame.part.Length || i >= nextFrame.part.Length) return false;
            return frame.part[i].idx > -1 && frame.part[i].idx == nextFrame.part[i].idx;
        }

        public static Vector2 LerpLoc(Vector2 a, Vector2 b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Turns the shorter way round, as the parent offsets do in the draw code.
        /// </summary>
        public static float LerpRotation(float a, float b, float t)
        {
            float d = b - a;
            while (d > MathHelper.Pi) d -= MathHelper.TwoPi;
            while (d < -MathHelper.Pi) d += MathHelper.TwoPi;
            return a + d * t;
        }

        public static Vector2 LerpScale(Vector2 a, Vector2 b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Places every part that has a parent from its parent's blended pose and its own blended
        /// offset, parents first. The part at index turnPartParent (if any) is first turned by
        /// turnOppAngle, so its children turn with it.
        /// </summary>
        public void UpdateAllDrawChildren(ProjectTower.character.Character c, int turnPartParent, float turnOppAngle)
        {
            if (turnPartParent > -1 && turnPartParent < part.Length)
            {
                part[turnPartParent].drawRotation += turnOppAngle;
            }
            bool[] done = new bool[part.Length];
            for (int i = 0; i < part.Length; i++)
            {
                UpdateDrawChild(i, done, 0);
            }
        }

        private void UpdateDrawChild(int i, bool[] done, int depth)
        {
            if (done[i]) return;
            done[i] = true;
            Part p = part[i];
            if (p.idx < 0 || p.parent < 0 || p.parent >= part.Length || p.parent == i || depth > part.Length) return;
            UpdateDrawChild(p.parent, done, depth + 1);
            Part par = part[p.parent];
            float cos = (float)Math.Cos(par.drawRotation);
            float sin = (float)Math.Sin(par.drawRotation);
            Vector2 o = p.drawParentLocOffset;
            p.drawLoc = par.drawLoc + new Vector2(o.X * cos - o.Y * sin, o.X * sin + o.Y * cos);
            p.drawRotation = par.drawRotation + p.drawParentRotationOffset;
        }
    }
}
