/*
 * Dialog that charges salt to clear negative creed values. Init must run first: it computes the
 * cost from the player's creed arrays, picks either a yes/no pair or a single acknowledge item,
 * wraps the message and remembers the level to return to. SelectedDraw draws a full box with title
 * and salt cost, or a smaller text-only box when nothing needs forgiving. Every exit goes through
 * DoSpecialTrans to that return level.
 */
using ProjectTower.hud;
using Microsoft.Xna.Framework;
using System.Text;

namespace ProjectTower.player.dialog.levels
{
	public class ForgiveSin : DialogMenuLevel
	{
		const int YES = 0;
		const int NO = 1;
		const int WORD_WRAP = 40;
		
		StringBuilder[] lines;
		int cost;
		int returnLevel;
		
		public ForgiveSin()
		{
			hijackDraw = true;
			horizontalButtons = true;
			
			title = DialogEdit.LocStrings.GetLocString(264);
		}
		
		public void Init(Player p, int returnLevel)
		{
			string str = DialogEdit.LocStrings.GetLocStr(274);
			
			cost = 0;
			// Each creed adds 10000 when its standing is below 0 and 1000 when its level is -1 or
			// less, so two negative standings plus one level of -1 cost 21000. The loop runs over
			// creedStanding's length and indexes creedLevel with the same i.
			for(int i=0;i<p.creedStanding.Length;i++)
			{
				if(p.creedStanding[i] < 0)
					cost += 10000;
					
				if(p.creedLevel[i] <= -1)
					cost += 1000;
			}
			
			// A zero cost swaps in another message and one item whose index 0 matches YES, so
			// choosing it just returns.
			if(cost <= 0)
			{
				str = DialogEdit.LocStrings.GetLocStr(275);
				item = new DialogMenuItem[]{
					new DialogMenuItem(0,DialogEdit.LocStrings.GetLocStr(272),null)
				};
			}else
			{
				item = new DialogMenuItem[]{
					new DialogMenuItem(0,DialogEdit.LocStrings.GetLocStr(208),null),
					new DialogMenuItem(1,DialogEdit.LocStrings.GetLocStr(209),null)
				};
			}
			
			lines = WordWrap.Wrap(p,str,WORD_WRAP,3);
			this.returnLevel = returnLevel;
		}
		
		public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
		{
			
			int width=(int)(480*scale);
			int height=(int)(280*scale);
			
			// With no cost the box shrinks to 340 by 150, and the text moves up 40 into the space
			// left by the omitted title.
			if(cost <= 0)
			{
				width=(int)(340*scale);
				height=(int)(150*scale);
			}
			
			Rectangle r = new Rectangle((int)MapEdit.ScrollManager.screenSize.X/2 - width/2,(int)MapEdit.ScrollManager.screenSize.Y/2-height/2,width,height);
			r=CoopAdjustRect(r,p);
			InterfaceRender.DrawRect(r,alpha);
			
			if(cost > 0)
			{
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
			
				
					
				Text.DrawText(
					title,
					new Vector2(r.Center.X,r.Y + 40*scale),
					new Color(1,1,1,alpha),
					0.55f*scale,1
				);
			}
			
			for(int i=0;i<lines.Length;i++)
				Text.DrawText(
					lines[i],
					new Vector2(r.Center.X,r.Y + 85*scale + i*30*scale + (cost <= 0?-40:0)*scale),
					new Color(0.9f,0.9f,0.9f,alpha),
					0.55f*scale,1
				);
			
			Vector2 pos = new Vector2((float)r.Center.X,(float)r.Center.Y)+new Vector2(0,10)*scale;
			
			if(cost > 0)
			{
				
				// Cost panel: a 200 wide strip just below the box centre, with the salt icon 80
				// left of centre and the number 80 right of it.
				InterfaceRender.DrawRect(new Rectangle((int)(pos.X-100*scale),(int)pos.Y,(int)(200*scale),(int)(40*scale)),alpha*0.5f,0);
				
				Text.DrawScore(
					cost,
					pos + new Vector2(80,18)*scale,
					new Color(1,1,1,alpha),
					0.6f*scale,2
				);
				
			
				InterfaceRender.DrawSaltIcon(
					pos+new Vector2(-80,18)*scale,
					0.6f*scale,
					alpha
				);
			}
			
			for(int i=0;i<item.Length;i++)
			{
				Vector2 buttonPos = new Vector2(r.X + r.Width*((1+i)/(item.Length+1f)),r.Bottom - 52*scale);
				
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

		public override void Select(Player p)
		{
			switch(selected)
			{
				case YES:
					if(cost > 0)
					{
						// With too little salt nothing changes and no transition happens, so the
						// dialog stays open.
						if(p.salt >= cost)
						{
							p.salt -= cost;
							for(int i=0;i<p.creedStanding.Length;i++)
							{
								// Only negative values are raised to 0; positive standings and
								// levels are kept.
								if(p.creedStanding[i] < 0)
									p.creedStanding[i] = 0;
									
								if(p.creedLevel[i] <= -1)
									p.creedLevel[i] = 0;
							}
							p.dialog.menuMgr.DoSpecialTrans(returnLevel);
						}
					}else
					{
						p.dialog.menuMgr.DoSpecialTrans(returnLevel);
					}
					break;
				
				case NO:
					p.dialog.menuMgr.DoSpecialTrans(returnLevel);
					break;
			}
			
			base.Select(p);
		}
		
		public override void Cancel(Player p)
		{
			p.dialog.menuMgr.DoSpecialTrans(returnLevel);
			base.Cancel(p);
		}
	}
}
