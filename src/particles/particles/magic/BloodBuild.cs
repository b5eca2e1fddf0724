/*
 * Spinning sprite particle: Init picks a random sprite-sheet cell from GetRandomInt(145, 151), a
 * random frame value and a random spin rate. Update turns it by that rate and Draw redraws it with
 * a freshly randomised scale and a random value each frame.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    class BloodBuild : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            // Stored in aux so Draw reuses the same random cell for the whole life of the
            // particle.
            p.aux = ProjectTower.Rand.GetRandomInt(145, 151);

            p.owner = owner;
            p.frame = ProjectTower.Rand.GetRandomFloat(0.3f, 0.7f);
            // Spin rate in radians per unit of frameTime; Update adds rDir * frameTime to rotation
            // each tick.
            p.rDir = ProjectTower.Rand.GetRandomFloat(-2f, 2f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {

            TrimFrame(p);

            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.flags == 0)
            {
                // The scale factor and the value from GetRandomFloat(0.5f, 1f) are rolled again on
                // every draw, so size and that value flicker from frame to frame instead of
                // staying fixed.
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.aux, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * ProjectTower.Rand.GetRandomFloat(1.8f, 2f), p.rotation, 0.5f, 1, ProjectTower.Rand.GetRandomFloat(0.5f, 1f), p.frame * 10);
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.aux, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * p.size * ProjectTower.Rand.GetRandomFloat(1.8f, 2f), p.rotation, 0.5f, 1, ProjectTower.Rand.GetRandomFloat(0.5f, 1f), p.frame * 10);
            }


            base.Draw(p, brite);
        }
    }
}
