/*
 * Runs an invisible particle that ends on terrain, on a target hit or at the end of BaseParticle's
 * own run, leaving a type 2 particle where it stops. Update makes up to four test-then-advance
 * passes per frame, so collisions are checked at each sub-step.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.proj
{
    class GrenadoHit : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;

            p.frame = 0.5f;

            p.rotation = Trig.GetAngle(Vector2.Zero, traj);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Each pass calls base.Update with the full frameTime, and the tests come before each
            // advance; breaking out stops further passes once the particle is gone.
            for (int loop = 0; loop < 4; loop++)
            {
                if (character.CharCols.TestCol(p.loc, false))
                    p.exists = false;

                if (ProjectTower.hit.HitManager.CheckHit(p))
                    p.exists = false;

                if (!p.exists)
                {
                    ParticleManager.AddNormalParticle(2, p.loc, Vector2.Zero);
                    break;
                }

                base.Update(p, frameTime);

                if (!p.exists)
                {
                    // When base.Update rather than a collision ends the particle, the mark is
                    // pulled back along traj by a random 0 to 0.4 of it.
                    ParticleManager.AddNormalParticle(2, p.loc - p.traj * Rand.GetRandomFloat(0, 0.4f), Vector2.Zero);
                    break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            
        }
        #endregion

        #endregion
    }
}
