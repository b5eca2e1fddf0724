/*
 * Draws a splash sprite that fades in and then out while growing, over a frame budget of 0.5, with
 * motion and aging left to the base class. Init tilts the caller's rotation by up to 0.1 either
 * way and stores a random variant in flags. Draw maps that variant onto one of two adjacent sprite
 * indices.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectTower.particles.particles.debris
{
    class EndWaterSplash:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation + (Rand.GetRandomFloat(-1f, 1f) * 0.1f);
            p.flags = Rand.GetRandomInt(1, 4);
            p.owner = owner;

            p.frame = 0.5f;

            p.rDir = Rand.GetRandomFloat(-2f, 2f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            

            float alpha = p.frame;

            // Alpha ramps up over the first half and then equals frame. At frame 0.5 it is 0, at
            // 0.375 it is 0.1875, and at 0.25 and below it equals frame itself.
            if (p.frame > 0.25f)
                alpha = alpha * (0.5f - p.frame) * 4f;

            // Odd flags give index 157 and even flags give 156.
            int offset = (p.flags % 2) + 156;

            // Scale grows as frame drops: frame 0.5 gives 1.5 times size, and frame 0 gives twice
            // size.
            if (p.flags > 1)
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), offset, new Vector2(1f, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size * (1f + (1f - p.frame))), p.rotation, 1f, 1f, 1f, alpha); 
            else
                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), offset, new Vector2(1f, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * (p.size * (1f + (1f - p.frame))), p.rotation, 1f, 1f, 1f, alpha);


            base.Draw(p, brite);
        }
    }
}
