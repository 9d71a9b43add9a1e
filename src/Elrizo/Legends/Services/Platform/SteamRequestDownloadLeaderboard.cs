/*
 * Downloads a range of entries from a Steam leaderboard and fills in each player's display name.
 * The constructor finds or creates the board. OnLeaderboardFindResult then records the total entry
 * count and starts the download. OnLeaderboardScoresDownloaded copies each entry into
 * leaderboardEntries and asks Steam for user names. OnPersonaStateChange completes the names that
 * arrive later. Result and TotalEntries hold the outcome once the status reports success.
 */
using System;
using System.Collections.Generic;

using Steamworks;

namespace Elrizo.Legends.Services.Platform {
    /// <summary>
    /// Adds the Steam user id to the shared entry type; the id is used to request and match persona
    /// names.
    /// </summary>
    public class SteamLeaderboardEntry : LeaderboardEntry {
        public CSteamID steamIDUser;
    }

    public class SteamRequestDownloadLeaderboard : SteamRequest {

        CallResult<LeaderboardFindResult_t> findOrCreateLeaderboardCallResult;
        CallResult<LeaderboardScoresDownloaded_t> leaderboardScoresDownloadedCallResult;

        Callback<PersonaStateChange_t> personaStateChangeCallback;
        int totalEntries;
        SteamLeaderboardRequestType requestType;
        /// <summary>
        /// Passed straight to DownloadLeaderboardEntries. For a global request they are rank
        /// bounds, and for a request around the user they are offsets from the user's position.
        /// </summary>
        int rangeStart;
        int rangeEnd;

        List<SteamLeaderboardEntry> leaderboardEntries = new List<SteamLeaderboardEntry>();

        public List<SteamLeaderboardEntry> Result => leaderboardEntries;
        public int TotalEntries => totalEntries;

        public SteamRequestDownloadLeaderboard(int id, ServiceType srv, string tag, string leaderboardId, SteamLeaderboardRequestType requestType, int indexStart, int indexEnd, Action<IRequest> f) : base(id, srv, tag, f) {
            this.requestType = requestType;
            rangeStart = indexStart; rangeEnd = indexEnd;
            if (IsReady()) {
                // The descending sort and numeric display only apply if Steam has to create the
                // board; an existing board keeps its own settings.
                ELeaderboardSortMethod lbSortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
                ELeaderboardDisplayType lbDisplayType = ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric;
                SteamAPICall_t hSteamApiCall = SteamUserStats.FindOrCreateLeaderboard(leaderboardId, lbSortMethod, lbDisplayType);
                if (hSteamApiCall != SteamAPICall_t.Invalid) {
                    findOrCreateLeaderboardCallResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
                    findOrCreateLeaderboardCallResult.Set(hSteamApiCall);
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_LB_INFO);
                }
            }
        }

        void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
            // m_bLeaderboardFound is a byte flag, so any value other than 1 counts as not found.
            if (bIOFailure || pCallback.m_bLeaderboardFound != 1) {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_INFO);
                return;
            }

            SteamLeaderboard_t hSteamLeaderboard = pCallback.m_hSteamLeaderboard;

            // TotalEntries is the board's full size, independent of how many entries the requested
            // range returns.
            totalEntries = SteamUserStats.GetLeaderboardEntryCount(hSteamLeaderboard);

            // The cast maps SteamLeaderboardRequestType to ELeaderboardDataRequest by numeric
            // value.
            ELeaderboardDataRequest eLeaderboardDataRequest = (ELeaderboardDataRequest)requestType;
            SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(hSteamLeaderboard, eLeaderboardDataRequest, rangeStart, rangeEnd);
            if (hSteamAPICall != SteamAPICall_t.Invalid) {
                leaderboardScoresDownloadedCallResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
                leaderboardScoresDownloadedCallResult.Set(hSteamAPICall);
            } else {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_INFO);
            }
        }

        void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure) {
            if (!bIOFailure) {
                SteamLeaderboardEntries_t hSteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
                int nEntryCount = pCallback.m_cEntryCount;
                // A three-slot buffer reused for every entry. It receives context, start date and
                // date in the order the upload sends them. m_cDetails guards each read, so an
                // entry with only one detail gets 0 for its start date and date.
                int[] pDetails = new int[3];
                for (int i = 0; i < nEntryCount; i++) {
                    LeaderboardEntry_t leaderboardEntry;
                    if (SteamUserStats.GetDownloadedLeaderboardEntry(hSteamLeaderboardEntries, i, out leaderboardEntry, pDetails, pDetails.Length)) {
                        leaderboardEntries.Add(new SteamLeaderboardEntry() {
                            steamIDUser = leaderboardEntry.m_steamIDUser,
                            globalRank = leaderboardEntry.m_nGlobalRank,
                            score = leaderboardEntry.m_nScore,
                            context = leaderboardEntry.m_cDetails > 0 ? pDetails[0] : 0,
                            startDate = leaderboardEntry.m_cDetails > 1 ? pDetails[1] : 0,
                            date = leaderboardEntry.m_cDetails > 2 ? pDetails[2] : 0,
                        });
                    } else {
                        // A single unreadable entry fails the whole request, discarding the
                        // entries already copied.
                        Dispose();
                        UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_INFO_ERROR);
                        return;
                    }
                }
                bool finished = true;

                // Created before the name requests so that it exists when their state changes
                // arrive.
                personaStateChangeCallback = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
                for (var entryIndex = 0; entryIndex < leaderboardEntries.Count; entryIndex++) {
                    SteamLeaderboardEntry entry = leaderboardEntries[entryIndex];
                    // Passing true asks only for the name. A false return means the name is
                    // already available. For example, with three entries of which two are cached,
                    // two names are read here and finished stays false for the third.
                    if (!SteamFriends.RequestUserInformation(entry.steamIDUser, true)) {
                        // If the name is already in cache, no state change event
                        // will be fired so we need to read the name now
                        entry.username = SteamFriends.GetFriendPersonaName(entry.steamIDUser);
                        leaderboardEntries[entryIndex] = entry;
                    } else {
                        // Name is pending - will be filled in event handler
                        finished = false;
                    }
                }
                // If every name was already cached, success is reported immediately without
                // waiting for any persona event.
                if (finished)
                    UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            } else {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_INFO_ERROR);
            }
        }

        void OnPersonaStateChange(PersonaStateChange_t pCallback) {
            bool success = true;
            for (int entryIndex = 0; entryIndex < leaderboardEntries.Count; entryIndex++) {
                SteamLeaderboardEntry entry = leaderboardEntries[entryIndex];
                // One event can fill several entries if the same user appears more than once. The
                // request finishes only when no entry's username is still null.
                if (entry.steamIDUser == (CSteamID)pCallback.m_ulSteamID) {
                    entry.username = SteamFriends.GetFriendPersonaName(entry.steamIDUser);
                    leaderboardEntries[entryIndex] = entry;
                }
                if (entry.username == null)
                    success = false;
            }
            if (success) {
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            }
        }

        /// <summary>
        /// Each handle is nulled after disposing, so repeated calls are harmless.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (findOrCreateLeaderboardCallResult != null) {
                findOrCreateLeaderboardCallResult.Dispose();
                findOrCreateLeaderboardCallResult = null;
            }
            if (leaderboardScoresDownloadedCallResult != null) {
                leaderboardScoresDownloadedCallResult.Dispose();
                leaderboardScoresDownloadedCallResult = null;
            }
            if (personaStateChangeCallback != null) {
                personaStateChangeCallback.Dispose();
                personaStateChangeCallback = null;
            }
        }
    }
}
