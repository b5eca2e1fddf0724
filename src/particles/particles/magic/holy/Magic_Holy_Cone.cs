/*
 * Holds three invisible emitters and one drawn cone for holy effects. HolyConeBit moves in four
 * sub-steps per update, dies on a hit, and sprinkles sparks and light columns. HolyConeFarmBit,
 * also in four sub-steps, fires fast upward particles. HolyConeFarm spawns rising columns and
 * distortion above its origin while frame is above 0.8, and draws a tall light shaft and a glow
 * whose fades are worked out from frame.
 */
namespace ProjectTower.particles.particles.magic.holy {
	using Microsoft.Xna.Framework;

	/// <summary>
	/// Has no visible sprite of its own; everything seen comes from the particles it spawns.
	/// </summary>
	internal class HolyConeBit:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=rotation;

			p.flags=flags;
			p.owner=owner;

			p.frame=1;

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		/// <summary>
		/// Each update runs four rounds of hit check and base update, so the particle moves and
		/// ages four times per call.
		/// </summary>
		public override void Update(Particle p, float frameTime) {
			for(int i=0; i<4; i++) {
				// logic
				float prev=p.frame;

				// kill?
				if(ProjectTower.hit.HitManager.CheckHit(p)==true) {
					// The hit is checked before moving, so a particle spawned on a target dies
					// without spawning anything.
					p.exists=false;
				}

				if(p.exists==false) {
					return;
				}

				base.Update(p, frameTime);

				if(p.exists==false) {
					return;
				}

				// Spawns each time frame*30 changes whole number, so about every 1/30 of frame.
				if((int)(p.frame*30)!=(int)(prev*30)) {
					float b=(1-p.frame)*2;
					float r=Rand.GetRandomFloat(0, 0.1f);

					// Half the time these are sparks. Otherwise, split evenly, a column goes in
					// the additive list 5 with upward drift or in list 2 with none.
					if(Rand.CoinToss(0.5f)==true) {
						ParticleManager.AddAdditiveParticle(17, p.loc+Rand.GetRandomVec2(-80, 80, -20, 0), Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.1f, 1), 0, -1, -1);
					} else if(Rand.CoinToss(0.5f)==true) {
						// The 500 passed as size is replaced just below by a random 0 to 50; frame
						// 1.5 and a near-vertical rotation are also set after creation.
						int z=ParticleManager.AddAdditiveParticle(32, p.loc+Rand.GetRandomVec2(-40, 40, 0, 0), Rand.GetRandomVec2(-10, 10, -100, 0), 500, 0, -1, p.owner);

						if(z>-1) {
							ParticleManager.particleList[5].particle[z].rotation=MathHelper.PiOver2+(Rand.GetRandomFloat(-1, 1)*0.01f);
							ParticleManager.particleList[5].particle[z].frame=1.5f;
							ParticleManager.particleList[5].particle[z].size=Rand.GetRandomFloat(0, 50);
						}
					} else {
						int z=ParticleManager.AddBackAdditiveParticle(32, p.loc+Rand.GetRandomVec2(-40, 40, 0, 0), new Vector2(), 500, 0, -1, p.owner);

						if(z>-1) {
							ParticleManager.particleList[2].particle[z].rotation=MathHelper.PiOver2+(Rand.GetRandomFloat(-1, 1)*0.01f);
							ParticleManager.particleList[2].particle[z].frame=1.5f;
							ParticleManager.particleList[2].particle[z].size=Rand.GetRandomFloat(0, 50);
						}
					}
				}
			}
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
		}
	}
	/// <summary>
	/// An invisible emitter with a 0.125 lifetime that sends particles straight up.
	/// </summary>
	internal class HolyConeFarmBit:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=rotation;

			p.flags=flags;
			p.owner=owner;

			p.frame=0.125f;

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime) {
			for(int i=0; i<4; i++) {
				// logic
				float prev=p.frame;

				base.Update(p, frameTime);

				if(p.exists==false) {
					return;
				}

				// With four sub-steps, the frame*60 check can fire several times per update, each
				// one spawning a particle.
				if((int)(p.frame*60)!=(int)(prev*60)) {
					// The spawned particle gets a velocity of -1000 in Y and the emitter's flags
					// and owner.
					ParticleManager.AddAdditiveParticle(5*16+3, p.loc, new Vector2(0, -1000), 0, 0, p.flags, p.owner);
				}
			}
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
		}
	}
	/// <summary>
	/// Spawning runs while frame is above 0.8, and drawing works out its fades from frame.
	/// </summary>
	internal class HolyConeFarm:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=rotation;

			p.flags=flags;
			p.owner=owner;

			// Starting at 1 leaves 0.2 of frame for spawning and 0.3 for the arc.
			p.frame=1f;

			p.rDir=Rand.GetRandomFloat(-9, 9);

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		/// <summary>
		/// Unlike the bits, this is a single step per update.
		/// </summary>
		public override void Update(Particle p, float frameTime) {
			float prev=p.frame;

			base.Update(p, frameTime);

			if(p.exists==false) {
				return;
			}

			// suck up logic
			if(p.frame>0.8f && (int)(p.frame*60)!=(int)(prev*60)) {
				// Six spawns per frame*60 tick. Only the first adds a refract particle, and each
				// picks a front or back list by coin toss.
				for(int i=0; i<6; i++) {
					// b grows as frame falls, and the height offset is b * -1500. At frame 0.9, b
					// is 0.2 to 0.3, so spawns sit 300 to 450 above the origin.
					float b=(1-p.frame);
					b*=2;
					b+=Rand.GetRandomFloat(0, 0.1f);

					if(i==0) {
						ParticleManager.AddRefractParticle(66, p.loc+Rand.GetRandomVec2(-1, 1, -1, 1)*new Vector2(60, 10)+new Vector2(0, b*-1500), new Vector2(), 25, 0, -1, p.owner);
					}

					if(Rand.CoinToss(0.5f)==true) {
						int z=ParticleManager.AddAdditiveParticle(32, p.loc+Rand.GetRandomVec2(-1, 1, -1, 1)*new Vector2(60, 10)+new Vector2(0, b*-1500), new Vector2(), 500, 0, -1, p.owner);

						if(z>-1) {
							ParticleManager.particleList[5].particle[z].rotation=MathHelper.PiOver2+(Rand.GetRandomFloat(-1, 1)*0.05f);
							ParticleManager.particleList[5].particle[z].frame=1.5f;

							// Even i gives size 50. Odd i gives 250, plus an X velocity equal to
							// its horizontal offset from the origin, from -60 to 60, so it drifts
							// outward.
							if(i%2==0) {
								ParticleManager.particleList[5].particle[z].size=50;
							} else {
								ParticleManager.particleList[5].particle[z].size=250;

								// find the horizontal distance
								float xdist=ParticleManager.particleList[5].particle[z].loc.X-p.loc.X;
								ParticleManager.particleList[5].particle[z].traj.X=xdist;
							}
						}
					} else {
						int z=ParticleManager.AddBackAdditiveParticle(32, p.loc+Rand.GetRandomVec2(-1, 1, -1, 1)*new Vector2(60, 10)+new Vector2(0, b*-1500), new Vector2(), 500, 0, -1, p.owner);

						if(z>-1) {
							ParticleManager.particleList[2].particle[z].rotation=MathHelper.PiOver2+(Rand.GetRandomFloat(-1, 1)*0.05f);
							ParticleManager.particleList[2].particle[z].frame=1.5f;

							if(i%2==0) {
								ParticleManager.particleList[2].particle[z].size=50;
							} else {
								ParticleManager.particleList[2].particle[z].size=250;

								// find the horizontal distance
								float xdist=ParticleManager.particleList[2].particle[z].loc.X-p.loc.X;
								ParticleManager.particleList[2].particle[z].traj.X=xdist;
							}
						}
					}
				}
			}
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			// The arc is drawn only between frame 1 and 0.7.
			float o=1;

			// arc
			if(p.frame>0.7f) {
				// fade in over time
				float d=(p.frame-0.7f);
				// With d = frame - 0.7, alpha is 5 * (0.3 - d) above 0.15 and 5 * d below. So it
				// rises from 0 at frame 1 to 0.75 at 0.85, then falls back to 0 at 0.7.
				o=((d>0.15f)?(0.3f-d):d)*5;

				// draw from top to bottom
				for(int i=0; i<4; i++) {
					// Four tall sprites stacked 500 apart upward, starting 20 above the origin, in
					// a warm (1, 0.9, 0.8) tint.
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc+new Vector2(0, i*-500)+new Vector2(0, -20), 0), 0, new Vector2(1f, 2f)*MapEdit.ScrollManager.cannedDepth[0]*5, 0, 1, .9f, .8f, o*1);
				}
			}

			// The origin glow uses frame as alpha, dimming as the cone ages.
			o=p.frame;

			if(p.frame>0.9f) {
				// Above 0.9 the alpha is also multiplied by (1 - frame) * 10. For example, frame
				// 0.95 gives 0.95 * 0.5 = 0.475, so it fades in from 0 at spawn.
				o=o*(1-p.frame)*10;
			}

			// glow at origin
			ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc+new Vector2(0, 0), 0), 0, new Vector2(2, 0.5f)*MapEdit.ScrollManager.cannedDepth[0]*5, 0, 1, .9f, .8f, o);
		}
	}
}
