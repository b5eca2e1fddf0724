/*
 * Short-lived spinning streak drawn in one of two styles chosen by p.flags: Init randomises
 * sprite, facing, starting frame and spin, Update turns it by rDir before base.Update, and Draw
 * stretches it before calling base.Draw.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower;
using ProjectTower.texturesheet;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.magic
{
	class BloodMagicTrail : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			// Half the streaks are flipped by π.
			if(Rand.CoinToss(0.5f))
				p.rotation += (float)Math.PI;
			p.flags = flags;
			// aux holds the sprite index Draw uses.
			p.aux = Rand.GetRandomInt(41, 50);
			p.owner = owner;

			p.frame = Rand.GetRandomFloat(0.4f, 0.5f);

			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p, float frameTime)
		{
			p.rotation += p.rDir * frameTime;
			
			base.Update(p, frameTime);
		}
		
		public override void Draw(Particle p, float brite)
		{
			switch(p.flags)
			{
				case 0:
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 
						p.aux, MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomVec2(0.5f, 0.6f, 0.5f * p.size, 1 * p.size), p.rotation, 0.5f, 1f, Rand.GetRandomFloat(0.5f, 1), p.frame * 10);
					break;
				case 1:
					// Style 1 grows as frame falls: height is (0.5 - frame) * 5, capped at 0.8;
					// e.g. frame 0.45 gives 0.25, and from 0.34 down it stays 0.8.
					float alpha = 0.5f - p.frame;
					alpha *= 5;
					if(alpha > 0.8f)
						alpha = 0.8f;
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 
						p.aux, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(1.5f, alpha), p.rotation, 0.5f, 1f, Rand.GetRandomFloat(0.5f, 1), p.frame * 5);
					break;
			}

			base.Draw(p, brite);
		}
	}
}
