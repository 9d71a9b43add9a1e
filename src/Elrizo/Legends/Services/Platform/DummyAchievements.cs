/*
 * Stands in for the platform achievements and leaderboard service without any network. Unlock,
 * reset, access-point and leaderboard UI calls only write to the Unity log. Each load call
 * registers a Request under an increasing id in a shared dictionary and returns it. Each load also
 * wraps the caller's callback in a closure that builds plausible data when the Request runs it:
 * today-based leaderboard periods, a random score, three fixed board entries or an open-ended
 * version window. UpdateRequest sets a request's status purely from how long ago its timestamp
 * was, so requests settle on their own after a short delay.
 */
using System.Collections.Generic;

using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;

using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class DummyAchievements : IServiceAchievements
	{
		/// <summary>
		/// Tags each Request created here so whoever holds the requests can tell which service they
		/// belong to.
		/// </summary>
		public readonly ServiceType serviceType = ServiceType.ACHIEVEMENTS;

		private bool inited;
		/// <summary>
		/// Holds open requests keyed by id. GetRequests hands out this same dictionary, and entries
		/// stay until RemoveRequest or Shutdown.
		/// </summary>
		private readonly Dictionary<int, IRequest> requests;

		/// <summary>
		/// Incremented before each use, so the first id is 1. Shutdown does not reset it, so ids
		/// keep rising across a shutdown and re-init.
		/// </summary>
		private int lastRid;

		public DummyAchievements()
		{
			requests = new Dictionary<int, IRequest>();
		}

		/*** IService ***/
		public bool Init(Dictionary<string, string> args = null)
		{
			inited = true;
			return true;
		}

		public void Shutdown()
		{
			inited = false;
			requests.Clear();
		}

		public bool IsReady()
		{
			return inited;
		}

		public void Update()
		{

		}

		public bool IsPaused()
		{
			return false;
		}

		public void SetPaused(bool value)
		{

		}

		public Dictionary<int, IRequest> GetRequests()
		{
			return requests;
		}

		public void UpdateRequest(int rid)
		{
			if(!requests.ContainsKey(rid))
				return;

			IRequest rr = requests[rid];
			// The elapsed whole seconds since the request's timestamp decide the code passed on.
			// With a timestamp of 100, a check at 103 gives 3 > 2 and passes 0, while a check at
			// 102 gives 2 and still passes 1.
			int status = (Util.UnixEpochNowSeconds() - rr.GetTimestamp()) > 2 ? 0 : 1;

			rr.UpdateStatus((RequestError) status);
		}

		public void RemoveRequest(int rid)
		{
			if(requests.ContainsKey(rid))
				requests.Remove(rid);
		}

		public void DoSignin()
		{

		}

		public void DoSignout()
		{

		}

		/*** IServiceAchievements ***/

		public void UnlockAchievement(string achId)
		{
			Debug.Log("UnlockAchievement(" + achId);
		}

		public void ResetAchievements()
		{
			Debug.Log("ResetAchievements()");
		}

		/// <summary>
		/// -1 means the achievements UI has never been shown; otherwise it holds the unscaled time
		/// of the last ShowAchievementsNative call.
		/// </summary>
		private float showTs = -1;

		public void ShowAchievementsNative()
		{
			// Unscaled time keeps the showing window below running even while Time.timeScale is
			// zero.
			showTs = Time.unscaledTime;
			Debug.Log("ShowAchievements()");
		}

		public bool SupportsAccessPoint()
		{
			return false;
		}

		public bool SupportsGameCenter()
		{
			return false;
		}

		public void ShowAccessPointNative(AccessPointLocation location)
		{
			Debug.Log($"ShowAccessPointNative({location})");
		}

		public void HideAccessPointNative()
		{
			Debug.Log("HideAccessPointNative()");
		}

		public void TriggerAccessPointNative()
		{
			Debug.Log("TriggerAccessPointNative()");
		}

		public void FocusAccessPointNative(bool value)
		{
			Debug.Log($"FocusAccessPointNative({value})");
		}

		public bool IsFocusedAccessPointNative()
		{
			return false;
		}

		public bool IsLeaderboardUINative()
		{
			return false;
		}

		public Rect GetAccessPointRect()
		{
			return new Rect(0, 0, 0, 0);
		}

		public bool IsShowingAchievementsNative()
		{
			// Reports the UI as showing for 3 seconds after ShowAchievementsNative. Shown at 10.0,
			// a query at 12.5 returns true and one at 13.0 returns false.
			if(showTs == -1)
				return false;

			if((Time.unscaledTime - showTs) < 3.0f)
			{
				Debug.Log($"IsPresentingGameCenter = YES");
				return true;
			}
			return false;
		}

		public bool IsDataServerEnabled()
		{
			return false;
		}

		public IRequest CacheAchievements(System.Action<IRequest> f = null)
		{
			Debug.Log("CacheAchievements()");

			// The wrapper logs the finished request's id before forwarding to the caller's
			// callback, which may be null.
			System.Action<IRequest> FF = (rr) =>
			{
				Debug.Log($"CacheAchievements request {"{"}rr.GetId(){"}"} finished");
                f?.Invoke(rr);
			};

			// The id is taken after the increment and the Request is stored before returning, so
			// UpdateRequest can find it at once.
			lastRid++;
			int rid = lastRid;
			IRequest rnew = new Request(rid, serviceType, "CacheAchievements", FF);
			requests.Add(rid, rnew);
			return rnew;
		}

		public List<string> ListCachedAchievements()
		{
			Debug.Log("ListCachedAchievements()");
            
            // Splitting this yields "Ach1", "Ach2" and two empty strings. The empties are dropped,
            // so the list always holds two ids.
            const string _sample = "Ach1,Ach2,,";
            var result = new List<string>();
            foreach (var s in _sample.Split(','))
            {
                if (s != string.Empty)
                    result.Add(s);
            }
            return result;
		}

		public void HandleAchievementChanged(string id, int index, int progress, bool changed, AchievementInstance instance)
		{
			// Only completion matters here; progress and the other arguments do not change the
			// outcome.
			if(instance.IsCompleted())
				UnlockAchievement(id);
		}

		public IRequest LoadLeaderboardInfo(List<string> boardIds, System.Action<IRequest, LeaderboardInfoContainer> f = null)
		{
			Debug.Log("LoadLeaderboardInfo()");

			System.Action<IRequest> FF = (rr) =>
			{
				Debug.LogFormat($"LoadLeaderboardInfo request {"{"}0{"}"} finished with {"{"}1{"}"}", rr.GetId(), (int) rr.GetErrorCode());

				// The container is built only when a callback was given. It reads boardIds when
				// the request finishes, so it reflects the list's contents at that moment.
				if(f != null)
				{
                    LeaderboardInfoContainer lbInfo = new LeaderboardInfoContainer();
                    lbInfo.leaderboards = new List<LeaderboardInfo>();
                    foreach (var id in boardIds)
                    {
                        lbInfo.leaderboards.Add(new LeaderboardInfo()
                        {
                            boardId = id,
                            startDate = (int)Util.UnixEpochTodaySeconds(),
                            nextStartDate = (int)(Util.UnixEpochTodaySeconds() + 86400L)
                        });
                    }
                    f(rr, lbInfo);
				}
				
			};

			lastRid++;
			int rid = lastRid;
			IRequest rnew = new Request(rid, serviceType, "LoadLeaderboardInfo", FF);
			requests.Add(rid, rnew);
			return rnew;
		}

		public void SubmitScore(string boardId, int score, int context)
		{
			Debug.LogFormat($"LeaderboardService: Submited to board: {"{"}0{"}"} - score:{"{"}1{"}"} - context:{"{"}2{"}"}", boardId, score, context);
		}

		public void SubmitScoreRecurring(string boardId, int score, int context, int startDate)
		{
			Debug.LogFormat($"LeaderboardService: Submited to board: {"{"}0{"}"} - score:{"{"}1{"}"} - context:{"{"}2{"}"} - startDate:{"{"}3{"}"}", boardId, score, context, startDate);

		}

		public IRequest LoadDailyConfigInfo(System.Action<IRequest, DailyConfigInfo> f = null)
		{
			Debug.Log("LoadDailyConfigInfo()");

			System.Action<IRequest> FF = (rr) =>
			{
				Debug.LogFormat($"LoadDailyConfigInfo request {"{"}0{"}"} finished with {"{"}1{"}"}", rr.GetId(), (int) rr.GetErrorCode());
				if(f != null)
				{
					// Every field of this minimum parses to zero whichever platform index
					// IsSupported picks. The null maximum makes IsSupported skip its upper-bound
					// check.
					DailyConfigInfo dinfo = new DailyConfigInfo()
					{
						minVersion = "0.0.0|0|0|0",
						maxVersion = null
					};

					f(rr, dinfo);
				}
			};

			lastRid++;
			int rid = lastRid;
			IRequest rnew = new Request(rid, serviceType, "LoadDailyConfigInfo", FF);
			requests.Add(rid, rnew);
			return rnew;
		}

		public Dictionary<string, string> GetReportData()
		{
			return new Dictionary<string, string>();
		}

		/* Leaderboards */

		public void ShowLeaderboard(string leaderboardId)
		{
			Debug.Log($"Leaderboard: Showing " + leaderboardId);
		}

		public IRequest LoadLeaderboardScore(string boardId, System.Action<IRequest, LeaderboardScore> f = null)
		{
			Debug.Log("LoadLeaderboardScore()");

			System.Action<IRequest> FF = (rr) =>
			{
				Debug.LogFormat($"LoadLeaderboardScore request {"{"}0{"}"} finished with {"{"}1{"}"}", rr.GetId(), (int) rr.GetErrorCode());

				if(f != null)
				{
                    LeaderboardScore scoreInfo = new LeaderboardScore();
                    scoreInfo.boardId = boardId;
                    scoreInfo.startDate = (int)Util.UnixEpochTodaySeconds();
                    // Random.Range with ints excludes the upper bound, so the score falls in
                    // 13321..40231.
                    scoreInfo.score = UnityEngine.Random.Range(13321, 40232);
                    scoreInfo.context = scoreInfo.startDate;
                    // The score is dated two hours (7200 seconds) after the period start, and that
                    // start also serves as its context.
                    scoreInfo.date = scoreInfo.startDate + (2 * 3600);
                    scoreInfo.rank = 1;
                    f(rr, scoreInfo);
				}
			};

			lastRid++;
			int rid = lastRid;
			IRequest rnew = new Request(rid, serviceType, "LoadLeaderboardScore", FF);
			requests.Add(rid, rnew);
			return rnew;

		}
        
        public string GetLeaderboardDailyId() {
            // The daily and weekly board ids come from the active build flavor's quick-play arena
            // config rather than from the platform.
            return BuildFlavors.config.quickPlayArena.leaderboardDailyId;

        }
        public string GetLeaderboardWeeklyId() {
            return BuildFlavors.config.quickPlayArena.leaderboardWeeklyId;
        }

		public IRequest DownloadLeaderboard(string boardId, int context, bool global, int count, System.Action<IRequest, List<LeaderboardEntry>, int> f = null)
		{
			Debug.Log("DownloadLeaderboard()");

			System.Action<IRequest> FF = (rr) =>
			{
				Debug.LogFormat($"DownloadLeaderboard request {"{"}0{"}"} finished with {"{"}1{"}"}", rr.GetId(), (int) rr.GetErrorCode());
				if(f != null)
				{
                    // Three fixed entries ranked 1 to 3 carry the requested context. The count
                    // passed on is the list's size, 3.
                    var boardData = new List<LeaderboardEntry>();
					boardData.Add(new LeaderboardEntry()
					{
                        username = "a",
                        globalRank = 1,
                        score = 123,
                        context = context,
                        startDate = 0,
                        date = 0
					});
					boardData.Add(new LeaderboardEntry()
					{
                        username = "b",
                        globalRank = 2,
                        score = 456,
                        context = context,
                        startDate = 0,
                        date = 0
					});
					boardData.Add(new LeaderboardEntry()
					{
                        username = "c",
                        globalRank = 3,
                        score = 678,
                        context = context,
                        startDate = 0,
                        date = 0
					});
					f(rr, boardData, boardData.Count);
				}
			};

			lastRid++;
			int rid = lastRid;
			IRequest rnew = new Request(rid, serviceType, "LoadDailyConfigInfo", FF);
			requests.Add(rid, rnew);
			return rnew;

		}

        public void LoadChallengeInfo(System.Action<ChallengeInfo> callback)
        {
            // Answers synchronously with null, so the callback must not itself be null and must
            // handle a missing challenge.
            callback(null);
        }
    }
}
