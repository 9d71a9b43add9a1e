/*
 * Init loads the data asset into exoSkeletonData, plays animationId and sets the animator's x
 * scale to -1 when flipped, 1 otherwise. Flip negates x scale and resets y and z to 1.
 */
using Elrizo.ExoSkeleton;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

public class SimpleExoSkeletonController : MonoBehaviour
{
    public ExoSkeletonAnimator exoAnimator;
    public ExoSkeletonData exoSkeletonData;
    public AttachPointContainerExoSkeleton attachPoints;

    void Start()
    {
        
    }

    public void Init(ExoSkeletonDataAsset exoSkeletonDataAsset, string animationId, bool xFlip = false)
    {
        exoSkeletonData.UpdateAsset(exoSkeletonDataAsset);
        exoAnimator.Play(animationId, true);
        exoAnimator.transform.localScale = new Vector3(xFlip ? -1: 1, 1,1);
    }

    public void Flip() 
    { 
        exoAnimator.transform.localScale = new Vector3(exoAnimator.transform.localScale.x * -1, 1, 1); 
    }
}
