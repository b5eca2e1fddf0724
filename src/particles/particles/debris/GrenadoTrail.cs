
/*
 * Runs the same fall-then-burn trail as FlameTrail, without any damage and with a shorter life of
 * 0.5 to 0.6. aux 1 means falling under gravity of 500, and terrain contact sets it to 0. Each
 * 1/60 step of life sheds a glow particle, smaller while falling than FlameTrail's. Each 1/30 step
 * sheds a back-layer normal particle of type 2, up to twice the trail's size.
 */
namespace ProjectTower.particles.particles.debris
{
    class GrenadoTrail : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector2 loc, Microsoft.Xna.Framework.Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.5f, 0.6f);
            p.aux = 1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            Microsoft.Xna.Framework.Vector2 origLoc = p.loc;
            float origFrame = p.frame;

            if (p.aux == 1)
            {
                p.traj.Y += frameTime * 500;
                if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                {
                    p.traj.X = p.traj.Y = 0;
                    p.aux = 0;
                }
            }

            p.loc.Y += p.traj.Y * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.loc.Y = origLoc.Y;
                p.aux = 0;
            }
            p.loc.X += p.traj.X * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.traj.X = 0;
            }

            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
                return;
            }
            // Life starts between 0.5 and 0.6, so only the 0.5 crossing occurs, and horizontal
            // speed is cut to 0.6 once.
            if ((int)(p.frame * 2) != (int)(origFrame * 2))
                p.traj.X *= 0.6f;

            if ((int)(p.frame * 60) != (int)(origFrame * 60))
                ParticleManager.AddAdditiveParticle((p.aux == 1) ? 1 : 46, p.loc + ((p.aux == 1) ? Rand.GetRandomVec2(-20, 20, -40, 40) : Rand.GetRandomVec2(-40, 40, 0, 0)), (p.aux == 1) ? Rand.GetRandomVec2(-p.traj.X * 0.5f, p.traj.X, -300, 0) : Rand.GetRandomVec2(-10, 100, -300, -100), Rand.GetRandomFloat(0.5f, 1) * p.size * ((p.aux == 1) ? 0.5f : 0.6f), 0, 0, -1);
            if ((int)(p.frame * 30) != (int)(origFrame * 30))
                ParticleManager.AddBackNormalParticle(2, p.loc + Rand.GetRandomVec2(-40, 40, -30, 0), Rand.GetRandomVec2(-10, 50, -300, -100), p.size * Rand.GetRandomFloat(0, 2), 0, -1, -1);
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
