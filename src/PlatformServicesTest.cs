/*
 * Backs a debug panel of buttons that exercise platform services: achievements, cloud save slots,
 * local storage and user settings. Results go to four Text outputs that Start finds by path. Start
 * must run before any button handler, because it fetches the achievement and cloud save services
 * from PlatformManager and caches them. The sync operations run as coroutines that poll a request
 * until it leaves PENDING, then show an error code, a generic error or the refreshed data. The
 * other handlers call a service once and print or log what comes back.
 */
using System.Collections;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.View;
using UnityEngine;
using UnityEngine.UI;

public class PlatformServicesTest : MonoBehaviour
{

    /// <summary>
    /// UnlockAchievement, ResetAchievements and the two sync coroutines skip work when these are
    /// null. ListAchievements, ShowAchievements and the other slot handlers call them directly.
    /// </summary>
    IServiceAchievements achSrv;
    IServiceCloudSave cloudSrv;

    Text outAch, outCloud, outStorage, outSettings;

    int slotInReconciliation;
    void Start()
    {
        // Each path must exist in the scene; otherwise Find returns null and the GetComponent call
        // throws.
        outAch = GameObject.Find("PanelAch/Output").GetComponent<Text>();
        outCloud = GameObject.Find("PanelCloudSave/Output").GetComponent<Text>();
        outStorage = GameObject.Find("PanelStorage/Output").GetComponent<Text>();
        outSettings = GameObject.Find("PanelUserSettings/Output").GetComponent<Text>();
        achSrv = (IServiceAchievements) PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
        cloudSrv = (IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE);
    }

    void Update()
    {

    }

    // ###########################
    // ACHIEVEMENTS
    // ###########################
    public void UnlockAchievement(string id) {
        if (achSrv != null)
            achSrv.UnlockAchievement(id);
    }

    public void ResetAchievements() {
        if (achSrv != null)
            achSrv.ResetAchievements();
    }

    public void SyncAchievements() {
        StartCoroutine(SyncAchievementsCoro());
    }

    public void ListAchievements() {
        // Clears the output first and then appends one line per cached id, so only the latest
        // cache is shown.
        outAch.text = "";
        foreach(string ach in achSrv.ListCachedAchievements()) {
            outAch.text += ach + "\n";
        }
    }

    public void ShowAchievements() {
        achSrv.ShowAchievementsNative();
    }

    IEnumerator SyncAchievementsCoro() {
        
        if (achSrv == null)
            yield break;

        outAch.text = "Synchronizing achievements...";
        // No callback is passed; completion is detected by polling the returned request instead.
        IRequest r  = achSrv.CacheAchievements(null);
        // WaitWhile checks the predicate once per frame, so the coroutine resumes on the first
        // frame the status is no longer PENDING.
        yield return new WaitWhile(() => { return r.GetStatus() == RequestStatus.PENDING; });
        
        if (r.GetStatus() == RequestStatus.ERROR) {
            outAch.text = string.Format("Error : {0}", r.GetErrorCode());
            yield break;
        }

        // Any final status other than ERROR and SUCCESS gets a generic message.
        if (r.GetStatus() != RequestStatus.SUCCESS) {
            outAch.text = "Unknown error";
            yield break;
        }

        ListAchievements();
    }

    // ###########################
    // SLOTS
    // ###########################
    public void CacheSlots() {
        StartCoroutine(SyncSlotsCoro());
    }

    public void AfterSlotSave(int idx) {
        // Passes the cloud service the slot index together with the local slot as SaveGameManager
        // currently holds it.
        cloudSrv.OnSlotSaved(idx, SaveGameManager.GetSlot(idx));
    }

    public void DeleteSlot(int idx) {

        // Runs when the delete request completes and only logs its final status.
        System.Action<IRequest> deleteCB = delegate (IRequest rr) {
                Debug.Log("DeleteSlot completed with status:" + rr.GetStatus().ToString());
            };
        cloudSrv.DeleteSlot(idx, true, deleteCB);
    }

    public void CheckSlotSyncStatus(int idx) {
        // Both sides are built from serialized slot data with deserialize true. GetSyncStatus
        // compares them, and the result is only logged by name.
        SaveGameMetadata localSlot = new SaveGameMetadata(SaveGameManager.GetSlotData(idx), deserialize: true);
        SaveGameMetadata remoteSlot = new SaveGameMetadata(cloudSrv.GetCachedSlot(idx), deserialize: true);
        
        SaveGameSyncStatus result = SaveGameMetadata.GetSyncStatus(localSlot, remoteSlot);
        switch (result) {
            case SaveGameSyncStatus.UNKNOWN:
                Debug.Log("UNKNOWN");
                break;
            case SaveGameSyncStatus.EQUAL:
                Debug.Log("EQUAL");
                break;
            case SaveGameSyncStatus.DELETED:
                Debug.Log("DELETED");
                break;
            case SaveGameSyncStatus.LOCAL_NEWER:
                Debug.Log("LOCAL_NEWER");
                break;
            case SaveGameSyncStatus.REMOTE_NEWER:
                Debug.Log("REMOTE_NEWER");
                break;
            case SaveGameSyncStatus.RECONCILE:
                Debug.Log("RECONCILE");
                break;
            case SaveGameSyncStatus.MERGE_RECONCILE:
                Debug.Log("MERGE_RECONCILE");
                break;
            case SaveGameSyncStatus.MERGE_LOCAL:
                Debug.Log("MERGE_LOCAL");
                break;
            case SaveGameSyncStatus.MERGE_REMOTE:
                Debug.Log("MERGE_REMOTE");
                break;
            case SaveGameSyncStatus.MERGE:
                Debug.Log("MERGE");
                break;
        }
    }

    public void ReconcileSlot(int idx) {
        MessageDialogFactory.ShowReconciliationDialog(1, null, null);
    }

    void LaunchWithSlot(int idx) {
        Debug.Log("Launching with slot " + idx);
    }

    IEnumerator SyncSlotsCoro() {
        
        if (cloudSrv == null)
            yield break;

        outCloud.text = "Synchronizing slots...";
        IRequest r = cloudSrv.CacheSlots(null);
        yield return new WaitWhile(() => { return r.GetStatus() == RequestStatus.PENDING; });
        
        if (r.GetStatus() == RequestStatus.ERROR) {
            outCloud.text = string.Format("Error : {0}", r.GetErrorCode());
            yield break;
        }

        if (r.GetStatus() != RequestStatus.SUCCESS) {
            outCloud.text = "Unknown error";
            yield break;
        }

        outCloud.text = "";
        // Slots 1 through 3 are checked after the cache refresh succeeds. Each line shows the
        // local-versus-remote sync status and the cached eTag for that slot.
        for (int i = 1; i <= 3; ++i) {
            SaveGameMetadata local = new SaveGameMetadata(SaveGameManager.GetSlotData(i), deserialize: true);
            SaveGameMetadata remote = new SaveGameMetadata(cloudSrv.GetCachedSlot(i), deserialize: true);
            string eTag = cloudSrv.GetCachedETag(i);
            SaveGameSyncStatus syncRes = SaveGameMetadata.GetSyncStatus(local, remote);
            outCloud.text += string.Format("slot {0} sync status: {1} eTag: {2}\n", i, syncRes, eTag);
        }
    }



    // ###########################
    // STORAGE
    // ###########################
    public void StorageSettingsTest() {
        // Loads, saves a fresh random GUID string, then loads again, so comparing the two
        // LoadSettings lines shows whether the new value was read back. These calls pass false;
        // StorageLoadSettingsNoCache passes true.
        string s = "";
        s += "\nLoadSettings:      " + Storage.LoadSettings(false);
        s += "\nSaveSettings rand: " + Storage.SaveSettings(System.Guid.NewGuid().ToString()).ToString();
        s += "\nLoadSettings:      " + Storage.LoadSettings(false);
        outStorage.text = s;
    }

    public void StorageLoadSettingsNoCache() {
        outStorage.text = "LoadSettings no cache:" + Storage.LoadSettings(true);
    }

    public void StorageLoadSlot(int idx) {
        // The header line is written first, and the loaded slot content is appended below it.
        outStorage.text = string.Format("LoadSlot {0}\n", idx);
        outStorage.text += Storage.LoadSlot(idx, false);
    }

    public void StorageSaveSlot(int idx) {
        outStorage.text = string.Format("SaveSlot {0}", idx);
        // Writes a fixed test string. The output shows only the header, because SaveSlot's result
        // is not read.
        Storage.SaveSlot(idx, "TEST STRING");
    }

    public void StorageFlushCache() {
        Storage.InvalidateCache();
    }

    // ###########################
    // USER SETTINGS
    // ###########################

    public void LoadSettings() {
        // Reads the three test keys, each with a default of its own type, plus the language code
        // key read as a string.
        string info = "";
        info += "\nGet str  :" + UserSettings.Get("tStr", "");
        info += "\nGet int  :" + UserSettings.Get("tInt", 0);
        info += "\nGet bool :" + UserSettings.Get("tBool", false);
        info += "\nGet SAVE_LANGUAGE_CODE:" + UserSettings.Get("SAVE_LANGUAGE_CODE", "");
        outSettings.text = info;
    }

    public void BatchTest() {
        // Runs Has and Get on the same three keys before and after Set, so the output shows each
        // key's presence and value before and after writing. The Set lines print no result because
        // Set's return value is not read.
        string info = "";

        info += "\nhas tStr :" + UserSettings.Has("tStr");
        info += "\nhas tInt :" + UserSettings.Has("tInt");
        info += "\nhas tBool:" + UserSettings.Has("tBool");

        info += "\n-";

        info += "\nGet str  :" + UserSettings.Get("tStr", "");
        info += "\nGet int  :" + UserSettings.Get("tInt", 0);
        info += "\nGet bool :" + UserSettings.Get("tBool", false);

        info += "\n-";

        info += "\nSet abc  :";
        UserSettings.Set("tStr", "abc");
        info += "\nSet 123  :";
        UserSettings.Set("tInt", 123);
        info += "\nSet true :";
        UserSettings.Set("tBool", true);

        info += "\n-";

        info += "\nhas tStr :" + UserSettings.Has("tStr");
        info += "\nhas tInt :" + UserSettings.Has("tInt");
        info += "\nhas tBool:" + UserSettings.Has("tBool");

        info += "\n-";

        info += "\nGet str  :" + UserSettings.Get("tStr", "");
        info += "\nGet int  :" + UserSettings.Get("tInt", 0);
        info += "\nGet bool :" + UserSettings.Get("tBool", false);

        outSettings.text = info;
    }

    public void Language() {
        var outcome = UserSettings.Language;
        outSettings.text = outcome.ToString();
    }
}
