/*
 * Draws a unit's health as a row of points. The filled bar is value × pointSize.x wide, and the
 * empty bar covers the missing points. The frame grows with max health up to frameMaxSize, and
 * above minMaxHealthVisible points both bars are scaled to fit referenceBarWidth. Refresh reads
 * health from the unit or from its arguments and compares it with the last drawn values. It then
 * resizes at once or animates, flashing copies of transitionBar over each changed point.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Elrizo.Legends.View;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Game;
using Elrizo.Legends;
using TMPro;

public class PointLifebarController : MonoBehaviour
{
	public Unit unit { get; set; }
	public Vector2 pointSize;
	public RectTransform frame;
	public RectTransform bar;
	public Vector3 pointBarMaxScale = new Vector3(1, 1, 1);
	public RectTransform emptyBar;
	public RectTransform transitionBar;
    public int lifeValue = 6;
	public int lifeMaxValue = 6;
	public int oldLifeValue = 6;
	public int oldLifeMaxValue = 6;
	public Vector2 frameMinSize;
	public Vector2 frameMaxSize;
	public float referenceBarWidth = 84;
	public TextMeshProUGUI lifeNumber;
	public bool autoRefresh = true;
	public bool isLifebarOverUnit = false;
    int minMaxHealth = 1;
    public int minMaxHealthVisible = 6;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Copying the stats into the old values too means the first Refresh after Init sees no change
    /// and does not animate.
    /// </summary>
    public void Init() {
        if (unit != null) {
            lifeValue = (int)unit.stats.GetStatValue("health");
            lifeMaxValue = (int)unit.stats.GetStatValue("health_max");
            oldLifeValue = lifeValue;
            oldLifeMaxValue = lifeMaxValue;
            SetLifebarMaxValue(lifeMaxValue);
            SetLifebarCurrentValue(lifeValue);
        }

        emptyBar.GetComponent<Image>().color = Color.black.WithA(.2f);
        if(transitionBar != null) {
            transitionBar.gameObject.SetActive(false);
        }
    }

    public void SetLifebarMaxValue(float value)
    {
        frame.sizeDelta = new Vector2(GetFrameWidthSize(value), frameMinSize.y);
        // The bar width must be set before the scale is computed, because GetBarWidthScale divides
        // by it: with pointSize.x 10 and max 12, the bar is 120 wide and the scale is 84 / 120 =
        // 0.7.
        bar.sizeDelta = new Vector2(GetBarWidthSize(value), pointSize.y);
        bar.transform.localScale = new Vector3(GetBarWidthScale(value), pointBarMaxScale.y, 1);
        emptyBar.transform.localScale = new Vector3(GetBarWidthScale(value), pointBarMaxScale.y, 1);
    }

    public void SetLifebarCurrentValue(float value)
    {
        bar.sizeDelta = new Vector2(GetBarWidthSize(value), pointSize.y);
        // The empty bar spans the missing points, e.g. max 6 and current 4 give 2 × pointSize.x;
        // its scale comes from SetLifebarMaxValue.
        emptyBar.sizeDelta = new Vector2(GetBarWidthSize(lifeMaxValue - value), pointSize.y);
    }

    float GetBarWidthSize(float value)
    {
        return value * pointSize.x;
    }

    float GetBarWidthScale(float value)
    {
        if(value <= minMaxHealthVisible)
        {
            return pointBarMaxScale.x;
        } else
        {
            return referenceBarWidth / bar.sizeDelta.x;
        }
    }
    float GetFrameWidthSize(float value)
    {
        // At most 1 point gives frameMinSize.x, values up to 5 add pointSize.x + 0.2 per point
        // past the first, and larger values give frameMaxSize.x. For example, 3 points with
        // pointSize.x 10 and frameMinSize.x 20 give 2 × 10.2 + 20 = 40.4.
        if(value <= minMaxHealth)
        {
             return frameMinSize.x;
        }
        else if (value <= (minMaxHealthVisible - 1))
        {
            return (value - minMaxHealth) * (pointSize.x + 0.2f) + frameMinSize.x;
        } else
        {
            return frameMaxSize.x;
        }
        
    }
    void AnimateLifebarChange()
    {
        if(isLifebarOverUnit)
        {
            unit.unitView.SetVisibility(transform, true, 0f, true);
        }

        Sequence sequence = DOTween.Sequence();
        // A positive difference is a loss, so transitions start at the new value, while a gain
        // starts at the old one: 6 to 4 flashes points 4 and 5, and 3 to 5 flashes points 3 and 4.
        int pointDifference = oldLifeValue - lifeValue;

        SetLifebarMaxValue(lifeMaxValue);
        SetLifebarCurrentValue(lifeValue);
        
        if(transitionBar != null)
        {
            AddPointTransitions(Mathf.Sign(pointDifference) > 0? lifeValue: oldLifeValue, Mathf.Abs(pointDifference));
        }
        if (isLifebarOverUnit)
        {
            // After 1.2 seconds the overhead bar hides if the unit is dead or at full health. With
            // the below-50% option on, it hides at half health or more instead. The this != null
            // check skips the callback once the component is destroyed.
            sequence.PrependInterval(1.2f).OnComplete(() =>
            {
                if (this != null)
                {
                    if(unit != null)
                    {
                        if (lifeValue <= 0 || (!SROptions.Current.DefaultContainer.ShowLifebarOnlyLess50Perc && lifeValue >= unit.stats.GetStatValue("health_max")) || 
                        (SROptions.Current.DefaultContainer.ShowLifebarOnlyLess50Perc && lifeValue >= unit.stats.GetStatValue("health_max") / 2)) {
                            unit.unitView.SetVisibility(transform, false, 0f, true);
                        }
                    } else
                    {
                        Debug.LogFormat("Warning unit object is NULL!");
                    }
                }
            });
        }
        
    }

    void AddPointTransitions(int pointFrom, int value) {
        // The count is capped at lifeMaxValue, and the loop stops at the first index at or past
        // it: max 6, from 4, count 3 flashes only 4 and 5.
        value = lifeMaxValue < value ? lifeMaxValue : value;
        for (int i = 0; i < value; i++)
        {
            if(pointFrom + i >= lifeMaxValue) {
                return;
            }
            MakePointTransition(pointFrom + i);
        } 
    }

    public void MakePointTransition(int pointPos) {
          // The clone takes the bar's x scale, so it sits pointPos scaled point widths right of
          // the bar's position, rounded to whole units.
          var point = Instantiate(transitionBar.gameObject, transitionBar.transform.parent).GetComponent<RectTransform>();
          float pScale = bar.transform.localScale.x;
          point.transform.localScale = new Vector3(pScale, pointBarMaxScale.y, 1);
          float pPos = bar.anchoredPosition.x;
          point.gameObject.SetActive(true);
          point.anchoredPosition = new Vector2(Mathf.Round(pPos + (pointSize.x * pScale * pointPos)), point.anchoredPosition.y);

          var pointImage = point.GetComponent<Image>();
          if (pointImage != null)
          {
              // After 0.5 seconds the clone blinks out, in and out again, then destroys itself.
              pointImage.DOFade(0, 0.1f).SetDelay(0.5f).SetEase(Ease.InBounce).OnComplete(() =>
              {
                  if (pointImage != null)
                  {
                      pointImage.DOFade(1, 0.1f).OnComplete(() =>
                      {
                          if (pointImage != null)
                          {
                              pointImage.DOFade(0, 0.2f).OnComplete(() => { Destroy(point.gameObject); });
                          }
                      });
                  }
              });
          }
    }

    public void Refresh(int currLife = 0, int maxLife = 0, int offsetLife = 0, bool animate = true) {
        if(unit != null) {
            lifeValue = (int)unit.stats.GetStatValue("health");
            // Max health is frozen while the unit is DEAD.
            if (!unit.states.IsOn("DEAD")) {
                lifeMaxValue = (int)unit.stats.GetStatValue("health_max");
            }
            if (lifeNumber != null) {
                LocalizationComponent.SetFinalText(lifeNumber, lifeValue.ToString());
            }

            // Outside a fight, or off the initiative bar, only the number updates. The old values
            // are kept, so the change is drawn by the next refresh that gets past this check.
            if (!Stage.instance.isFighting || unit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
                return;
        } else {
            lifeValue = currLife;
            lifeMaxValue = maxLife;
            if (lifeNumber != null) {
                LocalizationComponent.SetFinalText(lifeNumber, lifeValue.ToString());
            }
        }

        if(oldLifeValue != lifeValue || oldLifeMaxValue != lifeMaxValue) { 
            if (animate) {
                AnimateLifebarChange();
            } else {
                SetLifebarMaxValue(lifeMaxValue);
                SetLifebarCurrentValue(lifeValue);
            }
            oldLifeValue = lifeValue;
            oldLifeMaxValue = lifeMaxValue;
        }
    }

    public void OnEnable() {
        Events.instance.AddListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.AddListener<FightEnded>(FightEndedEventHandler);
    }

    public void OnDisable() {
        Events.instance.RemoveListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.RemoveListener<FightEnded>(FightEndedEventHandler);
    }

    void FightStartedEventHandler(FightStartedEvent theEvent) {
        if(unit != null) { 
            Refresh(animate: true);
        }
    }

    void FightEndedEventHandler(FightEnded theEvent) {
    }

    void UnitStatsChangedEventHandler(UnitStatsChangedEvent e) {
        if (autoRefresh && e.unit == unit) {
            Refresh(animate: true);
        }
    }
}
