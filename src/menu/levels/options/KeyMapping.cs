/*
 * Builds the menu level where a player views and changes the key bindings of one input profile.
 * The constructor fills a fixed list of 20 binding rows, then a reset row and a back row.
 * SelectedDraw lays out and scrolls the rows, reads the mouse, and prints each binding's current
 * key names. SelectedUpdate then eases the scroll offset using the rectangles that the previous
 * draw left behind. Select sends a binding row to the RemapKey level (menu level 36) with the
 * chosen profile, input index and column.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.player;
using DialogEdit;

namespace ProjectTower.menu.levels.options {
	/// <summary>
	/// Init must be called with a profile index before the level is shown, because profIdx decides
	/// how many key columns are drawn and edited.
	/// </summary>
	public class KeyMapping : MenuLevel {
		/// <summary>
		/// Row ids double as indexes into item, so each constant must equal the position of its
		/// MenuItem in the constructor's array.
		/// </summary>
		public const int KEY_P1_LEFT = 0;
		public const int KEY_P1_RIGHT = 1;
		public const int KEY_P1_UP = 2;
		public const int KEY_P1_DOWN = 3;

		public const int KEY_P1_BLOCK = 4;
		public const int KEY_P1_DODGE = 5;
		public const int KEY_P1_ATTACK = 6;
		public const int KEY_P1_STRONG = 7;

		public const int KEY_P1_USE = 8;
		public const int KEY_P1_JUMP = 9;
		public const int KEY_P1_INV_LEFT = 10;
		public const int KEY_P1_INV_RIGHT = 11;
		public const int KEY_P1_USE_ITEM = 12;
		public const int KEY_P1_TORCH = 13;
		public const int KEY_P1_SWITCH_LOADOUTS = 14;
		public const int KEY_P1_INV = 15;
		public const int KEY_P1_LOOK_LEFT = 16;
		public const int KEY_P1_LOOK_RIGHT = 17;
		public const int KEY_P1_LOOK_UP = 18;
		public const int KEY_P1_LOOK_DOWN = 19;
		/// <summary>
		/// Every row below RESET_DEFAULTS is a binding row, and loops use it as the exclusive
		/// bound.
		/// </summary>
		public const int RESET_DEFAULTS = 20;
		public const int BACK = 21;

		/// <summary>
		/// keyScroll is subtracted from each row's y, while selScroll holds the on-screen Y of the
		/// lastSelected row from the latest draw.
		/// </summary>
		private float keyScroll;
		private float selScroll = 0f;
		/// <summary>
		/// Visible list area from the latest SelectedDraw, which SelectedUpdate uses to decide
		/// whether to scroll.
		/// </summary>
		private Rectangle curRect;
		/// <summary>
		/// Row that the scroll follows: the hovered row while the mouse drives the menu, otherwise
		/// the keyboard or pad selection.
		/// </summary>
		int lastSelected;

		/// <summary>
		/// Input profile being edited. Profile 0 shows two key columns per binding and any other
		/// profile shows one.
		/// </summary>
		private int profIdx;

		public KeyMapping() {

			// Entries are in the same order as the row constants, so item[KEY_P1_JUMP] is the jump
			// row.
			this.item = new MenuItem[] {
				new MenuItem(KEY_P1_LEFT, LocStrings.GetLocStr(1078)),
				new MenuItem(KEY_P1_RIGHT, LocStrings.GetLocStr(1079)),
				new MenuItem(KEY_P1_UP, LocStrings.GetLocStr(1080)),
				new MenuItem(KEY_P1_DOWN, LocStrings.GetLocStr(1081)),

				new MenuItem(KEY_P1_BLOCK, LocStrings.GetLocStr(908)),
				new MenuItem(KEY_P1_DODGE, LocStrings.GetLocStr(910)),
				new MenuItem(KEY_P1_ATTACK, LocStrings.GetLocStr(903)),
				new MenuItem(KEY_P1_STRONG, LocStrings.GetLocStr(904)),

				new MenuItem(KEY_P1_USE, LocStrings.GetLocStr(905)),
				new MenuItem(KEY_P1_JUMP, LocStrings.GetLocStr(906)),
				new MenuItem(KEY_P1_INV_LEFT, LocStrings.GetLocStr(1082)),
				new MenuItem(KEY_P1_INV_RIGHT, LocStrings.GetLocStr(1083)),
				new MenuItem(KEY_P1_USE_ITEM, LocStrings.GetLocStr(911)),
				new MenuItem(KEY_P1_TORCH, LocStrings.GetLocStr(902)),
				new MenuItem(KEY_P1_SWITCH_LOADOUTS, LocStrings.GetLocStr(909)),
				new MenuItem(KEY_P1_INV, LocStrings.GetLocStr(912)),
				new MenuItem(KEY_P1_LOOK_LEFT, LocStrings.GetLocStr(1084)),
				new MenuItem(KEY_P1_LOOK_RIGHT, LocStrings.GetLocStr(1085)),
				new MenuItem(KEY_P1_LOOK_UP, LocStrings.GetLocStr(1086)),
				new MenuItem(KEY_P1_LOOK_DOWN, LocStrings.GetLocStr(1087)),

				new MenuItem(RESET_DEFAULTS, LocStrings.GetLocStr(1088)),
				new MenuItem(BACK, LocStrings.GetLocStr(223)),
			};

			this.hijackDraw = true;
			this.keyMapper = true;

			// Only binding rows get keyMapper, which switches them to the column-based highlight
			// and mouse handling in SelectedDraw.
			for(int i = 0; i < RESET_DEFAULTS; i++) {
				this.item[i].keyMapper = true;
			}
		}

		/// <summary>
		/// Runs the action for the current row and then always calls base.Select.
		/// </summary>
		public override void Select(Player p, int o) {
			switch(this.selected) {
			case KEY_P1_LEFT:
			case KEY_P1_RIGHT:
			case KEY_P1_UP:
			case KEY_P1_DOWN:
			case KEY_P1_BLOCK:
			case KEY_P1_DODGE:
			case KEY_P1_ATTACK:
			case KEY_P1_STRONG:
			case KEY_P1_USE:
			case KEY_P1_JUMP:
			case KEY_P1_INV_LEFT:
			case KEY_P1_INV_RIGHT:
			case KEY_P1_USE_ITEM:
			case KEY_P1_TORCH:
			case KEY_P1_SWITCH_LOADOUTS:
			case KEY_P1_INV:
			case KEY_P1_LOOK_LEFT:
			case KEY_P1_LOOK_RIGHT:
			case KEY_P1_LOOK_UP:
			case KEY_P1_LOOK_DOWN:
				// Turns the row into an InputProfile index, and the -1 result for non-binding rows
				// skips the transition.
				int idx = GetKeyIdx(this.selected);
				if(profIdx > -1 && idx > -1) {
					p.menuMgr.DoLevelTrans(36);
					// Profile 0 passes the selected column (selX) as the mapping slot. Other
					// profiles always edit slot 1, the only one they display.
					if(this.profIdx == 0) {
						((RemapKey)p.menuMgr.menuLevel[36]).Init(profIdx, idx, item[this.selected].selX, item[this.selected].str[0].ToString());
					} else {
						((RemapKey)p.menuMgr.menuLevel[36]).Init(profIdx, idx, 1, item[this.selected].str[0].ToString());
					}
				}
				break;
			case RESET_DEFAULTS:
				((ResetKeysYouSure)p.menuMgr.menuLevel[39]).Init(profIdx, p);
				p.menuMgr.DoLevelTrans(39);
				break;
			case BACK:
				// Leaving by Back or by Cancel persists the bindings before moving to menu level
				// 37.
				ConfigMgr.Write();
				p.menuMgr.DoLevelTrans(37);
				break;
			default:
				break;
			}
			base.Select(p, o);
		}

		/// <summary>
		/// Converts a row id to an InputProfile key index, returning -1 for the reset and back
		/// rows. GetLineFromInputIdx is its inverse.
		/// </summary>
		private int GetKeyIdx(int sel) {
			switch(sel) {
				case KEY_P1_LEFT:
					return InputProfile.KEY_LEFT;
				case KEY_P1_RIGHT:
					return InputProfile.KEY_RIGHT;
				case KEY_P1_UP:
					return InputProfile.KEY_UP;
				case KEY_P1_DOWN:
					return InputProfile.KEY_DOWN;
				case KEY_P1_BLOCK:
					return InputProfile.KEY_OFFHAND;
				case KEY_P1_DODGE:
					return InputProfile.KEY_DODGE;
				case KEY_P1_ATTACK:
					return InputProfile.KEY_ATTACK;
				case KEY_P1_STRONG:
					return InputProfile.KEY_STRONG;
				case KEY_P1_USE:
					return InputProfile.KEY_USE;
				case KEY_P1_JUMP:
					return InputProfile.KEY_JUMP;
				case KEY_P1_INV_LEFT:
					return InputProfile.KEY_ITEM_LEFT;
				case KEY_P1_INV_RIGHT:
					return InputProfile.KEY_ITEM_RIGHT;
				case KEY_P1_USE_ITEM:
					return InputProfile.KEY_USE_ITEM;
				case KEY_P1_TORCH:
					return InputProfile.KEY_TORCH;
				case KEY_P1_SWITCH_LOADOUTS:
					return InputProfile.KEY_SWITCH_LOADOUT;
				case KEY_P1_INV:
					return InputProfile.KEY_INVENTORY;
				case KEY_P1_LOOK_LEFT:
					return InputProfile.KEY_LOOK_LEFT;
				case KEY_P1_LOOK_RIGHT:
					return InputProfile.KEY_LOOK_RIGHT;
				case KEY_P1_LOOK_UP:
					return InputProfile.KEY_LOOK_UP;
				case KEY_P1_LOOK_DOWN:
					return InputProfile.KEY_LOOK_DOWN;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Must run before the level is used. RemapKey calls it again each time it returns here.
		/// </summary>
		public void Init(int profIdx) {
			this.profIdx = profIdx;
		}	
	
		/// <summary>
		/// Uses curRect and selScroll from the previous draw to move keyScroll toward the tracked
		/// row, at a speed proportional to how far that row is outside the area. For example, with
		/// the row 30 px above curRect.Top and frameTime 0.016, keyScroll drops by 30*0.016*20 =
		/// 9.6. Before the first draw curRect is empty and selScroll is 0, so nothing moves.
		/// </summary>
		public override void SelectedUpdate(Player p) {
			if(selScroll < this.curRect.Top) {
				this.keyScroll -= ((this.curRect.Top - selScroll) * Game1.frameTime * 20f);
			}

			if(selScroll > this.curRect.Bottom) {
				this.keyScroll += ((selScroll - this.curRect.Bottom) * Game1.frameTime * 20f);
			}
		
			base.SelectedUpdate(p);
		}

		/// <summary>
		/// RemapKey uses this to find the row whose label names the binding that already holds a
		/// key. It returns -1 for unknown indexes.
		/// </summary>
		public int GetLineFromInputIdx(int idx) {
			switch(idx) {
			case InputProfile.KEY_LEFT:
				return KEY_P1_LEFT;
			case InputProfile.KEY_RIGHT:
				return KEY_P1_RIGHT;
			case InputProfile.KEY_UP:
				return KEY_P1_UP;
			case InputProfile.KEY_DOWN:
				return KEY_P1_DOWN;
			case InputProfile.KEY_LOOK_LEFT:
				return KEY_P1_LOOK_LEFT;
			case InputProfile.KEY_LOOK_RIGHT:
				return KEY_P1_LOOK_RIGHT;
			case InputProfile.KEY_LOOK_UP:
				return KEY_P1_LOOK_UP;
			case InputProfile.KEY_LOOK_DOWN:
				return KEY_P1_LOOK_DOWN;
			case InputProfile.KEY_OFFHAND:
				return KEY_P1_BLOCK;
			case InputProfile.KEY_DODGE:
				return KEY_P1_DODGE;
			case InputProfile.KEY_JUMP:
				return KEY_P1_JUMP;
			case InputProfile.KEY_USE:
				return KEY_P1_USE;
			case InputProfile.KEY_USE_ITEM:
				return KEY_P1_USE_ITEM;
			case InputProfile.KEY_ITEM_RIGHT:
				return KEY_P1_INV_RIGHT;
			case InputProfile.KEY_ITEM_LEFT:
				return KEY_P1_INV_LEFT;
			case InputProfile.KEY_TORCH:
				return KEY_P1_TORCH;
			case InputProfile.KEY_SWITCH_LOADOUT:
				return KEY_P1_SWITCH_LOADOUTS;
			case InputProfile.KEY_ATTACK:
				return KEY_P1_ATTACK;
			case InputProfile.KEY_STRONG:
				return KEY_P1_STRONG;
			case InputProfile.KEY_INVENTORY:
				return KEY_P1_INV;
			
			default:
				return -1;
			}
		}

		/// <summary>
		/// Draws the panel and the rows, handles mouse hover and clicks, and records curRect and
		/// selScroll for the next SelectedUpdate.
		/// </summary>
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect) {
			bool initRect = false;
			float hdFactor = 1f;
			// The HD factor is left at 1 when gameState is 1 and scales every pixel offset below
			// otherwise.
			if(GameStateManager.gameState != 1) {
				hdFactor = MapEdit.ScrollManager.GetHdFactor();
			}
			// An all-zero dRect means no parent rectangle was supplied, so a centred 600x500 panel
			// (times scale and hdFactor) is drawn, and initRect later picks the key-column
			// offsets.
			if(dRect.X == 0 && dRect.Y == 0 && dRect.Width == 0 && dRect.Height == 0) {
				initRect = true;
				dRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - (int)(300f * scale * hdFactor),
											(int)MapEdit.ScrollManager.screenSize.Y / 2 - (int)(250f * scale * hdFactor),
											(int)(600f * scale * hdFactor),
											(int)(500f * scale * hdFactor)
											);
				InterfaceRender.DrawRect(dRect, alpha, 4);
			} else {
				// With a parent rectangle, the panel grows 100 px to the left and keeps its right
				// edge.
				dRect.X -= (int)(100f * scale * hdFactor);
				dRect.Width += (int)(100f * scale * hdFactor);
				InterfaceRender.DrawRect(dRect, alpha, 4);
			}
			// Scroll target area, inset 30 px from the top and ending 60 px above the panel
			// bottom.
			this.curRect = new Rectangle(dRect.X, (int)(dRect.Y + 30f * scale * hdFactor), dRect.Width, dRect.Height - (int)(90f * scale * hdFactor));

			Vector2 dStart = new Vector2((float)dRect.X, (float)dRect.Y);
			float yInc = 40f * hdFactor;
			float xInc = dStart.X + 40f * hdFactor;
			float yInit = dRect.Top + 60f * hdFactor;

			float fontColor = 1f;
			float fontScale = 0.55f * hdFactor;

			for(int i = 0; i < item.Length; i++) {
				float a = alpha;

				float m = i;
				// Rows are spaced 40*hdFactor apart and shifted up by keyScroll.
				float y = yInit + m * yInc;
				y -= this.keyScroll;

				// Positions are scaled around the panel's top-left corner, so the list shrinks or
				// grows toward that corner.
				Rectangle mRect = new Rectangle((int)(dStart.X + (xInc - dStart.X) * scale) - (int)(26f * scale * hdFactor),
												(int)(dStart.Y + (y - dStart.Y) * scale) - (int)(19f * scale * hdFactor),
												dRect.Width - (int)(26 * scale * hdFactor),
												(int)(yInc * scale));
				if(this.lastSelected == i) {
					this.selScroll = mRect.Y;
				}
				// Rows crossing the top edge fade linearly over 30*hdFactor px. With hdFactor 1
				// and scale 1, a row 15 px past the limit gets a = alpha*(30-15)/30, which is half
				// alpha, and a row 30 px or more past it gets 0.
				if(mRect.Y < dRect.Y + (int)(16f * scale * hdFactor)) {
					a *= (30f * hdFactor - (dRect.Y + (int)(16 * scale * hdFactor) - mRect.Y)) / (30f * hdFactor);
					if(a < 0f) {
						a = 0f;
					}
				}
				// The same fade applies to rows below the limit 60 px above the bottom.
				if(mRect.Y > dRect.Bottom - (int)(60 * scale * hdFactor)) {
					a *= (30f * hdFactor - (mRect.Y - (dRect.Bottom - (int)(60 * scale * hdFactor)))) / (30f * hdFactor);
					if(a < 0f) {
						a = 0f;
					}
				}
				float s = item[i].sel;
				if(s > 0f) {
					Rectangle rect = mRect;
					if(item[i].keyMapper) {
						// For profile 0 the highlight covers only the selected key column, one
						// third of the row width, starting at 0.32 of the panel width times
						// (selX+1).
						if(this.profIdx == 0) {
							rect.Width /= 3;

							rect.X += (int)((dRect.Width * 0.32f) * (item[i].selX + 1));
						} else {
							rect.X += (int)(220f * scale * hdFactor);
							rect.Width -= (int)(220f * scale * hdFactor);
						}
					}
					InterfaceRender.DrawRect(rect, s * alpha * a, 1);
				}

				Vector2 fontLoc = dStart + (new Vector2(xInc, y) - dStart) * scale;

				// Mouse handling runs only while this level (35) is the current one, not while it
				// is drawn behind RemapKey.
				if(p.menuMgr.curLev == 35) {
					// The hover band extends half a row above the row, so the scroll follows the
					// cursor even in the gaps between rows.
					if(MouseMgr.IsMouseInRect(p, new Rectangle(mRect.X, mRect.Y - (int)(mRect.Height * 0.5f), mRect.Width, (int)(mRect.Height * 1.5f)))) {
						this.lastSelected = i;
					}
					if(MouseMgr.IsMouseInRect(p, mRect)) {
						if(item[i].keyMapper) {
							// Two clickable column rectangles match the key-name columns. A click
							// selects the row, stores the column in selX and queues an accept,
							// which opens RemapKey through Select.
							for(int c = 0; c < 2; c++) {
								Rectangle rect = mRect;
								rect.Width /= 3;

								rect.X += (int)((dRect.Width * 0.32f) * (c + 1));
								if(MouseMgr.IsMouseInRect(p, rect)) {
									InterfaceRender.DrawRect(rect, 0.5f * alpha * a, 1);
									if(MouseMgr.isClick) {
										Sound.PlaySelect();
										this.selected = i;
										item[i].selX = c;
										p.keyQueueAccept = true;
									}
								}
							}
						} else {
							// Non-binding rows are selected on hover alone, and a click queues an
							// accept.
							this.selected = i;
							if(MouseMgr.isClick) {
								p.keyQueueAccept = true;
							}
							// Items with more than one string get clickable arrows at the 24 px
							// ends of their text, which queue left or right and light the matching
							// arrow.
							if(item[i].str.Length > 1) {
								float reP = fontLoc.X + (Text.GetStringSpace(item[i].str[item[i].selX], fontScale * scale,  p, 0) * 0.8f * hdFactor);
								if(MouseMgr.mLoc.X > fontLoc.X && MouseMgr.mLoc.X < reP) {
									if(MouseMgr.mLoc.X < (fontLoc.X + 24 * scale * hdFactor)) {
										if(MouseMgr.isClick) {
											p.keyQueueLeft = true;
										}
										Text.arrowHighlight = -1f;
									}
		
									if(MouseMgr.mLoc.X > (reP - 24 * scale * hdFactor)) {
										if(MouseMgr.isClick) {
											p.keyQueueRight = true;
										}
										Text.arrowHighlight = +1f;
									}			
								}
							}
						}
					}
					// When the mouse is inactive, or profile 0 has the mouse disabled, scrolling
					// follows the menu selection instead of the hover.
					if(!MouseMgr.isActive) {
						this.lastSelected = this.selected;
					} else {
						if(!InputMgr.inputProfile[0].mouseEnable) {
							this.lastSelected = this.selected;
						}
					}
				}

				// Binding rows draw the label and then the current key names from the edited
				// profile.
				if(i < RESET_DEFAULTS) {
					Text.DrawText(item[i].str[0], fontLoc, new Color(fontColor, fontColor, fontColor, a), fontScale * scale, 0, 160f * scale * hdFactor);
					int keyIndex = -1;
					// Uses the same row-to-index mapping as GetKeyIdx.
					switch(i) {
					case KEY_P1_LEFT:
						keyIndex = InputProfile.KEY_LEFT;
						break;
					case KEY_P1_RIGHT:
						keyIndex = InputProfile.KEY_RIGHT;
						break;
					case KEY_P1_UP:
						keyIndex = InputProfile.KEY_UP;
						break;
					case KEY_P1_DOWN:
						keyIndex = InputProfile.KEY_DOWN;
						break;
					case KEY_P1_ATTACK:
						keyIndex = InputProfile.KEY_ATTACK;
						break;
					case KEY_P1_STRONG:
						keyIndex = InputProfile.KEY_STRONG;
						break;
					case KEY_P1_USE:
						keyIndex = InputProfile.KEY_USE;
						break;
					case KEY_P1_USE_ITEM:
						keyIndex = InputProfile.KEY_USE_ITEM;
						break;
					case KEY_P1_INV_RIGHT:
						keyIndex = InputProfile.KEY_ITEM_RIGHT;
						break;
					case KEY_P1_TORCH:
						keyIndex = InputProfile.KEY_TORCH;
						break;
					case KEY_P1_SWITCH_LOADOUTS:
						keyIndex = InputProfile.KEY_SWITCH_LOADOUT;
						break;
					case KEY_P1_INV_LEFT:
						keyIndex = InputProfile.KEY_ITEM_LEFT;
						break;
					case KEY_P1_JUMP:
						keyIndex = InputProfile.KEY_JUMP;
						break;
					case KEY_P1_BLOCK:
						keyIndex = InputProfile.KEY_OFFHAND;
						break;
					case KEY_P1_DODGE:
						keyIndex = InputProfile.KEY_DODGE;
						break;
					case KEY_P1_INV:
						keyIndex = InputProfile.KEY_INVENTORY;
						break;
					case KEY_P1_LOOK_LEFT:
						keyIndex = InputProfile.KEY_LOOK_LEFT;
						break;
					case KEY_P1_LOOK_RIGHT:
						keyIndex = InputProfile.KEY_LOOK_RIGHT;
						break;
					case KEY_P1_LOOK_UP:
						keyIndex = InputProfile.KEY_LOOK_UP;
						break;
					case KEY_P1_LOOK_DOWN:
						keyIndex = InputProfile.KEY_LOOK_DOWN;
						break;
					}
					if(this.profIdx == 0) {
						// Profile 0 shows both mapping slots, keyName[0] and keyName[1], in two
						// columns whose x offsets depend on whether the panel was self-sized.
						for(int j = 0; j < 2; j++) {
							if(keyIndex > -1) {
								Text.DrawText(InputMgr.inputProfile[profIdx].inputMapping[keyIndex].keyName[j],
															  initRect ? fontLoc + new Vector2((j == 0 ? 260f : 450f) * scale * hdFactor, 0f) : fontLoc + new Vector2((j == 0 ? 270f : 465f) * scale * hdFactor, 0f),
															  new Color(fontColor, fontColor, fontColor, a), fontScale * scale, 1);
							}
						}
					} else {
						// Other profiles show only slot 1, matching the slot that Select passes to
						// RemapKey.
						if(keyIndex > -1) {
							Text.DrawText(InputMgr.inputProfile[profIdx].inputMapping[keyIndex].keyName[1],
														  initRect ? fontLoc + new Vector2(355f * scale * hdFactor, 0f) : fontLoc + new Vector2(370f * scale * hdFactor, 0f),
														  new Color(fontColor, fontColor, fontColor, a), fontScale * scale, 1);
						}
					}
				} else {
					// Reset and Back show their lock text when locked, otherwise the string picked
					// by selX.
					Text.DrawText(item[i].locked ? item[i].lockStr : item[i].str[item[i].selX], fontLoc, new Color(fontColor, fontColor, fontColor, a), fontScale * scale, 0);
				}
				// Reset after each row so that an arrow highlight set for one row does not carry
				// into the next row's text.
				Text.arrowHighlight = 0f;
			}
		}

		/// <summary>
		/// Same exit path as the Back row: write the config, then go to level 37.
		/// </summary>
		public override void Cancel(Player p, int o) {
			ConfigMgr.Write();
			p.menuMgr.DoLevelTrans(37);
			base.Cancel (p, o);
		}
	}
}
