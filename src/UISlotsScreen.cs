/*
 * Shows the save-slot window, registered with UIManager as "metagame_save_slots", and keeps its
 * slot buttons matched to local saves and, when a cloud-save service is ready, to cached cloud
 * copies. Start syncs once and then polls. A sync asks the service to cache the slots. On success
 * the callback stores each raw cloud copy and resolves the slot by its sync status, either
 * replacing the local save or merging with it, and then redraws the buttons. Picking a slot checks
 * the status again. It then continues the run, starts a new game after a difficulty choice, or
 * opens a deletion or reconciliation dialog. cloudSyncRequest and lastCacheEpoch are shared by the
 * poll, the open path and the callback, so only one request runs at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.DifficultySelection;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using System.Collections;
using Elrizo.Localization;
using Elrizo.Legends.Services.Platform;

public class UISlotsScreen : MonoBehaviour, IUIWindow
{
    public GameObject content;
    public GameObject slots;
    public GameObject syncInProgressView;
    public GameObject cloudUnavailableMsg;
    public GameObject closeButton;
    /// <summary>
    /// When set, ShouldSyncSlots returns false, so neither the poll nor OpenPanel starts a sync.
    /// Start still syncs once when a service exists.
    /// </summary>
    public bool forceDisableSyncSlots;

    private Animator animator;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Non-null while a cache request is pending. ShouldSyncSlots refuses to start another sync
    /// until the callback clears it.
    /// </summary>
    private IRequest cloudSyncRequest = null;
    /// <summary>
    /// The service's last cache-change epoch, recorded at the end of each sync callback. It detects
    /// cache changes and is read as seconds for the 30-second staleness check.
    /// </summary>
    private double lastCacheEpoch = 0;
    private IServiceCloudSave cloudSrv = null;
    /// <summary>
    /// The selection captured in OpenWindow, restored by OnCancel.
    /// </summary>
    private GameObject currentSelectedGameObject;
    private bool _isInteractable;
    /// <summary>
    /// Non-null while the difficulty popup waits for a choice. LateUpdate ignores Cancel during
    /// that time.
    /// </summary>
    private UIDifficultySelectionPopup difficultyPopup;

    // This function is called when the instance is loaded
    void Awake()
    {

        this.canvasGroup = GetComponent<CanvasGroup>();
        // The window starts invisible, and OpenPanel fades it in.
        this.canvasGroup.alpha = 0;
        // When this window is shown, the visibility matrix applies a definition with both flags
        // false to "metagame_main_menu".
        UIManager.Instance.RegisterWindow("metagame_save_slots", this, false, true, new UIManager.WindowsVisibilityMatrix()
        {
            onShowWindow = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>(){
                 new System.Collections.Generic.KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_main_menu", new UIManager.WindowsVisibilityMatrixDef(false, false))
	        }
        }, 0);
    }

    private void Start()
    {
        // Without a platform manager or a cloud-save service, cloudSrv stays null and every path
        // below falls back to local saves only.
        if (PlatformManager.IsInstanceValid)
            cloudSrv = (IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE);
        if (cloudSrv != null)
        {
            SyncSlots();
            StartCoroutine(StartCloudSaveCheckCoroutine());
        }
        else
        {
            UpdateSlotButtons();
        }
        animator = GetComponent<Animator>();
    }

    private void LateUpdate()
    {
        // Cancel is ignored while the difficulty popup or a visible modal dialog is up, so it does
        // not close this window underneath them.
        if (IsWindowOpen() && Input.GetButtonDown("Cancel"))
        {
            if (difficultyPopup != null)
                return;
            if (UISimpleModalDialog.IsInstanceValid
                && UISimpleModalDialog.Instance.IsVisible)
                return;

            OnCancel();
        }
    }

    public void OnCancel()
    {
        // Passing true skips UIManager.OnHideWindow. The main screen is then reopened directly.
        CloseWindow(true);

        UIMainScreen main = GameObject.FindObjectOfType<UIMainScreen>();
        if (main != null)
        {
            main.OpenWindow(false);
        }
        // The selection captured at open time is restored one frame later, only when
        // AppleTVFocusModeUtils allows it.
        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            StartCoroutine(DelaySelect(currentSelectedGameObject));
        }
    }

    IEnumerator DelaySelect(GameObject select)
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    /// <summary>
    /// Returns true only when a ready service exists, no request is pending, and the cache epoch
    /// has changed or, with checkOld, has grown stale. For example, with lastCacheEpoch 1000 and
    /// now 1031, stale is true because 1031 &gt; 1030.
    /// </summary>
    private bool ShouldSyncSlots(bool checkOld = false)
    {
        if (forceDisableSyncSlots)
            return false;
        if ( cloudSrv != null
        && cloudSrv.IsReady()
        && cloudSyncRequest == null )
        {
            bool cacheChanged = lastCacheEpoch != cloudSrv.GetLastCacheChangeEpoch();
            long now = Util.UnixEpochNowSeconds();
            int syncFrequency = 30;
            // The poll passes checkOld false, so it reacts only to cache changes.
            bool stale = checkOld ? (now > lastCacheEpoch + syncFrequency) : false;
            // On iPhone and tvOS staleness is ignored, and only a changed cache epoch triggers a
            // sync.
            bool force = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;
            if (force) {
                return cacheChanged;
            }
            return cacheChanged || stale;
        }
        return false;
    }

    public void SyncSlots()
    {
        // With no ready service, the unavailable message and the local slots are shown instead of
        // a sync.
        if (cloudSrv == null || !cloudSrv.IsReady())
        {
            cloudUnavailableMsg.SetActive(true);
            UpdateSlotButtons();
            return;
        }

        // Lets the code after CacheSlots know whether the callback already ran during that call.
        bool completed = false;
        System.Action<IRequest> callback = ((IRequest req) =>
        {
            // On success the slot list is shown again, and Slot1 is refocused if the content is
            // visible.
            if (req.GetStatus() == RequestStatus.SUCCESS)
            {
                slots.transform.parent.gameObject.SetActive(true);
                syncInProgressView.SetActive(false);
                if (content.activeSelf)
                {
                    StartCoroutine(DelaySelect(slots.transform.Find("Slot1/SlotButton").gameObject));
                }
                cloudUnavailableMsg.SetActive(false);

                // For each slot, merge any cloud data with its local save file
                for (int slotIdx = 1; slotIdx <= slots.transform.childCount; ++slotIdx)
                {
                    SaveGameMetadata local = new SaveGameMetadata(SaveGameManager.GetSlotData(slotIdx), true);
                    string cloudRaw = cloudSrv.GetCachedSlot(slotIdx);
                    // The raw cloud copy is stored under "cloud" for this slot before the
                    // comparison.
                    Storage.SaveSlotRaw(slotIdx, "cloud", cloudRaw);
                    SaveGameMetadata remote = new SaveGameMetadata(cloudRaw, true);

                    SaveGame merged = null;
                    // Sync statuses not handled here leave the slot untouched and are handled
                    // later by SelectSlotButton.
                    switch (SaveGameMetadata.GetSyncStatus(local, remote))
                    {
                        case SaveGameSyncStatus.REMOTE_NEWER:
                            Debug.Log(string.Format("slot_{0}: REMOTE_NEWER: replacing local", slotIdx));
                            SaveGameManager.PutSlotData(slotIdx, cloudSrv.GetCachedSlot(slotIdx));
                            break;
                        case SaveGameSyncStatus.MERGE_LOCAL:
                            Debug.Log(string.Format("slot_{0}: MERGE_LOCAL: merged metagame, keep local run.", slotIdx));
                            // Metagame progress from both sides is merged, and the run is taken
                            // from the local save.
                            merged = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                            merged.run = local.parsedSaveGame.run.Clone();
                            SaveGameManager.PutSlot(slotIdx, merged);
                            break;
                        case SaveGameSyncStatus.MERGE_REMOTE:
                            Debug.Log(string.Format("slot_{0}: MERGE_REMOTE: merged metagame, keep remote run.", slotIdx));
                            // Metagame progress is merged as in MERGE_LOCAL, but the run is taken
                            // from the remote save.
                            merged = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                            merged.run = remote.parsedSaveGame.run.Clone();
                            SaveGameManager.PutSlot(slotIdx, merged);
                            break;
                        case SaveGameSyncStatus.MERGE:
                            Debug.Log(string.Format("slot_{0}: MERGE: merged metagame, no runs exist.", slotIdx));
                            merged = SaveGameMetadata.MergeMetagame(local.parsedSaveGame, remote.parsedSaveGame);
                            SaveGameManager.PutSlot(slotIdx, merged);
                            break;
                        default:
                            break;
                    }
                }

            }
            else if (req.GetStatus() == RequestStatus.ERROR)
            {
                cloudUnavailableMsg.SetActive(true);
            }
            // Whatever the status, the epoch is recorded, the buttons are redrawn (which also
            // shows the list again), and the request is cleared, so polling can start a new sync.
            lastCacheEpoch = cloudSrv.GetLastCacheChangeEpoch();
            UpdateSlotButtons();
            cloudSyncRequest = null;
            completed = true;
        });

        // The callback can run before this returns, so the sync views are switched before the
        // request is made and the request is only kept if it has not completed yet.
        slots.transform.parent.gameObject.SetActive(false);
        syncInProgressView.SetActive(true);
        IRequest request = cloudSrv.CacheSlots(callback);
        if (!completed)
            cloudSyncRequest = request;
    }

    /// <summary>
    /// Shows the list without clearing cloudSyncRequest, so a pending request still blocks new
    /// syncs until its callback runs.
    /// </summary>
    public void OnCancelSync()
    {
        slots.transform.parent.gameObject.SetActive(true);
        syncInProgressView.SetActive(false);
        UpdateSlotButtons();
        StartCoroutine(DelaySelect(slots.transform.Find("Slot1/SlotButton").gameObject));
    }

    public void UpdateSlotButtons()
    {
        slots.transform.parent.gameObject.SetActive(true);
        syncInProgressView.SetActive(false);
        if (content.activeSelf)
        {
            StartCoroutine(DelaySelect(slots.transform.Find("Slot1/SlotButton").gameObject));
        }

        // Slot number i maps to child i - 1. A slot shows as used unless its local save is INVALID
        // or EMPTY. Remote metadata is passed only when the service is ready, otherwise null.
        for (int i = 1; i <= slots.transform.childCount; i++)
        {
            GameObject slot = slots.transform.GetChild(i - 1).gameObject;
            SaveGameMetadata remoteSlot = null;
            if (cloudSrv != null && cloudSrv.IsReady()) {
                remoteSlot = new SaveGameMetadata(cloudSrv.GetCachedSlot(i), true);
            }

            SaveGameMetadata localSlot = new SaveGameMetadata(SaveGameManager.GetSlotData(i), true);
            if (localSlot.status != SaveGameStatus.INVALID && localSlot.status != SaveGameStatus.EMPTY)
            {

                slot.GetComponent<UISlot>().SetUsed();
                slot.GetComponent<UISlot>().UpdateContent(localSlot, remoteSlot);
            }
            else
            {
                slot.GetComponent<UISlot>().SetEmpty(closeButton.GetComponent<Button>());
            }
        }
    }

    public void SelectSlotButton(int slotIdx)
    {
        SaveGameMetadata localSlot = new SaveGameMetadata(SaveGameManager.GetSlotData(slotIdx), true);
        // When the service is missing or not ready, the remote metadata is built from an empty
        // string.
        SaveGameMetadata remoteSlot = new SaveGameMetadata(
            ((cloudSrv != null && cloudSrv.IsReady()) ? cloudSrv.GetCachedSlot(slotIdx) : ""), true);
        SaveGameSyncStatus syncStatus = SaveGameMetadata.GetSyncStatus(localSlot, remoteSlot);
        switch (syncStatus)
        {
            // UNKNOWN starts a new game through the difficulty popup.
            case SaveGameSyncStatus.UNKNOWN:
                StartCoroutine(StartGameCoroutine(slotIdx));
                break;
            case SaveGameSyncStatus.EQUAL:
            case SaveGameSyncStatus.LOCAL_NEWER:
                // For EQUAL or LOCAL_NEWER the local status decides. VALID continues the run,
                // FORCE_UPDATE only shows an OK dialog, and any other status starts a new game.
                switch (localSlot.status)
                {
                    case SaveGameStatus.VALID:
                        StartCoroutine(ContinueGameCoroutine(slotIdx));
                        break;
                    case SaveGameStatus.FORCE_UPDATE:
                        string incompatibleSlotMessage = LocalizationManager.instance.LocalizeString("INCOMPATIBLE_SLOT_MESSAGE");
                        string incompatibleSlotOk = LocalizationManager.instance.LocalizeString("BUTTON_OK");
                        UISimpleModalDialog.Instance.ShowSimpleModalDialog(incompatibleSlotMessage, new string[] { incompatibleSlotOk }, null, new bool[1], 0);
                        break;
                    default:
                        StartCoroutine(StartGameCoroutine(slotIdx));
                        break;
                }
                break;
            case SaveGameSyncStatus.DELETED:
                string deletedRemoteSlotMessage = LocalizationManager.instance.LocalizeString("DELETED_REMOTE_SLOT_MESSAGE");
                string deletedRemoteSlotDelete = LocalizationManager.instance.LocalizeString("DELETED_REMOTE_SLOT_DELETE");
                string deletedRemoteSlotKeep = LocalizationManager.instance.LocalizeString("DELETED_REMOTE_SLOT_KEEP");
                UISimpleModalDialog.Instance.ShowSimpleModalDialog(deletedRemoteSlotMessage,
                    new string[] { deletedRemoteSlotDelete, deletedRemoteSlotKeep },
                    delegate (int i)
                    {
                        // Choice 0 deletes the local slot (passing false, where DeleteSlot passes
                        // true) and starts a new game. Choice 1 keeps and continues the local
                        // slot.
                        if (i == 0) {
                            Debug.Log(string.Format("Deleting local slot {0} honoring cloud delete", slotIdx));
                            SaveGameManager.DeleteSlot(slotIdx, false);
                            StartCoroutine(StartGameCoroutine(slotIdx));
                        } else if (i == 1) {
                            Debug.Log(string.Format("Continue with local slot {0} even with remote deleted", slotIdx));
                            StartCoroutine(ContinueGameCoroutine(slotIdx));
                        }
                    },
                    new bool[] { false, false }, 1);
                break;
            case SaveGameSyncStatus.MERGE_RECONCILE:
                // Merges metagame progress in both argument orders. The left candidate keeps the
                // local run and the right one keeps the remote run. Each shows its own side's
                // original timestamp.
                SaveGame merged = SaveGameMetadata.MergeMetagame(localSlot.parsedSaveGame, remoteSlot.parsedSaveGame);
                SaveGame mergedOther = SaveGameMetadata.MergeMetagame(remoteSlot.parsedSaveGame, localSlot.parsedSaveGame);
                merged.run = localSlot.parsedSaveGame.run.Clone();
                mergedOther.run = remoteSlot.parsedSaveGame.run.Clone();

                SaveGameMetadata leftSlot = new SaveGameMetadata(merged);
                SaveGameMetadata rightSlot = new SaveGameMetadata(mergedOther);
                leftSlot.displayTimestamp = localSlot.parsedSaveGame.timestamp;
                rightSlot.displayTimestamp = remoteSlot.parsedSaveGame.timestamp;

                MessageDialogFactory.ShowReconciliationDialog(slotIdx, leftSlot, rightSlot);
                break;
            case SaveGameSyncStatus.RECONCILE:
                // RECONCILE opens the same dialog without merged candidates.
                MessageDialogFactory.ShowReconciliationDialog(slotIdx, null, null);
                break;
            // These statuses are resolved by the SyncSlots callback, so reaching them here is only
            // logged.
            case SaveGameSyncStatus.REMOTE_NEWER:
            case SaveGameSyncStatus.MERGE_LOCAL:
            case SaveGameSyncStatus.MERGE_REMOTE:
            case SaveGameSyncStatus.MERGE:
                Debug.LogError(string.Format("SelectSlotButton({0}) found a case that should not happen! syncStatus:{1}", slotIdx, syncStatus));
                break;
            default:
                break;
        }
    }

    public void DeleteSlot(int slotIdx)
    {
        string deleteConfirmation = LocalizationManager.instance.LocalizeString("DELETE_SLOT_CONFIRMATION");
        string yesText = LocalizationManager.instance.LocalizeString("BUTTON_YES");
        string noText = LocalizationManager.instance.LocalizeString("BUTTON_NO");
        UISimpleModalDialog.Instance.ShowSimpleModalDialog(deleteConfirmation,
            new string[] { yesText, noText },
            delegate (int i)
            {
                if (i == 0)
                {
                    Debug.Log($"Deleting slot {slotIdx}");
                    SaveGameManager.DeleteSlot(slotIdx, true);

                    // The slot is looked up by scene path "Slots/Slot" plus its number, so the
                    // hierarchy names must match.
                    GameObject slot = GameObject.Find("Slots/Slot" + slotIdx);
                    slot.GetComponent<UISlot>().SetEmpty(closeButton.GetComponent<Button>());
                    EventSystem.current.SetSelectedGameObject(slot.transform.Find("SlotButton").gameObject);
                }
            }
        , new bool[] { false, false }, 1);
    }

    IEnumerator StartGameCoroutine(int slotIdx)
    {
        // Disaallow GameCenter before starting game.
        // This may changee progress (unlock relics).
        UIMainScreen main = GameObject.FindObjectOfType<UIMainScreen>();
        if (main != null)
        {
            main.DisallowGameCenter();
        }

        GameObject difficultyPopupPrefab = DataHelper.LoadDifficultySelectionPopup();
        GameObject difficultyPopupGo = GameObject.Instantiate(difficultyPopupPrefab);
        // The callback fills the holder and clears difficultyPopup, which also lets LateUpdate
        // handle Cancel again.
        difficultyPopup = difficultyPopupGo.GetComponentInChildren<UIDifficultySelectionPopup>();
        var selectedDifficulty = new DataHolder<AdventureDifficulty?>();
        difficultyPopup.Show(null, (AdventureDifficulty difficulty) =>
        {
            selectedDifficulty.data = difficulty;
            difficultyPopup = null;
        });
        // Waits until the nullable difficulty has a value, which the popup callback sets.
        yield return new WaitUntil(() => selectedDifficulty.data.HasValue);
        Debug.Log(string.Format("Difficulty: Selected {0}", selectedDifficulty.data.Value));

        // Fades out and waits one second before starting if a FadeScreen exists, otherwise waits
        // one frame.
        if (FadeScreen.Instance != null)
        {
            FadeScreen.Instance.ShowFadeOut(true, true);
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return null;
        }
        MetagameManager.StartGame(slotIdx, selectedDifficulty.data);
        yield return null;
    }

    IEnumerator ContinueGameCoroutine(int slotIdx)
    {
        // Disaallow GameCenter before starting game.
        // This may changee progress (unlock relics).
        UIMainScreen main = GameObject.FindObjectOfType<UIMainScreen>();
        if (main != null)
        {
            main.DisallowGameCenter();
        }

        if (FadeScreen.Instance != null)
        {
            FadeScreen.Instance.ShowFadeOut(true, true);
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return null;
        }
        // Continuing passes no difficulty, unlike StartGameCoroutine.
        MetagameManager.StartGame(slotIdx, null);
        yield return null;
    }

    /// <summary>
    /// Checks every half second, without the staleness test, whether the cloud cache changed.
    /// </summary>
    private IEnumerator StartCloudSaveCheckCoroutine()
    {
        while (true)
        {
            if (ShouldSyncSlots())
            {
                SyncSlots();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OpenPanel()
    {
        // Opening uses the staleness test, so outside iPhone and tvOS, reopening more than 30
        // seconds after the last sync refreshes even when the cache has not changed.
        if (ShouldSyncSlots(true))
        {
            SyncSlots();
        }
        else
        {
            UpdateSlotButtons();
        }

        this.canvasGroup.alpha = 0;
        // Resets the alpha and fades in over 0.3 seconds after a 0.1-second delay.
        this.canvasGroup.DOFade(1, 0.3f).SetDelay(0.1f);

        content.SetActive(true);
        if (animator)
            animator.Play("Opening", -1, 0f);
        StartCoroutine(DelaySelect(slots.transform.Find("Slot1/SlotButton").gameObject));
    }

    private void ClosePanel()
    {
        // Returns early if the content is already hidden, so a repeated close does not fade again.
        if (!content.activeInHierarchy)
            return;

        content.SetActive(false);
        this.canvasGroup.DOFade(0, 0.2f);
    }

    public void OpenWindow(bool justOpenThisWindow = false)
    {
        // Captures the current selection before anything else, so OnCancel can restore it.
        // justOpenThisWindow skips the UIManager notification.
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (!justOpenThisWindow)
            UIManager.Instance.OnShowWindow(this);
        this.OpenPanel();
    }

    public void CloseWindow(bool justCloseThisWindow = false)
    {
        if (!justCloseThisWindow)
            UIManager.Instance.OnHideWindow(this);
        this.ClosePanel();
    }

    public bool IsWindowOpen()
    {
        // The window counts as open exactly while the content object is active.
        return content.gameObject.activeSelf;
    }

    public bool IsInteractable
    {
        get { return _isInteractable; }
        set
        {
            // Raycast blocking and interactability are switched together with the stored flag.
            CanvasGroup cg = GetComponent<CanvasGroup>();
            cg.blocksRaycasts = value;
            cg.interactable = value;
            _isInteractable = value;
        }
    }

    public GameObject firstSelected;
    public GameObject FirstSelected { set { firstSelected = value; } get { return firstSelected; } }
}
