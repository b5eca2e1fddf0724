/*
 * Runs the store script of a dialog node. DoStore first sorts the entries: those containing a
 * space are commands, and only "returnlevel <node>" acts, setting the node to resume at. All other
 * entries are item or list entries. It then activates the dialog menu and dispatches on the first
 * entry. Known words open a menu level such as upgrades, fast travel, selling, hiring or work, or
 * trigger a world action such as sailing, fight mode or the helm ending. Any other first entry
 * builds a buy list filtered by creed level and flags for the Storefront. DoCaptainStabbing is a
 * separate action on the NPC in p.dialog.npcIdx.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using DialogEdit.dialog;
using LootEdit.loot;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player.dialog.levels;
using ProjectTower.npcs;
using ProjectTower.texturesheet;
using ProjectTower.sanctuary;

namespace ProjectTower.player.dialog
{
    /// <summary>
    /// Static only; it works on the Player passed in and the NPC index stored in its dialog state.
    /// </summary>
    public class NPCStore
    {
        /// <summary>
        /// Acts only when the captain index is in range and no one is already grabbing the captain.
        /// A marauder is spawned at the captain's position and facing, and the two are linked both
        /// ways through grabbedBy and grabbing. If spawning fails (-1), nothing changes.
        /// </summary>
        public static void DoCaptainStabbing(Player p)
        {
            int npcCaptainIdx = p.dialog.npcIdx;
            if (npcCaptainIdx > -1 && npcCaptainIdx < CharMgr.character.Length)
            {
                Character captain = CharMgr.character[npcCaptainIdx];
                if (captain.grabbedBy <= -1)
                {
                    int marauderIdx = CharMgr.AddCharacter("marauder", captain.loc, captain.face, -1, 1);
                    if (marauderIdx > -1)
                    {
                        captain.grabbedBy = marauderIdx;
                        CharMgr.character[marauderIdx].grabbing = captain.ID;

                        captain.anim.SetAnimation("captainstabbed");
                        captain.aggrod = true;
                        captain.ethereal = true;
                    }
                }
            }
        }

        static public void DoStore(Player p, string[] store)
        {
            List<string> goTo = new List<string>();

            int i;
            // get goto commands and filter out
            for (i = 0; i < store.Length; ++i)
            {
                if (store[i].Contains(' '))
                {
                    try
                    {
                        string[] cmd = store[i].Split(' ');
                        if (cmd[0] == "returnlevel")
                        {
                            if (cmd.Length >= 2)
                            {
                                p.dialog.dialogCatNodeIdx = DialogMgr.dialogList[p.dialog.dialogCatIdx].GetNodeIdx(cmd[1]);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    goTo.Add(store[i]);
                }
            }

            // The menu is switched on and transMode reset before any DoLevelTrans call below.
            p.dialog.menuMgr.active = true;
            p.dialog.menuMgr.transMode = 0;

            // The switch reads store[0] directly, so the first entry is both the command word and,
            // in the default case, the first item.
            switch (store[0])
            {
                // transmute and upgrade open the same Upgrades level 8, differing only in the last
                // Init argument (0 or 1).
                case "transmute":
                    p.dialog.menuMgr.DoLevelTrans(8);
                    ((Upgrades)p.dialog.menuMgr.menuLevel[8]).Init(p, 100, 0);
                    break;
                case "fasttravel":
                    p.dialog.menuMgr.DoLevelTrans(3);
                    ((FastTravel)p.dialog.menuMgr.menuLevel[3]).Init(p, false);
                    break;
                // This only closes the dialog; the stabbing itself is done by DoCaptainStabbing.
                case "captainstabbed":
                    NPCDialogCatalog.KillDialog(p);
                    break;
                case "sell":
                    p.dialog.menuMgr.DoLevelTrans(5);
                    ((Storefront)p.dialog.menuMgr.menuLevel[5]).InitSell(p, 100);
                    break;
                case "cleanse":
                    p.dialog.menuMgr.DoLevelTrans(24);
                    ((CleanseCorruption)p.dialog.menuMgr.menuLevel[24]).Init(p, 100);
                    break;
                case "forgivesin":
                    p.dialog.menuMgr.DoLevelTrans(25);
                    ((ForgiveSin)p.dialog.menuMgr.menuLevel[25]).Init(p, 100);
                    break;
                // Fight mode is flagged on the NPC while the dialog stays open.
                case "fightmode":
                    int npcIdx1 = p.dialog.npcIdx;
                    if (npcIdx1 > -1 && npcIdx1 < CharMgr.character.Length)
                    {
                        CharMgr.character[npcIdx1].npcFightMode = true;
                    }
                    break;
                // After InitEndGame, the console logs whether the textures of the three nameless
                // armor pieces are loaded. The dialog is then closed.
                case "takehelm":
                    p.InitEndGame(false);
                    for (int j = 0; j < LootCatalog.category[2].loot.Length; ++j)
                    {
                        LootEdit.LootDef loot = LootCatalog.category[2].loot[j];
                        string s = loot.name;
                        if (s == "nameless_armor" || s == "nameless_gloves" || s == "nameless_boots")
                        {
                            if (loot.texIdx > -1)
                            {
                                bool loaded = Textures.tex[loot.texIdx].IsLoaded();
                                GameConsole.WriteLine(loot.name + ": " + loaded.ToString());
                            }
                        }
                    }
                    NPCDialogCatalog.KillDialog(p);
                    int npcIdx = p.dialog.npcIdx;
                    if (npcIdx > -1 && npcIdx < CharMgr.character.Length)
                    {
                        Character npc = CharMgr.character[npcIdx];
                        Character playerCharacter = CharMgr.GetPlayerCharacter(p);
                        // The player is placed 75.56744 units from the NPC: to its left when the
                        // player faces 1, to its right otherwise. Example: NPC at X 1000 with face
                        // 1 puts the player at 924.43256. The NPC then grabs the player for the
                        // takehead animation.
                        playerCharacter.loc.X = npc.loc.X + (playerCharacter.face == 1 ? -1f : 1f) * 75.56744f;
                        playerCharacter.anim.SetAnimation("takehead");
                        npc.grabbing = playerCharacter.ID;
                        playerCharacter.grabbedBy = npc.ID;
                        playerCharacter.draw.consumableIdx = 0;
                    }
                    break;
                case "hire":
                    // Hiring is refused silently while a coop player exists. It is refused with a
                    // modal message when the challenge forbids coop.
                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        break;
                    }
                    if (p.challenge.CanCoop() == false)
                    {
                        HUD.AddModalDialog(-1, DialogEdit.LocStrings.GetLocStr(1025), DialogEdit.LocStrings.GetLocStr(1026));
                        break;
                    }
                    p.dialog.menuMgr.DoLevelTrans(19);
                    ((HireMenu)p.dialog.menuMgr.menuLevel[19]).Init(p);
                    break;
                // Only a platform of type 4 under the player starts sailing east; sailwest needs
                // type 5. Either way the dialog closes.
                case "saileast":
                    Character playerCharacterE = CharMgr.GetPlayerCharacter(p);
                    if (playerCharacterE != null)
                    {
                        if (playerCharacterE.platform > -1)
                        {
                            if (MapMgr.entityMgr.platform[playerCharacterE.platform].type == 4)
                            {
                                MapMgr.entityMgr.platform[playerCharacterE.platform].active = true;
                            }
                        }
                    }
                    NPCDialogCatalog.KillDialog(p);
                    break;
                case "sailwest":
                    Character playerCharacterW = CharMgr.GetPlayerCharacter(p);
                    if (playerCharacterW != null)
                    {
                        if (playerCharacterW.platform > -1)
                        {
                            if (MapMgr.entityMgr.platform[playerCharacterW.platform].type == 5)
                            {
                                MapMgr.entityMgr.platform[playerCharacterW.platform].active = true;
                            }
                        }
                    }
                    NPCDialogCatalog.KillDialog(p);
                    break;
                case "upgrade":
                    p.dialog.menuMgr.DoLevelTrans(8);
                    ((Upgrades)p.dialog.menuMgr.menuLevel[8]).Init(p, 100, 1);
                    break;
                case "workmenu":
                    p.dialog.menuMgr.DoLevelTrans(17);
                    List<string> workList = new List<string>();
                    // Every store entry containing '/' is passed to the work menu, including
                    // command entries that have a space.
                    for (int j = 0; j < store.Length; ++j)
                    {
                        if (store[j].Contains('/'))
                        {
                            workList.Add(store[j]);
                        }
                    }
                    ((WorkMenu)p.dialog.menuMgr.menuLevel[17]).Init(p, workList);
                    break;
                // The buy list uses the highest positive creed level held by the main or coop
                // player, for the creed of the sanctuary the talking player stands in. Outside a
                // sanctuary, creed 0 is used. Negative levels count as 0.
                default:
                    // process the itemz
                    Player mainPlayer = PlayerMgr.GetMainPlayer();
                    Character playerChar = CharMgr.GetPlayerCharacter(p);
                    int currentSanctuaryIdx = -1;
                    if (playerChar != null)
                    {
                        currentSanctuaryIdx = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerChar);
                    }
                    int creedIdx = 0;
                    int creedLevel = 0;
                    if (currentSanctuaryIdx > -1)
                    {
                        creedIdx = MapMgr.sanctuaryMgr.sanctuaries[currentSanctuaryIdx].creed;
                    }
                    if (mainPlayer.creedLevel[creedIdx] > 0)
                    {
                        creedLevel = mainPlayer.creedLevel[creedIdx];
                    }

                    if (GameStateManager.coopPlayerIdx > -1)
                    {
                        int l = PlayerMgr.GetCoopPlayer().creedLevel[creedIdx];
                        if (l > 0 && l > creedLevel)
                        {
                            creedLevel = PlayerMgr.GetCoopPlayer().creedLevel[creedIdx];
                        }
                    }

                    string[] goToArr = goTo.ToArray();
                    goTo = new List<string>();
                    // "N:item" is listed when that creed level is at least N, and an unparsable N
                    // counts as 0. "flag|item" is listed when the main player's flags contain the
                    // flag. Any other entry is listed as is. Duplicates are dropped. Example:
                    // level 2 with "1:a", "3:b", "c" gives a and c.
                    for (int j = 0; j < goToArr.Length; ++j)
                    {
                        if (goToArr[j].Contains(':'))
                        {
                            string[] sanctuarySearch = goToArr[j].Split(':');
                            int sanctuaryLevel = 0;
                            try
                            {
                                sanctuaryLevel = Convert.ToInt32(sanctuarySearch[0]);
                            }
                            catch
                            {
                            }
                            if (creedLevel >= sanctuaryLevel)
                            {
                                if (goTo.Contains(sanctuarySearch[1]) == false)
                                {
                                    goTo.Add(sanctuarySearch[1]);
                                }
                            }
                        }
                        else if (goToArr[j].Contains('|'))
                        {
                            string[] itemSearch = goToArr[j].Split('|');
                            if (mainPlayer.flags.Contains(itemSearch[0]))
                            {
                                if (goTo.Contains(itemSearch[1]) == false)
                                {
                                    goTo.Add(itemSearch[1]);
                                }
                            }
                        }
                        else
                        {
                            if (!goTo.Contains(goToArr[j]))
                            {
                                goTo.Add(goToArr[j]);
                                // salt1 also unlocks salt4 when this player has at least 5000 gold
                                // and salt7 at 20000 or more. Example: 6000 gold lists salt1 and
                                // salt4.
                                if (goToArr[j] == "salt1")
                                {
                                    if (p.gold >= 5000 && !goTo.Contains("salt4"))
                                    {
                                        goTo.Add("salt4");
                                    }
                                    if (p.gold >= 20000 && !goTo.Contains("salt7"))
                                    {
                                        goTo.Add("salt7");
                                    }
                                }
                            }
                        }
                    }

                    p.dialog.menuMgr.DoLevelTrans(5);
                    ((Storefront)p.dialog.menuMgr.menuLevel[5]).InitBuy(goTo.ToArray(), 100, p);
                    
                    break;
            }

            // transFrame is set to 1 after every case, including cases that closed the dialog.
            p.dialog.menuMgr.transFrame = 1f;
        }
    }
}
