using ProjectTower.character;
using ProjectTower.particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonsterEdit.monsters;

namespace ProjectTower.hit
{
	/// <summary>
	/// Hit-test helpers. NoRepeatTarget logs per-particle target IDs and CheckPoint tests a point
	/// against a character's hit box.
	/// </summary>
	public class HitPoint
	{
		// this function checks if a particle has already hit a monster. very simple, checks if cIdx has been logged or not.
		// used for specialty effects, such as multiple particle effects which only work once per monster.
		static bool NoRepeatTarget(Particle p, Character c)
		{
			// piercedIds is filled front to back, and -1 marks the first free slot.
			for (int a = 0; a < p.piercedIds.Length; a++)
			{
				if (p.piercedIds[a] == -1) // last record... log target in slot.
				{
					p.piercedIds[a] = c.ID;
					return true;
				}
				if (p.piercedIds[a] == c.ID) // target already logged.
				{ return false; }
				// Only three slots are read, so once slots 0-2 hold other IDs every further target
				// is refused.
				if (a == 2) // no nulls, no match
				{ return false; }
			}
			// Reached only when the array has fewer than three slots and all of them hold other
			// IDs.
			return true;
		}

		/// <summary>
		/// Side of a strike's box at scaling 1: a trigger part's scaling sizes its box.
		/// </summary>
		public const float HIT_BOX_SIZE = 100.0f;

		/// <summary>
		/// A sword hit (type 5) strikes with a box |traj.X| by |traj.Y| times HIT_BOX_SIZE centred
		/// on its location and turned by its rotation (mirrored when traj.X is negative); any of
		/// nine points on the box inside the character counts. Other particles hit with their
		/// location.
		/// </summary>
		public static bool CheckHitPoint(Particle p, Character c)
		{
			if (p.type != 5)
			{ return CheckPoint(p.loc, c, 0.0f); }

			float rot = p.traj.X < 0.0f ? -p.rotation : p.rotation;
			Vector2 u = new Vector2((float)System.Math.Cos(rot), (float)System.Math.Sin(rot)) * System.Math.Abs(p.traj.X) * HIT_BOX_SIZE * 0.5f;
			Vector2 v = new Vector2(-(float)System.Math.Sin(rot), (float)System.Math.Cos(rot)) * System.Math.Abs(p.traj.Y) * HIT_BOX_SIZE * 0.5f;
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					if (CheckPoint(p.loc + u * i + v * j, c, 0.0f))
					{ return true; }
				}
			}
			return false;
		}

		// point check for hitting character. takes some extra Y space to accommodate enlarged monsters like dadantes.
		public static bool CheckPoint(Vector2 loc, Character c, float yAdd)
		{
			// check rectangles if it's a multi-rect type like hydra
			if (MonsterCatalog.catalog[c.monsterIdx].giant)
			{
				for (int a = 0; a < c.rects.total; a++)
				{
					// yAdd widens the box by half its value upward and adds 16 plus half of it
					// below. With yAdd 40, the range runs from Y-20 to Bottom+36.
					if (loc.X > c.rects.rect[a].X && loc.Y > c.rects.rect[a].Y - (int)(yAdd * 0.5f) && loc.X < c.rects.rect[a].Right && loc.Y < c.rects.rect[a].Bottom + 16 + (int)(yAdd * 0.5f))
					{ return true; }
				}
				return false;
			}

			// check rect board for box overlap
			if (MonsterCatalog.catalog[c.monsterIdx].flags == 8) // tall flags
			{ loc.Y += 50.0f * (c.buffs.GetUpsideDown() ? -1.0f : 1.0f); }

			// Upside-down characters hang from c.loc, so their box extends downward (+Y) from it
			// instead of upward.
			if (c.buffs.GetUpsideDown())
			{
				if (loc.X > c.loc.X - MonsterCatalog.catalog[c.monsterIdx].boxWidth * 0.5f && loc.X < c.loc.X + MonsterCatalog.catalog[c.monsterIdx].boxWidth * 0.5f &&
					loc.Y > c.loc.Y - yAdd && loc.Y < c.loc.Y + MonsterCatalog.catalog[c.monsterIdx].boxHeight + yAdd
					)
				{ return true; }
			}
			else
			{
				if (loc.X > c.loc.X - MonsterCatalog.catalog[c.monsterIdx].boxWidth * 0.5f && loc.X < c.loc.X + MonsterCatalog.catalog[c.monsterIdx].boxWidth * 0.5f &&
					loc.Y < c.loc.Y + yAdd && loc.Y > c.loc.Y - MonsterCatalog.catalog[c.monsterIdx].boxHeight - yAdd
					)
				{ return true; }
			}
			return false;
		}
	}
}
