/*
 * Video settings level that fills its resolution list from the graphics adapter and its other
 * choices from ConfigMgr when Init runs. Each item's selX holds the chosen option index. On apply,
 * Select turns the resolution index into a size through displayModes and the frame-rate index into
 * a rate through GetFrameRateSelect. It then passes width, height, fullscreen mode, vsync and
 * frame rate to the AcceptVideo level at menuLevel[21] and transitions there. Init must run before
 * apply, since displayModes stays null until then. Back and cancel go to level 17 when gameState
 * is 1, otherwise to level 19.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.hud;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.audio;
namespace ProjectTower.menu.levels
{
	public class VideoOptions : MenuLevel
	{
		public const int RESOLUTION = 0;
		public const int FULLSCREEN = 1;
		public const int FRAMERATE = 2;
		public const int VSYNC = 3;
		public const int APPLY = 4;
		public const int GO_BACK = 5;

		public const int VSYNC_ON = 0;
		public const int VSYNC_OFF = 1;
		/// <summary>
		/// Stays null until Init fills it; Select indexes it using item[0].selX.
		/// </summary>
		private List<Point> displayModes = null;

		public int width;
		public int height;

		public int fullscreen;
		public bool vsyncOn;
		public int framerate;

		public VideoOptions()
		{
			title = DialogEdit.LocStrings.GetLocString(231);
			StringBuilder refreshRateList = DialogEdit.LocStrings.GetLocString(1117);
			// The resolution item starts empty and is rebuilt by Init from the adapter's modes.
			item = new MenuItem[]{ new MenuItem(RESOLUTION, ""),
					new MenuItem(FULLSCREEN, new string[]{ DialogEdit.LocStrings.GetLocStr(232) + " " + DialogEdit.LocStrings.GetLocStr(233), DialogEdit.LocStrings.GetLocStr(232) + " " + DialogEdit.LocStrings.GetLocStr(234), DialogEdit.LocStrings.GetLocStr(232) + " " + DialogEdit.LocStrings.GetLocStr(1074)}),
					new MenuItem(FRAMERATE, new string[12]{ refreshRateList + " " + 60.ToString(), refreshRateList + " " + 72.ToString(), refreshRateList + " " + 85.ToString(), refreshRateList + " " + 90.ToString(), refreshRateList + " " + 100.ToString(), refreshRateList + " " + 120.ToString(), refreshRateList + " " + 144.ToString(), refreshRateList + " " + 165.ToString(), refreshRateList + " " + 170.ToString(), refreshRateList + " " + 180.ToString(), refreshRateList + " " + 240.ToString(), refreshRateList + " " + 360.ToString() }),
					new MenuItem(VSYNC, new string[]{ DialogEdit.LocStrings.GetLocString(1119)?.ToString() + " " + DialogEdit.LocStrings.GetLocStr(234), DialogEdit.LocStrings.GetLocString(1119)?.ToString() + " " + DialogEdit.LocStrings.GetLocStr(233)} ),
					new MenuItem(APPLY, DialogEdit.LocStrings.GetLocStr(244)),
					new MenuItem(GO_BACK, DialogEdit.LocStrings.GetLocStr(223))};
			showTitle = true;
		}

		/// <summary>
		/// Keeps only modes at least 1280 wide; on an adapter with none, it falls back to every
		/// mode.
		/// </summary>
		public static List<Point> GetResolutions(GraphicsDevice dev)
		{
			List<Point> displayModes = new List<Point>();
			DisplayModeCollection modes = dev.Adapter.SupportedDisplayModes;
			foreach (DisplayMode mode in modes)
			{
				//only add resolutions that are at least 1280 pixels wide
				if (mode.Width >= 1280)
				{
					displayModes.Add(new Point(mode.Width, mode.Height));
				}
			}
			//if there are no display modes big enough, add every resolution
			if (displayModes.Count == 0)
			{
				foreach (DisplayMode mode in modes)
				{
					displayModes.Add(new Point(mode.Width, mode.Height));
				}
			}

			return displayModes;
		}

		public void Init()
		{
			List<string> resolutions = new List<string>();

			displayModes = GetResolutions(SpriteTools.sprite.GraphicsDevice);

			//find matching resolution
			int selectResolution = 0;
			// If the configured size is not listed, index 0 stays selected; if it appears more
			// than once, the last match wins.
			for (int i = 0; i < displayModes.Count; i++)
			{
				if (ConfigMgr.displayWidth == displayModes[i].X && ConfigMgr.displayHeight == displayModes[i].Y)
				{
					selectResolution = i;
				}
				//add a string for the resolution of the current display mode
				resolutions.Add(displayModes[i].X + " x " + displayModes[i].Y);
			}

			// The item is replaced on each Init, so its selX is set again right after.
			item[0] = new MenuItem(RESOLUTION, resolutions.ToArray());
			item[0].selX = selectResolution;
			// ConfigMgr.fullScreen is used directly as the index into the three fullscreen labels.
			item[FULLSCREEN].selX = ConfigMgr.fullScreen;

			// Option 0 means vsync on: a ConfigMgr.vSync of 0 selects option 1 and any other value
			// selects option 0, matching newVsyncOn = selX == 0 in Select.
			item[VSYNC].selX = ((ConfigMgr.vSync == 0)?(1):(0));
			// An unlisted cap selects option 0, which is 60.
			item[FRAMERATE].selX = GetSelectIdxFrameRate(ConfigMgr.frameRateCap);
		}

		public override void SelectedUpdate(ProjectTower.player.Player p)
		{
			base.SelectedUpdate(p);
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			switch (selected)
			{
				case APPLY:
					int w = 0;
					int h = 0;

					bool newVsyncOn = true;
					int newFramerate = 60;

					w = displayModes[item[0].selX].X;
					h = displayModes[item[0].selX].Y;

					// Option 0 of the vsync item means on, per VSYNC_ON.
					newVsyncOn = (item[VSYNC].selX == 0);

					newFramerate = GetFrameRateSelect(item[2].selX);

					// w and h come from a listed display mode, so the first test holds for any
					// real mode, and the vsync and frame-rate tests decide only when a size is
					// zero.
					if ((w != 0 && h != 0)
					|| (vsyncOn != newVsyncOn)
					|| (ConfigMgr.frameRateCap != newFramerate))
					{
						((AcceptVideo)p.menuMgr.menuLevel[21]).Init(w, h, item[FULLSCREEN].selX, newVsyncOn, newFramerate);
						p.menuMgr.DoLevelTrans(21);
					}
					break;
				case GO_BACK:
					if (GameStateManager.gameState == 1)
					{
						p.menuMgr.DoLevelTrans(17);
					}
					else
					{
						p.menuMgr.DoLevelTrans(19);
					}
					break;
				// Frame rate and vsync need no action on select; their choices stay in selX and
				// are read only when apply is chosen.
				case FRAMERATE:
					break;
				case VSYNC:
					break;
				default:
					break;
			}
			base.Select(p, o);
		}

		public override void Cancel(ProjectTower.player.Player p, int o)
		{
			if (GameStateManager.gameState == 1)
			{
				p.menuMgr.DoLevelTrans(17);
			}
			else
			{
				p.menuMgr.DoLevelTrans(19);
			}
			base.Cancel(p, o);
		}

		//get frame rate from menu selected index
		private int GetFrameRateSelect(int menuIdx)
		{
			// Index 0 and any unknown index both give 60.
			switch (menuIdx)
			{
				case 0: return 60;
				case 1: return 72;
				case 2: return 85;
				case 3: return 90;
				case 4: return 100;
				case 5: return 120;
				case 6: return 144;
				case 7: return 165;
				case 8: return 170;
				case 9: return 180;
				case 10: return 240;
				case 11: return 360;
				default: return 60;
			}
		}

		/// <summary>
		/// The inverse of GetFrameRateSelect; an unlisted rate such as 75 maps to index 0, so it
		/// shows as 60 and applying would pass 60.
		/// </summary>
		private int GetSelectIdxFrameRate(int framerate)
		{
			switch (framerate)
			{
				case 60: return 0;
				case 72: return 1;
				case 85: return 2;
				case 90: return 3;
				case 100: return 4;
				case 120: return 5;
				case 144: return 6;
				case 165: return 7;
				case 170: return 8;
				case 180: return 9;
				case 240: return 10;
				case 360: return 11;
				default: return 0;
			}
		}
	}
}
