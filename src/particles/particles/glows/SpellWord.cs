/*
 * Draws a glyph from Text.texture that first circles near its owner, then is launched at the
 * owner's AI target and checks for hits. frame starts from the rotation argument, and size is
 * reused as an age counter. While frame is above 1.25 and age is over 0.1, traj is steered toward
 * an orbit point beside the owner. On the update where frame crosses 1.25, if a target exists, the
 * glyph is aimed at it at speed 1400. From then on, a successful hit removes the glyph.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.hud;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class SpellWord : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            // The caller sets the lifetime through rotation; values above 1.25 leave time for the
            // orbit phase.
            p.frame = rotation;
            p.size = 0f;
            p.loc = loc;
            p.traj = default(Vector2);
            p.rotation = 0f;
            p.rDir = 0f;
            p.traj = traj;
            p.flags = flags;
            p.size = 0f;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // size counts age upward from 0.
            p.size += frameTime;
            var prevFrame = p.frame;
            if (p.frame > 1.25f && p.size > 0.1f)
            {
                // flags/16 spaces glyphs around the circle, and frame*0.25 turns the ring as frame
                // falls. For example, flags 4 at frame 2 gives 0.25+0.5 = 0.75 of a turn.
                var orbitAngle = (p.flags/16f + p.frame*0.25f)*6.2831855f;
                // The orbit centre is 500 units to the side picked by face*2-1 (face 0 gives -500,
                // face 1 gives +500) and 200 units up, with a radius of 240. The result is the
                // offset from loc to the orbit point.
                var toOrbitPoint = CharMgr.character[p.owner].loc + new Vector2((CharMgr.character[p.owner].face * 2f - 1f)*500f, -200f) + new Vector2((float)Math.Cos(orbitAngle), (float)Math.Sin(orbitAngle))*240f-p.loc;
                // traj is pulled toward that offset at rate frameTime*100.
                p.traj += (toOrbitPoint - p.traj)*frameTime*100f;
                // From frame 1.5 down to 1.25, traj is set exactly to the offset.
                if (p.frame < 1.5f)
                {
                    p.traj = toOrbitPoint;
                }
            }
            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }
            // Launch happens only on the crossing update and only when targetIdx is set. Without a
            // target, the glyph keeps its current traj, because the steering above stops below
            // 1.25.
            if (prevFrame > 1.25f && p.frame <= 1.25f && CharMgr.character[p.owner].charAI.targetIdx > -1)
            {
                // Aims at the target's loc raised by up to 100 units, then fixes the speed at 1400
                // and faces along it.
                p.traj = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc + Rand.GetRandomVec2(0f, 0f,-100f, 0f)- p.loc;
                p.traj.Normalize();
                p.traj *= 1400f;
                p.rotation = Trig.GetAngle(p.traj, default(Vector2));
            }
            // Hits are checked only after launch.
            if (p.frame < 1.25f && HitManager.CheckHit(p))
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float sizeScale = 1f;
            // Full for frame 0.5 and above, falling to 0 at frame 0.
            var alpha = p.frame*2f;
            var stretchX = 1f;
            var stretchY = 1f;
            if (alpha > 1f)
            {
                alpha = 1f;
            }
            // Over the first 0.5 of age the glyph fades in from 0 and shrinks from 3 times its
            // scale to normal. For example, age 0.25 halves alpha and gives sizeScale 2.
            if (p.size < 0.5f)
            {
                alpha *= p.size/0.5f;
                sizeScale += (0.5f - p.size)*4f;
            }
            // Over the first 0.3 of age, X is also stretched by up to 4 times.
            if (p.size < 0.3f)
            {
                stretchX += (0.3f - p.size)*10f;
            }
            // After launch the glyph is drawn as a 2-by-0.5 streak that replaces the age
            // stretches. Y is 2.5 at frame 1.25 and drops to 0.5 by 1.2, while X widens by 1.25 -
            // frame.
            if (p.frame < 1.25f)
            {
                stretchX = 2f;
                stretchY = 0.5f;
                if (p.frame > 1.2f)
                {
                    stretchY += (p.frame - 1.2f)*40f;
                }
                stretchX += 1.25f - p.frame;
            }
            // Picks a 128-pixel cell in a row of four starting at (512, 320), indexed by flags.
            // For example, flags 5 picks (640, 448). The origin (64, 64) centres the glyph on its
            // location.
            SpriteTools.sprite.Draw(Text.texture, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), new Rectangle(512 + p.flags%4*128, 320+p.flags/4*128, 128, 128), new Color(1f, 0.8f, 0.5f, alpha), p.rotation, new Vector2(64f, 64f), new Vector2(stretchX, stretchY)*MapEdit.ScrollManager.cannedDepth[0]*0.5f*sizeScale, SpriteEffects.None, 1f);
            base.Draw(p, brite);
        }
    }
}
