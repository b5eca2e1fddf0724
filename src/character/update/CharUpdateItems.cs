/*
 * Starts using the selected consumable or incantation. StartUseItem first moves the selection to
 * the first occupied belt slot, then checks the item against the player's inventory and current
 * conditions. StartUseConsumableItem maps each consumable flag to its animation or dialog. Each
 * path only sets an animation with c.draw.consumableIdx, opens a dialog or plays a sound.
 */
#region using

using Microsoft.Xna.Framework;

using ProjectTower.player;
using ProjectTower.player.dialog.levels;
using ProjectTower.character;
using ProjectTower.audio;
using ProjectTower.map;
using ProjectTower.sanctuary;
using ProjectTower.particles;
using ProjectTower.config;
using ProjectTower.gamestate;
using LootEdit;
using LootEdit.loot;
using MonsterEdit;
#endregion

namespace ProjectTower.character.update
{
    public class CharUpdateItems
    {
        /// <summary>
        /// The character whose equipment and animation are changed.
        /// </summary>
        Character c;

        public CharUpdateItems(Character c)
        {
            this.c = c;
        }

        public void StartUseItem()
        {
            // Air state is read before anything changes, because it picks between ground and air
            // animations later.
            bool doAir = c.state == Character.STATE_AIR;
            c.equipment.usePickerConsumableInvIdx = -1;
            // The twelve belt slots form one ring: 0 to 5 are consumables, 6 to 11 incantations.
            // Starting at the current selection, it walks forward and selects the first slot
            // holding a catalog item, so incantation 5 (slot 11) wraps to consumable 0 next. If
            // every slot is empty, the selection is left as it was.
            int i = c.equipment.selectedUseRow == 0 ? c.equipment.selConsumable : c.equipment.selIncantation + 6;
            for (int attempt = 0; attempt < 12; attempt++)
            {
                if (i < 6)
                {
                    if (c.equipment.consumable[i].catalogIdx > -1)
                    {
                        c.equipment.selectedUseRow = 0;
                        c.equipment.selConsumable = i;
                        break;
                    }
                }
                else
                {
                    if (c.equipment.incantation[i - 6].catalogIdx > -1)
                    {
                        c.equipment.selectedUseRow = 1;
                        c.equipment.selIncantation = i - 6;
                        break;
                    }
                }
                i = (i + 1) % 12;
            }
            if (c.equipment.selectedUseRow == 0)
            {//consumables
                // The item must be inside category 4's range and linked to an inventory entry.
                // useConsumable and useUseRow are set before the player and stock checks, so they
                // change even when the use stops at those checks.
                if (c.equipment.consumable[c.equipment.selConsumable].catalogIdx > -1 && c.equipment.consumable[c.equipment.selConsumable].catalogIdx < LootCatalog.category[4].loot.Length &&
                    c.equipment.consumable[c.equipment.selConsumable].invIdx > -1)
                {
                    c.equipment.useConsumable = c.equipment.selConsumable;
                    c.equipment.useUseRow = c.equipment.selectedUseRow;
                    Player p = c.GetPlayer();
                    if (p == null)
                        return;
                    InvLoot inv = p.playerInv.inventory[c.equipment.consumable[c.equipment.selConsumable].invIdx];
                    if (inv == null)
                        return;
                    if (inv.count <= 0)
                        return;
                    if (inv.category == (int)LootCategories.Consumables)
                    {
                        LootDef lDef = LootCatalog.category[(int)LootCategories.Consumables].loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx];

                        // if you are using this item, but you are self desecrating, and a sanctuary is currently in use.. then force fail!
                        int creedUsable = -1;
                        // Inside a sanctuary, a claim of 1000 or more refers to sanctuary index
                        // claim - 1000. If that sanctuary is not a shrine and the player has no
                        // level in its creed, creedUsable takes the equipped creed-usable value.
                        int sanctIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                        if (sanctIn > -1)
                        {
                            int sanctClaim = MapMgr.sanctuaryMgr.GetSanctuaryClaim(p, sanctIn);
                            if (sanctClaim >= 1000 &&
                                !MapMgr.sanctuaryMgr.sanctuaries[sanctClaim - 1000].shrine &&
                                p.creedLevel[MapMgr.sanctuaryMgr.sanctuaries[sanctClaim - 1000].creed] <= 0) // ths sanctuary has an idol that is too low
                            {
                                creedUsable = p.playerInv.GetEquippedCreedusable();
                            }
                        }
                        // An item whose flags equal creedUsable takes the desecration path, where
                        // only flags 58 and 85 act. Any item whose flags differ goes through
                        // StartUseConsumableItem.
                        if (creedUsable == lDef.flags)
                        {
                            switch (lDef.flags)
                            {
                                case 58:
                                case 85:
                                    {
                                        // values[0] gives the index to draw. The character snaps
                                        // 69 units to the side of the sanctuary behind its facing,
                                        // so it faces the sanctuary, and stops moving.
                                        int type = (int)LootCatalog.category[(int)LootCategories.Consumables].
                                            loot[c.equipment.consumable[c.equipment.selConsumable].catalogIdx].values[0];
                                        c.equipment.useConsumable = c.equipment.selConsumable;
                                        c.anim.SetAnimation("desec");
                                        Sanctuary sanctuary = MapMgr.sanctuaryMgr.sanctuaries[sanctIn];
                                        float offset = 69f;
                                        if (c.face == Character.FACE_RIGHT)
                                        {
                                            c.loc.X = sanctuary.loc.X - offset;
                                        }
                                        else
                                        {
                                            c.loc.X = sanctuary.loc.X + offset;
                                        }
                                        c.traj = new Vector2();
                                        c.draw.consumableIdx = type;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            StartUseConsumableItem(lDef, doAir, p, sanctIn);
                        }
                    }
                }
            }
            else if (c.equipment.selectedUseRow == 1)
            {//incantaions
                if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx > -1 &&
                    c.equipment.incantation[c.equipment.selIncantation].invIdx > -1)
                {
                    // As with consumables, useIncantation and useUseRow are set before the player
                    // and inventory checks.
                    c.equipment.useIncantation = c.equipment.selIncantation;
                    c.equipment.useUseRow = c.equipment.selectedUseRow;
                    Player p = c.GetPlayer();
                    if (p == null)
                        return;
                    InvLoot inv = p.playerInv.inventory[c.equipment.incantation[c.equipment.selIncantation].invIdx];
                    if (inv == null)
                        return;
                    if (inv.category == (int)LootCategories.Incantations)
                    {
                        if (c.equipment.incantation[c.equipment.selIncantation].catalogIdx < LootCatalog.category[(int)LootCategories.Incantations].loot.Length)
                        {
                            LootDef lDef = LootCatalog.category[(int)LootCategories.Incantations].loot[c.equipment.incantation[c.equipment.selIncantation].catalogIdx];
                            bool isValid = true;
                            // While equipment is active, the incantation must be fully equippable,
                            // which is Equippable returning 2.
                            if (c.equipment.active)
                            {
                                isValid = p.stats.Equippable(lDef, -1) == 2;
                            }
                            // Heal spells also need CanBuff while equipment is active.
                            if (lDef.flags == Magic.FLAGS_HEAL ||
                                lDef.flags == Magic.FLAGS_GREAT_HEAL)
                            {
                                if (c.equipment.active && !c.equipment.CanBuff())
                                {
                                    isValid = false;
                                }
                            }
                            // Revive only works in coop when the partner's dyingFrame is above
                            // zero. Solo, it is always invalid.
                            if (lDef.flags == Magic.FLAGS_REVIVE)
                            {
                                if (GameStateManager.coopPlayerIdx > -1)
                                {
                                    // The partner is the main player when this character is the
                                    // coop player, otherwise the coop player.
                                    Player p2 = c.playerIdx == GameStateManager.coopPlayerIdx ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetCoopPlayer();
                                    if (CharMgr.GetPlayerCharacter(p2).dyingFrame <= 0)
                                    {
                                        isValid = false;
                                    }
                                }
                                else
                                {
                                    isValid = false;
                                }
                            }
                            // Casting also needs GetCanCast, and a failed check does nothing.
                            // Elemental and holy types play their sound, then chant or fchant
                            // starts with a mouth animation in a random mouthMode from
                            // GetRandomInt(5, 10).
                            if (c.stats.GetCanCast() && isValid)
                            {
                                switch (lDef.type)
                                {
                                    case Magic.TYPE_ELEMENTAL_INCANTATION:
                                        Sound.Play3DSound("magic", c.loc, 0);
                                        break;
                                    case Magic.TYPE_HOLY_INCANTATION:
                                        Sound.Play3DSound("holy", c.loc, 0);
                                        break;
                                }
                                if (doAir)
                                {
                                    c.anim.SetAnimation("fchant");
                                }
                                else
                                {
                                    c.anim.SetAnimation("chant");
                                }
                                c.anim.mouthFrame = .5f;
                                c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                                c.anim.mouthAngle = 0;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Picks the animation or dialog for a consumable by its flags, with values[0] as the index
        /// stored in c.draw.consumableIdx. Most cases need the character on the ground and do
        /// nothing in the air. Flags that no case lists do nothing.
        /// </summary>
        public void StartUseConsumableItem(LootDef lDef, bool air, Player p, int sanctIn)
        {
            int consumableIdx = (int)lDef.values[0];
            switch (lDef.flags)
            {
                case (int)ConsumablesFlags.Estus:
                case (int)ConsumablesFlags.NumberFlask:
                case (int)ConsumablesFlags.FlameTainted:
                case (int)ConsumablesFlags.Phial:
                case (int)ConsumablesFlags.EmptyPhial:
                case (int)ConsumablesFlags.Hater:
                case (int)ConsumablesFlags.Flail:
                case (int)ConsumablesFlags.Harvester:
                case (int)ConsumablesFlags.Cracked:
                case (int)ConsumablesFlags.DefaultFlask:
                case (int)ConsumablesFlags.HolyWater:
                case (int)ConsumablesFlags.Thorn:
                case (int)ConsumablesFlags.Chasm:
                case (int)ConsumablesFlags.Luck:
                case (int)ConsumablesFlags.Flameless:
                    if (!air)
                    {
                        c.anim.SetAnimation("potion");//continue
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // Opens the bell travel confirmation, closes the inventory and passes the
                // consumable index with the normal bell type.
                case (int)ConsumablesFlags.BellOfMemory:
                    if (!air)
                    {
                        p.dialog.Activate(ProjectTower.player.dialog.DialogMenuMgr.LEVEL_BELL_TRAVEL_YOU_SURE, -1);
                        p.playerInv.active = false;
                        ((BellTravelYouSure)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_BELL_TRAVEL_YOU_SURE]).Init(p, consumableIdx, BellTravelYouSure.TYPE_NORMAL_BELL);
                    }
                    break;
                // Works only for the main player inside a non-shrine sanctuary whose creed is
                // above 0 and whose desecrationFrame is not running, with the player's level in
                // that creed below 1. No ground check applies.
                case (int)ConsumablesFlags.FuckItRelic:
                    if (p.ID != GameStateManager.mainPlayerIdx || sanctIn <= -1 ||
                        MapMgr.sanctuaryMgr.sanctuaries[sanctIn].shrine ||
                        MapMgr.sanctuaryMgr.sanctuaries[sanctIn].creed <= 0 ||
                        MapMgr.sanctuaryMgr.sanctuaries[sanctIn].desecrationFrame > 0 ||
                        p.creedLevel[MapMgr.sanctuaryMgr.sanctuaries[sanctIn].creed] >= 1)
                    {
                        return;
                    }
                    c.anim.SetAnimation("crystal");
                    c.draw.consumableIdx = consumableIdx;
                    break;
                // Only the coop player on the ground, using the same confirmation menu with type
                // 1.
                case (int)ConsumablesFlags.CarvingBellOfMimicry:
                    if (!air && p.ID == GameStateManager.coopPlayerIdx)
                    {
                        p.dialog.Activate(ProjectTower.player.dialog.DialogMenuMgr.LEVEL_BELL_TRAVEL_YOU_SURE, -1);
                        p.playerInv.active = false;
                        ((BellTravelYouSure)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_BELL_TRAVEL_YOU_SURE]).Init(p, consumableIdx, 1);
                    }
                    break;
                case (int)ConsumablesFlags.Red:
                case (int)ConsumablesFlags.RedDried:
                case (int)ConsumablesFlags.Green:
                    if (!air)
                    {
                        c.anim.SetAnimation("eat");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                case (int)ConsumablesFlags.BlastHorn:
                case (int)ConsumablesFlags.BlastHornWhirl:
                case (int)ConsumablesFlags.FalseWord:
                    if (!air)
                    {
                        c.anim.SetAnimation("horn");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                case (int)ConsumablesFlags.Crystallizer:
                case (int)ConsumablesFlags.CrystallizerWill:
                case (int)ConsumablesFlags.RemoveCurse:
                    if (!air)
                    {
                        c.anim.SetAnimation("crystal");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // Only on the ground, outside a sanctuary, outside pvp and in coop, while the
                // other player's character has hp above 0.
                case (int)ConsumablesFlags.CarvingBellOfCall:
                    if (!air && sanctIn == -1 && !GameStateManager.pvpMode &&
                        GameStateManager.coopPlayerIdx > -1 && CharMgr.GetPlayerCharacter(p.ID == GameStateManager.mainPlayerIdx ? PlayerMgr.GetCoopPlayer() :  PlayerMgr.GetMainPlayer()).hp > 0)
                    {
                        c.anim.SetAnimation("crystal");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                case (int)ConsumablesFlags.PaleShroud:
                case (int)ConsumablesFlags.CrackedEffigy:
                    if (!air)
                    {
                        c.anim.SetAnimation("rub");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // Throwables work in the air too, with fthrow instead of throw.
                case (int)ConsumablesFlags.Mugweed:
                case (int)ConsumablesFlags.MugweedAddled:
                case (int)ConsumablesFlags.Pot:
                case (int)ConsumablesFlags.Bomb:
                    {
                        if (air)
                        {
                            c.anim.SetAnimation("fthrow");
                        }
                        else
                        {
                            c.anim.SetAnimation("throw");
                        }
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // These use the d-prefixed throw animations, again in the air or on the ground.
                case (int)ConsumablesFlags.ShatterPot:
                case (int)ConsumablesFlags.ShatterPotAlt:
                case (int)ConsumablesFlags.LightningPot:
                case (int)ConsumablesFlags.Blizzardgourd:
                case (int)ConsumablesFlags.AutonomousPot:
                case (int)ConsumablesFlags.AutonomousPotAlt:
                    {
                        if (air)
                        {
                            c.anim.SetAnimation("dfthrow");
                        }
                        else
                        {
                            c.anim.SetAnimation("dthrow");
                        }
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // The coop player only hears the cancel sound. The main player, outside a
                // sanctuary and on the ground, gets the message dialog. Its icon is set before
                // Init, and a sanctuary plays cancel instead.
                case (int)ConsumablesFlags.BlastBarrel:
                case (int)ConsumablesFlags.BlastPowder:
                    if (p.ID == GameStateManager.coopPlayerIdx)
                    {
                        Sound.PlayCancel();
                    }
                    else
                    {
                        if (sanctIn == -1)
                        {
                            if (!air)
                            {
                                p.dialog.Activate(ProjectTower.player.dialog.DialogMenuMgr.LEVEL_WRITE_MESSAGE, -1);
                                p.playerInv.active = false;
                                ((WriteMessage)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_WRITE_MESSAGE]).icon = consumableIdx;
                                ((WriteMessage)p.dialog.menuMgr.menuLevel[ProjectTower.player.dialog.DialogMenuMgr.LEVEL_WRITE_MESSAGE]).Init();
                            }
                        }
                        else
                        {
                            Sound.PlayCancel();
                        }
                    }
                    break;
                case (int)ConsumablesFlags.Salt1:
                case (int)ConsumablesFlags.Salt2:
                case (int)ConsumablesFlags.Salt3:
                case (int)ConsumablesFlags.Salt4:
                case (int)ConsumablesFlags.Salt5:
                case (int)ConsumablesFlags.Salt6:
                case (int)ConsumablesFlags.Salt7:
                case (int)ConsumablesFlags.Salt8:
                case (int)ConsumablesFlags.Salt9:
                case (int)ConsumablesFlags.Salt10:
                    if (!air)
                    {
                        c.anim.SetAnimation("salt");
                        c.draw.consumableIdx = consumableIdx;
                    }
                    break;
                // Buff items need the ground and CanBuff, otherwise nothing starts.
                case (int)ConsumablesFlags.Buff1:
                case (int)ConsumablesFlags.Buff2:
                case (int)ConsumablesFlags.Buff3:
                case (int)ConsumablesFlags.Buff4:
                case (int)ConsumablesFlags.Buff5:
                case (int)ConsumablesFlags.Buff6:
                case (int)ConsumablesFlags.Buff7:
                case (int)ConsumablesFlags.Buff8:
                case (int)ConsumablesFlags.Buff9:
                case (int)ConsumablesFlags.Buff10:
                case (int)ConsumablesFlags.Buff11:
                case (int)ConsumablesFlags.Buff12:
                    if (!air)
                    {
                        if (c.equipment.CanBuff())
                        {
                            c.anim.SetAnimation("buff");
                            c.draw.consumableIdx = consumableIdx;
                        }
                    }
                    break;
            }
        }
    }
}
