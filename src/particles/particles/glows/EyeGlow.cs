/*
 * Draws a glow somewhere on the line between loc and traj, where traj serves as a second point
 * rather than a velocity. The blend fraction kept in rotation drifts randomly between 0.1 and 0.9.
 * While an owner is set, loc follows that character's loc raised by 70 units.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class EyeGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = size;
            p.loc = loc;
            p.traj = traj;
            p.rotation = Rand.GetRandomFloat(0.1f, 0.9f);
            p.rDir = Rand.GetRandomFloat(-1f, 1f);
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // Here rotation is a 0.1 to 0.9 interpolation fraction, not an angle. rDir drifts it,
            // and the clamps stop it at either end.
            p.rotation += p.rDir*frameTime;
            if (p.rotation < 0.1f)
            {
                p.rotation = 0.1f;
            }
            if (p.rotation > 0.9f)
            {
                p.rotation = 0.9f;
            }
            // An owner of -1 leaves loc fixed; any other value must index CharMgr.character.
            if (p.owner > -1)
            {
                p.loc = CharMgr.character[p.owner].loc + new Vector2(0f, -70f);
            }
            p.frame -= frameTime;
            if (p.frame <= 0f)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            var num = p.frame;
            // Triangle curve that peaks at 0.25 when frame is 0.25 and is 0 at frame 0.5 and 0.
            if (num > 0.25f)
            {
                num = 0.5f - num;
            }
            // The draw point is loc + (traj - loc)*rotation, so rotation 0.5 puts it midway. The
            // sprite is angled along the loc-to-traj line.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + (p.traj - p.loc)*p.rotation, 0), p.flags,new Vector2(1.2f, 0.5f)*p.size * MapEdit.ScrollManager.cannedDepth[0], Trig.GetAngle(p.traj, p.loc),1f, 1f, 1f, num);
            base.Draw(p, brite);
        }
    }
}
