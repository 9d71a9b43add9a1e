using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides the fight HUD bars (initiative bar on top, skills bar and end turn at the bottom) in and
/// out, and turns the power bar buttons on and off while the player cannot act.
/// </summary>
public class PowerBarsVisibility : MonoSingleton<PowerBarsVisibility>
{
    public RectTransform initiativeBar;
    public RectTransform skillsBar;
    /// <summary>
    /// How far each bar moves off screen when hidden: up for the initiative bar, down for the
    /// skills bar.
    /// </summary>
    public float hiddenOffset = 300f;
    public float tweenDuration = 0.35f;
    public List<Selectable> powerBarButtons = new List<Selectable>();
    public List<GameObject> allButtons = new List<GameObject>();

    /// <summary>
    /// While false, ShowHud and HideHud leave the bars where they are (a cinematic owns the HUD).
    /// </summary>
    public bool isActive = true;
    /// <summary>
    /// True while a hide is running, until the bars are off screen.
    /// </summary>
    public bool hidingHUD;
    public bool barTweening;

    private bool stayHidden;
    private float initiativeBarVisibleY;
    private float skillsBarVisibleY;
    private Sequence sequence;

    public bool IsDoingStuff => barTweening || hidingHUD;

    protected override void OnAwake()
    {
        if (initiativeBar != null)
        {
            initiativeBarVisibleY = initiativeBar.anchoredPosition.y;
        }
        if (skillsBar != null)
        {
            skillsBarVisibleY = skillsBar.anchoredPosition.y;
        }
    }

    /// <summary>
    /// A new fight starts with the bars shown and the buttons off until a player turn starts.
    /// </summary>
    public void FightStarted()
    {
        stayHidden = false;
        isActive = true;
        HidePowerBarButtons();
        ShowHud();
    }

    /// <summary>
    /// After an end-turn cinematic the bars come back unless the fight is over.
    /// </summary>
    public void FightEndTurn()
    {
        ShowHud();
    }

    /// <summary>
    /// stayHidden keeps the bars off screen for good (fight over or leaving); later ShowHud calls
    /// are ignored until the next fight. hideInitiativeBar false leaves the initiative bar in
    /// place.
    /// </summary>
    public Tween HideHud(bool stayHidden = true, bool hideInitiativeBar = true)
    {
        if (stayHidden)
        {
            this.stayHidden = true;
        }
        if (!isActive)
        {
            return DOTween.Sequence();
        }
        hidingHUD = true;
        HidePowerBarButtons();
        // A callback on the sequence's own timeline, so a caller's OnComplete doesn't replace it.
        return MoveBars(false, hideInitiativeBar).AppendCallback(() =>
        {
            hidingHUD = false;
            barTweening = false;
        });
    }

    public Tween ShowHud()
    {
        if (!isActive || stayHidden)
        {
            return DOTween.Sequence();
        }
        hidingHUD = false;
        return MoveBars(true, true).AppendCallback(() => barTweening = false);
    }

    /// <summary>
    /// The options window opened in a fight: the bars leave until ShowHudInGame.
    /// </summary>
    public void HideHudInGame()
    {
        HideHud(false);
    }

    /// <summary>
    /// The options window closed in a fight. source names the caller and is not read.
    /// </summary>
    public void ShowHudInGame(string source = "")
    {
        ShowHud();
    }

    public void HidePowerBarButtons()
    {
        SetButtonsInteractable(false);
    }

    public void ShowPowerBarButtons()
    {
        SetButtonsInteractable(true);
    }

    public void HideAllButtons()
    {
        foreach (GameObject button in allButtons)
        {
            button.SetActive(false);
        }
    }

    public void ShowAllButtons()
    {
        foreach (GameObject button in allButtons)
        {
            button.SetActive(true);
        }
    }

    private void SetButtonsInteractable(bool interactable)
    {
        foreach (Selectable button in powerBarButtons)
        {
            if (button != null)
            {
                button.interactable = interactable;
            }
        }
    }

    private Sequence MoveBars(bool visible, bool moveInitiativeBar)
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
        barTweening = true;
        sequence = DOTween.Sequence();
        if (initiativeBar != null && moveInitiativeBar)
        {
            float y = visible ? initiativeBarVisibleY : initiativeBarVisibleY + hiddenOffset;
            sequence.Join(initiativeBar.DOAnchorPosY(y, tweenDuration));
        }
        if (skillsBar != null)
        {
            float y = visible ? skillsBarVisibleY : skillsBarVisibleY - hiddenOffset;
            sequence.Join(skillsBar.DOAnchorPosY(y, tweenDuration));
        }
        return sequence;
    }
}
