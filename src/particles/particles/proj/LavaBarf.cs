/*
 * Throws a lava blob under gravity that bursts into particle type 54 when it hits something or,
 * while falling, lands on terrain. flags gets a random value that Draw uses directly as the sprite
 * index. Each update also leaves an additive and a subtractive trail speck.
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
	class LavaBarf : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = Rand.GetRandomInt(5, 9);
			p.owner = owner;
			p.frame = 5f;

			p.rotation = MathHelper.PiOver2;
			p.aux = 1;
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

			// This is captured before base.Update, so the landing burst spawns at the position
			// before this frame's move.
			Vector2 oldLoc = p.loc;

			if (p.aux == 1)
			{
				if (HitManager.CheckHit(p))
				{
					ParticleManager.AddAdditiveParticle(54, oldLoc, p.traj * 0.25f + Rand.GetRandomVec2(-400, 400, -200, 0), 0.5f, 0f, -1, p.owner);
					p.exists = false;
				}
			}

			p.rotation = p.rotation + p.rDir * frameTime * 20f;

			base.Update (p, frameTime);

            if (!p.exists)
                return;

			// Terrain only counts while moving downward (traj.Y > 0), so a blob rising through
			// terrain does not burst.
			if (p.traj.Y > 0 && CharCols.TestCol(p.loc, true, 0f))
			{
				ParticleManager.AddAdditiveParticle(54, oldLoc, p.traj*0.25f + Rand.GetRandomVec2(-400, 400, -200, 0), 0.5f, 0f, -1, p.owner);
				p.exists = false;
			}

			// The launch flash is additive here and rotated to the travel angle.
			if ((double)p.frame > 4.900000095367432 && (int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				ParticleManager.AddAdditiveParticle(7, p.loc, p.traj, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, Trig.GetAngle(p.traj, new Vector2()), 0, -1);
			if ((int)((double)p.frame * 30.0) != (int)((double)oldFrame * 30.0))
			{
				ParticleManager.AddAdditiveParticle(1, p.loc + new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * (p.traj.X > 0f ? 1f : -1f) * -32f, new Vector2(), Rand.GetRandomFloat(0.0f, 0.5f), 0.0f, -1, -1);
				ParticleManager.AddSubtractiveParticle(0, p.loc + new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * (p.traj.X > 0f ? 1f : -1f) * -32f, new Vector2(), Rand.GetRandomFloat(0.0f, 0.5f), 0.0f, -1, -1);
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float mult = 1f;
			// Scale ramps in over the first 0.2 s: frame 4.9 gives mult 0.5, and 4.8 gives 1.
			if (p.frame > 4.8f)
				mult = (5f - p.frame) * 5f;

			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.4f*mult,
				p.rotation, 1f, 1f, 1f, p.frame * 2f);

			// A second copy, stretched to twice the width, is turned to the travel angle rather
			// than the spin.
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(2, 1) * ScrollManager.cannedDepth[0] * 0.4f * mult,
				Trig.GetAngle(p.traj, new Vector2()), 1f, 1f, 1f, p.frame * 2f);

			base.Draw(p, brite);
		}
	}
}
