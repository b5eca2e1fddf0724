/*
 * A bouncing spark that falls under gravity and, late in its life, slows and jitters. It is drawn
 * as a streak along its velocity.
 */
using Microsoft.Xna.Framework;
using ProjectTower.particles;
namespace ProjectTower.particles.particles.zaps
{
    class Spark : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = 0;
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.3f, .7f);
            p.rDir = Rand.GetRandomFloat(-9f, 9f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float nextFrame = p.frame;
            // Each axis moves and collides separately. A blocked axis returns to its old value and
            // reverses at 0.9 of its speed, so a spark can slide along a wall.
            Vector2 oldLoc = p.loc;
            p.loc.X += p.traj.X * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
            {
                p.loc.X = oldLoc.X;
                p.traj.X *= -0.9f;
            }
            // Gravity adds 2500 per unit of frameTime to the Y speed.
            p.traj.Y += frameTime * 2500;
            p.loc.Y += p.traj.Y * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, true, 00f))
            {
                p.loc.Y = oldLoc.Y;
                p.traj.Y *= -0.9f;
            }
            p.frame -= frameTime;
            // On the update that crosses 0.3, speed drops once to 40 percent. After that, each
            // 1/30 step adds a random kick scaled by 200.
            if (p.frame < 0.3f && nextFrame >= 0.3f)
                p.traj *= 0.4f;
            if (p.frame < 0.3f && (int)(p.frame * 30) != (int)(nextFrame * 30))
                p.traj += Rand.GetRandomVec2(-1, 1, -1, 1) * 200;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Rotation and length are recomputed from velocity on each draw. Length is
            // speed·0.0005, so speed 1000 gives 0.5.
            p.rotation = Trig.GetAngle(new Vector2(0, 0), p.traj);
            float size = Trig.GetDist(new Vector2(0,0), p.traj) * 0.0005f;
            float width = 0.2f;
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(size, width) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 0.1f, 0.1f, 1, p.frame * 8);
            // Below frame 0.5 the white core is skipped at random with chance (0.5 - frame)·2, for
            // example 0.5 at frame 0.25. That return also skips base.Draw.
            if (p.frame < 0.5f && Rand.CoinToss((0.5f - p.frame) * 2f))
                return;
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(size, 0.02f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 8);
            base.Draw(p, brite);
        }
    }
}
