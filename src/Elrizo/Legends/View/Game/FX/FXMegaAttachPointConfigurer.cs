/*
 * On Awake, gives the referenced effect group the first attach point container found on this
 * object or its children, then configures it.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class FXMegaAttachPointConfigurer : MonoBehaviour
    {
        public FXMegaComponent fxMega;

        private AttachPointContainer container;

        public void Awake()
        {
            fxMega.attachPointContainer = GetComponentInChildren<AttachPointContainer> ();
            fxMega.Configure ();
        }
    }
}
