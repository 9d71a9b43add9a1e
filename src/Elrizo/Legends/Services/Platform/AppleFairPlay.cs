/*
 * Stands in for a service that does no work: Init logs and returns false, IsReady still returns
 * true, and request calls do nothing. GetRequests returns a dictionary that nothing here fills.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class AppleFairPlay : IService
    {
        private readonly Dictionary<int, IRequest> requests;
        public AppleFairPlay()
        {
            requests = new Dictionary<int, IRequest>();
        }
        public bool Init(Dictionary<string, string> args = null)
        {
            Debug.Log("AppleFairPlay: error loading. only available for macOS.");
            return false;
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Returns true whatever Init returned.
        /// </summary>
        public bool IsReady()
        {
            return true;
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

        /// <summary>
        /// Both UpdateRequest and RemoveRequest ignore the id they are given.
        /// </summary>
        public void UpdateRequest(int rid)
        {
        }

        public void RemoveRequest(int rid)
        {
        }

        public Dictionary<string, string> GetReportData()
        {
            return new Dictionary<string, string>();
        }
    }
}
