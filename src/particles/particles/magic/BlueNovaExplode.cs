/*
 * Runs a blue burst particle whose Init picks a lifetime in frame between 1 and 2 and a threshold
 * in size below it, then swaps the passed flags for random sprite choices stored in flags and aux.
 * Update spins the particle, hands off to the base update, plays a sound on grounded ones when
 * frame falls through that threshold, and halves momentum in steps. Draw shows grounded particles
 * with a flash near the threshold, and airborne ones as a larger blue-tinted sprite.
 */
namespace ProjectTower.particles.particles.magic {
	using Microsoft.Xna.Framework;

	internal class BlueNovaExplode:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.rotation=rotation;

			// An incoming flags value of exactly 1 is the only one that marks the particle
			// grounded, which switches on the sound and the flash.
			if(flags==1) {
				p.grounded=true;
			} else {
				p.grounded=false;
			}

			// From here on p.flags and p.aux hold sprite indices: flags is the flash sprite and
			// aux the body sprite.
			p.flags=Rand.GetRandomInt(65, 67);
			p.aux=Rand.GetRandomInt(41, 50);

			p.traj=traj;
			p.frame=Rand.GetRandomFloat(1, 2);
			// size lies between 0 and the starting frame, so frame moving down will reach it.
			p.size=Rand.GetRandomFloat(0, p.frame);
			p.rotation=Rand.GetRandomFloat(0, MathHelper.TwoPi);
			p.rDir=Rand.GetRandomFloat(-1, 1);
			p.owner=owner;

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime) {
			float prev=p.frame;
			p.rotation+=p.rDir*frameTime;

			// The base update may end the particle, so nothing after it runs on a removed
			// particle.
			base.Update(p, frameTime);

			if(!p.exists) {
				return;
			}

			if(p.grounded==true) {
				// small explosion noise
				if(prev>p.size&&p.frame<=p.size) {
					ProjectTower.audio.Sound.Play3DSound("zelem", p.loc, 0);
				}
			}

			// Fires each time frame*20 moves to a new whole number, so every 0.05 of frame; for
			// example 1.26 to 1.24 goes from 25 to 24 and halves traj.
			if((int)(prev*20f)!=(int)(p.frame*20f)) {
				// lose momentum.
				p.traj*=0.5f;
			}
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			if(p.grounded==true) {
				// draw particles
				ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.aux, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*1, p.rotation, 1, 1, 1, p.frame*1);

				// draw explosion if near an appropriate frame
				float frame=p.frame-p.size;

				// frame now holds the distance between frame and size.
				if(frame<0) {
					frame=-frame;
				}

				// The flash alpha is (0.1 - distance) * 10: 1 when frame equals size, 0.5 at 0.05
				// away, and nothing drawn from 0.1 away. The random Y scale changes on every draw.
				if(frame<0.1f) {
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, Rand.GetRandomFloat(0.5f, 1))*MapEdit.ScrollManager.cannedDepth[0]*0.5f, p.rotation, 1, 1, 1, (0.1f-frame)*10);
				}
			} else {
				// Airborne particles get a 1.5x scale, a (0, 0, 0.5) colour and alpha frame*5, so
				// they stay fully opaque until frame drops to 0.2.
				ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.aux, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*1.5f, p.rotation, 0, 0, 0.5f, p.frame*5);
			}
		}
	}
}
