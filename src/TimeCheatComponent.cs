using UnityEngine;

/// <summary>
/// The fight HUD's fast-forward control, which the debug options show or hide.
/// </summary>
public class TimeCheatComponent : MonoBehaviour
{
    public GameObject fastForwardButton;

    public void ShowHideFastForward(bool show)
    {
        fastForwardButton.SetActive(show);
    }
}
