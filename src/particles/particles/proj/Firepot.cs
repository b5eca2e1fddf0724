/*
 * Simulates a thrown firepot that spins, falls under strong gravity and breaks on its first
 * terrain or target hit into a burst of fire particles carrying its owner. Update adds gravity and
 * spin before BaseParticle runs, then tests for collisions only if the particle still exists.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.audio;
#endregion

namespace ProjectTower.particles.particles.proj
{
    class Firepot : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;

            p.frame = 5.0f;
            p.rotation = MathHelper.PiOver2;
            p.aux = 1;

            // The spin follows the throw direction: rDir is -2 for leftward throws and +2
            // otherwise, and Update multiplies it by 20, giving 40 radians per second.
            if (traj.X < 0)
                p.rDir = -2.0f;
            else
                p.rDir = 2.0f;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            
            p.traj.Y += (frameTime * 2500);

            Vector2 oldLoc = p.loc;

            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            // While frame is above 4.9 (the first 0.1 of the 5.0 Init value), smoke of growing
            // size is emitted on each 1/60 boundary of frame.
            if (p.frame > 4.9f && (int)(p.frame * 60) != (int)(oldFrame * 60))
            {
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1.0f) * (5.0f - p.frame) * 10.0f, 0, 0);
            }

            if (CharCols.TestCol(p.loc, false) ||
                HitManager.CheckHit(p))
            {
                Sound.Play3DSound("firepot", p.loc);

                p.exists = false;

                // Four particles of type 54 start at the position recorded before base.Update,
                // with a quarter of the impact velocity plus random spread, and they receive
                // p.owner.
                Vector2 th = p.traj;

                for (int loop = 0; loop < 4; loop++)
                    ParticleManager.AddAdditiveParticle(54, oldLoc, th * 0.25f + Rand.GetRandomVec2(-400, 400, -200, 0), 0.5f, 0, -1, p.owner);
            }            
        }

        public override void Draw(Particle p, float brite)
        {
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 70, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1.0f, 1.0f, 1.0f, p.frame * 2);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
