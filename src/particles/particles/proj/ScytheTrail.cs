/*
 * Shows a short-lived scythe trail sprite. Init starts frame at 0.25 and keeps the given rotation.
 * Update calls TrimFrame before base.Update. Draw tints the sprite warm with alpha frame*3, which
 * is 0.75 at spawn.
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
	class ScytheTrail : BaseParticle {
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;
			p.frame = 0.25f;

			p.rotation = rotation;
			p.aux = 1;

			base.Init (p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p, float frameTime)
		{
			TrimFrame(p);
			
			base.Update (p, frameTime);
		}

		public override void Draw(Particle p, float brite)
		{
			int subsprite = 97;

			// The tint (1, 0.9, 0.8) slightly warms sprite 97, and alpha falls as frame falls.
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), subsprite, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.6f,
				p.rotation, 1f, 0.9f, 0.8f, p.frame * 3f);

			base.Draw (p, brite);
		}
	}
}
