using System;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Metagame.Screens.Helpers
{
    /// <summary>
    /// Inspector-assignable event that passes a bool (the new state) to its listeners.
    /// </summary>
    [Serializable]
    public class UnityEventBool : UnityEvent<bool>
    {
    }
}
