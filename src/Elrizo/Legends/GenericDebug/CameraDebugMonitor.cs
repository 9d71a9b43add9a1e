/*
 * Each frame, pushes four camera flags into the generic debug monitor by name. Each Image field is
 * passed by ref, so RefreshMonitor can assign it. The draggable monitor receives the negation of
 * draggingAllowed, so it is set while dragging is blocked.
 */
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.GenericDebug
{
    public class CameraDebugMonitor : MonoBehaviour
    {
        Image draggableEnabledMonitor;
        Image gameplayAdjustMonitor;
        Image gameplayTakenOverMonitor;
        
        Image cinematicAdjustMonitor;
        
        void Update( )
        {
            var cameraBase = MonoSingleton<CameraBase>.Instance;
            GenericDebugMonitor.Monitor.RefreshMonitor(
                ref draggableEnabledMonitor, "DraggableMonitor",
                !cameraBase.draggingAllowed );
            GenericDebugMonitor.Monitor.RefreshMonitor(
                ref gameplayAdjustMonitor, "GameplayAdjust",
                cameraBase.gameplayCamera.CameraAdjust);
            GenericDebugMonitor.Monitor.RefreshMonitor(
                ref gameplayTakenOverMonitor, "TakenOver",
                cameraBase.gameplayCamera.TakenOver);
            GenericDebugMonitor.Monitor.RefreshMonitor(
                ref cinematicAdjustMonitor, "CinematicAdjust",
                cameraBase.cinematicCamera.CameraAdjust);
        }
    }
}
