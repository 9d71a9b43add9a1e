/*
 * Connects the game's achievement and leaderboard service interface to a native library through
 * DllImport entry points. Calls that return nothing to the game go straight through: unlocking,
 * resetting, showing native screens, submitting scores and driving the access point. Calls that
 * load data get an integer request id from the native side and store a Request under that id in
 * requests. UpdateRequest copies the native status for an id into its Request. When a Request's
 * action runs after success, it fetches the JSON payload for the same id with
 * gkw_get_request_data, while RemoveRequest passes that id to gkw_delete_request. Init only stores
 * containerName, which LoadDailyConfigInfo needs later; DoSignin calls gkw_initialize, and IsReady
 * reports whether the native status is 1.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class AppleAchievements : IServiceAchievements
    {
        /// <summary>
        /// Every DllImport in this class binds to this library name. AppleCloudSave declares the
        /// same name, so both classes call into one native library.
        /// </summary>
        internal const string LibName = "kapplecloud-mac";

        /// <summary>
        /// Every Request created here is tagged with this value.
        /// </summary>
        public readonly ServiceType serviceType = ServiceType.ACHIEVEMENTS;

        /// <summary>
        /// Requests waiting on the native side, keyed by the id the native call returned. Add
        /// throws if the native side hands back an id that is still stored. GetRequests exposes
        /// this same instance.
        /// </summary>
        private readonly Dictionary<int, IRequest> requests;

        /// <summary>
        /// Maps a game-side achievement id to the id sent to the native side. Ids without an entry
        /// are sent unchanged.
        /// </summary>
        private readonly Dictionary<string, string> localToRemote;
        /// <summary>
        /// Inverse of localToRemote, filled in the constructor and used when reading cached ids
        /// back.
        /// </summary>
        private readonly Dictionary<string, string> remoteToLocal;

        /// <summary>
        /// Null until Init succeeds. LoadDailyConfigInfo passes it on as the container id.
        /// </summary>
        private string containerName;

        public AppleAchievements()
        {
            requests = new Dictionary<int, IRequest>();
            localToRemote = new Dictionary<string, string>();
            remoteToLocal = new Dictionary<string, string>();
            // Pairs must be added before the loop below so that remoteToLocal picks them up. If
            // two local ids map to the same remote id, the reverse Add throws.
            localToRemote.Add("after_tutorial", "after_tutorial_arcadeFTUX");

            foreach (KeyValuePair<string, string> entry in localToRemote)
            {
                remoteToLocal.Add(entry.Value, entry.Key);
            }
        }

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_initialize")]
        private static extern bool gkw_initialize();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_shutdown")]
        private static extern void gkw_shutdown();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_get_status")]
        private static extern int gkw_get_status();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_get_request_status")]
        private static extern int gkw_get_request_status(int rid);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_delete_request")]
        private static extern void gkw_delete_request(int rid);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_get_request_data")]
        private static extern string gkw_get_request_data(int rid);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_is_supported")]
        private static extern bool gkw_access_point_is_supported();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_show")]
        private static extern void gkw_access_point_show(int location);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_hide")]
        private static extern void gkw_access_point_hide();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_show_highlights")]
        private static extern void gkw_access_point_show_highlights(bool value);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_trigger")]
        private static extern void gkw_access_point_trigger();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_set_focus")]
        private static extern void gkw_access_point_set_focus(bool value);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_get_focus")]
        private static extern bool gkw_access_point_get_focus();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_get_frame_x")]
        private static extern float gkw_access_point_get_frame_x();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_get_frame_y")]
        private static extern float gkw_access_point_get_frame_y();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_get_frame_w")]
        private static extern float gkw_access_point_get_frame_w();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_access_point_get_frame_h")]
        private static extern float gkw_access_point_get_frame_h();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_ach_unlock")]
        private static extern bool gkw_ach_unlock(string name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_ach_reset_all")]
        private static extern bool gkw_ach_reset_all();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_ach_get_cached")]
        private static extern string gkw_ach_get_cached();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_create_request_ach_update_cache")]
        private static extern int gkw_create_request_ach_update_cache();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_ach_show")]
        private static extern void gkw_ach_show();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_ach_is_showing")]
        private static extern bool gkw_ach_is_showing();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_lb_submit_score")]
        private static extern void gkw_lb_submit_score(string board_id, int score);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_lb_show_board")]
        private static extern void gkw_lb_show_board(string board_id);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_lb_load_info")]
        private static extern int gkw_lb_load_info(string board_id);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_lb_submit_score_recurring")]
        private static extern void gkw_lb_submit_score_recurring(string board_id, int score, int context, int startDate);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_daily_load_config")]
        private static extern int gkw_daily_load_config(string bundleId, string containerId);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "gkw_lb_load_score")]
        private static extern int gkw_lb_load_score(string board_id);

        /// <summary>
        /// Fails, with a log line, when args is null or lacks "containerName". Otherwise it stores
        /// that value as given and returns true without touching the native library.
        /// </summary>
        public bool Init(Dictionary<string, string> args = null)
        {
            if (args == null || !args.ContainsKey("containerName"))
            {
                Debug.Log("Error initializing AppleAchievements: containerName arg missing");
                return false;
            }

            containerName = args["containerName"];
            return true;
        }

        /// <summary>
        /// Drops every tracked Request without deleting each native request, then shuts down the
        /// native side.
        /// </summary>
        public void Shutdown()
        {
            requests.Clear();
            gkw_shutdown();
        }

        /// <summary>
        /// Only a native status of exactly 1 counts as ready.
        /// </summary>
        public bool IsReady()
        {
            return gkw_get_status() == 1;
        }

        public void Update()
        {
        }

        /// <summary>
        /// There is no per-frame work or pausing here. IsPaused returns false and SetPaused ignores
        /// its value.
        /// </summary>
        public bool IsPaused()
        {
            return false;
        }

        public void SetPaused(bool value)
        {
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers affect this service.
        /// </summary>
        public Dictionary<int, IRequest> GetRequests()
        {
            return requests;
        }

        /// <summary>
        /// Ids not in requests are ignored. The native status integer is cast straight to
        /// RequestError, so the native codes must line up with that enum's values.
        /// </summary>
        public void UpdateRequest(int rid)
        {
            if (!requests.ContainsKey(rid))
            {
                return;
            }

            IRequest request = requests[rid];
            RequestError errorCode = (RequestError) gkw_get_request_status(rid);
            request.UpdateStatus(errorCode);
        }

        /// <summary>
        /// Works whether or not the id was tracked. The native request is deleted only while
        /// IsReady is true, so removing an id while the native side is not ready leaves the native
        /// request in place.
        /// </summary>
        public void RemoveRequest(int rid)
        {
            if (requests.ContainsKey(rid))
            {
                requests.Remove(rid);
            }

            if (IsReady())
            {
                gkw_delete_request(rid);
            }
        }

        /// <summary>
        /// Native initialization happens here, not in Init, and its bool result is discarded.
        /// </summary>
        public void DoSignin()
        {
            gkw_initialize();
        }

        public void DoSignout()
        {
        }


        /// <summary>
        /// Translates the id before sending it: "after_tutorial" goes out as
        /// "after_tutorial_arcadeFTUX", and any other id goes out as is. The native bool result is
        /// discarded.
        /// </summary>
        public void UnlockAchievement(string achId)
        {
            gkw_ach_unlock(localToRemote.ContainsKey(achId) ? localToRemote[achId] : achId);
        }

        public void ResetAchievements()
        {
            gkw_ach_reset_all();
        }

        public void ShowAchievementsNative()
        {
            gkw_ach_show();
        }

        /// <summary>
        /// These three capability checks return constants and do not ask the native side.
        /// </summary>
        public bool SupportsGameCenter()
        {
            return true;
        }

        public bool IsShowingAchievementsNative()
        {
            return gkw_ach_is_showing();
        }

        public bool IsDataServerEnabled()
        {
            return false;
        }

        public bool SupportsAccessPoint()
        {
            return gkw_access_point_is_supported();
        }

        /// <summary>
        /// Sends the enum's underlying integer, so AccessPointLocation values must match the
        /// location numbers the native side expects.
        /// </summary>
        public void ShowAccessPointNative(AccessPointLocation location)
        {
            gkw_access_point_show((int) location);
        }

        public void HideAccessPointNative()
        {
            gkw_access_point_hide();
        }

        public void TriggerAccessPointNative()
        {
            gkw_access_point_trigger();
        }

        public void FocusAccessPointNative(bool value)
        {
            gkw_access_point_set_focus(value);
        }

        public bool IsFocusedAccessPointNative()
        {
            return gkw_access_point_get_focus();
        }

        public bool IsLeaderboardUINative()
        {
            return true;
        }

        /// <summary>
        /// Builds the rectangle from four separate native calls, in whatever coordinate space the
        /// native side reports.
        /// </summary>
        public Rect GetAccessPointRect()
        {
            float x = gkw_access_point_get_frame_x();
            float y = gkw_access_point_get_frame_y();
            float width = gkw_access_point_get_frame_w();
            float height = gkw_access_point_get_frame_h();
            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Wraps f so that the finish is logged first; f may be null. The returned Request is also
        /// stored in requests under the native id.
        /// </summary>
        public IRequest CacheAchievements(Action<IRequest> f = null)
        {
            Action<IRequest> action = (IRequest rr) =>
            {
                Debug.Log($"CacheAchievement request {rr.GetId()} finished");
                if (f != null)
                {
                    f(rr);
                }
            };

            int rid = gkw_create_request_ach_update_cache();
            IRequest request = new Request(rid, serviceType, "CacheAchievements", action);
            requests.Add(rid, request);
            return request;
        }

        /// <summary>
        /// Splits the native comma-separated list and maps each id back to its local name. For
        /// example, "x,,after_tutorial_arcadeFTUX" yields ["x", "after_tutorial"]. A null or empty
        /// string, and empty items, add nothing.
        /// </summary>
        public List<string> ListCachedAchievements()
        {
            List<string> list = new List<string>();
            string raw = gkw_ach_get_cached();
            Debug.Log("ListCachedAchievements() raw: " + raw);
            if (raw != null && raw != "")
            {
                foreach (string id in raw.Split(','))
                {
                    if (id != "")
                    {
                        list.Add(remoteToLocal.ContainsKey(id) ? remoteToLocal[id] : id);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Only completion matters here; index, progress and changed are not read. Each call for a
        /// completed instance sends the unlock again.
        /// </summary>
        public void HandleAchievementChanged(string id, int index, int progress, bool changed, AchievementInstance instance)
        {
            if (instance.IsCompleted())
            {
                UnlockAchievement(id);
            }
        }

        /// <summary>
        /// Nothing is reported for this service, so the dictionary is empty.
        /// </summary>
        public Dictionary<string, string> GetReportData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            return data;
        }

        /// <summary>
        /// On success, the action parses the payload for its id as a LeaderboardInfoContainer. On
        /// any other status, f receives the request with null info.
        /// </summary>
        public IRequest LoadLeaderboardInfo(List<string> boardIds, Action<IRequest, LeaderboardInfoContainer> f = null)
        {
            Action<IRequest> action = (IRequest rr) =>
            {
                Debug.Log($"LoadLeaderboardInfo request {rr.GetId()} finished with {(int) rr.GetErrorCode()}");
                if (f != null)
                {
                    LeaderboardInfoContainer info = null;
                    if (rr.GetStatus() == RequestStatus.SUCCESS)
                    {
                        info = JsonUtility.FromJson<LeaderboardInfoContainer>(gkw_get_request_data(rr.GetId()));
                    }

                    f(rr, info);
                }
            };

            // The board ids are combined into one string by ToStringArray with a "|" separator
            // before being passed to the native call.
            int rid = gkw_lb_load_info(boardIds.ToStringArray("|"));
            IRequest request = new Request(rid, serviceType, "LoadLeaderboardInfo", action);
            requests.Add(rid, request);
            return request;
        }

        public void SubmitScore(string boardId, int score, int context)
        {
            gkw_lb_submit_score(boardId, score);
        }

        /// <summary>
        /// All four values are forwarded unchanged.
        /// </summary>
        public void SubmitScoreRecurring(string boardId, int score, int context, int startDate)
        {
            gkw_lb_submit_score_recurring(boardId, score, context, startDate);
        }

        /// <summary>
        /// Needs the application identifier and the containerName stored by Init; if Init has not
        /// succeeded, null is passed as the container id. The result handling follows the same
        /// pattern as LoadLeaderboardInfo, with DailyConfigInfo as the type.
        /// </summary>
        public IRequest LoadDailyConfigInfo(Action<IRequest, DailyConfigInfo> f = null)
        {
            Action<IRequest> action = (IRequest rr) =>
            {
                Debug.Log($"LoadDailyConfig request {rr.GetId()} finished with {(int) rr.GetErrorCode()}");
                if (f != null)
                {
                    DailyConfigInfo info = null;

                    if (rr.GetStatus() == RequestStatus.SUCCESS)
                    {
                        info = JsonUtility.FromJson<DailyConfigInfo>(gkw_get_request_data(rr.GetId()));
                    }

                    f(rr, info);
                }
            };

            string bundleId = PlatformManager.Instance.Utils.GetApplicationIdentifier();
            string containerId = containerName;
            int rid = gkw_daily_load_config(bundleId, containerId);

            IRequest request = new Request(rid, serviceType, "LoadDailyConfig", action);
            requests.Add(rid, request);
            return request;
        }

        public void ShowLeaderboard(string leaderboardId)
        {
            gkw_lb_show_board(leaderboardId);
        }

        /// <summary>
        /// On success, the action parses the payload for its id as a LeaderboardScore. Otherwise f
        /// gets null.
        /// </summary>
        public IRequest LoadLeaderboardScore(string boardId, Action<IRequest, LeaderboardScore> f = null)
        {
            Action<IRequest> action = (IRequest rr) =>
            {
                Debug.Log($"LoadLeaderboardScore request {rr.GetId()} finished with {(int) rr.GetErrorCode()}");

                if (f != null)
                {
                    LeaderboardScore info = null;
                    if (rr.GetStatus() == RequestStatus.SUCCESS)
                    {
                        info = JsonUtility.FromJson<LeaderboardScore>(gkw_get_request_data(rr.GetId()));
                    }

                    f(rr, info);
                }
            };

            int rid = gkw_lb_load_score(boardId);
            IRequest request = new Request(rid, serviceType, "LoadLeaderboardScore", action);
            requests.Add(rid, request);
            return request;
        }

        /// <summary>
        /// The native wrapper has no call that lists a board's entries (boards are shown with
        /// ShowLeaderboard), so this answers at once with a failed request and no entries.
        /// </summary>
        public IRequest DownloadLeaderboard(string boardId, int offset, bool global, int count, Action<IRequest, List<LeaderboardEntry>, int> f = null)
        {
            // This Request is never stored in requests, so UpdateRequest skips it. Its status is
            // set here, before the caller sees it.
            IRequest request = new Request(-1, serviceType, "DownloadLeaderboard", null);
            request.UpdateStatus(RequestError.KREQ_ERR_SERVICE_UNAVAILABLE);
            // f, if given, runs synchronously with no entries and a count of 0.
            f?.Invoke(request, null, 0);
            return request;
        }

        /// <summary>
        /// Both board ids come from the build flavor configuration, not from the native side.
        /// </summary>
        public string GetLeaderboardDailyId()
        {
            return BuildFlavors.config.quickPlayArena.leaderboardDailyId;
        }

        public string GetLeaderboardWeeklyId()
        {
            return BuildFlavors.config.quickPlayArena.leaderboardWeeklyId;
        }

        /// <summary>
        /// Answers synchronously with null. callback must not be null, or Invoke throws.
        /// </summary>
        public void LoadChallengeInfo(Action<ChallengeInfo> callback)
        {
            callback.Invoke(null);
        }
    }
}
