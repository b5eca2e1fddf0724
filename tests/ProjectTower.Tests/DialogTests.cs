using System;
using System.IO;
using DialogEdit;
using DialogEdit.dialog;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.npcs;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.player.dialog.levels;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class DialogTests
    {
        /// <summary>
        /// Reads the shipped dialog file as the start does: the loot catalog first (give scripts
        /// are looked up in it), then the dialog file.
        /// </summary>
        static void ReadShipped()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            LootCatalog.Init();
            LootCatalog.ReadLoot("/enhanced/loot");
            using (BinaryReader reader = new BinaryReader(File.Open("dialog/data/enhanced/dialog.zdx", FileMode.Open, FileAccess.Read)))
                DialogMgr.Read(reader, false);
        }

        /// <summary>
        /// Starts the game the way the program does and lets it load; the player is the one the
        /// title's "press start" makes the main player, with no co-op player.
        /// </summary>
        static Player StartedPlayer()
        {
            TestGame.Start();
            GameStateManager.coopPlayerIdx = -1;
            return PlayerMgr.GetMainPlayer();
        }

        /// <summary>
        /// A new game started from the title, as character creation's "venture forth" does: NPCs
        /// are talked to in the world.
        /// </summary>
        static Player InGamePlayer()
        {
            Player p = StartedPlayer();
            NewGameManager.NewGame(p);
            return p;
        }

        static int Count(Player p, string name)
        {
            int n = 0;
            foreach (InvLoot l in p.playerInv.inventory)
                if (l != null && l.name == name)
                    n += l.count;
            return n;
        }

        static int DialogIdx(string name)
        {
            int idx = Array.FindIndex(DialogMgr.dialogList, d => d.name == name);
            Assert.True(idx > -1, "no dialog " + name);
            return idx;
        }

        /// <summary>
        /// The loading screen's words come from the shipped strings, and a language with no text
        /// of its own gets the English text.
        /// </summary>
        [Fact]
        public void ShippedStringsLoadAndOtherLanguagesFallBackToEnglish()
        {
            ReadShipped();
            Assert.True(DialogMgr.locStringsLoaded);
            string english = LocStrings.GetLocStr(335);
            Assert.NotEqual("", english);
            Assert.NotEqual("", LocStrings.GetLocStr(1038));
            try
            {
                Game1.language = 3;
                Assert.Equal(english, LocStrings.GetLocStr(335));
                Assert.Equal(english, LocStrings.GetLocString(335).ToString());
                Assert.Equal(english, DialogMgr.GetEnglishLocStr(335));
            }
            finally
            {
                Game1.language = 0;
            }
        }

        /// <summary>
        /// Talking to the NPC the shipped map places (added as the map's reserve adds it): it
        /// says its pages, then offers its options; picking "Buy" leads (as the menu's return to
        /// the dialog does) to the node whose store script opens the store, and the store's way
        /// back is the option menu.
        /// </summary>
        [Fact]
        public void NPCAnswersThenOpensItsStore()
        {
            Player p = InGamePlayer();
            int c = CharMgr.AddCharacter("oldman", new Vector2(700, 14848), 0, -1, 1);
            CharMgr.character[c].npcIdx = NPCMgr.GetNPCIdx(MonsterCatalog.catalog[CharMgr.character[c].monsterIdx]);
            Assert.Equal(NPCMgr.NPC_OLDMAN, CharMgr.character[c].npcIdx);

            NPCDialogCatalog.Activate(p, c);
            Assert.True(p.dialog.active);
            NPCDialog npc = DialogMgr.dialogList[p.dialog.dialogCatIdx];
            Assert.Equal("oldman", npc.name);
            Assert.Equal(npc.GetNodeIdx("talk"), p.dialog.dialogCatNodeIdx);
            Assert.False(p.dialog.menuMgr.active);

            NPCDialogCatalog.FinishDialog(p);
            Assert.True(p.dialog.menuMgr.active);
            Assert.Equal(DialogMenuMgr.LEVEL_NPC_QUESTION, p.dialog.menuMgr.curLev);
            Assert.Equal("Buy", p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_NPC_QUESTION].item[0].str[0].ToString());

            // The question menu takes a choice once its fade-in has run.
            Game1.frameTime = 0.5f;
            p.dialog.menuMgr.Update();
            p.dialog.menuMgr.Update();
            Assert.Equal(DialogMenuMgr.TRANS_NONE, p.dialog.menuMgr.transMode);
            NPCDialogCatalog.QuestionSelect(p, "Buy");
            Assert.Equal(npc.GetNodeIdx("buy"), p.dialog.dialogCatNodeIdx);
            Assert.Equal(DialogMenuMgr.SPECIAL_RETURN_TO_DIALOG, p.dialog.menuMgr.transSpecial);

            // What the menu does once its fade-out ends (SPECIAL_RETURN_TO_DIALOG).
            NPCDialogCatalog.DoDialog(p.dialog.dialogCatIdx, p.dialog.dialogCatNodeIdx, p, c);
            Assert.Equal(DialogMenuMgr.LEVEL_STORE, p.dialog.menuMgr.transLevel);
            Assert.Equal(npc.GetNodeIdx("menu"), p.dialog.dialogCatNodeIdx);
            CharMgr.character[c].exists = false;
        }

        /// <summary>
        /// Picks the named row of the store in the first category that lists it and presses
        /// accept there, which opens the buy/sell confirmation.
        /// </summary>
        static void Pick(Player p, Storefront store, string name)
        {
            store.selCategory = -1;
            do
            {
                store.selCategory++;
                store.SetLootFromCategory(p);
            } while ((store.selItem = Array.FindIndex(store.lootDef, l => l.name == name)) < 0);
            p.keyAccept = true;
            store.SelectedUpdate(p);
            p.keyAccept = false;
        }

        /// <summary>
        /// Oldman's store as its menus run it: a new hero sells the torch every hero starts with
        /// for a tenth of its value (the first store opened is the sell store), then buys his
        /// cheapest ware with that gold; a consumable asks for its count before the second yes.
        /// </summary>
        [Fact]
        public void NewHeroSellsToOldmanThenBuysWithThatGold()
        {
            Player p = InGamePlayer();
            NPCDialog npc = DialogMgr.dialogList[p.dialog.dialogCatIdx = DialogIdx("oldman")];
            Storefront store = (Storefront)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_STORE];
            BuyYouSure sure = (BuyYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_BUY_YOU_SURE];
            float frameTime = Game1.frameTime;
            try
            {
                Assert.Equal(0, p.gold);
                NPCStore.DoStore(p, npc.nodeList[npc.GetNodeIdx("sell")].storeScript);
                Pick(p, store, "torch");
                sure.selected = 0;
                sure.Select(p);
                Assert.Equal(25, p.gold);
                Assert.Equal(0, Count(p, "torch"));

                NPCStore.DoStore(p, npc.nodeList[npc.GetNodeIdx("buy")].storeScript);
                int daggers = Count(p, "throw_p_dagger");
                Pick(p, store, "throw_p_dagger");
                Game1.frameTime = 0.5f;
                sure.Select(p);
                sure.SelectedUpdate(p);
                sure.SelectedUpdate(p);
                sure.Select(p);
                Assert.Equal(20, p.gold);
                Assert.Equal(daggers + 1, Count(p, "throw_p_dagger"));
            }
            finally
            {
                Game1.frameTime = frameTime;
            }
        }

        /// <summary>
        /// The giver hands over its item when its pages end, and once its flag is set the same
        /// talk goes to its follow-up node; "end" closes the dialog.
        /// </summary>
        [Fact]
        public void GiverGivesOnceThenSaysItsFollowUp()
        {
            Player p = InGamePlayer();
            int idx = DialogIdx("wisewoman");
            NPCDialog giver = DialogMgr.dialogList[idx];
            int talk = giver.GetNodeIdx("talk");

            int before = Count(p, "salt1");
            NPCDialogCatalog.DoDialog(idx, talk, p, -1);
            Assert.Equal(talk, p.dialog.dialogCatNodeIdx);
            NPCDialogCatalog.FinishDialog(p);
            Assert.Equal(before + 1, Count(p, "salt1"));
            Assert.False(p.dialog.active);

            NPCDialogCatalog.DoDialog(idx, talk, p, -1);
            Assert.Equal(giver.GetNodeIdx("talk2"), p.dialog.dialogCatNodeIdx);
            Assert.True(p.dialog.active);

            NPCDialogCatalog.DoDialog(idx, giver.GetNodeIdx("end"), p, -1);
            Assert.False(p.dialog.active);
        }
    }
}
