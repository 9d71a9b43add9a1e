/*
 * Shows a speech balloon and pins it to a point in the world. Show picks a style from the balloon
 * assets whose key appears in the speaker's cinematic tags, pops the balloon in with a scale
 * tween, plays the style's sound, wraps and sets the text, and stores the DialogViewConfig to
 * follow. For dialog lines it also centres the cinematic camera on that point, while comments only
 * take the style's font colour. LateUpdate then moves the balloon to the point's screen position
 * every frame until Hide clears the tracking.
 */
using DG.Tweening;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogBalloonComponent : MonoBehaviour {
        public DialogViewConfig tracking;
        public TextMeshProUGUI text;
        public Vector3 offset;
        /// <summary>
        /// Holds the speaker's root offset with x forced to zero, taken once after each Show.
        /// </summary>
        Vector3 offsetFromRoot;
        /// <summary>
        /// Show resets this flag so the offset is re-read for the new speaker on the next read.
        /// </summary>
        public bool initialized;
        public List<DialogBaloonAsset> baloonsAsset;

        private Camera mainCamera;
        public Image baloonImage;
        public Image baloonPoiner;
        private void Awake()
        {
            mainCamera = Camera.main;
        }

        /// <summary>
        /// Wraps text to four words per line, but only when it has no newline and more than four
        /// space-separated parts. For example, "a b c d e f" becomes "a b c d\ne f". Consecutive
        /// spaces yield empty parts, and those count as words.
        /// </summary>
        private string AddReturnCharacter(string text)
        {
            var words = text.Split(' ');
            if(!text.Contains("\n") && words.Length > 4)
            {
                var newString = "";
                for (int i = 0; i < words.Length; i++)
                {
                    newString = newString + words[i] + (i == words.Length - 1 ? "" : ((i + 1) % 4 == 0 ? "\n" : " "));
                }
                text = newString;
            }
            return text;
        }

        public void Show(DialogViewConfig tracking, string text, bool isComment = false, Model.Game.Units.Unit whoIsTalking = null)
        {
            // This is the default font colour, kept unless a style matches.
            Color fontColor = new Color(61f/255,50f/255,43f/255, 1f);
            string soundName = null;
            // Every asset is checked, so when several keys match, the last matching asset sets the
            // sprites, colour and sound.
            baloonsAsset.ForEach(asset =>
            {
                if (whoIsTalking != null && whoIsTalking.unitDefinition.cinematicTags.Contains(asset.dialogBaloonConfig.key))
                {
                    baloonImage.sprite = asset.dialogBaloonConfig.baloonImage;
                    if (asset.dialogBaloonConfig.baloonPin != null)
                        baloonPoiner.sprite = asset.dialogBaloonConfig.baloonPin;
                    else
                        baloonPoiner.enabled = false;
                    fontColor = asset.dialogBaloonConfig.fontColor;
                    soundName = asset.dialogBaloonConfig.soundName;
                }
            });

            var ballonSecuence = DOTween.Sequence();

            RectTransform rt = transform.GetComponent<RectTransform>();
            var normalScale = rt.localScale;
            // The balloon starts at 1/1.3 of its scale and tweens back to full size over 0.17 s,
            // giving a pop-in.
            rt.localScale = rt.localScale / 1.3f ;

            gameObject.SetActive(true);
            gameObject.GetComponent<Canvas>().enabled = true;
            rt.DOScale(normalScale, 0.17f);
            if (soundName != null)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(soundName);
            }

            initialized = false;


            this.tracking = tracking;
            LocalizationComponent.SetFinalText(this.text, AddReturnCharacter(text));
            // Without a speaker's attach point the line is shown where the balloon stands.
            if (tracking == null)
                return;
            var rootPosition = (Vector3) tracking.DialogRootPosition;
            // Because initialized was just reset above, this branch always runs inside Show.
            if (!initialized)
            {
                offsetFromRoot = tracking.DialogRootOffset;
                // Zeroing x keeps the balloon centred horizontally over the root, so only the
                // vertical part of the attach offset is used.
                offsetFromRoot.x = 0;
                initialized = true;
            }
            var pointCenterBewteenCharacters = rootPosition + offset + offsetFromRoot;
            if (isComment)
            {
                this.text.color = fontColor;
            }
            else
            {
                if (CameraBase.Instance != null && CameraBase.Instance.cinematicCamera != null)
                {
                    var cinematicCamera = CameraBase.Instance.cinematicCamera;
                    var listOfPoints = new List<Vector3> { (Vector3)pointCenterBewteenCharacters };
                    // Centres the cinematic camera on the balloon's point over 1.5 s, inside the
                    // given camera window.
                    cinematicCamera.CenterCameraOnPointsDefiningTween(listOfPoints, 1.5f, new CameraWindow(.2f, .6f, .8f, .8f));
                }
            }
        }

        /// <summary>
        /// Only stops following the speaker; the balloon stays active and visible where it was.
        /// </summary>
        public void Hide()
        {
            tracking = null;
        }

        void LateUpdate()
        {
            if (tracking == null)
            {
                return;
            }
            var rootPosition = (Vector3) tracking.DialogRootPosition;
            if (!initialized)
            {
                offsetFromRoot = tracking.DialogRootOffset;
                offsetFromRoot.x = 0;
                initialized = true;
            }
            var pointCenterBewteenCharacters = rootPosition + offset + offsetFromRoot;
            // Uses the camera cached in Awake to turn the world point into screen pixels for the
            // balloon's position.
            transform.position = RectTransformUtility.WorldToScreenPoint(mainCamera, pointCenterBewteenCharacters);
        }
    }
}
