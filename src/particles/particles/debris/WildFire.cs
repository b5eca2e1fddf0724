
/*
 * Draws a brief spinning fire sprite that hit-tests while it has an owner. Life starts between 0.2
 * and 0.3, and rotation advances by rDir (-9..9) per second; other per-frame handling is left to
 * base.Update. Draw scales the sprite by p.size and sets green, blue and alpha all to frame*2. As
 * life drains, the sprite both fades and shifts toward red, so a life of 0.25 draws at 0.5.
 */
namespace ProjectTower.particles.particles.debris
{
    class WildFire : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector2 loc, Microsoft.Xna.Framework.Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.2f, 0.3f);
            p.rDir = Rand.GetRandomFloat(-9, 9);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;

            if (p.owner > -1)
                ProjectTower.hit.HitManager.CheckHit(p);
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            float opacity = p.frame * 2;
            if (opacity > 1)
                opacity = 1;
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                .Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                    new Microsoft.Xna.Framework.Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * p.size,
                    p.rotation, 1f,
                    opacity, opacity, p.frame * 2);
            base.Draw(p, brite);
        }
    }
}
