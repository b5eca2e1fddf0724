/*
 * Draws a character's cosmetic layers: eye, mouth and eyebrow pieces, cape cloth, front and back
 * shields, a held consumable, a stowed back weapon and a charm that hangs from a rope simulation.
 * Callers pass a body part index (partIdx) with a position, rotation, scale and facing. The
 * methods pick sprite cells from texture sheets, either by fixed index or by matching cell flags,
 * and draw them through SpriteTools.sprite. When a sprite is mirrored, its origin is mirrored
 * across the cell width so the pivot stays on the same art. For charms, DrawBackWeap computes an
 * anchor and calls CheckWeaponCharm, which sets the rope anchor through SetWeaponRopeVec and then
 * calls DrawCharm; DrawCharm reads rope segment positions cached in charmVec. UpdateRope works
 * only after SetWeaponRopeVec has created the rope.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character.physics;
using ProjectTower.debug;
using ProjectTower.director;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;
using System;
using static ProjectTower.player.SkinCatalog;

namespace ProjectTower.character.draw {
    /// <summary>
    /// Per-character helper that holds the charm rope state and draws cosmetic sprites using the
    /// owning character's equipment, animation and state.
    /// </summary>
    public class CharDrawCosmetics {
        /// <summary>
        /// Owning character; its equipment, anim, state and draw fields drive every method here.
        /// </summary>
        Character c;
        /// <summary>
        /// Rope simulation whose segment positions make the charm dangle; it stays null until
        /// SetWeaponRopeVec is first called.
        /// </summary>
        public CharRope weaponRope;
        /// <summary>
        /// Latest world-space anchor for the rope, written each time a charm is placed and read by
        /// UpdateRope.
        /// </summary>
        public Vector2 weaponRopeVec;
        /// <summary>
        /// Cached positions of the first five rope segments, refreshed only on frames where
        /// c.draw.updateCharm is set; DrawCharm reads indices 0 to 2.
        /// </summary>
        Vector2[] charmVec;
        
        public CharDrawCosmetics(Character c) {
            this.c = c;
            // Five slots, matching the segment copy loop in DrawCharm.
            charmVec = new Vector2[5];
        }
        /// <summary>
        /// Stores the new anchor and, on the first call only, creates the rope at that anchor;
        /// later calls only move the anchor, and the rope follows it in UpdateRope.
        /// </summary>
        public void SetWeaponRopeVec(Vector2 v) {
            weaponRopeVec = v;
            if (weaponRope == null)
                weaponRope = new CharRope(weaponRopeVec, 1);
        }

        /// <summary>
        /// Draws one face piece selected by partIdx: values 0 to 2 add a mouth piece, and values 0
        /// to 4 add an eye piece, a blink overlay and an eyebrow. Mouth and eye sprites come from
        /// the eye texture chosen by the skin index and skin class.
        /// </summary>
        public void DrawEyesAndMouth(int partIdx, Vector2 location, bool flip, Color color, float rotation, Vector2 scaling) {
            #region Eyes and mouth
            if (partIdx < 3)  //Mouth
            {
                // Mouth frames start at sheet index 32 with three pieces per frame; for example,
                // mouth 2 with partIdx 1 gives 32 + 6 + 1 = 39.
                int spriteIdx = 32 + (c.anim.mouth * 3) + partIdx;

                XTexture tTex = Textures.tex[SkinCatalog.skin[c.equipment.skinIdx].eyeTextureIdx[c.equipment.skinClass]];
                if (tTex.IsLoaded()) {
                    var texture = tTex.texture;
                    // Sheet origins are in sheet coordinates, so subtracting the cell's top-left
                    // corner makes them relative to the source rectangle, as Draw expects.
                    Rectangle srect = tTex.GetSpriteRect(spriteIdx);
                    Vector2 origin = tTex.GetSpriteOrigin(spriteIdx);
                    origin.X -= srect.X;
                    origin.Y -= srect.Y;
                    if (!flip)
                        origin.X = srect.Width - origin.X;

                    Vector2 tScaling = scaling;
                    Vector2 positionOffset = new Vector2();
                    // Each mouth piece has its own offset, which is used twice: it is added to the
                    // origin, and it also moves the draw position below.
                    switch (partIdx) {
                        case 0: positionOffset = new Vector2(-2, 2); break; //middle
                        case 1: positionOffset = new Vector2(-10, 0); break; //right
                        case 2: positionOffset = new Vector2(-22, 2); break; //left
                    }
                    // The origin is rebuilt with the piece offset and mirrored when unflipped,
                    // because unflipped pieces are drawn with FlipHorizontally.
                    origin = tTex.GetSpriteOrigin(spriteIdx) + positionOffset;
                    origin.X -= srect.X;
                    origin.Y -= srect.Y;
                    if (!flip) {
                        origin.X = srect.Width - origin.X;

                    }
                    Vector2 newPos = location;
                    // Moves the piece along the head's rotated X axis by the negated offset, with
                    // the sign reversed when flipped; for example, partIdx 1 at rotation 0,
                    // unflipped, with scale 1 moves 10 pixels toward +X.
                    newPos += new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * -positionOffset.X * scaling.X * (flip ? -1 : 1);
                    // Moves the piece along the perpendicular axis by the Y offset, so the piece
                    // follows the head's rotation.
                    newPos += new Vector2((float)Math.Cos(rotation + MathHelper.PiOver2), (float)Math.Sin(rotation + MathHelper.PiOver2)) * positionOffset.Y * scaling.Y;
                    
                    // Mouth shapes 1, 3 and 4 scale the incoming scaling down; shape 2 sets the
                    // horizontal scale to a fixed 0.5 whatever the incoming value.
                    switch (c.anim.mouthShape) {
                        //mouth x's are too wide and y's are too tall by default in these textures
                        case 2: tScaling.X = 0.5f; break;
                        case 3: tScaling.Y *= 0.5f; break;
                        case 1: tScaling.X *= 0.5f; tScaling.Y *= 0.5f; break;
                        case 4: tScaling.X *= 0.75f; tScaling.Y *= 0.75f; break;
                        case 0:
                        default: break;
                    }
                    SpriteTools.sprite.Draw(texture, newPos,
                        srect, color, rotation, origin, tScaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                }
            }
            // Both conditions together mean that only partIdx values 0 to 4 draw eyes.
            if (partIdx < 15 && partIdx < 5)  //Eyes
            {
                // Each eye piece has three position frames; for example, eyePos 1 with partIdx 2
                // gives 1 + 6 = 7.
                int spriteIdx = c.anim.eyePos + partIdx * 3;
                XTexture tTex = Textures.tex[SkinCatalog.skin[c.equipment.skinIdx].eyeTextureIdx[c.equipment.skinClass]];
                if (tTex.IsLoaded()) {
                    // An eye colour outside the EyeCatalog range skips both the eye and its blink
                    // overlay.
                    if (c.equipment.eyeColor > -1 && c.equipment.eyeColor < player.EyeCatalog.eyeColor.Length) {
                        var texture = tTex.texture;
                        Rectangle srect = tTex.GetSpriteRect(spriteIdx);
                        Vector2 origin = tTex.GetSpriteOrigin(spriteIdx);
                        origin.X -= srect.X;
                        origin.Y -= srect.Y;
                        if (!flip)
                            origin.X = srect.Width - origin.X;

                        // Eyes are tinted with the catalog colour, not with the color argument
                        // that the mouth and blink use.
                        Color eyeColor = player.EyeCatalog.eyeColor[c.equipment.eyeColor].color;
                        SpriteTools.sprite.Draw(texture, location,
                            srect, eyeColor, rotation, origin, scaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                        #region Blink
                        // While blinkFrame is below 0.15 an eyelid overlay is drawn over the eye:
                        // frame 1 between 0.05 and 0.1, frame 0 otherwise. For example, partIdx 3
                        // at 0.07 gives 24 + 1 + 6 = 31.
                        if (c.anim.blinkFrame < 0.15f && partIdx < 5) {
                            int blinkPos = 0;
                            if (c.anim.blinkFrame >= 0.05f && c.anim.blinkFrame <= 0.1f) {
                                blinkPos = 1;
                            }
                            // Blink frames start at 24 with two frames per eye piece.
                            spriteIdx = 24 + blinkPos + (partIdx) * 2;
                            srect = tTex.GetSpriteRect(spriteIdx);
                            origin = tTex.GetSpriteOrigin(spriteIdx);
                            origin.X -= srect.X;
                            origin.Y -= srect.Y;
                            if (!flip)
                                origin.X = srect.Width - origin.X;

                            SpriteTools.sprite.Draw(texture, location,
                                srect, color, rotation, origin, scaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                        }
                        #endregion
                    }

                }
            }
            // Eyebrows are drawn only for skins that enable them, from one shared eyebrow sheet.
            if (partIdx < 5 && SkinCatalog.skin[c.equipment.skinIdx].eyebrows) {
                if (HairCatalog.eyebrowTexIdx != -1) {
                    XTexture tTex = Textures.tex[HairCatalog.eyebrowTexIdx];
                    if (tTex != null && tTex.IsLoaded()) {
                        // The scan picks the first cell whose flags equal partIdx, so the cell
                        // flags act as the part tag.
                        int maxCells = tTex.GetCellCount();
                        for (int i = 0; i < maxCells; i++) {
                            // A null cell marks the end of the used cells and stops the scan.
                            if (tTex.GetCell(i) == null)
                                break;
                            if (tTex.GetCell(i).flags == partIdx) {
                                var srect = tTex.GetSpriteRect(i);
                                Vector2 origin = tTex.GetSpriteOrigin(i);
                                origin.X -= srect.X;
                                origin.Y -= srect.Y;
                                if (!flip)
                                    origin.X = srect.Width - origin.X;
                                // The hair colour tints the eyebrow; an out-of-range hair colour
                                // leaves it undrawn.
                                if (c.equipment.hairColor > -1 && c.equipment.hairColor < HairCatalog.hairColor.Length) {
                                    Color hairColor = HairCatalog.hairColor[c.equipment.hairColor].color;
                                    SpriteTools.sprite.Draw(tTex.texture, location,
                                        srect, hairColor, rotation, origin, scaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                                }
                                tTex = null;
                                break;
                            }
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Builds cloth from the equipped armor's sheet (loot category 2). It finds the cells
        /// tagged by flag values and passes their indices to CharCapeVertexBufferDraw.DrawCloth,
        /// which does the actual cloth drawing.
        /// </summary>
        public void DrawCape(float alpha, float gore, bool tint, bool fore, bool foreOnly, bool surcoat) {
            // A value of -1 means no cell was found with that tag.
            int clothV1 = -1, clothV2 = -1;
            int clothV1G = -1, clothV2G = -1, surV1 = -1, surV2 = -1;

            XTexture drawTex = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx];
            if (drawTex.IsLoaded()) {
                int maxCells = drawTex.GetCellCount();
                // Every cell is checked, so if two cells share a tag, the later one wins.
                for (int i = 0; i < maxCells; i++) {
                    if (drawTex.GetCell(i) == null)
                        break;
                    switch (drawTex.GetCell(i).flags) {
                        case 63: clothV1 = i; break;
                        case 59: clothV2 = i; break;
                        case 60: clothV1G = i; break;
                        case 61: clothV2G = i; break;
                        case 62: surV2 = i; break;
                        case 64: surV1 = i; break;
                    }
                }
                // With a surcoat, the surcoat cell replaces the second cloth cell, and the gore
                // cells and the second surcoat cell are passed as -1.
                if (surcoat && surV1 > -1) {
                    clothV2 = surV1;
                    clothV1G = -1;
                    clothV2G = -1;
                    surV2 = -1;
                }

                // Cloth is drawn only when both base cloth cells exist.
                if (clothV1 > -1 && clothV2 > -1) {
                    CharCapeVertexBufferDraw.DrawCloth(c, drawTex, drawTex.GetCell(clothV1), drawTex.GetCell(clothV2), clothV1G, clothV2G, surV2, gore, tint, fore, foreOnly);
                }
            }
        }
        /// <summary>
        /// Works out which offhand item (loot category 1) to show and draws its sprite cell 1. It
        /// draws only when the current loadout is two-handed or the caller passes needsFrontShield.
        /// </summary>
        internal void DrawFrontShield(bool needsFrontShield, float rotation, int partIdx, bool flip, Vector2 location, Color color, Vector2 scaling) {
            int offCatalogIdx = -1;
            if (c.equipment.HasSwordShieldLoadout()) {
                // Takes the current loadout's offhand slot when it holds a catalog index from 0 to
                // 127 in a category other than 4.
                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category != 4)
                    offCatalogIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
                else if (c.update.offhandTorchCatalogIdx > -1) {
                    var player = c.GetPlayer();
                    // Otherwise it uses the torch's inventory slot, but only for a player
                    // character whose item there has category 1.
                    if (player != null && player.playerInv.inventory[c.update.offhandTorchCatalogIdx].category == 1)
                        offCatalogIdx = player.playerInv.inventory[c.update.offhandTorchCatalogIdx].catalogIdx;
                }
            }
            // If the current loadout's offhand entry is of item type 4, the result is cleared,
            // even when it came from the torch path.
            if (offCatalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length) {
                if (LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
                    offCatalogIdx = -1;
            }
            //Off loadout
            if (offCatalogIdx == -1 && c.equipment.HasSwordShieldLoadout(1 - c.equipment.loadoutIdx)) {
                // Falls back to the other loadout; 1 - loadoutIdx flips between loadouts 0 and 1.
                if (c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].category != 4)
                    offCatalogIdx = c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx;
            }
            // Keeps the index inside the category 1 table before it is used to look up an entry.
            if (offCatalogIdx > -1 && (c.equipment.twoHanded[c.equipment.loadoutIdx] || needsFrontShield)
                 && offCatalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length) {
                if (LootEdit.loot.LootCatalog.category[1].loot[offCatalogIdx].type != 4)  //Dont draw shield if its a torch
                {
                    var tTex = Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[offCatalogIdx].texIdx];
                    if (tTex.IsLoaded()) {
                        Rectangle srect = tTex.GetSpriteRect(1);
                        Vector2 origin = tTex.GetSpriteOrigin(1);
                        origin.X -= srect.X;
                        origin.Y -= srect.Y;

                        // Fixed pivot shift for this cell. partIdx 17 then tilts the item 0.3
                        // radians in the facing direction and raises the pivot by 20.
                        origin += new Vector2(40, 40);
                        float useRotation = rotation;
                        if (partIdx == 17) {
                            useRotation += (flip ? -1f : 1f) * 0.3f;
                            origin.Y -= 20;
                        }
                        // Here the origin is mirrored when flipped, to match FlipHorizontally
                        // being applied when flipped; the face pieces use the opposite pairing.
                        if (flip)
                            origin.X = srect.Width - origin.X;

                        SpriteTools.sprite.Draw(tTex.texture, location,
                        srect, color, useRotation, origin, scaling, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                    }
                }
            }
        }
        /// <summary>
        /// Shows the selected consumable in hand for arm parts 12 to 17. It runs only when no
        /// consumableIdx is passed, use row 0 is selected and the selected consumable's catalog
        /// index lies inside loot category 4.
        /// </summary>
        internal void DrawConsumable(int partIdx, int consumableIdx, bool flip, Vector2 location, Vector2 scaling, float rotation, float b, float alpha) {
            if (partIdx >= 12 && partIdx < 18 && consumableIdx < 0 && c.equipment.selectedUseRow == 0 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx < LootEdit.loot.LootCatalog.category[4].loot.Length) {
                float posOffset = 0;
                // Paired parts share a slide distance along the arm: 12 and 13 use -23, 14 and 15
                // use -10, 16 and 17 use 15.
                switch (partIdx) {
                    case 12:
                    case 13: posOffset = -23; break;
                    case 14:
                    case 15: posOffset = -10; break;
                    case 16:
                    case 17: posOffset = 15; break;
                }
                if (flip)
                    posOffset = -posOffset;
                // Slides the item along the rotated arm; for example, partIdx 16, unflipped, at
                // rotation 0 with scaling.X 1 sits 15 pixels toward +X.
                var itemLoc = location + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * posOffset * scaling.X;
                int img = LootEdit.loot.LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx].img;
                // Atlas lookup for 128-pixel cells, 16 per row, in pages of 512 images placed 2048
                // pixels apart. For example, img 530 gives x = 2*128 + 2048 = 2304 and y = 1*128 =
                // 128. The item is greyed by b, drawn at half alpha and scaled to 0.45.
                SpriteTools.sprite.Draw(InterfaceRender.itemsTex, itemLoc,
                    new Rectangle(img % 512 % 16 * 128 + (img / 512) * (128 * 16), (img % 512 / 16) * 128, 128, 128), new Color(b, b, b, alpha * 0.5f),
                    rotation, new Vector2(64, 64), scaling * 0.45f, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
            }
        }
        /// <summary>
        /// Draws the mainhand weapon stowed on the back, for the weapon types listed below. It
        /// rotates the weapon a quarter turn, applies a pivot shift per type, crops the blade at
        /// the ground line and wraps the draw in weapon gore effects. For player characters it then
        /// places the weapon charm.
        /// </summary>
        internal void DrawBackWeap(float rotation, bool flip, int partIdx, Vector2 location, Vector2 scaling, float weaponGore, float weaponElem, bool dyingBossMode,
             float gore, MonsterEdit.monsters.MonsterDef mDef, Vector2 loc, Color color, int weaponElemType, float scale) {
            // The mainhand catalog index must lie inside loot category 0 before it is used to look
            // up an entry.
            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length) {
                int wType = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type;
                switch (wType) {
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 10:
                    case 12:
                    case 13:
                    case 17: {
                            var tTex = Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].texIdx];
                            if (tTex.IsLoaded()) {
                                Rectangle srect = tTex.GetSpriteRect(1);
                                Vector2 origin = tTex.GetSpriteOrigin(1);
                                origin.X -= srect.X;
                                origin.Y -= srect.Y;

                                // Keeps the unshifted origin so the total pivot shift can be
                                // measured later for the charm anchor.
                                Vector2 pOrigin = origin;
                                origin += new Vector2(-38, -22);
                                // A quarter turn whose direction depends on facing.
                                float useRotation = rotation + (float)((Math.PI / 2) * (flip ? -1f : 1));
                                bool originalFlip = false;
                                switch (wType) {
                                    case 4:
                                    case 5:
                                    case 10:
                                    case 13:
                                        origin.X -= 25;
                                        origin.Y += 16;
                                        break;
                                    case 6:
                                    case 17:
                                        origin.X -= 100;
                                        origin.Y += 46;
                                        // Types 6 and 17 also get a half turn, and originalFlip
                                        // records this reversed orientation for the ground
                                        // cropping below.
                                        useRotation += (float)((Math.PI) * (flip ? -1f : 1));
                                        originalFlip = true;
                                        break;
                                    case 7:
                                        origin.X -= 25;
                                        break;
                                    case 12:
                                        origin.X -= 10;
                                        break;
                                }
                                //If holding offhand arm away, move wand acordingly
                                if (partIdx == 13) {
                                    useRotation += (flip ? -1f : 1f) * 0.3f;
                                    origin.Y -= 20;
                                }
                                //If holding mainhand arm close, move wand acordingly
                                if (partIdx == 15) {
                                    useRotation += (flip ? -1f : 1f) * 0.3f;
                                }

                                Vector2 origminal = origin;
                                bool allowSpecial = true;
                                // Only state 0 crops against the ground. Ledge and ladder
                                // animations neither crop nor allow the charm special.
                                if (c.state == 0) {
                                    switch (c.anim.animName) {
                                        case "mledge":
                                        case "mledgeup":
                                        case "ladderupon":
                                        case "ledgeup":
                                        case "ledge":
                                        case "lledge":
                                            allowSpecial = false; break;
                                        default:
                                            // Estimates the screen Y of the blade tip: the pivot Y
                                            // plus the sine of the angle times the length beyond
                                            // the pivot, scaled.
                                            float checkYPost = location.Y + ((float)Math.Sin(useRotation * (flip ? -1 : 1) * (originalFlip ? -1 : 1))) * (srect.Width - origin.X) * (scaling.X);
                                            //checks the weapon against the base ground
                                            if (checkYPost > loc.Y) {
                                                if (!originalFlip) {
                                                    // Crops the blade so it stops at the ground. For
                                                    // example, with origin.X 50, width 250, location.Y
                                                    // 100, ground 150 and tip 200, the fraction is 0.5
                                                    // and the width becomes 50 + 200*0.5 = 150.
                                                    srect.Width = (int)(origin.X + ((srect.Width - origin.X) * ((loc.Y - location.Y) / (checkYPost - location.Y))));
                                                } else {
                                                    // When reversed, the blade extends toward the cell's
                                                    // left edge. So the left part is trimmed instead,
                                                    // and srect.X and origin.X shift by the same amount
                                                    // to keep the pivot on the same pixel.
                                                    var sox = origin.X - origin.X * ((loc.Y - location.Y) / (checkYPost - location.Y));
                                                    srect.X += (int)sox;
                                                    srect.Width -= (int)sox;
                                                    origin.X -= sox;
                                                }
                                            }
                                            break;
                                    }
                                }
                                // Mirroring after cropping uses the cropped width.
                                if (flip)
                                    origin.X = srect.Width - origin.X;

                                // StartWeaponGore before the draw and RestartEffect after it
                                // bracket only this sprite with the gore and element effect. A
                                // dying boss passes its dying frame, and everything else passes
                                // -1.
                                if (weaponGore > 0 || weaponElem > 0)
                                    CharEffects.StartWeaponGore((weaponGore > 1 ? 1 : weaponGore), weaponElem, weaponElemType, tTex.GetSpriteOrigin(1), wType, 1, tTex.texture);
                                SpriteTools.sprite.Draw(tTex.texture, location,
                                    srect, color, useRotation, origin, scaling, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                                if (weaponGore > 0 || weaponElem > 0)
                                    c.draw.charDraweffects.RestartEffect(c.boss && dyingBossMode ? c.dyingFrame : -1, gore, mDef);

                                // Only player characters get a charm on the back weapon.
                                if (c.playerIdx > -1) {
                                    Vector2 charmLocation = location;
                                    // Half the pivot shift, times scale, is rotated into screen
                                    // space so the charm anchor follows the shifted pivot.
                                    Vector2 aOffset = (origminal - pOrigin) * scale * 0.5f;
                                    charmLocation += new Vector2((float)Math.Cos(useRotation), (float)Math.Sin(useRotation)) * (aOffset.X) * (!flip ? -1 : 1)
                                    + new Vector2((float)Math.Cos(useRotation + MathHelper.PiOver2), (float)Math.Sin(useRotation + MathHelper.PiOver2)) * -aOffset.Y;
                                    
                                    int weaponSpecial = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special;
                                    int weaponFlags = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].flags;
                                    
                                    // Passes weapon part index 1, undoes the 0.5 and scale factors
                                    // in the part scaling, and gives allowSpecial as the backWeap
                                    // flag.
                                    CheckWeaponCharm(wType, 1, weaponSpecial, weaponFlags, scale, useRotation, charmLocation, !flip, 1f, scaling / 0.5f / scale, allowSpecial);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Resolves the offhand item like DrawFrontShield, except that the other-loadout fallback
        /// requires category 1. It draws the item's sprite cell 2 with its own pivot shift, and
        /// only when the current loadout is two-handed or the caller passes needsBackShield.
        /// </summary>
        internal void DrawBackShield(bool needsBackShield, float rotation, bool flip, Vector2 location, Color color, Vector2 scaling, int partIdx) {
            int offCatalogIdx = -1;
            if (c.equipment.HasSwordShieldLoadout()) {
                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category != 4)
                    offCatalogIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
                else if (c.update.offhandTorchCatalogIdx > -1) {
                    var player = c.GetPlayer();
                    if (player != null && player.playerInv.inventory[c.update.offhandTorchCatalogIdx].category == 1)
                        offCatalogIdx = player.playerInv.inventory[c.update.offhandTorchCatalogIdx].catalogIdx;
                }
            }
            if (offCatalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length) {
                if (LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
                    offCatalogIdx = -1;
            }
            //Show Off loadout
            if (offCatalogIdx == -1 && c.equipment.HasSwordShieldLoadout(1 - c.equipment.loadoutIdx)) {
                if (c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].category == 1)
                    offCatalogIdx = c.equipment.loadout[1 - c.equipment.loadoutIdx, 1].catalogIdx;
            }
            if (offCatalogIdx > -1 && offCatalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length && (c.equipment.twoHanded[c.equipment.loadoutIdx]
                || needsBackShield) && LootEdit.loot.LootCatalog.category[1].loot[offCatalogIdx].type != 4) {
                var tTex = Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[offCatalogIdx].texIdx];
                if (tTex.IsLoaded()) {
                    Rectangle srect = tTex.GetSpriteRect(2);
                    Vector2 origin = tTex.GetSpriteOrigin(2);
                    origin.X -= srect.X;
                    origin.Y -= srect.Y;

                    // Fixed pivot shift for the back view; item type 0 shifts a further 15 left.
                    origin += new Vector2(28, 35);
                    float useRotation = rotation;
                    if (LootEdit.loot.LootCatalog.category[1].loot[offCatalogIdx].type == 0)
                        origin.X -= 15;
                    //If holding offhand arm away, move wand acordingly
                    if (partIdx == 13) {
                        // Parts 13 and 15 both tilt the item 0.3 radians in the facing direction
                        // and raise the pivot by 20.
                        useRotation += (flip ? -1f : 1f) * 0.3f;
                        origin.Y -= 20;
                    }
                    //If holding mainhand arm close, move wand acordingly
                    if (partIdx == 15) {
                        useRotation += (flip ? -1f : 1f) * 0.3f;
                        origin.Y -= 20;
                    }

                    if (flip)
                        origin.X = srect.Width - origin.X;

                    // Forces uniform scale. Vector2 is a value type, so only this method's copy
                    // changes.
                    scaling.Y = scaling.X;
                    SpriteTools.sprite.Draw(tTex.texture, location,
                        srect, color, useRotation, origin, scaling, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                }
            }
        }

        /// <summary>
        /// Steps the rope toward the current anchor. SetWeaponRopeVec must have run first, because
        /// weaponRope is null until then.
        /// </summary>
        internal void UpdateRope(float frameTime) {
            weaponRope.Update(weaponRopeVec, frameTime);
        }
        /// <summary>
        /// Draws a charm as three cells from the consumables sheet: the base at the anchor, a link
        /// stretched along rope segments 0 to 1, and a pendant at the link's end rotated along
        /// segments 1 to 2.
        /// </summary>
        internal void DrawCharm(Vector2 charmLocation, float rotation, LootEdit.LootDef charmDef, float scale, float alpha) {
            // With the collision debug view on, the rope itself is drawn too.
            if (DebugMgr.showCol)
                weaponRope.Draw();
            XTexture mTex = Textures.tex[LootEdit.loot.Consumables.consumableTexIdx];
            int charmGlow = -1;
            int drawCutiebotWearCell = -1;
            {
                // The glow is on during melee attack animations, but a charm with flags 13 glows
                // only at or below 25% of max HP. A charm with flags 16 glows all the time.
                bool drawVoidHeartCell = c.anim.IsAttackingMeleeAnim();
                if (charmDef.flags == 13) {
                    drawVoidHeartCell = c.hp <= c.stats.GetMaxHP() * 0.25f;
                }
                if (drawVoidHeartCell)
                    charmGlow = charmDef.flags;
                if (charmDef.flags == 16)
                    charmGlow = charmDef.flags;
            }
            // Rope positions and particle emission both happen only on frames flagged by
            // c.draw.updateCharm. Clearing the flag makes later draws reuse the cached positions.
            if (c.draw.updateCharm) {
                drawCutiebotWearCell = charmGlow;
                for (int i = 0; i < 5; i++)
                    charmVec[i] = weaponRope.GetSegLocation(i);
                c.draw.updateCharm = false;
            }
            int drawCharmCell = (int)charmDef.values[0]; //select charm sprite idx
            var mTexCellCount = mTex.GetCellCount();
            // Checks that the charm cell and the two cells after it all exist in the sheet.
            if (drawCharmCell < mTexCellCount - 2) {
                float diff = (charmVec[0] - (charmVec[1])).Length();
                float diff2 = (charmVec[1] - (charmVec[2])).Length();
                float scaleAmount = 1f;
                mTex.Draw(charmLocation, drawCharmCell, scale * new Vector2(1f, 1f) * 0.35f, rotation, 1f, 1f, 1f, alpha * 0.6f);

                // Points the link along the rope from segment 1 to segment 0, less a quarter turn
                // to line up with the sprite's axis.
                float cAngle = Trig.GetAngle(charmVec[1], charmVec[0]) - MathHelper.PiOver2;
                // A short first segment shortens the link; for example, a diff of 0.0165 gives a
                // scaleAmount of 0.5.
                if (diff < 0.033f) {
                    scaleAmount = diff / 0.033f;
                }
                mTex.Draw(charmLocation, drawCharmCell + 1, scale * new Vector2(1f, scaleAmount) * 0.4f, cAngle, 1, 1f, 1f, alpha * 0.8f);

                // The pendant sits 25 * scale * scaleAmount along the link's direction, so it
                // moves in when the link shortens.
                Vector2 tVec = charmLocation + (new Vector2((float)Math.Cos(cAngle + Math.PI / 2), (float)Math.Sin(cAngle + Math.PI / 2)) * 25 * scale * scaleAmount);
                if (drawCutiebotWearCell > -1) {
                    // Particles spawn at the world position of the link's midpoint.
                    Vector2 rLoc = MapEdit.ScrollManager.GetRealLoc((charmLocation + tVec) / 2, 1.0f);
                    CreateCharmParticles(drawCutiebotWearCell, rLoc);
                }

                // The pendant stretch has a cap but no floor; for example, diff2 0.07 gives 2,
                // which is capped to 1.5.
                scaleAmount = diff2 / 0.035f;
                if (scaleAmount > 1.5f)
                    scaleAmount = 1.5f;
                mTex.Draw(tVec, drawCharmCell + 2, scale * new Vector2(1f, scaleAmount) * 0.5f, Trig.GetAngle(charmVec[2], charmVec[1]) - MathHelper.PiOver2, 1f, 1f, 1f, alpha * 0.7f);
                {
                    if (charmGlow > -1)
                        DrawCharmGlow(tVec, charmLocation, charmGlow, scale);
                }
            }
        }
        /// <summary>
        /// Draws a tinted glow sprite (cell 0 of the particle sheet) at the link midpoint. Each
        /// case ends the current batch, draws in an additive batch (subtractive for 9) and then
        /// reopens an alpha batch. Callers must therefore be inside an alpha batch. Case 0 draws in
        /// the current batch.
        /// </summary>
        void DrawCharmGlow(Vector2 tVec, Vector2 charmLocation, int tGlow, float scale) {
            switch (tGlow) {
                case 16: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.95f, 0.8f, 0.2f);
                        // Case 16 also adds two glow lights of different sizes at the same point.
                        MapMgr.glowMgr.Add(1, ((tVec + charmLocation) / 2), 0.1f, 0.08f, 0.07f, scale * 2, 0);
                        MapMgr.glowMgr.Add(0, ((tVec + charmLocation) / 2), 1f, 1f, 1f, scale * 10, 0);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 17: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.9f, 0.9f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 8: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.95f, 0.8f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 5: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.7f, 0.95f, 1f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 13: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 0.25f, 0.25f, 0.3f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 9: {
                        SpriteTools.End();
                        SpriteTools.BeginSubtractive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.5f, 0.95f, 0.5f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 15: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 1f, 1f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 2: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.5f, 1f, 0.5f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 3: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.8f, 1f, 0.7f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 1: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 1f, 1f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 11: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 0f, 0f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 12: {
                        SpriteTools.End();
                        SpriteTools.BeginAdditive();
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 0.4f, 0.5f, 0.2f);
                        SpriteTools.End();
                        SpriteTools.BeginAlpha();
                        break;
                    }
                case 0: {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw((tVec + charmLocation) / 2, 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0, 0, 0.2f);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Emits particles for the charm's glow flag; flags 2, 3, 7 and any unlisted value emit
        /// nothing.
        /// </summary>
        void CreateCharmParticles(int tDraw, Vector2 rLoc) {
            int partIdx = -1;
            switch (tDraw) {
                case 4:
                    ParticleManager.AddAdditiveParticle(1, rLoc, Rand.GetRandomVec2(-10f, 10f, -100f, 0), Rand.GetRandomFloat(0.1f, 0.2f), 0, -1, c.ID);
                    ParticleManager.AddSubtractiveParticle(0, rLoc, Rand.GetRandomVec2(-10f, 10f, -100f, 0), Rand.GetRandomFloat(0.0f, 0.1f), 0, -1, c.ID);
                    break;
                case 5:
                    ParticleManager.AddAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 2, c.ID);
                    break;
                case 6:
                case 14:
                    ParticleManager.AddNormalParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 3, c.ID);
                    ParticleManager.AddBackSubtractiveParticle(45, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 3, c.ID);
                    break;
                case 1:
                    ParticleManager.AddNormalParticle(2, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.4f), 0, 3, c.ID);
                    break;
                case 9:
                    partIdx = ParticleManager.AddSubtractiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 6, c.ID);
                    // A negative return skips the size override; the returned index is used in
                    // particle list 3.
                    if (partIdx > -1)
                        ParticleManager.particleList[3].particle[partIdx].size = Rand.GetRandomFloat(0, 0.75f);
                    break;
                case 8:
                    partIdx = ParticleManager.AddAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 5, c.ID);
                    // Same pattern, with the indices used in lists 5 and 2 for the front and back
                    // additive particles.
                    if (partIdx > -1)
                        ParticleManager.particleList[5].particle[partIdx].size = Rand.GetRandomFloat(0, 1f);
                    partIdx = ParticleManager.AddBackAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0, 0.2f), 0, 5, c.ID);
                    if (partIdx > -1)
                        ParticleManager.particleList[2].particle[partIdx].size = Rand.GetRandomFloat(0, 1f);
                    break;
                case 2:
                case 3:
                case 7:
                    break;
            }
        }

        /// <summary>
        /// Places the charm from loadout slot 2, which needs category 3 and an index inside loot
        /// category 3. It decides by weapon type whether weapon part wIdx carries a charm, picks an
        /// offset for that part and scales it by weapon type. It then rotates the offset, sets the
        /// rope anchor and draws.
        /// </summary>
        internal void CheckWeaponCharm(int wType, int wIdx, int wSpecial, int wFlags, float scale, float rotation, Vector2 location, bool flip, float alpha, Vector2 partScaling, bool backWeap) {
            if (c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx < LootEdit.loot.LootCatalog.category[3].loot.Length && c.equipment.loadout[c.equipment.loadoutIdx, 2].category == 3) {
                var charmDef = LootEdit.loot.LootCatalog.category[3].loot[c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx];
                bool drawCharmOn = false;
                int drawDir = 0;
                bool allowSpecial = true;
                // Types 11 and 21 use parts 0 and 1 with direction 2. Type 19 uses parts 0 to 9,
                // and type 17 uses parts 0 to 12. Types 8 and 10 never carry a charm, and all
                // other types use parts 0 to 8.
                switch (wType) {
                    case 11:
                    case 21:
                        if (wIdx < 2) {
                            drawCharmOn = true;
                            drawDir = 2;
                        }
                        break;
                    case 19:
                        if (wIdx < 10) {
                            drawCharmOn = true;
                            drawDir = 1;
                        }
                        break;
                    case 17:
                        if (wIdx < 13) {
                            drawCharmOn = true;
                            drawDir = 1;
                        }
                        break;
                    case 8:
                    case 10:
                        break;
                    case 9:
                    case 18:
                    case 20:
                    default:
                        if (wIdx < 9) {
                            drawCharmOn = true;
                            drawDir = 1;
                        }
                        break;
                }

                if (drawCharmOn) {
                    Vector2 charmLocation = location;
                    if (drawDir > 0) {
                        Vector2 addOffset = new Vector2();
                        switch (drawDir) {
                            //up down
                            case 1:
                                // Base offset per weapon part; parts not listed keep a zero
                                // offset, so the charm stays on the part's location.
                                switch (wIdx) {
                                    case 0: 
                                    case 1: 
                                    case 9: 
                                    case 10: addOffset = new Vector2(155, 0); break;
                                    case 2: addOffset = new Vector2(110, -62); break;
                                    case 3:
                                    case 12: addOffset = new Vector2(0, -86); break;
                                    case 4: addOffset = new Vector2(-111, -63); break;
                                    case 5:
                                    case 11: addOffset = new Vector2(111, 62); break;
                                    case 6: addOffset = new Vector2(0, 86); break;
                                    case 7: addOffset = new Vector2(-111, 62); break;
                                    case 8: addOffset = new Vector2(-155, 0); break;
                                }
                                break;
                            //left right
                            case 2:
                            default: addOffset = new Vector2(155, 0); break;
                        }

                        // Brings the table to working scale, then applies the per-type multiplier.
                        // For example, type 6 with part 0 gives 155 * 0.1 * 1.15 = 17.825 along X.
                        addOffset *= 0.1f;
                        switch (wType) {
                            case 4:
                                if (wFlags == 10) { addOffset *= -7f; }
                                else if (wFlags == 11) { addOffset *= -5.5f; }
                                else { addOffset *= -8.5f; }
                                break;
                            case 6:
                               addOffset *= 1.15f;
                                break;
                            case 1:
                                addOffset *= 0.8f;
                                break;
                            case 20:
                                addOffset *= -0.75f;
                                break;
                            case 3:
                                if (wSpecial == 8) {
                                    addOffset *= -1.5f;
                                }
                                else if (wFlags == 10) { addOffset *= -1.5f; }
                                else { addOffset *= -3.75f; }
                                break;
                            case 2:
                                addOffset *= -3.75f;
                                break;
                            case 11:
                            case 21:
                                addOffset *= 0.8f;
                                break;
                            case 7:
                                addOffset *= 3.3f;
                                break;
                            case 12:
                                addOffset *= 3f;
                                break;
                            case 5:
                                addOffset *= 1.2f;
                                break;
                            case 13:
                                if (wFlags == 10) { addOffset *= -7f; }
                                else { addOffset *= 4.6f; }
                                break;
                            default: break;
                        }

                        // Applies the part and global scale and mirrors X when flipped. It then
                        // negates the whole offset and rotates it: X along the rotation, Y along
                        // the rotation minus a quarter turn.
                        addOffset *= partScaling * scale;
                        if (flip)
                            addOffset.X = -addOffset.X;
                        addOffset = -addOffset;
                        charmLocation = location + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * addOffset.X
                        + new Vector2((float)Math.Cos(rotation - MathHelper.PiOver2), (float)Math.Sin(rotation - MathHelper.PiOver2)) * addOffset.Y;
                    }

                    // The rope works in world coordinates, so the anchor is converted from screen
                    // space first.
                    Vector2 tVec = MapEdit.ScrollManager.GetRealLoc(charmLocation, 1.0f);
                    SetWeaponRopeVec(tVec);

                    // In state 0, when the anchor is below the character's location and backWeap
                    // is true, the charm is hidden, but the rope anchor is still updated.
                    bool reverseY = (c.state == 0 && tVec.Y > c.loc.Y);
                    if (!(reverseY && backWeap)) {
                        DrawCharm(charmLocation, rotation, charmDef, scale, alpha);
                    }
                }
            }
        }
    }
}
