/*
 * Drives per-frame ambient effects for a map from map.delta, a wrapping timer. Update advances the
 * timer. Whenever the timer crosses a 1/30 step, Update scans the 3x3 block of chunks around each
 * camera for segments in one layer whose sprite flags mark effect sources, and spawns particles
 * and positional sounds for those on screen. In co-op it runs that scan once per player, swapping
 * each player's camera into the global ScrollManager and restoring it afterwards.
 * AddGlowsToDrawList is called per segment to queue glow entries whose colours oscillate with the
 * same timer.
 */
using MapEdit;
using MapEdit.map;
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.gamestate;
using ProjectTower.particles;
using ProjectTower.player;
using SheetEdit.TextureSheet;
using System;

namespace ProjectTower.map
{
    public class MapUpdate
    {
        /// <summary>
        /// The map whose timer, layers and chunk grid this class reads and advances.
        /// </summary>
        Map map;

        public MapUpdate(Map map)
        {
            this.map = map;
        }

        /// <summary>
        /// Wraps by subtracting rather than resetting, so the overshoot carries over. Example:
        /// delta 62.80 plus a frame time of 0.05 gives 62.85, which becomes 0.03. This keeps the
        /// cos and sin arguments in AddGlowsToDrawList bounded.
        /// </summary>
        internal void UpdateDelta()
        {
            map.delta += Game1.frameTime;
            if (map.delta > 62.82f) { map.delta -= 62.82f; }

        }

        public void Update()
        {
            // pDelta must be captured before UpdateDelta so the old and new timer values can be
            // compared for a step crossing.
            map.pDelta = map.delta;
            UpdateDelta();
            // Scans only when delta moves into a new 1/30 slot. pDelta 0.030 is slot 0 and delta
            // 0.040 is slot 1, so the scan runs; 0.034 to 0.036 stays in slot 1 and skips. A frame
            // that jumps several slots still scans once, and a wrap in UpdateDelta also changes
            // the slot.
            if ((int)(map.pDelta * 30f) != (int)(map.delta * 30f))
            {
                int fakeLoopCount = 1;
                // coopPlayerIdx above -1 means a second player exists, so the scan below repeats
                // once per camera.
                if (GameStateManager.coopPlayerIdx > -1) { fakeLoopCount = 2; }
                
                for (int fakeLoopIdx = 0; fakeLoopIdx < fakeLoopCount; fakeLoopIdx++)
                {
                    // Saved so the global camera can be restored after a co-op pass overwrites it.
                    Vector2 pScroll = ScrollManager.scroll; float pZoom = ScrollManager.zoom;
                    // Layer 5 is scanned by default and layer 15 once the relevant camera's
                    // indoors value exceeds 0.5.
                    int layer = 5;
                    if (fakeLoopCount == 2)
                    {
                        Player player = (fakeLoopIdx == 0) ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();
                        // Swapped into the globals so the chunk selection below follows this
                        // player's camera for this pass.
                        ScrollManager.scroll = player.camMgr.scroll; ScrollManager.zoom = player.camMgr.zoom;
                        if (player.camMgr.indoors > 0.5f) { layer = 15; }
                    }
                    else
                    {
                        // Single player keeps the current global scroll and only checks the main
                        // player's indoor value.
                        if (PlayerMgr.GetMainPlayer().camMgr.indoors > 0.5f) { layer = 15; }
                    }
                    Layer lr = map.layer[layer];
                    // Chunks span 3200 by 1600 in scroll units, and the loops visit the chunk
                    // under the scroll position plus its eight neighbours. Example: scroll (7000,
                    // 2000) gives initX 2 and initY 1, so x 1 to 3 and y 0 to 2 are visited.
                    int initX = (int)(ScrollManager.scroll.X / 3200); int initY = (int)(ScrollManager.scroll.Y / 1600);
                    for (int i = initX - 1; i < initX + 2; i++)
                    {
                        for (int j = initY - 1; j < initY + 2; j++)
                        {
                            // Skips neighbour indices that fall off the grid edges, such as -1 at
                            // the left or top.
                            if (i >= 0 && j >= 0 && i < map.mapGrid.tX && j < map.mapGrid.tY)
                            {
                                // Each chunk lists indices into this layer's seg array; null
                                // entries in seg are skipped.
                                for (int k = 0; k < map.mapGrid.chunk[i, j].layer[layer].Length; k++)
                                {
                                    Seg sg = lr.seg[map.mapGrid.chunk[i, j].layer[layer][k]];
                                    if (sg != null)
                                    {
                                        XTexture tex = texturesheet.Textures.tex[sg.textureIdx];
                                        Vector2 screenLoc = ScrollManager.GetScreenLoc(sg.loc, 0);
                                        // The vertical window defaults to the screen height, while
                                        // X is tested against the screen width with no margin.
                                        float minY = 0; float maxY = ScrollManager.screenSize.Y;
                                        XSprite sprite = tex.GetCell(sg.idx);

                                        // For flags 63, 64 and 88 the window grows by 600 times
                                        // cannedDepth[0] on both sides. This matches the 600-unit
                                        // emission offset used below for 63 and 88, so segments
                                        // just past the top or bottom edge still emit.
                                        if (sprite.flags == 63 || sprite.flags == 64 || sprite.flags == 88)
                                        {
                                            minY -= 600 * ScrollManager.cannedDepth[0];
                                            maxY += 600 * ScrollManager.cannedDepth[0];
                                        }

                                        // The bounds are strict, so a segment exactly on the left
                                        // or top edge counts as off screen. Every effect below
                                        // needs this test to pass.
                                        if (screenLoc.X > 0 && screenLoc.Y > minY && screenLoc.X < ScrollManager.screenSize.X && screenLoc.Y < maxY)
                                        {
                                            #region Waterfall, Lavafall, Tarfall sprites: Create particles and play sounds
                                            if (sprite.flags == 63 || sprite.flags == 88)
                                            {
                                                // Flag 88 flips dir, moving the emission point from
                                                // y minus 600 to y plus 600 and passing the flipped
                                                // direction to both particles.
                                                int dir = 1; if (sprite.flags == 88) { dir = -1; }
                                                // Sound 10 is requested with no position for each
                                                // visible 63 or 88 segment on every pass.
                                                Sound.PlaySpre(10);
                                                ParticleManager.AddBackRefractParticle(135, sg.loc + new Vector2(0, -600 * dir), Vector2.Zero, Rand.GetRandomFloat(0.1f, 0.2f) * sg.scaling.X, 1, dir);
                                                ParticleManager.AddBackAdditiveParticle(135, sg.loc + new Vector2(0, -600 * dir), Vector2.Zero, Rand.GetRandomFloat(0.1f, 0.2f) * sg.scaling.X, 0.25f, dir, 1);
                                                // Picks sound 19 or 18 by the parity of k, the
                                                // segment's position in the chunk list, so adjacent
                                                // entries alternate.
                                                if (k % 2 == 0) { Sound.PlaySpre(19, sg.loc, 1); }
                                                else { Sound.PlaySpre(18, sg.loc, 1); }
                                            }
                                            #endregion
                                            #region South-facing waterfall: Create particles
                                            if (sprite.flags == 76)
                                            {
                                                // A coin toss sends each particle to the front or
                                                // the back additive list. Velocity X is 5 to 20 here
                                                // and -20 to -5 for flag 77.
                                                if (Rand.CoinToss(0.5f)) { ParticleManager.AddAdditiveParticle(138, sg.loc + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, Rand.GetRandomVec2(5, 20, 0, 0), Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                                else { ParticleManager.AddBackAdditiveParticle(138, sg.loc + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, Rand.GetRandomVec2(5, 20, 0, 0), Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                            }
                                            #endregion
                                            #region North-facing waterfall: Create particles
                                            if (sprite.flags == 77)
                                            {
                                                if (Rand.CoinToss(0.5f)) { ParticleManager.AddAdditiveParticle(138, sg.loc + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, Rand.GetRandomVec2(-20, -5, 0, 0), Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                                else { ParticleManager.AddBackAdditiveParticle(138, sg.loc + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, Rand.GetRandomVec2(-20, -5, 0, 0), Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                            }
                                            #endregion
                                            #region Cascading waterfall: Create particles
                                            if (sprite.flags == 75)
                                            {
                                                // dir points along the segment's rotation with
                                                // length 250 to 500 times scaling.X. The particle
                                                // spawns half of dir behind the location and uses
                                                // dir as its velocity.
                                                Vector2 dir = new Vector2((float)Math.Cos(sg.rotation), (float)Math.Sin(sg.rotation)) * Rand.GetRandomFloat(250, 500) * sg.scaling.X;
                                                if (Rand.CoinToss(0.5f)) { ParticleManager.AddAdditiveParticle(137, sg.loc - dir / 2 + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, dir, Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                                else { ParticleManager.AddBackAdditiveParticle(137, sg.loc - dir / 2 + Rand.GetRandomVec2(-1, 1, -1, 1) * 30, dir, Rand.GetRandomFloat(0.01f, 1), sg.rotation, 0); }
                                            }
                                            #endregion
                                            
                                            #region Noisy_Spring_Pool: Create particles/Play sound - flag 4
                                            // Each visible flag 4 segment plays sound 3 on every
                                            // pass and always adds one refract and one additive
                                            // particle. A 20% roll adds a subtractive particle and
                                            // a 10% roll adds particle 121.
                                            if (sprite.flags == 4)
                                            {
                                                Sound.PlaySpre(3, sg.loc, 1);
                                                ParticleManager.AddBackRefractParticle(63, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                if (Rand.CoinToss(0.2f)) { ParticleManager.AddBackSubtractiveParticle(0, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1)); }
                                                ParticleManager.AddBackAdditiveParticle(1, sg.loc, Rand.GetRandomVec2(-10, 100, -200, -100) * 0.5f, Rand.GetRandomFloat(0.1f, 0.2f), Rand.GetRandomFloat(-1, 1), 1);
                                                if (Rand.CoinToss(0.1f)) { ParticleManager.AddBackAdditiveParticle(121, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200) * 0.5f, Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1)); }
                                            }
                                            #endregion
											#region Noisy_Cursebook: Create particles
											// Runs only while upsideDown holds, matching the early
											// return for flag 31 in AddGlowsToDrawList.
											if (sprite.flags == 31 && GameStateManager.upsideDown) {
												// faceDir is the unit vector at rotation minus a
												// quarter turn, and faceOtherDir is perpendicular to
												// it. Particles appear 1 to 100 units out along
												// faceDir, up to 10 to either side, and drift
												// outward at up to 200.
												Vector2 faceDir = new Vector2((float)Math.Cos(sg.rotation - (float)Math.PI / 2), (float)Math.Sin(sg.rotation - (float)Math.PI / 2));
												Vector2 faceOtherDir = new Vector2(faceDir.Y, -faceDir.X);
												ParticleManager.AddBackAdditiveParticle(113, sg.loc + faceDir * Rand.GetRandomFloat(1, 100) + faceOtherDir * Rand.GetRandomFloat(-10, 10), faceDir * Rand.GetRandomFloat(0, 200), Rand.GetRandomFloat(0f, 0.1f), Rand.GetRandomFloat(-1, 1));
											}
											#endregion
                                            #region Tree_Shaker: Create particles - flag 7
                                            // Unlike the spring pools, flag 7 adds to the front
                                            // particle lists rather than the back ones, and its
                                            // subtractive particle is not gated by a roll.
                                            if (sprite.flags == 7)
                                            {
                                                Sound.PlaySpre(3, sg.loc, 1);
                                                ParticleManager.AddSubtractiveParticle(0, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                ParticleManager.AddAdditiveParticle(1, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200) * 0.5f, Rand.GetRandomFloat(0.25f, 0.5f), Rand.GetRandomFloat(-1, 1), 4);
                                                if (Rand.CoinToss(0.1f)) { ParticleManager.AddAdditiveParticle(121, sg.loc, Rand.GetRandomVec2(-10, 10, -300, -200) * 0.5f, Rand.GetRandomFloat(0.25f, 0.5f), Rand.GetRandomFloat(-1, 1)); }
                                            }
                                            #endregion
                                            #region Mini_Green_Fountain: Create particles - flag 18
                                            // Flag 18 shifts its spawn points upward by 10 to 20
                                            // units from the location. Flag 92 below uses smaller
                                            // offsets and a smaller subtractive size.
                                            if (sprite.flags == 18)
                                            {
                                                Sound.PlaySpre(3, sg.loc, 1);
                                                if (Rand.CoinToss(0.2f)) { ParticleManager.AddBackSubtractiveParticle(0, sg.loc + new Vector2(0, -15) + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -100, -20), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1)); }
                                                ParticleManager.AddBackRefractParticle(63, sg.loc + new Vector2(0, -20) + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -200, -20), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                ParticleManager.AddBackAdditiveParticle(1, sg.loc + new Vector2(0, -10), Rand.GetRandomVec2(-10, 100, -300, 0) * 0.5f, Rand.GetRandomFloat(0.25f, 0.25f), Rand.GetRandomFloat(-1, 1), 3);
                                                if (Rand.CoinToss(0.1f)) { ParticleManager.AddBackAdditiveParticle(121, sg.loc + new Vector2(0, -10), Rand.GetRandomVec2(-10, 10, -300, -200) * 0.5f, Rand.GetRandomFloat(0.25f, 0.25f), Rand.GetRandomFloat(-1, 1)); }
                                            }
                                            #endregion
                                            #region Small Noisy Spring Pool: Create particles - flag 92
                                            if (sprite.flags == 92)
                                            {
                                                Sound.PlaySpre(3, sg.loc, 1);
                                                if (Rand.CoinToss(0.1f)) { ParticleManager.AddBackSubtractiveParticle(0, sg.loc + new Vector2(0, -5) + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -100, -20), Rand.GetRandomFloat(0.05f, 0.15f), Rand.GetRandomFloat(-1, 1)); }
                                                ParticleManager.AddBackRefractParticle(63, sg.loc + new Vector2(0, -10) + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -200, -20), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                ParticleManager.AddBackAdditiveParticle(1, sg.loc + new Vector2(0, 0), Rand.GetRandomVec2(-10, 100, -100, 0) * 0.5f, Rand.GetRandomFloat(0.25f, 0.25f), Rand.GetRandomFloat(-1, 1), 3);
                                                if (Rand.CoinToss(0.1f)) { ParticleManager.AddBackAdditiveParticle(121, sg.loc + new Vector2(0, 0), Rand.GetRandomVec2(-10, 10, -300, -200) * 0.5f, Rand.GetRandomFloat(0.25f, 0.25f), Rand.GetRandomFloat(-1, 1)); }
                                            }
											#endregion
                                            #region Small Light Blue Spring Pool: Create particles - flag 17
                                            // Flag 17 always adds four particles with no random
                                            // rolls: two subtractive, one additive and one
                                            // refract.
                                            if (sprite.flags == 17)
                                            {
                                                Sound.PlaySpre(3, sg.loc, 1);
                                                ParticleManager.AddBackSubtractiveParticle(0, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                ParticleManager.AddBackAdditiveParticle(1, sg.loc, Rand.GetRandomVec2(-10, 100, -300, -200) * 0.5f, Rand.GetRandomFloat(0.25f, 0.5f), Rand.GetRandomFloat(-1, 1), 2);
                                                ParticleManager.AddBackSubtractiveParticle(0, sg.loc + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -100, -20), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                                ParticleManager.AddBackRefractParticle(63, sg.loc + Rand.GetRandomVec2(-20, 20, -10, -10), Rand.GetRandomVec2(-10, 100, -200, -20), Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1));
                                            }
                                            #endregion

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Restores only after co-op passes, because single player never overwrote the
                    // globals.
                    if (fakeLoopCount == 2)
                    {
                        ScrollManager.scroll = pScroll; ScrollManager.zoom = pZoom;
                    }
                }
            }
        }

        /// <summary>
        /// Queues glow entries for one segment into glowMgr. Only textures of type 2 produce
        /// entries, and the sprite cell's flags choose the pattern. Colours oscillate with
        /// map.delta plus the segment's X and Y, so segments at different positions pulse out of
        /// phase.
        /// </summary>
        public void AddGlowsToDrawList(XTexture texture, Seg seg, MapEdit.glows.GlowMgr glowMgr, Layer lr)
        {
            // Set to 0.2 on every call, overriding whatever value map.glowBrite held before.
            map.glowBrite = 0.2f;
            if (texture.type == 2)
            {
                float r = 0; float g = 0; float b = 0; float size = 0; int blendMode = -1;
                int flags = texture.GetCell(seg.idx).flags;
                if (flags == 19)
                {
                    // moveDir sways by up to 0.1 radians around a quarter turn. The glow therefore
                    // sits 100 units from the location, mostly along +Y, and drifts slightly
                    // sideways over time.
                    float moveDir = (float)Math.Cos(map.delta * 2.5f + seg.loc.X + seg.loc.Y) * 0.1f;
                    moveDir += (float)Math.PI / 2;
                    blendMode = 1;
                    Vector2 glowLoc = seg.loc;
                    glowLoc += new Vector2((float)Math.Cos(moveDir), (float)Math.Sin(moveDir)) * 100;
                    size = ScrollManager.GetSize(1f) * 4;
                    // Example at phase 0: g is cos(0) * 0.1 + 0.9 = 1.0 and b is sin(0) * 0.2 +
                    // 0.5 = 0.5. After scaling by glowBrite 0.2, r, g and b are 0.2, 0.2 and 0.1.
                    r = 1; g = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.9f;
                    b = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    // The first entry uses blend mode 0 at three times the size. The two mode-1
                    // entries at single and double size use the flat glowBrite grey.
                    glowMgr.Add(0, ScrollManager.GetScreenLoc(glowLoc, seg.depth), 1, 1, 1, size * 3, 0);
                    glowMgr.Add(blendMode, ScrollManager.GetScreenLoc(glowLoc, seg.depth), map.glowBrite, map.glowBrite, map.glowBrite, size, 1);
                    glowMgr.Add(blendMode, ScrollManager.GetScreenLoc(glowLoc, seg.depth), map.glowBrite, map.glowBrite, map.glowBrite, size * 2, 1);
                }
                else if (flags == 4)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    r = 1; g = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.8f;
                    b = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 1, 1, 1, size, 0);
                    glowMgr.Add(blendMode, screenLoc, map.glowBrite, map.glowBrite, map.glowBrite, size * 0.75f, 1);
                }
                else if (flags == 25)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    r = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.7f;
                    g = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    b = 1;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 0.1f, 1f, 1f, size, 0);
                    // The coloured entry scales r and b up by 1.2 and cuts g to a quarter, tilting
                    // the glow toward red and blue.
                    glowMgr.Add(blendMode, screenLoc, r * 1.2f, g * 0.25f, b * 1.2f, size * 0.75f, 0);
                }
                else if (flags == 31)
                {
                    // Returns without adding anything unless upsideDown holds, the same condition
                    // Update uses for this flag's particles.
                    if (GameStateManager.upsideDown == false) { return; }
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    r = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.7f;
                    g = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    b = 1;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    // Three entries shrink from half to a tenth to a twentieth of size, and the
                    // smallest keeps only red.
                    glowMgr.Add(0, screenLoc, 1f, 0.1f, 1f, size * 0.5f, 0);
                    glowMgr.Add(blendMode, screenLoc, r, 0, b, size * 0.1f, 0);
                    glowMgr.Add(blendMode, screenLoc, r, 0f, 0f, size * 0.05f, 0);
                }
                else if (flags == 26)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    r = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.8f;
                    g = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    b = 1;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 0.1f, 1f, 1f, size * 0.5f, 0);
                    glowMgr.Add(blendMode, screenLoc, r * 0.125f, g * 0.5f, b * 1f, size * 0.5f, 0);
                }
                else if (flags == 6)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    r = 1; g = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.8f;
                    b = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 1, 1, 1, size, 0);
                    glowMgr.Add(blendMode, screenLoc, map.glowBrite, map.glowBrite, map.glowBrite, size * 0.75f, 1);
                    // A fresh 0.10 to 0.12 size factor on each call makes this inner entry
                    // flicker.
                    glowMgr.Add(blendMode, screenLoc, r, g, b, size * Rand.GetRandomFloat(0.10f, 0.12f), 0);
                }
                else if (flags == 74)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 10;
                    // The channel roles swap here: blue is fixed at 1 while green and red
                    // oscillate.
                    b = 1; g = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.7f;
                    r = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 1, 1, 1, size, 0);
                    glowMgr.Add(blendMode, screenLoc, r, g, b, size, 0);
                    // Two inner entries get random size factors on each call, a coloured one at
                    // 0.10 to 0.12 and a white one at a tenth of that.
                    glowMgr.Add(blendMode, screenLoc, r, g, b, size * Rand.GetRandomFloat(0.10f, 0.12f), 0);
                    glowMgr.Add(blendMode, screenLoc, 1, 1, 1, size * Rand.GetRandomFloat(0.010f, 0.012f), 0);

                }
                else if (flags == 7 || flags == 17 || flags == 18 || flags == 92)
                {
                    blendMode = 1;
                    size = ScrollManager.GetSize(1f) * 20;
                    r = 1; g = (float)Math.Cos(map.delta + seg.loc.X + seg.loc.Y) * 0.1f + 0.7f;
                    b = (float)Math.Sin(map.delta + seg.loc.X + seg.loc.Y) * 0.2f + 0.5f;
                    r *= map.glowBrite; g *= map.glowBrite; b *= map.glowBrite;
                    r *= 0.5f; g *= 0.5f; b *= 0.5f;

                    Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
                    glowMgr.Add(0, screenLoc, 1, 1, 1, size, 0);
                    glowMgr.Add(blendMode, screenLoc, map.glowBrite, map.glowBrite, map.glowBrite, size * 0.75f, 1);
                    glowMgr.Add(blendMode, screenLoc, r * 1.5f, g, b, size * Rand.GetRandomFloat(0.10f, 0.12f), 0);
                }
            }
        }
    }
}
