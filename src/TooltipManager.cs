/*
 * Tracks which tooltip controller is open and wires UI elements to a shared TooltipHandler.
 * CreateAndSetupTooltip instantiates the tooltip prefab on first use and stores its handler as
 * tooltipBase, which later calls reuse. It then adds a controller and event callbacks to the
 * target element. Those callbacks reach OpenTooltip, ToggleTooltip or OnMouseOver, which hide the
 * previous tooltip before showing the new one. LateUpdate closes the open tooltip on a primary
 * click outside its areas. current is the shared state, and TooltipHandler.HideTooltip clears it
 * too.
 */
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using SRF;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Vector2 = UnityEngine.Vector2;
using Elrizo.Legends;
using Elrizo.Legends.View.Map.Screens;


public class TooltipManager : MonoSingleton<TooltipManager>
{
    Camera mainCamera;

    public Transform parentRectTransform;
    public TooltipHandler tooltipBase;
    public Camera tooltipCamera;
    /// <summary>
    /// The controller whose tooltip is showing, or null. The open, toggle and hide paths all update
    /// it.
    /// </summary>
    public TooltipContentAndVisibilityController current;
    /// <summary>
    /// Last controller hidden by OpenTooltip or ToggleTooltip. LateUpdate compares it with current.
    /// </summary>
    TooltipContentAndVisibilityController justClosed;
    public bool useUITooltipLayer;

    /// <summary>
    /// Because this is a false constant, IsOpenOnMouseOver returns false on every device, so
    /// OnMouseOver never opens a tooltip.
    /// </summary>
    const bool openOnMouseOver = false;

    void Start()
    {
        mainCamera = Camera.main;
    }

    /// <summary>
    /// Null or disabled controllers are ignored, and asking for the tooltip already open does
    /// nothing. Otherwise the previous tooltip is hidden and recorded in justClosed before the new
    /// one becomes current.
    /// </summary>
    public void OpenTooltip(TooltipContentAndVisibilityController tooltipContentAndVisibilityController, bool isCustomTooltip = false)
    {
        if(tooltipContentAndVisibilityController == null || !tooltipContentAndVisibilityController.enabled)
        {
            return;
        }
        if (current != tooltipContentAndVisibilityController)
        {
            if (current != null)
            {
                current.tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
                justClosed = current;
            }

            current = tooltipContentAndVisibilityController;
            // Custom tooltips use the controller's own handler and skip the border-fitting layout.
            // All others go through the shared tooltipBase with layout.
            if (isCustomTooltip == true)
            {
                tooltipContentAndVisibilityController.tooltipContent.GetComponent<TooltipHandler>().ShowTooltip(tooltipContentAndVisibilityController, false);
            }
            else
            {
                tooltipBase.ShowTooltip(tooltipContentAndVisibilityController);
            }
        }
    }

    public void ToggleTooltip(TooltipContentAndVisibilityController tooltipContentAndVisibilityController, bool isCustomTooltip = false)
    {
        // A second request for the open controller closes it. Any other controller is passed to
        // OpenTooltip, which replaces the open one.
        if (current == tooltipContentAndVisibilityController)
        {
            if (current != null)
            {
                current.tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
                justClosed = current;
                current = null;
            }
        }
        else
        {
            OpenTooltip(tooltipContentAndVisibilityController, isCustomTooltip);
        }
    }

    void LateUpdate()
    {
        // Reads the press through the EventSystem's current input module, so it follows whatever
        // input source that module uses.
        var input = EventSystem.current.currentInputModule.input;
        if (!input.GetMouseButtonDown(0))
        {
            return;
        }

        if (tooltipBase == null)
        {
            return;
        }

        if (current == null)
        {
            return;
        }

        // While the open controller is the one recorded as just closed, clicks are not checked and
        // justClosed is left in place.
        if (justClosed == current)
        {
            return;
        }

        // Reached only when justClosed differs from current. Dropping it means a later reopen of
        // that controller is checked normally.
        justClosed = null;

        // UIManager's tooltip camera is used when its instance is valid; otherwise this manager's
        // tooltipCamera.
        var cameraOriginal = UIManager.IsInstanceValid ?  UIManager.Instance.uiTooltipsCamera : MonoSingleton<TooltipManager>.Instance.tooltipCamera;
        
        //use icon clickeable area if has one, specially neccessary for closing provinces resource information
        bool mouseIsInsideClickeableArea = false;
        // The optional clickable area counts as inside the tooltip, so a click on it keeps the
        // tooltip open.
        if (current != null && current.tooltipContent.clickeableArea != null)
        {
            mouseIsInsideClickeableArea = RectTransformUtility.RectangleContainsScreenPoint(current.tooltipContent.clickeableArea.GetComponent<RectTransform>(), input.mousePosition, cameraOriginal);
        }

        bool mouseIsInsideTooltipRootArea = RectTransformUtility.RectangleContainsScreenPoint(current.tooltipContent.rootContent.GetComponent<RectTransform>(), input.mousePosition, cameraOriginal);
        bool mouseIsInsideSomeOfTheTooltipsAreas = mouseIsInsideClickeableArea || mouseIsInsideTooltipRootArea;

        // A press outside both the clickable area and the root content closes the tooltip.
        if (!mouseIsInsideSomeOfTheTooltipsAreas)
        {
            current.tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
            current = null;
        }
    }


    /// <summary>
    /// Returns the controller added to parent. Every tooltip made here shares one tooltip object:
    /// the first call creates it, and later calls find it through tooltipBase.
    /// </summary>
    public TooltipContentAndVisibilityController CreateAndSetupTooltip(Transform parent, string layoutPreference = null)
    {
        GameObject tooltipGO = null;

        if (tooltipBase == null)
        {
            // Loads the MapTooltip prefab from the "scenario" bundle. This happens only while no
            // shared tooltip exists yet.
            var loadedResource = AssetBundleManager.LoadAsset<GameObject>("scenario", "MapTooltip");

            if (useUITooltipLayer)
            {
                // The layer is set on the loaded prefab asset itself before instantiation, so the
                // instance inherits layer 21.
                loadedResource.SetLayerRecursive(21);
            }

            tooltipGO = Instantiate(loadedResource,parentRectTransform);
            // ignoreLayout keeps a layout group on parentRectTransform from moving or resizing the
            // tooltip. The tooltip is then reset to the parent's origin at unit scale.
            tooltipGO.AddComponent<LayoutElement>().ignoreLayout = true;
            tooltipGO.transform.localPosition = Vector3.zero;
            tooltipGO.transform.localScale = Vector3.one;
        }
        else
        {
            tooltipGO = tooltipBase.gameObject;
        }

        TooltipContent content = tooltipGO.GetComponent<TooltipContent>();
        content.parentObject = parentRectTransform;

        TooltipHandler handler = tooltipGO.GetComponent<TooltipHandler>();

        // Each call adds a new controller and EventTrigger to parent.
        var tooltipContentAndVisibility = parent.gameObject.AddComponent<TooltipContentAndVisibilityController>();
        tooltipContentAndVisibility.tooltipContent = content;
        tooltipContentAndVisibility.layoutPreference = layoutPreference;

        EventTrigger eventTrigger = parent.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        // Pointer enter goes through OnMouseOver, which opens only when IsOpenOnMouseOver allows
        // it.
        entry.callback.AddListener((data) => { MonoSingleton<TooltipManager>.Instance.OnMouseOver(tooltipContentAndVisibility); });
        eventTrigger.triggers.Add(entry);

        // The tooltip starts invisible until a show path sets alpha.
        content.rootContent.GetComponent<CanvasGroup>().alpha = 0f;
        // Stored after the first setup so later calls reuse this object instead of loading the
        // prefab again.
        tooltipBase = handler;

        var UIEventsHandler = parent.GetComponent<UIElementEventsHandler>();
        // Elements with UIElementEventsHandler open their tooltip on submit or select and close it
        // on deselect. Other elements open and close it by click, pointer exit and drag.
        if (UIEventsHandler != null)
        {
            UIEventsHandler.onSubmit = () => { MonoSingleton<TooltipManager>.Instance.OpenTooltip(tooltipContentAndVisibility); };
            UIEventsHandler.onSelect = () => { MonoSingleton<TooltipManager>.Instance.OpenTooltip(tooltipContentAndVisibility); };
            UIEventsHandler.onPointerEnter = (e) => { MonoSingleton<TooltipManager>.Instance.OnMouseOver(tooltipContentAndVisibility); };
            UIEventsHandler.onDeselect = () =>
            {
                // Null-conditional access because deselect can fire when no tooltip is open.
                var currentlyOpenedTooltipHandler = current?.tooltipContent?.GetComponent<TooltipHandler>();
                if (currentlyOpenedTooltipHandler != null)
                {
                    currentlyOpenedTooltipHandler.HideTooltip();
                    current = null;
                }
            };
        }
        else
        {
            EventTrigger.Entry clickNDragEventTrigger = new EventTrigger.Entry();
            clickNDragEventTrigger.eventID = EventTriggerType.PointerClick;
            // A click toggles, so a second click on the same element closes its tooltip.
            clickNDragEventTrigger.callback.AddListener((data) => { MonoSingleton<TooltipManager>.Instance.ToggleTooltip(tooltipContentAndVisibility); });
            eventTrigger.triggers.Add(clickNDragEventTrigger);

            EventTrigger.Entry pointerExitEventTrigger = new EventTrigger.Entry();
            pointerExitEventTrigger.eventID = EventTriggerType.PointerExit;
            // Leaving the element hides whichever tooltip is current, even one opened from another
            // element.
            pointerExitEventTrigger.callback.AddListener((data) =>
            {
                if (current == null)
                {
                    return;
                }
                var currentlyOpenedTooltipHandler = current.tooltipContent.GetComponent<TooltipHandler>();
                if (currentlyOpenedTooltipHandler != null)
                {
                    currentlyOpenedTooltipHandler.HideTooltip();
                    current = null;
                }
            });
            eventTrigger.triggers.Add(pointerExitEventTrigger);
            EventTrigger.Entry beginDragPointerEvent = new EventTrigger.Entry();
            beginDragPointerEvent.eventID = EventTriggerType.BeginDrag;
            // Starting a drag hides the current tooltip in the same way as pointer exit.
            beginDragPointerEvent.callback.AddListener((data) =>
            {
                if (current == null)
                {
                    return;
                }
                var currentlyOpenedTooltipHandler = current.tooltipContent.GetComponent<TooltipHandler>();
                if (currentlyOpenedTooltipHandler != null)
                {
                    currentlyOpenedTooltipHandler.HideTooltip();
                    current = null;
                }
            });
            eventTrigger.triggers.Add(beginDragPointerEvent);
        }
        return tooltipContentAndVisibility;
    }

    /// <summary>
    /// Wires a tooltip the caller supplies instead of the shared one. Pointer enter calls
    /// OpenTooltip directly, bypassing the OnMouseOver check. If parent already has an
    /// EventTrigger, the controller is still added but no callback is attached.
    /// </summary>
    public void SetupTooltip(TooltipContent tooltipContent, Transform parent)
    {
        var _ = tooltipContent.GetComponent<TooltipHandler>();
        TooltipContentAndVisibilityController tooltipContentAndVisibility = parent.gameObject.AddComponent<TooltipContentAndVisibilityController>();
        tooltipContentAndVisibility.tooltipContent = tooltipContent;
        if (parent.gameObject.GetComponent<EventTrigger>() != null)
        {
            return;
        }
        EventTrigger eventTrigger = parent.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { MonoSingleton<TooltipManager>.Instance.OpenTooltip(tooltipContentAndVisibility); });
        eventTrigger.triggers.Add(entry);
    }

    public bool IsOpenOnMouseOver()
    {
        // True only on desktop devices and only when openOnMouseOver is set.
        return (SystemInfo.deviceType == DeviceType.Desktop && openOnMouseOver);
    }

    /// <summary>
    /// Entry point for hover events. It forwards to OpenTooltip only when IsOpenOnMouseOver is
    /// true.
    /// </summary>
    public void OnMouseOver(TooltipContentAndVisibilityController tooltipContentAndVisibilityController, bool isCustomTooltip = false)
    {
        //desktop ver
        if (IsOpenOnMouseOver())
        {
            OpenTooltip(tooltipContentAndVisibilityController, isCustomTooltip);
        }
    }
}
