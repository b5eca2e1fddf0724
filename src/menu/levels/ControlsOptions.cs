/*
 * Draws the controller layout screen with two menu rows below it. It shows a control-pad picture
 * and one label per control, placed in a left, center or right column and joined to a point on the
 * picture by a thin line. The first row toggles ConfigMgr.buttonConfig through its selX: Init
 * loads selX from config, and SelectedUpdate writes it back on every update. Select on BACK and
 * Cancel both save the config and move to menu level 32. The picture and the line offsets switch
 * between two sets according to ConfigMgr.gamepadIcons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.menu;
using ProjectTower.config;
using System.Linq;
using System.Text;

namespace ProjectTower.menu.levels
{
	public class ControlsOptions : MenuLevel
	{
		public new const int ACCEPT_CANCEL = 0;
		public new const int BACK = 1;

		/// <summary>
		/// Row numbers passed to DrawKey; several are also used as indices into infos.
		/// </summary>
		private const int CTRL_L3_MOVE = 0;
		private const int CTRL_DPAD_ITEMS = 1;
		private const int CTRL_DPAD_TORCH = 2;
		private const int CTRL_X_ATTACK = 3;
		private const int CTRL_Y_STRONG = 4;
		private const int CTRL_B_USE = 5;
		private const int CTRL_A_JUMP = 6;
		private const int CTRL_R3_LOOK = 7;
		private const int CTRL_LT_BLOCK = 8;
		private const int CTRL_LB_SWITCH_LOADOUT = 9;
		private const int CTRL_RT_ROLL = 10;
		private const int CTRL_RB_USE_ITEM = 11;
		private const int CTRL_INV = 12;

		public ControlsOptions()
			: base()
		{
			title = DialogEdit.LocStrings.GetLocString(458);
			showTitle = true;
			// The first item holds two label strings, one per selX value, and SelectedDraw shows
			// str[selX].
			item = new MenuItem[]
			{
				new MenuItem(0, new string[] {
					"ɀ " + DialogEdit.LocStrings.GetLocStr(222) + " / Ɂ " + DialogEdit.LocStrings.GetLocStr(99),
					"ɀ " + DialogEdit.LocStrings.GetLocStr(222) + " / Ɂ " + DialogEdit.LocStrings.GetLocStr(99),
				}),
				new MenuItem(BACK, DialogEdit.LocStrings.GetLocStr(223)),
			};
			hijackDraw = true;
			infos = new StringBuilder[]
			{
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(900)),
				new StringBuilder("ȶ " + DialogEdit.LocStrings.GetLocStr(901)),
				new StringBuilder("ȹ " + DialogEdit.LocStrings.GetLocStr(902)),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(903) + " Ⱦ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(904) + " ȿ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(905) + " Ɂ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(906) + " ɀ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(907)),
				new StringBuilder("Ⱥ " + DialogEdit.LocStrings.GetLocStr(908)),
				new StringBuilder("ȼ " + DialogEdit.LocStrings.GetLocStr(909)),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(910) + " Ȼ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(911) + " Ƚ"),
				new StringBuilder(DialogEdit.LocStrings.GetLocStr(912) + " Ƀ"),
			};
		}
		public void Init()
		{
			// Copies the saved setting into the row so the toggle starts at the stored value.
			item[ACCEPT_CANCEL].selX = ConfigMgr.buttonConfig;
		}
		public override void SelectedUpdate(Player p)
		{
			// Runs every update while this level is selected, so ConfigMgr.buttonConfig mirrors
			// the row and is saved by Write on leaving.
			ConfigMgr.buttonConfig = item[ACCEPT_CANCEL].selX;
			base.SelectedUpdate(p);
		}
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
		{
			bool noRect = false;
			// An all-zero dRect means there is no host panel. The level then raises scale by 1.2
			// and draws its own 600 by 500 panel, which at scale 1 becomes 720 by 600 pixels
			// centered on screen.
			if (dRect.X == 0 && dRect.Y == 0 && dRect.Width == 0 && dRect.Height == 0)
			{
				scale *= 1.2f;
				dRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - (int)(300f * scale), (int)MapEdit.ScrollManager.screenSize.Y / 2 - (int)(250f * scale), (int)(600f * scale), (int)(500f * scale));
				InterfaceRender.DrawRect(dRect, alpha, 4);
				noRect = true;
			}
			Vector2 centerVec = new Vector2(dRect.Center.X, dRect.Center.Y);
			if (noRect)
				centerVec.Y -= 50f * scale;
			else
				centerVec.Y -= 50f * scale;
			// The pad picture is drawn in an additive batch, then the alpha batch is restarted for
			// the text and lines drawn after it.
			SpriteTools.End();
			SpriteTools.BeginAdditive();
			Texture2D tex = InterfaceRender.controlsTex[ConfigMgr.gamepadIcons];
			SpriteTools.sprite.Draw(tex, centerVec, new Rectangle?(new Rectangle(0, 0, tex.Width, tex.Height)), new Color(1, 1, 1, alpha), 0, new Vector2(tex.Width / 2f, tex.Height / 2f), scale * 0.8f, SpriteEffects.None, 1);
			SpriteTools.End();
			SpriteTools.BeginAlpha();
			// Side -1, 0 and 1 pick the left, center and right column, and line picks the row; a
			// zero offset vector draws no connector.
			DrawKey(p, centerVec, infos[8], scale, -1, 0, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[9], scale, -1, 1, (ConfigMgr.gamepadIcons == 0 ? new Vector2(-102, -111) : new Vector2(-97, -102)), 250f);
			DrawKey(p, centerVec, infos[0], scale, (ConfigMgr.gamepadIcons == 1 ? 0 : -1),
				(ConfigMgr.gamepadIcons == 1 ? 9 : 3),
				(ConfigMgr.gamepadIcons == 0 ? new Vector2(-124, -55) : new Vector2(-47, 9)), 250f);
			DrawKey(p, centerVec, infos[1], scale, -1, CTRL_RT_ROLL, (ConfigMgr.gamepadIcons == 0 ? new Vector2(-77, 24) : new Vector2(-117, -32)), 250f);
			DrawKey(p, centerVec, infos[2], scale, -1, CTRL_RB_USE_ITEM, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[CTRL_INV], scale, 0, 2, (ConfigMgr.gamepadIcons == 0 ? new Vector2(36, -61) : new Vector2(66, -91)), 250f);
			DrawKey(p, centerVec, infos[CTRL_RT_ROLL], scale, 1, 0, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[CTRL_RB_USE_ITEM], scale, 1, 1, (ConfigMgr.gamepadIcons == 0 ? new Vector2(102, -111) : new Vector2(97, -102)), 250f);
			DrawKey(p, centerVec, infos[CTRL_X_ATTACK], scale, 1, CTRL_X_ATTACK, (ConfigMgr.gamepadIcons == 0 ? new Vector2(121, -74) : new Vector2(120, -69)), 250f);
			DrawKey(p, centerVec, infos[CTRL_Y_STRONG], scale, 1, CTRL_Y_STRONG, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[6], scale, 1, CTRL_B_USE, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[5], scale, 1, CTRL_A_JUMP, new Vector2(), 250f);
			DrawKey(p, centerVec, infos[7], scale, 1, 9, (ConfigMgr.gamepadIcons == 0 ? new Vector2(65, 20) : new Vector2(68, -1)), 250f);
			// Menu rows start 84 units above the panel bottom and are 40 units apart.
			float hy = dRect.Bottom - 84f * scale;
			for (int i = 0; i < item.Length; i++)
			{
				float sel = item[i].sel * 0.6f;
				float dy = 40f;
				float tempHy = hy + i * dy * scale;
				if (selected == i)
				{
					// Records the y of the selected row in selectedScroll.
					selectedScroll = tempHy;
				}
				float at = alpha;
				int xalign = 1;
				// Label brightness is 0.5 plus 0.6 times sel.
				float xsel = sel + 0.5f;
				Vector2 labelpos = new Vector2(dRect.Center.X, tempHy);
				// Locked items show lockStr instead of the label chosen by selX.
				Text.DrawText(item[i].locked ? item[i].lockStr : item[i].str[item[i].selX], labelpos, new Color(xsel, xsel, xsel, at), 0.45f * scale, xalign, p, 1);
				InterfaceRender.DrawRect(new Rectangle((int)(labelpos.X - 242 * scale), (int)(labelpos.Y - 21f * scale), (int)(484f * scale), (int)(42f * scale)), sel * alpha, 1);
			}
		}
		/// <summary>
		/// Draws one label and an optional connector from the label edge to a point on the pad
		/// picture. The text color uses the level's alpha field, not the alpha argument of
		/// SelectedDraw.
		/// </summary>
		private void DrawKey(Player p, Vector2 centerVec, StringBuilder str, float scale, int side, int line, Vector2 drawLine, float maxLen = -1)
		{
			int dx = 1;
			bool rightRaised = false;
			// Side -2 is a left label whose connector starts halfway across the text, shifted 10
			// units up or down, instead of past its right end.
			if (side == -2)
			{
				rightRaised = true;
				side = -1;
			}
			// The alignment value passed to DrawText is 0 for the left column, 2 for the right,
			// and 1 otherwise.
			switch (side)
			{
				case -1:
					dx = 0;
					break;
				case 1:
					dx = 2;
					break;
				default:
					break;
			}
			Vector2 textVec = centerVec + new Vector2(245 * scale * side, (-180 + line * 32) * scale);
			if (maxLen > -1)
			{
				Text.DrawText(str, textVec, new Color(1, 1, 1, alpha), 0.45f * scale, dx, maxLen * scale);
			}
			else
			{
				Text.DrawText(str, textVec, new Color(1, 1, 1, alpha), 0.45f * scale, dx);
			}
			// Both offsets must be nonzero, so a vector with either component zero draws no
			// connector.
			if (drawLine.X != 0 && drawLine.Y != 0)
			{
				Vector2 v1 = textVec;
				switch (side)
				{
					case -1:
						if (rightRaised)
						{
							// Text width is measured at 0.36 and multiplied by scale to locate the
							// label's edge.
							v1.X += Text.GetStringSpace(str, 0.36f, p, 0) * scale * 0.5f;
							if (line > 5)
							{
								v1.Y -= (10 * scale);
							}
							else
							{
								v1.Y += (10 * scale);
							}
						}
						else
						{
							v1.X += Text.GetStringSpace(str, 0.36f, p, 0) * scale;
							v1.X += 4 * scale;
						}
						break;
					case 1:
						// For the right column the connector starts one text width left of the
						// anchor, plus 4 more units.
						v1.X -= Text.GetStringSpace(str, 0.36f, p, 0) * scale;
						v1.X -= 4 * scale;
						break;
					case 0:
						if (line > 5)
						{
							v1.Y -= 10 * scale;
						}
						else
						{
							v1.Y += 10 * scale;
						}
						break;
				}
				v1.X += 4 * scale;
				// The target point is the offset times scale times 0.8, the same 0.8 factor the
				// picture is drawn at.
				Vector2 v2 = centerVec + drawLine * scale * 0.8f;
				// The connector is a 1 by 1 texture centered between both ends, rotated to their
				// angle and stretched to their distance, 2 pixels thick at a quarter of alpha.
				SpriteTools.sprite.Draw(Game1.nullTex, (v1 + v2) / 2, new Rectangle?(new Rectangle(0, 0, 1, 1)), new Color(1, 1, 1, alpha * 0.25f), Trig.GetAngle(v2, v1), new Vector2(0.5f, 0.5f), new Vector2((v2 - v1).Length(), 2), SpriteEffects.None, 1f);
			}
		}
		public override void Select(Player p, int o)
		{
			if (selected == BACK)
			{
				// The config is written before leaving, so the button choice mirrored in
				// SelectedUpdate persists.
				ConfigMgr.Write();
				p.menuMgr.DoLevelTrans(32);
			}
			base.Select(p, o);
		}
		public override void Cancel(Player p, int o)
		{
			ConfigMgr.Write();
			p.menuMgr.DoLevelTrans(32);
			base.Cancel(p, o);
		}
	}
}
