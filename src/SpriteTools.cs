using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower
{
    /// <summary>
    /// The one SpriteBatch every draw goes through, begun in the blend mode each pass needs.
    /// </summary>
    public static class SpriteTools
    {
        public static SpriteBatch sprite;

        /// <summary>
        /// ReverseSubtract takes the source times its alpha away from what is already drawn, so
        /// these draws darken. A fully clear texel changes nothing.
        /// </summary>
        static readonly BlendState subtractive = new BlendState
        {
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.SourceAlpha,
            AlphaSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One,
            AlphaDestinationBlend = Blend.One
        };

        public static void BeginAlpha()
        {
            BeginAlpha(null);
        }

        public static void BeginAlpha(Effect effect)
        {
            // NonPremultiplied suits textures whose colors are not multiplied by alpha.
            // BeginPMAlpha's AlphaBlend expects premultiplied ones. Deferred draws in call order.
            sprite.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, null, null, effect);
        }

        public static void BeginPMAlpha()
        {
            BeginPMAlpha(null);
        }

        public static void BeginPMAlpha(Effect effect)
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null, effect);
        }

        public static void BeginAdditive()
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, null, null);
        }

        public static void BeginSubtractive()
        {
            sprite.Begin(SpriteSortMode.Deferred, subtractive, SamplerState.LinearClamp, null, null);
        }

        public static void BeginOpaque()
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, null, null);
        }

        /// <summary>
        /// Every Begin needs this End before the next Begin, because SpriteBatch throws on a nested
        /// Begin.
        /// </summary>
        public static void End()
        {
            sprite.End();
        }
    }
}
