/*
 * Draws editor overlays for a grid of cells 64 world units wide and 32 tall, read from the Map
 * given to the constructor. Each public method turns the screen corners into a column and row
 * range with ScrollManager.GetRealLoc, walks that range, skips out-of-map indices and zero values,
 * and stretches one texel of Game1.nullTex into a tinted rectangle or bar.
 * ScrollManager.GetScreenLoc places each shape and ScrollManager.cannedDepth[0] scales it.
 * DrawLayers tints cells by layer, DrawCol outlines collision shapes while DebugMgr.showCol is
 * set, and DrawColForWorldMap scatters faint enlarged blocks. None of them begins or ends
 * SpriteTools.sprite, so callers must wrap them in that batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using ProjectTower.debug;
using ProjectTower.map;
using ProjectTower;

using MapEdit;
using MapEdit.map;

namespace ProjectTower.map
{
    /// <summary>
    /// Holds no drawing state of its own. Every call re-reads the map and the scroll state, so the
    /// overlay always follows the current cell contents and view.
    /// </summary>
    public class MapEditDraw
    {
        /// <summary>
        /// Shared reference to the map being drawn. It is stored, not copied, so edits to the map's
        /// cells show up on the next draw. A null map is not checked here and fails on the first
        /// in-range cell a draw method tests.
        /// </summary>
        Map map;

        /// <summary>
        /// Takes the map once and offers no way to replace it, so drawing a different map needs a
        /// new MapEditDraw.
        /// </summary>
        public MapEditDraw(Map map)
        {
            this.map = map;
        }

        /// <summary>
        /// Paints each visible cell whose layer value is nonzero with a half-transparent rectangle,
        /// in a colour chosen per LayerNames value, so the editor shows which layer each cell
        /// belongs to. Layer values that match no case draw nothing, because the switch has no
        /// default.
        /// </summary>
        public void DrawLayers()
        {

            // Maps the screen's top-left and bottom-right corners back to world coordinates for
            // scroll layer 0, the same layer index every GetScreenLoc call below uses. The visible
            // cell range is derived from these two points.
            Vector2 distTopLeft = ScrollManager.GetRealLoc(new Vector2(0, 0), 0);
            Vector2 distButtomRight = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0);

            // Divides by the cell size (64 wide, 32 tall) and truncates to get cell indices, then
            // widens the range by one cell before and two after, because the upper bounds are
            // exclusive and truncation rounds toward zero. Example: corners at world (130, 70) and
            // (1410, 790) give x from 2-1=1 to below 22+2=24 and y from 1 to below 24+2=26. A
            // corner at x = -10 truncates to 0, so the -1 margin reaches column -1, which the
            // bounds check then drops.
            int xDistumLeft = (int)(distTopLeft.X / 64) - 1;
            int xDistumRight = (int)(distButtomRight.X / 64) + 2;
            int yDistumLeft = (int)(distTopLeft.Y / 32) - 1;
            int yDistumRight = (int)(distButtomRight.Y / 32) + 2;


            // Walks columns in the outer loop and rows in the inner loop. The order only affects
            // the sequence in which sprites are queued, since all of them use the same layer depth
            // of 1.
            for (int xx = xDistumLeft; xx < xDistumRight; xx++)
            {
                for (int yy = yDistumLeft; yy < yDistumRight; yy++)
                {
                    // The index checks come first and && short-circuits, so map.col is only
                    // indexed inside 0..xUnits-1 and 0..yUnits-1. Reversing the order would throw
                    // IndexOutOfRangeException at the screen margins. Layer 0 counts as empty and
                    // draws nothing.
                    if (xx >= 0 && yy >= 0 && xx < map.xUnits && yy < map.yUnits && map.col[xx, yy].layer != 0)
                    {
                        // A cell's top-left corner in world space is (xx * 64, yy * 32), so cell
                        // (3, 5) starts at (192, 160).
                        Vector2 screenloc = ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0);

                        // A second cull in screen space that tests only the cell's corner. A cell
                        // starting up to 100 pixels above or left of the screen is still drawn so
                        // its visible part shows. A cell starting at or past the right or bottom
                        // edge cannot be seen and is dropped.
                        if (screenloc.X > -100 && screenloc.Y > -100 && screenloc.X < ScrollManager.screenSize.X && screenloc.Y < ScrollManager.screenSize.Y )
                        {
                            // Every branch issues the same Draw and differs only in colour. One
                            // 1x1 source texel is scaled to 64 by 32 times cannedDepth[0], with
                            // zero rotation and a zero origin so the rectangle's top-left sits on
                            // the cell corner. Alpha 0.5 lets the underlying map show through.
                            switch (map.col[xx, yy].layer)
                            {
                                case (int)LayerNames.light:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1f, 0.5f, 0f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.lightFarAway :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.8f, 0.5f, 0f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.effectBehindPlayers :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.5f, 1f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.effectInFrontOfPlayers :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.5f, 0.5f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.effectBehindBloom:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.35f, 0.35f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.lightNear:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 1f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.lightFar :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.4f, 0.8f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // fogFront uses the same tint as effectBehindPlayers, so these two
                                // layers look alike on screen.
                                case (int)LayerNames.fogFront :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.5f, 1f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.fogBack:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 1f, 1f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.fogParallax:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.25f, 0.25f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.stuffFront:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.5f, 0.35f, 0.05f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.stuffBack :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.05f, 0.35f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.stuffParallax:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.5f, 0.5f, 0.05f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.skyParallax:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.05f, 0.05f, 0.15f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.behindPlayer :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.6f, 0.6f, 0f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.skyBehindParallax :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.2f, 0.5f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.blood :
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.5f, 0.2f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.inFrontOfPlayer:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.6f, 0.6f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.skyFrontOfPlayer :
                                     SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.5f, 0f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.bloodHard:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0f, 0.65f, 0f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.bloodHardFrontOfPlayer:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.3f, 0.3f, 0.3f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.cam:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.3f, 0.3f, 0.6f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.marker:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.6f, 0.5f, 0.5f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.basic:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.65f, 0.65f, 0.65f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.frontOfEvenEffects:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.8f, 0.9f, 1f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case (int)LayerNames.lightFarFarAway:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.6f, 0.7f, 1f, 0.5f), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scatters white blocks over cells whose collision value is 1, 2, 3, 5, 6, 7, 10 or 11.
        /// Other values, including 4, 8, 9 and 12 and up, draw nothing. Unlike DrawCol it ignores
        /// DebugMgr.showCol, and unlike DrawLayers it has no screen-space cull, relying only on the
        /// cell range and the map bounds.
        /// </summary>
        public void DrawColForWorldMap()
        {

            // Uses the same visible-range computation as DrawLayers: the world corners of the
            // screen are divided by 64 and 32, then widened by one cell before and two after.
            Vector2 distTopLeft = ScrollManager.GetRealLoc(new Vector2(0, 0), 0);
            Vector2 distButtomRight = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0);

            int xDistumLeft = (int)(distTopLeft.X / 64) - 1;
            int xDistumRight = (int)(distButtomRight.X / 64) + 2;
            int yDistumLeft = (int)(distTopLeft.Y / 32) - 1;
            int yDistumRight = (int)(distButtomRight.Y / 32) + 2;


            for (int xx = xDistumLeft; xx < xDistumRight; xx++)
            {
                for (int yy = yDistumLeft; yy < yDistumRight; yy++)
                {
                    // Bounds are checked before map.col is indexed, and collision value 0 is
                    // skipped as empty.
                    if (xx >= 0 && yy >= 0 && xx < map.xUnits && yy < map.yUnits && map.col[xx, yy].col != 0)
                    {
                        // The listed cases fall through to the single draw under case 11, so all
                        // eight values get the identical block. C# allows this fall-through
                        // because the earlier labels have no statements.
                        switch (map.col[xx, yy].col)
                        {
                            case 1:
                           
                            case 2:
                          
                            case 3:
                          
                            case 5:
                          
                            case 6:
                          
                            case 7:
                            
                            case 10:
                            
                            case 11:
                                // Each block is three cells wide and tall, 192 by 96 before
                                // cannedDepth[0], and anchored at the cell's top-left. It
                                // therefore spills over the two cells to the right and below, and
                                // neighbouring blocks overlap. Alpha comes from
                                // Rand.GetRandomFloat between 0 and 0.3 on every call, so the same
                                // cell gets a different strength each time this runs.
                                SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2( xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 1, 1, Rand.GetRandomFloat(0f , 0.3f)), 0, new Vector2(), new Vector2(64f, 32f) * ScrollManager.cannedDepth[0] * 3f, SpriteEffects.None, 1f);
                                break;
                        }                
                    }
                }
            }
        }

        /// <summary>
        /// Outlines the collision shape of each visible cell for debugging, choosing flat or sloped
        /// bars, edge ticks, chevrons or full-cell fills by the cell's collision value. Nothing is
        /// drawn unless DebugMgr.showCol is true. Most shapes are green; values 2, 3 and any
        /// unlisted value are red, 12 and 13 are blue, and 4 and 14 are magenta.
        /// </summary>
        public void DrawCol()
        {
            // The flag is read on every call, so toggling it takes effect on the next call without
            // touching any other state.
            if (DebugMgr.showCol)
            {
                Vector2 distTopLeft = ScrollManager.GetRealLoc(new Vector2(0, 0), 0);
                Vector2 distButtomRight = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0);

                int xDistumLeft = (int)(distTopLeft.X / 64) - 1;
                int xDistumRight = (int)(distButtomRight.X / 64) + 2;
                int yDistumLeft = (int)(distTopLeft.Y / 32) - 1;
                int yDistumRight = (int)(distButtomRight.Y / 32) + 2;


                for (int xx = xDistumLeft; xx < xDistumRight; xx++)
                {
                    for (int yy = yDistumLeft; yy < yDistumRight; yy++)
                    {
                        // Uses the same bounds-then-index order as the other methods, and 0 means
                        // no collision and is not drawn. Unlike DrawLayers, there is no extra
                        // screen-space cull here.
                        if (xx >= 0 && yy >= 0 && xx < map.xUnits && yy < map.yUnits && map.col[xx, yy].col != 0)
                        {
                            switch (map.col[xx, yy].col)
                            {

                                // Value 10 draws a 1-wide vertical tick on the cell's right edge
                                // at x + 64. It adds a 32-wide horizontal tick along the top, from
                                // the cell's centre to its right edge, forming a corner in the
                                // top-right.
                                case 10:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx) * 64f + 64, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0, 0.5f), 0, new Vector2(), new Vector2(1, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 0.5f) * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0, 0.5f), 0, new Vector2(), new Vector2(32, 1) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);

                                    break;
                                // Value 11 mirrors value 10 on the left. Both ticks start at the
                                // top-left corner: the vertical one runs down the left edge and
                                // the horizontal one across the left half of the top.
                                case 11:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0, 0.5f), 0, new Vector2(), new Vector2(1, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0, 0.5f), 0, new Vector2(), new Vector2(32, 1) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 8 draws a flat 64 by 6.4 bar along the top edge plus a
                                // second bar from the bottom-left corner rotated by -0.47 radians.
                                // XNA rotation turns clockwise on screen, so the negative angle
                                // makes this bar rise to the right. At length 64 it spans about
                                // 64·cos 0.47 ≈ 57 across and 64·sin 0.47 ≈ 29 up, nearly reaching
                                // the top of the 32-tall cell.
                                case 8:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 1) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), -0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);

                                    break;
                                // Value 9 keeps the same flat top bar. Its slope starts at the
                                // top-left corner and is rotated by +0.47, so it falls to the
                                // right and ends about 29 units down, near the bottom-right.
                                case 9:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);

                                    break;
                                // Value 5 draws only the flat top bar shared by values 8 and 9.
                                case 5:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 6 draws only the rising slope of value 8, anchored at the
                                // bottom-left corner (yy + 1) * 32.
                                case 6:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 1) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), -0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 7 draws only the falling slope of value 9, anchored at the
                                // top-left corner.
                                case 7:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Values 2 and 3 repeat the single slopes of 6 and 7 exactly,
                                // differing only in being drawn red instead of green.
                                case 2:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 1) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 0 , 0.5f), -0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                case 3:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 0 , 0.5f), 0.47f, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 12 draws a blue flat bar along the top edge plus a 1-wide
                                // vertical line down the middle of the cell at x + 32, making a T
                                // shape.
                                case 12:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.1f, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.1f, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(1, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 13 is the inverted T. Its flat bar starts at (yy + 1) *
                                // 32, the top of the next row, so the bar's 6.4 thickness lies
                                // just below this cell, while the vertical line stays in the
                                // middle.
                                case 13:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 1f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.1f, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.1f, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(1, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 15 fills the whole 64 by 32 cell in dark green instead of
                                // drawing an outline.
                                case 15:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx) * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0.1f, 0.6f, 0, 0.5f), 0, new Vector2(), new Vector2(64, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 14 draws a magenta cross. A flat bar runs at half height,
                                // (yy + 0.5) * 32, which is 16 units down, and a 5-wide vertical
                                // bar covers the full 32 height at the horizontal centre.
                                case 14:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx) * 64f, (yy + 0.5f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(64, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(5, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 16 draws two 51.2-long bars from the top centre of the
                                // cell, rotated 0.8 and π - 0.8 (2.3415928) radians. One heads
                                // down-right and the other down-left as mirror images, forming a
                                // peak at the top. Each reaches about 51.2·sin 0.8 ≈ 36.7 down,
                                // slightly past the bottom of the 32-tall cell.
                                case 16:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), (float)(yy) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0.8f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), (float)(yy) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 2.3415928f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 17 flips value 16 vertically. The pair is anchored at the
                                // bottom centre with angles -0.8 and π + 0.8 (3.9415927), so both
                                // legs rise and meet in a point at the bottom.
                                case 17:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), (yy + 1) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), -0.8f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(((xx + 0.5f) * 64f), (yy + 1) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 3.9415927f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 19 starts both bars at the left edge at half height,
                                // opening to the right at ±0.35 radians to form a point on the
                                // left. Each spans about 51.2·cos 0.35 ≈ 48 across and 51.2·sin
                                // 0.35 ≈ 17.6 up or down. From the 16-unit midpoint, that reaches
                                // just past the top and bottom edges.
                                case 19:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 0.5f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 0.35f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, (yy + 0.5f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), -0.35f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 18 mirrors value 19. It is anchored at the right edge, (xx
                                // + 1) * 64, with angles π - 0.35 and π + 0.35, so the bars open
                                // to the left and the point is on the right.
                                case 18:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 1) * 64f, (yy + 0.5f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 2.7915928f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 1) * 64f, (yy + 0.5f) * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(0, 1, 0 , 0.5f), 3.4915926f, new Vector2(), new Vector2(51.2f, 6.4f) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;
                                // Value 4 draws three 5-wide magenta vertical bars, each 32 tall,
                                // at a quarter, half and three quarters of the cell width: x + 16,
                                // x + 32 and x + 48.
                                case 4:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 0.25f) * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(5, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 0.75f) * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(5, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2((xx + 0.5f) * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 1 , 0.5f), 0, new Vector2(), new Vector2(5, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);

                                    break;
                                // Any other nonzero value fills the whole cell red. This covers 1
                                // and anything above 19 or below 0, so collision values without a
                                // shape of their own show as solid red cells.
                                default:
                                    SpriteTools.sprite.Draw(Game1.nullTex, ScrollManager.GetScreenLoc(new Vector2(xx * 64f, yy * 64f * 0.5f), 0), new Rectangle(0, 0, 1, 1), new Color(1, 0, 0 , 0.5f), 0, new Vector2(), new Vector2(64, 32) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1f);
                                    break;


                            }
                        }
                    }
                }
            }
        }

    }
}
