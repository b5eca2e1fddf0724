/*
 * Plays a blade strike as phases of frame, which starts at 5 and ends once it drops below 3.2.
 * Above 4.1 the blade swings through a cosine-eased arc and drifts along its angle. From 4.1 to
 * 3.5 it points straight and slams along that line until a terrain probe stops it. Below 3.5 it
 * swings again and rises. face, copied from flags, reverses the swing when it is 1, and grounded
 * both stops the slam and switches the sprite.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.character;
namespace ProjectTower.particles.particles.proj
{
    internal class NameBlade : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 5f;
            p.face = flags;
            p.rotation = 1.5707964f;
            p.aux = 1;
            p.grounded = false;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            float baseRotation = 1.5707964f;
            p.rotation = baseRotation;
            // The offset reaches 5π at 4.1 (cos 0 = 1), the same angle as the π used below 4.1, so
            // the pose doesn't jump. At frame 5, cos(0.45π) ≈ 0.156 gives about 2.46 rad.
            if (p.frame > 4.1f)
                p.rotation += (float)Math.Cos((p.frame - 4.1f) / 2f * 3.1415927f) * 3.1415927f * 5f *
                              (p.face == 1 ? -1f : 1f);
            else
                p.rotation += 3.1415927f;
            if (p.frame > 4.1f)
                p.loc += new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 100f * frameTime;
            else if (p.frame > 3.5f)
            {
                if (!p.grounded)
                {
                    // At rotation 3π/2, dir is (0, -1), so -2000 × dir adds 2000 to Y per unit of
                    // frameTime, and the probe sits 60 units ahead on that path.
                    var dir = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
                    p.loc += dir * -2000f * frameTime;
                    if (CharCols.TestCol(p.loc + dir * -60f, true))
                    {
                        Sound.Play3DSound("crashbig", p.loc);
                        Sound.Play3DSound("giantstep", p.loc);
                        // Puts the blade 30 below the Y that GetMinY returns for the probe point.
                        p.loc.Y = CharCols.GetMinY(p.loc + dir * -60f) - 30f;
                        ParticleManager.AddNormalParticle(77, p.loc, new Vector2(-1000f, 0.0f), 0.0f, 0.0f, -1, p.owner);
                        ParticleManager.AddNormalParticle(77, p.loc, new Vector2(1000f, 0.0f), 0.0f, 0.0f, -1, p.owner);
                        p.grounded = true;
                    }
                }
            }
            else
            {
                p.grounded = false;
                p.rotation += 3.1415927f + (float)Math.Cos((p.frame - 3.5f) / 2f * 3.1415927f) * 3.1415927f * 5f *
                              (p.face == 1 ? -1f : 1f);
                p.loc.Y -= frameTime * 500f;
            }

            if (p.frame < 3.2f)
                p.frame = -1f;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            // The 3.5 crossing is checked after the base update, so these effects run once per
            // blade, after a 20-unit lift.
            if (frame > 3.5 && p.frame <= 3.5)
            {
                p.loc.Y -= 20f;
                Sound.Play3DSound("crashbig", p.loc);
                Sound.Play3DSound("giantstep", p.loc);
                for (var index = 0; index < 2; ++index)
                    ParticleManager.AddNormalParticle(20, p.loc, Rand.GetRandomVec2(-10f, 10f, -500f, 0.0f),
                        Rand.GetRandomFloat(0.1f, 3f), 0.0f, -1, -1);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            var alpha = 1f;
            // Fades in from frame 5 to 4.9 and out from 3.3 to 3.2; 4.95 and 3.25 both give 0.5.
            if (p.frame > 4.9f)
                alpha = (5f - p.frame) * 10f;
            if (p.frame < 3.3f)
                alpha = (p.frame - 3.2f) * 10f;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.grounded ? 152 : 151,
                new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, p.rotation, 1f, 1f, 1f, alpha);
            base.Draw(p, brite);
        }
    }
}
