    /*
     * Pairs a TMP_FontAsset with a material preset, serializable for Unity.
     */
    using System;
    using TMPro;
    using UnityEngine;

    [Serializable]
    public struct
        LocalizationFontConfig
    {
        public TMP_FontAsset font;
        public Material fontMaterialPreset;
    }
