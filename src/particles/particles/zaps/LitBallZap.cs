/*
 * A lightning particle that spins fast and ends on a hit or a wall. It draws a flickering segment
 * and, early in its life, a shrinking glow.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.zaps
{
    class LitBallZap : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt((int)ParticleSettings.SettingName.zap_seg0, (int)ParticleSettings.SettingName.zap_seg2);
            p.owner = owner;
            p.frame = 0.5f;
            p.rDir = Rand.GetRandomFloat(-9f, 9f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // There are four substeps, each calling base.Update with the full frameTime. The hit
            // and wall test runs before each one and sets frame to -1, and the loop stops once the
            // particle is gone.
            for (int i = 0; i < 4; i++)
            {
                p.rotation += p.rDir * frameTime;
                if (HitManager.CheckHit(p) || ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                    p.frame = -1;
                base.Update(p, frameTime);
                if (!p.exists)
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The scale is re-rolled between 0 and 1 on every draw, which makes the segment
            // flicker.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0f, 1f) , p.rotation, 1, 1, 1, p.frame);
            // The glow shows only while frame is above 0.3. Its scale (frame - 0.3)·50 is 10 at
            // spawn (0.5) and 2.5 at 0.35.
            if (p.frame > 0.3f)
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (p.frame - 0.3f) * 50f, p.rotation, 0.1f, 0.1f, 1, p.frame * 5);
            base.Draw(p, brite);
        }
    }
}
