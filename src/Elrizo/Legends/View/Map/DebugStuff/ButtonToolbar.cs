/*
 * Builds debug buttons at runtime: each AddButton call clones the button prefab under the content
 * transform, activates it, sets the first child Text to the label and makes clicks run the given
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.DebugStuff
{
    public class ButtonToolbar : MonoBehaviour
    {
        public Transform contentTransform;
        public GameObject buttonPrefab;
        
        public void AddButton(string text, Action action)
        {
            GameObject newButton = Instantiate(buttonPrefab, contentTransform);
            newButton.SetActive(true);
            Button button = newButton.GetComponentInChildren<Button>();
            newButton.GetComponentInChildren<Text>().text = text;
            button.onClick.AddListener(() =>
            {
                action.Invoke();
            });
        }
    }
}
