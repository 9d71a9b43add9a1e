/*
 * Saves a string to a Steam Cloud file guarded by an etag stored in a companion file, so the
 * remote copy is only replaced when the caller's expected etag still matches. The constructor
 * calls Init, which either writes at once or first reads the remote etag asynchronously. A match
 * leads to OverwriteFile, and a mismatch leads to reading the remote data back. Each step starts
 * the next through a Steam CallResult held in a field, and each final outcome sets a status. Name,
 * Data, Etag and Epoch then describe either what was written or what the cloud currently holds.
 */
using System;
using UnityEngine;

using Steamworks;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Services.Platform {
    public class SteamPushFileRequest : SteamRequest {

        /// <summary>
        /// Pending reads: the remote etag before writing, then the remote data and its etag when
        /// the cloud copy has to be reported back.
        /// </summary>
        CallResult<RemoteStorageFileReadAsyncComplete_t> readEtagCallResult;
        CallResult<RemoteStorageFileReadAsyncComplete_t> readRemoteFileCallResult;
        CallResult<RemoteStorageFileReadAsyncComplete_t> readRemoteEtagCallResult;

        CallResult<RemoteStorageFileWriteAsyncComplete_t> callResult;
        CallResult<RemoteStorageFileWriteAsyncComplete_t> etagCallResult;

        /// <summary>
        /// Set by the two write callbacks. CheckWriteEnd reports success only once both are true,
        /// because the data write and the etag write complete independently.
        /// </summary>
        bool fileWritten = false;
        bool etagWritten = false;

        public string Name => fileName;
        public string Data => fileData;
        public string Etag => etag;
        public double Epoch => epoch;

        string fileName;
        string fileData;
        string etag;
        double epoch;

        /// <summary>
        /// The etag the caller expects the cloud to hold. The literal "overwrite" skips the
        /// comparison and forces a write.
        /// </summary>
        string checkEtag;
        string etagFilename;
        public SteamPushFileRequest(int id, ServiceType srv, string tag, Action<IRequest> f, string name, string data, string checkEtag) : base(id, srv, tag, f) {
            this.fileName = name;
            this.fileData = data;
            this.checkEtag = checkEtag;
            if (IsReady()) {
                Init();
            }
        }

        void Init() {
            // BeginFileWriteBatch receives Init itself as its argument, and nothing below runs
            // unless it returns true.
            if (BeginFileWriteBatch(Init)) {
                // Either "overwrite" was specified or the file did not previously exist. Either way, overwite the file on Steam cloud.
                if ("overwrite".Equals(checkEtag) || !SteamRemoteStorage.FileExists(fileName)) {
                    OverwriteFile();
                } else {
                    string remoteEtagFileName = GetEtagFilename(fileName);
                    if (SteamRemoteStorage.FileExists(remoteEtagFileName)) {
                        // GetFileSize returns an int that is cast to uint for FileReadAsync.
                        // Reading from offset 0 for the whole size fetches the full etag file.
                        uint remoteEtagFileSize = (uint)SteamRemoteStorage.GetFileSize(remoteEtagFileName);
                        SteamAPICall_t hRemoteEtagFile = SteamRemoteStorage.FileReadAsync(remoteEtagFileName, 0, remoteEtagFileSize);
                        // An Invalid handle means Steam never started the read, so no callback
                        // will come and the request fails immediately.
                        if (hRemoteEtagFile == SteamAPICall_t.Invalid) {
                            Dispose();
                            UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                        } else {
                            readEtagCallResult = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnEtagRead);
                            readEtagCallResult.Set(hRemoteEtagFile);
                        }
                    } else {
                        // The file exists but its etag file doesn't. Abort.
                        Dispose();
                        UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                    }
                }
            }
        }

        void OnEtagRead(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure) {
            // This local etag shadows the field. The field is only set when the remote value
            // differs, and a non-null field later tells OnRemoteFileRead not to fetch the etag
            // again.
            string etag = ReadFile(pCallback);
            if (etag != null) {
                // Previous etag read successfully.
                if (etag == checkEtag) {
                    // Remote still has the same etag as we do, scrap the remote file and replace it with this one.
                    OverwriteFile();
                } else {
                    // Something changed, let the app know.
                    this.etag = etag;
                    ReadRemoteFile();
                }
            } else {
                // Previous etag read failed. Abort.
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
            }
        }

        void OverwriteFile() {
            // Both writes are started back to back without waiting for either, so the two write
            // callbacks can reach CheckWriteEnd in either order.
            byte[] data = GetEncoding().GetBytes(fileData);
            SteamAPICall_t hFile = SteamRemoteStorage.FileWriteAsync(fileName, data, (uint)data.Length);
            if (hFile != SteamAPICall_t.Invalid) {
                callResult = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(OnMainFileWritten);
                callResult.Set(hFile);

                // The new etag has the form seconds_guid: the current Unix time in seconds, an
                // underscore and a fresh GUID. It becomes Etag for the caller once both writes
                // succeed.
                etag = (Util.UnixEpochNowSeconds()) + "_" + Guid.NewGuid().ToString();

                data = GetEncoding().GetBytes(etag);
                hFile = SteamRemoteStorage.FileWriteAsync(GetEtagFilename(fileName), data, (uint)data.Length);
                if (hFile != SteamAPICall_t.Invalid) {
                    etagCallResult = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(OnEtagWritten);
                    etagCallResult.Set(hFile);
                } else {
                    // The data write has already started at this point, so Dispose cancels its
                    // pending CallResult before the failure is reported.
                    Dispose();
                    UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                }
            } else {
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
            }
        }

        void OnMainFileWritten(RemoteStorageFileWriteAsyncComplete_t pCallback, bool bIOFailure) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                fileWritten = true;
                CheckWriteEnd();
            } else {
                Dispose();
                // A FileNotFound result clears the data, etag and epoch, then falls back to
                // reading whatever the cloud holds. Because etag is now null, OnRemoteFileRead
                // also fetches the remote etag before reporting the remote copy as changed.
                if (pCallback.m_eResult == EResult.k_EResultFileNotFound) {
                    fileData = null;
                    etag = null;
                    epoch = 0;
                    ReadRemoteFile();
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                }
            }
        }
        void OnEtagWritten(RemoteStorageFileWriteAsyncComplete_t pCallback, bool bIOFailure) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                etagWritten = true;
                CheckWriteEnd();
            } else {
                Dispose();
                // Same FileNotFound fallback as for the data write, so either write failing that
                // way ends in a remote read.
                if (pCallback.m_eResult == EResult.k_EResultFileNotFound) {
                    fileData = null;
                    etag = null;
                    epoch = 0;
                    ReadRemoteFile();
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                }
            }
        }
        void CheckWriteEnd() {
            if (fileWritten && etagWritten) {
                // Epoch comes from the cloud file's timestamp taken after both writes, not from
                // the seconds embedded in the etag.
                epoch = SteamRemoteStorage.GetFileTimestamp(fileName);
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            }
        }


        void ReadRemoteFile() {
            // Reached both after an etag mismatch and after a FileNotFound write. The data file
            // must exist for either path to get past this point.
            if (SteamRemoteStorage.FileExists(fileName)) {
                uint remoteFileSize = (uint)SteamRemoteStorage.GetFileSize(fileName);
                SteamAPICall_t hRemoteFile = SteamRemoteStorage.FileReadAsync(fileName, 0, remoteFileSize);
                readRemoteFileCallResult = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnRemoteFileRead);
                readRemoteFileCallResult.Set(hRemoteFile);
            } else {
                // A Remote file didn't exist but should since we just tried to overwrite it. Something is wrong with Steam
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
            }
        }


        void OnRemoteFileRead(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure) {
            // fileData is replaced by the remote content, so from here on Data describes the cloud
            // copy rather than what the caller tried to save.
            fileData = ReadFile(pCallback);
            if (fileData != null) {
                epoch = SteamRemoteStorage.GetFileTimestamp(fileName);

                // A null etag means this path came through a failed write, so the remote etag
                // still has to be read. Otherwise the mismatch path has already stored it.
                if (etag == null) {
                    string remoteEtagFileName = GetEtagFilename(fileName);
                    uint remoteFileEtagSize = (uint)SteamRemoteStorage.GetFileSize(remoteEtagFileName);
                    SteamAPICall_t hRemoteFileEtag = SteamRemoteStorage.FileReadAsync(remoteEtagFileName, 0, remoteFileEtagSize);
                    if (hRemoteFileEtag == SteamAPICall_t.Invalid) {
                        Dispose();
                        UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
                    } else {
                        readRemoteEtagCallResult = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnRemoteEtagRead);
                        readRemoteEtagCallResult.Set(hRemoteFileEtag);
                        // Going to read the file asynchronously...
                    }
                } else {
                    // Data read from file and the remote etag is already known.
                    Dispose();
                    UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED);
                }
            } else {
                // Could not read the remote Steam file. Something serioulsy messed up.
                Dispose();
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
            }
        }

        void OnRemoteEtagRead(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure) {
            // Both outcomes are final, so Dispose follows whichever status is set.
            etag = ReadFile(pCallback);
            if (etag != null) {
                // Both etag and data successfully read.
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED);
            } else {
                // Could not read the etag file.
                UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_SAVE_FAIL);
            }
            Dispose();
        }

        /// <summary>
        /// Each pending CallResult is cancelled, disposed and nulled. Calling Dispose again, as the
        /// FileNotFound fallback path does, then finds nothing left to release.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (callResult != null) {
                callResult.Cancel();
                callResult.Dispose();
                callResult = null;
            }
            if (etagCallResult != null) {
                etagCallResult.Cancel();
                etagCallResult.Dispose();
                etagCallResult = null;
            }
            if (readEtagCallResult != null) {
                readEtagCallResult.Cancel();
                readEtagCallResult.Dispose();
                readEtagCallResult = null;
            }
            if (readRemoteFileCallResult != null) {
                readRemoteFileCallResult.Cancel();
                readRemoteFileCallResult.Dispose();
                readRemoteFileCallResult = null;
            }
        }
    }
}
