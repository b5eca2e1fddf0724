// Stands in for the Steamworks.NET binding's SteamUserStats: the user's stats and achievements,
// global stats and leaderboards, kept in the local folder of SteamAPI ("steamlocal"). Stats and
// achievements are written to stats.txt by StoreStats; each leaderboard is a file <name>.board
// holding one line per user: steam id, score and the uploaded details.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamUserStats
	{
		class Entry
		{
			public ulong id;
			public int score;
			public int rank;
			public int[] details;
		}

		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly HashSet<string> achieved = new HashSet<string>();
		static readonly List<string> boards = new List<string>();
		static readonly List<List<Entry>> downloads = new List<List<Entry>>();

		static string StatsPath { get { return Path.Combine(SteamAPI.dir, "stats.txt"); } }

		internal static void Load()
		{
			lock (SteamAPI.sync)
			{
				stats.Clear();
				achieved.Clear();
				if (!File.Exists(StatsPath)) return;
				foreach (string line in File.ReadAllLines(StatsPath))
				{
					string[] s = line.Split('\t');
					if (s[0] == "ach") achieved.Add(s[1]);
					else stats[s[1]] = int.Parse(s[2]);
				}
			}
		}

		public static bool RequestCurrentStats()
		{
			SteamAPI.Post(new UserStatsReceived_t());
			return true;
		}

		// With no stat schema here, every stat exists and starts at 0.
		public static bool GetStat(string pchName, out int pData)
		{
			lock (SteamAPI.sync) stats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			lock (SteamAPI.sync) stats[pchName] = nData;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			lock (SteamAPI.sync) pbAchieved = achieved.Contains(pchName);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			lock (SteamAPI.sync) achieved.Add(pchName);
			return true;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			lock (SteamAPI.sync)
			{
				stats.Clear();
				if (bAchievementsToo) achieved.Clear();
			}
			return true;
		}

		public static bool StoreStats()
		{
			List<string> lines = new List<string>();
			lock (SteamAPI.sync)
			{
				foreach (KeyValuePair<string, int> s in stats) lines.Add("stat\t" + s.Key + "\t" + s.Value);
				foreach (string a in achieved) lines.Add("ach\t" + a);
				File.WriteAllLines(StatsPath, lines);
			}
			SteamAPI.Post(new UserStatsStored_t());
			return true;
		}

		public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
		{
			return SteamAPI.PostResult(new GlobalStatsReceived_t());
		}

		// The local users are this one, so a global total is the user's own stat.
		public static bool GetGlobalStat(string pchStatName, out long pData)
		{
			int val;
			GetStat(pchStatName, out val);
			pData = val;
			return true;
		}

		// Only the running total is kept, with no day-by-day log: it fills today's slot (0) and
		// clears the earlier days. Returns the number of days set.
		public static int GetGlobalStatHistory(string pchStatName, long[] pData, uint cubData)
		{
			int days = Math.Min(pData.Length, (int) (cubData / 8));
			if (days == 0) return 0;
			Array.Clear(pData, 0, days);
			GetGlobalStat(pchStatName, out pData[0]);
			return 1;
		}

		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			lock (SteamAPI.sync)
			{
				if (!boards.Contains(pchLeaderboardName)) boards.Add(pchLeaderboardName);
				SteamLeaderboard_t h = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong) boards.IndexOf(pchLeaderboardName) + 1 };
				return SteamAPI.PostResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = h, m_bLeaderboardFound = 1 });
			}
		}

		public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
		{
			lock (SteamAPI.sync) return boards[(int) hSteamLeaderboard.m_SteamLeaderboard - 1];
		}

		public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
		{
			lock (SteamAPI.sync) return ReadBoard(hSteamLeaderboard).Count;
		}

		// ForceUpdate: the user's one entry on the board is replaced.
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			lock (SteamAPI.sync)
			{
				List<Entry> board = ReadBoard(hSteamLeaderboard);
				Entry entry = new Entry { id = SteamAPI.user.m_SteamID, score = nScore, details = new int[cScoreDetailsCount] };
				Array.Copy(pScoreDetails, entry.details, cScoreDetailsCount);
				int i = board.FindIndex(e => e.id == entry.id);
				if (i < 0) board.Add(entry);
				else board[i] = entry;
				List<string> lines = new List<string>();
				foreach (Entry e in board) lines.Add(e.id + " " + e.score + " " + string.Join(",", e.details));
				File.WriteAllLines(BoardPath(hSteamLeaderboard), lines);
				return SteamAPI.PostResult(new LeaderboardScoreUploaded_t());
			}
		}

		// Global takes the entries ranked nRangeStart to nRangeEnd; Friends takes the user's
		// friends, the user included, and this service has no friends list: every user on the
		// board counts as one.
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			lock (SteamAPI.sync)
			{
				List<Entry> board = ReadBoard(hSteamLeaderboard);
				List<Entry> got = new List<Entry>();
				for (int i = 0; i < board.Count; i++)
				{
					board[i].rank = i + 1;
					if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends
						|| board[i].rank >= nRangeStart && board[i].rank <= nRangeEnd)
						got.Add(board[i]);
				}
				downloads.Add(got);
				return SteamAPI.PostResult(new LeaderboardScoresDownloaded_t {
					m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong) downloads.Count },
					m_cEntryCount = got.Count });
			}
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			Entry e;
			lock (SteamAPI.sync) e = downloads[(int) hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1][index];
			pLeaderboardEntry = new LeaderboardEntry_t { m_steamIDUser = new CSteamID { m_SteamID = e.id }, m_nGlobalRank = e.rank };
			Array.Copy(e.details, pDetails, Math.Min(cDetailsMax, e.details.Length));
			return true;
		}

		static string BoardPath(SteamLeaderboard_t h)
		{
			return Path.Combine(SteamAPI.dir, boards[(int) h.m_SteamLeaderboard - 1] + ".board");
		}

		static List<Entry> ReadBoard(SteamLeaderboard_t h)
		{
			List<Entry> board = new List<Entry>();
			if (!File.Exists(BoardPath(h))) return board;
			foreach (string line in File.ReadAllLines(BoardPath(h)))
			{
				string[] s = line.Split(' ');
				board.Add(new Entry { id = ulong.Parse(s[0]), score = int.Parse(s[1]),
					details = s[2].Length == 0 ? new int[0] : Array.ConvertAll(s[2].Split(','), int.Parse) });
			}
			return board;
		}
	}
}
