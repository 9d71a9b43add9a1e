using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    /**
    * This is done this way because u can't do [SerializeField] IActionable field; even a Component will match IComponent and be deserialized, but not an IActionable.
    */
    public class ProxyIActionable : Actionable
    {
        /// <summary>
        /// Must hold a component that implements IActionable, otherwise the casts below throw
        /// InvalidCastException.
        /// </summary>
        public MonoBehaviour target;

        // IActionable

        public override void Execute()
        {
            ((IActionable)this.target).Execute();
        }

        public override void ExecuteInstant()
        {
            ((IActionable)this.target).ExecuteInstant();
        }
    }
}
