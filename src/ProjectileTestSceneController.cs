/*
 * Builds a test grid with one projectile spawner for each projectile prefab loaded from the
 * projectile prefab folder. Each spawner gets its own root and a name label. SpawnSpawners
 * rebuilds the grid from any list of prefabs. Debug-panel buttons fire every spawner at a chosen
 * offset, or rebuild the grid from the full list, one selected prefab, or a list filtered by
 * particle, layer or component traits.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Projectiles;
using Scenes.TestScenes.FXTester;
using TMPro;
using UnityEngine;

public class ProjectileTestSceneController : MonoBehaviour
{
    [SerializeField] FXProjectileSpawner projectileSpawnerPrefab;
    [SerializeField] TextMeshPro label;
    public Transform startSpawn;
    public Transform offsetSpawn;
    public int columns;
    public List<Transform> fireOffsets;

    private List<FXProjectileSpawner> spawners = new List<FXProjectileSpawner>();
    /// <summary>
    /// Filled in Awake and never reassigned. The dropdown, every filter and the prewarm report all
    /// read from it.
    /// </summary>
    private List<ProjectileViewComponent> allProjectilePrefabs;

    void Awake()
    {
        allProjectilePrefabs = ResourcesWrapper.LoadAll<ProjectileViewComponent>(ProjectileViewManager.prefabFolder).ToList();
        SpawnSpawners(allProjectilePrefabs.ToList());
    }

    public void SpawnSpawners(List<ProjectileViewComponent> projectilePrefabs)
    {
        // Destroying each spawner's parent removes the whole root, label included. These are the
        // roots created below.
        spawners.ForEach(spawner => { Destroy(spawner.transform.parent.gameObject);});
        spawners.Clear();
        Vector3 start = startSpawn.position;
        // Only the x and y of this offset are used: x sets the column step and y sets the row
        // step.
        Vector3 offsetPerChild = offsetSpawn.position-start;

        // The label's offset from startSpawn is reused as a local position, so every label sits in
        // the same place relative to its root.
        Vector3 labelLocalPosition = label.transform.position-start;

        for (int i = 0; i < projectilePrefabs.Count; i++)
        {
            ProjectileViewComponent prefab = projectilePrefabs[i];
            GameObject root = new GameObject(prefab.name);
            // columns must be nonzero. For example, with columns = 4, i = 6 gives row 1 and column
            // 2, so the root is placed at start plus 2 column steps in X and 1 row step in Y.
            int row = i / columns;
            int column = i % columns;
            root.transform.position = start + column * Vector3.zero.WithX(offsetPerChild.x) + row * Vector3.zero.WithY(offsetPerChild.y);
            var spawner = Instantiate(projectileSpawnerPrefab, root.transform);
            spawner.transform.ResetLocal();
            spawner.projectileView = prefab;
            spawners.Add(spawner);

            TextMeshPro textMesh = Instantiate(label,root.transform);
            textMesh.transform.localPosition = labelLocalPosition;
            textMesh.text = prefab.name;
        }
        // Hides the start marker once the grid is built.
        startSpawn.gameObject.SetActive(false);

    }

    void Start()
    {
        AddCheats();
    }

    public void Fire()
    {
        foreach (FXProjectileSpawner spawner in spawners)
        {
            spawner.Fire();
        }
    }

    /// <summary>
    /// The offset is applied as a local position, so each target moves relative to its own
    /// spawner's parent.
    /// </summary>
    public void MoveTarget(Vector3 offset)
    {
        foreach (FXProjectileSpawner spawner in spawners)
        {
            spawner.target.localPosition = offset;
        }
    }

    public void AddCheats()
    {
        // With no debug panel present, no buttons are added and the grid can only be fired through
        // the public methods.
        DebugPanelController debugPanelController = DebugPanelController.GetDebugPanel();
        if (debugPanelController == null)
        {
            return;
        }

        DebugPanelTab tab = debugPanelController.defaultTab;
        foreach (Transform fireOffset in fireOffsets)
        {
            // Each fire offset gets its own button; the lambda captures that offset's transform.
            tab.genericPanel.AddButton("Fire\n"+fireOffset.name, button =>
            {
                MoveTarget(fireOffset.transform.localPosition);
                Fire();
            });
        }

        DebugPanelTab projectileTab = debugPanelController.AddTab("Proj");
        {
            string titleTemplate = "FIX\nORDER\n{0}";
            // The button label shows the current hardFixSorting value and is rewritten after each
            // toggle so it stays in step.
            projectileTab.genericPanel.AddButton(string.Format(titleTemplate, ProjectileViewComponent.hardFixSorting), (DebugPanelButton button) =>
            {
                ProjectileViewComponent.hardFixSorting = !ProjectileViewComponent.hardFixSorting;
                button.Text.text = string.Format(titleTemplate, ProjectileViewComponent.hardFixSorting);
            });
        }


        projectileTab.genericPanel.AddButton("All", button =>
        {
            SpawnSpawners(allProjectilePrefabs);
        });

        projectileTab.AddToggableCustomView("Proj", () =>
        {
            DebugPanelItemContainer container = DebugPanelHelper.Container();
            DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
            container.AddItem(dropdown);
            // Options are added in list order, so the dropdown's value can index
            // allProjectilePrefabs directly when the button is clicked.
            dropdown.dropdown.options = allProjectilePrefabs.Select(definition => definition.name).ToList();
            dropdown.title.text = "Proj";
            DebugPanelDataItemButton button = DebugPanelHelper.Button();
            button.title.text = "";
            container.AddItem(button);
            button.button.onClick.AddListener( () =>
            {
                ProjectileViewComponent selected = allProjectilePrefabs[dropdown.dropdown.value];
                List<ProjectileViewComponent> list = new List<ProjectileViewComponent>();
                list.Add(selected);
                SpawnSpawners(list);
            });

            return container.gameObject;
        });

        projectileTab.genericPanel.AddButton("Warm\nProblem", button =>
        {
            // Keeps prefabs that have any ParticleSystem with prewarm enabled and Local simulation
            // space. ListProjectilesWithPrewarmIssues uses the same test.
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab =>
            {
                var componentsInChildren = projectilePrefab.GetComponentsInChildren<ParticleSystem>();
                return componentsInChildren.Any(system => system.main.prewarm && system.main.simulationSpace == ParticleSystemSimulationSpace.Local);
            }).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("With\nExo", button =>
        {
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.GetComponentInChildren<ExoSkeletonRenderer>() != null).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("Rays", button =>
        {
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.GetComponentInChildren<ProjectileRayMovementComponent>() != null).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("Layer\nBullets", button =>
        {
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.GetComponentsInChildren<LayerBehaviour>().Any(behaviour => behaviour.LayerName == Layer.LayerName.Bullets)).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("Layer\nEntities", button =>
        {
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.GetComponentsInChildren<LayerBehaviour>().Any(behaviour => behaviour.LayerName == Layer.LayerName.Entities)).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("WithShadow", button =>
        {
            // Despite the button label, this filter keeps prefabs that have a LayerBehaviour on
            // the Decals layer.
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.GetComponentsInChildren<LayerBehaviour>().Any(behaviour => behaviour.LayerName == Layer.LayerName.Decals)).ToList();
            SpawnSpawners(filter);
        });

        projectileTab.genericPanel.AddButton("No Transform", button =>
        {
            List<ProjectileViewComponent> filter = allProjectilePrefabs.Where(projectilePrefab => projectilePrefab.projectileTransform == null).ToList();
            SpawnSpawners(filter);
        });
    }

    /// <summary>
    /// Always scans the full prefab list, not the grid currently shown, and returns prefabs in
    /// their load order.
    /// </summary>
    public List<ProjectileViewComponent> ListProjectilesWithPrewarmIssues()
    {
        List<ProjectileViewComponent> report = new List<ProjectileViewComponent>();
        foreach (ProjectileViewComponent projectilePrefab in allProjectilePrefabs)
        {
            var componentsInChildren = projectilePrefab.GetComponentsInChildren<ParticleSystem>();
            bool anyPrewarmIssues = componentsInChildren.Any(system => system.main.prewarm && system.main.simulationSpace == ParticleSystemSimulationSpace.Local);
            if (anyPrewarmIssues)
            {
                report.Add(projectilePrefab);
            }
        }
        return report;
    }

}
