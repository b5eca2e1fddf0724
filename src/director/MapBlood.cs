using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ProjectTower.map;


namespace ProjectTower.director
{
    /// <summary>
    /// Draw Blood on the floor, and tint each layer backward.
    /// </summary>
    public class MapBlood
    {
        /// <summary>
        /// The map blood layer acts as a shadowplaque on the map, and the blood layer is the actual layer that's unaffected
        /// by layering shifts
        /// </summary>
        public struct MapBloodLayer
        {
            /// <summary>
            /// The shadow texture of the map
            /// </summary>
            public RenderTarget2D mapBloodTarg;
            /// <summary>
            /// The blood texture
            /// </summary>
            public RenderTarget2D bloodTarg;
            /// <summary>
            /// Used to only draw the blood layer where its needed
            /// </summary>
            public bool[,] canDraw;

            /// <summary>
            /// The literals 7 and 5 in DrawGridCol and Add repeat these sizes and must change with
            /// them.
            /// </summary>
            public const int DRAW_GRID_WIDTH = 7;
            public const int DRAW_GRID_HEIGHT = 5;

            public const float DRAW_GRID_WIDTH_F = 7;
            public const float DRAW_GRID_HEIGHT_F = 5;


            /// <summary>
            /// MapBloodLayer is a struct, so this and ResetGrid only take effect when called on the
            /// array element itself, as mapBloodLayer[i].CreateTargs does. Called on a copy in a
            /// local variable, the new targets and grid would be lost.
            /// </summary>
            internal void CreateTargs(GraphicsDevice dev)
            {
                if (mapBloodTarg != null)
                    mapBloodTarg.Dispose();
                if (bloodTarg != null)
                    bloodTarg.Dispose();
                // Both targets match the current screen size, truncated to whole pixels. canDraw
                // starts all false, so no drop can land until cells are marked.
                mapBloodTarg = new RenderTarget2D(dev, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
                bloodTarg = new RenderTarget2D(dev, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
                canDraw = new bool[DRAW_GRID_WIDTH, DRAW_GRID_HEIGHT];

            }

            /// <summary>
            /// Requires CreateTargs first, since canDraw is null until then.
            /// </summary>
            internal void ResetGrid()
            {
                for (int x = 0; x < DRAW_GRID_WIDTH; x++)
                {
                    for (int y = 0; y < DRAW_GRID_HEIGHT; y++)
                    {
                        if (canDraw[x, y])
                        {
                            canDraw[x, y] = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws from the middle layers
        /// </summary>
        public const int BLOOD_LAYER_MID = 0;
        /// <summary>
        /// Draws from the background layers
        /// </summary>
        public const int BLOOD_LAYER_BACK = 1;

        /// <summary>
        /// Total number of individual splotches
        /// </summary>
        const int TOTAL_BLOOD_DROPS = 512;
        /// <summary>
        /// Total number of layer shadow textures
        /// </summary>
        const int TOTAL_BLOOD_LAYERS = 2;
        
        /// <summary>
        /// The blood effect that gets rendered over the map slot it was drawn on
        /// </summary>
        public static Effect mapBloodEffect;



        /// <summary>
        /// Just a little 2-texture scheme representing the blood layers. These are supposed to move with the scrollmanager.
        /// </summary>
        public static MapBloodLayer[] mapBloodLayer;

        /// <summary>
        /// The graphics device is here to recreate the above tinted layer textures when the screen resolution gets changed.
        /// </summary>
        static GraphicsDevice dev;
        
        /// <summary>
        /// The array of blood drops
        /// </summary>
        static BloodDrop[] bloodDrop;

        /// <summary>
        /// Reset the individual grid texture unit data per mapblood layer.
        /// </summary>
        public static void ResetGrids()
        {
            for (int i = 0; i < TOTAL_BLOOD_LAYERS; i++)
            {
                mapBloodLayer[i].ResetGrid();
            }
        }

        /// <summary>
        /// Reset the blood drop data.
        /// </summary>
        public static void Reset()
        {
            // Slots marked as not existing are reused by Add; the array itself is kept.
            for (int i = 0; i < bloodDrop.Length; i++)
            {
                bloodDrop[i].exists = false;
            }
        }

        /// <summary>
        /// Colours the marked cells at half alpha, the mid layer green and the back layer red. It
        /// calls no Begin or End, so a batch must already be open. Cell sizes are truncated to
        /// whole pixels, so the overlay can stop short of the right and bottom edges.
        /// </summary>
        public static void DrawGridCol()
        {
            for (int l = 0; l < TOTAL_BLOOD_LAYERS; l++)
            {
                for (int x = 0; x < 7; x++)
                {
                    for (int y = 0; y < 5; y++)
                    {
                        try
                        {
                            if (mapBloodLayer[l].canDraw[x, y])
                            {
                                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 7) * x, (int)(MapEdit.ScrollManager.screenSize.Y / 5) * y, (int)(MapEdit.ScrollManager.screenSize.X / 7), (int)(MapEdit.ScrollManager.screenSize.Y / 5)), new Color((l == 0 ? 0 : 1), l == 0 ? 1 : 0, 0, 0.5f));
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the Render target textures, based off of the screenwidth and screenheight data.
        /// </summary>
        /// <param name="dev"></param>
        public static void CreateTarg(GraphicsDevice dev)
        {
            // Replaces the whole array, so every layer starts with fresh targets and an empty
            // grid.
            mapBloodLayer = new MapBloodLayer[TOTAL_BLOOD_LAYERS];
            for (int i = 0; i < TOTAL_BLOOD_LAYERS; i++)
            {
                mapBloodLayer[i].CreateTargs(dev);
            }
        }

        /// <summary>
        /// Initialize MapBlood with the given graphics device and Content Manager
        /// </summary>
        /// <param name="_dev"></param>
        /// <param name="Content"></param>
        public static void Init(GraphicsDevice _dev, ContentManager Content)
        {
            dev = _dev;
            mapBloodEffect = Content.Load<Effect>("fx/mapblood");
            // Every slot starts with exists false.
            bloodDrop = new BloodDrop[TOTAL_BLOOD_DROPS];
        }

        #region ADD BLOOD

        /// <summary>
        /// Add a drop at the given location
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="creature"></param>
        public static void Add(Vector2 loc,int creature)
        {
            // A bloodGore setting of 1 stops new drops; existing drops still age and draw.
            if (ProjectTower.config.ConfigMgr.bloodGore == 1)
                return;

            int dropIndex = -1;
            // get distance from other units and see if you're too close
            for (int i = 0; i < bloodDrop.Length; i++)
            {
                if (bloodDrop[i].exists)
                {
                    if ((bloodDrop[i].loc - loc).LengthSquared() < 50 * 50 * 0.6f)
                        return;
                }
                else
                {
                    if (dropIndex == -1)
                    {
                        dropIndex = i;
                    }
                }
            }

            if (dropIndex == -1)
                return;

            Vector2 screenLocInDrawLayer = MapEdit.ScrollManager.GetScreenLoc(loc, 0);
            bool floor = false;
            bool wall = false;

            // Maps the layer-0 screen position to a grid cell, e.g. x 900 on a 1280-wide screen
            // gives 900 / 1280 * 7 = 4.92, which is cell 4. The cast truncates toward zero, so
            // positions up to one cell width left of or above the screen edge also land in cell 0.
            int x = (int)(screenLocInDrawLayer.X / MapEdit.ScrollManager.screenSize.X * 7);
            int y = (int)(screenLocInDrawLayer.Y / MapEdit.ScrollManager.screenSize.Y * 5);
            if (x >= 0 && y >= 0 && x < 7 && y < 5)
            {
                floor = mapBloodLayer[BLOOD_LAYER_MID].canDraw[x, y];
                wall = mapBloodLayer[BLOOD_LAYER_BACK].canDraw[x, y];
            }
            // A drop is created only if its cell is marked on at least one layer. floor comes from
            // the mid layer and wall from the back layer.
            if (wall || floor)
            {
                // wasn't too close, create the new drop here.
                int layer = character.CharCols.GetLayer(loc);
                bloodDrop[dropIndex].Init(loc, floor, wall, layer,creature);
            }
        }

        #endregion

        #region UPDATE
        /// <summary>
        /// Updates the blood drop timers.
        /// </summary>
        /// <param name="layer"></param>
        public static void Update(MapEdit.map.Layer layer)
        {
            for (int i = 0; i < bloodDrop.Length; i++)
            {
                if (bloodDrop[i].exists)
                {
                    bloodDrop[i].Update();
                }
            }
        }
        #endregion

        #region DRAW

        /// <summary>
        /// Must run before Draw each frame, since Draw samples the targets filled here. It begins
        /// its own batches, so no batch may be open on entry. It leaves the last bloodTarg bound as
        /// the render target.
        /// </summary>
        public static void Prepare(player.Player p,Effect pmaEffect)
        {
            for (int i = 0; i < TOTAL_BLOOD_LAYERS; i++)
            {
                dev.SetRenderTarget(mapBloodLayer[i].mapBloodTarg);
                dev.Clear(new Color(0, 0, 0, 0));
                SpriteTools.BeginAlpha();
                switch (i)
                {
                    case (BLOOD_LAYER_MID):
                        // indoors cross-fades two map draws. Below 1 the first call draws with
                        // weight 1 - indoors, and above 0 the second draws with weight indoors, so
                        // at 0.25 both draw, at 0.75 and 0.25.
                        if (p.camMgr.indoors < 1)
                        {
                            //draw back layer block blood
                            map.MapMgr.DrawBloodBack(5, (1 - p.camMgr.indoors), pmaEffect, p);
                        }
                        if (p.camMgr.indoors > 0)
                        {
                            //draw front layer block blood
                            map.MapMgr.DrawBloodBack(15, p.camMgr.indoors, pmaEffect, p);
                        }
                        break;
                    case (BLOOD_LAYER_BACK):
                        if (p.camMgr.indoors < 1)
                        {
                            //draw back layer block 
                            map.MapMgr.DrawBloodBack(4, (1 - p.camMgr.indoors), pmaEffect, p);
                        }
                        if (p.camMgr.indoors > 0)
                        {
                            //draw front layer block blood
                            map.MapMgr.DrawBloodBack(14, p.camMgr.indoors, pmaEffect, p);
                        }
                        break;
                }

                SpriteTools.End();

                dev.SetRenderTarget(mapBloodLayer[i].bloodTarg);
                // Color with int arguments takes byte values, so this clears to black with alpha 1
                // of 255 rather than opaque.
                dev.Clear(new Color(0, 0, 0, 1));

                // Drops are drawn additively. The mid target gets floor marks and the back target
                // gets wall marks.
                SpriteTools.BeginAdditive();
                for (int j = 0; j < bloodDrop.Length; j++)
                {
                    if (bloodDrop[j].exists)
                    {
                        bloodDrop[j].Draw(i==BLOOD_LAYER_MID?BloodDrop.TYPE_FLOOR:BloodDrop.TYPE_WALL);
                    }
                }
                SpriteTools.End();
            }
        }

        /// <summary>
        /// Draws both mark types straight into the open batch, with no target switch or Begin.
        /// </summary>
        public static void TestDraw()
        {
            for (int i = 0; i < TOTAL_BLOOD_LAYERS; i++)
            {
                for (int j = 0; j < bloodDrop.Length; j++)
                {
                    if (bloodDrop[j].exists)
                    {
                        bloodDrop[j].Draw(i==BLOOD_LAYER_MID?BloodDrop.TYPE_FLOOR:BloodDrop.TYPE_WALL);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the given blood layer as a composite of blood surfaces.
        /// Uses PMA shader to just draw it and determine alpha between the given layers.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="pLayer"></param>
        /// <param name="layerProg"></param>
        /// <param name="bloodLayer"></param>
        public static void Draw(int layer, int pLayer, float layerProg, int bloodLayer)
        {
            // layer and pLayer index layerTintData, so if either is -1 the shader is skipped and
            // the map blood target draws with plain alpha.
            if (mapBloodEffect != null && layer > -1 && pLayer > -1)
            {
                mapBloodEffect.Parameters["BloodTexture"].SetValue(mapBloodLayer[bloodLayer].bloodTarg);
                mapBloodEffect.Parameters["SamplerTexture"].SetValue(mapBloodLayer[bloodLayer].mapBloodTarg);
                mapBloodEffect.Parameters["a"].SetValue(1.0f);

                // Linear blend from pLayer toward layer, e.g. bloodSat 0.2 and 0.8 at layerProg
                // 0.5 give 0.5. The mid layer always gets full bloodAlpha; only the back layer
                // blends it the same way.
                mapBloodEffect.Parameters["bloodSat"].SetValue(map.LayerTintCatalog.layerTintData[pLayer].bloodSat +
                    ((map.LayerTintCatalog.layerTintData[layer].bloodSat - map.LayerTintCatalog.layerTintData[pLayer].bloodSat) * layerProg));
                if (bloodLayer == BLOOD_LAYER_MID)
                {
                    mapBloodEffect.Parameters["bloodAlpha"].SetValue(1.0f);
                }
                else
                {
                    mapBloodEffect.Parameters["bloodAlpha"].SetValue(map.LayerTintCatalog.layerTintData[pLayer].bloodAlpha +
                        ((map.LayerTintCatalog.layerTintData[layer].bloodAlpha - map.LayerTintCatalog.layerTintData[pLayer].bloodAlpha) * layerProg));
                }
                // Premultiplied-alpha batch, matching the PMA shader.
                SpriteTools.BeginPMAlpha(mapBloodEffect);
            }
            else
            {
                SpriteTools.BeginAlpha();
            }
            SpriteTools.sprite.Draw(mapBloodLayer[bloodLayer].mapBloodTarg, Vector2.Zero, new Rectangle(0, 0,
                mapBloodLayer[bloodLayer].mapBloodTarg.Width, mapBloodLayer[bloodLayer].mapBloodTarg.Height),
                new Color(1f, 1f, 1f, 1), 0, new Vector2(), 1f, SpriteEffects.None, 0f);
            SpriteTools.End();
        }
        #endregion

        /// <summary>
        /// Blood Drop struct that handles full lifetime of a single drop.
        /// </summary>
        struct BloodDrop
        {
            /// <summary>
            /// Time, in frames, a blood drop exists.
            /// </summary>
            const float MAX = 60;

            /// <summary>
            /// Blood type FLOOR
            /// </summary>
            public const int TYPE_FLOOR = 0;
            /// <summary>
            /// Blood type WALL
            /// </summary>
            public const int TYPE_WALL = 1;
            /// <summary>
            /// Exact world location of this blood drop.
            /// </summary>
            public Vector2 loc;

            /// <summary>
            /// r is the rotation. wallIdx and floorIdx are sprite indices, where -1 means the drop
            /// is not drawn on that surface.
            /// </summary>
            float r;
            int wallIdx;
            int floorIdx;
            float scale;
            float frame;
            int creature;
            bool allDrops;
            /// <summary>
            /// Boolean indicating whether or not the drop exists.
            /// </summary>
            public bool exists;

            /// <summary>
            /// Initialize this drop with a location, floor data, and wall data.
            /// </summary>
            /// <param name="loc"></param>
            /// <param name="floor"></param>
            /// <param name="wall"></param>
            public void Init(Vector2 loc, bool floor, bool wall,int layer,int creature)
            {
                this.loc = loc;
                frame = MAX;
                this.exists = true;
                this.creature = creature;
                allDrops = false;
                // On layers 0, 4 and 11 the drop uses its floor sprite for both surfaces. On layer
                // 7 the wall mark is dropped.
                switch (layer)
                {
                    case (0):
                    case (4):
                    case (11):
                        allDrops = true;
                        break;
                    case(7): wall = false; break; // something about this layer causes them to draw over walls.
                }
                if (wall)
                {
                    wallIdx = Rand.GetRandomInt(23, 31); // between 23,31 (wall range)
                }
                else
                {
                    wallIdx = -1;
                }
                if (floor)
                {
                    floorIdx = Rand.GetRandomInt(31, 41); // between 31,41 (floor range)
                }
                else
                {
                    floorIdx = -1;
                }

                // Rotation within ±0.1 and size within 0.8 to 1.75.
                r = Rand.GetRandomFloat(-0.1f, 0.1f);
                scale = Rand.GetRandomFloat(0.8f, 1.75f);
            }

            /// <summary>
            /// Updates the Blood drop timer
            /// </summary>
            internal void Update()
            {
                frame -= Game1.frameTime;
                // If frameTime is 1, a drop starting at 60 reaches 0 after 60 updates and is
                // removed on the 61st, since the test is strictly below 0.
                if (frame < 0)
                {
                    exists = false;
                }
            }

            internal void Draw(int type)
            {
                if(type == TYPE_WALL && wallIdx <0)
                    return;
                if(type == TYPE_FLOOR && floorIdx <0)
                    return;
                // allDrops drops draw from floorIdx on both surfaces, so without a floor index
                // they draw nothing.
                if (allDrops && floorIdx < 0)
                    return;
                // Alpha stays capped at 0.35 for nearly the whole life and only fades linearly
                // over the last 0.35 of frame, e.g. frame 0.2 gives alpha 0.2.
                float alpha = frame;
                if (alpha > 0.35f)
                    alpha = 0.35f;
                // The drop grows in over the first 0.1 of its life: frame 59.95 gives (60 - 59.95)
                // * 10 = 0.5 times scale. At exactly 60 the size is 0.
                float useScale = (frame > MAX-0.1f ? (MAX - frame) * 10 : 1) * scale;
               
                // Floor marks use depth layer 0 and wall marks use layer 5, and the size is scaled
                // by the same layer's depth.
                Vector2 screenLocInDrawLayer = type==TYPE_FLOOR?MapEdit.ScrollManager.GetScreenLoc(loc, 0):MapEdit.ScrollManager.GetScreenLoc(loc, 5);
                float scrollDepth = type == TYPE_FLOOR ? MapEdit.ScrollManager.cannedDepth[0] : MapEdit.ScrollManager.cannedDepth[5];
                // Plain wall marks are never rotated. allDrops wall marks use three times r, up to
                // ±0.3.
                float useR = type==TYPE_WALL && !allDrops ? 0:r;
                int useIdx = type==TYPE_FLOOR||allDrops?floorIdx:wallIdx;
                if (type == TYPE_WALL && allDrops)
                {
                    useR *= 3;
                }
                
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(screenLocInDrawLayer,useIdx,new Vector2(useScale,useScale)*scrollDepth,useR,0.2f,1,1,alpha);
            }
        }
    }
}
