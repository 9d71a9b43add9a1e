/*
 * Drives the visual states of one map node slot: which sprites, banners and buttons are active,
 * and the DOTween animations between them. The Show methods switch the slot between states by
 * toggling a shared set of objects and starting scale or banner animations. ShowReenterNode and
 * HideBanner change only their own object, so they are layered on top of a state. OnClick checks
 * inventory load and the input-block canvases before passing the node to the callback. Reveal sets
 * a flag sprite chosen by id.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.View.Map
{
    public class NodeSlotComponent : MonoBehaviour
    {
        /// <summary>
        /// Assigned from outside and read by Initialize and OnClick, so it must be set before
        /// either runs.
        /// </summary>
        [HideInInspector]
        public MapNodeDataComponent node;
        /// <summary>
        /// Receives node from OnClick once the inventory and input-block checks pass.
        /// </summary>
        public System.Action<MapNodeDataComponent> callback;

        /// <summary>
        /// State objects toggled by the Show methods and Hide; they are used without null checks,
        /// so each must be assigned.
        /// </summary>
        public GameObject normalSprite;
        public GameObject confirmSprite;
        public GameObject targetedSprite;
        public GameObject visitedSprite;
        public GameObject kindFlag;
        public GameObject arrowButton;
        public GameObject highlightButton;
        public GameObject bannerConfirmSprite;
        public GameObject bannerTargetedSprite;
        public GameObject bannerStarsSprite;
        public GameObject reenterButton;
        public GameObject selectableSprite;

        public Sprite reenterButtonImage;
        public Sprite reenterButtonImageHL;

        /// <summary>
        /// Sprite source searched by name in Reveal.
        /// </summary>
        public SpriteListAsset flagIcons;

        public void Initialize()
        {
            // For intermediate nodes, a TouchBehaviour on the same GameObject, if there is one, is
            // disabled; other nodes are left unchanged.
            if (node.isIntermediate)
            {
                TouchBehaviour touch = GetComponent<TouchBehaviour>();

                if (touch != null)
                {
                    touch.enabled = false;
                }
            }
        }

        public void OnClick()
        {
            IInventoryManager iMgr = MetagameManager.instance.InventoryManager;
            // Selection is refused while the inventory holds more than half its size, using
            // integer division: a size of 10 allows 5 items and blocks at 6, and a size of 9
            // blocks at 5.
            if (iMgr.Inventory.Count > iMgr.InventorySize / 2)
            {
                // Completing any running tween first makes repeated clicks punch from the settled
                // scale instead of stacking offsets.
                transform.DOKill(true);
                transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.3f, 10);

                // Show overencumbered state on hero portrait
                MapHeroBarPortraitComponent heroBarPortrait = GameObject.FindObjectOfType<MapHeroBarComponent>().GetLegendMapHeroBarPortrait();

                if (heroBarPortrait != null)
                {
                    heroBarPortrait.OnSelectedPortraitWhenOverencumbered();
                }

                // Shake the inventory content to show entering the node is blocked
                UIInventoryPanel invPanel = GameObject.FindObjectOfType<UIInventoryPanel>();
                // The panel is looked up by type on every blocked click; if there is none, only
                // the punch and portrait feedback play.
                if (invPanel != null)
                {
                    RectTransform invPanelNoItemsContent = invPanel.extraContent.GetComponent<RectTransform>();
                    invPanelNoItemsContent.DOKill(true);
                    invPanelNoItemsContent.DOShakePosition(0.5f, new Vector3(0f, 7f, 0f), 10, 90f);
                }
            }
            else
            {
                UIManager mapUIManager = UIManager.Instance;
                NewMapManagerComponent mapMgr = NewMapManagerComponent.Instance;
                // The callback fires only when neither the UI world-input block nor the map's
                // block-all canvas is active, so clicks made while either is up are dropped.
                if (!mapUIManager.canvasWorldInputBlock.activeSelf && !mapMgr.blockAllInputCanvas.activeSelf)
                {
                    callback(node);
                }
            }
        }

        public void OnClickReenter()
        {
            NewMapManagerComponent.Instance.spotNodeSelected = null; /**< to avoid sending back to idle */
            NewMapManagerComponent.Instance.ClearPathPoints();
            NewMapManagerComponent.Instance.gameLogic.Reenter();
            MasterAudio.PlaySound("krl_sfx_mapGeneric_confirmButton");
        }

        public void ShowConfirm()
        {
            selectableSprite.SetActive(false);
            normalSprite.SetActive(false);

            // Completing leftover tweens and then resetting to 1.2 makes every call bounce down to
            // 1 over 0.7 s from the same start.
            confirmSprite.transform.DOKill(true);
            confirmSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            confirmSprite.transform.DOScale(1f, 0.7f).SetDelay(0.05f).SetEase(Ease.OutElastic);
            confirmSprite.SetActive(true);
            targetedSprite.SetActive(false);
            arrowButton.SetActive(false);
            highlightButton.SetActive(true);
            bannerConfirmSprite.SetActive(true);
            BannerAnimStates confirmBannerAnimState = bannerConfirmSprite.GetComponent<BannerAnimStates>();
            // The sequence only acts as a timer: after the start animation's reported length, the
            // banner switches to its idle animation.
            float totalTime = confirmBannerAnimState.PlayStartAnim();
            DOTween.Sequence().PrependInterval(totalTime).OnComplete(delegate ()
            {
                confirmBannerAnimState.PlayIdleAnim();
            });
            bannerTargetedSprite.SetActive(false);
            reenterButton.SetActive(false);
        }

        public void ShowTargeted()
        {
            selectableSprite.SetActive(false);
            normalSprite.SetActive(false);
            confirmSprite.SetActive(false);

            targetedSprite.transform.DOKill(true);
            targetedSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            targetedSprite.transform.DOScale(1f, 0.7f).SetDelay(0.1f).SetEase(Ease.OutElastic).OnComplete(delegate ()
            {
                // After the elastic settle, the sprite pulses between 1 and 0.95 without end until
                // its tweens are killed, as ShowTargeted and ShowTeamReachedTarget do.
                targetedSprite.transform.DOScale(0.95f, 0.35f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            });
            targetedSprite.SetActive(true);
            arrowButton.SetActive(false);
            highlightButton.SetActive(true);

            BannerAnimStates confirmBannerAnimState = bannerConfirmSprite.GetComponent<BannerAnimStates>();
            // The confirm banner is hidden first, and the targeted banner is switched on only
            // after the hide animation's length has passed.
            float totalTime = confirmBannerAnimState.PlayHideAnim();
            DOTween.Sequence().PrependInterval(totalTime).OnComplete(delegate ()
            {
                bannerConfirmSprite.SetActive(false);
                bannerTargetedSprite.SetActive(true);
            });
            reenterButton.SetActive(false);
        }

        public void ShowDefault()
        {
            selectableSprite.SetActive(true);
            normalSprite.SetActive(false);
            confirmSprite.SetActive(false);
            targetedSprite.SetActive(false);

            // The arrow is turned on only on devices that are neither desktop nor console, and
            // only when focus-mode navigation is off; otherwise its current state is left as is.
            if (SystemInfo.deviceType != DeviceType.Desktop && SystemInfo.deviceType != DeviceType.Console && !AppleTVFocusModeUtils.useFocusModeNavigation)
            {
                arrowButton.SetActive(true);
            }

            highlightButton.SetActive(false);
            bannerConfirmSprite.SetActive(false);
            bannerTargetedSprite.SetActive(false);
            reenterButton.SetActive(false);
        }

        public void ShowOverNode()
        {
            selectableSprite.SetActive(false);
            normalSprite.SetActive(true);
            confirmSprite.SetActive(false);
            targetedSprite.SetActive(false);
            arrowButton.SetActive(false);
            highlightButton.SetActive(false);
            bannerConfirmSprite.SetActive(false);
            bannerTargetedSprite.SetActive(false);
            reenterButton.SetActive(false);
        }

        public void ShowReenterNode()
        {
            // Springs from 0.7 to full height over 0.3 s. Every Show method turns reenterButton
            // off, so this must be called after them.
            reenterButton.transform.localScale = new Vector3(1f, 0.7f, 1f);
            reenterButton.SetActive(true);
            reenterButton.transform.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
        }

        public void ShowVisitedNode()
        {
            // The grow-in plays only while visitedSprite is inactive; later calls skip it but
            // still clear the other state objects.
            if (!visitedSprite.activeSelf)
            {
                visitedSprite.transform.localScale = new Vector3(1f, 0f, 1f);
                visitedSprite.SetActive(true);
                visitedSprite.transform.DOScaleY(1f, 0.3f).SetDelay(0.3f).SetEase(Ease.OutBack);
            }


            selectableSprite.SetActive(false);
            normalSprite.SetActive(false);
            confirmSprite.SetActive(false);
            targetedSprite.SetActive(false);
            arrowButton.SetActive(false);
            highlightButton.SetActive(false);
            bannerConfirmSprite.SetActive(false);
            bannerTargetedSprite.SetActive(false);
            reenterButton.SetActive(false);
        }

        public void Hide()
        {
            // Hide alone also turns off bannerStarsSprite; visitedSprite and kindFlag keep their
            // state.
            selectableSprite.SetActive(false);
            normalSprite.SetActive(false);
            confirmSprite.SetActive(false);
            targetedSprite.SetActive(false);
            arrowButton.SetActive(false);
            highlightButton.SetActive(false);
            bannerConfirmSprite.SetActive(false);
            bannerTargetedSprite.SetActive(false);
            bannerStarsSprite.SetActive(false);
            reenterButton.SetActive(false);
        }
        
        public void HideBanner()
        {
            // Called by NewPartyTokenComponent.SetToNode when the party arrives on this node.
            bannerTargetedSprite.SetActive(false);
        }

        public void SetReenterImageOnBeginClick()
        {
            // While pressed, the first SpriteRenderer on the button or its children shows the
            // highlight image; SetReenterImageOnEndClick restores reenterButtonImage.
            GameObject child = reenterButton;
            if (child != null)
            {
                SpriteRenderer spriteRenderer = child.GetComponentInChildren<SpriteRenderer>();
                spriteRenderer.sprite = reenterButtonImageHL;
            }
        }

        public void SetReenterImageOnEndClick()
        {
            GameObject child = reenterButton;
            if (child != null)
            {
                SpriteRenderer spriteRenderer = child.GetComponentInChildren<SpriteRenderer>();
                spriteRenderer.sprite = reenterButtonImage;
            }
        }

        /// <summary>
        /// Stops the looping pulse before fading out and growing to 1.4, then resets scale and
        /// alpha so the next ShowTargeted starts from 1 and is visible.
        /// </summary>
        public void ShowTeamReachedTarget()
        {
            // Both kills skip completion, so the fade and growth start from wherever the pulse
            // currently is.
            targetedSprite.GetComponent<SpriteRenderer>().DOKill();
            targetedSprite.transform.DOKill();

            targetedSprite.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
            targetedSprite.transform.DOScale(1.4f, 1f).OnComplete(() => {
                      targetedSprite.SetActive(false);
                      targetedSprite.transform.localScale = Vector3.one;
                      SpriteRenderer targetedRenderer = targetedSprite.GetComponent<SpriteRenderer>();
                      targetedRenderer.color = new Color(targetedRenderer.color.r, targetedRenderer.color.g, targetedRenderer.color.b, 1f);
                  });
        }

        public void Reveal(string kindFlagId)
        {
            // The name is the prefix plus the id; for example, the id "Boss" looks up
            // "Asst_FlagBoss". If no sprite matches, the flag keeps its previous sprite and active
            // state.
            Sprite sprite = flagIcons.GetSpriteByName("Asst_Flag" + kindFlagId);

            if(sprite != null)
            {
                kindFlag.GetComponent<SpriteRenderer>().sprite = sprite;
                kindFlag.SetActive(true);
            }
        }
    }
}
