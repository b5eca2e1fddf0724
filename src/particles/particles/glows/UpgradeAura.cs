/*
 * A stationary upgrade aura that fades in, holds, then fades out, while emitting two rising
 * particles at a fixed rate. Init starts frame at 4 and clears all motion. Update compares frame
 * before and after base.Update and emits on each 1/30 step while frame is above 1. Draw turns
 * frame into an alpha and a growing scale for a logo layer and a stretched glow.
 */
using System;
using System;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class UpgradeAura : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            // A starting frame of 4 sets the timeline that Draw reads: alpha rises over frame 4 to
            // 3, holds at 1 down to frame 1, then follows frame down to 0.
            p.frame = 4;
            p.size = size;
            p.loc = loc;
            // Trajectory and spin are zeroed so the aura stays where it was placed.
            p.traj = new Vector2(0);
            p.rotation = 0;
            p.rDir = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        
        public override void Update(Particle p, float frameTime)
        {
            float oldframe = p.frame;
            base.Update(p, frameTime);
            
            // base.Update may clear exists; returning here stops emitters from being spawned by an
            // aura that has ended.
            if (!p.exists) return;
            
            // Emission happens only when the integer part of frame*30 changes. For example, frame
            // 3.50 → 3.48 gives 105 → 104, so one pair is emitted; below frame 1 nothing is
            // emitted.
            if (p.frame > 1 && (int)(p.frame * 30) != (int)(oldframe * 30))
            {
                
                ParticleManager.AddBackAdditiveParticle(32, p.loc + Rand.GetRandomVec2(-80, 80, -100, 0),
                    Rand.GetRandomVec2(0, 0, -100, 0), 1,
                    (float)Math.PI / 2, 0, 0);
                
                ParticleManager.AddAdditiveParticle(17, p.loc + Rand.GetRandomVec2(-80, 80, -20, 0),
                    Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1), 0, -1,-1);
            }
            
        }

        public override void Draw(Particle p, float brite)
        {
            
            
            // Worked values: frame 4 → alpha 0, frame 3.5 → 0.5, frame 2 → 4-2 = 2 capped to 1,
            // frame 0.5 → 0.5.
            float alpha = (4-p.frame);
            if (alpha > 1)
                alpha = 1;
            if (p.frame < 1)
                alpha = p.frame;
            
            // The logo layer uses sprite 14 from the logo texture. Its scale is
            // 0.5*(1+(6-frame)*0.1), which is 0.6 at frame 4 and 0.8 at frame 0, drawn at 35% of
            // alpha.
            Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 14, 
                new Vector2(1,1) * ScrollManager.cannedDepth[0]*0.5f*(1+(6-p.frame)*0.1f), (float)Math.PI, 1, 0.9f,0.8f, alpha*0.35f);
            
            
            // The glow is sprite 0 at a 1 by 0.2 aspect, scaled by (6-frame): 2 at the start and 6
            // at frame 0, so it widens as it fades.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, 
                new Vector2(1,0.2f) * ScrollManager.cannedDepth[0]*(6-p.frame), p.rotation, 1, 0.9f,0.8f, alpha);
                

                
            base.Draw(p, brite);
        }

    }
}
