/*
 * Draws one streak of a water splash using a single sprite, oriented by a random variant stored in
 * flags. It grows and fades as frame falls from its starting value of 0.5 to 0.6. Motion and aging
 * stay in the base class.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class WaterSplash:BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The random variant replaces the caller's flags, and Draw maps it to a shape and an
            // angle.
            p.flags = Rand.GetRandomInt(1, 4);
            p.owner = owner;

            p.frame = Rand.GetRandomFloat(0.5f, 0.6f);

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

            float w = 1;
            float h = 0.2f;
            float r = 0;
            // Cases 0 and 1 swap the shape to 0.2 by 1 and rotate by pi/2 or 3pi/2. Case 2 keeps
            // the 1 by 0.2 shape rotated by pi. Any other value keeps the 1 by 0.2 shape
            // unrotated.
            switch(p.flags)
            {
                case 0:
                    w = 0.2f;
                    h = 1;
                    r =(float)( Math.PI / 2);
                    break;
                case 1:
                    w = 0.2f;
                    h = 1;
                    r = (float)((Math.PI * 3) / 2);
                    break;
                case 2:
                    r = (float)(Math.PI);
                    break;
                default:
                    break;

            }


            // The scale factor is size plus the frame used up, so size 1 at frame 0.5 gives 1.5;
            // alpha equals frame.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 43, new Vector2(w,h) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 1f), r, 1f, 1f, 1f, p.frame * 1f);
            base.Draw(p, brite);
        }
    }
}
