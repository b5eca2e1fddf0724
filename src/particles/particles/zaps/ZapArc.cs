/*
 * A brief lightning arc that turns slowly and re-rolls both its lightning cell and a small angle
 * jitter on every draw.
 */
using Microsoft.Xna.Framework;
namespace ProjectTower.particles.particles.zaps
{
    class ZapArc : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt((int)ParticleSettings.SettingName.zap_lightning0, (int)ParticleSettings.SettingName.zap_lightning2);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(.1f, .2f);
            p.rDir = Rand.GetRandomFloat(-1f, 1f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // Re-rolling the cell on each draw makes the arc flicker between shapes, so the cell
            // picked in Init lasts only until the first draw.
            p.flags = Rand.GetRandomInt((int)ParticleSettings.SettingName.zap_lightning0, (int)ParticleSettings.SettingName.zap_lightning2);
            // The ±0.1 jitter is used only for drawing and is never stored in rotation. frame·4
            // gives 0.4 to 0.8 at spawn.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation + Rand.GetRandomFloat(-0.1f, 0.1f), 1, 1, 1, p.frame * 4);
            base.Draw(p, brite);
        }
    }
}
