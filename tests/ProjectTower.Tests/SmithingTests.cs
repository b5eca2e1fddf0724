using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.player.dialog.levels;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class SmithingTests
    {
        /// <summary>
        /// A new hero opens the shore chest and, at the nomad, raises the starting weapon one level
        /// with one of its Red Sparks and its salt pouch; the next level, which takes two sparks
        /// and 200 salt, is refused.
        /// </summary>
        [Fact]
        public void ShoreChestSparkUpgradesStartingWeaponOnce()
        {
            Character hero = TestGame.NewHeroPlaying();
            Player p = hero.GetPlayer();
            try
            {
                OpenShoreChest(hero);
                p.salt = 100;   // the chest's salt pouch
                int weapon = hero.equipment.loadout[0, 0].invIdx;

                Upgrades upgrades = OpenService(p, "upgrade", weapon);
                Accept(p, upgrades);
                Accept(p, upgrades);
                Assert.Equal(DialogMenuMgr.LEVEL_ACCEPT_UPGRADE, p.dialog.menuMgr.transLevel);
                p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ACCEPT_UPGRADE].Select(p);
                Assert.Equal(1, p.playerInv.inventory[weapon].upgrade);
                Assert.Equal(1, Count(p, "red_spark"));

                upgrades = OpenService(p, "upgrade", weapon);
                Accept(p, upgrades);
                Accept(p, upgrades);
                Assert.Equal(DialogMenuMgr.LEVEL_UPGRADES, p.dialog.menuMgr.transLevel);
            }
            finally
            {
                NPCDialogCatalog.KillDialog(p);
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// With the shore chest's Red Spark and Amber Flame, the nomad transmutes a sword into the
        /// Dread Sword; a second sword is still offered (a spark is left) but refused, for the
        /// catalyst is spent.
        /// </summary>
        [Fact]
        public void ShoreChestTransmutesSwordOnce()
        {
            Character hero = TestGame.NewHeroPlaying();
            Player p = hero.GetPlayer();
            try
            {
                OpenShoreChest(hero);
                int first = AddSword(p), second = AddSword(p);

                Upgrades upgrades = OpenService(p, "transmute", first);
                Accept(p, upgrades);
                Assert.Contains(upgrades.transOutLoot, t => t.outLoot.name == "sword_dread");
                Accept(p, upgrades);
                Assert.Equal(DialogMenuMgr.LEVEL_ACCEPT_TRANSMUTATION, p.dialog.menuMgr.transLevel);
                p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ACCEPT_TRANSMUTATION].Select(p);
                Assert.Equal("sword_dread", p.playerInv.inventory[first].name);
                Assert.Equal(1, Count(p, "red_spark"));
                Assert.Equal(0, Count(p, "amber_flame"));

                upgrades = OpenService(p, "transmute", second);
                Accept(p, upgrades);
                Accept(p, upgrades);
                Assert.Equal(DialogMenuMgr.LEVEL_UPGRADES, p.dialog.menuMgr.transLevel);
            }
            finally
            {
                NPCDialogCatalog.KillDialog(p);
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// The hero stands by the shore chest, opens it from its front and picks up what it drops.
        /// </summary>
        static void OpenShoreChest(Character hero)
        {
            Player p = hero.GetPlayer();
            InvLoot amber = new InvLoot();
            amber.InitFromName("amber_flame");
            while (Count(p, "amber_flame") > 0)
                p.playerInv.UseMaterialDef(amber.category, amber.catalogIdx);   // a hero who chose other supplies
            TestGame.StandAtShoreChest(hero);
            for (int i = 0; i < 300 && Count(p, "red_spark") == 0; i++)
                TestGame.Frame(i % 20 == 0 ? new[] { Keys.C } : new Keys[0]);
            TestGame.Frame();   // use let go, or the menu reads it as cancel
            Assert.Equal(2, Count(p, "red_spark"));
            Assert.Equal(1, Count(p, "amber_flame"));
        }

        /// <summary>
        /// The nomad's service as his store script starts it, with the given slot chosen.
        /// </summary>
        static Upgrades OpenService(Player p, string service, int invIdx)
        {
            NPCStore.DoStore(p, new[] { service });
            Upgrades upgrades = (Upgrades)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_UPGRADES];
            upgrades.selItem = Array.IndexOf(upgrades.lootInvIdx, invIdx);
            Assert.True(upgrades.selItem > -1);
            return upgrades;
        }

        /// <summary>
        /// Accept, pressed once the menu's fade to its level is done.
        /// </summary>
        static void Accept(Player p, Upgrades upgrades)
        {
            float frameTime = Game1.frameTime;
            Game1.frameTime = 0.5f;
            for (int i = 0; i < 3; i++)
                p.dialog.menuMgr.Update();
            Game1.frameTime = frameTime;
            p.keyAccept = true;
            upgrades.SelectedUpdate(p);
            p.keyAccept = false;
        }

        static int AddSword(Player p)
        {
            InvLoot sword = new InvLoot();
            sword.InitFromName("sword");
            return p.playerInv.Add(sword, false, 1);
        }

        static int Count(Player p, string name)
        {
            int count = 0;
            foreach (InvLoot inv in p.playerInv.inventory)
                if (inv != null && inv.name == name)
                    count += inv.count;
            return count;
        }
    }
}
