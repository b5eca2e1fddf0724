/*
 * Simulates a heavy rock that falls under gravity, bounces on floor tiles, rebounds off walls, and
 * plays a sound with a dust burst on hard landings. Init gives it a frame budget of 30 and a spin
 * rate tied to horizontal speed. Update moves Y and X in separate steps, so each axis can be
 * corrected against CharCols on its own, then ages frame until the particle is removed. Draw
 * chooses the flipped or the normal sprite from flags.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectTower.particles.particles.debris
{
    class Boulder:BaseParticle
    {


        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;

            p.frame = 30f;

            // Spin follows horizontal speed: traj.X of 500 gives an rDir of 5. The same rule is
            // applied again after every bounce and every wall hit.
            p.rDir = p.traj.X * 0.01f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {

            float frame = p.frame;

            // Saved so that a wall hit can undo this step's horizontal move.
            Vector2 prevLoc = p.loc;

            float bounce = 200f;

            // Hit checks run only while frame is above 1. A wall hit clamps frame to 1, so after
            // that the boulder stops calling CheckHit and has about one more unit of frame time
            // left.
            if (p.frame > 1f)
                ProjectTower.hit.HitManager.CheckHit(p);

            p.rotation = p.rotation + (p.rDir * frameTime);

            //gravity
            p.traj.Y = p.traj.Y + (frameTime * 2500f);
            // The vertical move comes before the floor test, so the probe point sits where the
            // boulder would end up this step.
            p.loc.Y = p.loc.Y + p.traj.Y * frameTime;

            bool bounced = false;
            // Distance from the centre to the probe points below the boulder and to either side of
            // it.
            float bounceRad = 110f;
            //floor collision
            if (ProjectTower.character.CharCols.TestCol(p.loc + new Vector2(0, bounceRad),true, 0f))
            {
                // The collision code under the boulder chooses the bounce. Codes 3 and 7 push it
                // toward +X, codes 2 and 6 push it toward -X, and any other code only sends it up.
                // Each case snaps it onto GetGround minus bounceRad and sets traj.Y to -200. For
                // example, traj.X of -150 on code 3 is first zeroed and then becomes 200.
                switch (ProjectTower.character.CharCols.GetCol(p.loc + new Vector2(0, bounceRad)))
                {
                    case 3:
                    case 7:
                        p.loc.Y = ProjectTower.character.CharCols.GetGround(p.loc + new Vector2(0, bounceRad)) - bounceRad;
                        if(p.traj.X<0)
                        p.traj.X = 0;
                        p.traj.X = p.traj.X + bounce;
                        p.traj.Y = -bounce;
                        p.rDir = p.traj.X * 0.01f;
                        bounced = true;
                        break;
                    case 2:
                    case 6:
                        p.loc.Y = ProjectTower.character.CharCols.GetGround(p.loc + new Vector2(0, bounceRad)) - bounceRad;
                        if (p.traj.X > 0)
                            p.traj.X = 0;
                        p.traj.X = p.traj.X - bounce;
                        p.traj.Y = -bounce;
                        p.rDir = p.traj.X * 0.01f;
                        bounced = true;
                        break;
                    default:
                        p.loc.Y = ProjectTower.character.CharCols.GetGround(p.loc + new Vector2(0, bounceRad)) - bounceRad;
                        p.traj.Y = -bounce;
                        bounced = true;
                        break;
                }
            }

            // The sound and dust fire only on a bounce whose horizontal speed is beyond 300 in
            // either direction. The dust starts at the contact point and moves at 800 along the
            // direction of travel.
            if (bounced)
                if (p.traj.X > 300 || p.traj.X < -300)
                {
                    ProjectTower.audio.Sound.Play3DSound("stonedoor", p.loc);
                    ParticleManager.AddNormalParticle(
                        30,
                        p.loc + new Vector2(0, bounceRad),
                        new Vector2((p.traj.X > 0 ? 0.5f : -0.5f) * 1600f, 0),
                        0.25f, 0, -1, -1);
                }

            // The horizontal move comes after the floor step, so the wall probe uses the corrected
            // Y.
            p.loc.X = p.loc.X + p.traj.X * frameTime;

            // Only the side the boulder is moving toward is probed; a traj.X of exactly 0 probes
            // the left side.
            if (p.traj.X > 0)
            {
                if (ProjectTower.character.CharCols.TestCol(p.loc + new Vector2(bounceRad, 0),false,0f))
                {
                    p.loc.X = prevLoc.X;
                    // Reverses the horizontal speed and damps it to a tenth, so 400 becomes -40.
                    p.traj.X *= -0.1f;
                    p.rDir = p.traj.X * 0.01f;
                    if (p.frame > 1)
                        p.frame = 1;
                }
            }
            else
            {
                if (ProjectTower.character.CharCols.TestCol(p.loc + new Vector2(-bounceRad, 0),false,0f))
                {
                    p.loc.X = prevLoc.X;
                    p.traj.X *= -0.1f;
                    p.rDir = p.traj.X * 0.01f;
                    if (p.frame > 1)
                        p.frame = 1;
                }
            }

            // Ages by frame time; once frame reaches 0 or below, the particle is removed.
            p.frame = p.frame - frameTime;
            if (p.frame <= 0)
                p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {

            // A flags value of 0 draws the normal sprite; any other value draws the flipped one.
            if (p.flags == 0)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    MapEdit.ScrollManager.GetScreenLoc(p.loc), 142,
                    new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 1f, 1f, p.frame);
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(
                    MapEdit.ScrollManager.GetScreenLoc(p.loc), 142,
                    new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1f, 1f, 1f, p.frame);
            }

            base.Draw(p, brite);
        }
    }
}
