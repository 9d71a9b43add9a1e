/*
 * Renders the current dialog node in the in-game scene. Each refresh discards the previous buttons
 * and looks up the speaking object through the cinematic id manager. It restarts the node's
 * animation on that unit and shows the main text in the balloon with the unit's DialogViewConfig.
 * Below the text it builds one animated button per response, or a single continue button when the
 * node has none. The flag set by one refresh decides whether the next refresh clears the balloon
 * stack: showing responses sets it, and a continue node clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogViewManagerInGame : Elrizo.Legends.View.Game.Dialogs.DialogViewManager
    {
        /// <summary>
        /// The false argument hides the dialog without the tween, so the view starts out hidden.
        /// </summary>
        public override void Start()
        {
            this.HideDialog(false);
        }

        public override void ShowDialog()
        {
            this.ShowDialog(null);
        }

        public override void RefreshText()
        {
            this.ClearResponses();
            Elrizo.Legends.Model.Metagame.Dialogs.DialogDisplayInfo info = 
                Elrizo.Legends.Model.Metagame.MetagameManager.instance.DialogManager.CurrentDialog.info;
            
            // Null when mainWhoId finds no object; config is then null as well, and the balloon is
            // shown without a speaker unit.
            UnityEngine.GameObject unit = 
                Elrizo.Legends.Utils.MonoSingleton<
                    Elrizo.Legends.View.Game.CinematicIds.CinematicIdsManagerComponent>.Instance.Find(info.mainWhoId);
            
            Elrizo.Legends.View.Game.Dialogs.DialogViewConfig config = 
                unit != null ? unit.GetComponent<Elrizo.Legends.View.Game.Dialogs.DialogViewConfig>() : null;
            
            // The flag comes from the previous refresh, so the old stack is cleared before this
            // node's text is added.
            if (this.mustClearBallonsStack)
            {
                this.ClearBallons();
            }

            // A node with no main text adds no balloon but still gets its buttons below.
            if (info.mainText != null)
            {
                Elrizo.Legends.Model.Game.Units.Unit unit2 = null;
                // unit2 stays null unless the node names a speaker and that speaker is found.
                if (info.mainWhoId != null && unit != null)
                {
                    UnitViewComponent speaker = unit.GetComponent<
                        Elrizo.Legends.View.Game.Units.UnitViewComponent>();
                    unit2 = speaker.GetUnit();
                    // The node's anim is played from its start by the speaker, as a cinematic's
                    // PlayAnimation does.
                    AnimationController animController = info.anim != null
                        ? speaker.masterAnimationController.GetAnimationController(info.anim)
                        : null;
                    if (animController != null)
                    {
                        animController.StopAnimation();
                        animController.StartAnimation();
                    }
                }

                this.balloon.Show(
                    config, info.mainText, false, unit2);
            }

            if (info.responses.Count > 0)
            {
                this.mustClearBallonsStack = true;
                for (int i = 0; i < info.responses.Count; i++)
                {
                    Elrizo.Legends.Model.Metagame.Dialogs.DialogDisplayInfoResponse responseInfo = 
                        info.responses[i];

                    DialogViewResponseButton button = GameObject
                        .Instantiate<DialogViewResponseButton>(
                            this.responseButton, this.responseContainer)
                        .GetComponent<DialogViewResponseButton>();

                    RectTransform rectTransform = 
                        button.transform.GetComponent<RectTransform>();
                    
                    // Each button starts fully transparent with its pivot at y = 5. Over 0.5 s its
                    // pivot eases back to the centre (0.5), and over 1 s it fades in. Both tweens
                    // wait 0.15 s per earlier button, so the third button (i = 2) starts moving at
                    // 0.3 s.
                    rectTransform.pivot = new Vector2(0.5f, 5f);
                    Image image = rectTransform.GetComponent<Image>();
                    image.color = Colors.WithA(Color.white, 0);

                    DOTweenModuleUI.DOFade(image, 1f, 1f).SetDelay(0.15f * i);
                    DOTween.To(
                        () => rectTransform.pivot, 
                        delegate (Vector2 x)
                        {
                            rectTransform.pivot = x;
                        },
                        new Vector2(0.5f, 0.5f),  0.5f
                        
                    ).SetEase(Ease.OutSine).SetDelay(0.15f * i);

                    button.gameObject.SetActive(true);
                    button.index = i;
                    button.callback = this.HandleResponse;
                    string text = responseInfo.text;

                    // The portrait frame shows only when the response names a who id that the
                    // cinematic id manager resolves; no sprite is assigned here either way.
                    if (responseInfo.whoId != null)
                    {
                        GameObject whoUnit = Elrizo.Legends.Utils.MonoSingleton<
                            Elrizo.Legends.View.Game.CinematicIds.CinematicIdsManagerComponent>.Instance.Find(responseInfo.whoId);
                        
                        if (whoUnit != null)
                        {
                            UnitViewComponent unitViewComponent = 
                                whoUnit.GetComponent<
                                    Elrizo.Legends.View.Game.Units.UnitViewComponent>();
                            
                            button.whoPortrait.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            button.whoPortrait.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        button.whoPortrait.transform.parent.gameObject.SetActive(false);
                    }

                    button.SetText(text);
                    this.responses.Add(button);
                }

                // Returning here gives a response node no continue button, so only a response
                // click moves the dialog on.
                return;
            }
            
            // Clearing the flag lets the balloons of consecutive continue nodes stack up until the
            // next set of responses.
            this.mustClearBallonsStack = false;
            DialogViewResponseButton dialogViewResponseButton = GameObject
                .Instantiate<DialogViewResponseButton>(
                    this.clickToContinue, 
                    this.responseContainer)
                .GetComponent<DialogViewResponseButton>();
            
            dialogViewResponseButton.gameObject.SetActive(true);
            // Index -1 marks this as the continue button, and its click goes to HandleContinue
            // instead of HandleResponse.
            dialogViewResponseButton.index = -1;
            dialogViewResponseButton.callback = this.HandleContinue;
            this.responses.Add(dialogViewResponseButton);
        }
    }
}
