/*
 * Sets up the game session for a player in one of three ways: a fresh character from the
 * character-creation menu, a character restored from a save slot, or a co-op character joining the
 * current world. NewGame and LoadGame both set the game mode, reset the player and call ResetWorld
 * before spawning the hero, since ResetWorld calls CharMgr.Reset and reloads the fortress map.
 * After the hero is placed, they instantiate map entities, start game services, set up sanctuaries
 * and write the player's boss flags into the shared Steam flags buffer under a lock.
 * AddCoopCharacter skips the world reset and places the joiner beside the main player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProjectTower.character;
using ProjectTower.map;
using Microsoft.Xna.Framework;
using ProjectTower.player;
using ProjectTower.menu;
using ProjectTower.menu.levels;
using ProjectTower.menu.levels.createCharacter;
using ProjectTower.particles;
using ProjectTower.config;
using ProjectTower.gameservices;
using ProjectTower.steam;
using System.Threading;
using ProjectTower.smash;
using ProjectTower.director;
using ProjectTower.player.randomizer;

namespace ProjectTower.gamestate
{
    public class NewGameManager
    {
        /// <summary>
        /// Returns without effect for a null player. Every creation choice (class, supplies, skin,
        /// hair, name) is read from menu level 3, which must be the CreateCharacter screen.
        /// </summary>
        public static void NewGame(Player p)
        {
            if(p == null)
            {
                return;
            }

            CreateCharacter character = (CreateCharacter)p.menuMgr.menuLevel[3];

            // Runs before the player reset so that GameModeMgr.IsGameEnhanced, checked when
            // setting the hero's SP cap, reflects this player.
            GameModeMgr.SetGameModeFromPlayer(p);

            p.Reset();
            p.sessionStartTicks = DateTime.UtcNow.Ticks;
            p.stats.Reset();
            p.playerInv.Reset();
            p.respawnFrame = 0.0f;
            p.endGameFrame = 0.0f;
            p.namelessEndFrame = 0f;

            // Runs before the hero is added, since it calls CharMgr.Reset and reloads the map.
            ResetWorld(p.isEnhanced);

            Vector2 charHomeSanctuaryLoc = new Vector2(3377.0f, 4951.0f);
            Vector2 newGameRespawnLocation = new Vector2(900.0f, 14800.0f);

            // The hero first appears at the home sanctuary point and is dropped to the ground. The
            // respawn point set later is a different location.
            int idx = CharMgr.AddCharacter("hero", charHomeSanctuaryLoc, 1, p.ID, 0);
            Character c = CharMgr.character[idx];
            c.SetPlayerIdx(p.ID);
            c.hp = c.stats.GetMaxHP();
            c.mp = c.stats.GetMaxMP();
            if (GameModeMgr.IsGameEnhanced())
            {
                c.spCapDmg = 20f; //start at lower max SP
            }
            // A new character starts with empty stamina, whereas LoadGame and AddCoopCharacter
            // fill it to the maximum.
            c.stamina = 0.0f;
            c.loc.Y = CharCols.GetGround(c.loc); //make sure to be on ground

            // Equip the starting classes clothing
            if (p.challenge.category[2].activeChallenge == 0)
            {
                // When category 2's active challenge is 0, all four armor slots are set from an
                // empty name instead of the starting class's clothing.
                c.equipment.helm.SetAndAddToInventory(2, "", c);
                c.equipment.armor.SetAndAddToInventory(2, "", c);
                c.equipment.gloves.SetAndAddToInventory(2, "", c);
                c.equipment.boots.SetAndAddToInventory(2, "", c);
            }
            else
            {
                c.equipment.helm.SetAndAddToInventory(2, ClassCatalog.startingClass[character.startingClass].helm, c);
                c.equipment.armor.SetAndAddToInventory(2, ClassCatalog.startingClass[character.startingClass].armor, c);
                c.equipment.gloves.SetAndAddToInventory(2, ClassCatalog.startingClass[character.startingClass].gloves, c);
                c.equipment.boots.SetAndAddToInventory(2, ClassCatalog.startingClass[character.startingClass].boots, c);
            }


            // Unlock the starting classes skills
            for (int i = 0; i < p.stats.classUnlocks.Length; i++)
            {
                // Copies the class's starting skills over every unlock slot, so startingSkill must
                // have at least classUnlocks.Length entries. UpdateStats then recomputes stats
                // from them.
                p.stats.classUnlocks[i] = ClassCatalog.startingClass[character.startingClass].startingSkill[i];
            }
            p.stats.UpdateStats();

            // Equip loadout tools
            //When equipped in 2H hand, also automatically equip them in the left hand.
            int ringCount = 0;
            int consumableCount = 0;

            // Values 1 and 2 in challenge category 1 replace the class loadout: both hands get the
            // same fixed weapon in column 0, and columns 1 and 2 are emptied. Any other value uses
            // the class's 2 by 3 loadout table.
            if (p.challenge.category[1].activeChallenge == 1 || p.challenge.category[1].activeChallenge == 2)
            {
                switch (p.challenge.category[1].activeChallenge)
                {
                    default:
                    case 0: //standard
                        break;
                    case 1: //!sniff
                        c.equipment.loadout[0, 0].SetAndAddToInventory(-1, "mace_pot", c);
                        c.equipment.loadout[1, 0].SetAndAddToInventory(-1, "mace_pot", c);
                        break;
                    case 2: //tuna whale
                        c.equipment.loadout[0, 0].SetAndAddToInventory(-1, "spear_oar", c);
                        c.equipment.loadout[1, 0].SetAndAddToInventory(-1, "spear_oar", c);
                        break;
                }

                c.equipment.loadout[0, 1].SetAndAddToInventory(-1, "", c);
                c.equipment.loadout[1, 1].SetAndAddToInventory(-1, "", c);

                c.equipment.loadout[0, 2].SetAndAddToInventory(-1, "", c);
                c.equipment.loadout[1, 2].SetAndAddToInventory(-1, "", c);
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        c.equipment.loadout[i, j].SetAndAddToInventory(-1, ClassCatalog.startingClass[character.startingClass].loadout[i, j], c);

                        // Look for 2H weapons and equip in left hand
                        if (j == 1 && c.equipment.loadout[i, j].catalogIdx > -1 && c.equipment.loadout[i, j].category == 0)
                        {
                            // Adds 128 to the catalog index of a category-0 item found in column
                            // 1. SetTwoHandeds later runs over the finished loadout.
                            c.equipment.loadout[i, j].catalogIdx += 128;
                        }
                    }
                }
            }

            // Applied after the loadout is filled and before consumables and rings are equipped.
            p.challenge.SetChallengeFlags();

            // Equip consumable tools
            // NOTE: allow for supplies

            // - safely add consumable
            // - same for rings
            for (int i = 0; i < c.equipment.consumable.Length; i++)
            {
                // consumableCount ends one past the last non-empty class consumable, not at the
                // number of filled slots. With class entries "a", "", "b", "" it is 3, so supplies
                // start in slot 3 and slot 1 stays empty. ringCount is found the same way below.
                c.equipment.consumable[i].SetAndAddToInventory(4, ClassCatalog.startingClass[character.startingClass].consumable[i], c);

                if (ClassCatalog.startingClass[character.startingClass].consumable[i] != "")
                {
                    consumableCount = i + 1;
                }
            }
            for (int i = 0; i < c.equipment.ring.Length; i++)
            {
                c.equipment.ring[i].SetAndAddToInventory(3, ClassCatalog.startingClass[character.startingClass].ring[i], c);

                if (ClassCatalog.startingClass[character.startingClass].ring[i] != "")
                {
                    ringCount = i + 1;
                }
            }

            // - supplies check extra data
            if (SuppliesCatalog.supplies[character.startingSupplies].loot != null)
            {
                for (int i = 0; i < SuppliesCatalog.supplies[character.startingSupplies].loot.Length; i++)
                {
                    // Each supply item is loaded into the next consumable slot. If it is not
                    // category 4, the slot is cleared and reused by the next item; a category-3
                    // item is also copied into the next ring slot. The consumable and ring arrays
                    // must have room for every supply item after the class's own entries.
                    c.equipment.consumable[consumableCount].SetAndAddToInventory(-1, SuppliesCatalog.supplies[character.startingSupplies].loot[i], c);

                    if (c.equipment.consumable[consumableCount].category != 4)
                    {
                        if (c.equipment.consumable[consumableCount].category == 3)
                        {
                            c.equipment.ring[ringCount].invIdx = c.equipment.consumable[consumableCount].invIdx;
                            c.equipment.ring[ringCount].catalogIdx = c.equipment.consumable[consumableCount].catalogIdx;
                            ringCount++;
                        }

                        //clear consumable
                        c.equipment.consumable[consumableCount].catalogIdx = -1;
                        c.equipment.consumable[consumableCount].invIdx = -1;
                    }
                    else
                    {
                        consumableCount++;
                    }
                }
            }


            // Equip incantations
            for (int i = 0; i < ClassCatalog.startingClass[character.startingClass].incantation.Length; i++)
            {
                // Fills one incantation slot per class entry, so the character's incantation array
                // must be at least that long.
                c.equipment.incantation[i].SetAndAddToInventory(5, ClassCatalog.startingClass[character.startingClass].incantation[i], c);
            }


            // Add starting torch
            InvLoot invLoot = new InvLoot();
            invLoot.InitFromName("torch");
            // Every new character gets one torch in the inventory, regardless of class or
            // supplies.
            p.playerInv.Add(invLoot, false, 1);

            // Runs after all loadout slots, including those changed by supplies, are final.
            c.equipment.SetTwoHandeds();


            // Finish up...
            p.stats.level = ClassCatalog.startingClass[character.startingClass].startingLevel;
            p.skinIdx = character.startingSkin;
            p.skinClass = character.startingSkinClass;
            p.hair = character.startingHair;
            p.hairColor = character.startingHairColor;
            p.beard = character.startingBeard;
            p.beardColor = character.startingBeardColor;
            p.eyeColor = character.startingEyes;

            p.name = character.name;
            p.nameStr = new StringBuilder(character.name);

            p.needsSaltStatue = false;
            p.createSaltStatueFrame = -1;
            p.statue.exists = false;

            // Reset character
            c.state = 0;
            c.dyingFrame = 0.0f;
            c.anim.SetAnimation("prayout");

            // Start around monastery
            p.respawnLoc = newGameRespawnLocation;
            // Respawn and sanctuary respawn both start at the ground-snapped new-game location,
            // not where the hero was spawned.
            p.respawnLoc.Y = CharCols.GetGround(p.respawnLoc); //make sure to be on ground
            p.sanctuaryRespawnLoc = p.respawnLoc;
            p.latestBossStr = "";

            // Position camera correctly
            p.camMgr.scroll = c.loc;
            p.zoneEnter = -1;

            p.ResetSanctuaryBonuses();

            // Fade in into the game
            GameStateManager.gameState = 1;
            GameStateManager.playthroughCount = p.playthroughNumber;
            GameStateManager.pvpMode = false;
            // gameState 1 with newGameFrame 1.0 starts the fade into play; LoadGame sets the same
            // values.
            GameStateManager.newGameFrame = 1.0f;

            ////////////////////////// RANDOMIZER
            if(p.IsRandomized())
            {
                // Only a new game initialises the randomizer; LoadGame just reapplies its data.
                RandomizerMgr.InitNewRandomizer(p);


                RandomizerMgr.SetRandomData(p);
            }

            //////////////////////////

            {
                MapMgr.ProcessEntities();

                GameServicesMgr.Start();

                // InitToPlayer is used here, while LoadGame calls InitFromPlayer to restore saved
                // sanctuary state.
                MapMgr.sanctuaryMgr.InitToPlayer(p);

                // Send down flags that influence world
                if (Monitor.TryEnter(SteamServiceMgr.flagsBuffer, 1000))
                {
                    // TryEnter waits up to 1000 ms for the buffer's lock. If the lock is not
                    // obtained in time, the player's boss flags are not written for this session
                    // start.
                    try
                    {
                        GlobalFlagsMgr.SetBossFlagsFromPlayer(p, SteamServiceMgr.flagsBuffer);
                    }
                    finally
                    {
                        Monitor.Exit(SteamServiceMgr.flagsBuffer);
                    }
                }

                // The new character is saved straight away, after the world and flags are set up.
                p.WriteCharSave(c);

                GameStateManager.SetWordsMode(0);

                // Done last so the inventory reflects every equip made above.
                p.playerInv.RefreshEquipped();
            }
            
        }

        /// <summary>
        /// Returns without effect for a null player. dataIdx selects a slot in the save list, or in
        /// the demo character list when demo mode is on.
        /// </summary>
        public static void LoadGame(Player p, int dataIdx)
        {
            if (p == null)
            {
                return;
            }

            // These defaults apply if the save list lock is not obtained within 1000 ms: classic
            // mode, and -1 for both challenge categories.
            bool isEnhanced = false;
            int dreadChallengeIdx = -1;
            int clayChallengeIdx = -1;
            if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
            {
                try
                {
                    isEnhanced = Game1.charSaveList.charSaveChar[dataIdx].p.isEnhanced;
                    dreadChallengeIdx = Game1.charSaveList.charSaveChar[dataIdx].p.challenge.category[5].activeChallenge;
                    clayChallengeIdx = Game1.charSaveList.charSaveChar[dataIdx].p.challenge.category[6].activeChallenge;
                }
                finally
                {
                    Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                }
            }
            
            // isEnhanced is copied from the save before SetGameModeFromPlayer and ResetWorld, so
            // the mode and the fortress map both match the saved character.
            p.isEnhanced = isEnhanced;
            GameModeMgr.SetGameModeFromPlayer(p);

            p.sessionStartTicks = DateTime.UtcNow.Ticks;

            p.Reset();
            p.playerInv.Reset();
            p.endGameFrame = 0.0f;
            p.namelessEndFrame = 0f;

            ResetWorld(p.isEnhanced);

            // Create new Character
            int idx = CharMgr.AddCharacter("hero", new Vector2(700, -700f), 1, p.ID, 0);
            Character c = CharMgr.character[idx];

            if (GameStateManager.demoMode)
            {
                ((PaxDemoChars)(p.menuMgr.menuLevel[22])).charSaveChar[dataIdx].Load(p, c.equipment);
            }
            else
            {
                if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                {
                    try
                    {
                        // If the lock times out, Load is skipped and the rest of the method still
                        // runs with whatever the player and equipment hold.
                        Game1.charSaveList.charSaveChar[dataIdx].Load(p, c.equipment);
                    }
                    finally
                    {
                        Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                    }
                }
            }

            c.SetPlayerIdx(p.ID);

            c.hp = c.stats.GetMaxHP();
            c.mp = c.stats.GetMaxMP();
            c.stamina = c.stats.GetMaxSP();


            c.loc = p.respawnLoc;
            p.fastTravelDest = p.respawnLoc; //updates for fast travel too

            // Reset character
            c.state = 0;
            c.dyingFrame = 0.0f;
            c.anim.SetAnimation("prayout");

            // Fade in into the game
            GameStateManager.gameState = 1;
            GameStateManager.playthroughCount = p.playthroughNumber;
            GameStateManager.pvpMode = false;
            GameStateManager.newGameFrame = 1.0f;

            ////////////////////////// RANDOMIZER
            if(p.IsRandomized())
            {
                RandomizerMgr.SetRandomData(p);
            }

            //main player is randomized, force reserve entity clear
            if(p == PlayerMgr.GetMainPlayer() && PlayerMgr.GetMainPlayer().IsRandomized())
            {
                MapMgr.reserveEntities.Clear();
            }
            //////////////////////////

            // Instantiate entities
            MapMgr.ProcessEntities();

            GameServicesMgr.Start();

            p.challenge.ReadFlags(); //run any active flags first, so it will have tweaked settings for the below process.
            // Categories 5 and 6 are set back to the values read from the save after ReadFlags, so
            // those saved choices are the ones in effect.
            p.challenge.category[5].activeChallenge = dreadChallengeIdx;
            p.challenge.category[6].activeChallenge = clayChallengeIdx;

            // Affect map with world flags
            MapMgr.SetSequenceToOn(p.flags.ToArray());
            MapMgr.map.triggerMgr.SetFromPlayer(p);

            MapMgr.sanctuaryMgr.InitFromPlayer(p);
            MapMgr.CheckSafeSanctuary(c,p);

            p.latestBossStr = "";

            // Position camera correctly
            p.camMgr.scroll = c.loc;
            p.zoneEnter = -1;
            p.respawnFrame = 0.0f;
            p.namelessEndFrame = 0f;
            p.endGameFrame = 0.0f;

            // Send down flags that influence world
            if(Monitor.TryEnter(SteamServiceMgr.flagsBuffer, 1000))
            {
                try
                {
                    GlobalFlagsMgr.SetBossFlagsFromPlayer(p, SteamServiceMgr.flagsBuffer);
                }
                finally
                {
                    Monitor.Exit(SteamServiceMgr.flagsBuffer);
                }
            }

            // Update playerInv to account for all the auto equipping that just happened
            p.playerInv.RefreshEquipped();

            // Called after the inventory refresh, once the hero is fully equipped.
            p.RepairCoopChar();

            // Check steam achievements at start of load game
            SteamServiceMgr.OnPlayerLoad(p);

        }


        // Used for co-op joins
        public static void AddCoopCharacter(Player p, CharSaveChar charSaveChar)
        {
            // Joins a saved character into the running world without calling ResetWorld. The main
            // player is read first, and its character must exist, because the joiner is placed at
            // that character's location and copies the main camera's scroll and zoom.
            Player p_main = PlayerMgr.GetMainPlayer();

            if (p == null)
            {
                return;
            }

            // Reset relevant player info
            p.Reset();
            p.playerInv.Reset();

            // Create new Character
            int idx = CharMgr.AddCharacter("hero", new Vector2(700, -700f), 1, p.ID, 0);
            Character c = CharMgr.character[idx];

            charSaveChar.Load(p, c.equipment);

            c.SetPlayerIdx(p.ID);
            c.hp = c.stats.GetMaxHP();
            c.mp = c.stats.GetMaxMP();
            c.stamina = c.stats.GetMaxSP();

            // Set co-op char near main player
            Character mainChar = CharMgr.GetPlayerCharacter(PlayerMgr.GetMainPlayer());
            c.loc = mainChar.loc;
            MapMgr.CheckSafeSanctuary(c, p);

            // Reset character
            c.state = 0;
            c.dyingFrame = 0.0f;
            c.anim.SetAnimation("prayout");

            p.latestBossStr = "";

            // Position camera correctly
            p.camMgr.scroll = p_main.camMgr.scroll;
            p.camMgr.zoom = p_main.camMgr.zoom;
            p.zoneEnter = -1;
            p.respawnFrame = 0.0f;
            p.endGameFrame = 0.0f;
            p.namelessEndFrame = 0f;

            // Update playerInv to account for all the auto equipping that just happened
            p.playerInv.RefreshEquipped();

            //setup challenge
            p.challenge.ReadFlags();

            // The co-op bell is given only if the joiner lacks one. A missing pickup list is
            // created with pickupFrame 3, and the pickup notice is queued only when Add returns a
            // valid slot index.
            if (!p.playerInv.HasInvItem("coop_bell"))
            {
                InvLoot invLoot = new InvLoot();
                invLoot.InitFromName("coop_bell");
                int i = p.playerInv.Add(invLoot, false, 1);

                if (p.pickup == null)
                {
                    p.pickup = new List<Player.PlayerPickup>();
                    p.pickupFrame = 3f;
                }

                if (i > -1)
                {
                    p.AddPickup(i, invLoot.category, invLoot.catalogIdx, 1);
                }
            }
        }

        // WorldReset
        public static void ResetWorld(bool isEnhanced = false)
        {
            // Clears particles, characters, character sequences, smash objects and reserved
            // entities, and turns pvp off. It then reloads the fortress map from the enhanced or
            // classic folder depending on isEnhanced.
            ParticleManager.Reset();

            CharMgr.Reset();
            gameservices.charSequence.CharSequenceMgr.Clear();
            SmashMgr.Reset();
            MapMgr.reserveEntities.Clear();

            GameStateManager.pvpMode = false;

            // Reset Level
            if (isEnhanced)
            {
                MapMgr.map.Read("/enhanced/fortress");
            }
            else
            {
                MapMgr.map.Read("/classic/fortress");
            }

            for (int i = 0; i < 256; i++)
            {
                // Marks the first 256 pickups as gone, so the pickup array must have at least 256
                // entries.
                MapMgr.pickupMgr.pickup[i].exists = false;
            }

            MapBlood.Reset();
        }
    }
}
