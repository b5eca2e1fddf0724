/*
 * Connects two masses with a rope-like spring that pulls them together only when stretched past
 * its rest length, plus damping on their relative velocity. Solve first repairs NaN positions and
 * velocities. It then applies equal and opposite forces to the two masses. For example, k = 10 and
 * rest length 5, with mass1 at (0,0) and mass2 at (0,8), give (0,30) on mass1 and (0,-30) on
 * mass2.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.physics
{
    public class Spring
    {
        private Mass mass1;
        private Mass mass2;
        public float springConstant;
        public float springLength;
        public float frictionConstant;

        public Spring(Mass mass1, Mass mass2, float springConstant, float springLength, float frictionConstant)
        {
            this.springConstant = springConstant;
            this.springLength = springLength;
            this.frictionConstant = frictionConstant;
            this.mass1 = mass1;
            this.mass2 = mass2;
        }

        public void Solve()
        {
            // A NaN position on mass2 snaps to mass1's value for that axis, which yields zero
            // distance on that axis.
            if (float.IsNaN(this.mass2.pos.X))
            {
                this.mass2.pos.X = this.mass1.pos.X;
            }
            if (float.IsNaN(this.mass2.pos.Y))
            {
                this.mass2.pos.Y = this.mass1.pos.Y;
            }
            if (float.IsNaN(this.mass1.vel.X))
            {
                this.mass1.vel.X = 0f;
            }
            if (float.IsNaN(this.mass2.vel.X))
            {
                this.mass2.vel.X = 0f;
            }
            if (float.IsNaN(this.mass1.vel.Y))
            {
                this.mass1.vel.Y = 0f;
            }
            if (float.IsNaN(this.mass2.vel.Y))
            {
                this.mass2.vel.Y = 0f;
            }
            Vector2 offset = this.mass1.pos - this.mass2.pos;
            float distance = offset.Length();
            // Capping at 100 limits the stretch factor (distance - springLength); the direction
            // term offset / distance still uses the uncapped offset.
            if (distance > 100f)
            {
                distance = 100f;
            }
            Vector2 force = default(Vector2);
            // Compressed or coincident masses get no spring force, which also avoids dividing by
            // zero.
            if (distance > this.springLength && distance != 0f)
            {
                force += offset / distance * (distance - this.springLength) * -this.springConstant;
            }
            force += -(this.mass1.vel - this.mass2.vel) * this.frictionConstant;
            this.mass1.ApplyForce(force);
            this.mass2.ApplyForce(-force);
            // When mass2 has smaller Y than mass1 and a negative net Y force, its Y force is
            // replaced with 1, not added to; forces applied later in the step still add on top.
            if (this.mass2.pos.Y < this.mass1.pos.Y && this.mass2.force.Y < 0f)
            {
                this.mass2.force.Y = 1f;
            }
        }
    }
}
