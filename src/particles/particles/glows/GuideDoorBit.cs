/*
 * A spinning glow bit that draws two layers centred on the same point: a randomly chosen sprite,
 * and a thin stretched streak of sprite 0. Init picks the sprite and the spin, Update turns it,
 * and Draw renders both layers from the particle's current size, rotation and frame.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class GuideDoorBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = size;
            p.loc = loc;
            p.traj = traj;
            // The flags argument is ignored here: flags is overwritten with a random sprite index
            // from 41–50, which Draw uses as the sprite for the main layer.
            p.flags = Rand.GetRandomInt(41, 50);
            // Spin speed is a random value between -10 and 10; Update adds rDir * frameTime to
            // rotation, so the spin direction differs from bit to bit.
            p.rDir = Rand.GetRandomFloat(-1, 1) * 10;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 v = ScrollManager.GetScreenLoc(p.loc, 0);
            // The main layer is drawn at half the particle size and uses p.frame as its last
            // argument, so it changes along with the frame value.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(v, 
                p.flags, new Vector2(1, 1) * ScrollManager.cannedDepth[0]*p.size*0.5f,
                p.rotation,1,1,1,p.frame);  
                
            // The second layer uses sprite 0 stretched to a 1 by 0.1 aspect at the full particle
            // size, giving a thin bar that turns with the main sprite.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(v, 
                 0, new Vector2(1, 0.1f) * ScrollManager.cannedDepth[0]*p.size,
                p.rotation,1,1,1,p.frame);
                
            base.Draw(p, brite);
        }
    }
}
