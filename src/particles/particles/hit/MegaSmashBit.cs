/*
 * A heavy smash impact that lasts 0.2 seconds of frame time. Init sends out six additive debris
 * particles. Update spins the bit, tests for a hit while frame is above 0.08, and emits a puff on
 * each 1/30 step of frame. Draw renders a rising, lengthening column and a brief flash that both
 * fade as frame falls.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.hit;
using ProjectTower.texturesheet;
using ProjectTower;

namespace ProjectTower.particles.particles.hit
{
    public class MegaSmashBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.20f;
            p.rotation = 0;
            p.rDir=Rand.GetRandomFloat(-1,1)*10;
            p.traj=traj;
            p.owner = owner;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
            // Six additive particles of type 180 leave the impact point with X velocity of ±200
            // and Y velocity from -800 to -60, each with a random size of 0.05–0.15 and the same
            // owner.
            for (int i = 0; i < 6; ++i)
            {
                ParticleManager.AddAdditiveParticle( 180, loc, Rand.GetRandomVec2(-200, 200, -800, -60), Rand.GetRandomFloat(0.05f, 0.15f), 0, -1, owner);
            }
            
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldframe = p.frame;
            p.rotation += p.rDir * frameTime;
            // The hit test runs only early in the life (frame above 0.08). A successful hit sets
            // frame to -1, which is below Draw's 0.1 threshold, so the column stops being drawn at
            // once.
            if (p.frame > 0.08f && ProjectTower.hit.HitManager.CheckHit(p))
            {
                p.frame = -1;
            }
            
            base.Update(p, frameTime);
            
            // base.Update may clear exists; returning here keeps a finished bit from spawning more
            // puffs.
            if (!p.exists) return;
            
            // A normal particle of type 20 is spawned whenever the integer part of frame*30
            // changes, roughly once per 1/30 step of frame.
            if ((int)(oldframe * 30) != (int)(p.frame * 30))
            {
                ParticleManager.AddNormalParticle(20, p.loc, Vector2.Zero, Rand.GetRandomFloat(0, 1), 0, -1,-1);
                
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame > 0.1f)
            {
                // The column rises and grows as frame falls from 0.2. At frame 0.2 the offset is
                // -40, the scale is (0.2, 2) and the alpha is 0.4. At frame 0.15 the offset is
                // -50, the scale is (0.15, 2.5) and the alpha is 0.2.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -40 - (0.2f - p.frame) * 200), 0), 0, 
                    new Vector2(p.frame,2+(0.2f-p.frame)*10)*ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, (p.frame - 0.1f) * 4);
                // The central flash shows only for the first 0.02 of frame, with alpha (frame -
                // 0.18)*10, at most 0.2.
                if (p.frame > 0.18f)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                        new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.1f, p.rotation, 1, 1, 1, (p.frame - 0.18f) * 10);
                }
                
            }
            base.Draw(p, brite);
        }
    }
}
