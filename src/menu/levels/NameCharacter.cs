/*
 * Name-entry menu level that builds a character name in the static NameBuffer from raw keyboard
 * presses and mirrors it into the CreateCharacter level held at menuLevel[3]. Each update feeds
 * UpdateName the current and previous keyboard states, then runs CreateCharacter's own update.
 * Each draw pushes NameBuffer into that level through UpdateCharacterName and renders the window,
 * the text field with its cursor, and the accept and cancel buttons. Up or down toggles focus
 * between the field and accept. Accepting initializes CreateCharacter and moves to level 3, while
 * cancel needs two presses before it leaves for level 1.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.hud;
using ProjectTower.gamestate;
using ProjectTower.audio;
namespace ProjectTower.menu.levels
{
	public class NameCharacter : MenuLevel
	{
		/// <summary>
		/// Keyboard state from the previous SelectedUpdate; comparing against it makes a held key
		/// count only on the frame it goes down.
		/// </summary>
		private KeyboardState pks;

		public const int NAME = 0;
		public const int ACCEPT = 1;
		public const int CANCEL = 2;

		/// <summary>
		/// Static, so UpdateName and UpdateCharacterName use it without an instance; it is not
		/// created in this class, and UpdateCharacterName returns early while it is null.
		/// </summary>
		public static System.Text.StringBuilder NameBuffer;

		public NameCharacter()
		{
			title = new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(221));
			// The NAME item has no label because SelectedDraw draws that field from NameBuffer.
			item = new MenuItem[]{ new MenuItem(NAME, ""),
									new MenuItem(ACCEPT, DialogEdit.LocStrings.GetLocStr(222)),
								new MenuItem(CANCEL, DialogEdit.LocStrings.GetLocStr(99)) };
			hijackDraw = true;
			horizontalButtons = true;
		}

		public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor();
			int nameWindowWidth = (int)(400.0f * hdFactor);
			int nameWindowHeight = (int)(200.0f * hdFactor);
			// Centres the window: on a 1920x1080 screen with hdFactor 1, the 400x200 window starts
			// at (760, 440).
			Rectangle nameWindow = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - nameWindowWidth / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - nameWindowHeight / 2, nameWindowWidth, nameWindowHeight);

			InterfaceRender.DrawRect(nameWindow, alpha);
			//hard coded tiles for rect
			for (int i = 0; i < 4; i++)
			{
				// i%2 picks the left or right edge and i/2 the top or bottom; the right and bottom
				// corners flip the same source tile and shift its origin, so one sprite serves all
				// four corners.
				SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(((i%2 == 0)?(nameWindow.X):(nameWindow.Right)), (((i/2 == 0)?(nameWindow.Y):(nameWindow.Bottom)))), 
					new Rectangle(128, 128, 448, 384), new Color(1.0f, 1.0f, 1.0f, alpha*0.45f), 0, new Vector2(64 + ((i%2 != 0)?(320):(0)), 64 + ((i/2 > 0)?(256):(0))), 0.65f*hdFactor, 
					((i%2 != 0)?(SpriteEffects.FlipHorizontally):(SpriteEffects.None)) | ((i/2 > 0)?(SpriteEffects.FlipVertically):(SpriteEffects.None)), 1.0f);
			}

			//Draw title
			Text.DrawText(title, new Vector2(nameWindow.Center.X, nameWindow.Y + 40*hdFactor), new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f*hdFactor, 1);
			int textHeightOffset = 0;

			Rectangle textField = nameWindow;
			textField.X = (int)(textField.Center.X - 100 * hdFactor);
			textField.Y = (int)(textField.Y + 78*hdFactor);

			Rectangle textButton = new Rectangle(textField.X, textField.Y + textHeightOffset, (int)(200 * hdFactor), (int)(36 * hdFactor));

			bool isMouseOver = false;

			// Clicking inside the text field moves focus to NAME.
			if (MouseMgr.IsMouseInRect(p, textButton))
			{
				isMouseOver = true;
				if (MouseMgr.isClick)
				{
					selected = NAME;
				}
			}
			// The field brightens with the item's sel value, plus 0.5 while hovered.
			InterfaceRender.DrawRect(textButton, alpha * (0.5f + item[0].sel * 0.5f) + ((isMouseOver)?(0.5f):(0)), 1);

			// The copy runs every time this level is drawn, so CreateCharacter sees each keystroke
			// without an explicit commit.
			UpdateCharacterName((CreateCharacter)p.menuMgr.menuLevel[3]);

			Vector2 namePos = new Vector2(textField.X + 4.0f * hdFactor, textField.Y + textHeightOffset + 17 * hdFactor);
			Text.DrawText(NameBuffer, namePos, new Color(1.0f, 1.0f, 1.0f, alpha*(item[0].sel * 0.5f + 0.5f)), 0.55f*hdFactor, 
			0, 184*hdFactor, p, 0);
			if (selected == NAME)
			{
				// The underscore cursor shows only while the field has focus, the name is below
				// UpdateName's 16-character cap, and the measured text is narrower than 180 scaled
				// units, which keeps it inside the 184-wide text area.
				if (NameBuffer.Length < 16)
				{
					float xSize = Text.GetStringSpace(NameBuffer, 0.55f*0.8f*hdFactor, p, 0);
					if (xSize < 180 * hdFactor)
					{
						namePos.X += xSize;
						Text.DrawText(new System.Text.StringBuilder("_"), namePos, new Color(1.0f, 1.0f, 1.0f, alpha*(item[0].sel * 0.5f + 0.5f)), 0.55f*hdFactor, 
						0, 184 * hdFactor, p, 0);
					}
				}
			}

			for (int i = 1; i < item.Length; i++)
			{
				int xSize = (int)Text.GetStringSpace(item[i].str[0], 0.65f*hdFactor, p, 0);
				// Button i sits at i/item.Length of the window width: with three items, accept is
				// at 1/3 and cancel at 2/3.
				Vector2 strPos = new Vector2(nameWindow.X + nameWindow.Width*(((float)(1 + (i - 1)))/((float)(item.Length))), nameWindow.Y + 142*hdFactor);
				Text.DrawText(item[i].str[0], strPos, new Color(1.0f, 1.0f, 1.0f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f*hdFactor, 1);

				Rectangle choiceButton = new Rectangle((int)strPos.X - xSize / 2, (int)(strPos.Y - 18 * hdFactor), xSize, (int)(38 * hdFactor));

				bool isMouseOver1 = false;

				if (MouseMgr.IsMouseInRect(p, choiceButton))
				{
					isMouseOver1 = true;
					if (MouseMgr.isClick)
					{
						selected = i;
						// A click both selects the button and raises keyQueueAccept on the player.
						p.keyQueueAccept = true;
					}
				}

				if (item[i].sel > 0 || isMouseOver1)
				{
					InterfaceRender.DrawRect(choiceButton, alpha * (item[i].sel) * 0.85f + ((isMouseOver1)?(0.5f):(0)), 1);
				}
			}

			base.SelectedDraw(p, alpha, scale, dRect);
		}

		/// <summary>
		/// Applies only newly pressed keys to NameBuffer, and only when selected is true. Letters
		/// append in lowercase unless a shift key is held; apostrophe and minus append only without
		/// shift; space always appends; Back removes the last character. Every append is refused
		/// once the buffer holds 16 characters. It returns false on every path.
		/// </summary>
		public static bool UpdateName(ProjectTower.player.Player p, KeyboardState ks, KeyboardState pks, bool selected, bool initialNameScreen)
		{
			int nameLengthCap = 16;
			bool useJSON = false;
			if (selected)
			{
				bool shiftKey = false;
				foreach (Keys k in ks.GetPressedKeys())
				{
					if (k == Keys.LeftShift || k == Keys.RightShift)
					{
						shiftKey = true;
					}
				}
				// A key counts as pressed only if it is absent from pks; e.g. holding A across two
				// frames appends a single "a".
				foreach (Keys k in ks.GetPressedKeys())
				{
					bool wasPressed = true;
					foreach (Keys pk in pks.GetPressedKeys())
					{
						if (pk == k)
						{
							wasPressed = false;
						}
					}
					if (wasPressed)
					{
						// The length is read again for each key, so several letters pressed in one
						// frame still stop at the cap.
						int namelength = NameBuffer.Length;
						switch (k)
						{
							case Keys.Back:
								if (namelength > 0)
								{
									NameBuffer.Remove(NameBuffer.Length - 1, 1);
								}
								break;
							case Keys.Q:
							case Keys.W:
							case Keys.E:
							case Keys.R:
							case Keys.T:
							case Keys.Y:
							case Keys.U:
							case Keys.I:
							case Keys.O:
							case Keys.P:
							case Keys.A:
							case Keys.S:
							case Keys.D:
							case Keys.F:
							case Keys.G:
							case Keys.H:
							case Keys.J:
							case Keys.K:
							case Keys.L:
							case Keys.Z:
							case Keys.X:
							case Keys.C:
							case Keys.V:
							case Keys.B:
							case Keys.N:
							case Keys.M:
								if (namelength < nameLengthCap)
								{
									if (shiftKey)
									{
										// Keys.ToString() gives the enum name, e.g. Keys.Q gives
										// "Q", which is lowered to "q" when no shift key is held.
										NameBuffer.Append(k.ToString());
									}
									else
									{
										NameBuffer.Append(k.ToString().ToLower());
									}
								}
								break;
							case Keys.OemQuotes:
								if (namelength < nameLengthCap)
								{
									if (!shiftKey)
									{
										NameBuffer.Append("'");
									}
								}
								break;
							case Keys.OemMinus:
								if (namelength < nameLengthCap)
								{
									if (!shiftKey)
									{
										NameBuffer.Append("-");
									}
								}
								break;
							case Keys.Space:
								if (namelength < nameLengthCap)
								{
									NameBuffer.Append(" ");
								}
								break;
							case Keys.Enter:
								if (!initialNameScreen)
								{
									if (p.menuMgr.transMode == 0)
									{
										p.menuMgr.DoLevelTrans(3);
										Sound.PlayConfirm();
									}
								}
								// Enter returns at once, so any other keys pressed in the same
								// frame are ignored.
								return useJSON;
							default:
								break;
						}
					}
				}
			}
			return useJSON;
		}

		public override void SelectedUpdate(ProjectTower.player.Player p)
		{
			KeyboardState ks = GlobalInputMgr.GetKeyboardState();
			// Passing true for initialNameScreen means Enter on this screen only stops key
			// handling and never triggers the level 3 transition.
			UpdateName(p, ks, pks, selected == NAME, true);
			// Stored after the call so that the next frame compares against this one.
			pks = ks;

			((CreateCharacter)p.menuMgr.menuLevel[3]).SelectedUpdate(p);

			// Up or down from any item toggles focus: from NAME to ACCEPT, and from ACCEPT or
			// CANCEL back to NAME.
			if (p.menuMgr.keys.GetUp(GameStateManager.mainPlayerIdx) > -1 || p.menuMgr.keys.GetDown(GameStateManager.mainPlayerIdx) > -1)
			{
				if (selected == NAME)
				{
					selected = ACCEPT;
				}
				else
				{
					selected = NAME;
				}
				Sound.PlaySelect();
			}
			base.SelectedUpdate(p);
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			switch (selected)
			{
				case NAME:
					// Selecting while on the name field moves focus to accept rather than
					// confirming the name.
					selected = ACCEPT;
					Sound.PlaySelect();
					break;
				case CANCEL:
					p.menuMgr.DoLevelTrans(1);
					break;
				case ACCEPT:
					((CreateCharacter)p.menuMgr.menuLevel[3]).Init(p);
					p.menuMgr.DoLevelTrans(3);
					break;
			}
			base.Select(p, o);
		}

		public override void Cancel(ProjectTower.player.Player p, int o)
		{
			// The first cancel only moves focus to the cancel button with a sound; a second cancel
			// while it has focus leaves for level 1.
			if (selected != CANCEL)
			{
				selected = CANCEL;
				Sound.PlayCancel();
			}
			else
			{
				p.menuMgr.DoLevelTrans(1);
			}
			base.Cancel(p, o);
		}

		/// <summary>
		/// Writes both name and nameStr, and only when the text differs, so an unchanged buffer
		/// does not rebuild nameStr on every draw.
		/// </summary>
		internal static void UpdateCharacterName(CreateCharacter createCharacter)
		{
			if (NameBuffer == null) { return; }
			if (createCharacter.name != NameBuffer.ToString())
			{
				createCharacter.nameStr = new System.Text.StringBuilder(NameBuffer.ToString());
				createCharacter.name = NameBuffer.ToString();
			}
		}
	}
}
