/*
 * Fires a ranged shot for nine trigger codes and returns false for any other. Each shot plays a
 * sound, then picks particle flags and a trajectory along one of two paths. Characters with
 * playerIdx -1 take their flags from the trigger code and aim at their AI target. Player
 * characters take flags from the equipped ammo item, spend one unit of it and use the steered
 * trajectory. The trigger code then decides which particles spawn, and a spawned main projectile
 * snaps the torso angle to its goal.
 */
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.debug;
using ProjectTower.hud;
using ProjectTower.map;
using LootEdit;
using LootEdit.loot;
using System;
using ProjectTower.particles;
using ProjectTower.player;

namespace ProjectTower.character.trigs.activators
{
    public class CharTrigRangedAtks : CharTrigActivator
    {
		/// <summary>
		/// Returns true for every listed code, whether or not a particle spawns; straj is
		/// overwritten on every path before it is used.
		/// </summary>
		public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
		{
			switch (trig)
			{
				case 13:
				case 109:
				case 144:
				case 145:
				case 148:
				case 149:
				case 150:
				case 163:
				case 167:
					{
						if (trig == 163)
						{
							Sound.Play3DSound("blunder", location, 0);
						}
						else
						{
							Sound.Play3DSound("bowfire", location, 0);
						}
						// Unit length here lets the later multipliers (1200 or 1600) set the
						// projectile speed directly.
						straj.Normalize();
						Vector2 screenTraj = straj * new Vector2(1f, -1f);
						// Flags stay at 10 for a monster firing codes 13, 148 or 163, and for a
						// player whose ammo slot is empty or whose item flags fall outside 11 to
						// 17.
						int particleFlags = 10;
						if (c.playerIdx == -1)
						{
							switch (trig)
							{
								case 109:
								case 145:
								case 150:
									particleFlags = 14;
									break;
								case 144:
								case 149:
									particleFlags = 12;
									break;
								case 167:
									particleFlags = 6;
									break;
							}
							// Without a target, or for catalog types 5 and 6, the incoming
							// direction is kept and only passed through the validity check below.
							if (c.charAI.targetIdx > -1 && MonsterCatalog.catalog[c.monsterIdx].type != 5 && MonsterCatalog.catalog[c.monsterIdx].type != 6)
							{
								Vector2 toTarget = CharMgr.character[c.charAI.targetIdx].loc - c.loc;
								if (CharMgr.character[c.charAI.targetIdx].buffs.GetUpsideDown())
								{
									toTarget.Y += 60f;
								}
								toTarget.Normalize();
								// Normalizing a zero toTarget (shooter on top of target) yields NaN.
								// NaN components are zeroed so the shot never carries NaN into the
								// trajectory.
								if (float.IsNaN(toTarget.X))
								{
									toTarget.X = 0f;
								}
								if (float.IsNaN(toTarget.Y))
								{
									toTarget.Y = 0f;
								}
								// The jitter is added after normalizing, so the vector ends
								// slightly off unit length: aiming along (0, 1) gives Y between
								// 0.95 and 1.
								toTarget.Y += Rand.GetRandomFloat(-0.05f, 0f);
								straj = toTarget;
							}
							straj = c.trigs.GetValidProjTraj(screenTraj, straj);
						}
						else
						{
							ProjectTower.player.Player player = c.GetPlayer();
							if (player != null)
							{
								// The ammo slot follows the last attack, so lastAttackIdx 0 reads
								// slot 1. A mainhand of type 18 with no offhand always reads slot
								// 1, and the offhand lookup runs only when the mainhand test
								// passes.
								int ammoSlot = c.update.lastAttackIdx + 1;
								LootDef mainhandDef;
								LootDef offhandDef;
								if (c.GetMainhandWeapon(out mainhandDef) && mainhandDef.type == 18 && !c.GetOffhandWeapon(out offhandDef))
								{
									ammoSlot = 1;
								}
								if (c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].category == 4)
								{
									InvLoot invLoot = player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx];
									if (invLoot != null && invLoot.catalogIdx < LootCatalog.category[4].loot.Length)
									{
										int flags = LootCatalog.category[4].loot[invLoot.catalogIdx].flags;
										// Item flags 11 to 15 map to themselves, 16 and 17 both
										// give 17, and any other value keeps the current flags.
										switch (flags)
										{
											case 11:
												particleFlags = 11;
												break;
											case 12:
												particleFlags = 12;
												break;
											case 13:
												particleFlags = 13;
												break;
											case 14:
												particleFlags = 14;
												break;
											case 15:
												particleFlags = 15;
												break;
											case 16:
												particleFlags = 17;
												break;
											case 17:
												particleFlags = 17;
												break;
										}
										if (!DebugMgr.unlimitedAmmo)
										{
											// An empty stack clears the inventory entry and both
											// loadout indexes, so the next shot fails the check
											// above and fires with default flags; the shot itself
											// still goes out.
											player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx].count--;
											if (player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx].count <= 0)
											{
												player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx] = null;
												c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].invIdx = -1;
												c.equipment.loadout[c.equipment.loadoutIdx, ammoSlot].catalogIdx = -1;
											}
										}
									}
								}
							}
							if (trig == 148 || trig == 149 || trig == 150)
							{
								// With mouse control, keyMove becomes the unit vector from the
								// draw center to the cursor and the run keys point to the cursor's
								// side; equal X counts as left.
								if (c.playerIdx > -1 && ConfigMgr.mouseControl == 1)
								{
									c.keys.keyMove = MouseMgr.mLoc - c.draw.drawCenter;
									c.keys.keyMove.Normalize();
									if (MouseMgr.mLoc.X > c.draw.drawCenter.X)
									{
										c.keys.keyRightRun = true;
										c.keys.keyLeftRun = false;
									}
									else
									{
										c.keys.keyLeftRun = true;
										c.keys.keyRightRun = false;
									}
								}
							}
							// The incoming straj is discarded for players, and the steered
							// trajectory is Y-flipped like screenTraj.
							straj = c.trigs.GetSteeredSTraj(c) * new Vector2(1f, -1f);
						}
						int projectile = -1;
						switch (trig)
						{
							case 148:
							case 149:
							case 150:
								projectile = ParticleManager.AddNormalParticle(117, location, straj * 1200f, 0f, part.rotation, particleFlags, c.ID);
								break;
							case 163:
								// Blunderbuss spread of 15 pellets. Each angle deviates by up to
								// 0.48 rad. Speed shrinks with the deviation: at deviation =
								// 0.5, speedFactor = 0.5, so speed ranges 437 to 1750.
								for (int i = 0; i < 15; i++)
								{
									Vector2 randomVec = straj * 1500f + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 500f;
									// The base angle is recomputed each pass from the same straj,
									// so every pellet spreads around the aimed direction.
									float pelletAngle = Trig.GetAngle(straj, default(Vector2));
									float deviation = Rand.GetRandomFloat(-1f, 1f) * 0.8f;
									pelletAngle += deviation * 0.6f;
									float speedFactor = 1f - ((deviation < 0f) ? (-deviation) : deviation);
									int pellet;
						        	pellet = ParticleManager.AddAdditiveParticle(110, location, 
								        new Vector2((float)Math.Cos(pelletAngle), (float)Math.Sin(pelletAngle)) * Rand.GetRandomFloat(speedFactor / 4f, speedFactor) * 3500f, 
										Rand.GetRandomFloat(0.35f, 0.8f),
								        pelletAngle, particleFlags, c.ID);
									if (pellet > -1)
						        	{
								        ParticleManager.particleList[5].particle[pellet].grounded = true;
						        	}
								}
								
								// Only this main projectile decides the torso snap below; the
								// pellet spawns do not.
								projectile = ParticleManager.AddNormalParticle(126, location, straj * 1200f, 0f, part.rotation, particleFlags, c.ID);
								break;
							case 167:
								projectile = ParticleManager.AddAdditiveParticle(11, location, straj * 1600f, 0f, part.rotation, particleFlags, c.ID);
								break;
							default:
								// Reached by codes 13, 109, 144 and 145.
								projectile = ParticleManager.AddNormalParticle(11, location, straj * 1200f, 0f, part.rotation, particleFlags, c.ID);
								break;
						}
						if (projectile > -1)
						{
							c.trigs.torsoAngle = c.trigs.torsoGoalAngle;
						}
						return true;
					}
			}
			return false;
		}
    }
}
