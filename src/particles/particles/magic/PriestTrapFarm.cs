/*
 * Spawns and runs the priest's trap field: one invisible emitter particle scatters timed trap
 * particles of type 139 around its position. When the game is enhanced, new trap positions are
 * rerolled until no existing type 139 particle in list 5 lies within 250 units. Each trap arms
 * after a short delay, calls HitManager.CheckHit while armed, and on its first hit plays a sound,
 * sheds sparks and shuts off its circle. Trap drawing builds a spinning rune from logo texture
 * frames, a core, sparks, glows and a flash whose timing all comes from the frame countdown.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.audio;
using ProjectTower.hit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.magic
{
    class PriestTrapFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            // The emitter lives for 4 units of frame and draws nothing.
            p.frame = 4.0f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float queueFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;

            //for now just going to make every frame slot add a new thing with random offset
            if((int)(queueFrame*2) != (int)(p.frame*2))
            {


                Vector2 particleLocation = p.loc + Rand.GetRandomVec2(-800, 800, -400, 800);
                if(GameModeMgr.IsGameEnhanced())
                {
                    // Each failed placement rerolls. After every three straight failures the
                    // horizontal range widens by half of 800 (800, then 1200, then 1600), so a
                    // crowded area pushes traps further out. Vertical range never changes.
                    int iterations = 0;
                    float ErrorStep = 1.0f;
                    while (CheckParticleOverlap(particleLocation) == true)
                    {
                        iterations++;
                        particleLocation = p.loc + Rand.GetRandomVec2(-800 * ErrorStep, 800 * ErrorStep, -400, 800);
                        if (iterations > 2)
                        {
                            ErrorStep += 0.5f;
                            iterations = 0;
                        }
                    }
                }
                // The emitter's size, flags and owner are passed on to the trap.
                ParticleManager.AddAdditiveParticle(139, particleLocation, Vector2.Zero, p.size, 0, p.flags, p.owner);
            }
        }
        


        /// <summary>
        /// Returns true if any type 139 particle in particle list 5 is within 250 units of trapLoc.
        /// </summary>
        private bool CheckParticleOverlap(Vector2 trapLoc)
        {
            for (int n = 0; n < ParticleManager.particleList[5].particle.Length; n++)
            {
                Particle particle = ParticleManager.particleList[5].particle[n];
                if (particle.type == 139)
                {
                    float dx = particle.loc.X - trapLoc.X;
                    float dy = particle.loc.Y - trapLoc.Y;
                    float Dist = (float)Math.Abs(Math.Sqrt(dx * dx + dy * dy));
                    if (Dist <= 250)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Draw(Particle p, float brite)
        {
        }
    }


    class PriestTrap : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size,
            float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            // Trap lifetime: frame starts at 5 and drops 0.6 per unit of frameTime, so it lasts
            // about 8.3 units and arms after about 1.7, once frame is below 4.
            p.frame = 5.0f;
            p.aux = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            p.frame -= frameTime * 0.6f;
            // Detect opponents while the trap is active
            if (p.aux == 1 && p.frame < 4.0f && HitManager.CheckHit(p))
            {
                Sound.Play3DSound("sorchit", p.loc, 0);
                p.aux = 0; //turn off circle from here on

                // Add edge sparkle
                for (int n = 0; n < 8; n++)
                {
                    // AddAdditiveParticle returns a particle index, or -1 when none was added, and
                    // only valid indices get aux 5.
                    int spark = ParticleManager.AddAdditiveParticle(71,
                        p.loc + Rand.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 50, Rand.GetRandomVec2(-1.0f, 1.0f, -1.0f, 1.0f) * 80,
                        Rand.GetRandomFloat(0.1f, 3.0f), 0, -1, p.owner);
                    if (spark > -1)
                        ParticleManager.particleList[5].particle[spark].aux = 5;
                }
            }
            if (p.frame <= 0)
                p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            float depth = ScrollManager.cannedDepth[0];
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc, 0);

            // Fades in over the first part of life (frame 4.9 gives 0.05) and fades out over the
            // last 0.5 (frame 0.25 gives 0.5).
            float alpha = 1;
            if (p.frame > 4.8f)
                alpha = (5.0f - p.frame) / 2.0f;
            if (p.frame < 0.5f)
                alpha = p.frame / 0.5f;

            // Draw the sphere
            if (p.aux == 1)
                Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 0, depth * new Vector2(1.0f, 1.0f) * 2, p.frame, 0.9f, 1.0f, 0.9f, alpha * 0.5f);

            // Two layered ring sets, the second 10 percent larger and turned by 1 radian. While
            // frame is above 4 they grow from 0 to full size as mult goes 5 - frame.
            for (int n = 0; n < 2; n++)
            {
                float scale = 1 + n / 10.0f;
                Vector2 scale2 = new Vector2(scale, scale);
                float mult = 1;
                if (p.frame > 4)
                    mult = 5 - p.frame;


                Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(loc, 10, depth * scale2 * 0.175f * mult, p.frame + n, 0.9f, 1.0f, 0.9f, alpha);
                Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(loc, 11, depth * scale2 * 0.175f * mult, -p.frame + n, 0.9f, 1.0f, 0.9f, alpha);
                Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(loc, 18, depth * scale2 * 0.6f * mult, p.frame + n, 0.9f, 1.0f, 0.9f, alpha);

                // Draw core
                if (p.frame < 4.1f && p.aux == 1)
                {
                    // Core fades in over 0.1 of frame once the trap arms. For example, frame 4.05
                    // gives 0.5, and it is clamped to 1 below 4.0.
                    float coreAlpha = (4.1f - p.frame) / 0.1f;
                    if (coreAlpha > 1) coreAlpha = 1;
                    Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(loc, 12,
                        depth * scale2 * 0.175f,
                        -p.frame * 0.1f + n * 0.1f, 0.9f, 1.0f, 0.9f, alpha * coreAlpha);
                }
            }

            // Large sparks
            if (p.frame > 4.0f)
            {
                for (int n = 0; n < 12; n++)
                {
                    // Each of the 12 sparks has a phase f, the fractional part of frame * 3 + n /
                    // 10. It grows with f, and its alpha peaks at f 0.5 (a 0 to 1 to 0 triangle).
                    float f = p.frame * 3 + n / 10.0f;
                    f = f - (int)f;
                    float a = f;
                    if (a > 0.5f)
                        a = 1.0f - a;
                    a = a * 2;

                    float mult = alpha;
                    // Not reached in practice, since this block needs frame above 4 and that check
                    // needs below 4.1; between those it scales sparks down as arming nears, e.g.
                    // frame 4.05 halves them.
                    if (p.frame < 4.1f)
                        mult = mult * (p.frame - 4.0f) / 0.1f;

                    Textures.tex[ProjectTower.gamestate.LogoDraw.logoTexIdx].Draw(loc, 12,
                        depth * new Vector2(1.0f, 1.0f) * (0.175f + f * 0.2f),
                        -p.frame * 0.1f - f, 0.9f, 1, 0.9f, mult * a);
                }
            }

            if (p.frame < 4.1f && p.aux == 1)
            {
                alpha = (4.1f - p.frame) / 0.1f;
                if (alpha > 1)
                    alpha = 1;

                // The glows share the end-of-life fade, which replaces the arming fade once frame
                // is below 0.5.
                if (p.frame < 0.5f)
                    alpha = p.frame / 0.5f;

                //Add glows
                MapMgr.glowMgr.Add(0, loc, 1.0f, 1.0f, 0.9f, 2 * alpha, 0);
                MapMgr.glowMgr.Add(1, loc, 0.2f, 0.1f, 0.09f, 3 * alpha, 0);
            }

            // Flash
            if (p.frame > 3.9f && p.frame < 4.1f)
            {
                // Triangle pulse around frame 4.0: frame 3.95 or 4.05 gives 0.5, and frame 4.0
                // gives about 1.
                alpha = 4.1f - p.frame;
                if (alpha > 0.1f)
                    alpha = 0.2f - alpha;
                alpha *= 10;

                Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 0,
                    new Vector2(1.0f, 1.0f) * ScrollManager.cannedDepth[0] * 2,
                    0, 1.0f, 1.0f, 1.0f, alpha);
                //Add bright glow
                MapMgr.glowMgr.Add(1, loc, 0.3f * alpha, 0.2f * alpha, 0.1f * alpha, 5.0f, 0);
            }
        }
    }
}
