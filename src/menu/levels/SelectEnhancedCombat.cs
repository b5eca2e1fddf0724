/*
 * Offers a two-way choice of p.isEnhanced in a small list beside a wrapped description panel,
 * drawn over the character creation level. Init stores the player and builds the two items, where
 * item 0 means enhanced and item 1 means not. Init must run before CreateInfosText, which reads
 * the stored player. Select writes the choice to the player, rebuilds the one-line summary and
 * returns to character creation at once. Cancel rebuilds the summary, calls CancelChange there and
 * returns without touching the flag.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.audio;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;

namespace ProjectTower.menu.levels
{
	public class SelectEnhancedCombat : MenuLevel
	{
		Player p;
		public bool inited = false;
		public bool isEnhanced;
		/// <summary>
		/// Labels for the two items: index 0 is string 1129, which Select maps to enhanced, and
		/// index 1 is string 1127.
		/// </summary>
		public StringBuilder[] itemStr;
		/// <summary>
		/// Four localized paragraphs separated by blank lines.
		/// </summary>
		public string desc;
		public SelectEnhancedCombat()
			: base()
		{
			showParent = MenuMgr.LEVEL_CREATE_CHARACTER;
			hijackDraw = true;
			title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1125));
			itemStr = new StringBuilder[] { new StringBuilder(DialogEdit.LocStrings.GetLocStr(1129)), new StringBuilder(DialogEdit.LocStrings.GetLocStr(1127)) };
			desc = DialogEdit.LocStrings.GetLocStr(1128) + "\r\n\r\n" + DialogEdit.LocStrings.GetLocStr(1130) + "\r\n\r\n" + DialogEdit.LocStrings.GetLocStr(1126) + "\r\n\r\n" + DialogEdit.LocStrings.GetLocStr(1131);
		}
		public void CreateInfosText()
		{
			// The summary is the label of the current choice: item 0 when enhanced, item 1
			// otherwise.
			string add = itemStr[1].ToString();
			if (p.isEnhanced)
			{
				add = itemStr[0].ToString();
			}
			infos = WordWrap.Wrap(p, add, 20, 3);
		}
		public void Init(Player p)
		{
			inited = true;
			this.p = p;
			int num = 2;
			// Selection starts on item 0 each time Init runs.
			selected = 0;
			isEnhanced = p.isEnhanced;
			item = new MenuItem[num];
			item[0] = new MenuItem(0, itemStr[0].ToString());
			item[1] = new MenuItem(1, itemStr[1].ToString());
		}
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor();
			int w = (int)(960f * hdFactor);
			int h = (int)(250f * hdFactor);
			Rectangle boardRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - w / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - h / 2, w, h);
			bool hit = false;
			float itemDistance = 36f * hdFactor;
			int xOffset = 419;
			int labelWidth = (int)(252f * hdFactor);
			labelWidth -= (int)(8f * hdFactor);
			// Two items at 36 units give a 72-unit list whose bottom sits 440 units below the
			// board top.
			int windowHeight = item.Length * (int)itemDistance;
			Rectangle listBox = new Rectangle(boardRect.X + (int)(xOffset * hdFactor), boardRect.Y + (int)(440f * hdFactor) - windowHeight, labelWidth + (int)(2f * hdFactor), windowHeight);
			InterfaceRender.DrawRect(listBox, alpha * 0.95f);
			int cat = 0;
			int catI = 0;
			int catTitlePixels = 0;
			for (int i = 0; i < item.Length; i++)
			{
				// With a single two-entry group, catI is 0 only at i = 0, so one shaded block
				// spans both rows.
				if (catI == 0)
				{
					InterfaceRender.DrawRect(new Rectangle(listBox.X, listBox.Y + catTitlePixels + i * (int)itemDistance, labelWidth - (int)(2f * hdFactor), (int)(itemDistance * (float)itemStr.Length)), alpha * 0.5f, 1);
				}
				Rectangle logoXBoxRect = new Rectangle((int)(listBox.X + (2f * hdFactor)), (int)(listBox.Y + (2f * hdFactor) + catTitlePixels + i * itemDistance), (int)(32f * hdFactor), (int)(32f * hdFactor));
				InterfaceRender.DrawRect(logoXBoxRect, alpha, 1);
				// The check mark goes on row 0 when the player is enhanced and on row 1 otherwise;
				// it reads the player, not the isEnhanced field copied in Init.
				if (p.isEnhanced && catI == 0 || !p.isEnhanced && catI == 1)
				{
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2((float)logoXBoxRect.Center.X, (float)logoXBoxRect.Center.Y), new Rectangle?(new Rectangle(128, 64, 32, 32)), new Color(1.0f, 1.0f, 1.0f, alpha), 0.0f, new Vector2((float)(32.0 / 2.0), (float)(32.0 / 2.0)), 0.7f * hdFactor, SpriteEffects.None, 1);
				}
				Rectangle labelRect = new Rectangle(listBox.X, listBox.Y + catTitlePixels + i * (int)itemDistance, labelWidth - (int)(2f * hdFactor), (int)itemDistance);
				if (MouseMgr.IsMouseInRect(p, labelRect))
				{
					hit = true;
					selected = i;
					if (MouseMgr.isClick)
					{
						p.keyQueueAccept = true;
					}
					InterfaceRender.DrawRect(labelRect, alpha * 0.5f, 1);
				}
				Text.DrawText(item[i].str[0], new Vector2(listBox.X + 36f * hdFactor, listBox.Y + catTitlePixels + 17f * hdFactor + i * itemDistance), new Color(1f, 1f, 1f, alpha * (item[i].sel * 0.5f + 0.5f)), 0.55f * hdFactor, 0, listBox.Width * 0.8f);
				catI++;
				if (catI >= itemStr.Length)
				{
					catI = 0;
					cat++;
				}
			}

			int size = (int)(24f * hdFactor);
			int wrapAt = 24;
			int hitem = (int)(245f * hdFactor);
			int hst = (int)(285f * hdFactor);
			float descScale = 0.55f * hdFactor;
			// The description panel, 245 by 285 units, starts 693 units right of the board's left
			// edge.
			Rectangle boardDescRect = new Rectangle(boardRect.X + (int)(693f * hdFactor), boardRect.Y, hitem, hst);
			InterfaceRender.DrawRect(boardDescRect, alpha * 0.95f);
			StringBuilder[] itemDescSB = WordWrap.Wrap(p, desc, wrapAt, 4);
			for (int i = 0; i < itemDescSB.Length; i++)
			{
				// Blank lines from the paragraph breaks advance half a row, so a 24-unit row step
				// becomes 12 between paragraphs.
				int titleDiv = itemDescSB[i].ToString() == string.Empty ? (int)((float)size / 2f) : size;
				Text.DrawText(itemDescSB[i], new Vector2(boardDescRect.X + 10f * hdFactor, boardDescRect.Y + 17f * hdFactor + i * scale * titleDiv), new Color(1f, 1f, 1f, alpha * 95f + 0.5f), descScale, 0, boardDescRect.Width * 0.9f);
			}
			// A click on no list row queues a cancel, and clicks on the description panel count as
			// misses.
			if (MouseMgr.IsClick(p) && !hit)
			{
				p.keyQueueCancel = true;
			}
			base.SelectedDraw(p, alpha, scale, dRect);
		}
		public override void SelectedUpdate(Player p)
		{
			// When transMode is 0, the character creation level is updated as well as this one.
			if (p.menuMgr.transMode == 0)
			{
				((CreateCharacter)p.menuMgr.menuLevel[MenuMgr.LEVEL_CREATE_CHARACTER]).SelectedUpdate(p);
			}
			base.SelectedUpdate(p);
		}
		public override void Select(Player p, int o)
		{
			// Row 0 turns the enhanced flag on, and any other row turns it off.
			if (selected == 0)
			{
				p.isEnhanced = true;
			}
			else
			{
				p.isEnhanced = false;
			}
			Sound.PlayConfirm();
			CreateInfosText();
			// The choice is applied and the level returns to character creation in the same call.
			p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_CREATE_CHARACTER);
			base.Select(p, o);
		}
		public override void Cancel(Player p, int o)
		{
			CreateInfosText();
			((CreateCharacter)p.menuMgr.menuLevel[MenuMgr.LEVEL_CREATE_CHARACTER]).CancelChange();
			p.menuMgr.DoLevelTrans(MenuMgr.LEVEL_CREATE_CHARACTER);
			base.Cancel(p, o);
		}
	}
}
