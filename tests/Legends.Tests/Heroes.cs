using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Legends.Tests
{
    // The map scene's HUD objects that the hero and dialog tests drive, built as the scene's prefabs hold
    // them: every serialized reference that the test leaves empty gets a fresh object of its type (a
    // component or game object under its owner, a sprite, a material, an asset), a few levels down. The
    // engine holds a serialized list empty and a serialized class built; the HUD's arrays hold three (a
    // skill's stars, a life bar's buckets). A field named ...Prefab holds an asset, which never wakes:
    // it is kept under an inactive root, and its copies wake. Objects are built inactive and woken together,
    // as a loaded scene wakes.
    internal static class MapHud
    {
        private static readonly List<GameObject> built = new List<GameObject>();
        private static GameObject assets;

        // The scene's input module beside its event system; no input comes in a test.
        public class InputModule : UnityEngine.EventSystems.BaseInputModule
        {
            public override void Process()
            {
            }
        }

        // depth 0: a component whose references the test sets itself.
        public static T Build<T>(Action<T> wire = null, int depth = 4) where T : Component
        {
            var root = new GameObject(typeof(T).Name, typeof(RectTransform));
            root.SetActive(false);
            built.Add(root);
            var component = (T)Fill(root.AddComponent(typeof(T)), depth);
            wire?.Invoke(component);
            root.SetActive(true);
            return component;
        }

        public static T Child<T>(Component owner, int depth = 3) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            return (T)Fill(go.GetComponent(typeof(T)) ?? go.AddComponent(typeof(T)), depth);
        }

        public static List<T> Children<T>(Component owner, int count) where T : Component
        {
            return Enumerable.Range(0, count).Select(_ => Child<T>(owner)).ToList();
        }

        // A component that the prefab holds on the same object as another.
        public static T Add<T>(Component beside, int depth = 3) where T : Component
        {
            return (T)Fill(beside.gameObject.AddComponent(typeof(T)), depth);
        }

        // A serialized field that the component keeps private, set as the scene's prefab sets it.
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static Component Fill(Component component, int depth)
        {
            FillFields(component, component.transform, depth);
            return component;
        }

        private static void FillFields(object target, Transform owner, int depth)
        {
            for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field hidden from the inspector is set at run time, not by the prefab.
                    var serialized = (field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute)) : field.IsDefined(typeof(SerializeField)))
                        && !field.IsDefined(typeof(HideInInspector));
                    var current = field.GetValue(target);
                    if (!serialized || field.IsInitOnly || current != null && !(current is Object unityObject && unityObject == null))
                    {
                        continue;
                    }
                    if (assets == null)
                    {
                        assets = new GameObject("Assets");
                        assets.SetActive(false);
                        built.Add(assets);
                    }
                    var value = Make(field.FieldType, field.Name.EndsWith("Prefab") ? assets.transform : owner, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static object Make(Type type, Transform parent, int depth)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), 3);
                for (var i = 0; i < array.Length; i++)
                {
                    array.SetValue(Make(type.GetElementType(), parent, Math.Max(depth, 1)) ?? array.GetValue(i), i);
                }
                return array;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var instance = Activator.CreateInstance(type);
                FillFields(instance, parent, depth - 1);
                return instance;
            }
            if (depth <= 0)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = new GameObject(type.Name, typeof(RectTransform));
                go.transform.SetParent(parent, false);
                return type == typeof(GameObject) ? (object)go : Fill(go.GetComponent(type) ?? go.AddComponent(type), depth - 1);
            }
            if (type == typeof(Sprite))
            {
                return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            }
            if (type == typeof(Material))
            {
                return new Material(Shader.Find("UI/Default"));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var asset = ScriptableObject.CreateInstance(type);
                FillFields(asset, parent, depth - 1);
                return asset;
            }
            return null;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        // The map's windows that the hero and dialog screens' visibility rules name (the heroes bar, the
        // inventory and the hero screen), with the event system, the window manager and the tooltip panel
        // they use. The hero screen shows its hero in the room-style panel.
        public static UIHeroManage HeroScreen()
        {
            // The default portraits that the mod folder holds for a hero without its own.
            var portraits = System.IO.Path.Combine(ModManager.GetPortraitsPath(), "DEFAULT");
            System.IO.Directory.CreateDirectory(portraits);
            foreach (var kind in new[] {"BIG", "BANNER"})
            {
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(portraits, "DEFAULT_" + kind + ".png"), new Texture2D(1, 1).EncodeToPNG());
            }
            Build<UnityEngine.EventSystems.EventSystem>(events => Add<InputModule>(events));
            Build<UIManager>();
            // The map's one tooltip panel: its content and the handler that shows and hides it.
            Build<TooltipManager>(tooltips =>
            {
                var panel = tooltips.tooltipBase;
                Object.DestroyImmediate(panel.tooltipContent.gameObject);
                panel.tooltipContent = Add<TooltipContent>(panel);
                Add<CanvasGroup>(panel.tooltipContent.rootContent.transform);
            });
            Build<MapHeroBarComponent>();
            Build<Elrizo.Legends.View.Map.Screens.Inventory.UIInventoryPanel>();
            return Build<UIHeroManage>(manage =>
            {
                // The hero panel's rows: health, armour, damage and speed; the default skill and the
                // three levels of skills, three slots each; a shield per level.
                var data = manage.heroData;
                Set(data, "stats", Children<UIHeroManageStat>(data, 4));
                // The chooser marks the skill to confirm on the slot's ConfirmMark.
                var mark = Child<RectTransform>(Get<UIHeroManageSkill>(manage.skillChooser, "skillPrefab"));
                mark.name = "ConfirmMark";
                Set(data, "skillLevels", Enumerable.Range(0, 4).Select(_ => new UIMapHeroRoomHeroData.UIHeroRoomHeroDataSkillLevel
                {
                    variants = Children<UIHeroManageSkill>(data, 3),
                    decos = Children<RectTransform>(data, 3),
                }).ToList());
                data.shieldsImagesCompanion = Enumerable.Range(0, 3).Select(_ => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToList();
                data.shieldsImagesLegend = data.shieldsImagesCompanion.ToList();
                Add<CanvasGroup>(manage);
                // This screen shows its hero in the room-style panel, not in the older left and right panels.
                Object.DestroyImmediate(manage.leftPanelData.gameObject);
                Object.DestroyImmediate(manage.rightPanelData.gameObject);
                Add<UIHeroPromoteButton>(manage.promoteButton);
                Add<Coffee.UIEffects.UIShiny>(manage.promoteButton);
                Add<Animator>(data);
                Child<Coffee.UIEffects.UIShiny>(data.bigPortrait);
                // Every skill slot reads its cost badge from the shared button asset.
                var costs = ScriptableObject.CreateInstance<SkillButtonAsset>();
                costs.buttonConfig = Enum.GetValues(typeof(ConfirmButtonCostType)).Cast<ConfirmButtonCostType>()
                    .Select(cost => new SkillButtonCostConfig { cost = cost }).ToList();
                var variantSlot = Get<UIHeroManageSkillVariant>(data, "skillVariantPrefab");
                var chooserSlot = Get<UIHeroManageSkill>(manage.skillChooser, "skillPrefab");
                foreach (var skill in manage.GetComponentsInChildren<UIHeroManageSkill>(true)
                    .Concat(variantSlot.GetComponentsInChildren<UIHeroManageSkill>(true)).Append(chooserSlot))
                {
                    skill.skillButtonAsset = costs;
                    // A slot's tooltip is made on the map's tooltip panel when it is first set up.
                    Object.DestroyImmediate(skill.tooltip.gameObject);
                    skill.tooltip = null;
                }
            });
        }

        public static void Clear()
        {
            built.ForEach(Object.DestroyImmediate);
            built.Clear();
            assets = null;
        }
    }

    [Collection("Engine resources")]
    public class Heroes
    {
        // The hero screen on the map: the promote button's handler opens the skill chooser on the hero's
        // next-level choices, and the chosen skill promotes the hero (stars spent, full heal), which the save
        // keeps.
        [Fact]
        public void HeroIsPromotedThroughTheHeroScreenToTheChoosersChoice()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    var hero = metagame.HeroManager.AddHero("gerald1");
                    hero.DoDamage(4);
                    var guild = metagame.GuildManager;
                    guild.Stars = 2;

                    var screen = MapHud.HeroScreen();
                    UnityEngine.Engine.RunFrames(1);
                    screen.SetupHeroData(hero, null);
                    screen.OpenWindow();
                    Assert.True(screen.promoteButton.interactable);

                    screen.OnPressPromote();
                    Assert.False(screen.promoteButton.interactable);
                    Assert.True(screen.skillChooser.IsWindowOpen());
                    var offered = MapHud.Get<List<UIHeroManageSkill>>(screen.skillChooser, "skills");
                    var choices = MapHud.Get<List<UIHeroManageSkillVariant.SkillConfig>>(screen.skillChooser, "data");
                    Assert.Equal(new[] {"lunge", "arrow", "spark"}, choices.Select(choice => choice.skillPointer.AbilityId));
                    // A new roster has unlocked the first variant of each level only.
                    Assert.Single(offered);

                    // The first click marks the skill, the second confirms it.
                    offered[0].OnClick();
                    Assert.Equal("gerald1", hero.heroDefinition.archetype);
                    offered[0].OnClick();
                    Assert.False(screen.skillChooser.IsWindowOpen());
                    Assert.Equal(1, guild.Stars);
                    Assert.Equal("gerald2", hero.heroDefinition.archetype);
                    Assert.Equal(new[] {"bash", "lunge"}, hero.heroDefinition.skills);
                    Assert.Equal(30f, hero.stats.GetStatValue("health"));
                    // Gerald is at the top level now: the button is gone.
                    Assert.False(screen.promoteButton.gameObject.activeSelf);

                    // The next start of the game loads the promoted hero from the slot.
                    MetagameManager.instance = null;
                    var saved = MetagameManager.instance.HeroManager.GetAllHeroes().Single();
                    Assert.Equal("gerald2", saved.heroDefinition.archetype);
                    Assert.Equal(new[] {"bash", "lunge"}, saved.heroDefinition.skills);
                    Assert.Equal(1, MetagameManager.instance.GuildManager.Stars);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }

        // The hub starts, and its brief starts a new adventure through FullMetagameSessionData.AdventureStartNew: the
        // tutorial starts with Gerald alone, as its brief shows; an adventure after it starts with the roster's
        // party, as its brief shows.
        [Fact]
        public void NewAdventureStartsWithThePartyItsBriefShows()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    MapHud.Build<FadeScreen>();
                    MapHud.Build<Elrizo.Legends.View.Achievements.AchievementNotificationTicker>();
                    // A player who has seen the roster's unlocks comes to the hub, whose start counts the
                    // unlocked heroes into their achievement.
                    foreach (var hero in metagame.Player.HeroRosterManager.Party)
                    {
                        metagame.Player.HeroRosterManager.SetSeenHeroUnlocked(hero);
                    }
                    var session = MapHud.Build<FullMetagameSessionData>();
                    UnityEngine.Engine.RunFrames(2);
                    Assert.True(metagame.Player.AchievementManager.IsCompleted("many_heroes_unlocked"));

                    session.AdventureStartNew("tutorial");
                    Assert.True(metagame.SaveGameManager.HasRunInProgress());
                    Assert.Equal(new[] {"Gerald"}, metagame.HeroManager.StartingHeroes);

                    // The run ends as a finished or abandoned one does; the next brief starts the forest.
                    metagame.SaveGameManager.DeleteRun();
                    session.AdventureStartNew("forest");
                    Assert.Equal("forest", metagame.GameManager.CurrentAdventure);
                    Assert.Equal(new[] {"Gerald", "Ranger", "ArcaneMage"}, metagame.HeroManager.StartingHeroes);
                    Assert.Equal(metagame.Player.HeroRosterManager.Party, metagame.HeroManager.StartingHeroes);
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }
    }
}
