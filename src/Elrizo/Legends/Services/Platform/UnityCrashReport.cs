/*
 * Forwards key-value metadata to Unity's CrashReportHandler so it is included in crash reports.
 * Every other service member is a no-op that reports ready, unpaused and successfully initialised.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.CrashReportHandler;

namespace Elrizo.Legends.Services.Platform {
    public class UnityCrashReport : IServiceCrashReport {
        /// <summary>
        /// The same empty dictionaries are returned on every call instead of new ones being
        /// allocated.
        /// </summary>
        Dictionary<string, string> emptyReport = new Dictionary<string, string>();
        Dictionary<int, IRequest> emptyRequests = new Dictionary<int, IRequest>();
        public string GetMetadata(string key) {
            return CrashReportHandler.GetUserMetadata(key);
        }

        public void SetMetadata(string key, string value) {
            CrashReportHandler.SetUserMetadata(key, value);
        }

        #region IService implementation
        /// <summary>
        /// args is ignored and initialisation always succeeds.
        /// </summary>
        public bool Init(Dictionary<string, string> args = null) { return true; }

        public Dictionary<string, string> GetReportData() { return emptyReport; }

        public Dictionary<int, IRequest> GetRequests() { return emptyRequests; }

        public bool IsPaused() { return false; }

        public bool IsReady() { return true; }

        public void RemoveRequest(int rid) { }

        public void SetPaused(bool value) { }

        public void Shutdown() { }

        public void Update() { }

        public void UpdateRequest(int rid) { }
        #endregion
    }
}
