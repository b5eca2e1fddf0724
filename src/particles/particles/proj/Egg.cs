/*
 * Lobs an egg particle under gravity with a constant spin. On touching terrain or a hit, it plays
 * a sound, removes itself, spawns particle type 146 and adds a "betus" character just above the
 * impact point. Update defers to base.Update and stops if that removed the particle.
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
	class Egg : BaseParticle {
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
			float oldFrame = p.frame;
			p.traj.Y = p.traj.Y + frameTime * 2500f;

			// rDir is ±2, giving a spin of 40 rad per second, with the sign taken from the throw's
			// X direction.
			p.rotation = p.rotation + p.rDir * frameTime * 20f;

			base.Update (p, frameTime);

            if (!p.exists)
                return;

			// Launch puffs appear only during the first 0.1 s of the 5-unit frame countdown, once
			// per 1/60 boundary crossed.
			if ((double) p.frame > 4.900000095367432 && (int) ((double) p.frame * 60.0) != (int) ((double) oldFrame * 60.0))
				ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0f, 0, -1);
			if (CharCols.TestCol(p.loc, false, 0.0f) || HitManager.CheckHit(p))
			{
				Sound.Play3DSound("firepot", p.loc, 0);
				p.exists = false;
				ParticleManager.AddNormalParticle(146, p.loc, new Vector2(0.0f, -300f), 0.0f, 0.0f, 0, p.owner);
				int idx = CharMgr.AddCharacter("betus", p.loc + new Vector2(0.0f, -10f), Rand.GetRandomInt(0, 2), -1, 1);
				// AddCharacter can return a negative index. Only a valid one is snapped to the
				// ground and set to the egg animation.
				if (idx > -1)
				{
					CharMgr.character[idx].loc.Y = CharCols.GetGround(CharMgr.character[idx].loc);
					CharMgr.character[idx].anim.SetAnimation("egg");
				}
			}
		}

		public override void Draw(Particle p, float brite)
		{
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 120, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.5f,
				p.rotation, 1f, 1f, 1f, p.frame * 2f);

			base.Draw (p, brite);
		}
	}
}
