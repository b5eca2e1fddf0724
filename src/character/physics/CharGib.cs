/*
 * Breaks a dying character's current animation pose into loose sprite pieces, 32 slots at most,
 * and simulates them as a simple ragdoll. Init picks the pose and gives each visible piece a
 * launch velocity. It also builds the parent links between pieces. Pieces with no parent are free
 * bodies that Update moves with gravity, spin and tile collision, while attached pieces swing at a
 * joint within limits read from the first three keyframes of the "gibbedrag" animation. After each
 * physics step, UpdateChildren re-places every attached piece from its parent's position and
 * rotation, and Draw renders each piece, mirrored around its root piece when face is 0. Init must
 * run before Update or Draw, since it sets the character, the texture and the parts.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectTower.character.physics {
    /// <summary>
    /// One gib effect instance. active is set only at the end of Init, so an Init that returns
    /// early for a missing animation leaves it unchanged.
    /// </summary>
    public class CharGib {
        public int defIdx;
        public int monsterIdx;
        /// <summary>
        /// Slots are indexed by the pose frame's part index, so the parent index copied from a
        /// frame part addresses the parent's slot directly.
        /// </summary>
        public CharGibPart[] part;
        /// <summary>
        /// Holds 0 or 1, the reverse of the character's face. When it is 0, effect points and
        /// drawing are mirrored around a root piece.
        /// </summary>
        public int face;

        /// <summary>
        /// Types 1 and 3 decapitate: only the head and its direct children fly off. Types 0 and 1
        /// use the "gibbed" animation, and 2 and 3 use "gibcap".
        /// </summary>
        public const int TYPE_GIBBED = 0;
        public const int TYPE_DECAPPED = 1;
        public const int TYPE_GROUND_GIBBED = 2;
        public const int TYPE_GROUND_DECAPPED = 3;

        public bool active;
        public int texIdx;

        /// <summary>
        /// The dying character whose pose is broken up. Update reads its monster index, and
        /// MakeParticles reads its dying frame and ID.
        /// </summary>
        private Character c;

        /// <summary>
        /// Seconds since Init, scaled like frameTime. Particle bursts are paced against 1/30 and
        /// 1/60 second boundaries of this value.
        /// </summary>
        private float frame;

        /// <summary>
        /// Index of the character whose slowTime slows this effect to quarter speed; -1 means none.
        /// </summary>
        private int owner;

        public CharGib() {
            // These are structs, so every slot starts as a zeroed part with exists false until
            // Init fills it.
            this.part = new CharGibPart[32];
        }

        /// <summary>
        /// traj supplies only a direction: its X sign picks left or right, and its length is
        /// discarded.
        /// </summary>
        public void Init(Character c, int type, Microsoft.Xna.Framework.Vector2 traj, int owner) {
            this.c = c;
            this.frame = 0;

            this.owner = owner;

            MonsterEdit.monsters.MonsterDef monsterDef = MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
            xCharEdit.Character.CharDef charDef = ProjectTower.character.def.CharDefMgr.charDefList[monsterDef.defIdx];

            int animIdx = -1;

            this.texIdx = ProjectTower.texturesheet.Textures.GetTextureIdx(monsterDef.texture);

            switch (type) {
                case 0:
                case 1:
                    // Returning here skips setting active, so the gib stays inactive when the
                    // monster lacks either animation.
                    if (!charDef.GetHasAnimation("gibbed") || !charDef.GetHasAnimation("gibbedrag")) {
                        return;
                    }
                    animIdx = charDef.GetAnimationIdx("gibbedrag");
                    // The pose frame below is read from c.anim after this call, so it is whatever
                    // frame this animation change leaves current.
                    c.anim.SetAnimation("gibbed", true, true);
                    break;
                case 2:
                case 3:
                    if (!charDef.GetHasAnimation("gibcap") || !charDef.GetHasAnimation("gibbedrag")) {
                        return;
                    }
                    animIdx = charDef.GetAnimationIdx("gibbedrag");
                    c.anim.SetAnimation("gibcap", true, true);
                    break;
            }

            // Only the horizontal sign is kept; an X of exactly 0 counts as leftward.
            if (traj.X > 0) {
                traj.X = 1;
            } else {
                traj.X = -1;
            }
            traj.Y = -1.2f;
            // A character in state 0 gibbed whole (types 0 and 2) gets a flat, fast throw: Y
            // becomes -0.12 and X becomes ±2 before scaling. In any other state, Y is flattened
            // only when the character wasn't rising faster than 100 units a second (negative Y is
            // up).
            if (c.state == 0) {
                switch (type) {
                    case 1:
                    case 3:
                        break;
                    default:
                        traj.Y *= 0.1f;
                        traj.X *= 2;
                        break;
                }
            } else {
                if (c.traj.Y > -100) {
                    traj.Y *= 0.1f;
                }
            }
            // Example: a rightward throw that is not flattened gives (1000, -1200), and a state-0
            // whole gib gives (2000, -120).
            traj *= 1000.0f;

            // 1 - face swaps 0 and 1.
            this.face = 1 - c.face;

            // An out-of-range index falls back to animation 0.
            if (animIdx >= charDef.animation.Length) {
                animIdx = 0;
            }
            // The first three keyframes of the rag animation supply, per part index, the minimum,
            // base and maximum joint angles used as swing limits, so that animation needs at least
            // three keyframes.
            xCharEdit.Character.Animation animation = charDef.animation[animIdx];
            xCharEdit.Character.Frame minGibbedRagFrame = charDef.frame[animation.keyFrame[0].frameRef];
            xCharEdit.Character.Frame baseGibbedRagFrame = charDef.frame[animation.keyFrame[1].frameRef];
            xCharEdit.Character.Frame maxGibbedRagFrame = charDef.frame[animation.keyFrame[2].frameRef];


            // Clamp the current animation and key indices so the pose frame lookup stays in range.
            if (c.anim.anim >= charDef.animation.Length) {
                c.anim.anim = 0;
            }
            xCharEdit.Character.Animation charAnim = charDef.animation[c.anim.anim];
            if (c.anim.key < 0 || c.anim.key >= charAnim.keyFrame.Length) {
                c.anim.key = 0;
            }
            xCharEdit.Character.KeyFrame charKeyFrame = charAnim.keyFrame[c.anim.key];
            xCharEdit.Character.Frame charFrame = charDef.frame[charKeyFrame.frameRef];

            // Clear every slot so no parts from an earlier use of this object survive.
            for (int i = 0; i < this.part.Length; i++) {
                this.part[i].exists = false;
            }
            int headIdx = -1;
            bool on;

            // Find the head among the visible parts; if several cells are named starting with
            // "head", the last one wins.
            if (type == TYPE_DECAPPED || type == TYPE_GROUND_DECAPPED) {
                on = false;
                for (int i = 0; i < charFrame.parts; i++) {
                    // Indices of 1000 and above are markers, not sprites: 1165 hides the parts
                    // that follow and 1166 shows them again.
                    if (charFrame.part[i].idx >= 1000) {
                        switch (charFrame.part[i].idx - 1000) {
                            case 165:
                                on = true;
                                break;
                            case 166:
                                on = false;
                                break;
                        }
                    }

                    if (charFrame.part[i].idx > -1 && charFrame.part[i].idx < 1000 && !on) {
                        if (ProjectTower.texturesheet.Textures.tex[this.texIdx].GetCell(charFrame.part[i].idx).name.StartsWith("head")) {
                            headIdx = i;
                        }
                    }
                }
            }

            // Same marker filtering as above, so the same set of parts counts as visible.
            on = false;
            for (int i = 0; i < charFrame.parts; i++) {
                if (charFrame.part[i].idx >= 1000) {
                    switch (charFrame.part[i].idx - 1000) {
                        case 165:
                            on = true;
                            break;
                        case 166:
                            on = false;
                            break;
                    }
                }

                if (charFrame.part[i].idx > -1 && charFrame.part[i].idx < 1000 && !on) {

                    // When a head was found, only the head and parts parented directly to it are
                    // created, and the rest of the body stays on the character. The head's
                    // horizontal speed lies between an eighth and a half of traj.X, half the
                    // spread of a whole gib, and only the head trails.
                    if (headIdx > -1) {
                        if (headIdx == i || headIdx == charFrame.part[i].parent) {
                            this.part[i].Init(this.face, c.loc, charFrame.part[i], Rand.GetRandomVec2(traj.X * 0.125f, traj.X * 0.5f, traj.Y, traj.Y / 2.0f), i, minGibbedRagFrame, baseGibbedRagFrame, maxGibbedRagFrame);
                            
                            if (headIdx == i) {
                                this.part[i].trailer = true;
                            } else {
                                this.part[i].trailer = false;
                            }

                        }
                    } else {
                        // Whole gib: every visible part launches with a horizontal speed between a
                        // quarter of traj.X and all of it.
                        this.part[i].Init(this.face, c.loc, charFrame.part[i], Rand.GetRandomVec2(traj.X * 0.25f, traj.X, traj.Y, traj.Y / 2.0f), i, minGibbedRagFrame, baseGibbedRagFrame, maxGibbedRagFrame);
                    }
                }
                
            }

            // A part whose parent was never created, because the parent was hidden or left on the
            // body by a decap, becomes a free root.
            for (int i = 0; i < part.Length; i++) {
                if (part[i].exists && part[i].parentIdx > - 1 && !part[part[i].parentIdx].exists) {
                    part[i].parentIdx = -1;
                }
            }

            for (int i = 0; i < part.Length; i++) {
                // Each remaining joint breaks with 30% chance, except joints to the head, so a
                // decapped head keeps its children.
                if (part[i].exists && part[i].parentIdx > -1 && part[i].parentIdx != headIdx && Rand.CoinToss(0.3f)) {
                    part[i].parentIdx = -1;
                }
            }

            // This must run after both detach passes, since it walks the final parent chains to
            // find each part's root.
            for (int i = 0; i < part.Length; i++) {
                if (this.part[i].exists) {
                    this.part[i].SetOriginParentIdx(this);
                }
            }

            this.active = true;
        }

        /// <summary>
        /// One step runs in three stages: joint swing for attached parts, then free-body physics
        /// for roots, then pose propagation to children.
        /// </summary>
        internal void Update() {
            float oldFrame = frame;
            float frameTime = Game1.frameTime;
            // While the owner has slowTime, the whole effect, frame included, advances at quarter
            // speed.
            if (owner > -1 && CharMgr.character[owner].exists && CharMgr.character[owner].update.slowTime > 0) {
                frameTime *= 0.25f;
            }
            frame += frameTime;
            MonsterEdit.monsters.MonsterDef monsterDef = MonsterEdit.monsters.MonsterCatalog.catalog[this.c.monsterIdx];
            SheetEdit.TextureSheet.XTexture xTex = ProjectTower.texturesheet.Textures.tex[this.texIdx];
            // Attached parts swing first. A part that hits its joint limit changes its parent's
            // rDir, which the root pass below then uses.
            for (int i = 0; i < this.part.Length; i++) {
                if (this.part[i].exists && this.part[i].parentIdx != -1) {
                    this.part[i].Update(ref this.part[this.part[i].parentIdx], frameTime);
                }
            }

            for (int i = 0; i < this.part.Length; i++) {
                if (this.part[i].exists && this.part[i].parentIdx == -1) {
                    // A grounded root turns straight to lie flat. The target is the angle from the
                    // sprite origin to the cell center, or that angle plus π, whichever is nearer
                    // after wrapping into [-π, π]. Example: target 0.2 and rotation 3.0 give
                    // distance -2.8 and distance2 0.34, so rotation becomes 3.34.
                    if (this.part[i].state == CharGibPart.STATE_GROUND) {
                        SheetEdit.TextureSheet.XSprite xSprite = xTex.GetCell(this.part[i].idx);

                        float trg = Trig.GetAngle(xSprite.origin, new Microsoft.Xna.Framework.Vector2(xSprite.srcRect.Center.X, xSprite.srcRect.Center.Y));
                        float distance = trg - this.part[i].rotation;
                        while (distance > MathHelper.Pi) {
                            distance -= MathHelper.TwoPi;
                        }
                        while (distance < -MathHelper.Pi) {
                            distance += MathHelper.TwoPi;
                        }
                        float distance2 = trg + MathHelper.Pi - this.part[i].rotation;
                        while (distance2 > MathHelper.Pi) {
                            distance2 -= MathHelper.TwoPi;
                        }
                        while (distance2 < -MathHelper.Pi) {
                            distance2 += MathHelper.TwoPi;
                        }

                        if (Math.Abs(distance2) < Math.Abs(distance)) {
                            this.part[i].rotation += distance2;
                        } else {
                            this.part[i].rotation += distance;
                        }
                    } else {
                        // Manhattan speed, taken before gravity and bounces. Above 150 the piece
                        // counts as flying for particles, spin kicks and bounces; above 300 it
                        // also plays impact sounds.
                        float airMove = Math.Abs(this.part[i].traj.X) + Math.Abs(this.part[i].traj.Y);

                        Microsoft.Xna.Framework.Vector2 oldLoc = this.part[i].loc;
                        Microsoft.Xna.Framework.Vector2 locDiff = default(Microsoft.Xna.Framework.Vector2);
                        float origAngle = 0;

                        // Gravity is 2500 units per second squared, with positive Y pointing down.
                        this.part[i].traj.Y += frameTime * 2500f;

                        // This is the center of mass of the root and every part whose root is this
                        // piece. Each part adds its location plus a second point stre, so nParts
                        // counts two per part.
                        Microsoft.Xna.Framework.Vector2 cmLocation = default(Microsoft.Xna.Framework.Vector2);
                        int nParts = 0;
                        for (int j = 0; j < this.part.Length; j++) {
                            if (this.part[j].exists) {
                                if (this.part[j].originParentIdx == i || j == i) {
                                    cmLocation += this.part[j].loc;

                                    SheetEdit.TextureSheet.XSprite xSprite = xTex.GetCell(this.part[j].idx);

                                    Microsoft.Xna.Framework.Vector2 sdiff = new Microsoft.Xna.Framework.Vector2(xSprite.srcRect.Left - xSprite.origin.X, xSprite.srcRect.Top - xSprite.origin.Y);
                                    // stre is the part location plus half of the cell's top-left
                                    // offset from its origin, rotated by the root's rotation
                                    // rather than the part's own.
                                    Microsoft.Xna.Framework.Vector2 stre = this.part[j].loc + ((new Microsoft.Xna.Framework.Vector2((float)Math.Cos(this.part[i].rotation) * sdiff.X, (float)Math.Sin(this.part[i].rotation) * sdiff.X)) + (new Microsoft.Xna.Framework.Vector2((float)Math.Cos(this.part[i].rotation + (MathHelper.Pi / 2)) * sdiff.Y, (float)Math.Sin(this.part[i].rotation + (MathHelper.Pi / 2)) * sdiff.Y))) * 0.5f;

                                    if (j == i) {
                                        // The root's own offset direction, used below as the gore
                                        // spray direction.
                                        locDiff = stre - this.part[i].loc;
                                        origAngle = Trig.GetAngle(sdiff, default(Microsoft.Xna.Framework.Vector2));
                                    }

                                    // This fires once each time frame crosses a 1/30 second
                                    // boundary, for every part in the group. Example: oldFrame
                                    // 0.032 and frame 0.035 give 0 and 1, so it fires.
                                    if (airMove > 150f && (int)(oldFrame * 30) != (int)(frame * 30)) {
                                        Microsoft.Xna.Framework.Vector2 sangGL = stre;
                                        // For face 0 the point is mirrored around the root, the
                                        // same way Draw mirrors the pieces.
                                        if (this.face == 0) {
                                            sangGL.X = this.part[i].loc.X - (stre.X - this.part[i].loc.X);
                                        }
                                        // Creature type 2 picks among three particle kinds, and
                                        // all other creatures pick between two.
                                        switch (monsterDef.creature) {
                                            case 2:
                                                if (Rand.CoinToss(0.5f)) {
                                                    ProjectTower.particles.ParticleManager.AddBackAdditiveParticle(46, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 80, -200, 10), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                    int temp = ProjectTower.particles.ParticleManager.AddAdditiveParticle(46, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 80, -200, 10), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                    if (temp > -1) {
                                                        ProjectTower.particles.ParticleManager.particleList[5].particle[temp].aux += 100;
                                                    }
                                                } else {
                                                    if (Rand.CoinToss(0.5f)) {
                                                        ProjectTower.particles.ParticleManager.AddBackSubtractiveParticle(15, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.1f, 0.4f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                    } else {
                                                        ProjectTower.particles.ParticleManager.AddSubtractiveParticle(15, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.1f, 0.4f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                    }
                                                }
                                                break;
                                            default:
                                                if (Rand.CoinToss(0.5f)) {
                                                    ProjectTower.particles.ParticleManager.AddBackSubtractiveParticle(15, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.1f, 0.4f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                } else {
                                                    ProjectTower.particles.ParticleManager.AddSubtractiveParticle(15, (this.part[i].loc + sangGL) / 2, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.1f, 0.4f), Rand.GetRandomFloat(0, MathHelper.TwoPi));
                                                }
                                                break;
                                        }
                                    }

                                    cmLocation += stre;
                                    nParts += 2;
                                }
                            }
                        }

                        // Average over the two points added per contributing part.
                        cmLocation /= nParts;

                        // Mirror the center of mass for face 0, as with the effect points above.
                        if (this.face == 0) {
                            cmLocation.X = this.part[i].loc.X - (cmLocation.X - this.part[i].loc.X);
                        }

                        // This is the root reflected through the center of mass, used below as a
                        // second collision probe at the far end of the body.
                        Microsoft.Xna.Framework.Vector2 hSpot = this.part[i].loc + ((cmLocation - this.part[i].loc) * 2);


                        // The direction is normalized, X is flipped for face 1 and Y is negated,
                        // and the result is handed to MakeParticles as the spray direction.
                        locDiff.Normalize();
                        if (this.face == 1) {
                            locDiff.X *= -1;
                        }
                        locDiff.Y *= -1;

                        if (airMove > 150f) {
                            this.part[i].MakeParticles(this.frame, oldFrame, monsterDef, c, locDiff);
                        }

                        // The root orbits the center of mass: it keeps its distance, and its angle
                        // around the center moves by rDir·frameTime, with the sign reversed for
                        // face 0 to match the mirrored drawing.
                        float cngl = Trig.GetAngle(this.part[i].loc, cmLocation);
                        float dist = Trig.GetDist(cmLocation, this.part[i].loc);
                        if (this.face == 0) {
                            cngl -= this.part[i].rDir * frameTime;
                        } else {
                            cngl += this.part[i].rDir * frameTime;
                        }

                        this.part[i].loc = cmLocation + (new Microsoft.Xna.Framework.Vector2((float)Math.Cos(cngl), (float)Math.Sin(cngl))) * dist;

                        SheetEdit.TextureSheet.XSprite gibSprite = xTex.GetCell(this.part[i].idx);

                        // Recomputed as the angle that lays the sprite flat, the same target used
                        // for grounded pieces.
                        origAngle = Trig.GetAngle(gibSprite.origin, new Microsoft.Xna.Framework.Vector2(gibSprite.srcRect.Center.X, gibSprite.srcRect.Center.Y));
                        // While landing, spin acts as a spring toward the nearer flat angle, at 25
                        // times the wrapped distance. Example: 0.2 rad off gives rDir 5.
                        if (this.part[i].state == CharGibPart.STATE_LANDING) {
                            float distance = origAngle - this.part[i].rotation;
                            while (distance > MathHelper.Pi) {
                                distance -= MathHelper.TwoPi;
                            }
                            while (distance < -MathHelper.Pi) {
                                distance += MathHelper.TwoPi;
                            }
                            float distance2 = origAngle + MathHelper.Pi - this.part[i].rotation;
                            while (distance2 > MathHelper.Pi) {
                                distance2 -= MathHelper.TwoPi;
                            }
                            while (distance2 < -MathHelper.Pi) {
                                distance2 += MathHelper.TwoPi;
                            }

                            if (Math.Abs(distance2) < Math.Abs(distance)) {
                                this.part[i].rDir = distance2 * 25;
                            } else {
                                this.part[i].rDir = distance * 25;
                            }
                        }
                        this.part[i].rotation += this.part[i].rDir * frameTime;
                        // Keep rotation within (-2π, 2π).
                        while (this.part[i].rotation > MathHelper.TwoPi) {
                            this.part[i].rotation -= MathHelper.TwoPi;
                        }
                        while (this.part[i].rotation < -MathHelper.TwoPi) {
                            this.part[i].rotation += MathHelper.TwoPi;
                        }

                        // X moves first, and only the root's location is tested. The probe takes
                        // the same X step so that the Y test below uses it.
                        Microsoft.Xna.Framework.Vector2 newCheckLocX = hSpot;
                        this.part[i].loc.X += this.part[i].traj.X * frameTime;
                        newCheckLocX.X += this.part[i].traj.X * frameTime;
                        // On a wall hit, X is restored and the X speed is reversed and cut to a
                        // quarter (400 becomes -100). When flying, direct children get a random
                        // spin of -20..20, and the root's spin reverses at 50-100% strength.
                        if (CharCols.TestCol(this.part[i].loc, false)) {
                            if (airMove > 150f) {
                                for (int j = 0; j < this.part.Length; j++) {
                                    if (this.part[j].parentIdx == i) {
                                        this.part[j].rDir = Rand.GetRandomFloat(-20, 20);
                                    }
                                }
                            }
                            this.part[i].loc.X = oldLoc.X;
                            newCheckLocX.X = hSpot.X;
                            this.part[i].traj.X *= -0.25f;
                            if (airMove > 150f) {
                                this.part[i].rDir *= -Rand.GetRandomFloat(0.5f, 1f);
                                if (airMove > 300f) {
                                    switch (monsterDef.creature) {
                                        case 0:
                                        case 1:
                                        case 2:
                                        case 9:
                                            // Impact sounds play only for hits faster than 300 by
                                            // creature types 0, 1, 2 and 9.
                                            ProjectTower.audio.Sound.Play3DSound("chunk", this.part[i].loc);
                                            break;
                                    }
                                }
                            }
                        }

                        Microsoft.Xna.Framework.Vector2 newCheckLocY = newCheckLocX;
                        this.part[i].loc.Y += this.part[i].traj.Y * frameTime;
                        newCheckLocY.Y += this.part[i].traj.Y * frameTime;
                        // The Y test checks both the root and the far-end probe, so either end
                        // touching a tile stops the vertical move.
                        if (CharCols.TestCol(this.part[i].loc, false) || CharCols.TestCol(newCheckLocY, false)) {
                            // Only a downward hit starts landing; an upward hit still bounces.
                            if (this.part[i].traj.Y > 0) {
                                this.part[i].state = CharGibPart.STATE_LANDING;
                            }
                            if (airMove > 150f) {
                                for (int j = 0; j < this.part.Length; j++) {
                                    if (this.part[j].parentIdx == i) {
                                        this.part[j].rDir = Rand.GetRandomFloat(-20, 20);
                                    }
                                }
                            }
                            this.part[i].loc.Y = oldLoc.Y;
                            // Bounce at a quarter of the speed, halve the X speed, and stop the
                            // trail.
                            this.part[i].traj.Y *= -0.25f;

                            this.part[i].traj.X *= 0.5f;
                            this.part[i].trailer = false;
                            if (airMove > 150f) {
                                this.part[i].rDir *= -Rand.GetRandomFloat(0.5f, 1f);
                                if (airMove > 300f) {
                                    switch (monsterDef.creature) {
                                        case 0:
                                        case 1:
                                        case 2:
                                        case 9:
                                            ProjectTower.audio.Sound.Play3DSound("chunk", this.part[i].loc);
                                            break;
                                    }
                                }
                            } else {
                                // A slow hit settles the piece; from then on only the flat-turning
                                // branch runs for it.
                                this.part[i].state = CharGibPart.STATE_GROUND;
                            }
                        }
                    }

                }
            }

            // Place every attached part from its parent's new pose. Each call recurses, so every
            // child is placed after its parent.
            for (int i = 0; i < this.part.Length; i++) {
                if (this.part[i].exists) {
                    UpdateChildren(i);
                }
            }
        }

        /// <summary>
        /// Places each direct child of parentIdx: parentLocOffset.X runs along the parent's
        /// rotation and .Y at right angles to it, and rotation is the parent's rotation plus the
        /// joint angle. The method then recurses into the child. Example: parent rotation π/2 and
        /// offset (10, 5) put the child at the parent plus (-5, 10).
        /// </summary>
        internal void UpdateChildren(int parentIdx) {
            for (int i = 0; i < this.part.Length; i++) {
                if (this.part[i].exists && this.part[i].parentIdx == parentIdx) {
                    this.part[i].loc = this.part[parentIdx].loc + ((new Microsoft.Xna.Framework.Vector2((float)Math.Cos(this.part[parentIdx].rotation), (float)Math.Sin(this.part[parentIdx].rotation)) * (this.part[i].parentLocOffset.X)) + ((new Microsoft.Xna.Framework.Vector2((float)Math.Cos(this.part[parentIdx].rotation + (MathHelper.Pi / 2)), (float)Math.Sin(this.part[parentIdx].rotation + (MathHelper.Pi / 2)))) * (this.part[i].parentLocOffset.Y)));
                    this.part[i].rotation = this.part[parentIdx].rotation + this.part[i].parentRotationOffset;
                    UpdateChildren(i);
                }
            }
        }

        /// <summary>
        /// Draws each created part with the texture sheet chosen in Init.
        /// </summary>
        internal void Draw() {

            SheetEdit.TextureSheet.XTexture xTex = ProjectTower.texturesheet.Textures.tex[this.texIdx];
            for (int i = 0; i < this.part.Length; i++) {
                if (this.part[i].exists) {
                    this.part[i].Draw(xTex, this);
                }
            }

        }
    }

    /// <summary>
    /// One piece of a gib. Roots (parentIdx -1) move by traj and rDir. Attached parts change only
    /// their joint angle parentRotationOffset, and UpdateChildren sets their location.
    /// </summary>
    public struct CharGibPart {
        public int face;

        /// <summary>
        /// Index of the root at the top of this part's parent chain, or -1 for a root.
        /// SetOriginParentIdx sets it.
        /// </summary>
        public int originParentIdx;
        public int parentIdx;
        public Microsoft.Xna.Framework.Vector2 loc;
        public float rotation;
        public Microsoft.Xna.Framework.Vector2 scaling;

        public bool exists;
        public int idx;

        public Microsoft.Xna.Framework.Vector2 parentLocOffset;
        /// <summary>
        /// Joint angle relative to the parent, swinging between baseRotation+minRotation and
        /// baseRotation+maxRotation.
        /// </summary>
        public float parentRotationOffset;

        public Microsoft.Xna.Framework.Vector2 traj;
        /// <summary>
        /// Spin rate in radians per second: the orbit rate for roots and the joint swing rate for
        /// attached parts.
        /// </summary>
        public float rDir;

        private float baseRotation;
        private float minRotation, maxRotation;

        /// <summary>
        /// Index of the last trail particle, stored in the next trail particle's aux to chain the
        /// trail; -1 before the first.
        /// </summary>
        public int lastParticleIdx;
        public bool trailer;
        /// <summary>
        /// Phase in radians that pulses the trail particle size.
        /// </summary>
        private float gibTrailFrame;

        public const int STATE_GROUND = 0;
        public const int STATE_AIR = 1;
        public const int STATE_LANDING = 2;
        public int state;

        /// <summary>
        /// Copies the pose of frame part i, offset by the character's location, and starts the part
        /// in the air. Spin is 5..20 in either direction, doubled for parts with no parent in the
        /// frame. Parts detached later in CharGib.Init don't get the doubling.
        /// </summary>
        internal void Init(int face, Microsoft.Xna.Framework.Vector2 location, xCharEdit.Character.Part part, Microsoft.Xna.Framework.Vector2 traj, int i, xCharEdit.Character.Frame minGibbedRagFrame, xCharEdit.Character.Frame baseGibbedRagFrame, xCharEdit.Character.Frame maxGibbedRagFrame) {
            this.lastParticleIdx = -1;
            this.idx = part.idx;
            this.parentIdx = part.parent;
            this.parentLocOffset = part.parentLocOffset;
            this.parentRotationOffset = part.parentRotationOffset;
            this.loc = part.location + location;
            this.rotation = part.rotation;
            this.scaling = part.scaling;
            this.exists = true;

            this.face = face;

            this.state = STATE_AIR;
            this.traj = traj;
            this.rDir = Rand.GetRandomFloat(5, 20) * ((Rand.CoinToss(0.5f)) ? 1 : -1);
            if (this.parentIdx == -1) {
                this.rDir *= 2;
            }

            // Joint limits come from part i of the three rag frames, so those frames need at least
            // i+1 parts.
            float origAngle = baseGibbedRagFrame.part[i].parentRotationOffset;
            float minAngle = minGibbedRagFrame.part[i].parentRotationOffset;
            float maxAngle = maxGibbedRagFrame.part[i].parentRotationOffset;

            // Limits are relative to the base angle and wrapped into [-π, π]. If min is positive
            // and max negative, both are negated: min 0.5 and max -0.8 become -0.5 and 0.8.
            float minRot = minAngle - origAngle;
            float maxRot = maxAngle - origAngle;
            while (minRot < -MathHelper.Pi) {
                minRot += MathHelper.TwoPi;
            }
            while (minRot > MathHelper.Pi) {
                minRot -= MathHelper.TwoPi;
            }
            while (maxRot < -MathHelper.Pi) {
                maxRot += MathHelper.TwoPi;
            }
            while (maxRot > MathHelper.Pi) {
                maxRot -= MathHelper.TwoPi;
            }
            if ((minRot > 0 && maxRot < 0)) { 
                minRot = -minRot;
                maxRot = -maxRot;
            }

            this.minRotation = minRot;
            this.maxRotation = maxRot;
            this.baseRotation = origAngle;

            this.gibTrailFrame = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            // 35% of parts trail; CharGib.Init overrides this for a decapped head and its
            // children.
            this.trailer = Rand.CoinToss(0.35f);
        }

        /// <summary>
        /// Swings the joint by rDir and damps rDir toward zero at 10 rad/s². At a limit the angle
        /// is clamped, and the part bounces back with a random kick of 1..10. The parent receives
        /// 80% of that kick in the opposite direction, unless the parent is on the ground.
        /// </summary>
        internal void Update(ref CharGibPart parent, float frameTime) {
            this.parentRotationOffset += this.rDir * frameTime;
            // Trail phase advances at 30 rad/s and is wrapped so it stays at most 2π.
            this.gibTrailFrame += (frameTime * 30);
            if (gibTrailFrame > MathHelper.TwoPi) {
                gibTrailFrame -= MathHelper.TwoPi;
            }

            float rDirDampening = 10f;
            if (this.rDir > 0) {
                this.rDir -= frameTime * rDirDampening;
            }
            if (this.rDir < 0) {
                this.rDir += frameTime * rDirDampening;
            }

            if (this.parentRotationOffset < baseRotation + minRotation) {
                this.parentRotationOffset = baseRotation + minRotation;
                float forceImpartedOnParent = Rand.GetRandomFloat(1f, 10f);
                this.rDir += forceImpartedOnParent;
                if (parent.state != STATE_GROUND) {
                    parent.rDir -= forceImpartedOnParent * 0.8f;
                }
            }

            if (this.parentRotationOffset > baseRotation + maxRotation) {
                this.parentRotationOffset = baseRotation + maxRotation;
                float forceImpartedOnParent = Rand.GetRandomFloat(1f, 10f);
                this.rDir -= forceImpartedOnParent;
                if (parent.state != STATE_GROUND) {
                    parent.rDir += forceImpartedOnParent * 0.8f;
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain, at most one step per slot, and records the first part with no
        /// parent as the root.
        /// </summary>
        internal void SetOriginParentIdx(CharGib gib) {
            if (this.parentIdx == -1) {
                this.originParentIdx = -1;
                return;
            }

            int current = this.parentIdx;

            for (int i = 0; i < gib.part.Length; i++) {
                if (gib.part[current].parentIdx == -1) {
                    this.originParentIdx = current;
                    return;
                } else {
                    current = gib.part[current].parentIdx;
                }
            }
        }


        /// <summary>
        /// For face 0 the part is mirrored around its root's X and drawn flipped with negated
        /// rotation; roots themselves aren't moved. Scale is the part's own scaling times
        /// cannedDepth[0] times 0.5.
        /// </summary>
        internal void Draw(SheetEdit.TextureSheet.XTexture xTex, CharGib gib) {
            Microsoft.Xna.Framework.Vector2 drawAt = this.loc;
            if (this.originParentIdx > -1 && this.face == 0) {
                drawAt.X = gib.part[this.originParentIdx].loc.X - (drawAt.X - gib.part[this.originParentIdx].loc.X);
            }
            if (this.face == 1) {
                xTex.Draw(MapEdit.ScrollManager.GetScreenLoc(drawAt, 0), this.idx, this.scaling * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, this.rotation, 1f, 1f, 1f, 1f);
            } else {
                xTex.DrawFlipped(MapEdit.ScrollManager.GetScreenLoc(drawAt, 0), this.idx, this.scaling * MapEdit.ScrollManager.cannedDepth[0] * 0.5f, -this.rotation, 1f, 1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Gore for a flying root. It is emitted only in the first 2 seconds of the effect, once
        /// per 1/60 second boundary crossed, and only for creature types 0, 1, 2 and 9. goreVec is
        /// scaled to a random speed of 190..250, and trail particles move at three times that.
        /// </summary>
        internal void MakeParticles(float frame, float pFrame, MonsterEdit.monsters.MonsterDef mDef, Character c, Microsoft.Xna.Framework.Vector2 goreVec) {
            goreVec *= Rand.GetRandomFloat(190f, 250f);

            if (frame < 2 && (int)(pFrame * 60f) != (int)(frame * 60f)) {
                switch (mDef.creature) {
                    case 0:
                    case 1:
                    case 2:
                    case 9:
                        // GORE TRAIL
                        if (this.trailer) {
                            // Trail particle size pulses between 0.35 and 0.65 with gibTrailFrame.
                            // Its aux stores the previous trail particle, which links the trail
                            // together.
                            int ref46 = ProjectTower.particles.ParticleManager.AddBackRefractParticle(129, this.loc, (goreVec * 3), (float)Math.Cos(this.gibTrailFrame) * 0.15f + 0.5f, 0);
                            if (ref46 > -1) {
                                ProjectTower.particles.ParticleManager.particleList[6].particle[ref46].aux = this.lastParticleIdx;
                            }
                            this.lastParticleIdx = ref46;
                        }
                        // GORE ON HIT
                        if (Rand.CoinToss(0.5f)) {
                            int goreIdx = ProjectTower.particles.ParticleManager.AddSubtractiveParticle(6, this.loc, goreVec, Rand.GetRandomFloat(0.01f, 0.8f), 0, 0);
                            if (goreIdx > -1) {
                                // aux is set to 1 on about a fifth of these, and only while the
                                // character's dyingFrame is under 5.
                                if (Rand.CoinToss(0.2f) && c.dyingFrame < 5) {
                                    ProjectTower.particles.ParticleManager.particleList[3].particle[goreIdx].aux = 1;
                                }
                            }
                        } else {
                            // Only in the first half second: two more particles, tagged with the
                            // character ID.
                            if (frame < 0.5f) {
                                int refractIdx = ProjectTower.particles.ParticleManager.AddSubtractiveParticle(146, this.loc, goreVec * Rand.GetRandomFloat(0, 1f), Rand.GetRandomFloat(0.3f, 0.4f), 0, 0, c.ID);
                                if (refractIdx > -1) {
                                    ProjectTower.particles.ParticleManager.particleList[3].particle[refractIdx].aux = 1;
                                }
                                int refractIdx2 = ProjectTower.particles.ParticleManager.AddBackRefractParticle(148, this.loc, goreVec * Rand.GetRandomFloat(0, 1f), Rand.GetRandomFloat(0.3f, 0.4f), 0, 0, c.ID);
                            }
                        }


                        // BIG BLOOD SPURTS
                        if (Rand.CoinToss(0.5f)) {
                            // Size is 0.095..1.425 after the 0.95 factor.
                            ProjectTower.particles.ParticleManager.AddSubtractiveParticle(4, this.loc, goreVec, Rand.GetRandomFloat(0.1f, 1.5f) * 0.95f, 0, 0);
                        } else {
                            ProjectTower.particles.ParticleManager.AddNormalParticle(13, this.loc, goreVec, Rand.GetRandomFloat(0.1f, 1.5f) * 0.95f, 0, 0);
                        }

                        break;
                }
            }
        }
    }
}
