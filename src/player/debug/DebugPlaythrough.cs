/*
 * Debug menu category that toggles playthrough mode, starts playback and stops it, all through the
 * shared DebugMgr.playthrough object. Fire switches on the literal indices 0 to 2, matching the
 * constructor's order.
 */
using System.Text;
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.debug.playthrough;

namespace ProjectTower.player.debug
{
	public class DebugPlaythrough : DebugCategory
	{
		public DebugPlaythrough() : base()
		{
			this.item = new StringBuilder[]
			{
				new StringBuilder("playthrough mode: off"),
				new StringBuilder("play back"),
				new StringBuilder("stop playback")
			};
		}

		public override void Fire(Character c, Player p)
		{
			// Created on first use so every item below can rely on DebugMgr.playthrough being set.
			if (DebugMgr.playthrough == null)
			{
				DebugMgr.playthrough = new Playthrough();
			}
			int num = this.selItem;
			switch (num)
			{
			case 0:
				DebugMgr.playthroughActive = !DebugMgr.playthroughActive;
				if (DebugMgr.playthroughActive)
				{
					this.item[0] = new StringBuilder("playthrough mode: on");
					return;
				}
				this.item[0] = new StringBuilder("playthrough mode: off");
				return;
			case 1:
				DebugMgr.playthrough.StartPlayback(p, c);
				return;
			case 2:
				// Stopping only clears the playing flag; playthrough mode itself stays as it was.
				DebugMgr.playthrough.playing = false;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Named indices of the three items, equal to their constructor positions.
		/// </summary>
		private const int PLAYTHROUGH_MODE = 0;

		private const int PLAY_BACK = 1;

		private const int STOP_PLAY_BACK = 2;
	}
}
