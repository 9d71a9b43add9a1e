/*
 * Implements the achievements and leaderboard service on top of Steam. Init registers for
 * stats-stored notifications and queues a current-stats request that keeps retrying until it
 * succeeds, after which the Steam achievement names are known. Work that needs Steam results is
 * modelled as requests kept in one dictionary by id; PlatformManager.Update updates them, fires
 * their callbacks and removes them through UpdateRequest and RemoveRequest. Unlocks asked for
 * early are queued and replayed by Update once stats load, and Update keeps calling StoreStats
 * until it succeeds. Several members required by the base class do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame.Achievements;
using Steamworks;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class SteamAchievements : AbstractAchievements
    {
        private const ServiceType serviceType = ServiceType.ACHIEVEMENTS;

        /// <summary>
        /// Holds all outstanding requests by id. GetRequests returns this live dictionary, so
        /// PlatformManager sees additions made here.
        /// </summary>
        private Dictionary<int, IRequest> requests = new Dictionary<int, IRequest>();

        /// <summary>
        /// The next id to hand out. Ids start at 0 and only grow for the life of this instance.
        /// </summary>
        private int currentRequestId = 0;

        /// <summary>
        /// Set once the current-stats request succeeds. It gates the Steam calls in
        /// UnlockAchievement, ListCachedAchievements and Update.
        /// </summary>
        private bool requestCurrentStatsSuccesful = false;

        /// <summary>
        /// Unlocks waiting for stats to load, or for a failed SetAchievement to be retried. Each
        /// name appears at most once.
        /// </summary>
        private List<string> pendingUnlocks = new List<string>();
        /// <summary>
        /// Scratch copy used by Update, so replays can re-queue names into pendingUnlocks while it
        /// is being drained.
        /// </summary>
        private List<string> achievementsBuffer = new List<string>();

        private List<string> knownAchievements = new List<string>();

        /// <summary>
        /// Set by unlocks and by a failed store notification. Update clears it only when StoreStats
        /// returns true.
        /// </summary>
        private bool storeStatsPending = false;

        /// <summary>
        /// Keeps the Steam callback registration for stats-stored results referenced.
        /// </summary>
        private Callback<UserStatsStored_t> userStatsStoredCallback;

        /// <summary>
        /// Null until OnLoadChallengeInfo stores a value; the daily and weekly id getters return
        /// null until then.
        /// </summary>
        private ChallengeInfo serverChallengeInfo;

        /// <summary>
        /// A request that needs no Steam round trip: it is built with the success code, and
        /// PlatformManager.Update runs its callback once it sees the request is no longer pending.
        /// </summary>
        public class DummyRequest : SteamRequest
        {
            public DummyRequest(int id, ServiceType srv, string tag, Action<IRequest> f) : base(id, srv, tag, f)
            {
                UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            }
        }

        /// <summary>
        /// Returns false and queues nothing when Steam is not initialized. The flag is reset first,
        /// so a later Init starts from unloaded stats.
        /// </summary>
        public override bool Init(Dictionary<string, string> args = null)
        {
            requestCurrentStatsSuccesful = false;

            if (!SteamManager.Initialized)
            {
                return false;
            }
            else
            {
                userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

                // Declared before it is assigned so the lambda can pass itself back into
                // CacheAchievements.
                Action<IRequest> getAchievementsCallback = null;

                // On failure, the same callback is queued again with a delay of 1f, so loading
                // repeats until one attempt succeeds.
                getAchievementsCallback = new Action<IRequest>(req =>
                {
                    if (req.GetStatus() == RequestStatus.SUCCESS)
                    {
                        // Only names Steam reports are accepted by UnlockAchievement. An unlock
                        // asked for before this list fills is queued and checked once it loads.
                        knownAchievements.Clear();

                        uint numAchievements = SteamUserStats.GetNumAchievements();

                        for (uint i = 0; i < numAchievements; ++i)
                        {
                            string id = SteamUserStats.GetAchievementName(i);
                            knownAchievements.Add(id);
                        }

                        requestCurrentStatsSuccesful = true;
                    }

                    else CacheAchievements(1f, getAchievementsCallback);
                });

                // The first attempt has no delay. The returned request is not kept, because
                // PlatformManager settles it through the requests dictionary.
                CacheAchievements(getAchievementsCallback);

                return true;
            }
        }

        /// <summary>
        /// A failed store for this app sets storeStatsPending again, so the next Update calls
        /// StoreStats once more. Successes and results for other app ids are ignored.
        /// </summary>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            AppId_t appId = SteamUtils.GetAppID();

            if ((pCallback.m_nGameID == appId.m_AppId) && (pCallback.m_eResult != EResult.k_EResultOK))
            {
                storeStatsPending = true;
            }
        }

        /// <summary>
        /// Disposes SteamRequest instances before forgetting every request and queued unlock.
        /// </summary>
        public override void Shutdown()
        {
            foreach (var pair in requests)
            {
                var req = pair.Value as SteamRequest;

                if (req != null)
                {
                    req.Dispose();
                }
            }

            requests.Clear();
            achievementsBuffer.Clear();
            pendingUnlocks.Clear();
        }

        /// <summary>
        /// Uses post-increment, so the first id is 0, the next is 1, and so on.
        /// </summary>
        public int CreateRequestId()
        {
            return currentRequestId++;
        }

        public override IRequest CacheAchievements(Action<IRequest> f = null)
        {
            return CacheAchievements(0f, f);
        }

        /// <summary>
        /// Every load gets a fresh id and is added to the requests dictionary. The delay is passed
        /// to the request unchanged.
        /// </summary>
        protected IRequest CacheAchievements(float delay, Action<IRequest> f)
        {
            int rid = CreateRequestId();

            SteamRequestCurrentStats req = new SteamRequestCurrentStats(rid, ServiceType.ACHIEVEMENTS, "CacheAchievements", delay, f);

            requests.Add(rid, req);

            return req;
        }

        public override Dictionary<string, string> GetReportData()
        {
            return new Dictionary<string, string>();
        }

        public override Dictionary<int, IRequest> GetRequests()
        {
            return requests;
        }

        /// <summary>
        /// Only a completed instance triggers an unlock; progress changes alone do not reach Steam.
        /// </summary>
        public override void HandleAchievementChanged(string id, int index, int progress, bool changed, AchievementInstance instance)
        {
            if (instance.IsCompleted())
            {
                UnlockAchievement(id);
            }
        }

        /// <summary>
        /// While this is false, PlatformManager skips this service, its Update and its requests.
        /// </summary>
        public override bool IsReady()
        {
            return SteamManager.Initialized;
        }

        /// <summary>
        /// Empty until stats have loaded. After that, it asks Steam about each achievement and
        /// lists those reported as achieved, skipping any whose lookup fails.
        /// </summary>
        public override List<string> ListCachedAchievements()
        {
            List<string> list = new List<string>();

            if (requestCurrentStatsSuccesful)
            {
                uint numAchievements = SteamUserStats.GetNumAchievements();

                for (uint i = 0; i < numAchievements; ++i)
                {
                    string id = SteamUserStats.GetAchievementName(i);
                    bool achieved = false;

                    bool result = SteamUserStats.GetAchievement(id, out achieved);

                    if (result)
                    {
                        if (achieved)
                        {
                            list.Add(id);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Unknown ids are ignored. PlatformManager calls this after firing a callback or on
        /// timeout.
        /// </summary>
        public override void RemoveRequest(int rid)
        {
            if (requests.ContainsKey(rid))
            {
                SteamRequest req = requests[rid] as SteamRequest;
                requests.Remove(rid);
                req.Dispose();
            }
        }

        public override void ResetAchievements()
        {
        }

        /// <summary>
        /// A known name, or any name before stats load, always sets storeStatsPending. If stats
        /// aren't loaded or SetAchievement fails, the name is queued once for Update to retry.
        /// </summary>
        public override void UnlockAchievement(string achId)
        {
            // Example: an unlock asked for before stats load skips SetAchievement and is queued.
            // Once stats load, Update replays it, and if Steam does not list the name, it is only
            // logged and dropped.
            if (!requestCurrentStatsSuccesful || knownAchievements.Contains(achId))
            {
                // The && keeps SetAchievement from being called before stats have loaded.
                bool setSuccesful = requestCurrentStatsSuccesful && SteamUserStats.SetAchievement(achId);
                storeStatsPending = true;

                if (!setSuccesful && !pendingUnlocks.Contains(achId))
                {
                    pendingUnlocks.Add(achId);
                }
            }
            else
            {
                Debug.Log("Unkown achievement (it doesn't exist in Steam): " + achId);
            }
        }

        /// <summary>
        /// Requests that are not SteamRequest instances are left unchanged.
        /// </summary>
        public override void UpdateRequest(int rid)
        {
            if (requests.ContainsKey(rid))
            {
                SteamRequest req = requests[rid] as SteamRequest;

                if (req != null)
                {
                    req.Update();
                }
            }
        }

        /// <summary>
        /// Does nothing until stats have loaded.
        /// </summary>
        public override void Update()
        {
            if (requestCurrentStatsSuccesful)
            {
                if (pendingUnlocks.Count > 0)
                {
                    // pendingUnlocks is emptied before the replay because UnlockAchievement may
                    // add a name back when SetAchievement fails again. The buffer keeps those
                    // re-queued names apart from the ones being processed.
                    achievementsBuffer.Clear();
                    achievementsBuffer.AddRange(pendingUnlocks);
                    pendingUnlocks.Clear();

                    // Walks backwards so RemoveAt leaves the remaining indices valid; the buffer
                    // is empty when the loop ends.
                    for (int i = achievementsBuffer.Count - 1; i >= 0; --i)
                    {
                        string achId = achievementsBuffer[i];
                        UnlockAchievement(achId);
                        achievementsBuffer.RemoveAt(i);
                    }
                }

                if (storeStatsPending)
                {
                    // If StoreStats returns false, the flag stays set for the next poll.
                    storeStatsPending = !SteamUserStats.StoreStats();
                }
            }
        }

        public override bool IsPaused()
        {
            return false;
        }

        public override void SetPaused(bool value)
        {
        }

        public override void DoSignin()
        {
        }

        public override void DoSignout()
        {
        }

        public override void FocusAccessPointNative(bool value)
        {
        }

        public override bool IsFocusedAccessPointNative()
        {
            return false;
        }

        public override bool IsLeaderboardUINative()
        {
            return false;
        }

        public override Rect GetAccessPointRect()
        {
            return new Rect(0f, 0f, 0f, 0f);
        }

        public override void HideAccessPointNative()
        {
        }

        public override bool IsShowingAchievementsNative()
        {
            return false;
        }

        /// <summary>
        /// Demo builds report no data server.
        /// </summary>
        public override bool IsDataServerEnabled()
        {
            if (BuildFlavors.config.IsDemo()) { return false; }
            return true;
        }

        public override bool SupportsGameCenter()
        {
            return false;
        }

        public override bool SupportsAccessPoint()
        {
            return false;
        }

        public override void TriggerAccessPointNative()
        {
        }

        public override void ShowAccessPointNative(AccessPointLocation location)
        {
        }

        public override void ShowAchievementsNative()
        {
        }

        public override void ShowLeaderboard(string leaderboardId)
        {
        }

        /// <summary>
        /// The caller's context is overwritten with 0, and only the current server time and the
        /// start of the day are used for dates.
        /// </summary>
        public override void SubmitScore(string boardId, int score, int context)
        {
            context = 0;

            // startDate is the start of the current UTC day in Steam server time; the zero offset
            // treats GetToday's date as UTC. Example: a server time of 1,000,000,000 gives
            // 999,993,600, since 6,400 seconds have passed since that midnight.
            int startDate = (int)new DateTimeOffset(GetToday(), TimeSpan.Zero).ToUnixTimeSeconds();
            int date = (int)GetNow();

            int rid = CreateRequestId();

            requests.Add(rid, new SteamRequestUploadScore(rid, ServiceType.ACHIEVEMENTS, "SubmitScore", boardId, score, context, startDate, date, null));
        }

        /// <summary>
        /// Unlike SubmitScore, the caller's context and startDate are sent as given; only the
        /// current server time is filled in.
        /// </summary>
        public override void SubmitScoreRecurring(string boardId, int score, int context, int startDate)
        {
            int rid = CreateRequestId();

            int date = (int)GetNow();

            requests.Add(rid, new SteamRequestUploadScore(rid, ServiceType.ACHIEVEMENTS, "SubmitScoreRecurring", boardId, score, context, startDate, date, null));
        }

        /// <summary>
        /// No Steam call is made. A DummyRequest carries the callback, which passes fixed
        /// configuration values once PlatformManager finds the request finished.
        /// </summary>
        public override IRequest LoadDailyConfigInfo(Action<IRequest, DailyConfigInfo> f = null)
        {
            int rid = CreateRequestId();

            Action<IRequest> callback = r =>
            {
                if (f != null)
                {
                    DailyConfigInfo info = new DailyConfigInfo() { minVersion = "0.0.0|0|0|0", maxVersion = null };

                    f(r, info);
                }
            };

            IRequest req = new DummyRequest(rid, ServiceType.ACHIEVEMENTS, "LoadDailyConfigInfo", callback);

            requests.Add(rid, req);

            return req;
        }

        public override IRequest LoadLeaderboardInfo(List<string> boardIds, Action<IRequest, LeaderboardInfoContainer> f = null)
        {
            // Its leaderboards list stays null, and the callback hands over this same container
            // when the dummy request is settled.
            LeaderboardInfoContainer container = new LeaderboardInfoContainer();
            container.leaderboards = null;

            int rid = CreateRequestId();

            Action<IRequest> callback = r =>
            {
                if (f != null)
                {
                    f(r, container);
                }
            };

            IRequest req = new DummyRequest(rid, ServiceType.ACHIEVEMENTS, "LoadLeaderboardInfo", callback);

            requests.Add(rid, req);

            return req;
        }

        public override IRequest LoadLeaderboardScore(string boardId, Action<IRequest, LeaderboardScore> f = null)
        {
            int rid = CreateRequestId();

            // On success, a LeaderboardScore is created even if Steam returned no entry, leaving
            // its fields at their defaults. On failure, the callback receives null.
            Action<IRequest> callback = r =>
            {
                if (f != null)
                {
                    SteamRequestDownloadLeaderboard _req = r as SteamRequestDownloadLeaderboard;

                    LeaderboardScore leaderboard = null;

                    if (_req.GetStatus() == RequestStatus.SUCCESS)
                    {
                        leaderboard = new LeaderboardScore();

                        if (_req.Result != null && _req.Result.Count > 0)
                        {
                            // Only the first returned entry is used.
                            SteamLeaderboardEntry entry = _req.Result[0];

                            leaderboard.username = entry.username;
                            leaderboard.boardId = boardId;
                            leaderboard.score = entry.score;
                            leaderboard.context = entry.context;
                            leaderboard.startDate = entry.startDate;
                            leaderboard.rank = entry.globalRank;
                            leaderboard.date = entry.date;
                        }
                    }

                    f(r, leaderboard);
                }
            };


            // Asks for the range 0 to 0 around the current user.
            IRequest req = new SteamRequestDownloadLeaderboard(rid, ServiceType.ACHIEVEMENTS, "LoadLeaderboardScore", boardId, SteamLeaderboardRequestType.GlobalAroundUser, 0, 0, callback);

            requests.Add(rid, req);

            return req;
        }

        /// <summary>
        /// Midnight of the current UTC day in Steam server time, as a DateTime without an offset.
        /// </summary>
        private DateTime GetToday()
        {
            return DateTimeOffset.FromUnixTimeSeconds(SteamUtils.GetServerRealTime()).Date;
        }

        private uint GetNow()
        {
            return SteamUtils.GetServerRealTime();
        }

        /// <summary>
        /// Picks the first challenge leaderboard whose kind equals DAILY; ?. returns null when none
        /// matches.
        /// </summary>
        public override string GetLeaderboardDailyId()
        {
            if (serverChallengeInfo != null)
            {
                return serverChallengeInfo.leaderboards.Find(elem => LeaderboardInfo.DAILY.Equals(elem.kind))?.boardId;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetLeaderboardDailyId, but for the WEEKLY kind.
        /// </summary>
        public override string GetLeaderboardWeeklyId()
        {
            if (serverChallengeInfo != null)
            {
                return serverChallengeInfo.leaderboards.Find(elem => LeaderboardInfo.WEEKLY.Equals(elem.kind))?.boardId;
            }

            return null;
        }

        /// <summary>
        /// global chooses between the global and friends lists. Rows 0 through globalCount - 1 are
        /// requested, so a globalCount of 10 asks for rows 0 to 9.
        /// </summary>
        public override IRequest DownloadLeaderboard(string boardId, int context, bool global, int globalCount, Action<IRequest, List<LeaderboardEntry>, int> f = null)
        {
            SteamLeaderboardRequestType idFilter = global ? SteamLeaderboardRequestType.Global : SteamLeaderboardRequestType.Friends;

            int rid = CreateRequestId();

            Action<IRequest> callback = r =>
            {
                // The callback gets null on failure and an empty list when a successful request
                // returned no rows, plus the request's TotalEntries either way.
                List<LeaderboardEntry> list = null;

                SteamRequestDownloadLeaderboard _req = r as SteamRequestDownloadLeaderboard;
                if (_req.GetStatus() == RequestStatus.SUCCESS)
                {
                    list = new List<LeaderboardEntry>();
                    if (_req.Result != null)
                    {
                        list.AddRange(_req.Result);
                    }
                }

                if (f != null)
                {
                    f(_req, list, _req.TotalEntries);
                }
            };

            IRequest req = new SteamRequestDownloadLeaderboard(rid, ServiceType.ACHIEVEMENTS, "DownloadLeaderboard", boardId, idFilter, 0, globalCount - 1, callback);

            requests.Add(rid, req);

            return req;
        }

        /// <summary>
        /// Stores the server's challenge info for the daily and weekly leaderboard id getters.
        /// </summary>
        protected override void OnLoadChallengeInfo(ChallengeInfo newChallengeInfo)
        {
            serverChallengeInfo = newChallengeInfo;
        }
    }
}
