/*
 * Drops a spinning water particle under gravity that sets frame to -1 on a hit or terrain contact.
 * Draw adds nothing beyond base.Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.audio;
using ProjectTower.texturesheet;
using MapEdit;
using ProjectTower.character;
using ProjectTower.hit;

namespace ProjectTower.particles.particles.proj {
	class WaterHit : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = Rand.GetRandomInt(1, 5);
			p.owner = owner;
			p.frame = 5f;

			p.rotation = MathHelper.PiOver2;
			p.aux = 1;
			if (traj.X < 0)
				p.rDir = -2f;
			else
				p.rDir = 2f;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			p.traj.Y = p.traj.Y + frameTime * 2500f;

			p.rotation = p.rotation + p.rDir * frameTime * 20f;

			// The hit test runs before the terrain test. Either one sets frame below zero rather
			// than clearing exists, and the rest is left to base.Update, which runs afterward.
			if (HitManager.CheckHit(p))
				p.frame = -1f;
			else if (CharCols.TestCol(p.loc, false, 0.0f))
				p.frame = -1f;

			base.Update (p, frameTime);
		}

		public override void Draw(Particle p, float brite)
		{
			base.Draw (p, brite);
		}
	}
}
