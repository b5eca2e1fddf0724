/*
 * Short-lived tendency fragments in three variants chosen by flags. Init scatters each fragment up
 * to 20 units from the origin and throws it against the incoming trajectory. Update moves it
 * linearly and spins only variant 1. Draw gives each variant its own sprite, scale, tint and
 * alpha.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class TendencyBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            // The base life is 0.1–0.2 seconds; variant 1 doubles it and variant 2 halves it.
            p.frame = Rand.GetRandomFloat(0.1f, 0.2f);
            // size is scaled by 100 and then each case takes a random fraction of it. For example,
            // size 0.2 gives p.size in 0–20.
            size *= 100;

            switch (flags)
            {
                case 3:
                    p.size = Rand.GetRandomFloat(0,1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 20;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
                case 1:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                        p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 20;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.frame *= 2f;
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
                case 2:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 20;
                    // Variant 2 is thrown five times harder than the others (times -50 instead of
                    // -10).
                    p.traj *= -50;
                    // rDir is 0–1 here, and Draw reuses it as the green channel and a tenth of it
                    // as the blue channel, so each streak gets its own shade. Update does not spin
                    // this variant.
                    p.rDir = Rand.GetRandomFloat(0,1);
                    p.frame *= 0.5f;
                    break;
            }
            // Flags other than 1–3 match no case, so size and aux are not set and Draw renders
            // nothing for them.
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            // Only variant 1 spins, at ten times its rDir.
            if(p.flags == 1)
                p.rotation += p.rDir * frameTime*10;
            if (p.frame <= 0) p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            switch (p.flags)
            {
                case 3:
                    // Variant 3 is a blue-tinted sprite from aux at 0.125 of size.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.125f * p.size, p.rotation, 0.25f, 0.5f, 1f,
                                                                           p.frame*1f);
                    break;
                case 2:
                    // Variant 2 is a thin 1 by 0.1 streak of sprite 0 whose scale, 0.5*(1.2 -
                    // frame), ignores p.size. Its alpha is frame*5, so a frame of 0.1 or less
                    // gives at most 0.5.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                                                                       new Vector2(1, 0.1f) * ScrollManager.cannedDepth[0] * 0.5f*(1.2f-p.frame), p.rotation, 1, p.rDir, p.rDir * 0.1f,
                                                                       p.frame * 5f);
                    break;
                case 1:
                    // Variant 1 uses the same shape as variant 3 with a dim green tint.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.125f, p.rotation, 0.35f, 0.5f, 0.2f,
                                                                           p.frame*1f);
                    break;
            }
        }
    }
}
