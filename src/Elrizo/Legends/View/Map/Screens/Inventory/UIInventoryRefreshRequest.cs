/*
 * Carries one inventory refresh; a null config makes Refresh substitute the panel default.
 */
namespace Elrizo.Legends.View.Map.Screens.Inventory
{
    public class UIInventoryRefreshRequest
    {
        public UIInventoryRefreshRequestConfig config;
    }
}
