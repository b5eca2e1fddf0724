using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.sanctuary;

namespace ProjectTower.player.dialog.levels
{
    /// <summary>
    /// Offerings at the idol of the sanctuary the player stands in (dialog level 0): the statue
    /// materials the player carries, listed like a shop. Offering one spends it and brings that
    /// merchant into a free slot of the sanctuary.
    /// </summary>
    public class IconOffer : DialogMenuLevel
    {
        public const int TYPE_STANDING = 0;

        public int type;
        public int selItem;
        public LootEdit.LootDef[] lootDef;
        InvLoot[] invLoot;
        float[] itemAlpha;

        /// <summary>
        /// Start with empty arrays so Draw and SelectedUpdate before Init see zero entries rather
        /// than null.
        /// </summary>
        public IconOffer()
        {
            hijackDraw = true;
            hijackUpdate = true;
            showParent = DialogMenuMgr.LEVEL_ICON_MAIN;
            item = new DialogMenuItem[0];
            lootDef = new LootEdit.LootDef[0];
            invLoot = new InvLoot[0];
            itemAlpha = new float[0];
        }

        /// <summary>
        /// Rebuilds lootDef and invLoot as parallel arrays: entry i of one is entry i of the other.
        /// Only category 7 loot whose def flags give a statue merchant above 0 is listed. selItem
        /// returns to 0.
        /// </summary>
        public void Init(int type, Player p)
        {
            this.type = type;
            selItem = 0;
            List<LootEdit.LootDef> defs = new List<LootEdit.LootDef>();
            List<InvLoot> loots = new List<InvLoot>();
            for (int i = 0; i < p.playerInv.inventory.Length; i++)
            {
                InvLoot loot = p.playerInv.inventory[i];
                if (loot == null || loot.category != 7)
                    continue;
                // catalogIdx indexes the category 7 catalog, which is why other categories are
                // skipped first.
                LootEdit.LootDef def = LootEdit.loot.LootCatalog.category[7].loot[loot.catalogIdx];
                if (Sanctuary.GetStatueMerchant(def.flags) > 0)
                {
                    defs.Add(def);
                    loots.Add(loot);
                }
            }
            lootDef = defs.ToArray();
            invLoot = loots.ToArray();
            // One fade value per entry, each starting at 0.
            itemAlpha = new float[lootDef.Length];
        }

        public override void SelectedUpdate(Player p)
        {
            // Input is ignored while a level transition runs, so a key cannot act on both the old
            // and the new level.
            if (p.dialog.menuMgr.transMode != DialogMenuMgr.TRANS_NONE)
                return;
            if (p.keyLeft && selItem > 0)
                selItem--;
            if (p.keyRight && selItem < lootDef.Length - 1)
                selItem++;
            if (p.keyUp)
                selItem = System.Math.Max(selItem - 4, 0);
            if (p.keyDown)
                selItem = System.Math.Max(System.Math.Min(selItem + 4, lootDef.Length - 1), 0);
            if (p.keyLeft || p.keyRight || p.keyUp || p.keyDown)
                Sound.PlaySelect();
            for (int i = 0; i < itemAlpha.Length; i++)
                itemAlpha[i] = MathHelper.Clamp(itemAlpha[i] + (i == selItem ? 10f : -10f) * Game1.frameTime, 0f, 1f);

            // On an empty list selItem is 0 and Length is 0, so accept does nothing.
            if (p.keyAccept && selItem < lootDef.Length)
                Offer(p);
            else if (p.keyBCancel)
            {
                Sound.PlayCancel();
                p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
            }
        }

        /// <summary>
        /// The merchant is added before anything is spent. Without a sanctuary or character, or
        /// when AddMerchant returns below 0, the material is kept and only the cancel sound plays.
        /// </summary>
        void Offer(Player p)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            int sanc = c == null ? -1 : MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
            if (sanc < 0 || MapMgr.sanctuaryMgr.sanctuaries[sanc].update.AddMerchant(Sanctuary.GetStatueMerchant(lootDef[selItem].flags)) < 0)
            {
                Sound.PlayCancel();
                return;
            }
            Sound.PlayAccept();
            Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanc];
            // invLoot[selItem] must be read before Init rebuilds the arrays below.
            p.playerInv.UseMaterialDef(invLoot[selItem].category, invLoot[selItem].catalogIdx);
            s.RefreshChar(p);
            MapMgr.sanctuaryMgr.GetSanctuaryCreed(p);
            p.WriteCharSave(c);
            // The spent material may have left the inventory, so the lists are rebuilt to keep
            // indices matching it.
            Init(type, p);
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
        }

        public override void Draw(Player p, float scale)
        {
            if (alpha <= 0f)
                return;
            // The panel slides right by up to 10 pixels as alpha rises. Only its size is scaled,
            // after the co-op adjustment.
            Rectangle rect = new Rectangle((int)(ScrollManager.screenSize.X / 2f + alpha * 10f), (int)(ScrollManager.screenSize.Y / 2f - 200f * scale), 520, 370);
            rect = CoopAdjustRect(rect, p, 0);
            rect.Width = (int)(rect.Width * scale);
            rect.Height = (int)(rect.Height * scale);
            InterfaceRender.DrawRect(new Rectangle(rect.X, (int)(rect.Bottom + 5f * scale), rect.Width, (int)(50f * scale)), alpha);
            Text.DrawText(InvPicker.strs[InvPicker.STRING_SELECT], new Vector2(rect.X + 20f * scale, rect.Bottom + 30f * scale), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 0, p, 1);
            Text.DrawText(InvPicker.strs[InvPicker.STRING_CLOSE], new Vector2(rect.X + 240f * scale, rect.Bottom + 30f * scale), new Color(1f, 1f, 1f, alpha), 0.45f * scale, 0, p, 1);
            InvPicker.DrawList(rect, alpha, p, lootDef, invLoot, 0f, itemAlpha, null, scale);
            Character c = CharMgr.GetPlayerCharacter(p);
            if (c != null && selItem < lootDef.Length)
                InvPicker.DrawItemInfo(rect, selItem, 0f, alpha, lootDef, invLoot, 1, p, c, scale);
        }
    }
}
