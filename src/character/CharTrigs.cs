/*
 * Runs the per-frame animation triggers for one character. UpdateTrigs walks every part of the
 * current skeleton frame and spawns cosmetic effects keyed on texture-cell flags. For trigger
 * parts it works out a world position, rotation, flip and velocity, charges stamina, applies charm
 * effects and passes the result to CharTrigMgr.TryTrigs. Torso aiming shares state with that loop:
 * GetSteeredSTraj sets torsoGoalAngle, UpdateTorsoAngles eases torsoAngle toward it, and a nonzero
 * torsoAngle makes the loop use part positions taken from the skeleton. Static tables map trigger
 * IDs to hit ratios.
 */
using System;
using xCharEdit.Character;
using ProjectTower.config;
using ProjectTower.texturesheet;
using ProjectTower.character.def;
using ProjectTower.character.trigs;
using ProjectTower;
using ProjectTower.player;
using ProjectTower.gamestate;
using ProjectTower.particles;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;

namespace ProjectTower.character
{
    public class CharTrigs
    {
        public float trigDelta;
        /// <summary>
        /// lastFlame is passed on to every TryTrigs call; nothing in this class writes it or
        /// lastFlameAux.
        /// </summary>
        public int lastFlame, lastFlameAux;
        /// <summary>
        /// Aim angles in radians. GetSteeredSTraj sets torsoGoalAngle, UpdateTorsoAngles eases
        /// torsoAngle toward it, and UpdateTrigs only does torso work for players while either
        /// angle is nonzero.
        /// </summary>
        public float torsoAngle = 0f, torsoGoalAngle = 0f;
        /// <summary>
        /// Holds the particle helpers (glow, smoke, helm, magic buff) that UpdateTrigs calls for
        /// each part, all bound to the character given to the constructor.
        /// </summary>
        public CharTrigEffects effects;
        /// <summary>
        /// Largest swing, in radians, that steering may add to the base facing direction; about 63
        /// degrees.
        /// </summary>
        public const float ANGLE_RANGE_MAX = 1.1f;

        public CharTrigs(Character c)
        {
            effects = new CharTrigEffects(c);
        }

        /// <summary>
        /// Single-frame pass: no blending, so next is -1 and prog is 0, and the continuous-only
        /// trigger filter is off.
        /// </summary>
        public void UpdateTrigs(Vector2 loc, float scale, int face, int frameIdx, Character c, int ID, float pDelta)
        {
            UpdateTrigs(loc, scale, face, frameIdx, c, ID, false, -1, 0f, pDelta);
        }
        /// <summary>
        /// Runs once per part of frame frameIdx. When continuous is true, part transforms are
        /// blended toward frame next by prog (0..1). loc is the character origin, scale multiplies
        /// part offsets and sizes, face 1 mirrors on X, and pDelta is handed to the effect helpers.
        /// </summary>
        public void UpdateTrigs(Vector2 loc, float scale, int face, int frameIdx, Character c, int ID, bool continuous, int next, float prog, float pDelta)
        {
            // Looks up the monster definition first, then its character definition, then the
            // frame; all three index without checks, so the indices must be valid.
            MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
            CharDef def = CharDefMgr.charDefList[md.defIdx];
            Frame frame = def.frame[frameIdx];
            if (c.playerIdx > -1)
            {
                // While a player's torso is turned, rebuild the lerped skeleton for the current
                // key so that p.drawLoc holds rotated part positions; the trigger block further
                // down uses them in place of the frame offsets.
                if (c.trigs.torsoAngle != 0f)
                {
                    Animation anim = def.animation[c.anim.anim];
                    // Resets an out-of-range key to 0 so that the keyFrame lookup cannot throw.
                    if (c.anim.key < 0 || c.anim.key >= anim.keyFrame.Length)
                        c.anim.key = 0;
                    c.draw.UpdateLerpedSkeleton(anim, anim.keyFrame[c.anim.key], 0f, frame, def, frameIdx, 1 - face);
                }
                // Skips the easing step when both the angle and the goal are already zero.
                if (torsoAngle != 0f || torsoGoalAngle != 0f)
                {
                    UpdateTorsoAngles();
                }
            }
            for (int idx = 0; idx < frame.parts; idx++)
            {
                Part p = frame.GetPart(idx);
                // Sets whether this part may fire its trigger. The two filters below use the
                // trigger ID, which is part index minus 1000.
                bool upd = true;
                if (continuous)
                {
                    // Continuous passes fire only the IDs in this list; every other trigger waits
                    // for a non-continuous pass.
                    upd = false;
                    switch (p.idx - 1000)
                    {
                        case 6:
                        case 35:
                        case 77:
                        case 84:
                        case 88:
                        case 90:
                        case 91:
                        case 98:
                        case 99:
                        case 100:
                        case 101:
                        case 102:
                        case 103:
                        case 105:
                        case 106:
                        case 107:
                        case 114:
                        case 118:
                        case 120:
                        case 151:
                        case 154:
                        case 156:
                        case 168:
                        case 175:
                        case 180:
                        case 181:
                        case 184:
                        case 191:
                        case 192:
                        case 198:
                        case 242:
                            upd = true;
                            break;
                    }
                }
                else
                {
                    // The five IDs 88, 118, 151, 154 and 191 are also in the continuous list, so
                    // they fire only on continuous passes and never on single-frame ones.
                    switch (p.idx - 1000)
                    {
                        case 88:
                        case 118:
                        case 151:
                        case 154:
                        case 191:
                            upd = false;
                            break;
                    }
                }
                // Guards GetCell so that only part indices inside the texture sheet's cell table
                // are read for effect flags.
                if (p.idx < Textures.tex[c.draw.texIdx].GetCellCount())
                {
                    switch (Textures.tex[c.draw.texIdx].GetCell(p.idx).flags)
                    {
                        case 28:
                        case 29:
                        case 30:
                        case 31:
                        case 32:
                        case 33:
                        case 34:
                        case 35:
                            // Cloth is built lazily, once per character, the first time any part
                            // with cell flag 28 to 35 is seen.
                            if (c.draw.charCloth == null)
                            {
                                c.draw.charCloth = new physics.CharCloth[1];
                                c.draw.charCloth[0] = new physics.CharCloth(c, 0);
                                c.draw.charCloth[0].Init(c.loc);
                            }
                            break;
                        case 23:
                            // Flag 23 particles show on a 1% random chance each frame, or always
                            // while the main player or the co-op player has vision greater than 0.
                            bool visable = false;
                            if (Rand.CoinToss(0.01f) )
                                visable = true;
                            // Checks two players when a co-op index is set and one otherwise;
                            // either can be null and is then skipped.
                            int pIdxCount = GameStateManager.coopPlayerIdx > -1 ? 2 : 1;
                            for (int pIdxTemp = 0; pIdxTemp < pIdxCount; pIdxTemp++)
                            {
                                var player = pIdxTemp == 0 ? GameStateManager.GetMainCharacter() : CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer());
                                if (player != null && player.buffs.GetVision() > 0)
                                    visable = true;
                            }
                            if (visable)
                                effects.AddTrigParticle(pDelta, p, face, continuous, next, scale, loc + Rand.GetRandomVec2(-10, 10, -60, 60), def, frame, idx, prog, c, 14, 0, Rand.GetRandomVec2(-10, 10, -200, 200), 0.7f);
                            break;
                        case 10:
                        case 11:
                            effects.UpdateDreadHelm(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c);
                            break;
                        case 22:
                            // Flag 22 emits three particle kinds every frame from the same part.
                            effects.AddTrigParticle(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c, 1, 2, Rand.GetRandomVec2(-10, 10, -100, 0), 0.5f);
                            effects.AddTrigParticle(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c, 46, 2, Rand.GetRandomVec2(-1, 1, -1, 1) * 100, 0.15f);
                            effects.AddTrigParticle(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c, 63, 6, Rand.GetRandomVec2(-10, 10, -100, 0), 0.5f);
                            break;
                        case 14:
                            effects.UpdateWraithSmoke(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c);
                            break;
                        case 18:
                            effects.UpdateWraithSmoke(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c);
                            break;
                        case 16:
                        case 25:
                        case 26:
                            effects.UpdateGlow(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c);
                            break;
                    }
                }
                // Runs inside the part loop, so this monster kind emits up to one particle per
                // part each frame while the main player holds rune 0 and the world is not flipped.
                // A coin toss sends each one to the back or the front additive layer.
                if (md.type == 3 && md.flags == 3)
                {
                    Player player = GameStateManager.GetMainPlayer();
                    if (player != null && player.runes[0] && !GameStateManager.upsideDown)
                    {
                        if (Rand.CoinToss(0.5f))
                            ParticleManager.AddBackAdditiveParticle(113, loc + Rand.GetRandomVec2(-50, 50, -200, 0), Rand.GetRandomVec2(-1, 1, -100, -20), Rand.GetRandomFloat(0, 0.1f), 0f, -1, -1);
                        else
                            ParticleManager.AddAdditiveParticle(113, loc + Rand.GetRandomVec2(-50, 50, -200, 0), Rand.GetRandomVec2(-1, 1, -100, -20), Rand.GetRandomFloat(0, 0.1f), 0f, -1, -1);
                    }
                }
                // Parts with index 256 to 383 get the active magic-buff effect while equipment is
                // active, unless a consumable is being drawn outside the "buff" animation.
                if (p.idx >= 256 && p.idx < 384 && c.equipment.active)
                {
                    if (c.draw.consumableIdx <= -1 || c.anim.animName == "buff")
                    {
                        int buff = c.buffs.GetMagicBuff();
                        if (buff > -1)
                        {
                            for (int i = 0; i < 4; i++)
                            effects.UpdateMagicBuff(pDelta, p, face, continuous, next, scale, loc, def, frame, idx, prog, c, buff);
                        }
                    }
                }

                // Trigger IDs come from part indices 1000 to 1999. Other parts give a negative or
                // too-large ID and skip the trigger block, unless the gib rule below replaces it.
                int fireID = p.idx - 1000;
                // A gib part that still exists but whose parent has come off is forced to trigger
                // 244, even on continuous passes, so broken-off pieces act as their own trigger
                // source.
                if (c.draw.charGib != null && c.draw.charGib.active && c.draw.charGib.part[idx].exists && p.parent > -1 && !c.draw.charGib.part[p.parent].exists)
                {
                    fireID = 244;
                    if (continuous)
                        upd = true;
                }

                // Upper bound 1000 keeps part indices 2000 and up from firing by themselves; they
                // only pass here through the gib rule.
                if (fireID >= 0 && fireID < 1000 && upd)
                {
                    float rot = p.rotation;
                    // Part offsets are scaled and added to the character origin. For example,
                    // location (10, -20) at scale 2 from loc (100, 300) gives (120, 260).
                    Vector2 drawLoc = new Vector2(p.location.X * scale, p.location.Y * scale) + loc;
                    Vector2 scaling = p.scaling * scale;
                    // Mirrors for face 1 by negating rotation and reflecting X about loc:
                    // subtracting twice the scaled offset turns 120 in the example into 80.
                    if (face == 1)
                    {
                        rot = -rot;
                        drawLoc.X -= p.location.X * scale * 2;
                    }
                    bool flip = false;
                    // flip is true when the part's own flip matches the facing, so facing left
                    // with flip 0 or facing right with flip 1 draws mirrored.
                    if ((face == 0 && p.flip == 0) || (face == 1 && p.flip == 1))
                        flip = true;

                    if (continuous)
                    {
                        Frame nextFrame = def.frame[next];
                        // Blends only when CanLerp allows it for this part. The next frame's part
                        // is mirrored the same way before position, rotation and scale are blended
                        // by prog.
                        if (Frame.CanLerp(frame, nextFrame, idx))
                        {
                            Part nextP = nextFrame.GetPart(idx);
                            float nextRot = nextP.rotation;
                            Vector2 nextLoc = new Vector2(nextP.location.X * scale, nextP.location.Y * scale) + loc;
                            Vector2 nextScaling = nextP.scaling * scale;
                            if (face == 1)
                            {
                                nextRot = -nextRot;
                                nextLoc.X -= nextP.location.X * scale * 2;
                            }
                            drawLoc = Frame.LerpLoc(drawLoc, nextLoc, prog);
                            rot = Frame.LerpRotation(rot, nextRot, prog);
                            scaling = Frame.LerpScale(scaling, nextScaling, prog);
                        }
                    }

                    if (c.playerIdx > -1 && c.trigs.torsoAngle != 0f)
                    {
                        // Replaces the frame-based position with the skeleton position from the
                        // torso rebuild; a zero in either coordinate is taken as not set and the
                        // old value is kept.
                        if (p.drawLoc.X != 0f && p.drawLoc.Y != 0f)
                            drawLoc = p.drawLoc * scale + loc;
                    }

                    // Upside-down reflects the point about loc.Y, turns rotation into Pi minus rot
                    // and inverts flip. For example, drawLoc.Y 260 with loc.Y 300 becomes 340.
                    if (c.buffs.GetUpsideDown())
                    {
                        flip = !flip;
                        drawLoc.Y = loc.Y - (drawLoc.Y - loc.Y);
                        rot = MathHelper.Pi - rot;
                    }

                    Vector2 bulletVel = new Vector2();

                    switch (fireID)
                    {
                        // Adds up to ±0.1 rad of random spread to these three triggers before the
                        // velocity is taken from rot.
                        case 88:
                        case 118:
                        case 191:
                            rot += Rand.GetRandomFloat(-1, 1) * 0.1f;
                            break;
                    }

                    // Velocity direction comes from facing and the final rotation; its length is
                    // the part's X scale.
                    bulletVel = ParticleManager.GetTrajFromFaceRot(face, rot) * scaling.X;
                    // -1 means the trigger costs no stamina. Each case below sets a base cost and
                    // optional multipliers: onHitRatio goes to BurnStamina, and hitMedRatio and
                    // hitBigRatio apply to one-handed and two-handed weapons.
                    float onHitImpulse = -1f;
                    float onHitRatio = 1f;
                    float hitMedRatio = 1f;
                    float hitBigRatio = 1f;
                    bool attackBuffDmg = false;
                    switch (fireID)
                    {
                        case 235:
                            onHitImpulse = 40f;
                            // Enhanced game mode lowers the trigger 235 cost from 40 to 25.
                            if (GameModeMgr.IsGameEnhanced())
                            {
                                onHitImpulse = 25f;
                            }
                            break;
                        case 37:
                        case 189:
                        case 190:
                            onHitImpulse = 10f;
                            break;
                        case 218:
                            onHitImpulse = 15f;
                            break;
                        case 0:
                        case 1:
                        case 2:
                        case 17:
                        case 155:
                            onHitImpulse = 10f;
                            break;
                        case 4:
                        case 18:
                            onHitImpulse = 20f;
                            break;
                        case 19:
                        case 20:
                        case 146:
                        case 147:
                            onHitImpulse = 25f;
                            attackBuffDmg = true;
                            break;
                        case 21:
                        case 22:
                            onHitImpulse = 20f;
                            attackBuffDmg = true;
                            break;
                        case 25:
                        case 26:
                            onHitImpulse = 30f;
                            hitBigRatio = 1.25f;
                            attackBuffDmg = true;
                            break;
                        case 33:
                        case 34:
                            onHitImpulse = 35f;
                            hitBigRatio = 1.25f;
                            attackBuffDmg = true;
                            break;
                        case 23:
                        case 24:
                            onHitImpulse = 40f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 27:
                        case 28:
                            onHitImpulse = 70f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 29:
                        case 30:
                            onHitImpulse = 80f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 31:
                        case 32:
                            onHitImpulse = 90f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 39:
                        case 142:
                        case 214:
                        case 228:
                            onHitImpulse = 25f;
                            attackBuffDmg = true;
                            break;
                        case 187:
                            onHitImpulse = 0.5f;
                            break;
                        case 230:
                            onHitImpulse = 0.1f;
                            break;
                        case 36:
                        case 141:
                            onHitImpulse = 30f;
                            attackBuffDmg = true;
                            break;
                        case 133:
                        case 205:
                        case 219:
                            onHitImpulse = 10f;
                            attackBuffDmg = true;
                            break;
                        case 140:
                        case 226:
                            onHitImpulse = 14f;
                            attackBuffDmg = true;
                            break;
                        case 136:
                        case 208:
                            onHitImpulse = 12f;
                            attackBuffDmg = true;
                            break;
                        case 40:
                        case 41:
                            onHitImpulse = 50f;
                            onHitRatio = 1.5f;
                            attackBuffDmg = true;
                            break;
                        case 42:
                        case 43:
                        case 134:
                        case 206:
                        case 247:
                            onHitImpulse = 45f;
                            onHitRatio = 1.5f;
                            attackBuffDmg = true;
                            break;
                        case 46:
                        case 47:
                        case 222:
                            onHitImpulse = 60f;
                            onHitRatio = 1.5f;
                            hitBigRatio = 1.25f;
                            attackBuffDmg = true;
                            break;
                        case 213:
                        case 227:
                            onHitImpulse = 60f;
                            onHitRatio = 1.5f;
                            hitBigRatio = 1.25f;
                            attackBuffDmg = true;
                            break;
                        case 54:
                        case 55:
                        case 212:
                            onHitImpulse = 65f;
                            onHitRatio = 1.5f;
                            hitBigRatio = 1.25f;
                            attackBuffDmg = true;
                            break;
                        case 44:
                        case 45:
                        case 135:
                        case 207:
                        case 221:
                            onHitImpulse = 80f;
                            onHitRatio = 1.5f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 48:
                        case 49:
                        case 137:
                        case 209:
                        case 223:
                            onHitImpulse = 120f;
                            onHitRatio = 2f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 50:
                        case 51:
                        case 138:
                        case 210:
                        case 224:
                            onHitImpulse = 140f;
                            onHitRatio = 2f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 52:
                        case 53:
                        case 139:
                        case 211:
                        case 225:
                            onHitImpulse = 160f;
                            onHitRatio = 2f;
                            hitMedRatio = 1.1f;
                            hitBigRatio = 0.8f;
                            attackBuffDmg = true;
                            break;
                        case 57:
                            onHitImpulse = 45f;
                            onHitRatio = 1.5f;
                            attackBuffDmg = true;
                            break;
                        case 56:
                            onHitImpulse = 50f;
                            onHitRatio = 1.5f;
                            attackBuffDmg = true;
                            break;
                        case 83:
                            onHitImpulse = 20f;
                            break;
                        case 13:
                        case 144:
                        case 145:
                            onHitImpulse = 30f;
                            break;
                        case 148:
                        case 149:
                        case 150:
                            onHitImpulse = 25f;
                            break;
                        case 163:
                            onHitImpulse = 30f;
                            break;
                        case 16:
                            onHitImpulse = 10f;
                            break;
                    }

                    // Every listed case sets a cost of at least 0.1, so only IDs without a case
                    // skip this block.
                    if (onHitImpulse > -1)
                    {
                        // Worked example, trigger 27: 70 × 0.65 = 45.5; a player with charm 17
                        // gets 45.5 × 0.8 = 36.4; one-handed then gives 36.4 × 1.1 ≈ 40.0, and
                        // two-handed gives 36.4 × 0.8 ≈ 29.1.
                        if (attackBuffDmg)
                        {
                            onHitImpulse *= 0.65f;
                            if (c.playerIdx > -1 && c.stats.GetCharmFlag(17))
                                onHitImpulse *= 0.8f;
                        }

                        // Every trigger that costs stamina clears the attack speed flags on the
                        // animation.
                        c.anim.slowAttack = false;
                        c.anim.fastAttack = false;
                        c.anim.fastDrawAttack = false;
                        // Weapon multipliers apply only while equipment is active; without it the
                        // cost stays as computed above.
                        if (c.equipment.active)
                        {
                            if (c.equipment.twoHanded[c.equipment.loadoutIdx])
                            {
                                onHitImpulse *= hitBigRatio;
                            }
                            else
                            {
                                onHitImpulse *= hitMedRatio;
                            }
                        }

                        c.update.BurnStamina(onHitImpulse, onHitRatio);

                        if (c.playerIdx > -1)
                        {
                            if (c.stats.GetCharmFlag(14))
                            {
                                // Charm 14 sets buff 4 to 5% of max HP on each costing trigger.
                                c.buffs.SetBuff(4, c.stats.GetMaxHP() * 0.05f, 1.0f);
                            }

                            if (c.stats.GetCharmFlag(15))
                            {
                                Player player = c.GetPlayer();
                                if (player.salt > 0)
                                {
                                    // Salt cost is one hundredth of the salt needed at the
                                    // player's level. Only enhanced mode deducts it, scaled by
                                    // GetOnHitRatio and divided by 1.5. For example, a need of
                                    // 5000 gives 50, and trigger 27 (ratio 1.5) removes 50 × 1.5 /
                                    // 1.5 = 50. The result is floored at 0.
                                    int levelSaltCost = (int)(LevelMgr.saltToLevel[player.stats.level] / 100);
                                    if (GameModeMgr.IsGameEnhanced())
                                    {
                                        player.salt -= (int)(GetOnHitRatio(fireID) * levelSaltCost / 1.5f);
                                    }
                                    if (player.salt < 0)
                                        player.salt = 0;
                                }
                            }
                        }
                    }

                    // A grabbed character's gib trigger probes four points around drawLoc and,
                    // when the point sits low, a spot below it. If the part is in a wall or above
                    // open air, the character is pushed.
                    if (c.grabbedBy > -1 && p.idx >= 2000)
                    {
                        if (CharCols.TestCol(drawLoc + new Vector2(-16, -4)) || CharCols.TestCol(drawLoc + new Vector2(16, -4)) || CharCols.TestCol(drawLoc + new Vector2(-16, -80)) || CharCols.TestCol(drawLoc + new Vector2(16, -80)) || ((drawLoc.Y > c.loc.Y - 16) && !CharCols.TestCol(drawLoc + new Vector2(0, 24), true)))
                        {
                            if (!c.equipment.active)
                            {
                                // Only the sign of the gap to the grabber's last safe X is kept:
                                // the push is a fixed 300 toward it, and Y snaps to the ground
                                // under the character.
                                c.traj.X = (CharMgr.character[c.grabbedBy].update.lastSafeLoc.X - drawLoc.X) * 2;
                                if (c.traj.X > 0)
                                    c.traj.X = 300;
                                else
                                    c.traj.X = -300;
                                c.loc.Y = CharCols.GetMinY(c.loc);
                            }
                        }
                    }

                    // Hands the trigger off with the final position, rotation, velocity, scale and
                    // flip after the mirror, blend, torso and upside-down steps.
                    CharTrigMgr.TryTrigs(fireID, drawLoc, rot, face, bulletVel, c, p, continuous, md, scaling, flip, lastFlame);
                }
            }
        }

        /// <summary>
        /// Ends an execution grab: shakes the screen at the character, bumps the owning player's
        /// camera zoom if there is one, zeroes the victim's poise and, if p is not -1, steps that
        /// particle in list 4 by one frame. Both grab links are cleared last, because the victim is
        /// found through c.grabbingExe.
        /// </summary>
        public void CheckGrabbingExe(Character c, int p)
        {
            QuakeManager.SetQuake(0.75f, c.loc);
            Player player = c.GetPlayer();
            if (player != null)
            {
                player.camMgr.ZoomBump(3f);
            }
            CharMgr.character[c.grabbingExe].poise = 0f;
            if (p > -1)
                ParticleManager.particleList[4].particle[p].Update(Game1.frameTime);
            CharMgr.character[c.grabbingExe].grabbedByExe = -1;
            c.grabbingExe = -1;
        }

        /// <summary>
        /// Per-trigger cost scale used for the salt charge; IDs without a case give 1.
        /// </summary>
        public static float GetOnHitRatio(int trigs)
        {
            switch (trigs)
            {
                case 187:
                case 230:
                    return 0.25f;
                case 21:
                case 22:
                case 42:
                case 43:
                case 68:
                case 134:
                    return 0.5f;
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 71:
                case 72:
                case 73:
                case 127:
                case 128:
                case 129:
                case 137:
                case 138:
                case 139:
                case 209:
                case 210:
                case 211:
                case 223:
                case 224:
                case 225:
                    return 1.5f;
                default:
                    return 1f;
            }
        }

        /// <summary>
        /// Same grouping as GetOnHitRatio with larger values: 0.5 for the two light IDs and 2 for
        /// the heavy group. It has no 0.5 group, so those IDs give 1 here.
        /// </summary>
        public static float GetOnHitRatioMP(int trigs)
        {
            switch (trigs)
            {
                case 187:
                case 230:
                    return 0.5f;
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 71:
                case 72:
                case 73:
                case 127:
                case 128:
                case 129:
                case 137:
                case 138:
                case 139:
                case 209:
                case 210:
                case 211:
                case 223:
                case 224:
                case 225:
                    return 2f;
                default:
                    return 1f;
            }
        }

        // Determine bullet velocity using walking input
        public Vector2 GetSteeredSTraj(Character c)
        {
            // Base aim is straight along the facing on X, length 1.
            Vector2 air_aim = new Vector2(c.face == 1 ? 1 : -1, 0);
            float air_aim_speed = 1.0f;
            // Inputs are flipped on Y. The look stick replaces movement input when its squared
            // length exceeds 0.7.
            Vector2 gpos_delta = c.keys.keyMove * new Vector2(1, -1);
            Vector2 gimbal = c.keys.lookVec * new Vector2(1, -1);
            bool upsideDown = c.buffs.GetUpsideDown();
            if (gimbal.LengthSquared() > 0.7f)
            {
                gpos_delta = gimbal;
            }
            // Upside-down inverts vertical input here, and the returned Y is inverted again at the
            // end.
            if (upsideDown) gpos_delta.Y = -gpos_delta.Y;
            // Below a stick length of 0.7 nothing is steered and the flat facing vector is
            // returned, leaving torsoGoalAngle as it was.
            if (gpos_delta.Length() > 0.7f)
            {
                float desired_angle = Trig.GetAngle(gpos_delta, new Vector2());
                float air_aim_angle = Trig.GetAngle(air_aim, new Vector2());
                // The gap between the desired and base angles is wrapped into -Pi..Pi so that the
                // clamp below takes the short way round.
                float angle_diff = desired_angle - air_aim_angle;
                while (angle_diff < -MathHelper.Pi)
                    angle_diff += MathHelper.TwoPi; while (angle_diff > MathHelper.Pi) angle_diff -= MathHelper.TwoPi;
                // Input with positive X faces the character right (face 1), otherwise left. This
                // happens after the base angle was taken from the old facing.
                if (gpos_delta.X > 0)
                    c.face = 1;
                else
                    c.face = 0;
                // Clamps the swing to ±ANGLE_RANGE_MAX. For example, a gap of 0.5 is applied
                // fully, while a gap of 2.0 adds only 1.1.
                if (angle_diff > -ANGLE_RANGE_MAX && angle_diff < ANGLE_RANGE_MAX)
                    air_aim_angle += angle_diff;
                else if (angle_diff > 0) air_aim_angle += ANGLE_RANGE_MAX;
                else if (angle_diff < 0) air_aim_angle -= ANGLE_RANGE_MAX;
                torsoGoalAngle = air_aim_angle;
                if (c.face == 0)
                {
                    // A left-facing torso gets its goal turned by Pi, which lines it up with the
                    // mirrored skeleton.
                    torsoGoalAngle += MathHelper.Pi;
                }
                return new Vector2((float)Math.Cos(air_aim_angle), (float)Math.Sin(air_aim_angle) * (upsideDown ? -1.0f : 1.0f)) * air_aim_speed;
            }
            else return air_aim;
        }

        /// <summary>
        /// Keeps the steered trajectory only while its angle is within 0.7 rad of the default
        /// trajectory gTraj; otherwise it returns gTraj. The difference is wrapped once, which is
        /// enough for two angles already in -Pi..Pi.
        /// </summary>
        public Vector2 GetValidProjTraj(Vector2 gTraj, Vector2 straj)
        {
            float gAngle = Trig.GetAngle(new Vector2(), gTraj);
            float sAngle = Trig.GetAngle(new Vector2(), straj) - gAngle;
            if (sAngle < -MathHelper.Pi)
                sAngle += MathHelper.TwoPi;
            if (sAngle > MathHelper.Pi)
                sAngle -= MathHelper.TwoPi;
            if (sAngle > 0.7f || sAngle < -0.7f)
                return gTraj;
            else
                return straj;
        }

        internal void UpdateTorsoAngles()
        {
            // Rotate torso generally towards goal angle
            float delta = (torsoAngle - torsoGoalAngle);
            while (delta > MathHelper.Pi) delta -= MathHelper.TwoPi;
            while (delta < -MathHelper.Pi) delta += MathHelper.TwoPi;
            // Fraction of the remaining gap closed per second; at 1/60 s per frame a gap of 0.6
            // shrinks by 0.12.
            float tmpdAngleSpeed = 12;

            torsoAngle -= delta * Game1.frameTime * tmpdAngleSpeed;
            // A zero goal adds an extra step at rate 5, wraps the angle, and snaps it to exactly 0
            // within ±0.1 rad. That snap is what lets the torso branches in UpdateTrigs turn off.
            if (torsoGoalAngle == 0f)
            {
                torsoAngle -= delta * Game1.frameTime * 5;
                while (torsoAngle > MathHelper.Pi) torsoAngle -= MathHelper.TwoPi;
                while (torsoAngle < -MathHelper.Pi) torsoAngle += MathHelper.TwoPi;
                if (torsoAngle < 0.1f && torsoAngle > -0.1f)
                    torsoAngle = 0f;
            }
        }
    }
}
