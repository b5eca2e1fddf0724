/*
 * Simulates a thrown dagger whose state is kept in aux. The value 1 means flying, 0 means bounced
 * off terrain or off a hit with flags 94 or 95, and 2 means stuck after any other hit. Init aims
 * the blade along traj and starts frame at 5 as a countdown. Update applies gravity, moves the
 * dagger, counts frame down, and tests terrain and hits only while flying; it then sets rotation
 * and emits trail particles. Draw picks a sprite from flags and fades it with frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.audio;
using ProjectTower.texturesheet;
using MapEdit;
using ProjectTower.character;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.proj {
	class Dagger : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;
			p.frame = 5f;

			p.rotation = (Trig.GetAngle(new Vector2(0, 0), traj));
			p.rDir = traj.X < 0 ? -2f : 2f;

			p.aux = 1;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			// In the stuck state there is no movement or collision. Only the short countdown set
			// at the hit (0.5) runs down before the dagger is removed.
			if (p.aux == 2)
			{
				p.frame -= frameTime;
				if (p.frame <= 0)
				{
					p.exists = false;
					return;
				}
				return;
			}
			float oldFrame = p.frame;
			Vector2 oldLoc = p.loc;

			p.traj.Y += frameTime * (p.aux == 1 ? 2500f : 2500f);
			p.loc = p.loc + p.traj * frameTime;

			p.frame -= frameTime;
			if (p.frame <= 0)
			{
				p.exists = false;
				return;
			}

			if (p.aux == 1)
			{
				// Terrain contact restores the pre-move position and bounces. X speed is
				// multiplied by a factor in [-0.1, 0.01], so it mostly reverses and slows, and Y
				// becomes an upward speed of 300 to 600. Setting aux to 0 stops any further hit or
				// terrain tests.
				if (CharCols.TestCol(p.loc, false, 0f))
				{
					p.aux = 0;
					p.loc = oldLoc;
					p.rDir = -p.rDir;

					p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
					p.traj.Y = Rand.GetRandomFloat(-600, -300);
				}
				else
				{
					if (HitManager.CheckHit(p))
					{
						if (p.flags == 94 || p.flags == 95)
						{
							p.aux = 0;
							p.loc = oldLoc;
							p.rDir = -p.rDir;

							p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
							p.traj.Y = Rand.GetRandomFloat(-600, -300);
						}
						else if (p.aux == 1)
						{ // was flying
							// Sticking freezes rotation at the travel angle, because the aux 2
							// branch at the top returns before rotation is recomputed.
							p.aux = 2;
							p.frame = 0.5f;
							p.rotation = Trig.GetAngle(new Vector2(0, 0), p.traj) - MathHelper.PiOver2;
						}
						else
						{ // was already stuck
							p.loc = oldLoc;
							p.rDir = -p.rDir;

							p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
							p.traj.Y = Rand.GetRandomFloat(-600, -300);
						}
					}
				}
				
			}
			if (p.flags == 94)
			{
				// The spin term is zero at frame 4.75 and 7.5 rad at launch (frame 5), signed by
				// travel direction.
				p.rotation = (p.frame - 4.75f) * 30f * (p.traj.X < 0 ? 1 : -1);
			}
			else
			{
				p.rotation = Trig.GetAngle(new Vector2(0, 0), p.traj) - MathHelper.PiOver2;
				if (p.frame > 4.75f || p.aux == 0)
					p.rotation += (p.frame - 4.75f) * 30f * (p.traj.X < 0 ? 1 : -1);
			}
			// This emits only when frame*60 crosses an integer, about once per 1/60 s of lifetime.
			// For example, frame 4.99 to 4.98 gives 299 vs 298. The puff grows as frame leaves 5
			// and stops after the first 0.1 s.
			if ((double)p.frame > 4.900000095367432 && (int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0f, 0, -1);
			if (p.aux == 1)
			{
				if ((int)((double)p.frame * 30.0) != (int)((double)oldFrame * 30.0))
					ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.1f, 0.2f), 0f, 0, -1);
				if ((int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				{
					switch (p.flags)
					{
						case 63:
							for (int index = 0; index < 2; ++index)
							{
								ParticleManager.AddAdditiveParticle(1, p.loc + p.traj * Rand.GetRandomFloat(0.0f, 0.05f), p.traj * 0.025f + Rand.GetRandomVec2(-10f, 10f, 0.0f, -80f), Rand.GetRandomFloat(0.1f, 0.25f), 0.0f, 0, -1);
							}
							ParticleManager.AddBackSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10f, 100f, -300f, 0.0f), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1f, 1f), 0, 0);
							break;
						case 62:
						case 69:
							for (int index = 0; index < 2; ++index)
							{
								ParticleManager.AddSubtractiveParticle(45, p.loc + p.traj * Rand.GetRandomFloat(-0.01f, 0f), Rand.GetRandomVec2(-10f, 10f, -200f, -10f), Rand.GetRandomFloat(0f, 0.1f), Rand.GetRandomFloat(0f, MathHelper.TwoPi), -1, -1);
							}
							break;
					}
				}
			}
		}

		public override void Draw(Particle p, float brite)
		{
			int subsprite = 76;
			switch (p.flags)
			{
				case 69:
					subsprite = 130;
					break;
				case 61:
					subsprite = 76;
					break;
				case 62:
					subsprite = 77;
					break;
				case 63:
					subsprite = 78;
					break;
				case 94:
				case 95:
					subsprite = 163;
					break;
			}

			// The sprite is flipped when moving left. Alpha is frame*2, so it only fades in the
			// last half second, such as during the 0.5 s stuck countdown.
			if (p.traj.X < 0)
				Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), subsprite, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f,
					p.rotation, 1f, 1f, 1f, p.frame * 2f);
			else
				Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), subsprite, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f,
					p.rotation, 1f, 1f, 1f, p.frame * 2f);

			base.Draw (p, brite);
		}
	}
}
