/*
 * A faint motion streak aligned with a trajectory. Init randomises its size, sprite and lifetime
 * and points it along the direction of travel. Update defers to the base class. Draw renders a
 * widening, very transparent stretched sprite.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    class Woosh : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            // The size argument is ignored; the streak width comes from this random 1–2 value,
            // which Draw scales by 0.3.
            p.size = Rand.GetRandomFloat(1, 2);
            // flags holds a random sprite index from 1–5 for Draw.
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.01f, 0.2f);
            // The rotation follows the angle of traj from the origin, so the streak lies along the
            // motion.
            p.rotation = Trig.GetAngle(Vector2.Zero, traj);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);

            
        }
        
        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            
            // Alpha is frame*2 capped at 0.25 and then quartered, so it never exceeds 0.0625. For
            // example, frame 0.2 gives 0.4, capped to 0.25, then 0.0625.
            float alpha = (p.frame)*2;
            if (alpha > 0.25f)
                alpha = 0.25f;
            Vector2 pt = ScrollManager.GetScreenLoc(p.loc, 0);
            // Height is 0.3 + (0.2 - frame): 0.3 at frame 0.2 and 0.5 at frame 0. Width is 0.3–0.6
            // from size.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                    new Vector2(p.size * 0.3f, 0.3f + (0.2f - p.frame)) * ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, alpha * 0.25f);
        }
    }
}
