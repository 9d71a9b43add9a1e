using System;
using Elrizo.Legends.Model.Metagame;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Save slots kept in the platform's cloud. CacheSlots reads the remote slots; the cached
    /// copy, its etag and time are then read per slot. A push checks the etag it is given against
    /// the remote one ("overwrite" skips the check) and fails with KREQ_ERR_CLOUD_REMOTE_CHANGED
    /// when they differ.
    /// </summary>
    public interface IServiceCloudSave : IService
    {
        void DoSignin();
        void DoSignout();
        IRequest CacheSlots(Action<IRequest> f = null);
        string GetCachedSlot(int idx);
        string GetCachedETag(int idx);
        double GetCachedEpoch(int idx);
        double GetLastCacheChangeEpoch();
        void CopySlotRemoteToLocal(int idx);
        IRequest DeleteSlot(int idx, bool logical = false, Action<IRequest> f = null);
        IRequest Push(string name, string data, string check_etag, Action<IRequest> f = null);
        IRequest PushSlot(int idx, bool overwrite, Action<IRequest> f = null);
        void OnSlotSaved(int idx, SaveGame savegame);
        void DebugBreakETag(int idx);
    }
}
