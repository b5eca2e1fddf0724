using System;
using System.IO;
using DialogEdit.dialog;
using LootEdit;
using LootEdit.loot;
using MonsterEdit.monsters;
using ProjectTower.character.def;
using ProjectTower.player;
using ProjectTower.player.debug;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class CatalogTests
    {
        /// <summary>
        /// Loads the shipped catalogs the way the start does.
        /// </summary>
        static void ReadShipped()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            LootCatalog.Init();
            LootCatalog.ReadLoot("/enhanced/loot");
            MonsterCatalog.Init();
        }

        static InvLoot Find(string name)
        {
            InvLoot inv = new InvLoot();
            inv.InitFromName(name.Split('/')[0]);
            Assert.True(inv.catalogIdx > -1, "no loot " + name);
            return inv;
        }

        [Fact]
        public void ShippedCatalogsLookUpByNameAndIndex()
        {
            ReadShipped();

            InvLoot sword = Find("sword");
            Assert.Equal(LootCatalog.CATEGORY_WEAPON, sword.category);
            LootDef def = LootCatalog.category[sword.category].loot[sword.catalogIdx];
            Assert.Equal("sword", def.name);
            Assert.Equal(WeaponInv.TYPE_SWORD, def.type);
            Assert.Equal("Sword", sword.GetName().ToString());
            Assert.Equal("smallclothes_armor", LootCatalog.category[LootCatalog.CATEGORY_ARMOR].loot[LootCatalog.smallclothesArmorIdx].name);
            Assert.Equal("smallclothes_boots", LootCatalog.category[LootCatalog.CATEGORY_ARMOR].loot[LootCatalog.smallclothesBootsIdx].name);

            int idx = MonsterCatalog.GetIdxFromString("soldier");
            Assert.Equal("soldier", MonsterCatalog.GetStringFromIdx(idx));
            Assert.Equal(CharDefMgr.DEF_SOLDIER, MonsterCatalog.catalog[idx].defIdx);
            Assert.Equal(-1, MonsterCatalog.GetIdxFromString("no_such_monster"));
            Assert.Same(MonsterCatalog.enhanced, MonsterCatalog.catalog);
            Assert.NotSame(MonsterCatalog.classic, MonsterCatalog.enhanced);
        }

        /// <summary>
        /// Every monster the debug spawn list offers is in the catalog, on a character definition
        /// CharDefMgr loads.
        /// </summary>
        [Fact]
        public void EverySpawnableMonsterIsInTheCatalog()
        {
            ReadShipped();
            foreach (var name in new Spawnemy().item)
            {
                int idx = MonsterCatalog.GetIdxFromString(name.ToString());
                Assert.True(idx > -1, "no monster " + name);
                Assert.InRange(MonsterCatalog.catalog[idx].defIdx, 0, CharDefMgr.TOTAL_DEFS - 1);
            }
            Assert.True(MonsterCatalog.GetIdxFromString("hero") > -1);
        }

        /// <summary>
        /// Every item a starting class equips is in the category its slot is filled from, armor
        /// pieces with the type of their slot.
        /// </summary>
        [Fact]
        public void StartingClassItemsAreInTheirSlotsCategories()
        {
            ReadShipped();
            using (BinaryReader reader = new BinaryReader(File.Open("dialog/data/enhanced/dialog.zdx", FileMode.Open, FileAccess.Read)))
                DialogMgr.Read(reader, false);
            ClassCatalog.Init();

            foreach (ClassCatalog.PortableClass pc in ClassCatalog.startingClass)
            {
                string[] armor = { pc.helm, pc.armor, pc.gloves, pc.boots };
                for (int t = 0; t < armor.Length; t++)
                {
                    if (armor[t] == "") continue;
                    InvLoot a = Find(armor[t]);
                    Assert.Equal(LootCatalog.CATEGORY_ARMOR, a.category);
                    Assert.Equal(t, LootCatalog.category[a.category].loot[a.catalogIdx].type);
                }
                for (int l = 0; l < 2; l++)
                {
                    if (pc.loadout[l, 0] != "") Assert.Equal(LootCatalog.CATEGORY_WEAPON, Find(pc.loadout[l, 0]).category);
                    if (pc.loadout[l, 1] != "") Find(pc.loadout[l, 1]);
                    if (pc.loadout[l, 2] != "") Find(pc.loadout[l, 2]);
                }
                foreach (string s in pc.consumable) if (s != "") Assert.Equal(LootCatalog.Consumable, Find(s).category);
                foreach (string s in pc.incantation) if (s != "") Assert.Equal((int)LootCategories.Incantations, Find(s).category);
                foreach (string s in pc.ring) if (s != "") Assert.Equal(3, Find(s).category);
            }
        }

        /// <summary>
        /// The upgrade menu finds the material for every level an item can still be raised from.
        /// </summary>
        [Fact]
        public void EveryUpgradeLevelHasAMaterial()
        {
            ReadShipped();
            for (int c = 0; c <= LootCatalog.CATEGORY_ARMOR; c++)
            {
                foreach (LootDef def in LootCatalog.category[c].loot)
                {
                    InvLoot inv = Find(def.name);
                    for (int level = 0; level < inv.GetUpgradeMax(); level++)
                    {
                        int mat = def.GetUpgradeMaterial();
                        int flags = def.GetUpgradeMaterialLevel(level);
                        Assert.Contains(LootCatalog.category[LootCatalog.CATEGORY_MATERIAL].loot, m => m.type == mat && m.flags == flags);
                    }
                }
            }
        }

        /// <summary>
        /// A shop's category tabs are the categories of its stock, once each and in order; keys
        /// are never offered for sale.
        /// </summary>
        [Fact]
        public void ShopCategoriesFollowTheStock()
        {
            ReadShipped();
            Assert.Equal(new[] { 0, 1, 4 }, LootCatalog.GetCategories(new[] { "red_flask", "sword", "shield_wood", "sword" }));
            InvLoot key = Find("bloody_writ");
            Assert.False(LootCatalog.CanSell(LootCatalog.category[key.category].loot[key.catalogIdx]));
            Assert.True(LootCatalog.CanSell(LootCatalog.category[0].loot[Find("sword").catalogIdx]));
        }

        /// <summary>
        /// Every weapon, shield and armor piece names a texture sheet the start loaded: the
        /// character drawing indexes Textures.tex with it.
        /// </summary>
        [Fact]
        public void EveryWornItemHasItsTextureSheet()
        {
            TestGame.Start();
            for (int c = 0; c <= LootCatalog.CATEGORY_ARMOR; c++)
            {
                foreach (LootDef def in LootCatalog.category[c].loot)
                {
                    Assert.True(def.texIdx > -1, "no sheet for " + def.name);
                    Assert.True(def.texIdx2 > -1, "no second sheet for " + def.name);
                }
            }
        }

        /// <summary>
        /// What sanctuaries hand out and bring is in the catalogs: each creed's items, and the
        /// merchant every offering brings.
        /// </summary>
        [Fact]
        public void SanctuaryItemsAndMerchantsAreInTheCatalogs()
        {
            ReadShipped();
            ProjectTower.config.Creeds.Init();
            foreach (var creed in ProjectTower.config.Creeds.creedDef)
                foreach (string s in creed.consumable)
                    Find(s);
            for (int type = 1; type <= 8; type++)
            {
                string name = ProjectTower.sanctuary.Sanctuary.GetSanctuaryCharMonsterIdx(type, 0);
                Assert.True(MonsterCatalog.GetIdxFromString(name) > -1, "no monster " + name);
            }
        }

        /// <summary>
        /// The shore chest is the type every chest path reads (MonsterTypes.Chest), and the
        /// message bottle it holds is a consumable that opens the message writer (FLAGS_MSG_BOTTLE).
        /// </summary>
        [Fact]
        public void ChestIsAChestAndHoldsAMessageBottle()
        {
            ReadShipped();

            Assert.Equal((int)MonsterDef.MonsterTypes.Chest, MonsterCatalog.catalog[MonsterCatalog.GetIdxFromString("chest")].type);
            InvLoot bottle = Find("msg_bottle");
            Assert.Equal(4, bottle.category);
            Assert.Equal(Consumables.FLAGS_MSG_BOTTLE, LootCatalog.category[bottle.category].loot[bottle.catalogIdx].flags);
        }
    }
}
