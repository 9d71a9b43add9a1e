/*
 * Runs a one-shot map tutorial overlay that is instantiated from an asset-bundle prefab, shows one
 * cover step over a target RectTransform through a mask, and destroys itself when dismissed. Awake
 * picks the input style and hides every step. A Show method picks the step for that style and
 * calls ShowStep, which parents mask and step under the target until ResetParenting returns them
 * to root. Update watches input and navigation state to advance from the pointer step to the zoom
 * step or to call Hide, whose fade-out ends in Hidden. activeContent, the step now shown or null,
 * is the state they all share.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using DG.Tweening;
using System;
using Elrizo.Legends.View.Hud;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Map;

namespace Elrizo.Legends.Tutorial
{
    public class TutorialGuidedMap : MonoSingleton<TutorialGuidedMap>
    {
        private Camera worldCamera;

        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Canvas canvas;
        private XPBar orbsBarButton;

        [SerializeField]
        private RectTransform root;
        [SerializeField]
        private RectTransform mask;
        [SerializeField]
        private TutorialGuidedCoverStep orbsBarStep;
        [SerializeField]
        private TutorialGuidedCoverStep orbsBarTVOSStep;
        [SerializeField]
        private TutorialGuidedCoverStep orbsBarMOUSEStep;
        [SerializeField]
        private TutorialGuidedCoverStep pointerModeTVOSStep;
        [SerializeField]
        private TutorialGuidedCoverStep zoomModeTVOSStep;
        [SerializeField]
        private TutorialGuidedCoverStep orbsBarMACOSStep;
        [SerializeField]
        private TutorialGuidedCoverStep pointerModeMACOSStep;
        [SerializeField]
        private TutorialGuidedCoverStep zoomModeMACOSStep;

        /// <summary>
        /// ShowStep requires this to be set before it is called, and Update branches on which step
        /// it holds.
        /// </summary>
        private TutorialGuidedCoverStep activeContent;

        private Action queuedUnitTargettingChangedAction;

        private bool confirmingEndTurn;

        private UIMapNavController navController;
        private UIMapNavCamera navCamera;

        private float stepShowTime;

        /// <summary>
        /// Canvas units that one world unit should span at scale 1; InitScale divides the measured
        /// span by it.
        /// </summary>
        private float sizeReference = 125f;

        private TutorialStyle currentStyle;


        enum TutorialStyle
        {
            TOUCH,
            MOUSE,
            TVOS,
            GAMEPAD
        }

        /// <summary>
        /// Sets currentStyle and the cameras the Show methods rely on. It switches off every cover
        /// step, inactive ones included, and each optional part, so only what ShowStep enables
        /// becomes visible.
        /// </summary>
        protected override void OnAwake()
        {
            currentStyle = GetTutorialStyle();

            // Both cameras are found by object name, so renaming Map/Camera or UICamera in the
            // scene breaks these lookups.
            worldCamera = GameObject.Find("Map/Camera").GetComponent<Camera>();
            canvas.worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();

            orbsBarButton = FindObjectOfType<XPBar>();

            var covers = GetComponentsInChildren<TutorialGuidedCoverStep>(true);
            foreach (TutorialGuidedCoverStep cover in covers)
            {
                cover.gameObject.SetActive(false);
                if (cover.hand != null)
                {
                    cover.hand.SetActive(false);
                }
                if (cover.messageContainer != null)
                    cover.messageContainer.SetActive(false);
                if (cover.extra != null)
                    cover.extra.SetActive(false);
                if (cover.handConfirm != null)
                {
                    cover.handConfirm.SetActive(false);
                }
                if (cover.messageConfirmContainer != null)
                    cover.messageConfirmContainer.SetActive(false);
                if (cover.extraConfirm != null)
                    cover.extraConfirm.SetActive(false);
            }
        }

        /// <summary>
        /// Only GAMEPAD or MOUSE comes out of this check, chosen by whether game controllers are
        /// detected; with MOUSE the pointer and zoom Show methods return without showing anything.
        /// </summary>
        private TutorialStyle GetTutorialStyle()
        {
            if (AppleTVFocusModeUtils.HasGameControllers(true))
                return TutorialStyle.GAMEPAD;
            else
                return TutorialStyle.MOUSE;
        }

        private void Start()
        {
            navController = FindObjectOfType<UIMapNavController>();
            navCamera = FindObjectOfType<UIMapNavCamera>();
        }

        private void Update()
        {
            // Cancel counts only after 1 s and any key only after 2 s of unscaled time since the
            // step appeared, so the input that opened a step cannot close it at once; a step shown
            // at 10.0 ignores keys until after 12.0.
            bool cancel = Time.unscaledTime - stepShowTime > 1f && Input.GetButtonDown("Cancel");
            bool anyKey = Time.unscaledTime - stepShowTime > 2f && Input.anyKeyDown;

            if (activeContent == pointerModeTVOSStep || activeContent == pointerModeMACOSStep)
            {
                // The pointer step ends when Cancel is pressed or the nav controller has entered
                // pointer mode, and the zoom step replaces it.
                if (cancel || (navController != null && navController.State == UIMapNavController.NavState.POINTER))
                {
                    activeContent.gameObject.SetActive(false);
                    ShowZoomMode();
                }
            }
            else if (activeContent == zoomModeTVOSStep || activeContent == zoomModeMACOSStep)
            {
                if (cancel || (navCamera != null && navCamera.ZoomActive))
                {
                    Hide();
                }
            }
            else if (activeContent == orbsBarStep || activeContent == orbsBarMOUSEStep || activeContent == orbsBarTVOSStep || activeContent == orbsBarMACOSStep)
            {
                if (anyKey)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Measures where a point one world unit right of the map camera lands in root's canvas
        /// space and scales root by that span over sizeReference; a span of 250 gives a scale of 2.
        /// Scale is reset and layout rebuilt first so the measurement is not taken against an
        /// earlier factor.
        /// </summary>
        private void InitScale()
        {
            root.localScale = Vector3.one;
            LayoutRebuilder.ForceRebuildLayoutImmediate(root);

            Vector3 pos = worldCamera.transform.position;
            var screenPosOrigin = Util.ConvertPositionFromWorldToCanvas(worldCamera, pos, root, canvas.worldCamera);
            var screenPosRight = Util.ConvertPositionFromWorldToCanvas(worldCamera, pos + Vector3.right, root, canvas.worldCamera);
            var posDiff = screenPosRight - screenPosOrigin;
            Debug.Log("Tutorial: " + posDiff.ToStringDetailed());

            var scaleFactor = posDiff.x / sizeReference;
            root.localScale = new Vector3(scaleFactor, scaleFactor, 1);

            LayoutRebuilder.ForceRebuildLayoutImmediate(root);
        }


        /// <summary>
        /// The step's messageContainer must exist, since it is used without a null check. Mask and
        /// step are parented under the target and zeroed so both sit on its pivot. stepShowTime is
        /// reset at the end to start Update's input delays.
        /// </summary>
        private void ShowStep(RectTransform rectTransform)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(root);
            canvas.enabled = true;
            mask.gameObject.SetActive(true);
            activeContent.gameObject.SetActive(true);


            Vector3 targetPos = rectTransform.position;

            mask.parent = rectTransform.transform;
            mask.localPosition = Vector3.zero;

            activeContent.rectTransform.parent = rectTransform.transform;
            activeContent.rectTransform.localPosition = Vector3.zero;

            activeContent.messageContainer.SetActive(true);

            if (activeContent.hand != null)
            {
                activeContent.hand.SetActive(true);
            }

            if (activeContent.extra != null)
            {
                activeContent.extra.SetActive(true);
                // Puts the extra at the negation of the step's anchored position; a step at (40,
                // -10) places it at (-40, 10).
                if (activeContent.extraPositionIsAbsolute)
                    activeContent.extra.GetComponent<RectTransform>().anchoredPosition = -1f * activeContent.rectTransform.anchoredPosition;
            }

            LocalizationComponent.SetLocalizableText(activeContent.text, activeContent.actionTextKey, false);

            LayoutRebuilder.ForceRebuildLayoutImmediate(root);
            stepShowTime = Time.unscaledTime;
        }

        /// <summary>
        /// SetParent with true keeps world positions, so mask and step stay where ShowStep put them
        /// but no longer follow the target.
        /// </summary>
        private void ResetParenting()
        {
            mask.SetParent(root, true);
            activeContent.rectTransform.SetParent(root, true);
        }

        /// <summary>
        /// Fades the group out over 0.2 s before Hidden destroys the object, so each tutorial run
        /// needs a fresh instance.
        /// </summary>
        public void Hide()
        {
			if (activeContent != null)
                canvasGroup.DOFade(0f, 0.2f).OnComplete(Hidden);
        }

        void Hidden()
        {
            // Update may call Hide on several frames; only the first fade-out to end hides.
            if (activeContent == null)
                return;
            canvas.enabled = false;
            activeContent.gameObject.SetActive(false);
            activeContent = null;
            mask.gameObject.SetActive(false);
            Destroy(gameObject);
        }

        public void ShowOrbsBar(RectTransform rectTransform)
        {
            switch (currentStyle)
            {
                case TutorialStyle.TOUCH:
                    activeContent = orbsBarStep;
                    break;
                case TutorialStyle.MOUSE:
                    activeContent = orbsBarMOUSEStep;
                    break;
                case TutorialStyle.TVOS:
                    activeContent = orbsBarTVOSStep; 
                    break;
                case TutorialStyle.GAMEPAD:
                    activeContent = orbsBarMACOSStep; 
                    break;
            }

            root.localScale = Vector3.one;

            // The Invoke below finds ResetParenting by its name string, so renaming that method
            // stops the delayed call from running.
            ShowStep(rectTransform);

            //reset parenting after a short delay to allow the mask to properly fadein
            Invoke("ResetParenting", 0.3f);

            //fadein
            canvasGroup.DOFade(1f, 0.2f).SetDelay(1.7f);
        }

        /// <summary>
        /// Only TVOS and GAMEPAD have a pointer step; other styles return before anything is shown.
        /// The step is centred on the map windows controller, then the mask is moved 2500 units
        /// left and both return to root at once.
        /// </summary>
        public void ShowPointerMode()
        {
            switch (currentStyle)
            {
                case TutorialStyle.TOUCH:
                case TutorialStyle.MOUSE:
                    return;
                case TutorialStyle.TVOS:
                    activeContent = pointerModeTVOSStep;
                    break;
                case TutorialStyle.GAMEPAD:
                    activeContent = pointerModeMACOSStep;
                    break;
            }

            RectTransform target = FindObjectOfType<UIMapWindowsVisualController>().GetComponent<RectTransform>();
            root.localScale = Vector3.one;

            ShowStep(target);

            mask.localPosition = new Vector2(-2500f, 0);
            ResetParenting();

            //fadein
            canvasGroup.DOFade(1f, 0.2f).SetDelay(1.7f);
        }

        /// <summary>
        /// Places the step like ShowPointerMode but starts no fade, leaving the group's alpha as it
        /// is; when reached from Update, the pointer step has already faded it in.
        /// </summary>
        public void ShowZoomMode()
        {
            switch (currentStyle)
            {
                case TutorialStyle.TOUCH:
                case TutorialStyle.MOUSE:
                    return;
                case TutorialStyle.TVOS:
                    activeContent = zoomModeTVOSStep;
                    break;
                case TutorialStyle.GAMEPAD:
                    activeContent = zoomModeMACOSStep;
                    break;
            }

            RectTransform target = FindObjectOfType<UIMapWindowsVisualController>().GetComponent<RectTransform>();
            root.localScale = Vector3.one;

            ShowStep(target);

            mask.localPosition = new Vector2(-2500f, 0);
            ResetParenting();
        }

        /// <summary>
        /// Only PointerMode and ZoomMode are recognised; any other name is logged as an error.
        /// </summary>
        public static void ShowTutorialByName(string name)
        {
            GameObject tutorialContainer = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "TutorialHighlightMap"));
            TutorialGuidedMap tutorial = tutorialContainer.GetComponent<TutorialGuidedMap>();

            if (name == "PointerMode")
            {
                tutorial.ShowPointerMode();
            }
            else if (name == "ZoomMode")
            {
                tutorial.ShowZoomMode();
            }
            else
            {
                Debug.LogError("Unknown map tutorial name " + name + ".");
            }
        }
    }
}
