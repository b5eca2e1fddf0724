/*
 * Draws a beam sprite whose length comes from the magnitude of traj. It starts at frame 2, runs
 * TrimFrame before each base update, and is drawn with a fixed 1, 0.8, 0.6 tint.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class SanctuaryBeam : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 2f;
            p.size = size;
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            p.traj = traj;
            p.flags = Rand.GetRandomInt(1, 5);
            // size becomes the length of traj. For example, traj (300, 400) gives 500, which draws
            // at width factor 500*0.02 = 10.
            p.size = Trig.GetDist(default(Vector2), traj);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // Rises from 0 to 0.5 over frame 2 to 1.5, then falls as frame/3 to 0 at frame 0. The
            // two pieces meet at 0.5 when frame is 1.5.
            var num = (p.frame > 1.5f) ? (2f - p.frame) : (p.frame / 3f);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(p.size * 0.02f, 0.2f)*MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 0.8f, 0.6f, num*1.5f);
            base.Draw(p, brite);
        }
    }
}
