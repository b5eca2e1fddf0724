/*
 * MenuLevel is the base class for every menu screen and owns its items, the selected index, the
 * scroll position and the fade alpha. Update runs once per frame. It eases scroll toward
 * selectedScroll, calls SelectedUpdate, and reads navigation, accept and cancel only while this
 * level is the manager's current level and no transition is running. It then animates each item's
 * highlight and derives alpha from the transition. Draw lays the items out, writes the selected
 * item's y into selectedScroll and hit-tests the mouse. Draw also sets the player's queued-key
 * flags, which turns mouse hovering and clicks into the same inputs that Update reads. Subclasses
 * react through Select, Cancel, LockedSelect, SelectedUpdate and SelectedDraw.
 */
using ProjectTower.audio;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.menu.levels.createCharacter;
using ProjectTower.player;
using ProjectTower.steam;
using ProjectTower.steam.ugc;
using System.Linq;
using System.Text;

namespace ProjectTower.menu.levels
{
    public class MenuLevel
    {
        public MenuItem[] item;

        public const string MENU = "menu";
        /// <summary>
        /// This is an index into item. Vertical, horizontal and left-right moves wrap around at the
        /// ends, while grid up and down clamp.
        /// </summary>
        public int selected;
        public Microsoft.Xna.Framework.Vector2 off;
        public StringBuilder title;
        public StringBuilder[] infos;
        public float alpha;
        /// <summary>
        /// This is the index of another level in the manager's menuLevel array that stays visible
        /// beneath this one, and -1 means there is none.
        /// </summary>
        public int showParent = -1;
        public bool heavyConfirm = false;
        /// <summary>
        /// When this is true, Draw returns right after SelectedDraw, leaving all item drawing to
        /// the subclass.
        /// </summary>
        public bool hijackDraw = false;
        public bool horizontalButtons = false;
        public bool gridButtons = false;
        public bool keyMapper = false;
        /// <summary>
        /// In grid mode, up and down move by a whole row of this many items.
        /// </summary>
        public const int GRID_ITEMS_PER_LINE = 5;
        public const int SPECIAL_UPDATE_NONE = 0;
        public const int SPECIAL_UPDATE_CHAR_SELECT = 1;

        public int specialUpdate = 0;

        /// <summary>
        /// Draw sets selectedScroll to the selected item's unscrolled y, and Update eases scroll
        /// toward it each frame.
        /// </summary>
        public float scroll;
        public float selectedScroll;
        public bool leaderboard = false;
        public bool showTitle = false;
        public bool showTabs = false;
        public bool bestiary = false;
        public bool buttonColumns = false;
        /// <summary>
        /// When set, in-game lists scroll with a wider dead zone and fade items near the top and
        /// bottom of the panel.
        /// </summary>
        public bool optionScroll = false;

        public virtual void Select(Player p, int o)
        {
        }

        public virtual void LockedSelect(Player p, int o)
        {
        }

        public virtual void Cancel(Player p, int o)
        {
        }

        /// <summary>
        /// While the parent is level 3, any up or down key makes the CreateCharacter level refresh
        /// its equipment. The refresh happens even if the selection did not change.
        /// </summary>
        public virtual void SelectedUpdate(Player p)
        {

            if (showParent == 3)
            {
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                if (p.keyUp || p.keyDown)
                {
                    cc.needsEquipmentUpdate = true;
                }
            }

        }

        public virtual void SelectedDraw(Player p, float alpha, float scale, Microsoft.Xna.Framework.Rectangle dRect)
        {

        }

        public virtual void Update(Player p, int ID)
        {

            if (MouseMgr.isActive && InputMgr.inputProfile[0].mouseEnable)
            {

                // With mouse input, scroll only moves once it is more than 70 units from the
                // target, which keeps hovered rows from drifting. For example, a gap of 200 at
                // frameTime 0.016 moves it 6.4.
                float scrollDif = selectedScroll - scroll;
                if (scrollDif > 70 || scrollDif < -70)
                {
                    scroll += (selectedScroll - scroll) * 2 * Game1.frameTime;
                }

            }
            else if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING && optionScroll)
            {

                // In-game option lists use a wider dead zone of 100.
                float scrollDif = selectedScroll - scroll;
                if (scrollDif > 100 || scrollDif < -100)
                {
                    scroll += (selectedScroll - scroll) * 2 * Game1.frameTime;
                }

            }
            else
            {
                // With keys or a gamepad there is no dead zone and the rate is 5. For example, a
                // gap of 100 at frameTime 0.016 moves scroll 8.
                scroll += (selectedScroll - scroll) * 5 * Game1.frameTime;
            }

            if (p.menuMgr.curLev == ID)
            {

                switch (p.menuMgr.transMode)
                {

                    case MenuMgr.TRANS_IN:
                        break;
                    case MenuMgr.TRANS_OUT:
                        break;
                    case MenuMgr.TRANS_ALL_OUT:
                        break;
                    case MenuMgr.TRANS_ALL_IN:
                        break;
                    case MenuMgr.TRANS_NONE:
                        break;

                }

            }

            // An open dialog skips the rest of Update, including input, the highlight animation
            // and the alpha update, so alpha keeps its last value.
            if (HUD.IsDialogActive(p))
            {
                return;
            }

            if (p.menuMgr.curLev == ID)
            {
                SelectedUpdate(p);
            }

            // Input is read only when this level is current and no transition is running.
            if (p.menuMgr.curLev == ID && p.menuMgr.transMode == MenuMgr.TRANS_NONE)
            {

                int pid;
                // Level 0 reads input with pid -1. Accept is then resolved from whichever gamepad
                // pressed it, or from a mouse click, which counts as player 0, and cancel is never
                // read on that level.
                if (ID == 0)
                {
                    pid = -1;
                }
                else
                {
                    pid = p.ID;
                }

                // Navigation is skipped for empty item lists, for leaderboard levels and for
                // levels 0 and 5, but accept is still handled below.
                if (item.Length != 0 && !leaderboard && p.menuMgr.curLev != 0 && p.menuMgr.curLev != 5)
                {

                    if (horizontalButtons)
                    {
                        if (p.menuMgr.keys.GetLeft(pid) > -1)
                        {

                            selected--;
                            if (selected < 0)
                            {
                                selected = (item.Length - 1);
                            }

                            Sound.PlaySelect();

                        }

                        if (p.menuMgr.keys.GetRight(pid) > -1)
                        {

                            selected = (selected + 1) % item.Length;

                            Sound.PlaySelect();

                        }
                    }
                    else
                    {
                        if (gridButtons)
                        {
                            if (p.menuMgr.keys.GetUp(pid) > -1)
                            {

                                // Grid moves clamp rather than wrap. Moving up from 3 gives -2,
                                // which becomes 0, and moving down from 7 with 10 items gives 12,
                                // which becomes 9.
                                selected -= GRID_ITEMS_PER_LINE;
                                if (selected < 0)
                                {
                                    selected = 0;
                                }

                                Sound.PlaySelect();

                            }

                            if (p.menuMgr.keys.GetDown(pid) > -1)
                            {

                                selected += GRID_ITEMS_PER_LINE;
                                if (selected >= item.Length)
                                {
                                    selected = item.Length - 1;
                                }

                                Sound.PlaySelect();

                            }

                            if (p.menuMgr.keys.GetLeft(pid) > -1)
                            {

                                selected--;
                                if (selected < 0)
                                {
                                    selected = (item.Length - 1);
                                }

                                Sound.PlaySelect();

                            }

                            if (p.menuMgr.keys.GetRight(pid) > -1)
                            {

                                selected = (selected + 1) % item.Length;

                                Sound.PlaySelect();

                            }
                        }
                        else
                        {

                            // The column and the mapper flag are saved before the move. If the
                            // newly selected item is also a key mapper, it takes over the old
                            // column, and otherwise its column resets to 0. For example, moving
                            // from a mapper at column 1 onto another mapper keeps column 1.
                            int key = item[selected].selX;
                            bool mapper = item[selected].keyMapper;

                            if (p.menuMgr.keys.GetUp(pid) > -1)
                            {

                                selected--;
                                if (selected < 0)
                                {
                                    selected = (item.Length - 1);
                                }

                                Sound.PlaySelect();

                            }

                            if (p.menuMgr.keys.GetDown(pid) > -1)
                            {

                                selected = (selected + 1) % item.Length;

                                Sound.PlaySelect();
                            }

                            if (item[selected].keyMapper)
                            {
                                if (mapper)
                                {
                                    item[selected].selX = key;
                                }
                                else
                                {
                                    item[selected].selX = 0;
                                }
                            }
                        }
                        
                        // This assumes two columns of five, and left or right jumps across, so 7
                        // goes to 2 and 2 goes to 7. The left and right checks below then also run
                        // on the newly selected item.
                        if (buttonColumns)
                        {
                            if (p.menuMgr.keys.GetLeft(pid) > -1 || p.menuMgr.keys.GetRight(pid) > -1)
                            {

                                int sel = selected;

                                if (sel >= 5)
                                {
                                    sel -= 5;
                                }
                                else
                                {
                                    sel += 5;
                                }

                                selected = sel;

                                Sound.PlaySelect();
                            }
                        }

                        if (p.menuMgr.keys.GetLeft(pid) > -1)
                        {

                            // The column floors at 0. Setting sel to 0.25 restarts the highlight
                            // fade-in, and the select sound plays even at the limit.
                            if (!item[selected].inactive && !item[selected].locked)
                            {

                                if (item[selected].selX > 0)
                                {
                                    --item[selected].selX;
                                    item[selected].sel = 0.25f;
                                }

                                Sound.PlaySelect();

                            }

                        }

                        if (p.menuMgr.keys.GetRight(pid) > -1)
                        {

                            if (!item[selected].inactive && !item[selected].locked)
                            {

                                // The right limit is the last string index, so three options allow
                                // selX up to 2. Key mapper items always allow exactly two columns,
                                // 0 and 1.
                                int len = item[selected].str.Length - 1;
                                if (item[selected].keyMapper)
                                {
                                    len = 1;
                                }

                                if (item[selected].selX < len)
                                {
                                    ++item[selected].selX;
                                    item[selected].sel = 0.25f;
                                }

                                Sound.PlaySelect();

                            }

                        }
                    }
                }

                // accept ends up as the ID of the player who pressed accept, or -1 when no one
                // did.
                int accept = -1;
                if (pid > -1)
                {
                    accept = p.menuMgr.keys.GetAccept(pid);
                }
                else
                {
                    int idx = p.menuMgr.keys.GetAcceptGamepadIdx();
                    if (idx > -1)
                    {
                        Player gP = PlayerMgr.GetPlayerFromGamepad(idx);
                        if (gP != null)
                        {
                            accept = gP.ID;
                        }
                    }
                    // A mouse click is checked after the gamepad and overrides it with player 0.
                    if (MouseMgr.IsClick(p))
                    {
                        accept = 0;
                    }
                }
                if (accept > -1)
                {

                    // When selected is outside the item range, Select still runs in the else
                    // branch below.
                    if (selected > -1 && selected < item.Length)
                    {

                        if (!item[selected].inactive && !item[selected].locked)
                        {

                            // Level 0 is shared, so Select runs on the accepting player's own
                            // level 0 with that player's transition cleared. The scroll values
                            // from the level 0 on screen are copied onto it, so the list does not
                            // jump.
                            if (ID == 0)
                            {

                                float tempScroll = p.menuMgr.menuLevel[0].scroll;
                                float tempSelectedScroll = p.menuMgr.menuLevel[0].selectedScroll;

                                PlayerMgr.player[accept].menuMgr.transMode = MenuMgr.TRANS_NONE;
                                PlayerMgr.player[accept].menuMgr.menuLevel[0].Select(PlayerMgr.player[accept], accept);

                                PlayerMgr.player[accept].menuMgr.menuLevel[0].scroll = tempScroll;
                                PlayerMgr.player[accept].menuMgr.menuLevel[0].selectedScroll = tempSelectedScroll;

                            }
                            else Select(p, accept);

                            PlayConfirm();

                        }
                        else if (!item[selected].inactive && item[selected].locked && item[selected].lockedClickable)
                        {
                            LockedSelect(p, accept);
                            PlayConfirm();
                        }
                        else PlayConfirm();

                    }
                    else Select(p, accept);

                }
                else
                {

                    // Cancel is only read when accept did not fire in the same frame, and never on
                    // level 0.
                    if (pid > -1)
                    {
                        accept = p.menuMgr.keys.GetCancel(pid);
                        if (accept > -1 && p.menuMgr.curLev != 0)
                        {

                            Cancel(p, accept);

                            Sound.PlayCancel();

                        }


                    }
                }

                // The selected item's sel rises toward 1 and every other item's falls toward 0, at
                // 9 per unit of frameTime. At 0.016 that is 0.144 per frame, so a full fade takes
                // about 7 frames.
                for (int i = 0; i < item.Length; i++)
                {

                    if (i == selected)
                    {
                        if (item[i].sel < 1)
                        {
                            item[i].sel += Game1.frameTime * 9;
                            if (item[i].sel > 1)
                            {
                                item[i].sel = 1;
                            }
                        }
                    }
                    else
                    {
                        if (item[i].sel > 0)
                        {
                            item[i].sel -= Game1.frameTime * 9;
                            if (item[i].sel < 0)
                            {
                                item[i].sel = 0;
                            }
                        }
                    }
                }
            }

            if (p.menuMgr.curLev == ID)
            {

                // The parent is forced back to full alpha every frame while this level is current,
                // before the TRANS_OUT case below may lower it again.
                if (showParent > -1)
                {
                    p.menuMgr.menuLevel[showParent].alpha = 1;
                }

                switch (p.menuMgr.transMode)
                {

                    case MenuMgr.TRANS_NONE:
                        alpha = 1;
                        break;
                    case MenuMgr.TRANS_OUT:

                        // transFrame runs from 0 to 1. Leaving (TRANS_OUT) fades this level out;
                        // entering (TRANS_IN) fades it in.
                        alpha = 1 - p.menuMgr.transFrame;

                        // The shared parent fades with this level only when leaving for a level
                        // that does not share that parent.
                        if (showParent > -1 && p.menuMgr.transLevel != showParent && p.menuMgr.transMode == MenuMgr.TRANS_OUT && p.menuMgr.menuLevel[p.menuMgr.transLevel].showParent != showParent)
                        {
                            p.menuMgr.menuLevel[showParent].alpha = alpha;
                        }

                        break;
                    case MenuMgr.TRANS_IN:

                        alpha = p.menuMgr.transFrame;

                        break;

                }

            }
            else
            {
                // Every level that is not current is hidden each frame.
                alpha = 0;
            }

        }

        /// <summary>
        /// Every accept path in Update plays this sound, even when nothing is selected.
        /// </summary>
        void PlayConfirm()
        {
            Sound.PlayAccept();
        }

        public virtual void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton(0, 1, 1f);
            BottomRightMessage.DrawButton(1, 0, 1f);
        }

        public virtual void Draw(Player p, float scale, Microsoft.Xna.Framework.Rectangle dRect)
        {

            // A fully faded level draws nothing, not even SelectedDraw, and its mouse hit tests do
            // not run.
            if (alpha <= 0)
            {
                return;
            }

            float hdFac = 1.0f;

            // Sizes scale by the HD factor only on the front-end screens; in game the caller's
            // scale already holds it.
            if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU || GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
            {
                hdFac = MapEdit.ScrollManager.GetHdFactor();
            }

            // The destination rectangle is rescaled in place, so every later position that uses
            // dRect is already scaled by hdFac.
            dRect.Height = (int)(dRect.Height * hdFac);
            dRect.Width = (int)(dRect.Width * hdFac);

            float x = MapEdit.ScrollManager.screenSize.X / 2 + 200 * hdFac;
            float y = MapEdit.ScrollManager.screenSize.Y / 2 - (100 * scale) * hdFac;

            // off is rebuilt on every Draw, and the in-game branch below overwrites it for each
            // item.
            off = new Microsoft.Xna.Framework.Vector2(0, MapEdit.ScrollManager.screenSize.Y / 2);

            // SelectedDraw runs before the hijackDraw check, so subclasses can always add their
            // own drawing.
            SelectedDraw(p, alpha, scale, dRect);

            if (hijackDraw)
            {
                return;
            }

            float y2 = 20 * hdFac;

            // This is the line height for the title's info lines and the item offset below, and it
            // grows to 24 for language values 7 and 11.
            if (Game1.language == 7 ||
                Game1.language == 11)
            {
                y2 = 24 * hdFac;
            }


            if (showTitle)
            {
                DrawTitle(x, p, scale, dRect, -1, y2);
            }

            for (int i = 0; i < item.Length; ++i)
            {

                float sel2 = item[i].sel * 0.6f;
                float h = 40 * hdFac;
                float strScale = 0.55f;

                // Rows start 100 units below dRect.Top, pushed down by one line plus one line per
                // info line, and sit 40 units apart. With hdFac 1, Top 0 and two infos, the first
                // row is at 160 and the third at 240.
                y = dRect.Top + 100 * hdFac;

                if (infos != null)
                {
                    y += y2 + infos.Length * y2;
                }

                float yy = y + (i * h);
                if (selected == i)
                {
                    // The recorded y is taken before scroll is subtracted, so it is the target
                    // that Update eases scroll toward.
                    selectedScroll = yy;
                }

                float textAlpha = alpha;
                int align = 0;
                if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU || GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
                {
                    if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
                    {
                        x = MapEdit.ScrollManager.screenSize.X / 2 - 0.26f * MapEdit.ScrollManager.screenSize.X;
                        yy -= 16 * hdFac;
                        align = 2;
                    }

                    // Once scroll has caught up, the selected row's yy is near 0, which is the
                    // centre that the fade distance below is measured from.
                    yy -= scroll;
                    // On the front end, items fade by distance from the scroll position: full within 75
                    // scaled units, then linearly to zero at 125. For example, distance 100 gives
                    // a factor of 0.5.
                    textAlpha = yy * 2 / hdFac;
                    if (textAlpha < 0)
                    {
                        textAlpha = -textAlpha;
                    }
                    if (textAlpha > 250)
                    {
                        textAlpha = 0;
                    }
                    else if (textAlpha > 150)
                    {
                        textAlpha = alpha * ((250 - textAlpha) / 100);
                    }
                    else
                    {
                        textAlpha = alpha;
                    }

                }
                else if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
                {
                    if (optionScroll)
                    {

                        // This shifts the list so the scrolled-to row lands 220 units below
                        // dRect.Top. Rows fade in linearly over the first 80 units of the panel
                        // and out past 280, so with hdFac 1 a yTrans of 40 or of 320 halves the
                        // alpha.
                        yy -= scroll - (dRect.Top + 220 * hdFac);

                        float yTrans = yy - (dRect.Top + 50 * hdFac);
                        if (yTrans < 80 * hdFac)
                        {
                            textAlpha *= yTrans / (80 * hdFac);
                        }
                        if (yTrans > 280 * hdFac)
                        {
                            textAlpha *= (360 - yTrans) / (80 * hdFac);
                        }

                    }

                    // In game, items sit at a fixed x inside the panel, and off ends up at (-25,
                    // -16) times hdFac.
                    x = dRect.X + 60 * hdFac;
                    off.Y = 20 * hdFac;

                    off.Y -= 36 * hdFac;
                    off.X = -25 * hdFac;
                }

                Microsoft.Xna.Framework.Vector2 offBase = new Microsoft.Xna.Framework.Vector2(dRect.X, dRect.Y);

                // Positions are scaled about the rectangle's corner. For example, with the corner
                // at (100, 0), the point at (300, 50), off zero and scale 0.5, pos is (200, 25).
                Microsoft.Xna.Framework.Vector2 pos = offBase + ((new Microsoft.Xna.Framework.Vector2(x, yy) + off) - offBase) * scale;

                // Brightness goes from 0.5 for an unhighlighted item up to 1.1 at full highlight.
                float it = sel2 + 0.5f;

                // This rectangle is both the mouse hit area and the in-game highlight box, sized
                // 484 by 42 and placed 24 left of and 20 above the text origin.
                Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle((int)(offBase.X + ((x + off.X - 24 * hdFac) - offBase.X) * scale),
                    (int)(offBase.Y + ((yy + off.Y - 20 * hdFac) - offBase.Y) * scale), (int)(484 * scale * hdFac), (int)(42 * scale * hdFac));

                bool mouseActive = false;
                if (GameStateManager.gameState != GameStateManager.GAME_STATE_PLAYING)
                {
                    
                    // On the front end the hit rectangle is fitted to the text width and moved left,
                    // matching labels drawn leftward from x.
                    float width = Text.GetStringSpace(item[i].str[item[i].selX], strScale * scale * 0.8f, p, 1);
                    rect.X -= (int)((width - 10 * scale) * hdFac);
                    rect.Width = (int)((width + 32 * scale) * hdFac);

                }

                if (MouseMgr.isActive)
                {
                    mouseActive = true;
                }

                // Hovering selects the row immediately, and a click queues accept for the next
                // Update. On items with several options, a click within 24·scale of either end of
                // the text queues left or right, and Text.arrowHighlight marks that side.
                if (MouseMgr.IsMouseInRect(p, rect))
                {

                    selected = i;

                    float arrowLil = pos.X;
                    float arrowBig = pos.X + Text.GetStringSpace(item[i].str[item[i].selX], strScale * scale, p, 1) * 0.8f * hdFac;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }

                    if (item[i].str.Length > 1)
                    {

                        // Right-aligned text runs leftward from pos, so the arrow span is
                        // mirrored. For example, 500 to 620 becomes 380 to 500.
                        if (align == 2)
                        {

                            float tempArrowBig = arrowLil;
                            arrowLil = tempArrowBig - (arrowBig - arrowLil);
                            arrowBig = tempArrowBig;

                        }

                        if (MouseMgr.mLoc.X > arrowLil && MouseMgr.mLoc.X < arrowBig)
                        {

                            if (MouseMgr.mLoc.X < arrowLil + 24 * scale)
                            {

                                if (MouseMgr.isClick)
                                {
                                    p.keyQueueLeft = true;
                                }

                                Text.arrowHighlight = -1;

                            }

                            if (MouseMgr.mLoc.X > arrowBig - 24 * scale)
                            {

                                if (MouseMgr.isClick)
                                {
                                    p.keyQueueRight = true;
                                }

                                Text.arrowHighlight = 1;

                            }

                        }

                    }

                }

                if (GameStateManager.gameState != GameStateManager.GAME_STATE_PLAYING)
                {

                    // The cursor arrow appears only for keyboard or gamepad use, to the left of a
                    // selected single-string item in a list of more than one.
                    if (item.Length > 1 && !mouseActive && selected == i && item[i].str.Length <= 1)
                    {
                        InterfaceRender.DrawArrow(pos - new Microsoft.Xna.Framework.Vector2(Text.GetStringSpace(item[i].locked ? item[i].lockStr : item[i].str[item[i].selX],
                            strScale * scale * hdFac, p, 1) * 0.8f + 16 * scale * hdFac, 0), 1, alpha, 0.8f * scale * hdFac);
                    }

                }

                Text.DrawText(item[i].locked ? item[i].lockStr : item[i].str[item[i].selX], pos,
                    new Microsoft.Xna.Framework.Color(it, it, it, textAlpha), strScale * scale * hdFac, align, p, bestiary ? 6 : 1);

                // The arrow highlight is cleared after each item's text, so it only affects the
                // item it was set for.
                Text.arrowHighlight = 0;

                // The highlight box is drawn in game, or on the front end when the mouse is active
                // outside level 0.
                if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING || (MouseMgr.isActive && p.menuMgr.curLev != 0))
                {
                    if (sel2 > 0)
                    {
                        InterfaceRender.DrawRect(rect, sel2 * alpha * textAlpha, 1);
                    }
                }
            }
        }

        /// <summary>
        /// GetMenuX starts at the screen centre plus 40 and shifts when a co-op partner exists.
        /// Split screen shifts it left by 140, and otherwise the main player shifts by -590 and the
        /// other player by +270. With hdFac 1 and a width of 1920, that gives 1000, 410 or 1270.
        /// </summary>
        public static float GetMenuX(Player p)
        {
            float hdFac = MapEdit.ScrollManager.GetHdFactor();
            float x = MapEdit.ScrollManager.screenSize.X / 2 + 40 * hdFac;

            if (GameStateManager.coopPlayerIdx > -1)
            {
                if (GameStateManager.splitScreenCoopMode)
                {
                    x -= 140 * hdFac;
                }
                else
                {
                    if (p.ID == GameStateManager.mainPlayerIdx)
                    {
                        x -= 640 * hdFac;
                    }
                    else
                    {
                        x += 320 * hdFac;
                    }
                    if (p.ID == GameStateManager.mainPlayerIdx)
                    {
                        x += 50 * hdFac;
                    }
                    else
                    {
                        x -= 50 * hdFac;
                    }
                }
            }

            return x;
        }

        /// <summary>
        /// DrawTitle draws the title at titlePos, with optional tab arrows and info lines below it.
        /// In the intro state the title moves to the left of centre and is right-aligned. x is not
        /// used for placement.
        /// </summary>
        public void DrawTitle(float x, Player p, float scale, Microsoft.Xna.Framework.Rectangle dRect, float maxLen, float infoLine)
        {

            Microsoft.Xna.Framework.Vector2 offBase = new Microsoft.Xna.Framework.Vector2(dRect.X, dRect.Y);

            int align = 0;
            float hdFac = 1.0f;

            // hdFac is still 1 here, so the default title position is never scaled; only the title state
            // recomputes it.
            Microsoft.Xna.Framework.Vector2 titlePos = new Microsoft.Xna.Framework.Vector2(32, 40) * hdFac;
            if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
            {
                hdFac = MapEdit.ScrollManager.GetHdFactor();
                titlePos = new Microsoft.Xna.Framework.Vector2(MapEdit.ScrollManager.screenSize.X / 2 - 0.26f * MapEdit.ScrollManager.screenSize.X,
                    MapEdit.ScrollManager.screenSize.Y / 2 - 150 * hdFac);
                align = 2;
            }

            // Tabs show a left control at titlePos and a right one 450 further along, as arrows
            // for mouse and keyboard or as bumper glyphs otherwise. Clicking inside either 48 by
            // 32 box queues left or right, and the title then moves 32 to the right.
            if (showTabs)
            {

                float arrowOff = 4 * hdFac;

                float arrowX2 = 48 * hdFac;
                float arrowY2 = 32 * hdFac;

                Microsoft.Xna.Framework.Vector2 abs = offBase + titlePos * scale;
                Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle((int)(abs.X - (-arrowOff + arrowX2 / 2) * scale), (int)(abs.Y - (arrowY2 / 2) * scale), (int)(arrowX2 * scale), (int)(arrowY2 * scale));

                bool pcActive = false;
                if (InputMgr.IsMouseKeyboardActive(p))
                {
                    pcActive = true;
                }

                if (MouseMgr.IsMouseInRect(p, rect))
                {

                    InterfaceRender.DrawRect(rect, 1, 1);

                    if (MouseMgr.isClick)
                    {
                        p.keyQueueLeft = true;
                    }
                }

                if (pcActive)
                {
                    InterfaceRender.DrawArrow(abs + new Microsoft.Xna.Framework.Vector2(6, 0) * scale * hdFac, 0, alpha * 0.8f, 0.85f * scale);
                }
                else
                {
                    Text.DrawText(InterfaceRender.CHAR_LB, abs, new Microsoft.Xna.Framework.Color(1, 1, 1, alpha * 0.8f), 0.65f * scale * hdFac, 1);
                }

                abs = offBase + (titlePos + new Microsoft.Xna.Framework.Vector2(450, 0) * hdFac) * scale;
                rect = new Microsoft.Xna.Framework.Rectangle((int)(abs.X - (-arrowOff + arrowX2 / 2) * scale), (int)(abs.Y - (arrowY2 / 2) * scale), (int)(arrowX2 * scale), (int)(arrowY2 * scale));

                if (MouseMgr.IsMouseInRect(p, rect))
                {

                    InterfaceRender.DrawRect(rect, 1, 1);

                    if (MouseMgr.isClick)
                    {
                        p.keyQueueRight = true;
                    }
                }
                if (pcActive)
                {
                    InterfaceRender.DrawArrow(abs + new Microsoft.Xna.Framework.Vector2(6, 0) * scale, 1, alpha * 0.8f, 0.85f * scale);
                }
                else
                {
                    Text.DrawText(InterfaceRender.CHAR_RB, abs, new Microsoft.Xna.Framework.Color(1, 1, 1, alpha * 0.8f), 0.65f * scale, 1);
                }

                titlePos.X += 32 * hdFac;

            }

            // A maxLen above -1 is passed on to limit the title's drawn length.
            if (maxLen > -1)
            {
                Text.DrawText(title, offBase + titlePos * scale, new Microsoft.Xna.Framework.Color(1, 1, 1, alpha), 0.65f * scale * hdFac, align, maxLen);
            }
            else
            {
                Text.DrawText(title, offBase + titlePos * scale, new Microsoft.Xna.Framework.Color(1, 1, 1, alpha), 0.65f * scale * hdFac, align);
            }

            if (infos != null)
            {

                for (int i = 0; i < infos.Length; ++i)
                {

                    // Info lines start 1.65 lines below the title and are spaced infoLine apart.
                    // They are drawn smaller and grey in game, and larger with a reddish tint
                    // elsewhere.
                    if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
                    {
                        Text.DrawText(infos[i], offBase + (titlePos + new Microsoft.Xna.Framework.Vector2(0, (i + 1.65f) * infoLine)) * scale,
                            new Microsoft.Xna.Framework.Color(0.8f, 0.8f, 0.8f, alpha), 0.5f * scale, 0);
                    }
                    else
                    {
                        Text.DrawText(infos[i], offBase + (titlePos + new Microsoft.Xna.Framework.Vector2(0, (i + 1.65f) * infoLine)) * scale,
                            new Microsoft.Xna.Framework.Color(1, 0.8f, 0.8f, alpha), 0.7f * scale, 1);
                    }

                }

            }

        }

        public void SetTitle(string str)
        {
            title = new StringBuilder(str);
        }

        /// <summary>
        /// ResetItemString collapses the item to a single string and resets selX to 0, so the index
        /// stays valid. The locked text is rebuilt with the same prefix value as LOCK_CHAR.
        /// </summary>
        public void ResetItemString(int index, string str)
        {
            item[index].str = new StringBuilder[] { new StringBuilder(str) };
            item[index].selX = 0;
            item[index].lockStr = new StringBuilder("\u0081" + str);
        }
    }
}
