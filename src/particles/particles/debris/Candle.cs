/*
 * Animates a short puff sprite that first flies along its trajectory and then spins and slows. For
 * the first 0.3 of its 0.5 frame budget, Update points the sprite along its motion; after that it
 * spins at rDir. After base.Update, it damps speed each time frame crosses a multiple of 0.2. Draw
 * stretches and fades the sprite using the same elapsed value.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class Candle:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The sprite index is stored in flags, so p.flags does not keep the caller's flags
            // value.
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;

            p.frame = 0.5f;

            p.rDir = Rand.GetRandomFloat(-9f, 9f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

            // 0.5 - frame is the elapsed time; below 0.3 the rotation tracks the heading of traj.
            if ((0.5f - p.frame) < 0.3f)
                p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
            else
                p.rotation = p.rotation + (p.rDir * frameTime);

            base.Update(p, frameTime);
            if (!p.exists)
                return;

            // Detects frame crossing a multiple of 0.2 during this step, for example 0.41 to 0.39,
            // and cuts speed by a quarter each time.
            if ((int)(p.frame * 5f) != (int)(frame * 5f))
            {
                p.traj *= 0.75f;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float scale = 1f;
            float rot = 1f;

            float frame = 0.5f - p.frame;

            // Before 0.3 has elapsed, X scale shrinks from 2 to 1 while Y scale grows from 0 to 1.
            // After that, both grow by the extra elapsed time, so at 0.4 elapsed they are 1.1.
            if (frame < 0.3f)
            {
                scale = 1f + (0.3f - frame) / 0.3f;
                rot = frame / 0.3f; ;
            }
            else
            {
                scale = 1f + (frame - 0.3f);
                rot = 1f + (frame - 0.3f);
            }

            // The fade happens only near the end: alpha is capped at 0.25 and drops below the cap
            // once frame is under 0.05.
            float alpha = p.frame * 5f;

            if (alpha > 0.25f)
                alpha = 0.25f;

            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(scale, rot) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1f, 1f, 1f, alpha);
            base.Draw(p, brite);
        }
    }
}
