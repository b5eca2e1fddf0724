/*
 * Drives a falling, spinning droplet. Init fixes its pose and picks a random flag and a spin
 * direction, Update adds gravity and spin and ends it on a hit or on terrain, and Draw leaves
 * rendering to the base class.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class BloodHit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 5f;
            p.rotation = 1.5707964f;
            p.aux = 1;
            // A leftward throw (negative X) spins at -2, and any other throw, including zero X,
            // spins at +2.
            if (traj.X < 0.0)
                p.rDir = -2f;
            else
                p.rDir = 2f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.traj.Y += frameTime * 2500f;
            p.rotation += p.rDir * frameTime * 20f;
            // HitManager.CheckHit runs first, and terrain is tested only when it returns false;
            // either one drops frame to -1 before the base update runs.
            if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc))
                p.frame = -1f;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
