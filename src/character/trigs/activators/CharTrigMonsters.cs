/*
 * Turns a numeric trigger raised by a monster's animation into its effects: particle spawns, 3D
 * sounds, screen quakes, a hit arc, and in some cases new characters that follow or replace the
 * caller. TryTrigs switches on the trigger id and returns true when a case matched and false
 * otherwise. Most cases read the caller's facing, AI target and the straj direction, then write
 * into the static pools of ParticleManager and CharMgr or into the caller itself. An index
 * returned by an Add call is used on the matching pool (particleList[5] after additive, [4] after
 * normal, [3] after subtractive) to set aux, and only when it is above -1.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.hit;
using ProjectTower.particles;
using Vector2 = Microsoft.Xna.Framework.Vector2;


namespace ProjectTower.character.trigs.activators
{
    public class CharTrigMonsters : CharTrigActivator
    {
        /// <summary>
        /// Every case except the default returns true, even when a spawn inside it fails. straj is
        /// a Vector2 struct passed by value, so a case that reassigns or normalizes it changes only
        /// its own copy. The same holds for lastFlame; the flame cases store their result in
        /// c.trigs.lastFlame so the next call can read it.
        /// </summary>
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part, bool continuous, MonsterEdit.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            switch (trig)
            {
                // Sends one horizontal shot at speed 500 in the direction of straj's X sign. An X
                // of exactly zero counts as negative and gives -500.
                case 85:
                    ParticleManager.AddAdditiveParticle(70, location, new Vector2((straj.X > 0 ? 1f : -1f) * 500f, 0), 0, 0, 0, c.ID);
                    break;
                // Same shot as trigger 85, but the new additive particle is marked with aux 5.
                case 169:
                    int p = ParticleManager.AddAdditiveParticle(70, location, new Vector2((straj.X > 0 ? 1f : -1f) * 500f, 0), 0, 0, 0, c.ID);
                    if(p>-1)
                    {
                        ParticleManager.particleList[5].particle[p].aux = 5;
                    }
                    break;
                // With a 0.5 chance, adds a particle that heads against straj's X sign and toward
                // negative Y, and passes the AI target index. For straj.X = 3 the base is (-1,
                // -1), and each component is scaled by a random 0.1 to 1 and then by 2500. A
                // stationary particle of the same type is always added after it.
                case 198:
                    if (Rand.CoinToss(0.5f))
                    {
                        ParticleManager.AddAdditiveParticle(159, location, new Vector2((straj.X > 0 ? 1f : -1f)*-1, -1f) * Rand.GetRandomVec2(0.1f, 1f, 0.1f, 1f)*2500, 0, 0, c.charAI.targetIdx, c.ID);
                    }
                    ParticleManager.AddAdditiveParticle(159, location, new Vector2(), 0, 0, -1, c.ID);
                    break;
                case 152:
                    for (int i = 0; i < 3; i++)
                    {
                        // The three shots fan around straj's angle at offsets -0.2, 0 and +0.2
                        // radians. Their velocity is built from cos and negated sin, so it is a
                        // unit vector with Y flipped.
                        float in1 = Trig.GetAngle(straj, new Vector2());
                        in1 += (i - 1) * 0.2f;
                        int p1 = ParticleManager.AddAdditiveParticle(70, location, new Vector2((float)Math.Cos(in1), -(float)Math.Sin(in1)), 0, 0, 0, c.ID);
                        if (p1 > -1)
                        {
                            ParticleManager.particleList[5].particle[p1].aux = 3;
                        }
                    }

                    break;
                // i runs from -4 to 5, which gives ten normal particles. They share the horizontal
                // speed of ±500, and their Y speeds step by 400 from -1600 up to 2000. Each one is
                // marked with aux 1 in the normal pool.
                case 121:
                    for (int i = -4; i < 6; i++)
                    {
                        int p2 = ParticleManager.AddNormalParticle(70, location, new Vector2((straj.X > 0 ? 1f : -1f) * 500f, i * 400), 0, 0, 0, c.ID);
                        if (p2 > -1)
                        {
                            ParticleManager.particleList[4].particle[p2].aux = 1;
                        }
                    }
                    break;
                case 122:
                    Sound.Play3DSound("darkspray", location, 0);
                    // The velocity is straj with Y negated, plus a random vertical jitter between
                    // -10 and 10.
                    int a = ParticleManager.AddAdditiveParticle(70, location, straj * new Vector2(1, -1) + new Vector2(0, Rand.GetRandomFloat(-10, 10)), 0, 0, 0, c.ID);
                    if(a>-1)
                    {
                        ParticleManager.particleList[5].particle[a].aux = 4;
                    }
                    break;
                case 188:
                    for (int i = 0; i < 8; i++)
                    {
                        // Eight shots spaced 2π/8 (about 0.785 rad) apart. Each shot adds its own
                        // random 0 to 1 radian offset, so the spacing is uneven. All eight travel
                        // at speed 1000 with aux 7.
                        float in2 = (i / 8f) * MathHelper.Pi * 2 + Rand.GetRandomFloat(0, 1);
                        int p4 = ParticleManager.AddAdditiveParticle(70, location, new Vector2((float)Math.Cos(in2), (float)Math.Sin(in2)) * 1000, 0, 0, 0, c.ID);

                        if (p4 > -1)
                        {
                            ParticleManager.particleList[5].particle[p4].aux = 7;
                        }
                    }
                    break;
                case 182:
                    // straj has its Y flipped first and is kept as the fallback direction.
                    straj = straj * new Vector2(1f, -1f);
                    // Aiming uses the target only when the target's catalog type is neither 5 nor
                    // 6.
                    if(c.charAI.targetIdx>-1 && MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[c.charAI.targetIdx].monsterIdx].type!= 5 && 
                        MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[c.charAI.targetIdx].monsterIdx].type != 6)
                    {
                        // Aims at a point 60 units above the target's location, measured from the
                        // spawn point.
                        Vector2 vec2 = (CharMgr.character[c.charAI.targetIdx].loc + new Vector2(0, -60) )- location;
                        // The aimed vector is dropped when it points to negative X while c.face is
                        // 1, or to positive X while c.face is 0. In that case the flipped straj is
                        // used instead.
                        if (!(c.face == 1 && vec2.X < 0 || c.face == 0 && vec2.X > 0))
                        {
                            straj = vec2;
                        }
                    }
    
                    int p5 = ParticleManager.AddAdditiveParticle(70, location, straj, 0, 0, 0, c.ID);
                    if (p5 > -1)
                    {
                        ParticleManager.particleList[5].particle[p5].aux = 6;
                    }
                    break;
                // Three particles of type 71. The first goes into pool 2 and the other two into
                // pool 5. Trigger 168 also marks them with aux 5.
                case 84:
                case 168:
                    for (int i = 0; i < 3; i++)
                    {
                        float in4 = 0;
                        // in4 scales the spread by warp progress. warpOutFrame is checked second,
                        // so it wins when both frames are set, and the value becomes 1 minus that
                        // frame.
                        if(c.update.warpInFrame>0)
                        {
                            in4 = c.update.warpInFrame;
                        }
                        if (c.update.warpOutFrame > 0)
                        {
                            in4 = 1- c.update.warpOutFrame;
                        }
                        // Position jitter is ±60·in4 on X and ±100·in4 on Y, and extra vertical
                        // velocity is ±50·in4. For warpInFrame 0.5 that is ±30, ±50 and ±25. With
                        // no warp, in4 is 0 and the particles spawn exactly at location.
                        int p6 = ParticleManager.AddParticle(i==0?2:5, 71, location + Rand.GetRandomVec2(in4*- 60, in4 * 60, -in4 * 100, in4 * 100), Rand.GetRandomVec2(-5, 5, -5, 5) + Rand.GetRandomVec2(0, 0, -in4 * 50, in4 * 50), Rand.GetRandomFloat(0.125f, 0.7f), 0, 0, c.ID);
                        // The back-refract particle is added once per trigger, on the first pass,
                        // and only when in4 is not positive, that is, outside a warp.
                        if (in4 <= 0 && i == 0)
                        {
                            ParticleManager.AddBackRefractParticle(63, location, Rand.GetRandomVec2(-80, 80, -200, 0), Rand.GetRandomFloat(0.125f, 0.5f), 0, -1, -1);
                        }
                        // The pool index must match the one passed to AddParticle above, or aux
                        // would land on an unrelated particle.
                        if (trig == 168 && p6 > -1)
                        {
                            ParticleManager.particleList[i == 0 ? 2 : 5].particle[p6].aux = 5;
                        }
                    }
                    break;
                // Same warp-scaled spawn as triggers 84 and 168, but each particle is marked with
                // aux 1.
                case 120:
                    for (int i = 0; i < 3; i++)
                    {
                        float in5 = 0;
                        if (c.update.warpInFrame > 0)
                        {
                            in5 = c.update.warpInFrame;
                        }
                        if (c.update.warpOutFrame > 0)
                        {
                            in5 = 1 - c.update.warpOutFrame;
                        }
                        int p7 = ParticleManager.AddParticle(i == 0 ? 2 : 5, 71, location + Rand.GetRandomVec2(in5 * - 60, in5 * 60, -in5 * 100, in5 * 100), Rand.GetRandomVec2(-5, 5, -5, 5) + Rand.GetRandomVec2(0, 0, -in5 * 50, in5 * 50), Rand.GetRandomFloat(0.125f, 0.7f), 0, 0, c.ID);
                        if (p7 > -1)
                        {
                            ParticleManager.particleList[i == 0 ? 2 : 5].particle[p7].aux =1;
                        }
                        if (in5 <= 0 && i == 0)
                        {
                            ParticleManager.AddBackRefractParticle(63, location, Rand.GetRandomVec2(-80, 80, -200, 0), Rand.GetRandomFloat(0.125f, 0.5f), 0, -1, -1);
                        }
                    }
                    break;
                // Same warp-scaled spawn as trigger 120, but each particle is marked with aux 6.
                case 181:
                    for (int i = 0; i < 3; i++)
                    {
                        float in5 = 0;
                        if (c.update.warpInFrame > 0)
                        {
                            in5 = c.update.warpInFrame;
                        }
                        if (c.update.warpOutFrame > 0)
                        {
                            in5 = 1 - c.update.warpOutFrame;
                        }
                        int p7 = ParticleManager.AddParticle(i == 0 ? 2 : 5, 71, location + Rand.GetRandomVec2(in5 * -60, in5 * 60, -in5 * 100, in5 * 100), Rand.GetRandomVec2(-5, 5, -5, 5) + Rand.GetRandomVec2(0, 0, -in5 * 50, in5 * 50), Rand.GetRandomFloat(0.125f, 0.7f), 0, 0, c.ID);
                        if (p7 > -1)
                        {
                            ParticleManager.particleList[i == 0 ? 2 : 5].particle[p7].aux = 6;
                        }
                        if (in5 <= 0 && i == 0)
                        {
                            ParticleManager.AddBackRefractParticle(63, location, Rand.GetRandomVec2(-80, 80, -200, 0), Rand.GetRandomFloat(0.125f, 0.5f), 0, -1, -1);
                        }
                    }
                    break;
                case 237:
                    // A strike effect: quake, sound, five sparks, a sized sprite, a damaging arc,
                    // and a closing type 5 particle tagged with this trigger id.
                    QuakeManager.SetQuake(0.6f, location);
                    Sound.Play3DSound("holybolt", location, 0);
                    for (int i = 0; i < 5; i++)
                    {
                        // Only the X of straj is negated here, not Y. The speed is a random
                        // multiple from 0 to 10 of straj's length, and the rotation is straj's
                        // angle.
                        int p8 = ParticleManager.AddAdditiveParticle(125, location, straj * new Vector2(-1, 1) * Rand.GetRandomFloat(0, 10), Rand.GetRandomFloat(0, 5), Trig.GetAngle(straj, new Vector2()), 2, c.ID);
                        if (p8 > -1)
                        {
                            ParticleManager.particleList[5].particle[p8].aux = 10;
                        }
                    }
                    // The size vector takes scaling's X negated unless flip is set, and scaling's
                    // Y negated unless face is 0. It is then scaled by a random 0.8 to 1.1 on each
                    // axis. The same signed vector appears in the next two calls.
                    ParticleManager.AddNormalParticle(9, location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y) * Rand.GetRandomVec2(0.8f, 1.1f, 0.8f, 1.1f), 0, part.rotation + Rand.GetRandomFloat(-0.05f, 0.05f), flip?1:0, c.ID);
                    // The hit arc uses half the signed scaling and the part's rotation, and it is
                    // owned by c.ID.
                    HitManager.AddArc(location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y)*0.5f, part.rotation, c.ID, 10,1);
                    ParticleManager.AddNormalParticle(5, location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y), 0, part.rotation, trig, c.ID);
                    break;
                case 80:
                    // c.face is passed as the particle flags.
                    ParticleManager.AddNormalParticle(48, location, new Vector2(), 0, 0, c.face, c.ID);
                    break;
                case 197:
                    // Like trigger 80, this passes c.face, but the owner is -1 instead of c.ID.
                    ParticleManager.AddAdditiveParticle(157, location, new Vector2(), 0, 0, c.face, -1);
                    break;
                case 113:
                    // The velocity is the raw straj times 10 with no Y flip. The type 5 particle
                    // uses the same signed scaling as trigger 237.
                    ParticleManager.AddAdditiveParticle(46, location, straj * 10, Rand.GetRandomFloat(0, 1), 0, -1, c.ID);
                    ParticleManager.AddNormalParticle(5, location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y), 0, part.rotation, trig, c.ID);
                    break;
                case 81:
                    // straj with Y flipped, times 15.
                    ParticleManager.AddNormalParticle(51, location, straj * 15 * new Vector2(1, -1), 0, 0, 0, c.ID);
                    break;
                case 185:
                    ParticleManager.AddNormalParticle(144, location, new Vector2(), 0, 0, 0, c.ID);
                    break;
                case 93:
                    // Four particles at the same spot with flags 0, 1, 2 and 3.
                    for (int i = 0; i < 4; i++)
                    {
                        ParticleManager.AddAdditiveParticle(92, location, new Vector2(), 0, 0, i, c.ID);
                    }
                    break;
                case 94:
                    for (int i = 0; i < 4; i++)
                    {
                        int p9 = ParticleManager.AddAdditiveParticle(92, location, new Vector2(), 0, 0, i, c.ID);
                        if(p9>-1)
                        {
                            ParticleManager.particleList[5].particle[p9].aux = 2;
                            // The traj field stores the spawn location rather than a velocity.
                            ParticleManager.particleList[5].particle[p9].traj = location;
                        }
                    }
                    break;
                case 95:
                    // Normalize, flip Y, scale to 500, then subtract 200 from Y. For straj (3, 4)
                    // this gives (0.6, 0.8), then (300, -400), then (300, -600). The three shots
                    // use multipliers 1, 1.6 and 2.2, for example (660, -1320) for the last.
                    straj.Normalize();
                    Vector2 traj = straj * new Vector2(1, -1) * 500f;
                    traj.Y -= 200;
                    for (int i = 0; i < 3; i++)
                    {
                        int p10 = ParticleManager.AddNormalParticle(94, location, traj * (i * 0.6f + 1), 0, 0, -1, c.ID);
                        if(p10>-1)
                        {
                            ParticleManager.particleList[4].particle[p10].aux = 0;
                        }
                    }
                    break;
                // Same three-shot throw as trigger 95, with aux 1 instead of 0.
                case 217:
                    straj.Normalize();
                    Vector2 traj1 = straj * new Vector2(1, -1) * 500f;
                    traj1.Y -= 200;
                    for (int i = 0; i < 3; i++)
                    {
                        int p10 = ParticleManager.AddNormalParticle(94, location, traj1 * (i * 0.6f + 1), 0, 0, -1, c.ID);
                        if (p10 > -1)
                        {
                            ParticleManager.particleList[4].particle[p10].aux = 1;
                        }
                    }
                    break;
                case 97:
                    // Same as trigger 95 but a single shot with no Y offset.
                    straj.Normalize();
                    Vector2 traj2 = straj * new Vector2(1, -1) * 500f;
                    ParticleManager.AddNormalParticle(97, location, traj2, 0, 0, -1, c.ID);
                    break;
                case 96:
                    // A single throw with a larger offset of 400 subtracted from Y.
                    straj.Normalize();
                    Vector2 traj3 = straj * new Vector2(1, -1) * 500f;
                    traj3.Y -= 400f;
                    ParticleManager.AddNormalParticle(95, location, traj3, 0, 0, -1, c.ID);
                    break;
                case 203:
                    ParticleManager.AddBackNormalParticle(160, location, new Vector2(), 0, 0, -1, c.ID);
                    break;
                case 231:
                    // Default throw: normalized straj with Y flipped, at speed 1000. Monsters with
                    // no player index and a live target replace it with a lob from Trig.GetLobVec.
                    straj.Normalize();
                    Vector2 traj4 = straj * new Vector2(1, -1) * 1000f;
                    if(c.playerIdx == -1 && c.charAI.targetIdx>-1)
                    {
                        // The lob aims at the target's location with a random offset of ±5 on X
                        // and about -30 to -40 on Y.
                        Vector2 lobvec = Trig.GetLobVec(location, CharMgr.character[c.charAI.targetIdx].loc + Rand.GetRandomVec2(-5f, 5f, -30, -40), 15f, 80f, 2500, -1300);
                        // The lob is used only when both components are nonzero. A zero in either
                        // one keeps the straight throw.
                        if (lobvec.X != 0 && lobvec.Y != 0)
                        {
                            traj4 = lobvec;
                        }
                    }
                    ParticleManager.AddNormalParticle(174, location, traj4, 0, part.rotation, 69, c.ID);
                    break;
                case 236:
                    // Snaps straj to a horizontal unit vector. X of 0 falls to -1. The shot then
                    // travels at speed 1000.
                    if (straj.X > 0)
                    {
                        straj = new Vector2(1, 0);
                    }else
                    {
                        straj = new Vector2(-1, 0);
                    }
                    ParticleManager.AddNormalParticle(176, location, straj * new Vector2(1000), 0, 0, 0, c.ID);
                    break;
                case 82:
                    // Same lob logic as trigger 231, but spawns particle type 52.
                    straj.Normalize();
                    Vector2 traj5 = straj * new Vector2(1, -1) * 1000f;
                    if (c.playerIdx == -1 && c.charAI.targetIdx > -1)
                    {
                        Vector2 lobvec = Trig.GetLobVec(location, CharMgr.character[c.charAI.targetIdx].loc + Rand.GetRandomVec2(-5f, 5f, -30, -40), 15f, 80f, 2500, -1300);
                        if (lobvec.X != 0 && lobvec.Y != 0)
                        {
                            traj5 = lobvec;
                        }
                    }
                    ParticleManager.AddNormalParticle(52, location, traj5, 0, part.rotation, 69, c.ID);
                    break;
                case 178:
                    // Same lob logic as trigger 82, with flags 143 instead of 69.
                    straj.Normalize();
                    Vector2 traj6 = straj * new Vector2(1, -1) * 1000f;
                    if (c.playerIdx == -1 && c.charAI.targetIdx > -1)
                    {
                        Vector2 lobvec = Trig.GetLobVec(location, CharMgr.character[c.charAI.targetIdx].loc + Rand.GetRandomVec2(-5f, 5f, -30, -40), 15f, 80f, 2500, -1300);
                        if (lobvec.X != 0 && lobvec.Y != 0)
                        {
                            traj6 = lobvec;
                        }
                    }
                    ParticleManager.AddNormalParticle(52, location, traj6, 0, part.rotation, 143, c.ID);
                    break;
                case 162:
                    // A straight throw at speed 1000 with Y flipped. The trigger id is passed as
                    // the flags.
                    straj.Normalize();
                    Vector2 traj7 = straj * new Vector2(1, -1) * 1000f;
                    ParticleManager.AddNormalParticle(123, location, traj7, 0, part.rotation, trig, c.ID);
                    break;
                case 119:
                    straj.Normalize();
                    // Unlike the lob cases, the aim here is measured from c.loc, not from the
                    // spawn point. The target point gets a random offset of ±10 on X and 0 to -100
                    // on Y.
                    Vector2 traj9 = straj * new Vector2(1, -1) * 1000f;
                    if (c.playerIdx == -1 && c.charAI.targetIdx > -1)
                    {
                        Vector2 cvec = ((CharMgr.character[c.charAI.targetIdx].loc + Rand.GetRandomVec2(-10, 10, -100, 0)) - c.loc);
                        // The zero check comes before Normalize, so a target exactly at the aim
                        // point keeps the default throw. Otherwise the throw becomes a unit vector
                        // times 1200.
                        if(cvec.X != 0 || cvec.Y != 0)
                        {
                            cvec.Normalize();
                            traj9 = cvec * 1200;
                        }
                    }
                    ParticleManager.AddNormalParticle(61, location, traj9, 0, part.rotation, 62, c.ID);
                    break;
                case 143:
                    // Y-flipped straj times 40, with each axis scaled by a random 0.7 to 1.1.
                    ParticleManager.AddAdditiveParticle(116, location, straj * new Vector2(1, -1) * 40 * Rand.GetRandomVec2(0.7f, 1.1f, 0.7f, 1.1f), 0, 0, -1, c.ID);
                    break;
                case 196:
                    // The spawn point moves 300 units above the AI target when there is one.
                    // Otherwise it stays at location.
                    Vector2 p11 = location;
                    if(c.charAI.targetIdx>-1)
                    {
                        p11 = CharMgr.character[c.charAI.targetIdx].loc + new Vector2(0, -300);
                    }
                    ParticleManager.AddNormalParticle(156, p11, new Vector2(), 0, 0, c.face, c.ID);
                    break;
                case 111:
                    // Twins with trigger 110. This one flips straj's Y and uses a -500 random
                    // spread, and it ends with a type 111 particle instead of the scaled type 5
                    // one.
                    Sound.Play3DSound("blunder", location, 0);
                    QuakeManager.SetQuake(0.5f, location);
                    for (int i = 0; i < 5; i++)
                    {
                        // Each of the five shards gets straj·100 plus up to ±500 random on each
                        // axis. Its rotation is the angle of that same velocity.
                        Vector2 traj10 = straj * 100 * new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1) * -500;
                        ParticleManager.AddAdditiveParticle(108, location, traj10, 0, Trig.GetAngle(traj10, default(Vector2)), 0, c.ID);
                    }
                    for (int i = 0; i < 15; i++)
                    {
                        Vector2 traj11 = straj * 50 * new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1) * -500;
                        // Fifteen smaller pieces use straj·50 for the base. They start up to ±50
                        // off on X and have a random size from 0.5 to 1.2.
                        ParticleManager.AddAdditiveParticle(110, location + Rand.GetRandomVec2(-50, 50, 0, 0), traj11, Rand.GetRandomFloat(0.5f, 1.2f), Trig.GetAngle(traj11, default(Vector2)), 0, c.ID);
                    }
                    ParticleManager.AddAdditiveParticle(111, location, new Vector2(), 0, 0, 0, c.ID);
                    break;
                case 110:
                    // Same burst as trigger 111 but with straj's Y not flipped, and it ends with
                    // the scaled type 5 particle used by trigger 237.
                    Sound.Play3DSound("blunder", location, 0);
                    QuakeManager.SetQuake(0.5f, location);
                    for (int i = 0; i < 5; i++)
                    {
                        Vector2 traj12 = straj * 100 + Rand.GetRandomVec2(-1, 1, -1, 1) * 500;
                        ParticleManager.AddAdditiveParticle(108, location, traj12, 0, Trig.GetAngle(traj12, default(Vector2)), 0, c.ID);
                    }
                    for (int i = 0; i < 15; i++)
                    {
                        Vector2 traj13 = straj * 50 + Rand.GetRandomVec2(-1, 1, -1, 1) * 500;
                        ParticleManager.AddAdditiveParticle(110, location + Rand.GetRandomVec2(-50, 50, 0, 0), traj13, Rand.GetRandomFloat(0.5f, 1.2f), Trig.GetAngle(traj13, default(Vector2)), 0, c.ID);
                    }
                    ParticleManager.AddNormalParticle(5, location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y), 0, part.rotation, trig, c.ID);
                    break;
                case 176:
                    ParticleManager.AddNormalParticle(140, location, new Vector2(), 0, 0, 176, c.ID);
                    break;
                case 201:
                    Sound.Play3DSound("wood", location, 0);
                    // Three pieces stacked at vertical offsets -32, 0 and +32, all rotated π/2.
                    // The two type 18 particles at ±32 carry different flags, 119 and 120. None of
                    // these particles has an owner.
                    for (int i = -1; i < 2; i++)
                    {
                        ParticleManager.AddNormalParticle(2, location + new Vector2(0, i * 32), Rand.GetRandomVec2(-1, 1, -1, 1) * 10, Rand.GetRandomFloat(1, 2), (float)Math.PI * 0.5f, -1, -1);
                    }
                    ParticleManager.AddNormalParticle(18, location + new Vector2(0, -32), Rand.GetRandomVec2(-1, 1, -1, 1) * 10, 0, (float)Math.PI * 0.5f, 119, -1);
                    ParticleManager.AddNormalParticle(18, location + new Vector2(0, 32), Rand.GetRandomVec2(-1, 1, -1, 1) * 10, 0, (float)Math.PI * 0.5f, 120, -1);
                    break;
                case 202:
                    // Spawns a replacement character on c's team and hands it c's hp, target and
                    // sanctuaryIdx. It also gets AI job 3 and attackFrame -1, and it is launched
                    // with X speed 100 away from c's facing (-100 when face is 1) and Y -300.
                    int index = CharMgr.AddCharacter("headhorse", location, c.face, -1, c.team);
                    if (index > -1)
                    {
                        CharMgr.character[index].traj = new Vector2((c.face == 1 ? -1f : 1f) * 100, -300);
                        CharMgr.character[index].state = 1;
                        CharMgr.character[index].anim.SetAnimation("fhit");

                        CharMgr.character[index].hp = c.hp;
                        CharMgr.character[index].aggrod = true;

                        CharMgr.character[index].charAI.targetIdx = c.charAI.targetIdx;
                        CharMgr.character[index].charAI.job = 3;
                        CharMgr.character[index].charAI.attackFrame = -1;

                        CharMgr.character[index].sanctuaryIdx = c.sanctuaryIdx;
                        // The caller is removed only after a successful spawn. If AddCharacter
                        // returns -1, c stays as it was.
                        c.exists = false;
                    }

                    break;
                case 174:
                    // Same handover as trigger 202, but with horizontal speed 600 and the "jmid"
                    // animation.
                    int index1 = CharMgr.AddCharacter("horseknight", location, c.face, -1, c.team);
                    if (index1 > -1)
                    {
                        CharMgr.character[index1].traj = new Vector2((c.face == 1 ? -1f : 1f) * 600, -300);
                        CharMgr.character[index1].state = 1;
                        CharMgr.character[index1].anim.SetAnimation("jmid");

                        CharMgr.character[index1].hp = c.hp;
                        CharMgr.character[index1].aggrod = true;

                        CharMgr.character[index1].charAI.targetIdx = c.charAI.targetIdx;
                        CharMgr.character[index1].charAI.job = 3;
                        CharMgr.character[index1].charAI.attackFrame = -1;

                        CharMgr.character[index1].sanctuaryIdx = c.sanctuaryIdx;
                        // Unlike trigger 202, the caller is not removed here. Its hp is set to 0
                        // instead.
                        c.hp = 0;
                    }

                    break;
                case 157:
                    // Fires three flames at speed 800, 0.4 radians apart. The base direction is
                    // straj with Y flipped, unless it is re-aimed at the target.
                    Sound.Play3DSound("flame", location, 0);
                    straj.Normalize();
                    Vector2 traj14 = straj * new Vector2(1, -1);
                    // Unlike trigger 182, this checks the caller's own catalog type, not the
                    // target's.
                    if(c.charAI.targetIdx>-1 && MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type!= 5 && MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type != 6)
                    {
                        Vector2 toTarget = (CharMgr.character[c.charAI.targetIdx].loc - c.loc);
                        // An upside-down target shifts the aim 60 units toward positive Y before
                        // normalizing.
                        if(CharMgr.character[c.charAI.targetIdx].buffs.GetUpsideDown())
                        {
                            toTarget.Y+=60;
                        }
                        toTarget.Normalize();
                        // Normalizing a zero vector yields NaN components, so a target at c.loc
                        // ends up as a zero direction.
                        if (float.IsNaN(toTarget.X))
                        {
                            toTarget.X = 0;
                        }
                        if (float.IsNaN(toTarget.Y))
                        {
                            toTarget.Y = 0;
                        }
                        straj = toTarget;
                    }
                    // traj14 stays Y-flipped while straj holds the unflipped target direction.
                    // Both go to GetValidProjTraj, and only its result sets the fan's center
                    // angle.
                    traj14 = c.trigs.GetValidProjTraj(traj14, straj);
                    float ang = Trig.GetAngle(traj14, new Vector2());
                    for (int i = -1; i < 2; i++)
                    {
                        float ang1 = ang + i * 0.4f;
                        traj14 = new Vector2((float)Math.Cos((double)ang1), (float)Math.Sin((double)ang1)) * 800;
                        ParticleManager.AddAdditiveParticle(24, location, traj14, 0, part.rotation, 8, c.ID);
                    }
                    break;
                case 232:
                    straj.Normalize();
                    // A single flame at speed 800 with Y flipped and flags 41.
                    Vector2 traj15 = straj * new Vector2(1, -1) * 800;
                    ParticleManager.AddAdditiveParticle(24, location, traj15, 0, part.rotation, 41, c.ID);
                    break;
                case 204:
                    Sound.Play3DSound("flame", location, 0);
                    straj.Normalize();
                    // A slow flame at speed 100 with Y flipped.
                    Vector2 traj16 = straj * new Vector2(1, -1) * 100;
                    ParticleManager.AddAdditiveParticle(166, location, traj16, 0, part.rotation, 0, c.ID);
                    break;
                case 179:
                    // Splits the caller in two. A "ruinknight" spawns at c's current location, on
                    // team 1, and takes over c's animation, hp, target and boss flag.
                    int npc = CharMgr.AddCharacter("ruinknight", c.loc, c.face, -1, 1);
                    if(npc>-1)
                    {
                        // c.loc is overwritten only after AddCharacter has read it. The caller
                        // then becomes the "ruinaxe" catalog entry at the trigger location, with
                        // its keys cleared.
                        c.loc = location;
                        c.monsterIdx = MonsterEdit.monsters.MonsterCatalog.GetIdxFromString("ruinaxe");
                        c.keys.Clear();
                        CharMgr.character[npc].anim.anim = c.anim.anim;
                        CharMgr.character[npc].anim.animName = c.anim.animName;
                        // The new character resumes at the key after c's current one, from frame
                        // 0.
                        CharMgr.character[npc].anim.key = c.anim.key + 1;
                        CharMgr.character[npc].anim.frame = 0;
                        CharMgr.character[npc].state = 2;
                        CharMgr.character[npc].hp = c.hp;
                        CharMgr.character[npc].traj = new Vector2();
                        CharMgr.character[npc].charAI.alertMode = 2;
                        CharMgr.character[npc].charAI.job = 0;
                        CharMgr.character[npc].charAI.jobFrame = 3;
                        CharMgr.character[npc].charAI.attackType = 0;
                        CharMgr.character[npc].aggrod = true;
                        CharMgr.character[npc].charAI.targetIdx = c.charAI.targetIdx;
                        CharMgr.character[npc].boss = c.boss;
                        c.state = 1;
                        // The caller is set to state 1 and flies off along the steered trajectory,
                        // with Y flipped and speed 500.
                        c.traj = c.trigs.GetSteeredSTraj(c) * new Vector2(1, -1) * 500;
                        c.anim.SetAnimation("fly");
                    }
                    break;
                case 114:
                    // straj.X acts as a magnitude here. For straj.X = 20 each velocity component
                    // is up to ±160, and the size is 20·0.02 + 0.5 = 0.9. A negative X only
                    // mirrors the random velocity.
                    ParticleManager.AddAdditiveParticle(21, location, Rand.GetRandomVec2(-1f, 1f, -1, 1) * 10 * straj.X * 0.8f, (straj.X > 0 ? straj.X : -straj.X) * 0.02f + 0.5f, 0, 0, -1);
                    break;
                case 156:
                    // Same as trigger 114 with half the spread and double the size factor, but no
                    // 0.5 base. straj.X = 20 gives ±100 and a size of 0.8.
                    ParticleManager.AddAdditiveParticle(21, location, Rand.GetRandomVec2(-1f, 1f, -1, 1) * 10 * straj.X * 0.5f, (straj.X > 0 ? straj.X : -straj.X) * 0.04f,
                            0f, 7, -1);
                    break;
                case 115:
                    for (int i = 1; i < 4; i++)
                    {
                        // Each of the three shots adds a downward bias of 4000·i on Y to
                        // straj·500. The result is normalized to speed 1000, so later shots point
                        // steeper.
                        Vector2 traj17 = straj*500 + new Vector2(0, i*4000);
                        // For monster types 5 and 6 the bias is cancelled and Y is zeroed. For
                        // straj (1, 0) all three shots then travel (1000, 0).
                        if(mDef.type == 5 || mDef.type == 6)
                        {
                            traj17.Y = 0;
                        }
                        traj17.Normalize();
                        traj17*=1000;
                        ParticleManager.AddAdditiveParticle(24, location, traj17, 0, 0, 0, c.ID);
                    }
                    break;
                case 116:
                    // Horizontal only: straj.X times 30, with flags 19.
                    ParticleManager.AddAdditiveParticle(24, location, new Vector2(straj.X*30, 0), 0, 0, 19, c.ID);
                    break;
                case 35:
                    {
                        // Looks up the weapon in the current loadout slot, at the column one past
                        // lastAttackIdx.
                        int loadoutIdx = c.equipment.loadout[c.equipment.loadoutIdx, (c.update.lastAttackIdx + 1)].catalogIdx;
                        // The catalog index is bounds-checked against category 5 before use. An
                        // empty slot (-1) spawns nothing.
                        if (loadoutIdx > -1 && loadoutIdx < LootEdit.loot.LootCatalog.category[5].loot.Length)
                        {
                            LootEdit.LootDef weap = LootEdit.loot.LootCatalog.category[5].loot[loadoutIdx];
                            // Only weapon types 0 and 2 produce a trail. Other types fall through
                            // without effect, and the case still returns true.
                            switch (weap.type)
                            {
                                case 0:
                                    ParticleManager.AddAdditiveParticle(21, location, Rand.GetRandomVec2(-1f, 1f, -1, 1) * 10 * straj.X * 0.8f, (straj.X > 0 ? straj.X : -straj.X) * 0.02f,
                                        0f, weap.flags, -1);
                                    break;
                                case 2:
                                    ParticleManager.AddSubtractiveParticle(27, location, Rand.GetRandomVec2(-1f, 1f, -1, 1) * 10, (straj.X > 0 ? straj.X : -straj.X) * 0.02f,
                                        Rand.GetRandomFloat(0, MathHelper.Pi * 2), weap.flags, -1);
                                    break;
                            }
                        }
                    }
                    break;
                case 192:
                    for (int i = -1; i < 2; i++)
                    {
                        // Three particles spread -60, 0 and +60 units along the perpendicular of
                        // rotation (rotation + π/2).
                        Vector2 loc = location + new Vector2((float)Math.Cos((double)rotation + MathHelper.Pi * 0.5f), (float)Math.Sin((double)rotation + MathHelper.Pi * 0.5f)) * i * 60f;
                        // Each one is pushed a random 0 to 100 along rotation itself, reversed
                        // when flip is set. The size is |scaling.X| times 0.6.
                        loc += new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * Rand.GetRandomFloat(0, 100) * (flip ? -1f : 1f);
                        ParticleManager.AddAdditiveParticle(149, loc, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10, (scaling.X > 0 ? scaling.X : -scaling.X) * 0.6f, 0, -1, -1);
                    }
                    break;
                case 194:
                    // With no target, the shot goes diagonally at (±500, 500), +500 X when c.face
                    // is 1. With a target, it goes straight at the target from the spawn point at
                    // speed 500.
                    Vector2 traj22 = new Vector2(c.face == 1 ? 500 : -500, 500);
                    if (c.charAI.targetIdx>-1)
                    {
                        traj22 = CharMgr.character[c.charAI.targetIdx].loc - location;
                        traj22.Normalize();
                        traj22*= 500f;
                    }
                    ParticleManager.AddAdditiveParticle(151, location, traj22, 1, 0, 1, c.ID);
                    break;
                case 193:
                    // Same perpendicular spread as trigger 192, but with no random push along
                    // rotation. The velocity is Y-flipped straj times 60.
                    for (int i = -1; i < 2; i++)
                    {
                        Vector2 loc = location + new Vector2((float)Math.Cos((double)rotation + MathHelper.Pi * 0.5f), (float)Math.Sin((double)rotation + MathHelper.Pi * 0.5f)) * i * 60f;
                        ParticleManager.AddAdditiveParticle(150, loc, straj * new Vector2(1,-1) * 60, 1, 0, -1, c.ID);
                    }
                    break;
                case 154:
                    // The two subtractive trails appear only when scaling.X is positive. Their
                    // size is |straj.X| times 0.02.
                    float x = straj.X > 0 ? straj.X : -straj.X;
                    if (scaling.X > 0)
                    {
                        ParticleManager.AddSubtractiveParticle(41, location, straj, x * 0.02f, 0f, 6, -1);
                        ParticleManager.AddSubtractiveParticle(40, location, straj, x * 0.02f, 0f, 6, -1);
                    }
                    break;
                case 77:
                    for (int i = 0; i < 2; i++)
                    {
                        ParticleManager.AddAdditiveParticle(42, location, new Vector2(), 1, 0, 0, c.ID);
                    }

                    // A stray particle within ±200 on X of c.loc, not the trigger location, rising
                    // at a random Y speed of 0 to -300. It has no owner.
                    ParticleManager.AddAdditiveParticle(41, c.loc + Rand.GetRandomVec2(-200, 200, 0, 0), Rand.GetRandomVec2(0, 0, -300, 0), 1, 0, 2, -1);
                    QuakeManager.SetQuake(0.1f, c.loc);
                    break;
                case 98:
                case 99:
                case 100:
                case 101:
                case 102:
                case 103:
                    // Keeps up to six boss children in place, one per trigger id from 98 to 103.
                    // This runs only on continuous triggers.
                    if (continuous)
                    {
                        int childIdx = trig - 98;
                        int ncid = -1;
                        // A linear scan over all CharMgr.maxChars slots finds the existing child
                        // that matches this parent and slot.
                        for (int i = 0; i < CharMgr.maxChars; i++)
                        {
                            if (CharMgr.character[i].exists && CharMgr.character[i].bossParentIdx== c.ID && CharMgr.character[i].bossChildIdx == childIdx)
                            {
                                ncid = i;
                                break;
                            }
                        }

                        // The spawn counter must be below six. It is incremented on each
                        // successful spawn here, so it caps how many children this path creates. A
                        // missing child is not replaced once six have been spawned.
                        if (ncid == -1 && c.bossChildCount<6)
                        {
                            int tId = CharMgr.AddCharacter("tortured", location, Rand.GetRandomInt(0,2), -1, 1);
                            if(tId>-1)
                            {
                                CharMgr.character[tId].bossChildIdx = childIdx;
                                CharMgr.character[tId].bossParentIdx = c.ID;
                                ncid = tId;
                                c.bossChildCount++;
                            }
                        }

                        if(ncid>-1)
                        {
                            // The child is moved 220 units toward positive Y from the trigger
                            // location. Its hover target is set to that same spot.
                            CharMgr.character[ncid].loc = location + new Vector2(0, 220);
                            CharMgr.character[ncid].charAI.hoverTarg = CharMgr.character[ncid].loc;
                        }
                    }
                    break;
                case 78:
                    // A burst of one core particle and ten debris pieces with random velocity of
                    // ±1500 on X and ±500 on Y. Two waves travel at 800 in opposite directions,
                    // and the one moving +X is rotated π.
                    ParticleManager.AddAdditiveParticle(43, location, new Vector2(), 10, 0, 0, -1);
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleManager.AddAdditiveParticle(29, location, Rand.GetRandomVec2(-1500,1500,-500,500), 1, Rand.GetRandomFloat(0,MathHelper.Pi * 2), 0, -1);
                    }
                    ParticleManager.AddAdditiveParticle(44, location, new Vector2(800, 0), 10, (float)Math.PI, 0, c.ID);
                    ParticleManager.AddAdditiveParticle(44, location, new Vector2(-800, 0), 10, 0, 0, c.ID);
                    QuakeManager.SetQuake(0.1f, c.loc);
                    break;
                case 160:
                    QuakeManager.SetQuake(0.5f, location);
                    for(int i = 0; i < 8; i++)
                    {
                        // Centers the eight pieces (face - 0.5)·600 from location: -300 on X for
                        // face 0 and +300 for face 1. Each is then scattered ±800 on X and -10 to
                        // -100 on Y, rotated π/2 ± 1.
                        ParticleManager.AddAdditiveParticle(119, location + new Vector2((face-0.5f)*600, 0) + Rand.GetRandomVec2(-800, 800, -10, -100), new Vector2(),0,
                            MathHelper.PiOver2 + Rand.GetRandomFloat(-1, 1)*(float)1, 0, c.ID);
                    }
                    break;
                case 158:
                    // Triggers 158, 233, 238 and 239 add the same back-layer particle at the
                    // origin. They differ only in the flags: 9, 40, 43 and 44.
                    ParticleManager.AddBackAdditiveParticle(35, new Vector2(), new Vector2(),0, 0, 9, c.ID);
                    break;
                case 233:
                    ParticleManager.AddBackAdditiveParticle(35, new Vector2(), new Vector2(), 0, 0, 40, c.ID);
                    break;
                case 238:
                    ParticleManager.AddBackAdditiveParticle(35, new Vector2(), new Vector2(), 0, 0, 43, c.ID);
                    break;
                case 239:
                    ParticleManager.AddBackAdditiveParticle(35, new Vector2(), new Vector2(), 0, 0, 44, c.ID);
                    break;
                case 159:
                    QuakeManager.SetQuake(0.5f, location);
                    // Normalizes straj and flips its Y. It then fires three flames at speed 1600
                    // spaced 0.4 radians apart, reusing straj as the loop's velocity.
                    straj.Normalize();
                    straj.Y *= -1;
                    float ang2 = Trig.GetAngle(straj, new Vector2());
                    for (int i = -1; i < 2; i++)
                    {
                        float ang1 = ang2 + i * 0.4f;
                        straj = new Vector2((float)Math.Cos((double)ang1), (float)Math.Sin((double)ang1)) * 1600;
                        ParticleManager.AddAdditiveParticle(24, location, straj, 0, part.rotation, 9, c.ID);
                    }
                    break;
                case 117:
                    // The spawned "gasface" uses the face argument rather than c.face, joins team
                    // 1, and inherits c's target. It starts at animation key 10 with velocity
                    // equal to straj, not flipped or scaled.
                    int id = CharMgr.AddCharacter("gasface", location, face, -1, 1);
                    if (id > -1)
                    {
                        CharMgr.character[id].aggrod = true;
                        CharMgr.character[id].charAI.targetIdx = c.charAI.targetIdx;
                        CharMgr.character[id].traj = straj * 1;
                        CharMgr.character[id].anim.SetAnimation("attack");
                        CharMgr.character[id].anim.key = 10;
                    }
                    break;
                case 104:
                    // A throw at (300, -1200) when c.face is 1, and (-300, -1200) otherwise.
                    ParticleManager.AddNormalParticle(99, location, new Vector2(c.face == 1 ? 1 : -1, 1) * new Vector2(300, -1200), 0, 0, -1, c.ID);
                    break;
                case 108:
                    // Five shots fan from π/2 - 1.2 to π/2 + 1.2 in steps of 0.6. One random
                    // offset of up to ±0.1 is shared by all five. Each shot is rotated to match
                    // its direction and travels at 1600.
                    float addAngle = Rand.GetRandomFloat(-1, 1) * 0.1f;
                    for (int i = 0; i < 5; i++)
                    {
                        float ang1 = (i - 2) * 0.6f + MathHelper.PiOver2 + addAngle;
                        ParticleManager.AddAdditiveParticle(103, location, new Vector2((float)Math.Cos((double)ang1), (float)Math.Sin((double)ang1)) * 1600, 0, ang1, -1, c.ID);
                    }
                    break;
                case 107:
                    bool wiffPresent = false;
                    // Keeps at most one type 101 particle from this path. The first live one found
                    // in the additive pool is moved to location, and a new one is added only if
                    // none exists.
                    for (int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
                    {
                        Particle particle = ParticleManager.particleList[5].particle[i];
                        if (particle.exists && particle.type == 101)
                        {
                            particle.loc = location;
                            wiffPresent = true;
                            break;
                        }
                    }

                    if (!wiffPresent)
                    {
                        ParticleManager.AddAdditiveParticle(101, location, new Vector2(), 0, 0, -1, c.ID);
                    }
                    break;
                case 151:
                    // Same single-instance logic as trigger 107, but a newly added particle gets
                    // aux 1. A reused one keeps its aux.
                    bool wiffPresent1 = false;
                    for (int i = 0; i < ParticleManager.particleList[5].particle.Length; i++)
                    {
                        Particle particle = ParticleManager.particleList[5].particle[i];
                        if (particle.exists && particle.type == 101)
                        {
                            particle.loc = location;
                            wiffPresent1 = true;
                            break;
                        }
                    }

                    if (!wiffPresent1)
                    {
                        int p12 = ParticleManager.AddAdditiveParticle(101, location, new Vector2(), 0, 0, -1, c.ID);
                        if (p12> -1)
                        {
                            ParticleManager.particleList[5].particle[p12].aux = 1;
                        }
                    }
                    break;
                case 88:
                case 191:
                    // Clears the swipe frame and count once the frame passes 0.5.
                    if (c.update.hitSwipeFrame > 0.5)
                    {
                        c.update.hitSwipeFrame = 0;
                        c.update.hitSwipeCount = 0;
                    }
                    Vector2 flameTraj = straj * new Vector2(1, -1) * 50;
                    // The main flame moves at Y-flipped straj times 50. Trigger 88 passes flags 0
                    // and trigger 191 passes flags 1, and the three sparks below use the same
                    // flags.
                    int flame = ParticleManager.AddAdditiveParticle(78, location, flameTraj, 1, 0, trig == 88 ? 0 : 1, c.ID);
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 traj21 = flameTraj + Rand.GetRandomVec2(-1, 1, -1, 1) * new Vector2(400, 400);
                        ParticleManager.AddAdditiveParticle(80, location, traj21, Rand.GetRandomFloat(0, 1), Trig.GetAngle(new Vector2(), traj21), trig == 88 ? 0 : 1, c.ID);
                    }
                    if (flame > -1)
                    {
                        // Links flames into a chain through aux. When a previous flame exists, a
                        // filler flame is added at the midpoint of the two, with their averaged
                        // trajectory.
                        if (lastFlame > -1)
                        {
                            // For lastFlame 12, new flame 30 and filler 31: particle 30.aux
                            // becomes 31 and particle 31.aux becomes 12. If the filler fails,
                            // 30.aux is -1.
                            int flame1 = ParticleManager.AddAdditiveParticle(78, (ParticleManager.particleList[5].particle[flame].loc + ParticleManager.particleList[5].particle[lastFlame].loc) / 2f, (ParticleManager.particleList[5].particle[flame].traj + ParticleManager.particleList[5].particle[lastFlame].traj )/2f, 1, 0, trig == 88 ? 0 : 1, c.ID);
                            ParticleManager.particleList[5].particle[flame].aux = flame1;
                            if (flame1 > -1)
                            {
                                ParticleManager.particleList[5].particle[flame1].aux = lastFlame;
                            }
                        }
                        else
                        {
                            // With no previous flame, aux is set to -1.
                            ParticleManager.particleList[5].particle[flame].aux = lastFlame;
                        }
                    }
                    // The new index is saved even when it is -1, so a failed spawn starts a fresh
                    // chain on the next trigger.
                    lastFlame = flame;
                    c.trigs.lastFlame = lastFlame;
                    break;
                case 118:
                    if (c.update.hitSwipeFrame > 0.5)
                    {
                        c.update.hitSwipeFrame = 0;
                        c.update.hitSwipeCount = 0;
                    }
                    Vector2 flameTraj1 = straj * new Vector2(1, -1) * 50;
                    // The same chained flame logic as triggers 88 and 191, but with subtractive
                    // particles. All indices here refer to particleList[3].
                    int flame2 = ParticleManager.AddSubtractiveParticle(115, location, flameTraj1, 1, 0, -1, c.ID);
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 traj23 = flameTraj1 + Rand.GetRandomVec2(-1, 1, -1, 1) * new Vector2(400, 400);
                        ParticleManager.AddSubtractiveParticle(80, location, traj23, Rand.GetRandomFloat(0, 1), Trig.GetAngle(new Vector2(), traj23), -1, c.ID);
                    }
                    if (flame2 > -1)
                    {
                        if (lastFlame > -1)
                        {
                            int flame1 = ParticleManager.AddSubtractiveParticle(115, (ParticleManager.particleList[3].particle[flame2].loc + ParticleManager.particleList[3].particle[lastFlame].loc) / 2f, (ParticleManager.particleList[3].particle[flame2].traj + ParticleManager.particleList[3].particle[lastFlame].traj) / 2f, 1, 0, -1, c.ID);
                            ParticleManager.particleList[3].particle[flame2].aux = flame1;
                            if (flame1 > -1)
                            {
                                ParticleManager.particleList[3].particle[flame1].aux = lastFlame;
                            }
                        }
                        else
                        {
                            ParticleManager.particleList[3].particle[flame2].aux = lastFlame;
                        }
                    }
                    lastFlame = flame2;
                    c.trigs.lastFlame = lastFlame;
                    break;
                case 195:
                    ParticleManager.AddBackAdditiveParticle(154, location, new Vector2(), 0, 0, -1, c.ID);
                    break;
                // Unknown trigger ids are reported as unhandled.
                default:
                    return false;
            }
            return true;
        }
    }
}
