/*
 * Spins a small glow sprite at a random rate and draws it as two thin crossed strips plus a
 * square, all sharing one rotation and a fade value taken from p.frame. Init ignores the rotation
 * argument and picks a random one; Update only advances the spin before deferring to BaseParticle.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
#endregion

namespace ProjectTower.particles.particles.pickup
{
    class GoldGlow : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);

            p.flags = flags;
            p.owner = owner;

            p.frame = 0.5f;
            // Spin rate in radians per second, uniform in [-10, 10]; Update multiplies it by
            // frameTime.
            p.rDir = Rand.GetRandomFloat(-1.0f, 1.0f) * 10;

            p.grounded = false;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;

            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // The fade is a triangle over frame, which Init sets to 0.5: frame 0.5 gives 0, frame
            // 0.25 gives the peak of 0.5 after doubling, and frame 0.1 gives 0.2.
            float frame = p.frame;

            if (p.frame > 0.25f)
                frame = 0.5f - p.frame;

            frame *= 2;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1.0f, 0.1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1.0f, 0.8f, 0.25f, frame);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(0.1f, 1.0f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1.0f, 0.8f, 0.25f, frame);
            // The square uses half the fade of the two strips.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1.0f, 1.0f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1.0f, 0.8f, 0.25f, frame * 0.5f);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
