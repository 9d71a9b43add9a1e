/*
 * Fetches challenge information over HTTP for platform achievement services, and declares the
 * abstract members each platform implementation must supply. LoadChallengeInfo reads the URL from
 * the build flavor config and tags the GET request with the application identifier and a
 * store-platform string. It parses a 200 response as JSON into ChallengeInfo, runs the
 * OnLoadChallengeInfo hook, then passes the result to the caller's callback. A missing URL or a
 * failed request logs an error and hands the callback null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame.Achievements;
using UnityEngine;
using UnityEngine.Networking;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Base for platform achievement and leaderboard services; subclasses implement every abstract
    /// member, and only the challenge-info loading is shared here.
    /// </summary>
    abstract public class AbstractAchievements : IServiceAchievements, IService
    {
        protected AbstractAchievements() { }
        public abstract void Update();
        public abstract void RemoveRequest(int rid);
        public abstract void UpdateRequest(int rid);
        public abstract Dictionary<int, IRequest> GetRequests();
        public abstract IRequest CacheAchievements(Action<IRequest> f = null);
        public abstract void DoSignin();
        public abstract void DoSignout();

        public abstract IRequest DownloadLeaderboard(string boardId, int context, bool global, int globalCount,
            Action<IRequest, List<LeaderboardEntry>, int> f = null);

        public abstract void FocusAccessPointNative(bool value);
        public abstract Rect GetAccessPointRect();
        public abstract string GetLeaderboardDailyId();
        public abstract string GetLeaderboardWeeklyId();

        public abstract Dictionary<string, string> GetReportData();

        public abstract void HandleAchievementChanged(string id, int index, int progress, bool changed,
            AchievementInstance instance);

        public abstract void HideAccessPointNative();
        public abstract bool Init(Dictionary<string, string> args = null);
        public abstract bool IsFocusedAccessPointNative();
        public abstract bool IsLeaderboardUINative();
        public abstract bool IsPaused();
        public abstract bool IsReady();
        public abstract bool IsShowingAchievementsNative();
        public abstract bool IsDataServerEnabled();
        public abstract List<string> ListCachedAchievements();
        public abstract IRequest LoadDailyConfigInfo(Action<IRequest, DailyConfigInfo> f = null);

        public abstract IRequest LoadLeaderboardInfo(List<string> boardIds,
            Action<IRequest, LeaderboardInfoContainer> f = null);

        public abstract IRequest LoadLeaderboardScore(string boardId, Action<IRequest, LeaderboardScore> f = null);
        public abstract void ResetAchievements();
        public abstract void SetPaused(bool value);
        public abstract void ShowAccessPointNative(AccessPointLocation location);
        public abstract void ShowAchievementsNative();
        public abstract void ShowLeaderboard(string leaderboardId);
        public abstract void Shutdown();
        public abstract void SubmitScore(string boardId, int score, int context);
        public abstract void SubmitScoreRecurring(string boardId, int score, int context, int startDate);
        public abstract bool SupportsAccessPoint();
        public abstract bool SupportsGameCenter();
        public abstract void TriggerAccessPointNative();
        public abstract void UnlockAchievement(string achId);

        /// <summary>
        /// Hook that subclasses override to react to newly loaded challenge info; it runs just
        /// before the caller's callback and does nothing by default.
        /// </summary>
        protected virtual void OnLoadChallengeInfo(ChallengeInfo newChallengeInfo)
        {
            return;
        }

        /// <summary>
        /// Completes asynchronously: the callback fires from the request's completed event, not
        /// before this method returns, except when the URL is blank.
        /// </summary>
        public virtual void LoadChallengeInfo(Action<ChallengeInfo> callback)
        {
            // The null-conditional keeps a missing challenge section from throwing, so it falls
            // into the blank-URL branch below.
            string url = BuildFlavors.config.challenge?.url;
            if (!string.IsNullOrWhiteSpace(url))
            {
                UnityWebRequest request = UnityWebRequest.Get(url);
                // The server receives the bundle id as a header rather than a query parameter.
                request.SetRequestHeader("bundleid", PlatformManager.Instance.Utils.GetApplicationIdentifier());

                // Joins the store and the lower-cased asset bundle platform name with a dash, for
                // example a store of beta and a platform of iOS give beta-ios.
                string platformName = $"{BuildFlavors.config.store}-{AssetBundles.Utility.GetPlatformName().ToLower()}";
                request.SetRequestHeader("platform", platformName);
                
                // The lambda captures request, so the response is read from that object rather
                // than from the op argument.
                request.SendWebRequest().completed += (op =>
                {
                    // Only status 200 counts as success; any other code, including other 2xx
                    // codes, takes the error branch.
                    if (request.responseCode == 200)
                    {
                        string json = Encoding.UTF8.GetString(request.downloadHandler.data);
                        ChallengeInfo newChallengeInfo = JsonUtility.FromJson<ChallengeInfo>(json);
                        // OnLoadChallengeInfo runs only when a callback was passed, so a call
                        // without a callback parses the response but never reaches the hook.
                        if (callback != null)
                        {
                            OnLoadChallengeInfo(newChallengeInfo);
                            callback.Invoke(newChallengeInfo);
                        }
                    }
                    else
                    {
                        // The callback still receives null here so callers can tell a failure
                        // apart from a pending request.
                        Debug.LogError("Error getting challenge info: " + request.error);
                        callback?.Invoke(null);
                    }
                });
            }
            else
            {
                // Reported synchronously, so with a blank URL the callback runs before this method
                // returns.
                Debug.LogError("Empty url in build flavor");
                callback?.Invoke(null);
            }
        }
    }
}
