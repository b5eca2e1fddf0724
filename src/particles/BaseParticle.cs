using Microsoft.Xna.Framework;

namespace ProjectTower.particles
{
    /// <summary>
    /// The behaviour every particle class builds on. The classes set their own fields in Init;
    /// the base update moves a particle by traj and counts frame down, ending it at 0.
    /// </summary>
    public class BaseParticle
    {
        public virtual void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
        }

        public virtual void Update(Particle p, float frameTime)
        {
            p.loc += p.traj * frameTime;
            p.frame -= frameTime;
            if (p.frame <= 0f)
                p.exists = false;
        }

        public virtual void Draw(Particle p, float brite)
        {
        }

        /// <summary>
        /// A particle more than a screen away from the view runs out at once: its frame is cut to
        /// 0, so the update it is called from ends it.
        /// </summary>
        protected void TrimFrame(Particle p)
        {
            Vector2 s = MapEdit.ScrollManager.GetScreenLoc(p.loc);
            Vector2 size = MapEdit.ScrollManager.screenSize;
            if (s.X < -size.X || s.Y < -size.Y || s.X > size.X * 2f || s.Y > size.Y * 2f)
                p.frame = 0f;
        }
    }
}
