/*
 * Renders the skill tree view: a parallax background, decoration images, node icons with state
 * colours and rank markers, and the links from each node to its parents. Positions are kept in
 * tree coordinates and turned into screen pixels through scroll, zoom and size; GetRealLoc is the
 * inverse. Update advances delta, which spins some decoration images, while node pulses follow
 * MapMgr.map.delta. Draw reads SkillTree.nodes and SkillTree.imgs, so the tree must be loaded
 * first, and it ends a sprite batch the caller has already begun. MakeTrail separately collects
 * the parent links above a node into unlockTrail.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower;
using ProjectTower.map;
using ProjectTower.player;

namespace SkillTreeEdit.skilltree
{
    public class SkillTreeDraw
    {
        /// <summary>
        /// Tree coordinate shown at the centre of the screen.
        /// </summary>
        public Vector2 scroll;
        public float zoom;
        /// <summary>
        /// Screen size in pixels; used for centring and for culling.
        /// </summary>
        public Vector2 size;
        /// <summary>
        /// Animation clock advanced by Update; it drives the spin of some decoration images.
        /// </summary>
        public float delta;
        public List<Point> unlockTrail;

        public void Update(float frameTime)
        {
            // Subtracts one period per call, so delta stays below 62.831856f as long as a single
            // frameTime is smaller than that.
            delta += frameTime;
            if (delta > 62.831856f)
            {
                delta -= 62.831856f;
            }
        }

        public SkillTreeDraw(Vector2 size)
        {
            this.size = size;
            zoom = 0.3f;
            scroll = new Vector2(0, 0);
        }

        /// <summary>
        /// Rebuilds unlockTrail as the (node index, parent slot) links from nodeIdx up through all
        /// of its ancestors.
        /// </summary>
        public void MakeTrail(int nodeIdx, PlayerStats pStats)
        {
            unlockTrail = new List<Point>();
            MakeTrailRec(nodeIdx, pStats, unlockTrail);
        }

        /// <summary>
        /// Follows every non-empty parent slot. Contains keeps each link only once in path when two
        /// branches share an ancestor, but that ancestor is still walked again. The links are
        /// collected in path; the return value is null.
        /// </summary>
        List<Point> MakeTrailRec(int nodeIdx, PlayerStats pStats, List<Point> path)
        {
            for (int i = 0; i < 2; i++)
            {
                if (SkillTree.nodes[nodeIdx].parent[i] > -1)
                {
                    Point p = new Point(nodeIdx, i);
                    if (!path.Contains(p))
                    {
                        path.Add(p);
                    }
                    MakeTrailRec(SkillTree.nodes[nodeIdx].parent[i], pStats, path);
                }
            }
            return null;
        }

        /// <summary>
        /// Tree to screen: subtract scroll, scale by zoom, then centre. With scroll (0,0), zoom 0.3
        /// and size (800,600), tree point (100,0) lands at (430,300).
        /// </summary>
        public Vector2 GetScreenLoc(Vector2 realLoc)
        {
            return (realLoc - scroll) * zoom + size / 2;
        }

        /// <summary>
        /// Exact inverse of GetScreenLoc: with the same settings, (430,300) maps back to (100,0).
        /// </summary>
        public Vector2 GetRealLoc(Vector2 screenLoc)
        {
            return (screenLoc - size / 2) / zoom + scroll;
        }

        /// <summary>
        /// Draws in three passes. The background goes into the batch the caller has begun;
        /// decoration images use an additive batch; nodes, badges and links use an alpha batch that
        /// is still open on return. nodeCanUnlock is indexed both by node position and by node.ID,
        /// and selItem is the index of the node to highlight.
        /// </summary>
        public void Draw(Texture2D interfaceTex, SheetEdit.TextureSheet.XTexture logoSegsTex, int selItem, PlayerStats pStats, int pearlCount, bool[] nodeCanUnlock)
        {
            float zoomMod = 1;
	        int back = 2;
                // The background moves at a tenth of the tree's scroll speed and is dimmed to half
                // brightness.
                SpriteTools.sprite.Draw(MapMgr.mapBack[back], Vector2.Zero - scroll * 0.1f, new Rectangle(0, 0, MapMgr.mapBack[back].Width, MapMgr.mapBack[back].Height), new Color(0.5f, 0.5f, 0.5f, 1f), 0, new Vector2(MapMgr.mapBack[back].Width / 2f, MapMgr.mapBack[back].Height / 2f), 1.09f, SpriteEffects.None, 1f);
            SpriteTools.End();
            SpriteTools.BeginAdditive();
            for (int i = 0; i < SkillTree.imgs.Length; i++)
            {
                SkillImg img = SkillTree.imgs[i];
                float rotation = img.rotation;
                float r = 1, g = 0.8f, b = 0.75f, a = 0.35f;
                switch (img.img)
                {
                    case 10:
                    case 11:
                    case 18:
                        // Spin speed comes from the fractional part of |loc.Y|/10, centred and
                        // scaled to ±0.125, then pushed 0.05 away from zero. For loc.Y = -123:
                        // 12.3 gives 0.3, then -0.2, then -0.05, then -0.1, so rotation grows by
                        // -0.1 per unit of delta.
                        float v = img.loc.Y / 10;
                        if (v < 0) { v = -v; }
                        v -= (int)v;
                        v -= 0.5f;
                        v *= 0.25f;
                        v += (v > 0 ? 1 : -1) * 0.05f;

                        rotation += delta * v;
                        
                        // Spinning images get a uniform scale equal to the average of X and Y.
                        img.scale.X = (img.scale.Y + img.scale.X) / 2;
                        img.scale.Y = img.scale.X;
                        break;
                }


                float tempZoom = zoom;
                // Each image uses 0.90 to 0.98 of zoom, depending on i % 5. The scaled zoom also
                // feeds GetScreenLoc here, so both size and position shrink toward the screen
                // centre. zoom must be restored before the node pass.
                zoom *= 0.9f + i % 5 * 0.02f;
                logoSegsTex.Draw(GetScreenLoc(img.loc), img.img, img.scale * zoom, rotation, r, g, b, a);
                zoom = tempZoom;
            }
            SpriteTools.End();
            SpriteTools.BeginAlpha();
            for (int nidx = 0; nidx < SkillTree.nodes.Length; nidx++)
            {
                SkillNode node = SkillTree.nodes[nidx];
                if (node.img > -1)
                {
                    // Node types 17–22 get no pulsing star behind them.
                    bool hasStar = true;
                    switch (node.type)
                    {
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                            hasStar = false;
                            break;
                    }
                    //===========COLORS===========
                    float r = 1, g = 1, b = 1, r2 = 1, g2 = 1, b2 = 1;
                    Vector2 screenLoc = GetScreenLoc(node.loc);
                    bool greyOut = false;
                    // States for a node without ranks: class picks are tinted yellow; an
                    // affordable, unlockable node pulses and gets particle sprites; every other
                    // node uses the grey icon variant.
                    if (pStats.treeUnlocks[nidx] <= 0)
                    {
                        if (pStats.classUnlocks[0] == nidx || pStats.classUnlocks[1] == nidx)
                        {
                            r = 1;
                            g = 1;
                            b = 0.5f;
                        }
                        else
                        {
                            r = 1f;
                            g = 1f;
                            b = 1f;
                            if (pearlCount >= node.cost && nodeCanUnlock[nidx])
                            {
                                r2 = 0.7f;
                                g2 = 0.1f;
                                b2 = 0.8f;
                            }
                            if (pearlCount >= node.cost)
                            {
                                if (nodeCanUnlock[nidx])
                                {
                                    r = 1f;
                                    g = 1f;
                                    b = 0.5f;
                                    // Particles and the pulse show only while the player holds
                                    // pearls. With none (possible only for a cost of 0 or less),
                                    // the node keeps the plain yellow tint and its normal icon.
                                    if (pearlCount > 0)
                                    {
                                        for (int i = 0; i < 2; i++)
                                            ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(screenLoc, (nidx + i) % 9 + 41, new Vector2(0.75f + (float)Math.Cos(i + MapMgr.map.delta + nidx) * 0.25f, 1) * zoom * 1.4f, MapMgr.map.delta * (i - 0.5f), 1, i * 0.5f, 1, 1);
                                        ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(1, 1) * zoom * 1.7f, 0, 1, 0, 1, 1);

                                        // The phase is the fractional part of map delta + |x| +
                                        // |y|, folded into 0..0.5 so the tint rises and falls. For
                                        // example, a fraction of 0.8 folds to 0.2, giving r = b =
                                        // 0.7 and g = 0.6. This tint is drawn on the grey icon
                                        // variant.
                                        float mod = MapMgr.map.delta + (node.loc.X > 0? node.loc.X : -node.loc.X) + (node.loc.Y > 0 ? node.loc.Y : -node.loc.Y);
                                        mod -= (int)mod;
                                        mod = mod < 0.5f ? mod : 1 - mod;
                                        r = 0.5f + mod;
                                        g = 0.5f + mod * 0.5f;
                                        b = 0.5f + mod;
                                        greyOut = true;
                                    }
                                }
                                else { greyOut = true; }
                            }
                            else { greyOut = true; }
                        }
                    }
                    
                    //===========DRAW===========
                    float radius = zoom * 128;
                    // Skips the sprites of nodes more than 128 tree units (scaled by zoom) outside
                    // the screen; links are handled separately below.
                    if (screenLoc.X > -radius && screenLoc.Y > -radius && screenLoc.X < size.X + radius && screenLoc.Y < size.Y + radius)
                    {
                        if (selItem == nidx)
                        {
                            // Pulse value in 0..0.5 from the fractional part of map delta. The two
                            // rings turn at different speeds and grow and shrink in opposite
                            // directions.
                            float mod = MapMgr.map.delta;
                            mod -= (int)mod;
                            if (mod > 0.5f) { mod = 1 - mod; }


                            SpriteTools.sprite.Draw(interfaceTex, screenLoc, new Rectangle(10 * 64, 1 * 64, 64, 64),
                            new Color(mod + 0.5f, mod + 0.5f, mod + 0.5f, 0.5f), MapMgr.map.delta / 2, new Vector2(32, 32), zoom * (2.6f + (0.5f - mod) * 0.1f), SpriteEffects.None, 1f);
                            SpriteTools.sprite.Draw(interfaceTex, screenLoc, new Rectangle(10 * 64, 1 * 64, 64, 64),
                                new Color(mod + 0.5f, mod + 0.5f, mod + 0.5f, 1f), MapMgr.map.delta, new Vector2(32, 32), zoom * (2.3f + mod * 0.1f), SpriteEffects.None, 1f);
                        }

                        if (hasStar && pearlCount > 0)
                        {
                            // The star phase repeats ten times per 2π of map delta and is offset
                            // by loc.X, so neighbouring nodes don't pulse together. For loc.X
                            // above -3000 the sum stays positive, so mod lands in [0,1) and the
                            // star fades out as it grows to 1.3×.
                            float mod = MapMgr.map.delta / (float)Math.PI / 2;
                            mod *= 10;
                            mod += node.loc.X + 3000;
                            mod -= (int)mod;
                            SpriteTools.sprite.Draw(interfaceTex, screenLoc, GetSkillRect(31),
                                new Color(1, 1, 1, 1 - mod), 0, new Vector2(64, 64), zoom * (1f + mod * 0.3f), SpriteEffects.None, 1f);
                        }

                        Vector2 sc = screenLoc;
                        // Grey variants sit 32 cells (two rows) after the normal icon in the
                        // sheet; see GetSkillRect.
                        SpriteTools.sprite.Draw(interfaceTex, sc, GetSkillRect(node.img + (greyOut ? 32 : 0)),
                            new Color(r, g, b, 1f), 0, new Vector2(64, 64), zoom * zoomMod, SpriteEffects.None, 1f);

                        if (pStats.treeUnlocks[nidx] > 0 || pStats.classUnlocks[0] == nidx || pStats.classUnlocks[1] == nidx)
                        {
                            // Multi-rank nodes with more than 3 ranks show a black badge with the
                            // count; otherwise they show three pips on an arc 42 tree units from
                            // the centre, one filled per rank held.
                            if (node.max > 1)
                            {
                                if (pStats.treeUnlocks[nidx] > 3)
                                {
                                    SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc(node.loc + new Vector2(32, 32)), new Rectangle(15 * 64, 1 * 64, 64, 64),
                                        new Color(0f, 0f, 0f, 1), 0, new Vector2(32, 32), zoom * 0.85f, SpriteEffects.None, 1f);
                                    ProjectTower.hud.Text.DrawScore(pStats.treeUnlocks[nidx], GetScreenLoc(node.loc + new Vector2(26, 32)), new Color(1f, 1f, 1f, 1f), zoom * 1.1f, 1);
                                }
                                else
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        Vector2 v = new Vector2();
                                        switch (i)
                                        {
                                            case 0:
                                                v = new Vector2(1, 0);
                                                break;
                                            case 1:
                                                v = new Vector2(0.76f, 0.64f);
                                                break;
                                            case 2:
                                                v = new Vector2(0.16f, 0.98f);
                                                break;
                                        }
                                        // Filled pips take the lower 32-pixel half of the source
                                        // cell and draw white; empty pips take the upper half and
                                        // draw translucent black.
                                        SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc(node.loc + v * 42), new Rectangle(21 * 64, 1 * 64 + (pStats.treeUnlocks[nidx] > i ? 32 : 0), 32, 32),
                                            pStats.treeUnlocks[nidx] > i ? new Color(1f, 1f, 1f, 1) : new Color(0, 0, 0, 0.8f), 0, new Vector2(16, 16), zoom * 0.8f, SpriteEffects.None, 1f);
                                    }
                                }
                            }
                        }
                    }

                    // Links are drawn for every node with an icon, even one culled above, as long
                    // as either end lies strictly inside the screen.
                    for (int i = 0; i < 2; i++)
                    {
                        if (node.parent[i] > -1)
                        {
                            SkillNode parent = SkillTree.nodes[node.parent[i]];
                            Vector2 screenLoc2 = GetScreenLoc(parent.loc);
                            if (screenLoc2.X > 0 && screenLoc2.Y > 0 && screenLoc2.X < size.X && screenLoc2.Y < size.Y || (screenLoc.X > 0 && screenLoc.Y > 0 && screenLoc.X < size.X && screenLoc.Y < size.Y))
                            {
                                Vector2 dif = parent.loc - node.loc;
                                // The line stops 66 tree units short of each centre. The 32-pixel
                                // source is stretched by length/32 to span that many screen
                                // pixels, and its 32-pixel height is scaled by 2*zoom.
                                float length = dif.Length() - 132;
                                float angle = Trig.GetAngle(parent.loc, node.loc);
                                length *= zoom;

                                float r3 = r2;
                                float g3 = g2;
                                float b3 = b2;

                                if (pStats.treeUnlocks[node.parent[i]] <= 0 && pStats.classUnlocks[0] != node.parent[i] && pStats.classUnlocks[1] != node.parent[i])
                                {
                                    r3 = 0.1f; g3 = 0.8f; b3 = 0.8f;
                                }
                                // 2 means both ends pass HasUnlock; 1 means exactly one end does
                                // and the other is affordable and unlockable; 0 covers every other
                                // case.
                                int trailType = 0;
                                
                                    if (pStats.HasUnlock(node.ID) && pStats.HasUnlock(parent.ID))
                                    {
                                        trailType = 2;
                                    }
                                    else if (!pStats.HasUnlock(node.ID) && pStats.HasUnlock(parent.ID))
                                    {
                                        if (nodeCanUnlock[node.ID] && pearlCount >= node.cost)
                                        {
                                            trailType = 1;
                                        }
                                    }
                                    else if (pStats.HasUnlock(node.ID) && !pStats.HasUnlock(parent.ID))
                                    {
                                        if (nodeCanUnlock[parent.ID] && pearlCount >= parent.cost)
                                        {
                                            trailType = 1;
                                        }
                                    }
                                // The line colour is grey, magenta or white, chosen by trailType.
                                switch (trailType)
                                {
                                    case 0:
                                        if (pearlCount > 0)
                                        {
                                            r3 = 0.5f; g3 = 0.5f; b3 = 0.5f;
                                        }
                                        else
                                        {
                                            r3 = 0.5f; g3 = 0.5f; b3 = 0.5f;
                                        }
                                        break;
                                    case 1:
                                        r3 = 1; g3 = 0; b3 = 1;
                                        break;
                                    case 2:
                                        r3 = 1; g3 = 1; b3 = 1;
                                        break;
                                }
                                // Drawn at the midpoint of the two nodes, centred on the source,
                                // and rotated by the angle Trig.GetAngle gives from parent to
                                // node.
                                SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc((parent.loc + node.loc) / 2), new Rectangle(172 * 4, 160, 32, 32),
                                            new Color(r3, g3, b3, 1), angle, new Vector2(16, 16), new Vector2(length / 32, zoom * 2), SpriteEffects.None, 1f);
                            }
                        }
                    }

                }
            }
           
            
        }

        /// <summary>
        /// Icons are 128×128 cells, 16 per row, starting at y = 1024 and indexed from img + 1. So
        /// img 0 maps to (128,1024) and img 15 wraps to (0,1152).
        /// </summary>
        public Rectangle GetSkillRect(int img)
        {
            return new Rectangle((img + 1) % 16 * 128, (img + 1) / 16 * 128 + 1024, 128, 128);
        }
    }
}
