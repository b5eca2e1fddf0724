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
    /// <summary>
    /// Handles the bow and blunderbuss fire triggers. It plays the shot sound, picks the
    /// projectile's flag value, aims, and spawns the shot. Returns false for any trigger it does
    /// not own.
    /// </summary>
    public class CharTrigRangedAtks : CharTrigActivator
    {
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
						straj.Normalize();
						// The Y flip turns straj into screen space. It is passed as the reference
						// direction to GetValidProjTraj below.
						Vector2 v = straj * new Vector2(1f, -1f);
						// Default flag value passed to the spawned particle. AI shooters override
						// it per trigger, players override it from their ammo's flags.
						int num = 10;
						if (c.playerIdx == -1)
						{
							switch (trig)
							{
								case 109:
								case 145:
								case 150:
									num = 14;
									break;
								case 144:
								case 149:
									num = 12;
									break;
								case 167:
									num = 6;
									break;
							}
							// Monsters of catalog type 5 or 6 keep the animation's direction
							// instead of aiming at their target.
							if (c.charAI.targetIdx > -1 && MonsterCatalog.catalog[c.monsterIdx].type != 5 && MonsterCatalog.catalog[c.monsterIdx].type != 6)
							{
								Vector2 vector = CharMgr.character[c.charAI.targetIdx].loc - c.loc;
								if (CharMgr.character[c.charAI.targetIdx].buffs.GetUpsideDown())
								{
									// An upside-down target is aimed 60 units lower in Y than its
									// location.
									vector.Y += 60f;
								}
								vector.Normalize();
								// Normalizing a zero vector (shooter on top of target) yields NaN.
								// NaN components are zeroed so the shot never carries NaN into the
								// trajectory.
								if (float.IsNaN(vector.X))
								{
									vector.X = 0f;
								}
								if (float.IsNaN(vector.Y))
								{
									vector.Y = 0f;
								}
								// Adds a small random upward-only jitter of up to 0.05 to the AI
								// aim.
								vector.Y += Rand.GetRandomFloat(-0.05f, 0f);
								straj = vector;
							}
							straj = c.trigs.GetValidProjTraj(v, straj);
						}
						else
						{
							ProjectTower.player.Player player = c.GetPlayer();
							if (player != null)
							{
								// Ammo slot defaults to the slot after the last attack index. A
								// mainhand of type 18 with no offhand always draws from slot 1.
								int num2 = c.update.lastAttackIdx + 1;
								LootDef lootDef;
								LootDef lootDef2;
								if (c.GetMainhandWeapon(out lootDef) && lootDef.type == 18 && !c.GetOffhandWeapon(out lootDef2))
								{
									num2 = 1;
								}
								// Ammo is consumed only when the slot holds category-4 loot with a
								// valid inventory entry.
								if (c.equipment.loadout[c.equipment.loadoutIdx, num2].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, num2].category == 4)
								{
									InvLoot invLoot = player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx];
									// Guards the catalog lookup against an out-of-range catalog
									// index.
									if (invLoot != null && invLoot.catalogIdx < LootCatalog.category[4].loot.Length)
									{
										int flags = LootCatalog.category[4].loot[invLoot.catalogIdx].flags;
										// Flags 11 to 15 map straight through, and 16 and 17 both
										// map to 17. Any other flag leaves the default of 10.
										switch (flags)
										{
											case 11:
												num = 11;
												break;
											case 12:
												num = 12;
												break;
											case 13:
												num = 13;
												break;
											case 14:
												num = 14;
												break;
											case 15:
												num = 15;
												break;
											case 16:
												num = 17;
												break;
											case 17:
												num = 17;
												break;
										}
										if (!DebugMgr.unlimitedAmmo)
										{
											player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx].count--;
											// When the stack reaches zero, the inventory slot and
											// the loadout reference are both cleared. This stops
											// the next shot from reading a dead entry.
											if (player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx].count <= 0)
											{
												player.playerInv.inventory[c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx] = null;
												c.equipment.loadout[c.equipment.loadoutIdx, num2].invIdx = -1;
												c.equipment.loadout[c.equipment.loadoutIdx, num2].catalogIdx = -1;
											}
										}
									}
								}
							}
							if (trig == 148 || trig == 149 || trig == 150)
							{
								// With mouse control, these triggers face the shooter toward the
								// cursor by forcing the run keys.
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
							straj = c.trigs.GetSteeredSTraj(c) * new Vector2(1f, -1f);
						}
						int num3 = -1;
						switch (trig)
						{
							case 148:
							case 149:
							case 150:
								num3 = ParticleManager.AddNormalParticle(117, location, straj * 1200f, 0f, part.rotation, num, c.ID);
								break;
							case 163:
								// Blunderbuss spread of 15 pellets. Each angle deviates by up to
								// 0.48 rad. Speed shrinks with the deviation: at randomFloat2 =
								// 0.5, num6 = 0.5, so speed ranges 437 to 1750.
								for (int i = 0; i < 15; i++)
								{
									Vector2 randomVec = straj * 1500f + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 500f;
									float num4 = Trig.GetAngle(straj, default(Vector2));
									float randomFloat2 = Rand.GetRandomFloat(-1f, 1f) * 0.8f;
									num4 += randomFloat2 * 0.6f;
									float num6 = 1f - ((randomFloat2 < 0f) ? (-randomFloat2) : randomFloat2);
									int num5;
						        	num5 = ParticleManager.AddAdditiveParticle(110, location, 
								        new Vector2((float)Math.Cos(num4), (float)Math.Sin(num4)) * Rand.GetRandomFloat(num6 / 4f, num6) * 3500f, 
										Rand.GetRandomFloat(0.35f, 0.8f),
								        num4, num, c.ID);
									// Additive particle indices refer to particleList[5]. The
									// index is checked because -1 means no particle was spawned.
									if (num5 > -1)
						        	{
								        ParticleManager.particleList[5].particle[num5].grounded = true;
						        	}
								}
								
								num3 = ParticleManager.AddNormalParticle(126, location, straj * 1200f, 0f, part.rotation, num, c.ID);
								break;
							case 167:
								num3 = ParticleManager.AddAdditiveParticle(11, location, straj * 1600f, 0f, part.rotation, num, c.ID);
								break;
							default:
								num3 = ParticleManager.AddNormalParticle(11, location, straj * 1200f, 0f, part.rotation, num, c.ID);
								break;
						}
						// The torso snaps to its goal angle only when the projectile actually
						// spawned.
						if (num3 > -1)
						{
							c.trigs.torsoAngle = c.trigs.torsoGoalAngle;
						}
						// Returns true for every owned trigger, even when no particle was spawned.
						return true;
					}
			}
			return false;
		}
    }
}
