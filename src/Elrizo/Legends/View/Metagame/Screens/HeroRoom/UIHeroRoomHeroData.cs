/*
 * Fills the hero room's detail panel for one hero id: portrait, name and lore, stat values with
 * tooltips, skill icons per rank with their variants, and up to five passive trait icons. Init
 * must run first, since it fetches the Animator and builds the trait slots that SetHero fills.
 * SetHero reads the unit definition and roster data, stores the pointer list that both XP bars
 * draw from, and queues skills whose lock state changed since the rank last seen; UnlockByRankUp
 * later plays those unlocks. The SetAs* methods switch between the select, equipped and locked
 * buttons, and Update closes the panel on Cancel through doneAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIEffects;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {
	public class UIHeroRoomHeroData : MonoBehaviour {
		/// <summary>
		/// Read by fixed index: 0 health, 1 armor, 2 damage (its icon shows the attack type), 3
		/// walk speed, 4 rank; fewer than five entries makes LoadStats throw.
		/// </summary>
		[SerializeField] private List<UIHeroManageStat> stats = new List<UIHeroManageStat>();
		[SerializeField] public Image bigPortrait;
		[SerializeField] public Button doneButton;
		[SerializeField] private Button selectButton;
		[SerializeField] private Button equippedButton;
		[SerializeField] private Button lockedButton;
		[SerializeField] private TextMeshProUGUI heroName;
		[SerializeField] private TextMeshProUGUI heroDescription;
		[SerializeField] private NamedSpriteListAsset attackTypeMapping;

		/// <summary>
		/// One entry per skill row: row 0 shows the default skill, and rows 1 to 3 show the
		/// progression for ranks 1, 2 and 3.
		/// </summary>
		[SerializeField] private List<UIHeroRoomHeroDataSkillLevel> skillLevels;

		[SerializeField] private UIHeroRoomBigXPBar bigXPBar;
		[SerializeField] private UIHeroRoomSmallXPBar smallXPBar;

		[SerializeField] private UIHeroManageTrait traitPrefab;

		[SerializeField] private GameObject frameLegend;
		[SerializeField] private GameObject frameCompanion;

		[SerializeField] private Image bannerImage;

		[SerializeField] private VariantGOActivator kindVariantActivator;
		[SerializeField] private VariantGOActivator stateVariantActivator;
		[SerializeField] private Material lockedMaterial;

		/// <summary>
		/// Five copies of traitPrefab made in Init; any passive trait past the fifth is not shown.
		/// </summary>
		private List<UIHeroManageTrait>          traitSlots;
		private string                           heroId;
		public  Action<string> heroSelected;
		public  Action         doneAction;
		/// <summary>
		/// Pointers to the slot-1 variant of each skill row, trimmed to four for a Legend or two
		/// otherwise; an entry is null where a row has no ability in that slot.
		/// </summary>
		private List<SkillActivityPointer> variants;

		private Animator             animator;
		public  CanvasGroup          canvasGroup;
		private TweenerCore<Color, Color, ColorOptions> flashTween;
		[SerializeField] private Image flashImage;
		/// <summary>
		/// Icons locked at the rank last seen but not locked in the metagame now; cleared on each
		/// SetHero and consumed by UnlockByRankUpCoroutine.
		/// </summary>
		private List<UIHeroManageSkill> skillsToUnlock = new List<UIHeroManageSkill>();
		private          Coroutine      rankUpCoroutine;
		/// <summary>
		/// Either this flag or showingPopup blocks the Cancel-to-close check in Update.
		/// </summary>
		public  bool       isSelectingPortraitTarget;
		public bool showingPopup;
		
		
		/// <summary>
		/// Must run before SetHero: fetches the Animator that SetHero plays, hides the trait
		/// template, clones it five times under the same parent and initialises every skill icon.
		/// </summary>
		public void Init() {
			animator = GetComponent<Animator>();
			traitPrefab.gameObject.SetActive(false);
			traitSlots              = new List<UIHeroManageTrait>();
			for (int i = 0; i < 5; i++) {
				UIHeroManageTrait newTrait = Instantiate(traitPrefab, traitPrefab.transform.parent);
				newTrait.gameObject.SetActive(true);
				
				traitSlots.Add(newTrait);
			}
			
			foreach (var skillLevel in skillLevels) {
				foreach (var skillIcon in skillLevel.variants) {
					skillIcon.Init();
				}
			}
		}

		public string HeroId => heroId;
		/// <summary>
		/// Returns a new list on each call, so callers can reorder or trim it without touching the
		/// panel's own list.
		/// </summary>
		public List<SkillActivityPointer> Variants => variants.ToList();
		
		public Button GetFirstStatButton() {
			return stats[0].GetComponent<Button>();
		}

		public void SetHero(string heroId, bool showFlashOverPortraitImage = false) {
			skillsToUnlock.Clear();
			this.heroId = heroId;
			bigPortrait.sprite = DataHelper.LoadBigPortrait(heroId);
			if (showFlashOverPortraitImage) {
				FlashBigPortraitImage();
			}
			UnitDefinition unitDefinition = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(heroId);
			heroName.SetLocalizableText(LocalizationHelper.UnitNameKey(unitDefinition.name));
			heroDescription.SetLocalizableText(LocalizationHelper.UnitLoreKey(unitDefinition.name));
			LoadStats(unitDefinition);
			LoadSkillsAndTraits(unitDefinition);
			smallXPBar.Show(heroId, variants);
			// The Legend cinematic tag picks both the kind variant here and how many pointers
			// LoadSkillsAndTraits keeps.
			bool isLegend = unitDefinition.cinematicTags.Contains("Legend");
			kindVariantActivator.SetVariant(isLegend? "Legend" : "Companion");
			
			// A hero not yet unlocked shows the Locked variant, and the portrait shine is turned
			// off.
			bool locked = !MetagameManager.instance.Player.HeroRosterManager.IsUnlocked(heroId);
			stateVariantActivator.SetVariant(locked? "Locked" : "Normal");
			bigPortrait.GetComponentInChildren<UIShiny>().enabled = !locked;

			Sprite banner = DataHelper.LoadHeroBanner(heroId);
			if (banner != null) {
				bannerImage.sprite = banner;
				bannerImage.gameObject.SetActive(true);
			} else {
				// A hero without a banner hides the image, and a later hero that has one turns it
				// back on.
				bannerImage.gameObject.SetActive(false);
			}
			
			// Must stay after LoadSkillsAndTraits, which reads the previous rank seen; moving it
			// earlier would compare lock states against the current level instead.
			MetagameManager.instance.Player.HeroRosterManager.SetHeroLastRankSeen(heroId, MetagameManager.instance.Player.HeroRosterManager.GetHeroLevel(heroId));

			// Restarts the Opening animation from time 0 on every call, Refresh included.
			animator.Play("Opening", -1, 0);
		}

		/// <summary>
		/// Snaps the overlay to opaque white and fades its alpha to 0 over 0.2 s; a fade still
		/// running is restarted rather than joined by a second tween.
		/// </summary>
		private void FlashBigPortraitImage() {
			flashImage.color = Color.white;
			if (flashTween == null || !flashTween.IsPlaying()) {
				flashTween = flashImage.DOColor(Color.white.WithA(0), 0.2f);
			}
			else {
				flashTween.Restart();
			}
		}


		private void LoadStats(UnitDefinition unitDefinition) {
			SetStatValue(unitDefinition, "health_max", stats[0]);
			SetStatValue(unitDefinition, "armor_max", stats[1]);
			SetStatValue(unitDefinition, "baseDamage", stats[2]);
			SetStatValue(unitDefinition, "walkSpeed", stats[3]);
			UIHeroManageStat rank = stats[4];
			// The rank slot gets a fixed localized title and description instead of a stat value.
			rank.CreateAndSetupTooltip();
			string rankDescription = LocalizationManager.instance.LocalizeString("HERO_RANK_DESC");
			string heroRank = LocalizationManager.instance.LocalizeString("HERO_RANK");
			rank.tooltip.SetupTooltipContent(heroRank, rankDescription);
			// Replaces the damage icon with the sprite named after the unit's attack type.
			stats[2].icon.sprite = attackTypeMapping.GetSpriteByName(unitDefinition.attackType);
		}

		private void LoadSkillsAndTraits(UnitDefinition unitDefinition) {
			var heroRosterManager = MetagameManager.instance.Player.HeroRosterManager;
		    int level = heroRosterManager.GetHeroLevel(heroId);
		    int lastRankSeen = heroRosterManager.GetHeroLastRankSeen(heroId);

		    // The created hero's dummy unit backs each AbilityInstance, which supplies the AP cost
		    // and tooltip text.
		    var hero = MetagameManager.instance.HeroManager.CreateHero(unitDefinition.id);
			
			// Row 0 holds only the default skill; rows 1 to 3 take skillProgression keys 1, 2 and
			// 3, since levels[levelIndex - 1] equals levelIndex for this array.
			List<List<Ability>> allSkillLevels = new List<List<Ability>>();
			allSkillLevels.Add(new List<Ability>());
			allSkillLevels[0].Add(GetAbility(unitDefinition.defaultSkill));
			List<SkillActivityPointer> skillPointers = new List<SkillActivityPointer>();
			int[] levels = {1,2,3};
			foreach (var levelIndex in levels) {
				var skillLevel = new List<Ability>();
				foreach (var id in unitDefinition.skillProgression[levels[levelIndex - 1]]) {
					skillLevel.Add(GetAbility(id));
				}
				allSkillLevels.Add(skillLevel);
			}

			// A slot with no matching ability gets null from GetValueOrDefault, hides its icon and
			// deco, and keeps a null pointer.
			for (int i = 0; i < skillLevels.Count; i++) {
				var skillLevel = skillLevels[i];
				var abilities = allSkillLevels[i];
				for (int j = 0; j < skillLevel.variants.Count; j++) {
					var icon = skillLevel.variants[j];
					var deco = skillLevel.decos[j];
					var ability = abilities.GetValueOrDefault(j);
					icon.SetActiveSkillIcon(ability != null);
					if (deco != null) {
						deco.gameObject.SetActive(ability != null);
					}
					SkillActivityPointer current = null;
					if (ability != null) {
						current = new SkillActivityPointer(ability.abilityId, null, new AbilityInstance(ability, hero.dummyUnit));
						Sprite sprite = DataHelper.LoadSkillIcon(ability.Icon);
						icon.icon.sprite = sprite;
						icon.SetupCost(current.APCost);
						LocalizationHelper.SkillTooltipInfoData info = LocalizationHelper.SkillTooltipInfo(current);
						string name = info.name;
						string description = info.description;
						icon.CreateAndSetupTooltip();
						icon.tooltip.SetupTooltipContent(name, description, null, new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", current)));
						
						
						icon.SetActiveSkillIcon(true);
						
						// The lock state follows the rank last seen; an icon locked then but not
						// locked in the metagame now is queued so UnlockByRankUp can animate it.
						bool unlockedInRankUp = heroRosterManager.IsSkillVariantLockedInLevel(lastRankSeen, i, j);
						bool unlockedInMetatagme = heroRosterManager.IsSkillVariantLockedInMetagame(heroId, i, j);
						icon.SetLocked(unlockedInRankUp);
						if (unlockedInRankUp && !unlockedInMetatagme) {
							skillsToUnlock.Add(icon);
						}
						
					}

					// Slot 0 of each row is never added, so with four rows of two slots the list
					// holds the slot-1 pointers of rows 0 to 3.
					if (j > 0) {
						skillPointers.Add(current);
					}
				}
			}

			skillPointers.Swap(1,2);

			bool isLegend = hero.unitDefinition.cinematicTags.Contains("Legend");
			// After the swap, a Legend keeps the first four pointers and any other hero the first
			// two.
			variants = skillPointers.Take(isLegend ? 4 : 2).ToList();

			// Traits are the skills that resolve to a known ability, carry the PASSIVE flag and
			// have an icon; unknown ids become null and drop out in the filter.
			var skillsInDef = hero.unitDefinition.skills.Select(s => AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s)).ToArray();
			var filteredSkills = skillsInDef.Where(ability => ability != null &&
			                                                  ability.AbilityBehavior.HasFlag(
				                                                  AbilityBehavior.PASSIVE) &&
			                                                  ability.Icon != null).ToList();
			
			// Slot i shows the i-th trait or is hidden; for example, three traits leave slots 3
			// and 4 hidden.
			for (int i = 0; i < traitSlots.Count; i++) {
				var traitIcon = traitSlots[i];
				var ability = filteredSkills.GetValueOrDefault(i);
				traitIcon.gameObject.SetActive(ability != null);
				if (ability != null) {
					var current = new SkillActivityPointer(ability.abilityId, null, new AbilityInstance(ability, hero.dummyUnit));
					Sprite sprite = DataHelper.LoadSkillIcon(ability.Icon);
					traitIcon.icon.sprite = sprite;
					LocalizationHelper.SkillTooltipInfoData info = LocalizationHelper.SkillTooltipInfo(current);
					string name = info.name;
					string description = info.description;
					traitIcon.CreateAndSetupTooltip();
					traitIcon.tooltip.SetupTooltipContent(name, description);
				}
			}
		}

		private Ability GetAbility(string id) {
			return AbilitiesDefinitions.instance.abilities.GetValueOrDefault(id);
		}

		/// <summary>
		/// A missing stat reads as 0, and values are rounded, so 12.6 shows as 13; the tooltip keys
		/// are built from statId.
		/// </summary>
		public void SetStatValue(UnitDefinition unitDefinition, string statId, UIHeroManageStat stat) {
			int value = Mathf.RoundToInt(unitDefinition.stats.GetValueOrDefault(statId, 0));
			stat.text.SetFinalText(value.ToString());
			
			stat.CreateAndSetupTooltip();
			string description = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey(statId));
			string statTitle = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey(statId));
			stat.tooltip.SetupTooltipContent(statTitle, description);
		}
		
		public void OnSelectHero() {
			heroSelected?.Invoke(heroId);
		}


		/// <summary>
		/// The getter is true only when the select button is both active and interactable, so it
		/// turns false during SetAsEquipping; the setter shows exactly one of select or equipped.
		/// </summary>
		public bool SelectEnabled {
			get => selectButton.gameObject.activeSelf && selectButton.IsInteractable();
			set {
				selectButton.gameObject.SetActive(value); 
				equippedButton.gameObject.SetActive(!value);
			}
		}

		public void ShowBigXPBar() {
			bigXPBar.Show(heroId, variants);
		}

		public void Refresh() {
			SetHero(heroId, true);
		}

		public void Done() {
			doneAction?.Invoke();
		}

		/// <summary>
		/// SetAsLocked, SetAsEquippable and SetAsEquipped each leave exactly one of the three
		/// action buttons active.
		/// </summary>
		public void SetAsLocked() {
			selectButton.gameObject.SetActive(false);
			equippedButton.gameObject.SetActive(false);
			lockedButton.gameObject.SetActive(true);
			UpdateFirstTraitButtonNavigation();
			UpdateBottomStatsButtonNavigation();
		}

		/// <summary>
		/// Acts only while the locked button is shown and has a ComingSoonTooltip child.
		/// </summary>
		public void ShowAchievementTooltip() {
			if (lockedButton.gameObject.activeSelf) {
				var tooltip = lockedButton.GetComponentInChildren<ComingSoonTooltip>();
				if (tooltip != null) {
					tooltip.Show();
				}
			}
		}

		public void SetAsEquippable() {
			selectButton.gameObject.SetActive(true);
			selectButton.interactable = true;
			equippedButton.gameObject.SetActive(false);
			lockedButton.gameObject.SetActive(false);
			UpdateFirstTraitButtonNavigation();
			UpdateBottomStatsButtonNavigation();
		}

		public void SetAsEquipped() {
			// Stops the pulse sound that SetAsEquipping starts.
			MasterAudio.StopAllOfSound("krl_sfx_mapGeneric_skillPulsePH");
			selectButton.gameObject.SetActive(false);
			equippedButton.gameObject.SetActive(true);
			equippedButton.interactable = true;
			lockedButton.gameObject.SetActive(false);
			UpdateFirstTraitButtonNavigation();
			UpdateBottomStatsButtonNavigation();
		}

		/// <summary>
		/// Marks an equip in progress: select stays visible but not interactable, and its shine
		/// stops, until SetAsEquipped.
		/// </summary>
		public void SetAsEquipping() {
			MasterAudio.PlaySound("krl_sfx_mapGeneric_skillPulsePH");
			selectButton.interactable = false;
			selectButton.GetComponent<UIShiny>().Stop();
			UpdateFirstTraitButtonNavigation();
			UpdateBottomStatsButtonNavigation();
		}

		private void UpdateFirstTraitButtonNavigation() {
		}

		private void UpdateBottomStatsButtonNavigation() {
		}

		/// <summary>
		/// Stops any running sequence so that two never overlap, and starts a new one only when
		/// SetHero queued skills.
		/// </summary>
		public void UnlockByRankUp() {
			if (rankUpCoroutine != null) {
				StopCoroutine(rankUpCoroutine);
			}
			if (skillsToUnlock.Count > 0) {
				rankUpCoroutine = StartCoroutine(UnlockByRankUpCoroutine());
			}
		}

		/// <summary>
		/// Timeline: wait 0.2 s, play the promote sound and portrait shine, wait 0.8 s, then unlock
		/// one skill every 3 s; two queued skills unlock at 1 s and 4 s.
		/// </summary>
		private IEnumerator UnlockByRankUpCoroutine() {
			yield return new WaitForSeconds(0.2f);
			MasterAudio.PlaySound("krl_sfx_mapGeneric_heroPromote");
			bigPortrait.GetComponentInChildren<UIShiny>().Play();
			yield return new WaitForSeconds(0.8f);
			
			// Iterates a copy because SetHero clears skillsToUnlock, which can happen while this
			// coroutine waits.
			var toUnlock = skillsToUnlock.ToList();
			foreach (UIHeroManageSkill skill in toUnlock) {
				skill.Unlock();
				yield return new WaitForSeconds(3);
			}
		}
		
		public void SelectDefaultUIElement() {
			StartCoroutine(DelaySelect(doneButton.gameObject)); // {FT-1129} The doneButton should be the default button to select
		}
		
		/// <summary>
		/// Waits for the end of the frame before setting the EventSystem selection.
		/// </summary>
		IEnumerator DelaySelect(GameObject select) {
			yield return new WaitForEndOfFrame();
			EventSystem.current.SetSelectedGameObject(select);
		}

		/// <summary>
		/// True only at alpha exactly 1, so a panel mid-fade counts as closed.
		/// </summary>
		public bool IsWindowOpen() {
			return canvasGroup.alpha == 1;
		}

		public void Update() {
			if (IsWindowOpen() &&
			    Input.GetButtonDown("Cancel") && 
			    !isSelectingPortraitTarget && 
			    !showingPopup
			    ) {
				Done();
			}
		}

		[Serializable]
		public class UIHeroRoomHeroDataSkillLevel {
			public List<UIHeroManageSkill> variants;
			public List<RectTransform> decos;
		}
	}
}
