// Stands in for the Steamworks.NET binding's SteamUGC and SteamRemoteStorage (Workshop items).
// The user's subscribed items are the folders steamlocal/workshop/<published file id>/, already
// installed there; an item's primary file is the first file in its folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamUGC
	{
		const int RESULTS_PER_PAGE = 50;
		static readonly List<List<string>> queryPage = new List<List<string>>();
		static readonly List<int> queryTotal = new List<int>();

		static string Workshop { get { return Path.Combine(SteamAPI.dir, "workshop"); } }

		internal static string ItemFolder(ulong id)
		{
			return Path.Combine(Workshop, id.ToString());
		}

		static uint UnixTime(DateTime t)
		{
			return (uint) new DateTimeOffset(t).ToUnixTimeSeconds();
		}

		internal static string PrimaryFile(string folder)
		{
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			return files.Length > 0 ? files[0] : null;
		}

		// Subscribed items, newest subscription first, one page of 50 (pages count from 1).
		public static UGCQueryHandle_t CreateQueryUserUGCRequest(AccountID_t unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType, EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
		{
			// The account, list type, matching type, sort order and app ids are ignored: every
			// local item is listed newest first. Steam instead filters and sorts by these
			// arguments.
			Directory.CreateDirectory(Workshop);
			List<string> items = new List<string>();
			ulong id;
			foreach (string d in Directory.GetDirectories(Workshop))
				if (ulong.TryParse(Path.GetFileName(d), out id)) items.Add(d);
			items.Sort((a, b) => Directory.GetCreationTimeUtc(b).CompareTo(Directory.GetCreationTimeUtc(a)));
			int first = (int) Math.Max(unPage - 1, 0) * RESULTS_PER_PAGE;
			lock (SteamAPI.sync)
			{
				queryPage.Add(items.GetRange(Math.Min(first, items.Count), Math.Max(0, Math.Min(RESULTS_PER_PAGE, items.Count - first))));
				queryTotal.Add(items.Count);
				return new UGCQueryHandle_t { m_UGCQueryHandle = (ulong) queryPage.Count };
			}
		}

		// Local items carry no tags, so tag matching leaves the query as it is.
		public static bool SetMatchAnyTag(UGCQueryHandle_t handle, bool bMatchAnyTag)
		{
			return true;
		}

		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			int q = (int) handle.m_UGCQueryHandle - 1;
			lock (SteamAPI.sync)
				return SteamAPI.PostResult(new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultOK,
					m_unNumResultsReturned = (uint) queryPage[q].Count, m_unTotalMatchingResults = (uint) queryTotal[q], m_bCachedData = false });
		}

		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			string folder;
			lock (SteamAPI.sync) folder = queryPage[(int) handle.m_UGCQueryHandle - 1][(int) index];
			string file = PrimaryFile(folder);
			// Here the title is the primary file's name and the description is always empty. Steam
			// returns the item's published title and description.
			pDetails = new SteamUGCDetails_t {
				m_nPublishedFileId = new PublishedFileId_t { m_PublishedFileId = ulong.Parse(Path.GetFileName(folder)) },
				m_rgchTitle = file == null ? "" : Path.GetFileNameWithoutExtension(file),
				m_rgchDescription = "",
				m_pchFileName = file == null ? "" : Path.GetFileName(file),
				m_nFileSize = file == null ? 0 : (int) new FileInfo(file).Length,
				m_rtimeAddedToUserList = UnixTime(Directory.GetCreationTimeUtc(folder)) };
			return true;
		}

		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			string folder = ItemFolder(nPublishedFileID.m_PublishedFileId);
			punSizeOnDisk = 0;
			punTimeStamp = 0;
			pchFolder = null;
			if (!Directory.Exists(folder)) return false;
			foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				punSizeOnDisk += (ulong) new FileInfo(f).Length;
			pchFolder = Path.GetFullPath(folder);
			punTimeStamp = UnixTime(Directory.GetLastWriteTimeUtc(folder));
			return true;
		}

		public static uint GetItemState(PublishedFileId_t nPublishedFileID)
		{
			return (uint) (Directory.Exists(ItemFolder(nPublishedFileID.m_PublishedFileId))
				? EItemState.k_EItemStateSubscribed | EItemState.k_EItemStateInstalled : EItemState.k_EItemStateNone);
		}

		// Subscribed items are installed already, so there is nothing to fetch.
		public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
		{
			return Directory.Exists(ItemFolder(nPublishedFileID.m_PublishedFileId));
		}

		public static bool GetItemDownloadInfo(PublishedFileId_t nPublishedFileID, out ulong punBytesDownloaded, out ulong punBytesTotal)
		{
			string folder;
			uint time;
			bool installed = GetItemInstallInfo(nPublishedFileID, out punBytesTotal, out folder, 260, out time);
			punBytesDownloaded = punBytesTotal;
			return installed;
		}
	}

	public static class SteamRemoteStorage
	{
		// A file handle here is the published id of the item whose primary file it reads.
		public static int UGCRead(UGCHandle_t hContent, byte[] pvData, int cubDataToRead, uint cOffset, EUGCReadAction eAction)
		{
			string folder = SteamUGC.ItemFolder(hContent.m_UGCHandle);
			string file = Directory.Exists(folder) ? SteamUGC.PrimaryFile(folder) : null;
			if (file == null) return 0;
			using (FileStream s = File.OpenRead(file))
			{
				s.Position = cOffset;
				return s.Read(pvData, 0, cubDataToRead);
			}
		}
	}
}
