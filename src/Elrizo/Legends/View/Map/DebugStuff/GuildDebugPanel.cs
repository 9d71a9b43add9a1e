/*
 * Adds a "GUILD" debug tab with cheats for guild loot and XP, recruiting, inventory items, hero
 * adventure XP and two live readouts. Each button or custom view acts on MetagameManager.instance
 * and its managers when clicked, and in several cases refreshes the inventory UI afterwards. The
 * recruit view creates four heroes of the chosen unit definition. It then passes them to the
 * virtual LoadTeamManageStore, which subclasses override to show recruits a different way. Nothing
 * is built when no debug panel exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using UnityEngine;
using Hero = Elrizo.Legends.Model.Metagame.Heroes.Hero;

namespace Elrizo.Legends.View.Map.DebugStuff
{
  public class GuildDebugPanel : MonoBehaviour
  {
    public Action<UITeamManage, List<Hero>> recruitAction;
    void Start()
    {
      DebugPanelController debugPanelController = DebugPanelController.GetDebugPanel();
      if (debugPanelController == null)
      {
        return;
      }

      DebugPanelTab debugPanelTab = debugPanelController.AddTab("GUILD");
      debugPanelTab.genericPanel.AddButton("LOG CONTEXT", delegate (DebugPanelButton button)
      {
        Debug.Log(MetagameManager.instance.GuildManager.context);
      });
      debugPanelTab.genericPanel.AddButton("ADD LOOT", delegate (DebugPanelButton button)
      {
        // Holding either Shift key adds 100 loot per click instead of 10.
        int num = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 100 : 10;
        MetagameManager.instance.GuildManager.AddLoot(num);
        UIInventoryPanel.Instance.lootPanel.ShowGainFX();
      });
      debugPanelTab.genericPanel.AddButton("ADD BIG LOOT", delegate (DebugPanelButton button)
      {
        int num = 250;
        MetagameManager.instance.GuildManager.AddLoot(num);
        UIInventoryPanel.Instance.lootPanel.ShowGainFX();
      });
      debugPanelTab.genericPanel.AddButton("ADD XP FRACTION", delegate (DebugPanelButton button)
      {
        // Adds a flat 300 XP, which is only part of a star when XpPerStar is larger.
        MetagameManager.instance.GuildManager.GainXP(300);
      });

      debugPanelTab.genericPanel.AddButton("ADD XP", delegate (DebugPanelButton button)
      {
        // Adds exactly one star's worth of XP, as reported by the guild manager.
        MetagameManager.instance.GuildManager.GainXP(MetagameManager.instance.GuildManager.XpPerStar);
      });

      debugPanelTab.AddToggableCustomView("ADD XP CUSTOM", delegate ()
      {
        DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
        debugPanelItemContainer.title.text = "Add XP custom";

        DebugPanelDataItemString inputText = DebugPanelHelper.String();
        debugPanelItemContainer.AddItem(inputText);

        DebugPanelDataItemButton addButton = DebugPanelHelper.Button();
        addButton.title.text = "";
        debugPanelItemContainer.AddItem(addButton);

        addButton.button.onClick.AddListener(delegate
        {
          // Input that does not parse as an int is ignored; a negative number is passed to GainXP
          // unchanged.
          if (int.TryParse(inputText.text.text, out int result))
          {
            MetagameManager.instance.GuildManager.GainXP(result);
          }
        });
        return debugPanelItemContainer.gameObject;
      });
      debugPanelTab.AddToggableCustomView("RECRUIT", delegate ()
      {
        DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
        debugPanelItemContainer.title.text = "Recruit";
        DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
        debugPanelItemContainer.AddItem(dropdown);

        // Only definitions tagged Legend, Minion or Placeholder are offered, ordered by id.
        var definitions = UnityDefinitionsParser.instance.Definitions.Values.Where(definition =>
        definition.cinematicTags.Contains("Legend") ||
        definition.cinematicTags.Contains("Minion") ||
        definition.cinematicTags.Contains("Placeholder")
        ).OrderBy(u => u.id).ToList();

        // The options are built from the same ordered list, so a dropdown index maps straight back
        // to an entry in definitions.
        dropdown.dropdown.options = definitions.Select(definition => definition.id).ToList();

        dropdown.title.text = "Unit";

        DebugPanelDataItemButton addButton = DebugPanelHelper.Button();
        addButton.title.text = "";
        debugPanelItemContainer.AddItem(addButton);

        addButton.button.onClick.AddListener(delegate
        {
          // Looks up the definition by the dropdown index, which works because of the matching
          // order set above.
          UnitDefinition unitDefinition = definitions[dropdown.dropdown.value];
          GameObject teamManageGO = GameObject.Find("TeamManagePanelNew");
          var heroes = new List<Hero>();
          // Four heroes of the same definition are created as the recruit set.
          for(var i =0;i<4;i++){
            var addedhero = MetagameManager.instance.HeroManager.CreateHero(unitDefinition.id);
            heroes.Add(addedhero);

          }
            // Passing true also searches inactive children, so the team screen is found even while
            // it is hidden; this needs a scene object named "TeamManagePanelNew".
            var teamMang = teamManageGO.GetComponentInChildren<UITeamManage>(true);
              LoadTeamManageStore(teamMang,heroes);

        });
        return debugPanelItemContainer.gameObject;
      });
      debugPanelTab.AddToggableCustomView("ITEMS", delegate ()
      {
        DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();

        DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
        debugPanelItemContainer.AddItem(dropdown);

        // The dropdown holds item ids sorted by id, and the add and remove buttons pass the
        // selected id back to the inventory manager.
        dropdown.dropdown.options = MetagameManager.instance.InventoryManager.GetAllItemDefinitions().OrderBy(s => s.id).Select(s => s.id).ToList();
        dropdown.title.text = "Item";

        DebugPanelDataItemButton addButton = DebugPanelHelper.Button("+");
        addButton.title.text = "";
        debugPanelItemContainer.AddItem(addButton);

        addButton.button.onClick.AddListener(delegate
        {
          MetagameManager.instance.InventoryManager.AddItem(dropdown.dropdown.options[dropdown.dropdown.value]);
        });

        DebugPanelDataItemButton removeButton = DebugPanelHelper.Button("-");
        removeButton.title.text = "";
        debugPanelItemContainer.AddItem(removeButton);

        removeButton.button.onClick.AddListener(delegate
        {
          // Removes through the consume path for the selected item id, and the panel is not
          // refreshed here; REFRESH redraws it.
          MetagameManager.instance.InventoryManager.ConsumeInventoryItem(dropdown.dropdown.options[dropdown.dropdown.value]);
        });

        DebugPanelDataItemButton refreshButton = DebugPanelHelper.Button("REFRESH");
        refreshButton.title.text = "";
        debugPanelItemContainer.AddItem(refreshButton);

        refreshButton.button.onClick.AddListener(delegate
        {
          UIInventoryPanel.Instance.Refresh(new UIInventoryRefreshRequest());
        });
        return debugPanelItemContainer.gameObject;
      });
      debugPanelTab.genericPanel.AddButton("FILL INVENTORY", delegate (DebugPanelButton button)
      {
        // Sets the quantity of each item already in the inventory to 99 without adding new items,
        // then redraws the inventory panel.
        MetagameManager.instance.InventoryManager.Inventory.ForEach(delegate (ItemInstance instance)
        {
          instance.quantity = 99;
        });
        UIInventoryPanel.Instance.Refresh(new UIInventoryRefreshRequest());
      });
      debugPanelTab.genericPanel.AddButton("HERO\nADVENTURE\nXP", delegate (DebugPanelButton button)
      {

        // Union merges current and old heroes and drops duplicates, so no hero is logged twice.
        var allHeroes = MetagameManager.instance.HeroManager.GetAllHeroes().Union(MetagameManager.instance.HeroManager.GetOldHeroes());
        // The XP formula comes from the map config under "roster.xpGained" and is only evaluated
        // and logged here, not applied.
        Func<Hero, int> calculateResult = MetagameManager.instance.MapManager.Config.GetConfig<Func<Hero, int>>("roster.xpGained");

        foreach (var h in allHeroes)
        {
          int num = calculateResult(h);
          Debug.LogFormat($"HERO: {h.unitDefinition.uniqueId} - XP:{num}");
        }


      });
      debugPanelTab.genericPanel.AddButton("HERO\nGain\nADVENTURE\nXP", delegate (DebugPanelButton button)
      {

        var allHeroes = MetagameManager.instance.HeroManager.GetAllHeroes().Union(MetagameManager.instance.HeroManager.GetOldHeroes());

        foreach (var h in allHeroes)
        {
          // Adds 10 to each hero's "stepsTaken" stat; the XP formula can then read the new value.
          h.stats.IncreseStatValue("stepsTaken", 10);
        }


      });
      debugPanelTab.genericPanel.AddButton("SHOW XP", delegate (DebugPanelButton button)
      {
        int xp = MetagameManager.instance.GuildManager.Xp;
        int obr = MetagameManager.instance.GuildManager.Stars;
        int xpPerOBR= MetagameManager.instance.GuildManager.XpPerStar;
        Debug.Log($"XP: {xp}.\nOBRS: {obr}\n(XP per orb: {xpPerOBR})");


      });

      {
        DebugPanelItemContainer debugPanelItemLabel = DebugPanelHelper.Container();
        DebugPanelDataItemLabel label = DebugPanelHelper.Label();
        // The label's title object is destroyed so that only the value text is shown, with a fixed
        // 240 width.
        UnityEngine.Object.Destroy(label.title.gameObject);
        label.layoutElement.preferredWidth = 240f;
        label.text.color = Color.white;

        debugPanelItemLabel.AddItem(label);

        string format = "PartyLevel:{0}";
        debugPanelItemLabel.updateAction = delegate (DebugPanelItemContainer container)
        {
          label.text.text = string.Format(format, MetagameManager.instance.HeroManager.PartyLevel);
        };

        // updateAction is run once right away so the label shows a value as soon as it is added;
        // the same delegate recomputes the text whenever it is invoked again.
        debugPanelItemLabel.updateAction(debugPanelItemLabel);
        debugPanelTab.AddCustomView("PartyLevel", debugPanelItemLabel.gameObject);
      }

      {
        DebugPanelItemContainer debugPanelItemLabel = DebugPanelHelper.Container();
        DebugPanelDataItemLabel label = DebugPanelHelper.Label();
        UnityEngine.Object.Destroy(label.title.gameObject);
        label.layoutElement.preferredWidth = 240f;
        label.text.color = Color.white;

        debugPanelItemLabel.AddItem(label);

        string format = "LuckTotal:{0}";
        debugPanelItemLabel.updateAction = delegate (DebugPanelItemContainer container)
        {
          // Shows the hero manager's total for the "luckMod" category and is built the same way as
          // the PartyLevel readout.
          label.text.text = string.Format(format, MetagameManager.instance.HeroManager.CategoryTotal("luckMod"));
        };

        debugPanelItemLabel.updateAction(debugPanelItemLabel);
        debugPanelTab.AddCustomView("LuckTotal", debugPanelItemLabel.gameObject);
      }





    }
    /// <summary>
    /// Opens the team management screen on the recruit list; its callback receives the original and
    /// final hero lists.
    /// </summary>
    public virtual void LoadTeamManageStore(UITeamManage teamManage, List<Hero> heroes)
    {
      teamManage.SetupUITeamManage("The Prancing Yoni", heroes, delegate (List<Hero> origHeroes, List<Hero> finalHeroes)
      {
        // The recruit result goes to the hero manager first, and only then is the map hero bar
        // redrawn, so the bar reflects the updated roster.
        MetagameManager.instance.HeroManager.AfterRecruit(origHeroes, finalHeroes);
        MonoSingleton<NewMapManagerComponent>.Instance.UpdateMapHeroBar();
      });
      teamManage.OpenWindow(false);
    }

  }
}
