/*
 * Spawns particle effects tied to a character's animated parts and footsteps. The Update methods
 * and AddTrigParticle share one pattern. They run only when the trigger clock c.trigs.trigDelta
 * crosses a 1/60-second boundary since pDelta. They place the part in world space from its frame
 * offset, scale and the character's location, mirroring it when face is 1. When continuous is set
 * and the part can be blended, they interpolate position, rotation and scale toward the same part
 * in frame next by prog. Each then emits its own particles. MakeStep adds splash, quake and step
 * sound effects when a character lands a step on the ground or a ladder.
 */
using System;
using xCharEdit.Character;
using SheetEdit;
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using ProjectTower.particles;
using MapEdit;
using LootEdit.loot;
namespace ProjectTower.character
{
    public class CharTrigEffects
    {

        Character c;
        public CharTrigEffects(Character c)
        {
            this.c = c;
        }
        /// <summary>
        /// Emits particle 47 from parts whose sprite cell flags are 10 or 11, in pulses that follow
        /// a two-second cycle of the trigger clock.
        /// </summary>
        public void UpdateDreadHelm(float pDelta, Part part, int face, bool continuous, int next,
            float scale, Vector2 loc, CharDef cDef, Frame frame, int i, float prog,
            Character c)
        {
            // Truncating both clocks to 1/60-second ticks limits emission to one per tick,
            // whatever the frame rate. Example: pDelta 0.0160 and trigDelta 0.0170 give ticks 0
            // and 1, so this runs.
            if ((int)(pDelta * 60f) != (int)(c.trigs.trigDelta * 60f))
            {
                // f1 is the position inside a two-second cycle as 0..1. Only the first half, one
                // second, emits anything.
                float f0 = c.trigs.trigDelta / 2;
                float f1 = f0 - (int)(f0);
                if (f1 < 0.5f)
                {
                    float olda = part.rotation;
                    // For face 1 the X offset is subtracted twice, which leaves l.X = loc.X -
                    // offset*scale. The part is mirrored about the character's X, and its rotation
                    // is negated to match.
                    Vector2 l = new Vector2(part.location.X * scale, part.location.Y * scale) + loc;
                    Vector2 s = part.scaling * scale;
                    if (face == 1)
                    {
                        olda = -olda;
                        l.X -= part.location.X * scale * 2;
                    }
                    // Blends the part toward the same part in the next animation frame so emission
                    // follows the in-between pose.
                    if (continuous)
                    {
                        Frame nextFrame = cDef.frame[next];
                        if (Frame.CanLerp(frame, nextFrame, i))
                        {
                            Part nextPart = nextFrame.GetPart(i);
                            float newa = nextPart.rotation;
                            Vector2 nextloc = new Vector2(nextPart.location.X * scale, nextPart.location.Y * scale) + loc;
                            Vector2 nexts = nextPart.scaling * scale;
                            if (face == 1)
                            {
                                newa = -newa;
                                nextloc.X -= nextPart.location.X * scale * 2;
                            }
                            l = Frame.LerpLoc(l, nextloc, prog);
                            olda = Frame.LerpRotation(olda, newa, prog);
                            s = Frame.LerpScale(s, nexts, prog);
                        }
                    }
                    // Turns f1 into a 0..1 envelope: it ramps up over 0..0.1, holds at 1 until
                    // 0.4, then ramps down to 0 at 0.5. Example: trigDelta 0.9 gives f0 0.45, f1
                    // 0.45, so the envelope is (0.5 - 0.45)*10 = 0.5.
                    if (f1 < 0.1f)
                    {
                        f1 *= 10;
                    }
                    else if (f1 < 0.4f)
                    {
                        f1 = 1;
                    }
                    else if (f1 < 0.5f)
                    {
                        f1 = (0.5f - f1) * 10;
                    }

                    // Y is negated so the direction from ParticleManager matches the world's
                    // vertical sign.
                    Vector2 tv = ParticleManager.GetTrajFromFaceRot(face, olda) * new Vector2(1, -1);
                    // Flags 10 spawns further back along -tv with speed scaled by 5; flags 11
                    // spawns closer with almost no speed. Both scale by the envelope.
                    switch (ProjectTower.texturesheet.Textures.tex[c.draw.texIdx].GetCell(part.idx).flags)
                    {
                        case 10:
                            ParticleManager.AddAdditiveParticle(47,
                                l + tv * Rand.GetRandomFloat(-1f, -0.5f),
                                tv * f1 * -5f, 0.25f, 0f, 0, c.ID);
                            break;
                        case 11:
                            ParticleManager.AddAdditiveParticle(47,
                                l + tv * Rand.GetRandomFloat(-0.5f, 0f),
                                tv * f1 * -0.1f, 0.25f, 0f, 0, c.ID);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Adds stationary glow particles (type 21) at fixed offsets on sprite cells flagged 16, 25
        /// or 26.
        /// </summary>
        public void UpdateGlow(float pDelta, Part part, int face, bool continuous, int next, float scale,
            Vector2 loc, CharDef cDef, Frame frame, int i, float prog, Character c)
        {
            if ((int)(pDelta * 60f) != (int)(c.trigs.trigDelta * 60f))
            {
                float olda = part.rotation;
                Vector2 l = new Vector2(part.location.X * scale, part.location.Y * scale) + loc;
                Vector2 s = part.scaling * scale;
                if (face == 1)
                {
                    olda = -olda;
                    l.X -= part.location.X * scale * 2;
                }
                if (continuous)
                {
                    Frame nextFrame = cDef.frame[next];
                    if (Frame.CanLerp(frame, nextFrame, i))
                    {
                        Part nextPart = nextFrame.GetPart(i);
                        float newa = nextPart.rotation;
                        Vector2 nextloc = new Vector2(nextPart.location.X * scale, nextPart.location.Y * scale) + loc;
                        Vector2 nexts = nextPart.scaling * scale;
                        if (face == 1)
                        {
                            newa = -newa;
                            nextloc.X -= nextPart.location.X * scale * 2;
                        }
                        l = Frame.LerpLoc(l, nextloc, prog);
                        olda = Frame.LerpRotation(olda, newa, prog);
                        s = Frame.LerpScale(s, nexts, prog);
                    }
                }
                Vector2 tv = ParticleManager.GetTrajFromFaceRot(face, olda) * new Vector2(1, -1);

                // True when face and part.flip are equal. It reverses the offset along the part's
                // axis so the glow stays on the same side of the sprite after mirroring.
                bool upsideOn = false;
                if ((face == 0 && part.flip == 0) || (face == 1 && part.flip == 1))
                {
                    upsideOn = true;
                }
                SheetEdit.TextureSheet.XSprite lSprite = ProjectTower.texturesheet.Textures.tex[c.draw.texIdx].GetCell(part.idx);
                switch (lSprite.flags)
                {
                    // Offset of 6 along the part's rotation and -10 along its perpendicular, both
                    // scaled, plus up to one unit of jitter per axis.
                    case 16:
                        {
                            // Unit vector along the part's rotation; (-unitA.Y, unitA.X) below is
                            // that vector turned a quarter turn.
                            Vector2 unitA = new Vector2((float)Math.Cos(olda), (float)Math.Sin(olda));
                            Vector2 lineLoc = l + new Vector2(unitA.X, unitA.Y) *
                                new Vector2(6, 6) * scale * (upsideOn ? -1 : 1) +
                                new Vector2(-unitA.Y, unitA.X) * new Vector2(-10, -10) * scale;
                            ParticleManager.AddAdditiveParticle(21, lineLoc + Rand.GetRandomVec2(-1f, 1f, -1, 1),
                                Vector2.Zero, 0.125f, 0f, 1, c.ID);
                            break;
                        }
                    case 25:
                    case 26:
                        {
                            // Offsets are half these sizes: flags 25 gives (9.5, -13), flags 26
                            // gives (9.5, -23), applied along the axis and the perpendicular as
                            // for flags 16.
                            Vector2 size = (lSprite.flags == 25 ?
                                new Vector2(19, -26) : new Vector2(19, -46)) / 2;
                            Vector2 unitA = new Vector2((float)Math.Cos(olda), (float)Math.Sin(olda));
                            Vector2 lineLoc = l + new Vector2(unitA.X, unitA.Y) *
                                new Vector2(size.X, size.X) * scale * (upsideOn ? -1 : 1) +
                                new Vector2(-unitA.Y, unitA.X) * new Vector2(size.Y, size.Y) * scale;
                            ParticleManager.AddAdditiveParticle(21, lineLoc + Rand.GetRandomVec2(-1f, 1f, -1, 1),
                                Vector2.Zero, 0.125f, 0f, 1, c.ID);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Emits dark smoke from a part, but only while the character's location is on screen.
        /// </summary>
        public void UpdateWraithSmoke(float pDelta, Part part, int face, bool continuous, int next, float scale,
            Vector2 loc, CharDef cDef, Frame frame, int i, float prog, Character c)
        {
            if ((int)(pDelta * 60f) != (int)(c.trigs.trigDelta * 60f))
            {
                // Bounds are inclusive on all four edges. An off-screen character spawns nothing
                // even when its tick fires.
                Vector2 lpos = ScrollManager.GetScreenLoc(loc);
                if (lpos.X >= 0 && lpos.Y >= 0 && lpos.X <= ScrollManager.screenSize.X
                    && lpos.Y <= ScrollManager.screenSize.Y)
                {
                    float olda = part.rotation;
                    Vector2 l = new Vector2(part.location.X * scale, part.location.Y * scale) + loc;
                    Vector2 s = part.scaling * scale;
                    if (face == 1)
                    {
                        olda = -olda;
                        l.X -= part.location.X * scale * 2;
                    }
                    if (continuous)
                    {
                        Frame nextFrame = cDef.frame[next];
                        if (Frame.CanLerp(frame, nextFrame, i))
                        {
                            Part nextPart = nextFrame.GetPart(i);
                            float newa = nextPart.rotation;
                            Vector2 nextloc = new Vector2(nextPart.location.X * scale, nextPart.location.Y * scale) + loc;
                            Vector2 nexts = nextPart.scaling * scale;
                            if (face == 1)
                            {
                                newa = -newa;
                                nextloc.X -= nextPart.location.X * scale * 2;
                            }
                            l = Frame.LerpLoc(l, nextloc, prog);
                            olda = Frame.LerpRotation(olda, newa, prog);
                            s = Frame.LerpScale(s, nexts, prog);
                        }
                    }
                    // Turns the direction a quarter turn, in opposite senses for the two facings,
                    // so the smoke drifts across the part rather than along it.
                    if (face == 0)
                    {
                        olda = olda - (float)(Math.PI / 2);
                    }
                    else
                    {
                        olda = olda + (float)(Math.PI / 2);
                    }
                    Vector2 tv = ParticleManager.GetTrajFromFaceRot(face, olda) * new Vector2(1, -1);

                    // Two particles per tick, both scattered up to 40 in X and 50 in Y and moving
                    // 1 to 5 times backward along tv. Type 14 goes to the back subtractive list
                    // with 0.25 to 1 second sizes; type 15 goes to the subtractive list with
                    // smaller 0.125 to 0.25 values.
                    ParticleManager.AddBackSubtractiveParticle(14,
                        l + tv * Rand.GetRandomFloat(-1f, -0.5f) + Rand.GetRandomVec2(-40f, 40f, -50f, 50),
                        tv * Rand.GetRandomFloat(-5, -1), Rand.GetRandomFloat(0.25f, 1), 0f, 0, c.ID);
                    ParticleManager.AddSubtractiveParticle(15,
                        l + tv * Rand.GetRandomFloat(-1f, -0.5f) + Rand.GetRandomVec2(-40f, 40f, -50f, 50),
                        tv * Rand.GetRandomFloat(-5, -1), Rand.GetRandomFloat(0.125f, 0.25f), 0f, 0, c.ID);
                }
            }
        }

        /// <summary>
        /// Handles a footstep at location. It does anything only when the character is on the
        /// ground or in one of the six ladder animations.
        /// </summary>
        public void MakeStep(Character c, Vector2 location)
        {
            MonsterDef monster = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
            bool doOnce = c.state == Character.STATE_GROUND;
            if (!doOnce)
            {
                switch (c.anim.animName)
                {
                    case "ladder":
                    case "ladderup":
                    case "ladderdown":
                    case "ladderupon":
                    case "ladderupoff":
                    case "ladderon":
                        doOnce = true;
                        break;
                }
            }
            if (doOnce)
            {
                // A waterLev of -1 means no water. Otherwise the splash needs the character more
                // than 40 units below the water level, going by Y.
                if (ProjectTower.director.Water.waterLev > -1
                    && c.loc.Y > ProjectTower.director.Water.waterLev + 40)
                {
                    ProjectTower.audio.Sound.Play3DSound("splish", c.loc);
                    // Splash appears at the step's X but 8 units above the character's own Y.
                    Vector2 spawnLoc = new Vector2(location.X, c.loc.Y - 8);
                    ParticleManager.AddAdditiveParticle(163, spawnLoc);
                    for (int i = 0; i < 3; i++)
                    {
                        // Three droplets with no sideways speed and an upward speed of 50 to 300.
                        ParticleManager.AddAdditiveParticle(164, spawnLoc, Rand.GetRandomVec2(0, 0, -300, -50), 0.2f);
                    }
                }

                // The monster's step sound name picks the effect. Giant steps throw three wider
                // particles and may shake the screen; any other name throws one. Both end with
                // PlayStep.
                switch (monster.stepSnd)
                {
                    case "giantstep":
                    case "mgiantstep":
                        for (int i = 0; i < 3; i++)
                        {
                            ParticleManager.AddNormalParticle(2, location,
                                Rand.GetRandomVec2(-180, 180, -50, 50),
                                Rand.GetRandomFloat(0.35f, 1f), 0f, 0, c.ID);
                        }
                        // Distance from the scroll position; 5000000 squared is about 2236 units,
                        // so only giants that close start a quake.
                        var eloc = c.loc - ScrollManager.scroll;
                        if (eloc.LengthSquared() < 5000000)
                        {
                            QuakeManager.SetQuake(0.1f, c.loc);
                        }
                        c.stats.PlayStep();
                        break;
                    default:
                        ParticleManager.AddNormalParticle(2, location,
                            Rand.GetRandomVec2(-50, 50, -50, 50),
                            Rand.GetRandomFloat(0.35f, 0.5f), 0f, 0, c.ID);
                        c.stats.PlayStep();
                        break;
                }
            }
        }

        /// <summary>
        /// Emits elemental particles from the equipped weapon while magic buff mb is active. Parts
        /// are numbered 256 and up into the weapon's texture.
        /// </summary>
        public void UpdateMagicBuff(float pDelta, Part part, int face, bool continuous, int next,
            float scale, Vector2 loc, CharDef cDef, Frame frame, int i, float prog, Character c, int mb)
        {
            // Cells 32 to 35 of the weapon texture never emit.
            int partIdx = part.idx - 256;
            if (partIdx < 32 || partIdx > 35)
            {
                if ((int)(pDelta * 60f) != (int)(c.trigs.trigDelta * 60f))
                {
                    // Requires a weapon in the current loadout whose catalog index is inside the
                    // weapon category. Otherwise nothing is emitted.
                    if (c.equipment.loadout[c.equipment.loadoutIdx, LootCatalog.CATEGORY_WEAPON].catalogIdx > -1 &&
                        c.equipment.loadout[c.equipment.loadoutIdx, LootCatalog.CATEGORY_WEAPON].catalogIdx <
                        LootCatalog.category[LootCatalog.CATEGORY_WEAPON].loot.Length)
                    {
                        SheetEdit.TextureSheet.XTexture lTexture = ProjectTower.texturesheet.Textures.tex[LootCatalog.category[LootCatalog.CATEGORY_WEAPON]
                            .loot[c.equipment.loadout[c.equipment.loadoutIdx, LootCatalog.CATEGORY_WEAPON].catalogIdx].texIdx];
                        // The cell must exist in the weapon's texture before GetCell is used.
                        if (part.idx - 256 < lTexture.GetCellCount())
                        {
                            SheetEdit.TextureSheet.XSprite lSprite = lTexture.GetCell(part.idx - 256);
                            if (lSprite != null)
                            {
                                float olda = part.rotation;
                                Vector2 l = new Vector2(part.location.X * scale, part.location.Y * scale) + loc;
                                Vector2 s = part.scaling * scale;
                                if (face == 1)
                                {
                                    olda = -olda;
                                    l.X -= part.location.X * scale * 2;
                                }
                                if (continuous)
                                {
                                    Frame nextFrame = cDef.frame[next];
                                    if (Frame.CanLerp(frame, nextFrame, i))
                                    {
                                        Part nextPart = nextFrame.GetPart(i);
                                        float newa = nextPart.rotation;
                                        Vector2 nextloc = new Vector2(nextPart.location.X * scale,
                                            nextPart.location.Y * scale) + loc;
                                        Vector2 nexts = nextPart.scaling * scale;
                                        if (face == 1)
                                        {
                                            newa = -newa;
                                            nextloc.X -= nextPart.location.X * scale * 2;
                                        }
                                        l = Frame.LerpLoc(l, nextloc, prog);
                                        olda = Frame.LerpRotation(olda, newa, prog);
                                        s = Frame.LerpScale(s, nexts, prog);
                                    }
                                }
                                // Vector from the cell's centre to its origin. Scaled by a random
                                // 0 to 1.25, it places the emission point anywhere along the blade
                                // and a little past its end.
                                Vector2 toffset = lSprite.origin - new Vector2(lSprite.srcRect.Center.X, lSprite.srcRect.Center.Y);
                                // Mirrors the offset when the part's flip matches the facing,
                                // keeping emission on the weapon side.
                                if (part.flip == face)
                                {
                                    toffset.X = -toffset.X;
                                }
                                float factor = Rand.GetRandomFloat(0f, 1.25f);
                                // For upside-down characters, the point is reflected about loc.Y,
                                // the angle becomes PI - olda, and the offset's X is mirrored
                                // again.
                                if (c.buffs.GetUpsideDown())
                                {
                                    l.Y = loc.Y + (loc.Y - l.Y);
                                    olda = (float)Math.PI - olda;
                                    toffset.X = -toffset.X;
                                }
                                // Moves along the part's rotation by toffset.X and along the
                                // direction a quarter turn back by toffset.Y, both times factor.
                                Vector2 tLoc = l + new Vector2((float)Math.Cos(olda), (float)Math.Sin(olda)) * toffset.X * factor +
                                    new Vector2((float)Math.Cos(olda - Math.PI / 2), (float)Math.Sin(olda - Math.PI / 2)) * toffset.Y * factor;
                                // Cell 0 of weapon types 10 and 16 ignores the cell offset. It
                                // emits 140 to 160 (type 10) or 120 to 160 (type 16) along the
                                // axis, on the side toffset.X points to, and 0 to 70 along the
                                // perpendicular.
                                if (part.idx - 256 == 0 &&
                                c.equipment.loadout[c.equipment.loadoutIdx, LootCatalog.CATEGORY_WEAPON].catalogIdx > -1)
                                {
                                    switch (LootCatalog.category[LootCatalog.CATEGORY_WEAPON]
                                        .loot[c.equipment.loadout[c.equipment.loadoutIdx, LootCatalog.CATEGORY_WEAPON]
                                        .catalogIdx].type)
                                    {
                                        case 10:
                                            tLoc = l + new Vector2((float)Math.Cos(olda), (float)Math.Sin(olda)) * Rand.GetRandomFloat(140, 160) * (toffset.X < 0 ? -1 : 1) +
                                                  new Vector2((float)Math.Cos(olda - Math.PI / 2), (float)Math.Sin(olda - Math.PI / 2)) * Rand.GetRandomFloat(0, -70); ;
                                            break;
                                        case 16:
                                            tLoc = l + new Vector2((float)Math.Cos(olda), (float)Math.Sin(olda)) * Rand.GetRandomFloat(120, 160) * (toffset.X < 0 ? -1 : 1) +
                                                  new Vector2((float)Math.Cos(olda - Math.PI / 2), (float)Math.Sin(olda - Math.PI / 2)) * Rand.GetRandomFloat(0, -70); ;
                                            break;
                                    }
                                }
                                // Each buff picks a particle type, list, speed and lifetime. Flame
                                // rises straight up; the others scatter up to 50 per axis.
                                switch (mb)
                                {
                                    case CharBuffs.CHAR_BUFF_FLAME:
                                        ParticleManager.AddAdditiveParticle(1, tLoc,
                                            Rand.GetRandomVec2(0, 0, -100, 0), Rand.GetRandomFloat(0f, 0.25f), 0f, 0, c.ID);
                                        break;
                                    case CharBuffs.CHAR_BUFF_LIT:
                                        ParticleManager.AddAdditiveParticle(41, tLoc,
                                            Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomFloat(0f, 0.125f), 0f, 2, c.ID);
                                        break;
                                    case CharBuffs.CHAR_BUFF_FROST:
                                        ParticleManager.AddSubtractiveParticle(45, tLoc,
                                            Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomFloat(0f, 0.125f), 0f, -1, c.ID);
                                        break;
                                    case CharBuffs.CHAR_BUFF_POISON:
                                        ParticleManager.AddAdditiveParticle(47, tLoc,
                                            Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomFloat(0f, 0.125f), 0f, -1, c.ID);
                                        break;
                                    case CharBuffs.CHAR_BUFF_HOLY:
                                        // Index -1 means no particle was added; otherwise that
                                        // particle in particleList[5] is shrunk to half size.
                                        int iidx = ParticleManager.AddAdditiveParticle(41, tLoc,
                                            Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomFloat(0f, 0.025f), 0f, 5, c.ID);
                                        if (iidx > -1)
                                        {
                                            ParticleManager.particleList[5].particle[iidx].size *= 0.5f;
                                        }
                                        break;
                                    case CharBuffs.CHAR_BUFF_DARK:
                                        // As for holy, but the shrink is applied to
                                        // particleList[3] at the returned index.
                                        int idx = ParticleManager.AddSubtractiveParticle(41, tLoc,
                                            Rand.GetRandomVec2(-50, 50, -50, 50), Rand.GetRandomFloat(0f, 0.025f), 0f, 6, c.ID);
                                        if (idx > -1)
                                        {
                                            ParticleManager.particleList[3].particle[idx].size *= 0.5f;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generic trigger emitter: places one particle of the caller's type and list at the part's
        /// blended position, using the caller's traj and size.
        /// </summary>
        public void AddTrigParticle(float pDelta, Part part, int face, bool continuous, int next, float scale, Vector2 loc,
            CharDef cDef, Frame frame, int i, float prog, Character c, int particleType, int particleList, Vector2 traj, float size)
        {
            if ((int)(pDelta * 60f) != (int)(c.trigs.trigDelta * 60f))
            {
                float olda = part.rotation;
                Vector2 l = new Vector2(part.location.X * scale, part.location.Y * scale) + loc;
                Vector2 s = part.scaling * scale;
                if (face == 1)
                {
                    olda = -olda;
                    l.X -= part.location.X * scale * 2;
                }
                if (continuous)
                {
                    Frame nextFrame = cDef.frame[next];
                    if (Frame.CanLerp(frame, nextFrame, i))
                    {
                        Part nextPart = nextFrame.GetPart(i);
                        float newa = nextPart.rotation;
                        Vector2 nextloc = new Vector2(nextPart.location.X * scale, nextPart.location.Y * scale) + loc;
                        Vector2 nexts = nextPart.scaling * scale;
                        if (face == 1)
                        {
                            newa = -newa;
                            nextloc.X -= nextPart.location.X * scale * 2;
                        }
                        l = Frame.LerpLoc(l, nextloc, prog);
                        olda = Frame.LerpRotation(olda, newa, prog);
                        s = Frame.LerpScale(s, nexts, prog);
                    }
                }
                // traj is passed through as given, not rotated or mirrored by the part's facing.
                ParticleManager.AddParticle(particleList, particleType, l, traj, size, 0f, 0, c.ID);
            }
        }
    }
}
