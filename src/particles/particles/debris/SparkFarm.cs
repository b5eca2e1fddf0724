/*
 * Handles a short-lived particle that draws nothing itself and bursts when it dies. It lives 0.1
 * to 0.5 of frame and leaves movement and expiry to base.Update. Once exists is false after that
 * call, it adds one still additive particle of type 58 and five of type 59, flung with random
 * velocity of up to 1200 on each axis.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.debris
{
    class SparkFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(50, 56);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.1f, 0.5f);
            p.rDir = Rand.GetRandomFloat(-9, 9);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            Vector2 origLoc = p.loc;
            // The burst check reads exists right after base.Update, so it uses the particle's
            // final location.
            base.Update(p, frameTime);
            if (!p.exists)
            {
                //Death, spawn draining SparkFarmSacks
                origLoc = p.loc;
                ParticleManager.AddAdditiveParticle(58, origLoc, new Vector2(), Rand.GetRandomFloat(0.5f, 1), 0, -1, -1);
                for (int i = 0; i < 5; i++)
                    ParticleManager.AddAdditiveParticle(59, origLoc, Rand.GetRandomVec2(-20 * 60, 20 * 60, -20 * 60, 20 * 60), Rand.GetRandomFloat(1, 1.25f), 0, -1, -1);
            }
        }
        public override void Draw(Particle p, float brite)
        { }
    }
}
