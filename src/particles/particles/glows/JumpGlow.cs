/*
 * Draws a streak whose tint is chosen by the flags argument, kept in aux. Update ramps rDir from 0
 * to 1 and halves the speed each time frame passes a multiple of 1/7. Draw uses rDir to scale the
 * streak's last argument and to show a brief wider sprite while rDir is under 0.5.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class JumpGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = Rand.GetRandomFloat(0.5f, 1f);
            p.size = size;
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.rDir = 0f;
            // The caller's flags become the colour selector, and p.flags is reused as a random
            // sprite index.
            p.aux = flags;
            p.flags = Rand.GetRandomInt(16, 19);
            // Overrides the rotation set above so the streak faces along traj.
            p.rotation = Trig.GetAngle(p.traj, default(Vector2));
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            var prevFrame = p.frame;
            // Here rDir is a ramp timer that reaches 1 after 0.1 units of frameTime.
            if (p.rDir < 1f)
            {
                p.rDir += frameTime*10f;
                if (p.rDir > 1f)
                {
                    p.rDir = 1f;
                }
            }

            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }

            // Halves the speed at most once per update, whenever frame passes a multiple of 1/7.
            if ((int) (p.frame*7f) != (int) (prevFrame*7f))
            {
                p.traj *= 0.5f;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            var alpha = p.rDir;
            alpha *= p.frame;
            float green = 0.3f;
            float blue = 1f;
            // aux of 1 or less gives green and blue 0, aux 10 gives 1 and 1, and any other value
            // keeps 0.3 and 1.
            if (p.aux <= 1)
            {
                green = 0f;
                blue = 0f;
            }
            if(p.aux==10)
            {
                green = 1f;
                blue = 1f;
            }
            // The streak gets rDir*frame*2. While rDir < 0.5 a wider sprite 0 is added, whose
            // value rises from 0 to 1 as rDir goes from 0 to 0.1 and then falls back to 0 at 0.5.
            // For example, rDir 0.3 gives 0.2/0.4 = 0.5.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1f, 0.1f) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, green, blue, alpha * 2f);if (p.rDir < 0.5f)
                Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(1.2f, 0.4f)*p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 1f, 1f,
                    (p.rDir < 0.1f) ? (p.rDir/0.1f) : ((.5f-p.rDir)/0.4f));
            base.Draw(p, brite);
        }
    }
}
