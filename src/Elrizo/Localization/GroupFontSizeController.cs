/*
 * Consolidates font sizes across a listed group of localization components once per dirty mark.
 * RefreshLocalization sets a flag, and the next LateUpdate clears it and runs the consolidation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Localization {
  public class GroupFontSizeController: MonoBehaviour {

    public List<LocalizationComponent> localizationComponents = new List<LocalizationComponent>();

    bool needToUpdate = true;
    void Awake() {
      
    }

    public void RefreshLocalization() {
      needToUpdate = true;
    }
    
    void SetFontSize()
    {
      LocalizationComponent.ConsolidateFontSizes(localizationComponents);
    }
    
    void LateUpdate() {
      if (needToUpdate) {
        needToUpdate = false;
        SetFontSize();
      }
    }
  }
}
