// Stands in for the handle, result-struct and enum types of the Steamworks.NET binding of the
// Steam client API: only those the game's steam/SteamServiceMgr.cs uses.
namespace Steamworks
{
	public struct SteamAPICall_t { public ulong m_SteamAPICall; }
	public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
	public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }
	public struct UGCQueryHandle_t { public ulong m_UGCQueryHandle; }
	public struct UGCHandle_t { public ulong m_UGCHandle; }
	public struct AccountID_t { public uint m_AccountID; }

	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
		public override string ToString() { return m_PublishedFileId.ToString(); }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
		public AccountID_t GetAccountID() { return new AccountID_t { m_AccountID = (uint) m_SteamID }; }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	/// <summary>
	/// These enums name only the values the game uses. Every other Steam result, state or option
	/// has no member here.
	/// </summary>
	public enum EResult { k_EResultOK = 1 }
	public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodNone = 0 }
	public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNumeric = 1 }
	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodForceUpdate = 2 }
	public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestFriends = 2 }
	public enum EUserUGCList { k_EUserUGCList_Subscribed = 6 }
	public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_UsableInGame = 10 }
	public enum EUserUGCListSortOrder { k_EUserUGCListSortOrder_SubscriptionDateDesc = 6 }
	public enum EUGCReadAction { k_EUGCRead_Close = 2 }
	[System.Flags]
	public enum EItemState { k_EItemStateNone = 0, k_EItemStateSubscribed = 1, k_EItemStateInstalled = 4 }

	public struct GameOverlayActivated_t { }
	public struct UserStatsReceived_t { }
	public struct UserStatsStored_t { }
	public struct GlobalStatsReceived_t { }
	public struct LeaderboardScoreUploaded_t { }

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
	}

	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
		public uint m_unTotalMatchingResults;
		public bool m_bCachedData;
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public string m_pchFileName;
		public int m_nFileSize;
		public uint m_rtimeAddedToUserList;
	}

	public struct RemoteStorageDownloadUGCResult_t
	{
		public EResult m_eResult;
		public UGCHandle_t m_hFile;
		public int m_nSizeInBytes;
		public string m_pchFileName;
	}
}
