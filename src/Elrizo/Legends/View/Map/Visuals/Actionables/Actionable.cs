/*
 * MonoBehaviour base for actions a visual state runs, either animated or instant.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public abstract class Actionable : MonoBehaviour, IActionable
    {
        public abstract void Execute();
        public abstract void ExecuteInstant();
    }
}
