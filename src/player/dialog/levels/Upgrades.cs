/*
 * Runs a player menu level that lists inventory gear eligible for upgrading or transmuting and
 * hands a confirmed choice to an accept level. Init filters the inventory into parallel name and
 * slot-index arrays, derives the categories from them, and calls SetLootFromCategory, which builds
 * sorted LootDef and InvLoot copies for the selected category. SelectedUpdate handles input each
 * frame. Page 0 is the item grid and page 3 is the detail page, where it builds the requirement
 * data (transOutLoot or reqUpgradeLoot) and the compareLoot preview on the first frame each one is
 * null. Draw renders the list, footer prompts and detail view from these same fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using LootEdit;
using ProjectTower.audio;
using DialogEdit;
using ProjectTower.map;

namespace ProjectTower.player.dialog.levels
{
    public class Upgrades : DialogMenuLevel
    {
        /// <summary>
        /// Category IDs derived from the filtered item names. selCategory indexes into this array.
        /// </summary>
        public int[] categories;
        public int selCategory;

        /// <summary>
        /// Built by Init as a parallel pair: srcLootInvStr[i] is the name of the item in inventory
        /// slot srcLootInvIdx[i].
        /// </summary>
        public string[] srcLootInvStr;
        /// <summary>
        /// Rebuilt by SetLootFromCategory in sorted order. lootDef, invLoot, lootInvIdx and
        /// itemAlpha all share the index selItem.
        /// </summary>
        public LootEdit.LootDef[] lootDef;
        public InvLoot[] invLoot;
        public float[] itemAlpha;

        /// <summary>
        /// lootInvIdx maps a sorted list position back to its inventory slot, and it is the slot
        /// value the accept levels receive.
        /// </summary>
        public int[] srcLootInvIdx, lootInvIdx;

        float catScroll;

        /// <summary>
        /// Single-element holder for the upgrade material. Null means it has not yet been resolved
        /// for the current selection.
        /// </summary>
        public InvLoot[] reqUpgradeLoot;

        /// <summary>
        /// One transmutation option: the ingredient item, the catalyst item, the resulting item,
        /// the salt cost and the ingredient count.
        /// </summary>
        public struct TransmutationOutLoot
        {
            public InvLoot requiredLoot;
            public InvLoot catalystLoot;
            public InvLoot outLoot;

            public int saltCost;

            public int reqCount;
        }

        /// <summary>
        /// Options for the selected item on the detail page. The array is null until SelectedUpdate
        /// builds it and is cleared again each time the detail page opens.
        /// </summary>
        public TransmutationOutLoot[] transOutLoot;

        /// <summary>
        /// Vertical offset of the item grid, eased toward the selected row every frame.
        /// </summary>
        float scroll;
        public bool active;
        /// <summary>
        /// selMaterial indexes transOutLoot. page is 0 for the grid and 3 for the detail page.
        /// </summary>
        public int selItem, selMaterial, page;

        /// <summary>
        /// Passed to DoSpecialTrans when the player cancels out of the grid.
        /// </summary>
        public int returnLevel;

        public const int UPGRADE_TRANSMUTE = 0;
        public const int UPGRADE_UPGRADE = 1;
        /// <summary>
        /// Decides both how Init filters items and how the detail page behaves.
        /// </summary>
        public int upgradeType;

        /// <summary>
        /// Preview item drawn beside the selection. Setting it to null makes SelectedUpdate rebuild
        /// it.
        /// </summary>
        public InvLoot compareLoot;

        /// <summary>
        /// Start of the upgrade-level display window, eased so the selected item's upgrade value
        /// stays within a five-wide range.
        /// </summary>
        float upgradeScroll;

        public Upgrades()
        {
            hijackDraw = true;
            hijackUpdate = true;
        }

        /// <summary>
        /// Only armor, weapon and relic entries are considered. selCategory and page restart at 0,
        /// and returnLevel and upgradeType are stored before the category list is built.
        /// </summary>
        public void Init(Player p, int returnLevel, int upgradeType)
        {

            List<string> lootList = new List<string>();
            List<int> lootIdxList = new List<int>();

            for (int i = 0; i < p.playerInv.inventory.Length; i++)
            {
                InvLoot inv = p.playerInv.inventory[i];

                if (inv != null)
                {
                    switch (inv.category)
                    {
                        case LootEdit.loot.LootCatalog.CATEGORY_ARMOR:
                        case LootEdit.loot.LootCatalog.CATEGORY_WEAPON:
                        case LootEdit.loot.LootCatalog.CATEGORY_RELIC:
                            if (upgradeType == UPGRADE_TRANSMUTE)
                            {
                                // The catalog definition of the owned item, which every catalog
                                // candidate is compared against.
                                LootEdit.LootDef loot = LootEdit.loot.LootCatalog.category[inv.category].loot[inv.catalogIdx];

                                foreach (LootEdit.LootDef v in LootEdit.loot.LootCatalog.category[inv.category].loot)
                                {
                                    // Only catalog entries with a first upgrade step that names
                                    // required loot can be transmutation targets.
                                    if (v.upgradePath[0].reqLoot != null)
                                    {
                                        bool flag = true;
                                        if (inv.category == LootEdit.loot.LootCatalog.CATEGORY_RELIC)
                                        {
                                            // For relics, both entries must fall on the same side
                                            // of zero in values[7]: either both are positive, or
                                            // both are zero or below.
                                            flag = (v.values[7] > 0 && loot.values[7] > 0) || (v.values[7] <= 0 && loot.values[7] <= 0);
                                        }
                                        int altType2;
                                        int altType = GetAltType(v.category, v.type, out altType2);
                                        // These two named items never qualify as transmutation
                                        // sources.
                                        if (loot.name == "spear_oar" || loot.name == "mace_pot")
                                        {
                                            flag = false;
                                        }
                                        // A candidate matches when its type, or either of its
                                        // alternate types, equals the owned item's type, its name
                                        // differs, and the player holds its required loot. The
                                        // Contains check and the break keep each slot listed once
                                        // even when several candidates match.
                                        if ((v.type == loot.type || altType == loot.type || altType2 == loot.type) && flag && v.name != loot.name && p.playerInv.HasInvItem(v.upgradePath[0].reqLoot) && !lootIdxList.Contains(i))
                                        {
                                             lootList.Add(inv.name);
                                             lootIdxList.Add(i);
                                             break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Upgrade mode lists items below their upgrade cap, except torch
                                // weapons and relics whose type equals ArmorInv.TYPE_BELT.
                                if (inv.upgrade < inv.GetUpgradeMax())
                                {
                                    bool flag = true;

                                    switch (inv.category)
                                    {
                                        case LootEdit.loot.LootCatalog.CATEGORY_WEAPON:
                                            if (LootEdit.loot.LootCatalog.category[inv.category].loot[inv.catalogIdx].type == LootEdit.loot.WeaponInv.TYPE_TORCH)
                                            {
                                                flag = false;
                                            }
                                            break;
                                        case LootEdit.loot.LootCatalog.CATEGORY_RELIC:
                                            if (LootEdit.loot.LootCatalog.category[inv.category].loot[inv.catalogIdx].type == LootEdit.loot.ArmorInv.TYPE_BELT)
                                            {
                                                flag = false;
                                            }
                                            break;

                                    }

                                    if (flag)
                                    {
                                        lootList.Add(inv.name);
                                        lootIdxList.Add(i);
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            srcLootInvStr = lootList.ToArray();
            srcLootInvIdx = lootIdxList.ToArray();

            categories = LootEdit.loot.LootCatalog.GetCategories(srcLootInvStr);
            selCategory = 0;
            page = 0;
            this.returnLevel = returnLevel;
            this.upgradeType = upgradeType;

            SetLootFromCategory(p);
        }

        /// <summary>
        /// Returns up to two weapon types that count as compatible for transmutation. The two throw
        /// types pair with each other, halberd, sword and axe form a group of three, scythe, dagger
        /// and spear form another, and types 13 and 4 pair. Any other type, and every non-weapon
        /// category, returns the input type in both outputs, so callers' checks reduce to a plain
        /// type match.
        /// </summary>
        private int GetAltType(int category, int type, out int altType2)
        {
            altType2 = type;
            int altType = type;

            if (category == LootEdit.loot.LootCatalog.CATEGORY_WEAPON)
            {
                switch (type)
                {
                    case LootEdit.loot.WeaponInv.TYPE_THROW_1:
                        altType = LootEdit.loot.WeaponInv.TYPE_THROW_2;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_THROW_2:
                        altType = LootEdit.loot.WeaponInv.TYPE_THROW_1;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_HALBERD:
                        altType = LootEdit.loot.WeaponInv.TYPE_SWORD;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_AXE;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_SWORD:
                        altType = LootEdit.loot.WeaponInv.TYPE_AXE;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_HALBERD;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_AXE:
                        altType = LootEdit.loot.WeaponInv.TYPE_SWORD;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_HALBERD;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_SCYTHE:
                        altType = LootEdit.loot.WeaponInv.TYPE_DAGGER;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_SPEAR;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_DAGGER:
                        altType = LootEdit.loot.WeaponInv.TYPE_SPEAR;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_SCYTHE;
                        break;
                    case LootEdit.loot.WeaponInv.TYPE_SPEAR:
                        altType = LootEdit.loot.WeaponInv.TYPE_DAGGER;
                        altType2 = LootEdit.loot.WeaponInv.TYPE_SCYTHE;
                        break;
                    case 13:
                        altType = 4;
                        break;
                    case 4:
                        altType = 13;
                        break;
                }
            }
            return altType;
        }

        /// <summary>
        /// For every filtered name, scans the selected category's catalog for entries with that
        /// name. Names that match nothing in this category are skipped, which is how the category
        /// filter takes effect. The three parallel lists are then reordered together, and itemAlpha
        /// is reset to zeros.
        /// </summary>
        public void SetLootFromCategory(Player p)
        {
            List<LootEdit.LootDef> lDefList = new List<LootEdit.LootDef>();
            List<InvLoot> invLootList = new List<InvLoot>();
            List<int> idxList = new List<int>();

            List<int> toSortOrder;

            for (int i = 0; i < srcLootInvStr.Length; i++)
            {
                // c holds the selected category's ID and j walks that category's catalog entries.
                for (int c = categories[selCategory], j = 0; j < LootEdit.loot.LootCatalog.category[c].loot.Length; j++)
                {
                    if (LootEdit.loot.LootCatalog.category[c].loot[j].name == srcLootInvStr[i])
                    {
                        // A new LootDef is constructed from the catalog entry, with its title
                        // resolved for the current language and its durability set from that
                        // entry.
                        LootEdit.LootDef loot = new LootDef(LootEdit.loot.LootCatalog.category[c].loot[j]);
                        loot.titleStr = new StringBuilder(loot.title[Game1.language]);

                        InvLoot inv = new InvLoot();
                        inv.InitFromName(loot.name);
                        // Upgrade level and equipped state come from the real inventory slot, so
                        // the list reflects the owned item rather than a catalog default.
                        inv.upgrade = p.playerInv.inventory[srcLootInvIdx[i]].upgrade;
                        inv.equipped = p.playerInv.inventory[srcLootInvIdx[i]].equipped;

                        loot.durability = LootEdit.loot.LootCatalog.category[c].loot[j].durability;

                        lDefList.Add(loot);
                        invLootList.Add(inv);
                        idxList.Add(srcLootInvIdx[i]);
                    }
                }
            }

            // toSortOrder lists original positions in sorted order. For example, [2,0,1] makes
            // lootDef equal to lDefList[2], lDefList[0], lDefList[1], aligned with the sorted slot
            // indices.
            lootInvIdx = InvPicker.SortItemListWithIdx(idxList, p, out toSortOrder).ToArray();

            lootDef = toSortOrder.Select(x => lDefList[x]).ToArray();
            invLoot = toSortOrder.Select(x => invLootList[x]).ToArray();

            itemAlpha = new float[lootDef.Length];
        }

        /// <summary>
        /// Handles input first, then rebuilds the preview and requirement data for whatever is now
        /// selected, then eases the scroll. The grid is four items wide: left and right move by
        /// one, up and down move by four, and all moves are clamped to the list.
        /// </summary>
        public override void SelectedUpdate(Player p)
        {
            // Pulls selItem back to 0 when a category switch or re-sort has left it past the end
            // of a shorter list.
            if (selItem >= lootDef.Length)
            {
                selItem = 0;
            }

            if (upgradeScroll < 0) { upgradeScroll = 0; }

            Character c = CharMgr.GetPlayerCharacter(p);

            if (c != null)
            {
                if (p.keyLeft)
                {
                    Sound.PlaySelect();
                    if (page == 0)
                    {
                        selItem--;
                        if (selItem < 0)
                        {
                            selItem = 0;
                        }
                    }
                }

                if (p.keyUp)
                {
                    Sound.PlaySelect();
                    if (page == 0)
                    {
                        // Moves up one grid row of four. For example, 6 becomes 2, and 2 is
                        // clamped to 0.
                        selItem -= 4;
                        if (selItem < 0)
                        {
                            selItem = 0;
                        }
                    }
                    else
                    {
                        if (upgradeType != UPGRADE_UPGRADE)
                        {
                            // Off the grid, count is 1 unless the page is 3, where it is the
                            // number of transmutation options. Upgrade mode ignores up and down
                            // here.
                            int count = 1;

                            if (page == 3)
                            {
                                count = transOutLoot.Length;
                            }

                            if (count > 0)
                            {
                                // Up advances and wraps. With 3 options, 2 becomes 0.
                                selMaterial = (selMaterial + 1) % count;

                                // Clearing compareLoot makes the preview block further down
                                // rebuild it for the newly chosen option.
                                compareLoot = null;
                            }
                        }
                    }
                }

                if (p.keyCatLeft)
                {
                    if (categories.Length > 0)
                    {
                        page = 0;
                        Sound.PlaySelect();
                        // Adding length minus 1 before the modulo steps left with wrap-around and
                        // never goes negative. With 3 categories, 0 becomes 2.
                        selCategory = (selCategory + (categories.Length - 1)) % categories.Length;
                        // The item list is rebuilt for the new category and the selection returns
                        // to the first item.
                        SetLootFromCategory(p);
                        selItem = 0;
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }
                }

                if (p.keyCatRight)
                {
                    if (categories.Length > 0)
                    {
                        page = 0;
                        Sound.PlaySelect();
                        selCategory = (selCategory + 1) % categories.Length;
                        SetLootFromCategory(p);
                        selItem = 0;
                    }
                    else
                    {
                        Sound.PlayCancel();
                    }
                }

                if (p.keyRight)
                {
                    Sound.PlaySelect();
                    if (page == 0)
                    {
                        selItem++;
                        // Clamped to the last item. The inner check keeps the value at 0 when the
                        // list is empty.
                        if (selItem >= lootDef.Length)
                        {
                            selItem = lootDef.Length - 1;
                            if (selItem < 0)
                            {
                                selItem = 0;
                            }
                        }
                    }
                }

                if (p.keyDown)
                {
                    Sound.PlaySelect();
                    if (page == 0)
                    {
                        selItem += 4;
                        if (selItem >= lootDef.Length)
                        {
                            selItem = lootDef.Length - 1;
                            if (selItem < 0)
                            {
                                selItem = 0;
                            }
                        }

                    }
                    else
                    {
                        if (upgradeType != UPGRADE_UPGRADE)
                        {
                            int count = 1;

                            if (page == 3)
                            {
                                count = transOutLoot.Length;
                            }

                            if (count > 0)
                            {
                                // Down steps back and wraps. With 3 options, 0 becomes 2.
                                selMaterial = (selMaterial + (count - 1)) % count;

                                compareLoot = null;
                            }
                        }
                    }
                }

                if (p.keyBCancel)
                {
                    Sound.PlayCancel();
                    if (page == 0)
                    {
                        // Cancel on the grid leaves through returnLevel. On the detail page it
                        // only returns to the grid.
                        p.dialog.menuMgr.DoSpecialTrans(returnLevel);
                    }
                    else
                    {
                        page = 0;
                    }
                }

                if (page == 3)
                {
                    if (lootDef.Length > 0)
                    {
                        // Eases upgradeScroll so the item's upgrade value stays within
                        // upgradeScroll to upgradeScroll+5. For example, upgrade 8 with a scroll
                        // of 0 pulls the scroll toward 3. Each step is scaled by frameTime*20 and
                        // clamped so it does not overshoot.
                        try
                        {
                            float upg = invLoot[selItem].upgrade;
                            if (upg < upgradeScroll)
                            {
                                upgradeScroll -= (upgradeScroll - upg) * Game1.frameTime * 20;
                                if (upgradeScroll < upg) { upgradeScroll = upg; }
                            }

                            if (upg > upgradeScroll + (5))
                            {
                                upgradeScroll += (upg - (upgradeScroll + (5))) * Game1.frameTime * 20;
                                if (upgradeScroll > upg - (5)) { upgradeScroll = upg - (5); }
                            }
                        }
                        catch { }
                    }
                }

                if (p.keyAccept)
                {
                    if (page == 0)
                    {
                        if (lootDef.Length > 0)
                        {
                            Sound.PlayAccept();
                            // Entering the detail page clears all cached requirement and preview
                            // data, so it is rebuilt for the selected item later in this frame.
                            page = 3;
                            selMaterial = 0;
                            compareLoot = null;
                            reqUpgradeLoot = null;
                            transOutLoot = null;

                        }
                    }
                    else if (page == 3)
                    {
                        if (upgradeType == UPGRADE_UPGRADE)
                        {
                            // Salt cost and material count depend on the item's current upgrade
                            // level. The accept level opens only when the material has been
                            // resolved and both salt and material count are sufficient. Otherwise
                            // nothing happens.
                            int reqSalt = lootDef[selItem].GetUpgradeSaltCost(invLoot[selItem].upgrade);
                            int reqCount = lootDef[selItem].GetUpgradeMaterialCount(invLoot[selItem].upgrade);
                            if (reqUpgradeLoot != null && reqUpgradeLoot[0] != null && p.salt >= reqSalt && p.playerInv.GetMaterialDefCount(reqUpgradeLoot[0].category, reqUpgradeLoot[0].catalogIdx) >= reqCount)
                            {
                                Sound.PlayAccept();
                                // Menu level 15 is entered and then initialised as an
                                // AcceptUpgrade with the material, preview, inventory slot, count
                                // and salt cost.
                                p.dialog.menuMgr.DoLevelTrans(15);
                                ((AcceptUpgrade)p.dialog.menuMgr.menuLevel[15]).Init(reqUpgradeLoot[0], compareLoot, lootInvIdx[selItem], reqCount, reqSalt);
                            }
                        }
                        else
                        {
                            if (lootDef.Length > 0 && transOutLoot != null)
                            {
                                LootDef loot = lootDef[selItem];
                                // The option's ingredient must be held in at least reqCount, its
                                // catalyst at least once, and salt must cover the option's cost.
                                if (p.playerInv.GetMaterialDefCount(transOutLoot[selMaterial].requiredLoot.category, transOutLoot[selMaterial].requiredLoot.catalogIdx) >= transOutLoot[selMaterial].reqCount &&
                                    p.playerInv.GetMaterialDefCount(transOutLoot[selMaterial].catalystLoot.category, transOutLoot[selMaterial].catalystLoot.catalogIdx) >= 1 &&
                                    p.salt >= transOutLoot[selMaterial].saltCost)
                                {
                                    Sound.PlayAccept();
                                    // Menu level 2 is treated as AcceptTransmutation. Its first
                                    // argument is true when Equippable returns above 0 for the
                                    // preview's catalog entry.
                                    p.dialog.menuMgr.DoLevelTrans(2);
                                    ((AcceptTransmutation)p.dialog.menuMgr.menuLevel[2]).Init(p, p.stats.Equippable(LootEdit.loot.LootCatalog.category[compareLoot.category].loot[compareLoot.catalogIdx], -1) > 0,
                                    transOutLoot[selMaterial].requiredLoot, transOutLoot[selMaterial].catalystLoot, compareLoot, lootInvIdx[selItem], transOutLoot[selMaterial].reqCount, transOutLoot[selMaterial].saltCost);
                                }
                            }
                        }
                    }
                }

                // Cycles this player's sort setting and re-sorts the list, but only off the detail
                // page. The P1 setting is used when p belongs to the main character, and P2
                // otherwise.
                if (p.keyR3Toggle && page != 3)
                {
                    int currSortIdx;
                    if (GameStateManager.GetMainCharacter().GetPlayer() == p)
                    {
                        currSortIdx = ConfigMgr.itemSortP1;
                    }
                    else
                    {
                        currSortIdx = ConfigMgr.itemSortP2;
                    }

                    if (GameStateManager.GetMainCharacter().GetPlayer() == p)
                    {
                        ConfigMgr.itemSortP1++;
                        // Values above 3 wrap to 0, which keeps the sort index in the range 0 to
                        // 3.
                        if (ConfigMgr.itemSortP1 > 3)
                        {
                            ConfigMgr.itemSortP1 = 0;
                        }
                    }
                    else
                    {
                        ConfigMgr.itemSortP2++;
                        if (ConfigMgr.itemSortP2 > 3)
                        {
                            ConfigMgr.itemSortP2 = 0;
                        }
                    }

                    SetLootFromCategory(p);
                }


                // Fades the selected item's alpha up and every other item's alpha down by
                // frameTime*10 per frame, clamped to the range 0 to 1.
                for (int i = 0; i < itemAlpha.Length; i++)
                {
                    if (i == selItem)
                    {
                        if (itemAlpha[i] < 1f)
                        {
                            itemAlpha[i] += Game1.frameTime * 10f;
                            if (itemAlpha[i] > 1f)
                            {
                                itemAlpha[i] = 1f;
                            }
                        }
                    }
                    else
                    {
                        if (itemAlpha[i] > 0f)
                        {
                            itemAlpha[i] -= Game1.frameTime * 10f;
                            if (itemAlpha[i] < 0f)
                            {
                                itemAlpha[i] = 0f;
                            }
                        }
                    }
                }



                if (page == 3)
                {
                    if (upgradeType == UPGRADE_TRANSMUTE)
                    {
                        // In transmute mode the preview is the chosen option's output item at one
                        // upgrade level below the source, floored at 0. For example, a +3 source
                        // previews the output at +2, and +0 stays +0. If building it throws,
                        // compareLoot is set back to null.
                        if (compareLoot == null)
                        {
                            if (invLoot.Length > selItem)
                            {
                                if (transOutLoot != null)
                                {
                                    try
                                    {
                                        compareLoot = new InvLoot();
                                        compareLoot.InitFromName(transOutLoot[selMaterial].outLoot.name);
                                        compareLoot.upgrade = invLoot[selItem].upgrade - 1;
                                        if (compareLoot.upgrade < 0) { compareLoot.upgrade = 0; }
                                    }
                                    catch
                                    {
                                        compareLoot = null;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (compareLoot == null)
                        {
                            // In upgrade mode the preview is a copy of the selected item at one
                            // level higher.
                            compareLoot = new InvLoot(invLoot[selItem]);
                            compareLoot.upgrade = invLoot[selItem].upgrade + 1;
                        }
                    }
                }
                else
                {
                    if (compareLoot == null)
                    {
                        compareLoot = new InvLoot();
                    }
                }

                if (page == 3)
                {
                    if (upgradeType == UPGRADE_UPGRADE)
                    {
                        if (compareLoot != null)
                        {
                            InvLoot inv = invLoot[selItem];
                            {
                                // Each frame the preview level is kept at the source level plus
                                // one, but only while the source is below 7. At 7 or above the
                                // preview keeps whatever level it already had.
                                if (inv.upgrade < 7)
                                {
                                    compareLoot.upgrade = inv.upgrade + 1;
                                }
                            }
                        }
                    }
                }

                if (lootDef.Length > 0)
                {
                    switch (upgradeType)
                    {
                        case UPGRADE_TRANSMUTE:
                            // Builds the options once per selection. It takes every entry in the
                            // selected category that has a first upgrade step, a compatible type,
                            // a different name, the same relic sign in values[7], and required
                            // loot the player holds. Each option's ingredient is that step's
                            // reqLoot, its catalyst is that step's outLoot, and its output is the
                            // entry itself.
                            if (transOutLoot == null)
                            {
                                List<string> reqLootList = new List<string>();
                                List<string> catalystLootList = new List<string>();
                                List<string> outLootList = new List<string>();

                                List<int> reqCountList = new List<int>();
                                List<int> saltCostList = new List<int>();

                                foreach (LootEdit.LootDef loot in LootEdit.loot.LootCatalog.category[categories[selCategory]].loot)
                                {
                                    int altType2;
                                    int altType = GetAltType(loot.category, loot.type, out altType2);

                                    if (loot.upgradePath[0].reqLoot != null)
                                    {
                                        if (loot.type == lootDef[selItem].type || altType == lootDef[selItem].type || altType2 == lootDef[selItem].type)
                                        {
                                            if (loot.name != lootDef[selItem].name)
                                            {
                                                bool flag = true;
                                                if (lootDef[selItem].category == LootEdit.loot.LootCatalog.CATEGORY_RELIC)
                                                {
                                                    flag = (loot.values[7] > 0 && lootDef[selItem].values[7] > 0) || (loot.values[7] <= 0 && lootDef[selItem].values[7] <= 0);
                                                }

                                                if (flag)
                                                {
                                                    if (p.playerInv.HasInvItem(loot.upgradePath[0].reqLoot))
                                                    {
                                                        reqLootList.Add(loot.upgradePath[0].reqLoot);
                                                        catalystLootList.Add(loot.upgradePath[0].outLoot);
                                                        outLootList.Add(loot.name);

                                                        reqCountList.Add(loot.upgradePath[0].reqCount);
                                                        saltCostList.Add(loot.upgradePath[0].cost);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The five lists are always appended together, so index i in each
                                // one describes the same option.
                                transOutLoot = new TransmutationOutLoot[reqLootList.Count];

                                for (int i = 0; i < transOutLoot.Length; i++)
                                {
                                    transOutLoot[i].requiredLoot = new InvLoot();
                                    transOutLoot[i].requiredLoot.InitFromName(reqLootList[i]);
                                    transOutLoot[i].catalystLoot = new InvLoot();
                                    transOutLoot[i].catalystLoot.InitFromName(catalystLootList[i]);
                                    transOutLoot[i].outLoot = new InvLoot();
                                    transOutLoot[i].outLoot.InitFromName(outLootList[i]);
                                    transOutLoot[i].reqCount = reqCountList[i];
                                    transOutLoot[i].saltCost = saltCostList[i];
                                }

                                // Sets the initial preview for option selMaterial. With no options
                                // the index throws, the exception is ignored, and compareLoot is
                                // left as a blank InvLoot.
                                try
                                {
                                    compareLoot = new InvLoot();
                                    compareLoot.InitFromName(transOutLoot[selMaterial].outLoot.name);
                                    compareLoot.upgrade = invLoot[selItem].upgrade - 1;
                                    if (compareLoot.upgrade < 0) { compareLoot.upgrade = 0; }
                                }
                                catch
                                {

                                }
                            }
                            break;
                        case UPGRADE_UPGRADE:
                            // Resolves the material once per selection: the first material catalog
                            // entry whose type equals the item's upgrade material and whose flags
                            // equal the level-dependent material level. If none matches,
                            // reqUpgradeLoot[0] stays null and accepting stays blocked.
                            if (reqUpgradeLoot == null)
                            {
                                reqUpgradeLoot = new InvLoot[1];

                                int mat = lootDef[selItem].GetUpgradeMaterial();
                                int flags = lootDef[selItem].GetUpgradeMaterialLevel(invLoot[selItem].upgrade);

                                for (int i = 0; i < LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.CATEGORY_MATERIAL].loot.Length; i++)
                                {
                                    if (LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.CATEGORY_MATERIAL].loot[i].type == mat && LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.CATEGORY_MATERIAL].loot[i].flags == flags)
                                    {
                                        reqUpgradeLoot[0] = new InvLoot();
                                        reqUpgradeLoot[0].InitFromName(LootEdit.loot.LootCatalog.category[LootEdit.loot.LootCatalog.CATEGORY_MATERIAL].loot[i].name);
                                        break;
                                    }
                                }

                                selMaterial = 0;
                            }
                            break;
                    }
                }

                // Rows are 56 units high. Past the first row, the target keeps one row above the
                // selection visible. For example, selItem 9 is on row 2, so scrollY is 112 and
                // scroll eases down to 56 if it is above that.
                float scrollY = (selItem / 4) * 56;
                float scrollTo = (((selItem / 4) > 0) ? scrollY - 56 : scrollY);
                if (scroll > scrollTo)
                {
                    scroll -= (scroll - scrollTo) * Game1.frameTime * 10;
                    if (scroll < scrollTo) { scroll = scrollTo; }
                }

                // Lower bound that keeps the selected row inside a 280-unit view, with one row of
                // lookahead unless it is the last row. For example, with 20 items and selItem 9, f
                // = 112-280+56+56 = -56.
                float san = 280;
                float f = (selItem / 4 < (lootDef.Length - 1) / 4 ? scrollY - san + 56 : scrollY - san) + 56;

                if (scroll < f)
                {
                    scroll += (f - scroll) * Game1.frameTime * 10;
                    if (scroll > f) { scroll = f; }
                }
            }
        }

        /// <summary>
        /// Draws nothing unless alpha is above 0 and the player has a character. The 520x370 list
        /// panel starts at the screen centre shifted right by alpha*10, goes through
        /// CoopAdjustRect, and has a 50-unit footer bar beneath it.
        /// </summary>
        public override void Draw(Player p, float scale)
        {
            if (alpha > 0)
            {
                Character c = CharMgr.GetPlayerCharacter(p);

                if (c != null)
                {
                    Rectangle r = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2 + (alpha * 10)), (int)(MapEdit.ScrollManager.screenSize.Y / 2 - 200 * scale), 520, 370);

                    r = CoopAdjustRect(r, p, 0);

                    // Width and height are scaled only after the co-op adjustment.
                    r.Width = (int)(r.Width * scale);
                    r.Height = (int)(r.Height * scale);
                    InvPicker.DrawList(r, r, alpha, null, scroll, p, itemAlpha, 17, lootDef, invLoot, compareLoot, scale);


                    InterfaceRender.DrawRect(new Rectangle(r.X, (int)(r.Bottom + 5 * scale), r.Width, (int)(50 * scale)), alpha);

                    ProjectTower.hud.Text.DrawText(InvPicker.strs[99], new Vector2(r.X + (page <= 0 ? 360 : 360 )* scale, r.Bottom + 30 * scale), new Color(1, 1, 1, alpha), .45f * scale, 0, p);

                    // Category tabs, prompts and item info are drawn only when the list has items.
                    // On the detail page the confirm prompt appears only when the same salt and
                    // material checks used for accepting pass.
                    if (lootDef.Length > 0)
                    {
                        InvPicker.DrawCategories(p, r, alpha, categories,  selCategory, catScroll, scale);
                        // Any exception in this section is caught and ignored, so the sort button
                        // below is still drawn.
                        try
                        {
                            if (selItem < lootDef.Length)
                            {
                                LootDef loot = lootDef[selItem];
                                if (page > 0)
                                {
                                    if (upgradeType == UPGRADE_UPGRADE)
                                    {
                                        int reqSalt = lootDef[selItem].GetUpgradeSaltCost(invLoot[selItem].upgrade);
                                        int reqCount = lootDef[selItem].GetUpgradeMaterialCount(invLoot[selItem].upgrade);
                                        if (p.salt >= reqSalt && p.playerInv.GetMaterialDefCount(reqUpgradeLoot[0].category, reqUpgradeLoot[0].catalogIdx) >= reqCount)
                                        {
                                            ProjectTower.hud.Text.DrawText(InvPicker.strs[104], new Vector2(r.X + 20 * scale, r.Bottom + 30 * scale), new Color(1, 1, 1, alpha), .45f * scale, 0, p);
                                        }
                                    }
                                    else
                                    {
                                        if (p.playerInv.GetMaterialDefCount(transOutLoot[selMaterial].requiredLoot.category, transOutLoot[selMaterial].requiredLoot.catalogIdx) >= transOutLoot[selMaterial].reqCount && p.playerInv.GetMaterialDefCount(transOutLoot[selMaterial].catalystLoot.category, transOutLoot[selMaterial].catalystLoot.catalogIdx) >= 1 && p.salt >= transOutLoot[selMaterial].saltCost)
                                        {
                                            ProjectTower.hud.Text.DrawText(InvPicker.strs[100], new Vector2(r.X + 20 * scale, r.Bottom + 30 * scale), new Color(1, 1, 1, alpha), .45f * scale, 0, p);
                                        }
                                    }
                                }
                                else
                                {
                                    ProjectTower.hud.Text.DrawText(InvPicker.strs[79], new Vector2(r.X + 20 * scale, r.Bottom + 30 * scale), new Color(1, 1, 1, alpha), .45f * scale, 0, p);
                                }

                                if (page > 0)
                                {
                                    if (lootDef.Length > 0)
                                    {
                                        InvPicker.DrawItemInfo(r, selItem, scroll, alpha, lootDef, invLoot, page, p, c, compareLoot, upgradeScroll, selMaterial, upgradeType, scale);
                                    }
                                }
                                else
                                {
                                    if (lootDef.Length > 0)
                                    {
                                        // On the grid the info panel shows the selection at 85%
                                        // alpha with no preview, passing page 1 and
                                        // ArmorInv.TYPE_REFINE in the upgrade-type position.
                                        InvPicker.DrawItemInfo(r, selItem, scroll, alpha * .85f, lootDef, invLoot, 1, p, c, null, upgradeScroll, selMaterial, LootEdit.loot.ArmorInv.TYPE_REFINE, scale);
                                    }
                                }
                            }
                        }
                        catch (Exception e2)
                        {

                        }
                    }

                    // A sort button is drawn off the detail page. With mouse and keyboard active,
                    // a click inside it sets keyQueueR3 and ends drawing for this frame.
                    if (page != 3)
                    {
                        Rectangle r2 = new Rectangle((int)(r.X + 150 * 2 * scale - 40 * scale), (int)(r.Bottom + -37 * scale), (int)(100 * scale), (int)(32 * scale));
                        InterfaceRender.DrawRect(r2, .4f * alpha, InterfaceRender.IMAGESHEET_RESIZE);

                        if (ProjectTower.config.InputMgr.IsMouseKeyboardActive(p))
                        {
                              ProjectTower.hud.Text.DrawText(InvPicker.strs[161], new Vector2(r.X + 300 * scale + 10 * scale, r.Bottom + -20 * scale), new Color(1, 1, 1, alpha), .45f * scale, 1, p, InterfaceRender.IMAGESHEET_RESIZE);
                              if (ProjectTower.hud.MouseMgr.IsMouseInRect(p, r2))
                              {
                                  InterfaceRender.DrawRect(new Rectangle(r2.X + 2, r2.Y + 2, r2.Width - 4, r2.Height - 4), .6f * alpha, InterfaceRender.IMAGESHEET_RESIZE);

                                  if (ProjectTower.hud.MouseMgr.isClick)
                                  {
                                      p.keyQueueR3 = true;
                                      return;
                                  }
                              }
                        }
                        else
                        {

                              // Without mouse and keyboard input only the label is drawn, with no
                              // hover highlight and no click handling.
                              ProjectTower.hud.Text.DrawText(InvPicker.strs[161], new Vector2(r.X + 300 * scale, r.Bottom + -20 * scale), new Color(1, 1, 1, alpha), .45f * scale, 1);
                        }
                    }
                }
            }
        }
    }
}
