/*
 * Animates a slowly spinning wisp with a random sprite that fades in over its first 0.5 of frame
 * and then fades out. Update saves frame before base.Update, so it can brake traj and spin on the
 * step where frame crosses a threshold. Draw derives both size and alpha from the remaining frame.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class StatueWisp:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;

            p.frame = 1.5f;

            p.rDir = Rand.GetRandomFloat(-2f, 2f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

            p.rotation = p.rotation + (p.rDir * frameTime);

            base.Update(p, frameTime);

            if (!p.exists)
                return; 
            if (frame > 1.5f && p.frame <= 1.5f)
            {
                p.traj *= 0.1f;
                p.rDir *= 0.5f;
            }
            // On the step where frame drops past 1.4, speed falls to a tenth and spin falls to
            // half.
            if (frame > 1.4f && p.frame <= 1.4f)
            {
                p.traj *= 0.1f;
                p.rDir *= 0.5f;
            }
      

        }

        public override void Draw(Particle p, float brite)
        {
            // Above frame 1, alpha is frame * 0.15 * (1.5 - frame) * 2, which is 0 at 1.5 and 0.15
            // at 1. Below 1, alpha is frame * 0.15. Size grows by 0.1 per unit of frame below 1
            // and is slightly smaller than size above it.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f), p.rotation, 1f, 1f, 1f, p.frame * 0.15f * (p.frame>1?(1.5f - p.frame) * 2f : 1));
            base.Draw(p, brite);

        }
    }
}
