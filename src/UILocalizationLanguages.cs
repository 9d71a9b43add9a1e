/*
 * Fills a container with one cloned button per language that the localization manager lists as
 * available. Each button's text is forced to its own language. Clicking a button asks for
 * confirmation, and only a yes passes the language code as a string to the caller's callback. Init
 * must run before SelectDefaultButton, because the button list and availableLanguages are matched
 * by position. SelectDefaultButton focuses the button for the current language and then switches
 * on its status images, each step one frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Elrizo.Localization;
using System.Collections;
using UnityEngine.EventSystems;
using Elrizo.Legends.Utils;

public class UILocalizationLanguages : MonoBehaviour {

    public Button langButtonTemplate;
    public Button cancelButton;
    public Transform container;
    private Action onCloseWindow;
    private List<Button> localizationLanguages = new List<Button>();
    
    /// <summary>
    /// Stays "EN" until Init replaces it with the current language code's string form. It is
    /// compared against each LanguageCode.ToString() when choosing the default button.
    /// </summary>
    private string selectedLanguage = "EN";

    public void CheatInit() {
        Init(null, null);
    }

    public void Init(Action<string> onClickLangButton, Action onCloseWindow) {
        this.onCloseWindow = onCloseWindow;

        List<LocalizationManager.LanguageCode> langCodes = LocalizationManager.instance.availableLanguages;
        LocalizationManager.LanguageCode currLangCode = LocalizationManager.instance.currLanguageCode;
        this.selectedLanguage = currLangCode.ToString();
        foreach (var lang in langCodes) {
            Button newButton = Instantiate(this.langButtonTemplate, this.container);

            LocalizationComponent localizationComponent = newButton.GetComponentInChildren<LocalizationComponent>();
            localizationComponent.forcedLanguage = lang;
            localizationComponent.SetLocalizableText(LocalizationHelper.LanguageName(lang));
            localizationComponent.RefreshStyle();

            // Each iteration's lang is captured, so every button reports its own language. Dialog
            // choice 0 is the yes text, the only choice that forwards the code.
            newButton.onClick.AddListener(() => {
                string confirmChange = LocalizationManager.instance.LocalizeString("CHANGE_LANGUAGE_CONFIRM");
                string yesText = LocalizationManager.instance.LocalizeString("BUTTON_YES");
                string noText = LocalizationManager.instance.LocalizeString("BUTTON_NO");
                UISimpleModalDialog.Instance.ShowSimpleModalDialog(confirmChange,
                    new string[] { yesText, noText }, delegate (int i) {
                        if (i == 0)
                            onClickLangButton(lang.ToString());
                }, new bool[] { false, false }, 1);
            });
            this.localizationLanguages.Add(newButton);
        }

        // The template is hidden only after all clones exist, so the clones stay active while the
        // template does not show as an extra button.
        this.langButtonTemplate.gameObject.SetActive(false);
    }

    public void SelectDefaultButton() {
        if (this.localizationLanguages.Count > 0) {
            var avalableLangauges = LocalizationManager.instance.availableLanguages;
            // we need to select the default button. 
            int selectedButtonIndex = 0;
            // Finds the position of the selected language. For example, with available [EN, FR,
            // DE] and "FR" selected, the index is 1. With no match the index reaches Count and
            // falls back to 0.
            foreach (var lang in avalableLangauges) {
                if (lang.ToString() == this.selectedLanguage)
                    break;
                selectedButtonIndex++;
            }
            if (selectedButtonIndex >= avalableLangauges.Count)
                selectedButtonIndex = 0;

            StartCoroutine(SetOnButtonStatusImages(selectedButtonIndex));
        }
    }

    /// <summary>
    /// Selection and the status-image update are each deferred to the end of a frame, one after the
    /// other.
    /// </summary>
    IEnumerator SetOnButtonStatusImages(int indexSelected) {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(this.localizationLanguages[indexSelected].gameObject);
        yield return new WaitForEndOfFrame();
        this.localizationLanguages[indexSelected].GetComponent<UIToggleButtonStatusImages>().SetButtonImages(true);
    }
}
