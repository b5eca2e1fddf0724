using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectTower;
using ProjectTower.debug;
using ProjectTower.map;
using ProjectTower.director;
using ProjectTower.character.def;
using ProjectTower.character.physics;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.texturesheet;
using ProjectTower.hud;
using ProjectTower.physics;
using ProjectTower.gamestate;

using MapEdit;
using SheetEdit;
using LootEdit;
using LootEdit.loot;
using MonsterEdit.monsters;
using xCharEdit.Character;

namespace ProjectTower.character
{
    /// <summary>
    /// Per-character renderer. It poses the skeleton for the current key frame, then draws body
    /// parts, worn equipment, capes, robes, held items and effects in part order. It owns the cape
    /// cloth, torch and gib helpers and keeps per-frame state such as the swoosh and lantern values
    /// between frames.
    /// </summary>
    public class CharDraw
    {
          #region      constants
        public const int GOOBONES = 0;
        public const int BLACKBONES = 1;
        public const int HEAD_IDX = 15;

        public const int SPECIAL_COSMETIC_MODE_NONE = 0;
        public const int SPECIAL_COSMETIC_MODE_HIDE_HELM = 1;
        public const int SPECIAL_COSMETIC_MODE_HELM_HAIR = 2;
        public const int SPECIAL_COSMETIC_MODE_HELM_BEARD = 3;
        public const int SPECIAL_COSMETIC_MODE_NAMELESS = 4;
          #endregion
          #region      vars
        Character c;

        public CharCloth[] charCloth;
        public CharTorch charTorch;
        public CharGib charGib;
        public CharDrawEffects charDraweffects;
        public CharDrawCosmetics charDrawCosmetics;

        public int bones = 0;

        public bool updateCape = false;
        public bool updateCharm = false;

        public int texIdx = -1;
        public int consumableIdx = -1;

        public int swooshDraw = -1;
        public Vector2 swooshSize = Vector2.Zero;
        public bool swooshFlip = false;
        public Vector2 swooshLoc = Vector2.Zero;
        public float swooshRotation = 0;

        Vector2 lanternLoc = Vector2.Zero;

        float angle = 0;
        public int partCount = 0;
          #endregion
          #region      xml vars
        public float nooseFrame = 0;
        public float weaponGore = 0;
        public Vector2 drawCenter = Vector2.Zero;
        public float weaponElem = 0;
        public int weaponElemType = 0;
        public int specialCosmeticMode = 0;
          #endregion
          #region      constructors
        public CharDraw(Character c) {
            this.c = c;
            consumableIdx = -1;

            charDraweffects = new CharDrawEffects(c);
            charDrawCosmetics = new CharDrawCosmetics(c);
        }
          #endregion
          #region      draw functions
        /// <summary>
        /// Convenience overload that uses the animation's current gore value.
        /// </summary>
        public void Draw(Vector2 loc, float scale, bool dyingBossMode) {
            Draw(loc, scale, c.anim.GetGore(), dyingBossMode);
        }
        /// <summary>
        /// Draws the current pose with the salt tint shader active. Afterwards the batch is ended
        /// and reopened in alpha mode so later draws are not tinted.
        /// </summary>
        public void DrawSaltTint(Vector2 loc, float scale) {
                CharEffects.StartSaltTint(1, 1, 1, 1, 0.01f);
                CharDef cDef = CharDefMgr.charDefList[MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].defIdx];
                int frameIdx = 0;
                Animation animation = cDef.animation[c.anim.anim];
                if(animation == null) { return; }
                KeyFrame keyframe = animation.GetKeyFrame(c.anim.key);
                if(keyframe == null) { return; }

                if(keyframe.lerp == true) {
                    frameIdx = keyframe.frameRef;
                    if(frameIdx < 0) { frameIdx = 0; }
                    // The lerp target is the next key. If that key has a duration of zero or less,
                    // the target wraps to key 0, so the last lerped key blends back into the
                    // first.
                    int nextIdx = c.anim.key + 1;

                    Animation animationNext = cDef.animation[c.anim.anim];
                    KeyFrame keyframeNext = animationNext.GetKeyFrame(nextIdx);
                    if(keyframeNext.duration <= 0 ) { nextIdx = 0; }
                    // The renderer's face argument is the inverse of c.face, so c.face 1 is drawn
                    // as face 0.
                    Draw(cDef, loc, 1 - c.face, scale, frameIdx, cDef.animation[c.anim.anim].GetKeyFrame(nextIdx).frameRef, false, -1.0f, false, true, false);
                }
                else {
                    frameIdx = keyframe.frameRef;
                    if(frameIdx < 0) { frameIdx = 0; }
                    Draw(cDef, loc, 1 - c.face, scale, frameIdx, -1, false, -1.0f, false, true, false);
                }
                SpriteTools.End();
                SpriteTools.BeginAlpha();
        }
        public void Draw(Vector2 loc, float scale, float gore, bool dyingBossMode) {
            MonsterDef m = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

            // With ai 32 the dying boss effect is turned off and the character draws normally.
            if(dyingBossMode) {
                int type = m.ai;
                if(type == 032) { dyingBossMode = false; }
            }

            // While spawning in (spawnin at 1 or more) and flags is not 8, nothing is drawn. Only
            // the salt-character check runs.
            if(c.spawnin >= 1 && m.flags != 8) {
                PlayerMgr.IsSaltCharacter(c);
                return;
            }

            if(CharMgr.areEnemies == false) {
                // The inset is one tenth of the screen width and is used on all four edges,
                // including the vertical ones. At 1280 wide that is 128 px. An on-screen team 1
                // monster of type 1 or 8 sets the flag; nothing here clears it.
                float mid = ScrollManager.screenSize.X / 10;
                if(c.loc.X > ScrollManager.tL.X + mid
                    && c.loc.X < ScrollManager.bR.X - mid
                    && c.loc.Y > ScrollManager.tL.Y + mid
                    && c.loc.Y < ScrollManager.bR.Y - mid
                    && c.team == 1) {
                    int type = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type;
                    if(type == 1 || type == 8) {
                        CharMgr.areEnemies = true;
                    }
                }
            }

            // drawing combat ground circle effect
            if(c.state == 0 && m.ai != 34) {
                if(m.ai != 9 || c.aggrod) {
                    float alpha = 0.5f;
                    // The ground circle fades out as the death animation runs: full alpha 0.5 at
                    // dyingFrame 1, down to 0 at dyingFrame 5.
                    if(c.dyingFrame > 1) {
                        alpha *= (5 - c.dyingFrame) / 4;
                    }
                    if(c.spawnin > 0 && m.flags != 8) {
                        alpha *= (1.0f - c.spawnin);
                    }

                    // Hovering monsters get no ground circle. The torturetree gets an extra circle
                    // five times larger at double alpha.
                    if(!m.hover) {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 0,
                                                               new Vector2(1, 0.4f) * ScrollManager.cannedDepth[0],
                                                               0, 0, 0, 0, alpha);
                    }
                    if(m.name == "torturetree") {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 0,
                                                               new Vector2(1, 0.4f) * ScrollManager.cannedDepth[0] * 5,
                                                               0, 0, 0, 0, alpha * 2);
                    }
                }
            }

            // draw ani character
            // drawing shit
            if(m.flags == 7) {
                // The priest rune needs additive blending, so the batch is switched and then
                // restored to alpha before the body is drawn.
                SpriteTools.End();
                SpriteTools.BeginAdditive();
                c.draw.charDraweffects.DrawPriestRune(c, loc, scale);
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }

            // Only a boss in dying mode passes its dyingFrame to the effect. Every other character
            // passes -1.
            charDraweffects.RestartEffectNoEnd((c.boss && dyingBossMode) ? c.dyingFrame : -1, gore, m);
            CharDef cDef = CharDefMgr.charDefList[MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].defIdx];
            int frameIdx = 0;
            Animation animation = cDef.animation[c.anim.anim];
            if(animation == null) { return; }
            KeyFrame keyframe = animation.GetKeyFrame(c.anim.key);
            if(keyframe == null) { return; }
            if(keyframe.lerp == true) {
                frameIdx = keyframe.frameRef;
                if(frameIdx < 0) { frameIdx = 0; }
                int nextIdx = c.anim.key + 1;

                Animation animationNext = cDef.animation[c.anim.anim];
                KeyFrame keyframeNext = animationNext.GetKeyFrame(nextIdx);
                if(keyframeNext.duration <= 0) { nextIdx = 0; }

                Draw(cDef, loc, 1 - c.face, scale, frameIdx, cDef.animation[c.anim.anim].GetKeyFrame(nextIdx).frameRef, false, gore, c.update.hitP > 0, false, dyingBossMode);
            }
            else {
                frameIdx = keyframe.frameRef;
                if(frameIdx < 0) { frameIdx = 0; }
                Draw(cDef, loc, 1 - c.face, scale, frameIdx, -1, false, gore, c.update.hitP > 0, false, dyingBossMode);
            }

            // Closes the gore or dying effect batch. Otherwise, after a hit tint, the batch is
            // reset and hitP is cleared, so the hit flash lasts one drawn frame.
            if(gore > -1 || dyingBossMode) { CharEffects.EndGore();  }
            else if(c.update.hitP > 0) {
                SpriteTools.End();
                SpriteTools.BeginAlpha();
                c.update.hitP = 0;
            }
        }

        #region functions      UpdateLerpedSkeleton
        /// <summary>
        /// Writes drawLoc, drawRotation, drawScale and the parent offsets into the parts of frame,
        /// blended toward frame next. Draw reads these fields afterwards, so this must run before
        /// the part loop. It also resets and sets the body tilt angle, which Draw reuses for hover.
        /// </summary>
        public void UpdateLerpedSkeleton(Animation animation, KeyFrame keyframe, float cFrame, Frame frame, CharDef cDef, int next, int face) {
            angle = 0;
            float delta = keyframe.duration;
            // Percent is clamped at 1 so an overrun frame counter cannot extrapolate past the next
            // key.
            float percent = cFrame / delta;
            if(percent > 1) { percent = 1; }

            MonsterDef m = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
            if(m.type != 5 && c.anim.animName != "slided" && c.anim.animName != "slidedstart") {
                // Snaps the blend to whole frames, giving a stepped look. With duration 6 and
                // cFrame 2.5, percent becomes 2/6. Keys longer than 8 snap again to half as many
                // steps: with duration 10 and cFrame 3, 0.3 becomes 1/5 = 0.2.
                percent = (int)(percent * delta) / delta; //odd
                if(delta > 8) {
                    percent = (int)(percent * (delta / 2)) / (delta / 2);
                }
                // While a charge button is held, the stepping uses 12 fixed steps of the raw
                // percent instead.
                if(c.script.chargeMode != 0) {
                    if((c.script.chargeMode == 1 && c.keys.keyHoldX == true)
                       || (c.script.chargeMode == 2 && c.keys.keyHoldY == true)
                       ) {
                        percent = cFrame / delta;
                        percent = (int)(percent * 12) / 12f;
                    }
                }
            }

            // Parts whose cell flags are 28 to 35 are rope segments; their rotation comes from the
            // rope simulation. Flags 28 and 29 both map to segment 0, and each later flag maps to
            // one segment lower. The quarter turn is subtracted to turn the segment angle into
            // sprite orientation.
            if(c.anim.rope != null) {
                for(int i = 0; i < frame.GetPartArray().Length; i++) {
                    if(frame.part[i].idx > -1 && frame.part[i].idx < 1000) {
                        switch(Textures.tex[c.draw.texIdx].GetCell(frame.part[i].idx).flags) {
                            case 28: case 29: case 30: case 31: case 32: case 33: case 34: case 35:
                                int _seg = Textures.tex[c.draw.texIdx].GetCell(frame.part[i].idx).flags - 28;
                                frame.part[i].drawRotation = c.anim.rope.GetSegRotation(_seg > 0 ? _seg - 1 : _seg) - (float)(Math.PI / 2);
                                break;
                        }
                    }
                }
            }

            for(int i = 0; i < frame.GetPartArray().Length; i++) {
                if(frame.part[i].idx > -1) {
                    partCount = i;
                    // The next frame is looked up for every part. Parts that cannot be lerped keep
                    // the drawX values from earlier frames.
                    Frame next_frame = cDef.GetFrame(next);
                    if(Frame.CanLerp(frame, next_frame, i) == true) {
                        //rotation lerp
                        Vector2 l1 = frame.part[i].location;
                        Vector2 l2 = next_frame.part[i].location;

                        float r1 = frame.part[i].rotation;
                        float r2 = next_frame.part[i].rotation;

                        if(face == 0) {
                            r1 = -r1;
                            r2 = -r2;
                            // When facing 0 the pose is mirrored: X is negated (X + -2X = -X) and
                            // rotations are negated.
                            l1.X += (-frame.part[i].location.X) * 2;
                            l2.X += (-next_frame.part[i].location.X) * 2;
                        }

                        frame.part[i].drawLoc =
                            (Frame.LerpLoc(l1, l2, percent));

                        // With a rope present, the rotation set above from the rope is kept and
                        // not overwritten by the lerp.
                        if(c.anim.rope == null) {
                            frame.part[i].drawRotation =
                                (Frame.LerpRotation(r1, r2, percent));
                        }

                        frame.part[i].drawScale = 
                            (Frame.LerpScale(frame.part[i].scaling, next_frame.part[i].scaling, percent));

                        if(frame.part[i].parent > -1) {
                            //parent child offset lerp
                            Vector2 o1 = frame.part[i].parentLocOffset;
                            Vector2 o2 = next_frame.part[i].parentLocOffset;

                            float b1 = frame.part[i].parentRotationOffset;
                            float b2 = next_frame.part[i].parentRotationOffset;
                            if(face == 0) {
                                b1 = -b1;
                                b2 = -b2;
                                o1.X += (-frame.part[i].parentLocOffset.X) * 2;
                                o2.X += (-next_frame.part[i].parentLocOffset.X) * 2;
                            }

                            frame.part[i].drawParentLocOffset =
                                (o1 + (o2 - o1) * percent);
                            // Wraps the rotation difference into roughly ±π so the offset turns
                            // the short way. With b1 = 3 and b2 = -3, the difference of -6 becomes
                            // about 0.28.
                            float target = b2 - b1;
                            while(target > 3.14f) { target -= 6.28f; }
                            while(target < -3.14f) { target += 6.28f; }

                            frame.part[i].drawParentRotationOffset =
                                (b1 + target * percent);
                        }
                    }
                }
            }
            //body angle
            int bodyAngleChild = -1;
            float bodyAngleVal = 0;

            if(c.playerIdx > -1) {
                if(c.grabbing <= -1) {
                    // The player falls below Y 49900 into a death area. The rotation starts where
                    // (Y-49900)/2100 passes 0.3, at about Y 50530. It reaches a full π turn of the
                    // root parts 1/8 later, at about Y 50793.
                    if(c.loc.Y > 49900) {
                        float deathFade = (c.loc.Y - 49900) / 2100;
                        deathFade -= 0.3f;
                        deathFade *= 8;
                        if(deathFade > 1) { deathFade = 1; }

                        if(deathFade > 0) {
                            for(int i = 0; i < frame.GetPartArray().Length; i++) {
                                if(frame.part[i].parent == -1) {
                                    frame.part[i].drawRotation -= deathFade * (float)Math.PI * 1;
                                }
                            }
                        }
                    }
                    if(m.GetRun(c)) {
                        // Running lean is ±(1 - weight)/6 radians, signed by facing. Weight is
                        // clamped to 1, so a fully loaded character does not lean.
                        float normalWeight = c.stats.GetWeightPerc(null);
                        if(normalWeight > 1) { normalWeight = 1; }

                        angle += (c.face - 0.5f) * 2 * (-normalWeight + 1) / 6;
                        if(angle != 0) {
                            for(int i = 0; i < frame.GetPartArray().Length; i++) {
                                if(frame.part[i].parent == -1) {
                                    frame.part[i].drawRotation += angle;
                                }
                            }
                        }
                    }
                }

                // A torso angle from triggers takes priority over the off-hand-head tilt below.
                if(c.trigs.torsoAngle != 0) {
                    bodyAngleChild = 0;
                    bodyAngleVal = -c.trigs.torsoAngle;
                }
                else if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
                         && (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length
                         && LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX
                         && !c.anim.GetAttackingAnim()
                         ) {
                    switch(c.anim.animName) {
                        case "torch": case "hitland": case "jhit": case "jmid": case "jfall": break;
                        default:
                            for(int i = 0; i < frame.part.Length; i++) {
                                // Parts 384 to 511 are the second-hand range; the main draw loop
                                // renders it from loadout slot 1. When such a part is in frame and
                                // slot 1 holds a HEAD_IDX item, child 2 is tilted by ±0.5 rad.
                                if(frame.part[i].idx >= 384 && frame.part[i].idx < 512) {
                                    bodyAngleChild = 2;
                                    bodyAngleVal = (c.face - 0.5f) * -1;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
            else if(m.hover || c.anim.animName == "hover" || c.anim.animName == "hoverflame") {
                if(c.anim.rope == null) {
                    if(m.hover) {
                        // Hover tilt scales: 0.0005 for ai 26, 0.001 for other hovering monsters,
                        // 0.0003 for hover animations on non-hover monsters.
                        if(m.ai == 26) {
                            angle = c.hoverAngle * 0.0005f;
                        }
                        else {
                            angle = c.hoverAngle * 0.001f;
                        }
                    }
                    else {
                        angle = c.hoverAngle * 0.0003f;
                    }

                    if(angle != 0) {
                        for(int i = 0; i < frame.GetPartArray().Length; i++) {
                            if(frame.part[i].parent == -1) {
                                frame.part[i].drawRotation += angle;
                            }
                        }
                    }
                }
            }
            
            // Must run after all root rotations above so children inherit them.
            frame.UpdateAllDrawChildren(c, bodyAngleChild, bodyAngleVal);
        }
        #endregion

        #region functions        DrawHP
        /// <summary>
        /// Health, debug stamina and attack bars, 100 px wide above the head. Each bar value is a 0
        /// to 100 percentage: for example hp 30 of max 120 gives 25.
        /// </summary>
        public void DrawHP() {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -c.rects.height - 50), 0);
            InterfaceRender.DrawTinyBar(screenLoc + new Vector2(-50, 10),
                                          new Vector2(100, 5),
                                          (c.hp / c.stats.GetMaxHP() * 100),
                                          (c.update.gHP / c.stats.GetMaxHP() * 100),
                                          0.9f, 0.2f, 0.2f, 1, c.update.hpAlpha, true);

            if(DebugMgr.monsterInfoMode) {
                InterfaceRender.DrawTinyBar(screenLoc + new Vector2(-50, 15),
                                              new Vector2(100, 5),
                                              (c.stamina / c.stats.GetMaxSP() * 100),
                                              (c.update.gSP / c.stats.GetMaxSP() * 100),
                                              0.2f, 0.9f, 0.2f, 1,
                                              c.update.hpAlpha, true);
            }

            // --- attack bar
            float atkVal = c.anim.GetTimeTilAttack() * 5;
            if(atkVal > 100) { atkVal = 100; }
            if(atkVal > -1) {
                InterfaceRender.DrawTinyBar(screenLoc + new Vector2(-50, 20),
                                              new Vector2(100, 5),
                                              atkVal,
                                              atkVal,
                                              0.2f, 0.2f, 0.9f, 1, c.update.hpAlpha, true);
            }

            int dmgVal = (int)c.update.dmgVal;
            // The displayed damage never goes below 1.
            if(dmgVal < 1) { dmgVal = 1; }
            Text.DrawScore(dmgVal, screenLoc + new Vector2(46, -3), new Color(1, 1, 1, c.update.hpAlpha * 0.8f), 0.4f, 2);
        }
        #endregion

        #region functions    Draw
        /// <summary>
        /// Core draw. nextIdx -1 means no blend. actorDraw marks a nested draw of a grabbed
        /// character; its skeleton is posed by the grabber, so local lerping is skipped. saltTint
        /// forces a flat 0.5 shade on all parts.
        /// </summary>
        public void Draw(CharDef cDef, Vector2 loc, int face, float scale, int frameIdx, int nextIdx, bool actorDraw, float gore, bool tint, bool saltTint, bool dyingBossMode) {
            int testVal = 0;
            // Stress mode writes random indexes from -100 to 999 into every equipment slot each
            // frame, including out-of-range ones.
            if(c.equipment.active && DebugMgr.stressCharMode) {
                c.equipment.helm.catalogIdx = Rand.GetRandomInt(-100, 1000);
                c.equipment.armor.catalogIdx = Rand.GetRandomInt(-100, 1000);
                c.equipment.boots.catalogIdx = Rand.GetRandomInt(-100, 1000);
                c.equipment.gloves.catalogIdx = Rand.GetRandomInt(-100, 1000);
                for(int i = 0; i < c.equipment.consumable.Length; i++) {
                    c.equipment.consumable[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
                }
                for(int i = 0; i < c.equipment.ring.Length; i++) {
                    c.equipment.ring[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
                }
                for(int i = 0; i < c.equipment.incantation.Length; i++) {
                    c.equipment.incantation[i].catalogIdx = Rand.GetRandomInt(-100, 1000);
                }
                for(int i = 0; i < 2; i++) {
                    for(int j = 0; j < 3; j++) {
                        c.equipment.loadout[i, j].catalogIdx = Rand.GetRandomInt(-100, 1000);
                    }
                }

                c.equipment.hair = Rand.GetRandomInt(-100, 1000);
                c.equipment.hairColor = Rand.GetRandomInt(-100, 1000);
                c.equipment.eyeColor = Rand.GetRandomInt(-100, 1000);

                c.equipment.beard = Rand.GetRandomInt(-100, 1000);
                c.equipment.beardColor = Rand.GetRandomInt(-100, 1000);
            }

            if(DebugMgr.showCol && MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].giant) { c.rects.Draw(); }

        //function vars
            MonsterDef m = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];

            Vector2 bossGlowLocMins = loc;
            Vector2 bossGlowLocMaxs = loc;

            Vector2 charCenter = Vector2.Zero;

            int charCenterCounter = 0;

            // A boss whose dyingFrame is between 0 and 1.6, outside layer 7, switches the global
            // dying mode on and drops gore.
            if(dyingBossMode) { CharEffects.dyingBossVal = c.dyingFrame * 0.001f + 0.01f; }
            else if(c.boss && c.dyingFrame > 0 && c.dyingFrame < 1.6f && CharCols.GetLayer(c.loc) != 7) {
                CharEffects.dyingBossMode = true;
                gore = 0;
            }

            // The later assignments win. Warp-in overrides warp-out, which overrides spawn-in. A
            // warpOutFrame of 1 gives alpha 1.0; a warpInFrame of 1 gives 0.1.
            float alpha = 1.0f;
            if(c.spawnin > 0 && m.flags != 8) { alpha = (1.0f - c.spawnin); }
            if(c.update.warpOutFrame > 0) { alpha = 0.1f + (c.update.warpOutFrame * 0.9f); }
            if(c.update.warpInFrame > 0) { alpha = 1.0f - (c.update.warpInFrame * 0.9f); }

            bool tempSaltTint = saltTint;

            // drawing shit
            if(m.flags == 7) {
                charDraweffects.DrawPriestRune(c, loc, scale);
            }
            if(m.ai == 9 && c.aggrod == false) {
                alpha = 0.3f;
            }

            // In game state 1, characters outside the screen (padded by their box size) are not
            // drawn. NPCs flagged for removal are removed at that point.
            if(GameStateManager.gameState == 1) {
                if(loc.X < -m.boxWidth || loc.Y < 0 || loc.X > ScrollManager.screenSize.X + m.boxWidth || loc.Y > ScrollManager.screenSize.Y + m.boxHeight) {
                    if(c.flagForNPCRemoval == true) {
                        c.exists = false;
                    }
                    return;
                }
            }

            bool useEquipment = c.equipment.active;
            // Equipment layers apply only to characters whose def is "skin".
            if(useEquipment && m.def != "skin") { useEquipment = false; }

            if(DebugMgr.showCoords) {
                Text.DrawText(new StringBuilder(c.loc.ToString()), loc + new Vector2(0, -200), Color.White, 0.5f, 1);
                if(c.playerIdx > -1) {
                    Player p = c.GetPlayer();
                    if(p.keyL3Toggle == true) {
                        GameConsole.WriteLine("new Vector2(" + c.loc.X.ToString() + "f, " + c.loc.Y.ToString() + "f),");
                    }
                }
            }
        //draw char
            Rectangle r = new Rectangle();
            Vector2 o = new Vector2();

            if(cDef == null) { return; }
//draw effect shit
            Frame frame = cDef.GetFrame(frameIdx);

            bool specialTrig = m.hover || c.anim.animName == "hover" || c.anim.animName == "hoverflame";

            // Until the equipment content is loaded, four spinning marker sprites are drawn and
            // the body is skipped. A plain texture that is not yet loaded shows the markers but
            // still continues.
            if(c.equipment.active == true) {
                if(!c.equipment.IsContentLoaded()) {
                    for(int i = 0; i < 4; i++) {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(0, -60) * scale, 41 + i, new Vector2(1, 1) * scale * 0.7f,
                                                                       (i - 1.5f) * MapMgr.map.delta / 10f, 1, 1, 1, 0.25f);
                    }
                    return;
                }
            }
            else if(texIdx > -1 && !Textures.tex[texIdx].IsLoaded() && c.spawnin <= 0) {
                for(int i = 0; i < 4; i++) {
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + new Vector2(0, -60) * scale, 41 + i, new Vector2(1, 1) * scale * 0.7f,
                                                                   (i - 1.5f) * MapMgr.map.delta / 10f, 1, 1, 1, 0.25f);
                }
            }
// overlap shit
            if(nextIdx > -1 && actorDraw == false) {
                Animation animation = cDef.animation[c.anim.anim];
                UpdateLerpedSkeleton(animation, animation.GetKeyFrame(c.anim.key), c.anim.frame, frame, cDef, nextIdx, face);
            }
            else if(specialTrig) {
                Animation animation = cDef.animation[c.anim.anim];
                UpdateLerpedSkeleton(animation, animation.GetKeyFrame(c.anim.key), 0, frame, cDef, frameIdx, face);
            }
            else if(c.playerIdx > -1) {
                bool treatHelmAsChild = false;
                if(c.loc.Y >= 49900) { treatHelmAsChild = true; }
                if(c.trigs.torsoAngle != 0) {
                    treatHelmAsChild = true;
                }
                else if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
                         && (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length
                         && LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX
                         ) {
                    for(int i = 0; i < frame.GetPartArray().Length; i++) {
                        if(frame.part[i].idx >= 384 && frame.part[i].idx < 512) {
                            treatHelmAsChild = true;
                            break;
                        }
                    }
                }

                if(treatHelmAsChild) {
                    // Setting nextIdx to frameIdx makes the main loop read the drawLoc values just
                    // computed instead of the raw part data.
                    nextIdx = frameIdx;
                    Animation animation = cDef.animation[c.anim.anim];
                    UpdateLerpedSkeleton(animation, animation.GetKeyFrame(c.anim.key), 0, frame, cDef, frameIdx, face);
                }
            }



            //draw charcloth stuff setup
            int cleanHeadIdx = -1;
            bool cleanHead = false;
            bool upperExtremeCape = false;
            bool fullCape = false;
            bool dirtyDraw = false;
            bool dirtyDraw2 = false;
            bool grabbedDrawn = false;
            bool hasRobe = false;

            int robeChildCount = 0;
            int robeMidChildCount = 0;
            int robeFrontChild = -1;
            int robeBackChild = 0;
            // texId starts as the monster's own texture and is replaced by the skin texture when
            // equipment is used.
            int texId = this.texIdx;

            bool lastTorso = false;
            bool headCape = false;
            bool drawBackCape = false;
            bool drawFrontCape = false;
            bool lastBackArm = false;
            bool secondCapeFront = false;
            bool lastBackArmTwo = false;
            bool bodyBackArm = false;
            int lastForeArm = -1;

            if(useEquipment) {
                if(c.npcIdx > -1 && c.npcIdx == 18) {
                    MapMgr.glowMgr.Add(1, ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -60), 0), 0.2f, 0.2f, 0.2f, 2 * ScrollManager.cannedDepth[0], 0);
                }

                if(c.playerIdx > -1) {
                    // Player looks are copied into the equipment every frame, so the player record
                    // is the source for hair, beard, skin and eyes.
                    Player p = PlayerMgr.player[c.playerIdx];
                    c.equipment.hair = p.hair;
                    c.equipment.hairColor = p.hairColor;
                    c.equipment.beard = p.beard;
                    c.equipment.beardColor = p.beardColor;
                    c.equipment.skinIdx = p.skinIdx;
                    c.equipment.skinClass = p.skinClass;
                    c.equipment.eyeColor = p.eyeColor;
                }

                // Out-of-range skin index or class falls back to 0 so the texture lookup below
                // stays in bounds.
                if(c.equipment.skinIdx < 0 || c.equipment.skinIdx >= SkinCatalog.skin.Length) { c.equipment.skinIdx = 0; }
                if(c.equipment.skinClass < 0 || c.equipment.skinClass >= SkinCatalog.skin[c.equipment.skinIdx].skinTextureIdx.Length) { c.equipment.skinClass = 0; }

                texId = SkinCatalog.skin[c.equipment.skinIdx].skinTextureIdx[c.equipment.skinClass];

                if(c.equipment.armor.catalogIdx > -1
                    && c.equipment.armor.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                    ) {
                    // Armour flags choose cloth modes. Flags 1 and 16 are robes. Flags 5 to 15 add
                    // a cape hung from a head part, with upper and/or full variants.
                    switch(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags) {
                        case 01: case 16:
                            hasRobe = true;
                            break;
                        case 05: case 06: case 07: case 08:
                            cleanHead = true;
                            break;
                        case 09: case 10:
                            cleanHead = true;
                            upperExtremeCape = true;
                            break;
                        case 12: case 13:
                            cleanHead = true;
                            upperExtremeCape = true;
                            fullCape = true;
                            break;
                        case 14: case 15:
                            cleanHead = true;
                            fullCape = true;
                            break;
                    }
                }
                if(c.equipment.boots.catalogIdx > -1
                    && c.equipment.boots.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                    ) {
                    switch(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].flags) {
                        case 01: case 16: hasRobe = true; break;
                    }
                }

                bool drawWeapons = true;
                bool drawShields = true;
                for(int i = 0; i < frame.GetPartArray().Length; i++) {
                    Part p = frame.GetPart(i);

                    // A weapon or shield part in the frame itself turns off the separate
                    // back-layer draw for that item.
                    if(p.idx >= 384 && p.idx < 512) { drawWeapons = false; }
                    if(p.idx >= 256 && p.idx < 384) { drawShields = false; }

                    if(!drawWeapons && !drawShields) { break; }
                }
                if(consumableIdx > -1) { drawShields = true; }

                if(drawWeapons == true) {
                    dirtyDraw = true;
                    dirtyDraw2 = true;
                }
                if(drawShields == true) {
                    lastBackArm = true;
                }

                if(c.equipment.active) {
                    if(c.equipment.twoHanded[c.equipment.loadoutIdx]) { dirtyDraw = true; }
                    if(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
                        && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length) {
                        if(LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type == 10) { dirtyDraw = true; }
                    }
                    // Loadout slot 1 values of 128 and up refer to category 0 items at index minus
                    // 128. Values below 128 refer to category 1.
                    if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128) { dirtyDraw = true; }
                    if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128
                        && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1
                        && c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 1
                        && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length
                        ) {
                        if(LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4) { dirtyDraw = true; }
                    }
                    if(c.update.offhandTorchCatalogIdx > -1) { dirtyDraw = true; }

                    if(dirtyDraw) {
                        dirtyDraw2 = true;
                    }
                }

                if (c.anim.animName == "buff") {
                    lastTorso = true;
                    dirtyDraw = true;
                    lastBackArm = false;
                }

                if(c.anim.animName == "endrescued" || c.anim.animName == "endsurf") { dirtyDraw = false; lastBackArm = false; }

                //det if last backarm

                bool oneHandedWeaponDrawn = false;
                if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128) {
                    switch(c.anim.animName) {
                        case "xcrossbow": case "xflintlock": case "xwand":
                        case "crossbow": case "fcrossbow": case "wand": case "fwand": case "flintlock": case "fflintlock":
                            break;
                        default:
                            oneHandedWeaponDrawn = true;
                            break;
                    }
                }

                for(int i = 0; i < frame.GetPartArray().Length; i++) {
                    Part p = frame.GetPart(i);

                    if(oneHandedWeaponDrawn && p.idx >= 384 && p.idx < 512 && p.parent > -1) { lastForeArm = p.parent; }

                    switch(p.idx) {
                        // cleanHeadIdx ends as the last part with an index from 12 to 15. The
                        // back-layer pre-pass draws that part.
                        case 12: case 13: case 14: case 15: cleanHeadIdx = i; break;
                    }
                }
                if(oneHandedWeaponDrawn == true && lastForeArm == -1
                    && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
                    && (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length
                    && LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type == HEAD_IDX
                    ) {
                    for(int i = 0; i < frame.GetPartArray().Length; i++) {
                        Part p = frame.GetPart(i);
                        if(p.idx == 28 || p.idx == 22) { lastForeArm = i; break; }
                    }
                }

                // Without such a part there is nothing to anchor the back layer, so the weapon
                // pre-pass is turned off.
                if(cleanHeadIdx == -1) { dirtyDraw = false; }
            //det draw cloth or not
                Vector2 fore0 = new Vector2(), fore1 = new Vector2(), end0 = new Vector2(), end1 = new Vector2();

                bool forceChildCapeOff = false;
                if(hasRobe || cleanHead) {
                    c.update.foreCape = false;
                    for(int i = 0; i < frame.GetPartArray().Length; i++) {
                        Part p = frame.GetPart(i);
                        switch(p.idx) {
                            // Flipped parts 37 and 38 make the cape legs use the opposite facing.
                            case 37: case 38: if(p.flip != 1) { continue; } forceChildCapeOff = true; continue;
                            case 12: case 13: case 14: case 15: case 16: case 17:
                            case 39: case 40: case 41: case 42: case 43: case 44: case 45: case 46: case 47:
                                break;
                            default: continue;
                        }
                        switch(p.idx) {
                            case 12: case 13: case 14: case 15: case 16: case 17: case 43: case 44: case 45:
                                break;
                            default:
                                robeFrontChild = i;
                                break;
                        }
                        // This repeats the position and rotation math of the main loop so the cape
                        // and robe anchors match the drawn parts.
                        Vector2 point = p.location * scale + loc;
                        float rotation = p.rotation;
                        bool partFlip = false;

                        if((face == 1 && p.flip == 0)
                            || (face == 0 && p.flip == 1)
                            ) {
                            partFlip = true;
                        }
                        if(face == 0) {
                            rotation = -rotation;
                            point.X += (-p.location.X) * scale * 2;
                        }
                        if(nextIdx > -1) {
                            Frame f = cDef.GetFrame(nextIdx);

                            if(Frame.CanLerp(frame, f, i) == true) {
                                if(p.parent > -1) {
                                    rotation = p.drawRotation;
                                    point = p.drawLoc * scale + loc;
                                }
                                else {
                                    Part a = f.GetPart(i);

                                    Animation animation = cDef.animation[c.anim.anim];
                                    KeyFrame keyframe = animation.GetKeyFrame(c.anim.key);
                                    float percent = c.anim.frame / keyframe.duration;

                                    Vector2 l1 = p.location;
                                    Vector2 l2 = a.location;

                                    float r1 = p.rotation;
                                    float r2 = a.rotation;
                                    if(face == 0) {
                                        r1 = -r1;
                                        r2 = -r2;
                                        l1.X += (-p.location.X) * 2;
                                        l2.X += (-a.location.X) * 2;
                                    }

                                    point = Frame.LerpLoc(l1, l2, percent) * scale + loc;
                                    rotation = Frame.LerpRotation(r1, r2, percent);
                                }
                            }
                        }
                        if(c.buffs.GetUpsideDown()) {
                            partFlip = !partFlip;
                            // Upside-down mirrors positions about loc.Y and rotations about π.
                            point.Y = loc.Y - (point.Y - loc.Y);
                            rotation = (float)Math.PI - rotation;
                        }

                        switch(p.idx) {
                            case 12: case 13: case 14: case 15: case 16: case 17:
                                if(cleanHead == false) { continue; }
                                //draw cape
                                if(charCloth == null) {
                                    charCloth = new CharCloth[1];
                                    charCloth[0] = new CharCloth(c, 0);
                                    charCloth[0].Init(c.loc);
                                }
                                if(fullCape && charCloth.Length < 2) {
                                    charCloth = new CharCloth[2];
                                    for(int j = 0; j < charCloth.Length; j++) {
                                        charCloth[j] = new CharCloth(c, j);
                                        charCloth[j].Init(c.loc);
                                    }
                                }

                                int amount = 1;
                                if(fullCape) { amount = 2; }
                                for(int j = 0; j < amount; j++) {
                                    charCloth[j].Set(c.loc, c.loc + ((point - loc) / scale), 
                                                                rotation, partFlip, 
                                                                p.idx, c.equipment);
                                    charCloth[j].DrawUpdate();
                                    charCloth[j].PrepareForDraw(c.loc, updateCape);
                                }
                                // Nodes of cloth 0 are left active by default. Second-cape draws
                                // below load cloth 1 and then restore cloth 0.
                                charCloth[0].SetNodes(alpha, gore);
                                updateCape = false;
                                if(p.idx < 16) { drawBackCape = true;  }
                                else { drawFrontCape = true; }
                                if(p.idx == 14 || p.idx == HEAD_IDX) {
                                    headCape = true;
                                    if(upperExtremeCape) {
                                        drawFrontCape = true;
                                        drawBackCape = true;
                                    }
                                    else {
                                        switch(c.anim.animName) {
                                            case "ladder": case "ladderup": case "ladderdown": case "ladderupoff": case "ladderupon":
                                            case "runstart": case "runend": case "run": case "drunstart": case "drunend": case "drun":
                                            case "hrunstart": case "hrunend": case "hrun":
                                            case "ledge": case "mledge": case "ledgeup": case "lledge": case "mledgeup":
                                                break;
                                            default:
                                                c.update.foreCape = true;
                                                if(c.update.foreCapeTime >= 0) { drawFrontCape = true; }
                                                break;
                                        }
                                    }
                                }
                                if(fullCape) {
                                    switch(p.idx) {
                                        case 12: case 13: lastBackArmTwo = true; break;
                                        default: secondCapeFront = true;
                                            break;
                                    }
                                }
                                fore1 = c.loc + ((point - loc) / scale);
                                fore0 = point;
                                continue;
                            case 39: case 40: case 46:
                                if(!hasRobe) { continue; }
                                // Robe node slots: back parts start at 0, mid parts at 2 and front
                                // parts at 4. Each counter advances once per matching part.
                                CharRobeVertexBufferDraw.SetNode(4 + robeChildCount, point, 0.5f + i / 20f, alpha, gore, tint);
                                robeChildCount++;
                                continue;
                            case 41: case 42: case 47:
                                if(!hasRobe) { continue; }
                                CharRobeVertexBufferDraw.SetNode(2 + robeMidChildCount, point, 0.5f + i / 20f, alpha, gore, tint);
                                robeMidChildCount++;
                                continue;
                            case 43: case 44: case 45:
                                if(hasRobe) { 
                                    CharRobeVertexBufferDraw.SetNode(robeBackChild, point, 0.5f + i / 20f, alpha, gore, tint);
                                    robeBackChild++;
                                }
                                if(cleanHead) {
                                    // end0 and end1 collect the leftmost and rightmost of parts 43
                                    // to 45. A zero end0 is treated as not yet set.
                                    if(end0.X == 0 && end0.Y == 0) { end0 = point; }
                                    else if(point.X > end0.X) {
                                        end1 = point;
                                        if(c.face == 1) {
                                            bodyBackArm = true;
                                        }
                                    }
                                    else {
                                        end1 = end0;
                                        end0 = point;
                                        if(c.face == 0) {
                                            bodyBackArm = true;
                                        }
                                    }
                                }
                                continue;
                        }
                    }
                }
                if(cleanHead == true && this.charCloth != null) {
                    this.charCloth[0].legFace = -1;
                    if(this.charCloth[0].capeType == 2) {
                        this.charCloth[0].legFace = face;
                        if(face == 1) {
                            // Leg slope is dx/dy from the head anchor to the lower end point,
                            // pushed 20 px outward. When the end is not below the anchor, legs are
                            // disabled (legFace -1).
                            if(end1.Y > fore0.Y) { this.charCloth[0].legSlope = ((end1.X + 20) - fore0.X) / (end1.Y - fore0.Y); }
                            else { this.charCloth[0].legFace = -1; }
                        }
                        else {
                            if(end0.Y > fore0.Y) { this.charCloth[0].legSlope = ((end0.X - 20) - fore0.X) / (end0.Y - fore0.Y); }
                            else { this.charCloth[0].legFace = -1; }
                        }
                        //idle checks
                        if(m.GetIdle(c) || m.GetIdleFlying(c)) {
                            this.charCloth[0].legFace = -1;
                        }
                        else {
                            switch(c.anim.animName) {
                                case "deadhanged": case "deadhanged2": case "deadhanged3": case "deadhanged4":
                                case "mledgeup": case "ledgeup": case "mledge": case "ledge": case "lledge":
                                    this.charCloth[0].legFace = -1;
                                    break;
                            }
                        }

                    }
                    else {
                        for(int i = 0; i < this.charCloth.Length; i++) {
                            //det body children
                            if(headCape && c.update.foreCapeTime > 0) {
                                int actualFace = face;
                                if(forceChildCapeOff == true) { actualFace = 1 - actualFace; }

                                this.charCloth[i].legFace = actualFace;

                                // The slope runs from the spine connector to the head anchor,
                                // offset 12 px toward the facing side.
                                if(fore1.Y > this.charCloth[i].spineConnector.Y) {
                                    this.charCloth[i].legSlope = ((
                                                                    fore1.X + (12.0f * ((actualFace == 1) ? 1 : -1))

                                                                ) 

                                                                - this.charCloth[i].spineConnector.X)


                                                                / (fore1.Y - this.charCloth[i].spineConnector.Y);
                                }
                                else { this.charCloth[i].legFace = -1; }

                            }
                            else {
                                this.charCloth[i].legFace = -1;
                            }
                        }
                    }

                }
            }
//draw char main for loop
            int frameIterator = (dirtyDraw || lastBackArm || drawBackCape) ? -1 : 0;
            for(int frameThing = frameIterator; frameThing < frame.GetPartArray().Length; frameThing++) {
                int f = frameThing;
                if(f == -1) { f = cleanHeadIdx; }

                Part p = frame.GetPart(f);
                if(p.idx > -1) {
                    float rotation = p.rotation;
                    // NaN locations are reset to 0 in the frame data itself, so the fix persists.
                    if(float.IsNaN(p.location.X) == true) { p.location.X = 0; }
                    if(float.IsNaN(p.location.Y) == true) { p.location.Y = 0; }
                    Vector2 pos = p.location * scale + loc;
                    Vector2 tempScale = p.scaling * scale;
                    bool partFlip = false;
                    if((face == 1 && p.flip == 0)
                        || (face == 0 && p.flip == 1)
                        ) {
                        partFlip = true;
                    }
                    if(face == 0) {
                        rotation = -rotation;
                        pos.X += (-p.location.X) * scale * 2;
                    }
                    if(specialTrig) {
                        pos = p.drawLoc * scale + loc;
                        rotation = p.drawRotation;
                        tempScale = p.drawScale * scale;
                    }

                    //lerp skeleton
                    if(nextIdx > -1) {
                        Frame f_ = cDef.GetFrame(nextIdx);

                        if(Frame.CanLerp(frame, f_, f) == true) {
                            if(p.parent > -1) {
                                pos = p.drawLoc * scale + loc;
                                rotation = p.drawRotation;
                                tempScale = p.drawScale * scale;
                            }
                            else {
                                Part a = f_.GetPart(f);

                                Animation animation = cDef.animation[c.anim.anim];
                                KeyFrame keyframe = animation.GetKeyFrame(c.anim.key);
                                float percent = c.anim.frame / keyframe.duration;
                                if(m.type != 5 && c.anim.animName != "slided" && c.anim.animName != "slidedstart") {
                                    percent = (float)(int)(percent * keyframe.duration) / keyframe.duration; //odd
                                    if(keyframe.duration > 8) { percent = (int)(percent * (keyframe.duration / 2f)) / (keyframe.duration / 2f); }
                                }

                                Vector2 l1 = p.location;
                                Vector2 l2 = a.location;

                                float r1 = p.rotation;
                                float r2 = a.rotation;
                                if(face == 0) {
                                    r1 = -r1;
                                    r2 = -r2;
                                    l1.X += (-p.location.X) * 2;
                                    l2.X += (-a.location.X) * 2;
                                }

                                pos = Frame.LerpLoc(l1, l2, percent) * scale + loc;
                                rotation = Frame.LerpRotation(r1, r2, percent);
                                tempScale = Frame.LerpScale(p.scaling, a.scaling, percent) * scale;
                                if(specialTrig == true) {
                                    rotation += angle;
                                    if(c.anim.rope != null) {
                                        rotation = p.drawRotation; 
                                    }

                                }
                            }
                        }
                    }

                    // Shading deepens toward the back: part 0 gets 0.5, and part 10 and later get
                    // 1. Skeletons whose last non-empty part index is under 5, or monsters without
                    // fadeLayer, are drawn at full brightness.
                    float colorize = 0.5f + f / 20.0f;

                    if(colorize > 1) { colorize = 1; }
                    if(partCount < 5 || m.fadeLayer == false) {
                        colorize = 1;
                    }
                    if(tempSaltTint) {
                        colorize = 0.5f;
                    }

                    Color partColor = new Color(colorize, colorize, colorize, alpha);

                    if(m.type == 4) {
                        partColor = new Color(1, 1, 1, 1.0f);
                    }

                    // Sprites are authored at double size, so scale is halved here.
                    tempScale /= 2;

                    if(c.buffs.GetUpsideDown()) {
                        partFlip = !partFlip;
                        pos.Y = loc.Y - (pos.Y - loc.Y); 
                        rotation = (float)Math.PI - rotation;
                    }

                    if(useEquipment && c.anim.mouthFrame > 0) {
                        switch(p.idx) {
                            case 0: case 1: case 2: case 3:
                                rotation += c.anim.mouthAngle;
                                break;
                        }
                    }

                    // Part index ranges: 2000 and up pose a grabbed character using frame
                    // p.idx-2000. Below 256 is the body. 256 to 383 is the first hand. 384 to 511
                    // is the second hand. Everything else is handled as extras by p.idx-1000.
                    if(p.idx >= 2000) {
                        if(c.grabbedBy > -1) {
                            grabbedDrawn = true;
                            int actualFace = face;
                            if(actualFace == 1) {
                                if(p.flip == 1) {
                                    actualFace = 1 - actualFace;
                                }
                            }
                            else {
                                if(p.flip == 1) {
                                    actualFace = 1 - actualFace;
                                }
                            }

                            Character c2 = CharMgr.character[c.grabbedBy];
                            // The grab is honoured only if the grabber still points back at this
                            // character. Otherwise the link is dropped.
                            if(c2.grabbing == c.ID) {
                                MonsterDef m2 = MonsterEdit.monsters.MonsterCatalog.catalog[c2.monsterIdx];
                                CharDef cDef2 = CharDefMgr.charDefList[m2.defIdx];

                                // The grabbed character's world position and last grounded spot
                                // are driven from this part every frame.
                                c2.loc = ScrollManager.GetRealLoc(pos, 1f);
                                c2.update.lastGroundedLoc = new Vector2(c2.loc.X, CharCols.GetGround(c2.loc));
                                c2.face = 1 - actualFace;
                                if(c2.loc.Y > c2.update.lastGroundedLoc.Y - 10) {
                                    Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 0,
                                                                       new Vector2(1, 0.4f) * ScrollManager.cannedDepth[0],
                                                                       0, 0, 0, 0, 0.5f);
                                }

                                if(nextIdx > -1) {
                                    Animation animation = cDef.animation[c.anim.anim];
                                    c2.draw.UpdateLerpedSkeleton(animation, animation.GetKeyFrame(c.anim.key),
                                                                            c.anim.frame, cDef2.GetFrame(p.idx - 2000),
                                                                            cDef2, p.idx - 1999, actualFace);

                                }
                                c2.draw.Draw(CharDefMgr.charDefList[m2.defIdx],
                                                          pos,
                                                          actualFace, ScrollManager.cannedDepth[0],
                                                          p.idx - 2000, nextIdx > -1 ? p.idx - 1999 : -1,
                                                          true, -1, false, false, dyingBossMode);
                                if(c.anim.animName == "rescued") {
                                    MapMgr.glowMgr.Add(1, ScrollManager.GetScreenLoc(c2.loc + new Vector2(0, -40), 0), 0.15f, 0.15f, 0.15f, ScrollManager.cannedDepth[0] * 3.0f, 1);
                                }
                            }
                            else { c.grabbedBy = -1; }
                        }
                    }
                    else if(p.idx < 256) {
                        // A one-handed slot 1 item is drawn on the forearm found earlier. Staff
                        // (15) and type 16 items get their own angle and origin offsets for each
                        // hand part.
                        if(f == lastForeArm && !lastTorso && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
                            && (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length) {

                            TextureSheet.XTexture tex = Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].texIdx];
                            if(tex.IsLoaded() == true) {
                                Texture2D texture = tex.texture;
                                int spriteIdx = 0;
                                float rotation0 = rotation;

                                float flipM = (face == 1) ? 1.0f : -1.0f;
                                switch(LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type) {
                                    case 15: break;
                                    case 16: break;
                                    default: if(p.idx == 25) { spriteIdx = 3; }
                                        break;
                                }

                                r = tex.GetSpriteRect(spriteIdx);
                                o = tex.GetSpriteOrigin(spriteIdx);
                                o.X -= r.X;
                                o.Y -= r.Y;

                                bool staff = false;
                                switch(LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].type) {
                                    case 15:
                                        staff = true;
                                        switch(p.idx) {
                                            case 24: rotation0 += MathHelper.PiOver2 * flipM * -1; o.X += 10;   break;
                                            case 28: rotation0 += MathHelper.PiOver4 * flipM * -0.6f;
                                                break;
                                            case 25: rotation0 -= MathHelper.PiOver2 * flipM * -1;
                                                break;
                                            default: rotation0 += MathHelper.PiOver2 * flipM * -1;
                                                break;
                                        }
                                        break;
                                    case 16: 
                                        switch(p.idx) {
                                            case 24: rotation0 += MathHelper.PiOver2 * flipM * -1.3f; o.X += 10; break;
                                            case 25: rotation0 -= MathHelper.PiOver2 * flipM * -1;
                                                break;
                                            default: rotation0 += MathHelper.PiOver2 * flipM * -1;
                                                break;
                                        }
                                        break;
                                    default:
                                        switch(p.idx) {
                                            case 25: rotation0 += MathHelper.PiOver2 * flipM * 1; o.Y += 10; break;
                                            case 23: rotation0 += 1.8f * flipM; o.Y += 8; o.X += 10; break;
                                            case 24: rotation0 += -1.3f * flipM; o.X += 10; o.Y += -4;
                                                break;
                                            default: rotation0 += -1.6f * flipM;
                                                break;
                                        }

                                        break;
                                }
                                // Origins are given for the unflipped sprite and are mirrored when
                                // not flipped.
                                if(!partFlip) { o.X = r.Width - o.X; }
                                try {
                                    if(c.buffs.GetUpsideDown()) { rotation0 = (float)Math.PI + rotation0; }

                                    SpriteTools.sprite.Draw(texture, pos, r, partColor, rotation0, o, tempScale, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);

                                    // Staff flame: drawn additively, then the effect batch is
                                    // restarted. Buff 19 is refreshed every frame the flame shows.
                                    if(staff == true && c.anim.animName != "torch") {
                                        SpriteTools.End();
                                        SpriteTools.BeginAdditive();
                                        Vector2 fPos = pos;
                                        Vector2 offset = new Vector2(10, -83);
                                        if(p.idx == 24) { offset.X += 10; }
                                        if(!partFlip) { offset.X = -offset.X; }
                                        offset *= tempScale;


                                        fPos += new Vector2((float)Math.Cos(-rotation0), (float)Math.Sin(-rotation0) * -1) * -offset.X
                                                  + new Vector2((float)Math.Cos(-rotation0 - MathHelper.PiOver2), (float)Math.Sin(-rotation0 - MathHelper.PiOver2) * -1) * offset.Y;
                                        Textures.tex[ParticleManager.spritesTexIdx].Draw(fPos, 0,
                                                                new Vector2(1, 1) * scale * 0.4f,
                                                               0, 1, 1,
                                                               1, Rand.GetRandomFloat(0.2f, 0.3f));

                                        Vector2 fRealLoc = ScrollManager.GetRealLoc(fPos, 1f);
                                        float flipTorch = 1;
                                        float flipTorch2 = 1;
                                        if(c.buffs.GetUpsideDown()) { flipTorch = -1; flipTorch2 = -1; }
                                        ParticleManager.AddBackSubtractiveParticle(0, fRealLoc,
                                                                                          Rand.GetRandomVec2(-10, 100, -300 * flipTorch2, -200 * flipTorch2),
                                                                                          Rand.GetRandomFloat(0.1f, 0.2f),
                                                                                          Rand.GetRandomFloat(-1, 1),
                                                                                          0, 0);
                                        ParticleManager.AddBackAdditiveParticle(1, fRealLoc,
                                                                                          Rand.GetRandomVec2(-10, 100, -300 * flipTorch, -200 * flipTorch) * 0.5f,
                                                                                          Rand.GetRandomFloat(0.1f, 0.2f),
                                                                                          Rand.GetRandomFloat(-1, 1),
                                                                                          0, 0);
                                        if(charTorch == null) { charTorch = new CharTorch(c); }
                                        charTorch.Set(fRealLoc);
                                        charTorch.Draw();
                                        charDraweffects.RestartEffect((c.boss && dyingBossMode) ? c.dyingFrame : -1, gore, m);
                                        c.buffs.SetBuff(19, 0.3f);
                                    }
                                }
                                catch(Exception exception) { GameConsole.WriteLine(exception.StackTrace); }
                            }
                        }
                        bool hideTex = false;
                        if(Textures.tex[texId].IsLoaded()) {
                            Texture2D text = Textures.tex[texId].texture;
                            r = Textures.tex[texId].GetSpriteRect(p.idx);
                            o = Textures.tex[texId].GetSpriteOrigin(p.idx);
                            o.X -= r.X;
                            o.Y -= r.Y;
                            if(!partFlip) { o.X = r.Width - o.X; }

                            if(frameThing == -1) {
                                hideTex = true;
                                if(c.equipment.active) {
                                    charDrawCosmetics.DrawBackShield(dirtyDraw, rotation, partFlip, pos, partColor, tempScale, p.idx);
                                    if(lastBackArm) {
                                        charDrawCosmetics.DrawBackWeap(rotation, partFlip, p.idx, pos, tempScale, weaponGore, weaponElem, dyingBossMode, gore, m, loc, partColor, weaponElemType, scale);
                                    }
                                    if(drawBackCape) {
                                        charDrawCosmetics.DrawCape(alpha, gore, tint, headCape ? upperExtremeCape : false, false, false);
                                        drawBackCape = false;
                                    }
                                }
                            }
                            // Creature 8 shows only while a local player has vision above 0. Its
                            // alpha comes from the last such player checked.
                            switch(m.creature) {
                                case 8:
                                    int players = (GameStateManager.coopPlayerIdx > -1) ? 2 : 1;
                                    bool visionMatched = false;
                                    for(int i = 0; i < players; i++) {
                                        Character cTemp = (i == 0) ? GameStateManager.GetMainCharacter() : CharMgr.GetPlayerCharacter(PlayerMgr.GetCoopPlayer());
                                        if(cTemp != null) {
                                            float visionTemp = cTemp.buffs.GetVision();
                                            if(visionTemp > 0) {
                                                visionMatched = true;
                                                partColor = new Color(1, 1, 1, visionTemp);
                                            }
                                        }
                                    }
                                    if(visionMatched == false) {
                                        hideTex = true;
                                    }
                                    break;
                            }
                            if(p.idx < Textures.tex[texId].GetCellCount()
                                && !dyingBossMode) {
                                if(saltTint == false) {
                                    charDraweffects.DrawBubbleGlows(pos, scale, f);
                                }
                                bool drewEffect = false;
                                switch(Textures.tex[texId].GetCell(p.idx).flags) {
                                    case 12: rotation = c.trigs.trigDelta; break; //aiming staff
                                    case 23:
                                        if(!hideTex) {
                                            SpriteTools.End();
                                            SpriteTools.BeginSubtractive();
                                            Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 0,
                                                                   new Vector2(1, 2) * scale * 0.9f,
                                                                   rotation, 1, 1, 1, partColor.A / 1000.0f);
                                            drewEffect = true;
                                        }
                                        break; //bottle
                                    case 28:
                                        if(c.anim.rope == null) {
                                            c.anim.rope = new CharRope(c.loc, 0);
                                        }
                                        break;
                                    case 36:        //lantern location
                                        Vector2 point = pos + new Vector2((float)Math.Cos(rotation + Math.PI / 2), (float)Math.Sin(rotation + Math.PI / 2)) * 40.0f * scale;
                                        Vector2 realLoc = ScrollManager.GetRealLoc(point, 0f);
                                        // The lantern snaps when more than 1000 units from its
                                        // target (1e6 squared). Otherwise it eases at frameTime*10
                                        // per frame.
                                        if((realLoc - lanternLoc).LengthSquared() > 1000000) { lanternLoc = realLoc; }
                                        lanternLoc += (realLoc - lanternLoc) * Game1.frameTime * 10;

                                        Vector2 drawLoc = ScrollManager.GetScreenLoc(lanternLoc, 0);

                                        if(c.hp > 0 && drawLoc.X > ScrollManager.screenSize.X * 0.2f && drawLoc.Y > ScrollManager.screenSize.Y * 0.2f
                                            && drawLoc.X < ScrollManager.screenSize.X * 0.8f && drawLoc.Y < ScrollManager.screenSize.Y * 0.8f) { MapMgr.glowMgr.greenLanternFrame = 0.1f; }

                                        float sin = 1;
                                        if(c.dyingFrame > 1.0f) { sin += 1 - c.dyingFrame; }
                                        if(sin > 0) {
                                            MapMgr.glowMgr.Add(1, point, 0.45f, 0.45f, 0.45f, scale * Rand.GetRandomFloat(0.9f, 1.1f) * sin, 0);
                                            MapMgr.glowMgr.Add(1, point, 0.35f, 0.50f, 0.35f, scale * Rand.GetRandomFloat(2.75f, 3.25f) * sin, 0);
                                            MapMgr.glowMgr.Add(0, drawLoc, 1.10f, 1.00f, 0.9f, scale * 9f * sin, 0);
                                            MapMgr.glowMgr.Add(0, drawLoc, 0.6f, 0.5f, 0.4f, scale * 4f * sin, 0);
                                        }
                                        break;
                                    case 41:
                                        if(GameStateManager.globalRopeBunch == null) {
                                            GameStateManager.globalRopeBunch = new RopeBunch();
                                        }
                                        // testVal counts rope slots, two per rope part. Only the
                                        // first 16 slots have a rope object to draw.
                                        Vector2 ropePos = GameStateManager.globalRopeBunch.UpdateRope(testVal, ScrollManager.GetRealLoc(pos, 0f), Game1.frameTime);
                                        Textures.tex[texId].Draw(pos + new Vector2((float)Math.Cos(ropePos.X + MathHelper.PiOver2), (float)Math.Sin(ropePos.X + MathHelper.PiOver2)) * scale * 110.0f,
                                                                        14, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos.Y, 1, 1, 1, alpha);
                                        Textures.tex[texId].Draw(pos, 8, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos.X, 1, 1, 1, alpha);
                                        testVal++;
                                        ropePos = GameStateManager.globalRopeBunch.UpdateRope(testVal, ScrollManager.GetRealLoc(pos, 0f), Game1.frameTime);
                                        Textures.tex[texId].DrawFlipped(pos + new Vector2((float)Math.Cos(rotation + MathHelper.PiOver2), (float)Math.Sin(rotation + MathHelper.PiOver2))
                                                                           * tempScale.Y * 150 + new Vector2((float)Math.Cos(ropePos.X + MathHelper.PiOver2), (float)Math.Sin(ropePos.X + MathHelper.PiOver2)) * scale * 90.0f,
                                                                        15, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos.Y, 1, 1, 1, alpha);
                                        Textures.tex[texId].DrawFlipped(pos + new Vector2((float)Math.Cos(rotation + MathHelper.PiOver2), (float)Math.Sin(rotation + MathHelper.PiOver2))
                                                                           * tempScale.Y * 150, 9, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos.X, 1, 1, 1, alpha);
                                        if(testVal < 16) {
                                            GameStateManager.globalRopeBunch.charRope[testVal].Draw();
                                        }
                                        testVal++;
                                        break;
                                    case 42:
                                        if(GameStateManager.globalRopeBunch == null) {
                                            GameStateManager.globalRopeBunch = new RopeBunch();
                                        }
                                        Vector2 ropePos2 = GameStateManager.globalRopeBunch.UpdateRope(testVal, ScrollManager.GetRealLoc(pos, 0f), Game1.frameTime);

                                        Textures.tex[texId].Draw(pos + new Vector2((float)Math.Cos(ropePos2.X + MathHelper.PiOver2), (float)Math.Sin(ropePos2.X + MathHelper.PiOver2)) * scale * 90.0f,
                                                                        15, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos2.X, 1, 1, 1, alpha);
                                        Textures.tex[texId].Draw(pos, 9, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos2.X, 1, 1, 1, alpha);

                                        testVal++;
                                        ropePos2 = GameStateManager.globalRopeBunch.UpdateRope(testVal, ScrollManager.GetRealLoc(pos, 0f), Game1.frameTime);
                                        Textures.tex[texId].DrawFlipped(pos + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation))
                                                                           * tempScale.Y * 50 + new Vector2((float)Math.Cos(ropePos2.X + MathHelper.PiOver2), (float)Math.Sin(ropePos2.X + MathHelper.PiOver2)) * scale * 110.0f,
                                                                        14, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos2.X, 1, 1, 1, alpha);
                                        Textures.tex[texId].DrawFlipped(pos + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation))
                                                                           * tempScale.Y * 50, 8, scale * 0.5f * new Vector2(1, 1),
                                                                           ropePos2.X, 1, 1, 1, alpha);

                                        if(testVal < 16) {
                                            GameStateManager.globalRopeBunch.charRope[testVal].Draw();
                                        }
                                        testVal++;
                                        break;
                                    case 27:
                                        if(c.charAI.targetIdx > -1) {
                                            Character target = CharMgr.character[c.charAI.targetIdx];
                                            float targetRot = Trig.GetAngle(target.loc, c.loc);
                                            rotation = targetRot;
                                            if(partFlip) {
                                                rotation += (float)Math.PI;
                                            }
                                        }
                                        break;
                                }
                                if(drewEffect) {
                                    charDraweffects.RestartEffect((c.boss && dyingBossMode) ? c.dyingFrame : -1, gore, m);
                                }
                            }

                            // Parts that have broken off as gibs are hidden here and drawn by the
                            // gib instead.
                            if(charGib != null && charGib.active == true && charGib.part[f].exists) {
                                hideTex = true;
                            }
                            if(!hideTex) {
                                if(dyingBossMode) {
                                    if(pos.Y < bossGlowLocMins.Y) { bossGlowLocMins.Y = pos.Y; }
                                    if(pos.X < bossGlowLocMins.X) { bossGlowLocMins.X = pos.X; }
                                    if(pos.Y > bossGlowLocMaxs.Y) { bossGlowLocMaxs.Y = pos.Y; }
                                    if(pos.X > bossGlowLocMaxs.X) { bossGlowLocMaxs.X = pos.X; }
                                    // The dying boss tracks the bounding box of its drawn parts
                                    // and gives each part a glow channel from 0 to 3 by part
                                    // order.
                                    CharEffects.StartGlowingDeath(f % 4, new Vector2((float)r.X / text.Width, (float)r.Y / text.Height),
                                                                  new Vector2((float)r.Right / text.Width, (float)r.Bottom / text.Height),
                                                                  c.dyingFrame);
                                }
                                SpriteTools.sprite.Draw(text, pos, r, partColor, rotation, o, tempScale, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                            }
                            if(!dyingBossMode && p.idx < Textures.tex[texId].GetCellCount() && Textures.tex[texId].GetCell(p.idx).flags > 0) {
                                charDraweffects.DrawGlowEffects(alpha, pos, scale, rotation, p.idx, gore, m, partFlip, dyingBossMode);
                            }
                            charCenter += pos;
                            charCenterCounter++;

                        #region      detach Clothing slot drawing
                            if(useEquipment) {
                                charDrawCosmetics.DrawEyesAndMouth(p.idx, pos, partFlip, partColor, rotation, tempScale);

                                // Slot order: 0 boots, 1 armour, 2 gloves, 3 beard then hair, 4
                                // helm. A helm with flag 2 swaps slots 3 and 4 so the helm is
                                // drawn under the hair.
                                for(int i = 0; i < 5; i++) {
                                    int j = i;
                                    if(j == 3 || j == 4) {
                                        if(c.equipment.helm.catalogIdx > -1
                                            && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                            ) {
                                            if(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 2) { j = 7 - j; }
                                        }
                                    }
                                    TextureSheet.XTexture texture = null;
                                    switch(j) {
                                        case 0:
                                            if(c.equipment.boots.catalogIdx > -1
                                                && c.equipment.boots.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                ) {
                                                texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].texIdx];
                                                if(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].flags == 3
                                                    && c.equipment.skinClass == 1
                                                    ) { texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.boots.catalogIdx].texIdx2]; }
                                            }
                                            else {
                                                texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[LootEdit.loot.LootCatalog.smallclothesBootsIdx].texIdx];
                                            }
                                            break;
                                        case 1:
                                            if(c.equipment.armor.catalogIdx > -1
                                                && c.equipment.armor.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                ) {
                                                texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx];
                                                if(
                                                        ((LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 3)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 6)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 8)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 10)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 16)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 13)
                                                        || (LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].flags == 15)
                                                        ) && c.equipment.skinClass == 1) { texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx2]; }
                                            }
                                            else if(c.equipment.skinClass == 1) {
                                                texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[LootEdit.loot.LootCatalog.smallclothesArmorIdx].texIdx];
                                            }
                                            break;
                                        case 2:
                                            if(c.equipment.gloves.catalogIdx > -1
                                                && c.equipment.gloves.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                ) {
                                                texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].texIdx];
                                                if(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].flags == 3
                                                    && c.equipment.skinClass == 1
                                                    ) { texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.gloves.catalogIdx].texIdx2]; }
                                            }
                                            break;
                                        case 3:
                                            if(c.equipment.beard > -1
                                                && c.equipment.beard != 0
                                                && c.equipment.beard < BeardCatalog.beardType.Length
                                                && BeardCatalog.beardType[c.equipment.beard].textureIdx != -1
                                                ) {
                                                texture = Textures.tex[BeardCatalog.beardType[c.equipment.beard].textureIdx];
                                                if(specialCosmeticMode >= SPECIAL_COSMETIC_MODE_HELM_BEARD) { texture = Textures.tex[BeardCatalog.beardType[c.equipment.beard].baseTextureIdx]; }
                                                else if(c.equipment.helm.catalogIdx > -1
                                                       && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                       && specialCosmeticMode == SPECIAL_COSMETIC_MODE_NONE
                                                       ) {
                                                    if(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 2) { texture = null; }
                                                    if(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags == 4) { texture = Textures.tex[BeardCatalog.beardType[c.equipment.beard].baseTextureIdx]; }
                                                }

                                                if(texture != null && texture.IsLoaded()) {
                                                    int cellCount = texture.GetCellCount();
                                                    for(int j2 = 0; j2 < cellCount; j2++) {
                                                        TextureSheet.XSprite cell = texture.GetCell(j2);
                                                        if(cell == null) { break; }

                                                        // Overlay cells are matched to the body part by cell
                                                        // flags equal to the part index.
                                                        if(cell.flags == p.idx) {
                                                            r = texture.GetSpriteRect(j2);
                                                            Vector2 beardOrigin = texture.GetSpriteOrigin(j2);
                                                            beardOrigin.X -= r.X;
                                                            beardOrigin.Y -= r.Y;

                                                            if(!partFlip) { beardOrigin.X = r.Width - beardOrigin.X; }

                                                            Color tempColor = partColor;
                                                            if(j == 3
                                                                && c.equipment.beardColor > -1
                                                                && c.equipment.beardColor < HairCatalog.hairColor.Length
                                                                ) {
                                                                tempColor = HairCatalog.hairColor[c.equipment.beardColor].color;
                                                                if(alpha < 1 && alpha >= 0) { tempColor.A = (byte)(tempColor.A * alpha); }
                                                            }
                                                            Vector2 tempScale2 = tempScale;
                                                            if(c.anim.mouth > 0) {
                                                                switch(c.anim.mouthShape) {
                                                                    case 1: case 3:
                                                                        break;
                                                                    default:
                                                                        switch(c.equipment.beard) {
                                                                            case 004: //chin beard
                                                                                beardOrigin.Y -= 1;
                                                                                tempScale2.Y *= 1.05f;

                                                                                break;
                                                                            default: tempScale2.Y *= 1.1f; break;
                                                                        }
                                                                        break;
                                                                }
                                                            }

                                                            SpriteTools.sprite.Draw(texture.texture, pos, r, tempColor, rotation, beardOrigin, tempScale2, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                                                            // Clearing texture after the beard lets the shared
                                                            // block below draw only the hair.
                                                            texture = null;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            //hair
                                            if(c.equipment.hair > -1
                                                && c.equipment.hair != 0
                                                && c.equipment.hair < HairCatalog.hairType.Length
                                                && HairCatalog.hairType[c.equipment.hair].textureIdx != -1
                                                ) {
                                                texture = Textures.tex[HairCatalog.hairType[c.equipment.hair].textureIdx];
                                                if(specialCosmeticMode >= SPECIAL_COSMETIC_MODE_HELM_HAIR) {
                                                    if(HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1) {
                                                        texture = Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
                                                    }
                                                }
                                                else if(c.equipment.helm.catalogIdx > -1
                                                    && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                    && specialCosmeticMode == SPECIAL_COSMETIC_MODE_NONE
                                                        ) {
                                                    switch(LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].flags) {
                                                        case 2:
                                                            break;
                                                        case 11:
                                                            if(HairCatalog.hairType[c.equipment.hair].hatHairTextureIdx != -1) {
                                                                texture = Textures.tex[HairCatalog.hairType[c.equipment.hair].hatHairTextureIdx];
                                                            }
                                                            else if(HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1) {
                                                                texture = Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
                                                            }
                                                            break;
                                                        default:
                                                            if(HairCatalog.hairType[c.equipment.hair].baseTextureIdx != -1) {
                                                                texture = Textures.tex[HairCatalog.hairType[c.equipment.hair].baseTextureIdx];
                                                            }
                                                            break;
                                                    }
                                                }
                                            }

                                            break;
                                        case 4:
                                            //helm
                                            if(specialCosmeticMode < SPECIAL_COSMETIC_MODE_HIDE_HELM) {
                                                if(c.equipment.helm.catalogIdx > -1
                                                    && c.equipment.helm.catalogIdx < LootEdit.loot.LootCatalog.category[2].loot.Length
                                                    ) {

                                                    texture = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.helm.catalogIdx].texIdx];
                                                }
                                            }
                                            break;
                                    }

                                    if(texture != null && texture.IsLoaded() == true) {
                                        int cellCount = texture.GetCellCount();
                                        for(int j2 = 0; j2 < cellCount; j2++) {
                                            TextureSheet.XSprite cell = texture.GetCell(j2);
                                            if(cell == null) { break; }
                                            int testVar = p.idx;
                                            Vector2 tempScale2 = tempScale;
                                            if(cell.flags == testVar) {
                                                r = texture.GetSpriteRect(j2);
                                                o = texture.GetSpriteOrigin(j2);
                                                o.X -= r.X;
                                                o.Y -= r.Y;

                                                if(!partFlip) { o.X = r.Width - o.X; }

                                                Color tempColor = partColor;
                                                // Hair colour is applied only in slot 3. Alpha under
                                                // 1 scales the colour's own alpha.
                                                if(j == 3
                                                    && c.equipment.hairColor > -1
                                                    && c.equipment.hairColor < HairCatalog.hairColor.Length
                                                    ) {
                                                    tempColor = HairCatalog.hairColor[c.equipment.hairColor].color;
                                                    if(alpha < 1 && alpha >= 0) { tempColor.A = (byte)(tempColor.A * alpha); }
                                                }

                                                SpriteTools.sprite.Draw(texture.texture, pos, r, tempColor, rotation, o, tempScale2, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                                            }
                                        }
                                    }

                                    if(c.playerIdx > -1) {
                                        charDrawCosmetics.DrawConsumable(p.idx, consumableIdx, partFlip, pos, tempScale, rotation, colorize, alpha);
                                    }
                                #region functions          draw robe
                                    // The robe is drawn once per frame, at the front-child part on
                                    // the first slot pass.
                                    if(hasRobe && i == 0 && f == robeFrontChild && texture != null && texture.IsLoaded()) { //draw robe
                                        int cellCount = texture.GetCellCount();
                                        for(int k = 0; k < cellCount; k++) {
                                            TextureSheet.XSprite cell = texture.GetCell(k);
                                            if(cell == null) { break; }
                                            if(cell.flags == 50) {
                                                CharRobeVertexBufferDraw.DrawRobe(c, texture, cell, gore, tint);
                                            }
                                        }
                                    }
                                #endregion
                                #region functions          extreme cape
                                    if(cleanHead) {
                                        if(upperExtremeCape) {
                                            if(drawFrontCape && i == 0 && f == robeFrontChild) {
                                                charDrawCosmetics.DrawCape(alpha, gore, tint, true, true, false);
                                                drawFrontCape = false;
                                            }
                                        }
                                        if(lastBackArmTwo && i == 0 && f == robeFrontChild && charCloth.Length > 1) {
                                            charCloth[1].SetNodes(alpha, gore);
                                            charDrawCosmetics.DrawCape(alpha, gore, tint, true, false, true);
                                            charCloth[0].SetNodes(alpha, gore);
                                            lastBackArmTwo = false;
                                        }

                                        if(secondCapeFront && charCloth.Length > 1) {
                                            if(frameThing != -1) {
                                                if(p.idx == 14 || p.idx == HEAD_IDX) {
                                                    charCloth[1].SetNodes(alpha, gore);
                                                    charDrawCosmetics.DrawCape(alpha, gore, tint, true, false, true);
                                                    charCloth[0].SetNodes(alpha, gore);
                                                    secondCapeFront = false;
                                                }
                                                else if(p.idx == 16 || p.idx == 17) {
                                                    charCloth[1].SetNodes(alpha, gore);
                                                    charCloth[0].SetNodes(alpha, gore);
                                                    secondCapeFront = false;
                                                }
                                            }
                                            else {
                                                if(bodyBackArm) {
                                                    charCloth[1].SetNodes(alpha, gore);
                                                    charDrawCosmetics.DrawCape(alpha, gore, tint, true, false, true);
                                                    charCloth[0].SetNodes(alpha, gore);
                                                    secondCapeFront = false;
                                                }
                                            }
                                        }
                                    }
                                #endregion
                                }
                            }
                        #endregion

                            charDraweffects.DrawLight(p, pos, scale, m);

                            if(p.idx >= 14 && p.idx < 16 && hideTex == false && c.equipment.active) {  //wizard hat needs cloth over it, staff too
                                if(drawFrontCape && upperExtremeCape == false) {
                                    charDrawCosmetics.DrawCape(alpha, gore, tint, true, true, false);
                                    drawFrontCape = false;
                                }
                            }

                            if(p.idx >= 16 && p.idx < 18 && c.equipment.active) { //shield
                                if(drawFrontCape && upperExtremeCape == false) {
                                    charDrawCosmetics.DrawCape(alpha, gore, tint, true, false, false);
                                    drawFrontCape = false;
                                }
                                charDrawCosmetics.DrawFrontShield(dirtyDraw2, rotation, p.idx, partFlip, pos, partColor, tempScale);
                            }
                        }
                    }
                    else if(p.idx < 384) { //hands
                        if(c.equipment.active == true) {
                        //hand conditions
                            if(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 || consumableIdx > -1) {
                                switch(p.idx - 256) {
                                    case 32: case 33: case 34: case 35:
                                        if(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 
                                            && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length
                                            ) {

                                            LootDef l = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx];
                                            float spread = -1;
                                            for(int j = 0; j < 3; j++) {
                                                // Each of three swoosh layers uses five values
                                                // starting at 10+j*5: red, green, blue, alpha and
                                                // spread. Layers with alpha 0 are skipped.
                                                if(l.values[13 + j * 5] > 0) {
                                                    TextureSheet.XTexture text = Textures.tex[ParticleManager.swooshesTexIdx];
                                                    int spriteIdx = (p.idx - 256 - 32);
                                                    r = text.GetSpriteRect(spriteIdx);
                                                    o = text.GetSpriteOrigin(spriteIdx);
                                                    o.X -= r.X;
                                                    o.Y -= r.Y;

                                                    if(!partFlip) { o.X = r.Width - o.X; }
                                                    Vector2 spread2 = tempScale * l.values[14 + j * 5] * 2;
                                                    partColor = new Color(l.values[10 + j * 5], l.values[11 + j * 5], l.values[12 + j * 5], l.values[13 + j * 5]);

                                                    SpriteTools.sprite.Draw(text.texture, pos, r, partColor, rotation, o, spread2, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                                                    if(l.values[14 + j * 5] > spread) { spread = l.values[14 + j * 5]; }
                                                }
                                            }
                                            // The swoosh state is kept on the object for use
                                            // outside this method. spread stays -1 when no layer
                                            // is drawn.
                                            swooshDraw = p.idx - 256;
                                            swooshSize = spread * tempScale * 2 / scale;
                                            swooshLoc = ScrollManager.GetRealLoc(pos, 1f);
                                            swooshRotation = rotation;
                                            swooshFlip = partFlip;
                                        }
                                        break;
                                    default:
                                    #region functions    handR
                                        TextureSheet.XTexture extHandR = null;
                                        //normal hand
                                        if(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1
                                            && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length
                                            ) {
                                            extHandR = Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].texIdx];
                                        }
                                        int idxHandR = (p.idx - 256);

                                        //consumable hand
                                        if(consumableIdx > -1 && !lastTorso) {
                                            extHandR = Textures.tex[Consumables.consumableTexIdx];
                                            idxHandR = consumableIdx;
                                            if(c != null) {
                                                switch(c.anim.animName) {
                                                    case "bottle": case "bottleread": case "bottlereadend":
                                                    case "jesterbrand": case "noblesbrand": case "ledgebrand":
                                                    case "takehead":
                                                        idxHandR = (p.idx - 256);
                                                        break;
                                                }
                                                if(m.name == "deadprop") { idxHandR = (p.idx - 256); }
                                            }
                                        }

                                        if(extHandR == null || extHandR.IsLoaded() == false) { break; }
                                        r = extHandR.GetSpriteRect(idxHandR);
                                        o = extHandR.GetSpriteOrigin(idxHandR);
                                        o.X -= r.X;
                                        o.Y -= r.Y;

                                        if(!partFlip) { o.X = r.Width - o.X; }

                                        int weaponType = (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length) ? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type : -1;


                                    //draw gore
                                        switch(weaponType) { 
                                            // Weapon gore is cleared for an empty hand and for
                                            // types 8 to 11 and 16.
                                            case -1:
                                            case 08: case 09: case 10: case 11:
                                            case 16:
                                                weaponGore = 0;
                                                break;
                                        }

                                        if(weaponGore > 0 || weaponElem > 0) {
                                            Vector2 weaponOrigin = extHandR.GetSpriteOrigin(idxHandR);
                                            CharEffects.StartWeaponGore(weaponGore > 1 ? 1 : weaponGore, weaponElem, weaponElemType,
                                                                        weaponOrigin,
                                                                        weaponType, idxHandR,
                                                                        extHandR.texture);
                                        }

                                        SpriteTools.sprite.Draw(extHandR.texture, pos, r, partColor, rotation, o, tempScale, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);

                                        if(weaponGore > 0 || weaponElem > 0) {
                                            charDraweffects.RestartEffect((c.boss && dyingBossMode) ? c.dyingFrame : -1, gore, m);
                                        }
                                    //draw charm
                                        if(consumableIdx <= -1 && c.playerIdx > -1) {
                                            int special = (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1) ? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special : 0;
                                            int flags = (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1) ? LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].flags : 0;
                                            charDrawCosmetics.CheckWeaponCharm(weaponType, idxHandR, special, flags, scale, rotation, pos, partFlip, alpha, p.scaling, false);
                                         }
                                        break;
                                    #endregion
                                }
                            }
                        }
                    }
                    else if (p.idx < 512) { //hands
                        if(c.equipment.active
                            && c.equipment.HasSwordShieldLoadout()
                            && ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1
                                && ((c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128
                                    && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length
                                    ) || (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx >= 128
                                    && (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length
                                    ))
                                && lastForeArm == -1
                                && !c.equipment.twoHanded[c.equipment.loadoutIdx])
                                || lastTorso
                                )
                            ) {
                            #region functions    handL
                            TextureSheet.XTexture extHandL = (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0)
                                                 ? null
                                                 : (c.equipment.loadout[c.equipment.loadoutIdx, 1].category == 4)
                                                    ? null
                                                    : (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128)
                                                        ? (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length)
                                                            ? Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].texIdx]
                                                            : null
                                                        :  (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128) < LootEdit.loot.LootCatalog.category[0].loot.Length
                                                            ? Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx - 128].texIdx]
                                                            : null
                                                         ;
                            // Category 1 items of type 4 are not drawn in the second hand.
                            if(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128
                                && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length
                                && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1
                                && LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4) { extHandL = null; }

                            int idxHandL = (p.idx - 384);
                            if(consumableIdx > -1) {
                                if(lastTorso) {
                                    extHandL = Textures.tex[Consumables.consumableTexIdx];
                                    idxHandL = consumableIdx;
                                }
                            }

                            if(extHandL != null && extHandL.IsLoaded()) {
                            //texture
                                r = extHandL.GetSpriteRect(idxHandL);
                                o = extHandL.GetSpriteOrigin(idxHandL);
                                o.X -= r.X;
                                o.Y -= r.Y;

                                if(!partFlip) { o.X = r.Width - o.X; }

                                SpriteTools.sprite.Draw(extHandL.texture, pos, r, partColor, rotation, o, tempScale, partFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                            }
                            #endregion
                        }
                    }
                    else {    //additional
                        switch(p.idx - 1000) {
                            case 173: break; //sword
                            case 174: break; //hat
                            case 175: //candle
                                SpriteTools.End();
                                SpriteTools.BeginAdditive();
                                CharDrawEffects.DrawCandle(pos, scale * 0.5f);
                                charDraweffects.RestartEffect((c.boss && dyingBossMode) ? c.dyingFrame : -1, gore, m);
                                break;
                            case 171: case 172: //rope noose
                                if(nooseFrame <= 0) { nooseFrame = 1.3f; }
                                float nooseRotation = nooseFrame - 1;
                                if(p.idx - 1000 == 172) { nooseRotation = 1; }
                                float nooseSin = (float)Math.Sin(nooseRotation * MathHelper.PiOver2);
                                float sin2 = nooseSin;
                                // Noose: 20 stacked segments fading toward the end. Every other
                                // segment is dimmed by the swing sine.
                                for(int j = 0; j < 20; j++) {
                                    float opacity = (j % 2 == 0) ? 1.0f : sin2;
                                    float realRotation = MathHelper.PiOver2;
                                    realRotation += (1 - nooseRotation) * ((j % 2 == 0) ? -1 : 1);
                                    Textures.tex[ParticleManager.spritesTexIdx].Draw(pos + new Vector2(0, j * nooseSin * 28) * -scale, 133, new Vector2(1, 1) * scale * 0.5f,
                                                                               realRotation, opacity, opacity, opacity,
                                                                               (20 - j) / 20.0f);
                                }
                                break;
                            case 154:       //cast ripple
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 0, new Vector2(1, 1) * tempScale.X * 5,
                                                                       0, 0.5f, 0, 0.5f, 0.1f);
                                break;

                            case 098: case 099: case 100: case 101: case 102: case 103:
                                //render decorator
                                int idx = p.idx - 1000 - 98;
                                int childIdx = -1;
                                for(int j = 0; j < CharMgr.maxChars; j++) {
                                    if(CharMgr.character[j].exists == false) { continue; }
                                    if(CharMgr.character[j].bossParentIdx == c.ID
                                       && CharMgr.character[j].bossChildIdx == idx) {
                                        childIdx = j;
                                        break;
                                    }
                                }
                                if(childIdx > -1) {
                                    CharMgr.character[childIdx].draw.Draw(pos + new Vector2(0, 220) * ScrollManager.cannedDepth[0], scale, CharMgr.character[childIdx].anim.GetGore(), dyingBossMode);
                                }
                                break;
                        }
                    }
                }
            }

            drawCenter = charCenter / charCenterCounter;
            if(charGib != null) {
                if(charGib.active) {
                    charGib.Draw();
                }
            }

            // If a grabbed character was not drawn this frame, the grab is released. The grabber
            // is knocked into fhit and this character returns to idle.
            if(c.grabbedBy > -1) {
                if(!grabbedDrawn) {
                    CharMgr.character[c.grabbedBy].anim.SetAnimation("fhit");
                    CharMgr.character[c.grabbedBy].state = 1;
                    CharMgr.character[c.grabbedBy].traj = new Vector2();
                    CharMgr.character[c.grabbedBy].grabbing = -1;
                    c.grabbedBy = -1;
                    c.anim.SetAnimation("idle");
                }
            }

            // The dying glow centre is jittered within the middle tenth of the drawn bounding box
            // and stored as a fraction of the screen size.
            if(dyingBossMode) { CharEffects.dyingBossCenter = Rand.GetRandomVec2(bossGlowLocMins.X + (bossGlowLocMaxs.X - bossGlowLocMins.X) * 0.45f,
                                                 bossGlowLocMins.X + (bossGlowLocMaxs.X - bossGlowLocMins.X) * 0.55f,
                                                 bossGlowLocMins.Y + (bossGlowLocMaxs.Y - bossGlowLocMins.Y) * 0.45f,
                                                 bossGlowLocMins.Y + (bossGlowLocMaxs.Y - bossGlowLocMins.Y) * 0.55f) / ScrollManager.screenSize; }
            // Drawing any rope part turns off rope triggering for this frame.
            if(testVal > 0) {
                if(GameStateManager.globalRopeBunch != null) {
                    GameStateManager.globalRopeBunch.canTrig = false;
                }
            }
        }
        #endregion
          #endregion


    }
}
