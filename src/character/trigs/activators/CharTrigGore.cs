/*
 * Turns animation trigger codes into gore effects for a character: blood bursts through HitGore, a
 * kill that ends a grab, and randomized blood particles whose sprite IDs depend on creature type.
 * TryTrigs is the single entry point. It switches on the trigger code, acts on the handled codes
 * and returns true, and for any other code returns false with no side effects. The grab cases read
 * the paired grabbingExe and grabbedByExe indexes into CharMgr.character, and code 161 clears both
 * of them together.
 */
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.hit;
using ProjectTower.particles;
using xCharEdit;

namespace ProjectTower.character.trigs.activators
{
    /// <summary>
    /// Stateless gore handler; each call depends only on its arguments and the shared managers it
    /// calls.
    /// </summary>
    public class CharTrigGore : CharTrigActivator
    {
        /// <summary>
        /// Only trig, location, straj and c are read. Returns true for codes 240, 161, 6 and 244
        /// even when a case does nothing, such as 161 with no grab, or 6 when GetGore() is 5 or
        /// more.
        /// </summary>
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame) {
            switch (trig) {
                case 240: {
                        // A grabbingExe of -1 means c holds no one; any other value indexes
                        // CharMgr.character, and that character is passed third, with c second.
                        if (c.grabbingExe > -1) {
                            Character co = CharMgr.character[c.grabbingExe];
                            HitGore.MakeBloodsplosion(location, c, co);
                        } else {
                            // Without a grab, the second argument is null and c itself goes third.
                            HitGore.MakeBloodsplosion(location, null, c);
                        }
                        break;
                    }
                case 161: {
                        // Nothing happens unless c holds another character, but the case still
                        // returns true.
                        if (c.grabbingExe > -1) {
                            Character co = CharMgr.character[c.grabbingExe];
                            co.anim.SetAnimation("stomped");
                            if (c.playerIdx > -1) {
                                c.GetPlayer().hitVibration = 1;
                            }
                            // The burst is made before the grab links are cleared, while co is
                            // still reached through c.grabbingExe.
                            HitGore.MakeBloodsplosion(location, c, co);
                            // Both halves of the link are reset together so neither character
                            // keeps pointing at the other; the held character's hp is then zeroed.
                            c.grabbingExe = -1;
                            co.grabbedByExe = -1;
                            co.hp = 0;
                        }
                        break;
                    }
                case 6:
                case 244: {
                        // Creature type comes from c's catalog entry, but a grabbed character
                        // takes its grabber's type, so the blood style follows the grabbing
                        // monster.
                        int creature = MonsterCatalog.catalog[c.monsterIdx].creature;
                        if (c.grabbedBy > -1) {
                            creature = MonsterCatalog.catalog[CharMgr.character[c.grabbedBy].monsterIdx].creature;
                        }
                        // Particles spawn only when GetGore() is below 5 and the creature falls in
                        // the HUMAN to MACHINE enum range or is ALIEN; all other types get
                        // nothing.
                        if (c.anim.GetGore() < 5) {
                            if ((creature >= (int)CreatureType.HUMAN &&
                                creature <= (int)CreatureType.MACHINE) ||
                                creature == (int)CreatureType.ALIEN) {
                                // init IDs for human blood particles
                                int skullBlood = 4;
                                int aniBlood = 13;
                                int meatBlood = 6;
                                int braiBlood = 146;
                                // UNDEAD and SLIME swap in their own IDs; MACHINE, and any other
                                // accepted type, keeps the defaults above.
                                switch (creature) {
                                    case (int)CreatureType.UNDEAD: {
                                            skullBlood = 84;
                                            aniBlood = 85;
                                            meatBlood = 87;
                                            braiBlood = 147;
                                            break;
                                        }
                                    case (int)CreatureType.SLIME: {
                                            skullBlood = 88;
                                            aniBlood = 89;
                                            meatBlood = 90;
                                            // -1 turns off the braiBlood branch below, so slime
                                            // always takes the meatBlood path.
                                            braiBlood = -1;
                                            break;
                                        }
                                    case (int)CreatureType.MACHINE: {
                                            break;
                                        }
                                }
                                // Y is mirrored, so a straj of (3, 4) becomes (3, -4).
                                straj = straj * new Vector2(1, -1);

                                // Code 244 discards the incoming direction and uses
                                // GetRandomVec2(-1, 1, -10, 0) instead, so the mirroring above
                                // only affects code 6.
                                if (trig == 244) {
                                    straj = Rand.GetRandomVec2(-1, 1, -10, 0);
                                }
                                // sizeScale stays 1, so each size below is just its random range.
                                float sizeScale = 1;

                                // Picks one of two main sprites at even odds; the velocity is
                                // straj times a factor from 1 to 50, plus jitter from
                                // GetRandomVec2(-50, 50, -50, 50).
                                if (Rand.CoinToss(0.5f)) {
                                    ParticleManager.AddSubtractiveParticle(skullBlood, location,
                                                                           straj * Rand.GetRandomFloat(1, 50) + Rand.GetRandomVec2(-50, 50, -50, 50),
                                                                           Rand.GetRandomFloat(0.5f, 1) * sizeScale, 0, 0, c.ID);

                                } else {
                                    ParticleManager.AddNormalParticle(aniBlood, location,
                                                                           straj * Rand.GetRandomFloat(1, 50) + Rand.GetRandomVec2(-50, 50, -50, 50),
                                                                           Rand.GetRandomFloat(0.5f, 1) * sizeScale, 0, 0, c.ID);
                                }

                                // When braiBlood exists, half the time a smaller piece is spawned
                                // one straj ahead of location with wider horizontal jitter,
                                // together with a back refract particle on a similar path.
                                if (braiBlood > -1 && Rand.CoinToss(0.5f)) {
                                    int j = ParticleManager.AddSubtractiveParticle(braiBlood, location + straj,
                                                                           straj * Rand.GetRandomFloat(1, 50) + Rand.GetRandomVec2(-150, 150, -50, 50),
                                                                           Rand.GetRandomFloat(0.2f, 0.4f) * sizeScale, 0, 0, c.ID);
                                    // The add call can return -1, so the index is checked before
                                    // aux is set on that entry of particleList[3].
                                    if (j > -1) {
                                        ParticleManager.particleList[3].particle[j].aux = 1;
                                    }
                                    ParticleManager.AddBackRefractParticle(148, location + straj,
                                                       straj * Rand.GetRandomFloat(1, 50) + Rand.GetRandomVec2(-150, 150, -50, 50),
                                                       Rand.GetRandomFloat(0.2f, 0.4f) * sizeScale, 0, 0, c.ID);

                                } else {
                                    int j = ParticleManager.AddSubtractiveParticle(meatBlood, location,
                                                                           straj * Rand.GetRandomFloat(1, 50) + Rand.GetRandomVec2(-50, 50, -50, 50),
                                                                           Rand.GetRandomFloat(0.5f, 1) * sizeScale, 0, 0, c.ID);
                                    // Otherwise a meatBlood particle is added at location, and
                                    // only one in five of them (CoinToss 0.2) gets aux set.
                                    if (j > -1 && Rand.CoinToss(0.2f)) {
                                        ParticleManager.particleList[3].particle[j].aux = 1;
                                    }
                                }
                            }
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
