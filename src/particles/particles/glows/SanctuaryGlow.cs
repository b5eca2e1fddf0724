/*
 * Draws a glow as two sprites, a square one scaled by size and a thin tall one, with the tint set
 * by aux. Init sets aux to -1, which falls to the default branch; aux 4 and aux 1 give other tints
 * and weights. The value rises and falls as frame runs from 0.5 to 0, and TrimFrame runs before
 * the base update.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class SanctuaryGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 0.5f;
            p.size = size;
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = rotation;
            p.rDir = 0f;
            p.flags = Rand.GetRandomInt(1, 5);
            // A value of -1 selects the default branch in Draw.
            p.aux = -1;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p);
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            // Triangle curve that peaks at 0.25 when frame is 0.25.
            var num = (p.frame > 0.25f) ? (0.5f - p.frame) : p.frame;
            // Every branch draws the same pair: a square sprite scaled by size, and a 0.1-by-2
            // sprite at a fixed rotation of 0.5. Only the tint and the weights differ.
            switch (p.aux)
            {
                case 4:
                    // Case 4 uses tint 0.6, 1, 0.8 with weights 0.25 and 0.125 of num.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1f, 1f) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 0.6f, 1f, 0.8f, num * 0.25f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.1f, 2f) *p.size * MapEdit.ScrollManager.cannedDepth[0], 0.5f, 0.6f, 1f, 0.8f, num*0.125f);
                    break;
                case 1:
                    // Case 1 uses tint 0.6, 0.8, 1 with weight 0.25 for both sprites.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1f, 1f) *p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 0.6f, 0.8f, 1f, num * 0.25f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.1f, 2f) *p.size * MapEdit.ScrollManager.cannedDepth[0], 0.5f, 0.6f, 0.8f, 1f, num * 0.25f);
                    break;
                default:
                    // The default uses tint 1, 0.8, 0.6 with weights 0.5 and 0.25.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1f, 1f) *p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 0.8f, 0.6f, num * 0.5f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.1f, 2f) * p.size * MapEdit.ScrollManager.cannedDepth[0], 0.5f, 1f, 0.8f, 0.6f, num * 0.25f);
                    break;
            }
            base.Draw(p, brite);
        }
    }
}
