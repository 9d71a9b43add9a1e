/*
 * Runs the map's hero management window. UIHeroManage registers itself with the UI manager under
 * "map_heroes_admin" in Awake. It receives a hero and its portrait through SetupHeroData, and
 * shows or hides its content through OpenWindow and CloseWindow, which normally notify the UI
 * manager first. The hero is shown either through one heroData view or, when that field is
 * unassigned, through separate left and right panel components, and several methods branch on that
 * choice. While open, the window stops map camera dragging and adds a "HERO" debug tab that
 * changes the hero's health, modifiers and stats. Promotion goes through the skill chooser, where
 * a pick levels the hero up, saves, refreshes and plays a sound and an animation.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using static Elrizo.Legends.Model.Metagame.SerializableAbilityContext;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHeroManage : MonoBehaviour, IUIWindow, ICancelHandler, IEventSystemHandler
{
	/// <summary>
	/// The window starts hidden, with content off and alpha 0, so it appears only through
	/// OpenPanel. The visibility matrix lists the heroes bar and the inventory under onShowWindow.
	/// The hide list stays empty unless an AdventureMetagameManager is found in the scene, and only
	/// then does it name those two windows.
	/// </summary>
	private void Awake()
	{
		this.content.gameObject.SetActive(false);
		this.canvasGroup = base.GetComponent<CanvasGroup>();
		this.canvasGroup.alpha = 0f;
		global::Elrizo.Legends.View.Map.Screens.UIManager instance = global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.Screens.UIManager>.Instance;
		global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix visibilityMatrix = new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix
		{
			onShowWindow = new List<KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>>
			{
				new KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(true, true)),
				new KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>("map_inventory", new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(true, true))
			},
			onHideWindow = new List<KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>>()
		};
		if (UnityEngine.Object.FindObjectOfType<AdventureMetagameManager>() != null)
		{
			visibilityMatrix.onHideWindow = new List<KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>>
			{
				new KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(false, false)),
				new KeyValuePair<string, global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>("map_inventory", new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(false, false))
			};
		}
		instance.RegisterWindow("map_heroes_admin", this, false, true, new global::Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix?(visibilityMatrix), 0);
	}

	/// <summary>
	/// Only the combined heroData view is wired here. Its doneAction closes through
	/// CloseWindow(false), so the UI manager is notified as well. The split-panel layout is
	/// initialised in SetupHeroData instead.
	/// </summary>
	private void Start()
	{
		if (this.heroData != null)
		{
			this.heroData.doneAction = delegate()
			{
				this.CloseWindow(false);
			};
			this.heroData.Init();
		}
	}

	public global::Elrizo.Legends.Model.Metagame.Heroes.Hero CurrentHero
	{
		get
		{
			return this.hero;
		}
	}

	/// <summary>
	/// activeSelf ignores parent objects, so this can be true while a parent is inactive, whereas
	/// ClosePanel checks activeInHierarchy.
	/// </summary>
	public bool IsOpen()
	{
		return this.content.activeSelf;
	}

	/// <summary>
	/// This must run before OpenWindow, because OpenPanel and CheckLevelUpAvailable read this.hero.
	/// With heroData assigned, the hero goes there. Otherwise the left panel gets the hero, and the
	/// right panel is Init-ed before receiving it. portraitComponent and heroMapPortrait end up
	/// holding the same portrait.
	/// </summary>
	public void SetupHeroData(global::Elrizo.Legends.Model.Metagame.Heroes.Hero hero, MapHeroBarPortraitComponent portraitComponent)
	{
		this.portraitComponent = portraitComponent;
		this.hero = hero;
		if (this.heroData != null)
		{
			this.heroData.SetHero(hero, false, null);
		}
		else
		{
			this.leftPanelData.SetupHeroData(hero, portraitComponent, false);
			this.rightPanelData.Init();
			this.rightPanelData.SetupHeroData(hero, portraitComponent, false);
		}
		this.heroMapPortrait = portraitComponent;
	}

	/// <summary>
	/// Camera dragging is turned off only if the map manager instance is valid, and ClosePanel
	/// turns it back on. In the split-panel layout the right panel is snapped to
	/// rightPanelInitialXPos and then tweened with DOTween to rightPanelTargetXPos over 0.3
	/// seconds. Any existing HERO debug tab is removed before AddDebugPanel builds it again.
	/// </summary>
	private void OpenPanel()
	{
		if (global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.NewMapManagerComponent>.IsInstanceValid)
		{
			global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.NewMapManagerComponent>.Instance.activeCamera.draggingAllowed = false;
		}
		this.content.SetActive(true);
		this.canvasGroup.alpha = 1f;
		this.CheckLevelUpAvailable();
		if (this.heroData == null)
		{
			this.rightPanel.anchoredPosition = new Vector2(this.rightPanelInitialXPos, this.rightPanel.anchoredPosition.y);
			this.rightPanel.DOAnchorPosX(this.rightPanelTargetXPos, 0.3f, false);
		}
		DebugPanelController.GetDebugPanel().RemoveTab("HERO");
		this.AddDebugPanel();
	}

	/// <summary>
	/// Sets one of three promote button states, and every state shows the required star count. If
	/// the hero is affordable, the button is shown, interactable and shining, with the orb icon on.
	/// If the hero is at top level, the button is hidden and its effect stopped. Otherwise the
	/// button is shown but not interactable. For example, 3 stars against 5 needed, below top
	/// level, gives a visible but disabled button.
	/// </summary>
	private void CheckLevelUpAvailable()
	{
		int starsNeeded = global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.GuildManager.StarsNeededToLevelUpHero(this.hero);
		UIHeroPromoteButton component = this.promoteButton.GetComponent<UIHeroPromoteButton>();
		component.SetVisibleStars(starsNeeded);
		if (this.CanLevelUpHero(this.hero))
		{
			this.promoteButton.GetComponent<global::Coffee.UIEffects.UIShiny>().Play(true);
			this.promoteButton.gameObject.SetActive(true);
			this.promoteButton.interactable = true;
			component.SetEnableOrbIcon(true);
			return;
		}
		if (this.hero.CheckReachedTopLevel())
		{
			this.promoteButton.gameObject.SetActive(false);
			this.promoteButton.GetComponent<global::Coffee.UIEffects.UIShiny>().Stop(true);
			component.SetEnableOrbIcon(false);
			return;
		}
		this.promoteButton.GetComponent<global::Coffee.UIEffects.UIShiny>().Stop(true);
		this.promoteButton.gameObject.SetActive(true);
		this.promoteButton.interactable = false;
		component.SetEnableOrbIcon(false);
	}

	/// <summary>
	/// Each debug closure reads this.hero when it runs rather than when it is built, and then calls
	/// RefreshPanels, which goes through heroData.
	/// </summary>
	private void AddDebugPanel()
	{
		DebugPanelTab debugPanel = DebugPanelController.GetDebugPanel().AddTab("HERO", false);
		debugPanel.genericPanel.AddButton("HEAL", delegate(DebugPanelButton button)
		{
			this.hero.DoHeal(1000f);
			this.RefreshPanels(null);
		}, null);
		debugPanel.genericPanel.AddButton("DAMAGE", delegate(DebugPanelButton button)
		{
			this.hero.DoDamage(1f);
			this.RefreshPanels(null);
		}, null);
		// BUFF ADDER lists every modifier definition id, sorted by id, and GO adds the selected
		// one with the typed duration.
		debugPanel.AddToggableCustomView("BUFF ADDER", "BUFF", delegate()
		{
			DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
			debugPanelItemContainer.title.text = "AddBuff";
			DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
			debugPanelItemContainer.AddItem(dropdown);
			dropdown.dropdown.options = (from modifier in global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.HeroManager.GetModifierDefinitions()
			orderby modifier.id
			select modifier.id).ToList<string>();
			dropdown.title.text = "Modifier";
			DebugPanelDataItemString durationText = DebugPanelHelper.String();
			durationText.title.text = "Duration";
			durationText.text.text = "0";
			debugPanelItemContainer.AddItem(durationText);
			DebugPanelDataItemButton debugPanelDataItemButton = DebugPanelHelper.Button("GO");
			debugPanelDataItemButton.title.text = "";
			debugPanelItemContainer.AddItem(debugPanelDataItemButton);
			debugPanelDataItemButton.button.onClick.AddListener(delegate
			{
				string modifierId = dropdown.dropdown.options[dropdown.dropdown.value];
				int duration;
				// When the text does not parse, TryParse leaves duration at 0, which matches the
				// field's starting text.
				int.TryParse(durationText.text.text, out duration);
				this.hero.AddModifier(modifierId, duration, null);
				this.RefreshPanels(null);
			});
			return debugPanelItemContainer.gameObject;
		});
		debugPanel.AddToggableCustomView("BUFF REMOVER", "BUFF", delegate()
		{
			DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
			debugPanelItemContainer.title.text = "RemoveBuff";
			DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
			debugPanelItemContainer.AddItem(dropdown);
			// The options follow hero.modifiers in list order, so the dropdown index maps directly
			// to hero.modifiers[index].
			dropdown.dropdown.options = (from modifier in this.hero.modifiers
			select modifier.modifier.id).ToList<string>();
			dropdown.title.text = "Modifier";
			DebugPanelDataItemButton button = DebugPanelHelper.Button("GO");
			button.title.text = "";
			debugPanelItemContainer.AddItem(button);
			button.button.onClick.AddListener(delegate
			{
				MapHeroModifierInstance mapHeroModifierInstance = this.hero.modifiers[dropdown.dropdown.value];
				this.hero.RemoveModifier(mapHeroModifierInstance);
				// After a removal, the options are rebuilt and the selection reset to the first
				// entry so that the index still lines up with the list.
				dropdown.dropdown.options = (from mod in this.hero.modifiers
				select mod.modifier.id).ToList<string>();
				dropdown.dropdown.SelectItem(0);
				this.RefreshPanels(null);
			});
			// GO is non-interactable while the hero has no modifiers, so no index lookup is
			// offered on an empty list.
			debugPanelItemContainer.updateAction = delegate(DebugPanelItemContainer container)
			{
				button.button.interactable = (this.hero.modifiers.Count > 0);
			};
			return debugPanelItemContainer.gameObject;
		});
		// UP and DOWN call ApplyStatOverride with +1 or -1, while UP_0 and DOWN_0 call
		// ApplyStatOverrideLimited with the same steps, on one of four fixed stat keys.
		debugPanel.AddToggableCustomView("STAT MOD", delegate()
		{
			DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
			debugPanelItemContainer.title.text = "Stat Mod";
			DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
			debugPanelItemContainer.AddItem(dropdown);
			dropdown.dropdown.options = (from s in new string[]
			{
				"armor_max",
				"baseDamage",
				"walkSpeed",
				"health_max"
			}
			select s).ToList<string>();
			dropdown.title.text = "Stat";
			DebugPanelDataItemButton debugPanelDataItemButton = DebugPanelHelper.Button("DOWN");
			debugPanelDataItemButton.title.text = "";
			debugPanelItemContainer.AddItem(debugPanelDataItemButton);
			debugPanelDataItemButton.button.onClick.AddListener(delegate
			{
				string stat = dropdown.dropdown.options[dropdown.dropdown.value];
				this.hero.ApplyStatOverride(stat, -1);
				this.RefreshPanels(null);
			});
			DebugPanelDataItemButton debugPanelDataItemButton2 = DebugPanelHelper.Button("UP");
			debugPanelDataItemButton2.title.text = "";
			debugPanelItemContainer.AddItem(debugPanelDataItemButton2);
			debugPanelDataItemButton2.button.onClick.AddListener(delegate
			{
				string stat = dropdown.dropdown.options[dropdown.dropdown.value];
				this.hero.ApplyStatOverride(stat, 1);
				this.RefreshPanels(null);
			});
			DebugPanelDataItemButton debugPanelDataItemButton3 = DebugPanelHelper.Button("DOWN_0");
			debugPanelDataItemButton3.title.text = "";
			debugPanelItemContainer.AddItem(debugPanelDataItemButton3);
			debugPanelDataItemButton3.button.onClick.AddListener(delegate
			{
				string stat = dropdown.dropdown.options[dropdown.dropdown.value];
				this.hero.ApplyStatOverrideLimited(stat, -1);
				this.RefreshPanels(null);
			});
			DebugPanelDataItemButton debugPanelDataItemButton4 = DebugPanelHelper.Button("UP_0");
			debugPanelDataItemButton4.title.text = "";
			debugPanelItemContainer.AddItem(debugPanelDataItemButton4);
			debugPanelDataItemButton4.button.onClick.AddListener(delegate
			{
				string stat = dropdown.dropdown.options[dropdown.dropdown.value];
				this.hero.ApplyStatOverrideLimited(stat, 1);
				this.RefreshPanels(null);
			});
			return debugPanelItemContainer.gameObject;
		});
		debugPanel.AddToggableCustomView("CONTEXT", delegate()
		{
			DebugPanelItemContainer debugPanelItemContainer = DebugPanelHelper.Container();
			DebugPanelDataItemScrollableLabelTMP label = DebugPanelHelper.ScrollableLabelTMP();
			label.title.text = "CONTEXT";
			label.layoutElement.minWidth = 700f;
			label.layoutElement.minHeight = 400f;
			label.text.color = Color.white;
			debugPanelItemContainer.AddItem(label);
			// Rebuilds the label with one "key - value" line per context entry; for example, key
			// "x" with string value "3" gives "x - 3\n". It is invoked once right away so the
			// label is filled when the view is created.
			debugPanelItemContainer.updateAction = delegate(DebugPanelItemContainer container)
			{
				StringBuilder stringBuilder = new StringBuilder();
				foreach (KeyValuePair<string, SerializableAbilityContextItem> keyValuePair in this.hero.heroDefinition.context.datas)
				{
					stringBuilder.AppendFormat("{0} - {1}\n", keyValuePair.Key, keyValuePair.Value.AsString());
				}
				label.text.text = stringBuilder.ToString();
			};
			debugPanelItemContainer.updateAction(debugPanelItemContainer);
			return debugPanelItemContainer.gameObject;
		});
	}

	/// <summary>
	/// Returns early when the content is already inactive in the hierarchy, so a repeated close
	/// leaves the camera and debug panel untouched. Besides hiding the content, it turns off the
	/// canvas group's interactivity and raycast blocking and removes the HERO tab.
	/// </summary>
	private void ClosePanel()
	{
		if (!this.content.activeInHierarchy)
		{
			return;
		}
		if (global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.NewMapManagerComponent>.IsInstanceValid)
		{
			global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.NewMapManagerComponent>.Instance.activeCamera.draggingAllowed = true;
		}
		this.content.SetActive(false);
		this.canvasGroup.alpha = 0f;
		this.canvasGroup.interactable = false;
		this.canvasGroup.blocksRaycasts = false;
		DebugPanelController.GetDebugPanel().RemoveTab("HERO");
	}

	/// <summary>
	/// A hero at top level can never level up. Otherwise the guild's stars must reach the
	/// requirement, checked with &gt;=, so 5 stars against 5 needed is true and 4 is false. Nothing
	/// is spent here.
	/// </summary>
	public bool CanLevelUpHero(global::Elrizo.Legends.Model.Metagame.Heroes.Hero theHero)
	{
		if (theHero.CheckReachedTopLevel())
		{
			return false;
		}
		int stars = global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.GuildManager.Stars;
		int starsNeeded = global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.GuildManager.StarsNeededToLevelUpHero(theHero);
		return stars >= starsNeeded;
	}

	/// <summary>
	/// variantSelected is passed on to heroData.Refresh. Promotion passes the chosen AbilityId, and
	/// the debug actions pass null.
	/// </summary>
	public void RefreshPanels(string variantSelected = null)
	{
		this.heroData.Refresh(variantSelected);
	}

	/// <summary>
	/// Only touches the split-panel left panel, and does nothing when that panel is unassigned.
	/// </summary>
	public void RefreshModifiers()
	{
		if (this.leftPanelData != null)
		{
			this.leftPanelData.RefreshModifiers(this.hero);
		}
	}

	/// <summary>
	/// Setting justOpenThisWindow skips the UI manager's OnShowWindow call, but the panel opens
	/// either way. CloseWindow mirrors this with OnHideWindow.
	/// </summary>
	public void OpenWindow(bool justOpenThisWindow = false)
	{
		if (!justOpenThisWindow)
		{
			global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnShowWindow(this);
		}
		this.OpenPanel();
	}

	public void CloseWindow(bool justCloseThisWindow = false)
	{
		if (!justCloseThisWindow)
		{
			global::Elrizo.Legends.Utils.MonoSingleton<global::Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnHideWindow(this);
		}
		this.ClosePanel();
	}

	public bool IsWindowOpen()
	{
		return this.content.gameObject.activeSelf;
	}

	/// <summary>
	/// The setter fetches the CanvasGroup again and sets raycast blocking and interactivity
	/// together with the stored flag. The getter returns only the stored flag.
	/// </summary>
	public bool IsInteractable
	{
		get
		{
			return this._isInteractable;
		}
		set
		{
			CanvasGroup component = base.GetComponent<CanvasGroup>();
			component.blocksRaycasts = value;
			component.interactable = value;
			this._isInteractable = value;
		}
	}

	/// <summary>
	/// Returns the promote button only when the current run is the tutorial, the tutorial still
	/// needs playing and the button is interactable. In every other case it returns the assigned
	/// firstSelected.
	/// </summary>
	public GameObject FirstSelected
	{
		get
		{
			if (!global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial() || !global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial() || !this.promoteButton.interactable)
			{
				return this.firstSelected;
			}
			return this.promoteButton.gameObject;
		}
		set
		{
			this.firstSelected = value;
		}
	}

	/// <summary>
	/// Cancel input closes the window by the same CloseWindow(false) path as heroData's doneAction.
	/// </summary>
	public void OnCancel(BaseEventData eventData)
	{
		this.CloseWindow(false);
	}

	/// <summary>
	/// The promote button's handler: opens the skill chooser on the choices of the hero's next
	/// level (the skill slot whose progression level follows the hero's) and keeps the button off
	/// until the chooser answers through the promote callbacks. With the mod manager running, the
	/// callbacks that play a mod's promote sound are used.
	/// </summary>
	public void OnPressPromote()
	{
		this.promoteButton.interactable = false;
		if (ModManager.instance != null)
		{
			this.skillChooser.skillSelectedAction = this.OnPromoteSkillSelectedWithModSound;
			this.skillChooser.closedAction = this.OnPromoteSkillChooserClosedWithModSound;
		}
		else
		{
			this.skillChooser.skillSelectedAction = this.OnPromoteSkillSelected;
			this.skillChooser.closedAction = this.OnPromoteSkillChooserClosed;
		}
		// RoundToInt turns a stat such as 2.9999 into 3, so configs for level 4 are requested.
		int level = Mathf.RoundToInt(this.hero.stats.GetStatValue("level"));
		this.skillChooser.Show(this.heroData.GetSkillConfigs(level + 1));
	}

	/// <summary>
	/// The level-up is applied and saved before RefreshPanels and CheckLevelUpAvailable read the
	/// new state. CheckLevelUpAvailable can turn the just re-enabled button off again if too few
	/// stars remain. Both callbacks are cleared before Hide, so none stays attached to the chooser.
	/// </summary>
	private void OnPromoteSkillSelected(UIHeroManageSkillVariant.SkillConfig config)
	{
		this.promoteButton.interactable = true;
		global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.GuildManager.LevelUpHero(this.hero, config.skillPointer.AbilityId);
		global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.SaveGameManager.Save();
		this.RefreshPanels(config.skillPointer.AbilityId);
		this.CheckLevelUpAvailable();
		this.skillChooser.skillSelectedAction = null;
		this.skillChooser.closedAction = null;
		this.skillChooser.Hide();
		// Without a sound config, or without a "promote" entry in it, no sound is played.
		string soundName = (this.hero.unitDefinition.soundConfig != null) ? global::Elrizo.Legends.Utils.CollectionExtensions.GetValueOrDefault<string, string>(this.hero.unitDefinition.soundConfig.soundClips, "promote", null) : null;
		if (soundName != null)
		{
			MasterAudio.PlaySound(soundName, 1f, default(float?), 0f, null, null, false, false);
		}
		// The animation receives the unit definition's level stat, rounded and read after
		// LevelUpHero has run.
		this.heroData.PlayPromoteAnimation(Mathf.RoundToInt(this.hero.unitDefinition.stats["level"]));
	}

	/// <summary>
	/// Cancelling the chooser only re-enables the button and detaches both callbacks, so the hero
	/// is not levelled.
	/// </summary>
	private void OnPromoteSkillChooserClosed()
	{
		this.promoteButton.interactable = true;
		this.skillChooser.skillSelectedAction = null;
		this.skillChooser.closedAction = null;
	}

	/// <summary>
	/// Follows the same steps as OnPromoteSkillSelected except for the sound. A mod "promote" sound
	/// file found on disk for the unit's uniqueId is played first. Without a uniqueId or such a
	/// file, it falls back to the sound config clip.
	/// </summary>
	private void OnPromoteSkillSelectedWithModSound(UIHeroManageSkillVariant.SkillConfig config)
	{
		this.promoteButton.interactable = true;
		global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.GuildManager.LevelUpHero(this.hero, config.skillPointer.AbilityId);
		global::Elrizo.Legends.Model.Metagame.MetagameManager.instance.SaveGameManager.Save();
		this.RefreshPanels(config.skillPointer.AbilityId);
		this.CheckLevelUpAvailable();
		this.skillChooser.skillSelectedAction = null;
		this.skillChooser.closedAction = null;
		this.skillChooser.Hide();
		if (this.hero.unitDefinition.uniqueId != null && File.Exists(ModManager.GetSoundPath("promote", this.hero.unitDefinition.uniqueId)))
		{
			ModManager.instance.PlaySound("promote", this.hero.unitDefinition.uniqueId);
		}
		else
		{
			string soundName = (this.hero.unitDefinition.soundConfig != null) ? global::Elrizo.Legends.Utils.CollectionExtensions.GetValueOrDefault<string, string>(this.hero.unitDefinition.soundConfig.soundClips, "promote", null) : null;
			if (soundName != null)
			{
				MasterAudio.PlaySound(soundName, 1f, default(float?), 0f, null, null, false, false);
			}
		}
		this.heroData.PlayPromoteAnimation(Mathf.RoundToInt(this.hero.unitDefinition.stats["level"]));
	}

	/// <summary>
	/// Behaves exactly like OnPromoteSkillChooserClosed.
	/// </summary>
	private void OnPromoteSkillChooserClosedWithModSound()
	{
		this.promoteButton.interactable = true;
		this.skillChooser.skillSelectedAction = null;
		this.skillChooser.closedAction = null;
	}

	/// <summary>
	/// Set in SetupHeroData to the portrait that opened the window.
	/// </summary>
	[HideInInspector]
	public MapHeroBarPortraitComponent heroMapPortrait;

	/// <summary>
	/// Although public, this is overwritten in Awake with this object's own CanvasGroup.
	/// </summary>
	public CanvasGroup canvasGroup;

	private global::Elrizo.Legends.Model.Metagame.Heroes.Hero hero;

	public TextMeshProUGUI heroName;

	public Button promoteButton;

	public TextMeshProUGUI xpValues;

	public RectTransform leftPanel;

	public RectTransform rightPanel;

	public UIHeroManageLeftPanel leftPanelData;

	public UIHeroManageRightPanel rightPanelData;

	public UIHeroManageSkillChooser skillChooser;

	private MapHeroBarPortraitComponent portraitComponent;

	/// <summary>
	/// When assigned, the combined view is used, and SetupHeroData and OpenPanel skip the left and
	/// right panel fields.
	/// </summary>
	public UIMapHeroRoomHeroData heroData;

	public GameObject content;

	/// <summary>
	/// Anchored X start and end of the right panel's slide-in, used only when heroData is
	/// unassigned.
	/// </summary>
	public float rightPanelInitialXPos;

	public float rightPanelTargetXPos;

	private bool _isInteractable;

	public GameObject firstSelected;
}
