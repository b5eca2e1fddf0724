/*
 * Spawns and plays out blades that rise from the ground and strike upward. CloakBladeFarm draws
 * nothing and, each time its frame crosses a tenth, adds type-161 particles near the owner's AI
 * target if there is one, otherwise as a mirrored pair spreading away from it. CloakBlade runs on
 * its frame from 4 downward: it rises and fades in, snaps at 2 with dust and sound, sweeps a hit
 * point upward between 2 and 1.9, and ends with a dimming flash.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower;
using ProjectTower.character;
using ProjectTower.texturesheet;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.magic
{
    class CloakBladeFarm : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;

			p.frame = 0.91f;
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p, float frameTime)
		{
			float prevFrame = p.frame;
			
			base.Update(p, frameTime);
			
			if(!p.exists)
				return;
				
			if((int)(prevFrame * 10) != (int)(p.frame * 10))
			{
				// Pair spacing grows as frame falls: at frame 0.75 each lands 200 from the farm.
				float leftright = (1 - p.frame) * 800;

				if(p.owner > -1 && CharMgr.character[p.owner].charAI.targetIdx > -1)
				{
					// Within 200 sideways of the target and 100 up, then dropped to the ground.
					Vector2 newLoc = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc + Rand.GetRandomVec2(-200f, 200f, -100f, -100f);
					newLoc.Y = CharCols.GetGround(newLoc);

					ParticleManager.AddNormalParticle(161, newLoc, new Vector2(), p.size, 0, p.flags, p.owner);
				}
				else
				{
					Vector2 newLoc = p.loc + new Vector2(leftright, -300);
					newLoc.Y = CharCols.GetGround(newLoc);

					ParticleManager.AddNormalParticle(161, newLoc, new Vector2(), p.size, 0, p.flags, p.owner);

					newLoc = p.loc + new Vector2(-leftright, -300);
					newLoc.Y = CharCols.GetGround(newLoc);

					ParticleManager.AddNormalParticle(161, newLoc, new Vector2(), p.size, 0, p.flags, p.owner);
				}
			}
		}
		
		public override void Draw(Particle p, float brite)
		{
		}
	}

	class CloakBlade : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(-1f, 1f) * 0.1f;
			// flags is overwritten with a random sprite index; grounded here only picks whether
			// Draw turns the blade by π.
			p.flags = Rand.GetRandomInt(41, 50);
			p.owner = owner;

			p.frame = 4;
			p.grounded = Rand.CoinToss(0.5f);
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p, float frameTime)
		{
			float prevFrame = p.frame;
			
			base.Update(p, frameTime);
			
			if(!p.exists)
				return;

			// Dust puffs at the crossings of 2 and 0.3.
			if((prevFrame >= 2 && p.frame < 2) || (prevFrame > 0.3f && p.frame <= 0.3f))
				ParticleManager.AddNormalParticle(2, p.loc + Rand.GetRandomVec2(-10f, 10f, 0, 0), new Vector2(), 1, 0, -1, -1);
			
			if(prevFrame > 2 && p.frame <= 2)
			{
				ProjectTower.audio.Sound.Play3DSound("gsword", p.loc, 0);
			}

			//hit stuff
			if(p.frame > 1.9f && p.frame < 2f)
			{
				// Hit point sweeps upward by (2 - frame) * 2000: 100 above at frame 1.95 and 200
				// at 1.9.
				Vector2 targLook = p.loc - new Vector2(0, (2 - p.frame) * 10 * 200);
				
				Vector2 oldLoc = p.loc;
				
				if((int)(p.frame * 60) != (int)(prevFrame * 60))
				{
					ParticleManager.AddNormalParticle(2, targLook, Rand.GetRandomVec2(-10, 10, -100, 0), (p.frame - 1.9f) * 10 * 0.5f + 0.5f, 0, 0, -1);
				}
				
				// p.loc is moved only for HitManager.CheckHit and restored right after, so the
				// test uses the swept point while the blade stays put.
				p.loc = targLook;
				
				HitManager.CheckHit(p);
				
				p.loc = oldLoc;
			}
		}
		
		public override void Draw(Particle p, float brite)
		{
			// tota fades in from frame 4 to 3, holds 1 until 2, then follows frame down to 0.
			float tota = 1;

			if(p.frame > 3)
				tota = 4 - p.frame;
			if(p.frame < 2)
				tota = p.frame;

			if(tota > 1)
				tota = 1;
				
			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 
				0, new Vector2(2, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * tota * 0.6f, 0, 0, 0, 0, p.frame * 0.5f * 4);

			Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(
				MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, (4 - p.frame) * -15), 0), 
				p.flags, new Vector2(1, (4 - p.frame) * 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * 0.6f, p.grounded ? (float)Math.PI : 0, 0.8f, 0.4f, 0.4f, tota * 0.65f);

			// The blade rises as frame falls: it is drawn (4 - frame) * 30 up with height 4 -
			// frame.
			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, (4 - p.frame) * -30), 0), 
				p.flags, new Vector2(1, 4 - p.frame) * MapEdit.ScrollManager.cannedDepth[0] * 0.6f, p.grounded ? (float)Math.PI : 0, 0.4f, 0, 0, tota * 0.65f);

			if(p.frame < 2)
			{
				float alpha = 0;

				// Flash alpha jumps from 0 at frame 2 to 1 at 1.9, eases to 0.9 by 1.89, holds,
				// and below 0.2 scales down with frame.
				if(p.frame > 1.9f)
					alpha = (2 - p.frame) * 10;
				else if(p.frame > 1.89f)
					alpha = 1 - (1.9f - p.frame) * 10;
				else
					alpha = 0.9f;
					
				if(p.frame < 0.2f)
					alpha *= (p.frame * 5);

				float ffo = 0;
				if(p.frame > 1.89f || p.frame < 0.25f)
					ffo = Rand.GetRandomFloat(-1f, 1f) * 0.1f;

				float rr = 1, gg = 1, bb = 1;
				
				// gg and bb rise from 0 at frame 2 to 1 at 1.8; below 1.8 rr, gg and bb all equal
				// frame - 0.8, dimming as frame falls.
				if(p.frame > 1.8f)
					gg = bb = (2 - p.frame) * 5;
					
				if(p.frame < 1.8f)
				{
					float diff = p.frame - 0.8f;
					rr = diff;
					gg = diff;
					bb = diff;
				}

				Textures.tex[ParticleManager.spritesTexIdx].Draw(
					MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 
					155, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * alpha * 0.5f, (float)Math.PI / 2 + p.rotation + ffo, rr, gg, bb, p.frame * 0.25f * 4);

				Textures.tex[ParticleManager.spritesTexIdx].Draw(
					MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 
					0, new Vector2(2, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * alpha * 0.5f, 0, 0.1f, 0, 0, p.frame * 0.25f * 4);
			}
		}
	}
}
