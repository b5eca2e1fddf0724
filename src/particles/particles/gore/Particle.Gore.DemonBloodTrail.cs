/*
 * Drives one streak of a trail. Init gives it a random sprite from 9 to 16, a heading from its
 * trajectory and a random rDir. Update adds 1200 per second to traj.Y, or removes the particle
 * when blood is off. Draw stretches the sprite from this particle to the one at index aux in
 * particleList[0], and only while that particle has type 130 and a frame above 0.05.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;

namespace ProjectTower.particles.particles.gore
{
    public class DemonBloodTrail : BaseParticle
    {
        public override void Init
        (
            Particle p,
            Vector2 loc,
            Vector2 traj,
            float size,
            float rotation,
            int flags,
            int owner
        )
        {
            p.loc       = loc;
            p.traj      = traj;
            p.size      = size;
            p.rotation  = Trig.GetAngle(Vector2.Zero, traj);
            p.flags     = Rand.GetRandomInt(9, 16);
            p.owner     = owner;
            p.frame     = 0.3f;
            p.rDir      = Rand.GetRandomFloat(-2f, 2f);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);

            // Init leaves aux at -1, which Draw treats as no linked particle.
            p.aux = -1;
        }

        public override void Update(Particle p, float frameTime)
        {
            if (ConfigMgr.bloodGore == ConfigMgr.BLOOD_OFF)
            {
                p.frame     = 0f;
                p.exists    = false;
                return;
            }

            p.traj.Y += frameTime * 1200f;
            
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.aux > -1)
            {
                var owner = ParticleManager.particleList[0].particle[p.aux];
                // Frame 0.3 gives 0.5, which is capped to 0.3. Frame 0.05 or lower gives 0, and
                // nothing is drawn.
                float frame = (p.frame - 0.05f) * 2f;

                if (frame > 0.3f)
                    frame = 0.3f;

                if (owner.type == 130 &&
                    owner.frame > 0.05f &&
                    frame > 0f)
                {
                    // The sprite is centred between the two particles. Its width is the distance
                    // times 0.011. Its height is size times 0.2 at frame 0.3, rising to 0.42 at
                    // frame 0.1.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw
                    (
                        ScrollManager.GetScreenLoc((p.loc + owner.loc) / 2f, 0),
                        p.flags,
                        new Vector2(Trig.GetDist(p.loc, owner.loc) * 0.011f,
                        p.size * (0.2f + (0.3f - p.frame) * 1.1f)) * ScrollManager.cannedDepth[0],
                        Trig.GetAngle(p.loc, owner.loc),
                        1f,
                        1f,
                        1f,
                        frame
                    );
                }
            }

            base.Draw(p, brite);
        }
    };
}
