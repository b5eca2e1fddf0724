/*
 * Drives several owner-bound magic effects from one particle class, with behaviour chosen by
 * p.flags. Init sets a per-flag starting frame, Update runs the per-flag behaviour after
 * base.Update, and Draw renders the flags that have a visible body. Update finds events by
 * comparing frame before and after base.Update, so each spawn, sound or hit fires once per
 * boundary crossed rather than once per call. New bolts and markers are added through
 * ParticleManager, and the returned index is used into particleList[5] to adjust the new particle.
 * GetCloseTarg is shared by the casting flags to pick the owner's nearest valid enemy.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.texturesheet;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.magic
{
    class AuraFarm : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;

			// Default for flags without a case here, such as 9 and 10; flag 10's opening sound in
			// Update depends on this exact value.
			p.frame = 0.5f;

			switch(p.flags)
			{
				case 32: p.frame = 10; break;
				case 22: p.frame = 10; break;
				case 23: 
					// Echo spirits start at 60, halved to 30 in enhanced mode.
					p.frame = 60;
					if(GameModeMgr.IsGameEnhanced())
						p.frame = 30;
					break;
				case 24: p.frame = 10; break;
				case 25: 
					p.frame = 30;
					break;
				case 43: p.frame = 10; break;
				case 45: 
					p.frame = 60;
					if(GameModeMgr.IsGameEnhanced())
						p.frame = 30;
					// aux is the radiance state read by Update (0 idle, 1 striking); face is
					// copied from the owner so the first orbit point is on the correct side.
					p.aux = 0;
					if(owner > -1)
						p.face = CharMgr.character[p.owner].face;
					break;
			}

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p, float frameTime)
		{
			// Kept to detect boundaries frame crosses during this update; the crossing tests below
			// read frame as falling over time.
			float prevFrame = p.frame;
			
			base.Update(p, frameTime);
			
			// Nothing below runs once base.Update has left the particle not existing.
			if(!p.exists)
				return;
				
			switch(p.flags)
			{
				case 9://sky bolts
				case 10:
					// Sky bolt and magic spreads stay on the floor: Y is snapped to the ground
					// found from a point 32 above the current location.
					p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0, -32));
					break;
			}

			switch(p.flags)
			{
				case 23://echo spirits
				{
					if(p.owner > -1)
					{
						Character own = CharMgr.character[p.owner];

						// Orbit point beside the owner: (0.5 - face) * 180 gives +90 for face 0
						// and -90 for face 1, Y - 180, plus a wobble of radius 30 whose cos and
						// sin run at different rates.
						Vector2 orbitLoc = own.loc + new Vector2((0.5f - own.face) * 180, -180) + new Vector2((float)Math.Cos(p.frame * 4), (float)Math.Sin(p.frame * 5)) * 30;
						
						// Eases toward the orbit point by frameTime * 10 of the gap each update
						// instead of snapping, so the spirit trails the owner.
						p.loc += (orbitLoc - p.loc) * frameTime * 10;
						
						// Fires once per 1/60 of frame crossed; e.g. going from 1.00 to 0.98
						// changes 60 to 58 yet still spawns just one trail particle.
						if((int)(p.frame * 60) != (int)(prevFrame * 60))
						{
							ParticleManager.AddAdditiveParticle(28, p.loc, new Vector2(), Rand.GetRandomFloat(0.1f, 0.3f), 0, p.flags, p.owner);
						}
						
						// A bolt is tried each time frame crosses an even value, only between 2
						// and 59, so the first and last moments of the 60-unit life never cast.
						if((int)(p.frame / 2) != (int)(prevFrame / 2) && p.frame < 59 && p.frame > 2)//cast
						{
							int targIdx = GetCloseTarg(800, own);
							
							if(targIdx > -1)
							{
								// Direction to the target's center becomes an angle and is rebuilt
								// as a unit vector times 800, giving the bolt a fixed speed
								// whatever the distance.
								Vector2 targLook = CharMgr.character[targIdx].rects.GetCenter() - p.loc;
								float angl = Trig.GetAngle(targLook, new Vector2());

								targLook = new Vector2((float)Math.Cos(angl), (float)Math.Sin(angl)) * 800;

								int newIdx = ParticleManager.AddAdditiveParticle(24, p.loc, targLook, 0, 0, 1, p.owner);

								// The new bolt is flagged grounded only when the add returned a
								// valid index.
								if(newIdx > -1)
									ParticleManager.particleList[5].particle[newIdx].grounded = true;

								ProjectTower.audio.Sound.Play3DSound("zexplode", p.loc, 0);
							}
						}
						
						// When the owner dies, frame is forced to -1 and the rest of the update is
						// skipped.
						if(own.hp <= 0)
						{
							p.frame = -1;
							return;
						}
					}
					break;
				}
				case 25://mech spirits
				{
					if(p.owner > -1)
					{
						Character own = CharMgr.character[p.owner];

						float freq = 2;
						if(GameModeMgr.IsGameEnhanced())
							freq = 2;
						
						// Cast test on each crossing of a multiple of freq, kept inside the
						// 30-unit life.
						if((int)(p.frame / freq) != (int)(prevFrame / freq) && p.frame < 29 && p.frame > freq)//cast
						{
							float targRange = 800f;
							// Enhanced mode widens the search from 800 to 1100.
							if(GameModeMgr.IsGameEnhanced())
								targRange = 1100f;

							int targIdx = GetCloseTarg(targRange, own);
							
							if(targIdx > -1)
							{
								// Bolts leave from the same wobbling point Draw uses for this
								// spirit's orb, 90 above p.loc with an 8 by 10 wobble.
								Vector2 orbitLoc = p.loc + new Vector2(0, -90) + new Vector2((float)Math.Cos(p.frame * 4), (float)Math.Sin(p.frame * 6)) * new Vector2(8, 10);
								
								Vector2 targLook = CharMgr.character[targIdx].rects.GetCenter() - orbitLoc;
								float angl = Trig.GetAngle(targLook, new Vector2());

								targLook = new Vector2((float)Math.Cos(angl), (float)Math.Sin(angl)) * 400;

								int newIdx = ParticleManager.AddAdditiveParticle(24, orbitLoc, targLook, 0, 0, 7, p.owner);

								if(newIdx > -1)
									ParticleManager.particleList[5].particle[newIdx].grounded = true;

								ProjectTower.audio.Sound.Play3DSound("flame", p.loc, 0);
							}
						}
					}
					break;
				}
                case 45://radiance
                    {
                        if(p.owner > -1)
                        {
                            Character own = CharMgr.character[p.owner];

                            // Size before this update, so the sound below plays once as size falls
                            // through 0.8.
                            float lerpThing = p.size;
                            
                            // aux is a two-state machine: 0 follows the owner and waits for an
                            // attack input, 1 runs a strike timed by size.
                            switch(p.aux)
                            {
                                case 0:
                                    p.face = own.face;
                                    if(own.keys.keyAttack || own.keys.keyStrong)
                                    {
                                        bool offensive = false;

                                        // Only owners with a player index can be blocked by
                                        // CheckingInv; for others offensive stays false and any
                                        // attack key starts the strike.
                                        if(own.playerIdx > -1)
                                            offensive = own.GetPlayer().CheckingInv();

                                        if(!offensive)
                                        {
                                            p.aux = 1;
                                            // size doubles as the strike timer, counting down from
                                            // 1.5, or 1.125 in enhanced mode, which shortens the
                                            // rise phase.
                                            p.size = 1.5f;

                                            if(GameModeMgr.IsGameEnhanced())
                                                p.size = 1.125f;
                                        }
                                    }
                                    break;
                                case 1:
                                    // Counts down with the global Game1.frameTime, not this
                                    // method's frameTime; at 0.2 or below the strike ends and the
                                    // state returns to 0.
                                    p.size -= Game1.frameTime;
                                    
                                    if(p.size <= 0.2f)
                                        p.aux = 0;

                                    if(lerpThing > 0.8f && p.size <= 0.8f)
                                    {
                                        ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc, 0);
                                    }
                                    break;
                                // Any other aux value is reset to idle.
                                default: p.aux = 0; break;
                            }

						    // Idle pose: 90 beside the owner on the side set by p.face and 100 up,
						    // with a wobble of radius 20; rotLoc tilts by face and sways with cos.
						    Vector2 orbitLoc = own.loc + new Vector2((0.5f - p.face) * 180, -100) + new Vector2((float)Math.Cos(p.frame * 2), (float)Math.Sin(p.frame * 3)) * 20;
						    float rotLoc = (p.face - 0.5f) * (-0.5f) + (float)Math.Cos(p.frame * 3) * 0.25f;

							float lerpValue = 5;

							if(p.aux == 1)
							{
								// Strike pose: 300 ahead of the owner in the facing direction and
								// 40 up, turned ±1.7π.
								Vector2 newLoc = own.loc + new Vector2(300 * (p.face == 1 ? 1 : -1), -40);
								float newRot = (p.face == 1) ? (float)Math.PI * 1.7f : (float)Math.PI * -1.7f;

								float perc = 0;
								
								// Phases by remaining size: above 0.9 the orbit point rises,
								// reaching 180 at 0.9; 0.9 to 0.8 blends toward the strike pose;
								// 0.8 to 0.6 holds it; 0.6 to 0.1 blends back.
								if(p.size > 0.9f)
								{
									orbitLoc.Y -= (1.5f - p.size) * 300;
								}
								else if(p.size > 0.8f)
								{
									// E.g. size 0.85 gives perc 0.5 and lerpValue 6, so the easing
									// sharpens from 1 to 11 as the blade swings in.
									perc = (0.9f - p.size) * 10;
									
									lerpValue = 1 + perc * 10;
								}
								else if(p.size > 0.6f)
								{
									perc = 1;
									
									lerpValue = 10;
								}
								else if(p.size > 0.1f)
								{
									// perc runs from 1 at size 0.6 down to 0 at 0.1.
									perc = (p.size - 0.1f) * 2;

									// Both angles are wrapped into -π..π before the blend back, so
									// 1.7π becomes -0.3π and the blade returns without a full
									// extra turn.
									while(newRot > Math.PI)
										newRot -= (float)Math.PI * 2;

									while(newRot < -Math.PI)
										newRot += (float)Math.PI * 2;
										
									while(p.rotation > Math.PI)
										p.rotation -= (float)Math.PI * 2;

									while(p.rotation < -Math.PI)
										p.rotation += (float)Math.PI * 2;
								}
								else
								{
									perc = 0;
								}

								// perc 0 keeps the idle values and 1 replaces them with the strike
								// values.
								orbitLoc += (newLoc - orbitLoc) * perc;
								rotLoc += (newRot - rotLoc) * perc;
							}

							p.loc += (orbitLoc - p.loc) * frameTime * lerpValue;
							p.rotation += (rotLoc - p.rotation) * frameTime * lerpValue;

							if((int)(p.frame * 60) != (int)(prevFrame * 60))
							{
								// One spark per 1/60 crossing, ten while the strike is held
								// between sizes 0.6 and 0.9.
								int numParts = 1;

								if(p.aux == 1 && p.size > 0.6f && p.size < 0.9f)
									numParts = 10;

								for(int i = 0; i < numParts; i++)
								{
									// Sparks are scattered at -10 to 100 along the axis
									// perpendicular to the blade's rotation.
									ParticleManager.AddAdditiveParticle(41, p.loc + new Vector2((float)Math.Cos(p.rotation + Math.PI / 2), (float)Math.Sin(p.rotation + Math.PI / 2)) * Rand.GetRandomFloat(-10f, 100f), new Vector2(), 1f, 0, 5, p.owner);
								}
							}

							// Hits are tested once per 1/30 of frame crossed, only in that same
							// strike window.
							if(p.aux == 1 && p.size > 0.6f && p.size < 0.9f && (int)(p.frame * 30) != (int)(prevFrame * 30))
								HitManager.CheckHit(p);
                        }
						
						break;
                    }
				case 24://alt cast
				{
					if(p.owner > -1)
					{
						Character own = CharMgr.character[p.owner];
						
						// Default look point is an orbit beside the owner with a wider wobble of
						// 80; a found target's center replaces it.
						Vector2 targLook = own.loc + new Vector2((0.5f - own.face) * 180, -180) + new Vector2((float)Math.Cos(p.frame * 4), (float)Math.Sin(p.frame * 5)) * 80;
						
						if((int)(p.frame * 60) != (int)(prevFrame * 60))
						{
							ParticleManager.AddAdditiveParticle(42, p.loc, 
								Rand.GetRandomVec2(-10, 10, -10, 10), 
								Rand.GetRandomFloat(0.2f, 0.6f), 0, -1, -1);
						}

						int targIdx = -1;

						// Targeting runs only once frame is under 9, searching up to 1200 from the
						// owner.
						if(p.frame < 9)
						{
							targIdx = GetCloseTarg(1200, own);

							if(targIdx > -1)
							{
								targLook = CharMgr.character[targIdx].rects.GetCenter();
							
								// Under 8, each whole-number crossing fires a bolt at a tenth of
								// this particle's trajectory, and each successful fire lowers
								// frame by 1.25 more; e.g. 7.01 to 6.99 fires and leaves 5.74.
								if(p.frame < 8 && (int)p.frame != (int)prevFrame)
								{
									int newIdx = ParticleManager.AddAdditiveParticle(24, p.loc, p.traj * 0.1f, 0, 0, 19, p.owner);

									if(newIdx > -1)
									{
										ParticleManager.particleList[5].particle[newIdx].grounded = true;
										// The new bolt starts at frame 0.1.
										ParticleManager.particleList[5].particle[newIdx].frame = 0.1f;

										p.frame -= 1.25f;
									}
								}
							}
						}
						
						// Moves 2 * frameTime of the gap toward the look point each update.
						p.loc += (targLook - p.loc) * frameTime * 2;
					}
					break;
				}
				case 43://knightly arch-duke spread
				{
					// Runs on the first crossing below 10, which is the first update since Init
					// sets 10: this owner's type-105 markers with flag 43 in particleList[5] are
					// removed, then five fresh ones spawn, each with its index in aux, so an owner
					// keeps one set.
					if(prevFrame >= 10 && p.frame < 10)
					{
						for(int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
						{
							Particle part = ParticleManager.particleList[5].particle[i];

							if(part.exists && part.type == 105 && part.flags == 43 && part.owner == p.owner)
								part.exists = false;
						}

						for(int i = 0; i < 5; i++)
						{
							int newIdx = ParticleManager.AddAdditiveParticle(105, p.loc, new Vector2(), 0, 0, p.flags, p.owner);

							if(newIdx > -1)
								ParticleManager.particleList[5].particle[newIdx].aux = i;
						}
					}

					if(CharMgr.character[p.owner].hp <= 0)
					{
						p.frame = -1;
						return;
					}

					break;
				}
				case 32://archduke spread
				{
					// Same replace-and-respawn as flag 43, with four markers.
					if(prevFrame >= 10 && p.frame < 10)
					{
						for(int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
						{
							Particle part = ParticleManager.particleList[5].particle[i];

							if(part.exists && part.type == 105 && part.flags == 32 && part.owner == p.owner)
								part.exists = false;
						}

						for(int i = 0; i < 4; i++)
						{
							int newIdx = ParticleManager.AddAdditiveParticle(105, p.loc, new Vector2(), 0, 0, p.flags, p.owner);

							if(newIdx > -1)
								ParticleManager.particleList[5].particle[newIdx].aux = i;
						}
					}

					if(CharMgr.character[p.owner].hp <= 0)
					{
						p.frame = -1;
						return;
					}

					break;
				}
				case 22://demonlord spread
				{
					// Same replace-and-respawn, four markers tagged with flag 22.
					if(prevFrame >= 10 && p.frame < 10)
					{
						for(int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
						{
							Particle part = ParticleManager.particleList[5].particle[i];

							if(part.exists && part.type == 105 && part.flags == 22 && part.owner == p.owner)
								part.exists = false;
						}

						for(int i = 0; i < 4; i++)
						{
							int newIdx = ParticleManager.AddAdditiveParticle(105, p.loc, new Vector2(), 0, 0, p.flags, p.owner);

							if(newIdx > -1)
								ParticleManager.particleList[5].particle[newIdx].aux = i;
						}
					}

					if(CharMgr.character[p.owner].hp <= 0)
					{
						p.frame = -1;
						return;
					}

					break;
				}
				case 9://sky bolt spread
				{
					// Every 1/20 of frame crossed, a marker lands within 180 sideways of the
					// spread, with Y snapped to the ground.
					if((int)(p.frame * 20) != (int)(prevFrame * 20))
					{
						Vector2 spawnLoc = p.loc + new Vector2(Rand.GetRandomFloat(-180, 180), 0);
						spawnLoc.Y = CharCols.GetGround(spawnLoc);

						ParticleManager.AddAdditiveParticle(105, spawnLoc, new Vector2(), 0, 0, p.flags, p.owner);
					}
					break;
				}
				case 10://magic spread
				{
					// Init stores exactly 0.5, so this matches on the first update and the sound
					// plays then.
					if(prevFrame == 0.5f)
						ProjectTower.audio.Sound.Play3DSound("rainthunder", p.loc, 0);

					if((int)(p.frame * 20) != (int)(prevFrame * 20))
					{
						// Markers appear within 80 sideways and 300 to 500 above.
						ParticleManager.AddAdditiveParticle(105, p.loc + Rand.GetRandomVec2(-80, 80, -500, -300), new Vector2(), 0, 0, p.flags, p.owner);
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns the index of the nearest character that exists, is alive, is not the owner by
		/// ID, is aggroed or a player, is not of monster type 2 to 6 and is not on the owner's
		/// team, or -1. Distance is |dx| + |dy| from the owner's loc to the target's rect center;
		/// the nearest is picked first and only then checked against maxDist, e.g. dx 300 and dy
		/// 400 give 700, which passes 800.
		/// </summary>
		int GetCloseTarg(float maxDist, Character sOwner)
		{
			float targDist = -1;
			int targIdx = -1;

			for(int i = 0; i < CharMgr.character.Length; i++)
			{
				Character targ = CharMgr.character[i];

				if(!targ.exists || targ.hp <= 0 || targ.ID == sOwner.ID)
					continue;

				if(!targ.aggrod && targ.playerIdx <= -1)
					continue;

				int mType = MonsterEdit.monsters.MonsterCatalog.catalog[targ.monsterIdx].type;

				if(mType == 2 || mType == 3 || mType == 4 || mType == 5 || mType == 6)
					continue;

				if(ProjectTower.hit.HitTeam.GetSameTeam(targ, sOwner))
					continue;

				Vector2 targDir = targ.rects.GetCenter() - sOwner.loc;
				float totDist = Math.Abs(targDir.X) + Math.Abs(targDir.Y);

				if(totDist < targDist || targIdx == -1)
				{
					targIdx = i;
					targDist = totDist;
				}
			}

			// With no candidate, targDist stays -1 and the -1 index is returned either way.
			if(targDist < maxDist)
				return targIdx;

			return -1;
		}

		public override void Draw(Particle p, float brite)
		{
			switch(p.flags)
			{
				case 24://alt cast
				{
					// Fades in while frame goes from 10 to 9.5 and out below 0.5; e.g. frame 9.75
					// gives alpha 0.5.
					float alpha = p.frame * 2;
					if(alpha > 1)
						alpha = 1;
					if(p.frame > 9.5f)
						alpha = (10 - p.frame) * 2;

					for(int i = 0; i < 6; i++)
					{
						for(int j = 0; j < 2; j++)
						{
							float tot = p.frame * 16;

							// Twelve sprites: six rings mirrored at ±10·i, each bobbing on a sine
							// of amplitude 2 + 5·i.
							Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2((j - 0.5f) * i * 20, (float)Math.Sin(tot + i * 0.5f) * (2 + i * 5)), 0);

							Textures.tex[ParticleManager.spritesTexIdx].Draw(
								screenLoc,
								0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (10 - i) / 15, (i - 0.5f) * p.frame * 0.5f, 1, 1, 1, alpha * 0.5f / 4);
							Textures.tex[ParticleManager.spritesTexIdx].Draw(
								screenLoc,
								(i + j) % 3 + 56, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * ((8f - i) / 15) * Rand.GetRandomFloat(0.9f, 1.1f), Rand.GetRandomFloat(0, (float)Math.PI * 2), 1, 1, 1, Rand.GetRandomFloat(0, 1) * alpha);

							// About one sprite in ten throws an ember, its screen position
							// converted back to world space for the new particle.
							if(Rand.CoinToss(0.1f))
							{
								Vector2 realLoc = MapEdit.ScrollManager.GetRealLoc(screenLoc, 1);
								ParticleManager.AddAdditiveParticle(28, realLoc, 
									Rand.GetRandomVec2(-1f, 1f, -50f, 10f), 
									Rand.GetRandomFloat(0, 0.45f), 0, -1, -1);
							}
						}
					}
					break;
				}
				case 25://mech spirits
				{
					float alpha = p.frame * 2;
					if(alpha > 1)
						alpha = 1;
					if(p.frame > 29.5f)
						alpha = (30 - p.frame) * 2;

					// Pass 0 is drawn in an alpha-blend batch, then the batch is switched back to
					// additive for pass 1 and the rest; pass 1 runs π out of phase.
					for(int i = 0; i < 2; i++)
					{
						if(i == 0)
						{
							SpriteTools.End();
							SpriteTools.BeginAlpha();
						}

						for(int j = 0; j < 10; j++)
						{
							float tot = p.frame * 6 + i * (float)Math.PI;

							Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(tot + j * 0.5f) * (j * 1.5f + 8), (float)Math.Cos(tot + j * 0.5f) * j - j * 10 - 10), 0);

							Textures.tex[ParticleManager.spritesTexIdx].Draw(
								screenLoc,
								(j + i) % 4 + 5, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (15 - j) / 30, (j - 0.5f) * p.frame * 0.5f, 1, 1, 1, (12f - j) / 15 * alpha);
						}

						if(i == 0)
						{
							SpriteTools.End();
							SpriteTools.BeginAdditive();
						}
					}

					for(int j = 0; j < 4; j++)
					{
						// Four ground rings staggered by a quarter: oFrame is the fractional part,
						// so each ring grows and fades as it falls toward 0; at frame 5.3 they sit
						// at 0.3, 0.05, 0.8 and 0.55.
						float oFrame = p.frame - (j * 0.25f);
						oFrame -= (int)oFrame;

						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
							5 + j, new Vector2(1, 0.3f) * MapEdit.ScrollManager.cannedDepth[0] * (1f - oFrame) * 1.8f, 0, 1, 1, 1, oFrame * 2 * alpha);
					}

					// Orb at the same wobbling point Update casts bolts from.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -90) + new Vector2((float)Math.Cos(p.frame * 4), (float)Math.Sin(p.frame * 6)) * new Vector2(8, 10), 0),
						0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, 0, 1, 1, 1, alpha);

					break;
				}
				case 23://echo spirits
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
						0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0], 0, 1, 1, 1, 0.2f);
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
						0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0, 1, 1, 1, 0.2f);

					// Draws sprites 56 and 58, which spin in opposite directions via (i - 57).
					for(int i = 56; i < 59; i += 2)
						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
							i, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, (i - 57) * p.frame * 10, 1, 1, 1, 0.125f);
						
					break;
				}
				case 45://radiance
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
						165, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, p.rotation, 1, 1, 1, 1);

					break;
				}
			}
		}
	}
}
