/*
 * Owns a fixed pool of eight CharSequence slots, shared by the recording of live characters and
 * the playback of downloaded sequences. It also holds four lazily created 256x256 render targets
 * and the chardraw effect. UpdatePlayerCharacterSequence starts recording, SetDying serializes on
 * death, and AddSequence starts a playback. Each frame, Update advances every active slot, then
 * Prepare renders up to four playing slots into targets and Draw composites them. Prepare and Draw
 * walk the slots in the same order, so the n-th playing slot uses target n in both, as long as no
 * phase changes between the two calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.character.draw;
using ProjectTower.steam;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectTower.gameservices.charSequence
{
    public class CharSequenceMgr
    {
        public static CharSequence[] charSequence;
        public static RenderTarget2D[] charTarg;
        public const int TOTAL_CHAR_SEQUENCES = 8;
        public const int TOTAL_RENDER_TARGS = 4;
        public static Effect charDrawEffect;
        /// <summary>
        /// Positions that have already been given a playback; AddSequence ignores a repeat. Clear
        /// leaves this list intact.
        /// </summary>
        public static List<Vector2> seenSequences;

        public static void Init(GraphicsDevice dev, ContentManager Content)
        {
            charDrawEffect = Content.Load<Effect>("fx/chardraw");
            charSequence = new CharSequence[TOTAL_CHAR_SEQUENCES];
            for (int i=0;i<TOTAL_CHAR_SEQUENCES;i++)
            {
                charSequence[i] = new CharSequence(i);
            }
            charTarg = new RenderTarget2D[TOTAL_RENDER_TARGS];
            seenSequences = new List<Vector2>();
        }

        /// <summary>
        /// Unbinds every slot (-1) and turns it off. A new CharSequence starts with charRecordIdx
        /// 0, so GetCharacterSequence finds free slots only after this has run.
        /// </summary>
        public static void Clear()
        {
            for (int i = 0; i < TOTAL_CHAR_SEQUENCES; i++)
            {
                charSequence[i].charRecordIdx = -1;
                charSequence[i].phase = CharSequence.PHASE_OFF;
            }
        }

        public static void Update()
        {
            for (int i = 0; i < charSequence.Length; i++)
                if (charSequence[i].phase != CharSequence.PHASE_OFF)
                    charSequence[i].Update();
        }

        public static void Prepare(GraphicsDevice dev)
        {
            int charTargIdx = 0;
            for (int i=0;i<charSequence.Length;i++)
            {
                if (charSequence[i].phase == CharSequence.PHASE_PLAYING)
                {
                    // Targets are created on first need and then reused.
                    if (charTarg[charTargIdx] == null)
                    {
                        charTarg[charTargIdx] = new RenderTarget2D(dev, 256, 256);
                    }
                    charSequence[i].Prepare(charTarg[charTargIdx], dev);
                    charTargIdx++;
                    if (charTargIdx >= TOTAL_RENDER_TARGS)
                        break;
                }
            }
        }

        public static void Draw()
        {
            int charTargIdx = 0;
            for (int i = 0; i < charSequence.Length; i++)
            {
                if (charSequence[i].phase == CharSequence.PHASE_PLAYING)
                {
                    charSequence[i].Draw(charTarg[charTargIdx], charDrawEffect);
                    charTargIdx++;
                    if (charTargIdx >= TOTAL_RENDER_TARGS)
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the slot already bound to c.ID. Otherwise it binds and returns the first unbound
        /// slot, or returns -1 when all eight are bound. A bound slot stays bound until Clear.
        /// </summary>
        private static int GetCharacterSequence(Character c)
        {
            int charSequenceIdx = -1;
            for (int i = 0; i < TOTAL_CHAR_SEQUENCES; i++)
            {
                if (charSequence[i].charRecordIdx == c.ID)
                {
                    return i;
                }
            }
            if (charSequenceIdx == -1)
                for (int i = 0; i < TOTAL_CHAR_SEQUENCES; i++)
                {
                    if (charSequence[i].charRecordIdx == -1)
                    {
                        charSequence[i].charRecordIdx = c.ID;
                        return i;
                    }
                }
            return -1;
        }

        internal static void UpdatePlayerCharacterSequence(Character c)
        {
            int idx = GetCharacterSequence(c);
            // Recording starts only from PHASE_OFF, so a slot that is already playing or waiting
            // is left alone.
            if (idx != -1)
                if (charSequence[idx].phase == CharSequence.PHASE_OFF)
                {
                    charSequence[idx].phase = CharSequence.PHASE_BACKGROUND_RECORDING;
                }
        }

        internal static void SetDying(Character c)
        {
            // Deaths on layers 6 or 7 are not sent.
            int charLayer = CharCols.GetLayer(c.loc);
            bool addChar = true;
            if (charLayer == 6 || charLayer == 7)
                addChar = false;
            if (addChar)
            {
                int idx = GetCharacterSequence(c);
                if (idx > -1)
                {
                    int phase = charSequence[idx].phase;
                    // Only a slot that is recording (phase 4, PHASE_BACKGROUND_RECORDING) is
                    // serialized. The phase change sends it to PHASE_AWAITING_SEND for one update.
                    if (phase == 4)
                    {
                        charSequence[idx].phase = CharSequence.PHASE_AWAITING_SEND;
                        charSequence[idx].Serialize();
                    }
                }
            }
        }

        /// <summary>
        /// Repeated locations and layer 2 are skipped. Otherwise the first slot in PHASE_OFF is
        /// used, even one still bound to a recorded character, and nothing happens when no slot is
        /// off.
        /// </summary>
        internal static void AddSequence(string author, Vector2 loc, string equipment, string sequence)
        {
            if (seenSequences.Contains(loc))
                return;
            if (CharCols.GetLayer(loc) == 2)
                return;
            for (int i=0;i<TOTAL_CHAR_SEQUENCES;i++)
                if (charSequence[i].phase == CharSequence.PHASE_OFF)
                {
                    charSequence[i].Init(author, loc, equipment, sequence);
                    seenSequences.Add(loc);
                    return;
                }
        }

        internal static void AddSequence(string author, Vector2 loc)
        {
            // A prop character is set from the buffer's stored position and equipment before the
            // duplicate and layer checks. It is therefore placed even when no playback starts.
            string equipmentString = SteamDataConversion.IntArrayToString(SteamServiceMgr.sequenceBuffer, 2, 8);
            PropCharMgr.SetPropChar(author, new Vector2(SteamServiceMgr.sequenceBuffer[0], SteamServiceMgr.sequenceBuffer[1]), equipmentString);

            if (seenSequences.Contains(loc))
                return;
            if (CharCols.GetLayer(loc) == 2)
                return;
            for (int i = 0; i < TOTAL_CHAR_SEQUENCES; i++)
                if (charSequence[i].phase == CharSequence.PHASE_OFF)
                {
                    charSequence[i].Init(author, loc);
                    seenSequences.Add(loc);
                    return;
                }
        }

        /// <summary>
        /// Returns true while fewer than TOTAL_RENDER_TARGS slots are playing, which keeps Prepare
        /// and Draw from running out of targets.
        /// </summary>
        internal static bool GetAvailableRenderer()
        {
            int refs = 0;
            for (int i=0;i<TOTAL_CHAR_SEQUENCES;i++)
                if (charSequence[i].phase == CharSequence.PHASE_PLAYING)
                    refs++;
            if (refs >= TOTAL_RENDER_TARGS)
                return false;
            return true;
        }
    }
}
