/*
 * Five hit particles for smash attacks. TortureSmashBit is a spinning, growing sprite shard.
 * TortureSmash and FastMegaSmashBit spin, test for hits through HitManager.CheckHit and spawn
 * trail particles at fixed steps of their life. MegaSmashFarmTall and MegaSmashFarmFast snap to
 * the ground and spawn a quake, a rising additive particle and debris at 1/60 steps. The looping
 * classes call base.Update several times per call with the full frameTime and return as soon as
 * the particle no longer exists.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.texturesheet;
using MapEdit;

namespace ProjectTower.particles.particles.hit
{
    public class TortureSmashBit : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            // flags is reused as the sprite number, 41–50, that Draw reads. base.Init still
            // receives the caller's flags.
            p.flags = Rand.GetRandomInt(41, 50);
            p.size = size;
            p.frame = Rand.GetRandomFloat(0.4f, 0.7f);
            p.rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            // rDir is the spin rate in radians per second, between -1 and 1.
            p.rDir = Rand.GetRandomFloat(-1, 1);
            p.traj = traj;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * Game1.frameTime;
            base.Update(p, frameTime);
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            // The shard grows as its life runs out: the factor (1.7 - frame) is 1.0 at a starting
            // frame of 0.7 and 1.7 at zero. The last argument, frame × 2, falls to zero alongside
            // it.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                (p.flags),
                new Vector2(1, 0.5f) * ScrollManager.cannedDepth[0] * p.size * (1.7f - p.frame),
                p.rotation,
                1,
                1,
                1,
                p.frame * 2
                );
        }

        #endregion
    }
    public class TortureSmash : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.4f;
            p.rotation = 0;
            p.traj = traj;
            // aux = 1 arms a single hit. The first CheckHit that returns true clears it, so later
            // substeps and updates stop testing.
            p.aux = 1;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            // Two substeps run per call. A type-177 trail particle is spawned whenever frame
            // crosses a 1/60 step, moving at 0–10 % of traj.
            for (int i = 0; i < 2; ++i)
            {
                float oldFrame = p.frame;

                p.rotation += p.rDir * frameTime;

                if (p.aux == 1 && HitManager.CheckHit(p))
                {
                    p.aux = 0;
                }

                base.Update(p, frameTime);

                if (!p.exists)
                {
                    return;
                }

                if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                {
                    ParticleManager.AddNormalParticle(
                        177,
                        p.loc,
                        p.traj * Rand.GetRandomFloat(0, 0.1f),
                        Rand.GetRandomFloat(1, 2),
                        0,
                        -1,
                        -1
                    );
                }
            }
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                (0),
                new Vector2(1, 1) * ScrollManager.cannedDepth[0],
                p.rotation,
                1,
                1,
                1,
                0.1f
                );
        }

        #endregion
    }

    public class FastMegaSmashBit : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.2f;
            p.rotation = 0;
            // rDir gives a spin of up to 10 radians per second in either direction.
            p.rDir = Rand.GetRandomFloat(-1, 1) * 10;
            p.traj = traj;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            for (int i = 0; i < 2; ++i)
            {
                float oldFrame = p.frame;

                p.rotation += p.rDir * frameTime;

                // Hits are tested only while more than 0.08 s of the 0.2 s life remain. A hit sets
                // frame to -1 ahead of the base update.
                if (p.frame > 80f / 1000 && HitManager.CheckHit(p))
                {
                    p.frame = -1;
                }

                base.Update(p, frameTime);

                if (!p.exists)
                {
                    return;
                }

                // Debris spawns on 1/30 steps here, half as often as the 1/60 steps used by the
                // other classes.
                if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                {
                    ParticleManager.AddNormalParticle(
                        20,
                        p.loc,
                        Vector2.Zero,
                        Rand.GetRandomFloat(0f, 1f),
                        0,
                        -1,
                        -1
                    );
                }
            }
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            // The streak is drawn only while frame is above 0.1. At frame 0.2 it sits 90 units off
            // loc, 0.1 wide and 4.5 tall, and its last argument, (frame - 0.1) × 0.5, falls from
            // 0.05 to 0 at the cutoff.
            if (p.frame > 100f / 1000)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -40 - (0.7f - p.frame) * 100), 0),
                    (0),
                    new Vector2(p.frame * 0.5f, 2 + (0.7f - p.frame) * 5) * ScrollManager.cannedDepth[0],
                    p.rotation,
                    1,
                    1,
                    1,
                    (p.frame - 0.1f) * 0.5f
                    );
            }
            base.Draw(p, brite);
        }

        #endregion
    }

    public class MegaSmashFarmTall : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.5f;
            p.traj = new Vector2(1000, 0);
            if (traj.X < 0)
            {
                p.traj.X *= -1;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            for (int i = 0; i < 2; ++i)
            {
                float oldFrame = p.frame;

                base.Update(p, frameTime);

                if (!p.exists)
                {
                    return;
                }

                if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                {
                    QuakeManager.SetQuake(0.6f, p.loc);
                    p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0, -32));
                    // A negative returned index is skipped. Otherwise the spawned particle in list
                    // 5 gets frame 0.2 + frame, so columns spawned earlier last longer: about 0.7
                    // at the start and near 0.2 at the end.
                    int particleIndex = ParticleManager.AddAdditiveParticle(
                        173,
                        p.loc,
                        new Vector2(p.traj.X * 0.1f, -800),
                        0,
                        0,
                        p.flags,
                        p.owner
                    );
                    if (particleIndex > -1)
                    {
                        ParticleManager.particleList[5].particle[particleIndex].frame = 0.2f + p.frame;
                    }
                    for (int j = 0; j < 2; ++j)
                    {
                        // The debris factor is frame × 20 here, so the start gives up to 5000 (0.5
                        // × 20 × 500).
                        ParticleManager.AddNormalParticle(
                            20,
                            p.loc,
                            Rand.GetRandomVec2(-10, 10, -500f * (p.frame * 20), 0),
                            Rand.GetRandomFloat(0.1f, 3),
                            0,
                            -1,
                            -1
                        );
                    }
                }
            }
        }

        #endregion
    }
    public class MegaSmashFarmFast : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            p.face = traj.X > 0 ? 1 : 0;
            p.frame = 0.5f;
            // Twice the speed of the other farms, combined with four substeps per call.
            p.traj = new Vector2(2000, 0);
            if (traj.X < 0)
            {
                p.traj.X *= -1;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            for (int i = 0; i < 4; ++i)
            {
                float oldFrame = p.frame;

                base.Update(p, frameTime);

                if (!p.exists)
                {
                    return;
                }

                if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                {
                    QuakeManager.SetQuake(0.5f, p.loc);
                    p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0, -32));
                    ParticleManager.AddAdditiveParticle(
                        76,
                        p.loc,
                        new Vector2(p.traj.X * 0.1f, -800),
                        0,
                        0,
                        p.flags,
                        p.owner
                    );
                    for (int j = 0; j < 2; ++j)
                    {
                        // The debris factor is frame × 10, so the start gives up to 2500 (0.5 × 10
                        // × 500).
                        ParticleManager.AddNormalParticle(
                            20,
                            p.loc,
                            Rand.GetRandomVec2(-10, 10, -500f * (p.frame * 10), 0),
                            Rand.GetRandomFloat(0.1f, 3),
                            0,
                            -1,
                            -1
                        );
                    }
                }
            }
        }

        #endregion
    }
}
