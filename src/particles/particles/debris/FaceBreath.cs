/*
 * Animates a breath puff with a random sprite, lifetime, spin and tint. It halves its speed each
 * time frame crosses 0.75, 0.5 or 0.25. Update also slows a fast-rising puff once frame is under
 * 0.5. Draw grows and fades the puff as frame runs out.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class FaceBreath:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(41,50);
            p.owner = owner;

            p.frame = Rand.GetRandomFloat(0.5f, 1f);

            p.rDir = Rand.GetRandomFloat(-5f, 5f);

            // The value from Rand.GetRandomInt(0, 10) tints the first two colour multipliers in
            // Draw through 0.6 + aux / 9; for example, aux 9 gives 1.6.
            p.aux = Rand.GetRandomInt(0, 10);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

            // Only upward speeds faster than 50 are slowed, by adding 1500 per unit time, so the
            // puff eases off its rise late in life.
            if (p.frame < 0.5f && p.traj.Y < -50f)
                p.traj.Y += frameTime * 1500f;

            p.rotation = p.rotation + (p.rDir * frameTime);

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            // Each threshold fires once, on the step where frame drops past it. A puff that starts
            // below 0.75 skips that first halving.
            if (frame > 0.75f && p.frame <= 0.75f)
                p.traj *= 0.5f;

            if (frame > 0.5f && p.frame <= 0.5f)
                p.traj *= 0.5f;

            if (frame > 0.25f && p.frame <= 0.25f)
                p.traj *= 0.5f;
      
         
        }

        public override void Draw(Particle p, float brite)
        {
            float baseBrite = 0.6f + (p.aux) / 9f;

            // Size grows by 0.3 per unit of frame used up, and alpha is frame * 0.3.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.3f), p.rotation, baseBrite, baseBrite, 1f, p.frame * 0.3f);

            base.Draw(p, brite);
        }
    }
}
