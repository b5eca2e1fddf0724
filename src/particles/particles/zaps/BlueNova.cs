/*
 * A travelling nova orb that leaves trails and bursts when it hits a wall or its life ends. Update
 * advances the orb in four substeps per call and spawns trail particles from frame steps. On the
 * burst it plays a sound, starts a quake, and spawns two side blasts and 64 source particles
 * before removing itself. BlueNovaTrail is a spinning segment whose look depends on the flags
 * passed to Init.
 */
using System;
using ProjectTower.character;
using Microsoft.Xna.Framework;
using ProjectTower.hit;
using MapEdit;
using ProjectTower.audio;

namespace ProjectTower.particles.particles.zaps
{
    public class BlueNova : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.frame = 5f;
            p.size = size;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Each of the four substeps uses the full frameTime, so the 5-unit life lasts 1.25
            // units of game time. base.Update is not called here.
            for (int i = 0; i < 4; i++)
            {
                float nextFrame = p.frame;
                p.frame -= frameTime;
                p.loc += p.traj * frameTime;
                p.rotation += p.rDir * frameTime;

                // A normal trail is added per 1/60 step of frame, and an additive trail (flags 1)
                // per 1/30 step.
                if ((int)(nextFrame * 60) != (int)(p.frame * 60))
                {
                    ParticleManager.AddNormalParticle((int)ParticleSettings.SettingName.pto_BlueNovaTrail, p.loc, p.traj * Rand.GetRandomFloat(0, 0.1f), 1f, 0, 0, p.owner);
                }
                if ((int)(nextFrame * 30) != (int)(p.frame * 30))
                {
                    ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.pto_BlueNovaTrail, p.loc, p.traj * Rand.GetRandomFloat(0, 0.1f), 1f, 0, 1, p.owner);
                }
                if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                {
                    // Setting frame to -1 sends a wall hit straight into the burst below, in the
                    // same substep.
                    p.frame = -1;
                }
                if (p.frame <= 0)
                {
                    ProjectTower.audio.Sound.Play3DSound("zexplode", p.loc, 0);
                    QuakeManager.SetQuake(0.5f, p.loc);

                    ParticleManager.AddNormalParticle((int)ParticleSettings.SettingName.pto_BlueNovaBlast, p.loc, new Vector2(-1000f, 0), 0, 0, -1, p.owner);
                    ParticleManager.AddNormalParticle((int)ParticleSettings.SettingName.pto_BlueNovaBlast, p.loc, new Vector2(1000f, 0), 0, 0, -1, p.owner);

                    // Each of 32 rounds adds one normal and one additive source particle. The
                    // angle of 0–π gives a non-negative sine, and scaling by (0.5, -1) sends each
                    // one toward negative Y with half the X spread, at a speed factor of 500–5000.
                    for (int j = 0; j < 32; j++)
                    {
                        float newRot = Rand.GetRandomFloat(0, (float)Math.PI);
                        Vector2 newTraj = new Vector2((float)Math.Cos(newRot), (float)Math.Sin(newRot)) * new Vector2(0.5f, -1f) * Rand.GetRandomFloat(500, 5000f);
                        ParticleManager.AddNormalParticle((int)ParticleSettings.SettingName.pto_BlueNovaSource, p.loc, newTraj, 1f, 0, 0, p.owner);

                        newRot = Rand.GetRandomFloat(0, (float)Math.PI);
                        newTraj = new Vector2((float)Math.Cos(newRot), (float)Math.Sin(newRot)) * new Vector2(0.5f, -1f) * Rand.GetRandomFloat(500, 5000f);

                        ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.pto_BlueNovaSource, p.loc, newTraj, 1f, 0, 1, p.owner);
                    }
                    p.exists = false;
                    // The break ends the substeps, so a removed nova neither moves nor bursts
                    // again.
                    break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Two layers of cell 0 are drawn: a 2× white layer at 0.5 and a 1× blue-tinted (0.1,
            // 0.1, 1) layer at 1.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2, p.rotation, 1f, 1f, 1f, 0.5f);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 1f, p.rotation, 0.1f, 0.1f, 1, 1);
        }
    }

    public class BlueNovaTrail : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            // Flags 1 makes the segment grounded, which selects the Draw style.
            if(flags == 1)
                p.grounded = true;
            else
                p.grounded = false;
            // flags and aux become random sprite cells. The passed rotation is replaced by a
            // random angle, and size by a random 0–1 value that Draw uses as the moment of the
            // flash.
            p.flags = Rand.GetRandomInt(65,67);
            p.aux = Rand.GetRandomInt((int)ParticleSettings.SettingName.nova_seg00,(int)ParticleSettings.SettingName.nova_seg09);
            p.traj = traj;
            p.frame = 1;
            p.size = Rand.GetRandomFloat(0, 1);
            p.rotation = Rand.GetRandomFloat(0, (float)(Math.PI * 2));
            p.rDir = Rand.GetRandomFloat(-1, 1f);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.grounded == true)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.aux, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 1, p.rotation, 1f, 1f, 1f, p.frame * 1f);
                // The flash shows while frame is within 0.1 of size, with (0.1 - distance)·10
                // peaking at 1. For example, size 0.6 and frame 0.65 give 0.5. The flash height is
                // re-rolled on each draw.
                float transVal = p.frame - p.size;
                if (transVal < 0)
                    transVal = -transVal;
                if (transVal < 0.1f)
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, Rand.GetRandomFloat(0.5f, 1f)) * ScrollManager.cannedDepth[0] * 0.5f, p.rotation, 1f, 1f, 1, (0.1f - transVal) * 10f);
            }
            else
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.aux, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 1, p.rotation, 0f, 0f, 0.5f, p.frame * 1f);
        }
    }
}
