/*
 * Drives a void emitter. frame starts at 3, and while it stays above 1, each tick that crosses a
 * 1/60 step of frame spawns one type-158 particle up to 160 units to either side, with a Y speed
 * from -400 to 0 and a size of 0.25 to 0.5. Draw shows a wide sprite-0 bar whose last draw
 * argument ramps up over the first unit of frame.
 */
using Microsoft.Xna.Framework;
namespace ProjectTower.particles.particles.proj
{
    internal class NameVoidFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 3f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            // Nothing spawns on a tick where frame stays within one 1/60 step, so the spawn rate
            // follows frame rather than the tick rate.
            if (!p.exists || p.frame <= 1.0 || (int)(frame * 60f) == (int)(p.frame * 60f))
                return;
            var spawnLoc = p.loc + Rand.GetRandomVec2(-160f, 160f, 0.0f, 0.0f);
            var spawnTraj = Rand.GetRandomVec2(0.0f, 0.0f, -400f, 0.0f);
            var spawnSize = Rand.GetRandomFloat(0.25f, 0.5f);
            // The random result picks the layer: 0 is additive, 1 is back-additive and 2 is
            // back-refract; any other result spawns nothing for that step.
            switch (Rand.GetRandomInt(0, 4))
            {
                case 0:
                    ParticleManager.AddAdditiveParticle(158, spawnLoc, spawnTraj, spawnSize, 0.0f, -1, p.owner);
                    break;
                case 1:
                    ParticleManager.AddBackAdditiveParticle(158, spawnLoc, spawnTraj, spawnSize, 0.0f, -1, p.owner);
                    break;
                case 2:
                    ParticleManager.AddBackRefractParticle(158, spawnLoc, spawnTraj, spawnSize, 0.0f, 1, p.owner);
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            var alpha = p.frame;
            // From 3 to 2 the value is 3 - frame, and after that it is frame itself. Both give 1
            // at frame 2, and 2.5 gives 0.5.
            if (p.frame > 2.0)
                alpha = 3f - p.frame;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0,
                new Vector2(5f, 1f) * MapEdit.ScrollManager.cannedDepth[0], 0.0f, 1f, 1f, 1f, alpha);
            base.Draw(p, brite);
        }
    }
}
