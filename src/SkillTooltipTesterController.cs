/*
 * Builds a debug scene that lays out tooltip previews under `root` and renders each one to a PNG
 * through the main camera. The previews can show units' skills, ability modifiers, achievements
 * and adventure briefs. Buttons registered in Start clear the layout and fill it again, and each
 * filler sets `category`, which names the output subfolder and decides what ConvertToIndividual
 * and ValidateUnusedKeys act on. Unit and modifier containers are kept in unitContainers and
 * mapped to their bounds in screenshotItems. Achievement and brief containers add their bounds to
 * screenshotItems directly and go into extraContainers so ClearContainer can destroy them. The
 * capture buttons run PerLangCoroutine, which can reload every language before running a capture
 * routine, and takingImages pauses Update's mouse pan and zoom while that runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Metagame.Screens.Logic;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Path = System.IO.Path;

/// <summary>
/// Holds the live layout state: which containers exist, what `category` they belong to and which
/// bounds will be captured.
/// </summary>
public class SkillTooltipTesterController : MonoBehaviour
{
    /// <summary>
    /// Template for one row of skill or modifier tooltips. Start deactivates it and AddUnit and
    /// AddAbilityModifiers clone it under root.
    /// </summary>
    [SerializeField] private SkillTooltipTesterUnitContainer unitContainerPrefab;
    /// <summary>
    /// Template cloned once per achievement by AddAchievement; deactivated in Start so only the
    /// clones are visible.
    /// </summary>
    [SerializeField] private SkillTooltipTesterAchievementContainer achievementContainerPrefab;
    /// <summary>
    /// Template cloned once per adventure id by AddAdventureBrief; deactivated in Start so only the
    /// clones are visible.
    /// </summary>
    [SerializeField] private SkillTooltipTesterAdventureBriefContainer adventureBriefPrefab;
    [SerializeField] private RectTransform root;

    /// <summary>
    /// Modifier icons are looked up here by the name "Asst_EncounterModifierIcons_" followed by the
    /// modifier instance's Icon.
    /// </summary>
    [SerializeField] public SpriteListAsset modifierIcons;
    /// <summary>
    /// Only rows that received at least one tooltip are kept here. It is created in Start, which is
    /// why Update guards it with a null check.
    /// </summary>
    private List<SkillTooltipTesterUnitContainer> unitContainers;
    /// <summary>
    /// Relative output folder; each capture routine appends `category` as a subfolder, for example
    /// ExtraSaves/SkillTooltipScreenshots/units.
    /// </summary>
    private string IMAGES_FOLDER_ROOT = Path.Combine("ExtraSaves", "SkillTooltipScreenshots");

    /// <summary>
    /// Stays null until some filler runs, and PerLangCoroutine refuses to capture while it is null.
    /// </summary>
    private string category;
    /// <summary>
    /// When true, AddUnit also makes tooltips for skills whose ability has a null Icon. It is
    /// toggled by a debug button and read only when units are added.
    /// </summary>
    private bool includeHidden;
    /// <summary>
    /// When true, PerLangCoroutine runs the capture once for each available language instead of
    /// once for the current one.
    /// </summary>
    private bool perLang = false;

    /// <summary>
    /// Bounds of every item to be captured, in capture order. The first and last entries define the
    /// area of the single "Mega Full" image.
    /// </summary>
    private List<SkillTooltipScreenshotBounds> screenshotItems = new List<SkillTooltipScreenshotBounds>();
    /// <summary>
    /// Achievement and adventure containers, which are not in unitContainers but still need
    /// destroying in ClearContainer.
    /// </summary>
    private List<GameObject> extraContainers = new List<GameObject>();

    private const string UNITS_CATEGORY = "units";
    private const string MODIFIERS_CATEGORY = "modifiers";
    private const string SKILLS_INDIVIDUAL = "skills_individual";
    private const string MODIFIERS_INDIVIDUAL = "modifiers_individual";
    private const string ACHIEVEMENTS_CATEGORY = "achievements";
    private const string ADVENTURES_CATEGORY = "adventures";

    /// <summary>
    /// Enables auto localization and reloads the current language, then hides the templates and
    /// registers the debug buttons.
    /// </summary>
    public void Start()
    {
        LocalizationManager.USE_AUTO_LOCALIZATION = true;
        LocalizationManager.instance.Load(LocalizationManager.instance.currLanguageCode);

        unitContainerPrefab.gameObject.SetActive(false);
        achievementContainerPrefab.gameObject.SetActive(false);
        adventureBriefPrefab.gameObject.SetActive(false);
        unitContainers = new List<SkillTooltipTesterUnitContainer>();
        AddCheat();
    }


    /// <summary>
    /// Does not clear the old layout itself; every caller runs ClearContainer first. Sets
    /// `category` before adding so captures go to the units folder.
    /// </summary>
    private void AddUnits(IEnumerable<UnitDefinition> units)
    {
        category = UNITS_CATEGORY;
        foreach (var unitDefinition in units)
        {
            AddUnit(unitDefinition);
        }

        UnitContainersToScreenshotItems();
    }

    private void AddModifiers()
    {
        category = MODIFIERS_CATEGORY;
        // Keeps only abilities with at least one modifier whose Icon is non-empty.
        // AddAbilityModifiers then adds each modifier whose Icon is not null.
        foreach (var ability in AbilitiesDefinitions.instance.abilities.Values.Where(ability => ability.Modifiers.Count(modifier => !string.IsNullOrEmpty(modifier.Icon)) > 0).ToList())
        {
            AddAbilityModifiers(ability);
        }

        UnitContainersToScreenshotItems();
    }

    /// <summary>
    /// Produces one container per modifier index, so every modifier becomes its own image. Indexes
    /// whose modifier has a null Icon produce no tooltip, and that container is destroyed.
    /// </summary>
    private void AddModifiersIndividually()
    {
        ClearContainer();
        category = MODIFIERS_INDIVIDUAL;
        foreach (var ability in AbilitiesDefinitions.instance.abilities.Values.Where(ability => ability.Modifiers.Count(modifier => !string.IsNullOrEmpty(modifier.Icon)) > 0).ToList())
        {
            for (int i = 0; i < ability.Modifiers.Count; i++)
            {
                AddAbilityModifiers(ability, i);
            }
        }

        // Each kept container holds exactly one tooltip, so renaming it after that tooltip (the
        // modifier id) stops the containers of one ability from sharing the ability id as their
        // file name.
        foreach (var container in unitContainers)
        {
            container.name = container.tooltips.First().name;
        }

        UnitContainersToScreenshotItems();
    }

    /// <summary>
    /// Builds one row for a unit. It shows the unit's skeleton at frame 0 of its first animation,
    /// then adds a tooltip for each listed skill that passes the icon filter.
    /// </summary>
    private void AddUnit(UnitDefinition unitDefinition)
    {
        var unitContainer = Instantiate(unitContainerPrefab, root);
        try
        {
            unitContainer.gameObject.SetActive(true);
            unitContainer.name = unitDefinition.id;
            unitContainer.tooltipContainerPrefab.gameObject.SetActive(false);
            unitContainer.unitId.text = unitDefinition.uniqueId;
            unitContainer.icon.gameObject.SetActive(false);
            unitContainer.exo.gameObject.SetActive(true);
            var unitPrefab = UnitViewManager.FindPrefab(unitDefinition.kind);
            if (unitPrefab != null)
            {
                var exoSkeletonData = unitPrefab.GetComponentInChildren<ExoSkeletonData>();
                if (exoSkeletonData != null)
                {
                    unitContainer.exo.UpdateAsset(exoSkeletonData.asset);
                    unitContainer.exo.SetAnimFrame(unitContainer.exo.asset.animations[0].name, 0);
                }
            }

            // The order is the default skill, then `skills`, then every skill list in
            // skillProgression flattened. Duplicates are not removed, so a repeated skill gets
            // repeated tooltips.
            var skills = new List<string>();
            skills.Add(unitDefinition.defaultSkill);
            skills.AddRange(unitDefinition.skills);
            if (unitDefinition.skillProgression != null)
            {
                skills.AddRange(unitDefinition.skillProgression.SelectMany(pair => pair.Value));
            }

            // One unit built from the definition is shared by every AbilityInstance in this row,
            // so the tooltips can resolve values from that unit.
            var unit = new Unit(Vector3.zero, false, null, UnitClass.Generic, UnitGroup.GoodSide, unitDefinition);
            var atLeastOne = false;
            for (int i = 0; i < skills.Count; i++)
            {
                var skill = skills[i];
                var ability = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(skill);
                if (ability.Icon != null || includeHidden)
                {
                    var tooltipContainer = Instantiate(unitContainer.tooltipContainerPrefab, unitContainer.tooltipsRoot);
                    tooltipContainer.gameObject.SetActive(true);
                    tooltipContainer.name = skill ?? "";
                    tooltipContainer.debugTitle.text = skill;
                    tooltipContainer.skillIcon.sprite = DataHelper.LoadSkillIcon(ability.Icon);
                    var skillActivityPointer = new SkillActivityPointer(skill, null, new AbilityInstance(ability, unit), true);
                    tooltipContainer.skillPointer = skillActivityPointer;
                    tooltipContainer.Regenerate();
                    atLeastOne = true;

                    unitContainer.tooltips.Add(tooltipContainer);
                }
            }

            // A row with no tooltips is destroyed rather than kept, so it never becomes an empty
            // screenshot.
            if (atLeastOne)
            {
                unitContainer.unit = unit;
                unitContainers.Add(unitContainer);
            }
            else
            {
                Destroy(unitContainer.gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error while adding unit " + unitDefinition.id);
            Debug.LogException(e);
            Destroy(unitContainer.gameObject);
        }
    }

    /// <summary>
    /// An onlyModifierIndex of -1 adds every modifier of the ability. Any other value adds just
    /// that index, for example 2 adds only Modifiers[2].
    /// </summary>
    private void AddAbilityModifiers(Ability ability, int onlyModifierIndex = -1)
    {
        var abilityContainer = Instantiate(unitContainerPrefab, root);
        try
        {
            abilityContainer.gameObject.SetActive(true);
            abilityContainer.name = ability.abilityId;
            abilityContainer.tooltipContainerPrefab.gameObject.SetActive(false);
            abilityContainer.unitId.text = ability.abilityId;
            abilityContainer.icon.gameObject.SetActive(true);
            abilityContainer.exo.gameObject.SetActive(false);

            if (ability.Icon != null)
            {
                abilityContainer.icon.sprite = DataHelper.LoadSkillIcon(ability.Icon);
            }

            var atLeastOne = false;
            for (int i = 0; i < ability.Modifiers.Count; i++)
            {
                if (onlyModifierIndex == -1 || i == onlyModifierIndex)
                {
                    Modifier modifier = ability.Modifiers[i];
                    if (modifier.Icon != null)
                    {
                        // A fresh unit from a fixed definition acts as both source and target in
                        // SetupContexts, giving the modifier a context to format its text against.
                        var unit = new Unit(Vector3.zero, false, null, UnitClass.Generic, UnitGroup.GoodSide,
                            UnityDefinitionsParser.instance.DefinitionsByUnique["Gerald"]);

                        var instance = new ModifierInstance(modifier, new AbilityContext());
                        instance.SetupContexts(unit, unit);

                        var tooltipContainer = Instantiate(abilityContainer.tooltipContainerPrefab, abilityContainer.tooltipsRoot);
                        tooltipContainer.gameObject.SetActive(true);
                        tooltipContainer.name = modifier.modifierId ?? "";
                        tooltipContainer.debugTitle.text = modifier.modifierId;
                        string sprite = instance.Icon;
                        // If no sprite has that name, the tooltip keeps whatever sprite the
                        // template already had.
                        var icon = modifierIcons.GetSpriteByName("Asst_EncounterModifierIcons_" + sprite);
                        if (icon != null)
                        {
                            tooltipContainer.skillIcon.sprite = icon;
                        }

                        tooltipContainer.modifierInstance = instance;
                        tooltipContainer.Regenerate();
                        atLeastOne = true;

                        abilityContainer.tooltips.Add(tooltipContainer);
                    }
                }
            }

            if (atLeastOne)
            {
                unitContainers.Add(abilityContainer);
            }
            else
            {
                Destroy(abilityContainer.gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error while adding modifiers for ability " + ability.abilityId);
            Debug.LogException(e);
            Destroy(abilityContainer.gameObject);
        }
    }

    /// <summary>
    /// Destroys every container of both kinds and empties all three lists. The next filler
    /// therefore starts from an empty layout and empty screenshotItems.
    /// </summary>
    private void ClearContainer()
    {
        foreach (var container in unitContainers)
        {
            Destroy(container.gameObject);
        }

        unitContainers.Clear();

        foreach (var extraContainer in extraContainers)
        {
            Destroy(extraContainer);
        }

        extraContainers.Clear();
        screenshotItems.Clear();
    }

    /// <summary>
    /// Unlike AddUnits, this does not clear the layout. Each AddAchievement appends its bounds to
    /// screenshotItems itself.
    /// </summary>
    public void AddAchievements()
    {
        category = ACHIEVEMENTS_CATEGORY;
        foreach (var achievementDefinition in MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements)
        {
            AddAchievement(achievementDefinition);
        }


    }

    public void AddAchievement(AchievementDefinition achievement)
    {
        var achievementContainer = Instantiate(achievementContainerPrefab, root);
        try
        {
            achievementContainer.gameObject.SetActive(true);
            achievementContainer.name = achievement.id;
            achievementContainer.id.text = achievement.id;
            achievementContainer.achievementItem.SetData(achievement);
            achievementContainer.achievementItem.SetIconDataById(achievement.id);

            // Bounds and GameObject are recorded only after every setter has succeeded. A failure
            // destroys the container before either list sees it.
            screenshotItems.Add(achievementContainer.bounds);
            extraContainers.Add(achievementContainer.gameObject);
        }
        catch (Exception e)
        {
            Debug.Log("Error while adding achievement " + achievement.id);
            Debug.LogException(e);
            Destroy(achievementContainer.gameObject);
        }
    }

    /// <summary>
    /// Makes one brief for each of four fixed adventure ids, captured in this order.
    /// </summary>
    public void AddAdventureBriefs()
    {
        category = ADVENTURES_CATEGORY;

        AddAdventureBrief("tutorial");
        AddAdventureBrief("forest");
        AddAdventureBrief("mountain");
        AddAdventureBrief("wasteland");
    }

    public void AddAdventureBrief(string adventureId)
    {
        var adventureBrief = Instantiate(adventureBriefPrefab, root);
        try
        {
            adventureBrief.gameObject.SetActive(true);
            adventureBrief.name = adventureId;
            adventureBrief.id.text = adventureId;

            // Forces the brief's CanvasGroup to full opacity so it renders at full opacity in the
            // captured image.
            adventureBrief.adventureBrief.GetComponent<CanvasGroup>().alpha = 1.0f;

            adventureBrief.adventureBrief.title.SetLocalizableText(LocalizationHelper.AdventureBriefTitle(adventureId));
            adventureBrief.adventureBrief.description.SetLocalizableText(LocalizationHelper.AdventureBriefDescription(adventureId));
            adventureBrief.adventureBrief.polaroidImage.sprite = DataHelper.LoadMapPreview(adventureId);

            screenshotItems.Add(adventureBrief.bounds);
            extraContainers.Add(adventureBrief.gameObject);
        }
        catch (Exception e)
        {
            Debug.Log("Error while adding achievement " + adventureId);
            Debug.LogException(e);
            Destroy(adventureBrief.gameObject);
        }
    }

    /// <summary>
    /// Computes the unit lists once, when the buttons are registered, so every later button press
    /// reuses these same lists.
    /// </summary>
    public void AddCheat()
    {
        DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
        var defaultTab = debugPanel.defaultTab;

        var heroes = MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.allOrdered
            .Select(config => UnityDefinitionsParser.instance.DefinitionsByUnique[config.id]).ToList();

        // Definitions without unitOnMap are split by the NOT_IN_INITIATIVE_BAR state, so each
        // definition lands in exactly one of withInitiative and theRest.
        var withInitiative = UnityDefinitionsParser.instance.Definitions.Values.Where(definition => definition.unitOnMap == null && !definition.states.ContainsKey("NOT_IN_INITIATIVE_BAR")).ToList();
        var theRest = UnityDefinitionsParser.instance.Definitions.Values.Where(definition => definition.unitOnMap == null && definition.states.ContainsKey("NOT_IN_INITIATIVE_BAR")).ToList();

        // LINQ Union yields distinct items in first-seen order. A hero that is also in
        // withInitiative appears once, at its hero position.
        var allUnits = heroes.Union(withInitiative).Union(theRest).ToList();

        defaultTab.genericPanel.AddButton("Heroes", button =>
        {
            ClearContainer();
            AddUnits(heroes);
        });

        defaultTab.genericPanel.AddButton("WithInitiative", button =>
        {
            ClearContainer();
            AddUnits(withInitiative);
        });

        defaultTab.genericPanel.AddButton("Rest", button =>
        {
            ClearContainer();
            AddUnits(theRest);
        });

        defaultTab.genericPanel.AddButton("All", button =>
        {
            ClearContainer();
            AddUnits(allUnits);
        });

        defaultTab.genericPanel.AddButton("Modifiers", button =>
        {
            ClearContainer();
            AddModifiers();
        });

        // The label shows the current flag value. The handler toggles the flag and rewrites the
        // label to match.
        defaultTab.genericPanel.AddButton($"Include\nHidden\n{includeHidden}", button =>
        {
            includeHidden = !includeHidden;
            button.Text.text = $"Include\nHidden\n{includeHidden}";
        });

        defaultTab.genericPanel.AddButton($"Per\nLang\n{perLang}", button =>
        {
            perLang = !perLang;
            button.Text.text = $"Per\nLang\n{perLang}";
        });

        // The number is the cap passed to TakeScreenshotCoroutine. "Full" passes 1000 where this
        // button passes 10.
        defaultTab.genericPanel.AddButton("Take\nScreenshots", button =>
        {
            debugPanel.ToggleVisibility();
            StartCoroutine(PerLangCoroutine(() => TakeScreenshotCoroutine(10)));
        });

        defaultTab.genericPanel.AddButton("Take\nScreenshots\nFull", button =>
        {
            debugPanel.ToggleVisibility();
            StartCoroutine(PerLangCoroutine(() => TakeScreenshotCoroutine(1000)));
        });

        defaultTab.genericPanel.AddButton("Mega\nFull", button =>
        {
            debugPanel.ToggleVisibility();
            StartCoroutine(PerLangCoroutine(() => TakeFullScreenshotCoroutine()));
        });

        defaultTab.genericPanel.AddButton("Validate\nUnused", button =>
        {
            ValidateUnusedKeys();
        });

        // Only acts when the current layout came from one of the unit buttons.
        defaultTab.genericPanel.AddButton("Skills\nFor\nTranslator", button =>
        {
            ConvertToIndividual();
        });

        defaultTab.genericPanel.AddButton("Modifiers\nFor\nTranslator", button =>
        {
            AddModifiersIndividually();
        });

        defaultTab.genericPanel.AddButton("Adventures", button =>
        {
            ClearContainer();
            AddAdventureBriefs();
        });

        defaultTab.genericPanel.AddButton("Achievements", button =>
        {
            ClearContainer();
            AddAchievements();
        });
    }

    /// <summary>
    /// Rebuilds a unit layout as one row per distinct skill. For each tooltip it clones the owning
    /// unit's definition, strips every other skill, and sets id to the skill id. uniqueId is kept
    /// and falls back to the old id. Example: two units with 3 and 2 tooltips give 5 clones before
    /// deduplication.
    /// </summary>
    private void ConvertToIndividual()
    {
        if (category == UNITS_CATEGORY)
        {
            var definitions = unitContainers.SelectMany(container =>
            {
                // Relies on AddUnit naming each container after the definition id. Afterwards the
                // containers are named after skill ids, and the switch to SKILLS_INDIVIDUAL keeps
                // this from running again on them.
                var unitDef = UnityDefinitionsParser.instance.Definitions[container.name];
                return container.GetComponentsInChildren<SkillTooltipTesterTooltipContainer>()
                    .Select(tooltipContainer => tooltipContainer.skillPointer.AbilityId)
                    .Select(skillId =>
                    {
                        var skillUnitDefinition = unitDef.Clone();
                        skillUnitDefinition.defaultSkill = skillId;
                        skillUnitDefinition.skills?.Clear();
                        skillUnitDefinition.skillProgression?.Clear();
                        skillUnitDefinition.skillPool?.Clear();
                        if (string.IsNullOrEmpty(skillUnitDefinition.uniqueId))
                        {
                            skillUnitDefinition.uniqueId = skillUnitDefinition.id;
                        }

                        skillUnitDefinition.id = skillId;
                        return skillUnitDefinition;
                    });
            }).ToList();

            // The ToList above has already pulled every clone out of the containers.
            // ClearContainer empties unitContainers, so a lazy query run after this point would
            // yield nothing.
            ClearContainer();
            Debug.Log($"Skills with repeated: {definitions.Count}");

            // Keeps the first clone per defaultSkill. Example: a skill used by two units yields
            // one row whose uniqueId label ends with " (shared)".
            definitions = definitions.GroupBy(definition => definition.defaultSkill).Select(grouping =>
            {
                var first = grouping.First();
                if (grouping.Count() > 1)
                {
                    first.uniqueId = first.uniqueId + " (shared)";
                }

                return first;
            }).ToList();

            Debug.Log($"Skills unique: {definitions.Count}");

            AddUnits(definitions);
            // AddUnits has just rebuilt the rows. Any tooltip whose isLocalized is false is listed
            // by name, which here is the skill id.
            StringBuilder missingTooltips = new StringBuilder();
            foreach (var container in unitContainers)
            {
                foreach (var tooltipContainer in container.tooltips)
                {
                    if (!tooltipContainer.isLocalized)
                    {
                        missingTooltips.AppendLine(tooltipContainer.name);
                    }
                }
            }

            if (missingTooltips.Length > 0)
            {
                Debug.LogError("Missing Localization\n" + missingTooltips);
            }

            // Set after AddUnits, which sets the units category, so these images go to their own
            // subfolder.
            category = SKILLS_INDIVIDUAL;
            UnitContainersToScreenshotItems();
        }
    }

    /// <summary>
    /// Replaces the whole list with one bounds entry per unit or modifier container, in container
    /// order.
    /// </summary>
    private void UnitContainersToScreenshotItems()
    {
        screenshotItems = unitContainers.Select(container => container.GetComponent<SkillTooltipScreenshotBounds>()).ToList();
    }

    /// <summary>
    /// Takes a factory rather than an IEnumerator because an enumerator cannot be restarted. Each
    /// language needs a fresh capture routine.
    /// </summary>
    public IEnumerator PerLangCoroutine(Func<IEnumerator> subRoutineProvider)
    {
        if (category == null)
        {
            Debug.LogError("Load something before taking images");
            yield break;
        }

        takingImages = true;
        if (perLang)
        {
            // AR is moved to the end of the list, and added if it was absent, so it is always
            // captured last. That last language stays loaded once the loop ends.
            var languages = LocalizationManager.instance.availableLanguages.ToList();
            languages.Remove(LocalizationManager.LanguageCode.AR);
            languages.Add(LocalizationManager.LanguageCode.AR);

            foreach (var lang in languages)
            {
                LocalizationManager.instance.Load(lang);
                // avoids fast translations stacking
                Util.MegaBroadcastMessage(nameof(ILocalizableHierarchy.RefreshLocalization));
                // Waits three frames after the broadcast so the refreshed texts are in place
                // before capture. The two frames after the capture separate it from the next
                // language load.
                yield return null;
                yield return null;
                yield return null;
                Debug.Log($"Taking image for lang: {lang}");
                yield return StartCoroutine(subRoutineProvider());
                yield return null;
                yield return null;
            }
        }
        else
        {
            yield return StartCoroutine(subRoutineProvider());
        }

        takingImages = false;
    }

    /// <summary>
    /// The first pass calls InitPos on every item and keeps the per-axis maximum, so every image
    /// has one size. Example: sizes (3,2) and (2,4) give maxSize (3,4), which SaveImage renders as
    /// 300x400 pixels.
    /// </summary>
    public IEnumerator TakeScreenshotCoroutine(int maxScreenshots)
    {
        var theCamera = Camera.main;

        var maxSize = Vector2.zero;
        foreach (var screenshot in screenshotItems)
        {
            var size = screenshot.InitPos();
            maxSize = Vector2.Max(maxSize, size);
        }

        var i = 0;
        foreach (var unitContainer in screenshotItems)
        {
            var rect = unitContainer.FullRect(maxSize);
            // Centres the camera on the item and sets the orthographic size to half the rect
            // height, so the rect's height exactly fills the view.
            theCamera.transform.position = theCamera.transform.position.WithX(rect.center.x).WithY(rect.center.y);
            theCamera.orthographicSize = rect.height / 2;
            // Yields one frame every tenth item, starting with the first, which also gives the log
            // a chance to appear.
            if (i % 10 == 0)
            {
                Debug.Log($"Taking screenshot ({i}/{unitContainers.Count}");
                yield return null;
            }

            var imagesFolder = Path.Combine(IMAGES_FOLDER_ROOT, category);
            // The file name is the item name plus the language code. Items that share a name write
            // the same file, and the later one replaces the earlier.
            SaveImage(imagesFolder, theCamera, maxSize, $"{unitContainer.name}-{LocalizationManager.instance.currLanguageCode}");

            // The count is checked after saving. With maxScreenshots 10, the break happens once i
            // reaches 11, after the eleventh image.
            if (++i > maxScreenshots)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Renders one image covering all items at once. It needs at least one entry in
    /// screenshotItems, because it indexes the first and last.
    /// </summary>
    public IEnumerator TakeFullScreenshotCoroutine()
    {
        var theCamera = Camera.main;

        var maxSize = Vector2.zero;
        foreach (var screenshot in screenshotItems)
        {
            var size = screenshot.InitPos();
            maxSize = Vector2.Max(maxSize, size);
        }

        var realFirstRect = screenshotItems[0].FullRect(maxSize);
        var realLastRect = screenshotItems[screenshotItems.Count - 1].FullRect(maxSize.WithX(0));
        // The area spans from the last item's min corner to the first item's max corner. The last
        // rect is taken with maxSize's x set to 0.
        var totalRect = Rect.MinMaxRect(realLastRect.xMin, realLastRect.yMin, realFirstRect.xMax, realFirstRect.yMax);

        theCamera.transform.position = theCamera.transform.position.WithX(totalRect.center.x).WithY(totalRect.center.y);
        theCamera.orthographicSize = totalRect.height / 2;

        // The height is maxTextureSize/100 because SaveImage multiplies by 100. Example: 16384
        // gives 163.84; a width/height ratio of 0.5 then gives 81.92, i.e. an 8192x16384 pixel
        // image.
        var aspect = SystemInfo.maxTextureSize / 100f;
        var ratio = totalRect.width / totalRect.height;
        var imageSize = new Vector2(aspect * ratio, aspect);

        var imagesFolder = Path.Combine(IMAGES_FOLDER_ROOT, category);
        SaveImage(imagesFolder, theCamera, imageSize, $"MegaFull-{LocalizationManager.instance.currLanguageCode}");

        yield return null;
    }

    /// <summary>
    /// The size is in hundreds of pixels. It renders the camera once into a temporary texture with
    /// a 32-bit depth buffer and writes that texture as a PNG, creating the folder if needed.
    /// </summary>
    public void SaveImage(string imagesFolder, Camera theCamera, Vector2 size, string id)
    {
        Directory.CreateDirectory(imagesFolder);

        // Convert RenderTexture to Texture2D
        var renderTexture = RenderTexture.GetTemporary(Mathf.RoundToInt(size.x * 100), Mathf.RoundToInt(size.y * 100), 32);
        theCamera.targetTexture = renderTexture;
        theCamera.Render();
        var filePath = Path.Combine(imagesFolder, id + ".png");
        Debug.Log("Saving Image: " + filePath);
        var texture = ToTexture2D(renderTexture);
        File.WriteAllBytes(filePath, texture.EncodeToPNG());
        Destroy(texture);
        // Detaches the camera before the temporary texture is released, so later frames render to
        // the screen again instead of into a returned texture.
        theCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(renderTexture);
    }

    /// <summary>
    /// ReadPixels reads from RenderTexture.active, so the texture is made active first. RGB24 drops
    /// alpha, and the active texture is left set on return.
    /// </summary>
    private static Texture2D ToTexture2D(RenderTexture renderTexture)
    {
        Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        RenderTexture.active = renderTexture;
        tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Reports localization keys that no tooltip in the current layout uses. This happens only for
    /// the modifiers and units categories; any other category does nothing.
    /// </summary>
    public void ValidateUnusedKeys()
    {
        // Groups keys that start with the filter by the regex's first capture. Example:
        // COMBAT_MODIFIER_BURN_TITLE and COMBAT_MODIFIER_BURN_DESCRIPTION both land under BURN.
        // Keys that fail to match are logged and grouped under "ERROR".
        Dictionary<string, List<string>> ExtractFilteredKeys(List<string> list, string startFilter,
            string regexString)
        {
            return list.Where((s => s.StartsWith(startFilter))).GroupBy(s =>
            {
                Regex regex = new Regex(regexString);
                var match = regex.Match(s);
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
                else
                {
                    Debug.LogError("Could not extract dynamic key: " + s);
                    return "ERROR";
                }
            }).ToDictionary(grouping => grouping.Key, grouping => grouping.ToList());
        }

        // Removes each used id from the dictionary in place; what remains is reported as unused.
        // Ids with no matching group are simply ignored.
        void LogUnused(string title, Dictionary<string, List<string>> dictionary, List<string> usedIds1)
        {
            foreach (var usedId in usedIds1)
            {
                dictionary.Remove(usedId);
            }

            if (dictionary.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (var pair in dictionary)
                {
                    builder.AppendLine(pair.Key + " - [" + pair.Value.ToStringArray(",") + "]");
                }

                Debug.LogError($"Unused Keys in {title}\n" + builder);
            }
            else
            {
                Debug.Log("No Unused keys in " + title);
            }
        }

        var allIds = LocalizationManager.instance.GetAllKeys();
        Dictionary<string, List<string>> filteredIds = null;
        List<string> usedIds = null;
        if (category == MODIFIERS_CATEGORY)
        {
            string regexString = "^COMBAT_MODIFIER_(.*)_(TITLE|DESCRIPTION)";
            string startFilter = "COMBAT_MODIFIER_";
            filteredIds = ExtractFilteredKeys(allIds, startFilter, regexString);
            usedIds = unitContainers.SelectMany(container => container.tooltips.Select((tooltipContainer) => tooltipContainer.modifierInstance.Modifier.LocalizationId)).ToList();
            LogUnused(category, filteredIds, usedIds);
        }
        else if (category == UNITS_CATEGORY)
        {
            // The regex has no end anchor, and DESCRIPTION may be followed by anything. For
            // example, SKILL_FIRE_BOLT_DESCRIPTION_2 groups under FIRE_BOLT, next to
            // SKILL_FIRE_BOLT_NAME.
            var regexString = "^SKILL_(.*)_(NAME|DESCRIPTION.*)";
            var startFilter = "SKILL_";
            filteredIds = ExtractFilteredKeys(allIds, startFilter, regexString);
            // In the units category every tooltip was made with a skill pointer, so the ids
            // compared are the abilities' LocalizationId values.
            usedIds = unitContainers.SelectMany(container => container.tooltips.Select((tooltipContainer) => tooltipContainer.skillPointer.abilityInstance.Ability.LocalizationId)).ToList();
            LogUnused(category, filteredIds, usedIds);
        }
    }

    /// <summary>
    /// Provides mouse navigation for inspecting the layout: left-drag pans, right-click jumps to
    /// the first container and the wheel zooms around the cursor. It is skipped while a capture
    /// runs so the camera set by the capture is not moved.
    /// </summary>
    private void Update()
    {
        if (takingImages) return;

        var theCamera = Camera.main;

        if (Input.GetMouseButtonDown(0))
        {
            lastMouse = Input.mousePosition;
        }

        if (Input.GetMouseButtonDown(1))
        {
            if (unitContainers?.Count > 0)
            {
                lastMouse = Input.mousePosition;
                // Keeps the camera's own z and copies only the container's x and y, so the camera
                // stays at its depth in front of the layout.
                theCamera.transform.position =
                    unitContainers[0].transform.position.WithZ(theCamera.transform.position.z);
                return;
            }
        }

        if (Input.GetMouseButton(0))
        {
            // Moving the camera's screen position opposite to the mouse delta, then converting
            // back to world space, makes the content follow the cursor during a drag.
            var move = Input.mousePosition - lastMouse;
            var screenMove = theCamera.WorldToScreenPoint(theCamera.transform.position);
            screenMove -= move;
            theCamera.transform.position = theCamera.ScreenToWorldPoint(screenMove);
            lastMouse = Input.mousePosition;
        }

        // The mask is the whole screen, so zoom applies only while the cursor is inside the game
        // view.
        var mask = new Rect(0, 0, Screen.width, Screen.height);
        if (mask.Contains(Input.mousePosition))
        {
            var sens = scrollWheelScale;
            // The scroll value is negated, so scrolling up shrinks the orthographic size and zooms
            // in. A scale of 0 turns zoom off.
            var zoom = -(Input.GetAxis("Mouse ScrollWheel") * sens);

            // Samples the world point under the cursor before and after the resize and moves the
            // camera by the difference, so that point stays fixed on screen.
            var preTranslate = theCamera.ScreenToWorldPoint(Input.mousePosition);
            // Clamped to 0.01 so the orthographic size can never reach zero or go negative.
            theCamera.orthographicSize = Mathf.Max(0.01f, theCamera.orthographicSize + zoom);
            var posScaleTranslate = theCamera.ScreenToWorldPoint(Input.mousePosition);
            theCamera.transform.Translate(-(posScaleTranslate - preTranslate));
        }
    }
    public float scrollWheelScale;
    /// <summary>
    /// Screen position from the previous drag frame, reset on each left or right button press so a
    /// new drag starts with no jump.
    /// </summary>
    private Vector3 lastMouse;
    /// <summary>
    /// Set for the whole length of PerLangCoroutine so that Update leaves the camera alone.
    /// </summary>
    private bool takingImages;
}
