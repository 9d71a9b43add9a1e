/*
 * Shows the keyboard key label for a named button, only on desktop or console devices. Otherwise
 * the object is hidden. It is also hidden when the name has no mapping, so "EndTurn" shows "e"
 * while "Skill6" hides the hint.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Hotkey : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI text;

    [SerializeField]
    string button;

    /// <summary>
    /// Shared by every Hotkey instance and built once on first use.
    /// </summary>
    static Dictionary<string, string> buttonsKeyMappings;

    private void Start()
    {
        SetButton(button);
    }

    public void SetButton(string buttonName)
    {
        // The name is stored even when the hint ends up hidden, so a later call can be judged
        // again.
        button = buttonName;
        bool b = SystemInfo.deviceType == DeviceType.Desktop || SystemInfo.deviceType == DeviceType.Console;
        if (b)
        {
            InitMappings();
            if (buttonsKeyMappings.ContainsKey(button))
            {
                text.text = buttonsKeyMappings[button];
            }
            else
            {
                b = false;
            }
        }
        // Deactivating here also hides the object when SetButton is called from outside Start.
        gameObject.SetActive(b);
    }

    private void InitMappings()
    {
        if (buttonsKeyMappings == null)
        {
            buttonsKeyMappings = new Dictionary<string, string>();
            buttonsKeyMappings.Add("Skill1", "1");
            buttonsKeyMappings.Add("Skill2", "2");
            buttonsKeyMappings.Add("Skill3", "3");
            buttonsKeyMappings.Add("Skill4", "4");
            buttonsKeyMappings.Add("Skill5", "5");
            buttonsKeyMappings.Add("EndTurn", "e");
            buttonsKeyMappings.Add("MoreInfo", "q");
        }
    }
}
