/*
 * Waits for one new key, mouse button or gamepad input and assigns it to a single slot of one
 * binding in an input profile. KeyMapping.Select calls Init with the profile, binding index, slot
 * and label, then shows this level over KeyMapping (level 35). Each SelectedUpdate compares the
 * current device states with those saved last frame, so only a fresh press counts. It encodes that
 * press as an integer: positive values are keyboard Keys and negative values are mouse or pad
 * inputs. Escape returns without change. A reserved key opens a modal dialog. A key already in use
 * leads to the AcceptSameKeyYouSure level (38). Any other key is written with SetKey before
 * returning to KeyMapping.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.player;
using DialogEdit;

namespace ProjectTower.menu.levels.options {
	public class RemapKey : MenuLevel {
		/// <summary>
		/// Previous-frame pad, keyboard and mouse states, used to detect transitions from released
		/// to pressed.
		/// </summary>
		GamePadState[] pgs;
		KeyboardState pks;
		MouseState pms;

		/// <summary>
		/// Set by Init. keyIdx is an InputProfile key index and mapIdx is the slot within that
		/// binding.
		/// </summary>
		private int profileIdx, keyIdx, mapIdx;

		public RemapKey() {
			// KeyMapping (level 35) stays visible behind this prompt.
			this.showParent = 35;
			this.item = new MenuItem[] {
				new MenuItem(0, "")
			};
			this.hijackDraw = true;

			this.pgs = new GamePadState[4];
		}

		internal void Init(int profileIdx, int keyIdx, int mapIdx, string name) {
			this.profileIdx = profileIdx;
			this.keyIdx = keyIdx;
			this.mapIdx = mapIdx;

			// Profile 0 adds a third info line, while other profiles show only the prompt and the
			// binding name.
			if(profileIdx == 0) {
				this.infos = new StringBuilder[] {
					new StringBuilder(LocStrings.GetLocStr(1089)),
					new StringBuilder(name),
					new StringBuilder(LocStrings.GetLocStr(1090)),
				};
			} else {
				this.infos = new StringBuilder[] {
					new StringBuilder(LocStrings.GetLocStr(1089)),
					new StringBuilder(name),
				};
			}
		}

		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect) {
			float rWidth = 200f;
			float rHeight = 180f;

			// The 200x180 prompt is centred on the screen when no parent rectangle is given, or on
			// the parent rectangle's centre otherwise.
			if(dRect.X == 0 && dRect.Y == 0 && dRect.Width == 0 && dRect.Height == 0) {
				dRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - (int)((rWidth / 2) * scale),
											(int)MapEdit.ScrollManager.screenSize.Y / 2 - (int)((rHeight / 2) * scale),
											(int)(rWidth * scale),
											(int)(rHeight * scale)
											);				
				InterfaceRender.DrawRect(dRect, alpha, 4);
			} else {
				dRect = new Rectangle(dRect.Center.X - (int)((rWidth / 2) * scale),
											dRect.Center.Y - (int)((rHeight / 2) * scale),
											(int)(rWidth * scale),
											(int)(rHeight * scale)
											);
				InterfaceRender.DrawRect(dRect, alpha, 4);
			}

			if(infos != null) {
				for(int i = 0; i < infos.Length; i++) {
					// Info lines are centred horizontally and start 1.25 line heights (40 px each)
					// below the top edge.
					Text.DrawText(infos[i],
												  new Vector2(dRect.Center.X, dRect.Top) + new Vector2(0f, ((i + 1.25f) * 40f) * scale),
												  new Color(0.8f, 0.8f, 0.8f, alpha), 0.5f * scale, 1
												  );
				}
			}

			base.SelectedDraw(p, alpha, scale, dRect);
		}

		public override void SelectedUpdate(Player p) {
			InputProfile profLocal = InputMgr.inputProfile[profileIdx];
			// 0 means no new input this frame. When several inputs start together, the last check
			// to match wins, so mouse overrides keyboard and keyboard overrides the pads.
			Int32 key = 0;
			for(int i = 0; i < 4; i++) {
				bool check = true;
				// Skips pads owned by a co-op player of this profile, and in game state 1 reads
				// only this player's own pad.
				if(GameStateManager.IsGamepadUsedByCoopPlayer(profileIdx, i)) {
					check = false;
				}
				if(GameStateManager.gameState == 1 && p.gamepadIdx != i) {
					check = false;
				}
		
				if(check) {
					GamePadState gs = GamePad.GetState((PlayerIndex)i);
		
					// Sticks and triggers count once they cross 0.3 in a direction after being at
					// or inside it the previous frame. Buttons count on a released-to-pressed
					// change.
					if(gs.IsConnected) {		
						if(gs.ThumbSticks.Left.X < -0.3f) {
							if(pgs[i].ThumbSticks.Left.X >= -0.3f) {
								key = -6;
							}
						}	
						if(gs.ThumbSticks.Left.X > 0.3f) {
							if(pgs[i].ThumbSticks.Left.X <= 0.3f) {
								key = -7;
							}
						}
						
						if(gs.ThumbSticks.Left.Y < -0.3f) {
							if(pgs[i].ThumbSticks.Left.Y >= -0.3f) {
								key = -9;
							}
						}
						
						if(gs.ThumbSticks.Left.Y > 0.3f) {
							if(pgs[i].ThumbSticks.Left.Y <= 0.3f) {
								key = -8;
							}
						}
						
						if(gs.ThumbSticks.Right.X < -0.3f) {
							if(pgs[i].ThumbSticks.Right.X >= -0.3f) {
								key = -24;
							}
						}
						
						if(gs.ThumbSticks.Right.X > 0.3f) {
							if(pgs[i].ThumbSticks.Right.X <= 0.3f) {
								key = -25;
							}
						}
						
						if(gs.ThumbSticks.Right.Y < -0.3f) {
							if(pgs[i].ThumbSticks.Right.Y >= -0.3f) {
								key = -27;
							}
						}
						
						if(gs.ThumbSticks.Right.Y > 0.3f) {
							if(pgs[i].ThumbSticks.Right.Y <= 0.3f) {
								key = -26;
							}
						}	
						
						if(gs.Triggers.Left > 0.3f) {
							if(pgs[i].Triggers.Left <= 0.3f) {
								key = -21;
							}
						}
						
						if(gs.Triggers.Right > 0.3f) {
							if(pgs[i].Triggers.Right <= 0.3f) {
								key = -19;
							}
						}	
						
						if(gs.Buttons.RightShoulder == ButtonState.Pressed) {
							if(pgs[i].Buttons.RightShoulder == ButtonState.Released) {
								key = -18;
							}
						}	
						
						if(gs.Buttons.LeftShoulder == ButtonState.Pressed) {
							if(pgs[i].Buttons.LeftShoulder == ButtonState.Released) {
								key = -20;
							}
						}	
						
						if(gs.Buttons.RightStick == ButtonState.Pressed) {
							if(pgs[i].Buttons.RightStick == ButtonState.Released) {
								key = -29;
							}
						}
						
						if(gs.Buttons.LeftStick == ButtonState.Pressed) {
							if(pgs[i].Buttons.LeftStick == ButtonState.Released) {
								key = -28;
							}
						}
						
						if(gs.Buttons.A == ButtonState.Pressed) {
							if(pgs[i].Buttons.A == ButtonState.Released) {
								key = -14;
							}
						}
						
						if(gs.Buttons.B == ButtonState.Pressed) {
							if(pgs[i].Buttons.B == ButtonState.Released) {
								key = -15;
							}
						}
						
						if(gs.Buttons.X == ButtonState.Pressed) {
							if(pgs[i].Buttons.X == ButtonState.Released) {
								key = -16;
							}
						}	
						
						if(gs.Buttons.Y == ButtonState.Pressed) {
							if(pgs[i].Buttons.Y == ButtonState.Released) {
								key = -17;
							}
						}	
						
						if(gs.Buttons.Start == ButtonState.Pressed) {
							if(pgs[i].Buttons.Start == ButtonState.Released) {
								key = -22;
							}
						}
						
						if(gs.Buttons.Back == ButtonState.Pressed) {
							if(pgs[i].Buttons.Back == ButtonState.Released) {
								key = -23;
							}
						}	
						
						if(gs.DPad.Left == ButtonState.Pressed) {
							if(pgs[i].DPad.Left == ButtonState.Released) {
								key = -10;
							}
						}	
						
						if(gs.DPad.Right == ButtonState.Pressed) {
							if(pgs[i].DPad.Right == ButtonState.Released) {
								key = -11;
							}
						}	
						
						if(gs.DPad.Up == ButtonState.Pressed) {
							if(pgs[i].DPad.Up == ButtonState.Released) {
								key = -12;
							}
						}	
						
						if(gs.DPad.Down == ButtonState.Pressed) {
							if(pgs[i].DPad.Down == ButtonState.Released) {
								key = -13;
							}
						}
					}
					// The previous state is stored only for pads that were checked.
					this.pgs[i] = gs;
				}
			}

			KeyboardState ks = GlobalInputMgr.GetKeyboardState();
			MouseState ms = Mouse.GetState();
			if(profileIdx == 0) {
				// Keyboard keys and mouse buttons can be bound only in profile 0.
				Keys[] keys = ks.GetPressedKeys();

				foreach(Keys k in keys) {
					if(this.pks.IsKeyUp(k)) {
						key = (int)k;
					}
				}
				// Saved every time, so a key held down when the prompt opens is not read as a new
				// press later.
				this.pks = ks;

				if(ms.LeftButton == ButtonState.Pressed && this.pms.LeftButton == ButtonState.Released) {
					key = -2;
				}
				if(ms.MiddleButton == ButtonState.Pressed && this.pms.MiddleButton == ButtonState.Released) {
					key = -3;
				}
				if(ms.RightButton == ButtonState.Pressed && this.pms.RightButton == ButtonState.Released) {
					key = -1;
				}
				if(ms.XButton1 == ButtonState.Pressed && this.pms.XButton1 == ButtonState.Released) {
					key = -4;
				}
				if(ms.XButton2 == ButtonState.Pressed && this.pms.XButton2 == ButtonState.Released) {
					key = -5;
				}
			}
			// Updated for every profile, so stale mouse state cannot create a false press after
			// switching profiles.
			this.pms = ms;

			// Input counts only once the level's alpha reaches 0.5. A press that starts earlier is
			// still recorded in the saved states and is lost.
			if(alpha >= 0.5f) {
				if(key != 0) {
					if(key == (int)Keys.Escape) {
						p.menuMgr.DoLevelTrans(35);
						((KeyMapping)p.menuMgr.menuLevel[35]).Init(profileIdx);
					} else {
						// A false value means the input is refused with a modal dialog. That
						// applies to both Windows keys always, and to Enter, pad A (-14) and left
						// click (-2) when the binding is the inventory key.
						bool conflict = true;
						switch(key) {
						case (int)Keys.Enter:
						case -14:
						case -2:
							if(this.keyIdx == InputProfile.KEY_INVENTORY) {
								conflict = false;
							}
							break;
						case (int)Keys.LeftWindows:
						case (int)Keys.RightWindows:
							conflict = false;
							break;
						}
						if(!conflict) {
							HUD.AddModalDialog(p.ID, LocStrings.GetLocStr(1091), LocStrings.GetLocStr(1092));
						} else {
							// Returns the InputProfile index of a binding that already uses key,
							// or -1 if there is none.
							int newConflict = profLocal.CheckConflict(key, this.keyIdx, this.mapIdx);
							if(newConflict > -1) {
								// The clashing binding's row label from KeyMapping is passed on so
								// the confirm level can name it.
								int conflictLine = ((KeyMapping)p.menuMgr.menuLevel[35]).GetLineFromInputIdx(newConflict);
								string mappingName = p.menuMgr.menuLevel[35].item[conflictLine].str[0].ToString();
								p.menuMgr.DoLevelTrans(38);
								((AcceptSameKeyYouSure)p.menuMgr.menuLevel[38]).Init(
									p, mappingName, key, this.keyIdx, this.mapIdx, this.profileIdx
									);
							} else {
								//modify input in profile
								profLocal.inputMapping[keyIdx].SetKey(mapIdx, key);

								// Returns to the list and re-initialises it with the same profile
								// so that it keeps editing that profile.
								p.menuMgr.DoLevelTrans(35);
								((KeyMapping)p.menuMgr.menuLevel[35]).Init(profileIdx);
							}
						}
					}
				}
			}
			base.SelectedUpdate (p);
		}
	}
}
