using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using LootEdit;
using LootEdit.loot;
using MonsterEdit.monsters;
using ProjectTower.player;
using ProjectTower.steam;

namespace ProjectTower.character
{
    /// <summary>
    /// What a character wears and holds, and its looks. loadout[set, column] holds two sets of
    /// main hand (0), offhand (1) and ammo or spell (2); loadoutIdx picks the set in use. A weapon
    /// in the offhand column is stored with catalogIdx raised by 128, so indices below 128 there
    /// are shields (category 1). Each slot names a catalog entry and, for a player, the inventory
    /// row it came from.
    /// </summary>
    public class CharEquipment
    {
        public class EquippedLoot
        {
            public int invIdx = -1;
            public int catalogIdx = -1;
            public int category = -1;

            public void SetAndAddToInventory(int category, string name, Character c)
            {
                SetAndAddToInventory(category, name, c, true);
            }

            /// <summary>
            /// Equips the catalog item called name (a category of -1 takes the one the catalog
            /// finds it in) and, for a player, adds it to the inventory; an empty or unknown name
            /// empties the slot. A name may carry a count as "name/count" ("waterpot/5"), as
            /// drops do. notify is handed to PlayerInv.Add.
            /// </summary>
            public void SetAndAddToInventory(int category, string name, Character c, bool notify)
            {
                int count = 1;
                if (name != null && name.Contains("/"))
                {
                    string[] multi = name.Split('/');
                    name = multi[0];
                    count = Convert.ToInt32(multi[1]);
                }
                SetForNPC(category, name);
                if (catalogIdx < 0 || c == null || c.playerIdx < 0) return;
                InvLoot invLoot = new InvLoot();
                invLoot.InitFromName(name);
                invIdx = c.GetPlayer().playerInv.Add(invLoot, notify, count);
            }

            /// <summary>
            /// Equips inventory row invIdx of the character's player.
            /// </summary>
            public void SetFromInventory(int invIdx, Character c)
            {
                Clear();
                if (invIdx < 0 || c == null || c.playerIdx < 0) return;
                InvLoot invLoot = c.GetPlayer().playerInv.inventory[invIdx];
                if (invLoot == null) return;
                this.invIdx = invIdx;
                catalogIdx = invLoot.catalogIdx;
                category = invLoot.category;
            }

            /// <summary>
            /// Equips the catalog item called name without an inventory row.
            /// </summary>
            public void SetForNPC(int category, string name)
            {
                Clear();
                this.category = category;
                if (string.IsNullOrEmpty(name)) return;
                for (int i = 0; i < LootCatalog.category.Length; i++)
                {
                    if (category > -1 && i != category) continue;
                    for (int j = 0; j < LootCatalog.category[i].loot.Length; j++)
                    {
                        if (LootCatalog.category[i].loot[j].name == name)
                        {
                            this.category = i;
                            catalogIdx = j;
                            return;
                        }
                    }
                }
            }

            public void Remove(Character c)
            {
                Clear();
            }

            internal void Clear()
            {
                invIdx = -1;
                catalogIdx = -1;
            }

            internal void CopyFrom(EquippedLoot e)
            {
                invIdx = e.invIdx;
                catalogIdx = e.catalogIdx;
                category = e.category;
            }

            internal void Write(BinaryWriter writer)
            {
                writer.Write(invIdx);
                writer.Write(catalogIdx);
                writer.Write(category);
            }

            internal void Read(BinaryReader reader)
            {
                invIdx = reader.ReadInt32();
                catalogIdx = reader.ReadInt32();
                category = reader.ReadInt32();
            }

            internal LootDef GetDef()
            {
                int cat = category;
                int idx = catalogIdx;
                if (cat == 0 && idx >= 128) idx -= 128;
                if (cat < 0 || cat >= LootCatalog.category.Length || idx < 0 || idx >= LootCatalog.category[cat].loot.Length) return null;
                return LootCatalog.category[cat].loot[idx];
            }
        }

        private Character c;

        public bool active;
        public EquippedLoot[,] loadout;
        public int loadoutIdx;
        public bool[] twoHanded;
        public EquippedLoot helm, armor, gloves, boots;
        public EquippedLoot[] ring;
        public EquippedLoot[] consumable;
        public EquippedLoot[] incantation;

        public int selConsumable, selIncantation, selectedUseRow;
        public int useConsumable, useIncantation, useUseRow;
        public int usePickerConsumableInvIdx = -1;

        public int hair, hairColor, beard, beardColor, eyeColor, skinIdx, skinClass;
        public int propCreed = -1;

        public CharEquipment(Character c)
        {
            this.c = c;
            loadout = new EquippedLoot[2, 3];
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++) loadout[i, j] = new EquippedLoot();
            }
            twoHanded = new bool[2];
            helm = new EquippedLoot();
            armor = new EquippedLoot();
            gloves = new EquippedLoot();
            boots = new EquippedLoot();
            ring = NewSlots(4);
            consumable = NewSlots(6);
            incantation = NewSlots(6);
        }

        private static EquippedLoot[] NewSlots(int count)
        {
            EquippedLoot[] slots = new EquippedLoot[count];
            for (int i = 0; i < count; i++) slots[i] = new EquippedLoot();
            return slots;
        }

        /// <summary>
        /// Every slot in a fixed order: the loadouts, then helm, armor, gloves, boots, rings,
        /// consumables and incantations.
        /// </summary>
        private EquippedLoot[] AllSlots()
        {
            EquippedLoot[] all = new EquippedLoot[6 + 4 + ring.Length + consumable.Length + incantation.Length];
            int n = 0;
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++) all[n++] = loadout[i, j];
            }
            all[n++] = helm; all[n++] = armor; all[n++] = gloves; all[n++] = boots;
            foreach (EquippedLoot e in ring) all[n++] = e;
            foreach (EquippedLoot e in consumable) all[n++] = e;
            foreach (EquippedLoot e in incantation) all[n++] = e;
            return all;
        }

        private int[] GetInts()
        {
            return new int[] { loadoutIdx, selConsumable, selIncantation, selectedUseRow, useConsumable, useIncantation, useUseRow,
                hair, hairColor, beard, beardColor, eyeColor, skinIdx, skinClass, propCreed };
        }

        private void SetInts(int[] v)
        {
            loadoutIdx = v[0]; selConsumable = v[1]; selIncantation = v[2]; selectedUseRow = v[3];
            useConsumable = v[4]; useIncantation = v[5]; useUseRow = v[6];
            hair = v[7]; hairColor = v[8]; beard = v[9]; beardColor = v[10]; eyeColor = v[11];
            skinIdx = v[12]; skinClass = v[13]; propCreed = v[14];
        }

        public void CopyFrom(CharEquipment e)
        {
            active = e.active;
            SetInts(e.GetInts());
            twoHanded[0] = e.twoHanded[0];
            twoHanded[1] = e.twoHanded[1];
            usePickerConsumableInvIdx = e.usePickerConsumableInvIdx;
            EquippedLoot[] mine = AllSlots(), theirs = e.AllSlots();
            for (int i = 0; i < mine.Length; i++) mine[i].CopyFrom(theirs[i]);
        }

        public void Write(BinaryWriter writer)
        {
            foreach (int v in GetInts()) writer.Write(v);
            writer.Write(twoHanded[0]);
            writer.Write(twoHanded[1]);
            foreach (EquippedLoot e in AllSlots()) e.Write(writer);
        }

        public void Read(BinaryReader reader)
        {
            int[] v = GetInts();
            for (int i = 0; i < v.Length; i++) v[i] = reader.ReadInt32();
            SetInts(v);
            twoHanded[0] = reader.ReadBoolean();
            twoHanded[1] = reader.ReadBoolean();
            foreach (EquippedLoot e in AllSlots()) e.Read(reader);
        }

        /// <summary>
        /// What a ghost or pilgrim draws, in 32 characters so that it fits the 8 ints of a board
        /// entry: the flags (active, loadoutIdx, twoHanded) with propCreed, the looks, then catalog
        /// index and category of helm, armor, gloves, boots, the set in use and the offhand of the
        /// other set. Each value is raised by one, so -1 is 0, in the digits of SteamDataConversion.
        /// </summary>
        public string SerializeToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append(SteamDataConversion.Int8ToString((active ? 1 : 0) + loadoutIdx * 2 + (twoHanded[0] ? 4 : 0) + (twoHanded[1] ? 8 : 0) + (propCreed + 1) * 16));
            foreach (int v in new int[] { hair, hairColor, beard, beardColor, eyeColor, skinIdx, skinClass }) s.Append(SteamDataConversion.Int8ToString(v + 1));
            foreach (EquippedLoot e in WornSlots())
                s.Append(SteamDataConversion.Int16ToString(e.catalogIdx + 1)).Append(SteamDataConversion.Int8ToString(e.category + 1));
            return s.ToString();
        }

        public void InitFromString(string str)
        {
            int flags = SteamDataConversion.StringToInt8(str, 0);
            loadoutIdx = (flags >> 1) & 1;
            active = (flags & 1) != 0; twoHanded[0] = (flags & 4) != 0; twoHanded[1] = (flags & 8) != 0;
            propCreed = (flags >> 4) - 1;
            int[] v = new int[7];
            for (int i = 0; i < v.Length; i++) v[i] = SteamDataConversion.StringToInt8(str, 1 + i) - 1;
            hair = v[0]; hairColor = v[1]; beard = v[2]; beardColor = v[3]; eyeColor = v[4]; skinIdx = v[5]; skinClass = v[6];
            foreach (EquippedLoot e in AllSlots()) e.Clear();
            EquippedLoot[] worn = WornSlots();
            for (int i = 0; i < worn.Length; i++)
            {
                worn[i].catalogIdx = SteamDataConversion.StringToInt16(str, 8 + i * 3) - 1;
                worn[i].category = SteamDataConversion.StringToInt8(str, 10 + i * 3) - 1;
            }
        }

        private EquippedLoot[] WornSlots()
        {
            return new EquippedLoot[] { helm, armor, gloves, boots, loadout[loadoutIdx, 0], loadout[loadoutIdx, 1], loadout[loadoutIdx, 2], loadout[1 - loadoutIdx, 1] };
        }

        /// <summary>
        /// An enemy from the catalog starts with nothing equipped.
        /// </summary>
        public void SetForNPC(MonsterDef def)
        {
            foreach (EquippedLoot e in AllSlots()) e.Clear();
            loadoutIdx = 0;
            SetTwoHandeds();
        }

        /// <summary>
        /// A set is held two-handed when its main hand holds a weapon and its offhand is empty.
        /// </summary>
        public void SetTwoHandeds()
        {
            for (int i = 0; i < 2; i++)
            {
                twoHanded[i] = loadout[i, 0].catalogIdx > -1 && loadout[i, 1].catalogIdx < 0;
            }
        }

        public bool IsEquippedLoot(int invIdx)
        {
            if (invIdx < 0) return false;
            foreach (EquippedLoot e in AllSlots())
            {
                if (e.invIdx == invIdx && e.catalogIdx > -1) return true;
            }
            return false;
        }

        /// <summary>
        /// False while a texture of something worn or held is still streaming in.
        /// </summary>
        public bool IsContentLoaded()
        {
            foreach (EquippedLoot e in AllSlots())
            {
                LootDef def = e.GetDef();
                if (def != null && def.texIdx > -1 && !texturesheet.Textures.tex[def.texIdx].IsLoaded()) return false;
            }
            return true;
        }

        public bool HasSwordShieldLoadout()
        {
            return HasSwordShieldLoadout(loadoutIdx);
        }

        /// <summary>
        /// A weapon in the main hand and a shield (offhand index below 128) in the offhand.
        /// </summary>
        public bool HasSwordShieldLoadout(int set)
        {
            return loadout[set, 0].catalogIdx > -1 && loadout[set, 1].catalogIdx > -1 && loadout[set, 1].catalogIdx < 128;
        }

        /// <summary>
        /// An attack with column idx needs nothing, except that a usable item (category 4) must
        /// have some left in the player's inventory.
        /// </summary>
        public bool CanAttack(int idx)
        {
            if (idx < 0 || idx > 2) return true;
            EquippedLoot e = loadout[loadoutIdx, idx];
            if (e.catalogIdx < 0 || e.category != 4) return true;
            if (c == null || c.playerIdx < 0) return true;
            if (e.invIdx < 0) return false;
            InvLoot invLoot = c.GetPlayer().playerInv.inventory[e.invIdx];
            return invLoot != null && invLoot.count > 0;
        }

        /// <summary>
        /// The offhand holds a weapon (stored from 128).
        /// </summary>
        public bool Crossbow()
        {
            return active && loadout[loadoutIdx, 1].catalogIdx >= 128;
        }

        /// <summary>
        /// A torch (type 15) in the offhand doesn't attack; a wand (16) always can; anything else
        /// shoots the ammo column, which must hold something with some left.
        /// </summary>
        public bool CanOffhandAttack()
        {
            LootDef def = loadout[loadoutIdx, 1].GetDef();
            if (def == null || loadout[loadoutIdx, 1].catalogIdx < 128) return false;
            if (def.type == 15) return false;
            if (def.type == 16) return true;
            EquippedLoot ammo = loadout[loadoutIdx, 2];
            if (ammo.catalogIdx < 0) return false;
            if (c == null || c.playerIdx < 0) return true;
            if (ammo.invIdx < 0) return false;
            InvLoot invLoot = c.GetPlayer().playerInv.inventory[ammo.invIdx];
            return invLoot != null && invLoot.count > 0;
        }

        /// <summary>
        /// Blocking takes an offhand that isn't a weapon: a shield, or nothing.
        /// </summary>
        public bool CanBlock()
        {
            return loadout[loadoutIdx, 1].catalogIdx < 128;
        }

        /// <summary>
        /// Buffing works on the weapon in the main hand, so there must be one.
        /// </summary>
        public bool CanBuff()
        {
            return loadout[loadoutIdx, 0].catalogIdx > -1;
        }

        /// <summary>
        /// An attack with column idx casts when the column after it holds a spell (category 5);
        /// a cast costs the character's cast minimum. Otherwise it costs nothing.
        /// </summary>
        public float GetSpellCost(Character c, int idx)
        {
            if (idx < 0 || idx + 1 > 2) return 0f;
            EquippedLoot spell = loadout[loadoutIdx, idx + 1];
            if (spell.catalogIdx < 0 || spell.category != 5) return 0f;
            return c.stats.GetCastMin();
        }

        /// <summary>
        /// The first empty slot, as (set, column), that lootDef can go in, looking in the set in
        /// use first: weapons go in the main hand then the offhand, shields (category 1) in the
        /// offhand, anything else in the third column. (-1, -1) when none is free.
        /// </summary>
        public Vector2 GetAvailableLoadoutSlot(LootDef lootDef)
        {
            int cat = -1;
            for (int i = 0; i < LootCatalog.category.Length && cat < 0; i++)
            {
                if (Array.IndexOf(LootCatalog.category[i].loot, lootDef) > -1) cat = i;
            }
            int[] columns = cat == 0 ? new int[] { 0, 1 } : (cat == 1 ? new int[] { 1 } : new int[] { 2 });
            for (int k = 0; k < 2; k++)
            {
                int set = k == 0 ? loadoutIdx : 1 - loadoutIdx;
                foreach (int col in columns)
                {
                    if (loadout[set, col].catalogIdx < 0) return new Vector2(set, col);
                }
            }
            return new Vector2(-1, -1);
        }
    }
}
