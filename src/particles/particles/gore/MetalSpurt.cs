/*
 * Short-lived spinning fragment. Init aims rotation along traj, stores a random sprite index from
 * GetRandomInt(9, 16) in flags, and picks a 0.25–0.3 frame and a spin rate. Update adds downward
 * acceleration to traj.Y before base.Update, and Draw tints by flags % 4 and fades with frame.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
namespace ProjectTower.particles.particles.gore
{
	public class MetalSpurt : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Trig.GetAngle(default(Vector2), traj);
			p.flags=Rand.GetRandomInt(9, 16);
			p.owner=owner;
			p.frame=Rand.GetRandomFloat(0.25f, 0.3f);
			p.rDir=Rand.GetRandomFloat(- 2f, 2f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			float prevFrame=p.frame;
			// While rising faster than 50, traj.Y gets 1500 per unit of frameTime of extra braking
			// on top of the 500 gravity; below frame 0.2, another 1000 is added.
			if ((p.frame < 0.5f) && (p.traj.Y < - 50f))
			{
				p.traj.Y += frameTime * 1500f;
			}
			p.traj.Y += frameTime * 500f;
			if (p.frame < 0.2f)
			{
				p.traj.Y += frameTime * 1000f;
			}
			p.rotation += p.rDir * frameTime;
			base.Update(p, frameTime);
			if (! p.exists)
			{
				return;
			}
			if (prevFrame > 0.2f && p.frame <= 0.2f)
			{
				p.traj *= 0.2f;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float red=1f;
			float green=1f;
			float blue=1f;
			// A remainder of 3 leaves the sprite untinted.
			switch (p.flags % 4)
			{
			case 0:
				green=0.75f;
				break;
			case 1:
				red=0.75f;
				break;
			case 2:
				blue=0.75f;
				break;
			}
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.55f, 0.55f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f), p.rotation, red, green, blue, p.frame * 0.5f);
			base.Draw(p, brite);
		}
	}
}
