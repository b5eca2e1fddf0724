/*
 * Simulates a fired arrow as a three-state particle held in p.aux: 1 while flying, 0 after
 * glancing off and tumbling, and 2 once stuck and fading. In flight it applies gravity, tests
 * terrain through CharCols and targets through HitManager, and spawns smoke and element trail
 * particles chosen by p.flags at fixed rates tied to p.frame. p.frame is a countdown from 5.0 that
 * also times the stuck and tumbling states, and the arrow is removed when it reaches zero. Draw
 * keeps a flying arrow pointed along its velocity.
 */
#region Using Statements

using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.audio;

using Microsoft.Xna.Framework;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ProjectTower.particles.particles.proj
{
    class Arrow : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = flags;
            p.owner = owner;

            // Lifetime in seconds; Update subtracts frameTime and removes the arrow at 0.
            p.frame = 5.0f;

            p.rotation = Trig.GetAngle(Vector2.Zero, traj);
            p.aux = 1;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // A stuck arrow neither moves nor tests anything; only the countdown runs.
            if (p.aux == 2)
            {
                p.frame -= frameTime;

                if (p.frame <= 0)
                    p.exists = false;
            }
            else
            {
                float oldFrame = p.frame;

                // Base gravity of 500 per second squared applies to both flying and tumbling
                // arrows.
                p.traj.Y += (frameTime * 500);
                Vector2 oldLoc = p.loc;

                p.loc += p.traj * frameTime;

                p.frame -= frameTime;

                if (p.aux == 0)
                {
                    // A tumbling arrow gets 1000 more, for 1500 in total, and spins at rDir.
                    p.traj.Y += (frameTime * 1000);
                    p.rotation += p.rDir * frameTime;

                    // A deflected lit arrow lasts at most 0.5 s.
                    if (p.flags == LootEdit.loot.Consumables.FLAGS_LIT_ARROW && p.frame > 0.5f)
                        p.frame = 0.5f;
                }

                if (p.aux == 1)
                {
                    // On a terrain hit, half the time the arrow glances off; otherwise it sticks
                    // for 0.5 s.
                    if (CharCols.TestCol(p.loc, false))
                    {
                        if (Rand.CoinToss(0.5f))
                        {
                            p.aux = 0;

                            p.loc = oldLoc;
                            p.rDir = Rand.GetRandomFloat(-15, 15);
                            // X is multiplied by a value in [-0.1, 0.01], so it mostly reverses
                            // and keeps at most a tenth of its speed; Y is replaced by an upward
                            // kick of 300 to 600.
                            p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
                            p.traj.Y = Rand.GetRandomFloat(-600, -300);
                        }
                        else
                        {
                            p.aux = 2;
                            p.frame = 0.5f;
                        }
                    }

                    // This runs after the terrain test, so aux may already be 0 here. A
                    // still-flying arrow sticks in the target, while one that glanced off terrain
                    // during this update is knocked back again instead.
                    if (HitManager.CheckHit(p))
                    {
                        if (p.aux == 1)
                        {
                            p.aux = 2;
                            p.frame = 0.5f;
                        }
                        else
                        {
                            p.loc = oldLoc;
                            p.rDir = Rand.GetRandomFloat(-10, 10);
                            p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
                            p.traj.Y = Rand.GetRandomFloat(-600, -300);
                        }
                    }

                    // A change in (int)(frame * 60) marks a crossed 1/60 s boundary, so spawns
                    // keep a fixed rate whatever frameTime is, with at most one per update. For
                    // example, frame 4.99 to 4.97 gives 299 against 298. Smoke is emitted only in
                    // the first 0.1 s, and its size grows with (5 - frame) * 10.
                    if (p.frame > 4.9f && (int)(p.frame * 60) != (int)(oldFrame * 60))
                    {
                        ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1.0f) * (5.0f - p.frame) * 10.0f, 0, 0);
                    }

                    // Trail particle 12 is spawned at 30 per second.
                    if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                    {
                        ParticleManager.AddNormalParticle(12, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.1f, 0.2f), 0, 0);
                    }

                    if ((int)(p.frame * 60) != (int)(oldFrame * 60))
                    {
                        switch (p.flags)
                        {
                            case LootEdit.loot.Consumables.FLAGS_FIRE_ARROW:
                                for (int loop = 0; loop < 2; loop++)
                                    ParticleManager.AddAdditiveParticle(1, p.loc + p.traj * Rand.GetRandomFloat(0, 0.05f), p.traj * 0.025f + Rand.GetRandomVec2(-10, 10, 0, -80), Rand.GetRandomFloat(0.1f, 0.25f), 0, 0);
                                ParticleManager.AddBackSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 100, -300, 0), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1), 0, 0);
                                break;

                            case LootEdit.loot.Consumables.FLAGS_POISON_ARROW:
                                for (int loop = 0; loop < 2; loop++)
                                    ParticleManager.AddSubtractiveParticle(45, p.loc + p.traj * Rand.GetRandomFloat(0, 0.05f), p.traj * 0.025f + Rand.GetRandomVec2(-10, 10, 0, -80), Rand.GetRandomFloat(0.05f, 0.125f), 0, 0);
                                break;

                            case LootEdit.loot.Consumables.FLAGS_LIT_ARROW:
                                for (int loop = 0; loop < 2; loop++)
                                    ParticleManager.AddAdditiveParticle(41, p.loc + p.traj * Rand.GetRandomFloat(0, 0.05f), p.traj * 0.025f + Rand.GetRandomVec2(-10, 10, 0, -80), Rand.GetRandomFloat(0.05f, 0.125f) * 5.0f, 0, 5);
                                break;
                        }
                    }
                }

                if (p.frame <= 0)
                    p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Only a flying arrow is re-aimed; a tumbling arrow keeps the spin from Update, and a
            // stuck one keeps its last angle.
            if (p.aux == 1)
                p.rotation = Trig.GetAngle(Vector2.Zero, p.traj);

            if (p.flags == LootEdit.loot.Consumables.FLAGS_LIT_ARROW)
            {
                float dm = p.frame;

                // Lit arrows draw as a glow capped at 0.35 alpha. Other arrows fade with
                // frame * 2, which is opaque until the last 0.5 s.
                if (dm > 0.35f)
                    dm = 0.35f;

                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 132, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1.0f, 1.0f, 1.0f, dm);
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * 1.5f, p.rotation, 1.0f, 1.0f, 1.0f, dm);
            }
            else
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 22, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1.0f, 1.0f, 1.0f, p.frame * 2);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
