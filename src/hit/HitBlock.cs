/*
 * Provides helpers for blocked hits: AdjustBlockedPoiseVal scales how much poise a blocked
 * particle removes, and CheckBlocking tells whether a character is currently guarding. Both are
 * static and keep no state of their own.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectTower.character;
using ProjectTower.particles;

using MonsterEdit.monsters;


namespace ProjectTower.hit
{
	public class HitBlock
	{
		/// <summary>
		/// Scales poise by particle kind and projectile flag, adds the owner's charge, then applies
		/// the shield factor. Example: 10 with flag 133 gives 20, owner chargeVal 2 adds 100 for
		/// 120, and a shield-adjusted poise of 0.5 doubled to 1.0 leaves 120. The charge bonus is
		/// added after the flag multiplier, so it is not multiplied by it.
		/// </summary>
		public static float AdjustBlockedPoiseVal(Particle p, Character c, float poiseVal) {
			switch (p.type)
			{
				case (int)ProjectileManager.Kind.POW_RETURN:
				case (int)ProjectileManager.Kind.POW_RETURN_PLAT:
				case 61:
					// Returning particles and kind 61 have aux reset on the particle itself, a
					// side effect the caller sees.
					p.aux = 0;
					break;
				case (int)ProjectileManager.Kind.PROJECTILES:
				{
					switch (p.flags)
					{
						case 133:
						case 135:
						case 136:
						case 137:
						case 138:
						case 139:
						case 140:
						case 141:
						case 142:
						case 219:
						case 221:
						case 222:
						case 223:
						case 224:
						case 225:
						case 226:
						case 227:
						case 228:
						case 245:
						case 246:
							poiseVal = poiseVal * 2.0f;
							break;
						case 205:
						case 207:
						case 208:
						case 209:
						case 210:
						case 211:
						case 212:
						case 213:
						case 214:
							poiseVal = poiseVal * 1.8f;
							break;
						case 134: 
						case 247: 
                            poiseVal = poiseVal * 5.0f;
							break;
						case (int)ProjectileManager.Type.SALT_TORNADO_POIL_FINISH: 
							poiseVal = poiseVal * 10.0f;
							break;
						default:
							break;
					}

					// The charge bonus requires an owned particle.
					if( p.owner > -1 ) {
						if( CharMgr.character[p.owner].script.chargeVal > 0 )
							poiseVal += CharMgr.character[p.owner].script.chargeVal * 50.0f;
					}
					break;
				}
			}
			
			poiseVal = poiseVal * (c.stats.GetShieldAdjustedPoise() * 2.0f);
			
			return poiseVal;
		}
		
		/// <summary>
		/// Returns true only while the block key is held and the current animation is one of the
		/// definition's block animations or one of the fixed guard names. Holding the key during
		/// any other animation does not count.
		/// </summary>
		public static bool CheckBlocking( Character c, MonsterDef mDef ) {
			if( c.keys.keyBlock) { 
                if( c.anim.animName == mDef.blockAnim || 
					c.anim.animName == mDef.blockInAnim || 
					c.anim.animName == mDef.blockAdvAnim || 
					c.anim.animName == mDef.blockRetAnim || 
					c.anim.animName == mDef.blockAbsAnim ||
					c.anim.animName == "flyblockin" ||
					c.anim.animName == "blockfly" ||
					c.anim.animName == "blockland" ||
					c.anim.animName == "blockjump" ||
					
					c.anim.animName == "block" ||
					c.anim.animName == "blockin" ||
					c.anim.animName == "blockadv" ||
					c.anim.animName == "blockret" ||
					c.anim.animName == "blockabs" ||
					
					c.anim.animName == "dblock" ||
					c.anim.animName == "dblockin" ||
					c.anim.animName == "dblockadv" ||
					c.anim.animName == "dblockret" ||
					c.anim.animName == "dblockabs" ||
					
					c.anim.animName == "nblock" ||
					c.anim.animName == "nblockin" ||
					c.anim.animName == "nblockadv" ||
					c.anim.animName == "nblockret" ||
					c.anim.animName == "nblockabs" ||
					
					c.anim.animName == "hblock" ||
					c.anim.animName == "hblockin" ||
					c.anim.animName == "hblockadv" ||
					c.anim.animName == "hblockret" ||
					c.anim.animName == "hblockabs" ||
					
					c.anim.animName == "rblock" ||
					c.anim.animName == "rblockin" ||
					c.anim.animName == "rblockadv" ||
					c.anim.animName == "rblockret" ||
					c.anim.animName == "rblockabs" ||
					
					c.anim.animName == "bblockabs" )
						return true;
			}
			
			return false;
		}
	}
}
