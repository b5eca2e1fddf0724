/*
 * Draws a short glow with a fixed 1, 0.1, 1 tint whose value rises and falls as frame runs from
 * 0.5 to 0. TrimFrame runs before the base update on each step.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
namespace ProjectTower.particles.particles.glows
{
    public class ObeliskGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = size;
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.rDir = 0f;
            p.flags = Rand.GetRandomInt(1, 5);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // Triangle curve that is 0 at both ends and 0.25 at frame 0.25, doubled to 0.5 when
            // drawn.
            var num = (p.frame > 0.25f) ? (0.5f - p.frame) : p.frame;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(1f, 1f)*p.size *MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 0.1f, 1f, num*2f);
            base.Draw(p, brite);
        }
    }
}
