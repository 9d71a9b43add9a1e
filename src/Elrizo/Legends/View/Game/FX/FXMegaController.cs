/*
 * Runs an effect group on the same GameObject for its whole life. StartFX configures the group
 * with an attach point container and sends the "start" event, and StopFX sends "stop". After
 * starting, Update destroys the whole object on the first frame where no spawned effect remains.
 * With autoStart, Start does this using the first container found among its children.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXMegaController : MonoBehaviour
    {
        private FXMegaComponent fxMega;
        private bool started;

        public bool autoStart;

        private void Awake()
        {
            this.fxMega = GetComponent<FXMegaComponent>();
        }

        private void Start()
        {
            if (autoStart)
            {
                var acp = GetComponentInChildren<AttachPointContainer>();
            
                StartFX (acp);
            }
            
        }

        public void Update()
        {
            if (!started)
            {
                return;
            }
            
            // If "start" spawned nothing, the object is destroyed on the next Update.
            if (!fxMega.HasFXRunning())
            {
                Destroy (gameObject);
            }
        }

        public void StartFX(AttachPointContainer attachPointContainer)
        {
            started = true;
            fxMega.attachPointContainer = attachPointContainer;
            fxMega.Configure ();
            // The actions in the prefab must use "start" and "stop" as their event ids for these
            // calls to do anything.
            fxMega.HandleEvent ("start");
        }

        public void StopFX()
        {
            fxMega.HandleEvent ("stop");
        }

        [ContextMenu("StopFXMenu")]
        public void MenuStopFX()
        {
            StopFX ();
        }

        [ContextMenu("StartFXMenu")]
        public void MenuStartFX()
        {
            Elrizo.Legends.Utils.Util.DebugSphere(Vector3.zero, 1f, Color.black);
            var attachPointContainer = this.GetComponentInChildren<AttachPointContainer>();
            StartFX (attachPointContainer);
        }
    }
}
