/*
 * Moves a short-lived shot in up to four sub-steps per tick, testing terrain and character hits
 * before each base update, so a fast shot is checked at several points per tick instead of once.
 * frame starts at 0.35, and the sprite is re-aimed along traj on every draw.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class Flintshot : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 0.35f;
            p.rotation = Trig.GetAngle(new Vector2(), traj);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Each pass calls the base update with the full frameTime. The loop stops as soon as a
            // collision or the base update clears exists.
            for (var index = 0; index < 4; ++index)
            {
                if (CharCols.TestCol(p.loc))
                    p.exists = false;
                if (HitManager.CheckHit(p))
                    p.exists = false;
                if (!p.exists)
                    break;
                base.Update(p, frameTime);
                if (!p.exists)
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            p.rotation = Trig.GetAngle(new Vector2(), p.traj);
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0,
                new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * 1f, p.rotation, 1f, 1f, 1f, p.frame);
            base.Draw(p, brite);
        }
    }
}
