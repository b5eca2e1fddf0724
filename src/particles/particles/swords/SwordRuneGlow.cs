/*
 * Three sword-rune effects. SwordRune hovers, plays two sounds, then launches along its rotation
 * and checks hits until it meets a wall. SwordRuneGlow draws stretched, fading copies of the rune
 * cell. SwordRuneCircle draws nothing itself; it scatters glow particle pairs around its location
 * as frame steps down.
 */
using System;
using Microsoft.Xna.Framework;
namespace ProjectTower.particles.particles.swords
{
    public class SwordRuneGlow : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 0.5f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // This value rises from 0 at frame 0.5 to 1 at frame 0. Below 0.1 it is scaled by
            // frame/0.1, so frame 0.05 gives 0.9 × 0.5 = 0.45.
            float transVal = (0.5f - p.frame) * 2;
            if (p.frame < 0.1f)
                transVal *= p.frame / 0.1f;
            // The loop body is only the Draw call, making three copies with vertical scale 1 +
            // (i+1)·frame·2. That is 2, 3 and 4 at frame 0.5, all shrinking to 1 as frame reaches
            // 0.
            for(int i = 0; i < 3; i++)
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.sword_runedraw,
                MapEdit.ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * 0.55f * new Vector2(1, 1f + (i + 1) * p.frame * 2), p.rotation, 1, 1, 1, transVal);
            base.Draw(p, brite);
        }
    }
    public class SwordRune : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 5f;
            p.aux = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float nextFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // Hits are tested only after launch (frame at or below 4) and before the rune sticks
            // (aux 0).
            if (p.frame <= 4f && p.aux == 0)
                ProjectTower.hit.HitManager.CheckHit(p);
            // A wall stops the rune and sets aux to 1, which ends hit checks for the rest of its
            // life.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.traj = new Vector2(0, 0);
                p.aux = 1;
            }
            // Each sound fires once, on the update where frame crosses its threshold from above.
            if (nextFrame > 4.85f && p.frame <= 4.85f)
            {
                ProjectTower.audio.Sound.Play3DSound("swordrune", p.loc, 0);
            }
            if (nextFrame > 4f && p.frame <= 4f)
            {
                ProjectTower.audio.Sound.Play3DSound("gsword", p.loc, 0);
                // At launch the rune gets speed 1600 along its rotation, replacing the trajectory
                // it hovered with since Init.
                p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1600;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float transVal = 1;
            // The rune fades in as 5 - frame above 4.5 and fades out as frame·2 below 0.5. Between
            // those it draws at 1.
            if (p.frame > 4.5f)
                transVal = 5 - p.frame;
            if (p.frame < 0.5f)
                transVal = p.frame * 2;
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.sword_runedraw,
                MapEdit.ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * 0.55f, p.rotation, 1, 1, 1, transVal);
            base.Draw(p, brite);
        }
    }

    public class SwordRuneCircle : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            // The trajectory is set to zero here instead of taking the passed value.
            p.traj = new Vector2();
            p.owner = owner;
            p.frame = 0.8f;
            p.flags = flags;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // This runs once per 0.1 step of frame crossed, about eight times over the 0.8 life.
            if ((int)(oldFrame * 10) != (int)(p.frame * 10))
            {
                // The angle sweeps a full turn with frame, plus a random 0.5–1.5 offset, and flags
                // 0 mirrors it as π minus the angle. For example, frame 0.4 gives π, plus 1 makes
                // π+1, mirrored to -1.
                float rotation = p.frame / 0.8f * (float)(Math.PI * 2);
                rotation += Rand.GetRandomFloat(0.5f, 1.5f);
                if (p.flags == 0)
                    rotation = (float)Math.PI - rotation;
                Vector2 loc1 = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
                // The glow pair sits 70–90 units out along that angle.
                loc1 *= Rand.GetRandomFloat(70f, 90f);
                ParticleManager.AddNormalParticle((int)ParticleSettings.SettingName.runes_glow1,p.loc + loc1,new Vector2(),0,rotation,0,p.owner);
                ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.runes_glow2, p.loc + loc1, new Vector2(), 0, rotation, 0, p.owner);
            }
        }
    }
}
