using System.IO;
using Microsoft.Xna.Framework;
using LootEdit;
using LootEdit.loot;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.menu;
using ProjectTower.particles;
using ProjectTower.player.dialog;

namespace ProjectTower.player
{
    /// <summary>
    /// The player's inventory and the inventory screen. inventory[] holds the items; equipment
    /// slots refer to its rows by index, so rows never move. The screen has ten tabs
    /// (selCategory): 0 is the equipment grid, 1 to 8 list items through the InvPicker, 9 holds
    /// the pause menu. On the grid, selItem is the equipment slot: 0-3 armor, 4-6 and 7-9 the
    /// two loadouts, 10-15 consumables, 16-19 rings, 20-25 incantations.
    /// </summary>
    public class PlayerInv
    {
        const int TOTAL_INVENTORY = 300;

        /// <summary>
        /// InvPicker category of each tab.
        /// </summary>
        static readonly int[] TABS = {
            InvPicker.CATEGORY_ALL, InvPicker.CATEGORY_LOADOUT_ITEMS, InvPicker.CATEGORY_ALL_ARMOR, InvPicker.CATEGORY_ALL_RINGS,
            InvPicker.CATEGORY_MAGIC, InvPicker.CATEGORY_USABLE_CONSUMABLES, InvPicker.CATEGORY_BLACKSMITH, InvPicker.CATEGORY_KEYS,
            InvPicker.CATEGORY_RUNES, InvPicker.CATEGORY_MENU };
        const int TAB_MENU = 9;

        /// <summary>
        /// Grid rows, top to bottom.
        /// </summary>
        static readonly int[][] ROWS = {
            new int[] { 0, 1, 2, 3 },
            new int[] { 4, 5, 6, 7, 8, 9 },
            new int[] { 16, 17, 18, 19 },
            new int[] { 10, 11, 12, 13, 14, 15 },
            new int[] { 20, 21, 22, 23, 24, 25 } };

        Player p;

        public InvLoot[] inventory;
        public InvPicker invPicker;

        public bool active;
        public float alpha;
        public float[] catAlpha;
        public int selCategory;
        public int selItem;
        public int pickMode;
        public float descScroll;
        public Vector2 selVector;

        bool showPercent;

        public PlayerInv(Player p)
        {
            this.p = p;
            invPicker = new InvPicker(p);
            catAlpha = new float[TABS.Length];
            Reset();
        }

        public void Reset()
        {
            inventory = new InvLoot[TOTAL_INVENTORY];
            active = false;
            selCategory = 0;
            selItem = 0;
            pickMode = 0;
            descScroll = 0f;
        }

        public void CopyFrom(PlayerInv other)
        {
            for (int i = 0; i < inventory.Length; i++)
                inventory[i] = other.inventory[i] == null ? null : new InvLoot(other.inventory[i]);
        }

        /// <summary>
        /// The number of rows, then for each row a flag and the item, so equipment indices
        /// still point at the same rows after loading.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(inventory.Length);
            for (int i = 0; i < inventory.Length; i++)
            {
                writer.Write(inventory[i] != null);
                if (inventory[i] != null)
                    inventory[i].Write(writer);
            }
        }

        /// <summary>
        /// saveTag is the save's format tag (empty for untagged saves); every format stores the
        /// inventory the same way.
        /// </summary>
        public void Read(BinaryReader reader, string saveTag)
        {
            inventory = new InvLoot[TOTAL_INVENTORY];
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                if (reader.ReadBoolean())
                {
                    InvLoot loot = new InvLoot(reader);
                    if (i < inventory.Length)
                        inventory[i] = loot;
                }
            }
        }

        static bool IsStackable(InvLoot loot)
        {
            return loot.category == 4 || loot.category == 7;
        }

        int FindStack(InvLoot loot)
        {
            if (!IsStackable(loot))
                return -1;
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].name == loot.name && inventory[i].sanctuaryConsumableCreed == loot.sanctuaryConsumableCreed)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Adds count of the item, onto its stack when it stacks (consumables and materials),
        /// else into the first free row. Returns the row, or -1 when the item is unknown or there
        /// is no room. fromPickup marks items that arrive from the world; the inventory treats them
        /// alike.
        /// </summary>
        public int Add(InvLoot loot, bool fromPickup, int count)
        {
            if (loot == null || loot.catalogIdx < 0)
                return -1;
            int idx = FindStack(loot);
            if (idx > -1)
            {
                inventory[idx].count += count;
                return idx;
            }
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] == null)
                {
                    inventory[i] = new InvLoot(loot);
                    inventory[i].count = count;
                    return i;
                }
            }
            return -1;
        }

        public bool HasRoom(InvLoot loot, int count)
        {
            if (FindStack(loot) > -1)
                return true;
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] == null)
                    return true;
            }
            return false;
        }

        public bool HasInvItem(string name)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].name == name)
                    return true;
            }
            return false;
        }

        public bool HasKey(string key)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].category == 6 && inventory[i].name == key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The key's title in the current language, or the name itself when the catalog lacks it.
        /// </summary>
        public string GetKeyName(string key)
        {
            InvLoot loot = new InvLoot();
            loot.SetIndex(key);
            if (loot.catalogIdx < 0)
                return key;
            return LootCatalog.category[loot.category].loot[loot.catalogIdx].title[Game1.language];
        }

        public void RemoveKeys()
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].category == 6)
                    inventory[i] = null;
            }
        }

        public int GetMaterialDefCount(int category, int catalogIdx)
        {
            int count = 0;
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].category == category && inventory[i].catalogIdx == catalogIdx)
                    count += inventory[i].count;
            }
            return count;
        }

        /// <summary>
        /// Takes one of the item away; an emptied row is cleared.
        /// </summary>
        public void UseMaterialDef(int category, int catalogIdx)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].category == category && inventory[i].catalogIdx == catalogIdx && inventory[i].count > 0)
                {
                    inventory[i].count--;
                    if (inventory[i].count <= 0)
                        inventory[i] = null;
                    return;
                }
            }
        }

        int GetNamedCount(string name)
        {
            int count = 0;
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null && inventory[i].name == name)
                    count += inventory[i].count;
            }
            return count;
        }

        void UseNamed(string name, int count)
        {
            for (int i = 0; i < inventory.Length && count > 0; i++)
            {
                if (inventory[i] != null && inventory[i].name == name)
                {
                    int take = count < inventory[i].count ? count : inventory[i].count;
                    inventory[i].count -= take;
                    count -= take;
                    if (inventory[i].count <= 0)
                        inventory[i] = null;
                }
            }
        }

        /// <summary>
        /// Black pearls come with each level and buy skill-tree ranks; gray pearls refund them.
        /// </summary>
        public int GetBlackPearlCount()
        {
            return GetNamedCount("black_pearl");
        }

        public int GetGrayPearlCount()
        {
            return GetNamedCount("gray_pearl");
        }

        public void UseBlackPearl(int count)
        {
            UseNamed("black_pearl", count);
        }

        public void UseGrayPearl(int count)
        {
            UseNamed("gray_pearl", count);
        }

        LootDef GetSelectedConsumableDef()
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c == null)
                return null;
            CharEquipment.EquippedLoot e = c.equipment.consumable[c.equipment.selConsumable];
            if (e.catalogIdx < 0 || e.catalogIdx >= LootCatalog.category[4].loot.Length || e.invIdx < 0 || inventory[e.invIdx] == null)
                return null;
            return LootCatalog.category[4].loot[e.catalogIdx];
        }

        static bool IsCreedIcon(LootDef def)
        {
            return def.flags >= Consumables.FLAGS_ICON_IRON && def.flags <= Consumables.FLAGS_ICON_BONES;
        }

        /// <summary>
        /// The creed (1 to 9) of the creed icon in the selected consumable slot, else -1.
        /// </summary>
        public int GetEquippedCreed()
        {
            LootDef def = GetSelectedConsumableDef();
            return def != null && IsCreedIcon(def) ? def.flags : -1;
        }

        /// <summary>
        /// The creed of the first creed icon in any consumable slot, else -1.
        /// </summary>
        public int GetSlottedCreed()
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c == null)
                return -1;
            for (int i = 0; i < c.equipment.consumable.Length; i++)
            {
                CharEquipment.EquippedLoot e = c.equipment.consumable[i];
                if (e.catalogIdx > -1 && e.catalogIdx < LootCatalog.category[4].loot.Length && e.invIdx > -1 && inventory[e.invIdx] != null &&
                    IsCreedIcon(LootCatalog.category[4].loot[e.catalogIdx]))
                    return LootCatalog.category[4].loot[e.catalogIdx].flags;
            }
            return -1;
        }

        /// <summary>
        /// The flag of the selected consumable when it is one used on another creed's sanctuary
        /// (58 or 85), else -1.
        /// </summary>
        public int GetEquippedCreedusable()
        {
            LootDef def = GetSelectedConsumableDef();
            if (def != null && (def.flags == Consumables.FLAGS_BUFF_DARK || def.flags == Consumables.FLAGS_BUFF_SANC_DARK))
                return def.flags;
            return -1;
        }

        /// <summary>
        /// Takes one of the item in row invIdx. Returns true when that was the last one: a
        /// sanctuary item stays at 0 until its sanctuary refills it unless removeEmpty is set;
        /// any other row is cleared and its slots emptied.
        /// </summary>
        public bool RemoveConsumable(int invIdx, Character c, bool removeEmpty)
        {
            InvLoot loot = inventory[invIdx];
            if (loot == null)
                return true;
            loot.count--;
            if (loot.count > 0)
                return false;
            loot.count = 0;
            if (loot.sanctuaryConsumableCreed <= 0 || removeEmpty)
            {
                inventory[invIdx] = null;
                if (c != null)
                {
                    foreach (CharEquipment.EquippedLoot e in c.equipment.consumable)
                    {
                        if (e.invIdx == invIdx)
                            e.Remove(c);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        if (c.equipment.loadout[i, 2].invIdx == invIdx)
                            c.equipment.loadout[i, 2].Remove(c);
                    }
                }
            }
            return true;
        }

        int GetUseInvIdx(Character c)
        {
            if (c.equipment.usePickerConsumableInvIdx > -1)
                return c.equipment.usePickerConsumableInvIdx;
            if (c.equipment.useConsumable > -1 && c.equipment.useConsumable < c.equipment.consumable.Length)
                return c.equipment.consumable[c.equipment.useConsumable].invIdx;
            return -1;
        }

        /// <summary>
        /// Called when a use animation reaches its use frame: the item in use is spent and its
        /// family's effect applied. Healing potions, shards, herbs and potatoes restore values[1]
        /// hp, the stamina potion values[1] stamina, mana items values[1] mp, salt items give
        /// values[1] salt, cure and thaw potions end their debuff, the cleansing cloth cleanses and
        /// weapon buffs set their buff. Arrows, bolts and shot are ammunition and are not used
        /// here.
        /// </summary>
        public void FireUseItem(Character c)
        {
            int invIdx = GetUseInvIdx(c);
            if (invIdx < 0 || inventory[invIdx] == null || inventory[invIdx].count <= 0)
                return;
            LootDef def = LootCatalog.category[inventory[invIdx].category].loot[inventory[invIdx].catalogIdx];
            if (inventory[invIdx].category == 4)
            {
                if (def.type != Consumables.TYPE_QUICK_USE)
                    return;
                switch (def.flags)
                {
                    case Consumables.FLAGS_POTION:
                    case Consumables.FLAGS_HEALTH_SHARD:
                    case Consumables.FLAGS_HEALING_HERBS:
                    case Consumables.FLAGS_POTATO:
                        c.AddHP(def.values[1]);
                        break;
                    case Consumables.FLAGS_POTION_STAMINA:
                        c.AddSP(def.values[1]);
                        break;
                    case Consumables.FLAGS_MANA_MEAD:
                    case Consumables.FLAGS_MANA_HERBS:
                    case Consumables.FLAGS_MANA_CRYSTAL:
                    case Consumables.FLAGS_MANA_CLOTH:
                        c.AddMP(def.values[1]);
                        break;
                    case Consumables.FLAGS_POTION_CURE:
                    case Consumables.FLAGS_ANTIDOTE:
                        c.buffs.CleanseDebuff(CharBuffs.CHAR_DEBUFF_POISON);
                        break;
                    case Consumables.FLAGS_POTION_THAW:
                        c.buffs.CleanseDebuff(CharBuffs.CHAR_DEBUFF_LIGHTNING);
                        break;
                    case Consumables.FLAGS_CLEANSING_CLOTH:
                        c.buffs.Cleanse(false);
                        break;
                    case Consumables.FLAGS_BUFF_FIRE:
                    case Consumables.FLAGS_BUFF_SANC_FIRE:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_FLAME, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_BUFF_LIT:
                    case Consumables.FLAGS_BUFF_SANC_LIT:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_LIT, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_BUFF_POISON:
                    case Consumables.FLAGS_BUFF_SANC_POISON:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_POISON, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_BUFF_FROST:
                    case Consumables.FLAGS_BUFF_SANC_FROST:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_FROST, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_BUFF_HOLY:
                    case Consumables.FLAGS_BUFF_SANC_HOLY:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_HOLY, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_BUFF_DARK:
                    case Consumables.FLAGS_BUFF_SANC_DARK:
                        c.buffs.SetBuff(CharBuffs.CHAR_BUFF_DARK, CharBuffs.ITEM_BUFF_AMT);
                        break;
                    case Consumables.FLAGS_SALT_POUCH:
                    case Consumables.FLAGS_SALT_BUNDLE:
                    case Consumables.FLAGS_SALT_BAG:
                    case Consumables.FLAGS_SALT_SACK:
                    case Consumables.FLAGS_SALT_SATCHEL:
                    case Consumables.FLAGS_SALT_PACK:
                    case Consumables.FLAGS_SALT_CASE:
                    case Consumables.FLAGS_SALT_BOX:
                    case Consumables.FLAGS_SALT_CRATE:
                    case Consumables.FLAGS_SALT_CHEST:
                        c.AddSalt((int)def.values[1]);
                        break;
                }
            }
            RemoveConsumable(invIdx, c, false);
        }

        /// <summary>
        /// A thrown item leaving the hand at loc; traj is the steered aim (y up) times 10. One is
        /// spent and launched as its projectile: the daggers and the rock fly as Dagger (61)
        /// carrying their flag, the pots as Firepot, Grenado, Waterpot (64), BloodPot (174) and
        /// the egg (123).
        /// </summary>
        public void FireUseItem(Character c, Vector2 loc, Vector2 traj)
        {
            int invIdx = GetUseInvIdx(c);
            if (invIdx < 0 || inventory[invIdx] == null || inventory[invIdx].count <= 0)
                return;
            LootDef def = LootCatalog.category[inventory[invIdx].category].loot[inventory[invIdx].catalogIdx];
            Vector2 vel = traj * new Vector2(1f, -1f) * 120f;
            switch (def.flags)
            {
                case Consumables.FLAG_DAGGER:
                case Consumables.FLAG_POISON_DAGGER:
                case Consumables.FLAG_FLAME_DAGGER:
                case Consumables.FLAGS_WOOD_DAGGER:
                case Consumables.FLAGS_ROCK:
                    ParticleManager.AddNormalParticle(61, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
                case Consumables.FLAGS_FIREPOT:
                    ParticleManager.AddNormalParticle(53, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
                case Consumables.FLAGS_GRENADA:
                    ParticleManager.AddNormalParticle(55, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
                case Consumables.FLAG_WATERPOT:
                    ParticleManager.AddNormalParticle(64, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
                case Consumables.FLAGS_BLOOD_POT:
                    ParticleManager.AddNormalParticle(174, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
                case Consumables.FLAGS_EGG_WRATH:
                    ParticleManager.AddNormalParticle(123, loc, vel, 0f, 0f, def.flags, c.ID);
                    break;
            }
            RemoveConsumable(invIdx, c, false);
        }

        /// <summary>
        /// Marks the rows that the player's character has equipped.
        /// </summary>
        public void RefreshEquipped()
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            for (int i = 0; i < inventory.Length; i++)
            {
                if (inventory[i] != null)
                    inventory[i].equipped = c != null && c.equipment.IsEquippedLoot(i);
            }
        }

        /// <summary>
        /// The grid slot of a loadout place given as (set, column); (-1, -1) gives the first
        /// loadout slot.
        /// </summary>
        public int LoadoutItemFromPoint(Vector2 point)
        {
            if (point.X < 0 || point.Y < 0)
                return 4;
            return 4 + (int)point.X * 3 + (int)point.Y;
        }

        CharEquipment.EquippedLoot GetSlot(Character c, int slot)
        {
            switch (slot)
            {
                case 0: return c.equipment.helm;
                case 1: return c.equipment.armor;
                case 2: return c.equipment.gloves;
                case 3: return c.equipment.boots;
            }
            if (slot < 10)
                return c.equipment.loadout[(slot - 4) / 3, (slot - 4) % 3];
            if (slot < 16)
                return c.equipment.consumable[slot - 10];
            if (slot < 20)
                return c.equipment.ring[slot - 16];
            return c.equipment.incantation[slot - 20];
        }

        /// <summary>
        /// The item list a grid slot picks from. The third loadout column holds what the main hand,
        /// else a weapon in the offhand, fires or casts: arrows, bolts, shot, spells, else a charm.
        /// </summary>
        int GetSlotCategory(Character c, int slot)
        {
            switch (slot)
            {
                case 0: return InvPicker.CATEGORY_HELM;
                case 1: return InvPicker.CATEGORY_ARMOR;
                case 2: return InvPicker.CATEGORY_GLOVES;
                case 3: return InvPicker.CATEGORY_BOOTS;
                case 4:
                case 7: return InvPicker.CATEGORY_WEAPON;
                case 5:
                case 8: return InvPicker.CATEGORY_SHIELD_OR_BULLETS;
                case 6:
                case 9:
                    for (int hand = 0; hand < 2; hand++)
                    {
                        CharEquipment.EquippedLoot held = c.equipment.loadout[(slot - 4) / 3, hand];
                        LootDef def = hand == 0 || held.category == 0 ? held.GetDef() : null;
                        switch (def == null ? -1 : def.type)
                        {
                            case 8: return InvPicker.CATEGORY_ARROWS;
                            case 9: return InvPicker.CATEGORY_BOLTS;
                            case 14: return InvPicker.CATEGORY_BULLETS;
                            case 10:
                            case 16: return InvPicker.CATEGORY_SPELLS;
                        }
                    }
                    return InvPicker.CATEGORY_CHARMS;
            }
            if (slot < 16)
                return InvPicker.CATEGORY_CONSUMABLE;
            if (slot < 20)
                return InvPicker.CATEGORY_RINGS;
            return InvPicker.CATEGORY_INCANTATIONS;
        }

        /// <summary>
        /// Puts inventory row invIdx into a grid slot. A row sits in only one consumable, ring or
        /// incantation slot; a weapon in an offhand is stored from 128.
        /// </summary>
        void EquipSlot(Character c, int slot, int invIdx)
        {
            CharEquipment.EquippedLoot[] group = slot >= 10 && slot < 16 ? c.equipment.consumable : (slot >= 16 && slot < 20 ? c.equipment.ring : (slot >= 20 ? c.equipment.incantation : null));
            if (group != null)
            {
                foreach (CharEquipment.EquippedLoot e in group)
                {
                    if (e.catalogIdx > -1 && e.invIdx == invIdx)
                        e.Remove(c);
                }
            }
            CharEquipment.EquippedLoot target = GetSlot(c, slot);
            target.SetFromInventory(invIdx, c);
            if ((slot == 5 || slot == 8) && inventory[invIdx].category == 0)
                target.catalogIdx += 128;
            c.equipment.SetTwoHandeds();
            c.anim.SetAnimation("land");
            RefreshEquipped();
        }

        /// <summary>
        /// The slots an item chosen from a list tab may go in, by the pickMode the picker set.
        /// </summary>
        bool PickModeFits(int slot)
        {
            switch (pickMode)
            {
                case 1: return slot == 0;
                case 2: return slot == 1;
                case 4: return slot == 2;
                case 3: return slot == 3;
                case 8: return slot == 5 || slot == 8;
                case 10: return slot >= 20;
                case 11: return slot >= 10 && slot < 16;
                case 12: return slot >= 16 && slot < 20;
                case 14: return slot >= 4 && slot < 10;
            }
            return false;
        }

        void MoveCursor(int dx, int dy)
        {
            int row = 0, col = 0;
            for (int r = 0; r < ROWS.Length; r++)
            {
                int cIdx = System.Array.IndexOf(ROWS[r], selItem);
                if (cIdx > -1)
                {
                    row = r;
                    col = cIdx;
                }
            }
            row = MathHelper.Clamp(row + dy, 0, ROWS.Length - 1);
            col = MathHelper.Clamp(col + dx, 0, ROWS[row].Length - 1);
            selItem = ROWS[row][col];
        }

        void SetCategory(int cat)
        {
            selCategory = cat;
            pickMode = 0;
            if (selCategory == 0)
            {
                invPicker.active = false;
                return;
            }
            invPicker.Activate(TABS[selCategory], -1);
            if (selCategory == TAB_MENU)
            {
                p.menuMgr.curLev = MenuMgr.LEVEL_PAUSE;
                p.menuMgr.transMode = MenuMgr.TRANS_IN;
                p.menuMgr.transFrame = 0f;
            }
        }

        public void Update()
        {
            // The picker runs first; a frame in which it was open belongs to it, so the key that
            // closes it does not reach the grid as well.
            bool pickerWasActive = invPicker.active;
            invPicker.Update();
            if (!active)
            {
                invPicker.active = false;
                alpha -= Game1.frameTime * 10f;
                if (alpha < 0f)
                    alpha = 0f;
            }
            else
            {
                // The frame that opens the inventory holds the same Escape that would close it.
                if (alpha > 0f)
                    UpdateInput(pickerWasActive);
                alpha += Game1.frameTime * 10f;
                if (alpha > 1f)
                    alpha = 1f;
                if (p.keyL3Toggle)
                    showPercent = !showPercent;
            }
            p.stats.percentAlpha = MathHelper.Clamp(p.stats.percentAlpha + (showPercent ? 1f : -1f) * Game1.frameTime * 10f, 0f, 1f);
            for (int i = 0; i < catAlpha.Length; i++)
                catAlpha[i] = MathHelper.Clamp(catAlpha[i] + (i == selCategory ? 1f : -1f) * Game1.frameTime * 10f, 0f, 1f);
        }

        void UpdateInput(bool pickerWasActive)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c == null || p.dialog.active || HUD.IsDialogActive(p))
                return;
            // The menu tab can only be left from the pause menu's own level.
            if ((p.keyCatLeft || p.keyCatRight) && (selCategory != TAB_MENU || p.menuMgr.curLev == MenuMgr.LEVEL_PAUSE))
            {
                Sound.PlaySelect();
                SetCategory((selCategory + (p.keyCatRight ? 1 : TABS.Length - 1)) % TABS.Length);
                return;
            }
            if (selCategory != 0)
            {
                // The list tabs keep their picker open through cancel, which leads back to the grid.
                if (!invPicker.active || (selCategory != TAB_MENU && p.keyBCancel))
                    SetCategory(0);
                return;
            }
            if (pickerWasActive || invPicker.active)
                return;

            if (p.keyLeft)
                MoveCursor(-1, 0);
            else if (p.keyRight)
                MoveCursor(1, 0);
            else if (p.keyUp)
                MoveCursor(0, -1);
            else if (p.keyDown)
                MoveCursor(0, 1);
            if (p.keyLeft || p.keyRight || p.keyUp || p.keyDown)
                Sound.PlaySelect();

            if (p.keyAccept)
            {
                if (pickMode > 0 && !PickModeFits(selItem))
                {
                    Sound.PlayCancel();
                    return;
                }
                Sound.PlayAccept();
                if (pickMode > 0)
                {
                    if (invPicker.pickModeInvIdx > -1 && inventory[invPicker.pickModeInvIdx] != null)
                        EquipSlot(c, selItem, invPicker.pickModeInvIdx);
                    pickMode = 0;
                }
                else
                {
                    invPicker.Activate(GetSlotCategory(c, selItem), GetSlot(c, selItem).invIdx);
                }
            }
            else if (p.keyYToggle && pickMode == 0)
            {
                CharEquipment.EquippedLoot e = GetSlot(c, selItem);
                if (e.catalogIdx > -1)
                {
                    Sound.PlayCancel();
                    e.Remove(c);
                    c.equipment.SetTwoHandeds();
                    RefreshEquipped();
                }
            }
            else if (p.keyBCancel)
            {
                Sound.PlayCancel();
                if (pickMode > 0)
                {
                    pickMode = 0;
                }
                else
                {
                    active = false;
                    PlayerMgr.CloseCoopPlayers(p);
                }
            }
        }

        /// <summary>
        /// The tab strip across the top of the inventory panel.
        /// </summary>
        public void DrawCategoryHeading(Rectangle dRect, float alpha, float scale)
        {
            InvPicker.DrawCategories(p, dRect, alpha, TABS, selCategory, 0f, scale);
        }

        public void Draw(float scale)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c == null)
                return;
            Rectangle dRect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2f - 420f * scale), (int)(MapEdit.ScrollManager.screenSize.Y / 2f - 220f * scale), (int)(400 * scale), (int)(400 * scale));
            dRect = DialogMenuLevel.CoopAdjustRect(dRect, p, 0);

            if (selCategory == 0)
            {
                InterfaceRender.DrawRect(dRect, alpha * 0.7f);
                DrawCategoryHeading(dRect, alpha, scale);
                for (int r = 0; r < ROWS.Length; r++)
                {
                    for (int i = 0; i < ROWS[r].Length; i++)
                    {
                        int slot = ROWS[r][i];
                        Vector2 loc = new Vector2(dRect.X + (48 + i * 60) * scale, dRect.Y + (96 + r * 60) * scale);
                        Rectangle cell = new Rectangle((int)(loc.X - 28 * scale), (int)(loc.Y - 28 * scale), (int)(56 * scale), (int)(56 * scale));
                        if (!invPicker.active && MouseMgr.IsMouseInRect(p, cell))
                        {
                            selItem = slot;
                            if (MouseMgr.isClick)
                                p.keyQueueAccept = true;
                            if (MouseMgr.isRightClick)
                                p.keyQueueYOption = true;
                        }
                        InterfaceRender.DrawRect(cell, alpha * (slot == selItem ? 0.9f : 0.3f), slot == selItem && pickMode > 0 ? 2 : 1);
                        if (slot == selItem)
                            selVector = loc;
                        CharEquipment.EquippedLoot e = GetSlot(c, slot);
                        if (e.invIdx > -1 && e.catalogIdx > -1 && inventory[e.invIdx] != null)
                            InterfaceRender.DrawItem(loc, inventory[e.invIdx], alpha, 0.4f * scale, p, c, true, inventory[e.invIdx].count);
                    }
                }
                CharEquipment.EquippedLoot sel = GetSlot(c, selItem);
                if (sel.invIdx > -1 && sel.catalogIdx > -1 && inventory[sel.invIdx] != null)
                    Text.DrawText(inventory[sel.invIdx].GetName(), new Vector2(dRect.X + 20 * scale, dRect.Bottom - 24 * scale), new Color(1f, 1f, 1f, alpha), 0.5f * scale, Text.LEFT);
            }

            if (invPicker.alpha > 0f)
                invPicker.Draw(scale, dRect);
        }
    }
}
