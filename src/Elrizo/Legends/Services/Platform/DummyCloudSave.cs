/*
 * Emulates cloud save slots with files in a folder under Application.persistentDataPath. Each slot
 * is a JSON file plus a sibling file holding its etag, and in-memory dictionaries keyed
 * "slot_{idx}" cache the last seen content, etag and fetch time. CacheSlots and DeleteSlot touch
 * disk immediately, while Push and PushSlot defer their read-compare-write into the Request's
 * callback. A push without overwrite succeeds only when the on-disk etag is empty or matches the
 * cached one. Otherwise it fails with KREQ_ERR_CLOUD_REMOTE_CHANGED and refreshes the cache from
 * disk, and OnSlotSaved uses that failure to merge, replace or ask the user.
 */
using System.Collections.Generic;
using System.IO;

using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class DummyCloudSave : IServiceCloudSave
	{
		/// <summary>
		/// Slots are numbered from 1, so CacheSlots reads slots 1 through 3.
		/// </summary>
		public static int MAX_SLOTS = 3;

		public static ServiceType serviceType = ServiceType.CLOUD_SAVE;

		/// <summary>
		/// Set to the current epoch whenever any cache entry is written or removed, so callers can
		/// notice the cache changed since they last looked.
		/// </summary>
		private double lastCacheChangeEpch;
		/// <summary>
		/// Static and computed once when the type is first used; Init creates the folder before any
		/// file access.
		/// </summary>
		private static string DIR = Application.persistentDataPath + "/_dummy_cloud_save";
		/// <summary>
		/// Static, so ids are shared and keep rising across every instance of this class; the first
		/// id handed out is 1.
		/// </summary>
		private static int lastRid = 0;

		private bool inited;
		private readonly Dictionary<int, IRequest> requests;
		private readonly Dictionary<string, string> cachedFiles;
		private readonly Dictionary<string, string> cachedFilesETag;
		/// <summary>
		/// The three caches are always written and removed together, so a key present in one is
		/// present in the others.
		/// </summary>
		private readonly Dictionary<string, double> cachedFilesEpoch;

		public DummyCloudSave()
		{
			requests = new Dictionary<int, IRequest>();
			cachedFiles = new Dictionary<string, string>();
			cachedFilesETag = new Dictionary<string, string>();
			cachedFilesEpoch = new Dictionary<string, double>();
		}

		/*** IService ***/
		public bool Init(Dictionary<string, string> args = null)
		{
			Directory.CreateDirectory(DIR);

			inited = true;
			return true;
		}

		public void Shutdown()
		{
			requests.Clear();
			inited = false;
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
			// Uses the same timing rule as the achievements service but with a 1-second threshold.
			// A timestamp of 100 checked at 102 passes 0; checked at 101 it passes 1.
			int status = (Util.UnixEpochNowSeconds() - rr.GetTimestamp()) > 1 ? 0 : 1;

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

		/*** IServiceCloudSave ***/

		public string GetCachedSlot(int idx)
		{
			string name = $"slot_{idx}";
			if(cachedFiles.ContainsKey(name))
				return cachedFiles[name];

			return "";
		}

		public string GetCachedETag(int idx)
		{
			string name = $"slot_{idx}";
			if(cachedFilesETag.ContainsKey(name))
				return cachedFilesETag[name];

			return "";
		}

		public double GetCachedEpoch(int idx)
		{
			string name = $"slot_{idx}";
			if(cachedFilesEpoch.ContainsKey(name))
				return cachedFilesEpoch[name];

			return 0;
		}

		public double GetLastCacheChangeEpoch()
		{
			return lastCacheChangeEpch;
		}

		public void CopySlotRemoteToLocal(int idx)
		{
			// Copies whatever the last CacheSlots or push left in the cache, so CacheSlots should
			// run first. An uncached slot writes an empty string.
			SaveGameManager.PutSlotData(idx, GetCachedSlot(idx));
		}

		public IRequest CacheSlots(System.Action<IRequest> f = null)
		{
			for (int idx = 1; idx <= MAX_SLOTS; ++ idx)
			{
				string name = DIR + $"/slot_{idx}.json";
				string ename = DIR + $"/slot_{idx}_etag.json";
				string cname = $"slot_{idx}";

				// Missing files are cached as empty strings. Every slot's epoch is stamped with
				// the time of this pass, not the file's age.
				cachedFiles[cname] = File.Exists(name)? File.ReadAllText(name) : "";
				cachedFilesETag[cname] = File.Exists(ename)? File.ReadAllText(ename) : "";
				cachedFilesEpoch[cname] = Util.UnixEpochNowSeconds();
				lastCacheChangeEpch = Util.UnixEpochNowSeconds();
			}

			lastRid++;
			IRequest rnew;
			// The caller's callback goes straight to the Request; all reading is already done
			// before the request exists.
			rnew = new Request(lastRid, serviceType, "CacheSlots", f);
			requests.Add(lastRid, rnew);
			return rnew;
		}

		public IRequest DeleteSlot(int idx, bool logical = false, System.Action<IRequest> f = null)
		{
			// A logical delete leaves a tombstone with a fresh random etag. Since the slot's
			// cached etag is removed below, a later push without overwrite sees a mismatch and
			// conflicts with the tombstone.
			if(logical)
			{
				string content = "{ \"deleted\": true, \"timestamp\": " + Util.UnixEpochNowSeconds() + "}";
				string etag = System.Guid.NewGuid().ToString();

				string name = DIR + $"/slot_{idx}.json";
				string ename = DIR + $"/slot_{idx}_etag.json";
				File.WriteAllText(name, content);
				File.WriteAllText(ename, etag);
			}
			else
			{
				string name = DIR + $"/slot_{idx}.json";
				string ename = DIR + $"/slot_{idx}_etag.json";
				// A physical delete removes both files. Either way, the cache entries are cleared
				// below and the change epoch is updated.
				File.Delete(name);
				File.Delete(ename);
			}

			string cname = $"slot_{idx}";
			cachedFiles.Remove(cname);
			cachedFilesETag.Remove(cname);
			cachedFilesEpoch.Remove(cname);
			lastCacheChangeEpch = Util.UnixEpochNowSeconds();

			lastRid++;
			IRequest rnew;
			rnew = new Request(lastRid, serviceType, "DeleteSlot", f);
			requests.Add(lastRid, rnew);
			return rnew;
		}

		public IRequest Push(string name, string data, string check_etag, System.Action<IRequest> f = null)
		{
			// All disk access happens inside this callback, so nothing is read or written until
			// the Request runs it.
			System.Action<IRequest> g = (rr) =>
			{
				string rname = name;
				string fname = DIR + "/" + name + ".json";
				string fename = DIR + "/" + name + "_etag.json";

				// Each successful write gets a new random etag, which also becomes the cached one,
				// so the next push from this instance passes the check.
				string etag = System.Guid.NewGuid().ToString();

				string current_etag = File.Exists(fename)? File.ReadAllText(fename) : "";
				string current_data = File.Exists(fname)? File.ReadAllText(fname) : "";
				double epoch_now = Util.UnixEpochNowSeconds();
				string cached_etag = cachedFilesETag.ContainsKey(rname)? cachedFilesETag[rname] : "";

				// Only the exact string "overwrite" skips the check. For example, the cache holds
				// etag A but another writer left B on disk: the push is refused, the cache takes B
				// and the disk data, and a retry would then succeed.
				if((check_etag != "overwrite") &&
				   (current_etag != "") &&
				   (current_etag != cached_etag))
				{
					// The status is set before the callback runs, so f sees both the error and the
					// refreshed cache.
					rr.UpdateStatus(RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED);
					cachedFiles[rname] = current_data;
					cachedFilesETag[rname] = current_etag;
					cachedFilesEpoch[rname] = epoch_now;
					lastCacheChangeEpch = epoch_now;
				}
				else
				{
					File.WriteAllText(fname, data);
					File.WriteAllText(fename, etag);
					cachedFiles[rname] = data;
					cachedFilesETag[rname] = etag;
					cachedFilesEpoch[rname] = epoch_now;
					lastCacheChangeEpch = epoch_now;
				}

				f?.Invoke(rr);
			};

			lastRid++;
			IRequest rnew;
			rnew = new Request(lastRid, serviceType, "Push", g);
			requests.Add(lastRid, rnew);
			return rnew;
		}

		public IRequest PushSlot(int idx, bool overwrite, System.Action<IRequest> f = null)
		{
			// Slot data is read now, at call time, so later local changes are not included. When
			// there is none, no request is created and null comes back.
			string slotData = SaveGameManager.GetSlotData(idx);
			if(slotData == null)
			{
				Debug.Log("PushSlot: error getting slot {idx} data");
				return null;
			}

			System.Action<IRequest> g = (rr) =>
			{
				string name = $"slot_{idx}";
				string fname = DIR + $"/slot_{idx}.json";
				string fename = DIR + $"/slot_{idx}_etag.json";

				string etag = System.Guid.NewGuid().ToString();

				string current_etag = File.Exists(fename)? File.ReadAllText(fename) : "";
				string current_data = File.Exists(fname)? File.ReadAllText(fname) : "";
				double epoch_now = Util.UnixEpochNowSeconds();

				// Uses the same conflict rule as Push, with the overwrite flag in place of the
				// "overwrite" string and the cached etag read through GetCachedETag.
				if((!overwrite) &&
				   (current_etag != "") &&
				   (current_etag != GetCachedETag(idx)))
				{
					rr.UpdateStatus(RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED);
					cachedFiles[name] = current_data;
					cachedFilesETag[name] = current_etag;
					cachedFilesEpoch[name] = epoch_now;
					lastCacheChangeEpch = epoch_now;
				}
				else
				{
					File.WriteAllText(fname, slotData);
					File.WriteAllText(fename, etag);
					cachedFiles[name] = slotData;
					cachedFilesETag[name] = etag;
					cachedFilesEpoch[name] = epoch_now;
					lastCacheChangeEpch = epoch_now;
				}

				f?.Invoke(rr);
			};

			lastRid++;
			IRequest rnew;
			rnew = new Request(lastRid, serviceType, "PushSlot", g);
			requests.Add(lastRid, rnew);
			return rnew;
		}

		/// <summary>
		/// Pushes the slot without overwrite. On success it only logs, and error codes other than a
		/// remote change are left alone.
		/// </summary>
		public void OnSlotSaved(int idx, SaveGame savegame)
		{
			System.Action<IRequest> g = (rr) =>
			{
				if(rr.GetStatus() == RequestStatus.SUCCESS)
				{
					Debug.Log("OnSlotSaved: slot {idx} success");
					return;
				}
				else if(rr.GetStatus() == RequestStatus.ERROR)
				{
					Debug.Log("OnSlotSaved: slot {idx} failed. Considreing options.");
					if(rr.GetErrorCode() == RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED)
					{
						// remote data doesn't match cached copy: we need to reconcile

						SaveGameMetadata lmeta = new SaveGameMetadata(SaveGameManager.GetSlotData(idx), true);
						SaveGameMetadata rmeta = new SaveGameMetadata(GetCachedSlot(idx), true);

						SaveGameSyncStatus sync_stratus = SaveGameMetadata.GetSyncStatus(lmeta, rmeta);
						switch(sync_stratus)
						{
						case SaveGameSyncStatus.UNKNOWN:
							Debug.Log("UNKNOWN: ignore");
							break;
						case SaveGameSyncStatus.EQUAL:
							Debug.Log("EQUAL: should not happen. will catch up in the next save (etag cached).");
							break;
						case SaveGameSyncStatus.DELETED:
							Debug.Log("DELETED: ignore while playing");
							break;
						case SaveGameSyncStatus.LOCAL_NEWER:
							Debug.Log("LOCAL_NEWER: will catch up in the next save (etag cached).");
							break;
						case SaveGameSyncStatus.REMOTE_NEWER:
							Debug.Log("REMOTE_NEWER: replacing local and restring. let user know.");
							SaveGameManager.PutSlot(idx, rmeta.parsedSaveGame);
							View.MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_REMOTE_NEWER");
							break;
						case SaveGameSyncStatus.RECONCILE:
							Debug.Log("RECONCILE: full reconciliation started.");
							View.MessageDialogFactory.ShowReconciliationDialog(idx, null, null);
							break;
						case SaveGameSyncStatus.MERGE:
							Debug.Log("MERGE: merged metagame, no runs exist.");
							SaveGame merge = SaveGameMetadata.MergeMetagame(lmeta.parsedSaveGame, rmeta.parsedSaveGame);
							SaveGameManager.PutSlot(idx, merge);
							View.MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED");
							break;
						case SaveGameSyncStatus.MERGE_RECONCILE:
							{
								Debug.Log("MERGE_RECONCILE: merged metagame, runs reconciliation started.");
								// Two candidates are built, each merged with its own side passed
								// first and keeping its own run, and the user chooses between them
								// in the dialog.
								SaveGame mergeLocal = SaveGameMetadata.MergeMetagame(lmeta.parsedSaveGame, rmeta.parsedSaveGame);
								SaveGame mergeRemote = SaveGameMetadata.MergeMetagame(rmeta.parsedSaveGame, lmeta.parsedSaveGame);
								mergeLocal.run = lmeta.parsedSaveGame.run.Clone();
								mergeRemote.run = rmeta.parsedSaveGame.run.Clone();
								SaveGameMetadata mergeLocalMeta = new SaveGameMetadata(mergeLocal);
								SaveGameMetadata mergeRemoteMeta = new SaveGameMetadata(mergeRemote);
								View.MessageDialogFactory.ShowReconciliationDialog(idx, mergeLocalMeta, mergeRemoteMeta);
							}
							break;
						case SaveGameSyncStatus.MERGE_LOCAL:
							{
								Debug.Log("MERGE_LOCAL: merged metagame, keep local run.");
								SaveGame merge2 = SaveGameMetadata.MergeMetagame(lmeta.parsedSaveGame, rmeta.parsedSaveGame);
								merge2.run = lmeta.parsedSaveGame.run.Clone();
								SaveGameManager.PutSlot(idx, merge2);
								View.MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED_LOCAL");
							}
							break;
						case SaveGameSyncStatus.MERGE_REMOTE:
							{
								Debug.Log("MERGE_LOCAL: merged metagame, keep remote run.");
								// Mirrors the local-merge case: the remote save is passed first
								// and its run is kept.
								SaveGame merge2 = SaveGameMetadata.MergeMetagame(rmeta.parsedSaveGame, lmeta.parsedSaveGame);
								merge2.run = rmeta.parsedSaveGame.run.Clone();
								SaveGameManager.PutSlot(idx, merge2);
								View.MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED_REMOTE");
							}
							break;
						}
					}
				}
			};

			// If the slot has no local data, PushSlot returns null and g never runs, so nothing is
			// reported.
			PushSlot(idx, false, g);
		}

		public void DebugBreakETag(int idx)
		{
			// Writes a fresh random etag over the slot's etag file without touching the cache. The
			// next non-overwrite push of that slot then fails as if another device had saved.
			string ename = DIR + $"/slot_{idx}_etag.json";

			string etag = System.Guid.NewGuid().ToString();
			File.WriteAllText(ename, etag);
		}

        public Dictionary<string, string> GetReportData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("dir", DIR);
            return data;
        }
	}
}
