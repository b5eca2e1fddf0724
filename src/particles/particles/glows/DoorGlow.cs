/*
 * Shows a motionless, unowned glow with a random width that lasts for frame 0.5 and rises then
 * falls, peaking midway.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class DoorGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = Rand.GetRandomFloat(1f, 3f);
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            // Owner is forced to -1 whatever owner is passed in.
            p.owner = -1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // This is a triangle curve: frame 0.5 gives 0, 0.25 gives 0.25 and 0 gives 0. It is
            // multiplied by 5 when drawn, so the peak passed is 1.25.
            var a = (p.frame > 0.25f) ? (0.5f - p.frame) : p.frame;
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(p.size ,0.25f)*MapEdit.ScrollManager.cannedDepth[0], !ParticleManager.indoors ? -p.rotation : p.rotation, 1f, 0.8f, 0.6f, a*5f);
            base.Draw(p, brite);
        }
    }
}
