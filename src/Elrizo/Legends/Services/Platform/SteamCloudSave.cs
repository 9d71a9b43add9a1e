/*
 * Keeps an in-memory cache of the save slots stored in Steam Remote Storage and turns each cloud
 * operation into a Steam request that it tracks by id. CacheSlots, Push and DeleteSlot each build
 * a request, store it in the shared request table and return it. When the request completes, its
 * callback writes into or removes from the slot cache before the caller's callback runs. The
 * request table is also handed to SteamReadFilesRequest through ISteamRequestFactory, so the
 * per-file child reads sit in the same table. Steam's local-file-change callback only removes
 * cache entries. Every cache change stamps lastCacheChangeEpoch.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class SteamCloudSave : AbstractCloudSave, ISteamRequestFactory
	{
		/// <summary>
		/// Slot numbers run from 1 to MAX_SLOTS inclusive, as the loop in CacheSlots shows.
		/// </summary>
		public const int MAX_SLOTS = 3;
		private const ServiceType serviceType = ServiceType.CLOUD_SAVE;

		/// <summary>
		/// Every live request keyed by id, including the child reads that SteamReadFilesRequest
		/// registers through AddRequest; Dictionary.Add throws on a duplicate id.
		/// </summary>
		private readonly Dictionary<int, IRequest> requests = new Dictionary<int, IRequest>();
		/// <summary>
		/// Static, so ids are unique across all instances in the process, starting at 0.
		/// </summary>
		private static int currentRequestId = 0;

		/// <summary>
		/// Held in a field so the Steam callback registration stays referenced for the life of this
		/// object.
		/// </summary>
		private Steamworks.Callback<Steamworks.RemoteStorageLocalFileChange_t> remoteStorageLocalFileChangeCallback;
		/// <summary>
		/// Keyed by the file name passed to Cache, which is a slot filename in every call shown
		/// here.
		/// </summary>
		Dictionary<string, CacheData> cachedFilesData = new Dictionary<string, CacheData>();
		/// <summary>
		/// Unix seconds of the last real cache change, so callers can detect a change by comparing
		/// values.
		/// </summary>
		private double lastCacheChangeEpoch;

		private struct CacheData
		{
			public string data;
			public string etag;
			public double epoch;
		}

		/// <summary>
		/// Without an initialized SteamManager no change callback is registered, and local file
		/// changes will then never uncache anything.
		/// </summary>
		override public bool Init(Dictionary<string, string> args = null)
		{
			if (SteamManager.Initialized)
			{
				remoteStorageLocalFileChangeCallback = Steamworks.Callback<Steamworks.RemoteStorageLocalFileChange_t>.Create(OnRemoteStorageLocalFileChange);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Walks every pending local change and drops its entry. Names that are not cached, such as
		/// etag files, leave the cache and its change epoch untouched.
		/// </summary>
		void OnRemoteStorageLocalFileChange(Steamworks.RemoteStorageLocalFileChange_t pCallback)
		{
			int nChanges = Steamworks.SteamRemoteStorage.GetLocalFileChangeCount();
			for (int i = 0; i < nChanges; i++)
			{
				Steamworks.ERemoteStorageLocalFileChange eFileChange;
				Steamworks.ERemoteStorageFilePathType eFilePathType;
				string file = Steamworks.SteamRemoteStorage.GetLocalFileChange(i, out eFileChange, out eFilePathType);
				//only uncache, cached will not be updated until we know the request has reached the cloud 
				Uncache(file);
			}
		}

		/// <summary>
		/// On failure the cache is left as it was. On success each slot is either cached or
		/// uncached, depending on whether a complete entry came back.
		/// </summary>
		override public IRequest CacheSlots(Action<IRequest> f = null)
		{
			// The parent id is taken before the constructor makes the child ids. With
			// currentRequestId at 10, the parent gets 10 and the three slot reads get 11, 12 and
			// 13.
			int id = CreateRequestId();

			List<string> filenames = new List<string>();
			for (int slotIdx = 1; slotIdx <= MAX_SLOTS; slotIdx++)
			{
				filenames.Add(GetSlotFilename(slotIdx));
			}
			Action<IRequest> finished = (r) =>
			{
				if (r.GetStatus() == RequestStatus.SUCCESS)
				{
					Debug.Log($"CacheSlots success");
					List<SteamReadFilesRequest.FileData> result = (r as SteamReadFilesRequest).Datas;
					for (int i = 0; i < result.Count; i++)
					{
						SteamReadFilesRequest.FileData data = result[i];
						// A missing file, a failed read and an epoch of 0 all end up here as
						// absent, because SteamReadFilesRequest reports them with null fields and
						// a 0.0 epoch.
						if (data.name != null && data.data != null && data.etag != null && data.epoch > 0.0)
						{
							Debug.Log($"{data.name}, {data.data.Length}, {data.etag}, {data.epoch}");
							Cache(data.name, data.data, data.etag, data.epoch);
						}
						else
						{
							Debug.Log($"{data.name} empty");
							Uncache(data.name);
						}
					}
				}
				else
				{
					Debug.Log($"CacheSlots failed with error {r.GetErrorCode()}");
				}
				if (f != null)
				{
					f(r);
				}
			};

			// The children are added to requests inside this constructor, before the parent itself
			// is added below.
			IRequest request = new SteamReadFilesRequest(id, serviceType, "CacheSlots", finished, filenames, this);
			requests.Add(id, request);
			return request;
		}

		override public IRequest Push(string name, string data, string check_etag, Action<IRequest> f = null)
		{
			Action<IRequest> finished = (r) =>
			{
				SteamPushFileRequest request = r as SteamPushFileRequest;
				if (request.GetStatus() == RequestStatus.SUCCESS || request.GetErrorCode() == RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED)
				{
					//we shouldn't update this otherwise user making an overwrite will loose the remote tag/data
					//only do it on success or remote local version are changed
					Cache(request.Name, request.Data, request.Etag, request.Epoch);
				}

				if (request.GetStatus() == RequestStatus.SUCCESS)
				{
					Debug.Log($"Push {name} success");
				}
				else
				{
					Debug.Log($"Push {name} failed with error code: {request.GetErrorCode()}");
				}

				if (f != null)
				{
					f(r);
				}
			};
			// The id is taken after the callback is built. The callback only runs later, so that
			// order has no effect.
			int id = CreateRequestId();
			SteamPushFileRequest request = new SteamPushFileRequest(id, serviceType, "Push", finished, name, data, check_etag);
			requests.Add(id, request);
			return request;
		}

		override public IRequest DeleteSlot(int idx, bool logical = false, Action<IRequest> f = null)
		{
			// A logical delete overwrites the slot with a tombstone instead of removing the file,
			// so the slot still exists in the cloud.
			if (logical)
			{
				string name = GetSlotFilename(idx);
				Action<IRequest> finished = (r) =>
				{
					SteamPushFileRequest request = r as SteamPushFileRequest;
					if (request.GetStatus() == RequestStatus.SUCCESS || request.GetErrorCode() == RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED)
					{
						//we shouldn't update this otherwise user making an overwrite will loose the remote tag/data
						//only do it on success or remote local version are changed
						Cache(request.Name, request.Data, request.Etag, request.Epoch);
					}

					if (request.GetStatus() == RequestStatus.SUCCESS)
					{
						Debug.Log($"Push DeleteSlotLogical {name} success");
					}
					else
					{
						Debug.Log($"Push DeleteSlotLogical {name} failed with error code: {request.GetErrorCode()}");
					}

					if (f != null)
					{
						f(r);
					}
				};
				// The tombstone is a JSON object marked deleted, with the current Unix time in
				// seconds.
				string data = "{ \"deleted\": true, \"timestamp\": " + Util.UnixEpochNowSeconds() + "}";
				int id = CreateRequestId();
				// Passes the literal string "overwrite" in the etag-check argument.
				SteamPushFileRequest request = new SteamPushFileRequest(id, serviceType, "DeleteSlotLogical", finished, name, data, "overwrite");
				requests.Add(id, request);
				return request;
			}
			else
			{
				int id = CreateRequestId();
				Action<IRequest> finished = (r) =>
				{
					// The name is worked out again inside the callback from the captured idx.
					string name = GetSlotFilename(idx);
					if (r.GetStatus() == RequestStatus.SUCCESS)
					{
						Debug.Log($"Delete {name} success");
						Uncache(name);
					}
					else
					{
						Debug.Log($"Delete {name} failed with error code: {r.GetErrorCode()}");
					}

					if (f != null)
					{
						f(r);
					}
				};
				// A physical delete touches the cache only on success; a failed delete keeps the
				// cached entry.
				IRequest request = new SteamDeleteFileRequest(id, serviceType, "DeleteSlotPhysical", finished, GetSlotFilename(idx));
				requests.Add(id, request);
				return request;
			}
		}

		public override void CopySlotRemoteToLocal(int idx)
		{
			// Copies whatever is cached, which is null for a slot that is not cached.
			SaveGameManager.PutSlotData(idx, GetCachedSlot(idx));
		}

		public override void DebugBreakETag(int idx)
		{
		}

		override public Dictionary<string, string> GetReportData()
		{
			var data = new Dictionary<string, string>();
			return data;
		}

		override public Dictionary<int, IRequest> GetRequests()
		{
			return requests;
		}

		override public bool IsReady()
		{
			// Steam must be initialized and cloud saving must be enabled for both the account and
			// the app.
			return (SteamManager.Initialized && Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount() && Steamworks.SteamRemoteStorage.IsCloudEnabledForApp());
		}

		public new int GetMaxSlots()
		{
			return MAX_SLOTS;
		}

		/// <summary>
		/// Post-increment: returns the current value, then advances the shared counter.
		/// </summary>
		public int CreateRequestId()
		{
			return currentRequestId++;
		}

		public void AddRequest(IRequest request)
		{
			requests.Add(request.GetId(), request);
		}

		/// <summary>
		/// Disposes Steam requests before dropping them, which cancels their pending Steam call
		/// results. Unknown ids are ignored.
		/// </summary>
		override public void RemoveRequest(int rid)
		{
			if (requests.ContainsKey(rid))
			{
				SteamRequest request = requests[rid] as SteamRequest;
				if (request != null)
				{
					request.Dispose();
				}
				requests.Remove(rid);
			}
		}

		/// <summary>
		/// This is what drives a request's deferred status and its write-batch retries; a request
		/// never updated here never completes.
		/// </summary>
		override public void UpdateRequest(int rid)
		{
			if (requests.ContainsKey(rid))
			{
				SteamRequest request = requests[rid] as SteamRequest;
				if (request != null)
				{
					request.Update();
				}
			}
		}

		/// <summary>
		/// Disposes and forgets every request, empties the cache and stamps the change time.
		/// </summary>
		override public void Shutdown()
		{
			foreach (IRequest request in requests.Values)
			{
				SteamRequest steam = request as SteamRequest;
				if (steam != null)
				{
					steam.Dispose();
				}
			}
			requests.Clear();
			cachedFilesData.Clear();
			lastCacheChangeEpoch = Util.UnixEpochNowSeconds();
		}

		override public string GetCachedSlot(int idx)
		{
			string name = GetSlotFilename(idx);
			if (cachedFilesData.ContainsKey(name))
			{
				return cachedFilesData[name].data;
			}
			else
			{
				return null;
			}
		}

		override public string GetCachedETag(int idx)
		{
			string name = GetSlotFilename(idx);
			if (cachedFilesData.ContainsKey(name))
			{
				return cachedFilesData[name].etag;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns 0.0 for an uncached slot, the same value CacheSlots treats as absent.
		/// </summary>
		override public double GetCachedEpoch(int idx)
		{
			string name = GetSlotFilename(idx);
			if (cachedFilesData.ContainsKey(name))
			{
				return cachedFilesData[name].epoch;
			}
			else
			{
				return 0.0;
			}
		}

		override public double GetLastCacheChangeEpoch()
		{
			return lastCacheChangeEpoch;
		}

		/// <summary>
		/// Overwrites any existing entry and stamps the change time even when the values are
		/// identical.
		/// </summary>
		public void Cache(string name, string data, string etag, double epoch)
		{
			lastCacheChangeEpoch = Util.UnixEpochNowSeconds();
			cachedFilesData[name] = new CacheData
			{
				data = data,
				etag = etag,
				epoch = epoch
			};
		}

		/// <summary>
		/// The change time moves only when an entry was actually removed.
		/// </summary>
		public void Uncache(string name)
		{
			if (cachedFilesData.ContainsKey(name))
			{
				cachedFilesData.Remove(name);
				lastCacheChangeEpoch = Util.UnixEpochNowSeconds();
			}
		}

		override public void Update()
		{
		}

		override public void DoSignin()
		{
		}

		override public void DoSignout()
		{
		}

		override public void SetPaused(bool value)
		{
		}

		override public bool IsPaused()
		{
			return false;
		}
	}
}
