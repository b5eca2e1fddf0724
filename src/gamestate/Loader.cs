/*
 * Runs an intro of three timed screens (two logo screens, then a save warning) and then sets
 * GameStateManager.gameState to 2. Update advances the shared timers frame and outFrame and picks
 * the screen, and Draw derives opacity from those same timers. Init must run before Draw, because
 * Draw uses the textures and device stored there. Each screen fades in over its first second and
 * fades out as its time nears the end. It can be skipped after half a second with gamepad A, Space
 * or the left mouse button. The last screen holds until loaded becomes true.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectTower.hud;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DialogEdit.dialog;
using DialogEdit;
using ProjectTower.config;

namespace ProjectTower.gamestate
{
    public class Loader
    {
        public static Texture2D logoTex = null;
        public static Texture2D logoblurTex = null;
        public static Texture2D circlesTex = null;

        public static Texture2D trrTex = null;


        /// <summary>
        /// Seconds spent on the current screen, accumulated from Game1.frameTime and reset to 0
        /// when the screen advances.
        /// </summary>
        static float frame = 0;
        /// <summary>
        /// Fade-out progress for the current screen; reaching 1 ends the screen.
        /// </summary>
        static float outFrame = 0;

        const int LOAD_SKA = 0;
        const int LOAD_ESRB = 1;
        const int LOAD_SAVE_WARN = 2;
        const int TOTAL_SCREENS = 3;

        static int loadScreen = LOAD_SKA;

        static GraphicsDevice GraphicsDevice;

        public static bool loaded = false;

        static StringBuilder[] saveWarnStr = null;

        /// <summary>
        /// Initialize the Loader singleton class gathering its assets
        /// </summary>
        static internal void Init(GraphicsDevice dev, ContentManager Content)
        {
            // Kept so that Draw can clear the screen.
            GraphicsDevice = dev;

            logoTex = Content.Load<Texture2D>("gfx/skalogo");
            logoblurTex = Content.Load<Texture2D>("gfx/skalogoblur");
            circlesTex = Content.Load<Texture2D>("gfx/circles");
            trrTex = Content.Load<Texture2D>("gfx/trrlogo");
        }

        /// <summary>
        /// Update Loader screens and load gameplay after they are finished, the player can skip the loader screens
        /// </summary>
        static internal void Update()
        {
            frame += Game1.frameTime;

            // Every listed screen overrides this with 5 seconds, and the save warning can replace
            // it with 0 or -1 below.
            float screenTime = 3;

            if (loadScreen == LOAD_SKA)
                screenTime = 5;
            else if (loadScreen == LOAD_ESRB)
                screenTime = 5;
            else if (loadScreen == LOAD_SAVE_WARN)
                screenTime = 5;

            // With screenTime -1 the fade-out never starts and the timed skip window (frame < -2)
            // is empty, so the screen holds. Once loaded is true and frame passes 4, screenTime 0
            // starts the fade at once, and the state switch comes about one second later.
            if (loadScreen >= LOAD_SAVE_WARN)
            {
                // fade out when load completed
                if ((loaded) && (frame > screenTime - 1))
                    screenTime = 0;
                // stall intro if still loading game
                else
                    screenTime = -1;
            }

            // fade out cinematics
            if ((screenTime > -1) && (frame > screenTime - 1))
                outFrame += Game1.frameTime;

            // load skip
            if (outFrame < 0.8f)
            {
                // && binds tighter than ||, so skipping is allowed from 0.5 s until the fade
                // point, or on the save warning at any time after 0.5 s once loading is done. The
                // devices are read directly here, not through GlobalInputMgr, so disableInput does
                // not block skipping.
                if ((frame > 0.5f) && (frame < screenTime - 1) ||
                    (frame > 0.5f) && (loadScreen == LOAD_SAVE_WARN) && (loaded))
                {
                    var gamepadstate = GamePad.GetState(PlayerIndex.One);
                    var keyst = Keyboard.GetState(PlayerIndex.One);
                    var mouse = Mouse.GetState();
                    if ((gamepadstate.Buttons.A == ButtonState.Pressed) || 
                        (keyst.IsKeyDown(Keys.Space)) || 
                        (mouse.LeftButton == ButtonState.Pressed))
                        outFrame = 1;
                }
            }

            // Setting outFrame to 1 on skip lands here in the same Update, ending the screen
            // without a fade.
            if (outFrame >= 1)
            {
                frame = 0;
                outFrame = 0;
                loadScreen++;

                if (loadScreen >= TOTAL_SCREENS)
                {
                    GameStateManager.gameState = 2;
                }
            }
        }

        /// <summary>
        /// Loader Draw method, can have custom graphics according the Loader screen
        /// </summary>
        internal static void Draw()
        {
            // The clear runs even when the opacity check below returns early, so a fully faded
            // screen shows black.
            GraphicsDevice.Clear(new Color(0, 0, 0, 1));

            // Opacity ramps in from frame and is reduced by outFrame. For example, frame 0.4 gives
            // 0.4, and frame 4.5 with outFrame 0.5 gives 0.5.
            float a = 1;

            if (frame < 1)
                a = frame;

            if (outFrame > 0)
                a -= outFrame;
            
            if (a < 0)
                return;

            float hdFactor = ScrollManager.GetHdFactor();

            switch (loadScreen)
            {
                // studio logo
                case LOAD_SKA:
                    SpriteTools.BeginAdditive();
                    
                    // Each layer is scaled by a random 0.9–1 factor every frame to make it
                    // flicker. The blurred logo pulses between 0.5 and 1 of a through the sine
                    // term. The circle layers rotate with frame at different speeds and
                    // directions, at scales from 0.75 to 2.5.
                    SpriteTools.sprite.Draw(logoTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, logoTex.Width, logoTex.Height), new Color(1, 1, 1, a * 0.45f * Rand.GetRandomFloat(0.9f, 1)), 0, new Vector2((float)logoTex.Width, (float)logoTex.Height) / 2, 1f * hdFactor, SpriteEffects.None, 0);

                    SpriteTools.sprite.Draw(logoblurTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, logoblurTex.Width, logoblurTex.Height), new Color(1, 1, 1, a * (((float)Math.Sin(frame * 1.5f) * 0.25f) + 0.75f)* Rand.GetRandomFloat(0.9f, 1)), 0, new Vector2((float)logoblurTex.Width, (float)logoblurTex.Height) / 2, 1f * hdFactor, SpriteEffects.None, 0);
                    
                    SpriteTools.sprite.Draw(circlesTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, circlesTex.Width, circlesTex.Height), new Color(1, 1, 1, a * 0.35f * Rand.GetRandomFloat(0.9f, 1)), frame * -0.7f, new Vector2((float)circlesTex.Width, (float)circlesTex.Height) / 2, 0.75f * hdFactor, SpriteEffects.None, 0);
                    SpriteTools.sprite.Draw(circlesTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, circlesTex.Width, circlesTex.Height), new Color(1, 1, 1, a * 0.35f * Rand.GetRandomFloat(0.9f, 1)), frame * 0.6f, new Vector2((float)circlesTex.Width, (float)circlesTex.Height) / 2, 1f * hdFactor, SpriteEffects.None, 0);
                    SpriteTools.sprite.Draw(circlesTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, circlesTex.Width, circlesTex.Height), new Color(1, 1, 1, a * 0.5f * Rand.GetRandomFloat(0.9f, 1)), frame * -0.25f, new Vector2((float)circlesTex.Width, (float)circlesTex.Height) / 2, 1.35f * hdFactor, SpriteEffects.None, 0);
                    SpriteTools.sprite.Draw(circlesTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, circlesTex.Width, circlesTex.Height), new Color(1, 1, 1, a * 0.2f * Rand.GetRandomFloat(0.9f, 1)), frame * 0.2f, new Vector2((float)circlesTex.Width, (float)circlesTex.Height) / 2, 2f * hdFactor, SpriteEffects.None, 0);
                    SpriteTools.sprite.Draw(circlesTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, circlesTex.Width, circlesTex.Height), new Color(1, 1, 1, a * 0.1f * Rand.GetRandomFloat(0.9f, 1)), frame * -0.1f, new Vector2((float)circlesTex.Width, (float)circlesTex.Height) / 2, 2.5f * hdFactor, SpriteEffects.None, 0);
                    
                    SpriteTools.End();

                    break;

                case LOAD_ESRB:

                    SpriteTools.BeginAlpha();
                    SpriteTools.sprite.Draw(trrTex, ScrollManager.screenSize / 2f, new Rectangle(0, 0, trrTex.Width, trrTex.Height), new Color(1, 1, 1, a), 0, new Vector2((float)trrTex.Width, (float)trrTex.Height) / 2, 1f * hdFactor, SpriteEffects.None, 0);
                    SpriteTools.End();

                    break;

                // Save Warning
                case LOAD_SAVE_WARN:

                    if (DialogMgr.locStringsLoaded)
                    {
                        // The wrapped text is built once, after localized strings are available,
                        // and reused on later frames.
                        if (saveWarnStr == null)
                            saveWarnStr = WordWrap.Wrap(null, LocStrings.GetLocStr(335) + "\r\n\r\n" + LocStrings.GetLocStr(1038), 50, 0);

                        if (Text.loaded)
                        {
                            SpriteTools.BeginAlpha();

                            for (int i = 0; i < saveWarnStr.Length; i++)
                            {
                                // Lines are 32 units apart and the block starts length*32+50 above
                                // center. With 3 lines the offsets are -146, -114 and -82, times
                                // hdFactor.
                                Text.DrawText(saveWarnStr[i], ScrollManager.screenSize / 2f + new Vector2(0, ((saveWarnStr.Length * -32) - 50 + (i * 32)) * hdFactor), new Color(1f, 1f, 1f, a), 0.65f * hdFactor, 1);
                            }

                            SpriteTools.End();
                        }
                    }

                    // The saving indicator is drawn at screen center whether or not the text could
                    // be drawn.
                    if (InterfaceRender.loaded)
                        HUD.DrawSaving(frame, ScrollManager.screenSize / 2f, a);

                    break;
            }
        }
    }
}
