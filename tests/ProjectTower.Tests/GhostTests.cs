using System;
using System.IO;
using System.Linq;
using LootEdit.loot;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.gameservices.charSequence;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.sanctuary;
using ProjectTower.steam;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class GhostTests
    {
        /// <summary>
        /// Hands results back through Update, as the frame loop does, until the board step is done.
        /// </summary>
        static void Pump()
        {
            for (int i = 0; i < 10 && SteamServiceMgr.leaderState.state != 0; i++)
                SteamServiceMgr.Update(0);
            Assert.Equal(0, SteamServiceMgr.leaderState.state);
        }

        /// <summary>
        /// A new hero playing, with the refresh thread held between its steps so that only the
        /// test's board steps run.
        /// </summary>
        static Character Playing()
        {
            Character c = TestGame.NewHeroPlaying();
            SteamServiceMgr.stalled = true;
            Pump();
            return c;
        }

        static void Done()
        {
            DebugMgr.jumpSeqMode = false;
            Pump();
            SteamServiceMgr.stalled = false;
            TestGame.EndPlay();
        }

        /// <summary>
        /// The hero (not character 0: the map's NPC comes first) records as it plays; its death
        /// sends its ghost, placed where it stood, to the area's SEQ_ board.
        /// </summary>
        [Fact]
        public void HerosDeathWritesItsGhost()
        {
            Character c = Playing();
            try
            {
                Assert.NotEqual(0, c.ID);
                for (int i = 0; i < 300; i++)
                    TestGame.Frame();
                string at = SteamServiceMgr.userAccountID + " ";
                string loc = (int)c.loc.X + "," + (int)c.loc.Y + ",";
                string area = "steamlocal/SEQ_" + SteamServiceMgr.GetLeaderboardAreaNameNotRandom() + "_";
                foreach (int b in new[] { 0, 1 })
                    if (File.Exists(area + b + ".board"))
                        File.WriteAllLines(area + b + ".board", File.ReadAllLines(area + b + ".board").Where(l => !l.StartsWith(at)));
                c.hp = 0;
                c.dyingFrame = 1f;
                for (int i = 0; i < 70; i++)
                    TestGame.Frame();
                Pump();
                Assert.Contains(new[] { 0, 1 }, b => File.Exists(area + b + ".board")
                    && File.ReadAllLines(area + b + ".board").Any(l => l.StartsWith(at) && l.Split(' ')[2].StartsWith(loc)));
            }
            finally
            {
                Done();
            }
        }

        /// <summary>
        /// In the debug jump mode a jump packs the recording into the board slot and replays it
        /// at once; the equipment read back from its 8 ints is the hero's worn gear.
        /// </summary>
        [Fact]
        public void WornGearFitsTheGhostsSlot()
        {
            Character c = Playing();
            try
            {
                c.equipment.helm.SetAndAddToInventory(2, LootCatalog.category[2].loot[0].name, c, false);
                c.equipment.hair = 2;
                DebugMgr.jumpSeqMode = true;
                for (int i = 0; i < 10; i++)
                    TestGame.Frame();
                TestGame.Frame(Keys.Space);
                Assert.Contains(CharSequenceMgr.charSequence, s => s.charRecordIdx == c.ID && s.phase == CharSequence.PHASE_PLAYING);

                CharEquipment e = new CharEquipment(null);
                e.InitFromString(SteamDataConversion.IntArrayToString(SteamServiceMgr.sequenceBuffer, 2, CharSequence.EQUIP_LEN));
                Assert.Equal(c.equipment.active, e.active);
                Assert.Equal(c.equipment.helm.catalogIdx, e.helm.catalogIdx);
                Assert.Equal(c.equipment.armor.catalogIdx, e.armor.catalogIdx);
                Assert.Equal(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx, e.loadout[e.loadoutIdx, 0].catalogIdx);
                Assert.Equal(c.equipment.loadout[c.equipment.loadoutIdx, 1].category, e.loadout[e.loadoutIdx, 1].category);
                Assert.Equal(2, e.hair);
                Assert.Equal(c.equipment.skinClass, e.skinClass);
            }
            finally
            {
                Done();
            }
        }

        /// <summary>
        /// A claimed sanctuary goes to the SANCTUARY board; the same entry from another user,
        /// read back, brings that user's hero into the sanctuary as a pilgrim in its gear. He comes
        /// at its left or right point: for every placed sanctuary both stand on its idol's floor.
        /// </summary>
        [Fact]
        public void AnotherUsersClaimBringsAPilgrim()
        {
            Character c = Playing();
            Player p = PlayerMgr.GetMainPlayer();
            string board = "steamlocal/SANCTUARY.board";
            string other = (SteamServiceMgr.userAccountID + 1 + (ulong)(DateTime.UtcNow.Ticks % 100000)).ToString();
            try
            {
                int sanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                Assert.True(sanct > -1);
                Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanct];
                if (File.Exists(board))
                    File.WriteAllLines(board, File.ReadAllLines(board).Where(l => !l.StartsWith(SteamServiceMgr.userAccountID + " ")));
                p.creedLevel[1] = 1;
                s.Claim(1, p);
                p.sanctuaryCreed[sanct] = s.creed;
                Pump();

                string mine = File.ReadAllLines(board).First(l => l.StartsWith(SteamServiceMgr.userAccountID + " "));
                File.AppendAllText(board, other + mine.Substring(mine.IndexOf(' ')) + "\n");
                ScrollManager.scroll = s.loc;
                SteamServiceMgr.GetLeaderboard("SANCTUARY", 15);
                Pump();

                Character pilgrim = CharMgr.character.FirstOrDefault(ch => ch.exists && ch.playerIdx < 0 && ch.sanctuaryIdx == sanct
                    && MonsterCatalog.catalog[ch.monsterIdx].name == "hero" && ch.charAI.job == CharAI.JOB_SANCTUARY_SPOT);
                Assert.NotNull(pilgrim);
                Assert.Equal(c.equipment.armor.catalogIdx, pilgrim.equipment.armor.catalogIdx);
                Assert.Equal(c.equipment.loadout[c.equipment.loadoutIdx, 0].catalogIdx, pilgrim.equipment.loadout[pilgrim.equipment.loadoutIdx, 0].catalogIdx);
                Assert.Contains(pilgrim.loc.X, new[] { s.left * 64f, s.right * 64f + 64f });
                pilgrim.exists = false;
                foreach (Sanctuary t in MapMgr.sanctuaryMgr.sanctuaries.Where(u => u.placed))
                    foreach (float x in new[] { t.left * 64f, t.right * 64f + 64f })
                    {
                        float y = CharCols.GetGround(new Vector2(x, t.bottom * 32f - 64f));
                        Assert.True(x >= 0 && x < MapMgr.map.xUnits * 64 && y == CharCols.GetGround(t.loc), "sanctuary " + t.ID + " at " + t.loc + ": pilgrim at " + x + "," + y);
                    }
            }
            finally
            {
                if (File.Exists(board))
                    File.WriteAllLines(board, File.ReadAllLines(board).Where(l => !l.StartsWith(other + " ")));
                Done();
            }
        }
    }
}
