/*
 * Plays the environmental effects that animation frames ask for: footstep dust and step sounds,
 * slam crashes and shockwaves, falling rubble, sparkles, and a boss step effect. Each effect is a
 * particle and/or a 3D sound at the trigger location. The method returns true for the numbers it
 * matches and false otherwise, so CharTrigMgr knows whether to offer the trigger to the remaining
 * activators.
 */
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using xCharEdit.Character;
using ProjectTower.particles;
using ProjectTower.audio;
using ProjectTower.gamestate;

namespace ProjectTower.character.trigs.activators
{
    class CharTrigEnv : CharTrigActivator
    {
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part,
            bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            switch (trig)
            {
                #region Footsteps
                //FOOTSTEPS
                case 38:
                    // Dust and the step sound only play while state is 0, the grounded value set
                    // in CharUpdateState. This keeps airborne frames silent.
                    if (c.state == 0)
                    {
                        ParticleManager.AddNormalParticle(2, location,
                            Rand.GetRandomVec2(-50f, 50f, -50f, 50f), Rand.GetRandomFloat(0.25f, 0.35f), 0f, 0, c.ID);
                        c.stats.PlayStep();
                    }
                    break;
                #endregion

                #region Crashing
                //CRASHING
                //Foot slam
                case 61:
                    Sound.Play3DSound("crash", location, 0);
                    // (face − 0.5) × −3200 turns face into a horizontal speed: face 0 gives +1600
                    // and face 1 gives −1600.
                    ParticleManager.AddNormalParticle(75, location,
                     new Vector2((((float)c.face) - 0.5f) * -3200, 0f), 0.125f, 0f, -1, c.ID
                     );
                    break;

                //Weapon slam
                case 62:
                    Sound.Play3DSound("crash", location, 0);
                    ParticleManager.AddNormalParticle(75, location,
                     new Vector2((((float)c.face) - 0.5f) * -3200, 0f), 0.125f, 0f, -1, c.ID
                     );
                    break;

                //RUBBLE
                //Foot slam
                case 58:
                    // Unlike the weapon slam below, this case uses the smaller "crash" sound and a
                    // 0.125 lifetime for the shockwave particle.
                    Sound.Play3DSound("crash", location, 0);

                    for (int i = 0; i < 5; i++)
                    {
                        // Five debris particles spray mostly upward, with Y between −500 and 0 and
                        // X within ±10.
                        ParticleManager.AddNormalParticle(20,
                            location, Rand.GetRandomVec2(-10f, 10f, -500f, 0f),
                            Rand.GetRandomFloat(1F, 2F), 0f, -1, c.ID);
                    }

                    // This factor has no minus sign, so face 0 gives −800 and face 1 gives +800,
                    // the opposite sign to the crash cases above.
                    ParticleManager.AddNormalParticle(30, location,
                     new Vector2((((float)c.face) - 0.5f) * 1600, 0f), 0.125f, 0f, -1, c.ID);
                    break;

                //Weapon slam
                case 59:
                    Sound.Play3DSound("crashbig", location, 0);

                    for (int i = 0; i < 5; i++)
                    {
                        // The debris here passes −1 where the foot-slam rubble passes c.ID.
                        ParticleManager.AddNormalParticle(20,
                            location, Rand.GetRandomVec2(-10f, 10f, -500f, 0f),
                            Rand.GetRandomFloat(1F, 2F), 0f, -1, -1);
                    }

                    ParticleManager.AddNormalParticle(30, location,
                     new Vector2((((float)c.face) - 0.5f) * 1600, 0f), 0.25f, 0f, -1, c.ID);
                    break;
                #endregion

                //PARTICLE SPARKLES - Event based
                case 11:
                    if (c.state == 0)
                    {
                        ParticleManager.AddNormalParticle(2, location,
                            Rand.GetRandomVec2(-50f, 50f, -50f, 50f), Rand.GetRandomFloat(0.5f, 1.0f), 0f, 0, c.ID);
                    }
                    break;

                //BOSS: STEP TO HUD
                case 14:
                    // The step effect is only made while wordsFrame is below 2.
                    if (GameStateManager.wordsFrame < 2)
                    {
                        c.trigs.effects.MakeStep(c, location);
                    }
                    break;

                default:
                    // Returning false lets CharTrigMgr offer the trigger to the next activator.
                    return false;
            }

            return true;
        }
    }
}
