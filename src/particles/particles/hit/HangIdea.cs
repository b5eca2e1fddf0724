/*
 * Timed effect tied to two characters: owner is the attacker, and flags, when above -1, is the
 * index of the character it targets. For three seconds the particle sits 40 units off the target's
 * location and draws four orbiting bars. It ends early if the attacker no longer exists or leaves
 * its "attack" animation. If it runs its course while the target still lives, the two characters
 * swap places, the target is put into the "noose" animation at a collision-free spot, and it takes
 * damage derived from the attacker's attack value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower;
using ProjectTower.character;
using ProjectTower.texturesheet;
using MapEdit;

namespace ProjectTower.particles.particles.hit
{
    public class HangIdea : BaseParticle
    {
        #region init

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.rotation = rotation;
            p.flags = flags;
            p.traj = traj;
            p.size = size;
            // frame counts down from 3 seconds and also drives the ring's closing and fading in
            // Draw.
            p.frame = 3;//lifespan
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        #endregion

        #region update

        public override void Update(Particle p, float frameTime)
        {
            p.frame -= frameTime;

            //on kill, end halo
            if (p.owner > -1)
            {
                // Either check ends the particle at once, before the swap below can run.
                if (!CharMgr.character[p.owner].exists)
                {
                    p.frame = -1;
                    p.exists = false;
                    return;
                }
                if (CharMgr.character[p.owner].anim.animName != "attack")
                {
                    p.frame = -1;
                    p.exists = false;
                    return;
                }
            }

            //if 'master'
            if (p.flags > -1)
            {
                //always at master's feet
                p.loc = CharMgr.character[p.flags].loc + new Vector2(0, -40);

                // The swap happens only on the update where frame first reaches zero or below, and
                // only if the target exists, has no dying frame left and still has hp. Otherwise
                // the final lifetime check simply removes the particle.
                if (p.frame <= 0)
                {
                    // layer is measured 10 units off the target's feet, and the search probes each
                    // candidate at the same offset, so a chosen spot must lie on the target's
                    // layer.
                    int layer = CharCols.GetLayer(CharMgr.character[p.flags].loc + new Vector2(0, -10));
                    if (CharMgr.character[p.flags].exists &&
                        CharMgr.character[p.flags].dyingFrame <= 0 &&
                        CharMgr.character[p.flags].hp > 0
                        )
                    {
                        //find legal hang place
                        Vector2 otherLoc = CharMgr.character[p.flags].loc;
                        // Up to 12 candidate spots are tried, starting at the owner's location and
                        // moving 10 units further along negative Y each step (0 to 110 units). A
                        // spot qualifies when all four probes, at ±16 on X and +20 or -80 on Y,
                        // are free of collision. The first match wins; if none qualifies, the
                        // target stays at its own location.
                        for (int i = 0; i < 12; ++i)
                        {
                            Vector2 tLoc = CharMgr.character[p.owner].loc + new Vector2(0, -10 * i);
                            if (CharCols.GetLayer(tLoc + new Vector2(0, -10)) == layer &&
                                !CharCols.TestCol(tLoc + new Vector2(-16, 20), false, 0) &&
                                !CharCols.TestCol(tLoc + new Vector2(16, 20), false, 0) &&
                                !CharCols.TestCol(tLoc + new Vector2(-16, -80), false, 0) &&
                                !CharCols.TestCol(tLoc + new Vector2(16, -80), false, 0)
                                )
                            {
                                otherLoc = tLoc;
                                break;
                            }
                        }
                        // The target's location and facing are saved before being overwritten, so
                        // the owner can be moved into the target's old place with its old facing.
                        // Reordering these steps would hand the owner the new values instead.
                        Vector2 myLoc = CharMgr.character[p.flags].loc;
                        int myFace = CharMgr.character[p.flags].face;
                        CharMgr.character[p.flags].face = CharMgr.character[p.owner].face;
                        CharMgr.character[p.flags].loc = otherLoc;
                        
                        CharMgr.character[p.flags].traj = Vector2.Zero;
                        CharMgr.character[p.flags].anim.SetAnimation("noose", true, true);
                        CharMgr.character[p.flags].state = 1;

                        CharMgr.character[p.owner].loc = myLoc;
                        CharMgr.character[p.owner].face = myFace;
                        // Eight rounds of four spawns put 32 type-14 particles, each scattered
                        // around one of the two spots. Half go through AddSubtractiveParticle and
                        // half through AddBackSubtractiveParticle.
                        for (int i = 0; i < 8; ++i)
                        {
                            ParticleManager.AddSubtractiveParticle(
                                14,
                                otherLoc + Rand.GetRandomVec2(-10,10,-120,0),
                                Vector2.Zero,
                                Rand.GetRandomFloat(1,2),
                                0,
                                -1,
                                -1
                            );
                            ParticleManager.AddSubtractiveParticle(
                                14,
                                myLoc + Rand.GetRandomVec2(-10, 10, -120, 0),
                                Vector2.Zero,
                                Rand.GetRandomFloat(1, 2),
                                0,
                                -1,
                                -1
                            );
                            ParticleManager.AddBackSubtractiveParticle(
                                14,
                                otherLoc + Rand.GetRandomVec2(-10, 10, -120, 0),
                                Vector2.Zero,
                                Rand.GetRandomFloat(1, 2),
                                0,
                                -1,
                                -1
                            );
                            ParticleManager.AddBackSubtractiveParticle(
                                14,
                                myLoc + Rand.GetRandomVec2(-10, 10, -120, 0),
                                Vector2.Zero,
                                Rand.GetRandomFloat(1, 2),
                                0,
                                -1,
                                -1
                            );
                        }

                        // lastGroundedLoc.Y is reset to the new height before damage is applied.
                        // The damage amount is the owner's attack value for this particle,
                        // adjusted by the target's stats.
                        CharMgr.character[p.flags].update.lastGroundedLoc.Y = CharMgr.character[p.flags].loc.Y;
                        CharMgr.character[p.flags].update.Damage(CharMgr.character[p.flags].loc + new Vector2(0, -70), CharMgr.character[p.flags].stats.GetAdjustedDamage(CharMgr.character[p.owner].stats.attackVals.GetAttackVal(p, 0), 0), 0);
                    }
                }
            }

            if (p.frame <= 0)
            {
                p.frame = -1;
                p.exists = false;
            }
        }

        #endregion

        #region draw

        public override void Draw(Particle p, float brite)
        {
            // c rises from 0 at the start to 1 as the three seconds pass. With under 0.2 s left it
            // is cut further by frame / 2; at frame 0.1 that gives about 0.97 × 0.05 ≈ 0.05, so
            // the bars vanish at the end.
            float c = (3f - p.frame) / 3f;
            if (p.frame < 0.2f)
            {
                c *= p.frame / 2f;
            }
            // The four bars sit a quarter turn apart and orbit as frame changes. Their distance
            // shrinks from 160 units at the start to 70 at the end, and each bar is a thin 1 × 0.1
            // sprite turned along its own angle.
            float spread = 160 - (3f - p.frame) * 30f;

            for (int i = 0; i < 4; ++i)
            {
                float rot = ((float)i / 4f) * MathHelper.TwoPi + p.frame;
                Vector2 drawLoc = p.loc + new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot)) * spread + new Vector2(0, -40);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    ScrollManager.GetScreenLoc(drawLoc, 0),
                    (0),
                    new Vector2(1, 0.1f) * ScrollManager.cannedDepth[0],
                    rot,
                    1,
                    1,
                    1,
                    c
                    );
            }
        }

        #endregion
    }
}
