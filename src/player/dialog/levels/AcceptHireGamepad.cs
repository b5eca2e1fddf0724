/*
 * Confirmation dialog with yes and no buttons side by side in a centred box, shown over the hire
 * menu at level 19. Init stores a gamepad index and a mode before the dialog is used. A yes in
 * hire mode re-initialises that HireMenu and hands it the gamepad index as pending. No or cancel
 * just return to level 19. Mouse hover and clicks feed the normal input flow by setting selected
 * and queuing an accept.
 */
using ProjectTower.hud;
using ProjectTower.gamestate;
using Microsoft.Xna.Framework;
using System.Text;

namespace ProjectTower.player.dialog.levels
{
	public class AcceptHireGamepad : DialogMenuLevel
	{
		const int YES = 0;
		const int NO = 1;
		
		StringBuilder[] lines;
		int gamepadIdx;

		public const int MODE_HIRE = 0;
		public int mode;
		
		public void Init(int gamepadIdx, int mode)
		{
			this.gamepadIdx = gamepadIdx;
			this.mode = mode;
			// MODE_HIRE is the only mode handled in this class; with any other mode Select and
			// Cancel do nothing but call the base.
			if(mode == MODE_HIRE)
				this.showParent = 19;
		}
		
		public AcceptHireGamepad(Player p)
		{
			item = new DialogMenuItem[]{
				new DialogMenuItem(0,DialogEdit.LocStrings.GetLocStr(208),null),
				new DialogMenuItem(1,DialogEdit.LocStrings.GetLocStr(209),null)
			};
			
			hijackDraw = true;
			horizontalButtons = true;
			
			title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1105));
			lines = WordWrap.Wrap(p,DialogEdit.LocStrings.GetLocStr(1106),40,3);
			
			showParent = 19;
		}
		
		public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
		{
			int width=(int)(480*scale);
			int height=(int)(260*scale);
			Rectangle r = new Rectangle((int)MapEdit.ScrollManager.screenSize.X/2 - width/2,(int)MapEdit.ScrollManager.screenSize.Y/2-height/2,width,height);
			// In co-op the box is shifted by hand rather than through CoopAdjustRect: split screen
			// moves it 140 left, otherwise the main player's copy moves 640 left and the other
			// player's 320 right.
			if(GameStateManager.coopPlayerIdx > -1){
				if(GameStateManager.splitScreenCoopMode)
					r.X -= 140;
				else if(p.ID == GameStateManager.mainPlayerIdx)
					r.X -= 640;
				else
					r.X += 320;
			}
			InterfaceRender.DrawRect(r,alpha);
			
			Text.DrawText(
				title,
				new Vector2(r.Center.X,r.Y + 30*scale),
				new Color(1,1,1,alpha),
				0.55f*scale,1,450*scale
			);
			
			for(int i=0;i<lines.Length;i++)
				Text.DrawText(
					lines[i],
					new Vector2(r.Center.X,r.Y + 90*scale + i*30*scale),
					new Color(0.9f,0.9f,0.9f,alpha),
					0.55f*scale,1,450*scale
				);
			
			for(int i=0;i<item.Length;i++)
			{
				// Buttons sit at (i+1)/(n+1) of the box width, so two items in a 480 wide box land
				// at 160 and 320.
				Vector2 pos = new Vector2(r.X+r.Width*((1+i)/(item.Length+1f)),r.Y+212*scale);
				
				Text.DrawText(
					item[i].str[0],
					pos,
					new Color(1,1,1,alpha*(0.5f+item[i].sel*0.5f)),
					0.55f*scale,1
				);
				
				Rectangle mr = new Rectangle((int)(pos.X-55*scale),(int)(pos.Y-18*scale),(int)(110*scale),(int)(38*scale) );
								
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
			switch(selected)
			{
				case YES:
					if(mode == MODE_HIRE){
						((HireMenu)p.dialog.menuMgr.menuLevel[19]).Init(p);
						((HireMenu)p.dialog.menuMgr.menuLevel[19]).pendingGamepadIdx = gamepadIdx;
						p.dialog.menuMgr.DoLevelTrans(19);
					}
					break;
				
				case NO:
					if(mode == MODE_HIRE){
						p.dialog.menuMgr.DoLevelTrans(19);
					}
					break;
			}
			base.Select(p);
		}

		public override void Cancel(Player p)
		{
			if(mode == MODE_HIRE)
				p.dialog.menuMgr.DoLevelTrans(19);
			base.Cancel(p);
		}
	}
}
