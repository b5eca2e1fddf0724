/*
 * Runs a dialog screen where the player builds a message of up to six rune words. SelectedUpdate
 * reads mouse, keyboard or gamepad input in two modes: on the alphabet wheel a letter is chosen,
 * which rebuilds wordMap, the de-duplicated word list for that letter; in dictionary mode a word
 * from that list is appended to message[0]. Before each append or delete, message[0] is copied
 * into message[1] and messageFrame is set to 1, so SelectedDraw crossfades the two. Finishing
 * moves the menu to another level, and GetMessageString turns message[0] into plain text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.hud;
using ProjectTower.gameservices.messages;
using Microsoft.Xna.Framework.Input;
using ProjectTower.config;
using ProjectTower.audio;
using ProjectTower.gameservices;
namespace ProjectTower.player.dialog.levels
{
    public class WriteMessage : DialogMenuLevel
    {
        /// <summary>
        /// Ids of the two DialogMenuItem entries created in the constructor.
        /// </summary>
        private const int YES = 0;
        private const int NO = 1;
        /// <summary>
        /// Direction used to aim at the wheel: the left thumbstick with Y negated, or the mouse
        /// offset from the wheel centre while the mouse hovers over the wheel.
        /// </summary>
        private Vector2 gamePadVec;

        /// <summary>
        /// Index into both RuneMessage.letters and RuneMessage.words; the words for this letter
        /// drive wordMap and the dictionary layout.
        /// </summary>
        private int selLetter;
        const int MODE_ALPHABET = 0, MODE_DICTIONARY = 1;
        /// <summary>
        /// Rows per dictionary column: list entry i is drawn in column i / 13 and row i % 13, so
        /// entry 15 sits in column 1, row 2.
        /// </summary>
        const int DICTIONARY_ROWS = 13;
        /// <summary>
        /// Set when the message is finished with the Y input: true only if the last word's
        /// localized text starts with '?', '.' or '!' and the message has at least two words.
        /// </summary>
        public bool grammaticallyCorrect;
        /// <summary>
        /// message[0] is the message being edited; apart from Init, message[1] is only written by
        /// CopyFrom just before an edit, so it holds the message as it was before the latest change
        /// and serves as the fading-out layer.
        /// </summary>
        private RuneMessage[] message;
        public int icon;

        /// <summary>
        /// Crossfade progress between message[1] and message[0]; set to 1 on each edit and
        /// decreased every update until it is no longer positive.
        /// </summary>
        private float messageFrame = 0f;
        int mode=MODE_ALPHABET;
        /// <summary>
        /// gamePadAngle is -1 while no direction is given, which hides the pointer and all letter
        /// highlights; drawGamePadAngle keeps the last real angle so the rings stay where they
        /// were. dictionaryAlpha runs from 0 (wheel shown) to 1 (dictionary fully open).
        /// </summary>
        float gamePadAngle = 0, drawGamePadAngle = 0, dictionaryAlpha = 0;

        /// <summary>
        /// Button prompts, each a leading glyph plus a localized label, indexed by the X_DEL,
        /// A_SELECT, B_CANCEL and Y_FINISH constants further down.
        /// </summary>
        System.Text.StringBuilder[] strs = new System.Text.StringBuilder[]
        {
            new StringBuilder("Ⱦ "+DialogEdit.LocStrings.GetLocStr(147)),
            new StringBuilder("ɀ "+DialogEdit.LocStrings.GetLocStr(079)),
            new StringBuilder("Ɂ "+DialogEdit.LocStrings.GetLocStr(099)),
            new StringBuilder("ȿ "+DialogEdit.LocStrings.GetLocStr(334))
        };

        /// <summary>
        /// Indices into RuneMessage.words[selLetter], one per distinct locTextStr; null means out
        /// of date, and it is rebuilt lazily before it is read.
        /// </summary>
        List<int> wordMap = null;
        /// <summary>
        /// Keeps only the first entry for each localized string. If entries 0 and 2 share a
        /// locTextStr and entry 1 differs, wordMap becomes [0, 1], and dictionary row i shows
        /// words[selLetter][wordMap[i]].
        /// </summary>
        void UpdateWordMap()
        {
            wordMap = new List<int>();

            List<string> words = new List<string>();
            for (int i = 0; i < RuneMessage.words[selLetter].Length; i++)
            {
                if (!words.Contains(RuneMessage.words[selLetter][i].locTextStr))
                {
                    words.Add(RuneMessage.words[selLetter][i].locTextStr);

                    wordMap.Add(i);
                }
            }
        }

        const int X_DEL = 0;
        const int A_SELECT = 1;
        const int B_CANCEL = 2;
        const int Y_FINISH = 3;

        /// <summary>
        /// Extra rotation of the letter ring in radians, eased in SelectedUpdate and kept in [0,
        /// 2π].
        /// </summary>
        float alphabetRotate = 0;
        public WriteMessage()
        {
            item = new DialogMenuItem[] { new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)), new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209)) };
            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(285);
            hijackUpdate = true;
            message = new RuneMessage[2] { new RuneMessage(), new RuneMessage() };
        }
        /// <summary>
        /// Resets both messages to zero words and returns to the alphabet wheel; selLetter,
        /// selected and the ring rotation keep their previous values. Clearing wordMap forces a
        /// rebuild, after RuneMessage.Init, on the next draw or update.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < message.Length; i++)
                message[i].messageCurrentWord = 0;
            messageFrame = 0;
            RuneMessage.Init();
            wordMap = null;
            mode = MODE_ALPHABET;
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            // The hit-testing and list drawing further down read wordMap, so it must exist before
            // drawing starts.
            if (wordMap == null)
                UpdateWordMap();

            // The panel is 1000×620 at scale 1, centred on screen and then adjusted for the
            // player's co-op view; the wheel centre sits 200 right and 380 down from its top-left
            // corner.
            int w = (int)(1000 * scale), h = (int)(620 * scale);
            Rectangle dRect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - w / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - h / 2, w, h);
            dRect = DialogMenuLevel.CoopAdjustRect(dRect, p, 0);
            Vector2 center = new Vector2(dRect.X + 200 * scale, dRect.Y + 380 * scale);

            // Two passes while a crossfade runs (message[0], then message[1]); otherwise only
            // message[0] is drawn.
            int frames = messageFrame > 0 ? 2 : 1;
            int oldMessageFrame = 1, curMessageFrame = 1;

            InterfaceRender.DrawRect(dRect, alpha);

            float fRad = 16;

            // Four corner ornaments from the same texture region, anchored at the panel's top
            // corners and 212 units lower, with flips or a half-turn rotation mirroring the first
            // one.
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(dRect.X, dRect.Y), new Rectangle(128, 128, 448, 320), new Color(1, 1, 1, 0.25f * alpha), 0, new Vector2(fRad, fRad), 0.5f * scale, 0, 1);
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(dRect.Right, dRect.Y), new Rectangle(128, 128, 448, 320), new Color(1, 1, 1, 0.25f * alpha), 0, new Vector2(448 - fRad, fRad), 0.5f * scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 1);
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(dRect.X, dRect.Y + 212 * scale), new Rectangle(128, 128, 448, 320), new Color(1, 1, 1, 0.25f * alpha), 0, new Vector2(fRad, 320 - fRad), 0.5f * scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically, 1);
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(dRect.Right, dRect.Y + 212 * scale), new Rectangle(128, 128, 448, 320), new Color(1, 1, 1, 0.25f * alpha), MathHelper.Pi, new Vector2(fRad, fRad), 0.5f * scale, 0, 1);


            // Button prompts along the bottom edge: the alphabet wheel shows delete, select and
            // finish, and the dictionary shows select with cancel stacked above it.
            if (InputMgr.IsMouseKeyboardActive(p))
            {
                if (mode == MODE_ALPHABET)
                {
                    int inputProfIdx = ProjectTower.config.InputMgr.GetProfIdx(p);
                    // mouseEnable is saved, forced off while the prompts are drawn, and restored
                    // afterwards, so only the prompt drawing sees the change. With it on, two
                    // prompts get 160-unit slots; with it off, three get 110-unit slots.
                    bool prevEnable = InputMgr.inputProfile[inputProfIdx].mouseEnable;
                    if (InputMgr.inputProfile[inputProfIdx].mouseEnable)
                    {
                        InputMgr.inputProfile[inputProfIdx].mouseEnable = false;

                        ProjectTower.hud.Text.DrawText(strs[X_DEL], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 160 * scale, p, 0);
                        ProjectTower.hud.Text.DrawText(strs[Y_FINISH], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32 + 160 + 12, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 160 * scale, p, 0);
                    }
                    else
                    {
                        ProjectTower.hud.Text.DrawText(strs[A_SELECT], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                        InputMgr.inputProfile[inputProfIdx].mouseEnable = false;

                        ProjectTower.hud.Text.DrawText(strs[X_DEL], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32 + 110 + 6, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                        ProjectTower.hud.Text.DrawText(strs[Y_FINISH], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32 + 110 * 2 + 12, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                    }
                    InputMgr.inputProfile[inputProfIdx].mouseEnable = prevEnable;
                }
                else
                {
                    ProjectTower.hud.Text.DrawText(strs[A_SELECT], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 200 * scale, p, 0);
                    ProjectTower.hud.Text.DrawText(strs[B_CANCEL], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40-32) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 200 * scale, p, 0);
                }
            }
            else
            {
                if (mode == MODE_ALPHABET)
                {
                    ProjectTower.hud.Text.DrawText(strs[X_DEL], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                    ProjectTower.hud.Text.DrawText(strs[A_SELECT], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32 + 110+6, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                    ProjectTower.hud.Text.DrawText(strs[Y_FINISH], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32 + 110 * 2 + 12, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 110 * scale, p, 0);
                }
                else
                {
                    ProjectTower.hud.Text.DrawText(strs[A_SELECT], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 200 * scale, p, 0);
                    ProjectTower.hud.Text.DrawText(strs[B_CANCEL], new Vector2(dRect.X, dRect.Bottom) + new Vector2(32, -40 - 32) * scale, new Color(1, 1, 1, alpha), 0.5f * scale, 0, 200 * scale, p, 0);
                }
            }
            // Index 0 is the message being edited and fades in as 1 - messageFrame; index 1 is the
            // pre-edit snapshot and fades out as messageFrame. At messageFrame 0.25 the new text
            // is drawn at 0.75 and the old at 0.25.
            for (int i = 0; i < frames; i++)
            {
                float frameAlpha = 1;
                if (messageFrame > 0)
                {
                    if (i == 0)
                    {
                        frameAlpha = (1f - messageFrame);
                    }
                    else // new one
                    {
                        frameAlpha = messageFrame;
                    }
                }

                // The inner text box is drawn once, during the first pass, under both layers.
                if (i == 0)
                {
                    ProjectTower.hud.InterfaceRender.DrawRect(new Rectangle((int)(dRect.X + 10 * scale), (int)(dRect.Y + 10 * scale), (int)(dRect.Width - 20 * scale), (int)(190 * scale)), 0.25f * alpha, 2);
                    InterfaceRender.DrawRect(new Rectangle((int)(dRect.X + 12 * scale), (int)(dRect.Y + 12 * scale), (int)(dRect.Width - 24 * scale), (int)(186 * scale)), 0.25f * alpha, 1);
                }
                // The title placeholder appears only for an empty message, faded with the same
                // layer alpha.
                if (message[i].messageCurrentWord == 0)
                    Text.DrawText(title, new Vector2(dRect.Center.X, dRect.Y + 105 * scale), new Color(1, 1, 1, frameAlpha * 0.5f), 0.55f * scale, 1);

                // Both frame variables are 1, so curMess is 1 for either layer.
                int curMess = i == oldMessageFrame ? curMessageFrame : oldMessageFrame;

                message[i].Draw(p, dRect, curMess, alpha, frameAlpha, scale);
            }

            DrawAlphabetAndDictionary(p, dRect, center, scale);
        }

        /// <summary>
        /// Draws the letter wheel and the word list for selLetter, and also hit-tests the mouse:
        /// hovering can change selLetter, rebuild wordMap, move selected, or set p.keyQueueAccept
        /// on a click. Hover only counts while curLev is 9.
        /// </summary>
        private void DrawAlphabetAndDictionary(Player p, Rectangle dRect, Vector2 center, float scale)
        {
            // Wheel elements fade out as the dictionary fades in; aa is 1 with the wheel fully
            // shown and 0 with the dictionary fully open.
            float aa = (1-dictionaryAlpha);
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, center, new Rectangle(1024, 0 , 320, 320), new Color(1, 1, 1, alpha * 0.5f * ((mode == MODE_ALPHABET ? 1f : 0.5f)) * aa), 0, new Vector2(160, 160), 0.8f * scale, 0, 1);
            // Pointer sprite 100 units out along the current angle, shown only while a direction
            // is given.
            if (mode == MODE_ALPHABET && gamePadAngle>-1)
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, center +
                    new Vector2((float)Math.Cos(gamePadAngle), (float)Math.Sin(gamePadAngle)) * 100 * scale,
                    new Rectangle(576, 128, 64, 64), new Color(1, 1, 1, 0.5f*aa), gamePadAngle, new Vector2(32, 32), 1f * scale, 0, 1);

            bool mouseOverWheel = false;
            float mouseWheelSize = 180;
            // The hover area is a 360×360 square around the centre; inside it the mouse position
            // sets the wheel angle the same way the thumbstick does.
            Rectangle wheelRect = new Rectangle((int)(center.X - mouseWheelSize * scale), (int)(center.Y - mouseWheelSize * scale), (int)(mouseWheelSize * 2 * scale), (int)(mouseWheelSize * 2 * scale));
            if (mode == MODE_ALPHABET && p.dialog.menuMgr.curLev == 9 && ProjectTower.hud.MouseMgr.IsMouseInRect(p, wheelRect))
            {
                gamePadVec = ProjectTower.hud.MouseMgr.mLoc - center;
                gamePadAngle = Trig.GetAngle(Vector2.Zero, gamePadVec);
                drawGamePadAngle = gamePadAngle;
                mouseOverWheel = true;
            }

            // Decorative rings of 32 ticks at radius 160 and 16 at radius 80; each ring turns by
            // 1/32 or 1/16 of the pointer angle and brightens while the mouse is over the wheel.
            for (int i = 0; i < 32; i++)
            {
                float a = (float)i / 32 * MathHelper.TwoPi;
                a += drawGamePadAngle / 32f;

                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, center +
                    new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * 160 * scale,
                    new Rectangle(576, 128, 64, 64), new Color(1, 1, 1, 0.1f * ((mode == MODE_ALPHABET ? 1f : 0.5f)) * (aa * 0.5f + 0.5f+(mouseOverWheel?0.25f:0))), a, new Vector2(32, 32), new Vector2(1f, 2f) * scale, 0, 1);
            }
            for (int i = 0; i < 16; i++)
            {
                float a = (float)i / 16 * MathHelper.TwoPi;
                a += drawGamePadAngle / 16f;

                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, center +
                    new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * 80 * scale,
                    new Rectangle(576, 128, 64, 64), new Color(1, 1, 1, 0.15f * ((mode == MODE_ALPHABET?2:1)) * (aa*0.5f+0.5f + (mouseOverWheel ? 0.25f : 0))), a, new Vector2(32, 32), new Vector2(2f, 0.85f) * scale, 0, 1);
            }


            for (int i=0;i<RuneMessage.letters.Length;i++)
            {
                // Letters are spread evenly round the ring and offset by alphabetRotate.
                float angle = (float)i / (float)RuneMessage.letters.Length * MathHelper.TwoPi+alphabetRotate;
                Vector2 dir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                // Highlight strength from the angular distance d to the pointer: values below -6
                // are wrapped by 2π to handle the seam at 0, then |d| × 5 maps to 1 - |d| × 5, or
                // 0 past 1. Letter angle 0 with the pointer at 6.2 gives -6.2, wrapped to about
                // 0.083, times 5 is 0.42, so alphaAdjust is 0.58; a gap of 0.2 radians or more
                // gives 0.
                float alphaAdjust = (angle - gamePadAngle);
                if (alphaAdjust < -6)
                    alphaAdjust += MathHelper.TwoPi;
                alphaAdjust = Math.Abs(alphaAdjust);
                alphaAdjust *= 5;
                if (alphaAdjust < 1)
                    alphaAdjust = 1 - alphaAdjust;
                else
                    alphaAdjust = 0;

                // A negative pointer angle, including the -1 no-direction value, turns all
                // highlights off.
                if (gamePadAngle < 0)
                    alphaAdjust = 0;

                Vector2 selPos = center + dir * 150 * scale;

                // The hit box is the letter's text width plus 24 units, 34 units high, centred on
                // the letter position.
                float stringWidth = (ProjectTower.hud.Text.GetStringSpace(RuneMessage.letters[i], 0.44f, p)+24) * scale;

                Rectangle sRect = new Rectangle((int)(selPos.X - 4*scale - stringWidth / 2f), (int)(selPos.Y - 16*scale), (int)stringWidth, (int)(34 * scale));

                if (mode == MODE_ALPHABET && p.dialog.menuMgr.curLev == 9)
                {
                    if (ProjectTower.hud.MouseMgr.IsMouseInRect(p, sRect))
                    {
                        // Hovering selects the letter at once and rebuilds wordMap, because the
                        // list further down in this same call reads it.
                        if (i != selLetter)
                        {
                            selLetter = i;
                            UpdateWordMap();
                        }
                        // A click only sets p.keyQueueAccept here; this method does not change the
                        // mode or the message.
                        if (ProjectTower.hud.MouseMgr.isClick)
                            p.keyQueueAccept = true;
                        if (selLetter == i)
                            ProjectTower.hud.InterfaceRender.DrawRect(sRect, (alpha * 0.5f+alphaAdjust)*aa, 1);
                    }
                    else
                    {
                        int inputProfIdx = ProjectTower.config.InputMgr.GetProfIdx(p);
                        InputProfile profile = ProjectTower.config.InputMgr.inputProfile[inputProfIdx];
                        // Keyboard-only input (keys on, mouse off) has no hover, so the current
                        // selection is boxed instead.
                        if (profile.keyMouseEnable && !profile.mouseEnable && selLetter == i)
                            ProjectTower.hud.InterfaceRender.DrawRect(sRect, (alpha * 0.5f + alphaAdjust)*aa, 1);
                    }
                }
                Text.DrawText(RuneMessage.letters[i], selPos + new Vector2(-8, 0), new Color(1, 1, 1, (alpha*0.5f+alphaAdjust)*aa), 0.55f * scale + alphaAdjust * 0.2f*scale, 1);
            }

            // Guards the index into RuneMessage.words before listing that letter's words.
            if (selLetter > -1 && selLetter < RuneMessage.words.Length)
            {
                for (int i = 0; i < wordMap.Count; i++)
                {

                    float eAlpha = mode == MODE_ALPHABET ? 0.5f : 1;

                    float rowX = 150 * scale;
                    // Horizontal shift of the list as the dictionary opens: 20 units right for up
                    // to 26 entries, 150 units left for more. This counts all entries of the
                    // letter, not the de-duplicated wordMap.
                    if (RuneMessage.words[selLetter].Length <= DICTIONARY_ROWS)
                        rowX = -20 * scale;
                    else if (RuneMessage.words[selLetter].Length <= DICTIONARY_ROWS * 2)
                        rowX = -20 * scale;

                    // Column spacing grows from 162.5 to 250 units as dictionaryAlpha goes from 0
                    // to 1, and rows are 29 units apart. Entry 15, with the dictionary fully open
                    // and at most 26 entries, lands at x = 400 + 20 + 250 = 670 and y = 232 + 58 =
                    // 290 from the panel corner.
                    Vector2 sPos = new Vector2(dRect.X + 400 * scale - dictionaryAlpha * rowX + ((i / DICTIONARY_ROWS) *250 * (0.65f + dictionaryAlpha * 0.35f)*scale), dRect.Y + 232 * scale + (((i % DICTIONARY_ROWS)) * 29) * scale);

                    // The rune spelling, 230 units to the right, appears only in the second half
                    // of the fade, with its alpha ramping from 0 at 0.5 to 1 at 1.
                    if (dictionaryAlpha > 0.5f)
                        Text.DrawRunes(RuneMessage.words[selLetter][wordMap[i]].englistText, sPos + new Vector2(230 , 0) * scale, new Color(1, 1, 1, alpha * eAlpha * ((dictionaryAlpha - 0.5f) * 2)), 0.4f * scale, 2);
                    Text.DrawText(RuneMessage.words[selLetter][wordMap[i]].firstWordLocText, sPos, new Color(1, 1, 1, 0.8f * alpha * eAlpha), 0.55f * scale, 0, 140 * scale);

                    if (dictionaryAlpha > 0.5f)
                    {
                        // In dictionary mode, hovering a row moves selected to that list index,
                        // and a click sets p.keyQueueAccept.
                        if (mode == MODE_DICTIONARY)
                        {
                            Rectangle editRect = new Rectangle((int)(sPos.X - 2 *scale), (int)(sPos.Y - 18*scale), (int)(237*scale), (int)(34*scale));
                            if (ProjectTower.hud.MouseMgr.IsMouseInRect(p, editRect))
                            {
                                selected = i;
                                if (ProjectTower.hud.MouseMgr.isClick)
                                    p.keyQueueAccept = true;
                            }
                            if (selected == i)
                                InterfaceRender.DrawRect(editRect, (alpha * ((dictionaryAlpha - 0.5f) * 2f)), 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the crossfade, eases the letter ring, then handles input for the current mode;
        /// every path ends by rebuilding wordMap if it was cleared and then calling the base
        /// update.
        /// </summary>
        public override void SelectedUpdate(Player p)
        {
            // messageFrame falls by 2 × frameTime per update and can end slightly below 0; every
            // check on it uses > 0.
            if (messageFrame > 0)
                messageFrame -= Game1.frameTime*2;
            float idealRotate= 0;
            ProjectTower.config.InputProfile profile = ProjectTower.config.InputMgr.inputProfile[ProjectTower.config.InputMgr.GetProfIdx(p)];
            // With keyboard-only input the ring turns so the selected letter sits at angle 0,
            // using idealRotate = -selLetter / letterCount × 2π; otherwise the ring eases back to
            // 0.
            if (profile.keyMouseEnable && !profile.mouseEnable)
            {
                idealRotate = -((float)selLetter/(float)RuneMessage.letters.Length * MathHelper.TwoPi);
            }

            // The difference is wrapped into [-π, π] so the ring turns the short way. With 24
            // letters and selLetter 6, idealRotate is -π/2, and alphabetRotate, kept in [0, 2π],
            // settles near 3π/2, which is the same angle.
            float bla = idealRotate - alphabetRotate;
            while (bla > MathHelper.Pi)
                bla -= MathHelper.TwoPi;
            while (bla < -MathHelper.Pi)
                bla += MathHelper.TwoPi;
            // Moves by realTime × 5 of the remaining difference each update, then normalises the
            // result.
            alphabetRotate += bla*Game1.realTime*5;
            while (alphabetRotate > MathHelper.TwoPi)
                alphabetRotate -= MathHelper.TwoPi;
            while (alphabetRotate < 0)
                alphabetRotate += MathHelper.TwoPi;

            switch (mode)
            {
                case MODE_ALPHABET:
                    // Leaving the dictionary fades it out at 6 × realTime per update, clamped at
                    // 0.
                    if (dictionaryAlpha > 0)
                    {
                        dictionaryAlpha -= Game1.realTime * 6;
                        if (dictionaryAlpha < 0)
                            dictionaryAlpha = 0;
                    }
                        bool mouseGamePadInput = false;
                        ProjectTower.config.InputProfile profile2 = ProjectTower.config.InputMgr.inputProfile[ProjectTower.config.InputMgr.GetProfIdx(p)];
                        if (profile2.keyMouseEnable && !profile2.mouseEnable)
                        {
                            mouseGamePadInput = true;
                            int prevSel = selLetter;
                            // Down and up step through the letters with wrap-around; up adds
                            // letterCount - 1 instead of subtracting 1, so the modulo never sees a
                            // negative value. With 20 letters, up from 0 gives 19.
                            if (p.keyDown)
                                selLetter = (selLetter + 1) % RuneMessage.letters.Length;
                            if (p.keyUp)
                                selLetter = (selLetter + (RuneMessage.letters.Length-1)) % RuneMessage.letters.Length;
                            if (prevSel != selLetter)
                            {
                                Sound.PlaySelect();
                                // Clearing wordMap defers the rebuild to the end of this update.
                                wordMap = null;
                            }
                        }

                    if (!mouseGamePadInput)
                    {
                        // Stick Y is negated to match screen coordinates, where Y grows downward.
                        gamePadVec = GamePad.GetState((PlayerIndex)p.gamepadIdx).ThumbSticks.Left * new Vector2(1, -1);
                        p.keyDownHoldFrame = 0;
                        p.keyUpHoldFrame = 0;
                        // The angle only counts when the stick is pushed past 0.9; otherwise -1
                        // marks no direction.
                        gamePadAngle = -1;
                        if (gamePadVec.Length() > 0.9f)
                        {
                            gamePadAngle = Trig.GetAngle(Vector2.Zero, gamePadVec);
                            drawGamePadAngle = gamePadAngle;
                        }

                        if (gamePadAngle > -1)
                        {
                            // Uses the same highlight formula as the draw code but without
                            // alphabetRotate. A letter is chosen when its strength exceeds 0.35,
                            // which means within 0.13 radians of the stick; if several qualify,
                            // the last one in the loop wins.
                            for (int i = 0; i < RuneMessage.letters.Length; i++)
                            {
                                float angle = (float)i / (float)RuneMessage.letters.Length * MathHelper.TwoPi;
                                float alphaAdjust = (angle - gamePadAngle);
                                if (alphaAdjust < -6)
                                    alphaAdjust += MathHelper.TwoPi;
                                alphaAdjust = Math.Abs(alphaAdjust);
                                alphaAdjust *= 5;
                                if (alphaAdjust < 1)
                                    alphaAdjust = 1 - alphaAdjust;
                                else
                                    alphaAdjust = 0;

                                if (alphaAdjust > 0.35f)
                                {
                                    if (i != selLetter)
                                    {
                                        Sound.PlaySelect();
                                        wordMap = null;
                                    }
                                    selLetter = i;
                                }
                            }
                        }
                    }
                    if (p.keyAccept)
                    {
                        // The dictionary opens only below six words, which caps the message at
                        // six: at five words it still opens, and the sixth word lands in slot 5.
                        // The confirm sound plays either way.
                        if (message[0].messageCurrentWord < 6)
                        {
                            mode = MODE_DICTIONARY;
                            selected = 0;
                        }
                        ProjectTower.audio.Sound.PlayConfirm();
                    }
                    if (p.keyXInfo)
                    {
                        // Delete snapshots the current message into message[1] first so the
                        // removal can crossfade; with no words, only the cancel sound plays.
                        if (message[0].messageCurrentWord > 0)
                        {
                            message[1].CopyFrom(message[0]);
                            message[0].messageCurrentWord--;
                            messageFrame = 1;
                        }
                        Sound.PlayCancel();
                    }
                    if (p.keyYToggle)
                    {
                        ProjectTower.audio.Sound.PlayConfirm();
                        
                        // pw is the index of the last word, and the punctuation check runs only
                        // when pw > 0, so a message of zero or one word always goes to level 21
                        // with grammaticallyCorrect false.
                        bool gc = false;
                        int pw = message[0].messageCurrentWord - 1;
                        if (pw > 0)
                        {
                            char c = RuneMessage.words[message[0].messageLetter[pw]][message[0].messageWord[pw]].locText[0];
                            if (c == '?' || c == '.' || c == '!')
                                gc = true;
                        }
                        if (gc)
                        {
                            grammaticallyCorrect = true;
                            p.dialog.menuMgr.DoLevelTrans(10);
                        }
                        else
                        {
                            grammaticallyCorrect = false;
                            p.dialog.menuMgr.DoLevelTrans(21);
                        }
                    }
                    if (p.keyBCancel)
                    {
                        // Cancel moves to menu level 11 and leaves the message unchanged.
                        p.dialog.menuMgr.DoLevelTrans(11);
                        Sound.PlayCancel();
                    }
                    break;
                case MODE_DICTIONARY:
                    if (wordMap == null)
                        UpdateWordMap();

                    // The dictionary fades in at 6 × realTime per update, clamped at 1.
                    if (dictionaryAlpha < 1)
                    {
                        dictionaryAlpha += Game1.realTime * 6;
                        if (dictionaryAlpha > 1)
                            dictionaryAlpha = 1;
                    }


                    // Left and right jump a whole column of 13, and only when the target index
                    // exists; the select sound plays even when nothing moves.
                    if (p.keyLeft)
                    {
                        if (selected >= DICTIONARY_ROWS)
                            selected -= DICTIONARY_ROWS;
                        Sound.PlaySelect();
                    }
                    if (p.keyRight)
                    {
                        if (selected + DICTIONARY_ROWS < wordMap.Count)
                            selected += DICTIONARY_ROWS;
                        Sound.PlaySelect();
                    }

                    // Up and down stay inside the current column. From selected 13 (top of column
                    // 1), up gives 12, whose row is 12, so it is put back to 13; down from 25
                    // (bottom of column 1) gives 26, row 0, and is put back to 25.
                    if (p.keyUp)
                    {
                        if (selected > 0)
                        {
                            selected--;
                            if ((selected%DICTIONARY_ROWS) == DICTIONARY_ROWS-1)
                                selected++;
                        }
                        Sound.PlaySelect();
                    }
                    if (p.keyDown)
                    {
                        if (selected < wordMap.Count - 1)
                        {
                            selected++;
                            if ((selected % DICTIONARY_ROWS) == 0)
                                selected--;
                        }
                        Sound.PlaySelect();
                    }
                    if (p.keyBCancel)
                    {
                        mode = MODE_ALPHABET;
                        Sound.PlayCancel();
                    }
                    // Appending snapshots the message, then writes wordMap[selected] (the entry's
                    // index within words[selLetter]) and selLetter into the next free slot,
                    // advances the word count, starts the crossfade and returns to the wheel.
                    if (p.keyAccept)
                    {
                        Sound.PlayAccept();
                        mode = MODE_ALPHABET;
                        message[1].CopyFrom(message[0]);
                        message[0].messageWord[message[0].messageCurrentWord] = wordMap[selected];
                        message[0].messageLetter[message[0].messageCurrentWord] = selLetter;
                        message[0].messageCurrentWord++;
                        messageFrame = 1;
                    }
                    break;
            }
            // Rebuilds a list cleared by a letter change during this update before the next draw
            // reads it.
            if (wordMap == null)
                UpdateWordMap();
            base.SelectedUpdate(p);
        }

        /// <summary>
        /// Builds plain text from message[0], joining words with single spaces. The first word, and
        /// any word after one whose localized text starts with '?', '.' or '!', uses
        /// firstWordEnglistText; every other word uses englistText. For three words where the
        /// second starts with '!', words 1 and 3 use the first-word form.
        /// </summary>
        internal string GetMessageString()
        {
            string ret = "";
            for (int i = 0; i < message[0].messageCurrentWord; i++)
            {
                bool upperCase = i == 0;
                if (i > 0)
                {
                    // Checks the previous word's localized text with the same punctuation rule
                    // that SelectedUpdate applies when the message is finished.
                    char c = RuneMessage.words[message[0].messageLetter[i-1]][message[0].messageWord[i-1]].locText[0];
                    if (c == '?' || c == '.' || c == '!')
                        upperCase = true;
                }
                var word = upperCase ? RuneMessage.words[message[0].messageLetter[i]][message[0].messageWord[i]].firstWordEnglistText : RuneMessage.words[message[0].messageLetter[i]][message[0].messageWord[i]].englistText;
                if (i > 0)
                    ret += ' ';
                ret += word;
            }
            return ret;
        }
    }
}
