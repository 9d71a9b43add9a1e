using UnityEngine;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Adventure;

/// <summary>
/// Start runs once when the object is enabled and does no work here.
/// </summary>
public class CasualLootPicking : MonoBehaviour
{
    ClickInteractiveComponent intComp;
    // Use this for initialization
    void Start()
    {

    }
}
