/*
 * Editor context-menu action that sets LocalizationManager.instance to null, then reads it again.
 */
using Elrizo.Localization;
using UnityEngine;

public class LocalizationManagerTestComponent : MonoBehaviour {
    [ContextMenu("Test")]
    public void Test() {
        LocalizationManager.instance = null;
        var manager = LocalizationManager.instance;
    }
}
