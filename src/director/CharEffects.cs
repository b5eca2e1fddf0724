using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectTower.director
{
    /// <summary>
    /// Pixel and character effects
    /// </summary>
    public class CharEffects
    {
        /// <summary>
        /// A noise texture used for random effects
        /// </summary>
        public static Texture2D noiseTex;

        /// <summary>
        /// This is a texture strip used for glowing light indicators for deadly pickups
        /// </summary>
        public static Texture2D glowingDeathTex;



        /// <summary>
        /// The gorifying pixel shader for the biological opponents
        /// </summary>
        public static Effect goreEffect;

        /// <summary>
        /// As goreEffect, but for mechanical characters
        /// </summary>
        public static Effect metalGoreEffect;

        /// <summary>
        /// This effect tints the opponent by the on-screen impact point
        /// </summary>
        public static Effect hitTintEffect;

        /// <summary>
        /// alpha tint effect shader
        /// </summary>
        public static Effect tintEffect;

        /// <summary>
        /// This effect particle-ifies the characters weapons when they are dropped
        /// </summary>
        public static Effect weaponGoreEffect;

        /// <summary>
        /// Used on the glowing death graphic
        /// </summary>
        public static Effect glowingDeathEffect;

        /// <summary>
        /// Used for that special salt hover
        /// </summary>
        public static Effect saltCharEffect;

        /// <summary>
        /// Blast effect used for regular blast radius as well as the boss blast.
        /// </summary>
        public static Effect blastEffect;






        /// <summary>
        /// The graphics device
        /// </summary>
        public static GraphicsDevice dev;
        /// <summary>
        /// Set to true to enable Boss Dying mode, for the special enemy death effect.
        /// </summary>
        public static bool dyingBossMode = false;

        /// <summary>
        /// Screen-space centre handed to the blast shader by DrawBlastTarg.
        /// </summary>
        public static Vector2 dyingBossCenter;

        public static float dyingBossVal;

        public const float DYING_BOSS_CAP_FRAME = 1.6f;


        /// <summary>
        /// Initialize Character Effects with the given graphics device and Content manager.
        /// </summary>
        /// <param name="_dev"></param>
        /// <param name="Content"></param>
        public static void Init(GraphicsDevice _dev, ContentManager Content)
        {
            // If any Content.Load here throws, the effects after it stay null. The Start methods
            // check their effect for null and fall back to a plain alpha batch, so drawing goes on
            // untinted.
            goreEffect = Content.Load<Effect>("fx/gorify");
            metalGoreEffect = Content.Load<Effect>("fx/metalgorify");
            hitTintEffect = Content.Load<Effect>("fx/hittint");
            weaponGoreEffect = Content.Load<Effect>("fx/weapongore");
            glowingDeathEffect = Content.Load<Effect>("fx/glowingdeath");
            blastEffect = Content.Load<Effect>("fx/blast");

            tintEffect = Content.Load<Effect>("fx/tint");
            saltCharEffect = Content.Load<Effect>("fx/saltchar");
            dev = _dev;
            noiseTex = Content.Load<Texture2D>("gfx/noise");
            glowingDeathTex = Content.Load<Texture2D>("gfx/glowingdeath");
        }

        /// <summary>
        /// This draws special copy of the given target over everything else.
        /// Best way to describe is that, when a boss dies, it draws a copy of itself that "blurs outward" in an accelerated spiral fade
        /// </summary>
        /// <param name="val"></param>
        /// <param name="baseTarg"></param>
        /// <param name="blastTarg"></param>
        public static void DrawBlastTarg(float val, RenderTarget2D baseTarg, RenderTarget2D blastTarg)
        {
            // Unlike the Start methods, this opens its own batch without ending one first, and
            // then ends it, so it expects no batch to be open. center comes from dyingBossCenter,
            // which must be set before the call. alpha is fixed at 1 and only outFac follows val.
            blastEffect.Parameters["center"].SetValue(dyingBossCenter);
            blastEffect.Parameters["alpha"].SetValue(1f);
            blastEffect.Parameters["outFac"].SetValue(val);
            blastEffect.Parameters["SampleTexture"].SetValue(blastTarg);
            blastEffect.Parameters["BaseTexture"].SetValue(baseTarg);
            SpriteTools.BeginAlpha(blastEffect);
            SpriteTools.sprite.Draw(blastTarg, Vector2.Zero, Color.White);
            SpriteTools.End();
        }


        /// <summary>
        /// Handling of the salt hover is where it's at, foo
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="a"></param>
        /// <param name="v"></param>
        public static void StartSaltTint(float r, float g, float b, float a, float v)
        {
            // An effect applies to a whole batch, so the open batch is ended first and sprites
            // queued before this call keep the previous shader. The caller must have a batch open
            // for this End to pair with. The new batch is closed by EndGore or by another Start
            // call.
            SpriteTools.End();

            if (saltCharEffect != null)
            {
                saltCharEffect.Parameters["r"].SetValue(r);
                saltCharEffect.Parameters["g"].SetValue(g);
                saltCharEffect.Parameters["b"].SetValue(b);
                saltCharEffect.Parameters["v"].SetValue(v);
                SpriteTools.BeginAlpha(saltCharEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Same pattern as StartSaltTint: end the open batch, set the tint parameters, then reopen
        /// with the effect, or with plain alpha if it failed to load.
        /// </summary>
        public static void StartHitTint(float r, float g, float b, float p)
        {
            SpriteTools.End();

            if (hitTintEffect != null)
            {
                hitTintEffect.Parameters["r"].SetValue(r);
                hitTintEffect.Parameters["g"].SetValue(g);
                hitTintEffect.Parameters["b"].SetValue(b);
                hitTintEffect.Parameters["p"].SetValue(p);
                SpriteTools.BeginAlpha(hitTintEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        public static void StartGlowingDeath(int idx, Vector2 texTL, Vector2 texBR, float val, Texture2D texture)
        {
            SpriteTools.End();
            if (glowingDeathEffect != null)
            {
                // hit stun scales according to a slower scale
                float valMod = val;
                // Two linear pieces meet at val = 1.1, with slope 5 below and slope 1 above. val
                // 1.0 gives 0, 1.05 gives 0.25, 1.1 gives 0.5 and 1.6 gives 1.0. Values under 1 go
                // negative.
                if (val < 1.1f)
                {
                    valMod = (val - 1f) * 5;
                }
                else
                {
                    valMod = 0.5f+(valMod - 1.1f);
                }
                // The index is sent as a float.
                glowingDeathEffect.Parameters["varIdx"].SetValue((float)idx);

                glowingDeathEffect.Parameters["texTL"].SetValue(texTL);
                glowingDeathEffect.Parameters["texBR"].SetValue(texBR);
                glowingDeathEffect.Parameters["frame"].SetValue(valMod);
                glowingDeathEffect.Parameters["SampleTexture"].SetValue(texture);
                glowingDeathEffect.Parameters["GlowTexture"].SetValue(glowingDeathTex);

                SpriteTools.BeginAlpha(glowingDeathEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Start the gore effect; mechanical creatures use metal gore instead.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="creature"></param>
        /// <param name="testTexture"></param>
        public static void StartGore(float p, int creature, Texture2D testTexture = null)
        {
            // Creature types 5 and 4 use the metal shader. StartMetalGore ends the batch itself,
            // so this return must stay ahead of the End below or the batch would be ended twice.
            if (creature == 5 || creature == 4)
            {
                StartMetalGore(p);
                return;
            }
            SpriteTools.End();

            if (goreEffect != null)
            {
                goreEffect.Parameters["ImgTexture"].SetValue(noiseTex);
                goreEffect.Parameters["val"].SetValue(p);
                SpriteTools.BeginAlpha(goreEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Start the metal gore effect, given this progress value
        /// </summary>
        public static void StartMetalGore(float p)
        {
            SpriteTools.End();
            if (metalGoreEffect != null)
            {
                metalGoreEffect.Parameters["val"].SetValue(p);
                metalGoreEffect.Parameters["ImgTexture"].SetValue(noiseTex);
                SpriteTools.BeginAlpha(metalGoreEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Resume regular drawing
        /// </summary>
        public static void EndGore()
        {
            // Closes whichever effect batch a Start method opened and reopens a plain alpha batch,
            // so the caller still has one open.
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Start the WeaponGore effect
        /// </summary>
        /// <param name="val"></param>
        /// <param name="elemGore"></param>
        /// <param name="elemType"></param>
        /// <param name="origin"></param>
        /// <param name="weapType"></param>
        /// <param name="weapIdx"></param>
        /// <param name="tex"></param>
        internal static void StartWeaponGore(float val, float elemGore, int elemType, Vector2 origin, int weapType, int weapIdx, Texture2D tex)
        {
            SpriteTools.End();
            if (weaponGoreEffect != null)
            {
                weaponGoreEffect.Parameters["ImgTexture"].SetValue(noiseTex);
                weaponGoreEffect.Parameters["val"].SetValue(val);
                // tex must not be null, since its pixel size goes to the shader alongside the
                // gradient distances.
                weaponGoreEffect.Parameters["texSize"].SetValue(new Vector2(tex.Width,tex.Height));
                // Fallback element colours, used when elemType matches none of the cases below.
                Vector3 elemColor = new Vector3(2, 2, 2);
                Vector3 elemHaze = new Vector3(1, -1, -1);

                
                // Defaults for weapon types with no case of their own; types 3 and 6 keep them
                // explicitly.
                float gradstart = 50;
                float gradend = 100;
                switch (weapType) // gore factors per type
                {
                    case(2): gradstart = 50; gradend = 150; break;
                    case(7):
                    case(12): gradstart = 150; gradend = 200; break;
                    case(5): gradstart = 150; gradend = 200; break;
                    case(4): gradstart = 150; gradend = 200; break;
                    case(3):break;
                    case(6):break;
                }

                
                // The size factor multiplies the per-type values. Type 7 (150, 200) with weapIdx 4
                // becomes (100.5, 134), and type 2 (50, 150) with weapIdx 3 becomes (25, 75).
                switch (weapIdx)
                {
                    case (2): // decrease for smaller weapons
                    case (4):
                    case (5):
                    case (7):
                        gradstart *= 0.67f;
                        gradend *= 0.67f;
                        break;

                    case(3): // halve for tiny extremities
                    case(6):
                        gradstart *= 0.5f;
                        gradend *= 0.5f;
                        break;
                    
                }
                
                weaponGoreEffect.Parameters["origin"].SetValue(origin);
                weaponGoreEffect.Parameters["gradstart"].SetValue(gradstart);
                weaponGoreEffect.Parameters["gradend"].SetValue(gradend);
                // When elemGore is 0 or less, elemColor, elemHaze and elemFac are not written, so
                // the effect keeps whatever the last call that set them left.
                weaponGoreEffect.Parameters["elemEnable"].SetValue(elemGore >0);

                if (elemGore > 0)
                {
                    switch (elemType)
                    {
                        case(8):
                            elemColor = new Vector3(1.2f, 1, 0.5f);
                            elemHaze = new Vector3(1, -0.5f, -0.5f);
                            break;
                        case(9):
                            elemColor = new Vector3(0.25f, 0.25f, 0.25f);
                            elemHaze = new Vector3(0, 0, 1);
                            break;
                        case(12):
                            elemColor = new Vector3(0.7f, 0.7f, 0.7f);
                            elemHaze = new Vector3(2, 1f, 0);
                            break;
                        case(11):
                            elemColor = new Vector3(-0.5f, -0.5f, -0.5f);
                            elemHaze = new Vector3(-0.5f, 0.25f, -0.5f);
                            break;
                        case(13):
                            elemColor = new Vector3(-0.5f, -0.5f, -0.5f);
                            elemHaze = new Vector3(0.25f, -0.5f, 0.25f);
                            break;
                    }

                    weaponGoreEffect.Parameters["elemColor"].SetValue(elemColor);
                    weaponGoreEffect.Parameters["elemHaze"].SetValue(elemHaze);
                    weaponGoreEffect.Parameters["elemFac"].SetValue(elemGore);

                }

                SpriteTools.BeginAlpha(weaponGoreEffect);
            }
            else
                SpriteTools.BeginAlpha();
        }

        internal static void StartTint(float bossDyingFrame)
        {
            SpriteTools.End();
            if (tintEffect != null)
            {
                float fac = 0;
                // fac drops from 1 at frame 1.0 to 0 at 1.05, and a tenth per frame past 1 is
                // subtracted on top. Frame 1.025 gives 0.5 - 0.0025 = 0.4975 and frame 1.6 gives
                // -0.06. Frames below 1 give more than 1, e.g. 0.95 gives 2.005.
                if (bossDyingFrame < 1.05f)
                {
                    fac = (1.05f - bossDyingFrame)/0.05f;
                }
                // combine additional fade for end of frame.
                fac -= ((bossDyingFrame - 1) / (10f)); // fade at rate for n frames
                // The same factor goes to all three channels.
                tintEffect.Parameters["r"].SetValue(fac);
                tintEffect.Parameters["g"].SetValue(fac);
                tintEffect.Parameters["b"].SetValue(fac);
                SpriteTools.BeginAlpha(tintEffect);
            }
            else
                SpriteTools.BeginAlpha();
            
        }
    }
}
