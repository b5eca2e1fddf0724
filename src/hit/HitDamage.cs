/*
 * Applies each damage channel in HitManager.hVal to a struck character, then runs ring-based
 * counters for player targets. Each positive channel goes through the target's damage adjustment,
 * and through block adjustment as well when the hit was blocked. Channels 5, 3 and 2 turn into
 * fire, natural and poison debuffs, and the rest are dealt at once. For fire, a strength modifier
 * is taken from the attacker: stacked sources for player attackers, fixed multipliers for others.
 * Impacts are placed at the target's X and the particle's Y.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.particles;
using ProjectTower.player;

using LootEdit;

namespace ProjectTower.hit
{
	public class HitDamage
	{
		private const bool VERBOSE = false;
		
		/// <summary>
		/// The index i of hVal also selects the damage type passed to the stats and update calls.
		/// </summary>
		public static void Damage( Character c, Particle p, bool block ) {
            for (int i = 0; i < HitManager.hVal.Length; i++)
            {
                if (HitManager.hVal[i] > 0.0f)
                {
                    float hAdj;

                    if (block)
                        hAdj = c.stats.GetBlockAdjustedDamage(c.stats.GetAdjustedDamage(HitManager.hVal[i], i), i);
                    else
                        hAdj = c.stats.GetAdjustedDamage(HitManager.hVal[i], i);

                    if (hAdj > 0)
                    {
                        switch (i)
                        {
                            case 5: // fire
                                float modifier = 1.0f;

                                // Blocking sets the modifier to the ratio of block-adjusted to
                                // adjusted raw damage, for example 4 / 10 gives 0.4. Player
                                // attackers overwrite it below.
                                if (block)
                                    modifier = c.stats.GetBlockAdjustedDamage(HitManager.hVal[i], i) / c.stats.GetAdjustedDamage(HitManager.hVal[i], i);

                                if (p.owner > -1)
                                {
                                    if (CharMgr.character[p.owner].playerIdx > -1) {	// player
										// count tallies the fire sources on a player attacker.
										// Direct projectiles zero the modifier, but the final
										// formula replaces it anyway.
										int count = 0;
										Character pChar = CharMgr.character[p.owner];
											
										if( p.type == (int)ProjectileManager.Kind.PROJECTILES ) {
											modifier = 0; // no fire base
											
											if( pChar.buffs.GetMagicBuff() == CharBuffs.CHAR_BUFF_DARK ) {
												count++;
											}
											
											if( pChar.stats.GetCharmFlag(6) )
												count++;
											if( pChar.stats.GetCharmFlag(14) )
												count += 2;
											// The catalog index is bounds-checked before the loot
											// table is read.
											if( pChar.equipment.loadout[pChar.equipment.loadoutIdx,0].catalogIdx > -1 &&
												pChar.equipment.loadout[pChar.equipment.loadoutIdx,0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length )
											if( LootEdit.loot.LootCatalog.category[0].loot[pChar.equipment.loadout[pChar.equipment.loadoutIdx,0].catalogIdx].flags == (int)LootDef.DemonFlags.FIRE_DRAKE_SET )
												count++;
										}
										else if( GameModeMgr.IsGameEnhanced() ) {
											switch(p.type) {
												case (int)ProjectileManager.Kind.POW_RETURN:
												case (int)ProjectileManager.Kind.POW_RETURN_PLAT:
												case (int)ProjectileManager.Kind.ARCS:
													if( pChar.buffs.GetMagicBuff() == CharBuffs.CHAR_BUFF_DARK ) {
														count++;
													}
													
													if( pChar.stats.GetCharmFlag(6) )
														count++;
													if( pChar.stats.GetCharmFlag(14) )
														count += 2;
													if( p.flags == (int)ProjectileManager.Type.RETURN_RECOLLECTOR )
														count++;
													LootDef l;
													// A qualifying mainhand adds one and breaks out of
													// the switch, so mainhand and offhand bonuses never
													// stack.
													if (pChar.GetMainhandWeapon(out l) && l.flags == (int)LootDef.DemonFlags.FIRE_DRAKE_SET)
													{
														if (l.type == (int)WeaponDef.WeaponTypes.UCHIGATANA ||
															l.type == (int)WeaponDef.WeaponTypes.CHIMERA_DEF)
														{
															count++;
															break;
														}
													}
													
													if (pChar.GetOffhandWeapon(out l) && l.flags == (int)LootDef.DemonFlags.FIRE_DRAKE_SET)
													{
														if (l.type == (int)WeaponDef.WeaponTypes.YANAGI || 
															l.type == (int)WeaponDef.WeaponTypes.FIRE_DRAKE_SWORD)
														{
															count++;
														}
													}
													break;
												default:
													break;
											}
										}
										
										// Zero or one source gives 1.0, and each extra source adds
										// 0.5. Example: dark buff plus charm 14 makes count 3,
										// giving 2.0.
										if( count <= 1 )
											modifier = 1.0f;
										else {
											modifier = 1.0f + (count - 1) * 0.5f;
										}
                                    }
                                    else {
										// Non-player attackers multiply the modifier, so a blocked
										// hit keeps its ratio: 0.4 * 3 = 1.2 for a returning
										// particle.
										switch( p.type ) {
											case (int)ProjectileManager.Kind.PROJECTILES:
											{
												switch( p.flags ) {
													case (int)ProjectileManager.Type.SEIKO_MAGIC_TEST: 
													case (int)ProjectileManager.Type.GRAB_FIRE_BULLET: 
														modifier *= 5.0f;
														break;
													default:
														break;
												}
											}
											break;
											case (int)ProjectileManager.Kind.POW_RETURN:
											case (int)ProjectileManager.Kind.POW_RETURN_PLAT:
											case 61:
											modifier *= 3.0f;
											break;
											default:
												break;
										}
                                    }
                                }

                                // The fire debuff amount is twice the adjusted damage.
                                c.buffs.SetBuff(CharBuffs.CHAR_DEBUFF_FIRE, hAdj * 2, modifier);
                                break;
                            case 3: // bleed
                                // Bleed splits into 75% as a lasting debuff and 25% dealt at once.
                                // Example: 20 gives 15 and 5.
                                c.buffs.SetBuff(CharBuffs.CHAR_DEBUFF_NATURAL, hAdj * 0.75f);
                                c.update.Damage(new Vector2(c.loc.X, p.loc.Y), hAdj * 0.25f, i);
                                break;
                            case 2: // elemental
                                c.buffs.SetBuff(CharBuffs.CHAR_DEBUFF_POISON, hAdj * 0.75f);
                                c.update.Damage(new Vector2(c.loc.X, p.loc.Y), hAdj * 0.25f, i);
                                // Records where the elemental hit landed, relative to the target.
                                c.rects.elementalHitRelative = p.loc - c.loc;
                                break;
                            default:
                                c.update.Damage(new Vector2(c.loc.X, p.loc.Y), hAdj, i);
                                break;
                        }
                    }
					
					// Counter rings run whenever the raw channel is positive, even if adjustment
					// cut the damage to zero. They apply only to player-controlled targets.
					if( c.playerIdx > -1 ) {
						if( block ) {
		                    if (i == 0 ||
		                        i == 6)
		                    {
	                            // The reflect ring sends 10% of the raw, unadjusted value back to
	                            // the attacker. hp is captured first so CheckSalt75 can compare
	                            // before and after, and lastHitBy credits the target.
	                            if (p.type == (int)ProjectileManager.Kind.PROJECTILES &&
	                                p.owner > -1 &&
	                                c.stats.GetRingFlag(LootEdit.loot.Rings.RING_REFLECT))
	                            {
	                                Character attacker = CharMgr.character[p.owner];

	                                float compareHP = attacker.hp;
	                                attacker.update.Damage(new Vector2(attacker.loc.X, p.loc.Y), HitManager.hVal[i] * 0.1f, i);
									attacker.lastHitBy = c.ID;
	                                HitFunctions.CheckSalt75(attacker, compareHP);
	                            }
		                    }
							
		                    if (i == 0 ||
		                        i == 6)
		                    {
		                        // With corruption at 100 or more, a blocked hit instead heals 10%
		                        // of its raw value.
		                        if (c.stats.GetRingFlag(LootEdit.loot.Rings.RING_SHIELD_CORRUPTION_FED) &&
		                        	PlayerMgr.player[c.playerIdx].corruption >= 100)
		                        {
	                                c.AddHP(HitManager.hVal[i] * 0.1f);
		                        }
		                    }
						}

						// melee/bullet counter
						if (i == 0 ||
		                    i == 6)
						{
							// Thorns reflect like the shield ring, but on every hit, blocked or
							// not.
							if (p.type == (int)ProjectileManager.Kind.PROJECTILES && 
								p.owner > -1 &&
		                        c.stats.GetRingFlag(LootEdit.loot.Rings.RING_ARMOR_THORNS))
							{
								Character attacker = CharMgr.character[p.owner];

								float compareHP = attacker.hp;
								attacker.update.Damage(new Vector2(attacker.loc.X, p.loc.Y), HitManager.hVal[i] * 0.1f, i);
								attacker.lastHitBy = c.ID;
								HitFunctions.CheckSalt75(attacker, compareHP);
							}
						}
					}
                }
            }
        }
	}
}
