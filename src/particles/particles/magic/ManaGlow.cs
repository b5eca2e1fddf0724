/*
 * Rising sparkle lasting 0.4 frame units. Init gives it a random upward speed plus a quarter of
 * the caller's horizontal speed, and stores a random value from GetRandomInt(1, 5) in flags. Draw
 * renders two crossed stretched sprites that fade in and out.
 */
using ProjectTower.texturesheet;
using ProjectTower.character;
using Microsoft.Xna.Framework;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    public class ManaGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.4f;
            p.size = size;
            p.loc = loc;
            p.traj = new Vector2();
            // Replaces the zero vector set just above. The vertical component is random between 0
            // and -100, and the caller's vertical traj is ignored.
            p.traj = Rand.GetRandomVec2(0f, 0, 0, -100);
            p.traj.X += traj.X * 0.25f;

            // flags is passed to Draw in the same argument position where BloodBuild passes its
            // random aux value.
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // Triangle fade peaking at frame 0.2. Frame 0.4 gives 0, 0.3 gives 0.1, 0.2 gives 0.2
            // and 0.1 gives 0.1. The first sprite multiplies this by 5, reaching 1 at the peak.
            float alpha = p.frame > 0.2f ? 0.4f - p.frame : p.frame;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(0.1f, p.size) * ScrollManager.cannedDepth[0], 0, 0.2f, 0.2f, 1f, alpha * 5);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(0.1f, p.size * 0.5f) * ScrollManager.cannedDepth[0], MathHelper.PiOver2, 0.2f, 0.2f, 1f, alpha * 1);

            base.Draw(p, brite);
        }
    }
}
