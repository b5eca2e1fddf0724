/*
 * Draws the cosmetic layers attached to a Character: face sprites (mouth, eyes, blink lids,
 * eyebrows), the armor cape, front and back shields, a held consumable, the main weapon on the
 * back, and a weapon charm hanging from a rope. Each draw method reads the character's equipment,
 * animation state and global catalogs, picks a sprite cell, and turns that cell's origin into a
 * rect-relative pivot before calling the sprite batch. Charm drawing is chained: DrawBackWeap
 * works out a pivot point and calls CheckWeaponCharm, which moves the rope anchor through
 * SetWeaponRopeVec and then calls DrawCharm. DrawCharm re-reads rope segment positions only while
 * the character's updateCharm flag is set, and clears that flag. UpdateRope advances the rope, so
 * SetWeaponRopeVec must have run at least once before it is called.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.particles;
using ProjectTower.character.physics;
using ProjectTower.player;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.debug;
using MonsterEdit.monsters;
using SheetEdit.TextureSheet;
using MapEdit;

namespace ProjectTower.character
{
    public class CharDrawCosmetics
    {
        /// <summary>
        /// Owning character; every equipment, animation, state and hit-point read in this class
        /// goes through it.
        /// </summary>
        Character c;
        /// <summary>
        /// Rope that the charm hangs from; built on the first SetWeaponRopeVec call, stepped by
        /// UpdateRope, and sampled by DrawCharm for segment positions.
        /// </summary>
        public CharRope weaponRope;
        /// <summary>
        /// Current rope anchor, stored as the location returned by ScrollManager.GetRealLoc in
        /// CheckWeaponCharm and passed to the rope on each UpdateRope.
        /// </summary>
        public Vector2 weaponRopeVec;
        /// <summary>
        /// Cached positions of rope segments 0 to 4, refreshed only on frames where updateCharm is
        /// set, so the charm keeps its last shape in between; DrawCharm reads indices 0 to 2.
        /// </summary>
        Vector2[] charmVec;

        public CharDrawCosmetics(Character c)
        {
            this.c = c;
            // Five slots match the copy loop in DrawCharm that fills segments 0 to 4.
            this.charmVec = new Vector2[5];         
        }

        /// <summary>
        /// Moves the anchor on every call but builds the rope only once; later calls only change
        /// weaponRopeVec, which UpdateRope hands to the rope.
        /// </summary>
        public void SetWeaponRopeVec(Vector2 v)
        {
            weaponRopeVec = v;
            // Building the rope once keeps its segment state between frames; a new CharRope on
            // each call would drop the motion the rope has built up.
            if (weaponRope == null)
                weaponRope = new CharRope(weaponRopeVec,1);
        }

        /// <summary>
        /// partIdx picks the face layer: values below 3 add a mouth piece, values below 5 add the
        /// eye, blink lid and eyebrow for that part, and 5 or above draws nothing. For all three,
        /// flip true draws unflipped and flip false draws mirrored.
        /// </summary>
        public void DrawEyesAndMouth(int partIdx, Vector2 location, bool flip, Color color, float rotation, Vector2 scaling)
        {
            if (partIdx < 3)
            {
                // Mouth cells come in groups of three per mouth frame, starting at cell 32; for
                // example mouth 2 with partIdx 1 gives 2*3 + 32 + 1 = 39.
                int drawMouth = c.anim.mouth * 3 + 32 + partIdx;
                // The skin entry and the skin class pick one texture, and that texture holds the
                // mouth, eye and blink cells alike.
                XTexture t = Textures.tex[ProjectTower.player.SkinCatalog.skin[c.equipment.skinIdx].eyeTextureIdx[c.equipment.skinClass]];
                if (t.IsLoaded())
                {
                    Texture2D p = t.texture;
                    Rectangle r = t.GetSpriteRect(drawMouth);
                    Vector2 center = t.GetSpriteOrigin(drawMouth);
                    center.X = center.X - r.X;
                    center.Y = center.Y - r.Y;
                    if (!flip) center.X = r.Width - center.X;
                    Vector2 trueScaling = scaling;
                    Vector2 pos = new Vector2();
                    // Per-part offset in sprite pixels. It is added to the pivot and also added
                    // back into the draw position, so at full scale the mouth lands where it would
                    // without the offset, and any mouthShape shrink pulls the sprite toward the
                    // shifted point.
                    switch (partIdx)
                    {
                        case 0:
                            pos = new Vector2(-2, 2);
                            break;
                        case 1:
                            pos = new Vector2(-10, 0);
                            break;
                        case 2:
                            pos = new Vector2(-22, 2);
                            break;
                    }
                    // Pivot is the cell origin plus the offset, made relative to the rect; when
                    // flip is false it is mirrored across the rect width because the sprite is
                    // drawn with FlipHorizontally.
                    center = t.GetSpriteOrigin(drawMouth) + pos;
                    center.X = center.X - r.X;
                    center.Y = center.Y - r.Y;
                    if (!flip) center.X = r.Width - center.X;
                    // Moves the draw point to the offset point, rotated into place. Example:
                    // partIdx 2, offset (-22, 2), flip true, rotation 0, scaling (1, 1) gives
                    // location + (-22, 2), and the unshifted cell origin still maps onto location.
                    Vector2 bVec = location
                                    + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * -pos.X * scaling.X * (flip ? -1 : 1)
                                    + new Vector2((float)Math.Cos(rotation + (float)Math.PI * 0.5f), (float)Math.Sin(rotation + (float)Math.PI * 0.5f)) * pos.Y * scaling.Y;


                    // mouthShape 1 halves both axes, 3 halves height, 4 takes three quarters of
                    // both, 2 sets the horizontal scale to a fixed 0.5 whatever scaling.X was, and
                    // 0 or any other value leaves the scaling unchanged.
                    switch (c.anim.mouthShape)
                    {
                        case 2:
                            trueScaling.X = 0.5f;
                            break;
                        case 3:
                            trueScaling.Y *= 0.5f;
                            break;
                        case 1:
                            trueScaling.X *= 0.5f; trueScaling.Y *= 0.5f;
                            break;
                        case 4:
                            trueScaling.X *= 0.75f; trueScaling.Y *= 0.75f;
                            break;
                        case 0:
                            break;
                    }
                    SpriteTools.sprite.Draw(p, bVec, r, color, rotation, center, trueScaling, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1.0f);
                }
            }

            // Eye cells sit three apart per part, offset by eyePos; for example eyePos 1 with
            // partIdx 2 gives cell 7.
            if (partIdx < 15 && partIdx < 5)
            {
                int eyeType = c.anim.eyePos + partIdx * 3;
                XTexture t = Textures.tex[ProjectTower.player.SkinCatalog.skin[c.equipment.skinIdx].eyeTextureIdx[c.equipment.skinClass]];
                if (t.IsLoaded())
                {
                    // An eye color index outside the EyeCatalog range skips both the eye and its
                    // blink lid.
                    if (c.equipment.eyeColor > -1 && c.equipment.eyeColor < EyeCatalog.eyeColor.Length)
                    {
                        Texture2D p = t.texture;
                        Rectangle r = t.GetSpriteRect(eyeType);
                        Vector2 center = t.GetSpriteOrigin(eyeType);
                        center.X = center.X - r.X;
                        center.Y = center.Y - r.Y;
                        if (!flip) center.X = r.Width - center.X;
                        // The eye is tinted with the catalog eye color rather than the passed
                        // color, while the blink lid below uses the passed color.
                        Color c2 = EyeCatalog.eyeColor[c.equipment.eyeColor].color;
                        SpriteTools.sprite.Draw(p, location, r, c2, rotation, center, scaling, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1.0f);

                        // The lid shows while blinkFrame is under 0.15; from 0.05 to 0.1 inclusive
                        // it uses the second lid cell. Lid cells sit two apart per part from 24,
                        // so partIdx 1 at blinkFrame 0.07 gives 24 + 1 + 2 = 27.
                        if (c.anim.blinkFrame < 0.15f && partIdx < 5)
                        {
                            int bFrame = 0;
                            if (c.anim.blinkFrame >= 0.05f && c.anim.blinkFrame <= 0.1f)
                                bFrame = 1;
                            bFrame = 24 + bFrame + partIdx * 2;
                            r = t.GetSpriteRect(bFrame);
                            center = t.GetSpriteOrigin(bFrame);
                            center.X = center.X - r.X;
                            center.Y = center.Y - r.Y;
                            if (!flip) center.X = r.Width - center.X;
                            SpriteTools.sprite.Draw(p, location, r, color, rotation, center, scaling, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1.0f);
                        }
                        
                    }
                }
            }

            // Eyebrows draw only when the skin allows them and the hair catalog has an eyebrow
            // texture index other than -1.
            if (partIdx < 5 && ProjectTower.player.SkinCatalog.skin[c.equipment.skinIdx].eyebrows)
            {
                if (ProjectTower.player.HairCatalog.eyebrowTexIdx != -1)
                {
                    XTexture t = Textures.tex[ProjectTower.player.HairCatalog.eyebrowTexIdx];
                    if (t != null && t.IsLoaded())
                    {
                        // Scans cells up to the first null one; the first cell whose flags equal
                        // partIdx is this part's eyebrow.
                        for (int s = t.GetCellCount(), i = 0; i < s; i++)
                        {
                            if (t.GetCell(i) == null)
                                break;
                            if (t.GetCell(i).flags == partIdx)
                            {
                                Rectangle r = t.GetSpriteRect(i);
                                Vector2 center = t.GetSpriteOrigin(i);
                                center.X = center.X - r.X;
                                center.Y = center.Y - r.Y;
                                if (!flip) center.X = r.Width - center.X;
                                // A hair color index out of range skips the draw, but the scan
                                // still stops at the matching cell.
                                if (c.equipment.hairColor > -1 && c.equipment.hairColor < ProjectTower.player.HairCatalog.hairColor.Length)
                                {
                                    Color c2 = ProjectTower.player.HairCatalog.hairColor[c.equipment.hairColor].color;
                                    SpriteTools.sprite.Draw(t.texture, location, r, c2, rotation, center, scaling, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1.0f);
                                }
                                t = null;
                                break;
                            }
                        }
                    }
                }
            }
        }

        #region Cape/Shield/Weapon Drawing
        /// <summary>
        /// Builds the cape from armor texture cells tagged by their flags: 63 top, 59 bottom, 60 to
        /// 62 the three fore pieces, 64 surcoat. The armor texture is looked up through loot
        /// category 2 by the armor's catalog index.
        /// </summary>
        public void DrawCape(float alpha, float gore, bool tint, bool fore, bool foreOnly, bool surcoat)
        {
            int topPart = -1, botPart = -1, surcoatPart = -1;
            int foreTop = -1, foreMidTop = -1, foreMidBot = -1;
            XTexture t = Textures.tex[LootEdit.loot.LootCatalog.category[2].loot[c.equipment.armor.catalogIdx].texIdx];
            if (t.IsLoaded())
            {
                // The scan stops at the first null cell, and a later cell with the same flag
                // overwrites an earlier one, so the last cell with each flag wins.
                for (int s = t.GetCellCount(), i = 0; i < s; i++)
                {
                    if (t.GetCell(i) == null)
                        break;
                    switch (t.GetCell(i).flags)
                    {
                        case 59:
                            botPart = i;
                            break;
                        case 63:
                            topPart = i;
                            break;
                        case 60:
                            foreTop = i;
                            break;
                        case 61:
                            foreMidTop = i;
                            break;
                        case 62:
                            foreMidBot = i;
                            break;
                        case 64:
                            surcoatPart = i;
                            break;

                    }
                }
                // In surcoat mode the surcoat cell replaces the bottom piece and the fore pieces
                // are dropped; an armor without a surcoat cell falls back to the normal cape.
                if (surcoat && surcoatPart > -1)
                {
                    botPart = surcoatPart;
                    foreTop = -1; foreMidTop = -1; foreMidBot = -1;
                }
                // The cloth is drawn only when both a top and a bottom cell were found; otherwise
                // nothing is drawn.
                if (botPart > -1 && topPart > -1)
                    CharCapeVertexBufferDraw.DrawCloth(c, t, t.GetCell(topPart), t.GetCell(botPart), foreTop, foreMidTop, foreMidBot, gore, tint, fore, foreOnly);
            }
        }

        /// <summary>
        /// Picks an offhand catalog index: first the current loadout's slot 1, then an offhand
        /// torch inventory item of category 1, then the other loadout's slot 1. The sprite is drawn
        /// only when the current loadout is two-handed or needsFrontShield is set, and flip true
        /// draws mirrored here, the reverse of the face sprites.
        /// </summary>
        internal void DrawFrontShield(bool needsFrontShield, float rotation, int partIdx, bool flip, Vector2 location, Color color, Vector2 scaling)
        {
            int weaponCatIdx = -1;
            // Slot 1 counts only with a sword-and-shield loadout, a catalog index from 0 to 127,
            // and a category other than 4.
            if (c.equipment.HasSwordShieldLoadout() && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128  && c.equipment.loadout[c.equipment.loadoutIdx, 1].category != 4)
                weaponCatIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
            else if (c.equipment.HasSwordShieldLoadout() && c.update.offhandTorchCatalogIdx > -1)
            {
                // GetPlayer can return null, in which case the torch path leaves the index at -1.
                ProjectTower.player.Player p = c.GetPlayer();
                if (p != null && p.playerInv.inventory[c.update.offhandTorchCatalogIdx].category == 1)
                    weaponCatIdx = p.playerInv.inventory[c.update.offhandTorchCatalogIdx].catalogIdx;
            }
            // When the current slot 1 item is type 4 in loot category 1, the index found so far is
            // cleared, even one taken from the torch path.
            if (weaponCatIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length && LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
                weaponCatIdx = -1;
            // When loadoutIdx is 0 or 1, 1 - loadoutIdx selects the other loadout, whose slot 1 is
            // used only if nothing was found so far.
            if(weaponCatIdx == -1 && c.equipment.HasSwordShieldLoadout((1-c.equipment.loadoutIdx))&& c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx > -1 && c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx < 128 && c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].category != 4)
                weaponCatIdx = c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx;
            if (weaponCatIdx > -1)
            {
                if (c.equipment.twoHanded[c.equipment.loadoutIdx] || needsFrontShield)
                {
                    if (weaponCatIdx < LootEdit.loot.LootCatalog.category[1].loot.Length)
                    {
                        // Type 4 items return without drawing.
                        if (LootEdit.loot.LootCatalog.category[1].loot[weaponCatIdx].type == 4) //bow
                            return;
                        XTexture t = Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[weaponCatIdx].texIdx];
                        if (t.IsLoaded())
                        {
                            // Cell 1 of the item texture is drawn; its pivot is made rect-relative
                            // and shifted by (40, 40) sprite pixels.
                            Rectangle r = t.GetSpriteRect(1);
                            Vector2 center = t.GetSpriteOrigin(1);
                            center.X = center.X - r.X;
                            center.Y = center.Y - r.Y;
                            center = center + new Vector2(40, 40);
                            float myRotation = rotation;
                            // Part 17 tilts the sprite 0.3 rad, with the sign following flip, and
                            // raises the pivot 20 pixels.
                            if(partIdx == 17)
                            {
                                myRotation += (flip ? -1.0f : 1.0f) * 0.3f;
                                center.Y = center.Y - 20;
                            }
                            // The pivot is mirrored when flip is true because flip true is drawn
                            // with FlipHorizontally here.
                            if (flip) center.X = r.Width - center.X;
                            SpriteTools.sprite.Draw(t.texture, location, r, color, myRotation, center, scaling, !flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Draws only for parts 12 to 17 when consumableIdx is negative, the selected use row is 0,
        /// and the selected consumable's catalog index is valid in loot category 4.
        /// </summary>
        internal void DrawConsumable(int partIdx, int consumableIdx, bool flip, Vector2 location, Vector2 scaling, float rotation, float b, float alpha)
        {
            if (partIdx >= 12 && partIdx < 18 && consumableIdx < 0 && c.equipment.selectedUseRow == 0 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx < LootEdit.loot.LootCatalog.category[4].loot.Length)
            {
                float locadjust = 0;
                // Offset along the rotated x axis: parts 12 and 13 use -23, 14 and 15 use -10, 16
                // and 17 use 15. It is negated when flipped and scaled by scaling.X, so part 14,
                // flipped, at scaling.X 0.5 moves +5 along the rotation direction.
                switch (partIdx)
                {
                    case 12:
                    case 13:
                        locadjust = -23;
                        break;
                    case 14:
                    case 15:
                        locadjust = -10;
                        break;
                    case 16:
                    case 17:
                        locadjust = 15;
                        break;
                }

                if (flip)
                    locadjust = -locadjust;

                Vector2 drawLoc = location
                                + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * (locadjust) * scaling.X;

                LootEdit.LootDef l = LootEdit.loot.LootCatalog.category[4].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx];
                int img = l.img;
                // The item atlas uses 128-pixel cells, 16 per row, with each block of 512 images
                // in its own 2048-pixel-wide column. For example img 530 gives block 1 (x + 2048),
                // then 18 within the block, so column 2 and row 1, and the rect is (2304, 128,
                // 128, 128). b tints RGB, alpha is halved, and the sprite is drawn at 0.45 scale
                // around its center.
                SpriteTools.sprite.Draw(InterfaceRender.itemsTex, drawLoc, new Rectangle((img % 512 % 16) * 128 + (img / 512) * 2048, (img % 512 / 16) * 128, 128, 128), new Color(b, b, b, alpha * 0.5f), rotation, new Vector2(64, 64), scaling * 0.45f, (flip) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Draws cell 1 of the main loadout slot 0 weapon for types 4, 5, 6, 7, 10, 12, 13 and 17,
        /// turned a quarter turn whose sign follows flip. In state 0 it may crop the sprite at
        /// loc.Y, and for player characters it then places the charm through CheckWeaponCharm.
        /// </summary>
        internal void DrawBackWeap(float rotation, bool flip, int partIdx, Vector2 location, Vector2 scaling, float weaponGore, float weaponElem, 
                        bool dyingBossMode, float gore, MonsterDef mDef, Vector2 loc, Color color, int weaponElemType, float scale)
        {
            if (c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx < LootEdit.loot.LootCatalog.category[0].loot.Length)
            {
                int type = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].type;
                switch (type)
                {
                    case 4://spear
                    case 5://polearm
                    case 6://scythe
                    case 7://scyther 
                    case 10://throwers
                    case 12://bows
                    case 13://crossbow
                    case 17://warscythe
                        XTexture t = Textures.tex[LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].texIdx];
                        if (t.IsLoaded())
                        {
                            Rectangle r = t.GetSpriteRect(1);
                            Vector2 center = t.GetSpriteOrigin(1);
                            center.X = center.X - r.X;
                            center.Y = center.Y - r.Y;
                            Vector2 c2 = center;
                            // Base pivot shift applied to every listed type before the per-type
                            // adjustments below.
                            center = center + new Vector2(-38, -22);
                            float wRotation = rotation + ((float)(Math.PI * 0.5f)) * (flip ? -1 : 1);
                            bool negate = false;
                            switch (type)
                            {
                                case 4:
                                case 5:
                                case 10:
                                case 13:
                                    center.X = center.X - 25;
                                    center.Y = center.Y + 16;
                                    break;
                                // Types 6 and 17 move the pivot further and add a half turn, so
                                // the sprite points the other way; negate records this for the
                                // crop math.
                                case 6:
                                case 17:
                                    center.X = center.X - 100;
                                    center.Y = center.Y + 46;
                                    wRotation += ((float)(Math.PI)) * (flip ? -1 : 1);
                                    negate = true;
                                    break;
                                case 7:
                                    center.X = center.X - 25;
                                    break;
                                case 12:
                                    center.X = center.X - 10;
                                    break;
                            }
                            // Part 13 tilts 0.3 rad and raises the pivot 20 pixels; part 15 only
                            // tilts.
                            if(partIdx == 13)
                            {
                                wRotation += (flip ? -1.0f : 1.0f) * 0.3f;
                                center.Y = center.Y - 20;
                            }
                            if (partIdx == 15)
                            {
                                wRotation += (flip ? -1.0f : 1.0f) * 0.3f;
                            }
                            // The pivot before cropping is kept so the charm position does not
                            // shift when the rect is trimmed.
                            Vector2 oCenter = center;
                            bool clip = true;
                            // In state 0, outside the listed ledge and ladder animations, the
                            // sprite's far end is projected vertically; if it lies below loc.Y,
                            // the rect is cut so the sprite stops at loc.Y.
                            if (c.state == 0)
                            {
                                float ySep = 0;
                                switch (c.anim.animName)
                                {
                                    case "mledge":
                                    case "mledgeup":
                                    case "ladderupon":
                                    case "ledgeup":
                                    case "ledge":
                                    case "lledge":
                                        clip = false;
                                        break;
                                    default:
                                        // Vertical position of the far edge: the pivot's height
                                        // plus the sine of the signed angle times the pixel
                                        // distance from pivot to rect edge, times scaling.X.
                                        ySep = location.Y + (float)Math.Sin(wRotation * ((flip) ? 1 : -1) * ((negate) ? -1 : 1)) * (r.Width - center.X) * scaling.X;
                                        break;
                                }
                                if (clip && ySep > loc.Y)
                                {
                                    if (negate)
                                    {
                                        // Reversed sprites are trimmed from the left. With
                                        // fraction f = (loc.Y - location.Y) / (ySep - location.Y),
                                        // sep = center.X * (1 - f); for center.X 100 and f 0.6,
                                        // sep is 40, so the rect starts 40 pixels later, is 40
                                        // narrower, and the pivot moves back 40 to stay on the
                                        // same texel.
                                        float sep = center.X - center.X * ((loc.Y - location.Y) / (ySep - location.Y));
                                        r.X = r.X + (int)sep;
                                        r.Width = r.Width - (int)sep;
                                        center.X = center.X - sep;
                                    }
                                    else
                                    {
                                        // Other sprites keep the pivot side and shorten the far
                                        // side by f; for center.X 50, width 250 and f 0.5, the
                                        // width becomes 50 + 200 * 0.5 = 150.
                                        r.Width = (int)(center.X + (r.Width - center.X) * ((loc.Y - location.Y) / (ySep - location.Y)));
                                    }

                                }
                            }
                            // Mirroring comes after the crop so the crop works in unflipped rect
                            // coordinates.
                            if (flip) center.X = r.Width - center.X;

                            // StartWeaponGore is called just before the draw and RestartEffect
                            // just after, so this pair wraps only this weapon's draw; gore is
                            // capped at 1 on the way in.
                            if (weaponGore > 0 || weaponElem > 0)
                                ProjectTower.director.CharEffects.StartWeaponGore(((weaponGore > 1) ? 1 : weaponGore), weaponElem, weaponElemType, t.GetSpriteOrigin(1), type, 1, t.texture);

                            SpriteTools.sprite.Draw(t.texture, location, r, color, wRotation,
                                center, scaling, !flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);

                            if (weaponGore > 0 || weaponElem > 0)
                                c.draw.charDraweffects.RestartEffect((c.boss) && dyingBossMode ? c.dyingFrame : -1, gore, mDef);

                            // The charm is placed only when playerIdx is above -1.
                            if (c.playerIdx > -1)
                            {
                                Vector2 wCenter = location;

                                // The offset from the cell origin to the final pivot, scaled by
                                // scale * 0.5 and rotated by wRotation, turns the draw location
                                // into the point passed as the charm location.
                                Vector2 diffCenter = ((oCenter - c2) * scale * 0.5f);
                                wCenter += new Vector2((float)Math.Cos(wRotation), (float)Math.Sin(wRotation)) * diffCenter.X * ((!flip) ? -1 : 1)
                                           + new Vector2((float)Math.Cos(wRotation + Math.PI * 0.5f), (float)Math.Sin(wRotation + Math.PI * 0.5f)) * -diffCenter.Y;

                                int lSpec = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].special;
                                int lFlags = LootEdit.loot.LootCatalog.category[0].loot[c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx].flags;
                                // flip is passed negated because this method uses the opposite
                                // flip convention from the charm path; clip goes in as backWeap,
                                // so on ledge animations the charm is never hidden.
                                CheckWeaponCharm(type, 1, lSpec, lFlags, scale, wRotation, wCenter, !flip, 1, scaling / 0.5f/ scale, clip);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same offhand selection as DrawFrontShield, except that the other-loadout
        /// fallback requires category 1 rather than anything but 4. It draws cell 2 with a (28, 35)
        /// pivot shift, also bounds-checks the index against the catalog, and forces uniform scale.
        /// </summary>
        internal void DrawBackShield(bool needsBackShield, float rotation, bool flip, Vector2 location, Color color, Vector2 scaling, int partIdx)
        {
            int weaponCatIdx = -1;
            if (c.equipment.HasSwordShieldLoadout() && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].category != 4)
                weaponCatIdx = c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx;
            else if (c.equipment.HasSwordShieldLoadout() && c.update.offhandTorchCatalogIdx > -1)
            {
                ProjectTower.player.Player p = c.GetPlayer();
                if (p != null && p.playerInv.inventory[
                    c.update.offhandTorchCatalogIdx].category == 1)
                    weaponCatIdx = p.playerInv.inventory[c.update.offhandTorchCatalogIdx].catalogIdx;
            }
            if (weaponCatIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 128 && c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < LootEdit.loot.LootCatalog.category[1].loot.Length && LootEdit.loot.LootCatalog.category[1].loot[c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx].type == 4)
                weaponCatIdx = -1;
            if (weaponCatIdx == -1 && c.equipment.HasSwordShieldLoadout((1 - c.equipment.loadoutIdx)) && c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx > -1 && c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx < 128 && c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].category == 1)
                weaponCatIdx = c.equipment.loadout[(1 - c.equipment.loadoutIdx), 1].catalogIdx;
            if (weaponCatIdx > -1 && weaponCatIdx < LootEdit.loot.LootCatalog.category[1].loot.Length)
            {
                if (c.equipment.twoHanded[c.equipment.loadoutIdx] || needsBackShield)
                {
                    if (LootEdit.loot.LootCatalog.category[1].loot[weaponCatIdx].type == 4) //bow
                        return;
                    XTexture t = Textures.tex[LootEdit.loot.LootCatalog.category[1].loot[weaponCatIdx].texIdx];
                    if (t.IsLoaded())
                    {
                        Rectangle r = t.GetSpriteRect(2);
                        Vector2 center = t.GetSpriteOrigin(2);
                        center.X = center.X - r.X;
                        center.Y = center.Y - r.Y;
                        center = center + new Vector2(28, 35);
                        float bRotation = rotation;
                        switch (LootEdit.loot.LootCatalog.category[1].loot[weaponCatIdx].type)
                        {
                            // Type 0 moves the pivot 15 pixels further left.
                            case 0://kite
                                center.X = center.X - 15;
                                break;
                        }
                        // Parts 13 and 15 each tilt 0.3 rad, with the sign following flip, and
                        // raise the pivot 20 pixels.
                        if (partIdx == 13)
                        {
                            bRotation += (flip ? -1.0f : 1.0f) * 0.3f;
                            center.Y = center.Y - 20;
                        }
                        if (partIdx == 15)
                        {
                            bRotation += (flip ? -1.0f : 1.0f) * 0.3f;
                            center.Y = center.Y - 20;
                        }
                        if (flip) center.X = r.Width - center.X;
                        // scaling is a by-value struct parameter, so forcing Y to equal X affects
                        // only this draw.
                        scaling.Y = scaling.X;
                        SpriteTools.sprite.Draw(t.texture, location, r, color, bRotation, center, scaling, !flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Needs weaponRope to exist, which only happens after SetWeaponRopeVec; the rope follows
        /// weaponRopeVec as last set by CheckWeaponCharm.
        /// </summary>
        internal void UpdateRope(float frameTime)
        {
            weaponRope.Update(weaponRopeVec, frameTime);
        }

        /// <summary>
        /// Draws a three-piece charm from cells imgLoc, imgLoc + 1 and imgLoc + 2 of the consumable
        /// texture, with the second and third pieces aimed along the cached rope segments.
        /// </summary>
        internal void DrawCharm(Vector2 charmLocation, float rotation, LootEdit.LootDef charmDef, float scale, float alpha)
        {
            // With debug collision display on, the rope itself is drawn too.
            if (DebugMgr.showCol)
                weaponRope.Draw();
            XTexture t = Textures.tex[LootEdit.loot.Consumables.consumableTexIdx];
            int tGlow = -1;
            int tDraw = -1;
            //Check conditions!
            bool glowCheck = c.anim.GetAttackingAnim();
            // Charms with flags 13 glow at or below a quarter of max hit points instead of while
            // attacking; for example, with max HP 200 the glow starts at 50. Flags 16 always set
            // tDraw.
            if (charmDef.flags == 13)
                glowCheck = c.hp <= c.stats.GetMaxHP() * 0.25f;
            if (glowCheck)
                tDraw = charmDef.flags;
            if (charmDef.flags == 16) //special
                tDraw = charmDef.flags;
            // tGlow is set only on frames where updateCharm is set, so particles spawn only on
            // those frames, while the glow sprite from tDraw can draw on every frame.
            if (c.draw.updateCharm)//Must have been updated
            {
                tGlow = tDraw;
                for (int i = 0; i < 5; i++)
                    charmVec[i] = weaponRope.GetSegLocation(i);
                c.draw.updateCharm = false;
            }

            int imgLoc = (int)charmDef.values[0];
            // The check keeps imgLoc + 2 inside the cell count, so all three pieces exist.
            if (imgLoc < t.GetCellCount() - 2)
            {
                Vector2 v3 = charmVec[0] - charmVec[1];
                float l1 = v3.Length();
                float l2 = (charmVec[1] - charmVec[2]).Length();
                float len2 = 1.0f;
                t.Draw(charmLocation, imgLoc, scale * new Vector2(1, 1) * 0.35f, rotation, 1, 1, 1, alpha * 0.6f);
                float angle = Trig.GetAngle(charmVec[1], charmVec[0]) - (float)(Math.PI * 0.5f);
                // A first segment shorter than 0.033 shortens the link proportionally, so l1 of
                // 0.0165 gives len2 0.5; longer segments keep it at 1.
                if (l1 < 0.033f)
                    len2 = l1 / 0.033f;
                t.Draw(charmLocation, imgLoc + 1, scale * new Vector2(1, len2) * 0.40f, angle, 1, 1, 1, alpha * 0.8f);
                // Adding a quarter turn back to angle undoes the quarter turn taken off it, so the
                // third piece sits 25 * scale * len2 away along the direction Trig.GetAngle
                // returned for segments 1 and 0.
                Vector2 consumableLoc = charmLocation + new Vector2((float)Math.Cos(angle + Math.PI * 0.5f), (float)Math.Sin(angle + Math.PI * 0.5f)) * 25 * scale * len2;
                if (tGlow > -1)
                {
                    // Particles spawn at the midpoint between the charm and the third piece,
                    // converted through ScrollManager.GetRealLoc.
                    Vector2 realLoc = ScrollManager.GetRealLoc((charmLocation + consumableLoc) * 0.5f, 1.0f);
                    CreateCharmParticles(tGlow, realLoc);
                }
                // The third piece stretches with the second segment: l2 / 0.035, capped at 1.5, so
                // l2 of 0.07 gives 2 and is capped to 1.5.
                len2 = l2 / 0.035f;
                if (len2 > 1.5f)
                    len2 = 1.5f;
                t.Draw(consumableLoc, imgLoc + 2, scale * new Vector2(1, len2) * 0.50f, Trig.GetAngle(charmVec[2], charmVec[1]) - (float)(Math.PI * 0.5f), 1, 1, 1, alpha * 0.7f);
                if (tDraw > -1)
                    DrawCharmGlow(consumableLoc, charmLocation, tDraw, scale);
            }

        }

        /// <summary>
        /// Picks a tinted glow from sprite cell 0 at the midpoint between the charm and its third
        /// piece. Most cases close the current batch, draw additively (case 9 subtractively), then
        /// reopen an alpha batch, so the caller must be inside a batch that this may end. Case 0
        /// draws in the current batch, and values not listed draw nothing.
        /// </summary>
        private void DrawCharmGlow(Vector2 tVec, Vector2 charmLocation, int tGlow, float scale)
        {
            switch (tGlow)
            {
                case 16://special, doom
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.95f, 0.8f, 0.2f);
                        // Case 16 also adds two entries to the map glow manager at the same
                        // midpoint, with radii of 2 and 10 times scale.
                        ProjectTower.map.MapMgr.glowMgr.Add(1, (tVec + charmLocation) / 2, 0.1f, 0.08f, 0.07f, scale * 2.0f);
                        ProjectTower.map.MapMgr.glowMgr.Add(0, (tVec + charmLocation) / 2, 1f, 1, 1, scale * 10.0f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 17://special, hex
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.9f, 0.9f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 8: //lightning
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.95f, 0.8f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 5: //poison
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.7f, 0.95f, 1f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 13: //blood
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 0.25f, 0.25f, 0.30f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 9: // anti*
                    SpriteTools.End();
                    SpriteTools.BeginSubtractive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.5f, 0.95f, 0.5f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 15: //amber
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1f, 1f, 1f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 2: //fire
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.5f, 1f, 0.5f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 3: //raikiri
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 0.8f, 1f, 0.7f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 1:
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 1, 1, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 11:
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0, 0, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 12:
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0.4f, 0.5f, 0.2f);
                    }
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 0:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(((tVec + charmLocation) / 2), 0, new Vector2(1, 1) * scale * 0.45f, 0, 1, 0, 0, 0.2f);
                    break;
            }
        }

        /// <summary>
        /// Spawns charm particles by type at rLoc, tagged with this character's ID. Types 2, 3, 7,
        /// 11, 12 and 0 spawn nothing, and neither does any value not listed.
        /// </summary>
        private void CreateCharmParticles(int tDraw, Vector2 rLoc)
        {
            int p = -1;
            switch (tDraw)
            {
                case 4:
                    ParticleManager.AddAdditiveParticle(1, rLoc, Rand.GetRandomVec2(-10, 10, -100, 0), Rand.GetRandomFloat(0.2f, 0.3f), charID: c.ID);
                    ParticleManager.AddSubtractiveParticle(0, rLoc, Rand.GetRandomVec2(-10, 10, -100, 0), Rand.GetRandomFloat(0f, 0.1f), 0, charID: c.ID);
                    break;
                case 5:
                    ParticleManager.AddAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 2, charID: c.ID);
                    break;
                case 6:
                case 14:
                    ParticleManager.AddNormalParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 3, charID: c.ID);
                    ParticleManager.AddBackSubtractiveParticle(45, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 3, charID: c.ID);
                    break;
                case 1:
                    ParticleManager.AddNormalParticle(2, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.4f), 0, cloudscene: 3, charID: c.ID);
                    break;
                case 9:
                    // Each add call returns a slot index, or -1 on failure; a valid index is used
                    // to give that particle in particleList[3] a random size.
                    p = ParticleManager.AddSubtractiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 6, charID: c.ID);
                    if(p > -1)
                        ParticleManager.particleList[3].particle[p].size = Rand.GetRandomFloat(0f, 0.75f);
                    break;
                case 8:
                    // Both added particles get random sizes, through particleList[5] and
                    // particleList[2] in turn, and each only when its index is not -1.
                    p = ParticleManager.AddAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 5, charID: c.ID);
                    if (p > -1)
                        ParticleManager.particleList[5].particle[p].size = Rand.GetRandomFloat(0f, 1.0f);
                    p = ParticleManager.AddBackAdditiveParticle(41, rLoc, new Vector2(), Rand.GetRandomFloat(0f, 0.2f), 0, cloudscene: 5, charID: c.ID);
                    if (p > -1)
                        ParticleManager.particleList[2].particle[p].size = Rand.GetRandomFloat(0f, 1.0f);
                    break;
                case 2:
                case 3:
                case 7:
                case 11:
                case 12:
                case 0:
                    break;
            }
        }

        /// <summary>
        /// Runs only when loadout slot 2 holds a valid category 3 item. wType and wIdx decide
        /// whether a charm is drawn: type 11 below wIdx 2 uses a fixed offset, types 19 (below 10),
        /// 17 (below 13) and all others (below 9) use the per-index table, and types 8 and 10 never
        /// draw one.
        /// </summary>
        internal void CheckWeaponCharm(int wType, int wIdx, int wSpecial, int wFlags, float scale, float rotation, Vector2 location, bool flip, float alpha, Vector2 partScaling, bool backWeap)
        {
            if (c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx > -1 && c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx < LootEdit.loot.LootCatalog.category[3].loot.Length && c.equipment.loadout[c.equipment.loadoutIdx, 2].category == 3)
            {
                LootEdit.LootDef charmDef = LootEdit.loot.LootCatalog.category[3].loot[c.equipment.loadout[c.equipment.loadoutIdx, 2].catalogIdx];
                bool checkCharmable = false;
                int charmIdx = 0;
                switch (wType)
                {
                    case 11:
                        if (wIdx < 2)
                        {
                            checkCharmable = true; charmIdx = 2;
                        }
                        break;
                    case 19:
                        if (wIdx < 10)
                        {
                            checkCharmable = true; charmIdx = 1;
                        }
                        break;
                    case 17:
                        if (wIdx < 13)
                        {
                            checkCharmable = true; charmIdx = 1;
                        }
                        break;
                    case 8:
                    case 10:
                        break;
                    default: //single wielded
                        if (wIdx < 9)
                        {
                            checkCharmable = true; charmIdx = 1;
                        }
                        break;
                }
                if (checkCharmable)
                {
                    Vector2 wCenter = location;

                    if (charmIdx > 0)
                    {
                        Vector2 wMod = new Vector2();
                        switch (charmIdx)
                        {
                            case 1:
                                // Offset table by wIdx, in tenths of final units; every wIdx that
                                // can reach this switch has an entry.
                                switch (wIdx)
                                {
                                    case 0:
                                    case 1:
                                    case 9:
                                    case 10:
                                        wMod = new Vector2(155, 0);
                                        break;
                                    case 2:
                                        wMod = new Vector2(110, -62);
                                        break;
                                    case 3:
                                    case 12:
                                        wMod = new Vector2(0, -86);
                                        break;
                                    case 4:
                                        wMod = new Vector2(-111, -63);
                                        break;
                                    case 5:
                                    case 11:
                                        wMod = new Vector2(111, 62);
                                        break;
                                    case 6:
                                        wMod = new Vector2(0, 86);
                                        break;
                                    case 7:
                                        wMod = new Vector2(-111, 62);
                                        break;
                                    case 8:
                                        wMod = new Vector2(-155, 0);
                                        break;
                                }
                                break;
                            case 2:
                                wMod = new Vector2(155, 0);
                                break;
                        }
                        // The offset is cut to a tenth and then given a per-type multiplier, where
                        // a negative factor moves the charm to the opposite end of the weapon.
                        wMod *= 0.1f;

                        switch (wType)
                        {
                            case 4:
                                if (wFlags == 10) //silverspear
                                    wMod *= -7;
                                else if (wFlags == 11) //glassspear
                                    wMod *= -5.5f;
                                else
                                    wMod *= -8.5f;
                                break;
                            case 6:
                                wMod *= 1.15f;
                                break;
                            case 1:
                                wMod *= 0.8f;
                                break;
                            case 20:
                                wMod *= -0.75f;
                                break;
                            case 3:
                                if (wSpecial == 8) //paint
                                    wMod *= -1.5f;
                                else if (wFlags == 10) //heavenly
                                    wMod *= -1.5f;
                                else
                                    wMod *= -3.75f;
                                break;
                            case 2:
                                wMod *= -3.75f;
                                break;
                            case 11:
                                wMod *= 0.8f;
                                break;
                            case 7:
                                wMod *= 3.3f;
                                break;
                            case 12:
                                wMod *= 3.0f;
                                break;
                            case 5:
                                wMod *= 1.2f;
                                break;
                            case 13:
                                if (wFlags == 10)
                                    wMod *= -7;
                                else
                                    wMod *= 4.6f;
                                break;
                        }
                        // Example: type 4 with plain flags and wIdx 1 gives (155, 0) * 0.1 * -8.5
                        // = (-131.75, 0); with partScaling (1, 1), scale 1 and no flip, the final
                        // negation makes it (131.75, 0), so the charm sits 131.75 along the
                        // rotation direction.
                        wMod *= partScaling * scale;
                        if (flip)
                            wMod.X = -wMod.X;
                        wMod = -wMod;
                        // X follows the rotation direction and Y follows the rotation minus a
                        // quarter turn.
                        wCenter = location
                                + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * wMod.X
                                + new Vector2((float)Math.Cos(rotation - Math.PI * 0.5f), (float)Math.Sin(rotation - Math.PI * 0.5f)) * wMod.Y;
                    }
                    Vector2 realLoc = ScrollManager.GetRealLoc(wCenter, 1.0f);
                    // The rope anchor moves on every call, including calls that then skip drawing
                    // the charm.
                    SetWeaponRopeVec(realLoc);
                    // In state 0, a charm on a back weapon whose anchor falls below the
                    // character's loc.Y is not drawn, but its rope stays anchored.
                    if (c.state == 0 && realLoc.Y > c.loc.Y)
                    {
                        if (backWeap)
                        {
                            return;
                        }

                    }
                    DrawCharm(wCenter, rotation, charmDef, scale, alpha);
                }
            }
        }

    }
}
