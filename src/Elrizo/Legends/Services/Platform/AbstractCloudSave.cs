/*
 * Pushes save slots to cloud storage and resolves conflicts when the remote copy has changed, on
 * top of abstract members each platform implementation supplies. OnSlotSaved pushes a slot with
 * the cached ETag via PushSlot, which reads the slot data, names it with GetSlotFilename and calls
 * the abstract Push. When the push fails with the remote-changed error, the handler builds
 * metadata for the local slot and the cached remote slot and asks SaveGameMetadata for a sync
 * status. Depending on that status it ignores the conflict, replaces or merges the local slot
 * through SaveGameManager.PutSlot and shows a restart dialog, or opens a reconciliation dialog for
 * the player.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View;
using UnityEngine;
using UnityEngine.Networking;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Base for platform cloud save services; only slot pushing and the post-save conflict handling
    /// are shared here.
    /// </summary>
    public abstract class AbstractCloudSave : IServiceCloudSave, IService
    {
        protected AbstractCloudSave() { }
        public abstract IRequest CacheSlots(Action<IRequest> f = null);
        public abstract void CopySlotRemoteToLocal(int idx);
        public abstract void DebugBreakETag(int idx);
        public abstract IRequest DeleteSlot(int idx, bool logical = false, Action<IRequest> f = null);
        public abstract void DoSignin();
        public abstract void DoSignout();
        public abstract double GetCachedEpoch(int idx);
        public abstract string GetCachedETag(int idx);
        public abstract string GetCachedSlot(int idx);
        public abstract double GetLastCacheChangeEpoch();
        public abstract Dictionary<string, string> GetReportData();
        public abstract Dictionary<int, IRequest> GetRequests();
        public abstract bool Init(Dictionary<string, string> args = null);
        public abstract bool IsPaused();
        public abstract bool IsReady();
        public abstract IRequest Push(string name, string data, string check_etag, Action<IRequest> f = null);
        public abstract void RemoveRequest(int rid);
        public abstract void SetPaused(bool value);
        public abstract void Shutdown();
        public abstract void Update();
        public abstract void UpdateRequest(int rid);

        /// <summary>
        /// Called after a slot is saved locally; pushes it without overwrite so a remote change
        /// surfaces as an error that the callback below resolves.
        /// </summary>
        public virtual void OnSlotSaved(int idx, SaveGame savegame)
        {
            Action<IRequest> saveNewSlot = new Action<IRequest>(rr =>
            {
                // Success only logs; the slot data is already on the remote side.
                if (rr.GetStatus() == RequestStatus.SUCCESS)
                {
                    Debug.Log($"OnSlotSaved: slot {idx} success");
                    return;
                }
                else if (rr.GetStatus() == RequestStatus.ERROR)
                {
                    Debug.Log($"OnSlotSaved: slot {idx} failed. Considreing options.");
                    // Only the remote-changed error leads to resolution; any other error code
                    // falls through with nothing done.
                    if (rr.GetErrorCode() == RequestError.KREQ_ERR_CLOUD_REMOTE_CHANGED)
                    {
                        // Both sides are parsed with the same flag; the remote side comes from the
                        // cached slot string, so it is only as fresh as the last cache refresh.
                        SaveGameMetadata local = new SaveGameMetadata(SaveGameManager.GetSlotData(idx), true);
                        SaveGameMetadata remote = new SaveGameMetadata(GetCachedSlot(idx), true);
                        // Each case either leaves the slot alone until a later save, writes a new
                        // local slot and asks for a restart, or hands both versions to a
                        // reconciliation dialog.
                        switch (SaveGameMetadata.GetSyncStatus(local, remote))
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
                            // Replacing the local slot while playing requires a restart so the
                            // running session reloads the remote data.
                            case SaveGameSyncStatus.REMOTE_NEWER:
                                Debug.Log("REMOTE_NEWER: replacing local and restring. let user know.");
                                SaveGameManager.PutSlot(idx, remote.parsedSaveGame);
                                MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_REMOTE_NEWER");
                                break;
                            // The dialog receives only the slot index here, so it works from the
                            // stored slots rather than prepared merges.
                            case SaveGameSyncStatus.RECONCILE:
                                Debug.Log("RECONCILE: full reconciliation started.");
                                MessageDialogFactory.ShowReconciliationDialog(idx);
                                break;
                            // Metagame progress is merged twice with the argument order swapped,
                            // so there is one merge led by each side, and each keeps a clone of
                            // its own side's run; the player then picks between the two.
                            case SaveGameSyncStatus.MERGE_RECONCILE:
                                Debug.Log("MERGE_RECONCILE: merged metagame, runs reconciliation started.");
                                SaveGame merged = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                                SaveGame merged_cloud = SaveGameMetadata.MergeMetagame(remote.parsedSaveGame, local.parsedSaveGame);
                                // The run is cloned so the merged save holds its own copy instead
                                // of sharing the run object with the parsed original.
                                merged.run = local.parsedSaveGame.run.Clone();
                                merged_cloud.run = remote.parsedSaveGame.run.Clone();

                                SaveGameMetadata merged_local_metadata = new SaveGameMetadata(merged);
                                SaveGameMetadata merged_remote_metadata = new SaveGameMetadata(merged_cloud);
                                MessageDialogFactory.ShowReconciliationDialog(idx, merged_local_metadata, merged_remote_metadata);
                                break;
                            // Local side leads the merge and its run is kept; the result is
                            // written locally before the restart dialog.
                            case SaveGameSyncStatus.MERGE_LOCAL:
                                Debug.Log("MERGE_LOCAL: merged metagame, keep local run.");
                                SaveGame merge_local_g = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                                merge_local_g.run = local.parsedSaveGame.run.Clone();
                                SaveGameManager.PutSlot(idx, merge_local_g);
                                MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED_LOCAL");
                                break;
                            // Mirror of MERGE_LOCAL with the remote side leading the merge and
                            // supplying the run.
                            case SaveGameSyncStatus.MERGE_REMOTE:
                                Debug.Log("MERGE_LOCAL: merged metagame, keep remote run.");
                                SaveGame merge_remote_g = SaveGameMetadata.MergeMetagame(remote.parsedSaveGame, local.parsedSaveGame);
                                merge_remote_g.run = remote.parsedSaveGame.run.Clone();
                                SaveGameManager.PutSlot(idx, merge_remote_g);
                                MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED_REMOTE");
                                break;
                            // Used when neither side has a run, so no run is copied onto the
                            // merged save.
                            case SaveGameSyncStatus.MERGE:
                                Debug.Log("MERGE: merged metagame, no runs exist.");
                                SaveGame merge_g = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                                SaveGameManager.PutSlot(idx, merge_g);
                                MessageDialogFactory.ShowRestartDialog(idx, "RESTART_DIALOG_MERGED");
                                break;
                        }
                        // Returning after the switch ends the remote-changed path; no further push
                        // is attempted from this callback.
                        return;
                    }
                }
            });
            // Overwrite is false, so the cached ETag goes with the push and conflicts reach the
            // handler above.
            PushSlot(idx, false, saveNewSlot);
        }
        
        

        /// <summary>
        /// Remote file name for a slot; index 3 gives slot_3.
        /// </summary>
        public virtual string GetSlotFilename(int idx)
        {
            return $"slot_{idx}";
        }

        /// <summary>
        /// Returns null when the slot has no local data, so callers must handle a null request and
        /// the callback f is never invoked in that case.
        /// </summary>
        public IRequest PushSlot(int idx, bool overwrite, Action<IRequest> f = null)
        {
            string data = SaveGameManager.GetSlotData(idx);
            if (data == null)
            {
                Debug.Log($"PushSlot: error getting slot {idx} data");
                return null;
            }
            // With overwrite true the literal "overwrite" is sent in place of an ETag; otherwise
            // the cached ETag for this slot is sent as check_etag.
            return Push(GetSlotFilename(idx), data, overwrite ? "overwrite" : GetCachedETag(idx), f);
        }
    }
}
