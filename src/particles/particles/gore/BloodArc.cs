/*
 * Emits a sweeping arc of blood or debris. Init stores a centre, non-negative per-axis radii in
 * traj, a rotation and a mirror flag, and starts frame at 0.12 as a countdown. Each Update lowers
 * frame in several passes. Whenever frame × spawnRate crosses a whole number, it places two points
 * on a rotated ellipse around loc and hands them to ParticleManager as children whose kind,
 * texture, layer and speed depend on face. Faces 5 and 10 also compute a point one step ahead so
 * each child spans the gap, and the arc is removed once frame drops below zero.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;
using ProjectTower.config;
using ProjectTower.texturesheet;
namespace ProjectTower.particles.particles.gore
{
	public class BloodArc : BaseParticle
	{
		/// <summary>
		/// Value of aux that sends children to the AddBack… calls while frame is at least 0.06 and
		/// to the front calls below that, so the second half of the sweep is in front.
		/// </summary>
		public const int AUX_BACK_TO_FRONT=0;

		/// <summary>
		/// Value of aux with the opposite order: front calls while frame is at least 0.06, back
		/// calls once it drops below.
		/// </summary>
		public const int AUX_FRONT_TO_BACK=1;

		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.rotation=rotation;
			p.flags=flags;
			p.traj=traj;
			// Update builds ellipse radii as 100 × each traj component, so the signs are dropped
			// here; flags and rotation set the direction of the sweep instead.
			if (p.traj.X < 0f)
			{
				p.traj.X=- p.traj.X;
			}
			if (p.traj.Y < 0f)
			{
				p.traj.Y=- p.traj.Y;
			}
			// Countdown start; with arcAngle = 0.2 - frame the sweep runs from 0.08 to 0.2 before
			// scaling, about 0.12 × 15.7 ≈ 1.88 radians by the time frame reaches zero.
			p.frame=0.12f;
			p.owner=owner;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle particle, float frameTime)
		{
			// With bloodGore at 1 the arc is removed on its first update without emitting
			// anything.
			if (ConfigMgr.bloodGore == 1)
			{
				particle.frame=0f;
				particle.exists=false;
				return;
			}
			// By default frameTime is spent twice per update, so the 0.12 countdown lasts 0.06
			// frameTime units. Face 5 spends 12 × 0.25 = 3 × frameTime (0.04 units) with emission
			// spacing four times finer. Face 10 spends 1 × frameTime (0.12 units).
			int passes=2;
			float decay=1f;
			float spawnRate=60f;
			if (particle.face == 5)
			{
				passes=12;
				decay=0.25f;
				spawnRate=240f;
			}
			if (particle.face == 10)
			{
				passes=4;
				decay=0.25f;
				spawnRate=240f;
			}
			for (int i=0; i < passes; i++)
			{
				float prevFrame=particle.frame;
				particle.frame -= frameTime * decay;
				// Emits when frame crosses a multiple of 1/spawnRate, at most once per pass even
				// if a pass skips several. At spawnRate 60, a drop from 0.105 to 0.095 turns 6
				// into 5 and emits. The cast truncates toward zero, so a step from a small
				// positive frame to a small negative one yields 0 both times and emits nothing.
				if ((int)(prevFrame * spawnRate) != (int)(particle.frame * spawnRate))
				{
					// Two children per crossing; j == 0 also gates the extra once-per-crossing
					// pieces in faces 3, 4, 6 and 8.
					for (int j=0; j < 2; j++)
					{
						// Maps frame to an angle: flags 1 gives 0.2 - frame and flags 0 gives
						// frame itself, then × 5 × 3.14 plus a ±1.57 offset. At frame 0.12 that is
						// 0.08 × 15.7 + 1.57 ≈ 2.83 for flags 1 and 0.12 × 15.7 - 1.57 ≈ 0.31 for
						// flags 0.
						float arcAngle=0.2f - particle.frame;
						if (particle.flags == 0)
						{
							arcAngle=0.2f - arcAngle;
						}
						arcAngle=arcAngle * 5f * 3.14f;
						arcAngle += ((particle.flags == 1) ? 1.57f : - 1.57f);
						// Faces 5 and 10 skip the jitter, so spawnLoc stays on the same curve as
						// the jitter-free nextLoc they aim at.
						if (particle.face != 5 && particle.face != 10)
						{
							arcAngle += Rand.GetRandomFloat(- 0.05f, 0.05f);
						}
						// Point on an axis-aligned ellipse with radii 100·traj.X and 100·traj.Y.
						// It is then split into angle and length, rotated by rotation (subtracted
						// for flags 1, added otherwise, so the two flags mirror) and rebuilt
						// around loc.
						Vector2 spawnLoc=new Vector2((float)Math.Cos(arcAngle) * 100f * particle.traj.X, (float)Math.Sin(arcAngle) * 100f * particle.traj.Y);
						float spawnAngle=Trig.GetAngle(default(Vector2), spawnLoc);
						float spawnDist=(float)Math.Sqrt(spawnLoc.X * spawnLoc.X + spawnLoc.Y * spawnLoc.Y);
						if (particle.flags == 1)
						{
							spawnAngle -= particle.rotation;
						}
						else
						{
							spawnAngle += particle.rotation;
						}
						spawnLoc=new Vector2((float)Math.Cos(spawnAngle) * spawnDist, (float)Math.Sin(spawnAngle) * spawnDist);
						spawnLoc += particle.loc;
						// Signed base speed for the tangential children below; face 1 scales it
						// down, and faces 2 and 10 draw a wider 180–1220 range instead.
						float speed=Rand.GetRandomFloat(140f, 180f);
						if (particle.flags == 0)
						{
							speed=- speed;
						}
						switch (particle.face)
						{
						// Rebuilds the point the arc reaches after two more steps of frameTime ×
						// decay, using the same transform as spawnLoc, and emits one normal 10
						// child at spawnLoc whose velocity and size equal the gap between the two
						// points.
						case 5:
						{
							float nextArcAngle=0.2f - (particle.frame - frameTime * decay * 2f);
							if (particle.flags == 0)
							{
								nextArcAngle=0.2f - nextArcAngle;
							}
							nextArcAngle=nextArcAngle * 5f * 3.14f;
							nextArcAngle += ((particle.flags == 1) ? 1.57f : - 1.57f);
							Vector2 nextLoc=new Vector2((float)Math.Cos(nextArcAngle) * 100f * particle.traj.X, (float)Math.Sin(nextArcAngle) * 100f * particle.traj.Y);
							float nextAngle=Trig.GetAngle(default(Vector2), nextLoc);
							float nextDist=(float)Math.Sqrt(nextLoc.X * nextLoc.X + nextLoc.Y * nextLoc.Y);
							if (particle.flags == 1)
							{
								nextAngle -= particle.rotation;
							}
							else
							{
								nextAngle += particle.rotation;
							}
							nextLoc=new Vector2((float)Math.Cos(nextAngle) * nextDist, (float)Math.Sin(nextAngle) * nextDist);
							nextLoc += particle.loc;
							float angle=Trig.GetAngle(spawnLoc, nextLoc);
							float dist=Trig.GetDist(spawnLoc, nextLoc);
							// Layer choice at the halfway frame 0.06: aux 0 goes to the front only
							// in the second half, aux 1 only in the first, and any other aux value
							// always takes the back branch.
							if ((particle.aux == 0 && particle.frame < 0.06f) || (particle.aux == 1 && particle.frame >= 0.06f))
							{
								ParticleManager.AddNormalParticle(10, spawnLoc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * dist, dist, angle, 0, particle.owner);
							}
							else
							{
								ParticleManager.AddBackNormalParticle(10, spawnLoc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * dist, dist, angle, 0, particle.owner);
							}
							break;
						}
						case 2:
						{
							// Two additive 8 children per point move along spawnAngle + 1.57,
							// perpendicular to the radius and scaled per axis by traj. Their size,
							// (0.2 - frame) × 5 + 0.2, grows from 0.6 at frame 0.12 to 1.2 at
							// frame 0.
							for (int k=0; k < 2; k++)
							{
								speed=Rand.GetRandomFloat(180f, 1220f);
								if (particle.flags == 0)
								{
									speed=- speed;
								}
								ParticleManager.AddAdditiveParticle(8, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
							}
							break;
						}
						case 10:
						{
							// Same next-point construction as face 5, but the streak child is
							// additive 125, with velocity ten times the gap and a random size up
							// to 0.2 × gap.
							float nextArcAngle=0.2f - (particle.frame - frameTime * decay * 2f);
							if (particle.flags == 0)
							{
								nextArcAngle=0.2f - nextArcAngle;
							}
							nextArcAngle=nextArcAngle * 5f * 3.14f;
							nextArcAngle += ((particle.flags == 1) ? 1.57f : - 1.57f);
							Vector2 nextLoc=new Vector2((float)Math.Cos(nextArcAngle) * 100f * particle.traj.X, (float)Math.Sin(nextArcAngle) * 100f * particle.traj.Y);
							float nextAngle=Trig.GetAngle(default(Vector2), nextLoc);
							float nextDist=(float)Math.Sqrt(nextLoc.X * nextLoc.X + nextLoc.Y * nextLoc.Y);
							if (particle.flags == 1)
							{
								nextAngle -= particle.rotation;
							}
							else
							{
								nextAngle += particle.rotation;
							}
							nextLoc=new Vector2((float)Math.Cos(nextAngle) * nextDist, (float)Math.Sin(nextAngle) * nextDist);
							nextLoc += particle.loc;
							float angle2=Trig.GetAngle(spawnLoc, nextLoc);
							float dist2=Trig.GetDist(spawnLoc, nextLoc);
							if ((particle.aux == 0 && particle.frame < 0.06f) || (particle.aux == 1 && particle.frame >= 0.06f))
							{
								int index=ParticleManager.AddAdditiveParticle(125, spawnLoc, new Vector2((float)Math.Cos(angle2), (float)Math.Sin(angle2)) * dist2 * 10f, Rand.GetRandomFloat(0f, 1f) * dist2 * 0.2f, angle2, 0, particle.owner);
								// A negative index means nothing was added; otherwise the aux 10
								// tag is written into list 5 for the front call and list 2 for the
								// back call.
								if (index > - 1)
								{
									ParticleManager.particleList[5].particle[index].aux=10;
								}
							}
							else
							{
								int index=ParticleManager.AddBackAdditiveParticle(125, spawnLoc, new Vector2((float)Math.Cos(angle2), (float)Math.Sin(angle2)) * dist2 * 10f, Rand.GetRandomFloat(0f, 1f) * dist2 * 0.2f, angle2, 0, particle.owner);
								if (index > - 1)
								{
									ParticleManager.particleList[2].particle[index].aux=10;
								}
							}
							// Each streak also gets a back additive 14 child that moves
							// perpendicular to the radius with a fresh 180–1220 speed.
							speed=Rand.GetRandomFloat(180f, 1220f);
							if (particle.flags == 0)
							{
								speed=- speed;
							}
							ParticleManager.AddBackAdditiveParticle(14, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
							break;
						}
						case 1:
						{
							// Face 1 slows children to 0–50 % of speed. sizeScale is frame × 8 and
							// grows 15 times faster above 0.75, so early drops are largest: frame
							// 0.12 gives 0.96 + 0.21 × 15 = 4.11, while frame 0.05 gives 0.4.
							speed *= Rand.GetRandomFloat(0f, 0.5f);
							float sizeScale=particle.frame * 8f;
							if (sizeScale > 0.75f)
							{
								sizeScale += (sizeScale - 0.75f) * 15f;
							}
							ParticleManager.AddNormalParticle(7, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), ((0.2f - particle.frame) * 5f + 0.2f) * 0.5f * sizeScale, 0f, 0, particle.owner);
							break;
						}
						case 3:
						case 6:
						case 8:
						{
							// Faces 3, 6 and 8 share one emitter and differ only in textures; face
							// 3 keeps these defaults, and refractTex is the same for all three.
							int frontSubTex = 4;
							int normalTex = 13;
							int backSubTex = 6;
							int refractTex = 167;
							switch (particle.face)
							{
							case 6:
								frontSubTex = 88;
								normalTex = 89;
								backSubTex = 90;
								break;
							case 8:
								frontSubTex = 84;
								normalTex = 85;
								backSubTex = 87;
								break;
							}
							if ((particle.aux == 0 && particle.frame < 0.06f) || (particle.aux == 1 && particle.frame >= 0.06f))
							{
								// Front branch: two children at 5× and 3× speed, each a coin toss
								// between subtractive and normal. Once frame is below 0.1, the
								// first child of each crossing also adds a base-speed subtractive
								// piece tagged aux 1 in list 3.
								if (Rand.CoinToss(0.5f))
								{
									ParticleManager.AddSubtractiveParticle(frontSubTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								else
								{
									ParticleManager.AddNormalParticle(normalTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								if (Rand.CoinToss(0.5f))
								{
									ParticleManager.AddSubtractiveParticle(frontSubTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 3f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 3f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								else
								{
									ParticleManager.AddNormalParticle(normalTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 3f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 3f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								if (j == 0 && particle.frame < 0.1f)
								{
									int index=ParticleManager.AddSubtractiveParticle(normalTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
									if (index > - 1)
									{
										ParticleManager.particleList[3].particle[index].aux=1;
									}
								}
							}
							else
							{
								// Back branch follows the front one but uses refract instead of
								// subtractive, and backSubTex for the base-speed piece, which is
								// tagged in list 0.
								if (Rand.CoinToss(0.5f))
								{
									ParticleManager.AddBackRefractParticle(refractTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								else
								{
									ParticleManager.AddBackNormalParticle(normalTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								if (Rand.CoinToss(0.5f))
								{
									ParticleManager.AddBackRefractParticle(refractTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 3f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 3f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								else
								{
									ParticleManager.AddBackNormalParticle(normalTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 3f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 3f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
								}
								if (j == 0 && particle.frame < 0.1f)
								{
									int index=ParticleManager.AddBackSubtractiveParticle(backSubTex, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
									if (index > - 1)
									{
										ParticleManager.particleList[0].particle[index].aux=1;
									}
								}
							}
							break;
						}
						case 7:
						{
							// Face 7 emits one additive 86 child at 5× speed per point, on the
							// layer chosen by aux.
							if ((particle.aux == 0 && particle.frame < 0.06f) || (particle.aux == 1 && particle.frame >= 0.06f))
							{
								ParticleManager.AddAdditiveParticle(86, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
							}
							else
							{
								ParticleManager.AddBackAdditiveParticle(86, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 5f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 5f), (0.2f - particle.frame) * 5f + 0.2f, 0f, 0, particle.owner);
							}
							break;
						}
						case 4:
						{
							// Face 4 emits either a slow, small normal 7 or a fast subtractive 4.
							// Below frame 0.1 it adds a base-speed subtractive 6 on the first
							// child of each crossing, and it never uses the back layers.
							if (Rand.CoinToss(0.5f))
							{
								ParticleManager.AddNormalParticle(7, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 0.2f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 0.2f), ((0.2f - particle.frame) * 5f + 0.2f) * 0.25f, 0f, 0, particle.owner);
							}
							else
							{
								ParticleManager.AddSubtractiveParticle(4, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed * 3f, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed * 3f), ((0.2f - particle.frame) * 5f + 0.2f) * 0.5f, 0f, 0, particle.owner);
							}
							if (j == 0 && particle.frame < 0.1f)
							{
								ParticleManager.AddSubtractiveParticle(6, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), ((0.2f - particle.frame) * 5f + 0.2f) * 0.5f, 0f, 0, particle.owner);
							}
							break;
						}
						// Faces 0 and 9 are identical: one normal 7 at base speed and half size.
						// Any face not listed emits nothing and only counts down.
						case 0:
						{
							ParticleManager.AddNormalParticle(7, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), ((0.2f - particle.frame) * 5f + 0.2f) * 0.5f, 0f, 0, particle.owner);
							break;
						}
						case 9:
						{
							ParticleManager.AddNormalParticle(7, spawnLoc, new Vector2((float)Math.Cos((double)spawnAngle + 1.57) * particle.traj.X * speed, (float)Math.Sin((double)spawnAngle + 1.57) * particle.traj.Y * speed), ((0.2f - particle.frame) * 5f + 0.2f) * 0.5f, 0f, 0, particle.owner);
							break;
						}
						}
					}
				}
			}
			// Passes keep running after frame goes negative within an update, and crossings below
			// -1/spawnRate still emit before removal here.
			if (particle.frame < 0f)
			{
				particle.exists=false;
			}
		}
	}
}
