/*
 * Applies the reactions of a character struck by a particle: a stagger on a guarded hit, a flinch
 * or launch once poise is broken, and grab setups for one monster definition. DoStagger and
 * DoHitAnim return the updated block and hit flags instead of changing the caller's copies, so
 * callers must use the returned values. DoHitAnim first picks a flinch animation and a knockback,
 * then lets the result of HitFunctions.GetBigHit choose a launch that can override them. Many
 * knockbacks are (face - 0.5) times a negative speed, so a face of 1 pushes toward negative X and
 * a face of 0 toward positive X. The attacker is reached through CharMgr.character[p.owner], and
 * its juggle fields are written together with the target's.
 */
using System;

using Microsoft.Xna.Framework;

using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.player;

using MonsterEdit.monsters;

namespace ProjectTower.hit
{
    public class HitAnim
	{
		/// <summary>
		/// Puts a guarding character into a stagger with a fixed push, and returns whether the
		/// block still holds.
		/// </summary>
		public static bool DoStagger(Character c, Particle p, bool block)
		{
			if( c.anim.animName == "blockflyabs" )
				c.anim.SetAnimation("jmid");
			else
				c.anim.SetAnimation("stagger");

			// Worked example: face 1 gives (0.5) * -500 = -250, and face 0 gives +250.
			c.traj.X = (float)(c.face - 0.5) * -500.0f;
			if (c.traj.X > 800)
				c.traj.X = 800;
			if (c.traj.X < -800)
				c.traj.X = -800;
			
			// Stamina below the negative of max SP breaks the guard, so the returned flag becomes
			// false. Salt tornado projectiles are exempt and leave the block in place.
			if (c.stamina < c.stats.GetMaxSP() * -1.0f)
			{
				if( p.type != (int)ProjectileManager.Kind.PROJECTILES || p.flags != (int)ProjectileManager.Type.SALT_TORNADO_POIL )
				{
					block = false;
					c.traj.X = (float)(c.face - 0.5) * -500.0f;
				}
			}

			return block;
		}

		public static bool DoHitAnim( Character c, bool hit, Particle p, MonsterDef mDef, bool mimic, int pFace )
		{
			// Only broken poise, at or below zero, triggers the full reaction. Otherwise the else
			// branch at the end applies only a light push.
			if (c.poise <= 0)
            {
                hit = true;
				
                if( p.type != (int)ProjectileManager.Kind.PROJECTILES || p.flags != (int)ProjectileManager.Type.SALT_TORNADO_POIL )
				{
					if (c.state == Character.STATE_HOVER)
					{
						if( mDef.hover )
							c.anim.SetAnimation("hit");
					}
					else if (mDef.type != MonsterDef.NPC)
					{
						if (mimic)
							c.anim.SetAnimation("chesthit");
						else
						{
							// Turns the target toward the attacker by taking the opposite of
							// pFace.
							c.face = 1 - pFace;
							c.anim.SetAnimation("hit", true, true);
						}
					}
				}

                // Set when the particle's own direction replaced the knockback, which skips the
                // default push after the poise refill.
                bool foundLoc = false;

                if (c.state == Character.STATE_AIR)
                {
                    c.traj.Y -= 100;
                    c.anim.SetAnimation("fhit");
					
                    c.anim.SetAnimation("jlift");
                    // The juggle logic runs only if the character actually ended up in jlift.
                    if (c.anim.animName == "jlift")
                    {
                        switch (p.type)
                        {
							case (int)ProjectileManager.Kind.PROJECTILES:
								{
									if( p.owner <= -1 )
										break;

									// An exhausted attacker ends the juggle for both fighters.
									if (CharMgr.character[p.owner].stamina <= 0)
									{
										c.update.airJuggleFrame = CharMgr.character[p.owner].update.airJuggleFrame = 0;
										break;
									}

									switch (p.flags)
									{
										case (int)ProjectileManager.Type.FIRE_SPARK:
										case (int)ProjectileManager.Type.SHARD_1:
										case (int)ProjectileManager.Type.SHARD_1_PLAT:
										case (int)ProjectileManager.Type.SHARD_2:
										case (int)ProjectileManager.Type.BULLET:
										case (int)ProjectileManager.Type.BULLET_PLAT:
										case (int)ProjectileManager.Type.CIRCLE_G: 
										case (int)ProjectileManager.Type.CIRCLE_R: 
											// These flags only continue a juggle the attacker
											// already has running. Both fighters are then pinned
											// 40 units either side of their midpoint. Example:
											// target at (200,0), attacker at (100,0) facing 1
											// gives midpoint (150,0), so the target goes to
											// (190,0) and the attacker to (110,0).
											if( CharMgr.character[p.owner].update.airJuggleFrame <= 0.0f )
												break;
											c.update.airJuggleFrame = 0.5f;
											CharMgr.character[p.owner].update.airJuggleFrame = 0.5f;

											Single multi = CharMgr.character[p.owner].face == 1 ? 1.0f : -1.0f;
											Vector2 mid = (c.loc + CharMgr.character[p.owner].loc) / 2.0f;

											c.update.airJuggleVec = mid + new Vector2(multi * 40.0f, 0); 
											CharMgr.character[p.owner].update.airJuggleVec = mid + new Vector2(multi * -40.0f, 0);

											c.update.airJuggleFrame = CharMgr.character[p.owner].update.airJuggleFrame = 1.0f;
											break;
										// Flag 230 moves only the target to the offset midpoint,
										// at the attacker's height, and ends the attacker's
										// juggle.
										case 230:
											c.update.airJuggleFrame = 0.5f;

											Single m = CharMgr.character[p.owner].face == 1 ? 1.0f : -1.0f;
											Vector2 v = (c.loc + CharMgr.character[p.owner].loc) / 2.0f;

											c.update.airJuggleVec = new Vector2(v.X + (m * 40.0f), CharMgr.character[p.owner].loc.Y);
											c.update.airJuggleFrame = 1.0f;
											CharMgr.character[p.owner].update.airJuggleFrame = 0.0f;
											break;
										// Any other projectile stops a juggling attacker
										// horizontally and clears both juggle frames.
										default:
											if (CharMgr.character[p.owner].update.airJuggleFrame > 0)
												CharMgr.character[p.owner].traj.X = 0;

											c.update.airJuggleFrame = CharMgr.character[p.owner].update.airJuggleFrame = 0;
											break;
									}
									break;
								}
							case (int)ProjectileManager.Kind.POW_RETURN:
							case (int)ProjectileManager.Kind.POW_RETURN_PLAT:
							case (int)ProjectileManager.Kind.ARCS:
                            {
								// Returning and arc particles send the target along their own path
								// at speed 800. A zero vector is left alone because normalizing it
								// would divide by a zero length.
								c.traj = p.traj;
								if (c.traj.X != 0 || c.traj.Y != 0)
								{
                                    c.traj.Normalize();
                                    c.traj *= 800.0f;
								}
								foundLoc = true;
								break;
							}
						}
					}
                }
				else if (p.type == (int)ProjectileManager.Kind.PROJECTILES)
				{
					// Salt tornado hits on a grounded target stagger it only while its block key
					// is held.
					if (p.flags == (int)ProjectileManager.Type.SALT_TORNADO_POIL ||
						p.flags == (int)ProjectileManager.Type.SALT_TORNADO_POIL_FINISH)
					{
						if (c.keys.keyBlock)
							c.anim.SetAnimation("stagger");
					}
				}

                // Refilling poise means the next break needs a full poise's worth of hits again.
                c.poise = c.stats.GetMaxPoise();
                if (!foundLoc && MonsterCatalog.catalog[c.monsterIdx].name != "mummy")
					c.traj.X = (float)(c.face - 0.5) * -800.0f;

                if (c.state == Character.STATE_HOVER)
                {
                    // Hovering targets scale the knockback just set. Example: face 0 gives +400,
                    // and the default 1.5x makes it 600.
                    if (mDef.ai == 17)
                    {
                        c.anim.SetAnimation("hit");
                        c.traj.X = 0;
                    }
                    else if (mDef.ai == 12 ||
							 mDef.ai == 30)
                    {
                        c.traj.X *= 3;
                    }
                    else
                    {
                        c.traj.X *= 1.5f;
                    }
                }

                // Values that are not listed keep the knockback already set.
                int i = HitFunctions.GetBigHit(p);
                switch (i)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
						c.anim.SetAnimation("jhit");
                        if (c.anim.animName != "jhit")
                            c.anim.SetAnimation("jlift");

                        // The launch applies only if jhit or jlift took. Case 8 drives the target
                        // along positive Y with jfall, while the other cases use negative Y.
                        // Example: case 2 with face 1 gives (-1600, -800).
                        if ((c.anim.animName == "jhit" || c.anim.animName == "jlift") && MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].name != "mummy")
                        {
                            switch (i)
                            {
								case 8:
                                	c.anim.SetAnimation("jfall");
									c.traj.Y = 2000;
		                            c.traj.X = 0;
									break;
								case 3:
		                            c.traj.Y = -800;
		                            c.traj.X = (float)(c.face - 0.5) * -2400.0f;
									break;
								case 9:
		                            c.traj.Y = -450;
		                            c.traj.X = (float)(c.face - 0.5) * -2400.0f;
		                            c.anim.SetAnimation("jspin");
									break;
								case 2:
		                            c.traj.Y = -800;
		                            c.traj.X = (float)(c.face - 0.5) * -3200.0f;
									break;
								case 1:
		                            c.traj.Y = -1400;
		                            c.traj.X = (float)(c.face - 0.5) * -1200.0f;
									break;
								case 6:
		                            c.traj.Y = -950;
		                            c.traj.X = (float)(c.face - 0.5) * -100.0f;
									break;
								case 7:
		                            c.traj.Y = -1550;
		                            c.traj.X = (float)(c.face - 0.5) * -100.0f;
			                        break;
                            }
							c.state = Character.STATE_AIR;
						}
                        break;
                    case 4:
						// Mummies ignore case 4 entirely, including its push.
						if( MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].name == "mummy")
							break;

                        c.traj.X = (float)(c.face - 0.5) * -1200.0f;
						
                        // The launch here applies only for an owned particle whose owner's
                        // equipment is not active.
                        if( p.owner > -1 && !CharMgr.character[p.owner].equipment.active) {
                        	c.anim.SetAnimation("jhit");

	                        if (c.anim.animName == "jhit")
	                        {
	                            c.state = Character.STATE_AIR;
	                            c.traj.Y = -700;
	                            c.traj.X = (float)(c.face - 0.5) * -2000.0f;
	                        }
						}
						break;
                    case 5:
					case 10:
						c.traj.X = (float)(c.face - 0.5) * -1200.0f;
							
						// Without an owner only the horizontal push applies. oldState keeps the
						// state from before the launch, because case 10 reads it after the launch.
						if( p.owner > -1) {
							int oldState = c.state;
							
							// The active-equipment branch launches flatter (Y -100) than the other
							// branch (Y -200). Both push 2000 units, with the sign set by face.
							if( CharMgr.character[p.owner].equipment.active) {
								c.anim.SetAnimation("jhit");

								if (c.anim.animName != "jhit")
									c.anim.SetAnimation("jlift");

								if (c.anim.animName == "jhit" || c.anim.animName == "jlift")
								{
									c.state = Character.STATE_AIR;
									c.traj.Y = -100;
									c.traj.X = (float)(c.face - 0.5) * -4000.0f;
								}
							}
							else {
								c.anim.SetAnimation("jhit");
							
								if (c.anim.animName != "jhit")
									c.anim.SetAnimation("jlift");

								if (c.anim.animName == "jhit" || c.anim.animName == "jlift")
								{
									c.state = Character.STATE_AIR;
									c.traj.Y = -200;
									c.traj.X = (float)(c.face - 0.5) * -4000.0f;
								}
							}
							
							// Case 10 removes the lift. A target that was already airborne is
							// instead stopped horizontally and popped to Y -500.
							if( i == 10 ) {
								c.traj.Y = 0;
								if( oldState == Character.STATE_AIR ) {
									c.traj.X = 0;
									c.traj.Y = -500;
								}
							}
						}
						
						break;
				}
            }
			else if( c.state != Character.STATE_HOVER && MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].name != "mummy")
				c.traj.X = (float)(1 - pFace - 0.5) * -100.0f;

			return hit;
		}

		/// <summary>
		/// Sets up grabs where the struck character c seizes the particle's owner. This happens
		/// only for projectile particles that hit a character whose catalog entry uses the GRIM
		/// definition.
		/// </summary>
		public static void DoMonsterGrabs( Particle p, Character c ) {
			if (p.type == (int)ProjectileManager.Kind.PROJECTILES)
             {
                if (MonsterCatalog.catalog[c.monsterIdx].defIdx == MonsterDef.GRIM)
                {
					// GRIM_DEVOUR and SALT_DEVOUR start only while c is on the ground, while
					// GRIM_DEVOUR_ALT starts in any state.
					bool foundDevourMove = false;
					
                    switch (p.flags)
                    {
                        case (int)ProjectileManager.Type.GRIM_DEVOUR:
							if( c.state == Character.STATE_GROUND )
								foundDevourMove = true;
                            break;
                        case (int)ProjectileManager.Type.GRIM_DEVOUR_ALT:
                            foundDevourMove = true;
                            break;
						case (int)ProjectileManager.Type.SALT_DEVOUR:
							if( c.state == Character.STATE_GROUND )
								foundDevourMove = true;
							break;
                    }

                    if (foundDevourMove)
                    {
                        switch(p.flags)
                        {
							case (int)ProjectileManager.Type.GRIM_DEVOUR: 
								// Both links are written together, so each side can find the
								// other. Player-controlled grabbers also get a camera zoom bump.
								c.grabbing = p.owner;
								CharMgr.character[p.owner].grabbedBy = c.ID;
								if (c.playerIdx > -1)
								{
									Player player = c.GetPlayer();
									if (player != null)
										player.camMgr.ZoomBump(1.0f);
								}
								
                                // c snaps onto the owner's position.
                                c.loc = CharMgr.character[p.owner].loc;
                                CharMgr.character[p.owner].anim.SetAnimation("devour");
							break;
                            case (int)ProjectileManager.Type.GRIM_DEVOUR_ALT:
							{
								c.grabbing = p.owner;
								CharMgr.character[p.owner].grabbedBy = c.ID;
								if (c.playerIdx > -1)
								{
									Player player = c.GetPlayer();
									if (player != null)
										player.camMgr.ZoomBump(1.0f);
								}

								Sound.Play3DSound("hit", c.loc);
								Sound.Play3DSound("chunk", c.loc);
								
                                Vector2 loc = CharMgr.character[p.owner].loc;
								
                                // Truncated X values are compared. If the wall-adjusted X differs,
                                // c moves to the adjusted point; otherwise it moves to the owner's
                                // exact location.
                                Vector2 locAdj = CharCols.GetWallAdjustedLoc(c, c.loc, loc);

								if ((int)locAdj.X != (int)loc.X)
                                    c.loc = locAdj;
                                else
                                    c.loc = CharMgr.character[p.owner].loc;

                                // An airborne owner rising or falling slowly is given a downward
                                // speed of at least 100.
                                if (CharMgr.character[p.owner].state == Character.STATE_AIR && CharMgr.character[p.owner].traj.Y < 100)
                                    CharMgr.character[p.owner].traj.Y = 100;

                                CharMgr.character[p.owner].anim.SetAnimation("eat");
							}
							break;
							
							case (int)ProjectileManager.Type.SALT_DEVOUR: 
							{
								c.grabbing = p.owner;
								CharMgr.character[p.owner].grabbedBy = c.ID;
								if (c.playerIdx > -1)
								{
									Player player = c.GetPlayer();
									if (player != null)
										player.camMgr.ZoomBump(1.0f);
								}

								// Here the owner is pulled onto c instead, grounded, and its
								// horizontal speed is quartered.
								CharMgr.character[p.owner].loc = c.loc;
								CharMgr.character[p.owner].state = Character.STATE_GROUND;
								CharMgr.character[p.owner].traj.X *= 0.25f;
								Sound.Play3DSound("hit", c.loc);
								Sound.Play3DSound("chunk", c.loc);
								CharMgr.character[p.owner].anim.SetAnimation("slime");
							}
							break;
                        }
                    }
                }
			}
		}
    }
}
