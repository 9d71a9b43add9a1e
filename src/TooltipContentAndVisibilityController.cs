using System;
using System.Collections.Generic;
using Elrizo.Legends.View.Game.Tooltips;
using UnityEngine;
using UnityEngine.UI;

public class TooltipContentAndVisibilityController : MonoBehaviour
{
    public string title;
    public string description;
    public List<Tuple<Sprite, string>> tips;
    public Tuple<Sprite, string>  extraData;
    public TooltipConfigAsset config;

    public TooltipContent tooltipContent;

    public Vector2 visibleRectTransformPivot;
    public Vector2 visibleRectTransformAnchoredPosition;
    public Vector2 visiblePointerRectTransformPivot;
    public Vector2 visiblePointerRectTransformAnchoredPosition;
    public Vector3 tooltipContentPointerScale;
    public string layoutPreference;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Only stores the data; nothing is shown until SetupTooltipContentVisual passes it on.
    /// </summary>
    public void SetupTooltipContent(string title, string description, List<Tuple<Sprite, string>> tips = null, Tuple<Sprite, string> extraData = null, TooltipConfigAsset config = null)
    {
        this.title = title;
        this.description = description;
        this.tips = tips;
        this.extraData = extraData;
        this.config = config;
    }

    public void SetupTooltipContentVisual()
    {
        // tooltipContent must be assigned; each call replaces the tip entries of the previous one.
        tooltipContent.SetupTooltipContent(title, description, tips, extraData, config);
    }
}
