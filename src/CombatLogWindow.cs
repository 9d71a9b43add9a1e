using TMPro;
using UnityEngine;

public class CombatLogWindow : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void Close()
    {
        // Destroys the whole window object, not just this component.
        Destroy(this.gameObject);
    }

}
