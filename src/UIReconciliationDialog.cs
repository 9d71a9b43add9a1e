/*
 * Presents a local and a remote version of the save in slot slotIdx side by side and applies the
 * player's choice. Start fills both slot views, plays the opening animation and focuses the local
 * slot. SelectLocal or SelectRemote writes the chosen data into the slot and then either pushes it
 * to the cloud save service or asks that service to copy the remote slot to local. Closing fades
 * out, restores the previous selection when allowed, refreshes an open UISlotsScreen or else may
 * start the game, and destroys the dialog.
 */
using System.Collections;
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Platform;
using UnityEngine;
using UnityEngine.EventSystems;


public class UIReconciliationDialog : MonoBehaviour, ICancelHandler
{
    /// <summary>
    /// When null, UpdateButtons builds metadata from the slot's locally stored data instead.
    /// </summary>
    public SaveGameMetadata localSaveGameMetadata;
    /// <summary>
    /// When null, UpdateButtons builds metadata from the cloud service's cached copy of the slot
    /// instead.
    /// </summary>
    public SaveGameMetadata remoteSaveGameMetadata;
    public int slotIdx = 0;
    public GameObject content = default;

    private Animator animator = default;
    private CanvasGroup canvasGroup = default;
    private GameObject currentSelectedGameObject = default;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Hidden from Awake so nothing shows before the fade in Start begins.
        canvasGroup.alpha = 0;
    }

    void Start()
    {
        UpdateButtons();
        animator = GetComponent<Animator>();
        animator?.Play("Opening", -1, 0);
        canvasGroup.alpha = 0;
        // Fades in over 0.3 s after a 0.1 s delay.
        canvasGroup.DOFade(1, 0.3f).SetDelay(0.1f);

        // Remember currently selected
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        // Default selection always local
        EventSystem.current.SetSelectedGameObject(GameObject.Find("SlotLocal/SlotButton").gameObject);
    }

    public void UpdateButtons()
    {
        // Without a valid PlatformManager, both slot views are left unchanged.
        if (PlatformManager.IsInstanceValid)
        {
            var cloudSaveService = (IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE);
            var localInfo = localSaveGameMetadata != null ? localSaveGameMetadata : new SaveGameMetadata(SaveGameManager.GetSlotData(slotIdx), true);
            var remoteInfo = remoteSaveGameMetadata != null ? remoteSaveGameMetadata : new SaveGameMetadata(cloudSaveService.GetCachedSlot(slotIdx), true);

            var local = GameObject.Find("SlotLocal");
            var remote = GameObject.Find("SlotRemote");

            local.GetComponent<UISlot>().UpdateContent(localInfo);
            remote.GetComponent<UISlot>().UpdateContent(remoteInfo);

            // The delete buttons are hidden on both slots, so the only actions here are choosing a
            // version.
            local.transform.Find("SlotButton/DeleteSlotButton").gameObject.SetActive(false);
            remote.transform.Find("SlotButton/DeleteSlotButton").gameObject.SetActive(false);
        }
    }

    public void SelectLocal()
    {
        // With no local metadata, the slot keeps its current data, but it is still pushed to the
        // cloud.
        if (localSaveGameMetadata != null)
        {
            SaveGameManager.PutSlot(slotIdx, localSaveGameMetadata.parsedSaveGame);
        }
        if (PlatformManager.IsInstanceValid)
        {
            ((IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE))?.PushSlot(slotIdx, true);
        }

        StartCoroutine(CloseAndAction(() =>
        {
            var screen = FindObjectOfType<UISlotsScreen>();
            if (screen != null)
            {
                screen.UpdateSlotButtons();
            }
            else
            {
                // Without a slots screen, the game starts only when local metadata was supplied.
                if (localSaveGameMetadata != null)
                {
                    MetagameManager.StartGame(slotIdx);
                }
            }
        }));
    }

    public void SelectRemote()
    {
        // With remote metadata, it is written into the local slot and pushed; without it, the
        // cloud service copies its remote slot to local.
        if (remoteSaveGameMetadata != null)
        {
            SaveGameManager.PutSlot(slotIdx, remoteSaveGameMetadata.parsedSaveGame);
            if (PlatformManager.IsInstanceValid)
            {
                ((IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE))?.PushSlot(slotIdx, true);
            }
        }
        else
        {
            if (PlatformManager.IsInstanceValid)
            {
                ((IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE))?.CopySlotRemoteToLocal(slotIdx);
            }
        }

        StartCoroutine(CloseAndAction(() =>
        {
            var screen = FindObjectOfType<UISlotsScreen>();
            if (screen != null)
            {
                screen.UpdateSlotButtons();
            }
            else
            {
                // Unlike SelectLocal, this starts the game whenever no slots screen is found.
                MetagameManager.StartGame(slotIdx);
            }
        }));
    }

    private IEnumerator CloseAndAction(System.Action action = null)
    {
        canvasGroup.DOFade(0f, 0.2f);
        animator?.Play("Closing", -1, 0);
        // Waits 0.6 s in scaled time, covering the 0.2 s fade, before focus and the action run.
        yield return new WaitForSeconds(0.6f);

        // select previous selected button
        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
        }

        if (action != null)
        {
            action();
        }

        // The dialog is destroyed only after the action has run.
        Destroy(gameObject);
    }

    public void OnCancel(BaseEventData eventData)
    {
        // Cancel does not close the dialog; it only moves focus back to the local slot, so the
        // player has to pick a version.
        EventSystem.current.SetSelectedGameObject(GameObject.Find("SlotLocal/SlotButton").gameObject);

    }
}
