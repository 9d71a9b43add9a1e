/*
 * Builds a horizontal carousel of quest assigner choices and starts the game with the one picked.
 * Start instantiates one template copy per assigner, parses each assigner's JSON after stripping
 * comments, resolves the listed party to exoskeleton visuals and hands them to that copy's
 * QuestAssignerTupleTemplate. selectedAssignerIndex is shared by Start, the arrow handlers and the
 * start buttons; it indexes assignersInList, whose order matches assigners.questsAssigners and the
 * instantiated copies. The stored QuestAssignmentStrategy name marks the current choice, and with
 * an existing save it swaps Select for Continue and Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using DG.Tweening;
using Elrizo.Legends.Model.Game;
using System.Linq;

public class PopulateQuestAssignerSelector : MonoBehaviour
{
    public GameObject template;
    public Transform parentTransform;
    public QuestsAssigners assigners;
    public MetaGameScene meta;
    public ScrollRect scroll;
    [HideInInspector] public List<QuestAssignerTuple> assignersInList = new List<QuestAssignerTuple>();
    [HideInInspector] public int selectedAssignerIndex = 0;
    public TextMeshProUGUI teamDescription;

    public Config config;

    public Button selectButton;
    public Button continueButton;
    public Button resetButton;
    public Button rightButton;
    public Button leftButton;
    public CanvasGroup hudCanvasGroup;

    public FadeScreen fadeScreenPrefab;

    /// <summary>
    /// Shape of an assigner JSON file for JsonUtility; each party string is looked up with
    /// UnityDefinitionsParser.instance.GetDefinition.
    /// </summary>
    [Serializable]
    public class Config
    {
        public List<string> party;
    }

    /// <summary>
    /// The fade screen is instantiated before its Instance is read for ShowFadeIn. The HUD starts
    /// transparent and fades in over 0.5 seconds after a 0.5 second delay.
    /// </summary>
    private void Awake()
    {
        if(MonoSingleton<FadeScreen>.Instance == null)
        {
            GameObject.Instantiate(fadeScreenPrefab);
        }
        hudCanvasGroup.alpha = 0f;
        hudCanvasGroup.DOFade(1, 0.5f).SetDelay(0.5f);
        MonoSingleton<FadeScreen>.Instance.ShowFadeIn(true);
    }

    /// <summary>
    /// Continue and Reset replace Select only when the shown assigner is the stored strategy and a
    /// save file exists. Arrows hide at the ends: with 3 entries, index 0 shows only right, index 2
    /// only left and index 1 both, while a single entry hides both.
    /// </summary>
    void SetupButtons()
    {
        if(SROptions.Current.DefaultContainer.QuestAssignmentStrategy == assignersInList[selectedAssignerIndex].assignerFile.name && SaveGameManager.HasSaveGameFile())
        {
            selectButton.gameObject.SetActive(false);
            continueButton.gameObject.SetActive(true);
            resetButton.gameObject.SetActive(true);
        }
        else
        {
            selectButton.gameObject.SetActive(true);
            continueButton.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(false);
        }

        if(assignersInList.Count == 1)
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
        }
        else if(selectedAssignerIndex == 0)
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(true);
        }
        else if(selectedAssignerIndex == assignersInList.Count-1)
        {
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(true);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        for (int assignerIndex = 0; assignerIndex < assigners.questsAssigners.Count; assignerIndex++)
        {
            var assigner = assigners.questsAssigners[assignerIndex];
            var config = JsonUtility.FromJson<Config>(assigner.assignerFile.text.StripComments());

            var copyScrollView = Instantiate(template, parentTransform);
            assignersInList.Add(assigner);

            var list = config.party;
            var exoSkeletonsDataAssets = new List<ExoSkeletonDataAsset>();
            for (var index = 0; index < list.Count; index++)
            {
                // LoadVisual may give null, which is still added, so the asset list keeps the same
                // positions as the party.
                UnitDefinition unitDefinition = UnityDefinitionsParser.instance.GetDefinition(list[index]);
                var asset = LoadVisual(unitDefinition);
                exoSkeletonsDataAssets.Add(asset);
            }

            copyScrollView.GetComponent<QuestAssignerTupleTemplate>().SetupExoSkeletonsUI(exoSkeletonsDataAssets);
            copyScrollView.GetComponent<QuestAssignerTupleTemplate>().backgroundImage.sprite = assigner.backgroundImage;

            // If several file names match the stored strategy, the last one wins; with none, the
            // selection stays at 0.
            if(SROptions.Current.DefaultContainer.QuestAssignmentStrategy == assigner.assignerFile.name)
            {
                selectedAssignerIndex = assignerIndex;
            }
        }
        // The template is hidden only after copying, so the copies are made from an active object
        // and stay visible.
        template.SetActive(false);
        // Normalized scroll position, e.g. index 2 of 5 entries gives 2/4 = 0.5. With a single
        // entry the position is 0.
        var position = assignersInList.Count > 1 ? (float)selectedAssignerIndex / ((float)(assignersInList.Count - 1)) : 0f;
        scroll.horizontalNormalizedPosition = position;
        SetupButtons();

        var assigherFile = assignersInList[selectedAssignerIndex];
        teamDescription.text = assigherFile.description;
    }

    /// <summary>
    /// Finds the prefab for the unit's kind and returns the asset of the first ExoSkeletonData in
    /// it or its children; it returns null when either is missing.
    /// </summary>
    private ExoSkeletonDataAsset LoadVisual(UnitDefinition unitDefinition)
    {
        GameObject prefab = UnitViewManager.FindPrefab(unitDefinition.kind);
        if (prefab != null)
        {
            var heroexodata = prefab.GetComponentInChildren<ExoSkeletonData>();
            if (heroexodata != null)
            {
                return heroexodata.asset;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves one entry right, clamped to the last, then tweens the scroll over 0.5 seconds; for
    /// example, moving to index 2 of 4 entries targets 2/3 ≈ 0.667. SetupButtons then sets both
    /// arrows again.
    /// </summary>
    public void ButtonRight()
    {
        selectedAssignerIndex++;
        if(selectedAssignerIndex >= assignersInList.Count)
        {
            selectedAssignerIndex = assignersInList.Count - 1;
            rightButton.gameObject.SetActive(false);
        }
        var position = (float)selectedAssignerIndex / ((float)(assignersInList.Count - 1));
        DOTween.To(() => scroll.horizontalNormalizedPosition, x => scroll.horizontalNormalizedPosition = x, position, 0.5f);
        SetupButtons();

        var assigherFile = assignersInList[selectedAssignerIndex];
        teamDescription.text = assigherFile.description;
    }

    /// <summary>
    /// Mirror of ButtonRight: moves one entry left, clamped at 0.
    /// </summary>
    public void ButtonLeft()
    {
        selectedAssignerIndex--;
        if (selectedAssignerIndex < 0)
        {
            selectedAssignerIndex = 0;
            leftButton.gameObject.SetActive(false);
        }
        var position = (float)selectedAssignerIndex / ((float)(assignersInList.Count - 1));
        DOTween.To(() => scroll.horizontalNormalizedPosition, x => scroll.horizontalNormalizedPosition = x, position, 0.5f);
        SetupButtons();

        var assigherFile = assignersInList[selectedAssignerIndex];
        teamDescription.text = assigherFile.description;
    }

    /// <summary>
    /// Starts fresh: clears the save, stores this assigner's file name as the strategy, then loads
    /// the map. Reset takes this same path.
    /// </summary>
    public void SelectStartButton()
    {
        var assigher = assignersInList[selectedAssignerIndex];
        DeleteSaveFile();

        SROptions.Current.DefaultContainer.QuestAssignmentStrategy = assigher.assignerFile.name;

        StartGame();
    }

    public void SelectResetButton()
    {
        SelectStartButton();
    }

    /// <summary>
    /// Keeps the save and only stores the strategy before loading the map.
    /// </summary>
    public void SelectContinueButton()
    {
        var assigher = assignersInList[selectedAssignerIndex];

        SROptions.Current.DefaultContainer.QuestAssignmentStrategy = assigher.assignerFile.name;

        StartGame();
    }

    /// <summary>
    /// Besides clearing the save, also sets MetagameManager.instance to null.
    /// </summary>
    private static void DeleteSaveFile()
    {
        SaveGameManager.ClearSave();
        MetagameManager.instance = null;
    }

    public void StartGame()
    {
        StartCoroutine(StartGameCoroutine());
    }

    /// <summary>
    /// With a fade screen, fades the HUD out, fades the screen out, disables the object named
    /// Canvas and waits one second before the load; without one, it waits a single frame. Packed
    /// assets are used on every platform except the Windows and macOS standalone players.
    /// </summary>
    public IEnumerator StartGameCoroutine()
    {
        if(MonoSingleton<FadeScreen>.Instance != null)
        {
            hudCanvasGroup.DOFade(0f, 0.5f);
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true);
            GameObject.Find("Canvas").GetComponent<Canvas>().enabled = false;
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return null;
        }

        MetaGameScene.usingPackedAssets = Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer;
        AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("map"), false);
        yield return null;
    }

    /// <summary>
    /// Runs CheckValidConfig on each AnimationController attached to this same object; children are
    /// not searched.
    /// </summary>
    [ContextMenu("CheckSettingValues")]
    public void CheckAnimatorsAreConfigured()
    {
        AnimationController[] animationControllers = GetComponents<AnimationController>();

        foreach(AnimationController animationController in animationControllers)
        {
            animationController.CheckValidConfig();
        }
    }
}
