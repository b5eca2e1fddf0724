/*
 * Spawns trap projectiles for three trigger codes and returns false for any other. Codes 105 and
 * 106 launch a flame particle with three sparks. Code 106 links each flame to the previous one
 * through aux and c.trigs.lastFlame, while 105 always leaves the chain empty. Code 177 fires one
 * particle sideways in the facing direction.
 */
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.particles;

namespace ProjectTower.character.trigs.activators
{
    public class CharTrigTraps : CharTrigActivator
    {
		public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterEdit.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
		{
		 	switch (trig)
		 	{
		 		case 105:
				case 106:
					{
						Sound.PlaySpre((trig == 105) ? 16 : 17, location, 0);
						if (c.update.hitSwipeFrame > 0.5f)
						{
							c.update.hitSwipeFrame = 0f;
							c.update.hitSwipeCount = 0;
						}
						// Code 105 keeps only a tenth of this velocity, about 5 per unit of straj,
						// while 106 adds up to 50 of vertical scatter and stretches X by up to
						// 1.4.
						Vector2 vector = straj * Rand.GetRandomVec2(0.9f, 1.1f, -1.1f, -0.9f) * 50f;
						if (trig == 105)
						{
							vector *= 0.1f;
						}
						else
						{
							vector.Y += Rand.GetRandomFloat(-1f, 1f) * 50f;
							vector.X *= Rand.GetRandomFloat(1f, 1.4f);
						}
						// Flames from 105 have no owner (-1), while flames from 106 belong to c.
						int num = ParticleManager.AddAdditiveParticle(100, location, vector, 1f, 0f, -1, (trig == 105) ? -1 : c.ID);
						for (int i = 0; i < 3; i++)
						{
							Vector2 randomVec = vector + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(400f, 400f);
							ParticleManager.AddBackAdditiveParticle(80, location, randomVec, Rand.GetRandomFloat(0f, 1f), Trig.GetAngle(default(Vector2), randomVec), -1, c.ID);
						}
						if (num > -1)
						{
							if (lastFlame > -1 && trig == 106)
							{
								ParticleManager.particleList[5].particle[num].aux = lastFlame;
							}
							else
							{
								ParticleManager.particleList[5].particle[num].aux = -1;
							}
						}
						if (trig == 105)
						{
							lastFlame = -1;
						}
						else
						{
							lastFlame = num;
						}
						c.trigs.lastFlame = lastFlame;
						return true;
					}
			 	case 177:
			 		{
			 			// Face 1 gives a velocity of (300, -10) and any other face (-300, -10);
			 			// face is also passed in as the flags.
			 			ParticleManager.AddNormalParticle(142, location, new Vector2((float)((c.face == 1) ? 1 : -1), 1f) * new Vector2(300f, -10f), 0f, rotation, c.face, c.ID);
			 			return true;
			 		}	
			}
			return false;
		}
    }
}
