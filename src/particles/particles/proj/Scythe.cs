/*
 * Runs a scythe that orbits 60 units above its owner's position, then flies off toward the owner's
 * AI target. aux 1 means orbiting, 0 means flying along traj, and 2 means orbiting around traj
 * used as a fixed center. flags (0 to 3 in the sound switch) sets the orbit phase and when the
 * launch sound plays. frame counts down from 5, and hits are only tested after the first second.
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
	class Scythe : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;
			p.frame = 5f;

			p.rotation = 0f;
			p.aux = 1;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			float oldFrame = p.frame;

			if (p.aux == 0)
				p.loc = p.loc + p.traj * frameTime;

			p.frame -= frameTime;

			if (p.frame <= 0)
			{
				p.exists = false;
				return;
			}

			// The orbit angle falls 3 rad per second of frame and is offset a quarter turn per
			// flags value. The sprite spins six times as fast.
			float thisRot =  p.flags * MathHelper.PiOver2 + p.frame * 3f;

			p.rotation = thisRot*6;
			if (p.frame > 4f)
			{
				// This staggers the sound by 0.1 s per flags value; it plays once, when frame
				// crosses the threshold.
				switch (p.flags)
				{
					case 0:
						if (p.frame < 4.9f && oldFrame >= 4.9f)
							Sound.Play3DSound("swordrune", p.loc, 0);
						break;
					case 1:
						if (p.frame < 4.8f && oldFrame >= 4.8f)
							Sound.Play3DSound("swordrune", p.loc, 0);
						break;
					case 2:
						if (p.frame < 4.7f && oldFrame >= 4.7f)
							Sound.Play3DSound("swordrune", p.loc, 0);
						break;
					case 3:
						if (p.frame < 4.6f && oldFrame >= 4.6f)
							Sound.Play3DSound("swordrune", p.loc, 0);
						break;
				}

			}
			if(p.frame <= 4f && (int)((double)p.frame * 60.0) != (int)((double)oldFrame * 60.0))
				ParticleManager.AddSubtractiveParticle(93, p.loc, Rand.GetRandomVec2(-1f,1f,-1f,1f)*100f, 0f, p.rotation, -1, -1);

			float dist = 150;
			// The radius grows linearly during the first second, so frame 4.5 gives 75 units;
			// after that it stays at 150.
			if (p.frame > 4f)
				dist = dist * (5f - p.frame);

			if (p.aux == 2)
			{
				p.loc = p.traj + new Vector2((float)Math.Cos((double)thisRot), (float)Math.Sin((double)thisRot)) * dist;
			}
			if (p.aux == 1)
			{
				p.loc = CharMgr.character[p.owner].loc + new Vector2(0, -60) + new Vector2((float)Math.Cos((double)thisRot), (float)Math.Sin((double)thisRot)) * dist;
				// Once frame drops below 3, each 0.1 s boundary gets a Rand.CoinToss(0.25f) to
				// release. Below frame 1, it releases regardless.
				if (p.frame < 3f && p.aux == 1)
				{
					bool endClose = false;
					if ((int)((double)p.frame * 10.0) != (int)((double)oldFrame * 10.0))
					{
						if (Rand.CoinToss(0.25f))
							endClose = true;
					}
						if (p.frame < 1f)
							endClose = true;
						if (endClose)
						{
							p.aux = 0;
							Sound.Play3DSound("sword", p.loc, 0);
							int target = CharMgr.character[p.owner].charAI.targetIdx;
							// With no target (-1), traj keeps its Init value, which then becomes
							// the flight velocity.
							if (target > -1)
							{
								float ang = Trig.GetAngle(CharMgr.character[target].loc + new Vector2(0, -30), p.loc);
								p.traj = new Vector2((float)Math.Cos((double)ang), (float)Math.Sin((double)ang)) * 800;
							}
						}
				}
			}
			if (p.frame < 4f)
			{
				if (HitManager.CheckHit(p))
					p.exists = false;
			}

		}

		public override void Draw(Particle p, float brite)
		{
			int subsprite = 96;

			float mult = p.frame * 2f;
			if(mult > 1f)
				mult = 1f;

			if (p.frame > 4f)
			{
				mult *= (5f - p.frame);
				float extraAlpha = (5f - p.frame);
				// extraAlpha is 5 - frame, damped to zero near frame 4. At frame 4.1 it is
				// 0.9*0.1*5 = 0.45.
				if (extraAlpha > 0.8f)
					extraAlpha *= (1f - extraAlpha)*5f;

				float extraScale = p.frame - 4f;
				// These are three expanding echoes; at frame 4.5 their scales are 1, 1.25 and 1.5
				// times the base.
				for (int i = 0; i < 3; i++)
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), subsprite, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f*(((float)i*0.5f)*extraScale+1f),
						p.rotation, 1f, 1f, 1f, extraAlpha);

				}
			}
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), subsprite, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f,
				p.rotation, 1f, 1f, 1f, mult);

			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)(Math.Cos(p.rotation - MathHelper.PiOver2)), (float)(Math.Sin(p.rotation - MathHelper.PiOver2))) * 30, 0), 0, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f,
				p.rotation, 1f, 0f, 0f, mult*0.5f);

			base.Draw (p, brite);
		}
	}
}
