/*
 * Runs one player's conversation with an NPC, either as pages of word-wrapped text shown one at a
 * time or as a menu handled by DialogMenuMgr. An Activate overload or ActivateOptions sets up the
 * state and sets active. Update then moves each page through a five-unit timeline of fade-in, hold
 * until accept, and fade-out. It runs a store script at the last page and calls
 * NPCDialogCatalog.FinishDialog once the pages are done. Draw renders the current page from the
 * same dialogFrame. When the dialog is no longer active, Update fades out any leftover text and
 * the menu alpha.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using MapEdit;

using ProjectTower.hud;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.texturesheet;
using ProjectTower.gamestate;
using DialogEdit.dialog;

namespace ProjectTower.player
{
    public class PlayerDialog
    {
        private Player p;

        public float menuAlpha;
        public bool active;

        /// <summary>
        /// One entry per page, each holding that page's wrapped lines. Null means there is no text.
        /// </summary>
        StringBuilder[][] dialogStr;
        int dialogTextIdx;
        /// <summary>
        /// Timer through the current page, running from 0 to 5 in frameTime units.
        /// </summary>
        float dialogFrame;

        /// <summary>
        /// Time spent talking on the current page. The mouth animation runs while this is below
        /// talkieMax.
        /// </summary>
        public float talkieFrame;
        float talkieMax;

        public const int DIALOG_ACTION_END = 0;
        public const int DIALOG_ACTION_MERCHANT_MENU = 1;
        public const int DIALOG_ACTION_PRIEST_MENU = 2;
        public const int DIALOG_ACTION_MAGE_MENU = 3;
        public const int DIALOG_ACTION_BLACKSMITH_MENU = 4;

        public dialog.DialogMenuMgr menuMgr;

        /// <summary>
        /// The dialog category and node in DialogMgr.dialogList whose storeScript is checked at the
        /// last page. A node index below 0 skips the check.
        /// </summary>
        public int dialogCatIdx;
        public int dialogCatNodeIdx;

        /// <summary>
        /// Index into CharMgr.character of the NPC being spoken to, or below 0 for none.
        /// </summary>
        public int npcIdx;

        public PlayerDialog(Player p)
        {
            this.p = p;
            menuMgr = new dialog.DialogMenuMgr(p);
        }

        /// <summary>
        /// Activate
        /// </summary>
        /// <param name="s"></param>
        public void Activate(string[] s, int npcIdx)
        {            
            // Starts a text conversation. Unlike the menu overload, it does not touch menuMgr or
            // talkieFrame.
            dialogTextIdx = 0;
            dialogFrame = 0;
            SetDialog(s);
            active = true;
            menuAlpha = 0;

            this.npcIdx = npcIdx;
        }

        /// <summary>
        /// Activate Options Menu
        /// </summary>
        /// <param name="npcIdx"></param>
        public void ActivateOptions(int npcIdx)
        {
            // Opens with no text pages, so Update takes the no-text branch and clears active on
            // its next call unless a menu is active.
            dialogTextIdx = 0;
            dialogFrame = 0.0f;
            dialogStr = null;
            active = true;
            menuAlpha = 0;

            this.npcIdx = npcIdx;
        }

        /// <summary>
        /// Activate
        /// </summary>
        /// <param name="menu"></param>
        public void Activate(int menu, int npcIdx)
        {
            // Opens a DialogMenuMgr menu with no text. The menu is activated before the special
            // case below, so that case can close it again.
            dialogStr = null;
            dialogTextIdx = 0;
            dialogFrame = 0;
            active = true;
            menuAlpha = 0;

            menuMgr.Activate(menu);

            // For this menu value the player rests: the rest count rises, the torch check runs and
            // the character prays. Inside a sanctuary the character is refreshed and saved. At a
            // shrine the menu and the dialog close at once and the shrine animation replaces the
            // prayer.
            if (menu == DIALOG_ACTION_BLACKSMITH_MENU)
            {
                Character c = CharMgr.GetPlayerCharacter(p);
                if (c != null)
                {
                    p.sanctuaryRestCount++;
                    c.update.CheckDropTorch(p);
                    c.anim.SetAnimation("pray");

                    int sanctuary = MapMgr.sanctuaryMgr.GetSanctuaryIn(c);
                    if (sanctuary > -1)
                    {
                        MapMgr.sanctuaryMgr.sanctuaries[sanctuary].RefreshChar(p);
                        if (MapMgr.sanctuaryMgr.sanctuaries[sanctuary].shrine)
                        {
                            menuMgr.active = false;
                            c.anim.SetAnimation("shrine");
                            this.active = false;
                        }

                        this.p.WriteCharSave(c);
                    }
                }
            }

            talkieFrame = 0;

            this.npcIdx = npcIdx;
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="scale"></param>
        public void Draw(float scale)
        {
            // The HD factor is fixed at 1 here, so layout sizes are plain pixels multiplied by
            // scale.
            float hdFactor = 1f;

            // Guards against both having no text and a page index past the end.
            if (dialogStr != null && dialogStr.Length > dialogTextIdx)
            {
                float alpha = 0;
                // Fades in over 0.2, stays full during the hold, and fades out over the last 0.2.
                // A dialogFrame of 0.1 gives 0.5, and 4.9 also gives 0.5.
                if (dialogFrame < 0.2f)
                {
                    alpha = dialogFrame * 5;
                }
                else if (dialogFrame < 5f - 0.2f)
                {
                    alpha = 1;
                }
                else
                {
                    alpha = (5f - dialogFrame) * 5;
                }

                // Box width follows the widest wrapped line, measured at 0.48.
                float w = 0;
                for (int i = 0; i < dialogStr[dialogTextIdx].Length; i++)
                {
                    float width = Text.GetStringSpace(dialogStr[dialogTextIdx][i], 0.48f, p);
                    if (width > w)
                        w = width;
                }

                // The box grows upward. More lines move its top higher, while its bottom stays at
                // 35% of screen height plus 32·scale.
                int y = (int)(ScrollManager.screenSize.Y * 0.35f - (dialogStr[dialogTextIdx].Length * 32 * scale * hdFactor));
                Rectangle r = new Rectangle((int)(ScrollManager.screenSize.X / 2) - (int)((w / 2 - 24 * hdFactor) * scale), y, (int)((w + 48 * hdFactor) * scale), (int)((dialogStr[dialogTextIdx].Length * 32 * hdFactor + 32 * hdFactor) * scale));

                int cameraShiftX = 0;
                // In shared-screen coop, each player's box moves a quarter of the screen toward
                // that player's side: left for the main player, right for the other.
                if (GameStateManager.coopPlayerIdx > -1 && !GameStateManager.splitScreenCoopMode)
                {
                    if (p.ID == GameStateManager.mainPlayerIdx)
                    {
                        cameraShiftX -= (int)(ScrollManager.screenSize.X / 4);
                    }
                    else
                    {
                        cameraShiftX += (int)(ScrollManager.screenSize.X / 4);
                    }
                }
                r.X += cameraShiftX;

                // Narrow screens ignore the coop shift and center the box. Wider screens push the
                // box back inside an 80-pixel margin on either side.
                if (ScrollManager.screenSize.X <= 960) // min screenshit
                {
                    r.X = (int)(ScrollManager.screenSize.X / 2) - r.Width / 2;
                }
                else
                {
                    if (r.X < 80 * hdFactor)
                    {
                        cameraShiftX -= (int)(r.X - 80 * hdFactor);
                        r.X = (int)(80 * hdFactor);
                    }
                    if (r.Right > ScrollManager.screenSize.X - 80 * hdFactor)
                    {
                        cameraShiftX -= (r.Right - ((int)ScrollManager.screenSize.X - (int)(80 * hdFactor)));
                        r.X -= (r.Right - ((int)ScrollManager.screenSize.X - (int)(80 * hdFactor)));
                    }
                }

                // The backing rectangle is drawn at half the text's opacity.
                InterfaceRender.DrawRect(r, alpha * 0.5f);

                for (int i = 0; i < dialogStr[dialogTextIdx].Length; i++)
                {
                    // Lines are centered on the box, 32 apart, with the first one 28 below the
                    // box's top.
                    Text.DrawText(dialogStr[dialogTextIdx][i], new Vector2(r.Center.X, r.Y + (i * 32 * hdFactor + 28 * hdFactor) * scale), new Color(1f, 1f, 1f, alpha), 0.6f * scale, 1);
                }
                // Draws InterfaceRender.CHAR_A at the box's bottom-right corner with the same
                // fade.
                Text.DrawText(InterfaceRender.CHAR_A, new Vector2(r.Right - 32 * scale * hdFactor, r.Bottom), new Color(1f, 1f, 1f, alpha), 0.6f * scale, 1, p, 4);

            }
            if (menuMgr.active)
            {
                menuMgr.Draw(scale);
            }
            // The coop player also draws the main player's HireMenu while that menu is on level
            // 19, passing itself so the menu is drawn for this player.
            if (ProjectTower.gamestate.GameStateManager.coopPlayerIdx == p.ID)
            {
                Player mp = PlayerMgr.GetMainPlayer();
                if (mp.dialog.menuMgr.active && mp.dialog.menuMgr.curLev == 19)
                {
                    ((dialog.levels.HireMenu)mp.dialog.menuMgr.menuLevel[19]).Draw(p, scale);
                }
            }
        }

        /// <summary>
        /// Set Dialog
        /// </summary>
        public void SetDialog(string[] dialog)
        {

            // Each string becomes one page, wrapped by WordWrap.Wrap with 70 and 1. An empty array
            // gives zero pages, which Update clears on its next active call.
            dialogStr = new StringBuilder[dialog.Length][];
            for (int i = 0; i < dialog.Length; i++)
            {
                dialogStr[i] = WordWrap.Wrap(p, dialog[i], 70, 1);
            }

            dialogTextIdx = 0;
            dialogFrame = 0;
        }

        /// <summary>
        /// True only in the hold window, when the page is fully visible and waiting for accept.
        /// </summary>
        public bool GetInteractiveDialog()
        {
            return (dialogFrame > 0.2f && dialogFrame <= 5f - 0.2f);
        }

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            if (active)
            {
                // With an NPC present, the player character is pulled toward a point 100 to one
                // side of the NPC, chosen by face: face 1 puts the goal to the NPC's left. Speed
                // is ten times the remaining distance, so the character slows as it arrives.
                if (npcIdx > -1)
                {
                    Character p_c = CharMgr.GetPlayerCharacter(p);
                    Character c = CharMgr.character[npcIdx];
                    if (p_c != null)
                    {
                        float plusX = 100;
                        float goalX = c.loc.X + plusX * (p_c.face == 1 ? -1 : 1);
                        p_c.traj.X = (goalX - p_c.loc.X) * 10;
                    }
                    
                    // The mouth animation lasts 0.1 per character on the page, so 40 characters
                    // give 4 units of talkieFrame. A new random mouth movement starts only after
                    // the previous mouthFrame has run out.
                    if (dialogStr != null && dialogStr.Length>0)
                    {
                        talkieFrame += Game1.frameTime;
                        int maxLen = 0;
                        for (int i = 0; i < dialogStr[dialogTextIdx].Length; i++)
                        {
                            maxLen += dialogStr[dialogTextIdx][i].Length;
                        }
                        talkieMax = maxLen * 0.1f;
                        
                        if (talkieFrame < talkieMax && c.anim.mouthFrame <= 0)
                        {
                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                            c.anim.mouthFrame = Rand.GetRandomFloat(0.3f, 0.5f);
                            c.anim.mouthAngle = Rand.GetRandomFloat(-1, 1) * 0.06f;
                        }
                    }
                }
                if (menuMgr.active)
                {
                    menuMgr.Update();
                }

                if (dialogStr != null)
                {
                    if (dialogStr.Length>0)
                    {
                        dialogFrame += Game1.frameTime;

                        // During the hold the frame is pinned at 4, so the page stays until
                        // accept. Accept, or a click counted as accept, jumps the frame to 4.8 to
                        // start the fade-out. Input is ignored when there is no player character
                        // or while a HUD dialog is open.
                        if (dialogFrame > 0.2f && dialogFrame < 5f - 0.2f)
                        {
                            if (dialogFrame > 5f - 1f)
                            {
                                dialogFrame = 5f - 1f;
                            }
                            if (CharMgr.GetPlayerCharacter(p) != null && !ProjectTower.hud.HUD.IsDialogActive(p))
                            {
                                if (MouseMgr.IsClick(p))
                                    p.keyAccept = true;
                                if (p.keyAccept)
                                {
                                    dialogFrame = 5 - 0.2f;
                                }
                            }


                        }

                        // Once the frame passes 5, the next page starts from 0.
                        if (dialogFrame > 5)
                        {
                            dialogFrame = 0;
                            dialogTextIdx++;
                            talkieFrame = 0;

                            // The store script check fires when the last page begins, or after the
                            // only page ends. With three pages, it runs as index 2 starts. Any
                            // exception from the lookup or the script, such as a bad index or a
                            // null or empty storeScript, is caught and the script is skipped.
                            if ((dialogTextIdx == dialogStr.Length - 1 || dialogStr.Length == 1) && dialogCatNodeIdx > -1)
                            {
                                try
                                {
                                    DialogNode node = DialogMgr.dialogList[dialogCatIdx].nodeList[dialogCatNodeIdx];

                                    if (node.storeScript != null && node.storeScript[0].StartsWith("captainstabbed"))
                                    {
                                        ProjectTower.player.dialog.NPCStore.DoCaptainStabbing(p);
                                    }

                                }
                                catch { }
                            }

                            // Once all pages are shown, the text is cleared before FinishDialog
                            // runs. active is left unchanged here, and a later call with no text
                            // and no menu clears it.
                            if (dialogTextIdx >= dialogStr.Length)
                            {
                                // reset for next time
                                dialogStr = null;

                                ProjectTower.player.dialog.NPCDialogCatalog.FinishDialog(p);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // reset for next time (empty string array)
                        dialogStr = null;
                        return; // stop probing RIGHT HERE so this doesnt unset the active flag.
                    }

                }
                else
                {
                    // With no text, the menu fades in over one unit of frameTime, and the dialog
                    // ends as soon as no menu is active.
                    menuAlpha += Game1.frameTime;
                    if (menuAlpha > 1)
                    {
                        menuAlpha = 1;
                    }

                    if (dialogStr == null && !menuMgr.active)
                    {
                        active = false;
                    }
                }

            }
            else
            {
                // Leftover text jumps straight to its fade-out and is dropped at 5, so closing
                // mid-page still fades the text instead of cutting it off.
                if ((dialogStr != null) && (dialogStr.Length>0))
                {
                    if (dialogFrame < 5f - 0.2f)
                    {
                        dialogFrame = 5f - 0.2f;
                    }
                    dialogFrame += Game1.frameTime;

                    if (dialogFrame >= 5)
                    {
                        dialogStr = null;
                    }
                }
                // The menu fades out at the same rate it faded in, and stops at 0.
                if (menuAlpha > 0)
                {
                    menuAlpha -= Game1.frameTime;
                    if (menuAlpha < 0)
                    {
                        menuAlpha = 0;
                    }
                }

                // make sure he keeps facing the shrine until sanctuary restart finished (secret shield break scene)
                Character c = CharMgr.GetPlayerCharacter(p);
                // Uses the same pull as the talking case but with an offset of 166 from the NPC.
                // It applies only while an NPC index is still kept.
                if (c != null && (c.anim.animName == "branded") && (p.dialog.npcIdx > -1))
                {
                    Character npc = CharMgr.character[p.dialog.npcIdx];
                    float plusX = 166;
                    float goalX = npc.loc.X + plusX * (c.face == 1 ? -1 : 1);
                    c.traj.X = (goalX - c.loc.X) * 10;
                }

            }

        }
    }
}
