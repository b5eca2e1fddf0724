/*
 * Owns the array of menu screens indexed by the LEVEL_ constants, tracks the current screen, and
 * runs a timed transition state machine between screens. DoLevelTrans and DoSpecialTrans start a
 * transition only when none is running. Update advances transFrame, switches curLev once a
 * fade-out passes 1, and after a whole-menu fade-out starts or loads a game. Update then calls
 * every level, and Draw draws each level whose alpha is above zero, followed by the full-screen
 * fade and the keyboard overlay.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MapEdit;

using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.hud.notes;
using ProjectTower.menu.levels;
using ProjectTower.player;
using ProjectTower.steam;
using ProjectTower.storage;
using ProjectTower.texturesheet;

using Microsoft.Xna.Framework.Input;

using DialogEdit;
using ProjectTower.particles;

using Steamworks;
using ProjectTower.debug;
using ProjectTower.menu.levels.options;
using ProjectTower.settings;

namespace ProjectTower.menu
{
	public class MenuMgr
	{
		public MenuLevel[] menuLevel;

		public const int LEVEL_PRESSSTART = 0;
		public const int LEVEL_MAIN = 1;
		public const int LEVEL_QUIT_YOU_SURE = 2;
		public const int LEVEL_CREATE_CHARACTER = 3;
		public const int LEVEL_SELECT_CLASS = 4;
		public const int LEVEL_SELECT_SKIN = 5;
		public const int LEVEL_SELECT_HAIR = 6;
		public const int LEVEL_SELECT_HAIR_COLOR = 7;
		public const int LEVEL_SELECT_EYE_COLOR = 8;
		public const int LEVEL_SELECT_SKIN_CLASS = 9;
		public const int LEVEL_SELECT_NAME = 10;
		public const int LEVEL_VENTURE_FORTH = 11;
		public const int LEVEL_CANCEL_CREATE = 12;
		public const int LEVEL_SELECT_BEARD = 13;
		public const int LEVEL_SELECT_BEARD_COLOR = 14;

		public const int LEVEL_CHAR_LIST_LEVEL = 15;
		public const int LEVEL_NAME_CHARACTER = 16;
		public const int LEVEL_PAUSE = 17;
		public const int LEVEL_END_GAME_YOU_SURE = 18;
		public const int LEVEL_OPTIONS = 19;
		public const int LEVEL_OPTIONS_VIDEO = 20;
		public const int LEVEL_OPTIONS_ACCEPT_VIDEO = 21;
		public const int LEVEL_PAX_DEMO_CHARS = 22;
		public const int LEVEL_MENU_NOTES = 23;
		public const int LEVEL_BESTIARY = 24;
		public const int LEVEL_BESTIARY_BEAST = 25;
		public const int LEVEL_DELETE_CHAR_YOU_SURE = 26;
		public const int LEVEL_REALLY_DELETE_CHAR_YOU_SURE = 27;
		public const int LEVEL_AUDIO = 28;
		public const int LEVEL_SELECT_SUPPLIES = 29;
		public const int LEVEL_LANGUAGE_OPTIONS = 30;
		public const int LEVEL_CHANGE_LANGUAGE = 31;
		public const int LEVEL_GAME_OPTIONS = 32;
		public const int LEVEL_CHALLENGE_OPTIONS = 33;
		public const int LEVEL_CONTROLS = 34;
		public const int LEVEL_KEY_MAPPING = 35;
		public const int LEVEL_REMAP_KEY = 36;
		public const int LEVEL_KEY_CONTROLS = 37;
		public const int LEVEL_ACCEPT_SAME_KEY_YOU_SURE = 38;
		public const int LEVEL_RESET_KEYS_YOU_SURE = 39;
		public const int LEVEL_TEXTURE_PACK_LIST = 40;
		public const int LEVEL_SELECT_COMBAT_ENHANCED = 41;
        public const int LEVEL_QUIT_TO_DESKTOP = 42;
        public const int LEVEL_SET_RANDOMIZER_SEED = 43;

        /// <summary>
        /// Must be one more than the highest LEVEL_ index; Update calls every element, so each
        /// index below this must be filled by Init.
        /// </summary>
        public const int TOTAL_LEVELS = 43 + 1;


		public int curLev;

		public const int TRANS_NONE = 0;    // No transition
		public const int TRANS_OUT = 1;     // From level in
		public const int TRANS_IN = 2;      // To level in
		public const int TRANS_ALL_OUT = 3; // All menu fade out
		public const int TRANS_ALL_IN = 4;  // All menu fade in

		public int transMode;

		public MenuKeys keys;

		public float transFrame;
		public int transLevel;

		/// <summary>
		/// Chooses the action that runs when a whole-menu fade-out completes.
		/// </summary>
		public int transSpecial;
		public const int SPECIAL_NEW_GAME = 0;
		public const int SPECIAL_LOAD_GAME = 1;

		private Player p;

		public MenuMgr(Player p)
		{
			this.p = p;

			Init();
		}

		// Language ask for menu selected options
		public void Init(bool language = false)
		{
            // With language true, the existing array is reused: Options, LanguageOptions,
            // ChangeLanguage, keys and the transition state are kept, and every other level is
            // rebuilt.
            if (!language)
            {
                menuLevel = new MenuLevel[TOTAL_LEVELS];
            }
            
			menuLevel[LEVEL_PRESSSTART] = new PressStart();
			menuLevel[LEVEL_MAIN] = new Main();
			menuLevel[LEVEL_QUIT_YOU_SURE] = new QuitYouSure();
			menuLevel[LEVEL_CREATE_CHARACTER] = new CreateCharacter();
			menuLevel[LEVEL_SELECT_CLASS] = new SelectClass();
			menuLevel[LEVEL_SELECT_SKIN] = new SelectSkin();
			menuLevel[LEVEL_SELECT_HAIR] = new SelectHair();
			menuLevel[LEVEL_SELECT_HAIR_COLOR] = new SelectHairColor();
			menuLevel[LEVEL_SELECT_EYE_COLOR] = new SelectEyeColor();
			menuLevel[LEVEL_SELECT_SKIN_CLASS] = new SelectSkinClass();
			menuLevel[LEVEL_SELECT_NAME] = new SelectName();
			menuLevel[LEVEL_VENTURE_FORTH] = new levels.createCharacter.VentureForth();
			menuLevel[LEVEL_CANCEL_CREATE] = new levels.createCharacter.CancelCreate();
			menuLevel[LEVEL_SELECT_BEARD] = new SelectBeard();
			menuLevel[LEVEL_SELECT_BEARD_COLOR] = new SelectBeardColor();
			menuLevel[LEVEL_CHAR_LIST_LEVEL] = new levels.createCharacter.CharListLevel();
			menuLevel[LEVEL_NAME_CHARACTER] = new NameCharacter();
			menuLevel[LEVEL_PAUSE] = new Pause();
			menuLevel[LEVEL_END_GAME_YOU_SURE] = new EndGameYouSure(p);
            if (!language)
            {
                menuLevel[LEVEL_OPTIONS] = new Options();
            }
			menuLevel[LEVEL_OPTIONS_VIDEO] = new VideoOptions();
			menuLevel[LEVEL_OPTIONS_ACCEPT_VIDEO] = new AcceptVideo();
			menuLevel[LEVEL_PAX_DEMO_CHARS] = new levels.createCharacter.PaxDemoChars();
			menuLevel[LEVEL_MENU_NOTES] = new MenuNotes();
			menuLevel[LEVEL_BESTIARY] = new Bestiary();
			menuLevel[LEVEL_BESTIARY_BEAST] = new BestiaryBeast();
			menuLevel[LEVEL_DELETE_CHAR_YOU_SURE] = new DeleteCharYouSure(p);
			menuLevel[LEVEL_REALLY_DELETE_CHAR_YOU_SURE] = new ReallyDeleteCharYouSure(p);
			menuLevel[LEVEL_AUDIO] = new AudioOptions();
			menuLevel[LEVEL_SELECT_SUPPLIES] = new SelectSupplies();			
            if (!language)
            {
                menuLevel[LEVEL_LANGUAGE_OPTIONS] = new LanguageOptions();
                menuLevel[LEVEL_CHANGE_LANGUAGE] = new ChangeLanguage(p);
            }
			menuLevel[LEVEL_GAME_OPTIONS] = new GameOptions();
			menuLevel[LEVEL_ACCEPT_SAME_KEY_YOU_SURE] = new AcceptSameKeyYouSure();
			menuLevel[LEVEL_CHALLENGE_OPTIONS] = new SelectChallenge();
			menuLevel[LEVEL_CONTROLS] = new ControlsOptions();
			menuLevel[LEVEL_KEY_MAPPING] = new levels.options.KeyMapping();
			menuLevel[LEVEL_REMAP_KEY] = new levels.options.RemapKey();
			menuLevel[LEVEL_KEY_CONTROLS] = new levels.options.KeyControls();
			menuLevel[LEVEL_RESET_KEYS_YOU_SURE] = new levels.options.ResetKeysYouSure();
			menuLevel[LEVEL_TEXTURE_PACK_LIST] = new levels.ugc.TexturePackList();
			menuLevel[LEVEL_SELECT_COMBAT_ENHANCED] = new SelectEnhancedCombat();
			// The default skin and hair selections are reapplied on every Init, including a
			// language rebuild.
			menuLevel[LEVEL_SELECT_SKIN].selected = 5;
			menuLevel[LEVEL_SELECT_HAIR].selected = 2;
			menuLevel[LEVEL_QUIT_TO_DESKTOP] = new QuitToDesktop(p);
            menuLevel[LEVEL_SET_RANDOMIZER_SEED] = new SetRandomizerSeed();
            if (!language)
            {
                keys = new MenuKeys();
            }
			if (!language)
			{
				transMode = TRANS_IN;
			}
			if (!language)
			{
				transFrame = 0;
			}
		}

		/// <summary>
		/// Ignored while any transition runs. It normally fades the current level out; if the
		/// target's showParent is the current level, it switches at once and only fades in.
		/// </summary>
		public void DoLevelTrans(int level)
		{
			if (transMode == TRANS_NONE)
			{
				transLevel = level;
				transMode = TRANS_OUT;
				transFrame = 0;

				if (menuLevel[level].showParent == curLev)
				{
					curLev = level;
					transMode = TRANS_IN;
					transFrame = 0;
				}
			}
		}

		/// <summary>
		/// transLevel is not set here, so the level reached after the fade is whichever level the
		/// last DoLevelTrans chose.
		/// </summary>
		public void DoSpecialTrans(int level)
		{
			if (transMode == TRANS_NONE)
			{
				transSpecial = level;
				transMode = TRANS_ALL_OUT;
				transFrame = 0;
			}
		}

		public void Update()
		{
			// arrowHighlight decays toward zero by real time from either sign and is clamped so it
			// never crosses zero.
			if (Text.arrowHighlight > 0)
			{
				Text.arrowHighlight -= Game1.realTime;

				if (Text.arrowHighlight < 0)
				{
					Text.arrowHighlight = 0;
				}
			}

			if (Text.arrowHighlight < 0)
			{
				Text.arrowHighlight += Game1.realTime;

				if (Text.arrowHighlight > 0)
				{
					Text.arrowHighlight = 0;
				}
			}

			if (GuideStuff.keyboardActive)
			{
				GuideStuff.keyboardFrame += Game1.frameTime;
				// Wrapping keeps keyboardFrame in 0 to 2π; Draw uses it as a rotation angle and a
				// fade timer.
				if (GuideStuff.keyboardFrame > MathHelper.TwoPi)
				{
					GuideStuff.keyboardFrame -= MathHelper.TwoPi;
				}
			}

			switch (transMode)
			{
				case TRANS_OUT:
					transFrame += Game1.frameTime;

					// Fade-out runs four times faster when returning to the parent or moving to a
					// sibling with the same parent, and up to seven times faster during play.
					if (menuLevel[curLev].showParent == transLevel ||
						(menuLevel[transLevel].showParent > -1 && menuLevel[transLevel].showParent == menuLevel[curLev].showParent))
					{
						transFrame += Game1.frameTime * 3f;
					}

					if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
					{
						transFrame += Game1.frameTime * 3f;
					}

					if (transFrame > 1f)
					{
						// Returning to the parent skips the fade-in and ends the transition at
						// once.
						if (menuLevel[curLev].showParent == transLevel)
						{
							curLev = transLevel;
							transMode = TRANS_NONE;
							transFrame = 0;
						}
						else
						{
							// Entering character creation from the intro switches to the menu
							// state; going back to main from the menu returns to the intro and
							// restarts the logo animation.
							if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
							{
								if (transLevel == LEVEL_CREATE_CHARACTER) // NEW GAME
								{
									GameStateManager.gameState = GameStateManager.GAME_STATE_MENU;
								}
							}
							else if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU)
							{
								if (transLevel == LEVEL_MAIN)
								{
									GameStateManager.gameState = GameStateManager.GAME_STATE_MENU_INTRO;
									LogoRender.drawFrame = -1;
									LogoRender.drawAlpha = 0;
								}
							}

							curLev = transLevel;
							transFrame = 0;
							transMode = TRANS_IN;
							menuLevel[curLev].scroll = 0;
						}
					}
					break;
				case TRANS_ALL_OUT:
					// Once complete, curLev is set and the new game or load starts before the
					// fade-in; any other transSpecial value only fades back in.
					transFrame += Game1.frameTime;

					if (transFrame > 1f)
					{
						curLev = transLevel;
						transFrame = 0;
						transMode = TRANS_ALL_IN;

						switch (transSpecial)
						{
							case SPECIAL_NEW_GAME:
								NewGameManager.NewGame(p);
								break;
							case SPECIAL_LOAD_GAME:
								NewGameManager.LoadGame(p, GameStateManager.GetMainPlayer().dataIdx);
								break;
						}
					}
					break;
				case TRANS_IN:
				case TRANS_ALL_IN:
					// In menu states, every frame of the fade-in resets the selection to the first
					// item (sel 1, others 0) and the scroll to 100, so any selection change made
					// during the fade is overwritten.
					if (GameStateManager.gameState == GameStateManager.GAME_STATE_MENU ||
						GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
					{
						menuLevel[curLev].selected = 0;
						menuLevel[curLev].scroll = menuLevel[curLev].selectedScroll = 100f;

						for (int i = 0; i < menuLevel[curLev].item.Length; i++)
						{
							if (i == 0)
							{
								menuLevel[curLev].item[i].sel = 1f;
							}
							else
							{
								menuLevel[curLev].item[i].sel = 0f;
							}
						}
					}

					// In the intro, a fade-in does not advance until the logo animation passes
					// drawFrame 3.
					if (transMode == TRANS_IN && GameStateManager.gameState == GameStateManager.GAME_STATE_MENU_INTRO)
					{
						if (LogoRender.drawFrame > 3f)
						{
							transFrame += Game1.frameTime;
						}
					}
					else
					{
						transFrame += Game1.frameTime;
					}

					// During play, fade-in runs four times faster, and option-scroll levels are
					// pinned to 520 times the HD factor with the first item selected.
					if (GameStateManager.gameState == GameStateManager.GAME_STATE_PLAYING)
					{
						transFrame += Game1.frameTime * 3;

						if (menuLevel[curLev].optionScroll)
						{
							menuLevel[curLev].scroll = menuLevel[curLev].selectedScroll = 520f * ScrollManager.GetHdFactor();
							menuLevel[curLev].selected = 0;
						}
					}
                    // Child levels fade in an extra three times faster.
                    if (transMode == TRANS_IN && menuLevel[curLev].showParent > -1)
                    {
                        transFrame += Game1.frameTime * 3;
                    }

					if (transFrame > 1f)
					{
						transMode = TRANS_NONE;
					}
					break;
			}

			// Every level updates each frame, not only the current one.
			for (int i = 0; i < menuLevel.Length; i++)
			{
				menuLevel[i].Update(p, i);
			}
		}

		internal void Draw(float scale, Rectangle dRect)
		{
			if (DebugMgr.trailerMode)
				return;

			// An exception in one level's Draw is logged and skips the levels after it for that
			// frame; the fade and the overlay still draw.
			try
			{
				for (int i = 0; i < menuLevel.Length; i++)
				{
					if (menuLevel[i].alpha > 0)
					{
						menuLevel[i].Draw(this.p, scale, dRect);
					}
				}
			}
			catch (Exception e)
			{
				GameConsole.WriteLine(e.StackTrace);
			}

			float hdFac = ScrollManager.GetHdFactor();

			float a = 0f;

			// Overlay alpha rises from 0 to 1 during ALL_OUT and falls from 1 to 0 during ALL_IN,
			// so it is fully opaque when the game starts or loads.
			if (transMode == MenuMgr.TRANS_ALL_OUT)
			{
				a = transFrame;
			}
			if (transMode == MenuMgr.TRANS_ALL_IN)
			{
				a = 1f - transFrame;
			}

			if (a > 0f)
			{
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, a));
			}

			if (GuideStuff.keyboardActive)
			{
				// Fades in over half a unit and out after 3: a keyboardFrame of 0.25 gives 0.5,
				// 3.5 gives 0.5, and 4 or more draws nothing until the wrap at 2π.
				float frame = GuideStuff.keyboardFrame * 2f;
				if (frame > 1f)
				{
					frame = 1f;
				}
				if (GuideStuff.keyboardFrame > 3f)
				{
					frame -= GuideStuff.keyboardFrame - 3f;
				}

				if (frame > 0f)
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.screenSize / 2f, 0, new Vector2(1f, 1f) * 1.75f * hdFac, 0, 0, 0, 0, 1f * frame);
					// Two copies of the same sprite spin in opposite directions around their
					// center, the second one smaller and at quarter alpha.
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.screenSize / 2f, new Rectangle?(new Rectangle(768, 64, 128, 128)), new Color(1f, 1f, 1f, 1f * frame), GuideStuff.keyboardFrame, new Vector2(128f, 128f) / 2f, 1f * hdFac, SpriteEffects.None, 1f);
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.screenSize / 2f, new Rectangle?(new Rectangle(768, 64, 128, 128)), new Color(1f, 1f, 1f, 0.25f * frame), -GuideStuff.keyboardFrame, new Vector2(128f, 128f) / 2f, 0.8f * hdFac, SpriteEffects.None, 1f);
				}
			}
		}

		private StringBuilder[] versionStr;
		private bool prevOnline;

		public void DrawVersionInfo()
		{
			if (DebugMgr.trailerMode)
				return;

			// The cached strings are rebuilt only on first use or when the Steam status changes,
			// not every frame.
			if (versionStr == null ||
				prevOnline != SteamServiceMgr.steamInitialized)
			{
				prevOnline = SteamServiceMgr.steamInitialized;

				if (!ReleaseNotes.inited)
				{
					ReleaseNotes.Read();
				}

				versionStr = new StringBuilder[2]
				{
					new StringBuilder("Ver. " + ReleaseNotes.notes[0]),
					new StringBuilder(SteamServiceMgr.steamInitialized ? "Online" : "Offline")
				};
			}

			float hdFac = ScrollManager.GetHdFactor();
			float off = 90f * hdFac;

			if (versionStr != null)
			{
				for (int i = 0; i < versionStr.Length; i++)
				{
					// Lines stack upward from the bottom-right corner: at an HD factor of 1, the
					// version line sits at screenSize minus (90, 120) and the status line at
					// screenSize minus (90, 90).
					Text.DrawText(versionStr[i], ScrollManager.screenSize - new Vector2(off, off + ((versionStr.Length - 1 - i) * 30 * hdFac)), new Color(1f, 1f, 1f, 0.5f), 0.45f * hdFac, TextAlign.Right, null, 6);
				}
			}
		}

		/// <summary>
		/// Forwards to the create-character level, which Init always sets to a CreateCharacter.
		/// </summary>
		internal void PrepareCreateCharacter(Player p, GraphicsDevice GraphicsDevice)
		{
			(menuLevel[LEVEL_CREATE_CHARACTER] as CreateCharacter).PrepareCreateCharacter(p, GraphicsDevice);
		}
	}
}
