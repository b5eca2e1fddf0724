using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.particles;
using MonsterEdit.monsters;
using ProjectTower.particles.particles.proj;
using ProjectTower.smash;

namespace ProjectTower.hit
{
	using ProjectTower.audio;
	using ProjectTower.config;
	using ProjectTower.gamestate;
	using ProjectTower.map.pickups;
	using ProjectTower.player;
	
	/// <summary>
	/// Resolves particle hits on characters: blocking, parrying, damage, poise, aggro, gore and
	/// death.
	/// </summary>
	public class HitManager
	{
		public const int HIT_SLASH_UP = 0;
		public const int HIT_SLASH_DOWN = 1;

		public const int BIG_HIT_NONE = 0;
		public const int BIG_HIT_UPPER = 1;
		public const int BIG_HIT_KICK = 2;
		public const int BIG_HIT_BLAST = 3;
		public const int BIG_HIT_GREATSWORD = 4;
		public const int BIG_HIT_TRAMPLE = 5;
		public const int BIG_HIT_LIFTER = 6;
		public const int BIG_HIT_MEGALIFTER = 7;
		public const int BIG_HIT_SLAM = 8;
		public const int BIG_HIT_SPINBLAST = 9;
		public const int BIG_HIT_TORTURETREE = 10;
		

		public static void AddArc(Vector2 loc, Vector2 traj, float rotation, int owner, int type, int flags)
		{
			// 1 means moving right. Zero or negative X counts as left.
			int dir = traj.X > 0 ? 1 : 0;

			// The X trajectory is passed as an absolute value, and dir carries the facing.
			int arc = ParticleManager.AddNormalParticle(3, loc, new Vector2(dir == 0 ? -traj.X : traj.X, traj.Y), 0.0f, rotation, dir, owner);
			if (arc > -1)
			{
				// The particle is read back from list 4, so list 4 has to be the one
				// AddNormalParticle(3, ...) fills.
				ParticleManager.particleList[4].particle[arc].face = type;
				ParticleManager.particleList[4].particle[arc].aux = flags;
			}
		}
		
		private const bool VERBOSE = true;
		/// <summary>
		/// Shared scratch buffer that each hit refills. It is only refilled when the particle has
		/// an owner, so ownerless hits reuse the previous hit's values.
		/// </summary>
		public static float[] hVal = new float[10];

		// is hitter hitting the target?
		public static bool CheckHit(Particle p)
		{
			bool hitStop = false;

			int team = -1;
			// Owner -1 or out of range leaves team at -1.
			if (p.owner > -1 && p.owner < CharMgr.character.Length)
			{ team = CharMgr.character[p.owner].team; }
			
			// check all smashables
			HitSmash.CheckSmashableHit(p);
			
			for (int a = 0; a < CharMgr.maxChars; a++)
			{
				Character c = CharMgr.character[a];
				// A particle never hits its own owner.
				if (c.exists && a != p.owner)
				{
					MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];

					// quick skips
					if (!c.ethereal && !HitTeam.GetSameTeam(c, p) && c.etherealFrame <= 0.0f && c.grabbingExe < 0 && c.spawnin <= 0.0f && c.grabbing < 0 && c.grabbedBy < 0 &&
						md.type != 2 && md.type != 3 && md.type != 5 && md.type != 4 && md.type != 7 && HitPoint.CheckHitPoint(p, c))
					{
						// extra check if boss: did they get cheesed by leaving an arena?
						bool cheeseCheck = true;
						if (c.boss)
						{
							// Bosses take hits only when a player standing in an arena gets the ok
							// for this boss. The co-op result overrides the main character's
							// result.
							cheeseCheck = false;
							Character charMain = GameStateManager.GetMainCharacter();
							if (charMain != null)
							{
								int cannedIdx = MapMgr.map.triggerMgr.GetCannedArenaIdx(charMain);
								if (cannedIdx > -1)
								{
									cheeseCheck = MapMgr.map.triggerMgr.GetArenaBossOk(cannedIdx, c.ID);
								}
							}
							if (GameStateManager.coopPlayerIdx > -1)
							{
								Player player = PlayerMgr.GetCoopPlayer();
								if (player != null)
								{
									Character charCoop = CharMgr.character[player.charIdx];
									if (charCoop != null)
									{
										int cannedIdx = MapMgr.map.triggerMgr.GetCannedArenaIdx(charCoop);
										if (cannedIdx > -1)
										{
											cheeseCheck = MapMgr.map.triggerMgr.GetArenaBossOk(cannedIdx, c.ID);
										}
									}
								}
							}
						}

						if (cheeseCheck)
						{
							// hit dead enemy *or* enemy already in death action?
							bool wasDead = (c.hp <= 0.0f);
							bool wasDeadCheck = false;
							if (wasDead)
							{
								// The state==1 clause treats an airborne target at 0 hp as already
								// dying.
								wasDeadCheck = (c.anim.animName == "die" || c.anim.animName == "hitlanddie" || (wasDead && c.state == 1));
							}

							// grab direction
							int dir = (p.traj.X > 0 ? 1 : 0);
							// For these types, dir comes from the target's side relative to the
							// particle rather than from the particle's heading.
							if (p.type == 144 || p.type == 154)
							{ dir = (c.loc.X > p.loc.X ? 1 : 0); }

							// "avoid problems" by sidestepping damn near every hit in the next 1/6 of a second. emcee + hydra cause lots of problems with infinite hit loops. this makes the "no double hit" samehit list solid.
							float origHp = c.hp;
							// The short ethereal window stops the same target being hit again on
							// following frames.
							c.etherealFrame = 0.1f;
							string animName;
							if (p.owner > -1)
							{
								animName = CharMgr.character[p.owner].anim.animName;
								switch (animName)
								{
									case "gdfstrong":
									case "gdfstrongland":
										break;
								}
							}

							// record as last attacked (affects xp)
							c.lastHitBy = p.owner;

							// clear attackers if it's some idiot monster doing it
							if (p.owner > -1)
							{
								switch (MonsterCatalog.catalog[CharMgr.character[p.owner].monsterIdx].type)
								{
									case 2:
									case 3:
									case 4:
									case 5:
									case 6:
										// Hits from these monster types are not credited as last
										// attacker.
										c.lastHitBy = -1;
										break;
								}
							}

							// hit landed
							if (c.playerIdx < 0 && !Bolt.CheckAmmoPierce(p))
							{
								switch (p.type)
								{
									case 11:
										c.arrowHitCount++;
										break;
									case 117:
										c.boltHitCount++;
										break;
								}
							}

							// bit tricky, but aggros the whole gaggle
							if (!c.aggrod && c.playerIdx < 0)
							{
								c.Aggro(false);
							}

							if (c.playerIdx < 0 && c.monsterIdx > -1)
							{
								if (MonsterCatalog.catalog[c.monsterIdx].name == "ruinaxe" || MonsterCatalog.catalog[c.monsterIdx].name == "ruinknight")
								{
									// Hitting either named monster aggros every other character
									// whose ai is 32 or 33.
									for (int y = 0; y < CharMgr.character.Length; y++)
									{
										if (MonsterCatalog.catalog[CharMgr.character[y].monsterIdx].ai == 32 || MonsterCatalog.catalog[CharMgr.character[y].monsterIdx].ai == 33)
										{
											if (CharMgr.character[y] != c)
											{ CharMgr.character[y].aggrod = true; }
										}
									}
								}
							}

							// proper particle faces
							dir = HitFunctions.GetParticleFace(p, dir, c);

							// fill in character attack vals
							if (p.owner > -1)
							{
								for (int b = 0; b < hVal.Length; b++)
								{
									hVal[b] = CharMgr.character[p.owner].stats.attackVals.GetAttackVal(p, b);
								}
							}

							// normal blades split part of their damage off as typed damage
							float bladeFac = HitFunctions.GetBladeFac(p);
							// Example: 100 base damage with bladeFac 0.3 gives hVal[0]=70 and
							// hVal[6]=30.
							if (bladeFac > 0.0f)
							{
								float orig = hVal[0];
								hVal[0] = orig * (1.0f - bladeFac);
								hVal[6] = orig * bladeFac;
							}

							// poise damage
							float poiseVal = p.owner > -1 ? CharMgr.character[p.owner].stats.attackVals.GetAttackPoiseDamage(p) : 0.0f;

							// grapple: boosts damage to the grabbed target
							if (p.type == 5 && c.grabbedByExe > -1 && c.grabbedByExe == p.owner)
							{
								// A grapple hit on a target held by the attacker doubles damage,
								// or quadruples it in enhanced mode with a weapon in loadout slot
								// 0.
								float pdmgFac = 2.0f;
								Character grabber = CharMgr.character[p.owner];
								if (grabber.GetPlayer() != null && PlayerMgr.GetMainPlayer().isEnhanced)
								{
									CharEquipment.EquippedLoot el = grabber.equipment.loadout[grabber.equipment.loadoutIdx, 0];
									if (el.category > -1 && el.catalogIdx > -1)
									{
										if (LootEdit.loot.LootCatalog.category[el.category].loot[el.catalogIdx].type == 0 /*weapon*/)
										{
											pdmgFac = 4.0f;
										}
									}
								}

								for (int vi = 0; vi < hVal.Length; vi++)
								{ hVal[vi] *= pdmgFac; }
								if (!c.boss)
								{
									float totalDmg = 0.0f;
									for (int vi = 0; vi < hVal.Length; vi++)
									{ totalDmg += hVal[vi]; }
									// Non-bosses take at least a third of max HP, and the
									// shortfall is split between hVal[0] and hVal[6]. With 300 max
									// HP and 40 total, each gets +30.
									float minDamage = (c.stats.GetMaxHP() / 3.0f);
									if (totalDmg < minDamage)
									{
										hVal[0] += (minDamage - totalDmg) / 2.0f;
										hVal[6] += (minDamage - totalDmg) / 2.0f;
									}
								}
							}

							// is the hit blocked?
							bool isBlocked = HitBlock.CheckBlocking(c, md);

							// is it parried?
							bool isParried = HitParry.CheckParrying(c, p);

							// cancel out splitty hitties
							if (isBlocked)
							{
								// A monster facing the same way as the hit is struck from behind
								// and cannot block.
								if (c.playerIdx == -1 && c.face == dir)
								{ isBlocked = false; }

								if (c.buffs.GetInvincible() > 0.1f)
								{ isBlocked = false; }
							}

							// vibrate player
							if (c.playerIdx > -1)
							{ c.GetPlayer().hitVibration = (isBlocked ? 0.35f : 0.5f); }

							// EXE crushed. No no!
							if (p.type == 5)
							{
								// These grab flags can be neither blocked nor parried.
								if (p.flags == 186 || p.flags == 199 || p.flags == 200)
								{
									isBlocked = false;
									isParried = false;
								}
							}

							// hit was blocked
							if (isBlocked)
							{
								// The blocker is turned to face the attack and pushed away along
								// that facing.
								c.face = 1 - dir;
								c.anim.SetAnimation("blockabs", true, true);
								if (c.state == 1) { c.anim.SetAnimation("blockflyabs", true, true); }
								c.traj.X = (c.face - 0.5f) * -500.0f;
								if (c.anim.animName == "blockflyabs")
								{
									c.traj.Y -= 150.0f;
									c.traj.X *= 1.25f;
								}

								// manhandle hack
								poiseVal = HitBlock.AdjustBlockedPoiseVal(p, c, poiseVal);
								c.update.BurnStamina(poiseVal, 1.0f);

								// "big attacks" bump you back
								if (HitFunctions.GetBigHit(p) != HitManager.BIG_HIT_NONE)
								{
									if (c.anim.animName == "blockflyabs") { c.traj.X = (c.face - 0.5f) * -1200.0f; }
									else { c.anim.SetAnimation("bblockabs", true, true); c.traj.X = (c.face - 0.5f) * -900.0f; }
								}

								// If stamina runs out, DoStagger decides whether the block still
								// holds.
								if (c.stamina < 0.0f)
								{ isBlocked = HitAnim.DoStagger(c, p, isBlocked); }

								// stamina check
								if (isBlocked)
								{
									Sound.Play3DSound("shield", p.loc, 0);
									HitDamage.Damage(c, p, true);
								}
							}

							// Now that Block got its chance...
							if (c.buffs.GetInvincible() > 0.1f)
							{ isBlocked = true; }

							// make blood
							HitGore.MakeBloodAndSound(p, isBlocked, isParried, md, c, bladeFac);

							// track hits for AP recovery
							if (p.owner > -1 && CharMgr.character[p.owner].update.hitSwipeCount < CharMgr.character[p.owner].update.hitSwipeIdx.Length)
							{
								if (p.type == 24)
								{
									switch (p.flags)
									{
										case 28:
										case 29:
											// These count resets let later targets overwrite the
											// same slots.
											CharMgr.character[p.owner].update.hitSwipeCount = 0; // these spawn effects shouldn't be doublehittable, so drop the count and reuse 'em
											break;
									}
								}
								else if (GameModeMgr.IsGameEnhanced() && p.type == 25 && p.flags == 0)
								{
									CharMgr.character[p.owner].update.hitSwipeCount = 0; // these crushes shouldn't be doublehittable, so drop the count and reuse 'em
									// Clearing the ethereal window lets this crush hit again at
									// once.
									c.etherealFrame = 0.0f;
								}
								else if (p.type == 104 && p.flags == 45)
								{
									// not tracked
								}
								else
								{
									CharMgr.character[p.owner].update.hitSwipeIdx[CharMgr.character[p.owner].update.hitSwipeCount] = c.ID;
									CharMgr.character[p.owner].update.hitSwipeCount++;
								}
							}

							bool gotPoisoned = false;
							// a little infighting and a bit of more specific AI, such as counterattacks
							if (c.playerIdx == -1)
							{ HitFunctions.HitAI(c, p); }

							// the actual direct hit
							if (isParried)
							{
								hitStop = HitParry.DoParry(hitStop, p, c);
							}
							else if (!isBlocked)
							{

								// poisdmg
								if (p.type == 5 && p.flags == 235)
								{
									if (GameModeMgr.IsGameEnhanced())
									{
										poiseVal *= 0.4f;
									}
									else
									{
										poiseVal *= 0.1f;
									}
								}

								// should they retreat a bit in pain
								c.poise -= poiseVal;
								animName = c.anim.animName;
								// Targets in these animations lose all poise.
								if (animName == "sit" || animName == "jlift" || animName == "jspin" || animName == "jhit" || animName == "jmid" || animName == "jfall")
								{ c.poise = 0.0f; }

								// wooden chest just got knocked over
								bool chestHit = false;
								if (md.type == 8)
								{
									animName = c.anim.animName;
									switch (animName)
									{
										case "chest":
											c.poise = 0.0f;
											chestHit = true;
											break;
										case "chesthit":
											c.poise = 10.0f;
											break;
									}
								}

								// catkeep bone
								if (md.ai == 18 && c.poise < 10.0f)
								{ c.poise = 10.0f; }

								// keeps impaled or crushed targets from losing all poise
								if (c.grabbedByExe > -1)
								{
									animName = c.anim.animName;
									switch (animName)
									{
										case "impaled":
										case "crushedin":
											// Impaled or crushed targets keep at least 1 poise,
											// and further down at least 1 hp, so the grab is not
											// broken.
											if (c.poise < 1.0f)
											{ c.poise = 1.0f; }
											break;
									}
								}

								// current anim state, kept before the hit anim changes it
								int curAnim = c.state;
								// The pre-hit animation state is captured for the bolt and bullet
								// parry check after DoHitAnim changes it.
								int curAnimAnim = c.anim.anim;
								int curAnimKey = c.anim.key;
								float curAnimFrame = c.anim.frame;

								// do hit anim
								gotPoisoned = HitAnim.DoHitAnim(c, gotPoisoned, p, md, chestHit, dir);

								// does AP loss, hit flash, and tendency to grab weapon
								HitDamage.Damage(c, p, false);

								if (p.owner > -1)
								{
									// monster grabs
									HitAnim.DoMonsterGrabs(p, c);

									if (CharMgr.character[p.owner].playerIdx > -1)
									{
										HitFunctions.DoPlayerHitEffects(p, c, bladeFac);
									}

									if (c.state == 0)
									{ HitParry.CheckBoltBulletParry(p, c, md, curAnimAnim, curAnimKey, curAnimFrame); }
								}

								// got through to hit!
								hitStop = true;

								// check hit zone bonus
								HitFunctions.CheckSalt75(c, origHp);

								// check torture-death settings
								HitGore.ApplyWeaponGore(p, md, gotPoisoned, isBlocked, isParried);

								// keeps impaled or crushed targets alive
								if (c.grabbedByExe > -1)
								{
									animName = c.anim.animName;
									switch (animName)
									{
										case "impaled":
										case "crushedin":
											if (c.hp < 1.0f)
											{
												c.hp = 1.0f;
											}
											break;
									}
								}

								HitDeath.CheckDeath(c, origHp, wasDead, p, wasDeadCheck, gotPoisoned, dir);
							}
							else
							{
								// Blocked, and invincible, hits still cause hit stop.
								hitStop = true;
							}

							// negate traj for snitch imp
							if (MonsterCatalog.catalog[c.monsterIdx].type == 6) // imp
							{ c.traj.X = 0.0f; }
						}
					}
				}
			}

			// check smashies
			SmashMgr.DoHit(p);
			SaltStatueMgr.DoHit(p, p.loc);

			return hitStop;
		}
	}
}
