/*
 * Fills a tooltip panel with a title, a description, a list of icon-and-text tip rows cloned from
 * a hidden template, and an optional extra-data image and text. The tip clones are tracked so each
 * setup call can remove the previous rows before it builds new ones. When extra data is absent,
 * its widgets are hidden so nothing from an earlier call stays visible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using System;
using Elrizo.Legends.View.Game.Tooltips;

public class TooltipContent : MonoBehaviour
{
    public GameObject rootContent;

    [SerializeField]
    private TextMeshProUGUI contentTitle;
    [SerializeField]
    private TextMeshProUGUI contentDescription;

    public Transform pointer;
    public RectTransform textsContainer;

    public GameObject tipTemplate;

    public Image extraDataImage;
    public TextMeshProUGUI extraDataText;

    public Transform parentObject;
    
    public RectTransform clickeableArea;

    /// <summary>
    /// Holds only the rows made by SetupTooltipContent, so clearing never touches the template.
    /// </summary>
    private readonly List<GameObject> tipClones = new List<GameObject>();

    public TextMeshProUGUI ContentTitle
    {
        get => contentTitle;
        set
        {
            contentTitle = value;
        }
    }

    public TextMeshProUGUI ContentDescription
    {
        get => contentDescription;
        set
        {
            contentDescription = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetupTooltipContent(string title, string description, List<Tuple<Sprite, string>> tips = null, Tuple<Sprite, string> extraData = null, TooltipConfigAsset config = null)
    {
        ContentTitle.SetFinalText(title);
        ContentDescription.SetFinalText(description);

        var tipsTemplate = tipTemplate;
        if (tipsTemplate != null)
        {
            // The template stays hidden so it is never shown as a row, and each clone is turned on
            // by hand.
            tipsTemplate.SetActive(false);
            // A null tips list adds no entries; each call removes the clones added by earlier
            // calls before adding new ones.
            foreach (var oldClone in tipClones)
            {
                // Unity's null check skips clones that were already destroyed elsewhere, for
                // example with their parent.
                if (oldClone != null)
                {
                    Destroy(oldClone);
                }
            }
            tipClones.Clear();
            tips?.ForEach(tuple =>
            {
                // Each clone is parented next to the template, so it joins the same layout group.
                GameObject newContentObj = GameObject.Instantiate(tipsTemplate, tipsTemplate.transform.parent);
                // The template must have children named "Image" and "Text"; Find returns null
                // otherwise, and the next call throws.
                newContentObj.transform.Find("Image").GetComponent<Image>().sprite = tuple.Item1;
                newContentObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().SetFinalText(tuple.Item2);

                newContentObj.SetActive(true);
                tipClones.Add(newContentObj);
            });
        }

        if (extraData != null)
        {
            var extraDataImageTemplate = extraDataImage;
            if (extraDataImageTemplate != null)
            {
                // A null sprite keeps whatever sprite the image already shows.
                if (extraData.Item1 != null)
                {
                    extraDataImageTemplate.sprite = extraData.Item1;
                }
                
                extraDataImageTemplate.gameObject.SetActive(true);
            }

            var extraDataTextTemplate = extraDataText;
            if (extraDataTextTemplate != null)
            {
                extraDataTextTemplate.gameObject.SetActive(true);
                extraDataTextTemplate.SetFinalText(extraData.Item2);
            }
        }
        else
        {
            // Hides the extra-data widgets left over from a previous call that supplied extra
            // data.
            var extraDataImageTemplate = extraDataImage;
            if (extraDataImageTemplate != null)
            {
                extraDataImageTemplate.gameObject.SetActive(false);
            }

            var extraDataTextTemplate = extraDataText;
            if (extraDataTextTemplate != null)
            {
                extraDataTextTemplate.gameObject.SetActive(false);
            }
        }
    }
}
