/*
 * Draws spinning build-up sparks whose look and motion depend on the sprite code passed in flags.
 * Init keeps the caller's position, velocity, size, rotation and flags, and rolls a 0.3 to 0.7
 * lifetime and a spin rate. Update steers only certain codes upward with horizontal damping before
 * the base update. Draw picks a sprite and scale from the same codes and adds two glow entries for
 * every particle.
 */
namespace ProjectTower.particles.particles.magic {
	using Microsoft.Xna.Framework;

	internal class MagicBuild:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=rotation;
			p.flags=flags;
			p.owner=owner;

			// Draw uses frame both as alpha and to time the squash on the stretched sprite.
			p.frame=Rand.GetRandomFloat(0.3f, 0.7f);
			p.rDir=Rand.GetRandomFloat(-9, 9);

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime) {
			p.rotation+=p.rDir*frameTime;

			// Only codes 7, 8, 31 and 38 get this steering; all others keep their trajectory apart
			// from whatever the base update does.
			switch(p.flags) {
				case 7:
				case 8:
				case 31:
				case 38:
					// A steady 200 per unit frameTime is taken from Y, and another 300 once frame
					// is below 0.3.
					p.traj.Y-=frameTime*200f;

					if(p.frame<0.3f) {
						p.traj.Y-=frameTime*300f;
					}

					// let 'em float around a bit
					if(p.traj.X>10f) {
						// Horizontal speed is pushed toward the band from -10 to 10 and left alone
						// inside it.
						p.traj.X-=frameTime*200f;
					}

					if(p.traj.X<-10f) {
						p.traj.X+=frameTime*200f;
					}

					// make 'em fall...eventually...
					if(p.traj.Y>0f) {
						p.traj.Y-=frameTime*300f;
					}
					break;
			}

			base.Update(p, frameTime);
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			// Codes not listed here draw no sprite but still add the glow below.
			switch(p.flags) {
				case 0:
				case 19:
				case 28:
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 56, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*p.size, p.rotation, 1, 1, 1, p.frame*0.5f);
					break;
				case 1:
				case 20:
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 56, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*p.size*1.25f, p.rotation, 1, 1, 1, p.frame*0.5f);
					break;
				case 7:
				case 8:
				case 29:
				case 30:
				case 31:
				case 38:	
					// size is the X scale: 0.5 below frame 0.2, ramping linearly to 1 at 0.3 and
					// staying 1 above.
					float size=1;

					if(p.frame<0.2f) {
						size=0.5f;
					} else if(p.frame<0.3f) {
						// For example, frame 0.25 gives (0.05 * 5) + 0.5 = 0.75.
						size=(p.frame-0.2f)*5+0.5f;
					}

					// The drawn angle is frame*rotation, so the sprite turns by a different amount
					// as frame changes.
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5, new Vector2(size, 1)*MapEdit.ScrollManager.cannedDepth[0]*p.size, p.frame*p.rotation, 1, 1, 1, p.frame*2);
					break;
			}

			// Both glows scale with frame (4x and 2x), so they shrink as the particle ages.
			ProjectTower.map.MapMgr.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0.05f, 0.05f, 0.05f, MapEdit.ScrollManager.cannedDepth[0]*p.frame*4, 0);
			ProjectTower.map.MapMgr.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0.02f, 0.02f, 0.02f, MapEdit.ScrollManager.cannedDepth[0]*p.frame*2, 0);

			base.Draw(p, brite);
		}
	}
}
