/*
 * Opens the hero management window when a map hero portrait is picked, unless an event dialog or
 * the store panel is showing. It hides the store, then passes the hero and portrait to the
 * UIHeroManage on heroManageTemplate and calls OpenWindow, which also notifies the UI manager.
 */
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using UnityEngine;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Map;

public class UIHeroManageAdmin : MonoBehaviour
{
    public bool IsEventDialogOpen
    {
        get
        {
            // This is false whenever the map manager is absent. A dialog counts as open only at
            // alpha exactly 1.
            return MonoSingleton<NewMapManagerComponent>.IsInstanceValid && (dialogPanelCanvasGroup.alpha == 1 || storePanel.activeSelf == true);
        }
    }

    private MapHeroBarPortraitComponent heroMapPortraitSelected;


    public GameObject heroManageTemplate, storePanel;

    public CanvasGroup dialogPanelCanvasGroup;

    private void Start()
    {

    }

    public void HeroPortraitSelected(Hero hero, MapHeroBarPortraitComponent mapHeroBarPortraitComponent)
    {
        if(IsEventDialogOpen == true)
            return;
        
        if (storePanel != null)
            storePanel.SetActive(false);


        UIHeroManage script = heroManageTemplate.GetComponent<UIHeroManage>();

        script.content.SetActive(true);
        script.canvasGroup.alpha = 0;

        
        script.SetupHeroData(hero, mapHeroBarPortraitComponent);

        script.OpenWindow();
    }

}
