/*
 * Opens dialogs by loading prefabs from the "scenario" asset bundle and instantiating them. The
 * reconciliation and restart dialogs are created only when none is found in the scene, and they
 * survive scene loads. The controller settings dialog reuses an existing instance and is shown
 * again with the new context on every call.
 */
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Metagame;
using UnityEngine;

namespace Elrizo.Legends.View {
    public static class MessageDialogFactory {

        /// <summary>
        /// l and r set the local and remote metadata only when they are given, so a null argument
        /// keeps the prefab's own value.
        /// </summary>
        public static void ShowReconciliationDialog(int slotIdx, SaveGameMetadata l = null, SaveGameMetadata r = null) {
            if (UnityEngine.Object.FindObjectOfType<UIReconciliationDialog>() == null) {
                var dialogGo = Object.Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "ReconciliationDialog"));
                var dialog = dialogGo.GetComponent<UIReconciliationDialog>();
                dialog.slotIdx = slotIdx;
                if(l != null) {
                    dialog.localSaveGameMetadata = l;
                }
                if(r != null) {
                    dialog.remoteSaveGameMetadata = r;
                }
                // The dialog survives scene changes. Because FindObjectOfType only sees active
                // objects, the check above blocks a second dialog only while this one is active.
                Object.DontDestroyOnLoad(dialogGo);
            }
        }

        public static void ShowRestartDialog(int slotIdx, string reasonKey) {
            var uiSlotsScreen = UnityEngine.Object.FindObjectOfType<UISlotsScreen>();
            // No dialog is shown while a slots screen exists with sync not force-disabled. It is
            // shown when there is no slots screen or when forceDisableSyncSlots is true.
            if (uiSlotsScreen != null && !uiSlotsScreen.forceDisableSyncSlots) {
                return;
            }
            if (UnityEngine.Object.FindObjectOfType<UIRestartGameDialog>() == null) {
                var dialogGo = Object.Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "RestartGameDialog"));
                var dialog = dialogGo.GetComponent<UIRestartGameDialog>();
                dialog.reasonKey = reasonKey;
                dialog.slotIdx = slotIdx;
                Object.DontDestroyOnLoad(dialogGo);
            }
        }

        /// <summary>
        /// An existing dialog is reused, and a new one is not marked DontDestroyOnLoad. context is
        /// set before ShowGameControllerSettingsDialog runs so the dialog sees the new value.
        /// </summary>
        public static UIGameControllerSettingsDialog ShowGameControllerSettingsDialog(string context) {
            var dialog = UnityEngine.Object.FindObjectOfType<UIGameControllerSettingsDialog>();
            if (dialog == null) {
                var dialogGo = Object.Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "GameControllerSettingsDialog"));
                dialog = dialogGo.GetComponent<UIGameControllerSettingsDialog>();
            }
            dialog.context = context;
            dialog.ShowGameControllerSettingsDialog();
            return dialog;
        }
    }

}
