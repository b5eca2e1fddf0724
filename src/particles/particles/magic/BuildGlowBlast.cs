/*
 * Moving blast particle with a starting frame value of 3. Each time its frame value crosses a
 * multiple of 1/60, it drops a type-102 particle at its position into the back additive list with
 * slight random drift and a small rotation jitter. It is removed as soon as HitManager reports a
 * hit. Draw fades it in and out, adds a short growing flash at the start and registers a constant
 * map light every frame.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    class BuildGlowBlast : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 3f;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }


            if ((int)(oldFrame * 60) != (int)(p.frame * 60))
            {
                // The drift is at most 60 per axis and the rotation jitter is ±0.1 rad. Flags and
                // owner are both -1.
                ParticleManager.AddBackAdditiveParticle(102, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 60, 0f, p.rotation + Rand.GetRandomFloat(-1, 1f) * 0.1f, -1, -1);
            }

            // The hit test runs after the trail particle is spawned, so the tick that ends the
            // blast still leaves one trail piece.
            if (ProjectTower.hit.HitManager.CheckHit(p))
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            
            // Fade in over the first unit of frame and fade out over the last. For example, frame
            // 2.5 gives 0.5, frame 1.5 gives 1 and frame 0.4 gives 0.4.
            float alpha = 3f - p.frame;
            if (alpha > 1f)
            {
                alpha = 1;
            }
            if (p.frame < 1f)
            {
                alpha *= p.frame;
            }
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
            
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 1f, p.rotation, 1, 0.5f, 0.2f, alpha);

            // Flash for the first 0.1 of frame, drawn at full alpha. Its scale is (frame - 2.9) *
            // 120 + 1, so frame 3.0 gives 13, 2.95 gives 7 and 2.9 gives 1.
            if (p.frame > 2.9f)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * ((p.frame - 2.9f) * 120 + 1), p.rotation, 1, 0.5f, 0.2f, 1);
            }

            ProjectTower.map.MapMgr.glowMgr.Add(0, screenLoc, 0.25f, 0.25f, 0.25f, ScrollManager.cannedDepth[0] * 8, 0);
            
            base.Draw(p, brite);
        }
    }
}
