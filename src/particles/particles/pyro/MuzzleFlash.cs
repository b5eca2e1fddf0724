/*
 * Shows a brief muzzle flash tinted by the flags argument, which is kept in aux because flags is
 * overwritten with a random sprite. While airborne, it drifts upward once frame drops under 0.35
 * and spins by rDir. When grounded is set, it loses extra frame each update while under 0.5 and
 * emits particle 109 on each 1/10 step, carrying the flash's rotation, aux and owner. Draw places
 * the flash 100 units along its rotation, and draws a glow at its origin while frame is above
 * 0.25.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.pyro
{
    class MuzzleFlash : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The tint selector is stored in aux before flags is replaced.
            p.aux = flags;

            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = 0.3f;

            p.rDir = Rand.GetRandomFloat( -1.0f, 1.0f);

            // Starts airborne; nothing in this class sets grounded to true.
            p.grounded = false;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            if (p.grounded)
            {
                if (p.frame < 0.5f)
                {
                    // Extra decrement on top of whatever base.Update does, so grounded flashes
                    // below 0.5 burn out faster.
                    p.frame -= frameTime;
                }
            }
            else
            {
                if (p.frame < 0.35f)
                {
                    p.traj.Y -= frameTime * 100;
                }

                p.rotation += p.rDir * frameTime;
            }

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            // On each 1/10 step of frame, a grounded flash emits particle 109 with up to 10% of
            // its velocity and the same rotation, aux and owner.
            if (p.grounded && ((int)(p.frame * 10) != (int)(prevFrame * 10)))
            {
                ParticleManager.AddBackAdditiveParticle(109, p.loc, p.traj * Rand.GetRandomFloat(0, 0.1f), Rand.GetRandomFloat(0, 0.2f), p.rotation, p.aux, p.owner);
            }
        }


        public override void Draw(Particle p, float brite)
        {
            float r = 1, g = 1, b = 1;

            int ii = p.aux;
            // aux 13 and 14 select two tints; any other value draws untinted white.
            if (ii == 13)
            {
                r = 0.1f;
                g = 0.5f;
            }
            else if (ii == 14)
            {
                r = 0.1f;
                b = 0.1f;
            }

            // The draw point sits 100 units along the rotation, e.g. 100 units right at rotation
            // 0. The (3, 1) scale stretches the flash, and grounded flashes pass twice the frame
            // value.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 100.0f), p.flags, new Vector2(3, 1) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, r, g, b, p.frame * (p.grounded ? 2 : 1));
            if (p.frame > 0.25f)
            {
                // The glow fades as frame falls: frame 0.3 gives fr 1, passed as 2, and frame 0.25
                // gives 0.
                float fr = (p.frame - 0.25f);
                fr *= 20;
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 000.0f), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * p.size * 2.5f, p.rotation, r, g, b, fr * 2);
            }

            base.Draw(p, brite);
        }
    }
}
