/*
 * A short-lived lightning segment, living 0.1–0.2, that spins and is drawn from a random segment
 * cell.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.zaps
{
    class Zap : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt((int)ParticleSettings.SettingName.zap_seg0, (int)ParticleSettings.SettingName.zap_seg2);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(.1f, .2f);
            // The spin is up to 9 in either direction per unit of frameTime and is applied in
            // Update.
            p.rDir = Rand.GetRandomFloat(-9f, 9f);
            p.aux = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // aux is 0 after Init, which gives frame·5 (0.5 to 1 at spawn), while aux 1 uses frame
            // directly.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1, 1, 1, (p.aux == 1) ? p.frame : p.frame * 5);
            base.Draw(p, brite);
        }
    }
}
