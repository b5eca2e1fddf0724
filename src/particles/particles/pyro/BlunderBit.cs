/*
 * A short-lived, tinted spark particle. Init stores the caller's flags in aux and picks a random
 * flash sprite cell into flags. Update spins the spark and bends its trajectory late in life. Draw
 * layers two sprites and adds a brief pulse. All three methods finish by calling the BaseParticle
 * version.
 */
using Microsoft.Xna.Framework;
using ProjectTower.particles;

namespace ProjectTower.particles.particles.pyro
{
    class BlunderBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // aux keeps the caller's flags so Draw can pick a tint from it, and flags is reused as
            // the sprite cell.
            p.aux = flags;
            p.flags = Rand.GetRandomInt((int)ParticleSettings.SettingName.spell_flash0, (int)ParticleSettings.SettingName.spell_flash4);
            p.owner = owner;
            // The random start frame of 0.3–0.7 makes each bit reach the thresholds in Update and
            // Draw at a different time.
            p.frame = Rand.GetRandomFloat(0.3f, .7f);
            p.rDir = Rand.GetRandomFloat(-1f, 1f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Once frame is under 0.35, the Y trajectory drops by 100 per unit of frameTime.
            if(p.frame < 0.35f)
                p.traj.Y -= frameTime * 100f;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            float r = 1, g = 1, b = 1;
            // Flags 13 and 14 give fixed tints, and any other value leaves the bit white.
            switch (p.aux)
            {
                case 13:
                    r = 0.3f;
                    g = 0.6f;
                    b = 1f;
                    break;
                case 14:
                    r = 0.5f;
                    g = 1f;
                    b = 0.3f;
                    break;
            }
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, r, g, b, p.frame * 0.5f);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(3f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, r, g, b, p.frame * 1);        
        // In the pulse window, frame 0.25–0.3 maps to 0–1, is folded at 0.5 into a triangle and
        // then doubled. So frame 0.275 gives 1, and 0.2625 or 0.2875 gives 0.5.
        if(p.frame > 0.25f && p.frame < 0.3f)
        {
            float transVal = p.frame - 0.25f;
            transVal *= 20f;
            if (transVal > 0.5f)
                transVal = 1 - transVal;
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, r, g, b, transVal * 2);        
        }
            base.Draw(p, brite);
        }
    }
}
