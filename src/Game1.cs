using System;
using System.IO;
using DialogEdit.dialog;
using ProjectTower.gameservices.charSequence;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.config;
using ProjectTower.game;
using ProjectTower.gamestate;
using ProjectTower.menu;
using ProjectTower.texturesheet;
using ProjectTower.particles;
using ProjectTower.hud;
using ProjectTower.character;
using ProjectTower.character.draw;
using ProjectTower.character.def;
using ProjectTower.character.trigs;
using ProjectTower.director;
using ProjectTower.map;
using ProjectTower.map.pickups;
using ProjectTower.player;
using ProjectTower.npcs;
using ProjectTower.smash;
using ProjectTower.audio;
using ProjectTower.steam;
using ProjectTower.storage;
using ProjectTower.gameservices;
using ProjectTower.gameservices.messages;
using LootEdit.loot;
using MonsterEdit.monsters;
using SkillTreeEdit.skilltree;

namespace ProjectTower
{
    /// <summary>
    /// The game: opens the window, shows the loading screens while the catalogs, data and managers
    /// load, then hands every frame to GameUpdate and GameDraw.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Both are set by the constructor. SetResolution and SetCoopTargs read them, so they work
        /// only once a Game1 exists.
        /// </summary>
        public static Game1 game;
        public static GraphicsDeviceManager graphics;

        public static float frameTime;
        public static float realTime;
        public static float slowTime;
        public static long updateTicks;
        public static bool fastForwardMode;
        public static bool needsQuit;

        public static Texture2D nullTex;
        public static int language;
        public static CharSaveList charSaveList = new CharSaveList();

        /// <summary>
        /// Counts Update calls until LoadGame runs. It stops counting once Loader.loaded is true,
        /// because the ++ sits after the &amp;&amp; check.
        /// </summary>
        int loadFrames;

        public Game1()
        {
            game = this;
            graphics = new GraphicsDeviceManager(this);
            Content = new PlaceholderContentManager(Services, "Content");
            IsMouseVisible = false;
        }

        protected override void Initialize()
        {
            // Runs before base.Initialize because that calls LoadContent, which reads the config.
            ConfigMgr.Init();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            GameConsole.Init();
            // The config must be read before SetResolution below takes its display settings from
            // it.
            ConfigMgr.Read(GraphicsDevice);
            StorageJobMgr.Init();
            SteamServiceMgr.Init();

            SpriteTools.sprite = new SpriteBatch(GraphicsDevice);
            // A 1x1 white texel: drawn with any tint, it comes out as that tint at any size.
            nullTex = new Texture2D(GraphicsDevice, 1, 1);
            nullTex.SetData(new Color[] { Color.White });

            GameDraw.mainEffect = Content.Load<Effect>("fx/main");
            GameDraw.pmaEffect = Content.Load<Effect>("fx/pma");
            GameDraw.detailBloomTintEffect = Content.Load<Effect>("fx/detailbloomtint");
            SetResolution();

            Textures.Init(Content, GraphicsDevice);
            ParticleManager.Init();
            Loader.Init(GraphicsDevice, Content);
            // Until LoadGame finishes, this state keeps every frame on the loading screens.
            GameStateManager.gameState = GameStateManager.GAME_STATE_LOADING;
        }

        /// <summary>
        /// Loads everything the game needs behind the loading screens. The managers' own Init
        /// methods do the work; the order follows what each reads from the others.
        /// </summary>
        internal void LoadGame()
        {
            GraphicsDevice dev = GraphicsDevice;
            Text.Init(dev);
            LootCatalog.Init();
            LootCatalog.ReadLoot("/enhanced/loot");
            Consumables.Init();
            MonsterCatalog.Init();
            // Both dialog files are opened from the working directory. If either is missing,
            // File.Open throws and the whole load stops there. The using disposes the reader and
            // the file.
            using (BinaryReader reader = new BinaryReader(File.Open("dialog/data/classic/dialog.zdx", FileMode.Open, FileAccess.Read)))
                DialogMgr.Read(reader, true);
            using (BinaryReader reader = new BinaryReader(File.Open("dialog/data/enhanced/dialog.zdx", FileMode.Open, FileAccess.Read)))
                DialogMgr.Read(reader, false);
            InterfaceRender.Init(Content);
            LogoRender.Init(Content);
            GameStateManager.Init();
            GlobalInputMgr.Init();
            BottomRightMessage.Init();

            CharDefMgr.Init();
            CharTrigMgr.Init();
            CharMgr.Init();
            PropCharMgr.Init();
            Creeds.Init();
            CharEffects.Init(dev, Content);
            CharCapeVertexBufferDraw.Init(dev);
            CharClothVertexBufferDraw.Init(dev);
            CharRobeVertexBufferDraw.Init(dev);

            ProjectTower.map.layertint.LayerTintData.SetData();
            LayerTintCatalog.Init(Content);
            MapBlood.Init(dev, Content);
            SaltStatueMgr.Init(Content, dev);
            SmashMgr.Init();
            MapMgr.Init(Content);
            MapMgr.ReadMaster();

            SkillTree.Init();
            LevelMgr.Init();
            NPCMgr.Init();
            PlayerStats.Init();
            InvPicker.Init();
            HairCatalog.Init();
            BeardCatalog.Init();
            ClassCatalog.Init();
            SkinCatalog.Init();
            AreaCatalog.Init();
            EyeCatalog.Init();
            SuppliesCatalog.Init();
            RuneMessage.Init();

            Sound.Init(Content);
            Music.Init();
            ProjectTower.steam.ugc.UGCManager.Initialize();
            GameServicesMgr.Init();

            PlayerMgr.Init();
            // Needs the players created by PlayerMgr.Init just above.
            PlayerMgr.player[GameStateManager.mainPlayerIdx].Activate(0);
            charSaveList.InitFields();
            CharSequenceMgr.Init(dev, Content);
            // Set last, so nothing reads the managers as ready before every Init has returned.
            // Update tries LoadGame only on the frame loadFrames reaches 2, so a load that throws
            // is not retried.
            Loader.loaded = true;
        }

        protected override void Update(GameTime gameTime)
        {
            // The first loading screen has been shown once before the load runs.
            if (!Loader.loaded && ++loadFrames == 2)
                LoadGame();

            // Also runs on the frames before LoadGame, while Loader.loaded is still false.
            GameUpdate.Update(this, gameTime);

            // Checked after the frame's update, so the frame that asks to quit still finishes.
            if (needsQuit)
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GameDraw.Draw(gameTime, GraphicsDevice);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Applies the display mode saved in the config.
        /// </summary>
        public static void SetResolution()
        {
            // Only a vSync value of 1 turns sync on.
            SetResolution(ConfigMgr.displayWidth, ConfigMgr.displayHeight, ConfigMgr.fullScreen, ConfigMgr.vSync == 1, ConfigMgr.frameRateCap);
        }

        public static void SetResolution(int width, int height, int fullScreen, bool vSync, int frameRate)
        {
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            // Any fullScreen value other than the two named ones gives a bordered window.
            graphics.IsFullScreen = fullScreen == ConfigMgr.FULLSCREEN_FULL;
            game.Window.IsBorderless = fullScreen == ConfigMgr.FULLSCREEN_BORDERLESS_WINDOWED;
            graphics.SynchronizeWithVerticalRetrace = vSync;
            game.IsFixedTimeStep = true;
            // Max keeps a cap of 0 or below from dividing by zero. A cap of 0 runs at 1 frame per
            // second, and a cap of 60 gives about 16.7 ms per frame.
            game.TargetElapsedTime = TimeSpan.FromSeconds(1.0 / Math.Max(frameRate, 1));
            graphics.ApplyChanges();

            GraphicsDevice dev = graphics.GraphicsDevice;
            // The sizes come from the device after ApplyChanges and can differ from the requested
            // ones.
            width = dev.PresentationParameters.BackBufferWidth;
            height = dev.PresentationParameters.BackBufferHeight;
            ScrollManager.totalScreenSize = new Vector2(width, height);
            ScrollManager.screenSize = ScrollManager.totalScreenSize;
            ScrollManager.UpdateCannedValues();

            // Every full-screen target is rebuilt at the new back buffer size on each call.
            GameDraw.lightTarg = new RenderTarget2D(dev, width, height);
            GameDraw.mainTarg = new RenderTarget2D(dev, width, height);
            GameDraw.backTarg = new RenderTarget2D(dev, width, height);
            GameDraw.auxTarg = new RenderTarget2D(dev, width, height);
            GameDraw.sceneTarg = new RenderTarget2D(dev, width, height);
            BossToast.toastTarg = new RenderTarget2D(dev, width, height);
            MapBlood.CreateTarg(dev);
            // Must follow the ScrollManager size set above, which SetCoopTargs halves.
            SetCoopTargs();
        }

        /// <summary>
        /// Split-screen co-op draws each player into half of the screen.
        /// </summary>
        public static void SetCoopTargs()
        {
            GraphicsDevice dev = graphics.GraphicsDevice;
            // A 1920x1080 screen gives two 960x1080 targets. An odd width drops the last column,
            // so 1365 gives 682.
            int width = (int)ScrollManager.totalScreenSize.X / 2;
            int height = (int)ScrollManager.totalScreenSize.Y;
            GameDraw.splitScreenTarg = new RenderTarget2D[] { new RenderTarget2D(dev, width, height), new RenderTarget2D(dev, width, height) };
        }
    }
}
