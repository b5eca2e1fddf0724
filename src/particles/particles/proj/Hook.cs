/*
 * Flies a spinning hook projectile under gravity. On its first hit while aux is 1 it rebounds: X
 * speed reverses at a tenth, Y is reset upward, and aux 0 prevents further hit tests. After
 * base.Update it leaves ember trail particles. Draw layers a normal and an additive sprite plus a
 * tinted glow, then restores the alpha sprite batch at the end.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.audio;
using ProjectTower.texturesheet;
using MapEdit;
using ProjectTower.character;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.proj {
	class Hook : BaseParticle {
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
			// For the same X direction, the spin runs opposite to the Egg and Waterpot throws.
			if (traj.X < 0)
				p.rDir = 2f;
			else
				p.rDir = -2f;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			float oldFrame = p.frame;
			p.traj.Y = p.traj.Y + frameTime * 2500f;


			if (p.aux == 1)
			{
				if (HitManager.CheckHit(p))
				{
					p.aux = 0;

					p.traj.X *= -0.1f;
					p.traj.Y = Rand.GetRandomFloat(-400, -600);
				}
			}

			p.rotation = p.rotation + p.rDir * frameTime * 20f;

			base.Update (p, frameTime);

            if (!p.exists)
                return;

			if ((double)p.frame > 4.900000095367432 && (int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0f, 0, -1);
			// At every 1/30 s boundary, an ember is placed 32 units from the center along the
			// rotation axis, on the side set by travel direction. Draw puts its glow sprite at the
			// same point.
			if ((int)((double)p.frame * 30.0) != (int)((double)oldFrame * 30.0))
			{
				ParticleManager.AddAdditiveParticle(1, p.loc + new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * (p.traj.X > 0f ? 1f : -1f) * -32f, new Vector2(), Rand.GetRandomFloat(0.0f, 0.5f), 0.0f, -1, -1);
			}
		}

		public override void Draw(Particle p, float brite)
		{
			if (p.traj.X < 0)
			{
				Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), 106, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f,
						p.rotation, 1f, 1f, 1f, p.frame * 2f);
				// The batch is ended and restarted as additive so that sprite 107 blends over 106.
				// The glow below is drawn in this additive batch too.
				SpriteTools.End();
				SpriteTools.BeginAdditive();
				Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), 107, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f,
					p.rotation, 1f, 1f, 1f, p.frame * 2f);
			}
			else
			{
				Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 106, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f,
					p.rotation, 1f, 1f, 1f, p.frame * 2f);
				SpriteTools.End();
				SpriteTools.BeginAdditive();
				Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 107, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f,
					p.rotation, 1f, 1f, 1f, p.frame * 2f);
			}

			// Glow alpha is min(frame*2, 1)*0.5. It stays at 0.5 until the final half second, then
			// fades to 0.
			float nextFrame = p.frame * 2f;
			if (nextFrame > 1f)
				nextFrame = 1f;

			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * (p.traj.X > 0f ? 1f : -1f) * -32f, 0), 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0],
				0f, 1f, 0.5f, 0.15f, nextFrame * 0.5f);
			// Restoring an alpha batch keeps particles drawn after this one from being left in
			// additive mode.
			SpriteTools.End();
			SpriteTools.BeginAlpha();
			ProjectTower.map.MapMgr.glowMgr.Add(0, ScrollManager.GetScreenLoc(p.loc, 0), 1f, 1f, 1f, 5f, 0);
			base.Draw (p, brite);
		}
	}
}
