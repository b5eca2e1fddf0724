/*
 * Shows a stationary glow that starts at frame 3 and is left to the base class to advance. Draw
 * derives both its size and its strength from frame.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class DesecrationGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 3f;
            p.size = 1f;
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // The value scales with frame/3. While frame is above 2.9 it is also multiplied by a
            // ramp from 0 up to 1. For example, frame 2.95 gives 0.983*0.5 ≈ 0.49.
            var num = p.frame/3f;
            if (p.frame > 2.9f)
            {
                num *= (3f - p.frame)/0.1f;
            }

            // Scale grows as frame falls: the factor (4 - frame)*2 is 2 at frame 3 and 8 at frame
            // 0.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(1f, 1f)*MapEdit.ScrollManager.cannedDepth[0]*(4f - p.frame)*2f, 0f, 0.6f, 1f, 1f, num*0.6f);
            base.Draw(p, brite);
        }
    }
}
