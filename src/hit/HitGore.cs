/*
 * Produces the sounds and particles for a particle striking a character: impact sounds, blood and
 * gib particles, elemental bursts, a large burst with camera shake, and a weapon gore timer.
 * MakeBloodAndSound picks sounds from the particle's type and, for type 5, its flags, and on most
 * unblocked hits calls MakeBloodSplash. MakeBloodSplash calls MakeElementalSplash and then runs
 * its own particle loop. The elemental bursts read the global HitManager.hVal slots, so those
 * slots must already hold the current hit's values. New particles are adjusted afterwards through
 * the index the ParticleManager add returns, and a negative index is skipped.
 */
using System;

using Microsoft.Xna.Framework;
using MonsterEdit.monsters;

using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.particles;
using ProjectTower.player;

namespace ProjectTower.hit
{
	public class HitGore
	{
		/// <summary>
		/// Plays two impact sounds at the particle and derives a blood direction from its
		/// trajectory. It then emits five rounds of particles, choosing the kinds from the struck
		/// monster's creature value.
		/// </summary>
		public static void MakeBloodSplash(Character c, Particle p) 
		{
			Sound.Play3DSound("chunk", p.loc, 0);
			Sound.Play3DSound("splat", p.loc, 0);
			// The trajectory is scaled per component by a random vector, with X drawn from -5 to 5
			// and Y from the -10 to -20 range. For example, a trajectory of (100, 0) with a draw
			// of (2, -15) gives (200, 0).
			Vector2 bloodTraj = p.traj * Rand.GetRandomVec2(-5f, 5f, -10f, -20f);
			if (p.type == 5 && p.face == 1) 
			{
				bloodTraj *= new Vector2(1f, -1f);
			}
			int count = 5;
			int type = p.type;
			// For these particle types the direction shrinks to a thousandth. The later 1 to 50
			// scaling then barely moves it, so the spread comes almost entirely from the random
			// offset added to each particle.
			switch (type) 
			{
				case 11:
				case 24:
				case 25:
				case 52:
				case 53:
				case 60:
				case 61:
				case 62:
				case 68:
				case 69:
				case 70:
				case 74:
				case 76:
				case 83:
				case 92:
				case 96:
				case 99:
				case 103:
				case 108:
				case 116:
				case 117:
				case 126:
				case 150:
				case 159:
				case 165:
				case 173:
				case 174:
				case 175:
					bloodTraj *= 0.001f;
					break;
			}
			// Forces Y to be zero or negative, so (200, 30) becomes (200, -30).
			if (bloodTraj.Y > 0f) 
			{
				bloodTraj.Y = -bloodTraj.Y;
			}
			// c.monsterIdx must be a valid index into MonsterCatalog.catalog.
			MonsterDef mDef = MonsterCatalog.catalog[c.monsterIdx];
			// Takes X from the character's position and Y from the impact, so the splash sits on
			// the body at the height of the hit.
			Vector2 bloodLoc = new Vector2(c.loc.X, p.loc.Y);
			// The elemental splash runs once per call, before the loop, at the same location.
			HitGore.MakeElementalSplash(c, p, bloodLoc);
			for (int i = 0; i < count; i++) 
			{
				type = mDef.creature;
				switch (type) 
				{
					// Creatures 6, 7 and 8 get only one additive particle per round, with its
					// velocity cut to a tenth, so a splash on them makes five particles in total.
					case 6:
					case 7:
					case 8:
						ParticleManager.AddAdditiveParticle(7, bloodLoc, (bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f)) * 0.1f, Rand.GetRandomFloat(0.015f, 0.45f), 0f, 0, c.ID);
						break;
					default:
						// Default particle kinds; creature 4 swaps in its own set.
						int region = 4;
						int gib0 = 13;
						int stain = 6;
						int stainRefract = 146;
						if (mDef.creature == 4) 
						{
							region = 88;
							gib0 = 89;
							stain = 90;
							stainRefract = 147;
						}
						// Half the time a region particle is emitted. Otherwise creatures other
						// than 4 get a back-refract 148 particle and creature 4 gets its gib
						// particle.
						if (Rand.CoinToss(0.5f)) 
						{
							ParticleManager.AddSubtractiveParticle(region, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, c.ID);
						}
						else if (mDef.creature != 4) 
						{
							ParticleManager.AddBackRefractParticle(148, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.1f, 0.5f), 0f, 0, c.ID);
						}
						else 
						{
							ParticleManager.AddNormalParticle(gib0, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, c.ID);
						}
						int newIdx = -1;
						// The stain is emitted in every round. When the add succeeds, its aux in
						// particleList[3] is set to 1.
						newIdx = ParticleManager.AddSubtractiveParticle(stain, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, c.ID);
						if (newIdx > -1) 
						{
							ParticleManager.particleList[3].particle[newIdx].aux = 1;
						}
						// The refract stain goes randomly into the normal or the subtractive list.
						// Its aux is set to 0 in list 4 or to 1 in list 3, matching the list it
						// went into.
						if (Rand.CoinToss(0.5f)) 
						{
							newIdx = ParticleManager.AddNormalParticle(stainRefract, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.4f, 0.5f), 0f, 0, c.ID);
							if (newIdx > -1) 
							{
								ParticleManager.particleList[4].particle[newIdx].aux = 0;
							}
						}
						else 
						{
							newIdx = ParticleManager.AddSubtractiveParticle(stainRefract, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.4f, 0.5f), 0f, 0, c.ID);
							if (newIdx > -1) 
							{
								ParticleManager.particleList[3].particle[newIdx].aux = 1;
							}
						}
						// This extra back-refract particle means creatures other than 4 get four
						// particles per round, 20 per splash, against 15 for creature 4.
						if (mDef.creature != 4) 
						{
							ParticleManager.AddBackRefractParticle(148, bloodLoc, bloodTraj * Rand.GetRandomFloat(1f, 50f) + Rand.GetRandomVec2(-150f, 150f, -50f, 50f), Rand.GetRandomFloat(0.5f, 0.6f), 0f, 0, c.ID);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Each of hVal slots 8, 5, 2, 3 and 9 that is positive adds its own burst at bloodLoc,
		/// owned by p.owner. Several bursts can fire on one hit.
		/// </summary>
		private static void MakeElementalSplash(Character c, Particle p, Vector2 bloodLoc) 
		{
			if (HitManager.hVal[8] > 0f) 
			{
				for (int ct = 0; ct < 10; ct++) 
				{
					// Draws a random angle; the particle's rotation is set to this same angle so
					// the sprite lines up with its motion.
					float rad = Rand.GetRandomFloat(0f, (float)Math.PI * 2f);
					// Ten particles of kind 32 fly outward in random directions at speeds up to
					// 100.
					int newIdx = ParticleManager.AddAdditiveParticle(32, bloodLoc, new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * Rand.GetRandomFloat(0f, 100f), 0f, 0f, -1, p.owner);
					if (newIdx > -1) 
					{
						ParticleManager.particleList[5].particle[newIdx].rotation = rad;
						ParticleManager.particleList[5].particle[newIdx].frame = Rand.GetRandomFloat(1f, 1.5f);
						ParticleManager.particleList[5].particle[newIdx].size = Rand.GetRandomFloat(0f, 50f);
					}
				}
			}
			if (HitManager.hVal[5] > 0f) 
			{
				for (int q = 0; q < 3; q++) 
				{
					// Three stationary 181 particles with flag 3.
					ParticleManager.AddNormalParticle(181, bloodLoc, default(Vector2), 0f, 0f, 3, p.owner);
				}
			}
			if (HitManager.hVal[2] > 0f) 
			{
				// One centered particle, then five more scattered up to 50 units on each axis.
				for (int fl = 0; fl < 1; fl++) 
				{
					ParticleManager.AddAdditiveParticle(181, bloodLoc, default(Vector2), 0f, 0f, 1, p.owner);
				}
				for (int fl = 0; fl < 5; fl++) 
				{
					int newIdx = ParticleManager.AddAdditiveParticle(181, bloodLoc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f, default(Vector2), 0f, 0f, 1, p.owner);
					if (newIdx > -1) 
					{
						// aux is set to 100 plus the value of Rand.GetRandomInt(5, 9).
						ParticleManager.particleList[5].particle[newIdx].aux = 100 + Rand.GetRandomInt(5, 9);
						// Staggers the start frame by 0.05 per particle: 0, 0.05, 0.1, 0.15 and
						// 0.2.
						ParticleManager.particleList[5].particle[newIdx].frame += (float)fl * 0.05f;
					}
				}
			}
			if (HitManager.hVal[3] > 0f) 
			{
				for (int fl = 0; fl < 2; fl++) 
				{
					ParticleManager.AddAdditiveParticle(181, bloodLoc, default(Vector2), 0f, 0f, 2, p.owner);
				}
			}
			if (HitManager.hVal[9] > 0f) 
			{
				// The switch maps burstType 0 to three particles and 1 or 2 to four.
				int burstType = Rand.GetRandomInt(0, 2);
				int burstParts = 3;
				switch (burstType) 
				{
					case 0:
					{
						burstParts = 3;
						break;
					}
					case 1:
					case 2:
					{
						burstParts = 4;
						break;
					}
				}
				for (int i = 0; i < burstParts; i++) 
				{
					// Spaces the particles evenly on a circle of radius 20. With four particles
					// the angles are 0, π/2, π and 3π/2, giving offsets (20,0), (0,20), (-20,0)
					// and (0,-20).
					float rad = (float)i / (float)burstParts * (float)Math.PI * 2f;
					int newIdx = ParticleManager.AddAdditiveParticle(181, bloodLoc + new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * 20f, default(Vector2), 0f, 0f, 6, p.owner);
					if (newIdx > -1) 
					{
						// Each burst pattern gives every circle position a fixed aux value.
						switch (burstType) 
						{
							case 0:
							{
								switch (i) 
								{
									case 0:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 9;
										break;
									}
									case 1:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 5;
										break;
									}
									case 2:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 8;
										break;
									}
								}
								break;
							}
							case 1:
							{
								switch (i) 
								{
									case 0:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 9;
										break;
									}
									case 1:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 3;
										break;
									}
									case 2:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 10;
										break;
									}
									case 3:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 2;
										break;
									}
								}
								break;
							}	
							case 2:
							{
								switch (i) 
								{
									case 0:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 5;
										break;
									}
									case 1:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 13;
										break;
									}
									case 2:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 3;
										break;
									}
									case 3:
									{
										ParticleManager.particleList[5].particle[newIdx].aux = 6;
										break;
									}
								}
								break;
							}
						}
						// Staggers the start frame by 0.05 for each position around the circle.
						ParticleManager.particleList[5].particle[newIdx].frame += (float)i * 0.05f;
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on the particle type, and for type 5 also on its flags, to pick impact sounds
		/// and decide whether to splash blood. A block or parry suppresses blood in most cases, but
		/// not in every one.
		/// </summary>
		public static void MakeBloodAndSound(Particle p, bool block, bool parry, MonsterDef mDef, Character c, float bladeFac) 
		{
			switch (p.type) 
			{
				case 5:
					switch (p.flags) 
					{
						case 0:
						case 1:
						case 2:
						case 4:
						case 19:
						case 20:
						case 21:
						case 22:
						case 23:
						case 24:
						case 25:
						case 26:
						case 27:
						case 28:
						case 29:
						case 30:
						case 31:
						case 32:
						case 33:
						case 34:
						case 40:
						case 41:
						case 42:
						case 43:
						case 44:
						case 45:
						case 46:
						case 47:
						case 48:
						case 49:
						case 50:
						case 51:
						case 52:
						case 53:
						case 54:
						case 55:
						case 133:
						case 134:
						case 135:
						case 136:
						case 137:
						case 138:
						case 139:
						case 140:
						case 146:
						case 147:
						case 155:
						case 205:
						case 206:
						case 207:
						case 208:
						case 209:
						case 210:
						case 211:
						case 212:
						case 213:
						case 219:
						case 220:
						case 221:
						case 222:
						case 223:
						case 224:
						case 225:
						case 226:
						case 227:
						case 237:
						case 247:
						{
							// speakerCount goes to AddArc. It is 3 by default, 6 for creature 4, 0
							// for creatures 7 and 8, and 9 for creature 6. isCrush is false for
							// creatures 6 to 8, which suppresses the crush sound.
							int speakerCount = 3;
							bool isCrush = true;
							switch (mDef.creature) 
							{
								case 4:
									speakerCount = 6;
									break;
								case 7:
								case 8:
									speakerCount = 0;
									isCrush = false;
									break;
								case 6:
									speakerCount = 9;
									isCrush = false;
									break;
							}
							if (block || parry) 
							{
								speakerCount = 1;
							}
							// A block pushes the attacker 300 units along X, against its facing;
							// when face is 1, traj.X decreases by 300.
							if (block && p.owner > -1) 
							{
								CharMgr.character[p.owner].traj.X += (CharMgr.character[p.owner].face == 1 ? -1f : 1f) * 300f;
							}
							// Only the even flags from 20 to 32 set flute to 1.
							int flute = 0;
							switch (p.flags) 
							{
								case 20:
								case 22:
								case 24:
								case 26:
								case 28:
								case 30:
								case 32:
									flute = 1;
									break;
							}
							// The arc is added before the block check, so blocked and parried hits
							// still show it.
							HitManager.AddArc(p.loc, p.traj * 0.5f, p.rotation, p.owner, speakerCount, flute);
							// Blocked or parried hits end here with the arc and any knockback, but
							// no blood or sound.
							if (block || parry) 
							{
								return;
							}
							HitGore.MakeBloodSplash(c, p);
							// The flags listed below play hammerhit and, where isCrush allows,
							// crush. Other flags need an owner and play hit with crush when
							// bladeFac is 0 and the owner's equipment is active, and slash
							// otherwise. With no owner, no sound is played.
							switch (p.flags) 
							{
								case 31:
								case 32:
								case 33:
								case 34:
								case 52:
								case 53:
								case 54:
								case 55:
								case 134:
								case 139:
								case 140:
								case 211:
								case 212:
								case 247:
									Sound.Play3DSound("hammerhit", p.loc, 0);
									if (isCrush) 
									{
										Sound.Play3DSound("crush", p.loc, 0);
									}
									break;
								default:
									if (p.owner > -1) 
									{
										if (bladeFac == 0f && CharMgr.character[p.owner].equipment.active) 
										{
											Sound.Play3DSound("hit", p.loc, 0);
											if (isCrush) 
											{
												Sound.Play3DSound("crush", p.loc, 0);
											}
										}
										else 
										{
											Sound.Play3DSound("slash", p.loc, 0);
										}
									}
									break;
							}
							break;
						}
						case 17:
						case 18:
						case 36:
						case 56:
						case 63:
						case 64:
						case 67:
						case 68:
						case 69:
						case 70:
						case 71:
						case 72:
						case 75:
						case 86:
						case 113:
						case 123:
						case 124:
						case 125:
						case 126:
						case 127:
						case 128:
						case 141:
						case 153:
						case 164:
						case 180:
						case 187:
						case 230:
							// These flags need a valid owner; without one there is no sound and no
							// blood.
							if (!block && !parry && p.owner > -1) 
							{
								if (bladeFac == 0f && CharMgr.character[p.owner].equipment.active) 
								{
									Sound.Play3DSound("hammerhit", p.loc, 0);
									Sound.Play3DSound("crush", p.loc, 0);
								}
								else 
								{
									Sound.Play3DSound("slash", p.loc, 0);
								}
								HitGore.MakeBloodSplash(c, p);
							}
							break;
						case 189:
						case 190:
						case 218:
							if (!block && !parry) 
							{
								Sound.Play3DSound("hit", p.loc, 0);
								Sound.Play3DSound("crush", p.loc, 0);
								HitGore.MakeBloodSplash(c, p);
							}
							break;
						case 39:
						case 57:
						case 76:
						case 132:
						case 142:
						case 245:
						case 246:
							if (!block && !parry) 
							{
								Sound.Play3DSound("whiphit", p.loc, 0);
								HitGore.MakeBloodSplash(c, p);
							}
							break;
						case 65:
						case 73:
						case 74:
						case 79:
						case 90:
						case 91:
						case 110:
						case 129:
						case 130:
						case 131:
						case 173:
						case 184:
							if (!block && !parry) 
							{
								Sound.Play3DSound("hit", p.loc, 0);
								HitGore.MakeBloodSplash(c, p);
							}
							break;
						case 235:
							if (!block && !parry) 
							{
								Sound.Play3DSound("crunch", p.loc, 0);
								Sound.Play3DSound("bass", p.loc, 0);
							}
							break;
						case 37:
							if (!block && !parry) 
							{
								Sound.Play3DSound("hit", p.loc, 0);
							}
							break;
					}
					break;
				case 11:
				case 117:
					if (!block && !parry) 
					{
						Sound.Play3DSound("arrowhit", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 24:
					if (p.flags == 9 && !block && !parry) 
					{
						Sound.Play3DSound("hit", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 25:
					// Type 25 splashes blood even when blocked or parried, and plays no sound.
					HitGore.MakeBloodSplash(c, p);
					break;
				case 42:
				case 44:
				case 69:
				case 150:
				case 159:
					// The zelem sound plays whether or not the hit was blocked.
					Sound.Play3DSound("zelem", p.loc, 0);
					if (!block && !parry) 
					{
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 49:
				case 161:
					if (!block && !parry) 
					{
						Sound.Play3DSound("slash", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 52:
				case 53:
				case 60:
				case 62:
				case 83:
				case 96:
				case 108:
				case 126:
				case 144:
				case 174:
				case 176:
					if (!block && !parry) 
					{
						Sound.Play3DSound("hit", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 61:
				case 92:
				case 99:
					if (!block && !parry) 
					{
						// Type 61 with flags 94 or 95 plays only the hit sound and returns with no
						// blood.
						if (p.type == 61) 
						{
							if (p.flags == 94 || p.flags == 95) 
							{
								Sound.Play3DSound("hit", p.loc, 0);
								return;
							}
						}
						Sound.Play3DSound("slash", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 68:
					if (!block && !parry) 
					{
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 70:
				case 74:
					// Plays sorchit regardless of block or parry, and never splashes blood.
					Sound.Play3DSound("sorchit", p.loc, 0);
					break;
				case 76:
				case 173:
					if (!block && !parry) 
					{
						Sound.Play3DSound("crush", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 104:
					if (!block && !parry && p.flags == 45) 
					{
						Sound.Play3DSound("slash", p.loc, 0);
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 175:
					if (!block && !parry) 
					{
						HitGore.MakeBloodSplash(c, p);
						// Sets buff 26 to 20 after the splash.
						c.buffs.SetBuff(26, 20f);
					}
					break;
				case 154:
					if (!block && !parry) 
					{
						HitGore.MakeBloodSplash(c, p);
					}
					break;
				case 165:
					if (!block && !parry) 
					{
						// This sound plays at the character's position, not at the particle's.
						Sound.Play3DSound("flametrap", c.loc, 0);
					}
					break;
			}
		}

		/// <summary>
		/// Emits 12 rounds of three particle kinds, 36 particles in all, with each velocity
		/// component up to 800. It then plays three sounds, and always sets a quake at the
		/// location.
		/// </summary>
		public static void MakeBloodsplosion(Vector2 location, Character c, Character other) 
		{
			for (int i = 0; i < 12; i++) 
			{
				ParticleManager.AddSubtractiveParticle(122, location, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 800f, Rand.GetRandomFloat(0.5f, 1f), 0f, 0, -1);
				ParticleManager.AddNormalParticle(122, location, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 800f, Rand.GetRandomFloat(0.5f, 1f), 0f, 1, -1);
				ParticleManager.AddBackRefractParticle(122, location, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 800f, Rand.GetRandomFloat(0.5f, 1f), 0f, 1, -1);
			}
			Sound.Play3DSound("bass", location, 0);
			Sound.Play3DSound("crush", location, 0);
			Sound.Play3DSound("crunch", location, 0);
			// c may be null; the camera only reacts when c maps to a player.
			if (c != null && c.playerIdx > -1) 
			{
				Player p = c.GetPlayer();
				if (p != null) 
				{
					p.camMgr.ZoomBump(3f);
					p.camMgr.scroll.Y += 60f;
					// Shifts the camera 40 units along X, against the character's facing; face 1
					// gives -40.
					p.camMgr.scroll.X += (c.face == 1 ? 1f : -1f) * -40f;
				}
			}
			QuakeManager.SetQuake(0.5f, location);
		}

		/// <summary>
		/// When an unblocked type 5 particle lands on a creature from 0 to 2 and its owner's
		/// equipment is active, the owner's weapon gore is set to 10. A bloodGore setting of 1
		/// skips this entirely.
		/// </summary>
		public static void ApplyWeaponGore(Particle p, MonsterDef mDef, bool hit, bool block, bool parry) 
		{
			if (ConfigMgr.bloodGore == 1) 
			{
				return;
			}
			if (p.owner > -1) 
			{
				if (p.type == 5) 
				{
					if (hit && !block && !parry) 
					{
						int creature = mDef.creature;
						if (creature >= 0 && creature <= 2) 
						{
							if (CharMgr.character[p.owner].equipment.active) 
							{
								CharMgr.character[p.owner].draw.weaponGore = 10f;
							}
						}
					}
				}
			}
		}
	}
}
