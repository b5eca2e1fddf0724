/*
 * Spawns visual and sound effects for four trigger codes and returns false for any other. It keeps
 * no state, and every handled code returns true. Codes 170 and 241 emit radial or clustered
 * bursts, while 175 and 242 add a few particles per call.
 */
using Microsoft.Xna.Framework;
using ProjectTower.map;
using ProjectTower.particles;
using System;

namespace ProjectTower.character.trigs.activators
{
    class CharTrigSanctuary : CharTrigActivator
    {
		public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterEdit.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
		{
			switch (trig)
			{
				case 170:
					{
						ParticleManager.AddSubtractiveParticle(131, location, default(Vector2), 0f, 0f, 0, c.ID);
						// Each of 32 particles gets a uniform random angle over a full turn and a
						// speed of 500 to 600, giving a ring burst.
						for (int i = 0; i < 32; i++)
						{
							float randomFloat = Rand.GetRandomFloat(0f, 6.28318548f);
							ParticleManager.AddSubtractiveParticle(132, location, new Vector2((float)Math.Cos(randomFloat), (float)Math.Sin(randomFloat)) * Rand.GetRandomFloat(500f, 600f), 0f, 0f, 0, c.ID);
						}
						return true;
					}
				case 175:
					{
						// The velocity sways with map time: X runs from -10 to 30 and Y from -350
						// to -250 as the cosine and sine of twice the delta swing, plus random
						// jitter; no owner is set.
						ParticleManager.AddBackSubtractiveParticle(136,
							location,
							new Vector2(10f + (float)Math.Cos(MapMgr.map.delta * 2f) * 20f, -300f + (float)Math.Sin(MapMgr.map.delta * 2f) * 50f) + Rand.GetRandomVec2(-20f, 20f, -40f, 40f),
							Rand.GetRandomFloat(0.05f, 0.1f), 0f, -1, -1);
						return true;
					}
				case 241:
					{
					
						audio.Sound.Play3DSound("black", location, 0);
					
						for (int i = 0; i < 16; i++)
						{
							ParticleManager.AddAdditiveParticle(17, location, 
								Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 40f,
								Rand.GetRandomFloat(0, 0.4f), 0f, -1, -1);
						}
					
						// One offset shared by the whole burst shifts all 32 particles together,
						// and each then adds its own spread of the same scale.
						Vector2 blackRand = Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 300f;
						for (int i = 0; i < 32; i++)
						{
							ParticleManager.AddAdditiveParticle(180, location, 
								blackRand + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 300f, 
								Rand.GetRandomFloat(0.03f, 0.1f), 0, -1, -1
							);
						}
					
						return true;
					}
				case 242:
					{
						ParticleManager.AddAdditiveParticle(17, location, 
							Rand.GetRandomVec2(0f, 0f, 0f, 10f),
							Rand.GetRandomFloat(0, 0.1f), 0f, -1, -1);
						ParticleManager.AddSubtractiveParticle(45, location,
							Rand.GetRandomVec2(0f, 0f, -60f, 0f),
							Rand.GetRandomFloat(0, 0.1f), 0f, -1, -1);
						return true;
					}	
			}
			return false;
		}
    }
}
