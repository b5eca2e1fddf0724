/*
 * An emitter with no image of its own. While frame is above 1.2, it spawns an additive particle
 * with id 165 whenever frame passes a multiple of 1/20, passing each one the owner, a rotation
 * derived from this emitter's frame, and an index that cycles from 0 to 15.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.glows
{
    public class SpellWordFarm : BaseParticle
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
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            var frame = p.frame;
            // frame is reduced here before base.Update, and the crossing test below compares
            // against the value saved before this subtraction.
            p.frame -= frameTime;
            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }
            // Emission covers frame 2 down to 1.2, with at most one particle per update.
            if (p.frame > 1.2f && (int) (p.frame*20f) != (int) (frame*20f))
            {
                // Velocity is traj*10 plus up to 300 at random on each axis. Rotation is this
                // emitter's frame plus 1.5 to 1.7. flags is (int)(frame*20)%16, so frame 1.9 gives
                // 38%16 = 6.
                ParticleManager.AddAdditiveParticle(165, p.loc, p.traj*10f + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 300f, 0f, p.frame + Rand.GetRandomFloat(1.5f, 1.7f), (int) (p.frame*20f )% 16, p.owner);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
