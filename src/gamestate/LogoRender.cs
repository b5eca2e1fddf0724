/*
 * Times and scales the animated logo. Update advances three clocks (frame, drawFrame and
 * drawAlpha), plays the start and loop sounds when the clocks cross their marks, and fades
 * logoAlpha toward a target taken from the menu state. Prepare clears a render target and hands
 * LogoDraw.Prepare the frame-dependent scales. Draw forwards to LogoDraw.Draw. GetAlphaVal and
 * GetTrigAdjustedVal map drawFrame to layer fades and settling angles. Init must run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Timers;
using ProjectTower.player;
using ProjectTower.audio;
using ProjectTower.debug;
using ProjectTower.hud;
namespace ProjectTower.gamestate
{
    public class LogoRender
    {
        
        /// <summary>
        /// Spin phase and omiloop timer; Update advances it with frame time.
        /// </summary>
        public static float frame = 0;


        /// <summary>
        /// Reveal progress; Init sets it to -1 and Update clamps it at 5.
        /// </summary>
        public static float drawFrame = 0;
        /// <summary>
        /// Grows until it reaches 5 and feeds the shader ramp in LogoDraw.Draw.
        /// </summary>
        public static float drawAlpha = 0;
        public static float scale = 0;

        public const float FRAME_MAX = 6;

        /// <summary>
        /// Overall logo opacity, moved toward a target in Update and applied as the shader alpha.
        /// </summary>
        public static float logoAlpha = 0;

        public static void Init(ContentManager Content)
        {
            LogoDraw.Init(Content);
        }

        public static void Update(Player p)
        {
            // The old values are kept so the sound checks fire only on the update where a mark is
            // crossed.
            float oldDrawFrame = drawFrame;
            float oldFrame = frame;
            frame += Game1.frameTime;

            if (drawAlpha < 5f)
            {
                drawAlpha += Game1.frameTime;
            }

            if (DebugMgr.trailerMode)
            {
                GamePadState gpState = GamePad.GetState(PlayerIndex.One);
                // Trailer mode advances the reveal at half speed, or at quarter speed while the
                // right stick is pressed.
                if (gpState.Buttons.RightStick == ButtonState.Pressed)
                {
                    drawFrame += Game1.frameTime * 0.25f;
                }
                else
                {
                    drawFrame += Game1.frameTime * 0.5f;
                }
            }
            else
            {
                drawFrame += Game1.frameTime;
            }

            // Plays once per reveal: at normal speed the crossing comes 1.2 units of frame time
            // after Init's -1.
            if (oldDrawFrame < 0.2f && drawFrame>=0.2f)
            {
                Sound.PlaySnd("omistart");
            }
            // Plays each time frame crosses a multiple of 4 after drawFrame passes 1; going from
            // 3.98 to 4.01 gives 0 and then 1, so it plays.
            if (drawFrame > 1 && ((int)(frame/4))!=((int)(oldFrame/4)))
            {
                Sound.PlaySnd("omiloop");
            }

            float targetAlpha = 0;

            // The logo is shown only on these menu levels; an active transition to level 1, 3 or
            // 15 overrides this choice.
            switch (p.menuMgr.curLev)
            {
                case 0:
                case 1:
                case 2:
                case 19:
                case 20:
                case 21:
                case 28:
                case 30:
                case 31:
                case 32:
                case 34:
                case 37:
                    targetAlpha = 1f;
                    break;
                default:
                    targetAlpha = 0f;
                    break;
            }

            if (p.menuMgr.transMode == 1)
            {

                switch (p.menuMgr.transLevel)
                {
                    case 1:
                        targetAlpha = 1f;
                        break;
                    case 3:
                    case 15:
                        targetAlpha = 0f;
                        break;
                }
            }

            // logoAlpha moves by frameTime per update and is clamped at the target, so it never
            // overshoots and oscillates.
            if (logoAlpha < targetAlpha)
            {
                logoAlpha += Game1.frameTime;
                if (logoAlpha > targetAlpha)
                {
                    logoAlpha = targetAlpha;
                }
            }
            if (logoAlpha > targetAlpha)
            {
                logoAlpha -= Game1.frameTime;
                if (logoAlpha < targetAlpha)
                {
                    logoAlpha = targetAlpha;
                }
            }
            
            if (drawFrame > 5)
            {
                drawFrame = 5;
            }

            if (drawFrame > 6)
            {
                drawFrame = 6;
            }

            if(DebugMgr.trailerMode){
                p.camMgr.dotsMgr.Update(Game1.frameTime, 0);
            }
            

        }

        public static void Prepare(Player p, GraphicsDevice GraphicsDevice, RenderTarget2D goalTarg)
        {
            GraphicsDevice.SetRenderTarget(goalTarg);
            GraphicsDevice.Clear(Color.Black);

            // oScale shrinks by 1% per unit of drawFrame (95% at the clamp of 5), and scale adds a
            // ±0.5% breathing term from cos(prepareFrame).
            scale = MapEdit.ScrollManager.screenSize.Y / 1180f;
            float oScale = scale * (1f - drawFrame / 100f);
            float prepareFrame = frame;
            if (DebugMgr.trailerMode)
            {
                prepareFrame = frame * 0.5f;
            }

            scale = scale * (1f - drawFrame / 100f + (float)Math.Cos((double)prepareFrame) * 0.005f);

            if (p.menuMgr.transMode == 1)
            {
                switch (p.menuMgr.transLevel)
                {
                    case 3:
                    case 15:
                        // During transitions to levels 3 and 15, both scales grow by transFrame *
                        // 0.05, enlarging the logo as it fades out.
                        scale += p.menuMgr.transFrame * 0.05f;
                        oScale += p.menuMgr.transFrame * 0.05f;
                        break;
                }
            }
            Vector2 origin = MapEdit.ScrollManager.screenSize / 2f;
            LogoDraw.Prepare(prepareFrame, drawFrame, origin, scale, oScale, p);


        }

        /// <summary>
        /// Returns 0 for negative frames and 6 - drawFrame above 5; in between it ramps from 0 at
        /// thresh - ramp to 1 at thresh, adding up to 0.01 of random jitter during the ramp.
        /// </summary>
        public static float GetAlphaVal(float drawFrame, float thresh, float ramp)
        {
            if (drawFrame < 0)
            {
                return 0f;
            }

            if (drawFrame > 5)
            {
                return (6f - drawFrame);
            }
            if (drawFrame < (thresh - ramp))
            {
                return 0f;
            }
            if (drawFrame < thresh)
            {

                return (((drawFrame - (thresh - ramp)) / ramp) + Rand.GetRandomFloat(0, 0.01f));
            }
            return 1f;
        }

        /// <summary>
        /// Returns 0 once val passes thresh, and otherwise 1 - cos((thresh - val) * 0.35). For
        /// example, val 0 with thresh 2.8 gives 1 - cos(0.98), about 0.44, shrinking smoothly to 0
        /// as val reaches thresh.
        /// </summary>
        public static float GetTrigAdjustedVal(float val, float thresh)
        {
            if (val > thresh)
            {
                return 0f;
            }

            return 1f - (float)Math.Cos((double)((thresh-val)*0.35f));
        }

        internal static void Draw(RenderTarget2D auxTarg)
        {
            LogoDraw.Draw(auxTarg);
        }
    }
}
