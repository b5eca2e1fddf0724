/*
 * Decides whether a target character and an attack's owner count as allies, and so whether the hit
 * is skipped. The rules run in a fixed order: the target's sanctuary, then the owner's sanctuary,
 * then NPCs, then monster types 5 and 6, then PvP mode. Only if none of these decides does it
 * compare team numbers. The first rule that returns wins, so the order of these blocks matters.
 */
using Microsoft.Xna.Framework;

using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.sanctuary;

using MonsterEdit.monsters;

namespace ProjectTower.hit
{
	public class HitTeam
	{
		public static bool GetSameTeam(Character c, Particle p) 
		{
            // An owner index outside the character array counts as a different team, so such a
            // particle can hit anyone.
            if (p.owner > -1 && p.owner < CharMgr.character.Length)
            {
                Character owner = CharMgr.character[p.owner];
                return HitTeam.GetSameTeam(c, owner, true);
            }
			return false;
		}

		public static bool GetSameTeam(Character c, Character owner) 
		{
			return HitTeam.GetSameTeam(c, owner, false);
		}

		public static bool GetSameTeam(Character c, Character owner, bool attack) 
		{
			int cTeam = c.team;
			int ownerTeam = owner.team;
			// A target in a sanctuary counts as team 0. It is allied to a grabbing team-0 owner
			// and to player owners, unless a player's sanctuary is being desecrated.
			if (c.sanctuaryIdx > -1) 
			{
				Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
				cTeam = 0;
				if (ownerTeam == 0 && owner.grabbing > -1) 
				{
					return true;
				}
				if (owner.playerIdx > -1) 
				{
					if (owner.GetPlayer() != null) 
					{
						if (sanc.desecrationFrame > 0) 
						{
							sanc.ContainsSanctuaryChar(c);
							return false;
						}
						return true;
					}
					else 
					{
						return true;
					}
				}
			}
			// When the owner is in a sanctuary, a target in the same sanctuary is an ally. A
			// player target becomes hostile during desecration if the owner is not among the
			// sanctuary's characters, or if the player's standing with its creed is negative.
			if (owner.sanctuaryIdx > -1) 
			{
				Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[owner.sanctuaryIdx];
				ownerTeam = 0;
				if (c.sanctuaryIdx > -1) 
				{
					if (c.sanctuaryIdx == owner.sanctuaryIdx) 
					{
						return true;
					}
				}
				if (c.playerIdx > -1) 
				{
					Player p = c.GetPlayer();
					if (p != null) 
					{
						// char is a player
						if (sanc.desecrationFrame > 0) 
						{
							if (!sanc.ContainsSanctuaryChar(owner)) 
							{
								return false;
							}
						}
						if (p.creedStanding[sanc.creed] < 0)
						{
							return false;
						}
					}
					return true;
				}
				if (sanc.desecrationFrame > 0) 
				{
					return true;
				}
			}
			// An NPC target is hostile only to team 1 owners, and only while it is in fight mode.
			if (c.npcIdx > -1) 
			{
				if (c.npcFightMode && ownerTeam == 1) 
				{
					return false;
				}
				return true;
			}
			if (owner.npcIdx > -1) 
			{
				// attack by npc
				if (owner.npcFightMode && cTeam == 1) 
				{
					return false;
				}
				return true;
			}
			// Owners of monster type 5 or 6 are hostile to any other monster type unless the
			// target is a boss or has a boss parent.
			if (MonsterCatalog.catalog[owner.monsterIdx].type == 5 || MonsterCatalog.catalog[owner.monsterIdx].type == 6) 
			{
				if (MonsterCatalog.catalog[c.monsterIdx].type != 5 && MonsterCatalog.catalog[c.monsterIdx].type != 6 && c.bossParentIdx <= -1 && !c.boss) 
				{
					return false;
				}
			}
			if (owner.playerIdx > -1 && c.playerIdx > -1 && GameStateManager.pvpMode) 
			{
				return false;
			}
			return ownerTeam == cTeam;
		}
	}
}
