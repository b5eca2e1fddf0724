/*
 * Moves a bolt in two phases kept in aux. In the shooting phase it travels along its trajectory in
 * four sub-steps per update, leaving trails and checking for hits. When it touches a character
 * collision, it steps back to its last free spot, switches to the mining phase with a new 3 to 5
 * lifetime, and draws a vertical column there until it fades. Draw reads the same aux value to
 * pick the look.
 */
namespace ProjectTower.particles.particles.magic {
	using System;
	using Microsoft.Xna.Framework;

	internal class BlueZapZap:BaseParticle {
		/// <summary>
		/// Phase value for a bolt still in flight; Init always starts here.
		/// </summary>
		private const int AUX_SHOOT = 0;
		/// <summary>
		/// Phase value after the bolt struck a collision point.
		/// </summary>
		private const int AUX_MINE = 1;

		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			// The rotation is taken from traj, so the beam sprite in Draw lines up with the flight
			// direction.
			p.rotation=Trig.GetAngle(traj, new Vector2());
			p.flags=flags;
			p.owner=owner;
			// Flight lifetime: with 4 sub-steps each subtracting frameTime, 2 units last 0.5 in
			// total frameTime.
			p.frame=2;
			p.rDir=Rand.GetRandomFloat(-9, 9);
			p.aux=AUX_SHOOT;

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		// ------------------------------------------------ 
		// ------------------------------------------------ 
		public override void Update(Particle p, float frameTime) {
			switch(p.aux) {
				// ------------------------------------------------ 
				// shooting
				// ------------------------------------------------ 
				case AUX_SHOOT:
					// Four sub-steps per update make the bolt cover 4 * traj * frameTime per call
					// and test hits and collisions at each point along the way.
					for(int i=0; i<4; i++) {
						// move.
						Vector2 prev=p.loc;
						p.loc+=p.traj*frameTime;

						// A hit sets frame to -1, so the expiry check below fires this same
						// sub-step and ends the bolt.
						if(ProjectTower.hit.HitManager.CheckHit(p)==true) {
							p.frame=-1;
						}

						// Restoring prev keeps the bolt outside the collision. The return skips
						// the remaining sub-steps, so mining starts on the next update.
						if(ProjectTower.character.CharCols.TestCol(p.loc)==true) {
							p.loc=prev;
							p.frame=Rand.GetRandomFloat(3, 5);
							p.aux=AUX_MINE;

							ProjectTower.audio.Sound.Play3DSound("zelem", p.loc, 0);

							return;
						}

						float prevFrame=p.frame;

						// frame is reduced on every sub-step, so the bolt ages four times per
						// update.
						p.frame-=frameTime;

						if(p.frame<=0) {
							// On expiry the bolt spawns a final additive burst that inherits half
							// its velocity. The returned index is -1 when nothing was added, and
							// aux 99 is set on that particle in list 5 only otherwise.
							int z=ParticleManager.AddAdditiveParticle(71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10)*4+p.traj*0.5f, Rand.GetRandomFloat(0, 1), Rand.GetRandomFloat(0, (float)Math.PI*2), -1, -1);

							if(z>-1) {
								ParticleManager.particleList[5].particle[z].aux=99;
							}

							ProjectTower.audio.Sound.Play3DSound("zelem", p.loc, 0);
						} else if((int)(p.frame*60)!=(int)(prevFrame*60)) {
							ParticleManager.AddBackSubtractiveParticle(28, p.loc, Rand.GetRandomVec2(-10, 10, -100, 10), Rand.GetRandomFloat(0, 0.75f), 0, -1, -1);

							// l picks list 2 on the first pass and list 5 on the second, matching
							// the list index used to set aux 99.
							for(int l=0, t=2; l<t; l++) {
								int x=ParticleManager.AddParticle(l==0?2:5, 71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.2f, 0.6f), p.rotation, -1, -1);

								if(x>-1) {
									ParticleManager.particleList[l==0?2:5].particle[x].aux=99;
								}

								// Only on the first sub-step of an update, and then once per l
								// pass, is a refract particle added.
								if(i==0) {
									ParticleManager.AddBackRefractParticle(63, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.2f, 0.6f), 0, -1, -1);
								}
							}
						}

						// Covers both natural expiry and the -1 set by a hit.
						if(p.frame<=0) {
							p.exists=false;
							break;
						}
					}
					break;

				// ------------------------------------------------ 
				// mining
				// ------------------------------------------------ 
				case AUX_MINE:
					// Mining counts down the 3 to 5 units given at impact, one frameTime per
					// update.
					p.frame-=frameTime;

					// Hits are checked only while frame is above 0.5, so the last half unit is a
					// harmless fade. A hit ends it at once via -1.
					if(p.frame>0.5f && ProjectTower.hit.HitManager.CheckHit(p)==true) {
						p.frame=-1;
					}

					if(p.frame<=0) {
						p.exists=false;
					}

					break;
			}
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			switch(p.aux) {
				case AUX_SHOOT:
					// A dot plus a sprite stretched 4x along the flight rotation.
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5*0+0, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*0.25f, 0, 1, 1, 1, 1);
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5*0+0, new Vector2(4, 1)*MapEdit.ScrollManager.cannedDepth[0]*0.25f, p.rotation, 1, 1, 1, 1);

					// The threshold is 1.9, so with frame starting at 2 the flash alpha starts at
					// 1 ((2 - 1.9) * 10) and is gone after 0.1 of frame.
					float frame=p.frame-(float)(3.1-1.2);

					if(frame>0) {
						ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5*0+0, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*3, 0, 1, 1, 1, frame*10);
					}

					break;

				case AUX_MINE:
					// Alpha is frame*2 capped at 1, so mining sprites are solid until frame drops
					// below 0.5, then fade to 0.
					float o=p.frame*2;

					if(o>1) {
						o=1;
					}

					// old beam
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5*0+0, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*0.25f, 0, 1, 1, 1, o);
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 5*0+0, new Vector2(4, 1)*MapEdit.ScrollManager.cannedDepth[0]*0.25f, p.rotation, 1, 1, 1, o);

					// new gateway
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc+new Vector2(0, -40), 0), 0, new Vector2(1, Rand.GetRandomFloat(10, 14))*MapEdit.ScrollManager.cannedDepth[0]*0.25f, 0, 1, 1, 1, o);

					// Sprite and scale are re-rolled on each draw, which makes the base of the
					// column flicker.
					ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 65+Rand.GetRandomInt(0, 3), new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0]*Rand.GetRandomFloat(0.5f, 0.6f), -MathHelper.PiOver2, 1, 1, 1, o);

					break;
			}
		}
	}
}
