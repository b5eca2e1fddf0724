/*
 * A brief slash arc drawn as sprite 21 that grows slightly as it fades over 0.1–0.2 seconds. Init
 * turns the trajectory into a positive size for the sprite, Update counts the life down, and Draw
 * mirrors the arc when flags is 1.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class Slash : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            // traj is used by Draw as the sprite's width and height, not as a velocity. Taking
            // absolute values keeps both scale components positive, and direction is handled
            // through flags and rotation instead.
            if (p.traj.X < 0)
                p.traj.X = -p.traj.X;

            if(p.traj.Y<0)
                p.traj.Y = -p.traj.Y;
            p.frame = Rand.GetRandomFloat(0.1f, 0.2f);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // Only frame changes; the location stays where the slash was created.
            p.frame -= frameTime;
            
            if (p.frame <= 0) p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            // flags 1 draws the mirrored sprite and negates rotation so the arc curves the other
            // way.
            if (p.flags == 1)
            {
                // The scale factor 0.5*(1.2 - frame) grows as frame falls: 0.5 at frame 0.2 and
                // 0.6 at frame 0. Alpha equals frame, so it fades at the same time.
                Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), 21,
                                                                  new Vector2(p.traj.X, p.traj.Y) *
                                                                  ScrollManager.cannedDepth[0] * 0.5f*(1.2f-p.frame), -p.rotation, 1, 1, 1, p.frame*1f);                
            }
            else
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 21,
                                                                  new Vector2(p.traj.X, p.traj.Y) *
                                                                  ScrollManager.cannedDepth[0] * 0.5f * (1.2f - p.frame), p.rotation, 1, 1, 1, p.frame * 1f);
        }
    }
}
