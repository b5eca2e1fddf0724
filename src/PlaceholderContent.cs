using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower
{
    /// <summary>
    /// The game's art, shaders and sounds are not shipped: an asset with no file comes back as a
    /// blank placeholder (a plain texture, a silent sound, or an effect that draws sprites plainly
    /// and takes every parameter the code sets). Assets that have a file load as usual.
    /// </summary>
    public class PlaceholderContentManager : ContentManager
    {
        public const int PLACEHOLDER_SIZE = 64;

        static byte[] effectBytes;

        public PlaceholderContentManager(IServiceProvider services, string rootDirectory)
            : base(services, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            try
            {
                return base.Load<T>(assetName);
            }
            catch (ContentLoadException)
            {
                GraphicsDevice device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
                object placeholder = null;
                if (typeof(T) == typeof(Texture2D))
                    placeholder = BlankTexture(device, PLACEHOLDER_SIZE, PLACEHOLDER_SIZE);
                else if (typeof(T) == typeof(Effect))
                    placeholder = new Effect(device, GetEffectBytes());
                else if (typeof(T) == typeof(SoundEffect))
                    placeholder = new SoundEffect(new byte[2205 * 2], 22050, AudioChannels.Mono);
                if (placeholder == null)
                    throw;
                return (T)placeholder;
            }
        }

        public static Texture2D BlankTexture(GraphicsDevice device, int width, int height)
        {
            Texture2D tex = new Texture2D(device, Math.Max(1, width), Math.Max(1, height));
            Color[] data = new Color[tex.Width * tex.Height];
            for (int i = 0; i < data.Length; i++)
                data[i] = Color.White;
            tex.SetData(data);
            return tex;
        }

        // Parameters the game's effects are given, by kind.
        static readonly string[] textureParams = { "SampleTexture", "SamplerTexture", "BaseTexture", "BloodTexture",
            "CloudsTexture", "DetailTexture", "GlowTexture", "ImgTexture" };
        static readonly string[] vector2Params = { "center", "texSize", "texTL", "texBR", "origin" };
        static readonly string[] vector3Params = { "elemColor", "elemHaze" };
        static readonly string[] boolParams = { "elemEnable" };
        static readonly string[] floatParams = { "a", "alpha", "r", "g", "b", "p", "v", "val", "varIdx", "frame",
            "bR", "bG", "bB", "tR", "tG", "tB", "bloodAlpha", "bloodSat", "brite", "burnR", "burnG", "burnB",
            "elemFac", "gamma", "gradstart", "gradend", "outFac" };

        const string PIXEL_SHADER =
            "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n" +
            "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

        /// <summary>
        /// MonoGame's own effect format (MGFX version 10, OpenGL) with one pixel shader that
        /// samples the sprite and multiplies by its colour, so SpriteBatch keeps its vertex shader.
        /// </summary>
        static byte[] GetEffectBytes()
        {
            if (effectBytes != null)
                return effectBytes;

            List<KeyValuePair<string, int>> parms = new List<KeyValuePair<string, int>>();
            parms.Add(new KeyValuePair<string, int>("SpriteTexture", 0));
            foreach (string s in textureParams) parms.Add(new KeyValuePair<string, int>(s, 0));
            foreach (string s in floatParams) parms.Add(new KeyValuePair<string, int>(s, 1));
            foreach (string s in vector2Params) parms.Add(new KeyValuePair<string, int>(s, 2));
            foreach (string s in vector3Params) parms.Add(new KeyValuePair<string, int>(s, 3));
            foreach (string s in boolParams) parms.Add(new KeyValuePair<string, int>(s, -1));

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(0); // constant buffers

            w.Write(1); // shaders
            w.Write(false); // pixel shader
            byte[] glsl = Encoding.ASCII.GetBytes(PIXEL_SHADER);
            w.Write(glsl.Length);
            w.Write(glsl);
            w.Write((byte)1); // samplers
            w.Write((byte)0); // 2D
            w.Write((byte)0); // texture slot
            w.Write((byte)0); // sampler state slot
            w.Write(false); // no state
            w.Write("ps_s0");
            w.Write((byte)0); // parameter index: SpriteTexture
            w.Write((byte)0); // constant buffers
            w.Write((byte)0); // attributes

            w.Write(parms.Count);
            foreach (KeyValuePair<string, int> pr in parms)
            {
                int kind = pr.Value;
                w.Write((byte)(kind == 0 ? 3 : kind == 1 || kind == -1 ? 0 : 1)); // class: object, scalar or vector
                w.Write((byte)(kind == 0 ? 7 : kind == -1 ? 1 : 3)); // type: texture2D, bool or single
                w.Write(pr.Key);
                w.Write(""); // semantic
                w.Write(0); // annotations
                int columns = kind == 0 ? 0 : kind == -1 ? 1 : kind;
                w.Write((byte)(kind == 0 ? 0 : 1)); // rows
                w.Write((byte)columns);
                w.Write(0); // elements
                w.Write(0); // struct members
                for (int i = 0; i < columns; i++)
                    w.Write(0f);
            }

            w.Write(1); // techniques
            w.Write("Placeholder");
            w.Write(0); // annotations
            w.Write(1); // passes
            w.Write("P0");
            w.Write(0); // annotations
            w.Write(-1); // no vertex shader
            w.Write(0); // pixel shader 0
            w.Write(false); w.Write(false); w.Write(false); // no blend, depth or rasterizer state
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();

            byte[] bodyBytes = body.ToArray();
            MemoryStream all = new MemoryStream();
            BinaryWriter aw = new BinaryWriter(all);
            aw.Write(Encoding.ASCII.GetBytes("MGFX"));
            aw.Write((byte)10);
            aw.Write((byte)0);
            int key = 17;
            foreach (byte b in bodyBytes)
                key = key * 31 + b;
            aw.Write(key);
            aw.Write(bodyBytes);
            aw.Flush();
            effectBytes = all.ToArray();
            return effectBytes;
        }
    }
}
