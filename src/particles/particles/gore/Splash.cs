/*
 * Blood droplet with the same spin, gravity and 0.2 speed cut as a metal fragment, removed at once
 * when bloodGore is 1. Draw uses dark red, or cyan when aux is 1, at alpha frame × 0.75.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using ProjectTower;
using ProjectTower.config;
using ProjectTower.texturesheet;
namespace ProjectTower.particles.particles.gore
{
	public class Splash : BaseParticle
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
			p.aux=0;
			p.rDir=Rand.GetRandomFloat(- 2f, 2f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			if (ConfigMgr.bloodGore == 1)
			{
				p.frame=0f;
				p.exists=false;
				return;
			}
			// TrimFrame runs before prevFrame is read, so the 0.2 crossing test compares against
			// the trimmed value.
			TrimFrame(p);
			float prevFrame=p.frame;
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
			// When base.Update carries frame across 0.2, velocity is cut to 20 %.
			if (prevFrame > 0.2f && p.frame <= 0.2f)
			{
				p.traj *= 0.2f;
			}
			// On about one update in a hundred, the droplet's location is passed with 3 to
			// MapBlood.Add.
			if (Rand.CoinToss(0.01f))
			{
				ProjectTower.director.MapBlood.Add(p.loc, 3);
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float red=0.5f;
			float green=0f;
			float blue=0f;
			if (p.aux == 1)
			{
				red=0f;
				green=1f;
				blue=1f;
			}
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(0.55f, 0.55f) * ScrollManager.cannedDepth[0] * (p.size + (1f - p.frame) * 0.1f), p.rotation, red, green, blue, p.frame * 0.75f);
			base.Draw(p, brite);
		}
	}
}
