/*
 * Keeps distant map entities out of the live character and smashable managers by parking them in
 * fixed-size pools and bringing them back when the camera comes near. A position maps to a sector
 * by dividing X by 3200 and Y by 1600 and truncating. The live area is the 3x3 block of sectors
 * around each tracked player sector in pSX/pSY. Update notices when the main player changes
 * sector, then runs MoveMapEntitiesToReserve before MoveReserveEntitiesToMap. AddMapCharacter and
 * AddMapSmashable let callers place out-of-range entities straight into the pools, and ReserveChar
 * keeps enough state, including script-derived flags, animation and drops, to rebuild a character
 * later.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MapEdit.map;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.character.def;
using ProjectTower.debug;
using ProjectTower.gamestate;
using ProjectTower.map.triggers;
using ProjectTower.player;
using ProjectTower.smash;
using xCharEdit.Character;

namespace ProjectTower.map
{
    /// <summary>
    /// Holds both pools and the tracked sectors; each slot is a struct whose exists flag marks it
    /// in use, and a free slot is found by a linear scan for the first entry with exists false.
    /// </summary>
    public class ReserveEntities
    {
        public const int SANCTUARY_RESERVE_IDX = 9999;
        /// <summary>
        /// Pool slots are structs, so methods such as InitFromSmashable are called on the array
        /// element itself; copying a slot into a local first would change only the copy.
        /// </summary>
        public ReserveSmashable[] reserveSmashable;
        public ReserveChar[] reserveChar;
        /// <summary>
        /// Sector coordinates per tracked player: Update writes index 0 from the main player's
        /// camera scroll, and the range tests read indices 0 and 1 when a coop player is present.
        /// </summary>
        public int[] pSX;
        public int[] pSY;

        /// <summary>
        /// Capacities of the two pools; when every slot is in use, an entity being moved out stays
        /// on the map and the Add methods return false.
        /// </summary>
        public const int RESERVE_CHAR_MAX = 1536;
        public const int RESERVE_SMASHABLE_MAX = 1024;

        public ReserveEntities()
        {
            pSX = new int[4];
            pSY = new int[4];
            // New struct arrays start with every field at its default, so every slot begins with
            // exists false and is free.
            reserveChar = new ReserveChar[RESERVE_CHAR_MAX];
            reserveSmashable = new ReserveSmashable[RESERVE_SMASHABLE_MAX];
        }

        /// <summary>
        /// Runs the two transfer passes only when the main player's camera scroll has crossed into
        /// a new sector, not on every call. Example: scroll X moving from 6390 to 6410 changes
        /// 6390/3200 = 1.99, stored as 1, into 6410/3200 = 2.003, stored as 2, so check becomes
        /// true.
        /// </summary>
        public void Update()
        {
            int i = 0;
            bool check = false;
            Player player = PlayerMgr.GetMainPlayer();
            // Truncating division gives the sector index; with scroll X of 7000 this is 7000/3200
            // = 2.19, stored as 2.
            int psx = (int)(player.camMgr.scroll.X / 3200f);
            int psy = (int)(player.camMgr.scroll.Y / 1600f);
            if (pSX[i] != psx || pSY[i] != psy)
            {
                pSX[i] = psx;
                pSY[i] = psy;
                check = true;
            }
            if (check)
            {
                if (DebugMgr.verboseReserve) GameConsole.WriteLine("Starting move...");
                // Parking runs before restoring; in single-player both passes use the same 3x3
                // window around pSX[0], pSY[0], so nothing parked here qualifies to return in the
                // next call.
                MoveMapEntitiesToReserve();
                MoveReserveEntitiesToMap();
                if (DebugMgr.verboseReserve) GameConsole.WriteLine("Move complete.");
            }
        }

        /// <summary>
        /// Scans every live non-player character and every live smashable and removes those outside
        /// the live area. Each one is either stored in a pool or, when it carries links the pool
        /// cannot hold, just marked as not existing.
        /// </summary>
        public void MoveMapEntitiesToReserve()
        {
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                // Only characters with playerIdx -1 are candidates, so player characters are never
                // parked.
                if (CharMgr.character[i].exists && CharMgr.character[i].playerIdx == -1)
                {
                    // A boss-flagged character stays on the map only while it is listed in
                    // bossCharIdx of the arena the main player's character is in; boss-flagged
                    // characters outside that list go through the normal range test.
                    bool boss = false;
                    if (CharMgr.character[i].boss)
                    {
                        Player player = PlayerMgr.GetMainPlayer();
                        if (player != null)
                        {
                            Character pChar = CharMgr.GetPlayerCharacter(player);
                            if (pChar != null)
                            {
                                int activeArenaIdx = MapMgr.map.triggerMgr.GetActiveArenaIdx(pChar);
                                if (activeArenaIdx > -1)
                                {
                                    Arena activeArena = MapMgr.map.triggerMgr.arena[activeArenaIdx];
                                    for (int j = 0; j < activeArena.bossCount; j++)
                                    {
                                        if (activeArena.bossCharIdx[j] == i)
                                        {
                                            boss = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!boss)
                    {
                        // Same sector math as Update; casting to int truncates toward zero, so X
                        // locations from -3199 to 3199 all fall in sector 0.
                        int monsterSX = (int)(CharMgr.character[i].loc.X / 3200f);
                        int monsterSY = (int)(CharMgr.character[i].loc.Y / 1600f);
                        // With a split-screen coop player, a character is out of range only when
                        // it lies outside both players' windows; otherwise only the main player's
                        // window counts. Example: with pSX[0] = 2 the window is sectors 1 to 3, so
                        // sector X 4 is outside.
                        if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.splitScreenCoopMode)
                        {
                            if ((monsterSX < pSX[0] - 1 || monsterSX > pSX[0] + 1 || monsterSY < pSY[0] - 1 || monsterSY > pSY[0] + 1)
                                && (monsterSX < pSX[1] - 1 || monsterSX > pSX[1] + 1 || monsterSY < pSY[1] - 1 || monsterSY > pSY[1] + 1))
                            {
                                // Characters with a boss parent or marked removeIfReserve, such as
                                // the marauder spawned in InitToCharacter, are dropped instead of
                                // stored; ReserveChar has no field for either link.
                                if (CharMgr.character[i].bossParentIdx > -1 || CharMgr.character[i].removeIfReserve)
                                {
                                    // do not include grabbing char because they have a gigantic footprint so they always take a lot of sectors on the map - 8/19/2015
                                    CharMgr.character[i].exists = false;
                                }
                                else
                                {
                                    // A character that is grabbing another (grabbing above -1)
                                    // stays on the map even when out of range.
                                    if (CharMgr.character[i].grabbing <= -1)
                                    {
                                        MoveMapChartoReserve(CharMgr.character[i]);
                                    }
                                }
                            }
                        }
                        else if (monsterSX < pSX[0] - 1 || monsterSX > pSX[0] + 1 || monsterSY < pSY[0] - 1 || monsterSY > pSY[0] + 1)
                        {
                            if (CharMgr.character[i].bossParentIdx > -1 || CharMgr.character[i].removeIfReserve)
                            {
                                // do not include grabbing char because they have a gigantic footprint so they always take a lot of sectors on the map - 8/19/2015
                                CharMgr.character[i].exists = false;
                            }
                            else
                            {
                                if (CharMgr.character[i].grabbing <= -1)
                                {
                                    MoveMapChartoReserve(CharMgr.character[i]);
                                }
                            }
                        }
                    }
                }
            }

            // Smashables use the same sector math and window tests as characters.
            for (int i = 0; i < SmashMgr.smashable.Length; i++)
            {
                if (SmashMgr.smashable[i].exists)
                {
                    int smashableSX = (int)(SmashMgr.smashable[i].loc.X / 3200f);
                    int smashableSY = (int)(SmashMgr.smashable[i].loc.Y / 1600f);
                    if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.splitScreenCoopMode)
                    {
                        if ((smashableSX < pSX[0] - 1 || smashableSX > pSX[0] + 1 || smashableSY < pSY[0] - 1 || smashableSY > pSY[0] + 1)
                            && (smashableSX < pSX[1] - 1 || smashableSX > pSX[1] + 1 || smashableSY < pSY[1] - 1 || smashableSY > pSY[1] + 1))
                        {
                            // A smashable attached to a character sequence is dropped rather than
                            // stored, and the sequence's phase is reset to 0 only when that
                            // sequence still points back at this smashable index.
                            if (SmashMgr.smashable[i].seqIdx > -1)
                            {
                                if (gameservices.charSequence.CharSequenceMgr.charSequence[SmashMgr.smashable[i].seqIdx].smashIdx == i)
                                {
                                    gameservices.charSequence.CharSequenceMgr.charSequence[SmashMgr.smashable[i].seqIdx].phase = 0;
                                }
                                SmashMgr.smashable[i].exists = false;
                            }
                            else
                            {
                                MoveMapSmashabletoReserve(SmashMgr.smashable[i]);
                            }
                        }
                    }
                    else if (smashableSX < pSX[0] - 1 || smashableSX > pSX[0] + 1 || smashableSY < pSY[0] - 1 || smashableSY > pSY[0] + 1)
                    {
                        if (SmashMgr.smashable[i].seqIdx > -1)
                        {
                            if (gameservices.charSequence.CharSequenceMgr.charSequence[SmashMgr.smashable[i].seqIdx].smashIdx == i)
                            {
                                gameservices.charSequence.CharSequenceMgr.charSequence[SmashMgr.smashable[i].seqIdx].phase = 0;
                            }
                            SmashMgr.smashable[i].exists = false;
                        }
                        else
                        {
                            MoveMapSmashabletoReserve(SmashMgr.smashable[i]);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Stores the character in the first free slot and relinks its entity script entry from the
        /// live index to the reserve index. InitFromCharacter clears the character's exists flag;
        /// if it also leaves the slot free, the character is already gone and nothing is linked.
        /// </summary>
        private void MoveMapChartoReserve(Character character)
        {
            if (DebugMgr.verboseReserve) GameConsole.WriteLine(MonsterCatalog.catalog[character.monsterIdx].name + " removed. " + character.loc.ToString());
            for (int r = 0; r < reserveChar.Length; r++)
            {
                if (!reserveChar[r].exists)
                {
                    // The first free slot is taken; slots are not ordered by location.
                    reserveChar[r].InitFromCharacter(character);
                    if (!reserveChar[r].exists) // happens if in a sanctuary and out of reserve sanctuary chars
                    {
                        return;
                    }
                    // The entity script entry stops pointing at a live character and points at
                    // this reserve slot; InitToCharacter reverses both fields on restore.
                    if (reserveChar[r].mapIdx > -1)
                    {
                        MapMgr.entityScript[reserveChar[r].mapIdx].charIdx = -1;
                        MapMgr.entityScript[reserveChar[r].mapIdx].reserveCharIdx = r;
                    }
                    // Called with origVec, the same key IsSaltCharacter is checked against when
                    // the character is restored.
                    PlayerMgr.CheckReserveSaltChar(character.origVec);
                    return;
                }
            }
            // Reached only when all RESERVE_CHAR_MAX slots are in use; the character stays live on
            // the map.
            GameConsole.WriteLine("Out of reserve characters.");
        }

        /// <summary>
        /// Stores the smashable in the first free slot; when the pool is full the smashable is left
        /// as it is.
        /// </summary>
        private void MoveMapSmashabletoReserve(Smashable smashable)
        {
            for (int r = 0; r < reserveSmashable.Length; r++)
            {
                if (!reserveSmashable[r].exists)
                {
                    reserveSmashable[r].InitFromSmashable(smashable);
                    return;
                }
            }
            GameConsole.WriteLine("Out of reserve smashables.");
        }

        /// <summary>
        /// Restores every pooled character and smashable whose sector lies in the live area. With a
        /// coop player either player's window counts, whether or not split-screen mode is on.
        /// </summary>
        public void MoveReserveEntitiesToMap()
        {
            for (int i = 0; i < reserveChar.Length; i++)
            {
                if (reserveChar[i].exists)
                {
                    // Tested after Update has stored the new sector, so entities entering the 3x3
                    // block return on the same sector change.
                    int reserveSX = (int)(reserveChar[i].loc.X / 3200f);
                    int reserveSY = (int)(reserveChar[i].loc.Y / 1600f);
                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1
                            || (reserveSX >= pSX[1] - 1 && reserveSX <= pSX[1] + 1
                            && reserveSY >= pSY[1] - 1 && reserveSY <= pSY[1] + 1))
                        {
                            // InitToCharacter frees the slot only when the character manager
                            // accepted the new character; otherwise the slot stays in use and is
                            // tried again on the next sector change.
                            reserveChar[i].InitToCharacter();
                        }
                    }
                    else
                    {
                        if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                        {
                            reserveChar[i].InitToCharacter();
                        }
                    }
                }
            }

            for (int i = 0; i < reserveSmashable.Length; i++)
            {
                if (reserveSmashable[i].exists)
                {
                    int reserveSX = (int)(reserveSmashable[i].loc.X / 3200f);
                    int reserveSY = (int)(reserveSmashable[i].loc.Y / 1600f);
                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1
                            || (reserveSX >= pSX[1] - 1 && reserveSX <= pSX[1] + 1
                            && reserveSY >= pSY[1] - 1 && reserveSY <= pSY[1] + 1))
                        {
                            // InitToSmashable frees the slot after handing the location and
                            // definition index to SmashMgr.
                            reserveSmashable[i].InitToSmashable();
                        }
                    }
                    else
                    {
                        if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                        {
                            reserveSmashable[i].InitToSmashable();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every slot free; entityScript entries that still hold a reserveCharIdx are not
        /// touched here.
        /// </summary>
        internal void Clear()
        {
            for (int i = 0; i < reserveChar.Length; i++)
            {
                reserveChar[i].exists = false;
            }
            for (int i = 0; i < reserveSmashable.Length; i++)
            {
                reserveSmashable[i].exists = false;
            }
        }

        /// <summary>
        /// Places a map-defined character straight into the pool when its location is outside the
        /// live area. Returns false when it lies inside a live window or the pool is full. Returns
        /// true once a free slot was found, even if the entity's script left the slot free; in that
        /// case the entity script gets reserveCharIdx -1.
        /// </summary>
        internal bool AddMapCharacter(Seg seg, int monsterIdx, int mapIdx)
        {
            int reserveSX = (int)(seg.loc.X / 3200f);
            int reserveSY = (int)(seg.loc.Y / 1600f);
            if (GameStateManager.coopPlayerIdx > -1)
            {
                if ((reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                    || (reserveSX >= pSX[1] - 1 && reserveSX <= pSX[1] + 1 && reserveSY >= pSY[1] - 1 && reserveSY <= pSY[1] + 1))
                {
                    return false;
                }
            }
            else
            {
                if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                {
                    return false;
                }
            }
            for (int r = 0; r < reserveChar.Length; r++)
            {
                if (!reserveChar[r].exists)
                {
                    // InitFromSeg can clear exists when a disabledflag or enabledflag line or an
                    // already-set flag rules the entity out, so the link is chosen after the call.
                    reserveChar[r].InitFromSeg(seg, monsterIdx, mapIdx);
                    if (reserveChar[r].exists)
                    {
                        MapMgr.entityScript[mapIdx].reserveCharIdx = r;
                    }
                    else
                    {
                        MapMgr.entityScript[mapIdx].reserveCharIdx = -1;
                    }
                    // Either way the entity has no live character.
                    MapMgr.entityScript[mapIdx].charIdx = -1;
                    // Checked against seg.loc, which InitFromSeg also stores as origVec.
                    PlayerMgr.CheckReserveSaltChar(seg.loc);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same range rule and pool search as AddMapCharacter, without script handling; returns
        /// true when stored and false when inside a live window or the pool is full.
        /// </summary>
        internal bool AddMapSmashable(Vector2 loc, int defIdx)
        {
            int reserveSX = (int)(loc.X / 3200f);
            int reserveSY = (int)(loc.Y / 1600f);
            if (GameStateManager.coopPlayerIdx > -1)
            {
                if ((reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                    || (reserveSX >= pSX[1] - 1 && reserveSX <= pSX[1] + 1 && reserveSY >= pSY[1] - 1 && reserveSY <= pSY[1] + 1))
                {
                    return false;
                }
            }
            else
            {
                if (reserveSX >= pSX[0] - 1 && reserveSX <= pSX[0] + 1 && reserveSY >= pSY[0] - 1 && reserveSY <= pSY[0] + 1)
                {
                    return false;
                }
            }
            for (int r = 0; r < reserveSmashable.Length; r++)
            {
                if (!reserveSmashable[r].exists)
                {
                    reserveSmashable[r].InitFromVals(loc, defIdx);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pooled smashable: only location and definition index, the two values
        /// SmashMgr.AddSmashable takes to recreate it.
        /// </summary>
        public struct ReserveSmashable
        {
            public Vector2 loc;
            private int defIdx;
            public bool exists;

            /// <summary>
            /// Copies the two fields, claims the slot and clears the source's exists flag.
            /// </summary>
            public void InitFromSmashable(Smashable smash)
            {
                loc = smash.loc;
                defIdx = smash.defIdx;
                exists = true;
                smash.exists = false;
            }

            public void InitToSmashable()
            {
                SmashMgr.AddSmashable(loc, defIdx);
                exists = false;
            }

            /// <summary>
            /// Claims the slot from raw values; AddMapSmashable uses it for entities that were
            /// never live on the map.
            /// </summary>
            internal void InitFromVals(Vector2 _loc, int _defIdx)
            {
                loc = _loc;
                defIdx = _defIdx;
                exists = true;
            }
        }

        /// <summary>
        /// Pooled character state. fromCharacter tells whether the slot was filled from a live
        /// character, whose stored hp is restored, or from a map placement, whose hp comes from the
        /// monster definition. anim holds an index into the character definition's animation array,
        /// with -1 meaning none.
        /// </summary>
        public struct ReserveChar
        {
            public Vector2 loc;
            public int monsterIdx;
            public int sanctuaryIdx;
            public int sanctuaryCharIdx;
            public int npcIdx;
            public bool npcFightMode;
            public float hp;
            public bool exists;
            public int face;
            public int mapIdx;
            public string[] drops;
            public float deadin;
            public string flag;
            public bool boss;
            private int anim;
            private int state;
            public int npcStyle;
            public Vector2 origVec;
            private bool fromCharacter;

            /// <summary>
            /// Copies a live character into the slot and clears the character's exists flag. If the
            /// sanctuary transfer returns -1, both flags are cleared and it returns early, leaving
            /// the later fields unset.
            /// </summary>
            public void InitFromCharacter(Character c)
            {
                loc = c.loc;
                monsterIdx = c.monsterIdx;
                hp = c.hp;
                fromCharacter = true;
                exists = true;
                face = c.face;
                mapIdx = c.mapIdx;
                flag = c.flag;
                boss = c.boss;
                sanctuaryIdx = c.sanctuaryIdx;
                // The character's spawnin countdown is kept as deadin and handed back as spawnin
                // on restore.
                deadin = c.spawnin;
                if (sanctuaryIdx > -1)
                {
                    // Sanctuary characters get an entry in the sanctuary manager's reserve; its
                    // index is kept for TransferReserveCharToSanctuary on restore.
                    sanctuaryCharIdx = MapMgr.sanctuaryMgr.TransferSanctuaryCharToReserve(c);
                    if (sanctuaryCharIdx == -1)
                    {
                        c.exists = false;
                        exists = false;
                        return;
                    }
                }
                else
                {
                    sanctuaryCharIdx = -1;
                }
                npcStyle = c.npcStyle;
                npcIdx = c.npcIdx;
                npcFightMode = c.npcFightMode;
                if (c.drops != null)
                {
                    // ToArray gives the slot its own array of drops, so later edits to the
                    // character's array do not change it.
                    drops = c.drops.ToArray();
                }
                else
                {
                    drops = null;
                }
                // Saves the current animation index and state so the character resumes the same
                // pose.
                anim = c.anim.anim;
                state = c.state;
                origVec = c.origVec;
                c.exists = false;
            }

            /// <summary>
            /// Rebuilds a character through CharMgr.AddCharacter and copies the stored fields onto
            /// it. If AddCharacter returns -1, nothing changes and the slot stays in use.
            /// </summary>
            public void InitToCharacter()
            {
                // The monster is recreated by catalog name at the stored location and facing; the
                // rest of its state is copied on afterwards.
                int idx = CharMgr.AddCharacter(MonsterCatalog.catalog[monsterIdx].name, loc, face, -1, 1);
                if (idx > -1)
                {
                    CharMgr.character[idx].mapIdx = mapIdx;
                    CharMgr.character[idx].state = state;
                    // idle is set first, then SetNPCIdle, and the saved animation index is
                    // replayed further down, so the saved pose wins unless banim replaces it.
                    CharMgr.character[idx].anim.SetAnimation("idle");
                    if (flag != null)
                    {
                        CharMgr.character[idx].flag = flag;
                    }
                    if (drops != null)
                    {
                        CharMgr.character[idx].drops = drops.ToArray();
                    }
                    CharMgr.character[idx].boss = boss;
                    CharMgr.character[idx].sanctuaryIdx = sanctuaryIdx;
                    CharMgr.character[idx].spawnin = deadin;
                    CharMgr.character[idx].npcStyle = npcStyle;
                    CharMgr.character[idx].anim.SetNPCIdle();
                    CharMgr.character[idx].update.lastGroundedLoc = loc;
                    if (CharMgr.character[idx].sanctuaryIdx > -1 && sanctuaryCharIdx > -1)
                    {
                        MapMgr.sanctuaryMgr.TransferReserveCharToSanctuary(sanctuaryIdx, sanctuaryCharIdx, CharMgr.character[idx]);
                    }
                    CharMgr.character[idx].npcIdx = npcIdx;
                    CharMgr.character[idx].npcFightMode = npcFightMode;
                    CharMgr.character[idx].origVec = origVec;
                    // Salt doubling applies to the new character's hp; a slot from InitFromSeg
                    // keeps it, while a slot from a live character overwrites it just below.
                    if (PlayerMgr.IsSaltCharacter(CharMgr.character[idx].origVec) && !boss)
                    {
                        CharMgr.character[idx].hp *= 2;
                    }
                    // A character parked from play comes back with the hp it had, which already
                    // carries the salt doubling.
                    if (fromCharacter)
                    {
                        CharMgr.character[idx].hp = hp;
                    }
                    // The boss override comes after the stored hp, so a boss always restores
                    // at max hp.
                    if (boss) // use max hp for bosses so they have the proper hp bar effect
                    {
                        CharMgr.character[idx].hp = CharMgr.character[idx].stats.GetMaxHP();
                    }
                    // gHP is set from the final hp, after the stored and boss overrides.
                    CharMgr.character[idx].update.gHP = CharMgr.character[idx].hp;
                    // anim is -1 when nothing was saved or SetAnim found no match, which skips
                    // this replay.
                    if (anim != -1)
                    {
                        CharDef cDef = CharDefMgr.charDefList[MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx].defIdx];
                        CharMgr.character[idx].anim.SetAnimation(cDef.animation[anim].name, true, true);
                    }
                    // Monsters whose catalog flags equal 5 come back held by a new marauder. The
                    // marauder is marked removeIfReserve, so MoveMapEntitiesToReserve drops it
                    // instead of storing it, and the next restore creates a new one.
                    if (MonsterCatalog.catalog[monsterIdx].flags == 5)
                    {
                        int bIdx = CharMgr.AddCharacter("marauder", CharMgr.character[idx].loc, CharMgr.character[idx].face, -1, 1);
                        if (bIdx > -1)
                        {
                            CharMgr.character[bIdx].removeIfReserve = true;
                            // The pair is linked both ways, the held character recording bIdx in
                            // grabbedBy and the marauder recording idx in grabbing; the held one
                            // switches to banim and is set aggrod.
                            CharMgr.character[idx].grabbedBy = bIdx;
                            CharMgr.character[bIdx].grabbing = idx;
                            CharMgr.character[idx].anim.SetAnimation("banim", true, true);
                            CharMgr.character[idx].aggrod = true;
                        }
                    }
                    // For NPCs tied to a placed entity, that entity's script on layer 19 is read
                    // again, so flags set since placement can still remove the character after it
                    // has been created.
                    if (CharMgr.character[idx].npcIdx > -1 && mapIdx > -1)
                    {
                        Map gMap = MapMgr.map;
                        // mapIdx is checked against the layer's segment count before indexing.
                        if (mapIdx < gMap.layer[19].seg.Length)
                        {
                            Seg seg = gMap.layer[19].seg[mapIdx];
                            if (seg.strFlag.Length > 0)
                            {
                                // Lines are split on newline and a trailing carriage return is
                                // cut, so scripts saved with CRLF endings still match the command
                                // names.
                                string[] args = seg.strFlag.Split('\n');
                                for (int j = 0; j < args.Length; j++)
                                {
                                    if (args[j].EndsWith("\r"))
                                    {
                                        args[j] = args[j].Substring(0, args[j].Length - 1);
                                    }
                                }
                                for (int j = 0; j < args.Length; j++)
                                {
                                    string[] t = args[j].Split(' ');
                                    string cmd = t[0];
                                    switch (cmd)
                                    {
                                        case "disabledflag":
                                            if (t.Length > 1)
                                            {
                                                // With & the character is removed only when every
                                                // listed flag is set; for "disabledflag a&b" with a
                                                // set and b unset the code reaches continue and the
                                                // character stays.
                                                if (t[1].Contains("&"))
                                                {
                                                    string[] flags = t[1].Split('&');
                                                    bool matching = true;
                                                    foreach (string s in flags)
                                                    {
                                                        if (!PlayerMgr.GetMainPlayerFlag(s))
                                                        {
                                                            matching = false;
                                                            break;
                                                        }
                                                    }
                                                    if (!matching)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!PlayerMgr.GetMainPlayerFlag(t[1]))
                                                    {
                                                        continue;
                                                    }
                                                }
                                                CharMgr.character[idx].exists = false;
                                            }
                                            break;
                                        // enabledflag removes the character when its flag is not
                                        // set.
                                        case "enabledflag":
                                            if (t.Length > 1 && !PlayerMgr.GetMainPlayerFlag(t[1]))
                                            {
                                                CharMgr.character[idx].exists = false;
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // The entity script is pointed back at the live index and its reserve link
                    // cleared, even if a script line above has just removed the character.
                    if (mapIdx > -1)
                    {
                        MapMgr.entityScript[mapIdx].charIdx = idx;
                        MapMgr.entityScript[mapIdx].reserveCharIdx = -1;
                    }
                    if (DebugMgr.verboseReserve) GameConsole.WriteLine(MonsterCatalog.catalog[CharMgr.character[idx].monsterIdx].name + " added. " + CharMgr.character[idx].loc.ToString());
                    // Frees the slot; the write reaches the pool because the method runs on the
                    // array element.
                    this.exists = false;
                }
            }

            /// <summary>
            /// Fills the slot from a placed map segment and its script, resetting every field so
            /// nothing from the slot's previous occupant remains. It may leave exists false when
            /// flags rule the entity out, which AddMapCharacter checks.
            /// </summary>
            internal void InitFromSeg(Seg seg, int monsterIdx, int mapIdx)
            {
                loc = seg.loc;
                this.monsterIdx = monsterIdx;
                MonsterDef monsterDef = MonsterCatalog.catalog[monsterIdx];
                hp = monsterDef.hp;
                fromCharacter = false;
                exists = true;
                // Monsters with ai 9, 12 or 31 keep their placed height; the same three get the
                // sleep animation below.
                switch (monsterDef.ai)
                {
                    case 9:
                    case 12:
                    case 31:
                        break;
                    default:
                        loc.Y = CharCols.GetMinY(loc);  // in case they planted it floating above where it's supposed to be
                        break;
                }
                this.mapIdx = mapIdx;
                // -1 means no saved animation; the SetAnim calls below replace it, a later call
                // overriding an earlier one.
                anim = -1;
                state = 0;
                sanctuaryIdx = -1;
                sanctuaryCharIdx = -1;
                npcIdx = -1;
                npcFightMode = false;
                npcStyle = -1;
                deadin = 0;
                // origVec keeps the placed location even after the ground snap above changed
                // loc.Y; IsSaltCharacter and CheckReserveSaltChar use this key.
                origVec = seg.loc;
                boss = false;
                if (flag != null)
                {
                    flag = null;
                }
                if (drops != null)
                {
                    drops = null;
                }
                // intFlag 0 gives face 1, and intFlag 1 gives face 0.
                face = 1 - seg.intFlag;
                if (monsterDef.flags == 2) // npc
                {
                    // Only these monsters get an NPC index; all others keep npcIdx -1, which also
                    // skips the NPC script re-check in InitToCharacter.
                    npcIdx = npcs.NPCMgr.GetNPCIdx(monsterDef);
                }
                // Each line is a command and an argument separated by a space; unknown commands
                // are ignored, and a command missing its argument does nothing.
                if (seg.strFlag.Length > 0)
                {
                    System.Collections.Generic.List<string> dropList = null;
                    string[] scriptLines = seg.strFlag.Split('\n');
                    for (int j = 0; j < scriptLines.Length; j++)
                    {
                        if (scriptLines[j].EndsWith("\r"))
                        {
                            scriptLines[j] = scriptLines[j].Substring(0, scriptLines[j].Length - 1);
                        }
                    }
                    for (int j = 0; j < scriptLines.Length; j++)
                    {
                        string[] t = scriptLines[j].Split(' ');
                        string cmd = t[0];
                        switch (cmd)
                        {
                            case "npcstyle":
                                if (t.Length > 1)
                                {
                                    // Convert.ToInt32 throws FormatException for non-numeric text,
                                    // and that exception is not caught here.
                                    npcStyle = Convert.ToInt32(t[1]);
                                }
                                break;
                            case "brandfire":
                                if (t.Length > 1)
                                {
                                    int idx = Convert.ToInt32(t[1]);
                                    npcs.NPCMgr.SetBrandFire(monsterDef, idx);
                                }
                                break;
                            case "disabledflag":
                                if (t.Length > 1)
                                {
                                    if (t[1].Contains("&"))
                                    {
                                        string[] flags = t[1].Split('&');
                                        bool matching = true;
                                        foreach (string s in flags)
                                        {
                                            if (!PlayerMgr.GetMainPlayerFlag(s))
                                            {
                                                matching = false;
                                                break;
                                            }
                                        }
                                        if (!matching)
                                        {
                                            // continue moves on to the next script line and skips
                                            // the exists = false below, so removal needs every
                                            // flag in an & list to be set.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (!PlayerMgr.GetMainPlayerFlag(t[1]))
                                        {
                                            continue;
                                        }
                                    }
                                    exists = false;
                                }
                                break;
                            case "enabledflag":
                                if (t.Length > 1 && !PlayerMgr.GetMainPlayerFlag(t[1]))
                                {
                                    exists = false;
                                }
                                break;
                            // boss and flag both write this.flag, so the later line decides
                            // whether boss stays true; "boss x" followed by "flag y" leaves flag y
                            // with boss false.
                            case "boss":
                                if (t.Length > 1)
                                {
                                    this.flag = t[1];
                                    this.boss = true;
                                    // The boss starts in its inactive animation.
                                    SetAnim("inactive");
                                }
                                break;
                            case "talkphase":
                                if (t.Length > 1)
                                {
                                    flag = "talkphase " + t[1];
                                }
                                break;
                            case "flag":
                                if (t.Length > 1)
                                {
                                    flag = t[1];
                                    boss = false;
                                }
                                break;
                            case "trap":
                                if (t.Length > 1)
                                {
                                    SetAnim(t[1]);
                                }
                                break;
                            // Sets a countdown of 3 that InitToCharacter hands to the character's
                            // spawnin.
                            case "deadin":
                                deadin = 3;
                                SetAnim("deadin");
                                break;
                            // drop, switch and chest arguments are all collected in order into
                            // drops; a type 3 monster whose flag is already set passes them to
                            // MapMgr.SetSequenceToOn below.
                            case "drop":
                            case "switch":
                            case "chest":
                                if (t.Length > 1)
                                {
                                    if (dropList == null)
                                    {
                                        dropList = new System.Collections.Generic.List<string>();
                                    }
                                    dropList.Add(t[1]);
                                }
                                break;
                        }
                    }
                    if (dropList != null)
                    {
                        drops = dropList.ToArray();
                    }
                }
                // Runs after the script so that a boss line disables the doubling; a placed entity
                // with hp 40 at a salt location stores 80.
                if (PlayerMgr.IsSaltCharacter(seg.loc) && !boss)
                {
                    hp *= 2;
                }
                // These type and ai checks run in order and each may replace anim, so a later
                // match wins; a type 3 monster gets open here and fired below if its flag is set.
                if (monsterDef.type == 5 || monsterDef.type == 6 || monsterDef.type == 4)
                {
                    SetAnim("trap");
                }
                if (monsterDef.ai == 12 || monsterDef.ai == 31 || monsterDef.ai == 9)
                {
                    SetAnim("sleep");
                }
                if (monsterDef.type == 3)
                {
                    SetAnim("open");
                }
                if (monsterDef.type == 8)
                {
                    SetAnim("chest");
                }
                // When the entity's flag is already set for the main player, its type decides the
                // outcome: it is left out with exists false, or switched to a trap, opened or
                // fired animation.
                if (flag != null && PlayerMgr.GetMainPlayerFlag(flag))
                {
                    switch (monsterDef.type)
                    {
                        case 6:
                            switch (monsterDef.ai)
                            {
                                case 34:
                                    exists = false;
                                    break;
                                default:
                                    SetAnim("trap");
                                    break;
                            }
                            break;
                        case 2:
                            SetAnim("opened");
                            break;
                        case 3:
                            // Type 3 entities whose catalog flags equal 3 keep the open animation
                            // and do not turn their sequences on.
                            if (monsterDef.flags != 3)
                            {
                                SetAnim("fired");
                                MapMgr.SetSequenceToOn(drops);
                            }
                            break;
                        default:
                            exists = false;
                            break;
                    }
                }
            }

            /// <summary>
            /// Looks up an animation by name in the monster's character definition and stores its
            /// index; null entries are skipped and the first match wins. With no match anim keeps
            /// its previous value.
            /// </summary>
            internal void SetAnim(string animName)
            {
                MonsterDef monsterDef = MonsterCatalog.catalog[monsterIdx];
                CharDef cDef = CharDefMgr.charDefList[monsterDef.defIdx];
                for (int k = 0; k < cDef.animation.Length; k++)
                {
                    Animation aData = cDef.animation[k];
                    if (aData != null)
                    {
                        if (aData.name == animName)
                        {
                            anim = k;
                            return;
                        }
                    }
                }
            }
        }
    }
}
