/*
 * Static 2D vector helpers: straight-line distance, a search for a lob launch velocity, a
 * full-turn angle between two points and a cosine easing curve. GetLobVec simulates each candidate
 * arc in 1/60 s steps. Given a map, it tests the path against the map's collision grid and takes
 * the first arc that crosses the goal's X above it. Without a map, it keeps the arc that passes
 * nearest the goal. The methods share no state.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using System;
using MapEdit.map;
using ProjectTower.gamestate;
namespace ProjectTower
{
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
        /// Tries 14 candidates. The first is a tenth of the goal offset times speed, and each round
        /// subtracts lift from Y, never going below minY: start Y -100, lift 50 and minY -300 give
        /// -100, -150, -200, -250, -300, then -300 again. Each candidate is stepped 100 times.
        /// </summary>
        public static Vector2 GetLobVec(Vector2 orig, Vector2 goal, float speed, float lift, float gravity, float minY, Map map)
        {
            Vector2 firstGuess = (goal - orig) * 0.1f * speed;
            // Any tested cell whose layer differs from the one read 4 units above the origin
            // blocks the arc.
            int layer = CharCols.GetLayer(orig + new Vector2(0f, -4f));
            Vector2 result = default(Vector2);
            float bestDist = -1f;
            Vector2 candidate = firstGuess;
            for (int i = 0; i < 14; i++)
            {
                bool blocked = false;
                Vector2 position = orig;
                Vector2 velocity = candidate;
                float pathDist = -1f;
                for (int j = 0; j < 100; j++)
                {
                    Vector2 prevPosition = position;
                    position += velocity * 0.0166666675f;
                    velocity.Y += gravity * 0.0166666675f;
                    if (map != null)
                    {
                        int samples = 1;
                        Vector2 step = position - prevPosition;
                        if (step.X < 0f)
                        {
                            step.X = -step.X;
                        }
                        if (step.Y < 0f)
                        {
                            step.Y = -step.Y;
                        }
                        if (step.X > step.Y)
                        {
                            step.Y = step.X;
                        }
                        // Takes one sample per 30 units of the step's larger axis, plus one, so
                        // samples stay under 32 apart: a step of 70 across gives 3 samples, one at
                        // each third of the step.
                        samples = (int)(step.Y / 30f) + 1;
                        for (int k = 0; k < samples; k++)
                        {
                            Vector2 sampleLoc = prevPosition + (position - prevPosition) * ((float)(k + 1) / (float)samples);
                            // Cells are 64 wide and 32 tall. Points in column 0, in row 0 or off
                            // the grid are not tested.
                            int column = (int)(sampleLoc.X / 64f);
                            int row = (int)(sampleLoc.Y / 32f);
                            if (column > 0 && row > 0 && column < map.xUnits && row < map.yUnits)
                            {
                                int col = (int)map.col[column, row].col;
                                if (col == 1 || col == 2 || col == 3)
                                {
                                    blocked = true;
                                }
                                if (map.col[column, row].layer != layer)
                                {
                                    blocked = true;
                                }
                            }
                            if (blocked)
                            {
                                break;
                            }
                        }
                        if (blocked)
                        {
                            break;
                        }
                    }
                    if (!blocked)
                    {
                        float goalDist = Math.Abs(position.X - goal.X) + Math.Abs(position.Y - goal.Y);
                        if (map == null || position.Y <= goal.Y)
                        {
                            // With a map, pathDist stays -1, so only the crossing test below can
                            // end the search early.
                            if (goalDist < pathDist || pathDist < 0f)
                            {
                                if (map != null)
                                {
                                    if (((prevPosition.X < goal.X && position.X >= goal.X) || (prevPosition.X > goal.X && position.X <= goal.X)) && position.Y < goal.Y)
                                    {
                                        return candidate;
                                    }
                                }
                                else
                                {
                                    pathDist = goalDist;
                                }
                            }
                        }
                    }
                }
                // Without a map, this keeps the candidate that came nearest by Manhattan distance.
                // With a map, bestDist stays -1, so result ends as the last candidate tried.
                if (bestDist < 0f || pathDist < bestDist)
                {
                    bestDist = pathDist;
                    result = candidate;
                }
                candidate.Y -= lift;
                if (candidate.Y < minY)
                {
                    candidate.Y = minY;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns an angle in [0, 2π) turning from the negative X direction: offsets (-1,0),
        /// (0,-1), (1,0) and (0,1) give 0, π/2, π and 3π/2. Equal points pass every branch, and 0/0
        /// makes Atan return NaN.
        /// </summary>
        public static float GetAngle(Vector2 v1, Vector2 v2)
		{
			float pi = 3.14159274f;
			Vector2 offset = new Vector2(v2.X - v1.X, v2.Y - v1.Y);
			if (offset.X == 0f)
			{
				if (offset.Y < 0f)
				{
					return pi * 0.5f;
				}
				if (offset.Y > 0f)
				{
					return pi * 1.5f;
				}
			}
			if (offset.Y == 0f)
			{
				if (offset.X < 0f)
				{
					return 0f;
				}
				if (offset.X > 0f)
				{
					return pi;
				}
			}
			// The three chained tests resolve the quadrant. For (1,1): a = π/4, the first test
			// gives 3π/4, the second is skipped, and the third gives 2π - 3π/4 = 5π/4.
			float angle = (float)Math.Atan(Math.Abs(offset.Y) / Math.Abs(offset.X));
			if (offset.X < 0f || offset.Y > 0f)
			{
				angle = pi - angle;
			}
			if (offset.X < 0f || offset.Y < 0f)
			{
				angle = pi + angle;
			}
			if (offset.X > 0f || offset.Y < 0f)
			{
				angle = pi * 2f - angle;
			}
			if (angle < 0f)
			{
				angle += pi * 2f;
			}
			return angle;
		}
        /// <summary>
        /// Eases from 0 to 1: p = 0, 0.5 and 1 give 0, 0.5 and just under 1, because the constant
        /// is slightly below π.
        /// </summary>
        public static float GetCosProg(float p)
        {
            return (float)Math.Cos(p * 3.14159f) * -0.5f + 0.5f;
        }
    }
}
