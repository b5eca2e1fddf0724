/*
 * Draws a short-lived streak that flies along its trajectory and then nearly stops and lingers.
 * Init randomizes its life, sprite index and facing. Update moves it and slows the countdown of
 * frame once frame drops below 0.4, cutting the speed to a tenth at that crossing. Draw narrows
 * the sprite as frame passes from 0.4 to 0.35.
 */
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class DesecrationBit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = Rand.GetRandomFloat(0.5f, 1f);
            p.size = Rand.GetRandomFloat(1f, 3f);
            p.loc = loc;
            p.traj = traj;
            p.flags = Rand.GetRandomInt(41, 50);
            // Facing comes from the trajectory, measured against the zero vector.
            p.rotation = Trig.GetAngle(p.traj, default(Vector2));
            p.rDir = 0f;
            // Offsets the start by a tenth of traj.
            p.loc += p.traj*0.1f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            var frame = p.frame;
            p.loc += p.traj*frameTime;
            // Once frame falls below 0.4, it drains at a tenth of the rate, so the last 0.4 takes
            // ten times as long to run out.
            if (p.frame < 0.4f)
            {
                p.frame -= frameTime*0.1f;
            }
            else
            {
                p.frame -= frameTime;
            }
            if (p.frame <= 0f)
            {
                p.exists = false;
            }
            // This is true only on the update where frame crosses 0.4, so the speed is cut once,
            // not every frame.
            if (p.frame < 0.4f && frame >= 0.4f)
            {
                p.traj *= 0.1f;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            var frame = p.frame;
            var num = 1f;
            // Width factor is 1 above 0.4 and 0.2 below 0.35, with a linear ramp between. For
            // example, frame 0.375 gives 0.2 + 0.5*0.8 = 0.6.
            if (p.frame < 0.35f)
            {
                num = 0.2f;
            }
            else if (p.frame < 0.4f)
            {
                num = 0.2f + (p.frame - 0.35f)/0.05f*0.8f;
            }
            // Rotation is mirrored when not indoors. The last argument uses the frame read at the
            // start of Draw, doubled.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(num, 0.2f)*MapEdit.ScrollManager.cannedDepth[0]*1.5f, !ParticleManager.indoors ? -p.rotation : p.rotation, 0.6f, 1f, 1f, frame*2f);base.Draw(p, brite);
        }
    }
}
