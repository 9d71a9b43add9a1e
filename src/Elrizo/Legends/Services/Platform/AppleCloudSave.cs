/*
 * Provides cloud saves through the native library's ckw_ entry points, where each save slot is a
 * file named "slot_" followed by its index. Init stores the container name and passes it to
 * ckw_initialize. Pull, push and delete each create a native request whose id keys a Request in
 * requests, and UpdateRequest copies the native status into it. Reads of slot content, ETag and
 * epoch are synchronous lookups into the native cache by file name. Sign-in and sign-out do
 * nothing here.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class AppleCloudSave : AbstractCloudSave
    {
        internal const string LibName = "kapplecloud-mac";

        /// <summary>
        /// A public static field that can be changed. CacheSlots pulls slots 1 through MAX_SLOTS,
        /// while the per-index methods accept any idx.
        /// </summary>
        public static int MAX_SLOTS = 3;
        public static ServiceType serviceType = ServiceType.CLOUD_SAVE;

        /// <summary>
        /// Set by Init and reported by GetReportData; it stays null until Init runs with the key
        /// present.
        /// </summary>
        private string containerName;

        private readonly Dictionary<int, IRequest> requests;

        public AppleCloudSave()
        {
            requests = new Dictionary<int, IRequest>();
        }

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_initialize")]
        private static extern bool ckw_initialize(string container_name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_shutdown")]
        private static extern void ckw_shutdown();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_status")]
        private static extern int ckw_get_status();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_request_status")]
        private static extern int ckw_get_request_status(int rid);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_delete_request")]
        private static extern void ckw_delete_request(int rid);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_do_signin")]
        private static extern void ckw_do_signin();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_do_signout")]
        private static extern void ckw_do_signout();

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_create_request_push_file")]
        private static extern int ckw_create_request_push_file(string name, string slot_data, string check_etag);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_create_request_pull_files")]
        private static extern int ckw_create_request_pull_files(string names_list);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_create_request_delete_file")]
        private static extern int ckw_create_request_delete_file(string name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_cached_file")]
        private static extern string ckw_get_cached_file(string name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_cached_etag")]
        private static extern string ckw_get_cached_etag(string name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_cached_epoch")]
        private static extern double ckw_get_cached_epoch(string name);

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "ckw_get_last_cache_change_epoch")]
        private static extern double ckw_get_last_cache_change_epoch();


        /// <summary>
        /// Unlike the achievements service, this Init also initializes the native side. It returns
        /// false both when the arg is missing and when ckw_initialize fails.
        /// </summary>
        public override bool Init(Dictionary<string, string> args = null)
        {
            if (args == null || !args.ContainsKey("containerName"))
            {
                Debug.Log("Error initializing AppleCloudSave: containerName arg missing");
                return false;
            }

            containerName = args["containerName"];
            return ckw_initialize(containerName);
        }

        /// <summary>
        /// Clears tracked Requests without deleting each native request, then shuts down the native
        /// side.
        /// </summary>
        public override void Shutdown()
        {
            requests.Clear();
            ckw_shutdown();
        }

        public override bool IsReady()
        {
            // Only a native status of exactly 1 counts as ready.
            return ckw_get_status() == 1;
        }

        public override void Update()
        {
        }

        public override bool IsPaused()
        {
            return false;
        }

        public override void SetPaused(bool value)
        {
        }

        public override Dictionary<int, IRequest> GetRequests()
        {
            return requests;
        }

        /// <summary>
        /// Unknown ids are ignored. The native status integer is cast directly to RequestError.
        /// </summary>
        public override void UpdateRequest(int rid)
        {
            if (!requests.ContainsKey(rid))
            {
                return;
            }

            IRequest request = requests[rid];
            RequestError errorCode = (RequestError) ckw_get_request_status(rid);
            request.UpdateStatus(errorCode);
        }

        /// <summary>
        /// The native request is deleted only while IsReady is true.
        /// </summary>
        public override void RemoveRequest(int rid)
        {
            if (requests.ContainsKey(rid))
            {
                requests.Remove(rid);
            }

            if (IsReady())
            {
                ckw_delete_request(rid);
            }
        }

        public override void DoSignin()
        {
        }

        public override void DoSignout()
        {
        }

        /// <summary>
        /// idx goes straight into the name, so idx 2 reads "slot_2". The same naming is used by the
        /// ETag and epoch lookups below.
        /// </summary>
        public override string GetCachedSlot(int idx)
        {
            return ckw_get_cached_file($"slot_{idx}");
        }

        public override string GetCachedETag(int idx)
        {
            return ckw_get_cached_etag($"slot_{idx}");
        }

        public override double GetCachedEpoch(int idx)
        {
            return ckw_get_cached_epoch($"slot_{idx}");
        }

        public override double GetLastCacheChangeEpoch()
        {
            return ckw_get_last_cache_change_epoch();
        }

        /// <summary>
        /// Copies whatever the native cache holds for the slot at call time into local save data.
        /// It makes no request of its own.
        /// </summary>
        public override void CopySlotRemoteToLocal(int idx)
        {
            SaveGameManager.PutSlotData(idx, GetCachedSlot(idx));
        }

        /// <summary>
        /// Pulls slots 1 through MAX_SLOTS in one request. f may be null.
        /// </summary>
        public override IRequest CacheSlots(Action<IRequest> f = null)
        {
            Action<IRequest> action = (IRequest rr) => { f?.Invoke(rr); };

            string raw = "";
            // A comma goes before every name but the first, so a MAX_SLOTS of 3 gives
            // "slot_1,slot_2,slot_3".
            for (int i = 1; i <= MAX_SLOTS; ++i)
            {
                if (raw != "") raw += ",";
                raw += $"slot_{i}";
            }

            int rid = ckw_create_request_pull_files(raw);
            IRequest request = new Request(rid, serviceType, "CacheSlots", action);
            requests.Add(rid, request);
            return request;
        }

        /// <summary>
        /// A logical delete overwrites the slot with a marker record. A physical delete asks the
        /// native side to remove the file. In both cases f becomes the Request action directly,
        /// with no logging wrapper, and may be null.
        /// </summary>
        public override IRequest DeleteSlot(int idx, bool logical = false, Action<IRequest> f = null)
        {
            if (logical)
            {
                // The marker holds deleted true and the current Unix seconds, for example {
                // "deleted": true, "timestamp": 1234}. "overwrite" is passed as check_etag.
                string raw = "{ \"deleted\": true, \"timestamp\": " + Util.UnixEpochNowSeconds().ToString() + "}";
                int rid = ckw_create_request_push_file($"slot_{idx}", raw, "overwrite");
                IRequest request = new Request(rid, serviceType, "DeleteSlotLogical", f);
                requests.Add(rid, request);
                return request;
            }
            else
            {
                int rid = ckw_create_request_delete_file($"slot_{idx}");
                IRequest request = new Request(rid, serviceType, "DeleteSlotPhysical", f);
                requests.Add(rid, request);
                return request;
            }
        }

        /// <summary>
        /// The action logs success or the error code, then calls f if given. check_etag is
        /// forwarded unchanged.
        /// </summary>
        public override IRequest Push(string name, string data, string check_etag, Action<IRequest> f = null)
        {
            Action<IRequest> action = (IRequest rr) =>
            {
                if (rr.GetStatus() == RequestStatus.SUCCESS)
                {
                    Debug.Log($"Push " + name + ": success ");
                }
                else
                {
                    Debug.Log($"Push {name}: failed with error {rr.GetErrorCode()}");
                }

                if (f != null)
                {
                    f(rr);
                }
            };

            int rid = ckw_create_request_push_file(name, data, check_etag);
            IRequest request = new Request(rid, serviceType, "Push", action);
            requests.Add(rid, request);
            return request;
        }

        public override void DebugBreakETag(int idx)
        {
            Debug.LogError("DebugBreakETag NOT IMPLEMENTED for AppleCloudSave! Testing will not work as expected");
        }

        /// <summary>
        /// Reports the container name, which is null if Init has not stored one.
        /// </summary>
        public override Dictionary<string, string> GetReportData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("containerName", containerName);
            return data;
        }
    }
}
