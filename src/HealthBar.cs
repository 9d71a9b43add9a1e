/*
 * Draws a unit's health and wound state as bars and text, and refreshes them while enabled
 * whenever that unit's stats change or a fight starts. Refresh reads health, health_max and
 * health_max_available_percent from the unit's stats and turns them into 0–1 fractions. It passes
 * these to the bar setters, which either set an Image fill or resize a RectTransform against the
 * width captured in Start.
 */
using Elrizo.Legends;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;

using UnityEngine;
using UnityEngine.UI;

using TextMeshProUGUI = TMPro.TextMeshProUGUI;


public class HealthBar : MonoBehaviour
{
    public Image      bar;

    public TextMeshProUGUI lifeNumber;
    public TextMeshProUGUI currMaxLifeNumber;
	/// <summary>
	/// Full width of the main bar, read in Start. Until then it stays 0 and non-filled bars are not
	/// resized. The wound bar is sized against this same width.
	/// </summary>
	private float oriWidth = 0;



	
	public Image frame;
    public float        clampMin;
    public float        clampMax;

	
	public Image woundBar;
    public float        woundClampMin;
    public float        woundClampMax;
    
	
	
	
	
	
	
	
	
	
	
	public Unit unit { get; set; }
	
	public void SetBarValue(float value)
    {
        if (bar.type == Image.Type.Filled)
        {
            // Maps the 0–1 value into the clamp range; e.g. clampMin 0, clampMax 0.8 and value 0.5
            // give a fill of 0.4.
            bar.fillAmount = Mathf.Lerp(clampMin, clampMax, value);
        }
        else
        {
			if (oriWidth > 0)
			{
				// Floors the width at 12 so a low but nonzero value stays visible; e.g. oriWidth
				// 200 and value 0.03 give 6, which is raised to 12. Only an exact 0 hides the bar.
				float newWidth = Mathf.Clamp(value * oriWidth, 12, value * oriWidth);
				if (value == 0)
					newWidth = 0;
				bar.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, bar.transform.GetComponent<RectTransform>().rect.height);
			}

		}
	}

    
    protected void SetWoundValue(float woundValue)
    {
        if (woundBar != null)
        {
            if (woundBar.type == Image.Type.Filled)
            {
                woundBar.fillAmount = Mathf.Lerp(woundClampMin, woundClampMax, woundValue);
            }
            else
            {
				if (oriWidth > 0)
				{
					float newWidth = Mathf.Clamp(woundValue * oriWidth, 12, woundValue * oriWidth);
					if (woundValue == 0)
						newWidth = 0;
					woundBar.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, woundBar.transform.GetComponent<RectTransform>().rect.height);
				}
			}
        }
	}
	
	
	public void SetBarValue(float normalizedValue, float rawValue)
    {
        SetBarValue(normalizedValue);
		LocalizationComponent.SetFinalText(lifeNumber, rawValue.ToString(), false);
	}

    public void Refresh()
    {
        Refresh(unit);
    }

    
    public virtual void Refresh(Unit theUnit)
    {
       
       float currentLifeStat    = theUnit.stats.GetStatValue("health");
       float currentLife        = (currentLifeStat) / theUnit.stats.GetStatValue("health_max");

       
        SetBarValue(currentLife);

        
        if (lifeNumber != null)
        {
           
			LocalizationComponent.SetFinalText(lifeNumber, currentLifeStat.ToString(), false);
        }

		
		if( currMaxLifeNumber != null )
			LocalizationComponent.SetFinalText(currMaxLifeNumber,currentLifeStat.ToString() + "/" +  theUnit.stats.GetStatValue("health_max").ToString(), false);

		
		
		float woundvalue = theUnit.stats.GetStatValue("health_max_available_percent");
		// The stat is the fraction of max health still available, so the wound bar shows the lost
		// part; e.g. 0.75 gives 0.25.
		float calculatedWoundValue = 1 - woundvalue;
		
		
		SetWoundValue(calculatedWoundValue);
	}

	public void Start()
	{
		if (oriWidth == 0)
		{

			oriWidth = bar.transform.GetComponent<RectTransform>().rect.width;
		}
	}

    public void OnEnable()
    {
        Events.instance.AddListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
    }
    public void OnDisable()
    {
        Events.instance.RemoveListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
    }

    private void FightStartedEventHandler(FightStartedEvent theEvent)
    {
        if(unit != null)
        {
            Refresh();
        }
    }

    private void UnitStatsChangedEventHandler(UnitStatsChangedEvent e)
    {
        // Stat changes on other units are ignored.
        if (e.unit == unit)
            Refresh();
    }

}
