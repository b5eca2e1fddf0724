/*
 * Edits a numeric randomizer seed for character creation in a dialog drawn over its parent menu.
 * The static SeedBuffer holds up to ten typed digits, and UpdateSeed compares the current and
 * previous keyboard state so each key acts once per press. Up or down toggles between the seed
 * field and the accept button, and mouse clicks select either. Accepting parses the buffer into
 * the player's seed before a special transition, while cancel returns to menu level 3.
 */
using System.Text;
using ProjectTower.hud;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using MapEdit;
using DialogEdit;
using ProjectTower.gamestate;
using ProjectTower.character;
using ProjectTower.player;

namespace ProjectTower.menu.levels
{
	class SetRandomizerSeed : MenuLevel
	{
		player.Player p;
		public bool inited;
		/// <summary>
		/// Keyboard state from the previous frame, used to tell new presses from keys being held.
		/// </summary>
		private KeyboardState pks;

		public const int SEED = 0;
		public const int ACCEPT = 1;

		/// <summary>
		/// Static, so the typed seed is shared by all instances and kept after the menu is left.
		/// </summary>
		public static StringBuilder SeedBuffer;

		public SetRandomizerSeed()
		{
			showParent = 3;
			title = new StringBuilder(LocStrings.GetLocStr(1134));
			item = new MenuItem[]
			{
				new MenuItem(SEED, ""),
				new MenuItem(ACCEPT, LocStrings.GetLocStr(222))
			};
			SeedBuffer = new StringBuilder("");
			hijackDraw = true;
			horizontalButtons = true;
		}

		public override void SelectedDraw(player.Player p, float alpha, float scale, Rectangle dRect)
		{
			float xFac = ScrollManager.GetHdFactor();

			int width = (int)(400 * xFac);
			int height = (int)(200 * xFac);

			// The dialog is centred on the screen and sized by the HD factor, not by dRect.
			Rectangle rect = new Rectangle((int)ScrollManager.screenSize.X / 2 - width / 2, (int)ScrollManager.screenSize.Y / 2 - height / 2, width, height);
			InterfaceRender.DrawRect(rect, alpha);

			Text.DrawText(title, new Vector2(rect.Center.X, rect.Y + 40 * xFac), new Color(1, 1, 1, alpha), 0.55f * xFac, 1);
			
			int j = 0;
			Rectangle colTextRect;
			Rectangle colRect;
			bool hover = false;

			colTextRect = rect;
			colTextRect.X = colTextRect.Center.X - (int)(100 * xFac);
			colTextRect.Y += (int)(78 * xFac);
			Vector2 cPos;

			colRect = new Rectangle(colTextRect.X, colTextRect.Y + j, (int)(200 * xFac), (int)(36 * xFac));
			hover = false;
			if (MouseMgr.IsMouseInRect(p, colRect))
			{
				hover = true;
				if (MouseMgr.isClick)
				{
					selected = SEED;
				}
			}

			InterfaceRender.DrawRect(colRect, alpha * (0.5f + item[0].sel * 0.5f) + (hover ? 0.5f : 0), 1);
			cPos = new Vector2(colTextRect.X + 4 * xFac, colTextRect.Y + j + 17 * xFac);
			// A quarter of the dialog width (100 of 400) from the field's left edge is the middle
			// of the 200-wide field.
			Vector2 valPos = new Vector2(colTextRect.X + colTextRect.Width * 0.25f, cPos.Y);
			string valString = SeedBuffer.ToString();

			// An empty buffer shows a localized placeholder instead of nothing.
			if (valString == String.Empty)
			{
				valString = LocStrings.GetLocStr(422);
			}

			Text.DrawText(new StringBuilder(valString),
				valPos, new Color(1, 1, 1, alpha * (item[SEED].sel * 0.5f + 0.5f)), 0.55f * xFac, 1, 184f, p, 0);

			// The cursor shows only while the field is selected and not yet full, and shifting it
			// by half the buffer's measured width places it after the last digit.
			if (selected == SEED && SeedBuffer.Length < 10)
			{
				float seedLength = Text.GetStringSpace(SeedBuffer, 0.44000003f, p, 0) * xFac;

				if (seedLength < 180 * xFac)
				{
					valPos.X += seedLength / 2f;
					Text.DrawText(new StringBuilder("_"),
						valPos, new Color(1, 1, 1, alpha * (item[SEED].sel * 0.5f + 0.5f)), 0.55f * xFac, 1, 184f * xFac, p, 0);
				}
			}

			for (int i = 1; i < item.Length; i++)
			{
				int tw = (int)(Text.GetStringSpace(item[i].str[0], 0.65f, p, 0) * xFac);
				// Buttons share the dialog width, with button i at i / item.Length of it, so with
				// two items ACCEPT sits at the centre.
				cPos = new Vector2(rect.X + rect.Width * ((1f + (i - 1)) / item.Length), rect.Y + 142 * xFac);

				Text.DrawText(item[i].str[0],
					cPos, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * xFac, 1);

				colRect = new Rectangle((int)cPos.X - tw / 2, (int)(cPos.Y - 9 * 2 * xFac), tw, (int)(38 * xFac));
				hover = false;
				if (MouseMgr.IsMouseInRect(p, colRect))
				{
					hover = true;
					if (MouseMgr.isClick)
					{
						// A click both selects the button and queues an accept, so it acts like
						// pressing confirm.
						selected = i;
						p.keyQueueAccept = true;
					}
				}

				if (item[i].sel > 0 || hover)
				{
					InterfaceRender.DrawRect(colRect, alpha * item[i].sel * 0.85f + (hover ? 0.5f : 0), 1);
				}
			}

			base.SelectedDraw(p, alpha, scale, dRect);
		}

		public static bool UpdateSeed(player.Player p, KeyboardState ks, KeyboardState pks, bool selected, bool initialNameScreen)
		{
			int charLimit = 10;
			bool canAccept = false;
			if (selected)
			{
				// Only keys missing from the previous state count as new, so a held digit is
				// appended once.
				foreach (Keys k in ks.GetPressedKeys())
				{
					bool isNew = true;
					foreach (Keys kk in pks.GetPressedKeys())
					{
						if (kk == k)
						{
							isNew = false;
						}
					}

					if (isNew)
					{
						int nameLength = SeedBuffer.Length;
						switch (k)
						{
							case Keys.D0:
							case Keys.D1:
							case Keys.D2:
							case Keys.D3:
							case Keys.D4:
							case Keys.D5:
							case Keys.D6:
							case Keys.D7:
							case Keys.D8:
							case Keys.D9:
								if (nameLength < charLimit)
									SeedBuffer.Append(k.ToString().Remove(0, 1));
								break;
							case Keys.NumPad0:
							case Keys.NumPad1:
							case Keys.NumPad2:
							case Keys.NumPad3:
							case Keys.NumPad4:
							case Keys.NumPad5:
							case Keys.NumPad6:
							case Keys.NumPad7:
							case Keys.NumPad8:
							case Keys.NumPad9:
								if (nameLength < charLimit)
									SeedBuffer.Append(k.ToString().Remove(0, 6));
								break;
							case Keys.Back:
								if (nameLength > 0)
									SeedBuffer.Remove(SeedBuffer.Length - 1, 1);
								break;
							case Keys.Enter:
								// Enter stops processing the remaining pressed keys for this
								// frame.
								return canAccept;
						}
					}
				}
			}

			return canAccept;
		}

		public override void SelectedUpdate(player.Player p)
		{
			KeyboardState ks = gamestate.GlobalInputMgr.GetKeyboardState();
			UpdateSeed(p, ks, pks, selected == SEED, true);
			// Stored after the call, so the next frame compares against this frame's keys.
			pks = ks;

			if (p.menuMgr.keys.GetUp(gamestate.GameStateManager.mainPlayerIdx) > -1 || p.menuMgr.keys.GetDown(gamestate.GameStateManager.mainPlayerIdx) > -1)
			{
				if (this.selected == SEED)
				{
					this.selected = ACCEPT;
				}
				else
				{
					this.selected = SEED;
				}

				audio.Sound.PlaySelect();
			}
			((CreateCharacter)p.menuMgr.menuLevel[3]).SelectedUpdate(p);
			base.SelectedUpdate(p);
		}

		public override void Select(player.Player p, int o)
		{
			switch (selected)
			{
				case SEED:
					// Confirming on the field moves the cursor to the accept button rather than
					// accepting.
					selected = ACCEPT;
					audio.Sound.PlaySelect();
					break;
				case ACCEPT:
					SetSeedValue(p);
					p.menuMgr.DoSpecialTrans(0);
					break;
			}
			base.Select(p, o);
		}

		public override void Cancel(player.Player p, int o)
		{
			audio.Sound.PlayCancel();
			p.menuMgr.DoLevelTrans(3);
			base.Cancel(p, o);
		}

		public static void SetSeedValue(player.Player p)
		{
			// Acts only while no menu transition is in progress, that is, while transMode is 0.
			if (p.menuMgr.transMode == 0)
			{
				uint val;
				if (uint.TryParse(SeedBuffer.ToString(), out val))
				{

					int newVal = (int)val;
					// Ten digits can exceed int: "4294967295" parses as a uint and is clamped to
					// 2147483647. An empty or unparsable buffer leaves p.seed unchanged.
					if (val > int.MaxValue)
					{
						newVal = int.MaxValue;
					}

					p.seed = newVal;
				}
				p.menuMgr.DoSpecialTrans(0);
				audio.Sound.PlayConfirm();
			}
		}
	}
}
