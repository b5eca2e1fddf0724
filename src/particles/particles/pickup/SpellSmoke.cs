/*
 * Draws a spinning smoke puff whose look depends on the caller's flags and which grows and shifts
 * its Draw arguments as p.frame falls. Init keeps the caller's flags in p.aux and puts a random
 * sprite index in p.flags, and Draw reads both back.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
#endregion

namespace ProjectTower.particles.particles.pickup
{
    class SpellSmoke : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.aux = flags;
            // The sprite index comes from Rand.GetRandomInt(41, 50), and the caller's value now
            // lives in aux.
            p.flags = Rand.GetRandomInt(41,50);
            p.owner = owner;

            p.frame = Rand.GetRandomFloat(0.5f,1f);
            p.rDir = Rand.GetRandomFloat(-2.0f, 2.0f);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Brakes upward (negative Y) velocity at 1500 per second squared until Y is no longer
            // below -50, and spins at rDir.
            if (p.frame < 0.5f && p.traj.Y < -50)
                p.traj.Y += (frameTime * 1500);

            p.rotation += p.rDir * frameTime;


            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            int type = p.aux;

            // Caller flags 26, 27 and 39 use a Draw argument set with 0.5 and 0 held fixed; any
            // other value uses arguments that all vary with frame.
            if (type == 26 || type == 27 || type == 39)
            {
                // The scale grows by (1 - frame) * 0.1 on top of size, so frame 0.5 adds 0.05.
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, Vector2.One * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f), p.rotation, 0.5f, p.frame*0.5f+0.5f, 0f, p.frame);
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, Vector2.One * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f), p.rotation, 1f - p.frame, p.frame*0.55f, p.frame, p.frame * 0.85f);
            }

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
