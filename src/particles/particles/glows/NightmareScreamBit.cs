/*
 * Draws a streak that comes in three styles, chosen by the flags argument (REFRACT, SUBTRACT, ADD)
 * and kept in aux. Update halves its speed whenever frame passes a multiple of 0.1. Draw shortens
 * the streak as frame runs down from 0.5.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
namespace ProjectTower.particles.particles.glows
{
    public class NightmareScreamBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = Rand.GetRandomFloat(1f,3f);
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.rDir = 0f;
            // The style goes into aux, which frees flags for a random sprite index.
            p.aux = flags;
            p.flags = Rand.GetRandomInt(41,50);
            base.Init(p,loc,traj,size,rotation,flags,owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            var prevFrame = p.frame;
            base.Update(p,frameTime);
            if(!p.exists)
            {
                return;
            }
            // At most one halving per update, whenever frame passes a multiple of 0.1.
            if((int)(p.frame*10f)!=(int)(prevFrame*10f))
            {
                p.traj *= 0.5f;
            }

        }
        /// <summary>
        /// Style codes that callers pass as flags; Draw matches aux against them.
        /// </summary>
        public const int REFRACT = 0;

        public const int SUBTRACT = 1;

        public const int ADD = 2;

        public override void Draw(Particle p, float brite)
        {
            // Length shrinks with frame, from 2.5 at frame 0.5 to 0.5 at frame 0.
            var scale = new Vector2(p.frame*4f+0.5f,0.5f);
            float red = 1f;
            float green = 1f;
            float blue = 1f;
            var drawLoc = p.loc;
            // REFRACT gives green only, doubles the height and jitters the position up to 100
            // units on each axis on every draw. SUBTRACT uses 0.5 on all three channels. ADD uses
            // 0.5, 0.45, 0.4 at a fifth of the height. Any other aux stays 1, 1, 1.
            if(p.aux!=REFRACT)
            {
                if(p.aux!=SUBTRACT)
                {
                    if(p.aux==ADD)
                    {
                        red = 0.5f;
                        green = 0.45f;
                        blue = 0.4f;
                        scale.Y = 0.1f;
                    }
                }
                else
                {
                    red = 0.5f;
                    green = 0.5f;
                    blue = 0.5f;
                }
            }
            else
            {
                red = 0f;
                blue = 0f;
                scale.Y *= 2f;
                drawLoc += Rand.GetRandomVec2(-1f,1f,-1f,1f)*100f;
            }
            var screenLoc = MapEdit.ScrollManager.GetScreenLoc(drawLoc, 0);
            // The last argument is frame*6, which is 3 at frame 0.5.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, scale*MapEdit.ScrollManager.cannedDepth[0], p.rotation, red, green, blue, p.frame*6f);
            base.Draw(p, brite);
        }
    }
}
