using System;
using System.IO;
using System.Linq;
using DialogEdit.dialog;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.player.dialog.levels;
using ProjectTower.sanctuary;
using ProjectTower.steam;
using Xunit;

namespace ProjectTower.Tests
{
    /// <summary>
    /// Tests in the "Game" collection run one at a time, because they share the static game, map,
    /// player and Steam state.
    /// </summary>
    [Collection("Game")]
    public class CreedTests
    {
        static void Pump()
        {
            // Runs at most 10 Update ticks. A request that is still pending after that fails the
            // assert, so it cannot spill into the next step or test.
            for (int i = 0; i < 10 && SteamServiceMgr.leaderState.state != 0; i++)
                SteamServiceMgr.Update(0);
            Assert.Equal(0, SteamServiceMgr.leaderState.state);
        }

        /// <summary>
        /// A hero sworn at the home sanctuary takes the creed icon from the map's chest, puts it on
        /// the belt and uses it at the idol of the map's unclaimed sanctuary: the icon animation
        /// claims that sanctuary for the hero's creed and writes the claim to the SANCTUARY board.
        /// </summary>
        [Fact]
        public void SwornHeroClaimsTheUnclaimedSanctuaryWithTheIcon()
        {
            Character c = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            SteamServiceMgr.stalled = true;
            string board = "steamlocal/SANCTUARY.board";
            // The trailing space keeps this account's prefix from matching a longer account ID
            // that starts with the same digits.
            string mine = SteamServiceMgr.userAccountID + " ";
            try
            {
                Pump();
                int creed = MapMgr.sanctuaryMgr.sanctuaries[MapMgr.sanctuaryMgr.GetSanctuaryIn(c)].creed;
                // A creed level of 1 counts as sworn to the home creed.
                p.creedLevel[creed] = 1;
                // "Unclaimed" means creed 0; shrines and unplaced sanctuaries are left out.
                Sanctuary s = Array.Find(MapMgr.sanctuaryMgr.sanctuaries, x => x.placed && !x.shrine && x.creed == 0);
                Assert.NotNull(s);
                c.loc.X = s.loc.X - 60f;
                // The camera follows the hero before reserveEntities.Update, so the update runs at
                // the new position where the chest is looked for.
                p.camMgr.scroll = c.loc;
                MapMgr.reserveEntities.Update();
                Character chest = Array.Find(CharMgr.character, ch => ch.exists && ch.drops != null && ch.drops.Contains("icon_three"));
                Assert.NotNull(chest);
                Assert.True(s.Contains(chest.loc));
                // This removes any earlier line for this account, so the First() below can only
                // match the claim written by this run.
                if (File.Exists(board))
                    File.WriteAllLines(board, File.ReadAllLines(board).Where(l => !l.StartsWith(mine)));

                c.equipment.consumable[0].SetAndAddToInventory(4, "icon_three", c, false);
                c.equipment.selConsumable = 0;
                // F alternates with an empty frame, so each press is a fresh key-down. The loop
                // stops as soon as the sanctuary is claimed or after 200 frames.
                for (int i = 0; i < 200 && s.creed == 0; i++)
                    TestGame.Frame(i % 2 == 0 ? new[] { Keys.F } : new Keys[0]);
                Assert.Equal(creed, s.creed);
                Assert.Equal(creed, p.sanctuaryCreed[s.ID]);
                // The board write has to finish before the file is read.
                Pump();
                string entry = File.ReadAllLines(board).First(l => l.StartsWith(mine));
                // The third space-separated field of the entry must start with "ID,creed,".
                Assert.StartsWith(s.ID + "," + creed + ",", entry.Split(' ')[2]);
            }
            finally
            {
                // This clears pending requests and resets the stall even when an assert failed, so
                // the next test in the collection starts clean.
                Pump();
                SteamServiceMgr.stalled = false;
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A hero sworn at the home sanctuary swears the oath at the idol of the map's sanctuary of
        /// a second creed: the home creed falls to -1. The wise woman's forgiveness then takes her
        /// price and lifts it.
        /// </summary>
        [Fact]
        public void OathOfASecondCreedIsForgivenForHerPrice()
        {
            Character c = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            try
            {
                int home = MapMgr.sanctuaryMgr.sanctuaries[MapMgr.sanctuaryMgr.GetSanctuaryIn(c)].creed;
                p.creedLevel[home] = 1;
                Sanctuary s = Array.Find(MapMgr.sanctuaryMgr.sanctuaries, x => x.placed && !x.shrine && x.creed > 0 && x.creed != home);
                Assert.NotNull(s);
                c.loc.X = s.loc.X + 60f;
                for (int i = 0; i < 200 && !p.dialog.active; i++)
                    TestGame.Frame(i % 2 == 0 ? new[] { Keys.C } : new Keys[0]);
                // These extra frames let the dialog settle on its icon level before the assert.
                for (int i = 0; i < 30; i++)
                    TestGame.Frame();
                Assert.Equal(DialogMenuMgr.LEVEL_ICON_MAIN, p.dialog.menuMgr.curLev);
                p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ICON_MAIN].Select(p);
                JoinCreedYouSure oath = (JoinCreedYouSure)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_JOIN_CREED_YOU_SURE];
                // Choice 0 is the one that swears the oath, as the asserts that follow show.
                oath.selected = 0;
                oath.Select(p);
                Assert.Equal(-1, p.creedLevel[home]);
                Assert.Equal(1, p.creedLevel[s.creed]);
                // The oath dialog is closed before the wise woman's dialog is opened on the same
                // player.
                NPCDialogCatalog.KillDialog(p);

                // The dialog list can hold null slots.
                int wisewoman = Array.FindIndex(DialogMgr.dialogList, d => d != null && d.name == "wisewoman");
                NPCDialogCatalog.DoDialog(wisewoman, DialogMgr.dialogList[wisewoman].GetNodeIdx("forgive"), p, -1);
                ForgiveSin forgive = (ForgiveSin)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_FORGIVE_SIN];
                Assert.Equal(DialogMenuMgr.LEVEL_FORGIVE_SIN, p.dialog.menuMgr.transLevel);
                // Starting from 1000 salt, the price must leave exactly 0.
                p.salt = 1000;
                forgive.selected = 0;
                forgive.Select(p);
                Assert.Equal(0, p.salt);
                Assert.Equal(0, p.creedLevel[home]);
            }
            finally
            {
                // Closing the dialog here keeps it from staying open into the next test when an
                // assert fails.
                NPCDialogCatalog.KillDialog(p);
                TestGame.EndPlay();
            }
        }
    }
}
