using Microsoft.Xna.Framework;
using ProjectTower.character;
using System;
using MapEdit.map;
using ProjectTower.gamestate;
namespace ProjectTower
{
	/// <summary>
	/// Static helpers for distances, angles, easing and lobbed-throw launch velocities.
	/// </summary>
	public class Trig
	{
		public static float GetDist(Vector2 v1, Vector2 v2)
		{
			return (v2 - v1).Length();
		}
        public static Vector2 GetLobVec(Vector2 orig, Vector2 goal, float speed, float lift, float gravity, float minY)
        {
            return GetLobVec(orig, goal, speed, lift, gravity, minY, null);
        }

        /// <summary>
        /// Tries 14 launch velocities, taking lift off Y each time, and steps each one 100 times at
        /// 1/60 s (about 1.67 s of flight). Without a map it returns the candidate whose path came
        /// closest to goal. With a map it returns the first one that crosses goal's X with Y below
        /// goal.Y.
        /// </summary>
        public static Vector2 GetLobVec(Vector2 orig, Vector2 goal, float speed, float lift, float gravity, float minY, Map map)
        {
            // The first guess scales the offset: (200, -50) with speed 3 gives (60, -15).
            Vector2 vector = (goal - orig) * 0.1f * speed;
            // Layer is sampled 4 units above orig. A path that enters a cell on any other layer
            // counts as blocked.
            int layer = CharCols.GetLayer(orig + new Vector2(0f, -4f));
            Vector2 result = default(Vector2);
            float num = -1f;
            Vector2 vector2 = vector;
            for (int i = 0; i < 14; i++)
            {
                bool flag = false;
                Vector2 vector3 = orig;
                Vector2 vector4 = vector2;
                float num2 = -1f;
                for (int j = 0; j < 100; j++)
                {
                    Vector2 vector5 = vector3;
                    vector3 += vector4 * 0.0166666675f;
                    vector4.Y += gravity * 0.0166666675f;
                    if (map != null)
                    {
                        int num3 = 1;
                        Vector2 vector6 = vector3 - vector5;
                        if (vector6.X < 0f)
                        {
                            vector6.X = -vector6.X;
                        }
                        if (vector6.Y < 0f)
                        {
                            vector6.Y = -vector6.Y;
                        }
                        if (vector6.X > vector6.Y)
                        {
                            vector6.Y = vector6.X;
                        }
                        // Each step is split into samples at most 30 units apart on the longer
                        // axis, so thin walls are not stepped over. A 75-unit step gives
                        // (int)(75/30)+1 = 3 samples.
                        num3 = (int)(vector6.Y / 30f) + 1;
                        for (int k = 0; k < num3; k++)
                        {
                            Vector2 vector7 = vector5 + (vector3 - vector5) * ((float)(k + 1) / (float)num3);
                            // Cells are 64 wide by 32 high. Row 0, column 0 and anything off the
                            // map are never tested.
                            int num4 = (int)(vector7.X / 64f);
                            int num5 = (int)(vector7.Y / 32f);
                            if (num4 > 0 && num5 > 0 && num4 < map.xUnits && num5 < map.yUnits)
                            {
                                int col = (int)map.col[num4, num5].col;
                                if (col == 1 || col == 2 || col == 3)
                                {
                                    flag = true;
                                }
                                if (map.col[num4, num5].layer != layer)
                                {
                                    flag = true;
                                }
                            }
                            if (flag)
                            {
                                break;
                            }
                        }
                        if (flag)
                        {
                            break;
                        }
                    }
                    if (!flag)
                    {
                        float num6 = Math.Abs(vector3.X - goal.X) + Math.Abs(vector3.Y - goal.Y);
                        if (map == null || vector3.Y <= goal.Y)
                        {
                            if (num6 < num2 || num2 < 0f)
                            {
                                if (map != null)
                                {
                                    if (((vector5.X < goal.X && vector3.X >= goal.X) || (vector5.X > goal.X && vector3.X <= goal.X)) && vector3.Y < goal.Y)
                                    {
                                        return vector2;
                                    }
                                }
                                else
                                {
                                    num2 = num6;
                                }
                            }
                        }
                    }
                }
                // The strict comparison keeps the earlier, flatter candidate on a tie.
                if (num < 0f || num2 < num)
                {
                    num = num2;
                    result = vector2;
                }
                // minY caps how far Y velocity can drop. Once it is reached, the remaining
                // candidates repeat the same path.
                vector2.Y -= lift;
                if (vector2.Y < minY)
                {
                    vector2.Y = minY;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns radians in [0, 2π): 0 toward -X, π/2 toward -Y, π toward +X and 3π/2 toward +Y.
        /// Equal points fall through to 0/0 and return NaN.
        /// </summary>
        public static float GetAngle(Vector2 v1, Vector2 v2)
		{
			float num = 3.14159274f;
			Vector2 vector = new Vector2(v2.X - v1.X, v2.Y - v1.Y);
			if (vector.X == 0f)
			{
				if (vector.Y < 0f)
				{
					return num * 0.5f;
				}
				if (vector.Y > 0f)
				{
					return num * 1.5f;
				}
			}
			if (vector.Y == 0f)
			{
				if (vector.X < 0f)
				{
					return 0f;
				}
				if (vector.X > 0f)
				{
					return num;
				}
			}
			float num2 = (float)Math.Atan((double)(Math.Abs(vector.Y) / Math.Abs(vector.X)));
			// The three steps below combine per quadrant, with a = atan(|y|/|x|). For X<0, Y<0 it
			// goes a → π−a → 2π−a → a. X>0, Y<0 ends at π−a, X>0, Y>0 at π+a and X<0, Y>0 at 2π−a.
			if (vector.X < 0f || vector.Y > 0f)
			{
				num2 = num - num2;
			}
			if (vector.X < 0f || vector.Y < 0f)
			{
				num2 = num + num2;
			}
			if (vector.X > 0f || vector.Y < 0f)
			{
				num2 = num * 2f - num2;
			}
			if (num2 < 0f)
			{
				num2 += num * 2f;
			}
			return num2;
		}
        /// <summary>
        /// Cosine ease over p in [0, 1], where p = 0.5 gives 0.5. The π used here is rounded down,
        /// so p = 1 lands just under 1.
        /// </summary>
        public static float GetCosProg(float p)
        {
            return (float)Math.Cos((double)(p * 3.14159f)) * -0.5f + 0.5f;
        }
    }
}
