/*
 * Holds the button, title and description shared by arena entry slots. UIArenaSlots uses it
 * directly for quick play, and UIArenaSlotDaily extends it.
 */
using Elrizo.Legends.Builds;
using Elrizo.Legends.Services.Analytics;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaSlotBase : MonoBehaviour
    {
        public Button mainButton;
        public TextMeshProUGUI description;
        public TextMeshProUGUI title;
    }
}
