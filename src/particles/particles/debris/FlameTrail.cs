/*
 * Runs a falling flame that lands, burns in place and sets fire to nearby characters. aux 1 marks
 * the falling phase under gravity; terrain contact stops the drop and sets aux to 0. Life starts
 * between 1 and 1.2 and counts down. On each 1/60 step of life it sheds a glow particle whose kind
 * depends on the phase. On each 1/30 step it sheds back-layer smoke and applies a fire buff to
 * every eligible character in range. Draw adds nothing beyond base.Draw.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.debris
{
    class FlameTrail : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector2 loc, Microsoft.Xna.Framework.Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(1f, 1.2f);
            p.aux = 1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            Vector2 origLoc = p.loc;
            float origFrame = p.frame;

            // Gravity of 500 per second applies only while falling. If the flame already sits
            // inside terrain, all velocity is zeroed and it counts as landed at once.
            if (p.aux == 1)
            {
                p.traj.Y += frameTime * 500;
                if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                {
                    p.traj.X = p.traj.Y = 0;
                    p.aux = 0;
                }
            }

            p.loc.Y += p.traj.Y * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.loc.Y = origLoc.Y;
                p.aux = 0;
            }
            // Y moves before X. A horizontal hit keeps the new X but zeroes horizontal speed.
            p.loc.X += p.traj.X * frameTime;
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.traj.X = 0;
            }

            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
                return;
            }
            // (int)(frame*2) changes as life crosses 1.0 and 0.5. A trail born at 1.1 therefore
            // has its horizontal speed multiplied by 0.6 twice, leaving 0.36.
            if ((int)(p.frame * 2) != (int)(origFrame * 2))
                p.traj.X *= 0.6f;

            // While falling, it emits type 1 close around the flame with a size factor of 1.5.
            // Once landed, it emits type 46 spread 40 sideways at ground level with a size factor
            // of 0.6.
            if ((int)(p.frame * 60) != (int)(origFrame * 60))
                ParticleManager.AddAdditiveParticle((p.aux == 1) ? 1 : 46, p.loc + ((p.aux == 1) ? Rand.GetRandomVec2(-20, 20, -40, 40) : Rand.GetRandomVec2(-40, 40, 0, 0)), (p.aux == 1) ? Rand.GetRandomVec2(-p.traj.X * 0.5f, p.traj.X, -300, 0) : Rand.GetRandomVec2(-10, 100, -300, -100), Rand.GetRandomFloat(0.5f, 1) * p.size * ((p.aux == 1) ? 1.5f : 0.6f), 0, 0, -1);
			if ((int)(p.frame * 30) != (int)(origFrame * 30))
			{
				ParticleManager.AddBackSubtractiveParticle(0, p.loc + Rand.GetRandomVec2(-40, 40, -30, 0), Rand.GetRandomVec2(-10, 50, -300, -100), p.size * Rand.GetRandomFloat(0, 1), 0, -1, -1);
                // Scans all characters once per 1/30 of life. Catalog monster types 2 to 6 are
                // skipped, and so are the owner's teammates when there is an owner.
                for (int i = 0; i < ProjectTower.character.CharMgr.character.Length; i++)
                {
                    var character = ProjectTower.character.CharMgr.character[i];
                    if (character.exists)
                    {
                        int monsterType = MonsterEdit.monsters.MonsterCatalog.catalog[character.monsterIdx].type;
                        if (monsterType < 2 || monsterType > 6)
                        {
                            bool same = false;
                            if (p.owner > -1)
                            {
                                ProjectTower.character.Character owner = ProjectTower.character.CharMgr.character[p.owner];
                                same = ProjectTower.hit.HitTeam.GetSameTeam(character, owner);
                            }
                            if (!same)
                            {
                                var diff = character.loc - p.loc;
                                // A cheap 100-unit box test runs before the exact CheckPoint test.
                                if (diff.X > -100 &&
                                    diff.X < 100 &&
                                    diff.Y > -100 &&
                                    diff.Y < 100 &&
                                    ProjectTower.hit.HitPoint.CheckPoint(p.loc, character, 0))
                                {
                                    // A boss is affected only when it is not in an active arena,
                                    // or when the main player's camera manager has a latest arena
                                    // index above -1.
                                    if (!character.boss ||
                                        ProjectTower.map.MapMgr.map.triggerMgr.GetActiveArenaIdx(character) <=
                                        -1 || ProjectTower.gamestate.GameStateManager.GetMainPlayer().camMgr.latestArenaIdx >
                                        -1)
                                    {
                                        float threat = 1;
                                        // Ring flag 44 on the owner raises threat to 1.5 against
                                        // anyone but the owner. Buff 1 is then set from the
                                        // target's adjusted fire damage, and a target not yet
                                        // aggroed is made to aggro.
                                        if (p.owner > -1 && ProjectTower.character.CharMgr.character[p.owner].stats.GetRingFlag(44) && p.owner != character.ID)
                                            threat = 1.5f;
                                        character.buffs
                                            .SetBuff(1,
                                                character.stats.GetAdjustedDamage(threat,
                                                    ProjectTower.character.CharStats.ATK_FIRE));
                                        if (!character.aggrod)
                                            character.Aggro(false);
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
}
