using Lean.Touch;
using Elrizo.Legends.Utils;
using UnityEngine;

public class HUDOnOffTouch : MonoBehaviour
{

    //  |===============================|
    //  |       - PUBLIC FIELDS -       |
    //  |===============================|

    public static bool visibleState = true;

    public static GameObject screenHUD;
    public static GameObject fastForward;
    public static GameObject cheats;

    //  |===============================|
    //  |       - UNITY METHODS -       |
    //  |===============================|

    void Start()
    {
    }

    public void OnEnable()
    {
        LeanTouch.OnFingerDown += OnFingerDown;
    }

    public void OnDisable()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;
    }

    //  |===============================|
    //  |      - PRIVATE METHODS -      |
    //  |===============================|

    private void OnMultiTap(int fingers)
    {
        // The HUD objects are looked up by name only when hiding; showing reuses those static
        // references, so hiding has to come first.
        if (fingers >= 1 && visibleState) // this statement means that if the user taps with 1 finger or more, and the screen is visible, execute below code
        {
            MonoSingleton<PowerBarsVisibility>.Instance.HideAllButtons();
            visibleState = false;
            screenHUD = GameObject.Find("ScreenHUD");
            screenHUD.SetActive(false);
            fastForward = GameObject.Find("CanvasHUDBars/Fastforward");
            fastForward.SetActive(false);
            cheats = GameObject.Find("CanvasHUDBars/Cheats");
            cheats.SetActive(false);
        }
        else if (fingers >= 1 && !visibleState) // if the screen is not visible then execute below code
        {
            MonoSingleton<PowerBarsVisibility>.Instance.ShowAllButtons();
            visibleState = true;
            screenHUD.SetActive(true);
            fastForward.SetActive(true);
            cheats.SetActive(true);
        }
    }

    /// <summary>
    /// Empty handler, so OnMultiTap is never reached from the touch subscription.
    /// </summary>
    private void OnFingerDown(LeanFinger finger)
    {
    }
}
