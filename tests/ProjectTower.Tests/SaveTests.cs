using System;
using System.IO;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.menu;
using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.storage;
using SkillTreeEdit.skilltree;
using Xunit;

namespace ProjectTower.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, because they share the static game, storage and
    /// save list.
    /// </summary>
    [Collection("Game")]
    public class SaveTests
    {
        /// <summary>
        /// Starts the game the way the program does and lets it load; saves go to the documents
        /// folder of a scratch home. Returns a new player without a character.
        /// </summary>
        static Player NewPlayer()
        {
            string home = Path.Combine(Path.GetTempPath(), "savetests-home");
            // HOME is pointed at a scratch folder before the game starts, so saves land under its
            // Documents folder, which must already exist.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            TestGame.Start();
            Player p = new Player(0);
            p.charIdx = -1;
            return p;
        }

        /// <summary>
        /// Add returns -1 when the inventory has no room; the assert turns that into a clear
        /// failure.
        /// </summary>
        static int AddItem(Player p, string name, int count)
        {
            InvLoot loot = new InvLoot();
            loot.InitFromName(name);
            int idx = p.playerInv.Add(loot, false, count);
            Assert.True(idx > -1, "no room for " + name);
            return idx;
        }

        /// <summary>
        /// A character written by the save job and read back by Player.Read keeps its stats,
        /// equipment, inventory, sanctuaries and challenges.
        /// </summary>
        [Fact]
        public void SaveJobWritesACharacterThatReadsBackEqual()
        {
            Player p = NewPlayer();
            p.name = "Tester";
            p.salt = 1234;
            p.gold = 56;
            p.stats.level = 7;
            p.stats.classUnlocks[0] = 0;
            p.stats.classUnlocks[1] = 50;
            p.stats.treeUnlocks[1] = 1;
            // This recomputes stat and itemClass from the unlocks, so the derived arrays compared
            // after reading are filled in.
            p.stats.UpdateStats();
            int sword = AddItem(p, "sword", 1);
            int pearls = AddItem(p, "black_pearl", 3);
            // The second add stacks onto the first, so the slot at "pearls" holds 3 + 2 = 5.
            AddItem(p, "black_pearl", 2);
            p.playerInv.inventory[sword].upgrade = 2;
            p.sanctuaryCreed[0] = 3;
            p.sanctuaryPilgrim[0, 1] = 2;
            p.sanctuaryVisitCount[0] = 4;
            p.creedLevel[3] = 2;
            p.challenge.category[0].activeChallenge = 0;

            // The equipment is built without a character. Loadout 0,0 points at the sword by
            // inventory index and catalog index.
            CharEquipment eq = new CharEquipment(null);
            eq.loadout[0, 0].invIdx = sword;
            eq.loadout[0, 0].catalogIdx = p.playerInv.inventory[sword].catalogIdx;
            eq.loadout[0, 0].category = 0;
            eq.selConsumable = 2;

            // This slot differs from the one in the queued-save test, so the two files never
            // collide.
            const int slot = 9;
            // This fills saveName, which gives the file name for the slot.
            Game1.charSaveList.InitFields();
            // Process runs the write on this thread, so the file exists as soon as it returns.
            new StorageJob(StorageJob.JOB_WRITE_CHAR_SAVE, p.ID, slot, p, eq).Process();

            Player q = new Player(1);
            q.charIdx = -1;
            CharEquipment eq2 = new CharEquipment(null);
            string file = Path.Combine(StorageJob.OSSaveDir, CharSaveList.saveName[slot]);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                // The file opens with an Int32 that must be 29. Reading it first leaves the reader
                // at the player data that Read expects.
                Assert.Equal(29, reader.ReadInt32());
                q.Read(reader, eq2);
            }
            File.Delete(file);

            Assert.Equal("Tester", q.name);
            Assert.Equal(1234, q.salt);
            Assert.Equal(56, q.gold);
            Assert.Equal(7, q.stats.level);
            Assert.Equal(p.stats.classUnlocks, q.stats.classUnlocks);
            Assert.Equal(p.stats.treeUnlocks, q.stats.treeUnlocks);
            Assert.Equal(p.stats.stat, q.stats.stat);
            Assert.Equal(p.stats.itemClass, q.stats.itemClass);
            Assert.Equal(sword, eq2.loadout[0, 0].invIdx);
            Assert.Equal(eq.loadout[0, 0].catalogIdx, eq2.loadout[0, 0].catalogIdx);
            Assert.Equal(2, eq2.selConsumable);
            Assert.Equal("sword", q.playerInv.inventory[sword].name);
            Assert.Equal(2, q.playerInv.inventory[sword].upgrade);
            Assert.Equal(5, q.playerInv.inventory[pearls].count);
            Assert.Equal(5, q.playerInv.GetBlackPearlCount());
            Assert.Equal(3, q.sanctuaryCreed[0]);
            Assert.Equal(2, q.sanctuaryPilgrim[0, 1]);
            Assert.Equal(4, q.sanctuaryVisitCount[0]);
            Assert.Equal(2, q.creedLevel[3]);
            Assert.Equal(0, q.challenge.category[0].activeChallenge);
            // Only category 0 was set; an untouched category must read back as -1.
            Assert.Equal(-1, q.challenge.category[1].activeChallenge);
        }

        /// <summary>
        /// A save queued while an earlier job holds the storage lock for more than a second (a
        /// slow disk) is still written once that job lets go.
        /// </summary>
        [Fact]
        public void SaveJobQueuedBehindASlowJobIsStillWritten()
        {
            Player p = NewPlayer();
            p.name = "Tester";
            const int slot = 8;
            Game1.charSaveList.InitFields();
            string file = Path.Combine(StorageJob.OSSaveDir, CharSaveList.saveName[slot]);
            // A file left from an earlier run would let the wait below pass without a new write.
            File.Delete(file);

            // Holding jobSemaphore stands in for a job keeping the storage lock. The queue empties
            // while the lock is held, and the 1.5 s hold passes the one-second mark.
            lock (StorageJobMgr.jobSemaphore)
            {
                StorageJobMgr.AddJob(StorageJob.JOB_WRITE_CHAR_SAVE, p.ID, slot, p, new CharEquipment(null));
                while (StorageJobMgr.GetJobCount() > 0)
                    StorageJobMgr.Update(0f);
                System.Threading.Thread.Sleep(1500);
            }
            // This waits up to 100 × 100 ms = 10 s for the write after the lock is released.
            for (int i = 0; i < 100 && !File.Exists(file); i++)
                System.Threading.Thread.Sleep(100);

            Assert.True(File.Exists(file));
            File.Delete(file);
        }

        /// <summary>
        /// From a knight's class nodes a neighbouring node is bought with a black pearl through
        /// the skill tree's confirm level, raising its stat, then refunded with a gray pearl,
        /// which gives the black pearl back.
        /// </summary>
        [Fact]
        public void SkillTreeNodeIsUnlockedAndRefunded()
        {
            Player p = NewPlayer();
            p.stats.classUnlocks[0] = 0;
            p.stats.classUnlocks[1] = 50;
            p.stats.UpdateStats();
            AddItem(p, "black_pearl", 1);

            int node = -1;
            for (int n = 0; n < SkillTree.nodes.Length && node < 0; n++)
            {
                // Node types 17 to 22 raise one stat each; type 19, for example, raises stat[2].
                if (SkillTree.nodes[n].type >= 17 && SkillTree.nodes[n].type <= 22 && SkillTree.GetCanUnlock(SkillTree.nodes[n], p.stats, false))
                    node = n;
            }
            Assert.True(node > -1);
            // The last node must stay locked, so the search above does not rely on every node
            // being unlockable.
            Assert.False(SkillTree.GetCanUnlock(SkillTree.nodes[SkillTree.nodes.Length - 1], p.stats, false));
            int s = SkillTree.nodes[node].type - 17;
            int before = p.stats.stat[s];

            MenuSkillTree tree = (MenuSkillTree)p.dialog.menuMgr.menuLevel[6];
            // AcceptLevel is given only a type and a cost; the node it unlocks comes from the
            // tree's selItem.
            tree.Init(p);
            tree.selItem = node;
            AcceptLevel accept = (AcceptLevel)p.dialog.menuMgr.menuLevel[7];
            accept.Init(AcceptLevel.TYPE_BLACK_PEARL, SkillTree.nodes[node].cost);
            accept.selected = 0;
            accept.Select(p);
            Assert.Equal(1, p.stats.treeUnlocks[node]);
            Assert.Equal(0, p.playerInv.GetBlackPearlCount());
            Assert.Equal(before + SkillTree.nodes[node].value, p.stats.stat[s]);

            AddItem(p, "gray_pearl", 1);
            // The refund costs the same amount in gray pearls and gives the black pearl back.
            accept.Init(AcceptLevel.TYPE_GRAY_PEARL, SkillTree.nodes[node].cost);
            accept.selected = 0;
            accept.Select(p);
            Assert.Equal(0, p.stats.treeUnlocks[node]);
            Assert.Equal(0, p.playerInv.GetGrayPearlCount());
            Assert.Equal(1, p.playerInv.GetBlackPearlCount());
            Assert.Equal(before, p.stats.stat[s]);
        }
    }
}
