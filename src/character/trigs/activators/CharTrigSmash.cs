/*
 * Turns ground-impact trigger codes into smash effects. Every handled code plays the same two 3D
 * sounds and adds five debris particles at location. It then adds horizontal particles whose
 * direction comes from the character's facing, from the sign of straj, or from fixed values on
 * both sides. TryTrigs returns true for handled codes and false, doing nothing, for any other;
 * only code 229 also starts a quake.
 */
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.audio;
using ProjectTower.particles;
using xCharEdit;

namespace ProjectTower.character.trigs.activators {
    /// <summary>
    /// Stateless; the cases differ only in the sprite IDs, speeds and directions they add after the
    /// shared opening.
    /// </summary>
    class CharTrigSmash : CharTrigActivator {
        /// <summary>
        /// Only trig, location, straj and c are read: location places every sound and particle, and
        /// c supplies the ID passed last to each particle and, in most cases, the facing.
        /// </summary>
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame) {
            switch (trig) {
                case 15: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            // Five debris particles, each with a random velocity from
                            // GetRandomVec2(-10, 10, -500, 0) and a random size factor from 1 to
                            // 2.
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        // Uses c.face rather than the face parameter: a face of 1 gives X 800 and
                        // a face of 0 gives -800.
                        Vector2 v = new Vector2((c.face - 0.5f) * 1600, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        // Direction follows the sign of straj.X, and zero counts as positive: a
                        // straj of (-3, 5) gives -1000, while (0, 5) gives 1000.
                        Vector2 s = new Vector2(straj.X < 0 ? -1000 : 1000, 0);
                        ParticleManager.AddNormalParticle(75, location, s, 0, 0, -1, c.ID);
                        break;
                    }
                case 243: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        Vector2 v = new Vector2((c.face - 0.5f) * 1600, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        // Unlike code 15, this sprite is sent both ways whatever straj is.
                        Vector2 s = new Vector2(-1000, 0);
                        ParticleManager.AddNormalParticle(75, location, s, 0, 0, -1, c.ID);
                        s = new Vector2(1000, 0);
                        ParticleManager.AddNormalParticle(75, location, s, 0, 0, -1, c.ID);
                        break;
                    }
                case 229: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        // Fixed at -800 and 800, the values c.face 0 or 1 would give, so each side
                        // gets one.
                        Vector2 v = new Vector2(-800, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        v = new Vector2(800, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        Vector2 s = new Vector2(-1000, 0);
                        ParticleManager.AddNormalParticle(172, location, s, 0, 0, -1, c.ID);
                        s = new Vector2(1000, 0);
                        ParticleManager.AddNormalParticle(172, location, s, 0, 0, -1, c.ID);
                        // The only smash case that starts a quake, with strength 1, centered on
                        // location.
                        QuakeManager.SetQuake(1, location);
                        break;
                    }
                case 183: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        Vector2 v = new Vector2((c.face - 0.5f) * 1600, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        // Same as code 15 except for the horizontal sprite ID.
                        Vector2 s = new Vector2(straj.X < 0 ? -1000 : 1000, 0);
                        ParticleManager.AddNormalParticle(143, location, s, 0, 0, -1, c.ID);
                        break;
                    }
                case 89: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        Vector2 v = new Vector2((c.face - 0.5f) * 1600, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        // Twice the speed of code 15, 2000 in the direction of straj.X.
                        Vector2 s = new Vector2(straj.X < 0 ? -2000 : 2000, 0);
                        ParticleManager.AddNormalParticle(79, location, s, 0, 0, -1, c.ID);
                        break;
                    }
                case 87: {
                        Sound.Play3DSound("crashbig", location);
                        Sound.Play3DSound("giantstep", location);
                        for (int i = 0; i < 5; i++) {
                            ParticleManager.AddNormalParticle(20, location, Rand.GetRandomVec2(-10, 10, -500, 0), Rand.GetRandomFloat(1, 2), 0, -1, c.ID);
                        }
                        Vector2 v = new Vector2((c.face - 0.5f) * 1600, 0);
                        ParticleManager.AddNormalParticle(30, location, v, 0.25f, 0, -1, c.ID);
                        // Sent both ways like code 243, with a different sprite ID.
                        Vector2 s = new Vector2(-1000, 0);
                        ParticleManager.AddNormalParticle(77, location, s, 0, 0, -1, c.ID);
                        s = new Vector2(1000, 0);
                        ParticleManager.AddNormalParticle(77, location, s, 0, 0, -1, c.ID);
                        break;
                    }
                default:
                    // Unhandled codes return false with no sound or particles.
                    return false;
            }
            return true;
        }
    }
}
