/*
 * Simulates a fired bolt whose state lives in aux: 1 is flight, 0 is a bounced bolt tumbling away,
 * and 2 is a stuck bolt fading in place. Update moves the bolt itself instead of calling the base
 * update, and it counts frame down from 5 as a lifetime. During flight it switches state on
 * terrain or character hits. The owner's equipped ammo, read from loadout column 1 and the loot
 * catalog, picks the trail effects and, through CheckAmmoPierce, whether a hit lets the bolt
 * continue. Draw keeps the sprite aligned with velocity only during flight.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.hit;
namespace ProjectTower.particles.particles.proj
{
    internal class Bolt : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 5f;
            p.rotation = Trig.GetAngle(new Vector2(), traj);
            p.aux = 1;
            // piercedIds belongs to the Particle passed in, so every entry is reset to -1 here
            // before the bolt flies.
            for (int i = 0; i < p.piercedIds.Length; i++)
                p.piercedIds[i] = -1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // A stuck bolt neither moves nor spins; it spends the 0.5 set on impact and is removed
            // when that runs out.
            if (p.aux == 2)
            {
                p.frame -= frameTime;
                if (p.frame <= 0f)
                    p.exists = false;
            }
            else
            {
                var prevFrame = p.frame;
                // Flight gravity is 500 per unit of frameTime, and a tumbling bolt gets 1000 more
                // below, 1500 in all.
                p.traj.Y += frameTime * 500f;
                var prevLoc = p.loc;
                p.loc += p.traj * frameTime;
                p.frame -= frameTime;
                if (p.frame <= 0f)
                    p.exists = false;
                if (p.aux == 0)
                {
                    p.traj.Y += frameTime * 1000f;
                    p.rotation += p.rDir * frameTime;
                }

                if (p.aux == 1)
                {
                    // Terrain contact is a coin toss. The bolt either steps back and bounces (aux
                    // 0) with a random spin, X scaled by -0.1 to 0.01 (800 becomes -80 to 8) and a
                    // new Y of -600 to -300, or it sticks (aux 2) for 0.5.
                    if (CharCols.TestCol(p.loc))
                    {
                        if (Rand.CoinToss(0.5f))
                        {
                            p.aux = 0;
                            p.loc = prevLoc;
                            p.rDir = Rand.GetRandomFloat(-15f, 15f);
                            p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
                            p.traj.Y = Rand.GetRandomFloat(-600f, -300f);
                        }
                        else
                        {
                            p.aux = 2;
                            p.frame = 0.5f;
                        }
                    }

                    // The else belongs to the inner if. It runs when a character is hit on a tick
                    // where the terrain check already moved aux to 0 or 2, and it knocks the bolt
                    // back with a spin of -10 to 10.
                    if (HitManager.CheckHit(p))
                        if (p.aux == 1)
                        {
                            // Still in flight, the bolt passes on with pierce ammo and otherwise
                            // sticks for 0.5.
                            if (!CheckAmmoPierce(p))
                            {
                                p.aux = 2;
                                p.frame = 0.5f;
                            }
                        }
                        else
                        {
                            p.loc = prevLoc;
                            p.rDir = Rand.GetRandomFloat(-10f, 10f);
                            p.traj.X *= Rand.GetRandomFloat(-0.1f, 0.01f);
                            p.traj.Y = Rand.GetRandomFloat(-600f, -300f);
                        }

                    // For the first 0.1 of life, each 1/60 crossing adds a puff sized by time
                    // since launch: frame 4.95 gives (5 - 4.95) × 10 = 0.5, times a random 0.5 to
                    // 1.
                    if (p.frame > 4.9f && (int)(p.frame * 60f) != (int)(prevFrame * 60f))
                        ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1f) * (5f - p.frame) * 10f, 0.0f, 0, -1);
                    // Each 1/30 crossing adds a small type-12 particle, about half as often as the
                    // 1/60 effects.
                    if ((int)(p.frame * 30f) != (int)(prevFrame * 30f))
                        ParticleManager.AddNormalParticle(12, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.1f, 0.2f), 0.0f, 0, -1);
                    if ((int)(p.frame * 60f) != (int)(prevFrame * 60f))
                    {
                        // Ammo effects need a real owner, and the checks keep catalogIdx - 128
                        // inside catalog category 0 before it is used as an index. Loot flags 1
                        // and 14 pick additive or subtractive trails, and other values add nothing
                        // here.
                        if (p.owner > -1)
                        {
                            var character = CharMgr.character[p.owner];
                            if (character.equipment.active && character.equipment.loadout[character.equipment.loadoutIdx, 1].category == 0 &&
                                character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx >= 128 &&
                                character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx - 128 <
                                LootEdit.loot.LootCatalog.category[0].loot.Length)
                            {
                                var flags = LootEdit.loot.LootCatalog.category[0].loot[
                                    character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx - 128].flags;
                                if (flags == 1)
                                {
                                    for (var index = 0; index < 2; ++index)
                                        ParticleManager.AddAdditiveParticle(1,
                                            p.loc + p.traj * Rand.GetRandomFloat(0.0f, 0.05f),
                                            p.traj * 0.025f + Rand.GetRandomVec2(-10f, 10f, 0.0f, -80f),
                                            Rand.GetRandomFloat(0.1f, 0.25f), 0.0f, 0, -1);
                                }
                                else
                                {
                                    if (flags == 14)
                                    {
                                        for (var index = 0; index < 2; ++index)
                                        {
                                            ParticleManager.AddSubtractiveParticle(45,
                                                p.loc + p.traj * Rand.GetRandomFloat(0.0f, 0.05f),
                                                p.traj * 0.025f + Rand.GetRandomVec2(-10f, 10f, 0.0f, -80f),
                                                Rand.GetRandomFloat(0.05f, 0.125f), 0.0f, 0, -1);
                                        }
                                    }
                                }
                            }
                        }

                        // The bolt's own flags add a separate trail: 12 adds the additive pair
                        // plus a back-subtractive particle, 14 adds the subtractive pair, and
                        // other values add nothing. Ammo flags 14 together with particle flags 14
                        // emit both pairs.
                        int particleFlags = p.flags;
                        switch (particleFlags)
                        {
                            case 12:
                                for (var index = 0; index < 2; ++index)
                                    ParticleManager.AddAdditiveParticle(1,
                                        p.loc + p.traj * Rand.GetRandomFloat(0.0f, 0.05f),
                                        p.traj * 0.025f + Rand.GetRandomVec2(-10f, 10f, 0.0f, -80f),
                                        Rand.GetRandomFloat(0.1f, 0.25f), 0.0f, 0, -1);
                                ParticleManager.AddBackSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10f, 100f, -300f, 0.0f),
                                    Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1f, 1f), 0, 0);
                                break;
                            case 14:
                                for (var index = 0; index < 2; ++index)
                                {
                                    ParticleManager.AddSubtractiveParticle(45,
                                        p.loc + p.traj * Rand.GetRandomFloat(0.0f, 0.05f),
                                        p.traj * 0.025f + Rand.GetRandomVec2(-10f, 10f, 0.0f, -80f),
                                        Rand.GetRandomFloat(0.05f, 0.125f), 0.0f, 0, -1);
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Only in flight is the sprite re-aimed along traj; a tumbling bolt keeps its spun
            // angle and a stuck one keeps its last angle.
            if (p.aux == 1)
                p.rotation = Trig.GetAngle(new Vector2(), p.traj);
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 119,
                new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1f, 1f, 1f, p.frame * 2f);
            base.Draw(p, brite);
        }

        /// <summary>
        /// Returns true only when the owner exists, equipment is active, and slot 1 of the current
        /// loadout is category 0 with an in-range catalogIdx of at least 128 whose catalog flags
        /// equal 16. Every other case, including owner -1, returns false.
        /// </summary>
        public static bool CheckAmmoPierce(Particle p)
        {
            if (p.owner > -1)
            {
                var character = CharMgr.character[p.owner];
                if (character.equipment.active && character.equipment.loadout[character.equipment.loadoutIdx, 1].category == 0 &&
                    character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx >= 128 &&
                    character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx - 128 <
                    LootEdit.loot.LootCatalog.category[0].loot.Length &&
                    LootEdit.loot.LootCatalog.category[0].loot[
                        character.equipment.loadout[character.equipment.loadoutIdx, 1].catalogIdx - 128].flags == 16)
                    return true;
            }

            return false;
        }
    }
}
