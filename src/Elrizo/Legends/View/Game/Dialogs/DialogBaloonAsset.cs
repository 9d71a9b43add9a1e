/*
 * Defines a balloon style: a key matched against a speaker's cinematic tags, the balloon and
 * pointer sprites, the font colour and an optional sound name.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{
    [Serializable]
    public class DialogBaloonConfig
    {
        public string key;
        public Sprite baloonImage;
        /// <summary>
        /// When this is null, the pointer image is disabled.
        /// </summary>
        public Sprite baloonPin;
        public Color fontColor;
        public string soundName;
    }

    [CreateAssetMenu(
        fileName = "DialogBaloonAsset",
        menuName = "Elrizo/Legends/DialogBaloonAsset"
    )]
    public class DialogBaloonAsset : ScriptableObject
    {
        public DialogBaloonConfig dialogBaloonConfig = new DialogBaloonConfig();
    }
}
