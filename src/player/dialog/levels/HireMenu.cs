/*
 * Runs the co-op hire dialog. While no co-op player exists, it waits for a gamepad accept, then
 * activates a second player and queues a storage read of the hire list. Once a co-op player
 * exists, that player scrolls through saved characters and confirms one to join. SelectedUpdate
 * and Draw share the selection index, the scroll offset and the per-row highlight alphas, and both
 * stop early while StorageJobMgr is busy. Save rows are read under Monitor.TryEnter on
 * Game1.charSaveList's semaphore, and a block whose lock is not taken within 1000 ms is skipped
 * for that frame.
 */
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.menu;
using ProjectTower.storage;
using System.Threading;
using System.Text;

namespace ProjectTower.player.dialog.levels
{
    public class HireMenu : DialogMenuLevel
    {
        /// <summary>
        /// Save rows shown by this menu; its inited flag gates list input, the highlight fade and
        /// list drawing. Locking uses the semaphore on Game1.charSaveList, not one on this
        /// instance.
        /// </summary>
        public CharSaveList charSaveList;
        /// <summary>
        /// Vertical list offset in unscaled units, where each row is 80 units tall. It is eased
        /// toward the selection in SelectedUpdate and subtracted from row positions in
        /// DrawCharSaveList.
        /// </summary>
        float scroll;

        public bool active;

        /// <summary>
        /// Index of the highlighted save row. It is clamped to the list each frame and compared
        /// with the menu player's dataIdx when confirming.
        /// </summary>
        public int selItem;

        /// <summary>
        /// Highlight strength per row, from 0 to 1. The selected row rises and the others fall at
        /// 10 per second, so a full fade takes 0.1 s.
        /// </summary>
        float[] charAlpha;

        /// <summary>
        /// Wrapped lines of localized text for the join prompt, the waiting message and the
        /// empty-list message, built once in Init.
        /// </summary>
        StringBuilder[] pressA;
        StringBuilder[] waiting;
        StringBuilder[] noChars;

        /// <summary>
        /// Seconds of frame time left before the co-op player's list input is read after joining;
        /// counted down by Game1.frameTime.
        /// </summary>
        float gamepadGrace;

        /// <summary>
        /// -1 &lt; idx, gamepad to hire; -1, regular behavior
        /// </summary>
        public int pendingGamepadIdx;

        public HireMenu()
        {
            hijackDraw = true;
            hijackUpdate = true;
            // Ten highlight slots, matching the ten rows that the per-frame animation loop walks.
            charAlpha = new float[10];
        }

        /// <summary>
        /// Must run before SelectedUpdate or Draw, because it creates the save list, builds the
        /// wrapped texts and clears any preset gamepad.
        /// </summary>
        public void Init(Player p)
        {
            charSaveList = new CharSaveList();
            charSaveList.InitFields();
            // Marks the list ready so that input and drawing treat it as loaded.
            charSaveList.inited = true;

            pressA = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(265), 20, 3);
            waiting = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(266), 20, 3);
            noChars = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(1024), 20, 3);

            // -1 means the next accept press is polled from the gamepads rather than taken from a
            // preset index.
            pendingGamepadIdx = -1;
        }

        public override void SelectedUpdate(Player p)
        {
            // While a storage job runs, no input or animation is processed; Draw also holds back
            // its content in the same case.
            if (StorageJobMgr.busy)
            {
                return;
            }
            // Negative means no co-op player has joined yet, so this branch waits for a gamepad to
            // claim the second slot.
            if (GameStateManager.coopPlayerIdx < 0)
            {
                if (p.keyBCancel)
                {
                    Sound.PlayCancel();

                    // Closes the dialog with special transition 100, the same one the successful
                    // hire path uses.
                    p.dialog.menuMgr.DoSpecialTrans(100);
                }

                // Index of a gamepad that pressed accept this frame, or -1 when none did.
                int gamepadIdx = PlayerMgr.GetAcceptGamepadIdx(false);

                if (pendingGamepadIdx > -1)
                {
                    // A preset gamepad set by another level overrides the polled one.
                    gamepadIdx = pendingGamepadIdx;
                }

                if (gamepadIdx > -1)
                {
                    Player p2 = PlayerMgr.GetPlayerFromGamepad(gamepadIdx);
                    if (p2 != null)
                    {
                        // The gamepad belongs to the menu's own player, so it either goes to the
                        // accept-hire-gamepad level or, when preset, to a free player.
                        if (p2.ID == p.ID)
                        {
                            if (pendingGamepadIdx > -1)
                            {
                                // Gives the gamepad to each inactive player in turn, so p2 ends as
                                // the last inactive one. If no player is inactive, p2 stays the
                                // menu's player and the join below is skipped.
                                for (int i = 0; i < PlayerMgr.player.Length; i++)
                                {
                                    if (!PlayerMgr.player[i].active)
                                    {
                                        PlayerMgr.player[i].gamepadIdx = gamepadIdx;

                                        p2 = PlayerMgr.player[i];
                                    }
                                }

                                // Clears the preset so the next frame polls the gamepads again.
                                pendingGamepadIdx = -1;
                            }
                            else
                            {
                                ((AcceptHireGamepad)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_ACCEPT_HIRE_GAMEPAD]).Init(gamepadIdx, 0);

                                // Hands the choice to the accept-hire-gamepad level, initialized
                                // with this gamepad; returning skips the join below for this
                                // frame.
                                p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ACCEPT_HIRE_GAMEPAD);

                                return;
                            }
                        }
                        // Reached for a gamepad owned by another player, and after a preset
                        // gamepad was moved to an inactive player.
                        if (p2.ID != p.ID)
                        {
                            // Recording the co-op index switches SelectedUpdate and Draw into list
                            // mode from the next call.
                            GameStateManager.coopPlayerIdx = p2.ID;

                            Game1.SetCoopTargs();

                            p2.Activate(gamepadIdx);

                            // The new player starts with the host's camera scroll and zoom.
                            p2.camMgr.scroll = p.camMgr.scroll;
                            p2.camMgr.zoom = p.camMgr.zoom;

                            Sound.PlayAccept();

                            // List input waits half a second, which keeps the accept press that
                            // joined from also being read as a hire confirmation.
                            gamepadGrace = 0.5f;
                            // Resets the rows before the queued read fills them.
                            charSaveList.InitFields();
                            charSaveList.inited = true;

                            // Queues the hire list read for the new player; StorageJobMgr.busy
                            // then holds off updates and list drawing until the read ends.
                            StorageJobMgr.AddJob(StorageJob.JOB_READ_HIRE_MENU, p2.ID);
                        }
                    }
                }
            }
            else
            {
                if (gamepadGrace > 0)
                {
                    gamepadGrace -= Game1.frameTime;
                }
                else
                {
                    // Keeps selItem inside the list: it becomes 0 when the list is not ready, and
                    // returns to 0 when it points past the last row.
                    if (!charSaveList.inited)
                    {
                        selItem = 0;
                    }
                    else
                    {
                        if (selItem >= charSaveList.charSaveChar.Length)
                        {
                            selItem = 0;
                        }
                    }

                    // Advances the idle animation, cape, charm and cloth of each existing saved
                    // character, so the previews move while the list is open.
                    for (int i = 0; i < 10; i++)
                    {
                        if (charSaveList.inited)
                        {
                            // Waits up to 1000 ms for the shared save-list lock; if the lock is
                            // not taken, this row is not animated this frame.
                            if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                            {
                                try
                                {
                                    if (charSaveList.charSaveChar[i].exists)
                                    {
                                        charSaveList.charSaveChar[i].c.anim.SetAnimation("idle");
                                        charSaveList.charSaveChar[i].c.anim.Update(Game1.frameTime, false);
                                        charSaveList.charSaveChar[i].c.draw.updateCape = true;
                                        charSaveList.charSaveChar[i].c.draw.updateCharm = true;

                                        if (charSaveList.charSaveChar[i].c.draw.charCloth != null)
                                        {
                                            for (int j = 0; j < charSaveList.charSaveChar[i].c.draw.charCloth.Length; j++)
                                            {
                                                charSaveList.charSaveChar[i].c.draw.charCloth[j].Update();
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                                }
                            }
                        }
                    }

                    // From here on, list input comes from the co-op player, not from p.
                    Player p2 = PlayerMgr.GetCoopPlayer();

                    // With mouse and keyboard active, p's cancel is forwarded to the co-op player,
                    // so it also backs out of the join.
                    if (InputMgr.IsMouseKeyboardActive(p))
                    {
                        if (p.keyBCancel)
                        {
                            p2.keyBCancel = true;
                        }
                    }

                    // Moving up stops at row 0 and moving down stops at the last row; both need
                    // the list to be ready.
                    if (p2.keyUp && charSaveList.inited)
                    {
                        Sound.PlaySelect();

                        selItem--;
                        if (selItem < 0)
                        {
                            selItem = 0;
                        }
                    }
                    if (p2.keyDown && charSaveList.inited)
                    {
                        Sound.PlaySelect();

                        selItem++;

                        // The row count is read under the lock. If the lock is not taken, selItem
                        // keeps the increment, and the next frame's range check resets an overflow
                        // to 0.
                        if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                        {
                            try
                            {
                                if (selItem >= charSaveList.charSaveChar.Length)
                                {
                                    selItem = charSaveList.charSaveChar.Length - 1;
                                    if (selItem < 0)
                                    {
                                        selItem = 0;
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                            }
                        }
                    }

                    if (p2.keyBCancel) // back
                    {
                        // Undoes the join: the co-op player is deactivated, the index returns to
                        // -1 and co-op targets are recomputed, so the next frame waits for a
                        // gamepad again.
                        pendingGamepadIdx = -1;

                        Sound.PlayCancel();

                        p2.Deactivate();
                        GameStateManager.coopPlayerIdx = -1;

                        Game1.SetCoopTargs();
                    }
                    if (p2.keyAccept) // confirm hire
                    {
                        // Each failed check below shows a modal and plays the cancel sound; only a
                        // row that passes all of them is hired.
                        if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                        {
                            try
                            {
                                if (selItem < charSaveList.charSaveChar.Length)
                                {
                                    if (charSaveList.charSaveChar[selItem].exists)
                                    {
                                        // The row is the save already in use by the menu's player.
                                        if (selItem == p.dataIdx)
                                        {
                                            HUD.AddModalDialog(-1, DialogEdit.LocStrings.GetLocStr(1025), DialogEdit.LocStrings.GetLocStr(1027));

                                            Sound.PlayCancel();
                                        }
                                        else if ((GameModeMgr.IsGameEnhanced() && !charSaveList.charSaveChar[selItem].p.isEnhanced) ||
                                            (!GameModeMgr.IsGameEnhanced() && charSaveList.charSaveChar[selItem].p.isEnhanced))
                                        {
                                            // Give notice to the player that enhanced setting does not match.
                                            HUD.AddModalDialog(-1, DialogEdit.LocStrings.GetLocStr(1025), "");

                                            Sound.PlayCancel();
                                        }
                                        else if (charSaveList.charSaveChar[selItem].deadForever ||
                                            !(charSaveList.charSaveChar[selItem].p.challenge.CanCoop()) ||
                                            p.seed != charSaveList.charSaveChar[selItem].p.seed ||
                                            p.challenge.category[5].activeChallenge !=
                                                charSaveList.charSaveChar[selItem].p.challenge.category[5].activeChallenge ||
                                            p.challenge.category[6].activeChallenge !=
                                                charSaveList.charSaveChar[selItem].p.challenge.category[6].activeChallenge
                                            )
                                        {
                                            // give notice if the character focused on is DeadForever or
                                            // cannot be invited due to being in a custom challenge
                                            // or is a different world seed or challenge.
                                            HUD.AddModalDialog(-1, DialogEdit.LocStrings.GetLocStr(1025), DialogEdit.LocStrings.GetLocStr(1026));

                                            Sound.PlayCancel();
                                        }
                                        else
                                        {
                                            // All checks passed, so the co-op player takes this
                                            // save index, its character is set up from the row and
                                            // the dialog closes.
                                            Sound.PlayConfirm();

                                            p2.dataIdx = selItem;

                                            // Setup coop character
                                            NewGameManager.AddCoopCharacter(p2, charSaveList.charSaveChar[selItem]);

                                            p.dialog.menuMgr.DoSpecialTrans(100);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                            }
                        }
                    }
                }

                // Runs every frame in list mode, including during the grace period, so highlights
                // and scrolling stay current.
                if (charSaveList.inited)
                {
                    // The fade runs under the lock because it walks the length of charSaveChar.
                    if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                    {
                        try
                        {
                            for (int i = 0; i < charSaveList.charSaveChar.Length; i++)
                            {
                                if (i == selItem)
                                {
                                    if (charAlpha[i] < 1)
                                    {
                                        charAlpha[i] += Game1.frameTime * 10f;

                                        if (charAlpha[i] > 1)
                                        {
                                            charAlpha[i] = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (charAlpha[i] > 0)
                                    {
                                        charAlpha[i] -= Game1.frameTime * 10f;

                                        if (charAlpha[i] < 0)
                                        {
                                            charAlpha[i] = 0;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                        }
                    }

                    float start, scr, diff, scroll2;

                    // Scroll keeps one row of margin above and below a 260-unit view. Example:
                    // selItem 3 gives start 240, an upper bound of 160 and a lower bound of 240 -
                    // 260 + 80 = 60, so a scroll above 160 eases down and one below 60 eases up.
                    start = selItem * 80f;

                    // The first row needs no margin above it.
                    if (selItem > 0)
                    {
                        scr = start - 80f;
                    }
                    else
                    {
                        scr = start;
                    }

                    if (scroll > scr)
                    {
                        // Moves by 10 times the gap per second, so the list eases in; the clamp
                        // below stops overshoot on long frames.
                        scroll -= (scroll - scr) * Game1.frameTime * 10f;

                        if (scroll < scr)
                        {
                            scroll = scr;
                        }
                    }

                    diff = 260f;

                    // The last row needs no margin below it.
                    if (selItem < charSaveList.charSaveChar.Length - 1)
                    {
                        scroll2 = start - diff + 80f;
                    }
                    else
                    {
                        scroll2 = start - diff;
                    }

                    if (scroll < scroll2)
                    {
                        scroll += (scroll2 - scroll) * Game1.frameTime * 10f;

                        if (scroll > scroll2)
                        {
                            scroll = scroll2;
                        }
                    }
                }
                else
                {
                    // With no list ready, the view returns to the top.
                    scroll = 0;
                }
            }
        }

        /// <summary>
        /// Draws the panel and button bar, then picks the body by co-op state and drawing player;
        /// nothing is drawn while alpha is 0.
        /// </summary>
        public override void Draw(Player p, float scale)
        {
            if (alpha > 0)
            {
                // True when the drawing player is the co-op player. Only that player sees the
                // list; any other player sees the waiting text.
                bool local = p.ID == GameStateManager.coopPlayerIdx;

                // Panel of 520 by 370 unscaled units, placed 200 units above the screen's middle
                // and shifted right by 10 units per unit of alpha.
                Rectangle dRect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2 + alpha * 10 * scale),
                    (int)(MapEdit.ScrollManager.screenSize.Y / 2 - 200 * scale),
                    (int)(520 * scale), (int)(370 * scale));

                dRect = CoopAdjustRect(dRect, p, 0);

                InterfaceRender.DrawRect(dRect, alpha * 0.7f);

                // Bar 5 units under the panel that holds the two button labels.
                InterfaceRender.DrawRect(new Rectangle(dRect.X, (int)(dRect.Bottom + 5 * scale), dRect.Width, (int)(50 * scale)), alpha);

                Text.DrawText(InvPicker.strs[98],
                        new Vector2(dRect.X + 20 * scale, dRect.Bottom + 30 * scale),
                        new Color(1, 1, 1, alpha), 0.45f * scale, 0, p);

                Text.DrawText(InvPicker.strs[82],
                    new Vector2(dRect.X + 360 * scale, dRect.Bottom + 30 * scale),
                    new Color(1, 1, 1, alpha), 0.45f * scale, 0, p);

                // Panel and labels stay visible while a storage job runs, but the content is held
                // back.
                if (StorageJobMgr.busy)
                {
                    return;
                }

                if (GameStateManager.coopPlayerIdx < 0)
                {
                    // Centers the wrapped prompt. Lines are 36 units apart, starting (n*18 - 18)
                    // above the middle; for 3 lines that is 36, so the lines sit at -36, 0 and
                    // +36.
                    for (int i = 0; i < pressA.Length; i++)
                    {
                        Text.DrawText(
                            pressA[i],
                            new Vector2(dRect.Center.X, dRect.Center.Y - ((pressA.Length * 18) - 18) * scale + i * 36 * scale),
                            new Color(1, 1, 1, alpha), 0.6f * scale, 1, p);
                    }
                }
                else
                {
                    if (local)
                    {
                        if (charSaveList.inited)
                        {
                            bool canHire = false;

                            // Shows the list only if at least one row holds a saved character;
                            // otherwise the empty-list message is drawn.
                            for (int i = 0; i < charSaveList.charSaveChar.Length; i++)
                            {
                                if (charSaveList.charSaveChar[i].exists)
                                {
                                    canHire = true;

                                    break;
                                }
                            }

                            if (canHire)
                            {
                                DrawCharSaveList(scale, dRect, p);
                            }
                            else
                            {
                                for (int i = 0; i < noChars.Length; i++)
                                {
                                    Text.DrawText(
                                        noChars[i],
                                        new Vector2(dRect.Center.X, dRect.Center.Y - 40 * scale + i * 36 * scale),
                                        new Color(1, 1, 1, alpha), 0.6f * scale, 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < waiting.Length; i++)
                        {
                            Text.DrawText(
                                waiting[i],
                                new Vector2(dRect.Center.X, dRect.Center.Y - 40 * scale + i * 36 * scale),
                                new Color(1, 1, 1, alpha), 0.6f * scale, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws each save row under the shared lock, dimming rows outside the view and rows that
        /// cannot be hired. The hire checks mirror the confirm path in SelectedUpdate but compare
        /// with the main player.
        /// </summary>
        void DrawCharSaveList(float scale, Rectangle dRect, Player p)
        {
            if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
            {
                try
                {
                    for (int i = 0; i < charSaveList.charSaveChar.Length; i++)
                    {
                        // Rows are 80 units apart and are shifted up by scroll.
                        Vector2 v = new Vector2(dRect.X + 32 * scale,
                            dRect.Y + 32 * scale + i * 80 * scale - scroll * scale);

                        // Row opacity drops by 0.1 per pixel beyond the top or bottom edge of the
                        // view, so a row is gone 10 pixels past it. Example: a row 4 pixels above
                        // the top gets 0.6.
                        float ca = 1;

                        if (v.Y < dRect.Y + 32 * scale)
                        {
                            ca -= (dRect.Y + 32 * scale - v.Y) * 0.1f;
                        }

                        if (v.Y > dRect.Y + 320 * scale)
                        {
                            ca -= (v.Y - (dRect.Y + 320 * scale)) * 0.1f;
                        }

                        if (ca > 0)
                        {
                            // canHire only affects drawing here; a row marked false is drawn at
                            // 35% opacity, and the confirm path checks again on its own.
                            bool canHire = true;

                            if (!charSaveList.charSaveChar[i].p.challenge.CanCoop())
                            {
                                // cannot coop if save has challenge set to be no coop
                                canHire = false;
                            }
                            else if (i == PlayerMgr.GetMainPlayer().dataIdx)
                            {
                                // cannot coop if the saved character is the main player
                                canHire = false;
                            }
                            if (GameModeMgr.IsGameEnhanced() != charSaveList.charSaveChar[i].p.isEnhanced)
                            {
                                // cannot coop if enhanced mismatch
                                canHire = false;
                            }

                            Player mainPlayer = PlayerMgr.GetMainPlayer();

                            if (charSaveList.charSaveChar[i].deadForever ||
                                mainPlayer.seed != charSaveList.charSaveChar[i].p.seed ||
                                mainPlayer.challenge.category[5].activeChallenge !=
                                    charSaveList.charSaveChar[i].p.challenge.category[5].activeChallenge ||
                                mainPlayer.challenge.category[6].activeChallenge !=
                                    charSaveList.charSaveChar[i].p.challenge.category[6].activeChallenge
                                )
                            {
                                // cannot coop if the character is DeadForever
                                // or current world mismatch.
                                canHire = false;
                            }


                            if (!canHire)
                            {
                                ca *= 0.35f;
                            }

                            // Row background, then a header band of half that height.
                            InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                (int)(488 * scale), (int)(80 * scale)), 0.2f * alpha * ca, 1);
                            InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                (int)(488 * scale), (int)(40 * scale)), 0.2f * alpha * ca, 1);

                            // Selection highlight, scaled by the row's charAlpha.
                            if (charAlpha[i] > 0)
                            {
                                InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                    (int)(488 * scale), (int)(80 * scale)), alpha * ca * charAlpha[i], 1);
                                InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                    (int)(488 * scale), (int)(80 * scale)), alpha * ca * charAlpha[i] * 0.5f, 0);
                            }

                            // Portrait frame behind the character preview.
                            InterfaceRender.DrawRect(new Rectangle((int)(v.X - 12 * scale), (int)(v.Y - 12 * scale),
                                (int)(72 * scale), (int)(72 * scale)), alpha * ca * 0.5f, 2);

                            if (charSaveList.charSaveChar[i].exists)
                            {
                                // The name StringBuilder is created once from name and reused on
                                // later frames.
                                if (charSaveList.charSaveChar[i].p.nameStr == null)
                                {
                                    charSaveList.charSaveChar[i].p.nameStr = new StringBuilder(charSaveList.charSaveChar[i].p.name);
                                }

                                Text.DrawText(
                                    charSaveList.charSaveChar[i].p.nameStr,
                                    v + new Vector2(74, 4) * scale,
                                    new Color(1, 1, 1, alpha * ca),
                                    0.5f * scale, 0);

                                Text.DrawText(
                                    PlayerStats.strs[1],
                                    v + new Vector2(74, 41) * scale,
                                    new Color(1, 1, 1, alpha * ca),
                                    0.5f * scale, 0);

                                Text.DrawScore(
                                    charSaveList.charSaveChar[i].p.stats.level,
                                    v + new Vector2(138, 41) * scale,
                                    new Color(1, 1, 1, alpha * ca),
                                    0.5f * scale, 0);

                                if (charSaveList.charSaveChar[i].exists)
                                {
                                    // Equipment is switched on before drawing, so the preview
                                    // shows it.
                                    charSaveList.charSaveChar[i].c.equipment.active = true;

                                    charSaveList.charSaveChar[i].c.draw.Draw(v + new Vector2(24, 54) * scale, 0.55f * scale, false);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                }
            }
        }
    }
}
