/*
 * Elemental hit fragments in six variants chosen by flags. Init scatters each bit around the hit
 * point, throws it back against the incoming trajectory, gives it a 0.1–0.2 second life and a
 * random size, and picks a sprite. Update moves it in a straight line until frame reaches 0. Draw
 * chooses the sprite, aspect and colour tint by the same flags value.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.hit
{
    public class ElementalBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            // Lifetime in seconds: Update subtracts frameTime each call and removes the bit once
            // frame is 0 or less.
            p.frame = Rand.GetRandomFloat(0.1f, 0.2f);
            // size is scaled by 100 before each case picks a random fraction of it. For example,
            // size 0.5 becomes 50, p.size falls in 0–50, and Draw's 0.05 factor gives a scale of
            // up to 2.5 times cannedDepth[0].
            size *= 100;

            switch (flags)
            {
                case 1:
                    p.size = Rand.GetRandomFloat(0,1) * size;
                    // Each case offsets the start point by up to 10 units on each axis so a burst
                    // of bits does not stack on one pixel.
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
                    // Multiplying by -10 reverses the incoming direction and speeds it up. For
                    // example, traj (3, 0) becomes (-30, 0).
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    // aux holds the sprite index Draw uses for this variant: 5–9 here and 1–5 in
                    // cases 3 to 6.
                    p.aux = Rand.GetRandomInt(5, 9);
                    break;
                // This variant stores no aux; its Draw case instead picks a random sprite from
                // 56–59 on every draw, so the bit flickers between them.
                case 2:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1)*10;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    break;
                case 3:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
                case 4:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
                case 5:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
                case 6:
                    p.size = Rand.GetRandomFloat(0, 1) * size;
                    p.loc += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
                    p.traj *= -10;
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.aux = Rand.GetRandomInt(1, 5);
                    break;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            
            // TrimFrame is applied before the frame is decremented.
            TrimFrame(p);
            p.frame -= frameTime;
            // Movement is linear: the trajectory set in Init is never changed, so each bit travels
            // at constant velocity.
            p.loc += p.traj * frameTime;
            
            // Only frame controls removal; the base Update is not called here.
            if (p.frame <= 0) p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            switch (p.flags)
            {
                case 1:
                    // Flags 1 and 2 are drawn at a 2 by 1 aspect with no tint, and their alpha
                    // comes straight from frame.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(2, 1) * ScrollManager.cannedDepth[0] * 0.05f*p.size, p.rotation, 1, 1, 1, p.frame*1f);
                    break;
                case 2: 
                        // Rand is called inside Draw, so the sprite can change on every draw call,
                        // not just once per life.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), Rand.GetRandomInt(56, 59),
                                                                               new Vector2(2, 1) *
                                                                               ScrollManager.cannedDepth[0] * 0.05f * p.size,
                                                                               p.rotation, 1, 1, 1, p.frame * 1f);
                    break;


                case 3:
                    // Flag 3 uses a square sprite at 0.125 of size with a green tint (0.35, 0.9,
                    // 0.2); flag 4 uses the same shape untinted.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.125f, p.rotation, 0.35f, 0.9f, 0.2f,
                                                                           p.frame*1f);
                    break;
                case 4:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * 0.125f, p.rotation, 1f, 1,1,
                                                                           p.frame*1f);
                    break;


                case 5:
                    // Flags 5 and 6 share a 2 by 1 aspect at 0.1 of size and differ only in their
                    // warm or yellow-green tint.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(2, 1) * ScrollManager.cannedDepth[0] * p.size * 0.1f, p.rotation, 1f, 0.9f, 0.8f,
                                                                           p.frame*1f);
                    break;
                case 6:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.aux,
                                                                           new Vector2(2, 1) * ScrollManager.cannedDepth[0] * p.size * 0.1f, p.rotation, 0.9f, 1f, 0.8f,
                                                                           p.frame*1f);
                    break;
            }
        }
    }
}
