/*
 * Emits a drifting poison cloud that grows, slows in steps and, while p.frame is above 0.8,
 * repeatedly applies a poison buff to nearby characters that are not on the owner's team. Init
 * sets p.frame to 3.0, and Update and Draw key every phase off its value. Update adds a slight
 * upward drift before BaseParticle runs, then handles damping, cloud puffs and the area damage.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
#endregion

namespace ProjectTower.particles.particles.proj
{
    class PoisonBarf : BaseParticle
    {
        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;

            p.frame = 3.0f;
            p.rotation = Trig.GetAngle(traj, Vector2.Zero);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.traj.Y -= (frameTime * 10);
            
            base.Update(p, frameTime);

            if (!p.exists)
                return;

            // Each time frame crosses a multiple of 0.5, velocity is cut to 60%; for example, 2.51
            // to 2.49 gives 5 against 4.
            if ((int)(p.frame * 2) != (int)(oldFrame * 2))
                p.traj *= 0.6f;

            if (p.frame > 0.8f)
            {
                // Puffs spawn at 30 per second once frame is below 2.9, scattered within 50 units.
                if ((int)(p.frame * 30) != (int)(oldFrame * 30) && p.frame < 2.9f)
                {
                    ParticleManager.AddBackSubtractiveParticle(45, p.loc + Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.25f, 0.5f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                    ParticleManager.AddSubtractiveParticle(45, p.loc + Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.125f, 0.25f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                }

                // The damage tick fires each time frame crosses a multiple of 0.1, and every
                // character slot is tested on each tick.
                if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                {
                    for (int loop = 0; loop < CharMgr.maxChars; loop++)
                    {
                        if (character.CharMgr.character[loop].exists &&
                            !ProjectTower.hit.HitTeam.GetSameTeam(character.CharMgr.character[loop], character.CharMgr.character[p.owner]) && 
                            MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[loop].monsterIdx].type != (int)MonsterEdit.monsters.MonsterCatalog.Attribs.Type.SCENERY &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[loop].monsterIdx].type != (int)MonsterEdit.monsters.MonsterCatalog.Attribs.Type.PROJECTILE &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[loop].monsterIdx].type != (int)MonsterEdit.monsters.MonsterCatalog.Attribs.Type.ITEM &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[loop].monsterIdx].type != (int)MonsterEdit.monsters.MonsterCatalog.Attribs.Type.DYIING &&
                            MonsterEdit.monsters.MonsterCatalog.catalog[character.CharMgr.character[loop].monsterIdx].type != (int)MonsterEdit.monsters.MonsterCatalog.Attribs.Type.COINS)
                        {
                            // Comparing squared lengths avoids a square root: this checks for a
                            // distance under 200 units, against 40000, from a point 30 above the
                            // character's loc.
                            if ((character.CharMgr.character[loop].loc + new Vector2(0, -30) - p.loc).LengthSquared() < 200 * 200)
                            {
                                float attack = character.CharMgr.character[p.owner].stats.attackVals.GetAttackVal(p, 0);

                                // An owner with playerIdx above -1 deals double damage before the
                                // target's poison adjustment.
                                if (character.CharMgr.character[p.owner].playerIdx > -1)
                                    attack *= 2.0f;


                                attack = character.CharMgr.character[loop].stats.GetAdjustedDamage(attack, ProjectTower.character.CharStats.ATK_POISON);


                                // The buff is reapplied on every tick while the target stays in
                                // range.
                                character.CharMgr.character[loop].buffs.SetBuff(4, attack, 0.5f);
                                character.CharMgr.character[loop].lastHitBy = p.owner;
                            }
                        }
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float dm = p.frame;

            // dm, the last Draw argument, is min(frame, 1), so the last unit of frame fades out;
            // above 2.8 it is also scaled by (3 - frame) * 5, so frame 2.9 gives 0.5.
            if (dm > 1.0f)
                dm = 1.0f;

            if (p.frame > 2.8f)
                dm *= (3.0f - p.frame) * 5.0f;

            // The scale grows as frame falls, from 1.6 at 3.0 to 3.2 at 1.0. Above 2.5 it is also
            // scaled by (3 - frame) * 2, so it starts from 0, and frame 2.75 gives 1.8 * 0.5 =
            // 0.9.
            float mul = (5.0f - p.frame) * 0.8f;
            if (p.frame > 2.5f)
                mul *= (3.0f - p.frame) * 2.0f;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1.5f, 1.0f) * MapEdit.ScrollManager.cannedDepth[0] * mul, p.rotation, 0.2f, 0.3f, 0.0f, dm);

            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
