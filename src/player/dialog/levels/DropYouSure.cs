/*
 * Confirmation dialog for dropping an inventory item, filled by Init with copies of the item and
 * its definition plus the inventory slot index. The box shows a message, the item icon and title,
 * and, for loot categories 4 and 7, a quantity row that SelectedUpdate adjusts. On yes the chosen
 * amount is dropped as a pickup at the character, subtracted from the live inventory slot, and the
 * picker is refreshed. No and cancel go to level 26.
 */
using ProjectTower.hud;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using System.Text;

namespace ProjectTower.player.dialog.levels
{
	public class DropYouSure : DialogMenuLevel
	{
		const int YES = 0;
		const int NO = 1;
		const int WORD_WRAP = 40;
		
		//LootEdit.LootDef isn't yet stored in InvLoot
		LootEdit.LootDef lootDef;
		InvLoot invLoot;
		int count; //count is only relevant for stackable items
		
		StringBuilder[] lines;
		/// <summary>
		/// Index into p.playerInv.inventory; Select and SelectedUpdate read the live slot through
		/// it, not the invLoot copy.
		/// </summary>
		int dropInvIdx;
		
		public DropYouSure()
		{
			item = new DialogMenuItem[]{
				new DialogMenuItem(0,DialogEdit.LocStrings.GetLocStr(208),null),
				new DialogMenuItem(1,DialogEdit.LocStrings.GetLocStr(209),null)
			};
			
			hijackDraw = true;
			horizontalButtons = true;
			
			title = DialogEdit.LocStrings.GetLocString(258);
		}
		
		public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
		{
			bool hasStackCount = false;
			// Categories 4 and 7 get the quantity row and a taller icon background; SelectedUpdate
			// repeats the same test.
			switch(lootDef.category)
			{
				case 4:
				case 7:
					hasStackCount = true;
					break;
			}
			
			int width=(int)(480*scale);
			int height=(int)(270*scale);
			Rectangle r = new Rectangle((int)MapEdit.ScrollManager.screenSize.X/2 - width/2,(int)MapEdit.ScrollManager.screenSize.Y/2-height/2,width,height);
			r=CoopAdjustRect(r,p);
			InterfaceRender.DrawRect(r,alpha);
			
			//Draw corner accents
			for(int i=0;i<4;i++)
			SpriteTools.sprite.Draw(
				InterfaceRender.interfaceTex,
				new Vector2(i%2==0?r.X:r.Right,i/2==0?r.Y:r.Bottom),
				new Rectangle(128,128,448,384),
				new Color(1,1,1,alpha*0.45f),
				0,
				new Vector2(64+(i%2!=0?320:0),64+(i/2>0?256:0)),
				0.65f*scale,
				(i%2!=0?Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally:0)|
				(i/2>0?Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically:0),
				1
			);
			
			//Text message
			for(int i=0;i<lines.Length;i++)
				Text.DrawText(
					lines[i],
					new Vector2(r.Center.X,r.Y + 40*scale + i*30*scale),
					new Color(0.9f,0.9f,0.9f,alpha),
					0.55f*scale,1
				);
			
			float suffixScale=0.55f; 
			
			//Item icon
			
			Rectangle iconArea = new Rectangle(0,0,
				(int)(Text.GetStringSpace(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].titleStr,(0.8f*0.55f)*scale,p)+ 80*scale),
				(int)(52*scale)
			);
			Vector2 iconPosition = new Vector2(r.Center.X,r.Y + 110*scale);
			iconArea.Y = (int)(iconPosition.Y - (26)*scale);
			iconArea.X = (int)(iconPosition.X)-iconArea.Width/2;
			
			Rectangle iconBG=new Rectangle(iconArea.X,iconArea.Y,iconArea.Width,iconArea.Height);
			// The background takes the icon area width (title width plus 80) but never less than
			// 200, so short titles still get a full-size panel.
			if(iconBG.Width < (int)(200*scale))
				iconBG.Width = (int)(200*scale);
			
			// A height of 88 instead of 56 leaves room below the icon for the quantity row.
			InterfaceRender.DrawRect(new Rectangle((int)iconPosition.X-iconBG.Width/2,(int)(iconPosition.Y-28*scale),iconBG.Width,hasStackCount?(int)(88*scale):(int)(56*scale)), alpha*0.25f,2);
			
			// Moves the icon from the centre to 30 in from the left edge of the icon area, and the
			// title is drawn 20 to its right.
			iconPosition.X -= (iconArea.Width/2f - 30*scale);
			
			InterfaceRender.DrawItem(
				iconPosition,
				invLoot,
				alpha,(0.45f)*scale,p,
				CharMgr.GetPlayerCharacter(p),
				false,
				-1
			);
			
			Text.DrawText(LootEdit.loot.LootCatalog.category[invLoot.category].loot[invLoot.catalogIdx].titleStr,iconPosition+new Vector2(20,0)*scale,new Color(1,1,1,alpha),(0.55f*scale),0);
			
			//count for upgradeable
			
			if(hasStackCount)
			{
				// The row's anchor is the box centre moved by an unscaled (-40, 9); minus box,
				// times sign, count and plus box follow at scaled offsets.
				Vector2 mns = new Vector2((float)r.Center.X,(float)r.Center.Y)+new Vector2(-40,9);
				
				InterfaceRender.DrawQuantityBox(p,false,mns+new Vector2(2,0)*scale,scale,alpha);
				
				Text.DrawText(InterfaceRender.CHAR_TIMES,mns+new Vector2(26,0)*scale,new Color(1f,1,1,1f),(suffixScale)*scale,1);
				
				float size = 0;
				// A three-digit count pushes the number and the plus box 6 further right, so count
				// 100 puts the plus box at 86 instead of 80.
				if(count > 99) size=6;
				Text.DrawScore(count,mns+new Vector2(60+size,0)*scale,new Color(1,1,1,alpha),suffixScale*scale,2); //int i,Vector2 pos,Color color,float size,int align
				
				InterfaceRender.DrawQuantityBox(p,true,mns+new Vector2(60+10+10+size,0)*scale,scale,alpha);
			}
			
			for(int i=0;i<item.Length;i++)
			{
				Vector2 buttonPos = new Vector2(r.X + r.Width*((1+i)/(item.Length+1f)),r.Y + 222*scale);
				
				Text.DrawText(
					item[i].str[0],
					buttonPos,
					new Color(1,1,1,alpha*(0.5f+item[i].sel*0.5f)),
					0.55f*scale,1
				);
				
				Rectangle mr = new Rectangle((int)(buttonPos.X-40*scale),(int)(buttonPos.Y-18*scale),(int)(80*scale),(int)(38*scale) );
								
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
		
		public override void SelectedUpdate(Player p)
		{
			bool hasStackCount = false;
			switch(lootDef.category)
			{
				case 4:
				case 7:
					hasStackCount = true;
					break;
			}
			
			if(hasStackCount)
			{
				if(p.keyYToggle)
				{
					// Y lowers the amount but not below 1 and X raises it up to the slot's current
					// stack count, so a stack of 5 allows 1 to 5; at either limit the cancel sound
					// plays instead.
					if(count > 1)
					{
						p.draw.ClickQuantity(0);
						audio.Sound.PlaySelect();
						count--;
					}else
						audio.Sound.PlayCancel();
				}
				
				if(p.keyXInfo)
				{
					if(p.playerInv.inventory[dropInvIdx].count > count)
					{
						p.draw.ClickQuantity(1);
						audio.Sound.PlaySelect();
						count++;
					}else
						audio.Sound.PlayCancel();
				}
			}
			
			base.SelectedUpdate(p);
		}

		public override void Select(Player p)
		{
			Character c = CharMgr.GetPlayerCharacter(p);
			
			switch(selected)
			{
				case YES:
					// count is only relevant for stackable items
					int u = p.playerInv.inventory[dropInvIdx].upgrade;
					string n = LootEdit.loot.LootCatalog.category[p.playerInv.inventory[dropInvIdx].category].loot[p.playerInv.inventory[dropInvIdx].catalogIdx].name;
					// A count above 1 is appended as name/count in the string given to Drop; a
					// single item is dropped by name alone.
					if(count > 1)
						n += "/"+count.ToString();
					
					// Drops 50 units above the character; a negative return means no pickup was
					// made, and then inventory and dialog stay unchanged.
					int j=map.MapMgr.pickupMgr.Drop(new string[]{n},c.loc+(new Vector2(0,-50)),null);
					
					if(j > -1)
					{
						// The upgrade read from the slot before dropping is copied onto the new
						// pickup's first loot entry.
						map.MapMgr.pickupMgr.pickup[j].loot[0].upgrade = u;
						map.MapMgr.pickupMgr.pickup[j].droppedByCharacter = true;
						
						//Substract from count if needed
						p.playerInv.inventory[dropInvIdx].count -= count;
						// A slot emptied by the drop is set to null rather than kept with a zero
						// count.
						if(p.playerInv.inventory[dropInvIdx].count <= 0)
							p.playerInv.inventory[dropInvIdx] = null;
						
						// Re-activating the picker with its current category and selection
						// refreshes the listing after the inventory change.
						p.playerInv.invPicker.Activate(
							p.playerInv.invPicker.category,
							p.playerInv.invPicker.selItem
						);
						
						p.dialog.menuMgr.DoSpecialTrans(0);
						p.keyBCancel = false;
					}
					
					break;
				
				case NO:
					p.dialog.menuMgr.DoLevelTrans(26);
					break;
			}
			
			base.Select(p);
		}

		public override void Cancel(Player p)
		{
			p.dialog.menuMgr.DoLevelTrans(26);
			base.Cancel(p);
		}
		
		internal void Init(Player p, LootEdit.LootDef lootDef, InvLoot invLoot, int dropInvIdx)
		{
			this.lootDef = new LootEdit.LootDef(lootDef); //One way copy to ensure the item is not lost (if it gets changed/removed in xml)
			this.invLoot = new InvLoot(invLoot); //Same for invLoot
			this.dropInvIdx = dropInvIdx;
			
			// Each opening restarts the quantity at 1 and resets the message.
			this.count = 1;
			
			lines = new StringBuilder[]{new StringBuilder(DialogEdit.LocStrings.GetLocStr(1073))};
		}
	}
}
