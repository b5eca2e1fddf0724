/*
 * Blood bolt particle with two modes set by flags. In mode 0, Init searches the character table
 * for the best-aligned enemy and stores its index in aux. Update then steers toward that enemy or,
 * with no target, curves by rDir. Mode 1 flies straight with a shorter life. Update runs four
 * sub-steps per call, each with the full frameTime. Each sub-step moves the bolt, tests hits and
 * wall collision, and spawns trail or burst particles. Draw renders both modes the same way.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.map;
using ProjectTower.hit;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.magic
{
    class BloodSpell : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // Starting heading comes from traj alone. The rotation argument is not used for the
            // heading.
            p.rotation = Trig.GetAngle(traj, new Vector2());
            p.flags = flags;
            p.owner = owner;

            // Mode 0 life value. It is only lowered to 1 for mode 1 further down. Update steers
            // only while frame is above 2.
            p.frame = 3;
            p.rDir = Rand.GetRandomFloat(-9f, 9f);

            switch (p.flags)
            {
                case 0:
                    {
                        int nearby = -1;
                        float dist = -1f;

                        // Target search. A candidate must exist, must not be the owner, must have
                        // catalog type 1 or 8, and must be on another team than the owner. It must
                        // lie within squared distance 810000 (900 units) and within 1.5 rad of the
                        // initial heading. The smallest angle difference wins.
                        for (int i = 0; i < CharMgr.maxChars; i++)
                        {
                            if (i != p.owner)
                            {
                                if (character.CharMgr.character[i].exists)
                                {
                                    int type = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type;
                                    if (type == 1 || type == 8)
                                    {
                                        if (!ProjectTower.hit.HitTeam.GetSameTeam(character.CharMgr.character[p.owner], ProjectTower.character.CharMgr.character[i]))
                                        {
                                            if ((CharMgr.character[i].loc - p.loc).LengthSquared() < 810000f)
                                            {
                                                // The difference is wrapped into -π..π and then made
                                                // absolute. For example, a raw value of 5.8 becomes
                                                // 5.8 - 2π ≈ -0.48, then 0.48, which passes the 1.5
                                                // check.
                                                float rot = Trig.GetAngle(CharMgr.character[i].loc, p.loc) - p.rotation;
                                                while (rot > MathHelper.Pi)
                                                {
                                                    rot -= MathHelper.TwoPi;
                                                }
                                                while (rot < -MathHelper.Pi)
                                                {
                                                    rot += MathHelper.TwoPi;
                                                }
                                                if (rot < 0)
                                                {
                                                    rot = -rot;
                                                }
                                                if (rot < 1.5f)
                                                {
                                                    // nearby == -1 lets the first qualifying candidate
                                                    // in even though dist starts at -1.
                                                    if (rot < dist || nearby == -1)
                                                    {
                                                        dist = rot;
                                                        nearby = i;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        if (nearby > -1)
                        {
                            // With a target, the launch angle gets a random offset skewed by the
                            // sign of traj.X. The homing in Update pulls the bolt back onto the
                            // target afterwards.
                            p.rotation += p.traj.X > 0 ? ProjectTower.Rand.GetRandomFloat(-1.5f, 1f) : ProjectTower.Rand.GetRandomFloat(-1f, 1.5f);
                        }
                        else
                        {
                            // Without a target, the bolt is knocked off by v. rDir is set to the
                            // opposite sign, 1 to 1.5 times larger, so the free-flight turning in
                            // Update curves it back across its original line.
                            float v = ProjectTower.Rand.GetRandomFloat(-1f, 1f);
                            p.rotation += v;
                            p.rDir = -v * ProjectTower.Rand.GetRandomFloat(1f, 1.5f);
                        }

                        // Speed is fixed at 400 regardless of the traj passed in. Only the
                        // rotation computed above sets the direction.
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 400f;
                        // aux now holds the target character index, or -1 when there is none.
                        // Update uses this to pick homing versus free curving.
                        p.aux = nearby;

                        break;
                    }
                case 1:
                    {
                        p.frame = 1;
                        break;
                    }
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Flags other than 0 and 1 get a single pass. Modes 0 and 1 get four passes, and each
            // pass applies the whole frameTime. The bolt therefore travels and ages four times per
            // call: 1600 units and 4 frame units per unit of frameTime.
            int runs = 1;
            switch (p.flags)
            {
                case 0:
                    {
                        runs = 4;
                        break;
                    }
                case 1:
                    {
                        runs = 4;
                        break;
                    }
            }

            for (int i = 0; i < runs; i++)
            {
                if (p.flags == 0)
                {
                    if (p.aux > -1)
                    {
                        if (p.frame > 2)
                        {
                            // Homing aims 60 units above the target's stored location. The call
                            // reads CharMgr.character[aux] directly, without checking exists
                            // again.
                            float newRot = Trig.GetAngle(CharMgr.character[p.aux].loc + new Vector2(0, -60), p.loc);
                            float diffrot = p.rotation - newRot;
                            while (diffrot > MathHelper.Pi)
                            {
                                diffrot -= MathHelper.TwoPi;
                            }
                            while (diffrot < -MathHelper.Pi)
                            {
                                diffrot += MathHelper.TwoPi;
                            }
                            // Turns at a fixed 2 rad per unit of frameTime toward the target, by
                            // the sign of the wrapped difference. There is no proportional
                            // correction, so the bolt can overshoot and swing back and forth
                            // around the line to the target.
                            p.rotation -= (diffrot > 0 ? 1f : -1f) * 2 * frameTime;

                            // Keeps rotation in 0..2π so the difference computed on the next pass
                            // stays small before it is wrapped.
                            while (p.rotation > MathHelper.TwoPi)
                            {
                                p.rotation -= MathHelper.TwoPi;
                            }
                            while (p.rotation < 0)
                            {
                                p.rotation += MathHelper.TwoPi;
                            }

                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 400f;
                        }
                    }
                    else
                    {
                        if (p.frame > 2)
                        {
                            p.rotation += p.rDir * frameTime;
                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 400f;
                        }
                    }
                }

                p.loc += p.traj * frameTime;

                // A registered hit or a wall collision only clears exists here. The burst is
                // spawned below and the loop stops at the end of this pass.
                if (ProjectTower.hit.HitManager.CheckHit(p))
                {
                    p.exists = false;
                }

                if (character.CharCols.TestCol(p.loc))
                {
                    p.exists = false;
                }

                float oldFrame = p.frame;
                p.frame -= frameTime;

                // The death burst runs only when a hit or collision ended the bolt in this pass.
                // Running out of frame is checked later and leaves no burst.
                if (!p.exists)
                {
                    switch (p.flags)
                    {
                        case 0:
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    ParticleManager.AddSubtractiveParticle(146, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * 10f, Rand.GetRandomFloat(0, 1f), 0, 0);
                                    ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * 5f, Rand.GetRandomFloat(0, 1f));
                                }
                                break;
                            }
                        case 1:
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    ParticleManager.AddSubtractiveParticle(146, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * 10f, Rand.GetRandomFloat(0, 1f), 0, 0);
                                    ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * 5f, Rand.GetRandomFloat(0, 1f));
                                }
                                break;
                            }
                    }
                }
                else
                {
                    switch (p.flags)
                    {
                        case 0:
                            {
                                // Trail emission is tied to frame rather than to time. A particle
                                // spawns whenever frame crosses a multiple of 1/60. For example,
                                // frame 2.99 → 2.98 gives 179 vs 178 and spawns one, so the trail
                                // density stays the same whatever frameTime is.
                                if ((int)(p.frame * 60) != (int)(oldFrame * 60))
                                {
                                    ParticleManager.AddSubtractiveParticle(162, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0, 0.2f), p.rotation, 0);
                                }
                                if ((int)(p.frame * 10f) != (int)(oldFrame * 10f))
                                {
                                    if (ProjectTower.Rand.CoinToss(0.5f))
                                    {
                                        ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -100, 10), Rand.GetRandomFloat(0, 0.35f));
                                    }
                                }

                                break;
                            }
                        case 1:
                            {
                                if ((int)(p.frame * 30f) != (int)(oldFrame * 30f))
                                {
                                    // Mode 1's trail drifts along the bolt's own velocity. The
                                    // velocity is scaled by (1 - frame), so the push grows as the
                                    // bolt ages.
                                    ParticleManager.AddSubtractiveParticle(162, p.loc, ProjectTower.Rand.GetRandomVec2(-10f, 10f, -10f, 10f) + p.traj * (1f - p.frame), ProjectTower.Rand.GetRandomFloat(0.9f, 1f), p.rotation, 1);
                                    ParticleManager.AddSubtractiveParticle(27, p.loc, ProjectTower.Rand.GetRandomVec2(-10f, 10f, -10f, 10f), ProjectTower.Rand.GetRandomFloat(0.3f, 0.5f), p.rotation, 1);
                                }
                                if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                                {
                                    if (ProjectTower.Rand.CoinToss(0.5f))
                                    {
                                        ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -100, 10), Rand.GetRandomFloat(0, 0.35f));
                                    }
                                }

                                break;
                            }
                    }
                }

                if (p.frame <= 0)
                {
                    p.exists = false;
                }

                // Stops the remaining sub-steps so a dead bolt is not moved or tested again.
                if (!p.exists)
                {
                    break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            switch (p.flags)
            {
                case 0:
                    {
                        ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 0.3f) * ScrollManager.cannedDepth[0], p.rotation, 0.4f, 1, 4, 0.1f);
                        break;
                    }
                case 1:
                    {
                        ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 0.3f) * ScrollManager.cannedDepth[0], p.rotation, 0.4f, 1, 4, 0.1f);
                        break;

                    }
            }
        }
    }
}
