/*
 * Throws a water pot that spins under gravity and, after base.Update, shatters on terrain or a
 * hit. It plays a sound, removes itself and sprays 56 particles from its position before this
 * frame's move. The 8 particles of type 65 carry the pot's owner. The 24 of type 137 alternate
 * between back-additive and additive layers, and each is paired with a back-refract particle of
 * type 147.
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
	class Waterpot : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = Rand.GetRandomInt(1, 5);
			p.owner = owner;
			p.frame = 5f;

			p.rotation = MathHelper.PiOver2;
			p.aux = 1;
			if (traj.X < 0)
				p.rDir = -2f;
			else
				p.rDir = 2f;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			float oldFrame = p.frame;
			p.traj.Y = p.traj.Y + frameTime * 2500f;

			Vector2 oldLoc = p.loc;
			p.rotation = p.rotation + p.rDir * frameTime * 20f;

			base.Update (p, frameTime);

            if (!p.exists)
                return;

			// Launch puffs appear during the first 0.1 s, once per 1/60 s boundary crossed.
			if ((double)p.frame > 4.900000095367432 && (int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0f, 0, -1);
			if (CharCols.TestCol(p.loc, false, 0.0f) || HitManager.CheckHit(p))
			{
				Sound.Play3DSound("waterpot", p.loc, 0);
				p.exists = false;
				// Each spray speed keeps a quarter of the pot's X speed plus a random offset from
				// Rand.GetRandomVec2. Its Y is then replaced with an upward 100 to 800.
				Vector2 traj = p.traj;
				for (int i = 0; i < 8; ++i)
				{
					Vector2 randTraj = traj * 0.25f + Rand.GetRandomVec2(-400f, 400f, -200f, 0.0f);
					randTraj.Y = Rand.GetRandomFloat(-800f, -100f);
					ParticleManager.AddNormalParticle(65, oldLoc, randTraj, 0.0f, 0.0f, -1, p.owner);
				}
				for (int i = 0; i < 24; ++i)
				{
					Vector2 randTraj = traj * 0.25f + Rand.GetRandomVec2(-400f, 400f, -200f, 0.0f);
					randTraj.Y = Rand.GetRandomFloat(-800f, -100f);
					// Even i goes to the back layer and odd i to the front, 12 each.
					if (i % 2 == 0)
						ParticleManager.AddBackAdditiveParticle(137, oldLoc, randTraj, Rand.GetRandomFloat(0.25f, 1f), 0, -1, -1);
					else
						ParticleManager.AddAdditiveParticle(137, oldLoc, randTraj, Rand.GetRandomFloat(0.25f, 1f), 0, -1, -1);
					ParticleManager.AddBackRefractParticle(147, oldLoc, randTraj, Rand.GetRandomFloat(0.25f, 1f), 0.0f, -1, -1);
				}
			}
		}

		public override void Draw(Particle p, float brite)
		{
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 91, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f,
				p.rotation, 1f, 1f, 1f, p.frame * 2f);

			base.Draw (p, brite);
		}
	}
}
