/*
 * A short-lived streak aligned with a trajectory. Init randomises its size, sprite, lifetime and
 * slow spin, and points it along the direction of travel. Update spins it and defers the rest to
 * the base class. Draw renders it as a stretched sprite whose alpha follows frame.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    class ArrowTrail : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            // The size argument is not used; the streak's own size is random in 0.1–0.2.
            p.size = Rand.GetRandomFloat(0.1f, 0.2f);
            // The flags value is reused as a random sprite index from 1–5 for Draw.
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.1f, 0.5f);
            // The initial rotation is the angle of traj measured from the origin, so the long axis
            // of the sprite lines up with the motion.
            p.rotation = Trig.GetAngle(Vector2.Zero, traj);
            p.rDir = Rand.GetRandomFloat(-1, 1);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        
        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir*frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // Alpha is half the frame value; with starting frames of 0.1–0.5 this is at most 0.25.
            float alpha = (p.frame) *0.5f;
            if (alpha > 1f)
                alpha = 1f;
            Vector2 pt = ScrollManager.GetScreenLoc(p.loc, 0);
            // The 10 by 1 aspect stretches the sprite along its rotation. For example, size 0.15
            // gives a 1.5 by 0.15 scale times cannedDepth[0].
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                    new Vector2(10, 1) * ScrollManager.cannedDepth[0] * p.size, p.rotation, 1, 1, 1, alpha);
        }
    }
}
