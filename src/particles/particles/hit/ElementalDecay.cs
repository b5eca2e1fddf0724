/*
 * Elemental decay debris in six variants chosen by flags. Unlike ElementalBit, these bits keep the
 * incoming trajectory, spin, and in some variants accelerate. Init sets a 0.4–0.6 second life and
 * per-variant sprite, size and spin. Update integrates position, rotation and per-variant
 * acceleration until frame reaches 0. Draw chooses the sprite, scale, tint and alpha by flags.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class ElementalDecay : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            // Lifetime in seconds, counted down by Update; the removal check runs at the end of
            // Update.
            p.frame = Rand.GetRandomFloat(0.4f,0.6f);
            // rDir is reset to 0 first, so a variant that does not set it does not spin.
            p.rDir = 0;
            
            // The size argument is never used; every case sets p.size from its own random range,
            // and flags outside 1–6 leave size and aux unset.
            switch (p.flags)
            {
                case 1:
                    p.rDir = Rand.GetRandomFloat(-10,10);
                    // Variant 1 keeps the incoming X speed but replaces Y with a random value from
                    // -100 to 0; Update then subtracts 300 per second from it.
                    p.traj.Y   = Rand.GetRandomFloat(-100, 0);
                    p.aux = Rand.GetRandomInt(5, 9);
                    p.size = Rand.GetRandomFloat(0,4);
                    break;
                case 2:
                    // aux is 0–4 for variant 2; Draw uses it both to pick sprite 65 or 66 and to
                    // choose whether that sprite is flipped.
                    p.aux = Rand.GetRandomInt(0, 4);
                    p.size = Rand.GetRandomFloat(0,4);
                    // 6.28 is roughly 2π, so the starting angle covers a full turn.
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    break;
                case 3:
                    p.aux = Rand.GetRandomInt(1, 5);
                    p.size = Rand.GetRandomFloat(0, 2);
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-5, 5);
                    break;
                case 4:
                    p.aux = Rand.GetRandomInt(1, 5);
                    p.size = Rand.GetRandomFloat(0, 2);
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-5, 5);
                    break;
                case 5:
                    // Variants 5 and 6 draw aux directly as the sprite, picked from 41–50.
                    p.aux = Rand.GetRandomInt(41, 50);
                    p.size = Rand.GetRandomFloat(0,2);
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    break;
                case 6:
                    p.aux = Rand.GetRandomInt(41, 50);
                    p.size = Rand.GetRandomFloat(0,2);
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    break;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            
            TrimFrame(p);
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            // rotation advances here for every variant, unlike ElementalBit, which does not spin
            // its bits.
            p.rotation += p.rDir * frameTime;
            // Per-variant acceleration on the trajectory: variant 1 changes Y by -300 per second,
            // variant 4 by +300, and variant 3 by +500 on Y and +100 on X; the others move at
            // constant speed.
            switch (p.flags)
            {
                case 1:
                    p.traj.Y -= frameTime*300;
                    break;
                case 4:
                    p.traj.Y += frameTime * 300;
                    break;
                case 3:
                    p.traj.Y += frameTime * 500;
                    p.traj.X += frameTime * 100;
                    break;
            }
            // Removal depends only on frame; the base Update is not called.
            if (p.frame <= 0) p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            switch (p.flags)
            {
                case 1:
                    // Variant 1 is drawn at 0.05 of size (up to 0.2 for size 4) at half the frame
                    // as alpha.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.05f*p.size, p.rotation, 1, 1, 1, p.frame*0.5f);
                    break;
                case 2:
                    // idk is a flash alpha for the opening of the life. frame 0.6 gives 0.06,
                    // above 0.05, so it becomes 0.06 + 0.01*100 = 1.06. frame 0.4 gives 0.04 and
                    // is left as is, so the flash shows only while frame is above 0.5.
                    float idk = (p.frame * 0.1f);
                    if (idk > 0.05f)
                        idk += (idk - 0.05f) * 100;
                    // aux 0 and 1 are drawn plainly and 2 and up are drawn flipped, while aux % 2
                    // alternates between sprites 65 and 66, giving four looks from two sprites.
                    if (p.aux < 2)
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 65 + p.aux % 2,
                                                                               new Vector2(2, 1) *
                                                                               ScrollManager.cannedDepth[0] * 0.05f * p.size,
                                                                               p.rotation, 1, 1, 1, idk);
                    else
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), 65 + p.aux % 2,
                                                                               new Vector2(2, 1) *
                                                                               ScrollManager.cannedDepth[0] * 0.05f * p.size,
                                                                               p.rotation, 1, 1, 1, idk);
                    // A plain sprite 0 is drawn on top at the same scale, with its alpha at half
                    // the frame.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                                                                           new Vector2(1, 1) *
                                                                           ScrollManager.cannedDepth[0] * 0.05f * p.size,
                                                                           p.rotation, 1, 1, 1, p.frame * 0.5f);
                    break;


                case 3:
                    // Variants 3 and 4 both use sprite 1 rather than aux and differ only in tint:
                    // green for 3, untinted for 4.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 1,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.125f, p.rotation, 0.65f, 0.9f, 0.2f,
                                                                           p.frame);
                    break;
                case 4:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 1,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.125f, p.rotation, 1f, 1,1,
                                                                           p.frame);
                    break;


                case 5:
                    // Variants 5 and 6 use a larger 0.35 factor, giving up to 0.7 for size 2.
                    // Variant 6 also has a yellow-green tint and half alpha.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.35f, p.rotation, 1f, 0.9f, 0.8f,
                                                                           p.frame);
                    break;
                case 6:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.35f, p.rotation, 0.8f, 1f, 0.5f,
                                                                           p.frame*0.5f);
                    break;
            }
        }
    }
}
