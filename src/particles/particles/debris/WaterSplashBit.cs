/*
 * Moves a droplet with a random sprite that spins and falls under an acceleration of 1000 per unit
 * time toward positive Y. It grows and fades as its short frame budget of 0.35 to 0.4 runs down.
 * Motion and aging beyond this are left to the base class.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class WaterSplashBit:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(145, 151);
            p.owner = owner;

            p.frame = Rand.GetRandomFloat(0.35f,0.4f);

            p.rDir = Rand.GetRandomFloat(-3f, 3f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;


            p.rotation = p.rotation + (p.rDir * frameTime);

            // Acceleration toward positive Y, the same direction as the boulder's gravity, so the
            // bit falls.
            p.traj.Y = p.traj.Y + (frameTime * 1000f);
            
            
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {


            // Size adds 0.4 minus frame, for example 0.05 at frame 0.35. Alpha is frame * 2.5,
            // which is at most 1 at the start and reaches 0 as frame runs out.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (0.4f - p.frame) * 1f), p.rotation, 1f, 1f, 1f, p.frame * 2.5f);

            base.Draw(p, brite);
        }
    }
}
