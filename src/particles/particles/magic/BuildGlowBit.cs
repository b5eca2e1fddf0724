/*
 * Short-lived streak particle with a starting frame value of 0.5. If flags holds the index of a
 * type-101 particle in particleList[5], the streak keeps its rotation pointed from that particle's
 * position. Draw stretches a thin sprite along that rotation. In the default aux mode it also adds
 * a light to the map glow manager that brightens and then dims over its life.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    class BuildGlowBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 0.5f;
            // Repeats the rotation assignment above. It has no further effect.
            p.rotation = rotation;
            p.flags = flags;
            p.aux = 0;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // flags is used as an index into particleList[5], so any value of 0 or more must be a
            // valid slot there. -1 disables the alignment.
            if (p.flags > -1)
            {
                // The type check stops the streak from turning toward an unrelated particle that
                // has taken over the slot.
                if (ParticleManager.particleList[5].particle[p.flags].type == 101)
                {
                    p.rotation = Trig.GetAngle(ParticleManager.particleList[5].particle[p.flags].loc, p.loc);
                }
            }

            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);

            if (p.aux == 1)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 0.1f) * ScrollManager.cannedDepth[0], p.rotation, 0.2f, 0.2f, 1, p.frame * 3f);  
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 0.1f) * ScrollManager.cannedDepth[0], p.rotation, 1, 0.5f, 0.2f, p.frame * 2f);

                // The brightness follows a triangle peaking at frame 0.25. Frame 0.5 gives 0, 0.4
                // gives 0.1, 0.25 gives 0.25 and 0.1 gives 0.1.
                float brite2 = p.frame;
                if (brite2 > 0.25f)
                {
                    brite2 = 0.5f - brite2;
                }

                ProjectTower.map.MapMgr.glowMgr.Add(0, screenLoc, 0.1f, 0.1f, 0.1f, brite2 * ScrollManager.cannedDepth[0] * 5, 0);
            }

            base.Draw(p, brite);
        }
    }
}
