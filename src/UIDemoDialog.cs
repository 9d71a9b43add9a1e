/*
 * Shows a modal dialog in demo builds that offers to open the store page or end the current run.
 * Start deactivates the whole object outside demo builds and otherwise leaves the canvas disabled
 * and transparent. ShowDemoDialog disables atlas camera interaction, reveals the canvas and block
 * panel, wires both buttons, plays the opening animation and puts focus on the store button.
 */
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(Canvas))]
public class UIDemoDialog : MonoBehaviour
{
    private Animator animator;
    private CanvasGroup canvasGroup;
    private Canvas canvas;

    public Button buttonStore;
    public GameObject blockPanel;
    public Transform content;
    public Button buttonCancel;
    GameObject currentSelectedGameObject;

    void Start()
    {
        animator = GetComponent<Animator>();
        canvasGroup = GetComponent<CanvasGroup>();
        canvas = GetComponent<Canvas>();

        if(!BuildFlavors.config.IsDemo())
            gameObject.SetActive(false);
        
        canvas.enabled = false;
        canvasGroup.alpha = 0;
    }

    public bool IsWindowOpen()
    {
        // Counts as open only while the canvas is enabled and the group has any visible alpha.
        return canvas.enabled && canvasGroup.alpha > 0;
    }

    public void ShowDemoDialog()
    {
        // Remembers the previously focused object so that cancel can hand focus back to it.
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
        if (cameraAtlasController != null)
            cameraAtlasController.DisableInteraction();
        Util.CanvasGroupActive(canvasGroup, true, true);
        blockPanel.SetActive(true);
        buttonStore.onClick.AddListener(() =>
        {
            // When no platform utilities are available, the store button does nothing.
            PlatformManager.Instance.Utils?.OpenAppInStore();
        });

        buttonCancel.onClick.AddListener(() =>
        {
            if(AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
                EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
            // Cancel deletes the saved run, loads the metagame scene and stops the music playlist.
            MetagameManager.instance.SaveGameManager.DeleteRun(true);
            MonoSingleton<NewMapManagerComponent>.Instance.LoadMetagameScene();
            MasterAudio.StopPlaylist();
        });


        content.gameObject.SetActive(true);
        
        // Layer -1 with normalized time 0 restarts the Opening state from its beginning on every
        // show.
        animator.Play("Opening", -1, 0);

        EventSystem.current.SetSelectedGameObject(buttonStore.gameObject);
        
        // Store starts selected; up moves to cancel, down from cancel returns, and every other
        // direction is blocked.
        buttonStore.navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = buttonCancel,
            selectOnDown = null,
            selectOnLeft = null,
            selectOnRight = null,
        };

        buttonCancel.navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnDown = buttonStore,
            selectOnUp = null,
            selectOnLeft = null,
            selectOnRight = null,
        };
    }
}
