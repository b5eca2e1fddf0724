using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.player;

namespace ProjectTower.map
{
    /// <summary>
    /// The colour presets of the map's areas (filled by layertint.LayerTintData.SetData; a cell's
    /// layer value picks one) and their use: the scene tint of the main effect, the backdrop
    /// colour, the light-map strength, the blood look and, per map layer, a brightness and a fog.
    /// </summary>
    public static class LayerTintCatalog
    {
        public const int TOTAL_LAYER_TINTS = 27;

        public static LayerTintData[] layerTintData = new LayerTintData[TOTAL_LAYER_TINTS];
        public static Texture2D parchmentTex;

        private static bool workingLayerTint;

        public class LayerTintData
        {
            public string name;
            public float tR, tG, tB;
            public float bR, bG, bB;
            public float gamma;
            public float brite;
            public float bgR, bgG, bgB;
            public float burnR, burnG, burnB;
            public bool indoors;
            public float lightMap;
            public float indoorf;
            public float bloodAlpha;
            public float bloodSat;
            public LayerTintLayer[] layer;

            /// <summary>
            /// The 24 leading floats are the tint, the base colour, gamma, brightness, ten values
            /// this version doesn't use, the backdrop colour and the burn; after the indoor flag
            /// come the light-map strength, four unused numbers, two unused floats, the indoor
            /// weight, three unused floats, then the blood alpha and saturation.
            /// </summary>
            public LayerTintData(string name,
                float tR, float tG, float tB, float bR, float bG, float bB, float gamma, float brite,
                float v8, float v9, float v10, float v11, float v12, float v13, float v14, float v15, float v16, float v17,
                float bgR, float bgG, float bgB, float burnR, float burnG, float burnB,
                bool indoors, float lightMap, float n1, float n2, float n3, float n4, float w5, float w6, float indoorf,
                float w8, float w9, float w10, float bloodAlpha, float bloodSat, LayerTintLayer[] layer)
            {
                this.name = name;
                this.tR = tR; this.tG = tG; this.tB = tB;
                this.bR = bR; this.bG = bG; this.bB = bB;
                this.gamma = gamma;
                this.brite = brite;
                this.bgR = bgR; this.bgG = bgG; this.bgB = bgB;
                this.burnR = burnR; this.burnG = burnG; this.burnB = burnB;
                this.indoors = indoors;
                this.lightMap = lightMap;
                this.indoorf = indoorf;
                this.bloodAlpha = bloodAlpha;
                this.bloodSat = bloodSat;
                this.layer = layer;
            }
        }

        /// <summary>
        /// One map layer's look in an area: the layer is drawn at brightness brite, pulled by fog
        /// toward the colour r, g, b.
        /// </summary>
        public class LayerTintLayer
        {
            public float r, g, b;
            public float brite;
            public float fog;

            public LayerTintLayer(float r, float g, float b, float brite, float fog)
            {
                this.r = r; this.g = g; this.b = b;
                this.brite = brite;
                this.fog = fog;
            }
        }

        public static void Init(ContentManager Content)
        {
            parchmentTex = Content.Load<Texture2D>("gfx/parchment");
        }

        /// <summary>
        /// Sets the scene tint of the main effect, blended from prevLayer's preset to curLayer's by
        /// layerProg.
        /// </summary>
        public static void PrepareMainEffect(Effect effect, int curLayer, int prevLayer, float layerProg, Player p)
        {
            SetEffect(effect, layerTintData[curLayer], layerTintData[prevLayer], layerProg);
        }

        /// <summary>
        /// The title and menus use the outdoor preset.
        /// </summary>
        public static void PrepareMenuEffect(Effect effect)
        {
            SetEffect(effect, layerTintData[0], layerTintData[0], 0);
        }

        private static void SetEffect(Effect effect, LayerTintData cur, LayerTintData prev, float prog)
        {
            effect.Parameters["tR"].SetValue(MathHelper.Lerp(prev.tR, cur.tR, prog));
            effect.Parameters["tG"].SetValue(MathHelper.Lerp(prev.tG, cur.tG, prog));
            effect.Parameters["tB"].SetValue(MathHelper.Lerp(prev.tB, cur.tB, prog));
            effect.Parameters["bR"].SetValue(MathHelper.Lerp(prev.bR, cur.bR, prog));
            effect.Parameters["bG"].SetValue(MathHelper.Lerp(prev.bG, cur.bG, prog));
            effect.Parameters["bB"].SetValue(MathHelper.Lerp(prev.bB, cur.bB, prog));
            effect.Parameters["burnR"].SetValue(MathHelper.Lerp(prev.burnR, cur.burnR, prog));
            effect.Parameters["burnG"].SetValue(MathHelper.Lerp(prev.burnG, cur.burnG, prog));
            effect.Parameters["burnB"].SetValue(MathHelper.Lerp(prev.burnB, cur.burnB, prog));
            effect.Parameters["gamma"].SetValue(MathHelper.Lerp(prev.gamma, cur.gamma, prog));
            effect.Parameters["brite"].SetValue(MathHelper.Lerp(prev.brite, cur.brite, prog));
            effect.Parameters["CloudsTexture"].SetValue(parchmentTex);
        }

        /// <summary>
        /// Ends the tinted scene pass: the parchment grain goes over it.
        /// </summary>
        public static void Finalize(int curLayer, int prevLayer, float layerProg, Player p = null)
        {
            DrawParchmentOnly();
        }

        /// <summary>
        /// Lays the parchment texture faintly over the whole screen, in a batch of its own.
        /// </summary>
        public static void DrawParchmentOnly()
        {
            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(parchmentTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, 0.05f));
            SpriteTools.End();
        }

        /// <summary>
        /// Layer work mode (debug): while on, the main player's area preset is shown as a swatch
        /// of its backdrop colour in the corner of the HUD batch.
        /// </summary>
        public static void BeginWorkingLayerTint()
        {
            workingLayerTint = true;
        }

        public static void EndWorkingLayerTint()
        {
            workingLayerTint = false;
        }

        public static void DrawWorkingLayerTint()
        {
            if (!workingLayerTint)
                return;
            LayerTintData d = layerTintData[PlayerMgr.GetMainPlayer().camMgr.curLayer];
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(16, 16, 64, 64), new Color(d.bgR, d.bgG, d.bgB));
        }
    }
}
