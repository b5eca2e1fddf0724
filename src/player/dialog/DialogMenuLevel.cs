/*
 * Builds and runs the player's dialog menus: each DialogMenuItem turns a text into a menu entry,
 * optionally tied to a loot item the player must carry, and each DialogMenuLevel is one screen of
 * items with its own input handling, fade and drawing. DialogMenuMgr owns one level per LEVEL_
 * constant and tracks which one is current. Switching levels goes through a timed fade state
 * machine of out, in, all-out and all-in. Each frame, DialogMenuMgr.Update advances that fade and
 * then updates every level, which derives its alpha from the manager's state. Draw then renders
 * every visible level, with a level's parent drawn first so the child sits on top.
 */
namespace ProjectTower.player.dialog
{
    #region ================== USING DIRECTIVES

    using ProjectTower.audio;
    using ProjectTower.character;
    using ProjectTower.gamestate;
    using ProjectTower.hud;
    using ProjectTower.map;
    using System;

    using LootEdit;
    using LootEdit.loot;
    using MapEdit;
    using Microsoft.Xna.Framework;
    using System.Linq;
    using System.Text;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectTower.menu;

    #endregion

    /// <summary>
    /// One selectable entry in a menu level, with its display texts, lock state and a highlight
    /// value that fades in and out.
    /// </summary>
    public class DialogMenuItem {

        #region ================== FIELDS

        public int idx;
        /// <summary>
        /// Alternative texts picked by selX; Init always builds a single-entry array.
        /// </summary>
        public StringBuilder[] str;
        /// <summary>
        /// Text shown while locked, prefixed with a marker character and, for item-bound entries,
        /// the required item's title.
        /// </summary>
        public StringBuilder lockStr;
        /// <summary>
        /// Set only for item-bound entries, and drawn in place of str whenever the entry is not
        /// locked.
        /// </summary>
        public StringBuilder giveStr;
        /// <summary>
        /// Index into str, moved by left and right input and kept within 0..str.Length-1 by Update.
        /// </summary>
        public int selX;

        /// <summary>
        /// Highlight amount from 0 to 1, raised while selected and lowered otherwise, at
        /// frameTime*9 per frame.
        /// </summary>
        public float sel;
        public bool locked;
        public bool inactive;
        /// <summary>
        /// Lets a locked entry still be accepted, which calls LockedSelect instead of Select.
        /// </summary>
        public bool lockedClickable;

        /// <summary>
        /// Loot definition named after the '|' in the source string, or null when there is none or
        /// no match.
        /// </summary>
        public LootDef lDef;

        #endregion

        #region ================== CONSTRUCTORS

        public DialogMenuItem(int idx, string str, Player p = null) {
            Init(idx, str, null, p);
        }

        public DialogMenuItem(int idx, string str, string localStr, Player p) {
            Init(idx, str, localStr, p);
        }

        /// <summary>
        /// Set when the raw string contains "Done", tag included, so the cancel button can jump to
        /// this entry.
        /// </summary>
        public bool isDoneOption = false;

        /// <summary>
        /// Splits an optional loot tag off the text, resolves it against the loot catalog, builds
        /// the display strings and works out the lock. For example "Open|Key" shows "Open" and
        /// looks up a loot entry named "Key"; if none matches, the entry behaves as a plain one.
        /// </summary>
        public void Init(int idx, string str, string localStr, Player p) {

            this.idx = idx;

            lDef = null;
            giveStr = null;
            if (str.Contains("Done"))
                isDoneOption = true;
            // Only the part of the localized text before any '|' is shown.
            if (localStr != null && localStr.Contains('|'))
                localStr = localStr.Split('|')[0].Trim();
            if (str.Contains('|')) {
                string[] sTmp = str.Split('|');
                str = sTmp[0];

                // Scans the first eight catalog categories and stops at the first loot whose name
                // matches; the inner break only leaves the category, so lDef is checked to stop
                // the outer loop too.
                for (int i = 0; i < 8; i++) {
                    for (int j = 0; j < LootCatalog.category[i].loot.Length; j++)
                        if (LootCatalog.category[i].loot[j].name == sTmp[1]) {
                            lDef = LootCatalog.category[i].loot[j];
                            break;
                        }

                    if (lDef != null)
                        break;
                }
            }
            // The localized text replaces the display text, while the loot lookup above still used
            // the tag from the untranslated string.
            if (localStr != null)
                str = localStr;

            if (lDef != null) {
                this.str = new StringBuilder[] { new StringBuilder(str) };
                giveStr = new StringBuilder(str + " (" + DialogEdit.LocStrings.GetLocStr(455) + " " + lDef.title[Game1.language] + ")"); // Gives
                lockStr = new StringBuilder("\u0081" + str + " (" + DialogEdit.LocStrings.GetLocStr(454) + " " + lDef.title[Game1.language] + ")"); // Requires
            } else {
                this.str = new StringBuilder[] { new StringBuilder(str) };
                lockStr = new StringBuilder("\u0081" + str);
            }

            // Locked unless the player carries the required item.
            if (lDef != null && p != null) {
                // Matching is by catalog name, so any inventory slot whose category and index
                // resolve to the same name unlocks the entry; without a player, locked keeps its
                // current value.
                locked = true;
                for (int i = 0; i < p.playerInv.inventory.Length; i++)
                    if (p.playerInv.inventory[i] != null && 
                        LootCatalog.category[p.playerInv.inventory[i].category].loot[p.playerInv.inventory[i].catalogIdx].name == lDef.name) {
                        locked = false;
                        break;
                    }
            }
        }

        #endregion ==================
    }
    
	/// <summary>
	/// Base for one menu screen: subclasses fill item and override the hooks, while this class
	/// handles navigation, accept and cancel, the highlight and fade, and a default list layout.
	/// </summary>
	public class DialogMenuLevel {

		#region ================== CONSTANTS

		public const string MENU = "menu";

        #endregion

        #region ================== FIELDS

        /// <summary>
        /// Entries in display order; selected indexes into this array.
        /// </summary>
        public DialogMenuItem[] item;

		public int selected = 0;
		/// <summary>
		/// Offset added to the title and info positions in DrawTitle.
		/// </summary>
		public Vector2 off;

		public StringBuilder title;
		public StringBuilder[] infos;
		
		public float alpha = 0;

		/// <summary>
		/// When set, Draw stops after SelectedDraw, leaving all drawing to the subclass.
		/// </summary>
		public bool hijackDraw = false;
		/// <summary>
		/// When set, Update skips input and highlight handling, but still runs SelectedUpdate and
		/// sets alpha.
		/// </summary>
		public bool hijackUpdate = false;

		public bool horizontalButtons = false;

		public const int SPECIAL_UPDATE_NONE = 0;
		public const int SPECIAL_UPDATE_CHAR_SELECT = 1;
		public int specialUpdate = SPECIAL_UPDATE_NONE;

		public bool showTitle = true;
		/// <summary>
		/// Index of a level kept visible behind this one, or -1 for none.
		/// </summary>
		public int showParent = -1;

		#endregion

		#region ================== UPDATES

		/// <summary>
		/// Hooks for subclasses: Select on accepting an unlocked entry, LockedSelect on a clickable
		/// locked one, Cancel on the cancel key, SelectedUpdate every frame while current and no
		/// dialog is open.
		/// </summary>
		public virtual void Select(Player p) { }
		public virtual void LockedSelect(Player p) { }
		public virtual void Cancel(Player p) { }
		public virtual void SelectedUpdate(Player p) {
		}

		/// <summary>
		/// Called each frame for every level with its own index ID; only the current level reads
		/// input, while every level sets its alpha from the manager's transition state.
		/// </summary>
		public virtual void Update(int ID, Player p) {
			DialogMenuMgr mgr = p.dialog.menuMgr;

			if (!HUD.IsDialogActive(p) && mgr.curLev == ID)
				SelectedUpdate(p);

			// Input is ignored mid-transition, so a key press cannot act on a level that is
			// fading.
			if (!hijackUpdate && !HUD.IsDialogActive(p) && mgr.curLev == ID && mgr.transMode == DialogMenuMgr.TRANS_NONE) {
				int pIdx = p.ID;
				if (item.Length != 0) {
					if (horizontalButtons) {
						if (p.menuMgr.keys.GetLeft(pIdx) > -1) {
							// Wraps around, e.g. with 4 items and selected 0, (0+4-1)%4 moves to
							// the last item, 3.
							selected = (selected + item.Length - 1) % item.Length;
							Sound.PlaySelect();
						}
						if (p.menuMgr.keys.GetRight(pIdx) > -1) {
							selected = (selected + 1) % item.Length;
							Sound.PlaySelect();
						}
					} else {
						if (p.menuMgr.keys.GetUp(pIdx) > -1) {
							selected = (selected + item.Length - 1) % item.Length;
							Sound.PlaySelect();
						}
						if (p.menuMgr.keys.GetDown(pIdx) > -1) {
							selected = (selected + 1) % item.Length;
							Sound.PlaySelect();
						}
						// Left and right pick among the entry's alternative texts only in vertical
						// layout and only for active, unlocked entries; the select sound plays
						// even when selX is already at an end.
						if (p.menuMgr.keys.GetLeft(pIdx) > -1 && !item[selected].inactive && !item[selected].locked) {
							if (item[selected].selX > 0) {
								item[selected].selX--;
								item[selected].sel = 0.25f;
							}
							Sound.PlaySelect();
						}
						if (p.menuMgr.keys.GetRight(pIdx) > -1 && !item[selected].inactive && !item[selected].locked) {
							if (item[selected].selX < item[selected].str.Length - 1) {
								item[selected].selX++;
								item[selected].sel = 0.25f;
							}
							Sound.PlaySelect();
						}
					}
				}

				int accept = -1;
				if (pIdx > -1) {
					accept = p.menuMgr.keys.GetAccept(pIdx);
					// The cancel flag forces accept onto a Done entry; if several match, the last
					// one in the array wins.
					if (p.keyBCancel) {
						for (int i = 0; i < item.Length; i++) {
							if (item[i].lockStr.ToString().Contains("Done") || item[i].isDoneOption) {
								accept = i;
								selected = i;
							}
						}
					}
				}

				// Inactive entries, and locked entries that are not clickable, only play the
				// accept sound and do nothing.
				if (accept > -1) {
					if (selected > -1 && selected < item.Length) {
						if (!item[selected].inactive && !item[selected].locked) {
							Select(p);
							Sound.PlayAccept();
						} else if (!item[selected].inactive && item[selected].locked && item[selected].lockedClickable) {
							LockedSelect(p);
							Sound.PlayAccept();
						} else {
							Sound.PlayAccept();
						}
					} else {
						// With selected out of range, Select still runs, without a sound.
						Select(p);
					}
				} else if (pIdx > -1) {
					// Cancel is not offered on level 0.
					if (p.menuMgr.keys.GetCancel(pIdx) > -1 && p.menuMgr.curLev != 0) {
						Cancel(p);
						Sound.PlayCancel();
					}
				}

				// At 60 frames per second frameTime*9 adds 0.15 a frame, so a highlight takes
				// about seven frames to go from 0 to 1.
				for (int i = 0; i < item.Length; i++) {
					if (i == selected) {
						if (item[i].sel < 1f) {
							item[i].sel += Game1.frameTime * 9f;
							if (item[i].sel > 1f)
								item[i].sel = 1f;
						}
					} else if (item[i].sel > 0f) {
						item[i].sel -= Game1.frameTime * 9f;
						if (item[i].sel < 0f)
							item[i].sel = 0f;
					}
				}
			}

			// The current level fades with the transition; its parent is forced fully visible,
			// then dimmed along with it during a fade-out.
			if (mgr.curLev == ID) {
				if (showParent > -1)
					mgr.menuLevel[showParent].alpha = 1f;

				switch (mgr.transMode) {
					case DialogMenuMgr.TRANS_NONE:
						alpha = 1f;
						break;

					case DialogMenuMgr.TRANS_OUT:
					case DialogMenuMgr.TRANS_ALL_OUT:
						alpha = 1f - mgr.transFrame;
						if (showParent > -1) {
							// When fading out toward the parent itself, the parent stays at 1 so
							// it does not blink while it becomes current, unless an upgrade
							// animation is running.
							if (mgr.transLevel != showParent)
								mgr.menuLevel[showParent].alpha = alpha;
							if (p.draw.upgradeFrame > 0f)
								mgr.menuLevel[showParent].alpha = alpha;
						}
						break;

					case DialogMenuMgr.TRANS_IN:
					case DialogMenuMgr.TRANS_ALL_IN:
						alpha = mgr.transFrame;
						break;
				}
			} else if (mgr.menuLevel[mgr.curLev].showParent == ID) {
				alpha = 1f;
				if (p.draw.upgradeFrame > 0f)
					alpha = mgr.menuLevel[mgr.curLev].alpha;
			} else {
				alpha = 0f;
			}
		}

        #endregion

        #region ================== DRAWING

        /// <summary>
        /// Hook for subclasses to draw extra content before the default list, given the level's
        /// alpha and the co-op x offset.
        /// </summary>
        public virtual void SelectedDraw(float scale, float alpha, int xOffset, Player p) {
        }

		public virtual void DrawBottomRightButtons() {
			BottomRightMessage.DrawButton(0, 1, 1f);
			BottomRightMessage.DrawButton(1, 0, 1f);
		}

		/// <summary>
		/// Moves a rectangle for co-op: left by 140 in split screen, otherwise centred on the
		/// quarter or three-quarter mark of the screen for the main or other player. For example on
		/// a 1920 wide screen a 400 wide rectangle of the main player gets X = 480 - 200 = 280.
		/// </summary>
		public static Rectangle CoopAdjustRect(Rectangle dRect, Player p, int xOff = 0) {
			if (GameStateManager.coopPlayerIdx > -1) {
				if (GameStateManager.splitScreenCoopMode) {
					dRect.X -= 140;
				} else if (p.ID == GameStateManager.mainPlayerIdx) {
					dRect.X = (int)(ScrollManager.screenSize.X * 0.25f - dRect.Width / 2);
				} else {
					dRect.X = (int)(ScrollManager.screenSize.X * 0.75f - dRect.Width / 2);
				}
			}
			return dRect;
		}

		/// <summary>
		/// Draws the item list in a box right of centre, sized to the widest entry and vertically
		/// centred, and picks the entry under the mouse.
		/// </summary>
		public virtual void Draw(Player p, float scale) {
			if (alpha <= 0f)
				return;

			// In shared-screen co-op the main player is shifted by -0.5+0.15 of the total width
			// and the other player by +0.15, e.g. -672 and +288 on a 1920 wide total.
			int xOffset = 0;
			if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode) {
				if (p.ID == GameStateManager.mainPlayerIdx)
					xOffset -= (int)(ScrollManager.totalScreenSize.X * 0.5f);
				xOffset += (int)(ScrollManager.totalScreenSize.X * 0.15f);
			}

			SelectedDraw(scale, alpha, xOffset, p);
			if (hijackDraw)
				return;

			int lineHeight = 38;
			float maxWidth = 0f;
			// Measures the same text that is drawn below, so the box fits locked, give and
			// alternative texts alike.
			for (int i = 0; i < item.Length; i++) {
				StringBuilder text = item[i].locked ? item[i].lockStr : (item[i].giveStr != null ? item[i].giveStr : item[i].str[item[i].selX]);
				float width = Text.GetStringSpace(text, 0.48000002f, p, 0);
				if (width > maxWidth)
					maxWidth = width;
			}
			maxWidth += 60f;

			// Height is 38 per entry plus 24, e.g. three entries at scale 1 give 138.
			Rectangle rect = new Rectangle((int)(ScrollManager.screenSize.X / 2f + 200f * scale), 0, (int)(maxWidth * scale), (int)(item.Length * lineHeight * scale + 24f * scale));
			rect.Y = (int)ScrollManager.screenSize.Y / 2 - rect.Height / 2;
			if (GameStateManager.coopPlayerIdx > -1 && GameStateManager.splitScreenCoopMode)
				rect.X -= 100;
			rect.X += xOffset;

			InterfaceRender.DrawRect(rect, alpha * 0.8f);
			if (showTitle)
				DrawTitle(rect.X);

			for (int i = 0; i < item.Length; i++) {
				float textScale = 0.6f;
				float y = rect.Y + (float)i * (float)lineHeight * scale + 28f * scale;
				// Brightness runs from 0.5 unselected to 1.1 fully highlighted.
				float brightness = item[i].sel * 0.6f + 0.5f;
				StringBuilder text = item[i].locked ? item[i].lockStr : (item[i].giveStr != null ? item[i].giveStr : item[i].str[item[i].selX]);
				Text.DrawText(text, new Vector2(rect.X + 40f * scale, y), new Color(brightness, brightness, brightness, alpha), textScale * scale, 0);

				// The hit area spans from 20 above the text's y to 22 below it, almost the full
				// box width.
				Rectangle hitRect = new Rectangle(rect.X + 4, (int)y - 20, rect.Width - 10, 42);
				// Hovering selects the entry, and a click only queues an accept so it is handled
				// through the normal accept path in Update.
				if (MouseMgr.IsMouseInRect(p, hitRect)) {
					selected = i;
					if (MouseMgr.isClick)
						p.keyQueueAccept = true;
				}

				if (item[i].sel > 0f) {
					InterfaceRender.DrawRect(hitRect, item[i].sel * 0.1f * alpha, 1);
					Text.DrawText(InterfaceRender.CHAR_A, new Vector2((float)rect.X, y), new Color(1f, 1f, 1f, item[i].sel * alpha), textScale * scale, 0, p, 5);
				}
			}
		}

		/// <summary>
		/// Draws the title 100 above the offset and any info lines from 190 down, 40 apart, all
		/// faded with the level's alpha.
		/// </summary>
		public void DrawTitle(float x) {
			Text.DrawText(title, off + new Vector2(x, -100f), new Color(1f, 1f, 1f, alpha), 0.65f, 0);
			if (infos != null) {
				for (int i = 0; i < infos.Length; i++)
					Text.DrawText(infos[i], off + new Vector2(x, 190f + i * 40f), new Color(1f, 0.8f, 0.8f, alpha), 0.7f, 1);
			}
		}

        #endregion
    }

	/// <summary>
	/// Owns every menu level for one player, tracks the current level and drives the fades between
	/// levels and into and out of the whole menu.
	/// </summary>
	public class DialogMenuMgr {

		#region ================== CONSTANTS

		public const int LEVEL_ICON_OFFER = 0;
		public const int LEVEL_BUY_YOU_SURE = 1;
		public const int LEVEL_ACCEPT_TRANSMUTATION = 2;
		public const int LEVEL_FAST_TRAVEL = 3;
		public const int LEVEL_ICON_MAIN = 4;
		public const int LEVEL_STORE = 5;
		public const int LEVEL_SKILL_TREE = 6;
		public const int LEVEL_ACCEPT_LEVEL_UP = 7;
		public const int LEVEL_UPGRADES = 8;
		public const int LEVEL_WRITE_MESSAGE = 9;
		public const int LEVEL_ACCEPT_MESSAGE = 10;
		public const int LEVEL_CANCEL_MESSAGE = 11;
		public const int LEVEL_VIEW_MESSAGE = 12;
		public const int LEVEL_JOIN_CREED_YOU_SURE = 13;
		public const int LEVEL_NPC_QUESTION = 14;
		public const int LEVEL_ACCEPT_UPGRADE = 15;
		public const int LEVEL_UP_YOU_SURE = 16;
		public const int LEVEL_WORK = 17;
		public const int LEVEL_ACCEPT_WORK = 18;
		public const int LEVEL_WORK_UPGRADE = 23;
		public const int LEVEL_HIRE = 19;
		public const int LEVEL_DESECRATE_YOU_SURE = 20;
		public const int LEVEL_ACCEPT_GRAMMATICALLY_INCORRECT_MESSAGE = 21;
		public const int LEVEL_BELL_TRAVEL_YOU_SURE = 22;
		public const int LEVEL_CLEANSE_CORRUPTION = 24;
		public const int LEVEL_FORGIVE_SIN = 25;
		public const int LEVEL_INV_PICKER_OPTIONS = 26;
		public const int LEVEL_DROP_YOU_SURE = 27;
		public const int LEVEL_ACCEPT_HIRE_GAMEPAD = 28;
		public const int TOTAL_LEVELS = 29;

		public const int TRANS_NONE = 0;
		public const int TRANS_OUT = 1;
		public const int TRANS_IN = 2;
		public const int TRANS_ALL_OUT = 3;
		public const int TRANS_ALL_IN = 4;

		/// <summary>
		/// Indexed by the LEVEL_ constants; the constructor fills every slot from 0 to
		/// TOTAL_LEVELS-1, which Update and Draw rely on as they loop over all of them.
		/// </summary>
		public DialogMenuLevel[] menuLevel;

		#endregion

		#region props

		public int curLev = 0;
		/// <summary>
		/// Transition state; transFrame is its progress, counted from 0 past 1 at frameTime*4 per
		/// frame, about a quarter of a second.
		/// </summary>
		public int transMode = TRANS_NONE;
		public float transFrame = 0;
		/// <summary>
		/// Level the pending transition leads to.
		/// </summary>
		public int transLevel = -1;
		/// <summary>
		/// SPECIAL_ action run once a fade of the whole menu completes.
		/// </summary>
		public int transSpecial = -1;
		public const int SPECIAL_DONE = 0;
		public const int SPECIAL_BLACKSMITH_DONE = 1;
		public const int SPECIAL_PRIEST_DONE = 2;
		public const int SPECIAL_MAGE_DONE = 3;
		public const int SPECIAL_MERCHANT_DONE = 4;
		public const int SPECIAL_BLACKSMITH_TALK = 5;
		public const int SPECIAL_PRIEST_TALK = 6;
		public const int SPECIAL_MAGE_TALK = 7;
		public const int SPECIAL_MERCHANT_TALK = 8;
		public const int SPECIAL_FAST_TRAVEL = 9;
		public const int SPECIAL_RETURN_TO_DIALOG = 100;

		public levels.Storefront storeFront;

        #endregion

        #region CONSTRUCTORS

        public DialogMenuMgr(Player p) {
			this.p = p;

			// Allocate all menu levels C_S_LEVEL
			menuLevel = new DialogMenuLevel[TOTAL_LEVELS];

			menuLevel[LEVEL_ICON_MAIN] = new levels.IconMain();
            menuLevel[LEVEL_STORE] = new levels.Storefront();
            menuLevel[LEVEL_SKILL_TREE] = new levels.MenuSkillTree();
            menuLevel[LEVEL_ACCEPT_LEVEL_UP] = new levels.AcceptLevel();
            menuLevel[LEVEL_UPGRADES] = new levels.Upgrades();
            menuLevel[LEVEL_WRITE_MESSAGE] = new levels.WriteMessage();
            menuLevel[LEVEL_ACCEPT_MESSAGE] = new levels.AcceptMessage();
            menuLevel[LEVEL_CANCEL_MESSAGE] = new levels.CancelMessage();
            menuLevel[LEVEL_VIEW_MESSAGE] = new levels.ViewMessage();
            menuLevel[LEVEL_JOIN_CREED_YOU_SURE] = new levels.JoinCreedYouSure();
            menuLevel[LEVEL_NPC_QUESTION] = new levels.NPCQuestion();

            menuLevel[LEVEL_ICON_OFFER] = new levels.IconOffer();
			menuLevel[LEVEL_BUY_YOU_SURE] = new levels.BuyYouSure();
			menuLevel[LEVEL_ACCEPT_TRANSMUTATION] = new levels.AcceptTransmutation();
			menuLevel[LEVEL_FAST_TRAVEL] = new levels.FastTravel();
            menuLevel[LEVEL_ACCEPT_UPGRADE] = new levels.AcceptUpgrade();
            menuLevel[LEVEL_UP_YOU_SURE] = new levels.LevelUpYouSure();
            menuLevel[LEVEL_WORK] = new levels.WorkMenu();
            menuLevel[LEVEL_ACCEPT_WORK] = new levels.AcceptWork();
            menuLevel[LEVEL_WORK_UPGRADE] = new levels.WorkUpgrade();
			menuLevel[LEVEL_HIRE] = new levels.HireMenu();
			menuLevel[LEVEL_DESECRATE_YOU_SURE] = new levels.DesecrateYouSure();
			menuLevel[LEVEL_ACCEPT_GRAMMATICALLY_INCORRECT_MESSAGE] = new levels.AcceptGrammaticallyIncorrectMessage(p);
			menuLevel[LEVEL_BELL_TRAVEL_YOU_SURE] = new levels.BellTravelYouSure();
			menuLevel[LEVEL_CLEANSE_CORRUPTION] = new levels.CleanseCorruption();
			menuLevel[LEVEL_FORGIVE_SIN] = new levels.ForgiveSin();
			menuLevel[LEVEL_INV_PICKER_OPTIONS] = new levels.InvPickerOptions();
			menuLevel[LEVEL_DROP_YOU_SURE] = new levels.DropYouSure();
			menuLevel[LEVEL_ACCEPT_HIRE_GAMEPAD] = new levels.AcceptHireGamepad(p);
		}
		
		#endregion

		#region ================== UPDATES

		/// <summary>
		/// Starts a move to another level if no transition is running. Opening a child of the
		/// current level skips the fade-out and switches at once with a fade-in, since the parent
		/// stays visible beneath it.
		/// </summary>
		public void DoLevelTrans(int level) {
			if (transMode == TRANS_NONE) {
				transLevel = level; 
				transMode = TRANS_OUT; 
				transFrame = 0;
				if (menuLevel[level].showParent == curLev) {
					curLev = level;
					transMode = TRANS_IN;
					transFrame = 0;
				}
			}
		}

        /// <summary>
        /// Starts fading the whole menu out, remembering which special action to run at the end;
        /// ignored while another transition runs.
        /// </summary>
        public void DoSpecialTrans(int level) {
			if (transMode == TRANS_NONE) {
				transSpecial = level;
				transMode = TRANS_ALL_OUT;
				transFrame = 0;
			}
		}

		/// <summary>
		/// Advances the active transition, then updates every level so each can read the new state
		/// and set its alpha.
		/// </summary>
		public void Update() {
			switch(transMode) {
				case TRANS_OUT:
					transFrame += Game1.frameTime * 4;
					if (transFrame > 1) {
						// Returning to the current level's parent needs no fade-in because the
						// parent never faded; the switch waits while an upgrade animation is
						// playing.
						if (menuLevel[curLev].showParent == transLevel) {
                            if (p.draw.upgradeFrame <= 0) {
                                curLev = transLevel;
                                transMode = TRANS_NONE;
                                transFrame = 0;
                            }
						} else {
							curLev = transLevel;
							transFrame = 0;
							transMode = TRANS_IN;
						}
					}
					break;

				case TRANS_IN:
                    // The fade-in is held at 0 while a level-up or rune animation plays.
                    if (p.levelupFrame > 0) {
                        transFrame = 0;
                    } else if(p.runeGetFrame > 0) {
                        transFrame = 0;
                    } else {
                        transFrame += Game1.frameTime * 4;
                        if (transFrame > 1) {
                            transMode = TRANS_NONE;
                        }
                    }
					break;

				case TRANS_ALL_OUT:
					transFrame += Game1.frameTime * 4;
					if (transFrame > 1) {
						// Runs once the fade-out completes, before the special action is applied.
						MapMgr.sanctuaryMgr.GetSanctuaryCreed(p);
						switch(transSpecial) {
							case SPECIAL_DONE:
								active = false;
								p.dialog.active = false;

								if (curLev != LEVEL_VIEW_MESSAGE)
									PlayerMgr.CloseCoopPlayers(p);

								Character character = CharMgr.GetPlayerCharacter(p);
								if (character != null) {
									if (character.anim.animName == "pray")
										character.anim.SetAnimation("prayout");
								}
								break;
							// Closes the menu and hands control back to the NPC dialog node the
							// player was in.
							case SPECIAL_RETURN_TO_DIALOG:
								active = false;
								NPCDialogCatalog.DoDialog(p.dialog.dialogCatIdx, p.dialog.dialogCatNodeIdx, p, p.dialog.npcIdx);
								break;
							case SPECIAL_FAST_TRAVEL:
								active = false;
								p.dialog.active = false;
								break;
								
							default:
								break;
						}
					}
					break;

                case TRANS_ALL_IN:
                    transFrame += Game1.frameTime * 4;
                    if (transFrame > 1) {
                        transMode = TRANS_NONE;
                    }
                    break;
			}

			// Update all menu levels C_S_UPDATE
			for (int i = 0; i < menuLevel.Length; i++)
				menuLevel[i].Update(i, p);
		}
		
		#endregion

        #region ================== DRAWING

        /// <summary>
        /// The parent of the current level is drawn first, and skipped in the loop, so it appears
        /// once and beneath its child.
        /// </summary>
        internal void Draw(float scale) {
			// Draw all menu levels C_S_DRAW
			if (menuLevel[curLev].showParent > -1)
				if (menuLevel[menuLevel[curLev].showParent].alpha > 0)
					menuLevel[menuLevel[curLev].showParent].Draw(p, scale);
			for (int i = 0; i < menuLevel.Length; i++)
				if (menuLevel[i].alpha > 0 && menuLevel[curLev].showParent != i)
					menuLevel[i].Draw(p, scale);
		}

		#endregion
		Player p;

		#region ================== DIALOG METHODS

		public bool active = false;

        /// <summary>
        /// Opens the menu on the level given by p with a fresh fade-in, resetting that level's
        /// selection and alpha so it starts hidden on the first entry.
        /// </summary>
        internal void Activate(int p) {
			active = true;
			transMode = TRANS_IN;
			curLev = p;
			transFrame = 0;
            menuLevel[curLev].selected = 0;
            menuLevel[curLev].alpha = 0;
		}
		
		#endregion
	}
}
