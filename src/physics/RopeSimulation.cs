/*
 * Models a rope as a chain of masses with a spring between each neighbouring pair. It adds gravity
 * and air drag to every mass, and the first mass is pinned to a connection point that moves at its
 * own velocity. Each step of the base Operate clears forces and calls Solve, which adds spring
 * forces and then gravity and drag, then Simulate integrates and re-pins mass 0. Copy builds an
 * independent rope with its own masses and springs.
 */
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;

namespace ProjectTower.physics
{
    public class RopeSimulation : Simulation
    {
        public Spring[] springs;
        private Vector2 gravitation;
        public Vector2 ropeConnectionPos;
        public Vector2 ropeConnectionVel;
        private float groundRepulsionConstant;
        private float groundFrictionConstant;
        private float groundAbsorptionConstant;
        private float groundHeight;
        private float airFrictionConstant;
        
        /// <summary>
        /// Needs at least one mass: with one there are no springs, and with zero the spring array
        /// size becomes -1 and allocation throws.
        /// </summary>
        public RopeSimulation(int numOfMasses, float m, float springConstant, float springLength, float springFrictionConstant, Vector2 gravitation, float airFrictionConstant, float groundRepulsionConstant, float groundFrictionConstant, float groundAbsorptionConstant, float groundHeight) : base(numOfMasses, m)
        {
            this.gravitation = gravitation;
            this.airFrictionConstant = airFrictionConstant;
            this.groundFrictionConstant = groundFrictionConstant;
            this.groundRepulsionConstant = groundRepulsionConstant;
            this.groundAbsorptionConstant = groundAbsorptionConstant;
            this.groundHeight = groundHeight;
            for (int i = 0; i < numOfMasses; i++)
            {
                // Lays the masses out along X at spring rest length; with 4 masses and
                // springLength 5 they start at X = 0, 5, 10 and 15, joined by 3 springs.
                this.masses[i].pos.X = (float)i * springLength;
                this.masses[i].pos.Y = 0f;
            }
            this.springs = new Spring[numOfMasses - 1];
            for (int j = 0; j < numOfMasses - 1; j++)
            {
                this.springs[j] = new Spring(this.masses[j], this.masses[j + 1], springConstant, springLength, springFrictionConstant);
            }
        }

        public override void Solve()
        {
            // Springs run before gravity so Spring.Solve's Y-force override on a mass is applied
            // before gravity and drag are added.
            for (int i = 0; i < this.numOfMasses - 1; i++)
            {
                this.springs[i].Solve();
            }
            for (int j = 0; j < this.numOfMasses; j++)
            {
                // Gravity comes from the shared GameStateManager.simulationGravity scaled by each
                // mass, not from this rope's gravitation field.
                this.masses[j].ApplyForce(GameStateManager.simulationGravity * this.masses[j].m);
                this.masses[j].ApplyForce(-this.masses[j].vel * this.airFrictionConstant);
            }
        }

        public override void Simulate(float dt)
        {
            // Mass 0 is integrated like the others, then overwritten here, so its own forces never
            // move it.
            base.Simulate(dt);
            this.ropeConnectionPos += this.ropeConnectionVel * dt;
            this.masses[0].pos = this.ropeConnectionPos;
            this.masses[0].vel = this.ropeConnectionVel;
        }

        public RopeSimulation Copy()
        {
            // The constructor call only sizes the arrays and wires the springs to the new copy's
            // masses; every value that matters is copied over afterwards.
            RopeSimulation result = new RopeSimulation(this.numOfMasses, 0f, 0f, 0f, 0f, new Vector2(), 0f, 0f, 0f, 0f, 0f);
            result.airFrictionConstant = this.airFrictionConstant;
            result.gravitation = this.gravitation;
            result.groundAbsorptionConstant = this.groundAbsorptionConstant;
            result.groundFrictionConstant = this.groundFrictionConstant;
            result.groundHeight = this.groundHeight;
            result.groundRepulsionConstant = this.groundRepulsionConstant;
            for (int i = 0; i < result.masses.Length; i++)
            {
                result.masses[i].force = this.masses[i].force;
                result.masses[i].m = this.masses[i].m;
                result.masses[i].pos = this.masses[i].pos;
                result.masses[i].vel = this.masses[i].vel;
            }
            for (int j = 0; j < result.springs.Length; j++)
            {
                result.springs[j].frictionConstant = this.springs[j].frictionConstant;
                result.springs[j].springConstant = this.springs[j].springConstant;
                result.springs[j].springLength = this.springs[j].springLength;
            }
            result.numOfMasses = this.numOfMasses;
            result.ropeConnectionPos = this.ropeConnectionPos;
            result.ropeConnectionVel = this.ropeConnectionVel;
            return result;
        }
    }
}
