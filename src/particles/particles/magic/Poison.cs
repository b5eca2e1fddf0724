/*
 * Drives a spinning poison particle that later stretches and fades. Init randomizes its spin, a
 * draw value in flags and a type in aux. Update spins and slows it, and once rotation crosses ±π
 * it snaps to π, adds 100 to aux and stores the current frame in rDir. Draw treats aux >= 100 as
 * that second phase and uses aux % 100 to recover the type.
 */
using System;
using ProjectTower.character;
using ProjectTower.texturesheet;
using MapEdit;
using ProjectTower.hit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.particles.particles.magic
{
    class Poison : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            //store our params
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // The rotation and flags arguments are ignored: rotation starts within 0.2 of π, and
            // flags gets a random value that Draw passes as its second argument.
            p.rotation = (float)Math.PI + Rand.GetRandomFloat(-.2f, .2f);
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;

            //default
            p.frame = Rand.GetRandomFloat(0.9f,1);
            p.rDir = Rand.GetRandomFloat(-2, 2);

            //type
            p.aux = Rand.GetRandomInt(0, 10); //poisonType

            base.Init(p, loc, traj, size, rotation, flags,owner);
        }


        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            
            float oldFrame = p.frame;
            float oldRot = p.rotation;

            //rotate
            if(p.aux < 100)
                p.rotation += p.rDir * frameTime;

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            if(p.aux < 100)
            {
                //slow down with time
                if (oldFrame > .6f && p.frame <= .6f)
                {
                    // Comparing old and new frame fires each cut once, as frame falls through 0.6
                    // and then 0.4, leaving speed at 0.125 and spin at 0.25 of their start.
                    p.traj *= 0.5f;
                    p.rDir *= .5f;

                }
                if (oldFrame > .4f && p.frame <= .4f)
                {
                    p.traj *= 0.25f;
                    p.rDir *= .5f;
                }

                //check for stop
                if ((p.rotation < MathHelper.Pi && oldRot >= MathHelper.Pi) || 
                    (p.rotation > MathHelper.Pi && oldRot <= MathHelper.Pi) 
                      || (p.rotation < -MathHelper.Pi && oldRot >= -MathHelper.Pi) ||
                     (p.rotation > -MathHelper.Pi && oldRot <= -MathHelper.Pi))
                {
                    p.rotation = MathHelper.Pi;
                    p.aux += 100;
                    p.rDir = p.frame;
                }
            }
        }



        public override void Draw(Particle p, float brite)
        {
            float type = p.aux % 100;

            float xInc = 1f;
            float yInc = 1f;
            float alphaMod = 0.25f;

            if (p.aux >= 100)
            {//wind up
                // ip grows from 0 at the stop towards 1 as frame shrinks: with rDir 0.5 and frame
                // 0.25, ip is 0.5, giving yInc 1.5 (3.5 when traj.Y is below -100) and xInc 0.25.
                float ip = 1f - p.frame / p.rDir;

                float fall = 1f;
                if (p.traj.Y < -100)
                {
                    fall = 5f;
                    alphaMod = alphaMod + ip;
                }

                yInc *= 1f + ip * fall;
                xInc *= (1f- ip) * (1f - ip);

            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),p.flags, (new Vector2(xInc,yInc))* ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * .1f) * 2f, p.rotation,type/20f + .5f,type/10f,1f,p.frame * alphaMod);

            base.Draw(p, brite);
        }
    }
}
