/*
 * Draws a streak whose length comes from the magnitude of traj and whose colour shifts as frame
 * runs from 2 to 0. The flags argument, kept in aux, selects one of two colour ramps.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class SpellFire : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 2f;
            p.size = size;
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            p.traj = traj;
            p.aux = flags;
            p.flags = Rand.GetRandomInt(41, 50);
            // Length of traj, used in Draw as a width factor of size*0.02.
            p.size = Trig.GetDist(default(Vector2), traj);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            base.Update(p,frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // Rises from 0 to 0.5 over frame 2 to 1.5, then falls as frame/3.
            var num = (p.frame > 1.5f) ? (2f - p.frame) : (p.frame / 3f);
            // alpha runs from 1 down to 0 over the life. For aux 26, 27 and 39 the colour
            // arguments are 1-alpha*0.5, alpha and 0.2, so frame 1 gives 0.75, 0.5, 0.2.
            var alpha = p.frame/2f;
            switch (p.aux)
            {
                case 26:
                case 27:
                case 39:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(p.size * 0.02f, 0.2f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, (1f - alpha*0.5f), alpha, 0.2f, num * 1.5f);
                    break;
                default:
                    // Other aux values give 1-alpha, 0.2, alpha, so frame 1 gives 0.5, 0.2, 0.5.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(p.size * 0.02f, 0.2f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, (1f - alpha), 0.2f, alpha, num * 1.5f);
                    break;
            }
            base.Draw(p, brite);

        }
    }
}
