/*
 * Handles trigger 16 by casting the spell held in the loadout slot after the last attack, read
 * from loot category 5. Type 0 and type 2 spells take a sound, a magic-balance shift and a
 * projectile count from the item's flags. When the character can cast, stamina is burned, half the
 * weight-adjusted cost goes to spCapDmg and particles spawn. Type 0 flag 30 instead builds a flame
 * chain, linking each new flame to the one passed in as lastFlame through the particle aux field
 * and c.trigs.lastFlame. Trigger 16 always returns true, even with an empty slot or no cast; other
 * codes return false.
 */
using LootEdit;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.particles;

namespace ProjectTower.character.trigs.activators
{
    public class CharTrigSpells : CharTrigActivator
    {
		public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterEdit.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
		{
			if (trig == 16)
			{
				// An index of -1 means an empty slot, and then nothing happens.
				int catalogIdx = c.equipment.loadout[c.equipment.loadoutIdx, c.update.lastAttackIdx + 1].catalogIdx;
				if (catalogIdx > -1)
				{
					LootDef lootDef = LootCatalog.category[5].loot[catalogIdx];
					// As with player ranged shots, the incoming straj is replaced by the steered
					// trajectory with Y flipped.
					straj = c.trigs.GetSteeredSTraj(c) * new Vector2(1f, -1f);
					switch (lootDef.type)
					{
						case 0:
							{
								int projectileCount = 1;
								// canCast is read once, so the sound, balance shift, cost and
								// spawning all agree for this call; the cost is computed either
								// way.
								float cost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
								bool canCast = c.stats.GetCanCast();
								// Flags 0, 1, 19, 20 and 28 shift magic balance down, while 7, 8,
								// 29, 30, 31 and 38 shift it up; any other flag gets no sound, no
								// shift and one projectile.
								switch (lootDef.flags)
								{
									case 0:
										projectileCount = 2;
										if (canCast)
										{
											Sound.Play3DSound("zbomb", location, 0);
											c.buffs.AddMagBalance(-2f, false);
										}
										break;
									case 1:
										projectileCount = 5;
										if (canCast)
										{
											Sound.Play3DSound("zexplode", location, 0);
											c.buffs.AddMagBalance(-2f, false);
										}
										break;
									case 7:
										if (canCast)
										{
											Sound.Play3DSound("flame", location, 0);
											c.buffs.AddMagBalance(2f, false);
										}
										break;
									case 8:
										if (canCast)
										{
											Sound.Play3DSound("flame", location, 0);
											c.buffs.AddMagBalance(2f, false);
										}
										break;
									case 19:
										if (canCast)
										{
											Sound.Play3DSound("zbomb", location, 0);
											c.buffs.AddMagBalance(-2f, false);
										}
										break;
									case 20:
										if (canCast)
										{
											Sound.Play3DSound("zexplode", location, 0);
											c.buffs.AddMagBalance(-2f, false);
										}
										break;
									case 28:
										if (canCast)
										{
											Sound.Play3DSound("zbomb", location, 0);
											// When X, Y or block is held and the animation is
											// "xwand", 3 projectiles spawn with a shift ten times
											// larger. Otherwise, while magicAutoCount runs from 0
											// to 10, the animation key steps back 3 and frame is
											// set to 40. Case 29 mirrors this without the weapon
											// check.
											if (c.keys.keyHoldX || c.keys.keyHoldY || c.keys.keyBlock)
											{
												if (c.anim.animName == "xwand")
												{
													c.buffs.AddMagBalance(-2f, false);
													projectileCount = 3;
												}
												else if (c.script.magicAutoCount < 11)
												{
													c.buffs.AddMagBalance(-0.2f, false);
													c.script.magicAutoCount++;
													c.anim.key -= 3;
													c.anim.frame = 40f;
													LootDef weaponDef = null;
													// The weapon comes from slot 0 if that index lies
													// inside category 0. Otherwise it comes from slot 1
													// when that index is above 128, mapped back by
													// subtracting 128, so index 130 reads entry 2.
													if (CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 0].catalogIdx > -1 && CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 0].catalogIdx < LootCatalog.category[0].loot.Length)
													{
														weaponDef = LootCatalog.category[0].loot[CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 0].catalogIdx];
													}
													else if (CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 1].catalogIdx > 128 && CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 1].invIdx > -1)
													{
														weaponDef = LootCatalog.category[0].loot[CharMgr.character[c.ID].equipment.loadout[CharMgr.character[c.ID].equipment.loadoutIdx, 1].catalogIdx - 128];
													}
													// A weapon with flags 20 restarts at frame 44
													// instead of 40.
													if (weaponDef != null && weaponDef.flags == 20)
													{
														c.anim.frame = 44f;
													}
													if (c.update.hitSwipeFrame > 0.1f)
													{
														c.update.hitSwipeFrame = 0f;
														c.update.hitSwipeCount = 0;
													}
													if (c.state == 1)
													{
														c.floating = true;
													}
												}
											}
										}
										break;
									case 29:
										if (canCast)
										{
											Sound.Play3DSound("flame", location, 0);
											if (c.keys.keyHoldX || c.keys.keyHoldY || c.keys.keyBlock)
											{
												if (c.anim.animName == "xwand")
												{
													c.buffs.AddMagBalance(2f, false);
													projectileCount = 3;
												}
												else if (c.script.magicAutoCount < 11)
												{
													c.buffs.AddMagBalance(0.2f, false);
													c.script.magicAutoCount++;
													c.anim.key -= 3;
													c.anim.frame = 40f;
													if (c.update.hitSwipeFrame > 0.1f)
													{
														c.update.hitSwipeFrame = 0f;
														c.update.hitSwipeCount = 0;
													}
													if (c.state == 1)
													{
														c.floating = true;
													}
												}
											}
										}
										break;
									case 30:
										if (canCast)
										{
											Sound.Play3DSound("flamebit", location, 0);
											if (c.keys.keyHoldX || c.keys.keyHoldY || c.keys.keyBlock)
											{
												// Flag 30 repeats up to 15 times, never with
												// "xwand", and unlike the other flags it passes true
												// to AddMagBalance.
												if (!(c.anim.animName == "xwand") && c.script.magicAutoCount < 15)
												{
													c.script.magicAutoCount++;
													c.anim.key -= 3;
													c.anim.frame = 40f;
													c.buffs.AddMagBalance(0.2f, true);
												}
											}
										}
										break;
									case 31:
										if (canCast)
										{
											Sound.Play3DSound("flame", location, 0);
											c.buffs.AddMagBalance(1f, false);
										}
										break;
									case 38:
										if (canCast)
										{
											Sound.Play3DSound("flame", location, 0);
											c.buffs.AddMagBalance(2f, false);
										}
										break;
								}
								if (canCast)
								{
									c.trigs.torsoAngle = c.trigs.torsoGoalAngle;
									// Stamina burns the raw cost, and only the weight-adjusted
									// cost feeds spCapDmg: cost 10 at a ratio of 0.8 adds 4.
									c.update.BurnStamina(cost, 0f);
									cost *= Magic.GetWeightAdjustedRatio(c, 0);
									c.spCapDmg += cost / 2f;
									if (c.playerIdx > -1)
									{
										float sp = c.GetPlayer().stats.GetSP();
										// The clamp keeps SP minus spCapDmg at or above the cast
										// minimum: with SP 50 and minimum 10, a spCapDmg of 45
										// becomes 40.
										if (sp - c.spCapDmg < c.stats.GetCastMin())
										{
											c.spCapDmg = sp - c.stats.GetCastMin();
										}
									}
									// Flags 31 and 38 add eight front and back particle pairs
									// aimed back along the shot within 1 radian, then still fall
									// through to the normal projectile loop.
									if (lootDef.flags == 31 || lootDef.flags == 38)
									{
										float reverseAngle = Trig.GetAngle(straj, default(Vector2)) + MathHelper.Pi;
										for (int i = 0; i < 8; i++)
										{
											float spreadAngle = reverseAngle + Rand.GetRandomFloat(-1f, 1f);
											ParticleManager.AddAdditiveParticle(128, location, straj, reverseAngle, spreadAngle, lootDef.flags, c.ID);
											ParticleManager.AddBackAdditiveParticle(128, location, straj, reverseAngle, spreadAngle, lootDef.flags, c.ID);
										}
									}
									if (lootDef.flags == 30)
									{
										if (c.update.hitSwipeFrame > 0.1f)
										{
											c.update.hitSwipeFrame = 0f;
											c.update.hitSwipeCount = 0;
										}
										// The flame moves at 1000 with three sparks scattered by
										// up to 400 per axis; this path returns before the normal
										// projectile loop.
										Vector2 flameTraj = straj * 1000f;
										int flame = ParticleManager.AddAdditiveParticle(78, location, flameTraj, 1f, 0f, -1, c.ID);
										for (int j = 0; j < 3; j++)
										{
											Vector2 randomVec = flameTraj + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(400f, 400f);
											ParticleManager.AddAdditiveParticle(80, location, randomVec, Rand.GetRandomFloat(0f, 1f), Trig.GetAngle(default(Vector2), randomVec), -1, c.ID);
										}
										if (flame > -1)
										{
											// With a previous flame, a middle flame at the
											// averaged position and velocity is inserted, so aux
											// links new flame to middle to previous. Without one,
											// the chain starts with aux -1 and plays the start
											// sound.
											if (lastFlame > -1)
											{
												int midFlame = ParticleManager.AddAdditiveParticle(78, (ParticleManager.particleList[5].particle[flame].loc + ParticleManager.particleList[5].particle[lastFlame].loc) / 2f, (ParticleManager.particleList[5].particle[flame].traj + ParticleManager.particleList[5].particle[lastFlame].traj) / 2f, 1f, 0f, -1, c.ID);
												ParticleManager.particleList[5].particle[flame].aux = midFlame;
												if (midFlame > -1)
												{
													ParticleManager.particleList[5].particle[midFlame].aux = lastFlame;
												}
											}
											else
											{
												ParticleManager.particleList[5].particle[flame].aux = lastFlame;
												Sound.Play3DSound("dragonflame", location, 0);
											}
										}
										lastFlame = flame;
										c.trigs.lastFlame = lastFlame;
										return true;
									}
									for (int k = 0; k < projectileCount; k++)
									{
										ParticleManager.AddAdditiveParticle(24, location, straj * 500f, 0f, 0f, lootDef.flags, c.ID);
									}
									return true;
								}
								// Without canCast nothing spawns, and the method still returns
								// true below.
								break;
							}
						case 2:
							{
								int projectileCount = 1;
								float cost = c.equipment.GetSpellCost(c, c.update.lastAttackIdx);
								bool canCast = c.stats.GetCanCast();
								// Flags 0 play a spray sound and fire 3 projectiles; flags 1 and
								// 41 play a zap; any other flag stays silent with one projectile.
								int flags = lootDef.flags;
								if (flags != 0)
								{
									if (flags != 1)
									{
										if (flags == 41) 
										{
											if (canCast)
											{
												Sound.Play3DSound("darkzap", location, 0);
											}
										}
									}
									else
									{
										if (canCast)
										{
											Sound.Play3DSound("darkzap", location, 0);
										}
									}
								}
								else
								{
									if (canCast)
									{
										Sound.Play3DSound("darkspray", location, 0);
										projectileCount = 3;
									}
								}
								if (canCast)
								{
									c.trigs.torsoAngle = c.trigs.torsoGoalAngle;
									c.update.BurnStamina(cost, 0f);
									float weightFactor = c.stats.GetWeightPerc(null);
									// Maps the weight share w to 0.55w + 0.45: w = 0.5 gives
									// 0.725, so cost 10 adds 3.625 to spCapDmg.
									weightFactor = weightFactor * 0.55f + 0.45f;
									cost *= weightFactor;
									c.spCapDmg += cost / 2f;
									c.buffs.SetBuff(26, 10f);
									if (c.playerIdx > -1)
									{
										float sp = c.GetPlayer().stats.GetSP();
										if (sp - c.spCapDmg < c.stats.GetCastMin())
										{
											c.spCapDmg = sp - c.stats.GetCastMin();
										}
									}
									for (int l = 0; l < projectileCount; l++)
									{
										// Flag 41 uses the same additive particle as type 0
										// spells, and every other flag uses a subtractive one.
										if (lootDef.flags == 41)
										{
											ParticleManager.AddAdditiveParticle(24, location, straj * 500f, 0f, 0f, lootDef.flags, c.ID);
										}
										else
										{
											ParticleManager.AddSubtractiveParticle(25, location, straj * 500f, 0f, 0f, lootDef.flags, c.ID);
										}
									}
									return true;
								}
								break;
							}
						default:
							{
								// Any other spell type spawns nothing yet still counts as handled.
								return true;
							}
					}
				}
				return true;
			}
			return false;
		}
    }
}
