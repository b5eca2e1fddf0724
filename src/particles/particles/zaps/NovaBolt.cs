/*
 * Three nova pieces that handle their own countdown, movement and removal without calling
 * base.Update. NovaBolt flies for one unit of frame, sheds line trails, and on a hit bursts into
 * 32 bits. NovaBlast is a plain fading glow moving along its given trajectory. NovaSource flies,
 * spins and can hit once early in its life. NovaBolt and NovaSource choose between two adjacent
 * line cells by aux; higher aux values draw flipped at half width, beneath a white core and a blue
 * glow.
 */
using System;
using ProjectTower.character;
using Microsoft.Xna.Framework;
using ProjectTower.hit;
using MapEdit;
using ProjectTower.audio;

namespace ProjectTower.particles.particles.zaps
{
    public class NovaBolt : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.frame = 1;
            // Size is fixed at 2 whatever value is passed, and Draw then overwrites it with a
            // random value.
            p.size = 2;
            p.rotation = rotation;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float nextFrame = p.frame;
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            // One additive line trail is added per 1/60 step of frame crossed.
            if ((int)(p.frame * 60) != (int)(nextFrame * 60))
            {
                ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.zap_BlueLine2,
                    p.loc, Rand.GetRandomVec2(0, 0, -500, 0), 1f, 0, -1, -1);
            }
            if (ProjectTower.hit.HitManager.CheckHit(p))
            {
                // A hit releases 32 bits with random size 0.1–1 and random rotation, then removes
                // the bolt; the life check below cannot bring it back.
                for (int i = 0; i < 32; i++)
                {
                    ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.lb_litbit, 
                        p.loc, Rand.GetRandomVec2(-100, 100, -1500, 1500),
                        Rand.GetRandomFloat(0.1f, 1), Rand.GetRandomFloat(0, (float)(Math.PI * 2)), -1, p.owner);
                }
                p.exists = false;
            }
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Draw changes aux and size on every call, so the bolt's look flickers. Any later
            // reader of these fields sees the last draw's random values.
            p.aux = Rand.GetRandomInt(0, 4);
            p.size = Rand.GetRandomFloat(2, 5);
            if (p.aux < 2)
            {
                // aux below 2 draws normally at x scale 4, and the rest draw flipped at x scale 2.
                // aux % 2 picks one of the two cells starting at zap_BlueLine1.
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.zap_BlueLine1 + p.aux % 2, new Vector2(4, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, p.frame * 4f);
            }
            else
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.zap_BlueLine1 + p.aux % 2, new Vector2(2, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, p.frame * 4f);
            }
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, p.frame * 4f);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f * p.size, p.rotation, 0.1f, 0.1f, 1, p.frame * 4f);
        }
    }

    public class NovaBlast : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.frame = 0.5f;
            p.size = size;
            // Rotation and rDir are forced to 0 here, so the blast neither turns nor spins.
            p.rotation = 0;
            p.rDir = 0;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            p.rotation += p.rDir * frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Both layers scale with size, with the glow drawn at ten times the core's scale.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, p.frame * 1f);
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f * p.size, p.rotation, 0.1f, 0.1f, 1, p.frame * 2f);
        }
    }

    public class NovaSource : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.frame = .5f;
            p.rDir = 0;
            // aux, size (0–4), rotation and spin are all randomised, ignoring the passed size and
            // rotation.
            p.aux = Rand.GetRandomInt(0, 4);
            p.size = Rand.GetRandomFloat(0f, 4);
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            p.rDir = Rand.GetRandomFloat(-1, 1);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            p.rotation += p.rDir * frameTime;
            // Hits are tested only while owner is set and frame is above 0.3, which is the first
            // 0.2 of its life. A hit clears owner, so each source hits at most once.
            if (p.owner > -1 && p.frame > 0.3f)
            {
                if(ProjectTower.hit.HitManager.CheckHit(p))
                    p.owner = -1;
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame > 0.4f)
            {
                // The lines fade over frame 0.5 to 0.4: (frame - 0.4)·13 is 1.3 at spawn and 0.65
                // at 0.45.
                float transVal = p.frame - 0.4f;
                if (p.aux < 2)
                {
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.zap_BlueLine1 + p.aux % 2, new Vector2(4, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, transVal * 13f);
                }
                else
                {
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc), (int)ParticleSettings.SettingName.zap_BlueLine1 + p.aux % 2, new Vector2(2, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, transVal * 13f);
                }
            }
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.05f * p.size, p.rotation, 1, 1, 1, p.frame * 1f);

            // The core fades with frame, and the blue glow at half that rate.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f * p.size, p.rotation, 0.1f, 0.1f, 1, p.frame * 0.5f);
        }
    }
}
