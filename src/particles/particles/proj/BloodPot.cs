/*
 * Animates a thrown pot that arcs under gravity, leaves a puff trail just after launch and
 * shatters into splash particles when it touches terrain or a character. Init matches BloodHit's
 * setup. Update adds gravity and spin, runs the base update and only then tests the new location,
 * so the splash uses both the pre-tick and the post-tick location.
 */
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class BloodPot : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 5f;
            p.rotation = 1.5707964f;
            p.aux = 1;
            if (traj.X < 0.0)
                p.rDir = -2f;
            else
                p.rDir = 2f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // prevFrame drives the trail timer across the base update, and prevLoc is where the
            // first splash burst starts.
            var prevFrame = p.frame;
            p.traj.Y += frameTime * 2500f;
            var prevLoc = p.loc;
            p.rotation += p.rDir * frameTime * 20f;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // One type-7 puff fires each time frame crosses a multiple of 1/60 while above 4.9;
            // e.g. 4.99 to 4.975 gives 299 vs 298, so it fires.
            if (p.frame > 4.9f && (int)(p.frame * 60f) != (int)(prevFrame * 60f))
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0.0f, 0, -1);
            if (!CharCols.TestCol(p.loc) && !HitManager.CheckHit(p))
                return;
            Sound.Play3DSound("waterpot", p.loc);
            p.exists = false;
            var hitTraj = p.traj;
            for (var index = 0; index < 8; ++index)
            {
                // Y is overwritten next, so only X keeps part of the impact: with hitTraj.X =
                // 1000, X lands in 250 ± 400, i.e. -150 to 650, while Y is always -800 to -100.
                var splash = hitTraj * 0.25f + Rand.GetRandomVec2(-400f, 400f, -200f, 0.0f);
                splash.Y = Rand.GetRandomFloat(-800f, -100f);
                ParticleManager.AddNormalParticle(175, prevLoc, splash, 0.0f, 0.0f, -1, p.owner);
            }

            for (var index = 0; index < 12; ++index)
            {
                var splash = hitTraj * 0.25f + Rand.GetRandomVec2(-400f, 400f, -200f, 0.0f);
                splash.Y = Rand.GetRandomFloat(-800f, -100f);
                var particle = ParticleManager.AddSubtractiveParticle(146, p.loc, splash * Rand.GetRandomFloat(0.0f, 1f),
                    Rand.GetRandomFloat(0.1f, 2f), 0.0f, 0, -1);
                // The returned index is only used when it is not negative.
                if (particle > -1)
                    ParticleManager.particleList[3].particle[particle].aux = 2;
                ParticleManager.AddBackRefractParticle(148, p.loc, splash * Rand.GetRandomFloat(0.0f, 1f),
                    Rand.GetRandomFloat(0.1f, 2f), 0.0f, 0, -1);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 162,
                new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1f, 1f, 1f, p.frame * 2f);
            base.Draw(p, brite);
        }
    }
}
