/*
 * Base for mass-based simulations: it owns a fixed array of masses, each created with the same
 * mass value. Operate runs one step in a set order. Init clears every force, Solve lets a subclass
 * add forces, and Simulate integrates each mass over dt. Skipping Init would let forces pile up
 * across steps.
 */
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;

namespace ProjectTower.physics
{
    public class Simulation
    {
        public int numOfMasses;
        public Mass[] masses;

        public Simulation(int numOfMasses, float m)
        {
            this.numOfMasses = numOfMasses;
            this.masses = new Mass[numOfMasses];
            for (int i = 0; i < numOfMasses; i++)
            {
                this.masses[i] = new Mass(m);
            }
        }

        /// <summary>
        /// After this, Init, Simulate and Operate would dereference a null array, so it should be
        /// the last call.
        /// </summary>
        public virtual void Release()
        {
            this.masses = null;
        }

        /// <summary>
        /// Out-of-range indices return null rather than throwing; callers must check.
        /// </summary>
        public Mass GetMass(int index)
        {
            if (index < 0 || index >= this.numOfMasses)
            {
                return null;
            }
            return this.masses[index];
        }

        public virtual void Init()
        {
            for (int i = 0; i < this.numOfMasses; i++)
            {
                this.masses[i].Init();
            }
        }

        /// <summary>
        /// Adds no forces here, so a plain Simulation only carries masses along their current
        /// velocities.
        /// </summary>
        public virtual void Solve() { }

        public virtual void Simulate(float dt)
        {
            for (int i = 0; i < this.numOfMasses; i++)
            {
                this.masses[i].Simulate(dt);
            }
        }

        public virtual void Operate(float dt)
        {
            this.Init();
            this.Solve();
            this.Simulate(dt);
        }
    }
}
