/*
 * Writes the given text into the assigned TextMeshPro description field.
 */
using TMPro;
using UnityEngine;

public class QuestDescriptionComponent : MonoBehaviour
{
    public TextMeshProUGUI description;

    public void SetQuestDescription(string text)
    {
        description.SetText(text);
    }
}
