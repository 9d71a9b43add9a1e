/*
 * Static helpers for focus-driven UI navigation. They decide whether focus mode is active, whether
 * an earlier selection can be restored and whether game controllers are attached. They also give
 * focused elements feedback through a select sound or a looping alpha pulse. The focus mode flag
 * is static state shared by every caller, and it is resolved from the platform on its first read
 * unless a caller assigns it first.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AppleTVFocusModeUtils : MonoBehaviour
{

    public static bool useFocusModeNavigation
    {
        // Resolved once: the first read turns focus mode on for tvOS and leaves it false
        // elsewhere, and later reads return the cached value. A set marks it resolved, so an
        // assignment made before the first read overrides the platform check.
        get
        {
            if (_focusModeInited) return _useFocusModeNavigation;
            if (Application.platform == RuntimePlatform.tvOS)
            {
                _useFocusModeNavigation = true;
            }
            _focusModeInited = true;
            return _useFocusModeNavigation;
        }
        set
        {
            _focusModeInited = true;
            _useFocusModeNavigation = value;
        }
    }

    private static bool _focusModeInited = false;
    private static bool _useFocusModeNavigation;

    private const bool OnPointerExitEnabled = false;

    /// <summary>
    /// False on Steam Deck; otherwise true only on a desktop device with a mouse present and no
    /// active touches.
    /// </summary>
    public static bool ForceFocusModeOnOver()
    {
        if (SteamPlatformUtils.IsSteamRunningOnSteamDeck())
        {
            return false;
        }

        return SystemInfo.deviceType == DeviceType.Desktop && Input.mousePresent && Input.touchCount == 0;
    }

    public static bool OnPointerExit(PointerEventData eventData, GameObject gameObject)
    {
        return false;
    }

    /// <summary>
    /// Plays button_select only when no FadeScreen fade is updating and the nearest CanvasGroup on
    /// this object or a parent is either absent or fully opaque and interactable.
    /// </summary>
    public static void PlaySelectedSound(GameObject gameObject)
    {
        bool isFading = MonoSingleton<FadeScreen>.IsInstanceValid && MonoSingleton<FadeScreen>.Instance.updating;
        CanvasGroup canvasGroup = gameObject.GetComponentInParent<CanvasGroup>();

        if(!isFading)
        {
            if (canvasGroup == null || (canvasGroup.alpha >= 1 && canvasGroup.interactable == true))
            {
                MasterAudio.PlaySound("button_select");
            }
        }
    }

    private static bool _forceFocusMode = false;
    public static bool forceFocusMode { get { return _forceFocusMode; } set { _forceFocusMode = value; } }

    /// <summary>
    /// True only in focus mode and when the earlier object still exists and is active in the
    /// hierarchy.
    /// </summary>
    public static bool ShouldRestoreSelection(GameObject prevousSelectedObject)
    {
        bool shouldRestoreSelection = useFocusModeNavigation && prevousSelectedObject != null &&
          prevousSelectedObject.activeInHierarchy;
        return shouldRestoreSelection;
    }

    /// <summary>
    /// With excludeSiriRemotes on tvOS, only joysticks whose lowercased name lacks "remote" count;
    /// for example, names [remote, pad] give 1, so the result is true. Elsewhere any reported
    /// joystick name counts.
    /// </summary>
    public static bool HasGameControllers(bool excludeSiriRemotes = false)
    {
        var joystickNames = Input.GetJoystickNames();
        if (excludeSiriRemotes && Application.platform == RuntimePlatform.tvOS)
        {
            int controllerCount = 0;
            foreach (string name in joystickNames)
            {
                if (!name.ToLower().Contains("remote"))
                {
                    controllerCount++;
                }
            }
            return controllerCount > 0;
        }
        else
        {
            return joystickNames.Length > 0;
        }
    }

    /// <summary>
    /// Copies the normal, highlighted, pressed and disabled colors and the multiplier from b, but
    /// makes the selected color fully transparent.
    /// </summary>
    public static ColorBlock ClearSelectedColor(ColorBlock b)
    {
        return new ColorBlock()
        {
            normalColor = b.normalColor,
            highlightedColor = b.highlightedColor,
            pressedColor = b.pressedColor,
            selectedColor = new Color(0, 0, 0, 0),
            disabledColor = b.disabledColor,
            colorMultiplier = b.colorMultiplier
        };
    }

    public static void HeartbeatDisable(Image img)
    {
        if (img == null)
        {
            return;
        }

        var c = img.color;
        img.color = new Color(c.r, c.g, c.b, 0);
    }
    /// <summary>
    /// Forces the image fully opaque, then tweens alpha to 0.6 over 0.4 seconds and back, looping
    /// forever (loops -1, yoyo), so one cycle lasts 0.8 seconds. The independent update keeps it
    /// running when Time.timeScale is 0. A null image gives null.
    /// </summary>
    public static TweenerCore<Color, Color, ColorOptions> HeartbeatImage(Image img)
    {
        if (img == null)
        {
            return null;
        }

        img.color = new Color(img.color.r, img.color.g, img.color.b, 1);

        return DOTween.ToAlpha(() => img.color, x => img.color = x, 0.6f, 0.4f)
              .SetLoops(-1, LoopType.Yoyo)
              .SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
    }

    /// <summary>
    /// Pulses only selectables that use a color tint and have a target graphic, through the Image
    /// on that graphic; otherwise, or with no Image, it returns null.
    /// </summary>
    public static TweenerCore<Color, Color, ColorOptions> HeartbeatSelectable(Selectable sel)
    {
        if (sel.transition != Selectable.Transition.ColorTint || sel.targetGraphic == null)
        {
            return null;
        }

        Image img = sel.targetGraphic.GetComponent<Image>();
        return HeartbeatImage(img);
    }

    public static TweenerCore<Color, Color, ColorOptions> HeartbeatSpriteRenderer(SpriteRenderer s)
    {

        if (s == null)
        {
            return null;
        }

        s.color = new Color(s.color.r, s.color.g, s.color.b, 1);

        return DOTween.ToAlpha(() => s.color, x => s.color = x, 0.6f, 0.4f)
              .SetLoops(-1, LoopType.Yoyo)
              .SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
    }
}
