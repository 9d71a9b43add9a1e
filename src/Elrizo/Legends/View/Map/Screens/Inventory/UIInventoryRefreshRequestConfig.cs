/*
 * Asset holding the delays in seconds and optional effect prefabs that the inventory refresh
 * coroutine uses; a null prefab skips that effect but its delay still applies.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Inventory
{
    [CreateAssetMenu(fileName = "InventoryRefreshRequestConfig", menuName = "Elrizo/Legends/InventoryRefreshRequestConfig")]
    public class UIInventoryRefreshRequestConfig : ScriptableObject
    {
        public float deleteBeforeMoveDelay;
        public float deleteAfterMoveDelay;
        public float changeDelay;
        public float addDelay;
        public GameObject AddFX;
        public GameObject RemoveFX;
        public GameObject ChangeUpFX;
        public GameObject ChangeDownFX;
    }
}
