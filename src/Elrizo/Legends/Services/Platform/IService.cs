using System.Collections.Generic;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// A platform service as PlatformManager drives it: initialised once, updated while ready and
    /// not paused, and polled for its requests by id.
    /// </summary>
    public interface IService
    {
        bool Init(Dictionary<string, string> args = null);
        void Shutdown();
        bool IsReady();
        void Update();
        bool IsPaused();
        void SetPaused(bool value);
        Dictionary<int, IRequest> GetRequests();
        void UpdateRequest(int rid);
        void RemoveRequest(int rid);
        /// <summary>
        /// Name and value pairs for user reports.
        /// </summary>
        Dictionary<string, string> GetReportData();
    }
}
