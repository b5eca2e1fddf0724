/*
 * Moves a spray bit with a random sprite and starting angle. An acceleration toward negative Y
 * pushes it up, its upward speed is capped at 200, and while capped it drifts toward +X. It grows
 * and fades over a frame budget of 2.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class EndWaterSplashBit:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, (float)(Math.PI * 2));
            p.flags = Rand.GetRandomInt(145,151);
            p.owner = owner;

            p.frame = 2f;

            p.rDir = Rand.GetRandomFloat(-1, 1);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

            p.rotation = p.rotation + (p.rDir * frameTime);

            // The acceleration points toward negative Y, opposite to the boulder's gravity, so the
            // bit rises.
            p.traj.Y = p.traj.Y - (frameTime * 1000f);
            
            // Once the cap is reached, each step adds 100 per unit time to traj.X instead of
            // adding more vertical speed.
            if (p.traj.Y < -200)
            {
                p.traj.X += 100f * frameTime;
                p.traj.Y = -200;
            }

            
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {

            // Size grows from size at frame 2 to size + 1 at frame 0, while alpha falls from 0.5
            // to 0.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (2f - p.frame) * 0.5f), p.rotation, 1f, 1f, 1f, p.frame * 0.25f);

            base.Draw(p, brite);
        }
    }
}
