/*
 * Draws a spinning blue build-up spark. Init replaces the passed rotation and flags with a random
 * angle, a random sprite and a random spin rate, and takes a lifetime in frame from 0.3 to 0.7.
 * Update only adds spin before the base update. Draw layers the sprite, an overlay that appears
 * only in the upper part of that range, and two glow entries.
 */
namespace ProjectTower.particles.particles.magic {
	using System;
	using Microsoft.Xna.Framework;

	internal class BlueZapBuild:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Rand.GetRandomFloat(0, (float)Math.PI*2);

			p.flags=Rand.GetRandomInt(56, 59);
			p.owner=owner;

			// Because frame starts no higher than 0.7, the overlay in Draw has alpha of at most
			// 0.8.
			p.frame=Rand.GetRandomFloat(0.3f, 0.7f);
			p.rDir=Rand.GetRandomFloat(-1, 1);

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime) {
			p.rotation+=p.rDir*frameTime;
			base.Update(p, frameTime);
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*p.size, p.rotation, 1, 1, 1, p.frame*0.5f);

			// Overlay alpha is frame*4-2: 0 at frame 0.5, 0.8 at frame 0.7, so only particles
			// above 0.5 show it.
			float o=p.frame*4-2;

			if(o>0) {
				// The overlay sprite is chosen from flags%3, so the same spark always uses the
				// same overlay.
				ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 65+p.flags%3, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*p.size, p.rotation, 1, 1, 1, o);
			}

			// The first glow has fixed values and a scale of frame*4, so it shrinks as frame
			// falls. The second has a fixed scale and values of frame*0.01, 0.01 and 0.1, making
			// it blue-weighted and dimming with frame.
			ProjectTower.map.MapMgr.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 1, 1, 1, MapEdit.ScrollManager.cannedDepth[0]*p.frame*4, 0);
			ProjectTower.map.MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.frame*0.01f, p.frame*0.01f, p.frame*0.1f, MapEdit.ScrollManager.cannedDepth[0]*5, 0);

			base.Draw(p, brite);
		}
	}
}
