using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.hud;

namespace ProjectTower.debug
{
    /// <summary>
    /// The performance readout shown while DebugMgr.perfMode is on: the last frame's timings, in
    /// seconds as GameUpdate hands them, drawn in milliseconds.
    /// </summary>
    public class PerfMgr
    {
        static float[] time = new float[4];
        static readonly string[] label = { "update ", "draw ", "aux ", "next " };
        static StringBuilder str = new StringBuilder();

        public static void Update(float update, float draw, float aux, float next)
        {
            time[0] = update;
            time[1] = draw;
            time[2] = aux;
            time[3] = next;
        }

        public static void Draw()
        {
            for (int i = 0; i < time.Length; i++)
            {
                str.Clear();
                str.Append(label[i]).Append((time[i] * 1000f).ToString("0.00")).Append(" ms");
                Text.DrawText(str, new Vector2(20, 50 + i * 24), Color.White, 0.5f);
            }
        }
    }
}
