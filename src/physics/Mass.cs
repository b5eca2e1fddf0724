/*
 * One point mass with a force accumulator: forces are summed through ApplyForce, Init clears them,
 * and Simulate turns them into motion. Velocity is updated before position, so the step moves with
 * the new velocity. For example, m = 2, force (0,4) and dt = 0.5 give a velocity change of (0,1)
 * and a position change of (0,0.5) from rest.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.physics
{
    public class Mass
    {
        public float m;
        public Vector2 pos;
        public Vector2 vel;
        public Vector2 force;

        public Mass(float m)
        {
            this.m = m;
        }

        public void ApplyForce(Vector2 force)
        {
            // A NaN in either component discards the whole vector, so one bad spring cannot poison
            // the sum.
            if (float.IsNaN(force.X) || float.IsNaN(force.Y))
            {
                force = default(Vector2);
            }
            this.force += force;
        }

        /// <summary>
        /// Must run before each step's forces are applied; otherwise the previous step's forces
        /// keep adding up.
        /// </summary>
        public void Init()
        {
            this.force.X = 0f;
            this.force.Y = 0f;
        }

        public void Simulate(float dt)
        {
            // NaN velocity parts are reset to zero both before and after integrating, so a NaN is
            // not carried into the next step.
            if (float.IsNaN(this.vel.X))
            {
                this.vel.X = 0f;
            }
            if (float.IsNaN(this.vel.Y))
            {
                this.vel.Y = 0f;
            }
            this.vel += this.force / this.m * dt;
            this.pos += this.vel * dt;
            if (float.IsNaN(this.vel.X))
            {
                this.vel.X = 0f;
            }
            if (float.IsNaN(this.vel.Y))
            {
                this.vel.Y = 0f;
            }
        }
    }
}
