/*
 * Opens and advances NPC conversations. Activate stops the player character, turns the NPC toward
 * it and spaces the two apart. It then picks a starting node by name from the NPC's dialog and
 * hands it to DoDialog. DoDialog follows flag-based redirects, records the dialog and node indices
 * in p.dialog, and then shows text, opens the option menu (menu level 14), runs a store script, or
 * ends the talk. FinishDialog and QuestionSelect read those recorded indices later to give items
 * and to pick the next node, so DoDialog must have run first. GiveItem also assigns creeds and
 * plays the rune branding scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.sanctuary;
using DialogEdit.dialog;

namespace ProjectTower.player.dialog
{
    /// <summary>
    /// Static helpers only; all conversation state lives in Player.dialog, DialogMgr.dialogList and
    /// the characters in CharMgr.
    /// </summary>
    public class NPCDialogCatalog
    {
        /// <summary>
        /// npcIdx indexes CharMgr.character. If the player has no character, the facing and
        /// positioning steps are skipped, but the dialog lookup below still runs.
        /// </summary>
        static internal void Activate(Player p, int npcIdx)
        {
            Character c = CharMgr.character[npcIdx];
            Character tmp = CharMgr.GetPlayerCharacter(p);
            if (tmp != null)
            {
                // Clearing horizontal velocity and both run keys keeps the player from sliding or
                // running on while the dialog is open.
                tmp.traj.X = 0f;
                tmp.keys.keyLeftRun = false;
                tmp.keys.keyRightRun = false;
                if (c.loc.X > tmp.loc.X)
                {
                    // NPCs with npcStyle 2, 3 or 5 keep their facing. Every other NPC, and any
                    // character with npcIdx -1, turns toward the player: face 0 when the player is
                    // on its left, 1 when on its right.
                    if (c.npcIdx > -1)
                    {
                        switch (c.npcStyle)
                        {
                            case 2:
                            case 3:
                            case 5:
                                break;
                            default:
                                c.face = 0;
                                break;
                        }
                    }
                    else
                    {
                        c.face = 0;
                    }
                    // The player is pushed to at least 100 units from the NPC. If that spot
                    // collides 30 units above the feet, 60 units is used instead. Example: NPC at
                    // X 500 and player at 450 moves the player to 400, or to 440 on a collision.
                    if (tmp.loc.X > c.loc.X - 100f)
                    {
                        tmp.loc.X = c.loc.X - 100f;
                        if (CharCols.TestCol(tmp.loc + new Vector2(0f, -30f), false, 0f))
                        {
                            tmp.loc.X = c.loc.X - 60f;
                        }
                    }
                }
                else
                {
                    if (c.npcIdx > -1)
                    {
                        switch (c.npcStyle)
                        {
                            case 2:
                            case 3:
                            case 5:
                                break;
                            default:
                                c.face = 1;
                                break;
                        }
                    }
                    else
                    {
                        c.face = 1;
                    }
                    if (tmp.loc.X < c.loc.X + 100f)
                    {
                        tmp.loc.X = c.loc.X + 100f;
                        if (CharCols.TestCol(tmp.loc + new Vector2(0f, -30f), false, 0f))
                        {
                            tmp.loc.X = c.loc.X + 60f;
                        }
                    }
                }
                if (tmp != null)
                {
                    // The talkidle animation set here is what KillDialog later looks for to play
                    // talkidleout.
                    tmp.update.CheckDropTorch(p);
                    tmp.anim.SetAnimation("talkidle");
                }
            }

            // Activate NPC dialog
            int idx = DialogMgr.GetNPCDialogIdx(c);
            if (idx > -1)
            {
                // Node 0 is the fallback when no node carries the phase name.
                int nodeIdx = 0;

                int strangeTalk = -1;
                int apostateTalk = -1;
                int coopTalk = -1;
                int coopTalk2 = -1;
                string phase = "talk";

                // The NPC flag may contain a "talkphase <name>" line that replaces the default
                // "talk" start node.
                if (!String.IsNullOrEmpty(c.flag) && c.flag.Contains("talkphase "))
                {
                    phase = GetTalkPhase(c.flag);
                }

                // Each name is matched across all nodes; if two nodes share a name, the later one
                // wins.
                for (int i = 0; i < DialogMgr.dialogList[idx].nodeList.Length; ++i)
                {
                    if (DialogMgr.dialogList[idx].nodeList[i].name == "strange_talk")
                    {
                        strangeTalk = i;
                    }
                    if (DialogMgr.dialogList[idx].nodeList[i].name == "apostate_talk")
                    {
                        apostateTalk = i;
                    }
                    if (DialogMgr.dialogList[idx].nodeList[i].name == phase)
                    {
                        nodeIdx = i;
                    }
                    if (DialogMgr.dialogList[idx].nodeList[i].name == "cooptalk")
                    {
                        coopTalk = i;
                    }
                    if (DialogMgr.dialogList[idx].nodeList[i].name == "coop2talk")
                    {
                        coopTalk2 = i;
                    }
                }
                // The checks run in a fixed order and each later match overrides earlier ones:
                // phase, then strange, apostate, coop2talk and cooptalk. A creed level of 0 for
                // the current sanctuary's creed picks strange_talk. A level of -1 or less meets
                // both tests, so apostate_talk wins when the dialog has it.
                if (strangeTalk > -1) // strange creed holders
                {
                    int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(tmp);
                    if (sanctuaryIn > -1)
                    {
                        int creedIdx = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].creed;
                        if (p.creedLevel[creedIdx] <= 0)
                        {
                            nodeIdx = strangeTalk;
                        }
                    }
                }
                if (apostateTalk > -1) // apostate talk
                {
                    int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(tmp);
                    if (sanctuaryIn > -1)
                    {
                        int creedIdx = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn].creed;
                        if (p.creedLevel[creedIdx] <= -1)
                        {
                            nodeIdx = apostateTalk;
                        }
                    }
                }
                // The coop player gets coop2talk. The main player gets cooptalk only while a coop
                // player exists.
                if (p.ID == GameStateManager.coopPlayerIdx && coopTalk2 > -1)
                {
                    nodeIdx = coopTalk2;
                }
                if (GameStateManager.coopPlayerIdx > -1 && p.ID == GameStateManager.mainPlayerIdx && coopTalk > -1)
                {
                    nodeIdx = coopTalk;
                }

                DoDialog(idx, nodeIdx, p, npcIdx);
            }

        }
        
        /// <summary>
        /// An out-of-range dialog or node index returns quietly with no state changed. Callers pass
        /// GetNodeIdx results directly, so an unknown name lands here as -1.
        /// </summary>
        public static void DoDialog(int dialogIdx, int nodeIdx, Player p, int npcIdx)
        {
            if (dialogIdx < 0 || dialogIdx > DialogMgr.dialogList.Length - 1)
                return;
            NPCDialog ndlg = DialogMgr.dialogList[dialogIdx];
            if (nodeIdx < 0 || nodeIdx > ndlg.nodeList.Length - 1)
                return;

            DialogNode node = ndlg.nodeList[nodeIdx];

            // Each precheck pairs a main-player flag with a target node name. When a flag is set
            // and its target exists, the target becomes the current node and i = -1 restarts the
            // scan against the new node's own prechecks. Targets that are not found are skipped.
            for (int i = 0; i < node.precheckFlagStr.Length; ++i)
            {
                if (node.precheckFlagStr[i] != "" && PlayerMgr.GetMainPlayerFlag(node.precheckFlagStr[i]) == true)
                {
                    int gotoIdx = ndlg.GetNodeIdx(node.precheckFlagGoto[i]);
                    if (gotoIdx > -1)
                    {
                        nodeIdx = gotoIdx;
                        node = ndlg.nodeList[nodeIdx];
                        i = -1;
                    }
                }
            }

            // These stored indices are what FinishDialog, QuestionSelect and NPCStore's
            // returnlevel command work from.
            p.dialog.dialogCatIdx = dialogIdx;
            p.dialog.dialogCatNodeIdx = nodeIdx;

            // The post flag is set as soon as the node is entered, before any of its text is
            // shown.
            if (node.postSetFlagStr != "")
            {
                PlayerMgr.SetMainPlayerFlag(node.postSetFlagStr);
            }

            // Only one outcome is chosen, in order: text, options, store, end. A node with text
            // returns here. Its giveScript, postGoto, options and store are handled by
            // FinishDialog, which re-reads the recorded node.
            if (node.text[Game1.language].text != null)
            {
                p.dialog.talkieFrame = 0f;
                p.dialog.Activate(node.text[Game1.language].text, npcIdx);
                return;
            }

            if (node.option != null)
            {
                // The text path passes npcIdx through p.dialog.Activate. The option path stores it
                // directly, because GiveItem and NPCStore later read p.dialog.npcIdx.
                p.dialog.npcIdx = npcIdx;
                p.dialog.menuMgr.Activate(14);
                ((NPCQuestion)p.dialog.menuMgr.menuLevel[14]).Init(node.name, node.option, p);
                return;
            }

            if (node.storeScript != null)
            {
                NPCStore.DoStore(p, node.storeScript);
                return;
            }

            KillDialog(p);
        }

        /// <summary>
        /// Returns the second space-separated word of the first line containing "talkphase ".
        /// Example: "x\ntalkphase angry" gives "angry". If no such line exists, or splitting
        /// throws, the default "talk" is returned.
        /// </summary>
        static string GetTalkPhase(string flag)
        {
            try
            {
                string[] lines = flag.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
                for (int ii=0; ii<lines.Length; ++ii)
                {
                    if (lines[ii].Contains("talkphase "))
                    {
                        return lines[ii].Split(' ')[1];
                    }
                }
            }
            catch
            {
            }

            return "talk";
        }

        /// <summary>
        /// Handles the recorded node after its text: gives every item in giveScript first, then
        /// continues in order to postGoto, the option menu, the store script, or closing. Items are
        /// given even when postGoto chains to another node. The dialog index is used unchecked, so
        /// dialogCatIdx must hold a valid value set by DoDialog.
        /// </summary>
        static internal void FinishDialog(Player p)
        {
            PlayerDialog a = p.dialog;
            DialogMenuMgr b = p.dialog.menuMgr;
            NPCDialog c = DialogMgr.dialogList[a.dialogCatIdx];
            if (a.dialogCatNodeIdx > -1)
            {
                DialogNode node = c.nodeList[a.dialogCatNodeIdx];
                if (node.giveScript != null)
                {
                    for (int i = 0; i < node.giveScript.Length; ++i)
                    {
                        GiveItem(p, node.giveScript[i]);
                    }
                }
                if (node.postGoto != "")
                {
                    // The chained node keeps the NPC from p.dialog.npcIdx, so the same speaker
                    // continues.
                    int nodeIdx = c.GetNodeIdx(node.postGoto);
                    DoDialog(a.dialogCatIdx, nodeIdx, p, p.dialog.npcIdx);
                    return;
                }
                if (node.option != null)
                {
                    p.dialog.menuMgr.Activate(14);
                    ((NPCQuestion)p.dialog.menuMgr.menuLevel[14]).Init(node.name, node.option, p);
                    return;
                }
                if (node.storeScript != null)
                {
                    NPCStore.DoStore(p, node.storeScript);
                    return;
                }
                NPCDialogCatalog.KillDialog(p);
                return;
            }
            else
            {
                NPCDialogCatalog.KillDialog(p);
                return;
            }
        }
        
        /// <summary>
        /// Deactivates both the dialog and its menu, then plays the exit animation for a praying or
        /// talk-idle pose. While runeGetFrame is above 0 (GiveItem sets 8 for a rune), the exit
        /// animation is skipped so the branding animation is not cut off.
        /// </summary>
        static public void KillDialog(Player p)
        {
            PlayerDialog a = p.dialog;
            DialogMenuMgr b = p.dialog.menuMgr;
            b.active = false;
            a.active = false;
            PlayerMgr.CloseCoopPlayers(p);
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c != null)
            {
                if (c.anim.animName == "pray" && p.runeGetFrame <= 0f)
                {
                    c.anim.SetAnimation("prayout");
                }
                if (c.anim.animName == "talkidle" && p.runeGetFrame <= 0f)
                {
                    c.anim.SetAnimation("talkidleout");
                }
            }
        }

        /// <summary>
        /// item is the chosen option text. Options are matched on text[0] whatever the current
        /// language. Plain options need an exact match. Options containing '|' are item offers:
        /// they match on the part before '|', and they count only if one unit of the LootDef shown
        /// for that menu entry can be taken from the inventory.
        /// </summary>
        static internal void QuestionSelect(Player p, string item)
        {
            PlayerDialog dta = p.dialog;
            DialogMenuMgr dtam = p.dialog.menuMgr;
            
            NPCDialog ndlg = DialogMgr.dialogList[dta.dialogCatIdx];
            DialogNode nd = ndlg.nodeList[dta.dialogCatNodeIdx];

            string[] searchItem = null;
            if (item.Contains('|'))
            {
                searchItem = item.Split('|');
            }

            for (int i = 0; i < nd.option.Length; ++i)
            {
                bool found = false;
                if (nd.option[i].text[0].Contains('|'))
                {
                    string[] itemSearch = nd.option[i].text[0].Split('|');
                    if (searchItem != null)
                    {
                        if (itemSearch[0] == searchItem[0])
                        {
                            LootEdit.LootDef lDef = dta.menuMgr.menuLevel[14].item[i].lDef;
                            if (lDef != null)
                            {
                                // Only the first inventory slot whose loot name matches decides. A
                                // positive count is reduced by one, and the slot is cleared when
                                // the count reaches 0. A count of 0 stops the search and leaves
                                // the option unmatched.
                                for (int j = 0; j < p.playerInv.inventory.Length; ++j)
                                {
                                    if (p.playerInv.inventory[j] != null &&
                                        LootEdit.loot.LootCatalog.category[p.playerInv.inventory[j].category].loot[p.playerInv.inventory[j].catalogIdx].name == lDef.name)
                                    {
                                        if (p.playerInv.inventory[j].count > 0)
                                        {
                                            found = true;
                                            p.playerInv.inventory[j].count--;
                                            if (p.playerInv.inventory[j].count <= 0)
                                            {
                                                p.playerInv.inventory[j] = null;
                                            }
                                            break;
                                        }
                                        else
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (nd.option[i].text[0] == item)
                    {
                        found = true;
                    }
                }
                if (found == true)
                {
                    // The coop player follows coopAction when one is set; everyone else follows
                    // action. Only the node index is stored here, and the menu transition with
                    // value 100 follows.
                    int nodeIdx = ndlg.GetNodeIdx(nd.option[i].action);
                    if (p.ID == GameStateManager.coopPlayerIdx && nd.option[i].coopAction != "")
                    {
                        nodeIdx = ndlg.GetNodeIdx(nd.option[i].coopAction);
                    }
                    dta.dialogCatNodeIdx = nodeIdx;
                    dtam.DoSpecialTrans(100);
                }
            }
        }

        /// <summary>
        /// Zeroes every creed level, including negative ones, then sets the given creed to 1. The
        /// player therefore holds one creed at level 1 afterwards.
        /// </summary>
        static void SetPlayerCreed(Player p, int creed)
        {
            for (int i = 0; i < p.creedLevel.Length; ++i)
            {
                p.creedLevel[i] = 0;
            }
            p.creedLevel[creed] = 1;
            Sanctuary.SetCreedAchievement(creed, p);
        }
        
        /// <summary>
        /// Icon items from icon_iron to icon_bones map in order to creeds 1 through 9 and replace
        /// the current creed. Every item, icon or not, is then built from its name and added to the
        /// inventory.
        /// </summary>
        static void GiveItem(Player p, string item)
        {
            switch (item)
            {
                case "icon_iron":
                    SetPlayerCreed(p, 1);
                    break;
                case "icon_cleric":
                    SetPlayerCreed(p, 2);
                    break;
                case "icon_three":
                    SetPlayerCreed(p, 3);
                    break;
                case "icon_wood":
                    SetPlayerCreed(p, 4);
                    break;
                case "icon_dark":
                    SetPlayerCreed(p, 5);
                    break;
                case "icon_splendor":
                    SetPlayerCreed(p, 6);
                    break;
                case "icon_fool":
                    SetPlayerCreed(p, 7);
                    break;
                case "icon_fire":
                    SetPlayerCreed(p, 8);
                    break;
                case "icon_bones":
                    SetPlayerCreed(p, 9);
                    break;
            }

            InvLoot loot = new InvLoot();
            loot.InitFromName(item);
            int slot = p.playerInv.Add(loot, true, 1);
            // The pickup list is created on first use, and its display timer starts at 3.
            if (p.pickup == null)
            {
                p.pickup = new List<Player.PlayerPickup>();
                p.pickupFrame = 3f;
            }

            // Category 3 loot of type 2 starts the rune branding scene. runeGetFrame 8 holds off
            // KillDialog's exit animations. The player faces the NPC's brandFire value and the NPC
            // faces the opposite way (1 - face). The NPC animation is chosen by npcStyle: 2
            // jester, 3 ledge, anything else nobles.
            if (loot.category == 3 && LootEdit.loot.LootCatalog.category[loot.category].loot[loot.catalogIdx].type == 2)
            {
                DialogMenuMgr dtam = p.dialog.menuMgr;
                Character npc = CharMgr.character[p.dialog.npcIdx];
                p.runeGetFrame = 8f;
                Character playerChar = CharMgr.GetPlayerCharacter(p);
                if (playerChar != null && npc != null)
                {
                    int npcIdx = npcs.NPCMgr.GetNPCIdx(MonsterEdit.monsters.MonsterCatalog.catalog[npc.monsterIdx]);
                    if (npcIdx > -1)
                    {
                        playerChar.face = npcs.NPCMgr.npc[npcIdx].brandFire;
                        npc.face = 1 - playerChar.face;
                    }
                    playerChar.anim.SetAnimation("branded");
                    switch (npc.npcStyle)
                    {
                        case 2:
                            npc.anim.SetAnimation("jesterbrand");
                            break;
                        case 3:
                            npc.anim.SetAnimation("ledgebrand");
                            break;
                        default:
                            npc.anim.SetAnimation("noblesbrand");
                            break;
                    }
                    npc.draw.consumableIdx = 0;
                }
                p.runeImgIdx = LootEdit.loot.LootCatalog.category[loot.category].loot[loot.catalogIdx].flags;
            }

            // Add returns the slot used, or a negative value when the item could not be stored. In
            // that case the item is dropped into the world 50 units above the player character
            // instead.
            if (slot > -1)
            {
                p.AddPickup(slot, loot.category, loot.catalogIdx, 1);
            }
            else
            {
                Character playerChar = CharMgr.GetPlayerCharacter(p);
                if (playerChar != null)
                {
                    ProjectTower.map.MapMgr.pickupMgr.Drop(new string[]{item}, playerChar.loc + new Vector2(0f, -50f), null);
                }
            }
        }
    }
}
