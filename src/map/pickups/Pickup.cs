/*
 * Models one loot pickup in the world. Set builds its loot from drop-name strings, moves it out of
 * walls toward the main player and decides whether the loot is shared, and AddToInv later hands
 * every loot entry to one player's inventory. While exists is true the slot counts as occupied;
 * AddToInv clears it at the end so PickupMgr can reuse the object. On the way into the inventory
 * an item can be swapped for salt1 or health_shard. Anything that doesn't fit is dropped again as
 * a new pickup tagged for that player. Collecting a flagged pickup leaves a "<flag>_pkp" marker in
 * the player's flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.settings;
using ProjectTower.player;
using ProjectTower.particles;
using ProjectTower.gameservices;
using LootEdit;
using LootEdit.loot;

namespace ProjectTower.map.pickups
{
	
	public class Pickup
	{
        /// <summary>
        /// Slot index in PickupMgr's pool, fixed at construction.
        /// </summary>
        public int ID;
        /// <summary>
        /// True while the pickup is live in the world; PickupMgr.Drop only claims slots where this
        /// is false.
        /// </summary>
        public bool exists;
        public Vector2 loc;
        public InvLoot[] loot;
        /// <summary>
        /// Null for plain drops. "#mhp#" or "#chp#" restricts the pickup to the main or coop
        /// player; any other value is a story flag whose collection is remembered on the player.
        /// </summary>
        public string flag;
        /// <summary>
        /// Recomputed by CheckIsShared inside Set, so anything forcing it must assign it after Set
        /// returns.
        /// </summary>
        public bool isSharedDrop;
        public bool droppedByCharacter;
        /// <summary>
        /// Suffix appended to a story flag to record that a player already collected that pickup.
        /// </summary>
        private const string PICKED_UP = "_pkp";
		
		public Pickup(int ID)
		{	
            this.ID = ID;
            this.exists = false;
		}

        /// <summary>
        /// Starts from false and only ever sets true, so one qualifying loot entry is enough to
        /// make the whole pickup shared; an empty loot array leaves it false.
        /// </summary>
        public void CheckIsShared() {
            this.isSharedDrop = false;
            for (int i = 0; i < loot.Length; i++) {
                // Catalog lookup by the entry's category and catalogIdx; both must be valid
                // indices into LootCatalog.
                LootDef lootDef = LootCatalog.category[loot[i].category].loot[loot[i].catalogIdx];
                switch (loot[i].category) {
                    case 6: { //flags 
                        isSharedDrop = true;
                        break;
                    }
                    case 7: { //lore
                        // Category 7 entries whose catalog type is 7 never make a drop shared
                        // here; other category 7 entries do when flags is 14, or when type is 0,
                        // 1, 2, 4, 5 or 6 and flags is 3.
                        if (lootDef.type != 7) {
                            if (lootDef.flags == 14) {
                                isSharedDrop = true;
                            }
                            switch (lootDef.type) {
                                case 0:
                                case 1:
                                case 2:
                                case 4:
                                case 5:
                                case 6: {
                                    if (lootDef.flags == 3) {
                                        isSharedDrop = true;
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each loot entry is copied into a fresh InvLoot, may be replaced by the rules below in
        /// order (duplicate scroll, owner tag, already collected, coop override), then added to the
        /// inventory or re-dropped. The last rule that applies wins, so the coop override beats the
        /// earlier swaps.
        /// </summary>
        public void AddToInv(Player p) {

            for (int i = 0; i < loot.Length; i++) {
                // The pickup list is created lazily on first use, and pickupFrame starts at 3 with
                // it.
                if (p.pickup == null) {
                    p.pickupFrame = 3;
                    p.pickup = new List<Player.PlayerPickup>();
                }
                InvLoot invLoot = new InvLoot(loot[i]);

                //decide if's it's a duplicate scroll..
                if (invLoot.category == 5) {
                    LootDef lootDef = LootCatalog.category[loot[i].category].loot[loot[i].catalogIdx];
                    // A scroll the player already has turns into salt1 instead of being added
                    // twice.
                    if (Magic.GetPlayerAlreadyHas(p, lootDef, loot[i].catalogIdx)) {
                        invLoot = new InvLoot();
                        invLoot.InitFromName("salt1");
                    }
                }

                //IF IT HAS A FLAG, AND YOU'RE NOT THAT PERSON - NUKE or SWITCH WITH SOMETHING DIFFERENT HERE
                if (flag != null) {
                    // A pickup tagged for the other player is refused outright: returning skips
                    // the flag marking and leaves exists untouched, so the pickup stays in the
                    // world. Entries earlier in the loot array have already been added by then.
                    if (flag == "#chp#" && p.ID != GameStateManager.coopPlayerIdx) {
                        return;
                    }
                    if (flag == "#mhp#" && p.ID != GameStateManager.mainPlayerIdx) {
                        return;
                    }
                    //CHANGING ITEM TO SALT -> ALREADY PICKED UP BEFORE
                    if (p.flags.Contains(flag + PICKED_UP)) {
                        invLoot = new InvLoot();
                        invLoot.InitFromName("salt1");
                    }
                }

                //for the COOP PLAYER - DETERMINE THE DROPS
                if (p.ID == GameStateManager.coopPlayerIdx) {
                    // The coop player gets salt1 or health_shard, chosen by Rand.CoinToss, for any
                    // non-shared entry unless its catalog category and type are both 7.
                    LootDef lootDef = LootCatalog.category[loot[i].category].loot[loot[i].catalogIdx];
                    if (!(lootDef.category == 7 && lootDef.type == 7)) { //EXCEPT FOR ENCAPSULATED MEMORIES!
                        //mostly the primary tries to pickup shared flags first. If it's not shared (a Coop memory for example) the secondary picks it up (because the pickup distance is 120px - smaller than a character's width 200px)
                        if (!this.isSharedDrop) {
                            invLoot = new InvLoot();
                            if (Rand.CoinToss(.5f)) {
                                invLoot.InitFromName("salt1");
                            } else {
                                invLoot.InitFromName("health_shard");
                            }
                        }
                    }
                }

                // Add returns the inventory index used, or -1 when there was no room, which sends
                // the entry to the re-drop branch.
                int idx = p.playerInv.Add(invLoot, true, invLoot.count);
                if (idx > -1) {//successfull pickup
                    // Keeps the pickup display counter high while items keep arriving. For
                    // example, 0.1 becomes 2.9, 1.5 is raised to 2.75, and values of 2.75 or more
                    // are left unchanged.
                    if (p.pickupFrame < .25f) {
                        p.pickupFrame = 3 - p.pickupFrame;
                    } else if (p.pickupFrame < 2.75f) {
                        p.pickupFrame = 2.75f;
                    }
                    p.AddPickup(idx, invLoot.category, invLoot.catalogIdx, invLoot.count);
                } else { //re drop due to full inv
                    // With no character for the player the overflowing entry is simply lost.
                    Character c = CharMgr.GetPlayerCharacter(p);
                    if (c != null) {
                        // The re-drop uses the original catalog entry rather than any swapped
                        // item, encoded as "name" or "name/count" so that Set can parse the count
                        // back.
                        string drop = LootCatalog.category[loot[i].category].loot[loot[i].catalogIdx].name;
                        if (loot[i].count > 1) {
                            drop += "/" + loot[i].count;
                        }
                        // The slot is marked live for the duration of Drop so that Drop, which
                        // takes the first non-live slot, can't hand this same object back and
                        // overwrite the loot being iterated.
                        bool oldExists = exists;
                        if (!exists) {
                            exists = true;
                        }
                        // Re-dropped 50 px above the character and tagged "#mhp#" or "#chp#", so
                        // only the same player can pick it up again.
                        int newPickupIdx = MapMgr.pickupMgr.Drop(new string[] { drop }, c.loc + new Vector2(0, -50), p.ID == GameStateManager.mainPlayerIdx ? "#mhp#" : "#chp#");
                        if (newPickupIdx > -1) {
                            // Copied after the new slot's Set, because Set recomputes isSharedDrop
                            // and resets droppedByCharacter.
                            MapMgr.pickupMgr.pickup[newPickupIdx].droppedByCharacter = droppedByCharacter;
                            MapMgr.pickupMgr.pickup[newPickupIdx].isSharedDrop = isSharedDrop;
                        }
                        exists = oldExists;
                    }
                }
            }
            // Owner tags are not story flags and leave no marker. The coop player leaves one only
            // for shared drops, so a non-shared flagged item can still be collected by the main
            // player.
            if (flag != null) {
                if (!(flag == "#mhp#" || flag == "#chp#")) {
                    if (p.ID != GameStateManager.coopPlayerIdx || isSharedDrop) {
                        if (!p.flags.Contains(flag + PICKED_UP)) {
                            p.flags.Add(flag + PICKED_UP);
                        }
                    }
                }
            }
            // Frees the slot even if some entries were re-dropped elsewhere.
            exists = false;
        }

        /// <summary>
        /// Each drop string is a loot name, optionally followed by "/count". For example, "name/3"
        /// gives an entry initialised from "name" with count 3. A count that isn't an integer makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public void Set(string[] drops, Vector2 loc, string flag) {
            this.exists = true;
            this.loc = loc;
            this.loot = new InvLoot[drops.Length];
            this.flag = flag;
            this.droppedByCharacter = false;
            for (int i = 0; i < drops.Length; i++) {
                if (drops[i].Contains("/")) { //make multiloot drops
                    this.loot[i] = new InvLoot();
                    string[] dropMulti = drops[i].Split(new char[] { '/' });
                    this.loot[i].InitFromName(dropMulti[0]);
                    this.loot[i].count = Convert.ToInt32(dropMulti[1]);
                } else {
                    this.loot[i] = new InvLoot();
                    this.loot[i].InitFromName(drops[i]);
                }

            }

            //if pickup is in a wall, push it toward the main player in 32px steps until it's out
            if (CharCols.TestCol(this.loc, true)) {
                Character c = CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
                if (c != null) {
                    Vector2 lineToPlayer = c.loc - this.loc;
                    // The push only runs when both components of the offset to the player are
                    // non-zero; otherwise the pickup is left where it landed.
                    if (lineToPlayer.X != 0 && lineToPlayer.Y != 0) {
                        lineToPlayer.Normalize();
                        // At most 32 steps of 32 px (1024 px). It stops at the first point clear
                        // of collision, or else stays at the last step even if that point is still
                        // inside a wall.
                        for (int i = 0; i < 32; i++) {
                            this.loc += lineToPlayer * 32;
                            if (!CharCols.TestCol(this.loc, true)) {
                                break;
                            }
                        }
                    }
                }
            }
            // Runs last because it reads the loot array filled above.
            this.CheckIsShared();
        }
	}
}
