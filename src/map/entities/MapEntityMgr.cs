/*
 * Builds and runs the map's moving entities (platforms, rot wood and blinking platforms) from the
 * segs of a loaded map. Two pools, `platform` and `rotWood`, are allocated once. Each pool's live
 * entries are the first `platformCount` or `rotWoodCount` slots. `Init` scans layers 15 and then
 * 5, dispatching each seg by its texture cell's flag value. Child segs are attached to the nearest
 * earlier parent seg that still has room. `Update`, `Draw` and `CheckPlatform` then visit only the
 * live slots.
 */
namespace ProjectTower.map.entities
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectTower.character;
    using ProjectTower.texturesheet;
    using MapEdit.map;

    public class MapEntityMgr
    {
        /// <summary>
        /// Number of live platforms; slots at or beyond this index are unused and are overwritten
        /// by the next `Init`.
        /// </summary>
        public int platformCount = 0;
        /// <summary>
        /// Number of live rot wood entries, kept in the same way as `platformCount`.
        /// </summary>
        public int rotWoodCount = 0;

        public Platform[] platform;
        public RotWood[] rotWood;

        public const int MAX_PLATFORMS = 32;
        public const int MAX_ROT_WOOD = 320;
        
        /// <summary>
        /// Fills both pools with objects up front, so `Init` and `Clear` only reinitialise existing
        /// objects and never allocate them.
        /// </summary>
        public MapEntityMgr()
        {
            platform = new Platform[MAX_PLATFORMS];
            for (int i = 0; i < platform.Length; i++)
            {
                platform[i] = new Platform(i);
            }
            rotWood = new RotWood[MAX_ROT_WOOD];
            for (int i = 0; i < rotWood.Length; i++)
            {
                rotWood[i] = new RotWood(i);
            }

            BlinkPlatMgr.Init();
        }

        //when loading completes, we will init the map info (segs/collIDs/etc.)
        public void Init(MapEdit.map.Map map)//initialize all the map info (segs/collIDs/etc.)
        {
            // Resets the counts before scanning so that a reload overwrites the pools from slot 0,
            // and starts the stats that `Stats.Finalize` closes after the scan.
            this.Clear();
            ProjectTower.settings.Stats.Init();

            // The dictionary must exist before boss flags are added to it below.
            if (map.triggerMgr.bossFlagToArenaIdx == null)
            {
                map.triggerMgr.bossFlagToArenaIdx = new Dictionary<string, int>();
            }

            // Parallel lists for the parent segs of flag 23: X holds the layer index and Y the seg
            // index, and the matching count entry is how many children that parent has taken so
            // far.
            List<Point> parentStack = new List<Point>();
            List<int> parentStackCount = new List<int>();

            // The same pair of lists for flag 32 parents, which accept flag 33 children.
            List<Point> parentStackPiece = new List<Point>();
            List<int> parentStackPieceCount = new List<int>();

            // Layer 15 is scanned before layer 5. Because parents are found in scan order, a child
            // can only attach to a parent seen earlier, possibly one on the other layer.
            for (int layerIdx = 0; layerIdx < 2; layerIdx++)
            {
                int realLayerIdx = layerIdx == 0 ? 15 : 5;

                Layer layer = map.layer[realLayerIdx];
                for (int segIdx = 0; segIdx < layer.seg.Length; segIdx++)
                {
                    MapEdit.map.Seg seg = layer.seg[segIdx];
                    if (seg != null)
                    {
                        // The dispatch uses the flags of the original cell, while the blink case
                        // below passes `GetCell` flags to `BlinkPlatMgr`.
                        int setflag2 = ProjectTower.texturesheet.Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx).flags;
                        switch (setflag2)
                        {
                            case 22:
                                {
                                    if (seg.strFlag == null) continue;

                                    // `AddBoss` runs for every flagged seg, duplicates included,
                                    // whereas the dictionary below receives each key once. An
                                    // existing arena index is left intact, and new keys start at
                                    // -1.
                                    ProjectTower.settings.Stats.AddBoss(seg.strFlag);

                                    if (!map.triggerMgr.bossFlagToArenaIdx.ContainsKey(seg.strFlag))
                                    {
                                        map.triggerMgr.bossFlagToArenaIdx.Add(seg.strFlag, -1);
                                    }
                                }
                                break;

                            case 53:
                            case 54:
                            case 55:
                            case 56:
                            case 57:
                            case 58:
                            case 59:
                            case 60:
                            case 78:
                            case 79:
                                {
                                    BlinkPlatMgr.InitSeg(seg, ProjectTower.texturesheet.Textures.tex[seg.textureIdx].GetCell(seg.idx).flags, map);
                                }
                                break;

                            case 28:
                                {
                                    // Once 320 rot wood segs have been taken, extra segs are
                                    // skipped with a console message. Only `UpdateNewRotWood`
                                    // grows this array.
                                    if (this.rotWoodCount < rotWood.Length)
                                    {
                                        rotWood[rotWoodCount].Init(seg, map, realLayerIdx);
                                        rotWoodCount++;
                                    }
                                    else
                                    {
                                        ProjectTower.gamestate.GameConsole.WriteLine("Rotwood overrun!");
                                    }
                                }
                                break;

                            case 9:
                            case 10:
                            case 83:
                            case 84:
                                {
                                    if (platformCount < platform.Length)
                                    {
                                        // The count advances only when `Init` accepts the seg, so
                                        // a rejected seg leaves the same slot free for the next
                                        // candidate.
                                        if (platform[platformCount].Init(seg, segIdx, realLayerIdx))
                                        {
                                            platformCount++;
                                        }
                                    }
                                    else
                                    {
                                        ProjectTower.gamestate.GameConsole.WriteLine("Out of platforms!");
                                    }
                                }
                                break;

                                //do piecewise shizzle
                            case 32:
                                parentStackPiece.Add(new Point(realLayerIdx, segIdx));
                                parentStackPieceCount.Add(0);
                                break;

                            case 23:
                                {
                                    parentStack.Add(new Point(realLayerIdx, segIdx));
                                    parentStackCount.Add(0);
                                }
                                // `continue` has the same effect as `break` here, since nothing
                                // follows the switch in the loop body.
                                continue;

                            case 24:
                                {
                                    // The `bestIdx == -1` test makes the first eligible parent win
                                    // regardless of the -1 starting distance. For example, with
                                    // parents at squared distances 100 and 25 where the second
                                    // already has 4 children, the first is chosen.
                                    float dist = -1;
                                    int bestIdx = -1;
                                    for (int i = 0; i < parentStack.Count; i++)
                                    {
                                        Seg parentSeg = map.layer[parentStack[i].X].seg[parentStack[i].Y];
                                        // Parents that already have 4 children are skipped.
                                        if (parentStackCount[i] >= 4) continue;

                                        Vector2 diff = (parentSeg.loc - seg.loc);
                                        float ndist = diff.LengthSquared();

                                        if (ndist < dist || bestIdx == -1)
                                        {
                                            bestIdx = i;
                                            dist = ndist;
                                        }
                                    }

                                    // If no parent exists yet or all are full, the child seg is
                                    // dropped without a message, and a full platform pool is also
                                    // silent here.
                                    if (bestIdx > -1)
                                    {
                                        if (platformCount < platform.Length)
                                        {
                                            // The seg index (Y) is passed before the layer (X),
                                            // and the parent's current child count is passed as
                                            // this child's ordinal. The parent's count rises only
                                            // if the child is accepted.
                                            if (platform[platformCount].InitChildPlat(seg, segIdx, realLayerIdx, parentStack[bestIdx].Y, parentStack[bestIdx].X, parentStackCount[bestIdx], 2))
                                            {
                                                parentStackCount[bestIdx]++;
                                                platformCount++;
                                            }
                                        }
                                    }


                                }
                                continue;

                            case 33:
                                {
                                    float dist = -1;
                                    int bestIdx = -1;
                                    for (int i = 0; i < parentStackPiece.Count; i++)
                                    {
                                        Seg parentSeg = map.layer[parentStackPiece[i].X].seg[parentStackPiece[i].Y];
                                        // Flag 32 parents accept up to 6 children, and the
                                        // children are initialised with 3 instead of 2. Otherwise
                                        // the search matches the flag 24 case.
                                        if (parentStackPieceCount[i] >= 6) continue;

                                        Vector2 diff = (parentSeg.loc - seg.loc);
                                        float ndist = diff.LengthSquared();

                                        if (ndist < dist || bestIdx == -1)
                                        {
                                            bestIdx = i;
                                            dist = ndist;
                                        }
                                    }

                                    if (bestIdx > -1)
                                    {
                                        if (platformCount < platform.Length)
                                        {
                                            if (platform[platformCount].InitChildPlat(seg, segIdx, realLayerIdx, parentStackPiece[bestIdx].Y, parentStackPiece[bestIdx].X, parentStackPieceCount[bestIdx], 3))
                                            {
                                                parentStackPieceCount[bestIdx]++;
                                                platformCount++;
                                            }
                                        }

                                    }
                                }
                                break;
                        }
                    }
                }
            }

            ProjectTower.settings.Stats.Finalize();
        }

        internal void Update()
        {
            // Only live slots are updated. `BlinkPlatMgr` is updated after the pooled entities.
            for (int i = 0; i < platformCount; i++)
            {
                platform[i].Update();
            }
            for (int i = 0; i < rotWoodCount; i++)
            {
                rotWood[i].Update();
            }

            BlinkPlatMgr.Update();
        }

        //this is before init
        public void Clear()
        {
            this.platformCount = 0;
            this.rotWoodCount = 0;
        }

        internal void Draw(MapEdit.map.Map map, int layerIdx, float alpha)
        {
            // Each entity is drawn only in the pass for the layer it was created on, which is the
            // `realLayerIdx` given at init.
            for (int i = 0; i < platformCount; i++)
            {
                if (platform[i].layerIdx == layerIdx)
                {
                    platform[i].Draw(map, alpha);
                }
            }
            for (int i = 0; i < rotWoodCount; i++)
            {
                if (rotWood[i].layerIdx == layerIdx)
                {
                    rotWood[i].Draw(alpha);
                }
            }
        }

        //check platforms
        internal int CheckPlatform(Character c, Vector2 pLoc, Vector2 v)
        {
            // Platforms are tested in index order, and the first that reports a landing wins. Its
            // index is stored on the character and returned, and -1 means no platform;
            // `c.platform` is left unchanged in that case.
            for (int i = 0; i < platformCount; i++)
            {
                if (platform[i].CheckLand(c, pLoc, v))
                {
                    c.platform = i;
                    return i;
                }
            }

            return -1;
        }

        public void UpdateNewRotWood(MapEdit.map.Seg rotSeg, int layerIdx)
        {
            // When the pool is full, the array grows by one slot holding a new `RotWood` numbered
            // with the current count. Unlike `Init`, this lets the pool exceed `MAX_ROT_WOOD`.
            if (rotWoodCount >= rotWood.Length)
            {
                List<RotWood> rotWoodArr = rotWood.ToList();
                rotWoodArr.Add(new RotWood(rotWoodCount));
                rotWood = rotWoodArr.ToArray();
            }

            // The entity is initialised against `MapMgr.map` rather than a map passed in by the
            // caller.
            rotWood[rotWoodCount].Init(rotSeg, MapMgr.map, layerIdx);
            rotWoodCount++;
        }
    }
}
