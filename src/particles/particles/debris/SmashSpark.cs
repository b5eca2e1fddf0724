/*
 * Draws a hit spark: a sprite aligned with its velocity that starts a tenth of its trajectory
 * ahead of the given location. Each Update runs the base update twice, so base-class behaviour is
 * applied at double rate. Draw shows the spark as a long thin streak that shrinks to a plain
 * sprite as frame falls to 0.1.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    /// <summary>
    /// A spark in a bunch from a hit.
    /// </summary>
    class SmashSpark:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The sprite index is fixed, so p.flags does not keep the caller's flags.
            p.flags = 166;
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.15f, 0.3f);

            // The angle is measured from zero to traj, the reverse argument order from the other
            // debris particles.
            p.rotation =(Trig.GetAngle(Vector2.Zero,p.traj));

            p.loc = p.loc + p.traj * 0.1f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {

            TrimFrame(p);
            
            // Stops at once if the first pass removed the particle.
            for (int i = 0; i < 2; i = i + 1)
            {
                base.Update(p, frameTime);
                if (!p.exists)
                    return;
            }
        }

        public override void Draw(Particle p, float brite)
        {

            float w = 1f;
            float h = 1f;
            // Above frame 0.1 the spark is stretched: frame 0.2 gives width 11 and height 0. It
            // settles to 1 by 1 when frame reaches 0.1.
            if (p.frame > 0.1f)
            {
                w = w + (p.frame - 0.1f) * 100f;
                h = h - (p.frame - 0.1f) * 10f;
            }

            // Alpha is frame * 15, so it stays above 1 until frame drops below about 0.067.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags,
                new Vector2(w, h) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1f, 1f, 1f, p.frame * 15f);


            base.Draw(p, brite);
        }
    }
}
