/*
 * Shows a flickering void fragment that spins slowly and, on each 0.1 step of frame, has a 10%
 * chance to snap to a random angle. Draw layers a jittered sprite picked from 65 to 67 over a
 * sprite-0 glow whose shape follows frame.
 */
using Microsoft.Xna.Framework;
namespace ProjectTower.particles.particles.proj
{
    internal class NameVoidBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.CoinToss(0.5f) ? 0f : 3.1415927f;
            // aux takes the flags already on the particle, so it must be read before the next line
            // turns flags into a sprite index.
            p.aux = p.flags;
            p.flags = Rand.GetRandomInt(65, 67);
            p.owner = owner;
            p.frame = 1f;
            p.rDir = Rand.GetRandomFloat(-1f, 1f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            if ((int)(p.frame * 10f) != (int)(frame * 10f) && Rand.CoinToss(0.1f))
                p.rotation = Rand.GetRandomFloat(0.0f, 6.2831855f);
        }

        public override void Draw(Particle p, float brite)
        {
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags,
                Rand.GetRandomVec2(0.9f, 1f, 0.0f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 1f, 0.5f, 0.5f,
                p.frame * 8f);
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0,
                new Vector2(p.frame, 2f - p.frame + (p.frame < 0.75 ? (0.75f - p.frame) * 2f : 0.0f)) * MapEdit.ScrollManager.cannedDepth[0] *
                p.size * Rand.GetRandomFloat(0.0f, 1f), 0.0f, 1f, 1f, 1f, p.frame * 8f);
            base.Draw(p, brite);
        }
    }
}
