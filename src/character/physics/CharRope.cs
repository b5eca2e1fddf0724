/*
 * Wraps a mass-spring rope simulation for a rope attached to a character (hangman, charm or tree
 * man), working in a space scaled down from world units by 0.002. The constructor picks the
 * segment count and damping by type. Each Update pins the rope's top to the given world location
 * and steps the simulation in substeps of at most 0.008 seconds. Draw scales masses back to world
 * space to draw dots and linking lines, while GetSegLocation returns positions still in simulation
 * space.
 */
namespace ProjectTower.character.physics {
    public class CharRope {
        private ProjectTower.physics.RopeSimulation rope;

        /// <summary>
        /// Factor from world units to simulation units, 0 until the first Update sets it to 0.002.
        /// </summary>
        private float scalar;
        public const int HANGMAN_SEGS = 9;
        public const int CHARM_SEGS = 5;

        public const int TYPE_HANGMAN = 0;
        public const int TYPE_CHARM = 1;
        public const int TYPE_TREE_MAN = 2;

        public bool active;
        private Microsoft.Xna.Framework.Vector2 forceVec;

        public float updateTime;

        public CharRope(Microsoft.Xna.Framework.Vector2 loc, int ropeType) {
            if (this.rope == null) {
                float ropeDampening = 0.9f;
                int segCount = HANGMAN_SEGS;
                // Unknown types keep the hangman settings.
                switch (ropeType) {
                    case TYPE_HANGMAN:
                        ropeDampening = 0.9f;
                        segCount = HANGMAN_SEGS;
                        break;
                    case TYPE_CHARM:
                        ropeDampening = 1.7f;
                        segCount = CHARM_SEGS;
                        break;
                    case TYPE_TREE_MAN:
                        ropeDampening = 5.0f;
                        segCount = 3;
                        break;
                }
                this.rope = new ProjectTower.physics.RopeSimulation(segCount, .1f, 1000.0f, 0.03f, 0.5f, new Microsoft.Xna.Framework.Vector2(0f, 10f),
                    ropeDampening, 100f, 0.2f, 2f, -1.5f);
            }

            for (int i = 0; i < rope.masses.Length; i++) {
                rope.masses[i].pos = loc * this.scalar;
            }

            this.active = true;
        }

        public void Update(Microsoft.Xna.Framework.Vector2 loc, float frameTime) {
            this.scalar = 0.002f;
            this.rope.ropeConnectionPos = (loc) * this.scalar;
            // If the first mass is more than 1 simulation unit (500 world units) from the anchor,
            // the whole rope is moved onto the anchor, so a jump of the anchor doesn't leave the
            // rope stretched across the gap.
            if ((this.rope.masses[0].pos - this.rope.ropeConnectionPos).LengthSquared() > 1) {
                for (int i = 0; i < this.rope.masses.Length; i++) {
                    this.rope.masses[i].pos = this.rope.ropeConnectionPos;
                }
            }

            this.updateTime = frameTime;

            if (updateTime > 0) {

                float dt = updateTime;
                this.updateTime = 0;
                float maxTime = 0.008f;
                // Example: dt 0.016 gives 3 substeps of about 0.0053 s each, and dt 0.008 gives 2
                // of 0.004.
                int numSubsteps = (int)(dt / maxTime) + 1;

                if (numSubsteps != 0)
                    dt /= (float)numSubsteps;

                for (int s = 0; s < numSubsteps; ++s)
                    this.rope.Operate(dt);

            }
        }

        internal void Draw() {
            for (int i = 0; i < this.rope.masses.Length; i++) {
                // Each mass is drawn as a 4-pixel white square, and each link as a 1-pixel line
                // stretched from the previous mass to this one.
                Microsoft.Xna.Framework.Vector2 cLoc = MapEdit.ScrollManager.GetScreenLoc(this.rope.masses[i].pos / this.scalar, 0);

                SpriteTools.sprite.Draw(Game1.nullTex, cLoc, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1)),
                  new Microsoft.Xna.Framework.Color(1f, 1f, 1f, 1f), 0.0f, new Microsoft.Xna.Framework.Vector2(0.5f, 0.5f), 4, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1.0f);

                if (i > 0) {
                    Microsoft.Xna.Framework.Vector2 oLoc = MapEdit.ScrollManager.GetScreenLoc(this.rope.masses[i - 1].pos / this.scalar, 0);

                    SpriteTools.sprite.Draw(Game1.nullTex, (oLoc + cLoc) / 2, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1)),
                      new Microsoft.Xna.Framework.Color(1f, 1f, 1f, 1f), Trig.GetAngle(oLoc, cLoc), new Microsoft.Xna.Framework.Vector2(0.5f, 0.5f), new Microsoft.Xna.Framework.Vector2(Trig.GetDist(oLoc, cLoc), 1), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1.0f);
                }
            }
        }

        /// <summary>
        /// Returns a simulation-space position; an index past the end gives zero.
        /// </summary>
        internal Microsoft.Xna.Framework.Vector2 GetSegLocation(int idx) {
            if (idx < this.rope.masses.Length) {
                return this.rope.masses[idx].pos;
            }
            return default(Microsoft.Xna.Framework.Vector2);
        }

        /// <summary>
        /// Angle from mass idx+1 to mass idx. Any exception, such as when idx is the last mass,
        /// gives 0.
        /// </summary>
        internal float GetSegRotation(int idx) {
            try {
                return Trig.GetAngle(this.rope.masses[idx + 1].pos, this.rope.masses[idx].pos);
            } catch {
                return 0; 
            }
        }
    }
}
