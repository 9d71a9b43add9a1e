/*
 * Lets the user set a challenge's result by hand. Show destroys the previous buttons and creates
 * one button per possible result. Each button's click writes its value into the challenge and
 * highlights it. HighlightButton resets every button to white with a yellow hover, then paints the
 * given one red, so the current choice is the only red button.
 */
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogChallengeCheatViewComponent : MonoBehaviour
    {
        public Button buttonPrefab;
        public List<Button> buttons = new List<Button>();
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(Challenge challenge)
        {
            gameObject.SetActive(true);

            foreach (var button in buttons)
            {
                Destroy(button.gameObject);
            }

            buttons.Clear();

            // Both the button labels and the values written back come from this list.
            List<string> possibleResults = challenge.PossibleResults;
            Button buttonCorrectResult = null;

            foreach (var possibleResult in possibleResults)
            {
                Button button = Instantiate(buttonPrefab, transform);
                button.GetComponentInChildren<Text>().text = possibleResult;
                this.buttons.Add(button);

                // This is a plain string comparison, so if two results are equal, the later button
                // is marked.
                if (possibleResult == challenge.Result)
                {
                    buttonCorrectResult = button;
                }

                // foreach variables are fresh on each iteration, so every listener keeps its own
                // result string and button.
                button.onClick.AddListener(delegate
                {
                    challenge.Result = possibleResult;
                    HighlightButton(button);
                });
                button.gameObject.SetActive(true);
            }

            // Marks the button whose value matches the challenge's current Result.
            HighlightButton(buttonCorrectResult);
        }

        public void HighlightButton(Button button)
        {
            buttons.ForEach(button1 =>
            {
                var colors = button1.colors;
                colors.normalColor = Color.white;
                colors.highlightedColor = Color.yellow;
                button1.colors = colors;
            });

            var buttonColor = button.colors;
            buttonColor.normalColor = Color.red;
            buttonColor.highlightedColor = Color.red;
            button.colors = buttonColor;
        }
    }
}
