/*
 * Shows a party preview: incoming exoskeleton assets are paired by index with the preset
 * ExoSkeletonData slots, and each non-null slot gets its asset and a looping Stand animation.
 */
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using UnityEngine;
using UnityEngine.UI;

public class QuestAssignerTupleTemplate: MonoBehaviour
{
    public List<ExoSkeletonData> exoSkeletons;
    public Image backgroundImage;

    public void Start()
    {
    }

    /// <summary>
    /// The list must not be longer than the exoSkeletons slots; any extra slots are left untouched.
    /// </summary>
    public void SetupExoSkeletonsUI(List<ExoSkeletonDataAsset> exoSkeletons)
    {
        for(var index = 0 ; index < exoSkeletons.Count ; index++)
        {
            var exoSkeletonDataAsset = exoSkeletons[index];

            SetupHeroData(this.exoSkeletons[index], exoSkeletonDataAsset);
        }
    }

    public void SetupHeroData(ExoSkeletonData heroExoData, ExoSkeletonDataAsset heroExoDataAsset)
    {
        if (heroExoData != null)
        {
            heroExoData.UpdateAsset(heroExoDataAsset);
            heroExoData.GetComponent<ExoSkeletonAnimator>().Play("Stand", true);
        }
    }
 }
