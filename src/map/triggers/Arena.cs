/*
 * Tracks the boss fight inside a rectangular map area. Init records up to four boss characters
 * standing inside the area, first from live characters and then from reserve entities, in parallel
 * per-slot arrays. It then ties this arena's ID to a matching key in the trigger manager's
 * bossFlagToArenaIdx table and reads that key into segStrFlag. Each Update call keeps the arena
 * active only while a player's camera is near it, and relinks live characters to the recorded boss
 * slots every half second. CheckFlashingEnd does nothing while a linked boss still lives;
 * otherwise it removes spawned children and calls GameStateManager.FlashingEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.particles;
using ProjectTower.player;

namespace ProjectTower.map.triggers
{
    public class Arena
    {
        /// <summary>
        /// Centre of the arena rectangle in world coordinates; GetIntersect and the cell check in
        /// Update both measure from it.
        /// </summary>
        private Vector2 loc;
        /// <summary>
        /// Multiplier taken from the segment's scaling and applied to srcScale to get the half-size
        /// used for hit tests.
        /// </summary>
        private Vector2 scale;

        /// <summary>
        /// Number of filled boss slots, so entries 0 to bossCount-1 of the arrays below are in use;
        /// Init never lets it pass MAX_BOSSES.
        /// </summary>
        public int bossCount;

        /// <summary>
        /// Parallel arrays indexed by boss slot: map index (-1 for an empty slot), slot in
        /// CharMgr.character (-1 when not linked, as for bosses found only in reserve), flag, drops
        /// and monster catalog index.
        /// </summary>
        public int[] bossMapIdx;
        public int[] bossCharIdx;
        public string[] bossFlag;
        public string[][] bossDrops;
        public int[] bossMonsterIdx;
        /// <summary>
        /// Fixed length of every boss array and the cap on bossCount.
        /// </summary>
        public const int MAX_BOSSES = 4;

        /// <summary>
        /// Set by Init once any boss is recorded, and cleared by CheckFlashingEnd just before it
        /// calls FlashingEnd.
        /// </summary>
        public bool canFlashingEnd;
        /// <summary>
        /// Half the width and height of the segment's source sprite cell, before scaling.
        /// </summary>
        private Vector2 srcScale;
        public bool active;
        /// <summary>
        /// Countdown reduced by Game1.frameTime; when it reaches zero Update relinks bosses and
        /// resets it to 0.5.
        /// </summary>
        private float frame;
        /// <summary>
        /// Value this arena writes into, and looks for in, bossFlagToArenaIdx.
        /// </summary>
        private int ID;

        public string leaderboardName;
        public int wins, losses;

        /// <summary>
        /// Key from bossFlagToArenaIdx whose value equals this arena's ID, or null; once it is set,
        /// RefreshBossFlagBinding leaves it unchanged.
        /// </summary>
        public string segStrFlag;

        /// <summary>
        /// Marks every slot as empty with -1 or null before Init, so slots that Init does not reach
        /// stay empty.
        /// </summary>
        public Arena(int ID, MapEdit.map.Seg seg)
        {
            this.ID = ID;

            this.bossMapIdx = new int[MAX_BOSSES];
            this.bossCharIdx = new int[MAX_BOSSES];
            this.bossFlag = new string[MAX_BOSSES];
            this.bossDrops = new string[MAX_BOSSES][];
            this.bossMonsterIdx = new int[MAX_BOSSES];

            for (int i = 0; i < MAX_BOSSES; i++)
            {
                this.bossMapIdx[i] = -1;
                this.bossCharIdx[i] = -1;
                this.bossFlag[i] = null;
                this.bossDrops[i] = null;
                this.bossMonsterIdx[i] = -1;
            }

            this.Init(seg);
        }

        internal void Update()
        {
            // An arena with no recorded boss in any of the four slots is made inactive and goes no
            // further.
            if (this.bossMapIdx[0] < 0
                && this.bossMapIdx[1] < 0
                && this.bossMapIdx[2] < 0
                && this.bossMapIdx[3] < 0)
            {
                if (this.active)
                {
                    this.active = false;
                }
                return;
            }

            var mainPlayer = PlayerMgr.GetMainPlayer();

            // Converts camera scroll into a coarse grid cell by dividing by 3200 across and 1600
            // down; the arena's cell is found the same way. Example: scroll X 6500 gives cell 2
            // and an arena at X 9700 gives cell 3, which counts as near.
            int playerIdxX = (int)(mainPlayer.camMgr.scroll.X / 3200f);
            int playerIdxY = (int)(mainPlayer.camMgr.scroll.Y / 1600f);

            // Without a co-op player the second check repeats the first, so only the main player
            // counts.
            int playerIdxX_P2 = playerIdxX;
            int playerIdxY_P2 = playerIdxY;

            if (GameStateManager.coopPlayerIdx > -1)
            {
                var p2 = PlayerMgr.GetCoopPlayer();
                playerIdxX_P2 = (int)(p2.camMgr.scroll.X / 3200f);
                playerIdxY_P2 = (int)(p2.camMgr.scroll.Y / 1600f);
            }

            int arenaIdxX = (int)(this.loc.X / 3200f);
            int arenaIdxY = (int)(this.loc.Y / 1600f);

            // Near means the arena's cell lies in the 3 by 3 block of cells around either player's
            // cell.
            if ((arenaIdxX >= playerIdxX - 1 && arenaIdxX <= playerIdxX + 1 && arenaIdxY >= playerIdxY - 1 && arenaIdxY <= playerIdxY + 1)
                || (arenaIdxX >= playerIdxX_P2 - 1 && arenaIdxX <= playerIdxX_P2 + 1 && arenaIdxY >= playerIdxY_P2 - 1 && arenaIdxY <= playerIdxY_P2 + 1))
            {
                this.frame -= Game1.frameTime;
                if (this.frame <= 0f)
                {
                    // active is cleared first and set again only if a recorded boss is found among
                    // the live characters.
                    this.frame = 0.5f;
                    this.active = false;

                    int activeBossCount = 0;

                    // Starts with every slot that has a recorded map index and ends holding only
                    // the slots that no live character matched.
                    List<int> indicesToUse = new List<int>();
                    for (int j = 0; j < this.bossMapIdx.Length; j++)
                    {
                        if (this.bossMapIdx[j] > -1)
                        {
                            indicesToUse.Add(j);
                        }
                    }

                    // Links each existing character whose mapIdx equals a recorded one to that
                    // slot; the activeBossCount check stops new links once bossCount links are
                    // made.
                    for (int i = 0; i < CharMgr.maxChars; i++)
                    {
                        if (CharMgr.character[i].exists == true && activeBossCount < this.bossCount)
                        {
                            for (int j = 0; j < this.bossCount; j++)
                            {
                                if (CharMgr.character[i].mapIdx == this.bossMapIdx[j])
                                {
                                    this.bossCharIdx[j] = i;
                                    this.active = true;
                                    activeBossCount++;

                                    indicesToUse.Remove(j);
                                    break;
                                }
                            }
                        }
                    }


                    // When some but not all bosses matched, an unlinked live boss takes an open
                    // slot's map index if its monster name equals the texture name of that slot's
                    // segment in map layer 19; a ruinghost is also accepted for a ruinknight
                    // segment. Only mapIdx changes here, and the next relink pass links the
                    // character through the loop above.
                    if (indicesToUse.Count > 0 && activeBossCount > 0 && activeBossCount < this.bossCount)
                    {
                        for (int i = 0; i < CharMgr.maxChars; i++)
                        {
                            // True when the character's mapIdx already equals a slot that was
                            // matched above.
                            bool alreadyLinked = Enumerable.Range(0, this.bossCount).Any(k => !indicesToUse.Contains(k) && this.bossMapIdx[k] == CharMgr.character[i].mapIdx);
                            if (CharMgr.character[i].boss && !alreadyLinked)
                            {
                                string name = MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].name;

                                for (int j = 0; j < (indicesToUse.Count); j++)
                                {
                                    int idxj = indicesToUse[j];
                                    if (name == MapMgr.map.layer[19].seg[this.bossMapIdx[idxj]].texture
                                    || (name == "ruinghost" && MapMgr.map.layer[19].seg[this.bossMapIdx[idxj]].texture == "ruinknight"))
                                    {
                                        CharMgr.character[i].mapIdx = this.bossMapIdx[idxj];
                                        ++activeBossCount;
                                        // Removing the slot keeps a second character from taking
                                        // it.
                                        indicesToUse.RemoveAt(j);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Far from both players the arena is inactive, and frame keeps its current value.
                this.active = false;
            }
        }

        internal void Init(MapEdit.map.Seg seg)
        {
            // Called both before and after binding: the first call picks up a key already bound to
            // this ID, and the second picks up one that BindBossFlagToArenaIdx has just bound.
            this.RefreshBossFlagBinding();
            this.canFlashingEnd = false;
            this.loc = seg.loc;
            this.scale = seg.scaling;

            for (int i = 0; i < MAX_BOSSES; i++)
            {
                this.bossMapIdx[i] = -1;
            }

            SheetEdit.TextureSheet.XSprite data = ProjectTower.texturesheet.Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx);
            this.srcScale = new Vector2((float)data.srcRect.Width, (float)data.srcRect.Height);
            // Halved so that loc plus or minus srcScale times scale spans the whole cell. Example:
            // a 200 by 100 cell at scaling 1.5 gives half-sizes 150 and 75.
            this.srcScale /= 2f;

            // Live bosses inside the area are taken first, each into the next slot with its
            // character slot linked.
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                if (CharMgr.character[i].exists == true
                    && CharMgr.character[i].boss == true
                    && this.GetIntersect(CharMgr.character[i].loc) == true)
                {
                    // Once four slots are filled, another boss found in the area makes Init return
                    // at once, skipping the reserve scan and the flag binding.
                    if (this.bossCount < MAX_BOSSES)
                    {
                        this.bossMapIdx[this.bossCount] = CharMgr.character[i].mapIdx;
                        this.bossCharIdx[this.bossCount] = i;
                        this.bossFlag[this.bossCount] = CharMgr.character[i].flag;
                        this.bossDrops[this.bossCount] = CharMgr.character[i].drops;
                        this.bossMonsterIdx[this.bossCount] = CharMgr.character[i].monsterIdx;

                        this.canFlashingEnd = true;

                        // With randomized monsters, each boss after the first may reorder the
                        // slots; the slot just written is already in the arrays, so
                        // CheckGhostsOrder sees it.
                        if (PlayerMgr.GetMainPlayer().IsMonsterRandomized() && this.bossCount > 0)
                        {
                            CheckGhostsOrder(this);
                        }

                        this.bossCount++;
                        continue;
                    }
                    return;
                }
            }

            // Reserve characters that have a flag are added next, with bossCharIdx -1 because they
            // have no live slot. One whose mapIdx is already recorded is skipped, so a boss found
            // in both lists takes only one slot.
            for (int i = 0; i < MapMgr.reserveEntities.reserveChar.Length; i++)
            {
                if (MapMgr.reserveEntities.reserveChar[i].exists == true
                    && MapMgr.reserveEntities.reserveChar[i].flag != null
                    && MapMgr.reserveEntities.reserveChar[i].boss == true
                    && this.GetIntersect(MapMgr.reserveEntities.reserveChar[i].loc) == true)
                {
                    if (this.bossCount < MAX_BOSSES)
                    {
                        bool isBossAlreadyAdded = false;

                        for (int j = 0; j < this.bossCount; j++)
                        {
                            if (this.bossMapIdx[j] == MapMgr.reserveEntities.reserveChar[i].mapIdx)
                            {
                                isBossAlreadyAdded = true;
                            }
                        }

                        if (isBossAlreadyAdded == false)
                        {
                            this.bossMapIdx[this.bossCount] = MapMgr.reserveEntities.reserveChar[i].mapIdx;
                            this.bossCharIdx[this.bossCount] = -1;
                            this.bossFlag[this.bossCount] = MapMgr.reserveEntities.reserveChar[i].flag;
                            this.bossDrops[this.bossCount] = MapMgr.reserveEntities.reserveChar[i].drops;
                            this.bossMonsterIdx[this.bossCount] = MapMgr.reserveEntities.reserveChar[i].monsterIdx;

                            this.canFlashingEnd = true;

                            if (PlayerMgr.GetMainPlayer().IsMonsterRandomized() && this.bossCount > 0)
                            {
                                CheckGhostsOrder(this);
                            }

                            this.bossCount++;
                        }

                        continue;
                    }
                    return;
                }
            }

            BindBossFlagToArenaIdx();
            this.RefreshBossFlagBinding();
        }

        /// <summary>
        /// Keeps an existing segStrFlag; otherwise takes the first key whose value is this ID, and
        /// leaves it null when there is none.
        /// </summary>
        private void RefreshBossFlagBinding()
        {
            if (this.segStrFlag != null)
            {
                return;
            }

            foreach (var kvp in MapMgr.map.triggerMgr.bossFlagToArenaIdx)
            {
                if (kvp.Value == this.ID)
                {
                    this.segStrFlag = kvp.Key;
                    return;
                }
            }
        }

        /// <summary>
        /// For the first unassigned entry (value -1) whose key, minus its first five characters,
        /// equals one of this arena's boss flags, stores this ID as the value; for example, key
        /// "boss gate" binds when a boss has flag "gate". It returns right after the write, so
        /// enumeration does not go on over the changed dictionary.
        /// </summary>
        private void BindBossFlagToArenaIdx()
        {
            foreach (var kvp in MapMgr.map.triggerMgr.bossFlagToArenaIdx)
            {
                if (kvp.Value == -1)
                {
                    //Boss flag not assigned
                    for (int j = 0; j < this.bossCount; j++)
                    {
                        if (bossFlag[j] == kvp.Key.Substring("boss ".Length))
                        {
                            MapMgr.map.triggerMgr.bossFlagToArenaIdx[kvp.Key] = this.ID;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Half-extents after scaling. Example: srcScale (100,50) with scale (2,1) gives (200,50).
        /// </summary>
        public Vector2 GetScale()
        {
            return this.srcScale * this.scale;
        }

        public void SetScale(Vector2 size)
        {
            this.scale = size;
        }

        public Vector2 GetLoc()
        {
            return this.loc;
        }

        public void SetLoc(Vector2 newLoc)
        {
            this.loc = newLoc;
        }

        /// <summary>
        /// True only when v lies strictly inside the rectangle centred on loc with half-sizes
        /// srcScale times scale; a point on an edge, or a NaN coordinate, gives false.
        /// </summary>
        public bool GetIntersect(Vector2 v)
        {
            if (!(v.X > this.loc.X - this.srcScale.X * this.scale.X) || !(v.X < this.loc.X + this.srcScale.X * this.scale.X) || !(v.Y > this.loc.Y - this.srcScale.Y * this.scale.Y) || !(v.Y < this.loc.Y + this.srcScale.Y * this.scale.Y))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ends the fight only when each linked boss still on its recorded map index is dead (hp 0
        /// or less) or has ai value 32; any other such boss makes it return with nothing else
        /// changed. Particles are removed boss by boss, so bosses checked before that return have
        /// already lost theirs.
        /// </summary>
        internal void CheckFlashingEnd()
        {
            for (int i = 0; i < this.bossCount; i++)
            {
                if (this.bossCharIdx[i] > -1)
                {
                    var character = CharMgr.character[this.bossCharIdx[i]];
                    if (this.bossMapIdx[i] == character.mapIdx)
                    {
                        if (MonsterEdit.monsters.MonsterCatalog.catalog[character.monsterIdx].ai != 32 && character.hp > 0f)
                        {
                            return;
                        }
                        ParticleManager.RemoveCharacterParticles(character.ID);
                    }
                }
            }

            // Non-player characters marked spawnedChild are removed before the end state starts.
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                if (CharMgr.character[i].exists == true && CharMgr.character[i].playerIdx == -1)
                {
                    if (CharMgr.character[i].spawnedChild == true)
                    {
                        CharMgr.character[i].exists = false;
                    }
                }
            }

            this.canFlashingEnd = false;
            GameStateManager.FlashingEnd();
        }

        /// <summary>
        /// Treats ruinghost and ruinaxe as ghosts. If one is present and the last non-ghost found
        /// sits above slot 0, that slot is swapped with slot 0; for example, ruinghost then another
        /// monster in slots 0 and 1 become the other monster then ruinghost.
        /// </summary>
        void CheckGhostsOrder(Arena arena)
        {
            int indexThatIsNotGhost = -1;
            bool isGhostPresent = false;

            for (int i = 0; i < arena.bossMonsterIdx.Length; i++)
            {
                if (arena.bossMonsterIdx[i] > -1)
                {
                    string name = MonsterEdit.monsters.MonsterCatalog.catalog[arena.bossMonsterIdx[i]].name;
                    if (name == "ruinghost" || name == "ruinaxe")
                    {
                        isGhostPresent = true;
                    }
                    else
                    {
                        indexThatIsNotGhost = i;
                    }
                }
            }

            if (isGhostPresent && indexThatIsNotGhost > 0)
            {
                arena = SwapArenaVals(arena, indexThatIsNotGhost, 0);
            }
        }

        /// <summary>
        /// Swaps every per-boss entry between slots a and b in place and returns the same instance;
        /// drops arrays are copied with ToArray, and a null drops entry stays null.
        /// </summary>
        Arena SwapArenaVals(Arena arena, int a, int b)
        {
            int bossCharIdxA = arena.bossCharIdx[a];
            string[] bossDropsA = arena.bossDrops[a]?.ToArray();
            string bossFlagA = arena.bossFlag[a];
            int bossMapIdxA = arena.bossMapIdx[a];
            int bossMonsterIdxA = arena.bossMonsterIdx[a];

            arena.bossCharIdx[a] = arena.bossCharIdx[b];
            arena.bossDrops[a] = arena.bossDrops[b]?.ToArray();
            arena.bossFlag[a] = arena.bossFlag[b];
            arena.bossMapIdx[a] = arena.bossMapIdx[b];
            arena.bossMonsterIdx[a] = arena.bossMonsterIdx[b];

            arena.bossCharIdx[b] = bossCharIdxA;
            arena.bossDrops[b] = bossDropsA;
            arena.bossFlag[b] = bossFlagA;
            arena.bossMapIdx[b] = bossMapIdxA;
            arena.bossMonsterIdx[b] = bossMonsterIdxA;

            return arena;
        }
    }
}
