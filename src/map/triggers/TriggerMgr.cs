/*
 * Holds the current map's triggers, arenas and areas in fixed-size arrays. They are built from the
 * segments of map layers 5 and 15, where each segment's texture-cell flags decide which list it
 * joins. Init rebuilds triggers, InitArenas rebuilds arenas and areas, and most other methods are
 * lookups by character or position. The per-player Update fires home triggers on contact and
 * advances every arena, while door-like triggers are only located by GetDoorIntersect and fired on
 * demand through Fire. VanquishBoss ties a killed boss to its arena to award achievements, set
 * player flags, give out boss drops and copy boss flags into the Steam flags buffer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;
using System.Threading;
using ProjectTower.steam;
using ProjectTower.gameservices;
using ProjectTower.particles;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.settings;
using ProjectTower.texturesheet;
using MapEdit;
using MapEdit.map;
using MonsterEdit.monsters;

namespace ProjectTower.map.triggers
{
	 public class TriggerMgr {	

        private Trigger[] trigger;
        /// <summary>
        /// Number of valid entries at the front of trigger; the counts for arena and area below
        /// work the same way, and loops never read past them.
        /// </summary>
        private int totalTriggers;
        /// <summary>
        /// Maps a boss segment flag to an arena index for GetArenaBossProg; it is not filled here.
        /// </summary>
        public Dictionary<string, int> bossFlagToArenaIdx;

        public Arena[] arena;
        private int totalArenas;

        private Area[] area;
        private int totalAreas;

		/// <summary>
		/// Capacities are 64 triggers, 32 arenas and 128 areas. Adding past a limit only logs a
		/// message to the console.
		/// </summary>
		public TriggerMgr() {
            this.trigger = new Trigger[64];
            this.arena = new Arena[32];
            this.area = new Area[128];

		}
        public void AddArea(Seg seg) {
            if (this.totalAreas < this.area.Length) {
                this.area[this.totalAreas] = new Area(seg);
                this.totalAreas++;
            } else {
                GameConsole.WriteLine("Out of areas!");
            }
        }

        public void AddTrigger(Seg seg) {
            if (this.totalTriggers < this.trigger.Length) {
                this.trigger[this.totalTriggers] = new Trigger(seg);
                this.totalTriggers++;
            } else {
                GameConsole.WriteLine("Out of triggers!");
            }
        }

        /// <summary>
        /// Forwards the player to every loaded trigger.
        /// </summary>
        public void SetFromPlayer(Player p) {
            for (int i = 0; i < this.totalTriggers; i++) {
                this.trigger[i].SetFromPlayer(p);
            }
        }

        /// <summary>
        /// Arena objects from a previous build stay in the array because only the count is reset,
        /// so wins and losses at the same slot carry over to the new Arena. Losses are kept only
        /// when wins is above zero: a slot with 3 wins and 5 losses keeps 3/5, while one with 0
        /// wins and 4 losses starts again at 0/0.
        /// </summary>
        public void AddArena(Seg seg) {
            if (this.totalArenas < this.arena.Length) {
                int oldArenaWins = 0;
                int oldArenaLosses = 0;
                if (this.arena[this.totalArenas] != null) {
                    if (this.arena[this.totalArenas].wins > 0) {
                        oldArenaWins = this.arena[this.totalArenas].wins;
                        oldArenaLosses = this.arena[this.totalArenas].losses;
                    }
                }
                this.arena[this.totalArenas] = new Arena(this.totalArenas, seg);
                this.arena[this.totalArenas].wins = oldArenaWins;
                this.arena[this.totalArenas].losses = oldArenaLosses;
                this.totalArenas++;
            } else {
                GameConsole.WriteLine("Out of arenas!");
            }
        }

        public int GetTriggerType(int idx) {
            return this.trigger[idx].type;
        }

        /// <summary>
        /// Resets only the trigger count; arenas and areas are rebuilt separately by InitArenas.
        /// </summary>
        internal void Init(MapEdit.map.Map map) {
            this.totalTriggers = 0;
            for (int h = 0; h < 2; h++) {
                Layer layer = h == 0 ? map.layer[5] : map.layer[15];
                for (int i = 0; i < layer.seg.Length; i++) {
                    Seg seg = layer.seg[i];

                    SheetEdit.TextureSheet.XSprite cellDef = Textures.tex[seg.textureIdx].GetCell(seg.idx);

                    // Only these cell flags become triggers; every other segment is ignored here.
                    switch (cellDef.flags) {
                        case 13://door
                        case 14://door
                        case 15://door/exit
                        case 29://candle
                        case 30://water
                        case 86://light
                            this.AddTrigger(seg);
                            break;
                    }
                }
            }
        }

        #region TRIGGERS

        /// <summary>
        /// Returns the first firable trigger of type 1, 2 or 3 that the player's character
        /// overlaps. Type 6 also qualifies, but only while WorldEventsMgr.candleMode is off.
        /// Returns -1 if there is none.
        /// </summary>
        internal int GetDoorIntersect(Player p) {
            Character c = CharMgr.GetPlayerCharacter(p);
            for (int i = 0; i < this.totalTriggers; i++) {

                bool hasntExhausedDoor = this.trigger[i].firable;

                if (hasntExhausedDoor) {
                    switch (this.trigger[i].type) {
                        case 1:
                        case 2:
                        case 3: {
                            if (this.trigger[i].GetIntersect(c.loc)) {
                                return i;
                            }
                            break;
                        }
                        case 6: {
                            if (!WorldEventsMgr.candleMode && this.trigger[i].GetIntersect(c.loc)) {
                                return i;
                            }
                            break;
                        }
                    }
                }
            }
            return -1;
        }
        #endregion

        #region ARENAS
        internal int GetActiveArenaIdx(Character c) {
            return GetActiveArenaIdx(c.loc);
        }

        /// <summary>
        /// With isActive false, inactive arenas are matched as well. The first arena in array order
        /// that contains the point wins.
        /// </summary>
        public int GetActiveArenaIdx(Vector2 vec, bool isActive = true) {
            for (int i = 0; i < this.totalArenas; i++) {
                if (this.arena[i].active || isActive == false) {
                    if (this.arena[i].GetIntersect(vec)) {
                        return i;
                    }
                }

            }
            return -1;
        }

        public Vector2 GetArenaScale(int idx) {
            return this.arena[idx].GetScale();
        }

        public Vector2 GetArenaLoc(int idx) {
            return this.arena[idx].GetLoc();
        }

        /// <summary>
        /// Picks the arena whose location is nearest the scroll position by the sum of absolute X
        /// and Y offsets. For example, an offset of (300,-400) scores 700. On a tie the lower index
        /// is kept, and -1 is returned when there are no arenas.
        /// </summary>
        public int GetClosestArena() {
            float smallestDistance = -1;
            int closestArenaIdx = -1;
            for (int i = 0; i < this.totalArenas; i++) {
                // An exception for one arena only skips that arena; the search continues with the
                // rest.
                try {
                    Vector2 theArenaLoc = this.arena[i].GetLoc() - ScrollManager.scroll;
                    float theDistance = (theArenaLoc.X < 0 ? -theArenaLoc.X : theArenaLoc.X) + (theArenaLoc.Y < 0 ? -theArenaLoc.Y : theArenaLoc.Y);
                    if (closestArenaIdx == -1) {
                        closestArenaIdx = i;
                        smallestDistance = theDistance;
                    } else {
                        if (theDistance < smallestDistance) {
                            closestArenaIdx = i;
                            smallestDistance = theDistance;
                        }
                    }
                } catch {
                    //hey, sometimes when bosses break we'll crash when trying to access null arena. Still worth calculating looking for new visible arenas ('closeness')
                }
            }
            return closestArenaIdx;
        }
        /// <summary>
        /// For a player character this returns the camera manager's latestArenaIdx; for any other
        /// character it returns -1.
        /// </summary>
        internal int GetCannedArenaIdx(Character c) {
            if (c.playerIdx > -1) {
                return c.GetPlayer().camMgr.latestArenaIdx;
            }
            return -1;
        }
        /// <summary>
        /// Unlike GetActiveArenaIdx, this ignores whether the arena is active.
        /// </summary>
        internal int GetArenaIdx(Character c) {
            for (int i = 0; i < this.totalArenas; i++) {
                if (this.arena[i].GetIntersect(c.loc)) {
                    return i;
                }

            }
            return -1;
        }
        /// <summary>
        /// True when the arena exists, is active and any of its first bossCount slots holds a
        /// character index of 0 or more.
        /// </summary>
        internal bool GetAnyArenaBossIdx(int arenaIdx) {
            if (this.arena[arenaIdx] == null) { return false; }
            if (!this.arena[arenaIdx].active) { return false; }
            for (int i = 0; i < this.arena[arenaIdx].bossCount; i++) {
                if (this.arena[arenaIdx].bossCharIdx[i] > -1) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 for a missing or inactive arena; otherwise it returns the raw slot value,
        /// which may itself be -1.
        /// </summary>
        internal int GetArenaBossIdx(int arenaIdx, int bossIdx) {
            if (this.arena[arenaIdx] == null) { return -1; }
            if (!this.arena[arenaIdx].active) { return -1; }
            return this.arena[arenaIdx].bossCharIdx[bossIdx];
        }
        /// <summary>
        /// Only type 0 (home) triggers fire on contact here. All arenas update on every call,
        /// whichever player is passed.
        /// </summary>
        internal void Update(Player p) {
            Character c = CharMgr.GetPlayerCharacter(p);

            for (int i = 0; i < this.totalTriggers; i++) {
                switch (this.trigger[i].type) {
                    case 0: //home
                        {
                            if (this.trigger[i].GetIntersect(c.loc)) {
                                this.trigger[i].Fire(p);
                            }
                        }
                        break;

                }
            }
            for (int i = 0; i < this.totalArenas; i++) {
                this.arena[i].Update();
            }
        }

        internal void Fire(int i, Player p) {
            this.trigger[i].Fire(p);
        }
        /// <summary>
        /// Uses GetOriginalCell, where Init uses GetCell, to read the segment's cell flags.
        /// </summary>
        internal void InitArenas(MapEdit.map.Map map) {
            this.totalArenas = 0;
            this.totalAreas = 0;

            for (int h = 0; h < 2; h++) {
                Layer layer = h == 0 ? map.layer[5] : map.layer[15];
                for (int i = 0; i < layer.seg.Length; i++) {
                    Seg seg = layer.seg[i];
                    int segTexture = seg.textureIdx;

                    CellDef cellDef = Textures.tex[segTexture].GetOriginalCell(seg.idx);
                    
                    // Flag 16 makes an arena, and the listed flags make an area; the area's type
                    // is derived in Area, and GetAreaIdx returns it.
                    switch (cellDef.flags) {
                        case 16:
                            this.AddArena(seg);
                            break;

                        case 36:
                        case 37:
                        case 38:
                        case 39:
                        case 40:
                        case 41:
                        case 42:
                        case 43:
                        case 44:
                        case 45:
                        case 46:
                        case 47:
                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 80:
                        case 81:
                        case 82:
                        case 85:
                        case 90:
                        case 93:

                            this.AddArea(seg);
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Returns the type of the first area containing the character, not its index, or -1 when
        /// there is none.
        /// </summary>
        internal int GetAreaIdx(Character c) {
            for (int i = 0; i < this.totalAreas; i++) {
                if (this.area[i].GetIntersect(c.loc)) {
                    return this.area[i].type;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same lookup by raw position.
        /// </summary>
        internal int GetAreaIdx(Vector2 v) {
            for (int i = 0; i < this.totalAreas; i++) {
                if (this.area[i].GetIntersect(v)) {
                    return this.area[i].type;
                }

            }
            return -1;
        }

        /// <summary>
        /// True only when the arena is active and bossIdx appears among its first bossCount
        /// character slots.
        /// </summary>
        internal bool GetArenaBossOk(int arenaIdx, int bossIdx) {
            if (this.arena[arenaIdx].active) {
                for (int i = 0; i < this.arena[arenaIdx].bossCount; i++) {
                    if (this.arena[arenaIdx].bossCharIdx[i] == bossIdx) {
                        return true;
                    }
                }
            }
            return false;
        }

        internal int GetArenaBossCount(int arenaIdx) {
            return this.arena[arenaIdx].bossCount;
        }

        internal string GetArenaBossFlag(int arenaIdx, int bossIdx) {
            return this.arena[arenaIdx].bossFlag[bossIdx];
        }

        /// <summary>
        /// Finds the first arena that has a boss slot whose map index equals cID and processes
        /// every boss slot of that arena, not just the one that matched. It then returns, so at
        /// most one arena is handled per call.
        /// </summary>
        internal void VanquishBoss(int cID) {
            for (int i = 0; i < this.totalArenas; i++) {
                for (int j = 0; j < this.arena[i].bossCount; j++) {
                    if (this.arena[i].bossMapIdx[j] == cID) {
                        // For each boss slot k: award the achievement for its flag, set that flag
                        // on the main player, give out its drops, sync global boss flags, and
                        // update the leaderboard when the bestiary has the boss.
                        for (int k = 0; k < this.arena[i].bossCount; k++) {
                            if (this.arena[i].bossFlag[k] != null) {
                                //achievements
                                switch (this.arena[i].bossFlag[k]) {
                                    // Maps each known boss flag string to a fixed achievement
                                    // index; unknown flags award nothing but are still set on the
                                    // player.
                                    case "dread": { Achievements.AwardAchievement(0); break; }
                                    case "cutqueen": { Achievements.AwardAchievement(1); break; }
                                    case "bull": { Achievements.AwardAchievement(2); break; }
                                    case "alchemist": { Achievements.AwardAchievement(3); break; }
                                    case "fauxjester": { Achievements.AwardAchievement(4); break; }
                                    case "dragon": { Achievements.AwardAchievement(5); break; }
                                    case "torturetree": { Achievements.AwardAchievement(6); break; }
                                    case "pirate": { Achievements.AwardAchievement(7); break; }
                                    case "inquisitor": { Achievements.AwardAchievement(9); break; }
                                    case "griffin": { Achievements.AwardAchievement(10); break; }
                                    case "ruinaxe": { Achievements.AwardAchievement(13); break; }
                                    case "lakewitch": { Achievements.AwardAchievement(15); break; }
                                    case "monsterwitch": { Achievements.AwardAchievement(16); break; }
                                    case "squiddragon": { Achievements.AwardAchievement(17); break; }
                                    case "nameless": { Achievements.AwardAchievement(18); break; }
                                    case "leviathon": { Achievements.AwardAchievement(21); break; }
                                    case "cloak": { Achievements.AwardAchievement(14); break; }
                                    case "gasbag": { Achievements.AwardAchievement(8); break; }
                                    case "clay": { Achievements.AwardAchievement(12); break; }
                                    case "mummy": { Achievements.AwardAchievement(11); break; }
                                }
                                PlayerMgr.SetMainPlayerFlag(this.arena[i].bossFlag[k]);
                            }
                            if (this.arena[i].bossDrops[k] != null) {
                                // A null flag means no owner tag and no "_pkp" marker, and
                                // DropAndPickup forces the drop to shared, so both players receive
                                // the items unchanged.
                                MapMgr.pickupMgr.DropAndPickup(this.arena[i].bossDrops[k], null);
                            }

                            Player p = PlayerMgr.GetMainPlayer();

                            // Waits up to 1000 ms for the flags buffer lock. If the lock isn't
                            // acquired the copy is skipped, and the finally block makes sure an
                            // acquired lock is always released.
                            if (Monitor.TryEnter(SteamServiceMgr.flagsBuffer, 1000)) {
                                try {
                                    GlobalFlagsMgr.SetBossFlagsFromPlayer(p, SteamServiceMgr.flagsBuffer);
                                } finally {
                                    Monitor.Exit(SteamServiceMgr.flagsBuffer);
                                }
                            }

                            // Only calls SteamServiceMgr.GetLeaderboard when the main player's
                            // bestiary contains the boss monster and the arena has a segStrFlag.
                            if (p.playerBeasts.HasBeast(MonsterCatalog.catalog[this.arena[i].bossMonsterIdx[k]]) && MapMgr.map.triggerMgr.arena[i].segStrFlag != null) {
                                int totalKills = p.playerBeasts.playerBeast[MonsterCatalog.catalog[this.arena[i].bossMonsterIdx[k]].name].kills;
                                int completionType = p.playerBeasts.playerBeast[MonsterCatalog.catalog[this.arena[i].bossMonsterIdx[k]].name].killedBy;
                                SteamServiceMgr.GetLeaderboard("BOSS_ALL", 9);
                            }
                        }
                        return;
                    }
                    // Reached for each boss slot that doesn't match cID. A log entry is written
                    // only while the main player's character stands inside this arena.
                    Player mp = PlayerMgr.GetMainPlayer();
                    if (mp != null && mp.charIdx > -1 && this.GetArenaIdx(CharMgr.character[mp.charIdx]) == i) {
                        //only need to log the boss flag issue resolution when you're NEAR to the arena.
                        Common.gamestate.GameLog.WriteLog("BossFlag not triggered :: " + MonsterCatalog.catalog[this.arena[i].bossMonsterIdx[j]].texture);
                    }
                }
            }
        }
        /// <summary>
        /// Delegates to the arena only when it allows its flashing to end.
        /// </summary>
        internal void CheckArenaFlashingEnd(int arenaIdx) {
            if (this.arena[arenaIdx].canFlashingEnd) {
                this.arena[arenaIdx].CheckFlashingEnd();

            }
        }

        /// <summary>
        /// Reads the flag-to-arena map from the current map's TriggerMgr. Returns 0 for an unknown
        /// flag, a negative index or an arena with no recorded fights.
        /// </summary>
        internal float GetArenaBossProg(string segStrflag) {
            if (MapMgr.map.triggerMgr.bossFlagToArenaIdx.ContainsKey(segStrflag)) {
                int areanaIdx = MapMgr.map.triggerMgr.bossFlagToArenaIdx[segStrflag];
                if (areanaIdx > -1) {
                    if (this.arena[areanaIdx].losses > 0 || this.arena[areanaIdx].wins > 0) {
                        // Win ratio over all recorded fights; for example, 3 wins and 1 loss give
                        // 0.75.
                        return (float)this.arena[areanaIdx].wins/((float)this.arena[areanaIdx].wins + (float)this.arena[areanaIdx].losses);
                    }

                }
            }

            return 0;
        }
        #endregion //ARENAS



        }
}
