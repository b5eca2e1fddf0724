/*
 * Draws a short-lived red cross-shaped glint that rises. Init fixes a 0.4 lifetime, gives a random
 * upward speed plus a quarter of the caller's horizontal speed, and picks a random sprite. Draw
 * fades it in and out over that lifetime as two crossed bars.
 */
namespace ProjectTower.particles.particles.magic {
	using Microsoft.Xna.Framework;

	public class HealGlow:BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner) {
			// 0.4 matches the fade curve in Draw, which peaks at 0.2.
			p.frame=0.4f;

			p.size=size;

			p.loc=loc;

			p.traj=new Vector2();

			// Only Y is random, between 0 and -100, so every glint goes straight up or stays still
			// before the X drift is added.
			p.traj=Rand.GetRandomVec2(0, 0, 0, -100);
			p.traj.X+=traj.X*0.25f;

			// The passed flags are replaced; p.flags is the sprite index used in Draw.
			p.flags=Rand.GetRandomInt(1, 5);
			p.owner=owner;

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p, float frameTime) {
			base.Update(p, frameTime);
		}

		// ------------------------------------------------ 
		// draw
		// ------------------------------------------------ 
		public override void Draw(Particle p, float brite) {
			float o;

			// Triangle fade: at frame 0.3, o is 0.1; at 0.2 it peaks at 0.2; at 0.1 it is 0.1
			// again.
			if(p.frame>0.2f) {
				o=0.4f-p.frame;
			} else {
				o=p.frame;
			}

			// The tall bar is thin (0.1 wide) with alpha o*5, up to 1. The colour (1, 0.2, 0.2)
			// tints it red.
			ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.1f, p.size)*MapEdit.ScrollManager.cannedDepth[0], 0, 1, .2f, .2f, o*5);

			// The second bar is rotated a quarter turn, half as long and a fifth as opaque,
			// forming a faint cross.
			ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.1f, p.size*0.5f)*MapEdit.ScrollManager.cannedDepth[0], MathHelper.PiOver2, 1, .2f, .2f, o*1);

			base.Draw(p, brite);
		}
	}
}
