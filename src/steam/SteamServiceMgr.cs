/*
 * Connects the game to Steam. Init starts the API, registers callbacks and call results, and
 * launches a background thread that keeps asking for leaderboards and global stats. Update pumps
 * SteamAPI.RunCallbacks so the replies arrive on the calling thread. Leaderboards carry game data
 * in their int detail arrays: ghost sequences, bottle messages, boss flags and sanctuary
 * equipment. A numeric state in leaderState picks which kind is handled: a request sets an odd
 * state, the find result moves it to the next even state and issues an upload or download, and the
 * completion callback returns it to zero, so only one leaderboard operation runs at a time. Most
 * stat and achievement helpers return early when steamInitialized is false.
 */
#region Using

using MapEdit;
using LootEdit;

using System;
using System.Collections.Generic;

using Steamworks;
			
using ProjectTower;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.settings;
using ProjectTower.gamestate;
using ProjectTower.player;
using ProjectTower.steam.ugc;

#endregion

namespace ProjectTower.steam {
	/// <summary>
	/// Every field is static, so the class acts as one process-wide Steam session, and the Steam
	/// handles below are only meaningful after Init succeeds.
	/// </summary>
	public class SteamServiceMgr {
		/// <summary>
		/// Set by Init from SteamAPI.Init. It is also false when the native Steam library cannot be
		/// loaded, and most calls below then do nothing.
		/// </summary>
		public static bool					 steamInitialized			= false;
		/// <summary>
		/// Used as the history-day argument of the first RequestGlobalStats. Divided by 10, it also
		/// gives the 100 sleeps of 100 ms (about 10 seconds) between refresh steps.
		/// </summary>
		public const int					 TIMEOUT_TICKS				= 1000;
		/// <summary>
		/// Maximum folder-path length passed to GetItemInstallInfo.
		/// </summary>
		private const uint					 MAX_PATH					= 260;
		public static string				 name;
		private static string				 leaderboardName;
		/// <summary>
		/// Holds the full 64-bit SteamID value, not the 32-bit account ID. ProcessSanctuaryDownload
		/// compares entry owners against it to skip the player's own sanctuary.
		/// </summary>
		public static ulong					 userAccountID;
		private static Steamworks.CSteamID	 steamID;

		/// <summary>
		/// Set by Close. The refresh thread polls it every 100 ms and exits when it is true.
		/// </summary>
		public static bool					 needsCancel				= false;
		/// <summary>
		/// While true, the refresh thread holds between steps without issuing new requests.
		/// </summary>
		public static bool					 stalled					= false;
		/// <summary>
		/// The refresh thread clears this at the end of each cycle, then waits until other code
		/// sets it true before starting the next cycle.
		/// </summary>
		public static bool					 newArea					= false;

		/// <summary>
		/// Number of daily history entries read per win/loss stat in OnGlobalStatsReceived.
		/// </summary>
		private	const int					 STATS_DAYS					= 30;
		/// <summary>
		/// A daily value above this is out of bounds, and that day is left out of both the win and
		/// the loss sums.
		/// </summary>
		private const int					 STATS_BOUNDS_LIMIT			= 10000000;
		private static long[]				 winData;
		private static long[]				 lossData;

		/// <summary>
		/// Handle from the last successful find. WriteLeaderboard and ReadLeaderboard act on
		/// whichever board was found most recently.
		/// </summary>
		private static SteamLeaderboard_t	 m_SteamLeaderboard;

		protected static Callback<GameOverlayActivated_t>		 m_GameOverlayActivated;
		protected static Callback<UserStatsReceived_t>			 m_UserStatsReceived;
		protected static Callback<UserStatsStored_t>			 m_UserStatsStored;

		/// <summary>
		/// A call result fires only for the API call handle passed to its Set method, and it fires
		/// from SteamAPI.RunCallbacks in Update.
		/// </summary>
		protected static CallResult<GlobalStatsReceived_t>		 GlobalStatsReceived;
		protected static CallResult<LeaderboardFindResult_t>	 LeaderboardFindResult;
		protected static CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresDownloaded;
		protected static CallResult<LeaderboardScoreUploaded_t>	 LeaderboardScoreUploaded;

		protected static CallResult<SteamUGCQueryCompleted_t>	 UGCQueryCompleted;
		protected static CallResult<RemoteStorageDownloadUGCResult_t>										SteamWorkshopUGCDownloaded;
		private static UGCQueryHandle_t																		uGCQueryHandle;

		/// <summary>
		/// Detail arrays exchanged with leaderboards, one int per detail slot. Their sizes are
		/// fixed where they are first allocated: 51, 27, 12 and 46 ints. sequenceBuffer and
		/// messageBuffer hold an X,Y position in their first two ints.
		/// </summary>
		public static int[]							 sequenceBuffer;
		public static int[]							 messageBuffer;
		public static int[]							 sanctuaryBuffer;
		public static int[]							 flagsBuffer;

		/// <summary>
		/// Indices into a boss detail buffer read by ProcessBossScoresDownloaded.
		/// </summary>
		public const int							 BOSS_BUFFER_LEN			= 4;
		public const int							 BOSS_WINS					= 0;
		public const int							 BOSS_LOSSES				= 1;
		public const int							 BOSS_LEVEL_FOUGHT			= 2;
		public const int							 BOSS_TIME_FOUGHT			= 3;
		
		/// <summary>
		/// Sanctuary detail layout: four header ints (index, creed, player level, devotion), then
		/// eight ints of encoded equipment starting at SANCTUARY_DATA_HEADER.
		/// </summary>
		public const int							 SANCTUARY_DATA_HEADER		= 4;
		public const int							 SANCTUARY_IDX				= 0;
		public const int							 SANCTUARY_CREED			= 1;
		public const int							 SANCTUARY_PLAYER_LEVEL		= 2;
		public const int							 SANCTUARY_DEVOTION			= 3;
		/// <summary>
		/// Keys of the form "steamId_sanctuaryIndex" for sanctuaries already spawned as characters,
		/// so one owner's sanctuary is not spawned twice.
		/// </summary>
		private static List<string>					 sanctSeen;

		/// <summary>
		/// Shared state machine: 0 means idle, odd values mean a find is pending, and even values
		/// mean an upload or download is in flight. Both the refresh thread and the callbacks run
		/// from Update read and write it.
		/// </summary>
		public static LeaderState					 leaderState;

		/// <summary>
		/// Index of the arena whose boss wins and losses are accumulated. Values below 0 turn the
		/// boss read helpers into no-ops for the arena.
		/// </summary>
		private static int							 arenaReadIdx;
		private static ulong						 gameId;
		public static bool							 verbose;

		/// <summary>
		/// Works without Steam: the game-service managers are initialized first, and everything
		/// Steam-specific is skipped when SteamAPI.Init fails or its DLL is missing.
		/// </summary>
		public static void Init() {
			SteamDataConversion.workingBuffer = new System.Int64[512];
			leaderState = new LeaderState();
			ProjectTower.gameservices.messages.BottleMessageMgr.Init();
			ProjectTower.gameservices.WorldValuesMgr.Init();
			ProjectTower.gameservices.WorldEventsMgr.Init();
			try {
				steamInitialized = Steamworks.SteamAPI.Init();
			} catch (System.DllNotFoundException) {
				steamInitialized = false;
			}
			// Allocated whether or not Steam started, so other code can fill the flags even when
			// Steam is unavailable.
			SteamServiceMgr.flagsBuffer = new System.Int32[46];
			if (SteamServiceMgr.steamInitialized) {
				try {
					SteamServiceMgr.name = SteamFriends.GetPersonaName();
					SteamServiceMgr.steamID = SteamUser.GetSteamID();
					SteamServiceMgr.userAccountID = SteamServiceMgr.steamID.m_SteamID;

					// These Callback objects fire for every matching event. The CallResult objects
					// below fire only for a handle later passed to their Set method.
					SteamServiceMgr.m_GameOverlayActivated				 = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
					SteamServiceMgr.m_UserStatsReceived					 = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
					SteamServiceMgr.m_UserStatsStored					 = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
					SteamServiceMgr.UGCQueryCompleted					 = CallResult<SteamUGCQueryCompleted_t>.Create(OnUGCQueryCompleted);
					SteamServiceMgr.GlobalStatsReceived					 = CallResult<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
					SteamServiceMgr.LeaderboardFindResult				 = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
					SteamServiceMgr.LeaderboardScoresDownloaded			 = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
					SteamServiceMgr.LeaderboardScoreUploaded			 = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
					SteamServiceMgr.SteamWorkshopUGCDownloaded			 = CallResult<RemoteStorageDownloadUGCResult_t>.Create(OnSteamWorkshopUGCDownloaded);

					// Requests this user's own stats so that achievement and GetStat values become
					// available.
					SteamUserStats.RequestCurrentStats();

					// The argument is the number of days of global stat history to fetch. The
					// reply lands in OnGlobalStatsReceived.
					SteamAPICall_t GlobalStatsRequest				 = SteamUserStats.RequestGlobalStats(TIMEOUT_TICKS);
					SteamServiceMgr.GlobalStatsReceived.Set(GlobalStatsRequest, null);

					// The refresh thread is started only after every call result it uses exists,
					// and it keeps running until Close sets needsCancel.
					System.Threading.Thread thread			 = new System.Threading.Thread(ThreadedRefresh);
					thread.Start();
				} catch (System.Exception e) {
					// Exceptions are logged and Init returns normally.
					ProjectTower.gamestate.GameConsole.WriteLine(e.ToString());
				}
			}
		}

		/// <summary>
		/// Logs the outcome of a Workshop file download and reads the file's bytes through UGCRead.
		/// The k_EUGCRead_Close action also closes the file handle.
		/// </summary>
		static void OnSteamWorkshopUGCDownloaded(RemoteStorageDownloadUGCResult_t param, bool bIOFailure) {
			ProjectTower.gamestate.GameConsole.WriteLine("UGC downloaded.");
			if (bIOFailure == false)	ProjectTower.gamestate.GameConsole.WriteLine("Download success.");
			else						ProjectTower.gamestate.GameConsole.WriteLine("Download failed.");

			ProjectTower.gamestate.GameConsole.WriteLine("Result: " + param.m_eResult.ToString());
			// The extension is stripped twice, so a name like "mod.pak.bin" yields "mod".
			string mod_file				 = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(param.m_pchFileName));
			ProjectTower.gamestate.GameConsole.WriteLine("Downloaded \"" + mod_file + "\". Installing...");
			ProjectTower.gamestate.GameConsole.WriteLine("- Mod \"" + mod_file + "\" downloaded!");
			string extractedPath		 = System.IO.Directory.GetCurrentDirectory() + "\\" + mod_file + "\\";

			// The buffer is sized to the reported file size and the read starts at offset 0, so
			// the whole file is read in one call.
			byte[] pvData				 = new byte[param.m_nSizeInBytes];
			SteamRemoteStorage.UGCRead(param.m_hFile, pvData, param.m_nSizeInBytes, 0, EUGCReadAction.k_EUGCRead_Close);
			ProjectTower.gamestate.GameConsole.WriteLine("\"" + mod_file + "\" was installed");
			ProjectTower.gamestate.GameConsole.WriteLine("- Mod \"" + extractedPath + "\" extracted!");
		}

		/// <summary>
		/// Runs when the query sent by DiscoverUGC completes. It logs each returned item, asks
		/// whether it is installed, and passes the installed items' folders to UGCManager.SetData,
		/// keyed by published file ID.
		/// </summary>
		static void OnUGCQueryCompleted(SteamUGCQueryCompleted_t param, bool bIOFailure) {
			if (bIOFailure == false) {
				try {
					ProjectTower.gamestate.GameConsole.WriteLine("Success.");
					ProjectTower.gamestate.GameConsole.WriteLine("Cached data: " + param.m_bCachedData.ToString());
					ProjectTower.gamestate.GameConsole.WriteLine("Result: " + param.m_eResult.ToString());
					ProjectTower.gamestate.GameConsole.WriteLine("Handle: " + param.m_handle.m_UGCQueryHandle.ToString());
					ProjectTower.gamestate.GameConsole.WriteLine("Num Results: " + param.m_unNumResultsReturned.ToString());
					ProjectTower.gamestate.GameConsole.WriteLine("Total Results: " + param.m_unTotalMatchingResults.ToString());

					SteamUGCDetails_t details = new SteamUGCDetails_t();
					Dictionary<ulong, string> folders = new System.Collections.Generic.Dictionary<ulong, string>();

					// Only the results on this returned page are walked; m_unTotalMatchingResults
					// can be larger.
					for (uint i = 0; i < param.m_unNumResultsReturned; i++) {
						SteamUGC.GetQueryUGCResult(param.m_handle, i, out details);
						ProjectTower.gamestate.GameConsole.WriteLine("Name: " + details.m_pchFileName);
						ProjectTower.gamestate.GameConsole.WriteLine("Title: " + details.m_rgchTitle);
						ProjectTower.gamestate.GameConsole.WriteLine("Desc: " + details.m_rgchDescription);
						ProjectTower.gamestate.GameConsole.WriteLine("Filename: " + details.m_pchFileName.ToString());
						ProjectTower.gamestate.GameConsole.WriteLine("Filesize: " + details.m_nFileSize.ToString());
						ProjectTower.gamestate.GameConsole.WriteLine("Time Added: " + details.m_rtimeAddedToUserList.ToString());
						ProjectTower.gamestate.GameConsole.WriteLine("Published File Id: " + details.m_nPublishedFileId.ToString());

						ulong sizeOnDisk;
						string folder;
						uint folderSize;
						// Fills the size on disk, the install folder (capped at MAX_PATH
						// characters) and a timestamp written into folderSize. Returns false when
						// the item is not installed locally.
						bool installed					 = SteamUGC.GetItemInstallInfo(details.m_nPublishedFileId, out sizeOnDisk, out folder, MAX_PATH, out folderSize);
						ProjectTower.gamestate.GameConsole.WriteLine("Item installed: " + installed.ToString());


						EItemState downloaded			 = (EItemState) SteamUGC.GetItemState(details.m_nPublishedFileId);
						ProjectTower.gamestate.GameConsole.WriteLine("Install state: " + downloaded.ToString());


						if (installed == true) {
							ProjectTower.gamestate.GameConsole.WriteLine("Size: " + sizeOnDisk.ToString());
							if (folder != null) ProjectTower.gamestate.GameConsole.WriteLine("Path: " + (folder != null ? folder : ""));
							ProjectTower.gamestate.GameConsole.WriteLine("Timestamp: " + folderSize.ToString());
							// Dictionary.Add throws on a repeated file ID. The catch below then
							// logs the error, and SetData is not called for this query.
							folders.Add(details.m_nPublishedFileId.m_PublishedFileId, folder);
						}
					}



					UGCManager.SetData(folders);
				} catch (Exception e) {
					ProjectTower.gamestate.GameConsole.WriteLine("Fatal UGC Error: " + e.ToString());
				}
			} else {
				ProjectTower.gamestate.GameConsole.WriteLine("Failed.");
			}
		}

		/// <summary>
		/// Starts a non-high-priority Workshop download for one item and logs whether Steam
		/// accepted it. Unlike the rest of the class, this is an instance method, and no call
		/// result is set for its completion.
		/// </summary>
		void DownloadUGC(SteamUGCDetails_t details) {
			ProjectTower.gamestate.GameConsole.WriteLine("Starting download...");
			bool download					 = SteamUGC.DownloadItem(details.m_nPublishedFileId, false);
			ulong p1, p2;
			SteamUGC.GetItemDownloadInfo(details.m_nPublishedFileId, out p1, out p2);
			ProjectTower.gamestate.GameConsole.WriteLine("Download: " + download.ToString());
		}

		/// <summary>
		/// Each cycle requests a ghost-sequence read, a message read, a global stats refresh and a
		/// friends sanctuary read, pausing about 10 seconds after each, then waits for newArea.
		/// Requests go out only when gameState is 1, and GetLeaderboard drops a request while
		/// another leaderboard operation is busy.
		/// </summary>
		private static void ThreadedRefresh() {
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Beginning threaded refresh.");
			while (true) {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Top of threaded refresh.");
				if (ProjectTower.gamestate.GameStateManager.gameState == 1) {
					// State 3 makes the find result read sequence entries under state 4.
					GetLeaderboard("SEQ_" + GetLeaderboardAreaName(), 3);
				}
				// 1000 / 10 = 100 sleeps of 100 ms gives roughly a 10-second gap, and checking
				// needsCancel on each sleep lets Close stop the thread quickly.
				for (int i = 0; i < (TIMEOUT_TICKS / 10); ++i) {
					System.Threading.Thread.Sleep(100);
					if (needsCancel) {
						return;
					}
				}
				// Stalling holds the loop between steps, but needsCancel is still checked.
				while (stalled) { if (needsCancel) return; System.Threading.Thread.Sleep(100); }
				if (ProjectTower.gamestate.GameStateManager.gameState == 1) {
					// State 7 becomes state 8, a global read of bottle messages from the current
					// area's board.
					GetLeaderboard("MSG_" + GetLeaderboardAreaName(), 7);
				}

				for (int i = 0; i < (TIMEOUT_TICKS / 10); ++i) {
					System.Threading.Thread.Sleep(100);
					if (needsCancel) {
						return;
					}
				}
				while (stalled) { if (needsCancel) return; System.Threading.Thread.Sleep(100); }
				if (ProjectTower.gamestate.GameStateManager.gameState == 1) {
					// Only 50 days of history are requested here, against 1000 in Init.
					SteamAPICall_t GlobalStatsRequest = SteamUserStats.RequestGlobalStats(50);
					SteamServiceMgr.GlobalStatsReceived.Set(GlobalStatsRequest, null);
				}

				for (int i = 0; i < (TIMEOUT_TICKS / 10); ++i) {
					System.Threading.Thread.Sleep(100);
					if (needsCancel) { 
						return;
					}
				}
				while (stalled) { if (needsCancel) return; System.Threading.Thread.Sleep(100); }
				if (ProjectTower.gamestate.GameStateManager.gameState == 1) {
					// State 15 becomes state 16, which reads friends' entries and may spawn a
					// visitor at a nearby sanctuary.
					GetLeaderboard("SANCTUARY", 15);
				}

				for (int i = 0; i < (TIMEOUT_TICKS / 10); ++i) {
					System.Threading.Thread.Sleep(100);
					if (needsCancel) { 
						return;
					}
				}
				while (stalled) {
					if (needsCancel) { 
						return;
					}
					System.Threading.Thread.Sleep(100);
				}
				// Cleared before waiting, so only a change made after this point starts the next
				// cycle.
				newArea				 = false;
				while (!newArea) {
					if (needsCancel) { 
						return;
					}
					System.Threading.Thread.Sleep(100);
				}

			}
			
		}

		/// <summary>
		/// Queries the current user's subscribed, usable-in-game Workshop items, newest
		/// subscription first, first page only. The reply arrives in OnUGCQueryCompleted once
		/// Update pumps callbacks. Any exception here is swallowed.
		/// </summary>
		public static void DiscoverUGC() {

			try {
				uint workshopID = 0; // Steam app id
				UGCQueryHandle_t queryHandle	 = SteamUGC.CreateQueryUserUGCRequest(
					SteamUser.GetSteamID().GetAccountID(),
					EUserUGCList.k_EUserUGCList_Subscribed,
					EUGCMatchingUGCType.k_EUGCMatchingUGCType_UsableInGame,
					EUserUGCListSortOrder.k_EUserUGCListSortOrder_SubscriptionDateDesc,
					new AppId_t(workshopID),
					new AppId_t(workshopID),
					1);
				// Matching any tag means results are not narrowed by tags.
				SteamUGC.SetMatchAnyTag(queryHandle, true);
				SteamAPICall_t handle		 = SteamUGC.SendQueryUGCRequest(queryHandle);
				SteamServiceMgr.UGCQueryCompleted.Set(handle, null);

			} catch (Exception) {
			}

		}

		/// <summary>
		/// Starts the leaderboard state machine; state should be one of the odd values handled in
		/// OnLeaderboardFindResult. The call is dropped when Steam is off or an operation is in
		/// progress, so requests are never queued.
		/// </summary>
		public static void GetLeaderboard(string name, int state) {
			if (steamInitialized == false)			return;
			if (leaderState.state != 0)				return;
			else									leaderState.state = state;
			if (verbose)							ProjectTower.gamestate.GameConsole.WriteLine("Finding " + name + "...");
			// Finds the board by name, creating it if absent. The handle arrives in
			// OnLeaderboardFindResult.
			SteamAPICall_t hSteamAPICall			 = SteamUserStats.FindOrCreateLeaderboard(name, ELeaderboardSortMethod.k_ELeaderboardSortMethodNone, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			SteamServiceMgr.LeaderboardFindResult.Set(hSteamAPICall, null);
		}

		/// <summary>
		/// Uploads the buffer that matches the current even state, with a score encoding the UTC
		/// time. For a state other than 2, 6, 10 or 14, nothing is uploaded.
		/// </summary>
		public static void WriteLeaderboard() {
			if (verbose)		ProjectTower.gamestate.GameConsole.WriteLine("Writing...");
			DateTime timehack	 = DateTime.UtcNow;
			// The score packs the time into decimal digits as YYMMDDHH00. For example, hour 13
			// adds 1300, day 5 adds 50000, month 11 adds 11000000, and a year offset of 3 adds
			// 300000000. The largest value fits in int only while the year offset is at most 21.
			int hrs = timehack.Hour * 100;
			int day = timehack.Day * 10000;
			int mos = timehack.Month * 1000000;
			int yrs = (timehack.Year - 2000) * 100000000;
			int chk = hrs + day + mos + yrs;
			SteamAPICall_t hSteamAPICall;
			switch (leaderState.state) {
				case 2:
					// ForceUpdate replaces this user's entry even when the new score is lower, so
					// the latest details overwrite the old ones.
					hSteamAPICall				 = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, chk, sequenceBuffer, sequenceBuffer.Length);
					SteamServiceMgr.LeaderboardScoreUploaded.Set(hSteamAPICall, null);
					break;
				case 6:
					hSteamAPICall				 = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, chk, messageBuffer, messageBuffer.Length);
					SteamServiceMgr.LeaderboardScoreUploaded.Set(hSteamAPICall, null);
					break;
				case 10:
					// Prints the flags pipe-separated, for example "0|3|1".
					if (ProjectTower.steam.SteamServiceMgr.verbose) {
						for (int i = 0; i < SteamServiceMgr.flagsBuffer.Length; ++i) {
							System.Console.Write((i == 0 ? "" : "|") + SteamServiceMgr.flagsBuffer[i].ToString());
						}
						System.Console.WriteLine("");
					}
					hSteamAPICall				 = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, chk, flagsBuffer, flagsBuffer.Length);
					SteamServiceMgr.LeaderboardScoreUploaded.Set(hSteamAPICall, null);
					break;
				case 14:
					hSteamAPICall				 = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, chk, sanctuaryBuffer, sanctuaryBuffer.Length);
					SteamServiceMgr.LeaderboardScoreUploaded.Set(hSteamAPICall, null);
					break;
				default: break;
			}

			
		}

		/// <summary>
		/// With friends, the requested range -10..10 is relative to the user. Otherwise a window of
		/// 10 near the middle of the global board is read. For example, with 40 entries, start is
		/// 20 plus a random offset and end is start + 10.
		/// </summary>
		public static void ReadLeaderboard(bool friends) {
			SteamAPICall_t hSteamAPICall;
			if (friends) {
				hSteamAPICall				 = SteamUserStats.DownloadLeaderboardEntries(m_SteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, -10, 10);
				SteamServiceMgr.LeaderboardScoresDownloaded.Set(hSteamAPICall, null);
				return;
			}
			int start					 = Rand.GetRandomInt(1, SteamUserStats.GetLeaderboardEntryCount(m_SteamLeaderboard) - 1);
			int end						 = start + 10;
			start						 = SteamUserStats.GetLeaderboardEntryCount(m_SteamLeaderboard) / 2 + Rand.GetRandomInt(0, 2);
			end							 = start + 10;
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Requesting " + start.ToString() + " to " + end.ToString() + ".");
			hSteamAPICall				 = SteamUserStats.DownloadLeaderboardEntries(m_SteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, start, end);
			SteamServiceMgr.LeaderboardScoresDownloaded.Set(hSteamAPICall, null);
		}

		/// <summary>
		/// Each handled odd state moves to the next even state and issues the matching write or
		/// read. A failed find resets the state to 0 so that new requests can start.
		/// </summary>
		public static void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
			if (pCallback.m_bLeaderboardFound != 0) {
				if (verbose)			ProjectTower.gamestate.GameConsole.WriteLine("Find success.");
				// Stored before dispatch because WriteLeaderboard and ReadLeaderboard both use it.
				m_SteamLeaderboard		 = pCallback.m_hSteamLeaderboard;
				if (verbose)			ProjectTower.gamestate.GameConsole.WriteLine(SteamUserStats.GetLeaderboardName(m_SteamLeaderboard) + " has " + SteamUserStats.GetLeaderboardEntryCount(m_SteamLeaderboard).ToString() + " entries.");
				switch (leaderState.state) {
					// Odd states 1, 5, 9 and 13 are writes (sequence, message, flags, sanctuary);
					// 3, 7 and 11 are global reads, and 15 is a friends read.
					case 1:
						leaderState.state = 2;
						WriteLeaderboard();
						break;
					case 3:
						leaderState.state = 4;
						ReadLeaderboard(false);
						break;
					case 5:
						leaderState.state = 6;
						WriteLeaderboard();
						break;
					case 7:
						leaderState.state = 8;
						ReadLeaderboard(false);
						break;
					case 9:
						leaderState.state = 10;
						WriteLeaderboard();
						break;
					case 11:
						leaderState.state = 12;
						ReadLeaderboard(false);
						break;
					case 13:
						leaderState.state = 14;
						WriteLeaderboard();
						break;
					case 15:
						leaderState.state = 16;
						ReadLeaderboard(true);
						break;
				}
			} else {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Find failed.");
				leaderState.state	 = 0;
			}

		}

		/// <summary>
		/// Walks the downloaded entries and dispatches each by state: 16 sanctuary, 12 boss flags,
		/// 8 bottle messages, 4 ghost sequences. The state returns to 0 at the end, or earlier when
		/// a sanctuary visitor is spawned.
		/// </summary>
		public static void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure) {
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Scores downloaded.");
			// Boss flags are cleared once, before ProcessBossFlags merges in each entry.
			if (leaderState.state == 12)	ProjectTower.gameservices.GlobalFlagsMgr.ResetBossFlags();
			// A random start rotates the visiting order. For example, with 5 entries and i = 3,
			// the loop visits 4, 0, 1, 2, 3. With 0 entries the loop body never runs, so the
			// modulo is never reached.
			int i							 = Rand.GetRandomInt(0, pCallback.m_cEntryCount);
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine(pCallback.m_cEntryCount.ToString() + " entries.");
			for (int iEntryIndex = 0; iEntryIndex < pCallback.m_cEntryCount; iEntryIndex++) {
				i							 = (i + 1) % pCallback.m_cEntryCount;
				LeaderboardEntry_t leaderboardEntry;
				leaderboardEntry				 = new LeaderboardEntry_t();

				switch (leaderState.state) {
				case 16:
					if (sanctuaryBuffer == null) {
						sanctuaryBuffer			 = new System.Int32[12];
					}
					// Details are copied into the fixed 12-int buffer, whose first int is the
					// sanctuary index.
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, sanctuaryBuffer, sanctuaryBuffer.Length);
					int sanctIdx			 = sanctuaryBuffer[SANCTUARY_IDX];
					if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("ID: " + leaderboardEntry.m_steamIDUser.m_SteamID);
					// True means a visitor was spawned and the state is already 0, so the
					// remaining entries are skipped.
					if (ProcessSanctuaryDownload(sanctIdx, leaderboardEntry)) {
						return;
					}
				break;
				case 12:
					if (flagsBuffer == null) {
						flagsBuffer				 = new System.Int32[46];
					}
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, flagsBuffer, flagsBuffer.Length);
					if (verbose) {
						for (int j = 0; j < flagsBuffer.Length; ++j) {
							System.Console.Write((j == 0 ? "" : "|") + flagsBuffer[j].ToString());
						}
						System.Console.WriteLine("");
					}
					ProjectTower.gameservices.GlobalFlagsMgr.ProcessBossFlags(flagsBuffer);
					break;
				case 8:
					if (messageBuffer == null) {
						messageBuffer				 = new System.Int32[27];
					}
					// Zeroed before each read so a shorter entry does not carry characters over
					// from the previous one.
					for (int j = 0; j < messageBuffer.Length; ++j) {
						messageBuffer[j]			 = 0;
					}
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, messageBuffer, messageBuffer.Length);
					// Text starts at int 2, after the X and Y position.
					string output				 = SteamDataConversion.IntArrayToString(messageBuffer, 2, messageBuffer.Length - 2);
					string sanitary				 = "";
					// Keeps only characters in 1..127, dropping the null padding and any non-ASCII
					// values.
					for (int j = 0; j < output.Length; ++j) {
						if (output[j] <= 0)			continue;
						if (output[j] >= 128)		continue;
						sanitary				+= output[j].ToString();
					}
					Microsoft.Xna.Framework.Vector2 loc	 = new Microsoft.Xna.Framework.Vector2((float) messageBuffer[0], (float) messageBuffer[1]);
					// The message is attributed to the entry owner's SteamID string.
					ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage(leaderboardEntry.m_steamIDUser.ToString(), loc, sanitary, "", 0, 29);
					break;
				case 4:
					if (sequenceBuffer == null) {
						sequenceBuffer				 = new int[51];
					}
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, sequenceBuffer, sequenceBuffer.Length);
					// Only the position in the first two ints is used here, with the sequence
					// keyed by the owner's SteamID.
					ProjectTower.gameservices.charSequence.CharSequenceMgr.AddSequence(leaderboardEntry.m_steamIDUser.m_SteamID.ToString(), new Microsoft.Xna.Framework.Vector2((float) sequenceBuffer[0], (float) sequenceBuffer[1]));
					break;
				}
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine(leaderboardEntry.m_nGlobalRank.ToString() + ": " +
					"Friend: " + SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser) + ""
				);
			}
			// Back to idle, so the next GetLeaderboard can start.
			leaderState.state	 = 0;
		}

		/// <summary>
		/// Every upload completion, including one with bIOFailure set, returns the state machine to
		/// idle.
		/// </summary>
		public static void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
			leaderState.state	 = 0;
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Score uploaded.");
		}

		private static void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
		}

		/// <summary>
		/// Refreshes cached global values for each stat in Stats.stats. Type-1 stats sum 30 days of
		/// win and loss history; the others read one global total. The dictionary stays locked for
		/// the whole pass.
		/// </summary>
		private static void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback, bool bIOFailure) {
			if (!ProjectTower.settings.Stats.inited) return;
			lock (ProjectTower.settings.Stats.stats) {
				foreach (KeyValuePair<string, Stats.SteamStat> pair in ProjectTower.settings.Stats.stats) {
					if (pair.Value.type == 1) {
						try {
							if (winData == null) {
								winData = new long[STATS_DAYS];
							}
							if (lossData == null) {
								lossData = new long[STATS_DAYS];
							}
							// The size argument is in bytes: 8 bytes per long × 30 days = 240.
							SteamUserStats.GetGlobalStatHistory(pair.Value.win, winData, 8 * STATS_DAYS);
							SteamUserStats.GetGlobalStatHistory(pair.Value.loss, lossData, 8 * STATS_DAYS);
							int wins = 0;
							int losses = 0;
							for (int i = 0; i < STATS_DAYS; i++) {
								// A day counts only when both values are within the bound. For
								// example, wins 5 and losses 20000000 drops that day from both
								// sums, which keeps the two totals paired.
								if (winData[i] <= STATS_BOUNDS_LIMIT && lossData[i] <= STATS_BOUNDS_LIMIT) {
									wins += (int) winData[i];
									losses += (int) lossData[i];
								}
							}
							pair.Value.wins = wins;
							pair.Value.losses = losses;
						} catch (Exception e) {
							GameConsole.WriteLine(e.ToString());
						}
					} else {
						long read;
						SteamUserStats.GetGlobalStat(pair.Value.statName, out read);
						// The explicit cast keeps only the low 32 bits of totals beyond int range.
						pair.Value.value = (int) read;
					}
				}
			}

		}
		
		private static void OnUserStatsStored(UserStatsStored_t pCallback) {
			if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Commit success.");
		}

		private static void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		}

		/// <summary>
		/// Prepares a boss read: clears the global boss flags and zeroes the tracked arena's
		/// counters before ProcessBossScoresDownloaded adds values.
		/// </summary>
		private static void InitializeBossRead() {
			ProjectTower.gameservices.GlobalFlagsMgr.ResetBossFlags();
			if (arenaReadIdx > -1) {
				ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].wins			 = 0;
				ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].losses		 = 0;
			}
		}

		/// <summary>
		/// Adds one buffer's wins and losses to the arena at arenaReadIdx, so repeated calls build
		/// running totals.
		/// </summary>
		private static void ProcessBossScoresDownloaded(int[] bossBuffer) {
			if (arenaReadIdx > -1) {
				ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].wins			+= bossBuffer[BOSS_WINS];
				ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].losses		+= bossBuffer[BOSS_LOSSES];
				if (verbose && ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].segStrFlag != null)
				ProjectTower.gamestate.GameConsole.WriteLine("Read arena " + ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].segStrFlag + " "
					+ ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].wins.ToString() + "/"
					+ ProjectTower.map.MapMgr.map.triggerMgr.arena[arenaReadIdx].losses.ToString()
				);
			}
		}
	
		/// <summary>
		/// Spawns a character wearing another player's uploaded equipment beside a nearby
		/// sanctuary. It returns false for the player's own entry, an already spawned one, an
		/// unknown index, a locally vacant sanctuary, one too far from the view, or a failed
		/// AddCharacter; it returns true only after a spawn.
		/// </summary>
		private static bool ProcessSanctuaryDownload(int sanctIdx, LeaderboardEntry_t leaderboardEntry) {
			if (sanctSeen == null) {
				sanctSeen			 = new List<string>();
			}
			if (leaderboardEntry.m_steamIDUser.m_SteamID == userAccountID) {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("It's me!");
				return false;
			}
			if (sanctSeen.Contains(leaderboardEntry.m_steamIDUser.m_SteamID.ToString() + "_" + sanctIdx.ToString())) {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Already seen!");
				return false;
			}
			// The index must be valid in both the player's creed array and the sanctuary list
			// before either is indexed.
			if (!IsIndexInRange(ProjectTower.player.PlayerMgr.player[0].sanctuaryCreed, sanctIdx)
				|| !IsIndexInRange(ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries, sanctIdx)) {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Unknown sanctuary: " + sanctIdx.ToString());
				return false;
			}
			// Creed 0 at this index on the local player is treated as vacant, and nothing is
			// spawned.
			if (ProjectTower.player.PlayerMgr.player[0].sanctuaryCreed[sanctIdx] == 0) {
				if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Vacant!");
				return false;
			}
			ProjectTower.sanctuary.Sanctuary sanct			 = ProjectTower.map.MapMgr.sanctuaryMgr.sanctuaries[sanctIdx];
			// This is the Manhattan distance from the scroll position. An offset of (-600, 300)
			// gives 900, which is under 1000 and spawns; (800, 400) gives 1200 and does not.
			// Entries rejected here are not marked seen, so they can spawn on a later read.
			Microsoft.Xna.Framework.Vector2 proc	 = sanct.loc - ScrollManager.scroll;
			if (proc.X < 0) proc.X = -proc.X;
			if (proc.Y < 0) proc.Y = -proc.Y;
			if (proc.X + proc.Y < 1000) {
				int idx					 = ProjectTower.character.CharMgr.AddCharacter("hero", new Microsoft.Xna.Framework.Vector2(), 0, -1, 0);
				if (idx > -1) {
					// Marked seen only once the character exists, so a failed AddCharacter can be
					// retried.
					sanctSeen.Add(leaderboardEntry.m_steamIDUser.m_SteamID.ToString() + "_" + sanctIdx.ToString());
					
					Character c			 = ProjectTower.character.CharMgr.character[idx];
					// The eight ints after the four-int header hold the equipment string.
					string s			 = SteamDataConversion.IntArrayToString(sanctuaryBuffer, SANCTUARY_DATA_HEADER, 8);
					c.equipment.InitFromString(s);
					if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Sanctuary: " + sanctuaryBuffer[SANCTUARY_IDX].ToString());
					if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Creed: " + sanctuaryBuffer[SANCTUARY_CREED].ToString());
					if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Level: " + sanctuaryBuffer[SANCTUARY_PLAYER_LEVEL].ToString());
					if (verbose) ProjectTower.gamestate.GameConsole.WriteLine("Devotion: " + sanctuaryBuffer[SANCTUARY_DEVOTION].ToString());

					if (verbose && c.equipment.helm.catalogIdx > -1)		ProjectTower.gamestate.GameConsole.WriteLine(LootEdit.loot.LootCatalog.category[2].	loot[c.equipment.helm.catalogIdx].title[Game1.language]);
					if (verbose && c.equipment.armor.catalogIdx > -1)		ProjectTower.gamestate.GameConsole.WriteLine(LootEdit.loot.LootCatalog.category[2].	loot[c.equipment.armor.catalogIdx].title[Game1.language]);
					if (verbose && c.equipment.gloves.catalogIdx > -1)		ProjectTower.gamestate.GameConsole.WriteLine(LootEdit.loot.LootCatalog.category[2].	loot[c.equipment.gloves.catalogIdx].title[Game1.language]);
					if (verbose && c.equipment.boots.catalogIdx > -1)		ProjectTower.gamestate.GameConsole.WriteLine(LootEdit.loot.LootCatalog.category[2].	loot[c.equipment.boots.catalogIdx].title[Game1.language]);
					
					int facing					 = 1;
					// Tile coordinates are scaled by 64. The spawn goes at the left edge, or on a
					// coin toss one tile past the right edge facing the other way. Y is only a
					// starting value and is replaced by the ground height below.
					Microsoft.Xna.Framework.Vector2 spawn			 = new Microsoft.Xna.Framework.Vector2((float) sanct.left * 64f, (float) sanct.bottom * 64f * 0.5f - 64f);
					if (Rand.CoinToss(0.5f)) {
						spawn.X			 = sanct.right * 64f + 64f;
						facing			 = 0;
					}
					c.loc							 = spawn;
					c.face							 = facing;
					c.sanctuaryIdx					 = sanctuaryBuffer[SANCTUARY_IDX];
					c.loc.Y							 = ProjectTower.character.CharCols.GetGround(c.loc);
					c.state							 = 0;
					c.anim.SetAnimation("idle");
					c.charAI.job					 = 4;
					c.charAI.attackType				 = 42;
					c.charAI.attackFrame			 = 10f;
					c.charAI.alertMode				 = 2;
					c.charAI.alertFrame				 = 10f;
					// Resetting here matters because the caller returns at once and skips its own
					// reset.
					leaderState.state				 = 0;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Null-tolerant bounds check used before indexing the creed array and the sanctuary list.
		/// </summary>
		private static bool IsIndexInRange(System.Collections.ICollection items, int idx) {
			return items != null && idx >= 0 && idx < items.Count;
		}

		/// <summary>
		/// Must be called regularly, because RunCallbacks is what delivers every callback and call
		/// result above, on this thread. Bottle messages update whether or not Steam is running,
		/// and exceptions from Steam are swallowed.
		/// </summary>
		public static void Update(float frameTime) {
			if (steamInitialized) {
				try {
					ProjectTower.gameservices.messages.BottleMessageMgr.UpdateMessages();
					SteamAPI.RunCallbacks();
				} catch (Exception) {
				}
			} else {
				ProjectTower.gameservices.messages.BottleMessageMgr.UpdateMessages();
			}
		}

		internal static void Close() {
			// Setting needsCancel first lets the refresh thread leave its sleep loop within about
			// 100 ms. Steam is shut down only if Init succeeded.
			needsCancel								 = true;
			if (steamInitialized) {
				SteamAPI.Shutdown();
			}
		}

		/// <summary>
		/// Sets the achievement and stores it immediately; does nothing without Steam.
		/// </summary>
		internal static void AwardAchievement(string s) {
			if (steamInitialized) {
				Steamworks.SteamUserStats.SetAchievement(s);
				Steamworks.SteamUserStats.StoreStats();
			}
		}

		public static void OnPlayerLoad(ProjectTower.player.Player player) {
		}

		/// <summary>
		/// For an arena flag "boss golem", reads the GOLEM_WIN and GOLEM_LOSS global totals and
		/// prints 64 days of history for each.
		/// </summary>
		internal static void QueryBossStat(ProjectTower.character.Character c) {
			int idx							 = ProjectTower.map.MapMgr.map.triggerMgr.GetArenaIdx(c);
			if (idx > -1) {
				ProjectTower.map.triggers.Arena a		 = ProjectTower.map.MapMgr.map.triggerMgr.arena[idx];
				if (a.segStrFlag == null) return;
				ProjectTower.gamestate.GameConsole.WriteLine(a.segStrFlag);
				if (a.segStrFlag.StartsWith("boss ")) {
					string boss				 = a.segStrFlag.Substring("boss ".Length);
					if (boss.Length <= 0) {
						ProjectTower.gamestate.GameConsole.WriteLine("No boss.");
						return;
					}
					ProjectTower.gamestate.GameConsole.WriteLine("Boss: " + boss);

					string win				 = (boss + "_win").ToUpper();
					long val				 = 0;
					bool success			 = SteamUserStats.GetGlobalStat(win, out val);
					if (success) ProjectTower.gamestate.GameConsole.WriteLine("Wins: " + val);
					string loss				 = (boss + "_loss").ToUpper();
					success					 = SteamUserStats.GetGlobalStat(loss, out val);
					if (success) ProjectTower.gamestate.GameConsole.WriteLine("Losses: " + val);

					long[] historyWins		 = new System.Int64[64];
					long[] historyLosses	 = new System.Int64[64];
					// The size is in bytes: 8 × 64 = 512.
					SteamUserStats.GetGlobalStatHistory(win, historyWins, (uint) (8 * historyWins.Length));
					SteamUserStats.GetGlobalStatHistory(loss, historyLosses, (uint) (8 * historyLosses.Length));
					for (int i = 0; i < historyWins.Length; ++i) {
						ProjectTower.gamestate.GameConsole.WriteLine(i.ToString() + ": " + historyWins[i].ToString() + " / " + historyLosses[i].ToString());
					}
				}
			}
		}

		/// <summary>
		/// Adds val to the current value and stores the result only while it stays below 1024. For
		/// example, 1020 plus 5 gives 1025, which is not stored, so the stat stays 1020. Unknown
		/// stat names are logged.
		/// </summary>
		internal static void IncrementStat(string s, int val) {
			if (steamInitialized == false) {
				return;
			}
			int cur;
			if (SteamUserStats.GetStat(s, out cur)) {
				cur					+= val;
				if (cur < 1024) {
					SteamUserStats.SetStat(s, cur);
					SteamUserStats.StoreStats();
				}
			} else {
				ProjectTower.gamestate.GameConsole.WriteLine("Stat not found: " + s);
			}
		}

		internal static void ResetAchievements() {
			if (steamInitialized) {
				// Passing true resets achievements as well as stats.
				SteamUserStats.ResetAllStats(true);
				SteamUserStats.StoreStats();
			}
		}

		/// <summary>
		/// Returns false when Steam is not initialized; otherwise returns whatever GetAchievement
		/// writes into completed.
		/// </summary>
		internal static bool GetHasAchievement(string p) {
			bool completed				 = false;
			if (SteamServiceMgr.steamInitialized) {
				bool status				 = SteamUserStats.GetAchievement(p, out completed);
			}
			return completed;
		}

		/// <summary>
		/// The random "_N" suffix spreads reads and writes over several boards per area. Only a
		/// zoneEnter below -1 maps to "UNKNOWN", which still gets the suffix.
		/// </summary>
		internal static string GetLeaderboardAreaName() {
			string append				 = "_" + Rand.GetRandomInt(0, 2).ToString();
			int start					 = ProjectTower.player.PlayerMgr.GetMainPlayer().zoneEnter;
			if (start < -1) {
				return "UNKNOWN" + append;
			}
			return ProjectTower.map.AreaCatalog.engStr[ProjectTower.map.AreaCatalog.GetAreaIndexFromSpriteFlags(start)].ToString().ToUpper() + append;
		}

		/// <summary>
		/// Same area name, but without the random suffix.
		/// </summary>
		internal static string GetLeaderboardAreaNameNotRandom() {
			int start					 = ProjectTower.player.PlayerMgr.GetMainPlayer().zoneEnter;
			if (start < -1) {
				return "UNKNOWN";
			}
			return ProjectTower.map.AreaCatalog.engStr[ProjectTower.map.AreaCatalog.GetAreaIndexFromSpriteFlags(start)].ToString().ToUpper();
		}

		/// <summary>
		/// Adds the message locally and, when writeToServer is set, packs it into messageBuffer and
		/// starts an upload (state 5, then 6 after the find). While another leaderboard operation
		/// is busy, the message is dropped entirely, not even added locally.
		/// </summary>
		internal static void AddMessageToWrite(ProjectTower.player.Player p, Microsoft.Xna.Framework.Vector2 loc, string message, string recipient, bool writeToServer) {
			if (leaderState.state != 0)	return;
			ProjectTower.gameservices.messages.BottleMessageMgr.AddMessage(p.name, loc, message, recipient, 0, 1f);
			if (writeToServer) {
				if (messageBuffer == null) {
					messageBuffer			 = new int[27];
				}
				// Zeroing clears text left from an earlier message, so shorter text ends in nulls
				// that the reader filters out.
				for (int i = 0; i < messageBuffer.Length; ++i) {
					messageBuffer[i]		 = 0;
				}
				messageBuffer[0]			 = (int) loc.X;
				messageBuffer[1]			 = (int) loc.Y;
				// Characters are packed from int 2 onward, after the position.
				SteamDataConversion.StringToIntArray(message, messageBuffer, 2, SteamDataConversion.GetRequiredIntArraySize(message));
				// The suffix is chosen again here, so the message can go to a different MSG board
				// than the one last read.
				GetLeaderboard("MSG_" + GetLeaderboardAreaName(), 5);
			}
		}
	}
}
