/*
 * Names the phases of a leader step as integer codes kept in one public field. Zero means idle,
 * and each data kind (sequence, message, boss, sanctuary) gets a finding code followed by a
 * writing or reading code, for write and read separately. Nothing in this class changes the state.
 */
using Steamworks;
using ProjectTower.gamestate;

namespace ProjectTower.steam
{
	public class LeaderState
	{
		/// <summary>
		/// Holds one of the LEADER_STATE constants below, 0 through 16.
		/// </summary>
		public int state;
		
		public const int LEADER_STATE_NONE = 0;
		
		public const int LEADER_STATE_FINDING_SEQ_FOR_WRITE = 1;
		public const int LEADER_STATE_WRITING_SEQ = 2;
		
		public const int LEADER_STATE_FINDING_SEQ_FOR_READ = 3;
		public const int LEADER_STATE_READING_SEQ = 4;
		
		
		public const int LEADER_STATE_FINDING_MSG_FOR_WRITE = 5;
		public const int LEADER_STATE_WRITING_MSG = 6;
		
		public const int LEADER_STATE_FINDING_MSG_FOR_READ = 7;
		public const int LEADER_STATE_READING_MSG = 8;
		
		public const int LEADER_STATE_FINDING_BOSS_FOR_WRITE = 9;
		public const int LEADER_STATE_WRITING_BOSS = 10;
		
		public const int LEADER_STATE_FINDING_BOSS_FOR_READ = 11;
		public const int LEADER_STATE_READING_BOSS = 12;
		
		public const int LEADER_STATE_FINDING_SANCTUARY_FOR_WRITE = 13;
		public const int LEADER_STATE_WRITING_SANCTUARY = 14;
		
		public const int LEADER_STATE_FINDING_SANCTUARY_FOR_READ = 15;
		public const int LEADER_STATE_READING_SANCTUARY = 16;

	}
}
