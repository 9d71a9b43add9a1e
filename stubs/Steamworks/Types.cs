// Stand-in for Steamworks.NET's handle types, enums and callback structs used by the game's Steam services.
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static explicit operator AppId_t(uint value) => new AppId_t(value);
        public static bool operator ==(AppId_t a, AppId_t b) => a.m_AppId == b.m_AppId;
        public static bool operator !=(AppId_t a, AppId_t b) => a.m_AppId != b.m_AppId;
        public override bool Equals(object other) => other is AppId_t o && o == this;
        public override int GetHashCode() => m_AppId.GetHashCode();
        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong value) { m_SteamID = value; }
        public static explicit operator CSteamID(ulong value) => new CSteamID(value);
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public override bool Equals(object other) => other is CSteamID o && o == this;
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) => a.m_SteamAPICall == b.m_SteamAPICall;
        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) => a.m_SteamAPICall != b.m_SteamAPICall;
        public override bool Equals(object other) => other is SteamAPICall_t o && o == this;
        public override int GetHashCode() => m_SteamAPICall.GetHashCode();
    }

    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }

    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

    /// <summary>
    /// Only two of the Steamworks result codes, at their library values; any other code has no name
    /// here.
    /// </summary>
    public enum EResult { k_EResultOK = 1, k_EResultFileNotFound = 9 }

    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodDescending = 2 }

    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNumeric = 1 }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }

    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser, k_ELeaderboardDataRequestFriends }

    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None }

    public enum ERemoteStorageLocalFileChange { k_ERemoteStorageLocalFileChange_Invalid }

    public enum ERemoteStorageFilePathType { k_ERemoteStorageFilePathType_Invalid }

    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }

    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; public CSteamID m_steamIDUser; }

    /// <summary>
    /// The Steamworks struct also holds the read offset, m_nOffset, which this stub lacks.
    /// </summary>
    public struct RemoteStorageFileReadAsyncComplete_t { public SteamAPICall_t m_hFileReadAsync; public EResult m_eResult; public uint m_cubRead; }

    public struct RemoteStorageFileWriteAsyncComplete_t { public EResult m_eResult; }

    public struct RemoteStorageLocalFileChange_t { }

    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }

    /// <summary>
    /// Only the success flag; the Steamworks struct also carries the leaderboard, the score,
    /// whether it changed and the new and previous global rank.
    /// </summary>
    public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; }

    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }

    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; public int m_cDetails; }

    public struct PersonaStateChange_t { public ulong m_ulSteamID; }
}
