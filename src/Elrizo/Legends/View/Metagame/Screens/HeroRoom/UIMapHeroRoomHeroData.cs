/*
 * Fills a hero room panel with one hero's data: portrait, name and lore, stat numbers, life and
 * armor bars, skill widgets per level, passive traits and four skill-variant slots. Init must run
 * first, because it clones the five trait slots and four variant slots that LoadSkillsAndTraits
 * later fills. SetHero, and Refresh, which repeats it for the stored hero, reads the hero, its
 * unit definition, the ability table and the player's roster, and writes the results to the
 * widgets. LoadSkillsAndTraits also builds the variants list that the XP bars and the Variants
 * property hand out. Promotion feedback is a separate timed coroutine that ends in the Promote
 * animator state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIEffects;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace  Elrizo.Legends.View.Metagame.Screens.HeroRoom
{
	public class UIMapHeroRoomHeroData : MonoBehaviour
	{
		[SerializeField]
		public Image bigPortrait;
		[SerializeField]
		private GameObject lockedImage;
		[SerializeField]
		private TextMeshProUGUI heroName;
		[SerializeField]
		private TextMeshProUGUI heroDescription;
		[SerializeField]
		private NamedSpriteListAsset attackTypeMapping;
		[SerializeField]
		private List<UIHeroRoomHeroDataSkillLevel> skillLevels;
		[SerializeField]
		private UIHeroRoomBigXPBar bigXPBar;
		[SerializeField]
		private UIHeroRoomSmallXPBar smallXPBar;
		[SerializeField]
		private UIHeroManageTrait traitPrefab;
		[SerializeField]
		private GameObject frameLegend;
		[SerializeField]
		private GameObject frameCompanion;
		[SerializeField]
		private Image bannerImage;
		[SerializeField]
		private VariantGOActivator kindVariantActivator;
		/// <summary>
		/// Five clones of traitPrefab made by Init, so a hero with more passive traits shows only
		/// the first five.
		/// </summary>
		private List<UIHeroManageTrait> traitSlots;
		[Serializable]
		public class UIHeroRoomHeroDataSkillLevel
		{
			public List<UIHeroManageSkill> variants;
			public List<RectTransform> decos;
		}
		private string heroId;
		private Hero hero;
		
		[SerializeField] 
		private List<UIHeroManageStat> stats = new List<UIHeroManageStat>();
		
		[FormerlySerializedAs("shieldsImages")] 
		public List<Sprite> shieldsImagesCompanion = new List<Sprite>(3);
		public List<Sprite> shieldsImagesLegend = new List<Sprite>(3);
		/// <summary>
		/// Indexed by the promoted level minus one in PlayPromoteAnimation.
		/// </summary>
		public List<Image> shieldsOverVariantImages = new List<Image>(3);

		public Action<string> heroSelected;
		public Action doneAction;

		/// <summary>
		/// Assigned by LoadSkillsAndTraits. It can hold null entries for slots that got no pointer.
		/// </summary>
		private List<SkillActivityPointer> variants;
		private Animator animator;
		public CanvasGroup canvasGroup;
		public Image starsShield;
		public MapHeroBarPortraitModifiers heroModifiers;
		
		public PointLifebarSplitControllerGame healthBar;
		public PointLifebarSplitControllerGame armorBar;
		public VariantGOActivator lifebarVariantActivator;

		[SerializeField]
		private UIHeroManageSkillVariant skillVariantPrefab;

		private Tweener flashTween;

		[SerializeField]
		private Image flashImage;

		private List<UIHeroManageSkillVariant> skillVariants;

		/// <summary>
		/// Must run once before SetHero. Each clone is parented next to its prefab.
		/// </summary>
		public void Init()
		{
			animator = GetComponent<Animator>();
			// The template stays hidden, and only the clones made below show traits.
			traitPrefab.gameObject.SetActive(false);
			traitSlots = new List<UIHeroManageTrait>();

			for (int i = 0; i < 5; i++)
			{
				var trait = Instantiate(traitPrefab, traitPrefab.transform.parent);
				trait.gameObject.SetActive(true);
				
				traitSlots.Add(trait);
			}

			foreach (var skillLvl in skillLevels)
			{
				foreach (var skill in skillLvl.variants)
				{
					skill.Init();
				}
			}

			skillVariants = new List<UIHeroManageSkillVariant>();

			for (int i = 0; i < 4; i++)
			{
				var variantSlot = Instantiate(skillVariantPrefab, skillVariantPrefab.transform.parent);
				variantSlot.gameObject.SetActive(true);
				// Slots 0 and 1 are initialised with -1, and slots 2 and 3 with their own index.
				variantSlot.Init(i < 2 ? -1 : i);

				skillVariants.Add(variantSlot);
			}
		}

		public string HeroId => heroId;

		/// <summary>
		/// Returns a new list on each call, so callers cannot change the stored one.
		/// </summary>
		public List<SkillActivityPointer> Variants => variants.ToList();
		
		public void SetHero(Hero hero, bool refreshPanel = false, string variantSelected = null)
		{
			// Puts the animator at the first frame of BeforePromote on every call, refreshes
			// included.
			animator?.Play("BeforePromote", -1, 0);
			heroId = hero.unitDefinition.uniqueId;
			this.hero = hero;

			bigPortrait.sprite = DataHelper.LoadBigPortrait(heroId);
			FlashBigPortraitImage();
			
			var definition = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(heroId);
			LocalizationComponent.SetLocalizableText(heroName, LocalizationHelper.UnitNameKey(definition.name));
			LocalizationComponent.SetLocalizableText(heroDescription, LocalizationHelper.UnitLoreKey(definition.name));

			LoadStats(hero);
			LoadSkillsAndTraits(hero, variantSelected);
			// Must come after LoadSkillsAndTraits, which assigns variants.
			smallXPBar.Show(heroId, variants);

			var legend = definition.cinematicTags.Contains("Legend");
			kindVariantActivator.SetVariant(legend ? "Legend" : "Companion");
			
			var modifiers = heroModifiers;
			if (modifiers != null)
			{
				modifiers.hero = hero;
				modifiers.InitTooltipsContent();
				modifiers.RefreshModifiers();
			}

			// A level-2 hero uses entry 1 of the companion list, replaced by entry 1 of the legend
			// list when the definition has the Legend tag.
			var lvl = Mathf.RoundToInt(hero.unitDefinition.stats["level"]);
			starsShield.sprite = shieldsImagesCompanion[lvl - 1];

			if (legend)
			{
				starsShield.sprite = shieldsImagesLegend[lvl - 1];
			}

			var isLocked = !MetagameManager.instance.Player.HeroRosterManager.IsUnlocked(heroId);
			lockedImage.SetActive(isLocked);
			
			// A hero not yet unlocked shows the lock image and gets no shine effect.
			bigPortrait.GetComponentInChildren<UIShiny>().enabled = !isLocked;

			var banner = DataHelper.LoadHeroBanner(heroId);
			if (banner != null)
			{
				bannerImage.sprite = banner;
				bannerImage.gameObject.SetActive(true);
			}
			else
			{
				// A hero without a banner hides the image. It is shown again when a hero with a
				// banner is shown later in this panel.
				bannerImage.gameObject.SetActive(false);
			}

			// Refresh passes true, so a refresh does not replay Opening.
			if (!refreshPanel)
			{
				animator.Play("Opening", -1, 0);
			}
		}

		/// <summary>
		/// Sets the overlay to opaque white and fades its alpha to 0 over 0.2 seconds. A fade that
		/// is still playing is restarted rather than stacked with a second tween, and a finished
		/// one is replaced by a new tween.
		/// </summary>
		private void FlashBigPortraitImage()
		{
			flashImage.color = Color.white;
			if (flashTween == null || !flashTween.IsPlaying())
			{
				flashTween = flashImage.DOColor(Color.white.WithA(0), 0.2f);
			}
			else
			{
				flashTween.Restart();
			}
		}

		private void LoadStats(Hero hero)
		{
			SetStatValue(hero, "health_max", stats[0]);
			SetStatValue(hero, "armor_max", stats[1]);
			SetStatValue(hero, "baseDamage", stats[2]);
			SetStatValue(hero, "walkSpeed", stats[3]);
			
			stats[2].icon.sprite = attackTypeMapping.GetSpriteByName(hero.unitDefinition.attackType);

			// The health bar gets current health, max health and the max-health offset.
			int healthMax = (int) hero.stats.GetStatValue("health_max");
			int health = (int) hero.stats.GetStatValue("health");
			int healhMaxBuff = (int) hero.GetStatOffset("health_max");
			healthBar.Refresh(health, healthMax, healhMaxBuff,false);
			
			int armorMax = (int) hero.stats.GetStatValue("armor_max");
			int armor = (int) hero.stats.GetStatValue("armor");
			int armorBuff = 0;
			// The armor bar is drawn full, with max armor as both the current and the max value
			// and no buff.
			armorBar.Refresh(armorMax, armorMax, armorBuff,false);

			// Heroes with zero max armor hide the armor bar and switch the life bar layout.
			armorBar.gameObject.SetActive(armorMax > 0);
			lifebarVariantActivator.SetVariant(armorMax > 0 ? "WithArmor" : "WithoutArmor");

		}

		/// <summary>
		/// Works in three passes: the per-row skill widgets, then the trait slots, then the four
		/// variant slots. The first pass records which widget shows each ability id, and the third
		/// pass reads those widgets' positions.
		/// </summary>
		private void LoadSkillsAndTraits(Hero hero, string variantSelected = null)
		{
			var heroRosterManager = MetagameManager.instance.Player.HeroRosterManager;
			
			// Row 0 holds only the default skill, and rows 1 to 3 hold skill progression levels 1
			// to 3, so skillLevels may have at most four entries.
			List<List<Ability>> skillLevelAbilities = new List<List<Ability>>();
			skillLevelAbilities.Add(new List<Ability>());
			skillLevelAbilities[0].Add(GetAbility(hero.unitDefinition.defaultSkill));

			List<SkillActivityPointer> playerSkillVariants = new List<SkillActivityPointer>();
			
			int[] levels = new int[] {1, 2, 3};

			Dictionary<string, UIHeroManageSkill> variantSlotBySkillId = new Dictionary<string, UIHeroManageSkill>();
			
			for (int i = 0; i < levels.Length; i++)
			{
				var skillsForLevel = new List<Ability>();

				foreach (var id in hero.unitDefinition.skillProgression[levels[i]])
				{
					skillsForLevel.Add(GetAbility(id));
				}
				
				skillLevelAbilities.Add(skillsForLevel);
				
			}

			for (int i = 0; i < skillLevels.Count; i++)
			{
				var skillLevel = skillLevels[i];
				var abilitiesForLevel = skillLevelAbilities[i];
				
				for (int k = 0; k < skillLevel.variants.Count; k++)
				{
					var variant = skillLevel.variants[k];
					var deco = skillLevel.decos[k];
					
					var ability = abilitiesForLevel.GetValueOrDefault(k);
					
					variant.gameObject.SetActive(ability != null);
					
					if (deco != null)
					{
						deco.gameObject.SetActive(ability != null);
					}

					SkillActivityPointer pointer = null;

					if (ability != null)
					{
						#region Locked in metagame skills
						
						// A skill counts as locked in the metagame only when the roster locks this
						// row and slot and the hero definition's skills also lack it. Such a skill
						// gets no pointer.
						var lockedInMetagame = IsSkillVariantLockedInMetagame(heroId, i, k) &&
						                       IsSkillVariantLockedInRun(hero, ability.abilityId);
						
						#endregion
					
						if (lockedInMetagame)
						{
							variant.SetLockedImage(true);
							variant.cost.enabled = false;
							variant.RemoveTooltip();
						}
						else
						{
							pointer = new SkillActivityPointer(ability.abilityId,null,
								new AbilityInstance(ability,hero.dummyUnit),isInteractive: true );
							
							var icon = DataHelper.LoadSkillIcon(ability.Icon);
							variant.icon.sprite = icon;
							
							variant.gameObject.SetActive(true);
							
							bool locked = IsSkillVariantLockedInRun(hero, ability.abilityId);
							
							variant.SetLocked(locked);

							if (variantSelected != null && variantSelected == ability.abilityId)
							{
								variant.Flash();
							}
							
							// A run-locked skill whose row index is at or below the hero's level
							// shows the lock image with no cost or tooltip. For example, at level
							// 2 a run-locked skill in row 3 still shows its cost and tooltip.
							if (locked && i <= hero.stats.GetStatValue("level"))
							{
								variant.SetLockedImage(true);
								variant.cost.enabled = false;
								variant.RemoveTooltip();
							}
							else
							{
								variant.SetLockedImage(false);
								variant.cost.enabled = true;
								variant.SetupCost(pointer.APCost);
								
								var tooltipInfo = LocalizationHelper.SkillTooltipInfo(pointer);
								var name = tooltipInfo.name;
								var description = tooltipInfo.description;
						
								variant.CreateAndSetupTooltip();
								
								variant.tooltip.SetupTooltipContent(
									name, description,
									null,
									new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", pointer)),
									null
								);
							}
							
							// Dictionary.Add throws on a repeated key, so each ability id may
							// appear in only one shown slot.
							variantSlotBySkillId.Add(pointer.AbilityId, variant);
						}
					}
					
					// The first slot of each row is left out. Every other slot adds its pointer,
					// or null when it has none.
					if (k > 0)
					{
						playerSkillVariants.Add(pointer);
					}
					
				}
			}
			
			playerSkillVariants.Swap(1, 2);
			
			var hasLegendTag = hero.unitDefinition.cinematicTags.Contains("Legend");

			// Legends keep the first four entries, and other heroes keep the first two.
			variants = playerSkillVariants.Take(hasLegendTag ? 4 : 2).ToList();

			var traitSkills = hero.unitDefinition.skills
				.Select(s => AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s)).ToArray();

			// Passive abilities with an icon become traits. Ids with no ability definition give
			// null and are dropped here.
			var traits = traitSkills.Where(ability =>
				ability != null && ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE) &&
				ability.Icon != null).ToList();
			
			for (int i = 0; i < traitSlots.Count; i++)
			{
				var traitSlot = traitSlots[i];
				var ability = traits.GetValueOrDefault(i);
				
				traitSlot.gameObject.SetActive(ability != null);
				
				if (ability != null)
				{
					var pointer = new SkillActivityPointer(ability.abilityId, null,
						new AbilityInstance(ability, hero.dummyUnit),
						isInteractive: true);

					var icon = DataHelper.LoadSkillIcon(ability.Icon);
					traitSlot.icon.sprite = icon;
					
					var tooltipInfo = LocalizationHelper.SkillTooltipInfo(pointer);
					var name = tooltipInfo.name;
					var description = tooltipInfo.description;
					
					traitSlot.CreateAndSetupTooltip();
					
					traitSlot.tooltip.SetupTooltipContent(
						name, description,
						null, null,null
					);
				}
			}
			
			
			// Non-passive abilities from the definition's skills fill the variant slots in order.
			// A slot left without one instead offers a choice taken from its skill progression
			// level.
			var skillVariantAbilities = traitSkills.Where(ability =>
					ability != null && !ability.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE))
				.ToList();
			
			// Slots 0 and 1 both read level 1, slot 2 reads level 2 and slot 3 reads level 3.
			var levelsToAccess = new[] {1, 1, 2, 3};

			for (int i = 0; i < skillVariants.Count; i++)
			{
				var skillVariant = skillVariants[i];
				var ability = skillVariantAbilities.Count > i ? skillVariantAbilities[i] : null;

				if (ability != null)
				{
					var skillPointer = hero.dummyUnit.skills[ability.abilityId];
					
					skillVariant.SetSelectedSkill(new UIHeroManageSkillVariant.SkillConfig
					{
						skillPointer= skillPointer
					});
				}
				else
				{
					var configs = hero.unitDefinition.skillProgression[levelsToAccess[i]].Select((s, variantIndex) =>
					{
						Ability variantAbility = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(s);
						
						var skillPointer = new SkillActivityPointer(variantAbility.abilityId, null,
							new AbilityInstance(variantAbility, hero.dummyUnit),
							isInteractive: true);
						
						// Here the lock is checked with the variant slot index i, not the skill
						// row index used in the first pass.
						var isLocked = IsSkillVariantLockedInMetagame(heroId, i, variantIndex);

						UIHeroManageSkill uiSkill = null;

						variantSlotBySkillId.TryGetValue(skillPointer.AbilityId, out uiSkill);
			
						return new UIHeroManageSkillVariant.SkillConfig
						{
							skillPointer = skillPointer,
							locked = isLocked,
							position = uiSkill != null ? uiSkill.transform.position : Vector3.zero
						};
					}).ToList();
					
					skillVariant.SetupSkills(configs);
				}
			}
		}

		public List<UIHeroManageSkillVariant.SkillConfig> GetSkillConfigs(int skillNumber)
		{
			return skillVariants[skillNumber].Configs;
		}

		/// <summary>
		/// The default attack is never run-locked. Any other ability is locked unless the hero
		/// definition's skills list contains it.
		/// </summary>
		public bool IsSkillVariantLockedInRun(Hero hero, string abilityId)
		{
			if (hero.heroDefinition.defaultAttack == abilityId) return false;
			return !hero.heroDefinition.skills.Contains(abilityId);
		}

		public bool IsSkillVariantLockedInMetagame(string heroId, int skillIndex, int skillVariant)
		{
			return MetagameManager.instance.Player.HeroRosterManager.IsSkillVariantLockedInMetagame(heroId, skillIndex,
				skillVariant);
		}

		private Ability GetAbility(string id)
		{
			return AbilitiesDefinitions.instance.abilities.GetValueOrDefault(id);
		}

		/// <summary>
		/// Shows the stat rounded to an integer (12.6 shows 13) and builds a tooltip from the
		/// stat's localized title and description keys.
		/// </summary>
		public void SetStatValue(Hero hero, string statId, UIHeroManageStat stat)
		{
			var value = Mathf.RoundToInt(hero.stats.GetStatValue(statId));
			
			LocalizationComponent.SetFinalText(stat.text, value.ToString());
			
			stat.CreateAndSetupTooltip();

			var description = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatDescriptionKey(statId));
			var title = LocalizationManager.instance.LocalizeString(LocalizationHelper.StatTitleKey(statId));
			
			stat.tooltip.SetupTooltipContent(title, description,	null, null,null);
		}

		public void OnSelectHero()
		{
			heroSelected?.Invoke(heroId);
		}

		public void ShowBigXPBar()
		{
			bigXPBar.Show(heroId, variants);
		}

		/// <summary>
		/// Needs an earlier SetHero call, because it reuses the stored hero. When variantSelected
		/// matches an ability id, that skill widget flashes.
		/// </summary>
		public void Refresh(string variantSelected = null)
		{
			SetHero(hero, true, variantSelected);
		}

		public void Done()
		{
			doneAction?.Invoke();
		}

		private Coroutine promoteCoroutine;

		private bool promoteAnimPlayed;

		/// <summary>
		/// Stops any running promote sequence first, so two sequences never overlap, and starts a
		/// new one only while promoteAnimPlayed is false. The sequence plays the promote sound,
		/// waits 0.1 s, punches the shield for the given level, plays the portrait shine, waits
		/// 0.45 s and then enters Promote, about 0.55 s after the call.
		/// </summary>
		public void PlayPromoteAnimation(int level)
		{
			if (promoteCoroutine != null)
			{
				StopCoroutine(promoteCoroutine);
			}
			
			if (!promoteAnimPlayed)
			{
				promoteCoroutine = StartCoroutine(Coroutine());
			}

			IEnumerator Coroutine()
			{
				MasterAudio.PlaySound("krl_sfx_mapGeneric_heroPromote");

				yield return new WaitForSeconds(0.1f);
				
				shieldsOverVariantImages[level-1].transform.DOPunchScale(new Vector3(0.3f,0.3f,1),0.3f,5,0.5f).SetEase(Ease.InSine);

				bigPortrait.GetComponentInChildren<UIShiny>().Play();
				
				yield return new WaitForSeconds(0.45f);
				
				animator.Play("Promote", -1, 0);
			}
		}

		public void PlayStatsPunchSound()
		{
			MasterAudio.PlaySound("krl_sfx_mapGeneric_rewardIcon");
		}
		
	}
}
