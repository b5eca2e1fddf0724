/*
 * Draws a streak that slides along a random direction through p.loc, plus a second, randomly
 * chosen sprite that shows only near the streak's brightest point. Init fixes frame at 0.25, and
 * Draw derives both position and fade from it.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
#endregion

namespace ProjectTower.particles.particles.pickup
{
    class SpellBlade : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            // This is the sprite index for the second layer; the caller's flags value is not kept.
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;

            p.frame = 0.25f;
            p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            p.rDir = Rand.GetRandomFloat(-2.0f, 2.0f);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Brakes upward (negative Y) velocity at 1500 per second squared, and stops adding
            // once Y is no longer below -50.
            if (p.frame < 0.5f && p.traj.Y < -50)
                p.traj.Y += (frameTime * 1500);

            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // The offset along the rotation is proportional to frame - 0.125. At frame 0.25 the
            // main streak sits 0.125 * 2400 = 300 units out, at 0.125 it is centered, and below
            // that it crosses to the other side.
            Vector2 rotLoc = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * (p.frame - 0.125f);
            // The fade peaks at frame 0.125; frame 0.2 gives (0.25 - 0.2) * 8 = 0.4.
            float fm = p.frame > 0.125f ? 0.25f - p.frame : p.frame;

            fm *= 8;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + rotLoc * 2400), 0, new Vector2(1, 0.1f) * MapEdit.ScrollManager.cannedDepth[0] * 1.0f, p.rotation, 1.0f, 1.0f, 1.0f, fm);

            // The second layer shows only while fm exceeds 0.5, rescaled to 0..1; at frame 0.125
            // it is (1 - 0.5) * 2 = 1.
            fm -= 0.5f;

            if (fm > 0)
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + rotLoc * 1200), p.flags, new Vector2(1, 0.2f) * MapEdit.ScrollManager.cannedDepth[0] * 1.0f, p.rotation, 1.0f, 1.0f, 1.0f, fm * 2);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
