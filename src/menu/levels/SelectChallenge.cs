/*
 * Lists every challenge of every player challenge category in one column, drawn over the character
 * creation level. A check box marks each category's active choice. Init flattens the categories
 * into items and stores the player that CreateInfosText later reads, so it must run first. Picking
 * an item toggles it as its category's active challenge and rebuilds the summary lines. Cancelling
 * also rebuilds them, calls CancelChange on the character creation level and returns there.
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
	public class SelectChallenge : MenuLevel
	{
		Player p;
		public bool inited = false;
		public SelectChallenge()
			: base()
		{
			showParent = MenuMgr.LEVEL_CREATE_CHARACTER;
			hijackDraw = true;
			title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(423));
		}
		public void CreateInfosText()
		{
			// Joins the names of active challenges with " / "; when none is active, string 422 is
			// used instead.
			string add = "";
			bool first = true;
			for (int i = 0; i < p.challenge.category.Length; i++)
			{
				if (p.challenge.category[i].activeChallenge > -1)
				{
					if (!first)
					{
						add += " / ";
					}
					add += p.challenge.category[i].itemStr[p.challenge.category[i].activeChallenge].ToString();
					first = false;
				}
			}
			if (add == "")
			{
				add = DialogEdit.LocStrings.GetLocStr(422);
			}
			infos = WordWrap.Wrap(p, add, 20, 3);
			// More than three wrapped lines are cut to three; the third loses its last three
			// characters and ends in "...".
			if (infos.Length > 3)
			{
				infos[2] = new StringBuilder(infos[2].ToString().Substring(0, infos[2].Length - 3) + "...");
				infos = new StringBuilder[] { infos[0], infos[1], infos[2] };
			}
		}
		public void Init(Player p)
		{
			inited = true;
			this.p = p;
			int num = 0;
			for (int i = 0; i < p.challenge.category.Length; i++)
			{
				// The item count is the sum of all category sizes, so categories of 3 and 2 give
				// five items.
				num += p.challenge.category[i].itemStr.Length;
			}
			item = new MenuItem[num];
			int h = 0;
			for (int i = 0; i < p.challenge.category.Length; i++)
			{
				for (int j = 0; j < p.challenge.category[i].itemStr.Length; j++)
				{
					// Items are added in category order, and each item's id is its category index
					// rather than its flat position.
					item[h] = new MenuItem(i, p.challenge.category[i].itemStr[j].ToString());
					h++;
				}
			}
		}
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor();
			int w = (int)(960f * hdFactor);
			int h = (int)(500f * hdFactor);
			Rectangle boardRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - w / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - h / 2, w, h);
			bool hit = false;
			float itemDistance = 36f * hdFactor;
			int xOffset = 692;
			int labelWidth = (int)(252f * hdFactor);
			labelWidth -= (int)(8f * hdFactor);
			// The list grows upward: its bottom stays 350 units below the board top, and its top
			// rises by 36 units per item.
			int windowHeight = item.Length * (int)itemDistance;
			Rectangle listBox = new Rectangle(boardRect.X + (int)(xOffset * hdFactor), boardRect.Y + (int)(350f * hdFactor) - windowHeight, labelWidth + (int)(2f * hdFactor), windowHeight);
			InterfaceRender.DrawRect(listBox, alpha * 0.95f);
			// cat and catI track which category, and which entry within it, the flat index i
			// belongs to. With categories of 3 and 2, i = 3 gives cat 1 and catI 0.
			int cat = 0;
			int catI = 0;
			int catTitlePixels = 0;
			for (int i = 0; i < item.Length; i++)
			{
				// At a category's first entry, a shaded block is drawn covering all of that
				// category's rows.
				if (catI == 0)
				{
					InterfaceRender.DrawRect(new Rectangle(listBox.X, listBox.Y + catTitlePixels + i * (int)itemDistance, labelWidth - (int)(2f * hdFactor), (int)(itemDistance * (float)p.challenge.category[cat].itemStr.Length)), alpha * 0.5f, 1);
				}
				Rectangle logoXBoxRect = new Rectangle((int)(listBox.X + (2f * hdFactor)), (int)(listBox.Y + (int)(2f * hdFactor) + catTitlePixels + i * itemDistance), (int)(32f * hdFactor), (int)(32f * hdFactor));
				InterfaceRender.DrawRect(logoXBoxRect, alpha, 1);
				if (p.challenge.category[cat].activeChallenge == catI)
				{
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2((float)logoXBoxRect.Center.X, (float)logoXBoxRect.Center.Y), new Rectangle?(new Rectangle(128, 64, 32, 32)), new Color(1.0f, 1.0f, 1.0f, alpha), 0.0f, new Vector2((float)(32.0/2.0), (float)(32.0/2.0)), 0.7f * hdFactor, SpriteEffects.None, 1);
				}
				Rectangle labelRect = new Rectangle(listBox.X, listBox.Y + catTitlePixels + i * (int)itemDistance, labelWidth - (int)(2f * hdFactor), (int)itemDistance);
				// Hovering selects the row and a click sets the queued-accept flag; a click that
				// hits no row queues a cancel instead.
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
				if (catI >= p.challenge.category[cat].itemStr.Length)
				{
					catI = 0;
					cat++;
				}
			}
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
			int cat = 0;
			int catI = 0;
			// Uses the same category walk as SelectedDraw to find the selected entry's category
			// and position.
			for (int i = 0; i < item.Length; i++)
			{
				if (selected == i)
				{
					// Picking the active entry clears it to -1, and picking any other entry
					// replaces it, so each category keeps at most one active challenge.
					if (p.challenge.category[cat].activeChallenge == catI)
					{
						p.challenge.category[cat].activeChallenge = -1;
					}
					else
					{
						p.challenge.category[cat].activeChallenge = catI;
					}
				}
				catI++;
				if (catI >= p.challenge.category[cat].itemStr.Length)
				{
					catI = 0;
					cat++;
				}
			}
			Sound.PlayConfirm();
			// The summary is rebuilt after each toggle; Select itself does not change level.
			CreateInfosText();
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
