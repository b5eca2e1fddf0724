/*
 * Animates a flame tongue that starts pointed along its travel, spins, and now and then gets a
 * random kick to its velocity. Update keeps the frame value from before base.Update to notice each
 * crossing of a 1/30 step. On a quarter of those crossings it nudges traj and re-aims the
 * rotation. Draw brightens the first two colour multipliers while frame is above 0.3.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class GolemFire:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(1, 9);
            p.owner = owner;

            p.frame = Rand.GetRandomFloat(0.3f, 0.7f);

            p.rDir = Rand.GetRandomFloat(-9f, 9f);

            // Replaces the rotation assigned above with the heading of traj.
            p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            float frame = p.frame;

            p.rotation = p.rotation + (p.rDir * frameTime);

            base.Update(p, frameTime);
            if (!p.exists)
                return;

            // The kicks are biased: X gets -100 to 120 added and Y gets -100 to 80 added, and then
            // the sprite is re-aimed along the new velocity.
            if ( (int)(p.frame * 30f) != (int)(frame * 30f) && Rand.CoinToss(0.25f))
            {
                p.traj.X += Rand.GetRandomFloat(-100, 120);
                p.traj.Y += Rand.GetRandomFloat(-100, 80);
                p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Brightness boost: frame 0.5 gives 1.0, and frame at or below 0.3 gives 0.
            float br = (p.frame - 0.3f) * 5f;

            if (br < 0)
                br = 0;

            // Sprites with flags below 5 are drawn at 2 times size and the rest at 1.5 times.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 0.6f) * MapEdit.ScrollManager.cannedDepth[0] * p.size * (p.flags < 5 ? 2f : 1.5f), p.rotation, 0.25f + br, 0.1f + br, 25f, p.frame * 2f);
            base.Draw(p, brite);
        }
    }
}
