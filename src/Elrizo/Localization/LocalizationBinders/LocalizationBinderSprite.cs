/*
 * Loads the sprite for imagePrefix in the manager's current language once at Start and hands it to
 * the listeners on assignEvent; later language changes are not applied.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Localization.LocalizationBinders
{
    public class LocalizationBinderSprite : MonoBehaviour
    {
        public String imagePrefix;
        public UnityEvent<Sprite> assignEvent;

        public void Start()
        {
            Sprite localizedSprite = DataHelper.LoadLocalizedGenericSprite(imagePrefix, LocalizationManager.instance.currLanguageCode);
            assignEvent.Invoke(localizedSprite);
        }
    }
}
