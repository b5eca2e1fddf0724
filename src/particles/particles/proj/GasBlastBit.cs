/*
 * Animates one fragment of a gas blast in phases keyed to frame, which starts between 0.9 and
 * 0.95: first a wide streak, then a slowed, spinning bit below 0.8, then a slower, narrow bit
 * below 0.7. Update spots each phase change by comparing frame before and after the base update,
 * and Draw derives the width from the same thresholds.
 */
using Microsoft.Xna.Framework;
namespace ProjectTower.particles.particles.proj
{
    internal class GasBlastBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.9f, 0.95f);
            p.rotation = Trig.GetAngle(traj, new Vector2());
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // Each threshold fires only on the tick frame drops past it; after both have fired,
            // traj is 0.1 × 0.5 = 5% of its launch value.
            if (p.frame < 0.8f && frame >= 0.8f)
            {
                p.traj *= 0.1f;
                p.rDir = Rand.GetRandomFloat(-1f, 1f);
            }

            if (p.frame < 0.7f && frame >= 0.7f)
                p.traj *= 0.5f;
            if (!(p.frame < 0.8f))
                return;
            p.rotation += p.rDir * frameTime;
        }

        public override void Draw(Particle p, float brite)
        {
            var scale = new Vector2(3f, 1f);
            if (p.frame < 0.7f)
                scale.X = 1f;
            else if (p.frame < 0.8f)
                scale.X = 1f + (p.frame - 0.7f) * 20f;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, scale,
                p.rotation, 1f, 1f, 1f, p.frame);
            base.Draw(p, brite);
        }
    }
}
