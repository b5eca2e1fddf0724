/*
 * Records a character's recent movement as a rolling history of snapshots, packs four windows of
 * it into the shared Steam sequence buffer, and plays such a buffer back as a faded figure. While
 * recording, Update snapshots the live character into step 0 every 0.05 s and pushes older steps
 * toward index 89. Serialize turns the windows into text and then ints in
 * SteamServiceMgr.sequenceBuffer. Init reads that same buffer through Deserialize, places a
 * smashable prop on the first step that stands on solid ground, and waits in PHASE_AWAITING_PLAY.
 * During playback Update walks the steps every 0.25 s, Prepare renders the puppet character into a
 * render target, and Draw composites that target into the scene.
 */
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.debug;
using ProjectTower.steam;
namespace ProjectTower.gameservices.charSequence
{
    using Microsoft.Xna.Framework.Graphics;
    using ProjectTower.character;
    using ProjectTower.character.def;
    using ProjectTower.character.draw;
    using ProjectTower.particles;
    using ProjectTower.player;
    using ProjectTower.smash;
    using System;

    public class CharSequence
    {
        public const int MSG_AUTHOR = 0;
        public const int MSG_EQUIPMENT = 1;
        public const int MSG_SEQUENCE = 2;
        public const int MSG_X = 3;
        public const int MSG_Y = 4;
        public const int MSG_TIME = 5;
        /// <summary>
        /// History of snapshots. While recording, index 0 is the newest and each 0.05 s tick moves
        /// every entry one index older, so index 89 is about 4.45 s old. After Deserialize the
        /// order is reversed and playback runs forward from index 0.
        /// </summary>
        public SequenceStep[] sequenceStep;
        /// <summary>
        /// Sum of the four window sizes in STEP_RANGE_MIN/MAX: 4 + 5 + 5 + 4 = 18.
        /// </summary>
        public const int TOTAL_SERIALIZED_STEPS = 18;
        public const int TOTAL_STEPS = 90;
        /// <summary>
        /// The literals 0.05 and 0.25 used in Update and Draw equal 1 / FRAME_RATE and 1 /
        /// PLAYBACK_RATE, so playback is five times slower than recording.
        /// </summary>
        private const float FRAME_RATE = 20f;
        private const float PLAYBACK_RATE = 4f;
        /// <summary>
        /// Four half-open windows [min, max) of step indices that are serialized and played: 0-3,
        /// 30-34, 70-74 and 80-83. Both arrays must stay the same length and ascending, because
        /// Update jumps from each max to the next window's min.
        /// </summary>
        private readonly int[] STEP_RANGE_MIN = new int[] { 0, 30, 70, 80 };
        private readonly int[] STEP_RANGE_MAX = new int[] { 4, 35, 75, 84 };
        private const int STEP_PAIRS = 4;
        public const int PHASE_OFF = 0;
        public const int PHASE_RECORDING = 1;
        public const int PHASE_AWAITING_SEND = 2;
        public const int PHASE_PLAYING = 3;
        public const int PHASE_BACKGROUND_RECORDING = 4;
        public const int PHASE_AWAITING_PLAY = 5;
        /// <summary>
        /// Holds one of the PHASE_ constants. The manager calls Update only while this is not
        /// PHASE_OFF.
        /// </summary>
        public int phase;
        /// <summary>
        /// Seconds built up toward the next recording tick or playback step. The remainder is kept
        /// rather than reset, so timing does not drift.
        /// </summary>
        public float frame;
        /// <summary>
        /// Playback index into sequenceStep. Update keeps it inside a window by jumping over the
        /// gaps between windows.
        /// </summary>
        public int step;
        public const int EQUIP_LEN = 8;
        /// <summary>
        /// Layout of the shared int buffer: [0] and [1] hold a position, [2..9] hold the EQUIP_LEN
        /// equipment ints, and [10..50] hold the SEQUENCE_LEN sequence ints, for 2 + 8 + 41 = 51 in
        /// total.
        /// </summary>
        public const int SEQUENCE_LEN = 41;
        private Character character;
        /// <summary>
        /// Index into CharMgr.character of the character being recorded. The manager uses -1 to
        /// mark the slot as unbound.
        /// </summary>
        public int charRecordIdx;
        private string sequenceString;
        private string equipmentString;
        /// <summary>
        /// Index of the smashable placed by Init, or -1. PHASE_AWAITING_PLAY starts playback only
        /// once this is -1.
        /// </summary>
        public int smashIdx;

        /// <summary>
        /// Slot index in CharSequenceMgr.charSequence. Init stores it on the placed smashable as
        /// seqIdx.
        /// </summary>
        public int ID;

        public CharSequence(int ID)
        {
            this.ID = ID;
            sequenceStep = new SequenceStep[TOTAL_STEPS];
            // Puppet used only for playback, not the recorded character. Update drives its loc,
            // face and anim from the steps, and Prepare draws it.
            character = new Character(0);
            character.Init("hero", default, 0, -1, 0);
        }

        public void Serialize()
        {
            // For a player-controlled character, propCreed is set from the player's creed levels
            // before the equipment is serialized.
            if (CharMgr.character[charRecordIdx].playerIdx > -1)
            {
                Player player = CharMgr.character[charRecordIdx].GetPlayer();
                if (player != null)
                {
                    // Each index with a positive level overwrites propCreed, so the highest such
                    // index in 0-9 wins. With no positive level, propCreed is left as it was.
                    for (int i = 0; i < 10; i++)
                    {
                        if (player.creedLevel[i] > 0)
                        {
                            CharMgr.character[charRecordIdx].equipment.propCreed = i;
                        }
                    }
                }
            }
            // Each step's text is prepended, so the string lists steps in reverse of visit order:
            // 83, 82, 81, 80, 74 ... 70, 34 ... 30, 3 ... 0. Deserialize reads the records in
            // visit order, so step 0 receives old step 83 and step 83 receives old step 0. Because
            // the windows are mirror sized (4, 5, 5, 4), each window maps onto another window and
            // the oldest recorded moment plays first.
            sequenceString = "";
            for (int k = 0; k < STEP_PAIRS; k++)
            {
                for (int j = STEP_RANGE_MIN[k]; j < STEP_RANGE_MAX[k]; j++)
                {
                    sequenceString = sequenceStep[j].DataToString() + sequenceString;
                }
            }
            equipmentString = CharMgr.character[charRecordIdx].equipment.SerializeToString();
            if (SteamServiceMgr.sequenceBuffer == null)
            {
                // Created on first use, with room for the 51 ints laid out as described at
                // EQUIP_LEN/SEQUENCE_LEN.
                SteamServiceMgr.sequenceBuffer = new int[51];
            }
            // The position stored up front is that of step 89, the oldest snapshot in the history.
            // It is not taken from any of the serialized windows.
            SteamServiceMgr.sequenceBuffer[0] = (int)sequenceStep[89].loc.X;
            SteamServiceMgr.sequenceBuffer[1] = (int)sequenceStep[89].loc.Y;
            SteamDataConversion.StringToIntArray(equipmentString, SteamServiceMgr.sequenceBuffer, 2, EQUIP_LEN);
            SteamDataConversion.StringToIntArray(sequenceString, SteamServiceMgr.sequenceBuffer, 10, SEQUENCE_LEN);
        }

        public void Update()
        {
            int prevStep;
            float prevFrame;
            switch (phase)
            {
                case PHASE_BACKGROUND_RECORDING:
                    // Each call takes at most one snapshot. If more than 0.05 s has built up, the
                    // excess stays in frame and counts toward later calls.
                    frame += Game1.frameTime;
                    if (frame > 0.05f)
                    {
                        // The shift runs from the end so that no entry is overwritten before it is
                        // copied. The entry at index 89 is dropped.
                        for (int j = sequenceStep.Length - 1; j > 0; j--)
                        {
                            sequenceStep[j].CopyFrom(sequenceStep[j - 1]);
                        }
                        sequenceStep[0].Snap(CharMgr.character[charRecordIdx]);
                        frame -= 0.05f;
                    }
                    // Debug shortcut: pressing jump serializes the live history and immediately
                    // plays it back through the same buffer.
                    if (DebugMgr.jumpSeqMode && CharMgr.character[charRecordIdx].keys.keyJump)
                    {
                        Serialize();
                        phase = PHASE_PLAYING;
                        step = 0;
                        Deserialize();
                        frame = 0f;
                        SteamServiceMgr.GetLeaderboard("SEQ_" + SteamServiceMgr.GetLeaderboardAreaName(), 1);
                        return;
                    }
                    break;

                // Reached after SetDying has serialized the history. One update later the slot
                // turns off and, for a player character, a leaderboard request is made.
                case PHASE_AWAITING_SEND:
                    phase = PHASE_OFF;
                    if (CharMgr.character[charRecordIdx].playerIdx > -1)
                    {
                        SteamServiceMgr.GetLeaderboard("SEQ_" + SteamServiceMgr.GetLeaderboardAreaName(), 1);
                    }
                    frame = 0f;
                    return;

                // Waits until the smashable from Init is cleared (smashIdx back to -1) and fewer
                // than four sequences are playing, since there are only four render targets.
                case PHASE_AWAITING_PLAY:
                    if (smashIdx == -1 && CharSequenceMgr.GetAvailableRenderer())
                    {
                        phase = PHASE_PLAYING;
                        step = 0;
                        frame = 0f;
                        return;
                    }
                    break;

                case PHASE_PLAYING:
                    {
                        prevStep = step;
                        prevFrame = frame;
                        // A step lasts 0.25 s of game time while each recorded step covered 0.05
                        // s, so motion plays at one fifth speed.
                        frame += Game1.frameTime;
                        if (frame > 0.25f)
                        {
                            step++;
                            frame -= 0.25f;
                        }
                        // Skips the gaps between windows: reaching 4 jumps to 30, 35 jumps to 70,
                        // and 75 jumps to 80. The last window has no successor, so reaching 84
                        // falls through to the end check below.
                        int window = 0;
                        while (window < STEP_RANGE_MAX.Length)
                        {
                            if (STEP_RANGE_MAX[window] == step && window != STEP_RANGE_MAX.Length - 1)
                            {
                                step = STEP_RANGE_MIN[window + 1];
                            }
                            window++;
                        }
                        // Leaving the last window (step 84) ends playback.
                        if (step >= STEP_RANGE_MAX[3])
                        {
                            phase = PHASE_OFF;
                            return;
                        }
                        if (step >= TOTAL_STEPS - 1)
                        {
                            step = TOTAL_STEPS - 2;
                            phase = PHASE_OFF;
                        }
                        // nextStep is the step to interpolate toward. At the last step of a window
                        // it stays on the same step, so nothing is blended across the gap between
                        // windows.
                        int nextStep = step + 1;
                        for (int k = 0; k < STEP_RANGE_MAX.Length; k++)
                        {
                            if (STEP_RANGE_MAX[k] == nextStep)
                            {
                                nextStep--;
                            }
                        }
                        // Fraction of the current step that has elapsed, from 0 to 1. For example,
                        // frame 0.1 gives t = 0.4, which puts loc 40% of the way toward nextStep's
                        // position.
                        float t = frame / 0.25f;
                        character.loc = sequenceStep[step].loc + ((sequenceStep[nextStep].loc - sequenceStep[step].loc) * t);
                        character.anim.UpdateEyesAndMouth(Game1.frameTime);
                        if (character.draw.charCloth != null)
                        {
                            character.draw.updateCape = true;
                            for (int clothIdx = 0; clothIdx < character.draw.charCloth.Length; clothIdx++)
                            {
                                // A step with state 0 lets the cloth rest on the character's
                                // current Y. Any other state uses 0 as groundY.
                                if (sequenceStep[step].state == 0)
                                {
                                    character.draw.charCloth[clothIdx].groundY = character.loc.Y;
                                }
                                else
                                {
                                    character.draw.charCloth[clothIdx].groundY = 0f;
                                }
                                character.draw.charCloth[clothIdx].Update();
                            }
                        }
                        // Facing and animation change only when the step index advances. An
                        // animation restarts from key 0 only when the new step names a different
                        // one.
                        if (step != prevStep)
                        {
                            character.face = sequenceStep[step].face;
                            if (sequenceStep[step].anim != character.anim.anim)
                            {
                                // An animation index outside the puppet's character definition
                                // ends playback instead of indexing past the array.
                                if (sequenceStep[step].anim < 0 || sequenceStep[step].anim >= CharDefMgr.charDefList[MonsterCatalog.catalog[character.monsterIdx].defIdx].animation.Length)
                                {
                                    Console.WriteLine("Sequence animation out of range");
                                    phase = PHASE_OFF;
                                    return;
                                }
                                character.anim.anim = sequenceStep[step].anim;
                                character.anim.animName = CharDefMgr.charDefList[MonsterCatalog.catalog[character.monsterIdx].defIdx].animation[character.anim.anim]?.name;
                                character.anim.key = 0;
                                character.anim.frame = 0f;
                            }
                        }
                        // Emits one subtractive and one additive particle each time frame crosses
                        // a 1/30 s boundary. It also emits them when frame wraps at a step change.
                        if ((int)(prevFrame * 30f) != (int)(frame * 30f))
                        {
                            ParticleManager.AddSubtractiveParticle(15, character.loc + Rand.GetRandomVec2(-30f, 30f, -80f, -10f), Rand.GetRandomVec2(-50f, 50f, -200f, 0f), Rand.GetRandomFloat(0.125f, 0.25f));
                            ParticleManager.AddAdditiveParticle(38, character.loc + Rand.GetRandomVec2(-30f, 30f, -80f, -10f), Rand.GetRandomVec2(-50f, 50f, -200f, 0f), Rand.GetRandomFloat(0.125f, 1f));
                        }
                        try
                        {
                            // The animation runs at 0.2 of game time to match the
                            // five-times-slower step rate. Any exception it throws is discarded,
                            // so playback continues.
                            character.anim.Update(Game1.frameTime * 0.2f, true);
                        }
                        catch
                        {
                        }
                        if (frame >= 4.5f)
                        {
                            phase = PHASE_OFF;
                        }
                        break;
                    }

                default:
                    return;
            }
        }

        public void Deserialize()
        {
            if (SteamServiceMgr.sequenceBuffer != null)
            {
                equipmentString = SteamDataConversion.IntArrayToString(SteamServiceMgr.sequenceBuffer, 2, EQUIP_LEN);
                sequenceString = SteamDataConversion.IntArrayToString(SteamServiceMgr.sequenceBuffer, 10, SEQUENCE_LEN);
                int recordIdx = 0;
                for (int j = 0; j < STEP_PAIRS; j++)
                {
                    for (int i = STEP_RANGE_MIN[j]; i < STEP_RANGE_MAX[j]; i++)
                    {
                        sequenceStep[i].StringToData(sequenceString, recordIdx);
                        recordIdx++;
                    }
                }
                character.equipment.InitFromString(equipmentString);
            }
        }

        public void Draw(RenderTarget2D rTarg, Effect charDrawEffect)
        {
            if (DebugMgr.vidMode != 0)
            {
                return;
            }
            if (rTarg == null)
            {
                return;
            }
            bool upsideDown = false;
            if (step < sequenceStep.Length)
            {
                upsideDown = sequenceStep[step].upsideDown;
            }
            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(character.loc);
            float depth = MapEdit.ScrollManager.cannedDepth[0];
            float alpha = 1f;
            // Fades in over the first step of each window and out over the last. At step 30 with
            // frame 0.1, alpha is 0.4; at step 34 with frame 0.1, alpha is 0.6. Each jump between
            // windows therefore happens while the figure is fully transparent.
            for (int j = 0; j < STEP_RANGE_MIN.Length; j++)
            {
                if (step == STEP_RANGE_MIN[j])
                {
                    alpha = frame / 0.25f;
                }
            }
            for (int k = 0; k < STEP_RANGE_MAX.Length; k++)
            {
                if (step == STEP_RANGE_MAX[k] - 1)
                {
                    alpha = 1f - (frame / 0.25f);
                }
            }
            // The same alpha goes to the effect's a parameter and to the sprite tint.
            charDrawEffect.Parameters["a"].SetValue(alpha);
            // The current sprite batch is ended so the target can be drawn with charDrawEffect. A
            // plain alpha batch is then begun again for whatever draws next.
            SpriteTools.End();
            SpriteTools.BeginAlpha(charDrawEffect);
            // Prepare draws the character's feet at (128, 192) inside the 256x256 target, so that
            // point is used as the origin. When the sprite is flipped vertically, that point
            // becomes y 256 - 192 = 64, which keeps the feet on screenLoc.
            SpriteTools.sprite.Draw(rTarg,
                                    screenLoc,
                                    new Rectangle(0, 0, rTarg.Width, rTarg.Height),
                                    new Color(1f, 1f, 1f, alpha),
                                    0f,
                                    new Vector2(128f, upsideDown ? 64f : 192f),
                                    depth,
                                    upsideDown ? SpriteEffects.FlipVertically : SpriteEffects.None,
                                    1f);
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        public void Write()
        {
            string text = "";
            for (int i = 0; i < sequenceStep.Length; i++)
            {
                text += sequenceStep[i].DataToString();
            }
        }

        internal void Prepare(RenderTarget2D renderTarget2D, GraphicsDevice dev)
        {
            // Robe and cape vertex drawing are projected for the target's size before anything is
            // drawn into it.
            CharRobeVertexBufferDraw.SetProjection(new Vector2(renderTarget2D.Width, renderTarget2D.Height));
            CharCapeVertexBufferDraw.SetProjection(new Vector2(renderTarget2D.Width, renderTarget2D.Height));
            dev.SetRenderTarget(renderTarget2D);
            // Cleared to transparent so that only the character shows when Draw composites the
            // target.
            dev.Clear(new Color(0f, 0f, 0f, 0f));
            SpriteTools.BeginAlpha();
            if (frame > 0f)
            {
                xCharEdit.Character.CharDef charDef = CharDefMgr.charDefList[MonsterCatalog.catalog[character.monsterIdx].defIdx];
                float scale = 1f;
                Vector2 loc = new Vector2(128f, 192f);
                int frameRef = 0;
                xCharEdit.Character.Animation animationFrame = charDef.animation[character.anim.anim];
                // A missing animation falls back to animation 0. If that is missing too, the batch
                // is closed and the target stays blank.
                if (animationFrame == null)
                {
                    character.anim.anim = 0;
                    character.anim.key = 0;
                    animationFrame = charDef.animation[0];
                    if (animationFrame == null)
                    {
                        SpriteTools.End();
                        return;
                    }
                }
                else if (character.anim.key >= animationFrame.keyFrame.Length)
                {
                    character.anim.key = animationFrame.keyFrame.Length - 1;
                }
                // The second clamp covers a negative key.
                if (character.anim.key < 0 || character.anim.key >= animationFrame.keyFrame.Length)
                {
                    character.anim.key = 0;
                }
                // Lerp keys also pass the next key's frame, wrapping to key 0 after the last key,
                // so the drawer can blend between the two frames. Other keys draw a single frame.
                if (animationFrame.keyFrame[character.anim.key].lerp)
                {
                    frameRef = animationFrame.keyFrame[character.anim.key].frameRef;
                    if (frameRef < 0)
                    {
                        frameRef = 0;
                    }
                    int nextKey = character.anim.key + 1;
                    if (nextKey >= animationFrame.keyFrame.Length)
                    {
                        nextKey = 0;
                    }
                    character.draw.Draw(charDef,
                                        loc,
                                        1 - character.face,
                                        scale,
                                        frameRef,
                                        animationFrame.keyFrame[nextKey].frameRef, false, -1, false, false, false);
                }
                else
                {
                    frameRef = animationFrame.keyFrame[character.anim.key].frameRef;
                    if (frameRef < 0)
                    {
                        frameRef = 0;
                    }
                    character.draw.Draw(charDef, loc, 1 - character.face, scale, frameRef, -1, false, -1, false, false, false);
                }
            }
            SpriteTools.End();
        }

        internal void Init(string author, Vector2 loc, string equipment, string sequence)
        {
        }

        internal void Init(string author, Vector2 loc)
        {
            // Reset first, so the AWAITING_PLAY gate passes if no smashable is created.
            smashIdx = -1;
            // Reads whatever the shared Steam buffer currently holds, so the buffer must be filled
            // before this call.
            Deserialize();
            phase = PHASE_AWAITING_PLAY;
            bool placed = false;
            // Scans steps in index order for the first one standing on solid collision 4 units
            // below. Steps on layers 2, 6 or 7, sampled 4 units above, are skipped, as are
            // collision ids 90-97.
            for (int i = 0; i < sequenceStep.Length; i++)
            {
                int layer = CharCols.GetLayer(sequenceStep[i].loc + new Vector2(0f, -4f));
                bool layerAllowed = true;
                if (layer == 2 || layer == 6 || layer == 7)
                {
                    layerAllowed = false;
                }
                if (layerAllowed && CharCols.TestCol(sequenceStep[i].loc + new Vector2(0f, 4f), true))
                {
                    int col = CharCols.GetCol(sequenceStep[i].loc + new Vector2(0f, 4f));
                    if (col < 90 || col > 97)
                    {
                        int propId = 8;
                        // The prop type follows the recorded equipment's propCreed; for example,
                        // creed 3 gives prop 10. Creeds without a case use 8.
                        switch (character.equipment.propCreed)
                        {
                            case 1: propId = 12; break;
                            case 2: propId = 11; break;
                            case 3: propId = 10; break;
                            case 4: propId = 9; break;
                            case 5: propId = 22; break;
                            case 8: propId = 13; break;
                        }
                        smashIdx = SmashMgr.AddSmashable(sequenceStep[i].loc + new Vector2(0f, 4f), propId);
                        // The smashable starts invisible and records which sequence slot it
                        // belongs to.
                        if (smashIdx > -1)
                        {
                            SmashMgr.smashable[smashIdx].seqIdx = ID;
                            SmashMgr.smashable[smashIdx].drawAlpha = 0f;
                        }
                        // The search stops at the first suitable step even if AddSmashable
                        // returned -1. In that case playback can start without a smashable.
                        placed = true;
                        break;
                    }
                }
                if (placed)
                {
                    break;
                }
            }
            // With no suitable step, the sequence is dropped.
            if (!placed)
            {
                phase = PHASE_OFF;
            }
        }

        public struct SequenceStep
        {
            public Vector2 loc;
            public int face;
            public int anim;
            public bool upsideDown;
            public int state;
            private const int TOTAL_CHARS = 9;

            /// <summary>
            /// Packs a step into TOTAL_CHARS = 9 characters: X and Y as 24-bit values at offsets 0
            /// and 3, one 8-bit flags value at 6, and the animation as 16 bits at 7. Flags are
            /// state * 10 + face, plus 2 if upside down; for example, state 1, face 1, upside down
            /// gives 13. Decoding is correct only when face is 0 or 1.
            /// </summary>
            public string DataToString()
            {
                return SteamDataConversion.Int24ToString((int)loc.X)
                       + SteamDataConversion.Int24ToString((int)loc.Y)
                       + SteamDataConversion.Int8ToString(state * 10 + face + (upsideDown ? 2 : 0))
                       + SteamDataConversion.Int16ToString(anim);
            }

            /// <summary>
            /// Reverses DataToString for record idx of the string. Flags 13 decode to state 1 and
            /// remainder 3; upsideDown is true because 3 / 2 is 1, and face is 3 % 2 = 1. Positions
            /// come back as whole numbers.
            /// </summary>
            public void StringToData(string s, int idx)
            {
                loc.X = SteamDataConversion.StringToInt24(s, idx * TOTAL_CHARS);
                loc.Y = SteamDataConversion.StringToInt24(s, idx * TOTAL_CHARS + 3);
                int flags = SteamDataConversion.StringToInt8(s, idx * TOTAL_CHARS + 6);
                state = flags / 10;
                face = flags % 10;
                upsideDown = face / 2 == 1;
                face = face % 2;
                anim = SteamDataConversion.StringToInt16(s, idx * TOTAL_CHARS + 7);
                if (anim < 0)
                {
                    anim = 0;
                }
            }

            /// <summary>
            /// Captures the live character's state into this step. Update calls it on step 0 at
            /// each recording tick.
            /// </summary>
            internal void Snap(Character character)
            {
                loc = character.loc;
                face = character.face;
                upsideDown = character.buffs.GetUpsideDown();
                anim = character.anim.anim;
                state = character.state;
            }

            internal void CopyFrom(SequenceStep sequenceStep)
            {
                loc = sequenceStep.loc;
                face = sequenceStep.face;
                upsideDown = sequenceStep.upsideDown;
                anim = sequenceStep.anim;
                state = sequenceStep.state;
            }
        }
    }
}
