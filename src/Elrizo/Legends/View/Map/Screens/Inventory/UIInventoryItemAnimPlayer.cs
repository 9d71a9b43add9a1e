/*
 * Lets a GameObject carry an animation name that is played on an inventory slot through
 * PlayItemAnim; ExecuteIfPossible does nothing when the object lacks this component.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Inventory
{
    public class UIInventoryItemAnimPlayer : MonoBehaviour
    {
        public string animName;

        public void Execute(UIInventoryItem item)
        {
            item.PlayItemAnim(animName);
        }

        public static void ExecuteIfPossible(GameObject go, UIInventoryItem item)
        {
            UIInventoryItemAnimPlayer animPlayer = go.GetComponent<UIInventoryItemAnimPlayer>();
            if (animPlayer != null)
            {
                animPlayer.Execute(item);
            }
        }
    }
}
