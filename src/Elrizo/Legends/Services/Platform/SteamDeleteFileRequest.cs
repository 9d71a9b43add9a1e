/*
 * Deletes a named Steam Cloud file and its etag companion file. The work happens synchronously
 * inside the constructor, and only when IsReady returns true. A file that is already absent counts
 * as deleted, so success needs both names to be gone afterwards.
 */
using System;

using Steamworks;
namespace Elrizo.Legends.Services.Platform {
    public class SteamDeleteFileRequest : SteamRequest {
        public SteamDeleteFileRequest(int id, ServiceType srv, string tag, Action<IRequest> f, string name) : base(id, srv, tag, f) {
            if (IsReady()) {
                string etagname = GetEtagFilename(name);
                bool ok = !SteamRemoteStorage.FileExists(name) || SteamRemoteStorage.FileDelete(name);
                bool etagok = !SteamRemoteStorage.FileExists(etagname) || SteamRemoteStorage.FileDelete(etagname);
                if (ok && etagok) {
                    UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_DELETE_FAIL);
                }
            }
        }
    }
}
