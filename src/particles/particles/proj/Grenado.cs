/*
 * Simulates a thrown bomb with its own movement and a 1.1 s fuse in p.frame, ending in an
 * explosion of effect particles, a ring of owner-tagged particles and a screen quake. p.aux is 1
 * while the bomb moves and 0 once it has settled. Update never calls base.Update, so all motion,
 * bouncing and timing happen here. The fuse runs in both states, so a settled bomb still explodes
 * on time.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.audio;
using MapEdit;
#endregion

namespace ProjectTower.particles.particles.proj
{
    class Grenado : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;

            p.frame = 1.1f;
            p.rotation = MathHelper.PiOver2;
            p.aux = 1;

            if (traj.X < 0)
                p.rDir = -2.0f;
            else
                p.rDir = 2.0f;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            if (p.aux == 1)
                p.traj.Y += (frameTime * 2500);

            // Y and X are moved and tested separately, so a floor hit and a wall hit are each
            // undone on their own axis without stopping motion on the other.
            Vector2 oldLoc = p.loc;

            // With aux 0 this whole block is skipped, so a settled bomb neither moves nor spins.
            if (p.aux == 1)
            {
                p.rotation += p.rDir * frameTime * 20;

                p.loc.Y += p.traj.Y * frameTime;                

                if (CharCols.TestCol(p.loc))
                {
                    // Falling faster than 100 units/s bounces back at half speed. Slower downward
                    // impacts settle the bomb for good; a ceiling hit stops the rise.
                    if (p.traj.Y > 100.0f)
                    {
                        p.loc.Y = oldLoc.Y;
                        p.traj.Y *= -0.5f;
                        p.traj.X *= 0.5f;
                        p.rDir = Rand.GetRandomFloat(-2.0f, 2.0f);
                    }
                    else
                    {
                        p.loc.Y = oldLoc.Y;
                        if (p.traj.Y < 0)
                            p.traj.Y = 0;
                        else
                            p.aux = 0;
                    }
                }
                

                // On a wall hit, X is restored, the horizontal speed is reversed at 40% and a new
                // spin is picked.
                p.loc.X += p.traj.X * frameTime;

                if (CharCols.TestCol(p.loc))
                {
                    p.loc.X = oldLoc.X;
                    p.traj.X *= -0.4f;
                    p.rDir = Rand.GetRandomFloat(-2.0f, 2.0f);
                }
            }

            p.frame -= frameTime;            

            // Smoke is emitted only for the first 0.1 s of the fuse, with a size growing as (1.1 -
            // frame) * 10.
            if (p.frame > 1.0f && (int)(p.frame * 60) != (int)(oldFrame * 60))
            {                
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1.0f) * (1.1f - p.frame) * 10.0f, 0, 0);
            }

            if (p.frame <= 0)
            {
                Sound.Play3DSound("explode", p.loc);

                p.exists = false;

                // Debris spawns at the position held before this update's move.
                for (int loop = 0; loop < 4; loop++)
                    ParticleManager.AddAdditiveParticle(56, oldLoc, Rand.GetRandomVec2(-600, 600.0f, -600.0f, 0.0f), 0.5f);

                for (int loop = 0; loop < 8; loop++)
                    ParticleManager.AddAdditiveParticle(57, oldLoc, Rand.GetRandomVec2(-600, 600.0f, -600.0f, 600.0f), 1.0f);

                ParticleManager.AddAdditiveParticle(58, oldLoc, Vector2.Zero, 3.0f);

                // 24 particles go out at 15-degree steps from a point 20 units up, alternating in
                // speed: even loops move at 1000 and odd loops at 500. For example, loop 3 goes at
                // 45 degrees with speed 500.
                for (int loop = 0; loop < 24; loop++)
                {
                    Vector2 theTraj = new Vector2((float)Math.Cos((float)loop / 24.0f * MathHelper.TwoPi),
                                                  (float)Math.Sin((float)loop / 24.0f * MathHelper.TwoPi));

                    ParticleManager.AddNormalParticle(60, p.loc + new Vector2(0, -20), theTraj * 500 * (loop % 2 == 0 ? 2 : 1), 0, 0, -1, p.owner);
                }

                QuakeManager.SetQuake(1.0f, p.loc);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 75, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1.0f, 1.0f, 1.0f, 1.0f);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
