/*
 * Maps trigger codes to item use, hit bursts, small sparkle bursts and message posting for a
 * character. TryTrigs switches on the code, runs the effect and returns true; an unhandled code
 * returns false with no effect. Item use and message writing run only when the character has a
 * player. The other codes only spawn particles, play sounds or start a quake through the shared
 * managers.
 */
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.audio;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.steam;
using System;
using xCharEdit;

namespace ProjectTower.character.trigs.activators {
    /// <summary>
    /// Stateless activator; each handled code runs on its own, independent of the others.
    /// </summary>
    class CharTrigItems : CharTrigActivator {
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame) {
            switch (trig) {
                case 83: {
                        Player p = c.GetPlayer();
                        if (p != null) {
                            // Fires the player's use item from location, with the steered straj
                            // scaled by 10 as its velocity.
                            p.playerInv.FireUseItem(c, location, c.trigs.GetSteeredSTraj(c) * 10);
                        }
                        break;
                    }
                case 60: {
                        // The quake is centered on c.loc, while the sounds and particles use
                        // location.
                        QuakeManager.SetQuake(0.5f, c.loc);
                        Sound.Play3DSound("hit", location);
                        Sound.Play3DSound("skinless", location);
                        // Each of the 50 passes picks a point within 50 of location and launches
                        // two particles from that point. They move outward in proportion to the
                        // offset, with X stretched by 1.25: an offset of (10, -20) gives (250,
                        // -400) for the front particle and (187.5, -300) for the back one.
                        for (int i = 0; i < 50; i++) {
                            Vector2 s = location;
                            Vector2 e = location + Rand.GetRandomVec2(-50, 50, -50, 50);

                            ParticleManager.AddAdditiveParticle(14, e, (e - s) * 20 * new Vector2(1.25f, 1), Rand.GetRandomFloat(0.5f, 2), 0, -1, -1);
                            ParticleManager.AddBackSubtractiveParticle(14, e, (e - s) * 15 * new Vector2(1.25f, 1), Rand.GetRandomFloat(0.5f, 2), 0, -1, -1);
                        }
                        break;
                    }
                case 92: {
                        Sound.Play3DSound("crystal", location);
                        for (int i = 0; i < 5; i++) {
                            // Five particles, each with a random direction scaled by 50 and a
                            // random rotation over a full turn (0 to 2π).
                            ParticleManager.AddAdditiveParticle(14, location, Rand.GetRandomVec2(-1, 1, -1, 1) * 50, Rand.GetRandomFloat(0.5f, 1), Rand.GetRandomFloat(0, (float)Math.PI * 2), 0, -1);
                        }
                        break;
                    }
                case 215: {
                        // Three particles tied to c's face and ID, each with its own random
                        // velocity range.
                        ParticleManager.AddAdditiveParticle(1, location, Rand.GetRandomVec2(-10, 10, -10, 0), Rand.GetRandomFloat(0.05f, 0.1f), 0, c.face, c.ID);
                        ParticleManager.AddAdditiveParticle(121, location, Rand.GetRandomVec2(-10, 10, -300, 0), Rand.GetRandomFloat(0.05f, 0.1f), 0, c.face, c.ID);
                        ParticleManager.AddSubtractiveParticle(136, location, Rand.GetRandomVec2(-10, 10, -200, 0), Rand.GetRandomFloat(0.05f, 0.1f), 0, c.face, c.ID);
                        break;
                    }
                case 216: {
                        // 16 passes add 32 particles, with a wider random spread than code 215.
                        for (int i = 0; i < 16; i++) {
                            ParticleManager.AddAdditiveParticle(1, location, Rand.GetRandomVec2(-100, 100, -100, 0), Rand.GetRandomFloat(0.2f, 0.5f), 0, c.face, c.ID);
                            ParticleManager.AddAdditiveParticle(121, location, Rand.GetRandomVec2(-100, 100, -300, 100), Rand.GetRandomFloat(0.05f, 0.1f), 0, c.face, c.ID);
                        }
                        break;
                    }
                case 112: {
                        for (int i = 0; i < 2; i++) {
                            // The screen position is the same on both passes, so either both
                            // passes spawn or neither does, giving up to six particles.
                            Vector2 sc = MapEdit.ScrollManager.GetScreenLoc(location);
                            // Spawns only when the point lies strictly inside the screen on both
                            // axes; a point on the edge or off-screen yields nothing.
                            if (sc.X > 0 && sc.Y > 0 && sc.X < MapEdit.ScrollManager.screenSize.X && sc.Y < MapEdit.ScrollManager.screenSize.Y) {
                                ParticleManager.AddBackAdditiveParticle(16, location, new Vector2(0), 1, 0, -1, -1);
                                ParticleManager.AddAdditiveParticle(16, location, new Vector2(0), 1, 0, -1, -1);
                                ParticleManager.AddBackAdditiveParticle(17, location, Rand.GetRandomVec2(0, 50, -200, 0), Rand.GetRandomFloat(0.1f, 0.5f), 0, -1, -1);
                            }
                        }
                        break;
                    }
                case 66: {
                        Player p = c.GetPlayer();
                        if (p != null) {
                            // Posts the message string and grammaticallyCorrect flag from the
                            // player's write-message menu level at location, with an empty string
                            // as the fourth argument; the cast throws if that menu slot holds
                            // another type.
                            SteamServiceMgr.AddMessageToWrite(p, location, ((WriteMessage)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_WRITE_MESSAGE]).GetMessageString(), "", ((WriteMessage)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_WRITE_MESSAGE]).grammaticallyCorrect);
                        }
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }
    }
}
