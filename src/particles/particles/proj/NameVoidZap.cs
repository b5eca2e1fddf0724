/*
 * Runs a void zap that homes on a character, or a brief flash when flags is -1. flags is kept in
 * aux as the target index. A zap starts at frame 3 and drifts while slowing until frame 2, then
 * turns toward the target and speeds up until it hits something. Flash mode starts at 0.25 and
 * only runs the base update. Draw fades the flash in and out, and for a zap it layers a faint
 * glow, a streak that stretches once homing starts, and a sprite picked from 65 to 67.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class NameVoidZap : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0.0f;
            p.aux = flags;
            p.flags = Rand.GetRandomInt(65, 67);
            p.owner = owner;
            p.frame = 3f;
            if (p.aux == -1)
            {
                p.frame = 0.25f;
                p.rotation = Rand.GetRandomFloat(0f, 6.2831855f);
            }

            p.rDir = Rand.GetRandomFloat(-10f, 10f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists || p.aux == -1)
                return;
            // On each 0.1 step of frame the zap jumps to a random angle and takes a new spin rate
            // of -10 to 10.
            if ((int)(frame * 10f) != (int)(p.frame * 10f))
            {
                p.rotation = Rand.GetRandomFloat(0.0f, 6.2831855f);
                p.rDir = Rand.GetRandomFloat(-10f, 10f);
            }

            p.rotation += p.rDir * frameTime;
            // Above frame 2, drift slows by 0.6 per 0.1 step, so ten steps leave about 0.6% of the
            // launch speed.
            if (p.frame > 2.0 && (int)(p.frame * 10f) != (int)(frame * 10f))
                p.traj *= 0.6f;
            // On the tick frame crosses 2, the zap aims at the target raised by up to 100 at speed
            // 400. From then on p.size holds the heading angle, which Draw uses as the rotation
            // for its glow and streak.
            if (frame > 2.0 && p.frame <= 2.0 && p.aux > -1)
            {
                var toTarget = CharMgr.character[p.aux].loc + Rand.GetRandomVec2(0.0f, 0.0f, -100f, 0.0f) - p.loc;
                toTarget.Normalize();
                p.traj = toTarget * 400f;
                p.size = Trig.GetAngle(new Vector2(), p.traj);
            }

            if (p.frame < 2.0)
            {
                // After homing, speed grows by 1.3 per 0.1 step (400, 520, 676), and only now does
                // terrain end the zap.
                if ((int)(p.frame * 10f) != (int)(frame * 10f))
                    p.traj *= 1.3f;
                if (CharCols.TestCol(p.loc))
                    p.frame = -1f;
            }

            // A character hit ends the zap in any phase.
            if (!HitManager.CheckHit(p))
                return;
            p.frame = -1f;
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.aux == -1)
            {
                var fade = p.frame;
                // The flash peaks at 0.5 at frame 0.125 and is 0 at both ends; frame 0.2 gives
                // (0.25 - 0.2) × 4 = 0.2.
                if (p.frame > 0.125)
                    fade = 0.25f - fade;
                var alpha = fade * 4f;
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0,
                    new Vector2(1f, 4f) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0.5f, 1f), 0.0f, 1f, 1f, 1f, alpha);
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
                    Rand.GetRandomInt(65, 67), new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0.5f, 1f),
                    p.rotation, 1f, 0.5f, 0.5f, alpha);
            }
            else
            {
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0,
                    new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0.5f, 1f), p.size, 1f, 1f, 1f, 0.2f);
                float stretch = 1f;
                // Stretch stays 1 while drifting, jumps to 3 at frame 2, and grows by 4 per unit
                // after that; frame 1.5 gives 1 + 1 × 4 = 5.
                if (p.frame < 2.0)
                    stretch += (2.5f - p.frame) * 4f;
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0,
                    new Vector2(stretch, 1f) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0.2f, 0.3f), p.size, 1f, 1f, 1f,
                    p.frame * 8f);
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
                    Rand.GetRandomInt(65, 67), new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(0.2f, 0.3f),
                    p.rotation, 1f, 0.0f, 0.0f, p.frame * 8f);
            }

            base.Draw(p, brite);
        }
    }
}
