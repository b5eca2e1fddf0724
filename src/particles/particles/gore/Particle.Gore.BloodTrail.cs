/*
 * Drives one streak of a blood trail. Init gives it a random sprite from 9 to 16, a heading taken
 * from its trajectory and an aux of -1. Update adds gravity, or removes the particle when blood is
 * switched off. Draw stretches the sprite from this particle to the one at index aux in
 * particleList[6], and only while that particle has type 129 and a frame above 0.05.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.config;
using MapEdit;

namespace ProjectTower.particles.particles.gore
{
    public class BloodTrail : BaseParticle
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
            // The rotation argument is ignored; the heading comes from the trajectory vector
            // instead.
            p.rotation  = Trig.GetAngle(Vector2.Zero, traj);
            p.flags     = Rand.GetRandomInt(9, 16);
            p.owner     = owner;
            p.frame     = 0.3f;
            p.rDir      = Rand.GetRandomFloat(-2f, 2f);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);

            // This is set after base.Init, so -1 is the value Init leaves behind, and Draw treats
            // -1 as no linked particle.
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
                var owner = ParticleManager.particleList[6].particle[p.aux];
                // The value is (p.frame - 0.05) * 2, capped at 0.3. Frame 0.3 gives 0.5, which is
                // capped to 0.3, and frame 0.1 gives 0.1. Frame 0.05 or lower gives 0, which stops
                // drawing.
                float frame = (p.frame - 0.05f) * 2f;

                if (frame > 0.3f)
                    frame = 0.3f;

                if (owner.type == 129 &&
                    owner.frame > 0.05f &&
                    frame > 0f)
                {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw
                    (
                        ScrollManager.GetScreenLoc((p.loc + owner.loc) / 2f, 0),
                        p.flags,
                        new Vector2(Trig.GetDist(p.loc, owner.loc) * 0.011f,
                        p.size * (0.2f + (0.3f - p.frame) * 2.1f)) * ScrollManager.cannedDepth[0],
                        Trig.GetAngle(p.loc, owner.loc),
                        1f,
                        0f,
                        0f,
                        frame * 1.5f
                    );
                }
            }

            base.Draw(p, brite);
        }
    };
}
