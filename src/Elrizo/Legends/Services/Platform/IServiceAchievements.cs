/*
 * Declares the achievements service as an IService, so PlatformManager initialises, updates and
 * polls it like the other services. Calls that return an IRequest report their status and error
 * code through it; their callback defaults to null, so a caller may pass none and poll the
 * request.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Achievements;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Achievements, leaderboards, the daily challenge configuration and the platform's
    /// achievements access point.
    /// </summary>
    public interface IServiceAchievements : IService
    {
        /// <summary>
        /// Sign-in and sign-out return nothing and take no callback, so their outcome is not
        /// reported through a request.
        /// </summary>
        void DoSignin();
        void DoSignout();

        IRequest CacheAchievements(Action<IRequest> f = null);
        List<string> ListCachedAchievements();
        void UnlockAchievement(string achId);
        void ResetAchievements();
        void HandleAchievementChanged(string id, int index, int progress, bool changed, AchievementInstance instance);
        void ShowAchievementsNative();
        bool IsShowingAchievementsNative();

        bool SupportsAccessPoint();
        bool SupportsGameCenter();
        void ShowAccessPointNative(AccessPointLocation location);
        void HideAccessPointNative();
        void TriggerAccessPointNative();
        void FocusAccessPointNative(bool value);
        bool IsFocusedAccessPointNative();
        bool IsLeaderboardUINative();
        Rect GetAccessPointRect();

        bool IsDataServerEnabled();
        /// <summary>
        /// Returns no request and its callback is required, so the result arrives only through that
        /// callback.
        /// </summary>
        void LoadChallengeInfo(Action<ChallengeInfo> callback);
        IRequest LoadDailyConfigInfo(Action<IRequest, DailyConfigInfo> f = null);
        IRequest LoadLeaderboardInfo(List<string> boardIds, Action<IRequest, LeaderboardInfoContainer> f = null);
        IRequest LoadLeaderboardScore(string boardId, Action<IRequest, LeaderboardScore> f = null);
        /// <summary>
        /// Unlike the other loads, its callback gets a list of entries and an int along with the
        /// request.
        /// </summary>
        IRequest DownloadLeaderboard(string boardId, int offset, bool global, int count,
            Action<IRequest, List<LeaderboardEntry>, int> f = null);
        string GetLeaderboardDailyId();
        string GetLeaderboardWeeklyId();
        void ShowLeaderboard(string leaderboardId);
        void SubmitScore(string boardId, int score, int context);
        void SubmitScoreRecurring(string boardId, int score, int context, int startDate);
    }
}
