/*
 * Draws one player's heads-up display and the full-screen overlays around it, and eases the
 * animated values that display depends on. Update should run once per frame before Draw. It runs
 * timers down (quantity arrows, consumable fade and scroll, the co-op menu darkening) and eases
 * the HUD scale toward a target picked from screen width, co-op state and the HUD-size setting.
 * Draw reads those values and first handles new-game, end-game, cutscene, level-up and rune-get
 * states, several of which return early. It then lays out corner trim, status bars, pickups,
 * prompts, the weapon and consumable rows, sanctuary warnings, inventory, dialog and transitions.
 * Pickup and overlay drawing is handed to two helper objects made in the constructor, and
 * ScrollManager's scroll and zoom are swapped and then restored around the extra character draws.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.config;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.texturesheet;
using ProjectTower.debug;
using ProjectTower.sanctuary;
using ProjectTower.hud;
using ProjectTower.gamestate;
using LootEdit;
using LootEdit.loot;
using MapEdit;
using ProjectTower.audio;

namespace ProjectTower.player
{
    /// <summary>
    /// Nothing in this class raises consumableAlpha, consumableScroll or darkAlpha's target; Update
    /// only moves these values toward their rest points, and the draw methods read them in the same
    /// frame.
    /// </summary>
    public class PlayerDraw
    {
        // Smoothed start column for the consumable row
        float gStart;

        /// <summary>
        /// Player given to the constructor; the draw methods read its inventory, dialog, stats and
        /// frame counters, except DrawMods, which declares a local of the same name holding the
        /// main player.
        /// </summary>
        Player p;
        /// <summary>
        /// Eased HUD scale. It starts at 1, so the first frames animate from unscaled size toward
        /// the target Update computes, and Draw passes this field to the bars, rows, inventory and
        /// dialog.
        /// </summary>
        float scale = 1f;

        /// <summary>
        /// Draw clears this every frame and sets it only in non-split co-op while the player's dark
        /// menu is active; Update then fades darkAlpha toward 1 or 0, so the overlay trails the
        /// flag by a frame.
        /// </summary>
        public bool showDark;
        /// <summary>
        /// Kept within 0..1 by Update at 10 per second (0.1 s for a full fade); Draw shows the
        /// overlay while it is above zero, so the overlay keeps fading out after showDark is
        /// cleared.
        /// </summary>
        public float darkAlpha;
        /// <summary>
        /// Running average of the character's draw centre. Each Draw moves it halfway to
        /// c.draw.drawCenter after the co-op marker has used it, so the marker and the heads-up
        /// consumables follow the previous frame's smoothed position.
        /// </summary>
        Vector2 centerDraw;

        /// <summary>
        /// Set by InitUpgradeGlow to new InvLoot objects built from its arguments, so these fields
        /// never point at the caller's own item objects.
        /// </summary>
        public InvLoot prevLoot;
        public InvLoot nextLoot;
        /// <summary>
        /// Set to 6 by InitUpgradeGlow. Update passes frame time to the overlay helper only while
        /// this is positive and never lowers it itself, and Draw draws the upgrade glows under the
        /// same test.
        /// </summary>
        public float upgradeFrame;
        /// <summary>
        /// Compared with UPGRADE_BLACK and UPGRADE_ALCHEMY; in this class only the alchemy value
        /// changes behaviour, by playing a sound when the glow starts.
        /// </summary>
        public int upgradeType;

        public const int UPGRADE_BLACK = 0;
        public const int UPGRADE_ALCHEMY = 1;

        /// <summary>
        /// Two slots indexed by the argument to ClickQuantity. A click sets a slot to 0.25 and
        /// Update drains it at 3 per second, so each flash lasts about 0.25 / 3 ≈ 0.083 s.
        /// </summary>
        public float[] quantityArrowFrame = new float[2];

        /// <summary>
        /// Both helpers are built once from the same player and hold the pickup, level-up, rune,
        /// upgrade, zone and boat drawing that Draw delegates.
        /// </summary>
        PlayerDrawPickups playerDrawPickups;
        PlayerDrawOverlays playerDrawOverlays;

        /// <summary>
        /// Stores the player and builds the two helper drawers for it; no other state is set, so
        /// scale starts at 1 and every fade starts at zero.
        /// </summary>
        public PlayerDraw(Player player)
        {
            this.p = player;
            this.playerDrawPickups = new PlayerDrawPickups(player);
            this.playerDrawOverlays = new PlayerDrawOverlays(player);
        }

        /// <summary>
        /// Starts the upgrade glow: an optional particle at the NPC, new copies of the before and
        /// after items, a 6-unit timer and, for alchemy only, a sound. Any npcIdx below zero skips
        /// the particle.
        /// </summary>
        public void InitUpgradeGlow(int npcIdx, InvLoot prevLoot, InvLoot nextLoot, int type)
        {
            if (npcIdx > -1)
            {
                // npcIdx indexes CharMgr.character directly, so a value of zero or above must be a
                // valid character slot or the lookup throws.
                ParticleManager.AddBackAdditiveParticle(179, CharMgr.character[npcIdx].loc,
                    Vector2.Zero, 0f, 0f, -1, -1);
            }

            // New InvLoot objects are built from the arguments, so the glow shows the items as
            // they were at this call even if the caller reuses its objects.
            this.prevLoot = new InvLoot(prevLoot);
            this.nextLoot = new InvLoot(nextLoot);
            // Restarts the timer at 6 even if a glow is already running; the glows draw while this
            // stays above zero.
            upgradeFrame = 6f;
            upgradeType = type;

            if (upgradeType == UPGRADE_ALCHEMY)
            {
                Sound.PlaySnd("alchemy");
            }
        }

        /// <summary>
        /// Per-frame animation step. It picks a target HUD scale from screen width and co-op state
        /// and eases toward it, then moves the arrow, consumable and dark-overlay values toward
        /// their rest points using Game1.frameTime.
        /// </summary>
        public void Update()
        {
            // Every branch of the width chain below overwrites this, so the starting 1 never
            // reaches the easing step.
            float viewportAdjust = 1f;

            if (upgradeFrame > 0f)
            {
                // Only frame time is passed; the glow timer itself is not lowered anywhere in this
                // method.
                playerDrawOverlays.UpdateUpgradeGlow(Game1.frameTime);
            }

            for (int i = 0; i < quantityArrowFrame.Length; i++)
            {
                if (quantityArrowFrame[i] > 0f)
                {
                    // Drains at 3 per second and clamps at zero, so a 0.25 flash set by
                    // ClickQuantity ends after about a twelfth of a second.
                    quantityArrowFrame[i] -= Game1.frameTime * 3f;
                    if (quantityArrowFrame[i] < 0f)
                        quantityArrowFrame[i] = 0f;
                }
            }

            // Determine adjustment that takes split screen mode into account
            if (ScrollManager.totalScreenSize.X < 1600f)
            {
                // Widths below 1600 shrink the HUD: 0.75 with a co-op partner, 0.85 alone. For
                // example, a 1366-wide screen in co-op gets 0.75.
                if (GameStateManager.coopPlayerIdx > -1)
                    viewportAdjust = 0.75f;
                else
                    viewportAdjust = 0.85f;
            }
            else if (ScrollManager.totalScreenSize.X < 1920f)
            {
                // 1600 up to 1919 gives 0.85 in co-op and 0.9 alone. A width of exactly 1920 fails
                // both this test and the wider tests and falls to the final else.
                if (GameStateManager.coopPlayerIdx > -1)
                    viewportAdjust = 0.85f;
                else
                    viewportAdjust = 0.9f;
            }
            else if (ScrollManager.totalScreenSize.X > 2560f)
            {
                // Checked before the over-1920 branch so screens wider than 2560 get the larger
                // 1.7 or 2; a width of exactly 2560 goes to the next branch instead.
                if (GameStateManager.coopPlayerIdx > -1)
                    viewportAdjust = 1.7f;
                else
                    viewportAdjust = 2f;
            }
            else if (ScrollManager.totalScreenSize.X > 1920f)
            {
                // 1921 through 2560 gives 1.3 in co-op or 1.5 alone.
                if (GameStateManager.coopPlayerIdx > -1)
                    viewportAdjust = 1.3f;
                else
                    viewportAdjust = 1.5f;
            }
            else
            {
                // Exactly 1920 wide: 1.1, except in co-op while this player's dialog or inventory
                // is open, when it drops to 1 so the open menu is drawn unscaled.
                if (GameStateManager.coopPlayerIdx > -1)
                {
                    if (p.dialog.active || p.playerInv.active)
                        viewportAdjust = 1f;
                    else
                        viewportAdjust = 1.1f;
                }
                else
                    viewportAdjust = 1.1f;
            }

            // The HUD-size setting adds 10 percent per step, and only when there is no co-op
            // partner. For example, a setting of 2 on a 1920 screen gives 1.1 × 1.2 = 1.32.
            if (GameStateManager.coopPlayerIdx < 0)
            {
                // Apply user adjustment for single player
                viewportAdjust *= (1f + (float)ConfigMgr.hudSize * 0.1f);
            }

            // Exponential ease: each frame closes 15 × frameTime of the gap, about 25 percent at
            // frameTime 1/60, so 1 → 1.32 passes 1.08 and then 1.14. The clamp stops an overshoot
            // when a long frame makes 15 × frameTime exceed 1.
            if (scale < viewportAdjust)
            {
                scale += (viewportAdjust - scale) * Game1.frameTime * 15f;
                if (scale > viewportAdjust)
                    scale = viewportAdjust;
            }
            // Runs after the upward step; when that step has already landed on the target this
            // test is false, so scale is never pushed both ways in one frame.
            if (scale > viewportAdjust)
            {
                scale += (viewportAdjust - scale) * Game1.frameTime * 15f;
                if (scale < viewportAdjust)
                    scale = viewportAdjust;
            }

            // Drains 1 per second. Draws double this value and clamp it to 1, so the range above
            // 0.5 is a hold at full opacity and the last 0.5 is the visible fade.
            if (consumableAlpha > 0f)
            {
                consumableAlpha -= Game1.frameTime;

                // During the hold, any run, attack, strong, block or jump key, or an open
                // inventory, drops the value straight to 0.5. That ends the hold and starts the
                // half-second fade at once.
                if (consumableAlpha > 0.5f)
                {
                    Character c = CharMgr.GetPlayerCharacter(p);
                    if (c.keys.keyLeftRun || c.keys.keyRightRun || c.keys.keyAttack ||
                        c.keys.keyStrong || c.keys.keyBlock || c.keys.keyJump ||
                        p.playerInv.active)
                    {
                        consumableAlpha = 0.5f;
                    }
                }
            }
            // Slides back to zero at 20 per second from either side; a scroll of 1 settles in 0.05
            // s, and the clamps keep it from crossing zero.
            if (consumableScroll > 0f)
            {
                consumableScroll -= Game1.frameTime * 20f;
                if (consumableScroll < 0f)
                    consumableScroll = 0f;
            }
            if (consumableScroll < 0f)
            {
                consumableScroll += Game1.frameTime * 20f;
                if (consumableScroll > 0f)
                    consumableScroll = 0f;
            }

            // Fades in and out at 10 per second between 0 and 1, following showDark as Draw set it
            // on the previous frame.
            if (showDark)
            {
                if (darkAlpha < 1f)
                {
                    darkAlpha += Game1.frameTime * 10f;
                    if (darkAlpha > 1f)
                        darkAlpha = 1f;
                }
            }
            else if (darkAlpha > 0f)
            {
                darkAlpha -= Game1.frameTime * 10f;
                if (darkAlpha < 0f)
                    darkAlpha = 0f;
            }
        }

        /// <summary>
        /// Declared here but used by Update and DrawHeadsupConsumables above; nothing in this class
        /// raises either value, it only decays them.
        /// </summary>
        public float consumableAlpha;
        public float consumableScroll;

        /// <summary>
        /// Draws the selected consumable or incantation in a box under the character, with up to
        /// three filled neighbours arcing out on each side. Slots 0–5 are consumables and 6–11
        /// incantations (offset by 6), treated as one ring of 12. Nothing is drawn once
        /// consumableAlpha reaches zero.
        /// </summary>
        public void DrawHeadsupConsumables(Character c, float scale)
        {
            if (consumableAlpha <= 0f)
                return;

            // Count filled neighbours already drawn on each side. Empty slots are skipped without
            // counting, so the walk keeps going until three filled items per side are found.
            int totalLeft = 0;
            int totalRight = 0;
            int maxAmt = 3;

            // j is the step distance from the selection. The loop runs to 23 on a 12-slot ring, so
            // a side with few filled slots keeps wrapping while it looks for up to three.
            for (int j = 0, row = 12; j < (row * 2); j++)
            {
                // Draw main selected, also row 0 to the right because RTLT draw order
                int end = 2;
                int start = 0;
                // At j = 0 only zz = −1, the centre item, is drawn. Every later j draws zz = 0
                // (left) and zz = 1 (right) at distance j.
                if (j == 0)
                {
                    start = -1;
                    end = 0;
                }

                for (int zz = start; zz < end; zz++)
                {
                    if (zz == 0 && totalLeft >= maxAmt)
                        continue;
                    if (zz == 1 && totalRight >= maxAmt)
                        continue;

                    // Recomputed for every j and side, so each pass steps from the selection
                    // itself rather than from the previous pass's slot.
                    int row0Sel = c.equipment.selectedUseRow == 0 ? c.equipment.selConsumable : c.equipment.selIncantation + 6;

                    // Always increment for the selected one
                    if (zz > -1)
                    {
                        // Steps j times around the 12-slot ring: left adds 11 mod 12, which is one
                        // step back, and right adds 1. For example, selection 2 at j = 3 gives 11
                        // on the left and 5 on the right.
                        for (int i = 0; i < j; i++)
                        {
                            if (zz == 0)
                                row0Sel = (row0Sel + (row - 1)) % row;
                            else
                                row0Sel = (row0Sel + 1) % row;
                        }
                    }

                    try
                    {
                        LootDef ld2 = null;
                        // The ring index picks the equipment array and catalogue category: below 6
                        // it reads consumable[i] from category 4, otherwise incantation[i − 6]
                        // from category 5.
                        if (row0Sel < 6)
                        {
                            if (c.equipment.consumable[row0Sel].catalogIdx > -1)
                            {
                                ld2 = LootCatalog.category[4].loot[c.equipment.consumable[row0Sel].catalogIdx];
                            }
                        }
                        else
                        {
                            if (c.equipment.incantation[row0Sel - 6].catalogIdx > -1)
                            {
                                ld2 = LootCatalog.category[5].loot[c.equipment.incantation[row0Sel - 6].catalogIdx];
                            }
                        }
                        // Empty slots leave the loop here, before either side's counter is raised,
                        // so they take up no position in the arc.
                        if (ld2 == null)
                            continue;
                        // Tick total right after loot checks, for console filling item slots
                        if (zz > -1)
                        {
                            // Track individual col counts
                            if (zz == 0)
                                totalLeft++;
                            else
                                totalRight++;
                        }
                        // Uses the same ring index to pick the inventory entry whose count and
                        // image DrawItem shows.
                        InvLoot il = row0Sel < 6 ? p.playerInv.inventory[c.equipment.consumable[row0Sel].invIdx] :
                            p.playerInv.inventory[c.equipment.incantation[row0Sel - 6].invIdx];

                        // Start with loot location
                        float xO = 0f;
                        float width = 56f;
                        if (zz > -1)
                        {
                            // Position in slot units times 56: the first filled left item is at
                            // −56 and the second at −112. The centre stays at 0, and
                            // consumableScroll shifts every item together.
                            xO = zz == 0 ? totalLeft * -width : totalRight * width;
                        }
                        xO += width * consumableScroll;

                        // Distance from centre in slots drives two fades. alphaAdjust2 goes
                        // linearly from 1 at one slot to 0 at three, and alphaAdjust3 (size) from
                        // 1 at 1.5 slots to 0 at three. For example, at 2 slots alpha is 0.5 and
                        // size is about 0.67.
                        float absScrollPos = (xO < 0 ? -xO : xO) / width;
                        float alphaAdjust2 = 1f;

                        if (absScrollPos > 1f)
                            alphaAdjust2 = (3f - absScrollPos) / 2f;

                        float alphaAdjust3 = 1f;

                        if (absScrollPos > 1.5f)
                            alphaAdjust3 = (3f - absScrollPos) / 1.5f;

                        // Doubling makes consumableAlpha above 0.5 show at full opacity, which is
                        // the hold Update can cut short.
                        float finalAlpha = consumableAlpha * 2f;
                        if (finalAlpha > 1f)
                            finalAlpha = 1f;

                        // Contain draws to far left / far right edges of the box
                        if (alphaAdjust2 > 0f && alphaAdjust3 > 0f)
                        {
                            // The ring sits 50 world units below the smoothed character centre,
                            // scaled by the current depth so it tracks zoom.
                            Vector2 lootCenter = centerDraw + new Vector2(0f, 50f) * ScrollManager.cannedDepth[0];

                            int boxExt = 32;
                            // Draw for main selected
                            if (zz == -1)
                            {
                                // Only the centre gets a background box, drawn before the item so
                                // the item lands on top of it.
                                InterfaceRender.DrawRect(new Rectangle(
                                    (int)(lootCenter.X - boxExt * scale),
                                    (int)(lootCenter.Y - boxExt * scale),
                                    (int)(boxExt * 2 * scale),
                                    (int)(boxExt * 2 * scale)),
                                    finalAlpha,
                                    0);
                            }

                            // Adjust x offsets for side loot
                            float newX = (float)Math.Sin(xO / width * 0.5f) * 120f;
                            // With newX above, this places items on a shallow arc: angle = slots ×
                            // 0.5 rad. One slot gives x ≈ sin 0.5 × 120 ≈ 57.5 and y ≈ −2.4; three
                            // slots give x ≈ 119.7 and y ≈ −18.6, lifting the outer items.
                            float yOff = ((float)Math.Cos(xO / width * 0.5f) - 1f) * 20f;

                            // Size uses alphaAdjust3 and opacity uses alphaAdjust2, so outer items
                            // shrink and fade at different rates.
                            InterfaceRender.DrawItem(lootCenter + new Vector2(newX, yOff) * scale, il, alphaAdjust2 * finalAlpha,
                                0.5f * scale * alphaAdjust3,
                                p, c, false, il.count);

                            // Draw rectangle text box under main item to show name
                            if (zz == -1)
                            {
                                // Name box 200 × 32 (before scaling), centred under the item, at
                                // half the item's opacity.
                                InterfaceRender.DrawRect(new Rectangle(
                                    (int)(lootCenter.X - 25 * 4 * scale),
                                    (int)(lootCenter.Y + 30f * scale),
                                    (int)(25 * 8 * scale),
                                    (int)(32 * scale)),
                                    finalAlpha * 0.5f,
                                    4);
                                // Text alpha uses the raw consumableAlpha rather than the doubled
                                // value, so the name fades through the hold while the icons stay
                                // fully opaque.
                                hud.Text.DrawText(ld2.titleStr, lootCenter +
                                    new Vector2(0f, 43) * scale,
                                    new Color(1f, 1f, 1f, consumableAlpha),
                                    0.5f * scale, 1);

                                // Draw border box AFTER bg/text
                                InterfaceRender.DrawRect(new Rectangle(
                                    (int)(lootCenter.X - boxExt * scale),
                                    (int)(lootCenter.Y - boxExt * scale),
                                    (int)(boxExt * 2 * scale),
                                    (int)(boxExt * 2 * scale)),
                                    finalAlpha,
                                    1);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame HUD draw for this player. It exits early during new-game frames, the take-head
        /// animation, end-game characters, level-up or rune-get (unless DebugMgr.hudMode is set)
        /// and after an uber death. Otherwise it lays out the HUD within either the full screen or,
        /// in non-split co-op, a half-width area.
        /// </summary>
        public void Draw()
        {
            // While a new game is starting nothing is drawn, including the end-game overlays
            // below.
            if (GameStateManager.newGameFrame > 0f)
                return;

            Character c = CharMgr.GetPlayerCharacter(p);

            // End-game white fades are drawn before every other check, so they show even when the
            // rest of the HUD returns early.
            if (GameStateManager.endGameMusicFrame > 0f)
            {
                if (p.namelessEndFrame > 10f)
                {
                    // White fade from namelessEndFrame 10 up to 30: for example, 20 gives an alpha
                    // of 0.5.
                    float alpha = (p.namelessEndFrame - 10f) / 20f;

                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, 
                        (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),
                        new Color(1f, 1f, 1f, alpha));
                }
                // The second white fade applies only once namelessEndFrame is over; it ramps up
                // between endGameMusicFrame 30 and 40.
                if (p.namelessEndFrame <= 0f && 
                    GameStateManager.endGameMusicFrame > 30f)
                {
                    float alpha = (GameStateManager.endGameMusicFrame - 30f) / 10f;

                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0,
                        (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),
                        new Color(1f, 1f, 1f, alpha));
                }

                DrawEndGameMusic();
            }

            // During the take-head animation only the end-game overlays above are drawn.
            if (c.anim.animName == "takehead")
                return;


            // Becomes true only for the co-op player in non-split co-op; GetFlipAdjusted* calls
            // below use it to mirror positions.
            bool coopFlip = false;

            // Draw character who is off screen
            // Doing this in draw because it's very UI and CharacterDraw doesn't know about other players
            if (GameStateManager.coopPlayerIdx > -1 && c.dyingFrame <= 0f)
            {
                // The partner is the co-op player when this is the main player, and the main
                // player otherwise.
                Player oP = p.ID == GameStateManager.mainPlayerIdx ?
                        PlayerMgr.GetCoopPlayer() :
                        PlayerMgr.GetMainPlayer();
                Character oC = CharMgr.GetPlayerCharacter(oP);

                // Markers are hidden while either player has dialog or inventory open, so they
                // never cover a menu.
                if (!oP.dialog.active && !p.dialog.active &&
                    !oP.playerInv.active && !p.playerInv.active)
                {
                    // A 140 × scale margin: the character counts as off screen when its screen
                    // position enters that band on any edge, not only when it leaves the screen.
                    float bounds = 140f * scale;

                    Vector2 loc = ScrollManager.GetScreenLoc(c.loc);
                    bool offScreen = loc.X < bounds || loc.Y < bounds || loc.X > ScrollManager.screenSize.X - bounds || loc.Y > ScrollManager.screenSize.Y - bounds;

                    // The marker under or above the character is drawn only while the partner is
                    // alive.
                    if (oC.dyingFrame <= 0f)
                    {
                        // Marker sprite index 4 for the main player and 5 for the co-op player,
                        // read from a 13-wide grid of 64-pixel cells starting at x = 192; index 4
                        // gives the cell at (448, 0) and index 5 the cell at (512, 0).
                        int circleIdx = p.ID == GameStateManager.mainPlayerIdx ? 4 : 5;

                        Vector2 drawVec = centerDraw;
                        // On screen, the marker moves 90 world units up, scaled by depth, to sit
                        // above the head; off screen it stays at the centre point.
                        if (!offScreen)
                        {
                            drawVec.Y -= ScrollManager.cannedDepth[0] * 90f; // 90 world shift for "above head" draw of arrow
                        }
                        Rectangle r = new Rectangle(circleIdx % 13 * 64 + 192, circleIdx / 13 * 64, 64, 64);
                        SpriteTools.sprite.Draw(InterfaceRender.interfaceTex,
                            drawVec,
                            r,
                            new Color(1f, 1f, 1f, 0.5f),
                            0f, new Vector2(32f, 32f), scale, SpriteEffects.None, 1f);
                    }

                    // Off screen, the character is drawn again inside a bubble at the screen edge:
                    // its position is clamped into the margin, then the camera is temporarily
                    // replaced so the character renders at that clamped point.
                    if (offScreen)
                    {
                        offScreen = true;

                        // Clamps the true screen position into the band; for example, with scale 1
                        // a character at x = −300 is pulled to x = 140.
                        Vector2 otherLoc = loc;
                        if (otherLoc.X < bounds)
                            otherLoc.X = bounds;
                        if (otherLoc.Y < bounds)
                            otherLoc.Y = bounds;
                        if (otherLoc.X > ScrollManager.screenSize.X - bounds)
                            otherLoc.X = ScrollManager.screenSize.X - bounds;
                        if (otherLoc.Y > ScrollManager.screenSize.Y - bounds)
                            otherLoc.Y = ScrollManager.screenSize.Y - bounds;

                        SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, centerDraw,
                            new Rectangle(0, 1024, 128, 128),
                            new Color(1f, 1f, 1f, 0.5f),
                            0f, new Vector2(64f, 64f), scale, SpriteEffects.None, 1f);

                        // Camera state is saved here and restored below; without the restore and
                        // UpdateCannedValues, every later world draw this frame would use the
                        // bubble's zoom and scroll.
                        Vector2 lastDraw = ScrollManager.scroll;
                        float lastZ = ScrollManager.zoom;
                        // A fixed zoom of −16 for the bubble view, followed by recomputing the
                        // canned depth values that the scroll calculation divides by.
                        ScrollManager.zoom = -16f;
                        ScrollManager.UpdateCannedValues();

                        // Prepare new draw loc for character
                        otherLoc -= ScrollManager.screenSize / 2f;
                        // The clamped point's offset from screen centre is divided by the new
                        // depth to turn it into world units, then taken from the character's
                        // location so the redraw lands at that point.
                        ScrollManager.scroll = c.loc - otherLoc * (1f / ScrollManager.cannedDepth[0]);

                        // Draw character
                        c.draw.Draw(ScrollManager.GetScreenLoc(c.loc), ScrollManager.cannedDepth[0], false);

                        // Restores the saved camera before anything else is drawn.
                        ScrollManager.scroll = lastDraw;
                        ScrollManager.zoom = lastZ;

                        ScrollManager.UpdateCannedValues();
                    }
                }
            }

            // Averaged after the marker code, so markers this frame use last frame's value. A NaN,
            // such as from a bad draw centre, would stay in the average forever, so it is reset to
            // zero.
            centerDraw = (centerDraw + c.draw.drawCenter) / 2f;
            if (float.IsNaN(centerDraw.X))
                centerDraw = Vector2.Zero;

            // End-game characters get no HUD at all beyond what was drawn above.
            if (p.IsEndGameCharacter(c))
                return;

            // Prevent all UI drawing for cutscene not intended for player view
            if (p.levelupFrame > 0f)
            {
                // Level-up and rune-get overlays replace the HUD unless debug HUD mode is on, in
                // which case the HUD is drawn on top as well.
                playerDrawOverlays.DrawLevelup(c);

                if (!DebugMgr.hudMode)
                    return;
            }

            if (p.runeGetFrame > 0f)
            {
                playerDrawOverlays.DrawRuneGet(c);

                if (!DebugMgr.hudMode)
                    return;
            }

            // No draw UI after uber death of local player
            if (GameStateManager.uberDeadFrame > 0f)
                return;


            // o is the sprite origin offset for the corner trim; w is the margin in unscaled
            // pixels from the screen edges, used by the trim, bars and rows below.
            float o = 64f;
            float w = 60f;

            // Base screen offset
            Vector2 tL = new Vector2(0f, 0f);
            // Base boundary adjust
            Vector2 bR = ScrollManager.screenSize;

            // Copy taken before non-split co-op halves bR.X, so the corner trim still spans the
            // full screen while bars and overlays use the half.
            Vector2 bR2 = bR;

            showDark = false;

            // Special UI changes for coop mode
            if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
            {
                // The co-op player's HUD is mirrored; bR.X becomes half the screen width (tL.X is
                // zero), for example 1920 → 960.
                if (GameStateManager.coopPlayerIdx == p.ID)
                {
                    coopFlip = true;
                }
                bR.X = (bR.X / 2f) + tL.X;

                if (p.IsDarkMenuActive())
                {
                    showDark = true;
                }

                // Draw when fading in or out
                if (darkAlpha > 0f)
                {
                    // Overlay size follows scale, except on screens up to 1280 wide (0.7) or up to
                    // 1366 (0.8).
                    float darkScale = scale;
                    if (ScrollManager.totalScreenSize.X <= 1280)
                        darkScale = 0.7f;
                    else if (ScrollManager.totalScreenSize.X <= 1366)
                        darkScale = 0.8f;

                    // Draw overlay to indicate this player is in a menu
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(InterfaceRender.GetFlipAdjustedVec((tL + bR) / 2f, coopFlip),
                    0, new Vector2(12f, 15f) * darkScale, 0f, 0f, 0f, 0f, darkAlpha);

                    // Logo frame 15 and a bar sprite are drawn 150 pixels below the centre of this
                    // player's half, both mirrored for the co-op side.
                    Textures.tex[LogoDraw.logoTexIdx].Draw(InterfaceRender.GetFlipAdjustedVec((tL + bR) / 2f + new Vector2(0, 150), coopFlip),
                       15, new Vector2(1f, 1f) * 0.8f * darkScale, 0f, 1f, 1f, 1f, darkAlpha * 0.8f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(InterfaceRender.GetFlipAdjustedVec((tL + bR) / 2f + new Vector2(0, 150), coopFlip),
                       0, new Vector2(10f, 2f) * darkScale, 0f, 0f, 0f, 0f, darkAlpha);
                }
            }

            // Draw primary background "gui" frame
            if (p.ID == GameStateManager.mainPlayerIdx)
            {
                // The corner trim is drawn only for the main player, so it appears once in co-op.
                DrawBackgroundTrim(p, tL, bR2, w, scale, o);
            }

            // Alpha for only death, because it's removed at some point in the update
            float deathAlpha = 1f - p.stats.alpha;

            // Draw status bars
            if (ConfigMgr.hudVis < 3)
                DrawStatusBars(scale, c, tL, bR, w, deathAlpha, coopFlip);

            // Draw held item
            if (p.pickup != null)
            {
                // Pickups are drawn only while the player holds one.
                playerDrawPickups.DrawPickups(scale, coopFlip);
            }

            // Draw button prompts
            p.prompts.Draw();

            // Weapon and consumable rows follow the same HUD visibility limit as the status bars;
            // settings of 3 and above hide both.
            if (ConfigMgr.hudVis < 3)
                DrawSpellsAndUsables(scale, c, deathAlpha, w, coopFlip);


            // Draw desecration warning
            int sanctuaryIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
            // Shown while the character is inside a sanctuary whose desecration timer is running.
            if (sanctuaryIdx > -1)
            {
                Sanctuary sanc = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIdx];
                if (sanc.desecrationFrame > 0f)
                {
                    // desC counts up as the timer falls from 6. The number shown is the whole part
                    // plus one: timer 5.5 shows 1, 4.5 shows 2 and 1.2 shows 5; at 6 and above
                    // nothing shows.
                    float desC = 6f - sanc.desecrationFrame;
                    if (desC > 0f)
                    {
                        int desI = (int)(desC + 1f);
                        Vector2 sancDraw = ScrollManager.GetScreenLoc(sanc.loc + new Vector2(0, -100f));

                        // Opacity fades in as the timer goes from 6 to 5 and out from 2 to 1; for
                        // example, timer 1.5 gives 0.5.
                        float desA = 1f;
                        if (sanc.desecrationFrame > 5f)
                        {
                            desA = 6f - sanc.desecrationFrame;
                        }
                        if (sanc.desecrationFrame < 2f)
                        {
                            desA = sanc.desecrationFrame - 1f;
                        }

                        // Rune particle loop for sanctuary desecration flare
                        for (int i = 41; i < 50; i++)
                        {
                            // Nine sprites, 41 through 49, each spun by timer² × (i − 40) / 30, so
                            // later sprites turn faster; at timer 3, sprite 41 is at 0.3 and
                            // sprite 49 at 2.7.
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(sancDraw,
                            i, new Vector2(1, 1),
                            sanc.desecrationFrame * (((float)i - 40f) / 30f) * sanc.desecrationFrame, 0, 0, 0, 0.5f * desA);
                        }

                        hud.Text.DrawScore(desI,
                            sancDraw,
                            new Color(1f, 1f, 1f, desA), 1f, 1);
                    }
                }
            }



            // Zone transitions are drawn once, for the main player, within bR (half width in
            // non-split co-op).
            if (p.ID == GameStateManager.mainPlayerIdx)
            {

                playerDrawOverlays.DrawZoneTransition(bR);
            }

            // A non-zero salt owner vector is what turns on the salt owner overlay.
            if (p.saltOwnerVec.X != 0 || p.saltOwnerVec.Y != 0f)
            {
                playerDrawOverlays.DrawSaltOwner(c);
            }

            // The inventory is drawn only while its own fade is above zero, at this class's eased
            // scale.
            if (p.playerInv.alpha > 0f)
                p.playerInv.Draw(this.scale);

            // Draw second npc model for coop
            // Only draw for split screen mode and non-shop/upgrade menu 
            if (p.dialog.active && GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode &&
                    (!p.dialog.menuMgr.active ||
                p.dialog.menuMgr.curLev != 12 &&
                    p.dialog.menuMgr.curLev != 26))
            {
                // Draws the player, plus the NPC when one is being spoken to, in a close view
                // beside the dialog in non-split co-op. The condition above reads as dialog active
                // and (menu inactive or menu level neither 12 nor 26), because && binds tighter
                // than ||.
                int maxNPCs = 1;
                if (p.dialog.npcIdx > -1)
                    maxNPCs = 2;

                Character thisChar = CharMgr.GetPlayerCharacter(p);
                // Without an NPC only the player is drawn and thatChar stays null.
                Character thatChar = maxNPCs > 1 ?
                    CharMgr.character[p.dialog.npcIdx] :
                    null;

                // Setup different draw for the NPC/monster
                Vector2 lastDraw = ScrollManager.scroll;
                float lastZ = ScrollManager.zoom;
                // Close-up zoom for the portraits; the camera is saved above and restored after
                // the loop.
                ScrollManager.zoom = -8f;
                ScrollManager.UpdateCannedValues();

                for (int i = 0; i < maxNPCs; i++)
                {
                    Character c2 = i == 0 ? thisChar : thatChar;

                    // With two characters each is shifted 60 units, in opposite directions. If the
                    // player stands left of the NPC, the player gets +60 and the NPC −60;
                    // otherwise the signs swap. Alone, the player gets no shift.
                    float xOffset = -60f;
                    if (thatChar == null)
                        xOffset = 0f;
                    else
                    {
                        if (thisChar.loc.X < thatChar.loc.X)
                            xOffset = -xOffset;
                        if (i == 1)
                            xOffset = -xOffset;
                    }

                    // The camera is placed relative to each character, so it lands at a fixed
                    // screen spot whatever its world position: +330 for the main player's half and
                    // −330 for the co-op half, plus 50 and the pair shift, and 100 up.
                    ScrollManager.scroll = c2.loc +
                        new Vector2(
                        (p.ID == GameStateManager.coopPlayerIdx ? -1f : 1f) * 330f + 50f + xOffset,
                        -100f);
                    c2.draw.Draw(ScrollManager.GetScreenLoc(c2.loc), ScrollManager.cannedDepth[0], false);
                }

                // Restores the camera so the dialog and later draws use the normal view.
                ScrollManager.scroll = lastDraw;
                ScrollManager.zoom = lastZ;
                ScrollManager.UpdateCannedValues();
            }

            // Move outside of above check so if it happens, its still drawn
            p.dialog.Draw(scale);

            // Glows draw while the timer InitUpgradeGlow set is positive.
            if (upgradeFrame > 0f)
            {
                playerDrawOverlays.DrawUpgradeGlows(scale);
            }

            // Quit fade: demo mode hands off to the demo end screen; otherwise black covers the
            // screen at 1 − quitGameFrame, so a frame of 0.2 gives an alpha of 0.8.
            if (GameStateManager.quitGameFrame > 0f)
            {
                if (GameStateManager.demoMode)
                {
                    playerDrawOverlays.DrawDemoEnd();
                }
                else
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, 1f - GameStateManager.quitGameFrame));
                }
            }

            // Boat transitions are drawn last, over everything else in this method.
            playerDrawOverlays.DrawBoatTransitions(c);
        }

        /// <summary>
        /// Draws the end-game scene timed to the music: platform and background, a tree chosen from
        /// creed levels, four hands with poem lines, and wisps. Each part's opacity is a ramp on
        /// endGameMusicFrame that fades out again later.
        /// </summary>
        private void DrawEndGameMusic()
        {
            // Subtract effects delay by 35f frames to sync with music
            float effectsFrame = GameStateManager.endGameMusicFrame - 35f;

            // Effects start 35 frame units into the music; before that nothing is drawn.
            if (effectsFrame <= 0f)
                return;


            // Platforms and background trees
            float factor = (effectsFrame - 3f) * 0.035f;
            // factor ramps at 0.035 per unit from effectsFrame 3 and caps at 0.1, reached near
            // 5.9. From music frame 52 it loses 0.015 per unit, reaching zero about 6.7 units
            // later; for example, effectsFrame 10 gives 0.245, capped to 0.1.
            if (factor > 0.1f)
            {
                factor = 0.1f;
            }
            if (GameStateManager.endGameMusicFrame > 52f)
            {
                factor -= (GameStateManager.endGameMusicFrame - 52f) * 0.015f;
            }

            // Trees
            float factor2 = ((effectsFrame - 6f)) * 0.035f;
            float changeFrame = effectsFrame - 6f;

            // factor2, which drives the tree and wisps, starts at effectsFrame 6, reaches 1 near
            // 34.6 and, after music frame 55, drops 0.2 per unit, so it is gone within 5 units.
            if (factor2 > 1f)
            {
                factor2 = 1f;
            }
            if (GameStateManager.endGameMusicFrame > 55f)
            {
                factor2 -= (GameStateManager.endGameMusicFrame - 55f) * 0.2f;
            }

            // Positions and sizes below are multiplied by this so the scene keeps its layout at
            // higher resolutions.
            float hdFactor = ScrollManager.GetHdFactor();


            if (factor > 0f)
            {
                // The tree sheet is optional: if it is missing or not loaded, tree stays null and
                // only the platform and background are drawn.
                int idx = Textures.GetTextureIdx("endingtrees");
                SheetEdit.TextureSheet.XTexture tree = null;

                // Texture SHOULD be loaded from an extended texture book
                if (idx > -1 && Textures.tex[idx].IsLoaded())
                    tree = Textures.tex[idx];
                
                // Picks the last creed with a positive level, or 3 if none. The sheet holds two
                // frames per creed, so creed levels {0, 2, 1} give treeIdx 2 and frame 4 (good
                // ending) or 5 (other ending).
                int treeIdx = 3;

                for (int i = 0; i < p.creedLevel.Length; i++)
                {
                    if (p.creedLevel[i] > 0)
                        treeIdx = i;
                }

                // Draw end game trees for the good ending
                if (EndGameMgr.goodEndGame)
                {
                    float yOff = 180 * hdFactor;
                    // Good ending: platform and background 180 units below centre, growing 1
                    // percent per effect unit; the platform frame is turned upside down.
                    Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        14,
                        new Vector2(1f, 1f) * (1f + (effectsFrame - 3f) * 0.01f) * hdFactor, MathHelper.Pi, 0f, 0f, 0f, factor);
                    Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        13,
                        new Vector2(1f, 1f) * (1f + (effectsFrame - 3f) * 0.01f) * hdFactor, 0f, 0f, 0f, 0f, factor);                   
                    
                    if (tree != null && factor2 > 0f)
                    {
                        tree.Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        treeIdx * 2 + 0,
                            new Vector2(1f, 1f) * (1f + (changeFrame) * 0.016f) *
                                        hdFactor, 0f, factor2, factor2, factor2, factor2);
                    }
                }
                else
                {
                    // Other ending: the scene sits 220 units above centre and the background is
                    // shrunk to 0.8, with the tree frame turned upside down instead.
                    float yOff = -220 * hdFactor;
                    // draw base platform
                    Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        14,
                        new Vector2(1f, 1f) * (1f + (effectsFrame - 3f) * 0.01f) * hdFactor, 0f, 0f, 0f, 0f, factor);
                    // Draw background
                    Textures.tex[LogoDraw.logoTexIdx].Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        13,
                     new Vector2(1f, 1f) * 0.8f * (1f + (effectsFrame - 3f) * 0.01f) * hdFactor, 0f, 0f, 0f, 0f, factor);


                    if (tree != null && factor2 > 0f)
                    {
                        tree.Draw(ScrollManager.screenSize / 2f + new Vector2(0, yOff),
                        treeIdx * 2 + 1,
                            new Vector2(1f, 1f) * (1f + (changeFrame) * 0.016f) *
                                        hdFactor, MathHelper.Pi,
                            factor2, factor2, factor2, factor2);
                    }
                }
            }

            if (EndGameMgr.poem != null && EndGameMgr.poem.Length >= 4)
            {
                // Draw hands
                for (int i = 0; i < 4; i++)
                {
                    // Each hand starts 4 units after the previous one and uses its elapsed time as
                    // opacity. Hands run diagonally from (−150, −96) to (150, 96) around the
                    // centre and spin in alternating directions.
                    float handFrame = effectsFrame - i * 4f;
                    if (handFrame > 0f)
                    {
                        Vector2 drawVec = ScrollManager.screenSize / 2f + new Vector2(-75f + i * 50, -48f + 32f * i) * 2f;

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                        drawVec,
                                        41 + i, new Vector2(1, 1) * 1.5f, effectsFrame * 0.1f *
                                        (i % 2 == 0 ? -1f : 1f) * hdFactor, 1, 1, 1, handFrame);
                    }
                }
                for (int i = 0; i < 4; i++)
                {
                    // Each line fades in over 2 units (×0.5, capped at 1), staggered like the
                    // hands, and from music frame 52 fades out at 0.15 per unit.
                    float textFrame = effectsFrame - i * 4f;
                    if (textFrame > 0)
                    {
                        textFrame *= 0.5f;
                        if (textFrame > 1f)
                            textFrame = 1f;
                        if (GameStateManager.endGameMusicFrame > 52f)
                        {
                            textFrame -= (GameStateManager.endGameMusicFrame - 52f) * 0.15f;
                        }
                        Vector2 drawVec = ScrollManager.screenSize / 2f + new Vector2(-75f + i * 50 * hdFactor, -48f + 32f * i) * 2f * hdFactor;

                        // A wide backing strip is drawn under each line before the black text.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                        drawVec,
                                        0, new Vector2(5, 1) * hdFactor, 0, 1, 1, 1, textFrame);


                        hud.Text.DrawText(EndGameMgr.poem[i],
                           drawVec,
                           new Color(0, 0, 0, textFrame), 0.55f * hdFactor, 1);
                    }
                }
            }

            // Wisps are drawn only while their own frame is positive, with opacity tied to the
            // tree fade (factor2 × 4).
            if (EndGameMgr.endGameWisp != null)
            {
                for (int i = 0; i < EndGameMgr.endGameWisp.Length; i++)
                {
                    if (EndGameMgr.endGameWisp[i].frame > 0f)
                        EndGameMgr.endGameWisp[i].Draw(factor2 * 4f);
                }
            }
        }

        /// <summary>
        /// Draws four corner frames cut from one 448 × 384 interface region at 0.25 opacity; the
        /// top-left frame is drawn at 0.8 scale and the others at 0.5. It is skipped at any HUD
        /// visibility of 1 or above.
        /// </summary>
        private void DrawBackgroundTrim(Player p, Vector2 tL, Vector2 bR, float w, float scale, float o)
        {
            if (ConfigMgr.hudVis >= 1)
                return;

            // Corruption darkens the tint rather than the opacity: corruption 30 gives a grey of
            // 0.7, and 100 or more gives black.
            float alpha = 1f;
            if (p.corruption > 0)
            {
                alpha -= (float)p.corruption / 100f;
                if (alpha < 0f)
                    alpha = 0f;
            }

            // Top-left: tL + (w, w) × scale, which is (60, 60) at scale 1.
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, tL + 
                (new Vector2(tL.X + w, tL.Y + w) - tL) * scale,
                new Rectangle(128, 128, 448, 384),
                new Color(alpha, alpha, alpha, 0.25f),
                0f, new Vector2(o, o), 0.8f * scale, SpriteEffects.None, 1f);

            // Bottom-left: (w, bottom − w) at scale 1, turned upside down and mirrored so the
            // frame points into the corner.
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(tL.X, bR.Y) +
                (tL + new Vector2(w, bR.Y - w) - new Vector2(tL.X, bR.Y)) * scale,
                new Rectangle(128, 128, 448, 384),
                new Color(alpha, alpha, alpha, 0.25f),
                MathHelper.Pi, new Vector2(448f - o, o), 0.5f * scale, SpriteEffects.FlipHorizontally, 1f);

            // Top-right: (right − w, w), mirrored horizontally.
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(bR.X, 0f) +
            (new Vector2(bR.X - w, w) - new Vector2(bR.X, 0f)) * scale,
                new Rectangle(128, 128, 448, 384),
                new Color(alpha, alpha, alpha, 0.25f),
                0f, new Vector2(448f - o, o), 0.5f * scale, SpriteEffects.FlipHorizontally, 1f);

            // Bottom-right: bR − (w, w) × scale, turned upside down.
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, bR +
                (bR - new Vector2(w, w) - bR) * scale,
                new Rectangle(128, 128, 448, 384),
                new Color(alpha, alpha, alpha, 0.25f),
                MathHelper.Pi, new Vector2(o, o), 0.5f * scale, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Gold and torches for extended row draw
        /// </summary>
        private void DrawGoldAndSalt(float w, float scale, Vector2 tL, bool extended,
            float uAlpha, bool flip, Character c, float alpha)
        {
            // The row sits (w + 48) × scale above the bottom: on a 1080 screen at scale 1 that is
            // y = 972, in a 180 × 32 box.
            float y = ScrollManager.screenSize.Y - (w + 48f) * scale;

            Rectangle rect = new Rectangle((int)(tL.X + (w) * scale),
                                                (int)y,
                                                (int)(180 * scale),
                                                (int)(32 * scale));

            playerDrawPickups.DrawGoldAndSalt(scale, rect);
            // Every call in this class passes extended as true; the extended part adds the torch
            // slot and the level progress bar under the gold box.
            if (extended)
            {
                DrawTorches(scale, c, tL, w, alpha);

                // Percentage of exp remaining
                long nextLevelSalt = LevelMgr.saltToLevel[p.stats.level];
                // Progress toward the next level, taken from the salt table for the current level;
                // for example, 750 of 1000 gives 0.75. It is clamped at 1, and the bar turns from
                // grey to white when full.
                float percentsalt = (float)p.drawSalt / (float)nextLevelSalt;
                if (percentsalt > 1f)
                    percentsalt = 1f;

                // Pickup bar:
                float greyscale = percentsalt >= 1f ? 1f : 0.5f;
                InterfaceRender.DrawStatusBar(rect.X, rect.Bottom, rect.Width, 8,
                    percentsalt * rect.Width,
                    percentsalt * rect.Width,
                    greyscale, greyscale, greyscale, uAlpha, uAlpha, false, -1f, flip);
            }
        }
        /// <summary>
        /// Draws HP and SP bars, the level badge with three stat bars, status and sanctuary icons,
        /// buffs, and, depending on map layer, the gold and torch row. All bars use a = 1, and
        /// alpha (the death fade) only reaches the gold row.
        /// </summary>
        private void DrawStatusBars(float scale, Character c, Vector2 tL, Vector2 bR, float w, float alpha, bool flip)
        {
            float a = 1f;

            float hpMult = 1.5f;
            float hpPow = 0.75f;

            float propSP = 1.5f;

            float hdFactor = ScrollManager.GetHdFactor();

            // Bar lengths are compressed toward a centre point: HP length starts as maxHP × 1.125,
            // and SP as maxSP × 1.5, before the compression below.
            int xAdd = (int)(c.stats.GetSanctuaryMaxHP() * hpMult * hpPow);
            float scaleHealthMin = 300f;
            float scaleSPMin = 250f;

            int scaleSP = (int)(c.stats.GetMaxSP() * propSP);

            // Cap bars so it's more gradual change past the minimum
            xAdd = (int)(((xAdd - scaleHealthMin) * 0.1f) + scaleHealthMin);
            // Both sides are pulled toward the centre, not only values above it. For example, HP
            // 450 becomes 315 and 200 becomes 290, while SP 150 becomes 240; large stat gains
            // barely lengthen the bars.
            scaleSP = (int)(((scaleSP - scaleSPMin) * 0.1f) + scaleSPMin);

            float maxHP = c.stats.GetSanctuaryMaxHP();
            float maxSP = c.stats.GetSanctuaryMaxSP();

            // The SP cost bars start finalCost / maxSP of the way along. With maxSP 100, cost 20
            // and scaleSP 240, the cost bar starts 48 pixels in and is 192 wide; it shows dim red
            // when a cast is possible and bright red otherwise.
            float finalCost = c.stats.GetCastMin();

            // healthMax is the horizontal offset of every bar from the left margin, leaving room
            // for the level badge.
            int healthMax = (int)(42 * hdFactor);

            // Draw HP bar
            InterfaceRender.DrawStatusBar((int)(tL.X + ((w + healthMax) * scale)),
                                          (int)(tL.Y + (w) * scale),
                                          (int)(xAdd * scale),
                                          (int)(12f * scale),
                                         (int)((c.hp / maxHP * xAdd) * scale),
                                          (int)(c.update.gHP / maxHP * xAdd * scale),
                                          0.9f, 0.2f, 0.2f, a, a, false,
                                          (c.hpCapDmg / maxHP) * xAdd * scale, flip);

            // First draw red SP cost bar
            InterfaceRender.DrawBar(InterfaceRender.GetFlipAdjustedRect(
                new Rectangle((int)(tL.X + ((healthMax + w + ((scaleSP) * finalCost / maxSP)) * scale)),
                                  (int)(tL.Y + ((w + 31) * scale)),
                                  (int)(((maxSP - finalCost) / maxSP * scaleSP) * scale),
                                  (int)((6) * scale)), flip),
                (c.stats.GetCanCast() ? new Color(0.5f, 0f, 0f, 0.5f * a) : new Color(1f, 0f, 0f, a)));

            // Then draw full SP bar if it has any uncast bonus
            InterfaceRender.DrawBar(InterfaceRender.GetFlipAdjustedRect(
                new Rectangle((int)(tL.X + ((healthMax + w + ((scaleSP) * finalCost / maxSP)) * scale)),
                                  (int)(tL.Y + ((w + 31) * scale)),
                                  (int)(((maxSP - c.spCapDmg - finalCost) / maxSP * scaleSP) * scale),
                                  (int)((6) * scale)), flip), new Color(1f, 1f, 1f, a));

            // Slightly larger border rect
            InterfaceRender.DrawRect(InterfaceRender.GetFlipAdjustedRect(
                new Rectangle((int)(tL.X + ((healthMax + w - 3 + ((scaleSP) * finalCost / maxSP)) * scale)),
                                  (int)(tL.Y + ((w + 27) * scale)),
                                  (int)(((((maxSP - finalCost) / maxSP) * scaleSP) + 6) * scale),
                                  (int)((14) * scale)), flip), a, 1);

            // Draw SP bar and cost
            float drawingSp = c.stats.GetRingFlag(35) ? c.spCapDmg / 2f : c.spCapDmg;
            // Capped SP is halved with ring flag 35 and divided by 1.5 with ring flag 20; with
            // both, 30 becomes 10.
            if (c.stats.GetRingFlag(20))
                drawingSp /= 1.5f;

            // The SP bar sits 17 units below the HP bar and uses the same current, ghost and
            // capped layering.
            InterfaceRender.DrawStatusBar((int)(tL.X + ((healthMax + w) * scale)),
                          (int)(tL.Y + ((17 + w) * scale)),
                          (int)((scaleSP) * scale),
                          (int)(12f * scale),
                          (int)(((c.stamina / maxSP) * scaleSP) * scale),
                          (int)(((c.update.gSP / maxSP) * scaleSP) * scale),
                          0.2f, 0.9f, 0.8f, a, a, false,
                          ((drawingSp) / maxSP) * scaleSP * scale, flip);

            // Stays zero; it is only an offset for the dying icon and is passed on to DrawMods.
            float iconX = 0f;

            Textures.tex[ParticleManager.spritesTexIdx].Draw(InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + 14, w + 14) * scale, flip),
                0, new Vector2(1f, 1f) * scale, 0f, 0, 0, 0, a);

            // Stat draws
            if (c.dyingFrame <= 0f)
            {
                // Stats are summed in pairs and the largest sum sets the full height (0.5 of the
                // sprite). Sums of 10, 5 and 8 give heights 0.5, 0.25 and 0.4.
                float total = p.stats.stat[0] + p.stats.stat[1];
                float total2 = p.stats.stat[2] + p.stats.stat[3];
                float total3 = p.stats.stat[4] + p.stats.stat[5];
                float mostSingle = total;
                if (total2 > mostSingle)
                    mostSingle = total2;
                if (total3 > mostSingle)
                    mostSingle = total3;
                const float statusMod = 0.5f;

                // i from −1 to 1 places the three bars at x offsets −14, 0 and +14, each with its
                // own tint.
                for (int i = -1; i < 2; i++)
                {
                    float totalZ = total;
                    Color statColor = new Color(1f, 0.7f, 0.5f, a);
                    switch (i)
                    {
                        case 0:
                            totalZ = total2;
                            statColor = new Color(0.6f, 1f, 0.8f, a);
                            break;
                        case 1:
                            totalZ = total3;
                            statColor = new Color(0.8f, 0.6f, 1f, a);
                            break;
                    }

                    SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, InterfaceRender.GetFlipAdjustedVec(tL +
                    new Vector2(w + 14 + i * 14f, w + 14 + 8f) * scale, flip),
                    new Rectangle(128, 64, 32, 32), statColor,
                    0f, new Vector2(13f, 0f),
                    new Vector2(0.25f, totalZ / mostSingle * statusMod) * scale, SpriteEffects.None, 1f);
                }
            }

            // Draw level frame
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + 14, w + 14) * scale, flip),
                new Rectangle(768, 64, 128, 128), new Color(1f, 1f, 1f, 0.7f * a),
                0f, new Vector2(64f, 64f), 0.6f * scale, SpriteEffects.None, 1f);
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + 14, w + 22) * scale, flip),
                new Rectangle(640, 160, 128, 32), new Color(1f, 1f, 1f, 0.7f * a),
                0f, new Vector2(64f, 16f), 0.6f * scale, SpriteEffects.None, 1f);

            // While dying, the badge shows an icon instead of the level number.
            if (c.dyingFrame > 0f)
            {
                InterfaceRender.DrawIcon(21, InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + 14 + iconX, w + 15) * scale, flip), scale, 1f * a);
            }
            else
            {
                float textAdjust = 6;

                // Offsets the number by digit count: 16 for one digit, 7 for two and −8 for three
                // or more. The sign flips for the mirrored HUD, and the LV label is dropped at 100
                // and above.
                int level = p.stats.level;
                if (level < 10)
                {
                    textAdjust = 16f;
                }
                else if (level < 100)
                {
                    textAdjust = 7f;
                }
                else
                {
                    textAdjust = -8f;
                }

                if (flip)
                {
                    textAdjust *= -1f;
                }

                if (level < 100)
                {
                    StringBuilder sb = PlayerStats.strs[46];// "LV";
                    hud.Text.DrawText(sb,
                       InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + textAdjust, w + 12) * scale, flip) +
                       (flip ? new Vector2(-28f, 0) * scale : Vector2.Zero),
                               new Color(1f, 1f, 1f, 0.8f * a), 0.45f * scale, 2);
                }

                int actualLevel = level;
                hud.Text.DrawScore(actualLevel,
                   InterfaceRender.GetFlipAdjustedVec(tL + new Vector2(w + textAdjust, w + 10) * scale, flip) +
                   (flip ? new Vector2(-28f, 0) * scale : Vector2.Zero),
                           new Color(1f, 1f, 1f, 0.8f * a), 0.6f * scale, 0);
            }

            
            float iconY = 44;

            // healthMax goes into DrawMods' xAdd parameter and iconX into its yAdd, so icons line
            // up with the bar start.
            DrawMods(scale, c, tL, bR, healthMax, w, iconY, iconX, flip);

            c.buffs.DrawPlayer(p, scale);

            // Draw gold/salt and torch extended row
            int charLayer = CharCols.GetLayer(c.loc + new Vector2(0, -10));
            // The extended row is left out when the point 10 units above the character lies on map
            // layer 6 or 7; this also hides the gold and salt box, since that call is the only one
            // here.
            bool extended = true;
            if (charLayer == 6 || charLayer == 7)
                extended = false;
            if (extended)
                DrawGoldAndSalt(w, scale, tL, true, a, flip, c, alpha);
        }

        /// <summary>
        /// Draws one torch slot: the first inventory item in category 4 whose catalogue flags equal
        /// 68. The return after drawing stops the search, so no more than one slot is drawn.
        /// </summary>
        private void DrawTorches(float scale, Character c, Vector2 tL, float w, float alpha)
        {
            for (int i = 0; i < p.playerInv.inventory.Length; i++)
            {
                // Draw torch slot if held
                if (p.playerInv.inventory[i] != null &&
                    p.playerInv.inventory[i].category == 4)
                {
                    LootDef ld = LootCatalog.category[4].loot[p.playerInv.inventory[i].catalogIdx];
                    if (ld.flags == 68)
                    {
                        // A lit torch gets a full-strength border and an orange durability bar;
                        // unlit, the border drops to 20 percent and the bar is white at 40
                        // percent.
                        bool draw = false;
                        // Torch is lit while the character holds an active torch
                        if (c.draw.charTorch != null && c.draw.charTorch.active)
                        {
                            draw = true;
                        }

                        // 50 × 50 box with its top (w + 144) × scale above the bottom, so y = 876
                        // on a 1080 screen at scale 1; the co-op player's slot moves to the right
                        // edge.
                        Rectangle rect = new Rectangle((int)(tL.X + w * scale),
                                                            (int)(tL.Y + (ScrollManager.screenSize.Y - (w + 144f) * scale)),
                                                            (int)(50f * scale),
                                                            (int)(50f * scale));
                        if (p.ID == GameStateManager.coopPlayerIdx)
                            rect.X = (int)(ScrollManager.screenSize.X - (w + 48f) * scale);

                        // Border around torch slot
                        InterfaceRender.DrawRect(rect, 0.8f * alpha * (draw ? 1f : 0.2f), 3);

                        InterfaceRender.DrawItem(new Vector2(rect.Center.X, rect.Center.Y),
                                p.playerInv.inventory[i], alpha,
                                0.45f * scale,
                                p, c, false, p.playerInv.inventory[i].count);

                        const float barWidth = 42;

                        // Bar length is the share of durability left times 42: 30 of 60 gives 21
                        // pixels before scaling.
                        float percent = p.playerInv.inventory[i].
                                   durability / ld.durability * barWidth;
                        InterfaceRender.DrawStatusBar(new Vector2(
                            rect.X + 4 * scale,
                            rect.Bottom - 4 * scale),
                            new Vector2(barWidth, 6f) * scale,
                            percent * scale, percent * scale,
                            1f, (!draw ? 1f : 0.5f), (!draw ? 1f : 0f), 1f, alpha * (draw ? 1f : 0.4f), false);

                        // The prompt goes 8 units right of the slot, or 64 to the left for the
                        // co-op player whose slot is on the right.
                        hud.Text.DrawText(InterfaceRender.CHAR_DPAD_DOWN,
                            new Vector2(rect.Right + (GameStateManager.coopPlayerIdx == p.ID ? -64f : 8f) * scale, rect.Center.Y),
                            new Color(1f, 1f, 1f, 0.95f * alpha), 0.55f * scale, 1, p, 3);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Draws charm and ring icons in one row and the main player's sanctuary bonuses in a
        /// second. Each DrawStatusIcon or DrawStatueIcon call returns the updated count, which is
        /// fed into the next call, so only active icons take slots and they pack together.
        /// </summary>
        private void DrawMods(float scale, Character c, Vector2 tL, Vector2 bR, float xAdd, float w,
            float iconY, float yAdd, bool flip)
        {
            int curMod = 0;

            Vector2 tL2 = tL;
            // The row is anchored 156 + 16 units from the left and 244 units above the bottom; the
            // incoming tL only supplies its X.
            tL = new Vector2(tL2.X + 156f * scale, bR.Y - 244f * scale);
            tL.X += 16f * scale;

            // Charm and ring status icons
            if (c.stats.GetCharmFlag(13) && c.hp <= c.stats.GetMaxHP() * 0.25f)
            {
                // The first icon appears only while HP is at or below a quarter of max and charm
                // flag 13 is set.
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 5, scale, 24, 1f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(19))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 5, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(0))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(2))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, 8, 1f, 1f, 1f, 0.8f * scale, flip);
            }
            if (c.stats.GetRingFlag(1))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, 56, 1f, 1f, 1f, 0.9f * scale, flip);
            }
            if (c.stats.GetRingFlag(3))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, 2, 0f, 1f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(4))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(5))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, 0, 1f, 0.9f, 0.8f, scale, flip);
            }
            if (c.stats.GetRingFlag(6))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 6, scale, 1, 0.7f, 0f, 0.7f, 0.9f * scale, flip);
            }
            if (c.stats.GetRingFlag(10))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 4, scale, 0, 1f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(11))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 4, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(7))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 3, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(9))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 7, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(8))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 8, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(12))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 0, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(21))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 11, scale, -1, 0f, 0f, 0f, scale, flip);
            }
            if (c.stats.GetRingFlag(26))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 11, scale, 0, 1f, 1f, 1f, scale, flip);
            }
            if (c.stats.GetRingFlag(27))
            {
                curMod = InterfaceRender.DrawStatusIcon(tL + new Vector2(xAdd + w, w + iconY + yAdd) * scale,
                    curMod, 10, scale, 0, 1f, 1f, 1f, scale, flip);
            }


            // The bonus row uses the same anchor without the extra 16, moved 10 units up.
            tL = new Vector2(tL2.X + 156f * scale, bR.Y - 244f * scale);
            tL.Y -= 10f * scale;


            int curMod2 = 0;
            // This local hides the field of the same name, so the bonus icons are read from the
            // main player even on the co-op player's HUD.
            Player p = PlayerMgr.GetMainPlayer();
            // Upgrades
            for (int i = 0; i < p.sanctuaryBonus.Length; i++)
            {
                if (p.sanctuaryBonus[i] == true)
                {
                    // One statue icon per active bonus; the switch adds a small badge for bonuses
                    // 1 through 8 with its own frame and tint, and bonus 0 and any later index get
                    // none.
                    curMod2 = InterfaceRender.DrawStatueIcon(tL + new Vector2(xAdd + w - 10f, w + iconY + yAdd + 40f) * scale,
                       curMod2, InterfaceRender.GetMerchantImgIdx(i), scale, flip);
                    switch (i)
                    {
                        case 6:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                3, 1f, 1f, 1f, scale, flip);
                            break;
                        case 3:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                5, 1f, 1f, 1f, scale, flip);
                            break;
                        case 1:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                10, 1f, 1f, 0.85f, scale, flip);
                            break;
                        case 4:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                11, 1f, 0.5f, 0.5f, scale, flip);
                            break;
                        case 5:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                9, 0.5f, 1f, 0.5f, scale, flip);
                            break;
                        case 7:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                8, 1f, 1f, 1f, scale, flip);
                            break;
                        case 8:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                6, 1f, 1f, 1f, scale, flip);
                            break;
                        case 2:
                            InterfaceRender.DrawStatueStatusIcon(tL + new Vector2(xAdd + w - 16f, w + iconY + yAdd + 70f) * scale, curMod2,
                                7, 1f, 1f, 0.1f, scale, flip);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws both weapon loadouts as one or two icon boxes each with button glyphs,
        /// cross-fading them during a loadout switch, then hands off to the minimal consumable row.
        /// The consumable row's position follows the smoothed start column kept in gStart.
        /// </summary>
        private void DrawSpellsAndUsables(float scale, Character c, float ualpha, float w, bool flip)
        {
            // Set once and never changed, so the bottom-row positions below replace the first
            // rectangle every time.
            bool seekIconBottomRow = true;


            Vector2 tL = new Vector2();

            Vector2 bR = new Vector2(ScrollManager.screenSize.X, ScrollManager.screenSize.Y);

            // Size multiplier
            float mult = 1f;

            // Takes the start column of the first loadout visited; since loadoutIdx 1 flips the
            // order, that is the active loadout whenever loadoutIdx is 0 or 1.
            int preColStart = -1;

            if (ConfigMgr.hudVis < 2)
            {
                for (int i = 0; i < 2; i++)
                {
                    int zz = i;
                    // zz visits the active loadout first: loadoutIdx 1 gives order 1, 0.
                    if (c.equipment.loadoutIdx == 1)
                        zz = 1 - zz;

                    // The two loadouts cross-fade: the active one is drawn at 1 − switchFrame and
                    // the other at switchFrame, so they trade opacity as switchFrame moves.
                    bool drawMain = c.equipment.loadoutIdx == zz;

                    float drawMainFrame = p.switchFrame;
                    if (drawMain)
                        drawMainFrame = 1f - drawMainFrame;

                    // preCol 1 draws only column 1; preCol 0 draws both columns.
                    int preCol = 1;

                    int preColType = -1;
                    if (c.equipment.loadout[zz, 0].catalogIdx > -1)
                    {
                        // The main weapon's type is read only when its index fits category 0;
                        // otherwise preColType stays −1 and the default path applies.
                        if (c.equipment.loadout[zz, 0].catalogIdx >= 0 &&
                            c.equipment.loadout[zz, 0].catalogIdx < LootCatalog.category[0].loot.Length)
                            preColType = LootCatalog.category[0].loot[c.equipment.loadout[zz, 0].catalogIdx].type;
                    }

                    // This helps when equipped weapon is a combo
                    bool comboFlag = false;
                    // This helps honing when proper weapon is off-hand
                    bool honeFlag = false;

                    // Push into second col
                    if (preColType == (int)LootDef.WeaponType.ShortBow || preColType == (int)LootDef.WeaponType.Fist)
                    {
                        // Short bows and fists use two columns whose items come from loadout slots
                        // 1 and 2.
                        preCol = 0;
                    }
                    else
                    {
                        // Determine startup for honing oil usage in second col
                        if (c.equipment.loadout[zz, 1].catalogIdx >= 128)
                        {
                            // A slot-1 index of 128 or more is read as a category-0 entry offset
                            // by 128; if that entry is not honing oil, both columns are drawn and
                            // comboFlag changes the button glyphs.
                            if (c.equipment.loadout[zz, 1].catalogIdx - 128 < LootCatalog.category[0].loot.Length)
                            {
                                if (LootCatalog.category[0].loot[c.equipment.loadout[zz, 1].catalogIdx - 128].type != (int)LootDef.WeaponType.Honing_Oil)
                                {
                                    preCol = 0;
                                    comboFlag = true;
                                }
                            }
                        }

                        // Determine startup with usables
                        if (c.equipment.loadout[zz, 0].catalogIdx > -1)
                        {
                            if (c.equipment.loadout[zz, 0].catalogIdx >= 0 &&
                                    c.equipment.loadout[zz, 0].catalogIdx < LootCatalog.category[0].loot.Length)
                            {
                                // A two-handed Swarm weapon also opens both columns, with honeFlag
                                // making column 0 show slot 1 when that slot holds a category-4
                                // item.
                                if (LootCatalog.category[0].loot[c.equipment.loadout[zz, 0].catalogIdx].type == (int)LootDef.WeaponType.Swarm &&
                                    c.equipment.twoHanded[c.equipment.loadoutIdx])
                                {
                                    preCol = 0;
                                    honeFlag = true;
                                }
                            }
                        }
                    }

                    if (preColStart == -1)
                        preColStart = preCol;

                    // Columns from preCol to 1; under bottom-row layout, column 1 always sits 64
                    // units right of column 0.
                    for (int x = preCol; x < 2; x++)
                    {
                        Rectangle rect = new Rectangle((int)(bR.X + (-(w + 60f) - 70f + x * 70) * scale * mult), (int)(tL.Y + (w + (1f - drawMainFrame) * 50f) * scale * mult),
                            (int)(60f * scale * mult), (int)((60f) * scale * mult));

                        // Move to the bottom icon row
                        if (seekIconBottomRow)
                        {
                            // At w 60 and scale 1 the active loadout's columns land at x 34 and
                            // 98, or 104 and 168 when preCol is 0. The inactive one shifts up to
                            // 50 further right as its opacity fades.
                            rect.Y = (int)(tL.Y + w * scale * mult + 60f * scale * mult);
                            rect.X = (int)(tL.X + 224f * scale * mult + (-(w + 60f) - 70f + x * 64) * scale * mult + (1f - drawMainFrame) * 50f * scale * mult);
                            if (preCol == 0)
                            {
                                rect.X += (int)(70 * scale * mult);
                            }
                        }

                        InterfaceRender.DrawRect(InterfaceRender.GetFlipAdjustedRect(rect, flip),
                            0.8f * ualpha * drawMainFrame);

                        // New icon rect
                        Rectangle iconRect = new Rectangle(rect.Center.X - (int)(16f * mult),
                            rect.Bottom - (int)(8f * mult), 32, 32);

                        // Equipment
                        InvLoot eq2 = null;
                        InvLoot eq3 = null;
                        // Fists and short bows show loadout slot x + 1 in column x. Otherwise
                        // column 0 shows slot 2 (or, under honeFlag, slot 1) and column 1 shows
                        // the main weapon in slot 0, plus slot 1 as eq3 when the loadout is not
                        // two-handed.
                        if (preColType == (int)LootDef.WeaponType.Fist ||
                            preColType == (int)LootDef.WeaponType.ShortBow)
                        {
                            if (c.equipment.loadout[zz, x + 1].catalogIdx > -1 &&
                                c.equipment.loadout[zz, x + 1].invIdx > -1)
                            {
                                eq2 = p.playerInv.inventory[c.equipment.loadout[zz, x + 1].invIdx];
                            }
                        }
                        else
                        {
                            if (x == 0)
                            {
                                if (honeFlag == false)
                                {
                                    if (c.equipment.loadout[zz, 2].catalogIdx > -1 &&
                                        c.equipment.loadout[zz, 2].invIdx > -1)
                                    {
                                        eq2 = p.playerInv.inventory[c.equipment.loadout[zz, 2].invIdx];
                                    }
                                }
                                else
                                {
                                    if (c.equipment.loadout[zz, 1].catalogIdx > -1 &&
                                        c.equipment.loadout[zz, 1].invIdx > -1 &&
                                        c.equipment.loadout[zz, 1].category == 4)
                                    {
                                        eq2 = p.playerInv.inventory[c.equipment.loadout[zz, 1].invIdx];
                                    }
                                }
                            }
                            else
                            {
                                if (c.equipment.loadout[zz, 0].catalogIdx > -1 && c.equipment.loadout[zz, 0].invIdx > -1)
                                {
                                    eq2 = p.playerInv.inventory[c.equipment.loadout[zz, 0].invIdx];
                                }
                                if (c.equipment.twoHanded[c.equipment.loadoutIdx] == false)
                                {
                                    if (c.equipment.loadout[zz, 1].catalogIdx > -1 && c.equipment.loadout[zz, 1].invIdx > -1)
                                    {
                                        eq3 = p.playerInv.inventory[c.equipment.loadout[zz, 1].invIdx];
                                    }
                                }
                            }
                        }

                        // Two items share the box when an off-hand exists, except for a category-1
                        // off-hand of type 4, which shows only the main weapon.
                        bool refineCost = eq3 != null;
                        if (refineCost && eq3.category == 1 && 
                            LootCatalog.category[1].loot[eq3.catalogIdx].type == 4)
                            refineCost = false;

                        // Draw offhand item to the left when equipped
                        if (refineCost)
                        {
                            // Off-hand is offset up and left, the main weapon down and right, both
                            // at 0.4 size and without a count.
                            InterfaceRender.DrawItem(
                                InterfaceRender.GetFlipAdjustedVec(
                                new Vector2(rect.Center.X - 10f * scale * mult,
                                    rect.Center.Y - 5f * scale * mult), flip), eq3, 1f * ualpha * drawMainFrame,
                                0.4f * scale, p, null, false, 1);

                            if (eq2 != null)
                            {
                                InterfaceRender.DrawItem(
                                    InterfaceRender.GetFlipAdjustedVec(
                                    new Vector2(rect.Center.X + 10f * scale * mult,
                                        rect.Center.Y + 5f * scale * mult), flip),
                                    eq2,
                                    1f * ualpha * drawMainFrame,
                                    0.4f * scale, p, null, false, 1);
                            }
                        }
                        else if (eq2 != null)
                        {
                            InterfaceRender.DrawItem(
                                InterfaceRender.GetFlipAdjustedVec(
                                new Vector2(rect.Center.X, rect.Center.Y), flip),
                                eq2,
                                1f * ualpha * drawMainFrame, 0.5f * scale, p, c, true, eq2.count);
                        }

                        // Glyph per column: preCol 1 shows X. With two columns, column 0 shows Y
                        // (honeFlag), LT (comboFlag) or X, and column 1 shows X under either flag
                        // and Y otherwise.
                        hud.Text.DrawText(
                              preCol == 1 ? InterfaceRender.CHAR_X :
                                x == 0 ? (honeFlag ? InterfaceRender.CHAR_Y : (comboFlag ? InterfaceRender.CHAR_LT : InterfaceRender.CHAR_X)) :
                                (honeFlag ? InterfaceRender.CHAR_X : (comboFlag ? InterfaceRender.CHAR_X : InterfaceRender.CHAR_Y)),
                            InterfaceRender.GetFlipAdjustedVec(new Vector2(iconRect.Center.X - (3f * scale * mult),
                       seekIconBottomRow ? rect.Bottom + 10f * scale * mult : iconRect.Center.Y), flip)
                            + new Vector2(flip ? -6f * scale * mult : 0f, 0f) // special case for non-player icon position
                        , new Color(1f, 1f, 1f, 0.95f * ualpha * drawMainFrame), 0.55f * scale, 1, p, 3);
                    }

                    // The loadout's main weapon, shown as a small LB-labelled box while that
                    // loadout's fade is below 1.
                    InvLoot eq0 = null;
                    if (c.equipment.loadout[zz, 0].catalogIdx > -1 && c.equipment.loadout[zz, 0].invIdx > -1)
                    {
                        eq0 = p.playerInv.inventory[c.equipment.loadout[zz, 0].invIdx];
                    }

                    // Draw other loadout weapon while switching
                    if (drawMainFrame < 1f && eq0 != null)
                    {
                        Rectangle pickupRect2 = new Rectangle((int)(bR.X - (w + 50f) * scale * mult), (int)
                            (tL.Y + (w + (1f - drawMainFrame) * 90f) * scale
                            * mult),
                            (int)(50f * scale * mult), (int)(50f * scale * mult));

                        if (seekIconBottomRow)
                        {
                            // At w 60 and scale 1 this box starts at x = 79 + 60 + (1 − fade) ×
                            // 90, moved 70 left when the active loadout starts at column 0; for
                            // example, fade 0 and start column 0 give 229.
                            pickupRect2.Y = (int)(tL.Y + w * scale * mult + 60f * scale * mult);
                            pickupRect2.X = (int)(tL.X + 79f * scale * mult + (w + (1f - drawMainFrame) * 90f) * scale
                                * mult
                                + (preColStart * -70f * scale * mult));
                            pickupRect2.Width = (int)(46f * scale * mult);
                        }

                        InterfaceRender.DrawRect(InterfaceRender.GetFlipAdjustedRect(pickupRect2, flip), 0.8f * ualpha
                            * (1f - drawMainFrame), 4);
                        // Draw other weapon
                        InterfaceRender.DrawItem(
                            InterfaceRender.GetFlipAdjustedVec(
                            new Vector2(pickupRect2.Center.X,
                                                                    pickupRect2.Center.Y), flip),
                        eq0,
                        1f * ualpha
                            * (1f - drawMainFrame),
                        0.4f * scale, p, c, true, 1);

                        Rectangle iconRect2 = new Rectangle((int)(pickupRect2.Center.X - 16f * mult),
        (int)(pickupRect2.Bottom - 8f * mult), (int)(32f * mult), (int)(32f * mult));


                        hud.Text.DrawText(
                InterfaceRender.CHAR_LB,
                InterfaceRender.GetFlipAdjustedVec(new Vector2(iconRect2.Center.X
                        - (3f * scale * mult), seekIconBottomRow ? pickupRect2.Bottom + 10f * scale * mult : iconRect2.Center.Y), flip)
                + new Vector2(flip ? -6f * scale * mult : 0f, 0f) // special case for non-player icon position
            , new Color(1f, 1f, 1f, 0.95f * ualpha * (1f - drawMainFrame)), 0.55f * scale, 1, p, 3);
                    }
                }
            }

            // Moved here rather than set, so the consumable row slides when the weapon row changes
            // width; the visibility setting of 2 overrides it with a fixed 3.9.
            gStart += ((preColStart - gStart) / 2f);
            if (ConfigMgr.hudVis == 2)
                gStart = 3.9f;

            // Width and column spacing use this alias of scale, while the row's left edge uses
            // scale.
            float charScale = scale;

            // Draw consumable row
            DrawConsumableRowMinimal(scale, c, ualpha,
                        new Rectangle((int)(tL.X + 184f * scale * mult + (w + 90f) * scale * mult + gStart * -70f * charScale * mult),
                            (int)(tL.Y + w * scale * mult + 60f * scale * mult),
                            (int)(60 * charScale * mult), (int)(60 * charScale * mult))
                        );
        }

        /// <summary>
        /// Minimal consumable row: the selected slot in a box with its name and RB glyph, up to
        /// three filled slots to its right and one to its left. It walks the 12-slot ring (0–5
        /// consumables, 6–11 incantations), mirrored for the co-op player.
        /// </summary>
        private void DrawConsumableRowMinimal(float scale, Character c, float ualpha, Rectangle rect)
        {
            bool flip = p.ID == GameStateManager.coopPlayerIdx;
            const float mult = 1f;

            bool drawCenter = false;
            bool headRight = true;
            bool skipSkip = false;

            // Sign used to mirror the scroll nudge for the co-op player.
            float modifyOutsideLayer = p.ID == GameStateManager.coopPlayerIdx ? -1f : 1f;

            // Counts items drawn on the right pass. Only zero or three-plus lets the left pass
            // run; one or two sets its width to 0.
            int zzz = 0;
            // Draw each side outside active
            for (int zz = 1; zz >= 0; zz--)
            {
                // Draw each item until width maxed
                int row0Sel = c.equipment.selectedUseRow == 0 ? c.equipment.selConsumable : c.equipment.selIncantation + 6;
                int curHead = 0;
                // Twelve steps cover the whole ring once from the starting slot.
                int totalW = 12;

                if (zzz == 1 || zzz == 2)
                {
                    totalW = 0;
                }


                for (int x = 0; x < totalW; x++)
                {
                    InvLoot row = null;

                    // Preload
                    if (!skipSkip)
                    {
                        // Dont increment otherwise "current" is wrong
                        skipSkip = true;
                    }
                    else
                    {
                        int mult2 = 0;
                        // For the main player, the left pass steps backward (+11 mod 12) and the
                        // right pass forward. The co-op player swaps these, so each side's
                        // neighbours mirror with the flipped layout.
                        if (p.ID == GameStateManager.coopPlayerIdx)
                            mult2 = 1;
                        // Move center forward 
                        if (zz == mult2)
                        {
                            row0Sel = (row0Sel + 11) % 12;
                        }
                        else
                        {
                            row0Sel = (row0Sel + 1) % 12;
                        }
                    }

                    // Slot lookups check the catalogue and inventory indices first; empty or
                    // out-of-range slots leave row null and are skipped.
                    if (row0Sel >= 0)
                    {
                        if (row0Sel < 6)
                        {
                            if (c.equipment.consumable[row0Sel].catalogIdx > -1 &&
                                    c.equipment.consumable[row0Sel].catalogIdx < LootCatalog.category[4].loot.Length &&
                                    c.equipment.consumable[row0Sel].invIdx > -1)
                            {
                                row = p.playerInv.inventory[c.equipment.consumable[row0Sel].invIdx];
                            }
                        }
                        else
                        {
                            if ((row0Sel - 6) < c.equipment.incantation.Length &&
                                c.equipment.incantation[(row0Sel - 6)].catalogIdx > -1 &&
                                c.equipment.incantation[(row0Sel - 6)].catalogIdx < LootCatalog.category[5].loot.Length &&
                                c.equipment.incantation[(row0Sel - 6)].invIdx > -1)
                            {
                                row = p.playerInv.inventory[c.equipment.incantation[(row0Sel - 6)].invIdx];
                            }
                        }
                    }

                    // Draw selected middle
                    if (curHead == 0 && (zz == 1))
                    {
                        // curHead stays 0 until a filled slot is found. If the selected slot is
                        // empty, later steps also land here, so the first filled slot at or after
                        // the selection is shown in the centre box.
                        Rectangle row0Rect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);

                        // drawCenter keeps the centre box from being drawn more than once while
                        // the search above repeats.
                        if (!drawCenter)
                        {
                            InterfaceRender.DrawRect(InterfaceRender.GetFlipAdjustedRect(
                                row0Rect, flip),
                                ualpha);
                            drawCenter = true;
                        }

                        if (row != null)
                        {
                            // Uses the player's own consumableScroll (not this class's field): the
                            // centre item shifts by 10 units per scroll unit and fades as the
                            // scroll moves away from zero, so at 0.5 it is half transparent.
                            InterfaceRender.DrawItem(InterfaceRender.GetFlipAdjustedVec(
                                new Vector2(row0Rect.Center.X + p.consumableScroll * 10 * scale * mult * modifyOutsideLayer, row0Rect.Center.Y), flip),
                           row,
                           ualpha * (1f - (p.consumableScroll < 0 ? -p.consumableScroll : p.consumableScroll)),
                           0.5f * scale, p, null, true, row.count);

                            // Hide text in second torch mode
                            if (ConfigMgr.hudVis < 2)
                            {
                                // Draw text for center
                                hud.Text.DrawText((LootCatalog.category[row.category].loot[row.catalogIdx].titleStr),
                                    (headRight ? InterfaceRender.GetFlipAdjustedVec(new Vector2(row0Rect.Right + 8f * scale * mult,
                                        row0Rect.Top + 8f * scale * mult), flip) + new Vector2(flip ? -6f * scale * mult : 0f, 0f)
                                    : InterfaceRender.GetFlipAdjustedVec(new Vector2(row0Rect.Right - 4f * scale * mult,
                                        row0Rect.Top - 16f * scale * mult), flip)
                             ),
                                    new Color(1f, 1f, 1f, ualpha * 0.8f),
                                    0.5f * scale, (headRight ? (flip ? 2 : 0) : 2)// Right aligned == 2
                                    );
                            }
                        }

                        if (ualpha > 0)
                        {
                            hud.Text.DrawText((InterfaceRender.CHAR_RB),
                                (headRight ? InterfaceRender.GetFlipAdjustedVec(new Vector2(row0Rect.Center.X - (3f) * scale * mult,
                                    row0Rect.Bottom + 8f * scale * mult), flip) + new Vector2(flip ? -6f * scale * mult : 0f, 0f)
                                : InterfaceRender.GetFlipAdjustedVec(new Vector2(row0Rect.Right - (hud.Text.GetStringSpace(
                                    LootCatalog.category[row.category].loot[row.catalogIdx].titleStr, 0.4f, p) + 4
                                    ) * scale * mult,
                                    row0Rect.Top - 16f * scale * mult), flip)),
                                new Color(1f, 1f, 1f, 0.95f * ualpha),
                                0.55f * scale, (headRight ? 1 : 2), p, 3);// Icon font
                        }
                    }
                    else if (ConfigMgr.hudVis < 2)
                    {
                        // Draw second
                        if (row != null)
                        {
                            // Scootch left if this is row0
                            float mult3 = zz == 0 ? -1f : 1f;
                            // Side items sit at 24 + 38 × curHead units from centre: 62, 100 and
                            // 138 on the right. The single left item sits at −32 − 24 = −56, all
                            // 16 units below the centre line.
                            float startX = curHead;
                            float startOffset = zz == 0 ? -32f : 0f;

                            InterfaceRender.DrawItem(
                                InterfaceRender.GetFlipAdjustedVec(
                                new Vector2(rect.Center.X + (startOffset + startX * 38 * mult3 + 24 * mult3 + p.consumableScroll * 38 * modifyOutsideLayer) * scale * mult, 
                                    rect.Center.Y + 16 * scale * mult), flip),
                                    row,
                                    ualpha,
                                    0.35f * scale, p, null, true, row.count);
                        }

                    }

                    // Count items drawn, not items in set
                    if (row != null)
                    {
                        // Only filled slots advance curHead, so gaps in the ring take no space.
                        curHead++;
                    }

                    // The left pass stops after its first filled item; the right pass stops once
                    // the centre and three more are found.
                    if (zz == 0)
                    {
                        // Draw outside left
                        if (curHead > 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (curHead > 3)
                            break;
                    }

                    // Count item for drawing
                    if (row != null)
                    {
                        // Raised after the break test, so the fourth item on the right never
                        // counts and zzz is at most 3 after the right pass.
                        zzz++;
                    }
                }
            }
        }

        /// <summary>
        /// Two-state row view for consumables (row 0) or incantations (row 1): an expanded list and
        /// a single collapsed item cross-fade on the player's useRowFrame, with row 0 using the
        /// reverse fade. Both states draw while the fade is between 0 and 1.
        /// </summary>
        private void DrawConsumableRow(Character c, float ualpha, Rectangle rect, int row)
        {
            int offX = 65;
            int offY = 0;

            int invTotal = 0;
            const int maxRows = 6;
            // Both rows have 6 slots, so end is 6 either way.
            int end = row == 0 ? maxRows : 6;

            float level = p.useRowFrame;

            if (row == 0)
                level = 1f - level;


            // Expanded list: slots are drawn from index 5 down, each 65 pixels further left, so
            // the highest filled slot is nearest the anchor. The list slides up by (1 − level) ×
            // 64 as it fades out.
            if (level > 0f)
            {
                for (int i = end - 1; i >= 0; i--)
                {
                    // Determine selected or not
                    bool selCaliber = row == 0 ? c.equipment.selConsumable == i : c.equipment.selIncantation == i;

                    InvLoot calF = null;

                    if (row == 0)
                    {
                        if (c.equipment.consumable[i].catalogIdx > -1)
                        {
                            calF = p.playerInv.inventory[c.equipment.consumable[i].invIdx];
                        }
                    }
                    else if (c.equipment.incantation[i].catalogIdx > -1)
                    {
                        calF = p.playerInv.inventory[c.equipment.incantation[i].invIdx];
                    }


                    if (calF != null)
                    {
                        // For incantations, everything except the border dims to 40 percent while
                        // the character cannot cast.
                        bool hasSpace = false;

                        if (row == 1)
                        {
                            // Conditions for dimming text
                            if (!c.stats.GetCanCast())
                            {
                                hasSpace = true;
                            }
                        }

                        Rectangle rect2 = new Rectangle(rect.X - invTotal * offX - offY, rect.Y
                            - (int)((1f - level) * 64f),
                            rect.Width, rect.Height);
                        invTotal++;

                        // Unselected slots draw at half strength; the selected one also gets an
                        // outer rectangle 2 pixels larger on each side.
                        float levelNew = selCaliber ? 1f : 0.5f;

                        // Make unselected slightly darker
                        // Border rect
                        InterfaceRender.DrawRect(rect2, ualpha * level * levelNew);

                        if (hasSpace)
                            levelNew *= 0.4f;
                        // Adjust alpha for level amount
                        if (selCaliber)
                            InterfaceRender.DrawRect(new Rectangle(rect2.X - 2, rect2.Y - 2, rect2.Width + 4, rect2.Height + 4),
                                ualpha * level * levelNew, 1);

                        InterfaceRender.DrawItem(new Vector2(rect2.Center.X, rect2.Center.Y),
                                calF, ualpha * level * levelNew, 0.5f, p, null, true, calF.count);
                    }
                }

                // invTotal − 1 is the leftmost drawn slot; the left/right glyph goes 32 pixels
                // left of it.
                if (invTotal > 0)
                {
                    invTotal--;

                    Rectangle rect2b = new Rectangle(rect.X - 0 - invTotal * offX - offY
                        , rect.Y - (int)((1f - level) * 64f)
                        , rect.Width, rect.Height);
                    Rectangle rect2c = new Rectangle(rect2b.X - 32, rect2b.Center.Y - 16, 32, 32);

                    hud.Text.DrawText(InterfaceRender.CHAR_DPAD_LEFT_RIGHT,
                        new Vector2(rect2c.Center.X - 3f, rect2c.Center.Y),
                        new Color(1f, 1f, 1f, 0.95f * ualpha * level), 0.55f, 1);
                }

                InvLoot selCalF = null;
                if (row == 0)
                {
                    if (c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1)
                    {
                        selCalF = p.playerInv.inventory[c.equipment.consumable[c.equipment.selConsumable].invIdx];
                    }
                }
                else if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx > -1)
                {
                    selCalF = p.playerInv.inventory[c.equipment.incantation[c.equipment.selIncantation].invIdx];
                }

                // Draw name of the selected item
                if (selCalF != null)
                {
                    // The selected name is right-aligned above the row, with the RB glyph placed
                    // to its left by the string's width.
                    try
                    {
                        hud.Text.DrawText(LootCatalog.category[selCalF.category].loot[selCalF.catalogIdx].titleStr,
                            new Vector2(rect.Right - 4f, rect.Top - 16f),
                            new Color(1f, 1f, 1f, ualpha * 0.8f), 0.5f, 2);
                        hud.Text.DrawText(InterfaceRender.CHAR_RB,
                            new Vector2(rect.Right - 4f - hud.Text.GetStringSpace(
                                LootCatalog.category[selCalF.category].loot[selCalF.catalogIdx].titleStr, 0.4f, p),
                                rect.Top - 16f),
                            new Color(1f, 1f, 1f, ualpha * 0.8f), 0.5f, 2);
                    }
                    catch
                    {
                    }
                }
            }

            // Collapsed view fades in as the list fades out: a 50 × 50 box 10 pixels right of the
            // anchor, rising by level × 64 + 20, with a d-pad-up glyph above it.
            level = 1f - level;
            if (level > 0)
            {
                InvLoot fullCalF = null;

                if (row == 0)
                {
                    if (c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1)
                    {
                        fullCalF = p.playerInv.inventory[c.equipment.consumable[c.equipment.selConsumable].invIdx];
                    }
                }
                else
                {
                    if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx > -1)
                    {
                        fullCalF = p.playerInv.inventory[c.equipment.incantation[c.equipment.selIncantation].invIdx];
                    }
                }

                if (fullCalF != null)
                {
                    Rectangle rect2 = new Rectangle(rect.X - offY + 10
                    , rect.Y - (int)(level * 64f + 20f)
                    , 50, 50);
                    invTotal++;

                    InterfaceRender.DrawRect(rect2, ualpha * level, 3);

                    // Draw full item
                    InterfaceRender.DrawItem(new Vector2(rect2.Center.X, rect2.Center.Y),
                            fullCalF, ualpha * level, 0.4f, p, null, true, fullCalF.count);
                    Rectangle rect2b = new Rectangle(rect2.Center.X - 16, rect2.Top - 24, 32, 32);

                    hud.Text.DrawText(InterfaceRender.CHAR_DPAD_UP,
                        new Vector2(rect2b.Center.X - 3f, rect2b.Center.Y),
                        new Color(1f, 1f, 1f, 0.95f * ualpha * level), 0.55f, 1);
                }
            }
        }

        /// <summary>
        /// Starts a quantity-arrow flash for slot 0 or 1; a click while that slot is still flashing
        /// does not restart it, so quick repeated clicks do not stretch the flash.
        /// </summary>
        internal void ClickQuantity(int p)
        {
            if (quantityArrowFrame[p] <= 0f)
            {
                quantityArrowFrame[p] = 0.25f;
            }
        }
    }
}
