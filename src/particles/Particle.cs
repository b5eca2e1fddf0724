using Microsoft.Xna.Framework;

namespace ProjectTower.particles
{
    /// <summary>
    /// One particle slot. type is the particle number that picks its class in ParticleManager;
    /// ID is the slot's index in its list. frame is the life left: the class counts it down.
    /// </summary>
    public class Particle
    {
        public enum ParticleTypes
        {
            Pistolshot = 126
        }

        public Vector2 loc;
        public Vector2 traj;
        public float frame;
        public float rotation;
        public float size;
        public float rDir;
        public int owner;
        public int flags;
        public int aux;
        public int type;
        public int face;
        public int ID;
        public bool exists;
        public bool grounded;
        // Targets a piercing shot has already hit; -1 marks a free slot.
        public int[] piercedIds = new int[3];

        /// <summary>
        /// Clears the particle and sets it up as the given particle number.
        /// </summary>
        public void Init(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            this.type = type;
            this.loc = loc;
            this.traj = traj;
            this.size = size;
            this.rotation = rotation;
            this.flags = flags;
            this.owner = owner;
            frame = 0f;
            rDir = 0f;
            aux = 0;
            face = 0;
            grounded = false;
            exists = true;
            ParticleManager.particleType[type].Init(this, loc, traj, size, rotation, flags, owner);
        }

        /// <summary>
        /// Runs one update step of the particle's class.
        /// </summary>
        public void Update(float frameTime)
        {
            ParticleManager.particleType[type].Update(this, frameTime);
        }
    }
}
