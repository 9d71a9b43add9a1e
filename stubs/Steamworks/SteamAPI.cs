// Stand-in for Steamworks.NET's API classes, answering as when no Steam client is running: init fails, nothing is stored, found or sent.
namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Always true, which in Steamworks tells the caller to quit at once because Steam
        /// relaunches the game; the real call returns false when the process may carry on.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => true;
        public static bool Init() => false;
        public static void Shutdown() { }
        /// <summary>
        /// Empty: in Steamworks.NET this dispatches pending callbacks and call results to their
        /// registered handlers, so here no handler is ever called.
        /// </summary>
        public static void RunCallbacks() { }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }
    }

    public static class SteamApps
    {
        public static int GetAppBuildId() => 0;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID(0);
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => AppId_t.Invalid;
        public static uint GetServerRealTime() => 0;
        public static bool IsSteamRunningOnSteamDeck() => false;
    }

    public static class SteamFriends
    {
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) => false;
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => "";
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) { }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static uint GetNumAchievements() => 0;
        public static string GetAchievementName(uint iAchievement) => "";
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) => false;
        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType) => SteamAPICall_t.Invalid;
        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard) => 0;
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) => SteamAPICall_t.Invalid;
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax) { pLeaderboardEntry = default; return false; }
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) => SteamAPICall_t.Invalid;
    }

    public static class SteamRemoteStorage
    {
        public static bool IsCloudEnabledForAccount() => false;
        public static bool IsCloudEnabledForApp() => false;
        public static bool FileExists(string pchFile) => false;
        public static int GetFileSize(string pchFile) => 0;
        public static long GetFileTimestamp(string pchFile) => 0;
        public static bool FileDelete(string pchFile) => false;
        public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead) => SteamAPICall_t.Invalid;
        public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead) => false;
        public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData) => SteamAPICall_t.Invalid;
        public static bool BeginFileWriteBatch() => false;
        public static bool EndFileWriteBatch() => false;
        public static int GetLocalFileChangeCount() => 0;
        public static string GetLocalFileChange(int iFile, out ERemoteStorageLocalFileChange pEChangeType, out ERemoteStorageFilePathType pEFilePathType)
        {
            pEChangeType = ERemoteStorageLocalFileChange.k_ERemoteStorageLocalFileChange_Invalid;
            pEFilePathType = ERemoteStorageFilePathType.k_ERemoteStorageFilePathType_Invalid;
            return null;
        }
    }
}
