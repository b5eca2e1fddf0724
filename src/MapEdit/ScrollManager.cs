using Microsoft.Xna.Framework;

namespace MapEdit
{
    /// <summary>
    /// The camera: scroll is the world point at the centre of the screen and zoom its distance
    /// (-10 shows depth 0 at scale 1, nearer values magnify). Each depth sits DEPTH_STEP further
    /// back, so deeper layers scroll and scale less (parallax). cannedDepth holds the scale of
    /// each whole depth for the current zoom and screen height; UpdateCannedValues refreshes it.
    /// </summary>
    public static class ScrollManager
    {
        const int DEPTHS = 32;
        const float DEPTH_STEP = 2f;
        const float BASE_HEIGHT = 720f;

        public static Vector2 scroll;
        public static float zoom = -10f;
        public static Vector2 screenSize = new Vector2(1280, 720);
        public static Vector2 totalScreenSize = new Vector2(1280, 720);
        public static Vector2 tL, bR;
        public static float candleAlpha;
        public static float[] cannedDepth = new float[DEPTHS];

        public static float GetHdFactor()
        {
            return screenSize.Y / BASE_HEIGHT;
        }

        public static float GetSize(float depth)
        {
            float dist = -zoom + depth * DEPTH_STEP;
            if (dist < 0.1f)
                dist = 0.1f;
            return GetHdFactor() * 10f / dist;
        }

        public static void UpdateCannedValues()
        {
            for (int i = 0; i < DEPTHS; i++)
                cannedDepth[i] = GetSize(i);
        }

        public static Vector2 GetScreenLoc(Vector2 loc)
        {
            return GetScreenLoc(loc, 0);
        }

        public static Vector2 GetScreenLoc(Vector2 loc, int depth)
        {
            return (loc - scroll) * cannedDepth[depth] + screenSize / 2f;
        }

        public static Vector2 GetRealLoc(Vector2 screenLoc)
        {
            return GetRealLoc(screenLoc, 0);
        }

        public static Vector2 GetRealLoc(Vector2 screenLoc, float depth)
        {
            return (screenLoc - screenSize / 2f) / GetSize(depth) + scroll;
        }
    }
}
