/*
 * Shows up to four hero portraits on the map and registers itself with UIManager as a window.
 * Awake builds a pool of four hidden portraits. AddHero, SetHero and PopulateHeroBar fill and show
 * them. Highlighting and validity checks scan only the active portraits under contentTransform.
 * Opening and closing toggle contentTransform, and unless told otherwise they report to UIManager.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map.Screens;
using UnityEngine;
using UnityEngine.UI;

public class MapHeroBarComponent : MonoBehaviour, IUIWindow
{
    public MapHeroBarPortraitComponent portraitPrefab;
    public Transform contentTransform;
    public UIHeroManageAdmin uiHeroManageAdmin;
    public Image heroBarBorder;
    public GameObject firstSelected;

    private List<MapHeroBarPortraitComponent> portraits = new List<MapHeroBarPortraitComponent>();

    private const int MAX_PORTRAITS = 4;

    /// <summary>
    /// The pool is created once under the prefab's parent and all portraits start hidden. All later
    /// methods reuse these four.
    /// </summary>
    public void Awake()
    {
        for (int i = 0; i < MAX_PORTRAITS; i++)
        {
            MapHeroBarPortraitComponent newOne = Instantiate(portraitPrefab, portraitPrefab.transform.parent);
            newOne.gameObject.SetActive(false);
            portraits.Add(newOne);
        }

        // The third argument is true when the scene has no AdventureMetagameManager.
        MonoSingleton<UIManager>.Instance.RegisterWindow("map_heroes_bar", this,
            FindObjectOfType<AdventureMetagameManager>() == null, false);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Fills the first hidden portrait. Once all four are visible it throws.
    /// </summary>
    public void AddHero(Hero hero)
    {
        var mapHeroBarPortrait =
            portraits.FirstOrDefault(component => !component.gameObject.activeSelf);
        if (mapHeroBarPortrait == null)
            throw new System.Exception("Can't add more heroes than " + MAX_PORTRAITS);

        mapHeroBarPortrait.SetHero(hero);
        mapHeroBarPortrait.gameObject.SetActive(true);
    }

    public void SetHero(int portraitNumber, Hero hero)
    {
        portraits[portraitNumber].SetHero(hero);
        portraits[portraitNumber].gameObject.SetActive(true);
    }

    /// <summary>
    /// More than four heroes makes SetHero index out of range. For example, with 2 heroes portraits
    /// 0 and 1 show, and 2 and 3 are hidden.
    /// </summary>
    public void PopulateHeroBar(List<Hero> heroes)
    {
        for (int i = 0; i < heroes.Count; i++)
        {
            SetHero(i, heroes[i]);
        }

        int j = heroes.Count;
        for (; j < MAX_PORTRAITS; j++)
        {
            portraits[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Arrows appear only for heroes passing canUse, but every active portrait gets the callback,
    /// and the first one takes UI selection. Turning highlighting off hides all arrows and clears
    /// the callbacks.
    /// </summary>
    public void SetHighlightingVisibility(bool isOn, System.Func<Hero,bool> canUse, System.Action<object> onSelectPortraitExecuteThisItem = null)
    {
        // GetComponentsInChildren skips inactive objects by default. Hidden portraits, and all
        // portraits while the bar is closed, are left out.
        var skillPortraits = contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();
        var offsetArrow = 0f;
        var offsetFactor = 0.53f;
        if (isOn)
        {
            for (int i = 0; i < skillPortraits.Length; i++)
            {
                var skill = skillPortraits[i];
                if(canUse(skill.Hero))
                    skill.ShowArrowImage(true, offsetArrow);
                skill.onSelectPortraitExecuteThisItem = onSelectPortraitExecuteThisItem;
                if(i == 0)
                    skill.GetComponent<Selectable>().Select();
                // Each next arrow is offset 0.53 more, so the offsets run 0, 0.53, 1.06 and so on.
                offsetArrow += offsetFactor;
            }
        }
        else
        {
            for (int i = 0; i < skillPortraits.Length; i++)
            {
                var skill = skillPortraits[i];
                skill.ShowArrowImage(false, offsetArrow);
                skill.onSelectPortraitExecuteThisItem = null;
                offsetArrow += offsetFactor;
            }
        }
    }

    /// <summary>
    /// Like the highlighting, this checks only the portraits active under contentTransform.
    /// </summary>
    public bool AnyValid(System.Func<Hero,bool> predicate)
    {
        var portraits = contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();
        return portraits.Any(p => predicate(p.Hero));
    }

    /// <summary>
    /// Returns pool slot 0 whether or not it is shown.
    /// </summary>
    public MapHeroBarPortraitComponent GetLegendMapHeroBarPortrait()
    {
        return portraits[0];
    }

    #region IUIWindow Implementation

    public bool IsInteractable { get; set; }

    public GameObject FirstSelected
    {
        get { return firstSelected; }
        set { firstSelected = value; }
    }

    private void ShowBar()
    {
        contentTransform.gameObject.SetActive(true);
    }
    private void HideBar()
    {
        contentTransform.gameObject.SetActive(false);
    }
    /// <summary>
    /// Passing true shows the bar without notifying UIManager, and CloseWindow behaves the same
    /// way.
    /// </summary>
    public void OpenWindow(bool justOpenThisWindow = false)
    {
        if (!justOpenThisWindow)
            MonoSingleton<UIManager>.Instance.OnShowWindow(this);
        ShowBar();
    }

    public void CloseWindow(bool justCloseThisWindow = false)
    {
        if (!justCloseThisWindow)
            MonoSingleton<UIManager>.Instance.OnHideWindow(this);
        HideBar();
    }

    public bool IsWindowOpen()
    {
        return contentTransform.gameObject.activeSelf;
    }

    #endregion
}
