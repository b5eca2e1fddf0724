using System;
using DialogEdit.dialog;
using Microsoft.Xna.Framework.Input;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.player.dialog.levels;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class NpcServiceTests
    {
        /// <summary>
        /// A new hero walks up to the woodcutter the shipped map places in the home sanctuary (he
        /// waits in the map's reserve until the camera nears) and presses use: he talks, and his
        /// "Work" choice opens the work menu with the sanctuary's first work item, which it lists
        /// only for a hero standing in the sanctuary.
        /// </summary>
        [Fact]
        public void NewHeroTalksToWoodcutterForSanctuaryWork()
        {
            Character hero = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            float frameTime = Game1.frameTime;
            try
            {
                hero.loc.X = 3760f;
                hero.GetPlayer().camMgr.scroll = hero.loc;
                ProjectTower.map.MapMgr.reserveEntities.Update();
                Character choppy = Array.Find(CharMgr.character, ch => ch.exists && MonsterCatalog.catalog[ch.monsterIdx].name == "choppy");
                Assert.NotNull(choppy);
                for (int i = 0; i < 200 && !p.dialog.active; i++)
                    TestGame.Frame(i % 2 == 0 ? new[] { Keys.D, Keys.C } : new[] { Keys.D });
                Assert.True(p.dialog.active);
                NPCDialog npc = DialogMgr.dialogList[p.dialog.dialogCatIdx];
                Assert.Equal("choppy", npc.name);

                TestGame.Frame();
                NPCDialogCatalog.FinishDialog(p);
                Game1.frameTime = 0.5f;
                p.dialog.menuMgr.Update();
                p.dialog.menuMgr.Update();
                NPCDialogCatalog.QuestionSelect(p, "Work");
                NPCDialogCatalog.DoDialog(p.dialog.dialogCatIdx, p.dialog.dialogCatNodeIdx, p, choppy.ID);
                Assert.Equal(DialogMenuMgr.LEVEL_WORK, p.dialog.menuMgr.transLevel);
                WorkMenu work = (WorkMenu)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_WORK];
                Assert.Equal("red_spark", work.GetCost(p).name);
                Assert.Equal(1, work.GetCost(p).count);
            }
            finally
            {
                Game1.frameTime = frameTime;
                NPCDialogCatalog.KillDialog(p);
                TestGame.EndPlay();
            }
        }
    }
}
