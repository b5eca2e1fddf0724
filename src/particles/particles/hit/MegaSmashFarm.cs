/*
 * An invisible ground-hugging shockwave that runs along the floor and, on each 1/60 step of its
 * frame, snaps to the ground, shakes the screen, and spawns a damaging burst particle plus dust.
 * It has no Draw override, so all the visuals come from the particles it spawns.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;
using ProjectTower.character;
using ProjectTower;

namespace ProjectTower.particles.particles.hit
{
    public class MegaSmashFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            // A half-second life: Update emits once for each 1/60 step of frame over this span.
            p.frame = 0.5f;
             // Speed is fixed at 1000 units horizontally with no vertical component. Only the sign
             // of the incoming traj.X is kept, and an X of 0 counts as positive.
             p.traj =new Vector2(1000,0);
                   if (traj.X < 0) p.traj.X *= -1;
            p.owner = owner;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            
            float oldframe = p.frame;
        
            base.Update(p, frameTime);

            
            if (!p.exists) return;
            
            // The integer part of frame*60 changes about every 1/60 step. For example, frame 0.50
            // → 0.49 gives 30 → 29, which triggers one emission.
            if ((int)(oldframe * 60) != (int)(p.frame * 60))
            {
                QuakeManager.SetQuake(0.5f, p.loc);
                // The ground is probed from 32 units above the current position, so the wave
                // follows the floor height as it travels.
                p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0,-32));
                // The burst particle of type 76 passes on this wave's flags and owner, so whatever
                // it does on contact is credited to the same character. It moves forward at a
                // tenth of the wave's speed with a Y velocity of -800.
                ParticleManager.AddAdditiveParticle( 76, p.loc, new Vector2(p.traj.X*0.1f, -800), 0, 0, p.flags, p.owner);
                for (int i = 0; i < 2; ++i)
                {
                    // The dust's vertical speed scales with the remaining frame. At frame 0.5 the
                    // range is -2500 to 0; near the end it shrinks toward 0, so the dust weakens
                    // as the wave dies out.
                    ParticleManager.AddNormalParticle( 20, p.loc, Rand.GetRandomVec2(-10, 10, -500*(p.frame*10),0), Rand.GetRandomFloat(0.1f, 3), 0, -1,-1);
                }
            }
        }
    }
}
