/*
 * Decides what a hit does at the point of death: a gibbing death with salt bombs, gore and drops,
 * a plain dying animation, or only a hit sound. CheckDeath compares hp with pHP, the hp before the
 * hit, so the death path runs on the hit that crosses zero, unless killingDyingChar forces it. The
 * particle's kind and flags, the owner's rings and the size of the final hit choose between
 * gibbing and plain dying. Collision layers 6 and 7 never gib.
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

using MonsterEdit.monsters;

namespace ProjectTower.hit
{
	public class HitDeath
	{
		public static void CheckDeath( Character c, float pHP, bool killingDyingChar, Particle p, bool dyingAlready, bool hit, int pFace ) {
	        if ((c.hp <= 0 && pHP > 0) || killingDyingChar)
	        {
				c.vox.Die();
				
				// Ends the killer's juggle, and a killer at full juggle frame also stops moving.
				if (p.owner > -1 && CharMgr.character[p.owner].update.airJuggleFrame > 0)
				{
					if( CharMgr.character[p.owner].update.airJuggleFrame >= 1 )
						CharMgr.character[p.owner].traj = new Vector2();
					CharMgr.character[p.owner].update.airJuggleFrame = 0;
				}
				
				c.update.airJuggleFrame = 0;
				
				// enableDsPoise marks the gibbing death.
				bool enableDsPoise = false;
				
				switch (p.type)
				{
					// Kinds 24 and 25 gib only with flags 0 or 1. The listed projectile flags gib
					// only if the owner wears the salt seek ring.
					case 24:
					case 25:
						if (p.flags == 0 || p.flags == 1)
							enableDsPoise = true;
						break;
                    case 60:
                    case (int)ProjectileManager.Kind.ARCS:
						enableDsPoise = true;
						break;
					case (int)ProjectileManager.Kind.PROJECTILES:
	                    switch (p.flags)
	                    {
                            case 21:
                            case 22:
                            case 36:
                            case 39:
                            case 40:
                            case 42:
                            case 43:
                            case 48:
                            case 56:
                            case 57:
                            case 68:
                            case 75:
                            case 76:
                            case 113:
                            case (int)ProjectileManager.Type.SALT_TORNADO_POIL_FINISH:
                                enableDsPoise = CharMgr.character[p.owner].stats.GetRingFlag(LootEdit.loot.Rings.RING_SALT_SEEK);
                                break;
                            default:
                                enableDsPoise = true;
								break;
	                    }
						break;
				}

				if( enableDsPoise ) {
					// Gibbing survives only for a target already dying, an airborne target whose
					// previous hp was negative, a final hit taking over half the catalog hp, or an
					// owner with the ring. Example: catalog hp 100 and hp 30 dropping to -25 loses
					// 55, which is over 50, so the target gibs.
					if( !(c.anim.animName == "die" || dyingAlready) &&
						!(c.state == Character.STATE_AIR && pHP < 0) &&
						!(pHP - c.hp > MonsterCatalog.catalog[c.monsterIdx].hp / 2.0f) &&
						!CharMgr.character[p.owner].stats.GetRingFlag(LootEdit.loot.Rings.RING_SALT_SEEK) )
					{
						enableDsPoise = false;
					}
				}
				else if( c.anim.animName == "die" )
				{
					// A target killed during its die animation without gibbing becomes ethereal.
					c.ethereal = true;
				}
				
				int layer = CharCols.GetLayer(c.loc);
				if( layer == 6 || layer == 7 )
					enableDsPoise = false;
				
				if( enableDsPoise ) {
					// Gibbing needs a gibbed animation, and without one nothing further happens
					// here.
					if (c.anim.CheckAnim("gibbed") > -1)
					{
	                    if (!dyingAlready)
							c.rects.MakeSaltBomb();
						
						if (PlayerMgr.IsSaltCharacter(c))
						{
							c.rects.MakeRealSaltBomb();
	                    	PlayerMgr.RecoverSalt(c);
						}
			            QuakeManager.SetQuake(0.5f, c.loc);
			
				        if (ConfigMgr.bloodGore != 1)
				        {
				            if (c.draw.charGib == null)
				                c.draw.charGib = new character.physics.CharGib();
				            
				            // capAssist is 1 after a Rand.CoinToss(0.8f) pass for a grounded
				            // target hit by an unlisted projectile flag. A grounded target with a
				            // gibcap animation adds 2, giving 2 or 3.
				            int capAssist = 0;
				            if (p.type == (int)ProjectileManager.Kind.PROJECTILES)
				            {
				                switch (p.flags)
				                {
				                    case 25:
				                    case 26:
				                    case 29:
				                    case 30:
				                    case 31:
				                    case 32:
				                    case 33:
				                    case 34:
				                    case 46:
				                    case 47:
				                    case 50:
				                    case 51:
				                    case 52:
				                    case 53:
				                    case 54:
				                    case 55:
				                    case 70:
				                    case 72:
				                    case 73:
				                    case 74:
				                    case 126:
				                    case 128:
				                    case 129:
				                    case 130:
				                        {
				                            // no cap
				                        }
				                        break;
				                    default:
				                        if (Rand.CoinToss(0.8f) && c.state == Character.STATE_GROUND)
				                            capAssist = 1;
				                        break;
				                }
				            }
				            
				            if (c.state == Character.STATE_GROUND &&
				                c.anim.CheckAnim("gibcap") > -1)
				            {
				                if (capAssist == 0)
				                    capAssist = 2;
				                else if (capAssist == 1)
				                    capAssist = 3;
				            }
				            
				            // The gib direction follows the attacker's facing, +1 or -1 on X.
				            c.draw.charGib.Init(c, capAssist, new Vector2(pFace == 1 ? 1 : -1, 0), c.ID);
				        }
						
						// lastHitBy is bounds-checked before the character array is indexed.
						if (c.lastHitBy > -1 && c.lastHitBy < CharMgr.character.Length)
						{
							Player attacker = CharMgr.character[c.lastHitBy].GetPlayer();
							if (attacker != null)
								attacker.camMgr.ZoomBump(1.0f);
						}
						
	                    // A dyingFrame at or below zero marks the first gib handling, so drops and
	                    // beast kills happen only then. Later calls just reset dyingFrame to 1.
	                    if (c.dyingFrame <= 0)
	                    {
	                        if (!dyingAlready)
								c.vox.Die();
							
							c.dyingFrame = 1.0f;

							c.update.death.TryDropOnDeath(p.owner);

							if( c.playerIdx == -1 )
								PlayerMgr.AddBeastKill(MonsterCatalog.catalog[c.monsterIdx], c);
	                    }
						else {
	                        c.dyingFrame = 1.0f;
						}
	                }
	            }
	            else
	            {
	                // Without gibbing, a character already dying plays die, or jlift in the air,
	                // and becomes ethereal.
	                if (dyingAlready)
	                {
						c.anim.SetAnimation("die");
						
						if (c.state == Character.STATE_AIR)
							c.anim.SetAnimation("jlift");
						
                        c.ethereal = true;
                    }
                }
	        }
	        else if (hit)
	        {
	        	// A hit that does not kill only plays the hit voice.
	        	if( hit )
	           		c.vox.Hit();
			}
		}
	}
}
