/*
 * Draws a layered, animated logo from segments of one texture sheet, then composites a finished
 * render target through the effect loaded from "fx/invert". Prepare receives the timers and scales
 * computed by LogoRender.Prepare. It turns drawFrame into per-layer fade values through
 * LogoRender.GetAlphaVal and draws either the normal reveal or, when DebugMgr.trailerMode is set,
 * an alternative scene chosen from the gamepad. Draw reads LogoRender.drawAlpha, drawFrame and
 * logoAlpha to set the shader parameters, then draws the target at screen centre. Init must run
 * before either method, because it sets logoTexIdx and loads invertEffect, which both use
 * unchecked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using System.Timers;
using SheetEdit.TextureSheet;
using ProjectTower.player;
using ProjectTower.map;
using ProjectTower.texturesheet;
using ProjectTower.hud;
using ProjectTower.audio;
using ProjectTower.debug;


namespace ProjectTower.gamestate
{
    public class LogoDraw
    {
        /// <summary>
        /// Segment indices on the logo texture sheet, passed as the second argument to
        /// XTexture.Draw; indices 0 to 2 are the title segments that appear last in the reveal.
        /// </summary>
        public const int IMG_SALT = 0;
        public const int IMG_AND = 1;
        public const int IMG_SANCTUARY = 2;

        /// <summary>
        /// Indices 3 to 17 are the body, ring, star, land and alignment layers; each is drawn at
        /// its own scale, angle and fade.
        /// </summary>
        public const int IMG_REL_BODY_1 = 3;
        public const int IMG_REL_BODY_2 = 4;
        public const int IMG_REL_BODY_3 = 5;
        public const int IMG_REL_BODY_4 = 6;
        public const int IMG_REL_BODY_5 = 7;
        public const int IMG_O_BODY_1 = 8;
        public const int IMG_O_BODY_2 = 9;
        public const int IMG_O_RING_1 = 10;
        public const int IMG_O_RING_2 = 11;
        public const int IMG_TRIS = 12;
        public const int IMG_LAND = 13;
        public const int IMG_ROOTS = 14;
        public const int IMG_STARS = 15;
        public const int IMG_EARTH = 16;
        public const int IMG_ALIGNMENT = 17;

        /// <summary>
        /// This one ring segment is reused at several sizes and spin rates around both the origin
        /// and the alignment point.
        /// </summary>
        public const int IMG_RING = 18;


        /// <summary>
        /// Index into Textures.tex; it stays 0 until Init resolves it from the "logosegs" lookup.
        /// </summary>
        public static int logoTexIdx = 0;

        /// <summary>
        /// Draw writes its "val", "alpha" and "SampleTexture" parameters on every call, so Init
        /// must load it first.
        /// </summary>
        public static Effect invertEffect;

        /// <summary>
        /// prepareFrame drives the endless spins and pulses, while drawFrame drives the one-shot
        /// fade-in and the settling angles. The caller binds the render target; this method opens
        /// and closes its own sprite batch.
        /// </summary>
        public static void Prepare(float prepareFrame, float drawFrame, Vector2 origin, float scale, float oScale, Player p)
        {

            XTexture tex = Textures.tex[logoTexIdx];

            // Each layer fades in over its own window: GetAlphaVal gives 0 before thresh - ramp
            // and rises linearly to 1 at thresh. For example, oAlpha (1.2, 1.1) starts at
            // drawFrame 0.1 and is about 0.5 at 0.65, plus up to 0.01 of random jitter. The
            // staggered thresholds set the order of appearance: the rings come first, then the
            // bodies and small bodies, and the title segments last.
            float relAlpha = LogoRender.GetAlphaVal(drawFrame, 1f,1f);
            float oAlpha = LogoRender.GetAlphaVal(drawFrame, 1.2f, 1.1f);
            float oAlpha2 = LogoRender.GetAlphaVal(drawFrame, 1.3f, 1.2f);
            float starAlpha = LogoRender.GetAlphaVal(drawFrame, 2.1f, 1.7f);
            float starAlpha2 = LogoRender.GetAlphaVal(drawFrame, 2.3f, 1.7f);
            float starAlpha3 = LogoRender.GetAlphaVal(drawFrame, 2.5f, 1.7f);
            float bodyAlpha = LogoRender.GetAlphaVal(drawFrame, 1.8f, 1.5f);
            float bodyAlpha2 = LogoRender.GetAlphaVal(drawFrame, 1.9f, 1.5f);
            float looseBits1 = LogoRender.GetAlphaVal(drawFrame, 2f, 1.5f);
            float looseBits2 = LogoRender.GetAlphaVal(drawFrame, 2.2f, 1.5f);
            float looseBits3 = LogoRender.GetAlphaVal(drawFrame, 2.4f, 1.6f);
            float looseBits4 = LogoRender.GetAlphaVal(drawFrame, 2.6f, 1.5f);
            float looseBits5 = LogoRender.GetAlphaVal(drawFrame, 2.8f, 1.5f);

            // These windows run later or shorter: rootAlpha rises only between 3.2 and 3.25, so it
            // nearly pops in, and landAlpha has the longest ramp, from 1.5 to 3.5.
            float talkAlpha = LogoRender.GetAlphaVal(drawFrame, 3f, 2.8f);
            float bandAlpha = LogoRender.GetAlphaVal(drawFrame, 2.25f, 2.1f);
            float rootAlpha = LogoRender.GetAlphaVal(drawFrame, 3.25f, 3.2f);
            float landAlpha = LogoRender.GetAlphaVal(drawFrame, 3.5f, 2f);
            float alignAlpha = LogoRender.GetAlphaVal(drawFrame, 3f, 1f);
            float triAlpha = LogoRender.GetAlphaVal(drawFrame, 3f, 2.9f);


            // Every tex.Draw and Text.DrawText below lands in this batch, which is closed by
            // SpriteTools.End after all branches.
            SpriteTools.BeginAlpha();

            //debug
            if (DebugMgr.trailerMode)
            {
                // Snowy trailer mode draws only the snow foreground at full alpha and none of the
                // logo layers.
                if (DebugMgr.trailerSnowyMode)
                {
                    p.camMgr.dotsMgr.snowAlpha = 1.0f;
                    p.camMgr.dotsMgr.DrawFore();
                }
                else
                {

                // drawType is chosen afresh each frame from the held buttons, and later checks
                // override earlier ones: with A and Y held the result is 3, and with nothing held
                // it is 0. trailerLogoMode or a left-stick press forces 4. Types 4 and 5 select
                // the full-logo scenes below, and every other value shows a caption.
                int drawType = 0;
                GamePadState gpState = GamePad.GetState(PlayerIndex.One);
                if (gpState.Buttons.A == ButtonState.Pressed)
                {
                    drawType = 0;
                }
                if (gpState.Buttons.B == ButtonState.Pressed)
                {
                    drawType = 1;
                }
                if (gpState.Buttons.X == ButtonState.Pressed)
                {
                    drawType = 2;
                }
                if (gpState.Buttons.Y == ButtonState.Pressed)
                {
                    drawType = 3;
                }
                if (gpState.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    drawType = 5;
                }
                if (gpState.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    drawType = 6;
                }
                if (DebugMgr.trailerLogoMode)
                {
                    drawType = 4;
                }

                    if (gpState.Buttons.LeftStick == ButtonState.Pressed)
                    {
                        drawType = 4;
                    }


                    // addFrame pulses between 0 and 1 following sin(prepareFrame), one full cycle
                    // per 2π of prepareFrame.
                    float addFrame = (float)Math.Sin((double)prepareFrame) * 0.5f + 0.5f;
                    // expand is a sawtooth from 1.0 to 1.1 per cycle. The +0.25 offset puts the
                    // wrap at prepareFrame = 3π/2 (mod 2π), where sin is -1 and addFrame is 0. The
                    // jump back to 1.0 therefore happens while the layers scaled by expand are
                    // invisible. Trace: prepareFrame 0 gives a fraction of 0.25 and expand 1.025.
                    float expand = prepareFrame / (6.2831855f) + 0.25f;
                    expand = expand - (int)expand;
                    expand = 1f + expand * 0.1f;

                    // Two triangle layers under every trailer scene; the second is turned 2.62 rad
                    // and drawn at 40% of the first one's alpha.
                    tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 0f, addFrame, addFrame, addFrame, addFrame * 0.5f);
                    tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 2.62f, addFrame, addFrame, addFrame, addFrame * 0.2f);

                    // Holding the left trigger brightens only the pulse peak: above addFrame 0.9
                    // the bonus is (addFrame - 0.9) * 10, so 0.95 gives 0.5 and the peak of 1
                    // gives 1.
                    float bonusRayAlpha = 0;
                    
                    if (addFrame > 0.9f)
                    {
                        if (gpState.Triggers.Left > 0.5f)
                        {
                            bonusRayAlpha = (addFrame - 0.9f) * 10f;
                        }
                    }

                    // Background layer per drawType; 4 and 5 fall through with none. Cases 0 and 6
                    // draw the same roots above centre, and case 3 draws them turned π below
                    // centre.
                    switch (drawType)
                    {
                        case 0:
                            tex.Draw(origin + new Vector2(0f, -300f), IMG_ROOTS, new Vector2(1f, 1f) * scale * 2f * expand, 0f, addFrame, addFrame, addFrame, addFrame * 0.3f + bonusRayAlpha);
                            break;
                        case 1:
                            tex.Draw(origin + new Vector2(0f, 300f), IMG_STARS, new Vector2(1f, 1f) * scale * 2f * expand, 0f, addFrame, addFrame, addFrame, addFrame * 0.8f + bonusRayAlpha);
                            tex.Draw(origin + new Vector2(0f, 300f), IMG_TRIS, new Vector2(1f, 1f) * scale * 2f * expand, prepareFrame * 0.1f, addFrame, addFrame, addFrame, addFrame * 0.8f + bonusRayAlpha);
                            break;
                        case 2:
                            tex.Draw(origin + new Vector2(0f, 0f), IMG_LAND, new Vector2(1f, 1f) * scale * 3f * expand, 0f, addFrame, addFrame, addFrame, addFrame * 0.4f + bonusRayAlpha);
                            tex.Draw(origin + new Vector2(0f, 0f), IMG_EARTH, new Vector2(1f, 1f) * scale * 3f * expand, 0f, addFrame, addFrame, addFrame, addFrame * 0.2f + bonusRayAlpha);
                            break;
                        case 3:
                            tex.Draw(origin + new Vector2(0f, 300f), IMG_ROOTS, new Vector2(1f, 1f) * scale * 2f * expand, 3.1415927f, addFrame, addFrame, addFrame, addFrame * 0.3f + bonusRayAlpha);
                            break;
                        case 6:
                            tex.Draw(origin + new Vector2(0f, -300f), IMG_ROOTS, new Vector2(1f, 1f) * scale * 2f * expand, 0f, addFrame, addFrame, addFrame, addFrame * 0.3f + bonusRayAlpha);
                            break;
                    }
                    // Five rings centred at a fixed unscaled offset of (200, -100) from origin,
                    // with sizes 1 + 0.8i (1.0 to 4.2). The spin rate is 0.1 * (0.4 * (6 - i) +
                    // 1), so the innermost ring turns at 0.34 per unit of prepareFrame and the
                    // outermost at 0.18.
                    for (int i = 0; i < 5; i++)
                    {
                        tex.Draw(origin + new Vector2(200f, -100f), IMG_O_RING_1, new Vector2(1f, 1f) * scale * ((float)i * 0.8f + 1f), prepareFrame * 0.1f * (((float)(6 - i) * 0.4f) + 1f), addFrame, addFrame, addFrame, addFrame * 0.5f);
                    }

                    // Two pulses 1.5 rad apart; only the caption branch reads them, as the alphas
                    // of its two text lines.
                    float deity1overT = (float)Math.Sin((double)(prepareFrame + 1f)) * 0.5f + 0.5f;
                    float deity2overT = (float)Math.Sin((double)(prepareFrame - 0.5f)) * 0.5f + 0.5f;

                    Vector2 textPos = origin + new Vector2(-250f, -50f);
                    // drawType 5 repeats the layout of the normal reveal at 1.1 times the size,
                    // with most alphas halved or quartered and the triangles almost transparent.
                    if (drawType == 5)
                    {
                        scale *= 1.1f;
                        oScale *= 1.1f;
                        // Update clamps drawFrame at 5, so once the reveal completes this resets
                        // it to 0 and it replays while the mode is held. Calls below that read
                        // LogoRender.drawFrame see 0 at once, while the drawFrame parameter keeps
                        // the value passed in for this call.
                        if (LogoRender.drawFrame == 5)
                        {
                            LogoRender.drawFrame = 0;
                        } 

                        tex.Draw(origin, IMG_O_RING_1, new Vector2(1f, 1f) * scale, prepareFrame / (6f), relAlpha, relAlpha, relAlpha, relAlpha * 0.5f);
                        tex.Draw(origin, IMG_O_RING_2, new Vector2(1f, 1f) * oScale, prepareFrame / ((-8f)), oAlpha, oAlpha, oAlpha, oAlpha * 0.5f);
                        tex.Draw(origin, IMG_O_RING_1, new Vector2(1f, 1f) * scale * 0.95f, prepareFrame / (-16f), oAlpha, oAlpha, oAlpha, oAlpha * 0.5f * 0.5f);

                        tex.Draw(origin, IMG_STARS, new Vector2(1f, 1f) * oScale, 0f, talkAlpha, talkAlpha, talkAlpha, talkAlpha * 0.5f);
                        tex.Draw(origin, IMG_STARS, new Vector2(1f, 1f) * (scale * (1f + LogoRender.drawFrame / 200f)), (float)Math.PI, talkAlpha, talkAlpha, talkAlpha, 0.35f * talkAlpha * 0.5f);
                        tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 0f, triAlpha, triAlpha, triAlpha, triAlpha * 0.025f);
                        tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 2.62f, triAlpha, triAlpha, triAlpha, triAlpha * 0.2f * 0.025f);

                        tex.Draw(origin, IMG_ROOTS, new Vector2(1f, 1f) * (scale * (1f + LogoRender.drawFrame / 300f)), 0f, rootAlpha, rootAlpha, rootAlpha, rootAlpha * 0.5f);
                        tex.Draw(origin, IMG_LAND, new Vector2(1f, 1f) * scale, 0f, bandAlpha, bandAlpha, bandAlpha, bandAlpha * 0.5f);
                        tex.Draw(origin, IMG_EARTH, new Vector2(1f, 1f) * scale, 0f, landAlpha, landAlpha, landAlpha, landAlpha * 0.5f);

                        //deity pops
                        tex.Draw(origin, IMG_O_BODY_1, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 2.8f), bodyAlpha, bodyAlpha, bodyAlpha, bodyAlpha * 0.5f * 0.5f);
                        tex.Draw(origin, IMG_O_BODY_2, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 3.5f), bodyAlpha2, bodyAlpha2, bodyAlpha2, bodyAlpha2 * 0.5f * 0.5f);

                        // GetTrigAdjustedVal is 0 past its threshold, so the alignment arm swings
                        // in and comes to rest at -2.62 rad once drawFrame reaches 2.5.
                        float alignAngle = -2.62f + LogoRender.GetTrigAdjustedVal(drawFrame, 2.5f);
                        tex.Draw(origin, IMG_ALIGNMENT, new Vector2(1f, 1f) * scale, alignAngle, alignAlpha, alignAlpha, alignAlpha, alignAlpha * 0.5f);

                        // The point 162 * scale from origin along alignAngle; the small bodies and
                        // their rings are centred here, so they travel with the end of the arm.
                        Vector2 alignPos = origin+ new Vector2((float)Math.Cos((double)alignAngle), (float)Math.Sin((double)alignAngle)) * 162 * scale;
                        //align things?
                        tex.Draw(alignPos, IMG_REL_BODY_1, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(LogoRender.drawFrame, 3.0f) * 3f, looseBits1, looseBits1, looseBits1, looseBits1 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_REL_BODY_2, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(LogoRender.drawFrame, 3.5f) * 1.8f, looseBits2, looseBits2, looseBits2, looseBits2 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_REL_BODY_3, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(LogoRender.drawFrame, 3.7f) * 1.2f, looseBits3, looseBits3, looseBits3, looseBits3 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_REL_BODY_4, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(LogoRender.drawFrame, 4.0f), looseBits4, looseBits4, looseBits4, looseBits4 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_REL_BODY_5, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(LogoRender.drawFrame, 4.2f), looseBits5, looseBits5, looseBits5, looseBits5 * 0.5f * 0.5f);

                        tex.Draw(origin, IMG_RING, new Vector2(1f, 1f) * scale * 1.14f, prepareFrame * (-0.5f), bodyAlpha, bodyAlpha, bodyAlpha, bodyAlpha * 0.5f * 0.5f);
                        tex.Draw(origin, IMG_RING, new Vector2(1f, 1f) * scale * 0.85f, prepareFrame * (-0.6f) + 1f, bodyAlpha2, bodyAlpha2, bodyAlpha2, bodyAlpha2 * 0.5f * 0.5f);

                        //align rings
                        tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 2.3f, prepareFrame * (-0.5f), looseBits1, looseBits1, looseBits1, looseBits1 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 1.8f, prepareFrame * (-0.6f) + 1, looseBits2, looseBits2, looseBits2, looseBits2 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 1.34f, prepareFrame * (-0.8f) + 2, looseBits3, looseBits3, looseBits3, looseBits3 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 0.71f, prepareFrame * (-0.7f) + 3, looseBits5, looseBits5, looseBits5, looseBits4 * 0.5f * 0.5f);
                        tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale, prepareFrame * (-0.9f) + 4, looseBits5, looseBits5, looseBits5, looseBits5 * 0.5f * 0.5f);


                        // The title segments appear in this scene only while the right trigger is
                        // held; their offsets scale with the logo, unlike the ring offset above.
                        if (gpState.Triggers.Right > 0.5f)
                        {
                            tex.Draw(origin + new Vector2(-300f, -140f) * scale, LogoDraw.IMG_SALT, new Vector2(1f, 1f) * scale * 1.95f, 0f, starAlpha, starAlpha, starAlpha, starAlpha * 0.8f);
                            tex.Draw(origin + new Vector2(-106f, 70f) * scale, LogoDraw.IMG_AND, new Vector2(1f, 1f) * scale * 1.95f, 0f, starAlpha2, starAlpha2, starAlpha2, starAlpha2);
                            tex.Draw(origin + new Vector2(290f, 65f) * scale, LogoDraw.IMG_SANCTUARY, new Vector2(1f, 1f) * scale * 2.20f, 0f, starAlpha3, starAlpha3, starAlpha3, starAlpha3);
                        }
                    }
                    else if (drawType == 4)
                    {
                        // Draws the separately loaded full logo texture, centred on screen at 1.4
                        // times its size, with its alpha following the pulse.
                        SpriteTools.sprite.Draw(Loader.logoTex,
                            MapEdit.ScrollManager.screenSize / 2f,
                            new Rectangle?(new Rectangle(0, 0, Loader.logoTex.Width, Loader.logoTex.Height)),
                            new Color(1f, 1f, 1f, addFrame),
                            0f,
                            new Vector2(Loader.logoTex.Width / 2f, Loader.logoTex.Height / 2f),
                            1.4f,
                            SpriteEffects.None,
                            1f);

                        // Five rings alternate texture and spin direction, with sizes 1.0 to 1.8
                        // times expand. Their alpha of addFrame * 3 reaches full opacity once
                        // addFrame is above 1/3, because the Color constructor clamps components
                        // to 0..1.
                        for (int i = 0; i < 5; i++)
                        {
                            tex.Draw(origin, (i % 2 == 0 ? IMG_O_RING_1 : IMG_O_RING_2), new Vector2(1f, 1f) * scale * (1f + i * 0.2f) * expand, prepareFrame * (i % 2 == 0 ? (-1f) : (1f)) * 0.2f,
                                1f, 1f, 1f, addFrame * 3f);
                        }

                    }
                    else
                    {
                        // The caption pair depends on drawType, and textPos moves further left for
                        // longer first lines; for type 6 the second line is empty.
                        StringBuilder line1 = new StringBuilder("Flesh ");
                        StringBuilder line2 = new StringBuilder("is feeble.");
                        switch (drawType)
                        {
                            case 0:
                                line1 = new StringBuilder("Flesh ");
                                line2 = new StringBuilder("is feeble.");
                                textPos = origin + new Vector2(-250f, -50f);
                                break;
                            case 1:
                                line1 = new StringBuilder("Bones ");
                                line2 =  new StringBuilder("are brittle.");
                                textPos = origin + new Vector2(-290f, -50f);
                                break;
                            case 2:
                                line1 = new StringBuilder("But fire ");
                                line2 = new StringBuilder("from salt");
                                textPos = origin + new Vector2(-290f, -50f);
                                break;
                            case 3:
                                line1 = new StringBuilder("Will burn ");
                                line2 = new StringBuilder("forever.");
                                textPos = origin + new Vector2(-290f, -50f);
                                break;
                            case 6:
                                line1 = new StringBuilder("gamehomepage.example");
                                line2 = new StringBuilder("");
                                textPos = origin + new Vector2(-380f, -50f);
                                break;
                        }

                        // Remapping 0..1 to -1..1 hides each line for half of every cycle, because
                        // Color clamps negative alpha to 0.
                        deity1overT = deity1overT * 2 - 1;
                        deity2overT = deity2overT * 2 - 1;

                        float textscale = 2f;
                        // The first line takes the brighter of the two phases, so it shows no
                        // later and no dimmer than the second line.
                        if(deity2overT>deity1overT){
                            deity1overT = deity2overT;
                        }

                        if (gpState.Triggers.Right > 0.5f)
                        {
                            Text.DrawText(line1, textPos, new Color(1f, 1f, 1f, deity1overT), textscale, 0);
                            // The second line starts after the first line's measured width at 0.8
                            // of the text scale. While cos(prepareFrame - 0.5) > 0, its vertical
                            // offset (1 - sin) * 30 slides it up from 60 pixels below to the
                            // baseline; otherwise the offset is 0. The jump to 60 happens where
                            // sin is -1, and there deity2overT is -1, so the line is hidden during
                            // the jump.
                            Text.DrawText(line2, textPos + new Vector2(Text.GetStringSpace(line1, textscale * 0.8f, p), (float)Math.Cos((double)(prepareFrame - 0.5f)) > 0 ? (1f - (float)Math.Sin((double)(prepareFrame - 0.5f))) * 30 : 0), new Color(1f, 1f, 1f, deity2overT), textscale, 0);
                        }
                    

                        // The caption scenes end with the snow foreground at full alpha, drawn
                        // after the text.
                        p.camMgr.dotsMgr.snowAlpha = 1f;
                        p.camMgr.dotsMgr.DrawFore();
                    }
                    

                }
            }
            else
            {
                //gaze
                tex.Draw(origin, IMG_O_RING_1, new Vector2(1f, 1f) * scale, prepareFrame / (6f), relAlpha, relAlpha, relAlpha, relAlpha);
                // Three counter-rotating rings at different rates: prepareFrame / 6, / -8 and /
                // -16. oScale shrinks slightly as drawFrame grows, so the middle ring drifts
                // against the others.
                tex.Draw(origin, IMG_O_RING_2, new Vector2(1f, 1f) * oScale, prepareFrame / ((-8f)), oAlpha, oAlpha, oAlpha, oAlpha);
                tex.Draw(origin, IMG_O_RING_1, new Vector2(1f, 1f) * scale * 0.95f, prepareFrame / (-16f), oAlpha, oAlpha, oAlpha, oAlpha * 0.5f);

                tex.Draw(origin, IMG_STARS, new Vector2(1f, 1f) * oScale, 0f, talkAlpha, talkAlpha, talkAlpha, talkAlpha);
                // The second star layer is turned π, grows by drawFrame / 200 (2.5% at the clamp
                // of 5), and is drawn at 35% strength.
                tex.Draw(origin, IMG_STARS, new Vector2(1f, 1f) * (scale * (1f + drawFrame / 200f)), (float)Math.PI, talkAlpha, talkAlpha, talkAlpha, 0.35f * talkAlpha);
                tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 0f, triAlpha, triAlpha, triAlpha, triAlpha);
                tex.Draw(origin, IMG_TRIS, new Vector2(1f, 1f) * scale, 2.62f, triAlpha, triAlpha, triAlpha, triAlpha * 0.2f);

                // The roots grow by drawFrame / 300, reaching about 1.7% larger at the clamp.
                tex.Draw(origin, IMG_ROOTS, new Vector2(1f, 1f) * (scale * (1f + drawFrame / 300f)), 0f, rootAlpha, rootAlpha, rootAlpha, rootAlpha);
                tex.Draw(origin, IMG_LAND, new Vector2(1f, 1f) * scale, 0f, bandAlpha, bandAlpha, bandAlpha, bandAlpha);
                tex.Draw(origin, IMG_EARTH, new Vector2(1f, 1f) * scale, 0f, landAlpha, landAlpha, landAlpha, landAlpha);

                //deity pops
                tex.Draw(origin, IMG_O_BODY_1, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame,2.8f), bodyAlpha, bodyAlpha, bodyAlpha, bodyAlpha * 0.5f);
                tex.Draw(origin, IMG_O_BODY_2, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 3.5f), bodyAlpha2, bodyAlpha2, bodyAlpha2, bodyAlpha2 * 0.5f);

                float alignAngle = -2.62f + LogoRender.GetTrigAdjustedVal(drawFrame, 2.5f);
                tex.Draw(origin, IMG_ALIGNMENT, new Vector2(1f, 1f) * scale, alignAngle, alignAlpha, alignAlpha, alignAlpha, alignAlpha);

                Vector2 alignPos = origin + new Vector2((float)Math.Cos((double)alignAngle), (float)Math.Sin((double)alignAngle)) * 162 * scale;
                //align things?
                tex.Draw(alignPos, IMG_REL_BODY_1, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 3.0f) * 3f, looseBits1, looseBits1, looseBits1, looseBits1 * 0.5f);
                tex.Draw(alignPos, IMG_REL_BODY_2, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 3.5f) * 1.8f, looseBits2, looseBits2, looseBits2, looseBits2 * 0.5f);
                tex.Draw(alignPos, IMG_REL_BODY_3, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 3.7f) * 1.2f, looseBits3, looseBits3, looseBits3, looseBits3 * 0.5f);
                tex.Draw(alignPos, IMG_REL_BODY_4, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 4.0f), looseBits4, looseBits4, looseBits4, looseBits4 * 0.5f);
                tex.Draw(alignPos, IMG_REL_BODY_5, new Vector2(1f, 1f) * scale, LogoRender.GetTrigAdjustedVal(drawFrame, 4.2f), looseBits5, looseBits5, looseBits5, looseBits5 * 0.5f);

                // Two rings around origin spin backwards without end, offset by 1 rad so they
                // never line up exactly.
                tex.Draw(origin, IMG_RING, new Vector2(1f, 1f) * scale*1.14f, prepareFrame *(-0.5f), bodyAlpha, bodyAlpha, bodyAlpha, bodyAlpha * 0.5f);
                tex.Draw(origin, IMG_RING, new Vector2(1f, 1f) * scale * 0.85f, prepareFrame * (-0.6f) +1, bodyAlpha2, bodyAlpha2, bodyAlpha2, bodyAlpha2 * 0.5f);

                //align rings
                tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 2.3f, prepareFrame * (-0.5f), looseBits1, looseBits1, looseBits1, looseBits1 * 0.5f);
                tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 1.8f, prepareFrame * (-0.6f) + 1, looseBits2, looseBits2, looseBits2, looseBits2 * 0.5f);
                tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 1.34f, prepareFrame * (-0.8f) + 2, looseBits3, looseBits3, looseBits3, looseBits3 * 0.5f);
                tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale * 0.71f, prepareFrame * (-0.7f) + 3, looseBits5, looseBits5, looseBits5, looseBits4 * 0.5f);
                tex.Draw(alignPos, IMG_RING, new Vector2(1f, 1f) * scale, prepareFrame * (-0.9f) + 4, looseBits5, looseBits5, looseBits5, looseBits5* 0.5f);


                // The title segments sit right of centre with scaled offsets and fade in over
                // drawFrame 0.4 to 2.1, 0.6 to 2.3 and 0.8 to 2.5 (thresholds 2.1, 2.3 and 2.5
                // with a ramp of 1.7).
                tex.Draw(origin + new Vector2(320f, -64f) * scale, LogoDraw.IMG_SALT, new Vector2(1f, 1f) * scale, 0f, starAlpha, starAlpha, starAlpha, starAlpha);
                tex.Draw(origin + new Vector2(397f, 40f) * scale, LogoDraw.IMG_AND, new Vector2(1f, 1f) * scale, 0f, starAlpha2, starAlpha2, starAlpha2, starAlpha2);
                tex.Draw(origin + new Vector2(324f, 99f) * scale, LogoDraw.IMG_SANCTUARY, new Vector2(1f, 1f) * scale, 0f, starAlpha3, starAlpha3, starAlpha3, starAlpha3);
            }

            // The batch is closed on every branch before DrawParchmentOnly runs.
            SpriteTools.End();


            LayerTintCatalog.DrawParchmentOnly();
            
        }

        /// <summary>
        /// Composites the given target through invertEffect, centred on the screen at 1:1 with the
        /// target's centre as the sprite origin.
        /// </summary>
        internal static void Draw(RenderTarget2D auxTarg)
        {
            // mult stays 0 until drawAlpha passes 3, then ramps to 1 at 5; drawAlpha 4 gives 0.5.
            // Update can push drawAlpha slightly past 5, and the second check pins mult at 1 when
            // that happens.
            float mult = 0f;
            if (LogoRender.drawAlpha > 3f)
            {
                mult = (LogoRender.drawAlpha - 3f) / 2f;
            }
            if (LogoRender.drawAlpha>5f)
            {
                mult = 1f;
            }

            // Trailer scenes use fixed shader values: logo mode gets val 1 at alpha 0.9, and the
            // other scenes get val 0 at full alpha.
            if (DebugMgr.trailerMode)
            {
                if (DebugMgr.trailerLogoMode)
                {
                    
                    invertEffect.Parameters["val"].SetValue(1f);
                    invertEffect.Parameters["alpha"].SetValue(0.9f);
                }
                else
                {
                    invertEffect.Parameters["val"].SetValue(0f);
                    invertEffect.Parameters["alpha"].SetValue(1f);
                }
            }
            else
            {
                invertEffect.Parameters["val"].SetValue(mult);
                // The alpha is logoAlpha times a factor that falls from 1 at drawFrame 3 to 0.6 at
                // the clamp of 5; drawFrame 4 gives 0.5 * 0.4 + 0.6 = 0.8.
                invertEffect.Parameters["alpha"].SetValue(LogoRender.logoAlpha*((LogoRender.drawFrame>3) ? (5f-LogoRender.drawFrame)/2f*0.4f+0.6f : 1f));
            }
            // The same target is both the shader's SampleTexture and the sprite being drawn.
            invertEffect.Parameters["SampleTexture"].SetValue(auxTarg);
            SpriteTools.BeginAlpha(invertEffect);
            

            SpriteTools.sprite.Draw(auxTarg,
                MapEdit.ScrollManager.screenSize / 2f,
                new Rectangle?(new Rectangle(0, 0, auxTarg.Width, auxTarg.Height)),
                Color.White,
                0f,
                new Vector2(auxTarg.Width / 2f, auxTarg.Height / 2f),
                1f,
                SpriteEffects.None,
                1f);

            SpriteTools.End();
        }

        /// <summary>
        /// Must run before Prepare or Draw, as both use the texture index and the effect set here.
        /// </summary>
        internal static void Init(ContentManager Content)
        {
            logoTexIdx = Textures.GetTextureIdx("logosegs");
            // Prepare replaces this value every frame with its own, based on 1180 rather than
            // 1080.
            LogoRender.scale = MapEdit.ScrollManager.screenSize.Y / 1080f;
            // Starting below 0 keeps every layer hidden, because GetAlphaVal returns 0 for
            // negative frames; it also lets Update catch the crossing of 0.2 that plays the start
            // sound.
            LogoRender.drawFrame = -1;

            invertEffect = Content.Load<Effect>("fx/invert");

            // The logo starts fully visible, and Update then moves logoAlpha toward the
            // menu-driven target.
            LogoRender.logoAlpha = 1.0f;
        }
    }
}
