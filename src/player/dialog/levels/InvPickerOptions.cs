/*
 * Small vertical menu of use, equip, drop and cancel that pops up beside the selected inventory
 * slot. Init marks which options are inactive, and Select ignores those. Otherwise Select starts
 * pick mode, hands the selected slot to the DropYouSure dialog at level 27, starts a consumable,
 * or closes through DoSpecialTrans(0).
 */
using ProjectTower.character;
using ProjectTower.hud;
using Microsoft.Xna.Framework;

namespace ProjectTower.player.dialog.levels
{
	public class InvPickerOptions : DialogMenuLevel
	{
		const int USE = 0;
		const int EQUIP = 1;	
		const int DROP = 2;
		const int CANCEL = 3;
	
		public InvPickerOptions()
		{
			item = new DialogMenuItem[]{
				new DialogMenuItem(0,DialogEdit.LocStrings.GetLocStr(314),null), //USE
				new DialogMenuItem(1,DialogEdit.LocStrings.GetLocStr(84),null), //EQUIP
				new DialogMenuItem(2,DialogEdit.LocStrings.GetLocStr(315),null), //DROP
				new DialogMenuItem(3,DialogEdit.LocStrings.GetLocStr(99),null), //CANCEL
			};
			
			hijackDraw = true;
			title = DialogEdit.LocStrings.GetLocString(229);
		}
		
		public void Init(bool equip, bool use, bool drop)
		{
			item[EQUIP].inactive = !equip;
			item[USE].inactive = !use;
			item[DROP].inactive = !drop;
		
			item[EQUIP].sel = 1;
			item[USE].sel = 0;
			item[DROP].sel = 0;
			item[CANCEL].sel = 0;
			// After this loop every item starts with sel 0, equip included.
			for(int i=0;i<item.Length;i++) item[i].sel = 0;
		}
		
		public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
		{
			float invPickerUpscale = 1;
			
			
			int width=(int)(116*scale*invPickerUpscale);
			int height=(int)(170*scale*invPickerUpscale);
			Rectangle r = new Rectangle((int)MapEdit.ScrollManager.screenSize.X/2 - width/2,(int)MapEdit.ScrollManager.screenSize.Y/2-height/2,width,height);
			r = CoopAdjustRect(r,p);
			// The box is anchored 42 right of and 16 above the picker's selection position,
			// replacing the X and Y from CoopAdjustRect.
			r.X = (int)p.playerInv.selVector.X+(int)(42*scale*invPickerUpscale);
			r.Y = (int)p.playerInv.selVector.Y-(int)(16*scale*invPickerUpscale);
			
			InterfaceRender.DrawRect(r,alpha);
			
			//click somewhere else to cancel
			if(MouseMgr.IsClick(p) && !MouseMgr.IsMouseInRect(p,r))
			{
				// A click anywhere outside the box becomes a queued cancel, which ends in Cancel.
				p.keyQueueCancel = true;
			}
			
			for(int i=0;i<item.Length;i++)
			{
				// Options stack downward 38 apart, starting 27 below the top edge.
				Vector2 pos = new Vector2((float)r.Center.X,r.Y + 27*scale + i*38*scale);
				
				// Inactive options are drawn at 35 percent brightness and can still be hovered;
				// Select then ignores them.
				float off = item[i].inactive?0.35f:1;
				
				Text.DrawText(item[i].str[0],
					pos,
					new Color(off,off,off,alpha*(0.85f+item[i].sel*0.15f)),
					0.55f*scale,1,scale*80
				);
				
				Rectangle mr = new Rectangle((int)(pos.X-50*scale),(int)(pos.Y-18*scale),(int)(100*scale),(int)(38*scale) );
				
				if(MouseMgr.IsMouseInRect(p,mr))
				{
				
					selected = i;
					
					if(MouseMgr.isClick)
						p.keyQueueAccept = true;
				}
					
				if(item[i].sel > 0)
					InterfaceRender.DrawRect(mr,alpha*item[i].sel*0.85f,1);
			}
		}

		public override void Select(Player p)
		{
			if(item[selected].inactive) return; //this is a cumulative measure of different conditions, not all inactivates are defined in this menu
			
			Character c = CharMgr.GetPlayerCharacter(p);
			switch(selected)
			{
				case EQUIP:
					p.playerInv.invPicker.InitPickMode(c);
					p.dialog.menuMgr.DoSpecialTrans(0);
					p.keyBCancel = false;
					break;
				case DROP:
					// The definition is looked up from the live slot's category and catalog index,
					// then passed with the slot to DropYouSure before switching to level 27.
					int selectedIdx = p.playerInv.invPicker.GetSelectedInvIdx();
	                
	                LootEdit.LootDef lootDef = LootEdit.loot.LootCatalog.category[p.playerInv.inventory [selectedIdx].category].loot[p.playerInv.inventory [selectedIdx].catalogIdx];
	                InvLoot invLoot = p.playerInv.inventory [selectedIdx];
					((DropYouSure)p.dialog.menuMgr.menuLevel[27]).Init(p, lootDef, invLoot, selectedIdx);
					p.dialog.menuMgr.DoLevelTrans(27);
	                break;
				case USE:
					// Use only acts for picker category 21: the slot index is stored on the
					// character's equipment and the consumable starts with the sanctuary the
					// character is in. Other categories just close the menu.
					if(p.playerInv.invPicker.category == 21)
					{
						int pickedInvIdx = p.playerInv.invPicker.GetSelectedInvIdx();
		                LootEdit.LootDef targetLootDef = LootEdit.loot.LootCatalog.category[p.playerInv.inventory [pickedInvIdx].category].loot[p.playerInv.inventory [pickedInvIdx].catalogIdx];
		                c.equipment.usePickerConsumableInvIdx = pickedInvIdx;
		                int sanctuaryIn = map.MapMgr.sanctuaryMgr.GetSanctuaryIn (c);
		                c.update.items.StartUseConsumableItem (targetLootDef, false, p, sanctuaryIn);
					}
					
					p.dialog.menuMgr.DoSpecialTrans(0);
					break;
				case CANCEL:
					p.dialog.menuMgr.DoSpecialTrans(0);
					p.keyBCancel = false;
					break;
			}
			base.Select(p);
		}

		public override void Cancel(Player p)
		{
			// Closes the menu the same way the cancel option does.
			p.dialog.menuMgr.DoSpecialTrans(0);
			p.keyBCancel = false;
			base.Cancel(p);
		}
	}
}
